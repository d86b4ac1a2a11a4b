/*
 * Data contract for a printer list result: a success flag and the CloudPrinter entries, under
 * lowercase member names that the serializer uses as keys.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ALVORIA.CrmDataProvider.Printing
{
    [DataContract]
    public class CloudPrinters
    {
        private bool ____success;
        private List<CloudPrinter> ____printers;

        [DataMember]
        public bool success { get => ____success; set => ____success = value; }
        [DataMember]
        public List<CloudPrinter> printers { get => ____printers; set => ____printers = value; }
    }
}
