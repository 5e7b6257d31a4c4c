using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlexButtons.Tests
{
    /// <summary>
    /// Each test starts from no stored settings, as at a first start, in the machine's culture.
    /// </summary>
    public abstract class Fresh
    {
        private static readonly CultureInfo machineCulture = CultureInfo.CurrentCulture;

        protected Fresh()
        {
            CultureInfo.CurrentCulture = machineCulture;
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\ZALMETRO").DeleteSubKeyTree("FlexButtons", false);
        }

        // Stores settings as the Settings dialog does, before the program starts.
        protected static void Settings(Action<RegInfo> change)
        {
            var regInfo = new RegInfo();
            regInfo.ReadRegistry();
            change(regInfo);
            regInfo.WriteRegistry();
        }

        // From here on numbers are read and written with a decimal comma, as in Germany.
        protected static void CommaDecimals()
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        }

        // Runs the window's messages until done, for five seconds at most.
        protected static bool Pump(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
                Application.DoEvents();
            return done();
        }
    }
}
