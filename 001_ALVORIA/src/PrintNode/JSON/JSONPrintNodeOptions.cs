using System.Runtime.Serialization;
namespace PrintNode.JSON
{
    /// <summary>
    /// Options of one print job; members left null are not sent, so the printer's defaults apply.
    /// </summary>
    [DataContract]
    public class JSONPrintNodeOptions
    {
        [DataMember(Name = "bin", EmitDefaultValue = false)]
        public string Bin { get; set; }

        [DataMember(Name = "collate", EmitDefaultValue = false)]
        public bool? Collate { get; set; }

        [DataMember(Name = "color", EmitDefaultValue = false)]
        public bool? Color { get; set; }

        [DataMember(Name = "copies", EmitDefaultValue = false)]
        public int? Copies { get; set; }

        [DataMember(Name = "dpi", EmitDefaultValue = false)]
        public string Dpi { get; set; }

        [DataMember(Name = "duplex", EmitDefaultValue = false)]
        public string Duplex { get; set; }

        [DataMember(Name = "pages", EmitDefaultValue = false)]
        public string Pages { get; set; }

        [DataMember(Name = "paper", EmitDefaultValue = false)]
        public string Paper { get; set; }

        [DataMember(Name = "rotate", EmitDefaultValue = false)]
        public int? Rotate { get; set; }
    }
}
