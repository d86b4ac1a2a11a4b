using System;
using System.Collections.Generic;
using System.Web;
using System.Net;
using System.IO;
using System.Runtime.Serialization.Json;

namespace ALVORIA.CrmDataProvider.WebApi.CRM
{
    /// <summary>
    /// Class used to call the Microsoft Dynamics CRM REST API GETBATCH function
    /// </summary>
    public class DynamicsGetBatchRequest : DynamicsWebRequest
    {
        private readonly string _batchId;

        /// <summary>
        /// Return the batch ID used for this batch request.
        /// </summary>
        public string BatchId { get { return _batchId; } }

        /// <summary>
        /// Create a new GetBatchRequest class
        /// </summary>
        /// <param name="inUri">The Uri of the CRM REST API.</param>
        /// <param name="inBearerToken">The authorization header value to send with the request.</param>
        /// <returns></returns>
        public static DynamicsGetBatchRequest Create(string inUri, string inBearerToken)
        {
            DynamicsGetBatchRequest request = new DynamicsGetBatchRequest();

            // The scheme, host, port and path of inUri are kept, so any query in it is dropped and
            // "/$batch" is appended to the path.
            request._request = HttpWebRequest.Create(new Uri(inUri).GetLeftPart(UriPartial.Path).TrimEnd('/') + "/$batch");
            
            HttpWebRequest wcfRequest = request._request as HttpWebRequest;

            request._request.Method = "POST";
            // The boundary is built from BatchId, so the body from BatchRequestObject must use the
            // same ID or the server cannot split the parts.
            request._request.ContentType = "multipart/mixed;boundary=batch_" + request.BatchId;
            request._request.Headers.Add("Authorization", inBearerToken);
            if(wcfRequest != null)
            {
                // HttpWebRequest rejects Accept through Headers.Add because it is a restricted
                // header, so it has to be set through the property.
                wcfRequest.Accept = "application/json";
            }
            else
            {
                // Other WebRequest types accept Accept as an ordinary header.
                request._request.Headers.Add("Accept", "application/json");
            }

            request._request.Headers.Add("OData-MaxVersion", "4.0");
            request._request.Headers.Add("OData-Version", "4.0");

            return request;
        }

        /// <summary>
        /// Execute the request defined
        /// </summary>
        /// <param name="inKeyRequestCollection">The requests to combine into the batch.</param>
        public string Execute(Dictionary<string, string> inKeyRequestCollection)
        {
            // The same BatchId that went into the Content-Type boundary is passed here, which ties
            // the body to the header.
            BatchRequestObject batchRequest = new BatchRequestObject(this.BatchId, inKeyRequestCollection);
            string requestBody = batchRequest.ToString();
            string response = base.Execute(requestBody);
            
            return response;
        }
    }
}
