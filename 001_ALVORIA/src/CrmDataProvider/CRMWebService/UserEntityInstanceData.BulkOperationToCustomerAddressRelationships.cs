/*
 * Exposes, as typed properties on UserEntityInstanceData, the many-to-one links from one record to
 * a single related record of another entity type, such as a bulk operation, campaign, contact or
 * customer address. Each getter reads the related record from the base Entity's related-entity
 * collection by relationship schema name with a null primary-entity role, so it returns only what
 * was loaded with or assigned to this instance and makes no service call. Each setter wraps
 * SetRelatedEntity between a property-changing and a property-changed notification for the same
 * name, so listeners see the old value first and the new value after. Every relationship but one
 * maps to the lookup attribute objectid; the business unit link maps to owningbusinessunit and has
 * no setter.
 */
namespace CrmDataProvider.CRMWebService {
    public partial class UserEntityInstanceData : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged {

        /// <summary>
        /// N:1, 'userentityinstancedata_bulkoperation'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_bulkoperation")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.BulkOperation userentityinstancedata_bulkoperation {
            // Reads only what this instance already holds: if the record was retrieved without the
            // related bulk operation, or nothing was assigned, the result is null.
            get {
                // This relationship name must match the RelationshipSchemaNameAttribute and the
                // key used in the setter; if they drifted apart, a value set through the property
                // could no longer be read back through it.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BulkOperation>("userentityinstancedata_bulkoperation", null);
            }
            set {
                // Raised before the store, so a PropertyChanging handler that reads this property
                // still gets the bulk operation about to be replaced.
                this.OnPropertyChanging("userentityinstancedata_bulkoperation");
                // Writes the value under the same relationship key the getter reads; the null role
                // matches the getter's, which keeps both calls on one key.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.BulkOperation>("userentityinstancedata_bulkoperation", null, value);
                // Raised after the store, so a PropertyChanged handler that reads the property
                // sees the new value; the string equals the property name, which data binding uses
                // to refresh the right member.
                this.OnPropertyChanged("userentityinstancedata_bulkoperation");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_bulkoperationlog'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_bulkoperationlog")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.BulkOperationLog userentityinstancedata_bulkoperationlog {
            // Typed to BulkOperationLog but, like the bulk operation link, mapped to objectid: the
            // two relationships share one lookup column and are told apart only by relationship
            // name.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BulkOperationLog>("userentityinstancedata_bulkoperationlog", null);
            }
            set {
                // Same three-step order as every setter here: changing notice, store, changed
                // notice; moving the store outside the pair would let listeners observe a stale or
                // premature value.
                this.OnPropertyChanging("userentityinstancedata_bulkoperationlog");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.BulkOperationLog>("userentityinstancedata_bulkoperationlog", null, value);
                this.OnPropertyChanged("userentityinstancedata_bulkoperationlog");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_businessunit'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_businessunit")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningbusinessunit")]
        public CrmDataProvider.CRMWebService.BusinessUnit userentityinstancedata_businessunit {
            // No setter is declared, so this property only reads the business unit; it is non-null
            // only when the record was loaded together with its business unit.
            get {
                // The attribute above names owningbusinessunit, not objectid, so this is the one
                // link here that follows the owning business unit rather than the shared object
                // reference.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>("userentityinstancedata_businessunit", null);
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_businessunitnewsarticle'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_businessunitnewsarticle")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.BusinessUnitNewsArticle userentityinstancedata_businessunitnewsarticle {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnitNewsArticle>("userentityinstancedata_businessunitnewsarticle", null);
            }
            // Trace: assigning article a raises changing with
            // "userentityinstancedata_businessunitnewsarticle", stores a under that relationship,
            // raises changed with the same name, and the next get returns a.
            set {
                this.OnPropertyChanging("userentityinstancedata_businessunitnewsarticle");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnitNewsArticle>("userentityinstancedata_businessunitnewsarticle", null, value);
                this.OnPropertyChanged("userentityinstancedata_businessunitnewsarticle");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_calendar'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_calendar")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.Calendar userentityinstancedata_calendar {
            // Because the value comes from the in-memory collection, a Calendar assigned through
            // the setter is returned here at once, before any save of this record.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Calendar>("userentityinstancedata_calendar", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_calendar");
                // Only this relationship's key is passed, so storing a calendar leaves the other
                // objectid-based links, such as campaign or contact, untouched by this setter.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Calendar>("userentityinstancedata_calendar", null, value);
                this.OnPropertyChanged("userentityinstancedata_calendar");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_campaign'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_campaign")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.Campaign userentityinstancedata_campaign {
            // Null here means only that no campaign is held on this instance; the getter does not
            // read objectid, so it says nothing about what that attribute refers to.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Campaign>("userentityinstancedata_campaign", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_campaign");
                // Getter and setter both name Campaign as the type argument, so the value read
                // back has the type that was stored.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Campaign>("userentityinstancedata_campaign", null, value);
                this.OnPropertyChanged("userentityinstancedata_campaign");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_campaignactivity'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_campaignactivity")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.CampaignActivity userentityinstancedata_campaignactivity {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.CampaignActivity>("userentityinstancedata_campaignactivity", null);
            }
            set {
                // The changing notice passes the property name, not the attribute name objectid,
                // which is what INotifyPropertyChanging listeners compare against.
                this.OnPropertyChanging("userentityinstancedata_campaignactivity");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.CampaignActivity>("userentityinstancedata_campaignactivity", null, value);
                this.OnPropertyChanged("userentityinstancedata_campaignactivity");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_campaignactivityitem'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_campaignactivityitem")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.CampaignActivityItem userentityinstancedata_campaignactivityitem {
            // Same lookup column objectid again; code that looks only at that attribute cannot
            // tell a campaign activity item link from the campaign or contact links without the
            // relationship name.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.CampaignActivityItem>("userentityinstancedata_campaignactivityitem", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_campaignactivityitem");
                // Assigning the same item twice raises both notifications twice, because the
                // setter does not compare the new value with the current one before storing.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.CampaignActivityItem>("userentityinstancedata_campaignactivityitem", null, value);
                this.OnPropertyChanged("userentityinstancedata_campaignactivityitem");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_campaignitem'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_campaignitem")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.CampaignItem userentityinstancedata_campaignitem {
            // Returns the CampaignItem held under this relationship, or null; reading it raises no
            // notifications.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.CampaignItem>("userentityinstancedata_campaignitem", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_campaignitem");
                // A null value goes through the same path: both notices are raised around the
                // store, with no separate branch for clearing.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.CampaignItem>("userentityinstancedata_campaignitem", null, value);
                this.OnPropertyChanged("userentityinstancedata_campaignitem");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_campaignresponse'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_campaignresponse")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.CampaignResponse userentityinstancedata_campaignresponse {
            // Relies on the related-record storage of Microsoft.Xrm.Sdk.Entity, from which this
            // class derives; no field of its own holds the campaign response.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.CampaignResponse>("userentityinstancedata_campaignresponse", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_campaignresponse");
                // If SetRelatedEntity throws, the changing notice has already been raised and no
                // changed notice follows, since nothing here catches the exception.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.CampaignResponse>("userentityinstancedata_campaignresponse", null, value);
                this.OnPropertyChanged("userentityinstancedata_campaignresponse");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_columnmapping'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_columnmapping")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.ColumnMapping userentityinstancedata_columnmapping {
            // Callers get a ColumnMapping directly rather than a plain Entity, so no cast is
            // needed at the call site.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ColumnMapping>("userentityinstancedata_columnmapping", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_columnmapping");
                // The relationship string appears three times in this setter and once in the
                // getter; all four must stay equal for notifications and storage to refer to the
                // same link.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ColumnMapping>("userentityinstancedata_columnmapping", null, value);
                this.OnPropertyChanged("userentityinstancedata_columnmapping");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_competitor'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_competitor")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.Competitor userentityinstancedata_competitor {
            // The relationship name appears twice: once in the attribute, as metadata on the
            // property, and once in the call, as the lookup key.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Competitor>("userentityinstancedata_competitor", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_competitor");
                // Setting Competitor c and then Competitor d leaves d stored, and the getter
                // returns d, because each store replaces the previous value for this relationship.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Competitor>("userentityinstancedata_competitor", null, value);
                this.OnPropertyChanged("userentityinstancedata_competitor");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_competitorproduct'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_competitorproduct")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.CompetitorProduct userentityinstancedata_competitorproduct {
            // Gives read-through access only: the related competitor product is never fetched on
            // demand by this property.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.CompetitorProduct>("userentityinstancedata_competitorproduct", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_competitorproduct");
                // The setter is public, so any caller can reassign the competitor product; the two
                // notifications are the only signal that the link changed.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.CompetitorProduct>("userentityinstancedata_competitorproduct", null, value);
                this.OnPropertyChanged("userentityinstancedata_competitorproduct");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_competitorsalesliterature'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_competitorsalesliterature")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.CompetitorSalesLiterature userentityinstancedata_competitorsalesliterature {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.CompetitorSalesLiterature>("userentityinstancedata_competitorsalesliterature", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_competitorsalesliterature");
                // The property name is long, so a typo in any of the three strings here would
                // silently split the notifications from the stored relationship.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.CompetitorSalesLiterature>("userentityinstancedata_competitorsalesliterature", null, value);
                this.OnPropertyChanged("userentityinstancedata_competitorsalesliterature");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_connection'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_connection")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.Connection userentityinstancedata_connection {
            // Null when no connection was retrieved with or assigned to this record.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Connection>("userentityinstancedata_connection", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_connection");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Connection>("userentityinstancedata_connection", null, value);
                this.OnPropertyChanged("userentityinstancedata_connection");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_connectionrole'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_connectionrole")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.ConnectionRole userentityinstancedata_connectionrole {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ConnectionRole>("userentityinstancedata_connectionrole", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_connectionrole");
                // Changing the connection role replaces only this relationship's entry; the
                // connection link above keeps its own value.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ConnectionRole>("userentityinstancedata_connectionrole", null, value);
                this.OnPropertyChanged("userentityinstancedata_connectionrole");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_connectionroleassociation'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_connectionroleassociation")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.ConnectionRoleAssociation userentityinstancedata_connectionroleassociation {
            get {
                // Cast to ConnectionRoleAssociation by the type argument; another type argument
                // here would not match the type that the setter stores.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ConnectionRoleAssociation>("userentityinstancedata_connectionroleassociation", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_connectionroleassociation");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ConnectionRoleAssociation>("userentityinstancedata_connectionroleassociation", null, value);
                this.OnPropertyChanged("userentityinstancedata_connectionroleassociation");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_connectionroleobjecttypecode'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_connectionroleobjecttypecode")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.ConnectionRoleObjectTypeCode userentityinstancedata_connectionroleobjecttypecode {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ConnectionRoleObjectTypeCode>("userentityinstancedata_connectionroleobjecttypecode", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_connectionroleobjecttypecode");
                // Stores under the object-type-code relationship, yet still maps to objectid like
                // the other connection links, so only the relationship name separates it from
                // them.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ConnectionRoleObjectTypeCode>("userentityinstancedata_connectionroleobjecttypecode", null, value);
                this.OnPropertyChanged("userentityinstancedata_connectionroleobjecttypecode");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_constraintbasedgroup'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_constraintbasedgroup")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.ConstraintBasedGroup userentityinstancedata_constraintbasedgroup {
            get {
                // Null unless a ConstraintBasedGroup was loaded with the record or assigned
                // through the setter below.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ConstraintBasedGroup>("userentityinstancedata_constraintbasedgroup", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_constraintbasedgroup");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ConstraintBasedGroup>("userentityinstancedata_constraintbasedgroup", null, value);
                this.OnPropertyChanged("userentityinstancedata_constraintbasedgroup");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_contact'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_contact")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.Contact userentityinstancedata_contact {
            get {
                // On a record retrieved together with its linked contact this returns that
                // Contact; on a record retrieved without the link it returns null until the setter
                // runs.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Contact>("userentityinstancedata_contact", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_contact");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Contact>("userentityinstancedata_contact", null, value);
                this.OnPropertyChanged("userentityinstancedata_contact");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_contract'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_contract")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.Contract userentityinstancedata_contract {
            get {
                // Same read-only lookup as the other getters; retrieving the contract does not
                // change any state of this instance.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Contract>("userentityinstancedata_contract", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_contract");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Contract>("userentityinstancedata_contract", null, value);
                this.OnPropertyChanged("userentityinstancedata_contract");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_contractdetail'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_contractdetail")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.ContractDetail userentityinstancedata_contractdetail {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ContractDetail>("userentityinstancedata_contractdetail", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_contractdetail");
                // Notification order matters for contract details as for every link: a handler on
                // the changing event still reads the old detail.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ContractDetail>("userentityinstancedata_contractdetail", null, value);
                this.OnPropertyChanged("userentityinstancedata_contractdetail");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_contracttemplate'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_contracttemplate")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.ContractTemplate userentityinstancedata_contracttemplate {
            get {
                // Returns the ContractTemplate stored under this relationship, or null when none
                // is held.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ContractTemplate>("userentityinstancedata_contracttemplate", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_contracttemplate");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ContractTemplate>("userentityinstancedata_contracttemplate", null, value);
                this.OnPropertyChanged("userentityinstancedata_contracttemplate");
            }
        }

        /// <summary>
        /// N:1, 'userentityinstancedata_customeraddress'
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_customeraddress")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.CustomerAddress userentityinstancedata_customeraddress {
            get {
                // Last of the objectid links; the same rules apply, and the result is null until a
                // customer address is loaded or assigned.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.CustomerAddress>("userentityinstancedata_customeraddress", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_customeraddress");
                // After this call the getter, and any handler reacting to the changed notice, read
                // the new customer address.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.CustomerAddress>("userentityinstancedata_customeraddress", null, value);
                this.OnPropertyChanged("userentityinstancedata_customeraddress");
            }
        }
    }
}
