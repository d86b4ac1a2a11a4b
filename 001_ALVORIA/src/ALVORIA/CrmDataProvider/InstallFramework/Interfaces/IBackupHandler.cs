/*
 * Backup callbacks that extend IOrganizationBrowser: one at start that returns a backup container,
 * a bool question before custom actions, and a finish signal.
 */
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;

namespace ALVORIA.CrmDataProvider.InstallFramework.Interfaces
{
    public interface IBackupHandler : IOrganizationBrowser
    {
        DefaultBackupContainer OnApplicationBackupStart();

        bool OnContinueCustomBackupActionRequest();

        void OnBackupFinished();
    }
}
