/*
 * Extends the early-bound SystemUser entity with one collection property per one-to-many
 * relationship from a user to queue, queue item, quote, quote close, quote detail, recurrence rule
 * and recurring appointment master records. Each getter reads the records already attached to this
 * instance under that relationship's schema name, and each setter replaces them, so nothing here
 * contacts the server. Loading or saving the links happens wherever the entity is retrieved or
 * submitted. Every setter wraps its write in change notifications for the same name. The schema
 * name string appears in the attribute and four more times per property, and all copies must agree
 * for reads, writes and query mapping to line up.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
namespace CrmDataProvider.CRMWebService
{
	/// <summary>
	/// 'SystemUser'.<br />
	/// 
	/// </summary>
	public partial class SystemUser : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		#region RelationshipSchemaName
		/// <summary>
		/// 1:N, 'lk_queuebase_createdby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_queuebase_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Queue> lk_queuebase_createdby
		{
			// The getter works on the base Entity's in-memory RelatedEntities collection, so it
			// shows only what was retrieved along with this user or assigned through the setter
			// below; reading an unloaded relationship does not trigger a fetch.
			get
			{
				// The null argument is the entity role, which only matters when both ends of a
				// relationship are the same entity type; Queue differs from SystemUser, so no role
				// is passed. When nothing is stored under this name the SDK returns null rather
				// than an empty sequence, so callers should check before enumerating.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Queue>("lk_queuebase_createdby", null);
			}
			set
			{
				// Raised before the store is touched, so a listener for INotifyPropertyChanging
				// can still read the previous Queue set through the getter.
				this.OnPropertyChanging("lk_queuebase_createdby");
				// Replaces the whole stored collection for this relationship rather than merging:
				// assigning two queues after three were loaded leaves two.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Queue>("lk_queuebase_createdby", null, value);
				// Raised after the write, so a listener that re-reads the property sees the new
				// value; swapping this line with the previous one would notify before the data
				// changed.
				this.OnPropertyChanged("lk_queuebase_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_queuebase_modifiedby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_queuebase_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Queue> lk_queuebase_modifiedby
		{
			get
			{
				// Uses a different key from the property above, so one user can hold two
				// independent Queue sets at once without either overwriting the other.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Queue>("lk_queuebase_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_queuebase_modifiedby");
				// The type argument matches the getter's, so records written here come back under
				// the same element type when the property is read.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Queue>("lk_queuebase_modifiedby", null, value);
				this.OnPropertyChanged("lk_queuebase_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_queueitem_createdonbehalfby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_queueitem_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QueueItem> lk_queueitem_createdonbehalfby
		{
			get
			{
				// The key is a literal string shared with the attribute and the setter; if one
				// copy were misspelled, reads would miss what writes stored and return null.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QueueItem>("lk_queueitem_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_queueitem_createdonbehalfby");
				// The attribute above carries this same name, which the SDK's LINQ provider reads
				// to map the property to its relationship in queries.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QueueItem>("lk_queueitem_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_queueitem_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_queueitem_modifiedonbehalfby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_queueitem_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QueueItem> lk_queueitem_modifiedonbehalfby
		{
			get
			{
				// Same QueueItem element type as the neighbouring properties, but stored under its
				// own relationship key, so the sets stay separate.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QueueItem>("lk_queueitem_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_queueitem_modifiedonbehalfby");
				// The notification name equals the property name, which is what data-binding
				// listeners compare against; a different string would leave bound views stale.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QueueItem>("lk_queueitem_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_queueitem_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_queueitembase_createdby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_queueitembase_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QueueItem> lk_queueitembase_createdby
		{
			get
			{
				// Returns null until a retrieve or an assignment has put something under
				// lk_queueitembase_createdby on this instance.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QueueItem>("lk_queueitembase_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_queueitembase_createdby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QueueItem>("lk_queueitembase_createdby", null, value);
				this.OnPropertyChanged("lk_queueitembase_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_queueitembase_modifiedby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_queueitembase_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QueueItem> lk_queueitembase_modifiedby
		{
			get
			{
				// Reads only the instance's own related-entity store; two SystemUser objects for
				// the same record keep separate collections.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QueueItem>("lk_queueitembase_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_queueitembase_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QueueItem>("lk_queueitembase_modifiedby", null, value);
				this.OnPropertyChanged("lk_queueitembase_modifiedby");
			}
		}

		/// <summary>
		/// 1:N, 'lk_queueitembase_workerid'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_queueitembase_workerid")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QueueItem> lk_queueitembase_workerid
		{
			get
			{
				// Reads the QueueItem set stored under lk_queueitembase_workerid; its content
				// depends entirely on what the caller attached or retrieved.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QueueItem>("lk_queueitembase_workerid", null);
			}
			set
			{
				this.OnPropertyChanging("lk_queueitembase_workerid");
				// The value is stored as given; because the getter reads the same key, a set
				// followed by a get round-trips those records.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QueueItem>("lk_queueitembase_workerid", null, value);
				this.OnPropertyChanged("lk_queueitembase_workerid");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_quote_createdonbehalfby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_quote_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Quote> lk_quote_createdonbehalfby
		{
			get
			{
				// From here the element type changes to Quote, but the get and set pattern, and
				// its null-when-absent behaviour, stays the same.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Quote>("lk_quote_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quote_createdonbehalfby");
				// Passing null as the role matches the getter, so both address the same
				// relationship key; a role on only one side would split them.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Quote>("lk_quote_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_quote_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_quote_modifiedonbehalfby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_quote_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Quote> lk_quote_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Quote>("lk_quote_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quote_modifiedonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Quote>("lk_quote_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_quote_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_quotebase_createdby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_quotebase_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Quote> lk_quotebase_createdby
		{
			get
			{
				// Stored separately from the two on-behalf-of Quote properties above, although all
				// three hold Quote records.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Quote>("lk_quotebase_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quotebase_createdby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Quote>("lk_quotebase_createdby", null, value);
				this.OnPropertyChanged("lk_quotebase_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_quotebase_modifiedby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_quotebase_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Quote> lk_quotebase_modifiedby
		{
			get
			{
				// As in every getter here, enumerating the result does not query the server; it
				// walks the collection already on this instance.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Quote>("lk_quotebase_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quotebase_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Quote>("lk_quotebase_modifiedby", null, value);
				this.OnPropertyChanged("lk_quotebase_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_quoteclose_createdby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_quoteclose_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QuoteClose> lk_quoteclose_createdby
		{
			get
			{
				// An empty list set through the setter gives back an empty sequence here, not
				// null, because the key then exists with zero records.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QuoteClose>("lk_quoteclose_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quoteclose_createdby");
				// Whatever sequence is assigned replaces the previous QuoteClose set for this
				// relationship; earlier entries are not kept.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QuoteClose>("lk_quoteclose_createdby", null, value);
				this.OnPropertyChanged("lk_quoteclose_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_quoteclose_createdonbehalfby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_quoteclose_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QuoteClose> lk_quoteclose_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QuoteClose>("lk_quoteclose_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quoteclose_createdonbehalfby");
				// The name must match the getter's string exactly, including case, for the setter
				// and getter to use the same key.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QuoteClose>("lk_quoteclose_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_quoteclose_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_quoteclose_modifiedby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_quoteclose_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QuoteClose> lk_quoteclose_modifiedby
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QuoteClose>("lk_quoteclose_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quoteclose_modifiedby");
				// Raised between the changing and changed notifications, so listeners observe the
				// write as a single step.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QuoteClose>("lk_quoteclose_modifiedby", null, value);
				this.OnPropertyChanged("lk_quoteclose_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_quoteclose_modifiedonbehalfby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_quoteclose_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QuoteClose> lk_quoteclose_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QuoteClose>("lk_quoteclose_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quoteclose_modifiedonbehalfby");
				// Last of the four QuoteClose relationships; each keeps its own collection under
				// its own key.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QuoteClose>("lk_quoteclose_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_quoteclose_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_quotedetail_createdonbehalfby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_quotedetail_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QuoteDetail> lk_quotedetail_createdonbehalfby
		{
			get
			{
				// Element type is QuoteDetail; the getter returns null until something is stored
				// under this relationship name.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QuoteDetail>("lk_quotedetail_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quotedetail_createdonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QuoteDetail>("lk_quotedetail_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_quotedetail_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_quotedetail_modifiedonbehalfby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_quotedetail_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QuoteDetail> lk_quotedetail_modifiedonbehalfby
		{
			get
			{
				// Independent of lk_quotedetail_createdonbehalfby even though both hold
				// QuoteDetail records.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QuoteDetail>("lk_quotedetail_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quotedetail_modifiedonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QuoteDetail>("lk_quotedetail_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_quotedetail_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_quotedetailbase_createdby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_quotedetailbase_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QuoteDetail> lk_quotedetailbase_createdby
		{
			get
			{
				// Reads records attached under lk_quotedetailbase_createdby, whether they came
				// from a retrieve or from the setter.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QuoteDetail>("lk_quotedetailbase_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quotedetailbase_createdby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QuoteDetail>("lk_quotedetailbase_createdby", null, value);
				this.OnPropertyChanged("lk_quotedetailbase_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_quotedetailbase_modifiedby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_quotedetailbase_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QuoteDetail> lk_quotedetailbase_modifiedby
		{
			get
			{
				// Same in-memory lookup as the other getters, keyed by
				// lk_quotedetailbase_modifiedby.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QuoteDetail>("lk_quotedetailbase_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_quotedetailbase_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QuoteDetail>("lk_quotedetailbase_modifiedby", null, value);
				this.OnPropertyChanged("lk_quotedetailbase_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_recurrencerule_createdby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_recurrencerule_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.RecurrenceRule> lk_recurrencerule_createdby
		{
			get
			{
				// Element type switches to RecurrenceRule; the absent-key case still yields null.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.RecurrenceRule>("lk_recurrencerule_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_recurrencerule_createdby");
				// Replaces the stored RecurrenceRule set for lk_recurrencerule_createdby with the
				// assigned value.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.RecurrenceRule>("lk_recurrencerule_createdby", null, value);
				this.OnPropertyChanged("lk_recurrencerule_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_recurrencerule_modifiedby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_recurrencerule_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.RecurrenceRule> lk_recurrencerule_modifiedby
		{
			get
			{
				// Separate key from the createdby property above, so changing one does not affect
				// the other.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.RecurrenceRule>("lk_recurrencerule_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_recurrencerule_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.RecurrenceRule>("lk_recurrencerule_modifiedby", null, value);
				this.OnPropertyChanged("lk_recurrencerule_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_recurrencerulebase_createdonbehalfby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_recurrencerulebase_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.RecurrenceRule> lk_recurrencerulebase_createdonbehalfby
		{
			get
			{
				// The key here contains "base", unlike the two previous RecurrenceRule properties,
				// and the string must be kept exactly as written.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.RecurrenceRule>("lk_recurrencerulebase_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_recurrencerulebase_createdonbehalfby");
				// Uses the same literal as the getter and the attribute, so a read after this
				// write returns the assigned records.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.RecurrenceRule>("lk_recurrencerulebase_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_recurrencerulebase_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_recurrencerulebase_modifiedonbehalfby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_recurrencerulebase_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.RecurrenceRule> lk_recurrencerulebase_modifiedonbehalfby
		{
			get
			{
				// Reads the RecurrenceRule set stored under
				// lk_recurrencerulebase_modifiedonbehalfby on this instance only.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.RecurrenceRule>("lk_recurrencerulebase_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_recurrencerulebase_modifiedonbehalfby");
				// Whole-collection replacement, as in every setter here.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.RecurrenceRule>("lk_recurrencerulebase_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_recurrencerulebase_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_recurringappointmentmaster_createdby'
		/// </summary>
		[RelationshipSchemaNameAttribute("lk_recurringappointmentmaster_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.RecurringAppointmentMaster> lk_recurringappointmentmaster_createdby
		{
			get
			{
				// Element type is RecurringAppointmentMaster; as elsewhere, null means nothing is
				// stored yet under this relationship.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.RecurringAppointmentMaster>("lk_recurringappointmentmaster_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_recurringappointmentmaster_createdby");
				// Stores the assigned RecurringAppointmentMaster records under the key the getter
				// reads, so they round-trip unchanged.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.RecurringAppointmentMaster>("lk_recurringappointmentmaster_createdby", null, value);
				// Fired last, after the new collection is in place, matching the order every other
				// setter here follows.
				this.OnPropertyChanged("lk_recurringappointmentmaster_createdby");
			}
		}
		#endregion
	}
}
