/*
 * Data contract for one version entry read from JSON. Each member maps to the JSON key with its
 * own name, so __metadata matches the reply's double-underscore key.
 */
namespace NORVIRA
{
    using System.Runtime.Serialization;

    [DataContract]
    public class SPVersionInfo
    {
        string url = null;
        string versionLabel = null;
        SPListItemMetadata metadata = null;
        [DataMember]
        public SPListItemMetadata __metadata { get => metadata; set => metadata = value; }
        [DataMember]
        public string Url { get => url; set => url = value; }
        [DataMember]
        public string VersionLabel { get => versionLabel; set => versionLabel = value; }
        [DataMember]
        public int VersionId { get; set; }
    }
}
