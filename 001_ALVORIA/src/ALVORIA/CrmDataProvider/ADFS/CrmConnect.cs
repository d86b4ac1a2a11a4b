using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Query;

namespace ALVORIA.CrmDataProvider.ADFS
{
    /// <summary>
    /// The demo sign-in of the ADFS configuration: reaches the organization service as the
    /// Windows user, with the service principal name as the service's identity, and looks up the
    /// CRM user of a user principal name.
    /// </summary>
    internal class CrmConnect
    {
        public CrmConnect(Uri discoveryUri, Uri organizationUri, string realm, string servicePrincipalName)
        {
            DiscoveryUri = discoveryUri;
            OrganizationUri = organizationUri;
            Realm = realm;
            ServicePrincipalName = servicePrincipalName;
        }

        public Uri DiscoveryUri { get; private set; }
        public Uri OrganizationUri { get; private set; }
        public string Realm { get; private set; }
        public string ServicePrincipalName { get; private set; }

        /// <summary>The id of the CRM user whose domain name is the upn, Guid.Empty when there is none.</summary>
        public Guid DoCrmStuff(string upn)
        {
            IServiceConfiguration<IOrganizationService> config = ServiceConfigurationFactory.CreateConfiguration<IOrganizationService>(OrganizationUri);
            if (!string.IsNullOrEmpty(ServicePrincipalName))
                config.CurrentServiceEndpoint.Address = new EndpointAddress(OrganizationUri, EndpointIdentity.CreateSpnIdentity(ServicePrincipalName));
            var credentials = new ClientCredentials();
            credentials.Windows.ClientCredential = CredentialCache.DefaultNetworkCredentials;
            using (var proxy = new OrganizationServiceProxy(config, credentials))
            {
                var query = new QueryByAttribute("systemuser") { ColumnSet = new ColumnSet("systemuserid") };
                query.AddAttributeValue("domainname", upn);
                EntityCollection users = proxy.RetrieveMultiple(query);
                return users.Entities.Count > 0 ? users.Entities[0].Id : Guid.Empty;
            }
        }
    }
}
