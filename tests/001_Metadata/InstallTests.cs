namespace Suite.Tests.Metadata
{
    using System;
    using System.Drawing;
    using System.IO;
    using ALVORIA.CrmDataProvider.PerfectCoding;
    using ALVORIA.CrmDataProvider;
    using ALVORIA.CrmDataProvider.Crm5.Solutions;
    using ALVORIA.CrmDataProvider.DPController;
    using ALVORIA.CrmDataProvider.InstallFramework;
    using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
    using ALVORIA.CrmDataProvider.InstallFramework.TemplateClasses;
    using ALVORIA.CrmDataProvider.Titan.Settings;
    using Xunit;

    /// <summary>DP7: the install framework installs and uninstalls a product's handler against the in-memory CRM.</summary>
    public class InstallTests
    {
        /// <summary>The product's part: its install-status handler, installer and uninstaller.</summary>
        private sealed class Product : DefaultInstallStatus
        {
            public string Folder;
            public int? Installed;

            public override Image OnRequestProductLogo() { return null; }
            public override void OnLaunchConfigurationEvent(string inOrganisationName) { }
            public override void OnLaunchInstallationEvent(string inOrganizationName) { Installed = InstallManager.Instance.Install(new Installer { Product = this, Organization = inOrganizationName }); }
            public override void OnLaunchUnInstallationEvent() { }
            public override void OnLaunchReInstallationEvent(string inOrganizationName) { }
            public override string OnRetrieveLicenseManagerLaunchPathEvent() { return null; }
        }

        private sealed class Installer : DefaultInstaller
        {
            public Product Product;
            public string Organization;

            public override DefaultInstallContainer StartInstallation()
            {
                var container = new DefaultInstallContainer
                {
                    InstallProduct = eProduct.Titan, InstallProductType = eProductType.standAloneClient,
                    PresetInstallationOrganizationName = Organization, InstallLocation = Product.Folder, RunsAsAdministrativeUser = true,
                };
                container.SecurityRolesToApplyToAllUsers.Clear();
                container.RequiredSolutions.Add(new RequiredSolutionInfoContainer { SolutionFile = "AlvoriaTitan.zip", RequiredForConnectionType = RequiredSolutionInfoContainer.eCrmConnection.crmStandard });
                return container;
            }

            public override bool OnContinueRetrieveSitemap() { return false; }
        }

        [Fact]
        public void Product_IsInstalled()
        {
            var conn = MetaCrm.Connect(MetaCrm.Administered("systemuser", "role", "rolerelatedentity", "licenseentity", "configurationentity"));
            string profile = conn.RegistryRoot;
            ManagedConnection.GetManagedConnection(eProduct.Titan, eProductType.standAloneClient, profile);
            DPRegistryController.ofl(profile);
            // what the product's setup leaves: its folder with the solutions, named in the application key
            var product = new Product { Folder = Path.GetDirectoryName(SolutionTests.SolutionZip("AlvoriaTitan", "1.0.0.0")) };
            SolutionTests.SolutionZip("rollup4_managed", "1.0.0.0", product.Folder);
            foreach (var type in new[] { eProductType.server, eProductType.standAloneClient })
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(DPRegistryController.ApplicationRegistryRootByProduct(eProduct.Titan, type)).SetValue("InstallationPath", product.Folder);

            // the installer switches the process-wide debugger on into its own file: put it back afterwards
            string debugFile = Debugger.UserDebugger.DebugFileName;
            try
            {
                product.OnLaunchInstallationEvent(conn.InitParameters.OrganisationName);
            }
            finally
            {
                Debugger.DebuggingIsActive = false;
                Debugger.UserDebugger.DebugFileName = debugFile;
            }

            Assert.Equal(0, product.Installed);
            Assert.NotNull(SettingsEntity.RetrieveSettingsEntity(eProduct.Titan, eProductType.server, conn, true));
            Assert.Equal("1.0.0.0", MsCrmLiveSolution.RetrieveLatestSolutions("AlvoriaTitan", conn).Version);
        }
    }
}
