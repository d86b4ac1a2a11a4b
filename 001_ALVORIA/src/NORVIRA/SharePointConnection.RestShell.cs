/*
 * Sends REST calls to a SharePoint site and interprets the JSON answers to check folders and
 * files, create folders and check files in. ExecuteRESTUrlShell is the single sender: it fetches a
 * form digest, sets JSON headers and credentials, writes a body for POST, and returns the response
 * text, or null when the digest lookup or the HTTP call fails. The other methods build _api URLs
 * from the site address, call it, and deserialize the answer into RootObject with
 * DataContractJsonSerializer. Check-in first resolves the file's folder to its REST URI through
 * GetFolderUrlShell and then calls CheckIn on the file under that URI. Instance state is shared
 * across calls: contextInstanceId picks the trace target, lastUploadError accumulates server error
 * bodies and messages, and workerActive records whether the last check-in got a response.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        /// <summary>
        /// Performs one HTTP request and returns the body as text. A null return covers three
        /// cases: no form digest, an HTTP error status, or a failure while reading the body. Any
        /// other exception is traced and rethrown. Error bodies from the server are appended to
        /// lastUploadError, so callers that get null can look there for the reason.
        /// </summary>
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("ExecuteRESTUrlShell")]
        private string ExecuteRESTUrlShell(string inSPServer, string inRESTUrl, ICredentials inCredentials, SupportedRESTCommands inUsedMethode, MemoryStream inData)
        {
            HttpWebRequest request;
            // Stays null unless a response body is read in full.
            string res = null;
            HttpWebResponse response = null;
            Stream stream = null;

            // Tracing pattern used throughout the file: if contextInstanceId is Guid.Empty the user debugger is
            // used, otherwise the plugin debugger keyed by contextInstanceId. Every Start is paired with the
            // Stop in the finally block.
            ALVORIA.CrmDataProvider.PerfectCoding.IDebugger debugger = null;
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (this.contextInstanceId==Guid.Empty)
                {
                    debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("ExecuteRESTUrlShell",null);
                }
                else
                {
                    debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging("ExecuteRESTUrlShell",null);
                }
               
            }
            try
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("SharePointConnection.ExecuteRESTUrlShell - Url:" + inRESTUrl);
                }
                // The URL must be absolute; for an http or https address WebRequest.Create returns
                // an HttpWebRequest, which the cast relies on.
                request = (HttpWebRequest)WebRequest.Create(inRESTUrl);
                // The enum member's name becomes the HTTP verb, e.g. GET or POST.
                request.Method = inUsedMethode.ToString();
                // MERGE is tunnelled through POST: the real verb goes in X-HTTP-Method, and
                // If-Match * lets the update apply whatever the item's current ETag is.
                if (inUsedMethode == SupportedRESTCommands.MERGE)
                {
                    request.Method = SupportedRESTCommands.POST.ToString();
                    request.Headers.Add("X-HTTP-Method", "MERGE");
                    request.Headers.Add("If-Match", "*");
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("SharePointConnection.ExecuteRESTUrlShell Methode Merge");
                    }
                }
                request.UserAgent = @".NET Framework Test Client";
                // Both headers ask for and announce JSON, which the callers parse with
                // DataContractJsonSerializer.
                request.Accept = "application/json";
                request.ContentType = "application/json";
                // The header is created empty here and overwritten with the real digest further
                // down, once GetFormDigestShell has answered.
                request.Headers.Add("X-RequestDigest", "");
                // Explicit credentials win; with null the request runs under the process's default
                // credentials.
                if (inCredentials != null)
                {
                    request.UseDefaultCredentials = false;
                    request.Credentials = inCredentials;
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("SharePointConnection.ExecuteRESTUrlShell: Use inCredentials");
                    }
                }
                else
                {
                    request.UseDefaultCredentials = true;
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("SharePointConnection.ExecuteRESTUrlShell: Use DefaultCredentials");
                    }
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("SharePointConnection.ExecuteRESTUrlShell: checking digest");
                }
                // A digest is requested for every call, with the same site and credentials as the
                // call itself.
                string requestDigest = this.GetFormDigestShell(inSPServer, inCredentials);
                // Without a digest nothing is sent; the early return still passes through finally,
                // so the trace member is closed.
                if (requestDigest == null)
                {
                    return null;
                }
                request.Headers["X-RequestDigest"] = requestDigest;
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("SharePointConnection.ExecuteRESTUrlShell: Digest=" + requestDigest);
                }
                // Only a POST with a non-null stream sends a body and declares its length, e.g. 57
                // for a 57-byte stream. Every other verb and every null stream declares zero.
                // MemoryStream.WriteTo sends the whole buffer regardless of Position, which
                // matches Length.
                if (inUsedMethode == SupportedRESTCommands.POST && inData != null)
                {
                    request.ContentLength = inData.Length;
                }
                else
                {
                    request.ContentLength = 0;
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("SharePointConnection.ExecuteRESTUrlShell: Datalength=" + request.ContentLength + ":before writing datastream");
                }
                stream = null;
                if (inUsedMethode == SupportedRESTCommands.POST && inData != null)
                {
                    // The body must be written and the stream closed before GetResponse is called,
                    // and ContentLength has to be set before GetRequestStream.
                    stream = request.GetRequestStream();
                    inData.WriteTo(stream);
                    stream.Close();
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("SharePointConnection.ExecuteRESTUrlShell: before writing response");
                }
                Stream responseStream;
                StreamReader streamReader;
                string result;
                try
                {
                    // HttpWebRequest throws WebException for non-success status codes such as 404
                    // or 403, so those land in the catch below rather than here.
                    response = request.GetResponse() as HttpWebResponse;
                    try
                    {
                        streamReader = new StreamReader(response.GetResponseStream());
                        try
                        {
                            // A failure while reading the body is traced and turns the result into
                            // null rather than an exception.
                            res = streamReader.ReadToEnd();
                        }
                        catch (Exception ex)
                        {
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                            {
                                debugger.Error("SharePointConnection.ExecuteRESTUrlShell: Error reading response stream", ex);
                            }
                            res = null;
                        }
                        finally
                        {
                            ((IDisposable)streamReader).Dispose();
                        }
                    }
                    finally
                    {
                        // The response is disposed even when reading fails, which releases the
                        // underlying connection for later requests.
                        if (response != null)
                            ((IDisposable)response).Dispose();
                    }
                }
                catch (WebException webEx)
                {
                    // The exception's Response carries the server's error page or JSON error,
                    // which is read and kept.
                    WebResponse errorResponse = webEx.Response;
                    try
                    {
                        HttpWebResponse httpErrorResponse = (HttpWebResponse)errorResponse;
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                        {
                            debugger.Information("SharePointConnection.ExecuteRESTUrlShell: HTTP-Error: " + httpErrorResponse.StatusCode);
                        }
                        responseStream = errorResponse.GetResponseStream();
                        try
                        {
                            streamReader = new StreamReader(responseStream);
                            try
                            {
                                result = streamReader.ReadToEnd();
                                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                                {
                                    debugger.Information(result);
                                }
                                // Each error body is appended after a line break; earlier text in
                                // lastUploadError is kept.
                                lastUploadError = lastUploadError + Environment.NewLine + result;
                            }
                            finally
                            {
                                ((IDisposable)streamReader).Dispose();
                            }
                        }
                        finally
                        {
                            if (responseStream != null)
                                ((IDisposable)responseStream).Dispose();
                        }
                    }
                    finally
                    {
                        if (errorResponse != null)
                            ((IDisposable)errorResponse).Dispose();
                    }
                    // After an HTTP error the caller only sees null; the details are in
                    // lastUploadError.
                    res = null;
                }
            }
            catch (Exception e)
            {
                // Exceptions from building the request, the digest lookup or the error handling
                // above are traced and passed on to the caller.
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Error("SharePointConnection.ExecuteRESTUrlShell", e);
                }
                throw e;
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.StopMemberDebugging();
                }
            }
            // An empty body yields an empty string, which callers can tell apart from the null of
            // a failure.
            return res;
        }

        /// <summary>
        /// Asks the library's root folder on inSPServer for its subfolders named inFolderName. The
        /// folder exists when the result list is not empty.
        /// </summary>
        public bool FolderExistsRESTShell(string inSPServer, string inLibraryName, string inFolderName, ICredentials inCredentials)
        {
            ALVORIA.CrmDataProvider.PerfectCoding.IDebugger debugger = null;
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (this.contextInstanceId==Guid.Empty)
                {
                    debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("FolderExistsREST",null);
                }
                else
                {
                    debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging("FolderExistsREST",null);
                }
               
            }
            try
            {              
                // Looks only at direct children of the library's root folder, filtered by exact
                // Name and reduced to ServerRelativeUrl by $select.
                string restUrl = "{0}/_api/web/Lists/GetByTitle('{1}')/RootFolder/Folders?$select=ServerRelativeUrl&$filter=Name eq '{2}'";
                // A trailing '/' on the site is removed so the path has one slash before _api; the
                // library title and folder name are inserted as given, inside single quotes.
                restUrl = string.Format(restUrl, inSPServer.TrimEnd('/'), inLibraryName, inFolderName);

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("SharePointConnection.FolderExistsREST: SPUrl=" + restUrl);
                }


                string responseText = this.ExecuteRESTUrlShell(inSPServer, restUrl, inCredentials, SupportedRESTCommands.GET, null);
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("SharePointConnection.FolderExistsREST: Result=" + responseText);
                }


                // The answer is expected in the form d.results. A null responseText, as returned
                // after an HTTP error, makes Encoding.GetBytes throw, so a failed request ends in
                // an exception rather than false.
                RootObject rootObject =
                    (RootObject)new DataContractJsonSerializer(typeof(RootObject)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(responseText)));

                // An empty results list means no folder of that name exists under the root.
                return rootObject.d.results.Count > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if(ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Checks whether a file with the given name exists in the folder at inFullFolderName, a
        /// server-relative path that is first resolved to the folder's REST URI. It returns true
        /// when the filtered Files list is not empty and throws when the folder lookup or the
        /// request fails.
        /// </summary>
        public bool FileExistsRESTShell(string inSPServer, string inLibraryName, string inFullFolderName, string inFileName, ICredentials inCredentials)
        {
            ALVORIA.CrmDataProvider.PerfectCoding.IDebugger debugger = null;
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (this.contextInstanceId==Guid.Empty)
                {
                    debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("FolderExistsREST",null);
                }
                else
                {
                    debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging("FolderExistsREST",null);
                }
               
            }
            

            string spPath;
            string result;
            try
            {
                // GetFolderUrlShell returns null on failure, and TrimEnd on null throws, so an
                // unknown folder surfaces as an exception from this method. The trailing '/' is
                // trimmed before /Files is added.
                spPath = this.GetFolderUrlShell(inSPServer, inFullFolderName, inCredentials).TrimEnd(new char[]
                {
                    '/',
                }) + "/Files?$filter=Name eq '{0}'";
                // The file name fills {0} inside the quotes, e.g. report.docx gives
                // Files?$filter=Name eq 'report.docx'.
                spPath = string.Format(spPath, inFileName);
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("SharePointConnection.FolderExistsREST: SPUrl=" + spPath);
                }
                // The folder URI already holds the full _api path, so it is used unchanged as the
                // request URL.
                result= this.ExecuteRESTUrlShell(inSPServer, spPath, inCredentials, SupportedRESTCommands.GET, null);
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("SharePointConnection.FolderExistsREST: Result=" + result);
                }
                // The filtered file list arrives as d.results; a null result string makes GetBytes
                // throw.
                RootObject rootObject = (RootObject)new DataContractJsonSerializer(typeof(RootObject)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(result)));
                return rootObject.d.results.Count > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if(ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Builds a Folders/Add(url='...') address directly under inSPServer, sends it as GET, and
        /// returns __metadata.uri from the answer, with __metadata.type passed out in metadata. Any
        /// failure returns null. metadata is set to null up front, so it stays null unless parsing
        /// gets that far.
        /// </summary>
        private string GetFolderUrlShell(string inSPServer, string serverRelativeUrl, string inFolderName, ICredentials inCredentials, out string metadata)
        {
            ALVORIA.CrmDataProvider.PerfectCoding.IDebugger debugger = null;
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (this.contextInstanceId==Guid.Empty)
                {
                    debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("SetupDirectoryStructure",null);
                }
                else
                {
                    debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging("SetupDirectoryStructure",null);
                }
               
            }
            
            metadata = null;
            try
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("GetFolderUrl: called");
                }
                string urlFormat = inSPServer.TrimEnd(new char[]
                {
                    '/',
                }) + "/Folders/Add(url='{0}')";


                // Leading slashes on the folder name collapse to one, e.g. 'A/B' and '//A/B' both
                // give url='/A/B'.
                string restUrl = string.Format(urlFormat, "/" + inFolderName.TrimStart(new char[]
                {
                    '/',
                }));

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("GetFolderUrl: SPUrl=" + restUrl);
                }
                string result = this.ExecuteRESTUrlShell(inSPServer, restUrl, inCredentials, SupportedRESTCommands.GET, null);
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("GetFolderUrl: Result=" + result);
                }
                System.Runtime.Serialization.Json.DataContractJsonSerializer dataContractJsonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(RootObject));
                RootObject rootObject = null;
                rootObject = (RootObject)dataContractJsonSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(result)));
                // type is read before uri, so when parsing succeeds both outputs come from the
                // same d.__metadata.
                metadata = rootObject.d.__metadata.type;
                return rootObject.d.__metadata.uri;
            }
            catch (Exception)
            {
                // Any exception, including a null answer from the request or missing metadata in
                // the JSON, becomes null.
                return null;
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Resolves a server-relative folder path to the REST URI of the folder resource. It
        /// returns null on any failure.
        /// </summary>
        private string GetFolderUrlShell(string inSPServer, string serverRelativeUrl, ICredentials inCredentials)
        {
            ALVORIA.CrmDataProvider.PerfectCoding.IDebugger debugger = null;
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (this.contextInstanceId == Guid.Empty)
                {
                    debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("GetFolderUrl",null);
                }
                else
                {
                    debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging("GetFolderUrl",null);
                }
               
            }
            
            try
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("GetFolderUrl: called");
                }

                // GetFolderByServerRelativeUrl expects a path beginning with '/'; leading slashes
                // are normalised to one, e.g. 'sites/a/Lib' becomes '/sites/a/Lib'.
                string urlFormat = inSPServer.TrimEnd(new char[]
                {
                    '/',
                }) + "/_api/web/GetFolderByServerRelativeUrl('{0}')";

                string restUrl = string.Format(urlFormat, "/" + serverRelativeUrl.TrimStart(new char[]
                {
                    '/',
                }));
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("GetFolderUrl: SPUrl=" + restUrl);
                }
                // Sent as GET without a body, so ContentLength is zero.
                string result = this.ExecuteRESTUrlShell(inSPServer, restUrl, inCredentials, SupportedRESTCommands.GET, null);
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("GetFolderUrl: Result=" + result);
                }
                // Only d.__metadata.uri is taken from the folder resource; the file check and the
                // check-in append /Files or Files(...) to it.
                return ((RootObject)new DataContractJsonSerializer(typeof(RootObject)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(result)))).d.__metadata.uri;
            }
            catch (Exception)
            {
                // A null path, a failed request or unexpected JSON all end here, since every
                // exception is caught.
                return null;
            }
            finally
            {
                if(ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Creates a folder by POSTing an SP.Folder entity to the site's Web/Folders collection and
        /// returns true when the answer carries a non-empty d.ServerRelativeUrl. inFullFolderName
        /// must be the full server-relative path, since the URL itself names no library.
        /// </summary>
        public bool CreateFolderRESTShell(string inSPServer, string inLibraryName, string inFullFolderName, ICredentials inCredentials)
        {
            ALVORIA.CrmDataProvider.PerfectCoding.IDebugger debugger = null;
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (this.contextInstanceId==Guid.Empty)
                {
                    debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("CreateFolderREST",null);
                }
                else
                {
                    debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging("CreateFolderREST",null);
                }
               
            }

            try
            {
                #region Create Folder

                string restUrl = "{0}/_api/Web/Folders";
                // A '/' is appended to the path, e.g. /sites/a/Lib/New becomes
                // '/sites/a/Lib/New/'.
                string inRESTData = "{ '__metadata': { 'type': 'SP.Folder' }, 'ServerRelativeUrl': '" + inFullFolderName + "/' }";
                // Because it is sent with POST, ExecuteRESTUrlShell declares its length and writes
                // it as the request body.
                MemoryStream inData = new MemoryStream(Encoding.UTF8.GetBytes(inRESTData));
                // The site address fills {0}; the library argument has no placeholder and no effect.
                restUrl = string.Format(restUrl, inSPServer.TrimEnd('/'), inLibraryName);

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("SharePointConnection.FolderExistsREST: SPUrl=" + restUrl);
                }

                string responseText = this.ExecuteRESTUrlShell(inSPServer, restUrl, inCredentials, SupportedRESTCommands.POST, inData);
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("SharePointConnection.FolderExistsREST: Result=" + responseText);
                }
                RootObject rootObject =
                    (RootObject)new DataContractJsonSerializer(typeof(RootObject)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(responseText)));
                // A null answer after an HTTP error makes GetBytes throw, and that exception is
                // rethrown; a parsed answer without ServerRelativeUrl returns false.
                return !string.IsNullOrEmpty(rootObject.d.ServerRelativeUrl);

                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if(ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("CheckinFileToSharepointREST")]
        public bool CheckinFileToSharepointRESTShell(string inSPServer, string inRelativeFolderAndFileName, string inContentName, ICredentials inCredentials, bool MinorCheckin = false)
        {
            ALVORIA.CrmDataProvider.PerfectCoding.IDebugger debugger = null;
            // Collects labels of the steps reached; the wrapper exception at the end of the
            // preparation block quotes it.
            string shortExceptionStack = string.Empty;
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (this.contextInstanceId==Guid.Empty)
                {
                    debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("CheckinDocuments",null);
                }
                else
                {
                    debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging("CheckinDocuments",null);
                }
               
            }
            try
            {
                // A null path returns false before any server call, and workerActive keeps its previous
                // value.
                if (inRelativeFolderAndFileName == null)
                    return false;

                string folderUrl = null;
                // Reset before any server work so a true left over from an earlier call does not
                // survive a failed check-in.
                workerActive = false;
                // Path.GetDirectoryName also accepts '/' but returns '\' separators, hence the
                // Replace below; e.g. 'Lib/Sub/a.docx' gives 'Lib\Sub', then 'Lib/Sub', and the
                // file name 'a.docx'.
                string inSharepointRelativeFoldername = Path.GetDirectoryName(inRelativeFolderAndFileName);
                string fileName = Path.GetFileName(inRelativeFolderAndFileName);
                inSharepointRelativeFoldername = inSharepointRelativeFoldername.Replace('\\', '/');

                if (inRelativeFolderAndFileName.ToLower().StartsWith(@"http://"))
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                    {
                        debugger.Information("SharePointConnection.CheckinFileToSharepointREST: strips domain name");
                    }
                    // A malformed address makes new Uri throw; that exception misses the inner
                    // handlers and reaches the outer catch, which rethrows it.
                    Uri tmpUri = new Uri(inRelativeFolderAndFileName);
                    inRelativeFolderAndFileName = tmpUri.AbsolutePath;
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                    {
                        debugger.Information("SharePointConnection.CheckinFileToSharepointREST: strips domain name=" + inRelativeFolderAndFileName);
                    }
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.Information("SharePointConnection.CheckinFileToSharepointREST: inSPServer=" + inSPServer);
                    debugger.Information("SharePointConnection.CheckinFileToSharepointREST: inRelativeFolderAndFileName=" + inRelativeFolderAndFileName);
                    debugger.Information("SharePointConnection.CheckinFileToSharepointREST: inSharepointRelativeFoldername=" + inSharepointRelativeFoldername);
                }


                try
                {

                    shortExceptionStack += "RestSession:";

                    shortExceptionStack += ",CheckOutPathDecode:";
                    try
                    {
                        // Decoding is best effort; if it throws, the undecoded folder name is kept
                        // and processing goes on.
                        inSharepointRelativeFoldername = ALVORIAUrlKeyValueDecode(inSharepointRelativeFoldername);

                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                        {
                            debugger.Information("SharePointConnection.CreateFolderREST: UrlDecode=" + inSharepointRelativeFoldername);
                        }

                    }
                    catch { }
                    // vbBack is the backspace character; each one is turned into '/' before the
                    // path is encoded.
                    var spRelativeFolder = ALVORIAUrlPathEncode(inSharepointRelativeFoldername.Replace(Microsoft.VisualBasic.Constants.vbBack, "/"), true, true);
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                    {
                        debugger.Information("SharePointConnection.CreateFolderREST: UrlEncode=" + spRelativeFolder);
                    }
                    string sRequestDigest = string.Empty;
                    // Fills sRequestDigest and folderUrl for the decoded folder and the file name.
                    GetDocLibRelativeUrlShell(fileName, inSharepointRelativeFoldername, inSPServer, out sRequestDigest, out folderUrl, debugger);
                    // A folderUrl not already starting with the site address gets it prepended.
                    if (!folderUrl.StartsWithUrl(inSPServer, null))
                        folderUrl = inSPServer + folderUrl;

                    // Takes everything before the last '/', i.e. the folder part of the possibly
                    // stripped path: /sites/a/Lib/a.docx gives /sites/a/Lib. A path with no '/'
                    // makes Substring throw, which is wrapped into the Checkin File Exception
                    // below.
                    var urlFileName = inRelativeFolderAndFileName.Substring(0, inRelativeFolderAndFileName.LastIndexOf(@"/"));
                    Exception exResult = null;

                    string relativeUrl;
                    // The file's folder is looked up and the file addressed in it by name. On any
                    // lookup failure the value is null or empty and no check-in is attempted.
                    relativeUrl = GetFolderUrlShell(inSPServer, urlFileName, inCredentials);
                    if (!string.IsNullOrEmpty(relativeUrl))
                    {
                        // Single quotes are doubled as OData string literals require, e.g.
                        // it's.docx becomes Files('it''s.docx').
                        relativeUrl += "/Files('" + fileName.Replace("'", "''") + "')";


                        string registerUrl = null;
                        // MinorCheckin only switches the comment text and the checkintype value in
                        // the CheckIn call; by default the major variant is sent.
                        if(MinorCheckin)
                        {
                            registerUrl = relativeUrl + $"/CheckIn(comment='Minor Version',checkintype=1)";
                        }
                        else
                        {
                            registerUrl = relativeUrl + $"/CheckIn(comment='New Major Version',checkintype=2)";
                        }

                        
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                        {
                            debugger.Information("SharePointConnection.CheckInToSharepointREST: " + registerUrl);
                        }

                        #region do file checkin
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                        {
                            debugger.Information("SharePointConnection.CheckInToSharepointREST: put file");
                        }

                        try
                        {
                            // Sent as MERGE, which ExecuteRESTUrlShell turns into a POST with
                            // X-HTTP-Method MERGE. The JSON names the entity type SP.file and sets
                            // Title to inContentName, inserted between quotes as given.
                            string result = ExecuteRESTUrlShell(inSPServer, registerUrl, inCredentials, SupportedRESTCommands.MERGE, new MemoryStream(Encoding.UTF8.GetBytes("{'__metadata': { 'type': 'SP.file' }   , 'Title': '" + inContentName + "'}")));
                            // A null result means the digest lookup or the request failed; any
                            // error body is already in lastUploadError, and the method falls
                            // through to false.
                            if (result != null)
                            {
                                try
                                {

                                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                                    {
                                        debugger.Information("SharePointConnection.CheckinFileREST: done");
                                        debugger.Information(result);
                                    }


                                    // workerActive was reset to false at the start, so it ends up true only
                                    // when the check-in call returned a non-null response.
                                    workerActive = true;


                                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                                    {
                                        debugger.Information("SharePointConnection.CheckinFileREST: Return true");
                                    }
                                    // The check-in counts as successful only when the response
                                    // body is exactly empty. Any non-null body, even one written
                                    // to the trace, returns false. workerActive is still left true.
                                    return result == "";

                                }
                                catch (WebException ex)
                                {
                                    // Reads the server's error body from the exception's response
                                    // and appends it to lastUploadError, as ExecuteRESTUrlShell
                                    // does.
                                    WebResponse resp = ex.Response;
                                    try
                                    {
                                        HttpWebResponse r = (HttpWebResponse)resp;

                                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                                        {
                                            debugger.Information("SharePointConnection.ExecuteRESTUrlShell: HTTP-Error: " + r.StatusCode);
                                        }

                                        using (System.IO.Stream sr = resp.GetResponseStream())
                                        {
                                            using (System.IO.StreamReader reader = new System.IO.StreamReader(sr))
                                            {

                                                string results = reader.ReadToEnd();
                                                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                                                {
                                                    debugger.Information(results);
                                                }
                                                lastUploadError += Environment.NewLine + results;
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        if (resp != null)
                                            ((IDisposable)resp).Dispose();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                                    {
                                        debugger.Error("SharePointConnection.ExecuteRESTUrlShell: Error reading response stream", ex);
                                    }


                                    // The message and, when present, the inner message are
                                    // appended on separate lines.
                                    this.lastUploadError = this.lastUploadError + Environment.NewLine + ex.Message;
                                    if (ex.InnerException != null)
                                    {
                                        this.lastUploadError = this.lastUploadError + Environment.NewLine + ex.InnerException.Message;
                                    }
                                    // The first error is kept as is; a later one wraps the earlier
                                    // one as its inner exception.
                                    if (exResult == null)
                                    {
                                        exResult = ex;
                                    }
                                    else
                                    {
                                        exResult = new Exception(ex.Message, exResult);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors from the check-in call are only traced here; control falls
                            // through to return false.
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                            {
                                debugger.Error("SharePointConnection.CheckinFileREST: Error", ex);
                            }
                        }
                        #endregion
                    }
                }
                catch (Exception ex)
                {

                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                    {
                        debugger.Error("SharePointConnection.CheckinFileREST: Error", ex);
                    }

                    // Wraps failures from the preparation steps; the message holds the collected
                    // labels, e.g. 'Checkin File Exception:RestSession:,CheckOutPathDecode:'.
                    throw new Exception("Checkin File Exception:" + shortExceptionStack, ex);
                }

                // Reached when the folder lookup gave no URI or the check-in produced no usable
                // result.
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if(ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger!=null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }


    }
}
