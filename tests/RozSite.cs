using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LibRoz.Tests
{
    /// <summary>
    /// Runs the stand-in ranking site (stubs/RozSite) on a free loopback port until disposed.
    /// </summary>
    public sealed class RozSite : IDisposable
    {
        /// <summary>
        /// Owned by this instance and ended only in Dispose.
        /// </summary>
        readonly Process process;

        public WebProxy Proxy { get; }

        public RozSite() : this(null)
        {
        }

        internal RozSite(string dataPath)
        {
            var port = FreePort();
            var start = new ProcessStartInfo("dotnet");
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "RozSite.dll"));
            start.ArgumentList.Add("--urls");
            start.ArgumentList.Add($"http://127.0.0.1:{port}");
            // With no path, the site reads its default characters file.
            if (dataPath != null)
            {
                start.ArgumentList.Add("--data");
                start.ArgumentList.Add(dataPath);
            }
            process = Process.Start(start);
            Proxy = new WebProxy($"http://127.0.0.1:{port}");

            // Waits up to 30 seconds for the site to listen.
            for (var tries = 0; ; ++tries)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                    }
                    break;
                }
                catch (SocketException) when (tries < 300)
                {
                    // Sleeps 100 ms between tries; once tries reaches 300 the filter fails and the
                    // SocketException leaves the constructor.
                    Thread.Sleep(100);
                }
            }
        }

        public static int FreePort()
        {
            // Binding to port 0 lets the OS choose an unused port, which is read back and then
            // released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // True also kills the process's descendants.
            process.Kill(true);
            process.WaitForExit();
        }
    }
}
