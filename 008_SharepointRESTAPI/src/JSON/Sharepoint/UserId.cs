/*
 * Holds a user's name identifier and the issuer of that identifier, read from the nested UserId
 * object of a site user.
 */
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    [DataContract]
    class UserId
    {
        [DataMember]
        public string NameId { get; set; }
        [DataMember]
        public string NameIdIssuer { get; set; }

        public UserId()
        {

        }
    }
}
