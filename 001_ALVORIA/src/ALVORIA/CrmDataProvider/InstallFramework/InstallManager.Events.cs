/*
 * Declares the events InstallManager exposes for IIS setup, privilege checks, settings creation,
 * configuration launch, scheduled tasks, backup and organization uninstall. Each one stays null
 * until a subscriber attaches a handler.
 */
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;

namespace ALVORIA.CrmDataProvider.InstallFramework
{
    public partial class InstallManager : IOrganizationBrowser
    {
        public event IISSiteRequestApplicatioPort OnIISSiteRequestApplicationPort;

        public event AdditionalRightsFailedContinueRequest OnContinueAdditionalPrivilegeCheckFailed;

        /// <summary>
        /// As a field-like event, its delegate is null with no subscribers, so raising it without a
        /// null check throws NullReferenceException.
        /// </summary>
        public event VoidDelegate OnAdditionalPrivilegeCheckPassed;

        public event VoidDelegate OnIISSetupFinished;

        public event SettingsEntityCreated OnSettingsEntityCreated;

        public event VoidDelegate OnSettingsEntityCreateFailed;

        public event SolutionVersionInfoEvent OnSolutionVersionInfo;

        public event VoidDelegate BeforeLaunchConfig;

        public event RequestConfigLauncher OnConfigurationNotFound;

        public event VoidDelegate AfterLaunchConfig;

        public event LaunchConfigFailed OnLaunchConfigFailed;

        public event VoidDelegate OnStartTaskSchedulerFailed;

        public event ScheduledTaskCreationFailed OnScheduledTaskCreationFailed;

        public event ScheduledTaskCreationSuccess OnScheduledTaskCreationSuccess;

        /// <summary>
        /// Shares the ContinueRequest type with
        /// OnContinueUpgradingUninstallListOrganizationsRequest, so one handler method can be
        /// attached to both.
        /// </summary>
        public event ContinueRequest OnContinueCustomBackupActionRequest;

        public event RequestControlInfoBackup OnApplicationBackupStart;

        public event VoidDelegate OnBackupFinished;

        public event RequestControlInfoUninstall OnApplicationUninstallStart;

        public event PostProcessControlInfoUninstall OnPrepareUninstallInfoContainer;

        public event ContinueRequest OnContinueUpgradingUninstallListOrganizationsRequest;

        public event VoidDelegate NoOrganizationsFound;

        public event OrganizationSolutionContinueEvent OnContinueDeleteSolutionRequest;

        /// <summary>
        /// Has the same delegate type as OnRemoveUninstallOrganizationHasSettings, so one handler
        /// can subscribe to both.
        /// </summary>
        public event OrganizationBrowser.OrganizationSettingsEvent OnUpgradingUninstallOrganizationHasSettings;

        public event OrganizationBrowser.OrganizationSettingsEvent OnRemoveUninstallOrganizationHasSettings;

        public event VoidDelegate OnUpgradingUninstallFinished;

        /// <summary>
        /// Its delegate type is nested in OrganizationBrowser, like the two settings events above.
        /// </summary>
        public event OrganizationBrowser.OrganizationEvent BeforeLaunchConfigForOrganization;
    }
}
