/*
 * Holds the outcome of updating one field of a list item, as one entry of a SharePoint update
 * response: field name and value, item id, whether an exception occurred, and its message. An
 * explicit cast from a JSON string parses it through JsonResponseParser.
 */
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    [DataContract]
    class JSONUpdateListItemResponse : JSONBase
    {
        [DataMember]
        public string ErrorMessage { get; set; }
        [DataMember]
        public string FieldName { get; set; }
        [DataMember]
        public string FieldValue { get; set; }
        [DataMember]
        public bool HasException { get; set; }
        [DataMember]
        public int ItemId { get; set; }

        public JSONUpdateListItemResponse() : base()
        {

        }

        public static explicit operator JSONUpdateListItemResponse(string inJson)
        {
            return JsonResponseParser<JSONUpdateListItemResponse>.Parse(inJson);
        }
    }
}
