/*
 * Adds early-bound navigation properties to the partial UserEntityInstanceData entity, one per
 * relationship from the user entity instance data record to another entity type. Each property
 * reads and writes a single related entity in the base Entity's in-memory RelatedEntities
 * collection, keyed by a relationship schema name, and converts it to the matching early-bound
 * type. Setters raise a changing notification, store the value, then raise a changed notification,
 * so listeners bound through INotifyPropertyChanging and INotifyPropertyChanged see the old value
 * first and the new one after. Every property maps to the same objectid lookup attribute, so the
 * schema name alone tells them apart.
 */
namespace CrmDataProvider.CRMWebService {
    
    
    public partial class UserEntityInstanceData : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// The schema name in this attribute, the string passed to GetRelatedEntity and
        /// SetRelatedEntity, and the notification name must all be the same literal. If one is
        /// edited alone, queries and writes address different relationships, or listeners hear a
        /// name that matches no property. The objectid logical name marks the lookup column behind
        /// the relationship. Every property in this class uses that same column.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_customeropportunityrole")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.CustomerOpportunityRole userentityinstancedata_customeropportunityrole
        {
            get
            {
                // Reads only what is already in memory for this relationship and makes no server
                // call. On a record retrieved without related entities, it reflects only what an
                // earlier set placed here. The null argument means no primary entity role, so the
                // relationship is identified by schema name alone.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.CustomerOpportunityRole>("userentityinstancedata_customeropportunityrole", null);
            }
            set
            {
                // Raised before the store so a PropertyChanging listener can still read the
                // previous related entity through this getter.
                this.OnPropertyChanging("userentityinstancedata_customeropportunityrole");
                // Writes into the base Entity's RelatedEntities under the same schema name the
                // getter reads. A get that follows therefore returns this value converted back to
                // CustomerOpportunityRole.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.CustomerOpportunityRole>("userentityinstancedata_customeropportunityrole", null, value);
                // Raised only after the store, so a PropertyChanged handler that reads the
                // property sees the new value. Swapping the two notifications would give handlers
                // stale data.
                this.OnPropertyChanged("userentityinstancedata_customeropportunityrole");
            }
        }

        /// <summary>
        /// Links to a CustomerRelationship through the shared objectid column. It follows the same
        /// get, notify, store, notify pattern, with every string fixed to this schema name.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_customerrelationship")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.CustomerRelationship userentityinstancedata_customerrelationship
        {
            get
            {
                // The generic argument decides which early-bound type the stored entity is
                // converted to. It must stay CustomerRelationship to match the property type.
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.CustomerRelationship>("userentityinstancedata_customerrelationship", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_customerrelationship");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.CustomerRelationship>("userentityinstancedata_customerrelationship", null, value);
                this.OnPropertyChanged("userentityinstancedata_customerrelationship");
            }
        }

        /// <summary>
        /// Relationship to a Dependency record. Like its siblings, it holds at most one related
        /// entity, because the setter stores a single value, not a collection.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_dependency")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.Dependency userentityinstancedata_dependency
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Dependency>("userentityinstancedata_dependency", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_dependency");
                // The setter never checks or changes the objectid attribute itself. Only the
                // RelatedEntities entry for this schema name is replaced.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Dependency>("userentityinstancedata_dependency", null, value);
                this.OnPropertyChanged("userentityinstancedata_dependency");
            }
        }

