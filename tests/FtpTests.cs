/*
 * Runs CheckFTPDir against pyftpdlib, started through python3 on a free loopback port with a new
 * temporary folder as its root. xUnit builds a new FtpTests for each test and disposes it
 * afterwards, so every test gets its own server, folder and marker file. The test checks the
 * result by reading the server's folder straight from disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ReflectionStudio.Core;
using ReflectionStudio.Core.FTPClient;
using Xunit;

namespace WPFExcelReport.Tests
{
    /// <summary>CheckFTPDir against a local FTP server (Debian's pyftpdlib) started for the test and stopped after.</summary>
    public class FtpTests : IDisposable
    {
        private readonly string share = Path.Combine(Path.GetTempPath(), "ftp-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The test expects CheckFTPDir to upload this file, as it compares the put file's content
        /// with the text written here.
        /// </summary>
        private readonly string marker = PathHelper.ApplicationPath + "\\ftp.txt";
        private readonly Process server;
        private readonly int port;

        public FtpTests()
        {
            Directory.CreateDirectory(share);
            File.WriteAllText(marker, "ftp");
            // Port 0 lets the system pick a free port; the listener is stopped so the server can
            // bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // -w gives the user mill write access under the root named by -d; without it the
            // folder creation and the upload would be refused.
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -d " + share + " -w -u mill -P secret")
            { UseShellExecute = false, RedirectStandardError = true });
            // Standard error is redirected and read asynchronously into an empty handler, so the
            // server's log output is drained and never fills the pipe.
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();
            // Up to 100 tries 100 ms apart, about ten seconds; the first accepted connection ends
            // the constructor.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new TimeoutException("FTP server did not start");
        }

        public void Dispose()
        {
            // Kill only a process still running; the wait of at most five seconds lets it exit
            // before its root folder is deleted.
            if (!server.HasExited) server.Kill();
            server.WaitForExit(5000);
            Directory.Delete(share, true);
            File.Delete(marker);
        }

        [Fact]
        public void CheckFTPDirMakesMissingFoldersAndMarksOnlyANewYearFolder()
        {
            var report = new GreigeMasterReport { ftpClient = new FTPClient("127.0.0.1", port, "mill", "secret") };
            string year = Path.Combine(share, "Technical", "工艺单", "2026");

            // The first call must create Technical, the named folder and the year folder, then put
            // exactly one file whose name starts with the given text and the year.
            report.CheckFTPDir("Technical", "工艺单", "2026");

            string put = Directory.GetFiles(year).Single();
            Assert.StartsWith("创建于2026", Path.GetFileName(put));
            Assert.Equal("ftp", File.ReadAllText(put));

            File.Delete(put);
            // With the folders already there, a second call must put nothing, even after the first
            // file was removed.
            report.CheckFTPDir("Technical", "工艺单", "2026");
            Assert.Empty(Directory.GetFiles(year));
        }
    }
}
