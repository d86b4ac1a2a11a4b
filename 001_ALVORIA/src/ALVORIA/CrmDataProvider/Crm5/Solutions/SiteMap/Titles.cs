/*
 * Wraps a Titles element that holds one Title child per language for a sub-area. New builds a
 * detached block and adds a title for each language the connection reports, taking each text from
 * the customization labels keyed by the parent sub-area's Id, so the SiteMap must come from a
 * customizations document. CreateTitle and AddChild append titles, and GetChildren reads them
 * back.
 */
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap
{
    public class Titles
    {
        #region Internal fields

        protected SiteMap.eItemType itemType;

        protected XmlNode root;
        internal SiteMap m_config;
        internal string m_sid;
        /// <summary>
        /// The owning sub-area, whose Id keys the labels in New.
        /// </summary>
        internal SubArea m_parent;

        #endregion Internal fields

        #region Constructors

        public Titles(XmlNode item, SiteMap inConfig, SubArea inParent)
        {
            this.m_parent = inParent;
            this.m_config = inConfig;            
            this.root = item;
        }

        #endregion Constructors

        #region Statics

        public static Titles New(SiteMap.eItemType type, SiteMap inConfig, SubArea inParent, string inDefaultTitle = "vendor.example")
        {
            Titles newItem = new Titles(inConfig.GetConfig().CreateNode(XmlNodeType.Element, type.ToString(), null), inConfig, inParent);
            newItem.Initialize(inConfig);

            // The new element has no children yet, so this list is empty and every available
            // language gets a title; languages 1031 and 1033, for example, produce two Title
            // elements.
            var titles = newItem.GetChildren();
            foreach (int LCID in inConfig.m_owner.GetParent().connection.AvailableLanguages)
            {
                bool alreadyExisting = false;
                foreach (Title title in titles)
                    if (Int32.Parse(title.LCID) == LCID)
                        alreadyExisting = true;

                if (!alreadyExisting)
                {
                    string defaultTitle = inDefaultTitle;
                    // The default text is passed through GetOrCreateSubAreaLabel, and its return
                    // value is what gets stored.
                    defaultTitle = inConfig.m_owner.GetParent().Customization.GetOrCreateSubAreaLabel(newItem.m_parent.Id, LCID, defaultTitle);
                    Title newTitle2 = newItem.CreateTitle();
                    newTitle2.LCID = LCID.ToString();
                    newTitle2.Text = defaultTitle;
                }
            }
            return newItem;
        }

        #endregion Statics

        #region Protected methods

        internal void Initialize(SiteMap inConfig)
        {
            this.m_config = inConfig;
        }

        #endregion Protected methods

        #region Internal methods

        internal XmlNode GetXmlNode()
        {
            return this.root;
        }

        public Title CreateTitle()
        {
            Title newItem = Title.New(SiteMap.eItemType.Title, this.m_config);
            this.AddChild(newItem);
            return newItem;
        }

        public void AddChild(Title item)
        {
            this.root.AppendChild(item.GetXmlNode());
        }

        /// <summary>
        /// Every child node is wrapped, with no filter on name or node type.
        /// </summary>
        public List<Title> GetChildren()
        {
            List<Title> list = new List<Title>();

            foreach (XmlNode node in this.root.ChildNodes)
            {
                list.Add(new Title(node, this.m_config));
            }
            return list;
        }

        #endregion Internal methods
    }
}
