/*
 * Shows every organization reachable through the current connection together with its install
 * state, and routes install, uninstall, reinstall, configuration and command-line actions to the
 * injected IInstallStatusHandler through the form's events. Loading starts one second after
 * construction: LoadTimer_Tick hands Initialize to a pool thread, and Initialize fills the list
 * through the Invoke-based wrappers. Install, uninstall and command-line work runs on separate STA
 * threads, while reinstall and configuration run on the UI thread. ShowWaitState and HideWaitState
 * switch between the progress view and the list, and ControlBox doubles as the busy flag that
 * FormClosing checks. TempConn, organisationDictionary and the two remembered list items are
 * shared by all of these paths.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.Interfaces;
using ALVORIA.CrmDataProvider.Helper;
using System.Reflection;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
using ALVORIA.CrmDataProvider.UserControls;
using System.Drawing;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.DPController;
using System.Data;
using ALVORIA.CrmDataProvider.PerfectCoding;
using Microsoft.Xrm.Sdk.Discovery;
using System.Threading;
using Microsoft.Win32;
using Application = System.Windows.Forms.Application;

namespace ALVORIA.CrmDataProvider.Forms
{
    public partial class InstallStatus : Form
    {
        #region Events
        /// <summary>
        /// Raised once in the constructor. Whatever image the handler returns replaces the
        /// background image that the designer loaded for panImageStrip.
        /// </summary>
        public delegate System.Drawing.Image RequestProductLogo();
        public event RequestProductLogo OnRequestProductLogo;

        /// <summary>
        /// Raised by btnConfig_Click. Despite the parameter name, it receives the selected
        /// organization's UniqueName, not its friendly name.
        /// </summary>
        public delegate void LaunchConfigurationEvent(string inOrganisationName);
        public event LaunchConfigurationEvent OnLaunchConfigurationEvent;

        /// <summary>
        /// Raised from the split-button menu. The clicked MenuItem is passed as option, so the
        /// handler can tell which of the entries from OnRequestAdditionalConfigurations was chosen.
        /// </summary>
        public delegate void LaunchMultipleConfigurationEvent(MenuItem option, string inOrganisationName);
        public event LaunchMultipleConfigurationEvent OnLaunchMultipleConfigurationEvent;

        /// <summary>
        /// The same delegate type serves both install (startInstall) and reinstall (ReInstall).
        /// Each receives the UniqueName of the organization whose Tag holds the OrganizationDetail.
        /// </summary>
        public delegate void LaunchInstallationEvent(string inOrganizationName);
        public event LaunchInstallationEvent OnLaunchInstallationEvent;
        public event LaunchInstallationEvent OnLaunchReInstallationEvent;

        /// <summary>
        /// Returns the file path of the assembly that OnLoadCLI loads with Assembly.LoadFile.
        /// </summary>
        public delegate string RetrieveLicenseManagerInfoEvent();
        public event RetrieveLicenseManagerInfoEvent OnRetrieveLicenseManagerLaunchPathEvent;

        /// <summary>
        /// Takes no organization. UnInstall narrows the uninstall to the selected organization
        /// through the OnPrepareUninstallInfoContainer callback instead.
        /// </summary>
        public delegate void LaunchUnInstallationEvent();
        public event LaunchUnInstallationEvent OnLaunchUnInstallationEvent;

        /// <summary>
        /// The result decides the split button's content. If the first item is an ALVORIAMenuItem,
        /// a multi-level ucExtendedConfigLaunch is built; otherwise a plain ContextMenu is used. A
        /// null or empty list leaves the split button without content.
        /// </summary>
        public delegate List<MenuItem> RequestAdditionalConfigurationsEvent();
        public event RequestAdditionalConfigurationsEvent OnRequestAdditionalConfigurations;

        /// <summary>
        /// Both option events are queried again on every Initialize, so the handler can change the
        /// limiting behaviour between reloads.
        /// </summary>
        public delegate bool OptionEvent();
        public event OptionEvent OnLimitOrganisationList;
        public event OptionEvent OnAllowQuickOrganisationList;
        #endregion

        #region Private Member
        /// <summary>
        /// Assigned in the constructor before RegisterForEvents, which builds delegates on this
        /// instance.
        /// </summary>
        private IInstallStatusHandler handler = default(IInstallStatusHandler);
        /// <summary>
        /// Set in the constructor after RegisterForEvents but before the load timer starts.
        /// TemporaryConnection, the status texts and SetRegistryLocation all read it, so it must be
        /// set before the first Initialize.
        /// </summary>
        private eProduct displayedProduct = eProduct.Undefined;
        private bool hideConfigButton = false;
        private bool hideIFDButton = false;
        /// <summary>
        /// Backing field for TemporaryConnection, created lazily on first read. It can also be
        /// replaced through the property's setter.
        /// </summary>
        private ManagedConnection TempConn = null;
        /// <summary>
        /// Maps a lower-cased solution name to its column order. The value is the dictionary's
        /// count at insertion time, so the first name gets 0, the second 1, and so on. It lives as
        /// long as the form, so columns added by one load are kept by the next.
        /// </summary>
        private Dictionary<string, int> organisationDictionary = new Dictionary<string, int>();
        /// <summary>
        /// Passed to ManagedConnection.GetManagedConnection when the temporary connection is first
        /// created.
        /// </summary>
        private bool debuggingActived = true;
        /// <summary>
        /// Created from the form on the UI thread in the constructor, and kept only for
        /// MeasureString calls that size the combobox and the solution columns.
        /// </summary>
        System.Drawing.Graphics temporaryGraphics;
        /// <summary>
        /// Created at most once per form, when the additional configurations are ALVORIAMenuItem
        /// instances. It becomes the split button's drop-down control.
        /// </summary>
        ucExtendedConfigLaunch  _multiInstallLevelUserControl;

        // load org
        bool limitToOrg;
        /// <summary>
        /// With LimitToOrg set, the quick-select combobox is filled with every organization, and
        /// ApplyOrganizationLimit shows or hides the panel from this flag.
        /// </summary>
        bool showQuickOrgList;
        /// <summary>
        /// Set after the first limited load has filled the combobox. No other line resets it, so
        /// the combobox is built only once per form.
        /// </summary>
        bool orgListInitialized = false;
        /// <summary>
        /// Captured on the constructing thread after InitializeComponent. Initialize later sends
        /// ApplyOrganizationLimit back to it from whichever thread runs the load.
        /// </summary>
        SynchronizationContext syncContext;
        /// <summary>
        /// The single selected row, updated in LviOrganizations_SelectedIndexChanged.
        /// IsCurrentInstall compares new selections against it.
        /// </summary>
        ListViewItem _previouslySelectedLvi;
        /// <summary>
        /// Non-null only inside btnCLI_Click's loop. There it makes RetrieveSelectedLvi return the
        /// row being reinstalled even though several rows are selected, and it stops HideWaitState
        /// from clearing the selection between reinstalls.
        /// </summary>
        ListViewItem _originallySelectedLvi;
        #endregion

        #region Initialize
        /// <summary>
        /// Builds the form in this order: controls, title, button flags, handler events, logo,
        /// split-button content, then the one-second load timer. Any exception is logged and
        /// swallowed unless Debugger.ThrowOnException is set, so a failure can leave a partly set
        /// up form without a running timer.
        /// </summary>
        [MethodName("InstallStatus::ctor")]
        public InstallStatus(IInstallStatusHandler inHandler, eProduct inDisplayedProduct, bool hideConfigButton, bool activateDebugging, bool hideIFDButton=false)
        {
            IDebugger memberDb = null;
            if (Debugger.DebuggingIsActive)
                memberDb = Debugger.UserDebugger.StartMemberDebugging("InstallStatus::ctor", null);

            try
            {
                // Must come first, because every line below touches designer-created controls.
                InitializeComponent();
                // Only the initial state. LviOrganizations_SelectedIndexChanged sets
                // btnConfig.Visible again on each selection change without consulting
                // HasConfiguration.
                if(!inHandler.HasConfiguration)
                    btnConfig.Visible = false;

                // The Graphics object stays alive for the form's lifetime so that Initialize can
                // measure text without creating one per call.
                temporaryGraphics = this.CreateGraphics();
                // Read after InitializeComponent has created controls on this thread. Initialize
                // uses it with Send to run ApplyOrganizationLimit on this thread.
                syncContext = SynchronizationContext.Current;

                // Placeholder values. Initialize overwrites both from OnLimitOrganisationList and
                // OnAllowQuickOrganisationList before using them.
                LimitToOrg = true;
                ShowQuickOrgList = true;

                // set title
                string title = "Plugin Installer version PlugIn installer ";

                // If reading the server version fails, the empty catch keeps the base title
                // without the product and version suffix.
                try
                {
                    var version = InstallFramework.InstallManager.RetrieveServerVersionInformation(inDisplayedProduct);
                    // AutoMerge is shown under the DocumentsCorePack display name. For example,
                    // Major 3 and Minor 1 give the base title plus "for <that name> version 3.1".
                    if (inDisplayedProduct == eProduct.AutoMerge)
                    {
                        title = title + "for " + SettingsEntity.GetProductDisplayNameFromProductEnum(eProduct.DocumentsCorePack) + " version " + version.Major + "." + version.Minor;
                    }
                    else
                    {
                        title = title + "for " + SettingsEntity.GetProductDisplayNameFromProductEnum(inDisplayedProduct) + " version " + version.Major + "." + version.Minor;
                    }
                }
                catch
                {

                }

                this.Text = title;

                if (Debugger.DebuggingIsActive && memberDb != null)
                {
                    memberDb.Information("Initialize");
                }

                HideConfigButton = hideConfigButton;
                HideIFDButton = hideIFDButton;

                handler = inHandler;
                debuggingActived = activateDebugging;

                // The multi-row reinstall button only appears later, when
                // LviOrganizations_SelectedIndexChanged sees more than one row selected.
                btnCLI.Visible = false;
                // hide if C360branded app
                if (DPUIController.IsC360Branded)
                {
                    // When DPUIController.IsC360Branded is true, the IFD button stays hidden
                    // whatever HideIFDButton says.
                    btnIFDRegistration.Visible = false;
                }
                else
                {
                    btnIFDRegistration.Visible = !HideIFDButton;
                }

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("InstallStatus::ctor ::: before RegisterForEvents");

                RegisterForEvents();

                if(Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("InstallStatus::ctor ::: after RegisterForEvents");

                // Must be set before the timer starts, since the TemporaryConnection getter and
                // Initialize read it.
                displayedProduct = inDisplayedProduct;

                if(Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("InstallStatus::ctor ::: before PreloadImageStrip");

                // Raised directly. It relies on RegisterForEvents having subscribed the handler.
                panImageStrip.BackgroundImage = OnRequestProductLogo();

                List<MenuItem> customOptions = OnRequestAdditionalConfigurations();

                if (customOptions != null && customOptions.Count > 0)
                {
                    // if menuitems
                    if (customOptions[0] is ALVORIAMenuItem)
                    {
                        // create multi level list
                        if (_multiInstallLevelUserControl == null)
                        {
                            // The width of 570 is set once, when the control is created.
                            // CreateMenu then fills it from the option list.
                            _multiInstallLevelUserControl = new ucExtendedConfigLaunch();
                            _multiInstallLevelUserControl.Width = 570;
                        }

                        _multiInstallLevelUserControl.CreateMenu(customOptions);
                        
                        foreach (var io in customOptions)
                        {
                            // Only the items in the top-level list get the click handler. All of
                            // them end up in LaunchConfigurationContextMenuEvent with the clicked
                            // item as sender.
                            io.Click += LaunchConfigurationContextMenuEvent;
                        }

                        // With SplitControl set, LviOrganizations_SelectedIndexChanged shows
                        // btnCustomCMDLine instead of btnConfig for installed rows.
                        btnCustomCMDLine.SplitControl = _multiInstallLevelUserControl;

                    }
                    else
                    {
                        // The top-level items are wrapped in a ContextMenu. The loop then
                        // subscribes each of its MenuItems, mirroring the ALVORIAMenuItem branch.
                        btnCustomCMDLine.SplitMenu = new ContextMenu(customOptions.ToArray());
                        foreach (var item in btnCustomCMDLine.SplitMenu.MenuItems)
                        {
                            ((MenuItem)item).Click += LaunchConfigurationContextMenuEvent;
                        }
                    }
                }

                // A Windows Forms timer ticks only through the message loop, so loading starts
                // about one second after the form's message loop is running. LoadTimer_Tick stops
                // the timer on the first tick.
                pbrLoadProgress.Value = 0;
                loadTimer.Interval = 1000;

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("InstallStatus::ctor ::: before loadTimer.Start");
                loadTimer.Start();

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information(Debugger.DebugSeperator);

            }
            catch (Exception ex)
            {
                // Shared error pattern: log the exception and each inner exception through
                // memberDb, keep it as LastException, then rethrow only when
                // Debugger.ThrowOnException is set.
                if (Debugger.DebuggingIsActive && memberDb != null)
                {
                    memberDb.Error(ex);
                    for (Exception iex = ex.InnerException; iex != null; iex = iex.InnerException)
                        memberDb.InnerError(iex);

                    memberDb.LastException = ex;
                }

                // Without ThrowOnException the exception ends here and construction finishes
                // normally.
                if (Debugger.ThrowOnException)
                    throw ex;

                if(Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information(Debugger.DebugErrorSeperator);
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.StopMemberDebugging();
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Only stored. LviOrganizations_SelectedIndexChanged reads it to hide both configuration
        /// buttons for installed rows.
        /// </summary>
        public bool HideConfigButton
        {
            get { return hideConfigButton; }
            set { hideConfigButton = value; }
        }
        public bool HideIFDButton
        {
            get { return hideIFDButton; }
            set { hideIFDButton = value;
            // Unlike HideConfigButton, this setter applies the visibility at once. The constructor
            // overrides it again for the branded case.
            btnIFDRegistration.Visible = !hideIFDButton;
            }
        }

        /// <summary>
        /// Lazily creates the connection on first read. The first read normally happens inside
        /// Initialize on a pool thread, so the connection dialog opens on whichever thread runs the
        /// load.
        /// </summary>
        public ManagedConnection TemporaryConnection
        {
            get
            {
                if (TempConn == null)
                {
                    // Goes through ChangeDetailStatusLabel, which marshals to the UI thread when
                    // the getter runs on a worker thread.
                    ChangeDetailStatusLabel("Retrieving Connection Settings ...");

                    // DebugMessage is subscribed only while the connection is being created, so
                    // connection messages appear in the detail label during this step alone.
                    ManagedConnection.OnRaiseMessage += DebugMessage;
                    TempConn = ManagedConnection.GetManagedConnection(displayedProduct, eProductType.server, false, debuggingActived);

                    // The dialog returns the connection settings, which ResetConnection applies to
                    // the new connection.
                    Helper.InitParameters ip = TempConn.ShowConnectionDialog(false, TempConn.InitParameters, true);
                    TempConn.ResetConnection(ip);

                    ManagedConnection.OnRaiseMessage -= DebugMessage;
                }

                return TempConn;
            }
            set
            {
                TempConn = value;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Prefixes each connection message with "Connecting - ". DoEvents pumps the calling
        /// thread's message queue, so the label can repaint during long connection steps on the UI
        /// thread.
        /// </summary>
        private void DebugMessage(string message)
        {
            ChangeDetailStatusLabel("Connecting - " + message);
            Application.DoEvents();
        }

        #region Eventhandler
        /// <summary>
        /// Handle context menu Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LaunchConfigurationContextMenuEvent(object sender, EventArgs e)
        {
            ListViewItem lviOrg = null;
            try
            {
                ShowWaitState("Initializing ...", "Preparing configuration ...", ProgressBarStyle.Marquee);

                lviOrg = RetrieveSelectedLvi();

                // Debug output only. Any failure here, including a null row, is swallowed so that
                // logging cannot stop the configuration.
                try
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Description of organisation: " + ((OrganizationDetail)lviOrg.Tag).FriendlyName);
                        ManagedConnection.Instance.DebugMsg("ListItems Values:");
                        ManagedConnection.Instance.DebugMsg(lviOrg.Name);
                        ManagedConnection.Instance.DebugMsg(((OrganizationDetail)lviOrg.Tag).UniqueName);
                        ManagedConnection.Instance.DebugMsg(((OrganizationDetail)lviOrg.Tag).FriendlyName);
                    }
                }
                catch
                {
                }

                ShowWaitState("applying the configuration for organisation " + ((OrganizationDetail)lviOrg.Tag).FriendlyName, "Please wait ...", ProgressBarStyle.Marquee);
                // Runs synchronously on the UI thread, so the wait state and the disabled close
                // box last until the handler returns.
                this.OnLaunchMultipleConfigurationEvent((MenuItem)sender, ((OrganizationDetail)lviOrg.Tag).UniqueName);

            }
            finally
            {
                // Always restores the list view and close box, whether or not the handler threw.
                HideWaitState();
            }
        }

        /// <summary>
        /// Subscribes each of the ten events declared above to the handler method of the same name.
        /// It is called once from the constructor; a second call would invoke every handler twice,
        /// and for events with return values the last handler's result would win.
        /// </summary>
        private void RegisterForEvents()
        {
            this.OnRequestProductLogo += new RequestProductLogo(handler.OnRequestProductLogo);
            this.OnLaunchConfigurationEvent += new LaunchConfigurationEvent(handler.OnLaunchConfigurationEvent);
            this.OnLaunchMultipleConfigurationEvent += new LaunchMultipleConfigurationEvent(handler.OnLaunchMultipleConfigurationEvent);
            this.OnLaunchInstallationEvent += new LaunchInstallationEvent(handler.OnLaunchInstallationEvent);
            this.OnLaunchUnInstallationEvent += new LaunchUnInstallationEvent(handler.OnLaunchUnInstallationEvent);
            this.OnLaunchReInstallationEvent += new LaunchInstallationEvent(handler.OnLaunchReInstallationEvent);
            this.OnRetrieveLicenseManagerLaunchPathEvent += new RetrieveLicenseManagerInfoEvent(handler.OnRetrieveLicenseManagerLaunchPathEvent);
            this.OnLimitOrganisationList += new OptionEvent(handler.OnLimitOrganisationList);
            this.OnAllowQuickOrganisationList += new OptionEvent(handler.OnAllowQuickOrganisationList);
            this.OnRequestAdditionalConfigurations += new RequestAdditionalConfigurationsEvent(handler.OnRequestAdditionalConfigurations);
        }

        #endregion

        #region Serialization methods
        /// <summary>
        /// Writes ip with BinaryFormatter to the file named by AppProperties.CrmAccessReference in
        /// inPath, replacing any existing file. Only a SerializationException gives false; a
        /// failure to open the file is thrown before the try, and other errors propagate after the
        /// stream is closed.
        /// </summary>
        public static bool SerializeInitParameters(Helper.InitParameters ip, string inPath)
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Serializing ... ");

            FileStream fs = null;
            fs = new FileStream(Path.Combine(inPath, AppProperties.CrmAccessReference), FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();

            try
            {
                formatter.Serialize(fs, ip);
            }
            catch (SerializationException e)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Failed to serialize. Reason: " + e.Message + Environment.NewLine + e.StackTrace);

                return false;
            }
            finally
            {
                fs.Close();
            }

            return true;
        }

        /// <summary>
        /// Reads the file written by SerializeInitParameters from inFromPath. A missing file makes
        /// the FileStream constructor throw before the try. A SerializationException, including a
        /// type rejected by InitParametersBinder, yields null.
        /// </summary>
        public static Helper.InitParameters DeserializeInitParameters(string inFromPath)
        {
            Helper.InitParameters initParameters;
            FileStream fs = new FileStream(Path.Combine(inFromPath, AppProperties.CrmAccessReference), FileMode.Open);

            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new InitParametersBinder();

                initParameters = (Helper.InitParameters)formatter.Deserialize(fs);

            }
            catch (SerializationException e)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Failed to deserialize. Reason: " + e.Message + Environment.NewLine + e.StackTrace);

                initParameters = null;
            }
            finally
            {
                fs.Close();
            }

            return initParameters;
        }

        /// <summary>
        /// Restricts the types that may be read from a stored connection settings file
        /// </summary>
        private sealed class InitParametersBinder : SerializationBinder
        {
            /// <summary>
            /// Compares only the simple assembly name against the accepted set: the assembly that
            /// defines InitParameters, mscorlib, System, System.Core and Microsoft.Xrm.Sdk. For
            /// example, "mscorlib, Culture=neutral" gives "mscorlib" and passes. Any other assembly
            /// throws SerializationException, which DeserializeInitParameters turns into null.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                string name = new AssemblyName(assemblyName).Name;
                if (name != typeof(Helper.InitParameters).Assembly.GetName().Name
                    && name != "mscorlib" && name != "System" && name != "System.Core" && name != "Microsoft.Xrm.Sdk")
                    throw new SerializationException("Unexpected type in connection settings: " + typeName);

                // throwOnError is true, so a type that cannot be resolved raises a load exception.
                // That is not a SerializationException, so it propagates out of
                // DeserializeInitParameters after the stream is closed.
                return Type.GetType(typeName + ", " + assemblyName, true);
            }
        }
        #endregion

        #region Lookup methods
        /// <summary>
        /// Runs on the UI thread once, about a second after construction, and moves the
        /// organization load off the UI thread.
        /// </summary>
        [MethodName("LoadTimer_Tick")]
        private void LoadTimer_Tick(object sender, EventArgs e)
        {
            IDebugger memberDb = null;
            if (Debugger.DebuggingIsActive)
                memberDb = Debugger.UserDebugger.StartMemberDebugging("LoadTimer_Tick", null);

            try
            {
                // Stopped first so that a slow start cannot make the tick run Initialize a second
                // time.
                loadTimer.Stop();

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("LoadTimer_Tick ... LoadTimer stopped");

                // Sets a small first value so the bar shows movement before Initialize resets it
                // to 5.
                pbrLoadProgress.Value = 2;

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("LoadTimer_Tick ... new Background process, call Initialize");

                ThreadStart ts = new ThreadStart(Initialize);
                // Delegate BeginInvoke runs Initialize on a thread-pool thread and returns at
                // once. That is why every control access in Initialize goes through the
                // InvokeRequired wrappers.
                ts.BeginInvoke(null, null);
                
                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information(Debugger.DebugSeperator);
            }
            catch (Exception exc)
            {
                if (Debugger.DebuggingIsActive && memberDb != null)
                {
                    memberDb.Error(exc);
                    for (Exception iex = exc.InnerException; iex != null; iex = iex.InnerException)
                        memberDb.InnerError(iex);

                    memberDb.LastException = exc;
                }

                if (Debugger.ThrowOnException)
                    throw exc;

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information(Debugger.DebugErrorSeperator);
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.StopMemberDebugging();
            }
        }

        /// <summary>
        /// With absolute set, the value is assigned as given; a value above Maximum would throw
        /// from the ProgressBar setter. Otherwise val is added and clamped: with the default
        /// Maximum of 100, a Value of 90 plus 20 becomes 100.
        /// </summary>
        private void UpdateProgress(int val, bool absolute = false)
        {
            if (pbrLoadProgress.InvokeRequired)
            {
                ProgressDelegate d = new ProgressDelegate(UpdateProgress);
                // Invoke blocks the worker until the UI thread has applied the value, so updates
                // arrive in call order.
                this.Invoke(d, new object[] { val, absolute });
            }
            else
            {
                if (absolute)
                {
                    pbrLoadProgress.Value = val;
                    return;
                }

                if (pbrLoadProgress.Maximum >= (pbrLoadProgress.Value + val))
                    pbrLoadProgress.Value = pbrLoadProgress.Value + val;
                else
                    pbrLoadProgress.Value = pbrLoadProgress.Maximum;
            }
        }
        private delegate void ProgressDelegate(int value, bool absolute);

        /// <summary>
        /// Switches to the busy view. The list panel, org panel and whole button bar are hidden,
        /// the info bar and progress bar are shown, and a wait cursor is set. ControlBox is set to
        /// false, and InstallStatus_FormClosing treats that as busy.
        /// </summary>
        private void ShowWaitState(string inStatus, string inDetail, ProgressBarStyle sytle)
        {
            // All of these controls belong to the same form thread, so any one check is enough.
            // The call is re-entered through Invoke with the same three arguments.
            if (panWait.InvokeRequired || lblStatus.InvokeRequired || panInfoBar.InvokeRequired || pbrLoadProgress.InvokeRequired || btnIUC.InvokeRequired || btnInstall.InvokeRequired || btnConfig.InvokeRequired || btnCustomCMDLine.InvokeRequired || panMainView.InvokeRequired)
            {
                UIDelegate d = new UIDelegate(ShowWaitState);
                this.Invoke(d, new object[] { inStatus, inDetail, sytle });
            }
            else
            {
                panWait.Visible = false;
                lblStatus.Text = inStatus;
                lblStatusDetail.Text = inDetail;
                panInfoBar.Visible = true;
                pbrLoadProgress.Style = sytle;
                // Hiding panMainView also hides Close and IFD Registration, which are not switched
                // off one by one.
                panMainView.Visible = false;
                panOrgPanel.Visible = false;
                btnIUC.Visible = false;
                btnInstall.Visible = false;
                btnConfig.Visible = false;
                btnCustomCMDLine.Visible = false;
                btnCheckStatus.Visible = false;
                btnCLI.Visible = false;
                // The action buttons are hidden one by one because HideWaitState does not bring
                // them back. Only LviOrganizations_SelectedIndexChanged shows them again.
                Cursor = Cursors.WaitCursor;
                ControlBox = false;
            }
        }

        /// <summary>
        /// Takes object so it fits UISetStringDelegate. The value is shown through ToString, so a
        /// null argument throws.
        /// </summary>
        private void ChangeStatusLabel(object inDetail)
        {
            if (lblStatus.InvokeRequired)
            {
                UISetStringDelegate d = new UISetStringDelegate(ChangeStatusLabel);
                this.Invoke(d, new object[] { inDetail });
            }
            else
                lblStatus.Text = inDetail.ToString();
        }

        private void ChangeDetailStatusLabel(object inDetail)
        {
            if (lblStatusDetail.InvokeRequired)
            {
                UISetStringDelegate d = new UISetStringDelegate(ChangeDetailStatusLabel);
                this.Invoke(d, new object[] { inDetail });
            }
            else
                lblStatusDetail.Text = inDetail.ToString();
        }

        /// <summary>
        /// UISetStringDelegate is reused for any one-argument wrapper, such as AddItemToLVI and
        /// ShowHideOrganisationCbx. HideWaitStateDelegate is likewise reused for every
        /// parameterless wrapper.
        /// </summary>
        private delegate void UISetStringDelegate(object value);
        private delegate void UIDelegate(string inStatus, string inDetail, ProgressBarStyle sytle);
        private delegate void HideWaitStateDelegate();

        /// <summary>
        /// Undoes ShowWaitState but leaves the action buttons hidden. Initialize, the operation
        /// threads and the synchronous handlers all call it, sometimes twice per operation, which
        /// only repeats the same assignments.
        /// </summary>
        private void HideWaitState()
        {
            if (panWait.InvokeRequired || panInfoBar.InvokeRequired || panMainView.InvokeRequired)
            {
                HideWaitStateDelegate d = new HideWaitStateDelegate(HideWaitState);
                this.Invoke(d, new object[] { });
            }
            else
            {
                panInfoBar.Visible = false;
                panWait.Visible = true;

                panMainView.Visible = true;
                // Shows the organization panel whenever LimitToOrg is set, regardless of
                // ShowQuickOrgList. ApplyOrganizationLimit uses ShowQuickOrgList instead.
                ShowHideOrganisationCbx(LimitToOrg);
                Cursor = Cursors.Default;
                ControlBox = true;

                // Outside a batch reinstall, the selection is cleared. The resulting selection
                // change runs LviOrganizations_SelectedIndexChanged with no rows, which hides
                // every action button. During btnCLI_Click the selection is kept so the loop can
                // go on.
                if (_originallySelectedLvi == null)
                {
                    lviOrganizations.SelectedIndices.Clear();
                    lviOrganizations.SelectedItems.Clear();
                }

            }
        }

        /// <summary>
        /// Marshals to the UI thread and removes every row. Column headers, including the solution
        /// columns, stay.
        /// </summary>
        private void ClearOrgList()
        {
            if (lviOrganizations.InvokeRequired)
            {
                HideWaitStateDelegate d = new HideWaitStateDelegate(ClearOrgList);
                this.Invoke(d, new object[] { });
            }
            else
            {
                lviOrganizations.Items.Clear();
            }
        }
        /// <summary>
        /// Also drops the "Select an organization ..." placeholder. Initialize adds it back first
        /// when it rebuilds the list.
        /// </summary>
        private void ClearCbxItems()
        {
            if (cbxQuickOrgList.InvokeRequired)
            {
                HideWaitStateDelegate d = new HideWaitStateDelegate(ClearCbxItems);
                this.Invoke(d, new object[] { });
            }
            else
            {
                cbxQuickOrgList.Items.Clear();
            }
        }

        /// <summary>
        /// Initialize calls this before loading, so no Install or Uninstall action is offered while
        /// rows are being replaced.
        /// </summary>
        private void HideInstallButton()
        {
            if (btnInstall.InvokeRequired)
            {
                HideWaitStateDelegate d = new HideWaitStateDelegate(HideInstallButton);
                this.Invoke(d, new object[] { });
            }
            else
            {
                btnInstall.Visible = false;
            }
        }
        delegate ListViewItem RetrieveSelectedLviDelegate();

        /// <summary>
        /// Returns the row only when exactly one row is selected. With none or several selected, it
        /// falls back to _originallySelectedLvi, which is null outside btnCLI_Click. Control.Invoke
        /// returns object, hence the cast.
        /// </summary>
        private ListViewItem RetrieveSelectedLvi()
        {
            if (lviOrganizations.InvokeRequired)
            {
                RetrieveSelectedLviDelegate d = new RetrieveSelectedLviDelegate(RetrieveSelectedLvi);
                return (ListViewItem)this.Invoke(d, new object[] { });
            }
            else
            {
                if (this.lviOrganizations.SelectedItems.Count == 1)
                {
                    return this.lviOrganizations.SelectedItems[0];
                }
                else
                {
                    return _originallySelectedLvi;
                }
            }
        }

        /// <summary>
        /// Like UISetStringDelegate but with two arguments and a result, so AddColumnHeader can
        /// pass the header back through Invoke.
        /// </summary>
        private delegate object UIGetInfoDelegate(object value, object value2);

        /// <summary>
        /// Takes object to fit UISetStringDelegate, so the argument must be a ListViewItem or the
        /// cast throws.
        /// </summary>
        private void AddItemToLVI(object lvi)
        {
            if (lviOrganizations.InvokeRequired)
            {
                UISetStringDelegate d = new UISetStringDelegate(AddItemToLVI);
                this.Invoke(d, new object[] { lvi });
            }
            else
                lviOrganizations.Items.Add((ListViewItem)lvi);
        }

        /// <summary>
        /// inWidth must be a boxed float, because it is unboxed as Single before being truncated to
        /// int. Initialize passes a measured width plus 20, so 73.6 becomes a 73-pixel column.
        /// </summary>
        private object AddColumnHeader(object inDetail, object inWidth)
        {
            if (lviOrganizations.InvokeRequired)
            {
                UIGetInfoDelegate d = new UIGetInfoDelegate(AddColumnHeader);
                return this.Invoke(d, new object[] { inDetail, inWidth });
            }
            else
                if (!lviOrganizations.Columns.ContainsKey(inDetail.ToString()))
                    return lviOrganizations.Columns.Add(inDetail.ToString(), (int)((System.Single)inWidth));
                else
                    return lviOrganizations.Columns[inDetail.ToString()];
        }

        
        /// <summary>
        /// The items Initialize builds are stored as object in its sorted dictionary, so the cast
        /// here is where a non-ComboBoxItem would fail.
        /// </summary>
        private void AddItemToCbxQuickOrgList(object  itemData)
        {
            if (cbxQuickOrgList.InvokeRequired)
            {
                UISetStringDelegate d = new UISetStringDelegate(AddItemToCbxQuickOrgList);
                this.Invoke(d, new object[] { itemData});
            }
            else
                cbxQuickOrgList.Items.Add((ComboBoxItem)itemData);
        }


        /// <summary>
        /// Takes a boxed bool so it can share UISetStringDelegate.
        /// </summary>
        private void ShowHideOrganisationCbx(object value)
        {
            if (panOrgPanel.InvokeRequired)
            {
                UISetStringDelegate d = new UISetStringDelegate(ShowHideOrganisationCbx);
                this.Invoke(d, new object[] { value});
            }
            else
            {
                panOrgPanel.Visible = (bool)value;
            }
        }
        
        /// <summary>
        /// Overwritten from the handler on each Initialize. When true, only the connection's own
        /// organization is listed and the quick-select combobox is offered.
        /// </summary>
        public bool LimitToOrg
        {
            get { return limitToOrg; }
            set { limitToOrg = value; }
        }

        /// <summary>
        /// Read while building the combobox, and by ApplyOrganizationLimit to decide whether the
        /// organization panel shows.
        /// </summary>
        public bool ShowQuickOrgList
        {
            get { return showQuickOrgList; }
            set { showQuickOrgList = value; }
        }
        #endregion


        /// <summary>
        /// Checks whether the installation path stored in the registry matches the location
        /// of the running executable and updates the registry entries if it does not
        /// </summary>
        private void SetRegistryLocation()
        {
            // Removes the first "signed2" found in the executable's directory, compared
            // case-insensitively. For example "D:\Kit\binsigned2" becomes "D:\Kit\bin". A match at
            // index 0 is left alone because the test is idx > 0.
            var currentInsParameters = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            int idx;
            string occurence = "signed2";
            idx = currentInsParameters.ToLower().IndexOf(occurence);
            if (idx > 0)
            {
                currentInsParameters = (currentInsParameters.Substring(0, idx) + currentInsParameters.Substring(idx + occurence.Length));

            }

            // The stored install path for the displayed product. It is compared with the running
            // directory below.
            var regEntryPath = DPRegistryController.ApplicationInstallationPathVolatile(displayedProduct, eProductType.server);

            string checkPath = null;

            // For AutoMerge the DocumentsCorePack path is checked too. For every other product
            // checkPath stays null, and the ?? below makes its half of the test pass.
            if (displayedProduct == eProduct.AutoMerge)
            {
                checkPath = DPRegistryController.ApplicationInstallationPathVolatile(eProduct.DocumentsCorePack, eProductType.server);
            }

            // check if installation Path is correct
            if (!regEntryPath.StartsWith(currentInsParameters, StringComparison.OrdinalIgnoreCase) || !(checkPath ?? currentInsParameters).StartsWith(currentInsParameters, StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // Writing under HKLM needs a writable key. If the key does not exist, the
                    // null-conditional call skips the write silently, while a permission failure
                    // lands in the catch below.
                    Registry.LocalMachine.OpenSubKey(DPRegistryController.ApplicationRegistryRootVolatile(displayedProduct, eProductType.server), true)
                        ?.SetValue("RegistryInstallationPathVolatile", currentInsParameters);

                    // checkPath is only set in the AutoMerge branch, so the DocumentsCorePack key
                    // is updated only for that product.
                    if (!String.IsNullOrEmpty(checkPath)) // if it is initialized we have a automerge product and need to update the other reg value as well
                    {
                        Registry.LocalMachine.OpenSubKey(DPRegistryController.ApplicationRegistryRootVolatile(eProduct.DocumentsCorePack, eProductType.server), true)
                        ?.SetValue("RegistryInstallationPathVolatile", currentInsParameters);
                    }
                }
                catch (Exception ex)
                {
                    // Reports the error and lets the load continue. When called from Initialize
                    // this box opens on the loading thread, without an owner window.
                    MessageBox.Show("It was not possible to update the installation path. Message: " + ex.Message + "\n\n Continuing the installation might fail.", "Update of registry setting");
                }
            }
        }
        #endregion

        #region - Installation -
        /// <summary>
        /// Runs the installation for the selected organization and reloads the organization list afterwards
        /// </summary>
        [MethodName("InvokeInstall")]
        private void startInstall()
        {
            // Runs on the STA thread started by btnInstallUninstall_Click. It raises the install
            // event, then reloads the list on this same thread.
            IDebugger memberDb = null;
            if (Debugger.DebuggingIsActive)
                memberDb = Debugger.UserDebugger.StartMemberDebugging("InvokeInstall", null);

            try
            {
                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("InvokeInstall ... register for event PrepareInfoContainer");

                // The callback lets InstallManager take the selected organization while it
                // prepares its container. Unsubscribing with a new delegate works because
                // delegates are equal when their target and method match.
                InstallFramework.InstallManager.Instance.OnPrepareInstallInfoContainer += new InstallFramework.InstallManager.PostProcessControlInfoInstall(OnPrepareInstallInfoContainer);

                // With no single selection and no batch row, no install is raised, but the list is
                // still reloaded below.
                ListViewItem ls= RetrieveSelectedLvi();
                if(ls!=null)
                {
                    if (Debugger.DebuggingIsActive && memberDb != null)
                        memberDb.Information("InvokeInstall ... selected item = " + ((OrganizationDetail)ls.Tag).UniqueName);

                    OnLaunchInstallationEvent(((OrganizationDetail)ls.Tag).UniqueName);
                }

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("InvokeInstall ... unregister for event PrepareInfoContainer");
                InstallFramework.InstallManager.Instance.OnPrepareInstallInfoContainer -= new InstallFramework.InstallManager.PostProcessControlInfoInstall(OnPrepareInstallInfoContainer);

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("Initialize");

                // Initialize runs synchronously here, so the reload finishes before this method
                // returns. Initialize's own finally already calls HideWaitState; the next call
                // repeats it.
                Initialize();

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("Completed");

                HideWaitState();

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information(Debugger.DebugSeperator);
            }
            catch (Exception ex)
            {
                // Restores the list first, so a failed install never leaves the form stuck in the
                // busy view with the close box off.
                HideWaitState();
                if (Debugger.DebuggingIsActive && memberDb != null)
                {
                    memberDb.Error(ex);
                    for (Exception iex = ex.InnerException; iex != null; iex = iex.InnerException)
                        memberDb.InnerError(iex);

                    memberDb.LastException = ex;
                }

                if (Debugger.ThrowOnException)
                    throw ex;

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information(Debugger.DebugErrorSeperator);
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Runs the uninstallation limited to the selected organization and reloads the organization list afterwards
        /// </summary>
        [MethodName("InvokeUnInstall")]
        private void UnInstall()
        {
            // Runs on the STA thread started by btnInstallUninstall_Click. The organization limit
            // reaches InstallManager only through OnPrepareUninstallInfoContainer, so that
            // subscription must bracket the event.
            IDebugger memberDb = null;
            if (Debugger.DebuggingIsActive)
                memberDb = Debugger.UserDebugger.StartMemberDebugging("InvokeUnInstall", null);

            try
            {

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("InvokeUnInstall ... register for event OnPrepareUninstallInfoContainer");

                InstallFramework.InstallManager.Instance.OnPrepareUninstallInfoContainer += new InstallFramework.InstallManager.PostProcessControlInfoUninstall(OnPrepareUninstallInfoContainer);
                
                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("InvokeUnInstall ... Call Onlaunch uninstallation event");

                // Raised without arguments. During the call, InstallManager asks
                // OnPrepareUninstallInfoContainer to narrow the container to the selected
                // organization.
                OnLaunchUnInstallationEvent();

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("InvokeUnInstall ... unregister for event OnPrepareUninstallInfoContainer");
                InstallFramework.InstallManager.Instance.OnPrepareUninstallInfoContainer -= new InstallFramework.InstallManager.PostProcessControlInfoUninstall(OnPrepareUninstallInfoContainer);

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("InvokeUnInstall ... refreshing org list after uninstall ...");

                // Reloads the list so the row's status reflects the uninstall.
                Initialize();

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("Completed");

                HideWaitState();

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information(Debugger.DebugSeperator);
            }
            catch (Exception ex)
            {
                HideWaitState();
                if (Debugger.DebuggingIsActive && memberDb != null)
                {
                    memberDb.Error(ex);
                    for (Exception iex = ex.InnerException; iex != null; iex = iex.InnerException)
                        memberDb.InnerError(iex);

                    memberDb.LastException = ex;
                }

                if (Debugger.ThrowOnException)
                    throw ex;

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information(Debugger.DebugErrorSeperator);
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Runs on the UI thread. The same button installs or uninstalls, depending on the text
        /// that LviOrganizations_SelectedIndexChanged gave it for the selected row.
        /// </summary>
        [MethodName("btnInstallUninstall_Click")]
        private void btnInstallUninstall_Click(object sender, EventArgs e)
        {
            IDebugger memberDb = null;
            if (Debugger.DebuggingIsActive)
                memberDb = Debugger.UserDebugger.StartMemberDebugging("btnInstallUninstall_Click", null);

            try
            {
                ShowWaitState("Initializing ...", "Checking Environment", ProgressBarStyle.Marquee);

                // The busy view is shown before the checks below. DoEvents lets it paint before
                // the advisory box or confirmation opens.
                Application.DoEvents();

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information("btnInstallUninstall_Click ... Update status ...");

                // Selection still works while panWait is hidden. Only the first selected row is
                // used, because the button is visible only with exactly one row selected.
                if (lviOrganizations.SelectedItems.Count > 0)
                {
                    ListViewItem lviOrg = lviOrganizations.SelectedItems[0];

                    if (lviOrg != null)
                    {
                        if (btnInstall.Text == "Install")
                        {
                            if (Debugger.DebuggingIsActive && memberDb != null)
                                memberDb.Information("btnInstallUninstall_Click ... start installation process ...");

                            ShowWaitState("Install " + ((OrganizationDetail)lviOrg.Tag).FriendlyName, "Select InstallType", ProgressBarStyle.Marquee);

                            try
                            {

                                // Looks for any row marked installed (ImageIndex 0, set in
                                // Initialize). The advisory below is shown only when one exists,
                                // the connection is hosted, and the product is neither
                                // AttachmentExtractor nor AutoMerge.
                                bool anyInstall = false;
                                foreach (ListViewItem lvi in lviOrganizations.Items)
                                {
                                    if (lvi.ImageIndex == 0)
                                    {
                                        anyInstall = true;
                                        break;
                                    }
                                }

                                if (anyInstall &&
                                        ManagedConnection.Instance.InitParameters.CrmConnectionType == Helper.Definitions.eCrmConnectionType.crmHosted &&
                                        ManagedConnection.Instance.Product != eProduct.AttachmentExtractor &&
                                        ManagedConnection.Instance.Product != eProduct.AutoMerge)
                                {
                                    string message;
                                    List<object> logLines = new List<object>();

                                    message = "PLEASE NOTE!!!!" + Environment.NewLine + Environment.NewLine +

                                                "To prevent the solution being installed twice we suggest you only install one of the Portal Versions." +
                                                Environment.NewLine +
                                                "Depending on your Licenses installed Plugin VersionXXXX contains all the functionality from Template VersionXXXX " +
                                                Environment.NewLine +
                                                "Once you click OK it will install the Product: " + ManagedConnection.Instance.ProductDisplayName +
                                                " if this is not the version you want to install please close the installer " +
                                                Environment.NewLine +
                                                "If you have both installed and want to continue in this case please be aware they will be treated as two different products in Icarus." +
                                                Environment.NewLine +
                                                "If you want further information please read here : https://docs.example/wiki/install-order" + Environment.NewLine + Environment.NewLine;

                                    message = message + "Please note once you Install it will overwrite your current install configuration, so you dont need to uninstall." + Environment.NewLine +
                                                "However you will need to reconfigure to continue.";

                                    string caption = "ADVISORY - About Installation of Products on the same instance ...";

                                    logLines.Add(message);
                                    // RichMessageBox also gets the registry root and the key
                                    // "InstallAdvisory" along with the text. Any failure in this
                                    // block is swallowed, and the install goes ahead.
                                    RichMessageBox.ShowDialog(logLines, caption, DPRegistryController.ApplicationRegistryRoot, "InstallAdvisory", true, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                }

                            }
                            catch
                            {
                            }

                            // okay start a new thread ...
                            if (Debugger.DebuggingIsActive && memberDb != null)
                                memberDb.Information("InvokeInstall");

                            // STA is used because Windows Forms windows opened during the install
                            // require it. The thread is a foreground thread, so the process stays
                            // alive until startInstall returns.
                            Thread installThread = new Thread(startInstall);
                            installThread.SetApartmentState(ApartmentState.STA);
                            installThread.Start();
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && memberDb != null)
                                memberDb.Information("btnInstallUninstall_Click ... start uninstallation process ...");

                            // Defaults to No (Button2). Answering No restores the list and returns
                            // before any thread is started.
                            if (MessageBox.Show(this, "Are you sure you want to Uninstall the " + displayedProduct + " Installation for '" + ((OrganizationDetail)lviOrg.Tag).FriendlyName + "' ?", "Dialog Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                            {
                                if (Debugger.DebuggingIsActive && memberDb != null)
                                    memberDb.Information("btnInstallUninstall_Click ... User aborted function");
                                HideWaitState();
                                return;
                            }

                            ShowWaitState("Retrieving Licensing Information for the Instance " + ((OrganizationDetail)lviOrg.Tag).FriendlyName, "Please wait ...", ProgressBarStyle.Marquee);

                            if (Debugger.DebuggingIsActive && memberDb != null)
                                memberDb.Information("InvokeUnInstall");


                            // Same threading as the install, with UnInstall and its container
                            // callback.
                            Thread UninstallThread = new Thread(UnInstall);
                            UninstallThread.SetApartmentState(ApartmentState.STA);
                            UninstallThread.Start();

                        }

                    }
                }

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information(Debugger.DebugSeperator);
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && memberDb != null)
                {
                    memberDb.Error(ex);
                    for (Exception iex = ex.InnerException; iex != null; iex = iex.InnerException)
                        memberDb.InnerError(iex);

                    memberDb.LastException = ex;
                }

                if (Debugger.ThrowOnException)
                    throw ex;

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information(Debugger.DebugErrorSeperator);
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Presets the selected organization on the install info container and removes the configuration path
        /// unless the configuration is to be launched on reinstall
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        private ALVORIA.CrmDataProvider.InstallFramework.InfoContainer.DefaultInstallContainer OnPrepareInstallInfoContainer(DefaultInstallContainer container)
        {
            // Called back by InstallManager while the install runs, so it is on the install
            // thread; RetrieveSelectedLvi marshals the lookup. With no row found, the container
            // comes back unchanged.
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Create install info container - Remove configuration ...");

            ListViewItem lviOrg = RetrieveSelectedLvi();

            if (lviOrg != null)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Preset Installation Organization Name ...");

                container.PresetInstallationOrganizationName = ((OrganizationDetail)lviOrg.Tag).UniqueName;

                if (!container.LaunchConfigOnReinstall)
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("NOT to retain Configuration ...");

                    // Clearing ConfigPath drops the configuration unless the container asks to
                    // launch it on reinstall.
                    container.ConfigPath = string.Empty;
                }
                else
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("Retain Configuration ...");
                }
            }

            return container;
        }
        /// <summary>
        /// Replaces the whole organization limit list with just the selected row's UniqueName. With
        /// no row found, the container's limits are left as they were.
        /// </summary>
        private ALVORIA.CrmDataProvider.InstallFramework.InfoContainer.DefaultUninstallContainer OnPrepareUninstallInfoContainer(DefaultUninstallContainer container)
        {
            ListViewItem lviOrg = RetrieveSelectedLvi();

            if (lviOrg != null)
            {
                container.LimitUninstallToOrganisations.Clear();
                container.LimitUninstallToOrganisations.Add(((OrganizationDetail)lviOrg.Tag).UniqueName);
            }

            return container;
        }

        #endregion



        /// <summary>
        /// While busy, ShowWaitState has already hidden this button, and
        /// InstallInstatus_FormClosing blocks any other close request while ControlBox is false.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }


        #region more eventhandler methods
        /// <summary>
        /// Reinstalls the product for the given organization and optionally reloads the organization list
        /// </summary>
        /// <param name="inOrganisation"></param>
        /// <param name="inReload"></param>
        private void ReInstall(ListViewItem inOrganisation, bool inReload)
        {
            // Runs synchronously on the UI thread for btnIUC_Click and for each row of
            // btnCLI_Click. The two DoEvents calls let the wait view repaint before the blocking
            // reinstall event.
            try
            {
                ShowWaitState("Initializing ...", "Preparing reinstallation for " + ((OrganizationDetail)inOrganisation.Tag).FriendlyName, ProgressBarStyle.Marquee);

                Application.DoEvents();

                if (inOrganisation != null)
                {
                    ShowWaitState("Reinstalling " + ((OrganizationDetail)inOrganisation.Tag).FriendlyName, "Please wait ...", ProgressBarStyle.Marquee);

                    Application.DoEvents();

                    // The same install-container callback as in startInstall, so the reinstall is
                    // preset to this organization and keeps or drops the configuration path in the
                    // same way.
                    InstallFramework.InstallManager.Instance.OnPrepareInstallInfoContainer += new InstallFramework.InstallManager.PostProcessControlInfoInstall(OnPrepareInstallInfoContainer);
                    OnLaunchReInstallationEvent(((OrganizationDetail)inOrganisation.Tag).UniqueName);
                    InstallFramework.InstallManager.Instance.OnPrepareInstallInfoContainer -= new InstallFramework.InstallManager.PostProcessControlInfoInstall(OnPrepareInstallInfoContainer);

                    // btnCLI_Click passes false so that a batch reloads the list only once, after
                    // its last row.
                    if (inReload)
                        Initialize();

                    Helper.SplashScreen.CloseForm();
                }
            }
            finally
            {
                // During a batch, _originallySelectedLvi is set, so this keeps the selection for
                // the remaining rows.
                HideWaitState();
            }
        }

        /// <summary>
        /// The button is shown only when exactly one installed row is selected, so the first
        /// selected item is that row.
        /// </summary>
        private void btnIUC_Click(object sender, EventArgs e)
        {
            if (lviOrganizations.SelectedItems.Count > 0)
            {
                ListViewItem lvi = lviOrganizations.SelectedItems[0];
                ReInstall(lvi, true);
            }
        }

        /// <summary>
        /// Resets the Connection to another instance if user chooses from the dropdown list
        /// </summary>
        private void SetServiceContainer(OrganizationDetail inOrganizationDetail)
        {
            // Reading TemporaryConnection may open the connection dialog if no connection exists
            // yet. Because Initialize calls this for each organization it lists, the connection is
            // left pointing at the last one processed.
            if (TemporaryConnection != null)
            {
                if (inOrganizationDetail != null)
                {
                    if(TemporaryConnection.InitParameters.Server2ServerEnabled)
                    {
                        // For server-to-server connections the discovery name becomes the
                        // organization's web application endpoint. A missing endpoint makes the
                        // lookup throw.
                        TemporaryConnection.InitParameters.CrmDiscoveryName = inOrganizationDetail.Endpoints[EndpointType.WebApplication];
                        TemporaryConnection.InitParameters.OrganisationName = inOrganizationDetail.UniqueName;

                        // With global discovery info, the organization detail is cast to
                        // OrganizationGlobalDetail, so it must be of that type on this path.
                        // Otherwise the existing connection is rebuilt from the new endpoint,
                        // passed twice.
                        if(TemporaryConnection.InitParameters.ContainsGlobalDiscoInfo)
                            TemporaryConnection.InitParameters.Server2ServerConnection = ADAL.Server2Server.GlobalDiscovery.GetAdalForOrganization(TemporaryConnection.InitParameters.Server2ServerConnectionDisco, (ADAL.Server2Server.OrganizationGlobalDetail)inOrganizationDetail);
                        else
                            TemporaryConnection.InitParameters.Server2ServerConnection = ADAL.Server2Server.GlobalDiscovery.GetAdalForOrganization(TemporaryConnection.InitParameters.Server2ServerConnection, TemporaryConnection.InitParameters.CrmDiscoveryName, TemporaryConnection.InitParameters.CrmDiscoveryName, null, null);
                    }
                    else
                    {
                        TemporaryConnection.InitParameters.OrganisationName = inOrganizationDetail.UniqueName;
                    }

                    // Applies the changed parameters. Everything later read through
                    // TemporaryConnection targets this organization.
                    TemporaryConnection.ResetConnection();
                }
            }
        }

        /// <summary>
        /// Wired to SelectedIndexChanged. The null check skips changes that leave nothing selected,
        /// and the placeholder item, whose Tag is null, reloads without switching the connection.
        /// </summary>
        private void CbxQuickOrgList_SelectedValueChanged(object sender, EventArgs e)
        {
            if (cbxQuickOrgList.SelectedItem != null)
            {
                panOrgPanel.Visible = false;
                if (((ComboBoxItem)cbxQuickOrgList.SelectedItem).Tag != null)
                { 
                    OrganizationDetail orgDetail = ((ComboBoxItem)cbxQuickOrgList.SelectedItem).Tag as OrganizationDetail;

                    SetServiceContainer(orgDetail);
                }

                // Runs the whole load synchronously on the UI thread. The wrappers then see
                // InvokeRequired as false and act directly.
                Initialize();
            }
        }

        /// <summary>
        /// Deselects items that may not be selected together with the previously selected organization
        /// </summary>
        private void LviOrganizations_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Deselections are always let through. Only a row being added to the selection is
            // checked.
            if (!e.IsSelected)
                return;

            if (!IsCurrentInstall(_previouslySelectedLvi, e.Item))
            {
                // The rejected row is taken out of the selection again, so only rows that
                // IsCurrentInstall accepts stay selected.
                e.Item.Selected = false;
            }
        }

        /// <summary>
        /// Returns true if the new item may be selected together with the previously selected item
        /// </summary>
        /// <param name="selectedItem"></param>
        /// <param name="newItem"></param>
        private bool IsCurrentInstall(ListViewItem selectedItem, ListViewItem newItem)
        {
            // With nothing selected before, any non-null row is accepted.
            if (selectedItem == null && newItem != null)
                return true;

            ListViewItem hold = selectedItem;

            // Sub-item 2 is the status text. A second row may join the selection only if it has
            // the same status as the first and is marked as installed. If newItem is
            // null, this returns false.
            if (newItem != null && hold != newItem && selectedItem.SubItems[2].Text == newItem.SubItems[2].Text && newItem.ImageIndex == 0)
            {
                return true;
            }

            return false;
        }

        private void LviOrganizations_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Tracks the single selection for IsCurrentInstall. With several rows selected, the
            // first one stays remembered, so later additions are compared against it.
            if (lviOrganizations.SelectedItems.Count == 1)
            {
                if (lviOrganizations.SelectedItems[0].Selected)
                {
                    _previouslySelectedLvi = lviOrganizations.SelectedItems[0];
                }
            }
            else if (lviOrganizations.SelectedItems.Count == 0)
            {
                _previouslySelectedLvi = null;
            }

            // Both configuration buttons are hidden up front. Only the single installed-row branch
            // below turns one of them back on.
            btnConfig.Visible = false;
            btnCustomCMDLine.Visible = false;

            if (lviOrganizations.SelectedItems.Count == 1)
            {
                btnCLI.Visible = false;

                ListViewItem lvi = lviOrganizations.SelectedItems[0];

                if (lvi != null)
                {
                    btnInstall.Visible = true;

                    // ImageIndex 0 is set by Initialize only when a settings entity was found, so
                    // it marks installed rows. These get Uninstall, a configuration button and the
                    // command-line button.
                    if (lvi.ImageIndex == 0)
                    {
                        btnInstall.Text = "Uninstall";

                        // The split button wins when it has either a menu or a control. Otherwise
                        // the plain Configure button is used.
                        if (btnCustomCMDLine.SplitMenu != null || btnCustomCMDLine.SplitControl != null)
                        {
                                btnCustomCMDLine.Visible = true;
                        }
                        else
                        {
                            btnConfig.Visible = true;
                        }

                        if (HideConfigButton)
                        {
                            btnConfig.Visible = false;
                            btnCustomCMDLine.Visible = false;
                        }
                        if (HideIFDButton)
                        {
                            btnIFDRegistration.Visible = false;
                        }

                        btnCheckStatus.Visible = true;
                    }
                    else
                    {
                        btnInstall.Text = "Install";
                    }

                    // Reinstall is offered only for installed rows.
                    btnIUC.Visible = (lvi.ImageIndex == 0);
                }
                else
                {
                    btnInstall.Visible = false;
                }
            }
            else if (lviOrganizations.SelectedItems.Count > 1)
            {
                // Several rows selected: only "Reinstall Selected" (btnCLI) stays, since every
                // other action works on a single organization.
                btnIUC.Visible = false;
                btnInstall.Visible = false;
                btnConfig.Visible = false;
                btnCustomCMDLine.Visible = false;
                btnCheckStatus.Visible = false;
                btnCLI.Visible = true;
            }
            else
            {
                // No selection: every action button is hidden. This is also the state
                // HideWaitState leaves by clearing the selection.
                btnInstall.Visible = false;
                btnConfig.Visible = false;
                btnCustomCMDLine.Visible = false;
                btnIUC.Visible = false;
                btnCheckStatus.Visible = false;
                btnCLI.Visible = false;
            }
        }

        /// <summary>
        /// Reinstalls the product for all selected organizations and reloads the organization list afterwards
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCLI_Click(object sender, EventArgs e)
        {
            // Reinstalls the selected rows one after another on the UI thread. Setting
            // _originallySelectedLvi before each call lets RetrieveSelectedLvi, and so the
            // install-container callback, find the current row while several rows are selected.
            foreach (ListViewItem lvi in lviOrganizations.SelectedItems)
            {
                _originallySelectedLvi = lvi;
                ReInstall(lvi, false);
            }

            // Cleared before the single reload, so the reload's HideWaitState clears the selection
            // again.
            _originallySelectedLvi = null;
            Initialize();
        }

        private void btnCustomCMDLine_Click(object sender, EventArgs e)
        {
            // Opens whichever drop-down the constructor attached: the ContextMenu or the
            // ucExtendedConfigLaunch control.
            btnCustomCMDLine.DropDown();
        }
        #endregion


        /// <summary>
        /// Launches the configuration for the selected organization
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnConfig_Click(object sender, EventArgs e)
        {
            // Same flow as LaunchConfigurationContextMenuEvent, but it raises
            // OnLaunchConfigurationEvent with just the UniqueName. A missing row surfaces as a
            // cast failure after HideWaitState has run.
            ListViewItem lviOrg = null;
            try
            {
                ShowWaitState("Initializing ...", "Preparing configuration ...", ProgressBarStyle.Marquee);
                lviOrg = RetrieveSelectedLvi();

                try
                {

                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Description of organisation: " + ((OrganizationDetail)lviOrg.Tag).FriendlyName);
                        ManagedConnection.Instance.DebugMsg("ListItems Values:");
                        ManagedConnection.Instance.DebugMsg(lviOrg.Name);
                        ManagedConnection.Instance.DebugMsg(((OrganizationDetail)lviOrg.Tag).UniqueName);
                        ManagedConnection.Instance.DebugMsg(((OrganizationDetail)lviOrg.Tag).FriendlyName);

                    }
                }
                catch
                {
                }

                ShowWaitState("applying the configuration for organisation " + ((OrganizationDetail)lviOrg.Tag).FriendlyName, "Please wait ...", ProgressBarStyle.Marquee);
                OnLaunchConfigurationEvent(((OrganizationDetail)lviOrg.Tag).UniqueName);

            }
            finally
            {
                HideWaitState();
            }
        }

        #region refresh Organisation list
        /// <summary>
        /// Loads the organizations of the current connection and shows the installation state of each
        /// </summary>
        [MethodName("Initialize")]
        private void Initialize()
        {
            // Rebuilds the list. It can run on the timer's pool thread, on the install and
            // uninstall threads, or on the UI thread from quick select and batch reinstall. That
            // is why every control change goes through a wrapper, Invoke or syncContext.
            IDebugger memberDb = null;
            if (Debugger.DebuggingIsActive)
                memberDb = Debugger.UserDebugger.StartMemberDebugging("Initialize", null);

            try
            {
                try
                {
                    OrganizationListState state = new OrganizationListState { Owner = this };
                    state.Owner = this;

                    if (Debugger.DebuggingIsActive && memberDb != null)
                        memberDb.Information("Initialize ... start loading organizations");

                    // The Continuous style makes the load show real progress. The actions use
                    // Marquee instead.
                    ShowWaitState("Loading Details ...", "Loading organizations ...", ProgressBarStyle.Continuous);

                    if (Debugger.DebuggingIsActive && memberDb != null)
                        memberDb.Information("Initialize ... clear organization list");

                    // The column headers stay, so solution columns from earlier loads keep their
                    // positions.
                    ClearOrgList();

                    if (Debugger.DebuggingIsActive && memberDb != null)
                        memberDb.Information("Initialize ... hide install button");

                    HideInstallButton();
                    // The bar moves through fixed steps, 5, 10 and then 20, before the
                    // per-organization share is added.
                    UpdateProgress(5, true);
                    ChangeStatusLabel("Retrieving Information ...");
                    ChangeDetailStatusLabel("Retrieving connection settings ...");

                    // The getter may open the connection dialog here. If it yields null,
                    // Environment.Exit ends the process at once with exit code -42, and the return
                    // is never reached.
                    if (TemporaryConnection == null)
                    {
                        if (Debugger.DebuggingIsActive && memberDb != null)
                            memberDb.Information("Initialize ... no connection available, closing application");

                        Environment.Exit(-42);
                        return;
                    }

                    UpdateProgress(10, true);

                    try
                    {
                        // Any failure while processing pending uninstalls is ignored, and the load
                        // goes on.
                        FrmProcessUninstall.ProcessUninstalls(panImageStrip.BackgroundImage);
                    }
                    catch
                    {
                    }

                    ChangeStatusLabel("Checking pending uninstallations ...");
                    ChangeDetailStatusLabel("Verifying the installation path ...");
                    // Runs on every load, so the registry path is checked again after each install
                    // or reinstall.
                    SetRegistryLocation();
                    ChangeStatusLabel("Retrieving Organizations ...");
                    ChangeDetailStatusLabel("Connecting to the server ...");
                    Application.DoEvents();

                    if (Debugger.DebuggingIsActive && memberDb != null)
                        memberDb.Information("Initialize ... retrieve organizations");

                    // Lists all organizations visible with the connection's parameters.
                    state.AllOrganizations = ManagedConnection.Instance.CrmCommunicatorVolatile.CrmOrganisations(TemporaryConnection.InitParameters);
                    UpdateProgress(20, true);
                    Application.DoEvents();

                    // With none found, a message is shown and the method returns. The finally
                    // block still runs HideWaitState, so the now empty list is shown.
                    if (state.AllOrganizations == null || state.AllOrganizations.Count == 0)
                    {
                        if (Debugger.DebuggingIsActive && memberDb != null)
                            memberDb.Information("Initialize ... no organizations found");

                        ManagedConnection.Instance.DebugMsg("No organizations found");
                        MessageBox.Show("No organizations could be retrieved for the current connection.", displayedProduct.ToString() + " - Installation Status", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    ShowQuickOrgList = OnAllowQuickOrganisationList();
                    LimitToOrg = OnLimitOrganisationList();
                    state.OrganizationCount = state.AllOrganizations.Count;
                    // The default is the full list. The LimitToOrg branch below may replace it.
                    state.Organizations = state.AllOrganizations;

                    // limit the list to the organization of the current connection
                    if (LimitToOrg)
                    {
                        // The first limited load fills the combobox and narrows Organizations to
                        // the matching entry. On later loads this block is skipped, so
                        // Organizations keeps the full list assigned above.
                        if (!orgListInitialized)
                        {
                            ClearCbxItems();

                            state.Organizations = new List<OrganizationDetail>();

                            ComboBoxItem cit = new ComboBoxItem("Select an organization ...", string.Empty);
                            cit.Tag = null;

                            AddItemToCbxQuickOrgList(cit);

                            int cbxWidth = 0;
                            // Each width is the measured text plus 24 pixels. The widest entry,
                            // starting from the placeholder, sets the combobox panel width.
                            var strtWd = temporaryGraphics.MeasureString(cit.DisplayName, cbxQuickOrgList.Font);
                            cbxWidth = ((int)strtWd.Width + 24);

                            // Sorted by display name using the default string comparer. Two
                            // organizations with the same friendly and unique name make Add throw,
                            // and the outer catch shows it as a loading error.
                            var dic = new SortedDictionary<string,object>();

                            foreach (var oi in state.AllOrganizations)
                            {
                                if (ShowQuickOrgList)
                                {
                                    var displayName = oi.FriendlyName + " (" + oi.UniqueName + ")";

                                    var wd = temporaryGraphics.MeasureString(displayName, cbxQuickOrgList.Font);
                                    int currWidth = ((int)wd.Width + 24);
                                    if (cbxWidth < currWidth)
                                        cbxWidth = currWidth;
                                    cit = new ComboBoxItem(displayName, oi.UniqueName);
                                    cit.Tag = oi;

                                    dic.Add(cit.DisplayName, cit);
                                }

                                // Exact, case-sensitive match on the unique name chosen for the
                                // connection.
                                if (oi.UniqueName == TemporaryConnection.InitParameters.OrganisationName)
                                {
                                    state.Organizations.Add(oi);
                                }

                            }

                            // Clamps the width to the space left beside the label panel. At the
                            // designer sizes that is 931 − 144 − 16 = 771, so a measured 900
                            // becomes 771.
                            if (panOrgPanel.Width - panQuickList.Width - 16 < cbxWidth)
                                cbxWidth = panOrgPanel.Width - panQuickList.Width - 16;

                            // The width is set directly inside Invoke, because this can run off
                            // the UI thread.
                            this.Invoke((MethodInvoker)(() => panQuickOrgSelect.Width = cbxWidth));


                            foreach (var dv in dic.Values)
                            {
                                AddItemToCbxQuickOrgList(dv);
                            }

                            orgListInitialized = true;
                        }

                        // Forces the per-organization progress step to the whole 80. With one
                        // listed organization, the bar goes from 20 to 100.
                        state.OrganizationCount = 1;
                        // Send blocks until ApplyOrganizationLimit has set the panel's visibility
                        // on the UI thread.
                        syncContext.Send(new SendOrPostCallback(state.ApplyOrganizationLimit), null);
                    }

                    // Integer share of the remaining 80 percent. For example, 3 organizations give
                    // 26 each and end at 98, while more than 80 give 0 and leave the bar at 20.
                    // Zero organizations cannot reach here, because of the earlier return.
                    int progressParts = 80 / state.OrganizationCount;

                    if (Debugger.DebuggingIsActive && memberDb != null)
                        memberDb.Information("Found Organizations ...");

                    foreach (OrganizationDetail c in state.Organizations)
                    {
                        if (Debugger.DebuggingIsActive && memberDb != null)
                            memberDb.Information("Currently working on ... " + c.FriendlyName);

                        ChangeStatusLabel("Retrieving information for " + c.FriendlyName);
                        ChangeDetailStatusLabel("Retrieving settings for the instance ...");

                        // log progress
                        ManagedConnection.Instance.DebugMsg("Unique name of " + c.UniqueName);
                        // Points the shared connection at this organization, so the settings and
                        // solution queries below read its data.
                        SetServiceContainer(c);

                        ManagedConnection.Instance.DebugMsg("Infos retrieved, adding organization to screen");

                        if (Debugger.DebuggingIsActive && memberDb != null)
                            memberDb.Information("Initialize ... creating list entry");

                        // Hides the Last Install Status and Installed On columns by setting their
                        // width to zero. Their values are still written into the rows.
                        this.Invoke((MethodInvoker)(() =>
                        {
                            lviOrganizations.Columns[columnCrmVersion.Index].Width = 0;
                            lviOrganizations.Columns[columnServerVersion.Index].Width = 0;
                        }));

                        // A non-null settings entity is what marks the organization as installed.
                        SettingsEntity settings = SettingsEntity.RetrieveSettingsEntity(TemporaryConnection.Product, TemporaryConnection.ProductType, TemporaryConnection, false, false);
                        ListViewItem lvi = new ListViewItem();
                        lvi.Text = c.FriendlyName;
                        lvi.SubItems.Add(c.UniqueName);

                        string serviceProduct = displayedProduct.ToString();

                        if (displayedProduct == eProduct.AutoMerge)
                            serviceProduct = eProduct.DocumentsCorePack.ToString();

                        if (settings != null)
                        { 
                            // Sub-item 2 holds this status text, which IsCurrentInstall compares.
                            // ImageIndex 0 is the "installed.png" entry of imgStatus.
                            lvi.SubItems.Add(serviceProduct+" installed");
                            lvi.ImageIndex = 0;

                        }
                        else
                            lvi.SubItems.Add(serviceProduct + " not installed");

                        if (settings != null)
                        {
                            try
                            {
                                // If refresh or a read fails, the three sub-items are skipped. Any
                                // solution values added below then fill the Version, Last Install
                                // Status and Installed On columns instead.
                                settings.Refresh();
                                lvi.SubItems.Add(settings.GetValue("Version", "Unknown"));
                                lvi.SubItems.Add(settings.GetValue("lastInstallStatus", "Unknown"));
                                lvi.SubItems.Add(settings.GetValue("installedon", "Unknown"));
                            }
                            catch
                            {
                            }

                            try
                            {
                                Dictionary<int, string> Crm5Installed = new Dictionary<int, string>();
                                // Strips the AppProperties.StringAppProtocol text from each
                                // solution name. It keeps solutions whose name contains the
                                // product name, one fixed solution name, and for AutoMerge also
                                // the DocumentsCorePack name.
                                foreach (global::CrmDataProvider.CRMWebService.Solution sol in ALVORIA.CrmDataProvider.Crm5.Solutions.MsCrmLiveSolution.RetrieveBelmeTixSolutions(TemporaryConnection))
                                {
                                    string fname = sol.FriendlyName.Replace(ALVORIA.CrmDataProvider.Titan.Settings.AppProperties.StringAppProtocol, string.Empty).Trim();
                                    bool ok = fname.ToLower().Contains(TemporaryConnection.Product.ToString().ToLower());
                                    if (fname.ToLower() == "dynamics 365 envelope")
                                        ok = true;

                                    if (TemporaryConnection.Product == eProduct.AutoMerge) 
                                    {
                                        ok = ok | fname.ToLower().Contains(eProduct.DocumentsCorePack.ToString().ToLower());
                                    }

                                    if (ok)
                                    {
                                        // A solution name seen for the first time gets a new
                                        // header, sized to its text plus 20 pixels, and the next
                                        // column number.
                                        if (!organisationDictionary.ContainsKey(fname.ToLower()))
                                        {
                                            var wd = temporaryGraphics.MeasureString(fname, lviOrganizations.Font);
                                            organisationDictionary.Add(fname.ToLower(), organisationDictionary.Count);
                                            AddColumnHeader(fname, wd.Width + 20);
                                        }

                                        // Two matching solutions whose names are equal after
                                        // lower-casing make Add throw. The catch then leaves this
                                        // row without solution cells, because the cells are
                                        // written only after this loop completes.
                                        Crm5Installed.Add(organisationDictionary[fname.ToLower()], sol.Version.ToString());
                                    }
                                }

                                // Writes one cell for every known solution column, including
                                // columns created for other organizations, with "not Installed"
                                // where this organization lacks that solution.
                                foreach (int d in organisationDictionary.Values)
                                {
                                    if (Crm5Installed.ContainsKey(d))
                                        lvi.SubItems.Add(Crm5Installed[d]);
                                    else
                                        lvi.SubItems.Add("not Installed");
                                }
                            }
                            catch
                            {
                            }
                        }

                        // Every action handler reads the OrganizationDetail back from Tag by
                        // casting.
                        lvi.Tag = c;

                        if (Debugger.DebuggingIsActive && memberDb != null)
                            memberDb.Information("Initialize ... list entry created");

                        if (Debugger.DebuggingIsActive && memberDb != null)
                        {
                            memberDb.Information("ListItems Values:");
                            memberDb.Information(lvi.Name);
                            memberDb.Information(c.UniqueName);
                            memberDb.Information(c.FriendlyName);
                        }


                        AddItemToLVI(lvi);

                        // A relative step, so UpdateProgress clamps the total at the bar's
                        // Maximum.
                        UpdateProgress(progressParts, false);
                        
                        Application.DoEvents();
                    }


                    ShowHideOrganisationCbx(LimitToOrg);
                
                }
                catch (Exception ex)
                {
                    // Errors are shown modally on the UI thread with the form as owner. The
                    // finally block then restores the list view.
                    this.Invoke((MethodInvoker)(() => MessageBox.Show(this, ex.Message, "Error Loading Organizations")));
                }
                finally
                {
                    if (Debugger.DebuggingIsActive && memberDb != null)
                        memberDb.Information("Completed");

                    HideWaitState();
                }

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information(Debugger.DebugSeperator);
            }
            catch (Exception exc)
            {
                if (Debugger.DebuggingIsActive && memberDb != null)
                {
                    memberDb.Error(exc);
                    for (Exception iex = exc.InnerException; iex != null; iex = iex.InnerException)
                        memberDb.InnerError(iex);

                    memberDb.LastException = exc;
                }

                if (Debugger.ThrowOnException)
                    throw exc;

                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.Information(Debugger.DebugErrorSeperator);
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDb != null)
                    memberDb.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Organization lists shared with the UI thread while loading
        /// </summary>
        private sealed partial class OrganizationListState
        {
            /// <summary>
            /// Filled by Initialize on the loading thread. Owner gives ApplyOrganizationLimit,
            /// which runs on the UI thread, access to the form.
            /// </summary>
            public List<OrganizationDetail> Organizations;
            public int OrganizationCount;
            public List<OrganizationDetail> AllOrganizations;
            public InstallStatus Owner;

            /// <summary>On the UI thread: the limited view shows the organization panel when the quick list is allowed.</summary>
            public void ApplyOrganizationLimit(object inState)
            {
                // The argument is ignored. Being nested, the class can set the form's private
                // panel directly.
                Owner.panOrgPanel.Visible = Owner.ShowQuickOrgList;
            }
        }
        #endregion 


        /// <summary>
        /// Prevents the form from being closed while an operation is running
        /// </summary>
        /// <param name="sender">The component issuing the closingEvent. </param>
        /// <param name="e">The Data in the FormClosingEventArgs instance containing the event data.</param>
        private void InstallStatus_FormClosing(object sender, FormClosingEventArgs e)
        {
            // ControlBox is false exactly while the busy view from ShowWaitState is shown, so
            // closing is refused for as long as an operation runs.
            if (ControlBox == true)
            {
                e.Cancel = false;
                return;
            }

            e.Cancel = true;
        }

        /// <summary>
        /// Loads the command line extension from the license manager path and runs it for the selected organization
        /// </summary>
        private void OnLoadCLI()
        {

            // Runs on the STA thread started by btnCheckStatus_Click. It retargets the connection
            // to the selected organization, loads the assembly the handler names, and runs its
            // RunCommandLineProcess. Every failure is written to the debug log, and the list is
            // restored in finally.
            ListViewItem slvi = null;

            try
            {
                ManagedConnection.Instance.DebugMsg("Initializing CLI ...");

                var hold = this.RetrieveSelectedLvi();

                if (hold != null)
                {
                    slvi = hold;

                    // Lets the loaded assembly's dependencies be found next to it while it runs.
                    // It is removed again once the run has succeeded.
                    AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

                    ManagedConnection.Instance.DebugMsg("Temporary Connection Reset ...");

                    TemporaryConnection.InitParameters.OrganisationName = ((OrganizationDetail)slvi.Tag).UniqueName;

                    // The extension receives this reset connection through its constructor, so it
                    // works on the selected organization.
                    TemporaryConnection.ResetConnection();

                    ManagedConnection.Instance.DebugMsg("Initialize CLI ...");

                    string path = OnRetrieveLicenseManagerLaunchPathEvent();

                    ManagedConnection.Instance.DebugMsg("Adding handler Path=" + path);

                    ManagedConnection.Instance.DebugMsg("Loading assembly ...");

                    Assembly ass = Assembly.LoadFile(path);

                    ManagedConnection.Instance.DebugMsg("Invoke Enforce  ...");

                    // throwOnError is false, so a missing type gives null. The GetMethod call then
                    // throws, and the exception is logged by the catch.
                    Type t = ass.GetType("ALVORIA.CommandLineGenerator.ExtensionRoutines", false);

                    ManagedConnection.Instance.DebugMsg("Invoke Open CLI  ...");

                    MethodInfo mi = t.GetMethod("RunCommandLineProcess", Type.EmptyTypes);

                    ManagedConnection.Instance.DebugMsg("Constructor ...");

                    // The type must have a public constructor taking a ManagedConnection. If
                    // RunCommandLineProcess is absent, the object is still constructed but nothing
                    // is invoked.
                    var extensionRoutines = t.GetConstructor(new Type[] { typeof(ManagedConnection) }).Invoke(new object[] { TemporaryConnection });

                    ManagedConnection.Instance.DebugMsg("Cleanup ...");

                    if (mi != null)
                        mi.Invoke(extensionRoutines, null);

                    AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);

                }
            }
            catch (Exception ex)
            {
                ManagedConnection.Instance.DebugMsg("On CLI load failed ... " + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            finally
            {
                HideWaitState();
            }
        }

        /// <summary>
        /// Resolves dependencies of the command line extension from the directory of the requesting assembly
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Takes the simple name before the first comma and looks for "<name>.dll" in the
            // requesting assembly's folder. For example, "Helpers, Culture=neutral" requested from
            // C:\Ext gives C:\Ext\Helpers.dll. A name without a comma, or a null
            // RequestingAssembly, makes this throw.
            ManagedConnection.Instance.DebugMsg("The resolve event triggered ...");
            string p = args.Name.Substring(0, args.Name.IndexOf(",")).Trim(new char[] { ',', ' ' });
            string af = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(args.RequestingAssembly.Location), p) + ".dll";
            ManagedConnection.Instance.DebugMsg("Laading: " + af);
            return Assembly.LoadFile(af);

        }

        /// <summary>
        /// Load CLI process and feedback to user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCheckStatus_Click(object sender, EventArgs e)
        {
            // The button labelled "Command Line". The wait view is shown first, and OnLoadCLI's
            // finally block restores it after the extension returns.
            ShowWaitState("Initializing ...", "Open Command Line for mass execution ...", ProgressBarStyle.Marquee);
            ListViewItem lvi = RetrieveSelectedLvi();

            ShowWaitState("Opening Command Line for " + ((OrganizationDetail)lvi.Tag).FriendlyName, "Please wait ...", ProgressBarStyle.Marquee);

            // STA is used for the same reason as the install threads: the extension may open
            // Windows Forms windows.
            Thread cli = new Thread(OnLoadCLI);
            cli.SetApartmentState(ApartmentState.STA);
            cli.Start();
        }

        /// <summary>
        /// Load Url in the default Browser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIFDRegistration_Click(object sender, EventArgs e)
        {
            // Opens a fixed documentation page in the default browser through the shell. Nothing
            // on the form changes.
            System.Diagnostics.Process.Start("https://docs.example/wiki/ifd-setup");
        }
    }
}
