/*
 * Holds file metadata from a JSON response as a data contract, with a collection of such files for
 * responses that return several. Conversion is a cast from string that delegates to
 * JsonResponseParser for the matching type, and the odata.* keys bind to underscore-named
 * properties through DataMember Name.
 */
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    [DataContract]
    public class JSONFile : JSONBase
    {
        public JSONFile() { }

        public static explicit operator JSONFile(string inJson)
        {
            return JsonResponseParser<JSONFile>.Parse(inJson);
        }
        [DataMember(Name = "odata.type")]
        public string odata_type { get; set; }
        [DataMember(Name = "odata.id")]
        public string odata_id { get; set; }
        [DataMember(Name = "odata.metadata")]
        public string odata_metadata { get; set; }
        [DataMember(Name = "odata.editLink")]
        public string odata_editLink { get; set; }
        [DataMember()]
        public string CheckInComment { get; set; }
        [DataMember()]
        public int CheckOutType { get; set; }
        [DataMember()]
        public string ContentTag { get; set; }
        [DataMember()]
        public int CustomizedPageStatus { get; set; }
        [DataMember()]
        public string ETag { get; set; }
        [DataMember()]
        public bool Exists { get; set; }
        [DataMember()]
        public bool IrmEnabled { get; set; }
        /// <summary>
        /// Length stays a string as received; a caller needing a number has to parse it and must
        /// allow for a missing key, which leaves it null.
        /// </summary>
        [DataMember()]
        public string Length { get; set; }
        [DataMember()]
        public int Level { get; set; }
        [DataMember()]
        public object LinkingUri { get; set; }
        [DataMember()]
        public string LinkingUrl { get; set; }
        [DataMember()]
        public int MajorVersion { get; set; }
        [DataMember()]
        public int MinorVersion { get; set; }
        [DataMember()]
        public string Name { get; set; }
        [DataMember()]
        public string ServerRelativeUrl { get; set; }
        /// <summary>
        /// Both timestamps are kept as the raw text from the response; no date parsing happens in
        /// this type.
        /// </summary>
        [DataMember()]
        public string TimeCreated { get; set; }
        [DataMember()]
        public string TimeLastModified { get; set; }
        [DataMember()]
        public object Title { get; set; }
        [DataMember()]
        public int UIVersion { get; set; }
        [DataMember()]
        public string UIVersionLabel { get; set; }
        [DataMember()]
        public string UniqueId { get; set; }
    }

    /// <summary>
    /// Internal, with no members beyond JSONCollectionBase&lt;JSONFile&gt;; the explicit operator
    /// builds one from JSON text.
    /// </summary>
    [DataContract]
    class JSONFileCollection : JSONCollectionBase<JSONFile>
    {
        public JSONFileCollection() { }
        public static explicit operator JSONFileCollection(string inJson)
        {
            return JsonResponseParser<JSONFileCollection>.Parse(inJson);
        }

    }
}
