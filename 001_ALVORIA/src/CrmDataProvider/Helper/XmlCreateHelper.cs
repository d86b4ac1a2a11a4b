using System.Xml;
using System.Web;

namespace CrmDataProvider.Helper
{
    /// <summary>
    /// The following class will be used to create e.g. ApplReadfile xml structure.
    /// </summary>
    public class XmlCreateHelper
    {
        /// <summary>
        /// Appends a resourceitem element with name and value children to the document's root
        /// element. The document must already have a root element, or DocumentElement is null and
        /// the call throws.
        /// </summary>
        public static void CreateResourceItemNode(string name, string value, ref XmlDocument doc)
        {
            XmlElement resourceItemNode = doc.CreateElement("resourceitem");
            XmlElement nameNode = doc.CreateElement("name");
            nameNode.InnerText = name;
            XmlElement valueNode = doc.CreateElement("value");
            // The value is HTML-encoded here and then escaped again by InnerText when written.
            // "a&b" is serialized as "a&amp;amp;b", so readers must decode twice. The name is
            // escaped only once.
            valueNode.InnerText = HttpUtility.HtmlEncode(value);

            resourceItemNode.AppendChild(nameNode);
            resourceItemNode.AppendChild(valueNode);
            doc.DocumentElement.AppendChild(resourceItemNode);
        }
    }
}
