using Microsoft.Xrm.Sdk.Metadata;

namespace ALVORIA.CrmDataProvider.MetaData
{
	/// <summary>
	/// Parts of an entity's metadata that a collection loads only on demand: when the cached
	/// entity came without them, the collection loads the entity's details and the parts are read
	/// from the entry it then holds.
	/// </summary>
	public static class EntityMetadataExtensions
	{
		public static AttributeMetadata[] AttributesOnDemand(this EntityMetadata inEntity, MetaDataCollection inCollection)
		{
			return LoadDetails(inEntity, inCollection, inEntity.Attributes == null).Attributes;
		}

		public static SecurityPrivilegeMetadata[] PrivilegesOnDemand(this EntityMetadata inEntity, MetaDataCollection inCollection)
		{
			return LoadDetails(inEntity, inCollection, inEntity.Privileges == null).Privileges;
		}

		private static EntityMetadata LoadDetails(EntityMetadata inEntity, MetaDataCollection inCollection, bool inMissing)
		{
			if (!inMissing)
			{
				return inEntity;
			}
			inCollection.PostLoadDetails(inEntity.LogicalName, EntityFilters.All);
			return inCollection[inEntity.LogicalName] ?? inEntity;
		}
	}
}
