namespace CrmDataProvider.CRMWebService
{
	
	
	/// <summary>
	/// 'Resource'.<br />
	/// Schedulable unit.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("resource")]
	[System.Runtime.Serialization.DataContractAttribute()]
	public class Resource : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		
		public const string EntityLogicalName = "resource";
		
		public const int EntityTypeCode = 4002;
		
		#region Attributes
		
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
		
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("calendarid")]
		public System.Nullable<System.Guid> CalendarId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282453118));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282453101));
				this.SetAttributeValue(dx.ars(-1282453118), value);
				this.OnPropertyChanged(dx.ars(-1282453101));
			}
		}
		
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("displayinserviceviews")]
		public System.Nullable<bool> DisplayInServiceViews
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<bool>>(dx.ars(-1282538248));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282538284));
				this.SetAttributeValue(dx.ars(-1282538248), value);
				this.OnPropertyChanged(dx.ars(-1282538284));
			}
		}
		
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("entityimage")]
		public byte[] EntityImage
		{
			get
			{
				return this.GetAttributeValue<byte[]>(dx.ars(-1282458768));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282458810));
				this.SetAttributeValue(dx.ars(-1282458768), value);
				this.OnPropertyChanged(dx.ars(-1282458810));
			}
		}
		
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("entityimage_timestamp")]
		public System.Nullable<long> EntityImage_Timestamp
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<long>>(dx.ars(-1282458796));
			}
		}
		
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("entityimage_url")]
		public string EntityImage_URL
		{
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282458832));
			}
		}
		
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("entityimageid")]
		public System.Nullable<System.Guid> EntityImageId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282458870));
			}
		}
		
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("isdisabled")]
		public System.Nullable<bool> IsDisabled
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<bool>>(dx.ars(-1282453370));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282538348));
				this.SetAttributeValue(dx.ars(-1282453370), value);
				this.OnPropertyChanged(dx.ars(-1282538348));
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
		
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("resourceid")]
		public System.Nullable<System.Guid> ResourceId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282578627));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282578670));
				this.SetAttributeValue(dx.ars(-1282578627), value);
				if ((value.HasValue == true))
				{
					base.Id = value.Value;
				}
				else
				{
					base.Id = System.Guid.Empty;
				}
				this.OnPropertyChanged(dx.ars(-1282578670));
			}
		}
		
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("resourceid")]
		public override System.Guid Id
		{
			get
			{
				return base.Id;
			}
			set
			{
				this.ResourceId = new System.Nullable<System.Guid>(value);
			}
		}
		
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("siteid")]
		public Microsoft.Xrm.Sdk.EntityReference SiteId
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282532507));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282532490));
				this.SetAttributeValue(dx.ars(-1282532507), value);
				this.OnPropertyChanged(dx.ars(-1282532490));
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
		
		#endregion
		
		#region Relationships
		
		/// <summary>
		/// 1:N, 'Resource_AsyncOperations'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Resource_AsyncOperations")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.AsyncOperation> Resource_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>(dx.ars(-1282444814), default(Microsoft.Xrm.Sdk.EntityRole?));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282444814));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>(dx.ars(-1282444814), null, value);
				this.OnPropertyChanged(dx.ars(-1282444814));
			}
		}
		
		/// <summary>
		/// 1:N, 'Resource_BulkDeleteFailures'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Resource_BulkDeleteFailures")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.BulkDeleteFailure> Resource_BulkDeleteFailures
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>(dx.ars(-1282450655), default(Microsoft.Xrm.Sdk.EntityRole?));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282450655));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>(dx.ars(-1282450655), null, value);
				this.OnPropertyChanged(dx.ars(-1282450655));
			}
		}
		
		/// <summary>
		/// 1:N, 'userentityinstancedata_resource'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_resource")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UserEntityInstanceData> userentityinstancedata_resource
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>(dx.ars(-1282578461), default(Microsoft.Xrm.Sdk.EntityRole?));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282578461));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>(dx.ars(-1282578461), null, value);
				this.OnPropertyChanged(dx.ars(-1282578461));
			}
		}
		
		/// <summary>
		/// N:1, 'business_unit_resources'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("business_unit_resources"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("businessunitid")]
		public CrmDataProvider.CRMWebService.BusinessUnit business_unit_resources
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>(dx.ars(-1282430931), default(Microsoft.Xrm.Sdk.EntityRole?));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282430931));
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>(dx.ars(-1282430931), null, value);
				this.OnPropertyChanged(dx.ars(-1282430931));
			}
		}
		
		/// <summary>
		/// N:1, 'equipment_resources'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("equipment_resources"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("resourceid")]
		public CrmDataProvider.CRMWebService.Equipment equipment_resources
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Equipment>(dx.ars(-1282532376), default(Microsoft.Xrm.Sdk.EntityRole?));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282532376));
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Equipment>(dx.ars(-1282532376), null, value);
				this.OnPropertyChanged(dx.ars(-1282532376));
			}
		}
		
		/// <summary>
		/// N:1, 'organization_resources'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("organization_resources"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("organizationid")]
		public CrmDataProvider.CRMWebService.Organization organization_resources
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Organization>(dx.ars(-1282488127), default(Microsoft.Xrm.Sdk.EntityRole?));
			}
		}
		
		/// <summary>
		/// N:1, 'resourcespec_resources'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("resourcespec_resources"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("resourceid")]
		public CrmDataProvider.CRMWebService.ResourceSpec resourcespec_resources
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ResourceSpec>(dx.ars(-1282578491), default(Microsoft.Xrm.Sdk.EntityRole?));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282578491));
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.ResourceSpec>(dx.ars(-1282578491), null, value);
				this.OnPropertyChanged(dx.ars(-1282578491));
			}
		}
		
		/// <summary>
		/// N:1, 'site_resources'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("site_resources"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("siteid")]
		public CrmDataProvider.CRMWebService.Site site_resources
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Site>(dx.ars(-1282578522), default(Microsoft.Xrm.Sdk.EntityRole?));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282578522));
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Site>(dx.ars(-1282578522), null, value);
				this.OnPropertyChanged(dx.ars(-1282578522));
			}
		}
		
		/// <summary>
		/// N:1, 'systemuser_resources'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("systemuser_resources"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("resourceid")]
		public CrmDataProvider.CRMWebService.SystemUser systemuser_resources
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282578501), default(Microsoft.Xrm.Sdk.EntityRole?));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282578501));
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282578501), null, value);
				this.OnPropertyChanged(dx.ars(-1282578501));
			}
		}
		
		#endregion

		#region Events
		
		/// <summary>
		/// Occurs when the field has been modified.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Occurs when the field is being modified.
		/// </summary>
		public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		
		/// <summary>
		/// Raises the event when the field has been modified.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Raises the event when the field is being modified.
		/// </summary>
		private void OnPropertyChanging(string propertyName)
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
			}
		}
		#endregion
	}
}
