/*
 * Wraps a workflow activity's CodeActivityContext so custom code can reach the workflow context,
 * tracing and an organization service through the ContextManagement base. The constructor takes
 * the IWorkflowContext, ITracingService and IOrganizationServiceFactory extensions and builds a
 * service for the context's user. It also stores the product name and configuration flag, and
 * turns any failure into an InvalidPluginExecutionException. InputParameter and OutputParameter
 * then read typed values from the context's parameter collections, returning default(T) when a
 * name is absent or the read fails.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xrm.Sdk;
using System.Activities;
using Microsoft.Xrm.Sdk.Workflow;

namespace ALVORIA.CrmDataProvider.PluginBase
{
    /// <summary>
    /// A base class to use for all workflow activity custom code.
    /// 
    /// The constructor picks up the workflow context, the tracing service and the organization service
    /// from the code activity context.
    /// 
    /// </summary>
    public class WorkflowManagement : ContextManagement
    {
        /// <summary>
        /// The internal private context object
        /// </summary>
        private IWorkflowContext _context;

        /// <summary>
        /// Kept so the activity context is still reachable through initialServiceProvider after
        /// construction.
        /// </summary>
        private CodeActivityContext _serviceProvider;

        /// <summary>
        /// Protected Constructor for the class.  Picks up the workflow context, the tracing service and the organization service
        /// from the code activity context. 
        /// </summary>
        /// <param name="serviceProvider">The code activity context of the running workflow activity</param>
        protected WorkflowManagement(CodeActivityContext serviceProvider, string inProductName, bool isConfigurationPlugin)
        {
            try
            {
                initialServiceProvider = serviceProvider;
                // Context must be assigned before the service is created, because the factory is
                // asked for a service under Context.UserId.
                Context = serviceProvider.GetExtension<IWorkflowContext>();
                TracingService = serviceProvider.GetExtension<ITracingService>();

                var factory = serviceProvider.GetExtension<IOrganizationServiceFactory>();

                Information(dx.ars(-1282918011), dx.ars(-1282918298) + (Context?.UserId));
                // A missing factory or workflow context makes this line throw, and the catch below
                // wraps that exception.
                Service = factory.CreateOrganizationService(Context.UserId);
                IsConfigurationPlugin = isConfigurationPlugin;
                ProductName = inProductName;

                Information(dx.ars(-1282918011), dx.ars(-1282918314) + ProductName + dx.ars(-1282655899) + IsConfigurationPlugin);

            }
            catch (Exception ex)
            {
                // The original exception goes to Error and also becomes the inner exception, so
                // both the trace and the caller get the cause.
                Error(dx.ars(-1282918011), ex);
                throw new InvalidPluginExecutionException(dx.ars(-1282918390), ex);
            }
        }

        public IWorkflowContext Context
        {
            get { return _context; }
            set { _context = value; }
        }

        public CodeActivityContext initialServiceProvider
        {
            get { return _serviceProvider; }
            set { _serviceProvider = value; }
        }


        /// <summary>
        /// A value that already is a T is returned as is. Any other value goes through its string
        /// form and T's TypeConverter: a stored string "42" read with T = int comes back as 42. A
        /// missing name or a null value gives default(T).
        /// </summary>
        public override T InputParameter<T>(string inParameterName)
        {
            object inputvalue = null;
            try
            {
                Information(dx.ars(-1282918162), dx.ars(-1282918202) + inParameterName + dx.ars(-1282918186)  + typeof(T).FullName);

                if (Context.InputParameters.Contains(inParameterName))
                {
                    inputvalue = Context.InputParameters[inParameterName];
                    if (inputvalue != null)
                    {
                        Information(dx.ars(-1282918179), inputvalue.GetType().FullName);
                        if (typeof(T).IsAssignableFrom(inputvalue.GetType()))
                            return (T)inputvalue;
                        else
                        {
                            Information(dx.ars(-1282918212));
                            // If the converter cannot parse the text, the catch below returns
                            // default(T), so a failed conversion looks the same as a missing
                            // parameter.
                            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(inputvalue.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error($"{inParameterName}{dx.ars(-1282918250)}{typeof(T).FullName}", ex);
            }
            return default(T);
        }

        /// <summary>
        /// Unlike InputParameter, no conversion is tried and the stored object is cast directly. A
        /// value of the wrong type, or null read as a value type, throws inside the try, and
        /// default(T) is returned.
        /// </summary>
        public override T OutputParameter<T>(string inParameterName)
        {
            object outputvalue = null;
            try
            {
                Information(dx.ars(-1282916493), dx.ars(-1282918202) + inParameterName + dx.ars(-1282918186) + typeof(T).FullName);
                if (Context.OutputParameters.Contains(inParameterName))
                {
                    outputvalue = Context.OutputParameters[inParameterName];
                    if (outputvalue != null)
                    {
                        Information(dx.ars(-1282916536), outputvalue.GetType().FullName);
                    }
                    return (T)outputvalue;
                }
            }
            catch (Exception ex)
            {
                Error($"{inParameterName}{dx.ars(-1282918250)}{typeof(T).FullName}", ex);
            }
            return default(T);
        }

        public override void ChangeOrganizationServiceUser(Guid? inNewUserId)
        {
        }

    }
}
