/*
 * Error detail with a timestamp, and the request-id key mapped to requestId.
 */
using System;
using System.Runtime.Serialization;

namespace ALVORIA.MSGraphAPI
{
    [DataContract]
    public class InnerError
    {
        [DataMember]
        public DateTime date { get; set; }
        [DataMember(Name = "request-id")]
        public string requestId { get; set; }
    }
}
