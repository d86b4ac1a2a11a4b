/*
 * Exposes, on the SystemUser entity, collections of records in other entity types that are linked
 * to a user through named one-to-many relationships, such as the ones filling creator and modifier
 * fields. Each property maps to one relationship schema name and reads or replaces the records
 * stored under that name in the RelatedEntities collection inherited from
 * Microsoft.Xrm.Sdk.Entity, so nothing here queries the server itself. A setter raises the
 * changing hook, stores the new set, then raises the changed hook, always in that order and with
 * the property's own name. The getter and setter of a property share one schema string.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
namespace CrmDataProvider.CRMWebService
{
	/// <summary>
	/// 'SystemUser'.
	/// </summary>
	public partial class SystemUser : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
        
       

        /// <summary>
        /// 1:N, 'lk_DisplayStringbase_createdonbehalfby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_DisplayStringbase_createdonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DisplayString> lk_DisplayStringbase_createdonbehalfby
		{
			// Reads only what is already held in memory: related records appear here only if
			// something has put them into RelatedEntities under this relationship, for example an
			// earlier set or a load step done elsewhere.
			get
			{
				// The schema string must match the RelationshipSchemaName attribute and the
				// setter's string character for character, since it forms the lookup key; the null
				// role means the relationship is looked up without a primary entity role, which
				// suits links from a user to a different entity type. If nothing is stored under
				// the key, the SDK returns null rather than an empty sequence, so callers must
				// check before enumerating.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DisplayString>("lk_DisplayStringbase_createdonbehalfby", null);
			}
			// Replaces the whole set for this relationship instead of adding to it; assigning null
			// removes the relationship entry, so the getter then yields null again.
			set
			{
				// Fired before the store so that listeners watching through the change interfaces
				// this class declares can still see the old collection under this property name.
				this.OnPropertyChanging("lk_DisplayStringbase_createdonbehalfby");
				// Uses the same key and null role as the getter, so the value written here is
				// exactly what the next read returns; changing either string alone would make the
				// getter and setter work on different entries.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DisplayString>("lk_DisplayStringbase_createdonbehalfby", null, value);
				// Fired only after the store completes, so listeners reading the property at this
				// point already get the new set.
				this.OnPropertyChanged("lk_DisplayStringbase_createdonbehalfby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_DisplayStringbase_modifiedby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_DisplayStringbase_modifiedby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DisplayString> lk_DisplayStringbase_modifiedby
		{
			// Same relationship pattern as the created-on-behalf-by property above, but keyed by
			// the modified-by schema name; both hand back DisplayString records, and the key alone
			// decides which set is returned.
			get
			{
				// Records stored under the created-on-behalf-by key are not visible here, even
				// though the element type is the same.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DisplayString>("lk_DisplayStringbase_modifiedby", null);
			}
			set
			{
				// The name passed to the hooks is the property name, which here equals the schema
				// name; keep both in step if either is renamed.
				this.OnPropertyChanging("lk_DisplayStringbase_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DisplayString>("lk_DisplayStringbase_modifiedby", null, value);
				this.OnPropertyChanged("lk_DisplayStringbase_modifiedby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_DisplayStringbase_modifiedonbehalfby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_DisplayStringbase_modifiedonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DisplayString> lk_DisplayStringbase_modifiedonbehalfby
		{
			get
			{
				// Third DisplayString relationship; each key keeps its own independent entry in
				// RelatedEntities.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DisplayString>("lk_DisplayStringbase_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_DisplayStringbase_modifiedonbehalfby");
				// Assigning an empty sequence stores an empty collection under the key, which
				// differs from assigning null: the getter then returns an empty sequence instead
				// of null.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DisplayString>("lk_DisplayStringbase_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_DisplayStringbase_modifiedonbehalfby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_duplicaterule_createdonbehalfby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_duplicaterule_createdonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRule> lk_duplicaterule_createdonbehalfby
		{
			// DuplicateRule is the target of four relationships here, two with a base infix in the
			// schema name and two without; the exact string is what selects the entry.
			get
			{
				// Returns the DuplicateRule records held under the created-on-behalf-by key.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRule>("lk_duplicaterule_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_duplicaterule_createdonbehalfby");
				// Writes under the same key the getter reads; the other three DuplicateRule keys
				// are left untouched.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRule>("lk_duplicaterule_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_duplicaterule_createdonbehalfby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_duplicaterule_modifiedonbehalfby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_duplicaterule_modifiedonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRule> lk_duplicaterule_modifiedonbehalfby
		{
			get
			{
				// Reads the modified-on-behalf-by set; an empty result and a null result mean
				// different things, as with every getter here.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRule>("lk_duplicaterule_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_duplicaterule_modifiedonbehalfby");
				// Replaces only this relationship's set; the changing and changed calls around it
				// keep the notification order used in every setter.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRule>("lk_duplicaterule_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_duplicaterule_modifiedonbehalfby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_duplicaterulebase_createdby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_duplicaterulebase_createdby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRule> lk_duplicaterulebase_createdby
		{
			get
			{
				// The schema name contains the base infix; the string must be written out exactly
				// like this, since a key without it would be a different relationship.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRule>("lk_duplicaterulebase_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_duplicaterulebase_createdby");
				// Stores under the same infixed key the getter reads.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRule>("lk_duplicaterulebase_createdby", null, value);
				this.OnPropertyChanged("lk_duplicaterulebase_createdby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_duplicaterulebase_modifiedby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_duplicaterulebase_modifiedby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRule> lk_duplicaterulebase_modifiedby
		{
			get
			{
				// Fourth DuplicateRule relationship, again keyed with the base infix.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRule>("lk_duplicaterulebase_modifiedby", null);
			}
			set
			{
				// Notifications carry the infixed name so that listeners can tell this property
				// from the other DuplicateRule collections.
				this.OnPropertyChanging("lk_duplicaterulebase_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRule>("lk_duplicaterulebase_modifiedby", null, value);
				this.OnPropertyChanged("lk_duplicaterulebase_modifiedby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_duplicaterulecondition_createdonbehalfby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_duplicaterulecondition_createdonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRuleCondition> lk_duplicaterulecondition_createdonbehalfby
		{
			get
			{
				// DuplicateRuleCondition follows the same four-way split as DuplicateRule: two
				// on-behalf-by keys and two infixed created-by and modified-by keys.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRuleCondition>("lk_duplicaterulecondition_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_duplicaterulecondition_createdonbehalfby");
				// Writes the condition records under the created-on-behalf-by key only.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRuleCondition>("lk_duplicaterulecondition_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_duplicaterulecondition_createdonbehalfby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_duplicaterulecondition_modifiedonbehalfby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_duplicaterulecondition_modifiedonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRuleCondition> lk_duplicaterulecondition_modifiedonbehalfby
		{
			get
			{
				// Returns the condition records held under the modified-on-behalf-by key.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRuleCondition>("lk_duplicaterulecondition_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_duplicaterulecondition_modifiedonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRuleCondition>("lk_duplicaterulecondition_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_duplicaterulecondition_modifiedonbehalfby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_duplicateruleconditionbase_createdby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_duplicateruleconditionbase_createdby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRuleCondition> lk_duplicateruleconditionbase_createdby
		{
			get
			{
				// Reads the infixed created-by set of condition records.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRuleCondition>("lk_duplicateruleconditionbase_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_duplicateruleconditionbase_createdby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRuleCondition>("lk_duplicateruleconditionbase_createdby", null, value);
				this.OnPropertyChanged("lk_duplicateruleconditionbase_createdby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_duplicateruleconditionbase_modifiedby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_duplicateruleconditionbase_modifiedby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRuleCondition> lk_duplicateruleconditionbase_modifiedby
		{
			get
			{
				// Reads the infixed modified-by set of condition records.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRuleCondition>("lk_duplicateruleconditionbase_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_duplicateruleconditionbase_modifiedby");
				// As in every setter, the store sits between the two notifications, so any new
				// setter added to this class should keep the same three steps.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRuleCondition>("lk_duplicateruleconditionbase_modifiedby", null, value);
				this.OnPropertyChanged("lk_duplicateruleconditionbase_modifiedby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_DynamicProperty_createdby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_DynamicProperty_createdby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DynamicProperty> lk_DynamicProperty_createdby
		{
			get
			{
				// DynamicProperty is keyed four ways as well; here the schema names carry mixed
				// case, which must be kept exactly.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DynamicProperty>("lk_DynamicProperty_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_DynamicProperty_createdby");
				// Writes the DynamicProperty records stored under the created-by key.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DynamicProperty>("lk_DynamicProperty_createdby", null, value);
				this.OnPropertyChanged("lk_DynamicProperty_createdby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_DynamicProperty_createdonbehalfby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_DynamicProperty_createdonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DynamicProperty> lk_DynamicProperty_createdonbehalfby
		{
			get
			{
				// Reads the created-on-behalf-by set of DynamicProperty records.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DynamicProperty>("lk_DynamicProperty_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_DynamicProperty_createdonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DynamicProperty>("lk_DynamicProperty_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_DynamicProperty_createdonbehalfby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_DynamicProperty_modifiedby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_DynamicProperty_modifiedby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DynamicProperty> lk_DynamicProperty_modifiedby
		{
			get
			{
				// Reads the modified-by set of DynamicProperty records.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DynamicProperty>("lk_DynamicProperty_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_DynamicProperty_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DynamicProperty>("lk_DynamicProperty_modifiedby", null, value);
				this.OnPropertyChanged("lk_DynamicProperty_modifiedby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_DynamicProperty_modifiedonbehalfby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_DynamicProperty_modifiedonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DynamicProperty> lk_DynamicProperty_modifiedonbehalfby
		{
			get
			{
				// Reads the modified-on-behalf-by set of DynamicProperty records.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DynamicProperty>("lk_DynamicProperty_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_DynamicProperty_modifiedonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DynamicProperty>("lk_DynamicProperty_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_DynamicProperty_modifiedonbehalfby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_DynamicPropertyAssociationattribute_createdby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_DynamicPropertyAssociationattribute_createdby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DynamicPropertyAssociation> lk_DynamicPropertyAssociationattribute_createdby
		{
			get
			{
				// DynamicPropertyAssociation keys mix lower- and upper-case parts; the string in
				// code, not the wording in the summary above, is the key that counts.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyAssociation>("lk_DynamicPropertyAssociationattribute_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_DynamicPropertyAssociationattribute_createdby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyAssociation>("lk_DynamicPropertyAssociationattribute_createdby", null, value);
				this.OnPropertyChanged("lk_DynamicPropertyAssociationattribute_createdby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_dynamicpropertyassociationattribute_createdonbehalfby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_DynamicPropertyAssociationattribute_CreatedOnBehalfBy")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DynamicPropertyAssociation> lk_DynamicPropertyAssociationattribute_CreatedOnBehalfBy
		{
			get
			{
				// The key used is the mixed-case CreatedOnBehalfBy form, matching the attribute
				// and the property name.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyAssociation>("lk_DynamicPropertyAssociationattribute_CreatedOnBehalfBy", null);
			}
			set
			{
				this.OnPropertyChanging("lk_DynamicPropertyAssociationattribute_CreatedOnBehalfBy");
				// Stores under the same mixed-case key, so reads and writes stay paired.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyAssociation>("lk_DynamicPropertyAssociationattribute_CreatedOnBehalfBy", null, value);
				this.OnPropertyChanged("lk_DynamicPropertyAssociationattribute_CreatedOnBehalfBy");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_DynamicPropertyAssociationattribute_modifiedby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_DynamicPropertyAssociationattribute_ModifiedBy")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DynamicPropertyAssociation> lk_DynamicPropertyAssociationattribute_ModifiedBy
		{
			get
			{
				// Reads under the ModifiedBy key written with capitals, as in the attribute above.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyAssociation>("lk_DynamicPropertyAssociationattribute_ModifiedBy", null);
			}
			set
			{
				this.OnPropertyChanging("lk_DynamicPropertyAssociationattribute_ModifiedBy");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyAssociation>("lk_DynamicPropertyAssociationattribute_ModifiedBy", null, value);
				this.OnPropertyChanged("lk_DynamicPropertyAssociationattribute_ModifiedBy");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_dynamicpropertyassociationattribute_modifiedonbehalfby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_DynamicPropertyAssociationattribute_ModifiedOnBehalfBy")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DynamicPropertyAssociation> lk_DynamicPropertyAssociationattribute_ModifiedOnBehalfBy
		{
			get
			{
				// Reads under the ModifiedOnBehalfBy key with capitals; the same text appears in
				// the hooks below.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyAssociation>("lk_DynamicPropertyAssociationattribute_ModifiedOnBehalfBy", null);
			}
			set
			{
				// The property name passed here equals the mixed-case schema string, so binding by
				// name must use this exact spelling.
				this.OnPropertyChanging("lk_DynamicPropertyAssociationattribute_ModifiedOnBehalfBy");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyAssociation>("lk_DynamicPropertyAssociationattribute_ModifiedOnBehalfBy", null, value);
				this.OnPropertyChanged("lk_DynamicPropertyAssociationattribute_ModifiedOnBehalfBy");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_Dynamicpropertyinsatanceattribute_createdonbehalfby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_Dynamicpropertyinsatanceattribute_createdonbehalfby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DynamicPropertyInstance> lk_Dynamicpropertyinsatanceattribute_createdonbehalfby
		{
			get
			{
				// DynamicPropertyInstance keys use the spelling shown in the string; it must be
				// reproduced as written for the lookup to match.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyInstance>("lk_Dynamicpropertyinsatanceattribute_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_Dynamicpropertyinsatanceattribute_createdonbehalfby");
				// Writes the instance records under the created-on-behalf-by key with that same
				// spelling.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyInstance>("lk_Dynamicpropertyinsatanceattribute_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_Dynamicpropertyinsatanceattribute_createdonbehalfby");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_Dynamicpropertyinsatanceattribute_ModifiedBy'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_Dynamicpropertyinsatanceattribute_ModifiedBy")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DynamicPropertyInstance> lk_Dynamicpropertyinsatanceattribute_ModifiedBy
		{
			get
			{
				// Reads the instance records held under the ModifiedBy key.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyInstance>("lk_Dynamicpropertyinsatanceattribute_ModifiedBy", null);
			}
			set
			{
				this.OnPropertyChanging("lk_Dynamicpropertyinsatanceattribute_ModifiedBy");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyInstance>("lk_Dynamicpropertyinsatanceattribute_ModifiedBy", null, value);
				this.OnPropertyChanged("lk_Dynamicpropertyinsatanceattribute_ModifiedBy");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_Dynamicpropertyinsatanceattribute_ModifiedOnBehalfBy'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_Dynamicpropertyinsatanceattribute_ModifiedOnBehalfBy")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DynamicPropertyInstance> lk_Dynamicpropertyinsatanceattribute_ModifiedOnBehalfBy
		{
			get
			{
				// Reads the instance records held under the ModifiedOnBehalfBy key.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyInstance>("lk_Dynamicpropertyinsatanceattribute_ModifiedOnBehalfBy", null);
			}
			set
			{
				this.OnPropertyChanging("lk_Dynamicpropertyinsatanceattribute_ModifiedOnBehalfBy");
				// Replaces the whole stored set; to append, read the current sequence, combine it
				// with the new records, and assign the result.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyInstance>("lk_Dynamicpropertyinsatanceattribute_ModifiedOnBehalfBy", null, value);
				this.OnPropertyChanged("lk_Dynamicpropertyinsatanceattribute_ModifiedOnBehalfBy");
			}
		}
        
       

        /// <summary>
        /// 1:N, 'lk_DynamicPropertyOptionSetItem_createdby'
        /// </summary>
        [RelationshipSchemaNameAttribute("lk_DynamicPropertyOptionSetItem_createdby")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DynamicPropertyOptionSetItem> lk_DynamicPropertyOptionSetItem_createdby
		{
			get
			{
				// Only relationship here that targets DynamicPropertyOptionSetItem; it returns the
				// records held under the created-by key.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyOptionSetItem>("lk_DynamicPropertyOptionSetItem_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_DynamicPropertyOptionSetItem_createdby");
				// Stores the option set items under the same key the getter reads.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DynamicPropertyOptionSetItem>("lk_DynamicPropertyOptionSetItem_createdby", null, value);
				// Closes the notification pair for the last property, in the same order as every
				// setter in the class.
				this.OnPropertyChanged("lk_DynamicPropertyOptionSetItem_createdby");
			}
		}
	}
}
