/*
 * Wraps the Microsoft.Xrm.Sdk Entity for records whose logical name is "duplicaterecord", exposing
 * stored attributes as typed properties and relationships as typed navigation properties.
 * Attribute getters read through GetAttributeValue from the entity's attribute collection.
 * Relationship getters read through GetRelatedEntity or GetRelatedEntities from its
 * RelatedEntities collection, so no property here calls the service itself. Only two setters
 * change state: DuplicateId, which the Id override also goes through so the key attribute and
 * base.Id stay in step, and the many-to-many collection setter. Both call OnPropertyChanging
 * before the write and OnPropertyChanged after it, and these raise the two events declared at the
 * end of the class.
 */
namespace CrmDataProvider.CRMWebService
{
	#region Entities

	#region DuplicateRecord

	/// <summary>
	/// 'DuplicateRecord'.<br />
	/// See <c cref="CrmDataProvider.CRMWebService.CrmDataProviderContext">CrmDataProviderContext</c> for more information on using the type.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute(), System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("duplicaterecord")]
	public class DuplicateRecord : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Default Constructor.
		/// </summary>
		public DuplicateRecord() : 
				base(EntityLogicalName)
		{
		}

		/// <summary>
		/// Logical name of the entity
		/// </summary>
		public const string EntityLogicalName = "duplicaterecord";
		
		/// <summary>
		/// Primary Entity Type Code
		/// </summary>
		public const int EntityTypeCode = 4415;
		#region Attributes

		/// <summary>
		/// Lookup read from the "asyncoperationid" attribute, with no setter, so client code can
		/// read it but not assign it through this class. The AsyncOperation_DuplicateBaseRecord
		/// navigation property below carries the same attribute name but reads RelatedEntities
		/// instead of this value, so this reference can be filled while that property is still
		/// null.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("asyncoperationid")]
		public Microsoft.Xrm.Sdk.EntityReference AsyncOperationId
		{
			get
			{
				// GetAttributeValue yields default(T) when the key is absent, so a column that a
				// query did not select reads as null here instead of throwing.
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("asyncoperationid");
			}
		}
		
