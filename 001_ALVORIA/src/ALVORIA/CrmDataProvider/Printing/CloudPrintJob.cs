/*
 * Data contract for a print job result: the serializer maps the lowercase success and message
 * members, each backed by a private field.
 */
using System.Runtime.Serialization;

namespace ALVORIA.CrmDataProvider.Printing
{
    [DataContract]
    public class CloudPrintJob
    {
        private bool ____success;
        private string ____message;

        [DataMember]
        public bool success { get => ____success; set => ____success = value; }
        [DataMember]
        public string message { get => ____message; set => ____message = value; }
    }
}
