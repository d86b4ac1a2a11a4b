/*
 * Exposes, on the early-bound SystemUser entity, one typed collection property for each
 * one-to-many relationship from a user to MEAPMonitored, MEAPOrganization, Metric,
 * MonthlyFiscalCalendar, msdyn_PostAlbum and msdyn_PostConfig records. Every getter reads the
 * matching entry of the base Entity's RelatedEntities collection through GetRelatedEntities, keyed
 * by the relationship schema name with no entity role. Every setter replaces that entry through
 * SetRelatedEntities, with OnPropertyChanging called before the change and OnPropertyChanged after
 * it. Nothing here contacts the server: the collections hold only what was retrieved with this
 * object or assigned to it.
 */
namespace CrmDataProvider.CRMWebService {
    /// <summary>
    /// Person with access to the Microsoft CRM system and who owns objects in the Microsoft CRM database.
    ///             OwnerIdType: systemuser
    ///             PrimaryNameAttribute: fullname
    /// </summary>
    public partial class SystemUser : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_meapmonitored_createdonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.MEAPMonitored> lk_meapmonitored_createdonbehalfby {
            get {
                // Returns null, not an empty sequence, when RelatedEntities has no entry for this
                // relationship, for example when the user was retrieved without asking for these
                // related records. Callers must check for null before enumerating.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.MEAPMonitored>("lk_meapmonitored_createdonbehalfby", null);
            }
            set {
                // The notification uses the property name, which here is the same text as the
                // relationship schema name. Renaming the property without changing the attribute
                // and all three strings would make them diverge.
                this.OnPropertyChanging("lk_meapmonitored_createdonbehalfby");
                // A null role is enough because the relationship joins SystemUser to a different
                // entity type. A role is needed only to tell apart the two ends of a relationship
                // from an entity to itself.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.MEAPMonitored>("lk_meapmonitored_createdonbehalfby", null, value);
                this.OnPropertyChanged("lk_meapmonitored_createdonbehalfby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_meapmonitored_modifiedby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.MEAPMonitored> lk_meapmonitored_modifiedby {
            get {
                // Each stored Entity is converted to MEAPMonitored on the way out. If the key
                // exists with three records, three come back. If the key exists with an empty
                // collection, an empty sequence comes back. Only an absent key gives null.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.MEAPMonitored>("lk_meapmonitored_modifiedby", null);
            }
            set {
                this.OnPropertyChanging("lk_meapmonitored_modifiedby");
                // Assigning null removes this relationship's entry from RelatedEntities, so the
                // getter then returns null. Assigning an empty sequence keeps an entry with zero
                // records instead.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.MEAPMonitored>("lk_meapmonitored_modifiedby", null, value);
                this.OnPropertyChanged("lk_meapmonitored_modifiedby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_meapmonitored_modifiedonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.MEAPMonitored> lk_meapmonitored_modifiedonbehalfby {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.MEAPMonitored>("lk_meapmonitored_modifiedonbehalfby", null);
            }
            // OnPropertyChanging runs before SetRelatedEntities and OnPropertyChanged after it.
            // Moving either call to the other side of the mutation would let a listener see the
            // new value in the changing notification or the old value in the changed one.
            set {
                this.OnPropertyChanging("lk_meapmonitored_modifiedonbehalfby");
                // The assignment alters only this in-memory object. It reaches the server only if
                // the entity is later sent in a request.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.MEAPMonitored>("lk_meapmonitored_modifiedonbehalfby", null, value);
                this.OnPropertyChanged("lk_meapmonitored_modifiedonbehalfby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_meaporganization_createdby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.MEAPOrganization> lk_meaporganization_createdby {
            get {
                // Reads only the entry keyed by lk_meaporganization_createdby. The other
                // MEAPOrganization relationships on this user are separate keys, so loading one of
                // them does not fill this one.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.MEAPOrganization>("lk_meaporganization_createdby", null);
            }
            set {
                this.OnPropertyChanging("lk_meaporganization_createdby");
                // An exception from SetRelatedEntities leaves the setter after OnPropertyChanging
                // has run and before OnPropertyChanged runs.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.MEAPOrganization>("lk_meaporganization_createdby", null, value);
                this.OnPropertyChanged("lk_meaporganization_createdby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_meaporganization_createdonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.MEAPOrganization> lk_meaporganization_createdonbehalfby {
            get {
                // Reads whatever RelatedEntities holds at the moment, including records assigned
                // through this property's setter. A read right after a write therefore returns the
                // assigned set, not server data.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.MEAPOrganization>("lk_meaporganization_createdonbehalfby", null);
            }
            set {
                this.OnPropertyChanging("lk_meaporganization_createdonbehalfby");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.MEAPOrganization>("lk_meaporganization_createdonbehalfby", null, value);
                this.OnPropertyChanged("lk_meaporganization_createdonbehalfby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_meaporganization_modifiedby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.MEAPOrganization> lk_meaporganization_modifiedby {
            get {
                // The type argument MEAPOrganization decides which class each record is converted
                // to, while the string alone selects the entry. Both must describe the same
                // relationship.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.MEAPOrganization>("lk_meaporganization_modifiedby", null);
            }
            set {
                this.OnPropertyChanging("lk_meaporganization_modifiedby");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.MEAPOrganization>("lk_meaporganization_modifiedby", null, value);
                this.OnPropertyChanged("lk_meaporganization_modifiedby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_meaporganization_modifiedonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.MEAPOrganization> lk_meaporganization_modifiedonbehalfby {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.MEAPOrganization>("lk_meaporganization_modifiedonbehalfby", null);
            }
            set {
                // The setter does not compare the old and new values, so both notifications fire
                // even when the same sequence is assigned again.
                this.OnPropertyChanging("lk_meaporganization_modifiedonbehalfby");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.MEAPOrganization>("lk_meaporganization_modifiedonbehalfby", null, value);
                this.OnPropertyChanged("lk_meaporganization_modifiedonbehalfby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_metric_createdby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Metric> lk_metric_createdby {
            get {
                // Worked case: after a retrieve that included two Metric records under
                // lk_metric_createdby, enumerating this yields two Metric objects. After a
                // retrieve that left the relationship out, it yields null.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Metric>("lk_metric_createdby", null);
            }
            set {
                this.OnPropertyChanging("lk_metric_createdby");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Metric>("lk_metric_createdby", null, value);
                this.OnPropertyChanged("lk_metric_createdby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_metric_createdonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Metric> lk_metric_createdonbehalfby {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Metric>("lk_metric_createdonbehalfby", null);
            }
            set {
                this.OnPropertyChanging("lk_metric_createdonbehalfby");
                // The value may be any IEnumerable of Metric. It is handed to SetRelatedEntities
                // as given, and null means that the entry is removed.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Metric>("lk_metric_createdonbehalfby", null, value);
                this.OnPropertyChanged("lk_metric_createdonbehalfby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_metric_modifiedby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Metric> lk_metric_modifiedby {
            get {
                // Every access goes back to RelatedEntities, so this class has no cached field
                // that must be kept in step with the setter.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Metric>("lk_metric_modifiedby", null);
            }
            set {
                this.OnPropertyChanging("lk_metric_modifiedby");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Metric>("lk_metric_modifiedby", null, value);
                this.OnPropertyChanged("lk_metric_modifiedby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_metric_modifiedonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Metric> lk_metric_modifiedonbehalfby {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Metric>("lk_metric_modifiedonbehalfby", null);
            }
            set {
                // The name is a literal string, so renaming the property does not update it.
                // Listeners that filter on the name would stop matching.
                this.OnPropertyChanging("lk_metric_modifiedonbehalfby");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Metric>("lk_metric_modifiedonbehalfby", null, value);
                this.OnPropertyChanged("lk_metric_modifiedonbehalfby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_monthlyfiscalcalendar_createdby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar> lk_monthlyfiscalcalendar_createdby {
            get {
                // Works the same way for MonthlyFiscalCalendar records. A null result means the
                // relationship was never loaded or was cleared with a null assignment, not that
                // the user has no such records on the server.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar>("lk_monthlyfiscalcalendar_createdby", null);
            }
            set {
                this.OnPropertyChanging("lk_monthlyfiscalcalendar_createdby");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar>("lk_monthlyfiscalcalendar_createdby", null, value);
                this.OnPropertyChanged("lk_monthlyfiscalcalendar_createdby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_monthlyfiscalcalendar_createdonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar> lk_monthlyfiscalcalendar_createdonbehalfby {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar>("lk_monthlyfiscalcalendar_createdonbehalfby", null);
            }
            set {
                this.OnPropertyChanging("lk_monthlyfiscalcalendar_createdonbehalfby");
                // Replaces the whole set held under this key. Nothing is merged with records that
                // were already stored there.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar>("lk_monthlyfiscalcalendar_createdonbehalfby", null, value);
                this.OnPropertyChanged("lk_monthlyfiscalcalendar_createdonbehalfby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_monthlyfiscalcalendar_modifiedby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar> lk_monthlyfiscalcalendar_modifiedby {
            get {
                // Converts each stored record to MonthlyFiscalCalendar. The key and the type
                // argument must change together if either one is edited.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar>("lk_monthlyfiscalcalendar_modifiedby", null);
            }
            set {
                this.OnPropertyChanging("lk_monthlyfiscalcalendar_modifiedby");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar>("lk_monthlyfiscalcalendar_modifiedby", null, value);
                this.OnPropertyChanged("lk_monthlyfiscalcalendar_modifiedby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_monthlyfiscalcalendar_modifiedonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar> lk_monthlyfiscalcalendar_modifiedonbehalfby {
            get {
                // No role is given, so this entry is distinct from any entry stored under the same
                // schema name with an explicit role.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar>("lk_monthlyfiscalcalendar_modifiedonbehalfby", null);
            }
            set {
                this.OnPropertyChanging("lk_monthlyfiscalcalendar_modifiedonbehalfby");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar>("lk_monthlyfiscalcalendar_modifiedonbehalfby", null, value);
                this.OnPropertyChanged("lk_monthlyfiscalcalendar_modifiedonbehalfby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_monthlyfiscalcalendar_salespersonid")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar> lk_monthlyfiscalcalendar_salespersonid {
            get {
                // The name of this relationship is not one of the created or modified patterns
                // above, but the code handles it the same way: a null role, the same get path and
                // the same set path.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar>("lk_monthlyfiscalcalendar_salespersonid", null);
            }
            set {
                this.OnPropertyChanging("lk_monthlyfiscalcalendar_salespersonid");
                // After this call the getter returns records converted from the collection now
                // stored, so reading the value back reflects this assignment.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.MonthlyFiscalCalendar>("lk_monthlyfiscalcalendar_salespersonid", null, value);
                this.OnPropertyChanged("lk_monthlyfiscalcalendar_salespersonid");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_msdyn_postalbum_createdby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.msdyn_PostAlbum> lk_msdyn_postalbum_createdby {
            get {
                // Returns msdyn_PostAlbum records from the lk_msdyn_postalbum_createdby entry, or
                // null if that entry is missing.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.msdyn_PostAlbum>("lk_msdyn_postalbum_createdby", null);
            }
            set {
                this.OnPropertyChanging("lk_msdyn_postalbum_createdby");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.msdyn_PostAlbum>("lk_msdyn_postalbum_createdby", null, value);
                this.OnPropertyChanged("lk_msdyn_postalbum_createdby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_msdyn_postalbum_createdonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.msdyn_PostAlbum> lk_msdyn_postalbum_createdonbehalfby {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.msdyn_PostAlbum>("lk_msdyn_postalbum_createdonbehalfby", null);
            }
            set {
                this.OnPropertyChanging("lk_msdyn_postalbum_createdonbehalfby");
                // The schema name appears in the attribute and in three calls. All four must match
                // for reads, writes and notifications to concern the same relationship.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.msdyn_PostAlbum>("lk_msdyn_postalbum_createdonbehalfby", null, value);
                this.OnPropertyChanged("lk_msdyn_postalbum_createdonbehalfby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_msdyn_postalbum_modifiedby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.msdyn_PostAlbum> lk_msdyn_postalbum_modifiedby {
            get {
                // Reads the modifiedby entry only. The createdby and onbehalfby entries for
                // msdyn_PostAlbum are separate keys with separate contents.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.msdyn_PostAlbum>("lk_msdyn_postalbum_modifiedby", null);
            }
            set {
                this.OnPropertyChanging("lk_msdyn_postalbum_modifiedby");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.msdyn_PostAlbum>("lk_msdyn_postalbum_modifiedby", null, value);
                this.OnPropertyChanged("lk_msdyn_postalbum_modifiedby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_msdyn_postalbum_modifiedonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.msdyn_PostAlbum> lk_msdyn_postalbum_modifiedonbehalfby {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.msdyn_PostAlbum>("lk_msdyn_postalbum_modifiedonbehalfby", null);
            }
            set {
                this.OnPropertyChanging("lk_msdyn_postalbum_modifiedonbehalfby");
                // Setting null here clears only this relationship's entry. The other entries in
                // RelatedEntities are left as they were.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.msdyn_PostAlbum>("lk_msdyn_postalbum_modifiedonbehalfby", null, value);
                this.OnPropertyChanged("lk_msdyn_postalbum_modifiedonbehalfby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_msdyn_postconfig_createdby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.msdyn_PostConfig> lk_msdyn_postconfig_createdby {
            get {
                // Returns msdyn_PostConfig records for lk_msdyn_postconfig_createdby from local
                // state only, and null when the entry is absent.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.msdyn_PostConfig>("lk_msdyn_postconfig_createdby", null);
            }
            set {
                this.OnPropertyChanging("lk_msdyn_postconfig_createdby");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.msdyn_PostConfig>("lk_msdyn_postconfig_createdby", null, value);
                this.OnPropertyChanged("lk_msdyn_postconfig_createdby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_msdyn_postconfig_createdonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.msdyn_PostConfig> lk_msdyn_postconfig_createdonbehalfby {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.msdyn_PostConfig>("lk_msdyn_postconfig_createdonbehalfby", null);
            }
            set {
                this.OnPropertyChanging("lk_msdyn_postconfig_createdonbehalfby");
                // Replaces the entry with the given sequence, or removes the entry when the value
                // is null, between the two notifications.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.msdyn_PostConfig>("lk_msdyn_postconfig_createdonbehalfby", null, value);
                this.OnPropertyChanged("lk_msdyn_postconfig_createdonbehalfby");
            }
        }
        /// <summary>
        /// 1:N, &lt;No.rel&gt;, null, null
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_msdyn_postconfig_modifiedby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.msdyn_PostConfig> lk_msdyn_postconfig_modifiedby {
            get {
                // Follows the same absent-key rule: null when the entry is missing, and an empty
                // sequence when the entry exists with no records.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.msdyn_PostConfig>("lk_msdyn_postconfig_modifiedby", null);
            }
            set {
                this.OnPropertyChanging("lk_msdyn_postconfig_modifiedby");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.msdyn_PostConfig>("lk_msdyn_postconfig_modifiedby", null, value);
                // Runs only after SetRelatedEntities returns, so listeners notified here read the
                // collection that was just assigned.
                this.OnPropertyChanged("lk_msdyn_postconfig_modifiedby");
            }
        }
    }
}
