/*
 * Implements IServiceProvider so plugin code can be given a plugin execution context, a tracing
 * service and an organization service factory, tied to a ManagedConnection. Each provider creates
 * its own trace buffer and execution context, and a factory that is handed the provider itself.
 * GetService returns these by requested interface type and returns null for any other type.
 */
using System;
using System.Text;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace ALVORIA.CrmDataProvider.Plugins
{
    /// <summary>
    /// Each Trace call appends one line to an in-memory StringBuilder.
    /// </summary>
    public class FakeTrace : ITracingService
    {
        StringBuilder _messageBuffer = new StringBuilder();
        public FakeTrace()
        {

        }
        public void Trace(string format, params object[] args)
        {
            // A null or empty args array skips string.Format, so a message containing literal braces is
            // logged unchanged instead of throwing FormatException.
            if(args == null || args.Length == 0)
            {
                _messageBuffer.AppendLine(format);
            }
            else
            {
                _messageBuffer.AppendLine(string.Format(format, args));
            }
        }
    }

    public class PTMIServiceProvider : IServiceProvider

    {
        private FakeOrganizationServiceFactory _factory;
        private ManagedConnection _mc;

        private readonly ITracingService _fakeTracingService = new FakeTrace();
        private readonly FakePluginExecutionContext _fakeExecutionContext = new FakePluginExecutionContext();
        
        /// <summary>
        /// The connection is assigned first, so it is already set when the factory is created with
        /// this provider. A null plugin source leaves PrimaryEntityName null and PrimaryEntityId at
        /// Guid.Empty.
        /// </summary>
        public PTMIServiceProvider(ManagedConnection inMc, EntityReference inPluginSource)
        {
            this.ManagedConnection = inMc;
            SetFakeOrganizationServiceFactory(new FakeOrganizationServiceFactory(this));
            FakeExecutionContext.PrimaryEntityName = inPluginSource?.LogicalName;
            FakeExecutionContext.PrimaryEntityId = inPluginSource?.Id ?? Guid.Empty;
        }

        /// <summary>
        /// Gets the fake <see cref="ITracingService"/> instance.
        /// </summary>
        /// <value>The fake tracing service.</value>
        public ITracingService FakeTracingService
        {
            get { return _fakeTracingService; }
        }

        /// <summary>
        /// Gets the fake <see cref="IPluginExecutionContext"/> instance.
        /// </summary>
        /// <value>The fake plugin execution context.</value>
        public FakePluginExecutionContext FakeExecutionContext
        {
            get { return _fakeExecutionContext; }
        }

        public FakeOrganizationServiceFactory FakeOrganizationServiceFactory
        {
            get { return _factory; }
        }

        private void SetFakeOrganizationServiceFactory(FakeOrganizationServiceFactory inFac)
        {
            _factory = inFac;
        }

        public ManagedConnection ManagedConnection
        {
            get { return _mc; }
            set { _mc = value; }
        }




        /// <summary>
        /// This is an explicit interface implementation, so callers reach it only through an
        /// IServiceProvider reference. Types are matched by exact equality, so a request for
        /// IOrganizationService itself, rather than its factory, falls through to null.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(IPluginExecutionContext))
            {
                return FakeExecutionContext;
            }
            else if (serviceType == typeof(ITracingService))
            {
                return FakeTracingService;
            }
            else if (serviceType == typeof(IOrganizationServiceFactory))
            {
                return this.FakeOrganizationServiceFactory;
            }
            return null;
        }

    }
}
