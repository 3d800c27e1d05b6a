/*
 * Builds the installer form without showing it. The tests check its title, icon and controls, and
 * how the install button follows the licence text.
 */
using System.Windows.Forms;
using Xunit;

namespace CC4000Loader.Tests
{
    public class FormTests
    {
        [Fact]
        public void FormStartsWithItsControlsAndIcon()
        {
            using (var form = new Cc4Loader())
            {
                Assert.Equal("CC4000 Office Installer", form.Text);
                Assert.NotNull(form.Icon);
                Assert.False(form.Controls["BtnInstall"].Enabled);
                Assert.True(form.Controls["BtnClose"].Enabled);
                Assert.Equal("License:", form.Controls["LblLicense"].Text);
            }
        }

        [Fact]
        public void InstallFollowsTheLicenseText()
        {
            using (var form = new Cc4Loader())
            {
                var license = (TextBox)form.Controls["TbLicense"];
                license.Text = "ABCD-1234";
                Assert.True(form.Controls["BtnInstall"].Enabled);
                // Text of only spaces disables the button again, so the check ignores white space.
                license.Text = "  ";
                Assert.False(form.Controls["BtnInstall"].Enabled);
            }
        }
    }
}
