using Telerik.WinControls.UI;

namespace PelveTix.Controls
{
    partial class ucServiceSetup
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label lblTimeSelect;
            System.Windows.Forms.Label lblPermission;
            System.Windows.Forms.Label lblBatchDescribe;
            System.Windows.Forms.Label lblBatchSize;
            System.Windows.Forms.Label lblInformation;
            System.Windows.Forms.Label label8;
            System.Windows.Forms.Label lblNotice;
            System.Windows.Forms.Label pixelLine;
            Telerik.WinControls.UI.RadGroupBox grpbxAdvancedSettings;
            System.Windows.Forms.DateTimePicker dtimeUpdate;
            System.Windows.Forms.Label label1;
            System.Windows.Forms.Label label4;
            System.Windows.Forms.Label label5;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucServiceSetup));
            lblTimeSelect = new System.Windows.Forms.Label();
            lblPermission = new System.Windows.Forms.Label();
            lblBatchDescribe = new System.Windows.Forms.Label();
            lblBatchSize = new System.Windows.Forms.Label();
            lblInformation = new System.Windows.Forms.Label();
            label8 = new System.Windows.Forms.Label();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.officeTheme = new Telerik.WinControls.Themes.Office2010SilverTheme();
            this.imgListSmall = new System.Windows.Forms.ImageList(this.components);
            this.radPageView1 = new Telerik.WinControls.UI.RadPageView();
            this.radPageViewPage2 = new Telerik.WinControls.UI.RadPageViewPage();
            this.rgpbxServiceNameSetup = new Telerik.WinControls.UI.RadGroupBox();
            this.button1 = new System.Windows.Forms.Button();
            this.lvwEvents = new System.Windows.Forms.ListView();
            this.clmEntry = new System.Windows.Forms.ColumnHeader();
            this.ctmHeader = new System.Windows.Forms.ColumnHeader();
            this.radPageViewPage3 = new Telerik.WinControls.UI.RadPageViewPage();
            this.ctlLicense = new ALVORIA.CrmDataProvider.UserControls.ucLicenseInfo();
            this.radPageViewPage6 = new Telerik.WinControls.UI.RadPageViewPage();
            this.radPageViewPage1 = new Telerik.WinControls.UI.RadPageViewPage();
            this.ctlCRM5Connection = new ALVORIA.CrmDataProvider.UserControls.ConnectionControlCRM5();
            this.grpBxServiceSettings = new Telerik.WinControls.UI.RadGroupBox();
            this.chkDebug = new System.Windows.Forms.CheckBox();
            this.updBatchSize = new System.Windows.Forms.NumericUpDown();
            this.lblserviceUpdatePermission = new System.Windows.Forms.Label();
            this.btnSelectLogPath = new System.Windows.Forms.Button();
            this.txtLogPath = new System.Windows.Forms.TextBox();
            this.lblLogPath = new System.Windows.Forms.Label();
            this.rgpbxServiceStatus = new Telerik.WinControls.UI.RadGroupBox();
            this.lblValues = new System.Windows.Forms.Label();
            this.lblKeys = new System.Windows.Forms.Label();
            this.btnConfirmServiceName = new System.Windows.Forms.Button();
            this.txtServiceName = new System.Windows.Forms.TextBox();
            this.lblServiceName = new System.Windows.Forms.Label();
            this.lblServiceState = new System.Windows.Forms.Label();
            this.lblCaption = new System.Windows.Forms.Label();
            lblNotice = new System.Windows.Forms.Label();
            pixelLine = new System.Windows.Forms.Label();
            grpbxAdvancedSettings = new Telerik.WinControls.UI.RadGroupBox();
            this.chkTimeLimit = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.chkClearInitialData = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.chkReuseTransformedData = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.chkTerminateOnError = new System.Windows.Forms.CheckBox();
            this.label15 = new System.Windows.Forms.Label();
            this.pnlTimeslot = new System.Windows.Forms.Panel();
            dtpkTimeSelect = new System.Windows.Forms.DateTimePicker();
            this.dtpkEndTime = new System.Windows.Forms.DateTimePicker();
            dtimeUpdate = new System.Windows.Forms.DateTimePicker();
            label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.radPageView1)).BeginInit();
            this.radPageView1.SuspendLayout();
            this.radPageViewPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rgpbxServiceNameSetup)).BeginInit();
            this.rgpbxServiceNameSetup.SuspendLayout();
            this.lvwEvents.SuspendLayout();
            this.radPageViewPage3.SuspendLayout();
            this.radPageViewPage6.SuspendLayout();
            this.radPageViewPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpBxServiceSettings)).BeginInit();
            this.grpBxServiceSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updBatchSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgpbxServiceStatus)).BeginInit();
            this.rgpbxServiceStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(grpbxAdvancedSettings)).BeginInit();
            grpbxAdvancedSettings.SuspendLayout();
            this.pnlTimeslot.SuspendLayout();
            this.SuspendLayout();
            // 
            // dtpkTimeSelect
            // 
            dtpkTimeSelect.Enabled = false;
            dtpkTimeSelect.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            dtpkTimeSelect.Location = new System.Drawing.Point(200, 15);
            dtpkTimeSelect.Name = "dtpkTimeSelect";
            dtpkTimeSelect.ShowUpDown = true;
            dtpkTimeSelect.Size = new System.Drawing.Size(126, 20);
            dtpkTimeSelect.TabIndex = 1;
            dtpkTimeSelect.ValueChanged += new System.EventHandler(this.dtpTimeSelect_ValueChanged);
            // 
            // lblTimeSelect
            // 
            lblTimeSelect.AutoSize = true;
            lblTimeSelect.Location = new System.Drawing.Point(113, 18);
            lblTimeSelect.Name = "lblTimeSelect";
            lblTimeSelect.Size = new System.Drawing.Size(70, 13);
            lblTimeSelect.TabIndex = 7;
            lblTimeSelect.Text = "Upload from:";
            // 
            // lblPermission
            // 
            lblPermission.AutoSize = true;
            lblPermission.Location = new System.Drawing.Point(248, 339);
            lblPermission.Name = "lblPermission";
            lblPermission.Size = new System.Drawing.Size(0, 13);
            lblPermission.TabIndex = 9;
            // 
            // lblBatchDescribe
            // 
            lblBatchDescribe.AutoSize = true;
            lblBatchDescribe.Location = new System.Drawing.Point(174, 71);
            lblBatchDescribe.Name = "lblBatchDescribe";
            lblBatchDescribe.Size = new System.Drawing.Size(452, 13);
            lblBatchDescribe.TabIndex = 9;
            lblBatchDescribe.Text = "Specifies the number of records that can be included within one batch during trans" +
    "formation and upload.";
            // 
            // lblBatchSize
            // 
            lblBatchSize.AutoSize = true;
            lblBatchSize.Location = new System.Drawing.Point(111, 52);
            lblBatchSize.Name = "lblBatchSize";
            lblBatchSize.Size = new System.Drawing.Size(57, 13);
            lblBatchSize.TabIndex = 9;
            lblBatchSize.Text = "Batch Size";
            lblBatchSize.Visible = false;
            // 
            // lblInformation
            // 
            lblInformation.AutoSize = true;
            lblInformation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic) 
            | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblInformation.Location = new System.Drawing.Point(8, 43);
            lblInformation.Name = "lblInformation";
            lblInformation.Size = new System.Drawing.Size(426, 13);
            lblInformation.TabIndex = 9;
            lblInformation.Text = "-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -" +
    "  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - ";
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(8, 219);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(426, 13);
            label8.TabIndex = 9;
            label8.Text = "-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -" +
    "  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - ";
            // 
            // officeTheme
            // 
            this.officeTheme.AllowTransparency = true;
            this.officeTheme.LightnessBalance = 255;
            this.officeTheme.ThemeElementsOpacity = 101;
            // 
            // imgListSmall
            // 
            this.imgListSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListSmall.ImageStream")));
            this.imgListSmall.TransparentColor = System.Drawing.Color.Transparent;
            this.imgListSmall.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imgListSmall.ImageSize = new System.Drawing.Size(32, 32);
            this.imgListSmall.Images.SetKeyName(0, "hourglass.png");
            this.imgListSmall.Images.SetKeyName(1, "database_refresh.png");
            this.imgListSmall.Images.SetKeyName(2, "off.png");
            this.imgListSmall.Images.SetKeyName(3, "check.png");
            this.imgListSmall.Images.SetKeyName(4, "warning.png");
            this.imgListSmall.Images.SetKeyName(5, "delete.png");
            // 
            // radPageView1
            // 
            this.radPageView1.Controls.Add(this.radPageViewPage2);
            this.radPageView1.Controls.Add(this.radPageViewPage3);
            this.radPageView1.Controls.Add(this.radPageViewPage6);
            this.radPageView1.Controls.Add(this.radPageViewPage1);
            this.radPageView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radPageView1.Location = new System.Drawing.Point(0, 0);
            this.radPageView1.Name = "radPageView1";
            this.radPageView1.SelectedPage = this.radPageViewPage2;
            this.radPageView1.ShowItemCloseButton = true;
            this.radPageView1.Size = new System.Drawing.Size(744, 567);
            this.radPageView1.ThemeName = "Office2010Silver";
            this.radPageView1.SelectedPageChanged += new System.EventHandler(this.radPageView1_SelectedPageChanged);
            // 
            // radPageViewPage2
            // 
            this.radPageViewPage2.Controls.Add(this.grpBxServiceSettings);
            this.radPageViewPage2.Controls.Add(this.rgpbxServiceNameSetup);
            this.radPageViewPage2.Controls.Add(lblPermission);
            this.radPageViewPage2.ItemSize = new System.Drawing.SizeF(82F, 28F);
            this.radPageViewPage2.Location = new System.Drawing.Point(10, 37);
            this.radPageViewPage2.Name = "radPageViewPage2";
            this.radPageViewPage2.Padding = new System.Windows.Forms.Padding(3);
            this.radPageViewPage2.Size = new System.Drawing.Size(723, 519);
            this.radPageViewPage2.Text = "Service Setup";
            // 
            // rgpbxServiceNameSetup
            // 
            this.rgpbxServiceNameSetup.Controls.Add(this.button1);
            this.rgpbxServiceNameSetup.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.rgpbxServiceNameSetup.FooterImageIndex = -1;
            this.rgpbxServiceNameSetup.FooterTextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.rgpbxServiceNameSetup.HeaderAlignment = Telerik.WinControls.UI.HeaderAlignment.Left;
            this.rgpbxServiceNameSetup.HeaderImageIndex = -1;
            this.rgpbxServiceNameSetup.HeaderMargin = new System.Windows.Forms.Padding(0);
            this.rgpbxServiceNameSetup.HeaderText = "Specify a Unique Name for the Service";
            this.rgpbxServiceNameSetup.Location = new System.Drawing.Point(3, 428);
            this.rgpbxServiceNameSetup.Name = "rgpbxServiceNameSetup";
            this.rgpbxServiceNameSetup.Size = new System.Drawing.Size(717, 88);
            this.rgpbxServiceNameSetup.TabIndex = 16;
            this.rgpbxServiceNameSetup.Text = "Specify a Unique Name for the Service";
            this.rgpbxServiceNameSetup.ThemeName = "Office2010Silver";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(244, 46);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(232, 23);
            this.button1.TabIndex = 12;
            this.button1.Text = "Verify and Configure Service Settings";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.btnVerifyServiceName_Click);
            // 
            // lvwEvents
            // 
            this.lvwEvents.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clmEntry,
            this.ctmHeader});
            this.lvwEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwEvents.FullRowSelect = true;
            this.lvwEvents.Location = new System.Drawing.Point(3, 3);
            this.lvwEvents.MultiSelect = false;
            this.lvwEvents.Name = "lvwEvents";
            this.lvwEvents.Size = new System.Drawing.Size(717, 513);
            this.lvwEvents.SmallImageList = this.imgListSmall;
            this.lvwEvents.TabIndex = 15;
            this.lvwEvents.UseCompatibleStateImageBehavior = false;
            this.lvwEvents.View = System.Windows.Forms.View.Details;
            this.lvwEvents.DoubleClick += new System.EventHandler(this.lvwEvents_DoubleClick);
            // 
            // clmEntry
            // 
            this.clmEntry.Text = "Entry";
            this.clmEntry.Width = 480;
            // 
            // ctmHeader
            // 
            this.ctmHeader.Text = "Time";
            this.ctmHeader.Width = 150;
            // 
            // radPageViewPage3
            // 
            this.radPageViewPage3.Controls.Add(this.ctlLicense);
            this.radPageViewPage3.ItemSize = new System.Drawing.SizeF(146F, 28F);
            this.radPageViewPage3.Location = new System.Drawing.Point(10, 37);
            this.radPageViewPage3.Name = "radPageViewPage3";
            this.radPageViewPage3.Size = new System.Drawing.Size(723, 519);
            this.radPageViewPage3.Text = "Software Activation";
            // 
            // ctlLicense
            // 
            this.ctlLicense.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlLicense.Location = new System.Drawing.Point(0, 0);
            this.ctlLicense.Name = "ctlLicense";
            this.ctlLicense.Size = new System.Drawing.Size(723, 519);
            this.ctlLicense.TabIndex = 0;
            // 
            // radPageViewPage6
            // 
            this.radPageViewPage6.Controls.Add(this.lvwEvents);
            this.radPageViewPage6.Controls.Add(this.rgpbxServiceStatus);
            this.radPageViewPage6.ItemSize = new System.Drawing.SizeF(115F, 28F);
            this.radPageViewPage6.Location = new System.Drawing.Point(10, 37);
            this.radPageViewPage6.Name = "radPageViewPage6";
            this.radPageViewPage6.Size = new System.Drawing.Size(723, 519);
            this.radPageViewPage6.Text = "Service Monitor";
            // 
            // radPageViewPage1
            // 
            this.radPageViewPage1.Controls.Add(this.ctlCRM5Connection);
            this.radPageViewPage1.ItemSize = new System.Drawing.SizeF(128F, 28F);
            this.radPageViewPage1.Location = new System.Drawing.Point(10, 37);
            this.radPageViewPage1.Name = "radPageViewPage1";
            this.radPageViewPage1.Size = new System.Drawing.Size(723, 519);
            this.radPageViewPage1.Text = "CRM Connection";
            // 
            // ctlCRM5Connection
            // 
            this.ctlCRM5Connection.PresetServerName = "https://{your_crm_server}";
            this.ctlCRM5Connection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlCRM5Connection.Location = new System.Drawing.Point(0, 0);
            this.ctlCRM5Connection.Name = "ctlCRM5Connection";
            this.ctlCRM5Connection.Size = new System.Drawing.Size(723, 519);
            this.ctlCRM5Connection.TabIndex = 0;
            // 
            // grpBxServiceSettings
            // 
            this.grpBxServiceSettings.Controls.Add(this.chkDebug);
            this.grpBxServiceSettings.Controls.Add(this.updBatchSize);
            this.grpBxServiceSettings.Controls.Add(this.lblserviceUpdatePermission);
            this.grpBxServiceSettings.Controls.Add(lblBatchDescribe);
            this.grpBxServiceSettings.Controls.Add(lblBatchSize);
            this.grpBxServiceSettings.Controls.Add(this.btnSelectLogPath);
            this.grpBxServiceSettings.Controls.Add(this.txtLogPath);
            this.grpBxServiceSettings.Controls.Add(this.lblLogPath);
            this.grpBxServiceSettings.Controls.Add(this.btnConfirmServiceName);
            this.grpBxServiceSettings.Controls.Add(this.txtServiceName);
            this.grpBxServiceSettings.Controls.Add(this.lblServiceName);
            this.grpBxServiceSettings.Controls.Add(this.lblServiceState);
            this.grpBxServiceSettings.Controls.Add(this.lblCaption);
            this.grpBxServiceSettings.Controls.Add(lblNotice);
            this.grpBxServiceSettings.Controls.Add(pixelLine);
            this.grpBxServiceSettings.Controls.Add(grpbxAdvancedSettings);
            this.grpBxServiceSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpBxServiceSettings.Enabled = false;
            this.grpBxServiceSettings.FooterImageIndex = -1;
            this.grpBxServiceSettings.FooterTextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.grpBxServiceSettings.HeaderAlignment = Telerik.WinControls.UI.HeaderAlignment.Left;
            this.grpBxServiceSettings.HeaderImageIndex = -1;
            this.grpBxServiceSettings.HeaderMargin = new System.Windows.Forms.Padding(0);
            this.grpBxServiceSettings.HeaderText = "Service Settings";
            this.grpBxServiceSettings.Location = new System.Drawing.Point(0, 0);
            this.grpBxServiceSettings.Name = "grpBxServiceSettings";
            this.grpBxServiceSettings.Size = new System.Drawing.Size(723, 519);
            this.grpBxServiceSettings.TabIndex = 0;
            this.grpBxServiceSettings.Text = "Service Settings";
            this.grpBxServiceSettings.ThemeName = "Office2010Silver";
            // 
            // chkDebug
            // 
            this.chkDebug.AutoSize = true;
            this.chkDebug.Location = new System.Drawing.Point(177, 95);
            this.chkDebug.Name = "chkDebug";
            this.chkDebug.Size = new System.Drawing.Size(190, 17);
            this.chkDebug.TabIndex = 21;
            this.chkDebug.Text = "Debug mode (maintain service history)";
            this.chkDebug.UseVisualStyleBackColor = true;
            this.chkDebug.CheckedChanged += new System.EventHandler(this.chkDebug_CheckedChanged);
            // 
            // updBatchSize
            // 
            this.updBatchSize.Location = new System.Drawing.Point(296, 49);
            this.updBatchSize.Maximum = new decimal(new int[] {
            250,
            0,
            0,
            0});
            this.updBatchSize.Minimum = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.updBatchSize.Name = "updBatchSize";
            this.updBatchSize.Size = new System.Drawing.Size(50, 20);
            this.updBatchSize.TabIndex = 20;
            this.updBatchSize.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.updBatchSize.Visible = false;
            this.updBatchSize.ValueChanged += new System.EventHandler(this.updBatchSize_ValueChanged);
            // 
            // lblserviceUpdatePermission
            // 
            lblserviceUpdatePermission.AutoSize = true;
            lblserviceUpdatePermission.Location = new System.Drawing.Point(156, 339);
            lblserviceUpdatePermission.Name = "lblserviceUpdatePermission";
            lblserviceUpdatePermission.Size = new System.Drawing.Size(88, 13);
            lblserviceUpdatePermission.TabIndex = 1;
            lblserviceUpdatePermission.Text = "Update Execution";
            // 
            // btnSelectLogPath
            // 
            this.btnSelectLogPath.Location = new System.Drawing.Point(593, 18);
            this.btnSelectLogPath.Name = "btnSelectLogPath";
            this.btnSelectLogPath.Size = new System.Drawing.Size(92, 22);
            this.btnSelectLogPath.TabIndex = 19;
            this.btnSelectLogPath.Text = "Set Log Path";
            this.btnSelectLogPath.UseVisualStyleBackColor = true;
            this.btnSelectLogPath.Click += new System.EventHandler(this.btnSelectLogPath_Click);
            // 
            // txtLogPath
            // 
            this.txtLogPath.BackColor = System.Drawing.Color.White;
            this.txtLogPath.Location = new System.Drawing.Point(177, 21);
            this.txtLogPath.Name = "txtLogPath";
            this.txtLogPath.Size = new System.Drawing.Size(409, 20);
            this.txtLogPath.TabIndex = 4;
            this.txtLogPath.TextChanged += new System.EventHandler(this.txtLogPath_TextChanged);
            // 
            // lblLogPath
            // 
            this.lblLogPath.AutoSize = true;
            this.lblLogPath.Location = new System.Drawing.Point(125, 24);
            this.lblLogPath.Name = "lblLogPath";
            this.lblLogPath.Size = new System.Drawing.Size(44, 13);
            this.lblLogPath.TabIndex = 3;
            this.lblLogPath.Text = "Log Path";
            // 
            // rgpbxServiceStatus
            // 
            this.rgpbxServiceStatus.Controls.Add(this.lblValues);
            this.rgpbxServiceStatus.Controls.Add(this.lblKeys);
            this.rgpbxServiceStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.rgpbxServiceStatus.FooterImageIndex = -1;
            this.rgpbxServiceStatus.FooterTextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.rgpbxServiceStatus.HeaderAlignment = Telerik.WinControls.UI.HeaderAlignment.Left;
            this.rgpbxServiceStatus.HeaderImageIndex = -1;
            this.rgpbxServiceStatus.HeaderMargin = new System.Windows.Forms.Padding(0);
            this.rgpbxServiceStatus.HeaderText = "Service Status";
            this.rgpbxServiceStatus.Location = new System.Drawing.Point(0, 361);
            this.rgpbxServiceStatus.Name = "rgpbxServiceStatus";
            this.rgpbxServiceStatus.Size = new System.Drawing.Size(723, 158);
            this.rgpbxServiceStatus.TabIndex = 17;
            this.rgpbxServiceStatus.Text = "Service Status";
            this.rgpbxServiceStatus.ThemeName = "Office2010Silver";
            // 
            // lblValues
            // 
            this.lblValues.AutoSize = true;
            this.lblValues.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.lblValues.Location = new System.Drawing.Point(324, 20);
            this.lblValues.Name = "lblValues";
            this.lblValues.Size = new System.Drawing.Size(0, 13);
            this.lblValues.TabIndex = 1;
            // 
            // lblKeys
            // 
            this.lblKeys.AutoSize = true;
            this.lblKeys.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblKeys.Location = new System.Drawing.Point(173, 20);
            this.lblKeys.Name = "lblKeys";
            this.lblKeys.Size = new System.Drawing.Size(0, 13);
            this.lblKeys.TabIndex = 0;
            // 
            // btnConfirmServiceName
            // 
            this.btnConfirmServiceName.Location = new System.Drawing.Point(595, 143);
            this.btnConfirmServiceName.Name = "btnConfirmServiceName";
            this.btnConfirmServiceName.Size = new System.Drawing.Size(121, 23);
            this.btnConfirmServiceName.TabIndex = 14;
            this.btnConfirmServiceName.Text = "Set Service Name";
            this.btnConfirmServiceName.UseVisualStyleBackColor = true;
            // 
            // txtServiceName
            // 
            this.txtServiceName.Location = new System.Drawing.Point(177, 144);
            this.txtServiceName.Name = "txtServiceName";
            this.txtServiceName.ReadOnly = true;
            this.txtServiceName.Size = new System.Drawing.Size(290, 20);
            this.txtServiceName.TabIndex = 13;
            // 
            // lblServiceName
            // 
            this.lblServiceName.AutoSize = true;
            this.lblServiceName.Location = new System.Drawing.Point(103, 148);
            this.lblServiceName.Name = "lblServiceName";
            this.lblServiceName.Size = new System.Drawing.Size(66, 13);
            this.lblServiceName.TabIndex = 3;
            this.lblServiceName.Text = "Service Name";
            // 
            // lblServiceState
            // 
            this.lblServiceState.AutoSize = true;
            this.lblServiceState.Location = new System.Drawing.Point(175, 307);
            this.lblServiceState.Name = "lblServiceState";
            this.lblServiceState.Size = new System.Drawing.Size(0, 13);
            this.lblServiceState.TabIndex = 2;
            // 
            // lblCaption
            // 
            this.lblCaption.AutoSize = true;
            this.lblCaption.Location = new System.Drawing.Point(173, 113);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(414, 13);
            this.lblCaption.TabIndex = 3;
            this.lblCaption.Text = "Automatic reload of the service on configuration changes may require a manual car" +
    "e :)";
            // 
            // lblNotice
            // 
            lblNotice.AutoSize = true;
            lblNotice.Location = new System.Drawing.Point(176, 176);
            lblNotice.Name = "lblNotice";
            lblNotice.Size = new System.Drawing.Size(275, 13);
            lblNotice.TabIndex = 16;
            lblNotice.Text = "Specified Service name already exists within the registry.";
            lblNotice.Visible = false;
            // 
            // pixelLine
            // 
            pixelLine.AutoSize = true;
            pixelLine.Location = new System.Drawing.Point(8, 207);
            pixelLine.Name = "pixelLine";
            pixelLine.Size = new System.Drawing.Size(426, 13);
            pixelLine.TabIndex = 6;
            pixelLine.Text = "-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -" +
    "  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  - ";
            // 
            // grpbxAdvancedSettings
            // 
            grpbxAdvancedSettings.Controls.Add(this.pnlTimeslot);
            grpbxAdvancedSettings.Controls.Add(this.chkTimeLimit);
            grpbxAdvancedSettings.Controls.Add(this.label2);
            grpbxAdvancedSettings.Controls.Add(this.chkClearInitialData);
            grpbxAdvancedSettings.Controls.Add(label8);
            grpbxAdvancedSettings.Controls.Add(this.label6);
            grpbxAdvancedSettings.Controls.Add(this.label7);
            grpbxAdvancedSettings.Controls.Add(this.label9);
            grpbxAdvancedSettings.Controls.Add(this.label11);
            grpbxAdvancedSettings.Controls.Add(this.chkReuseTransformedData);
            grpbxAdvancedSettings.Controls.Add(this.label13);
            grpbxAdvancedSettings.Controls.Add(this.chkTerminateOnError);
            grpbxAdvancedSettings.Controls.Add(this.label15);
            grpbxAdvancedSettings.Controls.Add(lblInformation);
            grpbxAdvancedSettings.Dock = System.Windows.Forms.DockStyle.Bottom;
            grpbxAdvancedSettings.FooterImageIndex = -1;
            grpbxAdvancedSettings.FooterTextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            grpbxAdvancedSettings.HeaderAlignment = Telerik.WinControls.UI.HeaderAlignment.Left;
            grpbxAdvancedSettings.HeaderImageIndex = -1;
            grpbxAdvancedSettings.HeaderMargin = new System.Windows.Forms.Padding(0);
            grpbxAdvancedSettings.HeaderText = "Advanced Settings";
            grpbxAdvancedSettings.Location = new System.Drawing.Point(0, 185);
            grpbxAdvancedSettings.Name = "grpbxAdvancedSettings";
            grpbxAdvancedSettings.Size = new System.Drawing.Size(723, 334);
            grpbxAdvancedSettings.TabIndex = 18;
            grpbxAdvancedSettings.Text = "Advanced Settings";
            grpbxAdvancedSettings.ThemeName = "Office2010Silver";
            // 
            // chkTimeLimit
            // 
            this.chkTimeLimit.AutoSize = true;
            this.chkTimeLimit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkTimeLimit.Location = new System.Drawing.Point(8, 18);
            this.chkTimeLimit.Name = "chkTimeLimit";
            this.chkTimeLimit.Size = new System.Drawing.Size(102, 17);
            this.chkTimeLimit.TabIndex = 10;
            this.chkTimeLimit.Text = "Enable time limit";
            this.chkTimeLimit.UseVisualStyleBackColor = true;
            this.chkTimeLimit.CheckedChanged += new System.EventHandler(this.cbxStartTime_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(174, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(399, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Specifies a time to stop processing the transformation. The transformation will r" +
    "esume at the start time.";
            // 
            // chkClearInitialData
            // 
            this.chkClearInitialData.AutoSize = true;
            this.chkClearInitialData.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkClearInitialData.Location = new System.Drawing.Point(8, 112);
            this.chkClearInitialData.Name = "chkClearInitialData";
            this.chkClearInitialData.Size = new System.Drawing.Size(209, 17);
            this.chkClearInitialData.TabIndex = 11;
            this.chkClearInitialData.Text = "Clear imported data before transforming";
            this.chkClearInitialData.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(174, 137);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(389, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Select this option if you want to clear the imported data (e.g. after error) and" +
    " the data should be re-imported from the original source.";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(174, 163);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(93, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "Transformed data";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(174, 182);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(483, 13);
            this.label9.TabIndex = 12;
            this.label9.Text = "Select this option if you want the transformation to use already transformed data" +
    " instead of transforming it again from the imported data.";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(174, 201);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(452, 13);
            this.label11.TabIndex = 12;
            this.label11.Text = "The importer will stop after the first error and you need to re-import the data o" +
    "r edit the existing data before it can be transformed any further.";
            // 
            // chkReuseTransformedData
            // 
            this.chkReuseTransformedData.AutoSize = true;
            this.chkReuseTransformedData.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkReuseTransformedData.Location = new System.Drawing.Point(8, 160);
            this.chkReuseTransformedData.Name = "chkReuseTransformedData";
            this.chkReuseTransformedData.Size = new System.Drawing.Size(132, 17);
            this.chkReuseTransformedData.TabIndex = 11;
            this.chkReuseTransformedData.Text = "Reuse transformed data";
            this.chkReuseTransformedData.UseVisualStyleBackColor = true;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(174, 91);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(71, 13);
            this.label13.TabIndex = 13;
            this.label13.Text = "Additional data";
            // 
            // chkTerminateOnError
            // 
            this.chkTerminateOnError.AutoSize = true;
            this.chkTerminateOnError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkTerminateOnError.Location = new System.Drawing.Point(8, 66);
            this.chkTerminateOnError.Name = "chkTerminateOnError";
            this.chkTerminateOnError.Size = new System.Drawing.Size(141, 17);
            this.chkTerminateOnError.TabIndex = 11;
            this.chkTerminateOnError.Text = "Terminate upon Error";
            this.chkTerminateOnError.UseVisualStyleBackColor = true;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(174, 69);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(288, 13);
            this.label15.TabIndex = 14;
            this.label15.Text = "Flag to indicate that the process should be interrupted upon error.";
            // 
            // pnlTimeslot
            // 
            this.pnlTimeslot.Controls.Add(this.dtpkEndTime);
            this.pnlTimeslot.Controls.Add(lblTimeSelect);
            this.pnlTimeslot.Controls.Add(dtpkTimeSelect);
            this.pnlTimeslot.Controls.Add(dtimeUpdate);
            this.pnlTimeslot.Controls.Add(label1);
            this.pnlTimeslot.Controls.Add(this.label3);
            this.pnlTimeslot.Controls.Add(label4);
            this.pnlTimeslot.Controls.Add(label5);
            this.pnlTimeslot.Location = new System.Drawing.Point(181, 1);
            this.pnlTimeslot.Name = "pnlTimeslot";
            this.pnlTimeslot.Size = new System.Drawing.Size(542, 47);
            this.pnlTimeslot.TabIndex = 15;
            // 
            // dtpkEndTime
            // 
            this.dtpkEndTime.Enabled = false;
            this.dtpkEndTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtpkEndTime.Location = new System.Drawing.Point(409, 15);
            this.dtpkEndTime.Name = "dtpkEndTime";
            this.dtpkEndTime.ShowUpDown = true;
            this.dtpkEndTime.Size = new System.Drawing.Size(128, 20);
            this.dtpkEndTime.TabIndex = 8;
            // 
            // dtimeUpdate
            // 
            dtimeUpdate.CustomFormat = "hh:mm \'hr\'";
            dtimeUpdate.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            dtimeUpdate.Location = new System.Drawing.Point(92, 3);
            dtimeUpdate.Name = "dtimeUpdate";
            dtimeUpdate.ShowUpDown = true;
            dtimeUpdate.Size = new System.Drawing.Size(109, 20);
            dtimeUpdate.TabIndex = 14;
            dtimeUpdate.Visible = false;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(3, 3);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(83, 13);
            label1.TabIndex = 13;
            label1.Text = "Update Interval";
            label1.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(336, 18);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(67, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Upload until:";
            this.label3.Click += new System.EventHandler(this.dtpTimeSelect_ValueChanged);
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(318, 26);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(0, 13);
            label4.TabIndex = 2;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(0, 0);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(0, 13);
            label5.TabIndex = 12;
            // 
            // ucServiceSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.Controls.Add(this.radPageView1);
            this.Name = "ucServiceSetup";
            this.Size = new System.Drawing.Size(744, 567);
            ((System.ComponentModel.ISupportInitialize)(this.radPageView1)).EndInit();
            this.radPageView1.ResumeLayout(false);
            this.radPageViewPage2.ResumeLayout(false);
            this.radPageViewPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rgpbxServiceNameSetup)).EndInit();
            this.rgpbxServiceNameSetup.ResumeLayout(false);
            this.rgpbxServiceNameSetup.PerformLayout();
            this.lvwEvents.ResumeLayout(false);
            this.radPageViewPage3.ResumeLayout(false);
            this.radPageViewPage6.ResumeLayout(false);
            this.radPageViewPage6.PerformLayout();
            this.radPageViewPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpBxServiceSettings)).EndInit();
            this.grpBxServiceSettings.ResumeLayout(false);
            this.grpBxServiceSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updBatchSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgpbxServiceStatus)).EndInit();
            this.rgpbxServiceStatus.ResumeLayout(false);
            this.rgpbxServiceStatus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(grpbxAdvancedSettings)).EndInit();
            grpbxAdvancedSettings.ResumeLayout(false);
            grpbxAdvancedSettings.PerformLayout();
            this.pnlTimeslot.ResumeLayout(false);
            this.pnlTimeslot.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        #region Telerik Themes
        private Telerik.WinControls.Themes.Office2010SilverTheme officeTheme;
        #endregion
        #region Telerik PageView
        private RadPageView radPageView1;
        private RadPageViewPage radPageViewPage2;
        private RadPageViewPage radPageViewPage3;
        private ALVORIA.CrmDataProvider.UserControls.ucLicenseInfo ctlLicense;
        private RadPageViewPage radPageViewPage1;
        private ALVORIA.CrmDataProvider.UserControls.ConnectionControlCRM5 ctlCRM5Connection;
        private RadGroupBox grpBxServiceSettings;
        private RadGroupBox rgpbxServiceNameSetup;
        private System.Windows.Forms.Button button1;
        private RadPageViewPage radPageViewPage6;
        private System.Windows.Forms.Label lblValues;
        private System.Windows.Forms.Label lblKeys;
        #endregion
        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.Button btnConfirmServiceName;
        private System.Windows.Forms.TextBox txtServiceName;
        private System.Windows.Forms.Label lblServiceName;
        private System.Windows.Forms.Label lblServiceState;
        private System.Windows.Forms.ListView lvwEvents;
        private System.Windows.Forms.ColumnHeader clmEntry;
        private System.Windows.Forms.ColumnHeader ctmHeader;
        private System.Windows.Forms.Label lblLogPath;
        private System.Windows.Forms.TextBox txtLogPath;
        private RadGroupBox rgpbxServiceStatus;
        private System.Windows.Forms.Button btnSelectLogPath;
        private System.Windows.Forms.NumericUpDown updBatchSize;
        private System.Windows.Forms.Label lblserviceUpdatePermission;
        private System.Windows.Forms.CheckBox chkDebug;
        private System.Windows.Forms.DateTimePicker dtpkTimeSelect;
        private System.Windows.Forms.DateTimePicker dtpkEndTime;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ImageList imgListSmall;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox chkClearInitialData;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox chkReuseTransformedData;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.CheckBox chkTerminateOnError;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.CheckBox chkTimeLimit;
        private System.Windows.Forms.Panel pnlTimeslot;
    }
}
