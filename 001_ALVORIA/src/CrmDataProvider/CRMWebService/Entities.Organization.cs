namespace CrmDataProvider.CRMWebService
{
	// Early-bound entities (organization structure, security and settings), with the members their callers use.

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("businessunit")]
	public class BusinessUnit : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "businessunit";

		public BusinessUnit() : base(EntityLogicalName)
		{
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("businessunitid")]
		public System.Nullable<System.Guid> BusinessUnitId
		{
			get { return this.GetAttributeValue<System.Nullable<System.Guid>>("businessunitid"); }
			set
			{
				this.SetAttributeValue("businessunitid", value);
				base.Id = value ?? System.Guid.Empty;
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("businessunitid")]
		public override System.Guid Id
		{
			get { return base.Id; }
			set { this.BusinessUnitId = value; }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("organizationid")]
		public Microsoft.Xrm.Sdk.EntityReference OrganizationId
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("organizationid"); }
			set { this.SetAttributeValue("organizationid", value); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("businessunitnewsarticle")]
	public class BusinessUnitNewsArticle : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "businessunitnewsarticle";

		public BusinessUnitNewsArticle() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("team")]
	public class Team : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "team";

		public Team() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("role")]
	public class Role : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "role";

		public Role() : base(EntityLogicalName)
		{
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("roleid")]
		public System.Nullable<System.Guid> RoleId
		{
			get { return this.GetAttributeValue<System.Nullable<System.Guid>>("roleid"); }
			set
			{
				this.SetAttributeValue("roleid", value);
				base.Id = value ?? System.Guid.Empty;
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("roleid")]
		public override System.Guid Id
		{
			get { return base.Id; }
			set { this.RoleId = value; }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("name")]
		public string Name
		{
			get { return this.GetAttributeValue<string>("name"); }
			set { this.SetAttributeValue("name", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("businessunitid")]
		public Microsoft.Xrm.Sdk.EntityReference BusinessUnitId
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("businessunitid"); }
			set { this.SetAttributeValue("businessunitid", value); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("usersettings")]
	public class UserSettings : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "usersettings";

		public UserSettings() : base(EntityLogicalName)
		{
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("timezonecode")]
		public System.Nullable<int> TimeZoneCode
		{
			get { return this.GetAttributeValue<System.Nullable<int>>("timezonecode"); }
			set { this.SetAttributeValue("timezonecode", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("transactioncurrencyid")]
		public Microsoft.Xrm.Sdk.EntityReference TransactionCurrencyId
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("transactioncurrencyid"); }
			set { this.SetAttributeValue("transactioncurrencyid", value); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("transactioncurrency")]
	public class TransactionCurrency : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "transactioncurrency";

		public TransactionCurrency() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("position")]
	public class Position : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "position";

		public Position() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("territory")]
	public class Territory : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "territory";

		public Territory() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("site")]
	public class Site : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "site";

		public Site() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("calendar")]
	public class Calendar : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "calendar";

		public Calendar() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("monthlyfiscalcalendar")]
	public class MonthlyFiscalCalendar : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "monthlyfiscalcalendar";

		public MonthlyFiscalCalendar() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("fixedmonthlyfiscalcalendar")]
	public class FixedMonthlyFiscalCalendar : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "fixedmonthlyfiscalcalendar";

		public FixedMonthlyFiscalCalendar() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("quarterlyfiscalcalendar")]
	public class QuarterlyFiscalCalendar : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "quarterlyfiscalcalendar";

		public QuarterlyFiscalCalendar() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("semiannualfiscalcalendar")]
	public class SemiAnnualFiscalCalendar : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "semiannualfiscalcalendar";

		public SemiAnnualFiscalCalendar() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("organizationui")]
	public class OrganizationUI : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "organizationui";

		public OrganizationUI() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("equipment")]
	public class Equipment : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "equipment";

		public Equipment() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("resourcegroup")]
	public class ResourceGroup : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "resourcegroup";

		public ResourceGroup() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("constraintbasedgroup")]
	public class ConstraintBasedGroup : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "constraintbasedgroup";

		public ConstraintBasedGroup() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("service")]
	public class Service : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "service";

		public Service() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("subject")]
	public class Subject : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "subject";

		public Subject() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("uomschedule")]
	public class UoMSchedule : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "uomschedule";

		public UoMSchedule() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("fieldsecurityprofile")]
	public class FieldSecurityProfile : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "fieldsecurityprofile";

		public FieldSecurityProfile() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("fieldpermission")]
	public class FieldPermission : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "fieldpermission";

		public FieldPermission() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("principalobjectattributeaccess")]
	public class PrincipalObjectAttributeAccess : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "principalobjectattributeaccess";

		public PrincipalObjectAttributeAccess() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("queue")]
	public class Queue : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "queue";

		public Queue() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("queueitem")]
	public class QueueItem : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "queueitem";

		public QueueItem() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("template")]
	public class Template : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "template";

		public Template() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("displaystring")]
	public class DisplayString : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "displaystring";

		public DisplayString() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("audit")]
	public class Audit : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "audit";

		public Audit() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("hierarchyrule")]
	public class HierarchyRule : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "hierarchyrule";

		public HierarchyRule() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("emailserverprofile")]
	public class EmailServerProfile : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "emailserverprofile";

		public EmailServerProfile() : base(EntityLogicalName)
		{
		}
	}
}
