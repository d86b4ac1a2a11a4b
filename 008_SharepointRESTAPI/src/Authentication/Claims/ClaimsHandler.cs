/*
 * Holds SharePoint and ADFS settings and credentials, derives the ADFS endpoint and realm URLs,
 * and gets claims cookies through a CachedCookieContainer that points back to this handler.
 * GetCookies creates that cache on first use, and if it yields no cookies, it discards the cache
 * and builds a new one once. CookieContents and AttachCookiesToHeader both go through GetCookies,
 * so the fetch happens before the pairs are read. RelyingPartyTrustIdentifiers can add entries to
 * the stored identifier list, and those entries stay for later calls.
 */
using System;
using System.Collections.Generic;
using System.Net;
using SharepointRESTAPI.Authentication.Claims.Online;
namespace SharepointRESTAPI.Authentication.Claims
{
    public class ClaimsHandler
    {

        public static string wsse = @"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        public static string wsu = @"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        public static string userAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64; rv:52.0) Gecko/20100101 Firefox/52.0";

        // SharePoint and ADFS tenant
        internal string SharePointUrl;

        internal string AdfsAuthUrl;
        internal string SpUserName;
        internal string SpPassword;
        internal string AdfsHomeRealmUrl;

        private CachedCookieContainer m_cachedCookies;

        /// <summary>
        /// The setter copies entries into this list rather than replacing it, and a null value just
        /// empties it.
        /// </summary>
        private List<string> m_rpids = new List<string>();
        private static object __lockObject = new object();

        internal Guid DebuggerGuid = Guid.Empty;

        internal string GetSharePointUrl()
        {
            return SharePointUrl;
        }

        public List<string> RelyingPartyTrustIdentifiersSP {
            get {
                if ((m_rpids == null))
                {
                    m_rpids = new List<string>();
                }
                return m_rpids;
            }
            set {
                if ((value != null))
                {
                    RelyingPartyTrustIdentifiersSP.Clear();
                    RelyingPartyTrustIdentifiersSP.AddRange(value);
                }
                else
                {
                    RelyingPartyTrustIdentifiersSP.Clear();
                }
            }
        }
        public bool IsCookieEnabledScenario {
            // Cookies are expected whenever either ADFS URL is set.
            get { return !string.IsNullOrEmpty(AdfsHomeRealmUrl) || !string.IsNullOrEmpty(AdfsAuthUrl); }
        }
        public string Realm(string inTargetURL)
        {
            var realm = inTargetURL;
            if (AdfsHomeRealmUrl != AdfsAuthUrl)
            {
                realm = (AdfsAuthUrl.TrimEnd(new char[] { '/' }) + "/adfs/services/trust/13/issuedtokenmixedsymmetricbasic256").Replace("/trust", "/.well-known/enterprise-configuration/trust");
            }
            return realm;
        }

        public string UsernameMixedEndpoint {
            get {
                return AdfsHomeRealmUrl.TrimEnd(new char[] { '/' }) + "/adfs/services/trust/13/usernamemixed";
            }
        }
        // pattern for issued token symmetric
        public string Issuedtokenmixedsymmetricbasic256Endpoint {
            get { return AdfsAuthUrl.TrimEnd(new char[] { '/' }) + "/adfs/services/trust/13/issuedtokenmixedsymmetricbasic256"; }
        }

        public bool RequiresHomeRealmDiscovery {
            // True only when a non-blank authentication ADFS differs from the home realm ADFS.
            get { return (AdfsAuthUrl != AdfsHomeRealmUrl) && !string.IsNullOrWhiteSpace(AdfsAuthUrl); }
        }

        public ClaimsHandler(string inSharePointURL, string inAuthADFS, string inHomeRealmADFS, string inSPUserName, string inSPPassword, Nullable<System.Guid> inExternalDebuggerGuid = default(Nullable<System.Guid>), List<string> inRelyingPartyTrustIdentifiersSP = null)
        {
            if ((inExternalDebuggerGuid.HasValue))
            {
                DebuggerGuid = inExternalDebuggerGuid.Value;
            }
            SharePointUrl = inSharePointURL;
            SpUserName = inSPUserName;
            SpPassword = inSPPassword;
            AdfsAuthUrl = inAuthADFS;
            AdfsHomeRealmUrl = inHomeRealmADFS;
            RelyingPartyTrustIdentifiersSP = inRelyingPartyTrustIdentifiersSP;
        }

        public CookieContainer GetCookies()
        {
            CookieContainer cc = null;
            if ((m_cachedCookies == null))
            {
                m_cachedCookies = new CachedCookieContainer(SharePointUrl, this);
            }
            cc = m_cachedCookies.Cookies;
            // A null or empty result triggers exactly one rebuild, and the second result is
            // returned even if it is still null or empty.
            if ((cc == null || cc.Count == 0))
            {
                ClearCache();
                m_cachedCookies = new CachedCookieContainer(SharePointUrl, this);
                cc = m_cachedCookies.Cookies;
            }
            return cc;
        }

        public int AttachCookiesToHeader(WebHeaderCollection inHeaders)
        {
            var count = 0;
            if ((inHeaders != null))
            {
                // Each pair becomes a header whose name is the cookie name, and the return value
                // counts the headers added.
                foreach (KeyValuePair<string, string> kvp in CookieContents())
                {
                    inHeaders.Add(kvp.Key, kvp.Value);
                    count += 1;
                }
            }
            return count;
        }

        public Dictionary<string, string> CookieContents()
        {
            // Running the fetch first means the cache exists and has been filled before its
            // dictionary is returned.
            GetCookies();
            if ((m_cachedCookies == null))
            {
                GetCookies();
            }
            return m_cachedCookies.CookieContents;
        }

        public void ClearCache()
        {
            m_cachedCookies = null;
        }

        public List<string> RelyingPartyTrustIdentifiers(string inDefaultURL = null)
        {
            List<string> result = null;
            // This is the stored list itself, so anything added below is still there on later
            // calls and in RelyingPartyTrustIdentifiersSP.
            result = RelyingPartyTrustIdentifiersSP;

            var realmUrl = Realm(inDefaultURL);
            if ((result.Count == 0) && realmUrl != null)
            {
                result.Add(realmUrl);
                if ((!realmUrl.ToLower().TrimEnd(new[] {
          '/'
        }).EndsWith("adfs/ls")))
                {
                    result.Add(realmUrl.TrimEnd(new char[] {
            '/'
          }) + "/adfs/ls/");
                }
            }
            else if (realmUrl != inDefaultURL && !result.Contains(realmUrl))
            {
                // A realm derived from ADFS goes first, ahead of configured identifiers, once.
                result.Insert(0, realmUrl);
            }
            return result;
        }
    }
}
