/*
 * Deserializes a paged printer listing from JSON text into one object holding the success flag,
 * message, printer list, paging data and link set. An explicit cast from string runs the shared
 * serializer over the UTF-8 bytes of that string.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace PrintIx.JSON
{
    [DataContract]
    public class JSONPrintIxPrinterCollection
    {
        /// <summary>
        /// Built once for the type and reused by every cast.
        /// </summary>
        private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(JSONPrintIxPrinterCollection));

        private Links _links;
        private bool _success;
        private string _message;
        private List<JSONPrintIxPrinter> _printers;
        private Page _page;

        /// <summary>
        /// Malformed JSON makes ReadObject throw, and members absent from the JSON stay null, or
        /// false for Success.
        /// </summary>
        public static explicit operator JSONPrintIxPrinterCollection(string inJson)
        {
            return (JSONPrintIxPrinterCollection) roSerializer.ReadObject(
                new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }

        [DataMember(Name = "_links")]
        public Links Links { get => _links; set => _links = value; }
        [DataMember(Name = "success")]
        public bool Success { get => _success; set => _success = value; }
        [DataMember(Name = "message")]
        public string Message { get => _message; set => _message = value; }
        [DataMember(Name = "printers")]
        public List<JSONPrintIxPrinter> Printers { get => _printers; set => _printers = value; }
        [DataMember(Name = "page")]
        public Page Page { get => _page; set => _page = value; }
    }
}
