/*
 * Builds and signs HTTP requests against an Azure Blob Storage account. It works either through a
 * SAS URI, whose query is appended to every URL, or through an account key used for Shared Key
 * signing. Each request builder resolves the URL with ApiEndPoint, adds the date and version
 * headers and any caller headers, and then calls SignRequest before writing the body, so every
 * header is in place when the signature is computed. SignRequest builds the string to sign from
 * selected headers, GetCanonicalizedHeaders and GetCanonicalizedResource. The static Retry helpers
 * rerun a delegate after a failure, pausing a fixed time between attempts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace ALVORIA.BlobManagement
{
    /// <summary>
    /// Represent a typical Windows Azure Storage Blob connection. That mean may want throw a System.Uri, a storage account 
    /// think is composed of four parts:
    /// http
    /// account name
    /// container name
    /// credentials token
    /// </summary>
    public class AzureBlobConnectionREST
    {
        /// <summary>
        /// Trace message delegate
        /// </summary>
        /// <param name="inMethod">method initiating trace</param>
        /// <param name="inMessage">trace message</param>
        public delegate void TraceDelegate(string inMethod, string inMessage);

        /// <summary>
        /// Connect to Azure using an SAS Uri
        /// </summary>
        /// <param name="inSASUri">SAS URI</param>
        public AzureBlobConnectionREST(Uri inSASUri)
        {
            var url = inSASUri.GetLeftPart(UriPartial.Authority).Split('.').First().Substring(inSASUri.GetLeftPart(UriPartial.Scheme).Length);

            // The segments of "/data/file.txt" are "/", "data/" and "file.txt", so this picks
            // "data/". The trailing slash is kept when more segments follow and is absent for a
            // bare "/data". A URI with no path throws InvalidOperationException from First.
            var container = inSASUri.Segments.Skip(1).First();

            // Uri.Query keeps the leading "?", as in "?sv=...&sig=...". absAccountKey stays null
            // on this path, so SignRequest adds no Authorization header and the query token alone
            // authorises each request.
            var sasKey = inSASUri.Query;

            ABSAccountName = url;
            ABSSasKey = sasKey;
            ABSDefaultContainer = container;
        }


        /// <summary>
        /// Connect to Azure using an account name and valid credentials
        /// </summary>
        /// <param name="inABSAccountName">ABS Endpoint assuming HTTPS</param>
        /// <param name="inABSAccountKey">ABS primary or secondary access account </param>
        /// <param name="inABSDefaultContainer">Default container, if any</param>
        public AzureBlobConnectionREST(string inABSAccountName, string inABSAccountKey, string inABSDefaultContainer)
        {
            ABSAccountName = inABSAccountName;
            // The account key is kept out of the URL and used only to sign each request.
            ABSSasKey = string.Empty;
            // A null key turns signing off in SignRequest, just as the SAS constructor does. Any
            // other key must be Base64, since SignRequest decodes it on every request rather than
            // here.
            absAccountKey = inABSAccountKey;
            ABSDefaultContainer = inABSDefaultContainer;
        }

        /// <summary>
        /// Account key used to sign requests, if any
        /// </summary>
        private readonly string absAccountKey;

        /// <summary>
        /// Raised by Trace with the caller's method name and message; with no subscribers, tracing
        /// does nothing.
        /// </summary>
        public event TraceDelegate OnTrace;
        /// <summary>
        /// last exception retured by the service
        /// </summary>
        public string LastExceptionText { get; set; }

        /// <summary>
        /// Trace method messages
        /// </summary>
        /// <param name="inMethod"></param>
        /// <param name="inMessage"></param>
        protected void Trace(string inMethod, string inMessage)
        {
            if (OnTrace != null)
            {
                OnTrace(inMethod, inMessage);
            }
        }
        /// <summary>
        /// Get storage endpoint
        /// </summary>
        public string EndPoint
        {
            // The account name goes into the host unchanged, so it must be the bare name and not a
            // full host or URL.
            get { return string.Format("https://{0}.blob.core.windows.net", ABSAccountName); }
        }

        /// <summary>
        /// Table Storage uses multiple endpoints to store files
        /// </summary>
        protected bool IsTableStorage { get; set; }
        /// <summary>
        /// Get access token
        /// </summary>

        public string ABSSasKey { get; internal set; }
        /// <summary>
        /// Get account Name
        /// </summary>
        public string ABSAccountName { get; internal set; }
        /// <summary>
        /// default container name
        /// </summary>
        public string ABSDefaultContainer { get; set; }

        /// <summary>
        /// Get the standardized endpoint 
        /// </summary>
        /// <param name="resource">Resource Endpoint</param>
        /// <returns>full request URL including the access key</returns>
        public string ApiEndPoint(string resource)
        {
            // Normalises the token to start with "?"; with no token the resource is used as is.
            if (string.IsNullOrEmpty(ABSSasKey))
                return EndPoint + resource;
            var sasKey = ABSSasKey;
            if (sasKey.Length == 0 || sasKey[0] != '?')
                sasKey = "?" + sasKey;

            // A resource that already has a query, such as "/c?restype=container&comp=list", gets
            // the token joined with "&", giving "...?restype=container&comp=list&sv=...". A null
            // resource counts as having no query and yields the bare endpoint plus the token.
            if ((resource ?? string.Empty).Contains("?"))
                return EndPoint + resource + sasKey.Replace('?', '&');

            return EndPoint + resource + sasKey;
        }
        /// <summary>
        /// Craft a request object
        /// </summary>
        /// <param name="method">POST, GET, DELETE</param>
        /// <param name="resource">the container</param>
        /// <param name="requestBody">request body, sent as UTF-8 text</param>
        /// <param name="headers">additional request headers</param>
        /// <param name="ifMatch">not used</param>
        /// <param name="md5">not used</param>
        /// <returns></returns>
        public HttpWebRequest CreateRestRequestStringBuilder(string method, string resource, object requestBody, SortedList<string, string> headers = null, string ifMatch = "", string md5 = "")
        {
            HttpWebRequest request;
            DateTime now;

            Trace(nameof(CreateRestRequest), nameof(ApiEndPoint) + ": " + ApiEndPoint(resource));

            // The result is null only when the as-cast fails, that is when WebRequest.Create does
            // not return an HttpWebRequest.
            if ((request = WebRequest.Create(ApiEndPoint(resource)) as HttpWebRequest) != null)
            {
                request.Method = method;
                // The date is formatted as RFC 1123 with the invariant culture. It is covered by
                // the signature through the canonicalized x-ms- headers, which is why the Date
                // slot in SignRequest stays empty.
                request.Headers.Add("x-ms-date", (now = DateTime.UtcNow).ToString("R", CultureInfo.InvariantCulture));
                request.Headers.Add("x-ms-version", "2017-11-09");
                if (IsTableStorage)
                {
                    request.ContentType = "application/atom+xml";
                    request.Headers.Add("MaxDataServiceVersion", "3.0;NetFx");
                    request.Headers.Add("DataServiceVersion", "3.0;NetFx");
                }
                // Caller headers are added in the SortedList's key order, after the fixed headers
                // and before signing, so any x-ms- header among them is signed too.
                if (headers != null)
                {
                    // Add more headers to request
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        request.Headers.Add(header.Key, header.Value);
                    }
                }

                // Add body to request
                if (requestBody == null)
                    SignRequest(request, 0);
                // Content-Encoding is added before SignRequest so the signature covers it. Signing
                // comes before GetRequestStream because HttpWebRequest refuses header changes once
                // the request stream is open.
                if (requestBody != null)
                {
                    Trace(nameof(CreateRestRequest), "enter: adding body");
                    request.Headers.Add("Content-Encoding", "UTF-8");
                    // The body object must be a string; any other type throws InvalidCastException
                    // here, after the headers have already been set.
                    byte[] buffer = Encoding.UTF8.GetBytes((string)requestBody);
                    SignRequest(request, buffer.Length);
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(buffer, 0, buffer.Length);
                    }
                    Trace(nameof(CreateRestRequest), $"Added {buffer.Length} bytes to Body, exit");
                }
                Trace(nameof(CreateRestRequest), "exit: returning");
                return request;
            }

            // Returns null instead of throwing, so callers must check the result before calling
            // GetResponse.
            Trace(nameof(CreateRestRequest), "exit: returning NULL from (WebRequest.Create(url))");
            return null;
        }

        /// <summary>
        /// This function has been enhanced to support block blob upload
        /// </summary>
        /// <param name="method">POST, GET, DELETE</param>
        /// <param name="resource">the container</param>
        /// <param name="requestBody">request body, sent as raw bytes</param>
        /// <param name="headers">additional request headers</param>
        /// <param name="ifMatch">not used</param>
        /// <param name="md5">not used</param>
        /// <param name="blockID">query part appended to the endpoint for block uploads</param>
        /// <returns></returns>
        public HttpWebRequest CreateRestRequestStringBuilder(string method, string resource, MemoryStream requestBody, SortedList<string, string> headers = null, string ifMatch = "", string md5 = "", string blockID = "")
        {
            HttpWebRequest request;
            DateTime now;

            // The trace shows the URL without the block query that is appended below.
            Trace(nameof(CreateRestRequest), nameof(ApiEndPoint) + ": " + ApiEndPoint(resource));
            
            // The block query is appended after the token; without a token ApiEndPoint supplies
            // no "?", so the query then starts one.
            string endPoint = ApiEndPoint(resource);
            if (!string.IsNullOrWhiteSpace(blockID))
            {
                // With token "?sv=1", the URL ".../c/b?sv=1" plus blockID
                // "comp=block&blockid=QUE=" becomes ".../c/b?sv=1&comp=block&blockid=QUE=". With
                // no token it becomes ".../c/b?comp=block&blockid=QUE=". Because the query is in
                // the URL before signing, GetCanonicalizedResource includes it.
                endPoint = endPoint + (endPoint.Contains("?") ? (blockID.StartsWith("&") ? blockID : "&" + blockID) : "?" + blockID.TrimStart('&'));
            }
            if ((request = WebRequest.Create(endPoint) as HttpWebRequest) != null)
            {
                request.Method = method;
                request.Headers.Add("x-ms-date", (now = DateTime.UtcNow).ToString("R", CultureInfo.InvariantCulture));
                request.Headers.Add("x-ms-version", "2017-11-09");
                if (IsTableStorage)
                {
                    request.ContentType = "application/atom+xml";
                    request.Headers.Add("MaxDataServiceVersion", "3.0;NetFx");
                    request.Headers.Add("DataServiceVersion", "3.0;NetFx");
                }
                if (headers != null)
                {
                    // Add more headers to request
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        request.Headers.Add(header.Key, header.Value);
                    }
                }

                // Add body to request
                if (requestBody == null)
                    SignRequest(request, 0);
                if (requestBody != null)
                {
                    Trace(nameof(CreateRestRequest), "enter: adding body");
                    request.Headers.Add("Content-Encoding", "UTF-8");
                    // MemoryStream.ToArray copies the whole contents regardless of the current
                    // Position, so callers need not rewind the stream.
                    byte[] buffer = requestBody.ToArray();
                    SignRequest(request, buffer.Length);
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(buffer, 0, buffer.Length);
                    }
                    Trace(nameof(CreateRestRequest), $"Added {buffer.Length} bytes to Body, exit");
                }
                Trace(nameof(CreateRestRequest), "exit: returning");
                return request;
            }

            Trace(nameof(CreateRestRequest), "exit: returning NULL from (WebRequest.Create(url))");
            return null;
        }

        /// <summary>
        /// Follows the same flow as the object overload, with the body taken from the builder's
        /// text and encoded as UTF-8.
        /// </summary>
        public HttpWebRequest CreateRestRequestStringBuilder(string method, string resource, StringBuilder requestBody, SortedList<string, string> headers = null, string ifMatch = "", string md5 = "")
        {
            HttpWebRequest request;
            DateTime now;

            Trace(nameof(CreateRestRequest), nameof(ApiEndPoint) + ": " + ApiEndPoint(resource));

            if ((request = WebRequest.Create(ApiEndPoint(resource)) as HttpWebRequest) != null)
            {
                request.Method = method;
                request.Headers.Add("x-ms-date", (now = DateTime.UtcNow).ToString("R", CultureInfo.InvariantCulture));
                request.Headers.Add("x-ms-version", "2017-11-09");
                if (IsTableStorage)
                {
                    request.ContentType = "application/atom+xml";
                    request.Headers.Add("MaxDataServiceVersion", "3.0;NetFx");
                    request.Headers.Add("DataServiceVersion", "3.0;NetFx");
                }
                if (headers != null)
                {
                    // Add more headers to request
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        request.Headers.Add(header.Key, header.Value);
                    }
                }

                // Add body to request
                if (requestBody == null)
                    SignRequest(request, 0);
                if (requestBody != null)
                {
                    Trace(nameof(CreateRestRequest), "enter: adding body");
                    request.Headers.Add("Content-Encoding", "UTF-8");
                    byte[] buffer = Encoding.UTF8.GetBytes(requestBody.ToString());
                    SignRequest(request, buffer.Length);
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(buffer, 0, buffer.Length);
                    }
                    Trace(nameof(CreateRestRequest), $"Added {buffer.Length} bytes to Body, exit");
                }
                Trace(nameof(CreateRestRequest), "exit: returning");
                return request;
            }

            Trace(nameof(CreateRestRequest), "exit: returning NULL from (WebRequest.Create(url))");
            return null;
        }

        /// <summary>
        /// Here the body is Base64 text that is decoded to raw bytes before sending. An empty
        /// string is treated like null, so no body is written and the request is signed with length
        /// zero.
        /// </summary>
        public HttpWebRequest CreateRestRequest(string method, string resource, string requestBody = null, SortedList<string, string> headers = null, string ifMatch = "", string md5 = "")
        {
            HttpWebRequest request;
            DateTime now;

            // The URL is computed once and reused for both the trace and the request.
            var uri = ApiEndPoint(resource);
            Trace(nameof(CreateRestRequest), nameof(ApiEndPoint) + ": " + uri);



            if ((request = WebRequest.Create(uri) as HttpWebRequest) != null)
            {

                request.Method = method;
                request.Headers.Add("x-ms-date", (now = DateTime.UtcNow).ToString("R", CultureInfo.InvariantCulture));
                request.Headers.Add("x-ms-version", "2017-11-09");

                if (IsTableStorage)
                {
                    request.ContentType = "application/atom+xml";
                    request.Headers.Add("MaxDataServiceVersion", "3.0;NetFx");
                    request.Headers.Add("DataServiceVersion", "3.0;NetFx");
                }
                if (headers != null)
                {
                    // Add more headers to request
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        request.Headers.Add(header.Key, header.Value);
                    }
                }

                // Add body to request
                if (string.IsNullOrEmpty(requestBody))
                    SignRequest(request, 0);
                if (!string.IsNullOrEmpty(requestBody))
                {
                    Trace(nameof(CreateRestRequest), "enter: adding body");
                    request.Headers.Add("Content-Encoding", "UTF-8");
                    // Input that is not Base64 throws FormatException. For example, "SGVsbG8="
                    // sends the five bytes of "Hello".
                    byte[] buffer = Convert.FromBase64String(requestBody);
                    SignRequest(request, buffer.Length);
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(buffer, 0, buffer.Length);
                    }
                    Trace(nameof(CreateRestRequest), $"Added {buffer.Length} bytes to Body, exit");
                }
                Trace(nameof(CreateRestRequest), "exit: returning");
                return request;
            }

            Trace(nameof(CreateRestRequest), "exit: returning NULL from (WebRequest.Create(url))");
            return null;
        }

        /// <summary>
        /// Builds one "name:value" line for each x-ms- header, with names lowercased and sorted and
        /// each line ending in a newline. Headers with other prefixes are left out. With the
        /// headers added by the builders, the result is
        /// "x-ms-date:&lt;date&gt;\nx-ms-version:2017-11-09\n".
        /// </summary>
        public string GetCanonicalizedHeaders(HttpWebRequest request)
        {
            List<string> headerNames = new List<string>();
            StringBuilder builder = new StringBuilder();
            foreach (string headerName in request.Headers.Keys)
            {
                if (headerName.ToLowerInvariant().StartsWith("x-ms-", StringComparison.Ordinal))
                {
                    headerNames.Add(headerName.ToLowerInvariant());
                }
            }
            headerNames.Sort();
            foreach (string headerName in headerNames)
            {
                StringBuilder headerLine = new StringBuilder(headerName);
                string separator = ":";
                // Several values of one header are joined with commas, and folded line breaks
                // followed by a space are removed from each value.
                foreach (string headerValue in this.GetHeaderValues(request.Headers, headerName))
                {
                    headerLine.Append(separator);
                    headerLine.Append(headerValue.Replace("\r\n ", string.Empty));
                    separator = ",";
                }
                builder.Append(headerLine);
                builder.Append('\n');
            }
            return builder.ToString();
        }

        /// <summary>
        /// Produces "/" plus the account name plus the absolute path, then one "\nkey:value" line
        /// for each query parameter, with keys lowercased and sorted. For account "acct" and
        /// "/c?restype=container&amp;comp=list" the result is
        /// "/acct/c\ncomp:list\nrestype:container".
        /// </summary>
        public string GetCanonicalizedResource(Uri address, string accountName)
        {
            StringBuilder builder = new StringBuilder();
            StringBuilder resourcePath = new StringBuilder("/");
            resourcePath.Append(accountName);
            resourcePath.Append(address.AbsolutePath);
            builder.Append(resourcePath);
            NameValueCollection values = new NameValueCollection();
            // For table storage the query is left out entirely, and only the path line is
            // returned.
            if (!IsTableStorage)
            {
                // ParseQueryString URL-decodes names and values, so the canonical lines hold
                // decoded text.
                NameValueCollection query = System.Web.HttpUtility.ParseQueryString(address.Query);
                foreach (string key in query.Keys)
                {
                    // A repeated parameter such as "a=2&a=1" has its values sorted and joined,
                    // giving the line "a:1,2".
                    List<string> keyValues = new List<string>(query.GetValues(key));
                    keyValues.Sort();
                    StringBuilder joinedValues = new StringBuilder();
                    foreach (object keyValue in keyValues)
                    {
                        joinedValues.Append(keyValue + (","));
                    }
                    values.Add(key?.ToLowerInvariant(), joinedValues.ToString().Trim(','));
                }
            }
            List<string> keys = new List<string>(values.AllKeys);
            keys.Sort();
            foreach (string key in keys)
            {
                StringBuilder line = new StringBuilder();
                line.Append(key);
                line.Append(':');
                line.Append(values[key]);
                builder.Append('\n');
                builder.Append(line);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns an empty list when the header is absent. Leading white space is trimmed from
        /// each value, since TrimStart with null trims white space.
        /// </summary>
        public List<string> GetHeaderValues(NameValueCollection headers, string headerName)
        {
            List<string> list = new List<string>();
            string[] values = headers.GetValues(headerName);
            if (values != null)
            {
                foreach (string value in values)
                {
                    list.Add(value.TrimStart(null));
                }
            }
            return list;
        }

        /// <summary>
        /// Adds a Shared Key Authorization header when the connection holds an account key.
        /// </summary>
        private void SignRequest(HttpWebRequest request, long contentLength)
        {
            // The SAS constructor leaves the key null, so SAS requests go out unsigned and rely on
            // the query token.
            if (absAccountKey == null)
                return;
            // Content-Length is set only on this signing path and only for a non-empty body. A
            // zero length leaves both the property and the signed length field empty.
            if (contentLength > 0)
                request.ContentLength = contentLength;
            // The string to sign is the method plus eleven header slots, one per line, followed by
            // the canonical headers and resource. The Date slot is empty because the date travels
            // in x-ms-date. For a GET with no body, outside table storage and with no extra
            // headers, this is "GET" followed by twelve newlines before "x-ms-date:".
            var stringToSign = string.Join("\n",
                request.Method,
                request.Headers["Content-Encoding"],
                request.Headers["Content-Language"],
                contentLength > 0 ? contentLength.ToString(CultureInfo.InvariantCulture) : string.Empty,
                request.Headers["Content-MD5"],
                request.Headers["Content-Type"],
                string.Empty,
                request.Headers["If-Modified-Since"],
                request.Headers["If-Match"],
                request.Headers["If-None-Match"],
                request.Headers["If-Unmodified-Since"],
                request.Headers["Range"]) + "\n" + GetCanonicalizedHeaders(request) + GetCanonicalizedResource(request.RequestUri, ABSAccountName);
            // The account key is Base64-decoded into the HMAC-SHA256 key, so a key that is not
            // Base64 fails here with FormatException on the first request rather than in the
            // constructor. The header added reads "SharedKey acct:<Base64 signature>".
            using (var hmac = new HMACSHA256(Convert.FromBase64String(absAccountKey)))
            {
                request.Headers.Add("Authorization", "SharedKey " + ABSAccountName + ":" + Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign))));
            }
        }

        /// <summary>
        /// Default policy is three retries 200 ms apart: up to four calls in all and 600 ms of
        /// waiting.
        /// </summary>
        public static T Retry<T>(RetryDelegate<T> del)
        {
            return Retry<T>(del, 3, 200);
        }

        /// <summary>
        /// Calls the delegate until it returns, catching every exception type. Once attempt
        /// numberOfRetries + 1 fails, the last exception is rethrown with its stack trace kept. A
        /// zero or negative count gives a single attempt, and a pause of zero or less retries at
        /// once.
        /// </summary>
        public static T Retry<T>(RetryDelegate<T> retryDelegate, int numberOfRetries, int msPause)
        {
            T result;
            int attempt = 0;
            while (true)
            {
                try
                {
                    attempt++;
                    result = retryDelegate();
                    break;
                }
                catch (Exception)
                {
                    if (attempt > numberOfRetries)
                    {
                        throw;
                    }
                    if (msPause > 0)
                    {
                        Thread.Sleep(msPause);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same defaults as the generic form: three retries, 200 ms apart.
        /// </summary>
        public static bool Retry(RetryDelegate retryDelegate)
        {
            return Retry(retryDelegate, 3, 200);
        }

        /// <summary>
        /// Returns true after a successful call and never returns false; a call that keeps failing
        /// ends in the rethrown exception instead.
        /// </summary>
        public static bool Retry(RetryDelegate retryDelegate, int numberOfRetries, int msPause)
        {
            bool result;
            int attempt = 0;
            while (true)
            {
                try
                {
                    attempt++;
                    retryDelegate();
                    result = true;
                    break;
                }
                catch (Exception)
                {
                    if (attempt > numberOfRetries)
                    {
                        throw;
                    }
                    if (msPause > 0)
                    {
                        Thread.Sleep(msPause);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps the work handed to the Retry overloads. The generic form below yields the value
        /// that Retry returns.
        /// </summary>
        public delegate void RetryDelegate();

        /// <summary>
        /// Declared covariant, so a delegate returning a derived type can stand where a base result
        /// type is expected.
        /// </summary>
        public delegate T RetryDelegate<out T>();
    }
}
