/*
 * Exposes a background-process record as a strongly typed entity on top of the SDK's late-bound
 * Entity: each property reads or writes the base class's attribute bag or related-entity
 * collections under a fixed logical name or relationship schema name. Each writable property
 * raises the property-changing notification, stores the value, then raises the property-changed
 * notification, so listeners see the old state first and the new state after. Collection
 * properties follow one-to-many relationships from this operation, and single-entity properties
 * follow many-to-one relationships, most of them through the shared regardingobjectid lookup.
 * Reads return only what has already been loaded into this instance; nothing here queries a
 * server.
 */
namespace CrmDataProvider.CRMWebService
{
	
	
	/// <summary>
	/// 'AsyncOperation'.<br />
	/// Process created to run in the background.
	/// </summary>
	public partial class AsyncOperation : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// The attribute maps the property to the workflowactivationid column so LINQ queries and
		/// serialization use the logical name rather than the C# name.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("workflowactivationid")]
		public Microsoft.Xrm.Sdk.EntityReference WorkflowActivationId
		{
			// GetAttributeValue returns the stored EntityReference, or null when the attribute has
			// not been loaded or set on this instance.
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("workflowactivationid");
			}
			// The attribute key stays lowercase ("workflowactivationid") while the notification
			// uses the property name ("WorkflowActivationId"); renaming one must not change the
			// other, or either storage or change listeners stop matching.
			set
            {
                // Raised before the write so a listener can still read the previous reference;
                // moving it after SetAttributeValue would hide the old value.
                this.OnPropertyChanging("WorkflowActivationId");
                this.SetAttributeValue("workflowactivationid", value);
                this.OnPropertyChanged("WorkflowActivationId");
            }
		}
		
		/// <summary>
		/// Read-only: no setter exists, so this value can only arrive from data loaded into the
		/// entity, not be assigned through this class.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("workflowstagename")]
		public string WorkflowStageName
		{
			get
			{
				return this.GetAttributeValue<string>("workflowstagename");
			}
		}
		
		/// <summary>
		/// Each collection property pairs a relationship schema name with GetRelatedEntities and a
		/// null entity role; null is the role used when the two ends are different entity types, as
		/// here.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("AsyncOperation_BulkDeleteOperation")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.BulkDeleteOperation> AsyncOperation_BulkDeleteOperation
		{
			// Returns only the related records already held in this entity's related-entity
			// collection under this relationship; an unloaded relationship yields nothing from the
			// server.
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteOperation>("AsyncOperation_BulkDeleteOperation", null);
			}
			// Assigning replaces the whole related set for this relationship rather than adding to
			// it, so callers wanting to append must pass the existing items as well.
			set
			{
				// Same changing/set/changed order as the attribute setters; the string passed here
				// is the property name, which for relationship properties is identical to the
				// schema name.
				this.OnPropertyChanging("AsyncOperation_BulkDeleteOperation");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteOperation>("AsyncOperation_BulkDeleteOperation", null, value);
				this.OnPropertyChanged("AsyncOperation_BulkDeleteOperation");
			}
		}
		
		/// <summary>
		/// Relationship to duplicate-detection results whose base record is this operation; typed
		/// as DuplicateRecord, so mixing other entity types into the assigned sequence is not
		/// possible at compile time.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("AsyncOperation_DuplicateBaseRecord")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRecord> AsyncOperation_DuplicateBaseRecord
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRecord>("AsyncOperation_DuplicateBaseRecord", null);
			}
			set
			{
				this.OnPropertyChanging("AsyncOperation_DuplicateBaseRecord");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRecord>("AsyncOperation_DuplicateBaseRecord", null, value);
				this.OnPropertyChanged("AsyncOperation_DuplicateBaseRecord");
			}
		}
		
		/// <summary>
		/// Follows the same get/set pattern as the other one-to-many properties, here for Email
		/// records linked to this operation.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("AsyncOperation_Emails")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Email> AsyncOperation_Emails
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Email>("AsyncOperation_Emails", null);
			}
			set
			{
				this.OnPropertyChanging("AsyncOperation_Emails");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Email>("AsyncOperation_Emails", null, value);
				this.OnPropertyChanged("AsyncOperation_Emails");
			}
		}
		
		/// <summary>
		/// SocialActivity records linked through this relationship; like the others, the getter
		/// does not load them and the setter only stores them locally.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("AsyncOperation_SocialActivities")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SocialActivity> AsyncOperation_SocialActivities
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.SocialActivity>("AsyncOperation_SocialActivities", null);
			}
			set
			{
				this.OnPropertyChanging("AsyncOperation_SocialActivities");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.SocialActivity>("AsyncOperation_SocialActivities", null, value);
				this.OnPropertyChanged("AsyncOperation_SocialActivities");
			}
		}
		
		/// <summary>
		/// Two properties target WorkflowLog; they are told apart only by schema name, so this one
		/// and lk_workflowlog_asyncoperations must keep their distinct names to avoid reading one
		/// relationship's logs as the other's.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_workflowlog_asyncoperation_childworkflow")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.WorkflowLog> lk_workflowlog_asyncoperation_childworkflow
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.WorkflowLog>("lk_workflowlog_asyncoperation_childworkflow", null);
			}
			set
			{
				this.OnPropertyChanging("lk_workflowlog_asyncoperation_childworkflow");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.WorkflowLog>("lk_workflowlog_asyncoperation_childworkflow", null, value);
				this.OnPropertyChanged("lk_workflowlog_asyncoperation_childworkflow");
			}
		}
		
		/// <summary>
		/// Second WorkflowLog relationship; shares the element type with the child-workflow
		/// property above but is stored under its own key in the related-entity collection.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_workflowlog_asyncoperations")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.WorkflowLog> lk_workflowlog_asyncoperations
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.WorkflowLog>("lk_workflowlog_asyncoperations", null);
			}
			set
			{
				this.OnPropertyChanging("lk_workflowlog_asyncoperations");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.WorkflowLog>("lk_workflowlog_asyncoperations", null, value);
				this.OnPropertyChanged("lk_workflowlog_asyncoperations");
			}
		}

        /// <summary>
        /// UserEntityInstanceData records tied to this operation, exposed with the same
        /// read/replace semantics as the other collections.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_asyncoperation")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UserEntityInstanceData> userentityinstancedata_asyncoperation
        {
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_asyncoperation", null);
            }
            set
            {
                this.OnPropertyChanging("userentityinstancedata_asyncoperation");
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_asyncoperation", null, value);
                this.OnPropertyChanged("userentityinstancedata_asyncoperation");
            }
        }

        /// <summary>
        /// Single-entity relationships carry both a relationship schema name and the lookup column
        /// behind it; many of the ones below name regardingobjectid, so they are alternative typed
        /// views of one polymorphic lookup.
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Account_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.Account Account_AsyncOperations
		{
			// GetRelatedEntity returns the single Account stored for this relationship, or nothing
			// when none has been loaded; it does not inspect regardingobjectid to find it.
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Account>("Account_AsyncOperations", null);
			}
			// Because several relationships share regardingobjectid, setting more than one of
			// these navigation properties describes conflicting targets for the same lookup
			// column.
			set
			{
				this.OnPropertyChanging("Account_AsyncOperations");
				// Stores the Account in the related-entity collection only; the regardingobjectid
				// attribute itself is not written by this setter.
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Account>("Account_AsyncOperations", null, value);
				this.OnPropertyChanged("Account_AsyncOperations");
			}
		}
		
		/// <summary>
		/// Same many-to-one pattern as Account_AsyncOperations, resolving the regarding lookup as
		/// an ActivityMimeAttachment.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("ActivityMimeAttachment_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.ActivityMimeAttachment ActivityMimeAttachment_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ActivityMimeAttachment>("ActivityMimeAttachment_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("ActivityMimeAttachment_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.ActivityMimeAttachment>("ActivityMimeAttachment_AsyncOperations", null, value);
				this.OnPropertyChanged("ActivityMimeAttachment_AsyncOperations");
			}
		}
		
		/// <summary>
		/// Regarding target typed as ActivityPointer, the generic activity record; the getter
		/// returns it only if it was loaded under this relationship name.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("ActivityPointer_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.ActivityPointer ActivityPointer_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ActivityPointer>("ActivityPointer_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("ActivityPointer_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.ActivityPointer>("ActivityPointer_AsyncOperations", null, value);
				this.OnPropertyChanged("ActivityPointer_AsyncOperations");
			}
		}
		
		/// <summary>
		/// Regarding target typed as Annotation; otherwise identical in behavior to the other
		/// regardingobjectid views.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Annotation_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.Annotation Annotation_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Annotation>("Annotation_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("Annotation_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Annotation>("Annotation_AsyncOperations", null, value);
				this.OnPropertyChanged("Annotation_AsyncOperations");
			}
		}
		
		/// <summary>
		/// Regarding target typed as AnnualFiscalCalendar, read and replaced through the
		/// related-entity collection.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("AnnualFiscalCalendar_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.AnnualFiscalCalendar AnnualFiscalCalendar_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.AnnualFiscalCalendar>("AnnualFiscalCalendar_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("AnnualFiscalCalendar_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.AnnualFiscalCalendar>("AnnualFiscalCalendar_AsyncOperations", null, value);
				this.OnPropertyChanged("AnnualFiscalCalendar_AsyncOperations");
			}
		}
		
		/// <summary>
		/// Regarding target typed as Appointment.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Appointment_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.Appointment Appointment_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Appointment>("Appointment_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("Appointment_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Appointment>("Appointment_AsyncOperations", null, value);
				this.OnPropertyChanged("Appointment_AsyncOperations");
			}
		}
		
		/// <summary>
		/// Regarding target typed as AttributeMap.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("AttributeMap_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.AttributeMap AttributeMap_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.AttributeMap>("AttributeMap_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("AttributeMap_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.AttributeMap>("AttributeMap_AsyncOperations", null, value);
				this.OnPropertyChanged("AttributeMap_AsyncOperations");
			}
		}
		
		/// <summary>
		/// Regarding target typed as BulkOperation; distinct from BulkOperationLog below even
		/// though both use regardingobjectid.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("BulkOperation_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.BulkOperation BulkOperation_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BulkOperation>("BulkOperation_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("BulkOperation_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.BulkOperation>("BulkOperation_AsyncOperations", null, value);
				this.OnPropertyChanged("BulkOperation_AsyncOperations");
			}
		}
		
		/// <summary>
		/// Regarding target typed as BulkOperationLog.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("BulkOperationLog_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.BulkOperationLog BulkOperationLog_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BulkOperationLog>("BulkOperationLog_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("BulkOperationLog_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.BulkOperationLog>("BulkOperationLog_AsyncOperations", null, value);
				this.OnPropertyChanged("BulkOperationLog_AsyncOperations");
			}
		}
		
		/// <summary>
		/// Unlike the regarding views, this relationship is backed by owningbusinessunit and has no
		/// setter, so the owning unit can only be read from loaded data.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("business_unit_asyncoperation")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningbusinessunit")]
		public CrmDataProvider.CRMWebService.BusinessUnit business_unit_asyncoperation
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>("business_unit_asyncoperation", null);
			}
		}
		
		/// <summary>
		/// Also returns a BusinessUnit but through the regarding lookup, not ownership; do not
		/// confuse it with business_unit_asyncoperation above, which differs only in schema name.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("BusinessUnit_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.BusinessUnit BusinessUnit_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>("BusinessUnit_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("BusinessUnit_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>("BusinessUnit_AsyncOperations", null, value);
				this.OnPropertyChanged("BusinessUnit_AsyncOperations");
			}
		}
		
		/// <summary>
		/// Regarding target typed as BusinessUnitNewsArticle.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("BusinessUnitNewsArticle_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.BusinessUnitNewsArticle BusinessUnitNewsArticle_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnitNewsArticle>("BusinessUnitNewsArticle_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("BusinessUnitNewsArticle_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnitNewsArticle>("BusinessUnitNewsArticle_AsyncOperations", null, value);
				this.OnPropertyChanged("BusinessUnitNewsArticle_AsyncOperations");
			}
		}
		
		/// <summary>
		/// Regarding target typed as Calendar.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Calendar_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.Calendar Calendar_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Calendar>("Calendar_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("Calendar_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Calendar>("Calendar_AsyncOperations", null, value);
				this.OnPropertyChanged("Calendar_AsyncOperations");
			}
		}
		
		/// <summary>
		/// Regarding target typed as Campaign.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Campaign_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.Campaign Campaign_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Campaign>("Campaign_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("Campaign_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Campaign>("Campaign_AsyncOperations", null, value);
				this.OnPropertyChanged("Campaign_AsyncOperations");
			}
		}
		
		/// <summary>
		/// Regarding target typed as CampaignActivity; kept separate from Campaign because each
		/// relationship name keys its own slot in the related-entity collection.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("CampaignActivity_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.CampaignActivity CampaignActivity_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.CampaignActivity>("CampaignActivity_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("CampaignActivity_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.CampaignActivity>("CampaignActivity_AsyncOperations", null, value);
				this.OnPropertyChanged("CampaignActivity_AsyncOperations");
			}
		}
		
		/// <summary>
		/// Regarding target typed as CampaignResponse, the last of the regardingobjectid views
		/// shown here.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("CampaignResponse_AsyncOperations")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.CampaignResponse CampaignResponse_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.CampaignResponse>("CampaignResponse_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("CampaignResponse_AsyncOperations");
				// Stores the response under its relationship key between the two notifications,
				// matching every other setter in the class.
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.CampaignResponse>("CampaignResponse_AsyncOperations", null, value);
				this.OnPropertyChanged("CampaignResponse_AsyncOperations");
			}
		}
	}
}
