/*
 * Gives a contact record typed read and write access to the one-to-many collections attached to
 * it. Each property maps to one relationship schema name in the RelatedEntities store of the SDK
 * Entity base class. Every getter reads that store through GetRelatedEntities, passing the schema
 * name and a role. Every setter calls SetRelatedEntities between a changing notification and a
 * changed notification, both naming the property. Two properties cover contact-to-contact
 * relationships and pass EntityRole.Referenced; all the others pass a null role.
 */
namespace CrmDataProvider.CRMWebService
{
    public partial class Contact : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// 1:N, 'account_primary_contact'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("account_primary_contact")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Account> account_primary_contact
        {
            // The getter reads only the in-memory RelatedEntities of this instance and sends no
            // request. After a plain retrieve, it sees related accounts only if they were loaded
            // into the entity or assigned here.
            get
            {
                // A null role is enough because this relationship joins two different entity
                // types, so the schema name alone picks out one entry. The string must match the
                // attribute above. If it did not, code that finds the relationship through the
                // attribute and code that calls this accessor would reach different entries.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Account>("account_primary_contact", null);
            }
            set
            {
                // The changing notification runs before the store. Any handler it triggers
                // therefore still sees the old collection. Moving it below SetRelatedEntities
                // would show handlers the new value in both notifications.
                this.OnPropertyChanging("account_primary_contact");
                // The value is stored under the key built from the schema name and the null role.
                // That is the same key the getter reads, so reading the property after assignment
                // returns these activity parties' sibling accounts, not an earlier set.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Account>("account_primary_contact", null, value);
                // The changed notification comes last, so handlers see the stored value. Here the
                // property name passed equals the schema name, but the two strings have separate
                // jobs, as the Referenced properties further down show.
                this.OnPropertyChanged("account_primary_contact");
            }
        }
        
        /// <summary>
        /// 1:N, 'contact_activity_parties'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_activity_parties")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ActivityParty> contact_activity_parties
        {
            get
            {
                // Activity parties are reached through their own schema name. Activities of this
                // contact that also appear under other relationships are not shared with this
                // entry.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ActivityParty>("contact_activity_parties", null);
            }
            set
            {
                this.OnPropertyChanging("contact_activity_parties");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ActivityParty>("contact_activity_parties", null, value);
                this.OnPropertyChanged("contact_activity_parties");
            }
        }
        
        /// <summary>
        /// 1:N, 'Contact_ActivityPointers'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_ActivityPointers")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ActivityPointer> Contact_ActivityPointers
        {
            get
            {
                // This collection holds ActivityPointer objects, while appointments, emails, faxes
                // and letters have typed collections of their own below. The entries are kept
                // independently, so assigning this collection does not change any of the typed
                // ones, and the reverse also holds.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ActivityPointer>("Contact_ActivityPointers", null);
            }
            set
            {
                this.OnPropertyChanging("Contact_ActivityPointers");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ActivityPointer>("Contact_ActivityPointers", null, value);
                this.OnPropertyChanged("Contact_ActivityPointers");
            }
        }
        
        /// <summary>
        /// 1:N, 'Contact_Annotation'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_Annotation")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Annotation> Contact_Annotation
        {
            get
            {
                // Notes linked to the contact come through this key. It is read and written like
                // every other collection here, with the same name in the attribute and in both
                // accessor calls.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Annotation>("Contact_Annotation", null);
            }
            set
            {
                this.OnPropertyChanging("Contact_Annotation");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Annotation>("Contact_Annotation", null, value);
                this.OnPropertyChanged("Contact_Annotation");
            }
        }
        
        /// <summary>
        /// 1:N, 'Contact_Appointments'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_Appointments")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Appointment> Contact_Appointments
        {
            get
            {
                // Appointments get a typed collection under their own schema name. It is separate
                // from the ActivityPointer entry above, even where both could describe the same
                // activity.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Appointment>("Contact_Appointments", null);
            }
            set
            {
                this.OnPropertyChanging("Contact_Appointments");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Appointment>("Contact_Appointments", null, value);
                this.OnPropertyChanged("Contact_Appointments");
            }
        }
        
