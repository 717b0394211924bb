using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RaldeNo;
using Xunit;

namespace SmartFileNDbSync.Tests
{
    /// <summary>
    /// Starts the web service stand-in (stubs/webservice/webservice.py) on a free 127.0.0.1 port with its own
    /// temporary data and releases folders, points RalbeMex.web_service_uri at it and stops it on Dispose.
    /// </summary>
    public class WebServiceFixture : IDisposable
    {
        public const string AccountEmail = "tester@example.com";
        public const string AccountPassword = "test-secret";

        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();
        private readonly string previousUri;

        public string RootFolder { get; private set; }
        public string DataFolder { get; private set; }
        public string ReleasesFolder { get; private set; }
        public string RecordsFolder { get; private set; }
        public int Port { get; private set; }
        public string ServerUri { get; private set; }
        public string BaseUri { get; private set; }

        public WebServiceFixture()
        {
            string repoRoot = FindRepoRoot();
            RootFolder = Path.Combine(Path.GetTempPath(), "webservice-test-" + Guid.NewGuid().ToString("N"));
            DataFolder = Path.Combine(RootFolder, "data");
            ReleasesFolder = Path.Combine(RootFolder, "releases");
            RecordsFolder = Path.Combine(DataFolder, "records");
            Directory.CreateDirectory(DataFolder);
            Directory.CreateDirectory(ReleasesFolder);

            Port = FreePort();
            ServerUri = "http://127.0.0.1:" + Port;
            BaseUri = ServerUri + "/WcfWebService.svc/v2";

            string script = Path.Combine(repoRoot, "stubs", "webservice", "webservice.py");
            var info = new ProcessStartInfo("/usr/bin/python3",
                Quote(script) + " --port " + Port + " --data " + Quote(DataFolder) + " --releases " + Quote(ReleasesFolder)
                + " --ads " + Quote(Path.Combine(repoRoot, "stubs", "webservice", "ads.txt"))
                + " --account " + Quote(AccountEmail + ":" + AccountPassword));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            process = new Process();
            process.StartInfo = info;
            process.OutputDataReceived += (sender, e) => Keep(e.Data);
            process.ErrorDataReceived += (sender, e) => Keep(e.Data);
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            WaitUntilAnswering();
            previousUri = RalbeMex.web_service_uri;
            RalbeMex.web_service_uri = BaseUri;
        }

        /// <summary>The lines recorded for one kind of call (AppAccessLog, AppAccessLogDetail, CreateTicket, ...).</summary>
        public string[] ReadRecords(string kind)
        {
            string path = Path.Combine(RecordsFolder, kind + ".jsonl");
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        public void Dispose()
        {
            RalbeMex.web_service_uri = previousUri ?? RalbeMex.web_service_uri;
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
            try
            {
                Directory.Delete(RootFolder, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private void Keep(string line)
        {
            if (line != null)
            {
                lock (output)
                {
                    output.AppendLine(line);
                }
            }
        }

        private void WaitUntilAnswering()
        {
            for (int attempt = 0; attempt < 100; attempt++)
            {
                if (process.HasExited)
                {
                    break;
                }
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, Port);
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            string said;
            lock (output)
            {
                said = output.ToString();
            }
            throw new InvalidOperationException("The web service stand-in did not start on port " + Port + ": " + said);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string FindRepoRoot()
        {
            // The runner may shadow-copy the assembly elsewhere: CodeBase keeps the folder it was built to.
            string[] starts =
            {
                Path.GetDirectoryName(new Uri(typeof(WebServiceFixture).Assembly.CodeBase).LocalPath),
                AppDomain.CurrentDomain.BaseDirectory,
                Directory.GetCurrentDirectory(),
            };
            foreach (string start in starts)
            {
                string folder = start;
                for (int depth = 0; depth < 20 && !string.IsNullOrEmpty(folder); depth++)
                {
                    if (File.Exists(Path.Combine(folder, "SmartFileNDbSync.slnx")))
                    {
                        return folder;
                    }
                    folder = Path.GetDirectoryName(folder);
                }
            }
            throw new InvalidOperationException("No SmartFileNDbSync.slnx above " + string.Join(", ", starts));
        }

        private static string Quote(string text)
        {
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }

    [CollectionDefinition("web service")]
    public class WebServiceCollection : ICollectionFixture<WebServiceFixture>
    {
    }
}
