namespace Suite.Tests.LormeLix
{
    using System;
    using ALVORIA.CrmDataProvider;
    using ALVORIA.CrmDataProvider.Plugins;
    using ALVORIA.LormeLix;
    using Microsoft.Xrm.Sdk;
    using Microsoft.Xrm.Sdk.Query;
    using Microsoft.Xrm.Tooling.Connector;
    using Suite.Tests.Connection;
    using Xunit;

    /// <summary>PL1: the scheduler plug-in on Update of an active scheduler record, over the in-memory CRM.</summary>
    public class ActivateWorkflowRuleTests : IDisposable
    {
        private const int Daily = 956670000, Monthly = 956670001, Scheduled = 956670000;

        private readonly string registryRoot = ManagedConnection.Instance.RegistryRoot;
        private readonly CrmOrg org = new CrmOrg();
        private readonly InMemoryOrganizationService store;
        private readonly Guid workflowId;

        public ActivateWorkflowRuleTests()
        {
            store = InMemoryOrganizationService.Connect(org.DataFile, "scheduler");
            workflowId = store.Create(new Entity("workflow") { ["name"] = "Call back" });
            for (int i = 0; i < 3; i++)
                store.Create(new Entity("contact") { ["lastname"] = "C" + i });
        }

        private void UserZone(int bias, string displayName, string zoneId = "Europe/Berlin")
        {
            store.Create(new Entity("usersettings") { ["systemuserid"] = store.UserId, ["timezonecode"] = 110, ["timezonebias"] = bias, ["timezonedaylightbias"] = -60 });
            store.Create(new Entity("timezonedefinition") { ["timezonecode"] = 110, ["standardname"] = zoneId, ["userinterfacename"] = displayName });
        }

        /// <summary>Runs the plug-in on an update setting <paramref name="status"/>; returns the target as the platform would save it.</summary>
        private Entity Update(int status, DateTime next, int frequency, string fetch, int page = 0)
        {
            var id = Guid.NewGuid();
            var pre = new Entity("alvoria_belmetix_scheduler", id)
            {
                ["alvoria_nextexecutiondate"] = next, ["alvoria_repetitionfrequency"] = new OptionSetValue(frequency),
                ["alvoria_executionamount"] = 1, ["statuscode"] = new OptionSetValue(Scheduled), ["alvoria_pagenumber"] = page,
                ["alvoria_fetch"] = fetch, ["alvoria_fetch2"] = fetch, ["alvoria_workflowid"] = new EntityReference("workflow", workflowId)
            };
            var target = new Entity("alvoria_belmetix_scheduler", id) { ["statuscode"] = new OptionSetValue(status) };
            var host = (PTMIServiceProvider)org.Connect().ToPluginServiceProvider(target.ToEntityReference());
            host.FakeExecutionContext.Stage = 20;
            host.FakeExecutionContext.MessageName = "Update";
            host.FakeExecutionContext.UserId = store.UserId;
            host.FakeExecutionContext.InputParameters["Target"] = target;
            host.FakeExecutionContext.PreEntityImages["PreImage"] = pre;
            new ActivateWorkflowRule().Execute(host);
            return target;
        }

        public void Dispose()
        {
            org.Dispose();
            ManagedConnection.Instance.RegistryRoot = registryRoot;
        }

        private int WorkflowsStarted()
        {
            var q = new QueryExpression("asyncoperation") { ColumnSet = new ColumnSet("regardingobjectid") };
            q.Criteria.AddCondition("workflowactivationid", ConditionOperator.Equal, workflowId);
            return store.RetrieveMultiple(q).Entities.Count;
        }

        private const string Contacts = "<fetch><entity name='contact'><attribute name='contactid'/></entity></fetch>";

        [Fact]
        public void ActiveScheduler_StartsTheWorkflowPerRow_MovesTheDateOverDaylightSaving_AndSchedules()
        {
            UserZone(-60, "(GMT+01:00) Amsterdam, Berlin");

            // 10:00 in Berlin the day before summer time starts; the next run stays at 10:00 local (08:00 UTC).
            Entity saved = Update(1, new DateTime(2024, 3, 30, 9, 0, 0, DateTimeKind.Utc), Daily, Contacts);

            Assert.Equal(3, WorkflowsStarted());
            Assert.Equal(new DateTime(2024, 3, 31, 8, 0, 0), (DateTime)saved["alvoria_nextexecutiondate"]);
            Assert.Equal(1, saved["alvoria_pagenumber"]);
            Assert.Equal(Scheduled, saved.GetAttributeValue<OptionSetValue>("statuscode").Value);
        }

        [Fact]
        public void ZeroBias_TakesTheOffsetFromTheZoneName_AndMonthlyRunsKeepLocalTimeWhenSummerTimeEnds()
        {
            UserZone(0, "(GMT+01:00) Amsterdam, Berlin");

            // 10:00 CEST (08:00 UTC) in October; a month later it is 10:00 CET, 09:00 UTC.
            Entity saved = Update(1, new DateTime(2024, 10, 15, 8, 0, 0, DateTimeKind.Utc), Monthly, Contacts);

            Assert.Equal(new DateTime(2024, 11, 15, 9, 0, 0), (DateTime)saved["alvoria_nextexecutiondate"]);
        }

        [Fact]
        public void ZeroBias_ZoneWestOfGreenwich_DailyRunJustBeforeSummerTimeStartsKeepsLocalTime()
        {
            UserZone(0, "(GMT-05:00) Eastern Time (US & Canada)", "America/New_York");

            // 00:30 EST (05:30 UTC) on 9 March 2024; the next run, 00:30 on 10 March, is still before the 02:00 change.
            Entity saved = Update(1, new DateTime(2024, 3, 9, 5, 30, 0, DateTimeKind.Utc), Daily, Contacts);

            Assert.Equal(new DateTime(2024, 3, 10, 5, 30, 0), (DateTime)saved["alvoria_nextexecutiondate"]);
        }

        [Fact]
        public void OnePageARun_TheNextPageIsSavedAndTheLastPageStartsOver()
        {
            UserZone(-60, "(GMT+01:00) Amsterdam, Berlin");
            string twoARow = "<fetch count='2'><entity name='contact'><attribute name='contactid'/><order attribute='lastname'/></entity></fetch>";

            Entity first = Update(1, new DateTime(2024, 1, 10, 9, 0, 0, DateTimeKind.Utc), Daily, twoARow);
            Assert.Equal(2, WorkflowsStarted());
            Assert.Equal(2, first["alvoria_pagenumber"]);

            Entity second = Update(1, new DateTime(2024, 1, 10, 9, 0, 0, DateTimeKind.Utc), Daily, twoARow, 2);
            Assert.Equal(3, WorkflowsStarted());
            Assert.Equal(1, second["alvoria_pagenumber"]);
        }

        [Fact]
        public void InactiveScheduler_IsLeftAlone()
        {
            Entity saved = Update(2, new DateTime(2024, 1, 10, 9, 0, 0, DateTimeKind.Utc), Daily, Contacts);

            Assert.Equal(0, WorkflowsStarted());
            Assert.False(saved.Contains("alvoria_nextexecutiondate"));
        }
    }
}
