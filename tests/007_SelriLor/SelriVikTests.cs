namespace Suite.Tests.SelriLor
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using ALVORIA.CrmDataProvider.DPController;
    using ALVORIA.CrmDataProvider.Helper;
    using ALVORIA.CrmDataProvider.Titan.Settings;
    using global::SelriLor;
    using Configuration = global::SelriLor.Helper.Configuration;
    using EventLogger = global::SelriLor.Helper.EventLogger;
    using Microsoft.Win32;
    using Microsoft.Xrm.Sdk;
    using Microsoft.Xrm.Sdk.Query;
    using Microsoft.Xrm.Tooling.Connector;
    using Xunit;
    using static Suite.Tests.Private;

    /// <summary>The service's timer tick works off the queued job over the in-memory CRM.</summary>
    public class SelriVikTests : IDisposable
    {
        private const string Numbers = "irvsd_telefonnyie_nomera";
        private readonly string root = Path.Combine(Path.GetTempPath(), "sv1-" + Guid.NewGuid().ToString("N"));
        private readonly string profile = @"Software\ALVORIA\CrmDataProvider\Profiles\SV1" + Guid.NewGuid().ToString("N");
        private readonly InMemoryOrganizationService store;

        private static string Hidden(int id) { return HiddenStrings.Placeholder.For(id); }

        public SelriVikTests()
        {
            Directory.CreateDirectory(root);
            string data = Path.Combine(root, "crm.json");
            store = InMemoryOrganizationService.Connect(data, "svc");
            using (var key = Registry.CurrentUser.CreateSubKey(profile))
            {
                key.SetValue("ToolingConnectionEnabled", "True");
                key.SetValue("ToolingConnectionString", "DataFile=" + data + ";Username=svc");
                key.SetValue("OrganisationName", "phones");
                key.SetValue("CrmDiscoveryName", "crm.example");
            }
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(root, "events"));
            // The settings of the service's own worker: the phone fields of a contact.
            var product = store.Create(new Entity(Hidden(-1282551206)) { [Hidden(-1282548681)] = "Northwind Phone Number - TIUpdate", [Hidden(-1282551270)] = Hidden(-1282916671) });
            store.Create(new Entity(Hidden(-1282548236)) { [Hidden(-1282548650)] = product, [Hidden(-1282548681)] = "irvsd_settings",
                [Hidden(-1282548300)] = "<settings><contact><searchphonefields>telephone1,mobilephone</searchphonefields></contact></settings>" });
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            Registry.CurrentUser.DeleteSubKeyTree(profile, false);
            Registry.LocalMachine.DeleteSubKeyTree(DPRegistryController.ApplicationRegistryRootByProduct(eProduct.TitanTFM, eProductType.TitanServerModule), false);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        private static void Call(SelriVik service, string method, params object[] args)
        {
            typeof(SelriVik).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }

        /// <summary>Queues the job as the setup screen does (Configuration.Save under the service's root), starts the
        /// service, lets its first tick run and stops it.</summary>
        private void RunQueued(bool deleteExistingInfo, Dictionary<string, List<string>> toRemove, bool pickup = false, Func<bool> until = null)
        {
            DPRegistryController.Product = eProduct.TitanTFM;
            DPRegistryController.ProductType = eProductType.TitanServerModule;
            new Configuration
            {
                InitParameters = new InitParameters(profile), LogFilePath = root, DeleteExistingInfo = deleteExistingInfo,
                ConfigToAdd = new Dictionary<string, List<string>> { { "contact", new List<string> { "telephone1", "mobilephone" } } },
                ConfigToRemove = toRemove, PickupOnExistingData = pickup
            }.Save();
            Assert.NotEmpty(SelriVik.ActiveService);

            var service = new SelriVik();
            Call(service, "OnStart", new object[] { new string[0] });
            for (int i = 0; i < 120 && !string.IsNullOrEmpty(SelriVik.ActiveService) && !(until?.Invoke() ?? false); i++)
                Thread.Sleep(500);
            Call(service, "OnStop");
        }

        private string[] Rows()
        {
            return store.RetrieveMultiple(new QueryExpression(Numbers) { ColumnSet = new ColumnSet("irvsd_entityid", "irvsd_phonenumber") }).Entities
                .Select(r => r.GetAttributeValue<string>("irvsd_entityid") + "=" + r.GetAttributeValue<string>("irvsd_phonenumber")).OrderBy(s => s).ToArray();
        }

        private Guid Row(string entity, string phone)
        {
            var id = Guid.NewGuid();
            store.Create(new Entity(Numbers) { ["irvsd_entitynaimenovaniie"] = entity, ["irvsd_entityid"] = id.ToString(), ["irvsd_tiid"] = "telephone1", ["irvsd_phonenumber"] = phone });
            return id;
        }

        [Fact]
        public void Tick_TakesTheQueuedJob_RebuildsThePhoneRows_LogsItsSummary_AndEmptiesTheQueue()
        {
            var ids = new[] { "030 1234", "9161234567", "+49 40 55" }.Select((phone, i) => store.Create(new Entity("contact") { ["lastname"] = "C" + i, ["telephone1"] = phone })).ToArray();
            store.Create(new Entity("contact") { ["lastname"] = "No phone" });
            Row("contact", "stale");

            RunQueued(true, new Dictionary<string, List<string>>());

            Assert.Empty(SelriVik.ActiveService);
            Assert.Equal(new[] { ids[0] + "=030 1234", ids[1] + "=79161234567", ids[2] + "=+49 40 55" }.OrderBy(s => s), Rows());
            Assert.Contains(new EventLogger("SelriLor").Events, e => e.Message.Contains("work summary") && e.Message.Contains("contact\t3 : 3"));
        }

        [Fact]
        public void WithoutFullDelete_OnlyTheRowsOfTheEntitiesToRemoveAreBulkDeleted_NamesInAnyCase()
        {
            var contact = store.Create(new Entity("contact") { ["lastname"] = "C", ["mobilephone"] = "030 99" });
            Row("account", "gone");
            var lead = Row("lead", "kept");

            RunQueued(false, new Dictionary<string, List<string>> { { "Account", new List<string> { "telephone1" } } });

            Assert.Equal(new[] { contact + "=030 99", lead + "=kept" }.OrderBy(s => s), Rows());
        }

        /// <summary>A run that fails (the organization cannot be reached), errors not thrown on: the error is logged, the
        /// service is idle again and the job stays queued for the next tick.</summary>
        [Fact]
        public void FailedRun_IsLogged_AndTheJobStaysQueued()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(profile, true))
                key.SetValue("ToolingConnectionString", "DataFile=" + Path.Combine(root, "missing", "crm.json") + ";Username=svc");
            bool throwOnException = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException;
            ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException = false;
            try
            {
                RunQueued(true, new Dictionary<string, List<string>>(),
                    until: () => new EventLogger("SelriLor").Events.Any(e => e.EntryType == System.Diagnostics.EventLogEntryType.Error && e.Message.Contains("Error in timer")));
            }
            finally { ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException = throwOnException; }

            Assert.NotEmpty(SelriVik.ActiveService);
            Assert.Equal(Configuration.eServiceState.idle, SelriVik.ServiceStatus);
        }

        /// <summary>A run stopped after the first of three cached contacts is picked up: the ids come from the dump file
        /// and the resume value as the service wrote them, so only the other two are saved, and both are cleared at the end.</summary>
        [Fact]
        public void Pickup_ResumesAnInterruptedRun_FromTheCachedIdsAfterTheSavedCount()
        {
            var ids = new[] { "030 1", "030 2", "030 3" }.Select((phone, i) => store.Create(new Entity("contact") { ["lastname"] = "C" + i, ["telephone1"] = phone })).ToList();
            store.Create(new Entity("contact") { ["lastname"] = "Added later", ["telephone1"] = "030 4" });
            string app = DPRegistryController.ApplicationRegistryRootByProduct(eProduct.TitanTFM, eProductType.TitanServerModule);
            string dump = Path.Combine(root, "Data", "Data.bin");
            Directory.CreateDirectory(Path.GetDirectoryName(dump));
            Serialization.Serialize(dump, new Dictionary<string, List<Guid>> { { "contact", ids } });
            using (var key = Registry.LocalMachine.CreateSubKey(app))
            {
                key.SetValue("InstallationPath", root);
                key.SetValue("ProcessNextAfterFetchphones", "contact : Progress : 1");
            }

            RunQueued(false, new Dictionary<string, List<string>>(), pickup: true);

            Assert.Equal(new[] { ids[1] + "=030 2", ids[2] + "=030 3" }.OrderBy(s => s), Rows());
            Assert.False(File.Exists(dump));
            Assert.Equal("", Registry.LocalMachine.OpenSubKey(app).GetValue("ProcessNextAfterFetchphones"));
        }

        /// <summary>The setup screen's page takes the job's batch size (250, as the screen sets it) and reads as unchanged.</summary>
        [Fact]
        public void SetupPage_LoadsTheJob_WithItsBatchSize_AndNoUnsavedChange()
        {
            using (var setup = new PelveTix.Controls.ucServiceSetup())
            {
                setup.LoadConfig(new Configuration());
                Assert.Equal(250, Field<System.Windows.Forms.NumericUpDown>(setup, "updBatchSize").Value);
                Assert.False(setup.HasChanged);
            }
        }
    }
}
