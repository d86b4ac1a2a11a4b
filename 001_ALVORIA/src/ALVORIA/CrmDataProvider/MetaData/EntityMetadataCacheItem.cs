/*
 * Caches one entity's CRM metadata and hands out child caches for its attributes, privileges and
 * three kinds of relationships. The constructor seeds these children from whatever arrays came
 * embedded in the EntityMetadata. Any child still missing is created on first access by its
 * property getter. Each getter also refreshes its child on every access while the parent
 * collection's KeepUpdated is set. UpdateMetadata refreshes the entity itself with an incremental
 * RetrieveMetadataChangesRequest keyed on the stored version stamp, calls RaiseDeleted or
 * RaiseUpdated as needed, and saves the server's new stamp.
 */
using System;
using System.Linq;
using System.Collections.Generic;


using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;

namespace ALVORIA.CrmDataProvider.MetaData
{
    public partial class EntityMetadataCacheItem : MetadataWrapper<EntityMetadata>
    {
        /// <summary>
        /// The relationship getters pass this to UpdateMetadata to name the relationship kind. None
        /// has the value 255 and is the default argument.
        /// </summary>
        public enum eRelationType
        {
            OneToMany,
            ManyToOne,
            ManyToMany,
            None = Byte.MaxValue
        }

        private AttributeMetadataCacheItem attributes;
        private PrivilegeMetadataCacheItem privileges;
        private RelationshipMetadataCacheItem<OneToManyRelationshipMetadata> relationshipsOneToMany;
        /// <summary>
        /// Many-to-one relationships also use OneToManyRelationshipMetadata, as in the SDK's
        /// ManyToOneRelationships array, so this field has the same type as the one-to-many cache.
        /// </summary>
        private RelationshipMetadataCacheItem<OneToManyRelationshipMetadata> relationshipsManyToOne;
        private RelationshipMetadataCacheItem<ManyToManyRelationshipMetadata> relationshipsManyToMany;

        public EntityMetadataCacheItem(ConnectionAbstractor inConnection, MetaDataCollection inParent, EntityMetadata inMetaData)
            : this(inConnection, inParent)
        {
            this.MetaData = inMetaData;

            // Each child is built only when the retrieved metadata included that array. A null
            // array leaves the field null, so the matching getter creates and loads the child
            // later.
            if (this.MetaData.Attributes != null)
            {
                this.attributes = new AttributeMetadataCacheItem(inConnection, this, this.MetaData.Attributes);
            }
            if (this.MetaData.Privileges != null)
            {
                this.privileges = new PrivilegeMetadataCacheItem(inConnection, this, this.MetaData.Privileges);
            }
            if (this.MetaData.OneToManyRelationships != null)
            {
                this.relationshipsOneToMany = new RelationshipMetadataCacheItem<OneToManyRelationshipMetadata>(inConnection, this, this.MetaData.OneToManyRelationships);
            }
            if (this.MetaData.ManyToManyRelationships != null)
            {
                this.relationshipsManyToMany = new RelationshipMetadataCacheItem<ManyToManyRelationshipMetadata>(inConnection, this, this.MetaData.ManyToManyRelationships);
            }
            if (this.MetaData.ManyToOneRelationships != null)
            {
                this.relationshipsManyToOne = new RelationshipMetadataCacheItem<OneToManyRelationshipMetadata>(inConnection, this, this.MetaData.ManyToOneRelationships);
            }
        }

        public override Type MetaDataType
        {
            get
            {
                // Null when no metadata has been set yet.
                return this.MetaData?.GetType();
            }
        }

