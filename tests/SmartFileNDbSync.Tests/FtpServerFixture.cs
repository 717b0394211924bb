using System;
using System.IO;
using Xunit;

namespace SmartFileNDbSync.Tests
{
    /// <summary>
    /// Runs the FTP stand-in (stubs/ftp/ftpserver.py) twice, each with its own home folder and one
    /// account: one lists in IIS's Unix style, the other in its DOS style.
    /// </summary>
    public class FtpServerFixture : IDisposable
    {
        public const string UserName = "ftptester";
        public const string Password = "ftp-secret";

        private readonly StandIn unixServer;
        private readonly StandIn dosServer;

        public string UnixHome { get; private set; }
        public string DosHome { get; private set; }
        public string UnixUrl { get; private set; }
        public string DosUrl { get; private set; }

        public FtpServerFixture()
        {
            UnixHome = FormHarness.NewFolder();
            DosHome = FormHarness.NewFolder();
            unixServer = Start(UnixHome, "unix");
            dosServer = Start(DosHome, "dos");
            UnixUrl = "ftp://127.0.0.1:" + unixServer.Port + "/";
            DosUrl = "ftp://127.0.0.1:" + dosServer.Port + "/";
        }

        private static StandIn Start(string home, string listing)
        {
            // A taken passive port is passed over by the server, so a few from a free one do.
            int passive = StandIn.FreePort();
            return new StandIn("stubs/ftp/ftpserver.py", "--passive-ports " + passive + "-" + (passive + 4)
                + " --user " + UserName + " --password " + Password
                + " --home " + StandIn.Quote(home) + " --listing " + listing);
        }

        /// <summary>
        /// Empties a home folder, keeping the folder itself.
        /// </summary>
        public static void Empty(string home)
        {
            foreach (string file in Directory.GetFiles(home))
            {
                File.Delete(file);
            }
            foreach (string folder in Directory.GetDirectories(home))
            {
                Directory.Delete(folder, true);
            }
        }

        public void Dispose()
        {
            unixServer.Dispose();
            dosServer.Dispose();
            Directory.Delete(UnixHome, true);
            Directory.Delete(DosHome, true);
        }
    }

    [CollectionDefinition("ftp")]
    public class FtpCollection : ICollectionFixture<FtpServerFixture>
    {
    }
}
