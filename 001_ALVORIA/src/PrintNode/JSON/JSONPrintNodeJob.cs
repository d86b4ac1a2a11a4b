using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
namespace PrintNode.JSON
{
    /// <summary>
    /// A print job as posted to the service: the printer, the content and its kind, the options.
    /// </summary>
    [DataContract]
    public class JSONPrintNodeJob
    {
        public enum eContentType
        {
            pdf_uri,
            pdf_base64,
            raw_uri,
            raw_base64
        }

        [DataMember(Name = "printerId")]
        public int PrinterId { get; set; }

        public eContentType ContentType { get; set; }

        [DataMember(Name = "contentType")]
        private string ContentTypeName
        {
            get { return ContentType.ToString(); }
            set { ContentType = (eContentType)System.Enum.Parse(typeof(eContentType), value); }
        }

        [DataMember(Name = "content")]
        public string Content { get; set; }

        [DataMember(Name = "source")]
        public string Source { get; set; } = "ALVORIA";

        [DataMember(Name = "options", EmitDefaultValue = false)]
        public JSONPrintNodeOptions Options { get; set; }

        /// <summary>
        /// The job as UTF-8 JSON, rewound to its start; the caller disposes it.
        /// </summary>
        public MemoryStream ToJsonStreamUTF8()
        {
            var stream = new MemoryStream();
            new DataContractJsonSerializer(typeof(JSONPrintNodeJob)).WriteObject(stream, this);
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }
    }
}
