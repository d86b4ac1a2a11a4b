/*
 * Holds a list of JSONSiteUser entries through JSONCollectionBase. A JSON string can be cast
 * explicitly to the collection, which passes the text to JsonResponseParser.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    [DataContract]
    class JSONSiteUserCollection : JSONCollectionBase<JSONSiteUser>
    {
        public JSONSiteUserCollection()
            : base()
        {

        }

        public static explicit operator JSONSiteUserCollection(string inJson)
        {
            return JsonResponseParser<JSONSiteUserCollection>.Parse(inJson);
        }
    }
}
