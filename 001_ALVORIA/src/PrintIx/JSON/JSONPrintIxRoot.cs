/*
 * Reads a JSON object whose "_links" member maps tenant names to tenant link entries, then stamps
 * each tenant with its own key. The cast uses the serializer set up in the static constructor, and
 * name lookups rely on that stamping.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace PrintIx.JSON
{
    [DataContract]
    public class JSONPrintIxRoot
    {
        private static DataContractJsonSerializer roSerializer;
        private Dictionary<string, PrintIxTenant> _printTenantsCollection;

        static JSONPrintIxRoot()
        {
            // Simple dictionary format makes the JSON object's property names the dictionary keys,
            // instead of an array of key and value pairs.
            DataContractJsonSerializerSettings loSettings = new DataContractJsonSerializerSettings
            {
                UseSimpleDictionaryFormat = true
            };

            roSerializer = new DataContractJsonSerializer(typeof(JSONPrintIxRoot),loSettings);
        }
        
        public static explicit operator JSONPrintIxRoot(string inJson)
        {
            var loReturn = default(JSONPrintIxRoot);

            loReturn = (JSONPrintIxRoot) roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));

            // TenantName is not a data member, so this loop is its only source after a cast.
            foreach (var loTenant in loReturn.PrintTenantsCollection)
            {
                loTenant.Value.TenantName = loTenant.Key;
            }

            return loReturn;
        }

        [DataMember(Name = "_links")]
        public Dictionary<string, PrintIxTenant> PrintTenantsCollection { get => _printTenantsCollection; set => _printTenantsCollection = value; }

        public IEnumerable<string> TenantNames => PrintTenantsCollection.Keys;

        public PrintIxTenant Default => PrintTenantsCollection.FirstOrDefault().Value;

        /// <summary>
        /// Matches on the stamped TenantName, and yields null when no tenant has that name.
        /// </summary>
        public PrintIxTenant this[string inTenantName] =>
            PrintTenantsCollection.Where(loT => loT.Value.TenantName == inTenantName).FirstOrDefault().Value;

    }
}
