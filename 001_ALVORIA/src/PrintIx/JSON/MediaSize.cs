/*
 * Wraps the list of options read from the JSON member named option.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PrintIx.JSON
{
    [DataContract]
    public class MediaSize
    {
        private List<Option> _option;

        [DataMember(Name = "option")]
        public List<Option> Option { get => _option; set => _option = value; }
    }
}
