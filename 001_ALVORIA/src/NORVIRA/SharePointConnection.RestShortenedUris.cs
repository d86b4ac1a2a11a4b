using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Microsoft.Xrm.Sdk;
using System.Web;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Protocols.WSTrust.Bindings;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.WebServiceClient;
using System.IdentityModel.Tokens;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;
using System.IdentityModel.Policy;
using System.Security.Principal;
using System.Xml.Linq;
using System.Web.Security;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using ALVORIA.CrmDataProvider.Helper;
#if !NETSTANDARD1_3
using System.Xml.Serialization;
using System.Web.Management;
using System.Runtime.Remoting.Channels;
using Microsoft.IdentityModel.Claims;
using System.Web.Services.Protocols;
using System.Security.Cryptography;
using System.ServiceModel.Dispatcher;
using PerfectCoding = ALVORIA.CrmDataProvider.PerfectCoding;
using System.ServiceModel.Channels;
#endif

#pragma warning disable 618

namespace NORVIRA
{
    /// <summary>
    /// Summary description for SharepointConnection.
    /// </summary>
    public partial class SharePointConnection
    {
        #region REST


        /// <summary>
        /// Allows to easily get the RequestDigest token needed by REST calls
        /// </summary>
        /// <param name="sharePointBaseUrl">Base url for the sharepoint site</param>
        /// <param name="credentials">Credentials used to access the site</param>
        /// <param name="cookies">Current cookies</param>
        /// <param name="options">HTTP Request Options/Overrides (CookieContainer, KeepAlive, etc)</param>
        /// <returns></returns>
        [PerfectCoding.MethodName("GetFormDigest")]
        internal static string GetFormDigest(string sharePointBaseUrl, ICredentials credentials, ADFSCookieController cookies, Guid pluginGuid, RESTOptions options)
        {
            var debug = PerfectCoding.Debugger.DebuggingIsActive ? 
                (pluginGuid == Guid.Empty ? PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null) :
                        PerfectCoding.Debugger.PluginDebugger(pluginGuid).StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null)) : null;
            try
            {
                if (options == null)
                    options = RESTDefaultOptions;

                var siteUrl = new Uri(sharePointBaseUrl.TrimEnd(new[] { '/' }) + @"/_api/contextInfo");

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Requesting Form Digest to url " + siteUrl.ToString());

                var request = (HttpWebRequest)WebRequest.Create(siteUrl);

                RESTFunctions.EnsureAuthentication(request, credentials, cookies, pluginGuid);

                request.Method = "POST";
                request.Headers.Add("X-RequestDigest", "");
                request.ContentLength = 0;

                //Get
                XDocument document;
                using (var response = (HttpWebResponse)request.GetResponse())
                    document = XDocument.Load(response.GetResponseStream());

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Response Received from REST POST: " + document.ToString());

                var d = (XNamespace)"http://schemas.microsoft.com/ado/2007/08/dataservices";

                var descendants = document.Descendants((d + "FormDigestValue"));

                return descendants.First().Value;
            }
            catch (Exception ex)
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Error("Unexpected error in method", ex);

