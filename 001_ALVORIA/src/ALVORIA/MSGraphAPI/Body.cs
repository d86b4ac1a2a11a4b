using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ALVORIA.MSGraphAPI
{
    /// <summary>
    /// One Graph reply body: either a list under "value" or an error object.
    /// </summary>
    [DataContract]
    public class Body<T>
    {
        [DataMember(Name = "@odata.context")]
        public string odatacontext { get; set; }

        [DataMember(Name = "value")]
        public List<T> ResponseContent { get; set; }

        /// <summary>
        /// Null when the call succeeded.
        /// </summary>
        [DataMember(Name = "error")]
        public Error error { get; set; }

        /// <summary>
        /// The error text of the body, null when the call succeeded.
        /// </summary>
        public string Content => error?.message;
    }
}
