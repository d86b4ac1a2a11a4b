using System.Collections.Generic;
using System.Runtime.Serialization;
namespace PrintNode.JSON
{
    /// <summary>
    /// What a printer reports it can do; PrintNodePrinter turns these into printer capabilities.
    /// </summary>
    [DataContract]
    public class JSONPrintNodeCapabilities
    {
        [DataMember(Name = "bins")]
        public List<string> Bins { get; set; } = new List<string>();

        [DataMember(Name = "collate")]
        public bool Collate { get; set; }

        [DataMember(Name = "color")]
        public bool Color { get; set; }

        [DataMember(Name = "copies")]
        public int Copies { get; set; }

        [DataMember(Name = "dpis")]
        public List<string> Dpis { get; set; } = new List<string>();

        [DataMember(Name = "duplex")]
        public bool Duplex { get; set; }

        [DataMember(Name = "papers")]
        public JSONPrintNodePapers Papers { get; set; }
    }
}
