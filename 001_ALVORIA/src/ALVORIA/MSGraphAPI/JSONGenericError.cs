/*
 * Reads an error_description field from JSON through an explicit string conversion.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ALVORIA.MSGraphAPI
{
    public class JSONGenericError
    {

        static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(JSONGenericError));
        public static explicit operator JSONGenericError(string inJson)
        {
            // Any parse failure is swallowed and yields null, so callers must null-check the
            // result.
            try
            {
                return (JSONGenericError)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
            }
            catch { }

            return null;

        }
        public string error_description
        {
            get;
            set;
        }

    }
}
