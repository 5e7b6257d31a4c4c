using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace FlexButtons.Tests
{
    public class ActionTests : Fresh
    {
        private static void Click(MainForm form, string name)
        {
            // Single throws if no button, or more than one, has that text.
            form.Controls.OfType<Button>().Single(b => b.Text == name).PerformClick();
        }

        [Fact]
        public void DefaultButtonsChangeTheActiveSlice()
        {
            using (var form = new MainForm())
            {
                form.Show();
                var slice = form.Radio.ActiveSlice;
                Click(form, "Mute");
                Assert.True(slice.Mute);
                Assert.False(slice.WNBOn);
                Click(form, "WNB");
                Click(form, "20M USB");
                Assert.True(slice.Mute);
                Assert.True(slice.WNBOn);
                Assert.Equal(14.225, slice.Freq);
                Assert.Equal("USB", slice.DemodMode);

                Click(form, "Mute");
                Click(form, "WNB");
                Assert.False(slice.Mute);
                Assert.False(slice.WNBOn);
            }
        }

        [Fact]
        public void CwxSendPlaysTheTextsMorseAsSidetone()
        {
            Settings(r => r.Sidetone = true);
            using (var form = new MainForm())
            {
                // The text includes "/", ")" and a word space.
                form.RunAction("«CWX¦Send¦Active¦K1/P )¦¦»");
                // The sidetone is captured as WAV bytes.
                var wav = ((MemoryStream)MorseCodePlayer.Player.Stream).ToArray();
                form.RunAction("«CWX¦Stop¦Active¦¦¦»");

                // One unit at the CWX speed of 20 wpm is 60 ms: 2646 stereo 16-bit samples.
                const int unitBytes = 2646 * 4;
                // After the 44-byte WAV header, the body holds whole units.
                Assert.Equal(0, (wav.Length - 44) % unitBytes);
                var units = new StringBuilder();
                // A unit is on if any of its bytes is non-zero.
                for (int i = 44; i < wav.Length; i += unitBytes)
                    units.Append(Enumerable.Range(0, unitBytes).Any(j => wav[i + j] != 0) ? '1' : '0');

                var morse = new Dictionary<char, string> { { 'K', "-.-" }, { '1', ".----" }, { '/', "-..-." }, { 'P', ".--." }, { ')', "-.--.-" } };
                var expected = new StringBuilder();
                foreach (char c in "K1/P )")
                    expected.Append(c == ' ' ? "0000" : string.Concat(morse[c].Select(e => e == '.' ? "10" : "1110")) + "00");
                Assert.Equal(expected.ToString(), units.ToString());
            }
        }
    }
}
