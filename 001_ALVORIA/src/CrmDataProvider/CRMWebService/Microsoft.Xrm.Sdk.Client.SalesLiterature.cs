using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.Workflow;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace CrmDataProvider.CRMWebService
{
	/// <summary>
	/// 'SalesLiterature'.<br />
	/// </summary>
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("salesliterature")]
	[System.CodeDom.Compiler.GeneratedCode("CrmSvcUtil", "7.0.0000.1794")]
	[System.Runtime.Serialization.DataContractAttribute]
	public class SalesLiterature : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		
		public const string EntityLogicalName = "salesliterature";
		
		public const int EntityTypeCode = 1038;
		
		/// <summary>
		/// Default Constructor.
		/// </summary>
		public SalesLiterature() : 
				base(EntityLogicalName)
		{
		}
		
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		
		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void OnPropertyChanging(string propertyName)
		{
			if (this.PropertyChanging != null)
			{
				this.PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// 'CreatedBy'.<br />
		/// Unique identifier of the user who created the record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("createdby")]
		public Microsoft.Xrm.Sdk.EntityReference CreatedBy
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("createdby");
			}
		}
		
		/// <summary>
		/// 'CreatedOn'.<br />
		/// Date and time when the record was created.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("createdon")]
		public System.Nullable<System.DateTime> CreatedOn
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.DateTime>>("createdon");
			}
		}
		
		/// <summary>
		/// 'CreatedOnBehalfBy'.<br />
		/// Unique identifier of the delegate user who created the record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("createdonbehalfby")]
		public Microsoft.Xrm.Sdk.EntityReference CreatedOnBehalfBy
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 'Description'.<br />
		/// Additional information about the details of the sales literature, such as its purpose or use.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("description")]
		public string Description
		{
			get
			{
				return GetAttributeValue<string>("description");
			}
			set
			{
				OnPropertyChanging("description");
				SetAttributeValue("description", value);
				OnPropertyChanged("description");
			}
		}
		
		/// <summary>
		/// 'EmployeeContactId'.<br />
		/// Unique identifier of the contact record for a user.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("employeecontactid")]
		public Microsoft.Xrm.Sdk.EntityReference EmployeeContactId
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("employeecontactid");
			}
			set
			{
				OnPropertyChanging("employeecontactid");
				SetAttributeValue("employeecontactid", value);
				OnPropertyChanged("employeecontactid");
			}
		}
		
		/// <summary>
		/// 'EntityImage'.<br />
		/// For internal use only.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("entityimage")]
		public byte[] EntityImage
		{
			get
			{
				return GetAttributeValue<byte[]>("entityimage");
			}
			set
			{
				OnPropertyChanging("entityimage");
				SetAttributeValue("entityimage", value);
				OnPropertyChanged("entityimage");
			}
		}
		
		/// <summary>
		/// 'EntityImage_Timestamp'.<br />
		/// For internal use only.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("entityimage_timestamp")]
		public System.Nullable<long> EntityImage_Timestamp
		{
			get
			{
				return GetAttributeValue<System.Nullable<long>>("entityimage_timestamp");
			}
		}
		
		/// <summary>
		/// 'EntityImage_URL'.<br />
		/// For internal use only.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("entityimage_url")]
		public string EntityImage_URL
		{
			get
			{
				return GetAttributeValue<string>("entityimage_url");
			}
		}
		
		/// <summary>
		/// 'EntityImageId'.<br />
		/// For internal use only.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("entityimageid")]
		public System.Nullable<System.Guid> EntityImageId
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.Guid>>("entityimageid");
			}
		}
		
		/// <summary>
		/// 'ExchangeRate'.<br />
		/// Shows the conversion rate of the record's currency. The exchange rate is used to convert all money fields in the record from the local currency to the system's default currency.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("exchangerate")]
		public System.Nullable<decimal> ExchangeRate
		{
			get
			{
				return GetAttributeValue<System.Nullable<decimal>>("exchangerate");
			}
		}
		
		/// <summary>
		/// 'ExpirationDate'.<br />
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("expirationdate")]
		public System.Nullable<System.DateTime> ExpirationDate
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.DateTime>>("expirationdate");
			}
			set
			{
				OnPropertyChanging("expirationdate");
				SetAttributeValue("expirationdate", value);
				OnPropertyChanged("expirationdate");
			}
		}
		
		/// <summary>
		/// 'HasAttachments'.<br />
		/// Shows whether the sales literature has attached files.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("hasattachments")]
		public System.Nullable<bool> HasAttachments
		{
			get
			{
				return GetAttributeValue<System.Nullable<bool>>("hasattachments");
			}
			set
			{
				OnPropertyChanging("hasattachments");
				SetAttributeValue("hasattachments", value);
				OnPropertyChanged("hasattachments");
			}
		}
		
		/// <summary>
		/// 'ImportSequenceNumber'.<br />
		/// Sequence number of the import that created this record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("importsequencenumber")]
		public System.Nullable<int> ImportSequenceNumber
		{
			get
			{
				return GetAttributeValue<System.Nullable<int>>("importsequencenumber");
			}
			set
			{
				OnPropertyChanging("importsequencenumber");
				SetAttributeValue("importsequencenumber", value);
				OnPropertyChanged("importsequencenumber");
			}
		}
		
		/// <summary>
		/// 'IsCustomerViewable'.<br />
		/// Shows whether the sales literature is customer viewable.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("iscustomerviewable")]
		public System.Nullable<bool> IsCustomerViewable
		{
			get
			{
				return GetAttributeValue<System.Nullable<bool>>("iscustomerviewable");
			}
			set
			{
				OnPropertyChanging("iscustomerviewable");
				SetAttributeValue("iscustomerviewable", value);
				OnPropertyChanged("iscustomerviewable");
			}
		}
		
		/// <summary>
		/// 'KeyWords'.<br />
		/// Broad keywords for further identification of the sales literature.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("keywords")]
		public string KeyWords
		{
			get
			{
				return GetAttributeValue<string>("keywords");
			}
			set
			{
				OnPropertyChanging("keywords");
				SetAttributeValue("keywords", value);
				OnPropertyChanged("keywords");
			}
		}
		
		/// <summary>
		/// 'LiteratureTypeCode'.<br />
		/// Select the type of sales literature.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("literaturetypecode")]
		public Microsoft.Xrm.Sdk.OptionSetValue LiteratureTypeCode
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("literaturetypecode");
			}
			set
			{
				OnPropertyChanging("literaturetypecode");
				SetAttributeValue("literaturetypecode", value);
				OnPropertyChanged("literaturetypecode");
			}
		}
		
		/// <summary>
		/// 'ModifiedBy'.<br />
		/// Unique identifier of the user who modified the record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("modifiedby")]
		public Microsoft.Xrm.Sdk.EntityReference ModifiedBy
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("modifiedby");
			}
		}
		
		/// <summary>
		/// 'ModifiedOn'.<br />
		/// Date and time when the record was modified.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("modifiedon")]
		public System.Nullable<System.DateTime> ModifiedOn
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.DateTime>>("modifiedon");
			}
		}
		
		/// <summary>
		/// 'ModifiedOnBehalfBy'.<br />
		/// Unique identifier of the delegate user who modified the record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("modifiedonbehalfby")]
		public Microsoft.Xrm.Sdk.EntityReference ModifiedOnBehalfBy
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 'Name'.<br />
		/// The name of the sales literature.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("name")]
		public string Name
		{
			get
			{
				return GetAttributeValue<string>("name");
			}
			set
			{
				OnPropertyChanging("name");
				SetAttributeValue("name", value);
				OnPropertyChanged("name");
			}
		}
		
		/// <summary>
		/// 'OrganizationId'.<br />
		/// Unique identifier of the organization with which the record is associated.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("organizationid")]
		public Microsoft.Xrm.Sdk.EntityReference OrganizationId
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("organizationid");
			}
		}
		
		/// <summary>
		/// 'OverriddenCreatedOn'.<br />
		/// Date and time that the record was migrated.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("overriddencreatedon")]
		public System.Nullable<System.DateTime> OverriddenCreatedOn
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.DateTime>>("overriddencreatedon");
			}
			set
			{
				OnPropertyChanging("overriddencreatedon");
				SetAttributeValue("overriddencreatedon", value);
				OnPropertyChanged("overriddencreatedon");
			}
		}
		
		/// <summary>
		/// 'ProcessId'.<br />
		/// Shows the business process instance associated with the record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("processid")]
		public System.Nullable<System.Guid> ProcessId
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.Guid>>("processid");
			}
			set
			{
				OnPropertyChanging("processid");
				SetAttributeValue("processid", value);
				OnPropertyChanged("processid");
			}
		}
		
		/// <summary>
		/// 'SalesLiteratureId'.<br />
		/// Unique identifier for sales literature.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("salesliteratureid")]
		public System.Nullable<System.Guid> SalesLiteratureId
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.Guid>>("salesliteratureid");
			}
			set
			{
				OnPropertyChanging("salesliteratureid");
				SetAttributeValue("salesliteratureid", value);
				if (value == null)
				{
					base.Id = System.Guid.Empty;
				}
				else
				{
					base.Id = value.Value;
				}
				OnPropertyChanged("salesliteratureid");
			}
		}
		
		[Microsoft.Xrm.Sdk.AttributeLogicalName("salesliteratureid")]
		public override System.Guid Id
		{
			get
			{
				return base.Id;
			}
			set
			{
				SalesLiteratureId = value;
			}
		}
		
		/// <summary>
		/// 'StageId'.<br />
		/// Shows the active stage for the record on the business process instance.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("stageid")]
		public System.Nullable<System.Guid> StageId
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.Guid>>("stageid");
			}
			set
			{
				OnPropertyChanging("stageid");
				SetAttributeValue("stageid", value);
				OnPropertyChanged("stageid");
			}
		}
		
		/// <summary>
		/// 'SubjectId'.<br />
		/// Select the subject area associated with the sales literature for segmentation and reporting purposes.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("subjectid")]
		public Microsoft.Xrm.Sdk.EntityReference SubjectId
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("subjectid");
			}
			set
			{
				OnPropertyChanging("subjectid");
				SetAttributeValue("subjectid", value);
				OnPropertyChanged("subjectid");
			}
		}
		
		/// <summary>
		/// 'TimeZoneRuleVersionNumber'.<br />
		/// For internal use only.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("timezoneruleversionnumber")]
		public System.Nullable<int> TimeZoneRuleVersionNumber
		{
			get
			{
				return GetAttributeValue<System.Nullable<int>>("timezoneruleversionnumber");
			}
			set
			{
				OnPropertyChanging("timezoneruleversionnumber");
				SetAttributeValue("timezoneruleversionnumber", value);
				OnPropertyChanged("timezoneruleversionnumber");
			}
		}
		
		/// <summary>
		/// 'TransactionCurrencyId'.<br />
		/// Unique identifier of the currency associated with the entity.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("transactioncurrencyid")]
		public Microsoft.Xrm.Sdk.EntityReference TransactionCurrencyId
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("transactioncurrencyid");
			}
			set
			{
				OnPropertyChanging("transactioncurrencyid");
				SetAttributeValue("transactioncurrencyid", value);
				OnPropertyChanged("transactioncurrencyid");
			}
		}
		
		/// <summary>
		/// 'TraversedPath'.<br />
		/// For internal use only.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("traversedpath")]
		public string TraversedPath
		{
			get
			{
				return GetAttributeValue<string>("traversedpath");
			}
			set
			{
				OnPropertyChanging("traversedpath");
				SetAttributeValue("traversedpath", value);
				OnPropertyChanged("traversedpath");
			}
		}
		
		/// <summary>
		/// 'UTCConversionTimeZoneCode'.<br />
		/// Time zone code that was in use when the record was created.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("utcconversiontimezonecode")]
		public System.Nullable<int> UTCConversionTimeZoneCode
		{
			get
			{
				return GetAttributeValue<System.Nullable<int>>("utcconversiontimezonecode");
			}
			set
			{
				OnPropertyChanging("utcconversiontimezonecode");
				SetAttributeValue("utcconversiontimezonecode", value);
				OnPropertyChanged("utcconversiontimezonecode");
			}
		}
		
		/// <summary>
		/// 'VersionNumber'.<br />
		/// Version Number
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("versionnumber")]
		public System.Nullable<long> VersionNumber
		{
			get
			{
				return GetAttributeValue<System.Nullable<long>>("versionnumber");
			}
		}
		
		/// <summary>
		/// 1:N, 'sales_literature_items'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("sales_literature_items")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SalesLiteratureItem> sales_literature_items
		{
			get
			{
				return GetRelatedEntities<CrmDataProvider.CRMWebService.SalesLiteratureItem>("sales_literature_items", null);
			}
			set
			{
				OnPropertyChanging("sales_literature_items");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.SalesLiteratureItem>("sales_literature_items", null, value);
				OnPropertyChanged("sales_literature_items");
			}
		}
		
		/// <summary>
		/// 1:N, 'SalesLiterature_AsyncOperations'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("SalesLiterature_AsyncOperations")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.AsyncOperation> SalesLiterature_AsyncOperations
		{
			get
			{
				return GetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>("SalesLiterature_AsyncOperations", null);
			}
			set
			{
				OnPropertyChanging("SalesLiterature_AsyncOperations");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>("SalesLiterature_AsyncOperations", null, value);
				OnPropertyChanged("SalesLiterature_AsyncOperations");
			}
		}
		
		/// <summary>
		/// 1:N, 'SalesLiterature_BulkDeleteFailures'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("SalesLiterature_BulkDeleteFailures")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.BulkDeleteFailure> SalesLiterature_BulkDeleteFailures
		{
			get
			{
				return GetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>("SalesLiterature_BulkDeleteFailures", null);
			}
			set
			{
				OnPropertyChanging("SalesLiterature_BulkDeleteFailures");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>("SalesLiterature_BulkDeleteFailures", null, value);
				OnPropertyChanged("SalesLiterature_BulkDeleteFailures");
			}
		}
		
		/// <summary>
		/// 1:N, 'salesliterature_principalobjectattributeaccess'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("salesliterature_principalobjectattributeaccess")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess> salesliterature_principalobjectattributeaccess
		{
			get
			{
				return GetRelatedEntities<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess>("salesliterature_principalobjectattributeaccess", null);
			}
			set
			{
				OnPropertyChanging("salesliterature_principalobjectattributeaccess");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess>("salesliterature_principalobjectattributeaccess", null, value);
				OnPropertyChanged("salesliterature_principalobjectattributeaccess");
			}
		}
		
		/// <summary>
		/// 1:N, 'SalesLiterature_ProcessSessions'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("SalesLiterature_ProcessSessions")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessSession> SalesLiterature_ProcessSessions
		{
			get
			{
				return GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>("SalesLiterature_ProcessSessions", null);
			}
			set
			{
				OnPropertyChanging("SalesLiterature_ProcessSessions");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>("SalesLiterature_ProcessSessions", null, value);
				OnPropertyChanged("SalesLiterature_ProcessSessions");
			}
		}
		
		/// <summary>
		/// 1:N, 'SalesLiterature_SharepointDocument'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("SalesLiterature_SharepointDocument")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SharePointDocument> SalesLiterature_SharepointDocument
		{
			get
			{
				return GetRelatedEntities<CrmDataProvider.CRMWebService.SharePointDocument>("SalesLiterature_SharepointDocument", null);
			}
			set
			{
				OnPropertyChanging("SalesLiterature_SharepointDocument");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.SharePointDocument>("SalesLiterature_SharepointDocument", null, value);
				OnPropertyChanged("SalesLiterature_SharepointDocument");
			}
		}
		
		/// <summary>
		/// 1:N, 'SalesLiterature_SharepointDocumentLocation'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("SalesLiterature_SharepointDocumentLocation")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SharePointDocumentLocation> SalesLiterature_SharepointDocumentLocation
		{
			get
			{
				return GetRelatedEntities<CrmDataProvider.CRMWebService.SharePointDocumentLocation>("SalesLiterature_SharepointDocumentLocation", null);
			}
			set
			{
				OnPropertyChanging("SalesLiterature_SharepointDocumentLocation");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.SharePointDocumentLocation>("SalesLiterature_SharepointDocumentLocation", null, value);
				OnPropertyChanged("SalesLiterature_SharepointDocumentLocation");
			}
		}
		
		/// <summary>
		/// 1:N, 'userentityinstancedata_salesliterature'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("userentityinstancedata_salesliterature")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UserEntityInstanceData> userentityinstancedata_salesliterature
		{
			get
			{
				return GetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_salesliterature", null);
			}
			set
			{
				OnPropertyChanging("userentityinstancedata_salesliterature");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_salesliterature", null, value);
				OnPropertyChanged("userentityinstancedata_salesliterature");
			}
		}
		
		/// <summary>
		/// N:N, 'campaignactivitysalesliterature_association'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaignactivitysalesliterature_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.CampaignActivity> campaignactivitysalesliterature_association
		{
			get
			{
				return GetRelatedEntities<CrmDataProvider.CRMWebService.CampaignActivity>("campaignactivitysalesliterature_association", null);
			}
			set
			{
				OnPropertyChanging("campaignactivitysalesliterature_association");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.CampaignActivity>("campaignactivitysalesliterature_association", null, value);
				OnPropertyChanged("campaignactivitysalesliterature_association");
			}
		}
		
		/// <summary>
		/// N:N, 'campaignsalesliterature_association'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaignsalesliterature_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Campaign> campaignsalesliterature_association
		{
			get
			{
				return GetRelatedEntities<CrmDataProvider.CRMWebService.Campaign>("campaignsalesliterature_association", null);
			}
			set
			{
				OnPropertyChanging("campaignsalesliterature_association");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Campaign>("campaignsalesliterature_association", null, value);
				OnPropertyChanged("campaignsalesliterature_association");
			}
		}
		
		/// <summary>
		/// N:N, 'competitorsalesliterature_association'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("competitorsalesliterature_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Competitor> competitorsalesliterature_association
		{
			get
			{
				return GetRelatedEntities<CrmDataProvider.CRMWebService.Competitor>("competitorsalesliterature_association", null);
			}
			set
			{
				OnPropertyChanging("competitorsalesliterature_association");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Competitor>("competitorsalesliterature_association", null, value);
				OnPropertyChanged("competitorsalesliterature_association");
			}
		}
		
		/// <summary>
		/// N:N, 'productsalesliterature_association'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("productsalesliterature_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Product> productsalesliterature_association
		{
			get
			{
				return GetRelatedEntities<CrmDataProvider.CRMWebService.Product>("productsalesliterature_association", null);
			}
			set
			{
				OnPropertyChanging("productsalesliterature_association");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Product>("productsalesliterature_association", null, value);
				OnPropertyChanged("productsalesliterature_association");
			}
		}
		
		/// <summary>
		/// N:1, 'lk_salesliterature_createdonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("createdonbehalfby"), Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_salesliterature_createdonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_salesliterature_createdonbehalfby
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_salesliterature_createdonbehalfby", null);
			}
		}
		
		/// <summary>
		/// N:1, 'lk_salesliterature_modifiedonbehalfby'
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("modifiedonbehalfby"), Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_salesliterature_modifiedonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_salesliterature_modifiedonbehalfby
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_salesliterature_modifiedonbehalfby", null);
			}
		}
		
		/// <summary>
		/// N:1, 'lk_salesliteraturebase_createdby'
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("createdby"), Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_salesliteraturebase_createdby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_salesliteraturebase_createdby
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_salesliteraturebase_createdby", null);
			}
		}
		
		/// <summary>
		/// N:1, 'lk_salesliteraturebase_modifiedby'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_salesliteraturebase_modifiedby"), Microsoft.Xrm.Sdk.AttributeLogicalName("modifiedby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_salesliteraturebase_modifiedby
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_salesliteraturebase_modifiedby", null);
			}
		}
		
		/// <summary>
		/// N:1, 'organization_sales_literature'
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("organizationid"), Microsoft.Xrm.Sdk.RelationshipSchemaName("organization_sales_literature")]
		public CrmDataProvider.CRMWebService.Organization organization_sales_literature
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.Organization>("organization_sales_literature", null);
			}
		}
		
		/// <summary>
		/// N:1, 'processstage_salesliteratures'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("processstage_salesliteratures"), Microsoft.Xrm.Sdk.AttributeLogicalName("stageid")]
		public CrmDataProvider.CRMWebService.ProcessStage processstage_salesliteratures
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.ProcessStage>("processstage_salesliteratures", null);
			}
			set
			{
				OnPropertyChanging("processstage_salesliteratures");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.ProcessStage>("processstage_salesliteratures", null, value);
				OnPropertyChanged("processstage_salesliteratures");
			}
		}
		
		/// <summary>
		/// N:1, 'subject_sales_literature'
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("subjectid"), Microsoft.Xrm.Sdk.RelationshipSchemaName("subject_sales_literature")]
		public CrmDataProvider.CRMWebService.Subject subject_sales_literature
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.Subject>("subject_sales_literature", null);
			}
			set
			{
				OnPropertyChanging("subject_sales_literature");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Subject>("subject_sales_literature", null, value);
				OnPropertyChanged("subject_sales_literature");
			}
		}
		
		/// <summary>
		/// N:1, 'system_user_sales_literature'
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("employeecontactid"), Microsoft.Xrm.Sdk.RelationshipSchemaName("system_user_sales_literature")]
		public CrmDataProvider.CRMWebService.SystemUser system_user_sales_literature
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("system_user_sales_literature", null);
			}
			set
			{
				OnPropertyChanging("system_user_sales_literature");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("system_user_sales_literature", null, value);
				OnPropertyChanged("system_user_sales_literature");
			}
		}
		
		/// <summary>
		/// N:1, 'TransactionCurrency_SalesLiterature'
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalName("transactioncurrencyid"), Microsoft.Xrm.Sdk.RelationshipSchemaName("TransactionCurrency_SalesLiterature")]
		public CrmDataProvider.CRMWebService.TransactionCurrency TransactionCurrency_SalesLiterature
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.TransactionCurrency>("TransactionCurrency_SalesLiterature", null);
			}
			set
			{
				OnPropertyChanging("TransactionCurrency_SalesLiterature");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.TransactionCurrency>("TransactionCurrency_SalesLiterature", null, value);
				OnPropertyChanged("TransactionCurrency_SalesLiterature");
			}
		}
	}
}
