/*
 * Exposes, on the early-bound Organization entity, one typed navigation property for each
 * one-to-many relationship in which an organization is the parent, such as its business units,
 * calendars, async operations and import jobs. Each property is a thin wrapper over the Entity
 * base class's related-entity store. The getter reads the records kept under a relationship schema
 * name, and the setter replaces them. Setters call OnPropertyChanging before the write and
 * OnPropertyChanged after it, passing the property's own name. The same schema-name string appears
 * three times per property, in the attribute, the getter and the setter, and all three must stay
 * identical.
 */
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;

namespace CrmDataProvider.CRMWebService {
	public partial class Organization : Entity, INotifyPropertyChanging, INotifyPropertyChanged {

		/// <summary>
		/// 1:N, 'entitlementtemplate_organization'
		/// </summary>
		[RelationshipSchemaName("entitlementtemplate_organization")]
		public IEnumerable<CrmDataProvider.CRMWebService.EntitlementTemplate> entitlementtemplate_organization {
			// The getter issues no query. It only reads what is already held in the entity's
			// RelatedEntities collection, so the result reflects whatever an earlier load or
			// retrieve put there.
			get {
				// The null role builds the relationship key without a primary entity role. A role
				// is only needed when both ends of a relationship are the same entity type, which
				// is not the case here because EntitlementTemplate differs from Organization.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.EntitlementTemplate>("entitlementtemplate_organization", null);
			}
			set {
				// The setter does no equality check, so assigning the same sequence again still
				// produces both the before and after calls.
				this.OnPropertyChanging("entitlementtemplate_organization");
				// The whole related set stored under this key is replaced by value rather than
				// merged. A caller adding one template must pass the existing records plus the new
				// one.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.EntitlementTemplate>("entitlementtemplate_organization", null, value);
				this.OnPropertyChanged("entitlementtemplate_organization");
			}
		}
		
