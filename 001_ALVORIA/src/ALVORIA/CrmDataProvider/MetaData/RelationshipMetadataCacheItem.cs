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

		/// <summary>
		/// The parent supplies the entity whose relationships are cached here and is set once in
		/// the constructor.
		/// </summary>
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
			base(inConnection, inParent.iem)
		{
			_parent = inParent;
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

		#region MetadataWrapper Overrides

		/// <summary>
		/// Type of the MetaData Object
		/// </summary>
		public override Type MetaDataType { get { return MetaData != null ? MetaData.GetType() : null; } }

		#endregion MetadataWrapper Overrides
	}
}
