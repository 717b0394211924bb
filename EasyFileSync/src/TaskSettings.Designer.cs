namespace EasyFileSync
{
    partial class TaskSettings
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskSettings));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.NewProject = new System.Windows.Forms.ToolStripButton();
            this.OpenProject = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.ApplyAsCurrent = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.NewTask = new System.Windows.Forms.ToolStripButton();
            this.DeleteTask = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.Exit = new System.Windows.Forms.ToolStripButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkDisableSync = new System.Windows.Forms.CheckBox();
            this.lblTaskNo = new System.Windows.Forms.Label();
            this.txtTaskName = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.SelectTo = new System.Windows.Forms.Button();
            this.SelectFrom = new System.Windows.Forms.Button();
            this.BothDirection = new System.Windows.Forms.RadioButton();
            this.From2To1 = new System.Windows.Forms.RadioButton();
            this.FromOneToTwo = new System.Windows.Forms.RadioButton();
            this.txtToFolder = new System.Windows.Forms.TextBox();
            this.txtFromFolder = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtExcludeFileExt = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.chkOverride = new System.Windows.Forms.CheckBox();
            this.chkDelOneNotExisted = new System.Windows.Forms.CheckBox();
            this.txtFromPs = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtFromUserName = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.txtFtpPs = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtFtpUserName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.ExcludedFolder = new System.Windows.Forms.Button();
            this.txtExcludedFolders = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtModifiedDateSince = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.Reset = new System.Windows.Forms.Button();
            this.SaveTask = new System.Windows.Forms.Button();
            this.ProjectInfo = new System.Windows.Forms.GroupBox();
            this.lblFileName = new System.Windows.Forms.Label();
            this.cbBoxTasks = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.SaveProject = new System.Windows.Forms.Button();
            this.txtProjectName = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.TaskInfo = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.chkDisabledAutoSync = new System.Windows.Forms.CheckBox();
            this.label14 = new System.Windows.Forms.Label();
            this.txtHours = new System.Windows.Forms.TextBox();
            this.radioHourly = new System.Windows.Forms.RadioButton();
            this.radioEveryDay = new System.Windows.Forms.RadioButton();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.toolStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.ProjectInfo.SuspendLayout();
            this.TaskInfo.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.NewProject,
            this.OpenProject,
            this.toolStripSeparator3,
            this.ApplyAsCurrent,
            this.toolStripSeparator2,
            this.NewTask,
            this.DeleteTask,
            this.toolStripSeparator4,
            this.toolStripLabel1,
            this.toolStripSeparator1,
            this.Exit});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(826, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // NewProject
            // 
            this.NewProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.NewProject.Image = ((System.Drawing.Image)(resources.GetObject("NewProject.Image")));
            this.NewProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.NewProject.Name = "NewProject";
            this.NewProject.Size = new System.Drawing.Size(23, 22);
            this.NewProject.Text = "[New Project]";
            this.NewProject.Click += new System.EventHandler(this.NewProject_Click);
            // 
            // OpenProject
            // 
            this.OpenProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.OpenProject.Image = ((System.Drawing.Image)(resources.GetObject("OpenProject.Image")));
            this.OpenProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.OpenProject.Name = "OpenProject";
            this.OpenProject.Size = new System.Drawing.Size(23, 22);
            this.OpenProject.Text = "Open Project";
            this.OpenProject.Click += new System.EventHandler(this.OpenProject_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // ApplyAsCurrent
            // 
            this.ApplyAsCurrent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ApplyAsCurrent.Image = ((System.Drawing.Image)(resources.GetObject("ApplyAsCurrent.Image")));
            this.ApplyAsCurrent.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ApplyAsCurrent.Name = "ApplyAsCurrent";
            this.ApplyAsCurrent.Size = new System.Drawing.Size(23, 22);
            this.ApplyAsCurrent.Text = "Apply as current project";
            this.ApplyAsCurrent.Click += new System.EventHandler(this.ApplyAsCurrent_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // NewTask
            // 
            this.NewTask.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.NewTask.Image = ((System.Drawing.Image)(resources.GetObject("NewTask.Image")));
            this.NewTask.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.NewTask.Name = "NewTask";
            this.NewTask.Size = new System.Drawing.Size(23, 22);
            this.NewTask.Text = "[New Task]";
            this.NewTask.Click += new System.EventHandler(this.NewTask_Click);
            // 
            // DeleteTask
            // 
            this.DeleteTask.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.DeleteTask.Image = ((System.Drawing.Image)(resources.GetObject("DeleteTask.Image")));
            this.DeleteTask.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.DeleteTask.Name = "DeleteTask";
            this.DeleteTask.Size = new System.Drawing.Size(23, 22);
            this.DeleteTask.Text = "Delete task";
            this.DeleteTask.Click += new System.EventHandler(this.DeleteTask_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.AutoSize = false;
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(40, 22);
            this.toolStripLabel1.Text = "           ";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // Exit
            // 
            this.Exit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.Exit.Image = ((System.Drawing.Image)(resources.GetObject("Exit.Image")));
            this.Exit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.Exit.Name = "Exit";
            this.Exit.Size = new System.Drawing.Size(23, 22);
            this.Exit.Text = "[Exit]";
            this.Exit.Click += new System.EventHandler(this.Exit_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkDisableSync);
            this.groupBox1.Controls.Add(this.lblTaskNo);
            this.groupBox1.Controls.Add(this.txtTaskName);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.SelectTo);
            this.groupBox1.Controls.Add(this.SelectFrom);
            this.groupBox1.Controls.Add(this.BothDirection);
            this.groupBox1.Controls.Add(this.From2To1);
            this.groupBox1.Controls.Add(this.FromOneToTwo);
            this.groupBox1.Controls.Add(this.txtToFolder);
            this.groupBox1.Controls.Add(this.txtFromFolder);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(3, 18);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(820, 135);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // chkDisableSync
            // 
            this.chkDisableSync.AutoSize = true;
            this.chkDisableSync.Location = new System.Drawing.Point(645, 20);
            this.chkDisableSync.Name = "chkDisableSync";
            this.chkDisableSync.Size = new System.Drawing.Size(91, 18);
            this.chkDisableSync.TabIndex = 16;
            this.chkDisableSync.Text = "Disable Sync";
            this.chkDisableSync.UseVisualStyleBackColor = true;
            // 
            // lblTaskNo
            // 
            this.lblTaskNo.AutoSize = true;
            this.lblTaskNo.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTaskNo.Location = new System.Drawing.Point(578, 24);
            this.lblTaskNo.Name = "lblTaskNo";
            this.lblTaskNo.Size = new System.Drawing.Size(14, 14);
            this.lblTaskNo.TabIndex = 15;
            this.lblTaskNo.Text = "1";
            this.lblTaskNo.Visible = false;
            // 
            // txtTaskName
            // 
            this.txtTaskName.Location = new System.Drawing.Point(97, 24);
            this.txtTaskName.Name = "txtTaskName";
            this.txtTaskName.Size = new System.Drawing.Size(452, 22);
            this.txtTaskName.TabIndex = 14;
            this.txtTaskName.Validated += new System.EventHandler(this.txtTaskName_Validated);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(21, 27);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(70, 14);
            this.label9.TabIndex = 13;
            this.label9.Text = "Task Name:";
            // 
            // SelectTo
            // 
            this.SelectTo.Location = new System.Drawing.Point(782, 75);
            this.SelectTo.Name = "SelectTo";
            this.SelectTo.Size = new System.Drawing.Size(26, 23);
            this.SelectTo.TabIndex = 12;
            this.SelectTo.Text = ">";
            this.SelectTo.UseVisualStyleBackColor = true;
            this.SelectTo.Click += new System.EventHandler(this.SelectTo_Click);
            // 
            // SelectFrom
            // 
            this.SelectFrom.Location = new System.Drawing.Point(782, 51);
            this.SelectFrom.Name = "SelectFrom";
            this.SelectFrom.Size = new System.Drawing.Size(26, 23);
            this.SelectFrom.TabIndex = 11;
            this.SelectFrom.Text = ">";
            this.SelectFrom.UseVisualStyleBackColor = true;
            this.SelectFrom.Click += new System.EventHandler(this.SelectFrom_Click);
            // 
            // BothDirection
            // 
            this.BothDirection.AutoSize = true;
            this.BothDirection.Location = new System.Drawing.Point(237, 105);
            this.BothDirection.Name = "BothDirection";
            this.BothDirection.Size = new System.Drawing.Size(99, 18);
            this.BothDirection.TabIndex = 10;
            this.BothDirection.Text = "Both Direction";
            this.BothDirection.UseVisualStyleBackColor = true;
            this.BothDirection.Visible = false;
            // 
            // From2To1
            // 
            this.From2To1.AutoSize = true;
            this.From2To1.Location = new System.Drawing.Point(127, 105);
            this.From2To1.Name = "From2To1";
            this.From2To1.Size = new System.Drawing.Size(85, 18);
            this.From2To1.TabIndex = 9;
            this.From2To1.Text = "From 2 to 1";
            this.From2To1.UseVisualStyleBackColor = true;
            // 
            // FromOneToTwo
            // 
            this.FromOneToTwo.AutoSize = true;
            this.FromOneToTwo.Checked = true;
            this.FromOneToTwo.Location = new System.Drawing.Point(22, 104);
            this.FromOneToTwo.Name = "FromOneToTwo";
            this.FromOneToTwo.Size = new System.Drawing.Size(85, 18);
            this.FromOneToTwo.TabIndex = 8;
            this.FromOneToTwo.TabStop = true;
            this.FromOneToTwo.Text = "From 1 to 2";
            this.FromOneToTwo.UseVisualStyleBackColor = true;
            // 
            // txtToFolder
            // 
            this.txtToFolder.Location = new System.Drawing.Point(97, 76);
            this.txtToFolder.Name = "txtToFolder";
            this.txtToFolder.Size = new System.Drawing.Size(679, 22);
            this.txtToFolder.TabIndex = 7;
            // 
            // txtFromFolder
            // 
            this.txtFromFolder.Location = new System.Drawing.Point(97, 52);
            this.txtFromFolder.Name = "txtFromFolder";
            this.txtFromFolder.Size = new System.Drawing.Size(679, 22);
            this.txtFromFolder.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(19, 79);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(73, 14);
            this.label3.TabIndex = 3;
            this.label3.Text = "Directory 2:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(19, 55);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 14);
            this.label2.TabIndex = 2;
            this.label2.Text = "Directory 1:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.txtExcludeFileExt);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.chkOverride);
            this.groupBox2.Controls.Add(this.chkDelOneNotExisted);
            this.groupBox2.Controls.Add(this.txtFromPs);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.txtFromUserName);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.txtFtpPs);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.txtFtpUserName);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.ExcludedFolder);
            this.groupBox2.Controls.Add(this.txtExcludedFolders);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.txtModifiedDateSince);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox2.Location = new System.Drawing.Point(3, 215);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(820, 156);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(585, 75);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(98, 14);
            this.label13.TabIndex = 17;
            this.label13.Text = "such as (.exe, .dll)";
            // 
            // txtExcludeFileExt
            // 
            this.txtExcludeFileExt.Location = new System.Drawing.Point(183, 72);
            this.txtExcludeFileExt.Name = "txtExcludeFileExt";
            this.txtExcludeFileExt.Size = new System.Drawing.Size(396, 22);
            this.txtExcludeFileExt.TabIndex = 16;
            this.txtExcludeFileExt.Text = ".cs,.exe";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(17, 72);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(143, 14);
            this.label12.TabIndex = 15;
            this.label12.Text = "Excluded file extensions:";
            // 
            // chkOverride
            // 
            this.chkOverride.AutoSize = true;
            this.chkOverride.ForeColor = System.Drawing.Color.IndianRed;
            this.chkOverride.Location = new System.Drawing.Point(541, 17);
            this.chkOverride.Name = "chkOverride";
            this.chkOverride.Size = new System.Drawing.Size(263, 18);
            this.chkOverride.TabIndex = 14;
            this.chkOverride.Text = "Replace file even if it\'s newer than source one";
            this.chkOverride.UseVisualStyleBackColor = true;
            // 
            // chkDelOneNotExisted
            // 
            this.chkDelOneNotExisted.AutoSize = true;
            this.chkDelOneNotExisted.ForeColor = System.Drawing.Color.Red;
            this.chkDelOneNotExisted.Location = new System.Drawing.Point(347, 17);
            this.chkDelOneNotExisted.Name = "chkDelOneNotExisted";
            this.chkDelOneNotExisted.Size = new System.Drawing.Size(188, 18);
            this.chkDelOneNotExisted.TabIndex = 13;
            this.chkDelOneNotExisted.Text = "Delete file not existed in source";
            this.chkDelOneNotExisted.UseVisualStyleBackColor = true;
            // 
            // txtFromPs
            // 
            this.txtFromPs.Location = new System.Drawing.Point(183, 126);
            this.txtFromPs.Name = "txtFromPs";
            this.txtFromPs.PasswordChar = '*';
            this.txtFromPs.Size = new System.Drawing.Size(129, 22);
            this.txtFromPs.TabIndex = 12;
            this.txtFromPs.Text = "frppss";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(21, 129);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(151, 14);
            this.label10.TabIndex = 11;
            this.label10.Text = "Password for Directory 1:";
            // 
            // txtFromUserName
            // 
            this.txtFromUserName.Location = new System.Drawing.Point(183, 102);
            this.txtFromUserName.Name = "txtFromUserName";
            this.txtFromUserName.Size = new System.Drawing.Size(129, 22);
            this.txtFromUserName.TabIndex = 10;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(21, 105);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(156, 14);
            this.label11.TabIndex = 9;
            this.label11.Text = "User Name for Directory 1:";
            // 
            // txtFtpPs
            // 
            this.txtFtpPs.Location = new System.Drawing.Point(493, 129);
            this.txtFtpPs.Name = "txtFtpPs";
            this.txtFtpPs.PasswordChar = '*';
            this.txtFtpPs.Size = new System.Drawing.Size(129, 22);
            this.txtFtpPs.TabIndex = 8;
            this.txtFtpPs.Text = "frppss";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(331, 132);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(151, 14);
            this.label6.TabIndex = 7;
            this.label6.Text = "Password for Directory 2:";
            // 
            // txtFtpUserName
            // 
            this.txtFtpUserName.Location = new System.Drawing.Point(493, 105);
            this.txtFtpUserName.Name = "txtFtpUserName";
            this.txtFtpUserName.Size = new System.Drawing.Size(129, 22);
            this.txtFtpUserName.TabIndex = 6;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(331, 108);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(156, 14);
            this.label5.TabIndex = 5;
            this.label5.Text = "User Name for Directory 2:";
            // 
            // ExcludedFolder
            // 
            this.ExcludedFolder.Location = new System.Drawing.Point(588, 42);
            this.ExcludedFolder.Name = "ExcludedFolder";
            this.ExcludedFolder.Size = new System.Drawing.Size(35, 23);
            this.ExcludedFolder.TabIndex = 4;
            this.ExcludedFolder.Text = ">>";
            this.ExcludedFolder.UseVisualStyleBackColor = true;
            this.ExcludedFolder.Click += new System.EventHandler(this.ExcludedFolder_Click);
            // 
            // txtExcludedFolders
            // 
            this.txtExcludedFolders.Location = new System.Drawing.Point(183, 44);
            this.txtExcludedFolders.Name = "txtExcludedFolders";
            this.txtExcludedFolders.Size = new System.Drawing.Size(398, 22);
            this.txtExcludedFolders.TabIndex = 3;
            this.txtExcludedFolders.Text = "bin,build";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(19, 44);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(103, 14);
            this.label4.TabIndex = 2;
            this.label4.Text = "Excluded folders:";
            // 
            // txtModifiedDateSince
            // 
            this.txtModifiedDateSince.Location = new System.Drawing.Point(294, 15);
            this.txtModifiedDateSince.MaxLength = 2;
            this.txtModifiedDateSince.Name = "txtModifiedDateSince";
            this.txtModifiedDateSince.Size = new System.Drawing.Size(28, 22);
            this.txtModifiedDateSince.TabIndex = 1;
            this.txtModifiedDateSince.Text = "0";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(19, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(272, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "Only since files which last modified date before:";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.Reset);
            this.groupBox3.Controls.Add(this.SaveTask);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox3.Location = new System.Drawing.Point(3, 371);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(820, 56);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            // 
            // Reset
            // 
            this.Reset.Image = ((System.Drawing.Image)(resources.GetObject("Reset.Image")));
            this.Reset.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Reset.Location = new System.Drawing.Point(97, 21);
            this.Reset.Name = "Reset";
            this.Reset.Size = new System.Drawing.Size(75, 23);
            this.Reset.TabIndex = 1;
            this.Reset.Text = "Reset";
            this.Reset.UseVisualStyleBackColor = true;
            this.Reset.Visible = false;
            this.Reset.Click += new System.EventHandler(this.Reset_Click);
            // 
            // SaveTask
            // 
            this.SaveTask.Image = ((System.Drawing.Image)(resources.GetObject("SaveTask.Image")));
            this.SaveTask.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.SaveTask.Location = new System.Drawing.Point(16, 21);
            this.SaveTask.Name = "SaveTask";
            this.SaveTask.Size = new System.Drawing.Size(75, 23);
            this.SaveTask.TabIndex = 0;
            this.SaveTask.Text = "Save";
            this.SaveTask.UseVisualStyleBackColor = true;
            this.SaveTask.Click += new System.EventHandler(this.SaveTask_Click);
            // 
            // ProjectInfo
            // 
            this.ProjectInfo.Controls.Add(this.lblFileName);
            this.ProjectInfo.Controls.Add(this.cbBoxTasks);
            this.ProjectInfo.Controls.Add(this.label8);
            this.ProjectInfo.Controls.Add(this.SaveProject);
            this.ProjectInfo.Controls.Add(this.txtProjectName);
            this.ProjectInfo.Controls.Add(this.label7);
            this.ProjectInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.ProjectInfo.Location = new System.Drawing.Point(0, 25);
            this.ProjectInfo.Name = "ProjectInfo";
            this.ProjectInfo.Size = new System.Drawing.Size(826, 100);
            this.ProjectInfo.TabIndex = 4;
            this.ProjectInfo.TabStop = false;
            this.ProjectInfo.Text = "Project Info";
            // 
            // lblFileName
            // 
            this.lblFileName.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFileName.Location = new System.Drawing.Point(19, 18);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(785, 14);
            this.lblFileName.TabIndex = 9;
            this.lblFileName.Text = "Project File Name";
            this.lblFileName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cbBoxTasks
            // 
            this.cbBoxTasks.FormattingEnabled = true;
            this.cbBoxTasks.Location = new System.Drawing.Point(100, 72);
            this.cbBoxTasks.Name = "cbBoxTasks";
            this.cbBoxTasks.Size = new System.Drawing.Size(282, 22);
            this.cbBoxTasks.TabIndex = 8;
            this.cbBoxTasks.SelectedIndexChanged += new System.EventHandler(this.cbBoxTasks_SelectedIndexChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(16, 75);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(60, 14);
            this.label8.TabIndex = 7;
            this.label8.Text = "Task List:";
            // 
            // SaveProject
            // 
            this.SaveProject.Location = new System.Drawing.Point(558, 44);
            this.SaveProject.Name = "SaveProject";
            this.SaveProject.Size = new System.Drawing.Size(56, 23);
            this.SaveProject.TabIndex = 6;
            this.SaveProject.Text = "Save";
            this.SaveProject.UseVisualStyleBackColor = true;
            this.SaveProject.Visible = false;
            this.SaveProject.Click += new System.EventHandler(this.SaveProject_Click);
            // 
            // txtProjectName
            // 
            this.txtProjectName.Location = new System.Drawing.Point(100, 44);
            this.txtProjectName.Name = "txtProjectName";
            this.txtProjectName.Size = new System.Drawing.Size(452, 22);
            this.txtProjectName.TabIndex = 5;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(16, 47);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(84, 14);
            this.label7.TabIndex = 4;
            this.label7.Text = "Project Name:";
            // 
            // TaskInfo
            // 
            this.TaskInfo.Controls.Add(this.groupBox4);
            this.TaskInfo.Controls.Add(this.groupBox1);
            this.TaskInfo.Controls.Add(this.groupBox2);
            this.TaskInfo.Controls.Add(this.groupBox3);
            this.TaskInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.TaskInfo.Location = new System.Drawing.Point(0, 125);
            this.TaskInfo.Name = "TaskInfo";
            this.TaskInfo.Size = new System.Drawing.Size(826, 430);
            this.TaskInfo.TabIndex = 5;
            this.TaskInfo.TabStop = false;
            this.TaskInfo.Text = "Task Info";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.chkDisabledAutoSync);
            this.groupBox4.Controls.Add(this.label14);
            this.groupBox4.Controls.Add(this.txtHours);
            this.groupBox4.Controls.Add(this.radioHourly);
            this.groupBox4.Controls.Add(this.radioEveryDay);
            this.groupBox4.Location = new System.Drawing.Point(3, 158);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(820, 48);
            this.groupBox4.TabIndex = 4;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Auto Backup/Sync Schedule";
            // 
            // chkDisabledAutoSync
            // 
            this.chkDisabledAutoSync.AutoSize = true;
            this.chkDisabledAutoSync.Location = new System.Drawing.Point(645, 21);
            this.chkDisabledAutoSync.Name = "chkDisabledAutoSync";
            this.chkDisabledAutoSync.Size = new System.Drawing.Size(148, 18);
            this.chkDisabledAutoSync.TabIndex = 19;
            this.chkDisabledAutoSync.Text = "Disable Scheduled Sync";
            this.chkDisabledAutoSync.UseVisualStyleBackColor = true;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label14.Location = new System.Drawing.Point(315, 23);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(91, 14);
            this.label14.TabIndex = 18;
            this.label14.Text = "hour(s)/O\'Clock";
            // 
            // txtHours
            // 
            this.txtHours.Location = new System.Drawing.Point(246, 20);
            this.txtHours.MaxLength = 2;
            this.txtHours.Name = "txtHours";
            this.txtHours.Size = new System.Drawing.Size(45, 22);
            this.txtHours.TabIndex = 12;
            this.txtHours.Text = "2";
            // 
            // radioHourly
            // 
            this.radioHourly.AutoSize = true;
            this.radioHourly.Location = new System.Drawing.Point(118, 22);
            this.radioHourly.Name = "radioHourly";
            this.radioHourly.Size = new System.Drawing.Size(98, 18);
            this.radioHourly.TabIndex = 11;
            this.radioHourly.Text = "Every hour(s)";
            this.radioHourly.UseVisualStyleBackColor = true;
            // 
            // radioEveryDay
            // 
            this.radioEveryDay.AutoSize = true;
            this.radioEveryDay.Checked = true;
            this.radioEveryDay.Location = new System.Drawing.Point(13, 21);
            this.radioEveryDay.Name = "radioEveryDay";
            this.radioEveryDay.Size = new System.Drawing.Size(51, 18);
            this.radioEveryDay.TabIndex = 10;
            this.radioEveryDay.TabStop = true;
            this.radioEveryDay.Text = "Daily";
            this.radioEveryDay.UseVisualStyleBackColor = true;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "xml";
            // 
            // TaskSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(826, 567);
            this.Controls.Add(this.TaskInfo);
            this.Controls.Add(this.ProjectInfo);
            this.Controls.Add(this.toolStrip1);
            this.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TaskSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "TaskSettings";
            this.Shown += new System.EventHandler(this.TaskSettings_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TaskSettings_FormClosing);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.ProjectInfo.ResumeLayout(false);
            this.ProjectInfo.PerformLayout();
            this.TaskInfo.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton NewProject;
        private System.Windows.Forms.ToolStripButton NewTask;
        private System.Windows.Forms.ToolStripButton Exit;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton FromOneToTwo;
        private System.Windows.Forms.TextBox txtToFolder;
        private System.Windows.Forms.TextBox txtFromFolder;
        private System.Windows.Forms.RadioButton BothDirection;
        private System.Windows.Forms.RadioButton From2To1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtModifiedDateSince;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtFtpPs;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtFtpUserName;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button ExcludedFolder;
        private System.Windows.Forms.TextBox txtExcludedFolders;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button SaveTask;
        private System.Windows.Forms.Button Reset;
        private System.Windows.Forms.GroupBox ProjectInfo;
        private System.Windows.Forms.GroupBox TaskInfo;
        private System.Windows.Forms.Button SaveProject;
        private System.Windows.Forms.TextBox txtProjectName;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button SelectTo;
        private System.Windows.Forms.Button SelectFrom;
        private System.Windows.Forms.ComboBox cbBoxTasks;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.TextBox txtTaskName;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label lblTaskNo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton OpenProject;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripButton ApplyAsCurrent;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton DeleteTask;
        private System.Windows.Forms.TextBox txtFromPs;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txtFromUserName;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox chkDelOneNotExisted;
        private System.Windows.Forms.CheckBox chkOverride;
        private System.Windows.Forms.TextBox txtExcludeFileExt;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.CheckBox chkDisableSync;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.RadioButton radioHourly;
        private System.Windows.Forms.RadioButton radioEveryDay;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox txtHours;
        private System.Windows.Forms.CheckBox chkDisabledAutoSync;

    }
}
