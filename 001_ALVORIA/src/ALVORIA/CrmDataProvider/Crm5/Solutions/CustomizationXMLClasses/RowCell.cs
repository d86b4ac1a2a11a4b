/*
 * Pairs a row XML node with the TabSection that owns it and exposes the node to code in the same
 * assembly.
 */
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    public class RowCell
    {
        XmlNode _rowXmlNode;
        TabSection _parentTabSection;

        internal RowCell(XmlNode rowXmlNode, TabSection parentTabSection)
        {
            _rowXmlNode = rowXmlNode;
            _parentTabSection = parentTabSection;
        }

        internal XmlNode rowXmlNode()
        {
            return _rowXmlNode;
        }
    }
    
}
