/*
 * Data contracts for Universal Print JSON payloads: a document's id, name, content type and size;
 * the creator's identity; and a printer configuration.
 */
using System.Runtime.Serialization;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    [DataContract]
    public class Document
    {
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public string displayName { get; set; }
        [DataMember]
        public string contentType { get; set; }
        [DataMember]
        public int size { get; set; }
    }

    [DataContract]
    public class CreatedBy
    {
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public string displayName { get; set; }
        [DataMember]
        public object ipAddress { get; set; }
        [DataMember]
        public string userPrincipalName { get; set; }
    }

    [DataContract]
    public class ConfigurationPrinter : JSONEmptyJob
    {
        [DataMember(Name = "@odata.type")]
        public string OdataType { get; set; }
    }
}
