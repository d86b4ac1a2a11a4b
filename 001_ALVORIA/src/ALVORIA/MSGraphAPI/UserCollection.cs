/*
 * Holds one page of a Microsoft Graph user list, with the users taken from the "value" array. The
 * explicit string cast deserializes the whole page with a shared serializer.
 */
namespace ALVORIA.MSGraphAPI
{
    using System.Collections.Generic;
    using System.Text;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.IO;

    [DataContract]
    public class UserCollection
    {
        private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(UserCollection));


        public static explicit operator UserCollection(string inJson)
        {
            return (UserCollection)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }



        [DataMember(Name = "@odata.context")]
        public string odatacontext { get; set; }


        /// <summary>
        /// Present only while more pages remain, and null when the JSON has no nextLink.
        /// </summary>
        [DataMember(Name = "@odata.nextLink")]
        public string NextLink { get; set; }


        [DataMember(Name = "value")]
        public List<User> Users { get; set; }
    }

}
