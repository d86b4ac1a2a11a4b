/*
 * Collects a server address, scheme and credentials for a hosted CRM connection and hands them to
 * subscribers of a close event. LoadConnection fills the fields from existing parameters. Clicking
 * OK copies the fields back into CurrentInitParameters and derives the organisation name and
 * discovery URL. Only if that succeeds does it raise OnDialogClose and close the form. The OK
 * button stays disabled until both the server and user name are non-empty, and this is rechecked
 * when the server box loses focus or the user name changes.
 */
using ALVORIA.CrmDataProvider.Helper;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.Forms
{
    public class FrmAlternativeProfile : Form
    {
        private InitParameters currentInitParameters;
        /// <summary>
        /// Set only by ApplyConnectionSettings and reset to false at its start, so an earlier
        /// success never carries over to a later click.
        /// </summary>
        private bool connectionSettingsValid;
        private IContainer components;
        private GroupBox gbCRMConfiguration;
        private TextBox tbServer;
        private ComboBox cbIsHTTPS;
        private Label lblServer;
        private GroupBox gbCredentials;
        private TextBox tbDomain;
        private Label lblDomain;
        private TextBox tbPassword;
        private Label lblPassword;
        private TextBox tbUsername;
        private Label lblUsername;
        private Panel pnButton;
        private Button btnOk;
        private Button btnCancel;

        public event FrmAlternativeProfile.ConnectionSubmit OnDialogClose;

        public InitParameters CurrentInitParameters
        {
            get
            {
                return currentInitParameters;
            }
            set
            {
                currentInitParameters = value;
            }
        }

        public FrmAlternativeProfile()
        {
            InitializeComponent();
        }

        private void ApplyConnectionSettings()
        {
            connectionSettingsValid = false;
            try
            {
                if (CurrentInitParameters == null)
                {
                    CurrentInitParameters = new InitParameters();
                }

                CurrentInitParameters.CrmDiscoveryName = tbServer.Text;
                CurrentInitParameters.HttpsDiscovery = (cbIsHTTPS.Text == "https://");
                CurrentInitParameters.HttpsConnection = (cbIsHTTPS.Text == "https://");
                CurrentInitParameters.WebServiceIntegratedSecurity = false;
                CurrentInitParameters.UserName = tbUsername.Text;
                CurrentInitParameters.UserPassword = tbPassword.Text;
                CurrentInitParameters.UserDomain = tbDomain.Text;
                CurrentInitParameters.CrmConnectionType = Definitions.eCrmConnectionType.crmHosted;

                // The organisation is the server text before its first dot, so "abc.host" gives
                // "abc". With no dot, IndexOf returns -1 and Substring throws; the catch then
                // shows the error and leaves the flag false.
                CurrentInitParameters.OrganisationName = tbServer.Text.Substring(0, tbServer.Text.IndexOf("."));
                CurrentInitParameters.CrmDiscoveryName = tbServer.Text;
                // Joins the scheme text, the server text and the fixed discovery path with no
                // separator. This relies on TbServer_Leave having stripped any scheme typed into
                // the server box.
                CurrentInitParameters.DiscoveryWebServiceUrl = cbIsHTTPS.Text + tbServer.Text + "/XRMServices/2011/Discovery.svc";
                connectionSettingsValid = true;
            }
            catch (Exception)
            {
                MessageBox.Show(this, "Something wrong in connection setting!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        public void LoadConnection(InitParameters inIP)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                CurrentInitParameters = inIP;
                // Clearing the user name fires TextChanged and disables OK. The user name is
                // refilled after the server text, so the recheck it triggers sees both values.
                tbServer.Text = null;
                tbDomain.Text = null;
                tbPassword.Text = null;
                tbUsername.Text = null;

                if (inIP.HttpsDiscovery)
                {
                    cbIsHTTPS.Text = "https://";
                }
                else
                {
                    cbIsHTTPS.Text = "http://";
                }

                tbServer.Text = inIP.CrmDiscoveryName;
                tbServer.ForeColor = Color.FromKnownColor(KnownColor.WindowText);
                tbUsername.Text = inIP.UserName;
                tbDomain.Text = inIP.UserDomain;
                // Any exception, such as a null inIP, ends the filling early with no message; the
                // finally still restores the cursor.
                tbPassword.Text = inIP.UserPassword.bkb();
                Application.DoEvents();
            }
            catch
            {
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            ApplyConnectionSettings();
            if (!connectionSettingsValid)
            {
                return;
            }

            // Subscribers receive the same parameters object the fields were just written into.
            OnDialogClose(CurrentInitParameters);
            Close();
        }

        private void TbServer_Leave(object sender, EventArgs e)
        {
            if (tbServer.Text.StartsWith("http://"))
            {
                tbServer.Text = tbServer.Text.Substring(7);
            }

            if (tbServer.Text.StartsWith("https://"))
            {
                tbServer.Text = tbServer.Text.Substring(8);
            }

            UpdateOkButton();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void TbUsername_TextChanged(object sender, EventArgs e)
        {
            UpdateOkButton();
        }

        private void UpdateOkButton()
        {
            // Text made only of whitespace counts as filled.
            if (string.IsNullOrEmpty(tbUsername.Text) || string.IsNullOrEmpty(tbServer.Text))
            {
                btnOk.Enabled = false;
            }
            else
            {
                btnOk.Enabled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager res = new ComponentResourceManager(typeof(FrmAlternativeProfile));
            gbCRMConfiguration = new GroupBox();
            tbServer = new TextBox();
            cbIsHTTPS = new ComboBox();
            lblServer = new Label();
            gbCredentials = new GroupBox();
            tbDomain = new TextBox();
            lblDomain = new Label();
            tbPassword = new TextBox();
            lblPassword = new Label();
            tbUsername = new TextBox();
            lblUsername = new Label();
            pnButton = new Panel();
            btnCancel = new Button();
            btnOk = new Button();
            gbCRMConfiguration.SuspendLayout();
            gbCredentials.SuspendLayout();
            pnButton.SuspendLayout();
            this.SuspendLayout();

            gbCRMConfiguration.Controls.Add(tbServer);
            gbCRMConfiguration.Controls.Add(cbIsHTTPS);
            gbCRMConfiguration.Controls.Add(lblServer);
            gbCRMConfiguration.Dock = DockStyle.Top;
            gbCRMConfiguration.Location = new Point(5, 5);
            gbCRMConfiguration.Name = "gbCRMConfiguration";
            gbCRMConfiguration.Size = new Size(593, 55);
            gbCRMConfiguration.TabIndex = 1;
            gbCRMConfiguration.TabStop = false;
            gbCRMConfiguration.Text = "Web Server Configuration";
            tbServer.Font = new Font("Microsoft Sans Serif", 10f);
            tbServer.Location = new Point(84, 19);
            tbServer.Name = "tbServer";
            tbServer.Size = new Size(500, 23);
            tbServer.TabIndex = 1;
            tbServer.Leave += new EventHandler(TbServer_Leave);
            cbIsHTTPS.Font = new Font("Microsoft Sans Serif", 10f);
            cbIsHTTPS.FormattingEnabled = true;
            cbIsHTTPS.Items.AddRange(new object[] { "https://", "http://" });
            cbIsHTTPS.Location = new Point(9, 19);
            cbIsHTTPS.Name = "cbIsHTTPS";
            cbIsHTTPS.Size = new Size(68, 24);
            cbIsHTTPS.TabIndex = 0;
            cbIsHTTPS.Text = "https://";
            lblServer.Dock = DockStyle.Left;
            lblServer.Location = new Point(3, 16);
            lblServer.Name = "lbl_Server";
            lblServer.Size = new Size(96, 36);
            lblServer.TabIndex = 3;
            lblServer.TextAlign = ContentAlignment.MiddleLeft;
            gbCredentials.Controls.Add(tbDomain);
            gbCredentials.Controls.Add(lblDomain);
            gbCredentials.Controls.Add(tbPassword);
            gbCredentials.Controls.Add(lblPassword);
            gbCredentials.Controls.Add(tbUsername);
            gbCredentials.Controls.Add(lblUsername);
            gbCredentials.Dock = DockStyle.Top;
            gbCredentials.Location = new Point(5, 60);
            gbCredentials.Name = "gbCredentials";
            gbCredentials.Size = new Size(593, 54);
            gbCredentials.TabIndex = 3;
            gbCredentials.TabStop = false;
            gbCredentials.Text = "Credentials";
            tbDomain.Location = new Point(269, 20);
            tbDomain.Name = "tbDomain";
            tbDomain.Size = new Size(117, 20);
            tbDomain.TabIndex = 2;
            lblDomain.AutoSize = true;
            lblDomain.Location = new Point(220, 23);
            lblDomain.Name = "lblDomain";
            lblDomain.Size = new Size(43, 13);
            lblDomain.TabIndex = 5;
            lblDomain.Text = "Domain:";
            tbPassword.Location = new Point(467, 20);
            tbPassword.Name = "tbPassword";
            tbPassword.Size = new Size(117, 20);
            tbPassword.TabIndex = 3;
            tbPassword.UseSystemPasswordChar = true;
            lblPassword.AutoSize = true;
            lblPassword.Location = new Point(405, 23);
            lblPassword.Name = "lblPassword";
            lblPassword.Size = new Size(53, 13);
            lblPassword.TabIndex = 3;
            lblPassword.Text = "Password:";
            tbUsername.Location = new Point(70, 20);
            tbUsername.Name = "tbUsername";
            tbUsername.Size = new Size(117, 20);
            tbUsername.TabIndex = 1;
            tbUsername.TextChanged += new EventHandler(TbUsername_TextChanged);
            lblUsername.AutoSize = true;
            lblUsername.Location = new Point(8, 23);
            lblUsername.Name = "lblUsername";
            lblUsername.Size = new Size(55, 13);
            lblUsername.TabIndex = 1;
            lblUsername.Text = "Username:";
            pnButton.Controls.Add(btnCancel);
            pnButton.Controls.Add(btnOk);
            pnButton.Dock = DockStyle.Bottom;
            pnButton.Location = new Point(5, 114);
            pnButton.Name = "pnButton";
            pnButton.Size = new Size(593, 42);
            pnButton.TabIndex = 5;
            btnCancel.Location = new Point(509, 10);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(BtnCancel_Click);
            btnOk.Enabled = false;
            btnOk.Location = new Point(428, 10);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(75, 23);
            btnOk.TabIndex = 0;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOk_Click);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(603, 161);
            ControlBox = false;
            this.Controls.Add(pnButton);
            this.Controls.Add(gbCredentials);
            this.Controls.Add(gbCRMConfiguration);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Icon = ((Icon)res.GetObject("$this.Icon"));
            this.Name = "frmLoadProfile";
            this.Padding = new Padding(5);
            this.Text = "Load CRM Profile";
            TopMost = true;

            gbCRMConfiguration.ResumeLayout(false);
            gbCRMConfiguration.PerformLayout();
            gbCredentials.ResumeLayout(false);
            gbCredentials.PerformLayout();
            pnButton.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Signature for OnDialogClose handlers; the argument is the filled CurrentInitParameters.
        /// </summary>
        public delegate void ConnectionSubmit(InitParameters inIP);
    }
}
