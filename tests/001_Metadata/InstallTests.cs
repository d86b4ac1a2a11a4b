namespace Suite.Tests.Metadata
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using ALVORIA.CrmDataProvider.Forms;
    using ALVORIA.CrmDataProvider.PerfectCoding;
    using ALVORIA.CrmDataProvider;
    using ALVORIA.CrmDataProvider.Crm5.Solutions;
    using ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap;
    using ALVORIA.CrmDataProvider.DPController;
    using ALVORIA.CrmDataProvider.InstallFramework;
    using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
    using ALVORIA.CrmDataProvider.InstallFramework.TemplateClasses;
    using ALVORIA.CrmDataProvider.Titan.Settings;
    using Microsoft.Win32;
    using Xunit;
    using static Suite.Tests.Private;

    /// <summary>The 001 install-status window installs and uninstalls a product's handler against the in-memory CRM.</summary>
    /// <remarks>Runs after every other class (collections run by name): once the window has closed, HTTP requests of this
    /// process can stall under Mono for a minute and more, and the SharePoint tests then time out.</remarks>
    [Collection("Window of the product's setup")]
    public class InstallTests
    {
        /// <summary>The product's part: its install-status handler, installer and uninstaller.</summary>
        private sealed class Product : DefaultInstallStatus
        {
            public string Folder;
            public int? Installed;
            public DefaultUninstallContainer Uninstalling;
            public bool FailUninstall, UninstallFailed;

            public InstallStatus Window { get { return (InstallStatus)createdForm; } }
            public override Image OnRequestProductLogo() { return null; }
            public override void OnLaunchConfigurationEvent(string inOrganisationName) { }
            public override void OnLaunchInstallationEvent(string inOrganizationName) { Installed = InstallManager.Instance.Install(new Installer { Product = this, Organization = inOrganizationName }); }
            public override void OnLaunchUnInstallationEvent()
            {
                if (FailUninstall)
                {
                    UninstallFailed = true;
                    throw new IOException("The product's folder is in use.");
                }
                InstallManager.Instance.Uninstall(new Remover { Product = this });
            }
            public override void OnLaunchReInstallationEvent(string inOrganizationName) { }
            public override string OnRetrieveLicenseManagerLaunchPathEvent() { return null; }
        }

        private sealed class Installer : DefaultInstaller
        {
            public Product Product;
            public string Organization;
            public eProductType Type = eProductType.server;

            public override DefaultInstallContainer StartInstallation()
            {
                var container = new DefaultInstallContainer
                {
                    InstallProduct = eProduct.Titan, InstallProductType = Type,
                    PresetInstallationOrganizationName = Organization, InstallLocation = Product.Folder, RunsAsAdministrativeUser = true,
                };
                container.SecurityRolesToApplyToAllUsers.Clear();
                container.RequiredSolutions.Add(new RequiredSolutionInfoContainer { SolutionFile = "AlvoriaTitan.zip", RequiredForConnectionType = RequiredSolutionInfoContainer.eCrmConnection.crmStandard });
                return container;
            }

            public override bool OnContinueRetrieveSitemap() { return false; }
        }

        private sealed class Remover : DefaultUninstall
        {
            public Product Product;

            public override string ApplicationPath { get { return Product.Folder; } }
            public override DefaultUninstallContainer OnApplicationUninstallStart()
            {
                Product.Uninstalling = new DefaultUninstallContainer { UnInstallProduct = eProduct.Titan, UnInstallProductType = eProductType.server };
                Product.Uninstalling.RemoveSolutions.Add("AlvoriaTitan");
                return Product.Uninstalling;
            }

            public override void OnRemoveSiteMap(SiteMap inSiteMap) { }
        }

        /// <summary>The product's setup, the program that shows the install-status window of the product's handler.</summary>
        private static Product setupProduct;

        private static void Main()
        {
            // Mono marshals every WinForms synchronization context through one control made on the first thread that
            // used one (an earlier test's); the setup's thread takes it over while it runs, as a program's one UI thread has it
            var marshaling = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static);
            object earlier = marshaling.GetValue(null);
            var control = new Control();
            control.CreateControl();
            marshaling.SetValue(null, control);
            try
            {
                Application.Run(setupProduct.CreateInstallStatusWindow(eProduct.Titan, true));
            }
            finally
            {
                marshaling.SetValue(null, earlier);
            }
        }

        /// <summary>Runs the call on the thread of the control's window: Mono's Invoke runs it on the caller's thread while the dialog's window is still being made.</summary>
        private static T Ui<T>(Control inControl, Func<T> inCall) { return (T)inControl.EndInvoke(inControl.BeginInvoke(inCall)); }

        /// <summary>The window's one organization once the window is no longer busy (its control box is back) and shows the state asked for.</summary>
        private static ListViewItem WaitForOrganization(InstallStatus inWindow, Form[] inShownBefore, Func<ListViewItem, bool> inState, bool inConfirm = false)
        {
            var list = Field<ListView>(inWindow, "lviOrganizations");
            for (int i = 0; i < 600; i++, Thread.Sleep(100))
            {
                // the window first asks to confirm the connection: the user takes the saved profile
                foreach (var login in Application.OpenForms.OfType<LoginFormCRM5>().Except(inShownBefore).Where(f => f.Visible && f.IsHandleCreated).ToList())
                    Ui(login, () => Click(Field<object>(login, "ucConnectionControl1"), "btnSTDConnect_Click"));
                // the user confirms the question asked; any other message fails the test instead of leaving it waiting
                var other = Application.OpenForms.Cast<Form>().Except(inShownBefore).FirstOrDefault(f => f.Visible && f.IsHandleCreated && f.GetType().Name == "MessageBoxForm");
                if (other != null && inConfirm)
                {
                    Ui(other, () => other.DialogResult = DialogResult.Yes);
                    inConfirm = false;
                }
                else if (other != null)
                {
                    string text = other.Text + ": " + (other.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(other));
                    Ui(other, () => other.DialogResult = DialogResult.Cancel);
                    throw new InvalidOperationException(text);
                }
                var item = Ui(inWindow, () => inWindow.ControlBox ? list.Items.Cast<ListViewItem>().FirstOrDefault() : null);
                if (item != null && inState(item)) return item;
            }
            throw new TimeoutException("the organization list did not show the expected state");
        }

        [Fact]
        public void ScheduledTask_ThatCannotBeCreated_IsReportedAsFailed()
        {
            var task = new ScheduledTaskInfoContainer { TaskName = "Alvoria " + Guid.NewGuid().ToString("N"), RelativeTaskExecuteableLocation = "purge.exe", RelativeTaskWorkFolderLocation = "." };
            InstallManager.CreateScheduledTask(task, Path.GetTempPath());

            // a reinstall meets the task of the first install: the scheduler refuses a second task of that name
            Assert.Throws<ArgumentException>(() => InstallManager.CreateScheduledTask(task, Path.GetTempPath()));
        }

        [Fact]
        public void SolutionOnlyProduct_IsInstalledIntoThePresetOrganization()
        {
            var conn = MetaCrm.Connect(MetaCrm.Administered("systemuser", "role", "rolerelatedentity", "licenseentity", "configurationentity"));
            var product = new Product { Folder = Path.GetDirectoryName(SolutionTests.SolutionZip("AlvoriaTitan", "1.0.0.0")) };
            var key = Registry.CurrentUser.CreateSubKey(DPRegistryController.ApplicationRegistryRootByProduct(eProduct.Titan, eProductType.solution));
            key.SetValue("InstallationPath", product.Folder);
            key.SetValue(RegKeys.profileKeyName, conn.RegistryRoot);

            string debugFile = Debugger.UserDebugger.DebugFileName;
            try
            {
                Assert.Equal(0, InstallManager.Instance.Install(new Installer { Product = product, Organization = conn.InitParameters.OrganisationName, Type = eProductType.solution }));
                Assert.Equal("1.0.0.0", MsCrmLiveSolution.RetrieveLatestSolutions("AlvoriaTitan", conn).Version);
            }
            finally
            {
                Debugger.DebuggingIsActive = false;
                Debugger.UserDebugger.DebugFileName = debugFile;
            }
        }

        [Fact]
        public void Product_IsInstalledFromTheInstallStatusWindow_AndTheUninstallOfANonInteractiveSessionKeepsIt()
        {
            var conn = MetaCrm.Connect(MetaCrm.Administered("systemuser", "role", "rolerelatedentity", "licenseentity", "configurationentity"));
            string profile = conn.RegistryRoot;
            ManagedConnection.GetManagedConnection(eProduct.Titan, eProductType.server, profile);
            // what the product's setup leaves: its folder with the solutions, named in the application keys with the active profile
            var product = new Product { Folder = Path.GetDirectoryName(SolutionTests.SolutionZip("AlvoriaTitan", "1.0.0.0")) };
            SolutionTests.SolutionZip("rollup4_managed", "1.0.0.0", product.Folder);
            foreach (var type in new[] { eProductType.server, eProductType.standAloneClient })
            {
                var key = Registry.CurrentUser.CreateSubKey(DPRegistryController.ApplicationRegistryRootByProduct(eProduct.Titan, type));
                key.SetValue("InstallationPath", product.Folder);
                key.SetValue(RegKeys.profileKeyName, profile);
            }

            // the installer switches the process-wide debugger on into its own file: put it back afterwards
            string debugFile = Debugger.UserDebugger.DebugFileName;
            bool throwOnException = Debugger.ThrowOnException;
            var proxy = System.Net.WebRequest.DefaultWebProxy;
            var shownBefore = Application.OpenForms.Cast<Form>().ToArray();
            var setup = new Thread(() => AppDomain.CurrentDomain.ExecuteAssembly(typeof(InstallTests).Assembly.Location));
            setup.SetApartmentState(ApartmentState.STA);
            try
            {
                setupProduct = product;
                setup.Start();
                while (product.Window == null || !product.Window.IsHandleCreated) Thread.Sleep(100);
                var window = product.Window;

                var listed = WaitForOrganization(window, shownBefore, item => true);
                Assert.NotEqual(0, listed.ImageIndex);
                Ui(window, () => { listed.Selected = true; return Call(window, "btnInstallUninstall_Click", Field<Button>(window, "btnInstall"), EventArgs.Empty); });
                listed = WaitForOrganization(window, shownBefore, item => item.ImageIndex == 0);
                Assert.Equal(0, product.Installed);
                Assert.Equal("1.0.0.0", MsCrmLiveSolution.RetrieveLatestSolutions("AlvoriaTitan", conn).Version);

                // the user uninstalls and confirms: Mono reports every session as non-interactive, and a
                // silent uninstall stops before it connects, so the product stays
                // the first click only drops the row Mono still holds as selected from before the reload
                Ui(window, () => listed.Selected = true);
                Ui(window, () => listed.Selected = true);
                window.BeginInvoke((Action)(() => Call(window, "btnInstallUninstall_Click", Field<Button>(window, "btnInstall"), EventArgs.Empty)));
                Assert.Equal(0, WaitForOrganization(window, shownBefore, item => product.Uninstalling != null, true).ImageIndex);
                Assert.Equal(new[] { conn.InitParameters.OrganisationName }, product.Uninstalling.LimitUninstallToOrganisations);
                Assert.NotNull(SettingsEntity.RetrieveSettingsEntity(eProduct.Titan, eProductType.server, conn, true));

                // the product's uninstaller fails, the error not thrown on: the window leaves its wait state, and can be used and closed again
                Debugger.ThrowOnException = false;
                product.FailUninstall = true;
                listed = WaitForOrganization(window, shownBefore, item => true);
                Ui(window, () => listed.Selected = true);
                Ui(window, () => listed.Selected = true);
                window.BeginInvoke((Action)(() => Call(window, "btnInstallUninstall_Click", Field<Button>(window, "btnInstall"), EventArgs.Empty)));
                Assert.Equal(0, WaitForOrganization(window, shownBefore, item => product.UninstallFailed, true).ImageIndex);
                // Mono leaves the window disabled after the connection dialog another thread showed over it
                Ui(window, () => { window.Enabled = true; window.Close(); return 0; });
                Assert.True(setup.Join(TimeSpan.FromSeconds(30)));
            }
            finally
            {
                Debugger.DebuggingIsActive = false;
                Debugger.ThrowOnException = throwOnException;
                Debugger.UserDebugger.DebugFileName = debugFile;
                // the connection of the window sets the process-wide proxy from its profile
                System.Net.WebRequest.DefaultWebProxy = proxy;
            }
        }
    }
}
