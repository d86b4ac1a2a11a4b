using System;
using Microsoft.Xrm.Sdk;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// The organization service as CrmService2011, FetchMethods and QueryPart use it: the calls of
    /// IOrganizationService plus the caller settings and the endpoint of the wrapped client.
    /// </summary>
    public interface IPTMOrganizationProxy : IOrganizationService, IDisposable
    {
        Guid CallerId { get; set; }
        Guid CallerRegardingObjectId { get; set; }
        string SyncOperationType { get; set; }
        int userType { get; set; }
        Uri EndpointUri { get; }
        object AdalConnection { get; }
    }
}
