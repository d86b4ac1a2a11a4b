/*
 * Holds the __metadata block of a SharePoint REST item, with its id, uri and type strings, as a
 * data contract for reading JSON.
 */
namespace NORVIRA
{
    using System.Runtime.Serialization;

    [DataContract]
    public class SPListItemMetadata
    {
        private string _id;
        private string _uri;
        private string _type;

        [DataMember]
        public string id { get => _id; set => _id = value; }

        [DataMember]
        public string uri { get => _uri; set => _uri = value; }

        [DataMember]
        public string type { get => _type; set => _type = value; }
    }
}
