using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace FlexButtons.Tests
{
    public class SpotTests : Fresh
    {
        [Fact]
        public void ClusterSpotsAreHandedToTheRadio()
        {
            // A comma culture checks that "14025.0" is parsed the same in every culture.
            CommaDecimals();
            // Port 0 lets the system pick a free port.
            var cluster = new TcpListener(IPAddress.Loopback, 0);
            cluster.Start();
            Settings(r =>
            {
                r.Spots = "127.0.0.1:" + ((IPEndPoint)cluster.LocalEndpoint).Port;
                r.Callsign = "N0CALL";
            });
            using (var form = new MainForm())
            using (var client = cluster.AcceptTcpClient())
            {
                var reader = new StreamReader(client.GetStream());
                // The callsign is the first line sent after connecting.
                Assert.Equal("N0CALL", reader.ReadLine());
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                // two lines at once, then a line in two parts
                writer.Write("DX de W1AW:     14025.0  K1ABC        CQ                      1200Z\r\n" +
                    "DX de W1AW:      7012.5  K2DEF        CQ                      1201Z\r\nDX de W1AW:    ");
                // Two complete lines must arrive before the rest of the split line is sent.
                Pump(() => form.Radio.SpotsList.Count == 2);
                writer.Write(" 21030.0  K3GHI        CQ                      1202Z\r\n");

                Assert.True(Pump(() => form.Radio.SpotsList.Count == 3));
                Assert.Equal(new[] { "K1ABC", "K2DEF", "K3GHI" }, form.Radio.SpotsList.Select(s => s.Callsign));
                // kHz becomes MHz: 14025.0 gives 14.025.
                Assert.Equal(new[] { 14.025, 7.0125, 21.03 }, form.Radio.SpotsList.Select(s => s.RXFrequency));
                Assert.All(form.Radio.SpotsList, s => Assert.Equal("DXC", s.Source));
                form.Close();
            }
            cluster.Stop();
        }

        [Fact]
        public void SkimmerSpotsGoToTheRadioAndAClickTunesTheActiveSlice()
        {
            CommaDecimals();
            var skimmer = new TcpListener(IPAddress.Loopback, 0);
            skimmer.Start();
            Settings(r =>
            {
                r.Spots = "CWSKIMMER";
                r.CwSkimmerPort = ((IPEndPoint)skimmer.LocalEndpoint).Port;
            });
            using (var form = new MainForm())
            using (var client = skimmer.AcceptTcpClient())
            {
                var reader = new StreamReader(client.GetStream());
                // Five login lines. 14100 is the starting 14.1 MHz in kHz.
                var login = Enumerable.Range(0, 5).Select(i => reader.ReadLine()).ToArray();
                Assert.Equal(new[] { "FX0BTN", "flexbuttons", "SKIMMER/LO_FREQ 14100", "SKIMMER/QSY 14100", "SKIMMER/START" }, login);
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                writer.Write("DX de SKIMMER:   7012.5  K2DEF        CW    24 dB  22 WPM  CQ  1200Z\r\n" +
                    "To ALL de SKIMMER 1200Z : Clicked on \"K1ABC\" at 14025.0\r\n");

                // The click moves the slice off its starting 14.1 MHz.
                Assert.True(Pump(() => form.Radio.ActiveSlice.Freq != 14.1));
                Assert.Equal(14.025, form.Radio.ActiveSlice.Freq, 6);
                // The clicked call tunes the slice but is not added as a spot.
                var spot = form.Radio.SpotsList.Single();
                Assert.Equal("K2DEF", spot.Callsign);
                Assert.Equal(7.0125, spot.RXFrequency, 6);
                form.Close();
            }
            skimmer.Stop();
        }
    }
}
