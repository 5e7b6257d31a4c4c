using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FlexButtons.Tests
{
    public class WindowTests : Fresh
    {
        [Fact]
        public void FirstStartShowsTheDefaultLayoutAndAMovedWindowStartsWhereItWasLeft()
        {
            using (var form = new MainForm())
            {
                var buttons = form.Controls.OfType<Button>().ToList();
                Assert.Equal(new[] { "Mute", "WNB", "20M USB", "40M CW" }, buttons.Select(b => b.Text));
                // Four 70-wide buttons in one row.
                Assert.Equal(new[] { 0, 70, 140, 210 }, buttons.Select(b => b.Left));
                Assert.All(buttons, b => Assert.Equal(new Rectangle(b.Left, 0, 70, 40), b.Bounds));
                // 4 × 70 wide and 1 × 40 high.
                Assert.Equal(new Size(280, 40), form.ClientSize);
                Assert.Equal(new Point(100, 100), form.Location);
                // The move is saved, so the next form starts at this position.
                form.Location = new Point(250, 180);
            }
            using (var form = new MainForm())
                Assert.Equal(new Point(250, 180), form.Location);
        }
    }
}
