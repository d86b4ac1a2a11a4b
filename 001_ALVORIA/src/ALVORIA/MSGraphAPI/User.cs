/*
 * Represents a directory user deserialized from JSON, plus derived flags used when mirroring that
 * user into CRM. The explicit string cast runs a shared DataContractJsonSerializer, which fills
 * only the members marked [DataMember]; the other properties are not set by that path. CrmMapping
 * ties CRM attribute names to delegates that compute a value from a User, and GetCrmLikeValue
 * looks a name up and calls its delegate. Several read-only properties are aliases over
 * userPrincipalName, mail and the boolean flags.
 */
namespace ALVORIA.MSGraphAPI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.IO;
    using Microsoft.Xrm.Sdk;
    using Microsoft.Xrm.Sdk.Client;
    using Microsoft.Xrm.Sdk.Messages;
    using Microsoft.Xrm.Sdk.Query;

    [DataContract]
    public class User
    {
        public User()
        { }


        /// <summary>
        /// Built once per type and shared by every cast, so the data contract is reflected only one
        /// time.
        /// </summary>
        private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(User));


        /// <summary>
        /// Keyed by CRM attribute name, and entries that return null give no value for that
        /// attribute. For bm_licensename with {"A": false, "B": true}, the delegate returns "B",
        /// the first true key in the dictionary's enumeration order, or null if no key is true.
        /// bm_teamusage is true for a team member, or for a non-team member whose IsCrmLicensed is
        /// false and IsPerAppAssumed is true.
        /// </summary>
        public static Dictionary<string, Func<User, object>> CrmMapping = new Dictionary<string, Func<User, object>>()
        {
            {"alvoria_anyydesk", (User u) => {return null;}}
            ,{"alvoria_anydesknummer", (User u) => {return null;}}
            ,{CrmEnums.User.bm_position, (User u) => {return null;}}
            ,{CrmEnums.User.bm_rufnummer, (User u) => {return null;}}
            ,{CrmEnums.User.bm_curimso, (User u) => {return u.officeLocation;}}
            ,{CrmEnums.User.bm_mutterfirma, (User u) => {return null;}}
            ,{CrmEnums.User.bm_plz, (User u) => {return null;}}
            ,{CrmEnums.User.bm_licensename, (User u) => {return u.LicenseNamesCrmRelevant.Where(lic => lic.Value).Select(lic => lic.Key.ToString()).FirstOrDefault();}}
            ,{CrmEnums.User.bm_teammember_dueto, (User u) => {return u.TeamMemberReason;}}
            ,{CrmEnums.User.bm_teamusage, (User u) => {return u.IsTeamMember || (!u.IsCrmLicensed && u.IsPerAppAssumed);}}            
        };      


        /// <summary>
        /// Encodes the text as UTF-8 and reads it from a memory stream; malformed JSON makes
        /// ReadObject throw a SerializationException.
        /// </summary>
        public static explicit operator User(string inJson)
        {
            return (User)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }


        public string odatacontext { get; set; }

        public string id { get; set; }

        public List<object> businessPhones { get; set; }

        public string displayName { get; set; }

        public string givenName { get; set; }

        public object jobTitle { get; set; }

        public string mail { get; set; }

        public object mobilePhone { get; set; }

        public object officeLocation { get; set; }

        public object preferredLanguage { get; set; }

        public string surname { get; set; }

        [DataMember]
        public string userPrincipalName { get; set; }

        /// <summary>
        /// These initializers apply to objects made with new User(). The flags are DataMember, so
        /// the serializer reads and writes them.
        /// </summary>
        [DataMember]
        public bool IsTeamMember { get; set; } = true;

        [DataMember]
        public bool IsPerAppAssumed { get; set; } = false;

        [DataMember]
        public bool IsCrmLicensed { get; set; } = false;

        [DataMember]
        public bool IsOrphaned { get; set; } = false;

        [DataMember]
        public bool IsExternal { get; set; } = false;

        public string TeamMemberReason { get; set; }

        /// <summary>The directory's accountEnabled flag; true when the JSON lacks it.</summary>
        [DataMember(Name = "accountEnabled")]
        public bool AccountEnabled { get; set; } = true;

        /// <summary>The sign-in name, which CRM keeps as the user's domain name.</summary>
        public string DomainName => userPrincipalName;

        public string UPN => userPrincipalName;

        public string upn => userPrincipalName;

        public string emailAddress => mail;

        /// <summary>The licences this user holds, as the team member cache keeps them.</summary>
        [DataMember]
        public UPNLicense SkuLicense { get; set; }

        /// <summary>Team members are the users with read-only (team member) access.</summary>
        public bool UserIsReadOnlyUsers => IsTeamMember;

        public bool UserIsLicensed => IsCrmLicensed;

        public bool IsGuest => IsExternal;


        [DataMember]
        public List<AssignedLicense> assignedLicenses { get; set; }


        /// <summary>
        /// Maps licence names to whether they count for CRM. The bm_licensename entry of CrmMapping
        /// reads it.
        /// </summary>
        public Dictionary<string, bool> LicenseNamesCrmRelevant { get; set; } = new Dictionary<string, bool>();

        public List<UserRole> UserRoles { get; set; } = new List<UserRole>();


        /// <summary>
        /// Unknown names return string.Empty, while mapped placeholder entries return null, so
        /// callers can tell an unmapped attribute from an empty one: "alvoria_anyydesk" gives null
        /// and "unknown" gives "".
        /// </summary>
        public static object GetCrmLikeValue(User inUser, string inName)
        {
            if (CrmMapping.ContainsKey(inName))
                return CrmMapping[inName](inUser);
            return string.Empty;
        }
    }

}
