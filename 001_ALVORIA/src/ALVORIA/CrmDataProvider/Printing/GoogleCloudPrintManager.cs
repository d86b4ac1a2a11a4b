/*
 * Sends authenticated POST requests to the Google Cloud Print endpoints and keeps a cache of the
 * printers that a search returns for the current user. Each request goes through one of two
 * ServerExec overloads: a multipart/form-data builder used for print jobs, and a form-urlencoded
 * one used for searches, printer lookups and "post=" bodies. Both send a Bearer token and return
 * the response body, string.Empty after a caught request error, or null when the outer handler
 * catches an error and ThrowOnException is off. Search results are parsed by ServerExec<T> into
 * CloudPrinters and wrapped in GoogleCloudPrinter objects; the shared Instance holds the cache,
 * which the UserName setter and ResetPrinterCache clear.
 */
using ALVORIA.CrmDataProvider.Printing.GoogleCloud;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Diagnostics;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;
using CrmDataProvider.GoogleCloudPrinting.GoogleCloud;
using System.Net.Http;

using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.Printing
{
    public class GoogleCloudPrintManager
    {
        /// <summary>
        /// Builds one multipart part per entry of inRequestProperties, in dictionary order, with
        /// string values as text parts and a byte[] value as the binary payload, then posts the
        /// body to url.
        /// </summary>
        [MethodName("ExecuteCloudPrintingRequest")]
        internal string ServerExec(string token, string url,
            Dictionary<string, object> inRequestProperties,
            string separator)
        {
            // debugger stays null unless debugging is active, so every later use checks both
            // DebuggingIsActive and debugger != null.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
                debugger = Debugger.UserDebugger.StartMemberDebugging("ServerExec");

            // result is the text the finally block hands to StopMemberDebugging.
            var result = string.Empty;
            object resultObject = null;
            try
            {

                var NewLine = "\r\n";


                // A new GUID per request is the boundary, used in every part separator and in the
                // Content-Type header.
                var boundary = Guid.NewGuid().ToString();
                // {1} is always filled with null, which string.Format renders as empty, so each
                // header line ends right after the quoted name.
                var contentDispotition = "Content-Disposition: form-data; name=\"{0}\"{1}";

                try
                {
                    var request = (HttpWebRequest)(WebRequest.Create(url));
                    request.Method = "POST";
                    byte[] bc = null;


                    byte[] responseBytes = null;

                    // Text before the binary payload goes into oassembly and text after it into
                    // odataassembly; currentassembly points at the one being filled, so the body
                    // comes out as text, raw bytes, text.
                    var oassembly = new StringBuilder();
                    var odataassembly = new StringBuilder();
                    var currentassembly = oassembly;


                    foreach (var i in inRequestProperties)
                    {
                        currentassembly.AppendLine("--" + boundary);

                        // Parts whose key matches "ticket" by Like get an extra JSON content type
                        // line, followed by the caller's separator.
                        if (i.Key.Like("ticket"))
                        {
                            currentassembly.AppendLine(string.Format(contentDispotition, i.Key, null));
                            currentassembly.AppendLine("Content-Type:application/json;charset=utf-8" + separator);
                        }
                        else
                            currentassembly.AppendLine(string.Format(contentDispotition, i.Key, null));

                        // The blank line ends the part headers, as the multipart format requires.
                        currentassembly.AppendLine();


                        // From the byte[] entry on, text goes into odataassembly, starting with
                        // the line break that ends the binary content. With several byte[] entries
                        // only the last array is sent.
                        if (i.Value is byte[])
                        {
                            responseBytes = (byte[])i.Value;
                            currentassembly = odataassembly;
                            currentassembly.AppendLine();
                        }
                        else
                            currentassembly.AppendLine((string)i.Value);

                    }
                    // Closing delimiter; the trailing "--" marks the end of the last part.
                    currentassembly.AppendLine("--" + boundary + "--");

                    MemoryStream

                        stream = new MemoryStream();
                    // Length is a character count, which equals the byte count because ASCII
                    // writes one byte per character, turning non-ASCII characters into '?'.
                    stream.Write(Encoding.ASCII.GetBytes(oassembly.ToString()), 0,
                        oassembly.Length);
                    // With no byte[] entry responseBytes is null, Write throws
                    // ArgumentNullException, and the generic catch below turns that into a
                    // string.Empty result.
                    stream.Write(responseBytes, 0,
                        responseBytes.Length);
                    stream.Write(Encoding.ASCII.GetBytes(odataassembly.ToString()), 0,
                        odataassembly.Length);
                    stream.Seek(0, SeekOrigin.Begin);


                    // Both overloads send this proxy header and the Bearer token on every request.
                    request.Headers.Add("X-CloudPrint-Proxy", "AK");
                    request.Headers.Add("Authorization", "Bearer " + token);
                    request.ContentType = "multipart/form-data; boundary=" + boundary + "";


                    // ContentLength is taken from the finished byte array and set before the
                    // request stream is opened.
                    bc = stream.ToArray();

                    if (bc != null)
                        request.ContentLength = bc.Length;
                    else
                        request.ContentLength = 0;

                    if (bc != null)
                    {
                        var reqStream = request.GetRequestStream();
                        reqStream.Write(bc, 0, bc.Length);
                        reqStream.Close();
                    }

                    // GetResponse throws WebException for HTTP error statuses, which the catch
                    // below handles.
                    var res = ((HttpWebResponse)request.GetResponse());
                    var sr = new StreamReader(res.GetResponseStream());
                    result = sr.ReadToEnd();
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("return: " + result);
                    Trace.WriteLine("return: " + result);
                    resultObject = (result);

                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        if (resultObject != null)
                            result = "return: " + resultObject.ToString();
                        else
                            result = "nothing";
                    }

                    // On success the raw response body is returned unchanged.
                    return (string)(resultObject);
                }
                catch (WebException ex)
                {
                    // The error body is read only to log it; any failure while reading it is
                    // ignored, and control falls through to the string.Empty return.
                    try
                    {
                        if (ex.Response != null)
                            using (HttpWebResponse webResponse = (HttpWebResponse)(ex.Response))
                            using (var r = new StreamReader(webResponse.GetResponseStream()))
                            {
                                var response = r.ReadToEnd();
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information("error:" + response);
                                Trace.WriteLine("error:" + response);
                            }
                    }
                    catch
                    {

                    }
                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("error:" + ex.Message);

                    Trace.WriteLine("error:" + ex.Message + "\n stack:" + ex.StackTrace);
                }
                // Reached only after one of the catches above, so a failed request yields
                // string.Empty, not null.
                resultObject = string.Empty;


                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    if (resultObject != null)
                        result = "return: " + resultObject.ToString();
                    else
                        result = "nothing";
                }
                return (string)(resultObject);
            }
            catch (Exception ex)
            {
                // Logs the exception and each inner exception down the chain, then rethrows or
                // returns null depending on Debugger.ThrowOnException.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);
                    Exception iex = ex.InnerException;
                    while (iex != null)
                    {
                        debugger.InnerError(iex);
                        iex = iex.InnerException;
                    }
                    debugger.LastException = ex;
                }
                if (Debugger.ThrowOnException)
                    throw ex;
                else
                {

                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        if (resultObject != null)
                            result = "return: null";
                        else
                            result = "error: : null";
                    }
                    return null;
                }
            }
            finally
            {

                // Runs on every exit, returns and rethrows included, closing the debugging scope
                // with result.
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.StopMemberDebugging(result);
            }
        }

        /// <summary>
        /// Posts json as an ASCII-encoded form-urlencoded body; json is passed by ref but never
        /// assigned here. Return values follow the multipart overload: body on success,
        /// string.Empty after a caught error, null from the outer catch.
        /// </summary>
        [MethodName("ExecuteCloudPrintingRequest")]
        internal string ServerExec(string token, string url, ref string json)

        {

            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
                debugger = Debugger.UserDebugger.StartMemberDebugging("ServerExec");
            string result = string.Empty;
            object returnobject = null;
            try
            {
                try
                {

                    var request = (HttpWebRequest)(WebRequest.Create(url));
                    request.Method = "POST";
                    byte[] byteArray = null;
                    // A null json leaves byteArray null, so the request goes out with
                    // ContentLength 0 and no body is written.
                    if (json != null)
                        byteArray = new ASCIIEncoding().GetBytes(json);
                    request.Headers.Add("X-CloudPrint-Proxy", "AK");
                    request.Headers.Add("Authorization", "Bearer " + token);
                    request.ContentType = "application/x-www-form-urlencoded";

                    if (byteArray != null)
                    {
                        request.ContentLength = byteArray.Length;
                    }
                    else
                        request.ContentLength = 0;
                    if (byteArray != null)
                    {
                        var reqStream = request.GetRequestStream();
                        reqStream.Write(byteArray, 0, byteArray.Length);
                        reqStream.Close();
                    }

                    // An HTTP error status surfaces here as WebException and ends in the catch
                    // below.
                    var res = ((HttpWebResponse)request.GetResponse());

                    var sr = new StreamReader(res.GetResponseStream());
                    var responseresult = sr.ReadToEnd();
                    if (Debugger.DebuggingIsActive)
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("return: " + responseresult);
                    Trace.WriteLine("return: " + responseresult);

                    returnobject = (responseresult);
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        if (returnobject != null)
                            result = "return: " + returnobject.ToString();
                        else
                            result = "nothing";
                    }
                    return (string)(returnobject);

                }
                catch (WebException wex)
                {
                    // Reads the error body only for logging; failures while reading it are
                    // swallowed.
                    try
                    {
                        if (wex.Response !=null)
                        using (HttpWebResponse webResponse = (HttpWebResponse)wex.Response)
                        using (var r = new StreamReader(webResponse.GetResponseStream()))
                        {
                            var response = r.ReadToEnd();
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("error:" + response);
                            Trace.WriteLine("error:" + response);
                        }
                    }
                    catch
                    {
                    }
                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("error:" + ex.Message);

                    Trace.WriteLine("error:" + ex.Message + "\n stack:" + ex.StackTrace);
                }
                // Only reached after a caught request error, giving callers an empty string rather
                // than null.
                returnobject = string.Empty;
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    if (returnobject != null)
                        result = "return: " + returnobject.ToString();
                    else
                        result = "nothing";
                }
                return (string)(returnobject);
            }
            catch (Exception ex)
            {
                // Same chain logging as the multipart overload, followed by a rethrow or a null
                // return.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);
                    Exception iex = ex.InnerException;
                    while (iex != null)
                    {
                        debugger.InnerError(iex);
                        iex = iex.InnerException;
                    }
                    debugger.LastException = ex;
                }
                if (Debugger.ThrowOnException)
                    throw ex;
                else
                {

                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        if (returnobject != null)
                            result = "return: null";
                        else
                            result = "error: : null";
                    }
                    return null;
                }
            }
            finally
            {

                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.StopMemberDebugging(result);
            }
        }


        /// <summary>
        /// Prefixes the body with "post=" and posts it as form content to url.
        /// </summary>
        /// <summary>
        /// Posts a print job (its parts in inTicket) for the user to the cloud print path given.
        /// </summary>
        /// <summary>
        /// The JSON description of one printer, capabilities included.
        /// </summary>
        public string GetPrinter(string inToken, string inPrinterId)
        {
            // The printer id is escaped into the query string and the request carries no body.
            return ServerExec(inToken, "https://www.google.com/cloudprint/printer?printerid=" + Uri.EscapeDataString(inPrinterId));
        }

        public string Print(string inUserName, string inPath, Dictionary<string, object> inTicket, string inSeparator)
        {
            // A fresh access token is fetched for inUserName on every call, and inPath is appended
            // to the cloudprint base address.
            return ServerExec(TokenManager.Instance.GetAccessToken(inUserName), "https://www.google.com/cloudprint" + inPath, inTicket, inSeparator);
        }

        internal string ServerExecPost(string token, string url, string post)
        {

            // The text becomes a single form field named post; it is appended as given, with no
            // URL encoding done here.
            var postContent = "post=" + post;
            return ServerExec(token, url, ref postContent);
        }
         

        private T ServerExec<T>(string url)
        {
            // url here carries the JSON text of a response; it is turned into UTF-16 bytes, which
            // DataContractJsonSerializer recognises, and read into T. A null or non-JSON string
            // makes GetBytes or ReadObject throw, and both callers catch that.
            var serializer = new DataContractJsonSerializer(typeof(T));
            var strm = new MemoryStream(Encoding.Unicode.GetBytes(url));
            return (T)serializer.ReadObject(strm);
        }
        /// <summary>
        /// volatile so that a thread reading instance outside the lock sees a fully constructed
        /// object.
        /// </summary>
        private static volatile GoogleCloudPrintManager instance;
        /// <summary>
        /// Lock object used only while creating the shared instance.
        /// </summary>
        private static object syncRoot = new Object();

        private string _UserName;
        public string UserName
        {
            get { return _UserName; }
            set
            {
                // Changing the user drops the cached printers so the next KnownPrinters read
                // searches again for the new user; setting the same name keeps the cache.
                if (_UserName != value)
                    _KnownPrintersList = null;
                _UserName = value;
            }
        }

        public static GoogleCloudPrintManager Instance
        {
            get
            {
                // Double-checked locking: the second null test inside the lock stops two threads
                // that both saw null from each creating an instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new GoogleCloudPrintManager();
                    }
                }

                return instance;
            }
        }

        private Dictionary<string, GoogleCloudPrinter> _KnownPrintersList;
        public Dictionary<string, GoogleCloudPrinter> KnownPrinters
        {
            get
            {
                // An empty cache counts as missing, so a search that found no printers, or failed,
                // is retried on every read.
                if (_KnownPrintersList == null || _KnownPrintersList.Count == 0)
                {
                    // GetKnownPrinters fills this dictionary; if it fails with anything but
                    // AuthorizationCodeRequiredException, the property returns it empty.
                    _KnownPrintersList = new Dictionary<string, GoogleCloudPrinter>();
                    GetKnownPrinters();
                }
                return _KnownPrintersList;
            }
        }
        public void ResetPrinterCache()
        {
            // The next KnownPrinters read rebuilds the list from a fresh search.
            _KnownPrintersList = null;
        }
        public GoogleCloudPrinter LoadUserPrinter(string inUserName, string inId)
        {
            try
            {
                // Only AuthorizationCodeRequiredException escapes this method; any other failure,
                // including a failed search that yields an empty body, ends in a null return.
                var token = TokenManager.Instance.GetAccessToken(inUserName);
                var result = ServerExec(token, "https://www.google.com/cloudprint/search");
                CloudPrinters printerList = ServerExec<CloudPrinters>(result);
                // The search result is scanned in order and the first printer whose id equals inId
                // is returned.
                if (printerList.success)
                    foreach (var printer in printerList.printers)
                    {
                        if (printer.id == inId)
                        {
                            // A second token is requested for the printer object rather than
                            // reusing the one used for the search.
                            return new GoogleCloudPrinter(TokenManager.Instance.GetAccessToken(inUserName), printer.name, printer.id, printer);
                        }
                    }
            }
            catch (TokenManager.AuthorizationCodeRequiredException)
            {
                throw;
            }
            catch (Exception ex)
            {

            }
            // Null when the search was unsuccessful, no printer matched inId, or an error was
            // caught.
            return null;
        }
        private void GetKnownPrinters()
        {
            try
            {
                // Uses the UserName property, so the list belongs to whichever user was set last.
                var token = TokenManager.Instance.GetAccessToken(UserName);
                var result = ServerExec(token, "https://www.google.com/cloudprint/search");
                CloudPrinters printerList = ServerExec<CloudPrinters>(result);
                var printers = new List<GoogleCloudPrinter>();
                if (printerList.success)
                {
                    foreach (var printer in printerList.printers)
                    {
                        printers.Add(new GoogleCloudPrinter(TokenManager.Instance.GetAccessToken(UserName), printer.name, printer.id, printer));

                    }
                    // Printers are sorted by Name before they are added to the dictionary.
                    printers = printers.OrderBy(p => p.Name).ToList();

                }
                // Recreates the dictionary when it is null, for instance after ResetPrinterCache
                // ran during the search.
                if (_KnownPrintersList == null)
                    _KnownPrintersList = new Dictionary<string, GoogleCloudPrinter>();
                foreach (var pr in printers)
                {
                    // Keys are printer ids; a repeated id makes Add throw, and the catch below
                    // swallows it, so the dictionary keeps the printers added before it.
                    _KnownPrintersList.Add(pr.Id, pr);
                }

            }
            catch (TokenManager.AuthorizationCodeRequiredException)
            {
                throw;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Sends the request with no body, using a null content through the ref overload.
        /// </summary>
        internal string ServerExec(string token, string url)
        {
            string content = null;
            return ServerExec(token, url, ref content);
        }
    }
}
