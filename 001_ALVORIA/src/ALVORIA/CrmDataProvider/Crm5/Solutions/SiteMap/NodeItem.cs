/*
 * Wraps one site-map XML element and exposes its attributes as strings or enums that read and
 * write straight on the wrapped node, so each change shows up at once in the owning document.
 * Every attribute property follows one pattern: the getter returns null or Undefined when the
 * attribute is absent, and the setter removes the attribute for null or Undefined, creates it
 * through the element's owner document when absent, then assigns the text. New builds a detached
 * element in the SiteMap's document, and the caller must attach it before Delete, which unlinks
 * the element and drops the reference.
 */
using System;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap
{
    public partial class NodeItem
    {
        /// <summary>
        /// Kept only in memory: ItemType reads and writes this field without looking at the
        /// element's name or attributes.
        /// </summary>
        protected SiteMap.eItemType itemType;
        /// <summary>
        /// The wrapped element, which every attribute property reads and writes directly; Delete
        /// sets it to null.
        /// </summary>
        protected XmlNode root;
        protected string langCode;

        /// <summary>
        /// Owning site map, whose GetConfig() document New uses to create elements; Initialize,
        /// SetConfig and m_config all replace it.
        /// </summary>
        internal SiteMap config;

        /// <summary>The site map this item belongs to (the same field as config).</summary>
        protected SiteMap m_config { get { return config; } set { config = value; } }

        /// <summary>
        /// Stores the node as given, with no check of its name or parent; itemType keeps the enum's
        /// default value.
        /// </summary>
        internal NodeItem(XmlNode inNode, SiteMap inConfig)
        {
            root = inNode;
            config = inConfig;
        }

        /// <summary>
        /// Re-binds only config and leaves root alone, so the element stays in whichever document
        /// it was created in.
        /// </summary>
        internal void Initialize(SiteMap inConfig)
        {
            SetConfig(inConfig);
        }

        /// <summary>
        /// Returns the same wrapped element as GetXmlNode.
        /// </summary>
        internal XmlNode GetNode()
        {
            return root;
        }

        internal void SetConfig(SiteMap inConfig)
        {
            config = inConfig;
        }

        internal XmlNode GetXmlNode()
        {
            return root;
        }

        /// <summary>
        /// Creates a detached element named after the enum value, for example "SubArea", in the
        /// document from GetConfig(). The element has no parent until a caller inserts it, so Delete
        /// fails on it until then.
        /// </summary>
        public static NodeItem New(SiteMap.eItemType type, SiteMap inConfig)
        {
            XmlNode newNode = inConfig.GetConfig().CreateNode(XmlNodeType.Element, type.ToString(), null);
            NodeItem itm = new NodeItem(newNode, inConfig);
            itm.SetConfig(inConfig);
            return itm;
        }

        public SiteMap.eItemType ItemType
        {
            get { return itemType; }
            set { itemType = value; }
        }

        /// <summary>
        /// Ordinal Value
        /// </summary>
        public string Ordinalvalue
        {
            get
            {
                try
                {
                    // When the attribute is absent the indexer returns null, so reading .Value
                    // throws and the catch turns that into a null result.
                    return root.Attributes["ordinalvalue"].Value;
                }
                catch
                {
                }
                return null;
            }
            set
            {
                XmlAttribute attr = null;
                try
                {
                    // The try guards only the lookup; attr stays null when the attribute does not
                    // exist.
                    attr = root.Attributes["ordinalvalue"];
                }
                catch
                {
                }
                // Null means remove: an existing attribute is deleted, and nothing happens when it
                // is already absent.
                if (value == null)
                {
                    if (attr == null) return;
                    root.Attributes.Remove(attr);
                    return;
                }
                if (attr == null)
                {
                    // Created through OwnerDocument so the attribute belongs to the same document
                    // as the element; Append places it after the existing attributes.
                    attr = root.OwnerDocument.CreateAttribute("ordinalvalue");
                    root.Attributes.Append(attr);
                }
                attr.Value = value;
            }
        }

        /// <summary>
        /// Url attribute
        /// </summary>
        public string Url
        {
            get
            {
                try
                {
                    // Attribute names are matched case-sensitively, so this reads "Url", while
                    // Ordinalvalue reads the all-lowercase "ordinalvalue".
                    return root.Attributes["Url"].Value;
                }
                catch
                {
                }
                return null;
            }
            set
            {
                XmlAttribute attr = null;
                try
                {
                    attr = root.Attributes["Url"];
                }
                catch
                {
                }
                if (value == null)
                {
                    if (attr == null) return;
                    root.Attributes.Remove(attr);
                    return;
                }
                if (attr == null)
                {
                    attr = root.OwnerDocument.CreateAttribute("Url");
                    root.Attributes.Append(attr);
                }
                attr.Value = value;
            }
        }

        /// <summary>
        /// ResourceId attribute
        /// </summary>
        public string ResourceId
        {
            get
            {
                try
                {
                    return root.Attributes["ResourceId"].Value;
                }
                catch
                {
                }
                return null;
            }
            set
            {
                XmlAttribute attr = null;
                try
                {
                    attr = root.Attributes["ResourceId"];
                }
                catch
                {
                }
                if (value == null)
                {
                    if (attr == null) return;
                    root.Attributes.Remove(attr);
                    return;
                }
                if (attr == null)
                {
                    attr = root.OwnerDocument.CreateAttribute("ResourceId");
                    root.Attributes.Append(attr);
                }
                attr.Value = value;
            }
        }

        /// <summary>
        /// DescriptionResourceId attribute
        /// </summary>
        public string DescriptionResourceId
        {
            get
            {
                try
                {
                    return root.Attributes["DescriptionResourceId"].Value;
                }
                catch
                {
                }
                return null;
            }
            set
            {
                XmlAttribute attr = null;
                try
                {
                    attr = root.Attributes["DescriptionResourceId"];
                }
                catch
                {
                }
                if (value == null)
                {
                    if (attr == null) return;
                    root.Attributes.Remove(attr);
                    return;
                }
                if (attr == null)
                {
                    attr = root.OwnerDocument.CreateAttribute("DescriptionResourceId");
                    root.Attributes.Append(attr);
                }
                attr.Value = value;
            }
        }

        /// <summary>
        /// Icon attribute
        /// </summary>
        public string Icon
        {
            get
            {
                try
                {
                    return root.Attributes["Icon"].Value;
                }
                catch
                {
                }
                return null;
            }
            set
            {
                XmlAttribute attr = null;
                try
                {
                    attr = root.Attributes["Icon"];
                }
                catch
                {
                }
                if (value == null)
                {
                    if (attr == null) return;
                    root.Attributes.Remove(attr);
                    return;
                }
                if (attr == null)
                {
                    attr = root.OwnerDocument.CreateAttribute("Icon");
                    root.Attributes.Append(attr);
                }
                attr.Value = value;
            }
        }

        /// <summary>
        /// AvailableOffline attribute
        /// </summary>
        public SiteMap.eBoolParam AvailableOffline
        {
            get
            {
                try
                {
                    string val = root.Attributes["AvailableOffline"].Value;
                    // Matching ignores case, so "true", "TRUE" and "True" all give True; any other
                    // text, or a missing attribute, gives Undefined.
                    if (string.Equals(val, SiteMap.eBoolParam.False.ToString(), StringComparison.OrdinalIgnoreCase)) return SiteMap.eBoolParam.False;
                    if (string.Equals(val, SiteMap.eBoolParam.True.ToString(), StringComparison.OrdinalIgnoreCase)) return SiteMap.eBoolParam.True;
                }
                catch
                {
                }
                return SiteMap.eBoolParam.Undefined;
            }
            set
            {
                XmlAttribute attr = null;
                try
                {
                    attr = root.Attributes["AvailableOffline"];
                }
                catch
                {
                }
                // Undefined plays the role that null plays for the string properties and removes
                // the attribute.
                if (value == SiteMap.eBoolParam.Undefined)
                {
                    if (attr == null) return;
                    root.Attributes.Remove(attr);
                    return;
                }
                if (attr == null)
                {
                    attr = root.OwnerDocument.CreateAttribute("AvailableOffline");
                    root.Attributes.Append(attr);
                }
                // Writes the lowercase enum name, for example True becomes "true", which the
                // getter reads back because it ignores case.
                attr.Value = value.ToString().ToLower();
            }
        }

        /// <summary>
        /// Client attribute
        /// </summary>
        public SiteMap.eClientType Client
        {
            get
            {
                try
                {
                    string val = root.Attributes["Client"].Value;
                    // Outlook and Web must match the enum names exactly, while "all" is compared
                    // after lowering the text, so "ALL" gives All but "web" gives Undefined.
                    if (val == SiteMap.eClientType.Outlook.ToString()) return SiteMap.eClientType.Outlook;
                    if (val == SiteMap.eClientType.Web.ToString()) return SiteMap.eClientType.Web;
                    if (val.ToLower() == "all") return SiteMap.eClientType.All;
                }
                catch
                {
                }
                return SiteMap.eClientType.Undefined;
            }
            set
            {
                XmlAttribute attr = null;
                try
                {
                    attr = root.Attributes["Client"];
                }
                catch
                {
                }
                if (value == SiteMap.eClientType.Undefined)
                {
                    if (attr == null) return;
                    root.Attributes.Remove(attr);
                    return;
                }
                if (attr == null)
                {
                    attr = root.OwnerDocument.CreateAttribute("Client");
                    root.Attributes.Append(attr);
                }
                // All is written as the literal "All"; Outlook and Web are written as their enum
                // names.
                if (value == SiteMap.eClientType.All) attr.Value = "All";
                else attr.Value = value.ToString();
            }
        }
        public override string ToString()
        {
            // Returns the element's own markup, including its attributes and child elements.
            return root.OuterXml;
        }

        /// <summary>
        /// Needs the element to have a parent; an element from New that was never inserted has a
        /// null ParentNode and the call throws. After removal root is cleared, so the getters fall
        /// through their catch blocks and return null or Undefined.
        /// </summary>
        public void Delete()
        {
            root.ParentNode.RemoveChild(root);
            root = null;
        }
    }

}
