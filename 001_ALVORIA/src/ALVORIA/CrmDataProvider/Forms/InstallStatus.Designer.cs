namespace ALVORIA.CrmDataProvider.Forms
{
    partial class InstallStatus
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallStatus));
            this.panHeader = new System.Windows.Forms.Panel();
            this.panHeaderInfo = new System.Windows.Forms.Panel();
            this.ucHeaderInfo = new ALVORIA.CrmDataProvider.UserControls.InfoListItem2013();
            this.panImageStrip = new System.Windows.Forms.Panel();
            this.panMainView = new System.Windows.Forms.Panel();
            this.btnCustomCMDLine = new ALVORIA.CrmDataProvider.UserControls.SplitButtonForm();
            this.btnCLI = new System.Windows.Forms.Button();
            this.btnIFDRegistration = new System.Windows.Forms.Button();
            this.btnCheckStatus = new System.Windows.Forms.Button();
            this.btnConfig = new System.Windows.Forms.Button();
            this.btnIUC = new System.Windows.Forms.Button();
            this.btnInstall = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.panContent = new System.Windows.Forms.Panel();
            this.panInfoBar = new System.Windows.Forms.Panel();
            this.panProgress = new System.Windows.Forms.Panel();
            this.pbrLoadProgress = new System.Windows.Forms.ProgressBar();
            this.lblStatusDetail = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.panWait = new System.Windows.Forms.Panel();
            this.lviOrganizations = new System.Windows.Forms.ListView();
            this.columnOrganization = new System.Windows.Forms.ColumnHeader();
            this.columnUniqueName = new System.Windows.Forms.ColumnHeader();
            this.columnStatus = new System.Windows.Forms.ColumnHeader();
            this.columnVersion = new System.Windows.Forms.ColumnHeader();
            this.columnCrmVersion = new System.Windows.Forms.ColumnHeader();
            this.columnServerVersion = new System.Windows.Forms.ColumnHeader();
            this.imgStatus = new System.Windows.Forms.ImageList(this.components);
            this.loadTimer = new System.Windows.Forms.Timer(this.components);
            this.panOrgPanel = new System.Windows.Forms.Panel();
            this.panQuickList = new System.Windows.Forms.Panel();
            this.lblQuickOrgList = new System.Windows.Forms.Label();
            this.panQuickOrgSelect = new System.Windows.Forms.Panel();
            this.cbxQuickOrgList = new System.Windows.Forms.ComboBox();
            this.panHeader.SuspendLayout();
            this.panHeaderInfo.SuspendLayout();
            this.panMainView.SuspendLayout();
            this.panContent.SuspendLayout();
            this.panInfoBar.SuspendLayout();
            this.panProgress.SuspendLayout();
            this.panWait.SuspendLayout();
            this.panOrgPanel.SuspendLayout();
            this.panQuickList.SuspendLayout();
            this.panQuickOrgSelect.SuspendLayout();
            this.SuspendLayout();
            // 
            // panHeader
            // 
            this.panHeader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panHeader.BackColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.panHeader.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.panHeader.Controls.Add(this.panHeaderInfo);
            this.panHeader.Controls.Add(this.panImageStrip);
            this.panHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panHeader.Location = new System.Drawing.Point(0, 0);
            this.panHeader.Name = "panHeader";
            this.panHeader.Padding = new System.Windows.Forms.Padding(1);
            this.panHeader.Size = new System.Drawing.Size(931, 76);
            this.panHeader.TabIndex = 0;
            // 
            // panHeaderInfo
            // 
            this.panHeaderInfo.Controls.Add(this.ucHeaderInfo);
            this.panHeaderInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panHeaderInfo.Location = new System.Drawing.Point(1, 1);
            this.panHeaderInfo.Name = "panHeaderInfo";
            this.panHeaderInfo.Padding = new System.Windows.Forms.Padding(2);
            this.panHeaderInfo.Size = new System.Drawing.Size(593, 74);
            this.panHeaderInfo.TabIndex = 2;
            // 
            // ucHeaderInfo
            // 
            this.ucHeaderInfo.BackColor = System.Drawing.Color.Transparent;
            this.ucHeaderInfo.ButtonText = "Button";
            this.ucHeaderInfo.Details = "Select an organization to install, configure or remove the product.";
            this.ucHeaderInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucHeaderInfo.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucHeaderInfo.Header = "Installation Status";
            this.ucHeaderInfo.Image = null;
            this.ucHeaderInfo.InvertColor = true;
            this.ucHeaderInfo.IsChecked = false;
            this.ucHeaderInfo.LinkName = "Link";
            this.ucHeaderInfo.LinkTarget = null;
            this.ucHeaderInfo.LinkVisible = false;
            this.ucHeaderInfo.Location = new System.Drawing.Point(2, 2);
            this.ucHeaderInfo.Name = "ucHeaderInfo";
            this.ucHeaderInfo.OptionChecked = false;
            this.ucHeaderInfo.OptionText = "Option";
            this.ucHeaderInfo.ShowButton = false;
            this.ucHeaderInfo.ShowCheckbox = false;
            this.ucHeaderInfo.ShowOption = false;
            this.ucHeaderInfo.Size = new System.Drawing.Size(589, 70);
            this.ucHeaderInfo.TabIndex = 0;
            this.ucHeaderInfo.Tag2 = null;
            // 
            // panImageStrip
            // 
            this.panImageStrip.BackColor = System.Drawing.Color.Transparent;
            this.panImageStrip.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panImageStrip.BackgroundImage")));
            this.panImageStrip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panImageStrip.Dock = System.Windows.Forms.DockStyle.Right;
            this.panImageStrip.Location = new System.Drawing.Point(594, 1);
            this.panImageStrip.Name = "panImageStrip";
            this.panImageStrip.Size = new System.Drawing.Size(336, 74);
            this.panImageStrip.TabIndex = 1;
            // 
            // panMainView
            // 
            this.panMainView.BackColor = System.Drawing.Color.White;
            this.panMainView.Controls.Add(this.btnCustomCMDLine);
            this.panMainView.Controls.Add(this.btnCLI);
            this.panMainView.Controls.Add(this.btnIFDRegistration);
            this.panMainView.Controls.Add(this.btnCheckStatus);
            this.panMainView.Controls.Add(this.btnConfig);
            this.panMainView.Controls.Add(this.btnIUC);
            this.panMainView.Controls.Add(this.btnInstall);
            this.panMainView.Controls.Add(this.btnClose);
            this.panMainView.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panMainView.Location = new System.Drawing.Point(0, 399);
            this.panMainView.Name = "panMainView";
            this.panMainView.Padding = new System.Windows.Forms.Padding(5, 10, 5, 9);
            this.panMainView.Size = new System.Drawing.Size(931, 42);
            this.panMainView.TabIndex = 1;
            // 
            // btnCustomCMDLine
            // 
            this.btnCustomCMDLine.AutoSize = true;
            this.btnCustomCMDLine.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnCustomCMDLine.DropDownHeight = null;
            this.btnCustomCMDLine.DropDownWidth = null;
            this.btnCustomCMDLine.Location = new System.Drawing.Point(653, 10);
            this.btnCustomCMDLine.Name = "btnCustomCMDLine";
            this.btnCustomCMDLine.Size = new System.Drawing.Size(108, 23);
            this.btnCustomCMDLine.TabIndex = 8;
            this.btnCustomCMDLine.Text = "Configure";
            this.btnCustomCMDLine.UseVisualStyleBackColor = true;
            this.btnCustomCMDLine.Visible = false;
            this.btnCustomCMDLine.Click += new System.EventHandler(this.btnCustomCMDLine_Click);
            // 
            // btnCLI
            // 
            this.btnCLI.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnCLI.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.btnCLI.Location = new System.Drawing.Point(545, 10);
            this.btnCLI.Name = "btnCLI";
            this.btnCLI.Size = new System.Drawing.Size(108, 23);
            this.btnCLI.TabIndex = 7;
            this.btnCLI.Text = "Reinstall Selected";
            this.btnCLI.UseVisualStyleBackColor = true;
            this.btnCLI.Visible = false;
            this.btnCLI.Click += new System.EventHandler(this.btnCLI_Click);
            // 
            // btnIFDRegistration
            // 
            this.btnIFDRegistration.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnIFDRegistration.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.btnIFDRegistration.Location = new System.Drawing.Point(437, 10);
            this.btnIFDRegistration.Name = "btnIFDRegistration";
            this.btnIFDRegistration.Size = new System.Drawing.Size(108, 23);
            this.btnIFDRegistration.TabIndex = 6;
            this.btnIFDRegistration.Text = "IFD Registration";
            this.btnIFDRegistration.UseVisualStyleBackColor = true;
            this.btnIFDRegistration.Click += new System.EventHandler(this.btnIFDRegistration_Click);
            // 
            // btnCheckStatus
            // 
            this.btnCheckStatus.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnCheckStatus.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.btnCheckStatus.Location = new System.Drawing.Point(329, 10);
            this.btnCheckStatus.Name = "btnCheckStatus";
            this.btnCheckStatus.Size = new System.Drawing.Size(108, 23);
            this.btnCheckStatus.TabIndex = 5;
            this.btnCheckStatus.Text = "Command Line";
            this.btnCheckStatus.UseVisualStyleBackColor = true;
            this.btnCheckStatus.Visible = false;
            this.btnCheckStatus.Click += new System.EventHandler(this.btnCheckStatus_Click);
            // 
            // btnConfig
            // 
            this.btnConfig.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnConfig.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.btnConfig.Location = new System.Drawing.Point(221, 10);
            this.btnConfig.Name = "btnConfig";
            this.btnConfig.Size = new System.Drawing.Size(108, 23);
            this.btnConfig.TabIndex = 4;
            this.btnConfig.Text = "Configure";
            this.btnConfig.UseVisualStyleBackColor = true;
            this.btnConfig.Visible = false;
            this.btnConfig.Click += new System.EventHandler(this.btnConfig_Click);
            // 
            // btnIUC
            // 
            this.btnIUC.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnIUC.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.btnIUC.Location = new System.Drawing.Point(113, 10);
            this.btnIUC.Name = "btnIUC";
            this.btnIUC.Size = new System.Drawing.Size(108, 23);
            this.btnIUC.TabIndex = 3;
            this.btnIUC.Text = "Reinstall";
            this.btnIUC.UseVisualStyleBackColor = true;
            this.btnIUC.Visible = false;
            this.btnIUC.Click += new System.EventHandler(this.btnIUC_Click);
            // 
            // btnInstall
            // 
            this.btnInstall.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnInstall.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.btnInstall.Location = new System.Drawing.Point(5, 10);
            this.btnInstall.Name = "btnInstall";
            this.btnInstall.Size = new System.Drawing.Size(108, 23);
            this.btnInstall.TabIndex = 1;
            this.btnInstall.Text = "Install";
            this.btnInstall.UseVisualStyleBackColor = true;
            this.btnInstall.Visible = false;
            this.btnInstall.Click += new System.EventHandler(this.btnInstallUninstall_Click);
            // 
            // btnClose
            // 
            this.btnClose.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnClose.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.btnClose.Location = new System.Drawing.Point(818, 10);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(108, 23);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // panContent
            // 
            this.panContent.BackColor = System.Drawing.Color.White;
            this.panContent.Controls.Add(this.panInfoBar);
            this.panContent.Controls.Add(this.panWait);
            this.panContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panContent.Location = new System.Drawing.Point(0, 111);
            this.panContent.Name = "panContent";
            this.panContent.Padding = new System.Windows.Forms.Padding(8);
            this.panContent.Size = new System.Drawing.Size(931, 288);
            this.panContent.TabIndex = 2;
            // 
            // panInfoBar
            // 
            this.panInfoBar.Controls.Add(this.panProgress);
            this.panInfoBar.Controls.Add(this.lblStatusDetail);
            this.panInfoBar.Controls.Add(this.lblStatus);
            this.panInfoBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panInfoBar.Location = new System.Drawing.Point(8, 8);
            this.panInfoBar.Name = "panInfoBar";
            this.panInfoBar.Size = new System.Drawing.Size(915, 272);
            this.panInfoBar.TabIndex = 3;
            // 
            // panProgress
            // 
            this.panProgress.Controls.Add(this.pbrLoadProgress);
            this.panProgress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panProgress.Location = new System.Drawing.Point(0, 76);
            this.panProgress.Name = "panProgress";
            this.panProgress.Padding = new System.Windows.Forms.Padding(130, 5, 130, 50);
            this.panProgress.Size = new System.Drawing.Size(915, 59);
            this.panProgress.TabIndex = 3;
            // 
            // pbrLoadProgress
            // 
            this.pbrLoadProgress.Dock = System.Windows.Forms.DockStyle.Top;
            this.pbrLoadProgress.ForeColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.pbrLoadProgress.Location = new System.Drawing.Point(130, 5);
            this.pbrLoadProgress.Name = "pbrLoadProgress";
            this.pbrLoadProgress.Size = new System.Drawing.Size(655, 23);
            this.pbrLoadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pbrLoadProgress.TabIndex = 2;
            // 
            // lblStatusDetail
            // 
            this.lblStatusDetail.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblStatusDetail.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.lblStatusDetail.Location = new System.Drawing.Point(0, 135);
            this.lblStatusDetail.Name = "lblStatusDetail";
            this.lblStatusDetail.Padding = new System.Windows.Forms.Padding(60, 0, 60, 10);
            this.lblStatusDetail.Size = new System.Drawing.Size(915, 137);
            this.lblStatusDetail.TabIndex = 2;
            this.lblStatusDetail.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblStatus.Font = new System.Drawing.Font("Segoe UI", 16F);
            this.lblStatus.Location = new System.Drawing.Point(0, 0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(915, 76);
            this.lblStatus.TabIndex = 0;
            this.lblStatus.Text = "Loading Details ...";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // panWait
            // 
            this.panWait.Controls.Add(this.lviOrganizations);
            this.panWait.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panWait.Location = new System.Drawing.Point(8, 8);
            this.panWait.Name = "panWait";
            this.panWait.Size = new System.Drawing.Size(915, 272);
            this.panWait.TabIndex = 2;
            this.panWait.Visible = false;
            // 
            // lviOrganizations
            // 
            this.lviOrganizations.BackColor = System.Drawing.SystemColors.Window;
            this.lviOrganizations.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnOrganization,
            this.columnUniqueName,
            this.columnStatus,
            this.columnVersion,
            this.columnCrmVersion,
            this.columnServerVersion});
            this.lviOrganizations.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lviOrganizations.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lviOrganizations.FullRowSelect = true;
            this.lviOrganizations.GridLines = true;
            this.lviOrganizations.HideSelection = false;
            this.lviOrganizations.LargeImageList = this.imgStatus;
            this.lviOrganizations.Location = new System.Drawing.Point(0, 0);
            this.lviOrganizations.Name = "lviOrganizations";
            this.lviOrganizations.Size = new System.Drawing.Size(915, 272);
            this.lviOrganizations.SmallImageList = this.imgStatus;
            this.lviOrganizations.TabIndex = 2;
            this.lviOrganizations.UseCompatibleStateImageBehavior = false;
            this.lviOrganizations.View = System.Windows.Forms.View.Details;
            this.lviOrganizations.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.LviOrganizations_ItemSelectionChanged);
            this.lviOrganizations.SelectedIndexChanged += new System.EventHandler(this.LviOrganizations_SelectedIndexChanged);
            // 
            // columnOrganization
            // 
            this.columnOrganization.Text = "Organization";
            this.columnOrganization.Width = 160;
            // 
            // columnUniqueName
            // 
            this.columnUniqueName.Text = "Unique Name";
            this.columnUniqueName.Width = 160;
            // 
            // columnStatus
            // 
            this.columnStatus.Text = "Status";
            this.columnStatus.Width = 240;
            // 
            // columnVersion
            // 
            this.columnVersion.Text = "Version";
            // 
            // columnCrmVersion
            // 
            this.columnCrmVersion.Text = "Last Install Status";
            // 
            // columnServerVersion
            // 
            this.columnServerVersion.Text = "Installed On";
            // 
            // imgStatus
            // 
            this.imgStatus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgStatus.ImageStream")));
            this.imgStatus.TransparentColor = System.Drawing.Color.Transparent;
            this.imgStatus.Images.SetKeyName(0, "installed.png");
            // 
            // loadTimer
            // 
            this.loadTimer.Tick += new System.EventHandler(this.LoadTimer_Tick);
            // 
            // panOrgPanel
            // 
            this.panOrgPanel.BackColor = System.Drawing.Color.White;
            this.panOrgPanel.Controls.Add(this.panQuickList);
            this.panOrgPanel.Controls.Add(this.panQuickOrgSelect);
            this.panOrgPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.panOrgPanel.Location = new System.Drawing.Point(0, 76);
            this.panOrgPanel.Name = "panOrgPanel";
            this.panOrgPanel.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.panOrgPanel.Size = new System.Drawing.Size(931, 35);
            this.panOrgPanel.TabIndex = 3;
            this.panOrgPanel.Visible = false;
            // 
            // panQuickList
            // 
            this.panQuickList.Controls.Add(this.lblQuickOrgList);
            this.panQuickList.Dock = System.Windows.Forms.DockStyle.Right;
            this.panQuickList.Location = new System.Drawing.Point(503, 4);
            this.panQuickList.Name = "panQuickList";
            this.panQuickList.Size = new System.Drawing.Size(144, 31);
            this.panQuickList.TabIndex = 1;
            // 
            // lblQuickOrgList
            // 
            this.lblQuickOrgList.AutoSize = true;
            this.lblQuickOrgList.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblQuickOrgList.Location = new System.Drawing.Point(5, 11);
            this.lblQuickOrgList.Name = "lblQuickOrgList";
            this.lblQuickOrgList.Size = new System.Drawing.Size(132, 13);
            this.lblQuickOrgList.TabIndex = 1;
            this.lblQuickOrgList.Text = "Quick organization select:";
            // 
            // panQuickOrgSelect
            // 
            this.panQuickOrgSelect.Controls.Add(this.cbxQuickOrgList);
            this.panQuickOrgSelect.Dock = System.Windows.Forms.DockStyle.Right;
            this.panQuickOrgSelect.Location = new System.Drawing.Point(647, 4);
            this.panQuickOrgSelect.Name = "panQuickOrgSelect";
            this.panQuickOrgSelect.Padding = new System.Windows.Forms.Padding(2, 8, 8, 0);
            this.panQuickOrgSelect.Size = new System.Drawing.Size(284, 31);
            this.panQuickOrgSelect.TabIndex = 0;
            // 
            // cbxQuickOrgList
            // 
            this.cbxQuickOrgList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbxQuickOrgList.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.cbxQuickOrgList.FormattingEnabled = true;
            this.cbxQuickOrgList.Location = new System.Drawing.Point(2, 8);
            this.cbxQuickOrgList.Name = "cbxQuickOrgList";
            this.cbxQuickOrgList.Size = new System.Drawing.Size(274, 21);
            this.cbxQuickOrgList.TabIndex = 1;
            this.cbxQuickOrgList.SelectedIndexChanged += new System.EventHandler(this.CbxQuickOrgList_SelectedValueChanged);
            // 
            // InstallStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(931, 441);
            this.Controls.Add(this.panContent);
            this.Controls.Add(this.panOrgPanel);
            this.Controls.Add(this.panMainView);
            this.Controls.Add(this.panHeader);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "InstallStatus";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Plugin Installer version PlugIn installer ";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InstallStatus_FormClosing);
            this.panHeader.ResumeLayout(false);
            this.panHeaderInfo.ResumeLayout(false);
            this.panMainView.ResumeLayout(false);
            this.panMainView.PerformLayout();
            this.panContent.ResumeLayout(false);
            this.panInfoBar.ResumeLayout(false);
            this.panProgress.ResumeLayout(false);
            this.panWait.ResumeLayout(false);
            this.panOrgPanel.ResumeLayout(false);
            this.panQuickList.ResumeLayout(false);
            this.panQuickList.PerformLayout();
            this.panQuickOrgSelect.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panHeader;
        private System.Windows.Forms.Panel panMainView;
        private System.Windows.Forms.Panel panContent;
        private System.Windows.Forms.Button btnInstall;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.ImageList imgStatus;
        private System.Windows.Forms.Button btnIUC;
        private System.Windows.Forms.Button btnConfig;
        private System.Windows.Forms.Panel panWait;
        private System.Windows.Forms.ListView lviOrganizations;
        private System.Windows.Forms.ColumnHeader columnOrganization;
        private System.Windows.Forms.ColumnHeader columnUniqueName;
        private System.Windows.Forms.ColumnHeader columnStatus;
        private System.Windows.Forms.Panel panInfoBar;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Timer loadTimer;
        private System.Windows.Forms.Panel panImageStrip;
        private System.Windows.Forms.Button btnCheckStatus;
        private System.Windows.Forms.Panel panHeaderInfo;
        private System.Windows.Forms.Button btnIFDRegistration;
        private System.Windows.Forms.Label lblStatusDetail;
        private System.Windows.Forms.Panel panOrgPanel;
        private System.Windows.Forms.Panel panQuickOrgSelect;
        private System.Windows.Forms.ComboBox cbxQuickOrgList;
        private System.Windows.Forms.Panel panQuickList;
        private System.Windows.Forms.ColumnHeader columnVersion;
        private System.Windows.Forms.ColumnHeader columnCrmVersion;
        private System.Windows.Forms.ColumnHeader columnServerVersion;
        private System.Windows.Forms.Button btnCLI;
        private System.Windows.Forms.Label lblQuickOrgList;
        private ALVORIA.CrmDataProvider.UserControls.InfoListItem2013 ucHeaderInfo;
        private System.Windows.Forms.Panel panProgress;
        private System.Windows.Forms.ProgressBar pbrLoadProgress;
        private ALVORIA.CrmDataProvider.UserControls.SplitButtonForm btnCustomCMDLine;
    }
}
