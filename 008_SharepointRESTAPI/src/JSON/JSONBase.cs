using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    /// <summary>
    /// Base of the reply models read with DataContractJsonSerializer.
    /// </summary>
    [DataContract]
    public abstract class JSONBase
    {
    }

    /// <summary>
    /// A collection reply: the entries stand in its "value" array.
    /// </summary>
    [DataContract]
    public abstract class JSONCollectionBase<T> : JSONBase
    {
        [DataMember(Name = "odata.metadata")]
        public string odata_metadata { get; set; }
        [DataMember(Name = "value")]
        public List<T> Items { get; set; }
    }
}
