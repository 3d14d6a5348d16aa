/*
 * Starts an FTP server process on the loopback address over a new temporary folder, for tests that
 * upload to or download from a head-office server. The constructor picks a free port, launches the
 * server and waits until it accepts connections. Dispose kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Qualatra.Tests.App
{
    /// <summary>A real FTP server on 127.0.0.1 (Debian's python3-pyftpdlib) serving a temporary folder.</summary>
    public sealed class LocalFtp : IDisposable
    {
        public string Root { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ftp-" + Guid.NewGuid().ToString("N"))).FullName;
        public int Port { get; }
        public string Host => "127.0.0.1:" + Port;
        public const string User = "qualatra", Password = "secret";
        readonly Process process;

        public LocalFtp()
        {
            // Port 0 lets the system choose a free port, which is read and then released for the
            // server to bind.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                $"-m pyftpdlib -i 127.0.0.1 -p {Port} -w -d {Root} -u {User} -P {Password}")
            { RedirectStandardError = true, RedirectStandardOutput = true });
            // Polls up to 100 times at 100 ms, about 10 s in all, and returns at the first
            // accepted connection.
            for (var i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new InvalidOperationException("The FTP server did not start.");
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited, and that
            // case is ignored.
            try { process.Kill(); } catch (InvalidOperationException) { }
        }
    }
}
