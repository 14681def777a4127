// Stand-in: serves one Station over TCP port 1024, the UDP scan ports and a serial port path (not
// a real device).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DeviceStandIn
{
    public class StandIn : IDisposable
    {
        public const int PconnPort = 1024;

        private readonly List<IDisposable> open = new List<IDisposable>();

        public Station Station { get; private set; }

        /// <summary>
        /// Serves the station on address:1024 and the scan on address's UDP ports 8967, 64321 and
        /// 1024 when address is given, and on the serial port path (a device such as a
        /// pseudo-terminal) when that is given.
        /// </summary>
        public StandIn(string stationFile, string address, string serialPath = null)
        {
            Station = Station.Load(stationFile);
            PconnHandler handler = new PconnHandler(Station);
            if (!string.IsNullOrEmpty(address))
            {
                TcpListener listener = new TcpListener(IPAddress.Parse(address), PconnPort);
                listener.Start();
                open.Add(listener);
                Run(() =>
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        lock (open) open.Add(client);
                        Run(() => ServeUntilRestart(handler, client));
                    }
                });
                ScanHandler scan = new ScanHandler(Station);
                foreach (int port in ScanHandler.Ports)
                {
                    UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Parse(address), port));
                    // The socket is closed on Dispose, not the client, which would be found gone by
                    // a Receive running at that moment.
                    open.Add(udp.Client);
                    Run(() =>
                    {
                        while (true)
                        {
                            IPEndPoint from = null;
                            byte[] reply = scan.HandleFrame(udp.Receive(ref from));
                            if (reply != null)
                            {
                                udp.Send(reply, reply.Length, from);
                            }
                        }
                    });
                }
            }
            if (!string.IsNullOrEmpty(serialPath))
            {
                FileStream port = new FileStream(serialPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                open.Add(port);
                Run(() => ServeAll(handler, port));
            }
        }

        private static void ServeAll(PconnHandler handler, Stream stream)
        {
            while (handler.Serve(stream))
            {
            }
        }

        /// <summary>
        /// Serves one TCP connection until the station restarts, which drops it, as a real
        /// station's restart does: the reply to the restart still goes out, a request that comes
        /// after gets none.
        /// </summary>
        private void ServeUntilRestart(PconnHandler handler, TcpClient client)
        {
            int restarts = Station.Restarts;
            while (handler.Serve(client.GetStream(), () => Station.Restarts == restarts))
            {
            }
            client.Close();
        }

        /// <summary>
        /// Runs a serving loop in the background; it ends when its socket or port is closed.
        /// </summary>
        private static void Run(Action loop)
        {
            new Thread(() =>
            {
                try
                {
                    loop();
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException || ex is InvalidOperationException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            lock (open)
            {
                open.ForEach(o => o.Dispose());
                open.Clear();
            }
        }
    }
}
