// Marks this assembly as the one that holds the early-bound entity classes of CrmDataProvider.CRMWebService,
// so that EnableProxyTypes() on the organization service proxy hands back those classes instead of plain entities.
[assembly: Microsoft.Xrm.Sdk.Client.ProxyTypesAssemblyAttribute()]
