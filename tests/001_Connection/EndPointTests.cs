using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml.Linq;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.ADFS;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.UserControls;
using Microsoft.Win32;
using Xunit;

namespace Suite.Tests.Connection
{
    [Collection("Connection")]
    public class EndPointTests
    {
        private const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

        [Fact]
        public void FailedEndPointDialog_TryUri_ListsTheUnreachableAddress_AndAsksAgain()
        {
            var parameters = new InitParameters { OrganisationName = "sales", CrmConnectionType = Definitions.eCrmConnectionType.crmStandard };
            var form = (FrmFailedCrmEndPoint)Activator.CreateInstance(typeof(FrmFailedCrmEndPoint), Any, null,
                new object[] { new List<string> { "https://crm.invalid/a", "https://crm.invalid/b" }, null, parameters }, null);
            using (form)
            {
                form.Show();
                var address = (TextBox)typeof(FrmFailedCrmEndPoint).GetField("txtOrgName", Any).GetValue(form);
                var urls = (ListBox)typeof(FrmFailedCrmEndPoint).GetField("lbUrls", Any).GetValue(form);
                address.Text = "127.0.0.1:1";
                typeof(FrmFailedCrmEndPoint).GetMethod("txtOrgName_Leave", Any).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Equal("https://127.0.0.1:1", address.Text);

                typeof(FrmFailedCrmEndPoint).GetMethod("btnCheck_Click", Any).Invoke(form, new object[] { null, EventArgs.Empty });

                Assert.Null(form.FinalCrmUrl);
                Assert.Equal(new object[] { "https://crm.invalid/b", "https://127.0.0.1:1/XRMServices/2011/Organization.svc/web" }, urls.Items.Cast<object>());
                Assert.Equal("RetryAgainMessage", ((Label)typeof(FrmFailedCrmEndPoint).GetField("lblMsg", Any).GetValue(form)).Text);
                Assert.Equal(string.Empty, address.Text);
            }
        }

