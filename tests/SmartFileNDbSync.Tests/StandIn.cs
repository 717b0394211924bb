/*
 * Starts a Python script from the repository as a child process on a free loopback port, and
 * blocks until that port accepts a TCP connection, so Port is usable once the constructor returns.
 * The script's stdout and stderr are gathered into one buffer, which is read only to build the
 * error when startup fails. Dispose kills the process if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmartFileNDbSync.Tests
{
    /// <summary>
    /// A stand-in from stubs/ run by Debian's python for the tests, on a free 127.0.0.1 port given
    /// as --port; stopped on Dispose.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();

        public int Port { get; private set; }

        public StandIn(string script, string arguments)
        {
            Port = FreePort();
            ProcessStartInfo info = new ProcessStartInfo("/usr/bin/python3",
                Quote(Path.Combine(RepoRoot, script)) + " --port " + Port + " " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            process = new Process();
            process.StartInfo = info;
            // Both streams call Keep from background threads, hence the lock around the shared
            // StringBuilder.
            process.OutputDataReceived += (sender, e) => Keep(e.Data);
            process.ErrorDataReceived += (sender, e) => Keep(e.Data);
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            WaitUntilAnswering(script);
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    // The process may exit on its own between the check and Kill. The
                    // InvalidOperationException this can raise is swallowed so that Dispose still
                    // releases the Process.
                    process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
        }

        private void Keep(string line)
        {
            // A null line marks the end of a stream and is skipped.
            if (line != null)
            {
                lock (output)
                {
                    output.AppendLine(line);
                }
            }
        }

        private void WaitUntilAnswering(string script)
        {
            // Up to 100 tries, 100 ms apart, which is about ten seconds, stopping early if the
            // script exits.
            for (int attempt = 0; attempt < 100 && !process.HasExited; attempt++)
            {
                try
                {
                    using (TcpClient client = new TcpClient())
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
            lock (output)
            {
                // Reached on timeout or early exit. The message carries everything the script has
                // printed so far.
                throw new InvalidOperationException(script + " did not start on port " + Port + ": " + output);
            }
        }

        public static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused port, which is read back from
            // LocalEndpoint and released by Stop so the script can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The checkout's root folder. The runner may shadow-copy the assembly elsewhere: CodeBase
        /// keeps the folder it was built to.
        /// </summary>
        public static string RepoRoot
        {
            get
            {
                string folder = Path.GetDirectoryName(new Uri(typeof(StandIn).Assembly.CodeBase).LocalPath);
                // Walks up from the build folder to the first folder holding
                // SmartFileNDbSync.slnx. With none above, GetDirectoryName ends at null and
                // Path.Combine throws.
                while (!File.Exists(Path.Combine(folder, "SmartFileNDbSync.slnx")))
                {
                    folder = Path.GetDirectoryName(folder);
                }
                return folder;
            }
        }

        public static string Quote(string text)
        {
            // Wraps the text in double quotes and escapes backslashes and quotes, so a"b becomes
            // "a\"b" and stays one argument.
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
