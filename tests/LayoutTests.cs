using Microsoft.Win32;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FlexButtons.Tests
{
    public class LayoutTests : Fresh
    {
        private static string[] Names(MainForm form)
        {
            return form.Controls.OfType<Button>().Select(b => b.Text).ToArray();
        }

        // The menu's layout items, before its first separator
        private static string[] LayoutItems(MainForm form)
        {
            // Lower-cased and sorted, because registry key names may come back in lower case.
            return form.ContextMenuStrip.Items.Cast<ToolStripItem>().TakeWhile(i => i is ToolStripMenuItem)
                .Select(i => i.Text.ToLower()).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void LayoutsAreAddedSwitchedAndDeleted()
        {
            using (var form = new MainForm())
            {
                form.AddLayout("Contest");
                Assert.Equal(new[] { "contest", "default" }, LayoutItems(form));
                // Writing Names straight into Contest makes its buttons differ from the Default
                // copy.
                Registry.SetValue(new RegInfo().RootPath + @"\Contest", "Names", new[] { "CQ", "TU", "AGN", "NR" });

                // Switching by a lower-case name still finds the layout.
                form.SwitchLayout("default");
                Assert.Equal(new[] { "Mute", "WNB", "20M USB", "40M CW" }, Names(form));
                form.SwitchLayout("contest");
                Assert.Equal(new[] { "CQ", "TU", "AGN", "NR" }, Names(form));

                // Deletes the current layout, Contest, and falls back to Default.
                form.DeleteLayout();
                Assert.Equal(new[] { "Mute", "WNB", "20M USB", "40M CW" }, Names(form));
                Assert.Equal(new[] { "default" }, LayoutItems(form));
            }
            var regInfo = new RegInfo();
            regInfo.ReadRegistry();
            Assert.Equal(new[] { "default" }, regInfo.Layouts);

            // Default, which the others fall back to, stays.
            regInfo.DeleteLayout("Default");
            Assert.Equal(new[] { "default" }, regInfo.Layouts);
            Assert.Equal(new[] { "Mute", "WNB", "20M USB", "40M CW" }, regInfo.Names);
        }

        [Fact]
        public void AnExportedLayoutImportsBackWithItsFontSizeAndStyle()
        {
            Settings(r =>
            {
                // Font size 975 gives 9.75 pt, and style 3 is Bold | Italic.
                r.PutButtonLayout(new ButtonLayout("Styled", 40, 70, 0, 4, new List<Fbutton>
                {
                    new Fbutton("CQ", "«CWX¦Send¦Active¦CQ¦¦»", "FFF0F0F0", "Microsoft Sans Serif", 975, "FF000000", 3)
                }));
                r.AddLayout("Styled");
                r.WriteLayout("Styled");
            });
            var file = Path.GetTempFileName();
            using (var form = new MainForm())
            {
                form.ExportLayout(file);
                // Styled is removed, so only the import can bring it back.
                form.DeleteLayout();
                Assert.Equal(new[] { "default" }, LayoutItems(form));

                form.ImportLayouts(file);
                Assert.Equal(new[] { "default", "styled" }, LayoutItems(form));
                var button = form.Controls.OfType<Button>().Single();
                Assert.Equal("CQ", button.Text);
                Assert.Equal(9.75f, button.Font.Size);
                Assert.Equal(FontStyle.Bold | FontStyle.Italic, button.Font.Style);
            }
        }

        [Fact]
        public void FontSizesKeepTheirPointUnderACommaCulture()
        {
            CommaDecimals();
            var file = Path.GetTempFileName();
            using (var form = new MainForm())
            {
                Assert.Equal(8.25f, form.Controls.OfType<Button>().First().Font.Size);
                form.ExportLayout(file);
                // The size is written as "825" between separators, with no decimal separator for a
                // culture to misread.
                Assert.Contains("®825®", File.ReadAllText(file));

                form.ImportLayouts(file);
                Assert.Equal(8.25f, form.Controls.OfType<Button>().First().Font.Size);
            }
        }
    }
}
