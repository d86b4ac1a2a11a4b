/*
 * Wraps one SubArea element of the sitemap and edits it in place. Its attributes are exposed as
 * properties where an absent attribute reads as null (or Undefined) and assigning null removes it.
 * Child Privilege elements are found by entity name regardless of case and are created or updated
 * on demand. A single Titles block is kept as the first child and filled with one Title per
 * available language. SetLanguageTitle passes each text through the solution's customization
 * labels, so it needs a SiteMap built from a customizations document.
 */
using ALVORIA.CrmDataProvider.Helper;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap
{
    public partial class SubArea : NodeItem
    {
        internal SubArea(XmlNode inNode, SiteMap inConfig) : base(inNode, inConfig) { }
        #region Statics

        /// <summary>
        /// Creates a detached element named SubArea in the sitemap document; it appears in the tree
        /// only after a parent adds it.
        /// </summary>
        public static SubArea New(SiteMap inConfig)
        {
            SubArea newItem = new SubArea(inConfig
                    .GetConfig().CreateNode(XmlNodeType.Element, SiteMap.eItemType.SubArea.ToString(), null),
                    (SiteMap)inConfig);

            newItem.Initialize((SiteMap)inConfig);
            return newItem;
        }

        #endregion Statics

        #region Public methods

        public override string ToString() => this.root.OuterXml;

        #endregion Public methods

        #region Public fields

        /// <summary>
        /// The XmlAttributeCollection indexer yields null for a missing attribute, and the catch
        /// turns the resulting NullReferenceException into a null result.
        /// </summary>
        public string Entity
        {
            get
            {
                try
                {
                    return this.root.Attributes["Entity"].Value;
                }
                catch
                { }

                return null;
            }
            // null removes the attribute if it is present; any other value overwrites the existing
            // attribute or appends a new one.
            set
            {
                XmlAttribute xa = null;
                try
                {
                    var tempVar = this.root.Attributes["Entity"];
                    xa = tempVar;
                }
                catch
                { }

                if (value == null)
                {
                    if (xa == null) return;
                    this.root.Attributes.Remove(xa);
                    return;
                }

                if (xa == null)
                {
                    xa = this.root.OwnerDocument.CreateAttribute("Entity");
                    this.root.Attributes.Append(xa);
                }
                xa.Value = value;
            }
        }

        /// <summary>
        /// Same attribute pattern as Entity; SetLanguageTitle and Titles.New pass this value as the
        /// sub-area key for labels.
        /// </summary>
        public string Id
        {
            get
            {
                try
                {
                    return this.root.Attributes["Id"].Value;
                }
                catch
                { }

                return null;
            }
            set
            {
                XmlAttribute xa = null;
                try
                {
                    var tempVar = this.root.Attributes["Id"];
                    xa = tempVar;
                }
                catch
                { }

                if (value == null)
                {
                    if (xa == null) return;
                    this.root.Attributes.Remove(xa);
                    return;
                }

                if (xa == null)
                {
                    xa = this.root.OwnerDocument.CreateAttribute("Id");
                    this.root.Attributes.Append(xa);
                }
                xa.Value = value;
            }
        }

        /// <summary>
        /// Only the exact lowercase strings false and true are recognized; a value such as True or
        /// 1 reads as Undefined.
        /// </summary>
        public SiteMap.eBoolParam PassParams
        {
            get
            {
                try
                {
                    var v = this.root.Attributes["PassParams"].Value;
                    if (v == "false")
                        return SiteMap.eBoolParam.False;
                    if (v == "true")
                        return SiteMap.eBoolParam.True;
                }
                catch
                { }

                return SiteMap.eBoolParam.Undefined;
            }
            set
            {
                XmlAttribute xa = null;
                try
                {
                    var tempVar = this.root.Attributes["PassParams"];
                    xa = tempVar;
                }
                catch
                { }

                // Undefined removes the attribute; True and False write true and false.
                if (value == SiteMap.eBoolParam.Undefined)
                {
                    if (xa == null) return;
                    this.root.Attributes.Remove(xa);
                    return;
                }

                if (xa == null)
                {
                    xa = this.root.OwnerDocument.CreateAttribute("PassParams");
                    this.root.Attributes.Append(xa);
                }
                if (value == SiteMap.eBoolParam.False)
                    xa.Value = "false";
                else
                    xa.Value = "true";
            }
        }

        public string Title
        {
            get
            {
                try
                {
                    return this.root.Attributes["Title"].Value;
                }
                catch
                { }

                return null;
            }
            set
            {
                XmlAttribute xa = null;
                try
                {
                    var tempVar = this.root.Attributes["Title"];
                    xa = tempVar;
                }
                catch
                { }

                if (value == null)
                {
                    if (xa == null) return;
                    this.root.Attributes.Remove(xa);
                    return;
                }

                if (xa == null)
                {
                    xa = this.root.OwnerDocument.CreateAttribute("Title");
                    this.root.Attributes.Append(xa);
                }
                xa.Value = value;
            }
        }

        #endregion Public fields

        #region Privilege item methods

        /// <summary>
        /// Compares lowercased names, so Account matches account; returns the first match or null.
        /// inEntity must not be null.
        /// </summary>
        public Privilege GetPrivilege(string inEntity)
        {
            foreach (Privilege p in this.GetChildren())
                if (p.Entity.ToLower() == inEntity.ToLower())
                    return p;

            return null;
        }

        /// <summary>
        /// Adds a privilege only when none exists for the entity, then returns the one found by a
        /// fresh lookup, so repeated calls return the same element.
        /// </summary>
        public Privilege CreatePrivilege(string inEntity)
        {
            if (GetPrivilege(inEntity) == null)
            {
                Privilege newItem = Privilege.New(this.m_config);
                newItem.Entity = inEntity;
                this.AddChild(newItem);
            }
            return GetPrivilege(inEntity);
        }

        /// <summary>
        /// Updates the type of the first privilege for the entity, or creates one with that type; a
        /// single call never leaves two privileges for the same name.
        /// </summary>
        public void AddPrivilege(string inEntity, string inPrivilegeType)
        {
            foreach (Privilege p in this.GetChildren())
            {
                if (p.Entity.ToLower() == inEntity.ToLower())
                {
                    p.PrivilegeType = inPrivilegeType;
                    return;
                }
            }

            this.CreatePrivilege(inEntity).PrivilegeType = inPrivilegeType;
        }

        public void AddChild(Privilege item)
        {
            root.AppendChild(item.GetXmlNode());
        }

        /// <summary>
        /// Only children named Privilege are wrapped; the Titles block and other children are
        /// skipped.
        /// </summary>
        public List<Privilege> GetChildren()
        {
            List<Privilege> list = new List<Privilege>();

            foreach (XmlNode node in this.root.ChildNodes)
            {
                if (node.Name != "Privilege")
                    continue;

                list.Add(new Privilege(node, this.m_config));
            }
            return list;
        }

        #endregion Privilege item methods

        #region Title item methods

        /// <summary>
        /// Returns a new wrapper over the existing Titles child on each read, or null when there is
        /// none.
        /// </summary>
        public Titles Titles
        {
            get
            {
                var node = XmlHelper.FindNodeFlat("Titles", this.root.ChildNodes);
                if (node != null)
                    return new Titles(node, this.m_config, this);
                else
                    return null;
            }
        }

        /// <summary>
        /// inDefaultTitle is the starting text for each language that Titles.New adds; an existing
        /// Titles block is returned unchanged.
        /// </summary>
        public Titles CreateTitles(string inDefaultTitle = "vendor.example")
        {
            if (Titles == null)
            {
                Titles newItem = ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap.Titles.New(SiteMap.eItemType.Titles, this.m_config, this, inDefaultTitle);
                this.AddTitles(newItem);
            }
            return Titles;
        }

        /// <summary>
        /// Inserts the block before the first existing child so that it precedes the Privilege
        /// elements.
        /// </summary>
        public void AddTitles(Titles item)
        {
            if (this.root.HasChildNodes)
                this.root.InsertBefore(item.GetXmlNode(), root.ChildNodes[0]);
            else
                this.root.AppendChild(item.GetXmlNode());
        }

        /// <summary>
        /// inLCID must parse as an integer or Int32.Parse throws FormatException, while the match
        /// against existing titles compares strings. Example: with available languages 1031 and
        /// 1033, a first call with 1033 lets CreateTitles add both titles with the default text,
        /// then overwrites the 1033 text; a language outside that list gets a new Title appended.
        /// </summary>
        public void SetLanguageTitle(string inLCID, string inText)
        {
            Titles titles = CreateTitles();
            // inText is replaced by the value GetOrCreateSubAreaLabel returns for this sub-area Id
            // and language, and that value is what gets stored.
            inText = this.m_config.m_owner.GetParent().Customization.GetOrCreateSubAreaLabel(this.Id, Int32.Parse(inLCID), inText);
            foreach (Title t in titles.GetChildren())
            {
                if (t.LCID == inLCID)
                {
                    t.Text = inText;
                    return;
                }
            }

            Title newTitle = titles.CreateTitle();
            newTitle.LCID = inLCID;
            newTitle.Text = inText;
        }

        #endregion Title item methods
    }
}