		/// <summary>
		/// 1:N, 'entitlementtemplatechannel_organization'
		/// </summary>
		[RelationshipSchemaName("entitlementtemplatechannel_organization")]
		public IEnumerable<CrmDataProvider.CRMWebService.EntitlementTemplateChannel> entitlementtemplatechannel_organization {
			get {
				// The generic argument fixes the early-bound type the stored records come back as.
				// It has to match the entity on the many side of the named relationship, here
				// EntitlementTemplateChannel.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.EntitlementTemplateChannel>("entitlementtemplatechannel_organization", null);
			}
			set {
				this.OnPropertyChanging("entitlementtemplatechannel_organization");
				// Only the schema-name string identifies the slot. A typo here would write under a
				// different key than the getter reads, and the property would no longer return
				// what was set.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.EntitlementTemplateChannel>("entitlementtemplatechannel_organization", null, value);
				this.OnPropertyChanged("entitlementtemplatechannel_organization");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_fieldsecurityprofile_organizationid'
		/// </summary>
		[RelationshipSchemaName("lk_fieldsecurityprofile_organizationid")]
		public IEnumerable<CrmDataProvider.CRMWebService.FieldSecurityProfile> lk_fieldsecurityprofile_organizationid {
			get {
				// The property name mirrors the string, but only the string is passed to the SDK.
				// Renaming the property leaves the stored key untouched.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.FieldSecurityProfile>("lk_fieldsecurityprofile_organizationid", null);
			}
			set {
				this.OnPropertyChanging("lk_fieldsecurityprofile_organizationid");
				// Any sequence of FieldSecurityProfile records is accepted and handed on as given.
				// The name passed to the two notification calls is the property name, not the type
				// name.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.FieldSecurityProfile>("lk_fieldsecurityprofile_organizationid", null, value);
				this.OnPropertyChanged("lk_fieldsecurityprofile_organizationid");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_meapmonitored_organizationid'
		/// </summary>
		[RelationshipSchemaName("lk_meapmonitored_organizationid")]
		public IEnumerable<CrmDataProvider.CRMWebService.MEAPMonitored> lk_meapmonitored_organizationid {
			get {
				// Reads MEAPMonitored records under the lk_meapmonitored_organizationid key with
				// no role. An unloaded relationship yields whatever the base class returns for a
				// missing key, not a fetched list.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.MEAPMonitored>("lk_meapmonitored_organizationid", null);
			}
			set {
				this.OnPropertyChanging("lk_meapmonitored_organizationid");
				// The notification order matters: the changing call runs while the old set is
				// still stored, and the changed call runs once the new set is in place.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.MEAPMonitored>("lk_meapmonitored_organizationid", null, value);
				this.OnPropertyChanged("lk_meapmonitored_organizationid");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_meaporganization_organizationid'
		/// </summary>
		[RelationshipSchemaName("lk_meaporganization_organizationid")]
		public IEnumerable<CrmDataProvider.CRMWebService.MEAPOrganization> lk_meaporganization_organizationid {
			get {
				// Getter and setter share the key lk_meaporganization_organizationid. A value
				// assigned here is what a later read of this property returns, typed as
				// MEAPOrganization.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.MEAPOrganization>("lk_meaporganization_organizationid", null);
			}
			set {
				this.OnPropertyChanging("lk_meaporganization_organizationid");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.MEAPOrganization>("lk_meaporganization_organizationid", null, value);
				this.OnPropertyChanged("lk_meaporganization_organizationid");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_organizationui_organizationid'
		/// </summary>
		[RelationshipSchemaName("lk_organizationui_organizationid")]
		public IEnumerable<CrmDataProvider.CRMWebService.OrganizationUI> lk_organizationui_organizationid {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.OrganizationUI>("lk_organizationui_organizationid", null);
			}
			set {
				this.OnPropertyChanging("lk_organizationui_organizationid");
				// The OrganizationUI records replace any previously stored set for this
				// relationship. Records held under other relationship keys on the same entity are
				// not affected.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.OrganizationUI>("lk_organizationui_organizationid", null, value);
				this.OnPropertyChanged("lk_organizationui_organizationid");
			}
		}
		
		/// <summary>
		/// 1:N, 'lk_principalobjectattributeaccess_organizationid'
		/// </summary>
		[RelationshipSchemaName("lk_principalobjectattributeaccess_organizationid")]
		public IEnumerable<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess> lk_principalobjectattributeaccess_organizationid {
			get {
				// The RelationshipSchemaName attribute above carries the same string. It lets the
				// SDK's LINQ and context support map this property to the relationship, so it must
				// match the literal used here.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess>("lk_principalobjectattributeaccess_organizationid", null);
			}
			set {
				this.OnPropertyChanging("lk_principalobjectattributeaccess_organizationid");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess>("lk_principalobjectattributeaccess_organizationid", null, value);
				this.OnPropertyChanged("lk_principalobjectattributeaccess_organizationid");
			}
		}
		
		/// <summary>
		/// 1:N, 'Organization_AsyncOperations'
		/// </summary>
		[RelationshipSchemaName("Organization_AsyncOperations")]
		public IEnumerable<CrmDataProvider.CRMWebService.AsyncOperation> Organization_AsyncOperations {
			get {
				// This schema name keeps its capitalised form, and the property name copies it
				// exactly. Both the attribute and the two calls must use that same spelling.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>("Organization_AsyncOperations", null);
			}
			set {
				this.OnPropertyChanging("Organization_AsyncOperations");
				// AsyncOperation records set here only change the in-memory relationship entry.
				// Nothing is sent to the server until the entity is passed to a service call.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>("Organization_AsyncOperations", null, value);
				this.OnPropertyChanged("Organization_AsyncOperations");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_attributemap'
		/// </summary>
		[RelationshipSchemaName("organization_attributemap")]
		public IEnumerable<CrmDataProvider.CRMWebService.AttributeMap> organization_attributemap {
			get {
				// Returns AttributeMap records stored under organization_attributemap. The typed
				// sequence comes from the base class, which converts the stored generic entities
				// to the requested early-bound type.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.AttributeMap>("organization_attributemap", null);
			}
			set {
				this.OnPropertyChanging("organization_attributemap");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.AttributeMap>("organization_attributemap", null, value);
				this.OnPropertyChanged("organization_attributemap");
			}
		}
		
		/// <summary>
		/// 1:N, 'Organization_BulkDeleteFailures'
		/// </summary>
		[RelationshipSchemaName("Organization_BulkDeleteFailures")]
		public IEnumerable<CrmDataProvider.CRMWebService.BulkDeleteFailure> Organization_BulkDeleteFailures {
			get {
				// Same read path, typed as BulkDeleteFailure. An empty stored collection gives an
				// empty sequence, not a missing one.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>("Organization_BulkDeleteFailures", null);
			}
			set {
				this.OnPropertyChanging("Organization_BulkDeleteFailures");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>("Organization_BulkDeleteFailures", null, value);
				this.OnPropertyChanged("Organization_BulkDeleteFailures");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_business_unit_news_articles'
		/// </summary>
		[RelationshipSchemaName("organization_business_unit_news_articles")]
		public IEnumerable<CrmDataProvider.CRMWebService.BusinessUnitNewsArticle> organization_business_unit_news_articles {
			get {
				// BusinessUnitNewsArticle records are read from the
				// organization_business_unit_news_articles key. That key is the only link between
				// this property and the data.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.BusinessUnitNewsArticle>("organization_business_unit_news_articles", null);
			}
			set {
				this.OnPropertyChanging("organization_business_unit_news_articles");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.BusinessUnitNewsArticle>("organization_business_unit_news_articles", null, value);
				this.OnPropertyChanged("organization_business_unit_news_articles");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_business_units'
		/// </summary>
		[RelationshipSchemaName("organization_business_units")]
		public IEnumerable<CrmDataProvider.CRMWebService.BusinessUnit> organization_business_units {
			get {
				// Returns BusinessUnit records for organization_business_units. Because the role
				// is null, the key would be ambiguous only if both ends were Organization.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.BusinessUnit>("organization_business_units", null);
			}
			set {
				this.OnPropertyChanging("organization_business_units");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.BusinessUnit>("organization_business_units", null, value);
				this.OnPropertyChanged("organization_business_units");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_calendars'
		/// </summary>
		[RelationshipSchemaName("organization_calendars")]
		public IEnumerable<CrmDataProvider.CRMWebService.Calendar> organization_calendars {
			get {
				// Calendar records come back from the local related-entity store only. Reading
				// this property twice without a reload returns the same stored set.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Calendar>("organization_calendars", null);
			}
			set {
				this.OnPropertyChanging("organization_calendars");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Calendar>("organization_calendars", null, value);
				this.OnPropertyChanged("organization_calendars");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_competitors'
		/// </summary>
		[RelationshipSchemaName("organization_competitors")]
		public IEnumerable<CrmDataProvider.CRMWebService.Competitor> organization_competitors {
			get {
				// Competitor records for organization_competitors. The getter has no side effects
				// and raises no notifications.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Competitor>("organization_competitors", null);
			}
			set {
				this.OnPropertyChanging("organization_competitors");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Competitor>("organization_competitors", null, value);
				this.OnPropertyChanged("organization_competitors");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_connection_roles'
		/// </summary>
		[RelationshipSchemaName("organization_connection_roles")]
		public IEnumerable<CrmDataProvider.CRMWebService.ConnectionRole> organization_connection_roles {
			get {
				// Typed as ConnectionRole. The generic argument and the schema name must describe
				// the same relationship, or the records are returned as the wrong early-bound
				// type.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ConnectionRole>("organization_connection_roles", null);
			}
			set {
				this.OnPropertyChanging("organization_connection_roles");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ConnectionRole>("organization_connection_roles", null, value);
				this.OnPropertyChanged("organization_connection_roles");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_constraint_based_groups'
		/// </summary>
		[RelationshipSchemaName("organization_constraint_based_groups")]
		public IEnumerable<CrmDataProvider.CRMWebService.ConstraintBasedGroup> organization_constraint_based_groups {
			get {
				// Reads ConstraintBasedGroup records under organization_constraint_based_groups
				// with no role, following the same pattern as the properties above.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ConstraintBasedGroup>("organization_constraint_based_groups", null);
			}
			set {
				this.OnPropertyChanging("organization_constraint_based_groups");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ConstraintBasedGroup>("organization_constraint_based_groups", null, value);
				this.OnPropertyChanged("organization_constraint_based_groups");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_contract_templates'
		/// </summary>
		[RelationshipSchemaName("organization_contract_templates")]
		public IEnumerable<CrmDataProvider.CRMWebService.ContractTemplate> organization_contract_templates {
			get {
				// ContractTemplate records for organization_contract_templates. A value set
				// through this property's setter is what this read returns.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ContractTemplate>("organization_contract_templates", null);
			}
			set {
				this.OnPropertyChanging("organization_contract_templates");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ContractTemplate>("organization_contract_templates", null, value);
				this.OnPropertyChanged("organization_contract_templates");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_custom_displaystrings'
		/// </summary>
		[RelationshipSchemaName("organization_custom_displaystrings")]
		public IEnumerable<CrmDataProvider.CRMWebService.DisplayString> organization_custom_displaystrings {
			get {
				// DisplayString records stored under organization_custom_displaystrings. The
				// literal includes the word custom even though the generic type does not.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DisplayString>("organization_custom_displaystrings", null);
			}
			set {
				this.OnPropertyChanging("organization_custom_displaystrings");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DisplayString>("organization_custom_displaystrings", null, value);
				this.OnPropertyChanged("organization_custom_displaystrings");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_discount_types'
		/// </summary>
		[RelationshipSchemaName("organization_discount_types")]
		public IEnumerable<CrmDataProvider.CRMWebService.DiscountType> organization_discount_types {
			get {
				// DiscountType records for organization_discount_types, read without contacting
				// the server.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DiscountType>("organization_discount_types", null);
			}
			set {
				this.OnPropertyChanging("organization_discount_types");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DiscountType>("organization_discount_types", null, value);
				this.OnPropertyChanged("organization_discount_types");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_emailserverprofile'
		/// </summary>
		[RelationshipSchemaName("organization_emailserverprofile")]
		public IEnumerable<CrmDataProvider.CRMWebService.EmailServerProfile> organization_emailserverprofile {
			get {
				// EmailServerProfile records for organization_emailserverprofile. The schema name
				// is singular while the property still returns a sequence, because the
				// relationship is one-to-many.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.EmailServerProfile>("organization_emailserverprofile", null);
			}
			set {
				this.OnPropertyChanging("organization_emailserverprofile");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.EmailServerProfile>("organization_emailserverprofile", null, value);
				this.OnPropertyChanged("organization_emailserverprofile");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_entitymap'
		/// </summary>
		[RelationshipSchemaName("organization_entitymap")]
		public IEnumerable<CrmDataProvider.CRMWebService.EntityMap> organization_entitymap {
			get {
				// EntityMap records read from organization_entitymap. The setter below replaces
				// that whole entry in the same way as the other setters.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.EntityMap>("organization_entitymap", null);
			}
			set {
				this.OnPropertyChanging("organization_entitymap");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.EntityMap>("organization_entitymap", null, value);
				this.OnPropertyChanged("organization_entitymap");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_equipment'
		/// </summary>
		[RelationshipSchemaName("organization_equipment")]
		public IEnumerable<CrmDataProvider.CRMWebService.Equipment> organization_equipment {
			get {
				// Equipment records for organization_equipment, taken from the local
				// related-entity store.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Equipment>("organization_equipment", null);
			}
			set {
				this.OnPropertyChanging("organization_equipment");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Equipment>("organization_equipment", null, value);
				this.OnPropertyChanged("organization_equipment");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_hierarchyrules'
		/// </summary>
		[RelationshipSchemaName("organization_hierarchyrules")]
		public IEnumerable<CrmDataProvider.CRMWebService.HierarchyRule> organization_hierarchyrules {
			get {
				// HierarchyRule records stored under organization_hierarchyrules, with no entity
				// role.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.HierarchyRule>("organization_hierarchyrules", null);
			}
			set {
				this.OnPropertyChanging("organization_hierarchyrules");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.HierarchyRule>("organization_hierarchyrules", null, value);
				this.OnPropertyChanged("organization_hierarchyrules");
			}
		}
		
		/// <summary>
		/// 1:N, 'organization_importjob'
		/// </summary>
		[RelationshipSchemaName("organization_importjob")]
		public IEnumerable<CrmDataProvider.CRMWebService.ImportJob> organization_importjob {
			get {
				// ImportJob records for organization_importjob. Like every getter here, it returns
				// only what has been stored locally.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ImportJob>("organization_importjob", null);
			}
			set {
				this.OnPropertyChanging("organization_importjob");
				// The replacement sits between the two notification calls, so the changing call
				// sees the old import jobs and the changed call follows the new set being stored.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ImportJob>("organization_importjob", null, value);
				this.OnPropertyChanged("organization_importjob");
			}
		}
	}
}
