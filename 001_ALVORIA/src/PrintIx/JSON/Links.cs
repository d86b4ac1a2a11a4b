/*
 * Collects the links of a printer listing: self, next, submit and jobs, each a nested JSON object.
 * Any link absent from the JSON stays null, so callers must check before following one.
 */
using System.Runtime.Serialization;

namespace PrintIx.JSON
{
    [DataContract]
    public class Links
    {
        private Self _self;
        private Next _next;
        private Submit _submit;
        private Jobs _jobs;

        [DataMember(Name = "self")]
        public Self Self { get => _self; set => _self = value; }
        [DataMember(Name = "next")]
        public Next Next { get => _next; set => _next = value; }
        [DataMember(Name = "submit")]
        public Submit Submit { get => _submit; set => _submit = value; }
        [DataMember(Name = "jobs")]
        public Jobs Jobs { get => _jobs; set => _jobs = value; }
    }
}
