/*
 * Holds per-organization settings for a CRM site and a SharePoint site: their URLs, two ADFS
 * addresses and credentials. It hands out cached authentication cookies for each site. Instance
 * returns one shared controller per organization name, and Initialize copies the inputs into
 * private fields through reflection-based UpdateField, fills blanks from their counterparts, and
 * drops both cookie caches when a stored value changed. GetCookies lazily builds one
 * CachedCookieContainer per cookie type from the stored URL and the controller itself, so the
 * containers see whatever Initialize last stored. CookieContents, AttachCookiesToHeader and
 * SetCookieForURL all read through GetCookies.
 */
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;

namespace ALVORIA.CrmDataProvider.Helper
{
    
    
    public class ADFSCookieController
    {
        private string _crmURL;
        private string _spUrl;
        private string _authADFS;
        private string _homeRealmADFS;

        private string _crmUserName;
        private string _crmPassword;

        private string _spUserName;
        private string _spPassword;

        /// <summary>
        /// Per-type cookie caches; null means the next GetCookies call for that type builds a new
        /// container, which is how ClearCache and CrmUrl force a refresh.
        /// </summary>
        private CachedCookieContainer _spCachedCookieContainer;
        private CachedCookieContainer _crmCachedCookieContainer;

        /// <summary>
        /// The constructor is private, so every controller comes from Instance and is shared by all
        /// callers using the same organization name.
        /// </summary>
        private ADFSCookieController()
        {
        }

        private static object threadLock = new object();

        /// <summary>
        /// Entries are only ever added, so a controller and its credentials live as long as the
        /// process.
        /// </summary>
        private static volatile MultiThreading.ThreadSafeDictionary<string, ADFSCookieController> instances =
                new MultiThreading.ThreadSafeDictionary<string, ADFSCookieController>();

        /// <summary>
        /// Public static values computed once when the type is initialized and shared by every
        /// instance; they are not readonly, so any code can reassign them.
        /// </summary>
        public static string office365STS = dx.ars(-1282800603);
        public static string office365Login = dx.ars(-1282800616);
        public static string office365Metadata = dx.ars(-1282800434);

        public static string wsse = dx.ars(-1282794646);
        public static string wsu = dx.ars(-1282794750);
        public static string userAgent = dx.ars(-1282794533);

        /// <summary>
        /// Double-checked locking: the first lookup skips the lock on the common path, and the
        /// second lookup inside the lock stops two threads from both adding the same organization
        /// name.
        /// </summary>
        public static ADFSCookieController Instance(string orgName)
        {
            if (!instances.ContainsKey(orgName))
            {
                lock (threadLock)
                {
                    if (!instances.ContainsKey(orgName))
                        instances.Add(orgName, new ADFSCookieController());
                }
            }
            return instances[orgName];
        }

        /// <summary>
        /// Property to get the Sharepoint url. This the url provided when 
        /// initializing the controller.
        /// </summary>
        internal string SharepointUrl
        {
            get { return _spUrl; }
        }

        private System.Collections.Generic.List<string> _relyingPartyTrustIdentifiersCrm = new System.Collections.Generic.List<string>();
        /// <summary>
        /// The backing list is never replaced, so a reference returned by this getter or by
        /// RelyingPartyTrustIdentifiers keeps reflecting later assignments.
        /// </summary>
        public List<string> RelyingPartyTrustIdentifiersCrm
        {
            get
            {
                if (_relyingPartyTrustIdentifiersCrm == null)
                    _relyingPartyTrustIdentifiersCrm = new System.Collections.Generic.List<string>();
                return _relyingPartyTrustIdentifiersCrm;
            }
            set
            {
                // Assigning null clears the list instead of storing null; any other value has its
                // items copied into the existing list.
                if (value != null)
                {
                    RelyingPartyTrustIdentifiersCrm.Clear();
                    RelyingPartyTrustIdentifiersCrm.AddRange(value);
                }
                else
                {
                    RelyingPartyTrustIdentifiersCrm.Clear();
                }
            }
        }

