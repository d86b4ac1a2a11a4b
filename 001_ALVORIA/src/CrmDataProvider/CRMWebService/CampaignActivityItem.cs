/*
 * Wraps a Dynamics CRM entity of logical name "campaignactivityitem" in typed properties. Each
 * property reads and writes the base Entity attribute collection by logical name. Each setter
 * raises PropertyChanging before the write and PropertyChanged after it, so listeners see the
 * change bracketed around the stored value. The primary key property and the overridden Id write
 * through one path, which keeps the "campaignactivityitemid" attribute and Entity.Id equal.
 * Relationship properties read and replace only the related-entity collections held on this
 * instance, keyed by relationship schema name with no role.
 */
namespace CrmDataProvider.CRMWebService
{
	/// <summary>
	/// 'CampaignActivityItem'.<br />
	/// Campaign Activity Item
	/// </summary>
	[global::Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("campaignactivityitem")]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
	[global::System.Runtime.Serialization.DataContractAttribute()]
	public partial class CampaignActivityItem : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		
		/// <summary>
		/// Default Constructor.
		/// </summary>
		public CampaignActivityItem() : 
				base(EntityLogicalName)
		{
		}
		
		/// <summary>
		/// Passed to the base constructor so every new instance carries this logical name. It must
		/// stay equal to the name in the EntityLogicalNameAttribute on the class, or the typed
		/// class and the entity record disagree.
		/// </summary>
		public const string EntityLogicalName = "campaignactivityitem";

		public const int EntityTypeCode = 4404;
		#region Attributes

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
		public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
		private void OnPropertyChanged(string propertyName)
		{
			// When no handler is attached the event field is null, so the check skips raising
			// instead of throwing a NullReferenceException.
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
		private void OnPropertyChanging(string propertyName)
		{
			// Same null guard as OnPropertyChanged, for the event raised before a value is
			// written.
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// 'CampaignActivityId'.<br />
		/// Unique identifier of the responsible campaign activity.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("campaignactivityid")]
		public Microsoft.Xrm.Sdk.EntityReference CampaignActivityId
		{
			[global::System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// Entity.GetAttributeValue returns default(T), here null, when the attribute is
				// absent from the collection, so an unset lookup reads as null rather than
				// throwing.
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("campaignactivityid");
			}
			[global::System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				// Changing is raised before SetAttributeValue and Changed after it. Handlers of
				// the first see the old value and handlers of the second see the new one, so
				// swapping these lines would break that order.
				this.OnPropertyChanging("CampaignActivityId");
				this.SetAttributeValue("campaignactivityid", value);
				this.OnPropertyChanged("CampaignActivityId");
			}
		}
		
		/// <summary>
		/// 'CampaignActivityItemId'.<br />
		/// Unique identifier for entity instances
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("campaignactivityitemid")]
		public System.Nullable<System.Guid> CampaignActivityItemId
		{
			[global::System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// Null when the attribute was never set or loaded. In that case base.Id may still
				// hold a value, because the two only agree once one of the setters below has run.
				return this.GetAttributeValue<System.Nullable<System.Guid>>("campaignactivityitemid");
			}
			[global::System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging("CampaignActivityItemId");
				this.SetAttributeValue("campaignactivityitemid", value);
				// Mirrors the key into Entity.Id so both views of the primary key match. For
				// example, setting a Guid g stores g under "campaignactivityitemid" and sets
				// base.Id to g.
				if (value.HasValue)
				{
					base.Id = value.Value;
				}
				else
				{
					// A null key clears Entity.Id to Guid.Empty, because Id is a non-nullable
					// Guid. The attribute itself is stored as null.
					base.Id = System.Guid.Empty;
				}
				this.OnPropertyChanged("CampaignActivityItemId");
			}
		}
		
		/// <summary>
		/// The override maps Id to the same logical name as CampaignActivityItemId, so both
		/// properties describe one column.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("campaignactivityitemid")]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public override System.Guid Id
		{
			get
			{
				// Reads base.Id directly, not the attribute, so it returns Guid.Empty rather than
				// null when no key is set.
				return base.Id;
			}
			set
			{
				// Routes through CampaignActivityItemId, which converts the Guid to Guid? and
				// writes both the attribute and base.Id. Assigning Id = g therefore raises the
				// change events under the name "CampaignActivityItemId", not "Id".
				this.CampaignActivityItemId = value;
			}
		}
		
		/// <summary>
		/// 'ItemId'.<br />
		/// Unique identifier of the responsible item.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("itemid")]
		public System.Nullable<System.Guid> ItemId
		{
			[global::System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// Holds a plain Guid with no entity type attached. The kind of record it points at
				// is carried separately in ItemObjectTypeCode.
				return this.GetAttributeValue<System.Nullable<System.Guid>>("itemid");
			}
			[global::System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging("ItemId");
				this.SetAttributeValue("itemid", value);
				this.OnPropertyChanged("ItemId");
			}
		}
		
		/// <summary>
		/// 'ItemObjectTypeCode'.<br />
		/// Item type.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("itemobjecttypecode")]
		public string ItemObjectTypeCode
		{
			[global::System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// The type code is exposed as a string here, not as an int or option set, so
				// comparisons against it must use string values.
				return this.GetAttributeValue<string>("itemobjecttypecode");
			}
			[global::System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging("ItemObjectTypeCode");
				this.SetAttributeValue("itemobjecttypecode", value);
				this.OnPropertyChanged("ItemObjectTypeCode");
			}
		}
		
		/// <summary>
		/// 'OwnerId'.<br />
		/// Owner Id
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("ownerid")]
		public Microsoft.Xrm.Sdk.EntityReference OwnerId
		{
			// Get-only, like the three properties after it. No typed setter exists, so no change
			// events are raised for these attributes through this class.
			[global::System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("ownerid");
			}
		}

