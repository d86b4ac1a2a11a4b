/*
 * Has the same shape as Self: a link href plus a templated flag, mapped from the JSON keys of the
 * same names.
 */
namespace PrintIx.JSON
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Submit
    {
        /// <summary>
        /// Null until the payload sets it; nothing here checks that it is a well-formed address.
        /// </summary>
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