        /// <summary>
        /// 1:N, 'contact_as_primary_contact'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_as_primary_contact")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Incident> contact_as_primary_contact
        {
            get
            {
                // This relationship and contact_as_responsible_contact below both yield Incident
                // records. Their schema names differ, so they are distinct keys, and assigning one
                // leaves the other unchanged.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Incident>("contact_as_primary_contact", null);
            }
            set
            {
                this.OnPropertyChanging("contact_as_primary_contact");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Incident>("contact_as_primary_contact", null, value);
                this.OnPropertyChanged("contact_as_primary_contact");
            }
        }
        
        /// <summary>
        /// 1:N, 'contact_as_responsible_contact'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_as_responsible_contact")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Incident> contact_as_responsible_contact
        {
            get
            {
                // This is the second Incident collection. Copying the accessor code from the
                // property above without changing the schema string would make the two properties
                // read and write the same entry.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Incident>("contact_as_responsible_contact", null);
            }
            set
            {
                this.OnPropertyChanging("contact_as_responsible_contact");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Incident>("contact_as_responsible_contact", null, value);
                this.OnPropertyChanged("contact_as_responsible_contact");
            }
        }
        
        /// <summary>
        /// 1:N, 'Contact_AsyncOperations'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_AsyncOperations")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.AsyncOperation> Contact_AsyncOperations
        {
            get
            {
                // Asynchronous operations linked to the contact sit under this key, with a null
                // role like the other single-direction relationships.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>("Contact_AsyncOperations", null);
            }
            set
            {
                this.OnPropertyChanging("Contact_AsyncOperations");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>("Contact_AsyncOperations", null, value);
                this.OnPropertyChanged("Contact_AsyncOperations");
            }
        }
        
        /// <summary>
        /// 1:N, 'Contact_BulkDeleteFailures'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_BulkDeleteFailures")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.BulkDeleteFailure> Contact_BulkDeleteFailures
        {
            get
            {
                // Bulk-delete failure records are reached only through what was loaded or assigned
                // here. An empty or missing entry does not mean that no such records exist on the
                // server.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>("Contact_BulkDeleteFailures", null);
            }
            set
            {
                this.OnPropertyChanging("Contact_BulkDeleteFailures");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>("Contact_BulkDeleteFailures", null, value);
                this.OnPropertyChanged("Contact_BulkDeleteFailures");
            }
        }
        
        /// <summary>
        /// 1:N, 'contact_connections1'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_connections1")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Connection> contact_connections1
        {
            get
            {
                // contact_connections1 and contact_connections2 both hold Connection records. The
                // trailing digit is the only difference between their schema names, and it is what
                // keeps them in separate entries.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Connection>("contact_connections1", null);
            }
            set
            {
                this.OnPropertyChanging("contact_connections1");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Connection>("contact_connections1", null, value);
                this.OnPropertyChanged("contact_connections1");
            }
        }
        
        /// <summary>
        /// 1:N, 'contact_connections2'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_connections2")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Connection> contact_connections2
        {
            get
            {
                // This is the second Connection collection, keyed by contact_connections2.
                // Assigning it leaves contact_connections1 untouched.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Connection>("contact_connections2", null);
            }
            set
            {
                this.OnPropertyChanging("contact_connections2");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Connection>("contact_connections2", null, value);
                this.OnPropertyChanged("contact_connections2");
            }
        }
        
        /// <summary>
        /// 1:N, 'contact_customer_contacts'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_customer_contacts", Microsoft.Xrm.Sdk.EntityRole.Referenced)]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Contact> Referencedcontact_customer_contacts
        {
            get
            {
                // For a relationship from contact to contact, the schema name alone fits both
                // ends. EntityRole.Referenced picks the end where this contact is the one being
                // pointed at. The collection therefore holds the contacts whose lookup refers to
                // this one, not the contact this one refers to.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Contact>("contact_customer_contacts", Microsoft.Xrm.Sdk.EntityRole.Referenced);
            }
            set
            {
                // The notification names the property, which carries a Referenced prefix, rather
                // than the schema name. Bindings that listen for the property name depend on this
                // string matching the property exactly.
                this.OnPropertyChanging("Referencedcontact_customer_contacts");
                // The role here must equal the getter's role. If this call passed null, the value
                // would be stored under the key contact_customer_contacts with no role, while the
                // getter still read the key with Referenced, and a later read would not show what
                // was just assigned.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Contact>("contact_customer_contacts", Microsoft.Xrm.Sdk.EntityRole.Referenced, value);
                this.OnPropertyChanged("Referencedcontact_customer_contacts");
            }
        }
        
