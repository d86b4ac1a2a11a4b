using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    /// <summary>The OpenID configuration of an Azure AD tenant: where its users sign in.</summary>
    [DataContract]
    public class TenantInfoObject
    {
        [DataMember]
        public string authorization_endpoint { get; set; }

        [DataMember]
        public string token_endpoint { get; set; }

        [DataMember]
        public string issuer { get; set; }
    }

    public static class TenantInformation
    {
        private const string ConfigurationTemplate = "https://login.microsoftonline.com/{0}/.well-known/openid-configuration";

        /// <summary>
        /// The configuration of the tenant of a user name (user@domain) or of a domain, read from
        /// the Azure AD sign-in service.
        /// </summary>
        public static TenantInfoObject GetTenantInformation(string inUserOrDomain)
        {
            string domain = inUserOrDomain ?? string.Empty;
            domain = domain.Substring(domain.LastIndexOf('@') + 1);
            var request = (HttpWebRequest)WebRequest.Create(string.Format(ConfigurationTemplate, domain));
            using (var response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                return (TenantInfoObject)new DataContractJsonSerializer(typeof(TenantInfoObject)).ReadObject(stream);
            }
        }
    }
}
