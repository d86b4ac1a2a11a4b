namespace Suite.Tests.Install
{
    using System;
    using System.IO;
    using System.Linq;
    using ALVORIA.CrmDataProvider.PluginBase;
    using Microsoft.Xrm.Sdk;
    using Microsoft.Xrm.Sdk.Query;
    using Microsoft.Xrm.Tooling.Connector;
    using Xunit;

    public class PluginBaseTests
    {
        private static IOrganizationService NewService()
        {
            return InMemoryOrganizationService.Connect(Path.Combine(Path.GetTempPath(), "pluginbase-" + Guid.NewGuid().ToString("N") + ".json"), "tester");
        }

        [Fact]
        public void Worker_OverAService_RunsItsHandlerWithTheManagersService()
        {
            IOrganizationService service = NewService();
            var worker = new DefaultWorker<string>(service, w => w.PluginManager.Service.Create(new Entity("contact") { ["lastname"] = w.ProductName }), "Northwind");

            worker.ExecutePlugin();

            var rows = service.RetrieveMultiple(new QueryExpression("contact") { ColumnSet = new ColumnSet("lastname") }).Entities;
            Assert.Equal("Northwind", rows.Single().GetAttributeValue<string>("lastname"));
            Assert.Contains("Run ExecutePlugin", worker.PluginManager.DebugInfo.ToString());
        }
    }
}