                throw ex;
            }
            finally
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.StopMemberDebugging();
            }
        }


        /// <summary>
        /// Checks if a file exists via REST call(sometimes it is more reliable than client object model)
        /// </summary>
        /// <param name="fileRelativeNameOrGUID">File GUID or Server Path</param>
        /// <returns></returns>
        [PerfectCoding.MethodName("FileExistsREST")]
        private Tuple<bool, RootObject> FileExistsREST(string sFormattedSharepointURI, RootObject file_library, string fileGUID, ICredentials credentials, RESTOptions options)
        {
            var debug = PerfectCoding.Debugger.DebuggingIsActive ?
                (contextInstanceId == Guid.Empty ? PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null) :
                        PerfectCoding.Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null)) : null;
            try
            {
                if (options == null)
                    options = RESTDefaultOptions;

                var sLibraryURI = file_library.d.__metadata != null ? file_library.d.__metadata.uri : null;

                var sCollectionName = "";

                var colecao = "";
                if (file_library.d.__metadata != null)
                    colecao = file_library.d.__metadata.type;
                else
                    if (file_library.d.results != null)
                        colecao = file_library.d.results[0].__metadata.type;

                //Creates rest call:

                if (!string.IsNullOrWhiteSpace(file_library.objectApiCall))
                    sCollectionName = file_library.objectApiCall;
                else
                    sCollectionName = sLibraryURI.ConcatPath('/', @"web/lists?$filter=substringof('Shared%20Documents',EntityTypeName)");

                sCollectionName = sCollectionName.TrimEnd(new[] { '/' }) + @"/items?$filter=FileLeafRef%20eq%20'{0}'";

                sCollectionName = string.Format(sCollectionName, fileGUID == null ? null : fileGUID.Replace("'", "''"));

                if (!string.IsNullOrWhiteSpace(file_library.objectApiCallParameters))
                    sCollectionName = sCollectionName.Replace("$filter=", "$filter=" + file_library.objectApiCallParameters + "%20and%20");

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Requesting file information to url" + sCollectionName);

                var data = ExecuteRESTUrl(sFormattedSharepointURI, sCollectionName, credentials, SharePointConnection.SupportedRESTCommands.GET, null, true, options);

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Response Received from REST: " + data);

                //Error:
                if (data.ToLower().Contains("<m:error>".ToLower()))
                    return new Tuple<bool, RootObject>(false, null);

                var parse = (RootObject)data;

                if (parse.d.results != null)
                    return new Tuple<bool, RootObject>(parse.d.results.Count > 0, parse);
                else
                    return new Tuple<bool, RootObject>(!string.IsNullOrWhiteSpace(parse.d.__metadata.uri), parse);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.StopMemberDebugging();
            }
        }


        /// <summary>
        /// Gets the shortened URI for a library by descriptive name
        /// </summary>
        /// <param name="GUIDorPath">Folder descriptive name</param>
        /// <returns></returns>
        [PerfectCoding.MethodName("GetLibraryShortenedURI")]
        private Tuple<string, RootObject> GetLibraryShortenedURI(string sFormattedSharepointURI, string GUIDorPath , string ProvidedFolderId, ICredentials credentials, out string ObjectTypeName, RESTOptions options)
        {
            var debug = PerfectCoding.Debugger.DebuggingIsActive ?
                (contextInstanceId == Guid.Empty ? PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null) :
                        PerfectCoding.Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null)) : null;
            ObjectTypeName = null;
            try
            {
                if (options == null)
                    options = RESTDefaultOptions;

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Parsing SharePoint URI to get GUIDs");

                var sRest_CollectionURI = sFormattedSharepointURI.TrimEnd(new[] { '/' }) + @"/{0}";

                string request;
                RootObject parse;
                string data;

                var pasta = GUIDorPath;

                request = string.Format(sRest_CollectionURI, pasta.TrimStart(new[] { '/' }));

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Requesting GUIDs From webURL" + request);

                data = ExecuteRESTUrl(sFormattedSharepointURI, request, credentials, SharePointConnection.SupportedRESTCommands.GET, null, false, options);

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Response Received from REST: " + data);

                parse = (RootObject)data;

                ObjectTypeName = parse.d.__metadata.type;

                return new Tuple<string, RootObject>(parse.d.__metadata.uri, parse);

            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.StopMemberDebugging();
            }
        }


        [PerfectCoding.MethodName("GetFolderShortenedURI")]
        private Tuple<string, RootObject> GetFolderShortenedURI(string sFormattedSharepointURI, string GUIDorPath , ICredentials credentials, out string ObjectTypeName, RESTOptions options)
        {
            var debug = PerfectCoding.Debugger.DebuggingIsActive ?
                (contextInstanceId == Guid.Empty ? PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null) :
                        PerfectCoding.Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null)) : null;
            ObjectTypeName = null;
            try
            {
                if (options == null)
                    options = RESTDefaultOptions;

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Parsing SharePoint URI to get GUIDs");

                var sRest_CollectionURI = sFormattedSharepointURI.TrimEnd(new[] { '/' }) + @"/_api/web/GetFolderByServerRelativeUrl('{0}')";

                // Length of the request address without the "{0}" placeholder
                var baseLength = sRest_CollectionURI.Length - 3;

                string request;
                string data;
                RootObject parse;

                if (baseLength + GUIDorPath.Length > 256)
                {
                    // Too long for a single request: resolve the deepest parent folder that fits,
                    // then walk down to the target folder one level at a time
                    var nextStart = 0;
                    var separatorIndex = GUIDorPath.IndexOf(@"/", nextStart);
                    var rootPath = string.Empty;

                    while (separatorIndex > -1 && separatorIndex < 256 - baseLength)
                    {
                        rootPath = GUIDorPath.Substring(0, separatorIndex);
                        nextStart = separatorIndex + 1;
                        separatorIndex = GUIDorPath.IndexOf(@"/", nextStart);
                    }

                    request = string.Format(sRest_CollectionURI,
                                        @"/" + rootPath.TrimStart(new[] { '/' }));

                    if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                        debug.Information("Requesting GUIDs From webURL" + request);

                    data = ExecuteRESTUrl(sFormattedSharepointURI, request, credentials, SharePointConnection.SupportedRESTCommands.GET, null, false, options);

                    if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                        debug.Information("Response Received from REST: " + data);

                    parse = (RootObject)data;

                    foreach (var folderName in GUIDorPath.Substring(nextStart).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        request = parse.d.__metadata.uri;
                        request = request.ConcatPath('/', "" + folderName + "");

                        data = ExecuteRESTUrl(sFormattedSharepointURI, request, credentials, SharePointConnection.SupportedRESTCommands.GET, null, true, options);

                        if (data.Like(""))
                            return new Tuple<string, RootObject>(null, new RootObject() { ErrorResponse = data });

                        if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                            debug.Information("Response Received from REST: " + data);

                        parse = (RootObject)data;
                    }

                    return new Tuple<string, RootObject>(parse.d.__metadata.uri, parse);
                }

                request = string.Format(sRest_CollectionURI,
                                    @"/" + GUIDorPath.TrimStart(new[] { '/' }));

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Requesting GUIDs From webURL" + request);

                data = ExecuteRESTUrl(sFormattedSharepointURI, request, credentials, SharePointConnection.SupportedRESTCommands.GET, null, true, options);

                if (data.Like(""))
                    return new Tuple<string, RootObject>(null, new RootObject() { ErrorResponse = data });

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Response Received from REST: " + data);

                parse = (RootObject)data;

                ObjectTypeName = parse.d.__metadata.type;

                return new Tuple<string, RootObject>(parse.d.__metadata.uri, parse);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Gets the shortened URI for a folder by full path
        /// </summary>
        /// <param name="serverRelativeUrl">Folder relative Url</param>
        /// <returns></returns>
        [PerfectCoding.MethodName("GetFolderShortenedURI")]
        private Tuple<string, RootObject> GetFolderShortenedURI(string sFormattedSharepointURI,  string folderId, string serverRelativeUrl, ICredentials credentials, out string ObjectTypeName, RESTOptions options)
        {
            var debug = PerfectCoding.Debugger.DebuggingIsActive ?
                (contextInstanceId == Guid.Empty ? PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null) :
                        PerfectCoding.Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null)) : null;
            ObjectTypeName = null;
            try
            {
                if (options == null)
                    options = RESTDefaultOptions;

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Parsing SharePoint URI to get GUIDs");

                var sRest_CollectionURI = sFormattedSharepointURI.TrimEnd(new[] { '/' }) + @"/_api/web/GetFolderByServerRelativeUrl('{0}')";

                var request = string.Format(sRest_CollectionURI, @"/" + serverRelativeUrl.TrimStart(new[] { '/' }));

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Requesting GUIDs From webURL" + request);

                var data = ExecuteRESTUrl(sFormattedSharepointURI, request, credentials, SharePointConnection.SupportedRESTCommands.GET, null, false, options);

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Response Received from REST: " + data);

                // 404 Well known issue to be silently solved here:
                if (data.Contains("The specified folder is not found."))
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                        debug.Information("Using alternative 404 solution - SPClient.RelativeFolderPath");

                    return GetLibraryShortenedURI(sFormattedSharepointURI, folderId, serverRelativeUrl, credentials, out ObjectTypeName, options);
                }

                var parse = (RootObject)data;

                ObjectTypeName = parse.d.__metadata.type;

                return new Tuple<string, RootObject>(parse.d.__metadata.uri, parse);

            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.StopMemberDebugging();
            }
        }
        /// <summary>
        /// Gets the shortened URI for a file by fullpath
        /// </summary>
        /// <param name="filepath">File full path</param>
        /// <returns></returns>
        [PerfectCoding.MethodName("GetFileShortenedURI")]
        private Tuple<string, RootObject> GetFileShortenedURI(string sFormattedSharepointURI, RootObject library, string serverRelativeUrl, ICredentials credentials, RESTOptions options)
        {
            var debug = PerfectCoding.Debugger.DebuggingIsActive ?
                (contextInstanceId == Guid.Empty ? PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null) :
                        PerfectCoding.Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null)) : null;
            try
            {
                if (options == null)
                    options = RESTDefaultOptions;

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Parsing SharePoint URI to get GUIDs");

                var sRest_CollectionURI_File = string.Format(library.d.__metadata.uri + @"/files/getByUrl('{0}')", @"/" + serverRelativeUrl.TrimStart(new[] { '/' }));

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Requesting GUIDs From webURL" + sRest_CollectionURI_File);

                var data = ExecuteRESTUrl(sFormattedSharepointURI, sRest_CollectionURI_File, credentials, SharePointConnection.SupportedRESTCommands.GET, null, false, options);

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Response Received from REST: " + data);

                var parse = (RootObject)data;

                return new Tuple<string, RootObject>(parse.d.__metadata.uri, parse);

            }
            catch (Exception)
            {
                return new Tuple<string, RootObject>(null, null);
            }
            finally
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.StopMemberDebugging();
            }
        }

        [PerfectCoding.MethodName("CreateFolderREST")]
        private Tuple<bool, RootObject> CreateFolderREST(string sFormattedSharepointURI, string serverRelativeUrl, ICredentials credentials, RESTOptions options)
        {
            var debug = PerfectCoding.Debugger.DebuggingIsActive ?
                (contextInstanceId == Guid.Empty ? PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null) :
                        PerfectCoding.Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null)) : null;
            try
            {
                if (options == null)
                    options = RESTDefaultOptions;

                string uri = "{0}/_api/web/folders";

                serverRelativeUrl = @"/" + serverRelativeUrl.TrimStart(new[] { '/' });

                System.IO.MemoryStream bytes = null;

                string body = @"{ '__metadata': { 'type': 'SP.Folder' }, 'ServerRelativeUrl': '" + serverRelativeUrl + @"'}";

                bytes = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(body));

                uri = string.Format(uri, sFormattedSharepointURI);

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Creating Rest Post request to" + uri);

                var data = ExecuteRESTUrl(sFormattedSharepointURI, uri, credentials, SharePointConnection.SupportedRESTCommands.POST, bytes, false, options);

                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.Information("Response Received from REST: " + data);

                var parse = (RootObject)data;

                return new Tuple<bool, RootObject>(!string.IsNullOrEmpty(parse.d.ServerRelativeUrl), parse);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.StopMemberDebugging();
            }
        }


        [PerfectCoding.MethodName("CheckinFileToSharepointREST")]
        private bool CheckinFileToSharepointREST(string sFormattedSharepointURI, RootObject file, string ServerRelativeFileURL, string comment, ICredentials credentials, bool majorVersion, bool publish, RESTOptions options)
        {
            var debug = PerfectCoding.Debugger.DebuggingIsActive ?
                (contextInstanceId == Guid.Empty ? PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null) :
                        PerfectCoding.Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullyQualifiedName(), null)) : null;
            var exception = default(Exception);
            var SharePointMessage = string.Empty;

            try
            {
                if (options == null)
                    options = RESTDefaultOptions;

                if (file == null)
                {
                    return false;
                }

                workerActive = false;

                try
                {
                    SharePointMessage += string.Empty + " - Main Exception ;";

                    var sCollectionName = file.d.__metadata.uri.ConcatPath('/', @"CheckIn()");

                    if (!string.IsNullOrEmpty(sCollectionName))
                    {
                        sCollectionName = string.Format(sCollectionName, ServerRelativeFileURL);

                        if (publish)
                            if (majorVersion)
                                sCollectionName = sCollectionName.Replace("CheckIn()", "CheckIn(comment='" + Uri.EscapeDataString((comment ?? string.Empty).Replace("'", "''")) + "',checkintype=1)");
                            else
                                sCollectionName = sCollectionName.Replace("CheckIn()", "CheckIn(comment='" + Uri.EscapeDataString((comment ?? string.Empty).Replace("'", "''")) + "',checkintype=0)");
                        else
                            sCollectionName = sCollectionName.Replace("CheckIn()", "CheckIn(comment='" + Uri.EscapeDataString((comment ?? string.Empty).Replace("'", "''")) + "',checkintype=0)");

                        if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                            debug.Information("Requesting checkin call to " + sCollectionName);

                        if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                            debug.Information("Check In...");

                        try
                        {
                            var data = ExecuteRESTUrl(sFormattedSharepointURI, sCollectionName, credentials, SharePointConnection.SupportedRESTCommands.MERGE, new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes("Comment=" + comment + "'")), false, options);

                            if (data != null)
                            {
                                try
                                {
                                    if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                                    {
                                        debug.Information("Response Received from REST: ");
                                        debug.Information(data);
                                    }

                                    workerActive = true;

                                    if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                                        debug.Information("Post checkin happened");

                                    return data == "";
                                }
                                catch (WebException hey)
                                {
                                    try
                                    {
                                        var resp = hey.Response as HttpWebResponse;

                                        if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                                            debug.Information("REST Remote Server Response: " + resp.StatusCode);

                                        using (
                                            var stream = hey.Response.GetResponseStream())
                                        using (
                                            var reader = new StreamReader(stream))
                                        {
                                            var s = reader.ReadToEnd();

                                            if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                                                debug.Information(s);

                                            lastUploadError += " - " + s;
                                        }
                                    }
                                    finally
                                    {
                                        if (hey.Response != null)
                                            hey.Response.Dispose();
                                    }
                                }
                                catch (Exception ert)
                                {
                                    if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                                        debug.Error(@"Unhandled Exception on REST POST", ert);

                                    lastUploadError += " - " + ert.Message;
                                    if (ert.InnerException != null)
                                        lastUploadError += " - " + ert.InnerException.Message;

                                    if (exception == null)
                                        exception = ert;
                                    else
                                        exception = new Exception(ert.Message, exception);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                                debug.Error(@"Unhandled Exception on REST POST", ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                        debug.Error(@"Unhandled Exception on REST POST", ex);

                    throw new Exception(@"This go by error?:" + SharePointMessage, ex);
                }

                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && debug != null)
                    debug.StopMemberDebugging();
            }
        }

#endregion

    }
}
