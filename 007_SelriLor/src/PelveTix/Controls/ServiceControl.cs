/*
 * Hosts an embedded setup panel and a Windows service controller so a user can save a linked
 * configuration and install, uninstall, start and stop one service. OnTick is the central refresh.
 * It runs when a configuration is assigned, after saves, start and stop, and on each 15-second
 * watchdog tick. It recomputes which buttons are enabled, decides whether the setup controls are
 * editable, and keeps a semicolon-separated SERVICE_NAME registry value in step with the service
 * status. Start and stop block for up to 30 seconds and then run the watchdog check, which raises
 * OnStateChanged only when the status differs from the last one seen.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Collections.Generic;
using System.Diagnostics;
using SelriLor.Helper;
using SelriLor;
using ALVORIA.CrmDataProvider.DPController;
using System.IO;
using System.Reflection;

namespace PelveTix.Controls
{
    public class ServiceControl : UserControl
    {
        public delegate void ProfileSaved(Configuration config);
        /// <summary>
        /// Raised from OnWatchCheck with the status just read from the service controller.
        /// </summary>
        public delegate void ServiceStateChangedEvent(ServiceControl control, ServiceControllerStatus newState);
        public delegate void ProfileDeleted(ServiceInstance si);
        /// <summary>
        /// The source is always the embedded setup panel, and the message is one of a few fixed
        /// texts.
        /// </summary>
        public delegate void MessageEvent(ucServiceSetup source, string message);

        /// <summary>
        /// Raised after a successful save with LinkedConfiguration, which is still null if neither
        /// this control nor the setup panel had a configuration.
        /// </summary>
        public event ProfileSaved OnProfileSave;
        public event ServiceStateChangedEvent OnStateChanged;
        public event ProfileDeleted OnProfileDeleted;
        /// <summary>
        /// Raised before OnTick refreshes the buttons, so handlers see the pre-refresh button
        /// state.
        /// </summary>
        public event MessageEvent OnConfigurationChanged;
        public event MessageEvent OnConfigurationSaved;
        /// <summary>
        /// Raised both when the panel reports missing fields and when saving throws, with the same
        /// missing-fields text in both cases.
        /// </summary>
        public event MessageEvent OnConfigurationFailedSave;
        /// <summary>
        /// Raised by the Close button, by Close(), and at the end of every successful save.
        /// </summary>
        public event EventHandler OnClose;
        /// <summary>
        /// The host answers the setup panel's unique-name check; with no handler attached the check
        /// answers false.
        /// </summary>
        public event ucServiceSetup.UniqueNameVerificationRequest OnVerifyServiceName;

        /// <summary>
        /// Separate from the private mAutoStart field, which is the one TryToStart consults.
        /// </summary>
        public bool AutoStart { get; set; }

        /// <summary>
        /// Null whenever no configuration is linked.
        /// </summary>
        public String RegistryRoot 
        {
            get 
            {
                if (LinkedConfiguration != null)
                {
                    return LinkedConfiguration.RegistryRoot;
                }

                return null;
            }
        }

        /// <summary>
        /// Null until the first successful watchdog check, so that first check always raises
        /// OnStateChanged.
        /// </summary>
        private ServiceControllerStatus? mLastState = null;
        /// <summary>
        /// Replaced by a new controller on every GetService call while ServiceName is non-empty.
        /// </summary>
        private ServiceController mController = null;
        private Configuration mLinkedConfig = null;
        private Telerik.WinControls.UI.RadPageViewPage mParentPage = null;
        private ServiceInstance mParentInstance = null;
        /// <summary>
        /// Set false by the constructor and by OnTick when the panel has unsaved changes. While
        /// true, TryToStart saves the configuration before trying to start.
        /// </summary>
        private bool mAutoStart = true;
        /// <summary>
        /// True only between EnableNewServiceProfile and the next OnTick that finds a linked
        /// configuration; ShowLicense does nothing while it is set.
        /// </summary>
        private bool mNewServiceProfile = false;
        /// <summary>
        /// Backing value for ConfigServiceEndpoint, compared case-insensitively with
        /// SelriVik.ActiveService.
        /// </summary>
        private String mServiceConfigName = null;
        /// <summary>
        /// Set by OnStopClick after a completed stop, so that the OnTick right after it removes the
        /// service from the registry list. Cleared at the end of every OnTick.
        /// </summary>
        private bool mJustStarted = false;

        public ServiceControl()
        {
            InitializeComponent();

            // Starts with the "Service not configured" panel shown and the button strip collapsed
            // to 1 pixel; OnTick swaps these once a configuration with InitParameters is linked.
            StartMessagePNL.Height = 1;
            mAutoStartPanel.Height = 45;

            // In design mode the constructor stops here, before any event wiring.
            if (this.DesignMode)
            {
                return;
            }

            // Goes through the setter, so the panel loads a null configuration and OnTick runs;
            // with no configuration OnTick only hides the start and stop buttons.
            AutoStart = false;
            LinkedConfiguration = null;
            mNewServiceProfile = false;
            mLastState = null;

            mSetupPanel.OnVerifyServiceName += new ucServiceSetup.UniqueNameVerificationRequest(OnVerifyServiceNameDelegate);
            mSetupPanel.OnConfigurationChanged += new ucServiceSetup.ServiceEvent(OnSetupPanelConfigurationChanged);
            mSetupPanel.OnPageSelectionChanged += new ucServiceSetup.PageSelectionChanged(OnSetupPanelPageSelectionChanged);
            // Back-reference so the panel can reach this control.
            mSetupPanel.ServiceControlParent = this;

            mStartButton.Visible = false;
            mStopButton.Visible = false;
            mInstallServiceButton.Visible = false;
            mUnInstallServiceButton.Visible = false;

            mAutoStart = false;
        }
        
        /// <summary>
        /// Read from SelriVik._SERVICE_NAME, not from the linked configuration.
        /// </summary>
        public String ServiceName 
        {
            get { return SelriLor.SelriVik._SERVICE_NAME; }
        }

        /// <summary>
        /// Builds a fresh ServiceController on each call, so each Status read reflects the current
        /// state. If the name is empty it returns the previous controller, which is null before any
        /// successful call.
        /// </summary>
        private ServiceController  GetService()
        {
            if (!String.IsNullOrEmpty(ServiceName))
            {
                 mController = new ServiceController(ServiceName);
            }

            return mController;
        }

        /// <summary>
        /// The setter loads the value into the setup panel and then refreshes through OnTick;
        /// assigning null is how EnableNewServiceProfile clears the profile.
        /// </summary>
        public Configuration LinkedConfiguration
        {
            set
            {
                mLinkedConfig = value;

                if (mSetupPanel != null) 
                {
                    mSetupPanel.LoadConfig(mLinkedConfig);
                }

                OnTick();
            }
            get
            {
                return mLinkedConfig;
            }
        }

        public void ShowLicense()
        {
            if (!mNewServiceProfile)
            {
                mSetupPanel.ShowLicense();
            }
        }

        public void DisableStart()
        {
            mStartButton.Enabled = false;
        }

        public void EnableStart()
        {
            mStartButton.Enabled = true;
        }

        /// <summary>
        /// Reads the current service status and brings the button states, setup-control editability
        /// and registry list in line with it. Start and stop visibility is only ever cleared here;
        /// TryStartService, TryToStart and TryStopService decide by Enabled.
        /// </summary>
        private void OnTick()
        {
            if (this.DesignMode == true)
                return;

            try
            {
                this.Cursor = Cursors.WaitCursor;

                mStartButton.Visible = false;
                mStopButton.Visible = false;

                // Without a linked configuration the whole block is skipped, and the button
                // enabled states stay as they were.
                if (mLinkedConfig != null)
                {
                    mNewServiceProfile = false;
                    mNewButton.Enabled = true;

                    EnableButtons();

                    // Swaps the panels: the button strip becomes 45 pixels high and the message
                    // panel collapses.
                    if (mLinkedConfig.InitParameters != null)
                    {
                        StartMessagePNL.Height = 45;
                        mAutoStartPanel.Height = 1;

                        // Pending edits stop TryToStart from auto-saving through OnSetupTestClick.
                        if (mSetupPanel.HasChanged == true)
                        {
                            mStartButton.Visible = false;

                            mStopButton.Visible = false;

                            mAutoStart = false;
                        }
                        
                        if (GetService() != null)
                        {
                            try
                            {
                                Microsoft.Win32.RegistryKey lAutoStartKey = null;

                                String lActiveUpdateService = string.Empty;

                                try
                                {
                                    // Opened writable. Any failure leaves the key null and the
                                    // list empty, so the registry writes further down are skipped.
                                    lAutoStartKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(DPRegistryController.ApplicationRegistryRoot, true);

                                    if (lAutoStartKey != null) 
                                    {
                                        lActiveUpdateService = lAutoStartKey.GetValue("SERVICE_NAME", string.Empty).ToString();
                                    }
                                }
                                catch
                                {
                                }

                                // Setup controls stay editable only when this control's endpoint
                                // is set and is not the active service; otherwise they are
                                // disabled with true.
                                if (ConfigServiceEndpoint != null && SelriVik.ActiveService.ToLower() != ConfigServiceEndpoint.ToLower())
                                {
                                    mSetupPanel.EnableControls();
                                }
                                else
                                {
                                    mSetupPanel.DisableControls(true);
                                }
                                
                                // Each GetService call queries a new controller. If the service is
                                // not installed, Status throws and the catch below runs.
                                if (GetService().Status.Equals(ServiceControllerStatus.Stopped) ||
                                    GetService().Status.Equals(ServiceControllerStatus.StopPending))
                                {
                                    mStartButton.Enabled = true;

                                    mStopButton.Visible = false;
                                    mStopButton.Enabled = false;

                                    mUnInstallServiceButton.Enabled = true;
                                    mSetupPanel.EnableControls();


                                    // After a stop, removes this service from the list. Example:
                                    // "a;svc;b" minus "svc" gives "a;;b", and collapsing ";;"
                                    // leaves "a;b".
                                    if (mJustStarted == true && lActiveUpdateService.IndexOf(GetService().ServiceName.ToLower()) > -1)
                                    {
                                        lActiveUpdateService = lActiveUpdateService.Replace(GetService().ServiceName.ToLower(), String.Empty);
                                        lActiveUpdateService = lActiveUpdateService.Replace(";;", ";");
                                        if (lAutoStartKey != null) lAutoStartKey.SetValue("SERVICE_NAME", lActiveUpdateService);
                                    }
                                }
                                else if (GetService().Status.Equals(ServiceControllerStatus.StartPending) ||
                                    GetService().Status.Equals(ServiceControllerStatus.Running))
                                {
                                    mStartButton.Visible = false;
                                    mStartButton.Enabled = false;

                                    mStopButton.Enabled = true;
                                    mUnInstallServiceButton.Enabled = true;
                                    
                                    // When this control's endpoint is the active service, the
                                    // controls are disabled with false while the service runs.
                                    if (ConfigServiceEndpoint != null && SelriVik.ActiveService.ToLower() == ConfigServiceEndpoint.ToLower())
                                    {
                                        mSetupPanel.DisableControls(false);
                                    }

                                    // Adds the service to the list only with a valid license and
                                    // only if the name is absent. Example: empty list gives
                                    // ";svc"; list "a;b" gives "a;b;svc".
                                    if (mLinkedConfig.GetLicense().LicenseState == ALVORIA.CrmDataProvider.Licensing.LicenseResult.eLicenseStates.valid && lActiveUpdateService.IndexOf(GetService().ServiceName.ToLower()) == -1)
                                    {
                                        lActiveUpdateService = lActiveUpdateService + ";" + GetService().ServiceName.ToLower();
                                        lActiveUpdateService = lActiveUpdateService.Replace(";;", ";");
                                        if (lAutoStartKey != null) lAutoStartKey.SetValue("SERVICE_NAME", lActiveUpdateService);
                                    }
                                }
                            }
                            catch
                            {
                                // Any failure, such as the service not being installed, makes
                                // install, start and editing available so the user can act.
                                mSetupPanel.EnableControls();
                                mInstallServiceButton.Enabled = true;
                                mStartButton.Enabled = true;
                            }
                        }
                    }
                }

                // The flag only affects the OnTick that directly follows a stop.
                if (mJustStarted == true)
                {
                    mJustStarted = false;
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        public Telerik.WinControls.UI.RadPageViewPage ParentPage
        {
            get
            {
                return mParentPage;
            }
            set
            {
                mParentPage = value;
            }
        }
        
        public ServiceInstance ParentInstance
        {
            get
            {
                return mParentInstance;
            }
            set
            {
                mParentInstance = value;
            }
        }

        public void EnableButtons()
        {
        }

        /// <summary>
        /// The Test Config button appears only while the selected panel page has exactly this
        /// caption text.
        /// </summary>
        private void OnSetupPanelPageSelectionChanged(Telerik.WinControls.UI.RadPageViewPage page)
        {
            btnDeleteiUS.Visible = (page.Text == "Paramètres d\'authentification iUpdateService");
        }

        /// <summary>
        /// Forwards the panel's change notice to the host, then refreshes the buttons.
        /// </summary>
        private void OnSetupPanelConfigurationChanged(ucServiceSetup source)
        {
            if (OnConfigurationChanged != null)
            {
                OnConfigurationChanged(source, "Configuration Changed");
            }

            OnTick();
        }

        private bool OnVerifyServiceNameDelegate(String serviceName)
        {
            if (OnVerifyServiceName != null)
            {
                return OnVerifyServiceName(serviceName);
            }

            return false;
        }

        public bool HasChanged { get { return mSetupPanel.HasChanged; } }
        /// <summary>
        /// These properties pass straight through to the setup panel, which owns the values.
        /// </summary>
        public Dictionary<String, List<String>> ConfigToAdd
        {
            get { return mSetupPanel.ConfigToAdd; }
            set { mSetupPanel.ConfigToAdd = value; }
        }
        public Dictionary<String, List<String>> ConfigToRemove
        {
            get { return mSetupPanel.ConfigToRemove; }
            set { mSetupPanel.ConfigToRemove = value; }
        }
        public bool DeleteExistingInfo
        {
            get { return mSetupPanel.DeleteExistingInfo; }
            set { mSetupPanel.DeleteExistingInfo = value; }
        }
        /// <summary>
        /// Set by the host; OnTick, OnStartClick and OnDeleteActiveUpdateService compare it with
        /// the active service or with the server-and-organisation name.
        /// </summary>
        public String ConfigServiceEndpoint
        {
            get 
            {
               return mServiceConfigName;
            }
            set 
            {
                mServiceConfigName = value;
            }
        }

        /// <summary>
        /// Null when the status cannot be read, for example when the service is not installed,
        /// because ServiceController.Status then throws and the catch swallows it.
        /// </summary>
        public ServiceControllerStatus? ServiceAvailable
        {
            get 
            {
                if (GetService() != null)
                {
                    try
                    {
                        return GetService().Status;
                    }
                    catch
                    {
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// True for Running or StartPending. Each read of ServiceAvailable queries the service
        /// again, so the two comparisons may see different states.
        /// </summary>
        public Boolean ServiceIsActive
        {
            get 
            {
                if (ServiceAvailable != null)
                {
                    return (ServiceAvailable.Value == ServiceControllerStatus.Running || ServiceAvailable.Value == ServiceControllerStatus.StartPending);
                }

                return false;
            }
        }

        /// <summary>
        /// A service counts as registered when its status can be read at all.
        /// </summary>
        public Boolean ServiceIsRegistered
        {
            get 
            {
                return (ServiceAvailable != null);
            }
        }

        /// <summary>
        /// Clearing the configuration first runs OnTick with null, and only then is the new-profile
        /// flag set. The watchdog stays off until OnWatchCheck next runs through a start or stop
        /// and restarts the timer in its finally block.
        /// </summary>
        public void EnableNewServiceProfile()
        {
            LinkedConfiguration = null;
            mNewButton.Enabled = true;
            mNewServiceProfile = true;
            mWatchDogTimer.Enabled = false;
            mSetupPanel.DisableNamedServiceControls();
            mSetupPanel.ClearServiceName();
            mSetupPanel.DisableLicenseControls();
        }

        /// <summary>
        /// Start is enabled only after an OnTick that found the service stopped or hit an error.
        /// </summary>
        public void TryStartService()
        {
            if (mStartButton.Enabled)
            {
                OnStartClick(mStartButton, new EventArgs());
            }
        }

        public void TryAddConfig()
        {
            if (mSetupTestButton.Enabled)
            {
                OnSetupTestClick(mSetupTestButton, new EventArgs());
            }
        }

        /// <summary>
        /// Takes the same path as the Save button, with a null sender.
        /// </summary>
        public void SaveConfig()
        {
            OnSaveClick(null, null);
        }

        private void OnSaveClick(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                
                // The panel's Save returns null when required fields are missing, and nothing is
                // then saved.
                if (mSetupPanel.Save() != null)
                {
                    if (LinkedConfiguration == null)
                    {
                        // Adopting the panel's configuration through the setter reloads the panel
                        // and runs OnTick before the save.
                        LinkedConfiguration = mSetupPanel.LinkedConfig;
                    }

                    if (LinkedConfiguration != null)
                    {
                        LinkedConfiguration.Save();
                    }

                    if (OnProfileSave != null)
                    {
                        OnProfileSave(LinkedConfiguration);
                    }

                    if (OnConfigurationSaved != null)
                    {
                        OnConfigurationSaved(mSetupPanel, "Configuration Saved");
                    }

                    OnTick();

                    // A successful save always raises OnClose, including a save prompted from
                    // OnStartClick.
                    this.Close();
                }
                else
                {
                    MessageBox.Show("Failed to save service configuration!, one or more of the required fields have not been given.", "Configuration NOT Saved");

                    if (OnConfigurationFailedSave != null)
                    {
                        OnConfigurationFailedSave(mSetupPanel, "Failed to save service configuration!, one or more of the required fields have not been given.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows the real exception text, but the event still carries the missing-fields
                // message.
                MessageBox.Show(ex.Message, "Configuration Save Failed");

                if (OnConfigurationFailedSave != null)
                {
                    OnConfigurationFailedSave(mSetupPanel, "Failed to save service configuration!, one or more of the required fields have not been given.");
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
    }

        /// <summary>
        /// Refreshes first so the Enabled flags reflect the current status. An auto-save, when
        /// mAutoStart is set, runs OnTick again before the start check.
        /// </summary>
        internal void TryToStart()
        {
            OnTick();

            if (mAutoStart)
            {
                OnSetupTestClick(null, null);
            }

            if (mStartButton.Enabled)
            {
                OnStartClick(null, null);
            }
        }

        internal void TryStopService()
        {
            OnTick();

            if (mStopButton.Enabled)
            {
                OnStopClick(null, null);
            }
        }

        /// <summary>
        /// Stops the service when it runs, then removes its registration.
        /// </summary>
        public void StopAndUninstallService()
        {
            // Stop runs first. OnStopClick swallows its own errors, so the uninstall is attempted
            // even when stopping fails.
            OnStopClick(null, null);
            OnUninstallServiceClick(null, null);
        }

        /// <summary>
        /// Requires a linked configuration; passes the registry root and "service=" plus the
        /// service name to the installer wrapper.
        /// </summary>
        private void OnInstallServiceClick(object sender, EventArgs e)
        {
            ServiceUtilWrapper.InstallService(new String[] { LinkedConfiguration.RegistryRoot, "service=" + ServiceName });
        }

        private void OnUninstallServiceClick(object sender, EventArgs e)
        {
            // Exceptions from the wrapper reach the caller; only the cursor is reset here.
            try
            {
                ServiceUtilWrapper.UninstallService(new String[] {LinkedConfiguration.RegistryRoot, "service=" + ServiceName });
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Stops the service only if it is Running; StartPending and StopPending are left alone. A
        /// 30-second WaitForStatus timeout throws, and the empty catch then skips the refresh and
        /// mJustStarted.
        /// </summary>
        private void OnStopClick(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                if (GetService() != null)
                {
                    if (GetService().Status.Equals(ServiceControllerStatus.Running))
                    {
                        TimeSpan lTimeout = TimeSpan.FromMilliseconds(30000);
                        GetService().Stop();
                        GetService().WaitForStatus(ServiceControllerStatus.Stopped, lTimeout);

                        // Runs before mJustStarted is set, so the OnTick inside it does not edit
                        // the registry list; the OnTick below does.
                        OnWatchCheck(null, null);

                        mJustStarted = true;
                    }
                }

                OnTick();
            }
            catch
            {
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void OnStartClick(object sender, EventArgs e)
        {
            // Offers to save unsaved edits first; a successful save also raises OnClose before the
            // start continues.
            if (this.HasChanged)
            {
                if (MessageBox.Show("You have made recent changes to this profile. Do you wish to save these changes?", "Save Profile", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                {
                    OnSaveClick(null, null);
                }
            }

            try
            {
                // Warns when the endpoint differs from the configured server-and-organisation
                // name. The warning applies only while SelriVik.ServiceStatus is idle. Any
                // exception in this check is swallowed and the start goes ahead.
                if (!string.IsNullOrEmpty(ConfigServiceEndpoint) && !string.IsNullOrEmpty(LinkedConfiguration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation))
                {
                    if (ConfigServiceEndpoint.ToLower() != LinkedConfiguration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation.ToLower())
                    {
                        if (SelriVik.ServiceStatus == Configuration.eServiceState.idle)
                        {
                            if (MessageBox.Show("There is an issue with the configuration." + System.Environment.NewLine +
                                "You are connected to the " + LinkedConfiguration.ManagedConnection.InitParameters.CrmDiscoveryName + " " +
                                "Server and hosting the updates for " + LinkedConfiguration.ManagedConnection.InitParameters.OrganisationName + "." + System.Environment.NewLine +
                                "Your configuration will be saved locally, but it will not be saved externally." + System.Environment.NewLine +
                                "\r\nDo you still wish to start the service?",
                                "Service Start not Recomended",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Error) == DialogResult.No)
                            {
                                return;
                            }
                        }
                    }
                }
            }
            catch { }



            try
            {
                this.Cursor = Cursors.WaitCursor;

                // Install is enabled only by OnTick's error path, which runs when the status could
                // not be read.
                if (mInstallServiceButton.Enabled)
                {
                    OnInstallServiceClick(mInstallServiceButton, null);
                }

                if (GetService() != null)
                {
                    try
                    {
                        this.Cursor = Cursors.WaitCursor;

                        // Start is attempted only from Stopped; any other status just falls
                        // through to the refresh.
                        if (GetService().Status.Equals(ServiceControllerStatus.Stopped))
                        {
                            this.Cursor = Cursors.WaitCursor;

                            TimeSpan lTimeout = TimeSpan.FromMilliseconds(30000);
                            // Start arguments are the registry root, the debug flag as text, the
                            // log file path and the service name. mController is the controller
                            // that GetService created at the start of this same statement.
                            GetService().Start(new String[] { LinkedConfiguration.RegistryRoot, LinkedConfiguration.Debug.ToString(), LinkedConfiguration.LogFilePath, mController.ServiceName });


                            // Waits up to 30 seconds. A timeout throws and is swallowed, so
                            // OnWatchCheck is then skipped, though OnTick below still runs.
                            GetService().WaitForStatus(ServiceControllerStatus.Running, lTimeout);
                            OnWatchCheck(null, null);
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.Cursor = Cursors.Default;
                    }
                }

                OnTick();
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Timer handler, also called right after start and stop. The timer is stopped while OnTick
        /// blocks the UI thread, and the finally block restarts it even after an error, which also
        /// re-enables a timer that EnableNewServiceProfile turned off.
        /// </summary>
        private void OnWatchCheck(Object sender, EventArgs e)
        {
            try
            {
                mWatchDogTimer.Stop();

                OnTick();

                if (!string.IsNullOrEmpty(ServiceName))
                {
                    //if anything has changed notify everyone
                    ServiceControllerStatus lState = GetService().Status;

                    // Example: last null, now Running raises the event; Running then Running does
                    // not; Running then Stopped does.
                    if (!mLastState.HasValue || (mLastState.HasValue && mLastState.Value != lState))
                    {
                        mLastState = lState;

                        if (OnStateChanged != null) OnStateChanged(this, mLastState.Value);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                mWatchDogTimer.Start();
            }
        }

        
        /// <summary>
        /// Launches TIResourceTest.exe from the folder of the executing assembly with
        /// ShowConfig=True; does nothing if the file is absent.
        /// </summary>
        private void OnOpenServiceInitConfiguration(object sender, EventArgs e)
        {
            String lSplitServiceConfigTestPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            lSplitServiceConfigTestPath = Path.Combine(lSplitServiceConfigTestPath, @"TIResourceTest.exe");

            if (File.Exists(lSplitServiceConfigTestPath))
            {
                Process.Start(lSplitServiceConfigTestPath, "ShowConfig=True");
            }
        }

        /// <summary>
        /// Handler of the Reset Service button. CreateSubKey opens the application key writable,
        /// creating it if needed.
        /// </summary>
        private void OnDeleteActiveUpdateService(object sender, EventArgs e)
        {
            String lActiveUpdateFilePath = Path.Combine(DPRegistryController.ApplicationInstallationPath, @"delete service.bat");
            
            Microsoft.Win32.RegistryKey lAppKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(DPRegistryController.ApplicationRegistryRoot);
            // Cleanup is allowed when the active service equals the lowercased endpoint or no
            // service is active; ActiveService itself is compared without lowercasing.
            bool lCanCleanUp = SelriVik.ActiveService == ConfigServiceEndpoint.ToLower() || String.IsNullOrEmpty(SelriVik.ActiveService);

            //refuse to take control away if we are active
            if (SelriVik.ActiveService == ConfigServiceEndpoint.ToLower() && mStopButton.Enabled)
            {
                MessageBox.Show("You service is currently running." + Environment.NewLine + "Stop it and try again.", "Current Service Running");

                return;
            }

            // Runs whenever the running-service guard above does not return, even when lCanCleanUp
            // is false.
            SelriVik.ClearServiceQueue();

            if (lCanCleanUp && File.Exists(lActiveUpdateFilePath))
            {
                File.Delete(lActiveUpdateFilePath);

                if (lAppKey != null)
                {
                    // Blanks the per-organisation value, named "TICONFIG-" plus the organisation
                    // name, only after the batch file has been deleted.
                    lAppKey.SetValue("TICONFIG-" + LinkedConfiguration.ManagedConnection.InitParameters.OrganisationName, String.Empty);
                }
            }

            //delete the switch path
            try
            {
                // Path.Combine builds a backslash registry path. DeleteSubKey throws if the key is
                // missing or has child keys, and then the status is not reset to idle.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKey(Path.Combine(DPRegistryController.ApplicationRegistryRoot, @"Switch", LinkedConfiguration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation));
                SelriVik.ServiceStatus = Configuration.eServiceState.idle;
            }
            catch
            {
            }

            mSetupPanel.ServicePending = false;
        }

        private void OnCloseClick(object sender, EventArgs e)
        {
            if (OnClose != null)
            {
                OnClose(this, new EventArgs());
            }
        }

        public void Close()
        {
            if (OnClose != null)
            {
                OnClose(this, new EventArgs());
            }
        }

        /// <summary>
        /// Handler of the Add Config button, also reached through TryAddConfig and TryToStart;
        /// requires a linked configuration.
        /// </summary>
        private void OnSetupTestClick(object sender, EventArgs e)
        {
            LinkedConfiguration.Save();

            OnTick();
        }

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
        /// The bottom strip holds the buttons docked left and right, the auto-start message panel
        /// sits above it, and the setup panel fills the rest. The watchdog is enabled here with a
        /// 15000 ms interval, so ticks begin as soon as the control exists.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.StartMessagePNL = new System.Windows.Forms.Panel();
            this.mDeleteActiveServiceButton = new System.Windows.Forms.Button();
            this.btnDeleteiUS = new System.Windows.Forms.Button();
            this.mSetupTestButton = new System.Windows.Forms.Button();
            this.mSpacerPanel = new System.Windows.Forms.Panel();
            this.mUnInstallServiceButton = new System.Windows.Forms.Button();
            this.mInstallServiceButton = new System.Windows.Forms.Button();
            this.mStartButton = new System.Windows.Forms.Button();
            this.mStopButton = new System.Windows.Forms.Button();
            this.mNewButton = new System.Windows.Forms.Button();
            this.mCloseButton = new System.Windows.Forms.Button();
            this.mWatchDogTimer = new System.Windows.Forms.Timer(this.components);
            this.mAutoStartPanel = new System.Windows.Forms.Panel();
            this.mStartMessageLabel = new System.Windows.Forms.Label();
            this.mSetupPanel = new ucServiceSetup();
            this.StartMessagePNL.SuspendLayout();
            this.mAutoStartPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // StartMessagePNL
            // 
            this.StartMessagePNL.BackColor = System.Drawing.Color.White;
            this.StartMessagePNL.Controls.Add(this.mDeleteActiveServiceButton);
            this.StartMessagePNL.Controls.Add(this.btnDeleteiUS);
            this.StartMessagePNL.Controls.Add(this.mSetupTestButton);
            this.StartMessagePNL.Controls.Add(this.mSpacerPanel);
            this.StartMessagePNL.Controls.Add(this.mUnInstallServiceButton);
            this.StartMessagePNL.Controls.Add(this.mInstallServiceButton);
            this.StartMessagePNL.Controls.Add(this.mStartButton);
            this.StartMessagePNL.Controls.Add(this.mStopButton);
            this.StartMessagePNL.Controls.Add(this.mNewButton);
            this.StartMessagePNL.Controls.Add(this.mCloseButton);
            this.StartMessagePNL.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.StartMessagePNL.Location = new System.Drawing.Point(0, 497);
            this.StartMessagePNL.Name = "StartMessagePNL";
            this.StartMessagePNL.Padding = new System.Windows.Forms.Padding(11);
            this.StartMessagePNL.Size = new System.Drawing.Size(824, 45);
            this.StartMessagePNL.TabIndex = 1;
            // 
            // mDeleteActiveServiceButton
            // 
            this.mDeleteActiveServiceButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.mDeleteActiveServiceButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.mDeleteActiveServiceButton.ForeColor = System.Drawing.Color.Black;
            this.mDeleteActiveServiceButton.Location = new System.Drawing.Point(552, 11);
            this.mDeleteActiveServiceButton.Name = "mDeleteActiveServiceButton";
            this.mDeleteActiveServiceButton.Size = new System.Drawing.Size(87, 23);
            this.mDeleteActiveServiceButton.TabIndex = 7;
            this.mDeleteActiveServiceButton.Text = "Reset Service";
            this.mDeleteActiveServiceButton.UseVisualStyleBackColor = true;
            this.mDeleteActiveServiceButton.Visible = false;
            this.mDeleteActiveServiceButton.Click += new System.EventHandler(this.OnDeleteActiveUpdateService);
            // 
            // btnDeleteiUS
            // 
            this.btnDeleteiUS.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnDeleteiUS.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.btnDeleteiUS.ForeColor = System.Drawing.Color.Black;
            this.btnDeleteiUS.Location = new System.Drawing.Point(467, 11);
            this.btnDeleteiUS.Name = "btnDeleteiUS";
            this.btnDeleteiUS.Size = new System.Drawing.Size(87, 23);
            this.btnDeleteiUS.TabIndex = 6;
            this.btnDeleteiUS.Text = "Test Config";
            this.btnDeleteiUS.UseVisualStyleBackColor = true;
            this.btnDeleteiUS.Visible = false;
            this.btnDeleteiUS.Click += new System.EventHandler(this.OnOpenServiceInitConfiguration);
            // 
            // mSetupTestButton
            // 
            this.mSetupTestButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.mSetupTestButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.mSetupTestButton.ForeColor = System.Drawing.Color.Black;
            this.mSetupTestButton.Location = new System.Drawing.Point(380, 11);
            this.mSetupTestButton.Name = "mSetupTestButton";
            this.mSetupTestButton.Size = new System.Drawing.Size(87, 23);
            this.mSetupTestButton.TabIndex = 9;
            this.mSetupTestButton.Text = "Add Config";
            this.mSetupTestButton.UseVisualStyleBackColor = true;
            this.mSetupTestButton.Visible = false;
            this.mSetupTestButton.Click += new System.EventHandler(this.OnSetupTestClick);
            // 
            // mSpacerPanel
            // 
            this.mSpacerPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.mSpacerPanel.ForeColor = System.Drawing.Color.Black;
            this.mSpacerPanel.Location = new System.Drawing.Point(359, 11);
            this.mSpacerPanel.Name = "mSpacerPanel";
            this.mSpacerPanel.Size = new System.Drawing.Size(21, 23);
            this.mSpacerPanel.TabIndex = 10;
            // 
            // mUnInstallServiceButton
            // 
            this.mUnInstallServiceButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.mUnInstallServiceButton.Enabled = false;
            this.mUnInstallServiceButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.mUnInstallServiceButton.ForeColor = System.Drawing.Color.Black;
            this.mUnInstallServiceButton.Location = new System.Drawing.Point(272, 11);
            this.mUnInstallServiceButton.Name = "mUnInstallServiceButton";
            this.mUnInstallServiceButton.Size = new System.Drawing.Size(87, 23);
            this.mUnInstallServiceButton.TabIndex = 4;
            this.mUnInstallServiceButton.Text = "Uninstall";
            this.mUnInstallServiceButton.UseVisualStyleBackColor = true;
            this.mUnInstallServiceButton.Visible = false;
            this.mUnInstallServiceButton.Click += new System.EventHandler(this.OnUninstallServiceClick);
            // 
            // mInstallServiceButton
            // 
            this.mInstallServiceButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.mInstallServiceButton.Enabled = false;
            this.mInstallServiceButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.mInstallServiceButton.ForeColor = System.Drawing.Color.Black;
            this.mInstallServiceButton.Location = new System.Drawing.Point(185, 11);
            this.mInstallServiceButton.Name = "mInstallServiceButton";
            this.mInstallServiceButton.Size = new System.Drawing.Size(87, 23);
            this.mInstallServiceButton.TabIndex = 3;
            this.mInstallServiceButton.Text = "Install";
            this.mInstallServiceButton.UseVisualStyleBackColor = true;
            this.mInstallServiceButton.Visible = false;
            this.mInstallServiceButton.Click += new System.EventHandler(this.OnInstallServiceClick);
            // 
            // mStartButton
            // 
            this.mStartButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.mStartButton.Enabled = false;
            this.mStartButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.mStartButton.ForeColor = System.Drawing.Color.Black;
            this.mStartButton.Location = new System.Drawing.Point(98, 11);
            this.mStartButton.Name = "mStartButton";
            this.mStartButton.Size = new System.Drawing.Size(87, 23);
            this.mStartButton.TabIndex = 2;
            this.mStartButton.Text = "Service Start not Recomended";
            this.mStartButton.UseVisualStyleBackColor = true;
            this.mStartButton.Visible = false;
            this.mStartButton.Click += new System.EventHandler(this.OnStartClick);
            // 
            // mStopButton
            // 
            this.mStopButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.mStopButton.Enabled = false;
            this.mStopButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.mStopButton.ForeColor = System.Drawing.Color.Black;
            this.mStopButton.Location = new System.Drawing.Point(11, 11);
            this.mStopButton.Name = "mStopButton";
            this.mStopButton.Size = new System.Drawing.Size(87, 23);
            this.mStopButton.TabIndex = 1;
            this.mStopButton.Text = "Stop";
            this.mStopButton.UseVisualStyleBackColor = true;
            this.mStopButton.Click += new System.EventHandler(this.OnStopClick);
            // 
            // mNewButton
            // 
            this.mNewButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.mNewButton.Enabled = false;
            this.mNewButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.mNewButton.ForeColor = System.Drawing.Color.Black;
            this.mNewButton.Location = new System.Drawing.Point(639, 11);
            this.mNewButton.Name = "mNewButton";
            this.mNewButton.Size = new System.Drawing.Size(87, 23);
            this.mNewButton.TabIndex = 0;
            this.mNewButton.Text = "Save";
            this.mNewButton.UseVisualStyleBackColor = true;
            this.mNewButton.Click += new System.EventHandler(this.OnSaveClick);
            // 
            // mCloseButton
            // 
            this.mCloseButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.mCloseButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.mCloseButton.ForeColor = System.Drawing.Color.Black;
            this.mCloseButton.Location = new System.Drawing.Point(726, 11);
            this.mCloseButton.Name = "mCloseButton";
            this.mCloseButton.Size = new System.Drawing.Size(87, 23);
            this.mCloseButton.TabIndex = 8;
            this.mCloseButton.Text = "Close";
            this.mCloseButton.UseVisualStyleBackColor = true;
            this.mCloseButton.Click += new System.EventHandler(this.OnCloseClick);
            // 
            // mWatchDogTimer
            // 
            this.mWatchDogTimer.Enabled = true;
            this.mWatchDogTimer.Interval = 15000;
            this.mWatchDogTimer.Tick += new System.EventHandler(this.OnWatchCheck);
            // 
            // mAutoStartPanel
            // 
            this.mAutoStartPanel.BackColor = System.Drawing.Color.White;
            this.mAutoStartPanel.Controls.Add(this.mStartMessageLabel);
            this.mAutoStartPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.mAutoStartPanel.Location = new System.Drawing.Point(0, 452);
            this.mAutoStartPanel.Name = "mAutoStartPanel";
            this.mAutoStartPanel.Size = new System.Drawing.Size(824, 45);
            this.mAutoStartPanel.TabIndex = 3;
            // 
            // mStartMessageLabel
            // 
            this.mStartMessageLabel.AutoSize = true;
            this.mStartMessageLabel.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.mStartMessageLabel.Location = new System.Drawing.Point(18, 13);
            this.mStartMessageLabel.Name = "mStartMessageLabel";
            this.mStartMessageLabel.Size = new System.Drawing.Size(180, 21);
            this.mStartMessageLabel.TabIndex = 0;
            this.mStartMessageLabel.Text = "Service not configured";
            // 
            // mSetupPanel
            // 
            this.mSetupPanel.BackColor = System.Drawing.Color.White;
            this.mSetupPanel.ConfigToAdd = null;
            this.mSetupPanel.ConfigToRemove = null;
            this.mSetupPanel.CurrentServiceState = Configuration.eServiceState.idle;
            this.mSetupPanel.DeleteExistingInfo = true;
            this.mSetupPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mSetupPanel.HasChanged = true;
            this.mSetupPanel.LinkedConfig = null;
            this.mSetupPanel.Location = new System.Drawing.Point(0, 0);
            this.mSetupPanel.Name = "mSetupPanel";
            this.mSetupPanel.ServiceControlParent = null;
            this.mSetupPanel.ServicePending = false;
            this.mSetupPanel.Size = new System.Drawing.Size(824, 452);
            this.mSetupPanel.TabIndex = 2;
            // 
            // ServiceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mSetupPanel);
            this.Controls.Add(this.mAutoStartPanel);
            this.Controls.Add(this.StartMessagePNL);
            this.Name = "ServiceControl";
            this.Size = new System.Drawing.Size(824, 542);
            this.StartMessagePNL.ResumeLayout(false);
            this.mAutoStartPanel.ResumeLayout(false);
            this.mAutoStartPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The editable configuration form; most of this control's configuration properties
        /// delegate to it.
        /// </summary>
        private ucServiceSetup mSetupPanel;
        private System.Windows.Forms.Panel StartMessagePNL;
        private System.Windows.Forms.Button mNewButton;
        private System.Windows.Forms.Button mStopButton;
        private System.Windows.Forms.Button mStartButton;
        private System.Windows.Forms.Button mInstallServiceButton;
        private System.Windows.Forms.Button mUnInstallServiceButton;
        /// <summary>
        /// Its Tick runs OnWatchCheck every 15 seconds.
        /// </summary>
        private System.Windows.Forms.Timer mWatchDogTimer;
        private System.Windows.Forms.Button btnDeleteiUS;
        private System.Windows.Forms.Button mDeleteActiveServiceButton;
        private System.Windows.Forms.Button mCloseButton;
        private System.Windows.Forms.Button mSetupTestButton;
        private System.Windows.Forms.Panel mSpacerPanel;
        private System.Windows.Forms.Panel mAutoStartPanel;
        private System.Windows.Forms.Label mStartMessageLabel;
    }
}
