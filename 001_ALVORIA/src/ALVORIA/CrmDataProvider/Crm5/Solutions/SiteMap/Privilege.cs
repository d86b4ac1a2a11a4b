/*
 * Wraps a PrivilegeType XML element and exposes its Entity and PrivilegeType attributes as strings
 * that read and write straight on the node. Getters return null when an attribute is absent;
 * setters remove the attribute for null and otherwise create it in the element's document if
 * needed before assigning. New makes a detached element in the SiteMap's document that the caller
 * must insert into the tree.
 */
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap
{
    public class Privilege
    {
        private XmlNode root;
        /// <summary>
        /// Set by the constructor, New and SetConfig; no member of this class reads it.
        /// </summary>
        private SiteMap config;

        /// <summary>
        /// Accepts any node as given; its name is not checked against PrivilegeType.
        /// </summary>
        public Privilege(XmlNode inRoot, SiteMap inConfig)
        {
            config = inConfig;
            root = inRoot;
        }

        internal void SetConfig(SiteMap inConfig)
        {
            config = inConfig;
        }

        public XmlNode GetXmlNode()
        {
            return root;
        }

        /// <summary>
        /// Creates a detached PrivilegeType element in the document returned by GetConfig(). The caller
        /// must insert it into the tree itself.
        /// </summary>
        public static Privilege New(SiteMap inConfig)
        {
            XmlNode newNode =
                inConfig.GetConfig().CreateNode(XmlNodeType.Element, "PrivilegeType", null);
            Privilege privilege = new Privilege(newNode, inConfig);
            privilege.SetConfig(inConfig);
            return privilege;
        }

        // ***** Attributes *****

        public string Entity
        {
            get
            {
                try
                {
                    // An absent attribute makes the indexer return null, so reading .Value throws
                    // and the catch yields null.
                    return this.root.Attributes["Entity"].Value;
                }
                catch
                {
                }
                return null;
            }
            set
            {
                XmlAttribute nodeAttribute = null;
                try
                {
                    nodeAttribute = this.root.Attributes["Entity"];
                }
                catch
                {
                }
                // Null removes the attribute, or does nothing if it is already absent.
                if (value == null)
                {
                    if (nodeAttribute == null) return;
                    this.root.Attributes.Remove(nodeAttribute);
                    return;
                }
                if (nodeAttribute == null)
                {
                    // Created through the element's OwnerDocument so it can be appended to that
                    // element.
                    nodeAttribute = this.root.OwnerDocument.CreateAttribute("Entity");
                    this.root.Attributes.Append(nodeAttribute);
                }

                nodeAttribute.Value = value;
            }

        }

        public string PrivilegeType
        {
            get
            {
                try
                {
                    // This attribute has the same name as the PrivilegeType element that New
                    // creates, but it is a separate value stored on that element.
                    return root.Attributes["PrivilegeType"].Value;
                }
                catch
                {
                }
                return null;
            }
            set
            {
                XmlAttribute nodeAttribute = null;
                try
                {
                    nodeAttribute = root.Attributes["PrivilegeType"];
                }
                catch
                {
                }
                if (value == null)
                {
                    if (nodeAttribute == null) return;
                    root.Attributes.Remove(nodeAttribute);
                    return;
                }
                if (nodeAttribute == null)
                {
                    nodeAttribute = root.OwnerDocument.CreateAttribute("PrivilegeType");
                    root.Attributes.Append(nodeAttribute);
                }

                nodeAttribute.Value = value;
            }

        }
    }
}
