using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;

namespace ALVORIA.CrmDataProvider.PluginBase
{
    /// <summary>
    /// This entity is the base element for the early bound entity extensions
    /// It should not be implemented directly.
    /// </summary>
    public class PluginEntity
    {
        /// <summary>
        /// Holds values set through the indexer for fields the source entity lacks, plus fields
        /// fetched by _LoadDeltaAttributes; never sent back to the source entity.
        /// </summary>
        private readonly AttributeCollection _DeltaAttributes = new AttributeCollection();

        private ContextManagement _PluginManagement;
        private Entity _CRMEntity;
        private ConditionExpression _DisablePluginCondition;
        private string _EntityIDAtrributeName;

        /// <summary>
        /// This constructor is only used by the Crm Proxy Factory and should not be called outside the class.
        /// </summary>
        /// <param name="inEntity"></param>
        /// <param name="inPM"></param>
        internal PluginEntity(Entity inEntity, ContextManagement inPM)
        {
            // The manager is assigned before the entity so later calls that log or query have a
            // service available.
            PluginManagement = inPM;
            _SetCRMEntity(inEntity);
        }

        #region ------------------------Public Properties------------------

        public ContextManagement PluginManagement
        {
            get => _PluginManagement;
            set => _PluginManagement = value;
        }

        private Entity _GetCRMEntity()
        {
            return _CRMEntity;
        }
        private void _SetCRMEntity(Entity inEntity)
        {
            _CRMEntity = inEntity;
        }

        public Entity Source
        {
            get { return _GetCRMEntity(); }
        }

        public string LogicalName
        {
            get
            {
                var ent = _GetCRMEntity();
                if (ent == null)
                {
                    return null;
                }
                return ent.LogicalName;
            }
        }

        public Guid Id
        {
            get
            {
                var ent = _GetCRMEntity();
                if (ent == null)
                {
                    return Guid.Empty;
                }
                return ent.Id;
            }
        }

        public AttributeCollection Attributes
        {
            get
            {
                var ent = _GetCRMEntity();
                if (ent == null)
                {
                    return null;
                }
                return ent.Attributes;
            }
        }

        #endregion

        /// <summary>
        /// this indexer is only ment to return the attribute collection of the source element. 
        /// If it is accessed while it does not exists it will return null and won't throw an error.
        /// </summary>
        /// <param name="inAttributeName"></param>
        /// <returns></returns>
        public Object this[string inAttributeName]
        {
            get
            {
                return _GetAttributeValue<object>(inAttributeName);
            }
            set
            {
                // Fields already on the source entity are updated in place; any other field goes
                // to the delta collection and does not change Source.
                if (_GetCRMEntity() != null && _GetCRMEntity().Contains(inAttributeName))
                {
                    _GetCRMEntity()[inAttributeName] = value;
                }
                else
                {
                    _DeltaAttributes[inAttributeName] = value;
                }
            }
        }

        /// <summary>
        /// Adds or Set the value of <paramref name="inFieldName"/> by <paramref name="inFieldValue"/> in the <see cref="Source"/> AttributeCollection.
        /// </summary>
        /// <param name="inFieldName"></param>
        /// <param name="inFieldValue"></param>
        public void UpsertAttribute(string inFieldName, object inFieldValue)
        {
            // Unlike the indexer, this always writes to Source and throws if Source is null.
            if (Source.Contains(inFieldName))
                Source[inFieldName] = inFieldValue;
            else
                Source.Attributes.Add(inFieldName, inFieldValue);
        }

        /// <summary>
        /// Returns the specified attribute from the current entity from database.
        /// </summary>
        /// <param name="inAttributeName"></param>
        /// <returns></returns>
        public object ReloadAttribute(string inAttributeName)
        {
            var query = new QueryExpression(
                LogicalName
            );
            // The key column is derived from the logical name, e.g. "account" plus the ID suffix;
            // EntityIDAtrributeName overrides are ignored here.
            query.Criteria.AddCondition(LogicalName + Constants.ATTRIBUTE_ID,
                ConditionOperator.Equal, Source.Id);
            query.ColumnSet = new ColumnSet(inAttributeName);

