using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.Attributes;
using ALVORIA.CrmDataProvider.Helper;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    /// <summary>
    /// Web-app connection that authenticates with client credentials against the tenant derived
    /// from the user name.
    /// </summary>
    public class AdalDesktopWebApp : AdalCore
    {
        string _userName;
        string _tentantID;
        Guid _internalTokenLessImpersonate = Guid.Empty;

        public AdalDesktopWebApp(string inUserName, Uri inCrmAddress, Func<CustomClientApp> customCredentialSource = null) : base(inCrmAddress,customCredentialSource)
        {
            _externalAuthenticationRequired = false;
            _externalAuthenticationValue = null;

            UserName = inUserName;
        }

        /// <summary>
        /// Keeps the first and last '@' parts when there are more than two, e.g. "a@b@c" gives
        /// "a@c"; otherwise the input is returned unchanged, including null.
        /// </summary>
        public static string GetDomainUserName(string inUserName)
        {
            string[] userParts = (inUserName ?? string.Empty).Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
            if (userParts.Length > 2)  // the user name has extension that is not really part of the username in AD - such as contoso.com@contoso12341o981251015.onmicrosoft.com will be shortened to contoso.com@contoso.com
            {
                return string.Join("@", new[] { userParts.First(), userParts.Last() });
            }
            return inUserName;
        }
        /// <summary>
        /// Keeps the first two '@' parts when there are more than two, e.g. "a@b@c" gives "a@b";
        /// otherwise the input is returned unchanged.
        /// </summary>
        public static string GetCrmUserName(string inUserName)
        {
            string[] userParts = (inUserName ?? string.Empty).Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
            if (userParts.Length > 2)  // the user name has extension that is not really part of the username in AD - such as contoso.com@contoso12341o981251015.onmicrosoft.com will be shortened to contoso.com@contoso.com
            {
                return string.Join("@", new[] { userParts.First(), userParts.Skip(1).First() });
            }

            return inUserName;
        }

        /// <summary>
        /// Returns the last '@' part only when there are more than two parts, e.g. "a@b@c" gives
        /// "c"; otherwise an empty string.
        /// </summary>
        public static string TenantInfo(string inUserName)
        {
            string[] userParts = (inUserName ?? string.Empty).Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
            if (userParts.Length > 2)  // the user name has extension that is not really part of the username in AD - such as contoso.com@contoso12341o981251015.onmicrosoft.com will be shortened to contoso.com@contoso.com
            {
                return userParts.Last();
            }
            return string.Empty;
        }

        public string UserName { get { return _userName; } set { _userName = value; } }
        public string DomainUserName { get { return GetDomainUserName(UserName); } }
        public string CrmUserName { get { return GetCrmUserName(UserName); } }
       

        /// <summary>
        /// Excluded from serialization, so it is not restored by Load.
        /// </summary>
        [IgnoreFromSerialization]
        public Guid InternalTokenLessImpersonate
        {
            get { return _internalTokenLessImpersonate; }
            set { _internalTokenLessImpersonate = value; }
        }

        /// <summary>
        /// The base data is written first; the key is the field name "_userName", and Add throws if
        /// the base already used that key.
        /// </summary>
        protected override void SaveData(Dictionary<string, string> data)
        {
            base.SaveData(data);
            data.Add(nameof(_userName), _userName);
        }

        /// <summary>
        /// The login authority is tenant-specific, so reading it triggers the TenantID lookup.
        /// </summary>
        protected override string _commonLoginEndpoint
        {
            get
            {
                return AdalConfig.AADInstance + TenantID;
            }
        }

        /// <summary>
        /// Builds a single entry from the first organization record, with both endpoints pointing
        /// at ResourceAddress; an empty result makes organization[0] throw.
        /// </summary>
        public override List<OrganizationDetail> Organizations
        {
            get
            {
                try
                {
                    var organizationDetails = new List<OrganizationDetail>();
                    OrganizationDetail organizationDetail = new OrganizationDetail();
                    var orgs = new QueryExpression("organization");
                    orgs.ColumnSet = new ColumnSet("friendlyname");
                    var organization = RetrieveMultiple(orgs);
                    organizationDetail.OrganizationId = organization[0].Id;
                    organizationDetail.FriendlyName = organization[0].GetAttributeValue<string>("friendlyname");
                    // The unique name is the organization id written as 32 hex digits without
                    // dashes.
                    organizationDetail.UniqueName = organization[0].Id.ToString("N");
                    organizationDetail.Endpoints.Add(EndpointType.OrganizationService, this.ResourceAddress);
                    organizationDetail.Endpoints.Add(EndpointType.WebApplication, this.ResourceAddress);
                    organizationDetails.Add(organizationDetail);
                    return organizationDetails;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public static AdalDesktopWebApp Load(string inData, Func<CustomClientApp> customCredentialSource = null)
        {
            return LoadConnection<AdalDesktopWebApp>(inData, customCredentialSource);
        }

        protected override string AdalApplicationID
        {
            get
            {
                return AdalConfig.ClientWebAppId;
            }
        }


        /// <summary>
        /// Custom Client Id implementation - in this case is prefered to use custom implementation - due that there will be too many TokenContexts - one for each clientId
        /// </summary>
        internal override AuthenticationResult AuthenticationResult
        {
            get
            {
                if (_authResult == null)
                {
                    // A custom credential, when present, takes precedence over the configured
                    // web-app id and key.
                    ClientCredential credentials = (_customCredentialSource?.Invoke()?.ClientCredential ?? new ClientCredential(AdalConfig.ClientWebAppId, AdalConfig.ClientWebAppKey));
                    // The result is cached, so the token is acquired only once per instance; the
                    // event is raised only when a result is returned.
                    _authResult =  AuthenticationContext.AcquireToken(ResourceAddress, credentials);
                    if (_authResult != null)
                    {
                        RaiseOnUserAuthenticated();
                    }
                }
                return _authResult;
            }
        }

        public string TenantID
        {
            get
            {
                // Resolved once and then cached; a lookup failure throws and is retried on the
                // next read.
                if (_tentantID == null)
                {
                    var tenantInfo = TenantInformation.GetTenantInformation(this.DomainUserName);
                    _tentantID = tenantInfo.authorization_endpoint.Substring(tenantInfo.authorization_endpoint.IndexOf('/', 9) + 1, 36);
                }
                return _tentantID;
            }
        }

        /// <summary>
        /// SecurityToken = User token created with Create User token message. The token is currently valid if the expiration time is higher that utcNow
        /// UserProvided = Somehow matches the user name from the token
        /// ClientApp = Somehow matches the CustomClient ID or the default AdalWebApplicationID      
        /// </summary>
        /// <param name="inSecurityToken"></param>
        public void VerifySecurityToken(string inUser, string inSecurityToken, InitParameters inIP = null)
        {
            // Returns early without any check when the init parameters supply a custom client id.
            if (inIP != null)
            {
                // this technique is not used for client applications
                if(inIP.CustomCredentialsHandler?.Invoke()?.CustomClientId != null)
                {
                    return; 
                }
            }

            WhoAmIResponse wai = (WhoAmIResponse)Execute(new WhoAmIRequest());
            Guid securityToken = Guid.Empty;
            // Any decode failure, and an empty decoded value, are both reported as
            // MissingTokenException.
            try
            {
                var decodedToken = Base64EncodeDecode.Base64Decode(inSecurityToken);
                if (!string.IsNullOrEmpty(decodedToken))
                {
                    inSecurityToken = decodedToken;
                    if(inIP != null)
                    {
                        // Stores the decoded token as the password so that later contexts built
                        // from inIP use the same value.
                        inIP.UserPassword = inSecurityToken; // Update the user passowrd if a valid token was provided. Helps to Dynamic resolve inner context which is using xrmex credentials container.
                    }
                }
                else
                {
                    throw new MissingTokenException("Missing Token in credentials");
                }
            }
            catch (Exception ex)
            {
                throw new MissingTokenException("Missing Token in credentials", ex);
            }

            if (!Guid.TryParse(inSecurityToken, out securityToken))
                throw new FormatMismatchTokenException("The provided SecurityToken is not Guid value"); 


            QueryExpression queryToken = new QueryExpression("the_usertoken");
            queryToken.ColumnSet = new ColumnSet("the_usertokenid", "the_clientapp", "the_userprovided");
            // The query returns the token records provided for the caller's user id; the one keyed
            // by the supplied token is picked from them.
            queryToken.Criteria.AddCondition("the_userprovided", ConditionOperator.In, wai.UserId, securityToken);
            EntityCollection ec = RetrieveMultiple(queryToken);
            Entity the_usertoken = ec.Entities.Where(e => e.Id == securityToken).FirstOrDefault();

            // FirstOrDefault can yield null here; a missing record is reported with this message.
            if (the_usertoken == null || !the_usertoken.Contains("the_usertokenid"))
            {
                throw new MissingTokenException("The SecurityToken cannot be found or you don't have read privileges to the UserToken table in your CRM connection");
            }

            // The expected application id is the custom client id when available, otherwise
            // AdalWebApplicationID; it must parse as a Guid.
            Guid appToken = new Guid(_customCredentialSource?.Invoke()?.CustomClientId ?? AdalWebApplicationID);
            // Both conditions must hold: the token's record names this application, and it was
            // provided for the calling user.
            if (the_usertoken.GetAttributeValue<string>("the_clientapp")?.Like(appToken.ToString()) != true || the_usertoken.GetAttributeValue<EntityReference>("the_userprovided")?.Id != wai.UserId)
            {
                throw new InvalidTokenException("The SecurityToken is used for an different user or different application");
            }
        }
    }
}
