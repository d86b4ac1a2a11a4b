/*
 * Exposes a contact's relationships as typed properties: seven N:N collections and seventeen N:1
 * lookups to single records. Each getter reads the entry in the entity's inherited related-entity
 * collection. That entry is keyed by the relationship schema name, plus the Referencing role for
 * the two contact-to-contact links. Each setter raises a changing notification, stores the value,
 * then raises a changed notification, so listeners see the old value first and the new one after.
 * Eight lookups have no setter and can only be read. The schema-name string in each call must
 * match the RelationshipSchemaNameAttribute on its property, or the property reads and writes a
 * different entry.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using System.Collections.Generic;
using System.ComponentModel;

namespace CrmDataProvider.CRMWebService
{
	public partial class Contact : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// N:N, contactinvoices_association
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contactinvoices_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Invoice> contactinvoices_association
		{
			get
			{
				// The role is null because Invoice and Contact are different entity types, so the
				// schema name alone picks the relationship. The result is whatever was loaded onto
				// this instance for that key; the getter itself does not query the server.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Invoice>("contactinvoices_association", null);
			}
			set
			{
				// Raised before the write, so a changing handler can still read the previous
				// invoices through the getter.
				this.OnPropertyChanging("contactinvoices_association");
				// This stores the assigned sequence as the whole collection for the relationship
				// rather than merging into it. To add one invoice, read the current items, append,
				// and assign the combined sequence.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Invoice>("contactinvoices_association", null, value);
				// Raised only after the store, so a handler that reads the property here sees the
				// new value.
				this.OnPropertyChanged("contactinvoices_association");
			}
		}
		
		/// <summary>
		/// N:N, contactleads_association
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contactleads_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Lead> contactleads_association
		{
			get
			{
				// If nothing was loaded for contactleads_association on this instance, there is no
				// entry to return, so callers should expect an empty result rather than an error.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Lead>("contactleads_association", null);
			}
			set
			{
				// The changing, set and changed steps keep this order in every setter. Moving the
				// set before OnPropertyChanging would hand listeners the new value as if it were
				// the old one.
				this.OnPropertyChanging("contactleads_association");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Lead>("contactleads_association", null, value);
				this.OnPropertyChanged("contactleads_association");
			}
		}
		
		/// <summary>
		/// N:N, contactorders_association
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contactorders_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SalesOrder> contactorders_association
		{
			get
			{
				// The element type is SalesOrder even though the schema name says orders. The
				// generic argument, not the name, fixes the type each item is returned as.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.SalesOrder>("contactorders_association", null);
			}
			set
			{
				this.OnPropertyChanging("contactorders_association");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.SalesOrder>("contactorders_association", null, value);
				this.OnPropertyChanged("contactorders_association");
			}
		}
		
		/// <summary>
		/// N:N, contactquotes_association
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contactquotes_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Quote> contactquotes_association
		{
			get
			{
				// Same pattern as the other N:N getters, with the null role, since Quote and
				// Contact differ.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Quote>("contactquotes_association", null);
			}
			set
			{
				this.OnPropertyChanging("contactquotes_association");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Quote>("contactquotes_association", null, value);
				this.OnPropertyChanged("contactquotes_association");
			}
		}
		
		/// <summary>
		/// N:N, entitlementcontacts_association
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("entitlementcontacts_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Entitlement> entitlementcontacts_association
		{
			get
			{
				// The schema name is entitlementcontacts_association, with the entitlement side
				// named first. It must be passed exactly as written, or the lookup misses the
				// loaded entry.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Entitlement>("entitlementcontacts_association", null);
			}
			set
			{
				this.OnPropertyChanging("entitlementcontacts_association");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Entitlement>("entitlementcontacts_association", null, value);
				this.OnPropertyChanged("entitlementcontacts_association");
			}
		}
		
		/// <summary>
		/// N:N, listcontact_association
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("listcontact_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.List> listcontact_association
		{
			get
			{
				// List here is the CRMWebService entity class, not the generic List<T> imported by
				// the using directive above.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.List>("listcontact_association", null);
			}
			set
			{
				this.OnPropertyChanging("listcontact_association");
				// Assigning replaces every marketing-list member entry held locally for this
				// relationship with the given sequence.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.List>("listcontact_association", null, value);
				this.OnPropertyChanged("listcontact_association");
			}
		}
		
		/// <summary>
		/// N:N, servicecontractcontacts_association
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("servicecontractcontacts_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Contract> servicecontractcontacts_association
		{
			get
			{
				// The schema name mentions service contracts, while the element type is Contract.
				// Both strings must stay as written for the entry to be found.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Contract>("servicecontractcontacts_association", null);
			}
			set
			{
				this.OnPropertyChanging("servicecontractcontacts_association");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Contract>("servicecontractcontacts_association", null, value);
				this.OnPropertyChanged("servicecontractcontacts_association");
			}
		}

		/// <summary>
		/// N:1, business_unit_contacts
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("business_unit_contacts"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningbusinessunit")]
		public CrmDataProvider.CRMWebService.BusinessUnit business_unit_contacts
		{
			get
			{
				// There is no setter, so the owning business unit can only be read through this
				// model. The attribute ties it to the owningbusinessunit lookup column.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>("business_unit_contacts", null);
			}
		}
		
		/// <summary>
		/// N:1, contact_customer_accounts
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_customer_accounts"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("parentcustomerid")]
		public CrmDataProvider.CRMWebService.Account contact_customer_accounts
		{
			get
			{
				// The parentcustomerid column backs both this Account navigation and
				// Referencingcontact_customer_contacts below. Either one can describe the same
				// parent lookup.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Account>("contact_customer_accounts", null);
			}
			set
			{
				this.OnPropertyChanging("contact_customer_accounts");
				// Setting this affects only the contact_customer_accounts entry; the
				// contact-parent navigation that shares parentcustomerid is left as it was.
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Account>("contact_customer_accounts", null, value);
				this.OnPropertyChanged("contact_customer_accounts");
			}
		}
		
		/// <summary>
		/// N:1, contact_customer_contacts
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_customer_contacts", Microsoft.Xrm.Sdk.EntityRole.Referencing), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("parentcustomerid")]
		public CrmDataProvider.CRMWebService.Contact Referencingcontact_customer_contacts
		{
			get
			{
				// The Referencing role is needed because both ends of contact_customer_contacts
				// are Contact. It selects the side where this contact holds parentcustomerid
				// pointing to a parent contact, not the contacts that point to this one.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Contact>("contact_customer_contacts", Microsoft.Xrm.Sdk.EntityRole.Referencing);
			}
			set
			{
				// The notification name carries the Referencing prefix of the property, while
				// SetRelatedEntity below takes the bare schema name. When renaming, keep the
				// notification strings equal to the property name and the relationship string
				// equal to the attribute.
				this.OnPropertyChanging("Referencingcontact_customer_contacts");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Contact>("contact_customer_contacts", Microsoft.Xrm.Sdk.EntityRole.Referencing, value);
				this.OnPropertyChanged("Referencingcontact_customer_contacts");
			}
		}
		
		/// <summary>
		/// N:1, contact_master_contact
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_master_contact", Microsoft.Xrm.Sdk.EntityRole.Referencing), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("masterid")]
		public CrmDataProvider.CRMWebService.Contact Referencingcontact_master_contact
		{
			get
			{
				// Read-only. The Referencing role picks the side where this contact's masterid
				// points to another contact, distinguishing it from contacts whose masterid points
				// here.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Contact>("contact_master_contact", Microsoft.Xrm.Sdk.EntityRole.Referencing);
			}
		}
		
		/// <summary>
		/// N:1, contact_originating_lead
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_originating_lead"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("originatingleadid")]
		public CrmDataProvider.CRMWebService.Lead contact_originating_lead
		{
			get
			{
				// Resolves the lead recorded in originatingleadid, if that relationship was loaded
				// onto this instance.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Lead>("contact_originating_lead", null);
			}
			set
			{
				this.OnPropertyChanging("contact_originating_lead");
				// The null role suffices because Lead and Contact are different types.
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Lead>("contact_originating_lead", null, value);
				this.OnPropertyChanged("contact_originating_lead");
			}
		}
		
		/// <summary>
		/// N:1, contact_owning_user
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_owning_user"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owninguser")]
		public CrmDataProvider.CRMWebService.SystemUser contact_owning_user
		{
			get
			{
				// There is no setter; the owning user is exposed for reading only. It is tied to
				// the owninguser column.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("contact_owning_user", null);
			}
		}
		
		/// <summary>
		/// N:1, equipment_contacts
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("equipment_contacts"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("preferredequipmentid")]
		public CrmDataProvider.CRMWebService.Equipment equipment_contacts
		{
			get
			{
				// Tied to preferredequipmentid, and settable, unlike the owner and audit lookups.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Equipment>("equipment_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("equipment_contacts");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Equipment>("equipment_contacts", null, value);
				this.OnPropertyChanged("equipment_contacts");
			}
		}
		
		/// <summary>
		/// N:1, lk_contact_createdonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_contact_createdonbehalfby"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_contact_createdonbehalfby
		{
			get
			{
				// Read-only. Note the lk_contact_ prefix here differs from lk_contactbase_ on the
				// createdby and modifiedby relationships; each string must match its attribute
				// exactly.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_contact_createdonbehalfby", null);
			}
		}
		
		/// <summary>
		/// N:1, lk_contact_modifiedonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_contact_modifiedonbehalfby"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_contact_modifiedonbehalfby
		{
			get
			{
				// Read-only lookup to the user in modifiedonbehalfby.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_contact_modifiedonbehalfby", null);
			}
		}
		
		/// <summary>
		/// N:1, lk_contactbase_createdby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_contactbase_createdby"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_contactbase_createdby
		{
			get
			{
				// Uses the contactbase form of the schema name; changing it to
				// lk_contact_createdby would find no entry.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_contactbase_createdby", null);
			}
		}
		
		/// <summary>
		/// N:1, lk_contactbase_modifiedby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_contactbase_modifiedby"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_contactbase_modifiedby
		{
			get
			{
				// Read-only, backed by the modifiedby column.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_contactbase_modifiedby", null);
			}
		}
		
		/// <summary>
		/// N:1, price_level_contacts
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("price_level_contacts"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("defaultpricelevelid")]
		public CrmDataProvider.CRMWebService.PriceLevel price_level_contacts
		{
			get
			{
				// Returns the price level linked through defaultpricelevelid, or nothing when that
				// relationship was not loaded.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.PriceLevel>("price_level_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("price_level_contacts");
				// Stored under price_level_contacts with a null role, so it never collides with
				// another relationship entry for the same target type.
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.PriceLevel>("price_level_contacts", null, value);
				this.OnPropertyChanged("price_level_contacts");
			}
		}
		
		/// <summary>
		/// N:1, processstage_contact
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("processstage_contact"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("stageid")]
		public CrmDataProvider.CRMWebService.ProcessStage processstage_contact
		{
			get
			{
				// Tied to the stageid column.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ProcessStage>("processstage_contact", null);
			}
			set
			{
				this.OnPropertyChanging("processstage_contact");
				// Assigning a stage changes only the locally held related entity between the two
				// notifications.
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.ProcessStage>("processstage_contact", null, value);
				this.OnPropertyChanged("processstage_contact");
			}
		}
		
		/// <summary>
		/// N:1, service_contacts
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("service_contacts"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("preferredserviceid")]
		public CrmDataProvider.CRMWebService.Service service_contacts
		{
			get
			{
				// Tied to preferredserviceid.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Service>("service_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("service_contacts");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Service>("service_contacts", null, value);
				this.OnPropertyChanged("service_contacts");
			}
		}
		
		/// <summary>
		/// N:1, system_user_contacts
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("system_user_contacts"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("preferredsystemuserid")]
		public CrmDataProvider.CRMWebService.SystemUser system_user_contacts
		{
			get
			{
				// Several SystemUser lookups exist on this class. This one, tied to
				// preferredsystemuserid, is the only one with a setter.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("system_user_contacts", null);
			}
			set
			{
				this.OnPropertyChanging("system_user_contacts");
				// The schema name system_user_contacts is what separates this entry from the
				// owning, created-by and modified-by user entries of the same type.
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("system_user_contacts", null, value);
				this.OnPropertyChanged("system_user_contacts");
			}
		}
		
		/// <summary>
		/// N:1, team_contacts
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("team_contacts"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningteam")]
		public CrmDataProvider.CRMWebService.Team team_contacts
		{
			get
			{
				// Read-only, tied to owningteam, alongside the read-only owning-user lookup.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Team>("team_contacts", null);
			}
		}
		
		/// <summary>
		/// N:1, transactioncurrency_contact
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("transactioncurrency_contact"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("transactioncurrencyid")]
		public CrmDataProvider.CRMWebService.TransactionCurrency transactioncurrency_contact
		{
			get
			{
				// Tied to transactioncurrencyid.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.TransactionCurrency>("transactioncurrency_contact", null);
			}
			set
			{
				this.OnPropertyChanging("transactioncurrency_contact");
				// This setter keeps the same changing, set and changed order as every other setter
				// here.
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.TransactionCurrency>("transactioncurrency_contact", null, value);
				this.OnPropertyChanged("transactioncurrency_contact");
			}
		}
	}
}