            // Returns null when the record is not found or the field has no value.
            var attrCollection = PluginManagement.Service.RetrieveMultiple(query).Entities.FirstOrDefault()?.Attributes;
            return attrCollection != null && attrCollection.ContainsKey(inAttributeName) ? attrCollection[inAttributeName] : null;
        }

        /// <summary>
        /// Check if the <paramref name="inAttributeName"/> is returned or already exists in the entity
        /// </summary>
        /// <param name="inAttributeName"></param>
        /// <returns></returns>
        public bool ReturnsAttribute(string inAttributeName)
        {
            if (_GetCRMEntity() != null)
                return _GetCRMEntity().Contains(inAttributeName);
            
            return false;
        }

        /// <summary>
        /// Check if the <paramref name="inAttributeName"/> exists in the entity or in the Attribute collection
        /// </summary>
        /// <param name="inAttributeName"></param>
        /// <returns></returns>
        public bool Contains(string inAttributeName)
        {
            // Looks in the source entity first, then in the delta collection.
            bool returnArry = false;
            if (_GetCRMEntity() != null)
                returnArry = _GetCRMEntity().Contains(inAttributeName);

            if (!returnArry)
                return _DeltaAttributes == null ? false : _DeltaAttributes.Contains(inAttributeName);

            return true;
        }

        /// <summary>
        /// Retrieves the object's Entity Reference
        /// </summary>
        /// <returns></returns>
        internal EntityReference ToEntityReference()
        {
            var _CrmEntity = _GetCRMEntity();
            return _CrmEntity == null ? (EntityReference)null : _CrmEntity.ToEntityReference();
        }

        /// <summary>
        /// Retrieves el valor del attributo.
        /// </summary>
        /// <typeparam name="T">El tipo del valor a retornar.</typeparam>
        /// <param name="inAttributeName">El atributo.</param>
        /// <returns></returns>
        internal T _GetAttributeValue<T>(string inAttributeName)
        {
            // A field missing from both collections yields default(T), so value types come back as
            // zero or false, not null.
            if (!Contains(inAttributeName))
                return default(T);

            // Source values win over delta values for the same name; the cast throws if the stored
            // type does not match T.
            if (_GetCRMEntity()?.Contains(inAttributeName) ?? false)
                return (T)_GetCRMEntity()[inAttributeName];
            else
                return (T)_DeltaAttributes[inAttributeName];
        }

        public virtual T ReadOnDemand<T>(string inAttributeName, bool enforceRetrieveMultiple = false)
        {
            Entity result = null;

            // A value already on the source entity is returned without a server call, even if it
            // is null.
            if (Source.Contains(inAttributeName))
                return Source.GetAttributeValue<T>(inAttributeName);

            try
            {
                // The RetrieveMultiple path filters on EntityIDAtrributeName, so a custom key
                // column can be used; Retrieve always uses the record Id.
                if (enforceRetrieveMultiple)
                {
                    var query = new QueryExpression(Source.LogicalName);
                    query.Criteria.AddCondition(EntityIDAtrributeName, ConditionOperator.Equal, Source.Id);
                    query.ColumnSet = new ColumnSet(inAttributeName);
                    result = PluginManagement.Service.RetrieveMultiple(query).Entities.FirstOrDefault();
                } 
                else
                {
                    result = PluginManagement.Service.Retrieve(Source.LogicalName, Source.Id, new ColumnSet(inAttributeName));
                }

                // A missing record, an absent field, or any exception all collapse to default(T);
                // failures are not logged.
                if (result != null)
                {
                    if (result.Contains(inAttributeName))
                        return result.GetAttributeValue<T>(inAttributeName);
                }
            }
            catch { }

            return default(T);
        }

        /// <summary>
        /// If you requireds from time to time disable any plugin This method will pass that condition to perfom retrieves of given record.
        /// </summary>
        public ConditionExpression DisablePluginCondition { get => _DisablePluginCondition; set => _DisablePluginCondition = value; }

        public string EntityIDAtrributeName
        {
            get
            {
                // Unless overridden, derived as the logical name plus the ID suffix; throws if
                // Source is null.
                if (_EntityIDAtrributeName == null)
                {
                    return Source.LogicalName + Constants.ATTRIBUTE_ID;
                }

                return _EntityIDAtrributeName;
            }
            set => _EntityIDAtrributeName = value;
        }

