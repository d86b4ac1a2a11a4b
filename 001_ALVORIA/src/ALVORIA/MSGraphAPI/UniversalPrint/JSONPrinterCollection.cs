/*
 * Parses one JSON page of printers into an object. The explicit string conversion passes the UTF-8
 * bytes to a single static serializer, which fills the "value" array with JSONUniversalPrinter
 * items and stores the two OData metadata keys as plain strings. Any key missing from the input
 * leaves its member null.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    [DataContract()]
    public class JSONPrinterCollection
    {
        private string nextLink;

        private string odataContext;

        private List<JSONUniversalPrinter> printers;

        private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(JSONPrinterCollection));

        /// <summary>
        /// Malformed JSON makes ReadObject throw, and a null string fails in GetBytes before any
        /// parsing starts.
        /// </summary>
        public static explicit operator JSONPrinterCollection(string inJson)
        {
            return (JSONPrinterCollection)roSerializer.ReadObject((Stream)new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }

        [DataMember(Name = "@odata.nextLink")]
        public string NextLink
        {
            get
            {
                return nextLink;
            }
            set
            {
                nextLink = value;
            }
        }

        [DataMember(Name = "@odata.context")]
        public string OdataContext
        {
            get
            {
                return odataContext;
            }
            set
            {
                odataContext = value;
            }
        }

        [DataMember(Name = "value")]
        public List<JSONUniversalPrinter> Printers
        {
            get
            {
                return printers;
            }
            set
            {
                printers = value;
            }
        }
    }
}
