// The plug-in managers switch the process-wide debugger on or off (PerfectCoding.Debugger.DebuggingIsActive),
// which other tests rely on: the tests of this assembly run one after the other.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Suite.Tests.Install
{
    using System;
    using System.IO;
    using System.Linq;
    using ALVORIA.CrmDataProvider.PluginBase;
    using ALVORIA.CrmDataProvider.Plugins;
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

        /// <summary>The host's part of the pipeline: the execution context, tracing and the service factory.</summary>
        private sealed class Host : IServiceProvider, IOrganizationServiceFactory, ITracingService
        {
            public readonly FakePluginExecutionContext Context = new FakePluginExecutionContext();
            public readonly IOrganizationService Service = NewService();
            public Guid? ServiceUser;

            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IPluginExecutionContext)) return Context;
                if (serviceType == typeof(IOrganizationServiceFactory) || serviceType == typeof(ITracingService)) return this;
                return null;
            }

            public IOrganizationService CreateOrganizationService(Guid? userId) { ServiceUser = userId; return Service; }

            public void Trace(string format, params object[] args) { }
        }

        [Fact]
        public void Plugin_ReadsItsTargetAndWritesThroughTheServiceOfTheCallingUser()
        {
            var host = new Host();
            host.Context.UserId = Guid.NewGuid();
            host.Context.InputParameters["Target"] = new Entity("contact") { ["lastname"] = "Berglund" };

            new DefaultWorker<object>(host, w =>
            {
                var target = w.PluginManager.InputParameter<Entity>("Target");
                w.PluginManager.Service.Create(new Entity("task") { ["subject"] = "call " + target.GetAttributeValue<string>("lastname") });
            }, "Northwind");

            Assert.Equal(host.Context.UserId, host.ServiceUser);
            var tasks = host.Service.RetrieveMultiple(new QueryExpression("task") { ColumnSet = new ColumnSet("subject") }).Entities;
            Assert.Equal("call Berglund", tasks.Single().GetAttributeValue<string>("subject"));
        }

        [Fact]
        public void Plugin_InputParameter_ConvertsFromTextAndGivesDefaultForAMissingOne()
        {
            var host = new Host();
            host.Context.InputParameters["count"] = "5";
            int count = -1, missing = -1;

            new DefaultWorker<object>(host, w => { count = w.PluginManager.InputParameter<int>("count"); missing = w.PluginManager.InputParameter<int>("none"); });

            Assert.Equal(5, count);
            Assert.Equal(0, missing);
        }

        [Fact]
        public void Plugin_TextSettingNotStored_GivesTheDefaultItAskedFor()
        {
            var host = new Host();
            string signature = null;

            new DefaultWorker<object>(host, w => { signature = w.PluginManager.DefaultSettings.GetValue<string>("Signature", "Kind regards"); });

            Assert.Equal("Kind regards", signature);
        }

        [Fact]
        public void Plugin_FailingHandler_IsReportedAsAPluginErrorWithTheOriginalInside()
        {
            var host = new Host();

            var ex = Assert.Throws<InvalidPluginExecutionException>(() =>
                new DefaultWorker<object>(host, w => { throw new InvalidOperationException("no phone field"); }));

            Assert.Equal("no phone field", ex.Message);
            Assert.IsType<InvalidOperationException>(ex.InnerException);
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