        /// <summary>
        /// Navigation to a Discount record. The schema name literal appears in the attribute, the
        /// getter, and all three setter calls. Keep all five in step when renaming.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_discount")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.Discount userentityinstancedata_discount
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Discount>("userentityinstancedata_discount", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_discount");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Discount>("userentityinstancedata_discount", null, value);
                this.OnPropertyChanged("userentityinstancedata_discount");
            }
        }

        /// <summary>
        /// DiscountType relationship. This is a separate schema name from the Discount property
        /// above, so each keeps its own RelatedEntities entry even though both use objectid.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_discounttype")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.DiscountType userentityinstancedata_discounttype
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.DiscountType>("userentityinstancedata_discounttype", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_discounttype");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.DiscountType>("userentityinstancedata_discounttype", null, value);
                this.OnPropertyChanged("userentityinstancedata_discounttype");
            }
        }

        /// <summary>
        /// Navigation to a DisplayString record, read from and written to memory only, in the same
        /// way as the other relationships.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_displaystring")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.DisplayString userentityinstancedata_displaystring
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.DisplayString>("userentityinstancedata_displaystring", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_displaystring");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.DisplayString>("userentityinstancedata_displaystring", null, value);
                this.OnPropertyChanged("userentityinstancedata_displaystring");
            }
        }

        /// <summary>
        /// DuplicateRecord relationship. Assigning here affects only this schema name's entry and
        /// leaves the DuplicateRule and DuplicateRuleCondition entries below untouched.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_duplicaterecord")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.DuplicateRecord userentityinstancedata_duplicaterecord
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.DuplicateRecord>("userentityinstancedata_duplicaterecord", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_duplicaterecord");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.DuplicateRecord>("userentityinstancedata_duplicaterecord", null, value);
                this.OnPropertyChanged("userentityinstancedata_duplicaterecord");
            }
        }

        /// <summary>
        /// Navigation to a DuplicateRule. The getter passes a null role, as every property here
        /// does.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_duplicaterule")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.DuplicateRule userentityinstancedata_duplicaterule
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.DuplicateRule>("userentityinstancedata_duplicaterule", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_duplicaterule");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.DuplicateRule>("userentityinstancedata_duplicaterule", null, value);
                this.OnPropertyChanged("userentityinstancedata_duplicaterule");
            }
        }

        /// <summary>
        /// DuplicateRuleCondition relationship. The notification order around the store matches
        /// every other setter: changing, then store, then changed.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_duplicaterulecondition")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.DuplicateRuleCondition userentityinstancedata_duplicaterulecondition
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.DuplicateRuleCondition>("userentityinstancedata_duplicaterulecondition", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_duplicaterulecondition");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.DuplicateRuleCondition>("userentityinstancedata_duplicaterulecondition", null, value);
                this.OnPropertyChanged("userentityinstancedata_duplicaterulecondition");
            }
        }

        /// <summary>
        /// Navigation to an Email record. The value held is whatever the caller assigns. Nothing
        /// here loads or saves the email itself.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_email")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.Email userentityinstancedata_email
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Email>("userentityinstancedata_email", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_email");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Email>("userentityinstancedata_email", null, value);
                this.OnPropertyChanged("userentityinstancedata_email");
            }
        }

        /// <summary>
        /// EntityMap relationship. As with all these properties, the result depends on what was
        /// placed in RelatedEntities, not on the current objectid value.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_entitymap")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.EntityMap userentityinstancedata_entitymap
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.EntityMap>("userentityinstancedata_entitymap", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_entitymap");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.EntityMap>("userentityinstancedata_entitymap", null, value);
                this.OnPropertyChanged("userentityinstancedata_entitymap");
            }
        }

        /// <summary>
        /// Navigation to an Equipment record, converted to Equipment by the getter's generic
        /// argument.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_equipment")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.Equipment userentityinstancedata_equipment
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Equipment>("userentityinstancedata_equipment", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_equipment");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Equipment>("userentityinstancedata_equipment", null, value);
                this.OnPropertyChanged("userentityinstancedata_equipment");
            }
        }

        /// <summary>
        /// Fax relationship. It uses the same objectid column and the same pattern as the other
        /// activity-like targets such as Email.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_fax")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.Fax userentityinstancedata_fax
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Fax>("userentityinstancedata_fax", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_fax");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Fax>("userentityinstancedata_fax", null, value);
                this.OnPropertyChanged("userentityinstancedata_fax");
            }
        }

        /// <summary>
        /// Navigation to a FieldPermission record. The notification name passed in the setter
        /// equals the property name, which lets name-based bindings match it.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_fieldpermission")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.FieldPermission userentityinstancedata_fieldpermission
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.FieldPermission>("userentityinstancedata_fieldpermission", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_fieldpermission");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.FieldPermission>("userentityinstancedata_fieldpermission", null, value);
                this.OnPropertyChanged("userentityinstancedata_fieldpermission");
            }
        }

        /// <summary>
        /// FieldSecurityProfile relationship. This schema name is distinct from the FieldPermission
        /// property above, so the two are stored independently.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_fieldsecurityprofile")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.FieldSecurityProfile userentityinstancedata_fieldsecurityprofile
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.FieldSecurityProfile>("userentityinstancedata_fieldsecurityprofile", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_fieldsecurityprofile");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.FieldSecurityProfile>("userentityinstancedata_fieldsecurityprofile", null, value);
                this.OnPropertyChanged("userentityinstancedata_fieldsecurityprofile");
            }
        }

        /// <summary>
        /// Navigation to a Goal record, read and written through the base Entity helpers like the
        /// rest of the class.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_goal")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.Goal userentityinstancedata_goal
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Goal>("userentityinstancedata_goal", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_goal");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Goal>("userentityinstancedata_goal", null, value);
                this.OnPropertyChanged("userentityinstancedata_goal");
            }
        }

        /// <summary>
        /// GoalRollupQuery relationship. This is a separate entry from the Goal property, even
        /// though both schema names start with the same prefix.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_goalrollupquery")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.GoalRollupQuery userentityinstancedata_goalrollupquery
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.GoalRollupQuery>("userentityinstancedata_goalrollupquery", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_goalrollupquery");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.GoalRollupQuery>("userentityinstancedata_goalrollupquery", null, value);
                this.OnPropertyChanged("userentityinstancedata_goalrollupquery");
            }
        }

        /// <summary>
        /// Navigation to an Import record. The import-related properties that follow each keep
        /// their own schema name and RelatedEntities entry.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_import")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.Import userentityinstancedata_import
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Import>("userentityinstancedata_import", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_import");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Import>("userentityinstancedata_import", null, value);
                this.OnPropertyChanged("userentityinstancedata_import");
            }
        }

        /// <summary>
        /// ImportEntityMapping relationship. The getter converts to ImportEntityMapping, so the
        /// stored entity must be convertible to that type.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_importentitymapping")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.ImportEntityMapping userentityinstancedata_importentitymapping
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ImportEntityMapping>("userentityinstancedata_importentitymapping", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_importentitymapping");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ImportEntityMapping>("userentityinstancedata_importentitymapping", null, value);
                this.OnPropertyChanged("userentityinstancedata_importentitymapping");
            }
        }

        /// <summary>
        /// Navigation to an ImportFile record. Its setter fires the same three steps in the same
        /// order as every other setter.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_importfile")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.ImportFile userentityinstancedata_importfile
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ImportFile>("userentityinstancedata_importfile", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_importfile");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ImportFile>("userentityinstancedata_importfile", null, value);
                this.OnPropertyChanged("userentityinstancedata_importfile");
            }
        }

        /// <summary>
        /// ImportJob relationship, stored under its own schema name and separate from the Import
        /// and ImportFile entries.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_importjob")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.ImportJob userentityinstancedata_importjob
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ImportJob>("userentityinstancedata_importjob", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_importjob");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ImportJob>("userentityinstancedata_importjob", null, value);
                this.OnPropertyChanged("userentityinstancedata_importjob");
            }
        }

        /// <summary>
        /// Navigation to an ImportLog record. Reading it only returns data that a query or an
        /// earlier assignment put in memory.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_importlog")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.ImportLog userentityinstancedata_importlog
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ImportLog>("userentityinstancedata_importlog", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_importlog");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ImportLog>("userentityinstancedata_importlog", null, value);
                this.OnPropertyChanged("userentityinstancedata_importlog");
            }
        }

        /// <summary>
        /// ImportMap relationship. As with the other import properties, the objectid column is
        /// shared and the schema name identifies the target.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_importmap")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.ImportMap userentityinstancedata_importmap
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ImportMap>("userentityinstancedata_importmap", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_importmap");
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ImportMap>("userentityinstancedata_importmap", null, value);
                this.OnPropertyChanged("userentityinstancedata_importmap");
            }
        }

        /// <summary>
        /// Navigation to an Incident record, the last relationship in this part of the class. It
        /// follows the same get, notify, store, notify pattern as all the others.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_incident")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
        public CrmDataProvider.CRMWebService.Incident userentityinstancedata_incident
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Incident>("userentityinstancedata_incident", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_incident");
                // The store happens between the two notifications here as well, so Incident
                // listeners see the old value on changing and the new one on changed.
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Incident>("userentityinstancedata_incident", null, value);
                this.OnPropertyChanged("userentityinstancedata_incident");
            }
        }
    }
}
