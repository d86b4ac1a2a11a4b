using System;
using System.Net;

namespace SharepointRESTAPI.Authentication.Claims
{
    /// <summary>
    /// On-premise sign-in: Windows credentials, forms credentials, or ADFS claims cookies when an
    /// ADFS or home realm server is set.
    /// </summary>
    public class SPRClaimsBasedAuthenticate : Authenticator
    {
        private readonly ClaimsHandler claims;
        private readonly NetworkCredential credential;

        public SPRClaimsBasedAuthenticate(Uri inSharepointSite, string inUserName, string inPassword, bool inFormsAuth = false, string inADFSServer = null, string inHomeRealmDiscoveryServer = null)
        {
            FormsEnabled = inFormsAuth;
            string user = inUserName ?? string.Empty;
            string domain = string.Empty;
            if (user.Contains("\\"))
            {
                domain = user.Substring(0, user.IndexOf('\\'));
                user = user.Substring(user.IndexOf('\\') + 1);
            }
            credential = new NetworkCredential(user, inPassword, domain);
            if (!string.IsNullOrWhiteSpace(inADFSServer) || !string.IsNullOrWhiteSpace(inHomeRealmDiscoveryServer))
            {
                claims = new ClaimsHandler(inSharepointSite.GetLeftPart(UriPartial.Authority), inADFSServer, string.IsNullOrWhiteSpace(inHomeRealmDiscoveryServer) ? inADFSServer : inHomeRealmDiscoveryServer, inUserName, inPassword);
            }
        }

        public bool FormsEnabled { get; }

        public override void AddAuthentication(SPWebClientBase inWebClient)
        {
            if (claims != null && claims.IsCookieEnabledScenario)
            {
                inWebClient.Cookies = claims.GetCookies();
                return;
            }
            inWebClient.EnableFormsBase = FormsEnabled;
            inWebClient.RequestCredentials = credential;
        }
    }
}
