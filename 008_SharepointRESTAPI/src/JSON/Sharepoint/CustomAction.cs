/*
 * Describes a custom action as data contracts: one element with its client-side component,
 * registration, location and rights data, and a wrapper that holds a list of them under the JSON
 * key Items. Each type's explicit string conversion passes the raw JSON to JsonResponseParser for
 * that same type, so a cast such as (JSONCustomActionElements)json gives a filled object.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    [DataContract]
    public class JSONCustomActionElement : JSONBase
    {

        public JSONCustomActionElement() { }

        /// <summary>
        /// Unlike the other entity types here, this one maps no odata.* keys, so there is no
        /// property to hold such keys if the input has them.
        /// </summary>
        public static explicit operator JSONCustomActionElement(string inJson)
        {
            return JsonResponseParser<JSONCustomActionElement>.Parse(inJson);
        }
        [DataMember()]
        public string ClientSideComponentId { get; set; }
        [DataMember()]
        public string ClientSideComponentProperties { get; set; }
        [DataMember()]
        public object CommandUIExtension { get; set; }
        [DataMember()]
        public string Id { get; set; }
        [DataMember()]
        public object EnabledScript { get; set; }
        [DataMember()]
        public string ImageUrl { get; set; }
        [DataMember()]
        public string Location { get; set; }
        [DataMember()]
        public string RegistrationId { get; set; }
        [DataMember()]
        public int RegistrationType { get; set; }
        [DataMember()]
        public bool RequireSiteAdministrator { get; set; }
        /// <summary>
        /// A nested JSONRights object under the key Rights, not a flat string pair.
        /// </summary>
        [DataMember()]
        public JSONRights Rights { get; set; }
        [DataMember()]
        public string Title { get; set; }
        [DataMember()]
        public string UrlAction { get; set; }
    }

    [DataContract]
    public class JSONCustomActionElements : JSONBase
    {
        public JSONCustomActionElements() { }
        public static explicit operator JSONCustomActionElements(string inJson)
        {
            return JsonResponseParser<JSONCustomActionElements>.Parse(inJson);
        }

        [DataMember()]
        public List<JSONCustomActionElement> Items { get; set; }
    }
}
