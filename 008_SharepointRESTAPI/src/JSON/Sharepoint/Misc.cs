/*
 * Gathers the smaller data contracts used by the other response types: permission masks, context
 * info, change token, path entry, rights, role definitions and the error shapes. Types deriving
 * from JSONBase get an explicit string cast that calls JsonResponseParser for that type;
 * BasePermissions, JSONMessage and JSONOdataError have none and are filled as nested members of
 * other contracts. JSONError's cast, unlike the others here, catches a parse failure and returns
 * an UnspecificError built from the raw text.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    /// <summary>
    /// High and Low hold the mask as two strings, the same shape as JSONRights; this class does not
    /// derive from JSONBase and is filled as the BasePermissions member of JSONRoleDefinition.
    /// </summary>
    [DataContract]
    public class BasePermissions
    {
        public BasePermissions() { }
        [DataMember()]
        public string High { get; set; }
        [DataMember()]
        public string Low { get; set; }
    }

    [DataContract]
    internal class JSONActionResponse : JSONBase
    {
        public JSONActionResponse() { }
        public static explicit operator JSONActionResponse(string inJson)
        {
            return JsonResponseParser<JSONActionResponse>.Parse(inJson);
        }
        /// <summary>
        /// Same two members as JSONNullResponse; the dotted keys odata.metadata and odata.null need
        /// DataMember Name to bind.
        /// </summary>
        [DataMember(Name = "odata.metadata")]
        public string odata_metadata { get; set; }

        [DataMember(Name = "odata.null")]
        public bool odata_null { get; set; }
    }

    /// <summary>
    /// CreatedOn has no DataMember, so it is outside the data contract and never read from the
    /// response; its value comes only from its UtcNow initializer when an instance is constructed.
    /// </summary>
    [DataContract]
    public class JSONContextInfo : JSONBase
    {
        public JSONContextInfo() { }

        public static explicit operator JSONContextInfo(string inJson)
        {
            return JsonResponseParser<JSONContextInfo>.Parse(inJson);
        }

        [DataMember(Name = "odata.metadata")]
        public string odata_metadata { get; set; }

        [DataMember()]
        public int FormDigestTimeoutSeconds { get; set; }
        [DataMember()]
        public string FormDigestValue { get; set; }
        [DataMember()]
        public string LibraryVersion { get; set; }
        [DataMember()]
        public string SiteFullUrl { get; set; }
        [DataMember()]
        public List<string> SupportedSchemaVersions { get; set; }
        [DataMember()]
        public string WebFullUrl { get; set; }
        // Not Sent
        public System.DateTime CreatedOn { get; set; } = System.DateTime.UtcNow;
    }

    [DataContract]
    public class JSONCurrentChangeToken : JSONBase
    {
        public JSONCurrentChangeToken() { }

        public static explicit operator JSONCurrentChangeToken(string inJson)
        {
            return JsonResponseParser<JSONCurrentChangeToken>.Parse(inJson);
        }
        [DataMember()]
        public string StringValue { get; set; }
    }

    [DataContract]
    public class JSONError : JSONBase
    {
        public JSONError()
        {
        }

        /// <summary>
        /// Any parse failure, including text that is not JSON at all, falls to the bare catch,
        /// which wraps the original text in UnspecificError; since that is returned as a JSONError,
        /// it must derive from it, and bad input yields an object instead of an exception.
        /// </summary>
        public static explicit operator JSONError(string inJson)
        {
            try
            {
                return JsonResponseParser<JSONError>.Parse(inJson);
            }
            catch
            {
                return new UnspecificError(inJson);
            }
        }

        /// <summary>
        /// Binds the odata.error object, whose code and message, with lang and value, come through
        /// JSONOdataError and JSONMessage.
        /// </summary>
        [DataMember(Name = "odata.error")]
        public JSONOdataError odata_error { get; set; }
    }

    [DataContract]
    public class JSONMessage
    {
        public JSONMessage() { }
        [DataMember()]
        public string lang { get; set; }
        [DataMember()]
        public string value { get; set; }
    }

    [DataContract]
    internal class JSONNullResponse : JSONBase
    {
        public JSONNullResponse() { }
        /// <summary>
        /// Same members as JSONActionResponse, kept as a separate internal type with its own cast.
        /// </summary>
        public static explicit operator JSONNullResponse(string inJson)
        {
            return JsonResponseParser<JSONNullResponse>.Parse(inJson);
        }
        [DataMember(Name = "odata.metadata")]
        public string odata_metadata { get; set; }

        [DataMember(Name = "odata.null")]
        public bool odata_null { get; set; }
    }

    [DataContract]
    public class JSONOdataError
    {
        public JSONOdataError() { }
        [DataMember()]
        public string code { get; set; }
        [DataMember()]
        public JSONMessage message { get; set; }
    }

    /// <summary>
    /// DecodedUrl is its only member; JSONList uses this type for ImagePath and ParentWebPath.
    /// </summary>
    [DataContract]
    public class JSONPathEntry : JSONBase
    {
        public JSONPathEntry() { }

        public static explicit operator JSONPathEntry(string inJson)
        {
            return JsonResponseParser<JSONPathEntry>.Parse(inJson);
        }
        [DataMember()]
        public string DecodedUrl { get; set; }
    }

    /// <summary>
    /// Same High and Low string pair as BasePermissions, but derived from JSONBase with its own
    /// cast; JSONCustomActionElement holds one as Rights.
    /// </summary>
    [DataContract]
    public class JSONRights : JSONBase
    {
        public JSONRights() { }

        public static explicit operator JSONRights(string inJson)
        {
            return JsonResponseParser<JSONRights>.Parse(inJson);
        }
        [DataMember()]
        public string High { get; set; }
        [DataMember()]
        public string Low { get; set; }
    }

    [DataContract]
    internal class JSONRoleDefinition : JSONBase
    {
        public JSONRoleDefinition() { }

        public static explicit operator JSONRoleDefinition(string inJson)
        {
            return JsonResponseParser<JSONRoleDefinition>.Parse(inJson);
        }
        [DataMember(Name = "odata.type")]
        public string odata_type { get; set; }
        [DataMember(Name = "odata.id")]
        public string odata_id { get; set; }
        [DataMember(Name = "odata.editLink")]
        public string odata_editLink { get; set; }
        [DataMember()]
        public BasePermissions BasePermissions { get; set; }
        [DataMember()]
        public string Description { get; set; }
        [DataMember()]
        public bool Hidden { get; set; }
        [DataMember()]
        public int Id { get; set; }
        [DataMember()]
        public string Name { get; set; }
        [DataMember()]
        public int Order { get; set; }
        [DataMember()]
        public int RoleTypeKind { get; set; }
    }

    /// <summary>
    /// Derives from JSONBase rather than JSONCollectionBase&lt;T&gt; like the other collections
    /// here, and maps the JSON key value onto Items itself.
    /// </summary>
    [DataContract]
    internal class JSONRoleDefinitionCollection : JSONBase
    {
        public JSONRoleDefinitionCollection() { }
        public static explicit operator JSONRoleDefinitionCollection(string inJson)
        {
            return JsonResponseParser<JSONRoleDefinitionCollection>.Parse(inJson);
        }
        [DataMember(Name = "odata.metadata")]
        public string odata_metadata { get; set; }
        /// <summary>
        /// Name = "value" is needed because the property is called Items; without it the member
        /// would look for a key named Items and stay null.
        /// </summary>
        [DataMember(Name = "value")]
        public List<JSONRoleDefinition> Items { get; set; }
    }
}
