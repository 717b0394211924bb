/*
 * Edits a sync project, a SyncSettings object whose SyncTasks list is shown by name in cbBoxTasks.
 * The same index addresses both lists, and taskIndex holds the index of the task shown in the
 * controls. The project is started in one of three ways: NewSyncProject from a save dialog,
 * OpenProject_Click from a file read by SettingXml.ReadSettings, or EditCurrentProject from
 * SettingXml's static settings. TaskSettings_Shown picks between the first and the last by
 * openType. Every handler that touches aSyncSettings needs one of these to have run first. Saving
 * or deleting a task writes the whole project through SettingXml.SaveSettings, and
 * ApplyAsCurrent_Click hands the edited project back to SettingXml.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IxneLorWcfService;
using SmartFileNDbSync;

namespace EasyFileSync
{
    public partial class TaskSettings : Form
    {
        /// <summary>
        /// Read once by TaskSettings_Shown, so it must be set before the form is shown: 1 starts a
        /// new project, 2 edits SettingXml's current project, and any other value opens the form
        /// with no project loaded.
        /// </summary>
        public int openType;
        /// <summary>
        /// Last path picked for Directory 1, used as the starting folder of the Directory 2 and
        /// excluded-folder dialogs.
        /// </summary>
        string previousFolder = "";
        /// <summary>
        /// The project being edited; its SyncTasks order must stay the same as cbBoxTasks.Items,
        /// because a single index addresses both.
        /// </summary>
        SyncSettings aSyncSettings;
        /// <summary>
        /// Highest task number handed out so far. NewTask_Click raises it before a task is
        /// appended, and a newly appended task takes it as its TaskNo.
        /// </summary>
        int maxTaskNo;
        /// <summary>
        /// Chooses between the two branches of SaveTask_Click: true appends a new task, false
        /// overwrites the task at taskIndex.
        /// </summary>
        private bool isNewTask;
        /// <summary>
        /// Unsaved-change flag checked by Exit_Click and TaskSettings_FormClosing before the form
        /// closes.
        /// </summary>
        private bool notSaved;
        /// <summary>
        /// Position of the shown task in both aSyncSettings.SyncTasks and cbBoxTasks.Items; set by
        /// selection and by appending.
        /// </summary>
        private int taskIndex;

        public TaskSettings()
        {
            InitializeComponent();
        }

        private void ReadExistingSetting()
        {
            maxTaskNo = 0;
        }

        private void NewProject_Click(object sender, EventArgs e)
        {
            NewSyncProject();
        }
        /// <summary>
        /// Nothing is written here; the file chosen in the save dialog is only recorded as
        /// ProjectFileName. Cancelling leaves the form and the current project unchanged.
        /// </summary>
        private void NewSyncProject()
        {
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                txtProjectName.Text = "";
                cbBoxTasks.Items.Clear();

                ResetTask();

                lblFileName.Text = saveFileDialog1.FileName;
                aSyncSettings = new SyncSettings();
                aSyncSettings.ProjectComment = "Easy File Sync Project Settings (www.filesync.example)";
                aSyncSettings.ProjectFileName = saveFileDialog1.FileName;
                aSyncSettings.ProjectName = "";
                aSyncSettings.SyncTasks = new List<SyncTask>();

                // With isNewTask set, the first Save appends to the empty task list rather than
                // indexing into it.
                notSaved = false;
                isNewTask = true;
            }
        }

        /// <summary>
        /// Restores blank-task defaults in the controls only. isNewTask, taskIndex and the
        /// cbBoxTasks selection are left alone, and chkDisableSync and chkDisabledAutoSync keep
        /// their current state.
        /// </summary>
        private void ResetTask()
        {
            txtToFolder.Text = "";
            txtFromFolder.Text = "";
            txtExcludedFolders.Text = "";
            txtExcludeFileExt.Text = "";
            chkDelOneNotExisted.Checked = false;
            chkOverride.Checked = false;
            txtFtpPs.Text = "defpss";
            txtFtpUserName.Text = "";
            txtFromPs.Text = "defpss";
            txtFromUserName.Text = "";
            txtModifiedDateSince.Text = "0";
            txtTaskName.Text = "";
            radioEveryDay.Checked = true;
            txtHours.Text = "21";
            FromOneToTwo.Checked = true;
        }

        /// <summary>
        /// Replaces an existing file at the path only after the user answers Yes, and writes the
        /// project with its name there.
        /// </summary>
        private void SaveProject_Click(object sender, EventArgs e)
        {
            // A name that is empty or only whitespace blocks the write altogether.
            if (txtProjectName.Text.Trim().Length > 0)
            {
                if (System.IO.File.Exists(lblFileName.Text))
                {
                    if (MessageBox.Show("File existed, are you sure you want to replace it <Yes/No>?", "Confirm", MessageBoxButtons.YesNo) != DialogResult.Yes)
                        return;
                }

                // The name is copied from the text box only here and in SaveTask_Click, so typing
                // a name alone does not change aSyncSettings.
                aSyncSettings.ProjectName = txtProjectName.Text;
                SettingXml.SaveSettings(aSyncSettings);

            }
            else
            {
                MessageBox.Show("Please enter project name");
            }
        }

        /// <summary>
        /// Reserves the next number for the task being started: if maxTaskNo is 3 it becomes 4, the
        /// hidden lblTaskNo shows 4, and the next Save appends a task with TaskNo 4. The number is
        /// used up even if that task is never saved.
        /// </summary>
        private void NewTask_Click(object sender, EventArgs e)
        {
            ResetTask();
            isNewTask = true;
            maxTaskNo += 1;
            lblTaskNo.Text = maxTaskNo.ToString();
            notSaved = false;
        }

        /// <summary>
        /// Checks the inputs, copies every control into a SyncTask (new or existing), then writes
        /// the whole project. The project-name check only shows a message and does not stop the
        /// save.
        /// </summary>
        private void SaveTask_Click(object sender, EventArgs e)
        {
            if (txtProjectName.Text.Trim().Length > 0)
            {
                aSyncSettings.ProjectName = txtProjectName.Text;

            }
            else
            {
                MessageBox.Show("Please enter project name");
            }
            // A missing task name or directory returns before anything is changed or written.
            if (txtTaskName.Text.Trim().Length == 0)
            {
                MessageBox.Show("Task Name is required.");
                txtFromFolder.Focus();
                return;
            }

            if (txtFromFolder.Text.Trim().Length == 0 || txtToFolder.Text.Trim().Length == 0)
            {
                MessageBox.Show("Directories are required.");
                txtFromFolder.Focus();
                return;
            }

            // The two check boxes are stored as 0/1 integers, while the disable flags further down
            // are stored as "Y"/"N" strings. cbBoxTasks_SelectedIndexChanged reads them back with
            // the same encodings.
            int deleteNotExisted = 0;
            int overrideIsNewer = 0;
            if (chkOverride.Checked)
                overrideIsNewer = 1;
            if (chkDelOneNotExisted.Checked)
                deleteNotExisted = 1;

            // Text that is not an integer, such as "" or "x", becomes 3, and the box is rewritten
            // so the screen matches the stored value. Text such as "-5" parses and is kept as is.
            int hours = 0;
            if (!int.TryParse(txtHours.Text, out hours))
            {
                hours = 3;
                txtHours.Text = "3";
            }

            // A new task, or the first task of a project that has none, is appended with TaskNo =
            // maxTaskNo; otherwise the task at taskIndex is overwritten in place.
            if (isNewTask || aSyncSettings.SyncTasks.Count == 0)
            {
                SyncTask aSyncTask = new SyncTask();

                aSyncTask.TaskNo = maxTaskNo;
                aSyncTask.TaskName = txtTaskName.Text;
                aSyncTask.FromFolder = txtFromFolder.Text;
                aSyncTask.ToFolder = txtToFolder.Text;

                aSyncTask.deleteNotExistedInSource = deleteNotExisted;
                aSyncTask.overrideIsNewerThanSource = overrideIsNewer;

                aSyncTask.hours = hours;
                // intervalType 0 means the daily radio button and 1 the hourly one; the load path
                // maps them back the same way.
                if (radioEveryDay.Checked)
                    aSyncTask.intervalType = 0;
                else
                    aSyncTask.intervalType = 1;

                // The modified-since value falls back to 0 when it is not an integer, and the box
                // is reset to match.
                int period = 0;
                if (!int.TryParse(txtModifiedDateSince.Text, out period))
                {
                    period = 0;
                    txtModifiedDateSince.Text = "0";
                }
                // Counts the comma-separated entries of the trimmed text. "bin,build" gives 2 and
                // "" gives 0, while "bin," gives 2 because Split keeps the empty trailing entry.
                int excludedCount = 0;
                if (txtExcludedFolders.Text.Trim().Length > 0)
                {
                    string[] lines = txtExcludedFolders.Text.Trim().Split(',');
                    excludedCount = lines.Length;
                }
                aSyncTask.ExcludedFoldersNumber = excludedCount;
                
                if(chkDisableSync.Checked)
                    aSyncTask.disabled = "Y";
                else
                    aSyncTask.disabled = "N";

                if (chkDisabledAutoSync.Checked)
                    aSyncTask.disabledAutoSync = "Y";
                else
                    aSyncTask.disabledAutoSync = "N";


                aSyncTask.SinceLastDay = period;
                aSyncTask.ExcludedFolders = txtExcludedFolders.Text.Trim();
                // Each credential is passed through GSEncryption.Encrypt only when it is
                // non-empty. An empty one is stored as "", which the load path tests by Length to
                // skip Decrypt.
                if (txtFtpUserName.Text.Length > 0)
                    aSyncTask.ToFtpUserName = GSEncryption.Encrypt(txtFtpUserName.Text);
                else
                    aSyncTask.ToFtpUserName = "";
                if (txtFtpPs.Text.Length > 0)
                    aSyncTask.ToFtpPs = GSEncryption.Encrypt(txtFtpPs.Text);
                else
                    aSyncTask.ToFtpPs = "";
                if (txtFromUserName.Text.Length > 0)
                    aSyncTask.FromUserName = GSEncryption.Encrypt(txtFromUserName.Text);
                else
                    aSyncTask.FromUserName = "";
                if (txtFromPs.Text.Length > 0)
                    aSyncTask.FromPs = GSEncryption.Encrypt(txtFromPs.Text);
                else
                    aSyncTask.FromPs = "";

                aSyncTask.excludedFileExtensions = txtExcludeFileExt.Text;
                // These three settings have no controls and are always set to the same fixed
                // values.
                aSyncTask.SyncSubFolder = 1;
                aSyncTask.BackupBeforeSync = 0;
                aSyncTask.DeleteAfterSync = 0;

                // Direction is 1 or 2 for the two visible radio buttons; since BothDirection is
                // hidden, the last case is reached only when neither visible button is checked.
                if (FromOneToTwo.Checked)
                    aSyncTask.Direction = 1;
                else if (From2To1.Checked)
                    aSyncTask.Direction = 2;
                else
                    aSyncTask.Direction = SyncDirection.LeftRight_Both;

                // Adding to both lists together keeps their indexes aligned. Pointing taskIndex at
                // the new entry and clearing isNewTask makes the next Save overwrite it rather
                // than append a copy.
                aSyncSettings.SyncTasks.Add(aSyncTask);
                cbBoxTasks.Items.Add(aSyncTask.TaskName);
                isNewTask = false;
                taskIndex = aSyncSettings.SyncTasks.Count - 1;
            }
            else
            {
                // Edits the task selected last or appended last; its TaskNo is not touched.
                SyncTask aSyncTask = aSyncSettings.SyncTasks[taskIndex];

                aSyncTask.TaskName = txtTaskName.Text;
                aSyncTask.FromFolder = txtFromFolder.Text;
                aSyncTask.ToFolder = txtToFolder.Text;

                aSyncTask.deleteNotExistedInSource = deleteNotExisted;
                aSyncTask.overrideIsNewerThanSource = overrideIsNewer;

                aSyncTask.hours = hours;
                if (radioEveryDay.Checked)
                    aSyncTask.intervalType = 0;
                else
                    aSyncTask.intervalType = 1;

                int period = 0;
                if (!int.TryParse(txtModifiedDateSince.Text, out period))
                {
                    period = 0;
                    txtModifiedDateSince.Text = "0";
                }
                int excludedCount = 0;
                if (txtExcludedFolders.Text.Trim().Length > 0)
                {
                    string[] lines = txtExcludedFolders.Text.Trim().Split(',');
                    excludedCount = lines.Length;
                }
                aSyncTask.ExcludedFoldersNumber = excludedCount;

                aSyncTask.SinceLastDay = period;
                aSyncTask.ExcludedFolders = txtExcludedFolders.Text.Trim();
                if (txtFtpUserName.Text.Length > 0)
                    aSyncTask.ToFtpUserName = GSEncryption.Encrypt(txtFtpUserName.Text);
                else
                    aSyncTask.ToFtpUserName = "";

                if(chkDisabledAutoSync.Checked)
                    aSyncTask.disabledAutoSync = "Y";
                else
                    aSyncTask.disabledAutoSync = "N";

                if (chkDisableSync.Checked)
                    aSyncTask.disabled = "Y";
                else
                    aSyncTask.disabled = "N";

                if (txtFtpPs.Text.Length > 0)
                    aSyncTask.ToFtpPs = GSEncryption.Encrypt(txtFtpPs.Text);
                else
                    aSyncTask.ToFtpPs = "";

                if (txtFromUserName.Text.Length > 0)
                    aSyncTask.FromUserName = GSEncryption.Encrypt(txtFromUserName.Text);
                else
                    aSyncTask.FromUserName = "";

                if (txtFromPs.Text.Length > 0)
                    aSyncTask.FromPs = GSEncryption.Encrypt(txtFromPs.Text);
                else
                    aSyncTask.FromPs = "";

                aSyncTask.excludedFileExtensions = txtExcludeFileExt.Text;
                aSyncTask.SyncSubFolder = 1;
                aSyncTask.BackupBeforeSync = 0;
                aSyncTask.DeleteAfterSync = 0;

                if (FromOneToTwo.Checked)
                    aSyncTask.Direction = 1;
                else if (From2To1.Checked)
                    aSyncTask.Direction = 2;
                else
                    aSyncTask.Direction = SyncDirection.LeftRight_Both;

                aSyncSettings.SyncTasks[taskIndex] = aSyncTask;
                // Replacing the combo item keeps the displayed name in step with a renamed task
                // without changing the selection.
                cbBoxTasks.Items[taskIndex] = aSyncTask.TaskName;
            }

            // Every task save rewrites the whole project, not just the changed task.
            SettingXml.SaveSettings(aSyncSettings);

            notSaved = false;
        }

        private void SelectFrom_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txtFromFolder.Text = folderBrowserDialog1.SelectedPath;
                // Remembered so the following folder dialogs start here.
                previousFolder = folderBrowserDialog1.SelectedPath;
                notSaved = true;
            }
        }

        private void SelectTo_Click(object sender, EventArgs e)
        {
            // Starting at the Directory 1 path makes it easier to reach a nearby Directory 2.
            folderBrowserDialog1.SelectedPath = previousFolder;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txtToFolder.Text = folderBrowserDialog1.SelectedPath;
                notSaved = true;
            }
        }

        private void Exit_Click(object sender, EventArgs e)
        {
            if (notSaved)
            {
                if (MessageBox.Show("The change is not saved. Do you want to close this without saving?", "confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Clearing the flag before Close keeps TaskSettings_FormClosing from asking
                    // the same question a second time.
                    notSaved = false;
                    Close();
                }
            }
            else
            {
                Close();
            }
        }

        private void ExcludedFolder_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.SelectedPath = previousFolder;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                // Only the last path segment is kept, so C:\src\app\bin is stored as "bin", and it is
                // appended unless it is already one of the listed names. For a drive root such as C:\
                // the name is empty and nothing is appended.
                int lastSlash = folderBrowserDialog1.SelectedPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                string theFolder = folderBrowserDialog1.SelectedPath.Substring(lastSlash + 1);
                // The comparison is exact and against untrimmed entries: with "bin, build" in the
                // box, picking a folder named build still appends it, because the stored entry is
                // " build".
                if (theFolder.Length > 0 && Array.IndexOf(txtExcludedFolders.Text.Split(','), theFolder) < 0)
                {
                    if (txtExcludedFolders.Text.Trim().Length == 0)
                    {
                        txtExcludedFolders.Text = theFolder;
                    }
                    else
                    {
                        txtExcludedFolders.Text += "," + theFolder;
                    }
                }
                // Marked as changed even when the name was already listed and nothing was
                // appended.
                notSaved = true;
            }
        }

        private void cbBoxTasks_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 after Items.Clear(), and there is no task to load then.
            if (cbBoxTasks.SelectedIndex < 0)
            {
                return;
            }
            // Copies every stored field of the chosen task into its control, the reverse of
            // SaveTask_Click: Y/N strings and 0/1 integers become check states, and non-empty
            // credentials go through GSEncryption.Decrypt.
            taskIndex = cbBoxTasks.SelectedIndex;
            txtTaskName.Text = aSyncSettings.SyncTasks[taskIndex].TaskName;
            txtFromFolder.Text = aSyncSettings.SyncTasks[taskIndex].FromFolder;
            txtToFolder.Text = aSyncSettings.SyncTasks[taskIndex].ToFolder;
            if (aSyncSettings.SyncTasks[taskIndex].Direction == 1)
                FromOneToTwo.Checked = true;
            else if (aSyncSettings.SyncTasks[taskIndex].Direction == 2)
                From2To1.Checked = true;
            else
                BothDirection.Checked = true;


            if (aSyncSettings.SyncTasks[taskIndex].disabledAutoSync == "Y")
                chkDisabledAutoSync.Checked = true;
            else
                chkDisabledAutoSync.Checked = false;

            if (aSyncSettings.SyncTasks[taskIndex].disabled == "Y")
                chkDisableSync.Checked = true;
            else
                chkDisableSync.Checked = false;


            txtModifiedDateSince.Text = aSyncSettings.SyncTasks[taskIndex].SinceLastDay.ToString();
            txtExcludedFolders.Text = aSyncSettings.SyncTasks[taskIndex].ExcludedFolders;
            txtFtpPs.Text = aSyncSettings.SyncTasks[taskIndex].ToFtpPs;
            if (aSyncSettings.SyncTasks[taskIndex].ToFtpPs.Length > 0)
                txtFtpPs.Text = IxneLorWcfService.GSEncryption.Decrypt(aSyncSettings.SyncTasks[taskIndex].ToFtpPs);
            else
                txtFtpPs.Text = "";

            txtHours.Text = aSyncSettings.SyncTasks[taskIndex].hours.ToString();
            if (aSyncSettings.SyncTasks[taskIndex].intervalType == 0)
                radioEveryDay.Checked = true;
            else
                radioHourly.Checked = true;

            if (aSyncSettings.SyncTasks[taskIndex].ToFtpUserName.Length > 0)
                txtFtpUserName.Text = IxneLorWcfService.GSEncryption.Decrypt(aSyncSettings.SyncTasks[taskIndex].ToFtpUserName);
            else
                txtFtpUserName.Text = "";

            if (aSyncSettings.SyncTasks[taskIndex].FromUserName.Length > 0)
                txtFromUserName.Text = IxneLorWcfService.GSEncryption.Decrypt(aSyncSettings.SyncTasks[taskIndex].FromUserName);
            else
                txtFromUserName.Text = "";

            if (aSyncSettings.SyncTasks[taskIndex].FromPs.Length > 0)
                txtFromPs.Text = IxneLorWcfService.GSEncryption.Decrypt(aSyncSettings.SyncTasks[taskIndex].FromPs);
            else
                txtFromPs.Text = "";

            if (aSyncSettings.SyncTasks[taskIndex].deleteNotExistedInSource == 1)
                chkDelOneNotExisted.Checked = true;
            else
                chkDelOneNotExisted.Checked = false;

            if (aSyncSettings.SyncTasks[taskIndex].overrideIsNewerThanSource == 1)
                chkOverride.Checked = true;
            else
                chkOverride.Checked = false;

            txtExcludeFileExt.Text = aSyncSettings.SyncTasks[taskIndex].excludedFileExtensions;

            // Once a task is loaded, the next Save overwrites it at taskIndex instead of
            // appending.
            isNewTask = false;
        }

        private void OpenProject_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = "*.xml";
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                txtProjectName.Text = "";
                cbBoxTasks.Items.Clear();
                ResetTask();

                lblFileName.Text = dialog.FileName;
                // An empty project carrying the chosen path is built first; ReadSettings then
                // fills it through the ref argument and returns the highest task number.
                aSyncSettings = new SyncSettings();
                aSyncSettings.ProjectComment = "Easy Sync Project Settings (www.filesync.example";
                aSyncSettings.ProjectFileName = dialog.FileName;
                aSyncSettings.ProjectName = "";
                aSyncSettings.SyncTasks = new List<SyncTask>();

                try
                {
                    maxTaskNo = SettingXml.ReadSettings(ref aSyncSettings);
                    cbBoxTasks.Items.Clear();
                    for (int i = 0; i < aSyncSettings.SyncTasks.Count; i++)
                    {
                        cbBoxTasks.Items.Add(aSyncSettings.SyncTasks[i].TaskName);
                    }
                    // Setting SelectedIndex fires cbBoxTasks_SelectedIndexChanged, which loads the
                    // first task into the controls.
                    if (aSyncSettings.SyncTasks.Count > 0) cbBoxTasks.SelectedIndex = 0;

                    txtProjectName.Text = aSyncSettings.ProjectName;
                    notSaved = false;
                }
                catch (Exception ex)
                {
                    // On a read error only the message is shown; the lists and controls stay
                    // cleared, and aSyncSettings keeps whatever the read had filled in.
                    MessageBox.Show(ex.Message);
                }
            }
            // The dialog is disposed whether or not the user chose a file.
            dialog.Dispose();
        }

        private void txtTaskName_Validated(object sender, EventArgs e)
        {
            // Validated fires whenever focus leaves the box after validation, so the form is
            // marked changed even if the text did not change.
            notSaved = true;
        }

        private void Reset_Click(object sender, EventArgs e)
        {
            notSaved = false;
        }

        private void TaskSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (notSaved)
            {
                // Only an answer of Yes lets the form close while changes are unsaved; any other
                // answer cancels the close.
                if (MessageBox.Show("The change is not saved. Do you want to close this without saving?", "confirm", MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    e.Cancel = true;
                }
            }
        }

        private void TaskSettings_Shown(object sender, EventArgs e)
        {
            // Done in Shown rather than the constructor, so openType can be set after construction
            // and the new-project dialog opens over a visible form.
            if (openType == 1)
            {
                NewSyncProject();
            }
            else if (openType == 2)
            {
                EditCurrentProject();
            }
        }

        private void EditCurrentProject()
        {
            // Takes the project and its highest task number from SettingXml's static members, then
            // lists its tasks as OpenProject_Click does.
            maxTaskNo = SettingXml.MaxTaskNo;
            aSyncSettings = SettingXml.EasySyncSettings;

            cbBoxTasks.Items.Clear();

            for (int i = 0; i < aSyncSettings.SyncTasks.Count; i++)
            {
                cbBoxTasks.Items.Add(aSyncSettings.SyncTasks[i].TaskName);
            }
            if (aSyncSettings.SyncTasks.Count > 0) cbBoxTasks.SelectedIndex = 0;

            txtProjectName.Text = aSyncSettings.ProjectName;
            lblFileName.Text = aSyncSettings.ProjectFileName;
            notSaved = false;
            // Clears SettingXml's change flag on load; ApplyAsCurrent_Click sets it again when
            // this project is handed back.
            SettingXml.EasySyncSettingsChanged = false;
        }
        private void ApplyAsCurrent_Click(object sender, EventArgs e)
        {
            // Hands the edited project and its highest task number back to SettingXml, and raises
            // EasySyncSettingsChanged to say they were replaced.
            SettingXml.EasySyncSettings = aSyncSettings;
            SettingXml.MaxTaskNo = maxTaskNo;
            SettingXml.EasySyncSettingsChanged = true;
        }

        /// <summary>
        /// Removes the selected task from both lists at the same index, writes the project at once
        /// and selects the first remaining task. With no task there is nothing to remove.
        /// maxTaskNo is left unchanged.
        /// </summary>
        private void DeleteTask_Click(object sender, EventArgs e)
        {
            if (cbBoxTasks.Items.Count > 0 && MessageBox.Show("Are you sure you want to delete this task <Y/N>?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Both removals use taskIndex, so the task removed is the one last selected or
                // appended.
                aSyncSettings.SyncTasks.Remove(aSyncSettings.SyncTasks[taskIndex]);
                cbBoxTasks.Items.Remove(cbBoxTasks.Items[taskIndex]);
                // Selecting index 0 reloads the first remaining task into the controls and resets
                // taskIndex to 0.
                if (cbBoxTasks.Items.Count > 0) cbBoxTasks.SelectedIndex = 0;

                SettingXml.SaveSettings(aSyncSettings);

                notSaved = false;
            }
        }
    }
}
