/*
 * Callbacks for an uninstall. They cover an upgrading uninstall that lists organizations with
 * settings, and a removing uninstall with start and finish. They also cover configuration
 * launches, both global and per organization, removal of the site map, and requests to delete the
 * settings entity and solutions. OnContinue methods return a bool answer, and out parameters let
 * the implementer override a launcher path. The DefaultUninstallContainer type returned at start
 * is also passed to the finish and delete-solution callbacks.
 */
using System;

using ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
using ALVORIA.CrmDataProvider.Titan.Settings;

using Microsoft.Xrm.Sdk.Discovery;

namespace ALVORIA.CrmDataProvider.InstallFramework.Interfaces
{
    public interface IUninstallHandler
    {
        /// <summary>
        /// This is read-only; implementers provide a getter only.
        /// </summary>
        String ApplicationPath
        {
            get;
        }

        DefaultUninstallContainer OnApplicationUninstallStart();
        bool OnContinueUpgradingUninstallListOrganizationsRequest();
        void OnUpgradingUninstallOrganizationHasSettings(OrganizationDetail inOrganization, SettingsEntity inSettingsEntity);

        void OnRemoveUninstallOrganizationHasSettings(OrganizationDetail inOrganization, SettingsEntity inSettingsEntity);

        /// <summary>
        /// This matches IOrganizationBrowser's member by signature, but this interface does not
        /// extend that one.
        /// </summary>
        void NoOrganizationsFound();

        void OnUpgradingUninstallFinished();

        void BeforeLaunchConfig();
        /// <summary>
        /// The out parameter must be assigned before returning.
        /// </summary>
        void OnConfigurationNotFound(string configLauncheLocation, out string overrideConfigLauncherLocation);
        void OnLaunchConfigFailed(string configLocation);
        void AfterLaunchConfig();

        void BeforeLaunchConfigForOrganization(OrganizationDetail inOrganization);
        /// <summary>
        /// This is the per-organization form of the call above; the out path must likewise be
        /// assigned.
        /// </summary>
        void OnConfigurationNotFoundForOrganization(OrganizationDetail inOrganization, string configLauncheLocation, out string overrideConfigLauncherLocation);
        void OnLaunchConfigFailedForOrganization(OrganizationDetail inOrganization, string configLocation);
        void AfterLaunchConfigForOrganization(OrganizationDetail inOrganization);

        bool OnContinueRetrieveSitemap();
        void OnRemoveSiteMap(SiteMap inSiteMap);
        /// <summary>
        /// global:: stops CrmDataProvider from resolving to ALVORIA.CrmDataProvider.
        /// </summary>
        bool OnContinueRemoveSiteMapFailedRequest(global::CrmDataProvider.CRMWebService.ImportJob errorOccured);

        void OnRemoveUninstallStart();

        void OnRemoveUninstallFinish(DefaultUninstallContainer inDefaultUninstallContainer);

        bool OnContinueRemoveSettingsEntityRequest();

        /// <summary>
        /// Receives the organization, the solution and the uninstall container together, so one
        /// answer can depend on all three.
        /// </summary>
        bool OnContinueDeleteSolutionRequest(OrganizationDetail inOrganization, global::CrmDataProvider.CRMWebService.Solution inSolution, DefaultUninstallContainer inDefaultUninstallContainer);
    }
}
