/*
 * Holds a link read from JSON and a flag for whether its href is templated; Links uses it for its
 * next member.
 */
using System.Runtime.Serialization;

namespace PrintIx.JSON
{
    [DataContract]
    public class Next
    {
        private string _href;
        private bool _templated;

        [DataMember(Name = "href")]
        public string Href { get => _href; set => _href = value; }
        [DataMember(Name = "templated")]
        public bool Templated { get => _templated; set => _templated = value; }
    }
}
