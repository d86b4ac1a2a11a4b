/*
 * Holds the media size options a printer offers and turns a chosen one into a media_size ticket
 * fragment.
 */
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
		/// Builds the media_size fragment from the chosen size: width_microns, height_microns and
		/// the quoted vendor_id.
		/// </summary>
		public string ToTicket(SimpleOption actualValue)
		{
            // actualValue must be a MediaSizeOption or the cast throws. Width 210000, height
            // 297000 and vendor_id "v1" give three spaces, then "media_size": { "width_microns":
            // 210000,"height_microns": 297000,"vendor_id": "v1"}.
            return "   \"media_size\": { " +
                "\"width_microns\": "
                    +((MediaSizeOption)actualValue).width_microns + "," +
                 "\"height_microns\": "
                    +((MediaSizeOption)actualValue).height_microns + "," +

                 "\"vendor_id\": \""
                    + actualValue.vendor_id
                 +"\"}";
        }
    }
}
