using System.Runtime.Serialization;
namespace PrintNode.JSON
{
    /// <summary>
    /// The computer a printer is attached to.
    /// </summary>
    [DataContract]
    public class JSONPrintNodeComputer
    {
        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "hostname")]
        public string Hostname { get; set; }

        [DataMember(Name = "state")]
        public string State { get; set; }
    }
}
