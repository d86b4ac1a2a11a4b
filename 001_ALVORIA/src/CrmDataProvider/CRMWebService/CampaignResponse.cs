using System.Linq;

namespace CrmDataProvider.CRMWebService
{
    /// <summary>
    /// 'CampaignResponse'.<br />
    /// Campaign response.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    [Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("campaignresponse")]
    public class CampaignResponse : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
    {
        public const string EntityLogicalName = "campaignresponse";

        public const int EntityTypeCode = 4401;

        #region Attributes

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

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("activityid")]
        public System.Nullable<System.Guid> ActivityId
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282471851));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282471894));
                this.SetAttributeValue(dx.ars(-1282471851), value);
                if (value.HasValue)
                {
                    base.Id = value.Value;
                }
                else
                {
                    base.Id = System.Guid.Empty;
                }
                this.OnPropertyChanged(dx.ars(-1282471894));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("activityid")]
        public override System.Guid Id
        {
            get
            {
                return base.Id;
            }
            set
            {
                this.ActivityId = value;
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("activitytypecode")]
        public string ActivityTypeCode
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282472030));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("actualdurationminutes")]
        public System.Nullable<int> ActualDurationMinutes
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<int>>(dx.ars(-1282472011));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282472047));
                this.SetAttributeValue(dx.ars(-1282472011), value);
                this.OnPropertyChanged(dx.ars(-1282472047));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("actualend")]
        public System.Nullable<System.DateTime> ActualEnd
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282472339));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282472323));
                this.SetAttributeValue(dx.ars(-1282472339), value);
                this.OnPropertyChanged(dx.ars(-1282472323));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("actualstart")]
        public System.Nullable<System.DateTime> ActualStart
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282472371));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282472413));
                this.SetAttributeValue(dx.ars(-1282472371), value);
                this.OnPropertyChanged(dx.ars(-1282472413));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("category")]
        public string Category
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282446843));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282446828));
                this.SetAttributeValue(dx.ars(-1282446843), value);
                this.OnPropertyChanged(dx.ars(-1282446828));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("channeltypecode")]
        public Microsoft.Xrm.Sdk.OptionSetValue ChannelTypeCode
        {
            get
            {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282428254));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282428236));
                this.SetAttributeValue(dx.ars(-1282428254), value);
                this.OnPropertyChanged(dx.ars(-1282428236));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("companyname")]
        public string CompanyName
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282427723));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282427765));
                this.SetAttributeValue(dx.ars(-1282427723), value);
                this.OnPropertyChanged(dx.ars(-1282427765));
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

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("customer")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ActivityParty> Customer
        {
            get
            {
                Microsoft.Xrm.Sdk.EntityCollection collection = this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityCollection>(dx.ars(-1282427751));
                if (((collection != null) 
                            && (collection.Entities != null)))
                {
                    return collection.Entities.Cast<CrmDataProvider.CRMWebService.ActivityParty>();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438296));
                if ((value == null))
                {
                    this.SetAttributeValue(dx.ars(-1282427751), value);
                }
                else
                {
                    this.SetAttributeValue(dx.ars(-1282427751), new Microsoft.Xrm.Sdk.EntityCollection(new System.Collections.Generic.List<Microsoft.Xrm.Sdk.Entity>(value)));
                }
                this.OnPropertyChanged(dx.ars(-1282438296));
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

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("emailaddress")]
        public string EMailAddress
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282453443));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282453488));
                this.SetAttributeValue(dx.ars(-1282453443), value);
                this.OnPropertyChanged(dx.ars(-1282453488));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("exchangerate")]
        public System.Nullable<decimal> ExchangeRate
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<decimal>>(dx.ars(-1282458850));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("fax")]
        public string Fax
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282458643));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282458629));
                this.SetAttributeValue(dx.ars(-1282458643), value);
                this.OnPropertyChanged(dx.ars(-1282458629));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("firstname")]
        public string FirstName
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282438277));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438325));
                this.SetAttributeValue(dx.ars(-1282438277), value);
                this.OnPropertyChanged(dx.ars(-1282438325));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("from")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ActivityParty> From
        {
            get
            {
                Microsoft.Xrm.Sdk.EntityCollection collection = this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityCollection>(dx.ars(-1282428610));
                if (((collection != null) 
                            && (collection.Entities != null)))
                {
                    return collection.Entities.Cast<CrmDataProvider.CRMWebService.ActivityParty>();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282428667));
                if ((value == null))
                {
                    this.SetAttributeValue(dx.ars(-1282428610), value);
                }
                else
                {
                    this.SetAttributeValue(dx.ars(-1282428610), new Microsoft.Xrm.Sdk.EntityCollection(new System.Collections.Generic.List<Microsoft.Xrm.Sdk.Entity>(value)));
                }
                this.OnPropertyChanged(dx.ars(-1282428667));
            }
        }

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

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("isbilled")]
        public System.Nullable<bool> IsBilled
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<bool>>(dx.ars(-1282472262));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282472315));
                this.SetAttributeValue(dx.ars(-1282472262), value);
                this.OnPropertyChanged(dx.ars(-1282472315));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("isregularactivity")]
        public System.Nullable<bool> IsRegularActivity
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<bool>>(dx.ars(-1282472580));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("isworkflowcreated")]
        public System.Nullable<bool> IsWorkflowCreated
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<bool>>(dx.ars(-1282472620));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282472660));
                this.SetAttributeValue(dx.ars(-1282472620), value);
                this.OnPropertyChanged(dx.ars(-1282472660));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("lastname")]
        public string LastName
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282438309));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438358));
                this.SetAttributeValue(dx.ars(-1282438309), value);
                this.OnPropertyChanged(dx.ars(-1282438358));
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

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("originatingactivityid")]
        public Microsoft.Xrm.Sdk.EntityReference OriginatingActivityId
        {
            get
            {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282438347));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438383));
                this.SetAttributeValue(dx.ars(-1282438347), value);
                this.OnPropertyChanged(dx.ars(-1282438383));
            }
        }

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

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("ownerid")]
        public Microsoft.Xrm.Sdk.EntityReference OwnerId
        {
            get
            {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282459479));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282459461));
                this.SetAttributeValue(dx.ars(-1282459479), value);
                this.OnPropertyChanged(dx.ars(-1282459461));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningbusinessunit")]
        public Microsoft.Xrm.Sdk.EntityReference OwningBusinessUnit
        {
            get
            {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282457747));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningteam")]
        public Microsoft.Xrm.Sdk.EntityReference OwningTeam
        {
            get
            {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282457782));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owninguser")]
        public Microsoft.Xrm.Sdk.EntityReference OwningUser
        {
            get
            {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282457765));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("partner")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ActivityParty> Partner
        {
            get
            {
                Microsoft.Xrm.Sdk.EntityCollection collection = this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityCollection>(dx.ars(-1282438163));
                if (((collection != null) 
                            && (collection.Entities != null)))
                {
                    return collection.Entities.Cast<CrmDataProvider.CRMWebService.ActivityParty>();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438145));
                if ((value == null))
                {
                    this.SetAttributeValue(dx.ars(-1282438163), value);
                }
                else
                {
                    this.SetAttributeValue(dx.ars(-1282438163), new Microsoft.Xrm.Sdk.EntityCollection(new System.Collections.Generic.List<Microsoft.Xrm.Sdk.Entity>(value)));
                }
                this.OnPropertyChanged(dx.ars(-1282438145));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("prioritycode")]
        public Microsoft.Xrm.Sdk.OptionSetValue PriorityCode
        {
            get
            {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282472490));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282472539));
                this.SetAttributeValue(dx.ars(-1282472490), value);
                this.OnPropertyChanged(dx.ars(-1282472539));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("processid")]
        public System.Nullable<System.Guid> ProcessId
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282458342));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282458134));
                this.SetAttributeValue(dx.ars(-1282458342), value);
                this.OnPropertyChanged(dx.ars(-1282458134));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("promotioncodename")]
        public string PromotionCodeName
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282424983));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282425023));
                this.SetAttributeValue(dx.ars(-1282424983), value);
                this.OnPropertyChanged(dx.ars(-1282425023));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("receivedon")]
        public System.Nullable<System.DateTime> ReceivedOn
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282438199));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438178));
                this.SetAttributeValue(dx.ars(-1282438199), value);
                this.OnPropertyChanged(dx.ars(-1282438178));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
        public Microsoft.Xrm.Sdk.EntityReference RegardingObjectId
        {
            get
            {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282472520));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282472560));
                this.SetAttributeValue(dx.ars(-1282472520), value);
                this.OnPropertyChanged(dx.ars(-1282472560));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("responsecode")]
        public Microsoft.Xrm.Sdk.OptionSetValue ResponseCode
        {
            get
            {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282438225));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438270));
                this.SetAttributeValue(dx.ars(-1282438225), value);
                this.OnPropertyChanged(dx.ars(-1282438270));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("scheduleddurationminutes")]
        public System.Nullable<int> ScheduledDurationMinutes
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<int>>(dx.ars(-1282472856));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("scheduledend")]
        public System.Nullable<System.DateTime> ScheduledEnd
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282473141));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282472918));
                this.SetAttributeValue(dx.ars(-1282473141), value);
                this.OnPropertyChanged(dx.ars(-1282472918));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("scheduledstart")]
        public System.Nullable<System.DateTime> ScheduledStart
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282473122));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282472903));
                this.SetAttributeValue(dx.ars(-1282473122), value);
                this.OnPropertyChanged(dx.ars(-1282472903));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("serviceid")]
        public Microsoft.Xrm.Sdk.EntityReference ServiceId
        {
            get
            {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282472768));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282472752));
                this.SetAttributeValue(dx.ars(-1282472768), value);
                this.OnPropertyChanged(dx.ars(-1282472752));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("stageid")]
        public System.Nullable<System.Guid> StageId
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282458529));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282458583));
                this.SetAttributeValue(dx.ars(-1282458529), value);
                this.OnPropertyChanged(dx.ars(-1282458583));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("statecode")]
        public CrmDataProvider.CRMWebService.CampaignResponseState? StateCode
        {
            get
            {
                Microsoft.Xrm.Sdk.OptionSetValue optionSet = this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282458565));
                if ((optionSet != null))
                {
                    return ((CrmDataProvider.CRMWebService.CampaignResponseState)(System.Enum.ToObject(typeof(CrmDataProvider.CRMWebService.CampaignResponseState), optionSet.Value)));
                }
                else
                {
                    return default(CrmDataProvider.CRMWebService.CampaignResponseState?);
                }
            }
        }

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

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("subcategory")]
        public string Subcategory
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282446918));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282446968));
                this.SetAttributeValue(dx.ars(-1282446918), value);
                this.OnPropertyChanged(dx.ars(-1282446968));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("subject")]
        public string Subject
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282470338));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282470392));
                this.SetAttributeValue(dx.ars(-1282470338), value);
                this.OnPropertyChanged(dx.ars(-1282470392));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("telephone")]
        public string Telephone
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282438255));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438559));
                this.SetAttributeValue(dx.ars(-1282438255), value);
                this.OnPropertyChanged(dx.ars(-1282438559));
            }
        }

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

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("transactioncurrencyid")]
        public Microsoft.Xrm.Sdk.EntityReference TransactionCurrencyId
        {
            get
            {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282460759));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282460795));
                this.SetAttributeValue(dx.ars(-1282460759), value);
                this.OnPropertyChanged(dx.ars(-1282460795));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("traversedpath")]
        public string TraversedPath
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282461087));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282461067));
                this.SetAttributeValue(dx.ars(-1282461087), value);
                this.OnPropertyChanged(dx.ars(-1282461067));
            }
        }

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

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("versionnumber")]
        public System.Nullable<long> VersionNumber
        {
            get
            {
                return this.GetAttributeValue<System.Nullable<long>>(dx.ars(-1282461175));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("yomicompanyname")]
        public string YomiCompanyName
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282438543));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438581));
                this.SetAttributeValue(dx.ars(-1282438543), value);
                this.OnPropertyChanged(dx.ars(-1282438581));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("yomifirstname")]
        public string YomiFirstName
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282438563));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438607));
                this.SetAttributeValue(dx.ars(-1282438563), value);
                this.OnPropertyChanged(dx.ars(-1282438607));
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("yomilastname")]
        public string YomiLastName
        {
            get
            {
                return this.GetAttributeValue<string>(dx.ars(-1282438651));
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438632));
                this.SetAttributeValue(dx.ars(-1282438651), value);
                this.OnPropertyChanged(dx.ars(-1282438632));
            }
        }

        #endregion

        #region Relationships

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("campaignresponse_activity_parties")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ActivityParty> campaignresponse_activity_parties
        {
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ActivityParty>(dx.ars(-1282473448), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282473448));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ActivityParty>(dx.ars(-1282473448), null, value);
                this.OnPropertyChanged(dx.ars(-1282473448));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("CampaignResponse_Annotation")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Annotation> CampaignResponse_Annotation
        {
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Annotation>(dx.ars(-1282468944), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282468944));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Annotation>(dx.ars(-1282468944), null, value);
                this.OnPropertyChanged(dx.ars(-1282468944));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("CampaignResponse_AsyncOperations")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.AsyncOperation> CampaignResponse_AsyncOperations
        {
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>(dx.ars(-1282447737), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282447737));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>(dx.ars(-1282447737), null, value);
                this.OnPropertyChanged(dx.ars(-1282447737));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("CampaignResponse_BulkDeleteFailures")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.BulkDeleteFailure> CampaignResponse_BulkDeleteFailures
        {
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>(dx.ars(-1282453889), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282453889));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>(dx.ars(-1282453889), null, value);
                this.OnPropertyChanged(dx.ars(-1282453889));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("CampaignResponse_DuplicateBaseRecord")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRecord> CampaignResponse_DuplicateBaseRecord
        {
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRecord>(dx.ars(-1282438417), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438417));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRecord>(dx.ars(-1282438417), null, value);
                this.OnPropertyChanged(dx.ars(-1282438417));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("CampaignResponse_DuplicateMatchingRecord")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.DuplicateRecord> CampaignResponse_DuplicateMatchingRecord
        {
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRecord>(dx.ars(-1282438438), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438438));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.DuplicateRecord>(dx.ars(-1282438438), null, value);
                this.OnPropertyChanged(dx.ars(-1282438438));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("CampaignResponse_Lead")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Lead> CampaignResponse_Lead
        {
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Lead>(dx.ars(-1282438523), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438523));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Lead>(dx.ars(-1282438523), null, value);
                this.OnPropertyChanged(dx.ars(-1282438523));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("campaignresponse_principalobjectattributeaccess")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess> campaignresponse_principalobjectattributeaccess
        {
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess>(dx.ars(-1282438815), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438815));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess>(dx.ars(-1282438815), null, value);
                this.OnPropertyChanged(dx.ars(-1282438815));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("CampaignResponse_ProcessSessions")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessSession> CampaignResponse_ProcessSessions
        {
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282438821), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438821));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282438821), null, value);
                this.OnPropertyChanged(dx.ars(-1282438821));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("CampaignResponse_QueueItem")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.QueueItem> CampaignResponse_QueueItem
        {
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.QueueItem>(dx.ars(-1282438910), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438910));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.QueueItem>(dx.ars(-1282438910), null, value);
                this.OnPropertyChanged(dx.ars(-1282438910));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_campaignresponse")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UserEntityInstanceData> userentityinstancedata_campaignresponse
        {
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>(dx.ars(-1282438685), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438685));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>(dx.ars(-1282438685), null, value);
                this.OnPropertyChanged(dx.ars(-1282438685));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("activity_campaignresponse")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("originatingactivityid")]
        public CrmDataProvider.CRMWebService.ActivityPointer activity_campaignresponse
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ActivityPointer>(dx.ars(-1282472800), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282472800));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ActivityPointer>(dx.ars(-1282472800), null, value);
                this.OnPropertyChanged(dx.ars(-1282472800));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("activity_pointer_campaignresponse")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("activityid")]
        public CrmDataProvider.CRMWebService.ActivityPointer activity_pointer_campaignresponse
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ActivityPointer>(dx.ars(-1282467042), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282467042));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ActivityPointer>(dx.ars(-1282467042), null, value);
                this.OnPropertyChanged(dx.ars(-1282467042));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("appointment_campaignresponse")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("originatingactivityid")]
        public CrmDataProvider.CRMWebService.Appointment appointment_campaignresponse
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Appointment>(dx.ars(-1282447345), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282447345));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Appointment>(dx.ars(-1282447345), null, value);
                this.OnPropertyChanged(dx.ars(-1282447345));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("BulkOperation_CampaignResponse")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
        public CrmDataProvider.CRMWebService.BulkOperation BulkOperation_CampaignResponse
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BulkOperation>(dx.ars(-1282449945), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282449945));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.BulkOperation>(dx.ars(-1282449945), null, value);
                this.OnPropertyChanged(dx.ars(-1282449945));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("business_unit_campaignresponse_activities")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningbusinessunit")]
        public CrmDataProvider.CRMWebService.BusinessUnit business_unit_campaignresponse_activities
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>(dx.ars(-1282451902), null);
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Campaign_CampaignResponses")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
        public CrmDataProvider.CRMWebService.Campaign Campaign_CampaignResponses
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Campaign>(dx.ars(-1282425301), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282425301));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Campaign>(dx.ars(-1282425301), null, value);
                this.OnPropertyChanged(dx.ars(-1282425301));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("email_campaignresponse")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("originatingactivityid")]
        public CrmDataProvider.CRMWebService.Email email_campaignresponse
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Email>(dx.ars(-1282438707), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438707));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Email>(dx.ars(-1282438707), null, value);
                this.OnPropertyChanged(dx.ars(-1282438707));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("fax_campaignresponse")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("originatingactivityid")]
        public CrmDataProvider.CRMWebService.Fax fax_campaignresponse
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Fax>(dx.ars(-1282438738), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438738));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Fax>(dx.ars(-1282438738), null, value);
                this.OnPropertyChanged(dx.ars(-1282438738));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("letter_campaignresponse")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("originatingactivityid")]
        public CrmDataProvider.CRMWebService.Letter letter_campaignresponse
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Letter>(dx.ars(-1282438779), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438779));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Letter>(dx.ars(-1282438779), null, value);
                this.OnPropertyChanged(dx.ars(-1282438779));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_campaignresponse_createdby")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdby")]
        public CrmDataProvider.CRMWebService.SystemUser lk_campaignresponse_createdby
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282439065), null);
            }
        }

        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdonbehalfby")]
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_campaignresponse_createdonbehalfby")]
        public CrmDataProvider.CRMWebService.SystemUser lk_campaignresponse_createdonbehalfby
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282439093), null);
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_campaignresponse_modifiedby")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedby")]
        public CrmDataProvider.CRMWebService.SystemUser lk_campaignresponse_modifiedby
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282439113), null);
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_campaignresponse_modifiedonbehalfby")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedonbehalfby")]
        public CrmDataProvider.CRMWebService.SystemUser lk_campaignresponse_modifiedonbehalfby
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282439144), null);
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("phonecall_campaignresponse")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("originatingactivityid")]
        public CrmDataProvider.CRMWebService.PhoneCall phonecall_campaignresponse
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.PhoneCall>(dx.ars(-1282438971), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438971));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.PhoneCall>(dx.ars(-1282438971), null, value);
                this.OnPropertyChanged(dx.ars(-1282438971));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("processstage_campaignresponses")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("stageid")]
        public CrmDataProvider.CRMWebService.ProcessStage processstage_campaignresponses
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ProcessStage>(dx.ars(-1282438998), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282438998));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.ProcessStage>(dx.ars(-1282438998), null, value);
                this.OnPropertyChanged(dx.ars(-1282438998));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("recurringappointmentmaster_campaignresponse")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("originatingactivityid")]
        public CrmDataProvider.CRMWebService.RecurringAppointmentMaster recurringappointmentmaster_campaignresponse
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.RecurringAppointmentMaster>(dx.ars(-1282439025), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282439025));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.RecurringAppointmentMaster>(dx.ars(-1282439025), null, value);
                this.OnPropertyChanged(dx.ars(-1282439025));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("team_campaignresponse")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningteam")]
        public CrmDataProvider.CRMWebService.Team team_campaignresponse
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Team>(dx.ars(-1282437251), null);
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("TransactionCurrency_CampaignResponse")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("transactioncurrencyid")]
        public CrmDataProvider.CRMWebService.TransactionCurrency TransactionCurrency_CampaignResponse
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.TransactionCurrency>(dx.ars(-1282437287), null);
            }
            set
            {
                this.OnPropertyChanging(dx.ars(-1282437287));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.TransactionCurrency>(dx.ars(-1282437287), null, value);
                this.OnPropertyChanged(dx.ars(-1282437287));
            }
        }

        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("user_campaignresponse")]
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owninguser")]
        public CrmDataProvider.CRMWebService.SystemUser user_campaignresponse
        {
            get
            {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282437372), null);
            }
        }

        #endregion
    }
}