        private System.Collections.Generic.List<string> _relyingPartyTrustIdentifiersSP = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Same contract as the CRM list: the list object is kept, its contents are replaced, and
        /// null empties it.
        /// </summary>
        public List<string> RelyingPartyTrustIdentifiersSP
        {
            get
            {
                if (_relyingPartyTrustIdentifiersSP == null)
                    _relyingPartyTrustIdentifiersSP = new System.Collections.Generic.List<string>();
                return _relyingPartyTrustIdentifiersSP;
            }
            set
            {
                if (value != null)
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

        /// <summary>
        /// Only a non-blank string counts as a value to apply. Null, blank strings and values of
        /// any non-string type make UpdateField and UpdateProperty leave the stored value alone.
        /// </summary>
        private bool IsClearingValue(object newValue)
        {
            if (newValue == null)
                return true;

            if (newValue is string)
                return string.IsNullOrWhiteSpace(newValue as string);

            return true;
        }

        /// <summary>
        /// Decides whether an assignment should count as a change that invalidates cached cookies;
        /// the value is compared but not stored here.
        /// </summary>
        private bool IsUpdatingFieldOrProperty<T>(IDebugger debug, object origV, object newValue)
        {
            Uri oUri = default(Uri), nUri = default(Uri);
            bool isChanged = false;
            // For strings a first assignment, where the old value was empty, is not reported as a
            // change; any other differing value is, so a new user name or password clears the
            // cookie cache.
            if (typeof(T) == typeof(string)) // String type
            {
                if (Debugger.DebuggingIsActive)
                    debug?.Information("   => Checking String type");

                if (string.IsNullOrWhiteSpace(origV as string))
                    return false;

                isChanged = (origV as string) != (newValue as string);
            }
            else if (typeof(T) == typeof(Uri)) // URI type
            {
                if (Debugger.DebuggingIsActive)
                    debug?.Information("   => Checking URI type");

                // Either side may arrive as a string, such as the URL strings Initialize passes,
                // so each non-Uri value is parsed into a Uri before comparing.
                oUri = origV as Uri;
                nUri = newValue as Uri;

                if (origV != null)
                {
                    if (origV.GetType() != typeof(Uri))
                        oUri = new Uri(origV.ToString());
                }
                if (newValue != null && newValue.GetType() != typeof(Uri))
                    nUri = new Uri(newValue.ToString());

                // Only scheme, host and port are compared, case-insensitively, so URLs that differ
                // in path or in host letter case count as unchanged. A first assignment, where the
                // old value was null, also counts as unchanged.
                if (origV != null)
                {
                    if (newValue == null)
                        isChanged = true;
                    else
                        isChanged = oUri.GetLeftPart(UriPartial.Authority).ToLower() != nUri.GetLeftPart(UriPartial.Authority).ToLower();
                }
            }
            else if (!EqualityComparer<T>.Default.Equals((T)origV, default(T)))
            {
                if (Debugger.DebuggingIsActive)
                    debug?.Information("   => Typeless Checking of type: " + typeof(T));

                isChanged = false;
            }

            return isChanged;
        }

        /// <summary>
        /// Looks up a property of exactly type T with no index parameters and throws
        /// ArgumentException when none matches. It then behaves like UpdateField: it stores the
        /// value, logs it, and returns whether the change check reported a difference.
        /// </summary>
        private bool UpdateProperty<T>(IDebugger debug, string inName, object newValue, object[] index = null, System.Reflection.BindingFlags bindings = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
        {
            if (Debugger.DebuggingIsActive)
                debug?.Information(" - Checking if I should update property: " + inName);

            var prop = GetType().GetProperty(inName, bindings, null /* Binder */, typeof(T) /* Return Type*/,
                                     new Type[] { } /* Indexers */, null /* Modifiers */);
            if (prop != null)
            {
                bool isChanged = false;
                if (!IsClearingValue(newValue))
                {
                    var origV = prop.GetValue(this, index);
                    isChanged = IsUpdatingFieldOrProperty<T>(debug, origV, newValue);

                    // The value is stored even when it is judged unchanged, so a URL differing
                    // only in path still replaces the old one.
                    prop.SetValue(this, newValue, index);

                    // When the name matches the pattern given to Like, both values are replaced by
                    // asterisks before logging. Any exception from the match is swallowed, so
                    // logging still goes ahead.
                    try
                    {
                        if (inName.Like(dx.ars(-1282794948)))
                        {
                            newValue = "********";
                            origV = "********";
                        }
                    }
                    catch
                    {
                    }

                    if (isChanged)
                    {
                        if (Debugger.DebuggingIsActive)
                            debug?.Information("   => Value has changed [OrigValue: " + origV + "], [NewValue: " + newValue + "]");
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive)
                            debug?.Information("   => Same option value is ==> " + newValue);
                    }
                }
                else
                {
                    if (Debugger.DebuggingIsActive)
                        debug?.Information("   => Not updating since value is not provided");
                }

                return isChanged;
            }
            else
            {
                throw new ArgumentException(dx.ars(-1282794867) + inName + dx.ars(-1282794851));
            }
        }

        /// <summary>
        /// The field is found by name only; its declared type is not checked against T, which only
        /// selects the comparison rule. Blank input leaves the field as it was, so repeated calls
        /// with partial settings keep earlier values.
        /// </summary>
        private bool UpdateField<T>(IDebugger debug, string inName, object newValue, object[] index = null, System.Reflection.BindingFlags bindings = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
        {
            if (Debugger.DebuggingIsActive)
                debug?.Information(" - Checking if I should update field: " + inName);

            var prop = GetType().GetField(inName, bindings);
            if (prop != null)
            {
                bool isChanged = false;
                if (!IsClearingValue(newValue))
                {
                    var origV = prop.GetValue(this);
                    isChanged = IsUpdatingFieldOrProperty<T>(debug, origV, newValue);

                    prop.SetValue(this, newValue);
                    // A copy of the value is made for logging so the masking below cannot alter
                    // what was stored.
                    string newV = (newValue ?? "empty").ToString();
                    try
                    {
                        // Two name patterns trigger masking here, against one in UpdateProperty.
                        if (inName.Like(dx.ars(-1282794948)) || inName.Like(dx.ars(-1282795137)))
                        {
                            newV = "********";
                            origV = "********";
                        }
                    }
                    catch
                    {
                    }

                    if (isChanged)
                    {
                        if (Debugger.DebuggingIsActive)
                            debug?.Information("   => Value has changed [OrigValue: " + origV + "], [NewValue: " + newV + "]");
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive)
                            debug?.Information("   => Same option value is ==> " + newV);
                    }
                }
                else
                {
                    if (Debugger.DebuggingIsActive)
                        debug?.Information("   => Not updating since value is not provided");
                }

                return isChanged;
            }
            else
            {
                throw new ArgumentException(dx.ars(-1282794867) + inName + dx.ars(-1282794851));
            }
        }

        /// <summary>
        /// When non-empty, debug sessions go to the plugin debugger for this id instead of the user
        /// debugger. The id is kept across calls, because a null argument to Initialize leaves it
        /// unchanged.
        /// </summary>
        internal Guid externalDebuggerGuid = Guid.Empty;
        
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("Initialize")]
        public void Initialize(string inCrmURL, string inSharePointURL, string inAuthADFS, string inHomeRealmADFS, string inCrmUserName, string inCrmPassword, string inSPUserName, string inSPPassword, Guid? inExternalDebuggerGuid = null, List<string> inRelyingPartyTrustIdentifiersCrm = null, List<string> inRelyingPartyTrustIdentifiersSP = null, bool processPwd = false)
        {
            if (inExternalDebuggerGuid != null)
                externalDebuggerGuid = (Guid)inExternalDebuggerGuid;

            // Passwords pass through PasswordHelper.CorrectPassword before they are compared with
            // the stored values, so the change check sees the processed form.
            if (processPwd)
            {
                inCrmPassword = PasswordHelper.CorrectPassword(inCrmPassword);
                inSPPassword = PasswordHelper.CorrectPassword(inSPPassword);
            }

            IDebugger debug = null;
            if (externalDebuggerGuid != Guid.Empty)
                debug = Debugger.PluginDebugger(externalDebuggerGuid).StartMemberDebugging(dx.ars(-1282678850));
            else if(Debugger.DebuggingIsActive)
                debug = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282678850));

