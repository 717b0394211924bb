namespace EasyFileSync
{
    partial class FrmEasyFileSync
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.NewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.OpenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EditToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DbBackupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripBtnNew = new System.Windows.Forms.ToolStripButton();
            this.toolStripBtnOpen = new System.Windows.Forms.ToolStripButton();
            this.toolStripBtnEdit = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripBtnScan = new System.Windows.Forms.ToolStripButton();
            this.toolStripBtnSyncNow = new System.Windows.Forms.ToolStripButton();
            this.toolScanAndSync = new System.Windows.Forms.ToolStripButton();
            this.toolStripBtnStopSync = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxProject = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxFrom = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxTo = new System.Windows.Forms.TextBox();
            this.chkShowChanged = new System.Windows.Forms.CheckBox();
            this.pictureBoxLoading = new System.Windows.Forms.PictureBox();
            this.fileIsNewCreated = new System.Windows.Forms.Label();
            this.fileIsNewer = new System.Windows.Forms.Label();
            this.fileIsOlder = new System.Windows.Forms.Label();
            this.fileIsDeleted = new System.Windows.Forms.Label();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.No = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TimeModified = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FileSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Synced = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.statusLbl = new System.Windows.Forms.ToolStripStatusLabel();
            this.adsLbl = new System.Windows.Forms.ToolStripStatusLabel();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.timerDbBackup = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLoading)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(884, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.NewToolStripMenuItem,
            this.OpenToolStripMenuItem,
            this.EditToolStripMenuItem,
            this.DbBackupToolStripMenuItem,
            this.toolStripMenuSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // NewToolStripMenuItem
            // 
            this.NewToolStripMenuItem.Name = "NewToolStripMenuItem";
            this.NewToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.NewToolStripMenuItem.Text = "&New project...";
            this.NewToolStripMenuItem.Click += new System.EventHandler(this.toolStripBtnNew_Click);
            // 
            // OpenToolStripMenuItem
            // 
            this.OpenToolStripMenuItem.Name = "OpenToolStripMenuItem";
            this.OpenToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.OpenToolStripMenuItem.Text = "&Open project...";
            this.OpenToolStripMenuItem.Click += new System.EventHandler(this.toolStripBtnOpen_Click);
            // 
            // EditToolStripMenuItem
            // 
            this.EditToolStripMenuItem.Enabled = false;
            this.EditToolStripMenuItem.Name = "EditToolStripMenuItem";
            this.EditToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.EditToolStripMenuItem.Text = "&Edit project...";
            this.EditToolStripMenuItem.Click += new System.EventHandler(this.toolStripBtnEdit_Click);
            // 
            // DbBackupToolStripMenuItem
            // 
            this.DbBackupToolStripMenuItem.Name = "DbBackupToolStripMenuItem";
            this.DbBackupToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.DbBackupToolStripMenuItem.Text = "&Database backup project...";
            this.DbBackupToolStripMenuItem.Click += new System.EventHandler(this.DbBackupToolStripMenuItem_Click);
            // 
            // toolStripMenuSeparator1
            // 
            this.toolStripMenuSeparator1.Name = "toolStripMenuSeparator1";
            this.toolStripMenuSeparator1.Size = new System.Drawing.Size(197, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripBtnNew,
            this.toolStripBtnOpen,
            this.toolStripBtnEdit,
            this.toolStripSeparator1,
            this.toolStripBtnScan,
            this.toolStripBtnSyncNow,
            this.toolScanAndSync,
            this.toolStripBtnStopSync});
            this.toolStrip1.Location = new System.Drawing.Point(0, 24);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(884, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripBtnNew
            // 
            this.toolStripBtnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripBtnNew.Name = "toolStripBtnNew";
            this.toolStripBtnNew.Size = new System.Drawing.Size(35, 22);
            this.toolStripBtnNew.Text = "New";
            this.toolStripBtnNew.Click += new System.EventHandler(this.toolStripBtnNew_Click);
            // 
            // toolStripBtnOpen
            // 
            this.toolStripBtnOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripBtnOpen.Name = "toolStripBtnOpen";
            this.toolStripBtnOpen.Size = new System.Drawing.Size(40, 22);
            this.toolStripBtnOpen.Text = "Open";
            this.toolStripBtnOpen.Click += new System.EventHandler(this.toolStripBtnOpen_Click);
            // 
            // toolStripBtnEdit
            // 
            this.toolStripBtnEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripBtnEdit.Enabled = false;
            this.toolStripBtnEdit.Name = "toolStripBtnEdit";
            this.toolStripBtnEdit.Size = new System.Drawing.Size(31, 22);
            this.toolStripBtnEdit.Text = "Edit";
            this.toolStripBtnEdit.Click += new System.EventHandler(this.toolStripBtnEdit_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripBtnScan
            // 
            this.toolStripBtnScan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripBtnScan.Enabled = false;
            this.toolStripBtnScan.Name = "toolStripBtnScan";
            this.toolStripBtnScan.Size = new System.Drawing.Size(36, 22);
            this.toolStripBtnScan.Text = "Scan";
            this.toolStripBtnScan.Click += new System.EventHandler(this.toolStripBtnSync_Click);
            // 
            // toolStripBtnSyncNow
            // 
            this.toolStripBtnSyncNow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripBtnSyncNow.Enabled = false;
            this.toolStripBtnSyncNow.Name = "toolStripBtnSyncNow";
            this.toolStripBtnSyncNow.Size = new System.Drawing.Size(62, 22);
            this.toolStripBtnSyncNow.Text = "Sync now";
            this.toolStripBtnSyncNow.Click += new System.EventHandler(this.toolStripBtnSyncNow_Click);
            // 
            // toolScanAndSync
            // 
            this.toolScanAndSync.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolScanAndSync.Name = "toolScanAndSync";
            this.toolScanAndSync.Size = new System.Drawing.Size(86, 22);
            this.toolScanAndSync.Text = "Scan and sync";
            this.toolScanAndSync.Click += new System.EventHandler(this.toolScanAndSync_Click);
            // 
            // toolStripBtnStopSync
            // 
            this.toolStripBtnStopSync.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripBtnStopSync.Name = "toolStripBtnStopSync";
            this.toolStripBtnStopSync.Size = new System.Drawing.Size(35, 22);
            this.toolStripBtnStopSync.Text = "Stop";
            this.toolStripBtnStopSync.Visible = false;
            this.toolStripBtnStopSync.Click += new System.EventHandler(this.toolStripBtnStopSync_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.comboBoxProject);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.textBoxFrom);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.textBoxTo);
            this.panel1.Controls.Add(this.chkShowChanged);
            this.panel1.Controls.Add(this.pictureBoxLoading);
            this.panel1.Controls.Add(this.fileIsNewCreated);
            this.panel1.Controls.Add(this.fileIsNewer);
            this.panel1.Controls.Add(this.fileIsOlder);
            this.panel1.Controls.Add(this.fileIsDeleted);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 49);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(884, 96);
            this.panel1.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(34, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Task:";
            // 
            // comboBoxProject
            // 
            this.comboBoxProject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxProject.Location = new System.Drawing.Point(90, 7);
            this.comboBoxProject.Name = "comboBoxProject";
            this.comboBoxProject.Size = new System.Drawing.Size(300, 21);
            this.comboBoxProject.TabIndex = 1;
            this.comboBoxProject.SelectedIndexChanged += new System.EventHandler(this.comboBoxProject_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 38);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Directory 1:";
            // 
            // textBoxFrom
            // 
            this.textBoxFrom.Location = new System.Drawing.Point(90, 35);
            this.textBoxFrom.Name = "textBoxFrom";
            this.textBoxFrom.ReadOnly = true;
            this.textBoxFrom.Size = new System.Drawing.Size(380, 20);
            this.textBoxFrom.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 66);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(61, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Directory 2:";
            // 
            // textBoxTo
            // 
            this.textBoxTo.Location = new System.Drawing.Point(90, 63);
            this.textBoxTo.Name = "textBoxTo";
            this.textBoxTo.ReadOnly = true;
            this.textBoxTo.Size = new System.Drawing.Size(380, 20);
            this.textBoxTo.TabIndex = 5;
            // 
            // chkShowChanged
            // 
            this.chkShowChanged.AutoSize = true;
            this.chkShowChanged.Location = new System.Drawing.Point(410, 9);
            this.chkShowChanged.Name = "chkShowChanged";
            this.chkShowChanged.Size = new System.Drawing.Size(124, 17);
            this.chkShowChanged.TabIndex = 6;
            this.chkShowChanged.Text = "Show changed only";
            this.chkShowChanged.UseVisualStyleBackColor = true;
            this.chkShowChanged.CheckedChanged += new System.EventHandler(this.chkShowChanged_CheckedChanged);
            // 
            // pictureBoxLoading
            // 
            this.pictureBoxLoading.Location = new System.Drawing.Point(560, 5);
            this.pictureBoxLoading.Name = "pictureBoxLoading";
            this.pictureBoxLoading.Size = new System.Drawing.Size(24, 24);
            this.pictureBoxLoading.TabIndex = 7;
            this.pictureBoxLoading.TabStop = false;
            this.pictureBoxLoading.Visible = false;
            // 
            // fileIsNewCreated
            // 
            this.fileIsNewCreated.Location = new System.Drawing.Point(490, 38);
            this.fileIsNewCreated.Name = "fileIsNewCreated";
            this.fileIsNewCreated.Size = new System.Drawing.Size(90, 18);
            this.fileIsNewCreated.TabIndex = 8;
            this.fileIsNewCreated.Text = "New";
            this.fileIsNewCreated.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // fileIsNewer
            // 
            this.fileIsNewer.Location = new System.Drawing.Point(590, 38);
            this.fileIsNewer.Name = "fileIsNewer";
            this.fileIsNewer.Size = new System.Drawing.Size(90, 18);
            this.fileIsNewer.TabIndex = 9;
            this.fileIsNewer.Text = "Newer";
            this.fileIsNewer.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // fileIsOlder
            // 
            this.fileIsOlder.Location = new System.Drawing.Point(490, 64);
            this.fileIsOlder.Name = "fileIsOlder";
            this.fileIsOlder.Size = new System.Drawing.Size(90, 18);
            this.fileIsOlder.TabIndex = 10;
            this.fileIsOlder.Text = "Older";
            this.fileIsOlder.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // fileIsDeleted
            // 
            this.fileIsDeleted.Location = new System.Drawing.Point(590, 64);
            this.fileIsDeleted.Name = "fileIsDeleted";
            this.fileIsDeleted.Size = new System.Drawing.Size(90, 18);
            this.fileIsDeleted.TabIndex = 11;
            this.fileIsDeleted.Text = "Not in source";
            this.fileIsDeleted.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.No,
            this.FileName,
            this.TimeModified,
            this.FileSize,
            this.Synced});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 145);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.Size = new System.Drawing.Size(884, 394);
            this.dataGridView1.TabIndex = 3;
            this.dataGridView1.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
            // 
            // No
            // 
            this.No.DataPropertyName = "No";
            this.No.HeaderText = "No";
            this.No.Name = "No";
            this.No.ReadOnly = true;
            this.No.Width = 60;
            // 
            // FileName
            // 
            this.FileName.DataPropertyName = "FileName";
            this.FileName.HeaderText = "File/Folder Name";
            this.FileName.Name = "FileName";
            this.FileName.ReadOnly = true;
            this.FileName.Width = 320;
            // 
            // TimeModified
            // 
            this.TimeModified.DataPropertyName = "TimeModified";
            this.TimeModified.HeaderText = "Last Time Modified";
            this.TimeModified.Name = "TimeModified";
            this.TimeModified.ReadOnly = true;
            this.TimeModified.Width = 260;
            // 
            // FileSize
            // 
            this.FileSize.DataPropertyName = "size";
            this.FileSize.HeaderText = "Size";
            this.FileSize.Name = "FileSize";
            this.FileSize.ReadOnly = true;
            this.FileSize.Width = 120;
            // 
            // Synced
            // 
            this.Synced.DataPropertyName = "synced";
            this.Synced.HeaderText = "Synced";
            this.Synced.Name = "Synced";
            this.Synced.ReadOnly = true;
            this.Synced.Width = 120;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLbl,
            this.adsLbl});
            this.statusStrip1.Location = new System.Drawing.Point(0, 539);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(884, 22);
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // statusLbl
            // 
            this.statusLbl.Name = "statusLbl";
            this.statusLbl.Size = new System.Drawing.Size(0, 17);
            // 
            // adsLbl
            // 
            this.adsLbl.Name = "adsLbl";
            this.adsLbl.Size = new System.Drawing.Size(0, 17);
            this.adsLbl.Spring = true;
            this.adsLbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // timerDbBackup
            // 
            this.timerDbBackup.Interval = 60000;
            this.timerDbBackup.Tick += new System.EventHandler(this.timerDbBackup_Tick);
            // 
            // FrmEasyFileSync
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 561);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FrmEasyFileSync";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Smart File and Db Sync";
            this.Shown += new System.EventHandler(this.FrmEasyFileSync_Shown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLoading)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem NewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem OpenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem EditToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripBtnNew;
        private System.Windows.Forms.ToolStripButton toolStripBtnOpen;
        private System.Windows.Forms.ToolStripButton toolStripBtnEdit;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripBtnScan;
        private System.Windows.Forms.ToolStripButton toolStripBtnSyncNow;
        private System.Windows.Forms.ToolStripButton toolScanAndSync;
        private System.Windows.Forms.ToolStripButton toolStripBtnStopSync;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxProject;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxFrom;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxTo;
        private System.Windows.Forms.CheckBox chkShowChanged;
        private System.Windows.Forms.PictureBox pictureBoxLoading;
        private System.Windows.Forms.Label fileIsNewCreated;
        private System.Windows.Forms.Label fileIsNewer;
        private System.Windows.Forms.Label fileIsOlder;
        private System.Windows.Forms.Label fileIsDeleted;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn No;
        private System.Windows.Forms.DataGridViewTextBoxColumn FileName;
        private System.Windows.Forms.DataGridViewTextBoxColumn TimeModified;
        private System.Windows.Forms.DataGridViewTextBoxColumn FileSize;
        private System.Windows.Forms.DataGridViewTextBoxColumn Synced;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel statusLbl;
        private System.Windows.Forms.ToolStripStatusLabel adsLbl;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.ToolStripMenuItem DbBackupToolStripMenuItem;
        private System.Windows.Forms.Timer timerDbBackup;

        private System.Drawing.Color colorNewer;
        private System.Drawing.Color colorOlder;
        private System.Drawing.Color colorIsNew;
        private System.Drawing.Color colorNotExisted;
        private bool manualSyncing = false;
        private bool CloseFromExitButton = false;
    }
}
