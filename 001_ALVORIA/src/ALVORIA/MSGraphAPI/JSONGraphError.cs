/*
 * Wraps an Error object parsed from JSON through an explicit string conversion.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ALVORIA.MSGraphAPI
{
    public class JSONGraphError
    {

        static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(JSONGraphError));
        public static explicit operator JSONGraphError(string inJson)
        {
            // Any exception during parsing is swallowed and null is returned, unlike
            // AssignedLicenseCollection, which throws.
            try
            {
                return (JSONGraphError)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
            }
            catch { }

            return null;
        }
        public Error error
        {
            get;
            set;
        }
    }
}
