// Stand-in for CW Skimmer's telnet server (a Windows program that decodes CW off the radio). A
// TCP server on 127.0.0.1 and the port given (7301 unless given) that reads a client's login and
// password lines and prints each SKIMMER/ command. Lines typed on standard input go to the
// clients: "spot <call> <kHz>" as a "DX de ..." line and "click <call> <kHz>" as a
// "To ALL de SKIMMER <time> : Clicked on "<call>" at <kHz>" line. Usage: CwSkimmer [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CwSkimmer
{
    static class Program
    {
        static readonly List<StreamWriter> clients = new List<StreamWriter>();

        static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 7301);
            listener.Start();
            Console.WriteLine("CW Skimmer on " + listener.LocalEndpoint);
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)).Start();
                }
            }) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var f = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (f.Length != 3)
                    continue;
                var time = DateTime.UtcNow.ToString("HHmm") + "Z";
                if (f[0] == "spot")
                    Send($"DX de SKIMMER-#: {f[2]} {f[1]} CW 24 dB 22 WPM CQ {time}");
                else if (f[0] == "click")
                    Send($"To ALL de SKIMMER {time} : Clicked on \"{f[1]}\" at {f[2]}");
            }
        }

        static void Send(string line)
        {
            lock (clients)
                foreach (var c in clients)
                    c.WriteLine(line);
        }

        static void Serve(TcpClient client)
        {
            var reader = new StreamReader(client.GetStream());
            Console.WriteLine("login " + reader.ReadLine());
            Console.WriteLine("password " + reader.ReadLine());
            var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
            lock (clients)
                clients.Add(writer);
            string line;
            while ((line = reader.ReadLine()) != null)
                if (line.StartsWith("SKIMMER/"))
                    Console.WriteLine(line);
            lock (clients)
                clients.Remove(writer);
        }
    }
}
