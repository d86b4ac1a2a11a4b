/*
 * Adds navigation properties to UserEntityInstanceData, each exposing one many-to-one link from
 * this record to a single parent record of a given early-bound type. Every getter reads the parent
 * from the entity's related-entity store by relationship schema name. Every setter writes it back
 * there, between a changing and a changed notification that carry that same name. Each link but
 * one names the objectid column, so that one lookup column is shared by parents of many types; the
 * Team link names owningteam and has no setter. No property here calls a service, so a value is
 * present only after a retrieve or an assignment has put it in the store.
 */
namespace CrmDataProvider.CRMWebService {
    
    
    public partial class UserEntityInstanceData : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// N:1, 'msdyn_wallsavedquery_UserEntityInstanceDatas'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("msdyn_wallsavedquery_UserEntityInstanceDatas")]
        public CrmDataProvider.CRMWebService.msdyn_wallsavedquery msdyn_wallsavedquery_UserEntityInstanceDatas {
            // Getter side of an N:1 link: the result is one saved-query record or nothing, never a
            // collection, because a many-to-one relationship holds at most one parent for this
            // record.
            get {
                // The value comes from the related-entity store, keyed by this schema name, so
                // nothing is there unless a retrieve or an earlier assignment filled that entry.
                // The null argument gives no entity role, which only matters for self-referencing
                // relationships.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.msdyn_wallsavedquery>("msdyn_wallsavedquery_UserEntityInstanceDatas", null);
            }
            // Setting the parent changes only this in-memory record; no request is sent from here,
            // so the change stays local until other code submits the entity.
            set {
                // Raised before the store changes, so a listener on the changing event still sees
                // the old parent through the getter.
                this.OnPropertyChanging("msdyn_wallsavedquery_UserEntityInstanceDatas");
                // Writes only the entry for this relationship. The sibling properties that also
                // name objectid keep separate entries, so assigning one of them leaves the others
                // as they were.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.msdyn_wallsavedquery>("msdyn_wallsavedquery_UserEntityInstanceDatas", null, value);
                // Raised after the write, so the getter already returns the new parent to any
                // listener on the changed event; swapping this line with the one above would show
                // listeners the stale value.
                this.OnPropertyChanged("msdyn_wallsavedquery_UserEntityInstanceDatas");
            }
        }
        
