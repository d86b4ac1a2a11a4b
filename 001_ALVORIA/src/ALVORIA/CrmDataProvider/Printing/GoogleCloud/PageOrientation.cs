/*
 * Holds page orientation options and writes the chosen one as a numeric vendor_id in a ticket
 * fragment.
 */
using System;
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class PageOrientation:ITicketProvider
    {
        /// <summary>
        /// Values run PORTRAIT 0, LANDSCAPE 1, AUTO 2; ToTicket emits these numbers, so reordering
        /// the members changes the ticket.
        /// </summary>
        enum Type
        {
            PORTRAIT,
            LANDSCAPE,
            AUTO
        }
        private List<SimpleOption> _option;
		public List<SimpleOption> option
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
        /// Enum.Parse matches case-sensitively and throws on an unknown or null DataKey.
        /// "LANDSCAPE" gives "Page orientation": { "vendor_id": 1}.
        /// </summary>
        public string ToTicket(SimpleOption actualValue)
        {
            return "   \"Page orientation\": { " +
                    "\"vendor_id\": "
                    + (int)Enum.Parse(typeof(Type), actualValue.DataKey) +
                 "}";
        }
    }
}
