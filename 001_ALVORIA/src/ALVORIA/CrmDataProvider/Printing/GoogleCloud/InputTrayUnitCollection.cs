/*
 * List of a printer's input tray options that renders a chosen tray as a ticket fragment.
 */
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class InputTrayUnitCollection:List<InputTrayUnit>, ITicketProvider
    {
        /// <summary>
        /// DataKey goes into type: vendor_id "t1" with key "AUTO" gives "Input Tray": {"vendor_id":
        /// "t1","type": "AUTO"}.
        /// </summary>
        public string ToTicket(SimpleOption actualValue)
		{
            return "\"Input Tray\": {"+
                        "\"vendor_id\": \""+ actualValue.vendor_id+"\","+
                        "\"type\": \"" + actualValue.DataKey + "\"" +
                    "}";
                
                
        }
    }
}
