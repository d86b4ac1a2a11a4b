using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Net;
using System.IO;

namespace ALVORIA.CrmDataProvider.WebApi.CRM
{
    /// <summary>
    /// Class used to call the Microsoft Dynamics CRM REST API directly.
    /// </summary>
    public class DynamicsWebRequest
    {
        /// <summary>
        /// This is shared by every request and encodes bodies as UTF-8 with no byte order mark.
        /// </summary>
        internal static System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        private HttpStatusCode _httpStatus;
        private Dictionary<string, string> _headers = new Dictionary<string, string>();
        private WebRequest _webrequest;

        /// <summary>
        /// The http status code of the request
        /// </summary>
        public HttpStatusCode RequestStatus { get { return _httpStatus; } set { _httpStatus = value; } }

        /// <summary>
        /// Any of the response headers. This is a hashtable of name/value pairs of the HTTP response
        /// headers from the request
        /// </summary>
        public Dictionary<string, string> ResponseHeaders { get { return _headers; } set { _headers = value; } }

        /// <summary>
        /// The HTTP WebRequest to execute.
        /// </summary>
        protected WebRequest _request { get { return _webrequest; } set { _webrequest = value; } }

        /// <summary>
        /// Create a DynamicsWebRequest class for the Uri requested with basic inforamtion already
        /// in place for common needs.
        /// </summary>
        /// <param name="inUri">The Uri to be called</param>
        /// <param name="inBearerToken">The authorization header value to send with the request.</param>
        /// <param name="inMethod">The HTTP method to user; defaults to "GET"</param>
        /// <returns></returns>
        public static DynamicsWebRequest Create(string inUri, string inBearerToken, string inMethod = "GET")
        {
            DynamicsWebRequest retVal = new DynamicsWebRequest();

            retVal._request = HttpWebRequest.Create(inUri);
            retVal._request.Method = inMethod;
            // Every request from this factory is sent as an Atom entry; callers needing JSON have
            // to change it with AddHeader or by setting it on the request.
            retVal._request.ContentType = "application/atom+xml;type=entry";
            retVal._request.Headers.Add("Authorization", inBearerToken);

            return retVal;
        }

