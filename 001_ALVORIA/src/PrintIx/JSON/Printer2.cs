/*
 * Describes a printer's capabilities as a JSON data contract. Each property maps one snake_case
 * JSON key to a nested contract type or a list of them. Vendor-specific settings are carried in
 * VendorCapability entries. Only members marked DataMember take part in serialization. The class
 * has no constructor logic and no checks, so whatever the payload holds is stored as given.
 */
namespace PrintIx.JSON
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Printer2
    {
        /// <summary>
        /// A key missing from the payload leaves its field null, so readers must check before
        /// dereferencing.
        /// </summary>
        private MediaSize mediaSize;
        private System.Collections.Generic.List<SupportedContentType> supportedContentType;
        private Copies copies;
        private Color color;
        private System.Collections.Generic.List<VendorCapability> vendorCapability;

        [DataMember(Name = "media_size")]
        public MediaSize MediaSize
        {
            get
            {
                return this.mediaSize;
            }

            set
            {
                this.mediaSize = value;
            }
        }

        /// <summary>
        /// A list, because one printer can report several accepted content types, each with its own
        /// minimum version.
        /// </summary>
        [DataMember(Name = "supported_content_type")]
        public System.Collections.Generic.List<SupportedContentType> SupportedContentType
        {
            get
            {
                return this.supportedContentType;
            }

            set
            {
                this.supportedContentType = value;
            }
        }

        [DataMember(Name = "copies")]
        public Copies Copies
        {
            get
            {
                return this.copies;
            }

            set
            {
                this.copies = value;
            }
        }

        [DataMember(Name = "color")]
        public Color Color
        {
            get
            {
                return this.color;
            }

            set
            {
                this.color = value;
            }
        }

        [DataMember(Name = "vendor_capability")]
        public System.Collections.Generic.List<VendorCapability> VendorCapability
        {
            get
            {
                return this.vendorCapability;
            }

            set
            {
                this.vendorCapability = value;
            }
        }
    }
}
