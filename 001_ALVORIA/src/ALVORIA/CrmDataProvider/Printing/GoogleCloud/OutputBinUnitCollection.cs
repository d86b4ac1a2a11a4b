/*
 * List of output bin options that renders a chosen bin as an "Output Bin" fragment, with its
 * vendor_id and its DataKey as type.
 */
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class OutputBinUnitCollection:List<OutputBinUnit>, ITicketProvider
	{
		public string ToTicket(SimpleOption actualValue)
		{
            return "\"Output Bin\": {" +
                        "\"vendor_id\": \"" + actualValue.vendor_id + "\","+
                        "\"type\": \"" + actualValue.DataKey + "\"" +
                    "}";
		}
    }
}
