using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Linq;
using System.Text;

namespace ALVORIA.CrmDataProvider.PluginBase
{
    public class PluginDefaultManager : PluginManagement
    {
        /// <summary>
        /// Name of the config record whose value switches debug tracing on; DebugEnabledFlag reads
        /// and replaces it.
        /// </summary>
        string production = "DebuggerModeIsOn";

        private string _OverrideDebugEntityName;
        private bool? _debugIsEnabled;

        public PluginDefaultManager(IServiceProvider serviceProvider, string inProductName)
            : base(serviceProvider, inProductName, false)
        {
        }
        public PluginDefaultManager(IOrganizationService serviceProvider, string inProductName)
            : base(serviceProvider, inProductName, false)
        {
        }

        /// <summary>
        /// innerFunction maps a key to an Entity; a null result makes CrmProxyFactory log and
        /// return null instead of throwing.
        /// </summary>
        private T GetProxyFromEntityObject<T>(string entityName, Func<string, Entity> innerFunction) where T : PluginEntity
        {
            return PluginEntity.CrmProxyFactory<T>(this, innerFunction(entityName));
        }

        /// <summary>
        /// Returns null rather than throwing when the image key is absent, so
        /// GetProxyFromPreEntityImage yields null for a misregistered step.
        /// </summary>
        private Entity PreImageFXN( string entityName)
        {
            if (Context.PreEntityImages.Contains(entityName))
                return Context.PreEntityImages[entityName];
            else
            {
                // Builds a list of the registered image keys so the trace shows what was
                // available, e.g. "preimage, other, " with a trailing separator.
                var PreEntityImages = "";
                foreach (var z in Context.PreEntityImages.Keys)
                {
                    PreEntityImages += z + ", ";
                }
                Information("", $"Missing Pre Entity Image <{entityName}>, Check plugin registration. Valid Keys are: {PreEntityImages}");
                return null;
            }
        }

        /// <summary>
        /// Access an Xrm target entity from within your plugin code; this should only be executed from within plugins that are registered against an action over an entity that supports root level entity data input, such as update, create, etc.
        /// </summary>
        /// <typeparam name="T">The top level CRM entity to load </typeparam>
        public T GetProxyFromInputParameters<T>(string inParamName) where T : PluginEntity
        {
            return GetProxyFromEntityObject<T>(inParamName, InputParameter<Entity>);
        }
        /// <summary>
        /// Access an Xrm return entity from within your plugin code; this should only be executed from within plugins that are registered against an action over an entity that supports root level entity data return, such as retrieve, retrieveMultiple, create, etc...
        /// </summary>
        /// <typeparam name="T">The top level CRM entity to load</typeparam>
        public T GetProxyFromOutputParameters<T>(string inParamName) where T : PluginEntity
        {
            return GetProxyFromEntityObject<T>(inParamName, OutputParameter<Entity>);
        }

        public T GetProxyFromPreEntityImage<T>(string inPreImageName) where T : PluginEntity
        {
            return GetProxyFromEntityObject<T>(inPreImageName, PreImageFXN);
        }

        private void RaiseDebugMessage(string inMethodName, string inMessage)
        {
            Information(inMethodName, inMessage);
        }

        #region --------------------- Key PluginManagement Overrides ---------------------

        public virtual string OverrideDebugEntityName
        {
            get => _OverrideDebugEntityName;
            set => _OverrideDebugEntityName = value;
        }

        public virtual string DebugEnabledFlag
        {
            get => production;
            set => production = value;
        }

        #endregion

        public bool DebugIsEnabled
        {
            get
            {
                // The lookup runs once per instance; after a successful read the cached value is
                // reused even if the config record changes.
                if (_debugIsEnabled == null)
                {
                    var sb = new StringBuilder();
                    try
                    {
                        var query = new QueryExpression(Constants.SHAREDLIBCONFIG_TABLE);
                        // Self-join on the config table: the linked row must be named after the
                        // product (or the override), and the main row after the debug flag.
                        var configFilter = query.AddLink(Constants.SHAREDLIBCONFIG_TABLE, Constants.SHAREDLIBCONFIG_GUID, Constants.SHAREDLIBCONFIG_GUID).LinkCriteria;
                        // OverrideDebugEntityName takes precedence; when it is null the product
                        // name chosen at construction is used.
                        configFilter.AddCondition(Constants.SHAREDLIBCONFIG_FIELD_NAME, ConditionOperator.Equal, OverrideDebugEntityName ?? ProductName);
                        query.Criteria.AddCondition(Constants.SHAREDLIBCONFIG_FIELD_NAME, ConditionOperator.Equal, DebugEnabledFlag);
                        query.ColumnSet = new ColumnSet(Constants.SHAREDLIBCONFIG_FIELD_VAL);

                        sb.AppendLine("Checking IsDebug Active...");
                        var configData = Service.RetrieveMultiple(query);
                        // Only the first matching row counts; no row or an empty value is treated
                        // as "False".
                        var debugConfigFlag = configData.Entities.FirstOrDefault()?.GetAttributeValue<string>(Constants.SHAREDLIBCONFIG_FIELD_VAL);
                        if (debugConfigFlag == null)
                            debugConfigFlag = "False";
                        // Only "True" in any casing enables debugging; any other text, such as "1"
                        // or "yes", disables it.
                        _debugIsEnabled = debugConfigFlag.Equals("True", StringComparison.OrdinalIgnoreCase);

                        //pass the debug cofig value to the Debugging buildin class
                        PerfectCoding.Debugger.DebuggingIsActive = _debugIsEnabled.Value;
                    }
                    catch (Exception ex)
                    {
                        // On failure the cache stays null, so the next read queries again, and
                        // this read returns false.
                        Error(sb.ToString(), ex);
                    }
                }
                // Null (not yet loaded or failed) reads as false.
                return _debugIsEnabled.GetValueOrDefault();
            }
        }
    }
}
