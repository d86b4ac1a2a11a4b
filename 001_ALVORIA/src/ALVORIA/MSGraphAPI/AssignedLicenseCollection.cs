/*
 * Parses a JSON page of licenses into a typed list through an explicit string conversion, mapping
 * the @odata.context and value keys to properties.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ALVORIA.MSGraphAPI
{
    [DataContract]
    public class AssignedLicenseCollection
    {
        [DataMember(Name = "@odata.context")]
        public string odatacontext
        {
            get;set;
        }

        [DataMember(Name = "value")]
        public List<AssignedLicense> Licenses { get; set; }

        static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(AssignedLicenseCollection));
        public static explicit operator AssignedLicenseCollection(string inJson)
        {
            // Malformed JSON is not caught here, so the serializer's exception reaches the caller.
            return (AssignedLicenseCollection)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }
    }
}
