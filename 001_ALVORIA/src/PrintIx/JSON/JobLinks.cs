/*
 * Groups the three links a job carries: to itself, to its printer and to its upload completion.
 * Each is read from a nested JSON object, and absent ones stay null.
 */
using System.Runtime.Serialization;

namespace PrintIx.JSON
{
    [DataContract]
    public class JobLinks
    {
        private Self _self;
        private Printer _printer;
        private UploadCompleted _uploadCompleted;

        [DataMember(Name = "self")]
        public Self Self { get => _self; set => _self = value; }
        [DataMember(Name = "printer")]
        public Printer Printer { get => _printer; set => _printer = value; }
        [DataMember(Name = "uploadCompleted")]
        public UploadCompleted UploadCompleted { get => _uploadCompleted; set => _uploadCompleted = value; }
    }
}
