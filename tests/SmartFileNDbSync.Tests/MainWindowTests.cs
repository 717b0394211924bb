/*
 * Drives the main window through its own click handlers on two temporary local folders: left is
 * the source and right the destination. The constructor writes files newer on either side,
 * identical files, one-sided files, files excluded by extension or by folder, and nested files.
 * Task turns that pair into a SyncTask, and Open shows the window on the given tasks. Tests click
 * scan to fill the sync table and read it through FormHarness.Row or through the grid with
 * RowColor. For a sync they wait until manualSyncing is false, then check the files on disk.
 * Dispose removes the window and both folders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EasyFileSync;
using Xunit;

namespace SmartFileNDbSync.Tests
{
    /// <summary>
    /// The main window's jobs on two local folders, through its own handlers.
    /// </summary>
    public class MainWindowTests : IDisposable
    {
        private readonly FormHarness harness = new FormHarness();
        private readonly string left = FormHarness.NewFolder();
        private readonly string right = FormHarness.NewFolder();
        /// <summary>
        /// A fixed time, so the one-hour and one-day offsets below have a known order.
        /// </summary>
        private readonly DateTime t = new DateTime(2026, 3, 4, 10, 20, 30);
        private FrmEasyFileSync form;

        public MainWindowTests()
        {
            FormHarness.WriteFile(left + "/newer_left.txt", "left new", t);
            FormHarness.WriteFile(right + "/newer_left.txt", "right old", t.AddHours(-1));
            FormHarness.WriteFile(left + "/newer_right.txt", "left old", t.AddHours(-1));
            FormHarness.WriteFile(right + "/newer_right.txt", "right new", t);
            FormHarness.WriteFile(left + "/same.txt", "same", t);
            FormHarness.WriteFile(right + "/same.txt", "same", t);
            FormHarness.WriteFile(left + "/only_left.txt", "L", t);
            FormHarness.WriteFile(right + "/only_right.txt", "R", t);
            FormHarness.WriteFile(left + "/skip.tmp", "tmp", t);
            // The top-level excluded folder is skipped, while Nested/excluded further down is not.
            FormHarness.WriteFile(left + "/excluded/a.txt", "a", t);
            // The same relative path is on both sides, with the left copy a day newer.
            FormHarness.WriteFile(left + "/Nested/Deeper/n.txt", "nested new", t);
            FormHarness.WriteFile(right + "/Nested/Deeper/n.txt", "nested old", t.AddDays(-1));
            FormHarness.WriteFile(left + "/Nested/excluded/e.txt", "e", t);
            FormHarness.WriteFile(left + "/newdir/x.txt", "x", t);
            FormHarness.WriteFile(right + "/OnlyRightDir/r.txt", "r", t);
        }

        public void Dispose()
        {
            if (form != null)
            {
                form.Dispose();
            }
            harness.Dispose();
            Directory.Delete(left, true);
            Directory.Delete(right, true);
        }

        private SyncTask Task(int deleteNotExisted)
        {
            SyncTask task = FormHarness.NewTask("pair", left, right);
            task.deleteNotExistedInSource = deleteNotExisted;
            // ExcludedFoldersNumber is kept at the count of names in ExcludedFolders, as the scan
            // test does when it sets two.
            task.excludedFileExtensions = ".tmp";
            task.ExcludedFolders = "excluded";
            task.ExcludedFoldersNumber = 1;
            return task;
        }

        private void Open(params SyncTask[] tasks)
        {
            form = FormHarness.OpenMainWindow(tasks);
        }

        /// <summary>
        /// Finds the row's index in GlobalFunctions.syncFileTable and reads the grid row at that
        /// same index. It relies on the grid showing the table's rows in table order.
        /// </summary>
        private Color RowColor(string name)
        {
            DataGridView grid = FormHarness.Get<DataGridView>(form, "dataGridView1");
            int index = GlobalFunctions.syncFileTable.Rows.IndexOf(FormHarness.Row(name));
            object value = grid.Rows[index].Cells["No"].FormattedValue;
            return grid.Rows[index].DefaultCellStyle.BackColor;
        }

        [Fact]
        public void Scan_ListsTheSelectedTask_WithTheRowColours()
        {
            // Archive exists only on the destination. Excluding it keeps it out of the list even
            // with deletion on.
            FormHarness.WriteFile(right + "/Archive/old.txt", "kept", t);
            SyncTask task = Task(1);
            task.ExcludedFolders = "excluded,Archive";
            task.ExcludedFoldersNumber = 2;
            Open(task);
            Assert.Equal(left, FormHarness.Get<TextBox>(form, "textBoxFrom").Text);

            FormHarness.Click(form, "toolStripBtnSync_Click");
            // Lets pending window messages run before the grid rows are read.
            Application.DoEvents();

            Assert.Equal('G', FormHarness.Row("newer_left.txt")["timeResult"]);
            // G means the source is newer, L means the destination is newer and E means the same
            // time.
            Assert.Equal('L', FormHarness.Row("newer_right.txt")["timeResult"]);
            Assert.Equal('E', FormHarness.Row("same.txt")["timeResult"]);
            Assert.False((bool)FormHarness.Row("only_left.txt")["found"]);
            Assert.Equal('Y', FormHarness.Row("only_right.txt")["notExisted"]);
            Assert.Equal('Y', FormHarness.Row("OnlyRightDir")["notExisted"]);
            Assert.False(FormHarness.Listed("Archive"));
            Assert.Equal('G', FormHarness.Row("n.txt")["timeResult"]);
            Assert.False((bool)FormHarness.Row("x.txt")["found"]);
            // Each state has its own back colour: source only, source newer, destination newer and
            // destination only.
            Assert.Equal(ColorTranslator.FromHtml("#fc8d92"), RowColor("only_left.txt"));
            Assert.Equal(ColorTranslator.FromHtml("#fced8d"), RowColor("newer_left.txt"));
            Assert.Equal(ColorTranslator.FromHtml("#d8fdf8"), RowColor("newer_right.txt"));
            Assert.Equal(ColorTranslator.FromHtml("#d89ff9"), RowColor("only_right.txt"));
            Assert.True(FormHarness.Get<ToolStripButton>(form, "toolStripBtnSyncNow").Enabled);
        }

        [Fact]
        public void ScanRules_SecondsSizeExclusionsShowChangedAndDestinationOnlyRows()
        {
            // A copy 400 ms later still compares as equal.
            File.SetLastWriteTime(left + "/same.txt", t.AddMilliseconds(400));
            FormHarness.WriteFile(left + "/bigger.txt", "bigger on the left", t);
            FormHarness.WriteFile(right + "/bigger.txt", "small", t);
            FormHarness.WriteFile(left + "/README", "no extension", t);
            FormHarness.WriteFile(left + "/short.tm", "a shorter extension than .tmp", t);
            FormHarness.WriteFile(left + "/newdir/skip.tmp", "tmp in a new folder", t);
            Open(Task(0));

            FormHarness.Click(form, "toolStripBtnSync_Click");

            Assert.Equal('E', FormHarness.Row("same.txt")["timeResult"]);
            Assert.Equal('E', FormHarness.Row("bigger.txt")["timeResult"]);
            Assert.Equal('G', FormHarness.Row("bigger.txt")["sizeResult"]);
            // Same time but bigger on the left, so size alone gives G and sets direction 'S'.
            Assert.Equal('S', FormHarness.Row("bigger.txt")["direction"]);
            Assert.False(FormHarness.Listed("skip.tmp"));
            Assert.True(FormHarness.Listed("README"));
            Assert.True(FormHarness.Listed("short.tm"));
            // a.txt is inside the top-level excluded folder. e.txt in Nested/excluded is still
            // listed.
            Assert.False(FormHarness.Listed("a.txt"));
            Assert.True(FormHarness.Listed("e.txt"));
            // With deletion off, entries found only at the destination aren't listed at all.
            Assert.False(FormHarness.Listed("only_right.txt"));
            Assert.False(FormHarness.Listed("OnlyRightDir"));

            // Showing changed rows only hides the rows that are equal on both sides.
            FormHarness.Get<CheckBox>(form, "chkShowChanged").Checked = true;
            FormHarness.Click(form, "toolStripBtnSync_Click");

            Assert.False(FormHarness.Listed("same.txt"));
            Assert.True(FormHarness.Listed("newer_left.txt"));
        }

        [Fact]
        public void SyncNow_CopiesCreatesDeletesAndWritesTheLog()
        {
            string logFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/EasyFileSync/log";
            DateTime start = DateTime.Now;
            // A destination-only folder with nested subfolders, which deletion must remove whole.
            FormHarness.WriteFile(right + "/OnlyRightDir/SubA/Deeper/a.txt", "a", t);
            FormHarness.WriteFile(right + "/OnlyRightDir/SubB/b.txt", "b", t);
            // Each top-level folder holds a subfolder named like the other, so mixed-up paths
            // would show.
            FormHarness.WriteFile(left + "/Alpha/Beta/ab.txt", "ab", t);
            FormHarness.WriteFile(left + "/Beta/Alpha/ba.txt", "ba", t);
            Open(Task(1));
            FormHarness.Click(form, "toolStripBtnSync_Click");

            FormHarness.Click(form, "toolStripBtnSyncNow_Click");
            // Stop is visible while the sync runs. Afterwards it is hidden again and Scan is
            // re-enabled.
            Assert.True(FormHarness.Get<ToolStripButton>(form, "toolStripBtnStopSync").Visible);
            Assert.True(FormHarness.WaitFor(() => !FormHarness.Get<bool>(form, "manualSyncing"), 20000));

            Assert.Equal("left new", File.ReadAllText(right + "/newer_left.txt"));
            Assert.Equal("right new", File.ReadAllText(right + "/newer_right.txt"));
            Assert.Equal("L", File.ReadAllText(right + "/only_left.txt"));
            Assert.Equal("x", File.ReadAllText(right + "/newdir/x.txt"));
            Assert.Equal("nested new", File.ReadAllText(right + "/Nested/Deeper/n.txt"));
            Assert.False(File.Exists(right + "/only_right.txt"));
            Assert.False(Directory.Exists(right + "/OnlyRightDir"));
            Assert.Equal("ab", File.ReadAllText(right + "/Alpha/Beta/ab.txt"));
            Assert.Equal("ba", File.ReadAllText(right + "/Beta/Alpha/ba.txt"));
            Assert.False(File.Exists(right + "/skip.tmp"));
            Assert.Equal("Succeeded", FormHarness.Row("only_left.txt")["synced"]);
            Assert.Equal("Deleted", FormHarness.Row("only_right.txt")["synced"]);
            Assert.False(FormHarness.Get<ToolStripButton>(form, "toolStripBtnStopSync").Visible);
            Assert.True(FormHarness.Get<ToolStripButton>(form, "toolStripBtnScan").Enabled);
            // Exactly one log file was written since the test started.
            string log = Directory.GetFiles(logFolder).Single(f => File.GetLastWriteTime(f) >= start);
            Assert.Contains("only_left.txt", File.ReadAllText(log));
        }

        [Fact]
        public void Stop_EndsTheSyncBeforeEveryFileIsCopied()
        {
            // Enough files that the stop click lands before all of them are copied.
            for (int i = 0; i < 300; i++)
            {
                FormHarness.WriteFile(left + "/many/m" + i + ".txt", "m", t);
            }
            Open(Task(0));
            FormHarness.Click(form, "toolStripBtnSync_Click");
            bool cancelled = false;
            // Hooked before the sync starts, so the completion's Cancelled flag is caught.
            FormHarness.Get<System.ComponentModel.BackgroundWorker>(form, "backgroundWorker1").RunWorkerCompleted += (s, e) => cancelled = e.Cancelled;

            FormHarness.Click(form, "toolStripBtnSyncNow_Click");
            FormHarness.Click(form, "toolStripBtnStopSync_Click");

            Assert.True(FormHarness.WaitFor(() => !FormHarness.Get<bool>(form, "manualSyncing"), 20000));
            Assert.True(cancelled);
            // Either nothing was copied yet or fewer than the 300 files were.
            Assert.True(!Directory.Exists(right + "/many") || Directory.GetFiles(right + "/many").Length < 300);
        }

        [Fact]
        public void ScanAndSync_FromTwoToOne_CopiesDirectoryTwoIntoDirectoryOne()
        {
            SyncTask task = Task(0);
            // Direction 2 copies the second folder into the first.
            task.Direction = 2;
            // Reads every file's content on the right, to prove later that the right side was left
            // unchanged.
            string[] before = Directory.GetFiles(right, "*", SearchOption.AllDirectories).Select(File.ReadAllText).ToArray();
            Open(task);

            FormHarness.Click(form, "toolScanAndSync_Click");
            Assert.True(FormHarness.WaitFor(() => !FormHarness.Get<bool>(form, "manualSyncing"), 20000));

            Assert.Equal("R", File.ReadAllText(left + "/only_right.txt"));
            Assert.Equal("right new", File.ReadAllText(left + "/newer_right.txt"));
            Assert.Equal(before, Directory.GetFiles(right, "*", SearchOption.AllDirectories).Select(File.ReadAllText).ToArray());
        }

        [Fact]
        public void ScanAndSync_ScansThePickedTaskThenSyncsIt()
        {
            SyncTask other = Task(0);
            // A second task with "/" at the end of both folders and its own fresh destination.
            other.TaskName = "other";
            other.FromFolder = left + "/";
            other.ToFolder = FormHarness.NewFolder() + "/";
            Open(Task(0), other);
            // Picking the second task updates the folder boxes.
            FormHarness.Get<ComboBox>(form, "comboBoxProject").SelectedIndex = 1;
            Assert.Equal(other.ToFolder, FormHarness.Get<TextBox>(form, "textBoxTo").Text);

            FormHarness.Click(form, "toolScanAndSync_Click");
            Assert.True(FormHarness.WaitFor(() => !FormHarness.Get<bool>(form, "manualSyncing"), 20000));

            Assert.Equal("L", File.ReadAllText(other.ToFolder + "/only_left.txt"));
            Assert.Equal("x", File.ReadAllText(other.ToFolder + "/newdir/x.txt"));
            // The first task's destination must stay untouched.
            Assert.False(File.Exists(right + "/only_left.txt"));
            // This folder is under neither left nor right, so Dispose wouldn't remove it.
            Directory.Delete(other.ToFolder, true);
        }
    }
}
