/*
 * Reads locking-user data that arrives wrapped in an outer object under the key d: JSONLockingUser
 * maps that key to Details, and JSONLockingUserDetails holds the login, email, principal name and
 * LockedByUser values. Only the outer type has a string cast, which calls JsonResponseParser, so
 * parsing starts there.
 */
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    [DataContract]
    public class JSONLockingUser : JSONBase
    {
        public JSONLockingUser() { }

        public static explicit operator JSONLockingUser(string inJson)
        {
            return JsonResponseParser<JSONLockingUser>.Parse(inJson);
        }
        [DataMember(Name = "d")]
        public JSONLockingUserDetails Details { get; set; }
    }

    [DataContract]
    public class JSONLockingUserDetails : JSONBase
    {
        public JSONLockingUserDetails() { }
        [DataMember()]
        public string LoginName { get; set; }
        [DataMember()]
        public string Email { get; set; }
        [DataMember()]
        public string UserPrincipalName { get; set; }
        [DataMember()]
        public object LockedByUser { get; set; }
    }
}
