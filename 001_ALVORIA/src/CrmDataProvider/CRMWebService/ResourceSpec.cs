namespace CrmDataProvider.CRMWebService
{
	
	
	/// <summary>
	/// Defines the specifications required for resources that are required to complete an activity.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("resourcespec")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
	public class ResourceSpec : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		
		public const string EntityLogicalName = "resourcespec";

		public const int EntityTypeCode = 4006;

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

		private void OnPropertyChanged(string propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}

		private void OnPropertyChanging(string propertyName)
		{
			if ((this.PropertyChanging != null))
			{
				PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("businessunitid")]
		public Microsoft.Xrm.Sdk.EntityReference BusinessUnitId
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282468829));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282453079));
				this.SetAttributeValue(dx.ars(-1282468829), value);
				this.OnPropertyChanged(dx.ars(-1282453079));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("constraints")]
		public string Constraints
		{
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282437102));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282436896));
				this.SetAttributeValue(dx.ars(-1282437102), value);
				this.OnPropertyChanged(dx.ars(-1282436896));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdby")]
		public Microsoft.Xrm.Sdk.EntityReference CreatedBy
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282464161));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdon")]
		public System.Nullable<System.DateTime> CreatedOn
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282464209));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdonbehalfby")]
		public Microsoft.Xrm.Sdk.EntityReference CreatedOnBehalfBy
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282464193));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("description")]
		public string Description
		{
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282464508));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282464486));
				this.SetAttributeValue(dx.ars(-1282464508), value);
				this.OnPropertyChanged(dx.ars(-1282464486));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("effortrequired")]
		public System.Nullable<double> EffortRequired
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<double>>(dx.ars(-1282578705));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282578752));
				this.SetAttributeValue(dx.ars(-1282578705), value);
				this.OnPropertyChanged(dx.ars(-1282578752));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("groupobjectid")]
		public System.Nullable<System.Guid> GroupObjectId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282578731));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282578775));
				this.SetAttributeValue(dx.ars(-1282578731), value);
				this.OnPropertyChanged(dx.ars(-1282578775));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedby")]
		public Microsoft.Xrm.Sdk.EntityReference ModifiedBy
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282458938));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedon")]
		public System.Nullable<System.DateTime> ModifiedOn
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282458921));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedonbehalfby")]
		public Microsoft.Xrm.Sdk.EntityReference ModifiedOnBehalfBy
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282458972));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("name")]
		public string Name
		{
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282458947));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282459000));
				this.SetAttributeValue(dx.ars(-1282458947), value);
				this.OnPropertyChanged(dx.ars(-1282459000));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectiveexpression")]
		public string ObjectiveExpression
		{
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282578755));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282578789));
				this.SetAttributeValue(dx.ars(-1282578755), value);
				this.OnPropertyChanged(dx.ars(-1282578789));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objecttypecode")]
		public string ObjectTypeCode
		{
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282470289));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282470336));
				this.SetAttributeValue(dx.ars(-1282470289), value);
				this.OnPropertyChanged(dx.ars(-1282470336));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("organizationid")]
		public Microsoft.Xrm.Sdk.EntityReference OrganizationId
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282454686));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("requiredcount")]
		public System.Nullable<int> RequiredCount
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<int>>(dx.ars(-1282579087));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282579131));
				this.SetAttributeValue(dx.ars(-1282579087), value);
				this.OnPropertyChanged(dx.ars(-1282579131));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("resourcespecid")]
		public System.Nullable<System.Guid> ResourceSpecId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282470755));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282473098));
				this.SetAttributeValue(dx.ars(-1282470755), value);
				if (value != null)
					base.Id = value.Value;
				else
					base.Id = System.Guid.Empty;
				this.OnPropertyChanged(dx.ars(-1282473098));
			}
		}
		
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("resourcespecid")]
		public override System.Guid Id
		{
			get
			{
				return base.Id;
			}
			set
			{
				this.ResourceSpecId = value;
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("samesite")]
		public System.Nullable<bool> SameSite
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<bool>>(dx.ars(-1282579111));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282579160));
				this.SetAttributeValue(dx.ars(-1282579111), value);
				this.OnPropertyChanged(dx.ars(-1282579160));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("versionnumber")]
		public System.Nullable<long> VersionNumber
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<long>>(dx.ars(-1282461175));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("ActivityPartyResourceSpec")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ActivityParty> ActivityPartyResourceSpec
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ActivityParty>(dx.ars(-1282473186), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282473186));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ActivityParty>(dx.ars(-1282473186), null, value);
				this.OnPropertyChanged(dx.ars(-1282473186));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("resource_spec_services")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Service> resource_spec_services
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Service>(dx.ars(-1282579141), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282579141));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Service>(dx.ars(-1282579141), null, value);
				this.OnPropertyChanged(dx.ars(-1282579141));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("ResourceSpec_Annotation")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Annotation> ResourceSpec_Annotation
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Annotation>(dx.ars(-1282468153), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282468153));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Annotation>(dx.ars(-1282468153), null, value);
				this.OnPropertyChanged(dx.ars(-1282468153));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("ResourceSpec_AsyncOperations")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.AsyncOperation> ResourceSpec_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>(dx.ars(-1282444879), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282444879));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>(dx.ars(-1282444879), null, value);
				this.OnPropertyChanged(dx.ars(-1282444879));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("ResourceSpec_BulkDeleteFailures")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.BulkDeleteFailure> ResourceSpec_BulkDeleteFailures
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>(dx.ars(-1282450450), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282450450));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>(dx.ars(-1282450450), null, value);
				this.OnPropertyChanged(dx.ars(-1282450450));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("resourcespec_resources")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Resource> resourcespec_resources
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Resource>(dx.ars(-1282578491), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282578491));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Resource>(dx.ars(-1282578491), null, value);
				this.OnPropertyChanged(dx.ars(-1282578491));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_resourcespec")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UserEntityInstanceData> userentityinstancedata_resourcespec
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>(dx.ars(-1282579180), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282579180));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>(dx.ars(-1282579180), null, value);
				this.OnPropertyChanged(dx.ars(-1282579180));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("business_unit_resource_specs")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("businessunitid")]
		public CrmDataProvider.CRMWebService.BusinessUnit business_unit_resource_specs
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>(dx.ars(-1282430898), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282430898));
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>(dx.ars(-1282430898), null, value);
				this.OnPropertyChanged(dx.ars(-1282430898));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("constraint_based_group_resource_specs")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("groupobjectid")]
		public CrmDataProvider.CRMWebService.ConstraintBasedGroup constraint_based_group_resource_specs
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ConstraintBasedGroup>(dx.ars(-1282436898), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282436898));
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.ConstraintBasedGroup>(dx.ars(-1282436898), null, value);
				this.OnPropertyChanged(dx.ars(-1282436898));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_resourcespec_createdby")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_resourcespec_createdby
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282579006), null);
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_resourcespec_createdonbehalfby")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_resourcespec_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282579038), null);
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_resourcespec_modifiedby")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_resourcespec_modifiedby
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282579062), null);
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_resourcespec_modifiedonbehalfby")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_resourcespec_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282579349), null);
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("organization_resource_specs")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("organizationid")]
		public CrmDataProvider.CRMWebService.Organization organization_resource_specs
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Organization>(dx.ars(-1282488093), null);
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("team_resource_specs")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("groupobjectid")]
		public CrmDataProvider.CRMWebService.Team team_resource_specs
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Team>(dx.ars(-1282579376), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282579376));
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Team>(dx.ars(-1282579376), null, value);
				this.OnPropertyChanged(dx.ars(-1282579376));
			}
		}
	}
}
