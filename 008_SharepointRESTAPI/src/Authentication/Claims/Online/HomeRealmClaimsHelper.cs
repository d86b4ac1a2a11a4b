using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace SharepointRESTAPI.Authentication.Claims.Online
{
    /// <summary>
    /// Gets the FedAuth cookies for an ADFS secured site: a WS-Trust 1.3 username request to the
    /// home realm ADFS, whose token is then posted to the site's /_trust/ sign-in page.
    /// </summary>
    public static class HomeRealmClaimsHelper
    {
        private const string rstTemplate =
            "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"{3}\">" +
            "<s:Header><a:Action s:mustUnderstand=\"1\">http://docs.oasis-open.org/ws-sx/ws-trust/200512/RST/Issue</a:Action>" +
            "<a:To s:mustUnderstand=\"1\">{0}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"{4}\"><o:UsernameToken u:Id=\"uuid-{5}\">" +
            "<o:Username>{1}</o:Username><o:Password>{2}</o:Password></o:UsernameToken></o:Security></s:Header>" +
            "<s:Body><trust:RequestSecurityToken xmlns:trust=\"http://docs.oasis-open.org/ws-sx/ws-trust/200512\">" +
            "<wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\"><a:EndpointReference><a:Address>{6}</a:Address></a:EndpointReference></wsp:AppliesTo>" +
            "<trust:KeyType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Bearer</trust:KeyType>" +
            "<trust:RequestType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Issue</trust:RequestType>" +
            "</trust:RequestSecurityToken></s:Body></s:Envelope>";

        public static void GetSamlToken(CachedCookieContainer inContainer)
        {
            ClaimsHandler handler = inContainer.Controller;
            string endpoint = handler.UsernameMixedEndpoint;
            string appliesTo = handler.RelyingPartyTrustIdentifiers(inContainer.TargetUrl)[0];
            string envelope = string.Format(rstTemplate, endpoint, HttpUtility.HtmlEncode(handler.SpUserName), HttpUtility.HtmlEncode(handler.SpPassword),
                ClaimsHandler.wsu, ClaimsHandler.wsse, Guid.NewGuid(), appliesTo);

            string response = Post(endpoint, "application/soap+xml; charset=utf-8", envelope, null);
            Match token = Regex.Match(response, "<trust:RequestSecurityTokenResponseCollection.*</trust:RequestSecurityTokenResponseCollection>", RegexOptions.Singleline);
            if (!token.Success) { return; }

            CookieContainer cookies = new CookieContainer();
            string signin = inContainer.TargetUrl.TrimEnd('/') + "/_trust/";
            Post(signin, "application/x-www-form-urlencoded", "wa=wsignin1.0&wctx=" + inContainer.Wctx + "&wresult=" + HttpUtility.UrlEncode(token.Value), cookies);
            foreach (Cookie cookie in cookies.GetCookies(new Uri(signin)))
            {
                inContainer.CookieContents[cookie.Name] = cookie.Value;
            }
        }

        private static string Post(string inUrl, string inContentType, string inBody, CookieContainer inCookies)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(inUrl);
            request.Method = "POST";
            request.ContentType = inContentType;
            request.UserAgent = ClaimsHandler.userAgent;
            request.AllowAutoRedirect = false;
            request.CookieContainer = inCookies;
            byte[] body = Encoding.UTF8.GetBytes(inBody);
            using (Stream stream = request.GetRequestStream()) { stream.Write(body, 0, body.Length); }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
