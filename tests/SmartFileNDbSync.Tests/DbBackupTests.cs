/*
 * Drives the main window's database backup projects end to end against a SQL Server process that
 * SqlServerFixture starts once for the class. Each test builds BackupSqlDbTask settings with Task,
 * saves them as a project and opens it through Run. Run waits for the background backup to end and
 * for its closing message, and Backups then lists the .bak files a task left in its Hourly folder.
 * The tests cover per-database backups, removal of an older backup both locally and on a UNC
 * share, the messages for an unknown database, a wrong login and a missing sync folder, and the
 * hourly timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EasyFileSync;
using IxneLorWcfService;
using Xunit;

namespace SmartFileNDbSync.Tests
{
    /// <summary>
    /// Runs the SQL Server stand-in (stubs/sqlserver/sqlserver.py) with one login and two
    /// databases.
    /// </summary>
    public sealed class SqlServerFixture : IDisposable
    {
        public const string User = "backup";
        /// <summary>
        /// Has a space and an @, so it goes through StandIn.Quote on the command line; Task gives
        /// the same text as the database password.
        /// </summary>
        public const string Password = "b@ckup pw";
        /// <summary>
        /// xUnit builds this fixture once for the test class and disposes it after the last test.
        /// The server knows the databases sales, stock and hr, so any other name, such as nosuch,
        /// is unknown to it.
        /// </summary>
        public readonly StandIn Server = new StandIn("stubs/sqlserver/sqlserver.py",
            "--user " + User + " --password " + StandIn.Quote(Password) + " --databases sales,stock,hr");

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// Database backup projects, started from the main window's command and timer.
    /// </summary>
    public class DbBackupTests : IClassFixture<SqlServerFixture>, IDisposable
    {
        private readonly SqlServerFixture sql;
        private readonly FormHarness harness = new FormHarness();
        private readonly string folder = FormHarness.NewFolder();
        private readonly FrmEasyFileSync form = new FrmEasyFileSync();

        public DbBackupTests(SqlServerFixture fixture)
        {
            sql = fixture;
            form.Show();
        }

        public void Dispose()
        {
            // Stopped first so a tick can't start a backup on a form and folder that are being
            // torn down.
            FormHarness.Get<System.Windows.Forms.Timer>(form, "timerDbBackup").Enabled = false;
            form.Dispose();
            harness.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Both database credentials are passed through GSEncryption.Encrypt, while the share
        /// credentials stay empty for a local sync folder. The sync folder is created here, so a
        /// test that wants it missing must delete it afterwards.
        /// </summary>
        private BackupSqlDbTask Task(string name, string dbNames, string password)
        {
            BackupSqlDbTask task = new BackupSqlDbTask();
            task.TaskName = name;
            task.BackupFolder = folder + "/" + name;
            task.SyncFolder = folder + "/" + name + "-synced";
            // The host,port form is how SQL Server connection strings give a non-default port.
            task.DbServerName = "127.0.0.1," + sql.Server.Port;
            task.DbUserName = GSEncryption.Encrypt(SqlServerFixture.User);
            task.DbPin = GSEncryption.Encrypt(password);
            task.SyncRemoteUserName = "";
            task.SyncRemotePin = "";
            task.DbNames = dbNames;
            task.DisabledAutoSync = "N";
            task.Hours = 1;
            task.Synced = -1;
            task.TotalHourly = 2;
            Directory.CreateDirectory(task.SyncFolder);
            return task;
        }

        /// <summary>
        /// Writes the project as SettingXml does, opens it with the window's command and waits for
        /// what the backups gave back.
        /// </summary>
        private void Run(params BackupSqlDbTask[] tasks)
        {
            BackupSettingsSqlDb project = new BackupSettingsSqlDb();
            project.ProjectFileName = folder + "/backup-project.xml";
            project.ProjectName = "backups";
            project.ProjectComment = "test";
            project.backupSqlDbTasks = new List<BackupSqlDbTask>(tasks);
            SettingXml.SaveSettings(project);

            // The window opens the saved file, not the object, so SaveSettings has to run first.
            FormHarness.Call(form, "OpenDbBackupProject", project.ProjectFileName);

            // Waits up to 30 s for the run to end, then up to 5 s for either closing message. On a
            // timeout the assert shows every message collected so far.
            Assert.True(FormHarness.WaitFor(() => !FormHarness.Get<bool>(form, "manualSyncing"), 30000));
            Assert.True(FormHarness.WaitFor(() => harness.AllMessages().Contains("The databases are backed up and synced.")
                || harness.AllMessages().Contains("Connected to database server failed"), 5000), harness.AllMessages());
        }

        private string[] Backups(string task)
        {
            string path = folder + "/" + task + "/Hourly";
            // A task whose backups all failed may never create Hourly, so a missing folder counts
            // as no backups.
            return Directory.Exists(path) ? Directory.GetFiles(path, "*.bak") : new string[0];
        }

        [Fact]
        public void BackupProject_BacksUpEachDatabase_CleansOldBackups_AndSyncsToAShare()
        {
            // The test reads and writes the share through this local path while the task gets the
            // UNC form below, so both must lead to the same folder.
            string share = "/localhost/share/" + Path.GetFileName(folder);
            foreach (string sub in new string[] { "Daily", "Monthly", "Yearly" })
            {
                Directory.CreateDirectory(folder + "/one/" + sub);
            }
            // An older backup, written three hours back, sits in both places. The count of 2 and
            // the matching share listing below show it was removed from both.
            FormHarness.WriteFile(folder + "/one/Hourly/old_2601010000.bak", "old", DateTime.Now.AddHours(-3));
            FormHarness.WriteFile(share + "/Hourly/old_2601010000.bak", "old", DateTime.Now.AddHours(-3));
            // These must match the share user and password that the task carries below.
            Environment.SetEnvironmentVariable("MPR_STUB_USER", "shareuser");
            Environment.SetEnvironmentVariable("MPR_STUB_PASSWORD", "sharepass");
            BackupSqlDbTask task = Task("one", "sales,stock", SqlServerFixture.Password);
            task.SyncFolder = @"\\localhost\share\" + Path.GetFileName(folder);
            task.SyncRemoteUserName = GSEncryption.Encrypt("shareuser");
            task.SyncRemotePin = GSEncryption.Encrypt("sharepass");

            Run(task);
            string[] synced = Directory.GetFiles(share + "/Hourly");
            // Removed before the asserts so a failing assert doesn't leave the share folder
            // behind.
            Directory.Delete(share, true);

            Assert.Contains("The databases are backed up and synced.", harness.AllMessages());
            Assert.Equal(2, Backups("one").Length);
            Assert.Contains(Backups("one"), f => Path.GetFileName(f).StartsWith("sales_"));
            Assert.Contains(Backups("one"), f => Path.GetFileName(f).StartsWith("stock_"));
            // Both lists are sorted by file name, so the order of the directory listing doesn't
            // matter.
            Assert.Equal(Backups("one").Select(Path.GetFileName).OrderBy(f => f), synced.Select(Path.GetFileName).OrderBy(f => f));
        }

        [Fact]
        public void BackupProject_ReportsAnUnknownDatabaseAWrongLoginAndAMissingSyncFolder()
        {
            BackupSqlDbTask unsynced = Task("three", "sales", SqlServerFixture.Password);
            // Task created this folder. Deleting it makes task three's sync step fail after its
            // backup is made.
            Directory.Delete(unsynced.SyncFolder);
            Run(Task("one", "sales,nosuch", SqlServerFixture.Password), Task("two", "stock", "wrong"), unsynced);

            string messages = harness.AllMessages();
            // Each error gives the database name, then a CRLF line break, then the server's
            // message.
            Assert.Contains("nosuch\r\nConnected to database server failed: Database 'nosuch' does not exist", messages);
            Assert.Contains("stock\r\nConnected to database server failed: Login failed for user 'backup'.", messages);
            Assert.Contains("Scan files failed: ", messages);
            Assert.Contains("three-synced", messages);
            // Task one backs up sales but not nosuch. The wrong password gives task two no backup.
            // Task three's backup is kept even though its sync failed.
            Assert.Single(Backups("one"));
            Assert.Empty(Backups("two"));
            Assert.Single(Backups("three"));
        }

        [Fact]
        public void Timer_BacksUpEachTaskOnceInItsHour()
        {
            Run(Task("one", "sales", SqlServerFixture.Password), Task("two", "hr", SqlServerFixture.Password));
            // Opening the project switches the backup timer on.
            Assert.True(FormHarness.Get<System.Windows.Forms.Timer>(form, "timerDbBackup").Enabled);

            // The backups made by Run are cleared so that only what the tick writes remains.
            foreach (string f in Backups("one").Concat(Backups("two")))
            {
                File.Delete(f);
            }
            FormHarness.Click(form, "timerDbBackup_Tick");
            // The tick's backups run on backgroundWorker1, so the test waits until that worker is
            // idle.
            Assert.True(FormHarness.WaitFor(() => !FormHarness.Get<System.ComponentModel.BackgroundWorker>(form, "backgroundWorker1").IsBusy, 30000));
            Assert.Single(Backups("one"));
            Assert.Single(Backups("two"));

            // A second tick within the same hour writes nothing, so the deleted backup stays gone.
            File.Delete(Backups("one")[0]);
            FormHarness.Click(form, "timerDbBackup_Tick");
            Assert.True(FormHarness.WaitFor(() => !FormHarness.Get<System.ComponentModel.BackgroundWorker>(form, "backgroundWorker1").IsBusy, 30000));
            Assert.Empty(Backups("one"));
        }
    }
}
