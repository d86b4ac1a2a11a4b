/*
 * Supplies the content-types XML of an exported solution and builds a default document on first
 * access when none is held. The default has a Types root with one Default child that maps
 * extension "*" to application/octet-stream. Extensions and ContentType read and write the two
 * attributes of that Default node through base-class helpers.
 */
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions
{
    public class MsCrmContentTypesXML : CustomizationXMLBase
    {
        public MsCrmContentTypesXML(string inFile, MsCrmExportedSolution inParent) : base(inFile, inParent) { }

        internal override XmlDocument Document
        {
            get
            {
                // The default is built only while rawXML is null, and a document already held is
                // returned as it is.
                if (rawXML == null)
                {
                    rawXML = new XmlDocument();
                    // An empty namespace URI keeps both elements outside any namespace.
                    XmlNode typeNode = rawXML.CreateNode(XmlNodeType.Element, "Types", "");
                    XmlNode defaultNode = rawXML.CreateNode(XmlNodeType.Element, "Default", 
                        string.Empty);
                    XmlAttribute extenstionsAttribute 
                        = rawXML.CreateAttribute("Extension");
                    extenstionsAttribute.Value = "*";
                    defaultNode.Attributes.Append(extenstionsAttribute);
                    XmlAttribute typeAttribute 
                        = rawXML.CreateAttribute("ContentType");
                    typeAttribute.Value = "application/octet-stream";
                    defaultNode.Attributes.Append(typeAttribute);
                    typeNode.AppendChild(defaultNode);
                    // Types becomes the document element, and no XML declaration is added.
                    rawXML.AppendChild(typeNode);
                }

                return rawXML;
            }
        }

        public string Extensions
        {
            get => GetNodeAttributeValue("Default", "Extension");
            set => SetNodeAttributeValue("Default", "Extension", value);
        }

        public string ContentType
        {
            get => GetNodeAttributeValue("Default", "ContentType");
            set => SetNodeAttributeValue("Default", "ContentType", value);
        }
    }
}
