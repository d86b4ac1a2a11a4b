using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Discovery;
using ALVORIA.CrmDataProvider.ADAL.Server2Server;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Exceptions;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.WebService;
using Microsoft.IdentityModel.Clients.ActiveDirectory;

namespace ALVORIA.CrmDataProvider.UserControls;

public partial class ConnectionControlCRM5 : UserControl
{
    public delegate void ConnectionSubmit(InitParameters inIP);

    public delegate void ConnectionSubmitProxy(CrmService2011 inIP);

    public delegate void ConnectionTypeSelected(InitParameters.eConnectionType type);

    public delegate void AlternativeProfileRequest();

    public delegate bool QueryEvent();

    public delegate InitParameters InitParametersAditionalInfoRequest(InitParameters source);

    public delegate void ResizeEvent(int deltaX, int deltaY);

    private bool newConnection;

    private bool disableIntegratedSecurity;

    private bool server2ServerActive;

    private bool updatingS2SCheckbox;

    private string convertedS2SConnectionDisco;

    private bool? originalUseLocalDiscovery;

    private string originalS2SConnection;

    private string originalS2SConnectionDisco;

    private bool? originalS2SEnabled;

    private bool loadedUseLocalDiscovery;

    private bool selectingAppAccess;

    private bool s2sDefaultApplied;

    private ToolTip toolTip = new ToolTip();

    private Form ownerForm;

    private Color ownerFormBackColor = Color.White;

    private CancellationTokenSource cancellationTokenSource;

    private string authenticatedS2SConnection;

    private string authenticatedS2SConnectionDisco;

    private bool useDirectAddress;

    private string serverUrlOnEnter;

    private bool disableUriFormatting;

    private bool? savedS2SChecked;

    private string savedHybridPassword;

    private string savedAppPassword;

    private string appUserInfoOnEnter;

    private IContainer components;

    private Panel pnlProfile;

    private Label label4;

    private GroupBox gbProfile;

    private RadioButton rbSTD365;

    private RadioButton rbSTDConnection;

    private Panel pnlServer;

    private Panel UserDomainPanel;

    private GroupBox gbUser;

    private Label lblUserName;

    private TextBox tbPassword;

    private Label lblPassword;

    private TextBox tbUserName;

    private GroupBox gbServer;

    private WaterMarkTextBox tbDiscoveryWebService;

    private Label label3;

    private Panel pnlLogin;

    private GroupBox gbOrg;

    private ListView lvDiscoveredOrgs;

    private ImageList imgOrganisations;

    private ColumnHeader colFriendlyName;

    private ColumnHeader colUniqueName;

    private ColumnHeader colWebUrl;

    private Button btnSTDLogin;

    private Panel pnlButtons;

    private Panel pnlLog;

    private GroupBox gbLog;

    private TextBox tbLog;

    private Button btnSTDConnect;

    private Button btnSTDCancel;

    private TextBox tbDomain;

    private Label lblDomain;

    private Panel pnlTest;

    private Button btnAdvLogin;

    private Button btnAlternativeProfile;

    private Button btnClearDeviceId;

    private RadioButton rbMs365Hybrid;

    private ImageList imgStatus;

    private PictureBox pbDisco;

    private Panel pnlAppToken;

    private Panel pnlUserPassword;

    private Panel pnlLogon;

    private Panel pnlAdvanced;

    private Label lblServer2ServerInfo;

    private Panel pnlS2S;

    private Panel pnlCredentials;

    private Label lblCredentialInfo;

    private CheckBox chkWebServiceIntegratedSecurity;

    private RadioButton rbMs365;

    private Label lblOAuthenticationInfo;

    private TextBox tbOAuthenticationInfo;

    private ProgressBar pbAuthentication;

    private Label lblAuthentication;

    private Button btnCancelAuthentication;

    private CheckBox s2sCheckbox;

    private Label lblCrmOrganizationName;

    private TextBox txtCrmOrganizationName;

    private Label CustomClientSecret;

    private TextBox txtCustomClientSecret;

    private Label CustomClientId;

    private TextBox txtCustomClientId;

    private Panel pnlOAuthenticationInfo;

    private Panel pnlClientInfo;

    private Panel pnlCustomClientInformation;

    private CheckBox enableMFACheckBox;

    public ConnectionControlCRM5()
    {
        InitializeComponent();
        ConfirmSuccessfullConnection = false;
        try
        {
            // Online availability for the server product is decided here; the radio button's
            // initial enabled state comes from the designer. Errors from the connection manager
            // are ignored.
            if (ManagedConnection.Instance.ProductType == ALVORIA.CrmDataProvider.Titan.Settings.eProductType.server)
            {
                rbMs365Hybrid.Enabled = true;
            }
        }
        catch
        {
        }

        InitializeControlStates();
        LogTextBox = tbLog;
        // UI debug output is added to the existing targets, and each log line is routed into the
        // log box.
        PerfectCoding.Debugger.Debugtarget |= PerfectCoding.Debugger.eDebugTarget.eObjectEvent;
        PerfectCoding.Debugger.OnLogObjectCollectorEvent += WriteLogLine;
        btnAlternativeProfile.Visible = false;
        try
        {
            // A stale device file is removed when the control is created. Errors are ignored.
            DeviceIdManager.ClearDeviceFile(null);
        }
        catch
        {
        }
    }

    public event CrmService2011.OnlineTypeMismatchEvent OnOnlineTypeMismatch;

    public event ConnectionSubmit OnConnectionTested;

    public event ConnectionSubmitProxy OnConnectionProxyTested;

    public event ConnectionSubmit OnDialogClose;

    public event ConnectionSubmit OnDialogContinue;

    public event ResizeEvent OnResize;

    public event AlternativeProfileRequest OnAlternativeProfileRequest;

    public event InitParametersAditionalInfoRequest OnInitParametersAditionalInfoRequest;

    public event Action<InitParameters.eConnectionType> OnLocalDiscoDefaults;

    public event ConnectionTypeSelected OnConnectionTypeSelected;

    internal bool GetNewConnection()
    {
        return newConnection;
    }

    internal void SetNewConnection(bool value)
    {
        newConnection = value;
    }

    public InitParameters CurrentInitParameters { get; set; }

    public ListViewItem PreSelectedItem { get; set; }

    /// <summary>
    /// Turning integrated security off also forces explicit logon. Turning it on again enables
    /// explicit logon once more, because the same value drives both.
    /// </summary>
    public bool DisableIntegratedSecurity
    {
        get { return disableIntegratedSecurity; }
        set
        {
            disableIntegratedSecurity = value;
            chkWebServiceIntegratedSecurity.Checked = !disableIntegratedSecurity;
            chkWebServiceIntegratedSecurity.Enabled = !disableIntegratedSecurity;
            PreferExplictiLogon = disableIntegratedSecurity;
        }
    }

    /// <summary>
    /// Setting this from the checkbox handler must not write back to the checkbox, or the two would
    /// keep setting each other. updatingS2SCheckbox guards that path.
    /// </summary>
    public bool Server2ServerActive
    {
        get { return server2ServerActive; }
        set
        {
            if (server2ServerActive != value)
            {
                server2ServerActive = value;
                if (!updatingS2SCheckbox)
                {
                    s2sCheckbox.Checked = server2ServerActive;
                }

                // EvaluateAdal runs only on a real change, so assigning the same value does not
                // re-run the connection type logic.
                EvaluateAdal(server2ServerActive);
            }
        }
    }

    private void DetachLogCollector()
    {
        try
        {
            PerfectCoding.Debugger.WriteLogObject value = WriteLogLine;
            PerfectCoding.Debugger.OnLogObjectCollectorEvent -= value;
        }
        catch
        {
        }
    }

    public TextBox LogTextBox { get; set; }

    public string PresetProfileGuid { get; set; }

    public string PresetServerName { get; set; }

    public string PresetCredentials { get; set; }

    public string PresetOrganisation { get; set; }

    public string PresetAdal { get; set; }

    public string PresetAdalDisco { get; set; }

    public string PresetUserName { get; set; }

    public string PresetPwd { get; set; }

    public string PresetDomain { get; set; }

    public bool PresetIntegrated { get; set; }

    public bool PreferExplictiLogon { get; set; }

    [Obsolete("Just for compatibility reasons")]
    public bool ForceLogonCredentials { get; set; }

    public void LoadConnection(InitParameters inIP)
    {
        LoadConnection(inIP, displayConnectionError: true);
    }

