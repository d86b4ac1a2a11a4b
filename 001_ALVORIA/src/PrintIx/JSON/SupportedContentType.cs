/*
 * Pairs a content type with a minimum version, both kept as raw strings. Nothing here parses or
 * compares these strings.
 */
namespace PrintIx.JSON
{
    using System.Runtime.Serialization;

    [DataContract]
    public class SupportedContentType
    {
        private string contentType;
        /// <summary>
        /// A string, not a number, so any version comparison must be done by the caller on the
        /// text.
        /// </summary>
        private string minVersion;

        [DataMember(Name = "content_type")]
        public string ContentType
        {
            get
            {
                return this.contentType;
            }

            set
            {
                this.contentType = value;
            }
        }

        [DataMember(Name = "min_version")]
        public string MinVersion
        {
            get
            {
                return this.minVersion;
            }

            set
            {
                this.minVersion = value;
            }
        }
    }
}
