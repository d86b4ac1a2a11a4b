/*
 * Contract for a collection of CRM entity metadata. Lookups work by type code or schema name
 * through two indexers and several methods. It also offers lists of all, customizable, activity
 * and line-item-count entities. Refresh, verify and save members manage the contents, while the
 * update and delete handlers take a MetadataWrapper.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xrm.Sdk.Metadata;

namespace ALVORIA.CrmDataProvider.MetaData
{
    public interface MetaDataCollection
    {
        Guid InstanceID { get; }
        EntityMetaDataComparer.SortOrder SortOrder { get; set; }

        bool RaiseMetadataRefreshRequired();
        void HandleEntityUpdatedEvent(MetadataWrapper inMetadata);
        void HandleEntityDeletedEvent(MetadataWrapper inMetadata);
        void SaveToCrmCache();
        void RefreshMetaData(bool inTryRetrieveFromSettingsCache);
        void Verify();

        /// <summary>
        /// The int and string indexers overload on argument type, so an entity type code and a
        /// schema name reach different lookups.
        /// </summary>
        EntityMetadata this[int inEntityTypeCode] { get; }
        EntityMetadata this[string inEntitySchemaName] { get; }

        EntityMetadata GetCustomizeableEntity(int inEntityTypeCode);
        EntityMetadata GetCustomizeableEntity(string inEntitySchemaName);
        string GetEntityNameByTypeCode(int inEntityTypeCode);
        /// <summary>
        /// The int? return type lets this yield null instead of a type code.
        /// </summary>
        int? GetEntityTypeCodeFromName(string inEntitySchemaName);

        List<EntityMetadata> Entities { get; }
        List<EntityMetadata> CustomizeableEntities { get; }
        List<EntityMetadata> ActivityEntities { get; }
        List<EntityMetadata> EntitiesForLineItemCount { get; }

        bool CheckEntityExists(string entityLogicalName);
        bool CheckAttributeExists(string inEntityLogicalName, string inAttributeLogicalName);
        bool CheckRelationExists(string relationSchemaName);
        List<RelationshipMetadataBase> GetRelations(string inFromEntity, string inToEntity);
        string GetEntityNameFromUrlList(int inEntityObjectTypeCode);
        string GetRelativeEntityOpenUrlFromUrlList2011(string inEntitySchemaName);
        /// <summary>
        /// This overload adds an id, so the URL can point to one record rather than the entity
        /// alone.
        /// </summary>
        string GetRelativeEntityOpenUrlFromUrlList2011(string inEntitySchemaName, Guid id);
        string GetRelativeEntityOpenUrlFromUrlList2011ContentPage(string inEntitySchemaName, Guid id);
        /// <summary>
        /// defaultFilter is optional; when it is omitted, EntityFilters.All is used.
        /// </summary>
        void PostLoadDetails(string inEntityName, EntityFilters defaultFilter = EntityFilters.All);
    }
}
