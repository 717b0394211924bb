/*
 * Drives the TaskSettings dialog through FormHarness the way a user would. Each test puts a
 * project into the static SettingXml.EasySyncSettings, opens the dialog in edit mode and types
 * into controls found by name. It invokes click handlers by name, then reads the project file from
 * disk to check what the dialog wrote. ReadProject deletes the file after each read. A test that
 * reads more than once therefore relies on the dialog writing the file again before the next read.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EasyFileSync;
using IxneLorWcfService;
using Xunit;

namespace SmartFileNDbSync.Tests
{
    public class TaskSettingsTests
    {
        /// <summary>
        /// Assigning Text raises TextChanged as typing would, but no key events are sent.
        /// </summary>
        private static void Type(TaskSettings dialog, string box, string text)
        {
            FormHarness.Get<TextBox>(dialog, box).Text = text;
        }

        /// <summary>
        /// Makes these tasks the current project and opens the dialog on it, as Edit does.
        /// </summary>
        private static TaskSettings EditProject(string file, string name, params SyncTask[] tasks)
        {
            SettingXml.EasySyncSettings = new SyncSettings();
            SettingXml.EasySyncSettings.ProjectFileName = file;
            SettingXml.EasySyncSettings.ProjectName = name;
            SettingXml.EasySyncSettings.ProjectComment = "test";
            SettingXml.EasySyncSettings.SyncTasks = new List<SyncTask>(tasks);
            TaskSettings dialog = new TaskSettings();
            dialog.openType = 2;
            // Showing the form and pumping messages lets Load and any queued messages run before
            // the test reads or sets controls.
            dialog.Show();
            Application.DoEvents();
            return dialog;
        }

        /// <summary>
        /// Deleting the file after reading means a later read succeeds only if the dialog has saved
        /// again in between.
        /// </summary>
        private static SyncSettings ReadProject(string file)
        {
            SyncSettings read = new SyncSettings();
            read.ProjectFileName = file;
            read.SyncTasks = new List<SyncTask>();
            SettingXml.ReadSettings(ref read);
            File.Delete(file);
            return read;
        }

        [Fact]
        public void SaveTasks_RefusesAnEmptyName_AppliesAndReopensTheProject()
        {
            string file = Path.GetTempFileName();
            // GetTempFileName creates the file, and removing it lets the test show that a refused
            // save writes nothing.
            File.Delete(file);

            using (FormHarness harness = new FormHarness())
            using (TaskSettings dialog = EditProject(file, ""))
            {
                FormHarness.Click(dialog, "NewTask_Click");
                Type(dialog, "txtProjectName", "my project");
                Type(dialog, "txtFromFolder", "/tmp/a");
                Type(dialog, "txtToFolder", "/tmp/b");
                FormHarness.Click(dialog, "SaveTask_Click");
                // The test polls for up to 5000 ms until the harness has recorded the validation
                // message.
                Assert.True(FormHarness.WaitFor(() => harness.AllMessages().Contains("Task Name is required."), 5000));
                Assert.False(File.Exists(file));

                Type(dialog, "txtTaskName", "one");
                FormHarness.Click(dialog, "SaveTask_Click");
                FormHarness.Click(dialog, "NewTask_Click");
                Type(dialog, "txtTaskName", "two");
                Type(dialog, "txtFromFolder", "/tmp/c");
                // The second task targets an FTP address, so its user name and password are the
                // values the final asserts decrypt.
                Type(dialog, "txtToFolder", "ftp://127.0.0.1:2121/");
                Type(dialog, "txtFtpUserName", "ftpuser");
                Type(dialog, "txtFtpPs", "secret");
                FormHarness.Click(dialog, "SaveTask_Click");
                // The filter and direction are changed after this task was saved, and saving again
                // must update it in place: the project still holds two tasks.
                Type(dialog, "txtExcludeFileExt", ".log");
                FormHarness.Get<RadioButton>(dialog, "From2To1").Checked = true;
                FormHarness.Click(dialog, "SaveTask_Click");
                FormHarness.Click(dialog, "ApplyAsCurrent_Click");
            }

            SyncSettings read = ReadProject(file);

            Assert.True(SettingXml.EasySyncSettingsChanged);
            Assert.Equal("my project", read.ProjectName);
            Assert.Equal(2, read.SyncTasks.Count);
            Assert.Equal("one", read.SyncTasks[0].TaskName);
            // The first task had no filter typed, and it reads back as an empty string, not null.
            Assert.Equal("", read.SyncTasks[0].excludedFileExtensions);
            Assert.Equal("two", read.SyncTasks[1].TaskName);
            Assert.Equal(".log", read.SyncTasks[1].excludedFileExtensions);
            // The From2To1 radio button reads back as Direction 2.
            Assert.Equal(2, read.SyncTasks[1].Direction);
            Assert.Equal("ftpuser", GSEncryption.Decrypt(read.SyncTasks[1].ToFtpUserName));
            Assert.Equal("secret", GSEncryption.Decrypt(read.SyncTasks[1].ToFtpPs));
        }

        [Fact]
        public void DeleteTask_KeepsTheOtherTaskAndTheDialogGoesOn_AlsoWithNoTaskLeft()
        {
            string file = Path.GetTempFileName();

            using (FormHarness harness = new FormHarness())
            using (TaskSettings dialog = EditProject(file, "two tasks",
                FormHarness.NewTask("one", "/tmp/a", "/tmp/b"), FormHarness.NewTask("two", "/tmp/c", "/tmp/d")))
            {
                // Deleting the first of two tasks must select the remaining one at index 0, show
                // its fields and rewrite the file without the deleted task.
                FormHarness.Click(dialog, "DeleteTask_Click");

                Assert.Equal(0, FormHarness.Get<ComboBox>(dialog, "cbBoxTasks").SelectedIndex);
                Assert.Equal("two", FormHarness.Get<TextBox>(dialog, "txtTaskName").Text);
                Assert.Equal("two", ReadProject(file).SyncTasks.Single().TaskName);

                // The first click removes the last task and the second runs with no task left. The
                // dialog must still save an empty task list and accept a new task afterwards.
                FormHarness.Click(dialog, "DeleteTask_Click");
                FormHarness.Click(dialog, "DeleteTask_Click");
                Assert.Empty(ReadProject(file).SyncTasks);
                Type(dialog, "txtTaskName", "three");
                FormHarness.Click(dialog, "SaveTask_Click");
            }

            Assert.Equal("three", ReadProject(file).SyncTasks.Single().TaskName);
        }

        [Fact]
        public void SaveProject_OverTheOpenedFile_WritesTheProject()
        {
            string file = Path.GetTempFileName();

            using (FormHarness harness = new FormHarness())
            using (TaskSettings dialog = EditProject(file, "old name", FormHarness.NewTask("one", "/tmp/a", "/tmp/b")))
            {
                // Saving first leaves a real project file at the opened path, so SaveProject_Click
                // writes over an existing file, not a new one.
                SettingXml.SaveSettings(SettingXml.EasySyncSettings);
                Type(dialog, "txtProjectName", "new name");
                FormHarness.Click(dialog, "SaveProject_Click");
            }

            SyncSettings read = ReadProject(file);
            Assert.Equal("new name", read.ProjectName);
            Assert.Equal("one", read.SyncTasks.Single().TaskName);
        }
    }
}
