/*
 * Holds one entry of a search dialog result as plain settable properties.
 * JsonSearchDialogResults.FromJson fills these properties through JavaScriptSerializer, which
 * matches JSON keys to property names. A key missing from the JSON leaves its string null, and no
 * property checks or changes the value it is given.
 */
namespace ALVORIA.CrmDataProvider.Helper
{
    public class JsonSearchDialogItem
    {
        private string _id;
        private string _name;
        private string _html;
        private string _type;
        private string _typename;
        private string _values;
        private string _category;
        private string _ambiguousRecordsXml;
        /// <summary>
        /// This is nullable, so an item whose JSON has no selected key stays null rather than
        /// becoming false.
        /// </summary>
        private bool? _selected;
        private string _displayclass;
        private string _onclick;

        public string id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string html
        {
            get { return _html; }
            set { _html = value; }
        }

        public string type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string typename
        {
            get { return _typename; }
            set { _typename = value; }
        }

        public string values
        {
            get { return _values; }
            set { _values = value; }
        }

        public string category
        {
            get { return _category; }
            set { _category = value; }
        }

        /// <summary>
        /// The name says XML, but the property is an ordinary string. It is stored as received and
        /// is not parsed here.
        /// </summary>
        public string ambiguousRecordsXml
        {
            get { return _ambiguousRecordsXml; }
            set { _ambiguousRecordsXml = value; }
        }

        public bool? selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        public string displayclass
        {
            get { return _displayclass; }
            set { _displayclass = value; }
        }

        /// <summary>
        /// This property is a plain string like the others and is stored without any processing.
        /// </summary>
        public string onclick
        {
            get { return _onclick; }
            set { _onclick = value; }
        }
    }
}
