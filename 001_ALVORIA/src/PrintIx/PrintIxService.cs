/*
 * Client for the print service's REST API. It holds the client credentials and builds requests,
 * either against a fixed endpoint or against absolute links that the API returns. It attaches a
 * bearer token from a lazily created PrintixAuth and sends each request through one static
 * HttpClient with up to three attempts. The API root, the printer list of all tenants and the
 * printer wrappers are loaded on first use and then cached for the life of the instance.
 * PrintIxPrinter calls back into CallService for its job calls, so all traffic runs through
 * CallService, CallWebServiceWithRetry and CallWebService in that order.
 */
using PrintIx.JSON;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;

using static ALVORIA.CrmDataProvider.PerfectCoding.Debugger;

namespace PrintIx
{

    public class PrintIxService
    {
        /// <summary>
        /// Static, so every service instance and both static call methods share one client;
        /// assigning _httpClient replaces it for all of them.
        /// </summary>
        private static HttpClient httpClient = new HttpClient();
        public static HttpClient _httpClient { get { return httpClient; } set { httpClient = value; } }
        /// <summary>
        /// Base for every relative path; BuildRequest uses it when no override URL is given.
        /// </summary>
        public String PrintIxEndpoint { get { return "https://api.printix.net/"; } }
        /// <summary>
        /// Created by the first GetAuth call and reused afterwards.
        /// </summary>
        private PrintixAuth auth;

        /// <summary>
        /// When this is not Guid.Empty, CallWebService opens a plugin debugger keyed by it, even
        /// while DebuggingIsActive is false.
        /// </summary>
        private Guid _ExternalDebuggerGuid;
        public Guid ExternalDebuggerGuid { get { return _ExternalDebuggerGuid; } }
        private void ExternalDebuggerGuid_Set(Guid value) { this._ExternalDebuggerGuid = value; }

        private IDebugger debugger;

        /// <summary>
        /// Client id and secret are set only in the constructor and are read only when GetAuth
        /// creates the auth object.
        /// </summary>
        private string _printixClientID;

        private string printixClientID_Get()
        {
            return this._printixClientID;
        }

        private void printixClientID_Set(string value)
        {
            this._printixClientID = value;
        }

        private string _printixClientSecret;

        private string printixClientSecret_Get()
        {
            return this._printixClientSecret;
        }

        private void printixClientSecret_Set(string value)
        {
            this._printixClientSecret = value;
        }

        PrintixAuth GetAuth()
        {
            // An existing auth gets DropExpiredToken before it is reused; a new one is built only the first
            // time.
            if (auth != null)
                auth.DropExpiredToken();
            if (auth == null)
            {
                // The credentials are read only here, when the auth object is first created.
                auth = new PrintixAuth(this, this.printixClientID_Get(), this.printixClientSecret_Get());
            }
            return auth;
        }

        /// <summary>
        /// BuildRequest's factory reads this on every attempt, so each request gets the token as
        /// GetAuth has it at that moment.
        /// </summary>
        public string AccessToken { get { return this.GetAuth().AccessToken; } }

        JSONPrintIxRoot _Root = null;
        public JSONPrintIxRoot Root
        {
            get
            {
                // A failed call throws before the assignment, so _Root stays null and the next
                // read tries again.
                if (this._Root == null)
                {
                    // An empty path becomes the endpoint with a single trailing slash.
                    this._Root = CallService<JSONPrintIxRoot>(string.Empty);
                }
                return this._Root;
            }
        }


        List<PrintIxPrinter> _Printers;

        public List<PrintIxPrinter> Printers
        {
            get
            {
                if (_Printers == null)
                {
                    // A null collection becomes an empty list. The list is built once, so printers
                    // added on the service later do not appear.
                    _Printers = (GetPrinterCollection()?.Printers ?? Enumerable.Empty<JSONPrintIxPrinter>()).Select(m => CreatePrinter(m)).ToList();
                }
                return _Printers;
            }
        }

        /// <summary>
        /// Loads the printers of every tenant of the root, page by page, tags each printer with its
        /// tenant and merges them into one collection. The result is null when the root has no
        /// tenants.
        /// </summary>
        JSONPrintIxPrinterCollection GetPrinterCollection()
        {
            JSONPrintIxPrinterCollection c = null;
            JSONPrintIxPrinterCollection result = null;
            foreach (KeyValuePair<string, PrintIxTenant> t in this.Root.PrintTenantsCollection)
            {
                //Get First page
                c = CallService<JSONPrintIxPrinterCollection>(t.Value.TenantPath + "/printers");
                // Paging treats Page.Number as zero-based. For example, with Number 0 and
                // TotalPages 3, v runs 1 and 2, so the loop loads two more pages.
                int v = c.Page.Number + 1;
                string nextHref = c.Links?.Next?.Href;
                //get other pages
                while (v < c.Page.TotalPages)
                {
                    // The next link of the most recently loaded page is requested.
                    var inner = CallService<JSONPrintIxPrinterCollection>(nextHref);
                    nextHref = inner.Links?.Next?.Href;
                    // Union keeps the order and drops printers that are equal under the type's
                    // equality.
                    c.Printers = c.Printers.Union(inner.Printers).ToList();
                    v++;
                }
                foreach (var printer in c.Printers)
                {
                    // The tenant is attached after paging, so printers from every page get it.
                    printer.Tenant = t.Value;
                }
                // The first tenant's collection object becomes the result, and the printers of
                // later tenants are appended to it.
                if (result == null)
                    result = c;
                else
                    result.Printers = result.Printers.Concat(c.Printers).ToList();
            }
            return result;

        }

