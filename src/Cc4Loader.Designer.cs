using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace CC4000Loader
{
    partial class Cc4Loader
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button BtnInstall;
        private System.Windows.Forms.TextBox TbLicense;
        private System.Windows.Forms.Label LblLicense;
        private System.Windows.Forms.Button BtnClose;
        private System.Windows.Forms.ProgressBar PbSteps;
        private System.Windows.Forms.Label LblSteps;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Cc4Loader));
            this.BtnInstall = new System.Windows.Forms.Button();
            this.TbLicense = new System.Windows.Forms.TextBox();
            this.LblLicense = new System.Windows.Forms.Label();
            this.BtnClose = new System.Windows.Forms.Button();
            this.PbSteps = new System.Windows.Forms.ProgressBar();
            this.LblSteps = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // BtnInstall
            // 
            this.BtnInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnInstall.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BtnInstall.Enabled = false;
            this.BtnInstall.Location = new System.Drawing.Point(171, 38);
            this.BtnInstall.Name = "BtnInstall";
            this.BtnInstall.Size = new System.Drawing.Size(75, 23);
            this.BtnInstall.TabIndex = 0;
            this.BtnInstall.Text = "Install";
            this.BtnInstall.UseVisualStyleBackColor = true;
            this.BtnInstall.Click += new System.EventHandler(this.BtnInstall_Click);
            // 
            // TbLicense
            // 
            this.TbLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.TbLicense.Location = new System.Drawing.Point(171, 12);
            this.TbLicense.Name = "TbLicense";
            this.TbLicense.Size = new System.Drawing.Size(251, 20);
            this.TbLicense.TabIndex = 0;
            this.TbLicense.TextChanged += new System.EventHandler(this.TbLicense_TextChanged);
            this.TbLicense.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TbLicense_KeyDown);
            // 
            // LblLicense
            // 
            this.LblLicense.AutoSize = true;
            this.LblLicense.Location = new System.Drawing.Point(12, 15);
            this.LblLicense.Name = "LblLicense";
            this.LblLicense.Size = new System.Drawing.Size(47, 13);
            this.LblLicense.TabIndex = 2;
            this.LblLicense.Text = "License:";
            // 
            // BtnClose
            // 
            this.BtnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnClose.Location = new System.Drawing.Point(347, 38);
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(75, 23);
            this.BtnClose.TabIndex = 3;
            this.BtnClose.Text = "Close";
            this.BtnClose.UseVisualStyleBackColor = true;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // PbSteps
            // 
            this.PbSteps.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this.PbSteps.Location = new System.Drawing.Point(12, 93);
            this.PbSteps.Name = "PbSteps";
            this.PbSteps.Size = new System.Drawing.Size(410, 23);
            this.PbSteps.TabIndex = 4;
            // 
            // LblSteps
            // 
            this.LblSteps.AutoSize = true;
            this.LblSteps.Location = new System.Drawing.Point(12, 78);
            this.LblSteps.Name = "LblSteps";
            this.LblSteps.Size = new System.Drawing.Size(58, 13);
            this.LblSteps.TabIndex = 7;
            this.LblSteps.Text = "Step name";
            // 
            // Cc4Loader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 128);
            this.ControlBox = false;
            this.Controls.Add(this.LblSteps);
            this.Controls.Add(this.PbSteps);
            this.Controls.Add(this.BtnClose);
            this.Controls.Add(this.LblLicense);
            this.Controls.Add(this.TbLicense);
            this.Controls.Add(this.BtnInstall);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Cc4Loader";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "CC4000 Office Installer";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