        /// <summary>
        /// Execute the request defined
        /// </summary>
        /// <param name="requestBody">The body to send with the request, if any.</param>
        /// <returns>The result of the request</returns>
        public virtual string Execute(string requestBody = null)
        {
            string errors = string.Empty;
            HttpWebResponse response = null;

            try
            {
                // A null, empty or whitespace body means no request stream is opened, so a GET is
                // never given a body.
                if (!string.IsNullOrWhiteSpace(requestBody))
                {
                    using (Stream requestStream = _request.GetRequestStream())
                    {
                        byte[] bodyBytes = encoding.GetBytes(requestBody);
                        requestStream.Write(bodyBytes, 0, bodyBytes.Length);
                    }
                }

                // Disposing the response closes the connection; the result is read in full before
                // returning, so nothing depends on the stream afterwards.
                using (response = _request.GetResponse() as HttpWebResponse)
                {
                    string result = string.Empty;
                    if(!string.IsNullOrWhiteSpace(response.CharacterSet))
                    {
                        // GetEncoding throws on an unknown charset name rather than returning
                        // null, so that case ends in the general catch below.
                        var encode = System.Text.Encoding.GetEncoding(response.CharacterSet);
                        if (encode != null)
                        {
                            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encode))
                            {
                                result = reader.ReadToEnd();
                            }
                        }
                        else
                        {
                            // When no charset is given, a byte order mark decides the encoding and
                            // UTF-8 is the fallback.
                            using (StreamReader reader = new StreamReader(response.GetResponseStream(), true))
                            {
                                result = reader.ReadToEnd();
                            }
                        }
                    }
                    else
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream(), true))
                        {
                            result = reader.ReadToEnd();
                        }
                    }
                    return result;
                }
            }
            catch (WebException webEx)
            {
                errors = webEx.Message;

                // A WebException carries the server's error response, if there is one, and its
                // body is added to the message so server details reach the caller.
                using (WebResponse resp = webEx.Response)
                {
                    if (resp != null)
                    {
                        // This cast assumes an HTTP response, which holds because the request came
                        // from an http or https Uri.
                        HttpWebResponse http = (HttpWebResponse)resp;
                        errors += http.StatusCode.ToString();

                        using (System.IO.Stream reader = resp.GetResponseStream())
                        {
                            using (System.IO.StreamReader strRead = new System.IO.StreamReader(reader))
                            {
                                errors += strRead.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errors += ex.Message;

                if (ex.InnerException != null) errors += ex.InnerException.Message;
            }
            // This runs only when a catch block has run, since every successful path returns
            // earlier.
            throw new Exception(errors);
        }

        public virtual MemoryStream ExecuteRaw(string requestBody = null)
        {
            string errors = string.Empty;
            HttpWebResponse response = null;

            try
            {
                if (!string.IsNullOrWhiteSpace(requestBody))
                {
                    using (Stream requestStream = _request.GetRequestStream())
                    {
                        byte[] bodyBytes = encoding.GetBytes(requestBody);
                        requestStream.Write(bodyBytes, 0, bodyBytes.Length);
                    }
                }

                using (response = _request.GetResponse() as HttpWebResponse)
                {
                    try
                    {
                        // Status and headers are recorded only here; Execute leaves RequestStatus
                        // and ResponseHeaders untouched.
                        RequestStatus = response.StatusCode;
                        foreach (string header in response.Headers.AllKeys)
                        {
                            // Dictionary.Add throws on a key that is already there, so a second
                            // ExecuteRaw on the same object fails inside this empty catch and
                            // keeps the earlier headers.
                            ResponseHeaders.Add(header, response.GetResponseHeader(header));
                        }
                    }
                    catch
                    {
                    }

                    byte[] data = new byte[4096];
                    using (Stream readStream = response.GetResponseStream())
                    {
                        MemoryStream resultStream = new MemoryStream();

                        int count = 0;
                        do
                        {
                            // A Read result of 0 marks the end of the stream, so the last Write is
                            // zero bytes and the loop stops.
                            count = readStream.Read(data, 0, data.Length);
                            resultStream.Write(data, 0, count);
                        } while (count != 0);


                        // Rewinding lets callers read from the start without seeking themselves;
                        // the caller owns and disposes the returned stream.
                        if (resultStream.CanSeek)
                        {
                            resultStream.Seek(0, SeekOrigin.Begin);
                        }

                        return resultStream;
                    }
                }
            }
            catch (WebException webEx)
            {
                errors = webEx.Message;

                using (WebResponse resp = webEx.Response)
                {
                    if (resp != null)
                    {
                        HttpWebResponse http = (HttpWebResponse)resp;
                        errors += http.StatusCode.ToString();

                        using (System.IO.Stream reader = resp.GetResponseStream())
                        {
                            using (System.IO.StreamReader strRead = new System.IO.StreamReader(reader))
                            {
                                errors += strRead.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errors += ex.Message;

                if (ex.InnerException != null) errors += ex.InnerException.Message;
            }
            throw new Exception(errors);
        }

        /// <summary>
        /// This method provides a generic implementation for adding or updating headers.
        /// If the key provided already exists as a header then this will act as an Update method
        /// otherwise the key/value pair will be added as headers.
        /// </summary>
        /// <param name="key">The header name (key)</param>
        /// <param name="value">The header value (value)</param>
        public void AddHeader(string key, string value)
        {
            // The indexer returns null for a header that is missing, which decides between
            // replacing the value and adding a new one.
            if (_request.Headers[key] != null)
            {
                ((NameValueCollection)_request.Headers)[key] = value;
            }
            else
            {
                _request.Headers.Add(key, value);
            }
        }
    }
}
