/*
 * Wraps two SharePoint REST calls on a single file: one reads its check-out status with a GET, the
 * other checks it out with a POST. Both methods prepare the call the same way. They open a member
 * trace when debugging is on, split the given path into folder and file name, and reduce an
 * absolute URL to its path. They then resolve the library URL through GetDocLibRelativeUrlShell
 * and the file's own REST URL through GetFolderUrlShell, and only then call ExecuteRESTUrlShell.
 * They share the instance fields workerActive, which each clears, lastUploadError, which collects
 * error text, and contextInstanceId, which picks the trace target.
 */
using System;
using System.Net;
using System.IO;
using System.Xml.XPath;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System.Security.Cryptography;

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        #region SharePoint REST API
        /// <summary>
        /// Returns true when the file is reported checked out, and false on null input, on an
        /// unresolved file, on a null response and on any failure of the REST call. Resets workerActive and
        /// appends error text to lastUploadError.
        /// </summary>
        [MethodName("CheckFileIsCheckedOutSharepointREST")]
        public bool CheckFileIsCheckedOutSharepointRESTShell(string inSPServer, string inRelativeFolderAndFileName, ICredentials inCredentials)
        {
            string folderpath;
            string filepath = default(string);
            string webUrl = null;
            IDebugger debugger;
            string _Message = string.Empty;
            debugger = null;
            // When debugging is off, debugger stays null and every trace block below is skipped;
            // the finally block checks the same two conditions before stopping the member trace.
            if (Debugger.DebuggingIsActive)
            {
                // An empty contextInstanceId means no plugin context, so traces go to the user debugger.
                if (this.contextInstanceId == Guid.Empty)
                {
                    debugger = Debugger.UserDebugger.StartMemberDebugging("CheckFileIsCheckedOutSharepointREST", null);
                }
                else
                {
                    debugger = Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging("CheckFileIsCheckedOutSharepointREST", null);
                }
            }
            try
            {
                // A null path returns false without touching workerActive; an empty string goes on and
                // GetDirectoryName yields null, so the Replace below throws a
                // NullReferenceException, and that is not caught as a REST failure.
                if (inRelativeFolderAndFileName == null)
                {
                    return false;
                }
                // Cleared only after the null check, so a null path leaves workerActive as it was.
                this.workerActive = false;
                // Folder and file name are split from the string as passed in, before the http
                // branch below replaces it with a path, so for an absolute URL both still come
                // from the full URL.
                folderpath = Path.GetDirectoryName(inRelativeFolderAndFileName);
                filepath = Path.GetFileName(inRelativeFolderAndFileName);
                // Path returns backslash separators, so for example Shared Documents/Sub/f.docx
                // gives the folder Shared Documents\Sub, and this turns it back into Shared
                // Documents/Sub.
                folderpath = folderpath.Replace('\\', '/');
                if (inRelativeFolderAndFileName.ToLower().StartsWith("http"))
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Absolute document URL found");
                    }
                    Uri uriRelativePath = new Uri(inRelativeFolderAndFileName);
                    inRelativeFolderAndFileName = uriRelativePath.AbsolutePath;
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Document relative URL: " + inRelativeFolderAndFileName);
                    }
                }
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("inSPServer: " + inSPServer);
                    debugger.Information("inRelativeFolderAndFileName: " + inRelativeFolderAndFileName);
                    debugger.Information("folderpath: " + folderpath);
                }


                // Exceptions from here on are wrapped with _Message by the catch at the end of
                // this block, except those from the REST call and its handling, which the catch
                // around them traces and drops.
                try
                {
                    // _Message only ever holds the method name and a line break, and becomes the
                    // text of the wrapping exception.
                    _Message += "In CheckFileIsCheckedOutSharepointREST";
                    _Message += "\r\n";
                    // A failed decode is swallowed and folderpath keeps its undecoded value, so
                    // the library lookup below still runs.
                    try 
                    {
                        folderpath = ALVORIAUrlKeyValueDecode(folderpath);

                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("v4 folderpath:" + folderpath);
                        }
                    }
                    catch { }
                    // The Replace turns a doubly encoded space %2520 into %20 before
                    // ALVORIAUrlPathEncode runs, e.g. My%2520Docs becomes My%20Docs.
                    string encodedFolderPath = ALVORIAUrlPathEncode(folderpath.Replace("%2520", "%20"), true, true);
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("encodedFolderPath: " + encodedFolderPath);
                    }

                    string requestDigest = string.Empty;
                    // Resolves the library from the file name and the decoded folder;
                    // requestDigest and webUrl come back through out parameters, and the same
                    // debugger is handed over.
                    this.GetDocLibRelativeUrlShell(filepath, folderpath, inSPServer, out requestDigest, out webUrl, debugger);

                    // A webUrl that does not already start with the server URL is made absolute by
                    // prefixing inSPServer; one that does is kept as is.
                    if (!System.StringExtensions.StartsWithUrl(webUrl, inSPServer, default(Guid?)))
                        webUrl = inSPServer + webUrl;

                    // A path with no '/' makes LastIndexOf return -1, so Substring throws
                    // ArgumentOutOfRangeException, which the catch at the end of this block wraps.
                    string sRelativeFolderPath = inRelativeFolderAndFileName.Substring(0, inRelativeFolderAndFileName.LastIndexOf("/"));
                    string response;
                    Exception innerException = null;
                    // The file's REST URL comes from the full relative path; a null or empty
                    // result skips the call and the method ends with false.
                    string fileUrl = this.GetFolderUrlShell(inSPServer, inRelativeFolderAndFileName, inCredentials);
                    if (!string.IsNullOrEmpty(fileUrl))
                    {
                        // string.Format with no placeholders returns its literal, so the endpoint
                        // is just fileUrl followed by /checkoutstatus.
                        string checkOutEndPoint = fileUrl + string.Format("/checkoutstatus", new object[] { });
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("checkOutEndPoint: " + checkOutEndPoint);
                        }
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("Starting REST Service Call");
                        }
                        try
                        {
                            // Any exception thrown by the GET lands in the catch at the end of
                            // this try, which only traces it, so the method returns false and
                            // lastUploadError is left unchanged.
                            response = this.ExecuteRESTUrlShell(inSPServer, checkOutEndPoint, inCredentials, SupportedRESTCommands.GET, null);

                            // A null response adds nothing to lastUploadError and leads to the
                            // final return false, the same as an unresolved file.
                            if (response != null)
                            {
                                try
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information("REST Service Response");
                                        debugger.Information(response);
                                    }
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information("Returning " + (response != "unsecured").ToString());
                                    }
                                    // Only the exact text unsecured counts as not checked out; any
                                    // other non-null body, an empty string included, returns true.
                                    return (response != "unsecured");
                                }
                                catch (WebException we)
                                {
                                    // The error body is read from the response carried by the
                                    // WebException and appended after a blank line; execution then
                                    // falls through to return false.
                                    using (WebResponse webResponse = we.Response)
                                    {
                                        // The cast expects an HTTP response; any other response
                                        // type throws InvalidCastException here, which the catch
                                        // around the REST call then traces.
                                        var errorResponse = (HttpWebResponse)webResponse;
                                        if (Debugger.DebuggingIsActive && debugger != null)
                                        {
                                            debugger.Information("HTTP Error Code: " + errorResponse.StatusCode);
                                        }
                                        using (Stream data = webResponse.GetResponseStream())
                                        using (var reader = new StreamReader(data))
                                        {
                                            string errorResponseText = reader.ReadToEnd();
                                            if (Debugger.DebuggingIsActive && debugger != null)
                                            {
                                                debugger.Information(errorResponseText);
                                            }
                                            lastUploadError += "\r\n\r\n" + errorResponseText;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Error("Error in CheckFileIsCheckedOutSharepointREST Sending REST message", ex);
                                    }
                                    // The inner exception's message, when present, is appended
                                    // straight after this text with no separator in between.
                                    lastUploadError += "\r\n\r\nError in CheckFileIsCheckedOutSharepointREST:" + ex.Message;
                                    if (ex.InnerException != null) { lastUploadError += "inner exception: " + ex.InnerException.Message; }
                                    if (innerException == null)
                                        innerException = ex;
                                    else
                                        innerException = new Exception(ex.Message, innerException);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Traces only: the failure is neither rethrown nor added to
                            // lastUploadError, so callers see just false.
                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                debugger.Error("Error in CheckFileIsCheckedOutSharepointREST Sending REST message", ex);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Error("Error in CheckFileIsCheckedOutSharepointREST", ex);
                    }
                    // The outer message reads Error in CheckFileIsCheckedOutSharepointREST:In
                    // CheckFileIsCheckedOutSharepointREST plus a line break, and the original
                    // exception is kept as InnerException.
                    throw new Exception("Error in CheckFileIsCheckedOutSharepointREST:" + _Message, ex);
                }

                // Reached when no file URL was found, the response was null, or the REST call or
                // its handling failed.
                return (false);
            }
            catch (Exception ex)
            {
                // throw ex rethrows the same exception object, including the wrapped one from
                // above, but restarts its stack trace at this method.
                throw ex;
            }
            finally
            {
                // Runs on every exit, the early null return included, so each StartMemberDebugging
                // is matched by StopMemberDebugging.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Checks the file out and returns true only when the service reports success. Returns
        /// false on null input, on an unresolved file and on a failed call, with details in lastUploadError.
        /// Path handling is the same as in CheckFileIsCheckedOutSharepointRESTShell.
        /// </summary>
        [MethodName("CheckOutFileSharepointREST")]
        public bool CheckOutFileSharepointRESTShell(string inSPServer, string inRelativeFolderAndFileName, ICredentials inCredentials)
        {
            string folderpath;
            string filepath = default(string);
            string webUrl = null;
            IDebugger debugger;
            string _Message = string.Empty;
            debugger = null;
            // The trace target is chosen by contextInstanceId in the same way as in the status
            // check.
            if (Debugger.DebuggingIsActive)
            {
                if (this.contextInstanceId == Guid.Empty)
                {
                    debugger = Debugger.UserDebugger.StartMemberDebugging("CheckOutFileSharepointREST", null);
                }
                else
                {
                    debugger = Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging("CheckOutFileSharepointREST", null);
                }
            }
            try
            {
                if (inRelativeFolderAndFileName == null)
                {
                    return false;
                }
                // As in the status check, workerActive is cleared only for a non-null path, and
                // folder and file name are split before an absolute URL is reduced to its path.
                this.workerActive = false;
                folderpath = Path.GetDirectoryName(inRelativeFolderAndFileName);
                filepath = Path.GetFileName(inRelativeFolderAndFileName);
                folderpath = folderpath.Replace('\\', '/');
                if (inRelativeFolderAndFileName.ToLower().StartsWith("http"))
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Absolute document URL found");
                    }
                    Uri uriRelativePath = new Uri(inRelativeFolderAndFileName);
                    inRelativeFolderAndFileName = uriRelativePath.AbsolutePath;
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Document relative URL: " + inRelativeFolderAndFileName);
                    }
                }
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("inSPServer: " + inSPServer);
                    debugger.Information("inRelativeFolderAndFileName: " + inRelativeFolderAndFileName);
                    debugger.Information("folderpath: " + folderpath);
                }


                try
                {
                    _Message += "In CheckOutFileSharepointREST";
                    _Message += "\r\n";
                    // A failed decode is swallowed and folderpath stays undecoded.
                    try 
                    {
                        folderpath = ALVORIAUrlKeyValueDecode(folderpath);

                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("v4 folderpath:" + folderpath);
                        }
                    }
                    catch { }
                    string encodedFolderPath = ALVORIAUrlPathEncode(folderpath.Replace("%2520", "%20"), true, true);
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("encodedFolderPath: " + encodedFolderPath);
                    }

                    string requestDigest = string.Empty;
                    // Same library lookup as in the status check; webUrl is made absolute below if
                    // it lacks the server prefix.
                    this.GetDocLibRelativeUrlShell(filepath, folderpath, inSPServer, out requestDigest, out webUrl, debugger);

                    if (!System.StringExtensions.StartsWithUrl(webUrl, inSPServer, default(Guid?)))
                        webUrl = inSPServer + webUrl;

                    // As above, a path without '/' throws here and the exception is wrapped by the
                    // catch at the end of this block.
                    string sRelativeFolderPath = inRelativeFolderAndFileName.Substring(0, inRelativeFolderAndFileName.LastIndexOf("/"));
                    string response;
                    Exception innerException = null;
                    // A null or empty file URL skips the POST and the method ends with false.
                    string fileUrl = this.GetFolderUrlShell(inSPServer, inRelativeFolderAndFileName, inCredentials);
                    if (!string.IsNullOrEmpty(fileUrl))
                    {
                        // The endpoint is fileUrl followed by /checkout(); unlike the status check
                        // it is sent as a POST.
                        string checkOutEndPoint = fileUrl + string.Format("/checkout()", new object[] { });
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("checkOutEndPoint: " + checkOutEndPoint);
                        }
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("Starting REST Service Call");
                        }
                        try
                        {


                            // A throw from the POST is only traced by the catch at the end of this
                            // try, so the caller gets false with lastUploadError unchanged.
                            response = this.ExecuteRESTUrlShell(inSPServer, checkOutEndPoint, inCredentials, SupportedRESTCommands.POST, null);

                            // A null response leads to the final return false without touching
                            // lastUploadError.
                            if (response != null)
                            {
                                try
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information("REST Service Response");
                                        debugger.Information(response);
                                    }
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information("Returning true");
                                    }
                                    // Success is signalled only by this exact marker string from
                                    // ExecuteRESTUrlShell; any other non-null body is
                                    // treated as a refusal and replaces lastUploadError rather than appending
                                    // to it.
                                    if (response == "ALVORIA_SUCCESSFUL_OUTPUT")
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        lastUploadError = response;
                                        return false;
                                    }
                                }
                                catch (WebException we)
                                {
                                    // Same handling as in the status check: the error body is
                                    // appended after a blank line and the method falls through to
                                    // false.
                                    using (WebResponse webResponse = we.Response)
                                    {
                                        var errorResponse = (HttpWebResponse)webResponse;

                                        if (Debugger.DebuggingIsActive && debugger != null)
                                        {
                                            debugger.Information("HTTP Error Code: " + errorResponse.StatusCode);
                                        }

                                        using (Stream data = webResponse.GetResponseStream())
                                        using (var reader = new StreamReader(data))
                                        {
                                            string errorResponseText = reader.ReadToEnd();

                                            if (Debugger.DebuggingIsActive && debugger != null)
                                            {
                                                debugger.Information(errorResponseText);

                                            }
                                            lastUploadError += "\r\n\r\n" + errorResponseText;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Error("Error in CheckOutFileSharepointREST Sending REST message", ex);
                                    }
                                    // Appends after a blank line, with any inner exception's
                                    // message following directly.
                                    lastUploadError += "\r\n\r\nError in CheckOutFileSharepointREST:" + ex.Message;
                                    if (ex.InnerException != null) { lastUploadError += "inner exception: " + ex.InnerException.Message; }
                                    if (innerException == null)
                                        innerException = ex;
                                    else
                                        innerException = new Exception(ex.Message, innerException);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Traces only, so this failure leaves no text in lastUploadError.
                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                debugger.Error("Error in CheckOutFileSharepointREST Sending REST message", ex);
                            }
                        }

                    }

                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Error("Error in CheckOutFileSharepointREST", ex);
                    }
                    // Wraps with _Message and keeps the original exception as InnerException.
                    throw new Exception("Error in CheckOutFileSharepointREST:" + _Message, ex);
                }
                // A false result here follows a missing file URL, a null response or a failed
                // POST; a refused checkout has already returned false above.
                return (false);
            }
            catch (Exception ex)
            {
                // Rethrows the same exception object, with its stack trace restarted at this
                // method.
                throw ex;
            }
            finally
            {
                // Runs on every exit, the early null return included, and closes the member trace
                // opened at the start.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }
        #endregion
    }
}
