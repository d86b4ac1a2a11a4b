/*
 * Downloads a SharePoint file by full URL into a memory stream, and checks whether a file exists
 * by full URL. Both methods first apply redirects and, when a client context and an ADAL desktop
 * connection are both present, hand the work to CSOM-based helpers. Otherwise they build an
 * HttpWebRequest and attach one kind of authentication: a cookie container from the claims helper
 * or the ADFS cookie controller, network credentials built from the configured user, domain and
 * password, or the ADAL bearer token. Before downloading, the method can ask SharePoint's REST API
 * whether the file is locked or checked out and throw SPJSONFileLockedException, and it can
 * redirect the download to an older version whose label matches a filter. Other failures are
 * logged to the member debugger and end in null or false.
 */
namespace NORVIRA
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Json;
    using Microsoft.SharePoint.Client;
    using Microsoft.SharePoint.Client.Utilities;
    using ALVORIA.CrmDataProvider;
    using ALVORIA.CrmDataProvider.PerfectCoding;

    public partial class SharePointConnection
    {
        /// <summary>
        /// Returns the file bytes, rewound to position 0. Failures other than
        /// SPJSONFileLockedException are caught, logged and end in null. throwIfLocked adds a REST
        /// lock check before the download. A non-blank inGetSpecificVersionVersionFilter can point
        /// the download at an older version. Request is declared up here because the version step
        /// may replace it before authentication is applied near the end.
        /// </summary>
        public System.IO.MemoryStream DownloadFromFullUrl(MsOnlineClaimsHelper inClaimsHelper, string inFullurl, bool throwIfLocked = false, string inGetSpecificVersionVersionFilter = null)
        {
            System.Net.HttpWebRequest Request;
            IDebugger debugging = null;
            // A debugger is only created while debugging is active. The plugin debugger is chosen
            // when contextInstanceId is a non-empty Guid. Every log call also checks debugging for null.
            if (Debugger.DebuggingIsActive)
            {
                if (this.contextInstanceId == Guid.Empty)
                {
                    debugging = Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    debugging = Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging();
                }
            }
            // This try/finally pairs StartMemberDebugging with StopMemberDebugging on every exit,
            // including the early CSOM return and a rethrown lock exception.
            try
            {
                // The stream is created before any network work. On failure it is dropped and the
                // method returns null, so callers never get a partly filled stream.
                System.IO.MemoryStream returnValue = new System.IO.MemoryStream();
                try
                {
                    // Redirects are applied first so that both the CSOM path and the plain HTTP
                    // path use the rewritten URL.
                    inFullurl = ApplyRedirects(inFullurl);

                    // With a client context and an ADAL desktop connection, the file is fetched
                    // through DownLoadFileFromSharepoint, and the HTTP code below is never
                    // reached.
                    if (this.clientContext != null && AdalDesktopConnection != null)
                    {
                        try
                        {
                            var _inFullurl = inFullurl;
                            var _rootPath = new Uri(clientContext.Url).GetLeftPart(UriPartial.Authority);
                            var _clientContext = _rootPath.TrimEnd('/');
                            if (_inFullurl.Like(_clientContext + "/*"))
                            {
                                _inFullurl = "/" + _inFullurl.Substring(_clientContext.Length).TrimStart('/');
                            }
                            // The server-relative path is passed on with %20 written back as
                            // spaces. Other escapes are left as they are.
                            _inFullurl = _inFullurl.Replace("%20", " ");
                            return DownLoadFileFromSharepoint(clientContext.Url, _inFullurl, clientContext, null, null, throwIfLocked);
                        }
                        catch (SPJSONFileLockedException)
                        {
                            // A lock reported by the CSOM helper reaches the caller. Any other
                            // error is logged, and the return below gives null without trying the
                            // HTTP path.
                            throw;
                        }
                        catch (Exception e)
                        {
                            if (Debugger.DebuggingIsActive && debugging != null)
                                debugging.Error("ERROR", e);
                        }
                        return null;
                    }

                    // The URL goes through StripDefaultPortsFromUrl and then through decoding. The
                    // result is used for the download and also as the base of the contextinfo
                    // requests in the lock and version steps.
                    inFullurl = StripDefaultPortsFromUrl(inFullurl, this.contextInstanceId);
                    // Literal spaces are turned into %20 before UrlKeyValueDecode runs. The
                    // decoded string is what WebRequest.Create receives.
                    inFullurl = HttpUtility.UrlKeyValueDecode(inFullurl.Replace(" ", "%20"));
                    if (Debugger.DebuggingIsActive && debugging != null)
                        debugging.Information("SharePoint Attachement URL: " + inFullurl);

                    // A plain GET with no body. Authentication is attached only near the end,
                    // after the lock and version steps.
                    Request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(inFullurl);
                    Request.ContentLength = 0;
                    Request.Method = "GET";

                    // The forms-auth header is sent only when forms authentication is enabled in
                    // the init parameters. Each side request below adds the same header under the
                    // same condition.
                    if (this._persitantInitParameters != null && this._persitantInitParameters.inEnableFormsAuthentication)
                        Request.Headers.Add("X-FORMS_BASED_AUTH_ACCEPTED", "f");

                    // These hold the chosen authentication so that the lock and version side
                    // requests can reuse it. At most one of them ends up non-null. A claims-helper
                    // cookie container is set on Request directly and leaves all three null.
                    System.Net.CookieContainer Cookies = null;
                    System.Net.ICredentials Credentials = null;
                    string BearerToken = null;

                    try
                    {
                        // This starting value is replaced on every path below, either from an ADFS
                        // cookie controller or by an explicit false.
                        bool CookieEnabledScenario = inClaimsHelper != null;
                        if (this._ADFSCookieController != null)
                        {
                            if (Debugger.DebuggingIsActive && debugging != null)
                                debugging.Information(" SharePointConnection :: this._ADFSCookieController != null");
                            // The cookie controller on this connection takes precedence over the
                            // one on the claims helper's connection.
                            CookieEnabledScenario = this._ADFSCookieController.IsCookieEnabledScenario;
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && debugging != null)
                                debugging.Information(" SharePointConnection :: this._ADFSCookieController == null");
                            // Without a local controller, the decision falls back to the claims
                            // helper's own SharePoint connection. If that connection or its
                            // controller is missing, cookies are off.
                            if ((inClaimsHelper != null) && inClaimsHelper.SharePointConnection != null)
                            {
                                if (Debugger.DebuggingIsActive && debugging != null)
                                    debugging.Information("inClaimsHelper.SharePointConnection != null");
                                if (inClaimsHelper.SharePointConnection._ADFSCookieController != null)
                                {
                                    CookieEnabledScenario = inClaimsHelper.SharePointConnection._ADFSCookieController.IsCookieEnabledScenario;
                                    if (Debugger.DebuggingIsActive && debugging != null)
                                        debugging.Information(" SharePointConnection :: inClaimsHelper.SharePointConnection.CookieEnabledScenario =" + CookieEnabledScenario.ToString());
                                }
                                else
                                {
                                    if (Debugger.DebuggingIsActive && debugging != null)
                                        debugging.Information(" SharePointConnection :: inClaimsHelper.SharePointConnection == NULL OR inClaimsHelper.SharePointConnection.CookieEnabledScenario == NULL");
                                    CookieEnabledScenario = false;
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && debugging != null)
                                    debugging.Information(" SharePointConnection :: inClaimsHelper == NULL");
                                CookieEnabledScenario = false;
                            }
                        }

                        if (CookieEnabledScenario)
                        {
                            if (Debugger.DebuggingIsActive && debugging != null)
                                debugging.Information(" SharePointConnection :: CookieEnabledScenario == true");
                            if (inClaimsHelper != null)
                            {
                                if (Debugger.DebuggingIsActive && debugging != null)
                                    debugging.Information(" SharePointConnection :: inClaimsHelper != null");
                                try
                                {
                                    // If reading the claims helper's container throws, cookies are
                                    // switched off, and the block below attaches credentials or a
                                    // bearer token instead.
                                    Request.CookieContainer = inClaimsHelper.CookieContainer;
                                }
                                catch (Exception)
                                {
                                    if (Debugger.DebuggingIsActive && debugging != null)
                                        debugging.Information(" SharePointConnection :: inClaimsHelper.CookieContainer == NULL");
                                    CookieEnabledScenario = false;
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && debugging != null)
                                    debugging.Information(" SharePointConnection :: inClaimsHelper == NULL");
                                // Reaching here with no claims helper means CookieEnabledScenario
                                // came from this._ADFSCookieController, so that controller is
                                // non-null. Its SharePoint cookies are kept in Cookies so that the
                                // side requests can share them.
                                Cookies = this._ADFSCookieController.GetCookies(ALVORIA.CrmDataProvider.Helper.ADFSCookieController.eCookieType.SharePoint);
                            }
                        }

                        // Runs when cookies were never enabled, and also when the claims-helper
                        // container could not be read.
                        if (!CookieEnabledScenario)
                        {
                            if (Debugger.DebuggingIsActive && debugging != null)
                                debugging.Information(" SharePointConnection :: CookieEnabledScenario == false");
                            // inAdalEnabled chooses between user credentials and the bearer token.
                            // With ADAL on but no AdalDesktopConnection, nothing is attached.
                            if (!_persitantInitParameters.inAdalEnabled)
                            {
                                // A blank SharePointUser leaves Credentials null, so the request
                                // goes out without credentials.
                                if (!String.IsNullOrWhiteSpace(this.SharePointUser))
                                {
                                    string UserToUse = this.SharePointUser;
                                    // A bare user name gets the domain appended. For example,
                                    // user1 with domain dom becomes user1@dom. Names already
                                    // containing a backslash or @ are used unchanged, and so is
                                    // any name when the domain is blank.
                                    if ((!String.IsNullOrWhiteSpace(this.SharePointDomain)) &&
                                        (!this.SharePointUser.Contains(@"\")) &&
                                        (!this.SharePointUser.Contains("@")))
                                    {
                                        UserToUse = this.SharePointUser + "@" + this.SharePointDomain;
                                    }
                                    if (Debugger.DebuggingIsActive && debugging != null)
                                        debugging.Information(" SharePointConnection :: UserToUse =" + UserToUse + " for impersonation");
                                    Credentials = new System.Net.NetworkCredential(UserToUse, this.SharePointPassword);
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && debugging != null)
                                    debugging.Information(" SharePointConnection :: ADAL enabeled using Bearer!!!");

                                if (AdalDesktopConnection != null)
                                {
                                    if (Debugger.DebuggingIsActive && debugging != null)
                                        debugging.Information(" S2S TOKEN is avilable");
                                    BearerToken = AdalDesktopConnection.BearerToken;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception while choosing authentication is only logged. The download
                        // continues with whatever was assigned before the failure.
                        if (Debugger.DebuggingIsActive && debugging != null)
                            debugging.Error("Unrecoverable Error while handling CookieEnabledScenario calulcation in SharePointConnection.DownloadFromFullUrl", e);
                    }

                    #region Check whether the file is locked or checked out by another user

                    // The lock check runs only when the caller asks for it. It must run before the
                    // download so that a locked file raises an exception instead of returning
                    // content.
                    if (throwIfLocked)
                    {
                        try
                        {
                            if (debugging != null)
                                debugging.Information("STARTING itemWithLock check for urlEncoded != null: " + inFullurl);
                            // The path and query of the decoded URL become the decodedUrl argument
                            // of getItemWithLockOrCheckout.
                            var uri = new Uri(inFullurl);
                            var pathAndQuery = uri.PathAndQuery;
                            // POSTing to the file URL plus /_api/contextinfo returns the context
                            // web information. Its WebFullUrl is the base for the lock query.
                            var req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(inFullurl.TrimEnd('/') + @"/_api/contextinfo");
                            req.Method = "POST";

                            // Side requests try authentication in the order Cookies, Credentials,
                            // bearer token. The bearer header is read again from
                            // AdalDesktopConnection and sent as the raw Authorization value.
                            if (Cookies != null)
                            {
                                req.CookieContainer = Cookies;
                            }
                            else if (Credentials != null)
                            {
                                req.Credentials = Credentials;
                            }
                            else if (BearerToken != null)
                            {
                                req.Headers.Add("Authorization", AdalDesktopConnection.BearerToken);
                            }

                            req.ContentType = "application/json;odata=verbose";
                            req.Accept = "application/json; odata=verbose";
                            req.ContentLength = 0;

                            var webResponse = (System.Net.HttpWebResponse)req.GetResponse();
                            // The reply is read whole as a string, then re-encoded as UTF-8 so
                            // that DataContractJsonSerializer can read it into RootObject.
                            string webResponseString = new StreamReader(webResponse.GetResponseStream()).ReadToEnd();

                            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(webResponseString));
                            var serializer = new DataContractJsonSerializer(typeof(RootObject));
                            var contextInfo = (RootObject)serializer.ReadObject(ms);
                            var webUrl = contextInfo.d.GetContextWebInformation.WebFullUrl;

                            // The lock reply is compared as an exact string against the JSON body
                            // that reports no item with a lock.
                            string lockRequest = null;

                            // Trace of the loop: on the first pass lockRequest is null, so the
                            // query is sent. If the reply is the no-lock body, the loop ends.
                            // Otherwise the next pass throws at the top before sending again, so
                            // the counter stays at 1.
                            var i = 0;
                            do
                            {
                                // Any non-null reply other than the exact no-lock body counts as a
                                // lock.
                                if (lockRequest != null && lockRequest != @"{""d"":{""itemWithLock"":null}}")
                                {
                                    // The lock reply is deserialized into LockingUser to get the
                                    // locking user's email. The null-conditionals leave the user
                                    // null when the reply has no d object.
                                    var lockingUser = (LockingUser)new DataContractJsonSerializer(typeof(LockingUser)).ReadObject(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(lockRequest)));
                                    // The exception carries the FileIsLocked error code, the file
                                    // URL and the user's email. Callers can tell it apart from
                                    // other failures by its type.
                                    SPJSONFileLockedException ex = new SPJSONFileLockedException("Die folgende Datei ist gegenwärtig von einer anderen Person gesperrt: " + inFullurl + ", Nutzer: " + lockingUser?.d?.Email) { ErrorCode = (int)SPException.eSPException.FileIsLocked, FileName = inFullurl };
                                    ex.User = lockingUser?.d?.Email;
                                    throw ex;
                                }

                                i++;
                                var lockCheckRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(webUrl + @"/_api/sp.file.getItemWithLockOrCheckout(decodedUrl='" + pathAndQuery + @"')");
                                lockCheckRequest.ContentLength = 0;
                                lockCheckRequest.Method = "POST";
                                lockCheckRequest.ContentLength = 0;
                                lockCheckRequest.Accept = "application/json; odata=verbose";

                                if (Cookies != null)
                                    lockCheckRequest.CookieContainer = Cookies;
                                else if (Credentials != null)
                                    lockCheckRequest.Credentials = Credentials;
                                else if (BearerToken != null)
                                    lockCheckRequest.Headers.Add("Authorization", AdalDesktopConnection.BearerToken);

                                if (this._persitantInitParameters != null && this._persitantInitParameters.inEnableFormsAuthentication)
                                    lockCheckRequest.Headers.Add("X-FORMS_BASED_AUTH_ACCEPTED", "f");

                                lockRequest = new StreamReader(((System.Net.HttpWebResponse)lockCheckRequest.GetResponse()).GetResponseStream()).ReadToEnd() ?? "";
                            }
                            while (lockRequest != @"{""d"":{""itemWithLock"":null}}" && i < 120);

                            if (debugging != null)
                                debugging.Information("FINISHED itemWithLock check for urlEncoded != null: " + inFullurl);
                        }
                        catch (SPJSONFileLockedException)
                        {
                            throw;
                        }
                        catch
                        {
                        }
                    }
                    #endregion

                    #region Get file with specific version

                    // The version step runs only for a non-blank filter. Without it, Request stays
                    // the GET created above.
                    if (!String.IsNullOrWhiteSpace(inGetSpecificVersionVersionFilter))
                    {
                        try
                        {
                            if (debugging != null)
                                debugging.Information("STARTING FILE VERSION check for urlEncoded != null: " + inFullurl);
                            // Same contextinfo call as in the lock step, here used to get
                            // WebFullUrl for the version queries.
                            var uri = new Uri(inFullurl);
                            var pathAndQuery = uri.PathAndQuery;
                            var req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(inFullurl.TrimEnd('/') + @"/_api/contextinfo");
                            req.Method = "POST";

                            if (Cookies != null)
                            {
                                req.CookieContainer = Cookies;
                            }
                            else if (Credentials != null)
                            {
                                req.Credentials = Credentials;
                            }
                            else if (BearerToken != null)
                            {
                                req.Headers.Add("Authorization", AdalDesktopConnection.BearerToken);
                            }

                            req.ContentType = "application/json;odata=verbose";
                            req.Accept = "application/json; odata=verbose";
                            req.ContentLength = 0;

                            var webResponse = (System.Net.HttpWebResponse)req.GetResponse();
                            string webResponseString = new StreamReader(webResponse.GetResponseStream()).ReadToEnd();

                            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(webResponseString));
                            var serializer = new DataContractJsonSerializer(typeof(RootObject));
                            var contextInfo = (RootObject)serializer.ReadObject(ms);
                            var webUrl = contextInfo.d.GetContextWebInformation.WebFullUrl;

                            string lockRequest = null;

                            // Fetches the file's current list item through the same
                            // getItemWithLockOrCheckout endpoint. Its reply is used for the
                            // current version label, not for a lock.
                            var lockCheckRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(webUrl + @"/_api/sp.file.getItemWithLockOrCheckout(decodedUrl='" + pathAndQuery + @"')");
                            lockCheckRequest.ContentLength = 0;
                            lockCheckRequest.Method = "POST";
                            lockCheckRequest.ContentLength = 0;
                            lockCheckRequest.Accept = "application/json; odata=verbose";

                            if (Cookies != null)
                                lockCheckRequest.CookieContainer = Cookies;
                            else if (Credentials != null)
                                lockCheckRequest.Credentials = Credentials;
                            else if (BearerToken != null)
                                lockCheckRequest.Headers.Add("Authorization", AdalDesktopConnection.BearerToken);

                            if (this._persitantInitParameters != null && this._persitantInitParameters.inEnableFormsAuthentication)
                                lockCheckRequest.Headers.Add("X-FORMS_BASED_AUTH_ACCEPTED", "f");

                            // The reply goes through an explicit cast to
                            // SPListItemVersionResponse. When its OData__UIVersionString already
                            // matches the filter, Request stays pointed at the current file and no
                            // version list is fetched.
                            lockRequest = new StreamReader(((System.Net.HttpWebResponse)lockCheckRequest.GetResponse()).GetResponseStream()).ReadToEnd() ?? "";

                            #region version filter
                            // now retrive file based on latest item(by OData__UIVersionString)...

                            if (!((SPListItemVersionResponse)lockRequest).Response.OData__UIVersionString.Like(inGetSpecificVersionVersionFilter))
                            {
                                // Lists the versions of the item behind the file through
                                // ListItemAllFields/versions, using the same authentication and
                                // headers as the other side requests.
                                var getVersionList = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(webUrl + @"/_api/sp.file.getItemWithLockOrCheckout(decodedUrl='" + pathAndQuery + @"')/ListItemAllFields/versions?$filter=startswith(OData__UIVersionString,'')");
                                getVersionList.ContentLength = 0;
                                getVersionList.Method = "POST";
                                getVersionList.ContentLength = 0;
                                getVersionList.Accept = "application/json; odata=verbose";

                                if (Cookies != null)
                                    getVersionList.CookieContainer = Cookies;
                                else if (Credentials != null)
                                    getVersionList.Credentials = Credentials;
                                else if (BearerToken != null)
                                    getVersionList.Headers.Add("Authorization", AdalDesktopConnection.BearerToken);

                                if (this._persitantInitParameters != null && this._persitantInitParameters.inEnableFormsAuthentication)
                                    getVersionList.Headers.Add("X-FORMS_BASED_AUTH_ACCEPTED", "f");

                                lockRequest = new StreamReader(((System.Net.HttpWebResponse)getVersionList.GetResponse()).GetResponseStream()).ReadToEnd() ?? "";

                                try
                                {
                                    // Among the versions whose label matches the filter, the one
                                    // with the highest VersionId is picked. For example, with
                                    // VersionIds 512, 1024 and 1536, where only the first two
                                    // labels match, 1024 is chosen.
                                    var versionInfo = ((SPVersionInfoCollectionResponse)lockRequest).Response.Versions.OrderByDescending(v => v.VersionId).Where(v => v.VersionLabel.Like(inGetSpecificVersionVersionFilter)).FirstOrDefault();
                                    // When no version matches, Request is left unchanged, and the
                                    // current file is downloaded even though its label did not
                                    // match.
                                    if (versionInfo != null)
                                    {
                                        // Request is rebuilt on the chosen version's URL under the
                                        // web URL. Only Cookies, Credentials or the bearer token
                                        // applied below reach it. A claims-helper container set on
                                        // the earlier Request is not carried over.
                                        Request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(webUrl + "/" + versionInfo.Url);
                                        Request.ContentLength = 0;
                                        Request.Method = "GET";

                                        if (this._persitantInitParameters != null && this._persitantInitParameters.inEnableFormsAuthentication)
                                            Request.Headers.Add("X-FORMS_BASED_AUTH_ACCEPTED", "f");
                                    }
                                }
                                catch
                                {
                                    throw;
                                }
                            }
                            #endregion
                        }
                        catch (SPJSONFileLockedException)
                        {
                            throw;
                        }
                        catch
                        {
                            // A failed lookup ends in the outer catch, so the download gives null rather than
                            // the current file in place of the requested version.
                            throw;
                        }
                    }
                    #endregion

                    // The chosen authentication is applied to the final request. This happens
                    // after the version step so that a rebuilt Request also gets it.
                    if (Cookies != null)
                    {
                        Request.CookieContainer = Cookies;
                    }
                    else if (Credentials != null)
                    {
                        Request.Credentials = Credentials;
                    }
                    else if (BearerToken != null)
                    {
                        Request.Headers.Add("Authorization", AdalDesktopConnection.BearerToken);
                    }

                    if (Debugger.DebuggingIsActive && debugging != null)
                        debugging.Information("STARTING GetResponse()");
                    System.IO.Stream tempStream = null;
                    // HttpWebRequest.GetResponse throws a WebException for error status codes.
                    // That lands in the outer catch, and the method returns null.
                    tempStream = Request.GetResponse().GetResponseStream();
                    try
                    {
                        if (Debugger.DebuggingIsActive && debugging != null)
                            debugging.Information("STARTING COPY");
                        // The body is copied in 32 KB chunks until Read returns 0, so files of any
                        // size end up fully in memory.
                        byte[] buffer = new byte[32768];
                        int bytesRead = tempStream.Read(buffer, 0, buffer.Length);
                        while (bytesRead > 0)
                        {
                            returnValue.Write(buffer, 0, bytesRead);
                            bytesRead = tempStream.Read(buffer, 0, buffer.Length);
                        }
                        if (Debugger.DebuggingIsActive && debugging != null)
                            debugging.Information("FINISHED COPY " + bytesRead + " Bytes READ!");
                    }
                    finally
                    {
                        // The response stream is disposed even when the copy throws part way
                        // through.
                        if (tempStream != null)
                            ((IDisposable)tempStream).Dispose();
                    }

                    if (Debugger.DebuggingIsActive && debugging != null)
                        debugging.Information("FINISHED Stream COPY");

                    // Rewinding lets callers read the bytes from the start without seeking first.
                    returnValue.Seek(0, System.IO.SeekOrigin.Begin);
                    if (Debugger.DebuggingIsActive && debugging != null)
                        debugging.Information("SharePoint Attachement File Size (MemoryStream): " + returnValue.Length + " Bytes");

                    return returnValue;
                }
                catch (SPJSONFileLockedException)
                {
                    // The lock exception from either the CSOM path or the HTTP lock check is
                    // passed on to the caller unchanged.
                    throw;
                }
                catch (Exception e)
                {
                    // Each level of the InnerException chain is logged, and the top exception is
                    // kept as LastException on the debugger.
                    if (Debugger.DebuggingIsActive && debugging != null)
                    {
                        debugging.Error(e);
                        var inner = e.InnerException;
                        while (inner != null)
                        {
                            debugging.InnerError(inner);
                            inner = inner.InnerException;
                        }
                        debugging.LastException = e;
                    }
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugging != null)
                    debugging.StopMemberDebugging();
            }
            // Reached only after a caught failure, so null is what callers see for errors other
            // than a lock.
            return null;
        }

        /// <summary>
        /// Returns true when a HEAD request for the URL gets a response whose stream can be read.
        /// Errors, including error status codes, end in false. Authentication is chosen by the same
        /// rules as the download, but is set on Request directly, because no side requests are made
        /// here.
        /// </summary>
        public bool CheckFileExistsNoContext(MsOnlineClaimsHelper inClaimsHelper, string inFullurl)
        {
            System.Net.HttpWebRequest Request;
            IDebugger debugging = null;
            // Debugger selection matches the download method: the user debugger for an empty
            // contextInstanceId, otherwise the plugin debugger for that id.
            if (Debugger.DebuggingIsActive)
            {
                if (this.contextInstanceId == Guid.Empty)
                {
                    debugging = Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    debugging = Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging();
                }
            }
            try
            {
                try
                {
                    // With a client context and an ADAL desktop connection, the check is handed to
                    // FileExistsSharePoint using the redirected URL as it is, without the port and
                    // decoding steps below.
                    inFullurl = ApplyRedirects(inFullurl);

                    if (this.clientContext != null && AdalDesktopConnection != null)
                    {
                        return this.FileExistsSharePoint(clientContext, inFullurl);
                    }
                    inFullurl = StripDefaultPortsFromUrl(inFullurl, this.contextInstanceId);
                    inFullurl = HttpUtility.UrlKeyValueDecode(inFullurl.Replace(" ", "%20"));
                    if (Debugger.DebuggingIsActive && debugging != null)
                        debugging.Information("SharePoint Attachement URL: " + inFullurl);
                    Request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(inFullurl);
                    Request.ContentLength = 0;
                    // HEAD asks for headers only, so the check does not download the file body.
                    Request.Method = "HEAD";

                    try
                    {
                        bool CookieEnabledScenario = inClaimsHelper != null;
                        if (this._ADFSCookieController != null)
                        {
                            if (Debugger.DebuggingIsActive && debugging != null)
                                debugging.Information(" SharePointConnection :: this._ADFSCookieController != null");
                            CookieEnabledScenario = this._ADFSCookieController.IsCookieEnabledScenario;
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && debugging != null)
                                debugging.Information(" SharePointConnection :: this._ADFSCookieController == null");
                            if ((inClaimsHelper != null) && inClaimsHelper.SharePointConnection != null)
                            {
                                if (Debugger.DebuggingIsActive && debugging != null)
                                    debugging.Information("inClaimsHelper.SharePointConnection != null");
                                if (inClaimsHelper.SharePointConnection._ADFSCookieController != null)
                                {
                                    CookieEnabledScenario = inClaimsHelper.SharePointConnection._ADFSCookieController.IsCookieEnabledScenario;
                                    if (Debugger.DebuggingIsActive && debugging != null)
                                        debugging.Information(" SharePointConnection :: inClaimsHelper.SharePointConnection.CookieEnabledScenario =" + CookieEnabledScenario.ToString());
                                }
                                else
                                {
                                    if (Debugger.DebuggingIsActive && debugging != null)
                                        debugging.Information(" SharePointConnection :: inClaimsHelper.SharePointConnection == NULL OR inClaimsHelper.SharePointConnection.CookieEnabledScenario == NULL");
                                    CookieEnabledScenario = false;
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && debugging != null)
                                    debugging.Information(" SharePointConnection :: inClaimsHelper == NULL");
                                CookieEnabledScenario = false;
                            }
                        }

                        if (CookieEnabledScenario)
                        {
                            if (Debugger.DebuggingIsActive && debugging != null)
                                debugging.Information(" SharePointConnection :: CookieEnabledScenario == true");
                            if (inClaimsHelper != null)
                            {
                                if (Debugger.DebuggingIsActive && debugging != null)
                                    debugging.Information(" SharePointConnection :: inClaimsHelper != null");
                                try
                                {
                                    Request.CookieContainer = inClaimsHelper.CookieContainer;
                                }
                                catch (Exception)
                                {
                                    if (Debugger.DebuggingIsActive && debugging != null)
                                        debugging.Information(" SharePointConnection :: inClaimsHelper.CookieContainer == NULL");
                                    CookieEnabledScenario = false;
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && debugging != null)
                                    debugging.Information(" SharePointConnection :: inClaimsHelper == NULL");
                                // With no claims helper, this._ADFSCookieController is non-null
                                // here because it decided CookieEnabledScenario, and its
                                // SharePoint cookies go onto the request directly.
                                Request.CookieContainer = this._ADFSCookieController.GetCookies(ALVORIA.CrmDataProvider.Helper.ADFSCookieController.eCookieType.SharePoint);
                            }
                        }

                        if (!CookieEnabledScenario)
                        {
                            if (Debugger.DebuggingIsActive && debugging != null)
                                debugging.Information(" SharePointConnection :: CookieEnabledScenario == false");
                            // inAdalEnabled chooses between user credentials and the bearer token,
                            // as in the download.
                            if (!_persitantInitParameters.inAdalEnabled)
                            {
                                if (!String.IsNullOrWhiteSpace(this.SharePointUser))
                                {
                                    string UserToUse = this.SharePointUser;
                                    if ((!String.IsNullOrWhiteSpace(this.SharePointDomain)) &&
                                        (!this.SharePointUser.Contains(@"\")) &&
                                        (!this.SharePointUser.Contains("@")))
                                    {
                                        UserToUse = this.SharePointUser + "@" + this.SharePointDomain;
                                    }
                                    if (Debugger.DebuggingIsActive && debugging != null)
                                        debugging.Information(" SharePointConnection :: UserToUse =" + UserToUse + " for impersonation");
                                    // User names are composed exactly as in the download: user1
                                    // with domain dom becomes user1@dom.
                                    Request.Credentials = new System.Net.NetworkCredential(UserToUse, this.SharePointPassword);
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && debugging != null)
                                    debugging.Information(" SharePointConnection :: ADAL enabeled using Bearer!!!");

                                if (AdalDesktopConnection != null)
                                {
                                    if (Debugger.DebuggingIsActive && debugging != null)
                                        debugging.Information(" S2S TOKEN is avilable");
                                    Request.Headers.Add("Authorization", AdalDesktopConnection.BearerToken);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures while choosing authentication are only logged. The HEAD request
                        // still goes out with whatever was set.
                        if (Debugger.DebuggingIsActive && debugging != null)
                            debugging.Error("Unrecoverable Error while handling CookieEnabledScenario calulcation in SharePointConnection.DownloadFromFullUrl", e);
                    }

                    if (Debugger.DebuggingIsActive && debugging != null)
                        debugging.Information("STARTING GetResponse()");
                    // An error status makes GetResponse throw, which the outer catch turns into
                    // false.
                    var tempStream = Request.GetResponse().GetResponseStream();
                    try
                    {
                        // The byte read is not inspected, so an empty body still counts as
                        // existing. Aborting then releases the connection before returning true.
                        tempStream.ReadByte();
                        Request.Abort();
                        return true;
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (tempStream != null)
                            ((IDisposable)tempStream).Dispose();
                    }
                    // Reached when reading the stream threw, which counts as not existing.
                    return false;
                }
                catch (Exception e)
                {
                    // Logs the exception and its whole InnerException chain, then keeps it as
                    // LastException before falling through to false.
                    if (Debugger.DebuggingIsActive && debugging != null)
                    {
                        debugging.Error(e);
                        var inner = e.InnerException;
                        while (inner != null)
                        {
                            debugging.InnerError(inner);
                            inner = inner.InnerException;
                        }
                        debugging.LastException = e;
                    }
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugging != null)
                    debugging.StopMemberDebugging();
            }
            // Reached only after a caught failure. A failure to reach the server is reported as
            // false, the same as a missing file.
            return false;
        }
    }
}
