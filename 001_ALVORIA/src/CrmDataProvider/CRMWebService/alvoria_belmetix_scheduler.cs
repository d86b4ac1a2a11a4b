/*
 * Wraps the CRM SDK's late-bound Entity as a typed record whose logical name is
 * "alvoria_belmetix_scheduler". Each scalar property reads or writes the base attribute collection
 * through GetAttributeValue and SetAttributeValue under a lowercase logical-name key. Every setter
 * brackets its write between OnPropertyChanging and OnPropertyChanged, so listeners get a before
 * and an after notification. Relationship properties read or write the base related-entity store,
 * keyed by relationship schema name with a null role. The record key lives in two places, the
 * "alvoria_belmetix_schedulerid" attribute and base.Id, and only the schedulerId setter, which the
 * Id setter also uses, updates both together.
 */
namespace CrmDataProvider.CRMWebService
{
	/// <summary>
	/// 'alvoria_belmetix_scheduler'.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute(), 
	 Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("alvoria_belmetix_scheduler"), 
	 System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
	public class alvoria_belmetix_scheduler : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		
		/// <summary>
		/// Default Constructor.
		/// </summary>
		public alvoria_belmetix_scheduler() : 
				base(EntityLogicalName)
		{
		}
		
		/// <summary>
		/// Passed to the base constructor and repeated in the EntityLogicalNameAttribute on the
		/// class. The two strings must stay identical so that a new instance and the SDK's type
		/// mapping name the same entity.
		/// </summary>
		public const string EntityLogicalName = "alvoria_belmetix_scheduler";

		/// <summary>
		/// Public constant. No member of this class reads it.
		/// </summary>
		public const int EntityTypeCode = 10010;
		
		/// <summary>
		/// A lookup field that displays the name of the user who created the record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdby")]
		public Microsoft.Xrm.Sdk.EntityReference CreatedBy
		{
			get
			{
				// There is no setter, so this lookup can only be filled by data loaded into the
				// attribute collection, not through this property. When the key is absent,
				// GetAttributeValue returns default(T), which here is null.
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("createdby");
			}
		}
		
		/// <summary>
		/// The date and time when the record was created.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdon")]
		public System.Nullable<System.DateTime> CreatedOn
		{
			get
			{
				// Typed as a nullable DateTime, so a record without the attribute reads as null
				// rather than DateTime.MinValue.
				return this.GetAttributeValue<System.Nullable<System.DateTime>>("createdon");
			}
		}
		
