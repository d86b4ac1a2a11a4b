using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.Serialization;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
namespace CrmDataProvider.CRMWebService
{
	#region Entities

	#region ExchangeSyncIdMapping

    /// <summary>
    /// 'exchangesyncidmapping'.<br />
    /// 
    /// </summary>
	[DataContract, EntityLogicalName("exchangesyncidmapping")]
	[GeneratedCode("CrmSvcUtil", "7.0.0000.1794")]
	public partial class ExchangeSyncIdMapping : Entity, INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		public ExchangeSyncIdMapping() : 
				base(EntityLogicalName)
		{
		}

        public const string EntityLogicalName = "exchangesyncidmapping";
        public const int EntityTypeCode = 4120;
		#region Attributes

		[AttributeLogicalName("exchangeentryid")]
		public string ExchangeEntryId
		{
			get
			{
                return this.GetAttributeValue<string>(dx.ars(-1282470863));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282470901));
				this.SetAttributeValue(dx.ars(-1282470863), value);
				this.OnPropertyChanged(dx.ars(-1282470901));
			}
		}
		
        [AttributeLogicalName("exchangesyncidmappingid")]
        public Guid? ExchangeSyncIdmappingId
		{
			get
			{
                return this.GetAttributeValue<Guid?>(dx.ars(-1282532676));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282532706));
				this.SetAttributeValue(dx.ars(-1282532676), value);
				
				if (value.HasValue)
					base.Id = value.Value;
				else
					base.Id = System.Guid.Empty;
				
				this.OnPropertyChanged(dx.ars(-1282532706));
			}
		}
		
        [AttributeLogicalName("exchangesyncidmappingid")]
        public override Guid Id
		{
			get
			{
                return base.Id;
			}
			set
			{
				this.ExchangeSyncIdmappingId = value;
			}
		}
		
        [AttributeLogicalName("fromcrmchangetype")]
        public int? FromCrmChangeType
		{
			get
			{
                return this.GetAttributeValue<int?>(dx.ars(-1282533000));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282533040));
				this.SetAttributeValue(dx.ars(-1282533000), value);
				this.OnPropertyChanged(dx.ars(-1282533040));
			}
		}
		
        [AttributeLogicalName("isdeletedinexchange")]
        public bool? IsDeletedInExchange
		{
			get
			{
                return this.GetAttributeValue<bool?>(dx.ars(-1282533080));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282533114));
				this.SetAttributeValue(dx.ars(-1282533080), value);
				this.OnPropertyChanged(dx.ars(-1282533114));
			}
		}
		
        [AttributeLogicalName("isunlinkedincrm")]
        public bool? IsUnlinkedInCRM
		{
			get
			{
                return this.GetAttributeValue<bool?>(dx.ars(-1282533092));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282532874));
				this.SetAttributeValue(dx.ars(-1282533092), value);
				this.OnPropertyChanged(dx.ars(-1282532874));
			}
		}
		
        [AttributeLogicalName("lastsyncerror")]
        public string LastSyncError
		{
			get
			{
                return this.GetAttributeValue<string>(dx.ars(-1282532920));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282532900));
				this.SetAttributeValue(dx.ars(-1282532920), value);
				this.OnPropertyChanged(dx.ars(-1282532900));
			}
		}
		
        [AttributeLogicalName("lastsyncerrorcode")]
        public int? LastSyncErrorCode
		{
			get
			{
                return this.GetAttributeValue<int?>(dx.ars(-1282532944));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282532984));
				this.SetAttributeValue(dx.ars(-1282532944), value);
				this.OnPropertyChanged(dx.ars(-1282532984));
			}
		}
		
        [AttributeLogicalName("objectid")]
        public Guid? ObjectId
		{
			get
			{
                return this.GetAttributeValue<Guid?>(dx.ars(-1282470003));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282469988));
				this.SetAttributeValue(dx.ars(-1282470003), value);
				this.OnPropertyChanged(dx.ars(-1282469988));
			}
		}
		
        [AttributeLogicalName("objecttypecode")]
        public int? ObjectTypeCode
		{
			get
			{
                return this.GetAttributeValue<int?>(dx.ars(-1282470289));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282470336));
				this.SetAttributeValue(dx.ars(-1282470289), value);
				this.OnPropertyChanged(dx.ars(-1282470336));
			}
		}
		
        [AttributeLogicalName("ownerid")]
        public EntityReference OwnerId
		{
			get
			{
                return this.GetAttributeValue<EntityReference>(dx.ars(-1282459479));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282459461));
				this.SetAttributeValue(dx.ars(-1282459479), value);
				this.OnPropertyChanged(dx.ars(-1282459461));
			}
		}
		
        [AttributeLogicalName("owningbusinessunit")]
        public EntityReference OwningBusinessUnit
		{
			get
			{
                return this.GetAttributeValue<EntityReference>(dx.ars(-1282457747));
			}
		}
		
        [AttributeLogicalName("owningteam")]
        public EntityReference OwningTeam
		{
			get
			{
                return this.GetAttributeValue<EntityReference>(dx.ars(-1282457782));
			}
		}
		
        [AttributeLogicalName("owninguser")]
        public EntityReference OwningUser
		{
			get
			{
                return this.GetAttributeValue<EntityReference>(dx.ars(-1282457765));
			}
		}
		
        [AttributeLogicalName("retries")]
        public int? Retries
		{
			get
			{
                return this.GetAttributeValue<int?>(dx.ars(-1282533280));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282533262));
				this.SetAttributeValue(dx.ars(-1282533280), value);
				this.OnPropertyChanged(dx.ars(-1282533262));
			}
		}
		
        [AttributeLogicalName("tocrmchangetype")]
        public int? ToCrmChangeType
		{
			get
			{
                return this.GetAttributeValue<int?>(dx.ars(-1282533252));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282533290));
				this.SetAttributeValue(dx.ars(-1282533252), value);
				this.OnPropertyChanged(dx.ars(-1282533290));
			}
		}
		
        [AttributeLogicalName("userdecision")]
        public int? UserDecision
		{
			get
			{
                return this.GetAttributeValue<int?>(dx.ars(-1282533336));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282533313));
				this.SetAttributeValue(dx.ars(-1282533336), value);
				this.OnPropertyChanged(dx.ars(-1282533313));
			}
		}
		
        [AttributeLogicalName("versionnumber")]
        public long? VersionNumber
		{
			get
			{
                return this.GetAttributeValue<long?>(dx.ars(-1282461175));
			}
		}
		
		#endregion
		
		#region Relationships

        [AttributeLogicalName("owningbusinessunit")]
        [RelationshipSchemaName("business_unit_exchangesyncidmapping")]
		public CrmDataProvider.CRMWebService.BusinessUnit business_unit_exchangesyncidmapping
		{
			get
			{
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>(dx.ars(-1282452006), null);
			}
		}
		
        [AttributeLogicalName("owningteam")]
        [RelationshipSchemaName("team_exchangesyncidmapping")]
		public CrmDataProvider.CRMWebService.Team team_exchangesyncidmapping
		{
			get
			{
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Team>(dx.ars(-1282533358), null);
			}
		}
		
        [AttributeLogicalName("owninguser")]
        [RelationshipSchemaName("user_exchangesyncidmapping")]
		public CrmDataProvider.CRMWebService.SystemUser user_exchangesyncidmapping
		{
			get
			{
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282533133), null);
			}
		}
		#endregion

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        private void OnPropertyChanged(string propertyName)
        {
            if ((PropertyChanged != null)) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnPropertyChanging(string propertyName)
        {
            if ((PropertyChanging != null)) PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
        }
    }

	#endregion

	#endregion
}
