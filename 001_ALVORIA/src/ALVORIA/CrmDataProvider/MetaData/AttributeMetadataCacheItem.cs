/*
 * Holds the attributes of one entity, indexed by MetadataId and by lowercased logical name, and
 * exposes them as an array through the base wrapper's MetaData. UpdateMetadata asks the server for
 * the changes to this entity's attributes since the stored TimeStamp. It removes deleted
 * attributes, inserts or replaces the returned ones, rebuilds the array and saves the server's new
 * stamp so that the next call is incremental. The two dictionaries must always hold the same
 * attributes, so every add or remove touches both.
 */
using System; 
using System.Collections.Generic;
using System.Security.Principal;
using System.Web;
using System.Linq;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;

namespace ALVORIA.CrmDataProvider.MetaData
{
    public class AttributeMetadataCacheItem : MetadataWrapper<AttributeMetadata[]>
    {
        private Dictionary<Guid, AttributeMetadata> m_AttributesById = new Dictionary<Guid, AttributeMetadata>();
        private Dictionary<String, AttributeMetadata> m_AttributesByName = new Dictionary<string, AttributeMetadata>();
        private EntityMetadataCacheItem m_Parent;

        /// <summary>
        /// The base wrapper gets the parent entity's ParentCollection, not the parent itself.
        /// </summary>
        public AttributeMetadataCacheItem(ConnectionAbstractor inConnection, EntityMetadataCacheItem inParent)
            :base(inConnection, inParent.ParentCollection)
        {
            Parent = inParent; 
        }

        public AttributeMetadataCacheItem(ConnectionAbstractor inConnection, EntityMetadataCacheItem inParent, IEnumerable<AttributeMetadata> inCache): this(inConnection, inParent)
        {
            foreach (AttributeMetadata attribute in inCache)
            {
                // Add throws on a duplicate id or a duplicate lowercased name, and .Value throws
                // if MetadataId is null.
                m_AttributesById.Add(attribute.MetadataId.Value, attribute);
                m_AttributesByName.Add(attribute.LogicalName.ToLower(), attribute); 
            }
            // The array follows dictionary enumeration, which is not a defined sort order.
            MetaData = m_AttributesById.Values.ToArray(); 
        }

        internal EntityMetadataCacheItem Parent
        {
            get { return m_Parent; }
            set { m_Parent = value; }
        }

        public override Type MetaDataType
        {
            get
            {
                // Gives the array's runtime type, or null until MetaData has been set.
                if (MetaData != null)
                    return MetaData.GetType(); 
                return null; }
        }

        /// <summary>
        /// Any failure returns false instead of throwing. TimeStamp moves forward only after all
        /// the changes are applied, so a call that fails part way starts again from the old stamp
        /// next time.
        /// </summary>
        public override bool UpdateMetadata(EntityMetadataCacheItem.eRelationType inRelationType = EntityMetadataCacheItem.eRelationType.None)
        {
            try
            {
                EntityQueryExpression entityQuery = new EntityQueryExpression();
                entityQuery.Criteria = new MetadataFilterExpression(); 
                // Parent.MetaData must already be loaded, because its logical name limits the
                // query to this one entity.
                entityQuery.Criteria.Conditions.Add(new MetadataConditionExpression("LogicalName", MetadataConditionOperator.Equals, Parent.MetaData.LogicalName));

                MetadataPropertiesExpression attributeProperties = new MetadataPropertiesExpression();
                attributeProperties.AllProperties = false;
                attributeProperties.PropertyNames.AddRange(new String[] { "Attributes" });
                entityQuery.Properties = attributeProperties;

                RetrieveMetadataChangesRequest request = new RetrieveMetadataChangesRequest();
                // A null or empty stamp asks for all attributes instead of only the changes.
                request.ClientVersionStamp = TimeStamp;
                request.Query = entityQuery;
                request.DeletedMetadataFilters = DeletedMetadataFilters.Attribute;

                RetrieveMetadataChangesResponse response = null;

                try
                {
                    response = _connection.Execute(request) as RetrieveMetadataChangesResponse;
                }
                catch (System.Exception)
                {
                    // A call that used a stamp is retried once without one, which fetches
                    // everything; a call that had no stamp rethrows, and the outer catch turns
                    // that into false.
                    if (!String.IsNullOrEmpty(request.ClientVersionStamp))
                    {
                        request.ClientVersionStamp = null;
                        response = _connection.Execute(request) as RetrieveMetadataChangesResponse;
                    }
                    else
                    {
                        throw; 
                    }
                }

                if (response.DeletedMetadata.ContainsKey(DeletedMetadataFilters.Attribute))
                {
                    foreach (Guid attributeId in response.DeletedMetadata[DeletedMetadataFilters.Attribute])
                    {
                        // Deleted ids that were never cached are skipped.
                        if (m_AttributesById.ContainsKey(attributeId))
                        {
                            // The name entry is removed first, because its key is found through
                            // the id entry.
                            m_AttributesByName.Remove(m_AttributesById[attributeId].LogicalName.ToLower());
                            m_AttributesById.Remove(attributeId);
                        }
                    }
                }
                // Updated is raised only when the entity came back; a result that holds only
                // deletions changes the cache without raising it.
                if (response.EntityMetadata.Count > 0)
                {
                    foreach (AttributeMetadata attribute in response.EntityMetadata[0].Attributes)
                    {
                        // Indexer assignment replaces an existing attribute, unlike Add in the
                        // constructor.
                        m_AttributesById[attribute.MetadataId.Value] = attribute;
                        m_AttributesByName[attribute.LogicalName.ToLower()] = attribute;
                    }
                    MetaData = m_AttributesById.Values.ToArray();
                    RaiseUpdated();
                }
                TimeStamp = response.ServerVersionStamp;
                // The array is rebuilt again so that deletions are reflected even when no entity
                // came back.
                MetaData = m_AttributesById.Values.ToArray(); 
            }
            catch
            {
                return false; 
            }
            return true; 
        }

        public AttributeMetadata this[String inAttributeName]
        {
            get
            {
                // The name is lowercased to match the stored keys, so lookup ignores case; an
                // unknown name gives null and a null name throws.
                if (m_AttributesByName.ContainsKey(inAttributeName.ToLower()))
                    return m_AttributesByName[inAttributeName.ToLower()]; 
                return null; 
            }
        }
    }
}
