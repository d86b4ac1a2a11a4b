/*
 * Callbacks a host implements for the stages of an installation: init parameters, the
 * silent-install registry file, user rights and extra privilege checks, solution processing, the
 * site map, the IIS site, the settings entity, launching the configuration, and scheduled tasks.
 * Methods named OnContinue return a bool answer to the caller. The out parameters let the host
 * supply or override a value, such as a registry location or a launcher path.
 */
using System;
using System.Collections.Generic;

using ALVORIA.CrmDataProvider.Crm5.Solutions;
using ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.InstallFramework.Interfaces
{
    public interface IInstallHandler
    {
        DefaultInstallContainer StartInstallation();

        void BeforeRetrieveInitParameters(string registryRootLocation);
        void AfterRetrieveInitParameters(InitParameters inActualSelection);

        /// <summary>
        /// The out parameter must be assigned before returning, even when the host has no file to
        /// offer.
        /// </summary>
        void ProvideSilentInstallRegistryFile(out string overrideSilentRegistryLocation);
        void BeforeUseSilentRegistryFile(string silentRegistryLocation, out string overrideSilentRegistryLocation);
        void AfterUseSilentRegistryFile(InitParameters createdParams);
        
        bool OnContinueCheckUserRights();
        /// <summary>
        /// The host fills a dictionary keyed by privilege Guid; the out parameter must be assigned,
        /// even if only to an empty dictionary.
        /// </summary>
        void ProvideAdditionalPrivilegeChecks(out Dictionary<Guid, bool> additionalRight);
        /// <summary>
        /// Receives the same kind of Guid-to-bool map, holding the privileges that failed.
        /// </summary>
        bool OnContinueAdditionalPrivilegeCheckFailed(Dictionary<Guid, bool> failedPrivilges);
        void AdditionalPrivilegeCheckPassed();
        
        /// <summary>
        /// The host must assign the solution to process through the out parameter.
        /// </summary>
        void BeforeSolutionProcessing(out MsCrmExportedSolution target);
        /// <summary>
        /// global:: stops CrmDataProvider from resolving to ALVORIA.CrmDataProvider, which name
        /// lookup from this namespace would find first.
        /// </summary>
        bool OnSolutionProcessingFailed(MsCrmExportedSolution target, global::CrmDataProvider.CRMWebService.ImportJob errorOccured);
        
        void OnChangeSiteMap(SiteMap inSiteMap);
        bool OnContinueRetrieveSitemap();
        /// <summary>
        /// The failed import job is passed in so the bool answer can depend on it.
        /// </summary>
        bool OnContinueChangeSiteMapFailedRequest(global::CrmDataProvider.CRMWebService.ImportJob errorOccured);

        bool OnContinueIISSiteInstallation(IISSiteCreationContainer currentSite);
        /// <summary>
        /// currentSite is an out parameter, so it must be assigned even when the method returns
        /// false.
        /// </summary>
        bool OnContinueRetryIISSiteInstallation(out IISSiteCreationContainer currentSite, Exception errorOccured);
        bool OnContinueIISSiteInstallationFailed(IISSiteCreationContainer currentSite);
        /// <summary>
        /// Returns the port number as an Int32.
        /// </summary>
        Int32 OnIISSiteRequestApplicationPort();
        void OnIISSetupFinished();
        
        void OnSettingsEntityCreated(SettingsEntity inSettings);
        void OnSettingsEntityCreateFailed();

        void BeforeLaunchConfig();
        /// <summary>
        /// Gets the path that was not found and must assign a replacement path through the out
        /// parameter.
        /// </summary>
        void OnConfigurationNotFound(string configLauncheLocation, out string overrideConfigLauncherLocation);
        void OnLaunchConfigFailed(string configLocation);
        void AfterLaunchConfig();
        
        void OnStartTaskSchedulerFailed();
        void OnScheduledTaskCreationFailed(ScheduledTaskInfoContainer inTaskInfo, Exception ex);
        void OnScheduledTaskCreationSuccess(ScheduledTaskInfoContainer inTaskInfo);
        void OnSolutionVersionInfo(SolutionVersionInfo inSVI);
    }
}
