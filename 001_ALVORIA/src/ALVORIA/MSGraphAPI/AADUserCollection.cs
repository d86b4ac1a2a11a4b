namespace ALVORIA.MSGraphAPI
{
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Text;

    /// <summary>
    /// One page of the directory's user listing as Graph sends it; MsGraphAPI.GetUsers turns the
    /// pages into a UserCollection.
    /// </summary>
    [DataContract]
    public class AADUserCollection
    {
        private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(AADUserCollection));

        public static explicit operator AADUserCollection(string inJson)
        {
            return (AADUserCollection)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }

        [DataMember(Name = "@odata.context")]
        public string odatacontext { get; set; }

        [DataMember(Name = "@odata.nextLink")]
        public string NextLink { get; set; }

        [DataMember(Name = "value")]
        public List<AADUser> AADUsers { get; set; }
    }

    /// <summary>
    /// A directory user with the fields the licence count reads.
    /// </summary>
    [DataContract]
    public class AADUser
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string userPrincipalName { get; set; }

        [DataMember]
        public bool IsTeamMember { get; set; } = true;

        [DataMember]
        public List<AssignedLicense> assignedLicenses { get; set; }
    }
}
