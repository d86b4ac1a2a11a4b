using ALVORIA.CrmDataProvider.Helper;
using System.Xml;
namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
	/// <summary>
	/// Wraps one CustomAction element and its CommandUIDefinition child.
	/// </summary>
	public class CustomAction
    {
        /// <summary>
        /// Base element xml node
        /// </summary>
        protected XmlNode root;

        /// <summary>
        /// The CommandUIDefinition child node of this custom action.
        /// </summary>
        protected XmlNode commandUIDefinition;

        /// <summary>
        /// Reference to the parent of this instance.
        /// </summary>
        protected CustomActions parent;

        internal CustomAction(CustomActions inParent, XmlNode inNode)
        {
            this.root = inNode;
            this.parent = inParent;
            // Looked up once here; null if the element has no CommandUIDefinition child.
            this.commandUIDefinition = ALVORIA.CrmDataProvider.Helper.XmlHelper.FindNode("CommandUIDefinition", inNode.ChildNodes);
        }

        private CustomActions GetParentCustomActions() { return this.parent; }

        internal XmlNode GetCustomActionNode() { return this.root; }

        internal bool RemoveSelf()
        {
            // Removal goes through the parent so that the parent collection and the XML are
            // updated together.
            return this.GetParentCustomActions().RemoveSubElement(this);
        }
    }
}
