/*
 * A JSON object whose only member is an href string.
 */
namespace PrintIx.JSON
{
    using System.Runtime.Serialization;

    [DataContract]
    public class UploadCompleted
    {
        private string href;

        [DataMember(Name = "href")]
        public string Href
        {
            get
            {
                return this.href;
            }

            set
            {
                this.href = value;
            }
        }
    }
}
