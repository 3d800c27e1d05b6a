/*
 * Starts the Windows Forms message loop on an STA thread with the installer form.
 */
using System;
using System.Windows.Forms;

namespace CC4000Loader
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Cc4Loader());
        }
    }
}
