/*
 * Collects the settings for a WS-Federation setup against a CRM server and lets the user try them.
 * Picking a certificate in the embedded certificate browser stores it and enables saving. Saving
 * writes federation metadata for ApplicationUrl with that certificate and shows the file location
 * and metadata URL. The CRM boxes feed a live realm preview, and demo login builds a CRM
 * connection from the same fields, then opens a sign-in request to the typed issuer.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.ADFS
{
    public class ADFSConfiguration : Form
    {
        private X509Certificate2 _federationCertificate;
        private string _applicationUrl;
        /// <summary>
        /// Holds the path returned by the last save. It is null until a save succeeds, and a later
        /// save that returns null resets it.
        /// </summary>
        private string _federationMetadataXmlLocation;
        private string _federationMetadataXmlUrl;

        private System.ComponentModel.IContainer components = null;
        private Label headerLabel;
        private Label descriptionLabel;
        private Panel mainPanel;
        private GroupBox crmGroupBox;
        private Label crmrealmlabel;
        private TextBox crmorgTextBox;
        private Label crmorgLabel;
        private TextBox spnTextBox;
        private Label spnLabel;
        private TextBox clientserviceurlTextBox;
        private Label clientserviceurlLabel;
        private GroupBox issuerGroupBox;
        private TextBox tbIssuer;
        private Label issuerLabel;
        private Panel spacerPanel1;
        private Panel spacerPanel2;
        private Panel buttonPanel;
        private Panel rightButtonPanel;
        private Button okButton;
        private Button cancelButton;
        private Button savecertificatebutton;
        private CertificateBrowserControl certificateBrowserControl1;
        private GroupBox federationGroupBox;
        private TextBox federationInfoTextBox;
        private Button demologinButton;
        private Panel spacerPanel3;
        private Label urlmanualenterLabel;
        private TextBox urlmanualenterTextBox;
        private Label localhostLabel;
        private TextBox localhostadresslabel;

        public ADFSConfiguration(string inApplicationUrl)
        {
            // This must run before the subscription below, because it creates
            // certificateBrowserControl1 and the subscription would otherwise throw on a null
            // field.
            InitializeComponent();
            ApplicationUrl = inApplicationUrl;
            certificateBrowserControl1.OnCertificateSelected += new CertificateBrowserControl.CertificateSelectedEvent(CertificateBrowserControlOnCertificateSelected);
        }

        public X509Certificate2 FederationCertificate
        {
            get { return _federationCertificate; }
            set
            {
                _federationCertificate = value;
                // A null certificate disables saving again, so the save button is usable only
                // while a certificate is held.
                savecertificatebutton.Enabled = _federationCertificate != null;
            }
        }

        public string ApplicationUrl
        {
            get { return _applicationUrl;}
            set { _applicationUrl = value; }
        }

        public string FederationMetadataXmlLocation
        {
            get { return _federationMetadataXmlLocation; }
            set { _federationMetadataXmlLocation = value; }
        }

        public string FederationMetadataXmlUrl
        {
            get { return _federationMetadataXmlUrl; }
            set { _federationMetadataXmlUrl = value; }
        }

        private void CertificateBrowserControlOnCertificateSelected(X509Certificate2 inCert)
        {
            FederationCertificate = inCert;
        }


        private void UpdateRealmFormat()
        {
            // Only the client service URL is checked, and an empty org just drops the dot. Org
            // "sales" with client "crm.local" shows "sales.crm.local", while an empty org shows
            // "crm.local".
            if (!string.IsNullOrEmpty(clientserviceurlTextBox.Text))
            {
                string s = crmorgTextBox.Text + (string.IsNullOrEmpty(crmorgTextBox.Text) ? string.Empty : ".") + clientserviceurlTextBox.Text;
                crmrealmlabel.Text = "Crm Real url (Realm) = " + s;
            }
            else
            {
                crmrealmlabel.Text = "Crm Org Url and Client Service Url must both be filled in";
            }
        }

        /// <summary>
        /// Both text-change handlers call the same method, so swapping which box is wired to which
        /// handler changes nothing.
        /// </summary>
        private void CrmTextBoxChanged(object sender, EventArgs e)
        {
            UpdateRealmFormat();
        }

        private void ClientTextBoxChanged(object sender, EventArgs e)
        {
            UpdateRealmFormat();
        }

        private void UploadSaveCertButtonClick(object sender, EventArgs e)
        {
            // The returned string is stored even when it is null, so a failed save also clears the
            // earlier location.
            string s = FederationMetadataXML.SaveFederationMetaData(ApplicationUrl, FederationCertificate, null);
            FederationMetadataXmlLocation = s;
            if (s != null)
            {
                urlmanualenterTextBox.Text = FederationMetadataXmlLocation;
                localhostadresslabel.Text = ApplicationUrl.TrimEnd(new[] { '/' }) + "/FederationMetadata/2007-06/FederationMetadata.xml";
                MessageBox.Show("Demo of Federation Metadata xml save successfully. Please go to your ADFS 2.0 or ADFS 3.0 server and configure your Microsoft Dynamics CRM Relying Party Trust with this information.", "Federation Saved Sucessfully");
            }
        }

        private void SaveUrlTextBoxChanged(object sender, EventArgs e)
        {
            // Any edit to the file box is overwritten with the stored location, so the box shows
            // only what the last save returned.
            urlmanualenterTextBox.Text = FederationMetadataXmlLocation;
        }

        private void DemoLoggininButtonClick(object sender, EventArgs e)
        {
            string upn = null;
            // A failed UPN lookup is swallowed and leaves upn null. That skips the CRM call below,
            // but the sign-in request still runs.
            try
            {
                upn = Thread.CurrentPrincipal.GetUserPrincipalNameFromCurrentPrincipal();
            }
            catch
            {
            }
            // Here the parts are joined in the same order as
            // shown in the realm label.
            CrmConnect myCrm = new CrmConnect(new Uri(ManagedConnection.Instance.InitParameters.DiscoveryWebServiceUrl),new Uri("https://" + ManagedConnection.Instance.InitParameters.CrmDiscoveryName + "/XRMServices/2011/Organization.svc"),crmorgTextBox.Text + (string.IsNullOrEmpty(crmorgTextBox.Text) ? string.Empty : ".") + clientserviceurlTextBox.Text,spnTextBox.Text);
            if (upn != null)
            {
                myCrm.DoCrmStuff(upn);
            }
            var module = new Microsoft.IdentityModel.Web.WSFederationAuthenticationModule();
            // The sign-in realm is ApplicationUrl, not the org-and-client realm previewed in the
            // label.
            module.Realm = ApplicationUrl;
            module.Issuer = tbIssuer.Text;
            string context = Guid.NewGuid().ToString();
            // A fresh GUID per click is the request's unique id. The realm doubles as the return
            // URL, and persistent sign-in is off.
            var request = module.CreateSignInRequest(context, module.Realm, false);
            var browserResponse = new ADFSBrowserResponse(request.RequestUrl);
            // ShowDialog blocks until the browser dialog closes.
            browserResponse.ShowDialog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls are added in reverse of their docking order, because WinForms docks the
        /// last-added control first. So headerLabel takes the top before descriptionLabel, and
        /// crmGroupBox is placed first inside mainPanel. The save button starts disabled until a
        /// certificate arrives, and the SPN box masks its text.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ADFSConfiguration));
            this.headerLabel = new System.Windows.Forms.Label();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.federationGroupBox = new System.Windows.Forms.GroupBox();
            this.localhostLabel = new System.Windows.Forms.Label();
            this.localhostadresslabel = new System.Windows.Forms.TextBox();
            this.urlmanualenterLabel = new System.Windows.Forms.Label();
            this.urlmanualenterTextBox = new System.Windows.Forms.TextBox();
            this.federationInfoTextBox = new System.Windows.Forms.TextBox();
            this.spacerPanel3 = new System.Windows.Forms.Panel();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.demologinButton = new System.Windows.Forms.Button();
            this.savecertificatebutton = new System.Windows.Forms.Button();
            this.rightButtonPanel = new System.Windows.Forms.Panel();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.spacerPanel2 = new System.Windows.Forms.Panel();
            this.issuerGroupBox = new System.Windows.Forms.GroupBox();
            this.tbIssuer = new System.Windows.Forms.TextBox();
            this.issuerLabel = new System.Windows.Forms.Label();
            this.spacerPanel1 = new System.Windows.Forms.Panel();
            this.crmGroupBox = new System.Windows.Forms.GroupBox();
            this.crmrealmlabel = new System.Windows.Forms.Label();
            this.crmorgTextBox = new System.Windows.Forms.TextBox();
            this.crmorgLabel = new System.Windows.Forms.Label();
            this.spnTextBox = new System.Windows.Forms.TextBox();
            this.spnLabel = new System.Windows.Forms.Label();
            this.clientserviceurlTextBox = new System.Windows.Forms.TextBox();
            this.clientserviceurlLabel = new System.Windows.Forms.Label();
            this.certificateBrowserControl1 = new CertificateBrowserControl();
            this.mainPanel.SuspendLayout();
            this.federationGroupBox.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.rightButtonPanel.SuspendLayout();
            this.issuerGroupBox.SuspendLayout();
            this.crmGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // headerLabel
            // 
            this.headerLabel.BackColor = System.Drawing.Color.White;
            this.headerLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.headerLabel.Location = new System.Drawing.Point(0, 0);
            this.headerLabel.Name = "headerLabel";
            this.headerLabel.Size = new System.Drawing.Size(623, 17);
            this.headerLabel.TabIndex = 1;
            this.headerLabel.Text = "ADFS Configuration";
            this.headerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.BackColor = System.Drawing.Color.White;
            this.descriptionLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.descriptionLabel.Location = new System.Drawing.Point(0, 17);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(623, 50);
            this.descriptionLabel.TabIndex = 2;
            this.descriptionLabel.Text = resources.GetString("descriptionLabel.Text");
            this.descriptionLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.federationGroupBox);
            this.mainPanel.Controls.Add(this.spacerPanel3);
            this.mainPanel.Controls.Add(this.certificateBrowserControl1);
            this.mainPanel.Controls.Add(this.buttonPanel);
            this.mainPanel.Controls.Add(this.spacerPanel2);
            this.mainPanel.Controls.Add(this.issuerGroupBox);
            this.mainPanel.Controls.Add(this.spacerPanel1);
            this.mainPanel.Controls.Add(this.crmGroupBox);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 67);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Padding = new System.Windows.Forms.Padding(3);
            this.mainPanel.Size = new System.Drawing.Size(623, 559);
            this.mainPanel.TabIndex = 3;
            // 
            // federationGroupBox
            // 
            this.federationGroupBox.Controls.Add(this.localhostLabel);
            this.federationGroupBox.Controls.Add(this.localhostadresslabel);
            this.federationGroupBox.Controls.Add(this.urlmanualenterLabel);
            this.federationGroupBox.Controls.Add(this.urlmanualenterTextBox);
            this.federationGroupBox.Controls.Add(this.federationInfoTextBox);
            this.federationGroupBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.federationGroupBox.Location = new System.Drawing.Point(3, 355);
            this.federationGroupBox.Name = "federationGroupBox";
            this.federationGroupBox.Padding = new System.Windows.Forms.Padding(6, 3, 6, 6);
            this.federationGroupBox.Size = new System.Drawing.Size(617, 158);
            this.federationGroupBox.TabIndex = 11;
            this.federationGroupBox.TabStop = false;
            this.federationGroupBox.Text = "Federation Metadata";
            // 
            // localhostLabel
            // 
            this.localhostLabel.AutoSize = true;
            this.localhostLabel.Location = new System.Drawing.Point(9, 47);
            this.localhostLabel.Name = "localhostLabel";
            this.localhostLabel.Size = new System.Drawing.Size(138, 13);
            this.localhostLabel.TabIndex = 7;
            this.localhostLabel.Text = "Federation Metadata Url:";
            // 
            // localhostadresslabel
            // 
            this.localhostadresslabel.Location = new System.Drawing.Point(152, 44);
            this.localhostadresslabel.Name = "localhostadresslabel";
            this.localhostadresslabel.Size = new System.Drawing.Size(458, 22);
            this.localhostadresslabel.TabIndex = 6;
            // 
            // urlmanualenterLabel
            // 
            this.urlmanualenterLabel.AutoSize = true;
            this.urlmanualenterLabel.Location = new System.Drawing.Point(9, 23);
            this.urlmanualenterLabel.Name = "urlmanualenterLabel";
            this.urlmanualenterLabel.Size = new System.Drawing.Size(136, 13);
            this.urlmanualenterLabel.TabIndex = 5;
            this.urlmanualenterLabel.Text = "Federation Metadata File:";
            // 
            // urlmanualenterTextBox
            // 
            this.urlmanualenterTextBox.Location = new System.Drawing.Point(152, 20);
            this.urlmanualenterTextBox.Name = "urlmanualenterTextBox";
            this.urlmanualenterTextBox.Size = new System.Drawing.Size(458, 22);
            this.urlmanualenterTextBox.TabIndex = 4;
            this.urlmanualenterTextBox.TextChanged += new System.EventHandler(this.SaveUrlTextBoxChanged);
            // 
            // federationInfoTextBox
            // 
            this.federationInfoTextBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.federationInfoTextBox.Enabled = false;
            this.federationInfoTextBox.Location = new System.Drawing.Point(6, 71);
            this.federationInfoTextBox.Multiline = true;
            this.federationInfoTextBox.Name = "federationInfoTextBox";
            this.federationInfoTextBox.Size = new System.Drawing.Size(605, 81);
            this.federationInfoTextBox.TabIndex = 1;
            // 
            // spacerPanel3
            // 
            this.spacerPanel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.spacerPanel3.Location = new System.Drawing.Point(3, 339);
            this.spacerPanel3.Name = "spacerPanel3";
            this.spacerPanel3.Size = new System.Drawing.Size(617, 10);
            this.spacerPanel3.TabIndex = 10;
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.demologinButton);
            this.buttonPanel.Controls.Add(this.savecertificatebutton);
            this.buttonPanel.Controls.Add(this.rightButtonPanel);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanel.Location = new System.Drawing.Point(3, 513);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(617, 43);
            this.buttonPanel.TabIndex = 6;
            // 
            // demologinButton
            // 
            this.demologinButton.Location = new System.Drawing.Point(160, 9);
            this.demologinButton.Name = "demologinButton";
            this.demologinButton.Size = new System.Drawing.Size(143, 23);
            this.demologinButton.TabIndex = 7;
            this.demologinButton.Text = "Demo Login";
            this.demologinButton.UseVisualStyleBackColor = true;
            this.demologinButton.Click += new System.EventHandler(this.DemoLoggininButtonClick);
            // 
            // savecertificatebutton
            // 
            this.savecertificatebutton.Enabled = false;
            this.savecertificatebutton.Location = new System.Drawing.Point(11, 9);
            this.savecertificatebutton.Name = "savecertificatebutton";
            this.savecertificatebutton.Size = new System.Drawing.Size(143, 23);
            this.savecertificatebutton.TabIndex = 6;
            this.savecertificatebutton.Text = "Save Certificate";
            this.savecertificatebutton.UseVisualStyleBackColor = true;
            this.savecertificatebutton.Click += new System.EventHandler(this.UploadSaveCertButtonClick);
            // 
            // rightButtonPanel
            // 
            this.rightButtonPanel.Controls.Add(this.okButton);
            this.rightButtonPanel.Controls.Add(this.cancelButton);
            this.rightButtonPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.rightButtonPanel.Location = new System.Drawing.Point(442, 0);
            this.rightButtonPanel.Name = "rightButtonPanel";
            this.rightButtonPanel.Size = new System.Drawing.Size(175, 43);
            this.rightButtonPanel.TabIndex = 0;
            // 
            // okButton
            // 
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(7, 9);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 5;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(88, 9);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // spacerPanel2
            // 
            this.spacerPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.spacerPanel2.Location = new System.Drawing.Point(3, 150);
            this.spacerPanel2.Name = "spacerPanel2";
            this.spacerPanel2.Size = new System.Drawing.Size(617, 10);
            this.spacerPanel2.TabIndex = 4;
            // 
            // issuerGroupBox
            // 
            this.issuerGroupBox.Controls.Add(this.tbIssuer);
            this.issuerGroupBox.Controls.Add(this.issuerLabel);
            this.issuerGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.issuerGroupBox.Location = new System.Drawing.Point(3, 94);
            this.issuerGroupBox.Name = "issuerGroupBox";
            this.issuerGroupBox.Size = new System.Drawing.Size(617, 56);
            this.issuerGroupBox.TabIndex = 3;
            this.issuerGroupBox.TabStop = false;
            this.issuerGroupBox.Text = "ADFS Server";
            // 
            // tbIssuer
            // 
            this.tbIssuer.Location = new System.Drawing.Point(70, 22);
            this.tbIssuer.Name = "tbIssuer";
            this.tbIssuer.Size = new System.Drawing.Size(514, 22);
            this.tbIssuer.TabIndex = 1;
            // 
            // issuerLabel
            // 
            this.issuerLabel.AutoSize = true;
            this.issuerLabel.Location = new System.Drawing.Point(8, 26);
            this.issuerLabel.Name = "issuerLabel";
            this.issuerLabel.Size = new System.Drawing.Size(52, 13);
            this.issuerLabel.TabIndex = 1;
            this.issuerLabel.Text = "Issuer:";
            // 
            // spacerPanel1
            // 
            this.spacerPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.spacerPanel1.Location = new System.Drawing.Point(3, 84);
            this.spacerPanel1.Name = "spacerPanel1";
            this.spacerPanel1.Size = new System.Drawing.Size(617, 10);
            this.spacerPanel1.TabIndex = 2;
            // 
            // crmGroupBox
            // 
            this.crmGroupBox.Controls.Add(this.crmrealmlabel);
            this.crmGroupBox.Controls.Add(this.crmorgTextBox);
            this.crmGroupBox.Controls.Add(this.crmorgLabel);
            this.crmGroupBox.Controls.Add(this.spnTextBox);
            this.crmGroupBox.Controls.Add(this.spnLabel);
            this.crmGroupBox.Controls.Add(this.clientserviceurlTextBox);
            this.crmGroupBox.Controls.Add(this.clientserviceurlLabel);
            this.crmGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.crmGroupBox.Location = new System.Drawing.Point(3, 3);
            this.crmGroupBox.Name = "crmGroupBox";
            this.crmGroupBox.Size = new System.Drawing.Size(617, 81);
            this.crmGroupBox.TabIndex = 1;
            this.crmGroupBox.TabStop = false;
            this.crmGroupBox.Text = "Crm";
            // 
            // crmrealmlabel
            // 
            this.crmrealmlabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.crmrealmlabel.Location = new System.Drawing.Point(8, 18);
            this.crmrealmlabel.Name = "crmrealmlabel";
            this.crmrealmlabel.Size = new System.Drawing.Size(448, 17);
            this.crmrealmlabel.TabIndex = 6;
            this.crmrealmlabel.Text = "Crm Org Url and Client Service Url must both be filled in";
            this.crmrealmlabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // crmorgTextBox
            // 
            this.crmorgTextBox.Location = new System.Drawing.Point(269, 41);
            this.crmorgTextBox.Name = "crmorgTextBox";
            this.crmorgTextBox.Size = new System.Drawing.Size(117, 22);
            this.crmorgTextBox.TabIndex = 2;
            this.crmorgTextBox.TextChanged += new System.EventHandler(this.ClientTextBoxChanged);
            // 
            // crmorgLabel
            // 
            this.crmorgLabel.AutoSize = true;
            this.crmorgLabel.Location = new System.Drawing.Point(220, 44);
            this.crmorgLabel.Name = "crmorgLabel";
            this.crmorgLabel.Size = new System.Drawing.Size(47, 13);
            this.crmorgLabel.TabIndex = 5;
            this.crmorgLabel.Text = "Crm Org:";
            // 
            // spnTextBox
            // 
            this.spnTextBox.Location = new System.Drawing.Point(467, 41);
            this.spnTextBox.Name = "spnTextBox";
            this.spnTextBox.Size = new System.Drawing.Size(117, 22);
            this.spnTextBox.TabIndex = 3;
            this.spnTextBox.UseSystemPasswordChar = true;
            // 
            // spnLabel
            // 
            this.spnLabel.AutoSize = true;
            this.spnLabel.Location = new System.Drawing.Point(405, 44);
            this.spnLabel.Name = "spnLabel";
            this.spnLabel.Size = new System.Drawing.Size(56, 13);
            this.spnLabel.TabIndex = 3;
            this.spnLabel.Text = "SPN:";
            // 
            // clientserviceurlTextBox
            // 
            this.clientserviceurlTextBox.Location = new System.Drawing.Point(70, 41);
            this.clientserviceurlTextBox.Name = "clientserviceurlTextBox";
            this.clientserviceurlTextBox.Size = new System.Drawing.Size(117, 22);
            this.clientserviceurlTextBox.TabIndex = 1;
            this.clientserviceurlTextBox.TextChanged += new System.EventHandler(this.CrmTextBoxChanged);
            // 
            // clientserviceurlLabel
            // 
            this.clientserviceurlLabel.AutoSize = true;
            this.clientserviceurlLabel.Location = new System.Drawing.Point(8, 44);
            this.clientserviceurlLabel.Name = "clientserviceurlLabel";
            this.clientserviceurlLabel.Size = new System.Drawing.Size(58, 13);
            this.clientserviceurlLabel.TabIndex = 1;
            this.clientserviceurlLabel.Text = "Client Url:";
            // 
            // certificateBrowserControl1
            // 
            this.certificateBrowserControl1.ControlLabel = "Federation Certificate";
            this.certificateBrowserControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.certificateBrowserControl1.Location = new System.Drawing.Point(3, 160);
            this.certificateBrowserControl1.Name = "certificateBrowserControl1";
            this.certificateBrowserControl1.Padding = new System.Windows.Forms.Padding(2);
            this.certificateBrowserControl1.SelectedCertificate = null;
            this.certificateBrowserControl1.ShowHeader = false;
            this.certificateBrowserControl1.Size = new System.Drawing.Size(617, 179);
            this.certificateBrowserControl1.TabIndex = 8;
            // 
            // ADFSConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(623, 626);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.descriptionLabel);
            this.Controls.Add(this.headerLabel);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Name = "ADFSConfiguration";
            this.Text = "ADFS Configuration";
            this.mainPanel.ResumeLayout(false);
            this.federationGroupBox.ResumeLayout(false);
            this.federationGroupBox.PerformLayout();
            this.buttonPanel.ResumeLayout(false);
            this.rightButtonPanel.ResumeLayout(false);
            this.issuerGroupBox.ResumeLayout(false);
            this.issuerGroupBox.PerformLayout();
            this.crmGroupBox.ResumeLayout(false);
            this.crmGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
