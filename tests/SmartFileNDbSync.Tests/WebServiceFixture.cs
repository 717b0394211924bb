/*
 * Starts the web service script once for all tests in the "web service" collection. The script
 * gets a fresh data folder, a releases folder, the ads file and one account as arguments. Tests
 * put release zips into ReleasesFolder, call RalbeMex against BaseUri, and read recorded calls
 * back with ReadRecords. Dispose stops the process and deletes the temporary root with both
 * folders.
 */
using System;
using System.IO;
using RaldeNo;
using Xunit;

namespace SmartFileNDbSync.Tests
{
    /// <summary>
    /// Runs the web service stand-in (stubs/webservice/webservice.py) with its own temporary data
    /// and releases folders, and points RalbeMex.web_service_uri at it.
    /// </summary>
    public class WebServiceFixture : IDisposable
    {
        /// <summary>
        /// Passed to the script as email:password, and used by the ExecSQL tests to log in.
        /// </summary>
        public const string AccountEmail = "tester@example.com";
        public const string AccountPassword = "test-secret";

        private readonly StandIn service;
        private readonly string rootFolder = FormHarness.NewFolder();

        public string ReleasesFolder { get; private set; }
        public string ServerUri { get; private set; }
        public string BaseUri { get; private set; }

        public WebServiceFixture()
        {
            // Only the releases folder is created here; the data folder is only named in the
            // script's arguments.
            string data = Path.Combine(rootFolder, "data");
            ReleasesFolder = Path.Combine(rootFolder, "releases");
            Directory.CreateDirectory(ReleasesFolder);
            service = new StandIn("stubs/webservice/webservice.py", "--data " + StandIn.Quote(data)
                + " --releases " + StandIn.Quote(ReleasesFolder)
                + " --ads " + StandIn.Quote(Path.Combine(StandIn.RepoRoot, "stubs", "webservice", "ads.txt"))
                + " --account " + StandIn.Quote(AccountEmail + ":" + AccountPassword));
            ServerUri = "http://127.0.0.1:" + service.Port;
            // BaseUri adds the service path to ServerUri, while download links are expected
            // directly under ServerUri.
            BaseUri = ServerUri + "/WcfWebService.svc/v2";
            RalbeMex.web_service_uri = BaseUri;
        }

        /// <summary>
        /// The lines recorded for one kind of call (AppAccessLog, AppAccessLogDetail, CreateTicket, ...).
        /// </summary>
        public string[] ReadRecords(string kind)
        {
            string path = Path.Combine(rootFolder, "data", "records", kind + ".jsonl");
            // A kind with no recorded call yet has no file, so it gives an empty array.
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        public void Dispose()
        {
            service.Dispose();
            Directory.Delete(rootFolder, true);
        }
    }

    /// <summary>
    /// Ties the collection name to one WebServiceFixture shared by every class in the collection.
    /// </summary>
    [CollectionDefinition("web service")]
    public class WebServiceCollection : ICollectionFixture<WebServiceFixture>
    {
    }
}
