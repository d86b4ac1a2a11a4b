using ALVORIA.CrmDataProvider.Helper;
using System.Xml;
namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses {
    /// <summary>
    /// Base wrapper for one ribbon control element; controls of unrecognised element names are read
    /// as this type.
    /// </summary>
    public class Control	
    {
        /// <summary>
        /// Element xml node
        /// </summary>
        protected XmlNode root;

        /// <summary>
        /// reference to the parent of this instance.
        /// </summary>
        protected Controls parent;

        /// <summary>
        /// Set only through SetCommandDefinition; it is never read from the XML, so it stays null
        /// until set.
        /// </summary>
        protected CommandDefinition itemCommand;

        internal Control(Controls inParent, XmlNode inNode)
        {
            this.root = inNode;
            this.parent = inParent;
        }

        /// <summary>
        /// Gets the value of the <b>Id</b> attribute.
        /// </summary>
        public string Id
        {
            // Throws if the element has no Id attribute.
            get { return this.root.Attributes["Id"].Value; }
        }

        internal CommandDefinition GetCommandDefinition() { return itemCommand; }

        internal void SetCommandDefinition( CommandDefinition command ) {  itemCommand = command; }
        internal XmlNode GetControlNode() { return this.root; }
        internal Controls GetParentSection() { return this.parent; }
    }
}
