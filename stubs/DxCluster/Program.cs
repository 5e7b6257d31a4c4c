// Stand-in for a DX cluster node (a server on the amateur radio network). A TCP server on
// 127.0.0.1 and the port given: a client's first line is its callsign, and a line
// "DX <kHz> <call> <comment>" from any client goes to every client as
// "DX de <spotter>: <kHz> <call> <comment> <hhmm>Z". Usage: DxCluster <port>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DxCluster
{
    static class Program
    {
        static readonly List<StreamWriter> clients = new List<StreamWriter>();

        static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("DX cluster on " + listener.LocalEndpoint);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)).Start();
            }
        }

        static void Serve(TcpClient client)
        {
            var reader = new StreamReader(client.GetStream());
            var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
            var call = reader.ReadLine()?.Trim();
            Console.WriteLine(call + " logged in");
            lock (clients)
                clients.Add(writer);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var f = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length < 3 || f[0].ToUpper() != "DX")
                    continue;
                var spot = $"DX de {call}: {f[1]} {f[2]} {(f.Length > 3 ? f[3] : "")} {DateTime.UtcNow:HHmm}Z";
                Console.WriteLine(spot);
                lock (clients)
                    foreach (var c in clients)
                        c.WriteLine(spot);
            }
            lock (clients)
                clients.Remove(writer);
            Console.WriteLine(call + " left");
        }
    }
}
