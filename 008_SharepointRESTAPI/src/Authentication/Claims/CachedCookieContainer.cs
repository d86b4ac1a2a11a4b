/*
 * Caches claims cookies for one SharePoint target URL and derives the forms and ADFS logon URLs
 * from that URL. Reading Cookies for the first time, or after cookieExpiry passes, clears
 * CookieContents and passes this object to HomeRealmClaimsHelper.GetSamlToken. It then turns
 * whatever name/value pairs CookieContents holds into a CookieContainer, which is cached in
 * m_cookies. The owning ClaimsHandler is kept as Controller and can supply the debugger Guid.
 */
using System.Collections.Generic;
using System.Net;
using System;
using System.Web;
using SharepointRESTAPI.Authentication.Claims.Online;
namespace SharepointRESTAPI.Authentication.Claims
{
    public class CachedCookieContainer
    {
        /// <summary>
        /// Starts at DateTime.MaxValue, so unless code in the assembly lowers it, the cache is
        /// rebuilt only while m_cookies is still null.
        /// </summary>
        internal DateTime cookieExpiry = DateTime.MaxValue;
        public Dictionary<string, string> CookieContents = new Dictionary<string, string>();
        private CookieContainer m_cookies = null;
        private string
        m_logonPageResponse;
        internal Guid
        debuggerGuid = Guid.Empty;
        private string
        m_targetUrl;
        public Uri Host;
        private ClaimsHandler
        m_controller;

        /// <summary>
        /// An explicit debugger Guid wins; the controller's Guid is used only when none was passed
        /// and the controller's is non-empty.
        /// </summary>
        public CachedCookieContainer(string inTargetUrl, ClaimsHandler inController, Nullable<System.Guid> inExternalDebuggerGuid = default(Nullable<System.Guid>))
        {
            TargetUrl = inTargetUrl;
            m_controller = inController;
            if ((inExternalDebuggerGuid.HasValue))
            {
                debuggerGuid = inExternalDebuggerGuid.Value;
            }
            if ((inController != null) && (inController.DebuggerGuid != Guid.Empty) && (debuggerGuid == Guid.Empty))
            {
                debuggerGuid = inController.DebuggerGuid;
            }
        }

        public string LogonPageResponse {
            get { return m_logonPageResponse; }
            set { m_logonPageResponse = value; }
        }
        public string TargetUrl {
            get { return m_targetUrl; }
            set { m_targetUrl = value; }
        }

        public ClaimsHandler Controller {
            get { return m_controller; }
        }
        // Web context propagated from origin to target system
        public string Wctx {
            get { return HttpUtility.UrlEncode(TargetUrl.TrimEnd(new char[] {
        '/'
      }) + "/_forms/default.aspx?ReturnUrl=/_layouts/15/AuthenticateSTS.aspx?"); }
        }
        // Logon request redirected to target application
        public string LogonRequestUri {
            get {
                return TargetUrl.TrimEnd(new char[] {
          '/'
        }) + "/adfs/ls/";
            }
        }

        // Shareable cookies to access the application
        public CookieContainer Cookies {
            get {
                // Either a missing or an expired cache sends the read to GetCookies, which checks
                // the same condition again before fetching.
                if ((m_cookies == null | DateTime.Now > cookieExpiry))
                {
                    return GetCookies(m_targetUrl);
                }
                return m_cookies;
            }
        }

        public string CookieNameTemplate {
            get {
                // generic cookie name for sharepoint claims / FedAuth implementation
                return "FedAuth%";
            }
        }
        private CookieContainer GetCookies(string AppUrl)
        {
            if (m_cookies == null | DateTime.Now > cookieExpiry)
            {
                // Emptied before the token call so that pairs from an earlier fetch are not turned
                // into cookies again.
                CookieContents.Clear();
                HomeRealmClaimsHelper.GetSamlToken(this);
                if (CookieContents.Count > 0)
                {
                    var uri = new Uri(AppUrl);
                    CookieContainer result = new CookieContainer();
                    foreach (var kvp in CookieContents)
                    {
                        // Each cookie is scoped to the target host with path "/", is marked Secure
                        // only for an https target, and shares the cached expiry.
                        var c = new Cookie(kvp.Key, kvp.Value)
                        {
                            Expires = cookieExpiry,
                            Path = "/",
                            Secure = (uri.Scheme.ToLower() == "https"),
                            HttpOnly = true,
                            Domain = uri.Host
                        };
                        result.Add(c);
                    }
                    m_cookies = result;
                    return result;
                }
                // Nothing is cached here, so m_cookies stays null and the next read of Cookies
                // tries the fetch again.
                return null;
            }
            return m_cookies;
        }
    }

}
