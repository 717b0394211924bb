/*
 * Calls RalbeMex's web service methods against WebServiceFixture's service and checks both the
 * returned values and what the service stored. The calls covered are the release check, access
 * logging, CreateTicket and ExecSQL. The constructor points the static RalbeMex.web_service_uri at
 * the fixture before every test. Has reads one stored record, kept as one JSON object per line,
 * and matches its id and a request field.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using RaldeNo;
using Xunit;

namespace SmartFileNDbSync.Tests
{
    /// <summary>
    /// The "web service" collection runs these tests one at a time on a single shared
    /// WebServiceFixture.
    /// </summary>
    [Collection("web service")]
    public class RalbeMexTests
    {
        private readonly WebServiceFixture service;

        public RalbeMexTests(WebServiceFixture fixture)
        {
            service = fixture;
            // The field is static, so each test's constructor sets it again.
            RalbeMex.web_service_uri = fixture.BaseUri;
        }

        [Fact]
        public void CheckNewerVersions_ListsANewerRelease()
        {
            // A release file named by its version. It is deleted right after the call so other
            // tests don't see it.
            string release = Path.Combine(service.ReleasesFolder, "20300.zip");
            File.WriteAllText(release, "release 2.0.3");

            var table = RalbeMex.CheckNewerVersions("967", "20200");
            File.Delete(release);

            Assert.NotNull(table);
            var row = table.Rows.Cast<System.Data.DataRow>().Single(r => (string)r["newer_version"] == "20300");
            // The link is built on ServerUri, not on the BaseUri that the calls go to.
            Assert.Equal(service.ServerUri + "/releases/20300.zip", row["download_uri"]);
            // Expected to be today, the day the file was written, in yyyy-MM-dd form.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), row["released_date"]);
        }

        [Fact]
        public void CheckNewerVersions_GivesNullWhenNoneIsNewer()
        {
            Assert.Null(RalbeMex.CheckNewerVersions("967", "999999999"));
        }

        [Fact]
        public void LoggingCalls_AreRecordedInTheDataFolder()
        {
            string log = RalbeMex.WriteAppAccessLog("10.1.2.3", "test.start");
            Assert.Matches("^Suc:[0-9]+$", log);
            // Replies are "Suc:" followed by the new id, and Substring(4) drops those four
            // characters.
            string logId = log.Substring(4);
            Assert.Contains(service.ReadRecords("AppAccessLog"), line => Has(line, logId, "ext_ip", "10.1.2.3"));

            string detail = RalbeMex.WriteAppAccessLogDetails(logId, "test.detail");
            Assert.Matches("^Suc:[0-9]+$", detail);
            // The detail record must point back at the first log through log_id.
            Assert.Contains(service.ReadRecords("AppAccessLogDetail"), line => Has(line, detail.Substring(4), "log_id", logId));

            string ticket = RalbeMex.CreateTicket("2", "Test subject", "Test description", "tester@example.com", "10.1.2.3");
            Assert.Matches("^Suc:[0-9]+$", ticket);
            Assert.Contains(service.ReadRecords("CreateTicket"), line => Has(line, ticket.Substring(4), "sup_subject", "Test subject"));
        }

        [Fact]
        public void ExecSQL_InsertThenSelectGivesTheRows()
        {
            // A GUID in "N" form is 32 hex digits without dashes, so each run gets its own table.
            string table = "items_" + Guid.NewGuid().ToString("N");
            string email = WebServiceFixture.AccountEmail;
            string pwd = WebServiceFixture.AccountPassword;

            Assert.Equal(0, RalbeMex.ExecSQL(email, pwd, "CREATE TABLE " + table + " (id INTEGER, name TEXT)").Rows.Count);
            RalbeMex.ExecSQL(email, pwd, "INSERT INTO " + table + " VALUES (1, 'one'), (2, 'two')");
            var rows = RalbeMex.ExecSQL(email, pwd, "SELECT id, name FROM " + table + " ORDER BY id");

            Assert.Equal(new[] { "id", "name" }, rows.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, rows.Rows.Count);
            // Values come back as strings, so id 1 reads as "1".
            Assert.Equal("1", rows.Rows[0]["id"]);
            Assert.Equal("two", rows.Rows[1]["name"]);
        }

        [Fact]
        public void ExecSQL_WithAWrongAccountThrowsTheServiceMessage()
        {
            var refused = Assert.Throws<Exception>(() => RalbeMex.ExecSQL(WebServiceFixture.AccountEmail, "wrong", "SELECT 1 AS one"));

            // The service's refusal text becomes the exception message.
            Assert.Equal("account refused: wrong email or password", refused.Message);
        }

        private static bool Has(string line, string id, string field, string value)
        {
            // Each stored line is a JSON object holding id, with the request's fields under
            // request.
            var record = JObject.Parse(line);
            return (string)record["id"] == id && (string)record["request"][field] == value;
        }
    }
}
