/*
 * Exposes a set of related-record collections on a CRM system user. Each collection is for one
 * named relationship to plugin types, plugin type statistics, positions, posts, post comments,
 * post follows, post likes, price levels or process sessions. Every property follows one shape.
 * The getter reads the related entities stored on this instance under the relationship's schema
 * name. The setter raises a changing notification, stores the new collection under that same name,
 * then raises a changed notification. No property holds state of its own; all data lives in the
 * base entity's related-entities store, keyed by schema name.
 */
namespace CrmDataProvider.CRMWebService
{
	public partial class SystemUser : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// The schema name in the attribute and the three string literals below must stay
		/// identical; the attribute describes the relationship while the literals are the actual
		/// lookup key, so a mismatch would make the property read and write under a name the
		/// attribute does not declare.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_plugintype_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PluginType> lk_plugintype_createdonbehalfby
		{
			// Reads only what is already held on this entity instance; the base Entity has no
			// service connection, so related records appear here only after being loaded with the
			// entity or assigned through the setter.
			get
			{
				// The null second argument passes no entity role, so the relationship is
				// identified by schema name alone rather than as one side of a self-referencing
				// relationship.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PluginType>("lk_plugintype_createdonbehalfby", null);
			}
			set
			{
				// The changing notification is raised before the store is touched so listeners can
				// still read the old collection; the changed notification follows the store so
				// listeners reading the property see the new one. Swapping the order would hand
				// both events the same value.
				this.OnPropertyChanging("lk_plugintype_createdonbehalfby");
				// The whole collection is replaced, not merged: assigning two PluginType records
				// after three were held leaves exactly those two under this key.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PluginType>("lk_plugintype_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_plugintype_createdonbehalfby");
			}
		}
		/// <summary>
		/// Same target type as the property above but a separate key, so assigning here leaves the
		/// created-on-behalf collection untouched.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_plugintype_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PluginType> lk_plugintype_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PluginType>("lk_plugintype_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_plugintype_modifiedonbehalfby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PluginType>("lk_plugintype_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_plugintype_modifiedonbehalfby");
			}
		}
		/// <summary>
		/// The schema names for plugin type statistics carry a "base" segment while the element
		/// type does not; the literal is used exactly as written and must not be renamed to match
		/// the class.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_plugintypestatisticbase_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PluginTypeStatistic> lk_plugintypestatisticbase_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PluginTypeStatistic>("lk_plugintypestatisticbase_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_plugintypestatisticbase_createdonbehalfby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PluginTypeStatistic>("lk_plugintypestatisticbase_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_plugintypestatisticbase_createdonbehalfby");
			}
		}
		/// <summary>
		/// Paired with the created-on-behalf statistics collection above; each keeps its own entry
		/// in the related-entities store.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_plugintypestatisticbase_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PluginTypeStatistic> lk_plugintypestatisticbase_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PluginTypeStatistic>("lk_plugintypestatisticbase_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_plugintypestatisticbase_modifiedonbehalfby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PluginTypeStatistic>("lk_plugintypestatisticbase_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_plugintypestatisticbase_modifiedonbehalfby");
			}
		}
		/// <summary>
		/// Position is reachable through several distinct relationships; each property reads and
		/// writes only its own key. For example, setting this one to two Position records changes
		/// nothing returned by the modified-by properties.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_position_createdby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.Position> lk_position_createdby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.Position>("lk_position_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_position_createdby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.Position>("lk_position_createdby", null, value);
				this.OnPropertyChanged("lk_position_createdby");
			}
		}
		/// <summary>
		/// Differs from the created-by relationship only in its key; both return Position records,
		/// so callers must choose the property by relationship, not by element type.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_position_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.Position> lk_position_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.Position>("lk_position_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_position_createdonbehalfby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.Position>("lk_position_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_position_createdonbehalfby");
			}
		}
		/// <summary>
		/// Setting this collection raises notifications naming only this property, so bindings on
		/// the other Position collections are not refreshed.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_position_modifiedby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.Position> lk_position_modifiedby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.Position>("lk_position_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_position_modifiedby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.Position>("lk_position_modifiedby", null, value);
				this.OnPropertyChanged("lk_position_modifiedby");
			}
		}
		/// <summary>
		/// Completes the set of Position relationships; the same pattern of key, role and
		/// notification order applies.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_position_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.Position> lk_position_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.Position>("lk_position_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_position_modifiedonbehalfby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.Position>("lk_position_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_position_modifiedonbehalfby");
			}
		}
		/// <summary>
		/// Post has both created-by and created-on-behalf collections; they are independent keys
		/// and can hold different records for the same user.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_post_createdby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.Post> lk_post_createdby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.Post>("lk_post_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_post_createdby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.Post>("lk_post_createdby", null, value);
				this.OnPropertyChanged("lk_post_createdby");
			}
		}
		/// <summary>
		/// The getter returns whatever is stored under this key and performs no filtering by the
		/// post's own fields.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_post_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.Post> lk_post_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.Post>("lk_post_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_post_createdonbehalfby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.Post>("lk_post_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_post_createdonbehalfby");
			}
		}
		/// <summary>
		/// The generic argument fixes the element type returned, so this key must only ever hold
		/// Post records.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_post_modifiedby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.Post> lk_post_modifiedby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.Post>("lk_post_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_post_modifiedby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.Post>("lk_post_modifiedby", null, value);
				this.OnPropertyChanged("lk_post_modifiedby");
			}
		}
		/// <summary>
		/// Last of the Post relationships; assigning it fires its own changing and changed pair.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_post_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.Post> lk_post_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.Post>("lk_post_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_post_modifiedonbehalfby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.Post>("lk_post_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_post_modifiedonbehalfby");
			}
		}
		/// <summary>
		/// Only created-by and created-on-behalf collections are defined here for post comments.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_postcomment_createdby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PostComment> lk_postcomment_createdby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PostComment>("lk_postcomment_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_postcomment_createdby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PostComment>("lk_postcomment_createdby", null, value);
				this.OnPropertyChanged("lk_postcomment_createdby");
			}
		}
		/// <summary>
		/// Same pattern as the created-by collection, stored under its own key.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_postcomment_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PostComment> lk_postcomment_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PostComment>("lk_postcomment_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_postcomment_createdonbehalfby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PostComment>("lk_postcomment_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_postcomment_createdonbehalfby");
			}
		}
		/// <summary>
		/// The literal keeps its mixed casing exactly as in the attribute; reads and writes use
		/// this precise string, so changing its case alters which store entry is addressed.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_PostFollow_createdby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PostFollow> lk_PostFollow_createdby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PostFollow>("lk_PostFollow_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_PostFollow_createdby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PostFollow>("lk_PostFollow_createdby", null, value);
				this.OnPropertyChanged("lk_PostFollow_createdby");
			}
		}
		/// <summary>
		/// Uses an all-lowercase schema name, unlike the created-by follow relationship above; the
		/// two must each be kept as written.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_postfollow_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PostFollow> lk_postfollow_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PostFollow>("lk_postfollow_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_postfollow_createdonbehalfby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PostFollow>("lk_postfollow_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_postfollow_createdonbehalfby");
			}
		}
		/// <summary>
		/// Post likes expose created-by and created-on-behalf collections, each under its own key.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_postlike_createdby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PostLike> lk_postlike_createdby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PostLike>("lk_postlike_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_postlike_createdby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PostLike>("lk_postlike_createdby", null, value);
				this.OnPropertyChanged("lk_postlike_createdby");
			}
		}
		/// <summary>
		/// Independent of the created-by likes collection; replacing one does not clear the other.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_postlike_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PostLike> lk_postlike_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PostLike>("lk_postlike_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_postlike_createdonbehalfby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PostLike>("lk_postlike_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_postlike_createdonbehalfby");
			}
		}
		/// <summary>
		/// Price level schema names differ between properties, some with a "base" segment and some
		/// without, yet all four return PriceLevel records.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_pricelevel_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PriceLevel> lk_pricelevel_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PriceLevel>("lk_pricelevel_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_pricelevel_createdonbehalfby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PriceLevel>("lk_pricelevel_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_pricelevel_createdonbehalfby");
			}
		}
		/// <summary>
		/// Replacing this collection raises notifications for this property name only.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_pricelevel_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PriceLevel> lk_pricelevel_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PriceLevel>("lk_pricelevel_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_pricelevel_modifiedonbehalfby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PriceLevel>("lk_pricelevel_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_pricelevel_modifiedonbehalfby");
			}
		}
		/// <summary>
		/// Keyed with the "base" form of the name; the literal is the lookup key and must match the
		/// attribute exactly.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_pricelevelbase_createdby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PriceLevel> lk_pricelevelbase_createdby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PriceLevel>("lk_pricelevelbase_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_pricelevelbase_createdby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PriceLevel>("lk_pricelevelbase_createdby", null, value);
				this.OnPropertyChanged("lk_pricelevelbase_createdby");
			}
		}
		/// <summary>
		/// The last price level relationship, following the same read, notify, store, notify order.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_pricelevelbase_modifiedby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PriceLevel> lk_pricelevelbase_modifiedby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PriceLevel>("lk_pricelevelbase_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_pricelevelbase_modifiedby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PriceLevel>("lk_pricelevelbase_modifiedby", null, value);
				this.OnPropertyChanged("lk_pricelevelbase_modifiedby");
			}
		}
		/// <summary>
		/// Process sessions are related through cancellation and completion relationships rather
		/// than the created or modified ones used above.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_processsession_canceledby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.ProcessSession> lk_processsession_canceledby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.ProcessSession>("lk_processsession_canceledby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_processsession_canceledby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.ProcessSession>("lk_processsession_canceledby", null, value);
				this.OnPropertyChanged("lk_processsession_canceledby");
			}
		}
		/// <summary>
		/// Separate from the canceled-by collection; a session record placed here is not visible
		/// through that property unless also assigned there.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_processsession_completedby")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.ProcessSession> lk_processsession_completedby
		{
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.ProcessSession>("lk_processsession_completedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_processsession_completedby");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.ProcessSession>("lk_processsession_completedby", null, value);
				// The changed notification is raised after the store is updated, as in every
				// setter in this class, so handlers always observe the new collection.
				this.OnPropertyChanged("lk_processsession_completedby");
			}
		}
	}
}
