using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Newtonsoft.Json.Linq;
using SharepointRESTAPI.Authentication;
using SharepointRESTAPI.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography.X509Certificates;

namespace SharepointRESTAPI.ADAL
{
    /// <summary>
    /// Sign-in hosts of the Azure clouds.
    /// </summary>
    public static class SPRAuthenticatorTemplateList
    {
        public enum eTrustedHoster
        {
            AzureWorldWide,
            AzureGermany,
            AzureChina,
            AzureUSGovernment,
            Custom
        }

        public static string Host(eTrustedHoster inHoster, string inCustomHost)
        {
            switch (inHoster)
            {
                case eTrustedHoster.AzureGermany: return "login.microsoftonline.de";
                case eTrustedHoster.AzureChina: return "login.chinacloudapi.cn";
                case eTrustedHoster.AzureUSGovernment: return "login.microsoftonline.us";
                case eTrustedHoster.Custom: return inCustomHost;
                default: return "login.microsoftonline.com";
            }
        }
    }

    /// <summary>
    /// The application registration used for app-only sign-in.
    /// </summary>
    public class SPRAuthenticatorConfiguration
    {
        public string AuthorityHost { get; set; } = SPRAuthenticatorTemplateList.Host(SPRAuthenticatorTemplateList.eTrustedHoster.AzureWorldWide, null);
        public string ClientId { get; set; }
        public string CertificateThumbprint { get; set; }

        public Uri GetConsentUri(Guid inTenantId)
        {
            return new Uri($"https://{AuthorityHost}/{inTenantId:D}/adminconsent?client_id={ClientId}");
        }
    }

    /// <summary>
    /// Sends a bearer token with every request; derived classes say how the token is had.
    /// </summary>
    public abstract class SPRTokenAuthenticator : Authenticator
    {
        public override void AddAuthentication(SPWebClientBase inWebClient)
        {
            inWebClient.SetHeader("Authorization", "Bearer " + AccessToken());
        }

        protected abstract string AccessToken();
    }

    public class SPRPReGeneratedTokenAuthenticator : SPRTokenAuthenticator
    {
        private readonly string token;

        public SPRPReGeneratedTokenAuthenticator(string inToken)
        {
            token = inToken;
        }

        protected override string AccessToken() => token;
    }

    /// <summary>
    /// A stored server-to-server connection: base64 of a binary serialized string dictionary whose
    /// "Result" holds the JSON auth result and whose "Resource" names the site.
    /// </summary>
    public class SPRServer2ServerBasedAuthenticate : SPRTokenAuthenticator
    {
        private readonly string token;

        public SPRServer2ServerBasedAuthenticate(string inConnection)
        {
            BinaryFormatter formatter = new BinaryFormatter { Binder = new StringDictionaryBinder() };
            var data = (Dictionary<string, string>)formatter.Deserialize(new MemoryStream(Convert.FromBase64String(inConnection)));
            token = (string)JObject.Parse(data["Result"])["AccessToken"];
            data.TryGetValue("Resource", out string resource);
            Resource = resource;
        }

        public string Resource { get; }

        protected override string AccessToken() => token;

