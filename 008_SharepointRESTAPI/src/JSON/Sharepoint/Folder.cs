/*
 * Data contract for folder metadata read from JSON, with the four odata.* keys renamed to legal
 * property names and a matching internal collection type. A cast from string runs
 * JsonResponseParser for the target type and returns the filled object.
 */
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    [DataContract]
    public class JSONFolder : JSONBase
    {
        public JSONFolder() { }

        public static explicit operator JSONFolder(string inJson)
        {
            return JsonResponseParser<JSONFolder>.Parse(inJson);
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
        public bool Exists { get; set; }
        [DataMember()]
        public bool IsWOPIEnabled { get; set; }
        /// <summary>
        /// Bound as int, so a missing key also gives 0; a 0 here does not by itself show the folder
        /// is empty.
        /// </summary>
        [DataMember()]
        public int ItemCount { get; set; }
        [DataMember()]
        public string Name { get; set; }
        [DataMember()]
        public object ProgID { get; set; }
        [DataMember()]
        public string ServerRelativeUrl { get; set; }
        [DataMember()]
        public string TimeCreated { get; set; }
        [DataMember()]
        public string TimeLastModified { get; set; }
        [DataMember()]
        public string UniqueId { get; set; }
        [DataMember()]
        public string WelcomePage { get; set; }
    }

    [DataContract]
    class JSONFolderCollection : JSONCollectionBase<JSONFolder>
    {
        /// <summary>
        /// Takes its list handling from JSONCollectionBase&lt;JSONFolder&gt; and adds only the
        /// string conversion.
        /// </summary>
        public JSONFolderCollection() { }
        public static explicit operator JSONFolderCollection(string inJson)
        {
            return JsonResponseParser<JSONFolderCollection>.Parse(inJson);
        }

    }
}
