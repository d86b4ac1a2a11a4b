/*
 * Sets up a SharePoint client connection from credentials and configuration, then looks up, and
 * optionally adds, fields on the list that a given file URL belongs to. InitializeConnection
 * passes the incoming URLs through ApplyRedirects and stores the credentials and server authority
 * on the instance. It then builds the SharePoint context in one of two ways: through the ADFS
 * cookie and context setup, or, when AdalDesktopConnection is already set, by loading a client
 * context directly. VerifyOrCreateAttributes depends on that shared state and calls
 * InitializeConnection itself when clientContext is null, reusing the saved
 * _persitantInitParameters; VerifyOrCreateAttribute wraps it for a single field. Debug output is
 * written only while Debugger.DebuggingIsActive is set.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.IdentityModel;
using Microsoft.SharePoint.Client;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.WebServiceClient;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.ADAL.Server2Server;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Security.Principal;
using System.ServiceModel.Security.Tokens;
using System.Windows.Forms;
using System.Xml.Serialization;
using SharepointRESTAPI;
using System.Net.Http;
using Folder = Microsoft.SharePoint.Client.Folder;
using System.Net.Security;
using Microsoft.Xrm.Sdk;
using System.Web.Security;

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        #region Private Members

        /// <summary>
        /// Fills the connection state in a fixed order: redirects first, then the forms-auth
        /// overrides, then the stored fields, then context construction, so every later step sees
        /// the rewritten URLs. Each call replaces SharePointInitializationData and overwrites the
        /// stored credentials. The Uri that ApplyRedirects returns must be non-null, because
        /// GetLeftPart is called on it without a check.
        /// </summary>
        private void InitializeConnection(string inUsername, string inPassword, string inDomain, Uri inServerURL, Guid? inGuid, string inServerNameWithSites, string inRelativeSite = "", string inFilename = "", string inHomeRealmAdfs = null, string inAuthAdfs = null, List<string> inRelyingPartyTrustIdentifiersCrm = null, List<string> inRelyingPartyTrustIdentifiersSP = null, string inAlternativeSPConfiguration = null, string inURLExceptionList = null, bool inTrustAllCRMOrigins = true, string inAdalUserTenant = null, bool inADSecurityContext = false, bool inReUseAdalContext = false, bool inEnableFormsAuthentication = false, bool inAdalEnabled = false, string inAdalConnection = null)
        {
            IDebugger inDebugger = null;
            if (Debugger.DebuggingIsActive)
            {
                // A null or empty Guid selects the user-level debugger; any other Guid selects the
                // plugin debugger for that Guid.
                if (inGuid == null || inGuid == Guid.Empty)
                {
                    inDebugger = Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    inDebugger = Debugger.PluginDebugger(inGuid.Value).StartMemberDebugging();
                }
            }
            // Guid.Empty counts as missing here, so contextInstanceId keeps its previous value
            // unless a real Guid is supplied.
            if (inGuid == null || inGuid == Guid.Empty)
            {
                if (Debugger.DebuggingIsActive && inDebugger != null) inDebugger.Information("Guid not found!");
            }
            else
            {
                contextInstanceId = inGuid.Value;
                if (Debugger.DebuggingIsActive) if (inDebugger != null) inDebugger.Information("Guid:" + inGuid.Value);
            }

            // Set before any connection work, so the REST options already carry the forms-auth
            // choice when the context is built below.
            RESTDefaultOptions.EnableFormsBased = inEnableFormsAuthentication;
            if (Debugger.DebuggingIsActive && inDebugger != null)
            {
                inDebugger.Information("Input properties");
                inDebugger.Information("inUsername: " + inUsername);
                inDebugger.Information("inDomain: " + inDomain);
                inDebugger.Information("inServerURL:" + inServerURL);
                inDebugger.Information("inGuid:" + inGuid);
                inDebugger.Information("inServerNameWithSites:" + inServerNameWithSites);
                inDebugger.Information("inRelativeSite:" + inRelativeSite);
                inDebugger.Information("inFilename:" + inFilename);
                inDebugger.Information("inHomeRealmAdfs:" + inHomeRealmAdfs);
                inDebugger.Information("inAuthAdfs:" + inAuthAdfs);
                if (inRelyingPartyTrustIdentifiersCrm != null) inDebugger.Information("inRelyingPartyTrustIdentifiersCrm:" + inRelyingPartyTrustIdentifiersCrm.Count);
                if (inRelyingPartyTrustIdentifiersSP != null) inDebugger.Information("inRelyingPartyTrustIdentifiersSP:" + inRelyingPartyTrustIdentifiersSP.Count);
                inDebugger.Information("inAlternativeSPConfiguration:" + inAlternativeSPConfiguration);
                inDebugger.Information("inURLExceptionList:" + inURLExceptionList);
                inDebugger.Information("inTrustAllCRMOrigins:" + inTrustAllCRMOrigins);
                inDebugger.Information("inAdalUserTenant:" + inAdalUserTenant);
                inDebugger.Information("inADSecurityContext:" + inADSecurityContext);
                inDebugger.Information("inReUseAdalContext:" + inReUseAdalContext);
                inDebugger.Information("inEnableFormsAuthentication:" + inEnableFormsAuthentication);
                inDebugger.Information("inAdalEnabled:" + inAdalEnabled);
                // Only the length of the ADAL connection string is logged, never its content; a
                // null value is logged as 0 chars.
                inDebugger.Information("inAdalConnection length:" + (inAdalConnection ?? string.Empty).Length + " chars");
                inDebugger.Information("==============");
            }

            // The server URL, the site URL and the ADAL tenant are all rewritten before anything
            // is logged or stored, so the stored values and all later comparisons use the
            // redirected forms.
            inServerURL = ApplyRedirects(inServerURL);
            inServerNameWithSites = ApplyRedirects(inServerNameWithSites);
            inAdalUserTenant = ApplyRedirects(inAdalUserTenant);

            if (Debugger.DebuggingIsActive)
            {
                if (inDebugger != null)
                {
                    inDebugger.Information("Rewritten input properties");
                    inDebugger.Information("inServerURL:" + inServerURL);
                    inDebugger.Information("inServerNameWithSites:" + inServerNameWithSites);
                    inDebugger.Information("inAdalUserTenant:" + inAdalUserTenant);
                    inDebugger.Information("==============");
                }
            }

            // Forms authentication overrides whatever the caller passed and forces both flags to
            // true. InitializeSharepointContext below receives these overridden values, not the
            // caller's.
            if (inEnableFormsAuthentication)
            {
                if (Debugger.DebuggingIsActive && inDebugger != null) inDebugger.Information("Forcing AD security context (forms auth)...");
                inADSecurityContext = true;
                inTrustAllCRMOrigins = true;
                if (Debugger.DebuggingIsActive)
                    if (inDebugger != null)
                        inDebugger.Information("inADSecurityContext:" + inADSecurityContext);
                if (Debugger.DebuggingIsActive && inDebugger != null) inDebugger.Information("inTrustAllCRMOrigins:" + inTrustAllCRMOrigins);
            }

            // Rebuilt on every call. Its three out fields are read back below as the server-name,
            // relative-URL and file-name arguments of InitializeSharepointContext.
            SharePointInitializationData = new SPInitDataExchange()
            {
                outFilename = inFilename,
                outRelativeUrl = inRelativeSite,
                outServerNameWithSites = inServerNameWithSites
            };
            if (Debugger.DebuggingIsActive && inDebugger != null) inDebugger.Information("SharePointInitializationData created");

            homeRealmAdfs = inHomeRealmAdfs;
            authAdfs = inAuthAdfs;
            SharePointUser = inUsername;
            SharePointDomain = inDomain;
            SharePointPassword = inPassword;
            if (Debugger.DebuggingIsActive)
                if (inDebugger != null)
                    inDebugger.Information("inServerURL.GetLeftPart(UriPartial.Authority):" + inServerURL.GetLeftPart(UriPartial.Authority));
            SharepointServerURL = inServerURL.GetLeftPart(UriPartial.Authority);

            // When AdalDesktopConnection is missing, the code evaluates redirects, sets up the
            // ADFS cookie and then builds the context, with or without a Guid. When it is present,
            // a context is loaded from the URL only if none exists yet. If both
            // AdalDesktopConnection and clientContext already exist, this block does nothing.
            if (AdalDesktopConnection == null)
            {
                // The alternative configuration is handed to EvaluateRedirects before InitializeAdfsCookie runs.
                EvaluateRedirects(inAlternativeSPConfiguration);

                if (Debugger.DebuggingIsActive && inDebugger != null) inDebugger.Information("AdalDesktopConnection is NOT available, manual constructor activation...");
                this.InitializeAdfsCookie(inServerURL, inUsername, inPassword, inDomain, inGuid, inRelyingPartyTrustIdentifiersCrm, inRelyingPartyTrustIdentifiersSP);

                // Only HasValue is tested here, so Guid.Empty also takes the Guid branch, even
                // though the checks above treated it as missing.
                if (inGuid != null && inGuid.HasValue)
                {
                    if (Debugger.DebuggingIsActive && inDebugger != null) inDebugger.Information("Guid constructor activation...");
                    SPInitDataExchange data = this.InitializeSharepointContext(inServerURL.ToString(), inUsername, inDomain, inPassword, inGuid.Value, SharePointInitializationData.outServerNameWithSites, SharePointInitializationData.outRelativeUrl, SharePointInitializationData.outFilename, inURLExceptionList, inTrustAllCRMOrigins, inAdalUserTenant, inADSecurityContext, inReUseAdalContext, inEnableFormsAuthentication);
                    // If no init data comes back, the claims-helper setup is skipped entirely.
                    if (data != null)
                    {
                        try
                        {
                            if (Debugger.DebuggingIsActive && inDebugger != null) inDebugger.Information("SPInitDataExchange data collection was retrieved successfully!");
                            // A claims helper is created only in the cookie scenario, and only
                            // once. An existing claimsHelper is kept, and a null
                            // _ADFSCookieController counts as not a cookie scenario.
                            if (_ADFSCookieController?.IsCookieEnabledScenario ?? false)
                            {
                                if (Debugger.DebuggingIsActive && inDebugger != null) inDebugger.Information("SPInitDataExchange data collection was retrieved successfully!");
                                if (claimsHelper == null)
                                {
                                    if (Debugger.DebuggingIsActive && inDebugger != null) inDebugger.Information("Assign new ClaimsHelper");
                                    claimsHelper = new MsOnlineClaimsHelper(
                                        SharepointServerURL,
                                        SharePointUser,
                                        SharePointPassword,
                                        this
                                    );
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // A failure while setting up the claims helper is only logged;
                            // initialization continues and claimsHelper may stay null.
                            if (Debugger.DebuggingIsActive && inDebugger != null) inDebugger.Error("Set ADFS stage failed: ", exc);
                        }
                        if (Debugger.DebuggingIsActive && inDebugger != null) inDebugger.Information("SPInitDataExchange data collection online URL:" + data.outServerNameWithSites);
                    }
                }
                else
                {
                    if (Debugger.DebuggingIsActive && inDebugger != null) inDebugger.Information("Guid-independent constructor activation...");
                    // The Guid-less path hands the rewritten site URL and the possibly forced
                    // trust flag to InitSharepointObjects.
                    InitSharepointObjects(true, false, inServerNameWithSites, inTrustAllCRMOrigins, null, false, true, false);
                }
            }
            else if (clientContext == null)
            {
                string _outErrorMessage = null;
                // The out error message is discarded. Loading the Web and running ExecuteQuery
                // forces a real round trip, and any exception from it is not caught here, so it
                // reaches the caller.
                clientContext = GetContextFromFullUrl(null, inServerURL.ToString(), out _outErrorMessage, false, true, false);
                clientContext.Load(clientContext.Web);
                clientContext.ExecuteQuery();
            }

            if (Debugger.DebuggingIsActive && inDebugger != null)
            {
                inDebugger.Information("SharepointServerURL:" + SharepointServerURL);
                inDebugger.Information("SharePointUser:" + SharePointUser);
                inDebugger.Information("SharePointDomain:" + SharePointDomain);
                // Logs whether a claims helper exists after all branches, which shows whether the
                // cookie path was taken.
                if (claimsHelper == null)
                {
                    inDebugger.Information("claimsHelper object is null");
                }
                else
                {
                    inDebugger.Information("claimsHelper object is set and initialized.");
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns false only when clientContext is null. When a context exists, reading
        /// ServerVersion either succeeds and yields true, or its exception is rethrown, so a
        /// failing context surfaces as an exception rather than false.
        /// </summary>
        public bool ContextValid
        {
            get
            {
                if (clientContext != null)
                {
                    try
                    {
                        // The value is discarded; the property is read only to see whether the
                        // read throws.
                        _ = clientContext.ServerVersion;
                        return true;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Single-field wrapper. It packs the name and type into a one-entry dictionary, so the
        /// first key of the result is that name. It returns (false, null) when the result is null
        /// or empty, which is what the bulk method returns after a swallowed early failure.
        /// </summary>
        [MethodName("VerifyOrCreateAttribute")]
        public Tuple<bool, Field> VerifyOrCreateAttribute(string inFullFileName, string inAttributeName, Guid? inGuid = null, string inAttributeType = "Text", bool inCreateIfAbsent = false)
        {
            Dictionary<string, Tuple<bool, Field>> _result = VerifyOrCreateAttributes(inFullFileName, new Dictionary<string, string>() { { inAttributeName, inAttributeType } }, inGuid, inCreateIfAbsent);
            if (_result != null && _result.Count > 0)
            {
                return _result[_result.Keys.FirstOrDefault()];
            }
            return new Tuple<bool, Field>(false, null);
        }

        /// <summary>
        /// Returns an entry per requested name, holding whether the field was resolved and the
        /// field itself. Keys are the names as passed; the values of inAttributes are field types,
        /// used only when creating. If an exception escapes the main block, the entries collected
        /// so far are returned, unless Debugger.ThrowOnException is set.
        /// </summary>
        [MethodName("VerifyOrCreateAttribute")]
        public Dictionary<string, Tuple<bool, Field>> VerifyOrCreateAttributes(string inFullFileName, Dictionary<string, string> inAttributes, Guid? inGuid = null, bool inCreateIfAbsent = false)
        {
            #region Debugging and exception handling

            IDebugger _debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                // The same debugger selection as in InitializeConnection: the user debugger for a
                // null or empty Guid, otherwise the plugin debugger for that Guid.
                if (inGuid == null || inGuid.Value == Guid.Empty)
                {
                    _debugger = Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    _debugger = Debugger.PluginDebugger(inGuid.Value).StartMemberDebugging();
                }
            }
            #endregion

            #region Declaration

            Microsoft.SharePoint.Client.FieldCollection fields = null;
            string listTitle;
            Field fld;

            #endregion Declaration

            Dictionary<string, Tuple<bool, Field>> result = new Dictionary<string, Tuple<bool, Field>>();
            try
            {
                #region Apply redirects on inFullFileName

                // Rewritten first, so the prefix comparison against clientContext.Url and the list
                // resolution below work on the redirected URL.
                inFullFileName = ApplyRedirects(inFullFileName);

                #endregion Apply redirects on inFullFileName

                #region ClientContext initialization

                // Lazy connection setup. It reuses the stored credentials and
                // _persitantInitParameters, passes the file URL itself as the server URL, sets the
                // file name to null and forces ADAL context reuse. Trust-all-origins, AD security
                // context and the ADAL tenant fall back to their parameter defaults.
                if (this.clientContext == null)
                {
                    if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("clientContext is null, invoking higher level method...");
                    this.InitializeConnection(
                        inUsername: this.SharePointUser,
                        inPassword: this.SharePointPassword,
                        inDomain: this.SharePointDomain,
                        inServerURL: new Uri(inFullFileName),
                        inGuid: this._persitantInitParameters.inGuid,
                        inServerNameWithSites: this._persitantInitParameters.inServerNameWithSites,
                        inRelativeSite: this._persitantInitParameters.inRelativeUrl,
                        inFilename: null,
                        inHomeRealmAdfs: this._persitantInitParameters.inHomeRealmAdfs,
                        inAuthAdfs: this._persitantInitParameters.inAuthAdfs,
                        inRelyingPartyTrustIdentifiersCrm: this._persitantInitParameters.inRelyingPartyTrustIdentifiersCrm,
                        inRelyingPartyTrustIdentifiersSP: this._persitantInitParameters.inRelyingPartyTrustIdentifiersSP,
                        inAlternativeSPConfiguration: this._persitantInitParameters.inAlternativeSPConfiguration,
                        inURLExceptionList: this._persitantInitParameters.inURLExceptionList,
                        inReUseAdalContext: true,
                        inEnableFormsAuthentication: this._persitantInitParameters.inEnableFormsAuthentication,
                        inAdalEnabled: this._persitantInitParameters.inAdalEnabled,
                        inAdalConnection: this._persitantInitParameters.inAdalConnection);
                }

                #endregion ClientContext initialization

                #region Client web initialization

                if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Web initialization...");
                // The web is loaded once and cached in clientWeb; later calls reuse it without
                // another query.
                if (clientWeb == null)
                {
                    if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("clientWeb is null, making object...");
                    clientWeb = this.clientContext.Web;
                    clientContext.Load(clientWeb);
                    clientContext.ExecuteQuery();
                }

                #endregion Client web initialization

                string[] splitFileNames;
                bool listable;
                try
                {
                    #region Split url by file name

                    // Normalized before the comparison with clientContext.Url, so that the prefix
                    // test and the cut below line up.
                    inFullFileName = StripDefaultPortsFromUrl(inFullFileName);

                    // Processing entities' paths.
                    if (inFullFileName.StartsWith(clientContext.Url.Trim(new char[] { '/' }), StringComparison.OrdinalIgnoreCase))
                    {
                        splitFileNames = inFullFileName
                            .Substring(clientContext.Url.Length)
                            .Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    else
                    {
                        // Otherwise the whole URL is split. For an absolute URL the first entry is
                        // then the scheme, such as "https:", which fails as a list title below and
                        // leads into the manual list detection.
                        splitFileNames = inFullFileName.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Splitted file names based on url dir " + inFullFileName);

                    // The first path segment is taken as the list title. An empty split result
                    // throws here, and the catch further down only logs it, leaving fields null.
                    listTitle = splitFileNames[0];
                    if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Set list title from file name:" + listTitle);

                    // Only queued at this point; listable starts out true and is cleared only when
                    // neither substitute list applies.
                    fields = this.clientWeb.Lists.GetByTitle(listTitle).Fields;
                    clientContext.Load(fields);
                    listable = true;

                    try
                    {
                        // The first round trip. A failure here means the title did not resolve to
                        // a list.
                        clientContext.ExecuteQuery();
                    }
                    catch
                    {
                        #region Checking system lists
                        if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Invoking query failed, possibly system list");

                        // A title matching SiteAssets or SitePages (by the Like extension) has its
                        // fields taken from a fixed substitute list instead. Any other title marks
                        // the request as not listable.
                        if (listTitle.Like("SiteAssets"))
                        {
                            if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("List was set to be system.");

                            //Setting SiteAssets as default one.
                            fields = this.clientWeb.Lists.GetByTitle("SubSite_InformationDocuments").Fields;
                            clientContext.Load(fields);
                        }
                        else if (listTitle.Like("SitePages"))
                        {
                            if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("List was set to be system.");

                            //Setting SitePages as default one.
                            fields = this.clientWeb.Lists.GetByTitle("SubSite_PublicConsultationDocuments").Fields;
                            clientContext.Load(fields);
                        }
                        else
                        {
                            //Setting default attribute location
                            listable = false;
                        }
                        #endregion
                    }

                    try
                    {
                        // Throwing when not listable sends both cases into the manual detection
                        // below: no substitute list, and a substitute whose query fails.
                        if(!listable)
                        {
                            throw new ArgumentException("Unable to extract attribute from server root, selection of suitable list is required for file: " + listTitle + "!");
                        }
                        clientContext.ExecuteQuery();
                    }
                    catch
                    {
                        if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Pulling list failed (" + listTitle + "!).Invoking manual list detection...!");

                        // Loads every list of the web as a candidate for manual matching against
                        // the file path.
                        Microsoft.SharePoint.Client.ListCollection webLists = this.clientWeb.Lists;
                        clientContext.Load(webLists);
                        clientContext.ExecuteQuery();

                        if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("We have: " + webLists.Count + " candidates?");

                        foreach (Microsoft.SharePoint.Client.List list in webLists)
                        {
                            if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Begin manual filename resolution...");

                            // Only the default view URL, title and root folder are requested for
                            // each list. A list whose load fails is skipped.
                            clientContext.Load(list,
                                l => l.DefaultViewUrl,
                                l => l.Title,
                                l => l.RootFolder
                                );
                            try
                            {
                                clientContext.ExecuteQuery();
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                            try
                            {
                                // The root folder path is lowercased and the web's own
                                // server-relative prefix removed. For example, root
                                // /sites/a/shared documents under web /sites/a becomes /shared
                                // documents, which the trim below turns into "shared documents".
                                string configuredRootFolderRelativPathLowerCase = list.RootFolder.ServerRelativeUrl.ToLowerInvariant();
                                if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("configuredRootFolderRelativPathLowerCase = " + configuredRootFolderRelativPathLowerCase + " clientContext.Web.ServerRelativeUrl.ToLowerInvariant() = " + clientContext.Web.ServerRelativeUrl.ToLowerInvariant());
                                if (configuredRootFolderRelativPathLowerCase.StartsWith(clientContext.Web.ServerRelativeUrl.ToLowerInvariant()))
                                {
                                    if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Filtering web path from configurredRelativePath");
                                    configuredRootFolderRelativPathLowerCase = configuredRootFolderRelativPathLowerCase.Substring(clientContext.Web.ServerRelativeUrl.Length);
                                    if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("configurredRelativePathLowerCase:" + configuredRootFolderRelativPathLowerCase);
                                }

                                string configuredRootFolderFilename = configuredRootFolderRelativPathLowerCase.Trim(new char[] { '/' });
                                // A candidate qualifies when its root folder equals the list title
                                // (by Eq) or starts with the lowercased title plus a slash.
                                if (configuredRootFolderFilename.StartsWith(listTitle.ToLowerInvariant() + "/") || ExtensionsCO.Eq(configuredRootFolderFilename, listTitle))
                                {
                                    // Extracted (document) (list name) like dir structure (may be list relative).
                                    bool doItems = true;
                                    int counter = 0;
                                    // Each component of the root folder path must equal the file
                                    // path segment at the same position, ignoring case. For
                                    // example, folder docs/sub matches segments ["Docs", "sub",
                                    // "x.docx"], but ["Docs", "other"] fails at counter 1, and so
                                    // does a file path with fewer segments than the folder.
                                    foreach (string pathComponent in configuredRootFolderFilename.Trim(new char[] { '/' }).Split(new char[] { '/' }))
                                    {
                                        doItems = (counter < splitFileNames.Length) && splitFileNames[counter].Equals(pathComponent,StringComparison.OrdinalIgnoreCase);
                                        if (!doItems)
                                        {
                                            break;
                                        }
                                        counter = counter + 1;
                                    }

                                    if (!doItems)
                                    {
                                        continue;
                                    }
                                    if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Attempt to extract fields from:" + list.Title);
                                    // The first qualifying list wins; its fields are loaded and
                                    // the scan stops. If none qualifies, fields keeps the
                                    // collection queued earlier.
                                    fields = list.Fields;
                                    clientContext.Load(fields);
                                    clientContext.ExecuteQuery();
                                    break;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    #endregion Split url by file name
                }
                catch (Exception exc)
                {
                    #region Debugging

                    // A failure anywhere in list resolution is only logged. Field lookup still
                    // runs with whatever fields holds at this point.
                    if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Error("Exception found trying to load Fields collection", exc);

                    #endregion Debugging
                }
                
                #region Fields extraction

                // Each requested name is first looked up directly by internal name or title. On
                // success, its entry is recorded immediately, keyed by the name as passed.
                foreach (KeyValuePair<string, string> attr in inAttributes)
                {
                    if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Attempt to fetch attribute (parent-scan):" + attr.Key);

                    fld = fields.GetByInternalNameOrTitle(attr.Key);

                    clientContext.Load(fld);
                    try
                    {
                        if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Invoking query to test...");

                        clientContext.ExecuteQuery();

                        if (!result.ContainsKey(attr.Key))
                        {
                            result.Add(attr.Key, new Tuple<bool, Field>(fld != null, fld));
                        }
                        else
                        {
                            result[attr.Key] = new Tuple<bool, Field>(fld != null, fld);
                        }
                    }
                    catch (Exception exc)
                    {
                        // When the direct lookup fails, the code falls back to scanning the loaded
                        // collection and comparing the lowercased internal name and title with the
                        // requested name. The last match wins, and errors on individual fields are
                        // ignored.
                        if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Error("Query failed ", exc);

                        fld = null;

                        foreach (Field _field in fields)
                        {
                            try
                            {
                                if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Scanning collection... " + _field.InternalName + "," + _field.Title);
                                if (_field.InternalName.ToLowerInvariant() == attr.Key.ToLowerInvariant() || _field.Title.ToLowerInvariant() == attr.Key.ToLowerInvariant())
                                {
                                    fld = _field;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Without the create flag, the entry is written from the lookup result,
                    // overwriting any earlier entry for the same name. A field that was not found
                    // is recorded as (false, null).
                    if (!inCreateIfAbsent)
                    {
                        if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Skipping attribute creation (if not exists).");

                        if (!result.ContainsKey(attr.Key))
                        {
                            result.Add(attr.Key, new Tuple<bool, Field>(fld != null, fld));
                        }
                        else
                        {
                            result[attr.Key] = new Tuple<bool, Field>(fld != null, fld);
                        }
                    }
                    else
                    {
                        // In create mode, the field is created only when no field was found. An
                        // entry is written only by the direct lookup above or by the recursion
                        // below.
                        if (fld == null)
                        {
                            if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Field doesn't exist, creating...");

                            // The name becomes both the display name and the default value, and
                            // the dictionary value becomes the type. For example, ("Region",
                            // "Text") gives <Field DisplayName='Region' Type='Text'
                            // ><Default>Region</Default></Field>.
                            string fieldAsXml = "<Field DisplayName='" + attr.Key + "' Type='" + attr.Value + "' ><Default>" + attr.Key + "</Default></Field>";
                            // Adds the field to the list and its default content type; the
                            // ExecuteQuery below commits the addition before the field is looked
                            // up again.
                            fields.AddFieldAsXml(fieldAsXml, true, AddFieldOptions.AddToDefaultContentType);

                            clientContext.Load(fields);
                            clientContext.ExecuteQuery();

                            if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Field created, recursion...");

                            if (!result.ContainsKey(attr.Key))
                            {
                                // After creation, the method recurses through the single-field
                                // wrapper, with the same flag, so the new field is looked up on a
                                // fresh path and its loaded Field is recorded.
                                result.Add(attr.Key, VerifyOrCreateAttribute(inFullFileName, attr.Key, inGuid, attr.Value, inCreateIfAbsent));
                            }
                            else
                            {
                                result[attr.Key] = VerifyOrCreateAttribute(inFullFileName, attr.Key, inGuid, attr.Value, inCreateIfAbsent);
                            }
                        }
                    }
                }

                if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Done!");

                #endregion Fields extraction
                // Reached only when no exception escaped. Names whose lookup failed in create mode
                // without a new field being added have no entry.
                return result;
            }
            catch (Exception exc)
            {
                // Logs the exception and each inner exception in turn, and keeps the outer one as
                // LastException on the debugger.
                if (Debugger.DebuggingIsActive)
                {
                    if (_debugger != null)
                    {
                        _debugger.Error(exc);
                        Exception LocalExc = exc.InnerException;
                        while (LocalExc != null)
                        {
                            _debugger.InnerError(LocalExc);
                            LocalExc = LocalExc.InnerException;
                        }
                        _debugger.LastException = exc;
                    }
                }
                // With ThrowOnException set, the exception reaches the caller; otherwise the
                // partial result collected so far is returned.
                if (Debugger.ThrowOnException)
                {
                    throw exc;
                }
                if (Debugger.DebuggingIsActive && _debugger != null) _debugger.Information("Done!");
                return result;
            }
            finally
            {
                // Runs on every exit, including the rethrow, so each StartMemberDebugging above is
                // paired with a stop.
                if (Debugger.DebuggingIsActive && _debugger != null) _debugger.StopMemberDebugging();
            }
        }
    }
}
