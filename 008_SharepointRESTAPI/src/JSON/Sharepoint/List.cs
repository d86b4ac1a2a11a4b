/*
 * Represents a list's metadata from a JSON response as a data contract, with an internal
 * collection type for responses that return several lists. Besides flat values, some members are
 * themselves data contract types, namely JSONCurrentChangeToken, JSONCustomActionElements and
 * JSONPathEntry, so nested JSON objects under those keys map onto typed objects rather than
 * strings. Each type is built by an explicit string cast that calls JsonResponseParser for that
 * type, and the odata.* keys bind to underscore names via DataMember Name.
 */
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    [DataContract]
    public class JSONList : JSONBase
    {
        public JSONList() { }

        /// <summary>
        /// Unlike JSONField and JSONFile, no odata.metadata key is mapped here, while odata.etag
        /// is.
        /// </summary>
        public static explicit operator JSONList(string inJson)
        {
            return JsonResponseParser<JSONList>.Parse(inJson);
        }
        [DataMember(Name = "odata.type")]
        public string odata_type { get; set; }
        [DataMember(Name = "odata.id")]
        public string odata_id { get; set; }
        [DataMember(Name = "odata.etag")]
        public string odata_etag { get; set; }
        [DataMember(Name = "odata.editLink")]
        public string odata_editLink { get; set; }
        [DataMember()]
        public bool AllowContentTypes { get; set; }
        [DataMember()]
        public int BaseTemplate { get; set; }
        [DataMember()]
        public int BaseType { get; set; }
        [DataMember()]
        public bool ContentTypesEnabled { get; set; }
        [DataMember()]
        public bool CrawlNonDefaultViews { get; set; }
        [DataMember()]
        public string Created { get; set; }
        /// <summary>
        /// A nested object, not a string; the token text sits in its StringValue member.
        /// </summary>
        [DataMember()]
        public JSONCurrentChangeToken CurrentChangeToken { get; set; }
        /// <summary>
        /// Bound to JSONCustomActionElements, which in turn reads its entries from a key named
        /// Items inside this object.
        /// </summary>
        [DataMember()]
        public JSONCustomActionElements CustomActionElements { get; set; }
        [DataMember()]
        public string DefaultContentApprovalWorkflowId { get; set; }
        [DataMember()]
        public bool DefaultItemOpenUseListSetting { get; set; }
        [DataMember()]
        public string Description { get; set; }
        [DataMember()]
        public string Direction { get; set; }
        [DataMember()]
        public bool DisableGridEditing { get; set; }
        [DataMember()]
        public string DocumentTemplateUrl { get; set; }
        [DataMember()]
        public int DraftVersionVisibility { get; set; }
        [DataMember()]
        public bool EnableAttachments { get; set; }
        [DataMember()]
        public bool EnableFolderCreation { get; set; }
        [DataMember()]
        public bool EnableMinorVersions { get; set; }
        [DataMember()]
        public bool EnableModeration { get; set; }
        [DataMember()]
        public bool EnableRequestSignOff { get; set; }
        [DataMember()]
        public bool EnableVersioning { get; set; }
        [DataMember()]
        public string EntityTypeName { get; set; }
        [DataMember()]
        public bool ExemptFromBlockDownloadOfNonViewableFiles { get; set; }
        [DataMember()]
        public bool FileSavePostProcessingEnabled { get; set; }
        [DataMember()]
        public bool ForceCheckout { get; set; }
        [DataMember()]
        public bool HasExternalDataSource { get; set; }
        [DataMember()]
        public bool Hidden { get; set; }
        [DataMember()]
        public string Id { get; set; }
        /// <summary>
        /// ImagePath and ParentWebPath are nested objects carrying a DecodedUrl, while ImageUrl and
        /// ParentWebUrl next to them are plain strings.
        /// </summary>
        [DataMember()]
        public JSONPathEntry ImagePath { get; set; }
        [DataMember()]
        public string ImageUrl { get; set; }
        [DataMember()]
        public bool IrmEnabled { get; set; }
        [DataMember()]
        public bool IrmExpire { get; set; }
        [DataMember()]
        public bool IrmReject { get; set; }
        [DataMember()]
        public bool IsApplicationList { get; set; }
        [DataMember()]
        public bool IsCatalog { get; set; }
        [DataMember()]
        public bool IsPrivate { get; set; }
        /// <summary>
        /// Int members such as ItemCount, BaseTemplate and the version limits read 0 when their key
        /// is absent, which can't be told apart from a real 0.
        /// </summary>
        [DataMember()]
        public int ItemCount { get; set; }
        /// <summary>
        /// Every date member of this type is a string as received; no conversion or time zone
        /// handling is applied.
        /// </summary>
        [DataMember()]
        public string LastItemDeletedDate { get; set; }
        [DataMember()]
        public string LastItemModifiedDate { get; set; }
        [DataMember()]
        public string LastItemUserModifiedDate { get; set; }
        [DataMember()]
        public int ListExperienceOptions { get; set; }
        [DataMember()]
        public string ListItemEntityTypeFullName { get; set; }
        [DataMember()]
        public int MajorVersionLimit { get; set; }
        [DataMember()]
        public int MajorWithMinorVersionsLimit { get; set; }
        [DataMember()]
        public bool MultipleDataList { get; set; }
        [DataMember()]
        public bool NoCrawl { get; set; }
        [DataMember()]
        public JSONPathEntry ParentWebPath { get; set; }
        [DataMember()]
        public string ParentWebUrl { get; set; }
        [DataMember()]
        public bool ParserDisabled { get; set; }
        [DataMember()]
        public bool ServerTemplateCanCreateFolders { get; set; }
        [DataMember()]
        public string TemplateFeatureId { get; set; }
        [DataMember()]
        public string Title { get; set; }
    }

    /// <summary>
    /// Adds only the string conversion to JSONCollectionBase&lt;JSONList&gt;; being internal, it is
    /// visible only inside this assembly.
    /// </summary>
    [DataContract]
    class JSONListCollection : JSONCollectionBase<JSONList>
    {
        public JSONListCollection() { }
        public static explicit operator JSONListCollection(string inJson)
        {
            return JsonResponseParser<JSONListCollection>.Parse(inJson);
        }

    }
}
