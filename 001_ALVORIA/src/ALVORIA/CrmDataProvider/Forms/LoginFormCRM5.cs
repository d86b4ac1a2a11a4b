namespace ALVORIA.CrmDataProvider.Forms
{
    using System;

    using ALVORIA.CrmDataProvider.DPController;
    using ALVORIA.CrmDataProvider.Exceptions;
    using ALVORIA.CrmDataProvider.Helper;
    using ALVORIA.CrmDataProvider.IEHelper;
    using ALVORIA.CrmDataProvider.PerfectCoding;
    using ALVORIA.CrmDataProvider.Titan;
    using ALVORIA.CrmDataProvider.UserControls;
    using ALVORIA.CrmDataProvider.WebService;

    using Microsoft.Win32;
    using Microsoft.Xrm.Sdk.Client;

    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Login Window for all Crms
    /// 
    /// </summary>
    public class LoginFormCRM5 : Form
    {
        /// <summary>
        /// The loginfo window assembled to an InitParameter class
        /// </summary>
        private InitParameters initPara = null;

        /// <summary>
        /// Profile management window opened by btnPacketFilters_Click; its ApplySelected event
        /// rebuilds the dropdown through frm_ApplySelected.
        /// </summary>
        private ManageProfilesForm frm = new ManageProfilesForm();

        /// <summary>
        /// The preset is the selected Combobox item
        /// </summary>
        private ComboBoxItem preset = null;

        /// <summary>
        /// Static, so the value outlives the form disposed at the end of the using block in
        /// ShowConnectionDialog. The constructor overwrites it with the caller's preset
        /// ActiveProfile, or null. ShowConnectionDialog compares it with the returned profile's
        /// ActiveProfile to detect that the user switched profiles.
        /// </summary>
        private static string activeProfile = null;

        /// <summary>
        /// Defaults to true and applies to every later dialog. It is read in ShowConnectionDialog
        /// and in the Load and Shown handlers.
        /// </summary>
        private static bool topMostDialog = true;

        /// <summary>
        /// Baseline recorded when a dropdown item is selected. It stays false while nothing has
        /// been selected, so the property ProfileChanged then compares against false.
        /// </summary>
        private bool blnPreviousToolingConnectionEnabled;

        /// <summary>
        /// Baseline ADFS URL recorded on selection, null until then. The ProfileChanged properties
        /// treat null and empty as equal, so a null baseline and an empty current URL do not count
        /// as a change.
        /// </summary>
        private string prevUAGADFSUrl;

        /// <summary>
        /// Creates a new instance of the login window
        /// </summary>
        /// <param name="inPresetProfile">if not null, then the prestored profile gets loaded and connected</param>
        /// <param name="loadConnection"></param>
        public LoginFormCRM5(InitParameters inPresetProfile, bool loadConnection)
        {
            // Must run first, because every following line uses controls created here.
            this.InitializeComponent();

            // A static event keeps a reference to this form until LoginFormCRM5_FormClosed removes
            // the handler.
            ManagedConnection.OnCriticalExceptionEncountered += this.crmExceptionHandling;

            this.frm.ApplySelected += this.frm_ApplySelected;

            // The connection control writes its log into the text box on the Log tab.
            this.ucConnectionControl1.LogTextBox = this.txtLog;

            this.Focus();
            this.BringToFront();

            // Setting SelectedItem here fires cbProfiles_SelectedIndexChanged. The connection
            // control, proxy control and checkboxes are therefore filled from the matching profile
            // before the connection-control handlers below are attached.
            this.InitializeProfileDropdown(inPresetProfile);

            if (inPresetProfile != null)
            {
                // A preset whose ActiveProfile is null stores null, the same as having no preset.
                LoginFormCRM5.setActiveProfile(inPresetProfile.ActiveProfile);
            }
            else
            {
                LoginFormCRM5.setActiveProfile(null);
            }

            // Requests for local discovery defaults go through connectionTypeSelected, so they
            // follow the same checkbox rules as an explicit connection type choice.
            this.ucConnectionControl1.OnLocalDiscoDefaults += this.ucConnectionControl1_OnLocalDiscoDefaults;

            // A successful test ends the dialog with OK through QuitForm.
            this.ucConnectionControl1.OnConnectionTested += new ConnectionControlCRM5.ConnectionSubmit(this.QuitForm);
            // The close request ends the dialog with Cancel through LoginOptionsOK.
            this.ucConnectionControl1.OnDialogClose += new ConnectionControlCRM5.ConnectionSubmit(this.LoginOptionsOK);
            this.ucConnectionControl1.OnResize += new ConnectionControlCRM5.ResizeEvent(this.ResizeLoginWindow);
            this.ucConnectionControl1.OnAlternativeProfileRequest += new ConnectionControlCRM5.AlternativeProfileRequest(this.ShowAlternativeProfileDialog);
            // Lets the connection control add the values from the Proxy tab to the parameters it
            // builds.
            this.ucConnectionControl1.OnInitParametersAditionalInfoRequest += new ConnectionControlCRM5.InitParametersAditionalInfoRequest(this.ReadAdditionalInfo);
            this.ucConnectionControl1.OnConnectionTypeSelected += new ConnectionControlCRM5.ConnectionTypeSelected(this.connectionTypeSelected);

            // Static event, removed again in LoginFormCRM5_FormClosed.
            CrmService2011.OnAuthenticationFailure += new CrmService2011.AuthenticationFailure(this.LogonForCredentials);

            // Runs again after the dropdown selection, with the caller's preset, which may be
            // null.
            this.ucProxyConfiguration1.Initialize(inPresetProfile);

            // Reset der Settings
            this.chTooling.Checked = false;
            // Local discovery stays disabled until connectionTypeSelected enables it. The tooling
            // reset also overrides the value the dropdown selection set, and it stays false when
            // there is no preset.
            this.chbLocalDiscovery.Enabled = false;

            // init State der Tooling Connection
            if (inPresetProfile != null)
            {
                // Changing Checked fires checkBoxToolingConnectionActive_CheckedChanged, which
                // sets DisableUriFormatting on the connection control.
                this.chTooling.Checked = inPresetProfile.ToolingConnectionEnabled;
            }

            // ConnectionType
            if (inPresetProfile != null)
            {
                // When loadConnection is false, the connection control keeps whatever the dropdown
                // selection loaded into it.
                if (loadConnection)
                {
                    // Errors from this first load are not shown to the user.
                    this.ucConnectionControl1.LoadConnection(inPresetProfile, displayConnectionError:false);
                }
            }

            // Server to Server
            if (inPresetProfile != null)
            {
                // Changing Checked fires cbServer2ServerActive_CheckedChanged, which pushes the
                // flag into the connection control.
                this.chbServer2ServerActive.Checked = inPresetProfile.Server2ServerEnabled;
                this.chbLocalDiscovery.Checked = inPresetProfile.UseLocalDiscovery;
            }
            // The designer creates this checkbox hidden; it becomes visible only here.
            this.chbServer2ServerActive.Visible = true;
        }

        /// <summary>
        /// Whether the login window is shown as top most window
        /// </summary>
        public static bool TopMostDialog
        {
            // Static, so setting it affects every dialog shown afterwards, not only the current
            // one.
            get
            {
                return LoginFormCRM5.topMostDialog;
            }
            set
            {
                LoginFormCRM5.topMostDialog = value;
            }
        }

        /// <summary>
        /// Null until QuitForm stores the tested parameters; LoginOptionsOK resets it to null.
        /// ShowConnectionDialog treats null as a cancel.
        /// </summary>
        internal InitParameters getInitParameters()
        {
            return this.initPara;
        }

        internal void setInitParameters(InitParameters inValue)
        {
            this.initPara = inValue;
        }

        /// <summary>
        /// The preselected profile item
        /// </summary>
        public ComboBoxItem Preset
        {
            // Item that InitializeProfileDropdown matched to the preset profile. Its Tag holds
            // that profile's InitParameters.
            get
            {
                return this.preset;
            }
            set
            {
                this.preset = value;
            }
        }

        private static string getActiveProfile()
        {
            return LoginFormCRM5.activeProfile;
        }

        private static void setActiveProfile(string inValue)
        {
            LoginFormCRM5.activeProfile = inValue;
        }

        /// <summary>
        /// Forwards the default request so that local discovery and server-to-server follow the
        /// connection type rules in connectionTypeSelected.
        /// </summary>
        private void ucConnectionControl1_OnLocalDiscoDefaults(InitParameters.eConnectionType obj)
        {
            this.connectionTypeSelected(obj);
        }

        /// <summary>
        /// Disables the local discovery for the credential radio buttons, enables it otherwise
        /// </summary>
        /// <param name="inRadioButton"></param>
        private void updateLocalDiscoPossibility(RadioButton inRadioButton)
        {
            // Matches the radio button by its control Name with a case-sensitive comparison. Every
            // other button enables local discovery and checks it.
            var credentialsSelected = inRadioButton.Name.Equals("rbCredentials") || inRadioButton.Name.Equals("rbAD");

            if (credentialsSelected)
            {
                this.chbLocalDiscovery.Checked = false;
                this.chbLocalDiscovery.Enabled = false;
                return;
            }

            this.chbLocalDiscovery.Checked = true;
            this.chbLocalDiscovery.Enabled = true;
        }

        /// <summary>
        /// Title of the CRM window
        /// </summary>
        public string WindowTitle
        {
            // Maps directly to the form caption, which the designer sets to "Quick Connect".
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = value;
            }
        }

        /// <summary>
        /// Information header
        /// </summary>
        public string InfoHeader
        {
            // Header text of the info banner at the top of the form.
            get
            {
                return this.ucListItem1.Header;
            }
            set
            {
                this.ucListItem1.Header = value;
            }
        }

        /// <summary>
        /// Information text
        /// </summary>
        public string InfoDetails
        {
            // Detail text shown below the banner header.
            get
            {
                return this.ucListItem1.Details;
            }
            set
            {
                this.ucListItem1.Details = value;
            }
        }

        /// <summary>
        /// login credentials try
        /// </summary>
        /// <param name="creds"></param>
        /// <param name="_in"></param>
        /// <returns></returns>
        private CredentialsContainer LogonForCredentials(AuthenticationCredentials creds, InitParameters _in)
        {
            // Builds a message from two fixed texts around the product name of the current
            // ManagedConnection.
            string error =
                  vy.yoz(2618133)
                  + ManagedConnection.Instance.Product
                  + Environment.NewLine
                  + Environment.NewLine
                  + vy.yoz(2618185);

            // Passing this form as owner keeps the message box in front of the dialog. Returning
            // null hands no credentials back to the failing service.
            MessageBox.Show(this, error, vy.yoz(2622240));
            return null;
        }

        /// <summary>
        /// For specific message processing
        /// </summary>
        /// <param name="inEx"></param>
        /// <param name="inMsg"></param>
        /// <param name="inTitel"></param>
        private void crmExceptionHandling(System.Exception inEx, string inMsg, string inTitel)
        {
            // Identity framework failures get a longer message with the exception text appended.
            // Any other exception shows only its own message. In both cases inMsg is the caption.
            if (inEx is IdentityFrameWorkException)
            {
                string error =
                    vy.yoz(2622266) +
                    Environment.NewLine +
                    vy.yoz(2622070) +
                    Environment.NewLine +
                    Environment.NewLine +
                    vy.yoz(2618663) +
                    inEx.Message;
                MessageBox.Show(error, inMsg);
                return;
            }
            MessageBox.Show(inEx.Message, inMsg);
        }

        /// <summary>
        /// Reads the loginfo window
        /// </summary>
        /// <param name="intp"></param>
        /// <returns></returns>
        private InitParameters ReadAdditionalInfo(InitParameters intp)
        {
            // The proxy control fills its part first, and the object it returns is the one
            // completed and returned here. SDKLevel is always set to on509. The ADFS URL comes
            // from the text box, which is empty whenever the checkbox is off, because
            // checkBoxUagAdfsActive_CheckedChanged clears it.
            intp = this.ucProxyConfiguration1.PopulateInitParameters(intp);
            intp.SDKLevel = Definitions.eSDKLevel.on509;
            intp.UAGADFSUrl = this.txtUagAdfsUrl.Text;
            intp.NLB = this.chbNLB.Checked;
            intp.ToolingConnectionEnabled = this.chTooling.Checked;
            intp.UseLocalDiscovery = this.chbLocalDiscovery.Checked;

            return intp;
        }

        private void ShowAlternativeProfileDialog()
        {
            // Opens a separate modal dialog. When a swap profile is stored in the registry, that
            // profile is loaded into the dialog first.
            FrmAlternativeProfile frmAlptrnv = new FrmAlternativeProfile();

            if (!string.IsNullOrEmpty(DPRegistryController.SwapProfile))
            {
                frmAlptrnv.LoadConnection(new InitParameters(DPRegistryController.SwapProfile));
            }

            frmAlptrnv.OnDialogClose += new FrmAlternativeProfile.ConnectionSubmit(this.AlternativeProfileDialogClosed);
            frmAlptrnv.ShowDialog();
        }

        private void AlternativeProfileDialogClosed(InitParameters parameters)
        {
            // A null ActiveProfile and an empty one both take the create branch.
            bool hasProfile = !string.IsNullOrEmpty(parameters.ActiveProfile);
            // An alternative profile that already has an id is updated in place. Otherwise it is
            // created under ProfilesRegistryRoot. In both cases it is then passed to SetSwapProfile.
            if (hasProfile)
            {
                parameters.UpdateToProfile(parameters.ActiveProfile, vy.yoz(2437513));
            }
            else
            {
                parameters.SaveAsNewProfile(DPRegistryController.ProfilesRegistryRoot, vy.yoz(2437513));
            }
            DPRegistryController.SetSwapProfile(parameters.ActiveProfile);
        }

        /// <summary>
        /// Resizes the dialog
        /// </summary>
        /// <param name="inMax"></param>
        /// <param name="inDelta"></param>
        private void ResizeLoginWindow(int inMax, int inDelta)
        {
            // Only the delta is applied; inMax is ignored. For example, a height of 600 with a
            // delta of -40 gives 560.
            this.Height += inDelta;
        }

        /// <summary>
        /// Connect process is finished
        /// </summary>
        /// <param name="inIP"></param>
        private void LoginOptionsOK(InitParameters inIP)
        {
            // Setting DialogResult on a modal form closes it. Clearing initPara makes
            // ShowConnectionDialog see null and return null.
            this.DialogResult = DialogResult.Cancel;
            this.setInitParameters(null);
        }

        /// <summary>
        /// Connect process is finished; closing
        /// </summary>
        /// <param name="inIP"></param>
        private void QuitForm(InitParameters inIP)
        {
            // Keeps the tested parameters for getInitParameters and closes the modal form with OK.
            this.setInitParameters(inIP);
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Starts the Profile DropDown Initialization If called without init parameters
        /// The DropDown gets populated with Profiles from LM and CU Registry
        /// </summary>
        private void InitializeProfileDropdown(InitParameters inPresetProfile = null)
        {
            // Reads profile subkeys from the current-user hive first and then from the
            // local-machine hive. It builds one ComboBoxItem per profile, with the profile's
            // InitParameters in Tag, and records the item that matches the preset in this.preset.
            // Profiles that fail to load are skipped by the empty catch blocks.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Only the items are cleared. this.preset is not reset, so when no profile
                // matches, the item chosen earlier stays in preset.
                this.cbProfiles.Items.Clear();
                // Keeps the items ordered by key, using the default string comparer.
                var sortedList = new SortedDictionary<string, object>();

                // Opened read-only. When the key does not exist, the result is null and the whole
                // hive is skipped.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(DPRegistryController.ProfilesRegistryRoot,false);
                string[] subKeyNames;
                string profile;
                if (rk != null)
                {
                    subKeyNames = rk.GetSubKeyNames();

                    for(int i = 0; i< subKeyNames.Length; i++)
                    {
                        profile = subKeyNames[i];
                        try
                        {
                            InitParameters profileFromRegistry = null;
                            // Any exception while loading one profile skips only that profile.
                            profileFromRegistry = new InitParameters(DPRegistryController.ProfilesRegistryRoot + "\\" + profile);
                            // When the IDs match, ignoring case, the caller's in-memory preset
                            // replaces the registry copy. The dropdown then shows the caller's
                            // values, including ones not yet saved.
                            if (inPresetProfile != null)
                            {
                                if (string.Equals(profileFromRegistry.ActiveProfile, inPresetProfile.ActiveProfile, StringComparison.OrdinalIgnoreCase))
                                    profileFromRegistry = inPresetProfile;
                            }
                            
                            // The key is the hive prefix, then the profile name, then a fresh
                            // Guid. Items therefore sort by hive and then by name. Two profiles
                            // both named "Prod" still get distinct keys, so Add never fails on
                            // duplicate names.
                            string key = vy.yoz(2437528) + profileFromRegistry.ProfileName + Guid.NewGuid().ToString();
                            ComboBoxItem cbi = new ComboBoxItem(vy.yoz(2437528) + profileFromRegistry.ProfileName, profile);
                            cbi.Tag = profileFromRegistry;

                            // For a server product that is not treated as a client, current-user
                            // profiles are left out of the list, except the one matching the
                            // preset, which is added below.
                            if (!(ManagedConnection.Instance.ProductType == Titan.Settings.eProductType.server && !InitParameters.TreatAppDomainAsClient))
                            {
                                sortedList.Add(key, cbi);
                            }

                            // Lädt das Profile - its a must have for the current selected...
                            if (inPresetProfile != null)
                            {
                                // The matching profile is added even in the server case. The
                                // ContainsKey check avoids adding it twice when it was already
                                // added above.
                                if (string.Equals(profileFromRegistry.ActiveProfile, inPresetProfile.ActiveProfile, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (!sortedList.ContainsKey(key))
                                        sortedList.Add(key, cbi);
                                    preset = cbi;
                                }
                            }
                        }
                        catch
                        {
                        }

                    }
                }

                // Local-machine profiles are added without the product check, so they always
                // appear.
                rk = Registry.LocalMachine.OpenSubKey(DPRegistryController.ProfilesRegistryRoot,false);
                if(rk != null)
                {
                    subKeyNames = rk.GetSubKeyNames();

                    for(int i = 0; i < subKeyNames.Length; i++)
                    {
                        profile = subKeyNames[i];
                        try
                        {
                            InitParameters profileFromRegistry = null;
                            profileFromRegistry = new InitParameters(DPRegistryController.ProfilesRegistryRoot + "\\" + profile);

                            if (inPresetProfile != null)
                            {
                                if (string.Equals(profileFromRegistry.ActiveProfile, inPresetProfile.ActiveProfile, StringComparison.OrdinalIgnoreCase))
                                    profileFromRegistry = inPresetProfile;
                            }

                            string key = vy.yoz(2437417) + profileFromRegistry.ProfileName + Guid.NewGuid().ToString();
                            ComboBoxItem cbi = new ComboBoxItem(vy.yoz(2437417) + profileFromRegistry.ProfileName, profile);
                            cbi.Tag = profileFromRegistry;
                            sortedList.Add(key, cbi);

                            if (inPresetProfile != null)
                            {
                                if (string.Equals(profileFromRegistry.ActiveProfile, inPresetProfile.ActiveProfile, StringComparison.OrdinalIgnoreCase))
                                {
                                    // If a profile ID exists in both hives, client mode keeps the
                                    // current-user item found earlier as preset. Server mode lets
                                    // the local-machine item replace it.
                                    if (InitParameters.TreatAppDomainAsClient)
                                    {
                                        if (this.preset == null)
                                            this.preset = cbi;
                                    }
                                    else this.preset = cbi;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                // The loop variable holds a ComboBoxItem; items are added in key order.
                foreach (var key in sortedList.Values)
                {
                    this.cbProfiles.Items.Add(key);
                }
            }
            catch
            {
            }

            finally
            {
                // Restores the cursor on every path. The preset is then selected even if loading
                // failed part way, which fires cbProfiles_SelectedIndexChanged and loads that
                // profile.
                Cursor.Current = Cursors.Default;
            }

            // PreselectItem
            if (this.preset != null)
                this.cbProfiles.SelectedItem = this.preset;
        }

        /// <summary>
        /// SelectedIndex is -1 after SelectedItem is set to null, as btnContextManger_Click does.
        /// In that case nothing is loaded and the baselines keep their old values.
        /// </summary>
        private void cbProfiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.cbProfiles.SelectedIndex != -1)
            {
                this.ucConnectionControl1.LoadConnection((InitParameters)((ComboBoxItem)cbProfiles.SelectedItem).Tag);
                this.ucProxyConfiguration1.Initialize((InitParameters)((ComboBoxItem)cbProfiles.SelectedItem).Tag);

                var param = (InitParameters) ((ComboBoxItem)cbProfiles.SelectedItem).Tag;

                // The checkbox follows whether the stored URL has any non-whitespace text.
                // Unchecking it clears the text box through its CheckedChanged handler.
                this.checkBoxUagAdfsActive.Checked = !string.IsNullOrWhiteSpace(param.UAGADFSUrl);
                if (this.checkBoxUagAdfsActive.Checked)
                {
                    this.txtUagAdfsUrl.Text = param.UAGADFSUrl;
                }

                this.chbNLB.Checked = param.NLB;

                // Changing this fires the tooling handler, which updates DisableUriFormatting on
                // the connection control.
                this.chTooling.Checked = param.ToolingConnectionEnabled;
                this.chbLocalDiscovery.Checked = param.UseLocalDiscovery;

                // These baselines are what ProfileChanged and ProfileChangedExceptAdalToken
                // compare against.
                this.blnPreviousToolingConnectionEnabled = param.ToolingConnectionEnabled;
                this.prevUAGADFSUrl = param.UAGADFSUrl;
            }
        }


        /// <summary>
        /// Returns true when the connection control's current ADFS URL or tooling flag differs from
        /// the baseline, with null and empty counted as equal. Otherwise the proxy control's
        /// HasChanged decides, and if that is false, the connection control's own ProfileChanged
        /// decides. A missing control counts as unchanged.
        /// </summary>
        public bool ProfileChanged
        {
            get
            {
                var hasBeenChanged = false;

                if (this.ucConnectionControl1?.CurrentInitParameters != null)
                {
                    if ((this.ucConnectionControl1.CurrentInitParameters.UAGADFSUrl ?? string.Empty) !=
                        (this.prevUAGADFSUrl ?? string.Empty))
                    {
                        hasBeenChanged = true;
                    }

                    if (this.ucConnectionControl1.CurrentInitParameters.ToolingConnectionEnabled !=
                        this.blnPreviousToolingConnectionEnabled)
                    {
                        hasBeenChanged = true;
                    }
                }

                if (!hasBeenChanged)
                {
                    hasBeenChanged = this.ucProxyConfiguration1?.HasChanged ?? false;
                }

                // Returns true if any earlier check found a change; otherwise it returns the
                // connection control's verdict, or false if that control is null.
                return !hasBeenChanged ? this.ucConnectionControl1?.ProfileChanged ?? false : true;
            }
        }

        /// <summary>
        /// Runs the same checks as ProfileChanged, but the final fallback ignores changes to the
        /// ADAL token. It reads ucConnectionControl1 without a null check, so it must be read
        /// before Dispose sets that field to null.
        /// </summary>
        public bool ProfileChangedExceptAdalToken
        {
            get
            {
                var hasBeenChanged = false;

                if (this.ucConnectionControl1.CurrentInitParameters != null)
                {
                    if ((this.ucConnectionControl1.CurrentInitParameters.UAGADFSUrl ?? string.Empty) !=
                        (this.prevUAGADFSUrl ?? string.Empty))
                    {
                        hasBeenChanged = true;
                    }

                    if (this.ucConnectionControl1.CurrentInitParameters.ToolingConnectionEnabled !=
                        this.blnPreviousToolingConnectionEnabled)
                    {
                        hasBeenChanged = true;
                    }
                }

                if (!hasBeenChanged)
                {
                    hasBeenChanged = this.ucProxyConfiguration1?.HasChanged ?? false;
                }

                return hasBeenChanged || this.ucConnectionControl1.ProfileChangedExceptAdalToken;
            }
        }

        /// <summary>
        /// Clears the connection and switches the control into new-connection mode. Clearing the
        /// selection sets SelectedIndex to -1, so the selection handler loads nothing.
        /// </summary>
        private void btnContextManger_Click(object sender, EventArgs e)
        {
            this.ucConnectionControl1.ResetConnection();
            this.ucConnectionControl1.SetNewConnection(true);
            this.cbProfiles.SelectedItem = null;
        }

        /// <summary>
        /// Has no null check, so it must be read before the form is disposed.
        /// </summary>
        public bool ServerChanged => this.ucConnectionControl1.ServerChanged;

        /// <summary>
        /// Shows the connection dialog and returns an InitParameters object
        ///  which can pe populated to one of the ManagedConnection 
        ///  constructors
        /// </summary>
        public static InitParameters ShowConnectionDialog(bool saveToCurrentUser)
        {
            // No preset, saving is required, the connection is loaded, and the default window
            // texts are used.
            return LoginFormCRM5.ShowConnectionDialog(saveToCurrentUser, null, false);
        }


        /// <summary>
        /// Shows the connection dialog and returns an InitParameters object
        ///  which can pe populated to one of the ManagedConnection 
        ///  constructors
        /// </summary>
        [MethodName("ShowConnectionDialog(bool, InitParameters, bool) ")]
        public static InitParameters ShowConnectionDialog(bool saveToCurrentUser, InitParameters inPresetProfile, bool inAllowContinueWithoutSavedProfile)
        {
            // Always loads the preset connection into the control.
            return LoginFormCRM5.ShowConnectionDialog(saveToCurrentUser, inPresetProfile, inAllowContinueWithoutSavedProfile, true);
        }

        /// <summary>
        /// Shows the connection dialog and returns an InitParameters object
        ///  which can pe populated to one of the ManagedConnection 
        ///  constructors
        /// </summary>
        public static InitParameters ShowConnectionDialog(bool saveToCurrentUser, InitParameters inPresetProfile, bool inAllowContinueWithoutSavedProfile, bool loadConnection)
        {
            // Null texts keep the designer defaults for the title, header and details.
            return LoginFormCRM5.ShowConnectionDialog(saveToCurrentUser, inPresetProfile, inAllowContinueWithoutSavedProfile, loadConnection, null, null, null);
        }
        /// <summary>
        /// Shows the connection dialog and returns an InitParameters object
        ///  which can pe populated to one of the ManagedConnection 
        ///  constructors
        /// </summary>
        [MethodName("ShowConnectionDialog(bool, InitParameters, bool) ")]
        public static InitParameters ShowConnectionDialog(bool saveToCurrentUser, InitParameters inPresetProfile, bool inAllowContinueWithoutSavedProfile, bool loadConnection, string inWindowTitle, string inInfoHeader, string inInfoDetails)
        {
            // The debugger session exists only while debugging is active. debugMessage and retVal
            // only feed the message logged in the catch block. retValue is what the method
            // returns.
            var dbg = Debugger.DebuggingIsActive ? Debugger.UserDebugger.StartMemberDebugging(vy.yoz(2437362), null) : null;
            string debugMessage = String.Empty;
            InitParameters retValue = null;
            InitParameters retVal = null;

            try
            {

                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information(vy.yoz(2437370));
                }
                InitParameters singleProfile = null;
                InitParameters preset        = null;
                bool blnProfileChanged       = false;
                bool blnProfileChangedExceptAdalToken = false;
                bool blnPreSelected          = false;

                // The form is disposed at the end of this block, so every value needed later is
                // read inside it.
                using (var crmlogin = new LoginFormCRM5(inPresetProfile, loadConnection))
                {
                    // Pushes the login Window to the foreground
                    crmlogin.Focus();
                    crmlogin.BringToFront();
                    // The static TopMostDialog setting is applied to each new dialog.
                    crmlogin.TopMost = LoginFormCRM5.TopMostDialog;

                    // Möglichkeit des Überschreibens des Titels als Option
                    if (!string.IsNullOrEmpty(inWindowTitle))
                        crmlogin.WindowTitle = inWindowTitle;

                    if (!string.IsNullOrEmpty(inInfoHeader))
                        crmlogin.InfoHeader = inInfoHeader;

                    if (!string.IsNullOrEmpty(inInfoDetails))
                        crmlogin.InfoDetails = inInfoDetails;

                    // ShowDialog blocks until one of the connection control's callbacks ends the
                    // dialog. QuitForm leaves the tested parameters in initPara, and LoginOptionsOK
                    // clears it, which the code below treats as a cancel.
                    crmlogin.ShowDialog();
                    // Null means the dialog was cancelled.
                    singleProfile = crmlogin.getInitParameters();
                    // The change flags are only computed when a result exists; otherwise both stay
                    // false.
                    blnProfileChanged = singleProfile != null && crmlogin.ProfileChanged;
                    blnProfileChangedExceptAdalToken = singleProfile != null && crmlogin.ProfileChangedExceptAdalToken;
                    // The preset item's Tag holds that profile's InitParameters.
                    blnPreSelected = crmlogin.Preset != null;

                    if (blnPreSelected)
                        preset = (InitParameters)crmlogin.Preset.Tag;
                }

                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information(vy.yoz(2437271));
                }

                // A cancel leads to the final return of null.
                if (singleProfile == null)
                {
                    if (Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information(vy.yoz(2437234));
                    }

                    retValue = singleProfile;
                    retVal = singleProfile;
                }
                else
                {
                    // Handles a profile that was not edited.
                    if (!blnProfileChanged)
                    {
                        if (Debugger.DebuggingIsActive && dbg != null)
                        {
                            dbg.Information(vy.yoz(2437326));
                        }

                        // The user picked a different, unedited profile. It becomes the active
                        // profile in the hive chosen by saveToCurrentUser, unless continuing
                        // without a saved profile is allowed, and it is returned at once. For
                        // example, a preset "A" with "B" chosen and saveToCurrentUser true calls
                        // SetUserActiveProfile("B"). The finally block still runs on this early
                        // return.
                        if (LoginFormCRM5.getActiveProfile() != singleProfile.ActiveProfile)
                        {
                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2437915));
                            }

                            if (!inAllowContinueWithoutSavedProfile)
                            {
                                if (!saveToCurrentUser)
                                    DPRegistryController.SetMachineActiveProfile(singleProfile.ActiveProfile);
                                else
                                    DPRegistryController.SetUserActiveProfile(singleProfile.ActiveProfile);
                            }

                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2437892) + singleProfile.ActiveProfile);
                            }

                            retValue = singleProfile;
                            retVal = singleProfile;
                            return retValue;
                        }
                        // The preset profile comes back unedited and is returned without writing
                        // to the registry.
                        if (blnPreSelected && preset.ActiveProfile == singleProfile.ActiveProfile)
                        {
                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2437927));
                            }

                            retValue = singleProfile;
                            retVal = singleProfile;
                            return retValue;
                        }
                    }

                    // Default name for saving. A name entered in FrmSaveProfile replaces it later.
                    string strCrmTarget = singleProfile.CrmDiscoveryName;
                    if (blnPreSelected && !inAllowContinueWithoutSavedProfile)
                    {
                        if (Debugger.DebuggingIsActive && dbg != null)
                        {
                            dbg.Information(vy.yoz(2437783));
                        }

                        // Only an unedited profile that differs from the preset is handled here.
                        // It is updated in place when it has an ID, or saved as new otherwise, and
                        // then made active in the chosen hive.
                        if (preset.ActiveProfile != singleProfile.ActiveProfile && !blnProfileChanged)
                        {
                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2437808));
                            }

                            if (!string.IsNullOrEmpty(singleProfile.ActiveProfile))
                            {
                                if (Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Information(vy.yoz(2437841) + saveToCurrentUser.ToString());
                                }

                                // saveToCurrentUser selects the current-user or the local-machine
                                // variant of the update.
                                if (!saveToCurrentUser)
                                    singleProfile.UpdateToProfileLM(singleProfile.ActiveProfile, strCrmTarget);
                                else
                                    singleProfile.UpdateToProfile(singleProfile.ActiveProfile, strCrmTarget);
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Information(vy.yoz(2437762) + saveToCurrentUser.ToString());
                                }

                                // The local-machine save takes an extra argument, passed here as
                                // null.
                                if (!saveToCurrentUser)
                                    singleProfile.SaveAsNewProfileLocalMachine(DPRegistryController.ProfilesRegistryRoot, strCrmTarget, null);
                                else
                                    singleProfile.SaveAsNewProfile(DPRegistryController.ProfilesRegistryRoot, strCrmTarget);
                            }

                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2437677) + saveToCurrentUser.ToString());
                            }

                            // ganz anderes Profil.
                            // Current Profile persistent machen
                            if (!saveToCurrentUser)
                                DPRegistryController.SetMachineActiveProfile(singleProfile.ActiveProfile);
                            else
                                DPRegistryController.SetUserActiveProfile(singleProfile.ActiveProfile);

                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2437892) + singleProfile.ActiveProfile);
                            }

                            retValue = singleProfile;
                            retVal = singleProfile;
                            return retValue;
                        }
                    }


                    if (Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information(vy.yoz(2437578));
                    }

                    // The options start as create plus cancel; update is added only when it
                    // applies.
                    ProfileOptions.eOptions key = ProfileOptions.eOptions.create | ProfileOptions.eOptions.cancel;

                    // An existing connection: the user's choice decides between update, create,
                    // cancel and skip.
                    if (!singleProfile.NewConnection)
                    {
                        // Update is offered only for a profile that has an ID and was edited.
                        if (!string.IsNullOrEmpty(singleProfile.ActiveProfile) && blnProfileChanged)
                        {
                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2437473));
                            }

                            key |= ProfileOptions.eOptions.update;
                        }
                        // Returns the profile without saving. When only the ADAL token changed on
                        // the same active server-to-server profile, the tokens are refreshed in
                        // the chosen hive first, and any error from that refresh is ignored.
                        if (inAllowContinueWithoutSavedProfile)
                        {
                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2437170));
                            }

                            if ((LoginFormCRM5.getActiveProfile() == singleProfile.ActiveProfile) && blnProfileChanged && !blnProfileChangedExceptAdalToken && (singleProfile?.Server2ServerEnabled == true))
                            {
                                if (dbg != null)
                                {
                                    dbg.Information(vy.yoz(2437110));
                                }

                                try
                                {
                                    singleProfile.RefreshTokens(true,
                                        saveToCurrentUser ? RegistryHive.CurrentUser : RegistryHive.LocalMachine);
                                }
                                catch
                                { }
                            }

                            key = ProfileOptions.eOptions.skip;
                            retValue = singleProfile;
                            retVal = singleProfile;
                            return retValue;
                        }
                        else if (singleProfile.ActiveProfile == null)
                        {
                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2437047));
                            }

                            // A profile without an ID can only be created, so the user is not
                            // asked.
                            key = ProfileOptions.eOptions.create;
                        }
                        else if (key == (ProfileOptions.eOptions.create | ProfileOptions.eOptions.cancel))
                        {
                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2437254));
                            }

                            // With only create and cancel available, create is chosen without
                            // asking.
                            key = ProfileOptions.eOptions.create;
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2437094));
                            }

                            // The user picks from the offered options, and the choice replaces
                            // key.
                            key = ProfileOptions.GetProfileOption(key);

                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2432951) + key.ToString());
                            }
                        }

                        // A cancel shows the dialog again through the three-argument overload.
                        // loadConnection becomes true and any custom title, header or details are
                        // dropped. Each cancel adds one level of recursion.
                        if (key == ProfileOptions.eOptions.cancel)
                        {
                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2433011));
                            }

                            retValue = ShowConnectionDialog(saveToCurrentUser:saveToCurrentUser, inPresetProfile:inPresetProfile, inAllowContinueWithoutSavedProfile:inAllowContinueWithoutSavedProfile);
                            return retValue;
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2433078));
                            }

                            if (singleProfile == null)
                            {
                                if (Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Information(vy.yoz(2432841));
                                }

                                retValue = null;
                                retVal = null;
                                return retValue;
                            }
                            else if (key == ProfileOptions.eOptions.skip)
                            {
                                // Skip returns the edited profile without writing it to the
                                // registry.
                                if (Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Information(vy.yoz(2432871));
                                }

                                retValue = singleProfile;
                                retVal = singleProfile;
                                return retValue;
                            }
                        }
                    }
                    // NewConnection
                    else
                    {
                        // A new connection always goes to the save-as-new path.
                        key = ProfileOptions.eOptions.create;
                    }

                        // Save as new Profile
                        if (key == ProfileOptions.eOptions.create)
                        {
                            // Asks for a profile name. A non-empty name becomes the save target;
                            // an empty name shows the connection dialog again with default texts.
                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2432882));
                            }

                            FrmSaveProfile frmsp = new FrmSaveProfile(inAllowContinueWithoutSavedProfile, singleProfile);
                            frmsp.ShowDialog();
                            if (Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information(vy.yoz(2432291) + frmsp.SaveAsFileName);
                            }

                            if (!string.IsNullOrEmpty(frmsp.SaveAsFileName))
                            {
                                strCrmTarget = frmsp.SaveAsFileName;
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Information(vy.yoz(2422492));
                                }

                                retValue = ShowConnectionDialog(saveToCurrentUser, inPresetProfile, inAllowContinueWithoutSavedProfile);
                                return retValue;
                            }
                        }
                    

                    // Update in place for an existing ID; the stored ProfileName is preferred over
                    // strCrmTarget. This path does not change the active profile. StopConnecting
                    // is reset before the registry write.
                    if (!string.IsNullOrEmpty(singleProfile.ActiveProfile) && key != ProfileOptions.eOptions.create )
                    {
                        if (Debugger.DebuggingIsActive && dbg != null)
                        {
                            dbg.Information(vy.yoz(2422473) + saveToCurrentUser.ToString());
                        }

                        InitParameters.StopConnecting = false;
                        if (!saveToCurrentUser)
                            singleProfile.UpdateToProfileLM(singleProfile.ActiveProfile, singleProfile.ProfileName ?? strCrmTarget);
                        else
                            singleProfile.UpdateToProfile(singleProfile.ActiveProfile, singleProfile.ProfileName ?? strCrmTarget);
                    }
                    else
                    {
                        // Creates a new profile under ProfilesRegistryRoot in the chosen hive and
                        // makes it the active profile there.
                        if (Debugger.DebuggingIsActive && dbg != null)
                        {
                            dbg.Information(vy.yoz(1028871) + saveToCurrentUser.ToString());
                        }

                        InitParameters.StopConnecting = false;
                        if (!saveToCurrentUser)
                        {
                            singleProfile.SaveAsNewProfileLocalMachine(DPRegistryController.ProfilesRegistryRoot, strCrmTarget, null);
                            DPRegistryController.SetMachineActiveProfile(singleProfile.ActiveProfile);
                        }
                        else
                        {
                            singleProfile.SaveAsNewProfile(DPRegistryController.ProfilesRegistryRoot, strCrmTarget);
                            DPRegistryController.SetUserActiveProfile(singleProfile.ActiveProfile);
                        }
                    }

                    if (Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information(vy.yoz(2437892) + singleProfile.ActiveProfile);
                    }

                    retValue = singleProfile;
                    retVal = singleProfile;
                }
            }




            catch (System.Exception ex)
            {
                // Logs the exception and each of its inner exceptions when debugging is active.
                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Error(ex);
                    for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    {
                        dbg.InnerError(inner);
                    }

                    dbg.LastException = ex;
                }

                // When ThrowOnException is set, the caller gets the exception instead of a null
                // result.
                if (Debugger.ThrowOnException)
                {
                    throw ex;
                }

                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    if (retVal != null)
                    {
                        debugMessage = vy.yoz(1025932);
                    }
                    else
                    {
                        debugMessage = vy.yoz(1026175);
                    }
                }

                // Otherwise any failure returns null, just like a cancel.
                retValue = null;
            }
            finally
            {
                // Runs on every path, including the early returns, and closes the debugger
                // session.
                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging(debugMessage);
                }
            }

            return retValue;
        }

        private void frm_ApplySelected(InitParamProxy obj)
        {
            // Rebuilds the dropdown with the profile chosen in the management window as preset;
            // selecting it then loads that profile.
            this.InitializeProfileDropdown(obj.InitParameters);
        }

        private void btnPacketFilters_Click(object sender, EventArgs e)
        {
            // Modal. The list is rebuilt only when a preset exists and frm reports a different
            // cntAfter than cntBefore.
            this.frm.ShowDialog();

            if (this.Preset != null && this.frm.cntAfter != this.frm.cntBefore)
            {
                this.InitializeProfileDropdown((InitParameters)this.preset.Tag);
            }
        }

        private void checkBoxUagAdfsActive_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking clears the URL, so ReadAdditionalInfo stores an empty URL.
            this.txtUagAdfsUrl.Enabled = this.checkBoxUagAdfsActive.Checked;

            if (!this.txtUagAdfsUrl.Enabled)
                this.txtUagAdfsUrl.Text = string.Empty;
        }

        private void LoginFormCRM5_FormClosed(object sender, FormClosedEventArgs e)

        {
            // Removes the handlers attached to static events in the constructor. A newly created
            // delegate with the same target and method removes the stored one. Any failure here is
            // ignored.
            try
            {
                ManagedConnection.CriticalExceptionEncountered handler = this.crmExceptionHandling;
                ManagedConnection.OnCriticalExceptionEncountered -= handler;
                CrmService2011.OnAuthenticationFailure -= new CrmService2011.AuthenticationFailure(this.LogonForCredentials);
            }
            catch
            { }
        }

        /// <summary>
        /// Runs before the form is first shown. It forces the window to the foreground, ignores
        /// failures, and makes it topmost when the static flag is set. LogonForm_Shown repeats the
        /// same steps after the first display.
        /// </summary>
        private void LogonForm_Load(object sender, EventArgs e)
        {
            this.Focus();
            try
            {
                var intPtr = this.Handle;
                var fAltTab = false;
                IEHelper.MoveToForeground.SwitchToThisWindow(intPtr, fAltTab);

                var hWnd = this.Handle;

                WinAPIExternals.ForceForegroundWindow(hWnd);
            }
            catch (System.Exception)
            {
            }

            this.Focus();

            if (LoginFormCRM5.topMostDialog)
            {
                WinAPIExternals.MakeTopMost(this);
            }
        }

        /// <summary>
        /// Same steps as LogonForm_Load, applied again once the window is actually visible.
        /// </summary>
        private void LogonForm_Shown(object sender, EventArgs e)
        {
            this.Focus();
            try
            {
                var intPtr = this.Handle;
                var fAltTab = false;
                IEHelper.MoveToForeground.SwitchToThisWindow(intPtr, fAltTab);

                var hWnd = this.Handle;

                WinAPIExternals.ForceForegroundWindow(hWnd);
            }
            catch (System.Exception)
            {
            }

            this.Focus();

            if (LoginFormCRM5.topMostDialog)
            {
                WinAPIExternals.MakeTopMost(this);
            }
        }

        /// <summary>
        /// Ctrl+A selects all log text and marks the key as handled. If there is any text, the
        /// whole log is also copied to the clipboard. sender is cast to TextBox.
        /// </summary>
        private void txtLog_KeyDown(object sender, KeyEventArgs e)
        {
            // Infos in rtbLog mit STRG+A markieren
            if (e.Control == true)
           {
               if (e.KeyCode == Keys.A)
                   {
                       if (sender != null)
                           ((TextBox)sender).SelectAll();
                       e.Handled = true;
                       // Markierter Text ins Clipboard kopieren
                       if (sender != null && ((TextBox)sender).TextLength > 0)
                           Clipboard.SetText(((TextBox)sender).Text);
                   }
           }
        }

        private void cbServer2ServerActive_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the connection control's server-to-server flag in step with the checkbox.
            this.ucConnectionControl1.Server2ServerActive = this.chbServer2ServerActive.Checked;
        }


        private void checkBoxToolingConnectionActive_CheckedChanged(object sender, EventArgs e)
        {
            // With the tooling connection enabled, the connection control does not format the URI.
            this.ucConnectionControl1.DisableUriFormatting = this.chTooling.Checked;
        }

        /// <summary>
        /// Server-to-server is checked only for OnlineServer2Server. Local discovery is unchecked
        /// and disabled for OnlineServer2Server and OnlineAppAccess, and checked and enabled for
        /// every other type. For example, OnlineAppAccess leaves both boxes unchecked, with
        /// server-to-server still enabled.
        /// </summary>
        private void connectionTypeSelected(InitParameters.eConnectionType inValue)
        {
            this.chbServer2ServerActive.Enabled = true;

            if (inValue == InitParameters.eConnectionType.OnlineServer2Server)
            {
                // Changing Checked fires cbServer2ServerActive_CheckedChanged, which updates the
                // connection control.
                this.chbServer2ServerActive.Checked = true;
            }
            else
            {
                this.chbServer2ServerActive.Checked = false;
            }

            if (inValue == InitParameters.eConnectionType.OnlineServer2Server || inValue == InitParameters.eConnectionType.OnlineAppAccess)
            {
                this.chbLocalDiscovery.Checked = false;
                this.chbLocalDiscovery.Enabled = false;
            }
            else
            {
                this.chbLocalDiscovery.Checked = true;
                this.chbLocalDiscovery.Enabled = true;
            }

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The connection control is disposed and nulled explicitly. After that, ServerChanged
            // and ProfileChangedExceptAdalToken throw, because they read it without a null check.
            if (disposing && components != null)
            {
                if (this.ucConnectionControl1 != null)
                {
                    this.ucConnectionControl1.Dispose();
                    this.ucConnectionControl1 = null;
                }
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private TabControl tabControlLogin;
        private TabPage tabPageLogin;
        private TabPage tabPageProxy;
        private ConnectionControlCRM5 ucConnectionControl1;
        private Panel pProfil;
        private Button btnPacketFilters;
        private ComboBox cbProfiles;
        private Label label1;
        private TabPage tabPageLog;
        private TextBox txtLog;
        private ucProxyConfiguration ucProxyConfiguration1;
        private InfoListItem2013 ucListItem1;
        private GroupBox groupBox1;
        private Label label2;
        private CheckBox checkBoxUagAdfsActive;
        private Label labelUagAdfsUrl;
        private TextBox txtUagAdfsUrl;
        private GroupBox groupBoxOAuth2;
        private Panel panel1;
        private CheckBox chbNLB;
        /// <summary>
        /// Owns the ImageList created in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ImageList images;
        private CheckBox chbServer2ServerActive;
        private CheckBox chTooling;
        private CheckBox chbLocalDiscovery;
        private Button btnContextManger;

        /// <summary>
        /// Builds the layout: a Login tab (profile bar and connection control), a Proxy tab (proxy
        /// control, OAuth and ADFS groups) and a Log tab, plus an info banner above them. It also
        /// wires the selection, checkbox, button, key and form events. ControlBox false removes the
        /// caption buttons, so QuitForm and LoginOptionsOK are the shown handlers that end the
        /// dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginFormCRM5));
            this.tabControlLogin = new System.Windows.Forms.TabControl();
            this.tabPageLogin = new System.Windows.Forms.TabPage();
            this.ucConnectionControl1 = new ConnectionControlCRM5();
            this.pProfil = new System.Windows.Forms.Panel();
            this.btnContextManger = new System.Windows.Forms.Button();
            this.btnPacketFilters = new System.Windows.Forms.Button();
            this.cbProfiles = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPageProxy = new System.Windows.Forms.TabPage();
            this.ucProxyConfiguration1 = new ucProxyConfiguration();
            this.groupBoxOAuth2 = new System.Windows.Forms.GroupBox();
            this.chbLocalDiscovery = new System.Windows.Forms.CheckBox();
            this.chTooling = new System.Windows.Forms.CheckBox();
            this.chbServer2ServerActive = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chbNLB = new System.Windows.Forms.CheckBox();
            this.txtUagAdfsUrl = new System.Windows.Forms.TextBox();
            this.labelUagAdfsUrl = new System.Windows.Forms.Label();
            this.checkBoxUagAdfsActive = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tabPageLog = new System.Windows.Forms.TabPage();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.images = new System.Windows.Forms.ImageList(this.components);
            this.ucListItem1 = new ALVORIA.CrmDataProvider.UserControls.InfoListItem2013();
            this.tabControlLogin.SuspendLayout();
            this.tabPageLogin.SuspendLayout();
            this.pProfil.SuspendLayout();
            this.tabPageProxy.SuspendLayout();
            this.groupBoxOAuth2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageLog.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlLogin
            // 
            this.tabControlLogin.Controls.Add(this.tabPageLogin);
            this.tabControlLogin.Controls.Add(this.tabPageProxy);
            this.tabControlLogin.Controls.Add(this.tabPageLog);
            this.tabControlLogin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlLogin.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tabControlLogin.Location = new System.Drawing.Point(5, 5);
            this.tabControlLogin.Name = "tabControlLogin";
            this.tabControlLogin.SelectedIndex = 0;
            this.tabControlLogin.Size = new System.Drawing.Size(618, 461);
            this.tabControlLogin.TabIndex = 0;
            // 
            // tabPageLogin
            // 
            this.tabPageLogin.BackColor = System.Drawing.Color.White;
            this.tabPageLogin.Controls.Add(this.ucConnectionControl1);
            this.tabPageLogin.Controls.Add(this.pProfil);
            this.tabPageLogin.Location = new System.Drawing.Point(4, 22);
            this.tabPageLogin.Name = "tabPageLogin";
            this.tabPageLogin.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageLogin.Size = new System.Drawing.Size(610, 435);
            this.tabPageLogin.TabIndex = 0;
            this.tabPageLogin.Text = "Login";
            // 
            // ucConnectionControl1
            // 
            this.ucConnectionControl1.BackColor = System.Drawing.Color.White;
            this.ucConnectionControl1.ConfirmSuccessfullConnection = false;
            this.ucConnectionControl1.CurrentInitParameters = null;
            this.ucConnectionControl1.DisableIntegratedSecurity = false;
            this.ucConnectionControl1.DisableUriFormatting = false;
            this.ucConnectionControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucConnectionControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucConnectionControl1.ForceLogonCredentials = false;
            this.ucConnectionControl1.Location = new System.Drawing.Point(3, 34);
            this.ucConnectionControl1.Name = "ucConnectionControl1";
            this.ucConnectionControl1.PreferExplictiLogon = false;
            this.ucConnectionControl1.PreSelectedItem = null;
            this.ucConnectionControl1.PresetAdal = null;
            this.ucConnectionControl1.PresetAdalDisco = null;
            this.ucConnectionControl1.PresetCredentials = null;
            this.ucConnectionControl1.PresetDomain = null;
            this.ucConnectionControl1.PresetIntegrated = false;
            this.ucConnectionControl1.PresetOrganisation = "";
            this.ucConnectionControl1.PresetProfileGuid = null;
            this.ucConnectionControl1.PresetPwd = null;
            this.ucConnectionControl1.PresetServerName = null;
            this.ucConnectionControl1.PresetUserName = null;
            this.ucConnectionControl1.Server2ServerActive = false;
            this.ucConnectionControl1.ShowLogButton = false;
            this.ucConnectionControl1.Size = new System.Drawing.Size(604, 398);
            this.ucConnectionControl1.TabIndex = 3;
            // 
            // pProfil
            // 
            this.pProfil.Controls.Add(this.btnContextManger);
            this.pProfil.Controls.Add(this.btnPacketFilters);
            this.pProfil.Controls.Add(this.cbProfiles);
            this.pProfil.Controls.Add(this.label1);
            this.pProfil.Dock = System.Windows.Forms.DockStyle.Top;
            this.pProfil.Location = new System.Drawing.Point(3, 3);
            this.pProfil.Name = "pProfil";
            this.pProfil.Size = new System.Drawing.Size(604, 31);
            this.pProfil.TabIndex = 2;
            // 
            // btnContextManger
            // 
            this.btnContextManger.Location = new System.Drawing.Point(521, 3);
            this.btnContextManger.Name = "btnContextManger";
            this.btnContextManger.Size = new System.Drawing.Size(75, 23);
            this.btnContextManger.TabIndex = 3;
            this.btnContextManger.Text = "Context";
            this.btnContextManger.UseVisualStyleBackColor = true;
            this.btnContextManger.Click += new System.EventHandler(this.btnContextManger_Click);
            // 
            // btnPacketFilters
            // 
            this.btnPacketFilters.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPacketFilters.Location = new System.Drawing.Point(440, 3);
            this.btnPacketFilters.Name = "btnPacketFilters";
            this.btnPacketFilters.Size = new System.Drawing.Size(75, 23);
            this.btnPacketFilters.TabIndex = 2;
            this.btnPacketFilters.Text = "Filters";
            this.btnPacketFilters.UseVisualStyleBackColor = true;
            this.btnPacketFilters.Click += new System.EventHandler(this.btnPacketFilters_Click);
            // 
            // cbProfiles
            // 
            this.cbProfiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbProfiles.DropDownWidth = 404;
            this.cbProfiles.FormattingEnabled = true;
            this.cbProfiles.Location = new System.Drawing.Point(104, 4);
            this.cbProfiles.Name = "cbProfiles";
            this.cbProfiles.Size = new System.Drawing.Size(330, 21);
            this.cbProfiles.TabIndex = 1;
            this.cbProfiles.SelectedIndexChanged += new System.EventHandler(this.cbProfiles_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 31);
            this.label1.TabIndex = 0;
            this.label1.Text = "Connection:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabPageProxy
            // 
            this.tabPageProxy.BackColor = System.Drawing.Color.White;
            this.tabPageProxy.Controls.Add(this.ucProxyConfiguration1);
            this.tabPageProxy.Controls.Add(this.groupBoxOAuth2);
            this.tabPageProxy.Controls.Add(this.groupBox1);
            this.tabPageProxy.Location = new System.Drawing.Point(4, 22);
            this.tabPageProxy.Name = "tabPageProxy";
            this.tabPageProxy.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageProxy.Size = new System.Drawing.Size(610, 435);
            this.tabPageProxy.TabIndex = 1;
            this.tabPageProxy.Text = "Proxy";
            // 
            // ucProxyConfiguration1
            // 
            this.ucProxyConfiguration1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucProxyConfiguration1.Location = new System.Drawing.Point(3, 81);
            this.ucProxyConfiguration1.Name = "ucProxyConfiguration1";
            this.ucProxyConfiguration1.Padding = new System.Windows.Forms.Padding(3);
            this.ucProxyConfiguration1.Size = new System.Drawing.Size(604, 262);
            this.ucProxyConfiguration1.TabIndex = 0;
            // 
            // groupBoxOAuth2
            // 
            this.groupBoxOAuth2.Controls.Add(this.chbLocalDiscovery);
            this.groupBoxOAuth2.Controls.Add(this.chTooling);
            this.groupBoxOAuth2.Controls.Add(this.chbServer2ServerActive);
            this.groupBoxOAuth2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxOAuth2.Location = new System.Drawing.Point(3, 3);
            this.groupBoxOAuth2.Name = "groupBoxOAuth2";
            this.groupBoxOAuth2.Size = new System.Drawing.Size(604, 78);
            this.groupBoxOAuth2.TabIndex = 6;
            this.groupBoxOAuth2.TabStop = false;
            this.groupBoxOAuth2.Text = "OAuth 2.0";
            // 
            // chbLocalDiscovery
            // 
            this.chbLocalDiscovery.Location = new System.Drawing.Point(17, 44);
            this.chbLocalDiscovery.Name = "chbLocalDiscovery";
            this.chbLocalDiscovery.Size = new System.Drawing.Size(127, 23);
            this.chbLocalDiscovery.TabIndex = 38;
            this.chbLocalDiscovery.Text = "local fallback";
            this.chbLocalDiscovery.UseVisualStyleBackColor = true;
            // 
            // chTooling
            // 
            this.chTooling.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chTooling.AutoSize = true;
            this.chTooling.Location = new System.Drawing.Point(386, 21);
            this.chTooling.Name = "chTooling";
            this.chTooling.Size = new System.Drawing.Size(198, 17);
            this.chTooling.TabIndex = 6;
            this.chTooling.Text = "Tooling Connection instead of WCF";
            this.chTooling.UseVisualStyleBackColor = true;
            this.chTooling.CheckedChanged += new System.EventHandler(this.checkBoxToolingConnectionActive_CheckedChanged);
            // 
            // chbServer2ServerActive
            // 
            this.chbServer2ServerActive.AutoSize = true;
            this.chbServer2ServerActive.Location = new System.Drawing.Point(17, 21);
            this.chbServer2ServerActive.Name = "chbServer2ServerActive";
            this.chbServer2ServerActive.Size = new System.Drawing.Size(246, 17);
            this.chbServer2ServerActive.TabIndex = 5;
            this.chbServer2ServerActive.Text = "enable server to server (improved security)";
            this.chbServer2ServerActive.UseVisualStyleBackColor = true;
            this.chbServer2ServerActive.Visible = false;
            this.chbServer2ServerActive.CheckedChanged += new System.EventHandler(this.cbServer2ServerActive_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chbNLB);
            this.groupBox1.Controls.Add(this.txtUagAdfsUrl);
            this.groupBox1.Controls.Add(this.labelUagAdfsUrl);
            this.groupBox1.Controls.Add(this.checkBoxUagAdfsActive);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox1.Location = new System.Drawing.Point(3, 343);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(604, 89);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "S2S Enhancements";
            // 
            // chbNLB
            // 
            this.chbNLB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chbNLB.AutoSize = true;
            this.chbNLB.Location = new System.Drawing.Point(374, 30);
            this.chbNLB.Name = "chbNLB";
            this.chbNLB.Size = new System.Drawing.Size(170, 17);
            this.chbNLB.TabIndex = 5;
            this.chbNLB.Text = "adfs - network load balancing";
            this.chbNLB.UseVisualStyleBackColor = true;
            // 
            // txtUagAdfsUrl
            // 
            this.txtUagAdfsUrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtUagAdfsUrl.Location = new System.Drawing.Point(199, 53);
            this.txtUagAdfsUrl.Name = "txtUagAdfsUrl";
            this.txtUagAdfsUrl.Size = new System.Drawing.Size(418, 22);
            this.txtUagAdfsUrl.TabIndex = 4;
            // 
            // labelUagAdfsUrl
            // 
            this.labelUagAdfsUrl.AutoSize = true;
            this.labelUagAdfsUrl.Location = new System.Drawing.Point(41, 58);
            this.labelUagAdfsUrl.Name = "labelUagAdfsUrl";
            this.labelUagAdfsUrl.Size = new System.Drawing.Size(155, 13);
            this.labelUagAdfsUrl.TabIndex = 3;
            this.labelUagAdfsUrl.Text = "Custom ADFS End Point Url";
            // 
            // checkBoxUagAdfsActive
            // 
            this.checkBoxUagAdfsActive.AutoSize = true;
            this.checkBoxUagAdfsActive.Location = new System.Drawing.Point(23, 29);
            this.checkBoxUagAdfsActive.Name = "checkBoxUagAdfsActive";
            this.checkBoxUagAdfsActive.Size = new System.Drawing.Size(159, 17);
            this.checkBoxUagAdfsActive.TabIndex = 2;
            this.checkBoxUagAdfsActive.Text = "use custom adfs endpoint";
            this.checkBoxUagAdfsActive.UseVisualStyleBackColor = true;
            this.checkBoxUagAdfsActive.CheckedChanged += new System.EventHandler(this.checkBoxUagAdfsActive_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(458, 105);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(126, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Usage depends on plugin";
            this.label2.Visible = false;
            // 
            // tabPageLog
            // 
            this.tabPageLog.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageLog.Controls.Add(this.txtLog);
            this.tabPageLog.Location = new System.Drawing.Point(4, 22);
            this.tabPageLog.Name = "tabPageLog";
            this.tabPageLog.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageLog.Size = new System.Drawing.Size(610, 435);
            this.tabPageLog.TabIndex = 2;
            this.tabPageLog.Text = "Log";
            // 
            // txtLog
            // 
            this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLog.Location = new System.Drawing.Point(3, 3);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtLog.Size = new System.Drawing.Size(604, 429);
            this.txtLog.TabIndex = 0;
            this.txtLog.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtLog_KeyDown);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tabControlLogin);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 85);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(5);
            this.panel1.Size = new System.Drawing.Size(628, 471);
            this.panel1.TabIndex = 3;
            // 
            // images
            // 
            this.images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("images.ImageStream")));
            this.images.TransparentColor = System.Drawing.Color.Transparent;
            this.images.Images.SetKeyName(0, "Login_16x16.bmp");
            this.images.Images.SetKeyName(1, "lock.ico");
            this.images.Images.SetKeyName(2, "lock_closed.ico");
            this.images.Images.SetKeyName(3, "message_sent_yellow.png");
            // 
            // ucListItem1
            // 
            this.ucListItem1.BackColor = System.Drawing.Color.White;
            this.ucListItem1.ButtonText = "localhost";
            this.ucListItem1.Details = "Verify the CRM server Url and logon with your username and password";
            this.ucListItem1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ucListItem1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucListItem1.Header = "Microsoft™ Titan Service Library for CRM2011/CRM2013";
            this.ucListItem1.Image = null;
            this.ucListItem1.InvertColor = true;
            this.ucListItem1.IsChecked = false;
            this.ucListItem1.LinkName = "Setup wiki";
            this.ucListItem1.LinkTarget = null;
            this.ucListItem1.LinkVisible = false;
            this.ucListItem1.Location = new System.Drawing.Point(0, 0);
            this.ucListItem1.Name = "ucListItem1";
            this.ucListItem1.OptionChecked = false;
            this.ucListItem1.OptionText = "use HTTPS";
            this.ucListItem1.ShowButton = false;
            this.ucListItem1.ShowCheckbox = false;
            this.ucListItem1.ShowOption = false;
            this.ucListItem1.Size = new System.Drawing.Size(628, 85);
            this.ucListItem1.TabIndex = 1;
            this.ucListItem1.Tag2 = null;
            // 
            // LoginFormCRM5
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(628, 556);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.ucListItem1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "LoginFormCRM5";
            // Without this centering the login form could result into an unusual position the next cals would use that last position.
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Quick Connect";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LoginFormCRM5_FormClosed);
            this.Load += new System.EventHandler(this.LogonForm_Load);
            this.Shown += new System.EventHandler(this.LogonForm_Shown);
            this.tabControlLogin.ResumeLayout(false);
            this.tabPageLogin.ResumeLayout(false);
            this.pProfil.ResumeLayout(false);
            this.tabPageProxy.ResumeLayout(false);
            this.groupBoxOAuth2.ResumeLayout(false);
            this.groupBoxOAuth2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPageLog.ResumeLayout(false);
            this.tabPageLog.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