		/// <summary>
		/// A lookup field that displays the name of the proxy user who created the record
		/// on behalf of another user.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdonbehalfby")]
		public Microsoft.Xrm.Sdk.EntityReference CreatedOnBehalfBy
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("createdonbehalfby");
			}
		}
		
		/// <summary>
		/// Sequence number of the import that created this record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("importsequencenumber")]
		public System.Nullable<int> ImportSequenceNumber
		{
			get
			{
				// A missing key yields null, not 0, so callers can tell "no import" apart from a
				// sequence number of zero.
				return this.GetAttributeValue<System.Nullable<int>>("importsequencenumber");
			}
			set
			{
				// Changing fires before the write and Changed after it, so a PropertyChanging
				// handler that calls the getter still sees the old value.
				this.OnPropertyChanging("ImportSequenceNumber");
				// The value is passed through unchecked; null is handed to the base as-is.
				this.SetAttributeValue("importsequencenumber", value);
				this.OnPropertyChanged("ImportSequenceNumber");
			}
		}
		
		/// <summary>
		/// A lookup field that displays the name of the system user that modified the record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedby")]
		public Microsoft.Xrm.Sdk.EntityReference ModifiedBy
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("modifiedby");
			}
		}
		
		/// <summary>
		/// The date and time when the record was modified.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedon")]
		public System.Nullable<System.DateTime> ModifiedOn
		{
			get
			{
				// Read-only like CreatedOn. Both timestamps come only from data already in the
				// attribute collection.
				return this.GetAttributeValue<System.Nullable<System.DateTime>>("modifiedon");
			}
		}
		
		/// <summary>
		/// A lookup field that displays the name of the proxy user that modified the record
		/// on behalf of another user.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedonbehalfby")]
		public Microsoft.Xrm.Sdk.EntityReference ModifiedOnBehalfBy
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// The overridden created on date and time of the record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("overriddencreatedon")]
		public System.Nullable<System.DateTime> OverriddenCreatedOn
		{
			get
			{
				// Unlike CreatedOn, this date has a setter, so callers supply it on the record
				// themselves.
				return this.GetAttributeValue<System.Nullable<System.DateTime>>("overriddencreatedon");
			}
			set
			{
				this.OnPropertyChanging("OverriddenCreatedOn");
				this.SetAttributeValue("overriddencreatedon", value);
				this.OnPropertyChanged("OverriddenCreatedOn");
			}
		}
		
		/// <summary>
		/// Owner Id
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("ownerid")]
		public Microsoft.Xrm.Sdk.EntityReference OwnerId
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("ownerid");
			}
			set
			{
				this.OnPropertyChanging("OwnerId");
				// Any EntityReference is accepted; its LogicalName and Id are not checked here.
				this.SetAttributeValue("ownerid", value);
				this.OnPropertyChanged("OwnerId");
			}
		}
		
		/// <summary>
		/// Unique identifier for Business Unit associated with the user.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningbusinessunit")]
		public Microsoft.Xrm.Sdk.EntityReference OwningBusinessUnit
		{
			get
			{
				// Read-only. It carries the same logical name as
				// business_unit_alvoria_belmetix_scheduler, which reads the related BusinessUnit
				// record instead of the reference.
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("owningbusinessunit");
			}
		}
		
		/// <summary>
		/// Unique identifier for Team associated with the user.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningteam")]
		public Microsoft.Xrm.Sdk.EntityReference OwningTeam
		{
			get
			{
				// Read-only counterpart of team_alvoria_belmetix_scheduler, which shares the
				// "owningteam" logical name.
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("owningteam");
			}
		}
		
		/// <summary>
		/// Unique identifier for User that owns the record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owninguser")]
		public Microsoft.Xrm.Sdk.EntityReference OwningUser
		{
			get
			{
				// Read-only counterpart of user_alvoria_belmetix_scheduler, which shares the
				// "owninguser" logical name.
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("owninguser");
			}
		}
		
		/// <summary>
		/// alvoria_checkfield
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("alvoria_checkfield")]
		public System.Nullable<bool> alvoria_checkfield
		{
			get
			{
				// Nullable bool gives three readings: true, false, or null when the attribute is
				// absent.
				return this.GetAttributeValue<System.Nullable<bool>>("alvoria_checkfield");
			}
			set
			{
				this.OnPropertyChanging("alvoria_checkfield");
				this.SetAttributeValue("alvoria_checkfield", value);
				this.OnPropertyChanged("alvoria_checkfield");
			}
		}
		
		/// <summary>
		/// alvoria_executionamount
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("alvoria_executionamount")]
		public System.Nullable<int> alvoria_executionamount
		{
			get
			{
				// A missing attribute reads as null, so null and 0 are different results for
				// callers.
				return this.GetAttributeValue<System.Nullable<int>>("alvoria_executionamount");
			}
			set
			{
				this.OnPropertyChanging("alvoria_executionamount");
				this.SetAttributeValue("alvoria_executionamount", value);
				this.OnPropertyChanged("alvoria_executionamount");
			}
		}
		
		/// <summary>
		/// alvoria_fetch
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("alvoria_fetch")]
		public string alvoria_Fetch
		{
			get
			{
				// Returns null when the key is absent; no empty-string default is substituted.
				return this.GetAttributeValue<string>("alvoria_fetch");
			}
			set
			{
				// The change events use the property name "alvoria_Fetch", while the attribute
				// key is "alvoria_fetch". Bindings listen for the property name, so the two
				// strings must not be unified.
				this.OnPropertyChanging("alvoria_Fetch");
				this.SetAttributeValue("alvoria_fetch", value);
				this.OnPropertyChanged("alvoria_Fetch");
			}
		}
		
		/// <summary>
		/// alvoria_fetch2
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("alvoria_fetch2")]
		public string alvoria_fetch2
		{
			get
			{
				// Separate key from "alvoria_fetch". Writing one of the two properties never
				// touches the other.
				return this.GetAttributeValue<string>("alvoria_fetch2");
			}
			set
			{
				this.OnPropertyChanging("alvoria_fetch2");
				this.SetAttributeValue("alvoria_fetch2", value);
				this.OnPropertyChanged("alvoria_fetch2");
			}
		}
		
		/// <summary>
		/// alvoria_message
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("alvoria_message")]
		public string alvoria_message
		{
			get
			{
				// Plain string pass-through with no length or content check in either direction.
				return this.GetAttributeValue<string>("alvoria_message");
			}
			set
			{
				this.OnPropertyChanging("alvoria_message");
				this.SetAttributeValue("alvoria_message", value);
				this.OnPropertyChanged("alvoria_message");
			}
		}
		
		/// <summary>
		/// Unique identifier for entity instances
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("alvoria_belmetix_schedulerid")]
		public System.Nullable<System.Guid> alvoria_belmetix_schedulerId
		{
			get
			{
				// Reads the attribute collection, not base.Id. The two agree only while writes go
				// through this setter or through Id.
				return this.GetAttributeValue<System.Nullable<System.Guid>>("alvoria_belmetix_schedulerid");
			}
			set
			{
				this.OnPropertyChanging("alvoria_belmetix_schedulerId");
				this.SetAttributeValue("alvoria_belmetix_schedulerid", value);
				// Keeps base.Id in step with the attribute. For example, setting a Guid G stores G
				// under the key and also makes Id return G.
				if (value.HasValue)
				{
					base.Id = value.Value;
				}
				else
				{
					// Clearing the key stores null in the attribute, but base.Id becomes
					// Guid.Empty. After that, this getter returns null while Id returns
					// Guid.Empty.
					base.Id = System.Guid.Empty;
				}
				// The Changed event fires only after both the attribute and base.Id have been
				// updated, so a handler sees them consistent.
				this.OnPropertyChanged("alvoria_belmetix_schedulerId");
			}
		}
		
		/// <summary>
		/// Id carries the same logical name as alvoria_belmetix_schedulerId, so both members map to
		/// the single attribute "alvoria_belmetix_schedulerid".
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("alvoria_belmetix_schedulerid")]
		public override System.Guid Id
		{
			get
			{
				// Returns base.Id directly. A record whose key attribute was cleared reports
				// Guid.Empty here, not null.
				return base.Id;
			}
			set
			{
				// The Guid converts implicitly to a Guid? that always HasValue, so even Id =
				// Guid.Empty stores Guid.Empty in the attribute rather than null. The events
				// raised are named "alvoria_belmetix_schedulerId", not "Id".
				this.alvoria_belmetix_schedulerId = value;
			}
		}
		
		/// <summary>
		/// The name of the custom entity.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("alvoria_name")]
		public string alvoria_name
		{
			get
			{
				// String pass-through; null when the attribute is absent.
				return this.GetAttributeValue<string>("alvoria_name");
			}
			set
			{
				this.OnPropertyChanging("alvoria_name");
				this.SetAttributeValue("alvoria_name", value);
				this.OnPropertyChanged("alvoria_name");
			}
		}
		
		/// <summary>
		/// alvoria_nextexecutiondate
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("alvoria_nextexecutiondate")]
		public System.Nullable<System.DateTime> alvoria_nextexecutiondate
		{
			get
			{
				// Nullable DateTime. Null means the key is missing from the attribute collection.
				return this.GetAttributeValue<System.Nullable<System.DateTime>>("alvoria_nextexecutiondate");
			}
			set
			{
				this.OnPropertyChanging("alvoria_nextexecutiondate");
				this.SetAttributeValue("alvoria_nextexecutiondate", value);
				this.OnPropertyChanged("alvoria_nextexecutiondate");
			}
		}
		
		/// <summary>
		/// alvoria_operationid
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("alvoria_operationid")]
		public string alvoria_operationid
		{
			get
			{
				// Held as a string, not as a Guid or a lookup, so no format is enforced on read or
				// write.
				return this.GetAttributeValue<string>("alvoria_operationid");
			}
			set
			{
				this.OnPropertyChanging("alvoria_operationid");
				this.SetAttributeValue("alvoria_operationid", value);
				this.OnPropertyChanged("alvoria_operationid");
			}
		}
		
		/// <summary>
		/// alvoria_pagenumber
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("alvoria_pagenumber")]
		public System.Nullable<int> alvoria_pagenumber
		{
			get
			{
				// Nullable int. A page number of 0 and a missing value are distinct results.
				return this.GetAttributeValue<System.Nullable<int>>("alvoria_pagenumber");
			}
			set
			{
				this.OnPropertyChanging("alvoria_pagenumber");
				this.SetAttributeValue("alvoria_pagenumber", value);
				this.OnPropertyChanged("alvoria_pagenumber");
			}
		}
		
		/// <summary>
		/// alvoria_repetitionfrequency
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("alvoria_repetitionfrequency")]
		public Microsoft.Xrm.Sdk.OptionSetValue alvoria_repetitionfrequency
		{
			get
			{
				// Returned as the raw OptionSetValue. Unlike statecode, no enum mapping is
				// applied, so callers read .Value themselves.
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("alvoria_repetitionfrequency");
			}
			set
			{
				this.OnPropertyChanging("alvoria_repetitionfrequency");
				this.SetAttributeValue("alvoria_repetitionfrequency", value);
				this.OnPropertyChanged("alvoria_repetitionfrequency");
			}
		}
		
		/// <summary>
		/// This lookup and alvoria_workflow_alvoria_belmetix_scheduler both name
		/// "alvoria_workflowid". One holds the reference, the other the related Workflow record,
		/// and either can be set independently.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("alvoria_workflowid")]
		public Microsoft.Xrm.Sdk.EntityReference alvoria_WorkflowId
		{
			get
			{
				// Returns only the stored reference. The related Workflow record itself is read
				// through alvoria_workflow_alvoria_belmetix_scheduler.
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("alvoria_workflowid");
			}
			set
			{
				// As with alvoria_Fetch, the event name "alvoria_WorkflowId" differs in case
				// from the stored key "alvoria_workflowid".
				this.OnPropertyChanging("alvoria_WorkflowId");
				// The reference is stored as given; no check ties its LogicalName to the Workflow
				// entity.
				this.SetAttributeValue("alvoria_workflowid", value);
				this.OnPropertyChanged("alvoria_WorkflowId");
			}
		}
		
		/// <summary>
		/// Status of the record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("statecode")]
		public CrmDataProvider.CRMWebService.alvoria_belmetix_schedulerState? statecode
		{
			get
			{
				// Reads the raw OptionSetValue first. Only its integer Value is carried over into
				// the enum result.
				Microsoft.Xrm.Sdk.OptionSetValue optionSet = this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("statecode");
				// A missing statecode attribute takes the else branch, so callers get a null enum
				// rather than a default member.
				if ((optionSet != null))
				{
					// Enum.ToObject does not check that the number is a defined member. An option
					// value with no matching alvoria_belmetix_schedulerState name still comes back
					// as that raw number cast to the enum.
					return ((CrmDataProvider.CRMWebService.alvoria_belmetix_schedulerState)(System.Enum.ToObject(typeof(CrmDataProvider.CRMWebService.alvoria_belmetix_schedulerState), optionSet.Value)));
				}
				else
				{
					// The property has no setter, so the state can only be read through this type,
					// never written.
					return null;
				}
			}
		}
		
		/// <summary>
		/// Reason for the status of the record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("statuscode")]
		public Microsoft.Xrm.Sdk.OptionSetValue statuscode
		{
			get
			{
				// Kept as a raw OptionSetValue with a setter. Nothing here checks that a written
				// status fits the current statecode.
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("statuscode");
			}
			set
			{
				this.OnPropertyChanging("statuscode");
				this.SetAttributeValue("statuscode", value);
				this.OnPropertyChanged("statuscode");
			}
		}
		
		/// <summary>
		/// For internal use only.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("timezoneruleversionnumber")]
		public System.Nullable<int> TimeZoneRuleVersionNumber
		{
			get
			{
				// Nullable int pass-through with the standard before/after change events.
				return this.GetAttributeValue<System.Nullable<int>>("timezoneruleversionnumber");
			}
			set
			{
				this.OnPropertyChanging("TimeZoneRuleVersionNumber");
				this.SetAttributeValue("timezoneruleversionnumber", value);
				this.OnPropertyChanged("TimeZoneRuleVersionNumber");
			}
		}
		
		/// <summary>
		/// Time zone code that was in use when the record was created.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("utcconversiontimezonecode")]
		public System.Nullable<int> UTCConversionTimeZoneCode
		{
			get
			{
				// Nullable int. Absent means null, not 0.
				return this.GetAttributeValue<System.Nullable<int>>("utcconversiontimezonecode");
			}
			set
			{
				this.OnPropertyChanging("UTCConversionTimeZoneCode");
				this.SetAttributeValue("utcconversiontimezonecode", value);
				this.OnPropertyChanged("UTCConversionTimeZoneCode");
			}
		}
		
		/// <summary>
		/// Version Number
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("versionnumber")]
		public System.Nullable<long> VersionNumber
		{
			get
			{
				// Read-only nullable long. Null when the record was loaded without this attribute.
				return this.GetAttributeValue<System.Nullable<long>>("versionnumber");
			}
		}
		
		/// <summary>
		/// One-to-many collection keyed by relationship schema name. The null passed below means no
		/// entity role is given.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_belmetix_scheduler_Annotations")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Annotation> alvoria_belmetix_scheduler_Annotations
		{
			get
			{
				// Reads whatever the base Entity holds for this relationship; the getter itself
				// makes no server call.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Annotation>("alvoria_belmetix_scheduler_Annotations", null);
			}
			set
			{
				this.OnPropertyChanging("alvoria_belmetix_scheduler_Annotations");
				// Replaces the related collection for this relationship with the given sequence,
				// wrapped in change events named after the property.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Annotation>("alvoria_belmetix_scheduler_Annotations", null, value);
				this.OnPropertyChanged("alvoria_belmetix_scheduler_Annotations");
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_belmetix_scheduler_AsyncOperations")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.AsyncOperation> alvoria_belmetix_scheduler_AsyncOperations
		{
			get
			{
				// Same pattern as the annotations collection, for AsyncOperation records.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>("alvoria_belmetix_scheduler_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("alvoria_belmetix_scheduler_AsyncOperations");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>("alvoria_belmetix_scheduler_AsyncOperations", null, value);
				this.OnPropertyChanged("alvoria_belmetix_scheduler_AsyncOperations");
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_belmetix_scheduler_BulkDeleteFailures")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.BulkDeleteFailure> alvoria_belmetix_scheduler_BulkDeleteFailures
		{
			get
			{
				// Reads the BulkDeleteFailure collection held under this schema name; the setter
				// below replaces it whole.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>("alvoria_belmetix_scheduler_BulkDeleteFailures", null);
			}
			set
			{
				this.OnPropertyChanging("alvoria_belmetix_scheduler_BulkDeleteFailures");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>("alvoria_belmetix_scheduler_BulkDeleteFailures", null, value);
				this.OnPropertyChanged("alvoria_belmetix_scheduler_BulkDeleteFailures");
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_belmetix_scheduler_PrincipalObjectAttributeAccesses")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess> alvoria_belmetix_scheduler_PrincipalObjectAttributeAccesses
		{
			get
			{
				// Collection of PrincipalObjectAttributeAccess records; read and written the same
				// way as the other collections.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess>("alvoria_belmetix_scheduler_PrincipalObjectAttributeAccesses", null);
			}
			set
			{
				this.OnPropertyChanging("alvoria_belmetix_scheduler_PrincipalObjectAttributeAccesses");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess>("alvoria_belmetix_scheduler_PrincipalObjectAttributeAccesses", null, value);
				this.OnPropertyChanged("alvoria_belmetix_scheduler_PrincipalObjectAttributeAccesses");
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_belmetix_scheduler_ProcessSession")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessSession> alvoria_belmetix_scheduler_ProcessSession
		{
			get
			{
				// Singular property name, but it is still a collection of ProcessSession records.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>("alvoria_belmetix_scheduler_ProcessSession", null);
			}
			set
			{
				this.OnPropertyChanging("alvoria_belmetix_scheduler_ProcessSession");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>("alvoria_belmetix_scheduler_ProcessSession", null, value);
				this.OnPropertyChanged("alvoria_belmetix_scheduler_ProcessSession");
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_belmetix_scheduler_UserEntityInstanceDatas")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UserEntityInstanceData> alvoria_belmetix_scheduler_UserEntityInstanceDatas
		{
			get
			{
				// UserEntityInstanceData collection, accessed through the same get/set
				// related-entities pattern.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>("alvoria_belmetix_scheduler_UserEntityInstanceDatas", null);
			}
			set
			{
				this.OnPropertyChanging("alvoria_belmetix_scheduler_UserEntityInstanceDatas");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>("alvoria_belmetix_scheduler_UserEntityInstanceDatas", null, value);
				this.OnPropertyChanged("alvoria_belmetix_scheduler_UserEntityInstanceDatas");
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_alvoria_belmetix_scheduler_alvoria_belmetix_settings_scheduler")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.alvoria_belmetix_settings> alvoria_alvoria_belmetix_scheduler_alvoria_belmetix_settings_scheduler
		{
			get
			{
				// Relates this record to alvoria_belmetix_settings records under the schema name
				// given in the attribute above.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetix_settings>("alvoria_alvoria_belmetix_scheduler_alvoria_belmetix_settings_scheduler", null);
			}
			set
			{
				this.OnPropertyChanging("alvoria_alvoria_belmetix_scheduler_alvoria_belmetix_settings_scheduler");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.alvoria_belmetix_settings>("alvoria_alvoria_belmetix_scheduler_alvoria_belmetix_settings_scheduler", null, value);
				this.OnPropertyChanged("alvoria_alvoria_belmetix_scheduler_alvoria_belmetix_settings_scheduler");
			}
		}
		
		/// <summary>
		/// N:1, 'business_unit_alvoria_belmetix_scheduler'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("business_unit_alvoria_belmetix_scheduler"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningbusinessunit")]
		public CrmDataProvider.CRMWebService.BusinessUnit business_unit_alvoria_belmetix_scheduler
		{
			get
			{
				// Read-only N:1 lookup. It returns the related BusinessUnit entity held on the
				// base, not the OwningBusinessUnit reference.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>("business_unit_alvoria_belmetix_scheduler", null);
			}
		}
		
		/// <summary>
		/// N:1, 'lk_alvoria_belmetix_scheduler_createdby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_scheduler_createdby"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_alvoria_belmetix_scheduler_createdby
		{
			get
			{
				// Read-only. Returns the creating SystemUser record if one is held under this
				// relationship name.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_alvoria_belmetix_scheduler_createdby", null);
			}
		}
		
		/// <summary>
		/// N:1, 'lk_alvoria_belmetix_scheduler_createdonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_scheduler_createdonbehalfby"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_alvoria_belmetix_scheduler_createdonbehalfby
		{
			get
			{
				// Read-only. Returns the SystemUser record stored for this on-behalf-of
				// relationship.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_alvoria_belmetix_scheduler_createdonbehalfby", null);
			}
		}
		
		/// <summary>
		/// N:1, 'lk_alvoria_belmetix_scheduler_modifiedby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_scheduler_modifiedby"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_alvoria_belmetix_scheduler_modifiedby
		{
			get
			{
				// Read-only. Returns the modifying SystemUser record from the base related-entity
				// store.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_alvoria_belmetix_scheduler_modifiedby", null);
			}
		}
		
		/// <summary>
		/// N:1, 'lk_alvoria_belmetix_scheduler_modifiedonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_scheduler_modifiedonbehalfby"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_alvoria_belmetix_scheduler_modifiedonbehalfby
		{
			get
			{
				// Read-only, like the other user relationships except the workflow one.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_alvoria_belmetix_scheduler_modifiedonbehalfby", null);
			}
		}
		
		/// <summary>
		/// N:1, 'alvoria_workflow_alvoria_belmetix_scheduler'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("alvoria_workflow_alvoria_belmetix_scheduler"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("alvoria_workflowid")]
		public CrmDataProvider.CRMWebService.Workflow alvoria_workflow_alvoria_belmetix_scheduler
		{
			get
			{
				// Reads the single related Workflow record stored under this relationship name,
				// which may differ from what alvoria_WorkflowId holds.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Workflow>("alvoria_workflow_alvoria_belmetix_scheduler", null);
			}
			// Setting the related Workflow changes the related-entity collection, not the
			// "alvoria_workflowid" lookup value, and raises events under the relationship name.
			set
			{
				this.OnPropertyChanging("alvoria_workflow_alvoria_belmetix_scheduler");
				// Stores the Workflow as the related entity; the "alvoria_workflowid" attribute is
				// left unchanged.
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Workflow>("alvoria_workflow_alvoria_belmetix_scheduler", null, value);
				this.OnPropertyChanged("alvoria_workflow_alvoria_belmetix_scheduler");
			}
		}
		
		/// <summary>
		/// N:1, 'team_alvoria_belmetix_scheduler'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("team_alvoria_belmetix_scheduler"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningteam")]
		public CrmDataProvider.CRMWebService.Team team_alvoria_belmetix_scheduler
		{
			get
			{
				// Read-only. Returns the Team record stored for the owning-team relationship.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Team>("team_alvoria_belmetix_scheduler", null);
			}
		}
		
		/// <summary>
		/// N:1, 'user_alvoria_belmetix_scheduler'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("user_alvoria_belmetix_scheduler"), 
		 Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owninguser")]
		public CrmDataProvider.CRMWebService.SystemUser user_alvoria_belmetix_scheduler
		{
			get
			{
				// Read-only. Returns the owning SystemUser record, paired with the OwningUser
				// reference.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("user_alvoria_belmetix_scheduler", null);
			}
		}
		
		/// <summary>
		/// Raised after each setter's write, with the property name the setter passes in.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raised before each setter's write, while the getter still returns the old value.
		/// </summary>
		public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		
		private void OnPropertyChanged(string propertyName)
		{
			// With no subscribers the delegate is null, and the call is skipped.
			if ((this.PropertyChanged != null))
			{
				// A new PropertyChangedEventArgs is built on each call, carrying only the name and
				// not the old or new value.
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void OnPropertyChanging(string propertyName)
		{
			// Same null guard as OnPropertyChanged, so a setter with no listeners only writes the
			// attribute.
			if ((this.PropertyChanging != null))
			{
				// The sender is this entity, so one handler can serve several records and tell
				// them apart.
				this.PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
			}
		}
	}
}
#pragma warning restore CS1591
