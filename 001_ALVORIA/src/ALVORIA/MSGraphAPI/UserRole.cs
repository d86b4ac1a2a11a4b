/*
 * Parses role entries from pipe-delimited strings and compares them by RoleId alone.
 */
namespace ALVORIA.MSGraphAPI
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class UserRole
    {
        /// <summary>
        /// Expects "name|bool|guid|source". Fewer than four parts throws IndexOutOfRangeException,
        /// a bad flag or GUID throws FormatException, and parts beyond the fourth are ignored.
        /// </summary>
        public UserRole(string inRawValue)
        {
            string[] parts = inRawValue.Split('|');
            RoleName = parts[0];
            PapalRelevant = bool.Parse(parts[1].ToLower());
            RoleId = Guid.Parse(parts[2]);
            RoleSource = parts[3];
        }


        [DataMember]
        public string RoleName { get; set; }

        [DataMember]
        public string RoleSource { get; set; }

        [DataMember]
        public bool PapalRelevant { get; set; }

        [DataMember]
        public Guid RoleId { get; set; }
    }


    /// <summary>
    /// Two roles with the same RoleId count as one whatever their names or sources, so Distinct
    /// with this comparer keeps the first role for each id.
    /// </summary>
    public class UserRoleComparer : IEqualityComparer<UserRole>
    {
        public bool Equals(UserRole x, UserRole y)
        {
            return x.RoleId.Equals(y.RoleId);
        }

        public int GetHashCode(UserRole obj)
        {
            return obj.RoleId.GetHashCode();
        }
    }

}
