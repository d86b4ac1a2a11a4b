/*
 * Upgrade callbacks that extend IOrganizationBrowser. Two IIS members repeat IInstallHandler's
 * signatures exactly, so a class implementing both interfaces needs only one method for each.
 */
using System;

using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;

namespace ALVORIA.CrmDataProvider.InstallFramework.Interfaces
{
    public interface IUpgradeHandler : IOrganizationBrowser
    {
        DefaultInstallContainer OnApplicationUpgradeStart();

        bool OnContinueCustomUpgradeActionRequest();

        void OnUpgradeFinished();

        bool OnContinueIISSiteInstallation(IISSiteCreationContainer currentSite);
        Int32 OnIISSiteRequestApplicationPort();
    }
}
