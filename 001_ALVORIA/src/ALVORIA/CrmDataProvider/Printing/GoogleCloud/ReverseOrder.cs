/*
 * Describes the reverse page order capability: its JSON shape, the two page orders it offers, and
 * how a chosen option becomes a print ticket fragment. SimpleOption is the general option record
 * used here, and converts implicitly to CapabilityItem. SupportedContentTypeCollection lists
 * content types and adds no ticket text.
 */
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class ReverseOrder : ITicketProvider
    {
        [Newtonsoft.Json.JsonProperty("default")]
        public bool? defaultValue { get; set; }
        public List<SimpleOption> option { get; set; }

        /// <summary>
        /// Default is fixed at false, the TopBottom order, whatever defaultValue holds.
        /// </summary>
        public static bool Default { get { return false; } }

        /// <summary>
        /// The two page orders; each is the xsd:boolean text ToTicket writes for it.
        /// </summary>
        public static class Possibles
        {
            public const string TopBottom = "false";
            public const string BottomTop = "true";
        }

        public ReverseOrder()
        {
            // Both orders are offered, with TopBottom marked as the default choice.
            option = new List<SimpleOption>();
            option.Add(new SimpleOption() { is_default = true, custom_display_name = Possibles.TopBottom, type = Possibles.TopBottom });
            option.Add(new SimpleOption() { is_default = false, custom_display_name = Possibles.BottomTop, type = Possibles.BottomTop });
        }
        public string ToTicket(SimpleOption actualValue)
        {
            // DataKey is the option's type, so TopBottom writes false and BottomTop writes true; a
            // null actualValue throws NullReferenceException.
            return string.Format("<psf:ParameterInit name=\"FS_REVERSE_PAGE_ORDER\">\r\n<psf:Value xsi:type=\"xsd:boolean\">{0}</psf:Value>\r\n</psf:ParameterInit>", actualValue.DataKey);
        }
    }


    public class SimpleOption
    {
        public string vendor_id { get; set; }
        public bool? is_default { get; set; }
        public string type { get; set; }
        public string custom_display_name { get; set; }
        /// <summary>
        /// Falls back to type when no custom display name is set.
        /// </summary>
        public virtual string DisplayName { get { return (custom_display_name ?? type); } }
        public virtual string DataKey { get { return type; } }
        /// <summary>
        /// A missing is_default counts as false.
        /// </summary>
        public virtual bool IsDefault { get { return (is_default.HasValue) ? is_default.Value : false; } }
        /// <summary>
        /// Copies key, display name and default flag into the item, then attaches the vendor id and
        /// the option itself so the item can lead back to it.
        /// </summary>
        public static implicit operator CapabilityItem(SimpleOption d)
        {
            var item = new CapabilityItem(d.DataKey, d.DisplayName, d.IsDefault);
            item.SetVendorId(d.vendor_id);
            item.SetLinkedOption(d);
            return item;
        }
    }

    public class SupportedContentType
    {
        public string content_type { get; set; }
    }

    public class SupportedContentTypeCollection :  List<SupportedContentType>, ITicketProvider
    {
        /// <summary>
        /// Content types contribute nothing to the ticket; this returns null for any option.
        /// </summary>
        public string ToTicket(SimpleOption actualValue)
        {
            return null;
        }
    }
}
