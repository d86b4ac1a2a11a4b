/*
 * Code and message pair of an error, used by Body<T> and JSONGraphError.
 */
using System.Runtime.Serialization;

namespace ALVORIA.MSGraphAPI
{
    [DataContract]
    public class Error
    {
        [DataMember]
        public string code { get; set; }
        [DataMember]
        public string message { get; set; }
    }
}