            try
            {
                bool _needUpdate = false;
                // Eight values are written, each into the field named by its argument. If any one
                // reports a change, the cookie caches are dropped further down.
                if (UpdateField<Uri>(debug, dx.ars(-1282795189), inCrmURL))
                    _needUpdate = true;
                if (UpdateField<Uri>(debug, dx.ars(-1282795179), inSharePointURL))
                    _needUpdate = true;
                if (UpdateField<Uri>(debug, dx.ars(-1282795226), inAuthADFS))
                    _needUpdate = true;
                if (UpdateField<Uri>(debug, dx.ars(-1282795210), inHomeRealmADFS))
                    _needUpdate = true;
                if (UpdateField<string>(debug, dx.ars(-1282795253), inCrmUserName))
                    _needUpdate = true;
                if (UpdateField<string>(debug, dx.ars(-1282795234), inCrmPassword))
                    _needUpdate = true;
                if (UpdateField<string>(debug, dx.ars(-1282795027), inSPUserName))
                    _needUpdate = true;
                if (UpdateField<string>(debug, dx.ars(-1282795069), inSPPassword))
                    _needUpdate = true;

                // Unlike the fields above, these lists are always overwritten, so omitting them
                // empties the lists.
                RelyingPartyTrustIdentifiersSP = inRelyingPartyTrustIdentifiersSP;
                RelyingPartyTrustIdentifiersCrm = inRelyingPartyTrustIdentifiersCrm;

                // These fallbacks run after the updates because they read the freshly stored
                // fields. If only one ADFS address or one set of credentials was given, both sides
                // end up equal, which makes RequiresHomeRealmDiscovery false. Values copied here
                // do not count as changes.
                if (string.IsNullOrEmpty(_authADFS))
                    _authADFS = _homeRealmADFS;

                if (string.IsNullOrEmpty(_homeRealmADFS))
                    _homeRealmADFS = _authADFS;

                if (string.IsNullOrEmpty(_crmUserName))
                {
                    _crmUserName = _spUserName;
                    _crmPassword = _spPassword;
                }

                if (string.IsNullOrEmpty(_spUserName))
                {
                    _spUserName = _crmUserName;
                    _spPassword = _crmPassword;
                }

                // Both caches are cleared even if only the settings of one site changed.
                if (_needUpdate)
                {
                    if (Debugger.DebuggingIsActive)
                        debug?.Information(dx.ars(-1282795055));

                    ClearCache();
                }

                if (Debugger.DebuggingIsActive)
                    debug?.Information(dx.ars(-1282656226));
            }
            catch(Exception ex)
            {
                // The error and every inner exception are logged. The exception is rethrown only
                // when Debugger.ThrowOnException is set and is otherwise swallowed, leaving
                // whatever fields were already updated in place.
                if (Debugger.DebuggingIsActive && debug != null)
                {
                    debug.Error(ex);
                    for (Exception iEx = ex.InnerException; iEx != null; iEx = iEx.InnerException)
                        debug.InnerError(iEx);

                    debug.LastException = ex;
                }
                
                if (Debugger.ThrowOnException)
                    throw ex;

                if (Debugger.DebuggingIsActive)
                    debug?.Information(dx.ars(-1282656023));
            }
            finally
            {
                if(Debugger.DebuggingIsActive)
                    debug?.StopMemberDebugging();
            }
        }

