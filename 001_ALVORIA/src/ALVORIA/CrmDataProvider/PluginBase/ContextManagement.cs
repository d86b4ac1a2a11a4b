/*
 * Base class for plugin and workflow-activity contexts. It collects a timestamped trace in memory,
 * mirrors each line to ITracingService when one is set, and hands out PluginSettings per product.
 * Subclasses supply parameter access and switching the organization service user. The static
 * PluginManagementFactory overloads build a subclass by reflection from a constructor that takes
 * an execution context (CodeActivityContext, IServiceProvider or IOrganizationService) plus the
 * product name, and each new instance logs its start through Information. Information and Error
 * both write through MsgString and are skipped entirely when InitDebugIsEnabled is false.
 */
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Activities;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace ALVORIA.CrmDataProvider.PluginBase
{
    /// <summary>
    /// Interface Debug Tracer. En basklass för plugins.
    /// </summary>
    public abstract class ContextManagement
    {
        /// <summary>
        /// Handlers receive an instance as source. The event is static, so one subscription covers
        /// every instance.
        /// </summary>
        public delegate void EmptyContextEvent(ContextManagement source);
        public static event EmptyContextEvent OnEmptyContext;

        /// <summary>
        /// Written as the second column of each trace line.
        /// </summary>
        public enum eMsgType
        {
            INF
            , ERR
        }

        /// <summary>
        /// Intern variabel för stringbuilder. Lagrar all debugtext
        /// som sedan kan skrivas ut.
        /// </summary>
        internal StringBuilder trace = new StringBuilder();
        /// <summary>
        /// The trace text collected so far; the workers store it as debug records.
        /// </summary>
        public StringBuilder DebugInfo { get { return trace; } }
        /// <summary>
        /// Avgör maxlängden för meddelanden som trackas.
        /// </summary>
        private int mMaxTraceEntryLength = 200000;

        /// <summary>
        /// Avgör maxlängden på meddelanden som spåras via trace.
        /// </summary>
        public int MaxTraceEntryLength
        {
            get
            {
                return mMaxTraceEntryLength;
            }
            set
            {
                mMaxTraceEntryLength = value;
            }
        }

        /// <summary>
        /// Typesafe CRM Data Provider.
        /// </summary>
        private IOrganizationService mService;
        /// <summary>
        /// Accessor för CRMDataproviderdatabasen.
        /// </summary>
        public IOrganizationService Service
        {
            get { return mService; }
            set
            {
                mService = value;
            }
        }
        /// <summary>
        /// CRM Debug Trace referens.
        /// </summary>
        private ITracingService mTrace;
        /// <summary>
        /// When null, messages are kept only in DebugInfo.
        /// </summary>
        public ITracingService TracingService
        {
            get { return mTrace; }
            set
            {
                mTrace = value;
            }
        }

        /// <summary>
        /// Är detta en Konfigurationspugin?
        /// </summary>
        private bool mIsConfigurationPlugin = false;
        /// <summary>
        /// Är detta en Konfigurationspugin?
        /// </summary>
        public bool IsConfigurationPlugin
        {
            get
            {
                return mIsConfigurationPlugin;
            }
            set
            {
                mIsConfigurationPlugin = value;
            }
        }
        /// <summary>
        /// Default product name. It is copied into DefaultSettings when that object is first built.
        /// </summary>
        private string cProductName = Constants.PluginSettingsRootKey;
        public string ProductName
        {
            get
            {
                return cProductName;
            }
            set
            {
                cProductName = value;
            }
        }

        /// <summary>
        /// Defaults to true. When false, every Information and Error call returns without writing
        /// anything, including the factory's start message.
        /// </summary>
        private bool cInitDebugIsEnabled = true;
        public bool InitDebugIsEnabled
        {
            get
            {
                return cInitDebugIsEnabled;
            }
            set
            {
                cInitDebugIsEnabled = value;
            }
        }


        /// <summary>
        /// When null, Information and the two-argument Error label their lines "NON".
        /// </summary>
        private string mPluginName = null;

        public string PluginName
        {
            get
            {
                return mPluginName;
            }
            set
            {
                mPluginName = value;
            }
        }

        private PluginSettings defaultSetting = null;
        /// <summary>
        /// Built on first access with the ProductName of that moment; changing ProductName later
        /// does not update the cached instance.
        /// </summary>
        public PluginSettings DefaultSettings
        {
            get
            {
                if (defaultSetting == null)
                {
                    defaultSetting = new PluginSettings(this);
                    defaultSetting.ProductName = ProductName;
                }
                    
                return defaultSetting;
            }
          
        }

        /// <summary>
        /// Returns the indexed attribute corresponding to the string inSettingsName. 
        /// The default setting corresponds to the default pluginSettings. 
        /// </summary>       
        /// <param name="inSettingsName">The inSettingsName to return this way.</param>
        /// <returns>the attribute value for the inSettingsName key</returns>
        public string this[string inSettingsName]
        {
            // Reads the name from DefaultSettings, so reading it also creates those settings if
            // they do not exist yet.
            get { return DefaultSettings[inSettingsName]; }
        }
        /// <summary>
        /// Keys are lower-cased product names, so "Core" and "CORE" share one entry.
        /// </summary>
        Dictionary<string, PluginSettings> cSettings = new Dictionary<string, PluginSettings>();
        /// <summary>
        /// The first call for a product fixes both ProductName and filter. Settings("Core", f1)
        /// followed by Settings("CORE", f2) returns the same instance, still named "Core" and
        /// filtered by f1. A null inProductName throws at ToLower.
        /// </summary>
        public PluginSettings Settings(string inProductName, List<string> inFilter = null)
        {
            if (!cSettings.ContainsKey(inProductName.ToLower()))
                cSettings.Add(inProductName.ToLower(), new PluginSettings(this) { ProductName = inProductName, IncludedSettingNames = inFilter });
            return cSettings[inProductName.ToLower()];
        }

        /// <summary>
        /// Builds one line as timestamp | type | method | message; method "Run" is left-padded with
        /// 22 spaces to width 25, and longer names stay whole. The line goes to TracingService if
        /// set and to the in-memory trace. An exception while writing, such as from a null
        /// inMethod, is caught and only its message traced.
        /// </summary>
        private void MsgString(string inMethod, string inMsg, eMsgType inMsgType)
        {
            try
            {
                string _full_text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ms") + " | " + inMsgType.ToString() + " | " +
                      inMethod.PadLeft(25) + " | ";

                if (TracingService != null)
                    TracingService.Trace(_full_text + inMsg);
                trace?.AppendLine(_full_text + inMsg);
            }
            catch (Exception ex)
            {
                if (TracingService != null)
                    TracingService.Trace("FIEL: " + ex.Message);
            }
        }

        public void Information(string inMsg)
        {
            if (!InitDebugIsEnabled)
                return;
            MsgString(PluginName != null ? PluginName : "NON", inMsg, eMsgType.INF);
        }
        public void Information(string inMethod, string inMsg)
        {
            if (!InitDebugIsEnabled)
                return;
            MsgString(inMethod, inMsg, eMsgType.INF);
        }

        public void Error(string inMsg, Exception ex)
        {
            if (!InitDebugIsEnabled)
                return;
            Error(PluginName != null ? PluginName : "NON", inMsg, ex);            
        }

        /// <summary>
        /// With an exception, writes a separator, the outer exception's stack trace and a fixed
        /// marker line. It then writes one message per exception down the InnerException chain and
        /// a closing separator, so an exception with one inner exception gives two message lines.
        /// </summary>
        public void Error(string inMethod, string inMsg, Exception ex)
        {
            if (!InitDebugIsEnabled)
                return;
            MsgString(inMethod, inMsg, eMsgType.ERR);

            if (ex != null)
            {
                MsgString(inMethod, "---- Exception ---", eMsgType.ERR);
                MsgString(inMethod, ex.StackTrace, eMsgType.ERR);
                MsgString(inMethod, "- Recusive component without tracing service", eMsgType.ERR);
                for (; ex != null; ex = ex.InnerException)
                {
                    MsgString(inMethod, ex.Message, eMsgType.ERR);
                }
                MsgString(inMethod, "----", eMsgType.ERR);
            }
        }

        public abstract T InputParameter<T>(string inParameterName); 

        public abstract T OutputParameter<T>(string inParameterName);

        public abstract void ChangeOrganizationServiceUser(Guid? inNewUserId);

        /// <summary>
        /// Expects T to have a public (CodeActivityContext, string) constructor. A null context is
        /// still passed to that constructor; it only means there is no tracing service for startup
        /// errors.
        /// </summary>
        public static T PluginManagementFactory<T>(CodeActivityContext inExecutionContext, string inProductName, bool inIsConfiguration) where T : ContextManagement
        {
            var _context_get_constructor = typeof(T).GetConstructor(new Type[] { typeof(CodeActivityContext), typeof(string) });
            var _context_parameters = new object[] { inExecutionContext, inProductName };
            var _trace = inExecutionContext == null ? null: inExecutionContext.GetExtension<ITracingService>();
            return RefflectionFactory<T>(_context_get_constructor, _context_parameters, _trace);
        }

        public static T PluginManagementFactory<T>(IServiceProvider inServiceProvider, string inProductName, bool inIsConfiguration) where T : ContextManagement
        {
            var _context_get_constructor = typeof(T).GetConstructor(new Type[] { typeof(IServiceProvider), typeof(string) });
            var _context_parameters = new object[] { inServiceProvider, inProductName };
            // inServiceProvider must not be null, since the tracing service is fetched from it
            // before the constructor runs.
            return RefflectionFactory<T>(_context_get_constructor, _context_parameters, (ITracingService)inServiceProvider.GetService(typeof(ITracingService)));
        }

        public static T PluginManagementFactory<T>(IOrganizationService inServiceProvider, string inProductName, bool inIsConfiguration) where T : ContextManagement
        {
            var _context_get_constructor = typeof(T).GetConstructor(new Type[] { typeof(IOrganizationService), typeof(string) });
            var _context_parameters = new object[] { inServiceProvider, inProductName };
            // No tracing service exists on this path, so a constructor failure is rethrown without
            // being traced.
            var _trace = (ITracingService)null;
            return RefflectionFactory<T>(_context_get_constructor, _context_parameters, _trace);
        }

        /// <summary>
        /// Returns null when the constructor is missing. An exception from the constructor is
        /// traced and then rethrown to the caller.
        /// </summary>
        private static T RefflectionFactory<T>(ConstructorInfo inConstructor, object[] inParameters, ITracingService inTracingService) where T : ContextManagement
        {
            if (inConstructor != null)
            {
                try
                {
                    T _mi;
                    try
                    {
                        // Invoke wraps an exception from the constructor in
                        // TargetInvocationException. The traced message is therefore the
                        // wrapper's, and its inner exception carries the cause.
                        _mi = (T)inConstructor.Invoke(inParameters);
                    }
                    catch (Exception ex)
                    {
                        if (inTracingService != null)
                            inTracingService.Trace("(_RefflectionFactory:ContructorTarget) Fel vid uppstart av Plugin: " + ex.Message);
                        throw;
                    }
                    //Instansen initieras nu och sköter inloggning mot CRM, m m.
                    _mi.Information("(_RefflectionFactory) Plugin aktiv: " + _mi?.ToString());
                    return _mi;
                }
                catch
                {
                    throw;
                }
            }
            return (T)null;
        }
    }
}
