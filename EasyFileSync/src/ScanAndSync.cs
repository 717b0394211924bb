using System;
using gscheck;
using SmartFileNDbSync;

namespace EasyFileSync
{
    /// <summary>
    /// Scans and syncs GlobalFunctions.currentSyncTask with no project list, as a database backup
    /// task does with its backup folder. The scan uses the static scan of GlobalFunctions, which
    /// answers GlobalFunctions.syncBackgroundWorker; the sync is the main window's.
    /// </summary>
    public class ScanAndSync : IDisposable
    {
        /// <summary>
        /// Fills GlobalFunctions.syncFileTable. Returns "" when the scan ran, else the error text.
        /// </summary>
        public string ScanTask()
        {
            // The stored credentials are decrypted into a copy, as the main window's scan does, so
            // the sync that follows logs in with them.
            SyncTask task = SettingXml.CopyTask(GlobalFunctions.currentSyncTask);
            if ((task.ToFtpUserName.Length > 0) && (task.ToFtpPs.Length > 0))
            {
                task.ToFtpUserName = IxneLorWcfService.GSEncryption.Decrypt(task.ToFtpUserName);
                task.ToFtpPs = IxneLorWcfService.GSEncryption.Decrypt(task.ToFtpPs);
            }
            if ((task.FromUserName.Length > 0) && (task.FromPs.Length > 0))
            {
                task.FromUserName = IxneLorWcfService.GSEncryption.Decrypt(task.FromUserName);
                task.FromPs = IxneLorWcfService.GSEncryption.Decrypt(task.FromPs);
            }
            GlobalFunctions.currentSyncTask = task;

            UNCAccessWithCredentials unc1 = null;
            UNCAccessWithCredentials unc2 = null;
            try
            {
                GlobalFunctions.CreateSyncFileTable();
                if (task.FromFolder.StartsWith(@"\\"))
                {
                    unc1 = new UNCAccessWithCredentials();
                    if (!unc1.NetUseWithCredentials(task.FromFolder, task.FromUserName, "", task.FromPs))
                    {
                        return "Password for directory 1 is wrong: can't login.";
                    }
                }
                if (task.ToFolder.ToLower().StartsWith("ftp://"))
                {
                    GlobalFunctions.ScanFilesIntoTableFromFtp(task.FromFolder, task.ToFolder, 0, 0, task.ToFtpUserName, task.ToFtpPs);
                    return "";
                }
                if (task.ToFolder.StartsWith(@"\\"))
                {
                    unc2 = new UNCAccessWithCredentials();
                    if (!unc2.NetUseWithCredentials(task.ToFolder, task.ToFtpUserName, "", task.ToFtpPs))
                    {
                        return "Password for directory 2 is wrong: can't login.";
                    }
                }
                GlobalFunctions.ScanFilesIntoTable(task.FromFolder, task.ToFolder, 0, 0, task.Direction == SyncDirection.LeftRight_Both);
                return "";
            }
            catch (Exception ex)
            {
                return "Scan files failed: " + ex.Message;
            }
            finally
            {
                if (unc1 != null)
                {
                    unc1.Dispose();
                }
                if (unc2 != null)
                {
                    unc2.Dispose();
                }
            }
        }

        public void SyncScanedTask(bool openLogFile)
        {
            ((FrmEasyFileSync)GsCheckLicense.mainForm).SyncScanedTask(openLogFile);
        }

        public void Dispose()
        {
        }
    }
}
