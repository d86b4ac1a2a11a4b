/*
 * Describes a printer's capabilities and turns chosen options into ticket fragments.
 * Capabilities.PrinterCapabilities flattens each attributed PrinterCDD10 property into a
 * PrinterCapability whose CapabilityItem list is read from the option objects by property name.
 * When a capability value implements ITicketProvider it is kept on the PrinterCapability, and its
 * ToTicket later turns one chosen SimpleOption into a string such as duplex:type=1. Several
 * providers map DataKey onto a nested Type enum, so that enum's member order fixes the numbers
 * sent.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class Capabilities
    {
        PrinterCDD10 ____printer;
        private string __Version;

        public PrinterCDD10 printer { get => ____printer; set => ____printer = value; }
        public string version { get => __Version; set => __Version = value; }

        public List<PrinterCapability> PrinterCapabilities
        {
            get
            {
                List<PrinterCapability> pc = new List<PrinterCapability>();
                object po;
                PrinterCapabilities pca;
                // Reflects over the declared PrinterCDD10 type, not the runtime type of printer,
                // so properties that exist only on a subclass are not found.
                foreach (PropertyInfo pi in typeof(PrinterCDD10).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    pca = (PrinterCapabilities)pi.GetCustomAttribute(typeof(PrinterCapabilities), true);
                    if (pca != null)
                    {
                        try
                        {
                            // If printer is null this throws for an instance property, and the
                            // empty catch skips it, so a Capabilities without a printer yields an
                            // empty list.
                            po = pi.GetValue(this.printer);
                            PrinterCapability pcp = new PrinterCapability()
                            {
                                capabilitValues = new List<CapabilityItem>()
                            };
                            pcp.Name = pi.Name;
                            pcp.DisplayName = pca.CapabilityName;
                            pcp.ReflectedType = typeof(string);
                            pcp.SelectionType = pca.SelectionType;
                            pcp.DataType = pca.DataType;
                            pcp.TicketProvider = po as ITicketProvider;

                            // A capability whose value is null is left out of the result entirely
                            // rather than added with no items.
                            if (po != null)
                            {
                                if (po is System.Collections.IEnumerable)
                                {
                                    pcp.ReflectedType = typeof(System.Collections.IEnumerable);

                                    foreach (object pax in ((System.Collections.IEnumerable)po))
                                    {
                                        CapabilityItem ci = new CapabilityItem(pax.GetProperty<string>(CapabilityItem.PROP_NAME_DATAVALUE, null, BindingFlags.Instance | BindingFlags.Public), pax.GetProperty<string>(CapabilityItem.PROP_NAME_DISPLAYVALUE, null, BindingFlags.Instance | BindingFlags.Public), pax.GetProperty<bool>(CapabilityItem.PROP_NAME_DEFAULT_VALUE, null, BindingFlags.Instance | BindingFlags.Public));
                                        // The vendor id comes from a second property whose name
                                        // ResourceLookup supplies; the linked option is set only
                                        // when the element is a SimpleOption.
                                        ci.SetVendorId(pax.GetProperty<string>(ResourceLookup.ars(-1282917224), null, BindingFlags.Instance | BindingFlags.Public));
                                        ci.SetLinkedOption(pax as SimpleOption);
                                        pcp.capabilitValues.Add(ci);
                                    }
                                }
                                else if (!string.IsNullOrEmpty(pca.CollectionName))
                                {
                                    // Items are otherwise taken from the property named by
                                    // CollectionName on the value's runtime type. If that property
                                    // is missing, the capability is still added with no items; if
                                    // it returns null, the foreach throws and the capability is
                                    // dropped.
                                    PropertyInfo p = po.GetType().GetProperty(pca.CollectionName, BindingFlags.Instance | BindingFlags.Public);
                                    if (p != null)
                                    {
                                        foreach (object pax in ((System.Collections.IEnumerable)p.GetValue(po)))
                                        {
                                            CapabilityItem ci = new CapabilityItem(pax.GetProperty<string>(CapabilityItem.PROP_NAME_DATAVALUE, null, BindingFlags.Instance | BindingFlags.Public), pax.GetProperty<string>(CapabilityItem.PROP_NAME_DISPLAYVALUE, null, BindingFlags.Instance | BindingFlags.Public), pax.GetProperty<bool>(CapabilityItem.PROP_NAME_DEFAULT_VALUE, null, BindingFlags.Instance | BindingFlags.Public));
                                            ci.SetVendorId(pax.GetProperty<string>(ResourceLookup.ars(-1282917224), null, BindingFlags.Instance | BindingFlags.Public));
                                            ci.SetLinkedOption(pax as SimpleOption);
                                            pcp.capabilitValues.Add(ci);
                                        }
                                    }
                                }
                                // Added only after every item converts: any exception in this
                                // block is swallowed by the catch, drops this capability, and the
                                // loop moves on to the next property.
                                pc.Add(pcp);
                            }
                        }
                        catch { }
                    }
                }
                return pc;
            }
        }
    }
    public class Collate : SimpleOption, ITicketProvider
    {
        public string ToTicket(SimpleOption actualValue)
        {
            return "nosort=false";
        }
    }
    public class ColorPrinter : ITicketProvider
    {
        List<SimpleOption> ____options;
        public List<SimpleOption> option { get => ____options; set => ____options = value; }

        public string ToTicket(SimpleOption actualValue)
        {
            // Example: DataKey CUSTOM_COLOR parses to 2, giving color:type=2&vendor_id= followed
            // by the vendor id and a resource string; a key naming no member makes Enum.Parse
            // throw ArgumentException.
            return "color:type=" + (int)Enum.Parse(typeof(Type), actualValue.DataKey) + "&vendor_id=" + actualValue.vendor_id + ResourceLookup.ars(-1282919622);
        }
        /// <summary>
        /// Inside this class Type means this enum, not System.Type, so typeof(Type) above reads
        /// these names and their order gives the numbers 0 to 4.
        /// </summary>
        enum Type { STANDARD_COLOR, STANDARD_MONOCHROME, CUSTOM_COLOR, CUSTOM_MONOCHROME, AUTO };
    }
    public class Copies : SimpleOption, ITicketProvider
    {
        public string ToTicket(SimpleOption actualValue)
        {
            // The copy count comes from this Copies option's own DisplayName; actualValue supplies
            // only the collate setting.
            return "copies=" + this.DisplayName + "&document_collate=" + actualValue.DataKey + ResourceLookup.ars(-1282919622);
        }
    }
    public class Current
    {
        private int ____timeout;
        public int xmpp_timeout_value { get => ____timeout; set => ____timeout = value; }
    }
    public class DPIOption : SimpleOption
    {
        public int vertical_dpi { get; set; }
        public int horizontal_dpi { get; set; }
        public override string DataKey
        {
            get
            {
                // Vertical comes first: vertical 600 and horizontal 300 give DataKey 600x300 and
                // DisplayName 600 x 300 DPI.
                return vertical_dpi + "x" + horizontal_dpi;
            }
        }
        public override string DisplayName
        {
            get
            {
                return vertical_dpi + " x " + horizontal_dpi + " DPI";
            }
        }
    }
    public class Dpi : ITicketProvider
    {
        List<DPIOption> ____options;
        public List<DPIOption> option { get => ____options; set => ____options = value; }

        public string ToTicket(SimpleOption actualValue)
        {
            // An option that is not a DPIOption makes this cast throw InvalidCastException; the
            // ticket lists horizontal before vertical, the reverse of DataKey.
            DPIOption d = (DPIOption)actualValue;
            return $"dpi:horizontal_dpi={d.horizontal_dpi}&vertical_dpi={d.vertical_dpi}&vendor_id={d.vendor_id}";
        }
    }
    public class Duplex : ITicketProvider
    {
        List<SimpleOption> ____options;
        public List<SimpleOption> option { get => ____options; set => ____options = value; }

        public string ToTicket(SimpleOption actualValue)
        {
            // LONG_EDGE maps through the nested enum to duplex:type=1; no vendor_id is added to
            // this ticket.
            return string.Format("duplex:type={0}", (int)Enum.Parse(typeof(Type), actualValue.DataKey));
        }

        enum Type { NO_DUPLEX, LONG_EDGE, SHORT_EDGE }
    }
    public class FitToPage : ITicketProvider
    {
        List<SimpleOption> ____options;
        public List<SimpleOption> option { get => ____options; set => ____options = value; }
        public string ToTicket(SimpleOption actualValue)
        {
            // The DataKey goes into the ticket as is, with no enum mapping.
            return string.Format("fit_to_page:type={0}", actualValue.DataKey);
        }
    }
}
