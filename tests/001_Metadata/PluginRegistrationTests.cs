namespace Suite.Tests.Metadata
{
    using System;
    using System.Linq;
    using ALVORIA.CrmDataProvider;
    using ALVORIA.CrmDataProvider.Plugins;
    using Xunit;

    /// <summary>A plug-in assembly registered with a step and an image, then unregistered.</summary>
    public class PluginRegistrationTests
    {
        private static readonly Guid UpdateFilter = Guid.NewGuid(), CreateFilter = Guid.NewGuid();

        /// <summary>The Update and Create messages with their filters for the scheduler entity.</summary>
        private static ManagedConnection Organization()
        {
            string message = Guid.NewGuid().ToString(), create = Guid.NewGuid().ToString();
            return MetaCrm.Connect("{\"records\":{\"systemuser\":[{\"domainname\":\"CONTOSO\\\\admin\"}]," +
                "\"sdkmessage\":[{\"sdkmessageid\":{\"$guid\":\"" + message + "\"},\"name\":\"Update\",\"isprivate\":false},{\"sdkmessageid\":{\"$guid\":\"" + create + "\"},\"name\":\"Create\",\"isprivate\":false}]," +
                "\"sdkmessagefilter\":[{\"sdkmessagefilterid\":{\"$guid\":\"" + UpdateFilter + "\"},\"sdkmessageid\":{\"$ref\":\"sdkmessage\",\"id\":\"" + message + "\"},\"iscustomprocessingstepallowed\":true,\"primaryobjecttypecode\":\"alvoria_scheduler\"}," +
                "{\"sdkmessagefilterid\":{\"$guid\":\"" + CreateFilter + "\"},\"sdkmessageid\":{\"$ref\":\"sdkmessage\",\"id\":\"" + create + "\"},\"iscustomprocessingstepallowed\":true,\"primaryobjecttypecode\":\"alvoria_scheduler\"}]}}");
        }

        private static PluginRegistration.PluginInfoContainer SchedulerPlugin()
        {
            var plugin = new PluginRegistration.PluginInfoContainer
            {
                Location = typeof(ALVORIA.LormeLix.ActivateWorkflowRule).Assembly.Location,
                RegisteredTypeFullName = typeof(ALVORIA.LormeLix.ActivateWorkflowRule).FullName,
            };
            plugin.Steps.Add(new PluginRegistration.PluginStepInfoContainer { EntityName = "alvoria_scheduler", Message = PluginRegistration.eRegisterForMessageName.Update, ImageType = PluginRegistration.eRegisterImageType.PreImage, ImageName = "pre" });
            return plugin;
        }

        [Fact]
        public void PluginAssembly_IsRegisteredWithItsStepAndImage_AndUnregistered()
        {
            var conn = Organization();
            var plugin = SchedulerPlugin();

            PluginRegistration.RegisterPlugin(plugin, conn);

            var registered = PluginRegistration.RetrievePluginAssemblyByAssemblyName("ALVORIA.LormeLix", conn);
            var type = Assert.Single(registered.PluginTypes);
            Assert.Equal("ALVORIA.LormeLix.ActivateWorkflowRule", type.PluginType.TypeName);
            var step = Assert.Single(type.PluginSteps);
            Assert.Equal(UpdateFilter, step.SdkMessageProcessingStep.SdkMessageFilterId.Id);
            Assert.Equal("pre", Assert.Single(step.PluginStepImages).SdkMessageProcessingStepImage.EntityAlias);

            PluginRegistration.UnregisterPlugin(plugin, conn);
            Assert.Null(PluginRegistration.RetrievePluginAssemblyByAssemblyName("ALVORIA.LormeLix", conn));
        }

        [Fact]
        public void RegisteringAgain_ReusesTheAssemblyAndType_ButAddsTheStepsOnceMore()
        {
            var conn = Organization();

            PluginRegistration.RegisterPlugin(SchedulerPlugin(), conn);
            PluginRegistration.RegisterPlugin(SchedulerPlugin(), conn);

            var type = Assert.Single(PluginRegistration.RetrievePluginAssemblyByAssemblyName("ALVORIA.LormeLix", conn).PluginTypes);
            Assert.Equal(2, type.PluginSteps.Count);
        }

        [Fact]
        public void StepForCreateAndUpdate_IsRegisteredOnceForEachMessage()
        {
            var conn = Organization();
            var plugin = SchedulerPlugin();
            plugin.Steps[0].Message = PluginRegistration.eRegisterForMessageName.Create | PluginRegistration.eRegisterForMessageName.Update;
            plugin.Steps[0].ImageType = PluginRegistration.eRegisterImageType.NoImage;

            PluginRegistration.RegisterPlugin(plugin, conn);

            var type = Assert.Single(PluginRegistration.RetrievePluginAssemblyByAssemblyName("ALVORIA.LormeLix", conn).PluginTypes);
            Assert.Equal(new[] { CreateFilter, UpdateFilter }.OrderBy(g => g), type.PluginSteps.Select(s => s.SdkMessageProcessingStep.SdkMessageFilterId.Id).OrderBy(g => g));
        }
    }
}
