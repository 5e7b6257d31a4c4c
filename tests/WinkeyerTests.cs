using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace FlexButtons.Tests
{
    public class WinkeyerTests : Fresh
    {
        [Fact]
        public void SpeedAndSendButtonsOpenTheKeyerAndSendItsCommands()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string port = Path.Combine(dir, "wk0"), far = Path.Combine(dir, "wk1");
            var socat = Process.Start("socat", $"pty,raw,echo=0,link={port} pty,raw,echo=0,link={far}");
            try
            {
                while (!File.Exists(far))
                    Thread.Sleep(50);
                var got = new List<byte>();
                var keyer = new Thread(() => Answer(far, got)) { IsBackground = true };
                keyer.Start();

                using (var form = new MainForm())
                {
                    form.Show();
                    form.RunAction($"«Winkeyer¦Speed¦{port}¦28¦¦»");
                    form.RunAction($"«Winkeyer¦Send¦{port}¦CQ TEST¦¦»");
                    form.Close();
                }
                Thread.Sleep(500);

                byte[] expected = { 19, 19, 19, 0, 2, 0, 4, (byte)'U', 0, 11, 2, 28, (byte)'C', (byte)'Q', (byte)' ',
                    (byte)'T', (byte)'E', (byte)'S', (byte)'T', 0, 1, 0, 3 };
                lock (got)
                    Assert.Equal(expected, got.ToArray());
            }
            finally
            {
                socat.Kill();
            }
        }

        // The keyer's end: records each byte, answers host open with a version and the echo test
        // with its byte.
        private static void Answer(string far, List<byte> got)
        {
            // Mono's FileStream writes its whole read buffer back when one stream does both.
            using (var keyer = new FileStream(far, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var answer = new FileStream(far, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                // command is the admin command under way: 0 after an admin byte, then its code
                int b, command = -1;
                try
                {
                    while ((b = keyer.ReadByte()) >= 0)
                    {
                        lock (got)
                            got.Add((byte)b);
                        if (command == 0 && b == 2)
                            answer.WriteByte(23);
                        if (command == 4)
                            answer.WriteByte((byte)b);
                        answer.Flush();
                        command = command == 0 ? b : (b == 0 ? 0 : -1);
                    }
                }
                catch (IOException)
                {
                    // the pty is gone at the end of the test
                }
            }
        }
    }
}
