using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    /// <summary>
    /// A ribbon SplitButton element: a button whose element is named "SplitButton", so that
    /// Controls.ControlsList reads it back as a split button.
    /// </summary>
    public class SplitButton : Button
    {
        internal SplitButton(Controls inParent, XmlNode inNode) : base(inParent, inNode) { }

        /// <summary>
        /// Built like a button (same attributes, command and icons), then the element is renamed.
        /// </summary>
        internal static SplitButton CreateSplitButtonNode(string id, Controls parent)
        {
            XmlNode buttonNode = Button.Create(id, parent).GetControlNode();
            XmlElement splitNode = buttonNode.OwnerDocument.CreateElement("SplitButton");
            foreach (XmlAttribute attr in buttonNode.Attributes)
                splitNode.SetAttribute(attr.Name, attr.Value);
            buttonNode.ParentNode.ReplaceChild(splitNode, buttonNode);
            parent.MarkAsDirty();
            return new SplitButton(parent, splitNode);
        }
    }
}
