/*
 * Compares a source folder with a destination folder for the sync task picked in the window and
 * lists the result in dataGridView1, one row per file or folder, coloured by how the two sides
 * differ. ScanTask takes the task from SettingXml, decrypts its credentials and swaps the sides
 * for direction 2. It opens connections to network shares when a path starts with two backslashes,
 * then starts the recursive scan. The scan methods append rows to the shared
 * GlobalFunctions.syncFileTable and number them through GlobalFunctions.totalFileCount, writing
 * each folder row right before its contents with its depth in dirLevel. deleteFolderAndFiles
 * relies on that depth-first order to rebuild paths and remove a destination-only folder tree from
 * disk, while logHeader and logTableEnd give the HTML that surrounds a log of the table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Security.Principal;
using SmartFileNDbSync;

namespace EasyFileSync
{
    public partial class FrmEasyFileSync : Form
    {
        /// <summary>
        /// ScanTask overwrites this with the selected task's Direction; in the code here only the
        /// value 2 changes behaviour, by swapping the two sides before the scan.
        /// </summary>
        private int syncDirection = 1;          // 1 is LR, 2 is RL, 3 is LR and LR.
        

        string log_id = "0";  
      
        public FrmEasyFileSync()
        {
            InitializeComponent();
            // Colours are set before any scan, so the legend and the CellFormatting handler use
            // the same values from the start.
            SetResultColors();
            GlobalFunctions.CreateSyncFileTable();
            // With automatic columns off, the columns of the bound table are not added to the grid
            // by themselves. CellFormatting reads the flag columns (found, sizeResult, timeResult,
            // notExisted) from the data source, not from grid cells.
            dataGridView1.AutoGenerateColumns = false;
            gscheck.GsCheckLicense.mainForm = this;
        }

        // this is using for trial version only.
        public FrmEasyFileSync(int keep_trial)
        {
            InitializeComponent();
            SetResultColors();
            GlobalFunctions.CreateSyncFileTable();
            dataGridView1.AutoGenerateColumns = false;
            gscheck.GsCheckLicense.mainForm = this;
            // The registration dialog gets the trial value. Closing it with Cancel ends the
            // process with exit code 0 before the form is shown.
            RegisterActivate registerform = new RegisterActivate(keep_trial);
            if (registerform.ShowDialog() == DialogResult.Cancel)
            {
                Environment.Exit(0);
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        private void toolStripBtnScan_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Gives the legend controls the same back colours that dataGridView1_CellFormatting uses,
        /// so each legend entry matches the rows it describes.
        /// </summary>
        private void SetResultColors()
        {
            colorNewer = System.Drawing.ColorTranslator.FromHtml("#fced8d");
            colorOlder = System.Drawing.ColorTranslator.FromHtml("#d8fdf8");
            colorIsNew = System.Drawing.ColorTranslator.FromHtml("#fc8d92");
            colorNotExisted = System.Drawing.ColorTranslator.FromHtml("#d89ff9");



            fileIsDeleted.BackColor = colorNotExisted;
            fileIsNewCreated.BackColor = colorIsNew;
            fileIsNewer.BackColor = colorNewer;
            fileIsOlder.BackColor = colorOlder;
        }

        /// <summary>
        /// Colours a whole row through its default style, but only while the No cell is formatted,
        /// so the check runs once per row rather than once per cell. Flags are read from the bound
        /// DataView or DataTable at the grid's row index, so grid rows and source rows must be in
        /// the same order.
        /// </summary>
        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (dataGridView1.Columns[e.ColumnIndex].Name == "No")
            {

                // A DataView source gets a coarser scheme. Rows not found are new, and any size or
                // time result other than 'E' or ' ' counts as changed. Rows with both results 'E'
                // or ' ' keep their current colour.
                if (dataGridView1.DataSource.GetType().Name == "DataView")
                {
                    DataView v = (DataView)dataGridView1.DataSource;
                    
                    if (!(bool)v[e.RowIndex]["found"])
                    {
                        dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = colorIsNew;
                    }
                    else if (((char)v[e.RowIndex]["sizeResult"] != 'E' && (char)v[e.RowIndex]["sizeResult"] != ' ') ||
                        ((char)v[e.RowIndex]["timeResult"] != 'E' && (char)v[e.RowIndex]["timeResult"] != ' '))
                    {
                        dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = colorNewer;
                    }
                }
                else
                {
                    // With the table itself the checks go in order: not found, then present only
                    // at the destination, then newer or older by time. A found row with equal time
                    // keeps its current colour. For example, a destination-only file has found
                    // true and notExisted 'Y', so it gets colorNotExisted, while a source-only
                    // file has found false and gets colorIsNew.
                    DataTable v = (DataTable)dataGridView1.DataSource;
                   

                   
                    if (!(bool)v.Rows[e.RowIndex]["found"])
                    {
                        dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = colorIsNew;
                    }
                    else if ((char)v.Rows[e.RowIndex]["notExisted"] == 'Y')
                    {
                        dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = colorNotExisted;
                    }
                    else if ((char)v.Rows[e.RowIndex]["timeResult"] == 'G')
                    {
                        dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = colorNewer;
                    }
                    else if ((char)v.Rows[e.RowIndex]["timeResult"] == 'L')
                    {
                        dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = colorOlder;
                    }
                }
            }
            
        }

        /// <summary>
        /// Starts an HTML log: the document head, the From and To folders of
        /// GlobalFunctions.currentSyncTask, and the opening of a six-column table with its header
        /// row. Because it reads the current task, the folders appear as swapped by ScanTask when
        /// direction is 2.
        /// </summary>
        private string logHeader()
        {
            return "<!DOCTYPE HTML PUBLIC '-//W3C//DTD HTML 4.01 Transitional//EN'>\r\n"
                + "<html>\r\n  <head>\r\n    <base href='http://www.synctools.example/'>    \r\n    <title>Smart File and Db Sync</title> \r\n  </head>  \r\n"
                + "<body style='text-align: left;'>\r\n"
                + "<div style='font-size:16px; font-weight:bolder;' >  <a href='http://www.synctools.example/' > look more tools or more solution, please go to www.synctools.example </a> </div> <b> From:&nbsp</b> "
                + GlobalFunctions.currentSyncTask.FromFolder + "<br /><b> To:&nbsp</b> " + GlobalFunctions.currentSyncTask.ToFolder + " <br />\r\n"
             + "<table style='border: solid 1px gray;' >\r\n"
                + "<tr>\r\n<th style='width:70px;' >\r\nNo\r\n</th>\r\n<th style='width:200px;' >\r\nFile/Folder Name\r\n</th>\r\n"
                + "<th style='width:250px;' >\r\nLast Time Modified\r\n</th>\r\n"
                + "<th style='width:100px;' >\r\nSize\r\n</th>\r\n"
                + "<th style='width:80px;' >\r\nChanged\r\n</th>\r\n"
                + "<th >\r\nSynced\r\n</th>\r\n"
                + "</tr>\r\n";
        }

        /// <summary>
        /// Closes the table, body and html elements that logHeader leaves open; the rows of one log
        /// go between the two strings.
        /// </summary>
        private string logTableEnd()
        {
            return "\r\n\r\n</table>    \r\n"
                + "</body>\r\n</html>\r\n";
        }

        /// <summary>
        /// Runs a scan of the task chosen in comboBoxProject. Nothing happens when no project is
        /// selected, since SelectedIndex is then -1.
        /// </summary>
        private void toolStripBtnSync_Click(object sender, EventArgs e)
        {
            if (comboBoxProject.SelectedIndex >= 0)
            {
                ScanTask(comboBoxProject.SelectedIndex);
            }
        }

       
        /// <summary>
        /// Prepares the task at taskIndex and scans it into GlobalFunctions.syncFileTable, then
        /// binds that table to the grid. All later steps work on the task returned by
        /// SettingXml.CopyTask and held in GlobalFunctions.currentSyncTask.
        /// </summary>
        private void ScanTask(int taskIndex)
        {
           
            GlobalFunctions.syncTaskIndex = taskIndex;
            GlobalFunctions.currentSyncTask = SettingXml.CopyTask(SettingXml.EasySyncSettings.SyncTasks[GlobalFunctions.syncTaskIndex]);
            syncDirection = GlobalFunctions.currentSyncTask.Direction;

            // Credentials are decrypted only when both the user name and the password are
            // non-empty; if either is empty, both are left as read.
            if ((GlobalFunctions.currentSyncTask.ToFtpUserName.Length > 0) && (GlobalFunctions.currentSyncTask.ToFtpPs.Length > 0))
            {
                GlobalFunctions.currentSyncTask.ToFtpUserName = IxneLorWcfService.GSEncryption.Decrypt(GlobalFunctions.currentSyncTask.ToFtpUserName);
                GlobalFunctions.currentSyncTask.ToFtpPs = IxneLorWcfService.GSEncryption.Decrypt(GlobalFunctions.currentSyncTask.ToFtpPs);
            }
            if ((GlobalFunctions.currentSyncTask.FromUserName.Length > 0) && (GlobalFunctions.currentSyncTask.FromPs.Length > 0))
            {
                GlobalFunctions.currentSyncTask.FromUserName = IxneLorWcfService.GSEncryption.Decrypt(GlobalFunctions.currentSyncTask.FromUserName);
                GlobalFunctions.currentSyncTask.FromPs = IxneLorWcfService.GSEncryption.Decrypt(GlobalFunctions.currentSyncTask.FromPs);
            }

            // For direction 2, folders, user names and passwords trade places, so the rest of this
            // method and the scan always treat FromFolder as source and ToFolder as destination.
            if (syncDirection == 2)
            {
                string txt = GlobalFunctions.currentSyncTask.FromFolder;
                GlobalFunctions.currentSyncTask.FromFolder = GlobalFunctions.currentSyncTask.ToFolder;
                GlobalFunctions.currentSyncTask.ToFolder = txt;

                // pass, username
                txt = GlobalFunctions.currentSyncTask.ToFtpPs;
                GlobalFunctions.currentSyncTask.ToFtpPs = GlobalFunctions.currentSyncTask.FromPs;
                GlobalFunctions.currentSyncTask.FromPs = txt;

                txt = GlobalFunctions.currentSyncTask.ToFtpUserName;
                GlobalFunctions.currentSyncTask.ToFtpUserName = GlobalFunctions.currentSyncTask.FromUserName;
                GlobalFunctions.currentSyncTask.FromUserName = txt;


            }

            // Invalidate only queues a repaint; the Application.DoEvents calls inside the scan let
            // the picture show. The picture is hidden at the end even when the scan throws, since
            // the catch below handles the exception.
            pictureBoxLoading.Visible = true;
            pictureBoxLoading.Invalidate(); 
       
            try
            {
                GlobalFunctions.CreateSyncFileTable();
                // The grid is unbound while the scan fills GlobalFunctions.syncFileTable and
                // rebound only after the scan.
                dataGridView1.DataSource = null;

                statusLbl.Text = "";
                // The status text lists the task's delete and override options; both can show
                // together, since the second one appends.
                if (GlobalFunctions.currentSyncTask.deleteNotExistedInSource == 1)
                {
                    statusLbl.Text = "[Delete if it's not existed in source]";
                }
                if (GlobalFunctions.currentSyncTask.overrideIsNewerThanSource == 1)
                {
                    statusLbl.Text += "[Replace file even if it's newer than source one]";
                }

                // after init, then scan
                bool bothDirection = false;
                // bothDirection is true only for LeftRight_Both and is passed unchanged down the
                // recursive scan.
                if (GlobalFunctions.currentSyncTask.Direction == SyncDirection.LeftRight_Both)   
                {
                    bothDirection = true;
                }
                if (GlobalFunctions.currentSyncTask.ToFolder.ToLower().StartsWith("ftp://"))
                {

                    bool allow = true;
                    UNCAccessWithCredentials unc1 = null;
                    // Only the source can be a share here. Its connection uses FromUserName and
                    // FromPs with an empty domain.
                    if (GlobalFunctions.currentSyncTask.FromFolder.Substring(0, 2).ToLower() == @"\\")
                    {
                        unc1 = new UNCAccessWithCredentials();
                        if (!unc1.NetUseWithCredentials(GlobalFunctions.currentSyncTask.FromFolder, GlobalFunctions.currentSyncTask.FromUserName, "", GlobalFunctions.currentSyncTask.FromPs))
                        {
                            allow = false;
                        }
                    }

                    try
                    {
                        // A failed source login skips the FTP scan without a message, and the grid
                        // is then bound to the table as CreateSyncFileTable left it.
                        if (allow)
                        {
                            ScanFilesIntoTableFromFtp(GlobalFunctions.currentSyncTask.FromFolder, GlobalFunctions.currentSyncTask.ToFolder, 0, GlobalFunctions.syncTaskIndex, GlobalFunctions.currentSyncTask.ToFtpUserName, GlobalFunctions.currentSyncTask.ToFtpPs);
                        }
                    }
                    finally
                    {
                        if (unc1 != null)
                        {
                            unc1.Dispose();
                        }
                    }

                }
                else if (GlobalFunctions.currentSyncTask.ToFolder.Substring(0, 2).ToLower() == @"\\" || GlobalFunctions.currentSyncTask.FromFolder.Substring(0, 2).ToLower() == @"\\")
                {
                    bool allow = true;
                    UNCAccessWithCredentials unc1 = null;
                    UNCAccessWithCredentials unc2 = null;
                    // Each side that is a share gets its own connection. The source uses
                    // FromUserName/FromPs and the destination uses ToFtpUserName/ToFtpPs, which
                    // after a direction-2 swap hold the other pair.
                    if (GlobalFunctions.currentSyncTask.FromFolder.Substring(0, 2).ToLower() == @"\\")
                    {
                        unc1 = new UNCAccessWithCredentials();
                        if (!unc1.NetUseWithCredentials(GlobalFunctions.currentSyncTask.FromFolder, GlobalFunctions.currentSyncTask.FromUserName, "", GlobalFunctions.currentSyncTask.FromPs))
                        {
                            allow = false;
                        }
                    }
                    if (GlobalFunctions.currentSyncTask.ToFolder.Substring(0, 2).ToLower() == @"\\")
                    {
                        unc2 = new UNCAccessWithCredentials();


                        if (!unc2.NetUseWithCredentials(GlobalFunctions.currentSyncTask.ToFolder, GlobalFunctions.currentSyncTask.ToFtpUserName, "", GlobalFunctions.currentSyncTask.ToFtpPs))
                        {
                            allow = false;
                        }
                    }
                    // The connections are disposed only after the scan, since the scan reads
                    // through them, and also when a login failed or the scan threw.
                    try
                    {
                        // If either login failed, no scan runs and a single error message is
                        // shown.
                        if (allow)
                        {
                            ScanFilesIntoTable(GlobalFunctions.currentSyncTask.FromFolder, GlobalFunctions.currentSyncTask.ToFolder, 0, GlobalFunctions.syncTaskIndex, bothDirection);
                        }
                        else
                        {
                            MessageBox.Show("Password for directory 2 is wrong: can't login.", "Failed to connect", MessageBoxButtons.OK, MessageBoxIcon.Error);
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
                    ScanFilesIntoTable(GlobalFunctions.currentSyncTask.FromFolder, GlobalFunctions.currentSyncTask.ToFolder, 0, GlobalFunctions.syncTaskIndex, bothDirection);
                }



                // Sync Now is enabled only when the scan produced rows. If the scan throws, the
                // catch skips this step, leaving the grid unbound and Sync Now as it was.
                dataGridView1.DataSource = GlobalFunctions.syncFileTable;
                if (GlobalFunctions.syncFileTable.Rows.Count > 0)
                {
                    toolStripBtnSyncNow.Enabled = true;
                }
                else
                {
                    toolStripBtnSyncNow.Enabled = false;
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show("Scan files failed: " + exp.Message);
            }

            pictureBoxLoading.Visible = false;
        }


        /// <summary>
        /// Lists a source folder that has no counterpart at the destination. Every file that is not
        /// of an excluded extension is marked not found and newer, so the grid shows it as new, and
        /// subfolders recurse with level + 1.
        /// </summary>
        private void ScanFilesIntoTable(string from, short level)
        {
            DirectoryInfo di = new DirectoryInfo(from);
            FileInfo[] fi = di.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly);
            string prefix = "";
            if (level > 0)
            {
                // Indentation is four spaces per level, so level 2 gives eight. fileName shows the
                // tree, while pureFileName keeps the bare name for building paths.
                prefix = new string(' ', level * 4);
            }

            foreach (FileInfo f in fi)
            {
                // The extension is taken with its dot and lower-cased, then looked up among
                // entries split at commas and spaces. The entries themselves are not lower-cased,
                // so an entry matches only when written like '.log'.
                if ((GlobalFunctions.currentSyncTask.excludedFileExtensions.Length > 0) && (Array.IndexOf(GlobalFunctions.currentSyncTask.excludedFileExtensions.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries), f.Extension.ToLower()) >= 0))
                {
                    continue;
                }
                // DoEvents keeps the window responsive and lets the loading picture paint during a
                // long scan; other UI events can also run in the middle of it.
                Application.DoEvents();
                DataRow r;
                r = GlobalFunctions.syncFileTable.NewRow();
                // No comes from the shared counter GlobalFunctions.totalFileCount, so numbering
                // continues across recursive calls and across all the scanning methods.
                GlobalFunctions.totalFileCount++;
                r["No"] = GlobalFunctions.totalFileCount;
                r["fileName"] = prefix + f.Name;
                r["pureFileName"] = f.Name;
                r["isDir"] = 'N';
                r["dirLevel"] = level;
                r["found"] = false;
                r["sizeResult"] = 'G';
                r["size"] = f.Length.ToString();
                // The 'new=' prefix marks a source-only file in the Last Time Modified text.
                r["timeModified"] = string.Format("new={0:yyyy-MM-dd HH:mm:ss}", f.LastWriteTime);
                r["timeResult"] = 'G';
                r["synced"] = 'N';
                r["notExisted"] = 'N';
                r["direction"] = 'L';
                GlobalFunctions.syncFileTable.Rows.Add(r);
            }

            DataRow dr;
            string[] folders = System.IO.Directory.GetDirectories(from, "*", System.IO.SearchOption.TopDirectoryOnly);
            for (int i = 0; i < folders.Length; i++)
            {
                // Keeps the folder's own name, e.g. "C:\a\sub" with from "C:\a" or "C:\a\"
                // becomes "sub".
                folders[i] = Path.GetFileName(folders[i]);
            }
            // Each folder row is added right before the recursive call lists its contents. The
            // table is therefore in depth-first order, with a folder's files first and then each
            // subfolder's subtree.
            foreach (string f in folders)
            {
                dr = GlobalFunctions.syncFileTable.NewRow();
                GlobalFunctions.totalFileCount++;
                dr["No"] = GlobalFunctions.totalFileCount;
                dr["fileName"] = prefix + "[Dir]" + f;
                dr["pureFileName"] = f;
                dr["isDir"] = 'Y';
                dr["dirLevel"] = level;
                dr["found"] = false;
                dr["sizeResult"] = ' ';
                dr["size"] = "";
                dr["timeModified"] = "";
                dr["timeResult"] = ' ';
                dr["synced"] = 'N';
                dr["notExisted"] = 'N';
                dr["direction"] = 'L';
                GlobalFunctions.syncFileTable.Rows.Add(dr);
                Application.DoEvents();

                // The child path is the given path plus the bare name, e.g. 'C:\a' and 'sub' give
                // 'C:\a\sub'.
                ScanFilesIntoTable(from + "\\" + f, (short)(level + 1));
            }
        }

        /// <summary>
        /// Lists a destination folder that has no source counterpart, in the same depth-first order
        /// as the source-only listing. Each row gets found true, notExisted 'Y' and direction 'R',
        /// the marks deleteFolderAndFiles looks for when it gathers a folder's block. No extension
        /// is excluded here.
        /// </summary>
        private void ScanFilesFromDesFolderIntoTable(string to, short level)
        {
            
            DirectoryInfo di = new DirectoryInfo(to);
            FileInfo[] fi = di.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly);
            string prefix = "";
            if (level > 0)
            {
                prefix = new string(' ', level * 4);
            }

            foreach (FileInfo f in fi)
            {
                Application.DoEvents();
                DataRow r;
                r = GlobalFunctions.syncFileTable.NewRow();
                GlobalFunctions.totalFileCount++;
                r["No"] = GlobalFunctions.totalFileCount;
                r["fileName"] = prefix + f.Name;
                r["pureFileName"] = f.Name;
                r["isDir"] = 'N';
                r["dirLevel"] = level;
                r["found"] = true;
                r["sizeResult"] = 'L';
                r["size"] = f.Length.ToString();
                // The 'deleted=' prefix marks a file that exists only at the destination.
                r["timeModified"] = string.Format("deleted={0:yyyy-MM-dd HH:mm:ss}", f.LastWriteTime);
                r["timeResult"] = 'L';
                r["synced"] = 'N';
                r["notExisted"] = 'Y';
                r["direction"] = 'R';
                GlobalFunctions.syncFileTable.Rows.Add(r);
            }

            DataRow dr;
            string[] folders = System.IO.Directory.GetDirectories(to, "*", System.IO.SearchOption.TopDirectoryOnly); 
            foreach (string f in folders)
            {
                dr = GlobalFunctions.syncFileTable.NewRow();
                GlobalFunctions.totalFileCount++;
                dr["No"] = GlobalFunctions.totalFileCount;
                // The row keeps only the folder's own name, while the recursion below gets the
                // full path f.
                dr["fileName"] = prefix + "[Dir]" + Path.GetFileName(f);
                dr["pureFileName"] = Path.GetFileName(f);
                dr["isDir"] = 'Y';
                dr["dirLevel"] = level;
                dr["found"] = true;
                dr["sizeResult"] = ' ';
                dr["size"] = "";
                dr["timeModified"] = "";
                dr["timeResult"] = ' ';
                dr["synced"] = 'N';
                dr["notExisted"] = 'Y';
                dr["direction"] = 'R';
                GlobalFunctions.syncFileTable.Rows.Add(dr);
                Application.DoEvents();

                ScanFilesFromDesFolderIntoTable(f, (short)(level + 1));
            }
        }        

        /// <summary>
        /// Compares one source folder with its destination counterpart, appends rows for this
        /// level, then recurses into the subfolders. Files matched by name get time and size
        /// results and source-only files are marked new. Destination-only files and folders are
        /// listed only when deleteNotExistedInSource is 1. Source-only folders go through the
        /// two-argument ScanFilesIntoTable, and destination-only ones through
        /// ScanFilesFromDesFolderIntoTable.
        /// </summary>
        private void ScanFilesIntoTable(string from, string to, short level, int indexExcluded, bool bothDirection)
        {
            string prefix = "";
            if (level > 0)
            {
                prefix = new string(' ', level * 4);
            }

            DirectoryInfo di1 = new DirectoryInfo(from);
            FileInfo[] fi1 = di1.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly);
            DirectoryInfo di2 = new DirectoryInfo(to);
            FileInfo[] fi2 = di2.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly);
            // IsLastSyncFile[k] stays true while destination file k has no source file of the same
            // name; the entries still true after the loop are the destination-only files.
            bool[] IsLastSyncFile = new bool[fi2.Length];
            for (int k = 0; k < fi2.Length; k++)
            {
                IsLastSyncFile[k] = true;
            }

            long fromTime, toTime;
            string samefile;

            foreach (FileInfo f in fi1)
            {
                // An extension is excluded when it is one of the comma-separated entries of
                // excludedFileExtensions, compared in lower case.
                if ((GlobalFunctions.currentSyncTask.excludedFileExtensions.Length > 0) && (Array.IndexOf(GlobalFunctions.currentSyncTask.excludedFileExtensions.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries), f.Extension.ToLower()) >= 0))
                {
                    continue;
                }

                DataRow r;
                r = GlobalFunctions.syncFileTable.NewRow();

                Application.DoEvents();
                r["fileName"] = prefix + f.Name;
                r["pureFileName"] = f.Name;
                r["isDir"] = 'N';
                r["dirLevel"] = level;
                r["found"] = false;
                r["synced"] = 'N';
                r["notExisted"] = 'N';
                r["direction"] = 'L';

                // The lookup is a linear search over the destination files, case-insensitive
                // through ToLower, and the first match wins.
                samefile = f.Name.ToLower();

                for (int j = 0; j < fi2.Length; j++)
                {

                    if (samefile == fi2[j].Name.ToLower())
                    {
                        IsLastSyncFile[j] = false;
                        r["found"] = true;
                        // Times are compared in whole seconds, so 10:00:00.2 and 10:00:00.9 fall
                        // in the same second and give 'E' with direction 'S'.
                        fromTime = f.LastWriteTime.Ticks / TimeSpan.TicksPerSecond;
                        toTime = fi2[j].LastWriteTime.Ticks / TimeSpan.TicksPerSecond;

                        // Only the time decides the direction. A newer source gives 'G' and 'L'; a
                        // newer destination gives 'L' and 'R'. For example, source 12:00:05
                        // against destination 12:00:03 gives 'G' and 'L'.
                        if (fromTime > toTime)
                        {
                            r["timeResult"] = 'G';
                            r["direction"] = 'L';
                            r["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss} > {1:yyyy-MM-dd HH:mm:ss}", f.LastWriteTime, fi2[j].LastWriteTime);
                        }
                        else if (fromTime < toTime)
                        {
                            r["timeResult"] = 'L';
                            r["direction"] = 'R';
                            r["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss} < {1:yyyy-MM-dd HH:mm:ss}", f.LastWriteTime, fi2[j].LastWriteTime);
                        }
                        else
                        {
                            r["direction"] = 'S';
                            r["timeResult"] = 'E';
                            r["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss} same", f.LastWriteTime);
                        }

                        // Size is recorded apart from time and never changes the direction, so a
                        // file with the same second but a different size stays at 'S'.
                        if (f.Length > fi2[j].Length)
                        {
                            r["sizeResult"] = 'G';
                            r["size"] = string.Format("{0} > {1}", f.Length, fi2[j].Length);
                        }
                        else if (f.Length < fi2[j].Length)
                        {
                            r["sizeResult"] = 'L';
                            r["size"] = string.Format("{0} < {1}", f.Length, fi2[j].Length);
                        }
                        else
                        {
                            r["sizeResult"] = 'E';
                            r["size"] = string.Format("{0} same", f.Length);
                        }
                        break;
                    }
                }
                // A source-only file gets 'G' for both results and shows only its own size and
                // time.
                if (!(bool)r["found"])
                {
                    r["sizeResult"] = 'G';
                    r["size"] = f.Length.ToString();
                    r["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss}", f.LastWriteTime);
                    r["timeResult"] = 'G';
                }

                // With chkShowChanged checked, a matched file is added only when its time differs,
                // so a file that differs in size alone is left out. No is taken only for added
                // rows, so the numbers stay consecutive.
                if (!chkShowChanged.Checked)
                {
                    GlobalFunctions.totalFileCount++;
                    r["No"] = GlobalFunctions.totalFileCount;
                    GlobalFunctions.syncFileTable.Rows.Add(r);
                }
                else
                {
                    if (!(bool)r["found"] || ((char)r["timeResult"] != 'E'))
                    {
                        GlobalFunctions.totalFileCount++;
                        r["No"] = GlobalFunctions.totalFileCount;
                        GlobalFunctions.syncFileTable.Rows.Add(r);
                    }
                }
                
            }

            DataRow dr;
            int k1;
            // Unmatched destination files are listed only when the task deletes missing files, and
            // excluded extensions are skipped here too. These rows are added whether or not
            // chkShowChanged is checked.
            if (GlobalFunctions.currentSyncTask.deleteNotExistedInSource == 1)
            {
                for (k1 = 0; k1 < fi2.Length; k1++)
                {
                    if (IsLastSyncFile[k1])
                    {
                        if ((GlobalFunctions.currentSyncTask.excludedFileExtensions.Length > 0) && (Array.IndexOf(GlobalFunctions.currentSyncTask.excludedFileExtensions.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries), fi2[k1].Extension.ToLower()) >= 0))
                        {
                            continue;
                        }

                        dr = GlobalFunctions.syncFileTable.NewRow();
                        Application.DoEvents();
                        dr["fileName"] = prefix + fi2[k1].Name;
                        dr["pureFileName"] = fi2[k1].Name;
                        dr["isDir"] = 'N';
                        dr["dirLevel"] = level;
                        dr["found"] = true;
                        dr["synced"] = 'N';
                        dr["sizeResult"] = ' ';
                        dr["size"] = string.Format("des={0}", fi2[k1].Length);
                        dr["timeModified"] = string.Format("des={0:yyyy-MM-dd HH:mm:ss}", fi2[k1].LastWriteTime);
                        dr["timeResult"] = ' ';
                        dr["notExisted"] = 'Y';
                        dr["direction"] = 'R';
                        GlobalFunctions.totalFileCount++;
                        dr["No"] = GlobalFunctions.totalFileCount;
                        GlobalFunctions.syncFileTable.Rows.Add(dr);
                    }
                }
            }
            {
               // Folders come after all file rows of this level, which keeps the depth-first order
               // shared with the one-sided listings.
               string[] folders1 = System.IO.Directory.GetDirectories(from, "*", System.IO.SearchOption.TopDirectoryOnly);
               string[] folders2 = System.IO.Directory.GetDirectories(to, "*", System.IO.SearchOption.TopDirectoryOnly);
               // The flag array is reused for subfolders. Destination names are stored relative, in
               // their own case for the paths, and compared lower-cased, so matching is
               // case-insensitive.
               IsLastSyncFile = new bool[folders2.Length];
               for (int k = 0; k < folders2.Length; k++)
               {
                   folders2[k] = Path.GetFileName(folders2[k]);
                   IsLastSyncFile[k] = true;
               }
               // Excluded folders apply only at level 0 and only when ExcludedFoldersNumber is
               // above zero; deeper folders with the same name are still scanned.
               int excludedFoldersCounter = 0;
               if (level == 0)
               {
                   excludedFoldersCounter = GlobalFunctions.currentSyncTask.ExcludedFoldersNumber;
               }

                    bool found = false;
                    int rc;
                    foreach (string f in folders1)
                    {
                        found = false;
                        String f2 = Path.GetFileName(f);
                        samefile = f2.ToLower();

                        // Both sides check ExcludedFolders with the name in its original case.
                        if (level == 0 && excludedFoldersCounter > 0 && GlobalFunctions.currentSyncTask.ExcludedFolders.IndexOf(f2) > -1)
                        {
                            continue;
                        }

                        dr = GlobalFunctions.syncFileTable.NewRow();

                        dr["fileName"] = prefix + "[Dir]" + f2;
                        dr["pureFileName"] = f2;
                        dr["isDir"] = 'Y';
                        dr["dirLevel"] = level;
                        dr["found"] = false;
                        dr["sizeResult"] = ' ';
                        dr["size"] = "";
                        dr["timeModified"] = "";
                        dr["timeResult"] = ' ';
                        dr["synced"] = 'N';
                        dr["notExisted"] = 'N';
                        dr["direction"] = 'L';


                        for (int i = 0; i < folders2.Length; i++)
                        {
                            if (samefile == folders2[i].ToLower())
                            {
                                dr["found"] = true;
                                IsLastSyncFile[i] = false;

                                // A matched folder's row is added before its subtree so that it
                                // precedes its contents; rc holds the row count right after that
                                // add.
                                GlobalFunctions.totalFileCount++;
                                dr["No"] = GlobalFunctions.totalFileCount;
                                GlobalFunctions.syncFileTable.Rows.Add(dr);
                                rc = GlobalFunctions.syncFileTable.Rows.Count;

                                ScanFilesIntoTable(f, to + "\\" + folders2[i], (short)(level + 1), indexExcluded, bothDirection);
                                // When only changes are shown and the subtree added no rows, the
                                // folder row (index rc - 1, still the last row) is removed and the
                                // counter stepped back, so the next number continues without a
                                // gap.
                                if ((chkShowChanged.Checked) && (GlobalFunctions.syncFileTable.Rows.Count == rc))
                                {
                                    GlobalFunctions.syncFileTable.Rows[rc - 1].Delete();
                                    GlobalFunctions.syncFileTable.AcceptChanges();
                                    GlobalFunctions.totalFileCount--;
                                    // Setting found makes the check below stop at its first
                                    // operand, so the removed row is not read again.
                                    found = true;
                                }
 

                                break;
                            }
                        }
                        // A source-only folder gets its row and a full listing through the
                        // two-argument overload, with no folder exclusion or change filter below
                        // it.
                        if ((!found) && (!(bool)dr["found"]))
                        {
                            GlobalFunctions.totalFileCount++;
                            dr["No"] = GlobalFunctions.totalFileCount;
                            GlobalFunctions.syncFileTable.Rows.Add(dr);
                            ScanFilesIntoTable(f, (short)(level + 1));
                        }
                    }

                    // Destination-only folders are listed with their whole content only when the
                    // task deletes missing items; the level-0 exclusion list applies to them too.
                    if (GlobalFunctions.currentSyncTask.deleteNotExistedInSource == 1)
                    {
                        for (int i = 0; i < folders2.Length; i++)
                        {
                            if (IsLastSyncFile[i])
                            {
                                if (level == 0 && excludedFoldersCounter > 0 && GlobalFunctions.currentSyncTask.ExcludedFolders.IndexOf(folders2[i]) > -1)
                                {
                                    continue;
                                }
                                dr = GlobalFunctions.syncFileTable.NewRow();
                                Application.DoEvents();
                                dr["fileName"] = prefix + "[Dir]" + folders2[i];
                                dr["pureFileName"] = folders2[i];
                                dr["isDir"] = 'Y';
                                dr["dirLevel"] = level;
                                dr["found"] = true;
                                dr["sizeResult"] = ' ';
                                dr["size"] = "";
                                dr["timeModified"] = "";
                                dr["timeResult"] = ' ';
                                dr["synced"] = 'N';
                                dr["notExisted"] = 'Y';
                                dr["direction"] = 'R';
                                GlobalFunctions.totalFileCount++;
                                dr["No"] = GlobalFunctions.totalFileCount;
                                GlobalFunctions.syncFileTable.Rows.Add(dr);
                                // The path uses the destination folder name in the case stored on
                                // disk.
                                ScanFilesFromDesFolderIntoTable(to + "\\" + folders2[i], (short)(level + 1));
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Deletes from disk the destination-only folder at row i and everything listed under it,
        /// and marks those rows as deleted. desFolder must be the full path of row i and
        /// currentLevel its dirLevel, since the paths of later rows are built from them. Returns
        /// how many rows after i belonged to the block, so a caller walking the table can skip
        /// them.
        /// </summary>
        private int deleteFolderAndFiles(int i, short currentLevel, string desFolder)
        {
            int flag = 1;
            string folder = desFolder;
            short folderLevel = currentLevel;
            // The path of each row of the block, row i first.
            List<string> paths = new List<string>();
            paths.Add(desFolder);
            // The block is the run of rows right after i that have notExisted 'Y' and a deeper
            // dirLevel. The first row that is at the same or a shallower level, or is not marked
            // notExisted, ends it. This relies on the depth-first order built by the scan.
            while (i + flag < GlobalFunctions.syncFileTable.Rows.Count)
            {
                if (((char)GlobalFunctions.syncFileTable.Rows[i + flag]["notExisted"] == 'Y') && ((char)GlobalFunctions.syncFileTable.Rows[i + flag]["isDir"] == 'N') && (((short)GlobalFunctions.syncFileTable.Rows[i + flag]["dirLevel"]) >currentLevel))
                {
                    // A file row belongs to the folder entered most recently.
                    paths.Add(folder + '\\' + GlobalFunctions.syncFileTable.Rows[i + flag]["pureFileName"].ToString());
                    flag = flag + 1;
                }
                else if (((char)GlobalFunctions.syncFileTable.Rows[i + flag]["notExisted"] == 'Y') && ((char)GlobalFunctions.syncFileTable.Rows[i + flag]["isDir"] == 'Y') && (((short)GlobalFunctions.syncFileTable.Rows[i + flag]["dirLevel"]) > currentLevel))
                {
                    // A folder row follows the files of its parent or the contents of an earlier
                    // sibling, so the path first goes back up to the parent's level and then
                    // takes the folder's name.
                    for (; folderLevel >= (short)GlobalFunctions.syncFileTable.Rows[i + flag]["dirLevel"]; folderLevel--)
                    {
                        // Example with row i 'D:\x\old' at level 0: file 'a.txt' at level 1 gives
                        // D:\x\old\a.txt, and folder 'sub' at level 1 gives D:\x\old\sub with no
                        // step up, since folderLevel 0 < 1. A later folder 'sub2' at level 1 first
                        // cuts back to D:\x\old and then gives D:\x\old\sub2.
                        folder = folder.Substring(0, folder.LastIndexOf('\\'));
                    }
                    folder = folder + '\\' + GlobalFunctions.syncFileTable.Rows[i + flag]["pureFileName"].ToString();
                    folderLevel = (short)GlobalFunctions.syncFileTable.Rows[i + flag]["dirLevel"];
                    paths.Add(folder);
                    flag = flag + 1;
                }
                else
                {
                    break;
                }
            }

            // Rows are processed last to first, so files go before the folders that hold them.
            // Directory.Delete without recursion needs an empty folder.
            for (int j = flag - 1; j >= 0; j--)
            {
                if ((char)GlobalFunctions.syncFileTable.Rows[i + j]["isDir"] == 'N')
                {
                    System.IO.File.Delete(paths[j]);
                }
                else
                {

                    System.IO.Directory.Delete(paths[j]);
                }
                // Each row is marked as soon as its item is deleted. If a delete throws, the rows
                // after it in the block are already marked, the rest are not, and the exception
                // leaves the method.
                GlobalFunctions.syncFileTable.Rows[i + j]["Synced"] = "Deleted";
                GlobalFunctions.syncFileTable.Rows[i + j].AcceptChanges();
            }
            // Example: rows old, a.txt, sub, b.txt, sub2 end the loop with flag 5, so 4 is
            // returned.
            return flag - 1;
        }       
    }

}
