/*
 * Describes printer records as data contracts and provides a wrapper that parses a JSON list of
 * them. Each printer carries scalar fields plus nested capability and computer objects, which the
 * serializer fills from the nested JSON objects under "capabilities" and "computer". The
 * collection's explicit string conversion expects the JSON root to be a bare array, reads it with
 * a serializer typed to the list, and stores the result in a new wrapper. The print-rate type
 * pairs a numeric rate with its unit string.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
namespace PrintNode.JSON
{
    [DataContract]
    public class JSONPrintNodePrinter
    {
        private JSONPrintNodeCapabilities _capabilities;
        private JSONPrintNodeComputer _computer;
        /// <summary>
        /// Kept as the raw string from the JSON; no date parsing is done here, so callers that need
        /// a DateTime must convert it themselves.
        /// </summary>
        private string _createTimestamp;
        /// <summary>
        /// Binds to the JSON key "default"; since that word is a C# keyword, the property is named
        /// Default and the field _default.
        /// </summary>
        private bool _default;
        private string _description;
        private int _id;
        private string _name;
        private string _state;
        [DataMember(Name = "capabilities")]
        public JSONPrintNodeCapabilities Capabilities
        {
            get
            {
                return _capabilities;
            }
            set
            {
                _capabilities = value;
            }
        }
        [DataMember(Name = "computer")]
        public JSONPrintNodeComputer Computer
        {
            get
            {
                return _computer;
            }
            set
            {
                _computer = value;
            }
        }
        [DataMember(Name = "createTimestamp")]
        public string CreateTimestamp
        {
            get
            {
                return _createTimestamp;
            }
            set
            {
                _createTimestamp = value;
            }
        }
        [DataMember(Name = "default")]
        public bool Default
        {
            get
            {
                return _default;
            }
            set
            {
                _default = value;
            }
        }
        [DataMember(Name = "description")]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }
        [DataMember(Name = "id")]
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        [DataMember(Name = "name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        [DataMember(Name = "state")]
        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }
    }
    [DataContract]
    public class JSONPrintNodePrinterCollection
    {
        private static DataContractJsonSerializer roSerializer;

        static JSONPrintNodePrinterCollection()
        {
            // Typed to List<JSONPrintNodePrinter>, not to the wrapper, so the input must be an
            // array such as [{"id":1,"name":"A"}]. A root-level object like {"value":[...]} does
            // not match this contract.
            DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(typeof(List<JSONPrintNodePrinter>), new DataContractJsonSerializerSettings
            {
                UseSimpleDictionaryFormat = true
            });
            roSerializer = dataContractJsonSerializer;
        }

        private List<JSONPrintNodePrinter> _printers;
        /// <summary>
        /// Builds a fresh wrapper on each call, so results of separate parses never share a list.
        /// As with any string-to-bytes step, a null input throws before parsing, and bad JSON
        /// throws from ReadObject.
        /// </summary>
        public static explicit operator JSONPrintNodePrinterCollection(string inJson)
        {
            JSONPrintNodePrinterCollection jSONPrintNodePrinterCollection = new JSONPrintNodePrinterCollection();
            DataContractJsonSerializer dataContractJsonSerializer = roSerializer;
            Encoding uTF = Encoding.UTF8;
            MemoryStream stream = new MemoryStream(uTF.GetBytes(inJson));
            jSONPrintNodePrinterCollection.Printers = dataContractJsonSerializer.ReadObject(stream) as List<JSONPrintNodePrinter>;
            return jSONPrintNodePrinterCollection;
        }

        /// <summary>
        /// The "value" name applies only when the wrapper itself goes through a data-contract
        /// serializer; the string conversion above fills this property directly and never reads
        /// that key.
        /// </summary>
        [DataMember(Name = "value")]
        public List<JSONPrintNodePrinter> Printers
        {
            get
            {
                return _printers;
            }
            set
            {
                _printers = value;
            }
        }
    }
    [DataContract]
    public class JSONPrintNodePrintrate
    {
        /// <summary>
        /// Holds a whole number only, so the rate must arrive as an integer JSON value; its meaning
        /// depends on the accompanying unit string.
        /// </summary>
        private int _rate;
        private string _unit;
        [DataMember(Name = "rate")]
        public int Rate
        {
            get
            {
                return _rate;
            }
            set
            {
                _rate = value;
            }
        }
        [DataMember(Name = "unit")]
        public string Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                _unit = value;
            }
        }
    }
}
