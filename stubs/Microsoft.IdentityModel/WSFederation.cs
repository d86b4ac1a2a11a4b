// Stand-in for the WS-Federation passive sign-in of Windows Identity Foundation 3.5 (Microsoft.IdentityModel,
// not served on NuGet): the module builds the sign-in request URL for its issuer (wa, wtrealm, wctx).
using System;

namespace Microsoft.IdentityModel.Protocols.WSFederation
{
    public class SignInRequestMessage
    {
        public SignInRequestMessage(Uri baseUrl, string realm, string context)
        {
            RequestUrl = baseUrl.AbsoluteUri + (string.IsNullOrEmpty(baseUrl.Query) ? "?" : "&") + "wa=wsignin1.0&wtrealm="
                + Uri.EscapeDataString(realm ?? string.Empty) + "&wctx=" + Uri.EscapeDataString(context);
        }

        public string RequestUrl { get; private set; }
    }
}

namespace Microsoft.IdentityModel.Web
{
    using Microsoft.IdentityModel.Protocols.WSFederation;

    public class WSFederationAuthenticationModule
    {
        public string Realm { get; set; }
        public string Issuer { get; set; }

        public SignInRequestMessage CreateSignInRequest(string uniqueId, string returnUrl, bool rememberMeSet)
        {
            string context = "rm=" + (rememberMeSet ? "1" : "0") + "&id=" + uniqueId + "&ru=" + Uri.EscapeDataString(returnUrl ?? string.Empty);
            return new SignInRequestMessage(new Uri(Issuer), Realm, context);
        }
    }
}
