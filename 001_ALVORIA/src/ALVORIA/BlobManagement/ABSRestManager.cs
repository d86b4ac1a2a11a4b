/*
 * Wraps the Azure Blob Storage REST operations for deleting, downloading, reading properties,
 * listing and uploading blobs, on top of a base connection built from a SAS Uri. Each public
 * operation has an overload that checks ABSDefaultContainer and forwards to the overload that
 * takes an explicit container. That overload builds a request with the base class's
 * CreateRestRequest or CreateRestRequestStringBuilder and runs it inside a delegate handed to
 * Retry. When the service answers with an error, the response body is appended to the shared
 * LastExceptionText, traced and rethrown. Uploads choose by size between a single PUT and
 * PutBlobBlocked, which sends 4 MiB blocks and then commits a block list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.IO;
using System.Xml.Linq;


namespace ALVORIA.BlobManagement
{
    /// <summary>
    /// Holds no state of its own beyond the static names below. It uses the inherited
    /// ABSDefaultContainer as the fallback container, and the inherited LastExceptionText, which
    /// most operations clear at entry and then extend with each error body they read.
    /// </summary>
    public class ABSRestManager : AzureBlobConnectionREST
    {
        /// <summary>
        /// Header that sets the stored blob's content type. The single MemoryStream PUT sets it
        /// under this name, and the block-list commit in PutBlobBlocked uses the same literal.
        /// </summary>
        private static string BlobContentTypeHeaderName = "x-ms-blob-content-type";
        /// <summary>
        /// Query that turns a container path into a List Blobs call. The optional prefix and
        /// delimiter fragments below are appended to it, in that order.
        /// </summary>
        private static string BliblistFormatString = "?restType=container&comp=list";
        /// <summary>
        /// Filled with the prefix after Uri.EscapeDataString. For example, "a/b/" becomes
        /// "&amp;prefix=a%2Fb%2F".
        /// </summary>
        private static string BlobListPrefixFormat = "&prefix={0}";
        /// <summary>
        /// Filled with the delimiter after Uri.EscapeUriString, which leaves "/" as it is, giving
        /// "&amp;delimiter=/".
        /// </summary>
        private static string BlobListDelimeterFormat = "&delimiter={0}";
        /// <summary>
        /// Element name of each blob entry in the list response. EnumerateContainer collects every
        /// such element at any depth.
        /// </summary>
        private static string BlobElementTagName = "Blob";
        /// <summary>
        /// Element name of the virtual-folder entries that the service returns when a delimiter is
        /// sent. These are collected after all Blob entries.
        /// </summary>
        private static string BlobPrefixTagName = "BlobPrefix";

        /// <summary>
        /// Connects with a SAS Uri that names the account and the default container.
        /// </summary>
        public ABSRestManager(Uri inSASUri) : base(inSASUri)
        {
        }

        /// <summary>
        /// Deletes a blob from the default container through the two-argument overload.
        /// </summary>
        public bool DeleteBlob(string blob)
        {
            // Same guard as in every default-container overload: a null, empty or whitespace
            // ABSDefaultContainer throws ArgumentOutOfRangeException before any request is made.
            if (string.IsNullOrWhiteSpace(ABSDefaultContainer))
                throw new ArgumentOutOfRangeException("The default container is not set. Please use parameter:" + ABSDefaultContainer + ".Alternatively, call the overloaded method which takes the container name as explicit argument.");
            return DeleteBlob(ABSDefaultContainer, blob);
        }
        /// <summary>
        /// Sends a DELETE for container/blob inside the Retry delegate. The delegate returns true
        /// only after GetResponse succeeds and otherwise throws, so a failure never comes back as
        /// false from the delegate itself.
        /// </summary>
        public bool DeleteBlob(string container, string blob)
        {
            // Cleared once, outside the delegate. If Retry invokes the delegate more than once,
            // the error bodies of the failed attempts are concatenated here.
            LastExceptionText = string.Empty;
            return Retry(new RetryDelegate<bool>(() =>
            {
                HttpWebResponse response = null;
                string exceptionMessage = null;
                try
                {
                    Trace("DeleteBlob", container + "/" + blob);
                    // Sends no body, headers or extra query. Only the status matters, so the
                    // response is closed at once.
                    response = CreateRestRequest("DELETE", container + "/" + blob, null, null, string.Empty, string.Empty).GetResponse() as HttpWebResponse;
                    if (response != null)
                        response.Close();
                }
                catch (WebException webException)
                {
                    // A WebException without a response, such as a name-resolution failure or a
                    // timeout, is rethrown unchanged so that its Status is kept.
                    if (webException.Response == null)
                        throw;
                    // The using blocks dispose the error response and its stream after the body
                    // has been read as text.
                    using (WebResponse httpWebResponse = webException.Response)
                    {
                        using (Stream responseStream = httpWebResponse.GetResponseStream())
                        {
                            using (StreamReader streamReader = new StreamReader(responseStream))
                            {
                                exceptionMessage = streamReader.ReadToEnd();
                                LastExceptionText += exceptionMessage;
                                Trace("DeleteBlob", "Error:" + LastExceptionText);
                            }
                        }
                    }
                    // Wraps the failure in a plain Exception whose message is the service's error
                    // body. Unlike the other operations, delete does not raise a BlobException, so
                    // callers that catch only BlobException will not catch it.
                    throw new Exception(exceptionMessage, webException);
                }

                // Reached only after the DELETE returned without an exception.
                return true;
            }));
        }
        /// <summary>
        /// Downloads a blob from the default container as a byte array.
        /// </summary>
        public byte[] GetBlob(string blob)
        {
            if (string.IsNullOrWhiteSpace(ABSDefaultContainer))
                throw new ArgumentOutOfRangeException("The default container is not set. Please use parameter:" + ABSDefaultContainer + ".Alternatively, call the overloaded method which takes the container name as explicit argument.");
            return GetBlob(ABSDefaultContainer, blob);
        }
        /// <summary>
        /// Downloads container/blob with a GET and copies the whole response body into memory
        /// before returning it.
        /// </summary>
        public byte[] GetBlob(string container, string blob)
        {
            LastExceptionText = string.Empty;
            Trace("GetBlob", container + "/" + blob);
            return Retry(new RetryDelegate<byte[]>(() =>
            {
                byte[] buffer = null;
                Stream objStream = null;
                MemoryStream blobData;
                Stream responseStream;
                string exceptionMessage = null;
                try
                {
                    Trace("GetBlob", "");
                    // Keeps only the response stream; the finally block closes it whether the copy
                    // succeeds or fails.
                    objStream = (CreateRestRequest("GET", container + "/" + blob, null, null, string.Empty, string.Empty).GetResponse() as HttpWebResponse).GetResponseStream();

                    // Copies in chunks of at most 16384 bytes. For a 40,000-byte blob the reads
                    // might return 16384, 16384 and 7232 bytes, and a read of 0 then ends the
                    // loop.
                    byte[] buff = new byte[16384];
                    int bytesRead = 0;
                    Trace("GetBlob", "Save response to memory stream");

                    using (blobData = new MemoryStream())
                    {
                        while ((bytesRead = objStream.Read(buff, 0, buff.Length)) > 0)
                            blobData.Write(buff, 0, bytesRead);//append it to blob Data
                        Trace("GetBlob", "Memory stream length=" + blobData.Length);
                        // ToArray copies only the Length bytes that were written, not the stream's
                        // spare capacity, so an empty blob yields an empty array.
                        buffer = blobData.ToArray();
                    }
                }
                catch (WebException webException)
                {
                    // Without a response there is no body to read, so the original WebException is
                    // rethrown.
                    if (webException.Response == null)
                        throw;
                    using (WebResponse httpWebResponse = webException.Response)
                    {
                        using (responseStream = httpWebResponse.GetResponseStream())
                        {
                            using (StreamReader streamReader = new StreamReader(responseStream))
                            {
                                exceptionMessage = streamReader.ReadToEnd();
                                LastExceptionText += exceptionMessage;
                                Trace("GetBlob", "Error:" + LastExceptionText);
                            }
                        }
                    }
                    // Same plain-Exception wrapping as DeleteBlob, with the error body as the
                    // message.
                    throw new Exception(exceptionMessage, webException);
                }
                finally
                {
                    // Closing here covers both the success path and the path where the error
                    // handler throws.
                    if (objStream != null)
                        objStream.Close();
                }

                return buffer;
            }));
        }
        /// <summary>
        /// Reads a blob's response headers from the default container.
        /// </summary>
        public SortedList<string, string> GetBlobProperties(string blob)
        {
            if (string.IsNullOrWhiteSpace(ABSDefaultContainer))
                throw new ArgumentOutOfRangeException("The default container is not set. Please use parameter:" + ABSDefaultContainer + ".Alternatively, call the overloaded method which takes the container name as explicit argument.");
            return GetBlobProperties(ABSDefaultContainer, blob);
        }
        /// <summary>
        /// Sends a HEAD for container/blob and returns the response headers keyed by name. A 404
        /// becomes an empty list, which BlobExists and UploadFile read as a missing blob. This
        /// method does not clear LastExceptionText before it appends to it.
        /// </summary>
        public SortedList<string, string> GetBlobProperties(string container, string blob)
        {
            return Retry(new RetryDelegate<SortedList<string, string>>(() =>
            {
                SortedList<string, string> resultsResult = new SortedList<string, string>();
                HttpWebResponse response = null;
                string exceptionMessage = null;
                try
                {
                    // HEAD carries no body, so the response is closed before its headers are
                    // copied.
                    response = CreateRestRequest("HEAD", container + "/" + blob, null, null, string.Empty, string.Empty).GetResponse() as HttpWebResponse;
                    if (response != null)
                        response.Close();
                    // Only a 200 OK fills the list. Any other status that does not throw leaves it
                    // empty, which callers treat the same as a missing blob.
                    if (response != null && response.StatusCode == HttpStatusCode.OK && response.Headers != null)
                    {
                        for (int i = 0; i < response.Headers.Count; i++)
                        {
                            // Copies each header name and value by index. SortedList.Add throws
                            // ArgumentException if the same key would be added twice.
                            resultsResult.Add(response.Headers.Keys[i], response.Headers[i]);
                        }
                    }
                }
                catch (WebException webException)
                {
                    // The using block disposes the error response on every exit, including the
                    // early return for 404.
                    using (WebResponse httpWebResponse = webException.Response)
                    {
                        // A transport failure without a response becomes a BlobException tagged
                        // "GetBlobProperties" and carrying the WebException's own message.
                        if (httpWebResponse == null)
                            throw new BlobException(webException.Message, webException) { BlobOperation = "GetBlobProperties" };
                        // A missing blob is reported as an empty result rather than an error, so
                        // existence checks never throw for 404.
                        if (((HttpWebResponse)httpWebResponse).StatusCode == HttpStatusCode.NotFound)
                            return new SortedList<string, string>();
                        using (Stream responseStream = httpWebResponse.GetResponseStream())
                        {
                            using (StreamReader streamReader = new StreamReader(responseStream))
                            {
                                exceptionMessage = streamReader.ReadToEnd();
                                LastExceptionText += exceptionMessage;
                                Trace("GetBlobProperties", "Error:" + exceptionMessage);
                            }
                        }
                    }

                    // Uses the service's error body as the message when there is one, and
                    // otherwise falls back to the WebException's message.
                    throw new BlobException(string.IsNullOrWhiteSpace(exceptionMessage) ? webException.Message : exceptionMessage, webException) { BlobOperation = "GetBlobProperties" };

                }

                return resultsResult;
            }));
        }
        /// <summary>
        /// Lists the entries under a folder. A non-recursive listing sends "/" as the delimiter, so
        /// the service returns the folder's direct blobs plus BlobPrefix entries for its
        /// subfolders. A recursive listing sends no delimiter, so every blob under the prefix comes
        /// back flat and no BlobPrefix entries appear.
        /// </summary>
        public List<BlobItem> GetFilesAndFolders(string container = null, string inParentFolder = null, bool inRecursive = false)
        {
            // Throws only when both the argument and the default container are blank. A non-blank
            // argument is used even if no default is set.
            if (string.IsNullOrWhiteSpace(container) && string.IsNullOrWhiteSpace(ABSDefaultContainer))
                throw new ArgumentOutOfRangeException("The default container is not set. Please use parameter:" + ABSDefaultContainer + ".Alternatively, call the overloaded method which takes the container name as explicit argument.");
            string delimeter = "/";
            if (inRecursive)
                delimeter = string.Empty;
            // Turns "reports" into "reports/", so that a blob named "reports2.txt" no longer
            // matches the prefix and only entries inside the folder are returned.
            if (!String.IsNullOrEmpty(inParentFolder) && !inParentFolder.EndsWith("/"))
                inParentFolder += "/"; // Add ending '/' to modify the assumption of the API used.
            // The selector reads the Name child of every Blob and BlobPrefix element, so files and
            // folders both come back as BlobItem values with only Name set.
            return EnumerateContainer<BlobItem>(container ?? ABSDefaultContainer, inParentFolder, delimeter, null, n => new BlobItem { Name = (string)n.Element("Name") });
        }
        /// <summary>
        /// Lists the default container with the argument as prefix and "/" as delimiter. With no
        /// selector, items come only from the string branch of EnumerateContainer, so T must be
        /// string to get each element's text.
        /// </summary>
        public List<T> EnumerateContainer<T>(string blob)
        {
            if (string.IsNullOrWhiteSpace(ABSDefaultContainer))
                throw new ArgumentOutOfRangeException("The default container is not set. Please use parameter:" + ABSDefaultContainer + ".Alternatively, call the overloaded method which takes the container name as explicit argument.");
            return EnumerateContainer<T>(ABSDefaultContainer, blob, "/", null, null);
        }
        /// <summary>
        /// Runs one List Blobs GET, buffers the whole XML body, skips a leading UTF-8 BOM, parses
        /// it, and then maps first every Blob element and then every BlobPrefix element. The
        /// optional filter and selector decide which elements become items. The list is filled
        /// inside the Retry delegate, and it is returned after Retry finishes; the bool that Retry
        /// returns is not used for the result.
        /// </summary>
        public List<T> EnumerateContainer<T>(string container, string inPrefix, string inDelimiter = "/", Func<XElement, bool> inBlobNodeFilter = null, Func<XElement, T> inBlobNodeResultSelector = null)
        {
            LastExceptionText = string.Empty;
            List<T> resultsResult = new List<T>();
            bool b = Retry(new RetryDelegate<bool>(() =>
            {
                HttpWebResponse listContainerResponse;
                HttpWebRequest requestList;
                Stream bodyIncoming = null;
                MemoryStream ms = null;
                string exceptionMessage = null;
                try
                {
                    // For container "docs", prefix "a/b/" and delimiter "/", the request path
                    // becomes "docs?restType=container&comp=list&prefix=a%2Fb%2F&delimiter=/". An
                    // empty prefix or delimiter drops that fragment.
                    string expression = BliblistFormatString +
 (String.IsNullOrEmpty(inPrefix) ? string.Empty : string.Format(BlobListPrefixFormat, Uri.EscapeDataString(inPrefix))) +
 (String.IsNullOrEmpty(inDelimiter) ? string.Empty : string.Format(BlobListDelimeterFormat, Uri.EscapeUriString(inDelimiter)));

                    requestList = CreateRestRequest("GET", container + expression, null, null, string.Empty, string.Empty);
                    listContainerResponse = requestList.GetResponse() as HttpWebResponse;
                    bodyIncoming = listContainerResponse.GetResponseStream();


                    // Buffer of 0x4000, which is 16384 bytes, the same chunk size GetBlob uses.
                    var buffer = new byte[0x4000];
                    Trace("EnumerateContainer", "Save response to memory stream");
                    using (ms = new MemoryStream())
                    {
                        int read;

                        while ((read = bodyIncoming.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            ms.Write(buffer, 0, read);
                        }
                        Trace("EnumerateContainer", "Memory stream length=" + ms.Length);
                        //Skip the BOM if it exists, 239 / 187 / 191
                        byte[] BOM = System.Text.Encoding.UTF8.GetPreamble(); // {0xEF, 0xBB, 0xBF}
                        // Compares the first three bytes of the MemoryStream's internal array,
                        // which GetBuffer returns without copying, against the UTF-8 preamble. Any
                        // single mismatch clears the flag.
                        bool isBOMExists = true; int i; int j;
                        for (i = 0, j = 0; j < BOM.Length; i++, j++)
                        {
                            if (BOM[j] != ms.GetBuffer()[i])
                                isBOMExists = false;
                        }
                        // The copy loop leaves Position at the end of the data, so it has to be
                        // moved back before Load. Otherwise the parser would see no input.
                        // Position 3 skips a BOM, and 0 starts at the first byte.
                        if (isBOMExists)
                            ms.Position = System.Text.Encoding.UTF8.GetPreamble().Length;// set the position to check the actual significant start index
                        else
                            ms.Position = 0;

                        // Parses the buffered list response into an XML tree, which the two loops
                        // below query.
                        XDocument doc = XDocument.Load(ms);


                        // A null filter accepts every element, because the null-conditional call
                        // yields null and "?? true" turns that into true.
                        foreach (var info in doc.Descendants(BlobElementTagName))
                            if (inBlobNodeFilter?.Invoke(info) ?? true)
                            {
                                // XElement.Value joins the text of all descendants. For a Blob
                                // element this is the Name text followed directly by the text of
                                // its other child elements, not just the name.
                                object target = info.Value;
                                T item = default(T);
                                // Only when T is string is the element text cast into the item.
                                // For any other T without a selector, the item stays default(T).
                                if (typeof(T) == typeof(string))
                                {
                                    item = (T)target;
                                }
                                // A selector, when given, replaces the string value, so it decides
                                // the item for every T.
                                if (inBlobNodeResultSelector != null)
                                    item = inBlobNodeResultSelector(info);
                                // A null item is skipped, so a selector can drop an element by
                                // returning null.
                                if (item != null)
                                    resultsResult.Add(item);

                            }
                        // Second pass over the folder entries, with the same filter, cast and
                        // selector rules. This is why all BlobPrefix items follow all Blob items
                        // in the result.
                        foreach (var info in doc.Descendants(BlobPrefixTagName))
                            if (inBlobNodeFilter?.Invoke(info) ?? true)
                            {
                                object target = info.Value;
                                T item = default(T);
                                if (typeof(T) == typeof(string))
                                {
                                    item = (T)target;
                                }
                                if (inBlobNodeResultSelector != null)
                                    item = inBlobNodeResultSelector(info);
                                if (item != null)
                                    resultsResult.Add(item);

                            }
                    }
                }
                catch (WebException webException)
                {
                    // When there is no response, the body is not read and exceptionMessage stays
                    // null, so the BlobException below takes the WebException's message.
                    if (webException.Response != null)
                    using (WebResponse httpWebResponse = webException.Response)
                    {
                        using (Stream responseStream = httpWebResponse.GetResponseStream())
                        {
                            using (StreamReader streamReader = new StreamReader(responseStream))
                            {
                                exceptionMessage = streamReader.ReadToEnd();
                                LastExceptionText += exceptionMessage;
                                Trace("EnumerateContainer", "Error:" + LastExceptionText);
                            }
                        }
                    }

                    // Every web failure during listing surfaces as a BlobException tagged
                    // "EnumerateContainer".
                    throw new BlobException(string.IsNullOrWhiteSpace(exceptionMessage) ? webException.Message : exceptionMessage, webException) { BlobOperation = "EnumerateContainer" };

                }
                catch (Exception exp)
                {
                    // Errors other than WebException, such as an XML parse failure or an exception
                    // thrown by the filter or selector, are rethrown unwrapped.
                    throw exp;
                }
                finally
                {
                    // Closes the response stream on success and on failure alike.
                    if (bodyIncoming != null)
                        bodyIncoming.Close();
                }

                // sucessfully added to the list.
                return true;
            }));
            // Returns whatever items the delegate added.
            return resultsResult;
        }

        /// <summary>
        /// Uploads a string to the default container through the container overload.
        /// </summary>
        public bool PutBlob(string blob, string content, out string outBlobAddress, string inContentType = null, SortedList<string, string> metadataList = null, SortedList<string, string> headers = null)
        {
            if (string.IsNullOrWhiteSpace(ABSDefaultContainer))
                throw new ArgumentOutOfRangeException("The default container is not set. Please use parameter:" + ABSDefaultContainer + ".Alternatively, call the overloaded method which takes the container name as explicit argument.");
            return PutBlob(ABSDefaultContainer, blob, content, out outBlobAddress, inContentType, metadataList, headers);
        }
        /// <summary>
        /// Uploads a string as a block blob. Content longer than 67,108,864 characters is routed to
        /// PutBlobBlocked; shorter content is sent as one PUT through
        /// CreateRestRequestStringBuilder.
        /// </summary>
        public bool PutBlob(string container, string blob, string content, out string outBlobAddress, string inContentType = null, SortedList<string, string> metadataList = null, SortedList<string, string> headers = null)
        {
            // Content longer than 67108864 characters (64*1024*1024) is encoded as UTF-8, as a
            // shorter one is, and uploaded in blocks instead of one PUT.
            if (content.Length > 67108864) // string out of .Net limit (64,000,000) with some dirty encoding.
                return PutBlobBlocked(container, blob, new MemoryStream(Encoding.UTF8.GetBytes(content)), out outBlobAddress, inContentType, metadataList, headers);
            // From here on the content is sent as a single PUT inside the Retry delegate.
            LastExceptionText = string.Empty;
            string blobAddress = "";
            bool r = Retry(new RetryDelegate<bool>(() =>
            {
                HttpWebResponse response;
                string exceptionMessage = null;
                try
                {
                    object requestBody;
                    // Put Blob needs the x-ms-blob-type header. Caller headers with exactly the
                    // same key replace it. The default SortedList comparer is case-sensitive, so
                    // "X-MS-BLOB-TYPE" would be added as a separate entry.
                    SortedList<string, string> requestHeaders = new SortedList<string, string>() { { "x-ms-blob-type", "BlockBlob" } };
                    if (headers != null)
                        foreach (var h in headers) // append overrides of the standard headers.
                            if (requestHeaders.ContainsKey(h.Key))
                                requestHeaders[h.Key] = h.Value; // override default value setting
                            else
                                requestHeaders.Add(h.Key, h.Value); // add new values now overlapping with the default ones.
                    // Each metadata key gets the "x-ms-meta-" prefix and is added with Add. A
                    // caller header "x-ms-meta-owner" together with the metadata key "owner"
                    // therefore throws ArgumentException inside the delegate.
                    if (metadataList != null)
                        foreach (var item in metadataList)
                        {
                            requestHeaders.Add("x-ms-meta-" + item.Key, item.Value);
                        }

                    // The string itself is passed as the body object for
                    // CreateRestRequestStringBuilder to write.
                    requestBody = content;

                    // Starts as the container-relative path and is then replaced with the
                    // request's full Address, which becomes the reported blob address.
                    blobAddress = container + "/" + blob;


                    HttpWebRequest restRequest = CreateRestRequestStringBuilder("PUT", blobAddress, requestBody, requestHeaders, string.Empty, string.Empty);
                    Trace("PutBlob", "send REST request to URL:" + restRequest.Address);
                    blobAddress = restRequest.Address.ToString();
                    // The response is closed at once, because success alone is what the method
                    // reports.
                    response = restRequest.GetResponse() as HttpWebResponse;
                    if (response != null)
                        response.Close();
                }
                catch (WebException webException)
                {
                    if (webException.Response != null)
                    using (WebResponse httpWebResponse = webException.Response)
                    {
                        using (Stream responseStream = httpWebResponse.GetResponseStream())
                        {
                            using (StreamReader streamReader = new StreamReader(responseStream))
                            {
                                exceptionMessage = streamReader.ReadToEnd();
                                LastExceptionText += exceptionMessage;
                                Trace("PutBlob", "Error:" + LastExceptionText);
                            }
                        }
                    }

                    // Web failures become a BlobException tagged "PutBlob". The message is the
                    // service's body when there is one, and otherwise the WebException's text.
                    throw new BlobException(string.IsNullOrWhiteSpace(exceptionMessage) ? webException.Message : exceptionMessage, webException) { BlobOperation = "PutBlob" };
                }
                catch (Exception exp)
                {
                    // Other failures are traced before they are rethrown.
                    Trace("PutBlob", "Exception:" + exp.Message);
                    throw exp;
                }

                return true;
            }));
            // The out value is the address stored by the delegate's last run, passed through
            // TrimToLength with 1024. If Retry throws, this assignment is never reached.
            outBlobAddress = blobAddress.TrimToLength(1024);
            // Returns Retry's result for the delegate, which returns true whenever it finishes.
            return r;
        }

        /// <summary>
        /// This method supports upload of content greater than 64MB that is the max limit of .Net string type
        /// </summary>
        public bool PutBlob(string blob, StringBuilder content, out string outBlobAddress, string inContentType = null, SortedList<string, string> metadataList = null, SortedList<string, string> headers = null)
        {
            // Uses the same default-container guard as the other overloads.
            if (string.IsNullOrWhiteSpace(ABSDefaultContainer))
                throw new ArgumentOutOfRangeException("The default container is not set. Please use parameter:" + ABSDefaultContainer + ".Alternatively, call the overloaded method which takes the container name as explicit argument.");
            return PutBlob(ABSDefaultContainer, blob, content, out outBlobAddress, inContentType, metadataList, headers);
        }
        /// <summary>
        /// This method supports upload of content greater than 64MB that is the max limit of .Net string type
        /// </summary>
        public bool PutBlob(string container, string blob, StringBuilder content, out string outBlobAddress, string inContentType = null, SortedList<string, string> metadataList = null, SortedList<string, string> headers = null)
        {
            // The threshold counts characters, not bytes. A builder of 70,000,000 characters is
            // converted to a string, encoded to UTF-8 bytes and sent in blocks.
            if (content.Length > 67108864) // string out of .Net limit (64,000,000) with some dirty encoding.
                return PutBlobBlocked(container, blob, new MemoryStream(Encoding.UTF8.GetBytes(content.ToString())), out outBlobAddress, inContentType, metadataList, headers);
            // Below the threshold, the builder goes out as one PUT with the same header merging as
            // the string overload.
            LastExceptionText = string.Empty;
            string blobAddress = "";
            bool r = Retry(new RetryDelegate<bool>(() =>
            {
                HttpWebResponse response;
                string exceptionMessage = null;
                try
                {
                    SortedList<string, string> requestHeaders = new SortedList<string, string>() { { "x-ms-blob-type", "BlockBlob" } };
                    if (headers != null)
                        foreach (var h in headers) // append overrides of the standard headers.
                            if (requestHeaders.ContainsKey(h.Key))
                                requestHeaders[h.Key] = h.Value; // override default value setting
                            else
                                requestHeaders.Add(h.Key, h.Value); // add new values now overlapping with the default ones.
                    if (metadataList != null)
                        foreach (var item in metadataList)
                        {
                            requestHeaders.Add("x-ms-meta-" + item.Key, item.Value);
                        }

                    blobAddress = container + "/" + blob;


                    // Passes the StringBuilder itself as the body object, with no ToString before
                    // the request is built.
                    HttpWebRequest restRequest = CreateRestRequestStringBuilder("PUT", blobAddress, content, requestHeaders, string.Empty, string.Empty);
                    Trace("PutBlob", "send REST request to URL:" + restRequest.Address);
                    blobAddress = restRequest.Address.ToString();
                    // The response is closed right away; any non-success status arrives as a
                    // WebException and is handled below.
                    response = restRequest.GetResponse() as HttpWebResponse;
                    if (response != null)
                        response.Close();
                }
                catch (WebException webException)
                {
                    if (webException.Response != null)
                    using (WebResponse httpWebResponse = webException.Response)
                    {
                        using (Stream responseStream = httpWebResponse.GetResponseStream())
                        {
                            using (StreamReader streamReader = new StreamReader(responseStream))
                            {
                                exceptionMessage = streamReader.ReadToEnd();
                                LastExceptionText += exceptionMessage;
                                Trace("PutBlob", "Error:" + LastExceptionText);
                            }
                        }
                    }

                    // Same BlobException wrapping as the string overload, tagged "PutBlob".
                    throw new BlobException(string.IsNullOrWhiteSpace(exceptionMessage) ? webException.Message : exceptionMessage, webException) { BlobOperation = "PutBlob" };
                }
                catch (Exception exp)
                {
                    Trace("PutBlob", "Exception:" + exp.Message);
                    throw exp;
                }

                return true;
            }));
            // The address comes from the last delegate run and goes through TrimToLength with
            // 1024.
            outBlobAddress = blobAddress.TrimToLength(1024);
            return r;
        }
        /// <summary>
        /// This method supports upload of content greater than 64MB that is the max limit of .Net string type by reference.
        /// </summary>
        public bool PutBlob(string blob, ref string content, out string outBlobAddress, string inContentType = null, SortedList<string, string> metadataList = null, SortedList<string, string> headers = null)
        {
            // Same guard, then forwards the content by reference to the container overload.
            if (string.IsNullOrWhiteSpace(ABSDefaultContainer))
                throw new ArgumentOutOfRangeException("The default container is not set. Please use parameter:" + ABSDefaultContainer + ".Alternatively, call the overloaded method which takes the container name as explicit argument.");
            // The ref argument is passed through unchanged; nothing on this path assigns to it.
            return PutBlob(ABSDefaultContainer, blob, ref content, out outBlobAddress, inContentType, metadataList, headers);
        }
        /// <summary>
        /// This method supports upload of content greater than 64MB that is the max limit of .Net string type by reference.
        /// </summary>
        public bool PutBlob(string container, string blob, ref string content, out string outBlobAddress, string inContentType = null, SortedList<string, string> metadataList = null, SortedList<string, string> headers = null)
        {
            // The same 67,108,864-character threshold as the other string overloads picks the
            // blocked path.
            if (content.Length > 67108864) // string out of .Net limit (64,000,000) with some dirty encoding.
                return PutBlobBlocked(container, blob, new MemoryStream(Encoding.UTF8.GetBytes(content)), out outBlobAddress, inContentType, metadataList, headers);
            LastExceptionText = string.Empty;
            string blobAddress = "";
            // The string is captured once, before Retry, and every run of the delegate sends that
            // same object.
            object requestBody = content;
            bool r = Retry(new RetryDelegate<bool>(() =>
            {
                HttpWebResponse response;
                string exceptionMessage = null;
                try
                {
                    // Builds the headers exactly as the string overload does: blob type first,
                    // then caller headers, then prefixed metadata.
                    SortedList<string, string> requestHeaders = new SortedList<string, string>() { { "x-ms-blob-type", "BlockBlob" } };
                    if (headers != null)
                        foreach (var h in headers) // append overrides of the standard headers.
                            if (requestHeaders.ContainsKey(h.Key))
                                requestHeaders[h.Key] = h.Value; // override default value setting
                            else
                                requestHeaders.Add(h.Key, h.Value); // add new values now overlapping with the default ones.
                    if (metadataList != null)
                        foreach (var item in metadataList)
                        {
                            requestHeaders.Add("x-ms-meta-" + item.Key, item.Value);
                        }

                    blobAddress = container + "/" + blob;


                    // The captured string is the body of the single PUT.
                    HttpWebRequest restRequest = CreateRestRequestStringBuilder("PUT", blobAddress, requestBody, requestHeaders, string.Empty, string.Empty);
                    Trace("PutBlob", "send REST request to URL:" + restRequest.Address);
                    blobAddress = restRequest.Address.ToString();
                    response = restRequest.GetResponse() as HttpWebResponse;
                    if (response != null)
                        response.Close();
                }
                catch (WebException webException)
                {
                    if (webException.Response != null)
                    using (WebResponse httpWebResponse = webException.Response)
                    {
                        using (Stream responseStream = httpWebResponse.GetResponseStream())
                        {
                            using (StreamReader streamReader = new StreamReader(responseStream))
                            {
                                exceptionMessage = streamReader.ReadToEnd();
                                LastExceptionText += exceptionMessage;
                                Trace("PutBlob", "Error:" + LastExceptionText);
                            }
                        }
                    }

                    // Web failures become a BlobException tagged "PutBlob", preferring the
                    // service's error body for the message.
                    throw new BlobException(string.IsNullOrWhiteSpace(exceptionMessage) ? webException.Message : exceptionMessage, webException) { BlobOperation = "PutBlob" };
                }
                catch (Exception exp)
                {
                    Trace("PutBlob", "Exception:" + exp.Message);
                    throw exp;
                }

                return true;
            }));
            // Reports the request address from the last delegate run, passed through TrimToLength
            // with 1024.
            outBlobAddress = blobAddress.TrimToLength(1024);
            return r;
        }

        /// <summary>
        /// Checks for a blob in the default container.
        /// </summary>
        public bool BlobExists(string inContainerRelativeBlobName)
        {
            if (string.IsNullOrWhiteSpace(ABSDefaultContainer))
                throw new ArgumentOutOfRangeException("The default container is not set. Please use parameter:" + ABSDefaultContainer + ".Alternatively, call the overloaded method which takes the container name as explicit argument.");
            return BlobExists(ABSDefaultContainer, inContainerRelativeBlobName);

        }
        /// <summary>
        /// Existence rests on a HEAD request: a 404 or any non-200 success gives an empty header
        /// list and so false. Other service or transport errors propagate as BlobException instead
        /// of returning false.
        /// </summary>
        public bool BlobExists(string container, string inContainerRelativeBlobName)
        {
            string containerOut = container;
            string blobOut = inContainerRelativeBlobName;
            return GetBlobProperties(containerOut, blobOut).Count > 0;
        }
        /// <summary>
        /// Default-container form of UploadFile. The default maximum of 512 * 1024 * 1024 is
        /// 536,870,912 bytes.
        /// </summary>
        public bool UploadFile(string inFileName, out string outBlobAddress, string inContentType = null, string inOptionalBlobFileName = null, bool overWrite = false, SortedList<string, string> metadataList = null, long maxUploadSize = 512 * 1024 * 1024)
        {
            if (string.IsNullOrWhiteSpace(ABSDefaultContainer))
                throw new ArgumentOutOfRangeException("The default container is not set. Please use parameter:" + ABSDefaultContainer + ".Alternatively, call the overloaded method which takes the container name as explicit argument.");
            return UploadFile(ABSDefaultContainer, inFileName, out outBlobAddress, inContentType, inOptionalBlobFileName, overWrite, metadataList, maxUploadSize);
        }
        /// <summary>
        /// Finds a blob name that is not yet taken by adding a numbered suffix. For "report.pdf" it
        /// lists blobs with prefix "report". If "report (1).pdf" exists but "report (2).pdf" does
        /// not, it returns "report (2).pdf". If the listing is empty, the name is returned
        /// unchanged. If the listing is not empty, a suffixed name is returned even when the plain
        /// name itself is free.
        /// </summary>
        public string GetNextAvailableFileName(string container, string inBlobFileName, string inSeedPattern = " ({0})", long seed = 1)
        {
            // get the file name without the extension
            string fileNameWithoutExtension = inBlobFileName;
            string fileExtension = string.Empty;
            int lastIndex = inBlobFileName.LastIndexOf('.');
            // Requiring an index greater than 0 means a name such as ".env" is not split, so it
            // keeps no separate extension and the suffix goes at its end.
            if (lastIndex > 0)
            {
                fileNameWithoutExtension = inBlobFileName.Substring(0, lastIndex);
                fileExtension = inBlobFileName.Substring(lastIndex);
            }
            // query all blobs under the fileNameWithoutExtension prefix.
            List<BlobFile> blobFiles = EnumerateContainer<BlobFile>(container ?? ABSDefaultContainer, fileNameWithoutExtension, "/", null, n => new BlobFile() { Name = (string)n.Element("Name") });
            if (blobFiles == null || blobFiles.Count == 0)
                return inBlobFileName;
            // Compares each candidate with ordinal, case-sensitive Equals and raises the seed
            // until no listed name matches, starting at the given seed of 1 by default.
            while (blobFiles.Where(u => u.Name.Equals(fileNameWithoutExtension + string.Format(inSeedPattern, seed) + fileExtension)).FirstOrDefault() != null)
                seed++;
            return fileNameWithoutExtension + string.Format(inSeedPattern, seed) + fileExtension;

        }
        /// <summary>
        /// Validates the local file, picks the blob name, refuses to overwrite an existing blob
        /// unless allowed, then reads the whole file into memory and always uploads it through
        /// PutBlobBlocked, even when it is small. Caller headers are not part of this path.
        /// </summary>
        public bool UploadFile(string container, string inFileName, out string outBlobAddress, string inContentType = null, string inOptionalBlobFileName = null, bool overWrite = false, SortedList<string, string> metadataList = null, long maxUploadSize = 512 * 1024 * 1024)
        {
            FileInfo fileInfo = new FileInfo(inFileName);
            outBlobAddress = string.Empty;
            // The file must exist; otherwise the method throws before any network call.
            if (!fileInfo.Exists)
                throw new ArgumentException("Unable to find uploaded file : " + inFileName + " on file system.", "fileName");
            // Size is checked against maxUploadSize before reading. A 600 MB file fails against
            // the 536,870,912-byte default.
            if (fileInfo.Length > maxUploadSize)
                throw new ArgumentException(string.Format("File size [{0}] of {1} is larger than max upload size of [{2}]", fileInfo.Length, inFileName, maxUploadSize), "fileName");
            // With no explicit blob name, the file's name with extension and without its directory
            // is used.
            if (string.IsNullOrWhiteSpace(inOptionalBlobFileName))
                inOptionalBlobFileName = fileInfo.Name;
            if (!overWrite)
            {
                // A HEAD on the target name decides whether the blob exists. Errors other than 404
                // surface as BlobException before the upload.
                SortedList<string, string> blobProperties = GetBlobProperties(container ?? ABSDefaultContainer, inOptionalBlobFileName);
                if (blobProperties.Count > 0)
                {
                    // The exception carries the blob name and the existing blob's headers, so the
                    // caller can inspect what is already stored.
                    BlobAlreadyExistsException exc = new BlobAlreadyExistsException("Blob: " + inOptionalBlobFileName + " already exists in blob container.") { FileName = inOptionalBlobFileName };
                    exc.Properties = blobProperties;
                    throw exc;
                }
            }
            // The entire file is loaded into memory. A new MemoryStream already starts at position
            // 0, so the seek leaves it at the start where PutBlobBlocked begins reading.
            MemoryStream saveData = new MemoryStream(File.ReadAllBytes(inFileName));
            if (saveData.CanSeek)
                saveData.Seek(0, SeekOrigin.Begin); // reset to begin
            return PutBlobBlocked(container, inOptionalBlobFileName, saveData, out outBlobAddress, inContentType, metadataList);
        }

        /// <summary>
        /// Uploads a MemoryStream to the default container through the container overload.
        /// </summary>
        public bool PutBlob(string blob, MemoryStream content, out string outBlobAddress, string inContentType = null, SortedList<string, string> metadataList = null, SortedList<string, string> headers = null)
        {
            if (string.IsNullOrWhiteSpace(ABSDefaultContainer))
                throw new ArgumentOutOfRangeException("The default container is not set. Please use parameter:" + ABSDefaultContainer + ".Alternatively, call the overloaded method which takes the container name as explicit argument.");
            return PutBlob(ABSDefaultContainer, blob, content, out outBlobAddress, inContentType, metadataList, headers);
        }
        /// <summary>
        /// Sends a MemoryStream as one PUT when its total Length is at most 64 MiB (67,108,864
        /// bytes), and otherwise hands it to PutBlobBlocked. The test uses Length, not the bytes
        /// remaining after Position.
        /// </summary>
        public bool PutBlob(string container, string blob, MemoryStream requestBody, out string outBlobAddress, string inContentType = null, SortedList<string, string> metadataList = null, SortedList<string, string> headers = null)
        {
            if (requestBody.Length > 64L * 1024 * 1024) // upload limit single.
                return PutBlobBlocked(container, blob, requestBody, out outBlobAddress, inContentType, metadataList, headers);
            // Cleared once before Retry; error bodies from later attempts are appended to it.
            LastExceptionText = string.Empty;
            string blobAddress = "";
            bool r = Retry(new RetryDelegate<bool>(() =>
            {
                HttpWebResponse response;
                string exceptionMessage = null;
                try
                {
                    // Merges headers in the same order as the string overloads: blob type, caller
                    // headers, then prefixed metadata added with Add.
                    SortedList<string, string> requestHeaders = new SortedList<string, string>() { { "x-ms-blob-type", "BlockBlob" } };
                    if (headers != null)
                        foreach (var h in headers) // append overrides of the standard headers.
                            if (requestHeaders.ContainsKey(h.Key))
                                requestHeaders[h.Key] = h.Value; // override default value setting
                            else
                                requestHeaders.Add(h.Key, h.Value); // add new values now overlapping with the default ones.
                    if (metadataList != null)
                        foreach (var item in metadataList)
                        {
                            requestHeaders.Add("x-ms-meta-" + item.Key, item.Value);
                        }

                    blobAddress = container + "/" + blob;


                    // Set after all other headers, so an explicit content type replaces any caller
                    // header with the same name. Of the single-PUT overloads, only this one
                    // applies inContentType.
                    if (!string.IsNullOrEmpty(inContentType))
                        requestHeaders[BlobContentTypeHeaderName] = inContentType;
                    // The stream object is passed as the body to CreateRestRequestStringBuilder.
                    HttpWebRequest restRequest = CreateRestRequestStringBuilder("PUT", blobAddress, requestBody, requestHeaders, string.Empty, string.Empty);
                    Trace("PutBlob", "send REST request to URL:" + restRequest.Address);
                    blobAddress = restRequest.Address.ToString();
                    response = restRequest.GetResponse() as HttpWebResponse;

                    if (response != null)
                        response.Close();
                }
                catch (WebException webException)
                {
                    if (webException.Response != null)
                    using (WebResponse httpWebResponse = webException.Response)
                    {
                        using (Stream responseStream = httpWebResponse.GetResponseStream())
                        {
                            using (StreamReader streamReader = new StreamReader(responseStream))
                            {
                                exceptionMessage = streamReader.ReadToEnd();
                                LastExceptionText += exceptionMessage;
                                Trace("PutBlob", "Error:" + LastExceptionText);
                            }
                        }
                    }

                    // Web failures become a BlobException tagged "PutBlob".
                    throw new BlobException(string.IsNullOrWhiteSpace(exceptionMessage) ? webException.Message : exceptionMessage, webException) { BlobOperation = "PutBlob" };
                }
                catch (Exception exp)
                {
                    throw exp;
                }

                return true;
            }));
            // The reported address is the last request Address, passed through TrimToLength with
            // 1024.
            outBlobAddress = blobAddress.TrimToLength(1024);
            return r;
        }
        /// <summary>
        /// Block upload into the default container, with the same guard as the other overloads.
        /// </summary>
        public bool PutBlobBlocked(string blob, MemoryStream content, out string outBlobAddress, string inContentType = null, SortedList<string, string> metadataList = null, SortedList<string, string> headers = null)
        {
            if (string.IsNullOrWhiteSpace(ABSDefaultContainer))
                throw new ArgumentOutOfRangeException("The default container is not set. Please use parameter:" + ABSDefaultContainer + ".Alternatively, call the overloaded method which takes the container name as explicit argument.");
            return PutBlobBlocked(ABSDefaultContainer, blob, content, out outBlobAddress, inContentType, metadataList, headers);
        }
        /// <summary>
        /// Supports blob sizes > 64 MB
        /// </summary>
        public bool PutBlobBlocked(string container, string blob, MemoryStream requestBody, out string outBlobAddress, string inContentType = null, SortedList<string, string> metadataList = null, SortedList<string, string> headers = null)
        {
            // Content type that the commit request applies at the end of the upload.
            string contentType = inContentType;
            // Picks where the upload starts. A stream left at its end, for instance just after it
            // was written, is uploaded from byte 0; a stream at position 100 is uploaded from byte
            // 100. An empty stream starts at 0.
            long startPosition = requestBody.Position == requestBody.Length ? 0 : requestBody.Position;
            // Cleared once; error bodies from every failed attempt accumulate here.
            LastExceptionText = string.Empty;
            string blobAddress = "";
            bool r = Retry(new RetryDelegate<bool>(() =>
            {
                // Becomes true only after at least one block has been accepted, and it is the
                // value the delegate returns.
                bool isBlobRelevant = false;// prevent garbage blobs filling up volume, if any empty content is detected, exclude from upload.
                HttpWebResponse response;
                string exceptionMessage = null;
                try
                {
                    // Block requests carry the blob type and prefixed metadata. Caller headers are
                    // merged after the metadata, so a caller header named like a prefixed metadata
                    // key replaces it instead of throwing.
                    SortedList<string, string> requestHeaders = new SortedList<string, string>() { { "x-ms-blob-type", "BlockBlob" } };
                    if (metadataList != null)
                        foreach (var item in metadataList)
                        {
                            requestHeaders.Add("x-ms-meta-" + item.Key, item.Value);
                        }
                    if (headers != null)
                        foreach (var h in headers) // append overrides of the standard headers.
                            if (requestHeaders.ContainsKey(h.Key))
                                requestHeaders[h.Key] = h.Value; // override default value setting
                            else
                                requestHeaders.Add(h.Key, h.Value); // add new values now overlapping with the default ones.

                    // Each run of the delegate draws a new GUID prefix, so the block ids of one
                    // attempt never repeat those of an earlier attempt.
                    string guid = Guid.NewGuid().ToString("D") + "-";
                    // Moves the stream back to the start position when needed, so that a repeated
                    // run re-reads the same bytes.
                    if (requestBody.Position != startPosition)
                        if (requestBody.CanSeek) // there is no body if the read pointer is at the end of the read buffer. 
                            requestBody.Seek(startPosition, SeekOrigin.Begin); // reset to begin
                    // Zero-based block counter; it is padded into each block id.
                    int currentBlockId = 0;

                    List<string> blockIdentifierList = new List<string>();

                    // 4 MiB, which is 4,194,304 bytes per block.
                    int size = 4 * 1024 * 1024; // 4 MB upload limit on blobs.
                    // Bytes for the next block: the smaller of what remains and 4 MiB. With 10 MiB
                    // remaining, the loop sends blocks of 4, 4 and 2 MiB with counters 000000 to
                    // 000002, and then gets 0 and stops.
                    int upLimit = (int)((requestBody.Length - requestBody.Position) < size ? (requestBody.Length - requestBody.Position) : size);//(remaining content bytes to read) : (size of writing buffer)

                    while (upLimit > 0)
                    {
                        // A fresh array of exactly upLimit bytes is allocated for every block.
                        byte[] buffer = new byte[upLimit];
                        requestBody.Read(buffer, 0, upLimit);
                        MemoryStream stream = new MemoryStream(buffer);
                        // The id is the GUID, a dash and the counter padded to six digits, then
                        // run through ToBase64. Block ids within one blob must all have the same
                        // length, and the padding keeps that length fixed for up to 999,999
                        // blocks.
                        string blockId = (guid + currentBlockId.ToString().PadLeft(6, '0')).ToBase64(Encoding.UTF8, false);// must base64 decode in REST service to support many blocks.
                        // Put Block call: the block's bytes form the body, and
                        // "comp=block&blockid=..." is passed as the extra query.
                        HttpWebRequest restRequest =
                            CreateRestRequestStringBuilder("PUT", container + "/" + blob, stream, requestHeaders, string.Empty, string.Empty,
                            String.Format("comp=block&blockid={0}", blockId));

                        // Updated for every block, so the reported address is that of the last
                        // block request, not that of the commit.
                        blobAddress = restRequest.Address.ToString();
                        response = restRequest.GetResponse() as HttpWebResponse;
                        if (response != null)
                            response.Close();
                        // The id is recorded only after the service accepted the block. The order
                        // of this list is the order in which the commit assembles the blob.
                        blockIdentifierList.Add(blockId);

                        isBlobRelevant = true;
                        currentBlockId++;
                        // Recomputed from the stream's new position; 0 ends the loop.
                        upLimit = (int)((requestBody.Length - requestBody.Position) < size ? (requestBody.Length - requestBody.Position) : size);
                    }


                    // The commit request uses a new header set. The blob type is not repeated here,
                    // but metadata and caller headers are.
                    requestHeaders = new SortedList<string, string>()
                    {
                        {"x-ms-blob-content-type",  contentType ?? ("application/"+Path.GetExtension(blob)) }
                    };
                    // The content type set just above falls back to "application/" plus
                    // Path.GetExtension, which keeps the dot, so "data.csv" gives
                    // "application/.csv". Metadata is written through the indexer, so repeated
                    // names overwrite instead of throwing.
                    if (metadataList != null)
                        foreach (var item in metadataList)
                            requestHeaders["x-ms-meta-" + item.Key] = item.Value;
                    // Caller headers are written last, so they win over metadata and over the
                    // content type.
                    if (headers != null)
                        foreach (var h in headers)
                            requestHeaders[h.Key] = h.Value;
                    //Construct the body of the PutBock request
                    StringBuilder blocksStringBuilder = new StringBuilder("\xfeff<?xml version=\"1.0\" encoding=\"utf-8\"?>");//BOM false, for other operations, this might not be so
                    blocksStringBuilder.Append("<BlockList>");
                    blocksStringBuilder.Append("<Latest>");
                    // Joining the ids with "</Latest><Latest>" inside one Latest pair turns ids A
                    // and B into "<Latest>A</Latest><Latest>B</Latest>". With no ids, the result
                    // is a single empty Latest element.
                    blocksStringBuilder.Append(string.Join("</Latest><Latest>", blockIdentifierList.ToArray()));
                    blocksStringBuilder.Append("</Latest>");
                    blocksStringBuilder.Append("</BlockList>");
                    // The block-list XML becomes the UTF-8 body of the commit.
                    MemoryStream blocks = new MemoryStream(Encoding.UTF8.GetBytes(blocksStringBuilder.ToString()));

                    //Construct the actual PUT Block request
                    HttpWebRequest restBlockRequest =
                        CreateRestRequestStringBuilder("PUT", container + "/" + blob, blocks, requestHeaders, string.Empty, string.Empty, "comp=blocklist");

                    // The commit runs even when no block was sent, so empty content still reaches
                    // the service; the method then returns false.
                    response = restBlockRequest.GetResponse() as HttpWebResponse;
                    if (response != null)
                        response.Close();
                }
                catch (WebException webException)
                {
                    if (webException.Response != null)
                    using (WebResponse httpWebResponse = webException.Response)
                    {
                        using (Stream responseStream = httpWebResponse.GetResponseStream())
                        {
                            using (StreamReader streamReader = new StreamReader(responseStream))
                            {
                                exceptionMessage = streamReader.ReadToEnd();
                                LastExceptionText += exceptionMessage;
                                Trace("PutBlob", "Error:" + LastExceptionText);
                            }
                        }
                    }

                    // Failures of a block or of the commit become a BlobException tagged
                    // "PutBlob". The message is the service's body when there is one, and
                    // otherwise the WebException's message.
                    throw new BlobException(string.IsNullOrWhiteSpace(exceptionMessage) ? webException.Message : exceptionMessage, webException) { BlobOperation = "PutBlob" };

                }
                catch (Exception exp)
                {
                    // Non-web failures are traced under "PutBlobBlocked" and rethrown with
                    // "throw;", which keeps their original stack trace.
                    Trace("PutBlobBlocked", "Error:" + exp.Message);
                    throw;
                }

                // True when at least one block was uploaded; false for empty content.
                return isBlobRelevant;
            }));

            // The address from the last block request, passed through TrimToLength with 1024.
            outBlobAddress = blobAddress.TrimToLength(1024);

            // Returns what Retry produced from the delegate's isBlobRelevant result.
            return r;
        }
    }
}
