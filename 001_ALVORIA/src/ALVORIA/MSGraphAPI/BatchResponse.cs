/*
 * Parses a JSON batch reply into its list of per-request Response<T> items through an explicit
 * string conversion.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ALVORIA.MSGraphAPI
{
    [DataContract]
    public class BatchResponse<T>
    {
        [DataMember]
        public List<Response<T>> responses
        {
            get; set;
        }

        /// <summary>
        /// Each closed type, such as BatchResponse&lt;Error&gt;, gets its own static serializer
        /// built for that T.
        /// </summary>
        static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(BatchResponse<T>));
        public static explicit operator BatchResponse<T>(string inJson)
        {
            return (BatchResponse<T>)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }
    }
}
