/*
 * Builds and caches SharePoint client contexts, turns the configured user name into network
 * credentials, and checks folders and uploads files through the shared context.
 * InitSharepointObjects resolves a URL and reuses a cached context when the URL matches. Otherwise
 * it creates a context, attaches the claims handler when needed, applies SharepointCredentials,
 * and loads the web and optionally its lists. Its persist flag decides whether the result replaces
 * the shared clientContext and SharepointServerURL. VerifySharepointFolderExists and
 * UploadFileWithContext work against that shared clientContext and SharepointServerURL, so
 * UploadFileWithContext needs clientContext set beforehand, while the folder check can take a
 * fallback context. All three methods run inside an optional debugger scope and, unless
 * Debugger.ThrowOnException is set, log errors and return a fallback value instead of throwing.
 */
using System;
using System.Linq;
using System.Net;
using Microsoft.SharePoint.Client;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using System.Security;
using System.IO;
using System.ServiceModel.Description;
using System.ServiceModel;
using System.Net.Mime;
using System.Net.Http;
using System.Net.Http.Headers;

using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.PerfectCoding;
using Microsoft.Xrm.Sdk.Workflow;

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        /// <summary>
        /// Returns a ready ClientContext for inSPIncludingSitesUrl, or for SharepointServerURL when
        /// that is blank. With persist set, the context becomes the shared clientContext and
        /// SharepointServerURL moves to its URL. Without persist, it is returned and only
        /// remembered in previousContext/currentContextUrl for the next call with the same URL.
        /// When inCreateDocumentLocation is false, only the claims helper is prepared and null is
        /// returned. inEnableFormsAuthentication is passed to ToggleTokenHandlingMode and also
        /// switches the authentication mode to Default.
        /// </summary>
        public ClientContext InitSharepointObjects(bool persist = true, bool throwOnError = false, string inSPIncludingSitesUrl = null, bool inCreateDocumentLocation = true, ClientContext persistantContext = null, bool inDisableContextApi = false, bool inPreloadLists = true, bool inEnableFormsAuthentication = false)
        {
            // Declared outside the try so the code after finally can compare it with clientContext
            // when deciding what to cache.
            ClientContext context = null;            

            IDebugger debugger = null;
            // A debugger scope is opened only while debugging is active: a per-plugin one when
            // contextInstanceId is set, otherwise the user debugger. Every log call below checks
            // for null because the scope may not exist.
            if (Debugger.DebuggingIsActive)
                if (contextInstanceId == Guid.Empty)
                    debugger = Debugger.UserDebugger.StartMemberDebugging(nameof(InitSharepointObjects));
                else
                    debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(nameof(InitSharepointObjects));

            try
            {
                #region apply redirects
                // Redirects are applied before the URL is trimmed or compared with the cache, so
                // the cache key is the redirected URL.
                inSPIncludingSitesUrl = ApplyRedirects(inSPIncludingSitesUrl);
                #endregion //apply redirects
                // This branch builds no context at all. It only makes sure a claims helper exists
                // and then returns null.
                if (!inCreateDocumentLocation)
                {
                    if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("creating document location; --> using default credentials");

                    #region claims                        
                    // The claims helper is created once from the server URL, user and password and
                    // then reused by later calls, including the on-premises branch below.
                    if (null == claimsHelper)
                    {
                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("creating claims helper");
                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("sharepoint server url: " + SharepointServerURL);
                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("sharepoint user: " + SharePointUser);
                        claimsHelper = new MsOnlineClaimsHelper(SharepointServerURL, SharePointUser, SharePointPassword, this);
                    }
                    else
                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("using existing claims helper");
                    #endregion //cliams

                    return null;
                }
                else
                {
                    #region create context
                    if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("creating context");
                    context = null;
                    if (!string.IsNullOrWhiteSpace(inSPIncludingSitesUrl))
                    {
                        inSPIncludingSitesUrl = inSPIncludingSitesUrl.TrimEnd('/');
                    }
                    else
                        inSPIncludingSitesUrl = SharepointServerURL;

                    if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("using url: " + inSPIncludingSitesUrl);
                    #region from cache
                    if (string.IsNullOrWhiteSpace(currentContextUrl) == false && string.IsNullOrWhiteSpace(inSPIncludingSitesUrl) == false && null != previousContext &&
                    currentContextUrl.ToLowerInvariant().TrimEnd('/') == inSPIncludingSitesUrl.ToLowerInvariant().TrimEnd('/'))
                    {
                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("context was retrieved from cache");
                        if (null != previousContext)
                        {
                            if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("using context");
                            // On a cache hit with persist set, the cached context is promoted to
                            // the shared clientContext and the server URL follows it. Without
                            // persist, the shared state is left alone.
                            if (persist && previousContext != clientContext)
                            {
                                if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("adjusting context url to: " + inSPIncludingSitesUrl);
                                clientContext = previousContext;
                                SharepointServerURL = inSPIncludingSitesUrl;
                            }
                            return previousContext;
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("context was null");
                        }
                    }
                    #endregion //from cache

                    // Errors from GetContextFromFullUrl are swallowed. A null result falls through
                    // to a plain ClientContext on the same URL. This call also overwrites currentContextUrl with
                    // its out value.
                    if (persistantContext == null)
                    {
                        try
                        {
                            context = GetContextFromFullUrl(claimsHelper, inSPIncludingSitesUrl, out currentContextUrl, inDisableContextApi, inPreloadLists, false);
                        }
                        catch { }
                    }
                    else
                        context = persistantContext;

                    if (null == context)
                    {
                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("creating new context");
                        // The plain fallback context has no event handlers attached, so any claims
                        // handling comes only from the branch below.
                        context = new ClientContext(inSPIncludingSitesUrl);
                    }

                    if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("created context");
                    #endregion //create context

                    #region on premises
                    // The claims web-request handler is attached only when ToggleTokenHandlingMode
                    // returns false and the configured server URL is a SharePoint Online URL.
                    // ToggleTokenHandlingMode is called in every case, so its side effects on the
                    // context happen even when this branch is skipped.
                    if (ToggleTokenHandlingMode(context, inEnableFormsAuthentication) == false && UrlIsSharepointOnline(SharepointServerURL))
                    {
                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("URL doesn't have claims, but the URL IS Sharepoint Online --> interpreting as on premises");
                        try
                        {
                            // The handler is detached first so that a context that already carries
                            // it does not end up with it twice, which would make it run twice per
                            // request.
                            if (claimsHelper != null) context.ExecutingWebRequest -= claimsHelper.clientContext_ExecutingWebRequest;
                        }
                        catch { }
                        if (null == claimsHelper) {
                            if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("creating claims helper");
                            claimsHelper = new MsOnlineClaimsHelper(SharepointServerURL, SharePointUser, SharePointPassword, this);
                        }
                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("referencing claims add-on");
                        // From here on, every request this context sends passes through the claims
                        // helper's ExecutingWebRequest handler.
                        context.ExecutingWebRequest += claimsHelper.clientContext_ExecutingWebRequest;
                    }
                    #endregion //on premises

                    #region credentials
                    if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("setting credentials");
                    // SharepointCredentials is rebuilt on each read from SharePointUser and the
                    // current useFQDNLogin flag, so this assignment captures the credential form
                    // in effect right now.
                    context.Credentials = SharepointCredentials;
                    if (inEnableFormsAuthentication)
                    {
                        context.AuthenticationMode = ClientAuthenticationMode.Default;
                    }
                    #endregion //credentials

                    if (inSPIncludingSitesUrl.ToLowerInvariant() != (new Uri(inSPIncludingSitesUrl)).GetLeftPart(UriPartial.Authority).ToLowerInvariant().TrimEnd(new char[] { '/' }))
                    {
                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("there's a subsite");
                        #region with subsite
                        if (persist)
                        {
                            try
                            {
                                try
                                {
                                    #region with persist
                                    // In the persist subsite path, failures while loading the web
                                    // are logged and do not abort, so a shared context is stored
                                    // even if the site could not be reached.
                                    clientWeb = context.Web;
                                    context.Load(clientWeb);
                                    context.ExecuteQuery();
                                }
                                catch (Exception ex)
                                {
                                    // The current login form is saved so it can be restored if the
                                    // alternate form also fails.
                                    bool fqdnIsTested = useFQDNLogin;
                                    try
                                    {
                                        // Flipping the flag and then reassigning Credentials makes
                                        // the getter switch between "user@DOMAIN" and a separate
                                        // user and domain, so the retry authenticates with the
                                        // other credential form. When the retry succeeds, the
                                        // flipped flag stays in effect for later credential reads.
                                        useFQDNLogin = !useFQDNLogin;
                                        context.Credentials = SharepointCredentials;
                                        clientWeb = context.Web;
                                        context.Load(clientWeb);
                                        context.ExecuteQuery();
                                    }
                                    catch (Exception altergex)
                                    {
                                        // Both attempts failed, so the flag returns to its earlier
                                        // value and the error is absorbed without reaching the
                                        // exclusion log below.
                                        useFQDNLogin = fqdnIsTested;
                                    }
                                }
                            }
                            catch (Exception exLoad)
                            {
                                if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Error("error loading clientWeb", exLoad);
                            }
                            if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("loading web");
                            try
                            {
                                // Lists are preloaded from clientWeb, which was assigned before
                                // the first ExecuteQuery, so it refers to this context's web even
                                // when loading it failed. Any error here is only logged.
                                if (inPreloadLists)
                                {
                                    spLists = clientWeb.Lists;
                                    context.Load(spLists);
                                    context.ExecuteQuery();
                                }
                            }
                            catch (Exception exPreload)
                            {
                                if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Error("error preloading clientWeb.Lists", exPreload);
                            }
                            #endregion //with persist
                        }
                        else
                        {
                            // Without persist, the web is loaded into the context but not kept in
                            // clientWeb. A failure here is not retried and goes to the outer
                            // catch.
                            context.Load(context.Web);
                            context.ExecuteQuery();
                        }
                        #endregion //with subsite
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("credentials test");
                        // Executing with nothing queued sends one round trip only to prove the
                        // credentials and to fill ServerVersion. A rejection throws to the outer
                        // catch.
                        context.ExecuteQuery();

                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("credentials ok");
                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("server version: " + context.ServerVersion.ToString());
                        #region server version
                        // The server version is recorded only on this root-site path, not on the
                        // subsite paths.
                        SetSharePointVersion(context.ServerVersion);
                        #endregion //server version

                        #region lists
                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("loading web");
                        // Unlike the subsite path, root-site failures while loading the web or
                        // lists are not caught locally, so they abort the whole method through the
                        // outer catch.
                        clientWeb = context.Web;
                        context.Load(clientWeb);
                        context.ExecuteQuery();
                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("loading web");

                        if (inPreloadLists)
                        {
                            spLists = clientWeb.Lists;
                            context.Load(spLists);
                            context.ExecuteQuery();
                        }
                        #endregion //lists
                    }
                    #region debug
                    // Each property read is wrapped on its own because reading an unloaded client
                    // property can throw, and a logging failure must not stop the method.
                    if (Debugger.DebuggingIsActive && (null != debugger) && (null != context))
                    {
                        if (persist)
                        {
                            debugger.Information("storing persist context");
                            try { debugger.Information("application name: " + context?.ApplicationName); } catch { }
                            try { debugger.Information("autentication mode: " + context?.AuthenticationMode); } catch { }
                            try { debugger.Information("server lib version: " + context?.ServerLibraryVersion); } catch { }
                            try { debugger.Information("server version: " + context?.ServerVersion); } catch { }
                            try { debugger.Information("url: " + context?.Url); } catch { }
                            try { debugger.Information("clientWeb.ServerRelativeUrl: " + context?.Web?.ServerRelativeUrl); } catch { }
                            debugger.Information("finished mapping connection");
                        }
                        else
                        {
                            try { debugger.Information("url: " + context?.Url); } catch { }
                            try { debugger.Information("clientWeb.ServerRelativeUrl: " + context?.Web?.ServerRelativeUrl); } catch { }
                        }
                    }
                    #endregion //debug

                    // Persist replaces the shared context and moves SharepointServerURL to this
                    // URL. A transient context is only cached in currentContextUrl/previousContext and returned, so
                    // clientContext stays unchanged.
                    if(persist)
                    {

                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("storing persist context: " + inSPIncludingSitesUrl);
                        // The shared context and server URL are replaced together. Later calls
                        // such as VerifySharepointFolderExists and UploadFileWithContext then work
                        // against this site.
                        clientContext = context;

                        SharepointServerURL = inSPIncludingSitesUrl;
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("storing transient context reference");
                        // The transient context is remembered so a later call with the same URL
                        // takes the cache path above.
                        if (null != context)
                        {
                            currentContextUrl = inSPIncludingSitesUrl;
                            previousContext = context;
                        }
                        // The non-persist path returns here, so the code after finally only runs
                        // for persist or after a suppressed error.
                        return context;
                    }                        
                }
            }
            catch (Exception ex)
            {
                // The whole chain of inner exceptions is logged, and the last exception is stored
                // on the debugger for later inspection.
                if (Debugger.DebuggingIsActive && null != debugger)
                {
                    debugger.Error(ex);

                    for (Exception inErr = ex.InnerException; null != inErr; inErr = inErr.InnerException)
                        debugger.InnerError(inErr);

                    debugger.LastException = ex;
                }

                // With ThrowOnException unset, control falls through to the return below. The
                // caller then gets the current shared clientContext, which may be an earlier
                // context or null, rather than the one this call tried to build.
                if (Debugger.ThrowOnException) throw;
                else
                {
                    if (Debugger.DebuggingIsActive && null != debugger) debugger.Information("exception suppressed");
                }
            }
            finally {
                // The debugger scope is closed on every exit path, including the early returns
                // inside the try.
                if (Debugger.DebuggingIsActive && null != debugger) debugger.StopMemberDebugging();
            }

            // Reached after persisting or after a suppressed error. clientContext is cached under
            // this URL only when it is the context made for it here.
            if (null != clientContext && clientContext == context)
            {
                // The URL used here is the one after redirects and trimming, which keeps it
                // consistent with the cache comparison at the top of the method.
                currentContextUrl = inSPIncludingSitesUrl;
                previousContext = clientContext;
            }

            return clientContext;
        }
        /// <summary>
        /// Builds credentials from SharePointUser on each read, using SharePointPassword and the
        /// useFQDNLogin flag. An empty user name yields the process's default credentials.
        /// </summary>
        public ICredentials SharepointCredentials
        {
            get {
                ICredentials myreturn = null;

                if (string.IsNullOrEmpty(SharePointUser))
                {
                    return System.Net.CredentialCache.DefaultCredentials;
                }

                try
                {
                    if (useFQDNLogin)
                    {
                        // IndexOf > 0 requires at least one character before the separator, so a
                        // name starting with a backslash skips this case.
                        if (SharePointUser.IndexOf(@"\") > 0)
                        {
                            // With RemoveEmptyEntries, "CORP\" splits into one entry, so reading
                            // index 1 throws and the catch falls back to default credentials. For
                            // "A\B\C", only "B" is used as the user.
                            string[] userDomain = SharePointUser.Split(new Char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                            myreturn = new NetworkCredential(userDomain[1] + "@" + userDomain[0], SharePointPassword, String.Empty);
                        }
                        else
                        {
                            myreturn = new NetworkCredential(SharePointUser, SharePointPassword, String.Empty);
                        }
                    }
                    else if (SharePointUser.IndexOf(@"\") > 0)
                    {
                        string[] userDomain = SharePointUser.Split(new Char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        myreturn = new NetworkCredential(userDomain[1], SharePointPassword, userDomain[0]);
                    }
                    else if (SharePointUser.IndexOf(@"@") > 0)
                    {
                        string[] userDomain = SharePointUser.Split(new Char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
                        myreturn = new NetworkCredential(userDomain[0], SharePointPassword, userDomain[1]);
                    }
                    else
                    {
                        // A bare user name is paired with the configured SharePointDomain.
                        myreturn = new NetworkCredential(SharePointUser, SharePointPassword, SharePointDomain);
                    }
                }
                catch
                {
                    // Any failure while building the credential falls back to the process's
                    // default credentials instead of throwing.
                    myreturn = System.Net.CredentialCache.DefaultCredentials;
                }
                return myreturn;
            }
        }

        #region upload files
        /// <summary>
        /// Checks, and optionally creates, a folder given either as an absolute URL or as a path
        /// relative to the library. The actual work is delegated to an overload that takes a server
        /// URL, a relative path and a context. actualPath starts as the caller's path before
        /// redirects and stays that way if an exception is suppressed.
        /// </summary>
        [MethodName("VerifySharePointFolderExists")]
        public bool VerifySharepointFolderExists(string path, bool createIfNotExists, out string actualPath, int inRetries = 15, bool inRenameIfExists = false, ClientContext inFallbackContext = null)
        {
            actualPath = path;

            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
                if (contextInstanceId == Guid.Empty)
                    debugger = Debugger.UserDebugger.StartMemberDebugging(nameof(VerifySharepointFolderExists));
                else
                    debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(nameof(VerifySharepointFolderExists));


            try
            {
                #region apply redirects
                path = ApplyRedirects(path);
                #endregion //apply redirects

                // Renaming is only meaningful when a folder may be created, so it is switched off
                // for a pure existence check.
                if (false == createIfNotExists)
                    inRenameIfExists = false;

                #region backwards compatibility
                // Paths starting with "http" (which includes "https") are treated as absolute URLs
                // and reduced to a path relative to the context-aware server URL. If the URL is
                // not under that server URL, the checked URL is passed on whole.
                if (path.ToLower().StartsWith("http"))
                {
                    if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("fixing path: " + path + " to be relative to context (" +
                                SharepointServerURL);

                    string checkedUrl = CheckUrl(path), pathRelativeToContext;

                    if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("ensuring path relative to context: " + checkedUrl + " to be relative to context (" +
                               SharepointServerURL);

                    pathRelativeToContext = checkedUrl;
                    if (!checkedUrl.StartsWithUrl(SharepointServerURLContextAware(checkedUrl), out pathRelativeToContext, null))
                        pathRelativeToContext = checkedUrl;

                    if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("path relative to context: " + pathRelativeToContext);

                    // The shared clientContext takes priority. inFallbackContext is used only when
                    // no shared context exists.
                    if (null != clientContext)
                    {
                        createIfNotExists = this.VerifySharepointFolderExists(SharepointServerURL, pathRelativeToContext, clientContext, createIfNotExists, out actualPath, inRetries, inRenameIfExists);
                    }
                    else
                    {
                        createIfNotExists = this.VerifySharepointFolderExists(SharepointServerURL, pathRelativeToContext, inFallbackContext, createIfNotExists, out actualPath, inRetries, inRenameIfExists);
                    }
                }
                #endregion //backwards compatibility
                else if (null != clientContext)
                {
                    // A relative path is placed under the library URL, and the doubled slash from
                    // joining is collapsed. For example, "Docs" plus "/A/B" gives "Docs//A/B",
                    // which becomes "Docs/A/B".
                    createIfNotExists = this.VerifySharepointFolderExists(SharepointServerURL, (SPLibraryRelativeURL + "/" + path).Replace("//", "/"), clientContext, createIfNotExists, out actualPath, inRetries, inRenameIfExists);
                }
                else
                {
                    createIfNotExists = this.VerifySharepointFolderExists(SharepointServerURL, (SPLibraryRelativeURL + "/" + path).Replace("//", "/"), inFallbackContext, createIfNotExists, out actualPath, inRetries, inRenameIfExists);
                }

                if (Debugger.DebuggingIsActive) if (null != debugger) debugger.Information("retrieved: " + createIfNotExists);
                // The flag variable is reused to carry the overload's result, so the value
                // returned is whatever the overload reported, not the caller's createIfNotExists.
                return createIfNotExists;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && null != debugger)
                {
                    debugger.Error(ex);

                    for (Exception inErr = ex.InnerException; null != inErr; inErr = inErr.InnerException)
                        debugger.InnerError(inErr);

                    debugger.LastException = ex;
                }

                if (Debugger.ThrowOnException) throw;
                else
                {
                    if (Debugger.DebuggingIsActive && null != debugger) debugger.Information("exception suppressed");
                    // A suppressed error reports the folder as missing.
                    return false;
                }                
            }
            finally
            {
                if (Debugger.DebuggingIsActive && null != debugger) debugger.StopMemberDebugging();
            }
        }
        /// <summary>
        /// Uploads the stream to a full or site-relative file URL through the shared clientContext
        /// and returns the server-relative URL it used, or null after a suppressed error. The last
        /// exception is cleared at the start and set on failure, so callers can inspect why a null
        /// came back.
        /// </summary>
        public string UploadFileWithContext(MemoryStream inFileContent, string inCompleteUrl, bool inOverwrite)
        {
            string uploaderUrl;

            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
                if (contextInstanceId == Guid.Empty)
                    debugger = Debugger.UserDebugger.StartMemberDebugging(nameof(UploadFileWithContext), inCompleteUrl);
                else
                    debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(nameof(UploadFileWithContext), inCompleteUrl);

            try
            {
                // Clearing first means a stale error from an earlier call is not reported for this
                // upload.
                SetLastException(null);

                #region apply redirects
                inCompleteUrl = ApplyRedirects(inCompleteUrl);
                #endregion //apply redirects
                // The stream is rewound only when it supports seeking.
                if (inFileContent.CanSeek)
                {
                    inFileContent.Seek(0, SeekOrigin.Begin);
                }

                // Doubled slashes are collapsed, except the one after the scheme of an absolute URL.
                inCompleteUrl = System.Text.RegularExpressions.Regex.Replace(inCompleteUrl, "(?<!:)//", "/");
                ALVORIAUrlPathEncode(inCompleteUrl.Replace("//", "/"), true, true);

                uploaderUrl = inCompleteUrl;
                // Strips the site URL prefix from the file URL too, then cuts at the last "/" to
                // get the folder. Example: "/sites/a/Docs/f.pdf" gives the folder "/sites/a/Docs".
                // A URL with no "/" makes Substring throw.
                if (uploaderUrl.Like(clientContext.Url + "*"))
                {
                    // Both variables are cut together so the file URL and the folder URL stay
                    // relative to the same base.
                    uploaderUrl = inCompleteUrl = uploaderUrl.Substring(clientContext.Url.Length);
                }

                uploaderUrl = uploaderUrl.Substring(0, uploaderUrl.LastIndexOf('/'));

                if (inFileContent.CanSeek)
                {
                    inFileContent.Seek(0, SeekOrigin.Begin);
                }

                Guid uploadUniqueId = Guid.NewGuid();

                #region serverealtiveurlconsistency
                try
                {
                    // The site's server-relative URL is read from clientContext.Web. If that
                    // property was never loaded the read throws and the catch leaves both URLs as
                    // they are.
                    string serverRelativeSiteUrl = clientContext.Web.ServerRelativeUrl;

                    // A URL that lacks the site prefix gets it prepended. With the site
                    // "/sites/a", the folder "Docs" becomes "/sites/a/Docs". For a root site "/",
                    // every path already starts with "/", so nothing changes.
                    if (!("/" + uploaderUrl.TrimStart('/')).StartsWith(serverRelativeSiteUrl, StringComparison.OrdinalIgnoreCase))
                        uploaderUrl = serverRelativeSiteUrl.TrimEnd('/') + "/" + uploaderUrl.TrimStart('/');

                    if (!("/" + inCompleteUrl.TrimStart('/')).StartsWith(serverRelativeSiteUrl, StringComparison.OrdinalIgnoreCase))
                        inCompleteUrl = serverRelativeSiteUrl.TrimEnd('/') + "/" + inCompleteUrl.TrimStart('/');

                }
                catch { }
                #endregion //serverealtiveurlconsistency


                // Loading the folder first makes a missing or inaccessible folder fail here,
                // before any file data is sent.
                Microsoft.SharePoint.Client.Folder folder = clientContext.Web.GetFolderByServerRelativeUrl(uploaderUrl);
                clientContext.Load(folder);
                clientContext.ExecuteQuery();

                // MemoryStream.ToArray copies the whole buffer regardless of position, so the
                // upload reads from an independent copy of the content.
                Stream storedStream = new System.IO.MemoryStream(inFileContent.ToArray());

                // Overwrite decides whether an existing file at the same URL is replaced.
                // Otherwise adding a file that already exists fails on ExecuteQuery and ends in
                // the catch.
                FileCreationInformation fci = new FileCreationInformation()
                {
                    Overwrite = inOverwrite,
                    ContentStream = storedStream,
                    Url = inCompleteUrl
                };

                folder.Files.Add(fci);
                clientContext.ExecuteQuery();

                return inCompleteUrl;
            }
            catch(Exception ex)
            {
                SetLastException(ex);

                if (Debugger.DebuggingIsActive && null != debugger)
                {
                    debugger.Error(ex);

                    for (Exception inErr = ex.InnerException; null != inErr; inErr = inErr.InnerException)
                        debugger.InnerError(inErr);

                    debugger.LastException = ex;
                }

                if (Debugger.ThrowOnException) throw;
                else
                {
                    if (Debugger.DebuggingIsActive && null != debugger) debugger.Information("exception suppressed");
                    return null;
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive && null != debugger) debugger.StopMemberDebugging();
            }
        }
        /// <summary>
        /// Static, so one flag backed by globalInitDone is shared by every instance, while
        /// ReEvaluateContext below reads and writes the per-instance initDone.
        /// </summary>
        public static bool EnforceContextAwareness
        {
            get { return globalInitDone; }
            set { globalInitDone = value; }
        }
        /// <summary>
        /// Reads and writes the instance field initDone directly, with no other side effect.
        /// </summary>
        public bool ReEvaluateContext
        {
            get
            {
                return initDone;
            }
            set
            {
                initDone = value;
            }
        }
        #endregion //upload files
    }
}