        public PrintIxPrinter this[string inPrinterUniqueName]
        {
            get
            {
                // Exact, case-sensitive match on UniqueName; returns null when no printer matches.
                return this.Printers.Where(m => m.UniqueName == inPrinterUniqueName).FirstOrDefault();
            }
        }

        public IEnumerable<PrintIxPrinter> FindPrinter(string inNamePattern)
        {
            // Ordinal, case-sensitive substring match on the display name; an empty pattern
            // matches every printer.
            return this.Printers.Where(m => m.Name.Contains(inNamePattern));
        }

        /// <summary>
        /// Builds a request factory, sends it with retries and returns the response text converted
        /// to T. The conversion goes through dynamic, so T must be string or convertible from
        /// string at run time. A failure throws an Exception whose message is the last error text,
        /// which can be null.
        /// </summary>
        internal T CallService<T>(String inPathQuery, string inQuery = null, HttpMethod inMethod = null, MemoryStream inContent = null, string inURLOverride = null, Action<HttpRequestMessage> outMessageParameters = null, bool inIncludeAuthentication = true)
        {
            var result = CallWebServiceWithRetry(BuildRequest(inPathQuery, inQuery, inURLOverride, inMethod, inIncludeAuthentication), this.ExternalDebuggerGuid, inContent, false, this.debugger, outMessageParameters);
            if (result.Item1)
                return (T)(dynamic)result.Item2;
            else
                throw new Exception(result.Item2);
        }
        /// <summary>
        /// Runs up to three attempts, with a one-second sleep after each failed one, including the
        /// third. Three failures therefore take about three seconds and return false with the
        /// collected message. The first success returns at once.
        /// </summary>
        internal static Tuple<bool, string> CallWebServiceWithRetry(Func<HttpRequestMessage> inMessage, Guid inExternalDebuggerGuid, MemoryStream inContent = null, bool inResultOnlyAsString = false, IDebugger inDebugger = null, Action<HttpRequestMessage> outMessageParameters = null)
        {
            Tuple<bool, string> result;
            MemoryStream cloneStream = null;
            int count = 0;
            string lastMessage = null;

            // Reading Length on a closed MemoryStream throws ObjectDisposedException here, before
            // any attempt is made.
            if (inContent != null)
                _ = inContent.Length;
            //Sometimes a timeout failure occurs. In that case try it 3 times if it the webservice fails
            while (count < 3)
            {
                try
                {
                    if (inContent == null)
                    {
                        cloneStream = null;
                    }
                    else
                    {
                        // Each attempt gets its own copy of the bytes, so a consumed or disposed
                        // copy does not affect the next attempt.
                        cloneStream = new MemoryStream(inContent.ToArray());
                        cloneStream.Position = inContent.Position;
                    }
                    // The factory is invoked again for each attempt because an HttpRequestMessage
                    // cannot be sent twice.
                    result = CallWebService(inMessage.Invoke(), inExternalDebuggerGuid, cloneStream, inResultOnlyAsString, inDebugger, outMessageParameters);
                    if (result.Item1)
                    {
                        return result;
                    }
                    else
                    {
                        // An HTTP error body replaces the earlier message; a null message
                        // (transport failure or result-only mode) keeps the earlier one.
                        lastMessage = result.Item2 ?? lastMessage;
                        count++;
                    }
                }
                catch (Exception ex)
                {
                    // Exception messages are appended to whatever text is already there rather
                    // than replacing it.
                    lastMessage += ex.Message;
                    count++;
                }
                //wait a bit
                System.Threading.Thread.Sleep(1000);
            }
            //Return only if it runs 3 times
            return new Tuple<bool, string>(false, lastMessage);
        }
        /// <summary>
        /// Sends one request and returns (true, body) for a status below 400, including redirects.
        /// For any other status it returns (false, body), or (false, null) in result-only mode.
        /// Failures inside the send, such as timeouts or connection errors, are caught and return
        /// (false, null), so they reach the retry loop as a plain failure.
        /// </summary>
        internal static Tuple<bool, string> CallWebService(HttpRequestMessage inMessage, Guid inExternalDebuggerGuid, MemoryStream inContent = null, bool inResultOnlyAsString = false, IDebugger inDebugger = null, Action<HttpRequestMessage> outMessageParameters = null)
        {
            Tuple<bool, string> result;
            IDebugger myDebugger = null;
            // With an external debugger GUID a debugger is always set up. Without one, it is set
            // up only while debugging is active. A debugger passed in takes precedence in both
            // cases.
            if (inExternalDebuggerGuid != Guid.Empty)
            {
                myDebugger = inDebugger ?? PluginDebugger(inExternalDebuggerGuid).StartMemberDebugging(MethodBase.GetCurrentMethod().Name);
            }
            else
            {
                if (DebuggingIsActive)
                    myDebugger = inDebugger ?? UserDebugger.StartMemberDebugging(MethodBase.GetCurrentMethod().Name);
            }
            try
            {
                if (DebuggingIsActive && myDebugger is not null)
                    myDebugger.Information("Start calling Webservice " + inMessage?.Method + " : " + inMessage?.RequestUri);

                try
                {
                    if (inContent is not null)
                    {
                        // The whole buffer is sent whatever the stream's position, and it is
                        // labelled application/json.
                        inMessage.Content = new ByteArrayContent(inContent.ToArray(), 0, (int)inContent.Length);
                        inMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    }
                    // The callback runs after the body is set, so it can change both request and
                    // content headers.
                    if (outMessageParameters != null)
                        outMessageParameters(inMessage);
                    // Blocks on the asynchronous send; its exceptions arrive wrapped in an
                    // AggregateException and are caught below.
                    var response = _httpClient.SendAsync(inMessage).Result;

                    if (response.StatusCode < System.Net.HttpStatusCode.BadRequest)
                    {
                        var message = response.Content.ReadAsStringAsync().Result;
                        if (DebuggingIsActive && myDebugger is not null)
                            myDebugger.Information("Sucessful webservice call. Result length = " + (message?.Length));
                        result = new Tuple<bool, string>(true, message);
                    }
                    else
                    {
                        if (!inResultOnlyAsString)
                        {
                            var message = (response.Content.ReadAsStringAsync().Result);
                            if (DebuggingIsActive && myDebugger is not null)
                                myDebugger.Information("Failure in webservice destination : " + message);
                            result = new Tuple<bool, string>(false, message);
                        }
                        else
                            result = new Tuple<bool, string>(false, null);
                    }
                }
                catch (Exception ex)
                {
                    if (DebuggingIsActive && myDebugger is not null)
                        myDebugger.Information("Failure in webservice destination : " + ex.Message);
                    result = new Tuple<bool, string>(false, null);
                }
                return result;


            }
            catch (Exception ex)
            {
                // Reached only by failures outside the inner try, such as logging before the send;
                // these are logged and rethrown.
                if (DebuggingIsActive && myDebugger is not null)
                    myDebugger.Error("Error calling webservice", ex);
                throw;
            }

            finally
            {
                // Closes the debugging scope on every path, including the rethrow.
                if (DebuggingIsActive && myDebugger is not null)
                    myDebugger.StopMemberDebugging();
            }


        }
        /// <summary>
        /// Returns a factory rather than a message, so each retry builds a fresh request and reads
        /// the access token again.
        /// </summary>
        private Func<HttpRequestMessage> BuildRequest(string inPathQuery, string inQuery, string inURLOverride, HttpMethod inMethod, bool includeAuthentication)
        {
            return () =>
            {

                var url = string.Empty;
                Uri testurl = null;
                // Example of a relative path: "tenant/printers/" with query "?page=1" becomes the
                // endpoint, "/tenant/printers" and "?page=1".
                if (!Uri.TryCreate(inPathQuery, UriKind.Absolute, out testurl))
                {
                    url =
                        //Inserting URLOverride
                        (inURLOverride ?? this.PrintIxEndpoint).TrimEnd('/') +
                        //Inserting slash between Base- and path and trim potential slashes at the end of path 
                        '/' + inPathQuery.Trim('/', '?') +
                        //Appending query
                        (string.IsNullOrEmpty(inQuery) ? string.Empty : '?' + inQuery.TrimStart('?'));
                }
                else
                {
                    // Absolute links returned by the API are kept as they are, apart from trimming
                    // leading and trailing '/' and '?'.
                    url =
                        //takeover of inPathQuery without any changes
                        inPathQuery.Trim('/', '?') +
                        //Appending query
                        (string.IsNullOrEmpty(inQuery) ? string.Empty : '?' + inQuery.TrimStart('?'));
                }

                // Without an explicit method the request is a GET.
                var message = new HttpRequestMessage(inMethod ?? HttpMethod.Get, url);
                if (includeAuthentication)
                {
                    // Reading AccessToken here runs GetAuth, so the auth object is created on the
                    // first authenticated request.
                    message.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", this.AccessToken);
                }
                return message;
            };
        }

        private PrintIxPrinter CreatePrinter(JSONPrintIxPrinter inPrinter)
        {
            return new PrintIxPrinter(inPrinter, this);
        }

        /// <summary>
        /// Creates a new instance of <see cref="PrintIxService"/>
        /// </summary>
        /// <param name="inClientId"></param>
        /// <param name="inSecret"></param>
        public PrintIxService(string inClientId, string inSecret)
        {

            // Only stores the credentials; no web call is made until a property or method needs
            // one.
            this.printixClientID_Set(inClientId);
            this.printixClientSecret_Set(inSecret);


        }
    }
}
