/*
 * Wraps one Title element of a Titles block, exposing its language code and text as attributes; an
 * absent attribute reads as null and assigning null removes it.
 */
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap
{
    public partial class Title : NodeItem
    {
        internal Title(XmlNode inNode, SiteMap inConfig) : base(inNode, inConfig) { }
        #region Statics

        /// <summary>
        /// Creates a detached element named after type, normally Title; Titles.CreateTitle then
        /// appends it.
        /// </summary>
        public static Title New(SiteMap.eItemType type, SiteMap inConfig)
        {
            Title result = new Title(inConfig
                    .GetConfig().CreateNode(XmlNodeType.Element, type.ToString(), null),
                    (SiteMap)inConfig);

            result.Initialize((SiteMap)inConfig);
            return result;
        }

        #endregion Statics

        #region Public fields

        /// <summary>
        /// Kept as a string; Titles.New reads it with Int32.Parse, so it must hold a decimal
        /// language code such as 1033.
        /// </summary>
        public string LCID
        {
            get
            {
                try
                {
                    return this.root.Attributes["LCID"].Value;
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
                    var tempVar = this.root.Attributes["LCID"];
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
                    xa = this.root.OwnerDocument.CreateAttribute("LCID");
                    this.root.Attributes.Append(xa);
                }
                xa.Value = value;
            }
        }

        /// <summary>
        /// The display text is stored in the attribute named Title, not Text.
        /// </summary>
        public string Text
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
            // null removes the Title attribute; otherwise the existing attribute is overwritten or
            // a new one appended.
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
    }
}
