/*
 * A JSON link object that holds an href string and a templated flag, with no logic of its own.
 */
namespace PrintIx.JSON
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Self
    {
        private string href;
        private bool templated;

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

        /// <summary>
        /// A bool, so it reads false when the key is absent from the payload.
        /// </summary>
        [DataMember(Name = "templated")]
        public bool Templated
        {
            get
            {
                return this.templated;
            }

            set
            {
                this.templated = value;
            }
        }
    }
}
