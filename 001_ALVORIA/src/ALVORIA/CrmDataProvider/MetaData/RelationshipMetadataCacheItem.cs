/*
 * Keeps a cache of one kind of relationship metadata for a single entity, keyed by metadata id,
 * and refreshes it incrementally from CRM. UpdateMetadata asks the server for just the parent
 * entity's matching relationship property, passing the stored TimeStamp so that only changes since
 * that stamp come back. It removes ids reported as deleted, upserts returned items of type T,
 * republishes the MetaData array and then stores the new server version stamp. The parent item's
 * MetaData must carry a LogicalName before an update.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;

namespace ALVORIA.CrmDataProvider.MetaData
{
	/// <summary>
	/// Item in MetaDataCache holding relationship metadata of an entity
	/// </summary>
	public class RelationshipMetadataCacheItem<T> : MetadataWrapper<T[]> where T : RelationshipMetadataBase
	{
		#region Fields

		private EntityMetadataCacheItem _parent = null;

		/// <summary>
		/// Indexed Collection of Entities
		/// </summary>
		private Dictionary<Guid, T> _meta = new Dictionary<Guid, T>();
		#endregion Fields

		#region Constructors

		/// <summary>
		/// Inits instance
		/// </summary>
		public RelationshipMetadataCacheItem(ConnectionAbstractor inConnection, EntityMetadataCacheItem inParent) :
			base(inConnection, inParent.ParentCollection)
		{
			_parent = inParent;
		}

		/// <summary>
		/// Instantiates an item holding the given relationships
		/// </summary>
		public RelationshipMetadataCacheItem(ConnectionAbstractor inConnection, EntityMetadataCacheItem inParent, IEnumerable<T> inCache) :
			this(inConnection, inParent)
		{
			if (inCache != null)
			{
				foreach (var meta in inCache)
				{
					// Indexer assignment lets a repeated id keep the last item instead of
					// throwing, and a null MetadataId becomes Guid.Empty.
					_meta[meta.MetadataId.GetValueOrDefault()] = meta;
				}
			}
			// Publishes a snapshot array, which stays empty when inCache is null.
			MetaData = new List<T>(_meta.Values).ToArray();
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Entity the relationships belong to
		/// </summary>
		internal EntityMetadataCacheItem Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// Updates the relationships of the parent entity from CRM
		/// </summary>
		/// <param name="inRelationType">Which of the entity's relationships this item holds</param>
		public override bool UpdateMetadata(EntityMetadataCacheItem.eRelationType inRelationType = EntityMetadataCacheItem.eRelationType.None)
		{
			string lProperty;
			switch (inRelationType)
			{
				case EntityMetadataCacheItem.eRelationType.OneToMany: lProperty = "OneToManyRelationships"; break;
				case EntityMetadataCacheItem.eRelationType.ManyToOne: lProperty = "ManyToOneRelationships"; break;
				case EntityMetadataCacheItem.eRelationType.ManyToMany: lProperty = "ManyToManyRelationships"; break;
				// Any other value, including None, returns false without sending a request.
				default: return false;
			}

			try
			{
				EntityQueryExpression lQueryExpression = new EntityQueryExpression()
				{
					Criteria = new MetadataFilterExpression(),
					Properties = new MetadataPropertiesExpression() { AllProperties = false }
				};
				lQueryExpression.Criteria.Conditions.Add(
					new MetadataConditionExpression("LogicalName", MetadataConditionOperator.Equals, Parent.MetaData.LogicalName));
				// Only this one property is requested, so the response fills only the matching
				// relationship list.
				lQueryExpression.Properties.PropertyNames.Add(lProperty);

				// Passing the stamp saved by the last successful update asks the server only for
				// changes made since then.
				RetrieveMetadataChangesRequest lRequest = new RetrieveMetadataChangesRequest()
				{
					ClientVersionStamp = TimeStamp,
					Query = lQueryExpression,
					DeletedMetadataFilters = DeletedMetadataFilters.Relationship,
				};
				// Any failure here, including a rejected stamp, drops to the catch and returns
				// false, leaving the cache and the stamp unchanged.
				RetrieveMetadataChangesResponse lResponse = (RetrieveMetadataChangesResponse)_connection.Execute(lRequest);

				if (lResponse.DeletedMetadata != null && lResponse.DeletedMetadata.ContainsKey(DeletedMetadataFilters.Relationship))
				{
					foreach (var lId in lResponse.DeletedMetadata[DeletedMetadataFilters.Relationship])
					{
						_meta.Remove(lId);
					}
				}

				if (lResponse.EntityMetadata.Count > 0)
				{
					EntityMetadata lEntity = lResponse.EntityMetadata[0];
					IEnumerable<RelationshipMetadataBase> lRelations =
						inRelationType == EntityMetadataCacheItem.eRelationType.OneToMany ? lEntity.OneToManyRelationships
						: inRelationType == EntityMetadataCacheItem.eRelationType.ManyToOne ? (IEnumerable<RelationshipMetadataBase>)lEntity.ManyToOneRelationships
						: lEntity.ManyToManyRelationships;
					// The as cast skips relationships whose runtime type is not T.
					foreach (var lMeta in lRelations ?? new RelationshipMetadataBase[0])
					{
						T lItem = lMeta as T;
						if (lItem != null)
						{
							_meta[lItem.MetadataId.GetValueOrDefault()] = lItem;
						}
					}
					MetaData = new List<T>(_meta.Values).ToArray();
					RaiseUpdated();
				}

				// Saved only after deletions and upserts are applied, so the next call continues
				// from this point.
				TimeStamp = lResponse.ServerVersionStamp;
				// Republished even when no entity came back, so removals alone still reach
				// MetaData, though RaiseUpdated is then not called.
				MetaData = new List<T>(_meta.Values).ToArray();
				return true;
			}
			catch
			{
			}
			return false;
		}

		#endregion Public Methods

		#region MetadataWrapper Overrides

		/// <summary>
		/// Type of the MetaData Object
		/// </summary>
		public override Type MetaDataType { get { return MetaData != null ? MetaData.GetType() : null; } }

		#endregion MetadataWrapper Overrides
	}
}
