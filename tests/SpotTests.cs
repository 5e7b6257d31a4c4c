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
        public void AClusterSpotIsHandedToTheRadio()
        {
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
                Assert.Equal("N0CALL", reader.ReadLine());
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                writer.Write("DX de W1AW:     14025.0  K1ABC        CQ                      1200Z\r\n");

                Assert.True(Pump(() => form.Radio.SpotsList.Count > 0));
                var spot = form.Radio.SpotsList.Single();
                Assert.Equal("K1ABC", spot.Callsign);
                Assert.Equal(14.025, spot.RXFrequency, 6);
                Assert.Equal("DXC", spot.Source);
                form.Close();
            }
            cluster.Stop();
        }

        [Fact]
        public void ASkimmerClickTunesTheActiveSlice()
        {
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
                var login = Enumerable.Range(0, 5).Select(i => reader.ReadLine()).ToArray();
                Assert.Equal(new[] { "FX0BTN", "flexbuttons", "SKIMMER/LO_FREQ 14100", "SKIMMER/QSY 14100", "SKIMMER/START" }, login);
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                writer.Write("To ALL de SKIMMER 1200Z : Clicked on \"K1ABC\" at 14025.0\r\n");

                Assert.True(Pump(() => form.Radio.ActiveSlice.Freq != 14.1));
                Assert.Equal(14.025, form.Radio.ActiveSlice.Freq, 6);
                form.Close();
            }
            skimmer.Stop();
        }
    }
}
