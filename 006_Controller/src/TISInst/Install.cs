using ALVORIA.CrmDataProvider.InstallFramework;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
using ALVORIA.CrmDataProvider.InstallFramework.TemplateClasses;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace TISInst
{
    /// <summary>
    /// The installer of the telephony configuration for the 001 install framework: StartInstall
    /// hands it to the InstallManager, which asks it for its container.
    /// </summary>
    public class Install : DefaultInstaller
    {
        private string installLocation;

        public int StartInstall(string inInstallLocation)
        {
            installLocation = inInstallLocation;
            return InstallManager.Instance.Install(this);
        }

        public override DefaultInstallContainer StartInstallation()
        {
            return new DefaultInstallContainer { InstallProduct = eProduct.CTI4CRM, InstallProductType = eProductType.server, InstallLocation = installLocation };
        }
    }
}
