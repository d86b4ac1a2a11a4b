namespace Suite.Tests.SelriLor
{
    using System;
    using System.Linq;
    using ALVORIA.CrmDataProvider;
    using ALVORIA.CrmDataProvider.Plugins;
    using ALVORIA.Plugins;
    using Microsoft.Xrm.Sdk;
    using Microsoft.Xrm.Sdk.Query;
    using Microsoft.Xrm.Tooling.Connector;
    using Suite.Tests.Connection;
    using Xunit;

    /// <summary>PL2: the phone-number plug-in on create, update and delete, over the in-memory CRM.</summary>
    public class PhoneNumberPluginTests : IDisposable
    {
        private const string Numbers = "irvsd_telefonnyie_nomera";

        private readonly string registryRoot = ManagedConnection.Instance.RegistryRoot;
        private readonly CrmOrg org = new CrmOrg();
        private readonly InMemoryOrganizationService store;

        private static string Hidden(int id) { return HiddenStrings.Placeholder.For(id); }

        private readonly Guid product;

        /// <summary>The plug-in's settings: the phone fields of each entity.</summary>
        public PhoneNumberPluginTests()
        {
            store = InMemoryOrganizationService.Connect(org.DataFile, "phones");
            product = store.Create(new Entity(Hidden(-1282551206)) { [Hidden(-1282548681)] = "PhoneNumberPlugin", [Hidden(-1282551270)] = Hidden(-1282916671) });
            Setting("irvsd_settings", "<settings><contact><searchphonefields>telephone1,mobilephone</searchphonefields></contact>"
                + "<account><searchphonefields>telephone1,telephone2,telephone3,fax,address1_telephone1</searchphonefields></account></settings>");
        }

        private void Setting(string name, string value)
        {
            store.Create(new Entity(Hidden(-1282548236)) { [Hidden(-1282548650)] = product, [Hidden(-1282548681)] = name, [Hidden(-1282548300)] = value });
        }

        private void Run(string message, object target)
        {
            var host = (PTMIServiceProvider)org.Connect().ToPluginServiceProvider((target as Entity)?.ToEntityReference() ?? (EntityReference)target);
            host.FakeExecutionContext.MessageName = message;
            host.FakeExecutionContext.UserId = store.UserId;
            host.FakeExecutionContext.InputParameters["Target"] = target;
            new PhoneNumberPlugin().Execute(host);
        }

        public void Dispose()
        {
            org.Dispose();
            ManagedConnection.Instance.RegistryRoot = registryRoot;
        }

        private string[] Rows(Guid id)
        {
            var q = new QueryExpression(Numbers) { ColumnSet = new ColumnSet("irvsd_tiid", "irvsd_phonenumber") };
            q.Criteria.AddCondition("irvsd_entityid", ConditionOperator.Equal, id.ToString());
            return store.RetrieveMultiple(q).Entities.Select(e => e.GetAttributeValue<string>("irvsd_tiid") + "=" + e.GetAttributeValue<string>("irvsd_phonenumber")).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void CreateUpdateDelete_KeepOneRowPerPhoneField()
        {
            var contact = new Entity("contact") { ["telephone1"] = "030 1234", ["mobilephone"] = "9161234567" };
            contact.Id = store.Create(contact);

            Run("Create", contact);
            Assert.Equal(new[] { "mobilephone=79161234567", "telephone1=030 1234" }, Rows(contact.Id));

            store.Update(new Entity("contact", contact.Id) { ["telephone1"] = null, ["mobilephone"] = "*0301" });
            Run("Update", new Entity("contact", contact.Id) { ["mobilephone"] = "*0301" });
            Assert.Equal(new[] { "mobilephone=0301" }, Rows(contact.Id));

            Run("Delete", contact.ToEntityReference());
            Assert.Empty(Rows(contact.Id));
        }

        [Fact]
        public void Numbers_AreCleaned_DialOutStringsAndPhoneSystemMarksGo_TrunkNineGetsSeven_NamesStay()
        {
            Setting("OptionalDialOutStrings", "0049;;");
            var account = new Entity("account")
            {
                ["telephone1"] = "0049 30 12", ["telephone2"] = "8~10***301\u00A0x1245",
                ["telephone3"] = "Reception*", ["fax"] = "9161", ["address1_telephone1"] = "  "
            };
            account.Id = store.Create(account);

            Run("Create", account);

            Assert.Equal(new[] { "fax=79161", "telephone1= 30 12", "telephone2=30145", "telephone3=Reception*" }, Rows(account.Id));
        }
    }
}
