/*
 * Holds the state of one connection to a SharePoint site through the client object model: the
 * current ClientContext and Web, the credentials, the authentication data, and the constructor
 * arguments, which are stored so the connection can be set up again later. Every URL can pass
 * through a static prefix-replacement table that EvaluateRedirects fills and ApplyRedirects
 * applies, so all instances share the same mappings. When context awareness is enforced,
 * UpdateServiceUri and SharepointServerURLContextAware resolve a URL to its site context and swap
 * clientContext. UpdateServiceUri reuses contexts kept in a per-instance cache keyed by site URI.
 * The other members report storage quota, clean file and folder names, and hold REST templates and
 * limits.
 */
using System;

using Microsoft.SharePoint.Client;
using System.Net;

using ALVORIA.CrmDataProvider.Helper; 
using ALVORIA.CrmDataProvider.PerfectCoding;
using System.Collections.Generic;
using System.Linq; 
using System.Threading;

namespace NORVIRA
{
    ///<summary>
    /// SharePointConnection is designed to handle all interactions with
    /// a sharepoint site, including creating new folder and uploading 
    /// files to them.
    ///</summary>
    public partial class SharePointConnection
    {

        #region CSOM special handling options


        public event CSOMFileExistsHandler OnUploadFileExistsReturnExisting;
        /// <summary>
        /// Static, so one proxy setting is shared by every connection in the process; it is null
        /// until a caller assigns it.
        /// </summary>
        public static WebProxy SPProxy { get; set; } = null; 
        /// <summary>
        /// This is a plain delegate field rather than an event, so any holder of the object can
        /// overwrite or invoke it; it stays null until assigned.
        /// </summary>
        public GetAttributeType OnGetAttributeType;



        #endregion


        #region Context Awareness

        /// <summary>
        /// Maps a site URI to an opened ClientContext for this instance only. UpdateServiceUri
        /// fills it, so switching back to a known site reuses that context instead of opening and
        /// loading a new one.
        /// </summary>
        private Dictionary<Uri, ClientContext> contextCache = new Dictionary<Uri, ClientContext>();
        private Guid contextInstanceId = Guid.Empty;

