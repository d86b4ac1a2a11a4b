/*
 * A WinForms control that gathers a tenant consent, a SharePoint site URL and a library choice,
 * and turns them into an AppOnlyConfig. The connect button gets a consent string, and
 * RefreshTenant stores it as TenantID. RefreshTenant then either leaves the URL for the user to
 * type or fills it from the CRM connection. The library list is fetched lazily from the site into
 * the cached _cboDataSource, and any change to the URL drops that cache. GetConfigurationState and
 * Load write and read the same dictionary keyed by nameof, so renaming one of those members breaks
 * saved settings.
 */
using Microsoft.Web.Administration;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.Helper;
using SharepointRESTAPI;
using SharepointRESTAPI.DataObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LR = ALVORIA.CrmDataProvider.Helper.LocalizableResources;

namespace ALVORIA.CrmDataProvider.UserControls
{
    public class ucSPAppAccess : UserControl
    {
        private ManagedConnection _managedConnection;
        private bool _fallbackLibraryEnabled;
        private bool _fallBackLibraryCRMBased;
        /// <summary>
        /// Starts true, so a new control passes validation with no SharePoint input and GetConfig
        /// reports the cancel state.
        /// </summary>
        private bool _cancelRequested = true;
        private Guid _tenantID;


        /// <summary>
        /// Cached library items; null means not fetched yet, and any URL or tenant change sets it
        /// back to null.
        /// </summary>
        private List<ComboBoxItem> _cboDataSource;

        private IContainer components;
        private Panel pnlTop;
        private Button btnConnectToSharepoint;
        private Button btnCancelConsent;
        private Panel pnlConsentExists;
        private Panel pnlSharepointUrl;
        private Label lblSharepointUrl;
        private Panel pnlLibrary;
        private Label lblLibrary;
        private Panel pnlLibraryValue;
        private ComboBox cboLibraries;
        private Panel pnlSharepointUrlValue;
        private TextBox txtSharepointUrl;

        public ucSPAppAccess()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The setter only stores the connection and refreshes nothing; GetCRMSPIntegrationURI
        /// reads it later.
        /// </summary>
        public ManagedConnection ManagedConnection
        {
            get => _managedConnection;
            set
            {
                if (_managedConnection != value)
                {
                    _managedConnection = value;
                }
            }
        }

        /// <summary>
        /// The library is saved by its SchemaName, or null when nothing is selected; Load matches
        /// on that name.
        /// </summary>
        private string GetConfigurationState()
        {
            var config = new Dictionary<string, object>();
            config.Add(nameof(TenantID), TenantID);
            config.Add(nameof(txtSharepointUrl), txtSharepointUrl.Text);
            config.Add(nameof(cboLibraries), ((SharepointList)((ComboBoxItem)cboLibraries.SelectedItem)?.Tag)?.SchemaName);
            config.Add(nameof(FallbackLibraryEnabled), FallbackLibraryEnabled);
            config.Add(nameof(FallBackLibraryCRMBased), FallBackLibraryCRMBased);

            return config.Serialize();
        }
        /// <summary>
        /// Runs the same checks as IsValid but shows a message box for the first one that fails.
        /// </summary>
        public bool ValidateSharepoint()
        {
            if (CancelRequested)
                return true;

            if (!Uri.TryCreate(txtSharepointUrl.Text, UriKind.Absolute, out var uri))
            {
                MessageBox.Show(this, LR.lrvSPPleaseEnterValidUri, LR.lrvPleaseVerify);
                return false;
            }

            if (cboLibraries.SelectedItem == null)
            {
                MessageBox.Show(this, LR.lrvSPPleaseFirstConnectSP, LR.lrvValidationError);
                return false;
            }

            return true;
        }
        public bool IsValid
        {
            get
            {
                if (CancelRequested)
                    return true;

                return Uri.TryCreate(txtSharepointUrl.Text, UriKind.Absolute, out var uri) && cboLibraries.SelectedItem != null;
            }
        }

