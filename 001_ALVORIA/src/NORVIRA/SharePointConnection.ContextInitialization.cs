/*
 * Resolves a full SharePoint file URL into the server-with-sites part, the library-relative path
 * and, optionally, the file name, and opens the client context for that site. Every incoming URL
 * first goes through ApplyRedirects. InitializeSharepointContext normalizes the URL with CheckUrl,
 * then calls GetSharepointContext and stores the trimmed result in SharepointServerURL and
 * SPLibraryRelativeURL. GetSharepointContext runs InitializeSharepointContextProc with retries.
 * That method first tries a direct lookup with GetContextFromFullUrl and otherwise walks the path
 * segment by segment, probing each prefix with InitSharepointObjects, until it finds the deepest
 * site that opens. These steps share connection state such as clientContext, claimsHelper,
 * contextInstanceId, previousContext and useFQDNLogin, while InitializeAdfsCookie separately sets
 * up the shared ADFS cookie controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint.Client;
using System.Security.Policy;
using System.Security;
using System.Web.Services.Protocols;
using SharepointRESTAPI;
using System.Net.Http;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System.DirectoryServices.AccountManagement;

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        /// <summary>
        /// Sets up _ADFSCookieController when ADFS fields are configured or the target is
        /// SharePoint Online; otherwise it only logs. Nothing is returned, and the controller is
        /// read elsewhere on the connection.
        /// </summary>
        private void InitializeAdfsCookie(Uri inAdfsUrl, string inUsername, string inPassword, string inDomain, Guid? inExecutionContext, List<string> inCookieDomainWhitelist, List<string> inUrlsWaitingForLogin)
        {
            IDebugger dbg = null;
            // The debugger is keyed by the execution context: a null or empty Guid uses the user
            // debugger, and any other value uses the plugin debugger for that Guid. dbg stays null
            // when debugging is off, so every log line below checks it.
            if (Debugger.DebuggingIsActive)
            {
                if (inExecutionContext == null || inExecutionContext == Guid.Empty)
                {
                    dbg = Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    dbg = Debugger.PluginDebugger((Guid)inExecutionContext).StartMemberDebugging();
                }
            }

            // Redirects are applied before the online check, so a mapped URL is judged by its
            // target host.
            if (inAdfsUrl != null)
                inAdfsUrl = ApplyRedirects(inAdfsUrl);

            // Either configured ADFS value (homeRealmAdfs or authAdfs) marks the connection as
            // ADFS, even before the URL is looked at.
            bool isAdfs = !string.IsNullOrEmpty(homeRealmAdfs) || !string.IsNullOrEmpty(authAdfs);

            if (inAdfsUrl != null)
            {
                if (!String.IsNullOrEmpty(inAdfsUrl.ToString()))
                {
                    // A SharePoint Online URL also counts as ADFS when neither ADFS field is set.
                    isAdfs = isAdfs || UrlIsSharepointOnline(inAdfsUrl);
                }
            }

            if (Debugger.DebuggingIsActive && dbg != null)
            {
                dbg.Information("isAdfs = " + isAdfs.ToString());
            }

            // A single & is used, so every operand is always evaluated. The controller is created
            // only once per connection, and later calls keep the first login.
            if (_ADFSCookieController == null & isAdfs & inAdfsUrl != null) // if we don't have the ADFSCookieController yet, we create it. It will contain the current authentication
            {
                if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Create new ADFS cookie controller.");

                // Each execution context gets its own controller instance, keyed by "execCtx"
                // followed by the Guid text. Without a context, the shared key "execCtx" alone is
                // used.
                if (inExecutionContext != null)
                {
                    _ADFSCookieController = ADFSCookieController.Instance("execCtx" + ((Guid)inExecutionContext).ToString());
                    if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("exec context was not NULL - ADFSController instance.ID set to execCtx" + ((Guid)inExecutionContext).ToString());

                }
                else
                {
                    _ADFSCookieController = ADFSCookieController.Instance("execCtx");
                    if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("exec context was NULL - ADFSController instance.ID set to execCtx");
                }

                // Builds a UPN-style name first, for example "jdoe" and "CORP" give "jdoe@CORP".
                // An empty or null domain replaces it with the bare user name below, so the debug
                // line can show a name ending in "@" that is not actually used.
                string user = inUsername + "@" + inDomain;

                if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("set user with domain name: " + user);

                if (string.IsNullOrEmpty(inDomain))
                {
                    user = inUsername;
                }

                if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("username for cookie controller determined.");

                _ADFSCookieController.Initialize(null, inAdfsUrl.GetLeftPart(UriPartial.Authority), authAdfs, homeRealmAdfs, null, null, user, inPassword, inExecutionContext, inCookieDomainWhitelist, inUrlsWaitingForLogin, false);
                return;
            }
            else
            {
                // This branch is also reached when a controller already exists or the URL is null,
                // not only in non-ADFS setups.
                if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("nothing to do - no ADFS environment used.");
            }
        }




        /// <summary>
        /// <para>Returns true if the given URL is a SharePoint online URL.</para>
        /// <para>You can use this method if you want to check the URL that is readen in EXCEL for example.</para>
        /// <para>URL does not need to be closed with a trailing slash.</para>
        /// </summary>
        /// <param name="inUrl">Url of a SharePoint site collection or web site that should be determined as SharePoint online.</param>
        /// <returns></returns>
        public static bool UrlIsSharepointOnline(string inUrl)
        {
            // Null or empty input is reported as not online, without applying redirects.
            if (!String.IsNullOrEmpty(inUrl))
            {
                inUrl = ApplyRedirects(inUrl);

                return inUrl.ToLower().Contains(".sharepoint.com");
            }

            return false;
        }


        /// <summary>
        /// <para>Returns true if the given URL is a SharePoint online URL.</para>
        /// <para>You can use this method if you want to check the URL that is readen in EXCEL for example.</para>
        /// <para>URL does not need to be closed with a trailing slash.</para>
        /// </summary>
        /// <param name="inUri">Url of a SharePoint site collection or web site that should be determined as SharePoint online.</param>
        /// <returns></returns>
        public static bool UrlIsSharepointOnline(Uri inUri)
        {
            // Same rule as the string overload, applied to the Uri's string form after redirects;
            // a null Uri gives false.
            if (inUri != null)
            {
                inUri = ApplyRedirects(inUri);

                return inUri.ToString().ToLower().Contains(".sharepoint.com");
            }

            return false;
        }


        /// <summary>
        /// Initializes the SharePoint context for the given full file url and stores the resolved server url and library relative url.
        /// </summary>
        /// <param name="inCompleteUrl">full SharePoint file path</param>
        /// <returns>SPInitDataExchange</returns>
        private SPInitDataExchange InitializeSharepointContext(string inCompleteUrl, string inUsr, string inDomain, string inPwd, Guid inExecutionContext,
            string inServerNameWithSites, string inRelativeUrl, string inFilename, string inUrlExceptionList, bool inCreateDocumentLocation, string inExternalContextUrl, bool inDisableContextApi, bool inPreloadLists, bool inEnableFormsAuthentication)
        {
            // Must be set before CheckUrl and the context walk run, because both pick their
            // debugger from contextInstanceId.
            contextInstanceId = inExecutionContext;

            inCompleteUrl = ApplyRedirects(inCompleteUrl);

            // CheckUrl returns an empty string when the URL cannot be split. That empty string is
            // passed on, and new Uri later fails on it inside the walk.
            inCompleteUrl = CheckUrl(inCompleteUrl);

            // The credentials passed are the connection's SharePointUser, SharePointDomain and
            // SharePointPassword members. No alternative configuration is used, and the file name
            // is left inside the relative URL (inRemoveFileNameFromURL is false).
            SPInitDataExchange sPInitData = GetSharepointContext(inCompleteUrl, inServerNameWithSites, inRelativeUrl, inFilename, false, SharePointUser, SharePointDomain, SharePointPassword, string.Empty, inUrlExceptionList, inCreateDocumentLocation, inExternalContextUrl, inDisableContextApi, inPreloadLists, inEnableFormsAuthentication);

            // The result is null when the walk failed with ThrowOnException off, or when
            // inCreateDocumentLocation is false. In both cases the stored server and library URLs
            // keep their previous values.
            if (sPInitData != null)
            {
                sPInitData.outServerNameWithSites = sPInitData.outServerNameWithSites.TrimEnd('/');
                SharepointServerURL = sPInitData.outServerNameWithSites;
                SPLibraryRelativeURL = sPInitData.outRelativeUrl;
            }

            return sPInitData;
        }


        /// <summary>
        /// Normalizes the given complete url: the protocol part is kept, repeated site segments in the rest of the url are collapsed.
        /// </summary>
        /// <param name="inCompleteUrl">complete url</param>
        /// <returns>the normalized url or an empty string if the url could not be processed</returns>
        [MethodName("CheckUrl")]
        public string CheckUrl(string inCompleteUrl)
        {
            // Debugger choice follows contextInstanceId: Guid.Empty uses the user debugger, and
            // any other value uses the plugin debugger for that context.
            IDebugger dbg = null;
            if (Debugger.DebuggingIsActive)
            {
                if (contextInstanceId == Guid.Empty)
                {
                    dbg = Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    dbg = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging();
                }
            }

            try
            {
                inCompleteUrl = ApplyRedirects(inCompleteUrl);

                string protocolPart = string.Empty;
                string pathPart = string.Empty;

                try
                {
                    protocolPart = inCompleteUrl.Substring(0, 8);
                    // Each Replace pass collapses non-overlapping "sites/sites/" pairs, so three
                    // passes shorten deeper repeats. For example, "sites/sites/sites/sites/x"
                    // becomes "sites/sites/x" after the first pass and "sites/x" after the second.
                    pathPart = inCompleteUrl.Substring(8).Replace("sites/sites/", "sites/").Replace("sites/sites/", "sites/").Replace("sites/sites/", "sites/");
                }
                catch (Exception)
                {
                    if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Url could not be split.");
                    // A split failure always yields an empty string, whatever
                    // Debugger.ThrowOnException is set to.
                    return string.Empty;
                }

                if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Checked url: " + protocolPart + pathPart);

                return protocolPart + pathPart;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Error(ex);
                    {
                        Exception tmp = ex.InnerException;
                        while (tmp != null)
                        {
                            dbg.InnerError(tmp);
                            tmp = tmp.InnerException;
                        }
                    }
                    dbg.LastException = ex;
                }
                if (Debugger.ThrowOnException)
                {
                    throw;
                }
                else
                {
                    if (Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("Returning empty string.");
                    }
                    return string.Empty;
                }
            }
            finally
            {
                // Runs on every exit, including the early returns inside try, so member debugging
                // is always stopped once it was started.
                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging();
                    dbg = null;
                }
            }
        }


        /// <summary>
        /// splits the complete sharepoint file path to the following components: ServerURL, filename and file path
        /// restrictions: full url like: http://sharepointserver/subsite/library/targetfolder/targetdoc.xlsx
        /// </summary>
        /// <param name="completeFilePathUrl">full SharePoint file path</param>
        /// <returns>SPInitDataExchange</returns>
        [MethodName("GetSharepointContext")]
        public SPInitDataExchange GetSharepointContext(string completeFilePathUrl, string inServerNameWithSites, string inRelativeUrl,
            string inFilename, bool inRemoveFileNameFromURL, string inUsr, string inDomain, string inPwd, string inAlternativeSPConfiguration = null, string inUrlExceptionList = "", bool inCreateDocumentLocation = true, string inExternalContextUrl = null, bool inDisableContextApi = false, bool inPreloadLists = true,bool inEnableFormsAuthentication = false)
        {
            // InitializeSharepointContextProc applies redirects again to its own inputs.
            // Redirecting here also covers the retry calls below.
            completeFilePathUrl = ApplyRedirects(completeFilePathUrl);

            inServerNameWithSites = ApplyRedirects(inServerNameWithSites);

            SPInitDataExchange sPInitData = null;

            try
            {
                // InitializeSharepointContextProc catches its own exceptions and rethrows them
                // only when Debugger.ThrowOnException is on. So the two catch blocks below, and
                // the FQDN retry, are normally reached only with that setting.
                sPInitData = this.InitializeSharepointContextProc(completeFilePathUrl, inServerNameWithSites, inRelativeUrl, inFilename, inRemoveFileNameFromURL, inUsr, inDomain, inPwd, inAlternativeSPConfiguration, inUrlExceptionList, inCreateDocumentLocation, inExternalContextUrl, inDisableContextApi, inPreloadLists, inEnableFormsAuthentication);
            }
            catch (SAMLException)
            {
                // A SAML failure is passed up unchanged, without a retry.
                throw;
            }
            catch (Exception)
            {
                // Any other failure switches the connection to FQDN login and tries once more. The
                // flag stays set for later calls, and a second failure reaches the caller.
                useFQDNLogin = true;
                sPInitData = this.InitializeSharepointContextProc(completeFilePathUrl, inServerNameWithSites, inRelativeUrl, inFilename, inRemoveFileNameFromURL, inUsr, inDomain, inPwd, inAlternativeSPConfiguration, inUrlExceptionList, inCreateDocumentLocation, inExternalContextUrl, inDisableContextApi, inPreloadLists, inEnableFormsAuthentication);
            }

            // Clears the walk's per-call state, including previousContext, which the SAML handler
            // in the walk reads. The next call therefore does not see this call's pending request
            // URL.
            currentContextUrl = null;
            previousContext = null;

            if (clientContext == null && !string.IsNullOrEmpty(inExternalContextUrl)) // if could not connect to forced context-website try again with given output-connection
            {
                // This retry passes null as the external context URL. Every segment is then probed
                // normally instead of the walk stopping at that URL.
                sPInitData = this.InitializeSharepointContextProc(completeFilePathUrl, inServerNameWithSites, inRelativeUrl,
                inFilename, inRemoveFileNameFromURL, inUsr, inDomain, inPwd, inAlternativeSPConfiguration, inUrlExceptionList, inCreateDocumentLocation, null, inDisableContextApi, inPreloadLists, inEnableFormsAuthentication);
            }

            // Returns the result of the last attempt made, which may be null.
            return sPInitData;
        }


        /// <summary>
        /// splits the complete sharepoint file path to the following components: ServerURL, filename and file path
        /// restrictions: full url like: http://sharepointserver/subsite/library/targetfolder/targetdoc.xlsx
        /// </summary>
        /// <param name="inCompleteFileUrl">full SharePoint file path</param>
        /// <param name="inServerNameWithSites">server name with site collections and or sites. Must not contain a list or library or file or folder name</param>
        /// <param name="inRelativeUrl">relative url to list or library with file name like /docs/shared_documents/myexcel.xlsx</param>
        /// <param name="inFilename">filename without blanks and special characters (not xlsx extension and must not include list or library or file or folder name)</param>
        /// <returns>SPInitDataExchange</returns>
        private SPInitDataExchange InitializeSharepointContextProc(string inCompleteFileUrl, string inServerNameWithSites, string inRelativeUrl,
            string inFilename, bool inRemoveFileNameFromURL, string inUsr, string inDomain, string inPwd, string inAlternativeSPConfiguration, string inUrlExceptionList, bool inCreateDocumentLocation, string inExternalContextUrl, bool inDisableContextApi, bool inPreloadLists, bool inEnableFormsAuthentication)
        {

            IDebugger dbg = null;
            if (Debugger.DebuggingIsActive)
            {
                if (contextInstanceId == Guid.Empty)
                {
                    dbg = Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    dbg = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging();
                }
            }

            try
            {
                // Redirects are applied again so that direct callers of this method get the same
                // mapping.
                inCompleteFileUrl = ApplyRedirects(inCompleteFileUrl);

                inServerNameWithSites = ApplyRedirects(inServerNameWithSites);

                SPInitDataExchange returnObject = null;

                // Without document-location creation, no URL splitting happens. The method only
                // makes sure a claims helper exists and always returns null here.
                if (!inCreateDocumentLocation)
                {
                    if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Check for existing ADFS / Online claims object");
                    // Special environment needed if at least one site connection is onlineClaims

                    if (claimsHelper == null)
                    {
                        if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("No existing claims object found");
                        if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("calling claims helper with sharepointURL: " + this.SharepointServerURL);
                        if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("user: " + SharePointUser);

                        // The helper is built from the stored server URL, user and password plus
                        // this connection. It is created at most once per connection and is reused
                        // by GetContextFromFullUrl below.
                        this.claimsHelper = new MsOnlineClaimsHelper(this.SharepointServerURL, this.SharePointUser, this.SharePointPassword, this);
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Using existing claims object / ADFS");
                    }

                    return returnObject;
                } 
                else 
                {
                    // Starts from the caller's values. outServerNameWithSites and outRelativeUrl
                    // are overwritten below, and outFilename changes only when the file name is
                    // split off.
                    returnObject = new SPInitDataExchange();
                    returnObject.outServerNameWithSites = inServerNameWithSites;
                    returnObject.outRelativeUrl = inRelativeUrl;
                    returnObject.outFilename = inFilename;

                    if (Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("inCompleteFileUrl = " + inCompleteFileUrl);
                        dbg.Information("returnObject.outServerNameWithSites" + returnObject.outServerNameWithSites);
                        dbg.Information("returnObject.outRelativeUrl = " + returnObject.outRelativeUrl);
                        dbg.Information("returnObject.outFilename = " + returnObject.outFilename);

                        dbg.Information("inRemoveFileNameFromURL = " + inRemoveFileNameFromURL.ToString());
                        if (inUrlExceptionList != null) dbg.Information("inSubSitesAlreadyExisting = " + inUrlExceptionList.ToString());

                        dbg.Information("inExternalContextUrl = " + inExternalContextUrl);
                    }

                    // Throws UriFormatException for empty or relative input, for example an empty
                    // string from CheckUrl. The outer catch then returns null or rethrows.
                    Uri myUri = new Uri(inCompleteFileUrl);

                    EvaluateRedirects(inAlternativeSPConfiguration);

                    returnObject.outServerNameWithSites = myUri.GetLeftPart(UriPartial.Authority);

                    string fqServerUrl = null;
                    ClientContext relCtxProbe = null;
                    try
                    {
                        // Tries a direct lookup first, which also gives back the site's server URL
                        // in fqServerUrl. Any failure is only logged, and the segment walk below
                        // takes over.
                        relCtxProbe = GetContextFromFullUrl(claimsHelper, inCompleteFileUrl, out fqServerUrl, inDisableContextApi, inPreloadLists, false);
                    }
                    catch (Exception ex)
                    {
                        if (dbg != null) dbg.Information("Standard method GetContextFromFullUrl failed: " + ex.Message);
                    }

                    if (relCtxProbe != null)
                    {
                        // On success the probe's URL is the final server URL, so the prefix
                        // removed from the relative path below is empty.
                        returnObject.outServerNameWithSites = fqServerUrl;
                        SharepointServerURL = fqServerUrl;

                        clientContext = relCtxProbe;

                        // This reuses the probe's context instead of opening a new one. The walk's
                        // probing calls pass false as the first argument, while this call and
                        // every final choice pass true.
                        InitSharepointObjects(true, false, returnObject.outServerNameWithSites, inCreateDocumentLocation, relCtxProbe, inDisableContextApi, inPreloadLists, inEnableFormsAuthentication);
                    }
                    else
                    {
                        // In the walk, fqServerUrl is the authority. Removing it from the final
                        // URL later leaves just the site path, such as "/sites/a/".
                        fqServerUrl = returnObject.outServerNameWithSites;

                        // siteCollRootFound becomes true at the first prefix that opens a context
                        // and stays true. Segments before that point never stop the walk.
                        bool siteCollRootFound = false;

                        // safetyUrl is the last prefix known to be usable. It starts at the
                        // authority and is the fallback whenever the walk stops.
                        string safetyUrl = returnObject.outServerNameWithSites;

                        for (int i = 0; i < myUri.Segments.Length; i++)
                        {
                            if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Check segment " + i.ToString() + "/" + myUri.Segments.Length.ToString());

                            if (myUri.Segments[i] == "sites/" && i + 1 < myUri.Segments.Length)
                            {
                                if (Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Information("Add segment to url: " + returnObject.outServerNameWithSites);
                                    dbg.Information("segment[i] = " + myUri.Segments[i]);
                                    dbg.Information("segment[i + 1] = " + myUri.Segments[i + 1]);
                                }

                                returnObject.outServerNameWithSites = returnObject.outServerNameWithSites + myUri.Segments[i] + myUri.Segments[i + 1];
                                i++;
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Information("Add segment to url: " + returnObject.outServerNameWithSites);
                                    dbg.Information("segment[i] = " + myUri.Segments[i]);
                                }

                                returnObject.outServerNameWithSites = returnObject.outServerNameWithSites + myUri.Segments[i];
                            }

                            if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Testing url: " + returnObject.outServerNameWithSites.ToString());

                            ClientContext relCtx = null;

                            var interrupt = false;

                            try
                            {
                                if (!string.IsNullOrEmpty(inExternalContextUrl))
                                {
                                    // The comparison ignores case and surrounding slashes. On a
                                    // match the prefix is not opened: it becomes safetyUrl, and
                                    // because relCtx stays null, the code below always ends the
                                    // walk and initializes that URL.
                                    if (returnObject.outServerNameWithSites.ToLowerInvariant().Trim('/') == inExternalContextUrl.ToLowerInvariant().Trim('/'))
                                    {
                                        interrupt = true;
                                        safetyUrl = returnObject.outServerNameWithSites;
                                    }
                                    else
                                    {
                                        relCtx = InitSharepointObjects(false, false, returnObject.outServerNameWithSites, true, null, inDisableContextApi, inPreloadLists, inEnableFormsAuthentication);
                                    }
                                }
                                else
                                {
                                    // A probe whose context is non-null shows that a site exists
                                    // at this prefix.
                                    relCtx = InitSharepointObjects(false, false, returnObject.outServerNameWithSites, true, null, inDisableContextApi, inPreloadLists, inEnableFormsAuthentication);
                                }
                            }
                            catch (SAMLException)
                            {
                                // A SAML failure is swallowed for intermediate urls. It is
                                // rethrown only when the pending request url (previousContext) is the file url
                                // itself, because then the walk cannot get any further.
                                if (previousContext != null)
                                {
                                    // Case and trailing slashes are ignored, and a null file URL
                                    // counts as empty.
                                    if (previousContext.Url.ToLowerInvariant().TrimEnd('/') == (inCompleteFileUrl ?? string.Empty).ToLowerInvariant().TrimEnd('/'))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any other probe failure is only logged. relCtx stays null, so
                                // this prefix counts as not a site.
                                if (Debugger.DebuggingIsActive && dbg != null) dbg.Error("Context could not be initialized: ", ex);
                            }

                            siteCollRootFound = siteCollRootFound || relCtx != null;

                            var inCurrentUrlIsWhitelisted = false;
                            // The exception list is split on "|" and each entry is compared
                            // verbatim with the current segment in lowercase. Entries must
                            // therefore be lowercase and end with "/" the way segments do, for
                            // example "lib/" matches the segment "Lib/". After a "sites/" pair,
                            // the segment tested is the site name.
                            if (!string.IsNullOrEmpty(inUrlExceptionList))
                            {
                                foreach (var whiteList in inUrlExceptionList.Split("|".ToCharArray()))
                                {
                                    if (myUri.Segments[i].ToLowerInvariant() == whiteList)
                                    {
                                        inCurrentUrlIsWhitelisted = true;
                                    }
                                }
                            }

                            // The walk continues while this prefix opened a site, the segment is
                            // listed, or no site has been found yet. Any other prefix ends the
                            // walk at safetyUrl.
                            if (relCtx != null || inCurrentUrlIsWhitelisted || !siteCollRootFound)
                            {
                                if (!interrupt)
                                {
                                    if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Server Relative-Url withou files  with match");

                                    // at the end of the loop use the last matching url as server url - keep relative url untouched
                                    if (i == myUri.Segments.Length - 1)
                                    {
                                        if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("last segment in loop");

                                        // On the last segment, a prefix that opened is used as it
                                        // is. Otherwise the walk falls back to the last usable
                                        // URL.
                                        if (relCtx != null)
                                        {
                                            if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("use segment for url");

                                            InitSharepointObjects(true, false, returnObject.outServerNameWithSites, true, null, inDisableContextApi, inPreloadLists, inEnableFormsAuthentication);
                                            break;
                                        }
                                        else
                                        {
                                            if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("use safety url");

                                            returnObject.outServerNameWithSites = safetyUrl;
                                            InitSharepointObjects(true, false, returnObject.outServerNameWithSites, true, null, inDisableContextApi, inPreloadLists, inEnableFormsAuthentication);

                                            break;
                                        }

                                    }

                                    if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("currentUrl will be used as safety url: " + returnObject.outServerNameWithSites);

                                    if (siteCollRootFound)
                                    {
                                        safetyUrl = returnObject.outServerNameWithSites;
                                    }
                                    continue;
                                }
                            }

                            if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("use safety url");

                            // Stop: the last usable prefix becomes final and is initialized, and
                            // the loop ends.
                            returnObject.outServerNameWithSites = safetyUrl;
                            i = myUri.Segments.Length;
                            InitSharepointObjects(true, false, returnObject.outServerNameWithSites, true, null, inDisableContextApi, inPreloadLists, inEnableFormsAuthentication);
                            break;


                        }
                    }

                    if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Final url = " + returnObject.outServerNameWithSites);

                    returnObject.outRelativeUrl = myUri.LocalPath;
                    string site = returnObject.outServerNameWithSites.Substring(fqServerUrl.Length);
                    if (returnObject.outRelativeUrl.ToLowerInvariant().StartsWith(site.ToLowerInvariant()))
                    {
                        returnObject.outRelativeUrl = returnObject.outRelativeUrl.Substring(site.Length);
                    }

                    if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("relativeUrl = " + returnObject.outRelativeUrl);

                    if (inRemoveFileNameFromURL)
                    {
                        string front = returnObject.outRelativeUrl;
                        // The last segment is URL-decoded to match the decoded LocalPath, for
                        // example "f%20a.xlsx" becomes "f a.xlsx".
                        string last = System.Web.HttpUtility.UrlDecode(myUri.Segments[myUri.Segments.Length - 1]);

                        // Splits at the last occurrence of the file name: "lib/f a.xlsx" gives the
                        // relative URL "lib/" and the file name "f a.xlsx". If the name is not
                        // found, Remove throws and the outer catch handles it.
                        var newRelativeUrl = front.Remove(returnObject.outRelativeUrl.LastIndexOf(last));
                        var newFilename = front.Remove(0, returnObject.outRelativeUrl.LastIndexOf(last));

                        if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("newRelativeUrl = " + newRelativeUrl);
                        if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("newFilename = " + newFilename);

                        returnObject.outRelativeUrl = newRelativeUrl;
                        returnObject.outFilename = newFilename;

                    }

                    if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Return OK");
                    return returnObject;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with their inner-exception chain and stored as
                // LastException. They are then rethrown, or null is returned, depending on
                // Debugger.ThrowOnException.
                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Error(ex);
                    {
                        Exception tmp = ex.InnerException;
                        while (tmp != null)
                        {
                            dbg.InnerError(tmp);
                            tmp = tmp.InnerException;
                        }
                    }
                    dbg.LastException = ex;
                }
                if (Debugger.ThrowOnException)
                {
                    throw;
                }
                else
                {
                    if (Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("Returning empty string.");
                    }
                    return null;
                }
            }
            finally
            {

                // Always runs, so debugging started at entry is stopped on every return and on a
                // rethrow.
                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging();
                    dbg = null;

                }
            }



        }
    }
}
