/*
 * Data contract for one Graph page range, serialized with the keys "@odata.type", "start" and
 * "end". The type tag has a default, so a new range carries it even when only start and end are
 * set, as CreatePrintJob does for its 1 to 999 default.
 */
using System.Runtime.Serialization;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    [DataContract]
    public class PrinterPageRange
    {
        private string _odataType = "microsoft.graph.printerPageRange";

        private int _start;

        private int _end;

        public PrinterPageRange()
        {
           
        }

        [DataMember(Name = "@odata.type")]
        public string OdataType
        {
            get => _odataType;
            set => _odataType = value;
        }

        [DataMember()]
        public int start
        {
            get => _start;
            set => _start = value;
        }

        [DataMember()]
        public int end
        {
            get => _end;
            set => _end = value;
        }
    }
}
