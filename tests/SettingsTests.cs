using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FlexButtons.Tests
{
    public class SettingsTests : Fresh
    {
        [Fact]
        public void SettingsChangedInTheDialogAreKept()
        {
            using (var form = new MainForm())
            {
                form.Show();
                // ShowSettings blocks in its modal loop. The queued edits run once that loop pumps
                // messages.
                form.BeginInvoke(new Action(() =>
                {
                    // The dialog is the most recently opened form.
                    var dialog = Application.OpenForms.Cast<Form>().Last();
                    ((CheckBox)dialog.Controls.Find("OnTop", true)[0]).Checked = true;
                    ((NumericUpDown)dialog.Controls.Find("SidetoneHz", true)[0]).Value = 650;
                    dialog.Controls.Find("Callsign", true)[0].Text = "N0CALL";
                    ((Button)dialog.AcceptButton).PerformClick();
                }));
                form.ShowSettings();
                Assert.True(form.TopMost);
                form.Close();
            }
            var regInfo = new RegInfo();
            regInfo.ReadRegistry();
            Assert.True(regInfo.OnTop);
            Assert.Equal(650, regInfo.SidetoneHz);
            Assert.Equal("N0CALL", regInfo.Callsign);
            // Leaving Spots untouched keeps its stored value.
            Assert.Equal("None", regInfo.Spots);
        }
    }
}
