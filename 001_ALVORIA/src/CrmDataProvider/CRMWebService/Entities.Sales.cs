namespace CrmDataProvider.CRMWebService
{
	// Early-bound entities (customers, sales, service and marketing), with the members their callers use.

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("account")]
	public class Account : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "account";

		public Account() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("lead")]
	public class Lead : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "lead";

		public Lead() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("opportunity")]
	public class Opportunity : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "opportunity";

		public Opportunity() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("opportunityproduct")]
	public class OpportunityProduct : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "opportunityproduct";

		public OpportunityProduct() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("quote")]
	public class Quote : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "quote";

		public Quote() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("quotedetail")]
	public class QuoteDetail : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "quotedetail";

		public QuoteDetail() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("quoteclose")]
	public class QuoteClose : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "quoteclose";

		public QuoteClose() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("salesorder")]
	public class SalesOrder : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "salesorder";

		public SalesOrder() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("salesorderdetail")]
	public class SalesOrderDetail : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "salesorderdetail";

		public SalesOrderDetail() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("orderclose")]
	public class OrderClose : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "orderclose";

		public OrderClose() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("invoice")]
	public class Invoice : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "invoice";

		public Invoice() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("invoicedetail")]
	public class InvoiceDetail : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "invoicedetail";

		public InvoiceDetail() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("product")]
	public class Product : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "product";

		public Product() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("productassociation")]
	public class ProductAssociation : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "productassociation";

		public ProductAssociation() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("productpricelevel")]
	public class ProductPriceLevel : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "productpricelevel";

		public ProductPriceLevel() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("productsubstitute")]
	public class ProductSubstitute : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "productsubstitute";

		public ProductSubstitute() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("pricelevel")]
	public class PriceLevel : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "pricelevel";

		public PriceLevel() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("discount")]
	public class Discount : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "discount";

		public Discount() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("discounttype")]
	public class DiscountType : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "discounttype";

		public DiscountType() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("competitor")]
	public class Competitor : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "competitor";

		public Competitor() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("contract")]
	public class Contract : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "contract";

		public Contract() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("contractdetail")]
	public class ContractDetail : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "contractdetail";

		public ContractDetail() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("contracttemplate")]
	public class ContractTemplate : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "contracttemplate";

		public ContractTemplate() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("customeraddress")]
	public class CustomerAddress : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "customeraddress";

		public CustomerAddress() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("customeropportunityrole")]
	public class CustomerOpportunityRole : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "customeropportunityrole";

		public CustomerOpportunityRole() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("customerrelationship")]
	public class CustomerRelationship : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "customerrelationship";

		public CustomerRelationship() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("connection")]
	public class Connection : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "connection";

		public Connection() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("connectionrole")]
	public class ConnectionRole : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "connectionrole";

		public ConnectionRole() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("connectionroleassociation")]
	public class ConnectionRoleAssociation : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "connectionroleassociation";

		public ConnectionRoleAssociation() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("connectionroleobjecttypecode")]
	public class ConnectionRoleObjectTypeCode : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "connectionroleobjecttypecode";

		public ConnectionRoleObjectTypeCode() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("list")]
	public class List : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "list";

		public List() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("campaignactivity")]
	public class CampaignActivity : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "campaignactivity";

		public CampaignActivity() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("campaignitem")]
	public class CampaignItem : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "campaignitem";

		public CampaignItem() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("salesliteratureitem")]
	public class SalesLiteratureItem : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "salesliteratureitem";

		public SalesLiteratureItem() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("goal")]
	public class Goal : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "goal";

		public Goal() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("goalrollupquery")]
	public class GoalRollupQuery : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "goalrollupquery";

		public GoalRollupQuery() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("metric")]
	public class Metric : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "metric";

		public Metric() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("dynamicproperty")]
	public class DynamicProperty : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "dynamicproperty";

		public DynamicProperty() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("dynamicpropertyassociation")]
	public class DynamicPropertyAssociation : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "dynamicpropertyassociation";

		public DynamicPropertyAssociation() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("dynamicpropertyinstance")]
	public class DynamicPropertyInstance : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "dynamicpropertyinstance";

		public DynamicPropertyInstance() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("dynamicpropertyoptionsetitem")]
	public class DynamicPropertyOptionSetItem : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "dynamicpropertyoptionsetitem";

		public DynamicPropertyOptionSetItem() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("entitlement")]
	public class Entitlement : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "entitlement";

		public Entitlement() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("entitlementchannel")]
	public class EntitlementChannel : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "entitlementchannel";

		public EntitlementChannel() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("entitlementtemplate")]
	public class EntitlementTemplate : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "entitlementtemplate";

		public EntitlementTemplate() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("entitlementtemplatechannel")]
	public class EntitlementTemplateChannel : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "entitlementtemplatechannel";

		public EntitlementTemplateChannel() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("incident")]
	public class Incident : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "incident";

		public Incident() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("kbarticle")]
	public class KbArticle : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "kbarticle";

		public KbArticle() : base(EntityLogicalName)
		{
		}
	}
}
