/*
 * One vendor-defined printer capability from the printer's JSON description. It gives an id, a
 * display name, a type string, localized display names, and a TypedValueCap holding its value type
 * and default. Printer2 holds a list of these. All values are stored as received, with no checks.
 */
namespace PrintIx.JSON
{
    using System.Runtime.Serialization;

    [DataContract]
    public class VendorCapability
    {
        private string id;
        private string displayName;
        private string type;
        /// <summary>
        /// One entry per localized display name; null when the payload omits the key.
        /// </summary>
        private System.Collections.Generic.List<DisplayNameLocalized> displayNameLocalized;
        private TypedValueCap typedValueCap;

        [DataMember(Name = "id")]
        public string Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
            }
        }

        [DataMember(Name = "display_name")]
        public string DisplayName
        {
            get
            {
                return this.displayName;
            }

            set
            {
                this.displayName = value;
            }
        }

        [DataMember(Name = "type")]
        public string Type
        {
            get
            {
                return this.type;
            }

            set
            {
                this.type = value;
            }
        }

        [DataMember(Name = "display_name_localized")]
        public System.Collections.Generic.List<DisplayNameLocalized> DisplayNameLocalized
        {
            get
            {
                return this.displayNameLocalized;
            }

            set
            {
                this.displayNameLocalized = value;
            }
        }

        /// <summary>
        /// Describes the capability's value type and default value as strings; null when the key is
        /// absent.
        /// </summary>
        [DataMember(Name = "typed_value_cap")]
        public TypedValueCap TypedValueCap
        {
            get
            {
                return this.typedValueCap;
            }

            set
            {
                this.typedValueCap = value;
            }
        }
    }
}