        public bool IsCookieEnabledScenario
        {
            // True when either ADFS address is set, or when the SharePoint URL contains the same
            // text that IsSharePointOnline looks for.
            get { return !string.IsNullOrEmpty(_homeRealmADFS) || !string.IsNullOrEmpty(_authADFS) || (!string.IsNullOrEmpty(_spUrl) && _spUrl.ToLower().Contains(dx.ars(-1282676981))); }
        }

        /// <summary>
        /// When the two ADFS addresses are equal, the target URL is returned unchanged, null
        /// included. When they differ, the realm is built from the authentication address with its
        /// trailing slashes removed, a suffix appended and one substring replaced.
        /// </summary>
        public string Realm(string inTargetURL)
        {
            string realm = inTargetURL;
            if (this._homeRealmADFS != this._authADFS)
                realm = (this._authADFS.TrimEnd('/') + dx.ars(-1282795136)).Replace(dx.ars(-1282655957), dx.ars(-1282655891));
            return realm;
        }

        /// <summary>
        /// Assumes _homeRealmADFS is not null; the trailing slash is trimmed so appending the
        /// suffix never produces a double slash.
        /// </summary>
        public string UsernameMixedEndpoint
        {
            get { return this._homeRealmADFS.TrimEnd('/') + dx.ars(-1282795105); }
        }