    public void LoadConnection(InitParameters inIP, bool displayConnectionError)
    {
        SetNewConnection(false);
        Cursor.Current = Cursors.WaitCursor;
        try
        {
            // These original values are restored by the cancel button, so they must be captured
            // before the conversion below changes inIP.
            originalS2SConnection = inIP?.Server2ServerConnection;
            originalS2SConnectionDisco = ((inIP != null) ? inIP.Server2ServerConnectionDisco : null);
            originalS2SEnabled = ((inIP == null) ? ((bool?)null) : new bool?(inIP.Server2ServerEnabled));
            // inIP is dereferenced here before the null checks below. A null argument therefore
            // throws, and the catch at the end swallows it, leaving the control only partly reset.
            if (!inIP.UseLocalDiscovery)
            {
                PresetAdalDisco = inIP.Server2ServerConnectionDisco;
            }

            // An Online server-to-server connection without global discovery data is converted
            // once into a global-discovery connection. If the conversion fails, the stored values
            // stay as they were.
            if (inIP != null && inIP.Server2ServerEnabled && !inIP.ContainsGlobalDiscoInfo)
            {
                try
                {
                    inIP.Server2ServerConnectionDisco = AdalCore.ConvertCrmToGlobalDisco(inIP.Server2ServerConnection).SaveConnection(typeof(AdalGlobalDisco));
                    inIP.UseLocalDiscovery = false;
                    inIP.ContainsGlobalDiscoInfo = true;
                }
                catch
                {
                }
            }

            // The converted discovery value is kept separately. Cancel writes it back after the
            // original one, so the converted value is the one that remains.
            convertedS2SConnectionDisco = inIP?.Server2ServerConnectionDisco;
            originalUseLocalDiscovery = ((inIP != null) ? new bool?(inIP.UseLocalDiscovery) : ((bool?)null));
            CurrentInitParameters = inIP;
            InitializeControlStates();
            loadedUseLocalDiscovery = inIP.UseLocalDiscovery;
            tbDiscoveryWebService.Text = null;
            tbDomain.Text = null;
            LogTextBox.Text = null;
            tbPassword.Text = null;
            tbUserName.Text = null;
            // This is set before the radio buttons change. ConnectionType_CheckedChanged reads
            // Server2ServerActive to decide between the server-to-server and the WS-Trust Online
            // type.
            Server2ServerActive = CurrentInitParameters.Server2ServerEnabled;
            if (inIP.CrmConnectionType == Definitions.eCrmConnectionType.crmHosted)
            {
                rbSTD365.Checked = true;
                ConnectionType_CheckedChanged(rbSTD365, new EventArgs());
            }
            else if (inIP.CrmConnectionType == Definitions.eCrmConnectionType.crmStandard)
            {
                rbSTDConnection.Checked = true;
                ConnectionType_CheckedChanged(rbSTDConnection, new EventArgs());
            }
            else if (inIP.CrmConnectionType == Definitions.eCrmConnectionType.crmLive)
            {
                bool appAccessSelected = false;
                if (Server2ServerActive)
                {
                    string connection = null;
                    // A stored connection of the desktop web app type selects app access instead
                    // of the Online type. selectingAppAccess stops rbMs365_CheckedChanged from
                    // swapping the password box contents during the load.
                    if (AdalCore.ConnectionType(CurrentInitParameters.Server2ServerConnection, out connection) == typeof(AdalDesktopWebApp))
                    {
                        selectingAppAccess = true;
                        rbMs365.Checked = true;
                        selectingAppAccess = false;
                        appAccessSelected = true;
                        string tenantInfo = AdalDesktopWebApp.TenantInfo(connection);
                        // Without tenant information, the whole stored connection string is shown
                        // as the user name and the tenant row is hidden.
                        if (string.IsNullOrEmpty(tenantInfo))
                        {
                            tbOAuthenticationInfo.Text = connection;
                            txtCrmOrganizationName.Text = string.Empty;
                            pnlClientInfo.Visible = false;
                        }
                        else
                        {
                            pnlClientInfo.Visible = true;
                            txtCrmOrganizationName.Text = tenantInfo;
                            tbOAuthenticationInfo.Text = AdalDesktopWebApp.GetCrmUserName(connection);
                        }

                        ConnectionType_CheckedChanged(rbMs365, new EventArgs());
                        // App access always uses local discovery, so any global discovery data is
                        // dropped here.
                        CurrentInitParameters.Server2ServerConnectionDisco = null;
                        CurrentInitParameters.UseLocalDiscovery = true;
                        txtCustomClientId.Text = CurrentInitParameters.CustomClientId;
                        txtCustomClientSecret.Text = CurrentInitParameters.CustomClientSecret;
                        // The custom client section is ticked only when a client id was stored.
                        enableMFACheckBox.Checked = !string.IsNullOrEmpty(txtCustomClientId.Text);
                    }
                }

                if (!appAccessSelected)
                {
                    rbMs365Hybrid.Checked = true;
                    ConnectionType_CheckedChanged(rbMs365Hybrid, new EventArgs());
                }
            }

            // Pumps messages so that events raised by the radio and checkbox changes finish before
            // the fields are filled in.
            Application.DoEvents();
            DisableUriFormatting = inIP.ToolingConnectionEnabled;
            tbDiscoveryWebService.Text = inIP.CrmDiscoveryName;
            // Runs the same normalisation and DNS check as when the user leaves the box.
            // DisableUriFormatting is set just before it, so tooling connections keep their full
            // path.
            tbDiscoveryWebService_Leave(null, null);
            Application.DoEvents();
            chkWebServiceIntegratedSecurity.Checked = inIP.WebServiceIntegratedSecurity;
            tbUserName.Text = inIP.UserName;
            tbDomain.Text = inIP.UserDomain;
            // The stored password is protected and is shown in unprotected form.
            tbPassword.Text = inIP.UserPassword.bkb();
            UserDomainPanel.Enabled = true;
            ResetOrganisations();
            Application.DoEvents();
            if (!inIP.SkipCrmOrganisationsMethod)
            {
                DiscoverOrganisations(inIP, null);
            }
            else
            {
                ListViewItem listViewItem = new ListViewItem();
                listViewItem.Text = inIP.OrganisationFriendlyName;
                listViewItem.ImageIndex = 0;
                listViewItem.SubItems.Add(inIP.OrganisationName);
                listViewItem.SubItems.Add(inIP.DiscoveryWebServiceUrl);
                OrganizationDetail orgDetail = new OrganizationDetail
                {
                    UniqueName = inIP.OrganisationName,
                    FriendlyName = inIP.OrganisationFriendlyName
                };
                orgDetail.Endpoints.Add(EndpointType.OrganizationService, inIP.DiscoveryWebServiceUrl);
                orgDetail.Endpoints.Add(EndpointType.WebApplication, new Uri(inIP.DiscoveryWebServiceUrl).GetLeftPart(UriPartial.Authority));
                listViewItem.Tag = orgDetail;
                lvDiscoveredOrgs.Items.Add(listViewItem);
            }

            Application.DoEvents();
            ListViewItem listViewItem2 = null;
            foreach (ListViewItem item in lvDiscoveredOrgs.Items)
            {
                // A list entry matches on the stored unique name or on the organisation id as
                // text. If several entries match, the last one wins.
                if (!(((OrganizationDetail)item.Tag).UniqueName == inIP.OrganisationName) && !(((OrganizationDetail)item.Tag).UniqueName == inIP.OrganizationID.ToString()))
                {
                    continue;
                }

                listViewItem2 = item;
                PreSelectedItem = item;
            }

            if (listViewItem2 != null)
            {
                lvDiscoveredOrgs.SelectedItems.Clear();
                listViewItem2.Selected = true;
            }
            else if (lvDiscoveredOrgs.Items.Count != 0 && displayConnectionError)
            {
                ALVORIA.CrmDataProvider.Forms.Controls.InfoBox("Unable to connect to " + ManagedConnection.Instance.Product + Environment.NewLine + Environment.NewLine + "The previously stored organisation name was [" + inIP.OrganisationName + "].\r\nPlease select the correct organisation from the list and save it again now.", "Unable to find " + ManagedConnection.Instance.Product);
            }

            btnSTDConnect.Enabled = lvDiscoveredOrgs.SelectedItems.Count == 1;
            Application.DoEvents();
            // The Preset values are a snapshot of the loaded state. ProfileChanged compares the
            // current fields against it.
            PresetServerName = tbDiscoveryWebService.Text;
            PresetCredentials = lblCredentialInfo.Text;
            PresetUserName = tbUserName.TextTrimmed();
            PresetPwd = tbPassword.TextTrimmed();
            PresetDomain = tbDomain.TextTrimmed();
            PresetIntegrated = chkWebServiceIntegratedSecurity.Checked;
            PresetProfileGuid = inIP.ActiveProfile;
            if (inIP.Server2ServerEnabled)
            {
                PresetAdal = inIP.Server2ServerConnection;
            }

            if (listViewItem2 != null)
            {
                PresetOrganisation = ((OrganizationDetail)listViewItem2.Tag).UniqueName;
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // The flag is cleared here as well, so an exception thrown while it was set cannot
            // block later password swapping.
            selectingAppAccess = false;
            Cursor.Current = Cursors.Default;
        }
    }

    /// <summary>
    /// Clears the fields and the original and authenticated tokens. The Preset snapshot is taken
    /// from the cleared controls, so an empty form counts as unchanged.
    /// </summary>
    public void ResetConnection()
    {
        try
        {
            CurrentInitParameters = null;
            tbDiscoveryWebService.Text = null;
            tbDomain.Text = null;
            LogTextBox.Text = null;
            tbPassword.Text = null;
            tbUserName.Text = null;
            lvDiscoveredOrgs.Items.Clear();
            ResetOrganisations();
            btnSTDConnect.Enabled = false;
            PresetServerName = tbDiscoveryWebService.Text;
            PresetCredentials = lblCredentialInfo.Text;
            PresetUserName = tbUserName.TextTrimmed();
            PresetPwd = tbPassword.TextTrimmed();
            PresetDomain = tbDomain.TextTrimmed();
            PresetIntegrated = chkWebServiceIntegratedSecurity.Checked;
            PresetProfileGuid = null;
            originalS2SConnection = null;
            originalS2SEnabled = null;
            convertedS2SConnectionDisco = null;
            originalUseLocalDiscovery = null;
            authenticatedS2SConnection = null;
            authenticatedS2SConnectionDisco = null;
        }
        catch
        {
        }
        finally
        {
            Cursor.Current = Cursors.Default;
        }
    }

    /// <summary>
    /// A profile counts as changed when the address, the credential label, the chosen organisation,
    /// the logon fields or the server-to-server settings differ from the snapshot made in
    /// LoadConnection. OverridenHasChanged only decides when nothing else differs.
    /// CurrentInitParameters must not be null.
    /// </summary>
    public bool ProfileChanged
    {
        get
        {
            bool changed = false;
            // On a server product, unless the app domain is treated as a client, the organisation
            // choice is left out of the comparison.
            if (ManagedConnection.Instance.ProductType == ALVORIA.CrmDataProvider.Titan.Settings.eProductType.server && !InitParameters.TreatAppDomainAsClient)
            {
                changed = PresetServerName != tbDiscoveryWebService.Text || PresetCredentials != lblCredentialInfo.Text;
            }
            else if (lvDiscoveredOrgs.SelectedItems != null && lvDiscoveredOrgs.SelectedItems.Count > 0)
            {
                changed = PresetServerName != tbDiscoveryWebService.Text || PresetCredentials != lblCredentialInfo.Text || PresetOrganisation != ((OrganizationDetail)lvDiscoveredOrgs.SelectedItems[0].Tag).UniqueName;
            }
            else
            {
                changed = PresetServerName != tbDiscoveryWebService.Text || PresetCredentials != lblCredentialInfo.Text;
            }

            if (PresetIntegrated != chkWebServiceIntegratedSecurity.Checked)
            {
                changed = true;
            }
            else if (PresetUserName != tbUserName.TextTrimmed() || PresetPwd != tbPassword.TextTrimmed() || PresetDomain != tbDomain.TextTrimmed())
            {
                changed = true;
            }

            // Token comparisons apply only where the token is in use: the CRM token only when
            // server-to-server is enabled, and the discovery token only when global discovery is
            // used.
            if (CurrentInitParameters.Server2ServerEnabled != s2sCheckbox.Checked || (CurrentInitParameters.Server2ServerEnabled && PresetAdal != CurrentInitParameters.Server2ServerConnection) || loadedUseLocalDiscovery != CurrentInitParameters.UseLocalDiscovery || (!CurrentInitParameters.UseLocalDiscovery && PresetAdalDisco != CurrentInitParameters.Server2ServerConnectionDisco))
            {
                changed = true;
            }

            if (!changed && CurrentInitParameters.OverridenHasChanged.HasValue)
            {
                changed = CurrentInitParameters.OverridenHasChanged.Value;
            }

            return changed;
        }
    }

    /// <summary>
    /// Same as ProfileChanged, except that token and discovery changes are ignored; only the
    /// server-to-server switch is compared.
    /// </summary>
    public bool ProfileChangedExceptAdalToken
    {
        get
        {
            bool changed = false;
            if (ManagedConnection.Instance.ProductType == ALVORIA.CrmDataProvider.Titan.Settings.eProductType.server && !InitParameters.TreatAppDomainAsClient)
            {
                changed = PresetServerName != tbDiscoveryWebService.Text || PresetCredentials != lblCredentialInfo.Text;
            }
            else if (lvDiscoveredOrgs.SelectedItems != null && lvDiscoveredOrgs.SelectedItems.Count > 0)
            {
                changed = PresetServerName != tbDiscoveryWebService.Text || PresetCredentials != lblCredentialInfo.Text || PresetOrganisation != ((OrganizationDetail)lvDiscoveredOrgs.SelectedItems[0].Tag).UniqueName;
            }
            else
            {
                changed = PresetServerName != tbDiscoveryWebService.Text || PresetCredentials != lblCredentialInfo.Text;
            }

            if (PresetIntegrated != chkWebServiceIntegratedSecurity.Checked)
            {
                changed = true;
            }
            else if (PresetUserName != tbUserName.TextTrimmed() || PresetPwd != tbPassword.TextTrimmed() || PresetDomain != tbDomain.TextTrimmed())
            {
                changed = true;
            }

            if (CurrentInitParameters.Server2ServerEnabled != s2sCheckbox.Checked)
            {
                changed = true;
            }

            return changed;
        }
    }

    public bool ServerChanged => PresetServerName != tbDiscoveryWebService.Text;

    public bool ConfirmSuccessfullConnection { get; set; }

    public bool ShowLogButton
    {
        get { return btnAdvLogin.Visible; }
        set
        {
            btnAdvLogin.Visible = value;
        }
    }

    /// <summary>
    /// New lines are put on top, so the log reads newest first. This handler is raised by the
    /// debugger, and DetachLogCollector removes it when the control is disposed.
    /// </summary>
    private void WriteLogLine(PerfectCoding.DebugLine inLine)
    {
        DateTime now = DateTime.Now;
        LogTextBox.Text = "[" + now.ToLongTimeString() + "] : " + inLine.Message + Environment.NewLine + LogTextBox.Text;
    }

    /// <summary>
    /// The server, logon and organisation panels start disabled. They are enabled again once a
    /// connection type is chosen.
    /// </summary>
    private void InitializeControlStates()
    {
        pnlProfile.Enabled = true;
        pnlServer.Enabled = false;
        UserDomainPanel.Enabled = false;
        pnlLogin.Enabled = false;
        pnlLog.Enabled = true;
        pnlButtons.Enabled = true;
        tbDiscoveryWebService.Enabled = true;
    }

    private void EnableServerControls()
    {
        if (rbSTDConnection.Checked || rbSTD365.Checked)
        {
            pnlServer.Enabled = true;
            tbDiscoveryWebService.Enabled = true;
            tbDomain.Enabled = true;
        }
        else if (rbMs365Hybrid.Checked || rbMs365.Checked)
        {
            pnlServer.Enabled = true;
            tbDiscoveryWebService.Enabled = true;
            tbDomain.Enabled = false;
            pnlServer.Enabled = true;
        }

        EnableLogonControls();
    }

    /// <summary>
    /// Online types never use integrated security or a domain. For the other types,
    /// PreferExplictiLogon and then DisableIntegratedSecurity override the default of integrated
    /// security for on-premise and explicit logon for hosted.
    /// </summary>
    private void EnableLogonControls()
    {
        UserDomainPanel.Enabled = true;
        chkWebServiceIntegratedSecurity.Enabled = true;
        if (rbMs365Hybrid.Checked || rbMs365.Checked)
        {
            chkWebServiceIntegratedSecurity.Checked = false;
            chkWebServiceIntegratedSecurity_CheckedChanged(chkWebServiceIntegratedSecurity, null);
            chkWebServiceIntegratedSecurity.Enabled = false;
            tbDomain.Enabled = false;
            tbDomain.Text = string.Empty;
            // App access hides the credential row, since its user is entered in the advanced
            // panel.
            pnlAppToken.Visible = !rbMs365.Checked;
        }
        else
        {
            pnlAppToken.Visible = true;
            tbDomain.Enabled = true;
            if (PreferExplictiLogon)
            {
                chkWebServiceIntegratedSecurity.Checked = false;
            }
            else if (rbSTDConnection.Checked)
            {
                chkWebServiceIntegratedSecurity.Checked = true;
            }
            else
            {
                chkWebServiceIntegratedSecurity.Checked = false;
            }

            chkWebServiceIntegratedSecurity_CheckedChanged(chkWebServiceIntegratedSecurity, null);
        }

        if (PreferExplictiLogon)
        {
            chkWebServiceIntegratedSecurity.Enabled = true;
            chkWebServiceIntegratedSecurity.Checked = false;
            chkWebServiceIntegratedSecurity_CheckedChanged(chkWebServiceIntegratedSecurity, null);
        }

        if (DisableIntegratedSecurity)
        {
            chkWebServiceIntegratedSecurity.Enabled = false;
            chkWebServiceIntegratedSecurity.Checked = false;
            chkWebServiceIntegratedSecurity_CheckedChanged(chkWebServiceIntegratedSecurity, null);
        }

        ResetOrganisations();
    }

    /// <summary>
    /// The list is cleared on every call. Organisation selection is allowed only when there is an
    /// address and either integrated security, a user name or server-to-server logon.
    /// </summary>
    private void ResetOrganisations()
    {
        lvDiscoveredOrgs.Items.Clear();
        if (string.IsNullOrEmpty(tbDiscoveryWebService.Text))
        {
            pnlLogin.Enabled = false;
            return;
        }

        if (!chkWebServiceIntegratedSecurity.Checked)
        {
            pnlLogin.Enabled = !string.IsNullOrEmpty(tbUserName.TextTrimmed()) || Server2ServerActive;
        }
        else
        {
            pnlLogin.Enabled = true;
        }

        btnSTDConnect.Enabled = lvDiscoveredOrgs.SelectedItems.Count == 1;
    }

    /// <summary>
    /// Switching server-to-server re-runs the Online type logic, and it swaps the user and password
    /// fields for the server-to-server notice.
    /// </summary>
    public void EvaluateAdal(bool inS2SEnabled)
    {
        if (CurrentInitParameters != null)
        {
            CurrentInitParameters.Server2ServerEnabled = inS2SEnabled;
        }

        if (rbMs365Hybrid.Checked)
        {
            ConnectionType_CheckedChanged(rbMs365Hybrid, new EventArgs());
        }

        pnlUserPassword.Visible = !Server2ServerActive;
        lblServer2ServerInfo.Visible = Server2ServerActive;
        if (!btnSTDLogin.Enabled)
        {
            // The Discover button is only ever enabled here, never disabled; a locally loaded
            // discovery keeps it off.
            btnSTDLogin.Enabled = !loadedUseLocalDiscovery;
        }

        pnlCredentials.Visible = !Server2ServerActive;
    }

    /// <summary>
    /// This handles all three standard radio buttons and is also called directly. The unchecked
    /// button's event returns after the restore and cancel steps, so the layout work runs once, for
    /// the checked button.
    /// </summary>
    private void ConnectionType_CheckedChanged(object sender, EventArgs e)
    {
        UserDomainPanel.Height = 93;
        s2sDefaultApplied = false;
        if (rbMs365Hybrid.Checked)
        {
            // Returning to the Online type restores the checkbox and password that were saved when
            // app access was chosen. If rbMs365 triggered this while the Online type is still
            // checked, the current password is kept for app access instead.
            if (sender != rbMs365)
            {
                if (savedS2SChecked.HasValue)
                {
                    s2sCheckbox.Checked = savedS2SChecked.Value;
                    savedS2SChecked = null;
                    if (savedHybridPassword != null)
                    {
                        tbPassword.Text = savedHybridPassword;
                    }

                    savedHybridPassword = null;
                }
            }
            else if (savedAppPassword == null)
            {
                savedAppPassword = tbPassword.Text;
            }
        }

        try
        {
            // Any pending browser authorisation wait is cancelled whenever the type changes.
            cancellationTokenSource?.Cancel();
        }
        catch
        {
        }

        if (!((RadioButton)sender).Checked)
        {
            return;
        }

        InitializeControlStates();
        tbDiscoveryWebService.Enabled = true;
        pnlS2S.Visible = rbMs365Hybrid.Checked;
        pnlAdvanced.Visible = rbMs365.Checked;
        if (rbMs365.Checked)
        {
            if (pnlClientInfo.Visible)
            {
                // Panel heights give room for the tenant row (143) or leave it out (113); the
                // other types use 93.
                UserDomainPanel.Height = 143;
            }
            else
            {
                UserDomainPanel.Height = 113;
            }

            // App access always runs as server-to-server. The handler is called directly so the
            // state is updated even if the checkbox was already ticked.
            s2sCheckbox.Checked = true;
            s2sCheckbox_CheckedChanged(s2sCheckbox, new EventArgs());
            btnSTDLogin.Enabled = !string.IsNullOrWhiteSpace(tbOAuthenticationInfo.Text);
            OnConnectionTypeSelected?.Invoke(InitParameters.eConnectionType.OnlineAppAccess);
        }
        else if (rbMs365Hybrid.Checked)
        {
            if (CurrentInitParameters == null || (CurrentInitParameters != null && CurrentInitParameters.Server2ServerEnabled))
            {
                if (CurrentInitParameters != null && CurrentInitParameters.Server2ServerEnabled)
                {
                    Server2ServerActive = true;
                }
            }

            if (Server2ServerActive)
            {
                Server2ServerActive = true;
                btnSTDLogin.Enabled = true;
                OnConnectionTypeSelected?.Invoke(InitParameters.eConnectionType.OnlineServer2Server);
            }
            else
            {
                OnConnectionTypeSelected?.Invoke(InitParameters.eConnectionType.OnlineWSTRUST);
            }
        }
        else
        {
            // The non-online types always use local discovery and never server-to-server.
            loadedUseLocalDiscovery = true;
            pnlServer.Visible = true;
            Server2ServerActive = false;
            if (rbSTDConnection.Checked)
            {
                OnConnectionTypeSelected?.Invoke(chkWebServiceIntegratedSecurity.Checked ? InitParameters.eConnectionType.OnPremiseIntegrated : InitParameters.eConnectionType.OnPremiseCredentials);
            }
            else
            {
                OnConnectionTypeSelected?.Invoke(InitParameters.eConnectionType.IFD);
            }
        }

        btnAlternativeProfile.Visible = false;
        if (rbSTDConnection.Checked && ManagedConnection.Instance.ProductType == ALVORIA.CrmDataProvider.Titan.Settings.eProductType.server)
        {
            btnAlternativeProfile.Visible = true;
        }

        EnableServerControls();
        // A new profile on the Online type starts with the alternate-server checkbox ticked, once
        // per type change.
        if (rbMs365Hybrid.Checked && !Server2ServerActive && CurrentInitParameters == null && !s2sDefaultApplied)
        {
            s2sDefaultApplied = true;
            if (!updatingS2SCheckbox)
            {
                s2sCheckbox.Checked = true;
            }
        }
    }

    public bool DisableUriFormatting
    {
        get { return disableUriFormatting; }
        set { disableUriFormatting = value; }
    }

    private void tbDiscoveryWebService_Leave(object sender, EventArgs e)
    {
        tbDiscoveryWebService.Text = (tbDiscoveryWebService.Text ?? string.Empty).Trim();
        // The organisation list is reset only if the address differs from its value on entering
        // the box.
        bool addressChanged = serverUrlOnEnter != tbDiscoveryWebService.Text;
        if (!tbDiscoveryWebService.Text.Like("http://*"))
        {
            if (!tbDiscoveryWebService.Text.Like("https://*"))
            {
                if (rbSTDConnection.Checked)
                {
                    tbDiscoveryWebService.Text = "http://" + tbDiscoveryWebService.Text;
                }
                else
                {
                    tbDiscoveryWebService.Text = "https://" + tbDiscoveryWebService.Text;
                }
            }
        }

        if (rbMs365Hybrid.Checked && tbDiscoveryWebService.Text.Like("http://*"))
        {
            tbDiscoveryWebService.Text = "https://" + tbDiscoveryWebService.Text.Substring(7);
        }

        try
        {
            if (!disableUriFormatting)
            {
                Uri uri = new Uri(tbDiscoveryWebService.Text);
                tbDiscoveryWebService.Text = uri.GetLeftPart(UriPartial.Authority);
            }
        }
        catch
        {
        }

        DetectServer();
        if (addressChanged)
        {
            ResetOrganisations();
        }
    }

    /// <summary>
    /// A DNS lookup only sets the status icon and tooltip. The "OK" or "Error" tag is read later to
    /// decide whether to offer the data centre list. A failed lookup does not block connecting.
    /// </summary>
    private void DetectServer()
    {
        try
        {
            Cursor = Cursors.WaitCursor;
            string host = new Uri(tbDiscoveryWebService.Text).Authority;
            // The authority of a Uri has no scheme, so only the port has to be stripped, for
            // example "host:5555" becomes "host".
            host = host.Replace("https://", string.Empty);
            if (host.IndexOf(":") > 0)
            {
                host = host.Substring(0, host.IndexOf(":"));
            }

            IPHostEntry hostEntry = Dns.GetHostEntry(host);
            pbDisco.Image = imgStatus.Images["OK"];
            pbDisco.Tag = "OK";
            toolTip.SetToolTip(pbDisco, "Dynamics CRM server detected at address: " + hostEntry.AddressList[0]);
        }
        catch
        {
            pbDisco.Image = imgStatus.Images["Error"];
            pbDisco.Tag = "Error";
            toolTip.SetToolTip(pbDisco, "No Dynamics CRM server detected - You may still try to connect.");
        }
        finally
        {
            Cursor = Cursors.Default;
        }
    }

    private void chkWebServiceIntegratedSecurity_CheckedChanged(object sender, EventArgs e)
    {
        tbUserName.Enabled = !chkWebServiceIntegratedSecurity.Checked;
        tbPassword.Enabled = !chkWebServiceIntegratedSecurity.Checked;
        tbDomain.Enabled = !chkWebServiceIntegratedSecurity.Checked;
        if (rbMs365Hybrid.Checked)
        {
            tbDomain.Enabled = false;
        }

        ResetOrganisations();
        UpdateCredentialInfo();
    }

    private void tbUserName_TextChanged(object sender, EventArgs e)
    {
        if (!chkWebServiceIntegratedSecurity.Checked)
        {
            ResetOrganisations();
        }

        UpdateCredentialInfo();
    }

    /// <summary>
    /// Serves as the Discover click handler and is also called from code. A non-null sender of type
    /// InitParameters supplies preset parameters, and a null event argument marks a non-interactive
    /// load.
    /// </summary>
    private void DiscoverOrganisations(object sender, EventArgs e)
    {
        PerfectCoding.IDebugger debugger = null;
        if (PerfectCoding.Debugger.DebuggingIsActive)
        {
            debugger = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("ConnectionControlCRM5.DiscoverOrganisations");
        }

        try
        {
            // A non-null event argument means a user action rather than a load. Only then is the
            // hosting login form pushed back and greyed, so that an authentication window can
            // appear above it.
            if (s2sCheckbox.Checked && e != null)
            {
                if (ownerForm == null)
                {
                    Control control = this;
                    // Walks up the parents until one is a LoginFormCRM5. If no such form is found,
                    // ownerForm stays null and nothing is greyed.
                    while (control.Parent != null && !(control.Parent is LoginFormCRM5))
                    {
                        control = control.Parent;
                    }

                    if (control.Parent != null && control.Parent is LoginFormCRM5)
                    {
                        ownerForm = (Form)control.Parent;
                    }
                }

                if (ownerForm != null)
                {
                    ownerForm.TopMost = false;
                    ownerFormBackColor = ownerForm.BackColor;
                    ownerForm.BackColor = Color.LightGray;
                }
            }

            try
            {
                // Any browser session left over from a previous sign-in is ended first, so the
                // next authentication starts fresh. A failure here is ignored.
                ALVORIA.CrmDataProvider.ADAL.Server2Server.WinInetHelper.EndBrowserSession();
            }
            catch
            {
            }

            Cursor = Cursors.WaitCursor;
            InitParameters presetParameters = sender as InitParameters;
            bool isDebug = PerfectCoding.Debugger.DebuggingIsActive;
            // Debugging is forced on so discovery always logs to the log box. The previous value
            // is restored after the outer try, but not if an exception escapes past the inner
            // catch.
            PerfectCoding.Debugger.DebuggingIsActive = true;
            try
            {
                InitParameters initParameters = new InitParameters();
                // When no host listens for the type selection, the Online type defaults to global
                // discovery.
                if (OnConnectionTypeSelected == null && rbMs365Hybrid.Checked)
                {
                    initParameters.UseLocalDiscovery = false;
                }

                lvDiscoveredOrgs.Items.Clear();
                List<OrganizationDetail> list = new List<OrganizationDetail>();
                Exception ex = null;
                if (OnInitParametersAditionalInfoRequest != null)
                {
                    initParameters = OnInitParametersAditionalInfoRequest(initParameters);
                }

                // Global discovery is used only for the Online connection with the
                // alternate-server checkbox ticked and discovery not forced local. App access
                // always takes the local path.
                if (!initParameters.UseLocalDiscovery && s2sCheckbox.Checked && !rbMs365.Checked)
                {
                    if (presetParameters != null)
                    {
                        initParameters = presetParameters;
                    }

                    // Only a real button click with plain event args drops the preset token. A
                    // refresh, a call with EventArgs.Empty or a call with null args keeps it, so
                    // ProfileChanged can still compare against the token that was loaded.
                    if (e != null && !(e is DiscoveryRefreshEventArgs) && e != EventArgs.Empty)
                    {
                        PresetAdal = null;
                    }

                    try
                    {
                        // The handler is removed before it is added, so repeated discoveries never
                        // register it twice. The finally block removes it again on every path.
                        AdalCore.OnUserAuthenticated -= OnDiscoveryConnectionAuthenticated;
                        AdalCore.OnUserAuthenticated += OnDiscoveryConnectionAuthenticated;
                        initParameters.UseLocalDiscovery = false;
                        initParameters.HandleGlobalProxySettings(debugger);
                        // An https address bypasses global discovery. A single synthetic
                        // organisation is built with a new random id, using the address authority
                        // as both names and the full address as both endpoints.
                        if (!useDirectAddress)
                        {
                            list = new List<OrganizationDetail>(GlobalDiscovery.Organizations(initParameters, tbDiscoveryWebService.Text).Organizations.Select(o => (OrganizationDetail)o));
                        }
                        else
                        {
                            list = new List<OrganizationDetail>();
                            OrganizationDetail organizationDetail = new OrganizationDetail();
                            Uri uri = new Uri(tbDiscoveryWebService.Text);
                            organizationDetail.OrganizationId = Guid.NewGuid();
                            organizationDetail.FriendlyName = uri.Authority;
                            organizationDetail.UniqueName = uri.Authority;
                            organizationDetail.Endpoints.Add(EndpointType.OrganizationService, uri.ToString());
                            organizationDetail.Endpoints.Add(EndpointType.WebApplication, uri.ToString());
                            list.Add(organizationDetail);
                        }

                        pnlLogin.Enabled = true;
                    }
                    catch (Exception discoveryException)
                    {
                        debugger?.Error("GlobalDiscovery:", discoveryException);
                        AdalCore.OnUserAuthenticated -= OnDiscoveryConnectionAuthenticated;
                    }
                    finally
                    {
                        AdalCore.OnUserAuthenticated -= OnDiscoveryConnectionAuthenticated;
                    }
                }
                else
                {
                    initParameters.UseLocalDiscovery = true;
                    // Custom client credentials are passed on only when both the id and the secret
                    // are filled in.
                    if (!string.IsNullOrWhiteSpace(txtCustomClientId.Text) && !string.IsNullOrWhiteSpace(txtCustomClientSecret.Text))
                    {
                        initParameters.CustomClientId = txtCustomClientId.Text;
                        initParameters.CustomClientSecret = txtCustomClientSecret.Text;
                    }

                    if (presetParameters == null)
                    {
                        initParameters.CrmDiscoveryName = tbDiscoveryWebService.Text;
                        initParameters.HttpsDiscovery = tbDiscoveryWebService.Text.Like("https://*");
                        initParameters.HttpsConnection = initParameters.HttpsDiscovery;
                        initParameters.WebServiceIntegratedSecurity = chkWebServiceIntegratedSecurity.Checked;
                        initParameters.UserName = tbUserName.TextTrimmed();
                        initParameters.UserPassword = tbPassword.TextTrimmed();
                        initParameters.UserDomain = tbDomain.TextTrimmed();
                        if (rbSTDConnection.Checked)
                        {
                            initParameters.CrmConnectionType = Definitions.eCrmConnectionType.crmStandard;
                        }
                        else if (rbSTD365.Checked)
                        {
                            initParameters.CrmConnectionType = Definitions.eCrmConnectionType.crmHosted;
                        }
                        else if (rbMs365Hybrid.Checked || rbMs365.Checked)
                        {
                            initParameters.CrmConnectionType = Definitions.eCrmConnectionType.crmLive;
                        }

                        initParameters.IsMSO365 = rbMs365Hybrid.Checked || rbMs365.Checked;
                        initParameters.Server2ServerEnabled = Server2ServerActive;
                        if (OnInitParametersAditionalInfoRequest != null)
                        {
                            initParameters = OnInitParametersAditionalInfoRequest(initParameters);
                            initParameters.HandleGlobalProxySettings(debugger);
                            if (initParameters.NLB)
                            {
                                if (initParameters.CrmConnectionType == Definitions.eCrmConnectionType.crmStandard)
                                {
                                    initParameters.NLBEndPointUrl = initParameters.CrmDiscoveryName + "/" + initParameters.OrganisationName + "/XRMServices/2011/Organization.svc";
                                }
                                else
                                {
                                    initParameters.NLBEndPointUrl = initParameters.CrmDiscoveryName + "/XRMServices/2011/Organization.svc";
                                }
                            }
                        }
                    }
                    else
                    {
                        initParameters = presetParameters;
                    }

                    string appUserInfo = tbOAuthenticationInfo.Text;
                    string serverUrl = tbDiscoveryWebService.Text;
                    if (!string.IsNullOrWhiteSpace(txtCrmOrganizationName.Text))
                    {
                        // App access sends the user and the tenant as one value in the form
                        // "user@tenant" when a tenant is given.
                        appUserInfo = appUserInfo + "@" + txtCrmOrganizationName.Text;
                    }

                    // For app access the organisation query below runs only after the token was
                    // verified synchronously. Otherwise the method returns early and the wait task
                    // takes over.
                    if (rbMs365.Checked)
                    {
                        bool authenticated = false;
                        try
                        {
                            AdalDesktopWebApp desktopWebApp = new AdalDesktopWebApp(appUserInfo, new Uri(serverUrl), initParameters.CustomCredentialsHandler);
                            desktopWebApp.RefreshToken();
                            desktopWebApp.Execute(new WhoAmIRequest());
                            string password = tbPassword.Text;
                            string enteredPassword = string.Empty;
                            // The password is only asked for when neither the text box nor a
                            // custom credentials handler supplies one. If the handler returns a
                            // custom client id, the empty password is passed on as it stands.
                            if (string.IsNullOrWhiteSpace(password) && initParameters?.CustomCredentialsHandler?.Invoke()?.CustomClientId == null)
                            {
                                ALVORIA.CrmDataProvider.Forms.Controls.InputBox("Please enter the password of the application user.", "Application User", ref enteredPassword);
                            }

                            try
                            {
                                if (string.IsNullOrWhiteSpace(password))
                                {
                                    desktopWebApp.VerifySecurityToken(desktopWebApp.CrmUserName, enteredPassword, initParameters);
                                }
                                else
                                {
                                    // A typed password is protected before verification. A
                                    // password entered in the input box is passed unprotected.
                                    desktopWebApp.VerifySecurityToken(desktopWebApp.CrmUserName, password.bjy(), initParameters);
                                }
                            }
                            catch (TokenSecurityException tokenException)
                            {
                                initParameters.UserPassword = null;
                                if (MessageBox.Show(tokenException.Message + "\r\n\r\nDo you want to open the application user registration now?", "Security Token Verification", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                {
                                    // The registration page is reached under the server URL with
                                    // its trailing slashes trimmed. A custom client is identified
                                    // by its client id; otherwise the application user name is
                                    // sent.
                                    string registrationUrl = serverUrl.Trim('/') + "/appuserregistration";
                                    if (initParameters.CustomClientId != null)
                                    {
                                        registrationUrl = registrationUrl + "?clientid=" + initParameters.CustomClientId;
                                    }
                                    else
                                    {
                                        registrationUrl = registrationUrl + "?user=" + desktopWebApp.CrmUserName;
                                    }

                                    System.Diagnostics.Process.Start(registrationUrl);
                                }

                                tbPassword.Text = string.Empty;
                                // A failed token verification ends discovery here, with no
                                // organisations listed. The password box is cleared so that a
                                // stale password is not tried again on the next attempt.
                                return;
                            }

                            initParameters.Server2ServerConnection = desktopWebApp.SaveConnection(null);
                            authenticated = true;
                            // VerifySecurityToken may have set UserPassword on the parameters; it
                            // is shown back in unprotected form so the box matches what was
                            // verified.
                            tbPassword.Text = initParameters.UserPassword.bkb();
                        }
                        catch
                        {
                            MessageBox.Show("The application user could not be authenticated. Please complete the authorization in your browser.", "App Authentication");
                            // Any failure other than a token exception, including the WhoAmI call,
                            // falls back to interactive authorisation in the browser, followed by
                            // the background wait below.
                            System.Diagnostics.Process.Start(serverUrl.Trim('/') + "/appuserauthorization?user=" + appUserInfo);
                        }

                        if (!authenticated)
                        {
                            // The Discover button is swapped for the progress bar, label and
                            // cancel button while the browser authorisation is outstanding. This
                            // stops a second discovery from starting on top of the pending one.
                            btnSTDLogin.Visible = false;
                            pbAuthentication.Visible = true;
                            lblAuthentication.Visible = true;
                            btnCancelAuthentication.Visible = true;
                            btnCancelAuthentication.Enabled = true;
                            // A fresh token source is made for each wait.
                            // ConnectionType_CheckedChanged and the cancel button both cancel
                            // whichever source is current, so switching the connection type also
                            // stops a pending app authorisation.
                            cancellationTokenSource = new CancellationTokenSource();
                            CancellationToken token = cancellationTokenSource.Token;
                            // The browser authorisation is polled off the UI thread. The
                            // continuation runs whether the wait finishes, fails or is cancelled,
                            // so CompleteAppAuthentication has to restore the hidden Discover
                            // button and the progress controls in every case.
                            Task.Run(() => WaitForAppAuthentication(serverUrl, appUserInfo, initParameters, token), token).ContinueWith(task => CompleteAppAuthentication(task, serverUrl, appUserInfo, initParameters));
                            return;
                        }
                    }

                    try
                    {
                        CrmService2011.OnOnlineTypeMismatch += OnOnlineTypeMismatchRaised;
                        AdalCore.OnUserAuthenticated += OnServerConnectionAuthenticated;
                        // A null or empty event argument means a load or an internal refresh, so
                        // the organisation query flag is not switched on. The flag is always reset
                        // in the finally block below.
                        if (e != null && e != EventArgs.Empty)
                        {
                            CrmService2011.EnableOrgQuery = true;
                        }

                        // Handlers are attached only for the duration of this call, so events
                        // fired by later connections do not overwrite this control's captured
                        // tokens.
                        list = ManagedConnection.Instance.CrmCommunicatorVolatile.CrmOrganisations(initParameters);
                        debugger?.Information("Organisations found: " + (list?.Count ?? 0));
                    }
                    catch (Microsoft.IdentityModel.Clients.ActiveDirectory.AdalException adalException)
                    {
                        debugger?.Error("Error in CRM Organisations method", adalException);
                        ex = adalException;
                    }
                    catch (Exception organisationsException)
                    {
                        debugger?.Error("Error in CRM Organisations method", organisationsException);
                        ex = organisationsException;
                    }
                    finally
                    {
                        CrmService2011.EnableOrgQuery = false;
                        CrmService2011.OnOnlineTypeMismatch -= OnOnlineTypeMismatchRaised;
                        AdalCore.OnUserAuthenticated -= OnServerConnectionAuthenticated;
                    }
                }

                // A null list does not count as empty here; with null, the code skips the messages
                // and falls through to the listing step.
                if (list?.Count == 0)
                {
                    Cursor = Cursors.Default;
                    // The data centre picker is offered only for the Online type when DNS
                    // detection of the address failed.
                    if (rbMs365Hybrid.Checked && pbDisco.Tag.ToString() == "Error")
                    {
                        string message = "No Dynamics 365 organisation could be retrieved from the given address." + Environment.NewLine;
                        message = message + "Verify your syntax and click 'refresh' to try again or press 'Yes' to discover your deployed instances." + Environment.NewLine + Environment.NewLine;
                        message += "Do you wish to display the list of deployed Dynamics 365 Online Servers?";
                        string caption = "Unable to Connect";
                        if (ManagedConnection.Instance.Product != ALVORIA.CrmDataProvider.Titan.Settings.eProduct.Undefined)
                        {
                            caption = caption + " - " + ManagedConnection.Instance.ProductDisplayName;
                        }

                        if (initParameters.ShowErrorDialog && MessageBox.Show(this, message, caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            FrmListOnlineOrgs frmListOnlineOrgs = new FrmListOnlineOrgs(tbDiscoveryWebService.Text);
                            frmListOnlineOrgs.OnUpdateDataCenter += OnDataCenterSelected;
                            frmListOnlineOrgs.ShowDialog();
                            frmListOnlineOrgs.OnUpdateDataCenter -= OnDataCenterSelected;
                        }
                    }
                    else if (CurrentInitParameters != null && CurrentInitParameters.Server2ServerEnabled && !(CurrentInitParameters.Server2ServerConnection ?? string.Empty).Like("x"))
                    {
                        string errorDetail = null;
                        if (ex != null)
                        {
                            errorDetail = ((!(ex is ServiceCriticalException) || !(ex as ServiceCriticalException).ContainsExceptionOfType(typeof(Microsoft.IdentityModel.Clients.ActiveDirectory.AdalException))) ? (Environment.NewLine + Environment.NewLine + ex.Message) : (Environment.NewLine + Environment.NewLine + (ex as ServiceCriticalException).FlatMessage));
                        }

                        CurrentInitParameters.SkipCrmOrganisationsMethod = true;
                        MessageBox.Show(this, "Unable to connect to " + ManagedConnection.Instance.ProductDisplayName + " to retrieve organisations for " + ManagedConnection.Instance.Product + Environment.NewLine + Environment.NewLine + "No Dynamics 365 organisation could be retrieved from the given address." + errorDetail, "Unable to Connect to " + ManagedConnection.Instance.Product);
                    }

                    if (ex != null)
                    {
                        // The same error text is shown again when an exception was captured. In
                        // the branch above, this means the user can see two dialogs.
                        int organisationCount = list?.Count ?? 0;
                        if (organisationCount <= 0)
                        {
                            string message = null;
                            message = ((!(ex is ServiceCriticalException) || !(ex as ServiceCriticalException).ContainsExceptionOfType(typeof(Microsoft.IdentityModel.Clients.ActiveDirectory.AdalException))) ? (Environment.NewLine + Environment.NewLine + ex.Message) : (Environment.NewLine + Environment.NewLine + (ex as ServiceCriticalException).FlatMessage));
                            MessageBox.Show(this, "Unable to connect to " + ManagedConnection.Instance.ProductDisplayName + " to retrieve organisations for " + ManagedConnection.Instance.Product + Environment.NewLine + Environment.NewLine + "No Dynamics 365 organisation could be retrieved from the given address." + message, "Unable to Connect to " + ManagedConnection.Instance.Product);
                        }
                    }

                    return;
                }

                if (list != null)
                {
                    OrganizationDetail currentServerOrganization = list.Where(IsCurrentServer).FirstOrDefault();
                    // When one listed organisation already matches the address box and the stored
                    // organisation name (or there is no stored name), only that entry is listed. A
                    // different name clears the match, and then every organisation is listed.
                    if (currentServerOrganization != null && currentServerOrganization.UniqueName != (CurrentInitParameters?.OrganisationName ?? currentServerOrganization.UniqueName))
                    {
                        currentServerOrganization = null;
                    }

                    foreach (OrganizationDetail item in list)
                    {
                        if (currentServerOrganization != null && item != currentServerOrganization)
                        {
                            continue;
                        }

                        ListViewItem listViewItem = new ListViewItem();
                        listViewItem.Text = item.FriendlyName;
                        // Image 0 marks local discovery and image 1 global. For a requested server
                        // product, global entries instead show 1 for system administrators and 2
                        // for other users.
                        listViewItem.ImageIndex = (initParameters.UseLocalDiscovery ? 0 : 1);
                        // Only global detail entries carry the IsUserSysAdmin flag; other entries
                        // keep the local or global image.
                        if (ManagedConnection.Instance.requestedType == ALVORIA.CrmDataProvider.Titan.Settings.eProductType.server && item is OrganizationGlobalDetail organizationGlobalDetail)
                        {
                            listViewItem.ImageIndex = (organizationGlobalDetail.IsUserSysAdmin ? 1 : 2);
                        }

                        listViewItem.SubItems.Add(item.UniqueName);
                        listViewItem.SubItems.Add(item.UrlName);
                        listViewItem.Tag = item;
                        lvDiscoveredOrgs.Items.Add(listViewItem);
                    }
                }

                try
                {
                    if (initParameters != null)
                    {
                        // The checkbox text is reset first. If there is no user name, it is left
                        // with an open parenthesis.
                        s2sCheckbox.Text = "Use alternate *.CRM* server or account (current user: ";
                        string crmAdalUser = initParameters.CrmAdalUser;
                        if (!string.IsNullOrEmpty(crmAdalUser))
                        {
                            s2sCheckbox.Text = "Use alternate *.CRM* server or account (current user: " + crmAdalUser + ")";
                        }
                    }
                }
                catch
                {
                }
            }
            catch (Exception discoveryException)
            {
                LogTextBox.Text = "[" + DateTime.Now.ToLongTimeString() + "]: " + discoveryException.Message + Environment.NewLine + LogTextBox.Text;
                MessageBox.Show(this, "Invalid URL. Please check syntax.", "Exception Handler", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            PerfectCoding.Debugger.DebuggingIsActive = isDebug;
        }
        finally
        {
            Cursor = Cursors.Default;
            debugger?.StopMemberDebugging();
            if (ownerForm != null)
            {
                // The owner form gets back its saved colour and the configured top-most state even
                // when discovery throws.
                ownerForm.TopMost = LoginFormCRM5.TopMostDialog;
                ownerForm.BackColor = ownerFormBackColor;
            }
        }
    }

    private void OnServerConnectionAuthenticated(string connection)
    {
        authenticatedS2SConnection = connection;
    }

    private void OnDiscoveryConnectionAuthenticated(string connection)
    {
        authenticatedS2SConnectionDisco = connection;
    }

    private void OnOnlineTypeMismatchRaised(bool value)
    {
        OnOnlineTypeMismatch?.Invoke(value);
    }

    private void OnDataCenterSelected(string dataCenter)
    {
        tbDiscoveryWebService.Text = tbDiscoveryWebService.Text.Substring(0, tbDiscoveryWebService.Text.ToLower().IndexOf("crm")) + "crm." + dataCenter.Trim('.');
        DetectServer();
        if (pbDisco.Tag.ToString() == "OK")
        {
            DiscoverOrganisations(btnSTDLogin, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Server-to-server and tooling connections need only an address, plus a user for app access.
    /// The credential label is left unchanged for them, so it keeps its last value.
    /// </summary>
    private void UpdateCredentialInfo()
    {
        if (Server2ServerActive || (CurrentInitParameters != null && (CurrentInitParameters.Server2ServerEnabled || CurrentInitParameters.ToolingConnectionEnabled)))
        {
            if (rbMs365.Checked)
            {
                btnSTDLogin.Enabled = !string.IsNullOrEmpty(tbDiscoveryWebService.Text) && !string.IsNullOrWhiteSpace(tbOAuthenticationInfo.Text);
                return;
            }

            btnSTDLogin.Enabled = !string.IsNullOrEmpty(tbDiscoveryWebService.Text);
            return;
        }

        string missingInfo = "Please ensure to have entered all required information (Discovery Service URL,[Domain] and User Name)";
        string credentialInfoFormat = "Server: {0} / User: {1}";
        if (!string.IsNullOrEmpty(tbDiscoveryWebService.Text) && (chkWebServiceIntegratedSecurity.Checked || (!chkWebServiceIntegratedSecurity.Checked && !string.IsNullOrEmpty(tbUserName.TextTrimmed()))))
        {
            string arg = string.Empty;
            if (chkWebServiceIntegratedSecurity.Checked)
            {
                arg = "Logged on user: " + WindowsIdentity.GetCurrent().Name + ";";
            }
            else
            {
                arg = tbDomain.TextTrimmed() + ((!string.IsNullOrEmpty(tbDomain.TextTrimmed())) ? "\\" : string.Empty) + tbUserName.TextTrimmed();
            }

            lblCredentialInfo.Text = string.Format(credentialInfoFormat, tbDiscoveryWebService.Text, arg);
            btnSTDLogin.Enabled = true;
            return;
        }

        btnSTDLogin.Enabled = false;
        lblCredentialInfo.Text = missingInfo;
    }

    private void lvDiscoveredOrgs_SelectedIndexChanged(object sender, EventArgs e)
    {
        btnSTDConnect.Enabled = lvDiscoveredOrgs.SelectedItems.Count == 1;
        if (lvDiscoveredOrgs.SelectedItems.Count > 0)
        {
            PreSelectedItem = lvDiscoveredOrgs.SelectedItems[0];
        }

        // Selecting a non-global organisation for the Online type moves the address to its web
        // application endpoint and rewrites the resource in both stored tokens, so the token fits
        // the new host.
        if (rbMs365Hybrid.Checked && s2sCheckbox.Checked && lvDiscoveredOrgs.SelectedItems.Count > 0 && !(lvDiscoveredOrgs.SelectedItems[0].Tag is OrganizationGlobalDetail) && lvDiscoveredOrgs.SelectedItems[0].Tag is OrganizationDetail organizationDetail && organizationDetail != null)
        {
            try
            {
                string webApplicationUrl = organizationDetail.Endpoints[EndpointType.WebApplication].TrimEnd('/');
                if (tbDiscoveryWebService.Text.Equals(webApplicationUrl, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                tbDiscoveryWebService.Text = webApplicationUrl;
                if (CurrentInitParameters != null)
                {
                    CurrentInitParameters.CrmDiscoveryName = webApplicationUrl;
                    CurrentInitParameters.Server2ServerConnection = AdalCore.UpdateResourceInToken(CurrentInitParameters.Server2ServerConnection, webApplicationUrl);
                }

                authenticatedS2SConnection = AdalCore.UpdateResourceInToken(authenticatedS2SConnection, webApplicationUrl);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Builds the final parameters from the form and the chosen organisation, then tests them by
    /// asking for the current user. Returns true only when a user id other than Guid.Empty comes
    /// back.
    /// </summary>
    public bool ValidateConnection()
    {
        Cursor = Cursors.WaitCursor;
        // CurrentInitParameters is created when missing, so callers can read it after this method
        // even when validation fails.
        if (CurrentInitParameters == null)
        {
            CurrentInitParameters = new InitParameters();
            if (OnConnectionTypeSelected == null && rbMs365Hybrid.Checked)
            {
                CurrentInitParameters.UseLocalDiscovery = false;
            }
        }

        // Either a list selection or a remembered item is needed. PreSelectedItem can stay set
        // after the list was cleared and rebuilt.
        if (lvDiscoveredOrgs.SelectedItems.Count != 1 && PreSelectedItem == null)
        {
            btnSTDConnect.Enabled = false;
            Cursor = Cursors.Default;
            return false;
        }

        OrganizationGlobalDetail organizationGlobalDetail = null;
        if (lvDiscoveredOrgs.SelectedItems.Count > 0)
        {
            OrganizationGlobalDetail selectedGlobalDetail = lvDiscoveredOrgs.SelectedItems[0].Tag as OrganizationGlobalDetail;
            if (selectedGlobalDetail != null)
            {
                organizationGlobalDetail = selectedGlobalDetail;
                if (ManagedConnection.Instance.ProductType == ALVORIA.CrmDataProvider.Titan.Settings.eProductType.server && !organizationGlobalDetail.IsUserSysAdmin && MessageBox.Show("Please be aware that non system administrator accounts will not be able to connect to the SRM Server. You may only login as a SRM Client. \r\nDo you still want to proceed?", "Warning! SRM Connection", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                {
                    Cursor = Cursors.Default;
                    return false;
                }
            }
        }

        bool isDebug = PerfectCoding.Debugger.DebuggingIsActive;
        PerfectCoding.Debugger.DebuggingIsActive = true;
        try
        {
            InitParameters initParameters = CurrentInitParameters;
            if (OnInitParametersAditionalInfoRequest != null)
            {
                initParameters = OnInitParametersAditionalInfoRequest(initParameters);
            }

            bool useGlobalDiscovery = false;
            // An https address means a direct connection, so local discovery is forced.
            if (useDirectAddress)
            {
                initParameters.UseLocalDiscovery = true;
            }

            // The global discovery path takes the URL, the organisation id and a per-organisation
            // token from the global entry. If the preset token was the stored one, the snapshot
            // follows the new token so this does not count as a change.
            if (!initParameters.UseLocalDiscovery && Server2ServerActive && !rbMs365.Checked)
            {
                useGlobalDiscovery = true;
                if (organizationGlobalDetail != null)
                {
                    initParameters.HttpsDiscovery = true;
                    initParameters.HttpsConnection = true;
                    initParameters.UseLocalDiscovery = false;
                    initParameters.CrmDiscoveryName = organizationGlobalDetail.Url;
                    initParameters.DiscoveryWebServiceUrl = organizationGlobalDetail.Url.TrimEnd('/') + "/XRMServices/2011/Organization.svc";
                    initParameters.OrganizationID = new Guid(organizationGlobalDetail.Id);
                    if (authenticatedS2SConnectionDisco != null)
                    {
                        initParameters.Server2ServerConnectionDisco = authenticatedS2SConnectionDisco;
                    }

                    bool presetTokenWasStored = PresetAdal == initParameters.Server2ServerConnection;
                    initParameters.Server2ServerConnection = GlobalDiscovery.GetAdalForOrganization(initParameters.Server2ServerConnectionDisco, organizationGlobalDetail);
                    if (presetTokenWasStored)
                    {
                        PresetAdal = initParameters.Server2ServerConnection;
                    }

                    // The per-organisation token replaces any token captured during discovery, so
                    // it is not overwritten further down.
                    authenticatedS2SConnection = null;
                    initParameters.Server2ServerEnabled = true;
                }
            }

            if (!useGlobalDiscovery)
            {
                initParameters.HttpsDiscovery = tbDiscoveryWebService.Text.Like("https://*");
                initParameters.HttpsConnection = initParameters.HttpsDiscovery;
                initParameters.CrmDiscoveryName = tbDiscoveryWebService.Text;
                initParameters.UseLocalDiscovery = true;
            }

            initParameters.UserName = tbUserName.TextTrimmed();
            initParameters.UserPassword = tbPassword.TextTrimmed();
            initParameters.UserDomain = tbDomain.TextTrimmed();
            initParameters.EnableEndPointFailover = true;
            initParameters.WebServiceIntegratedSecurity = chkWebServiceIntegratedSecurity.Checked;
            // The non-online types always clear both tokens and use local discovery.
            if (rbSTDConnection.Checked)
            {
                initParameters.CrmConnectionType = Definitions.eCrmConnectionType.crmStandard;
                initParameters.Server2ServerConnection = null;
                initParameters.Server2ServerConnectionDisco = null;
                initParameters.UseLocalDiscovery = true;
            }
            else if (rbSTD365.Checked)
            {
                initParameters.CrmConnectionType = Definitions.eCrmConnectionType.crmHosted;
                initParameters.Server2ServerConnection = null;
                initParameters.Server2ServerConnectionDisco = null;
                initParameters.UseLocalDiscovery = true;
            }
            else if (rbMs365Hybrid.Checked || rbMs365.Checked)
            {
                initParameters.CrmConnectionType = Definitions.eCrmConnectionType.crmLive;
            }

            // IsMSO365 is set only for the Online type here, not for app access.
            // DiscoverOrganisations sets it for both.
            initParameters.IsMSO365 = rbMs365Hybrid.Checked;
            if (!string.IsNullOrWhiteSpace(txtCustomClientId.Text) && !string.IsNullOrWhiteSpace(txtCustomClientSecret.Text))
            {
                initParameters.CustomClientId = txtCustomClientId.Text;
                initParameters.CustomClientSecret = txtCustomClientSecret.Text;
            }

            initParameters.Server2ServerEnabled = Server2ServerActive;
            if (initParameters.Server2ServerEnabled && authenticatedS2SConnection != null)
            {
                initParameters.Server2ServerConnection = authenticatedS2SConnection;
            }

            OrganizationDetail organizationDetail = null;
            try
            {
                organizationDetail = ((lvDiscoveredOrgs.SelectedItems.Count == 0) ? ((OrganizationDetail)PreSelectedItem.Tag) : ((OrganizationDetail)lvDiscoveredOrgs.SelectedItems[0].Tag));
            }
            catch
            {
            }

            // Returns without resetting the cursor and with no error message; this happens when
            // neither a selection nor a remembered item holds an organisation.
            if (organizationDetail == null)
            {
                return false;
            }

            initParameters.OrganisationName = organizationDetail.UniqueName;
            initParameters.OrganisationFriendlyName = organizationDetail.FriendlyName;
            // An empty id from discovery keeps the stored id; the connected organisation's id is
            // filled in after the test when it is still empty.
            if (organizationDetail.OrganizationId != Guid.Empty)
            {
                initParameters.OrganizationID = organizationDetail.OrganizationId;
            }

            initParameters.orgDetail = organizationDetail;
            if (!useGlobalDiscovery)
            {
                string serviceUrl = string.Empty;
                if (organizationDetail.Endpoints.Contains(EndpointType.OrganizationDataService))
                {
                    serviceUrl = organizationDetail.Endpoints[EndpointType.OrganizationDataService];
                }
                else
                {
                    serviceUrl = organizationDetail.Endpoints[EndpointType.OrganizationService];
                }

                if (serviceUrl.ToLower().Contains("organizationdata.svc"))
                {
                    try
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("Replacing the organization data service endpoint by the organization service endpoint.");
                        }
                    }
                    catch
                    {
                    }

                    if (organizationDetail.Endpoints.ContainsKey(EndpointType.WebApplication))
                    {
                        serviceUrl = organizationDetail.Endpoints[EndpointType.WebApplication].TrimEnd("/".ToCharArray()) + "/XRMServices/2011/Organization.svc";
                    }
                }

                initParameters.DiscoveryWebServiceUrl = serviceUrl;
            }

            if (OnInitParametersAditionalInfoRequest != null)
            {
                initParameters = OnInitParametersAditionalInfoRequest(initParameters);
                if (initParameters.NLB)
                {
                    if (initParameters.CrmConnectionType == Definitions.eCrmConnectionType.crmStandard)
                    {
                        initParameters.NLBEndPointUrl = initParameters.CrmDiscoveryName + "/" + initParameters.OrganisationName + "/XRMServices/2011/Organization.svc";
                    }
                    else
                    {
                        initParameters.NLBEndPointUrl = initParameters.CrmDiscoveryName + "/XRMServices/2011/Organization.svc";
                    }
                }
            }

            Application.DoEvents();
            CrmService2011 service = new CrmService2011(initParameters, null);
            // Listeners receive the service before the test call, so they can see it even when the
            // test fails.
            OnConnectionProxyTested?.Invoke(service);

            bool connected = service.GetCurrentCrmUser().UserId != Guid.Empty;
            if (connected)
            {
                try
                {
                    if (initParameters.OrganizationID == Guid.Empty)
                    {
                        initParameters.OrganizationID = service.LinkedOrganization.Id;
                    }
                }
                catch (Exception)
                {
                    LogTextBox.Text = "[" + DateTime.Now.ToLongTimeString() + "] - using GUID found in discovery only." + Environment.NewLine + LogTextBox.Text;
                }
            }

            // For direct addresses, the token of the working connection is kept in the parameters.
            if (connected && useDirectAddress)
            {
                initParameters.Server2ServerConnection = service.Server2ServerConnection().SaveConnection(null);
            }

            Cursor = Cursors.Default;
            return connected;
        }
        catch (Exception ex)
        {
            LogTextBox.Text = "[" + DateTime.Now.ToLongTimeString() + "]: " + ex.Message + Environment.NewLine + LogTextBox.Text;
            MessageBox.Show(this, "Invalid URL. Please check syntax.", "Exception Handler", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        finally
        {
            Cursor = Cursors.Default;
            PerfectCoding.Debugger.DebuggingIsActive = isDebug;
        }

        return false;
    }

    /// <summary>
    /// OnConnectionTested is raised only after validation has succeeded, and NewConnection is
    /// copied into the parameters last.
    /// </summary>
    private void btnSTDConnect_Click(object sender, EventArgs e)
    {
        if (!ValidateConnection())
        {
            MessageBox.Show(this, "Invalid URL. Please check syntax.", "Exception Handler", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return;
        }

        OnConnectionTested?.Invoke(CurrentInitParameters);

        try
        {
            // The delegated-access notice is shown only for non-online IFD connections of certain
            // server products; any error is ignored.
            if (CurrentInitParameters.CrmConnectionType != Definitions.eCrmConnectionType.crmLive && CurrentInitParameters.IsIFDConnected && ManagedConnection.Instance.ProductType == ALVORIA.CrmDataProvider.Titan.Settings.eProductType.server && (ManagedConnection.Instance.Product == ALVORIA.CrmDataProvider.Titan.Settings.eProduct.ActivityTools || ManagedConnection.Instance.Product == ALVORIA.CrmDataProvider.Titan.Settings.eProduct.GroupCalendar || ManagedConnection.Instance.Product == ALVORIA.CrmDataProvider.Titan.Settings.eProduct.DocumentsCorePack) && ManagedConnection.globalOptions != null)
            {
                List<object> noticeContent = new List<object>();
                string notice = "Information: Due to security constraints, " + Environment.NewLine + "this service will only provide delegated access to Dynamics 365 On-Premise Administrators." + Environment.NewLine + Environment.NewLine + "Service accounts can access all accessible OnPremise CRM organisations in-band." + Environment.NewLine + Environment.NewLine;
                if (ManagedConnection.Instance.Product == ALVORIA.CrmDataProvider.Titan.Settings.eProduct.DocumentsCorePack)
                {
                    notice = notice + "Documents are processed with the permissions of the service account." + Environment.NewLine + "Templates must be accessible to the service account." + Environment.NewLine + "Delegated access is granted per Dynamics 365 user." + Environment.NewLine + "Please review these permissions before you continue." + Environment.NewLine + Environment.NewLine;
                }

                notice += "+ ";
                noticeContent.Add(notice);
                noticeContent.Add(new string[2] { "Delegated Access Mode*", "App Token Mode" });
                RichMessageBox.ShowDialog(noticeContent, "Service Task Orchestration", DPRegistryController.ApplicationRegistryRoot, "Delegated_Access_Mode_Acknowledgment", true, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        catch
        {
        }

        if (ConfirmSuccessfullConnection)
        {
            MessageBox.Show(this, "Connections settings successfully validated. You're now logged on to organisation:\r\n" + CurrentInitParameters.OrganisationName, "Valid Connection Settings", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        CurrentInitParameters.NewConnection = GetNewConnection();
    }

    /// <summary>
    /// Cancelling puts back the server-to-server state captured at load. An enabled flag without a
    /// token is cleared first, then overwritten by the original flag if one was stored.
    /// </summary>
    private void btnSTDCancel_Click(object sender, EventArgs e)
    {
        if (MessageBox.Show(this, "Do you really wish to cancel?" + Environment.NewLine + "Your settings will NOT be saved.", "Cancel", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
        {
            return;
        }

        if (CurrentInitParameters != null)
        {
            if (CurrentInitParameters.Server2ServerEnabled && string.IsNullOrWhiteSpace(CurrentInitParameters.Server2ServerConnection))
            {
                CurrentInitParameters.Server2ServerEnabled = false;
            }

            CurrentInitParameters.Server2ServerConnectionDisco = originalS2SConnectionDisco;
            CurrentInitParameters.Server2ServerConnection = originalS2SConnection;
            if (originalS2SEnabled.HasValue)
            {
                CurrentInitParameters.Server2ServerEnabled = originalS2SEnabled.Value;
            }

            CurrentInitParameters.Server2ServerConnectionDisco = convertedS2SConnectionDisco;
            if (originalUseLocalDiscovery.HasValue)
            {
                CurrentInitParameters.UseLocalDiscovery = originalUseLocalDiscovery.Value;
            }
        }

        OnDialogClose?.Invoke(CurrentInitParameters);
    }

    private void tbDiscoveryWebService_TextChanged(object sender, EventArgs e)
    {
        // Any https address counts as a direct address, which changes both discovery and
        // validation.
        useDirectAddress = (tbDiscoveryWebService.Text ?? string.Empty).ToLower().Contains("https://");
        UpdateCredentialInfo();
    }

    private void tbDiscoveryWebService_Enter(object sender, EventArgs e)
    {
        serverUrlOnEnter = (tbDiscoveryWebService.Text ?? string.Empty).Trim();
        if (disableUriFormatting)
        {
            toolTip.Show("Needs to be fully qualified (e.g. https://orgname.yourdomain.com)", pbDisco, -120, 28, 2000);
        }
    }

    private void tbDomain_TextChanged(object sender, EventArgs e)
    {
        if (!chkWebServiceIntegratedSecurity.Checked)
        {
            ResetOrganisations();
        }

        UpdateCredentialInfo();
    }

    /// <summary>
    /// Showing the log grows the control by 139 pixels and hiding it shrinks it by the same amount.
    /// The host is told the size change so it can resize too.
    /// </summary>
    private void btnAdvLogin_Click(object sender, EventArgs e)
    {
        if (pnlLog.Visible)
        {
            Height -= 139;
            pnlLog.Visible = false;
            OnResize?.Invoke(0, -139);

            return;
        }

        Height += 139;
        pnlLog.Visible = true;
        OnResize?.Invoke(0, 139);
    }

    private void btnAlternativeProfile_Click(object sender, EventArgs e)
    {
        OnAlternativeProfileRequest?.Invoke();
    }

    private void btnClearDeviceId_Click(object sender, EventArgs e)
    {
        DeviceIdManager.ClearDeviceFile(null);
    }

    private void tbPassword_TextChanged(object sender, EventArgs e)
    {
        if (!chkWebServiceIntegratedSecurity.Checked)
        {
            ResetOrganisations();
        }
    }

    public void VerifyMFA()
    {
        UpdateCredentialInfo();
    }

    private void tbUserName_Leave(object sender, EventArgs e)
    {
        tbUserName.Text = (tbUserName.Text ?? string.Empty).Trim();
    }

    private void tbPassword_Leave(object sender, EventArgs e)
    {
        tbPassword.Text = (tbPassword.Text ?? string.Empty).Trim();
    }

    /// <summary>
    /// A double click on the status icon toggles automatic URL shortening. While it is off, the
    /// full path entered is kept.
    /// </summary>
    private void pbDisco_DoubleClick(object sender, EventArgs e)
    {
        if (!disableUriFormatting)
        {
            disableUriFormatting = true;
            toolTip.Show("Needs to be fully qualified (e.g. https://orgname.yourdomain.com)", pbDisco, -120, 28, 2000);
            return;
        }

        disableUriFormatting = false;
        toolTip.Show("Automatic URL formatting enabled.", pbDisco, -120, 28, 2000);
    }

    private void tbDomain_Leave(object sender, EventArgs e)
    {
        tbDomain.Text = (tbDomain.Text ?? string.Empty).Trim();
    }

    /// <summary>
    /// The flag keeps the Server2ServerActive setter from writing back to this checkbox.
    /// </summary>
    private void s2sCheckbox_CheckedChanged(object sender, EventArgs e)
    {
        updatingS2SCheckbox = true;
        Server2ServerActive = s2sCheckbox.Checked;
        if (!s2sCheckbox.Checked)
        {
            s2sCheckbox.Text = "Use alternate *.CRM* server or account (select for more options)";
        }

        updatingS2SCheckbox = false;
    }

    /// <summary>
    /// Counts as an application user when the text contains the configured client app id and the
    /// part after the last "@", with "#EXT#" removed, parses as a GUID.
    /// </summary>
    private bool IsAppUserInfo(string appUserInfo)
    {
        string clientWebAppId = AdalConfiguration.Instance[ALVORIA.CrmDataProvider.Titan.Settings.eProduct.Undefined].ClientWebAppId;
        if (appUserInfo.Contains(clientWebAppId))
        {
            Guid result;
            if (Guid.TryParse(appUserInfo.Split(new char[1] { '@' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault().Replace("#EXT#", string.Empty, StringComparison.OrdinalIgnoreCase), out result))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A user name needs at least two dots. An application user also needs the tenant row before
    /// Discover is enabled.
    /// </summary>
    private void tbOAuthenticationInfo_TextChanged(object sender, EventArgs e)
    {
        string userName = tbOAuthenticationInfo.Text;
        bool hasTwoDots = false;
        if (userName != null)
        {
            hasTwoDots = userName.Like("*.*.*");
        }

        pnlClientInfo.Visible = false;
        if (hasTwoDots)
        {
            if (!IsAppUserInfo(tbOAuthenticationInfo.Text))
            {
                btnSTDLogin.Enabled = true;
                txtCrmOrganizationName.Text = string.Empty;
                return;
            }

            pnlClientInfo.Visible = true;
            btnSTDLogin.Enabled = !string.IsNullOrEmpty(txtCrmOrganizationName.Text);
            return;
        }

        btnSTDLogin.Enabled = false;
    }

    private void btnCancelAuthentication_Click(object sender, EventArgs e)
    {
        cancellationTokenSource?.Cancel();
    }

    /// <summary>
    /// Waits until the application user has completed the authorization in the browser: every
    /// few seconds the sign-in is tried again, until it works (its connection is then kept in the
    /// parameters) or the wait is cancelled.
    /// </summary>
    private bool WaitForAppAuthentication(string serverUrl, string appUserInfo, InitParameters initParameters, CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            try
            {
                AdalDesktopWebApp desktopWebApp = new AdalDesktopWebApp(appUserInfo, new Uri(serverUrl), initParameters.CustomCredentialsHandler);
                desktopWebApp.RefreshToken();
                desktopWebApp.Execute(new WhoAmIRequest());
                initParameters.Server2ServerConnection = desktopWebApp.SaveConnection(null);
                return true;
            }
            catch (Exception)
            {
                token.WaitHandle.WaitOne(TimeSpan.FromSeconds(5));
            }
        }
        return false;
    }

    /// <summary>
    /// Ends the wait for the browser authorization on the UI thread: the progress controls give way
    /// to the Discover button again, and after a successful authorization the organisations are
    /// discovered with the new connection.
    /// </summary>
    private void CompleteAppAuthentication(Task<bool> task, string serverUrl, string appUserInfo, InitParameters initParameters)
    {
        if (InvokeRequired)
        {
            BeginInvoke(new Action(() => CompleteAppAuthentication(task, serverUrl, appUserInfo, initParameters)));
            return;
        }
        HideAuthenticationProgress(pbAuthentication);
        HideAuthenticationLabel(lblAuthentication);
        btnCancelAuthentication.Visible = false;
        btnCancelAuthentication.Enabled = false;
        btnSTDLogin.Visible = true;
        if (task.Status == TaskStatus.RanToCompletion && task.Result)
        {
            DiscoverOrganisations(initParameters, new DiscoveryRefreshEventArgs());
        }
    }

    /// <summary>
    /// Choosing app access saves the Online checkbox and password, then restores the app password
    /// held from before. While loading, only the saving step runs.
    /// </summary>
    private void rbMs365_CheckedChanged(object sender, EventArgs e)
    {
        OnLocalDiscoDefaults?.Invoke(InitParameters.eConnectionType.OnlineAppAccess);
        if (rbMs365.Checked)
        {
            loadedUseLocalDiscovery = true;
            savedS2SChecked = s2sCheckbox.Checked;
            savedHybridPassword = tbPassword.Text;
            if (selectingAppAccess)
            {
                return;
            }

            tbPassword.Text = savedAppPassword;
            savedAppPassword = null;
        }

        ConnectionType_CheckedChanged(rbMs365, e);
    }

    private void txtCrmOrganizationName_TextChanged(object sender, EventArgs e)
    {
        string userName = tbOAuthenticationInfo.Text;
        bool hasTwoDots = false;
        if (userName != null)
        {
            hasTwoDots = userName.Like("*.*.*");
        }

        if (hasTwoDots && IsAppUserInfo(tbOAuthenticationInfo.Text))
        {
            string organizationName = txtCrmOrganizationName.Text;
            bool isDomain = organizationName != null && organizationName.Like("*.*");
            Guid tenantId;
            // The tenant must be a domain with a dot or a GUID.
            btnSTDLogin.Enabled = isDomain || Guid.TryParse(txtCrmOrganizationName.Text, out tenantId);
        }
    }

    /// <summary>
    /// The custom client fields show only while the checkbox is ticked, and the checkbox hides
    /// itself once they are shown. Clearing both fields unticks it only while it is hidden.
    /// </summary>
    private void CustomClient_Changed(object sender, EventArgs e)
    {
        if (!enableMFACheckBox.Visible && string.IsNullOrWhiteSpace(txtCustomClientId.Text) && string.IsNullOrWhiteSpace(txtCustomClientSecret.Text))
        {
            enableMFACheckBox.Checked = false;
        }

        CustomClientId.Visible = enableMFACheckBox.Checked;
        txtCustomClientId.Visible = enableMFACheckBox.Checked;
        CustomClientSecret.Visible = enableMFACheckBox.Checked;
        txtCustomClientSecret.Visible = enableMFACheckBox.Checked;
        enableMFACheckBox.Visible = !enableMFACheckBox.Checked;
    }

    private void tbOAuthenticationInfo_Enter(object sender, EventArgs e)
    {
        appUserInfoOnEnter = tbOAuthenticationInfo.Text;
    }

    /// <summary>
    /// Changing the application user clears the stored client secret, so it is never sent for
    /// another user.
    /// </summary>
    private void tbOAuthenticationInfo_Leave(object sender, EventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(appUserInfoOnEnter) && !appUserInfoOnEnter.Equals(tbOAuthenticationInfo.Text, StringComparison.OrdinalIgnoreCase))
        {
            txtCustomClientSecret.Text = string.Empty;
        }
    }

    private void HideAuthenticationProgress(ProgressBar progressBar)
    {
        pbAuthentication.Visible = false;
    }

    private void HideAuthenticationLabel(Label label)
    {
        lblAuthentication.Visible = false;
    }

    private void HideCancelAuthentication(Button button)
    {
        btnCancelAuthentication.Visible = false;
    }

    /// <summary>
    /// Matches the web application endpoint to the address box without regard to case. A null
    /// detail compares as an empty string.
    /// </summary>
    private bool IsCurrentServer(OrganizationDetail organizationDetail)
    {
        string webApplication = (organizationDetail != null) ? organizationDetail.Endpoints[EndpointType.WebApplication] : null;
        return (webApplication ?? string.Empty).Equals(tbDiscoveryWebService.Text, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The log handler is detached only when there are designer components.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            DetachLogCollector();
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ConnectionControlCRM5));
        pnlProfile = new Panel();
        gbProfile = new GroupBox();
        rbMs365 = new RadioButton();
        rbMs365Hybrid = new RadioButton();
        rbSTD365 = new RadioButton();
        rbSTDConnection = new RadioButton();
        label4 = new Label();
        pnlServer = new Panel();
        gbServer = new GroupBox();
        pbDisco = new PictureBox();
        tbDiscoveryWebService = new WaterMarkTextBox();
        label3 = new Label();
        UserDomainPanel = new Panel();
        gbUser = new GroupBox();
        pnlAdvanced = new Panel();
        pnlCustomClientInformation = new Panel();
        enableMFACheckBox = new CheckBox();
        txtCustomClientSecret = new TextBox();
        txtCustomClientId = new TextBox();
        CustomClientId = new Label();
        CustomClientSecret = new Label();
        pnlClientInfo = new Panel();
        txtCrmOrganizationName = new TextBox();
        lblCrmOrganizationName = new Label();
        pnlOAuthenticationInfo = new Panel();
        tbOAuthenticationInfo = new TextBox();
        lblOAuthenticationInfo = new Label();
        pnlLogon = new Panel();
        pnlUserPassword = new Panel();
        tbDomain = new TextBox();
        lblUserName = new Label();
        tbUserName = new TextBox();
        lblDomain = new Label();
        lblPassword = new Label();
        tbPassword = new TextBox();
        lblServer2ServerInfo = new Label();
        pnlAppToken = new Panel();
        pnlS2S = new Panel();
        s2sCheckbox = new CheckBox();
        pnlCredentials = new Panel();
        lblCredentialInfo = new Label();
        chkWebServiceIntegratedSecurity = new CheckBox();
        pnlLogin = new Panel();
        gbOrg = new GroupBox();
        lvDiscoveredOrgs = new ListView();
        colFriendlyName = new ColumnHeader();
        colUniqueName = new ColumnHeader();
        colWebUrl = new ColumnHeader();
        imgOrganisations = new ImageList(components);
        btnSTDLogin = new Button();
        pnlButtons = new Panel();
        btnClearDeviceId = new Button();
        btnAlternativeProfile = new Button();
        btnAdvLogin = new Button();
        btnSTDConnect = new Button();
        btnSTDCancel = new Button();
        pnlLog = new Panel();
        gbLog = new GroupBox();
        tbLog = new TextBox();
        pnlTest = new Panel();
        btnCancelAuthentication = new Button();
        lblAuthentication = new Label();
        pbAuthentication = new ProgressBar();
        imgStatus = new ImageList(components);
        pnlProfile.SuspendLayout();
        gbProfile.SuspendLayout();
        pnlServer.SuspendLayout();
        gbServer.SuspendLayout();
        ((ISupportInitialize)pbDisco).BeginInit();
        UserDomainPanel.SuspendLayout();
        gbUser.SuspendLayout();
        pnlAdvanced.SuspendLayout();
        pnlCustomClientInformation.SuspendLayout();
        pnlClientInfo.SuspendLayout();
        pnlOAuthenticationInfo.SuspendLayout();
        pnlLogon.SuspendLayout();
        pnlUserPassword.SuspendLayout();
        pnlAppToken.SuspendLayout();
        pnlS2S.SuspendLayout();
        pnlCredentials.SuspendLayout();
        pnlLogin.SuspendLayout();
        gbOrg.SuspendLayout();
        pnlButtons.SuspendLayout();
        pnlLog.SuspendLayout();
        gbLog.SuspendLayout();
        pnlTest.SuspendLayout();
        SuspendLayout();

        pnlProfile.Controls.Add(gbProfile);
        pnlProfile.Controls.Add(label4);
        pnlProfile.Dock = DockStyle.Top;
        pnlProfile.Location = new Point(0, 0);
        pnlProfile.Name = "pnlProfile";
        pnlProfile.Padding = new Padding(3);
        pnlProfile.Size = new Size(603, 52);
        pnlProfile.TabIndex = 0;

        gbProfile.Controls.Add(rbMs365);
        gbProfile.Controls.Add(rbMs365Hybrid);
        gbProfile.Controls.Add(rbSTD365);
        gbProfile.Controls.Add(rbSTDConnection);
        gbProfile.Dock = DockStyle.Fill;
        gbProfile.Location = new Point(3, 3);
        gbProfile.Name = "gbProfile";
        gbProfile.Padding = new Padding(20, 5, 3, 5);
        gbProfile.Size = new Size(597, 46);
        gbProfile.TabIndex = 1;
        gbProfile.TabStop = false;
        gbProfile.Text = "Connection Type";

        rbMs365.Dock = DockStyle.Left;
        rbMs365.Location = new Point(443, 20);
        rbMs365.Name = "rbMs365";
        rbMs365.Size = new Size(141, 21);
        rbMs365.TabIndex = 4;
        rbMs365.TabStop = true;
        rbMs365.Text = "Online App Access";
        rbMs365.UseVisualStyleBackColor = true;
        rbMs365.CheckedChanged += rbMs365_CheckedChanged;

        rbMs365Hybrid.Dock = DockStyle.Left;
        rbMs365Hybrid.Location = new Point(302, 20);
        rbMs365Hybrid.Name = "rbMs365Hybrid";
        rbMs365Hybrid.Size = new Size(141, 21);
        rbMs365Hybrid.TabIndex = 3;
        rbMs365Hybrid.TabStop = true;
        rbMs365Hybrid.Text = "Dynamics 365 Online";
        rbMs365Hybrid.UseVisualStyleBackColor = true;
        rbMs365Hybrid.CheckedChanged += ConnectionType_CheckedChanged;

        rbSTD365.Dock = DockStyle.Left;
        rbSTD365.Location = new Point(161, 20);
        rbSTD365.Name = "rbSTD365";
        rbSTD365.Size = new Size(141, 21);
        rbSTD365.TabIndex = 1;
        rbSTD365.TabStop = true;
        rbSTD365.Text = "Hosted / IFD";
        rbSTD365.UseVisualStyleBackColor = true;
        rbSTD365.CheckedChanged += ConnectionType_CheckedChanged;

        rbSTDConnection.Dock = DockStyle.Left;
        rbSTDConnection.Location = new Point(20, 20);
        rbSTDConnection.Name = "rbSTDConnection";
        rbSTDConnection.Size = new Size(141, 21);
        rbSTDConnection.TabIndex = 0;
        rbSTDConnection.TabStop = true;
        rbSTDConnection.Text = "On-Premise";
        rbSTDConnection.UseVisualStyleBackColor = true;
        rbSTDConnection.CheckedChanged += ConnectionType_CheckedChanged;

        label4.AutoSize = true;
        label4.Dock = DockStyle.Left;
        label4.Location = new Point(3, 3);
        label4.Name = "label4";
        label4.Size = new Size(0, 13);
        label4.TabIndex = 0;

        pnlServer.Controls.Add(gbServer);
        pnlServer.Dock = DockStyle.Top;
        pnlServer.Location = new Point(0, 52);
        pnlServer.Name = "pnlServer";
        pnlServer.Padding = new Padding(3);
        pnlServer.Size = new Size(603, 61);
        pnlServer.TabIndex = 1;

        gbServer.Controls.Add(pbDisco);
        gbServer.Controls.Add(tbDiscoveryWebService);
        gbServer.Controls.Add(label3);
        gbServer.Dock = DockStyle.Fill;
        gbServer.Location = new Point(3, 3);
        gbServer.Name = "gbServer";
        gbServer.Size = new Size(597, 55);
        gbServer.TabIndex = 0;
        gbServer.TabStop = false;
        gbServer.Text = "Server";

        pbDisco.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        pbDisco.Location = new Point(565, 22);
        pbDisco.Name = "pbDisco";
        pbDisco.Size = new Size(18, 18);
        pbDisco.TabIndex = 7;
        pbDisco.TabStop = false;
        pbDisco.DoubleClick += pbDisco_DoubleClick;

        tbDiscoveryWebService.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tbDiscoveryWebService.Font = new Font("Segoe UI", 10f);
        tbDiscoveryWebService.Location = new Point(12, 19);
        tbDiscoveryWebService.Name = "tbDiscoveryWebService";
        tbDiscoveryWebService.Size = new Size(550, 25);
        tbDiscoveryWebService.TabIndex = 1;
        tbDiscoveryWebService.WaterMarkColor = Color.LightGray;
        tbDiscoveryWebService.WaterMarkText = "Server address";
        tbDiscoveryWebService.TextChanged += tbDiscoveryWebService_TextChanged;
        tbDiscoveryWebService.Enter += tbDiscoveryWebService_Enter;
        tbDiscoveryWebService.Leave += tbDiscoveryWebService_Leave;

        label3.Dock = DockStyle.Left;
        label3.Location = new Point(3, 18);
        label3.Name = "label3";
        label3.Size = new Size(96, 34);
        label3.TabIndex = 3;
        label3.TextAlign = ContentAlignment.MiddleLeft;

        UserDomainPanel.Controls.Add(gbUser);
        UserDomainPanel.Dock = DockStyle.Top;
        UserDomainPanel.Location = new Point(0, 113);
        UserDomainPanel.Name = "UserDomainPanel";
        UserDomainPanel.Padding = new Padding(3);
        UserDomainPanel.Size = new Size(603, 143);
        UserDomainPanel.TabIndex = 2;

        gbUser.Controls.Add(pnlAdvanced);
        gbUser.Controls.Add(pnlLogon);
        gbUser.Controls.Add(pnlAppToken);
        gbUser.Dock = DockStyle.Fill;
        gbUser.Location = new Point(3, 3);
        gbUser.Name = "gbUser";
        gbUser.Size = new Size(597, 137);
        gbUser.TabIndex = 0;
        gbUser.TabStop = false;
        gbUser.Text = "Logon";

        pnlAdvanced.Controls.Add(pnlCustomClientInformation);
        pnlAdvanced.Controls.Add(pnlClientInfo);
        pnlAdvanced.Controls.Add(pnlOAuthenticationInfo);
        pnlAdvanced.Dock = DockStyle.Fill;
        pnlAdvanced.Location = new Point(3, 41);
        pnlAdvanced.Name = "pnlAdvanced";
        pnlAdvanced.Size = new Size(591, 93);
        pnlAdvanced.TabIndex = 10;
        pnlAdvanced.Visible = false;

        pnlCustomClientInformation.Controls.Add(enableMFACheckBox);
        pnlCustomClientInformation.Controls.Add(txtCustomClientSecret);
        pnlCustomClientInformation.Controls.Add(txtCustomClientId);
        pnlCustomClientInformation.Controls.Add(CustomClientId);
        pnlCustomClientInformation.Controls.Add(CustomClientSecret);
        pnlCustomClientInformation.Dock = DockStyle.Top;
        pnlCustomClientInformation.Location = new Point(0, 56);
        pnlCustomClientInformation.Name = "pnlCustomClientInformation";
        pnlCustomClientInformation.Size = new Size(591, 28);
        pnlCustomClientInformation.TabIndex = 12;

        enableMFACheckBox.AutoSize = true;
        enableMFACheckBox.Location = new Point(31, 6);
        enableMFACheckBox.Name = "enableMFACheckBox";
        enableMFACheckBox.Size = new Size(197, 17);
        enableMFACheckBox.TabIndex = 10;
        enableMFACheckBox.Text = "Use custom client registration";
        enableMFACheckBox.UseVisualStyleBackColor = true;
        enableMFACheckBox.CheckedChanged += CustomClient_Changed;

        txtCustomClientSecret.Location = new Point(352, 4);
        txtCustomClientSecret.Name = "txtCustomClientSecret";
        txtCustomClientSecret.Size = new Size(207, 22);
        txtCustomClientSecret.TabIndex = 9;
        txtCustomClientSecret.UseSystemPasswordChar = true;
        txtCustomClientSecret.Visible = false;
        txtCustomClientSecret.Leave += CustomClient_Changed;

        txtCustomClientId.Location = new Point(74, 4);
        txtCustomClientId.Name = "txtCustomClientId";
        txtCustomClientId.Size = new Size(207, 22);
        txtCustomClientId.TabIndex = 7;
        txtCustomClientId.Visible = false;
        txtCustomClientId.Leave += CustomClient_Changed;

        CustomClientId.AutoSize = true;
        CustomClientId.Location = new Point(28, 9);
        CustomClientId.Name = "CustomClientId";
        CustomClientId.Size = new Size(37, 13);
        CustomClientId.TabIndex = 6;
        CustomClientId.Text = "Client Id";
        CustomClientId.Visible = false;

        CustomClientSecret.AutoSize = true;
        CustomClientSecret.Location = new Point(306, 9);
        CustomClientSecret.Name = "CustomClientSecret";
        CustomClientSecret.Size = new Size(38, 13);
        CustomClientSecret.TabIndex = 8;
        CustomClientSecret.Text = "Secret";
        CustomClientSecret.Visible = false;

        pnlClientInfo.Controls.Add(txtCrmOrganizationName);
        pnlClientInfo.Controls.Add(lblCrmOrganizationName);
        pnlClientInfo.Dock = DockStyle.Top;
        pnlClientInfo.Location = new Point(0, 28);
        pnlClientInfo.Name = "pnlClientInfo";
        pnlClientInfo.Size = new Size(591, 28);
        pnlClientInfo.TabIndex = 11;
        pnlClientInfo.Visible = false;

        txtCrmOrganizationName.Location = new Point(74, 4);
        txtCrmOrganizationName.Name = "txtCrmOrganizationName";
        txtCrmOrganizationName.Size = new Size(485, 22);
        txtCrmOrganizationName.TabIndex = 5;
        txtCrmOrganizationName.TextChanged += txtCrmOrganizationName_TextChanged;

        lblCrmOrganizationName.AutoSize = true;
        lblCrmOrganizationName.Location = new Point(28, 9);
        lblCrmOrganizationName.Name = "lblCrmOrganizationName";
        lblCrmOrganizationName.Size = new Size(42, 13);
        lblCrmOrganizationName.TabIndex = 4;
        lblCrmOrganizationName.Text = "Tenant";

        pnlOAuthenticationInfo.Controls.Add(tbOAuthenticationInfo);
        pnlOAuthenticationInfo.Controls.Add(lblOAuthenticationInfo);
        pnlOAuthenticationInfo.Dock = DockStyle.Top;
        pnlOAuthenticationInfo.Location = new Point(0, 0);
        pnlOAuthenticationInfo.Name = "pnlOAuthenticationInfo";
        pnlOAuthenticationInfo.Size = new Size(591, 28);
        pnlOAuthenticationInfo.TabIndex = 10;

        tbOAuthenticationInfo.Location = new Point(74, 5);
        tbOAuthenticationInfo.Name = "tbOAuthenticationInfo";
        tbOAuthenticationInfo.Size = new Size(485, 22);
        tbOAuthenticationInfo.TabIndex = 3;
        tbOAuthenticationInfo.TextChanged += tbOAuthenticationInfo_TextChanged;
        tbOAuthenticationInfo.Enter += tbOAuthenticationInfo_Enter;
        tbOAuthenticationInfo.Leave += tbOAuthenticationInfo_Leave;

        lblOAuthenticationInfo.AutoSize = true;
        lblOAuthenticationInfo.Location = new Point(12, 9);
        lblOAuthenticationInfo.Name = "lblOAuthenticationInfo";
        lblOAuthenticationInfo.Size = new Size(58, 13);
        lblOAuthenticationInfo.TabIndex = 2;
        lblOAuthenticationInfo.Text = "User Name";

        pnlLogon.Controls.Add(pnlUserPassword);
        pnlLogon.Controls.Add(lblServer2ServerInfo);
        pnlLogon.Dock = DockStyle.Fill;
        pnlLogon.Location = new Point(3, 41);
        pnlLogon.Name = "pnlLogon";
        pnlLogon.Size = new Size(591, 93);
        pnlLogon.TabIndex = 9;

        pnlUserPassword.Controls.Add(tbDomain);
        pnlUserPassword.Controls.Add(lblUserName);
        pnlUserPassword.Controls.Add(tbUserName);
        pnlUserPassword.Controls.Add(lblDomain);
        pnlUserPassword.Controls.Add(lblPassword);
        pnlUserPassword.Controls.Add(tbPassword);
        pnlUserPassword.Dock = DockStyle.Fill;
        pnlUserPassword.Location = new Point(0, 0);
        pnlUserPassword.Name = "pnlUserPassword";
        pnlUserPassword.Padding = new Padding(0, 6, 0, 0);
        pnlUserPassword.Size = new Size(591, 93);
        pnlUserPassword.TabIndex = 8;

        tbDomain.Enabled = false;
        tbDomain.Location = new Point(266, 8);
        tbDomain.Name = "tbDomain";
        tbDomain.Size = new Size(117, 22);
        tbDomain.TabIndex = 2;
        tbDomain.TextChanged += tbDomain_TextChanged;
        tbDomain.Leave += tbDomain_Leave;

        lblUserName.AutoSize = true;
        lblUserName.Location = new Point(5, 12);
        lblUserName.Name = "lblUserName";
        lblUserName.Size = new Size(58, 13);
        lblUserName.TabIndex = 1;
        lblUserName.Text = "User Name";

        tbUserName.Enabled = false;
        tbUserName.Location = new Point(67, 8);
        tbUserName.Name = "tbUserName";
        tbUserName.Size = new Size(117, 22);
        tbUserName.TabIndex = 1;
        tbUserName.TextChanged += tbUserName_TextChanged;
        tbUserName.Leave += tbUserName_Leave;

        lblDomain.AutoSize = true;
        lblDomain.Location = new Point(217, 12);
        lblDomain.Name = "lblDomain";
        lblDomain.Size = new Size(47, 13);
        lblDomain.TabIndex = 5;
        lblDomain.Text = "Domain";

        lblPassword.AutoSize = true;
        lblPassword.Location = new Point(402, 12);
        lblPassword.Name = "lblPassword";
        lblPassword.Size = new Size(56, 13);
        lblPassword.TabIndex = 3;
        lblPassword.Text = "Password";

        tbPassword.Enabled = false;
        tbPassword.Location = new Point(464, 8);
        tbPassword.Name = "tbPassword";
        tbPassword.Size = new Size(117, 22);
        tbPassword.TabIndex = 3;
        tbPassword.UseSystemPasswordChar = true;
        tbPassword.TextChanged += tbPassword_TextChanged;
        tbPassword.Leave += tbPassword_Leave;

        lblServer2ServerInfo.Dock = DockStyle.Fill;
        lblServer2ServerInfo.Location = new Point(0, 0);
        lblServer2ServerInfo.Name = "lblServer2ServerInfo";
        lblServer2ServerInfo.Size = new Size(591, 93);
        lblServer2ServerInfo.TabIndex = 9;
        lblServer2ServerInfo.Text = resources.GetString("lblServer2ServerInfo.Text");
        lblServer2ServerInfo.TextAlign = ContentAlignment.MiddleCenter;
        lblServer2ServerInfo.Visible = false;

        pnlAppToken.Controls.Add(pnlS2S);
        pnlAppToken.Controls.Add(pnlCredentials);
        pnlAppToken.Dock = DockStyle.Top;
        pnlAppToken.Location = new Point(3, 18);
        pnlAppToken.Name = "pnlAppToken";
        pnlAppToken.Size = new Size(591, 23);
        pnlAppToken.TabIndex = 7;

        pnlS2S.Controls.Add(s2sCheckbox);
        pnlS2S.Dock = DockStyle.Fill;
        pnlS2S.Location = new Point(375, 0);
        pnlS2S.Name = "pnlS2S";
        pnlS2S.Size = new Size(216, 23);
        pnlS2S.TabIndex = 8;
        pnlS2S.Visible = false;

        s2sCheckbox.Dock = DockStyle.Fill;
        s2sCheckbox.Location = new Point(0, 0);
        s2sCheckbox.Name = "s2sCheckbox";
        s2sCheckbox.Padding = new Padding(3, 0, 0, 0);
        s2sCheckbox.Size = new Size(216, 23);
        s2sCheckbox.TabIndex = 38;
        s2sCheckbox.Text = "Use alternate *.CRM* server or account (select for more options)";
        s2sCheckbox.UseVisualStyleBackColor = true;
        s2sCheckbox.CheckedChanged += s2sCheckbox_CheckedChanged;

        pnlCredentials.Controls.Add(lblCredentialInfo);
        pnlCredentials.Controls.Add(chkWebServiceIntegratedSecurity);
        pnlCredentials.Dock = DockStyle.Left;
        pnlCredentials.Location = new Point(0, 0);
        pnlCredentials.Name = "pnlCredentials";
        pnlCredentials.Size = new Size(375, 23);
        pnlCredentials.TabIndex = 7;

        lblCredentialInfo.Dock = DockStyle.Fill;
        lblCredentialInfo.Font = new Font("Segoe UI", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
        lblCredentialInfo.Location = new Point(146, 0);
        lblCredentialInfo.Name = "lblCredentialInfo";
        lblCredentialInfo.Size = new Size(229, 23);
        lblCredentialInfo.TabIndex = 7;
        lblCredentialInfo.Text = "Please ensure to have entered all required information (Discovery Service URL,[Domain] and User Name)";
        lblCredentialInfo.TextAlign = ContentAlignment.MiddleLeft;

        chkWebServiceIntegratedSecurity.AutoSize = true;
        chkWebServiceIntegratedSecurity.Checked = true;
        chkWebServiceIntegratedSecurity.CheckState = CheckState.Checked;
        chkWebServiceIntegratedSecurity.Dock = DockStyle.Left;
        chkWebServiceIntegratedSecurity.Location = new Point(0, 0);
        chkWebServiceIntegratedSecurity.Name = "chkWebServiceIntegratedSecurity";
        chkWebServiceIntegratedSecurity.Size = new Size(146, 23);
        chkWebServiceIntegratedSecurity.TabIndex = 0;
        chkWebServiceIntegratedSecurity.Text = "Integrated Security";
        chkWebServiceIntegratedSecurity.UseVisualStyleBackColor = true;
        chkWebServiceIntegratedSecurity.CheckedChanged += chkWebServiceIntegratedSecurity_CheckedChanged;

        pnlLogin.Controls.Add(gbOrg);
        pnlLogin.Dock = DockStyle.Fill;
        pnlLogin.Location = new Point(0, 298);
        pnlLogin.Name = "pnlLogin";
        pnlLogin.Padding = new Padding(3);
        pnlLogin.Size = new Size(603, 109);
        pnlLogin.TabIndex = 3;

        gbOrg.Controls.Add(lvDiscoveredOrgs);
        gbOrg.Dock = DockStyle.Fill;
        gbOrg.Location = new Point(3, 3);
        gbOrg.Name = "gbOrg";
        gbOrg.Size = new Size(597, 103);
        gbOrg.TabIndex = 0;
        gbOrg.TabStop = false;
        gbOrg.Text = "Organisations";

        lvDiscoveredOrgs.Columns.AddRange(new ColumnHeader[] { colFriendlyName, colUniqueName, colWebUrl });
        lvDiscoveredOrgs.Dock = DockStyle.Fill;
        lvDiscoveredOrgs.FullRowSelect = true;
        lvDiscoveredOrgs.GridLines = true;
        lvDiscoveredOrgs.HideSelection = false;
        lvDiscoveredOrgs.Location = new Point(3, 18);
        lvDiscoveredOrgs.MultiSelect = false;
        lvDiscoveredOrgs.Name = "lvDiscoveredOrgs";
        lvDiscoveredOrgs.Size = new Size(591, 82);
        lvDiscoveredOrgs.SmallImageList = imgOrganisations;
        lvDiscoveredOrgs.TabIndex = 0;
        lvDiscoveredOrgs.UseCompatibleStateImageBehavior = false;
        lvDiscoveredOrgs.View = View.Details;
        lvDiscoveredOrgs.SelectedIndexChanged += lvDiscoveredOrgs_SelectedIndexChanged;

        colFriendlyName.Text = "Name";
        colFriendlyName.Width = 120;

        colUniqueName.Text = "Unique Name";
        colUniqueName.Width = 120;

        colWebUrl.Text = "Web URL";
        colWebUrl.Width = 290;

        imgOrganisations.ImageStream = (ImageListStreamer)resources.GetObject("imgOrganisations.ImageStream");
        imgOrganisations.TransparentColor = Color.Transparent;
        imgOrganisations.Images.SetKeyName(0, "Local");
        imgOrganisations.Images.SetKeyName(1, "Online");
        imgOrganisations.Images.SetKeyName(2, "OnlineUser");

        btnSTDLogin.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        btnSTDLogin.Enabled = false;
        btnSTDLogin.Font = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        btnSTDLogin.Location = new Point(252, 10);
        btnSTDLogin.Name = "btnSTDLogin";
        btnSTDLogin.Size = new Size(116, 23);
        btnSTDLogin.TabIndex = 0;
        btnSTDLogin.Text = "Discover";
        btnSTDLogin.UseVisualStyleBackColor = true;
        btnSTDLogin.Click += DiscoverOrganisations;

        pnlButtons.Controls.Add(btnClearDeviceId);
        pnlButtons.Controls.Add(btnAlternativeProfile);
        pnlButtons.Controls.Add(btnAdvLogin);
        pnlButtons.Controls.Add(btnSTDConnect);
        pnlButtons.Controls.Add(btnSTDCancel);
        pnlButtons.Dock = DockStyle.Bottom;
        pnlButtons.Location = new Point(0, 407);
        pnlButtons.Name = "pnlButtons";
        pnlButtons.Padding = new Padding(5, 10, 5, 9);
        pnlButtons.Size = new Size(603, 42);
        pnlButtons.TabIndex = 4;

        btnClearDeviceId.Dock = DockStyle.Left;
        btnClearDeviceId.Location = new Point(220, 10);
        btnClearDeviceId.Name = "btnClearDeviceId";
        btnClearDeviceId.Size = new Size(140, 23);
        btnClearDeviceId.TabIndex = 4;
        btnClearDeviceId.Text = "Clear Device Id";
        btnClearDeviceId.UseVisualStyleBackColor = true;
        btnClearDeviceId.Visible = false;
        btnClearDeviceId.Click += btnClearDeviceId_Click;

        btnAlternativeProfile.Dock = DockStyle.Left;
        btnAlternativeProfile.Location = new Point(80, 10);
        btnAlternativeProfile.Name = "btnAlternativeProfile";
        btnAlternativeProfile.Size = new Size(140, 23);
        btnAlternativeProfile.TabIndex = 3;
        btnAlternativeProfile.Text = "Alternative Profile";
        btnAlternativeProfile.UseVisualStyleBackColor = true;
        btnAlternativeProfile.Click += btnAlternativeProfile_Click;

        btnAdvLogin.Dock = DockStyle.Left;
        btnAdvLogin.Location = new Point(5, 10);
        btnAdvLogin.Name = "btnAdvLogin";
        btnAdvLogin.Size = new Size(75, 23);
        btnAdvLogin.TabIndex = 2;
        btnAdvLogin.Text = "Log";
        btnAdvLogin.UseVisualStyleBackColor = true;
        btnAdvLogin.Visible = false;
        btnAdvLogin.Click += btnAdvLogin_Click;

        btnSTDConnect.Dock = DockStyle.Right;
        btnSTDConnect.Enabled = false;
        btnSTDConnect.Location = new Point(448, 10);
        btnSTDConnect.Name = "btnSTDConnect";
        btnSTDConnect.Size = new Size(75, 23);
        btnSTDConnect.TabIndex = 0;
        btnSTDConnect.Text = "OK";
        btnSTDConnect.UseVisualStyleBackColor = true;
        btnSTDConnect.Click += btnSTDConnect_Click;

        btnSTDCancel.Dock = DockStyle.Right;
        btnSTDCancel.Location = new Point(523, 10);
        btnSTDCancel.Name = "btnSTDCancel";
        btnSTDCancel.Size = new Size(75, 23);
        btnSTDCancel.TabIndex = 1;
        btnSTDCancel.Text = "Cancel";
        btnSTDCancel.UseVisualStyleBackColor = true;
        btnSTDCancel.Click += btnSTDCancel_Click;

        pnlLog.Controls.Add(gbLog);
        pnlLog.Dock = DockStyle.Fill;
        pnlLog.Location = new Point(0, 298);
        pnlLog.Name = "pnlLog";
        pnlLog.Padding = new Padding(3);
        pnlLog.Size = new Size(603, 109);
        pnlLog.TabIndex = 5;
        pnlLog.Visible = false;

        gbLog.Controls.Add(tbLog);
        gbLog.Dock = DockStyle.Fill;
        gbLog.Location = new Point(3, 3);
        gbLog.Name = "gbLog";
        gbLog.Size = new Size(597, 103);
        gbLog.TabIndex = 0;
        gbLog.TabStop = false;
        gbLog.Text = "Log";
        gbLog.Visible = false;

        tbLog.Dock = DockStyle.Fill;
        tbLog.Location = new Point(3, 18);
        tbLog.Multiline = true;
        tbLog.Name = "tbLog";
        tbLog.ScrollBars = ScrollBars.Both;
        tbLog.Size = new Size(591, 82);
        tbLog.TabIndex = 0;

        pnlTest.Controls.Add(btnCancelAuthentication);
        pnlTest.Controls.Add(btnSTDLogin);
        pnlTest.Controls.Add(lblAuthentication);
        pnlTest.Controls.Add(pbAuthentication);
        pnlTest.Dock = DockStyle.Top;
        pnlTest.Location = new Point(0, 256);
        pnlTest.Name = "pnlTest";
        pnlTest.Padding = new Padding(15, 5, 15, 5);
        pnlTest.Size = new Size(603, 42);
        pnlTest.TabIndex = 6;

        btnCancelAuthentication.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        btnCancelAuthentication.Enabled = false;
        btnCancelAuthentication.Font = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        btnCancelAuthentication.Image = ImageResources.CancelImage();
        btnCancelAuthentication.Location = new Point(580, 4);
        btnCancelAuthentication.Name = "btnCancelAuthentication";
        btnCancelAuthentication.Size = new Size(16, 16);
        btnCancelAuthentication.TabIndex = 3;
        btnCancelAuthentication.TextAlign = ContentAlignment.TopCenter;
        btnCancelAuthentication.UseVisualStyleBackColor = true;
        btnCancelAuthentication.Visible = false;
        btnCancelAuthentication.Click += btnCancelAuthentication_Click;

        lblAuthentication.Dock = DockStyle.Fill;
        lblAuthentication.Location = new Point(15, 19);
        lblAuthentication.Name = "lblAuthentication";
        lblAuthentication.Size = new Size(573, 18);
        lblAuthentication.TabIndex = 2;
        lblAuthentication.Text = "Waiting for authentication...";
        lblAuthentication.TextAlign = ContentAlignment.TopCenter;
        lblAuthentication.Visible = false;

        pbAuthentication.Dock = DockStyle.Top;
        pbAuthentication.Location = new Point(15, 5);
        pbAuthentication.Name = "pbAuthentication";
        pbAuthentication.Size = new Size(573, 14);
        pbAuthentication.Style = ProgressBarStyle.Marquee;
        pbAuthentication.TabIndex = 1;
        pbAuthentication.Visible = false;

        imgStatus.ImageStream = (ImageListStreamer)resources.GetObject("imgStatus.ImageStream");
        imgStatus.TransparentColor = Color.Transparent;
        imgStatus.Images.SetKeyName(0, "Error");
        imgStatus.Images.SetKeyName(1, "OK");
        imgStatus.Images.SetKeyName(2, "Warning");
        imgStatus.Images.SetKeyName(3, "Info");

        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = Color.White;
        Controls.Add(pnlLogin);
        Controls.Add(pnlLog);
        Controls.Add(pnlButtons);
        Controls.Add(pnlTest);
        Controls.Add(UserDomainPanel);
        Controls.Add(pnlServer);
        Controls.Add(pnlProfile);
        Font = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        Name = "ConnectionControlCRM5";
        Size = new Size(603, 449);
        pnlProfile.ResumeLayout(false);
        pnlProfile.PerformLayout();
        gbProfile.ResumeLayout(false);
        pnlServer.ResumeLayout(false);
        gbServer.ResumeLayout(false);
        gbServer.PerformLayout();
        ((ISupportInitialize)pbDisco).EndInit();
        UserDomainPanel.ResumeLayout(false);
        gbUser.ResumeLayout(false);
        pnlAdvanced.ResumeLayout(false);
        pnlCustomClientInformation.ResumeLayout(false);
        pnlCustomClientInformation.PerformLayout();
        pnlClientInfo.ResumeLayout(false);
        pnlClientInfo.PerformLayout();
        pnlOAuthenticationInfo.ResumeLayout(false);
        pnlOAuthenticationInfo.PerformLayout();
        pnlLogon.ResumeLayout(false);
        pnlUserPassword.ResumeLayout(false);
        pnlUserPassword.PerformLayout();
        pnlAppToken.ResumeLayout(false);
        pnlS2S.ResumeLayout(false);
        pnlCredentials.ResumeLayout(false);
        pnlCredentials.PerformLayout();
        pnlLogin.ResumeLayout(false);
        gbOrg.ResumeLayout(false);
        pnlButtons.ResumeLayout(false);
        pnlLog.ResumeLayout(false);
        gbLog.ResumeLayout(false);
        gbLog.PerformLayout();
        pnlTest.ResumeLayout(false);
        ResumeLayout(false);
    }
}
