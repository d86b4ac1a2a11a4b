using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.Interfaces;
using ALVORIA.CrmDataProvider.WebService;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Newtonsoft.Json.Linq;
using Xunit;
using Entity = Microsoft.Xrm.Sdk.Entity;

namespace Suite.Tests.Connection
{
    /// <summary>
    /// Through the program's own path: a saved profile -> InitParameters ->
    /// ManagedConnection -> CrmService2011 -> the tooling client over the stand-in's data file.
    /// </summary>
    [Collection("Connection")]
    public class ConnectionTests
    {
        [Fact]
        public void SavedProfile_Connects_AndWhoAmIAnswersTheProfileUser()
        {
            using (var org = new CrmOrg())
            {
                ManagedConnection mc = org.Connect();

                var who = (WhoAmIResponse)mc.CrmCommunicator.Execute(new WhoAmIRequest());
                Assert.Equal(CrmOrg.UserId, who.UserId);
                Assert.Equal(CrmOrg.UserId, mc.CrmCommunicator.GetCurrentCrmUser().UserId);
                Assert.True(mc.InitParameters.ConnectionSuccess);
                Assert.Equal(org.Name, mc.InitParameters.OrganisationName);
            }
        }

        [Fact]
        public void ProfileWhoseDataFileCannotBeOpened_FailsTheConnection()
        {
            using (var org = new CrmOrg())
            {
                org.SaveProfile("DataFile=" + Path.Combine(org.Root, "missing", "crm.json") + ";Username=CONTOSO\\ann");

                Assert.Throws<ArgumentException>(() => org.Connect());
            }
        }

        [Fact]
        public void ProfileWithAPasswordInItsConnectionString_ConnectsWithDebuggingOn_AndTheLogMasksThePassword()
        {
            using (var org = new CrmOrg())
            {
                org.SaveProfile("DataFile=" + org.DataFile + ";Username=CONTOSO\\ann;Password=Pa55word");
                string log = EndPointTests.DebugLog(() => org.Connect());
                Assert.Contains("Password=********", log);
                Assert.DoesNotContain("Pa55word", log);
            }
        }

        [Fact]
        public void IsolatedConnection_ConnectsWithTheCallersParameters_NotTheSavedProfile()
        {
            using (var saved = new CrmOrg())
            using (var other = new CrmOrg())
            {
                var parameters = new ALVORIA.CrmDataProvider.Helper.InitParameters(saved.Profile, false);
                parameters.ToolingConnectionString = "DataFile=" + other.DataFile + ";Username=CONTOSO\\ann";
                parameters.OrganisationName = other.Name;

                ManagedConnection mc = ManagedConnection.GetIsolatedManagedConnection(false, false, parameters);
                mc.CrmCommunicator.Create(new Entity("account") { ["name"] = "Contoso" });

                Assert.Single(other.Records("account"));
                Assert.Empty(saved.Records("account"));
            }
        }

