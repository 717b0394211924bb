/*
 * Calls each RalbeMex client method once against the service address given on the command line and
 * prints every answer. The order matters in two places. The log id parsed from WriteAppAccessLog
 * feeds WriteAppAccessLogDetails. The create, insert and select ExecSQL calls build a table and
 * then read it back. The exit code is 2 when arguments are missing and 0 otherwise.
 */
using System;
using System.Data;
using System.Text;

namespace RaldeNo.Example
{
    /// <summary>
    /// Calls the RaldeNo web service calls that the program itself does not make, and prints what comes back.
    /// Usage: RaldeNoExample.exe SERVICE_URI EMAIL PASSWORD
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: RaldeNoExample.exe SERVICE_URI EMAIL PASSWORD");
                Console.WriteLine("  e.g. RaldeNoExample.exe http://127.0.0.1:8731/WcfWebService.svc/v2 someone@example.com secret");
                // Nothing is sent to the service when fewer than three arguments are given.
                return 2;
            }
            RalbeMex.web_service_uri = args[0];
            string email = args[1];
            string pwd = args[2];
            string ip = "127.0.0.1";

            Console.WriteLine("Web service: " + RalbeMex.web_service_uri);
            Console.WriteLine("CreateTicket: " + RalbeMex.CreateTicket("1", "Example ticket", "Sent by the RaldeNo example program.", email, ip));
            Console.WriteLine("SaveUserAccessData: " + RalbeMex.SaveUserAccessData(ip, DateTime.Now.Ticks));

            string log = RalbeMex.WriteAppAccessLog(ip, "example.start");
            Console.WriteLine("WriteAppAccessLog: " + log);
            // An answer of "Suc:42" gives the id "42". Any answer that does not start with "Suc:"
            // sends "0" instead.
            string logId = log.StartsWith("Suc:") ? log.Substring(4) : "0";
            Console.WriteLine("WriteAppAccessLogDetails(" + logId + "): " + RalbeMex.WriteAppAccessLogDetails(logId, "example.detail"));
            Console.WriteLine("SendUserIPInfo: " + RalbeMex.SendUserIPInfo(ip));
            Console.WriteLine("GetAds: " + RalbeMex.GetAds("967"));

            // IF NOT EXISTS lets repeated runs skip the create. Each run adds two more rows, and
            // the select, ordered by id descending with LIMIT 2, shows only the newest two.
            PrintTable("ExecSQL create", RalbeMex.ExecSQL(email, pwd,
                "CREATE TABLE IF NOT EXISTS example_items (id INTEGER PRIMARY KEY, name TEXT, added TEXT)"));
            PrintTable("ExecSQL insert", RalbeMex.ExecSQL(email, pwd,
                "INSERT INTO example_items (name, added) VALUES ('first item', datetime('now')), ('second item', datetime('now'))"));
            PrintTable("ExecSQL select", RalbeMex.ExecSQL(email, pwd,
                "SELECT id, name, added FROM example_items ORDER BY id DESC LIMIT 2"));
            // Only this call is wrapped. An exception from any other call ends the program.
            try
            {
                PrintTable("ExecSQL with a wrong account", RalbeMex.ExecSQL(email, pwd + "-wrong", "SELECT id FROM example_items"));
            }
            catch (Exception ex)
            {
                Console.WriteLine("ExecSQL with a wrong account: " + ex.Message);
            }
            Console.WriteLine("  (a refusal: ExecSQL throws the service's message when it answers Fail, gives null when no answer comes)");

            Console.WriteLine("CheckLicenseOnline: " + RalbeMex.CheckLicenseOnline("0", "967", "0", ip));
            Console.WriteLine("ActivateLicenseOnline_New: " + RalbeMex.ActivateLicenseOnline_New("0", "967", "0", "0", "0"));
            Console.WriteLine("FirstRun: " + RalbeMex.FirstRun("967", "0", DateTime.Now.ToString("yyyy-MM-dd")));
            return 0;
        }

        /// <summary>
        /// A null table prints "no answer". A table with no columns prints only its counts.
        /// Otherwise the output is a header of column names, then one line per row.
        /// </summary>
        private static void PrintTable(string title, DataTable table)
        {
            if (table == null)
            {
                Console.WriteLine(title + ": null (no answer)");
                return;
            }
            Console.WriteLine(title + ": " + table.Columns.Count + " column(s), " + table.Rows.Count + " row(s)");
            if (table.Columns.Count == 0)
            {
                return;
            }
            // Each line starts with two spaces and joins its values with tabs. TrimEnd removes the
            // trailing tab, and DBNull cells print as empty text.
            StringBuilder line = new StringBuilder("  ");
            foreach (DataColumn column in table.Columns)
            {
                line.Append(column.ColumnName).Append('\t');
            }
            Console.WriteLine(line.ToString().TrimEnd());
            foreach (DataRow row in table.Rows)
            {
                line = new StringBuilder("  ");
                foreach (object value in row.ItemArray)
                {
                    line.Append(value).Append('\t');
                }
                Console.WriteLine(line.ToString().TrimEnd());
            }
        }
    }
}