        private sealed class StringDictionaryBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != typeof(Dictionary<string, string>) && type != typeof(KeyValuePair<string, string>) && type != typeof(KeyValuePair<string, string>[])
                    && type != EqualityComparer<string>.Default.GetType() && type != typeof(string))
                {
                    throw new System.Runtime.Serialization.SerializationException("Unexpected type in connection: " + typeName);
                }
                return type;
            }
        }
    }

    /// <summary>
    /// Base of the sign-ins that ask Azure AD for a token of the site's resource.
    /// </summary>
    public abstract class SPRAdalAuthenticator : SPRTokenAuthenticator
    {
        protected SPRAdalAuthenticator(Uri inSharepointRoot, string inTenant)
        {
            Resource = inSharepointRoot.GetLeftPart(UriPartial.Authority);
            TenantName = string.IsNullOrEmpty(inTenant) ? "common" : inTenant;
        }

        public SPRAuthenticatorConfiguration Configuration { get; } = new SPRAuthenticatorConfiguration();
        public string Resource { get; }
        public string TenantName { get; }

        protected AuthenticationContext Context => new AuthenticationContext($"https://{Configuration.AuthorityHost}/{TenantName}");

        protected override string AccessToken()
        {
            try
            {
                return Acquire().AccessToken;
            }
            catch (AdalServiceException ex) when (ex.Message.Contains("AADSTS65001") || ex.ErrorCode == "consent_required")
            {
                Guid.TryParse(TenantName, out Guid tenant);
                throw new MissingConsentException(Configuration.GetConsentUri(tenant).ToString(), ex);
            }
        }

        protected abstract AuthenticationResult Acquire();
    }

    public class SPRCredentialBasedAuthenticate : SPRAdalAuthenticator
    {
        private readonly string user;
        private readonly string password;

        public SPRCredentialBasedAuthenticate(Uri inSharepointRoot, string inUserName, string inPassword) : base(inSharepointRoot, null)
        {
            user = inUserName;
            password = inPassword;
        }

        protected override AuthenticationResult Acquire()
        {
            return Context.AcquireTokenAsync(Resource, Configuration.ClientId, new UserPasswordCredential(user, password)).GetAwaiter().GetResult();
        }
    }

    public class SPRSecretBasedAuthenticate : SPRAdalAuthenticator
    {
        private readonly ClientCredential credential;

        public SPRSecretBasedAuthenticate(Uri inSharepointRoot, string inClientId, string inClientSecret) : base(inSharepointRoot, null)
        {
            Configuration.ClientId = inClientId;
            credential = new ClientCredential(inClientId, inClientSecret);
        }

        protected override AuthenticationResult Acquire()
        {
            return Context.AcquireTokenAsync(Resource, credential).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// App-only sign-in with the certificate named by Configuration.CertificateThumbprint, taken
    /// from the current user's store.
    /// </summary>
    public class SPRCertBasedAuthenticate : SPRAdalAuthenticator
    {
        private string customAzureHost;

        public SPRCertBasedAuthenticate(Uri inSharepointRoot, string inTenantInfo) : this(SPRAuthenticatorTemplateList.eTrustedHoster.AzureWorldWide, inSharepointRoot, inTenantInfo,
            Guid.TryParse(inTenantInfo, out Guid id) ? id : Guid.Empty)
        { }

        public SPRCertBasedAuthenticate(SPRAuthenticatorTemplateList.eTrustedHoster inHoster, Uri inSharepointRoot, string inTenantName, Guid inTenantId) : base(inSharepointRoot, inTenantName)
        {
            AuthHost = inHoster;
            TenantID = inTenantId;
            Configuration.AuthorityHost = SPRAuthenticatorTemplateList.Host(inHoster, null);
        }

        public SPRAuthenticatorTemplateList.eTrustedHoster AuthHost { get; }
        public Guid TenantID { get; }

        public string CustomAzureHost
        {
            get => customAzureHost;
            set
            {
                customAzureHost = value;
                if (AuthHost == SPRAuthenticatorTemplateList.eTrustedHoster.Custom) { Configuration.AuthorityHost = value; }
            }
        }

        protected override AuthenticationResult Acquire()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                var found = store.Certificates.Find(X509FindType.FindByThumbprint, Configuration.CertificateThumbprint ?? string.Empty, false);
                if (found.Count == 0)
                {
                    throw new InvalidOperationException("Certificate " + Configuration.CertificateThumbprint + " not found.");
                }
                return Context.AcquireTokenAsync(Resource, new ClientAssertionCertificate(Configuration.ClientId, found[0])).GetAwaiter().GetResult();
            }
            finally
            {
                store.Close();
            }
        }
    }
}