        [Fact]
        public void RecordCreatedThroughTheCommunicator_ComesBackThroughFetchXml()
        {
            using (var org = new CrmOrg())
            {
                ICrmCommunication crm = org.Connect().CrmCommunicator;

                Guid id = crm.Create(new Entity("account") { ["name"] = "Contoso" });
                crm.Create(new Entity("account") { ["name"] = "Fabrikam" });
                string xml = crm.Fetch("<fetch><entity name='account'><attribute name='name'/><filter><condition attribute='accountid' operator='eq' value='" + id + "'/></filter></entity></fetch>");

                Assert.Equal(new[] { "Contoso" }, XDocument.Parse(xml).Root.Elements("result").Select(r => (string)r.Element("name")));
                Assert.Equal(2, org.Records("account").Length);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FetchPaging_JoinsEveryPageInOrder_WithOrWithoutThePagingCookie(bool suppressCookie)
        {
            using (var org = new CrmOrg())
            {
                ICrmCommunication crm = org.Connect().CrmCommunicator;
                foreach (string name in new[] { "e", "c", "a", "d", "b" })
                    crm.Create(new Entity("account") { ["name"] = name });

                EntityCollection all = FetchAll.HandleFetchPaging(new FetchExpression("<fetch count='2'><entity name='account'><attribute name='name'/><order attribute='name'/></entity></fetch>"),
                    query => crm.RetrieveMultiple(query), suppressCookie);

                Assert.Equal(new[] { "a", "b", "c", "d", "e" }, all.Entities.Select(e => e.GetAttributeValue<string>("name")));
            }
        }

        [Fact]
        public void FetchPaging_ALaterPageThatFails_FailsTheFetch()
        {
            using (var org = new CrmOrg())
            {
                ICrmCommunication crm = org.Connect().CrmCommunicator;
                foreach (string name in new[] { "e", "c", "a", "d", "b" })
                    crm.Create(new Entity("account") { ["name"] = name });

                int calls = 0;
                Assert.ThrowsAny<Exception>(() => FetchAll.HandleFetchPaging(new FetchExpression("<fetch count='2'><entity name='account'><attribute name='name'/><order attribute='name'/></entity></fetch>"),
                    query => ++calls == 1 ? crm.RetrieveMultiple(query) : throw new TimeoutException("page " + calls)));
            }
        }

        [Fact]
        public void FetchPaging_StartsAtThePageTheQueryNames()
        {
            using (var org = new CrmOrg())
            {
                ICrmCommunication crm = org.Connect().CrmCommunicator;
                foreach (string name in new[] { "e", "c", "a", "d", "b" })
                    crm.Create(new Entity("account") { ["name"] = name });

                EntityCollection rest = FetchAll.HandleFetchPaging(new FetchExpression("<fetch count='2' page='2'><entity name='account'><attribute name='name'/><order attribute='name'/></entity></fetch>"),
                    query => crm.RetrieveMultiple(query));

                Assert.Equal(new[] { "c", "d", "e" }, rest.Entities.Select(e => e.GetAttributeValue<string>("name")));
            }
        }

        [Fact]
        public void EmailReply_ToAnEmailWithoutBody_IsDraftedWithTheQuotedHeaderAlone()
        {
            using (var org = new CrmOrg())
            {
                ManagedConnection mc = org.Connect();
                Guid id = mc.CrmCommunicator.Create(new Entity("email") { ["subject"] = "Hi" });

                var draft = new EmailSendCommand(id, EmailSendCommand.eCommand.eReply, mc).ExecuteCommand();

                Assert.EndsWith("<b>Subject:</b> Hi<br><br><br>", draft.GetAttributeValue<string>("description"));
            }
        }

        [Fact]
        public void SimpleSettings_ReadsTheProductKey_AndUpsertWritesANewOne()
        {
            using (var org = new CrmOrg())
            {
                ManagedConnection mc = org.Connect();

                Assert.Equal("Templates", SimpleSettings.RetrieveSingleSettingsKey(eProduct.DocumentsCorePack, "TemplateFolder", mc));
                Assert.Equal("none", SimpleSettings.RetrieveSingleSettingsKey(eProduct.DocumentsCorePack, "Missing", mc, "none"));

                Assert.True(SimpleSettings.Upsert(eProduct.DocumentsCorePack, "Printer", mc, "Office"));

                Assert.Equal("Office", SimpleSettings.RetrieveSingleSettingsKey(eProduct.DocumentsCorePack, "Printer", mc));
                Assert.Contains(org.Records("alvoria_settingskeyvalue"), r => (string)r["alvoria_key"] == "Printer" && (string)r["alvoria_value"] == "Office");
            }
        }

        [Fact]
        public void SimpleSettings_KeysReadTogether_MatchInAnyCase_AndAKeyStoredTwiceKeepsItsFirstValue()
        {
            using (var org = new CrmOrg())
            {
                ManagedConnection mc = org.Connect();
                var container = new EntityReference("alvoria_settings", Guid.Parse((string)org.Records("alvoria_settings")[0]["alvoria_settingsid"]));
                mc.CrmCommunicator.Create(new Entity("alvoria_settingskeyvalue") { ["alvoria_key"] = "TEMPLATEFOLDER", ["alvoria_value"] = "Other", ["alvoria_settingsid"] = container });
                mc.CrmCommunicator.Create(new Entity("alvoria_settingskeyvalue") { ["alvoria_key"] = "Printer", ["alvoria_value"] = "Office", ["alvoria_settingsid"] = container });

                var values = SimpleSettings.RetrieveSettingsKeys(eProduct.DocumentsCorePack, new Dictionary<string, Type> { ["templatefolder"] = typeof(string), ["Printer"] = typeof(string) }, mc);

                Assert.Equal("Templates", values["templatefolder"]);
                Assert.Equal("Office", values["Printer"]);
            }
        }

        [Fact]
        public void SimpleSettings_AnUpsertThatCannotBeWritten_ReportsFalse()
        {
            using (var org = new CrmOrg())
            {
                ManagedConnection mc = org.Connect();
                Directory.Delete(org.Root, true);

                Assert.False(SimpleSettings.Upsert(eProduct.DocumentsCorePack, "Printer", mc, "Office"));
            }
        }

        [Fact]
        public void SimpleSettings_AMissingKeyCachedWithoutADefault_ReadsFromTheCacheAsTheCallersDefault()
        {
            using (var org = new CrmOrg())
            {
                ManagedConnection mc = org.Connect();

                Assert.Null(SimpleSettings.RetrieveSingleSettingsKeyFromCacheorLoad_New(eProduct.DocumentsCorePack, "missing", mc));
                Assert.Equal("none", SimpleSettings.RetrieveSingleSettingsKeyFromCacheorLoad(eProduct.DocumentsCorePack, "missing", mc, "none"));
            }
        }

        [Fact]
        public void SimpleSettings_AKeyReadThroughTheCacheWhileMissing_IsThenWrittenThroughTheCachedSet()
        {
            using (var org = new CrmOrg())
            {
                ManagedConnection mc = org.Connect();
                SimpleSettings.RetrieveSingleSettingsKeyFromCacheorLoad_New(eProduct.DocumentsCorePack, "printer", mc, "none");

                Assert.False(SimpleSettings.RetrieveOrCreateFromCache(eProduct.DocumentsCorePack, mc).SetValue("printer", "Office", true));

                Assert.Contains(org.Records("alvoria_settingskeyvalue"), r => (string)r["alvoria_key"] == "printer" && (string)r["alvoria_value"] == "Office");
            }
        }

        [Fact]
        public void SettingsEntity_CreatedForAProductWithoutOne_KeepsItsValuesInCrm()
        {
            using (var org = new CrmOrg())
            {
                ManagedConnection mc = org.Connect();

                SettingsEntity created = SettingsEntity.RetrieveSettingsEntity(eProduct.ActivityTools, eProductType.server, mc, false, true);
                Assert.True(created.SetValue("Language", "fr"));

                SettingsEntity read = SettingsEntity.RetrieveSettingsEntity(eProduct.ActivityTools, eProductType.server, mc, true);
                Assert.Equal(created.SettingsEntityKey, read.SettingsEntityKey);
                Assert.Equal("fr", read.GetValue("Language"));
                Assert.Equal(2, org.Records("alvoria_settings").Length);
            }
        }

        [Fact]
        public void TransactionCurrency_OfAUserWithoutOne_IsTheOrganizationsBaseCurrency()
        {
            using (var org = new CrmOrg())
            {
                ManagedConnection mc = org.Connect();
                Guid euro = mc.CrmCommunicator.Create(new Entity("transactioncurrency") { ["currencyname"] = "Euro", ["isocurrencycode"] = "EUR" });
                mc.CrmCommunicator.Update(new Entity("organization", Guid.Parse((string)org.Records("organization")[0]["organizationid"])) { ["basecurrencyid"] = new EntityReference("transactioncurrency", euro) });

                Assert.Equal(euro, ((CrmService2011)mc.CrmCommunicator).ReadTransactionCurrency().Id);
            }
        }

        [Fact]
        public void Translation_UsesTheCrmUsersLanguage_AndFallsBackToTheDefaultText()
        {
            using (var org = new CrmOrg(uiLanguageId: 1031))
            {
                ManagedConnection mc = org.Connect();
                ALVORIA.CrmDataProvider.Translation.Translation.Reset();
                try
                {
                    File.WriteAllText(Path.Combine(org.Root, "de.xml"), "<DSLanguage><translation><name>btnOk</name><transtext>Weiter\\nbitte</transtext></translation></DSLanguage>");
                    mc.LanguageFileLocation = org.Root;

                    var translator = mc.DefaultTranslator;

                    Assert.Equal("de", mc.Language);
                    Assert.Equal("Weiter\nbitte", translator.TranslateString("btnOk", "OK"));
                    Assert.Equal("Default", translator.TranslateString("missing", "Default"));
                }
                finally
                {
                    ALVORIA.CrmDataProvider.Translation.Translation.Reset();
                }
            }
        }
    }
}
