using System;
using System.Collections.Generic;
using System.Linq;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    /// <summary>The application (client id) an OAuth request is made for.</summary>
    public class ClientKey
    {
        public ClientKey(string inClientId)
        {
            ClientId = inClientId;
        }

        public string ClientId { get; private set; }
    }

    /// <summary>
    /// The parameters of an OAuth authorize request; ToString gives them as the query ("?a=b&amp;c=d")
    /// that is put after the endpoint.
    /// </summary>
    public class RequestParameters : Dictionary<string, string>
    {
        public RequestParameters(string inResource, ClientKey inClientKey)
        {
            this[AdalIdHelper.OAuth2Resource] = inResource;
            this[AdalIdHelper.OAuth2ClientId] = inClientKey.ClientId;
        }

        public override string ToString()
        {
            return "?" + string.Join("&", this.Where(p => p.Value != null).Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }
    }

    /// <summary>The OAuth parameter names and values the authorize request uses.</summary>
    public static class AdalIdHelper
    {
        public const string OAuth2Resource = "resource";
        public const string OAuth2ClientId = "client_id";
        public const string OAuth2ResponseType = "response_type";
        public const string OAuth2Code = "code";
        public const string OAuth2Prompt = "prompt";
        public const string OAuth2Prompt_Select_Account = "select_account";
        public const string OAuth2RedirectUri = "redirect_uri";
        public const string OAuth2ResponseMode = "response_mode";
        public const string OAuth2ResponseMode_FormPost = "form_post";

        /// <summary>Adds the client library and version the request comes from.</summary>
        public static void AddAsQueryParameters(RequestParameters inParameters)
        {
            inParameters["x-client-SKU"] = "PCL.Desktop";
            inParameters["x-client-Ver"] = typeof(Microsoft.IdentityModel.Clients.ActiveDirectory.AuthenticationContext).Assembly.GetName().Version.ToString();
        }
    }

    public static class HttpHelper
    {
        /// <summary>Appends the query parameters of the ExtraQueryParameter environment variable, if set.</summary>
        public static string CheckForExtraQueryParameter(string inUrl)
        {
            string extra = Environment.GetEnvironmentVariable("ExtraQueryParameter");
            if (string.IsNullOrWhiteSpace(extra))
                return inUrl;
            return inUrl + (inUrl.Contains("?") ? "&" : "?") + extra.Trim('&', '?');
        }
    }
}
