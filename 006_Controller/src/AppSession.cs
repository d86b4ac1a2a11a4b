/*
 * Keeps one process-wide session to the CRM organisation for the configuration tool. A static
 * instance is built when the class is first used, and its constructor opens a managed connection
 * for configuration. Connection messages are routed to the splash screen. Settings, the config
 * solution, the configured id list and two switches are each fetched on first request and cached
 * in fields. ResetConnection and ResetForOrganisation clear some of these caches so later calls
 * fetch them again over the current connection. Setting up the session also switches global
 * debugging on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using System.Diagnostics;

using System.ServiceProcess;

using alvoria = ALVORIA;
using cdp = ALVORIA.CrmDataProvider;
using titan = ALVORIA.CrmDataProvider.Titan.Configuration;
using prod = ALVORIA.Plugins;
using pec = ALVORIA.CrmDataProvider.PerfectCoding;
using crm = ALVORIA.CrmDataProvider.Crm5.Solutions;
using ms = System;
using msf = System.Linq;
using ALVORIA.CrmDataProvider.MetaData;

/// <summary>
/// this class controls the connection to the CRM organisation and the settings of the configuration tool.
/// </summary>
public sealed class AppSession
{
    private pec.UserDebug _UserDebug = null;


    /// <summary>
    /// Creates the user debugger on first call: it turns global debugging on, takes the shared user
    /// debugger and sets its output file name. Later calls return the same object without touching
    /// the global flag again.
    /// </summary>
    public pec.UserDebug GetUserDebugger()
    {
        if (_UserDebug == null)
        {
            cdp.PerfectCoding.Debugger.DebuggingIsActive = true;
            _UserDebug = cdp.PerfectCoding.Debugger.UserDebugger;
            _UserDebug.DebugFileName = "FENBEVIK-config-debug.txt";
        }
        return _UserDebug;
    }

    private pec.IDebugger _Debugger = null;

    /// <summary>
    /// Returns the member debugger started in Initialize, or the static debugger if that field is
    /// still null.
    /// </summary>
    public pec.IDebugger GetActiveDebugger()
    {
        if (_Debugger != null)
        {
            return _Debugger;
        }
        return cdp.PerfectCoding.Debugger.StaticDebugger;
    }

    /// <summary>
    /// Chooses one of three connection setups. When launched by the installer, it passes the active
    /// profile and false for the two flags after it. With an active profile, those two flags are
    /// true only when there are no startup arguments. Otherwise it does the same without a profile
    /// name.
    /// </summary>
    private void Initialize()
    {
        // Initialize runs from the constructor, so building the session always switches global
        // debugging on through GetUserDebugger.
        _Debugger = this.GetUserDebugger().StartMemberDebugging("init Core: ");


        if (ConfigurationForm.IsLaunchedByInstaller() == true)
        {
            _CrmManagedConnection = cdp.ManagedConnection.GetManagedConnectionForConfig(cdp.Titan.Settings.eProduct.CTI4CRM, cdp.Titan.Settings.eProductType.SharedService, true, true, ConfigurationForm.GetActiveProfileName(), false, false, false);
        }
        else if (ConfigurationForm.GetActiveProfileName() != null)
        {
            _CrmManagedConnection = cdp.ManagedConnection.GetManagedConnectionForConfig(cdp.Titan.Settings.eProduct.CTI4CRM, cdp.Titan.Settings.eProductType.SharedService, true, true, ConfigurationForm.GetActiveProfileName(), ConfigurationForm.GetStartupArguments().Length == 0, ConfigurationForm.GetStartupArguments().Length == 0, false);
        }
        else
        {
            _CrmManagedConnection = cdp.ManagedConnection.GetManagedConnectionForConfig(cdp.Titan.Settings.eProduct.CTI4CRM, cdp.Titan.Settings.eProductType.SharedService, true, true, null, ConfigurationForm.GetStartupArguments().Length == 0, ConfigurationForm.GetStartupArguments().Length == 0, false);
        }
        cdp.ManagedConnection.OnRaiseMessage += new cdp.ManagedConnection.MessageEvent(this.OnConnectionMessage);
    }

    private void OnConnectionMessage(string message)
    {
        ShowSplashMessage(message);
    }



    private cdp.ManagedConnection _CrmManagedConnection;

    public static bool initialized = false;

    /// <summary>
    /// The static readonly field is built during type initialization, so the constructor and its
    /// connection setup run once, before GetInstance first returns.
    /// </summary>
    private static readonly AppSession BackingField = new AppSession();

    private AppSession()
    {
        Initialize();
    }

    /// <summary>
    /// Always returns the same instance; the public flag is set to true on the first call and left
    /// unchanged afterwards.
    /// </summary>
    public static AppSession GetInstance()
    {
        if (initialized == false)
        {
            initialized = true;
        }
        return BackingField;
    }








    #region methods to support managed connection access

    private string _OrganisationName;

    /// <summary>
    /// A plain stored value; ResetForOrganisation compares against the connection's init
    /// parameters, not against this property.
    /// </summary>
    public string OrganisationName
    {
        get { return _OrganisationName; }
        set { _OrganisationName = value; }
    }

    /// <summary>
    /// resets the current connection to the Titan server.
    /// </summary>
    public void ResetConnection()
    {
        _CrmManagedConnection.ResetConnection();
        // Dropping the cached settings makes the next GetSettings call load them over the reset
        // connection; the config solution and the id list stay cached.
        _SettingsEntity = null;
    }



    /// <summary>
    /// the current connection to the Titan server if a connection exists.
    /// </summary>
    /// <value>The titan connection.</value>
    public cdp.ManagedConnection Connection
    {
        get { return _CrmManagedConnection; }
        // Replacing the connection does not clear the cached settings or config solution.
        set { _CrmManagedConnection = value; }
    }



    #endregion

    /// <summary>
    /// shows the splashscreen with the supplied status update text.
    /// </summary>
    /// <param name="message">The status update text.</param>
    public static void ShowSplashMessage(string message)
    {
        // Every failure while showing the splash, casting it to StartupSplash or setting its text
        // is swallowed, so status messages never interrupt connection work.
        try
        {

            cdp.Helper.SplashScreen.ShowSplashScreen(typeof(StartupSplash));
            ((StartupSplash)cdp.Helper.SplashScreen.ActiveSplashScreen).ShowStatus(message);
            ((StartupSplash)cdp.Helper.SplashScreen.ActiveSplashScreen).SetTitle("FENBEVIK-config");
        }
        catch { }
    }




    private cdp.Titan.Settings.SettingsEntity _SettingsEntity;

    public cdp.Titan.Settings.SettingsEntity GetSettings()
    {
        if (_SettingsEntity == null)
        {
            // Loaded with whatever Connection is current at first call and kept until
            // ResetConnection or ResetForOrganisation clears the field.
            _SettingsEntity = cdp.Titan.Settings.SettingsEntity.CreateOrRetrieveSettingsEntity(cdp.Titan.Settings.eProduct.CTI4CRM, Connection);
        }

        return _SettingsEntity;
    }

    private bool? _DoUseLocalTranslation = null;

    /// <summary>
    /// The refresh runs on every call when settings exist, but the flag itself is computed only
    /// once. The switch value defaults to DONOT and is matched with Like against DO; later calls
    /// return that cached result.
    /// </summary>
    public bool IsUnsplitKeyEnabled()
    {
        GetSettings()?.RefreshUnsplitKey(cdp.Titan.Settings.eSystemValues.SwitchViewConfiguration);// Settings have to be reloaded (if this is called!)

        if (_DoUseLocalTranslation == null)
        {
            _DoUseLocalTranslation = GetSettings().GetValue(cdp.Titan.Settings.eSystemValues.SwitchViewConfiguration, titan.eConfigurationSwitches.DONOT).Like(titan.eConfigurationSwitches.DO);
        }
        return _DoUseLocalTranslation.Value;
    }



    private bool? _IsIntegrationServerComponents = null;

    /// <summary>
    /// Reads the plugin version key under the local-machine application root once. It returns true
    /// only when the lowercased value equals DO. An empty value, any other value or any exception
    /// gives false, and that result is cached for later calls.
    /// </summary>
    public bool IsDebugEnabledInRegistry()
    {
        if (_IsIntegrationServerComponents == null)
        {
            // Set to false before the read, so an exception inside the try still leaves a cached
            // false and the registry is not read again.
            _IsIntegrationServerComponents = false;
            try
            {
                string incoming = cdp.DPController.DPRegistryController.Instance.ReadRegistryKeyLocalMachine(alvoria.Const.AppConst.SettingsKey_PLUGINVERSION, cdp.DPController.DPRegistryController.ApplicationRegistryRoot);
                if (cdp.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    cdp.ManagedConnection.Instance?.DebugMsg("IsIntegrationServerComponents: " + incoming);
                }
                if (string.IsNullOrWhiteSpace(incoming) == false)
                {
                    if (incoming.ToLower() == titan.eConfigurationSwitches.DO)
                    {
                        _IsIntegrationServerComponents = true;
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        if (_IsIntegrationServerComponents == null)
        {
            return false;
        }

        return _IsIntegrationServerComponents.Value;
    }






    private crm.MsCrmExportedSolution _ConfigSolution;

    public crm.MsCrmExportedSolution GetConfigSolution()
    {
        if (_ConfigSolution == null)
        {
            // Built once from the current connection; ResetForOrganisation clears it so the next
            // call rebuilds it.
            _ConfigSolution = crm.ConfigSolution.GetConfigSolutionBasedOnEmptySolution(Connection);
        }

        return _ConfigSolution;
    }



    private List<string> _DoOnlyImportTheScriptIds = null;

    /// <summary>
    /// Splits the stored setting on commas without trimming: "a,b" gives ["a","b"], "a, b" keeps "
    /// b", and "a,,b" yields an empty entry. An empty setting gives an empty list. The same list
    /// instance is returned every time, so a caller's edits persist.
    /// </summary>
    public List<string> GetConfiguredItems()
    {
        if (_DoOnlyImportTheScriptIds == null)
        {
            _DoOnlyImportTheScriptIds = new List<string>();
            string scriptids = GetSettings().GetValue(cdp.Titan.Settings.eSystemValues.ImportOnlyTheIdsForDevelopmentStepByStepInstallation, string.Empty);
            if (string.IsNullOrEmpty(scriptids) == false)
            {
                _DoOnlyImportTheScriptIds.AddRange(scriptids.Split(new char[] { ',' }));
            }
        }

        return _DoOnlyImportTheScriptIds;
    }






    #region reconnect



    /// <summary>
    /// Always clears the cached solution and settings. It rebuilds the connection only when one
    /// exists and its organisation name differs from the argument. A null connection is left null,
    /// and the id list and the two switches stay cached.
    /// </summary>
    public void ResetForOrganisation(string organisationName)
    {
        _ConfigSolution = null;
        _SettingsEntity = null;
        if (_CrmManagedConnection != null && _CrmManagedConnection.InitParameters.OrganisationName != organisationName)
        {
            _CrmManagedConnection = null;
            // The organisationName argument is not passed on; Initialize builds the new connection
            // from the active profile and startup arguments, just as at startup.
            Initialize();
        }
    }

    #endregion

    #region metadata

    public MetaDataCollection GetMetaData()
    {
        // The load-on-demand flag is set on the shared manager before every request and stays set
        // for all other users of that manager.
        MetaDataManager.Instance.LoadOnDemandRequired = true;
        return MetaDataManager.Instance.GetMetaData(_CrmManagedConnection);
    }
    #endregion metadata
}
