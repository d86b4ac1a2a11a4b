using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;

namespace ALVORIA.CrmDataProvider.MetaData
{
	/// <summary>
	/// Item in MetaDataCache of type <see cref="SecurityPrivilegeMetadata"/>
	/// </summary>
	public class PrivilegeMetadataCacheItem : MetadataWrapper<SecurityPrivilegeMetadata[]>
	{
		#region Fields

		private EntityMetadataCacheItem _parent = null;

		/// <summary>
		/// Indexed Collection of Metadata
		/// </summary>
		private Dictionary<Guid, SecurityPrivilegeMetadata> _meta = new Dictionary<Guid, SecurityPrivilegeMetadata>();

		/// <summary>
		/// Indexed Collection of Metadata
		/// </summary>
		private Dictionary<String, SecurityPrivilegeMetadata> _metaByName = new Dictionary<string, SecurityPrivilegeMetadata>();

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Inits instance
		/// </summary>
		public PrivilegeMetadataCacheItem(ConnectionAbstractor inConnection, EntityMetadataCacheItem inParent) :
			base(inConnection, inParent.ParentCollection)
		{
			Parent = inParent;
		}

		/// <summary>
		/// Instantiates a new item
		/// </summary>
		/// <param name="inConnection">Connection to Microsoft Dynamics CRM</param>
		public PrivilegeMetadataCacheItem(ConnectionAbstractor inConnection, EntityMetadataCacheItem inParent, IEnumerable<SecurityPrivilegeMetadata> inCache) :
			this(inConnection, inParent)
		{
			foreach (var meta in inCache)
			{
				// Both indexes are filled from the same item, so a duplicate privilege id or a
				// name that differs only in case throws ArgumentException and aborts construction.
				_meta.Add(meta.PrivilegeId, meta);
				_metaByName.Add(meta.Name.ToLower(), meta);
			}

			// MetaData is a snapshot array; it must be rebuilt after every change to _meta or
			// readers keep seeing the old set.
			MetaData = _meta.Values.ToArray();
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Entity the privileges belong to
		/// </summary>
		internal EntityMetadataCacheItem Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// Updates metadata from CRM
		/// </summary>
		/// <param name="inRelationType">Not used for privileges</param>
		public override bool UpdateMetadata(EntityMetadataCacheItem.eRelationType inRelationType = EntityMetadataCacheItem.eRelationType.None)
		{
			RetrieveMetadataChangesResponse lResponse = null;

			try
			{
				// Create entity query for retrieving privilege metadata.
				EntityQueryExpression lQueryExpression = new EntityQueryExpression()
				{
					Criteria = new MetadataFilterExpression(),
					Properties = new MetadataPropertiesExpression() { AllProperties = false }
				};

				// Set  criteria
				lQueryExpression.Criteria.Conditions.Add(
					new MetadataConditionExpression(
							"LogicalName",
							MetadataConditionOperator.Equals,
							Parent.MetaData.LogicalName));

				// Set properties to retrieve.
				lQueryExpression.Properties.PropertyNames.AddRange(
					"Privileges");

				// Create retrieve request.
				RetrieveMetadataChangesRequest lRequest = new RetrieveMetadataChangesRequest()
				{
					ClientVersionStamp = TimeStamp,
					Query = lQueryExpression,
					DeletedMetadataFilters = DeletedMetadataFilters.Attribute,
				};

				// Retrieve organization response.
				try
				{
					lResponse = (_connection.Execute(lRequest) as RetrieveMetadataChangesResponse);
				}
				catch (Exception)
				{
					// A failed delta request is retried once as a full retrieval with no version
					// stamp; if the stamp was already empty the failure is rethrown.
					if (!String.IsNullOrEmpty(lRequest.ClientVersionStamp))
					{
						lRequest.ClientVersionStamp = null;
						lResponse = (_connection.Execute(lRequest) as RetrieveMetadataChangesResponse);
					}
					else
					{
						throw;
					}
				}



				// Deleted privileges are reported under the Attribute filter, which is the only
				// deleted-metadata kind this request asks for.
				if (lResponse.DeletedMetadata.ContainsKey(DeletedMetadataFilters.Attribute))
				{
					// Remove deleted privileges
					foreach (var lId in lResponse.DeletedMetadata[DeletedMetadataFilters.Attribute])
					{
						if (_meta.ContainsKey(lId))
						{
							// The name entry is removed first because the name is read from the
							// _meta entry that is removed next.
							_metaByName.Remove(_meta[lId].Name.ToLower());
							_meta.Remove(lId);
						}
					}
				}

				if (lResponse.EntityMetadata.Count > 0)
				{
					foreach (var lMeta in lResponse.EntityMetadata[0].Privileges)
					{
						// A returned privilege that is already cached replaces the cached entry,
						// for example after a full retrieval following the retry.
						_meta[lMeta.PrivilegeId] = lMeta;
						_metaByName[lMeta.Name.ToLower()] = lMeta;
					}

					MetaData = _meta.Values.ToArray();
					RaiseUpdated();
				}

				// The stamp advances only after both indexes are updated, so a failed update is
				// fetched again from the same point next time.
				TimeStamp = lResponse.ServerVersionStamp;
				MetaData = _meta.Values.ToArray();

				return true;
			}
			catch
			{
			}

			// Every error, including one rethrown by the retry, is swallowed and reported only as
			// false.
			return false;
		}
		#endregion Public Methods

		#region MetadataWrapper Overrides

		/// <summary>
		/// Type of the MetaData Object
		/// </summary>
		public override Type MetaDataType { get { return MetaData != null ? MetaData.GetType() : null; } }

		#endregion MetadataWrapper Overrides

		#region Indexers

		/// <summary>
		/// Returns the SecurityPrivilegeMetadata based on Privilege Name, returns null if it doesn't exist
		/// </summary>
		/// <param name="inPrivilegeName">Privilege Name</param>
		/// <returns>SecurityPrivilegeMetadata in Cache, null if it doesn't exist</returns>
		public SecurityPrivilegeMetadata this[string inPrivilegeName]
		{
			get
			{
				// Names are matched case-insensitively because both indexes store lower-cased
				// keys; a null name throws NullReferenceException.
				if (_metaByName.ContainsKey(inPrivilegeName.ToLower()))
				{
					return _metaByName[inPrivilegeName.ToLower()];
				}

				return null;
			}
  }

		#endregion Indexers
	}
}
