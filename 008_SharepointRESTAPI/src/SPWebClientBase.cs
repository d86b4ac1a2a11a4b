/*
 * Extends WebClient so that every SharePoint request gets the same setup and every response is
 * checked in one place. Callers set headers, cookies, credentials, a request digest and an
 * optional body stream on an instance. WebClient then calls GetWebRequest, which applies these
 * settings, tunnels MERGE and DELETE through POST, and writes the body. It then calls
 * GetWebResponse, which records a permanent redirect or, on a WebException, stores the error text
 * instead of letting the exception propagate. Derived classes plug in through OnExecuteWebRequest
 * and OnRetrieveWebRequest. Error and redirect state is reset on each request, so it describes
 * only the most recent one.
 */
using SharepointRESTAPI.Debugging;
using SharepointRESTAPI.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;

namespace SharepointRESTAPI
{
    public abstract class SPWebClientBase : System.Net.WebClient
    {
        /// <summary>
        /// Maps each data flavour to the header value used for Content-Type and Accept; All maps to
        /// an empty string, which GetWebRequest treats as sending no Accept header.
        /// </summary>
        private Dictionary<eDataFlavour, string> flavourDictionary = new Dictionary<eDataFlavour, string>()
        {
            { eDataFlavour.All, string.Empty  },
            { eDataFlavour.JSON, Constants.JSON_CONTENT_TYPE },
            { eDataFlavour.Application, Constants.ATOM_CONTENT_TYPE }
        };
        private string errorMessage;
        private string errorResult;
        private string accept;
        private bool allowRedirect;
        private bool redirected;
        private string redirectedTo;
        private string xRequestDigest;
        private CookieContainer cookies;
        private ICredentials requestCredentials;
        private bool enableFormsBase;
        public const string office365STS = "https://login.microsoftonline.com/extSTS.srf";
        /// <summary>
        /// Optional request body; GetWebRequest writes it for any method other than GET.
        /// </summary>
        private Stream requestContent;

        public enum eDataFlavour
        {
            All,
            JSON,
            Application
        }

        /// <summary>
        /// Sets only the content type flavour; Accept is left at All, so no Accept header is sent.
        /// </summary>
        public SPWebClientBase(eDataFlavour inDataFlavour, StringBuilder tracer = null, Stream inRequestContent = null)
            : this(inDataFlavour, eDataFlavour.All, tracer, inRequestContent)
        { }

        /// <summary>
        /// Content type defaults to the Application flavour and Accept to All; both are looked up
        /// in flavourDictionary.
        /// </summary>
        public SPWebClientBase(
            eDataFlavour inDataFlavourContentType = eDataFlavour.Application,
            eDataFlavour inDataFlavourAccepts = eDataFlavour.All,
            StringBuilder tracer = null,
            Stream inRequestContent = null)
        {
            RequestContent = inRequestContent;
            // User agent and content type go into the client's Headers collection through
            // SetHeader, while Accept is kept in a field and applied to each request in
            // GetWebRequest.
            UserAgent = Constants.USER_AGENT;
            ContentType = flavourDictionary[inDataFlavourContentType];
            Accept = flavourDictionary[inDataFlavourAccepts];
        }