        /// <summary>
        /// N:1, 'msdyn_wallsavedqueryusersettings_UserEntityInstanceDatas'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("msdyn_wallsavedqueryusersettings_UserEntityInstanceDatas")]
        public CrmDataProvider.CRMWebService.msdyn_wallsavedqueryusersettings msdyn_wallsavedqueryusersettings_UserEntityInstanceDatas {
            // The schema name in the attribute and the string literals in the getter and setter
            // must be identical, or code that reads the attribute and this getter would address
            // different relationship entries.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.msdyn_wallsavedqueryusersettings>("msdyn_wallsavedqueryusersettings_UserEntityInstanceDatas", null);
            }
            set {
                this.OnPropertyChanging("msdyn_wallsavedqueryusersettings_UserEntityInstanceDatas");
                // No comparison with the current parent is made before this call, so assigning the
                // same record again still raises both notifications and rewrites the entry.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.msdyn_wallsavedqueryusersettings>("msdyn_wallsavedqueryusersettings_UserEntityInstanceDatas", null, value);
                this.OnPropertyChanged("msdyn_wallsavedqueryusersettings_UserEntityInstanceDatas");
            }
        }
        
        /// <summary>
        /// N:1, 'alvoria_belmetix_key_UserEntityInstanceDatas'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_belmetix_key_UserEntityInstanceDatas")]
        public CrmDataProvider.CRMWebService.alvoria_belmetix_key alvoria_belmetix_key_UserEntityInstanceDatas {
            // Like the saved-query links, this one maps to objectid, the single lookup column this
            // record uses for many parent types; the relationship name, not the column, tells the
            // entries apart.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.alvoria_belmetix_key>("alvoria_belmetix_key_UserEntityInstanceDatas", null);
            }
            set {
                // Worked example: assigning a key record k raises changing with
                // "alvoria_belmetix_key_UserEntityInstanceDatas", stores k under that
                // relationship, then raises changed with the same name; a later read of this
                // property returns the key held in that entry.
                this.OnPropertyChanging("alvoria_belmetix_key_UserEntityInstanceDatas");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.alvoria_belmetix_key>("alvoria_belmetix_key_UserEntityInstanceDatas", null, value);
                this.OnPropertyChanged("alvoria_belmetix_key_UserEntityInstanceDatas");
            }
        }
        
        /// <summary>
        /// N:1, 'alvoria_belmetix_scheduler_UserEntityInstanceDatas'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_belmetix_scheduler_UserEntityInstanceDatas")]
        public CrmDataProvider.CRMWebService.alvoria_belmetix_scheduler alvoria_belmetix_scheduler_UserEntityInstanceDatas {
            get {
                // The getter has no side effects and raises no notification; each read returns
                // whatever the store holds for this relationship at that moment.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.alvoria_belmetix_scheduler>("alvoria_belmetix_scheduler_UserEntityInstanceDatas", null);
            }
            set {
                // If a changing listener throws, control leaves the setter here, so the store
                // keeps the old scheduler and the changed notification is never raised.
                this.OnPropertyChanging("alvoria_belmetix_scheduler_UserEntityInstanceDatas");
                // Likewise, if the store write throws, the changed notification below is skipped,
                // and listeners get only the changing event for this assignment.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.alvoria_belmetix_scheduler>("alvoria_belmetix_scheduler_UserEntityInstanceDatas", null, value);
                this.OnPropertyChanged("alvoria_belmetix_scheduler_UserEntityInstanceDatas");
            }
        }
        
        /// <summary>
        /// N:1, 'alvoria_belmetix_settings_UserEntityInstanceDatas'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_belmetix_settings_UserEntityInstanceDatas")]
        public CrmDataProvider.CRMWebService.alvoria_belmetix_settings alvoria_belmetix_settings_UserEntityInstanceDatas {
            // Another objectid-based link. Because several properties share that column, code that
            // finds properties by their AttributeLogicalNameAttribute gets many matches for
            // objectid and has to use the relationship name to choose one.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.alvoria_belmetix_settings>("alvoria_belmetix_settings_UserEntityInstanceDatas", null);
            }
            set {
                this.OnPropertyChanging("alvoria_belmetix_settings_UserEntityInstanceDatas");
                // The store does not check that only one objectid-based parent is set: assigning
                // both this settings parent and, say, an account leaves two entries, even though
                // the objectid column itself holds a single reference.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.alvoria_belmetix_settings>("alvoria_belmetix_settings_UserEntityInstanceDatas", null, value);
                this.OnPropertyChanged("alvoria_belmetix_settings_UserEntityInstanceDatas");
            }
        }
        
        /// <summary>
        /// N:1, 'alvoria_belmetixcom_debug_UserEntityInstanceDatas'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_belmetixcom_debug_UserEntityInstanceDatas")]
        public CrmDataProvider.CRMWebService.alvoria_belmetixcom_debug alvoria_belmetixcom_debug_UserEntityInstanceDatas {
            get {
                // The relationship name carries the "belmetixcom" prefix rather than "belmetix". Keep
                // the exact spelling, since the lookup is by string.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.alvoria_belmetixcom_debug>("alvoria_belmetixcom_debug_UserEntityInstanceDatas", null);
            }
            set {
                // The four copies of this name, in the attribute, the getter and both
                // notifications, are independent literals; a rename has to touch each of them, or
                // the store entry and the notified name drift apart.
                this.OnPropertyChanging("alvoria_belmetixcom_debug_UserEntityInstanceDatas");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.alvoria_belmetixcom_debug>("alvoria_belmetixcom_debug_UserEntityInstanceDatas", null, value);
                this.OnPropertyChanged("alvoria_belmetixcom_debug_UserEntityInstanceDatas");
            }
        }
        
        /// <summary>
        /// N:1, 'alvoria_belmetixcommetadata_UserEntityInstanceDatas'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_belmetixcommetadata_UserEntityInstanceDatas")]
        public CrmDataProvider.CRMWebService.alvoria_belmetixcommetadata alvoria_belmetixcommetadata_UserEntityInstanceDatas {
            // Returns the metadata parent only when that relationship's entry is present in the
            // store.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.alvoria_belmetixcommetadata>("alvoria_belmetixcommetadata_UserEntityInstanceDatas", null);
            }
            set {
                this.OnPropertyChanging("alvoria_belmetixcommetadata_UserEntityInstanceDatas");
                // Same write as the other setters; the entry is keyed by the full relationship
                // name, suffix included.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.alvoria_belmetixcommetadata>("alvoria_belmetixcommetadata_UserEntityInstanceDatas", null, value);
                this.OnPropertyChanged("alvoria_belmetixcommetadata_UserEntityInstanceDatas");
            }
        }
        
        /// <summary>
        /// N:1, 'alvoria_belmetixextractorservicetracker_UserEntityInstanceDatas'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_belmetixextractorservicetracker_UserEntityInstanceDatas")]
        public CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker alvoria_belmetixextractorservicetracker_UserEntityInstanceDatas {
            // Links this record to an extractor service tracker parent through the shared objectid
            // column.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker>("alvoria_belmetixextractorservicetracker_UserEntityInstanceDatas", null);
            }
            set {
                this.OnPropertyChanging("alvoria_belmetixextractorservicetracker_UserEntityInstanceDatas");
                // The store entry for this link is independent of every other link here, so
                // clearing or replacing it leaves the rest untouched.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.alvoria_belmetixextractorservicetracker>("alvoria_belmetixextractorservicetracker_UserEntityInstanceDatas", null, value);
                this.OnPropertyChanged("alvoria_belmetixextractorservicetracker_UserEntityInstanceDatas");
            }
        }
        
        /// <summary>
        /// N:1, 'alvoria_belmetixtemp_UserEntityInstanceDatas'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_belmetixtemp_UserEntityInstanceDatas")]
        public CrmDataProvider.CRMWebService.alvoria_belmetixtemp alvoria_belmetixtemp_UserEntityInstanceDatas {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.alvoria_belmetixtemp>("alvoria_belmetixtemp_UserEntityInstanceDatas", null);
            }
            set {
                this.OnPropertyChanging("alvoria_belmetixtemp_UserEntityInstanceDatas");
                // A null value is passed on to the store unchanged; both notifications fire around
                // it just as for a real record, since the setter has no null check.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.alvoria_belmetixtemp>("alvoria_belmetixtemp_UserEntityInstanceDatas", null, value);
                this.OnPropertyChanged("alvoria_belmetixtemp_UserEntityInstanceDatas");
            }
        }
        
        /// <summary>
        /// N:1, 'routingrule_userentityinstancedatas'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("routingrule_userentityinstancedatas")]
        public CrmDataProvider.CRMWebService.RoutingRule routingrule_userentityinstancedatas {
            // From here on the schema names are all lower case, unlike the mixed-case
            // UserEntityInstanceDatas links above; lookups go by the literal, so the casing must
            // be kept exactly as written.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.RoutingRule>("routingrule_userentityinstancedatas", null);
            }
            set {
                this.OnPropertyChanging("routingrule_userentityinstancedatas");
                // The type argument, RoutingRule, sets the class the stored parent is returned as
                // when the getter reads this entry.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.RoutingRule>("routingrule_userentityinstancedatas", null, value);
                this.OnPropertyChanged("routingrule_userentityinstancedatas");
            }
        }
        
        /// <summary>
        /// N:1, 'routingruleitem_userentityinstancedatas'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("routingruleitem_userentityinstancedatas")]
        public CrmDataProvider.CRMWebService.RoutingRuleItem routingruleitem_userentityinstancedatas {
            // Returns the routing rule item parent held under this relationship, or nothing when
            // the entry is absent.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.RoutingRuleItem>("routingruleitem_userentityinstancedatas", null);
            }
            set {
                this.OnPropertyChanging("routingruleitem_userentityinstancedatas");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.RoutingRuleItem>("routingruleitem_userentityinstancedatas", null, value);
                this.OnPropertyChanged("routingruleitem_userentityinstancedatas");
            }
        }
        
        /// <summary>
        /// N:1, 'slabase_userentityinstancedatas'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("slabase_userentityinstancedatas")]
        public CrmDataProvider.CRMWebService.SLA slabase_userentityinstancedatas {
            // The property type is SLA while the relationship and property are named slabase; the
            // type argument, not the name, decides which class the parent is returned as.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SLA>("slabase_userentityinstancedatas", null);
            }
            set {
                this.OnPropertyChanging("slabase_userentityinstancedatas");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.SLA>("slabase_userentityinstancedatas", null, value);
                this.OnPropertyChanged("slabase_userentityinstancedatas");
            }
        }
        
        /// <summary>
        /// N:1, 'team_userentityinstancedata'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningteam")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("team_userentityinstancedata")]
        public CrmDataProvider.CRMWebService.Team team_userentityinstancedata {
            // This is the only link here with no setter, and the only one keyed on owningteam
            // rather than objectid; the owning team can be read from the store but cannot be
            // assigned through this class.
            get {
                // Because there is no setter, no notification is ever raised under this name from
                // this class.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Team>("team_userentityinstancedata", null);
            }
        }
        
        /// <summary>
        /// N:1, 'userentityinstancedata_account'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_account")]
        public CrmDataProvider.CRMWebService.Account userentityinstancedata_account {
            // Account link on the shared objectid column; its entry sits beside the other objectid
            // links in the store.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Account>("userentityinstancedata_account", null);
            }
            set {
                // Worked example: assigning an Account a raises changing with
                // "userentityinstancedata_account", puts a in that relationship's entry, then
                // raises changed; reading this property afterwards returns the Account held in
                // that entry.
                this.OnPropertyChanging("userentityinstancedata_account");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Account>("userentityinstancedata_account", null, value);
                this.OnPropertyChanged("userentityinstancedata_account");
            }
        }
        
        /// <summary>
        /// N:1, 'userentityinstancedata_activitymimeattachment'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_activitymimeattachment")]
        public CrmDataProvider.CRMWebService.ActivityMimeAttachment userentityinstancedata_activitymimeattachment {
            // Returns the attachment parent only when this relationship has been filled in the
            // store.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ActivityMimeAttachment>("userentityinstancedata_activitymimeattachment", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_activitymimeattachment");
                // Writes only this relationship's entry, so the account or annotation links set on
                // the same record are unaffected.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ActivityMimeAttachment>("userentityinstancedata_activitymimeattachment", null, value);
                this.OnPropertyChanged("userentityinstancedata_activitymimeattachment");
            }
        }
        
        /// <summary>
        /// N:1, 'userentityinstancedata_activityparty'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_activityparty")]
        public CrmDataProvider.CRMWebService.ActivityParty userentityinstancedata_activityparty {
            get {
                // The type argument ActivityParty matches the property type, so the stored parent
                // comes back already typed for callers.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ActivityParty>("userentityinstancedata_activityparty", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_activityparty");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ActivityParty>("userentityinstancedata_activityparty", null, value);
                this.OnPropertyChanged("userentityinstancedata_activityparty");
            }
        }
        
        /// <summary>
        /// N:1, 'userentityinstancedata_annotation'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_annotation")]
        public CrmDataProvider.CRMWebService.Annotation userentityinstancedata_annotation {
            get {
                // Returns the annotation parent from its own entry; reading it does not consult
                // the other objectid links.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Annotation>("userentityinstancedata_annotation", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_annotation");
                // Assigning an annotation here does not change the entries of other links, even
                // though they name the same objectid column.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Annotation>("userentityinstancedata_annotation", null, value);
                this.OnPropertyChanged("userentityinstancedata_annotation");
            }
        }
        
        /// <summary>
        /// N:1, 'userentityinstancedata_appointment'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_appointment")]
        public CrmDataProvider.CRMWebService.Appointment userentityinstancedata_appointment {
            get {
                // Appointment link on objectid; absent from the store unless a retrieve or
                // assignment supplied it.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Appointment>("userentityinstancedata_appointment", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_appointment");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Appointment>("userentityinstancedata_appointment", null, value);
                this.OnPropertyChanged("userentityinstancedata_appointment");
            }
        }
        
        /// <summary>
        /// N:1, 'userentityinstancedata_asyncoperation'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_asyncoperation")]
        public CrmDataProvider.CRMWebService.AsyncOperation userentityinstancedata_asyncoperation {
            // Async operation link on objectid; read from the store under this lower-case
            // relationship name.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.AsyncOperation>("userentityinstancedata_asyncoperation", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_asyncoperation");
                // As in every setter here, the changing notification has already fired by this
                // point, so a listener that throws prevents this write.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.AsyncOperation>("userentityinstancedata_asyncoperation", null, value);
                this.OnPropertyChanged("userentityinstancedata_asyncoperation");
            }
        }
        
        /// <summary>
        /// N:1, 'userentityinstancedata_attributemap'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_attributemap")]
        public CrmDataProvider.CRMWebService.AttributeMap userentityinstancedata_attributemap {
            get {
                // Returns the attribute map parent held in this relationship's entry, typed as
                // AttributeMap by the type argument.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.AttributeMap>("userentityinstancedata_attributemap", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_attributemap");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.AttributeMap>("userentityinstancedata_attributemap", null, value);
                this.OnPropertyChanged("userentityinstancedata_attributemap");
            }
        }
        
        /// <summary>
        /// N:1, 'userentityinstancedata_audit'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_audit")]
        public CrmDataProvider.CRMWebService.Audit userentityinstancedata_audit {
            get {
                // Returns the audit parent held under this relationship, or nothing when no entry
                // exists.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Audit>("userentityinstancedata_audit", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_audit");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Audit>("userentityinstancedata_audit", null, value);
                this.OnPropertyChanged("userentityinstancedata_audit");
            }
        }
        
        /// <summary>
        /// N:1, 'userentityinstancedata_bulkdeletefailure'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_bulkdeletefailure")]
        public CrmDataProvider.CRMWebService.BulkDeleteFailure userentityinstancedata_bulkdeletefailure {
            get {
                // Bulk delete failure link on objectid, read from the entry named by this literal.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BulkDeleteFailure>("userentityinstancedata_bulkdeletefailure", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_bulkdeletefailure");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.BulkDeleteFailure>("userentityinstancedata_bulkdeletefailure", null, value);
                this.OnPropertyChanged("userentityinstancedata_bulkdeletefailure");
            }
        }
        
        /// <summary>
        /// N:1, 'userentityinstancedata_bulkdeleteoperation'
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_bulkdeleteoperation")]
        public CrmDataProvider.CRMWebService.BulkDeleteOperation userentityinstancedata_bulkdeleteoperation {
            // Bulk delete operation link on objectid; like every getter here, it reads the store
            // without any service call.
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BulkDeleteOperation>("userentityinstancedata_bulkdeleteoperation", null);
            }
            set {
                this.OnPropertyChanging("userentityinstancedata_bulkdeleteoperation");
                // Last of the objectid links; the order of notification, write and notification
                // matches every other setter in this class.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.BulkDeleteOperation>("userentityinstancedata_bulkdeleteoperation", null, value);
                this.OnPropertyChanged("userentityinstancedata_bulkdeleteoperation");
            }
        }
    }
}
