/*
 * Exposes a Contact's one-to-many related records as typed collections, each keyed by a
 * relationship schema name string. Each getter reads this entity's in-memory related-entity
 * collection through the Xrm SDK Entity base class. Each setter wraps the SDK write between a
 * changing call and a changed call that carry the same name. Nothing here contacts the server, so
 * a collection holds records only after they have been loaded into this instance. Several
 * properties share a target type, so the string passed, not the type argument, decides which
 * collection is read or replaced.
 */
namespace CrmDataProvider.CRMWebService
{
	#region Entities
	#region Contact
	public partial class Contact : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// 1:N, 'Contact_Phonecalls'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_Phonecalls")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PhoneCall> Contact_Phonecalls
		{
			// The getter does not query the server. GetRelatedEntities looks only in this entity's
			// RelatedEntities collection under the key "Contact_Phonecalls", so nothing comes back
			// until phone calls have been loaded into this instance.
			get
			{
				// The null second argument passes no primary entity role. A role is only needed to
				// tell apart the two sides of a self-referencing relationship, and this one links
				// Contact to PhoneCall. When no collection is stored under the name, the SDK
				// returns null rather than an empty sequence, so callers must check before
				// enumerating.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PhoneCall>("Contact_Phonecalls", null);
			}
			// Assigning replaces the whole stored collection for this relationship in memory. The
			// setter itself saves nothing to the server.
			set
			{
				// The changing call runs before the write and the changed call after it. All three
				// strings in this setter must match the schema name in the attribute above, so a
				// rename has to touch every one of them.
				this.OnPropertyChanging("Contact_Phonecalls");
				// Assigning null removes the relationship entry from RelatedEntities instead of
				// storing an empty list, so the getter then returns null again.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PhoneCall>("Contact_Phonecalls", null, value);
				this.OnPropertyChanged("Contact_Phonecalls");
			}
		}
		
		/// <summary>
		/// 1:N, 'contact_PostFollows'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_PostFollows")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PostFollow> contact_PostFollows
		{
			get
			{
				// The result reflects only PostFollow records already attached to this Contact in
				// memory. It is not a live query.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PostFollow>("contact_PostFollows", null);
			}
			set
			{
				this.OnPropertyChanging("contact_PostFollows");
				// Passing the same generic type as the getter keeps the stored entities readable
				// as PostFollow when the getter converts them back.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PostFollow>("contact_PostFollows", null, value);
				this.OnPropertyChanged("contact_PostFollows");
			}
		}
		
		/// <summary>
		/// 1:N, 'contact_principalobjectattributeaccess'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_principalobjectattributeaccess")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess> contact_principalobjectattributeaccess
		{
			get
			{
				// The schema name here is all lower case, unlike Contact_Phonecalls. The key is
				// the exact string given, so the casing in this line, the attribute and the setter
				// must stay identical.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess>("contact_principalobjectattributeaccess", null);
			}
			set
			{
				this.OnPropertyChanging("contact_principalobjectattributeaccess");
				// A non-null value is stored as the whole collection under this key. Any
				// attribute-access records previously attached under it are no longer reachable
				// through this property.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess>("contact_principalobjectattributeaccess", null, value);
				this.OnPropertyChanged("contact_principalobjectattributeaccess");
			}
		}
		
		/// <summary>
		/// 1:N, 'Contact_ProcessSessions'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_ProcessSessions")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessSession> Contact_ProcessSessions
		{
			get
			{
				// Returns null, not an empty sequence, when no process sessions were attached to
				// this instance.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>("Contact_ProcessSessions", null);
			}
			set
			{
				this.OnPropertyChanging("Contact_ProcessSessions");
				// The write sits between the two notification calls so that the changing call
				// still runs while the old collection is in place.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>("Contact_ProcessSessions", null, value);
				this.OnPropertyChanged("Contact_ProcessSessions");
			}
		}
		