        /// <summary>
        /// Reflection handles resolved once, when the type is initialised, by name and exact
        /// parameter types; GetMethod gives null when no public instance method matches.
        /// </summary>
        internal static MethodInfo SingleStringMethod = typeof(SPWebClientBase)
            .GetMethod("DownloadStringTask", BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(string) }, null);
        internal static MethodInfo SecondSingleStringMethod = typeof(SPWebClientBase)
            .GetMethod("DownloadFileTask", BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(string) }, null);
        internal static MethodInfo TwoStringMethod = typeof(SPWebClientBase)
            .GetMethod("DownloadDataTask", BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(string), typeof(string) }, null);
        internal static MethodInfo StringBytesMethod= typeof(SPWebClientBase)
            .GetMethod("UploadDataTask", BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(string), typeof(byte[]) }, null);
        /// <summary>
        /// Same name as StringBytesMethod; only the extra leading string parameter selects the
        /// other overload.
        /// </summary>
        internal static MethodInfo StringStringBytesMethod = typeof(SPWebClientBase)
            .GetMethod("UploadDataTask", BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(string), typeof(string), typeof(byte[]) }, null);

        #region Properties

        public string ErrorMessage { get => errorMessage; set => errorMessage = value; }
        public string ErrorResult { get => errorResult; set => errorResult = value; }
        public string Accept { get => accept; set => accept = value; }
        public bool AllowRedirect { get => allowRedirect; set => allowRedirect = value; }
        public bool Redirected { get => redirected; set => redirected = value; }
        public string RedirectedTo { get => redirectedTo; set => redirectedTo = value; }
        public string XRequestDigest { get => xRequestDigest; set => xRequestDigest = value; }
        public CookieContainer Cookies { get => cookies; set => cookies = value; }
        public ICredentials RequestCredentials { get => requestCredentials; set => requestCredentials = value; }
        public bool EnableFormsBase { get => enableFormsBase; set => enableFormsBase = value; }
        /// <summary>
        /// Stored in Headers rather than in a field, so reading it gives null until a value has
        /// been set.
        /// </summary>
        public string UserAgent
        {
            get
            {
                return GetHeader(Constants.REQUEST_HEADER_USER_AGENT);
            }
            set
            {
                SetHeader(Constants.REQUEST_HEADER_USER_AGENT, value);
            }
        }
        public string ContentType
        {
            get
            {
                return GetHeader(Constants.REQUEST_HEADER_CONTENT_TYPE);
            }
            set
            {
                SetHeader(Constants.REQUEST_HEADER_CONTENT_TYPE, value);
            }
        }

        public Stream RequestContent { get => requestContent; set => requestContent = value; }
        #endregion

        /// <summary>
        /// Replaces the value when the key is already listed in Headers and adds it otherwise, so
        /// setting the same key twice keeps one value instead of appending a second.
        /// </summary>
        public void SetHeader(string inKey, string inValue)
        {
            if (Headers.AllKeys.Contains(inKey))
            {
                Headers[inKey] = inValue;
                return;
            }
            Headers.Add(inKey, inValue);
        }

        /// <summary>
        /// Gives null for a header that has not been set.
        /// </summary>
        public string GetHeader(string inKey)
        {
            if (Headers.AllKeys.Contains(inKey))
            {
                return Headers[inKey];
            }
            return null;
        }

        /// <summary>
        /// WebClient calls this for each request it sends. It configures the HttpWebRequest from
        /// this instance's properties and, for methods other than GET, also writes RequestContent
        /// before returning the request.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address)
        {
            SPDebug hDbg = SPDebug.StartMemberDebugging(nameof(GetWebRequest));
            try
            {
                WebRequest webRequest = base.GetWebRequest(address);
                HttpWebRequest httpWebRequest = webRequest as HttpWebRequest;
                // Cleared here so error details from an earlier request do not carry over;
                // GetWebResponse fills them again on failure.
                ErrorMessage = null;
                ErrorResult = null;
                httpWebRequest.AllowWriteStreamBuffering = true;
                httpWebRequest.AllowAutoRedirect = AllowRedirect;
                // 60000 milliseconds, a one-minute timeout.
                httpWebRequest.Timeout = 60000;
                if (!string.IsNullOrEmpty(Accept))
                {
                    httpWebRequest.Accept = Accept;
                }
                httpWebRequest.KeepAlive = false;

                // The hook runs before the method rewrite below, so a derived class can set the
                // method to MERGE or DELETE and still have it sent as POST.
                OnExecuteWebRequest(webRequest);

                // MERGE is sent as POST with the method override header set to MERGE and the
                // IFMATCH header set to the match-all constant; each header is overwritten if
                // present so it appears once.
                if (webRequest.Method.Equals(Constants.BASE_WEB_METHOD_MERGE, StringComparison.OrdinalIgnoreCase))
                {
                    webRequest.Method = Constants.BASE_WEB_METHOD_POST;
                    if (webRequest.Headers.AllKeys.Contains(Constants.SP_HEADER_METHOD_OVERRIDE))
                    {
                        webRequest.Headers[Constants.SP_HEADER_METHOD_OVERRIDE] = Constants.BASE_WEB_METHOD_MERGE;
                    }
                    else
                    {
                        webRequest.Headers.Add(Constants.SP_HEADER_METHOD_OVERRIDE, Constants.BASE_WEB_METHOD_MERGE);
                    }
                    
                    if (webRequest.Headers.AllKeys.Contains(Constants.SP_HEADER_IFMATCH))
                    {
                        webRequest.Headers[Constants.SP_HEADER_IFMATCH] = Constants.SP_HEADER_IFMATCH_ALLMATCH;
                    }
                    else
                    {
                        webRequest.Headers.Add(Constants.SP_HEADER_IFMATCH, Constants.SP_HEADER_IFMATCH_ALLMATCH);
                    }
                }

                // DELETE is tunnelled the same way, with the override header naming DELETE.
                if (webRequest.Method.Equals(Constants.WEB_METHOD_DELETE, StringComparison.OrdinalIgnoreCase))
                {
                    webRequest.Method = Constants.BASE_WEB_METHOD_POST;
                    if (webRequest.Headers.AllKeys.Contains(Constants.SP_HEADER_METHOD_OVERRIDE))
                    {
                        webRequest.Headers[Constants.SP_HEADER_METHOD_OVERRIDE] = Constants.WEB_METHOD_DELETE;
                    }
                    else
                    {
                        webRequest.Headers.Add(Constants.SP_HEADER_METHOD_OVERRIDE, Constants.WEB_METHOD_DELETE);
                    }
                    if (webRequest.Headers.AllKeys.Contains(Constants.SP_HEADER_IFMATCH))
                    {
                        webRequest.Headers[Constants.SP_HEADER_IFMATCH] = Constants.SP_HEADER_IFMATCH_ALLMATCH;
                    }
                    else
                    {
                        webRequest.Headers.Add(Constants.SP_HEADER_IFMATCH, Constants.SP_HEADER_IFMATCH_ALLMATCH);
                    }
                }

                // MERGE and DELETE have just become POST, so they also receive the form digest
                // here; an empty digest adds nothing.
                if (webRequest.Method.Equals(Constants.BASE_WEB_METHOD_POST, StringComparison.OrdinalIgnoreCase)
                    || webRequest.Method.Equals(Constants.BASE_WEB_METHOD_PUT, StringComparison.OrdinalIgnoreCase))
                {
                    if (!string.IsNullOrEmpty(XRequestDigest))
                    {
                        if (webRequest.Headers.AllKeys.Contains(Constants.WEB_HEADER_REQUEST_FORMDIGEST))
                        {
                            webRequest.Headers[Constants.WEB_HEADER_REQUEST_FORMDIGEST] = XRequestDigest;
                        }
                        else
                        {
                            webRequest.Headers.Add(Constants.WEB_HEADER_REQUEST_FORMDIGEST, XRequestDigest);
                        }
                    }
                }


                // When forms-based mode is off the header is removed, so it is sent only while
                // EnableFormsBase is true.
                if (EnableFormsBase)
                {
                    if (webRequest.Headers.AllKeys.Contains(Constants.WEB_HEADER_REQUEST_FORMBASE))
                    {
                        webRequest.Headers[Constants.WEB_HEADER_REQUEST_FORMBASE] = Constants.WEB_HEADER_REQUEST_FORMBASE_VALUE;
                    }
                    else
                    {
                        webRequest.Headers.Add(Constants.WEB_HEADER_REQUEST_FORMBASE, Constants.WEB_HEADER_REQUEST_FORMBASE_VALUE);
                    }
                }
                else
                {
                    if (webRequest.Headers.AllKeys.Contains(Constants.WEB_HEADER_REQUEST_FORMBASE))
                    {
                        webRequest.Headers.Remove(Constants.WEB_HEADER_REQUEST_FORMBASE);
                    }
                }

                // Cookies and credentials are applied only when set, leaving the request defaults
                // otherwise.
                if (Cookies != null)
                {
                    httpWebRequest.CookieContainer = Cookies;
                }

                if (RequestCredentials != null)
                {
                    httpWebRequest.Credentials = RequestCredentials;
                }

                // A body is written for every method except GET whenever RequestContent is set.
                if (RequestContent != null && !webRequest.Method.Equals(WebRequestMethods.Http.Get, StringComparison.OrdinalIgnoreCase))
                {
                    // A seekable stream at or within one byte of its end is rewound first. With
                    // length 10, position 9 or 10 seeks back to 0, so a stream read by an earlier
                    // request is sent again.
                    if (RequestContent.CanSeek && RequestContent.Position >= RequestContent.Length - 1)
                    {
                        RequestContent.Seek(0, SeekOrigin.Begin);
                    }
                    // ContentLength is the full stream length, whatever the current position.
                    httpWebRequest.ContentLength = RequestContent.Length;
                    // Opening the request stream and copying here means the body is already
                    // written when WebClient receives the request.
                    using (var stream = httpWebRequest.GetRequestStream())
                        RequestContent.CopyTo(stream);
                }

                // Logs only while debugging is active. It lists the client's headers, leaving out
                // those whose names start with Auth and cutting other values with UpTo(20).
                if (hDbg != null)
                {
                    string sHeader = string.Empty;
                    foreach (var item in Headers.AllKeys)
                    {
                        if (item.StartsWith("Auth", StringComparison.OrdinalIgnoreCase)) { continue; }
                        sHeader += $"{item}:{Headers[item]?.UpTo(20)};";
                    }

                    hDbg.Notify($"\nSendWebRequest method: {webRequest.Method},\n" +
                                $"uri: {address},\n" +
                                $"accept: {Accept},\n" +
                                $"headers: {sHeader},\n" +
                                $"cookies: {Cookies != null},\n" +
                                $"Credentcials: {RequestCredentials != null}");
                }
                return webRequest;
            }
            finally
            {
                hDbg?.Stop();
            }
        }

        /// <summary>
        /// WebClient calls this to obtain the response. Redirect state is reset first, and a
        /// WebException is turned into stored error text and a null result.
        /// </summary>
        protected override WebResponse GetWebResponse(WebRequest request)
        {
            SPDebug hDbg = SPDebug.StartMemberDebugging(nameof(this.GetWebResponse));
            try
            {
                Redirected = false;
                RedirectedTo = null;
                try
                {
                    // hDbg and Filter may both return null, which the conditional calls handle.
                    hDbg?.Filter(SPDebug.eMsg.INF)?.Notify("SendWebRequest Async to " + request.RequestUri.ToString());
                    WebResponse ret = base.GetWebResponse(request);
                    HttpWebResponse webResponse = ret as HttpWebResponse;

                    if (webResponse != null)
                    {
                        hDbg?.Filter(SPDebug.eMsg.INF)?.Notify("Response status: " + webResponse.StatusCode);
                        // A 301 response records its Location header and returns at once, so
                        // OnRetrieveWebRequest is not called for it.
                        if (webResponse.StatusCode == HttpStatusCode.MovedPermanently)
                        {
                            Redirected = true;
                            RedirectedTo = webResponse.Headers[Constants.RESPONSE_HEADER_LOCATION];
                            hDbg?.Filter(SPDebug.eMsg.INF)?.Notify("Moved permanently received and redirected to :" + webResponse.Headers[Constants.RESPONSE_HEADER_LOCATION]);
                            return ret;
                        }
                    }

                    // Reached only for responses that were not a 301.
                    OnRetrieveWebRequest(ret);

                    return ret;
                }
                catch (WebException we)
                {
                    // ErrorMessage starts with the exception message. When the failed response is
                    // HTTP, the response body is appended on a new line and is also kept alone in
                    // ErrorResult.
                    ErrorMessage = we.Message;
                    // The error response is disposed after reading; when it is null or not HTTP,
                    // only the exception message is kept.
                    using (var errorResponse = we.Response)
                    {
                        if (errorResponse is HttpWebResponse webResponse)
                        {
                            using (Stream stream = webResponse.GetResponseStream())
                            {
                                using (var reader = new StreamReader(stream))
                                {
                                    ErrorResult = reader.ReadToEnd();
                                    ErrorMessage += Environment.NewLine + ErrorResult;
                                    hDbg?.Filter(SPDebug.eMsg.ERR)?.Error(ErrorResult,we);
                                }
                            }
                        }
                        else
                        {
                            hDbg?.Filter(SPDebug.eMsg.ERR)?.Error("Response result is not supported. Still going to throw." ,we);
                        }
                    }
                }

                // Reached only after a WebException, which is not rethrown; callers find the
                // failure in ErrorMessage and ErrorResult. Other exception types propagate.
                return null;
            }
            finally
            {
                hDbg?.Stop();
            }
        }

        /// <summary>
        /// Called from GetWebRequest after the standard settings and before method tunnelling,
        /// header and body handling.
        /// </summary>
        protected abstract void OnExecuteWebRequest(WebRequest reqest);
        /// <summary>
        /// Called from GetWebResponse with each response that was not a 301.
        /// </summary>
        protected abstract void OnRetrieveWebRequest(WebResponse reqest);
    }
}
