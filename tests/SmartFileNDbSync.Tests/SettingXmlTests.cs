/*
 * Checks how SettingXml writes a sync project to its file and reads it back. One test saves a task
 * whose FTP credentials were encrypted with GSEncryption. It then reads the file into a fresh
 * SyncSettings and checks that the plain values are absent from the XML but decrypt back from what
 * was read. The other test saves a valid project, then makes two saves fail and checks that the
 * file on disk did not change.
 */
using System.Collections.Generic;
using System.IO;
using EasyFileSync;
using IxneLorWcfService;
using Xunit;

namespace SmartFileNDbSync.Tests
{
    public class SettingXmlTests
    {
        [Fact]
        public void Credentials_SavedEncrypted_ReadBackAndDecrypted()
        {
            string file = Path.GetTempFileName();
            SyncSettings settings = new SyncSettings();
            settings.ProjectFileName = file;
            settings.ProjectName = "p";
            settings.ProjectComment = "c";
            settings.SyncTasks = new List<SyncTask>();
            SyncTask task = new SyncTask();
            task.TaskName = "t";
            task.FromFolder = "a";
            task.ToFolder = "b";
            task.ToFtpUserName = GSEncryption.Encrypt("ftpuser");
            // The password has a space and a non-ASCII letter, so the round trip also carries such
            // characters through the XML file.
            task.ToFtpPs = GSEncryption.Encrypt("pa55 wörd");
            settings.SyncTasks.Add(task);

            SettingXml.SaveSettings(settings);
            string xml = File.ReadAllText(file);
            // ReadSettings fills its target by ref; the target is given the file to read and an
            // empty task list before the call.
            SyncSettings read = new SyncSettings();
            read.ProjectFileName = file;
            read.SyncTasks = new List<SyncTask>();
            SettingXml.ReadSettings(ref read);
            File.Delete(file);

            // These checks run on the raw file text, so they prove the plain user name and
            // password were never written, whatever the XML layout is.
            Assert.DoesNotContain("ftpuser", xml);
            Assert.DoesNotContain("pa55", xml);
            Assert.Equal("ftpuser", GSEncryption.Decrypt(read.SyncTasks[0].ToFtpUserName));
            Assert.Equal("pa55 wörd", GSEncryption.Decrypt(read.SyncTasks[0].ToFtpPs));
        }

        [Fact]
        public void SaveSettings_ThatFails_KeepsTheSavedProject()
        {
            string file = Path.GetTempFileName();
            SyncSettings settings = new SyncSettings { ProjectFileName = file, ProjectName = "p", ProjectComment = "c",
                SyncTasks = new List<SyncTask> { FormHarness.NewTask("t", "a", "b") } };
            SettingXml.SaveSettings(settings);
            string saved = File.ReadAllText(file);
            BackupSettingsSqlDb backups = new BackupSettingsSqlDb { ProjectFileName = file, backupSqlDbTasks = new List<BackupSqlDbTask>() };

            // A null project name is what makes this save throw; the backup settings hold only the
            // file name and an empty list, and their save must throw as well.
            settings.ProjectName = null;
            Assert.ThrowsAny<System.Exception>(() => SettingXml.SaveSettings(settings));
            Assert.ThrowsAny<System.Exception>(() => SettingXml.SaveSettings(backups));
            string kept = File.ReadAllText(file);
            File.Delete(file);

            // Both failing saves pointed at the same path, so equal text shows that neither of
            // them left a partial or emptied file behind.
            Assert.Equal(saved, kept);
        }
    }
}
