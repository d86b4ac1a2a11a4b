/*
 * Gives a SystemUser entity typed access to records linked to it through one-to-many
 * relationships: tracker, temp, Publisher, PublisherAddress, QuarterlyFiscalCalendar and Queue
 * records. Every property is a thin wrapper over the Entity base class. The getter reads the
 * relationship by its schema name through GetRelatedEntities. The setter writes it through
 * SetRelatedEntities, between an OnPropertyChanging and an OnPropertyChanged call. The shared
 * state is the RelatedEntities collection inherited from Entity, keyed by schema name and role, so
 * the same string must appear in the attribute, the get call and the set call.
 */
namespace CrmDataProvider.CRMWebService
{
	/// <summary>
	/// 'SystemUser'.<br />
	/// 
	/// </summary>
	public partial class SystemUser : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// 1:N, 'lk_alvoria_belmetixextractorservicetracker_createdby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixextractorservicetracker_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker> lk_alvoria_belmetixextractorservicetracker_createdby
		{
			// The getter only reads what this instance already holds in RelatedEntities and sends
			// nothing to the server. If the relationship was never retrieved or assigned, the
			// Entity base returns null rather than an empty sequence, so callers must check for
			// null before enumerating.
			get
			{
				// The role argument is null because the other end is a different entity type. A
				// role is only needed to tell the two ends apart when a relationship links an
				// entity to itself.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker>("lk_alvoria_belmetixextractorservicetracker_createdby", null);
			}
			// Assigning replaces the whole related set stored under this key rather than appending
			// to it. To add one tracker record, build the complete sequence, existing records
			// included, and assign that.
			set
			{
				// The changing call comes before the write, so anything it notifies can still read
				// the old related set through the getter.
				this.OnPropertyChanging("lk_alvoria_belmetixextractorservicetracker_createdby");
				// Passing null removes the relationship entry, after which the getter yields null
				// again. Passing an empty sequence keeps the entry, so the getter then yields an
				// empty sequence, not null.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker>("lk_alvoria_belmetixextractorservicetracker_createdby", null, value);
				// The changed call follows the write so that a listener re-reading the property
				// gets the new set. The string passed equals the property name, which is what
				// property-change listeners match on.
				this.OnPropertyChanged("lk_alvoria_belmetixextractorservicetracker_createdby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_alvoria_belmetixextractorservicetracker_createdonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixextractorservicetracker_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker> lk_alvoria_belmetixextractorservicetracker_createdonbehalfby
		{
			// This differs from the created-by relationship above only in its schema name. The two
			// are stored under separate keys, so assigning one leaves the other untouched.
			get
			{
				// For example, if only lk_alvoria_belmetixextractorservicetracker_createdby was
				// loaded for a user, this getter still returns null, because its own key is absent
				// from RelatedEntities.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker>("lk_alvoria_belmetixextractorservicetracker_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetixextractorservicetracker_createdonbehalfby");
				// The element type here must match the getter's. When the set is read back, each
				// stored record is converted to the getter's generic type.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker>("lk_alvoria_belmetixextractorservicetracker_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixextractorservicetracker_createdonbehalfby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_alvoria_belmetixextractorservicetracker_modifiedby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixextractorservicetracker_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker> lk_alvoria_belmetixextractorservicetracker_modifiedby
		{
			get
			{
				// A misspelt schema name would not raise an error. It would look up a different
				// key, find nothing and return null, so the string must match the attribute
				// exactly.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker>("lk_alvoria_belmetixextractorservicetracker_modifiedby", null);
			}
			set
			{
				// If SetRelatedEntities throws, the changing notification has already been raised
				// but the changed one below is never reached. Listeners may therefore see a change
				// begin without ever seeing it end.
				this.OnPropertyChanging("lk_alvoria_belmetixextractorservicetracker_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker>("lk_alvoria_belmetixextractorservicetracker_modifiedby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixextractorservicetracker_modifiedby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_alvoria_belmetixextractorservicetracker_modifiedonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixextractorservicetracker_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker> lk_alvoria_belmetixextractorservicetracker_modifiedonbehalfby
		{
			get
			{
				// The result reflects only what was loaded on this instance at the time of the
				// call. Records linked on the server afterwards do not appear until the
				// relationship is loaded again.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker>("lk_alvoria_belmetixextractorservicetracker_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetixextractorservicetracker_modifiedonbehalfby");
				// Assigning here does not touch the modified-by relationship. A record that
				// belongs in both must be included in both assignments.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker>("lk_alvoria_belmetixextractorservicetracker_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixextractorservicetracker_modifiedonbehalfby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_alvoria_belmetixtemp_createdby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixtemp_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.alvoria_belmetixtemp> lk_alvoria_belmetixtemp_createdby
		{
			get
			{
				// The temporary records come back typed as alvoria_belmetixtemp, so the generic
				// argument must match the entity class bound to this relationship.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixtemp>("lk_alvoria_belmetixtemp_createdby", null);
			}
			set
			{
				// Same order as every setter here: notify before, store, notify after. Moving the
				// store outside that pair would break listeners that compare old and new values.
				this.OnPropertyChanging("lk_alvoria_belmetixtemp_createdby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixtemp>("lk_alvoria_belmetixtemp_createdby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixtemp_createdby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_alvoria_belmetixtemp_createdonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixtemp_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.alvoria_belmetixtemp> lk_alvoria_belmetixtemp_createdonbehalfby
		{
			get
			{
				// The generic argument decides which class each stored record is converted to. It
				// is alvoria_belmetixtemp for all four temp relationships, in both getter and
				// setter.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixtemp>("lk_alvoria_belmetixtemp_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetixtemp_createdonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixtemp>("lk_alvoria_belmetixtemp_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixtemp_createdonbehalfby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_alvoria_belmetixtemp_modifiedby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixtemp_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.alvoria_belmetixtemp> lk_alvoria_belmetixtemp_modifiedby
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixtemp>("lk_alvoria_belmetixtemp_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetixtemp_modifiedby");
				// The sequence passed in is stored under this relationship's key. Assigning null
				// instead clears the key, so the getter returns null rather than an empty set.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixtemp>("lk_alvoria_belmetixtemp_modifiedby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixtemp_modifiedby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_alvoria_belmetixtemp_modifiedonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixtemp_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.alvoria_belmetixtemp> lk_alvoria_belmetixtemp_modifiedonbehalfby
		{
			get
			{
				// Null means this relationship was never loaded or assigned. It does not mean the
				// user has no such records on the server.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixtemp>("lk_alvoria_belmetixtemp_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetixtemp_modifiedonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetixtemp>("lk_alvoria_belmetixtemp_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixtemp_modifiedonbehalfby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_publisher_createdby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_publisher_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Publisher> lk_publisher_createdby
		{
			get
			{
				// Publisher relationships use the Publisher class, while the address relationships
				// below use PublisherAddress. Swapping the generic arguments would convert records
				// into the wrong class.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Publisher>("lk_publisher_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_publisher_createdby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Publisher>("lk_publisher_createdby", null, value);
				this.OnPropertyChanged("lk_publisher_createdby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_publisher_modifiedby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_publisher_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Publisher> lk_publisher_modifiedby
		{
			get
			{
				// The key lk_publisher_modifiedby must stay as written. The on-behalf-of Publisher
				// relationships further down use the lk_publisherbase prefix instead, so the pairs
				// cannot share a naming pattern.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Publisher>("lk_publisher_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_publisher_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Publisher>("lk_publisher_modifiedby", null, value);
				this.OnPropertyChanged("lk_publisher_modifiedby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_publisheraddressbase_createdby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_publisheraddressbase_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PublisherAddress> lk_publisheraddressbase_createdby
		{
			get
			{
				// Address records live under lk_publisheraddressbase keys, so a lookup by any
				// shortened form of the name would find nothing and return null.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PublisherAddress>("lk_publisheraddressbase_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_publisheraddressbase_createdby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PublisherAddress>("lk_publisheraddressbase_createdby", null, value);
				this.OnPropertyChanged("lk_publisheraddressbase_createdby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_publisheraddressbase_createdonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_publisheraddressbase_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PublisherAddress> lk_publisheraddressbase_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PublisherAddress>("lk_publisheraddressbase_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_publisheraddressbase_createdonbehalfby");
				// The role argument is again null: PublisherAddress and SystemUser are different
				// entity types, so the relationship needs no role to pick an end.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PublisherAddress>("lk_publisheraddressbase_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_publisheraddressbase_createdonbehalfby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_publisheraddressbase_modifiedby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_publisheraddressbase_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PublisherAddress> lk_publisheraddressbase_modifiedby
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PublisherAddress>("lk_publisheraddressbase_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_publisheraddressbase_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PublisherAddress>("lk_publisheraddressbase_modifiedby", null, value);
				this.OnPropertyChanged("lk_publisheraddressbase_modifiedby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_publisheraddressbase_modifiedonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_publisheraddressbase_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PublisherAddress> lk_publisheraddressbase_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PublisherAddress>("lk_publisheraddressbase_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_publisheraddressbase_modifiedonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PublisherAddress>("lk_publisheraddressbase_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_publisheraddressbase_modifiedonbehalfby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_publisherbase_createdonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_publisherbase_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Publisher> lk_publisherbase_createdonbehalfby
		{
			get
			{
				// The prefix is lk_publisherbase here but lk_publisher in the created-by and
				// modified-by properties above. Each key must be copied exactly as written, not
				// made to match its neighbours.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Publisher>("lk_publisherbase_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_publisherbase_createdonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Publisher>("lk_publisherbase_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_publisherbase_createdonbehalfby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_publisherbase_modifiedonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_publisherbase_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Publisher> lk_publisherbase_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Publisher>("lk_publisherbase_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_publisherbase_modifiedonbehalfby");
				// Replacing this set does not change lk_publisher_modifiedby, which is stored
				// under its own key even though both return Publisher records.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Publisher>("lk_publisherbase_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_publisherbase_modifiedonbehalfby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_quarterlyfiscalcalendar_createdby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_quarterlyfiscalcalendar_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar> lk_quarterlyfiscalcalendar_createdby
		{
			get
			{
				// Fiscal calendar records are converted to QuarterlyFiscalCalendar on read. An
				// unloaded relationship yields null here, like every other getter in this class.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar>("lk_quarterlyfiscalcalendar_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quarterlyfiscalcalendar_createdby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar>("lk_quarterlyfiscalcalendar_createdby", null, value);
				this.OnPropertyChanged("lk_quarterlyfiscalcalendar_createdby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_quarterlyfiscalcalendar_createdonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_quarterlyfiscalcalendar_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar> lk_quarterlyfiscalcalendar_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar>("lk_quarterlyfiscalcalendar_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quarterlyfiscalcalendar_createdonbehalfby");
				// The property name and the schema name are the same string in all three calls. A
				// listener mapping the notified name back to a property therefore finds this
				// property.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar>("lk_quarterlyfiscalcalendar_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_quarterlyfiscalcalendar_createdonbehalfby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_quarterlyfiscalcalendar_modifiedby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_quarterlyfiscalcalendar_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar> lk_quarterlyfiscalcalendar_modifiedby
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar>("lk_quarterlyfiscalcalendar_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quarterlyfiscalcalendar_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar>("lk_quarterlyfiscalcalendar_modifiedby", null, value);
				this.OnPropertyChanged("lk_quarterlyfiscalcalendar_modifiedby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_quarterlyfiscalcalendar_modifiedonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_quarterlyfiscalcalendar_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar> lk_quarterlyfiscalcalendar_modifiedonbehalfby
		{
			get
			{
				// For example, a user fetched with only lk_quarterlyfiscalcalendar_modifiedby
				// loaded returns a set from that getter but null from this one.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar>("lk_quarterlyfiscalcalendar_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quarterlyfiscalcalendar_modifiedonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar>("lk_quarterlyfiscalcalendar_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_quarterlyfiscalcalendar_modifiedonbehalfby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_quarterlyfiscalcalendar_salespersonid'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_quarterlyfiscalcalendar_salespersonid")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar> lk_quarterlyfiscalcalendar_salespersonid
		{
			get
			{
				// This name ends in salespersonid rather than a created or modified suffix. The
				// mechanics are the same: only the key read from RelatedEntities differs.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar>("lk_quarterlyfiscalcalendar_salespersonid", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quarterlyfiscalcalendar_salespersonid");
				// Storing a new sequence here overwrites any calendar set loaded earlier under
				// this key. Records not in the assigned sequence are dropped from this instance's
				// view of the relationship.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QuarterlyFiscalCalendar>("lk_quarterlyfiscalcalendar_salespersonid", null, value);
				this.OnPropertyChanged("lk_quarterlyfiscalcalendar_salespersonid");
			}
		}

		/// <summary>
		/// 1:N, 'lk_queue_createdonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_queue_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Queue> lk_queue_createdonbehalfby
		{
			get
			{
				// Queue records are read from RelatedEntities and converted to Queue. A null
				// result means this key was never filled on this instance, not that no queues
				// exist.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Queue>("lk_queue_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_queue_createdonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Queue>("lk_queue_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_queue_createdonbehalfby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_queue_modifiedonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_queue_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Queue> lk_queue_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Queue>("lk_queue_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_queue_modifiedonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Queue>("lk_queue_modifiedonbehalfby", null, value);
				// Both notifications use the same string as the set call. A listener that re-reads
				// this property after the changed call therefore sees exactly the Queue records
				// just assigned.
				this.OnPropertyChanged("lk_queue_modifiedonbehalfby");
			}
		}
	}
}
