/*
 * Backs up SQL Server databases to .bak files, either on a schedule or on demand, and keeps copies
 * in Hourly, Daily, Monthly and Yearly subfolders. It then prunes old files and mirrors the backup
 * folder to a sync target. The scheduled path walks every configured task and uses each task's
 * Synced and Backedup values so a task runs at most once per matching hour. The on-demand path
 * runs the selected task once. Both build the folder tree, run BACKUP DATABASE for each database
 * over one connection, and call CleanDbBackupFiles before SyncBackupDbFiles, which fills the
 * shared GlobalFunctions.currentSyncTask and runs ScanAndSync. Failures are gathered into the
 * returned string rather than thrown, and the background worker's cancellation flag is checked
 * between tasks, databases and files.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using System.Data;
using IxneLorWcfService;
using System.Collections.Generic;

namespace EasyFileSync
{
    /// <summary>
    /// Holds no fields; all input comes from the static SettingXml settings and all shared state
    /// lives in GlobalFunctions.
    /// </summary>
    public class DbBackupSync: IDisposable
    {
        /// <summary>
        /// Does nothing, since the class owns no resources; it exists so callers can wrap the class
        /// in a using block.
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// Meant to be called repeatedly from a timer on the background worker. Each call checks
        /// every task against the current hour and returns the collected error text. An empty
        /// string means every attempted step succeeded or nothing was due.
        /// </summary>
        public string DoBackupAndSyncBySchedule()
        {
            string ret = "";
            // Reused for every task and cleared before each one is filled.
            List<string> dbName = new List<string>();
            if (SettingXml.EasyDbSyncSettings.backupSqlDbTasks.Count > 0)
            {
                for (int taskNo = 0; taskNo < SettingXml.EasyDbSyncSettings.backupSqlDbTasks.Count; taskNo++)
                {
                    try
                    {
                        // A cancel request stops this task and all later ones, not just the
                        // current step.
                        if (GlobalFunctions.syncBackgroundWorker.CancellationPending)
                            break;
                        // Only the exact value "Y" skips a task; any other value lets it run on
                        // schedule.
                        if (SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].DisabledAutoSync == "Y")
                            continue;

                        // The task is due when the current hour is a multiple of Hours. For
                        // example, Hours = 6 matches hours 0, 6, 12 and 18. A zero Hours throws
                        // DivideByZeroException, which the catch below turns into its message in
                        // the result.
                        if ((DateTime.Now.Hour) % SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].Hours == 0)
                        {
                            // Synced holds the hour of the last run (-1 for none), so repeated
                            // timer ticks within the same hour back up only once.
                            if(SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].Synced != DateTime.Now.Hour)
                            {
                                GsUpdate.WriteLog("Backup DB task: " + SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].TaskName);
                                // Reports the task index as the progress value, so the receiving
                                // handler can tell which task is running.
                                GlobalFunctions.syncBackgroundWorker.ReportProgress(taskNo);

                                #region doDatabaseBackup(taskNo);

                                string saveFName;

                                String backupFolder;
                                // Adds a trailing backslash so the subfolder names can be appended
                                // directly. An empty BackupFolder makes the index -1 and throws,
                                // and the outer catch reports that.
                                if (SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].BackupFolder[SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].BackupFolder.Length - 1] != '\\')
                                    backupFolder = SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].BackupFolder + '\\';
                                else
                                    backupFolder = SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].BackupFolder;
                                // Only the existence of Hourly is checked before the subfolders
                                // are created; if Hourly is present, the other three are taken to
                                // exist as well.
                                if (!Directory.Exists(backupFolder))
                                {
                                    Directory.CreateDirectory(backupFolder);
                                    Directory.CreateDirectory(backupFolder + "Hourly");
                                    Directory.CreateDirectory(backupFolder + "Daily");
                                    Directory.CreateDirectory(backupFolder + "Monthly");
                                    Directory.CreateDirectory(backupFolder + "Yearly");
                                }
                                else if(!Directory.Exists(backupFolder + "Hourly"))
                                {
                                    Directory.CreateDirectory(backupFolder + "Hourly");
                                    Directory.CreateDirectory(backupFolder + "Daily");
                                    Directory.CreateDirectory(backupFolder + "Monthly");
                                    Directory.CreateDirectory(backupFolder + "Yearly");
                                }

                                #region build DbName list

                                dbName.Clear();
                                // An empty DbNames string yields no databases, so the task backs
                                // up nothing but still cleans and syncs. Each entry is trimmed
                                // only when it is passed as a parameter, so file names keep any
                                // spaces around the commas.
                                if (SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].DbNames.Length > 0)
                                {
                                    // "a,b" gives two entries. An empty piece such as the one in
                                    // "a,,b" still becomes an entry and reaches BACKUP as an empty
                                    // name.
                                    string[] strDbNames = SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].DbNames.Split(new char[] { ',' });
                                    for (int i = 0; i < strDbNames.Length; i++)
                                    {
                                        dbName.Add(strDbNames[i]);
                                    }
                                }
                                #endregion build DbName list

                                string strConn;
                                #region backup db

                                // Credentials are stored encrypted and decrypted only here. The
                                // connection opens the master catalog, and the target database is
                                // named through the @dbName parameter.
                                strConn = "uid=" + GSEncryption.Decrypt(SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].DbUserName)
                                        + ";password=" + GSEncryption.Decrypt(SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].DbPin)
                                        + ";data source=" + SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].DbServerName + ";initial catalog=master";

                                // One connection serves every database of the task. It is opened
                                // lazily inside the loop, so a failed open is retried for the next
                                // database.
                                var Conn = new SqlConnection(strConn);
                                for (int i = 0; i < dbName.Count; i++)
                                {
                                    if (GlobalFunctions.syncBackgroundWorker.CancellationPending)
                                        break;

                                    // The timestamp uses a two-digit year, then month, day, hour
                                    // and minute. Runs within the same minute therefore produce
                                    // the same file name.
                                    string fname = dbName[i] + string.Format("_{0:yyMMddHHmm}.bak", DateTime.Now);
                                    saveFName = backupFolder + "Hourly\\" + fname;

                                    // Both the database name and the target file are passed as
                                    // parameters. Only a Compression value of exactly 1 adds WITH
                                    // COMPRESSION.
                                    string backupStr = "BACKUP DATABASE @dbName TO DISK = @diskFile "
                                        + (SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].Compression == 1 ? " WITH COMPRESSION " : " ");

                                    try
                                    {
                                        // Here the progress value is the database index within the
                                        // task, not the task index.
                                        GlobalFunctions.syncBackgroundWorker.ReportProgress(i);
                                        var cmd = new SqlCommand(backupStr, Conn);
                                        cmd.CommandType = CommandType.Text;
                                        cmd.Parameters.AddWithValue("@dbName", dbName[i].Trim());
                                        cmd.Parameters.AddWithValue("@diskFile", saveFName);
                                        // The connection is opened on the first database that
                                        // reaches this point. Later databases reuse it while it
                                        // stays open.
                                        if (Conn.State != ConnectionState.Open)
                                            Conn.Open();

                                        // Runs synchronously, so the .bak file is complete before
                                        // the copies below read it.
                                        cmd.ExecuteNonQuery();
                                        //insert back up daily, monthly and yearly files


                                        if (DateTime.Now.Hour == SettingXml.backupHour)
                                        {
                                            // The copies are nested. Daily needs backupHour;
                                            // Monthly also needs backupDay; Yearly needs hour, day
                                            // and month to all match the settings. File.Copy does
                                            // not overwrite, so an existing target name throws,
                                            // and that error lands in the catch below.
                                            File.Copy(saveFName, backupFolder + "Daily\\" + fname);
                                            if (DateTime.Now.Day == SettingXml.backupDay)
                                            {
                                                File.Copy(saveFName, backupFolder + "Monthly\\" + fname);
                                                if (DateTime.Now.Month == SettingXml.backupMonth)
                                                    File.Copy(saveFName, backupFolder + "Yearly\\" + fname);
                                            }
                                        }
                                    }
                                    catch (Exception Ex)
                                    {
                                        // Records the error and moves on to the next database, so
                                        // one failure does not stop the rest of the task.
                                        ret += dbName[i] + "\r\nConnected to database server failed: " + Ex.Message; 
                                    }
                                }
                                // Runs after the loop whether the backups succeeded or not. It
                                // sits inside the task's try, so an exception thrown before this
                                // point skips it.
                                Conn.Close();
                                Conn.Dispose();
                                #endregion backup db

                                // Cleanup runs before the sync. The sync deletes target files that
                                // no longer exist in the source, so files pruned here are also
                                // removed from the sync folder.
                                CleanDbBackupFiles(taskNo, backupFolder);
                                // Passes false so a scheduled run does not open the log file. The
                                // sync's message is appended to the collected errors.
                                ret += SyncBackupDbFiles(taskNo, false);

                                #endregion doDatabaseBackup(taskNo); 

                                // Both values are read after the backup and sync finish, so a run
                                // that crosses an hour boundary records the later hour and minute.
                                SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].Backedup = DateTime.Now.Minute;
                                SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].Synced = DateTime.Now.Hour;
                            }
                            else if (SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].Synced == DateTime.Now.Hour)
                            {
                                // Backedup keeps the minute of the last run, so a minute before it
                                // means this hour has come round again on a later day with no tick
                                // in between; clearing Synced then lets the task run again. When
                                // Hours is 1, the next hour differs from Synced anyway.
                                if (DateTime.Now.Minute < SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].Backedup)
                                    SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].Synced = -1;
                            }
                        }
                        else
                        {
                            // Outside a matching hour, Synced is cleared so the next matching hour,
                            // hour 0 included, is not mistaken for one already done.
                            SettingXml.EasyDbSyncSettings.backupSqlDbTasks[taskNo].Synced = -1;
                        }
                    }
                    catch (Exception Ex)
                    {
                        // Catches any failure in this task, such as a bad folder, a zero Hours or
                        // a sync exception, and continues with the next task.
                        ret += Ex.Message;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Runs the selected task once, whatever its DisabledAutoSync, Hours or Synced values. It
        /// takes database names from the SettingXml.DbNames list instead of splitting the task's
        /// DbNames string. It leaves Synced and Backedup unchanged and opens the sync log file.
        /// </summary>
        public string DoBackupAndSync()
        {
            string ret = "";
            // A negative index means nothing is selected. An index at or beyond the task count
            // passes this check, throws on the first lookup, and is reported by the catch below.
            if (SettingXml.SelectedDbTaskIndex >= 0 && SettingXml.EasyDbSyncSettings.backupSqlDbTasks.Count > 0)
            {
                try
                {
                    GsUpdate.WriteLog("Backup DB task: " + SettingXml.EasyDbSyncSettings.backupSqlDbTasks[SettingXml.SelectedDbTaskIndex].TaskName);
                    GlobalFunctions.syncBackgroundWorker.ReportProgress(SettingXml.SelectedDbTaskIndex);
                    #region doDatabaseBackup(taskNo);
                    string saveFName, backupStr;

                    String backupFolder;
                    if (SettingXml.EasyDbSyncSettings.backupSqlDbTasks[SettingXml.SelectedDbTaskIndex].BackupFolder[SettingXml.EasyDbSyncSettings.backupSqlDbTasks[SettingXml.SelectedDbTaskIndex].BackupFolder.Length - 1] != '\\')
                        backupFolder = SettingXml.EasyDbSyncSettings.backupSqlDbTasks[SettingXml.SelectedDbTaskIndex].BackupFolder + '\\';
                    else
                        backupFolder = SettingXml.EasyDbSyncSettings.backupSqlDbTasks[SettingXml.SelectedDbTaskIndex].BackupFolder;
                    if (!Directory.Exists(backupFolder))
                    {
                        Directory.CreateDirectory(backupFolder);
                        Directory.CreateDirectory(backupFolder + "Hourly");
                        Directory.CreateDirectory(backupFolder + "Daily");
                        Directory.CreateDirectory(backupFolder + "Monthly");
                        Directory.CreateDirectory(backupFolder + "Yearly");
                    }
                    else if (!Directory.Exists(backupFolder + "Hourly"))
                    {
                        Directory.CreateDirectory(backupFolder + "Hourly");
                        Directory.CreateDirectory(backupFolder + "Daily");
                        Directory.CreateDirectory(backupFolder + "Monthly");
                        Directory.CreateDirectory(backupFolder + "Yearly");
                    }
                    string strConn;

                    #region backup db

                    strConn = "uid=" + GSEncryption.Decrypt(SettingXml.EasyDbSyncSettings.backupSqlDbTasks[SettingXml.SelectedDbTaskIndex].DbUserName)
                            + ";password=" + GSEncryption.Decrypt(SettingXml.EasyDbSyncSettings.backupSqlDbTasks[SettingXml.SelectedDbTaskIndex].DbPin)
                            + ";data source=" + SettingXml.EasyDbSyncSettings.backupSqlDbTasks[SettingXml.SelectedDbTaskIndex].DbServerName + ";initial catalog=master";

                    var Conn = new SqlConnection(strConn);
                    // The list is used as given; each name is trimmed only for the parameter,
                    // while the untrimmed name goes into the file name.
                    for (int i = 0; i < SettingXml.DbNames.Count; i++)
                    {
                        if (GlobalFunctions.syncBackgroundWorker.CancellationPending)
                            break;

                        string fname = SettingXml.DbNames[i] + string.Format("_{0:yyMMddHHmm}.bak", DateTime.Now);
                        saveFName = backupFolder + "Hourly\\" + fname;

                        backupStr = "BACKUP DATABASE @dbName TO DISK = @diskFile "
                            + (SettingXml.EasyDbSyncSettings.backupSqlDbTasks[SettingXml.SelectedDbTaskIndex].Compression == 1 ? " WITH COMPRESSION " : " ");

                        try
                        {
                            GlobalFunctions.syncBackgroundWorker.ReportProgress(i);
                            var cmd = new SqlCommand(backupStr, Conn);
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@dbName", SettingXml.DbNames[i].Trim());
                            cmd.Parameters.AddWithValue("@diskFile", saveFName);
                            if (Conn.State != ConnectionState.Open)
                                Conn.Open();

                            cmd.ExecuteNonQuery();
                            //insert back up daily, monthly and yearly files

                            if (DateTime.Now.Hour == SettingXml.backupHour)
                            {
                                File.Copy(saveFName, backupFolder + "Daily\\" + fname);
                                if (DateTime.Now.Day == SettingXml.backupDay)
                                {
                                    File.Copy(saveFName, backupFolder + "Monthly\\" + fname);
                                    if (DateTime.Now.Month == SettingXml.backupMonth)
                                        File.Copy(saveFName, backupFolder + "Yearly\\" + fname);
                                }
                            }
                        }
                        catch (Exception Ex)
                        {
                            // A per-database failure is recorded and the loop continues, just as
                            // in the scheduled path.
                            ret += SettingXml.DbNames[i] + "\r\nConnected to database server failed: " + Ex.Message;

                        }
                    }
                    Conn.Close();
                    Conn.Dispose();

                    // As in the scheduled path, pruning happens before the mirror so old files
                    // vanish from the target as well.
                    CleanDbBackupFiles(SettingXml.SelectedDbTaskIndex, backupFolder);

                    #endregion backup db

                    // Passes true so the sync opens its log file after an on-demand run.
                    ret += SyncBackupDbFiles(SettingXml.SelectedDbTaskIndex, true);

                    #endregion doDatabaseBackup(taskNo);

                }
                catch (Exception Ex)
                {
                    ret += Ex.Message;
                }
            }
            return ret;
        }

        /// <summary>
        /// Turns a database task into a file-sync task by overwriting the shared
        /// GlobalFunctions.currentSyncTask, then scans and syncs it. Any earlier contents of that
        /// shared object are replaced, and it is created on first use.
        /// </summary>
        private string SyncBackupDbFiles(int DbTaskIndex, bool openLogFile)
        {
            if (GlobalFunctions.currentSyncTask == null)
                GlobalFunctions.currentSyncTask = new SyncTask();

            // Set to 1 so files missing from the backup folder are deleted from the target,
            // keeping the target a mirror.
            GlobalFunctions.currentSyncTask.deleteNotExistedInSource = 1;
            GlobalFunctions.currentSyncTask.Direction = 1;
            GlobalFunctions.currentSyncTask.disabled = "N";
            GlobalFunctions.currentSyncTask.disabledAutoSync = "N";
            GlobalFunctions.currentSyncTask.excludedFileExtensions = "";
            GlobalFunctions.currentSyncTask.ExcludedFolders = "";
            GlobalFunctions.currentSyncTask.ExcludedFoldersNumber = 0;
            // Takes the raw BackupFolder setting, not the backslash-normalised path the callers
            // built.
            GlobalFunctions.currentSyncTask.FromFolder = SettingXml.EasyDbSyncSettings.backupSqlDbTasks[DbTaskIndex].BackupFolder;
            GlobalFunctions.currentSyncTask.FromPs = "";
            GlobalFunctions.currentSyncTask.FromUserName = "";
            GlobalFunctions.currentSyncTask.hours = 1;
            GlobalFunctions.currentSyncTask.intervalType = 0;
            GlobalFunctions.currentSyncTask.overrideIsNewerThanSource = 0;
            GlobalFunctions.currentSyncTask.SinceLastDay = 7;

            GlobalFunctions.currentSyncTask.TaskName = SettingXml.EasyDbSyncSettings.backupSqlDbTasks[DbTaskIndex].TaskName;
            GlobalFunctions.currentSyncTask.TaskNo = SettingXml.EasyDbSyncSettings.backupSqlDbTasks[DbTaskIndex].TaskNo;

            GlobalFunctions.currentSyncTask.ToFolder = SettingXml.EasyDbSyncSettings.backupSqlDbTasks[DbTaskIndex].SyncFolder;
            // Remote credentials are passed exactly as stored; unlike the database credentials,
            // they are not decrypted here.
            GlobalFunctions.currentSyncTask.ToFtpPs = SettingXml.EasyDbSyncSettings.backupSqlDbTasks[DbTaskIndex].SyncRemotePin;
            GlobalFunctions.currentSyncTask.ToFtpUserName = SettingXml.EasyDbSyncSettings.backupSqlDbTasks[DbTaskIndex].SyncRemoteUserName;

            ScanAndSync scanAndSync = new ScanAndSync();
            // An empty string from ScanTask means the scan succeeded. Only then is the sync run,
            // and only the scan's message is returned.
            string ret = scanAndSync.ScanTask();
            if (ret == "")
                scanAndSync.SyncScanedTask(openLogFile);
            scanAndSync.Dispose();
            return ret;
        }
        /// <summary>
        /// Deletes files whose last write time is older than each folder's retention limit. Hourly
        /// is measured in hours, while Daily, Monthly and Yearly are all measured in days. For
        /// example, TotalHourly = 48 removes hourly files written more than 48 hours ago, and
        /// TotalYearly = 730 removes yearly files older than 730 days.
        /// </summary>
        private void CleanDbBackupFiles(int DbTaskIndex, string backupFolder)
        {
            #region Clean backup files

            long limitT;
            DateTime limitD;
            #region Hours back 
            limitD = DateTime.Now.AddHours(-SettingXml.EasyDbSyncSettings.backupSqlDbTasks[DbTaskIndex].TotalHourly);
            limitT = limitD.Ticks;

            // The folder must exist or GetFiles throws; both callers create the tree first.
            DirectoryInfo dir = new DirectoryInfo(backupFolder + "Hourly");
            // Every file in the folder is a candidate, not only .bak files, but subfolders are not
            // searched.
            FileInfo[] infos = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);
            foreach (FileInfo f in infos)
            {
                // A cancel request stops this loop. Each following folder is still listed, but its
                // loop stops before its first file.
                if (GlobalFunctions.syncBackgroundWorker.CancellationPending)
                    break;
                // Both sides are local time, so the tick comparison needs no time-zone conversion.
                if (f.LastWriteTime.Ticks < limitT)
                {
                    string fname = backupFolder + "Hourly\\" + f.Name;
                    File.Delete(fname);
                }
            }
            #endregion Hourly back 
            #region Daily back 
            limitD = DateTime.Now.AddDays(-SettingXml.EasyDbSyncSettings.backupSqlDbTasks[DbTaskIndex].TotalDaily);
            limitT = limitD.Ticks;

            dir = new DirectoryInfo(backupFolder + "Daily");
            infos = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);

            foreach (FileInfo f in infos)
            {
                if (GlobalFunctions.syncBackgroundWorker.CancellationPending)
                    break;

                if (f.LastWriteTime.Ticks < limitT)
                {
                    string fname = backupFolder + "Daily\\" + f.Name;
                    File.Delete(fname);
                }
            }

            #endregion Daily back 
            #region Monthly back 
            // TotalMonthly is subtracted in days, so keeping about a year of monthly copies needs
            // a value near 365, not 12.
            limitD = DateTime.Now.AddDays(-SettingXml.EasyDbSyncSettings.backupSqlDbTasks[DbTaskIndex].TotalMonthly);
            limitT = limitD.Ticks;

            dir = new DirectoryInfo(backupFolder + "Monthly");
            infos = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);

            foreach (FileInfo f in infos)
            {
                if (GlobalFunctions.syncBackgroundWorker.CancellationPending)
                    break;
                if (f.LastWriteTime.Ticks < limitT)
                {
                    string fname = backupFolder + "Monthly\\" + f.Name;
                    File.Delete(fname);
                }
            }

            #endregion Monthly back 
            #region Yearly back 
            // TotalYearly is also counted in days.
            limitD = DateTime.Now.AddDays(-SettingXml.EasyDbSyncSettings.backupSqlDbTasks[DbTaskIndex].TotalYearly);
            limitT = limitD.Ticks;

            dir = new DirectoryInfo(backupFolder + "Yearly");
            infos = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);

            foreach (FileInfo f in infos)
            {
                if (GlobalFunctions.syncBackgroundWorker.CancellationPending)
                    break;
                if (f.LastWriteTime.Ticks < limitT)
                {
                    string fname = backupFolder + "Yearly\\" + f.Name;
                    File.Delete(fname);
                }
            }

            #endregion Yearly back 
            #endregion Clean backup files

        }

    }

}
