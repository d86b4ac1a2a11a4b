using System.Runtime.Serialization;

namespace PrintIx.JSON
{
    /// <summary>
    /// One localized display name of a vendor capability: the locale and its text.
    /// </summary>
    [DataContract]
    public class DisplayNameLocalized
    {
        [DataMember(Name = "locale")]
        public string Locale { get; set; }

        [DataMember(Name = "value")]
        public string Value { get; set; }
    }
}
