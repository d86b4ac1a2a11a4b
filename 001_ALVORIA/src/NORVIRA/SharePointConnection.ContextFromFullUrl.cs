/*
 * Resolves a URL that points anywhere inside a SharePoint site to the web that owns it, by POSTing
 * to that site's /_api/contextinfo endpoint and reading WebFullUrl from the JSON reply, then
 * builds a ClientContext for that web unless asked to skip it. The URL goes through redirect
 * rewriting, default-port stripping and decoding, and may be cut back to its parent segment before
 * the endpoint is appended. Authentication is picked in order: cookies from an ADFS cookie
 * controller or the claims helper, else a bearer token when ADAL is enabled, else network
 * credentials from the connection's user settings. When debugging is active, every step logs to a
 * debugger chosen by contextInstanceId, and that debugger is stopped in the finally block. The
 * download method applies redirects and forwards to an overload that takes a null claims helper.
 */
using Microsoft.SharePoint.Client;
using System;
using System.Linq;
using System.Net;
using System.IO;
using Microsoft.SharePoint.Client.Utilities;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Exceptions;

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        /// <summary>
        /// This method is meant to retrieve a ClientContext for a full url, even if it is a nested levels 
        /// in a website
        /// </summary>
        /// <param name="inClaimsHelper"></param>
        /// <param name="inFullurl"></param>
        /// <param name="contextUrl"></param>
        /// <param name="inDisableContextApi"></param>
        /// <param name="inPreloadLists"></param>
        /// <param name="skipContextCreation">
        /// In some scenarios you might want to save a REST call but at the same time perform a call 
        /// to the contextinfo API, this is supported.
        /// 
        /// In scenarios where I know a call to the SharePoint API is going to be carried out, and I know that
        /// on site creation initial query was performed but otherwise no need for client context,
        /// then this parameter can be used to save a REST call to SharePoint 
        /// </param>
        /// <returns></returns>
        public ClientContext GetContextFromFullUrl(MsOnlineClaimsHelper inClaimsHelper, string inFullurl, out string contextUrl, bool inDisableContextApi = false, bool inPreloadLists = true, bool skipContextCreation = false)
        {
            // The address the contextinfo call is made against, after the optional trim; the error
            // messages below also use it.
            string url = null;
            // Assigned only on the success path; every other path returns early or throws, so the
            // final return always sees a value.
            ClientContext ctx;
            // Stays null when debugging is off, which is why every log call below checks both
            // DebuggingIsActive and debug != null.
            IDebugger debug = null;
            if (Debugger.DebuggingIsActive)
            {
                // An empty contextInstanceId selects the user debugger. Any other value selects the plugin
                // debugger for that id.
                if (contextInstanceId == Guid.Empty)
                    debug = Debugger.UserDebugger.StartMemberDebugging();
                else
                    debug = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging();
            }

            // Set before the try so the early return for a disabled context API hands back a null
            // contextUrl alongside the null context.
            contextUrl = null;

            try
            {
                int index;

                // first apply the redirects
                inFullurl = ApplyRedirects(inFullurl);

                // With the context API disabled, no request is made and null is returned; the
                // finally block still stops the debugger.
                if (inDisableContextApi)
                {
                    if (Debugger.DebuggingIsActive && debug != null)
                        debug.Information("GetContextFromFullUrl(): " + "The ContextApi (Default API) will be used");

                    return null;
                }
                else
                {
                    // always strip the default ports from a URL in this library
                    inFullurl = StripDefaultPortsFromUrl(inFullurl, contextInstanceId);

                    // Turns an encoded "%3A//" back into "://" before the key/value decoding runs
                    // on the rest of the URL.
                    inFullurl = HttpUtility.UrlKeyValueDecode(inFullurl.Replace("%3A//", "://"));
                }

                if (Debugger.DebuggingIsActive)
                {
                    if (debug != null)
                        debug.Information("Full url: " + inFullurl);
                }

                // check for Url that points to a page in the site/library and strip it down to the actual site/library
                index = inFullurl.TrimEnd(new char[] { '/' }).LastIndexOf('/');

                url = inFullurl;

                // When ContextIsSiteOrLibraryOnly is set, the URL is taken as the site or library
                // itself and is used whole, without dropping the last segment.
                if (!ContextIsSiteOrLibraryOnly)
                {
                    if (index > 7)
                    {
                        if (Debugger.DebuggingIsActive && debug != null)
                            debug.Information("Url trimmed to first forward slash");
                        url = inFullurl.Substring(0, index);
                    }
                }

                if (Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Appending api to base url. Full url after appending: " + url.TrimEnd(new char[] { '/' }) + "/_api/contextinfo");

                //construct request
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url.TrimEnd(new char[] { '/' }) + "/_api/contextinfo");
                // The call has an empty body; the length, content type and Accept header are set
                // after authentication has been chosen.
                request.Method = "POST";

                // True means cookies authenticate the request; false makes the later block add
                // network credentials or a bearer token instead.
                bool skipCredentialAssignment;

                try
                {
                    skipCredentialAssignment = (inClaimsHelper != null);

                    // This connection's own cookie controller takes precedence. Only without one
                    // is the claims helper's connection and its controller consulted.
                    if (_ADFSCookieController != null)
                    {
                        if (Debugger.DebuggingIsActive && debug != null)
                            debug.Information("GetContextFromFullUrl(): Using ADFS Cookie Controller, method unknown");

                        skipCredentialAssignment = _ADFSCookieController.IsCookieEnabledScenario;
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive && debug != null)
                            debug.Information("GetContextFromFullUrl(): Is the method an Asp.Net Adfs 3.0");

                        if (inClaimsHelper != null && inClaimsHelper.SharePointConnection != null)
                        {
                            if (Debugger.DebuggingIsActive && debug != null)
                                debug.Information("GetContextFromFullUrl(): Checking if the validation provider is unknown method (inCheck)");

                            if (inClaimsHelper.SharePointConnection._ADFSCookieController != null)
                            {
                                skipCredentialAssignment = inClaimsHelper.SharePointConnection._ADFSCookieController.IsCookieEnabledScenario;
                                if (Debugger.DebuggingIsActive && debug != null)
                                    debug.Information("GetContextFromFullUrl(): Is a method we know about [ADFS FBA Scenario] and returning as " + skipCredentialAssignment.ToString());
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && debug != null)
                                    debug.Information("GetContextFromFullUrl(): Is a method we dont know about so we must use some form of adfs cookie");
                                skipCredentialAssignment = false;//default to automated return for adfs
                            }
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && debug != null)
                                debug.Information("GetContextFromFullUrl(): Credentials will be used for SharePoint");

                            skipCredentialAssignment = false;
                        }
                    }

                    // Cookie scenario: the connection's controller gets this instance's debugger
                    // id when it has none yet, so its logging goes to the same debugger.
                    if (skipCredentialAssignment)
                    {
                        if (_ADFSCookieController != null && _ADFSCookieController.externalDebuggerGuid == Guid.Empty)
                        {
                            _ADFSCookieController.externalDebuggerGuid = contextInstanceId;
                        }

                        if (Debugger.DebuggingIsActive && debug != null)
                            debug.Information("GetContextFromFullUrl(): Cookies Collected");

                        // A claims helper supplies its own cookie container. If reading it throws,
                        // the flag is cleared, so the credential block below runs instead.
                        if (inClaimsHelper != null)
                        {
                            if (Debugger.DebuggingIsActive && debug != null)
                                debug.Information("GetContextFromFullUrl(): Cookies will be used to authenticate to sharepoint");
                            try { request.CookieContainer = inClaimsHelper.CookieContainer; }
                            catch (Exception)
                            {
                                if (Debugger.DebuggingIsActive && debug != null)
                                    debug.Information("GetContextFromFullUrl(): Acquiring Cookies Failed.. Attempting standard Authentication");//work around if cookies not well supported
                                skipCredentialAssignment = false;
                            }
                        }
                        else
                        {
                            // Reached only when the connection's own controller set the flag,
                            // since a null claims helper without a controller always ends up
                            // false; that controller supplies the SharePoint cookies.
                            if (Debugger.DebuggingIsActive && debug != null)
                                debug.Information("GetContextFromFullUrl(): Using GetCookies HTTP Method");

                            request.CookieContainer = _ADFSCookieController.GetCookies(ADFSCookieController.eCookieType.SharePoint);
                        }
                    }

                    if (!skipCredentialAssignment)
                    {
                        if (Debugger.DebuggingIsActive && debug != null)
                            debug.Information("GetContextFromFullUrl(): Checking if plugin is adal enabled..");

                        // Without ADAL, network credentials are attached only when SharePointUser
                        // is not blank; otherwise the request goes out with no credentials at all.
                        if (!_persitantInitParameters.inAdalEnabled)
                        {
                            if (!String.IsNullOrWhiteSpace(SharePointUser))
                            {
                                // construct credentials
                                string tmpUserName = SharePointUser;
                                if (!String.IsNullOrWhiteSpace(SharePointDomain) && !SharePointUser.Contains("@") && !SharePointUser.Contains("DOMAIN_SEPARATOR"))
                                {
                                    tmpUserName = SharePointUser + "@" + SharePointDomain;
                                }
                                if (Debugger.DebuggingIsActive && debug != null)
                                    debug.Information("GetContextFromFullUrl(): Adding Network Credentials to connection (" + tmpUserName + ")");
                                request.Credentials = new NetworkCredential(tmpUserName, SharePointPassword);
                            }
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && debug != null)
                                debug.Information("GetContextFromFullUrl(): ADAL Authentication is supported");
                            // With ADAL enabled, the Authorization header is added only when a
                            // desktop connection exists; its BearerToken value is used as the
                            // whole header value.
                            if (AdalDesktopConnection != null)
                            {
                                if (Debugger.DebuggingIsActive && debug != null)
                                    debug.Information("GetContextFromFullUrl(): Adding authorisation to connection");

                                request.Headers.Add("Authorization", AdalDesktopConnection.BearerToken);
                            }

                        }
                    }
                }
                catch (SAMLException)
                {
                    // SAML failures leave authentication setup unchanged and reach the outer
                    // filter, which rethrows them without the inner-exception logging.
                    if (Debugger.DebuggingIsActive && debug != null)
                        debug.Error("GetContextFromFullUrl(): Ex");
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure while choosing authentication is logged and not rethrown;
                    // the request is still sent with whatever cookies, credentials or header were
                    // set before the failure.
                    if (Debugger.DebuggingIsActive && debug != null)
                        debug.Error("GetContextFromFullUrl(): Failed to determine connection method.", ex);
                }

                request.ContentLength = 0;
                request.ContentType = "application/x-www-form-urlencoded";
                // Verbose OData JSON wraps the payload in a "d" object, which is the shape
                // RootObject is read through (info.d) below.
                request.Accept = "application/json;odata=verbose";

                if (Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Making connection with url: " + url);

                try
                {
                    HttpWebResponse response = null;
                    try
                    {
                        //send request
                        response = (HttpWebResponse)request.GetResponse();
                    }
                    catch (WebException webex)
                    {
                        try
                        {
                            // A response on the WebException means the server answered with an
                            // error status; without one, such as on a name-resolution or
                            // connection failure, only the exception message is available.
                            if (webex.Response != null)
                            {
                                // Disposing the error response here releases its connection once
                                // the body has been read or the critical exception has been
                                // thrown.
                                using (WebResponse webResponse = webex.Response)
                                {
                                    HttpWebResponse httpWebResponse = (HttpWebResponse)webResponse;
                                    // Only codes above 500, for example 502 or 503, become a
                                    // ServiceCriticalException; a plain 500 falls through, and its
                                    // body is read as SharePoint's message.
                                    if ((int)httpWebResponse.StatusCode > 500)
                                    {
                                        throw new ServiceCriticalException("Service Connection Problem, Status Code Integer=" + (int)httpWebResponse.StatusCode + ", Please If This is a Continuous Problem, Please Check the Network Functions Explicit to SharePoint Connections in your site", ServiceCriticalException.eSystemImpact.SPConnection);
                                    }

                                    // log the status description to the service connection
                                    if (Debugger.DebuggingIsActive && debug != null)
                                        debug.Information("Service Call Status Description:" + httpWebResponse.StatusCode);

                                    using (var respStream = webResponse.GetResponseStream())
                                    {
                                        using (StreamReader sr = new StreamReader(respStream))
                                        {
                                            string msgFromSharePoint = sr.ReadToEnd();
                                            if (Debugger.DebuggingIsActive && debug != null)
                                            {
                                                debug.Information(msgFromSharePoint);
                                            }
                                            var shareException = new Exception("There was an issue calling " + url.TrimEnd(new char[] { '/' }) + "/_api/contextinfo" + ", Message From SharePoint: " + msgFromSharePoint, webex);
                                            // ThrowSpecialized gets the first chance to throw an
                                            // SPException built from the wrapped error. If it
                                            // returns, the generic exception, with the URL and the
                                            // server's message, is thrown instead.
                                            SPException.ThrowSpecialized<SPException>(shareException);
                                            throw shareException;
                                        }

                                    }
                                }

                            }
                            else
                            {
                                var shareException = new Exception("There was an issue calling " + url.TrimEnd(new char[] { '/' }) + "/_api/contextinfo" + ", Message From SharePoint: " + webex.Message, webex);
                                // Same two-step throw as above, with the WebException message
                                // standing in for the response body.
                                SPException.ThrowSpecialized<SPException>(shareException);
                                throw shareException;
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }

                    // A successful response is read whole into a string, so it can be logged
                    // before being parsed.
                    if (Debugger.DebuggingIsActive && debug != null)
                        debug.Information("Service Call Succeeded, Attempting Stream Read");

                    //if successfully completed, then:
                    string responseText = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    if (Debugger.DebuggingIsActive && debug != null)
                    {
                        debug.Information("Response: " + responseText);
                    }

                    //create json serializer
                    System.Runtime.Serialization.Json.DataContractJsonSerializer jsonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(RootObject));
                    // DataContractJsonSerializer maps the verbose JSON onto RootObject; the
                    // resolved web URL sits at d.GetContextWebInformation.WebFullUrl.
                    RootObject info = null;
                    if (Debugger.DebuggingIsActive && debug != null)
                        debug.Information("JSON Object Deserializing");

                    info = (RootObject)jsonSerializer.ReadObject(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(responseText)));

                    if (Debugger.DebuggingIsActive && debug != null)
                        debug.Information("JSON Object value: " + info.d.GetContextWebInformation.WebFullUrl);

                    // contextUrl is assigned before any context is built, so callers get it even
                    // with skipContextCreation set or when construction fails.
                    contextUrl = info.d.GetContextWebInformation.WebFullUrl;
                    ClientContext tmpCtx = null;
                    //return client context

                    if (!skipContextCreation)
                    {
                        // No need to create this context if we are not going to use it
                        try
                        {
                            // Without an ADAL connection, a plain ClientContext for the resolved
                            // web uses SharepointCredentials. Otherwise the ADAL connection builds
                            // the context for contextUrl.
                            if (AdalDesktopConnection == null)
                            {
                                tmpCtx = new ClientContext(info.d.GetContextWebInformation.WebFullUrl) { Credentials = SharepointCredentials };
                            }
                            else
                            {
                                tmpCtx = AdalDesktopConnection.ClientContext(contextUrl);
                            }
                        }
                        catch
                        {
                        }
                    }

                    // ctx is null when context creation was skipped or when building it threw,
                    // since that exception is caught and discarded.
                    ctx = tmpCtx;
                }
                catch (Exception)
                {
                    throw;
                }

            }
            catch (Exception ex) when (ex is SAMLException || ex is SPException || ex is ServiceCriticalException)
            {
                // These three exception types pass straight through without the inner-exception
                // logging below. The SPException and ServiceCriticalException thrown for HTTP
                // errors take this path.
                throw;
            }
            catch (Exception ex)
            {

                // Every other exception is logged along with its whole InnerException chain,
                // stored as the debugger's LastException, and then rethrown unchanged.
                if (Debugger.DebuggingIsActive && debug != null)
                {
                    debug.Error(ex);
                    var extmp = ex.InnerException;
                    while (extmp != null)
                    {
                        debug.InnerError(extmp);
                        extmp = extmp.InnerException;
                    }
                    debug.LastException = ex;
                }

                throw;
            }
            finally
            {
                // Runs on every exit, including the early null return and all rethrows, so each
                // StartMemberDebugging above is paired with a stop.
                if (Debugger.DebuggingIsActive && debug != null)
                    debug.StopMemberDebugging();
            }
            return ctx;
        }

        /// <summary>
        /// Retrieves a memory stream from a giving url.
        /// Specify version if not 0.0 etc, or dont specify version
        /// </summary>
        /// <param name="inFullurl"></param>
        /// <param name="throwIfLocked"></param>
        /// <param name="inGetSpecificVersionVersionFilter">
        /// This input parameter is used to select a specific version 
        /// from SharePoint for the file found in the url passed
        /// </param>
        /// <returns></returns>
        public MemoryStream DownloadFromFullUrl(string inFullurl, bool throwIfLocked = false, string inGetSpecificVersionVersionFilter = null)
        {
            // First apply redirects
            inFullurl = ApplyRedirects(inFullurl);

            // Casting null to MsOnlineClaimsHelper selects the overload that takes a claims helper
            // first, rather than calling this method again.
            return DownloadFromFullUrl((MsOnlineClaimsHelper)null, inFullurl, throwIfLocked, inGetSpecificVersionVersionFilter);
        }
    }
}
