using System.Collections.Generic;
using System.Text;

namespace ALVORIA.CrmDataProvider.WebApi.CRM
{
    /// <summary>
    /// The multipart body of a Web API $batch of GET requests: one part per request, its key as
    /// the part's Content-ID, closed by the batch boundary.
    /// </summary>
    public class BatchRequestObject
    {
        private readonly string _batchId;
        private readonly Dictionary<string, string> _requests;

        public BatchRequestObject(string inBatchId, Dictionary<string, string> inKeyRequestCollection)
        {
            _batchId = inBatchId;
            _requests = inKeyRequestCollection;
        }

        public override string ToString()
        {
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> request in _requests)
            {
                body.Append("--batch_").Append(_batchId).Append("\r\n");
                body.Append("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n");
                body.Append("Content-ID: ").Append(request.Key).Append("\r\n\r\n");
                body.Append("GET ").Append(request.Value).Append(" HTTP/1.1\r\nAccept: application/json\r\n\r\n");
            }
            body.Append("--batch_").Append(_batchId).Append("--\r\n");
            return body.ToString();
        }
    }
}
