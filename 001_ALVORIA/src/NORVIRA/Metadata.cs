/*
 * Holds four strings, id, uri, etag and type, each read and written directly by a lower-case
 * property with no checks. GetContextWebInformation keeps one in its __metadata property.
 */
namespace NORVIRA
{
    public class Metadata
    {
        private string idField;

        private string uriField;

        private string etagField;

        private string typeField;

        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        public string uri
        {
            get { return this.uriField; }
            set { this.uriField = value; }
        }

        public string etag
        {
            get { return this.etagField; }
            set { this.etagField = value; }
        }

        public string type
        {
            get { return this.typeField; }
            set { this.typeField = value; }
        }
    }
}
