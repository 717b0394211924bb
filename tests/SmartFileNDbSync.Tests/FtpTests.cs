/*
 * Exercises the main window's scan and Sync Now from a local folder to an FTP server from
 * FtpServerFixture, plus the GlobalFunctions and FtpHandler calls underneath. The constructor
 * empties the server's Unix-layout home and lays out a local tree and a remote tree that cover the
 * comparison cases. Task builds a SyncTask aimed at ftp.UnixUrl with .tmp excluded and an
 * encrypted login, and Open shows the window on it. Tests click scan and read the sync table
 * through FormHarness.Row and Listed; a sync test also waits for manualSyncing to turn false
 * before checking the server's files. ReadFileDirFromFtp is also decoded from a DOS-layout
 * listing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EasyFileSync;
using IxneLorWcfService;
using Xunit;

namespace SmartFileNDbSync.Tests
{
    /// <summary>
    /// The main window's scan and sync of a task from a local folder to the FTP stand-in, and the
    /// LIST decoding and FTP commands they go through.
    /// </summary>
    [Collection("ftp")]
    public class FtpTests : IDisposable
    {
        /// <summary>
        /// The "ftp" collection runs these tests one at a time and hands each of them the same
        /// FtpServerFixture instance.
        /// </summary>
        private readonly FtpServerFixture ftp;
        private readonly FormHarness harness = new FormHarness();
        private readonly string local = FormHarness.NewFolder();
        /// <summary>
        /// This is the server's home for the Unix listing layout, which the tests write and read as
        /// a local folder.
        /// </summary>
        private readonly string remote;
        // Over six months back, so the Unix listing gives the year.
        private readonly DateTime t = DateTime.Today.AddYears(-1).AddHours(10).AddMinutes(20);
        private FrmEasyFileSync form;

        public FtpTests(FtpServerFixture ftp)
        {
            this.ftp = ftp;
            remote = ftp.UnixHome;
            // Emptied here rather than in Dispose, so each test starts from the same remote tree.
            FtpServerFixture.Empty(remote);
            // new.txt is local only. changed.txt differs in size and time, and same.txt is
            // identical. skip.tmp and old.tmp are excluded by extension on their sides.
            // nested/inner.txt is newer locally and nested/deeper exists only locally. gone.txt
            // and emptydir exist only on the server.
            FormHarness.WriteFile(local + "/new.txt", "new", t);
            FormHarness.WriteFile(local + "/changed.txt", "changed on the local side", t);
            FormHarness.WriteFile(remote + "/changed.txt", "old", t.AddHours(-2));
            FormHarness.WriteFile(local + "/same.txt", "same", t);
            FormHarness.WriteFile(remote + "/same.txt", "same", t);
            FormHarness.WriteFile(local + "/skip.tmp", "tmp", t);
            FormHarness.WriteFile(remote + "/old.tmp", "tmp", t);
            FormHarness.WriteFile(local + "/nested/inner.txt", "inner new", t);
            FormHarness.WriteFile(remote + "/nested/inner.txt", "inner", t.AddDays(-1));
            FormHarness.WriteFile(local + "/nested/deeper/d.txt", "deep", t);
            FormHarness.WriteFile(remote + "/gone.txt", "gone", t);
            Directory.CreateDirectory(remote + "/emptydir");
        }

        public void Dispose()
        {
            // form stays null in tests that never open the window.
            if (form != null)
            {
                form.Dispose();
            }
            harness.Dispose();
            Directory.Delete(local, true);
        }

        /// <summary>
        /// deleteNotExisted goes to deleteNotExistedInSource. With 1, Sync Now deletes server
        /// entries that are missing locally; with 0 it keeps them, as SyncRules shows.
        /// </summary>
        private SyncTask Task(string password, int deleteNotExisted)
        {
            SyncTask task = FormHarness.NewTask("to ftp", local, ftp.UnixUrl);
            task.deleteNotExistedInSource = deleteNotExisted;
            task.excludedFileExtensions = ".tmp";
            task.ToFtpUserName = GSEncryption.Encrypt(FtpServerFixture.UserName);
            task.ToFtpPs = GSEncryption.Encrypt(password);
            return task;
        }

        private void Open(SyncTask task)
        {
            form = FormHarness.OpenMainWindow(task);
        }

        [Fact]
        public void Scan_ComparesTheLocalFolderWithTheServer()
        {
            // README has no extension and notes.tm only shares a prefix with .tmp, so both must
            // still be listed.
            FormHarness.WriteFile(local + "/README", "no extension", t);
            FormHarness.WriteFile(local + "/notes.tm", "not .tmp", t);
            // Both times are today, so the listing carries the minute and the two-minute gap shows
            // as local newer.
            FormHarness.WriteFile(local + "/edited.txt", "v2", DateTime.Today.AddMinutes(3));
            FormHarness.WriteFile(remote + "/edited.txt", "v1", DateTime.Today.AddMinutes(1));
            Open(Task(FtpServerFixture.Password, 1));
            Assert.Equal(ftp.UnixUrl, FormHarness.Get<TextBox>(form, "textBoxTo").Text);

            FormHarness.Click(form, "toolStripBtnSync_Click");

            Assert.DoesNotContain("failed", harness.AllMessages());
            Assert.False((bool)FormHarness.Row("new.txt")["found"]);
            Assert.Equal('G', FormHarness.Row("new.txt")["timeResult"]);
            Assert.Equal('G', FormHarness.Row("changed.txt")["timeResult"]);
            Assert.Equal('G', FormHarness.Row("changed.txt")["sizeResult"]);
            // Local size, then server size: "changed on the local side" is 25 bytes and "old" is
            // 3.
            Assert.Equal("25 > 3", FormHarness.Row("changed.txt")["size"]);
            Assert.Equal('E', FormHarness.Row("same.txt")["timeResult"]);
            Assert.Equal('E', FormHarness.Row("same.txt")["sizeResult"]);
            Assert.False(FormHarness.Listed("skip.tmp"));
            Assert.False(FormHarness.Listed("old.tmp"));
            Assert.True(FormHarness.Listed("README"));
            Assert.True(FormHarness.Listed("notes.tm"));
            Assert.Equal('G', FormHarness.Row("edited.txt")["timeResult"]);
            Assert.True((bool)FormHarness.Row("nested")["found"]);
            Assert.Equal('G', FormHarness.Row("inner.txt")["timeResult"]);
            // nested exists on the server and deeper doesn't. d.txt sits two folders below the
            // root, so its dirLevel is 2.
            Assert.False((bool)FormHarness.Row("deeper")["found"]);
            Assert.Equal((short)2, FormHarness.Row("d.txt")["dirLevel"]);
            // Entries found only on the server are marked notExisted, and a folder is marked the
            // same way.
            Assert.Equal('Y', FormHarness.Row("gone.txt")["notExisted"]);
            Assert.Equal('Y', FormHarness.Row("emptydir")["notExisted"]);
            Assert.Equal('Y', FormHarness.Row("emptydir")["isDir"]);
            // A finished scan enables Sync Now.
            Assert.True(FormHarness.Get<ToolStripButton>(form, "toolStripBtnSyncNow").Enabled);
        }

        [Fact]
        public void SyncNow_UploadsCreatesFoldersDeletesAndWritesTheLog()
        {
            string logFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/EasyFileSync/log";
            // Set one second back so a log stamped in the same second still counts as written by
            // this run.
            DateTime start = DateTime.Now.AddSeconds(-1);
            Open(Task(FtpServerFixture.Password, 1));
            // Changed rows only: a file changed by size on the same day is marked for copying too.
            FormHarness.Get<CheckBox>(form, "chkShowChanged").Checked = true;
            FormHarness.Click(form, "toolStripBtnSync_Click");

            FormHarness.Click(form, "toolStripBtnSyncNow_Click");
            Assert.True(FormHarness.WaitFor(() => !FormHarness.Get<bool>(form, "manualSyncing"), 30000));

            Assert.Equal("new", File.ReadAllText(remote + "/new.txt"));
            Assert.Equal("changed on the local side", File.ReadAllText(remote + "/changed.txt"));
            Assert.Equal("inner new", File.ReadAllText(remote + "/nested/inner.txt"));
            Assert.Equal("deep", File.ReadAllText(remote + "/nested/deeper/d.txt"));
            Assert.False(File.Exists(remote + "/skip.tmp"));
            // deleteNotExisted is 1, yet old.tmp stays. Entries with an excluded extension are
            // neither uploaded nor deleted.
            Assert.True(File.Exists(remote + "/old.tmp"));
            Assert.False(File.Exists(remote + "/gone.txt"));
            Assert.False(Directory.Exists(remote + "/emptydir"));
            Assert.Equal("Succeeded", FormHarness.Row("new.txt")["synced"]);
            Assert.Equal("Folder Created", FormHarness.Row("deeper")["synced"]);
            Assert.Equal("Deleted", FormHarness.Row("gone.txt")["synced"]);
            Assert.Equal("Deleted", FormHarness.Row("emptydir")["synced"]);
            // The newest log in the folder by write time must come from this run.
            string log = Directory.GetFiles(logFolder).OrderBy(f => File.GetLastWriteTime(f)).Last();
            Assert.True(File.GetLastWriteTime(log) >= start);
            Assert.Contains(File.ReadAllLines(log), line => line.Contains("changed.txt") && line.Contains("Succeeded"));
        }

        [Fact]
        public void SyncRules_RemoteOnlyEntriesStayUnlessAsked_SameDaySizeChangesAreCopied()
        {
            // With 0, the server-only gone.txt and emptydir must survive, and the gone.txt row
            // reads "Skip delete".
            Open(Task(FtpServerFixture.Password, 0));
            FormHarness.Click(form, "toolStripBtnSync_Click");

            FormHarness.Click(form, "toolStripBtnSyncNow_Click");
            Assert.True(FormHarness.WaitFor(() => !FormHarness.Get<bool>(form, "manualSyncing"), 30000));

            Assert.Equal("new", File.ReadAllText(remote + "/new.txt"));
            Assert.Equal("changed on the local side", File.ReadAllText(remote + "/changed.txt"));
            Assert.Equal("gone", File.ReadAllText(remote + "/gone.txt"));
            Assert.True(Directory.Exists(remote + "/emptydir"));
            Assert.Equal("Skip delete", FormHarness.Row("gone.txt")["synced"]);
        }

        [Fact]
        public void SyncNow_FoldersOfASourceEndingInASeparatorKeepTheirPaths()
        {
            // Each top-level folder has a subfolder named like the other one.
            string source = FormHarness.NewFolder();
            FormHarness.WriteFile(source + "/a/b/f1.txt", "1", t);
            FormHarness.WriteFile(source + "/b/a/f2.txt", "2", t);
            Directory.CreateDirectory(remote + "/tree");
            SyncTask task = Task(FtpServerFixture.Password, 0);
            // Both ends end in "/": the source as a local path and the target as a folder under
            // the FTP URL.
            task.FromFolder = source + "/";
            task.ToFolder = ftp.UnixUrl + "tree/";
            Open(task);
            FormHarness.Click(form, "toolStripBtnSync_Click");

            FormHarness.Click(form, "toolStripBtnSyncNow_Click");
            Assert.True(FormHarness.WaitFor(() => !FormHarness.Get<bool>(form, "manualSyncing"), 30000));
            // source isn't under local, so the test removes it itself.
            Directory.Delete(source, true);

            Assert.Equal("1", File.ReadAllText(remote + "/tree/a/b/f1.txt"));
            // Each file must land under its own folder pair, not under the same-named folder of
            // the other branch.
            Assert.Equal("2", File.ReadAllText(remote + "/tree/b/a/f2.txt"));
        }

        [Fact]
        public void ListingScan_ListsSubfolders()
        {
            // Creates the shared table that the scan then fills.
            GlobalFunctions.CreateSyncFileTable();

            GlobalFunctions.ScanFilesIntoTableFromFtp(local, 0, FtpServerFixture.UserName, FtpServerFixture.Password);

            Assert.True(FormHarness.Listed("inner.txt"));
            Assert.True(FormHarness.Listed("d.txt"));
        }

        [Fact]
        public void ReadFileDirFromFtp_DecodesBothListingLayouts()
        {
            // Two years back, so the Unix layout shows a year instead of a time. Today's entry
            // keeps hour and minute.
            DateTime old = new DateTime(DateTime.Today.Year - 2, 3, 15, 14, 5, 0);
            DateTime today = DateTime.Today.AddHours(10).AddMinutes(20);
            // The same four entries go into both homes, so both layouts must decode to the same
            // names and sizes.
            foreach (string home in new[] { ftp.UnixHome, ftp.DosHome })
            {
                FtpServerFixture.Empty(home);
                FormHarness.WriteFile(home + "/old file.txt", "12345", old);
                FormHarness.WriteFile(home + "/today.txt", "1234567", today);
                Directory.CreateDirectory(home + "/sub");
                using (FileStream big = File.Create(home + "/big.bin"))
                {
                    // 3L << 30 is 3,221,225,472 bytes, which is above int.MaxValue
                    // (2,147,483,647), so size must hold a 64-bit value.
                    big.SetLength(3L << 30);
                }
            }

            GlobalFunctions.FtpDirectoryList[] unix = GlobalFunctions.ReadFileDirFromFtp(ftp.UnixUrl, FtpServerFixture.UserName, FtpServerFixture.Password);
            GlobalFunctions.FtpDirectoryList[] dos = GlobalFunctions.ReadFileDirFromFtp(ftp.DosUrl, FtpServerFixture.UserName, FtpServerFixture.Password);

            foreach (GlobalFunctions.FtpDirectoryList[] list in new[] { unix, dos })
            {
                // The four entries are old file.txt, today.txt, sub and big.bin. The space in "old
                // file.txt" must survive decoding.
                Assert.Equal(4, list.Length);
                Assert.Equal(3L << 30, list.Single(e => e.FileName == "big.bin").size);
                Assert.Equal('N', list.Single(e => e.FileName == "old file.txt").isDir);
                Assert.Equal(5, list.Single(e => e.FileName == "old file.txt").size);
                Assert.Equal('N', list.Single(e => e.FileName == "today.txt").isDir);
                Assert.Equal(7, list.Single(e => e.FileName == "today.txt").size);
                Assert.Equal(today, list.Single(e => e.FileName == "today.txt").LastTimeModified);
                Assert.Equal('Y', list.Single(e => e.FileName == "sub").isDir);
                Assert.Equal(0, list.Single(e => e.FileName == "sub").size);
            }
            // Older entries: the Unix layout gives the day only, the DOS layout the minute.
            Assert.Equal(old.Date, unix.Single(e => e.FileName == "old file.txt").LastTimeModified);
            Assert.Equal(old, dos.Single(e => e.FileName == "old file.txt").LastTimeModified);
            // An empty folder gives an empty array.
            Assert.Empty(GlobalFunctions.ReadFileDirFromFtp(ftp.UnixUrl + "sub/", FtpServerFixture.UserName, FtpServerFixture.Password));
        }

        [Fact]
        public void WrongPassword_ScanShowsTheRefusedLogin()
        {
            // With the wrong password the server refuses with FTP reply 530 (not logged in). That
            // reply text is what the scan must report.
            string refused = FtpHandler.DeleteFileOnFtp(ftp.UnixUrl + "gone.txt", FtpServerFixture.UserName, "wrong");
            Assert.Contains("(530)", refused);
            Open(Task("wrong", 1));

            FormHarness.Click(form, "toolStripBtnSync_Click");

            // The scan reports the same reply text inside its two prefixes, and nothing on the
            // server is deleted.
            Assert.Contains("Scan files failed: Read file/dir list failed: " + refused, harness.AllMessages());
            Assert.True(File.Exists(remote + "/gone.txt"));
        }
    }
}
