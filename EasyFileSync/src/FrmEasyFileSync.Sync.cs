/*
 * Carries out a sync plan already stored in GlobalFunctions.syncFileTable, either between local or
 * UNC folders or from a local folder up to an FTP server, and writes an HTML log line for each row
 * as it goes. The rows are walked in order. Directory rows carry a dirLevel that keeps a list of
 * folder names (currentPath), and the current source and destination folders are rebuilt from that
 * list. File rows are then copied, uploaded or deleted inside those folders. Each action writes a
 * status into the row's Synced column and commits it with AcceptChanges, and the log line for that
 * row is written straight after. Folders missing from the source are removed through a helper
 * whose return value is added to the row index so the loop skips the rows it handled, and the run
 * stops early when the shared background worker reports a pending cancellation.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Drawing;

namespace EasyFileSync
{
    public partial class FrmEasyFileSync : Form
    {
        /// <summary>
        /// Applies the plan to a local or UNC destination with File and Directory calls, joining
        /// paths with backslashes, and streams one HTML log row per table row into a timestamped
        /// file under the user's Personal folder. When openLogFile is true, the finished log is
        /// opened with its default handler and the form is brought back to the front.
        /// </summary>
        private void SyncNowForLocalOrUnc(bool openLogFile)
        {
            // The log folder is created on demand; CreateDirectory also creates any missing parent
            // folders, so a profile without an EasyFileSync folder still works.
            string outPath = GlobalFunctions.GetEnvironmentFolder(Environment.SpecialFolder.Personal.ToString()) + @"\EasyFileSync\log";
            if (!Directory.Exists(outPath))
            {
                Directory.CreateDirectory(outPath);
            }
            // The name joins the task index with a timestamp to the second, so task 3 gives log3-
            // followed by twelve digits and .html. Two runs of the same task within one second map
            // to the same name, and FileMode.Create then overwrites the earlier log.
            string ffn = GlobalFunctions.GetEnvironmentFolder(Environment.SpecialFolder.Personal.ToString()) + string.Format(@"\EasyFileSync\log\log{0}-{1:yyMMddHHmmss}.html", GlobalFunctions.syncTaskIndex, DateTime.Now);
            // The stream is opened before the try, so the finally block only closes a stream that
            // exists; if opening throws, the method leaves before any row is synced.
            FileStream outFile = new FileStream(ffn, FileMode.Create, FileAccess.Write);
            try
            {
                // The builder holds one table row at a time and is emptied after each write, so
                // its size does not grow with the table.
                StringBuilder sb = new StringBuilder();
                // logHeader output goes first, then one line per table row, then logTableEnd,
                // giving the log its start, body and end in file order.
                byte[] bytes = Encoding.UTF8.GetBytes(logHeader());
                outFile.Write(bytes, 0, bytes.Length);

                // These hold the absolute source and destination folders for the rows being
                // processed. File rows use whatever the most recent directory row left here, and
                // files before any directory row use the task roots.
                string fromFolder, toFolder;
                fromFolder = GlobalFunctions.currentSyncTask.FromFolder;
                toFolder = GlobalFunctions.currentSyncTask.ToFolder;
                string pureFileName = "";
                // currentPath[k] is the folder name chosen at depth k; a directory row at dirLevel
                // n builds its path below the task roots from entries 0 to n.
                List<string> currentPath = new List<string>();

                Int16 maxLevel = 0;
                // Cell template for the name column: @width becomes the indent in pixels and
                // @fileName the encoded name.
                string tdLine = @"<td> <span style='padding-left:@widthpx;'> @fileName </span> </td>";
                string myLine = "";
                // The path tracking relies on rows coming in tree order, each directory row
                // followed by its contents at a larger dirLevel, since only one folder name per
                // depth is kept.
                for (int i = 0; i < GlobalFunctions.syncFileTable.Rows.Count; i++)
                {
                    // Cancellation is checked once per row. Breaking here still writes the table
                    // end and closes the file, so a cancelled run leaves a log of the rows handled
                    // so far.
                    if (GlobalFunctions.syncBackgroundWorker.CancellationPending)
                    {
                        break;
                    }
                    // DoEvents processes pending window messages between rows so the form can keep
                    // repainting during a long run.
                    Application.DoEvents();
                    // A directory row whose dirLevel is greater than currentPath.Count matches
                    // neither branch below and leaves both folders unchanged.
                    if ((char)GlobalFunctions.syncFileTable.Rows[i]["isDir"] == 'Y')
                    {
                        // A directory row whose dirLevel equals the number of known segments is
                        // one level deeper than the last folder, so its name is appended and both
                        // paths are rebuilt from the roots. Example: roots C:\A and D:\B with
                        // currentPath [x], and row y at level 1, give C:\A\x\y and D:\B\x\y.
                        if (currentPath.Count == (Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"])
                        {
                            pureFileName = GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString();
                            currentPath.Add(GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString());
                            toFolder = GlobalFunctions.currentSyncTask.ToFolder;
                            fromFolder = GlobalFunctions.currentSyncTask.FromFolder;
                            for (int j = 0; j < currentPath.Count; j++)
                            {
                                toFolder = toFolder + "\\" + currentPath[j];
                                fromFolder = fromFolder + "\\" + currentPath[j];
                            }
                            // found being false means the folder is absent at the destination.
                            // CreateDirectory makes it, and AcceptChanges commits the Synced text
                            // so the row's state returns to unchanged.
                            if (!(bool)GlobalFunctions.syncFileTable.Rows[i]["found"])
                            {
                                Directory.CreateDirectory(toFolder);
                                GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Folder Created";
                                GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                            }
                            // Folders marked notExisted are only removed when the task's
                            // deleteNotExistedInSource is 1. The helper's return value is added to
                            // i, so the loop resumes that many rows further on.
                            if ((char)GlobalFunctions.syncFileTable.Rows[i]["notExisted"] == 'Y' && GlobalFunctions.currentSyncTask.deleteNotExistedInSource == 1)
                            {
                                //When Delete will remove also NotExisted
                                try
                                {
                                    Int16 currentLevel = (Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"];
                                    i = i + deleteFolderAndFiles(i, currentLevel, toFolder);
                                }
                                catch (Exception ex)
                                {
                                    // On an exception i has not been advanced yet, so the failure
                                    // is recorded on the folder row itself.
                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Not Deleted";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                            }
                        }
                        else if (currentPath.Count > (Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"])
                        {   //new folder
                            // A directory row at or above the deepest known level replaces the
                            // segment at its level when the name differs. Deeper segments stay in
                            // the list, but the path is rebuilt from entries 0 to dirLevel only.
                            // Example: currentPath [x, y] and row z at level 0 give [z, y] and a
                            // destination of root\z.
                            if (currentPath[(Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"]] != GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString())
                            {
                                currentPath[(Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"]] = GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString();
                                pureFileName = GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString();
                                toFolder = GlobalFunctions.currentSyncTask.ToFolder;
                                fromFolder = GlobalFunctions.currentSyncTask.FromFolder;
                                // The j <= dirLevel bound stops the rebuild at this row's own
                                // depth, ignoring deeper names left over from the previous branch.
                                for (int j = 0; j < currentPath.Count && j <= (Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"]; j++)
                                {
                                    toFolder = toFolder + "\\" + currentPath[j];
                                    fromFolder = fromFolder + "\\" + currentPath[j];
                                }
                                // Creation and deletion here follow the same rules as in the
                                // deeper-folder branch above.
                                if (!(bool)GlobalFunctions.syncFileTable.Rows[i]["found"])
                                {
                                    Directory.CreateDirectory(toFolder);
                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Folder Created";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                                if ((char)GlobalFunctions.syncFileTable.Rows[i]["notExisted"] == 'Y' && GlobalFunctions.currentSyncTask.deleteNotExistedInSource == 1)
                                {
                                    //When Delete will remove also NotExisted
                                    try
                                    {
                                        Int16 currentLevel = (Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"];
                                        i = i + deleteFolderAndFiles(i, currentLevel, toFolder);
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Not Deleted";
                                        GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                    }
                                }
                            }
                        }
                    }
                    else //if file
                    {
                        // A file missing from the source is deleted from the current destination
                        // folder only when the option is enabled; otherwise the row is marked as
                        // skipped. A failed delete records a status instead of stopping the run.
                        if ((char)GlobalFunctions.syncFileTable.Rows[i]["notExisted"] == 'Y')
                        {
                            if (GlobalFunctions.currentSyncTask.deleteNotExistedInSource == 1)
                            {
                                try
                                {
                                    File.Delete(toFolder + "\\" + GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString());
                                    Application.DoEvents();
                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Deleted";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                                catch (Exception ex)
                                {
                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Deleted failed";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                            }
                            else
                            {
                                GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Skip delete";
                                GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                            }
                        }
                        else if ((char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] != 'E')
                        {
                            // Rows whose timeResult is 'E' are never copied. With
                            // overrideIsNewerThanSource at 0, only 'G' rows are copied; with any
                            // other value, every code except 'E' and ' ' is copied, so 'L' rows
                            // also overwrite the destination.
                            if (GlobalFunctions.currentSyncTask.overrideIsNewerThanSource == 0)
                            {
                                if ((char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] == 'G')
                                {
                                    try
                                    {
                                        Application.DoEvents();
                                        // Copy is called with overwrite true, so an existing
                                        // destination file is replaced; on an exception its
                                        // message is kept in the Synced column for the log.
                                        File.Copy(fromFolder + "\\" + GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString(), toFolder + "\\" + GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString(), true);
                                        GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Succeeded";
                                        GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Synced failed: " + ex.Message;
                                        GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                    }
                                }
                            }
                            else
                            {
                                //newer or older will be override
                                if ((char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] != ' ')
                                {
                                    try
                                    {
                                        Application.DoEvents();
                                        // This copy runs for both 'G' and 'L' rows and keeps the
                                        // same status texts as the branch above.
                                        File.Copy(fromFolder + "\\" + GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString(), toFolder + "\\" + GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString(), true);
                                        GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Succeeded";
                                        GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Synced failed: " + ex.Message;
                                        GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                    }
                                }
                            }
                        }
                    }

                    //writing to log
                    if (!(bool)GlobalFunctions.syncFileTable.Rows[i]["found"])
                    {
                        // The row colour comes from the first test that matches: a row not found
                        // is shown as new whatever its other flags, then 'G' as newer, 'L' as
                        // older, then notExisted, and anything else gets no colour.
                        sb.Append("<tr style='background-color:" + ColorTranslator.ToHtml(colorIsNew) + ";'> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }
                    else if ((char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] == 'G')
                    {
                        sb.Append("<tr style='background-color:" + ColorTranslator.ToHtml(colorNewer) + ";'> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }
                    else if ((char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] == 'L')
                    {
                        sb.Append("<tr style='background-color:" + ColorTranslator.ToHtml(colorOlder) + ";'> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }
                    else if ((char)GlobalFunctions.syncFileTable.Rows[i]["notExisted"] == 'Y')
                    {
                        sb.Append("<tr style='background-color:" + ColorTranslator.ToHtml(colorNotExisted) + ";'> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }
                    else
                    {
                        sb.Append("<tr> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }

                    // The indent is 40 pixels per level, so a level 2 row gets padding-left:80px.
                    maxLevel = (Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"];
                    // @width is replaced before @fileName, so a file name that contains the text
                    // @width is left as it is.
                    myLine = tdLine.Replace("@width", (maxLevel * 40).ToString());
                    // Names are HTML-encoded so characters such as < or & cannot break the log
                    // markup; TrimStart drops leading spaces from the stored name.
                    myLine = myLine.Replace("@fileName", System.Net.WebUtility.HtmlEncode(GlobalFunctions.syncFileTable.Rows[i]["fileName"].ToString().TrimStart()));
                    sb.Append(myLine);
                    sb.Append("<td>" + System.Net.WebUtility.HtmlEncode(GlobalFunctions.syncFileTable.Rows[i]["timeModified"].ToString()) + "</td> <td>" + System.Net.WebUtility.HtmlEncode(GlobalFunctions.syncFileTable.Rows[i]["size"].ToString()) + "</td>");
                    // The action column shows new for rows absent at the destination, changed for
                    // rows whose timeResult is neither 'E' nor ' ', and blank cells otherwise. A
                    // row's Synced text, such as Deleted, therefore appears only when one of the
                    // first two tests matches.
                    if (!(bool)GlobalFunctions.syncFileTable.Rows[i]["found"])
                    {
                        sb.Append("<td> new </td> ");
                        sb.Append("<td>" + System.Net.WebUtility.HtmlEncode(GlobalFunctions.syncFileTable.Rows[i]["Synced"].ToString()) + "</td>");
                    }
                    else if ((char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] != 'E' && (char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] != ' ')
                    {
                        sb.Append("<td> changed</td> ");
                        sb.Append("<td>" + System.Net.WebUtility.HtmlEncode(GlobalFunctions.syncFileTable.Rows[i]["Synced"].ToString()) + "</td>");
                    }
                    else
                    {
                        sb.Append("<td> &nbsp;</td> ");
                        sb.Append("<td> &nbsp;</td>");
                    }
                    sb.Append(" </tr>\r\n");
                    // Each row is encoded and written at once and the builder is cleared, so the
                    // file on disk grows one row at a time.
                    bytes = Encoding.UTF8.GetBytes(sb.ToString());
                    sb.Remove(0, sb.Length);
                    outFile.Write(bytes, 0, bytes.Length);
                }
                // The table end is written after the loop whether it finished or was cancelled.
                bytes = Encoding.UTF8.GetBytes(logTableEnd());
                outFile.Write(bytes, 0, bytes.Length);
                outFile.Flush();
            }
            finally
            {
                // The finally block closes the file even when a row throws outside the per-row
                // catches, for example when a column value fails its cast.
                outFile.Close();
                outFile.Dispose();
            }
            // Process.Start on the .html path opens it with the shell's default handler. The
            // thread then sleeps one second before BringToFront and another before Activate, so
            // the form is raised only after the viewer has had that time to open.
            if (openLogFile)
            {
                Process.Start(ffn);
                Thread.Sleep(1000);
                this.BringToFront();
                Thread.Sleep(1000);
                Activate();
            }
        }

        /// <summary>
        /// Deletes from the FTP destination a folder missing from the source, together with the
        /// consecutive rows of its subtree, and returns how many rows after i it handled so the
        /// caller can skip them. Row i is the folder itself; r counts it plus each following
        /// notExisted row deeper than currentLevel.
        /// </summary>
        private Int32 DeleteFolderAndFilesOnFtp(Int32 i, Int16 currentLevel, string desFolder)
        {
            // r starts at 1 because row i, the folder, belongs to the block and is removed last.
            Int32 r = 1, j;

            string toFolder = desFolder;
            // The forward scan stops at the end of the table, at the first row not marked
            // notExisted, or at the first row at currentLevel or shallower, which lies outside the
            // subtree.
            while (i + r < GlobalFunctions.syncFileTable.Rows.Count)
            {
                if ((char)GlobalFunctions.syncFileTable.Rows[i + r]["notExisted"] != 'Y')
                {
                    break;
                }

                if ((char)GlobalFunctions.syncFileTable.Rows[i + r]["isDir"] == 'N' && (Int16)GlobalFunctions.syncFileTable.Rows[i + r]["dirLevel"] > currentLevel)
                {
                    r++;
                }
                else if ((char)GlobalFunctions.syncFileTable.Rows[i + r]["isDir"] == 'Y' && (Int16)GlobalFunctions.syncFileTable.Rows[i + r]["dirLevel"] > currentLevel)
                {
                    // Each subfolder passed on the way extends toFolder with '/', so after the
                    // scan it names the last folder reached.
                    toFolder = toFolder + "/" + GlobalFunctions.syncFileTable.Rows[i + r]["pureFileName"].ToString();
                    r++;
                }
                else
                {
                    break;
                }
            }

            //loop back to delete files and dir
            string err;
            err = "";
            // Rows are handled in reverse so files and subfolders go before the folders that hold
            // them, and each removed folder trims toFolder back to its parent. Example: folder X
            // at level 1, then Y at level 2, file f at level 3, then a level 1 row: r is 3 and
            // toFolder is des/Y. The deletes run f at des/Y/f, Y at des/Y, then X at des, and 2 is
            // returned.
            for (j = r - 1; j >= 0; j--)
            {
                if ((char)GlobalFunctions.syncFileTable.Rows[i + j]["isDir"] == 'N')
                {
                    err = FtpHandler.DeleteFileOnFtp(toFolder + "/" + GlobalFunctions.syncFileTable.Rows[i + j]["pureFileName"].ToString(), GlobalFunctions.currentSyncTask.ToFtpUserName, GlobalFunctions.currentSyncTask.ToFtpPs);
                }
                else
                {
                    err = FtpHandler.RemoveDirectoryOnFtp(toFolder, GlobalFunctions.currentSyncTask.ToFtpUserName, GlobalFunctions.currentSyncTask.ToFtpPs);
                    // Cutting at the last '/' moves toFolder up one level; after the block's own
                    // folder at j = 0, it names that folder's parent.
                    toFolder = toFolder.Substring(0, toFolder.LastIndexOf('/'));
                }

                // An empty string from the FtpHandler call means success. The first error is
                // recorded on its row and ends the loop, so rows earlier in the block get no
                // status from this method.
                if (err != "")
                {
                    //add error
                    GlobalFunctions.syncFileTable.Rows[i + j]["Synced"] = "Deleted failed: " + err;
                    GlobalFunctions.syncFileTable.Rows[i + j].AcceptChanges();
                    break;
                }
                else
                {
                    GlobalFunctions.syncFileTable.Rows[i + j]["Synced"] = "Deleted";
                    GlobalFunctions.syncFileTable.Rows[i + j].AcceptChanges();
                }
            }
            // r - 1 is returned even after a failed delete, so the caller skips the whole block
            // either way. With no matching rows after i, it returns 0.
            return (r - 1);
        }

        /// <summary>
        /// Follows the same walk as the local method, but the destination is an FTP server. Folders
        /// are created, files uploaded and files deleted through FtpHandler with the task's
        /// ToFtpUserName and ToFtpPs, and paths are joined with '/'.
        /// </summary>
        private void SyncNowFromLocalToFtp(bool openLogFile)
        {
            // The log folder and file name follow the same rules as in the local method, including
            // overwriting a log created within the same second.
            string outPath = GlobalFunctions.GetEnvironmentFolder(Environment.SpecialFolder.Personal.ToString()) + @"\EasyFileSync\log";
            if (!Directory.Exists(outPath))
            {
                Directory.CreateDirectory(outPath);
            }
            string ffn = GlobalFunctions.GetEnvironmentFolder(Environment.SpecialFolder.Personal.ToString()) + string.Format(@"\EasyFileSync\log\log{0}-{1:yyMMddHHmmss}.html", GlobalFunctions.syncTaskIndex, DateTime.Now);
            FileStream outFile = new FileStream(ffn, FileMode.Create, FileAccess.Write);
            try
            {
                StringBuilder sb = new StringBuilder();
                byte[] bytes = Encoding.UTF8.GetBytes(logHeader());
                outFile.Write(bytes, 0, bytes.Length);

                string fromFolder, toFolder;
                fromFolder = GlobalFunctions.currentSyncTask.FromFolder;
                toFolder = GlobalFunctions.currentSyncTask.ToFolder;
                string pureFileName = "";
                List<string> currentPath = new List<string>();

                Int16 maxLevel = 0;
                string tdLine = @"<td> <span style='padding-left:@widthpx;'> @fileName </span> </td>";
                string myLine = "";
                // err receives each FtpHandler result; an empty string is taken as success and any
                // other text is stored in the row's status.
                string err = "";
                for (int i = 0; i < GlobalFunctions.syncFileTable.Rows.Count; i++)
                {
                    if (GlobalFunctions.syncBackgroundWorker.CancellationPending)
                    {
                        break;
                    }
                    Application.DoEvents();
                    if ((char)GlobalFunctions.syncFileTable.Rows[i]["isDir"] == 'Y')
                    {
                        if (currentPath.Count == (Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"])
                        {
                            pureFileName = GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString();
                            currentPath.Add(GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString());
                            toFolder = GlobalFunctions.currentSyncTask.ToFolder;
                            fromFolder = GlobalFunctions.currentSyncTask.FromFolder;
                            for (int j = 0; j < currentPath.Count; j++)
                            {
                                // Both the source and destination paths are joined with '/' here,
                                // and the FTP helpers receive them in that form.
                                toFolder = toFolder + "/" + currentPath[j];
                                fromFolder = fromFolder + "/" + currentPath[j];
                            }
                            if (!(bool)GlobalFunctions.syncFileTable.Rows[i]["found"])
                            {
                                err = FtpHandler.CreateDirectoryOnFtp(toFolder, GlobalFunctions.currentSyncTask.ToFtpUserName, GlobalFunctions.currentSyncTask.ToFtpPs);
                                // Unlike a failed copy, a folder that cannot be created ends the
                                // whole run. The break comes before the log code, so this row's
                                // error is kept in the table but not written to the log file; the
                                // table end is still written.
                                if (err != "")
                                {
                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Folder Created failed: " + err;
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                    break;
                                }
                                else
                                {
                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Folder Created";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                            }
                            if ((char)GlobalFunctions.syncFileTable.Rows[i]["notExisted"] == 'Y' && GlobalFunctions.currentSyncTask.deleteNotExistedInSource == 1)
                            {
                                //When Delete will remove also NotExisted
                                try
                                {
                                    Int16 currentLevel = (Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"];
                                    // The helper's count moves i to the last row of the deleted
                                    // block, and that row is the one logged below; the loop's i++
                                    // then moves past the block.
                                    i = i + DeleteFolderAndFilesOnFtp(i, currentLevel, toFolder);
                                }
                                catch (Exception ex)
                                {
                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Not Deleted";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                            }
                        }
                        else if (currentPath.Count > (Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"])
                        {   //new folder
                            // As in the local method, a shallower folder row replaces the name at
                            // its level and rebuilds both paths from entries 0 to dirLevel.
                            if (currentPath[(Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"]] != GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString())
                            {
                                currentPath[(Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"]] = GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString();
                                pureFileName = GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString();
                                toFolder = GlobalFunctions.currentSyncTask.ToFolder;
                                fromFolder = GlobalFunctions.currentSyncTask.FromFolder;
                                for (int j = 0; j < currentPath.Count && j <= (Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"]; j++)
                                {
                                    toFolder = toFolder + "/" + currentPath[j];
                                    fromFolder = fromFolder + "/" + currentPath[j];
                                }
                                if (!(bool)GlobalFunctions.syncFileTable.Rows[i]["found"])
                                {
                                    err = FtpHandler.CreateDirectoryOnFtp(toFolder, GlobalFunctions.currentSyncTask.ToFtpUserName, GlobalFunctions.currentSyncTask.ToFtpPs);
                                    if (err != "")
                                    {
                                        GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Folder Created failed: " + err;
                                        GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                        // A creation failure in this branch also stops the whole
                                        // run before the row is logged.
                                        break;
                                    }
                                    else
                                    {
                                        GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Folder Created";
                                        GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                    }
                                }
                                if ((char)GlobalFunctions.syncFileTable.Rows[i]["notExisted"] == 'Y' && GlobalFunctions.currentSyncTask.deleteNotExistedInSource == 1)
                                {
                                    //When Delete will remove also NotExisted
                                    try
                                    {
                                        Int16 currentLevel = (Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"];
                                        i = i + DeleteFolderAndFilesOnFtp(i, currentLevel, toFolder);
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Not Deleted";
                                        GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                    }
                                }
                            }
                        }
                    }
                    else //if file
                    {
                        if ((char)GlobalFunctions.syncFileTable.Rows[i]["notExisted"] == 'Y')
                        {
                            if (GlobalFunctions.currentSyncTask.deleteNotExistedInSource == 1)
                            {
                                try
                                {
                                    // DeleteFileOnFtp reports failure by returning text, which is
                                    // stored after Deleted failed:, while an exception gives the
                                    // plain Deleted failed status.
                                    err = FtpHandler.DeleteFileOnFtp(toFolder + "/" + GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString(), GlobalFunctions.currentSyncTask.ToFtpUserName, GlobalFunctions.currentSyncTask.ToFtpPs);
                                    if (err == "")
                                    {
                                        GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Deleted";
                                    }
                                    else
                                    {
                                        GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Deleted failed:" + err;
                                    }
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                                catch (Exception ex)
                                {
                                    GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Deleted failed";
                                    GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                }
                            }
                            else
                            {
                                GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Skip delete";
                                GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                            }
                        }
                        else if ((char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] != 'E')
                        {
                            // Uploads are chosen by the same rules as local copies: only 'G' when
                            // overrideIsNewerThanSource is 0, and any code but 'E' and ' '
                            // otherwise.
                            if (GlobalFunctions.currentSyncTask.overrideIsNewerThanSource == 0)
                            {
                                if ((char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] == 'G')
                                {
                                    try
                                    {
                                        // UploadFile receives the source folder, destination
                                        // folder and bare file name separately; an empty return
                                        // means success, and other text is saved after Failed:.
                                        err = FtpHandler.UploadFile(fromFolder, toFolder, GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString(), GlobalFunctions.currentSyncTask.ToFtpUserName, GlobalFunctions.currentSyncTask.ToFtpPs);
                                        if (err == "")
                                        {
                                            GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Succeeded";
                                        }
                                        else
                                        {
                                            GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Failed: " + err;
                                        }
                                        GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Synced failed: " + ex.Message;
                                        GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                    }
                                }
                            }
                            else
                            {
                                //newer or older will be override
                                if ((char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] != ' ')
                                {
                                    try
                                    {
                                        // Same upload and status handling as above, reached for
                                        // both 'G' and 'L' rows.
                                        err = FtpHandler.UploadFile(fromFolder, toFolder, GlobalFunctions.syncFileTable.Rows[i]["pureFileName"].ToString(), GlobalFunctions.currentSyncTask.ToFtpUserName, GlobalFunctions.currentSyncTask.ToFtpPs);
                                        if (err == "")
                                        {
                                            GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Succeeded";
                                        }
                                        else
                                        {
                                            GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Failed: " + err;
                                        }
                                        GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalFunctions.syncFileTable.Rows[i]["Synced"] = "Synced failed: " + ex.Message;
                                        GlobalFunctions.syncFileTable.Rows[i].AcceptChanges();
                                    }
                                }
                            }
                        }
                    }

                    //writing to log
                    if (!(bool)GlobalFunctions.syncFileTable.Rows[i]["found"])
                    {
                        // Log rows are built as in the local method: the colour comes from the
                        // first matching test, the indent is 40 pixels per level, and the name,
                        // time and size are encoded.
                        sb.Append("<tr style='background-color:" + ColorTranslator.ToHtml(colorIsNew) + ";'> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }
                    else if ((char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] == 'G')
                    {
                        sb.Append("<tr style='background-color:" + ColorTranslator.ToHtml(colorNewer) + ";'> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }
                    else if ((char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] == 'L')
                    {
                        sb.Append("<tr style='background-color:" + ColorTranslator.ToHtml(colorOlder) + ";'> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }
                    else if ((char)GlobalFunctions.syncFileTable.Rows[i]["notExisted"] == 'Y')
                    {
                        sb.Append("<tr style='background-color:" + ColorTranslator.ToHtml(colorNotExisted) + ";'> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }
                    else
                    {
                        sb.Append("<tr> <td> " + GlobalFunctions.syncFileTable.Rows[i]["No"].ToString() + "</td>");
                    }

                    maxLevel = (Int16)GlobalFunctions.syncFileTable.Rows[i]["dirLevel"];
                    myLine = tdLine.Replace("@width", (maxLevel * 40).ToString());
                    myLine = myLine.Replace("@fileName", System.Net.WebUtility.HtmlEncode(GlobalFunctions.syncFileTable.Rows[i]["fileName"].ToString().TrimStart()));
                    sb.Append(myLine);
                    sb.Append("<td>" + System.Net.WebUtility.HtmlEncode(GlobalFunctions.syncFileTable.Rows[i]["timeModified"].ToString()) + "</td> <td>" + System.Net.WebUtility.HtmlEncode(GlobalFunctions.syncFileTable.Rows[i]["size"].ToString()) + "</td>");
                    if (!(bool)GlobalFunctions.syncFileTable.Rows[i]["found"])
                    {
                        sb.Append("<td> new </td> ");
                        sb.Append("<td>" + System.Net.WebUtility.HtmlEncode(GlobalFunctions.syncFileTable.Rows[i]["Synced"].ToString()) + "</td>");
                    }
                    else if ((char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] != 'E' && (char)GlobalFunctions.syncFileTable.Rows[i]["timeResult"] != ' ')
                    {
                        sb.Append("<td> changed</td> ");
                        sb.Append("<td>" + System.Net.WebUtility.HtmlEncode(GlobalFunctions.syncFileTable.Rows[i]["Synced"].ToString()) + "</td>");
                    }
                    else
                    {
                        sb.Append("<td> &nbsp;</td> ");
                        sb.Append("<td> &nbsp;</td>");
                    }
                    sb.Append(" </tr>\r\n");
                    // Rows are written one by one, so a run stopped by cancellation or by a folder
                    // creation failure still leaves every earlier row in the log.
                    bytes = Encoding.UTF8.GetBytes(sb.ToString());
                    sb.Remove(0, sb.Length);
                    outFile.Write(bytes, 0, bytes.Length);
                }
                // The table end follows any break, so an aborted run still ends with logTableEnd's
                // output.
                bytes = Encoding.UTF8.GetBytes(logTableEnd());
                outFile.Write(bytes, 0, bytes.Length);
                outFile.Flush();
            }
            finally
            {
                // Closing in finally releases the log file even when an FTP call outside the
                // per-row catches throws, such as CreateDirectoryOnFtp.
                outFile.Close();
                outFile.Dispose();
            }
            // Unlike the local method, this only opens the log and does not pause or bring the
            // form forward.
            if (openLogFile)
            {
                Process.Start(ffn);
            }
        }
    }
}