        /// <summary>
        /// Returns true on empty input and false on any exception; settings applied before the
        /// exception stay applied.
        /// </summary>
        public bool Load(string inSavedControl)
        {
            if (string.IsNullOrWhiteSpace(inSavedControl))
                return true;
            try
            {
                var settings = inSavedControl.Deserialize<Dictionary<string, object>>();

                // Dropping the cache makes the library list be fetched again for the restored URL.
                _cboDataSource = null;
                // The flags are restored before the URL because their setters call RefreshTenant,
                // which blanks the URL text.
                if (settings.TryGetValue(nameof(FallbackLibraryEnabled), out var fallbackLibraryEnabled))
                {
                    FallbackLibraryEnabled = (bool)fallbackLibraryEnabled;
                }

                if (settings.TryGetValue(nameof(FallBackLibraryCRMBased), out var fallBackLibraryCRMBased))
                {
                    FallBackLibraryCRMBased = (bool)fallBackLibraryCRMBased;
                }

                if (settings.TryGetValue(nameof(TenantID), out var tenantID))
                {
                    TenantID = (Guid)tenantID;
                    // A saved tenant means consent was given, so the control leaves the cancel
                    // state and shows the URL and library panel.
                    CancelRequested = false;
                    pnlConsentExists.Visible = true;
                }

                if (settings.TryGetValue(nameof(txtSharepointUrl), out var value))
                {
                    // Setting Text raises TextChanged, which clears the combo and the cache and
                    // enables the combo only for an absolute URI.
                    txtSharepointUrl.Text = (string)value;
                }

                if (settings.TryGetValue(nameof(cboLibraries), out var CBoLibraryValue))
                {
                    cboLibraries.DataSource = CboDataSource;
                    // No matching SchemaName leaves the selection null; CboDataSource is null when
                    // the URL is empty or the list request fails.
                    cboLibraries.SelectedItem = CboDataSource?.Where(item => ((SharepointList)item.Tag).SchemaName == (string)CBoLibraryValue).FirstOrDefault();
                }

                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// new Uri throws for a non-empty URL that is not absolute; an empty URL leaves ContextUri
        /// null.
        /// </summary>
        public AppOnlyConfig GetConfig()
        {
            SharepointBase spBase = null;

            if (!string.IsNullOrEmpty(txtSharepointUrl.Text))
            {
                spBase = SharepointBase.Connect(new Uri(txtSharepointUrl.Text), TenantID);
            }

            AppOnlyConfig appOnlyConfig = new AppOnlyConfig();
            appOnlyConfig.ConfigurationState = CancelRequested ? AppOnlyConfig.eState.cancel : AppOnlyConfig.eState.consent;
            appOnlyConfig.FallBackLibrary = SharepointFullPathToLibrary;
            appOnlyConfig.TenantID = TenantID;
            appOnlyConfig.Configuration = GetConfigurationState();
            appOnlyConfig.ContextUri = spBase?.ContextUri;
            appOnlyConfig.ServerRelativePath = @"/" + SharepointFullPathToLibrary.Substring((spBase?.Server.Length).GetValueOrDefault()).Trim('/');

            return appOnlyConfig;
        }
        /// <summary>
        /// A real change resets the URL and library through RefreshTenant, passing the current
        /// tenant so the consent is kept; setting the same value does nothing.
        /// </summary>
        public bool FallbackLibraryEnabled
        {
            get => _fallbackLibraryEnabled;
            set
            {
                if (_fallbackLibraryEnabled != value)
                {
                    _fallbackLibraryEnabled = value;
                    RefreshTenant(TenantID != Guid.Empty ? TenantID.ToString() : null);
                }
            }
        }

        public bool FallBackLibraryCRMBased
        {
            get => _fallBackLibraryCRMBased;
            set
            {
                if (_fallBackLibraryCRMBased != value)
                {
                    _fallBackLibraryCRMBased = value;
                    RefreshTenant(TenantID != Guid.Empty ? TenantID.ToString() : null);
                }
            }
        }

        /// <summary>
        /// Guid.Empty stands for no consent; the setter does not refresh the UI.
        /// </summary>
        public Guid TenantID
        {
            get => _tenantID;
            set
            {
                _tenantID = value;
            }
        }
        public string SharepointFullPathToLibrary => $@"{txtSharepointUrl.Text?.TrimEnd('/')}{@"/"}{((SharepointList)((ComboBoxItem)cboLibraries.SelectedItem)?.Tag)?.SchemaName}".Trim('/');

        /// <summary>
        /// Returns null when no managed connection has been set.
        /// </summary>
        private string GetCRMSPIntegrationURI()
        {
            if (this.ManagedConnection != null)
            {
                return ManagedConnection.CRMSharepointIntegrationURI(this.ManagedConnection.CrmCommunicator); ;
            }
            return null;
        }

        /// <summary>
        /// Each item is built from the list's Title and EntityTypeName and carries the list in Tag,
        /// where the other members read SchemaName. A failed request is swallowed and leaves null,
        /// so the next access tries again.
        /// </summary>
        public IList<ComboBoxItem> CboDataSource
        {
            get
            {
                if (_cboDataSource == null && !string.IsNullOrEmpty(txtSharepointUrl.Text))
                {
                    try
                    {
                        var spBase = SharepointBase.Connect(new Uri(txtSharepointUrl.Text), TenantID);

                        _cboDataSource = spBase.Lists()
                                        .Select(item => new Helper.ComboBoxItem(item.Title, item.EntityTypeName) { Tag = item })
                                        .ToList();
                    }
                    catch (Exception) { }
                }

                return _cboDataSource;
            }
        }

        /// <summary>
        /// CancelRequested is cleared before the consent call. The lambda ignores its argument and
        /// hands over the current URL text.
        /// </summary>
        private void btnConnectToSharepoint_Click(object sender, EventArgs e)
        {
            string consent = null;
            try
            {
                CancelRequested = false;
                consent = FrmEnableMsGraph.GetConsentSPHeadless((z) => new Uri(txtSharepointUrl.Text));
                RefreshTenant(consent);
            }
            catch { }
        }

        /// <summary>
        /// Always clears the URL, the library and the cache. The URL box is editable only when
        /// fallback is enabled and not CRM-based. A consent string that is not a Guid throws and
        /// ends in the message at the catch.
        /// </summary>
        private void RefreshTenant(string inConsent)
        {
            try
            {
                txtSharepointUrl.Enabled = FallbackLibraryEnabled && !FallBackLibraryCRMBased;
                txtSharepointUrl.Text = string.Empty;
                cboLibraries.DataSource = null;
                cboLibraries.SelectedItem = null;
                _cboDataSource = null;
                if (!string.IsNullOrWhiteSpace(inConsent))
                {
                    TenantID = new Guid(inConsent);
                    pnlConsentExists.Visible = true;
                    // When not CRM-based, the user types the site URL, so nothing more is filled
                    // in here.
                    if (!FallBackLibraryCRMBased)
                        return;

                    // Setting the text raises TextChanged, which again clears the library list and
                    // cache.
                    txtSharepointUrl.Text = GetCRMSPIntegrationURI();
                    if (string.IsNullOrEmpty(txtSharepointUrl.Text))
                    {
                        if (this.ManagedConnection != null)
                            MessageBox.Show(this, LR.lrvUnableToEvaluateSPSite, LR.lrvPleaseVerify);
                        else
                            MessageBox.Show(this, LR.lrvMissingToConnectToCRM, LR.lrvValidationError);

                        return;
                    }
                    // Enables the combo even when the CRM URI is not absolute, overriding the
                    // result of TextChanged.
                    cboLibraries.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, LR.lrvInvalidSPDestination + Environment.NewLine + ex.Message, LR.lrvValidationError);
            }
        }
        public bool CancelRequested
        {
            get
            {
                return _cancelRequested;
            }
            set
            {
                _cancelRequested = value;
            }
        }

        /// <summary>
        /// Returns to the starting state; clearing the URL raises TextChanged, which drops the
        /// cached list.
        /// </summary>
        private void btnCancelConsent_Click(object sender, EventArgs e)
        {
            CancelRequested = true;
            TenantID = Guid.Empty;
            pnlConsentExists.Visible = false;
            btnCancelConsent.Visible = false;
            btnConnectToSharepoint.Visible = true;
            btnConnectToSharepoint.Text = LR.lrvConnectSP;
            cboLibraries.DataSource = null;
            cboLibraries.SelectedIndex = -1;
            cboLibraries.SelectedText = null;
            txtSharepointUrl.Text = string.Empty;
        }
        /// <summary>
        /// Once a library is chosen, only the cancel button is shown until consent is cancelled.
        /// </summary>
        private void cboLibraries_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cboLibraries.SelectedItem != null)
            {
                btnCancelConsent.Visible = true;
                btnConnectToSharepoint.Visible = false;
            }
        }