		/// <summary>
		/// 1:N, 'Contact_RecurringAppointmentMasters'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_RecurringAppointmentMasters")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.RecurringAppointmentMaster> Contact_RecurringAppointmentMasters
		{
			get
			{
				// The null role is correct here because Contact and RecurringAppointmentMaster are
				// different entity types.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.RecurringAppointmentMaster>("Contact_RecurringAppointmentMasters", null);
			}
			set
			{
				this.OnPropertyChanging("Contact_RecurringAppointmentMasters");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.RecurringAppointmentMaster>("Contact_RecurringAppointmentMasters", null, value);
				this.OnPropertyChanged("Contact_RecurringAppointmentMasters");
			}
		}
		
		/// <summary>
		/// 1:N, 'Contact_ServiceAppointments'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_ServiceAppointments")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ServiceAppointment> Contact_ServiceAppointments
		{
			get
			{
				// Reads the collection keyed "Contact_ServiceAppointments". A collection stored
				// under any other relationship name, even one holding ServiceAppointment records,
				// is not seen here.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ServiceAppointment>("Contact_ServiceAppointments", null);
			}
			set
			{
				this.OnPropertyChanging("Contact_ServiceAppointments");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ServiceAppointment>("Contact_ServiceAppointments", null, value);
				this.OnPropertyChanged("Contact_ServiceAppointments");
			}
		}
		
