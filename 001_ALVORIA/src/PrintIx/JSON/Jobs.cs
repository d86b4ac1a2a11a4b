/*
 * Holds a link read from JSON, with a flag telling whether its href is a template that still needs
 * values.
 */
using System.Runtime.Serialization;

namespace PrintIx.JSON
{
    [DataContract]
    public class Jobs
    {
        private string _href;
        private bool _templated;

        [DataMember(Name = "href")]
        public string Href { get => _href; set => _href = value; }
        [DataMember(Name = "templated")]
        public bool Templated { get => _templated; set => _templated = value; }
    }
}
