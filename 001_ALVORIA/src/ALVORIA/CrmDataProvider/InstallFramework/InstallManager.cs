/*
 * Holds the singleton installer object and the static switches that decide whether installation
 * runs without user prompts. It also declares the handler fields and the callbacks or events that
 * installation steps use to ask subscribers whether to continue. RunSilent combines three sources
 * in a fixed order: a registry flag read through OverrideSilent, whether the process is
 * interactive, and a flag set from code. ReducedInteraction and OverrideSilent each open the same
 * LocalMachine subkey on every read. They compare a value from it against a fixed string, log the
 * outcome through the debugger, and fall back to false on any exception.
 */
using Microsoft.Win32;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.DirectoryServices;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.InstallFramework
{
    public partial class InstallManager : IOrganizationBrowser
    {
        /// <summary>
        /// Backing field for Instance, which creates the object on its first read and returns the
        /// same object afterwards.
        /// </summary>
        private static InstallManager instance = null;

        /// <summary>
        /// These are public static fields rather than constants, so any code holding the type can
        /// reassign the two result codes.
        /// </summary>
        public static int installFailed = -42, installSuccess = 0;

        /// <summary>
        /// Only the last of the three checks in RunSilent reads this field, so setting it to false
        /// cannot switch off silence that the registry flag or a non-interactive process already
        /// forces.
        /// </summary>
        private static bool runSilent = false;

        private DefaultUninstallContainer defaultUninstallContainer;

        /// <summary>
        /// Unlike the event declarations further down, these are public delegate fields, so outside
        /// code can replace or invoke them directly.
        /// </summary>
        public VoidDelegate OnRemoveUninstallStart;

        public DefaultUninstallContainerEvent OnRemoveUninstallFinish;

        public ContinueRequest OnContinueRemoveSettingsEntityRequest;

        private NotifyIcon notifyIcon;

        private IInstallHandler installHandler;

        private IUpgradeHandler upgradeHandler;

        private IBackupHandler backupHandler;

        private IUninstallHandler uninstallHandler;

        private static bool? cachedCheckResult;
        private static int? cachedCheckValue;

        public static bool ReducedInteraction
        {
            get
            {
                try
                {
                    // OpenSubKey opens the key read-only and returns null when it does not exist,
                    // which leads to the else branch that logs and returns false.
                    RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(PerfectCoding.dx.ars(-1282613913));

                    if (registryKey != null)
                    {
                        try
                        {
                            // Each logging call sits in an empty catch, so a missing or failing
                            // debugger never changes the value the property returns.
                            IDebugger debugger = (IDebugger)Debugger.StaticDebugger;
                            debugger.Information(PerfectCoding.dx.ars(-1282766574));
                        }
                        catch { }

                        // GetValue supplies a default string when the value is absent. ToString
                        // turns a stored number into text, and ToLower makes the stored side
                        // case-insensitive before the comparison.
                        if (registryKey.GetValue(PerfectCoding.dx.ars(-1282766349), PerfectCoding.dx.ars(-1282629533)).ToString().ToLower() == PerfectCoding.dx.ars(-1282649315))
                        {
                            try
                            {
                                IDebugger debugger = (IDebugger)Debugger.StaticDebugger;
                                debugger.Information(PerfectCoding.dx.ars(-1282766392));
                            }
                            catch { }

                            return true;
                        }
                        else
                        {
                            try
                            {
                                IDebugger debugger = (IDebugger)Debugger.StaticDebugger;
                                debugger.Information(PerfectCoding.dx.ars(-1282766416));
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        try
                        {
                            IDebugger debugger = (IDebugger)Debugger.StaticDebugger;
                            debugger.Information(PerfectCoding.dx.ars(-1282766742));
                        }
                        catch { }
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        IDebugger debugger = (IDebugger)Debugger.StaticDebugger;
                        debugger.Error(PerfectCoding.dx.ars(-1282766758), ex);
                    }
                    catch { }
                }

                return false;
            }
        }

        public static bool OverrideSilent
        {
            get
            {
                try
                {
                    // This opens the same subkey as ReducedInteraction, but the value name read a
                    // few lines below differs, so the two flags are set independently.
                    RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(PerfectCoding.dx.ars(-1282613913));

                    if (registryKey != null)
                    {
                        try
                        {
                            IDebugger debugger = (IDebugger)Debugger.StaticDebugger;
                            debugger.Information(PerfectCoding.dx.ars(-1282766846));
                        }
                        catch { }

                        // This uses the same default and the same comparison string as
                        // ReducedInteraction, so both flags are turned on by the same stored text.
                        if (registryKey.GetValue(PerfectCoding.dx.ars(-1282766824), PerfectCoding.dx.ars(-1282629533)).ToString().ToLower() == PerfectCoding.dx.ars(-1282649315))
                        {
                            try
                            {
                                IDebugger debugger = (IDebugger)Debugger.StaticDebugger;
                                debugger.Information(PerfectCoding.dx.ars(-1282766610));
                            }
                            catch { }

                            return true;
                        }
                        else
                        {
                            try
                            {
                                IDebugger debugger = (IDebugger)Debugger.StaticDebugger;
                                debugger.Information(PerfectCoding.dx.ars(-1282766641));
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        try
                        {
                            IDebugger debugger = (IDebugger)Debugger.StaticDebugger;
                            debugger.Information(PerfectCoding.dx.ars(-1282766742));
                        }
                        catch { }
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        IDebugger debugger = (IDebugger)Debugger.StaticDebugger;
                        debugger.Error(PerfectCoding.dx.ars(-1282766658), ex);
                    }
                    catch { }
                }

                return false;
            }
        }

        public static bool RunSilent
        {
            get
            {
                // The registry override is checked first so that it wins over the other sources,
                // and each branch logs which reason made the install silent.
                if (OverrideSilent == true)
                {
                    try
                    {
                        IDebugger debugger = (IDebugger)Debugger.StaticDebugger;
                        debugger.Information(PerfectCoding.dx.ars(-1282766689));
                    }
                    catch { }

                    return true;
                }

                // Environment.UserInteractive is false, for example, in a Windows service, where
                // no one could answer a prompt, so silence is forced in that case.
                if (!Environment.UserInteractive)
                {
                    try
                    {
                        IDebugger debugger = (IDebugger)Debugger.StaticDebugger;
                        debugger.Information(PerfectCoding.dx.ars(-1282764930));
                    }
                    catch { }

                    return true;
                }

                if (runSilent == true)
                {
                    try
                    {
                        IDebugger debugger = (IDebugger)Debugger.StaticDebugger;
                        debugger.Information(PerfectCoding.dx.ars(-1282765022));
                    }
                    catch { }

                    return true;
                }

                return false;
            }
            set
            {
                // The setter stores the flag only, and the getter still reports true whenever the
                // override or a non-interactive process applies.
                runSilent = value;
            }
        }

        public static InstallManager Instance
        {
            get
            {
                // A null field means no instance exists yet, so the first caller creates it and
                // later callers reuse that object.
                if (instance == null)
                    instance = new InstallManager();

                return instance;
            }
        }

        public event RequestControlInfoInstall OnApplicationStart;

        public event PostProcessControlInfoInstall OnPrepareInstallInfoContainer;

        public event RequestInitParameters BeforeRetrieveInitParameters;

        public event RespondInitParameters AfterRetrieveInitParameters;

        public event ContinueRequest OnContinueCheckUserDefaultInstallationRights;

        public event RequestSilentRegistryFile OnRequestSilentRegistryFile;

        /// <summary>
        /// AfterUseSilentRegistryFile shares the RespondInitParameters delegate type with
        /// AfterRetrieveInitParameters, so one handler method can subscribe to both.
        /// </summary>
        public event UseSilentRegistryFile BeforeUseSilentRegistryFile;

        public event RespondInitParameters AfterUseSilentRegistryFile;

        public event RequestAdditionalRightsCheck OnRequestAdditionalPrivileges;

        public event SolutionProcessing BeforeSolutionProcessing;

        /// <summary>
        /// This takes its own delegate type, unlike the plain ContinueRequest events, so its
        /// handlers use a different signature from those continue requests.
        /// </summary>
        public event SolutionProcessingFailedContinueRequest OnSolutionProcessingFailed;

        public event ChangeSitemap OnChangeSiteMap;

        public event ContinueRequest OnContinueRetrieveSitemap;

        public event ContinueRequestSiteMapFailed OnContinueChangeSiteMapFailedRequest;

        /// <summary>
        /// OnContinueIISSiteInstallation and OnContinueIISSiteInstallationFailed share the
        /// OnRequestIISSiteInstallation delegate type, while the retry event takes a separate one.
        /// </summary>
        public event OnRequestIISSiteInstallation OnContinueIISSiteInstallation;

        public event OnRequestISSiteInstallationFailureRetry OnRetryIISSiteInstallation;

        public event OnRequestIISSiteInstallation OnContinueIISSiteInstallationFailed;
    }
}
