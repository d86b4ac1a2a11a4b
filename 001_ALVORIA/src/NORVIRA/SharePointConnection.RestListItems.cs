/*
 * Wraps SharePoint access for the partial SharePointConnection class: a client-object-model
 * routine that creates a site group and adds a user to it, a byte-count formatter, and a set of
 * REST helpers built on HttpWebRequest. The REST helpers send their HTTP requests through
 * ExecuteRESTUrl, which returns the response body as a string and, when retval is true, returns an
 * error body instead of throwing. The ListItemExistsREST overloads lead to one nine-parameter
 * version. That version builds an OData path, reads the item or the list's fields, and returns a
 * RootObject whose objectApiCall and objectApiCallParameters let a later call reuse the same path.
 * ChangeOwnerOfFile chains a user lookup, a list lookup and a MERGE, and most helpers replace a
 * null RESTOptions with the shared RESTDefaultOptions.
 */
using ALVORIA.CrmDataProvider.Plugins;
using Microsoft.SharePoint.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Helper;
using System.Net;
using System.Text;
using System.IO;
using System.Xml.Linq;

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        /// <summary>
        /// Creates a site group through the client object model and adds one user to it; each
        /// ExecuteQuery sends the queued Load or Add to the server, so the steps run in order: load
        /// the collection, add the group, reload, then add the user.
        /// </summary>
        public void CreateSiteGroup()
        {
            GroupCollection collGroup = clientContext.Web.SiteGroups;
            clientContext.Load(collGroup);
            clientContext.ExecuteQuery(); //execute the context
            GroupCreationInformation groupCreationInformation = new GroupCreationInformation();
            groupCreationInformation.Title = "alvoria2sp2016owners";
            groupCreationInformation.Description = "For alvoria2sp2016 staff only.";
            collGroup.Add(groupCreationInformation);
            clientContext.ExecuteQuery();

            // The collection is reloaded after the add so the newly created group appears in the
            // enumeration below.
            clientContext.Load(collGroup);
            clientContext.ExecuteQuery();

            foreach (Microsoft.SharePoint.Client.Group oGroup in collGroup)
            {
                // Groups are matched by exact title, so every group in the collection carrying
                // this title receives the user.
                if (oGroup.Title == "alvoria2sp2016owners") //check if group is the newly created group
                {
                    // The user is resolved, loaded and executed first so a server-side user object
                    // exists before it is passed to AddUser.
                    User oUser = clientWeb.EnsureUser(@"domain\user"); // select the hard coded user to whom we want to give permissions
                    clientContext.Load(oUser); 
                    clientContext.ExecuteQuery();
                    // The group's user collection is loaded before AddUser is queued, and the last
                    // ExecuteQuery commits the membership.
                    UserCollection collUser = oGroup.Users;  
                    clientContext.Load(collUser);  
                    clientContext.ExecuteQuery();
                    collUser.AddUser(oUser);  
                    clientContext.ExecuteQuery();
                }
            }

            Group oGroup1 = collGroup.GetById(6);

        }

        /// <summary>
        /// Formats a signed byte count with 1024-based units. It picks the largest unit whose
        /// threshold the absolute value reaches, shifts by ten bits less than that unit and divides
        /// by 1024 so the fraction survives, and keeps the sign of i. Example: 1,572,864 reaches
        /// 0x100000, 1,572,864 &gt;&gt; 10 = 1536, 1536 / 1024 = 1.5, giving "1.5 MB"; the "0.## "
        /// format drops trailing zeros, so 2048 prints "2 KB".
        /// </summary>
        public string GetBytesReadable(long i)
        {
            // Get absolute value
            long absolute_i = (i < 0 ? -i : i);
            // Determine the suffix and readable value
            string suffix;
            double readable;
            // The thresholds are 2^60, 2^50, 2^40, 2^30, 2^20 and 2^10 bytes, checked from largest
            // to smallest so the first match is the biggest fitting unit.
            if (absolute_i >= 0x1000000000000000) // Exabyte
            {
                suffix = "EB";
                readable = (i >> 50);
            }
            else if (absolute_i >= 0x4000000000000) // Petabyte
            {
                suffix = "PB";
                readable = (i >> 40);
            }
            else if (absolute_i >= 0x10000000000) // Terabyte
            {
                suffix = "TB";
                readable = (i >> 30);
            }
            else if (absolute_i >= 0x40000000) // Gigabyte
            {
                suffix = "GB";
                readable = (i >> 20);
            }
            else if (absolute_i >= 0x100000) // Megabyte
            {
                suffix = "MB";
                readable = (i >> 10);
            }
            else if (absolute_i >= 0x400) // Kilobyte
            {
                suffix = "KB";
                // For kilobytes no shift is needed; the later division alone converts bytes, e.g.
                // 1536 becomes 1.5 KB.
                readable = i;
            }
            else
            {
                // Values under 1024 are printed as whole bytes with no division, e.g. 512 gives
                // "512 B".
                return i.ToString("0 B"); // Byte
            }
            // Divide by 1024 to get fractional value
            readable = (readable / 1024);
            // Return formatted number with suffix
            return readable.ToString("0.## ") + suffix;
        }

        /// <summary>
        /// Lazily creates one RESTOptions instance in the static restOptions field and returns that
        /// same instance on every later call, so changes made to it affect every helper that falls
        /// back to the defaults.
        /// </summary>
        public static RESTOptions RESTDefaultOptions
        {
            get
            {
                if (restOptions == null)
                    restOptions = new RESTOptions();
                return restOptions;
            }
        }

        /// <summary>
        /// Splits path into a site part and a folder part and formats them with one of the REST or
        /// OData path strings. The format is chosen from the authentication scheme first, then the
        /// EnableFormsBased option, then whether an authentication cookie is held, and otherwise
        /// stays RestPathString. Any failure, such as a path with fewer than two pieces or a
        /// missing part, ends in an ArgumentException carrying the path.
        /// </summary>
        private string GetRestFolderPath(string path, RESTOptions RESTOptions)
        {
            try
            {
                if (RESTOptions == null)
                    RESTOptions = RESTDefaultOptions;
                string siteUrl = null;
                string folderUrl = null;
                if (path.Contains(""))
                {
                    // RemoveEmptyEntries drops empty segments, so parts[0] and parts[1] are the
                    // first two non-empty pieces; this branch reads them as site and then folder.
                    string[] parts = path.Split("".ToArray(), StringSplitOptions.RemoveEmptyEntries);
                    siteUrl = parts[0];
                    folderUrl = parts[1];
                }
                else if (path.Contains(""))
                {
                    // This branch reads the pieces in the opposite order: folder first, then site.
                    string[] parts = path.Split("".ToArray(), StringSplitOptions.RemoveEmptyEntries);
                    siteUrl = parts[1];
                    folderUrl = parts[0];
                }
                string pathFormat = RestPathString;
                // The scheme is null-guarded and lowercased for a case-insensitive comparison; a
                // matching scheme selects OdataPathString ahead of the options and cookie checks.
                if ((GetAuthenticationScheme() ?? string.Empty).ToLower() == "" || (GetAuthenticationScheme() ?? string.Empty).ToLower() == "")
                    pathFormat = OdataPathString;
                else if (RESTOptions.EnableFormsBased)
                    pathFormat = RestPathString;
                else if (!string.IsNullOrEmpty(authenticationCookie))
                    pathFormat = ODataNoFormsBasedString;
                // A formatted path is returned only when both parts were found; otherwise control
                // falls through to the ArgumentException below.
                if (siteUrl != null && folderUrl != null)
                    return string.Format(pathFormat, siteUrl, folderUrl);
            }
            catch
            {
            }
            // The empty catch above turns any exception into this same ArgumentException, so
            // callers see one exception type for every failure of this method.
            throw new ArgumentException(path);
        }

        /// <summary>
        /// Execute a REST URI on a SharePoint site
        /// </summary>
        /// <param name="SharePointRootUrl">The SharePoint root URL of your site (eg http://server.domain.com )</param>
        /// <param name="restUri">The SharePoint REST URI (eg https://server.domain.com/_api/web/lists/getByTitle('Documents')/items?$select=FileLeafRef,FileRef,File_x0020_Type,Id&$orderby=FileLeafRef ) </param>
        /// <param name="SPCredentials"></param>
        /// <param name="supportedRESTCommand"></param>
        /// <param name="MemoryStream"></param>
        /// <returns></returns>
        [MethodName("ExecuteRESTUrl")]
        private string ExecuteRESTUrl(string SharePointRootUrl, string restUri, ICredentials SPCredentials, SupportedRESTCommands supportedRESTCommand, MemoryStream MemoryStream, bool retval, RESTOptions RESTOptions)
        {
            // Sends one HTTP request to restUri and returns the response body as text;
            // SharePointRootUrl is not read here. On an HTTP error status, the error body is
            // appended to lastUploadError. It is then returned when retval is true, or null is
            // returned when retval is false, so callers tell failures apart by inspecting the
            // returned text.
            HttpWebRequest httpWebRequest;
            Stream outStream = null;
            string Content = null;

            // A debugger session is opened per call, bound to the plugin context when
            // contextInstanceId is set and to the user debugger otherwise; the finally block
            // closes it on every exit path.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                if (contextInstanceId == Guid.Empty)
                    debugger = Debugger.UserDebugger.StartMemberDebugging("ExecuteRESTUrl");
                else
                    debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging("ExecuteRESTUrl");
            }
            try
            {
                // A null options argument falls back to the shared RESTDefaultOptions instance.
                if (RESTOptions == null)
                    RESTOptions = RESTDefaultOptions;

                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("restUri: " + restUri);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(restUri);

                httpWebRequest = request;
                httpWebRequest.Method = supportedRESTCommand.ToString();
                // MERGE is not sent as its own verb: the request goes out as POST with an
                // X-HTTP-Method header and an IF-MATCH of *, which under HTTP matches any current
                // version of the target.
                if (supportedRESTCommand == SupportedRESTCommands.MERGE)
                {
                    httpWebRequest.Method = SupportedRESTCommands.POST.ToString();
                    httpWebRequest.Headers.Add("IF-MATCH", "*"); //for item update
                    httpWebRequest.Headers.Add("X-HTTP-Method", "*"); //for item update
                    if (Debugger.DebuggingIsActive)
                        debugger?.Information("Header IF-MATCH: *");
                }
                httpWebRequest.UserAgent = "Mozilla / 5.0 (Windows NT 6.3; Trident / 7.0; rv: 11.0) like Gecko";
                // Both headers use the verbose OData JSON format, one for the expected response
                // and one for any request body.
                httpWebRequest.Accept = "application/json;odata=verbose";
                httpWebRequest.ContentType = "application/json;odata=verbose";

                // RESTFunctions.EnsureRequest receives the credentials, the ADFS cookie
                // controller, the context id and the options, and is called before ContentLength
                // is set and before the body stream is opened.
                RESTFunctions.EnsureRequest(httpWebRequest, restUri, SPCredentials, _ADFSCookieController,contextInstanceId, RESTOptions);

                // ContentLength is the body length only for POST or MERGE with a stream; every
                // other request, including a POST without a stream, declares zero bytes.
                httpWebRequest.ContentLength = (supportedRESTCommand == SupportedRESTCommands.POST || supportedRESTCommand == SupportedRESTCommands.MERGE) && MemoryStream != null
                    ? MemoryStream.Length : 0;
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("content Length: " + httpWebRequest.ContentLength + " (tries: 5)...");


                // WriteTo copies the whole MemoryStream buffer regardless of its Position, and the
                // request stream is closed before GetResponse is called.
                if ((supportedRESTCommand == SupportedRESTCommands.POST||supportedRESTCommand==SupportedRESTCommands.MERGE) && MemoryStream != null)
                {
                    outStream = httpWebRequest.GetRequestStream();
                    MemoryStream.WriteTo(outStream);
                    outStream.Close();
                }

                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("HttpWebRequest Res...");
                WebResponse pResponse;
                // Get the response.
                try
                {
                    // GetResponse throws WebException for error statuses, so this block handles
                    // only success; a failure while reading the body is logged and yields null
                    // rather than propagating.
                    using (var pHttpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse)

                        using (var pReader = new StreamReader(pHttpWebResponse.GetResponseStream()))
                        {
                            // And read it out
                            try
                            {
                                Content = pReader.ReadToEnd();
                            }
                            catch (Exception ex)
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Error("Stream Error:", ex);

                                Content = null;
                            }

                        }
                }
                catch (WebException ex)
                {
                    // The error response's body is read in full, logged and appended to
                    // lastUploadError after a line break and an "Error:" prefix, so error text
                    // accumulates across calls.
                    pResponse = ex.Response;
                    using (var pHttpWebResponse = (HttpWebResponse)pResponse)
                    {

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("StatusCode:" + pHttpWebResponse.StatusCode);

                        using (var pStreamResponse = pResponse.GetResponseStream())
                        using (var pReader = new StreamReader(pStreamResponse))
                        {
                            var response = pReader.ReadToEnd();
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(response);

                            lastUploadError += "\r\nError:" + response;
                            // With retval true the error body is returned as if it were content;
                            // the lookups below match messages such as "Unable to locate" in that
                            // text.
                            if (retval)
                            {
                                return response;
                            }
                        }
                    }

                    // With retval false an HTTP error yields null.
                    Content = null;

                }
            }
            catch (Exception e)
            {
                // Any other exception, including one raised while building the request, is logged
                // and rethrown to the caller.
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Error("System Error:", e);
                throw e;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null) debugger.StopMemberDebugging();
            }
            return Content;
        }

        /// <summary>
        /// Check if Item in parent Folder exists and read properties.
        /// </summary>
        /// <param name="SharePointRootUrl"></param>
        /// <param name="fieldName"></param>
        /// <param name="fieldValue"></param>
        /// <param name="RootObject"></param>
        /// <param name="SPCredentials"></param>
        /// <param name="RESTOptions"></param>
        /// <returns></returns>
        [MethodName("ListItemExistsREST")]
        private Tuple<bool, RootObject> ListItemExistsREST(string SharePointRootUrl, string fieldName, string fieldValue, RootObject RootObject, ICredentials SPCredentials, RESTOptions RESTOptions)
        {
            // Forwards fieldName, fieldValue and the root object to the nine-parameter version
            // with no updates and no field checks, and discards its error text.
            string ret = null;
            return ListItemExistsREST(SharePointRootUrl, fieldName, fieldValue, RootObject, SPCredentials, out ret, null, false, RESTOptions);
        }

        /// <summary>
        /// Get User ID.
        /// </summary>
        /// <param name="SharePointRootUrl"></param>
        /// <param name="fieldValue"></param>
        /// <param name="SPCredentials"></param>
        /// <param name="RESTOptions"></param>
        /// <returns></returns>
        [MethodName("GetUserIDRest")]
        private Tuple<string, RootObject> ListItemExistsREST(string SharePointRootUrl, string fieldValue, ICredentials SPCredentials, RESTOptions RESTOptions)
        {
            // Looks up a site user by login name through siteusers/getbyloginname and returns the
            // user's Id as Item1 with the parsed RootObject as Item2. The call uses retval true,
            // so an error body is converted too. If conversion or reading d.Id throws, the
            // exception is logged and then rethrown when Debugger.ThrowOnException is set, or
            // swallowed so that (null, null) is returned.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                if (contextInstanceId == Guid.Empty)
                    debugger = Debugger.UserDebugger.StartMemberDebugging("GetUserIDRest");
                else
                    debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging("GetUserIDRest");
            }
            string res = string.Empty;
            // Starts as (null, null) so the catch block returns that pair when the lookup fails
            // before the result is assigned.
            Tuple<string, RootObject> retVal = new Tuple<string, RootObject>(null, null);
            try
            {
                if (RESTOptions == null)
                    RESTOptions = RESTDefaultOptions;
                // fieldValue is inserted verbatim between the single quotes of the getbyloginname
                // call.
                string requestUri = SharePointRootUrl.ConcatPath('/', @"_api/web/siteusers/getbyloginname('" + fieldValue + "')");
                RootObject result = (RootObject)ExecuteRESTUrl(SharePointRootUrl, requestUri, SPCredentials, SupportedRESTCommands.GET, null, true, RESTOptions);
                retVal = new Tuple<string, RootObject>(result.d.Id, result);
                if (Debugger.DebuggingIsActive && debugger != null)
                    res = "Result:" + retVal.ToString();
                return retVal;
            }
            catch (Exception e)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(e);
                    // The whole inner-exception chain is logged, outermost first, and the outer
                    // exception is kept as LastException.
                    for (var inner = e.InnerException; inner != null; inner = inner.InnerException)
                        debugger.InnerError(inner);
                    debugger.LastException = e;
                }
                if (Debugger.ThrowOnException)
                    throw e;

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    if (retVal != null)
                        res = "Result:" + false.ToString();
                    else
                        res = "Exception. Exists = false";
                }
                return retVal;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null) debugger.StopMemberDebugging(res);
            }
        }

        /// <summary>
        /// Check if Item exists and read properties of the given root object
        /// </summary>
        /// <param name="SharePointRootUrl"></param>
        /// <param name="fieldValue"></param>
        /// <param name="RootObject"></param>
        /// <param name="SPCredentials"></param>
        /// <param name="RESTOptions"></param>
        /// <returns></returns>
        [MethodName("ListItemExistsREST")]
        private Tuple<bool, RootObject> ListItemExistsREST(string SharePointRootUrl, string fieldValue, RootObject RootObject, ICredentials SPCredentials, RESTOptions RESTOptions)
        {
            string ret = null;

            // With no field name, the nine-parameter version skips the folder lookup and derives
            // its path from the given root object, appending fieldValue.
            return ListItemExistsREST(SharePointRootUrl, null, fieldValue, RootObject, SPCredentials, out ret, null, false, RESTOptions);
        }


        /// <summary>
        /// Check if Item exists and read properties - no error message
        /// </summary>
        /// <param name="SharePointRootUrl"></param>
        /// <param name="fieldName"></param>
        /// <param name="SPCredentials"></param>
        /// <param name="ErrorResponse"></param>
        /// <param name="updates"></param>
        /// <param name="checkAndCreateFields"></param>
        /// <param name="RESTOptions"></param>
        /// <returns></returns>
        [MethodName("ListItemExistsREST")]
        private Tuple<bool, RootObject> ListItemExistsREST(string SharePointRootUrl, string fieldName, ICredentials SPCredentials, out string ErrorResponse, Dictionary<string, string> updates, bool checkAndCreateFields, RESTOptions RESTOptions)
        {
            // Passes no field value and no root object, so the nine-parameter version takes its
            // rootObject == null branch, and updates and checkAndCreateFields reach its
            // field-handling branch.
            return ListItemExistsREST(SharePointRootUrl, fieldName, null, null, SPCredentials, out ErrorResponse, updates, checkAndCreateFields, RESTOptions);
        }

        /// <summary>
        /// Change Owner In SharePoint Online Item through REST
        /// </summary>
        /// <param name="SharePointRootUrl"></param>
        /// <param name="parentFolderUrl"></param>
        /// <param name="FileName"></param>
        /// <param name="Owner"></param>
        /// <param name="Credentials"></param>
        /// <returns></returns>
        [MethodName("ChangeOwnerOfFile")]
        private bool ChangeOwnerOfFile(string siteurl, string parentFolderUrl, string FileName, string Owner, ICredentials Credentials, RESTOptions RESTOptions)
        {
            // Sets a lookup field on a list item to a site user: it resolves the owner's Id, reads
            // the list under parentFolderUrl to get its Id, then MERGEs a JSON body into that
            // list's items endpoint. It returns false without any request when FileInitiatorLookup
            // is empty, and true once both REST calls return without throwing; the MERGE response
            // text is not checked.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                if (contextInstanceId == Guid.Empty)
                    debugger = Debugger.UserDebugger.StartMemberDebugging("ChangeOwnerOfFile");
                else
                    debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging("ChangeOwnerOfFile");
            }
            string ret = string.Empty;
            
                bool retVal = false;
            try
            {
                if (string.IsNullOrEmpty(RESTOptions.FileInitiatorLookup))
                {
                    return false;
                }
                // The owner's login is resolved to a user Id first; Item1 of the result is that Id
                // and becomes the value written below.
                Tuple<string, RootObject> ownerResult = ListItemExistsREST(siteurl, Owner, Credentials, RESTOptions);
                string requestUri = parentFolderUrl.ConcatPath('/', @"_api/web/lists");
                string resString = ExecuteRESTUrl(siteurl, requestUri, Credentials, SupportedRESTCommands.GET, null, true, RESTOptions);
                RootObject res = (RootObject)resString;
                // The items URI keeps everything up to seven characters past the first "'list"
                // found case-insensitively, then appends the list Id from the response and
                // "')/items".
                requestUri = requestUri.Substring(0,requestUri.ToLower().IndexOf("'list")+7)+ res.d.Id + "')/items";
                // The body joins the metadata type, the FileName text as given, and the lookup
                // field name with "Id" replaced by "IDId", then uses the owner's Id as the value.
                // For example, a lookup of "InitiatorId" is sent as "InitiatorIDId"; FileName is
                // inserted without quoting, so it has to be JSON fragment text already.
                string data = "{'__metadata':{'type':'SP.Data.Documents2Item'}, " + FileName + @"""" + RESTOptions.FileInitiatorLookup.Replace("Id", "IDId") + @""":" + ownerResult.Item1 + "}";
                MemoryStream dataStream = new MemoryStream(Encoding.UTF8.GetBytes(data));
                // MERGE goes out as POST with IF-MATCH * through ExecuteRESTUrl, so the item is
                // written whatever its current version.
                resString = ExecuteRESTUrl(siteurl, requestUri, Credentials, SupportedRESTCommands.MERGE, dataStream, true, RESTOptions);
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("Result: Id is set");
                retVal = true;
                if (Debugger.DebuggingIsActive && debugger != null)
                    ret = "Result:" + retVal.ToString();
                return retVal;
            }
            catch (Exception e)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(e);
                    for (var inner = e.InnerException; inner != null; inner = inner.InnerException)
                        debugger.InnerError(inner);
                    debugger.LastException = e;
                }
                // When ThrowOnException is off, the error is logged and the method reports false.
                if (Debugger.ThrowOnException)
                    throw e;

                if (Debugger.DebuggingIsActive && debugger != null) ret = "Result:" + false.ToString();
                return false;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null) debugger.StopMemberDebugging(ret);
            }
        }

        /// <summary>
        /// Check if Item exists and read properties
        /// REST
        /// </summary>
        /// <param name="SharePointRootUrl"></param>
        /// <param name="fieldName"></param>
        /// <param name="fieldValue"></param>
        /// <param name="rootObject"></param>
        /// <param name="Credentials"></param>
        /// <param name="ErrorResponse"></param>
        /// <param name="updates"></param>
        /// <param name="checkAndCreateFields"></param>
        /// <param name="RESTOptions"></param>
        /// <returns></returns>
        [MethodName("ListItemExistsRESTInternal")]
        private Tuple<bool, RootObject> ListItemExistsREST(string SharePointRootUrl, string fieldName, string fieldValue, RootObject rootObject, ICredentials Credentials, out string ErrorResponse, Dictionary<string, string> updates, bool checkAndCreateFields, RESTOptions RESTOptions)
        {
            // Chooses an OData path, issues a GET, and either parses the item or, in the field
            // branch, reads the list's fields, optionally attaches them to the result and creates
            // missing ones named in updates. Item1 is true when the parsed result has __metadata.
            // ErrorResponse is set to null and is not changed later in this method.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                if (contextInstanceId == Guid.Empty)
                    debugger = Debugger.UserDebugger.StartMemberDebugging("ListItemExistsREST");
                else
                    debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging("ListItemExistsREST");
            }
            try
            {
                if (RESTOptions == null)
                    RESTOptions = RESTDefaultOptions;
                RootObject result = null;
                string oDataPath = null;
                string apiCallParameters = null;
                ErrorResponse = null;
                // Without a root object, the path comes from the root URL and fieldName; leading
                // slashes are removed from fieldName and it is prefixed with "('" before
                // formatting.
                if (rootObject == null)
                {
                    fieldName = "('" + fieldName.TrimStart('/');
                    oDataPath = SharePointRootUrl.TrimEnd('/') + "";
                    oDataPath = string.Format(oDataPath, fieldName);
                }
                else
                {
                    if (!string.IsNullOrEmpty(fieldName))
                    {
                        try
                        {
                            // The text before the last "')" in fieldName is looked up through the
                            // GetUserIDRest overload, and a found Id becomes the base of a
                            // GetListItem call with fieldValue. If fieldName has no "')",
                            // Substring throws and the empty catch leaves oDataPath unset, so the
                            // fallback below runs.
                            Tuple<string, RootObject> Folder = ListItemExistsREST(SharePointRootUrl, fieldName.Substring(0, fieldName.LastIndexOf("')")), Credentials, RESTOptions);
                            // A missing Id whose error text contains "Unable to locate" ends the
                            // lookup with (false, null) without a second request.
                            if (Folder != null)
                                if (Folder.Item1 != null)
                                {
                                    oDataPath = Folder.Item1;
                                    oDataPath = oDataPath.ConcatPath('/', @"""GetListItem?v='" + fieldValue + "'");
                                }
                                else
                                    if (Folder.Item2 != null && Folder.Item2.ErrorResponse.Like("*Unable to locate*"))
                                        return new Tuple<bool, RootObject>(false, null);
                        }
                        catch { }
                    }
                    // The fallback tries, in order, a path and parameters stored by an earlier
                    // call in objectApiCall, then the object's own metadata uri, then the metadata
                    // uri of the first entry in results. For SP.ListItem objects the metadata uri
                    // is rewritten to the list's GetListItem path, and fieldValue is then appended
                    // as a files segment.
                    if (string.IsNullOrEmpty(fieldName) || string.IsNullOrEmpty(oDataPath))
                    {
                        if (rootObject.objectApiCall != null)
                        {
                            oDataPath = rootObject.objectApiCall;
                            apiCallParameters = rootObject.objectApiCallParameters;
                        }
                        else if (rootObject.d.__metadata != null)
                        {
                            oDataPath = rootObject.d.__metadata.uri;
                            if (rootObject.d.__metadata.type == "SP.ListItem")
                            {
                                // Braces around the list identifier in vti_x005f_listname are
                                // removed, e.g. {ABC} becomes ABC in Lists/ABC/GetListItem.
                                oDataPath = SharePointRootUrl.ConcatPath('/', @"Lists/" + rootObject.d.vti_x005f_listname.Replace("}", string.Empty).Replace("{", string.Empty) + @"/GetListItem");
                            }
                        }
                        else
                            oDataPath = rootObject.d.results[0].__metadata.uri;
                        oDataPath = oDataPath.ConcatPath('/', @"""files" + fieldValue + "'");
                    }
                }
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("oDataPath:" + oDataPath);

                string FieldJSON = null;
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("FieldJSON");
                // Stored parameters are appended to the path only when they are not blank.
                if (string.IsNullOrWhiteSpace(apiCallParameters))
                    FieldJSON = ExecuteRESTUrl(SharePointRootUrl, oDataPath, Credentials, SupportedRESTCommands.GET, null, true, RESTOptions);
                else
                    FieldJSON = ExecuteRESTUrl(SharePointRootUrl, oDataPath + "" + apiCallParameters, Credentials, SupportedRESTCommands.GET, null, true, RESTOptions);
                bool retVal = false;
                result = null;
                if (FieldJSON == "")//try to update missing fields
                {

                    // The fields of the list whose title is fieldName are read with retval false,
                    // so an HTTP error gives null instead of an error body.
                    oDataPath = SharePointRootUrl.TrimEnd('/') + @"/_api/web/lists/getbytitle('{0}')/fields";
                    oDataPath = string.Format(oDataPath, fieldName);
                    FieldJSON = ExecuteRESTUrl(SharePointRootUrl, oDataPath, Credentials, SupportedRESTCommands.GET, null, false, RESTOptions);

                    // Every occurrence of "results" in the text is renamed to "__results" before
                    // conversion, including any inside field values.
                    result = (RootObject)FieldJSON.Replace("results", "__results");
                    retVal = result.d.__metadata != null;
                    // The list's GetListItem path is stored in objectApiCall so that a later call
                    // passing this result as rootObject takes that path directly in the fallback
                    // above.
                    result.objectApiCall = SharePointRootUrl.ConcatPath('/', @"Lists/" + result.d.vti_x005f_listname.Replace("}", string.Empty).Replace("{", string.Empty) + @"/GetListItem");
                    result.objectApiCallParameters = apiCallParameters;
                    // With checkAndCreateFields, the list's Fields collection is read and attached
                    // with SetFields; the updates loop below finds existing fields through
                    // GetFields.
                    if (checkAndCreateFields)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("check and set Fields:");

                        oDataPath = SharePointRootUrl.ConcatPath('/', @"Lists/" + result.d.vti_x005f_listname.Replace("}", string.Empty).Replace("{", string.Empty) + @"/Fields");
                        oDataPath = string.Format(oDataPath, fieldName);
                        FieldsObject fieldsObject=(FieldsObject)ExecuteRESTUrl(SharePointRootUrl, oDataPath, Credentials, SupportedRESTCommands.GET, null, false, RESTOptions);
                        result.SetFields(fieldsObject);
                    }
                    if (updates != null)
                    {                     
                        if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("checkAndCreateFields:");
                        // Each update key is compared with the EntityPropertyName of the loaded
                        // fields, and a missing one is created by POSTing an SP.Field whose Title
                        // is the update's value, not its key. Any exception for one entry is
                        // swallowed and the loop moves on, so a failed creation shows only in the
                        // debugger log.
                        foreach (var update in updates)
                        {
                            if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("updating field:" + update.Key + "...");
                            try
                            {
                                if (result.GetFields().d.results.FirstOrDefault(a => a.EntityPropertyName == update.Key) == null)                                                    
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("Create Field:"+update.Key+"!!!");

                                        oDataPath = SharePointRootUrl.ConcatPath('/', @"Lists/" + result.d.vti_x005f_listname.Replace("}", string.Empty).Replace("{", string.Empty) + @"/Fields");
                                        oDataPath = string.Format(oDataPath, fieldName);
                                        // do an update
                                        StringBuilder jsonPost = new StringBuilder();
                                        jsonPost.Append("{\"__metadata\":{\"type\": \"SP.Field\"}, \"Title\": \"");
                                        jsonPost.Append(update.Value);
                                        jsonPost.Append("\"}");
                                        MemoryStream MemoryStream = new MemoryStream(Encoding.UTF8.GetBytes(jsonPost.ToString()));
                                        string createdFieldJson = ExecuteRESTUrl(SharePointRootUrl, oDataPath, Credentials, SupportedRESTCommands.POST, MemoryStream, true, RESTOptions);
                                    if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("created...:" + createdFieldJson);
                                    RootObject createdField = (RootObject)createdFieldJson;
                                }

                            }
                            catch { }
                        }
                    }
                }
                else
                {
                    // With retval true an error body arrives here as text; an "Unable to locate
                    // document" message is reported as (false, null).
                    if (FieldJSON.Like("*Unable to locate document*"))
                    {
                        return new Tuple<bool, RootObject>(false, null);
                    }
                    result = (RootObject)FieldJSON;
                    // The parsed item is merged with the caller's rootObject through Sync, and the
                    // path and parameters used are stored for reuse by later calls.
                    result.Sync(rootObject);
                    result.objectApiCall = oDataPath;
                    result.objectApiCallParameters = apiCallParameters;
                    retVal = result.d.__metadata != null;
                }
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("Result:" + FieldJSON);
                return new Tuple<bool, RootObject>(retVal, result);
            }
            catch (Exception e)
            {
                // Exceptions are not swallowed here; they reach the caller after the finally block
                // closes the debugger session.
                throw e;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null) debugger.StopMemberDebugging();
            }
        }
    }
}
