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
                string _ft;
                _ft = this.GetAttributeValue<string>(dx.ars(-1282470863));
                return _ft;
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
                Guid? _kn;
                _kn = this.GetAttributeValue<Guid?>(dx.ars(-1282532676));
                return _kn;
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
                int? _lr;
                _lr = this.GetAttributeValue<int?>(dx.ars(-1282533000));
                return _lr;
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
                bool? _lt;
                _lt = this.GetAttributeValue<bool?>(dx.ars(-1282533080));
                return _lt;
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
                bool? _lv;
                _lv = this.GetAttributeValue<bool?>(dx.ars(-1282533092));
                return _lv;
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
                string _lx;
                _lx = this.GetAttributeValue<string>(dx.ars(-1282532920));
                return _lx;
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
                int? _lz;
                _lz = this.GetAttributeValue<int?>(dx.ars(-1282532944));
                return _lz;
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
                Guid? _mb;
                _mb = this.GetAttributeValue<Guid?>(dx.ars(-1282470003));
                return _mb;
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
                int? _md;
                _md = this.GetAttributeValue<int?>(dx.ars(-1282470289));
                return _md;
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
                EntityReference _mf;
                _mf = this.GetAttributeValue<EntityReference>(dx.ars(-1282459479));
                return _mf;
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
                EntityReference _mh;
                _mh = this.GetAttributeValue<EntityReference>(dx.ars(-1282457747));
                return _mh;
			}
		}
		
        [AttributeLogicalName("owningteam")]
        public EntityReference OwningTeam
		{
			get
			{
                EntityReference _mj;
                _mj = this.GetAttributeValue<EntityReference>(dx.ars(-1282457782));
                return _mj;
			}
		}
		
        [AttributeLogicalName("owninguser")]
        public EntityReference OwningUser
		{
			get
			{
                EntityReference _ml;
                _ml = this.GetAttributeValue<EntityReference>(dx.ars(-1282457765));
                return _ml;
			}
		}
		
        [AttributeLogicalName("retries")]
        public int? Retries
		{
			get
			{
                int? _mn;
                _mn = this.GetAttributeValue<int?>(dx.ars(-1282533280));
                return _mn;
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
                int? _mp;
                _mp = this.GetAttributeValue<int?>(dx.ars(-1282533252));
                return _mp;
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
                int? _mr;
                _mr = this.GetAttributeValue<int?>(dx.ars(-1282533336));
                return _mr;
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
                long? _mt;
                _mt = this.GetAttributeValue<long?>(dx.ars(-1282461175));
                return _mt;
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
