/*
 * Reads a JSON reply whose top-level "d" object is one SPListItemVersion. Casting a string to this
 * type encodes it as UTF-8 into a memory stream and parses it with a single static serializer.
 */
namespace NORVIRA
{
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using System.IO;

    [DataContract]
    public class SPListItemVersionResponse
    {
        SPListItemVersion result = null;
        [DataMember(Name = "d")]
        public SPListItemVersion Response { get => result; set => result = value; }
        static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(SPListItemVersionResponse));
        public static explicit operator SPListItemVersionResponse(string inJson)
        {
            return (SPListItemVersionResponse)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }
    }
}
