/*
 * An upload target: a url plus a dictionary of named string values sent alongside it in the
 * payload.
 */
namespace PrintIx.JSON
{
    using System.Runtime.Serialization;

    [DataContract]
    public class UploadLink
    {
        private string url;
        /// <summary>
        /// Null when the key is absent, not an empty dictionary, so callers must check before
        /// enumerating.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> headers;

        [DataMember(Name = "url")]
        public string Url
        {
            get
            {
                return this.url;
            }

            set
            {
                this.url = value;
            }
        }

        [DataMember(Name = "headers")]
        public System.Collections.Generic.Dictionary<string, string> Headers
        {
            get
            {
                return this.headers;
            }

            set
            {
                this.headers = value;
            }
        }
    }
}
