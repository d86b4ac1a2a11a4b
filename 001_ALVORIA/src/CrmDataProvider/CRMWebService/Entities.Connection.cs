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
}
