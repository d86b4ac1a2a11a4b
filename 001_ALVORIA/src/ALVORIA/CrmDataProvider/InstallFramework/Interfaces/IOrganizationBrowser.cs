/*
 * Per-organization callbacks inherited by the backup and upgrade handlers. Each receives the
 * discovery SDK's OrganizationDetail and, where relevant, its settings entity, a connection or
 * solution version info.
 */
using ALVORIA.CrmDataProvider.Titan.Settings;

using Microsoft.Xrm.Sdk.Discovery;

namespace ALVORIA.CrmDataProvider.InstallFramework.Interfaces
{
    public interface IOrganizationBrowser
    {
        void OnOrganizationFoundForDeletion(OrganizationDetail inOrganization, ManagedConnection manageConnection);

        void OnOrganizationHasSettings(OrganizationDetail inOrganization, SettingsEntity inSettingsEntity);
        bool OnContinueOrganizationCreateSettingsRequest(OrganizationDetail inOrganization);
        void OnOrganizationSettingsCreated(OrganizationDetail inOrganization, SettingsEntity inSettingsEntity);

        void NoOrganizationsFound();

        bool OnContinueVerifySolutionsForOrganisation(OrganizationDetail inOrganization);

        /// <summary>
        /// This has the same name as IInstallHandler.OnSolutionVersionInfo but also takes the
        /// organization, so a class implementing both gets two overloads.
        /// </summary>
        void OnSolutionVersionInfo(OrganizationDetail inOrganization, SolutionVersionInfo inSVI);
    }
}
