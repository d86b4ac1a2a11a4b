/*
 * Plain data holder with seven private fields, each read and written directly by one property with
 * no checks or conversion, so unset strings stay null and FormDigestTimeoutSeconds stays 0. Its
 * __metadata property holds a Metadata instance from this namespace.
 */
namespace NORVIRA
{
    public class GetContextWebInformation
    {
        Metadata metadataField;
        /// <summary>
        /// Kept as a whole number of seconds; nothing here converts or bounds it, so a zero or
        /// negative value is stored as given.
        /// </summary>
        int formDigestTimeoutSecondsField;
        string formDigestValueField;
        string libraryVersionField;
        string siteFullUrlField;
        SupportedSchemaVersions supportedSchemaVersionsField;
        string webFullUrlField;

        public Metadata __metadata
        {
            get { return this.metadataField; }
            set { this.metadataField = value; }
        }

        public int FormDigestTimeoutSeconds
        {
            get { return this.formDigestTimeoutSecondsField; }
            set { this.formDigestTimeoutSecondsField = value; }
        }

        public string FormDigestValue
        {
            get { return this.formDigestValueField; }
            set { this.formDigestValueField = value; }
        }

        public string LibraryVersion
        {
            get { return this.libraryVersionField; }
            set { this.libraryVersionField = value; }
        }

        public string SiteFullUrl
        {
            get { return this.siteFullUrlField; }
            set { this.siteFullUrlField = value; }
        }

        public SupportedSchemaVersions SupportedSchemaVersions
        {
            get { return this.supportedSchemaVersionsField; }
            set { this.supportedSchemaVersionsField = value; }
        }

        public string WebFullUrl
        {
            get { return this.webFullUrlField; }
            set { this.webFullUrlField = value; }
        }
    }
}
