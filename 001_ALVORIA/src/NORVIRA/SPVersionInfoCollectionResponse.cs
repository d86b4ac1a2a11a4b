/*
 * Reads a JSON version list whose top-level "d" object holds a "results" array, which becomes
 * SPVersionInfoCollection and then SPVersionInfo entries. Casting a string parses it as UTF-8
 * through one static serializer that every call shares.
 */
namespace NORVIRA
{
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using System.IO;

    [DataContract]
    public class SPVersionInfoCollectionResponse
    {
        SPVersionInfoCollection result = null;
        [DataMember(Name = "d")]
        public SPVersionInfoCollection Response { get => result; set => result = value; }
        static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(SPVersionInfoCollectionResponse));
        public static explicit operator SPVersionInfoCollectionResponse(string inJson)
        {
            return (SPVersionInfoCollectionResponse)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }
    }
}
