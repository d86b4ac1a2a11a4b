/*
 * Exposes the records that point back at a user through 1:N relationships, such as equipment,
 * faxes and goals, as typed collections on the SystemUser entity. Each property reads and writes
 * the Entity base class's related-entity store, keyed by the relationship schema name and with a
 * null role. Setters place the write between the class's changing and changed notifications, so
 * the INotifyPropertyChanging and INotifyPropertyChanged contracts the class declares bracket
 * every replacement. Besides that base collection, no state is kept, and no call order is
 * required.
 */
namespace CrmDataProvider.CRMWebService
{
	/// <summary>
	/// Person with access to the Microsoft Dynamics 365 application and who owns objects in the Microsoft Dynamics 365 database.
	/// </summary>
	public partial class SystemUser : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// 1:N, lk_entitlementtemplatechannel_createdonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_entitlementtemplatechannel_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.EntitlementTemplateChannel> lk_entitlementtemplatechannel_createdonbehalfby
		{
			// The getter only reads what the entity already holds in its related-entity collection
			// under this relationship name. It issues no query of its own, so records show up only
			// if they were loaded together with the user.
			get
			{
				// The null role leaves the relationship's primary entity role unset. That is
				// enough here because the two ends are different entity types; a self-referencing
				// relationship would need a role to tell its two directions apart.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.EntitlementTemplateChannel>("lk_entitlementtemplatechannel_createdonbehalfby", null);
			}
			set
			{
				// The same literal is used in the attribute, the getter, both notifications and
				// SetRelatedEntities. Renaming the relationship means changing all five together,
				// or reads, writes and notifications would use different keys.
				this.OnPropertyChanging("lk_entitlementtemplatechannel_createdonbehalfby");
				// SetRelatedEntities stores the given sequence under this key in place of whatever
				// was there. Assigning a list of two channels leaves exactly those two held for
				// this relationship on the in-memory entity, and nothing goes to the server until
				// the entity is submitted.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.EntitlementTemplateChannel>("lk_entitlementtemplatechannel_createdonbehalfby", null, value);
				// This call comes after the write, so anything it sets off runs against the new
				// collection rather than the old one.
				this.OnPropertyChanged("lk_entitlementtemplatechannel_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_entitlementtemplatechannel_modifiedby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_entitlementtemplatechannel_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.EntitlementTemplateChannel> lk_entitlementtemplatechannel_modifiedby
		{
			get
			{
				// The generic argument sets the element type the stored records are returned as,
				// so it must name the entity on the many side of the relationship, here
				// EntitlementTemplateChannel.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.EntitlementTemplateChannel>("lk_entitlementtemplatechannel_modifiedby", null);
			}
			set
			{
				// The changing notification precedes the write, so a listener still sees the old
				// collection if it reads the property at that point.
				this.OnPropertyChanging("lk_entitlementtemplatechannel_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.EntitlementTemplateChannel>("lk_entitlementtemplatechannel_modifiedby", null, value);
				this.OnPropertyChanged("lk_entitlementtemplatechannel_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_entitlementtemplatechannel_modifiedonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_entitlementtemplatechannel_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.EntitlementTemplateChannel> lk_entitlementtemplatechannel_modifiedonbehalfby
		{
			get
			{
				// This works like the other relationship getters: an empty or unloaded
				// relationship gives nothing back from the server, because only the in-memory
				// store is consulted.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.EntitlementTemplateChannel>("lk_entitlementtemplatechannel_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_entitlementtemplatechannel_modifiedonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.EntitlementTemplateChannel>("lk_entitlementtemplatechannel_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_entitlementtemplatechannel_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_entitymap_createdonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_entitymap_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.EntityMap> lk_entitymap_createdonbehalfby
		{
			get
			{
				// The attribute above ties this property to the EntityMap relationship. Code that
				// maps members to relationships by that attribute, such as the SDK's LINQ
				// provider, depends on the name matching exactly.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.EntityMap>("lk_entitymap_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_entitymap_createdonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.EntityMap>("lk_entitymap_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_entitymap_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_entitymap_modifiedonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_entitymap_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.EntityMap> lk_entitymap_modifiedonbehalfby
		{
			get
			{
				// The same key and a null role are used on both the read and the write, so a
				// collection assigned through the setter can be read back here unchanged in
				// membership.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.EntityMap>("lk_entitymap_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_entitymap_modifiedonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.EntityMap>("lk_entitymap_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_entitymap_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_equipment_createdby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_equipment_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Equipment> lk_equipment_createdby
		{
			get
			{
				// Equipment records whose creator lookup refers to this user are returned as
				// Equipment instances, through the same keyed store as the other relationships.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Equipment>("lk_equipment_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_equipment_createdby");
				// Replacing the collection changes only this relationship's entry. The other
				// equipment relationships below keep their own keys and are unaffected.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Equipment>("lk_equipment_createdby", null, value);
				this.OnPropertyChanged("lk_equipment_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_equipment_createdonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_equipment_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Equipment> lk_equipment_createdonbehalfby
		{
			get
			{
				// The on-behalf-of variant keeps a separate key from the plain created-by one, so
				// the two collections are stored and returned independently even when they hold
				// the same records.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Equipment>("lk_equipment_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_equipment_createdonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Equipment>("lk_equipment_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_equipment_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_equipment_modifiedby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_equipment_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Equipment> lk_equipment_modifiedby
		{
			get
			{
				// The key and element type must stay paired. Reading this key as a different
				// entity type would mislabel the stored records.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Equipment>("lk_equipment_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_equipment_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Equipment>("lk_equipment_modifiedby", null, value);
				this.OnPropertyChanged("lk_equipment_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_equipment_modifiedonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_equipment_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Equipment> lk_equipment_modifiedonbehalfby
		{
			get
			{
				// Like its neighbours, this getter takes no filter, so the caller receives
				// whatever set was last loaded or assigned under the key.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Equipment>("lk_equipment_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_equipment_modifiedonbehalfby");
				// Notifications are raised whether or not the new sequence differs from the old
				// one, since the setter makes no comparison first.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Equipment>("lk_equipment_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_equipment_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_fax_createdby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_fax_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Fax> lk_fax_createdby
		{
			get
			{
				// Fax records are returned through the same keyed lookup with a null role; nothing
				// here orders or filters them.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Fax>("lk_fax_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_fax_createdby");
				// The value is handed straight to the base class without validation, so whatever
				// sequence the caller supplies is what becomes stored.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Fax>("lk_fax_createdby", null, value);
				this.OnPropertyChanged("lk_fax_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_fax_createdonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_fax_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Fax> lk_fax_createdonbehalfby
		{
			get
			{
				// This key is separate from lk_fax_createdby, so loading one of the two fax
				// creation relationships does not populate the other.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Fax>("lk_fax_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_fax_createdonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Fax>("lk_fax_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_fax_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_fax_modifiedby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_fax_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Fax> lk_fax_modifiedby
		{
			get
			{
				// Modified-by and created-by collections can overlap when the same user did both;
				// each relationship is kept under its own key, and nothing removes duplicates
				// across them.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Fax>("lk_fax_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_fax_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Fax>("lk_fax_modifiedby", null, value);
				this.OnPropertyChanged("lk_fax_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_fax_modifiedonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_fax_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Fax> lk_fax_modifiedonbehalfby
		{
			get
			{
				// The fax on-behalf-of modification relationship follows the same read path, with
				// no role and no query.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Fax>("lk_fax_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_fax_modifiedonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Fax>("lk_fax_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_fax_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_fieldsecurityprofile_createdby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_fieldsecurityprofile_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.FieldSecurityProfile> lk_fieldsecurityprofile_createdby
		{
			get
			{
				// Field security profile records come back as FieldSecurityProfile, the type named
				// in the generic argument. It must be changed together with the property type if
				// either one is changed.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.FieldSecurityProfile>("lk_fieldsecurityprofile_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_fieldsecurityprofile_createdby");
				// Writing through this setter leaves the other three field security profile
				// relationships untouched, because each one has its own key.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.FieldSecurityProfile>("lk_fieldsecurityprofile_createdby", null, value);
				this.OnPropertyChanged("lk_fieldsecurityprofile_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_fieldsecurityprofile_createdonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_fieldsecurityprofile_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.FieldSecurityProfile> lk_fieldsecurityprofile_createdonbehalfby
		{
			get
			{
				// This read, like the others, depends only on the in-memory store, so its result
				// reflects the most recent load or assignment for this key.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.FieldSecurityProfile>("lk_fieldsecurityprofile_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_fieldsecurityprofile_createdonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.FieldSecurityProfile>("lk_fieldsecurityprofile_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_fieldsecurityprofile_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_fieldsecurityprofile_modifiedby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_fieldsecurityprofile_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.FieldSecurityProfile> lk_fieldsecurityprofile_modifiedby
		{
			get
			{
				// The modified-by collection for field security profiles uses the same null-role
				// lookup as the created-by one.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.FieldSecurityProfile>("lk_fieldsecurityprofile_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_fieldsecurityprofile_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.FieldSecurityProfile>("lk_fieldsecurityprofile_modifiedby", null, value);
				this.OnPropertyChanged("lk_fieldsecurityprofile_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_fieldsecurityprofile_modifiedonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_fieldsecurityprofile_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.FieldSecurityProfile> lk_fieldsecurityprofile_modifiedonbehalfby
		{
			get
			{
				// Keeping the property name, attribute value and key identical lets tools that map
				// relationship names to members find this property without a separate lookup
				// table.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.FieldSecurityProfile>("lk_fieldsecurityprofile_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_fieldsecurityprofile_modifiedonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.FieldSecurityProfile>("lk_fieldsecurityprofile_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_fieldsecurityprofile_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_fixedmonthlyfiscalcalendar_createdby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_fixedmonthlyfiscalcalendar_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar> lk_fixedmonthlyfiscalcalendar_createdby
		{
			get
			{
				// Fiscal calendar records are returned as FixedMonthlyFiscalCalendar, and four
				// more relationships to the same type follow, each stored under its own key.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar>("lk_fixedmonthlyfiscalcalendar_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_fixedmonthlyfiscalcalendar_createdby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar>("lk_fixedmonthlyfiscalcalendar_createdby", null, value);
				this.OnPropertyChanged("lk_fixedmonthlyfiscalcalendar_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_fixedmonthlyfiscalcalendar_createdonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_fixedmonthlyfiscalcalendar_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar> lk_fixedmonthlyfiscalcalendar_createdonbehalfby
		{
			get
			{
				// The on-behalf-of relationship is kept apart from created-by here as well, so
				// each is loaded and assigned on its own.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar>("lk_fixedmonthlyfiscalcalendar_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_fixedmonthlyfiscalcalendar_createdonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar>("lk_fixedmonthlyfiscalcalendar_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_fixedmonthlyfiscalcalendar_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_fixedmonthlyfiscalcalendar_modifiedby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_fixedmonthlyfiscalcalendar_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar> lk_fixedmonthlyfiscalcalendar_modifiedby
		{
			get
			{
				// Nothing in the getter limits size, so every calendar held under this key is
				// returned.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar>("lk_fixedmonthlyfiscalcalendar_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_fixedmonthlyfiscalcalendar_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar>("lk_fixedmonthlyfiscalcalendar_modifiedby", null, value);
				this.OnPropertyChanged("lk_fixedmonthlyfiscalcalendar_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_fixedmonthlyfiscalcalendar_modifiedonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_fixedmonthlyfiscalcalendar_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar> lk_fixedmonthlyfiscalcalendar_modifiedonbehalfby
		{
			get
			{
				// This is the last of the audit-style calendar relationships before the
				// salesperson one, which is handled the same way.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar>("lk_fixedmonthlyfiscalcalendar_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_fixedmonthlyfiscalcalendar_modifiedonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar>("lk_fixedmonthlyfiscalcalendar_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_fixedmonthlyfiscalcalendar_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, lk_fixedmonthlyfiscalcalendar_salespersonid
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_fixedmonthlyfiscalcalendar_salespersonid")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar> lk_fixedmonthlyfiscalcalendar_salespersonid
		{
			get
			{
				// Here the calendar's link to the user is a salesperson lookup rather than an
				// audit field, yet it is read through the identical keyed store with a null role.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar>("lk_fixedmonthlyfiscalcalendar_salespersonid", null);
			}
			set
			{
				// Listeners see the changing notification under this relationship name, which
				// matches the property name, so handlers that switch on the property name can
				// recognise it.
				this.OnPropertyChanging("lk_fixedmonthlyfiscalcalendar_salespersonid");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.FixedMonthlyFiscalCalendar>("lk_fixedmonthlyfiscalcalendar_salespersonid", null, value);
				this.OnPropertyChanged("lk_fixedmonthlyfiscalcalendar_salespersonid");
			}
		}
		
		/// <summary>
		/// 1:N, lk_goal_createdby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_goal_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Goal> lk_goal_createdby
		{
			get
			{
				// Goal records created by this user are returned as Goal instances through the
				// same in-memory relationship lookup.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Goal>("lk_goal_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_goal_createdby");
				// The assigned goals replace any previously stored set for this relationship on
				// the in-memory entity only.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Goal>("lk_goal_createdby", null, value);
				// The changed notification closes the write, leaving the new goal collection in
				// place for the next read of the property.
				this.OnPropertyChanged("lk_goal_createdby");
			}
		}
	}
}