        /// <summary>
        /// Built the same way from the authentication ADFS address, which must likewise be set.
        /// </summary>
        public string Issuedtokenmixedsymmetricbasic256Endpoint
        {
            get { return this._authADFS.TrimEnd('/') + dx.ars(-1282795445); }
        }

        /// <summary>
        /// Any type other than CRM gets the SharePoint credentials. After Initialize these fall
        /// back to the CRM ones when no SharePoint user name was given.
        /// </summary>
        public string UserName(eCookieType inType)
        {
            if (inType == eCookieType.CRM)
                return _crmUserName;

            return _spUserName;
        }

        public string Password(eCookieType inType)
        {
            if (inType == eCookieType.CRM)
                return _crmPassword;

            return _spPassword;
        }

        public bool RequiresHomeRealmDiscovery
        {
            get { return _authADFS != _homeRealmADFS; }
        }

        public enum eCookieType
        {
            CRM,
            SharePoint
        }

        /// <summary>
        /// Copies every cached cookie for the given type into the WinINet cookie store for inUrl.
        /// This lets components that use that store send the cookies too.
        /// </summary>
        [MethodName("SetCookieForURL")]
        public void SetCookieForURL(string inUrl, eCookieType inType)
        {
            IDebugger debug = null;
            if (externalDebuggerGuid != Guid.Empty)
                debug = Debugger.PluginDebugger(externalDebuggerGuid).StartMemberDebugging(dx.ars(-1282678850));
            else if (Debugger.DebuggingIsActive)
                debug = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282795509));

            try
            {
                if (Debugger.DebuggingIsActive)
                    debug?.Information(dx.ars(-1282795491) + inUrl);

                // A blank URL returns before any cookies are fetched; the finally block still
                // stops the debug session.
                if (string.IsNullOrWhiteSpace(inUrl))
                    return;

                Dictionary<string, string> cookieContainer = CookieContents(inType);
                foreach (string cookieKey in cookieContainer.Keys)
                {
                    if (Debugger.DebuggingIsActive)
                        debug?.Information(dx.ars(-1282795272) + cookieKey);

                    // The Boolean result of the native call is not checked, so a cookie that fails
                    // to be set goes unnoticed.
                    InternetSetCookie(inUrl, cookieKey, cookieContainer[cookieKey]);
                }

                if (Debugger.DebuggingIsActive)
                    debug?.Information(dx.ars(-1282656226));
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debug != null)
                {
                    debug.Error(ex);
                    for (Exception iEx = ex.InnerException; iEx != null; iEx = iEx.InnerException)
                        debug.InnerError(iEx);

                    debug.LastException = ex;
                }

                if (Debugger.ThrowOnException)
                    throw ex;

                if (Debugger.DebuggingIsActive)
                    debug?.Information(dx.ars(-1282656023));
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                    debug?.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Windows-only P/Invoke into wininet.dll; with CharSet.Auto the runtime picks the string
        /// encoding for the platform.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetSetCookie", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool InternetSetCookie(string lpszUrlName, string lpszCookieName, string lpszCookieData);

        /// <summary>
        /// The cache is retried once. If the cached container holds no cookies, both caches are
        /// cleared, which also drops the other type's cache, and one fresh container is built. Its
        /// cookies are returned even if that container is empty too.
        /// </summary>
        public CookieContainer GetCookies(eCookieType inType)
        {
            CookieContainer cc = null;
            if (inType == eCookieType.CRM)
            {
                if (_crmCachedCookieContainer == null)
                    _crmCachedCookieContainer = new CachedCookieContainer(inType, _crmURL, this);
                cc = _crmCachedCookieContainer.Cookies;
                if (cc.Count == 0)
                {
                    ClearCache();
                    _crmCachedCookieContainer = new CachedCookieContainer(inType, _crmURL, this);
                    cc = _crmCachedCookieContainer.Cookies;
                }
            }
            else
            {
                if (_spCachedCookieContainer == null)
                    _spCachedCookieContainer = new CachedCookieContainer(inType, _spUrl, this);
                cc = _spCachedCookieContainer.Cookies;
                if (cc.Count == 0)
                {
                    ClearCache();
                    _spCachedCookieContainer = new CachedCookieContainer(inType, _spUrl, this);
                    cc = _spCachedCookieContainer.Cookies;
                }
            }

            return cc;
        }

        /// <summary>
        /// Each cookie is added as its own header, using the cookie name as the header name and the
        /// value as the header value. With null headers nothing is fetched and 0 is returned.
        /// </summary>
        public int AttachCookiesToHeader(WebHeaderCollection inHeaders, eCookieType inType)
        {
            KeyValuePair<string, string> cookie;
            int cookieCount = 0;
            if (inHeaders != null)
            {
                foreach (var cookieEntry in CookieContents(inType))
                {
                    cookie = cookieEntry;
                    inHeaders.Add(cookie.Key, cookie.Value);
                    cookieCount++;
                }
            }
            return cookieCount;
        }

        /// <summary>
        /// GetCookies has already created the container for this type, so the dictionary returned
        /// is that container's CookieContents.
        /// </summary>
        public Dictionary<string, string> CookieContents(eCookieType inType)
        {
            var cookies = GetCookies(inType);
            if (inType == eCookieType.CRM)
            {
                if (_crmCachedCookieContainer == null)
                    GetCookies(inType);
                return _crmCachedCookieContainer.CookieContents;
            }

            if (_spCachedCookieContainer == null)
                GetCookies(inType);
            return _spCachedCookieContainer.CookieContents;
        }

        public string CrmUrl
        {
            get { return _crmURL; }
            // The CRM cache is dropped only when the scheme, host or port changed. A blank value
            // is ignored, and a path-only change is stored without clearing cookies.
            set
            {
                if (UpdateField<Uri>(null, nameof(_crmURL), value))
                    _crmCachedCookieContainer = null;
            }
        }

        public void ClearCache()
        {
            _spCachedCookieContainer = null;
            _crmCachedCookieContainer = null;
        }

        public bool IsCrmOnline
        {
            get
            {
                // Plain substring test on the lowercased URL with slashes trimmed from both ends;
                // a null or empty URL gives false.
                if (!string.IsNullOrEmpty(_crmURL))
                    return _crmURL.ToLower().Trim('/').Contains(dx.ars(-1282674380));
                return false;
            }
        }

        public bool IsSharePointOnline
        {
            get
            {
                // Same substring test, used on the SharePoint URL; the text it looks for is the
                // one IsCookieEnabledScenario also checks.
                if (!string.IsNullOrEmpty(_spUrl))
                    return _spUrl.ToLower().Trim('/').Contains(dx.ars(-1282676981));
                return false;
            }
        }

        /// <summary>
        /// Returns the live list for the type rather than a copy, and adds to it as a side effect.
        /// The first call seeds an empty list, and later calls may prepend a realm.
        /// </summary>
        public List<string> RelyingPartyTrustIdentifiers(eCookieType inType, string inDefaultURL = null)
        {
            List<string> relyingPartyTrustIdentifiers = null;

            if (inType == eCookieType.CRM)
                relyingPartyTrustIdentifiers = RelyingPartyTrustIdentifiersCrm;
            else if (inType == eCookieType.SharePoint)
                relyingPartyTrustIdentifiers = RelyingPartyTrustIdentifiersSP;
            
            // Realm is computed before the list check because both branches need it; with an empty
            // default URL and equal ADFS addresses the realm is that same empty value and nothing
            // is stored.
            string realm = Realm(inDefaultURL);

            // Seeding an empty list adds the realm, and then a second entry made of the realm with
            // its trailing slashes removed and a suffix appended. The second entry is skipped when
            // the realm already ends with the other checked text. For example, a realm R that does
            // not end with that text gives the list [R, R plus suffix].
            if (relyingPartyTrustIdentifiers.Count == 0 && realm != null)
            {
                relyingPartyTrustIdentifiers.Add(realm);
                if (!realm.ToLower().TrimEnd('/').EndsWith(dx.ars(-1282795310)))
                    relyingPartyTrustIdentifiers.Add(realm.TrimEnd('/') + dx.ars(-1282795297));
            }
            else
            {
                // When the realm differs from the default URL it is inserted at the front unless
                // the list already holds it.
                if (realm != inDefaultURL && !relyingPartyTrustIdentifiers.Contains(realm))
                    relyingPartyTrustIdentifiers.Insert(0, realm);
            }

            // Because the same list object is returned each time, callers who keep it see entries
            // added by later calls.
            return relyingPartyTrustIdentifiers;
        }
    }
}
