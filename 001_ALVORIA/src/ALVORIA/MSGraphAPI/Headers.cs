/*
 * Maps hyphenated JSON header names onto C# properties through DataMember names, since identifiers
 * cannot contain hyphens.
 */
using System.Runtime.Serialization;

namespace ALVORIA.MSGraphAPI
{
    [DataContract]
    public class Headers
    {
        [DataMember(Name = "Cache-Control")]
        public string CacheControl { get; set; }

        [DataMember(Name = "OData-Version")]
        public string ODataVersion { get; set; }

        [DataMember(Name = "Content-Type")]
        public string ContentType { get; set; }
    }
}
