/*
 * Sets up a SharePoint Online connection, and each constructor picks a different authenticator.
 * The options are a pre-generated token, a server-to-server connection string, user credentials,
 * certificate tenant information (given as a string, a Guid or a saved dictionary) and a client id
 * with secret. FormatLoginName builds membership claim strings. SaveInternal and ConsentUri cast
 * the authenticator to SPRCertBasedAuthenticate, so they only work on instances built by a
 * certificate-based constructor; any other instance throws InvalidCastException. The maximum path
 * length is raised to 400.
 */
using SharepointRESTAPI.ADAL;
using SharepointRESTAPI.Authentication.Claims;
using SharepointRESTAPI.JSON.Sharepoint;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SharepointRESTAPI
{
    public class SharepointOnline : SharepointBase
    {
        /// <summary>
        /// The input must be "base64Token|hostUri" with exactly one '|'; otherwise an
        /// ArgumentException is thrown. The base64 part is decoded and read as ASCII to form the
        /// token. Because no base constructor takes the Uri here, Initialize is called explicitly.
        /// The context info is prefilled with the host Uri as both the site URL and the web URL.
        /// </summary>
        public SharepointOnline(string inPreAuthenticatedToken, int inTokenLifeTime)
        {
            string[] parts = inPreAuthenticatedToken.Split('|');
            if (parts.Length != 2)
            {
                throw new ArgumentException("expecting string in the format of ByteArrayToken|HostURI");
            }
            _authenticator = new SPRPReGeneratedTokenAuthenticator(Encoding.ASCII.GetString(Convert.FromBase64String(parts[0])));
            Initialize(new Uri(parts[1]));
            _contextInfo = new JSONContextInfo()
            {
                SiteFullUrl = parts[1],
                WebFullUrl = parts[1]
            };
        }

        /// <summary>
        /// The authenticator must be created first, because the root Uri passed to Initialize comes
        /// from its Resource property.
        /// </summary>
        public SharepointOnline(string inServer2ServerConnection)
        {
            _authenticator = new SPRServer2ServerBasedAuthenticate(inServer2ServerConnection);
            Initialize(new Uri(((SPRServer2ServerBasedAuthenticate)_authenticator).Resource));
        }

        /// <summary>
        /// SharepointRoot can be read here because the base constructor has already run with
        /// inSharepointSite.
        /// </summary>
        public SharepointOnline(Uri inSharepointSite, string inUserName, string inPassword) : base(inSharepointSite)
        {
            _authenticator = new SPRCredentialBasedAuthenticate(
                SharepointRoot,
                inUserName,
                inPassword);
        }

        public SharepointOnline(Uri inSharepointSite, string inTenantInfo) : base(inSharepointSite)
        {
            _authenticator = new SPRCertBasedAuthenticate(
               SharepointRoot,
               inTenantInfo);
        }

        /// <summary>
        /// The tenant name is the Guid in "D" format, meaning 32 hex digits with hyphens. The
        /// hoster is fixed to AzureWorldWide.
        /// </summary>
        public SharepointOnline(Uri inSharepointSite, Guid inTenantInfo) : base(inSharepointSite)
        {
            _authenticator = new SPRCertBasedAuthenticate(
                SPRAuthenticatorTemplateList.eTrustedHoster.AzureWorldWide,
                SharepointRoot,
                inTenantInfo.ToString("D"),
                inTenantInfo);
        }

        /// <summary>
        /// The resource key that SaveInternal writes is not read back here. The customhost value
        /// may be null, because the cast to string accepts it.
        /// </summary>
        public SharepointOnline(Dictionary<string, object> inData) : base((Uri)inData[nameof(OnlineSettingKey.sharepointUri)])
        {
            _authenticator = new SPRCertBasedAuthenticate(
                (SPRAuthenticatorTemplateList.eTrustedHoster)inData[nameof(OnlineSettingKey.azureHoster)],
                SharepointRoot,
                (string)inData[nameof(OnlineSettingKey.tenantName)],
                (Guid)inData[nameof(OnlineSettingKey.tenantId)])
            {
                CustomAzureHost = (string)inData[nameof(OnlineSettingKey.customhost)]
            };
        }

        /// <summary>
        /// The client id and secret come before the site Uri. This keeps the signature apart from
        /// the (Uri, string, string) credential constructor.
        /// </summary>
        public SharepointOnline(string inClientId, string inClientSecret, Uri inSharepointSite) : base(inSharepointSite)
        {
            _authenticator = new SPRSecretBasedAuthenticate(
                SharepointRoot,
                inClientId,
                inClientSecret);
        }

        static string MembershipLoginFormat = "i:0#.f|membership|{0}";

        public override int MaxPathLength => 400;

        public override string FormatLoginName(string inUserLogin)
        {
            if (string.IsNullOrEmpty(inUserLogin)) { return null; }
            if (inUserLogin.Contains("@"))
            {
                return string.Format(SharepointOnline.MembershipLoginFormat, inUserLogin);
            }
            else if (inUserLogin.Contains("\\"))
            {
                string[] parts = inUserLogin.Split('\\');
                return string.Format(SharepointOnline.MembershipLoginFormat, (parts[1] + "@" + parts[0]));
            }
            return null;
        }

        /// <summary>
        /// Writes keys that match OnlineSettingKey. Reloading through the dictionary constructor
        /// restores every key except resource.
        /// </summary>
        protected override object SaveInternal()
        {
            return new Dictionary<string, object>()
            {
                {OnlineSettingKey.azureHoster.ToString(), ((SPRCertBasedAuthenticate)this._authenticator).AuthHost},
                {OnlineSettingKey.customhost.ToString(), ((SPRCertBasedAuthenticate)this._authenticator).CustomAzureHost},
                {OnlineSettingKey.sharepointUri.ToString(), this.InitialSharepointUri},
                {OnlineSettingKey.resource.ToString(), ((SPRCertBasedAuthenticate)this._authenticator).Resource},
                {OnlineSettingKey.tenantName.ToString(), ((SPRCertBasedAuthenticate)this._authenticator).TenantName},
                {OnlineSettingKey.tenantId.ToString(), ((SPRCertBasedAuthenticate)this._authenticator).TenantID},
            };
        }

        /// <summary>
        /// Asks the authenticator's configuration for the consent address for the current tenant
        /// id.
        /// </summary>
        public Uri ConsentUri
        {
            get
            {
                return ((SPRCertBasedAuthenticate)_authenticator).Configuration.GetConsentUri(((SPRCertBasedAuthenticate)_authenticator).TenantID);
            }
        }

        private enum OnlineSettingKey
        {
            azureHoster = 0,
            customhost = 1,
            sharepointUri = 2,
            resource = 3,
            tenantName = 4,
            tenantId = 5,
        }
    }
}