        /// <summary>
        /// 1:N, 'contact_customer_opportunity_roles'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_customer_opportunity_roles")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.CustomerOpportunityRole> contact_customer_opportunity_roles
        {
            get
            {
                // Opportunity roles are reached under this schema name with a null role, following
                // the common pattern.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.CustomerOpportunityRole>("contact_customer_opportunity_roles", null);
            }
            set
            {
                this.OnPropertyChanging("contact_customer_opportunity_roles");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.CustomerOpportunityRole>("contact_customer_opportunity_roles", null, value);
                this.OnPropertyChanged("contact_customer_opportunity_roles");
            }
        }
        
        /// <summary>
        /// 1:N, 'contact_customer_relationship_customer'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_customer_relationship_customer")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.CustomerRelationship> contact_customer_relationship_customer
        {
            get
            {
                // This relationship and contact_customer_relationship_partner both hold
                // CustomerRelationship records. Each is stored under its own name, so the
                // contact's records on the customer side and on the partner side are never mixed
                // in one collection.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.CustomerRelationship>("contact_customer_relationship_customer", null);
            }
            set
            {
                this.OnPropertyChanging("contact_customer_relationship_customer");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.CustomerRelationship>("contact_customer_relationship_customer", null, value);
                this.OnPropertyChanged("contact_customer_relationship_customer");
            }
        }
        
        /// <summary>
        /// 1:N, 'contact_customer_relationship_partner'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_customer_relationship_partner")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.CustomerRelationship> contact_customer_relationship_partner
        {
            get
            {
                // This is the partner-side CustomerRelationship collection, kept apart from the
                // customer-side entry above by its schema name.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.CustomerRelationship>("contact_customer_relationship_partner", null);
            }
            set
            {
                this.OnPropertyChanging("contact_customer_relationship_partner");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.CustomerRelationship>("contact_customer_relationship_partner", null, value);
                this.OnPropertyChanged("contact_customer_relationship_partner");
            }
        }
        
        /// <summary>
        /// 1:N, 'Contact_CustomerAddress'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_CustomerAddress")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.CustomerAddress> Contact_CustomerAddress
        {
            get
            {
                // Additional addresses are a collection of CustomerAddress records stored on this
                // entity, separate from any address fields a contact may carry.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.CustomerAddress>("Contact_CustomerAddress", null);
            }
            set
            {
                this.OnPropertyChanging("Contact_CustomerAddress");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.CustomerAddress>("Contact_CustomerAddress", null, value);
                this.OnPropertyChanged("Contact_CustomerAddress");
            }
        }
        
        /// <summary>
        /// 1:N, 'Contact_DuplicateBaseRecord'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_DuplicateBaseRecord")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRecord> Contact_DuplicateBaseRecord
        {
            get
            {
                // Contact_DuplicateBaseRecord and Contact_DuplicateMatchingRecord both hold
                // DuplicateRecord objects. Because their keys differ, the base-record side and the
                // matching-record side are read and assigned independently.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRecord>("Contact_DuplicateBaseRecord", null);
            }
            set
            {
                this.OnPropertyChanging("Contact_DuplicateBaseRecord");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRecord>("Contact_DuplicateBaseRecord", null, value);
                this.OnPropertyChanged("Contact_DuplicateBaseRecord");
            }
        }
        
        /// <summary>
        /// 1:N, 'Contact_DuplicateMatchingRecord'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_DuplicateMatchingRecord")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRecord> Contact_DuplicateMatchingRecord
        {
            get
            {
                // This is the matching-record DuplicateRecord collection. Its schema string has to
                // stay distinct from the base-record one above, or the two properties would share
                // an entry.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRecord>("Contact_DuplicateMatchingRecord", null);
            }
            set
            {
                this.OnPropertyChanging("Contact_DuplicateMatchingRecord");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRecord>("Contact_DuplicateMatchingRecord", null, value);
                this.OnPropertyChanged("Contact_DuplicateMatchingRecord");
            }
        }
        
