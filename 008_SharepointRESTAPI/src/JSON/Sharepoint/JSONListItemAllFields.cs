/*
 * Binds the JSON of a single list item's field values to a data contract, built by casting a
 * string, which calls JsonResponseParser for this type. Five odata.* keys, odata.etag among them,
 * are renamed through DataMember Name; the class is internal, so only this assembly can use it.
 */
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    [DataContract]
    class JSONListItemAllFields : JSONBase
    {
        public JSONListItemAllFields() { }
        
        public static explicit operator JSONListItemAllFields(string inJson)
        {
            return JsonResponseParser<JSONListItemAllFields>.Parse(inJson);
        }
        [DataMember(Name = "odata.metadata")]
        public string odata_metadata { get; set; }
        [DataMember(Name = "odata.type")]
        public string odata_type { get; set; }
        [DataMember(Name = "odata.id")]
        public string odata_id { get; set; }
        [DataMember(Name = "odata.etag")]
        public string odata_etag { get; set; }
        [DataMember(Name = "odata.editLink")]
        public string odata_editLink { get; set; }
        [DataMember()]
        public int FileSystemObjectType { get; set; }
        /// <summary>
        /// DataMember matches keys by exact, case-sensitive name, so the keys Id and ID fill this
        /// property and the ID property below separately; removing either leaves that key unread.
        /// </summary>
        [DataMember()]
        public int Id { get; set; }
        [DataMember()]
        public string ServerRedirectedEmbedUri { get; set; }
        [DataMember()]
        public string ServerRedirectedEmbedUrl { get; set; }
        [DataMember()]
        public string ContentTypeId { get; set; }
        [DataMember()]
        public object ComplianceAssetId { get; set; }
        [DataMember()]
        public object Title { get; set; }
        [DataMember()]
        public int EditorId { get; set; }
        [DataMember()]
        public int AuthorId { get; set; }
        [DataMember()]
        public int ID { get; set; }
        [DataMember()]
        public string Created { get; set; }
        [DataMember()]
        public string Modified { get; set; }
        /// <summary>
        /// The OData__ prefix is kept as written because the property name itself is the JSON key
        /// it binds to.
        /// </summary>
        [DataMember()]
        public object OData__CopySource { get; set; }
        [DataMember()]
        public object CheckoutUserId { get; set; }
        [DataMember()]
        public string OData__UIVersionString { get; set; }
        [DataMember()]
        public string GUID { get; set; }
    }
}
