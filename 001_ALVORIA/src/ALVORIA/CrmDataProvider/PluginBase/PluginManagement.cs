/*
 * Gives a Dynamics CRM plugin access to its runtime context, its call parameters and an
 * organization service. The service-provider constructor pulls the execution context, tracing
 * service and service factory from the provider, then builds Service for the calling user. The
 * other constructor takes a ready-made IOrganizationService, which leaves Context and
 * _serviceProvider null. The parameter readers look values up in Context's parameter collections,
 * and ChangeOrganizationServiceUser rebuilds Service for another user through the stored provider.
 */
using Microsoft.Xrm.Sdk;
using System;

namespace ALVORIA.CrmDataProvider.PluginBase
{
    public class PluginManagement : ContextManagement
    {
        #region Instance members
        private Microsoft.Xrm.Sdk.IExecutionContext _context;

        private System.Activities.CodeActivityContext _codeActivityContext;
        #endregion Instance members
        /// <summary>
        /// Context stays null here, so InputParameter and OutputParameter throw inside their try
        /// blocks, log the error and return default(T).
        /// </summary>
        protected PluginManagement(IOrganizationService serviceProvider, String inProductName, Boolean isConfigurationPlugin)
        {
            this.Service = serviceProvider;
            this.IsConfigurationPlugin = isConfigurationPlugin;
            this.ProductName = inProductName;
        }

        private System.IServiceProvider _serviceProvider;
        protected PluginManagement(System.IServiceProvider serviceProvider, String inProductName, Boolean isConfigurationPlugin)
        {
            try
            {
                _serviceProvider = serviceProvider;
                // The cast needs an IPluginExecutionContext, but the value is stored as the wider
                // IExecutionContext.
                this.Context = (Microsoft.Xrm.Sdk.IPluginExecutionContext)serviceProvider.GetService(typeof(Microsoft.Xrm.Sdk.IPluginExecutionContext));
                this.TracingService = (Microsoft.Xrm.Sdk.ITracingService)serviceProvider.GetService(typeof(Microsoft.Xrm.Sdk.ITracingService));

                Microsoft.Xrm.Sdk.IOrganizationServiceFactory mOrganizationServiceFactory = (Microsoft.Xrm.Sdk.IOrganizationServiceFactory)serviceProvider.GetService(typeof(Microsoft.Xrm.Sdk.IOrganizationServiceFactory));

                Information("Constructor", dx.ars(-1282918298) + this.Context?.UserId);

                this.Service = mOrganizationServiceFactory.CreateOrganizationService(this.Context?.UserId);

                this.IsConfigurationPlugin = isConfigurationPlugin;
                this.ProductName = inProductName;
                Information("Constructor", "Setting construction done for product \"" + this.ProductName + "\" " + this.IsConfigurationPlugin.ToString());
            }
            catch (Exception errorMessage)
            {
                this.Error("Constructor", errorMessage);
                // Failures are logged first, then rethrown as InvalidPluginExecutionException with
                // the original exception kept as the inner exception.
                throw new InvalidPluginExecutionException(dx.ars(-1282918390), errorMessage);
            }
        }

        public IExecutionContext Context
        {
            get
            {
                return _context;
            }
            set
            {
                _context = value;
            }
        }

        public System.Activities.CodeActivityContext CodeActivityContext
        {
            get
            {
                return _codeActivityContext;
            }
            set
            {
                _codeActivityContext = value;
            }
        }

        /// <summary>
        /// A missing key returns default(T) without an error. A value already assignable to T is
        /// returned as is. Any other value is converted from its string form: for example, the
        /// string "5" read as int goes through Int32Converter and gives 5. A failed conversion is
        /// logged and gives default(T).
        /// </summary>
        public override T InputParameter<T>(string inParameterName)
        {
            try
            {
                Information(dx.ars(-1282918162), dx.ars(-1282918202) + inParameterName + dx.ars(-1282918186) + typeof(T).FullName);
                if (this.Context.InputParameters.Contains(inParameterName))
                {
                    Object param = this.Context.InputParameters[inParameterName];
                    if (param != null)
                    {
                        Information(dx.ars(-1282918179), param.GetType().FullName);
                        if (typeof(T).IsAssignableFrom(param.GetType()))
                        {
                            return (T)param;
                        }
                        Information(dx.ars(-1282918212));
                        return (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(param?.ToString());
                    }
                    // The value is null here. For a value-type T, unboxing null throws, and the
                    // catch then returns default(T).
                    return (T)param;
                }
            }
            catch (Exception errorMessage)
            {
                Error(inParameterName + dx.ars(-1282918250) + typeof(T).FullName, errorMessage);
            }
            return default(T);
        }

        /// <summary>
        /// Unlike InputParameter, no conversion is tried. A stored value of another type throws
        /// InvalidCastException, which is logged, and default(T) is returned.
        /// </summary>
        public override T OutputParameter<T>(string inParameterName)
        {
            Object param = null;
            try
            {
                Information(dx.ars(-1282916493), dx.ars(-1282918202) + inParameterName + dx.ars(-1282918186) + typeof(T).FullName);
                if (this.Context.OutputParameters.Contains(inParameterName))
                {
                    param = this.Context.OutputParameters[inParameterName];
                    if (param != null)
                        Information(dx.ars(-1282916536), param.GetType().FullName);
                    return (T)param;
                }
            }
            catch (Exception errorMessage)
            {
                Error(inParameterName + dx.ars(-1282918250) + typeof(T).FullName, errorMessage);
            }
            return default(T);
        }

        /// <summary>
        /// This works only after the service-provider constructor, because _serviceProvider is set
        /// nowhere else. A null inNewUserId is passed straight to the factory.
        /// </summary>
        public override void ChangeOrganizationServiceUser(Guid? inNewUserId)
        {
            Microsoft.Xrm.Sdk.IOrganizationServiceFactory mOrganizationServiceFactory = (Microsoft.Xrm.Sdk.IOrganizationServiceFactory)_serviceProvider.GetService(typeof(Microsoft.Xrm.Sdk.IOrganizationServiceFactory));
            this.Service = mOrganizationServiceFactory.CreateOrganizationService(inNewUserId);
        }
    }
}
