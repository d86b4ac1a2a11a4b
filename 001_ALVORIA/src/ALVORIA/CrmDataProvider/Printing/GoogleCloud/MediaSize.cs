using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class MediaSize:ITicketProvider
	{
        private List<MediaSizeOption> _option;
		public List<MediaSizeOption> option
		{
            get
            {
                return this._option;
            }
            set
            {
                this._option = value;
            }
        }
		/// <summary>
		/// Every fragment uses the fixed key "Custom.A4" whatever size is chosen; width goes under
		/// vendor_id, and custom_display_name appears twice, first with the height and then with
		/// vendor_id.
		/// </summary>
		public string ToTicket(SimpleOption actualValue)
		{
            return "   \"Custom.A4\": { " +
                "\"vendor_id\": "
                    +((MediaSizeOption)actualValue).width_microns + "," +
                 "\"custom_display_name\": "
                    +((MediaSizeOption)actualValue).height_microns + "," +

                 "\"custom_display_name\": "
                    + actualValue.vendor_id
                 +"}";
        }
    }
}
