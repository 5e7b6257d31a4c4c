using System;
using System.Collections.Generic;
using Xunit;

namespace FlexButtons.Tests
{
    public class RttyTests
    {
        [Fact]
        public void TheToneRunsDecodeToBaudotWithFigsAndLtrsShifts()
        {
            // ! has no Baudot code and is left out.
            var wav = Rtty.BuildStream("AB!1 C").ToArray();
            Assert.Equal(wav.Length - 8, BitConverter.ToInt32(wav, 4));
            Assert.Equal(wav.Length - 44, BitConverter.ToInt32(wav, 40));

            // Each list entry is 11 ms, 485 stereo samples, of the 2125 Hz (1) or the 2295 Hz (0) tone.
            const int entrySamples = 485;
            var entries = new List<int>();
            for (int start = 44; start + entrySamples * 4 <= wav.Length; start += entrySamples * 4)
                entries.Add(Power(wav, start, entrySamples, 2125) > Power(wav, start, entrySamples, 2295) ? 1 : 0);

            // 50 padding entries, then per character 2 start entries, 5 bits of 2 entries (lowest
            // first) and 3 stop entries.
            var codes = new List<int>();
            for (int i = 50; codes.Count < 7; i += 15)
            {
                Assert.Equal(new[] { 0, 0 }, entries.GetRange(i, 2));
                Assert.Equal(new[] { 1, 1, 1 }, entries.GetRange(i + 12, 3));
                int code = 0;
                for (int bit = 0; bit < 5; bit++)
                    code |= entries[i + 2 + 2 * bit] << bit;
                codes.Add(code);
            }
            // A, B, FIGS, 1, LTRS, space, C
            Assert.Equal(new[] { 3, 25, 27, 23, 31, 4, 14 }, codes);
        }

        private static double Power(byte[] wav, int start, int samples, double hz)
        {
            double re = 0, im = 0;
            for (int n = 0; n < samples; n++)
            {
                double x = BitConverter.ToInt16(wav, start + n * 4);
                re += x * Math.Cos(2 * Math.PI * hz * n / 44100);
                im += x * Math.Sin(2 * Math.PI * hz * n / 44100);
            }
            return re * re + im * im;
        }
    }
}