		/// <summary>
		/// 'OwningBusinessUnit'.<br />
		/// Unique identifier for the business unit that owns the record
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningbusinessunit")]
		public System.Nullable<System.Guid> OwningBusinessUnit
		{
			[global::System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>("owningbusinessunit");
			}
		}
		
		/// <summary>
		/// 'OwningUser'.<br />
		/// Unique identifier for the user that owns the record.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owninguser")]
		public System.Nullable<System.Guid> OwningUser
		{
			[global::System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>("owninguser");
			}
		}
		
		/// <summary>
		/// 'VersionNumber'.<br />
		/// Version Number
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("versionnumber")]
		public System.Nullable<long> VersionNumber
		{
			[global::System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// Null until the attribute is present in the collection, for example after the
				// record is retrieved with this column.
				return this.GetAttributeValue<System.Nullable<long>>("versionnumber");
			}
		}
		#endregion
		
		#region Relationships

		/// <summary>
		/// 1:N, 'userentityinstancedata_campaignactivityitem'
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_campaignactivityitem"), global::System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
		public System.Collections.Generic.IEnumerable<UserEntityInstanceData> userentityinstancedata_campaignactivityitem
		{
			[global::System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// Reads the related-entity collection stored on this instance under this schema
				// name with a null role. It does not query the server, so it holds only what was
				// loaded or assigned.
				return this.GetRelatedEntities<UserEntityInstanceData>("userentityinstancedata_campaignactivityitem", null);
			}
			[global::System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging("userentityinstancedata_campaignactivityitem");
				// Replaces the whole related collection for this relationship with the given
				// sequence. The change events bracket the replacement.
				this.SetRelatedEntities<UserEntityInstanceData>("userentityinstancedata_campaignactivityitem", null, value);
				this.OnPropertyChanged("userentityinstancedata_campaignactivityitem");
			}
		}
		
		/// <summary>
		/// 1:N, 'campaignactivitylist_association'
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("campaignactivitylist_association"), global::System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
		public System.Collections.Generic.IEnumerable<CampaignActivity> campaignactivitylist_association
		{
			[global::System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// Both this property and the next return CampaignActivity. They are kept apart
				// only by their schema names, so the string passed here must match the attribute
				// above.
				return this.GetRelatedEntities<CampaignActivity>("campaignactivitylist_association", null);
			}
			[global::System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging("campaignactivitylist_association");
				this.SetRelatedEntities<CampaignActivity>("campaignactivitylist_association", null, value);
				this.OnPropertyChanged("campaignactivitylist_association");
			}
		}
		
		/// <summary>
		/// 1:N, 'campaignactivitysalesliterature_association'
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("campaignactivitysalesliterature_association"), global::System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
		public System.Collections.Generic.IEnumerable<CampaignActivity> campaignactivitysalesliterature_association
		{
			[global::System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// Second CampaignActivity relationship, stored under its own schema name and
				// separate from campaignactivitylist_association.
				return this.GetRelatedEntities<CampaignActivity>("campaignactivitysalesliterature_association", null);
			}
			[global::System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging("campaignactivitysalesliterature_association");
				this.SetRelatedEntities<CampaignActivity>("campaignactivitysalesliterature_association", null, value);
				this.OnPropertyChanged("campaignactivitysalesliterature_association");
			}
		}
		
		/// <summary>
		/// N:1, 'ActivityPointer_CampaignActivityItems'
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("ActivityPointer_CampaignActivityItems"), global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("campaignactivityid"), global::System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
		public ActivityPointer ActivityPointer_CampaignActivityItems
		{
			[global::System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				// N:1 link that returns a single ActivityPointer rather than a sequence. Its
				// attribute ties it to "campaignactivityid", the same column as the
				// CampaignActivityId reference.
				return this.GetRelatedEntity<ActivityPointer>("ActivityPointer_CampaignActivityItems", null);
			}
			[global::System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging("ActivityPointer_CampaignActivityItems");
				// Assigning the related entity does not write the CampaignActivityId attribute in
				// this class. The two can differ until the entity is saved or reloaded.
				this.SetRelatedEntity<ActivityPointer>("ActivityPointer_CampaignActivityItems", null, value);
				this.OnPropertyChanged("ActivityPointer_CampaignActivityItems");
			}
		}
		#endregion
	}
}
