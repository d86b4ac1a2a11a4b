using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Serialization;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;

namespace CrmDataProvider.CRMWebService
{
	#region Entities

	#region SLAKPIInstance

	/// <summary>
	/// 'SLAKPIInstance'.<br />
	/// 
	/// </summary>
	[DataContract, EntityLogicalName("slakpiinstance")]
	[System.CodeDom.Compiler.GeneratedCode("CrmSvcUtil", "7.0.0000.1794")]
	public class SLAKPIInstance : Entity, INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		public SLAKPIInstance() : 
				base(EntityLogicalName)
		{
		}
		
		public const string EntityLogicalName = "slakpiinstance";

		public const int EntityTypeCode = 9752;

		public event PropertyChangedEventHandler PropertyChanged;

		public event PropertyChangingEventHandler PropertyChanging;

		private void OnPropertyChanged(string propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void OnPropertyChanging(string propertyName)
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
			}
		}

		#region Attributes

		[AttributeLogicalName("computedfailuretime")]
		public System.Nullable<System.DateTime> ComputedFailureTime
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.DateTime>>("computedfailuretime");
			}
			set
			{
				OnPropertyChanging("ComputedFailureTime");
				this.SetAttributeValue("computedfailuretime", value);
				OnPropertyChanged("ComputedFailureTime");
			}
		}
		
		[AttributeLogicalName("computedwarningtime")]
		public System.Nullable<System.DateTime> ComputedWarningTime
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.DateTime>>("computedwarningtime");
			}
			set
			{
				OnPropertyChanging("ComputedWarningTime");
				this.SetAttributeValue("computedwarningtime", value);
				OnPropertyChanged("ComputedWarningTime");
			}
		}

        [AttributeLogicalName("createdby")]
		public Microsoft.Xrm.Sdk.EntityReference CreatedBy
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("createdby");
			}
		}
		
		[AttributeLogicalName("createdon")]
		public System.Nullable<System.DateTime> CreatedOn
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.DateTime>>("createdon");
			}
		}
		
		[AttributeLogicalName("createdonbehalfby")]
		public Microsoft.Xrm.Sdk.EntityReference CreatedOnBehalfBy
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("createdonbehalfby");
			}
		}
		
		[AttributeLogicalName("description")]
		public string Description
		{
			get
			{
				return GetAttributeValue<string>("description");
			}
			set
			{
				OnPropertyChanging("Description");
				this.SetAttributeValue("description", value);
				OnPropertyChanged("Description");
			}
		}
		
		[AttributeLogicalName("exchangerate")]
		public decimal? ExchangeRate
		{
			get
			{
				return GetAttributeValue<decimal?>("exchangerate");
			}
		}
		
		[AttributeLogicalName("failuretime")]
		public System.Nullable<System.DateTime> FailureTime
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.DateTime>>("failuretime");
			}
			set
			{
				OnPropertyChanging("FailureTime");
				this.SetAttributeValue("failuretime", value);
				OnPropertyChanged("FailureTime");
			}
		}
		
		[AttributeLogicalName("hasnearedviolation")]
		public Microsoft.Xrm.Sdk.OptionSetValue HasNearedViolation
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("hasnearedviolation");
			}
			set
			{
				OnPropertyChanging("HasNearedViolation");
				this.SetAttributeValue("hasnearedviolation", value);
				OnPropertyChanged("HasNearedViolation");
			}
		}
		
		[AttributeLogicalName("modifiedby")]
		public Microsoft.Xrm.Sdk.EntityReference ModifiedBy
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("modifiedby");
			}
		}
		
		[AttributeLogicalName("modifiedon")]
		public System.Nullable<System.DateTime> ModifiedOn
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.DateTime>>("modifiedon");
			}
		}
		
		[AttributeLogicalName("modifiedonbehalfby")]
		public Microsoft.Xrm.Sdk.EntityReference ModifiedOnBehalfBy
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("modifiedonbehalfby");
			}
		}
		
		[AttributeLogicalName("name")]
		public string Name
		{
			get
			{
				return GetAttributeValue<string>("name");
			}
			set
			{
				OnPropertyChanging("Name");
				this.SetAttributeValue("name", value);
				OnPropertyChanged("Name");
			}
		}
		
		[AttributeLogicalName("ownerid")]
		public Microsoft.Xrm.Sdk.EntityReference OwnerId
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("ownerid");
			}
			set
			{
				OnPropertyChanging("OwnerId");
				this.SetAttributeValue("ownerid", value);
				OnPropertyChanged("OwnerId");
			}
		}
		
		[AttributeLogicalName("owningbusinessunit")]
		public Microsoft.Xrm.Sdk.EntityReference OwningBusinessUnit
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("owningbusinessunit");
			}
			set
			{
				OnPropertyChanging("OwningBusinessUnit");
				this.SetAttributeValue("owningbusinessunit", value);
				OnPropertyChanged("OwningBusinessUnit");
			}
		}
		
		[AttributeLogicalName("owningteam")]
		public Microsoft.Xrm.Sdk.EntityReference OwningTeam
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("owningteam");
			}
			set
			{
				OnPropertyChanging("OwningTeam");
				this.SetAttributeValue("owningteam", value);
				OnPropertyChanged("OwningTeam");
			}
		}
		
		[AttributeLogicalName("owninguser")]
		public Microsoft.Xrm.Sdk.EntityReference OwningUser
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("owninguser");
			}
			set
			{
				OnPropertyChanging("OwningUser");
				this.SetAttributeValue("owninguser", value);
				OnPropertyChanged("OwningUser");
			}
		}
		
		[AttributeLogicalName("regarding")]
		public Microsoft.Xrm.Sdk.EntityReference Regarding
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("regarding");
			}
			set
			{
				OnPropertyChanging("Regarding");
				this.SetAttributeValue("regarding", value);
				OnPropertyChanged("Regarding");
			}
		}
		
		[AttributeLogicalName("slakpiinstanceid")]
		public System.Nullable<System.Guid> SLAKPIInstanceId
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.Guid>>("slakpiinstanceid");
			}
			set
			{
				OnPropertyChanging("SLAKPIInstanceId");
				this.SetAttributeValue("slakpiinstanceid", value);
				if (value.HasValue)
					base.Id = value.Value;
				else
					base.Id = System.Guid.Empty;
				OnPropertyChanged("SLAKPIInstanceId");
			}
		}
		
		[AttributeLogicalName("slakpiinstanceid")]
        public override System.Guid Id
		{
			get
			{
				return base.Id;
			}
			set
			{
				SLAKPIInstanceId = value;
			}
		}
		
		[AttributeLogicalName("status")]
		public Microsoft.Xrm.Sdk.OptionSetValue Status
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("status");
			}
			set
			{
				OnPropertyChanging("Status");
				this.SetAttributeValue("status", value);
				OnPropertyChanged("Status");
			}
		}
		
		[AttributeLogicalName("succeededon")]
		public System.Nullable<System.DateTime> SucceededOn
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.DateTime>>("succeededon");
			}
			set
			{
				OnPropertyChanging("SucceededOn");
				this.SetAttributeValue("succeededon", value);
				OnPropertyChanged("SucceededOn");
			}
		}
		
		[AttributeLogicalName("transactioncurrencyid")]
		public Microsoft.Xrm.Sdk.EntityReference TransactionCurrencyId
		{
			get
			{
				return GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("transactioncurrencyid");
			}
			set
			{
				OnPropertyChanging("TransactionCurrencyId");
				this.SetAttributeValue("transactioncurrencyid", value);
				OnPropertyChanged("TransactionCurrencyId");
			}
		}

        [AttributeLogicalName("versionnumber")]
		public System.Nullable<long> VersionNumber
		{
			get
			{
				return GetAttributeValue<System.Nullable<long>>("versionnumber");
			}
		}
		
		[AttributeLogicalName("warningtime")]
		public System.Nullable<System.DateTime> WarningTime
		{
			get
			{
				return GetAttributeValue<System.Nullable<System.DateTime>>("warningtime");
			}
			set
			{
				OnPropertyChanging("WarningTime");
				this.SetAttributeValue("warningtime", value);
				OnPropertyChanged("WarningTime");
			}
		}
		#endregion
	
		#region Relationships

		#region 1:N

		/// <summary>
		/// 1:N, 'slakpiinstance_incident_firstresponsebykpi'
		/// </summary>
		[RelationshipSchemaName("slakpiinstance_incident_firstresponsebykpi")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Incident> slakpiinstance_incident_firstresponsebykpi
		{
			get
			{
				return GetRelatedEntities<CrmDataProvider.CRMWebService.Incident>("slakpiinstance_incident_firstresponsebykpi", null);
			}
			set
			{
				OnPropertyChanging("slakpiinstance_incident_firstresponsebykpi");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Incident>("slakpiinstance_incident_firstresponsebykpi", null, value);
				OnPropertyChanged("slakpiinstance_incident_firstresponsebykpi");
			}
		}
		
		/// <summary>
		/// 1:N, 'slakpiinstance_incident_resolvebykpi'
		/// </summary>
		[RelationshipSchemaName("slakpiinstance_incident_resolvebykpi")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Incident> slakpiinstance_incident_resolvebykpi
		{
			get
			{
				return GetRelatedEntities<CrmDataProvider.CRMWebService.Incident>("slakpiinstance_incident_resolvebykpi", null);
			}
			set
			{
				OnPropertyChanging("slakpiinstance_incident_resolvebykpi");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Incident>("slakpiinstance_incident_resolvebykpi", null, value);
				OnPropertyChanged("slakpiinstance_incident_resolvebykpi");
			}
		}
		#endregion

		#region N:1

		/// <summary>
		/// N:1, 'business_unit_slakpiinstance'
		/// </summary>
		[AttributeLogicalName("owningbusinessunit")]
		[RelationshipSchemaName("business_unit_slakpiinstance")]
		public CrmDataProvider.CRMWebService.BusinessUnit business_unit_slakpiinstance
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>("business_unit_slakpiinstance", null);
			}
			set
			{
				OnPropertyChanging("business_unit_slakpiinstance");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>("business_unit_slakpiinstance", null, value);
				OnPropertyChanged("business_unit_slakpiinstance");
			}
		}
		
		/// <summary>
		/// N:1, 'lk_slakpiinstancebase_createdby'
		/// </summary>
		[AttributeLogicalName("createdby")]
		[RelationshipSchemaName("lk_slakpiinstancebase_createdby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_slakpiinstancebase_createdby
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_slakpiinstancebase_createdby", null);
			}
		}
		
		/// <summary>
		/// N:1, 'lk_slakpiinstancebase_createdonbehalfby'
		/// </summary>
		[AttributeLogicalName("createdonbehalfby")]
		[RelationshipSchemaName("lk_slakpiinstancebase_createdonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_slakpiinstancebase_createdonbehalfby
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_slakpiinstancebase_createdonbehalfby", null);
			}
		}
		
		/// <summary>
		/// N:1, 'lk_slakpiinstancebase_modifiedby'
		/// </summary>
		[AttributeLogicalName("modifiedby")]
		[RelationshipSchemaName("lk_slakpiinstancebase_modifiedby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_slakpiinstancebase_modifiedby
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_slakpiinstancebase_modifiedby", null);
			}
		}
		
		/// <summary>
		/// N:1, 'lk_slakpiinstancebase_modifiedonbehalfby'
		/// </summary>
		[AttributeLogicalName("modifiedonbehalfby")]
		[RelationshipSchemaName("lk_slakpiinstancebase_modifiedonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_slakpiinstancebase_modifiedonbehalfby
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("lk_slakpiinstancebase_modifiedonbehalfby", null);
			}
		}
		
		/// <summary>
		/// N:1, 'slakpiinstance_incident'
		/// </summary>
		[AttributeLogicalName("regarding")]
		[RelationshipSchemaName("slakpiinstance_incident")]
		public CrmDataProvider.CRMWebService.Incident slakpiinstance_incident
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.Incident>("slakpiinstance_incident", null);
			}
			set
			{
				OnPropertyChanging("slakpiinstance_incident");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Incident>("slakpiinstance_incident", null, value);
				OnPropertyChanged("slakpiinstance_incident");
			}
		}
		
		/// <summary>
		/// N:1, 'TransactionCurrency_slakpiinstance'
		/// </summary>
		[AttributeLogicalName("transactioncurrencyid")]
		[RelationshipSchemaName("TransactionCurrency_slakpiinstance")]
		public CrmDataProvider.CRMWebService.TransactionCurrency TransactionCurrency_slakpiinstance
		{
			get
			{
				return GetRelatedEntity<CrmDataProvider.CRMWebService.TransactionCurrency>("TransactionCurrency_slakpiinstance", null);
			}
			set
			{
				OnPropertyChanging("TransactionCurrency_slakpiinstance");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.TransactionCurrency>("TransactionCurrency_slakpiinstance", null, value);
				OnPropertyChanged("TransactionCurrency_slakpiinstance");
			}
		}
		#endregion
		#endregion
	}
	#endregion

	#endregion

}
