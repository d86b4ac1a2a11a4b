/*
 * Data contract that reads only the OData__UIVersionString string from a JSON list item.
 */
namespace NORVIRA
{
    using System.Runtime.Serialization;

    [DataContract]
    public class SPListItemVersion
    {
        string UIVersionString = null;
        [DataMember]
        public string OData__UIVersionString { get => UIVersionString; set => UIVersionString = value; }
    }
}
