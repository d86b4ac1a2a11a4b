namespace ALVORIA.CrmDataProvider.UserControls
{
    partial class ucSPConnection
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelMain = new System.Windows.Forms.Panel();
            this.panelIdp = new System.Windows.Forms.Panel();
            this.groupBoxIdp = new System.Windows.Forms.GroupBox();
            this.textBoxSP2010idp = new System.Windows.Forms.TextBox();
            this.labelSP2010idp = new System.Windows.Forms.Label();
            this.textBoxSP2010idpReceiver = new System.Windows.Forms.TextBox();
            this.labelSP2010idpReceiver = new System.Windows.Forms.Label();
            this.checkBoxSP2010onlineSSO = new System.Windows.Forms.CheckBox();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonSPOptions = new System.Windows.Forms.Button();
            this.buttonSPCheck = new System.Windows.Forms.Button();
            this.buttonSPValidate = new System.Windows.Forms.Button();
            this.panelCredentials = new System.Windows.Forms.Panel();
            this.groupBoxCredentials = new System.Windows.Forms.GroupBox();
            this.labelCredentialsInfo = new System.Windows.Forms.Label();
            this.textBoxSP2010DOMAIN = new System.Windows.Forms.TextBox();
            this.labelSP2010DOMAIN = new System.Windows.Forms.Label();
            this.textBoxSP2010password = new System.Windows.Forms.TextBox();
            this.labelSP2010password = new System.Windows.Forms.Label();
            this.textBoxSP2010username = new System.Windows.Forms.TextBox();
            this.labelSP2010username = new System.Windows.Forms.Label();
            this.checkBoxTryToDetectConnectionType = new System.Windows.Forms.CheckBox();
            this.panelAuthenticationType = new System.Windows.Forms.Panel();
            this.groupBoxAuthenticationType = new System.Windows.Forms.GroupBox();
            this.radioButtonAuthenticationOther = new System.Windows.Forms.RadioButton();
            this.radioButtonAuthenticationNTLM = new System.Windows.Forms.RadioButton();
            this.radioButtonAuthenticationIDP = new System.Windows.Forms.RadioButton();
            this.panelUrl = new System.Windows.Forms.Panel();
            this.panelUrlTextBox = new System.Windows.Forms.Panel();
            this.textBoxSP2010url = new System.Windows.Forms.TextBox();
            this.labelSP2010url = new System.Windows.Forms.Label();
            this.timerRefresh = new System.Windows.Forms.Timer(this.components);
            this.panelMain.SuspendLayout();
            this.panelIdp.SuspendLayout();
            this.groupBoxIdp.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.panelCredentials.SuspendLayout();
            this.groupBoxCredentials.SuspendLayout();
            this.panelAuthenticationType.SuspendLayout();
            this.groupBoxAuthenticationType.SuspendLayout();
            this.panelUrl.SuspendLayout();
            this.panelUrlTextBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.panelIdp);
            this.panelMain.Controls.Add(this.panelButtons);
            this.panelMain.Controls.Add(this.panelCredentials);
            this.panelMain.Controls.Add(this.panelAuthenticationType);
            this.panelMain.Controls.Add(this.panelUrl);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(622, 386);
            this.panelMain.TabIndex = 0;
            // 
            // panelIdp
            // 
            this.panelIdp.Controls.Add(this.groupBoxIdp);
            this.panelIdp.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelIdp.Location = new System.Drawing.Point(0, 182);
            this.panelIdp.Name = "panelIdp";
            this.panelIdp.Padding = new System.Windows.Forms.Padding(3);
            this.panelIdp.Size = new System.Drawing.Size(622, 118);
            this.panelIdp.TabIndex = 7;
            // 
            // groupBoxIdp
            // 
            this.groupBoxIdp.Controls.Add(this.textBoxSP2010idp);
            this.groupBoxIdp.Controls.Add(this.labelSP2010idp);
            this.groupBoxIdp.Controls.Add(this.textBoxSP2010idpReceiver);
            this.groupBoxIdp.Controls.Add(this.labelSP2010idpReceiver);
            this.groupBoxIdp.Controls.Add(this.checkBoxSP2010onlineSSO);
            this.groupBoxIdp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxIdp.Location = new System.Drawing.Point(3, 3);
            this.groupBoxIdp.Name = "groupBoxIdp";
            this.groupBoxIdp.Size = new System.Drawing.Size(616, 112);
            this.groupBoxIdp.TabIndex = 3;
            this.groupBoxIdp.TabStop = false;
            this.groupBoxIdp.Text = "";
            // 
            // textBoxSP2010idp
            // 
            this.textBoxSP2010idp.Location = new System.Drawing.Point(158, 73);
            this.textBoxSP2010idp.Name = "textBoxSP2010idp";
            this.textBoxSP2010idp.Size = new System.Drawing.Size(426, 20);
            this.textBoxSP2010idp.TabIndex = 2;
            // 
            // labelSP2010idp
            // 
            this.labelSP2010idp.AutoSize = true;
            this.labelSP2010idp.Location = new System.Drawing.Point(8, 76);
            this.labelSP2010idp.Name = "labelSP2010idp";
            this.labelSP2010idp.Size = new System.Drawing.Size(72, 13);
            this.labelSP2010idp.TabIndex = 5;
            this.labelSP2010idp.Text = "";
            // 
            // textBoxSP2010idpReceiver
            // 
            this.textBoxSP2010idpReceiver.Enabled = false;
            this.textBoxSP2010idpReceiver.Location = new System.Drawing.Point(158, 47);
            this.textBoxSP2010idpReceiver.Name = "textBoxSP2010idpReceiver";
            this.textBoxSP2010idpReceiver.Size = new System.Drawing.Size(426, 20);
            this.textBoxSP2010idpReceiver.TabIndex = 1;
            // 
            // labelSP2010idpReceiver
            // 
            this.labelSP2010idpReceiver.AutoSize = true;
            this.labelSP2010idpReceiver.Location = new System.Drawing.Point(8, 50);
            this.labelSP2010idpReceiver.Name = "labelSP2010idpReceiver";
            this.labelSP2010idpReceiver.Size = new System.Drawing.Size(147, 13);
            this.labelSP2010idpReceiver.TabIndex = 1;
            this.labelSP2010idpReceiver.Text = "";
            // 
            // checkBoxSP2010onlineSSO
            // 
            this.checkBoxSP2010onlineSSO.AutoSize = true;
            this.checkBoxSP2010onlineSSO.Location = new System.Drawing.Point(12, 23);
            this.checkBoxSP2010onlineSSO.Name = "checkBoxSP2010onlineSSO";
            this.checkBoxSP2010onlineSSO.Size = new System.Drawing.Size(177, 17);
            this.checkBoxSP2010onlineSSO.TabIndex = 0;
            this.checkBoxSP2010onlineSSO.Text = "";
            this.checkBoxSP2010onlineSSO.UseVisualStyleBackColor = true;
            this.checkBoxSP2010onlineSSO.CheckedChanged += new System.EventHandler(this.checkBoxSP2010onlineSSO_CheckedChanged);
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.buttonSPOptions);
            this.panelButtons.Controls.Add(this.buttonSPCheck);
            this.panelButtons.Controls.Add(this.buttonSPValidate);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 344);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Padding = new System.Windows.Forms.Padding(5, 10, 5, 9);
            this.panelButtons.Size = new System.Drawing.Size(622, 42);
            this.panelButtons.TabIndex = 6;
            // 
            // buttonSPOptions
            // 
            this.buttonSPOptions.Dock = System.Windows.Forms.DockStyle.Left;
            this.buttonSPOptions.Location = new System.Drawing.Point(5, 10);
            this.buttonSPOptions.Name = "buttonSPOptions";
            this.buttonSPOptions.Size = new System.Drawing.Size(75, 23);
            this.buttonSPOptions.TabIndex = 2;
            this.buttonSPOptions.Text = "";
            this.buttonSPOptions.UseVisualStyleBackColor = true;
            this.buttonSPOptions.Visible = false;
            // 
            // buttonSPCheck
            // 
            this.buttonSPCheck.Dock = System.Windows.Forms.DockStyle.Right;
            this.buttonSPCheck.Location = new System.Drawing.Point(467, 10);
            this.buttonSPCheck.Name = "buttonSPCheck";
            this.buttonSPCheck.Size = new System.Drawing.Size(75, 23);
            this.buttonSPCheck.TabIndex = 0;
            this.buttonSPCheck.Text = "";
            this.buttonSPCheck.UseVisualStyleBackColor = true;
            this.buttonSPCheck.Click += new System.EventHandler(this.buttonSPCheck_Click);
            // 
            // buttonSPValidate
            // 
            this.buttonSPValidate.Dock = System.Windows.Forms.DockStyle.Right;
            this.buttonSPValidate.Location = new System.Drawing.Point(542, 10);
            this.buttonSPValidate.Name = "buttonSPValidate";
            this.buttonSPValidate.Size = new System.Drawing.Size(75, 23);
            this.buttonSPValidate.TabIndex = 1;
            this.buttonSPValidate.Text = "";
            this.buttonSPValidate.UseVisualStyleBackColor = true;
            // 
            // panelCredentials
            // 
            this.panelCredentials.Controls.Add(this.groupBoxCredentials);
            this.panelCredentials.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelCredentials.Location = new System.Drawing.Point(0, 94);
            this.panelCredentials.Name = "panelCredentials";
            this.panelCredentials.Padding = new System.Windows.Forms.Padding(3);
            this.panelCredentials.Size = new System.Drawing.Size(622, 88);
            this.panelCredentials.TabIndex = 5;
            // 
            // groupBoxCredentials
            // 
            this.groupBoxCredentials.Controls.Add(this.labelCredentialsInfo);
            this.groupBoxCredentials.Controls.Add(this.textBoxSP2010DOMAIN);
            this.groupBoxCredentials.Controls.Add(this.labelSP2010DOMAIN);
            this.groupBoxCredentials.Controls.Add(this.textBoxSP2010password);
            this.groupBoxCredentials.Controls.Add(this.labelSP2010password);
            this.groupBoxCredentials.Controls.Add(this.textBoxSP2010username);
            this.groupBoxCredentials.Controls.Add(this.labelSP2010username);
            this.groupBoxCredentials.Controls.Add(this.checkBoxTryToDetectConnectionType);
            this.groupBoxCredentials.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxCredentials.Location = new System.Drawing.Point(3, 3);
            this.groupBoxCredentials.Name = "groupBoxCredentials";
            this.groupBoxCredentials.Size = new System.Drawing.Size(616, 82);
            this.groupBoxCredentials.TabIndex = 1;
            this.groupBoxCredentials.TabStop = false;
            this.groupBoxCredentials.Text = "";
            // 
            // labelCredentialsInfo
            // 
            this.labelCredentialsInfo.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCredentialsInfo.Location = new System.Drawing.Point(145, 22);
            this.labelCredentialsInfo.Name = "labelCredentialsInfo";
            this.labelCredentialsInfo.Size = new System.Drawing.Size(448, 17);
            this.labelCredentialsInfo.TabIndex = 6;
            this.labelCredentialsInfo.Text = "";
            this.labelCredentialsInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxSP2010DOMAIN
            // 
            this.textBoxSP2010DOMAIN.Enabled = false;
            this.textBoxSP2010DOMAIN.Location = new System.Drawing.Point(269, 47);
            this.textBoxSP2010DOMAIN.Name = "textBoxSP2010DOMAIN";
            this.textBoxSP2010DOMAIN.Size = new System.Drawing.Size(117, 20);
            this.textBoxSP2010DOMAIN.TabIndex = 2;
            this.textBoxSP2010DOMAIN.TextChanged += new System.EventHandler(this.textBoxSP2010DOMAIN_TextChanged);
            // 
            // labelSP2010DOMAIN
            // 
            this.labelSP2010DOMAIN.AutoSize = true;
            this.labelSP2010DOMAIN.Location = new System.Drawing.Point(220, 50);
            this.labelSP2010DOMAIN.Name = "labelSP2010DOMAIN";
            this.labelSP2010DOMAIN.Size = new System.Drawing.Size(43, 13);
            this.labelSP2010DOMAIN.TabIndex = 5;
            this.labelSP2010DOMAIN.Text = "";
            // 
            // textBoxSP2010password
            // 
            this.textBoxSP2010password.Enabled = false;
            this.textBoxSP2010password.Location = new System.Drawing.Point(467, 47);
            this.textBoxSP2010password.Name = "textBoxSP2010password";
            this.textBoxSP2010password.Size = new System.Drawing.Size(117, 20);
            this.textBoxSP2010password.TabIndex = 3;
            this.textBoxSP2010password.UseSystemPasswordChar = true;
            // 
            // labelSP2010password
            // 
            this.labelSP2010password.AutoSize = true;
            this.labelSP2010password.Location = new System.Drawing.Point(405, 50);
            this.labelSP2010password.Name = "labelSP2010password";
            this.labelSP2010password.Size = new System.Drawing.Size(53, 13);
            this.labelSP2010password.TabIndex = 3;
            this.labelSP2010password.Text = "";
            // 
            // textBoxSP2010username
            // 
            this.textBoxSP2010username.Enabled = false;
            this.textBoxSP2010username.Location = new System.Drawing.Point(70, 47);
            this.textBoxSP2010username.Name = "textBoxSP2010username";
            this.textBoxSP2010username.Size = new System.Drawing.Size(117, 20);
            this.textBoxSP2010username.TabIndex = 1;
            this.textBoxSP2010username.TextChanged += new System.EventHandler(this.textBoxSP2010username_TextChanged);
            // 
            // labelSP2010username
            // 
            this.labelSP2010username.AutoSize = true;
            this.labelSP2010username.Location = new System.Drawing.Point(8, 50);
            this.labelSP2010username.Name = "labelSP2010username";
            this.labelSP2010username.Size = new System.Drawing.Size(55, 13);
            this.labelSP2010username.TabIndex = 1;
            this.labelSP2010username.Text = "";
            // 
            // checkBoxTryToDetectConnectionType
            // 
            this.checkBoxTryToDetectConnectionType.AutoSize = true;
            this.checkBoxTryToDetectConnectionType.Checked = true;
            this.checkBoxTryToDetectConnectionType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxTryToDetectConnectionType.Location = new System.Drawing.Point(12, 23);
            this.checkBoxTryToDetectConnectionType.Name = "checkBoxTryToDetectConnectionType";
            this.checkBoxTryToDetectConnectionType.Size = new System.Drawing.Size(135, 17);
            this.checkBoxTryToDetectConnectionType.TabIndex = 0;
            this.checkBoxTryToDetectConnectionType.Text = "";
            this.checkBoxTryToDetectConnectionType.UseVisualStyleBackColor = true;
            this.checkBoxTryToDetectConnectionType.CheckedChanged += new System.EventHandler(this.checkBoxTryToDetectConnectionType_CheckedChanged);
            // 
            // panelAuthenticationType
            // 
            this.panelAuthenticationType.Controls.Add(this.groupBoxAuthenticationType);
            this.panelAuthenticationType.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelAuthenticationType.Location = new System.Drawing.Point(0, 42);
            this.panelAuthenticationType.Name = "panelAuthenticationType";
            this.panelAuthenticationType.Padding = new System.Windows.Forms.Padding(3);
            this.panelAuthenticationType.Size = new System.Drawing.Size(622, 52);
            this.panelAuthenticationType.TabIndex = 2;
            // 
            // groupBoxAuthenticationType
            // 
            this.groupBoxAuthenticationType.Controls.Add(this.radioButtonAuthenticationOther);
            this.groupBoxAuthenticationType.Controls.Add(this.radioButtonAuthenticationNTLM);
            this.groupBoxAuthenticationType.Controls.Add(this.radioButtonAuthenticationIDP);
            this.groupBoxAuthenticationType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxAuthenticationType.Location = new System.Drawing.Point(3, 3);
            this.groupBoxAuthenticationType.Name = "groupBoxAuthenticationType";
            this.groupBoxAuthenticationType.Padding = new System.Windows.Forms.Padding(8, 3, 8, 3);
            this.groupBoxAuthenticationType.Size = new System.Drawing.Size(616, 46);
            this.groupBoxAuthenticationType.TabIndex = 2;
            this.groupBoxAuthenticationType.TabStop = false;
            this.groupBoxAuthenticationType.Text = "";
            // 
            // radioButtonAuthenticationOther
            // 
            this.radioButtonAuthenticationOther.Dock = System.Windows.Forms.DockStyle.Left;
            this.radioButtonAuthenticationOther.Location = new System.Drawing.Point(456, 16);
            this.radioButtonAuthenticationOther.Name = "radioButtonAuthenticationOther";
            this.radioButtonAuthenticationOther.Size = new System.Drawing.Size(88, 27);
            this.radioButtonAuthenticationOther.TabIndex = 5;
            this.radioButtonAuthenticationOther.TabStop = true;
            this.radioButtonAuthenticationOther.Text = "";
            this.radioButtonAuthenticationOther.UseVisualStyleBackColor = true;
            // 
            // radioButtonAuthenticationNTLM
            // 
            this.radioButtonAuthenticationNTLM.Dock = System.Windows.Forms.DockStyle.Left;
            this.radioButtonAuthenticationNTLM.Location = new System.Drawing.Point(232, 16);
            this.radioButtonAuthenticationNTLM.Name = "radioButtonAuthenticationNTLM";
            this.radioButtonAuthenticationNTLM.Size = new System.Drawing.Size(224, 27);
            this.radioButtonAuthenticationNTLM.TabIndex = 4;
            this.radioButtonAuthenticationNTLM.TabStop = true;
            this.radioButtonAuthenticationNTLM.Text = "";
            this.radioButtonAuthenticationNTLM.UseVisualStyleBackColor = true;
            // 
            // radioButtonAuthenticationIDP
            // 
            this.radioButtonAuthenticationIDP.Dock = System.Windows.Forms.DockStyle.Left;
            this.radioButtonAuthenticationIDP.Location = new System.Drawing.Point(8, 16);
            this.radioButtonAuthenticationIDP.Name = "radioButtonAuthenticationIDP";
            this.radioButtonAuthenticationIDP.Size = new System.Drawing.Size(224, 27);
            this.radioButtonAuthenticationIDP.TabIndex = 0;
            this.radioButtonAuthenticationIDP.TabStop = true;
            this.radioButtonAuthenticationIDP.Text = "";
            this.radioButtonAuthenticationIDP.UseVisualStyleBackColor = true;
            // 
            // panelUrl
            // 
            this.panelUrl.Controls.Add(this.panelUrlTextBox);
            this.panelUrl.Controls.Add(this.labelSP2010url);
            this.panelUrl.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelUrl.Location = new System.Drawing.Point(0, 0);
            this.panelUrl.Name = "panelUrl";
            this.panelUrl.Padding = new System.Windows.Forms.Padding(3);
            this.panelUrl.Size = new System.Drawing.Size(622, 42);
            this.panelUrl.TabIndex = 0;
            // 
            // panelUrlTextBox
            // 
            this.panelUrlTextBox.Controls.Add(this.textBoxSP2010url);
            this.panelUrlTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelUrlTextBox.Location = new System.Drawing.Point(103, 3);
            this.panelUrlTextBox.Name = "panelUrlTextBox";
            this.panelUrlTextBox.Padding = new System.Windows.Forms.Padding(3, 8, 3, 3);
            this.panelUrlTextBox.Size = new System.Drawing.Size(516, 36);
            this.panelUrlTextBox.TabIndex = 1;
            // 
            // textBoxSP2010url
            // 
            this.textBoxSP2010url.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxSP2010url.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxSP2010url.Location = new System.Drawing.Point(3, 8);
            this.textBoxSP2010url.Name = "textBoxSP2010url";
            this.textBoxSP2010url.Size = new System.Drawing.Size(510, 20);
            this.textBoxSP2010url.TabIndex = 3;
            // 
            // labelSP2010url
            // 
            this.labelSP2010url.Dock = System.Windows.Forms.DockStyle.Left;
            this.labelSP2010url.Location = new System.Drawing.Point(3, 3);
            this.labelSP2010url.Name = "labelSP2010url";
            this.labelSP2010url.Size = new System.Drawing.Size(100, 36);
            this.labelSP2010url.TabIndex = 0;
            this.labelSP2010url.Text = "";
            this.labelSP2010url.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // timerRefresh
            // 
            this.timerRefresh.Interval = 2000;
            this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
            // 
            // ucSPConnection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelMain);
            this.Name = "ucSPConnection";
            this.Size = new System.Drawing.Size(622, 386);
            this.panelMain.ResumeLayout(false);
            this.panelIdp.ResumeLayout(false);
            this.groupBoxIdp.ResumeLayout(false);
            this.groupBoxIdp.PerformLayout();
            this.panelButtons.ResumeLayout(false);
            this.panelCredentials.ResumeLayout(false);
            this.groupBoxCredentials.ResumeLayout(false);
            this.groupBoxCredentials.PerformLayout();
            this.panelAuthenticationType.ResumeLayout(false);
            this.groupBoxAuthenticationType.ResumeLayout(false);
            this.panelUrl.ResumeLayout(false);
            this.panelUrlTextBox.ResumeLayout(false);
            this.panelUrlTextBox.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Panel panelUrl;
        private System.Windows.Forms.Panel panelAuthenticationType;
        private System.Windows.Forms.Panel panelCredentials;
        private System.Windows.Forms.Label labelSP2010url;
        private System.Windows.Forms.Panel panelUrlTextBox;
        private System.Windows.Forms.TextBox textBoxSP2010url;
        private System.Windows.Forms.GroupBox groupBoxAuthenticationType;
        private System.Windows.Forms.RadioButton radioButtonAuthenticationIDP;
        private System.Windows.Forms.RadioButton radioButtonAuthenticationNTLM;
        private System.Windows.Forms.GroupBox groupBoxCredentials;
        private System.Windows.Forms.Label labelCredentialsInfo;
        private System.Windows.Forms.TextBox textBoxSP2010DOMAIN;
        private System.Windows.Forms.Label labelSP2010DOMAIN;
        private System.Windows.Forms.TextBox textBoxSP2010password;
        private System.Windows.Forms.Label labelSP2010password;
        private System.Windows.Forms.TextBox textBoxSP2010username;
        private System.Windows.Forms.Label labelSP2010username;
        private System.Windows.Forms.CheckBox checkBoxTryToDetectConnectionType;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Button buttonSPOptions;
        private System.Windows.Forms.Button buttonSPCheck;
        private System.Windows.Forms.Button buttonSPValidate;
        private System.Windows.Forms.RadioButton radioButtonAuthenticationOther;
        private System.Windows.Forms.Panel panelIdp;
        private System.Windows.Forms.GroupBox groupBoxIdp;
        private System.Windows.Forms.TextBox textBoxSP2010idp;
        private System.Windows.Forms.Label labelSP2010idp;
        private System.Windows.Forms.TextBox textBoxSP2010idpReceiver;
        private System.Windows.Forms.Label labelSP2010idpReceiver;
        private System.Windows.Forms.CheckBox checkBoxSP2010onlineSSO;
        private System.Windows.Forms.Timer timerRefresh;
    }
}
