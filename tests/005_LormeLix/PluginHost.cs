namespace Suite.Tests
{
    using System;
    using ALVORIA.CrmDataProvider.Plugins;
    using Microsoft.Xrm.Sdk;

    /// <summary>The platform's part of a plug-in run: the execution context and the organization service factory.</summary>
    internal sealed class PluginHost : IServiceProvider, IOrganizationServiceFactory
    {
        public readonly FakePluginExecutionContext Context = new FakePluginExecutionContext();
        public IOrganizationService Service;
        public object GetService(Type t)
        {
            return t == typeof(IPluginExecutionContext) ? Context : t == typeof(IOrganizationServiceFactory) ? (object)this : null;
        }
        public IOrganizationService CreateOrganizationService(Guid? userId) { return Service; }
    }
}
