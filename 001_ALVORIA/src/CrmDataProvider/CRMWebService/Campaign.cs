namespace CrmDataProvider.CRMWebService
{
	[System.Runtime.Serialization.DataContractAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("campaign")]
	public class Campaign : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		public const string EntityLogicalName = "campaign";
		public const int EntityTypeCode = 4400;
        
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
		/// Occurs when a property value changes.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
		/// <summary>
		/// Occurs when a property value is changing.
		/// </summary>
		public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("actualend")]
		public System.Nullable<System.DateTime> ActualEnd
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282472339));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282472323));
				this.SetAttributeValue(dx.ars(-1282472339), value);
				this.OnPropertyChanged(dx.ars(-1282472323));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("actualstart")]
		public System.Nullable<System.DateTime> ActualStart
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282472371));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282472413));
				this.SetAttributeValue(dx.ars(-1282472371), value);
				this.OnPropertyChanged(dx.ars(-1282472413));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("budgetedcost")]
		public Microsoft.Xrm.Sdk.Money BudgetedCost
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.Money>(dx.ars(-1282426611));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282426400));
				this.SetAttributeValue(dx.ars(-1282426611), value);
				this.OnPropertyChanged(dx.ars(-1282426400));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("budgetedcost_base")]
		public Microsoft.Xrm.Sdk.Money BudgetedCost_Base
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.Money>(dx.ars(-1282426377));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("campaignid")]
		public System.Nullable<System.Guid> CampaignId
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282426417));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282426404));
				this.SetAttributeValue(dx.ars(-1282426417), value);
				if (value.HasValue)
				{
					base.Id = value.Value;
				}
				else
				{
					base.Id = System.Guid.Empty;
				}
				this.OnPropertyChanged(dx.ars(-1282426404));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalName("campaignid")]
		public override System.Guid Id
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return base.Id;
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.CampaignId = value;
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("codename")]
		public string CodeName
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282426451));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282426436));
				this.SetAttributeValue(dx.ars(-1282426451), value);
				this.OnPropertyChanged(dx.ars(-1282426436));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("createdby")]
		public Microsoft.Xrm.Sdk.EntityReference CreatedBy
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282464161));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("createdon")]
		public System.Nullable<System.DateTime> CreatedOn
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282464209));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("createdonbehalfby")]
		public Microsoft.Xrm.Sdk.EntityReference CreatedOnBehalfBy
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282464193));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("description")]
		public string Description
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282464508));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282464486));
				this.SetAttributeValue(dx.ars(-1282464508), value);
				this.OnPropertyChanged(dx.ars(-1282464486));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("entityimage")]
		public byte[] EntityImage
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<byte[]>(dx.ars(-1282458768));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282458810));
				this.SetAttributeValue(dx.ars(-1282458768), value);
				this.OnPropertyChanged(dx.ars(-1282458810));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("entityimage_timestamp")]
		public System.Nullable<long> EntityImage_Timestamp
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<long>>(dx.ars(-1282458796));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("entityimage_url")]
		public string EntityImage_URL
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282458832));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("entityimageid")]
		public System.Nullable<System.Guid> EntityImageId
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282458870));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("exchangerate")]
		public System.Nullable<decimal> ExchangeRate
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<decimal>>(dx.ars(-1282458850));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("expectedresponse")]
		public System.Nullable<int> ExpectedResponse
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<int>>(dx.ars(-1282426481));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282426778));
				this.SetAttributeValue(dx.ars(-1282426481), value);
				this.OnPropertyChanged(dx.ars(-1282426778));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("expectedrevenue")]
		public Microsoft.Xrm.Sdk.Money ExpectedRevenue
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.Money>(dx.ars(-1282426759));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282426797));
				this.SetAttributeValue(dx.ars(-1282426759), value);
				this.OnPropertyChanged(dx.ars(-1282426797));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("expectedrevenue_base")]
		public Microsoft.Xrm.Sdk.Money ExpectedRevenue_Base
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.Money>(dx.ars(-1282426843));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("importsequencenumber")]
		public System.Nullable<int> ImportSequenceNumber
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<int>>(dx.ars(-1282458713));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282458750));
				this.SetAttributeValue(dx.ars(-1282458713), value);
				this.OnPropertyChanged(dx.ars(-1282458750));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("istemplate")]
		public System.Nullable<bool> IsTemplate
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<bool>>(dx.ars(-1282426880));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282426863));
				this.SetAttributeValue(dx.ars(-1282426880), value);
				this.OnPropertyChanged(dx.ars(-1282426863));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("message")]
		public string Message
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282448665));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282426650));
				this.SetAttributeValue(dx.ars(-1282448665), value);
				this.OnPropertyChanged(dx.ars(-1282426650));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("modifiedby")]
		public Microsoft.Xrm.Sdk.EntityReference ModifiedBy
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282458938));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("modifiedon")]
		public System.Nullable<System.DateTime> ModifiedOn
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282458921));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("modifiedonbehalfby")]
		public Microsoft.Xrm.Sdk.EntityReference ModifiedOnBehalfBy
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282458972));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("name")]
		public string Name
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282458947));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282459000));
				this.SetAttributeValue(dx.ars(-1282458947), value);
				this.OnPropertyChanged(dx.ars(-1282459000));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("objective")]
		public string Objective
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282426640));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282426688));
				this.SetAttributeValue(dx.ars(-1282426640), value);
				this.OnPropertyChanged(dx.ars(-1282426688));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("othercost")]
		public Microsoft.Xrm.Sdk.Money OtherCost
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.Money>(dx.ars(-1282426672));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282426720));
				this.SetAttributeValue(dx.ars(-1282426672), value);
				this.OnPropertyChanged(dx.ars(-1282426720));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("othercost_base")]
		public Microsoft.Xrm.Sdk.Money OtherCost_Base
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.Money>(dx.ars(-1282426704));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("overriddencreatedon")]
		public System.Nullable<System.DateTime> OverriddenCreatedOn
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282459403));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282459437));
				this.SetAttributeValue(dx.ars(-1282459403), value);
				this.OnPropertyChanged(dx.ars(-1282459437));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("ownerid")]
		public Microsoft.Xrm.Sdk.EntityReference OwnerId
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282459479));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282459461));
				this.SetAttributeValue(dx.ars(-1282459479), value);
				this.OnPropertyChanged(dx.ars(-1282459461));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("owningbusinessunit")]
		public Microsoft.Xrm.Sdk.EntityReference OwningBusinessUnit
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282457747));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("owningteam")]
		public Microsoft.Xrm.Sdk.EntityReference OwningTeam
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282457782));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("owninguser")]
		public Microsoft.Xrm.Sdk.EntityReference OwningUser
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282457765));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("pricelistid")]
		public Microsoft.Xrm.Sdk.EntityReference PriceListId
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282426747));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282426725));
				this.SetAttributeValue(dx.ars(-1282426747), value);
				this.OnPropertyChanged(dx.ars(-1282426725));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("processid")]
		public System.Nullable<System.Guid> ProcessId
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282458342));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282458134));
				this.SetAttributeValue(dx.ars(-1282458342), value);
				this.OnPropertyChanged(dx.ars(-1282458134));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("promotioncodename")]
		public string PromotionCodeName
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282424983));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425023));
				this.SetAttributeValue(dx.ars(-1282424983), value);
				this.OnPropertyChanged(dx.ars(-1282425023));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("proposedend")]
		public System.Nullable<System.DateTime> ProposedEnd
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282424999));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425041));
				this.SetAttributeValue(dx.ars(-1282424999), value);
				this.OnPropertyChanged(dx.ars(-1282425041));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("proposedstart")]
		public System.Nullable<System.DateTime> ProposedStart
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282425027));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425071));
				this.SetAttributeValue(dx.ars(-1282425027), value);
				this.OnPropertyChanged(dx.ars(-1282425071));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("stageid")]
		public System.Nullable<System.Guid> StageId
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282458529));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282458583));
				this.SetAttributeValue(dx.ars(-1282458529), value);
				this.OnPropertyChanged(dx.ars(-1282458583));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("statecode")]
		public CampaignState? StateCode
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				Microsoft.Xrm.Sdk.OptionSetValue value = this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282458565));
				if ((value != null))
				{
					return ((CampaignState)(System.Enum.ToObject(typeof(CampaignState), value.Value)));
				}
				else
				{
					return null;
				}
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("statuscode")]
		public Microsoft.Xrm.Sdk.OptionSetValue StatusCode
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282458613));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282458600));
				this.SetAttributeValue(dx.ars(-1282458613), value);
				this.OnPropertyChanged(dx.ars(-1282458600));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("timezoneruleversionnumber")]
		public System.Nullable<int> TimeZoneRuleVersionNumber
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<int>>(dx.ars(-1282460695));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282460727));
				this.SetAttributeValue(dx.ars(-1282460695), value);
				this.OnPropertyChanged(dx.ars(-1282460727));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("totalactualcost")]
		public Microsoft.Xrm.Sdk.Money TotalActualCost
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.Money>(dx.ars(-1282424859));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("totalactualcost_base")]
		public Microsoft.Xrm.Sdk.Money TotalActualCost_Base
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.Money>(dx.ars(-1282424833));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("totalcampaignactivityactualcost")]
		public Microsoft.Xrm.Sdk.Money TotalCampaignActivityActualCost
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.Money>(dx.ars(-1282424870));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("totalcampaignactivityactualcost_base")]
		public Microsoft.Xrm.Sdk.Money TotalCampaignActivityActualCost_Base
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.Money>(dx.ars(-1282424900));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("transactioncurrencyid")]
		public Microsoft.Xrm.Sdk.EntityReference TransactionCurrencyId
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282460759));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282460795));
				this.SetAttributeValue(dx.ars(-1282460759), value);
				this.OnPropertyChanged(dx.ars(-1282460795));
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalName("traversedpath")]
		public string TraversedPath
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282461087));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282461067));
				this.SetAttributeValue(dx.ars(-1282461087), value);
				this.OnPropertyChanged(dx.ars(-1282461067));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("typecode")]
		public Microsoft.Xrm.Sdk.OptionSetValue TypeCode
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282425237));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425222));
				this.SetAttributeValue(dx.ars(-1282425237), value);
				this.OnPropertyChanged(dx.ars(-1282425222));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("utcconversiontimezonecode")]
		public System.Nullable<int> UTCConversionTimeZoneCode
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<int>>(dx.ars(-1282461111));
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282461143));
				this.SetAttributeValue(dx.ars(-1282461111), value);
				this.OnPropertyChanged(dx.ars(-1282461143));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("versionnumber")]
		public System.Nullable<long> VersionNumber
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetAttributeValue<System.Nullable<long>>(dx.ars(-1282461175));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaign_activity_parties")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ActivityParty> campaign_activity_parties
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ActivityParty>(dx.ars(-1282473367), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282473367));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ActivityParty>(dx.ars(-1282473367), null, value);
				this.OnPropertyChanged(dx.ars(-1282473367));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_ActivityPointers")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ActivityPointer> Campaign_ActivityPointers
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ActivityPointer>(dx.ars(-1282467688), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282467688));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ActivityPointer>(dx.ars(-1282467688), null, value);
				this.OnPropertyChanged(dx.ars(-1282467688));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_Annotation")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Annotation> Campaign_Annotation
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Annotation>(dx.ars(-1282468876), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282468876));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Annotation>(dx.ars(-1282468876), null, value);
				this.OnPropertyChanged(dx.ars(-1282468876));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_Appointments")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Appointment> Campaign_Appointments
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Appointment>(dx.ars(-1282445699), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282445699));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Appointment>(dx.ars(-1282445699), null, value);
				this.OnPropertyChanged(dx.ars(-1282445699));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_AsyncOperations")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.AsyncOperation> Campaign_AsyncOperations
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>(dx.ars(-1282447619), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282447619));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>(dx.ars(-1282447619), null, value);
				this.OnPropertyChanged(dx.ars(-1282447619));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_BulkDeleteFailures")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.BulkDeleteFailure> Campaign_BulkDeleteFailures
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>(dx.ars(-1282453581), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282453581));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>(dx.ars(-1282453581), null, value);
				this.OnPropertyChanged(dx.ars(-1282453581));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_CampaignActivities")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.CampaignActivity> Campaign_CampaignActivities
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.CampaignActivity>(dx.ars(-1282425275), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425275));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.CampaignActivity>(dx.ars(-1282425275), null, value);
				this.OnPropertyChanged(dx.ars(-1282425275));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_CampaignResponses")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.CampaignResponse> Campaign_CampaignResponses
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.CampaignResponse>(dx.ars(-1282425301), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425301));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.CampaignResponse>(dx.ars(-1282425301), null, value);
				this.OnPropertyChanged(dx.ars(-1282425301));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaign_connections1")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Connection> campaign_connections1
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Connection>(dx.ars(-1282425336), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425336));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Connection>(dx.ars(-1282425336), null, value);
				this.OnPropertyChanged(dx.ars(-1282425336));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaign_connections2")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Connection> campaign_connections2
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Connection>(dx.ars(-1282425116), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425116));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Connection>(dx.ars(-1282425116), null, value);
				this.OnPropertyChanged(dx.ars(-1282425116));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_DuplicateBaseRecord")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRecord> Campaign_DuplicateBaseRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRecord>(dx.ars(-1282425152), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425152));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRecord>(dx.ars(-1282425152), null, value);
				this.OnPropertyChanged(dx.ars(-1282425152));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_DuplicateMatchingRecord")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRecord> Campaign_DuplicateMatchingRecord
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRecord>(dx.ars(-1282425177), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425177));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRecord>(dx.ars(-1282425177), null, value);
				this.OnPropertyChanged(dx.ars(-1282425177));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_Emails")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Email> Campaign_Emails
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Email>(dx.ars(-1282425202), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425202));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Email>(dx.ars(-1282425202), null, value);
				this.OnPropertyChanged(dx.ars(-1282425202));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_Faxes")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Fax> Campaign_Faxes
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Fax>(dx.ars(-1282425504), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425504));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Fax>(dx.ars(-1282425504), null, value);
				this.OnPropertyChanged(dx.ars(-1282425504));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaign_leads")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Lead> campaign_leads
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Lead>(dx.ars(-1282425483), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425483));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Lead>(dx.ars(-1282425483), null, value);
				this.OnPropertyChanged(dx.ars(-1282425483));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_Letters")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Letter> Campaign_Letters
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Letter>(dx.ars(-1282425522), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425522));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Letter>(dx.ars(-1282425522), null, value);
				this.OnPropertyChanged(dx.ars(-1282425522));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaign_opportunities")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Opportunity> campaign_opportunities
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Opportunity>(dx.ars(-1282425567), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425567));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Opportunity>(dx.ars(-1282425567), null, value);
				this.OnPropertyChanged(dx.ars(-1282425567));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaign_orders")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SalesOrder> campaign_orders
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.SalesOrder>(dx.ars(-1282425598), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425598));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.SalesOrder>(dx.ars(-1282425598), null, value);
				this.OnPropertyChanged(dx.ars(-1282425598));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_Phonecalls")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PhoneCall> Campaign_Phonecalls
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PhoneCall>(dx.ars(-1282425580), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425580));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PhoneCall>(dx.ars(-1282425580), null, value);
				this.OnPropertyChanged(dx.ars(-1282425580));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaign_principalobjectattributeaccess")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess> campaign_principalobjectattributeaccess
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess>(dx.ars(-1282425358), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425358));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess>(dx.ars(-1282425358), null, value);
				this.OnPropertyChanged(dx.ars(-1282425358));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_ProcessSessions")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessSession> Campaign_ProcessSessions
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282425380), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425380));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282425380), null, value);
				this.OnPropertyChanged(dx.ars(-1282425380));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaign_quotes")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Quote> campaign_quotes
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Quote>(dx.ars(-1282425409), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425409));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Quote>(dx.ars(-1282425409), null, value);
				this.OnPropertyChanged(dx.ars(-1282425409));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_RecurringAppointmentMasters")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.RecurringAppointmentMaster> Campaign_RecurringAppointmentMasters
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.RecurringAppointmentMaster>(dx.ars(-1282425455), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425455));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.RecurringAppointmentMaster>(dx.ars(-1282425455), null, value);
				this.OnPropertyChanged(dx.ars(-1282425455));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_ServiceAppointments")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ServiceAppointment> Campaign_ServiceAppointments
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ServiceAppointment>(dx.ars(-1282425732), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425732));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.ServiceAppointment>(dx.ars(-1282425732), null, value);
				this.OnPropertyChanged(dx.ars(-1282425732));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("Campaign_Tasks")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Task> Campaign_Tasks
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Task>(dx.ars(-1282425821), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425821));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Task>(dx.ars(-1282425821), null, value);
				this.OnPropertyChanged(dx.ars(-1282425821));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("userentityinstancedata_campaign")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UserEntityInstanceData> userentityinstancedata_campaign
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>(dx.ars(-1282425804), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425804));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>(dx.ars(-1282425804), null, value);
				this.OnPropertyChanged(dx.ars(-1282425804));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaigncampaign_association", Microsoft.Xrm.Sdk.EntityRole.Referencing)]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Campaign> Referencingcampaigncampaign_association
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Campaign>(dx.ars(-1282425826), Microsoft.Xrm.Sdk.EntityRole.Referencing);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425603));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Campaign>(dx.ars(-1282425826), Microsoft.Xrm.Sdk.EntityRole.Referencing, value);
				this.OnPropertyChanged(dx.ars(-1282425603));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaigncampaign_association", Microsoft.Xrm.Sdk.EntityRole.Referenced)]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Campaign> Referencedcampaigncampaign_association
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Campaign>(dx.ars(-1282425826), Microsoft.Xrm.Sdk.EntityRole.Referenced);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425681));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Campaign>(dx.ars(-1282425826), Microsoft.Xrm.Sdk.EntityRole.Referenced, value);
				this.OnPropertyChanged(dx.ars(-1282425681));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaignlist_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.List> campaignlist_association
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.List>(dx.ars(-1282425704), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282425704));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.List>(dx.ars(-1282425704), null, value);
				this.OnPropertyChanged(dx.ars(-1282425704));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaignproduct_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Product> campaignproduct_association
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Product>(dx.ars(-1282428037), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282428037));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Product>(dx.ars(-1282428037), null, value);
				this.OnPropertyChanged(dx.ars(-1282428037));
			}
		}
        
		[Microsoft.Xrm.Sdk.RelationshipSchemaName("campaignsalesliterature_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SalesLiterature> campaignsalesliterature_association
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.SalesLiterature>(dx.ars(-1282428071), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282428071));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.SalesLiterature>(dx.ars(-1282428071), null, value);
				this.OnPropertyChanged(dx.ars(-1282428071));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("owningbusinessunit"), Microsoft.Xrm.Sdk.RelationshipSchemaName("BusinessUnit_Campaigns")]
		public CrmDataProvider.CRMWebService.BusinessUnit BusinessUnit_Campaigns
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>(dx.ars(-1282429693), null);
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("createdby"), Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_campaign_createdby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_campaign_createdby
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282428153), null);
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("createdonbehalfby"), Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_campaign_createdonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_campaign_createdonbehalfby
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282427933), null);
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("modifiedby"), Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_campaign_modifiedby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_campaign_modifiedby
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282427961), null);
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("modifiedonbehalfby"), Microsoft.Xrm.Sdk.RelationshipSchemaName("lk_campaign_modifiedonbehalfby")]
		public CrmDataProvider.CRMWebService.SystemUser lk_campaign_modifiedonbehalfby
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282428000), null);
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("pricelistid"), Microsoft.Xrm.Sdk.RelationshipSchemaName("PriceList_Campaigns")]
		public CrmDataProvider.CRMWebService.PriceLevel PriceList_Campaigns
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.PriceLevel>(dx.ars(-1282428027), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282428027));
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.PriceLevel>(dx.ars(-1282428027), null, value);
				this.OnPropertyChanged(dx.ars(-1282428027));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("stageid"), Microsoft.Xrm.Sdk.RelationshipSchemaName("processstage_campaigns")]
		public CrmDataProvider.CRMWebService.ProcessStage processstage_campaigns
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ProcessStage>(dx.ars(-1282428317), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282428317));
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.ProcessStage>(dx.ars(-1282428317), null, value);
				this.OnPropertyChanged(dx.ars(-1282428317));
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("owninguser"), Microsoft.Xrm.Sdk.RelationshipSchemaName("SystemUser_Campaigns")]
		public CrmDataProvider.CRMWebService.SystemUser SystemUser_Campaigns
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282428292), null);
			}
		}
        
		[Microsoft.Xrm.Sdk.AttributeLogicalName("owningteam"), Microsoft.Xrm.Sdk.RelationshipSchemaName("team_Campaigns")]
		public CrmDataProvider.CRMWebService.Team team_Campaigns
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Team>(dx.ars(-1282428325), null);
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalName("transactioncurrencyid"), Microsoft.Xrm.Sdk.RelationshipSchemaName("transactioncurrency_campaign")]
		public CrmDataProvider.CRMWebService.TransactionCurrency transactioncurrency_campaign
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.TransactionCurrency>(dx.ars(-1282428372), null);
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			set
			{
				this.OnPropertyChanging(dx.ars(-1282428372));
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.TransactionCurrency>(dx.ars(-1282428372), null, value);
				this.OnPropertyChanged(dx.ars(-1282428372));
			}
		}
	}
}
