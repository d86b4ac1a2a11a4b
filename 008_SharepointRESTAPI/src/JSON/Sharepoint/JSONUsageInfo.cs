/*
 * Carries a site's usage figures as read from a SharePoint REST response. Bandwidth, discussion
 * storage, hits, storage and visits arrive as strings; only the share of storage used is read as a
 * number. A JSON string can be cast explicitly to this type via JsonResponseParser.
 */
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    [DataContract]
    class JSONUsageInfo : JSONBase
    {
        [DataMember(Name = "odata.metadata")]
        public string odata_metadata { get; set; }
        [DataMember]
        public string Bandwidth { get; set; }
        [DataMember]
        public string DiscussionStorage { get; set; }
        [DataMember]
        public string Hits { get; set; }
        [DataMember]
        public string Storage { get; set; }
        [DataMember]
        public double StoragePercentageUsed { get; set; }
        [DataMember]
        public string Visits { get; set; }

        public JSONUsageInfo() : base()
        {

        }

        public static explicit operator JSONUsageInfo(string inJson)
        {
            return JsonResponseParser<JSONUsageInfo>.Parse(inJson);
        }
    }
}