        #region ---------------------Internal Impl----------------------
        internal void _LoadDeltaAttributes(List<string> inDeltaAttributes)
        {
            PluginManagement.Information("Delta Attributes:" + string.Join(Constants.CONCATENATOR, inDeltaAttributes));
            // Skips blank names and fields already present, so only fields missing locally are
            // requested.
            var deltaCS = new ColumnSet(inDeltaAttributes.Where(_IsDeltaValid).ToArray());
            // With nothing left to request, no query is sent.
            if (deltaCS.Columns.Count > 0)
            {
                var query = new QueryExpression(LogicalName);
                query.Criteria.AddCondition(LogicalName + Constants.ATTRIBUTE_ID, ConditionOperator.Equal, Id);
                // When set, the extra condition can exclude the record, leaving the delta
                // collection unchanged.
                if (DisablePluginCondition != null)
                    query.Criteria.AddCondition(this.DisablePluginCondition);
                query.ColumnSet = deltaCS;
                PluginManagement.Information("Requesting delta fields...");
                var entity = PluginManagement.Service.RetrieveMultiple(query).Entities.FirstOrDefault();
                if (entity != null)
                    _DeltaAttributes.AddRange(entity.Attributes);
            }
        }

        #endregion

        #region ---------------------Debug Code-------------------------
        public override string ToString()
        {
            var sb = new StringBuilder();
            // Null-conditional access lets a proxy without a source entity still print its header.
            sb.AppendLine("Entity of Type:" + Source?.LogicalName + " ID:" + Source?.Id);
            if (Source != null)
                foreach (var d in Source.Attributes)
                {
                    sb.AppendLine(d.Key + " => " + d.Value);
                }
            return sb.ToString();
        }

        public void TraceObject()
        {
            PluginManagement.Information("TraceObject", ToString());
        }

        #endregion

        #region ---------------------Helpers-----------------------

        /// <summary>
        /// Creates a new instance of a Plugin Entity based proxy
        /// This factory is used by the accessors and lazy loaders. 
        /// This method should not be called to access entities.
        /// </summary>
        /// <typeparam name="T">El tipo MyEntity al que se desea cast.</typeparam>
        /// <param name="inPM">Instancia de Plugin Management del plugin</param>
        /// <param name="inEntity">La entidad source a accesar</param>
        /// <returns></returns>
        public static T CrmProxyFactory<T>(ContextManagement inPM, Entity inEntity) where T : PluginEntity
        {
            // A null entity produces a null proxy, never an empty wrapper.
            if (inEntity == null)
            {
                inPM.Information("HelperMethod: CrmProxyFactory", "Provided Entity is null.");
                return null;
            }
            inPM.Information("HelperMethod: CrmProxyFactory", "Loading proxy of: " + typeof(T).FullName + " with entity:" + inEntity?.GetType().FullName);

            // T must declare a (ContextManagement, Entity) constructor, public since
            // GetConstructor searches only public ones; otherwise null is returned and logged.
            ConstructorInfo defaultConstructor = typeof(T).GetConstructor(new[] { typeof(ContextManagement), typeof(Entity) });
            if (defaultConstructor != null)
            {
                inPM.Information("HelperMethod: CrmProxyFactory", "Activator called ...");
                T output = null;
                try
                {
                    // Constructor exceptions arrive wrapped by reflection; they are logged and
                    // turned into a null result.
                    output = (T)defaultConstructor.Invoke(new object[] { inPM, inEntity });
                    if (output != null)
                    {
                        inPM.Information("HelperMethod: CrmProxyFactory", "Activator retrieved " + output.Source?.Id + "-" + output.Source?.LogicalName);
                    }
                }
                catch (Exception ex)
                {
                    inPM.Error("HelperMethod: CrmProxyFactory", "Intediate Reflection failure: ", ex);
                    return null;
                }

                return output;
            }
            inPM.Information("HelperMethod: CrmProxyFactory", "Activator failed ... no constructor defined.");
            return null;
        }

        private bool _IsDeltaValid(string s)
        {
            // Defined in terms of Contains, so a field already held by the source or delta
            // collection is never fetched again.
            return !string.IsNullOrEmpty(s) && !Contains(s);
        }
        #endregion
    }
}