        /// <summary>
        /// Any edit makes the fetched list and the selection stale, so both are cleared.
        /// </summary>
        private void txtSharepointUrl_TextChanged(object sender, EventArgs e)
        {
            Uri uri = null;
            cboLibraries.Enabled = Uri.TryCreate(txtSharepointUrl.Text, UriKind.Absolute, out uri);
            cboLibraries.DataSource = null;
            _cboDataSource = null;
            cboLibraries.SelectedItem = null;
            cboLibraries.SelectedText = string.Empty;
        }

        /// <summary>
        /// The list is fetched over the network on the first drop-down after each reset, not when
        /// the URL is typed.
        /// </summary>
        private void cboLibraries_DropDown(object sender, EventArgs e)
        {
            if (cboLibraries.DataSource == null)
                cboLibraries.DataSource = CboDataSource;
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
        /// Designer layout: the URL and library panel and the cancel button start hidden, and the
        /// library combo starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlTop = new Panel();
            this.btnConnectToSharepoint = new Button();
            this.btnCancelConsent = new Button();
            this.pnlConsentExists = new Panel();
            this.pnlLibrary = new Panel();
            this.pnlLibraryValue = new Panel();
            this.cboLibraries = new ComboBox();
            this.lblLibrary = new Label();
            this.pnlSharepointUrl = new Panel();
            this.pnlSharepointUrlValue = new Panel();
            this.txtSharepointUrl = new TextBox();
            this.lblSharepointUrl = new Label();
            this.pnlTop.SuspendLayout();
            this.pnlConsentExists.SuspendLayout();
            this.pnlLibrary.SuspendLayout();
            this.pnlLibraryValue.SuspendLayout();
            this.pnlSharepointUrl.SuspendLayout();
            this.pnlSharepointUrlValue.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.btnConnectToSharepoint);
            this.pnlTop.Controls.Add(this.btnCancelConsent);
            this.pnlTop.Dock = DockStyle.Top;
            this.pnlTop.Location = new Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new Size(630, 26);
            this.pnlTop.TabIndex = 1;
            // 
            // btnConnectToSharepoint
            // 
            this.btnConnectToSharepoint.Dock = DockStyle.Left;
            this.btnConnectToSharepoint.FlatStyle = FlatStyle.Flat;
            this.btnConnectToSharepoint.Location = new Point(210, 0);
            this.btnConnectToSharepoint.Name = "btnConnectToSharepoint";
            this.btnConnectToSharepoint.Size = new Size(210, 26);
            this.btnConnectToSharepoint.TabIndex = 4;
            this.btnConnectToSharepoint.Text = LR.lrvConnectSP;
            this.btnConnectToSharepoint.UseVisualStyleBackColor = true;
            this.btnConnectToSharepoint.Click += new EventHandler(this.btnConnectToSharepoint_Click);
            // 
            // btnCancelConsent
            // 
            this.btnCancelConsent.Dock = DockStyle.Left;
            this.btnCancelConsent.FlatStyle = FlatStyle.Flat;
            this.btnCancelConsent.Location = new Point(0, 0);
            this.btnCancelConsent.Name = "btnCancelConsent";
            this.btnCancelConsent.Size = new Size(210, 26);
            this.btnCancelConsent.TabIndex = 3;
            this.btnCancelConsent.Text = "Cancel consent";
            this.btnCancelConsent.UseVisualStyleBackColor = true;
            this.btnCancelConsent.Visible = false;
            this.btnCancelConsent.Click += new EventHandler(this.btnCancelConsent_Click);
            // 
            // pnlConsentExists
            // 
            this.pnlConsentExists.Controls.Add(this.pnlLibrary);
            this.pnlConsentExists.Controls.Add(this.pnlSharepointUrl);
            this.pnlConsentExists.Dock = DockStyle.Fill;
            this.pnlConsentExists.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.pnlConsentExists.Location = new Point(0, 26);
            this.pnlConsentExists.Name = "pnlConsentExists";
            this.pnlConsentExists.Padding = new Padding(0, 6, 0, 0);
            this.pnlConsentExists.Size = new Size(630, 77);
            this.pnlConsentExists.TabIndex = 2;
            this.pnlConsentExists.Visible = false;
            // 
            // pnlLibrary
            // 
            this.pnlLibrary.Controls.Add(this.pnlLibraryValue);
            this.pnlLibrary.Controls.Add(this.lblLibrary);
            this.pnlLibrary.Dock = DockStyle.Top;
            this.pnlLibrary.Location = new Point(0, 34);
            this.pnlLibrary.Name = "pnlLibrary";
            this.pnlLibrary.Padding = new Padding(3, 0, 0, 0);
            this.pnlLibrary.Size = new Size(630, 28);
            this.pnlLibrary.TabIndex = 1;
            // 
            // pnlLibraryValue
            // 
            this.pnlLibraryValue.Controls.Add(this.cboLibraries);
            this.pnlLibraryValue.Dock = DockStyle.Fill;
            this.pnlLibraryValue.Location = new Point(284, 0);
            this.pnlLibraryValue.Name = "pnlLibraryValue";
            this.pnlLibraryValue.Padding = new Padding(0, 3, 3, 0);
            this.pnlLibraryValue.Size = new Size(346, 28);
            this.pnlLibraryValue.TabIndex = 1;
            // 
            // cboLibraries
            // 
            this.cboLibraries.Dock = DockStyle.Fill;
            this.cboLibraries.Enabled = false;
            this.cboLibraries.FlatStyle = FlatStyle.Flat;
            this.cboLibraries.FormattingEnabled = true;
            this.cboLibraries.Location = new Point(0, 3);
            this.cboLibraries.Name = "cboLibraries";
            this.cboLibraries.Size = new Size(343, 21);
            this.cboLibraries.TabIndex = 0;
            this.cboLibraries.DropDown += new EventHandler(this.cboLibraries_DropDown);
            this.cboLibraries.SelectedIndexChanged += new EventHandler(this.cboLibraries_SelectedIndexChanged);
            // 
            // lblLibrary
            // 
            this.lblLibrary.Dock = DockStyle.Left;
            this.lblLibrary.Location = new Point(3, 0);
            this.lblLibrary.Name = "lblLibrary";
            this.lblLibrary.Size = new Size(281, 28);
            this.lblLibrary.TabIndex = 0;
            this.lblLibrary.Text = "SharePoint library";
            this.lblLibrary.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pnlSharepointUrl
            // 
            this.pnlSharepointUrl.Controls.Add(this.pnlSharepointUrlValue);
            this.pnlSharepointUrl.Controls.Add(this.lblSharepointUrl);
            this.pnlSharepointUrl.Dock = DockStyle.Top;
            this.pnlSharepointUrl.Location = new Point(0, 6);
            this.pnlSharepointUrl.Name = "pnlSharepointUrl";
            this.pnlSharepointUrl.Padding = new Padding(3, 0, 0, 0);
            this.pnlSharepointUrl.Size = new Size(630, 28);
            this.pnlSharepointUrl.TabIndex = 0;
            // 
            // pnlSharepointUrlValue
            // 
            this.pnlSharepointUrlValue.Controls.Add(this.txtSharepointUrl);
            this.pnlSharepointUrlValue.Dock = DockStyle.Fill;
            this.pnlSharepointUrlValue.Location = new Point(175, 0);
            this.pnlSharepointUrlValue.Name = "pnlSharepointUrlValue";
            this.pnlSharepointUrlValue.Padding = new Padding(0, 3, 0, 0);
            this.pnlSharepointUrlValue.Size = new Size(455, 28);
            this.pnlSharepointUrlValue.TabIndex = 1;
            // 
            // txtSharepointUrl
            // 
            this.txtSharepointUrl.Dock = DockStyle.Fill;
            this.txtSharepointUrl.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            this.txtSharepointUrl.Location = new Point(0, 3);
            this.txtSharepointUrl.Name = "txtSharepointUrl";
            this.txtSharepointUrl.Size = new Size(455, 22);
            this.txtSharepointUrl.TabIndex = 3;
            this.txtSharepointUrl.TextChanged += new EventHandler(this.txtSharepointUrl_TextChanged);
            // 
            // lblSharepointUrl
            // 
            this.lblSharepointUrl.Dock = DockStyle.Left;
            this.lblSharepointUrl.Location = new Point(3, 0);
            this.lblSharepointUrl.Name = "lblSharepointUrl";
            this.lblSharepointUrl.Size = new Size(172, 28);
            this.lblSharepointUrl.TabIndex = 0;
            this.lblSharepointUrl.Text = "SharePoint URL";
            this.lblSharepointUrl.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ucSPAppAccess
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pnlConsentExists);
            this.Controls.Add(this.pnlTop);
            this.Name = "ucSPAppAccess";
            this.Size = new Size(630, 103);
            this.pnlTop.ResumeLayout(false);
            this.pnlConsentExists.ResumeLayout(false);
            this.pnlLibrary.ResumeLayout(false);
            this.pnlLibraryValue.ResumeLayout(false);
            this.pnlSharepointUrl.ResumeLayout(false);
            this.pnlSharepointUrlValue.ResumeLayout(false);
            this.pnlSharepointUrlValue.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
