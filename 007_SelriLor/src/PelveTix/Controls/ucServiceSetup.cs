/*
 * Hosts the settings editor for one service configuration, with pages for service settings,
 * software activation, a service monitor and the CRM connection. LoadConfig copies a Configuration
 * into the controls and Save copies them back, then checks the connection and stores its profile.
 * Edits in between go through NotifyConfigurationChanged, which sets HasChanged and raises
 * OnConfigurationChanged. A five-second timer polls the service state from the registry, colours
 * the state label by comparing it with the active service, and lists that service's registry
 * values. The host must set ServiceControlParent before the state label updates, and must
 * subscribe OnVerifyServiceName before a typed name can pass verification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.UserControls;
using SelriLor;
using SelriLor.Helper;
using static SelriLor.Helper.Configuration;

namespace PelveTix.Controls
{
    public partial class ucServiceSetup : UserControl
    {
        #region Enums
        #endregion

        #region Members and Properties
        private Dictionary<string, ComboBoxItem> FieldsDictionary = new Dictionary<string, ComboBoxItem>();
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and UITest_Tick can update labels
        /// directly.
        /// </summary>
        private Timer UITest = new System.Windows.Forms.Timer();
        /// <summary>
        /// Starts as idle, which is also the value GetCurrentServiceState falls back to.
        /// </summary>
        private eServiceState _CurrentServiceState = eServiceState.idle;
        private bool _ServicePending;
        /// <summary>
        /// Set only by DisableLicenseControls and cleared by LoadConfig for a non-null
        /// configuration; while it is set, EnableNamedServiceControls leaves the activation page
        /// disabled.
        /// </summary>
        private bool DisableLicense;
        #endregion

        public ucServiceSetup()
        {
            InitializeComponent();

            // When the control reports design mode, the runtime wiring below is skipped, including
            // the registry reads and the timer.
            if (this.DesignMode) return;

            this.HasChanged = false;
            this.LinkedConfig = null;
            ServicePending = false;

            ctlCRM5Connection.OnConnectionTested += OnConnectionTested;

           lblServiceState.Text = Constants.cServiceUnknown ;
            EnableNamedServiceControls();
            // ServiceControlParent is not yet assigned here, so the setter only stores the state,
            // clears ServicePending if the state is idle, and returns before touching the label.
            CurrentServiceState = GetCurrentServiceState();
            dtpkTimeSelect.Value = DateTime.Now;
            // Equal start and end times mean no time limit, because LoadConfig checks the
            // time-limit box only when they differ.
            dtpkEndTime.Value = dtpkTimeSelect.Value;
            //timer settings
            UITest.Interval = 5000;
            UITest.Tick += UITest_Tick;
            UITest.Start();
        }

        #region Delegate Definitions
        /// <summary>
        /// Called with the typed name and must return true when that name may be used; with several
        /// subscribers, C# returns the last handler's result.
        /// </summary>
        public delegate bool UniqueNameVerificationRequest(string name);

        public delegate void ServiceEvent(ucServiceSetup control);

        public delegate void PageSelectionChanged(Telerik.WinControls.UI.RadPageViewPage activePage);
        #endregion
        #region Event Definitions
        public event UniqueNameVerificationRequest OnVerifyServiceName;

        /// <summary>
        /// Raised from NotifyConfigurationChanged after HasChanged is set, and passes this control.
        /// </summary>
        public event ServiceEvent OnConfigurationChanged;

        /// <summary>
        /// Raised on every page switch, before the connection is reloaded or the log list is
        /// refreshed.
        /// </summary>
        public event PageSelectionChanged OnPageSelectionChanged;
        #endregion
        #region Properties

        /// <summary>
        /// The configuration the controls are bound to; LoadConfig replaces it and Save creates it
        /// when it is still null.
        /// </summary>
        public SelriLor.Helper.Configuration LinkedConfig { get; set; }

        /// <summary>
        /// Supplies the configured service endpoint; until it is set, CurrentServiceState never
        /// updates the state label.
        /// </summary>
        public ServiceControl ServiceControlParent { get; set; }

        public eServiceState CurrentServiceState
        {
            get { return this._CurrentServiceState; }

            set
            {
                this._CurrentServiceState = value;
                // Reaching idle ends any pending request, so the wait suffix is not shown
                // afterwards.
                if (_CurrentServiceState == eServiceState.idle)
                {
                    ServicePending = false;
                }
                string Warnvalue = string.Empty;
                string ConfigValue = string.Empty;
                if (ServiceControlParent != null)
                {
                    // Lower-cased for the Like comparison against the active service.
                    ConfigValue = ServiceControlParent.ConfigServiceEndpoint.ToLower();
                }
                else
                {
                    return;
                }
                // When another service is active, its name is appended and the text turns red.
                // Example: state idle, active service "B", no match gives "idle / B" in red; with
                // no active service, or a matching one, the text is just the state in green.
                if (!String.IsNullOrEmpty(SelriLor.SelriVik.ActiveService) && !ConfigValue.Like(SelriLor.SelriVik.ActiveService))
                {
                    Warnvalue = " / " + SelriLor.SelriVik.ActiveService;
                    lblServiceState.ForeColor = System.Drawing.Color.Red;
                }
                else
                {
                    lblServiceState.ForeColor = System.Drawing.Color.Green;
                }

                // The wait constant goes between the state and the warning, and only while a
                // request is pending and the state is not idle.
                if (ServicePending && this._CurrentServiceState != eServiceState.idle)
                {
                    lblServiceState.Text = this._CurrentServiceState.ToString() + Constants.cServiceWaitStatus + Warnvalue;
                }
                else
                {
                    lblServiceState.Text = this._CurrentServiceState.ToString() + Warnvalue;
                }
            }
        }

        public bool ServicePending
        {
            get => _ServicePending; set
            {
                this._ServicePending = value;
            }
        }

        /// <summary>
        /// Copied from the configuration on load and written back unchanged on save; no control in
        /// this class edits these lists.
        /// </summary>
        public Dictionary<string, List<string>> ConfigToAdd { get; set; }

        public Dictionary<string, List<string>> ConfigToRemove { get; set; }

        /// <summary>
        /// Bound straight to the clear-imported-data checkbox, so it reflects the UI and not
        /// LinkedConfig.
        /// </summary>
        public bool DeleteExistingInfo
        {
            get { return chkClearInitialData.Checked; }
            set { chkClearInitialData.Checked = value; }
        }

        #endregion

        /// <summary>
        /// Runs every 5000 ms. Exceptions are swallowed, so a failed registry read skips one tick
        /// and polling goes on; the history labels refresh only when an active service is set.
        /// </summary>
        private void UITest_Tick(object sender, EventArgs e)
        {
            try
            {
                CurrentServiceState = GetCurrentServiceState();
                if (!String.IsNullOrWhiteSpace(SelriLor.SelriVik.ActiveService))
                {
                    RefreshEventLog();
                }
            }
            catch { }
        }

        private RegistryKey _RegHistory;
        /// <summary>
        /// Each read with a non-blank active service opens the subkey again under
        /// HKEY_LOCAL_MACHINE, with the hive prefix stripped because OpenSubKey expects a path
        /// relative to the hive. With a blank name it returns the key opened last, or null if none
        /// was opened. It also returns null when the subkey does not exist.
        /// </summary>
        public RegistryKey RegHistory
        {
            get
            {
                if (!String.IsNullOrWhiteSpace(SelriLor.SelriVik.ActiveService))
                {
                    this._RegHistory = Registry.LocalMachine.OpenSubKey(SelriLor.SelriVik.ActiveService.Replace(@"HKEY_LOCAL_MACHINE\", string.Empty));
                }
                return _RegHistory;
            }
        }

        /// <summary>
        /// Builds two parallel newline-separated strings, so line n of lblKeys names the value on
        /// line n of lblValues, and the two labels sit side by side. A value that cannot be read
        /// throws inside the loop, and the catch leaves both labels as they were.
        /// </summary>
        private void RefreshEventLog()
        {
            try
            {
                if (this.RegHistory != null)
                {
                    string[] Values = this.RegHistory.GetValueNames();
                    string keys = string.Empty;
                    string values = string.Empty;
                    foreach (string str in Values)
                    {
                        keys = keys + str + Environment.NewLine;
                        values = values + this.RegHistory.GetValue(str).ToString() + Environment.NewLine;
                    }
                    this.lblKeys.Text = keys;
                    this.lblValues.Text = values;
                    // Lets the labels repaint at once.
                    Application.DoEvents();


                }
            }
            catch { }
        }

        /// <summary>
        /// Parses the state name stored under the application's registry root, case-sensitively; a
        /// missing value, an unknown name or a registry error each yield idle.
        /// </summary>
        private static eServiceState GetCurrentServiceState()
        {
            try
            {
                return (eServiceState)System.Enum.Parse(typeof(eServiceState), DPRegistryController.Instance.ReadRegistryKeyLocalMachine(Constants.cServiceState, DPRegistryController.ApplicationRegistryRoot));
            }
            catch { }
            //Default
            return eServiceState.idle;
        }


        #region Private Members

        private string _cstrUniqueName;
        private string _cstrServiceLogPath;
        private string _cstrUpdateLogPath;
        private string _cstrOrgName;

        #endregion
        #region Service Display Properties

        private string _UniqueName
        {
            get { return _cstrUniqueName; }
            set { _cstrUniqueName = value; }
        }

        private string _ServiceLogPath
        {
            get { return _cstrServiceLogPath; }
            set { _cstrServiceLogPath = value; }
        }

        private string _UpdateLogPath
        {
            get { return _cstrUpdateLogPath; }
            set { _cstrUpdateLogPath = value; }
        }

        private string _OrgName
        {
            get { return _cstrOrgName; }
            set { _cstrOrgName = value; }
        }

        #endregion

        /// <summary>
        /// Unless inForce is set, it returns without change when the active service differs from
        /// the parent's endpoint, compared case-insensitively. If that comparison throws, for
        /// example with no parent or no active service, the catch falls through and the controls
        /// are disabled. Only the connection and activation controls are touched, while
        /// EnableControls also enables the settings group.
        /// </summary>
        public void DisableControls(bool inForce = false)
        {
            try
            {
                if (!inForce && SelriLor.SelriVik.ActiveService.ToLower() != ServiceControlParent.ConfigServiceEndpoint.ToLower())
                {
                    return;
                }
            }
            catch { }
            ctlCRM5Connection.Enabled = false;
            ctlLicense.Enabled = false;
        }

        public void EnableControls()
        {
            grpBxServiceSettings.Enabled = true;
            ctlCRM5Connection.Enabled = true;
            ctlLicense.Enabled = true;
        }

        #region Event Handlers -  Page 1 : Service Setup

        #endregion //Page 1

        #region Event Handlers - Page 3 : Connection Page

        /// <summary>
        /// Marks the control dirty without raising OnConfigurationChanged.
        /// </summary>
        private void OnConnectionTested(InitParameters CurrentInitParameters)
        {
            HasChanged = true;
        }

        #endregion //Page 3

        #region Event Handlers - Page 5 : Log Monitoring

        /// <summary>
        /// Any result other than Cancel copies the chosen folder, and the text change then raises
        /// the configuration notification through txtLogPath_TextChanged.
        /// </summary>
        private void btnSelectLogPath_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() != DialogResult.Cancel)
            {
                txtLogPath.Text = folderBrowserDialog1.SelectedPath;
            }
        }
        #endregion //Page 5
        #region Overall methods

        
        /// <summary>
        /// Copies a configuration into the controls only when it is a different instance; passing
        /// the current one just clears HasChanged. Setting the controls fires change handlers that
        /// set HasChanged and raise OnConfigurationChanged, so the closing reset is what leaves a
        /// freshly loaded control clean. Any exception stops loading at that point and is
        /// swallowed, and the reset is skipped.
        /// </summary>
        public void LoadConfig(SelriLor.Helper.Configuration inConfig)
        {
            try
            {
                if (LinkedConfig != inConfig)
                {
                    this.LinkedConfig = inConfig;
                    if (this.LinkedConfig != null)
                    {
                        // A new configuration allows the activation page again, even after
                        // DisableLicenseControls.
                        this.DisableLicense = false;
                        EnableNamedServiceControls();

                        //Setup
                        txtServiceName.Text = LinkedConfig.UniqueServiceName;
                        txtLogPath.Text = LinkedConfig.LogFilePath;
                        chkTerminateOnError.Checked = LinkedConfig.StopOnError;
                        chkClearInitialData.Checked = LinkedConfig.DeleteExistingInfo;
                        chkReuseTransformedData.Checked = LinkedConfig.PickupOnExistingData;
                        this.ConfigToAdd = this.LinkedConfig.ConfigToAdd;
                        this.ConfigToRemove = this.LinkedConfig.ConfigToRemove;
                        //Connection
                        ctlCRM5Connection.LoadConnection(LinkedConfig.InitParameters, true);
                        //Advanced
                        chkDebug.Checked = LinkedConfig.Debug;
                        //updBatchSize
                        updBatchSize.Value = LinkedConfig.BatchSize;
                        // Reached only when the stored batch size lies within the picker's range;
                        // otherwise the assignment above throws, and the times and license are not
                        // loaded.
                        dtpkTimeSelect.Value = LinkedConfig.StartTime;
                        dtpkEndTime.Value = LinkedConfig.EndTime;
                        // The time limit is on exactly when start and end differ: 22:00 and 06:00
                        // check the box, which also shows the time panel.
                        chkTimeLimit.Checked = (LinkedConfig.StartTime != LinkedConfig.EndTime) ;
                        //License
                        if (this.LinkedConfig.GetLicense() != null)
                        {
                            this.ctlLicense.LicenseResult = this.LinkedConfig.GetLicense();
                        }
                    }
                    else
                    {
                        // With no configuration, only these three controls are reset, and the
                        // other fields keep what they showed before.
                        this.txtLogPath.Text = string.Empty;
                        // 50 lies within the picker's 25..250 range. A value outside it would
                        // throw, and the catch below would swallow it.
                        this.updBatchSize.Value = 50;
                        this.chkDebug.Checked = false;
                    }
                }
                this.HasChanged = false;
            }
            catch { }
        }

        public void ShowLicense()
        {
            radPageView1.SelectedPage = radPageViewPage3;
        }
        /// <summary>
        /// Writes the controls into LinkedConfig, creating it when null, then requires a valid
        /// connection. Returns the same instance as LinkedConfig, or null when the connection is
        /// not valid; in that case the fields copied before the check stay in LinkedConfig and
        /// HasChanged is not cleared.
        /// </summary>
        public SelriLor.Helper.Configuration Save()
        {

            SelriLor.Helper.Configuration TmpConfig = LinkedConfig; // Variable shortener

            if (TmpConfig == null)
            {
                TmpConfig = new SelriLor.Helper.Configuration();
                LinkedConfig = TmpConfig;
            }

            //Setup
            LinkedConfig.UniqueServiceName = txtServiceName.Text;
            LinkedConfig.LogFilePath = txtLogPath.Text;

            //Advanced
            LinkedConfig.BatchSize = (int)updBatchSize.Value;
            LinkedConfig.Debug = chkDebug.Checked;
            LinkedConfig.StopOnError = chkTerminateOnError.Checked;
            LinkedConfig.DeleteExistingInfo = chkClearInitialData.Checked;
            LinkedConfig.PickupOnExistingData = chkReuseTransformedData.Checked;
            LinkedConfig.ConfigToAdd = this.ConfigToAdd;
            LinkedConfig.ConfigToRemove = this.ConfigToRemove;
            LinkedConfig.BatchSize = (int)updBatchSize.Value;
            // Both times are saved whatever the time-limit checkbox shows; on load the checkbox is
            // rebuilt from whether the times differ.
            LinkedConfig.StartTime = dtpkTimeSelect.Value;
            LinkedConfig.EndTime = dtpkEndTime.Value;

            if (this.ctlCRM5Connection.ValidateConnection())
            {
                // Repeats until the connection has parameters that do not use integrated security.
                // Each pass shows the warning, opens the login dialog, keeps any parameters it
                // returns and writes them to their profile. A null result from the dialog leaves
                // the old parameters in place, so the loop asks again.
                while (this.ctlCRM5Connection.CurrentInitParameters == null || this.ctlCRM5Connection.CurrentInitParameters.WebServiceIntegratedSecurity)
                {
                    List<object> radList = new List<object>();
                    string warn = @"Your connection is currently setup to use '[Windows Logon]'." + Environment.NewLine + Environment.NewLine;
                    warn += @"This setup does not work properly when the service is run under Local System" + Environment.NewLine;

                    warn += @"Please provide a valid User Name and Password for updating." + Environment.NewLine + Environment.NewLine;

                    radList.Add(warn);
                    radList.Add(new string[] { "Cancel", "Import specific user account" });
                    RichMessageBox.ShowDialog(radList, "Authentication required", null, null, false, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    InitParameters tmp = LoginFormCRM5.ShowConnectionDialog(false, ctlCRM5Connection.CurrentInitParameters, true);
                    if (tmp != null)
                    {
                        this.ctlCRM5Connection.CurrentInitParameters = tmp;
                    }

                    if (this.ctlCRM5Connection.CurrentInitParameters != null)
                        this.ctlCRM5Connection.CurrentInitParameters.UpdateToProfileLM(DPRegistryController.Instance.RegistryRoot, this.ctlCRM5Connection.CurrentInitParameters.ProfileName);
                }

                LinkedConfig.InitParameters = this.ctlCRM5Connection.CurrentInitParameters;
                // With no active profile, the parameters are stored as a new profile named
                // "Serviceconnect_" plus the organisation name; otherwise the existing profile is
                // updated.
                if (String.IsNullOrEmpty(LinkedConfig.InitParameters.ActiveProfile))
                {
                    //No profile exists, save it !
                    LinkedConfig.InitParameters.SaveAsNewProfileLocalMachine(DPRegistryController.ProfilesRegistryRoot, @"Serviceconnect_" + LinkedConfig.InitParameters.OrganisationName, null);
                }
                else
                {
                    LinkedConfig.InitParameters.UpdateToProfileLM(LinkedConfig.InitParameters.ActiveProfile, LinkedConfig.InitParameters.ProfileName);
                }
            }
            else
            {
                MessageBox.Show(@"Please define a Service Connection!", "Connection Required!");
                return null;
            }
            HasChanged = false;
            return TmpConfig;

        }


        #endregion

        /// <summary>
        /// Empty, so toggling debug mode neither sets HasChanged nor raises OnConfigurationChanged.
        /// </summary>
        private void chkDebug_CheckedChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Raises OnPageSelectionChanged first, then reloads the connection page from LinkedConfig
        /// or refreshes the monitor list. Both steps need a linked configuration, because
        /// btnRefreshLogs_Click dereferences it.
        /// </summary>
        private void radPageView1_SelectedPageChanged(object sender, EventArgs e)
        {
            if (OnPageSelectionChanged != null)
            {
                OnPageSelectionChanged(this.radPageView1.SelectedPage);
            }
            if (this.radPageView1.SelectedPage == radPageViewPage1 && this.LinkedConfig != null)
            {
                this.ctlCRM5Connection.LoadConnection(LinkedConfig.InitParameters, true);
            }
            if (this.radPageView1.SelectedPage == radPageViewPage6 && this.LinkedConfig != null)
            {
                btnRefreshLogs_Click(null,null);
            }
        }

        private void btnInstallService_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns false when nobody subscribes, so the verify button then always reports a
        /// conflict.
        /// </summary>
        private bool VerifyServiceName(string name)
        {
            return (OnVerifyServiceName != null && OnVerifyServiceName(name));
        }

        /// <summary>
        /// Enables settings, connection and, unless DisableLicense is set, activation; disables the
        /// name box; selects the Service Setup page; and clears HasChanged.
        /// </summary>
        public void EnableNamedServiceControls()
        {
            grpBxServiceSettings.Enabled = true;
            radPageViewPage1.Enabled = true;
            if (DisableLicense == false)
            {
                radPageViewPage3.Enabled = true;
            }
            this.rgpbxServiceNameSetup.Enabled = false;

            this.radPageView1.SelectedPage = this.radPageViewPage2;
            HasChanged = false;
        }

        public void ClearServiceName()
        {
            txtServiceName.Text = @"New Contoso M2 Service";
        }

        /// <summary>
        /// The reverse of EnableNamedServiceControls, leaving only the name box usable; it changes
        /// neither the selected page nor HasChanged.
        /// </summary>
        public void DisableNamedServiceControls()
        {
            grpBxServiceSettings.Enabled = false;
            radPageViewPage1.Enabled = false;
            radPageViewPage3.Enabled = false;
            this.rgpbxServiceNameSetup.Enabled = true;

        }

        /// <summary>
        /// Sets the flag first, so a later EnableNamedServiceControls keeps the page disabled.
        /// </summary>
        public void DisableLicenseControls()
        {
            DisableLicense = true;
            this.radPageViewPage3.Hide();
            this.radPageViewPage3.Enabled = false;
        }
        #region Event Handling

        #region Page 1 - New or existing service
        /// <summary>
        /// Handles the verify button in the name box; only a name the host accepts unlocks the
        /// settings.
        /// </summary>
        private void btnVerifyServiceName_Click(object sender, EventArgs e)
        {
            if (VerifyServiceName(txtServiceName.Text))
            {
                EnableNamedServiceControls();
            }
            else
            {
                MessageBox.Show("Please verify the name of the service may not already exist in the registry!", "Service, Event Log or Event Source Exists!");
            }
        }

        /// <summary>
        /// Empty, and wired to the start-time picker and the "Upload until" label, so neither
        /// raises a configuration change.
        /// </summary>
        private void dtpTimeSelect_ValueChanged(object sender, EventArgs e) { }

        public bool HasChanged { get; set; }

        #endregion

        #region Page 2 - Service Setup

        private void txtUpdateLog_TextChanged(object sender, EventArgs e)
        {
            NotifyConfigurationChanged();
        }

        /// <summary>
        /// Sets HasChanged before notifying, so subscribers already see the control as dirty.
        /// </summary>
        private void NotifyConfigurationChanged()
        {
            HasChanged = true;
            OnConfigurationChanged?.Invoke(this);
        }

        private void txtLogPath_TextChanged(object sender, EventArgs e)
        {
            NotifyConfigurationChanged();
        }

        private void radPageViewPage1_Click(object sender, EventArgs e)
        {
            NotifyConfigurationChanged();
        }
        #endregion

        #region Page 4 - Advanced

        private void updBatchSize_ValueChanged(object sender, EventArgs e)
        {
            NotifyConfigurationChanged();
        }
        #endregion
        #endregion


        #region subcribed logs


        /// <summary>
        /// Fills the monitor list with the linked service's event log entries, newest first, and
        /// needs LinkedConfig to be non-null. The cursor is restored in finally, but exceptions
        /// still reach the caller.
        /// </summary>
        private void btnRefreshLogs_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                lvwEvents.Items.Clear();
                // Leaves 125 pixels for the time column.
                lvwEvents.Columns[0].Width = lvwEvents.Width - 125;
                if (LinkedConfig.ExternalEventLogger != null)
                {

                    EventLogEntry[] EvtArray = LinkedConfig.ExternalEventLogger.Events;
                    //Sort order - last on top
                    SortedDictionary<DateTime, EventLogEntry> Sort = new SortedDictionary<DateTime, EventLogEntry>();
                    foreach (EventLogEntry Evt in EvtArray)
                    {
                        // Only entries whose source equals the unique service name are listed.
                        if (Evt.Source == LinkedConfig.UniqueServiceName)
                        {
                            DateTime Resort = Evt.TimeWritten;
                            // SortedDictionary keys must be unique, so entries written at the same
                            // time are shifted one tick at a time: three entries at time T get T,
                            // T+1 and T+2 ticks, and all three are kept.
                            while (Sort.ContainsKey(Resort))
                            {
                                Resort = Resort.AddTicks(1);
                            }
                            Sort.Add(Resort, Evt);
                        }
                    }
                    // The keys are enumerated in ascending order and each entry is inserted at
                    // index 0, which reverses the order and puts the latest entry on top.
                    foreach (KeyValuePair<DateTime, EventLogEntry> Key in Sort)
                    {
                        EventLogEntry Value = Key.Value;

                        // The image key is the entry type name in lower case, and the entry itself
                        // goes into Tag for the double-click view.
                        lvwEvents.Items.Insert(0, new ListViewItem(new string[] { Value.Message, Value.TimeWritten.ToString() }, Value.EntryType.ToString().ToLower()));
                        lvwEvents.Items[0].Tag = Value;
                    }
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void lvwEvents_DoubleClick(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one item is selected, and its Tag holds the
            // EventLogEntry.
            if (lvwEvents.SelectedItems.Count > 0)
            {
                MessageBox.Show(((EventLogEntry)lvwEvents.SelectedItems[0].Tag).Message, ((EventLogEntry)lvwEvents.SelectedItems[0].Tag).EntryType.ToString() + @" @ " + ((EventLogEntry)lvwEvents.SelectedItems[0].Tag).TimeWritten.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Shows the start and end time panel only while the time limit is enabled.
        /// </summary>
        private void cbxStartTime_CheckedChanged(object sender, EventArgs e)
        {
            this.pnlTimeslot.Visible = this.chkTimeLimit.Checked;
            NotifyConfigurationChanged();
        }

    }
}
