/*
 * Describes one site user as returned in JSON by the SharePoint REST API, for DataContract
 * serialization. Each DataMember property takes one field of the response. The three OData
 * metadata fields have dotted JSON names, which are mapped onto underscore properties. The nested
 * UserId object is read into a UserId instance. A string can be cast explicitly to this type,
 * which hands the text to JsonResponseParser.
 */
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{

    [DataContract]
    class JSONSiteUser : JSONBase
    {
        [DataMember(Name = "odata.type")]
        public string odata_type { get; set; }
        [DataMember(Name = "odata.id")]
        public string odata_id { get; set; }
        [DataMember(Name = "odata.editLink")]
        public string odata_editLink { get; set; }
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public bool IsHiddenInUI { get; set; }
        [DataMember]
        public string LoginName { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public int PrincipalType { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public bool IsEmailAuthenticationGuestUser { get; set; }
        [DataMember]
        public bool IsShareByEmailGuestUser { get; set; }
        [DataMember]
        public bool IsSiteAdmin { get; set; }
        [DataMember]
        public UserId UserId { get; set; }

        public JSONSiteUser()
            : base()
        {

        }

        public static explicit operator JSONSiteUser(string inJson)
        {
            return JsonResponseParser<JSONSiteUser>.Parse(inJson);
        }
    }
}
