/*
 * Holds the main form's command handlers and the work they start. The sync and backup commands
 * disable the toolbar and run backgroundWorker1 with an argument: "begin" leads to SyncScanedTask,
 * and "backup" or "schedule" leads to DoDatabaseBackups. When the worker finishes, its completed
 * handler restores the controls, reports errors or backup results, and binds the grid again. The
 * scan methods fill the shared GlobalFunctions.syncFileTable with one row per file or folder, with
 * each folder followed by its own contents, and number the rows through
 * GlobalFunctions.totalFileCount. SyncNowFromLocalToFtp2 walks those rows in the same order,
 * copies or deletes on disk, and writes an HTML log with one table row per table row.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.ComponentModel;

namespace EasyFileSync
{
	public partial class FrmEasyFileSync : System.Windows.Forms.Form
	{
        /// <summary>
        /// Walks syncFileTable in row order and applies each row to the file system. Folder rows
        /// move a stack of folder names indexed by dirLevel, and the current source and target
        /// paths are rebuilt from that stack. File rows then act inside those paths, so a file row
        /// must come after the row of its folder, as the scan produces them. Each outcome is
        /// written to the row's Synced column and to the log.
        /// </summary>
        private void SyncNowFromLocalToFtp2()
        {
            // The log folder sits under the path GetEnvironmentFolder returns for the Personal
            // folder. It is created first because the FileStream below does not create missing
            // directories.
            string dirLog = GlobalFunctions.GetEnvironmentFolder(Environment.SpecialFolder.Personal.ToString()) + "\\EasyFileSync\\log";
            if (!Directory.Exists(dirLog))
            {
                Directory.CreateDirectory(dirLog);
            }
             
            // The name joins the task index and the current time to the second. Two runs of one
            // task within the same second give the same name, and FileMode.Create then truncates
            // the earlier log.
            string logFileName = GlobalFunctions.GetEnvironmentFolder(Environment.SpecialFolder.Personal.ToString()) + string.Format("\\EasyFileSync\\log\\log{0}-{1:yyMMddHHmmss}.html", GlobalFunctions.syncTaskIndex, System.DateTime.Now);
            // The stream is closed in the finally block, so the log file is released even when a
            // copy or delete throws partway through the walk.
            FileStream f = new FileStream(logFileName, FileMode.Create, FileAccess.Write);
            try
            {

                // s is a buffer for a single row. It is emptied after each row is written, so its
                // size does not grow with the table.
                StringBuilder s = new StringBuilder();

                // The header is written before any row, and logTableEnd closes the markup after
                // the loop. Rows in between are plain table rows.
                Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(logHeader());            
                f.Write(bytes, 0, bytes.Length);
            
                // from and to start at the task roots, so file rows at level 0 resolve directly
                // inside FromFolder and ToFolder.
                string from = GlobalFunctions.currentSyncTask.FromFolder;
                string to = GlobalFunctions.currentSyncTask.ToFolder;
                string lastDirName = "";
                // Entry k is the name of the folder currently open at level k. For example, folder
                // rows "a" at level 0 and "b" at level 1 give [a, b] and to = ToFolder\a\b.
                List<string> dirNameList = new List<string>();
                short dirLevel0 = 0;
                // @width and @fileName are replaced on every row, starting from this unchanged
                // template each time.
                string innerTemplate = "<td> <span style='padding-left:@widthpx;'> @fileName </span> </td>";
                string innerTemplateReplaced = "";


                for (int i = 0; i < GlobalFunctions.syncFileTable.Rows.Count; i++)
                {
                    // DoEvents lets pending window messages run between rows of a long walk.
                    System.Windows.Forms.Application.DoEvents();
                    // Folder rows only change the path stack and create or delete that folder.
                    // Every other row is treated as a file inside the current from and to.
                    if ((Char)GlobalFunctions.syncFileTable.Rows[i]["isDir"] == 'Y')
                    {
                        // When the stack is as long as the row's level, the folder is one level
                        // below the deepest open folder. Its name is pushed and both paths are
                        // rebuilt from every entry. For example, [a] and a level-1 row "c" give
                        // [a, c].
                        if (dirNameList.Count == (short)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"])
                        {
                            lastDirName = GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString();
                            dirNameList.Add(GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString());
                            to = GlobalFunctions.currentSyncTask.ToFolder;
                            from = GlobalFunctions.currentSyncTask.FromFolder;
                            for (int j = 0; j < dirNameList.Count; j++)
                            {
                                to = to + "\\" + dirNameList[j];
                                from = from + "\\" + dirNameList[j];
                            }
                            // found is false when the folder is missing on the target side.
                            // CreateDirectory also creates any missing parents and does nothing if
                            // the folder is already there.
                            if (!(bool)GlobalFunctions.syncFileTable.Rows[i]["found"])
                            {
                                Directory.CreateDirectory(to);
                                GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Folder Created";
                                GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                            }
                            // A folder that exists only on the target is removed only when
                            // deleteNotExistedInSource is 1. Directory.Delete without the
                            // recursive flag throws on a folder that is not empty, and the catch
                            // then records "Not Deleted".
                            if ((Char)GlobalFunctions.syncFileTable.Rows[i]["notExisted"] == 'Y' && GlobalFunctions.currentSyncTask.deleteNotExistedInSource == 1)
                            {
                                try
                                {
                                    Directory.Delete(to);
                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Folder Deleted";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                                catch (Exception e)
                                {
                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Not Deleted";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                            }
                        }
                        else if (dirNameList.Count > (short)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"] && dirNameList[(short)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"]] != GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString())
                        {
                            // Reached when the stack already reaches this level and holds a
                            // different name there. The entry at this level is replaced and only
                            // the entries up to this level are joined. For example, [a, b, c] and
                            // a level-1 row "d" give [a, d, c] and to = ToFolder\a\d. A folder row
                            // whose name already sits at its level matches neither branch and
                            // leaves from and to unchanged.
                            dirNameList[(short)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"]] = GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString();
                            lastDirName = GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString();
                            to = GlobalFunctions.currentSyncTask.ToFolder;
                            from = GlobalFunctions.currentSyncTask.FromFolder;
                            // The j bound stops at the row's level, so deeper entries still in the
                            // list are left out of the path.
                            for (int j = 0; j < dirNameList.Count && j <= (short)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"] ; j++)
                            {
                                to = to + "\\" + dirNameList[j];
                                from = from + "\\" + dirNameList[j];
                            }
                            // Same creation rule as the push branch, applied to the rebuilt path.
                            if (!(bool)GlobalFunctions.syncFileTable.Rows[i]["found"])
                            {
                                Directory.CreateDirectory(to);
                                GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Folder Created";
                                GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                            }
                            // Same deletion rule as the push branch: a folder that is not empty
                            // ends in "Not Deleted".
                            if ((Char)GlobalFunctions.syncFileTable.Rows[i]["notExisted"] == 'Y' && GlobalFunctions.currentSyncTask.deleteNotExistedInSource == 1)
                            {
                                try
                                {
                                    Directory.Delete(to);
                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Folder Deleted";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                                catch (Exception e)
                                {
                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Not Deleted";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                            }
                        }
                    }
                    else
                    {
                        // A file present only on the target is deleted only when
                        // deleteNotExistedInSource is 1. Otherwise its row records "Skip delete".
                        // The path is the target folder set by the latest folder row.
                        if ((Char)GlobalFunctions.syncFileTable.Rows[i]["notExisted"] == 'Y')
                        {
                            if (GlobalFunctions.currentSyncTask.deleteNotExistedInSource == 1)
                            {
                                try
                                {
                                    // File.Delete does not throw when the file is missing.
                                    // Failures such as access being denied land in the catch and
                                    // are recorded as "deleted failed".
                                    File.Delete(to + "\\" + GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString());
                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Deleted";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                                catch (Exception e)
                                {
                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "deleted failed";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                            }
                            else
                            {
                                GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Skip delete";
                                GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                            }
                        }
                        else if ((Char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] != 'E')
                        {
                            // Rows with timeResult 'E' are never copied. With
                            // overrideIsNewerThanSource at 0, only 'G' rows are copied; 'G' is set
                            // by the scan for a newer source or for the same time with a different
                            // size. With any other value, every timeResult except ' ' is copied,
                            // including 'L', where the target is newer.
                            if (GlobalFunctions.currentSyncTask.overrideIsNewerThanSource == 0)
                            {
                                if ((Char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] == 'G')
                                {
                                    // The target file is deleted first because the two-argument
                                    // File.Copy throws when the destination exists. A missing
                                    // target is not an error for Delete, so files new on the
                                    // target side pass here too.
                                    File.Delete(to + "\\" + GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString());
                                    // Copy failures are not caught in this method. They end the
                                    // walk, and the finally block still closes the log.
                                    File.Copy(from + "\\" + GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString(), to + "\\" + GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString());

                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Succeeded";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                            }
                            else
                            {
                                // ' ' marks rows that have no source file to copy from, so only
                                // rows that were compared or are new reach the copy.
                                if ((Char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] != ' ')
                                {
                                    File.Delete(to + "\\" + GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString());
                                    File.Copy(from + "\\" + GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString(), to + "\\" + GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString());

                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Succeeded";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                            }
                        }
                    }
                
                    // The row colour is the first match in this order: new, newer, older, only on
                    // target. Rows only on the target are marked found true with a blank
                    // timeResult, so they reach the fourth test.
                    if ((bool)GlobalFunctions.syncFileTable.Rows[i]["found"] == false)
                    {
                        s.Append("<tr style='background-color:" + ColorTranslator.ToHtml(colorIsNew) + ";'> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }
                    else if ((Char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] == 'G')
                    {
                        s.Append("<tr style='background-color:" + ColorTranslator.ToHtml(colorNewer) + ";'> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }
                    else if ((Char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] == 'L')
                    {
                        s.Append("<tr style='background-color:" + ColorTranslator.ToHtml(colorOlder) + ";'> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }
                    else if ((Char)GlobalFunctions.syncFileTable.Rows[i]["notExisted"] == 'Y')
                    {
                        s.Append("<tr style='background-color:" + ColorTranslator.ToHtml(colorNotExisted) + ";'> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }
                    else
                    {
                        s.Append("<tr> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }

                    // The indent is the row's level * 40 pixels, e.g. 2 gives 80px.
                    dirLevel0 = (short)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"];
                    innerTemplateReplaced = innerTemplate.Replace("@width", (dirLevel0 * 40).ToString());
                    // TrimStart drops the spaces the scan put before names at deeper levels,
                    // because the indent now comes from the padding.
                    innerTemplateReplaced = innerTemplateReplaced.Replace("@fileName", GlobalFunctions.syncFileTable.Rows[i]["fileName"].ToString().TrimStart());

                
                    s.Append(innerTemplateReplaced);

                    // Both cells show text the scan prepared, such as "100 > 90" or a time
                    // followed by "same".
                    s.Append("<td>" + GlobalFunctions.syncFileTable.Rows[i]["timeModified"].ToString() + "</td> <td>" + GlobalFunctions.syncFileTable.Rows[i]["size"].ToString() + "</td>");

                    // Only new rows and rows with a time difference show a state and their Synced
                    // value. Rows that are the same, and rows found only on the target, get blank
                    // cells even when Synced records a deletion.
                    if ((bool)GlobalFunctions.syncFileTable.Rows[i]["found"] == false)
                    {
                        s.Append("<td> new </td> ");
                        s.Append("<td>" + GlobalFunctions.syncFileTable.Rows[i]["Synced"].ToString() + "</td>");
                    }
                    else if ((Char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] != 'E' && (Char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] != ' ')
                    {
                        s.Append("<td> changed</td> ");
                        s.Append("<td>" + GlobalFunctions.syncFileTable.Rows[i]["Synced"].ToString() + "</td>");
                    }
                    else
                    {
                        s.Append("<td> &nbsp;</td> ");
                        s.Append("<td> &nbsp;</td>");
                    }

                    // Each row is encoded and written as soon as it is complete. The buffer is
                    // then emptied for the next row.
                    s.Append(" </tr>\r\n");
                    bytes = System.Text.Encoding.UTF8.GetBytes(s.ToString());
                    s.Remove(0, s.Length);
                    f.Write(bytes, 0, bytes.Length);  

                }
                // logTableEnd closes the table markup. Flush pushes buffered bytes to the file
                // before the finally block closes it.
                bytes = Encoding.UTF8.GetBytes(logTableEnd());
                f.Write(bytes, 0, bytes.Length);
                f.Flush();
            }
            finally
            {
                f.Close();
                f.Dispose();
            }
        }


        /// <summary>
        /// manualSyncing and IsBusy both stop a second run from starting. The buttons disabled here
        /// stay off until RunWorkerCompleted turns them back on.
        /// </summary>
        private void toolStripBtnSyncNow_Click(object sender, EventArgs e)
        {
            if (manualSyncing)
            {
                return;
            }
            // Both flags are set before RunWorkerAsync. The worker is also stored in
            // GlobalFunctions.syncBackgroundWorker.
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;

            GlobalFunctions.syncBackgroundWorker = this.backgroundWorker1;
            if (!this.backgroundWorker1.IsBusy)
            {
                manualSyncing = true;
                this.toolStripBtnStopSync.Visible = true;
                this.toolScanAndSync.Enabled = false;
                this.toolStripBtnSyncNow.Enabled = false;
                this.toolStripBtnScan.Enabled = false;

                GsUpdate.WriteLog("Sync task: " + GlobalFunctions.currentSyncTask.TaskName);
                
                // The "begin" argument selects the file sync branch in DoWork.
                this.backgroundWorker1.RunWorkerAsync("begin");
            }
        }
        /// <summary>
        /// The sync itself runs on the worker, so Stop can ask it to cancel.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // "begin" runs the file sync and leaves e.Result null, so the completed handler shows
            // no backup result for it. Any other argument runs database backups, and "schedule"
            // selects the scheduled variant.
            if ((string)e.Argument == "begin")
            {
                SyncScanedTask(true);
            }
            else
            {
                e.Result = DoDatabaseBackups((string)e.Argument == "schedule");
            }
            // CancellationPending is copied into e.Cancel after the work returns. A Stop during a
            // run therefore marks the completion as cancelled, and the backup result is not shown.
            e.Cancel = backgroundWorker1.CancellationPending;
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends. e.Error holds any exception DoWork let escape.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            manualSyncing = false;
            this.toolStripBtnStopSync.Visible = false;
            this.toolScanAndSync.Enabled = true;
            this.toolStripBtnSyncNow.Enabled = true;
            this.toolStripBtnScan.Enabled = true;
            if (e.Error != null)
            {
                MessageBox.Show("Sync failed: " + e.Error.Message);
            }
            else if (!e.Cancelled && e.Result != null)
            {
                // Result is read only when there is no error and no cancellation. Reading
                // RunWorkerCompletedEventArgs.Result in either of those cases throws instead of
                // returning a value.
                ShowDatabaseBackupResult((string[])e.Result);
            }
            // Bound again so the grid shows the Synced results.
            dataGridView1.DataSource = null;
            dataGridView1.DataSource = GlobalFunctions.syncFileTable;
        }

        private void toolStripBtnStopSync_Click(object sender, EventArgs e)
        {
            // CancelAsync only sets CancellationPending. DoWork reports that flag through e.Cancel
            // once the work returns.
            if (backgroundWorker1.IsBusy)
            {
                backgroundWorker1.CancelAsync();
            }
        }

        private void toolScanAndSync_Click(object sender, EventArgs e)
        {
            // ScanTask runs to completion on the UI thread first. The sync starts only if
            // toolStripBtnSyncNow is still enabled afterwards.
            if (comboBoxProject.SelectedIndex >= 0)
            {
                ScanTask(comboBoxProject.SelectedIndex);
                if (toolStripBtnSyncNow.Enabled)
                {
                    toolStripBtnSyncNow_Click(sender, e);
                }
            }
        }

        private void toolStripBtnNew_Click(object sender, EventArgs e)
        {
            OpenTaskSettings(1);
        }

        private void toolStripBtnEdit_Click(object sender, EventArgs e)
        {
            OpenTaskSettings(2);
        }

        /// <summary>
        /// Opens the task settings dialog for a new project (1) or the current one (2). When the
        /// dialog was applied as the current project, its tasks are listed again.
        /// </summary>
        private void OpenTaskSettings(int openType)
        {
            // The flag is cleared before the dialog, so only a change made during this dialog
            // rebuilds the list afterwards.
            SettingXml.EasySyncSettingsChanged = false;
            // using disposes the dialog when ShowDialog returns, because a form shown modally is
            // not disposed when it closes.
            using (TaskSettings taskSettings = new TaskSettings())
            {
                taskSettings.openType = openType;
                taskSettings.ShowDialog(this);
            }
            if (SettingXml.EasySyncSettingsChanged)
            {
                // The task list and both path boxes are rebuilt from the settings. Setting
                // SelectedIndex to 0 raises SelectedIndexChanged, which fills the path boxes
                // again.
                comboBoxProject.Items.Clear();
                textBoxFrom.Text = "";
                textBoxTo.Text = "";
                for (int i = 0; i < SettingXml.EasySyncSettings.SyncTasks.Count; i++)
                {
                    comboBoxProject.Items.Add(SettingXml.EasySyncSettings.SyncTasks[i].TaskName);
                }
                if (SettingXml.EasySyncSettings.SyncTasks.Count > 0)
                {
                    comboBoxProject.SelectedIndex = 0;
                }
                // Scan is enabled only when at least one task exists. Edit is enabled because a
                // project is now loaded.
                this.toolStripBtnScan.Enabled = SettingXml.EasySyncSettings.SyncTasks.Count > 0;
                toolStripBtnEdit.Enabled = true;
                EditToolStripMenuItem.Enabled = true;
            }
        }

        private void comboBoxProject_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 after Items.Clear, and this guard skips that case. Combo item i
            // is task i because the list is filled in SyncTasks order.
            if (comboBoxProject.SelectedIndex >= 0)
            {
                textBoxFrom.Text = SettingXml.EasySyncSettings.SyncTasks[comboBoxProject.SelectedIndex].FromFolder;
                textBoxTo.Text = SettingXml.EasySyncSettings.SyncTasks[comboBoxProject.SelectedIndex].ToFolder;
            }
        }

        /// <summary>
        /// Once the window is up, the update check and the ads run in the background.
        /// </summary>
        private void FrmEasyFileSync_Shown(object sender, EventArgs e)
        {
            // Both workers are created and started here and stored in GlobalFunctions. Their
            // DoWork delegates run off the UI thread, and their completed handlers run on the UI
            // thread, which lets them set labels and show message boxes.
            GlobalFunctions.updateBackgroundWorker = new BackgroundWorker();
            GlobalFunctions.updateBackgroundWorker.DoWork += delegate (object s, DoWorkEventArgs a) { a.Result = GsUpdate.checkUpdateAndDownload(GsUpdate.SoftwareId); };
            GlobalFunctions.updateBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(updateBackgroundWorker_RunWorkerCompleted);
            GlobalFunctions.updateBackgroundWorker.RunWorkerAsync();

            GlobalFunctions.adsBackgroundWorker = new BackgroundWorker();
            GlobalFunctions.adsBackgroundWorker.DoWork += delegate (object s, DoWorkEventArgs a) { a.Result = RaldeNo.RalbeMex.GetAds(GsUpdate.SoftwareId); };
            // The label shows the worker's result as text.
            GlobalFunctions.adsBackgroundWorker.RunWorkerCompleted += delegate (object s, RunWorkerCompletedEventArgs a) { adsLbl.Text = (string)a.Result; };
            GlobalFunctions.adsBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Tells the user of a downloaded update; a failed check goes to the program's log, and no
        /// newer version says nothing.
        /// </summary>
        private void updateBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The result is read by prefix. For "suc:" the text after it is shown as the version,
            // since Substring(4) drops the four-character prefix. "fail:" goes to the log, and any
            // other text is ignored.
            string rt = (string)e.Result;
            if (rt.StartsWith("suc:"))
            {
                MessageBox.Show(string.Format("Version {0} of {1} has been downloaded to {2}", rt.Substring(4), GsUpdate.SoftwareName, GsUpdate.UpdatePath), "Update", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (rt.StartsWith("fail:"))
            {
                GsUpdate.WriteLog(" " + rt);
            }
        }

        private void DbBackupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // DefaultExt only adds an extension to names typed without one. No filter is set, so
            // any file can be chosen.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = "*.xml";
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OpenDbBackupProject(dialog.FileName);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Loads a database backup project and backs up each of its tasks now; while it is loaded,
        /// the timer runs its schedule.
        /// </summary>
        private void OpenDbBackupProject(string fileName)
        {
            // Does nothing while the worker is busy, because the backup needs that same worker and
            // RunWorkerAsync throws on a busy worker.
            if (backgroundWorker1.IsBusy)
            {
                return;
            }
            // A fresh settings object holding only the file name replaces the old one.
            // ReadSettings then fills it through the reference.
            SettingXml.EasyDbSyncSettings = new BackupSettingsSqlDb();
            SettingXml.EasyDbSyncSettings.ProjectFileName = fileName;
            SettingXml.EasyDbSyncSettings.ProjectName = "";
            SettingXml.EasyDbSyncSettings.backupSqlDbTasks = new List<BackupSqlDbTask>();
            try
            {
                SettingXml.ReadSettings(ref SettingXml.EasyDbSyncSettings);
            }
            catch (Exception exc)
            {
                // On a read failure the settings are cleared and the timer is stopped, so
                // timerDbBackup_Tick, which checks for null, does nothing.
                SettingXml.EasyDbSyncSettings = null;
                timerDbBackup.Enabled = false;
                MessageBox.Show(exc.Message);
                return;
            }
            // Locks the same controls as Sync Now. RunWorkerCompleted turns them back on.
            manualSyncing = true;
            this.toolStripBtnStopSync.Visible = true;
            this.toolScanAndSync.Enabled = false;
            this.toolStripBtnSyncNow.Enabled = false;
            this.toolStripBtnScan.Enabled = false;
            GlobalFunctions.syncBackgroundWorker = this.backgroundWorker1;
            // The grid is unbound while the worker runs. The completed handler binds syncFileTable
            // again.
            dataGridView1.DataSource = null;
            this.backgroundWorker1.RunWorkerAsync("backup");
            // The timer starts after the first run has begun. Any tick that comes while the worker
            // is still busy is skipped.
            timerDbBackup.Enabled = true;
        }

        private void timerDbBackup_Tick(object sender, EventArgs e)
        {
            // A scheduled run starts only when the worker is idle and a backup project is loaded.
            if (!backgroundWorker1.IsBusy && SettingXml.EasyDbSyncSettings != null)
            {
                GlobalFunctions.syncBackgroundWorker = this.backgroundWorker1;
                dataGridView1.DataSource = null;
                this.backgroundWorker1.RunWorkerAsync("schedule");
            }
        }

        /// <summary>
        /// Runs on the worker: every task of the loaded project now, or the schedule. Returns the
        /// kind of run and what the backups gave back.
        /// </summary>
        private string[] DoDatabaseBackups(bool bySchedule)
        {
            // ret collects the text every DbBackupSync call returns. For a manual run, an empty
            // result produces the default success message.
            string ret = "";
            // The using block disposes dbBackupSync only after every task has run.
            using (DbBackupSync dbBackupSync = new DbBackupSync())
            {
                if (bySchedule)
                {
                    ret = dbBackupSync.DoBackupAndSyncBySchedule();
                }
                else
                {
                    for (int i = 0; i < SettingXml.EasyDbSyncSettings.backupSqlDbTasks.Count; i++)
                    {
                        // Each task reaches DoBackupAndSync through shared SettingXml fields, set
                        // just before the call. DbNames is split on commas without trimming, so
                        // "a, b" gives "a" and " b".
                        SettingXml.SelectedDbTaskIndex = i;
                        SettingXml.DbNames = new List<string>(SettingXml.EasyDbSyncSettings.backupSqlDbTasks[i].DbNames.Split(','));
                        ret += dbBackupSync.DoBackupAndSync();
                    }
                }
            }
            // result[0] tells ShowDatabaseBackupResult which kind of run this was, and result[1]
            // carries the collected text.
            return new string[] { bySchedule ? "schedule" : "backup", ret };
        }

        private void ShowDatabaseBackupResult(string[] result)
        {
            // A manual run always reports in a message box. A scheduled run reports only when
            // there is text, and then to the status label and the log.
            if (result[0] == "backup")
            {
                MessageBox.Show(result[1].Length > 0 ? result[1] : "The databases are backed up and synced.", "Database backup");
            }
            else if (result[1].Length > 0)
            {
                statusLbl.Text = "Scheduled database backup: " + result[1];
                GsUpdate.WriteLog(" " + result[1]);
            }
        }

        internal void SyncScanedTask(bool openLogFile)
        {
            if(GlobalFunctions.syncFileTable==null    || GlobalFunctions.syncFileTable.Rows.Count == 0)
            {
                return;
            }  
            // Invalidate queues a repaint of the loading picture.
            this.pictureBoxLoading.Visible = true;
            this.pictureBoxLoading.Invalidate();

            try
            {
                //进行同步
                if (GlobalFunctions.currentSyncTask.ToFolder.ToLower().StartsWith("ftp://"))
                {
                    // uncAccessRight stays true unless a share login fails.
                    bool uncAccessRight = true;

                    UNCAccessWithCredentials unc2 = null;

                    // A FromFolder shorter than two characters makes Substring throw, and the
                    // outer catch reports it.
                    if (!(GlobalFunctions.currentSyncTask.FromFolder.Substring(0, 2).ToLower() == @"\\"))//开头为\\的为windows共享文件夹
                    {

                    }
                    else
                    {
                        // The source share is opened with FromUserName and FromPs and an empty
                        // third argument.
                        unc2 = new UNCAccessWithCredentials();
                        if (unc2.NetUseWithCredentials(GlobalFunctions.currentSyncTask.FromFolder,
                                GlobalFunctions.currentSyncTask.FromUserName, "",
                                GlobalFunctions.currentSyncTask.FromPs))
                        {
                        }
                        else
                        {
                            uncAccessRight = false;
                        }
                    }
                    // The share connection is released only after the sync has returned or
                    // thrown, because the sync reads through it.
                    try
                    {
                        // When the login fails, the FTP sync is skipped without a message, unlike
                        // the share branch below, which tells the user.
                        if (uncAccessRight)
                        {
                            SyncNowFromLocalToFtp(openLogFile);
                        }
                    }
                    finally
                    {
                        if (unc2 != null)
                        {
                            unc2.Dispose();
                        }
                    }
                }
                else
                {
                    // Either side starting with \\ takes this branch, and both sides can need a
                    // login in the same run.
                    if (GlobalFunctions.currentSyncTask.ToFolder.Substring(0, 2).ToLower() == @"\\"  //开头为\\的为windows共享文件夹
                        || GlobalFunctions.currentSyncTask.FromFolder.Substring(0, 2).ToLower() == @"\\")//开头为\\的为windows共享文件夹
                    {
                        bool uncAccessRight = true;
                        UNCAccessWithCredentials unc1 = null;
                        UNCAccessWithCredentials unc2 = null;
                        if (GlobalFunctions.currentSyncTask.FromFolder.Substring(0, 2).ToLower() == @"\\")//开头为\\的为windows共享文件夹
                        {
                            unc1 = new UNCAccessWithCredentials();


                            if (unc1.NetUseWithCredentials(GlobalFunctions.currentSyncTask.FromFolder,
                                    GlobalFunctions.currentSyncTask.FromUserName, "",
                                    GlobalFunctions.currentSyncTask.FromPs))
                            {
                            }
                            else
                            {
                                uncAccessRight = false;
                            }

                        }

                        if (GlobalFunctions.currentSyncTask.ToFolder.Substring(0, 2).ToLower() == @"\\")//开头为\\的为windows共享文件夹
                        {
                            unc2 = new UNCAccessWithCredentials();
                            // The target share is opened with the ToFtpUserName and ToFtpPs
                            // credentials.
                            if (unc2.NetUseWithCredentials(GlobalFunctions.currentSyncTask.ToFolder,
                                    GlobalFunctions.currentSyncTask.ToFtpUserName, "",
                                    GlobalFunctions.currentSyncTask.ToFtpPs))
                            {
                            }
                            else
                            {
                                uncAccessRight = false;
                            }
                        }

                        // The sync runs only if every share that was needed logged in. The
                        // connections are released after the sync, or when a login failed or the
                        // sync threw.
                        try
                        {
                            if (uncAccessRight)
                            {
                                SyncNowForLocalOrUnc(openLogFile);
                            }
                            else
                            {
                                MessageBox.Show("Password for directory is wrong: can't login.", "Failed to connect", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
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
                    else 
                    {
                        // Local folders on both sides need no login.
                        SyncNowForLocalOrUnc(openLogFile);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is shown as a message and not rethrown, so the code below still
                // runs.
                MessageBox.Show("Sync failed: " + ex.Message);
            }

            // The loading picture is hidden after a finished sync and after a caught failure.
            this.pictureBoxLoading.Visible = false;
        }

        private void chkShowChanged_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The flag is set before Close, so it is already true while the form's closing events
            // run.
            this.CloseFromExitButton = true;
            this.Close();
        }
        private void toolStripBtnOpen_Click(object sender, EventArgs e)
        {
            // Loading a project replaces the settings with an empty object that points at the
            // chosen file. ReadSettings then fills that object through the reference.
            OpenFileDialog openFileDialog2 = new OpenFileDialog();
            openFileDialog2.DefaultExt = "*.xml";
            openFileDialog2.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (openFileDialog2.ShowDialog() == DialogResult.OK)
            {
                comboBoxProject.Items.Clear();
                SettingXml.EasySyncSettings = new SyncSettings();
                SettingXml.EasySyncSettings.ProjectFileName = openFileDialog2.FileName;
                SettingXml.EasySyncSettings.ProjectComment = "Smart File and Db Sync Project Settings (www.selvotor.com";
                SettingXml.EasySyncSettings.ProjectName = "";
                SettingXml.EasySyncSettings.SyncTasks = new List<SyncTask>();
                try
                {
                    // If ReadSettings throws, the task list stays empty and EasySyncSettings keeps
                    // the empty object. The error is then shown.
                    SettingXml.ReadSettings(ref SettingXml.EasySyncSettings);
                    comboBoxProject.Items.Clear();
                    for (int i = 0; i < SettingXml.EasySyncSettings.SyncTasks.Count; i++)
                    {
                        comboBoxProject.Items.Add(SettingXml.EasySyncSettings.SyncTasks[i].TaskName);
                    }
                    if (SettingXml.EasySyncSettings.SyncTasks.Count > 0)
                    {
                        // The path boxes are also set here directly for the first task.
                        comboBoxProject.SelectedIndex = 0;
                        textBoxFrom.Text = SettingXml.EasySyncSettings.SyncTasks[0].FromFolder;
                        textBoxTo.Text = SettingXml.EasySyncSettings.SyncTasks[0].ToFolder;
                        this.toolStripBtnScan.Enabled = true;
                    }
                    else
                    {
                        this.toolStripBtnScan.Enabled = false;
                    }

                    toolStripBtnEdit.Enabled = true;
                    EditToolStripMenuItem.Enabled = true;

                    // The project path is saved under "latest" only after a successful read.
                    GlobalFunctions.WriteConfig("latest", SettingXml.EasySyncSettings.ProjectFileName);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
            }
            openFileDialog2.Dispose();
        }

        /// <summary>
        /// Lists the files and then the subfolders of the local folder from at the given level.
        /// Every row is marked found false. Each subfolder is then scanned through
        /// ScanFilesIntoTable. Folder rows keep the full path GetDirectories returns in both
        /// fileName and pureFileName.
        /// </summary>
        private void ScanFilesIntoTableFromFtp(string from, short level, string userName, string ps)
        {
            DirectoryInfo directory = new DirectoryInfo(from);
            FileInfo[] subFiles = directory.GetFiles("*.*", SearchOption.TopDirectoryOnly);
            string innerString = "";

            if (level > 0)
            {
                // The indent is four spaces per level, so level 2 gives eight spaces. The log
                // trims them again and uses padding instead.
                innerString = new string(' ', level * 4);
            }

            DataRow row2;
            foreach (FileInfo file in subFiles)
            {
                Application.DoEvents();
                row2 = GlobalFunctions.syncFileTable.NewRow();

                // totalFileCount is a running counter shared by every scan. It is incremented
                // before use, so the first row gets one more than its value at the start.
                GlobalFunctions.totalFileCount++;
                row2["No"] = GlobalFunctions.totalFileCount;
                row2["fileName"] = innerString + file.Name;
                row2["pureFileName"] = file.Name;
                row2["isDir"] = 'N';
                row2["dirLevel"] = level;
                row2["found"] = false;
                row2["sizeResult"] = ' ';
                row2["size"] = "";
                row2["timeModified"] = "";
                row2["timeResult"] = ' ';
                row2["synced"] = 'N';

                GlobalFunctions.syncFileTable.Rows.Add(row2);
            }
            DataRow tDirRow;
            string[] subDirectories = Directory.GetDirectories(from, "*", SearchOption.TopDirectoryOnly);
            foreach (string dir in subDirectories)
            {
                tDirRow = GlobalFunctions.syncFileTable.NewRow();

                GlobalFunctions.totalFileCount++;
                tDirRow["No"] = GlobalFunctions.totalFileCount;
                tDirRow["fileName"] = innerString + "[Dir]" + dir;
                tDirRow["pureFileName"] = dir;
                tDirRow["isDir"] = 'Y';
                tDirRow["dirLevel"] = level;
                tDirRow["found"] = false;
                tDirRow["sizeResult"] = ' ';
                tDirRow["size"] = "";
                tDirRow["timeModified"] = "";
                tDirRow["timeResult"] = ' ';
                tDirRow["synced"] = 'N';

                GlobalFunctions.syncFileTable.Rows.Add(tDirRow);

                Application.DoEvents();
                ScanFilesIntoTable(dir, (short)(level + 1));
            }
        }
        /// <summary>
        /// Compares the local folder from with the FTP listing at to and appends rows in this
        /// order: local files, files only on FTP, local subfolders each followed by their contents,
        /// then folders only on FTP. Matched subfolders recurse into this method with the child
        /// name and "/" added to to. Subfolders missing on FTP are scanned through
        /// ScanFilesIntoTable. keepAdd records which listing entries no local entry has claimed.
        /// </summary>
        private void ScanFilesIntoTableFromFtp(string from, string to, short level, int indexExcluded, string userName, string ps)
        {
            int i = 0;
            string innerString = "";

            if (level > 0)
            {
                innerString = new string(' ', level * 4);
            }

            DirectoryInfo directory = new DirectoryInfo(from);
            FileInfo[] subFiles = directory.GetFiles("*.*", SearchOption.TopDirectoryOnly);

            // There is one keepAdd flag per listing entry. Each stays true until a local file or
            // folder with the same name claims it.
            GlobalFunctions.FtpDirectoryList[] lst = GlobalFunctions.ReadFileDirFromFtp(to, userName, ps);
            bool[] keepAdd = new bool[lst.Length];


            for (i = 0; i < lst.Length; i++)
            {
                keepAdd[i] = true;
            }
            long localTicks;
            long remoteTicks;
            try
            {
                DataRow row;
                foreach (FileInfo file in subFiles)
                {
                    // Excluded extensions are compared whole and in lower case with the listed ones,
                    // as Extension returns them with the leading dot.
                    if (GlobalFunctions.currentSyncTask.excludedFileExtensions.Length > 0 && Array.IndexOf(GlobalFunctions.currentSyncTask.excludedFileExtensions.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries), file.Extension.ToLower()) >= 0)
                    {
                        continue;
                    }
                    // The row is built in full but added to the table only if the filter near the
                    // end of this loop keeps it.
                    row = GlobalFunctions.syncFileTable.NewRow();

                    Application.DoEvents();

                    row["fileName"] = innerString + file.Name;
                    row["pureFileName"] = file.Name;
                    row["isDir"] = 'N';
                    row["dirLevel"] = level;
                    row["found"] = false;
                    row["synced"] = 'N';
                    row["notExisted"] = 'N';
                    // direction starts as 'L'. Comparison sets 'R' when the remote file is newer
                    // and 'S' when the times are equal, and a size difference sets it back to 'L'.
                    row["direction"] = 'L';

                    // Names are compared with ==, so the match is exact and case-sensitive. The
                    // first matching entry wins because of the break.
                    for (i = 0; i < lst.Length; i++)
                    {
                        if (file.Name == lst[i].FileName)
                        {
                            row["found"] = true;
                            keepAdd[i] = false;

                            // Times are compared to the minute, as the listing gives them. An
                            // older Unix-style entry gives the day only (00:00), and is then
                            // compared by date. For example, 10:00 and 15:30 on one day give 'L'.
                            localTicks = (lst[i].LastTimeModified.TimeOfDay.Ticks == 0 ? file.LastWriteTime.Date : file.LastWriteTime).Ticks / TimeSpan.TicksPerMinute;
                            // Remote time is also cut to whole minutes. This makes equal times
                            // within the same minute give 'E'.
                            remoteTicks = lst[i].LastTimeModified.Ticks / TimeSpan.TicksPerMinute;

                            if (localTicks > remoteTicks)
                            {
                                row["timeResult"] = 'G';
                                row["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss} > {1:yyyy-MM-dd HH:mm:ss}", file.LastWriteTime, lst[i].LastTimeModified);
                                row["direction"] = 'L';
                            }
                            else if (localTicks < remoteTicks)
                            {
                                row["timeResult"] = 'L';
                                row["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss} < {1:yyyy-MM-dd HH:mm:ss}", file.LastWriteTime, lst[i].LastTimeModified);
                                row["direction"] = 'R';
                            }
                            else
                            {
                                row["direction"] = 'S';
                                row["timeResult"] = 'E';
                                row["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss} same", file.LastWriteTime);
                            }

                            // Size is compared after time and overrides direction. For example, a
                            // newer remote file ('L', 'R') of 90 bytes against a local file of 100
                            // bytes ends with direction 'L', while timeResult stays 'L'.
                            if (file.Length > lst[i].size)
                            {
                                row["sizeResult"] = 'G';
                                row["size"] = string.Format("{0} > {1}", file.Length, lst[i].size);
                                row["direction"] = 'L';
                                break;
                            }
                            if (file.Length < lst[i].size)
                            {
                                row["sizeResult"] = 'L';
                                row["size"] = string.Format("{0} < {1}", file.Length, lst[i].size);
                                row["direction"] = 'L';
                                break;
                            }
                            row["sizeResult"] = 'E';
                            row["size"] = string.Format("{0} same", file.Length);
                            break;
                        }
                    }
                    // An unmatched local file is new on the FTP side and gets 'G', so the sync
                    // copies it. Its time is shown as the date only.
                    if ((bool)row["found"] == false)
                    {
                        row["sizeResult"] = ' ';
                        row["size"] = "";
                        row["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss}", file.LastWriteTime.Date);
                        row["timeResult"] = 'G';
                    }
                    // A file with the same time but a different size is turned into 'G', because
                    // the sync step copies on 'G' even when overrideIsNewerThanSource is 0.
                    if ((char)row["timeResult"] == 'E' && (char)row["sizeResult"] != 'E')
                    {
                        row["timeResult"] = 'G';    // indicates the file size is different.
                    }
                    // With the box unchecked, every row is kept. With it checked, rows that are
                    // found with both time and size 'E' are dropped, so a file with the same
                    // minute and the same size is not listed. "No" is given only to kept rows, so
                    // the numbers have no gaps.
                    if (chkShowChanged.Checked == false)
                    {
                        GlobalFunctions.totalFileCount++;
                        row["No"] = GlobalFunctions.totalFileCount;
                        GlobalFunctions.syncFileTable.Rows.Add(row);
                    }
                    else if ((bool)row["found"] == false || (char)row["timeResult"] != 'E' || (char)row["sizeResult"] != 'E')
                    {
                        GlobalFunctions.totalFileCount++;
                        row["No"] = GlobalFunctions.totalFileCount;
                        GlobalFunctions.syncFileTable.Rows.Add(row);
                    }
                }
            }
            catch (Exception ex)
            {
                // throw; rethrows with the original stack trace.
                throw;
            }




            // Listing entries no local file claimed exist only on FTP. They are added with
            // notExisted 'Y', found true, and size and time prefixed by "des=". The same extension
            // list filters them, with Path.GetExtension giving the leading dot. The show-changed
            // box does not filter them.
            for (i = 0; i < lst.Length; i++)
            {
                if (lst[i].isDir != 'Y' && keepAdd[i])
                {
                    if (GlobalFunctions.currentSyncTask.excludedFileExtensions.Length > 0 && Array.IndexOf(GlobalFunctions.currentSyncTask.excludedFileExtensions.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries), Path.GetExtension(lst[i].FileName).ToLower()) >= 0)
                    {
                        continue;
                    }
                    DataRow row = GlobalFunctions.syncFileTable.NewRow();

                    Application.DoEvents();

                    row["fileName"] = innerString + lst[i].FileName;
                    row["pureFileName"] = lst[i].FileName;
                    row["isDir"] = 'N';
                    row["dirLevel"] = level;
                    row["found"] = true;
                    row["synced"] = 'N';
                    row["sizeResult"] = ' ';
                    row["size"] = string.Format("des={0}", lst[i].size);
                    row["timeModified"] = string.Format("des={0:yyyy-MM-dd HH:mm:ss}", lst[i].LastTimeModified);
                    row["timeResult"] = ' ';
                    row["notExisted"] = 'Y';
                    row["direction"] = 'L';
                    GlobalFunctions.totalFileCount++;
                    row["No"] = GlobalFunctions.totalFileCount;
                    GlobalFunctions.syncFileTable.Rows.Add(row);
                }
            }
            DataRow row2;
            string[] subDirectories = Directory.GetDirectories(from, "*", SearchOption.TopDirectoryOnly);
            int indexExcluded0 = 0;
            try
            {
                // Folder exclusions apply only at the top level. Deeper down indexExcluded0 stays
                // 0, so the test short-circuits.
                if (level == 0)
                {
                    indexExcluded0 = GlobalFunctions.currentSyncTask.ExcludedFoldersNumber;
                }
                bool goOnAddTable = false;
                foreach (string dir in subDirectories)
                {
                    goOnAddTable = false;
                    // This takes the name after the parent path, e.g. "C:\a\b" gives "b".
                    string dirName = Path.GetFileName(dir);  // to get the DirectoryName only. Don't include the full folder path.
                    if (level == 0 && indexExcluded0 > 0 && GlobalFunctions.currentSyncTask.ExcludedFolders.IndexOf(dirName) >= 0)
                    {
                        continue;
                    }
                    row2 = GlobalFunctions.syncFileTable.NewRow();

                    row2["fileName"] = innerString + "[Dir]" + dirName;
                    row2["pureFileName"] = dirName;
                    row2["isDir"] = 'Y';
                    row2["dirLevel"] = level;
                    row2["found"] = false;
                    row2["sizeResult"] = ' ';
                    row2["size"] = "";
                    row2["timeModified"] = "";
                    row2["timeResult"] = ' ';
                    row2["synced"] = 'N';
                    row2["notExisted"] = 'N';
                    row2["direction"] = 'L';
                    // A listing entry that is a folder with the same name makes this a matched
                    // folder. It is added, and its contents are compared by recursion. to must end
                    // with "/" so that the child name joins correctly, for example to + "b" + "/".
                    for (i = 0; i < lst.Length; i++)
                    {
                        if (lst[i].isDir == 'Y' && dirName == lst[i].FileName)
                        {
                            keepAdd[i] = false;

                            row2["found"] = true;
                            GlobalFunctions.totalFileCount++;
                            row2["No"] = GlobalFunctions.totalFileCount;
                            GlobalFunctions.syncFileTable.Rows.Add(row2);

                            // oldCount is taken after the folder row was added, so it includes
                            // that row. If the recursion added nothing, the row count still equals
                            // oldCount and the folder row sits at index oldCount - 1.
                            int oldCount = GlobalFunctions.syncFileTable.Rows.Count;
                            ScanFilesIntoTableFromFtp(
                                        dir,
                                        to + lst[i].FileName + "/",
                                        (short)(level + 1), indexExcluded, userName, ps);

                            if (!chkShowChanged.Checked)
                            {
                            }
                            else
                            {
                                if (GlobalFunctions.syncFileTable.Rows.Count == oldCount)
                                {
                                    // Delete only marks the row. AcceptChanges then removes it
                                    // from Rows and also commits any other pending row changes in
                                    // the table. The counter goes back down so the next row reuses
                                    // the number.
                                    GlobalFunctions.syncFileTable.Rows[oldCount - 1].Delete();
                                    GlobalFunctions.syncFileTable.AcceptChanges();
                                    GlobalFunctions.totalFileCount--;
                                    // This skips the block below. A matched folder has found true,
                                    // so that block would not add it either.
                                    goOnAddTable = true;
                                }
                            }
                            break;
                        }
                    }
                    if (!goOnAddTable)
                    {
                        // A local folder with no listing match does not exist on FTP. It is added
                        // with found false, and its contents are scanned by ScanFilesIntoTable
                        // without any FTP comparison.
                        if ((bool)row2["found"] == false)
                        {
                            GlobalFunctions.totalFileCount++;
                            row2["No"] = GlobalFunctions.totalFileCount;
                            GlobalFunctions.syncFileTable.Rows.Add(row2);

                            ScanFilesIntoTable(dir, (short)(level + 1));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            // Listing folders that no local folder claimed exist only on FTP. They are added with
            // notExisted 'Y' and their contents are not listed. The top-level exclusion is checked
            // again for them.
            for (i = 0; i < lst.Length; i++)
            {
                if (lst[i].isDir == 'Y' && keepAdd[i])
                {
                    if (level == 0 && indexExcluded0 > 0 && GlobalFunctions.currentSyncTask.ExcludedFolders.IndexOf(lst[i].FileName) >= 0)
                    {
                        continue;
                    }
                    row2 = GlobalFunctions.syncFileTable.NewRow();
                    Application.DoEvents();

                    row2["fileName"] = innerString + "[Dir]" + lst[i].FileName;
                    row2["pureFileName"] = lst[i].FileName;
                    row2["isDir"] = 'Y';
                    row2["dirLevel"] = level;
                    row2["found"] = true;
                    row2["sizeResult"] = ' ';
                    row2["size"] = "";
                    row2["timeModified"] = "";
                    row2["timeResult"] = ' ';
                    row2["synced"] = 'N';
                    row2["notExisted"] = 'Y';
                    row2["direction"] = 'L';

                    GlobalFunctions.totalFileCount++;
                    row2["No"] = GlobalFunctions.totalFileCount;
                    GlobalFunctions.syncFileTable.Rows.Add(row2);
                }
            }
        }
        /// <summary>
        /// Lists a local folder as entirely new. Each file gets 'G' for both time and size, its
        /// size in bytes and its time prefixed by "new=". Subfolders are reduced to their names,
        /// each gets a folder row, and each is then scanned through ScanFilesIntoTable at the next
        /// level.
        /// </summary>
        private void ScanFilesIntoTableFromFtp(string from, short level)
        {
            DirectoryInfo directory = new DirectoryInfo(from);
            FileInfo[] subFiles = directory.GetFiles("*.*", SearchOption.TopDirectoryOnly);
            string innerString = "";

            if (level > 0)
            {
                innerString = new string(' ', level * 4);
            }

            DataRow row2;
            foreach (FileInfo file in subFiles)
            {
                Application.DoEvents();
                row2 = GlobalFunctions.syncFileTable.NewRow();

                GlobalFunctions.totalFileCount++;
                row2["No"] = GlobalFunctions.totalFileCount;
                row2["fileName"] = innerString + file.Name;
                row2["pureFileName"] = file.Name;
                row2["isDir"] = 'N';
                row2["dirLevel"] = level;
                row2["found"] = false;
                row2["sizeResult"] = 'G';
                row2["size"] = file.Length.ToString();
                row2["timeModified"] = string.Format("new={0:yyyy-MM-dd HH:mm:ss}", file.LastWriteTime);
                row2["timeResult"] = 'G'; // because it is new added.
                row2["synced"] = 'N';
                row2["notExisted"] = 'N';
                row2["direction"] = 'L';

                GlobalFunctions.syncFileTable.Rows.Add(row2);
            }
            DataRow tDirRow;
            string[] subDirectories = Directory.GetDirectories(from, "*", SearchOption.TopDirectoryOnly);
            for (int i = 0; i < subDirectories.Length; i++)
            {
                // Only the last path segment is kept, so folder rows show short names. The
                // recursion below rebuilds the full path as from + "\\" + name.
                subDirectories[i] = Path.GetFileName(subDirectories[i]);   // to get the DirectoryName only. Don't include the full folder path.
            }

            foreach (string dir in subDirectories)
            {
                tDirRow = GlobalFunctions.syncFileTable.NewRow();

                GlobalFunctions.totalFileCount++;
                tDirRow["No"] = GlobalFunctions.totalFileCount;
                tDirRow["fileName"] = innerString + "[Dir]" + dir;
                tDirRow["pureFileName"] = dir;
                tDirRow["isDir"] = 'Y';
                tDirRow["dirLevel"] = level;
                tDirRow["found"] = false;
                tDirRow["sizeResult"] = ' ';
                tDirRow["size"] = "";
                tDirRow["timeModified"] = "";
                tDirRow["timeResult"] = ' ';
                tDirRow["synced"] = 'N';
                tDirRow["notExisted"] = 'N';
                tDirRow["direction"] = 'L';
                GlobalFunctions.syncFileTable.Rows.Add(tDirRow);

                Application.DoEvents();
                // The recursion goes through ScanFilesIntoTable, not this overload, with the
                // rebuilt full path and the next level.
                ScanFilesIntoTable(from + "\\" + dir, (short)(level + 1));
            }
        }
    }
}
