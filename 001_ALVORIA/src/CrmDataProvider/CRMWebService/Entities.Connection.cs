namespace CrmDataProvider.CRMWebService
{
	// Members the connection core (CrmService2011) reads: the base currency of the organization and
	// the Windows name of a CRM time zone.

	public partial class Organization
	{
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("basecurrencyid")]
		public Microsoft.Xrm.Sdk.EntityReference BaseCurrencyId
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("basecurrencyid"); }
			set { this.SetAttributeValue("basecurrencyid", value); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("timezonedefinition")]
	public class TimeZoneDefinition : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "timezonedefinition";

		public TimeZoneDefinition() : base(EntityLogicalName)
		{
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("standardname")]
		public string StandardName
		{
			get { return this.GetAttributeValue<string>("standardname"); }
			set { this.SetAttributeValue("standardname", value); }
		}
	}

	public partial class SystemUser
	{
		public const string PrimaryIdAttribute = "systemuserid";

		public static class Fields
		{
			public const string AccessMode = "accessmode";
			public const string DomainName = "domainname";
			public const string IsDisabled = "isdisabled";
			public const string SystemUserId = "systemuserid";
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("systemuserroles")]
	public class SystemUserRoles : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "systemuserroles";

		public SystemUserRoles() : base(EntityLogicalName)
		{
		}

		public static class Fields
		{
			public const string RoleId = "roleid";
			public const string SystemUserId = "systemuserid";
		}
	}

	/// <summary>The product's app record: where its SharePoint library lives, and its parent tenant record.</summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("firm_app")]
	public class firm_App : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "firm_app";

		public firm_App() : base(EntityLogicalName)
		{
		}

		public static class Fields
		{
			public const string ActivePlugins = "firm_activeplugins";
			public const string firm_SharePointLibraryURL = "firm_sharepointlibraryurl";
			public const string firm_SharePointURI = "firm_sharepointuri";
			public const string firm_TenantRoot = "firm_tenantroot";
		}
	}
}
