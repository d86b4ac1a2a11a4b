/*
 * Generic data contract for one response entry: an id and numeric status, plus headers and a body
 * typed by T.
 */
using System.Runtime.Serialization;

namespace ALVORIA.MSGraphAPI
{
    [DataContract()]
    public class Response<T>
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public int status { get; set; }

        [DataMember]
        public Headers headers { get; set; }

        [DataMember]
        public Body<T> body { get; set; }
    }
}
