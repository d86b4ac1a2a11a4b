/*
 * Wraps one tab element of a form, owned by a FormTabs collection. Its properties read and write
 * attributes on that element. Missing or unparsable values fall back to defaults, and a missing
 * attribute is created when written. Sections and the title setters reach into the child elements
 * "columns" and "tabTitles".
 */
using System;
using System.Xml;
using ALVORIA.CrmDataProvider.Helper;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    public class FormTab
    {

        /// <summary>
        /// The tab element that every property reads and writes; it is set once in the constructor.
        /// </summary>
        private XmlNode tabNode = null;
        private FormTabs tabs = null;

        internal FormTab(XmlNode node, FormTabs inOwner)
        {
            if (PerfectCoding.Debugger.DebuggingIsActive == true)
            {
                ManagedConnection.Instance.DebugMsg(this.ToString());
            }

            tabNode = node;
            tabs = inOwner;
        }

        internal XmlNode Node
        {
            get
            {
                return tabNode;
            }
        }

        /// <summary>
        /// Reads false when the attribute is missing or not a boolean; writes lowercase "true" or
        /// "false".
        /// </summary>
        public bool ShowLabel
        {
            get
            {
                try
                {
                    return bool.Parse(Node.Attributes["ShowLabel"].Value.ToLower());
                }
                catch { }

                return false;
            }
            set
            {
                XmlAttribute attrib = null;
                try
                {
                    attrib = Node.Attributes["ShowLabel"];
                }
                catch { }

                if (attrib == null)
                {
                    attrib = Node.OwnerDocument.CreateAttribute("ShowLabel");
                    Node.Attributes.Append(attrib);
                }

                attrib.Value = value.ToString().ToLower();
            }
        }

        public bool Expanded
        {
            get
            {
                try
                {
                    return bool.Parse(Node.Attributes["Expanded"].Value.ToLower());
                }
                catch { }

                return false;
            }
            set
            {
                XmlAttribute attrib = null;
                try
                {
                    attrib = Node.Attributes["Expanded"];
                }
                catch { }

                if (attrib == null)
                {
                    attrib = Node.OwnerDocument.CreateAttribute("Expanded");
                    Node.Attributes.Append(attrib);
                }

                attrib.Value = value.ToString().ToLower();
            }
        }

        /// <summary>
        /// Defaults to 1 when the attribute is missing or not an integer; a value of 3 is stored as
        /// "3".
        /// </summary>
        public int OrdinalValue
        {
            get
            {
                try
                {
                    return int.Parse(Node.Attributes["OrdinalValue"].Value.ToLower());
                }
                catch { }

                return 1;
            }
            set
            {
                XmlAttribute attrib = null;
                try
                {
                    attrib = Node.Attributes["OrdinalValue"];
                }
                catch { }

                if (attrib == null)
                {
                    attrib = Node.OwnerDocument.CreateAttribute("OrdinalValue");
                    Node.Attributes.Append(attrib);
                }

                attrib.Value = value.ToString().ToLower();
            }
        }

        internal FormTabs ParentTabs
        {
            get
            {
                return tabs;
            }
        }

        /// <summary>
        /// Builds a new TabSections over the "columns" child on every access, so no wrapper state
        /// carries over between reads.
        /// </summary>
        public TabSections Sections
        {
            get
            {

                string path = "columns";
                XmlNode node = XmlHelper.FindNode(path, this.tabNode.ChildNodes);

                return new TabSections(node, this);
            }
        }

        /// <summary>
        /// Changes only the tabTitle whose languagecode matches inLCID. If either tabTitles or that
        /// entry is missing, nothing changes and nothing is created.
        /// </summary>
        public void SetLanguageTitle(string inLCID, string inText)
        {
            XmlNode newLangNode = XmlHelper.FindNode("tabTitles", tabNode.ChildNodes);
            if (newLangNode != null)
            {
                XmlNode n = XmlHelper.FindNodeByNameAndAttribute("tabTitle", inLCID, "languagecode", newLangNode.ChildNodes, true);
                if (n != null)
                {
                    n.Attributes["description"].Value = inText;
                }
            }
        }

        /// <summary>
        /// Gives every child of tabTitles the same description, whatever its language; each child
        /// needs a description attribute.
        /// </summary>
        public void SetLanguageTitle(string inText)
        {
            XmlNode newLangNode = XmlHelper.FindNode("tabTitles", tabNode.ChildNodes);
            if (newLangNode != null)
            {
                foreach (XmlNode n in newLangNode.ChildNodes)
                {
                    n.Attributes["description"].Value = inText;
                }
            }
        }

    }
}
