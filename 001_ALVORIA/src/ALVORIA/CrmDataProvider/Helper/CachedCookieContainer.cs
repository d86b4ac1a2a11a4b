/*
 * Holds cookies for a target address, built from name/value pairs collected during a sign-in step,
 * and reuses them until CookieExpireDate has passed. Reading Cookies returns the cached container
 * while it is current; otherwise GetCookiesFromTarget clears CookieContents, calls
 * HomeRealmClaimsHelper.GetSamlToken with this instance, and turns whatever entries are then in
 * CookieContents into cookies. Wctx and LogonRequestUri derive sign-in addresses from TargetUrl
 * according to Type. The debugger Guid is taken from the constructor argument or, failing that,
 * from the controller.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web;

using System.Xml.Serialization;

using System.Windows.Forms;

using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.Helper
{
    public class CachedCookieContainer
    {
        public ADFSCookieController.eCookieType Type { get; set; }
        /// <summary>
        /// Starts at MaxValue, so a built container counts as current until code in the assembly
        /// lowers this date.
        /// </summary>
        internal DateTime CookieExpireDate = DateTime.MaxValue;
        private CookieContainer _cookies = null;
        private string _CookieContainerTargetUrl = null;
        /// <summary>
        /// Cleared before each refresh. Only the entries present after the sign-in call become
        /// cookies, each keyed by cookie name.
        /// </summary>
        public Dictionary<string, string> CookieContents = new Dictionary<string, string>();
        public string LogonPageResponse { get; set; }
        private ADFSCookieController _Controller = null;
        public Uri Host;
        public string TargetUrl {
            get
            {
                return _CookieContainerTargetUrl;
            }
            set
            {
                _CookieContainerTargetUrl = value;
            }
        }
        public ADFSCookieController Controller
        {
            get
            {
                return _Controller;
            }
        }

        public string Wctx
        {
            get
            {
                string ret = null;
                if (Type == ADFSCookieController.eCookieType.SharePoint)
                {
                    ret = HttpUtility.UrlEncode(TargetUrl.TrimEnd('/') + "/_layouts/15/Authenticate.aspx?Source=/");
                }
                else
                {
                    ret = HttpUtility.UrlEncode(TargetUrl.TrimEnd('/'));
                }
                return ret;
            }
        }
        /// <summary>
        /// SharePoint gets "/_vti_bin/idcrl.svc/" appended after trailing slashes are trimmed;
        /// other types get the trimmed TargetUrl unchanged.
        /// </summary>
        public string LogonRequestUri
        {
            get
            {
                string ret = null;
                if (Type == ADFSCookieController.eCookieType.SharePoint)
                {
                    ret = TargetUrl.TrimEnd('/') + "/_vti_bin/idcrl.svc/";
                }
                else
                {
                    ret = TargetUrl.TrimEnd('/');
                }
                return ret;
            }
        }
        /// <summary>
        /// The container is reused while now is at or before CookieExpireDate. Once it has expired,
        /// or before one exists, every read triggers a new sign-in attempt.
        /// </summary>
        public CookieContainer Cookies
        {
            get
            {
                if (_cookies != null)
                {
                    if (DateTime.Now <= CookieExpireDate)
                    {
                        return _cookies;
                    }
                }
                return GetCookiesFromTarget(_CookieContainerTargetUrl);
            }
        }
        internal Guid externalDebuggerGuid = Guid.Empty;
        /// <summary>
        /// A non-null argument sets the Guid first. The controller's Guid is used only when the
        /// field is still Guid.Empty.
        /// </summary>
        public CachedCookieContainer(ADFSCookieController.eCookieType inType, string inTargetUrl, ADFSCookieController inController, Guid? inExternalDebuggerGuid = null)
        {
            Type = inType;
            TargetUrl = inTargetUrl;
            _Controller = inController;
            if (inExternalDebuggerGuid != null)
            {
                externalDebuggerGuid = (Guid)inExternalDebuggerGuid;
            }
            if (inController != null && inController.externalDebuggerGuid != Guid.Empty && externalDebuggerGuid == Guid.Empty)
            {
                externalDebuggerGuid = inController.externalDebuggerGuid;
            }
        }
        public string CookieNameTemplate
        {
            get
            {
                if (Type == ADFSCookieController.eCookieType.CRM)
                {
                    return "Cookie{0}";
                }
                else
                {
                    return "FedAuth{0}";
                }
            }
        }
        /// <summary>
        /// If the sign-in call leaves CookieContents empty, this returns null and leaves any older
        /// container in _cookies. The next Cookies read then tries again.
        /// </summary>
        private CookieContainer GetCookiesFromTarget(string inTargetUrl)
        {
            if (_cookies == null || DateTime.Now > CookieExpireDate)
            {
                CookieContents.Clear();

                HomeRealmClaimsHelper.GetSamlToken(this);

                if (CookieContents.Count > 0)
                {
                    CookieContainer newCookieContainer;
                    // The Uri constructor throws for a target that is not absolute. The host also
                    // becomes each cookie's Domain, so the cookies apply only to that host.
                    Uri hostUri = new Uri(inTargetUrl);
                
                    newCookieContainer = new CookieContainer();
                    foreach (KeyValuePair<string, string> item in CookieContents)
                    {
                        // Expires is read after the sign-in call, so a date set during that call
                        // applies to every new cookie. Secure is true only when the target uses
                        // https.
                        var cookieFun1 = new Cookie(item.Key, item.Value)
                        {
                            Expires = CookieExpireDate,
                            Path = "/",
                            Secure = hostUri.Scheme.ToLower() == "https",
                            HttpOnly = true,
                            Domain = hostUri.Host,

                        };
                        newCookieContainer.Add(cookieFun1);
                    }
                    _cookies = newCookieContainer;
                    return newCookieContainer;
                }
                return null;
            }
            return _cookies;
        }
    }
}