		/// <summary>
		/// 1:N, 'Contact_SocialActivities'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_SocialActivities")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SocialActivity> Contact_SocialActivities
		{
			// Contact_SocialActivities is one of three properties in this class that return
			// SocialActivity. For example, a record loaded under
			// socialactivity_postauthor_contacts does not appear in this sequence, because only
			// the key string is compared.
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.SocialActivity>("Contact_SocialActivities", null);
			}
			set
			{
				this.OnPropertyChanging("Contact_SocialActivities");
				// Replaces only the Contact_SocialActivities entry. The two other SocialActivity
				// collections on this Contact are left as they were.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.SocialActivity>("Contact_SocialActivities", null, value);
				this.OnPropertyChanged("Contact_SocialActivities");
			}
		}
		
		/// <summary>
		/// 1:N, 'Contact_Tasks'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_Tasks")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Task> Contact_Tasks
		{
			get
			{
				// Task here is the CRM entity type in this namespace, not the threading type in
				// System.Threading.Tasks. The getter returns tasks stored under "Contact_Tasks".
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Task>("Contact_Tasks", null);
			}
			set
			{
				this.OnPropertyChanging("Contact_Tasks");
				// Assigning an empty sequence keeps an entry with zero records, while assigning
				// null removes the entry. The getter tells these two cases apart by returning an
				// empty sequence or null.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Task>("Contact_Tasks", null, value);
				this.OnPropertyChanged("Contact_Tasks");
			}
		}
		
		/// <summary>
		/// 1:N, 'contract_billingcustomer_contacts'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contract_billingcustomer_contacts")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Contract> contract_billingcustomer_contacts
		{
			get
			{
				// This property and contract_customer_contacts both return Contract but read
				// separate collections. For example, a contract loaded only under
				// "contract_billingcustomer_contacts" shows up here and not in the other property.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Contract>("contract_billingcustomer_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("contract_billingcustomer_contacts");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Contract>("contract_billingcustomer_contacts", null, value);
				this.OnPropertyChanged("contract_billingcustomer_contacts");
			}
		}
		
		/// <summary>
		/// 1:N, 'contract_customer_contacts'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contract_customer_contacts")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Contract> contract_customer_contacts
		{
			// The same Contract type is reached through a second relationship. The key
			// "contract_customer_contacts" is what keeps the two collections from mixing.
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Contract>("contract_customer_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("contract_customer_contacts");
				// Writes only the customer-side contract collection. The billing-customer
				// collection stays untouched.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Contract>("contract_customer_contacts", null, value);
				this.OnPropertyChanged("contract_customer_contacts");
			}
		}
		
		/// <summary>
		/// 1:N, 'contractlineitem_customer_contacts'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contractlineitem_customer_contacts")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ContractDetail> contractlineitem_customer_contacts
		{
			get
			{
				// The property name says line item, but the element type is ContractDetail. The
				// schema name in the string is the only thing linking the two.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ContractDetail>("contractlineitem_customer_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("contractlineitem_customer_contacts");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ContractDetail>("contractlineitem_customer_contacts", null, value);
				this.OnPropertyChanged("contractlineitem_customer_contacts");
			}
		}
		
		/// <summary>
		/// 1:N, 'CreatedContact_BulkOperationLogs'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("CreatedContact_BulkOperationLogs")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.BulkOperationLog> CreatedContact_BulkOperationLogs
		{
			// CreatedContact_BulkOperationLogs and SourceContact_BulkOperationLogs both yield
			// BulkOperationLog, and each reads its own keyed collection.
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.BulkOperationLog>("CreatedContact_BulkOperationLogs", null);
			}
			set
			{
				this.OnPropertyChanging("CreatedContact_BulkOperationLogs");
				// Replaces the created-contact log collection only. Logs stored under the
				// source-contact key are not affected.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.BulkOperationLog>("CreatedContact_BulkOperationLogs", null, value);
				this.OnPropertyChanged("CreatedContact_BulkOperationLogs");
			}
		}
		
		/// <summary>
		/// 1:N, 'incident_customer_contacts'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("incident_customer_contacts")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Incident> incident_customer_contacts
		{
			get
			{
				// Returns the Incident records held under "incident_customer_contacts", or null
				// when none were attached to this Contact.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Incident>("incident_customer_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("incident_customer_contacts");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Incident>("incident_customer_contacts", null, value);
				this.OnPropertyChanged("incident_customer_contacts");
			}
		}
		
		/// <summary>
		/// 1:N, 'invoice_customer_contacts'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("invoice_customer_contacts")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Invoice> invoice_customer_contacts
		{
			get
			{
				// Reads the invoices stored under "invoice_customer_contacts" in memory. It makes
				// no call to the server.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Invoice>("invoice_customer_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("invoice_customer_contacts");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Invoice>("invoice_customer_contacts", null, value);
				this.OnPropertyChanged("invoice_customer_contacts");
			}
		}
		
		/// <summary>
		/// 1:N, 'lead_customer_contacts'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lead_customer_contacts")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Lead> lead_customer_contacts
		{
			get
			{
				// lead_customer_contacts and lead_parent_contact both return Lead. A lead loaded
				// through one relationship is absent from the other unless it was loaded through
				// both.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Lead>("lead_customer_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("lead_customer_contacts");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Lead>("lead_customer_contacts", null, value);
				this.OnPropertyChanged("lead_customer_contacts");
			}
		}
		
		/// <summary>
		/// 1:N, 'lead_parent_contact'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lead_parent_contact")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Lead> lead_parent_contact
		{
			get
			{
				// Uses the key "lead_parent_contact", so this sequence can differ from
				// lead_customer_contacts even for the same Contact.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Lead>("lead_parent_contact", null);
			}
			set
			{
				this.OnPropertyChanging("lead_parent_contact");
				// Overwrites only the parent-contact lead collection.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Lead>("lead_parent_contact", null, value);
				this.OnPropertyChanged("lead_parent_contact");
			}
		}
		
		/// <summary>
		/// 1:N, 'opportunity_customer_contacts'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("opportunity_customer_contacts")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Opportunity> opportunity_customer_contacts
		{
			get
			{
				// Opportunity is reached here and in opportunity_parent_contact. Each getter reads
				// the collection stored under its own schema name.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Opportunity>("opportunity_customer_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("opportunity_customer_contacts");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Opportunity>("opportunity_customer_contacts", null, value);
				this.OnPropertyChanged("opportunity_customer_contacts");
			}
		}
		
		/// <summary>
		/// 1:N, 'opportunity_parent_contact'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("opportunity_parent_contact")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Opportunity> opportunity_parent_contact
		{
			get
			{
				// Returns the opportunities stored under "opportunity_parent_contact", or null
				// when that entry is absent.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Opportunity>("opportunity_parent_contact", null);
			}
			set
			{
				this.OnPropertyChanging("opportunity_parent_contact");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Opportunity>("opportunity_parent_contact", null, value);
				this.OnPropertyChanged("opportunity_parent_contact");
			}
		}
		
		/// <summary>
		/// 1:N, 'order_customer_contacts'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("order_customer_contacts")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SalesOrder> order_customer_contacts
		{
			get
			{
				// The element type is SalesOrder while the schema name begins with "order". The
				// string decides the lookup, and the type decides what each stored entity is
				// converted to.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.SalesOrder>("order_customer_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("order_customer_contacts");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.SalesOrder>("order_customer_contacts", null, value);
				this.OnPropertyChanged("order_customer_contacts");
			}
		}
		
		/// <summary>
		/// 1:N, 'quote_customer_contacts'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("quote_customer_contacts")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Quote> quote_customer_contacts
		{
			get
			{
				// Reads quotes held in memory under "quote_customer_contacts".
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Quote>("quote_customer_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("quote_customer_contacts");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Quote>("quote_customer_contacts", null, value);
				this.OnPropertyChanged("quote_customer_contacts");
			}
		}
		
		/// <summary>
		/// 1:N, 'socialactivity_postauthor_contacts'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("socialactivity_postauthor_contacts")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SocialActivity> socialactivity_postauthor_contacts
		{
			get
			{
				// The second of three SocialActivity collections, keyed
				// "socialactivity_postauthor_contacts".
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.SocialActivity>("socialactivity_postauthor_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("socialactivity_postauthor_contacts");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.SocialActivity>("socialactivity_postauthor_contacts", null, value);
				this.OnPropertyChanged("socialactivity_postauthor_contacts");
			}
		}
		
		/// <summary>
		/// 1:N, 'socialactivity_postauthoraccount_contacts'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("socialactivity_postauthoraccount_contacts")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SocialActivity> socialactivity_postauthoraccount_contacts
		{
			get
			{
				// The third SocialActivity collection, keyed
				// "socialactivity_postauthoraccount_contacts". It is kept separate from the
				// post-author collection above.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.SocialActivity>("socialactivity_postauthoraccount_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("socialactivity_postauthoraccount_contacts");
				// Replacing this collection leaves both other SocialActivity collections on the
				// Contact unchanged.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.SocialActivity>("socialactivity_postauthoraccount_contacts", null, value);
				this.OnPropertyChanged("socialactivity_postauthoraccount_contacts");
			}
		}
		
		/// <summary>
		/// 1:N, 'Socialprofile_customer_contacts'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Socialprofile_customer_contacts")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SocialProfile> Socialprofile_customer_contacts
		{
			get
			{
				// The schema name starts with a capital S. Because the key is the exact string
				// given, the casing must match the attribute and the setter.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.SocialProfile>("Socialprofile_customer_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("Socialprofile_customer_contacts");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.SocialProfile>("Socialprofile_customer_contacts", null, value);
				this.OnPropertyChanged("Socialprofile_customer_contacts");
			}
		}
		
		/// <summary>
		/// 1:N, 'SourceContact_BulkOperationLogs'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SourceContact_BulkOperationLogs")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.BulkOperationLog> SourceContact_BulkOperationLogs
		{
			get
			{
				// Reads the logs stored under the source-contact key. Logs attached under
				// CreatedContact_BulkOperationLogs are not included.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.BulkOperationLog>("SourceContact_BulkOperationLogs", null);
			}
			set
			{
				this.OnPropertyChanging("SourceContact_BulkOperationLogs");
				// Writes only the source-contact log collection.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.BulkOperationLog>("SourceContact_BulkOperationLogs", null, value);
				this.OnPropertyChanged("SourceContact_BulkOperationLogs");
			}
		}
		
		/// <summary>
		/// 1:N, 'userentityinstancedata_contact'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_contact")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UserEntityInstanceData> userentityinstancedata_contact
		{
			get
			{
				// Returns UserEntityInstanceData records stored under
				// "userentityinstancedata_contact", or null when none were attached.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_contact", null);
			}
			set
			{
				this.OnPropertyChanging("userentityinstancedata_contact");
				// As in every setter in this class, null clears the entry and a non-null sequence
				// replaces it completely. Records are never merged with what was stored before.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_contact", null, value);
				this.OnPropertyChanged("userentityinstancedata_contact");
			}
		}
	}
	#endregion
	#endregion
}