		/// <summary>
		/// Lookup held under "baserecordid", with no setter. Most navigation properties whose names
		/// end in _DuplicateBaseRecord (in either letter case) carry this attribute name, one per
		/// target type. Which type the referenced Id belongs to is given by the EntityReference's
		/// own LogicalName, not by which of those properties a caller picks.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public Microsoft.Xrm.Sdk.EntityReference BaseRecordId
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("baserecordid");
			}
		}
		
		/// <summary>
		/// Declared as DateTime? so that a missing "createdon" column reads as null rather than
		/// DateTime.MinValue; callers need a HasValue check before using Value.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdon")]
		public System.Nullable<System.DateTime> CreatedOn
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>("createdon");
			}
		}
		
		/// <summary>
		/// Primary key of the record, exposed as Guid? so that it can be cleared. Its setter is
		/// where the "duplicateid" attribute and the base Entity.Id are brought into line. The Id
		/// override below delegates to it, so every key assignment made through this class passes
		/// through here.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicateid")]
		public System.Nullable<System.Guid> DuplicateId
		{
			get
			{
				// Reads the attribute, not base.Id. After an assignment through this setter the
				// two hold the same key, except that a cleared key reads null here and Guid.Empty
				// from Id.
				return this.GetAttributeValue<System.Nullable<System.Guid>>("duplicateid");
			}
			set
			{
				// Raised before the write, so a PropertyChanging handler still sees the previous
				// values of both DuplicateId and Id.
				this.OnPropertyChanging("DuplicateId");
				// The attribute is written before base.Id is touched, and both are updated before
				// PropertyChanged fires.
				this.SetAttributeValue("duplicateid", value);
				// Keeps base.Id in step with the attribute. Assigning a Guid g stores g under
				// "duplicateid" and makes Id return g. Assigning null stores null and sets Id to
				// Guid.Empty, because Entity.Id is a non-nullable Guid and cannot hold null.
				if (value.HasValue)
				{
					base.Id = value.Value;
				}
				else
				{
					base.Id = System.Guid.Empty;
				}
				// Raised only after both the attribute and base.Id hold the new key, so a
				// PropertyChanged handler that reads either one sees the same value.
				this.OnPropertyChanged("DuplicateId");
			}
		}
		
		/// <summary>
		/// Overrides Entity.Id and carries the same "duplicateid" attribute name as DuplicateId, so
		/// the two properties are interchangeable views of one key.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicateid")]
		public override System.Guid Id
		{
			get
			{
				// Returns the base field, not the attribute. It matches the attribute only while
				// the key is changed through this property or DuplicateId; writing "duplicateid"
				// straight into the attribute collection leaves this value unchanged.
				return base.Id;
			}
			set
			{
				// Delegates to DuplicateId so that setting Id also writes the attribute and raises
				// both change events. A Guid converts implicitly to a Guid? that always has a
				// value, so this path never reaches the null branch of that setter.
				this.DuplicateId = value;
			}
		}
		
		/// <summary>
		/// Lookup held under "duplicaterecordid". Every navigation property below whose name ends
		/// in DuplicateMatchingRecord, in either letter case, carries this attribute name, just as
		/// most base-record ones carry "baserecordid".
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public Microsoft.Xrm.Sdk.EntityReference DuplicateRecordId
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("duplicaterecordid");
			}
		}
		
		/// <summary>
		/// Lookup held under "duplicateruleid". Only DuplicateRule_DuplicateBaseRecord carries this
		/// attribute name, so that navigation property is tied to this lookup rather than to
		/// "baserecordid", despite its name.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicateruleid")]
		public Microsoft.Xrm.Sdk.EntityReference DuplicateRuleId
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("duplicateruleid");
			}
		}
		
		/// <summary>
		/// Owner lookup returned as an EntityReference, so its LogicalName comes with the Id and
		/// tells the caller which entity type it names. No setter is declared.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("ownerid")]
		public Microsoft.Xrm.Sdk.EntityReference OwnerId
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("ownerid");
			}
		}
		
		/// <summary>
		/// Read as a bare Guid? rather than an EntityReference, so no entity type comes with the
		/// value; a missing column gives null.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningbusinessunit")]
		public System.Nullable<System.Guid> OwningBusinessUnit
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>("owningbusinessunit");
			}
		}
		
		/// <summary>
		/// Same shape as OwningBusinessUnit: a Guid? that is null when the "owninguser" column was
		/// not retrieved, with no setter.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owninguser")]
		public System.Nullable<System.Guid> OwningUser
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>("owninguser");
			}
		}
		#endregion
		
		#region Relationships

		/// <summary>
		/// N:N, 'user_entity_instance_data'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_duplicaterecord")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UserEntityInstanceData> userentityinstancedata_duplicaterecord
		{
			// Reads the collection held in RelatedEntities under this schema name with a null
			// EntityRole. Nothing is fetched from the service here. The result reflects only what
			// a query, a load of related entities or the setter below has already placed in that
			// collection.
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_duplicaterecord", null);
			}
			// The only navigation property in this class with a setter; it follows the same
			// Changing, write, Changed order as DuplicateId.
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging("userentityinstancedata_duplicaterecord");
				// Stores the sequence in RelatedEntities under the same schema name and null role
				// that the getter reads, so the getter reads this entry next. The property name
				// passed to the change events is also the schema name.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_duplicaterecord", null, value);
				this.OnPropertyChanged("userentityinstancedata_duplicaterecord");
			}
		}
		
		/// <summary>
		/// N:1, 'Account_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Account_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Account Account_DuplicateBaseRecord
		{
			// Each N:1 getter reads one entry of RelatedEntities, keyed by its schema name and a
			// null EntityRole, and returns it as the class given by T; GetRelatedEntity requires T
			// to derive from Entity. None of these properties has a setter, so related records
			// reach them only through whatever fills RelatedEntities.
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// Base and matching relationships to the same target type use different schema
				// names. Account_DuplicateBaseRecord and Account_DuplicateMatchingRecord are
				// therefore separate entries and can hold two different accounts at the same time.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Account>("Account_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Account_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Account_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Account Account_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// Carries "duplicaterecordid" rather than "baserecordid", but the getter itself
				// reads RelatedEntities, not the DuplicateRecordId lookup, so the two can disagree
				// until related records are loaded.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Account>("Account_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Appointment_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Appointment_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Appointment Appointment_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// The schema name string passed here is the only key used for the read. Renaming
				// the property leaves the behaviour unchanged, but changing the string makes the
				// getter read a different RelatedEntities entry.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Appointment>("Appointment_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Appointment_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Appointment_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Appointment Appointment_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Appointment>("Appointment_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'AsyncOperation_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("AsyncOperation_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("asyncoperationid")]
		public CrmDataProvider.CRMWebService.AsyncOperation AsyncOperation_DuplicateBaseRecord
		{
			// Unlike most base-record relationships, this one carries "asyncoperationid". There is
			// no AsyncOperation_DuplicateMatchingRecord counterpart in this class.
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.AsyncOperation>("AsyncOperation_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Campaign_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Campaign_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Campaign Campaign_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Campaign>("Campaign_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Campaign_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Campaign_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Campaign Campaign_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// A null EntityRole is passed because source and target are different entity
				// types; the role argument only tells the two ends apart for relationships that
				// link an entity type to itself.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Campaign>("Campaign_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'CampaignResponse_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("CampaignResponse_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.CampaignResponse CampaignResponse_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.CampaignResponse>("CampaignResponse_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'CampaignResponse_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("CampaignResponse_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.CampaignResponse CampaignResponse_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.CampaignResponse>("CampaignResponse_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Competitor_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Competitor_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Competitor Competitor_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Competitor>("Competitor_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Competitor_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Competitor_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Competitor Competitor_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Competitor>("Competitor_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Contact_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Contact Contact_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Contact>("Contact_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Contact_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Contact Contact_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Contact>("Contact_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Contract_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contract_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Contract Contract_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Contract>("Contract_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Contract_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contract_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Contract Contract_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Contract>("Contract_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'DuplicateRule_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("DuplicateRule_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicateruleid")]
		public CrmDataProvider.CRMWebService.DuplicateRule DuplicateRule_DuplicateBaseRecord
		{
			// Paired with the DuplicateRuleId lookup above through "duplicateruleid". Like the
			// AsyncOperation relationship, it has no matching-record counterpart here.
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.DuplicateRule>("DuplicateRule_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Email_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Email_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Email Email_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Email>("Email_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Email_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Email_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Email Email_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Email>("Email_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'emailserverprofile_duplicatebaserecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("emailserverprofile_duplicatebaserecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.EmailServerProfile emailserverprofile_duplicatebaserecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// Like every getter here, it passes the schema name exactly as written. This pair
				// is spelled in lower case, unlike most of the others, so that spelling is the key
				// being read.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.EmailServerProfile>("emailserverprofile_duplicatebaserecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'emailserverprofile_duplicatematchingrecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("emailserverprofile_duplicatematchingrecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.EmailServerProfile emailserverprofile_duplicatematchingrecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.EmailServerProfile>("emailserverprofile_duplicatematchingrecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'entitlement_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("entitlement_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Entitlement entitlement_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Entitlement>("entitlement_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'entitlement_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("entitlement_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Entitlement entitlement_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Entitlement>("entitlement_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'entitlementchannel_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("entitlementchannel_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.EntitlementChannel entitlementchannel_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.EntitlementChannel>("entitlementchannel_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'entitlementchannel_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("entitlementchannel_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.EntitlementChannel entitlementchannel_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.EntitlementChannel>("entitlementchannel_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'entitlementtemplate_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("entitlementtemplate_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.EntitlementTemplate entitlementtemplate_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.EntitlementTemplate>("entitlementtemplate_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'entitlementtemplate_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("entitlementtemplate_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.EntitlementTemplate entitlementtemplate_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.EntitlementTemplate>("entitlementtemplate_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Equipment_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Equipment_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Equipment Equipment_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Equipment>("Equipment_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Equipment_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Equipment_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Equipment Equipment_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Equipment>("Equipment_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Fax_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Fax_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Fax Fax_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Fax>("Fax_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Fax_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Fax_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Fax Fax_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Fax>("Fax_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Incident_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Incident_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Incident Incident_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Incident>("Incident_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Incident_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Incident_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Incident Incident_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Incident>("Incident_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'KbArticle_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("KbArticle_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.KbArticle KbArticle_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.KbArticle>("KbArticle_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'KbArticle_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("KbArticle_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.KbArticle KbArticle_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.KbArticle>("KbArticle_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Lead_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Lead_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Lead Lead_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Lead>("Lead_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Lead_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Lead_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Lead Lead_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Lead>("Lead_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Letter_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Letter_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Letter Letter_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Letter>("Letter_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Letter_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Letter_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Letter Letter_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Letter>("Letter_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'List_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("List_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.List List_DuplicateBaseRecord
		{
			// Fully qualified as CrmDataProvider.CRMWebService.List, so it resolves to that class
			// and not to any List type from an imported System namespace.
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.List>("List_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'List_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("List_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.List List_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.List>("List_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'msdyn_postalbum_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("msdyn_postalbum_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.msdyn_PostAlbum msdyn_postalbum_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// The schema name starts with a lower-case prefix while the returned class is
				// msdyn_PostAlbum; the link between the two exists only through the T argument
				// passed here.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.msdyn_PostAlbum>("msdyn_postalbum_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'msdyn_postalbum_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("msdyn_postalbum_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.msdyn_PostAlbum msdyn_postalbum_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.msdyn_PostAlbum>("msdyn_postalbum_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Opportunity_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Opportunity_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Opportunity Opportunity_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Opportunity>("Opportunity_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Opportunity_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Opportunity_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Opportunity Opportunity_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Opportunity>("Opportunity_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'PhoneCall_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("PhoneCall_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.PhoneCall PhoneCall_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.PhoneCall>("PhoneCall_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'PhoneCall_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("PhoneCall_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.PhoneCall PhoneCall_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.PhoneCall>("PhoneCall_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Queue_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Queue_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Queue Queue_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Queue>("Queue_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Queue_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Queue_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Queue Queue_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Queue>("Queue_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Quote_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Quote_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Quote Quote_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Quote>("Quote_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Quote_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Quote_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Quote Quote_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Quote>("Quote_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'RecurringAppointmentMaster_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("RecurringAppointmentMaster_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.RecurringAppointmentMaster RecurringAppointmentMaster_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.RecurringAppointmentMaster>("RecurringAppointmentMaster_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'RecurringAppointmentMaster_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("RecurringAppointmentMaster_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.RecurringAppointmentMaster RecurringAppointmentMaster_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.RecurringAppointmentMaster>("RecurringAppointmentMaster_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'ResourceGroup_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("ResourceGroup_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.ResourceGroup ResourceGroup_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ResourceGroup>("ResourceGroup_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'ResourceGroup_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("ResourceGroup_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.ResourceGroup ResourceGroup_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ResourceGroup>("ResourceGroup_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Service_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Service_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Service Service_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Service>("Service_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Service_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Service_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Service Service_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Service>("Service_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'SharePointDocumentLocation_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SharePointDocumentLocation_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.SharePointDocumentLocation SharePointDocumentLocation_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SharePointDocumentLocation>("SharePointDocumentLocation_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'SharePointDocumentLocation_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SharePointDocumentLocation_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.SharePointDocumentLocation SharePointDocumentLocation_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SharePointDocumentLocation>("SharePointDocumentLocation_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'SharePointSite_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SharePointSite_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.SharePointSite SharePointSite_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SharePointSite>("SharePointSite_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'SharePointSite_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SharePointSite_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.SharePointSite SharePointSite_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SharePointSite>("SharePointSite_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'SocialActivity_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SocialActivity_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.SocialActivity SocialActivity_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SocialActivity>("SocialActivity_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'SocialActivity_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SocialActivity_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.SocialActivity SocialActivity_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SocialActivity>("SocialActivity_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'SocialProfile_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SocialProfile_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.SocialProfile SocialProfile_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SocialProfile>("SocialProfile_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'SocialProfile_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SocialProfile_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.SocialProfile SocialProfile_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SocialProfile>("SocialProfile_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'SystemUser_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SystemUser_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.SystemUser SystemUser_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("SystemUser_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'SystemUser_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SystemUser_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.SystemUser SystemUser_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("SystemUser_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Task_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Task_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Task Task_DuplicateBaseRecord
		{
			// Fully qualified as CrmDataProvider.CRMWebService.Task, so it does not resolve to
			// System.Threading.Tasks.Task, even in code that imports that namespace.
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Task>("Task_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Task_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Task_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Task Task_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Task>("Task_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Team_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Team_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Team Team_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Team>("Team_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Team_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Team_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Team Team_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Team>("Team_DuplicateMatchingRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Territory_DuplicateBaseRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Territory_DuplicateBaseRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baserecordid")]
		public CrmDataProvider.CRMWebService.Territory Territory_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Territory>("Territory_DuplicateBaseRecord", null);
			}
		}
		
		/// <summary>
		/// N:1, 'Territory_DuplicateMatchingRecord'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Territory_DuplicateMatchingRecord"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("duplicaterecordid")]
		public CrmDataProvider.CRMWebService.Territory Territory_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// Last of the paired getters. Together they cover 35 target types in both base and
				// matching roles, plus the two single base-record relationships to AsyncOperation
				// and DuplicateRule.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Territory>("Territory_DuplicateMatchingRecord", null);
			}
		}
		#endregion

        /// <summary>
        /// DebuggerNonUserCode makes the debugger step over this helper when Just My Code is on. It
        /// is private, so only the setters in this class can raise PropertyChanged.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void OnPropertyChanged(string propertyName)
        {
            // When no handler is subscribed, nothing is raised and no event args are allocated.
            if ((this.PropertyChanged != null))
            {
                // Handlers run synchronously on the calling thread. The setter does not return
                // until every subscriber has finished, and an exception from a handler leaves that
                // setter after the value has already been stored.
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// Counterpart raised before a write. Setters call it first and OnPropertyChanged last, so
        /// subscribers see a Changing and Changed pair around each assignment.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void OnPropertyChanging(string propertyName)
        {
            if ((this.PropertyChanging != null))
            {
                // If a PropertyChanging handler throws, the exception leaves the setter before
                // SetAttributeValue or SetRelatedEntities runs, so the stored key, Id and related
                // collection stay as they were.
                this.PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
            }
        }
        
        #region INotifyPropertyChanged Members
        /// <summary>
        /// Raised only from the DuplicateId, Id and userentityinstancedata_duplicaterecord setters.
        /// Attributes written through the base Entity indexer or attribute collection raise nothing
        /// here.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region INotifyPropertyChanging Members
        /// <summary>
        /// Raised before each change by the same setters. PropertyChangingEventArgs carries only
        /// the property name and has no cancel flag, so a handler can observe a change but can stop
        /// it only by throwing.
        /// </summary>
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
        #endregion
    }
	#endregion
	#endregion
}
