/*
 * Drives the FrmEasyFileSync main window through FormHarness to scan and sync tasks whose source
 * or target is a UNC share path. Each test lays out the same files on both sides with Prepare. It
 * then opens the window with a share task and, where useful, a second task naming the same folders
 * by local path. With the right login, both scans must give the same eight rows, and Sync now must
 * copy, overwrite and delete on the target. With a wrong password, each scan must end with one
 * refusal message and leave every file untouched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EasyFileSync;
using Xunit;

namespace SmartFileNDbSync.Tests
{
    /// <summary>
    /// Tasks with a \\localhost\share folder on one side, scanned and synced through the main
    /// window. The share login goes to the mpr.dll stand-in (stubs/mpr), which accepts the one
    /// user and password set below; with MONO_IOMAP=all the share is the folder /localhost/share.
    /// </summary>
    public class ShareTests : IDisposable
    {
        private const string User = "shareuser";
        private const string Password = "sharepass";
        /// <summary>
        /// The same refusal text is expected for both tasks in the wrong-password test, including
        /// the task whose share is the source.
        /// </summary>
        private const string Refused = "Password for directory 2 is wrong: can't login.";
        private readonly FormHarness harness = new FormHarness();
        private readonly string local = FormHarness.NewFolder();
        /// <summary>
        /// A random eight-character suffix gives each test its own folder under the share, which
        /// Dispose removes.
        /// </summary>
        private readonly string name = "sfds-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// One fixed timestamp for all written files: equal copies match by time, and the target's
        /// newer.txt is exactly one hour older.
        /// </summary>
        private readonly DateTime t = new DateTime(2026, 3, 4, 10, 20, 30);
        private FrmEasyFileSync form;

        public ShareTests()
        {
            Environment.SetEnvironmentVariable("MPR_STUB_USER", User);
            Environment.SetEnvironmentVariable("MPR_STUB_PASSWORD", Password);
        }

        public void Dispose()
        {
            if (form != null)
            {
                form.Dispose();
            }
            harness.Dispose();
            Directory.Delete(local, true);
            if (Directory.Exists("/localhost/share/" + name))
            {
                Directory.Delete("/localhost/share/" + name, true);
            }
        }

        /// <summary>
        /// The share folder \\localhost\share\NAME\sub, made as /localhost/share/NAME/sub.
        /// </summary>
        private string Share(string sub)
        {
            Directory.CreateDirectory("/localhost/share/" + name + "/" + sub);
            return @"\\localhost\share\" + name + @"\" + sub;
        }

        private static string Local(string share)
        {
            // Turns \\localhost\share\NAME\sub into /localhost/share/NAME/sub. Backslashes become
            // slashes, and Substring(1) drops one of the two leading slashes.
            return share.Replace('\\', '/').Substring(1);
        }

        /// <summary>
        /// newer.txt is newer in the source and same.txt matches on both sides. only_source.txt and
        /// dir/in_dir.txt exist only in the source, while only_target.txt and targetdir/t.txt exist
        /// only in the target.
        /// </summary>
        private void Prepare(string source, string target)
        {
            FormHarness.WriteFile(source + "/newer.txt", "new", t);
            FormHarness.WriteFile(target + "/newer.txt", "old", t.AddHours(-1));
            FormHarness.WriteFile(source + "/same.txt", "same", t);
            FormHarness.WriteFile(target + "/same.txt", "same", t);
            FormHarness.WriteFile(source + "/only_source.txt", "S", t);
            FormHarness.WriteFile(source + "/dir/in_dir.txt", "D", t);
            FormHarness.WriteFile(target + "/only_target.txt", "T", t);
            FormHarness.WriteFile(target + "/targetdir/t.txt", "t", t);
        }

        private static SyncTask Task(string taskName, string from, string to, string user, string password)
        {
            SyncTask task = FormHarness.NewTask(taskName, from, to);
            // Setting this to 1 is what lets Sync now remove only_target.txt and targetdir from
            // the target.
            task.deleteNotExistedInSource = 1;
            if (user.Length > 0)
            {
                // Credentials go to the share side: FromUserName/FromPs when the source starts
                // with \\, otherwise the ToFtp fields, which the share-target test relies on. An
                // empty user leaves the task with no credentials, as the local-path tasks use.
                if (from.StartsWith(@"\\"))
                {
                    task.FromUserName = IxneLorWcfService.GSEncryption.Encrypt(user);
                    task.FromPs = IxneLorWcfService.GSEncryption.Encrypt(password);
                }
                else
                {
                    task.ToFtpUserName = IxneLorWcfService.GSEncryption.Encrypt(user);
                    task.ToFtpPs = IxneLorWcfService.GSEncryption.Encrypt(password);
                }
            }
            return task;
        }

        private void Open(params SyncTask[] tasks)
        {
            form = FormHarness.OpenMainWindow(tasks);
        }

        /// <summary>
        /// Scans the task picked in the project box and gives the grid's rows as text.
        /// </summary>
        private List<string> Scan(int index)
        {
            // The index picked in comboBoxProject decides which task the sync button scans.
            FormHarness.Get<ComboBox>(form, "comboBoxProject").SelectedIndex = index;
            FormHarness.Click(form, "toolStripBtnSync_Click");
            // Processes pending window messages before the static syncFileTable is read.
            Application.DoEvents();
            // Each row becomes its cell values joined with "|", so two scans can be compared as
            // string lists in row order.
            return GlobalFunctions.syncFileTable.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToList();
        }

        /// <summary>
        /// The share task (first) scans to the same rows as the same folders given as local paths
        /// (second), then Sync now brings the target in step.
        /// </summary>
        private void ScanAndSyncLikeLocal(string target)
        {
            // Both scans fill the same static syncFileTable, so each result is copied into a list
            // before the next scan runs. The local task is scanned first.
            List<string> asLocal = Scan(1);
            List<string> throughShare = Scan(0);

            Assert.Equal(8, asLocal.Count);
            Assert.Equal(asLocal, throughShare);
            Assert.True(FormHarness.Get<ToolStripButton>(form, "toolStripBtnSyncNow").Enabled);

            FormHarness.Click(form, "toolStripBtnSyncNow_Click");
            // Syncing runs apart from the test thread. The test waits up to 20 seconds for the
            // form's manualSyncing flag to clear before reading the target.
            Assert.True(FormHarness.WaitFor(() => !FormHarness.Get<bool>(form, "manualSyncing"), 20000));

            Assert.Equal("new", File.ReadAllText(target + "/newer.txt"));
            Assert.Equal("S", File.ReadAllText(target + "/only_source.txt"));
            Assert.Equal("D", File.ReadAllText(target + "/dir/in_dir.txt"));
            Assert.False(File.Exists(target + "/only_target.txt"));
            Assert.False(Directory.Exists(target + "/targetdir"));
            Assert.DoesNotContain("can't login", harness.AllMessages());
        }

        [Fact]
        public void ShareAsDirectory2_ScansLikeALocalFolderAndSyncs()
        {
            string share = Share("target");
            Prepare(local, Local(share));
            Open(Task("share", local, share, User, Password), Task("local", local, Local(share), "", ""));

            ScanAndSyncLikeLocal(Local(share));
        }

        [Fact]
        public void ShareAsDirectory1_ScansLikeALocalFolderAndSyncs()
        {
            string share = Share("source");
            Prepare(Local(share), local);
            Open(Task("share", share, local, User, Password), Task("local", Local(share), local, "", ""));

            ScanAndSyncLikeLocal(local);
        }

        [Fact]
        public void WrongPassword_ScanIsRefusedAndNothingIsCopied()
        {
            string target = Share("target");
            string source = Share("source");
            string other = FormHarness.NewFolder();
            Prepare(local, Local(target));
            Prepare(Local(source), other);
            // Both tasks have the right user but a wrong password. Index 0 has the share as its
            // target, and index 1 has it as its source.
            Open(Task("to share", local, target, User, "wrong"), Task("from share", source, other, User, "wrong"));

            foreach (int index in new int[] { 0, 1 })
            {
                FormHarness.Get<ComboBox>(form, "comboBoxProject").SelectedIndex = index;
                FormHarness.Click(form, "toolScanAndSync_Click");
                // Messages grows by one per refused task, so waiting for index + 1 ties each
                // message to the task just scanned.
                Assert.True(FormHarness.WaitFor(() => harness.Messages.Count == index + 1, 5000));
                Assert.Equal(0, GlobalFunctions.syncFileTable.Rows.Count);
                Assert.False(FormHarness.Get<ToolStripButton>(form, "toolStripBtnSyncNow").Enabled);
                Assert.False(FormHarness.Get<bool>(form, "manualSyncing"));
            }

            // Checked after both runs: exactly two refusals and no other message.
            Assert.Equal(Refused + "\n" + Refused, harness.AllMessages());
            // Both targets keep their prepared state, with nothing copied, overwritten or deleted.
            Assert.False(File.Exists(Local(target) + "/only_source.txt"));
            Assert.Equal("old", File.ReadAllText(Local(target) + "/newer.txt"));
            Assert.True(File.Exists(Local(target) + "/only_target.txt"));
            Assert.False(File.Exists(other + "/only_source.txt"));
            Assert.Equal("old", File.ReadAllText(other + "/newer.txt"));
            Directory.Delete(other, true);
        }
    }
}
