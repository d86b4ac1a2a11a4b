namespace ALVORIA.LormeLix
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.ServiceModel;
    using Microsoft.Xrm.Sdk;

    /// <summary>
    /// Base class for all Plugin classes.
    /// </summary>
    public class Plugin : IPlugin
    {
        /// <summary>
        /// This name is used only in trace text.
        /// </summary>
        protected const string ChildClassName = "ALVORIA.LormeLix.ActivateWorkflowRule";

        /// <summary>
        /// Provides an internal event collection (part of the template)
        /// </summary>
        public class LocalPluginContext
        {
            /// <summary>
            /// Each entry holds the stage, message, entity name and the handler to run; Execute
            /// uses it to choose the handler.
            /// </summary>
            internal Collection<Tuple<int, string, string, Action<LocalPluginContext>>> registeredEvents;

            /// <summary>
            /// Provides a list of the events that have
            /// been registered by a plugin
            /// [
            ///   RegistrationStage,
            ///   EventName,
            ///   PrimaryEntityName,
            ///   CodeSnippetToRun
            /// ]
            /// </summary>
            internal Collection<Tuple<int, string, string, Action<LocalPluginContext>>> RegisteredEvents
            {
                get
                {
                    if (registeredEvents == null)
                    {
                        registeredEvents = new Collection<Tuple<int, string, string, Action<LocalPluginContext>>>();
                    }
                    return registeredEvents;
                }
            }

            /// <summary>
            /// Gets the Organization Service.
            /// </summary>
            internal IOrganizationService OrganizationService
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets the Plugin Execution Context.
            /// </summary>
            internal IPluginExecutionContext PluginExecutionContext
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets the Service Provider.
            /// </summary>
            internal IServiceProvider ServiceProvider
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets the Tracing Service.
            /// </summary>
            internal ITracingService TracingService
            {
                get;
                private set;
            }

            /// <summary>
            /// Each context creates a new handler instance, so no handler state lasts between
            /// executions.
            /// </summary>
            internal ActivateWorkflowRule _awfr = new ActivateWorkflowRule();

            /// <summary>
            /// Prohibits a default instance of the <see cref="LocalPluginContext"/> class
            /// from being created.
            /// </summary>
            private LocalPluginContext()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="LocalPluginContext"/> class.
            /// </summary>
            /// <param name="serviceProvider">Service Provider.</param>
            internal LocalPluginContext(IServiceProvider serviceProvider)
            {
                if (serviceProvider == null)
                {
                    throw new InvalidPluginExecutionException("ALVORIA.LormeLix.Plugin failed", new ArgumentNullException("serviceProvider"));
                }

                PluginExecutionContext = (IPluginExecutionContext)serviceProvider.GetService(typeof(IPluginExecutionContext));
                TracingService = (ITracingService)serviceProvider.GetService(typeof(ITracingService));

                IOrganizationServiceFactory factory = (IOrganizationServiceFactory)serviceProvider.GetService(typeof(IOrganizationServiceFactory));
                // The service acts as the user in the execution context, so queries and workflow
                // starts use that user's permissions.
                OrganizationService = factory.CreateOrganizationService(PluginExecutionContext.UserId);

                ////////////////////////////////////////
                // Plugin Registrations
                RegisteredEvents.Add(
                    new Tuple<int, string, string, Action<LocalPluginContext>>(20,
                        "Update", "alvoria_belmetix_scheduler", new Action<LocalPluginContext>(_awfr.ExecuteActivateWorkflowRule)));
            }

            /// <summary>
            /// Write a trace message to the trace log.
            /// </summary>
            /// <param name="message">Message name to trace.</param>
            internal void Trace(string message)
            {
                // Tracing does nothing when the tracing service or the message is missing, so
                // callers need not check.
                if (string.IsNullOrWhiteSpace(message) || TracingService == null)
                {
                    return;
                }

                if (PluginExecutionContext == null)
                {
                    TracingService.Trace(message);
                }
                else
                {
                    TracingService.Trace(
                        "{0}, Correlation Id: {1}, Initiating User: {2}",
                        message,
                        PluginExecutionContext.CorrelationId,
                        PluginExecutionContext.InitiatingUserId);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Plugin"/> class.
        /// </summary>
        internal Plugin()
        {
        }

        /// <summary>
        /// Executes the plug-in.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <remarks>
        /// For improved performance, Microsoft Dynamics CRM caches plug-in instances.
        /// The plug-in's Execute method should be written to be stateless as the constructor
        /// is not called for every invocation of the plug-in. Also, multiple system threads
        /// could execute the plug-in at the same time. All per invocation state information
        /// is stored in the context. This means that you should not use global variables in plug-ins.
        /// </remarks>
        public void Execute(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new InvalidPluginExecutionException("ALVORIA.LormeLix.Plugin failed", new ArgumentNullException("serviceProvider"));
            }

            // Construct the Local plug-in context.
            LocalPluginContext localcontext = new LocalPluginContext(serviceProvider);

            localcontext.Trace(string.Format(CultureInfo.InvariantCulture, "Entered {0}.Execute()", ChildClassName));

            try
            {
                // Iterate over all of the expected registered events to ensure that the plugin
                // has been invoked by an expected event
                // For any given plug-in event at an instance in time, we would expect at most 1 result to match.
                Action<LocalPluginContext> entityAction =
                    (from a in localcontext.RegisteredEvents
                     where
                         a.Item1 == localcontext.PluginExecutionContext.Stage &&
                         a.Item2 == localcontext.PluginExecutionContext.MessageName &&
                         (string.IsNullOrWhiteSpace(a.Item3) || a.Item3 == localcontext.PluginExecutionContext.PrimaryEntityName)
                     select a.Item4).FirstOrDefault();

                if (entityAction != null)
                {
                    localcontext.Trace(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "{0} is firing for Entity: {1}, Message: {2}",
                            ChildClassName,
                            localcontext.PluginExecutionContext.PrimaryEntityName,
                            localcontext.PluginExecutionContext.MessageName));
                    entityAction.Invoke(localcontext);
                }

                return;
            }
            catch (FaultException<OrganizationServiceFault> e)
            {
                localcontext.Trace(string.Format(CultureInfo.InvariantCulture, "Exception: {0}", e.ToString()));
                throw new InvalidPluginExecutionException("ALVORIA.LormeLix.Plugin failed", e);
            }
            finally
            {
                localcontext.Trace(string.Format(CultureInfo.InvariantCulture, "Exiting {0}.Execute()", ChildClassName));
            }
        }
    }
}
