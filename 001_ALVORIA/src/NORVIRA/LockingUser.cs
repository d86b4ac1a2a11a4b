/*
 * Two data-contract classes for serialization: LockingUser wraps one LockingUserDetails, which
 * carries three strings. With DataContract, only members marked DataMember are serialized, and
 * because no Name is given they keep the property names d, LoginName, Email and UserPrincipalName.
 */
using System.Runtime.Serialization;

namespace NORVIRA
{
    [DataContract]
    public class LockingUser
    {
        LockingUserDetails dField;

        [DataMember]
        public LockingUserDetails d
        {
            get { return this.dField; }
            set { this.dField = value; }
        }
    }

    [DataContract]
    public class LockingUserDetails
    {
        string loginNameField;
        string emailField;
        string userPrincipalNameField;

        [DataMember]
        public string LoginName
        {
            get { return this.loginNameField; }
            set { this.loginNameField = value; }
        }

        [DataMember]
        public string Email
        {
            get { return this.emailField; }
            set { this.emailField = value; }
        }

        [DataMember]
        public string UserPrincipalName
        {
            get { return this.userPrincipalNameField; }
            set { this.userPrincipalNameField = value; }
        }
    }
}
