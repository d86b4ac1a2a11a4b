#pragma warning disable CS1591

namespace CrmDataProvider.CRMWebService
{
	/// <summary>
	/// Unit: A quantity measurement used in the sales process.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("uom")]
	public class UoM : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Default Constructor.
		/// </summary>
		public UoM() : 
				base(EntityLogicalName)
		{
		}

		/// <summary>
		/// Default entity logical name for <see cref="CrmDataProvider.CRMWebService.UoM"/> entity.
		/// </summary>
		public const string EntityLogicalName = "uom";

		/// <summary>
		/// Default entity type code for <see cref="CrmDataProvider.CRMWebService.UoM"/> entity.
		/// </summary>
		public const int EntityTypeCode = 1055;

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Occurs when a property value is changing.
		/// </summary>
		public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

		/// <summary>
		/// Raises the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The name of the property that was changed.</param>
		private void OnPropertyChanged(string propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Raises the PropertyChanging event.
		/// </summary>
		/// <param name="propertyName">The name of the property that is being changed.</param>
		private void OnPropertyChanging(string propertyName)
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Unique identifier of the base unit for which you wish to create a new unit conversion.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baseuom")]
		public Microsoft.Xrm.Sdk.EntityReference BaseUoM
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282540027));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282540009));
				this.SetAttributeValue(dx.ars(-1282540027), value);
				this.OnPropertyChanged(dx.ars(-1282540009));
			}
		}

		/// <summary>
		/// Shows who created the record.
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
		/// Shows the date and time when the record was created.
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

		/// <summary>
		/// Sequence number of the import that created this record.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("importsequencenumber")]
		public System.Nullable<int> ImportSequenceNumber
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<int>>(dx.ars(-1282458713));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282458750));
				this.SetAttributeValue(dx.ars(-1282458713), value);
				this.OnPropertyChanged(dx.ars(-1282458750));
			}
		}

		/// <summary>
		/// If this check box is selected, it indicates that this unit is selected as the base unit for the associated unit schedule, such as US Units, SI Units (Metric), or Standard time.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("isschedulebaseuom")]
		public System.Nullable<bool> IsScheduleBaseUoM
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<bool>>(dx.ars(-1282539807));
			}
		}

		/// <summary>
		/// Shows who last updated the record.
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
		/// Shows the date and time when the record was last updated.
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
		/// Unique identifier of the delegate user who last modified the record.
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
		/// Type the name of the new unit.
		/// </summary>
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

		/// <summary>
		/// Unique identifier for Organization associated with the entity.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("organizationid")]
		public System.Nullable<System.Guid> OrganizationId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282454686));
			}
		}

		/// <summary>
		/// Date and time that the record was migrated.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("overriddencreatedon")]
		public System.Nullable<System.DateTime> OverriddenCreatedOn
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282459403));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282459437));
				this.SetAttributeValue(dx.ars(-1282459403), value);
				this.OnPropertyChanged(dx.ars(-1282459437));
			}
		}

		/// <summary>
		/// Type the quantity for the new unit.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("quantity")]
		public System.Nullable<decimal> Quantity
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<decimal>>(dx.ars(-1282515465));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282515514));
				this.SetAttributeValue(dx.ars(-1282515465), value);
				this.OnPropertyChanged(dx.ars(-1282515514));
			}
		}

		/// <summary>
		/// Unique identifier for entity instances
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("uomid")]
		public System.Nullable<System.Guid> UoMId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282412149));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282412137));
				this.SetAttributeValue(dx.ars(-1282412149), value);
				if (value.HasValue)
				{
					base.Id = value.Value;
				}
				else
				{
					base.Id = System.Guid.Empty;
				}
				this.OnPropertyChanged(dx.ars(-1282412137));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("uomid")]
		public override System.Guid Id
		{
			get
			{
				return base.Id;
			}
			set
			{
				this.UoMId = value;
			}
		}

		/// <summary>
		/// Unique identifier of the unit group with which the new unit will be associated.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("uomscheduleid")]
		public Microsoft.Xrm.Sdk.EntityReference UoMScheduleId
		{
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282412445));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282412425));
				this.SetAttributeValue(dx.ars(-1282412445), value);
				this.OnPropertyChanged(dx.ars(-1282412425));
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
				return this.GetAttributeValue<System.Nullable<long>>(dx.ars(-1282461175));
			}
		}

		/// <summary>
		/// 1:N, unit_of_measurement_base_unit
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("unit_of_measurement_base_unit", Microsoft.Xrm.Sdk.EntityRole.Referenced)]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UoM> Referencedunit_of_measurement_base_unit
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.UoM>(dx.ars(-1282539783), Microsoft.Xrm.Sdk.EntityRole.Referenced);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282539811));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.UoM>(dx.ars(-1282539783), Microsoft.Xrm.Sdk.EntityRole.Referenced, value);
				this.OnPropertyChanged(dx.ars(-1282539811));
			}
		}

		/// <summary>
		/// 1:N, unit_of_measurement_contract_line_items
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("unit_of_measurement_contract_line_items")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ContractDetail> unit_of_measurement_contract_line_items
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ContractDetail>(dx.ars(-1282410893), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282410893));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ContractDetail>(dx.ars(-1282410893), null, value);
				this.OnPropertyChanged(dx.ars(-1282410893));
			}
		}

		/// <summary>
		/// 1:N, unit_of_measurement_invoice_details
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("unit_of_measurement_invoice_details")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.InvoiceDetail> unit_of_measurement_invoice_details
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.InvoiceDetail>(dx.ars(-1282518690), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282518690));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.InvoiceDetail>(dx.ars(-1282518690), null, value);
				this.OnPropertyChanged(dx.ars(-1282518690));
			}
		}

		/// <summary>
		/// 1:N, unit_of_measurement_opportunity_products
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("unit_of_measurement_opportunity_products")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.OpportunityProduct> unit_of_measurement_opportunity_products
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.OpportunityProduct>(dx.ars(-1282500459), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282500459));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.OpportunityProduct>(dx.ars(-1282500459), null, value);
				this.OnPropertyChanged(dx.ars(-1282500459));
			}
		}

		/// <summary>
		/// 1:N, unit_of_measurement_order_details
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("unit_of_measurement_order_details")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SalesOrderDetail> unit_of_measurement_order_details
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.SalesOrderDetail>(dx.ars(-1282587718), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282587718));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.SalesOrderDetail>(dx.ars(-1282587718), null, value);
				this.OnPropertyChanged(dx.ars(-1282587718));
			}
		}

		/// <summary>
		/// 1:N, unit_of_measurement_product_price_levels
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("unit_of_measurement_product_price_levels")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProductPriceLevel> unit_of_measurement_product_price_levels
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProductPriceLevel>(dx.ars(-1282601464), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282601464));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProductPriceLevel>(dx.ars(-1282601464), null, value);
				this.OnPropertyChanged(dx.ars(-1282601464));
			}
		}

		/// <summary>
		/// 1:N, unit_of_measurement_productassociation
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("unit_of_measurement_productassociation")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProductAssociation> unit_of_measurement_productassociation
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProductAssociation>(dx.ars(-1282602507), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282602507));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProductAssociation>(dx.ars(-1282602507), null, value);
				this.OnPropertyChanged(dx.ars(-1282602507));
			}
		}

		/// <summary>
		/// 1:N, unit_of_measurement_products
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("unit_of_measurement_products")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Product> unit_of_measurement_products
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Product>(dx.ars(-1282602159), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282602159));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Product>(dx.ars(-1282602159), null, value);
				this.OnPropertyChanged(dx.ars(-1282602159));
			}
		}

		/// <summary>
		/// 1:N, unit_of_measurement_quote_details
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("unit_of_measurement_quote_details")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QuoteDetail> unit_of_measurement_quote_details
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QuoteDetail>(dx.ars(-1282600343), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282600343));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.QuoteDetail>(dx.ars(-1282600343), null, value);
				this.OnPropertyChanged(dx.ars(-1282600343));
			}
		}

		/// <summary>
		/// 1:N, UoM_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("UoM_AsyncOperations")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.AsyncOperation> UoM_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>(dx.ars(-1282443895), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282443895));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>(dx.ars(-1282443895), null, value);
				this.OnPropertyChanged(dx.ars(-1282443895));
			}
		}

		/// <summary>
		/// 1:N, UoM_BulkDeleteFailures
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("UoM_BulkDeleteFailures")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.BulkDeleteFailure> UoM_BulkDeleteFailures
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>(dx.ars(-1282451244), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282451244));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>(dx.ars(-1282451244), null, value);
				this.OnPropertyChanged(dx.ars(-1282451244));
			}
		}

		/// <summary>
		/// 1:N, userentityinstancedata_uom
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_uom")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UserEntityInstanceData> userentityinstancedata_uom
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>(dx.ars(-1282539889), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282539889));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>(dx.ars(-1282539889), null, value);
				this.OnPropertyChanged(dx.ars(-1282539889));
			}
		}

		/// <summary>
		/// N:1, lk_uom_createdonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdonbehalfby")]
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_uom_createdonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_uom_createdonbehalfby
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282567844), null);
			}
		}

		/// <summary>
		/// N:1, lk_uom_modifiedonbehalfby
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedonbehalfby")]
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_uom_modifiedonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_uom_modifiedonbehalfby
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282567873), null);
			}
		}

		/// <summary>
		/// N:1, lk_uombase_createdby
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdby")]
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_uombase_createdby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_uombase_createdby
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282567905), null);
			}
		}

		/// <summary>
		/// N:1, lk_uombase_modifiedby
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedby")]
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_uombase_modifiedby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_uombase_modifiedby
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282567686), null);
			}
		}

		/// <summary>
		/// N:1, unit_of_measure_schedule_conversions
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("uomscheduleid")]
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("unit_of_measure_schedule_conversions")]
		public CrmDataProvider.CRMWebService.UoMSchedule unit_of_measure_schedule_conversions
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.UoMSchedule>(dx.ars(-1282540180), null);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282540180));
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.UoMSchedule>(dx.ars(-1282540180), null, value);
				this.OnPropertyChanged(dx.ars(-1282540180));
			}
		}

		/// <summary>
		/// N:1, unit_of_measurement_base_unit
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("baseuom")]
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("unit_of_measurement_base_unit", Microsoft.Xrm.Sdk.EntityRole.Referencing)]
		public CrmDataProvider.CRMWebService.UoM Referencingunit_of_measurement_base_unit
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.UoM>(dx.ars(-1282539783), Microsoft.Xrm.Sdk.EntityRole.Referencing);
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282540197));
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.UoM>(dx.ars(-1282539783), Microsoft.Xrm.Sdk.EntityRole.Referencing, value);
				this.OnPropertyChanged(dx.ars(-1282540197));
			}
		}
	}
}
#pragma warning restore CS1591
