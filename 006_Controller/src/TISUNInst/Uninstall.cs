using ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap;
using ALVORIA.CrmDataProvider.InstallFramework;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
using ALVORIA.CrmDataProvider.InstallFramework.TemplateClasses;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace TISUNInst
{
    /// <summary>
    /// The uninstaller of the telephony configuration for the 001 install framework: StartUninstall
    /// hands it to the InstallManager, which asks it for its container.
    /// </summary>
    public class Uninstall : DefaultUninstall
    {
        private string applicationPath;

        public override string ApplicationPath { get { return applicationPath; } }

        public void StartUninstall(string inApplicationPath)
        {
            applicationPath = inApplicationPath;
            InstallManager.Instance.Uninstall(this);
        }

        public override DefaultUninstallContainer OnApplicationUninstallStart()
        {
            return new DefaultUninstallContainer { UnInstallProduct = eProduct.CTI4CRM, UnInstallProductType = eProductType.server, ApplicationPath = applicationPath };
        }

        /// <summary>The configuration adds no site map entries, so none are removed.</summary>
        public override void OnRemoveSiteMap(SiteMap inSiteMap)
        {
        }
    }
}