        /// <summary>
        /// Changes nothing unless EnforceContextAwareness is set. Otherwise it caches the current
        /// context under its own URL and asks GetContextFromFullUrl where inNewContextUri redirects
        /// to. If that URL differs from the current one, clientContext is taken from contextCache
        /// or opened, loaded and cached. Exceptions are traced and rethrown only when
        /// Debugger.ThrowOnException is set.
        /// </summary>
        [MethodName("UpdateServiceUri")]
        public void UpdateServiceUri(string inNewContextUri)
        {
            // The trace object exists only while debugging is active, and every later trace call
            // checks for it, so the method behaves the same with tracing off.
            IDebugger dbgTrace = null; if (Debugger.DebuggingIsActive) { dbgTrace = Debugger.UserDebugger.StartMemberDebugging("SharePointConnection.UpdateServiceUri", null); }
            try
            {
                #region Determine initial context
                // Set only on the enforced path, where it holds the URL of the context in use
                // before any switch.
                Uri InstanceFollowUri = null;
                if (!EnforceContextAwareness)
                {
                    if (dbgTrace != null) dbgTrace.Information("Context awareness is not enforced, the service URI is left unchanged.");
                }
                else
                {
                    if (dbgTrace != null) dbgTrace.Information("Solving Request to update dynamic base URI for this instance.");
                    if (dbgTrace != null) dbgTrace.Information("Required Context: " + inNewContextUri);

                    var requestedUri = new Uri(inNewContextUri);
                    // Registering the current context under its own URL lets a later call that
                    // resolves back to this site take it from the cache instead of reopening it.
                    InstanceFollowUri = new Uri(clientContext.Url);

                    if (!contextCache.ContainsKey(InstanceFollowUri))
                    {
                        contextCache.Add(InstanceFollowUri, clientContext);
                    }
                    #endregion

                    string newFollowRedirectUrl = null;
                    // The context this call returns is discarded; only newFollowRedirectUrl, the
                    // URL the request resolves to, decides which context is used next.
                    this.GetContextFromFullUrl(claimsHelper, inNewContextUri, out newFollowRedirectUrl, false, true, true);

                    if (Debugger.DebuggingIsActive) dbgTrace?.Information("Existing Context: " + clientContext.Url.ToLower());
                    if (dbgTrace != null) dbgTrace.Information("Redirect Context: " + newFollowRedirectUrl);

                    if (!clientContext.Url.ToLower().Trim(new char[] {'/' }).Equals(newFollowRedirectUrl.ToLower().Trim(new char[] {'/'})))
                    {
                        if (dbgTrace != null) dbgTrace.Information("Contexts do not match and need to be evaluated:");

                        // The key is built from the untrimmed redirect URL, so it only matches
                        // cache entries created from the same spelling of that URL.
                        Uri keyUrl = new Uri(newFollowRedirectUrl); 
                        if (!contextCache.ContainsKey(keyUrl))
                        {
                            if (dbgTrace != null) dbgTrace.Information("Context cache is used, opening a new context")
                                ;
                            // A new context is opened through the AdalDesktopConnection property,
                            // or with the connection's credentials when ADAL is disabled. Any
                            // failure here ends in the catch below, and clientContext may already
                            // have been replaced at that point.
                            clientContext = AdalDesktopConnection?.ClientContext(newFollowRedirectUrl) ?? new ClientContext(newFollowRedirectUrl) { Credentials = SharepointCredentials };
                            // Loading the Web and executing the query makes a bad URL or a failed
                            // sign-in throw here, before the context is added to the cache.
                            clientContext.Load<Web>(clientContext.Web);
                            clientContext.ExecuteQuery();
                            if (dbgTrace != null) dbgTrace.Information("Saving context evaluation in cache...");
                            contextCache.Add(keyUrl, clientContext); 
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive)
                                dbgTrace?.Information("Context retrieved from cache.");
                            // A cached context is reused as it is, without a new request to the
                            // server.
                            clientContext = contextCache[keyUrl];
                        }
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive) dbgTrace?.Information("no redirect is used, this exception should never occur.");
                    }
                }
                if (Debugger.DebuggingIsActive) dbgTrace?.Information("Exit" );
            }
            catch (Exception ex)
            {
                // Each inner exception is traced in turn, and the outer one is kept as
                // LastException on the trace object.
                if (Debugger.DebuggingIsActive && dbgTrace != null)
                {
                    dbgTrace.Error(ex);
                    for (var x = ex.InnerException; x != null; x = x.InnerException) dbgTrace.InnerError(x);
                    dbgTrace.LastException = ex;
                }
                // Without ThrowOnException the failure is swallowed, and clientContext keeps
                // whatever value it had when the error occurred.
                if (Debugger.ThrowOnException) throw;
            }
            finally
            {
                if (Debugger.DebuggingIsActive)  dbgTrace?.StopMemberDebugging();
            }
           
        }

        internal HashSet<string> processedUrls = new HashSet<string>();
        #endregion

        #region Reroutes for TenantNameForTestTenant1414 delivering different current, but incorrect context urls
        private string redirectSettings = string.Empty;
        /// <summary>
        /// Add semi-colon separated replace strings in the format
        /// source|target
        /// with source beeing the string that will be replaced in inbound context urls
        /// with the target string. E.g.
        /// https://source.example|https://target.example
        /// </summary>
        /// <param name="inRedirectSettings"></param>
        public static void EvaluateRedirects(string inRedirectSettings)
        {
            try
            {
                // Adds entries to the static redirectMappings. A null argument ends in the outer
                // catch with nothing added. For example, "a|b;c||d;e;f|g|h" adds a→b and c→d,
                // because empty parts are dropped, and skips "e" and "f|g|h", because neither
                // splits into exactly two parts.
                string[] AllUrlSettings = inRedirectSettings.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var iterateUrlRedirection in AllUrlSettings)
                {
                    try
                    {
                        var currentSettings = iterateUrlRedirection.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if ((currentSettings.Length == 2) && !string.IsNullOrWhiteSpace(currentSettings[0]) && !string.IsNullOrWhiteSpace(currentSettings[1]))
                        {
                            // An existing source keeps its first target, so a later setting for
                            // the same source is ignored. Keys are compared case-sensitively here,
                            // even though ApplyRedirects matches them ignoring case.
                            if (!redirectMappings.ContainsKey(currentSettings[0]))
                            {
                                redirectMappings.Add(currentSettings[0], currentSettings[1]);
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }

        }
        /// <summary>
        /// Round-trips through the string overload and parses the result again. A null inUri throws
        /// NullReferenceException at ToString, before the string overload's empty check is reached.
        /// </summary>
        public static Uri ApplyRedirects(Uri inUri)
        {
            Uri newUri = inUri;
            {
                newUri = new Uri(ApplyRedirects(newUri.ToString()));
            }
            return newUri;
        }
        /// <summary>
        /// Static, so mappings added through EvaluateRedirects apply to every connection in the
        /// process; each key is a source prefix and each value a target prefix.
        /// </summary>
        private static Dictionary<string, string> redirectMappings = new Dictionary<string, string>();

        public static string ApplyRedirects(string inUri)
        {
            IDebugger dbgTrace = null; if (Debugger.DebuggingIsActive) { dbgTrace = Debugger.UserDebugger.StartMemberDebugging("SharePointConnection.ApplyRedirects", null); }
            try
            {
                if (!string.IsNullOrEmpty(inUri))
                {
                    if (redirectMappings.Count > 0)
                    {
                        KeyValuePair<string, string> BestMatch =
                                redirectMappings
                                .Where(x => inUri.StartsWith(x.Key, StringComparison.OrdinalIgnoreCase))
                                .OrderByDescending(y => y.Key.Length)
                                .FirstOrDefault();
                        // When no source matches, FirstOrDefault yields a default pair whose Key
                        // is null, and this check makes the method return inUri unchanged.
                        if (!string.IsNullOrEmpty(BestMatch.Key) && !string.IsNullOrEmpty(BestMatch.Value))
                        {
                            if (!inUri.StartsWith(BestMatch.Value, StringComparison.OrdinalIgnoreCase))
                            {
                                var newContext = BestMatch.Value + inUri.Substring(BestMatch.Key.Length);
                                if (dbgTrace != null) dbgTrace.Information("Rerouting redirect <" + inUri + "> to <" + newContext + "> .");
                                return newContext;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error is only traced; the method then falls through and returns inUri
                // unchanged.
                if (dbgTrace != null) dbgTrace.Error("Rerouting Exception: " , ex);
            }
            finally
            {
                if (dbgTrace != null) dbgTrace.StopMemberDebugging();
            }
            return inUri;
        }

        public static bool ContextIsSiteOrLibraryOnly { get; set; } = false;
        #endregion

        #region Last Upload status;
        private string lastUploadError;
        private Exception lastException;
        public ADFSCookieController _ADFSCookieController;
        private string sharepointServerUrl;
        private string spLibraryRelativeUrl;
        private string sharePointUser;
        private string sharePointPassword;
        private string sharePointDomain;
        private string sharePointFilename;

        public string LastUploadError
        {
            get
            {
                return lastUploadError;
            }
            set
            {
                lastUploadError = value;
            }
        }

        internal Exception GetLastException()
        {
            return lastException;
        }
        internal void SetLastException(Exception inException)
        {
            lastException = inException;
        }

        public string SharepointServerURL
        {
            get
            {
                return ApplyRedirects(sharepointServerUrl);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    sharepointServerUrl = value;
                }
                else
                {
                    sharepointServerUrl = value.TrimEnd(new char[] { '/' });
                }
            }
        }

        /// <summary>
        /// Does anything only when both EnforceContextAwareness and ReEvaluateContext are set. In
        /// that case it resolves inSource, after redirects, to its site context. If that context's
        /// URL differs from the current one, ignoring case, the connection is reinitialized for it
        /// and its Web is loaded. Either way it returns SharepointServerURL as it stands
        /// afterwards.
        /// </summary>
        public string SharepointServerURLContextAware(string inSource)
        {
            ClientContext cTestContext = null;
            try
            {
                if (EnforceContextAwareness)
                {
                    if (ReEvaluateContext)
                    {
                        string localSource = SharePointConnection.ApplyRedirects(inSource);

                        string newFollowRedirectUrl = string.Empty;
                        cTestContext = GetContextFromFullUrl(claimsHelper, localSource, out newFollowRedirectUrl, false, true, false); 

                        // A null context is compared as an empty string, so it counts as a
                        // different context from the current one.
                        string testContextUrl = (cTestContext == null ? null : cTestContext.Url) ?? string.Empty;
                        if (!testContextUrl.Equals(clientContext?.Url, StringComparison.OrdinalIgnoreCase))
                        {
                            clientContext = cTestContext;
                            // The user, password and domain come from the current properties
                            // rather than from the stored parameters, so changes made to those
                            // properties since construction take effect here. Every other argument
                            // comes from _persitantInitParameters.
                            this.InitializeConnection(SharePointUser, SharePointPassword, SharePointDomain, new Uri(localSource), _persitantInitParameters.inGuid, _persitantInitParameters.inServerNameWithSites, _persitantInitParameters.inRelativeUrl, null, _persitantInitParameters.inHomeRealmAdfs, _persitantInitParameters.inAuthAdfs, _persitantInitParameters.inRelyingPartyTrustIdentifiersCrm, _persitantInitParameters.inRelyingPartyTrustIdentifiersSP, _persitantInitParameters.inAlternativeSPConfiguration, _persitantInitParameters.inURLExceptionList, true, null, false, true, _persitantInitParameters.inEnableFormsAuthentication, _persitantInitParameters.inAdalEnabled, _persitantInitParameters.inAdalConnection);
                            // The Web is read after InitializeConnection, so clientWeb matches
                            // whatever context that call leaves in clientContext.
                            clientWeb = clientContext.Web;

                            clientContext.Load(clientWeb);
                            clientContext.ExecuteQuery();
                        }
                    }
                }
            }
            catch
            {
                // Unless ThrowOnException is set, any failure still returns SharepointServerURL,
                // and clientContext may already have been replaced.
                if (Debugger.ThrowOnException) throw;
            }
            return SharepointServerURL;

        }
        /// <summary>
        /// Clears clientWeb and clientContext even when Dispose throws, so later code starts
        /// without a context; contextCache is not cleared here.
        /// </summary>
        public void DisposeContext()
        {
            clientWeb = null;
            try
            {
                if (null != clientContext)
                {
                    clientContext.Dispose();
                }
            }
            catch { }
            clientContext = null;
            return;
        }
        /// <summary>
        /// Returns (over threshold, message, bytes used) for the current site's storage.
        /// StoragePercentageUsed is a fraction compared directly to inQuotaTreshold: with 0.97 used
        /// and the default 0.95, the first item is true and the message shows "97.00%". Without a
        /// context, or when any exception occurs, the first item is false.
        /// </summary>
        public Tuple<bool, string, long> EvaluateQuotaLimit(double inQuotaTreshold = 0.95)
        {
            long latestQuotaUsed = 0;
            try
            {
                if (null != clientContext)
                {
                    try
                    {
                        // A failed load does not end the method; the Usage values on the Site
                        // object are read anyway, and if they are not available the exception goes
                        // to the outer catch.
                        clientContext.Load(clientContext.Site,
                            s => s.Usage);
                        clientContext.ExecuteQuery();
                    }
                    catch
                    {
                        clientContext.Site.RefreshLoad();
                    }
                    // The byte count is taken before the percentage check, so even the "could not
                    // be determined" result carries it.
                    latestQuotaUsed = clientContext.Site.Usage.Storage;
                    string Messages = clientContext.Url + " used at " + GetBytesReadable(clientContext.Site.Usage.Storage) + " of quote ";
                    // A percentage of exactly zero is treated as an unknown quota rather than an
                    // empty site, and it reports false.
                    if (clientContext.Site.Usage.StoragePercentageUsed == 0)
                    {
                        return new Tuple<bool, string, long>(false, Messages + " storage as the quota could not be determined.", latestQuotaUsed);
                    }

                    Messages += "(" + Math.Round(clientContext.Site.Usage.StoragePercentageUsed * 100, 2).ToString("0.00") + "%) storage left.";

                    return new Tuple<bool, string, long>(clientContext.Site.Usage.StoragePercentageUsed > inQuotaTreshold, Messages, latestQuotaUsed); ;
                }
                return new Tuple<bool, string, long>(false, "Context is not set.", latestQuotaUsed); ;
            }
            catch
            {
                return new Tuple<bool, string, long>(false, "CSOM Library does not seem to be available.", latestQuotaUsed); ;
            }
        }

        public string SPLibraryRelativeURL
        {
            get
            {
                return spLibraryRelativeUrl;
            }
            set
            {
                spLibraryRelativeUrl = value;
            }
        }
        public string SharePointUser
        {
            get
            {
                return sharePointUser;
            }
            set
            {
                sharePointUser = value;
            }
        }
        public string SharePointPassword
        {
            get
            {
                return sharePointPassword;
            }
            set
            {
                sharePointPassword = value;
            }
        }
        public string SharePointDomain
        {
            get
            {
                return sharePointDomain;
            }
            set
            {
                sharePointDomain = value;
            }
        }
        public string SharePointFilename
        {
            get
            {
                return sharePointFilename;
            }
            set
            {
                sharePointFilename = value;
            }
        }
        /// <summary>
        /// The context every query of this connection runs on. UpdateServiceUri,
        /// SharepointServerURLContextAware and DisposeContext replace or clear it, so a reference
        /// copied from here may go stale.
        /// </summary>
        public ClientContext clientContext;
        public ListCollection spLists;
        public Web clientWeb;
        public MsOnlineClaimsHelper claimsHelper;
        #endregion

        #region SharePoint Runtime Connection informations
        private Version sharePointVersion = null;
        public Version SharePointVersion
        {
            get
            {
                return sharePointVersion;
            }
        }
        /// <summary>
        /// Private, so SharePointVersion is read-only to callers and only this class sets it.
        /// </summary>
        private void SetSharePointVersion(Version inVersion)
        {
            sharePointVersion = inVersion;
        }
        private string regExFileAndFolder = null;
        public string RegExFileAndFolder
        {
            get
            {
                return regExFileAndFolder;
            }
            set
            {
                regExFileAndFolder = value;
            }
        }
        private string authenticationCookie = null;
        private string authenticationToken = null;
        private SPInitDataExchange sharePointInitializationData = null;
        public SPInitDataExchange SharePointInitializationData
        {
            get
            {
                return sharePointInitializationData;
            }
            set
            {
                sharePointInitializationData = value;
            }
        }
        private string authenticationScheme = null;
        private string GetAuthenticationScheme()
        {
            return authenticationScheme;
        }
        private void SetAuthenticationScheme(string inScheme)
        {
            authenticationScheme = inScheme;
        }
        /// <summary>
        /// Stores inAuthenticationScheme only when it is non-empty and differs from the current
        /// scheme; a null or empty argument keeps the previous one. After lower-casing, "negotiate"
        /// clears the user name, token and cookie, "basic" clears the token and cookie but keeps
        /// the user, and any other scheme clears nothing.
        /// </summary>
        private void ApplyAuthenticationScheme(string inAuthenticationScheme)
        {
            if (GetAuthenticationScheme() != inAuthenticationScheme)
            {
                if (!string.IsNullOrEmpty(inAuthenticationScheme))
                {
                    this.SetAuthenticationScheme(inAuthenticationScheme);
                }
            }
            if (!string.IsNullOrEmpty(authenticationScheme))
            {
                if (GetAuthenticationScheme().ToLower() == "negotiate")
                {
                    SharePointUser = string.Empty;
                    authenticationToken = null;
                    authenticationCookie = null;
                }
                else if (authenticationScheme.ToLower() == "basic")
                {
                    authenticationToken = null;
                    authenticationCookie = null;
                }
            }
        }
        /// <summary>
        /// Granular, thread safe implementation of the server to server 
        /// </summary>
        internal ALVORIA.CrmDataProvider.ADAL.Server2Server.AdalSharepoint adalSharepoint = null;
        /// <summary>
        /// Returns null unless inAdalEnabled is set in the stored parameters. Otherwise it loads
        /// the connection from the inAdalConnection string on first read and keeps it in
        /// adalSharepoint; it stays null while that string is blank. A connection that is already
        /// loaded is still hidden once inAdalEnabled turns false.
        /// </summary>
        public ALVORIA.CrmDataProvider.ADAL.Server2Server.AdalSharepoint AdalDesktopConnection
        {
            get
            {
                if (!_persitantInitParameters.inAdalEnabled) return null; 
                {
                    if (adalSharepoint == null && !string.IsNullOrWhiteSpace(_persitantInitParameters.inAdalConnection))
                    {
                        adalSharepoint = ALVORIA.CrmDataProvider.ADAL.Server2Server.AdalCore.LoadConnection<ALVORIA.CrmDataProvider.ADAL.Server2Server.AdalSharepoint>(_persitantInitParameters.inAdalConnection);
                    }
                    return adalSharepoint;
                }
            }
        }
        #endregion

        #region Initialization and Rebalancing of the connection

        /// <summary>
        /// Filled once by the private constructor with every initialization argument.
        /// SharepointServerURLContextAware and AdalDesktopConnection read it later, and the
        /// constructor that takes PersitantInitParameters can rebuild a connection from it. The two
        /// lists are stored by reference, so changes a caller makes to them later show up here.
        /// </summary>
        public PersitantInitParameters _persitantInitParameters;
        private string currentContextUrl;
        private ClientContext previousContext;
        public bool useFQDNLogin;
        private static bool globalInitDone;
        private bool initDone;
        private AutoResetEvent workerStartEvent;
        private AutoResetEvent workerCompleteEvent;
        private bool workerActive;
        private string homeRealmAdfs, authAdfs; // home realm and authentication address of the ADFS sign-in
        private static string relyingPartyTrustIdentifiersCrm, relyingPartyTrustIdentifiersSP, relyingPartyTrustCredentialKey; // relying party trust identifiers (Crm, SP) and credential key handed on by HookToNORVIRA

        /// <summary>
        /// For optimized library usage you can use this constructor to create the object once 
        /// and then still change some of the parameters using the connection object any time later.
        /// </summary>
        public SharePointConnection(string inSharepointServerURL, string inSharePointUser, string inSharePointPassword, string inSharePointDomain,
            string inSPLibraryRelativeURL, string inServerNameWithSites, string inRelativeUrl, string inFilename, string inHomeRealmAdfs = null, string inAuthAdfs = null,
            List<string> inRelyingPartyTrustIdentifiersCrm = null, List<string> inRelyingPartyTrustIdentifiersSP = null, string inAlternativeSPConfiguration = null,
            string inURLExceptionList = "", bool inCreateDocumentLocation = true, string inExternalContextUrl = null, bool inDisableContextApi = false, bool inPreloadLists = true,
            bool inEnableFormsAuthentication = false, bool inAdalEnabled = false, string inAdalConnection = null)
            : this(inSharePointUser, inSharePointPassword, inSharePointDomain, new Uri(inSharepointServerURL), null, inServerNameWithSites, inRelativeUrl, inFilename,
                  inHomeRealmAdfs, inAuthAdfs, inRelyingPartyTrustIdentifiersCrm, inRelyingPartyTrustIdentifiersSP, inAlternativeSPConfiguration, inURLExceptionList, inCreateDocumentLocation, inExternalContextUrl,
                  inDisableContextApi, inPreloadLists, inEnableFormsAuthentication, inAdalEnabled, inAdalConnection)
        {
            // A null or malformed inSharepointServerURL throws in the chained call before any
            // initialization. SPLibraryRelativeURL is assigned only after InitializeConnection has
            // run, so initialization does not see it through this property.
            this.SPLibraryRelativeURL = inSPLibraryRelativeURL;
        }

        /// <summary>
        /// For optimized library usage you can use this constructor to create the object once 
        /// and then still change some of the parameters using the connection object any time later.
        /// </summary>
        public SharePointConnection(string inSharepointServerURL, string inSharePointUser, string inSharePointPassword, string inSharePointDomain,
            string inSPLibraryRelativeURL, string inServerNameWithSites, string inRelativeUrl, string inFilename, string inHomeRealmAdfs = null, string inAuthAdfs = null,
            List<string> inRelyingPartyTrustIdentifiersCrm = null, List<string> inRelyingPartyTrustIdentifiersSP = null, string inAlternativeSPConfiguration = null, bool inCreateDocumentLocation = true, string inExternalContextUrl = null,
            bool inDisableContextApi = false, bool inPreloadLists = true, bool inEnableFormsAuthentication = false, bool inAdalEnabled = false, string inAdalConnection = null)
            : this(inSharePointUser, inSharePointPassword, inSharePointDomain, new Uri(inSharepointServerURL), null, inServerNameWithSites, inRelativeUrl, inFilename,
                  inHomeRealmAdfs, inAuthAdfs, inRelyingPartyTrustIdentifiersCrm, inRelyingPartyTrustIdentifiersSP, inAlternativeSPConfiguration, string.Empty, inCreateDocumentLocation, inExternalContextUrl, inDisableContextApi, inPreloadLists, inEnableFormsAuthentication, inAdalEnabled, inAdalConnection)
        {
            // Differs from the overload that takes inURLExceptionList only in passing that list as
            // an empty string; the library URL is again assigned after initialization.
            this.SPLibraryRelativeURL = inSPLibraryRelativeURL;
        }
        /// <summary>
        /// Sets a connection up again from the parameters another connection kept.
        /// </summary>
        public SharePointConnection(PersitantInitParameters p)
            : this(p.inSharePointUser, p.inSharePointPassword, p.inSharePointDomain, p.inSharepointServerContainingURL, p.inGuid, p.inServerNameWithSites, p.inRelativeUrl, p.inFilename,
                  p.inHomeRealmAdfs, p.inAuthAdfs, p.inRelyingPartyTrustIdentifiersCrm, p.inRelyingPartyTrustIdentifiersSP, p.inAlternativeSPConfiguration, p.inURLExceptionList, p.inCreateDocumentLocation,
                  p.inExternalContextUrl, p.inDisableContextApi, p.inPreloadLists, p.inEnableFormsAuthentication, p.inAdalEnabled, p.inAdalConnection)
        {
        }

        /// <summary>
        /// Characters SharePoint refuses in file and folder names, used when no expression is given.
        /// </summary>
        public const string DefaultRegExFileAndFolder = @"[~""#%&*:<>?/\\{|}]";

        /// <summary>
        /// Returns the name with every match of inRegEx (the default expression when empty)
        /// replaced by "_"; a folder name also loses leading and trailing blanks and trailing dots.
        /// </summary>
        public static string VerifyFileOrFolderNameRules(string inName, bool inIsFolder, string inRegEx)
        {
            if (inName == null)
                return null;
            // Each matching character becomes one underscore. With the default expression,
            // "a:b?c.txt" gives "a_b_c.txt", and an empty input stays empty.
            string result = System.Text.RegularExpressions.Regex.Replace(inName, string.IsNullOrEmpty(inRegEx) ? DefaultRegExFileAndFolder : inRegEx, "_");
            if (inIsFolder)
                result = result.Trim().TrimEnd('.');
            return result;
        }

        /// <summary>
        /// Every public constructor chains to this one. It records all arguments in
        /// _persitantInitParameters before calling InitializeConnection, because the context-aware
        /// code later reinitializes the connection from that stored copy.
        /// </summary>
        private SharePointConnection(string inSharePointUser, string inSharePointPassword, string inSharePointDomain, Uri inSharepointServerContainingURL, Guid? inGuid,
            string inServerNameWithSites, string inRelativeUrl, string inFilename, string inHomeRealmAdfs = null, string inAuthAdfs = null, List<string> inRelyingPartyTrustIdentifiersCrm = null, List<string> inRelyingPartyTrustIdentifiersSP = null,
            string inAlternativeSPConfiguration = null, string inURLExceptionList = "", bool inCreateDocumentLocation = true, string inExternalContextUrl = null, bool inDisableContextApi = false, bool inPreloadLists = true,
            bool inEnableFormsAuthentication = false, bool inAdalEnabled = false, string inAdalConnection = null)
        {
            _persitantInitParameters = new PersitantInitParameters()
            {
                inSharePointUser = inSharePointUser,
                inSharePointPassword = inSharePointPassword,
                inSharePointDomain = inSharePointDomain,
                inSharepointServerContainingURL = inSharepointServerContainingURL,
                inGuid = inGuid,
                inServerNameWithSites = inServerNameWithSites,
                inRelativeUrl = inRelativeUrl,
                inFilename = inFilename,
                inHomeRealmAdfs = inHomeRealmAdfs,
                inAuthAdfs = inAuthAdfs,
                inRelyingPartyTrustIdentifiersCrm = inRelyingPartyTrustIdentifiersCrm,
                inRelyingPartyTrustIdentifiersSP = inRelyingPartyTrustIdentifiersSP,
                inAlternativeSPConfiguration = inAlternativeSPConfiguration,
                inURLExceptionList = inURLExceptionList,
                inCreateDocumentLocation = inCreateDocumentLocation,
                inExternalContextUrl = inExternalContextUrl,
                inDisableContextApi = inDisableContextApi,
                inPreloadLists = inPreloadLists,
                inEnableFormsAuthentication = inEnableFormsAuthentication,
                inAdalEnabled = inAdalEnabled,
                inAdalConnection = inAdalConnection
            };
            this.InitializeConnection(inSharePointUser, inSharePointPassword, inSharePointDomain, inSharepointServerContainingURL, inGuid, inServerNameWithSites, inRelativeUrl, inFilename, inHomeRealmAdfs, inAuthAdfs, inRelyingPartyTrustIdentifiersCrm, inRelyingPartyTrustIdentifiersSP, inAlternativeSPConfiguration, inURLExceptionList, inCreateDocumentLocation, inExternalContextUrl, inDisableContextApi, inPreloadLists, inEnableFormsAuthentication, inAdalEnabled, inAdalConnection);
        }


        #region REST

        #region Constants
        private static RESTOptions restOptions = new RESTOptions();
        /// <summary>
        /// Both options map to the same folder endpoint prefix, which ends in an opening
        /// parenthesis and quote, so a caller must append the relative URL and close it with "')".
        /// </summary>
        public Dictionary<eRestAPIOptions, string> spRestAPIs = new Dictionary<eRestAPIOptions, string>() {
                {eRestAPIOptions.byRelativeUrl  , "/_api/Web/GetFolderByServerRelativeUrl('"}
                ,{eRestAPIOptions.bySplitUrl , "/_api/Web/GetFolderByServerRelativeUrl('"}
            };

        /// <summary>
        /// The only placeholder, {0}, sits inside m:properties, so formatting the template inserts
        /// property elements next to the fixed FSObjType value 0 and the fixed ContentTypeId,
        /// category and namespaces.
        /// </summary>
        private static readonly string restItemEntryTemplate = "<entry xmlns=\"http://www.w3.org/2005/Atom\" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">" +
                "    <category term=\"SP.Data.T980802934ListItem\" scheme=\"http://schemas.microsoft.com/ado/2007/08/dataservices/scheme\" />" +
                "    <content type=\"application/xml\">" +
                "        <m:properties>" +
                "            {0}" +
                "	        <d:FSObjType m:type=\"Edm.Int32\">0</d:FSObjType>" +
                "	        <d:ContentTypeId>0x010108002AB714EE90C5478AFA5770D4818259</d:ContentTypeId>" +
                "        </m:properties>" +
                "    </content>" +
                "</entry>";
        /// <summary>
        /// {0} fills both the opening and the closing tag name; ("Approved", "true") gives
        /// &lt;d:Approved m:type="Edm.Boolean"&gt;true&lt;/d:Approved&gt;.
        /// </summary>
        private static readonly string booleanPropertyTemplate = "<d:{0} m:type=\"Edm.Boolean\">{1}</d:{0}>";

        /// <summary>
        /// Like the boolean template but with the Edm type given as {1}; ("Size", "Edm.Int32", "5")
        /// gives &lt;d:Size m:type="Edm.Int32"&gt;5&lt;/d:Size&gt;.
        /// </summary>
        private static readonly string typedPropertyTemplate = "<d:{0} m:type=\"{1}\">{2}</d:{0}>";

        private static string escapedPipe = null;
        private static string escapedNewline = null;
        private static string escapedSpecialCharacter = null; 
        #endregion

        /// <summary>
        /// Static, so any lock taken on it serializes across every connection in the process, not
        /// just this instance.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// Static and writable, so a change made by any caller applies to all connections in the
        /// process.
        /// </summary>
        public static bool PersistAmpersands = false;
        private static int maxPathLength = 260;
        private static int maxUrlLength = 400;
        /// <summary>
        /// Static and writable like PersistAmpersands, so the path-length reference chosen here
        /// holds for every connection.
        /// </summary>
        public static ePathLengthReference SharepointPathServerRelative = ePathLengthReference.serverAbsolute;
        #endregion

        #endregion

    }
}
