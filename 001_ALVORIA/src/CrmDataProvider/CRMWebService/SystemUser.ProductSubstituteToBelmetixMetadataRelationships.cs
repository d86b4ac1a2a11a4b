namespace CrmDataProvider.CRMWebService
{
	/// <summary>
	/// Person with access to the Microsoft CRM system and who owns objects in the Microsoft CRM database.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("systemuser")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
	public partial class SystemUser : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// 1:N, 
		/// Lookup_ProductSubstitute_ModifiedBy
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_ProductSubstitute_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProductSubstitute> lk_ProductSubstitute_modifiedby
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProductSubstitute>("lk_ProductSubstitute_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_ProductSubstitute_modifiedby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProductSubstitute>("lk_ProductSubstitute_modifiedby", null, value);
				this.OnPropertyChanged("lk_ProductSubstitute_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// Lookup_ProductSubstitute_ModifiedOnBehalfBy
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_ProductSubstitute_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProductSubstitute> lk_ProductSubstitute_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProductSubstitute>("lk_ProductSubstitute_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_ProductSubstitute_modifiedonbehalfby");
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProductSubstitute>("lk_ProductSubstitute_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_ProductSubstitute_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetix_key_createdby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_key_createdby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetix_key> lk_alvoria_belmetix_key_createdby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetix_key>("lk_alvoria_belmetix_key_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetix_key_createdby");
				this.SetRelatedEntities<alvoria_belmetix_key>("lk_alvoria_belmetix_key_createdby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetix_key_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetix_key_createdonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_key_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetix_key> lk_alvoria_belmetix_key_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetix_key>("lk_alvoria_belmetix_key_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetix_key_createdonbehalfby");
				this.SetRelatedEntities<alvoria_belmetix_key>("lk_alvoria_belmetix_key_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetix_key_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetix_key_modifiedby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_key_modifiedby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetix_key> lk_alvoria_belmetix_key_modifiedby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetix_key>("lk_alvoria_belmetix_key_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetix_key_modifiedby");
				this.SetRelatedEntities<alvoria_belmetix_key>("lk_alvoria_belmetix_key_modifiedby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetix_key_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetix_key_modifiedonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_key_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetix_key> lk_alvoria_belmetix_key_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetix_key>("lk_alvoria_belmetix_key_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetix_key_modifiedonbehalfby");
				this.SetRelatedEntities<alvoria_belmetix_key>("lk_alvoria_belmetix_key_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetix_key_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetix_scheduler_createdby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_scheduler_createdby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetix_scheduler> lk_alvoria_belmetix_scheduler_createdby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetix_scheduler>("lk_alvoria_belmetix_scheduler_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetix_scheduler_createdby");
				this.SetRelatedEntities<alvoria_belmetix_scheduler>("lk_alvoria_belmetix_scheduler_createdby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetix_scheduler_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetix_scheduler_createdonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_scheduler_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetix_scheduler> lk_alvoria_belmetix_scheduler_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetix_scheduler>("lk_alvoria_belmetix_scheduler_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetix_scheduler_createdonbehalfby");
				this.SetRelatedEntities<alvoria_belmetix_scheduler>("lk_alvoria_belmetix_scheduler_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetix_scheduler_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetix_scheduler_modifiedby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_scheduler_modifiedby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetix_scheduler> lk_alvoria_belmetix_scheduler_modifiedby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetix_scheduler>("lk_alvoria_belmetix_scheduler_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetix_scheduler_modifiedby");
				this.SetRelatedEntities<alvoria_belmetix_scheduler>("lk_alvoria_belmetix_scheduler_modifiedby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetix_scheduler_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetix_scheduler_modifiedonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_scheduler_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetix_scheduler> lk_alvoria_belmetix_scheduler_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetix_scheduler>("lk_alvoria_belmetix_scheduler_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetix_scheduler_modifiedonbehalfby");
				this.SetRelatedEntities<alvoria_belmetix_scheduler>("lk_alvoria_belmetix_scheduler_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetix_scheduler_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetix_settings_createdby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_settings_createdby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetix_settings> lk_alvoria_belmetix_settings_createdby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetix_settings>("lk_alvoria_belmetix_settings_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetix_settings_createdby");
				this.SetRelatedEntities<alvoria_belmetix_settings>("lk_alvoria_belmetix_settings_createdby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetix_settings_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetix_settings_createdonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_settings_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetix_settings> lk_alvoria_belmetix_settings_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetix_settings>("lk_alvoria_belmetix_settings_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetix_settings_createdonbehalfby");
				this.SetRelatedEntities<alvoria_belmetix_settings>("lk_alvoria_belmetix_settings_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetix_settings_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetix_settings_modifiedby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_settings_modifiedby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetix_settings> lk_alvoria_belmetix_settings_modifiedby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetix_settings>("lk_alvoria_belmetix_settings_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetix_settings_modifiedby");
				this.SetRelatedEntities<alvoria_belmetix_settings>("lk_alvoria_belmetix_settings_modifiedby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetix_settings_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetix_settings_modifiedonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetix_settings_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetix_settings> lk_alvoria_belmetix_settings_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetix_settings>("lk_alvoria_belmetix_settings_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetix_settings_modifiedonbehalfby");
				this.SetRelatedEntities<alvoria_belmetix_settings>("lk_alvoria_belmetix_settings_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetix_settings_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetixcom_debug_createdby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixcom_debug_createdby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetixcom_debug> lk_alvoria_belmetixcom_debug_createdby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetixcom_debug>("lk_alvoria_belmetixcom_debug_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetixcom_debug_createdby");
				this.SetRelatedEntities<alvoria_belmetixcom_debug>("lk_alvoria_belmetixcom_debug_createdby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixcom_debug_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetixcom_debug_createdonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixcom_debug_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetixcom_debug> lk_alvoria_belmetixcom_debug_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetixcom_debug>("lk_alvoria_belmetixcom_debug_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetixcom_debug_createdonbehalfby");
				this.SetRelatedEntities<alvoria_belmetixcom_debug>("lk_alvoria_belmetixcom_debug_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixcom_debug_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetixcom_debug_modifiedby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixcom_debug_modifiedby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetixcom_debug> lk_alvoria_belmetixcom_debug_modifiedby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetixcom_debug>("lk_alvoria_belmetixcom_debug_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetixcom_debug_modifiedby");
				this.SetRelatedEntities<alvoria_belmetixcom_debug>("lk_alvoria_belmetixcom_debug_modifiedby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixcom_debug_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetixcom_debug_modifiedonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixcom_debug_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetixcom_debug> lk_alvoria_belmetixcom_debug_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetixcom_debug>("lk_alvoria_belmetixcom_debug_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetixcom_debug_modifiedonbehalfby");
				this.SetRelatedEntities<alvoria_belmetixcom_debug>("lk_alvoria_belmetixcom_debug_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixcom_debug_modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetixcommetadata_createdby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixcommetadata_createdby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetixcommetadata> lk_alvoria_belmetixcommetadata_createdby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetixcommetadata>("lk_alvoria_belmetixcommetadata_createdby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetixcommetadata_createdby");
				this.SetRelatedEntities<alvoria_belmetixcommetadata>("lk_alvoria_belmetixcommetadata_createdby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixcommetadata_createdby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetixcommetadata_createdonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixcommetadata_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetixcommetadata> lk_alvoria_belmetixcommetadata_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetixcommetadata>("lk_alvoria_belmetixcommetadata_createdonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetixcommetadata_createdonbehalfby");
				this.SetRelatedEntities<alvoria_belmetixcommetadata>("lk_alvoria_belmetixcommetadata_createdonbehalfby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixcommetadata_createdonbehalfby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetixcommetadata_modifiedby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixcommetadata_modifiedby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetixcommetadata> lk_alvoria_belmetixcommetadata_modifiedby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetixcommetadata>("lk_alvoria_belmetixcommetadata_modifiedby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetixcommetadata_modifiedby");
				this.SetRelatedEntities<alvoria_belmetixcommetadata>("lk_alvoria_belmetixcommetadata_modifiedby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixcommetadata_modifiedby");
			}
		}
		
		/// <summary>
		/// 1:N, 
		/// lk_alvoria_belmetixcommetadata_modifiedonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_alvoria_belmetixcommetadata_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<alvoria_belmetixcommetadata> lk_alvoria_belmetixcommetadata_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntities<alvoria_belmetixcommetadata>("lk_alvoria_belmetixcommetadata_modifiedonbehalfby", null);
			}
			set
			{
				this.OnPropertyChanging("lk_alvoria_belmetixcommetadata_modifiedonbehalfby");
				this.SetRelatedEntities<alvoria_belmetixcommetadata>("lk_alvoria_belmetixcommetadata_modifiedonbehalfby", null, value);
				this.OnPropertyChanged("lk_alvoria_belmetixcommetadata_modifiedonbehalfby");
			}
		}
	}
}
