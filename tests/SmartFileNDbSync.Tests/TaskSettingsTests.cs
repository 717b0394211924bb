/*
 * Drives the TaskSettings dialog through FormHarness to build a two-task project, then reads the
 * saved file back with SettingXml.ReadSettings. Saving a task without a name must be refused with
 * a message and write nothing. Edits made after a save must go into the current task when it is
 * saved again. ApplyAsCurrent_Click must mark the shared settings as changed. The static
 * SettingXml.EasySyncSettings is first set to an empty project at a temporary path, because the
 * dialog works on that object.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EasyFileSync;
using IxneLorWcfService;
using Xunit;

namespace SmartFileNDbSync.Tests
{
    public class TaskSettingsTests
    {
        private static void Type(TaskSettings dialog, string box, string text)
        {
            FormHarness.Get<TextBox>(dialog, box).Text = text;
        }

        [Fact]
        public void SaveTasks_RefusesAnEmptyName_AppliesAndReopensTheProject()
        {
            string file = Path.GetTempFileName();
            // The temp file is deleted at once, so File.Exists shows whether the dialog has
            // written the project.
            File.Delete(file);
            SettingXml.EasySyncSettings = new SyncSettings();
            SettingXml.EasySyncSettings.ProjectFileName = file;
            SettingXml.EasySyncSettings.ProjectName = "";
            SettingXml.EasySyncSettings.ProjectComment = "test";
            SettingXml.EasySyncSettings.SyncTasks = new List<SyncTask>();

            using (FormHarness harness = new FormHarness())
            using (TaskSettings dialog = new TaskSettings())
            {
                dialog.openType = 2;
                dialog.Show();
                Application.DoEvents();
                FormHarness.Click(dialog, "NewTask_Click");
                Type(dialog, "txtProjectName", "my project");
                Type(dialog, "txtFromFolder", "/tmp/a");
                Type(dialog, "txtToFolder", "/tmp/b");
                FormHarness.Click(dialog, "SaveTask_Click");
                Assert.True(FormHarness.WaitFor(() => harness.AllMessages().Contains("Task Name is required."), 5000));
                // Still no file after the refusal, so a failed save writes nothing to disk.
                Assert.False(File.Exists(file));

                // Once named, the pending task saves as the first task.
                Type(dialog, "txtTaskName", "one");
                FormHarness.Click(dialog, "SaveTask_Click");
                FormHarness.Click(dialog, "NewTask_Click");
                Type(dialog, "txtTaskName", "two");
                Type(dialog, "txtFromFolder", "/tmp/c");
                Type(dialog, "txtToFolder", "ftp://127.0.0.1:2121/");
                Type(dialog, "txtFtpUserName", "ftpuser");
                Type(dialog, "txtFtpPs", "secret");
                FormHarness.Click(dialog, "SaveTask_Click");
                // These edits come after task "two" was saved, and the next SaveTask_Click stores
                // them in it, so task "one" keeps an empty extension list.
                Type(dialog, "txtExcludeFileExt", ".log");
                // Checking From2To1 is read back as Direction 2.
                FormHarness.Get<RadioButton>(dialog, "From2To1").Checked = true;
                FormHarness.Click(dialog, "SaveTask_Click");
                FormHarness.Click(dialog, "ApplyAsCurrent_Click");
            }

            // The project is read from the file after the dialog is disposed, so the checks see
            // what reached disk.
            SyncSettings read = new SyncSettings();
            read.ProjectFileName = file;
            read.SyncTasks = new List<SyncTask>();
            SettingXml.ReadSettings(ref read);
            File.Delete(file);

            Assert.True(SettingXml.EasySyncSettingsChanged);
            Assert.Equal("my project", read.ProjectName);
            Assert.Equal(2, read.SyncTasks.Count);
            Assert.Equal("one", read.SyncTasks[0].TaskName);
            Assert.Equal("", read.SyncTasks[0].excludedFileExtensions);
            Assert.Equal("two", read.SyncTasks[1].TaskName);
            Assert.Equal(".log", read.SyncTasks[1].excludedFileExtensions);
            Assert.Equal(2, read.SyncTasks[1].Direction);
            Assert.Equal("ftpuser", GSEncryption.Decrypt(read.SyncTasks[1].ToFtpUserName));
            Assert.Equal("secret", GSEncryption.Decrypt(read.SyncTasks[1].ToFtpPs));
        }
    }
}
