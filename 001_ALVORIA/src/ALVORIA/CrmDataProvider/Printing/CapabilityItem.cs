/*
 * Holds one selectable value of a printer capability: its data value, its display text and whether
 * it is the default, plus an optional vendor id, the option object it was built from and a free
 * Tag. The three JSON names are also the property names Capabilities reads from each option
 * object. Renaming a constant therefore changes both serialization and that lookup.
 */
using ALVORIA.CrmDataProvider.Printing.GoogleCloud;

namespace ALVORIA.CrmDataProvider.Printing
{
    public class CapabilityItem
    {
        public const string PROP_NAME_DATAVALUE = "name";
        public const string PROP_NAME_DISPLAYVALUE = "psk:DisplayName";
        public const string PROP_NAME_DEFAULT_VALUE = "default";

        string ____dataValue;
        string ____displayValue;
        bool ____isDefaut;
        string ___vendorID;
        /// <summary>
        /// Stays null when the object this item was built from is not a SimpleOption.
        /// </summary>
        private SimpleOption linkCDD;

        public CapabilityItem(string inDataValue, string inDisplayValue, bool inIsDefault)
        {
            SetDataValue(inDataValue);
            SetDisplayValue(inDisplayValue);
            SetDefaultFlag(inIsDefault);
        }

        [Newtonsoft.Json.JsonProperty(PROP_NAME_DATAVALUE)]
        public string DataValue
        {
            get
            {
                return ____dataValue;
            }
        }
        private void SetDataValue(string a)
        {
            ____dataValue = a;
        }

        [Newtonsoft.Json.JsonProperty(PROP_NAME_DISPLAYVALUE)]
        public string DisplayValue
        {
            get
            {
                return ____displayValue;
            }
        }
        private void SetDisplayValue(string a)
        {
            ____displayValue = a;
        }

        [Newtonsoft.Json.JsonProperty(PROP_NAME_DEFAULT_VALUE)]
        public bool IsDefault
        {
            get
            {
                return ____isDefaut;
            }
        }
        /// <summary>
        /// The data and display setters are private, but this one is internal, so code in the
        /// assembly can change the default after construction.
        /// </summary>
        internal void SetDefaultFlag(bool a)
        {
            ____isDefaut = a;
        }

        public string VendorId
        {
            get
            {
                return ___vendorID;
            }
        }
        internal void SetVendorId(string a)
        {
            ___vendorID = a;
        }

        public SimpleOption LinkedCDDOption
        {
            get
            {
                return linkCDD;
            }
        }
        internal void SetLinkedOption(SimpleOption a)
        {
            linkCDD = a;
        }

        public object Tag { get; set; }
    }
}
