using System;
using System.IO;
using Xunit;

namespace FlexButtons.Tests
{
    public class N1mmTests
    {
        [Fact]
        public void CwMacroFileFillsRunAndSnPMacrosAndCutNumbersReplaceDigits()
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "N1MM Logger+", "FunctionKeyMessages");
            Directory.CreateDirectory(dir);
            // One header line, then 12 Run macros and 12 SnP macros.
            var lines = new string[25];
            lines[0] = "# RUN messages";
            for (int i = 1; i <= 12; i++)
            {
                lines[i] = "F" + i + " Run" + i + ",RUN " + i;
                lines[12 + i] = "F" + i + " SnP" + i + ",SNP " + i;
            }
            File.WriteAllLines(Path.Combine(dir, "test.mc"), lines);

            // The other two macro files do not exist.
            N1mm.LoadMacroFiles("test.mc", "none.mc", "none.mc");

            Assert.Equal("F1 Run1,RUN 1", N1mm.CwRunMacros[0]);
            Assert.Equal("F12 Run12,RUN 12", N1mm.CwRunMacros[11]);
            Assert.Equal("F1 SnP1,SNP 1", N1mm.CwSnPMacros[0]);
            Assert.Equal("F12 SnP12,SNP 12", N1mm.CwSnPMacros[11]);
            // Cut numbers turn 9 into N, 0 into T and 1 into A: "599 01" becomes "5NN TA".
            Assert.Equal("5NN TA", N1mm.FixupCut("599 01"));
        }
    }
}
