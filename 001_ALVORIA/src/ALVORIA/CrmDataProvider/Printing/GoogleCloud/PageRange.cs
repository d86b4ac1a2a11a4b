/*
 * Holds a list of page intervals behind private accessors; its ToTicket returns null for any value
 * passed.
 */
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class PageRange : ITicketProvider
    {
        List<Interval> interval;
        List<Interval> GetInterval()
        {
            return this.interval;
        }
        void SetInterval(List<Interval> interval)
        {
            this.interval = interval;
        }
        public string ToTicket(SimpleOption actualValue)
        {
            return null;
        }
    }
}
