using ALVORIA.CrmDataProvider.PerfectCoding;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ALVORIA.CrmDataProvider.PluginBase
{
    /// <summary>
    /// Workflow-activity manager that adds typed entity wrappers and a cached check of the stored
    /// debug setting on top of WorkflowManagement.
    /// </summary>
    public class WorkFlowDefaultManager : WorkflowManagement
    {
        private string m_debugName;
        private bool? _debugIsEnabled;
        /// <summary>
        /// Default value of the debug flag name; DebugEnabledFlag can replace it before
        /// DebugIsEnabled is first read.
        /// </summary>
        private string m_flagDebugEnabled = dx.ars(-1282917659);

        //Constructor
        public WorkFlowDefaultManager(System.Activities.CodeActivityContext serviceProvider, string inProductName)
            : base(serviceProvider, inProductName, false)
        {            
        }

        /// <summary>
        /// Fetches the raw entity by name with the given lookup and wraps it as T; the lookup
        /// decides what happens when the name is absent.
        /// </summary>
        private T DoGetProxyFromParameters<T>(string inParamName, Func<string, Entity> f) where T : PluginEntity
        {
            return PluginEntity.CrmProxyFactory<T>(this, f(inParamName));
        }

        /// <summary>
        /// Gets the Pre Entity Image specified by the name. 
        /// </summary>
        /// <param name="inEntityName">Name of either the default preimage or the alias name for the preimage</param>
        /// <returns>The pre image Entity, or null if it was not found</returns>
        private Entity DoGetEntityFromPreImage(string inEntityName)
        {
            // A missing image is not an error here: the known keys are logged and null is returned
            // so the caller gets a null entity to wrap.
            if (Context.PreEntityImages.Contains(inEntityName))
                return Context.PreEntityImages[inEntityName];


            // Collects every registered image name so the log shows what was available when the
            // requested name did not match.
            string existingKeys = String.Empty;
            foreach (string key in Context.PreEntityImages.Keys)
                existingKeys += key + dx.ars(-1282463435);


            Information(dx.ars(-1282917647), dx.ars(-1282917687) + inEntityName + dx.ars(-1282917669) + existingKeys);
            return null;

        }

        /// <summary>
        /// Return the parameter as the proxied version of the inParamName input parameter
        /// </summary>
        /// <param name="inParamName">The name of the input parameter</param>
        /// <returns>The proxied version of this Entity as a PluginEntity which can be cast if a specicic class definition</returns>
        public T GetProxyFromInputParameters<T>(string inParamName) where T : PluginEntity
        {
            // Passes the base InputParameter lookup, so a missing or failed parameter reaches the
            // wrapper factory as null rather than throwing.
            return DoGetProxyFromParameters<T>(inParamName, InputParameter<Entity>);
        }

        /// <summary>
        /// Return the parameter as the proxied version of the inParamName output parameter
        /// </summary>
        /// <param name="inParamName">The name of the output parameter</param>
        /// <returns>The proxied version of this Entity as a PluginEntity which can be cast if a specicic class definition</returns>
        public T GetProxyFromOutputParameters<T>(string inParamName) where T : PluginEntity
        {
            return DoGetProxyFromParameters<T>(inParamName, OutputParameter<Entity>);
        }

        /// <summary>
        /// Return the pre image as the proxied version of the inPreImageName pre entity image
        /// </summary>
        /// <param name="inPreImageName">The name of the pre image</param>
        /// <returns>The proxied version of this Entity as a PluginEntity which can be cast if a specicic class definition</returns>
        public T GetProxyFromPreEntityImage<T>(string inPreImageName) where T : PluginEntity
        {
            // Pre images are looked up by alias through DoGetEntityFromPreImage, which logs and
            // returns null when the alias is unknown.
            return DoGetProxyFromParameters<T>(inPreImageName, DoGetEntityFromPreImage);
        }

        /// <summary>
        /// Logs the detail as information
        /// </summary>
        /// <param name="inEntityName"></param>
        /// <param name="inValue"></param>
        private void LogDetail(string inEntityName, string inValue)
        {
            Information(inEntityName, inValue);
        }

        /// <summary>
        /// The name of the Entity in CRM where you can turn debugging off/ on for this plugin
        /// </summary>
        public virtual string OverrideDebugEntityName
        {
            // When left null, DebugIsEnabled falls back to ProductName for the lookup.
            get { return m_debugName; }
            set { m_debugName = value; }
        }

        public virtual string DebugEnabledFlag
        {
            get { return m_flagDebugEnabled; }
            set { m_flagDebugEnabled = value; }
        }

        /// <summary>
        /// Check whether debugging is enabled
        /// </summary>
        public bool DebugIsEnabled
        {
            // Runs the query once per instance; after a successful read the cached value is
            // returned without touching the service again.
            get
            {
                // A failed query leaves the cache empty, so each later read retries the query and
                // logs the failure again.
                if (!_debugIsEnabled.HasValue)
                {
                    var trace = new StringBuilder();
                    try
                    {
                        var newOverrideDebugEntityName = new QueryExpression(dx.ars(-1282548236));
                        var entityFilter = newOverrideDebugEntityName.AddLink(dx.ars(-1282551206), dx.ars(-1282548650), dx.ars(-1282548650)).LinkCriteria;
                        // The linked record is matched on the override name, or on ProductName
                        // when no override was set.
                        entityFilter.AddCondition(dx.ars(-1282548681), ConditionOperator.Equal, OverrideDebugEntityName ?? ProductName);
                        newOverrideDebugEntityName.Criteria.AddCondition(dx.ars(-1282548681), ConditionOperator.Equal, DebugEnabledFlag);
                        newOverrideDebugEntityName.ColumnSet = new ColumnSet(dx.ars(-1282548300));

                        trace.AppendLine(dx.ars(-1282917707));

                        // Only the first matching record counts; any further matches are ignored.
                        var results = Service.RetrieveMultiple(newOverrideDebugEntityName);
                        var result = results.Entities.FirstOrDefault();
                        var debugState = result != null ? result.GetAttributeValue<string>(dx.ars(-1282548300)) : null;
                        // No record, or a record without the value, falls back to a fixed default
                        // so the comparison below never sees null.
                        if (debugState == null) debugState = dx.ars(-1282629533);
                        // The comparison ignores case, so stored values differing only in letter
                        // case give the same result.
                        _debugIsEnabled = debugState.Equals(dx.ars(-1282649315), StringComparison.OrdinalIgnoreCase);

                        // Pushes the result to the shared Debugger switch so other code sees the
                        // same state; this happens only on a successful read.
                        PerfectCoding.Debugger.DebuggingIsActive = _debugIsEnabled.Value;
                    }
                    catch (Exception excep)
                    {
                        Error(trace.ToString(), excep);
                    }
                }
                // Returns false while nothing has been cached, including after a failed query.
                return _debugIsEnabled.GetValueOrDefault();
            }
        }

    }
}
