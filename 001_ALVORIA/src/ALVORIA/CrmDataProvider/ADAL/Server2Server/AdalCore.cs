using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.WebServiceClient;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using Newtonsoft.Json;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    /// <summary>
    /// An OAuth (ADAL) connection to one resource - a CRM organization, the global discovery, Graph
    /// or SharePoint - that is itself an organization service: every call goes through the Web API
    /// client of the resource with the bearer token. A connection is kept as a string
    /// (SaveConnection / LoadConnection): the class, the resource and the ADAL token cache.
    /// </summary>
    public class AdalCore : IOrganizationService
    {
        /// <summary>Resource of the global discovery service.</summary>
        protected const string GlobalDiscoTokenResource = "https://globaldisco.crm.dynamics.com/";
        private const string DataType = "Type";
        private const string DataResource = "_resourceAddress";
        private const string DataRegion = "CrmRegion";
        private const string DataCache = "TokenCache";
        private const string DataResult = "Result";

        /// <summary>Raised with the saved connection each time a user gets a new token.</summary>
        public static event Action<string> OnUserAuthenticated;

        protected bool _externalAuthenticationRequired;
        protected string _externalAuthenticationValue;
        protected Uri _targetUri;
        protected string _resourceAddress;
        protected AuthenticationResult _authResult;
        protected Func<CustomClientApp> _customCredentialSource;
        private TokenCache _tokenCache = new TokenCache();
        private AuthenticationContext _authenticationContext;
        private OrganizationWebProxyClient _proxy;
        private Guid _requestId = Guid.NewGuid();

        public AdalCore()
        {
        }

        public AdalCore(string inDataCenter)
        {
            CrmRegion = inDataCenter;
            _resourceAddress = GlobalDiscoTokenResource;
        }

        public AdalCore(Uri inCrmAddress) : this(inCrmAddress, null)
        {
        }

        public AdalCore(Uri inCrmAddress, Func<CustomClientApp> customCredentialSource)
        {
            ParseResource(inCrmAddress);
            _customCredentialSource = customCredentialSource;
        }

        #region Settings

        /// <summary>Region code of the data center (crm, crm4, crm5 ...).</summary>
        public string CrmRegion { get; set; }

        /// <summary>The resource the token is asked for: scheme and host of the address.</summary>
        public string ResourceAddress
        {
            get { return _resourceAddress; }
            set { ParseResource(new Uri(value)); }
        }

        /// <summary>OAuth settings of the running product.</summary>
        protected AdalSettings AdalConfig
        {
            get { return AdalConfiguration.Instance[ALVORIA.CrmDataProvider.DPController.DPRegistryController.Product]; }
        }

        protected virtual string AdalApplicationID
        {
            get { return _customCredentialSource?.Invoke()?.CustomClientId ?? AdalConfig.ClientId; }
        }

        protected virtual string AdalWebApplicationID
        {
            get { return AdalConfig.ClientWebAppId; }
        }

        protected virtual string _commonLoginEndpoint
        {
            get { return string.Format(AdalConfig.DefaultCommonLoginEndpoint, string.Empty, string.Format(AdalConfig.AADInstance, string.Empty)); }
        }

        /// <summary>Global discovery query of the instances this token may see.</summary>
        public string DiscoveryQuery
        {
            get { return GlobalDiscoTokenResource.TrimEnd('/') + "/api/discovery/v2.0/Instances"; }
        }

        protected AuthenticationContext AuthenticationContext
        {
            get
            {
                if (_authenticationContext == null)
                    _authenticationContext = new AuthenticationContext(_commonLoginEndpoint, false, _tokenCache);
                return _authenticationContext;
            }
        }

        protected void ParseResource(Uri inResource)
        {
            _resourceAddress = inResource.GetLeftPart(UriPartial.Authority);
        }

        #endregion

        #region Token

        /// <summary>
        /// The token of the resource: from the cache when it holds one, else asked interactively
        /// with the application id of the product.
        /// </summary>
        internal virtual AuthenticationResult AuthenticationResult
        {
            get
            {
                if ((_authResult == null || _authResult.ExpiresOn <= DateTimeOffset.UtcNow) && _externalAuthenticationRequired)
                {
                    _authResult = AcquireTokenByExternalAuthentication();
                }
                else if (_authResult == null || _authResult.ExpiresOn <= DateTimeOffset.UtcNow)
                {
                    try
                    {
                        _authResult = AuthenticationContext.AcquireTokenSilentAsync(_resourceAddress, AdalApplicationID).GetAwaiter().GetResult();
                    }
                    catch (AdalSilentTokenAcquisitionException)
                    {
                        Log("No cached token for " + _resourceAddress + ", asking the user");
                        _authResult = AuthenticationContext.AcquireToken(_resourceAddress, AdalApplicationID, new Uri(AdalConfig.RedirectUri));
                        RaiseOnUserAuthenticated();
                    }
                }
                return _authResult;
            }
        }

        /// <summary>
        /// The token of a web connection: from the sign-in answer (the address with the
        /// authorization code the user came back with); without one the user must first sign in.
        /// </summary>
        private AuthenticationResult AcquireTokenByExternalAuthentication()
        {
            Uri redirectUri = new Uri(AdalConfig.RedirectUri);
            if (string.IsNullOrEmpty(_externalAuthenticationValue))
                throw new ExternalAuthenticationRequiredException(_requestId, AdalConfiguration.CreateAuthorizationUri(ALVORIA.CrmDataProvider.DPController.DPRegistryController.Product, _resourceAddress, redirectUri.ToString()), redirectUri);
            string code = System.Web.HttpUtility.ParseQueryString(new Uri(_externalAuthenticationValue).Query)["code"];
            return AuthenticationContext.AcquireTokenByAuthorizationCodeAsync(code, redirectUri, new ClientCredential(AdalWebApplicationID, AdalConfig.ClientWebAppKey), _resourceAddress).GetAwaiter().GetResult();
        }

        public string AccessToken
        {
            get { return AuthenticationResult.AccessToken; }
        }

        public string BearerToken
        {
            get { return AccessToken; }
        }

        public virtual string RefreshTokenCid()
        {
            return AdalApplicationID;
        }

        /// <summary>Drops the token in use, so the next call takes a fresh one from the cache.</summary>
        public void RefreshToken()
        {
            _authResult = null;
            _ = AuthenticationResult;
        }

        /// <summary>Moves the connection to another resource (an organization found through discovery).</summary>
        public void ReIssue(string inResource)
        {
            ResourceAddress = inResource;
            Reset();
        }

        public void Reset()
        {
            _authResult = null;
            if (_proxy != null)
                _proxy.Dispose();
            _proxy = null;
        }

        protected void RaiseOnUserAuthenticated()
        {
            OnUserAuthenticated?.Invoke(SaveConnection(null));
        }

        /// <summary>Also receives every message the connection logs.</summary>
        public Action<string> LogHandler { get; set; }

        protected void Log(string inMessage)
        {
            LogHandler?.Invoke(inMessage);
            if (!Debugger.DebuggingIsActive)
                return;
            IDebugger debug = Debugger.UserDebugger.StartMemberDebugging(GetType().Name);
            debug.Information(inMessage);
            debug.StopMemberDebugging();
        }

        public HttpWebRequest CreateAuthenticatedWebRequest(Uri inUri)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(inUri);
            request.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + BearerToken);
            request.Accept = "application/json";
            return request;
        }

        #endregion

        #region Organization service

        public Func<Guid> ImpersonateAsUser { get; set; }

        public Guid? ImpersonateAsUserInstanced { get; set; }

        /// <summary>Web API client of the organization with the current token.</summary>
        public OrganizationWebProxyClient Proxy
        {
            get
            {
                if (_proxy == null)
                    _proxy = new OrganizationWebProxyClient(new Uri(_resourceAddress + "/XRMServices/2011/Organization.svc/web?SdkClientVersion=" + AdalConfig.SdkClientVersion), false);
                _proxy.HeaderToken = BearerToken;
                _proxy.CallerId = ImpersonateAsUserInstanced ?? ImpersonateAsUser?.Invoke() ?? Guid.Empty;
                return _proxy;
            }
        }

        public OrganizationWebProxyClient OrganizationWebProxyClient
        {
            get { return Proxy; }
        }

        public Func<IOrganizationService> OrganizationWebProxyClientInvoker
        {
            get { return () => Proxy; }
        }

        /// <summary>The organization of the connection, as discovery would list it.</summary>
        public virtual List<OrganizationDetail> Organizations
        {
            get
            {
                var organization = RetrieveMultiple(new QueryExpression("organization") { ColumnSet = new ColumnSet("friendlyname", "name") });
                var detail = new OrganizationDetail();
                detail.OrganizationId = organization[0].Id;
                detail.FriendlyName = organization[0].GetAttributeValue<string>("friendlyname");
                detail.UniqueName = organization[0].GetAttributeValue<string>("name");
                detail.Endpoints.Add(EndpointType.OrganizationService, ResourceAddress);
                detail.Endpoints.Add(EndpointType.WebApplication, ResourceAddress);
                return new List<OrganizationDetail> { detail };
            }
        }

        /// <summary>Throws when the given organization address is not the resource of this token.</summary>
        public void VerifyOrganizationUri(string inOrganizationUri)
        {
            if (string.IsNullOrWhiteSpace(inOrganizationUri))
                return;
            Uri target;
            if (!Uri.TryCreate(inOrganizationUri, UriKind.Absolute, out target))
                target = new Uri("https://" + inOrganizationUri);
            if (Uri.Compare(target, new Uri(_resourceAddress), UriComponents.Host, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) != 0)
                throw new InvalidOperationException("The connection is for " + _resourceAddress + ", not for " + inOrganizationUri);
        }

        /// <summary>Id of the enabled CRM user with the given sign-in name.</summary>
        public Guid ValidateConnection(string inUserName)
        {
            var query = new QueryExpression("systemuser") { ColumnSet = new ColumnSet("systemuserid") };
            query.Criteria.AddCondition("internalemailaddress", ConditionOperator.Equal, AdalDesktopWebApp.GetCrmUserName(inUserName));
            query.Criteria.AddCondition("isdisabled", ConditionOperator.Equal, false);
            var user = RetrieveMultiple(query).Entities.FirstOrDefault();
            if (user == null)
                throw new InvalidOperationException("No enabled CRM user " + inUserName);
            return user.Id;
        }

        public Guid Create(Entity entity) { return Proxy.Create(entity); }
        public Entity Retrieve(string entityName, Guid id, ColumnSet columnSet) { return Proxy.Retrieve(entityName, id, columnSet); }
        public void Update(Entity entity) { Proxy.Update(entity); }
        public void Delete(string entityName, Guid id) { Proxy.Delete(entityName, id); }
        public OrganizationResponse Execute(OrganizationRequest request) { return Proxy.Execute(request); }
        public void Associate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities) { Proxy.Associate(entityName, entityId, relationship, relatedEntities); }
        public void Disassociate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities) { Proxy.Disassociate(entityName, entityId, relationship, relatedEntities); }
        public EntityCollection RetrieveMultiple(QueryBase query) { return Proxy.RetrieveMultiple(query); }

        #endregion

        #region Save and load

        protected virtual void SaveData(Dictionary<string, string> data)
        {
            data.Add(DataResource, _resourceAddress);
            data.Add(DataRegion, CrmRegion);
            data.Add(DataCache, Convert.ToBase64String(_tokenCache.SerializeAdalV3()));
            if (_authResult != null)
                data.Add(DataResult, JsonConvert.SerializeObject(new { _authResult.AccessToken, _authResult.AccessTokenType, ExpiresOn = new { DateTime = _authResult.ExpiresOn.UtcDateTime, OffsetMinutes = 0 }, _authResult.IdToken, _authResult.TenantId }));
        }

        /// <summary>The connection as a string; inSaveAsType stores it as another AdalCore class.</summary>
        public string SaveConnection(Type inSaveAsType = null)
        {
            var data = new Dictionary<string, string>();
            data.Add(DataType, (inSaveAsType ?? GetType()).FullName);
            SaveData(data);
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, data);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        private static Dictionary<string, string> ReadData(string inData)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(inData)))
            {
                return (Dictionary<string, string>)new BinaryFormatter().Deserialize(stream);
            }
        }

        /// <summary>Class of a saved connection; outSource is the user name it was saved for, if any.</summary>
        public static Type ConnectionType(string inData, out string outSource)
        {
            var data = ReadData(inData);
            data.TryGetValue("_userName", out outSource);
            return typeof(AdalCore).Assembly.GetType(data[DataType], true);
        }

        public static AdalCore LoadConnection(string inData, Func<CustomClientApp> customCredentialSource)
        {
            string source;
            var core = (AdalCore)Activator.CreateInstance(ConnectionType(inData, out source), true);
            core.Restore(ReadData(inData), null, customCredentialSource);
            return core;
        }

        public static T LoadConnection<T>(string inData) where T : AdalCore
        {
            return LoadConnection<T>(inData, null, null);
        }

        public static T LoadConnection<T>(string inData, Func<CustomClientApp> customCredentialSource) where T : AdalCore
        {
            return LoadConnection<T>(inData, null, customCredentialSource);
        }

        public static T LoadConnection<T>(string inData, string inOverrideResource, Func<CustomClientApp> customCredentialSource) where T : AdalCore
        {
            var core = (T)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(T));
            core.Restore(ReadData(inData), inOverrideResource, customCredentialSource);
            return core;
        }

        private void Restore(Dictionary<string, string> data, string inOverrideResource, Func<CustomClientApp> customCredentialSource)
        {
            _tokenCache = new TokenCache();
            string value;
            if (data.TryGetValue(DataCache, out value) && !string.IsNullOrEmpty(value))
                _tokenCache.DeserializeAdalV3(Convert.FromBase64String(value));
            data.TryGetValue(DataResource, out _resourceAddress);
            data.TryGetValue(DataRegion, out value);
            CrmRegion = value;
            _customCredentialSource = customCredentialSource;
            foreach (var field in GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Where(f => f.DeclaringType != typeof(AdalCore)))
            {
                if (data.TryGetValue(field.Name, out value))
                    field.SetValue(this, field.FieldType == typeof(Uri) ? (object)(value == null ? null : new Uri(value)) : value);
            }
            if (!string.IsNullOrEmpty(inOverrideResource) && Uri.IsWellFormedUriString(inOverrideResource, UriKind.Absolute))
                _targetUri = new Uri(inOverrideResource);
        }

        /// <summary>The same sign-in, for the global discovery service.</summary>
        public static AdalCore ConvertCrmToGlobalDisco(string inCrmConnection)
        {
            AdalCore core = LoadConnection(inCrmConnection, null);
            core._targetUri = new Uri(core._resourceAddress);
            core.ReIssue(GlobalDiscoTokenResource);
            return core;
        }

        /// <summary>The saved connection, moved to another resource.</summary>
        public static string UpdateResourceInToken(string inConnection, string inResource)
        {
            AdalCore core = LoadConnection(inConnection, null);
            core.ReIssue(inResource);
            return core.SaveConnection(null);
        }

        #endregion
    }

    /// <summary>
    /// The blocking token calls of the ADAL version the code was written for, over the served
    /// package's asynchronous ones.
    /// </summary>
    public static class AuthenticationContextExtensions
    {
        public static AuthenticationResult AcquireToken(this AuthenticationContext inContext, string inResource, ClientCredential inCredential)
        {
            return inContext.AcquireTokenAsync(inResource, inCredential).GetAwaiter().GetResult();
        }

        public static AuthenticationResult AcquireToken(this AuthenticationContext inContext, string inResource, string inClientId, Uri inRedirectUri)
        {
            return inContext.AcquireTokenAsync(inResource, inClientId, inRedirectUri, new PlatformParameters(PromptBehavior.Auto)).GetAwaiter().GetResult();
        }
    }
}
