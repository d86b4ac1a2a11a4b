using System.Runtime.Serialization;

namespace ALVORIA.CrmDataProvider.Printing
{
    /// <summary>
    /// One printer of a cloud print search reply (see CloudPrinters).
    /// </summary>
    [DataContract]
    public class CloudPrinter
    {
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string displayName { get; set; }
    }
}