        [Fact]
        public void OrganizationDiscovery_WhileTheCrmClientIsOffline_IsAskedOverTheChosenScheme()
        {
            // The Outlook CRM client, offline for this organization, as the client's registry values tell it.
            using (var offline = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\MSCRMClient"))
            {
                offline.SetValue("Create_favorites_ActiveX1", "Create_favorites_ActiveX1?2147749916");
                offline.SetValue("organization", "sales");
            }
            InitParameters.OnRetrieveOfflineProduct = () => ALVORIA.CrmDataProvider.Titan.Settings.eProductType.client;
            InitParameters.OnRetrieveOfflineOrgName = () => "sales";
            string log;
            try { log = DiscoveryLog(new InitParameters { CrmDiscoveryName = "crm.contoso.test", OrganisationName = "sales", CrmConnectionType = Definitions.eCrmConnectionType.crmStandard }); }
            finally
            {
                InitParameters.OnRetrieveOfflineProduct = null;
                InitParameters.OnRetrieveOfflineOrgName = null;
                Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Microsoft\MSCRMClient", false);
            }

            Assert.Contains("Discovery URI: http://localhost:2525/XRMServices/2011/Discovery.svc", log);
        }

        [Fact]
        public void OrganizationDiscovery_OfAnOffice365Profile_IsAskedOverHttpsAtTheDiscoveryServer()
        {
            string log = DiscoveryLog(new InitParameters { CrmDiscoveryName = "disco.crm.contoso.test", OrganisationName = "sales", IsMSO365 = true, CrmConnectionType = Definitions.eCrmConnectionType.crmLive });
            Assert.Contains("Discovery URI: https://disco.crm.contoso.test/XRMServices/2011/Discovery.svc", log);
        }

        /// <summary>Asks for the organizations with debugging on and returns what the debug log then holds.</summary>
        private static string DiscoveryLog(InitParameters parameters)
        {
            return DebugLog(() =>
            {
                try { new ALVORIA.CrmDataProvider.WebService.CrmService2011().CrmOrganisations(parameters); }
                catch (Exception) { }
            });
        }

        /// <summary>Runs inRun with debugging on and returns what the debug log then holds.</summary>
        internal static string DebugLog(Action inRun)
        {
            string folder = Path.Combine(Path.GetTempPath(), "debug-log-" + Guid.NewGuid().ToString("N"));
            string before = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebugFolderLocation;
            ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive = true;
            ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebugFolderLocation = folder;
            try { inRun(); }
            finally
            {
                ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive = false;
                ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebugFolderLocation = before;
            }

            return string.Concat(Directory.GetFiles(folder, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
        }

        [Fact]
        public void SaveAsNewProfile_BeforeAnyConnectionWasMade_WritesTheWholeProfile()
        {
            var parameters = new InitParameters { OrganisationName = "sales", ToolingConnectionEnabled = true, ToolingConnectionString = "DataFile=/tmp/x.json" };
            // As at a program's start: no connection and no registry controller yet (both put back after).
            FieldInfo connection = typeof(ManagedConnection).GetField("_connectionInstance", Any), registry = typeof(DPRegistryController).GetField("instance", Any);
            object[] before = { connection.GetValue(null), registry.GetValue(null) };
            connection.SetValue(null, null);
            registry.SetValue(null, null);

            string profile;
            try { profile = parameters.SaveAsNewProfile(DPRegistryController.ProfilesRegistryRoot, "Sales " + Guid.NewGuid()); }
            finally { connection.SetValue(null, before[0]); registry.SetValue(null, before[1]); }
            try
            {
                var stored = new InitParameters(profile);
                Assert.StartsWith("Sales ", stored.ProfileName);
                Assert.Equal("DataFile=/tmp/x.json", stored.ToolingConnectionString);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(profile, false);
            }
        }
        /// <summary>A self-signed certificate (CN=adfs.test), public part only.</summary>
        private const string Certificate = "MIICBDCCAW2gAwIBAgIUOmM5DnFbUuphIq7DWw+wEswsNuMwDQYJKoZIhvcNAQELBQAwFDESMBAGA1UEAwwJYWRmcy50ZXN0MB4XDTI2MTIxMzE2MjAyMFoXDTM2MTIxMDE2MjAyMFowFDESMBAGA1UEAwwJYWRmcy50ZXN0MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC6+yqIggylv9LAguKDcVYCPrbieOyFOn9p/EuAefIU2FlmChxUPOEO56aBwEfuZpxPrta2HW4UhvI/8ZWHrR2xtygkaBVV74hO29qUCL1IBc1bxzcTcdIC+yzg0YYwRYdtdb4JcSL8w5erBTqsKcNShGZh2Uylo56hUBYxFwC/XwIDAQABo1MwUTAdBgNVHQ4EFgQU36wOHN9N/w8DotnRa/8idL8yj0YwHwYDVR0jBBgwFoAU36wOHN9N/w8DotnRa/8idL8yj0YwDwYDVR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOBgQAdedMh9AGVI1UJbfk4enrs8Nf0kQ0rJYyxTrb9pi8hPsOJ/WY2CGu3LJic83uR3e2o1Wq3Cmr3Ai6PB51cRX8SWhmd2/x/l39jgBK2v1w0UDeXj2nyzohYXbwgh3ktj/4FGPJCx0kMj4zjPNkPSaVBjo2pgA/pXhIrME9qKtZ0Dw==";

        [Fact]
        public void AdfsConfiguration_SaveCertificate_WritesTheFederationMetadataOfTheSite()
        {
            string folder = Path.Combine(Path.GetTempPath(), "adfs-" + Guid.NewGuid().ToString("N"));
            string app = DPRegistryController.ApplicationRegistryRoot;
            Registry.CurrentUser.CreateSubKey(app).SetValue("InstallationPath", folder);
            var certificate = new X509Certificate2(Convert.FromBase64String(Certificate));
            try
            {
                using (var form = new ADFSConfiguration("https://app.contoso.test/"))
                {
                    form.Show();
                    typeof(ADFSConfiguration).GetMethod("CertificateBrowserControlOnCertificateSelected", Any).Invoke(form, new object[] { certificate });
                    // The save ends in a message box; it is closed once it shows.
                    var timer = new Timer { Interval = 100 };
                    timer.Tick += (s, e) => { foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Visible).ToList()) box.Close(); };
                    timer.Start();
                    try { typeof(ADFSConfiguration).GetMethod("UploadSaveCertButtonClick", Any).Invoke(form, new object[] { null, EventArgs.Empty }); }
                    finally { timer.Stop(); }

                    string file = Path.Combine(folder, "Federation Metadata", "Generated", "metadata.xml");
                    Assert.Equal(file, form.FederationMetadataXmlLocation);
                    XElement entity = XElement.Load(file);
                    Assert.Equal("https://app.contoso.test/", (string)entity.Attribute("entityID"));
                    Assert.Contains(Certificate, entity.Value);
                    Assert.Equal(3, entity.Descendants().Count(d => d.Name.LocalName == "ClaimType"));
                    Assert.Equal("https://app.contoso.test/FederationMetadata/2007-06/FederationMetadata.xml",
                        ((TextBox)typeof(ADFSConfiguration).GetField("localhostadresslabel", Any).GetValue(form)).Text);
                }
            }
            finally
            {
                Registry.CurrentUser.OpenSubKey(app, true).DeleteValue("InstallationPath");
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
        [Fact]
        public void LoginCache_SignedInForm_IsKeptHiddenAsTheCache()
        {
            var parameters = new InitParameters { CrmServerName = "crm.contoso.test", CrmDiscoveryName = "crm.contoso.test", OrganisationName = "sales", IsIFDConnected = true };
            LoginCacheProvider cache = LoginCacheProvider.Instance;
            cache.BuildWebControlCache(parameters);
            FrmLoginCache form = Application.OpenForms.OfType<FrmLoginCache>().Single(f => f.Visible);
            try
            {
                Assert.False(cache.IsWebControlCacheAlive);
                var browser = (CrmBrowserControl)typeof(FrmLoginCache).GetField("crmBrowserControl1", Any).GetValue(form);
                Assert.Equal(new Uri(parameters.AccessibleCrmServerNameWithOrganisation), browser.Url);

                browser.LoggedIn = true;
                typeof(FrmLoginCache).GetMethod("crmBrowserControl1_OnBrowserLogonFinished", Any).Invoke(form, new object[] { true });

                Assert.False(form.IsDisposed);
                Assert.False(form.Visible);
                Assert.True(cache.IsWebControlCacheAlive);
            }
            finally
            {
                typeof(LoginCacheProvider).GetMethod("CacheClosingRequest", Any).Invoke(cache, new object[] { form, EventArgs.Empty });
                form.Dispose();
            }
        }
    }
}
