/*
 * Holds the href of a job's printer link read from JSON.
 */
using System.Runtime.Serialization;

namespace PrintIx.JSON
{
    [DataContract]
    public class Printer
    {
        private string _href;

        [DataMember(Name = "href")]
        public string Href { get => _href; set => _href = value; }
    }
}
