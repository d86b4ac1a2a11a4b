/*
 * Holds the per-field results of a list item update, read from the response's value array, and
 * turns them into readable text. ErrorOccured and Errors look only at entries with HasException
 * set. ToString reports every entry, using one of two message templates. A JSON string can be cast
 * explicitly to this type through JsonResponseParser.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    [DataContract]
    class JSONUpdateListItemResponseCollection : JSONBase
    {
        private const string errorTemplate = "Field <{0}> ({1}) failed for <{2}> : {3}";
        private const string successTemplate = "Field <{0}> ({1}) updated to <{2}>";
        [DataMember(Name = "odata.metadata")]
        public string odata_metadata { get; set; }
        [DataMember(Name = "value")]
        public List<JSONUpdateListItemResponse> Items { get; set; }

        public bool ErrorOccured
        {
            get
            {
                // True as soon as one entry has HasException set; a null Items list gives false.
                return Items?.Where(x => x.HasException).FirstOrDefault() != null;
            }
        }

        public List<string> Errors
        {
            get
            {
                if (Items == null)
                {
                    return new List<string>();
                }
                // FieldName fills both the first and the third placeholder, so a failed field
                // Title with value x and message m reads "Field <Title> (x) failed for <Title> :
                // m".
                return new List<string>(Items?.Where(x => x.HasException).Select(x => string.Format(errorTemplate, x.FieldName, x.FieldValue, x.FieldName, x.ErrorMessage)));
            }
        }


        public override string ToString()
        {
            // A null list gives the marker [empty], while an empty list gives an empty string.
            if (Items==null)
            {
                return "[empty]";
            }

            string ret = string.Empty;
            // The success template has three placeholders, so the fourth argument is ignored; an
            // entry for Title set to x reads "Field <Title> (x) updated to <Title>".
            foreach (var item in Items.Select(x=> ( x.HasException ? string.Format(errorTemplate, x.FieldName, x.FieldValue, x.FieldName, x.ErrorMessage) 
                : string.Format(successTemplate, x.FieldName, x.FieldValue, x.FieldName, x.ErrorMessage))))
            {
                ret += item+System.Environment.NewLine;
            }
            return ret;
        }

        public JSONUpdateListItemResponseCollection() : base()
        {

        }

        public static explicit operator JSONUpdateListItemResponseCollection(string inJson)
        {
            return JsonResponseParser<JSONUpdateListItemResponseCollection>.Parse(inJson);
        }
    }
}