        /// <summary>
        /// 1:N, 'Contact_Email_EmailSender'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_Email_EmailSender")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Email> Contact_Email_EmailSender
        {
            get
            {
                // Contact_Email_EmailSender and Contact_Emails both yield Email records under
                // different schema names, so each keeps its own collection. An email present in
                // one is not added to the other by assignment.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Email>("Contact_Email_EmailSender", null);
            }
            set
            {
                this.OnPropertyChanging("Contact_Email_EmailSender");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Email>("Contact_Email_EmailSender", null, value);
                this.OnPropertyChanged("Contact_Email_EmailSender");
            }
        }
        
        /// <summary>
        /// 1:N, 'Contact_Emails'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_Emails")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Email> Contact_Emails
        {
            get
            {
                // This is the second Email collection, under Contact_Emails. Assigning it does not
                // touch the sender collection above.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Email>("Contact_Emails", null);
            }
            set
            {
                this.OnPropertyChanging("Contact_Emails");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Email>("Contact_Emails", null, value);
                this.OnPropertyChanged("Contact_Emails");
            }
        }
        
        /// <summary>
        /// 1:N, 'contact_entitlement_ContactId'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_entitlement_ContactId")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Entitlement> contact_entitlement_ContactId
        {
            get
            {
                // contact_entitlement_ContactId and contact_entitlement_Customer both hold
                // Entitlement records. The distinct names keep them in separate entries of
                // RelatedEntities.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Entitlement>("contact_entitlement_ContactId", null);
            }
            set
            {
                this.OnPropertyChanging("contact_entitlement_ContactId");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Entitlement>("contact_entitlement_ContactId", null, value);
                this.OnPropertyChanged("contact_entitlement_ContactId");
            }
        }
        
        /// <summary>
        /// 1:N, 'contact_entitlement_Customer'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_entitlement_Customer")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Entitlement> contact_entitlement_Customer
        {
            get
            {
                // This is the Customer-side Entitlement collection, read with a null role like its
                // sibling above.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Entitlement>("contact_entitlement_Customer", null);
            }
            set
            {
                this.OnPropertyChanging("contact_entitlement_Customer");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Entitlement>("contact_entitlement_Customer", null, value);
                this.OnPropertyChanged("contact_entitlement_Customer");
            }
        }
        
        /// <summary>
        /// 1:N, 'Contact_Faxes'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_Faxes")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Fax> Contact_Faxes
        {
            get
            {
                // Faxes have their own typed collection. Like the other activity collections, it
                // is independent of the ActivityPointer entry.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Fax>("Contact_Faxes", null);
            }
            set
            {
                this.OnPropertyChanging("Contact_Faxes");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Fax>("Contact_Faxes", null, value);
                this.OnPropertyChanged("Contact_Faxes");
            }
        }
        
        /// <summary>
        /// 1:N, 'Contact_Letters'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_Letters")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Letter> Contact_Letters
        {
            get
            {
                // Letters follow the same typed pattern, kept under Contact_Letters with a null
                // role.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Letter>("Contact_Letters", null);
            }
            set
            {
                this.OnPropertyChanging("Contact_Letters");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Letter>("Contact_Letters", null, value);
                this.OnPropertyChanged("Contact_Letters");
            }
        }
        
        /// <summary>
        /// 1:N, 'contact_master_contact'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("contact_master_contact", Microsoft.Xrm.Sdk.EntityRole.Referenced)]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Contact> Referencedcontact_master_contact
        {
            get
            {
                // This is the second contact-to-contact relationship, and again
                // EntityRole.Referenced selects the side where this contact is the target. The
                // collection lists contacts that refer to this one through the relationship, not
                // the single contact this one points to.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Contact>("contact_master_contact", Microsoft.Xrm.Sdk.EntityRole.Referenced);
            }
            set
            {
                // The notification uses the prefixed property name, matching the pattern of the
                // other Referenced property. Keeping it equal to the property name lets listeners
                // match the change to the right member.
                this.OnPropertyChanging("Referencedcontact_master_contact");
                // The schema name and Referenced role here must match both the getter and the
                // attribute. Otherwise assignment and reads would use different keys, and the
                // property would not return what was assigned.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Contact>("contact_master_contact", Microsoft.Xrm.Sdk.EntityRole.Referenced, value);
                this.OnPropertyChanged("Referencedcontact_master_contact");
            }
        }
    }

}