        public override bool UpdateMetadata(eRelationType inRelationType = eRelationType.None)
        {
            try
            {
                // Nothing is requested unless the parent keeps items updated or no metadata is
                // cached; otherwise the method returns true without a server call. The cast throws
                // for any other collection type, and the outer catch turns that into false.
                if (((MetaDataCollectionRU12)this.ParentCollection).KeepUpdated || this.MetaData == null)
                {
                    EntityQueryExpression query = new EntityQueryExpression();
                    query.Criteria = new MetadataFilterExpression();
                    query.Criteria.Conditions.Add(new MetadataConditionExpression("SchemaName", MetadataConditionOperator.Equals, this.MetaData.LogicalName));
                    MetadataPropertiesExpression properties = new MetadataPropertiesExpression { AllProperties = false };
                    properties.PropertyNames.AddRange(MetaDataCollectionBase.EntityMetadataProperties);
                    // Sending the stored TimeStamp as ClientVersionStamp asks the server only for
                    // changes since that stamp. Setting DeletedMetadataFilters.Entity asks it to
                    // list deleted entity IDs as well.
                    RetrieveMetadataChangesRequest request = new RetrieveMetadataChangesRequest {
                        ClientVersionStamp = this.TimeStamp,
                        Query = query,
                        DeletedMetadataFilters = DeletedMetadataFilters.Entity
                    };

                    RetrieveMetadataChangesResponse response = null;
                    try
                    {
                        response = _connection.Execute((Microsoft.Xrm.Sdk.OrganizationRequest)request) as RetrieveMetadataChangesResponse;
                    }
                    catch (Exception)
                    {
                        // If a stamped request fails, it is retried once with no stamp, which asks
                        // for the full data instead of changes. A failure with no stamp, or a
                        // failed retry, reaches the outer catch and the method returns false.
                        if (!String.IsNullOrEmpty(request.ClientVersionStamp))
                        {
                            request.ClientVersionStamp = null;
                            response = _connection.Execute((Microsoft.Xrm.Sdk.OrganizationRequest)request) as RetrieveMetadataChangesResponse;
                        }
                        else
                            throw;
                    }

                    // When the server reports this entity as deleted, any update in the same
                    // response is not applied.
                    if (response.DeletedMetadata.ContainsKey(DeletedMetadataFilters.Entity) && response.DeletedMetadata[DeletedMetadataFilters.Entity].Contains(this.MetaData.MetadataId.Value))
                    {
                        if (response.DeletedMetadata[DeletedMetadataFilters.Entity].Contains(this.MetaData.MetadataId.Value))
                        {
                            // this entity is gone! drastic measures!
                            this.RaiseDeleted();
                        }
                    }
                    else
                    {
                        // Exactly one returned entity is taken as this item's new metadata. An
                        // empty result means nothing changed, and the cached metadata is kept.
                        if (response.EntityMetadata.Count() == 1)
                        {
                            EntityMetadata currVal = response.EntityMetadata.First();
                            // Update: may not be necessary, but it's here none the less
                            this.MetaData = currVal;
                            this.RaiseUpdated();
                        }
                    }
                    // The new stamp is saved whether or not anything changed, so the next call
                    // asks only for changes after this response.
                    this.TimeStamp = response.ServerVersionStamp;
                }
                // True means the refresh either ran or was skipped. False means an exception was
                // swallowed.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        public AttributeMetadataCacheItem Attributes
        {
            get
            {
                // Created and loaded on first access when the constructor had no attribute array.
                // After that, it is reloaded on every access while KeepUpdated is set.
                if (this.attributes == null)
                {
                    this.attributes = new AttributeMetadataCacheItem(this._connection, this);
                    this.attributes.UpdateMetadata();
                }
                else if (((MetaDataCollectionRU12)this.ParentCollection).KeepUpdated)
                {
                    this.attributes.UpdateMetadata();
                }

                try
                {
                    // Note: this keeps only attributes whose IsValidForRead is true, removing
                    // the others from the cached array itself, and it runs on every get.
                    List<AttributeMetadata> metadataInFetch = this.attributes.MetaData.Where(a => a.IsValidForRead != true).ToList();
                    var finalList = new List<AttributeMetadata>(this.attributes.MetaData);

                    foreach (var attribute in metadataInFetch)
                    {
                        // Removes the first attribute with the same logical name from the copy, so
                        // the cached array is not changed while it is being enumerated.
                        var a = this.attributes.MetaData.Where(x => x.LogicalName == attribute.LogicalName).FirstOrDefault();
                        if (a != null)
                            finalList.Remove(a);
                    }

                    this.attributes.MetaData = finalList.ToArray();
                }
                catch { /* Ignore */ }
                // If filtering throws, for example because the cached array is null, the error is
                // swallowed and the cache is returned unfiltered.
                return this.attributes;
            }
        }

        public AttributeMetadata Attribute(string inAttributeName)
        {
            // Goes through the Attributes getter, so the lookup sees the lazy load, the
            // KeepUpdated refresh and the read filter.
            return this.Attributes[inAttributeName];
        }

        public PrivilegeMetadataCacheItem Privileges
        {
            get
            {
                if (this.privileges == null)
                {
                    this.privileges = new PrivilegeMetadataCacheItem(this._connection, this);
                    // Privileges load with eRelationType.OneToMany passed as the argument, both
                    // here and on later refreshes.
                    this.privileges.UpdateMetadata(eRelationType.OneToMany);
                }
                else if (((MetaDataCollectionRU12)this.ParentCollection).KeepUpdated)
                {
                    this.privileges.UpdateMetadata(eRelationType.OneToMany);
                }
                return this.privileges;
            }
        }

        public RelationshipMetadataCacheItem<OneToManyRelationshipMetadata> RelationshipsOneToMany
        {
            get
            {
                // Follows the same lazy-create and refresh pattern as Attributes, but without
                // filtering. Each relationship getter passes the eRelationType that matches its
                // property.
                if (this.relationshipsOneToMany == null)
                {
                    this.relationshipsOneToMany = new RelationshipMetadataCacheItem<OneToManyRelationshipMetadata>(this._connection, this);
                    this.relationshipsOneToMany.UpdateMetadata(eRelationType.OneToMany);
                }
                else if (((MetaDataCollectionRU12)this.ParentCollection).KeepUpdated)
                {
                    this.relationshipsOneToMany.UpdateMetadata(eRelationType.OneToMany);
                }
                return this.relationshipsOneToMany;
            }
        }

        public RelationshipMetadataCacheItem<OneToManyRelationshipMetadata> RelationshipsManyToOne
        {
            get
            {
                if (this.relationshipsManyToOne == null)
                {
                    this.relationshipsManyToOne = new RelationshipMetadataCacheItem<OneToManyRelationshipMetadata>(this._connection, this);
                    // Passes ManyToOne although the child has the same generic type as the
                    // one-to-many cache; the argument is what tells the two loads apart.
                    this.relationshipsManyToOne.UpdateMetadata(eRelationType.ManyToOne);
                }
                else if (((MetaDataCollectionRU12)this.ParentCollection).KeepUpdated)
                {
                    this.relationshipsManyToOne.UpdateMetadata(eRelationType.ManyToOne);
                }
                return this.relationshipsManyToOne;
            }
        }

        public RelationshipMetadataCacheItem<ManyToManyRelationshipMetadata> RelationshipsManyToMany
        {
            get
            {
                // Many-to-many uses its own metadata type and passes ManyToMany on both the first
                // load and later refreshes.
                if (this.relationshipsManyToMany == null)
                {
                    this.relationshipsManyToMany = new RelationshipMetadataCacheItem<ManyToManyRelationshipMetadata>(this._connection, this);
                    this.relationshipsManyToMany.UpdateMetadata(eRelationType.ManyToMany);
                }
                else if (((MetaDataCollectionRU12)this.ParentCollection).KeepUpdated)
                {
                    this.relationshipsManyToMany.UpdateMetadata(eRelationType.ManyToMany);
                }
                return this.relationshipsManyToMany;
            }
        }
    }
}
