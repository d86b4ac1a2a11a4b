namespace CrmDataProvider.CRMWebService
{
	
	
	/// <summary>
	/// 'MEAP_Organization'.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("meaporganization")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
	public class MEAPOrganization : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		
		public MEAPOrganization() : 
				base(EntityLogicalName)
		{
		}
		
		public const string EntityLogicalName = "meaporganization";
		
		public const int EntityTypeCode = 9108;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		
		private void OnPropertyChanged(string propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void OnPropertyChanging(string propertyName)
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Unique identifier of the user who created the record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdby")]
		public Microsoft.Xrm.Sdk.EntityReference CreatedBy
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282464161));
			}
		}
		
		/// <summary>
		/// Date and time when the record was created.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdon")]
		public System.Nullable<System.DateTime> CreatedOn
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282464209));
			}
		}
		
		/// <summary>
		/// Unique identifier of the delegate user who created the record.
		/// </summary>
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

        /// <summary>
        /// Stores the MEAP end point URL to which messages are dispatched.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("endpointurl")]
		
		public string EndpointURL
		{
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282492263));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282490513));
				this.SetAttributeValue(dx.ars(-1282492263), value);
				this.OnPropertyChanged(dx.ars(-1282490513));
			}
		}

        /// <summary>
        /// Unique identifier for entity instances
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("meaporganizationid")]
		
		public System.Nullable<System.Guid> MEAPOrganizationId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282492025));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282490499));
				this.SetAttributeValue(dx.ars(-1282492025), value);
				if (value.HasValue)
				{
					base.Id = value.Value;
				}
				else
				{
					base.Id = System.Guid.Empty;
				}
				this.OnPropertyChanged(dx.ars(-1282490499));
			}
		}
		
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("meaporganizationid")]
		public override System.Guid Id
		{
			get
			{
				return base.Id;
			}
			set
			{
				this.MEAPOrganizationId = value;
			}
		}

        /// <summary>
        /// Type the MEAP Tenant name of the application
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("meaptenantname")]
		
		public string MEAPTenantName
		{
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282490534));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282490577));
				this.SetAttributeValue(dx.ars(-1282490534), value);
				this.OnPropertyChanged(dx.ars(-1282490577));
			}
		}

        /// <summary>
        /// Unique identifier of the user who modified the record.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedby")]
		public Microsoft.Xrm.Sdk.EntityReference ModifiedBy
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282458938));
			}
		}
		
		/// <summary>
		/// Date and time when the record was modified.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedon")]
		public System.Nullable<System.DateTime> ModifiedOn
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282458921));
			}
		}
		
		/// <summary>
		/// Unique identifier of the delegate user who modified the record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedonbehalfby")]
		public Microsoft.Xrm.Sdk.EntityReference ModifiedOnBehalfBy
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282458972));
			}
		}
		
		/// <summary>
		/// Unique identifier of the organization associated with the entity.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("organizationid")]
		public Microsoft.Xrm.Sdk.EntityReference OrganizationId
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282454686));
			}
		}
		
		/// <summary>
		/// Status of the MEAP Organization
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("statecode")]
		public MEAPOrganizationState? StateCode
		{
			get
			{
				Microsoft.Xrm.Sdk.OptionSetValue value = this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282458565));
				if ((value == null))
				{
					return default(MEAPOrganizationState?);
				}
				else
				{
					return ((MEAPOrganizationState)(System.Enum.ToObject(typeof(MEAPOrganizationState), value.Value)));
				}
			}
		}
		
		/// <summary>
		/// Reason for the status of the MEAP Organization
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("statuscode")]
		public Microsoft.Xrm.Sdk.OptionSetValue StatusCode
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282458613));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282458600));
				this.SetAttributeValue(dx.ars(-1282458613), value);
				this.OnPropertyChanged(dx.ars(-1282458600));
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
				return this.GetAttributeValue<System.Nullable<int>>(dx.ars(-1282460695));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282460727));
				this.SetAttributeValue(dx.ars(-1282460695), value);
				this.OnPropertyChanged(dx.ars(-1282460727));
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
				return this.GetAttributeValue<System.Nullable<int>>(dx.ars(-1282461111));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282461143));
				this.SetAttributeValue(dx.ars(-1282461111), value);
				this.OnPropertyChanged(dx.ars(-1282461143));
			}
		}

        /// <summary>
        /// 1:N, lk_meapmonitored_meaporganizationid</summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_meapmonitored_meaporganizationid")]
		public System.Collections.Generic.IEnumerable<MEAPMonitored> lk_meapmonitored_meaporganizationid
		{
			get
			{
				return this.GetRelatedEntities<MEAPMonitored>(dx.ars(-1282492374), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282492374));
				this.SetRelatedEntities<MEAPMonitored>(dx.ars(-1282492374), null, value);
				this.OnPropertyChanged(dx.ars(-1282492374));
			}
		}

        /// <summary>
        /// N:1, lk_meaporganization_createdby</summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_meaporganization_createdby")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_meaporganization_createdby
		{
			get
			{
				return this.GetRelatedEntity<SystemUser>(dx.ars(-1282490624), null);
			}
		}
		
		/// <summary>
		/// N:1, lk_meaporganization_createdonbehalfby</summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_meaporganization_createdonbehalfby")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_meaporganization_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntity<SystemUser>(dx.ars(-1282490396), null);
			}
		}
		
		/// <summary>
		/// N:1, lk_meaporganization_modifiedby</summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_meaporganization_modifiedby")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_meaporganization_modifiedby
		{
			get
			{
				return this.GetRelatedEntity<SystemUser>(dx.ars(-1282490416), null);
			}
		}
		
		/// <summary>
		/// N:1, lk_meaporganization_modifiedonbehalfby</summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_meaporganization_modifiedonbehalfby")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_meaporganization_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntity<SystemUser>(dx.ars(-1282490443), null);
			}
		}
		
		/// <summary>
		/// N:1, lk_meaporganization_organizationid</summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_meaporganization_organizationid")]
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("organizationid")]
		public CrmDataProvider.CRMWebService.Organization lk_meaporganization_organizationid
		{
			get
			{
				return this.GetRelatedEntity<Organization>(dx.ars(-1282490778), null);
			}
		}
	}
}
