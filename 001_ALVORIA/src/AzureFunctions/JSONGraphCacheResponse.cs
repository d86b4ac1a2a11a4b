/*
 * A JSON reply with a tenant id, a link and an error, read through an explicit cast from string.
 * The cast UTF-8-encodes the text for a shared DataContractJsonSerializer, and members absent from
 * the JSON stay null.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace AzureFunctions
{
    [DataContract]
    public class JSONGraphCacheResponse
    {
        private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(JSONGraphCacheResponse));

        [DataMember]
        public string tenantid { get; set; }

        [DataMember]
        public string link { get; set; }

        [DataMember]
        public string error { get; set; }

        public static explicit operator JSONGraphCacheResponse(string inJson)
        {
            return (JSONGraphCacheResponse)roSerializer.ReadObject(new MemoryStream(UnicodeEncoding.UTF8.GetBytes(inJson)));
        }
    }
}
