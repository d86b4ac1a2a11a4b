using System;
using System.Collections.Generic;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    /// <summary>
    /// Wraps the LocLabels element under a ribbon diff node and caches one LocalizedLabel per child
    /// element.
    /// </summary>
    public class LocalizedLabels
    {
        private RibbonDiffXml mvarRibbonDiffXML;
        private List<LocalizedLabel> mvarLabels;
        private XmlNode mvarLocLabelsNode;

        internal LocalizedLabels(RibbonDiffXml ribbonDiffXML)
        {
            mvarRibbonDiffXML = ribbonDiffXML;
            // The LocLabels element is created and appended when absent, so every later lookup and
            // insert has a parent node to work on.
            mvarLocLabelsNode = Helper.XmlHelper.FindNode("LocLabels", mvarRibbonDiffXML.ribbonDiffXmlNode().ChildNodes);
            if (mvarLocLabelsNode == null)
            {
                mvarLocLabelsNode = mvarRibbonDiffXML.ribbonDiffXmlNode().OwnerDocument.CreateElement("LocLabels");
                mvarRibbonDiffXML.ribbonDiffXmlNode().AppendChild(mvarLocLabelsNode);
            }
        }

        internal RibbonDiffXml ___RibbonDiffXML() { return mvarRibbonDiffXML; }

        // Retrieve list of LocLabels
        public List<LocalizedLabel> Labels
        {
            get
            {
                XmlNode labelNode;
                // The list is built once from the XML and then reused; methods that add a label
                // set it back to null so the next read rebuilds it.
                if (mvarLabels == null)
                {
                    mvarLabels = new List<LocalizedLabel>();
                    // LocLabels Element Enumeration
                    foreach (XmlNode childNode in mvarLocLabelsNode.ChildNodes)
                    {
                        // Retrieve the next LocLabel element found
                        labelNode = childNode;
                        // Create LocalizedLabel object instance
                        // and add to MyLabels collection 
                        mvarLabels.Add(new LocalizedLabel(this, labelNode));
                    }
                }
                return (mvarLabels);
            }
        }

        internal XmlNode ___locLabelsNode() { return mvarLocLabelsNode; }

        /// <summary>
        /// Find a Localized label by Identifier.
        /// Returns instance of Localized Label if found.
        /// Use the CreateLabel method to create a new entry in LocLabels.
        /// </summary>
        /// <param name="inLabelId">Unique Identifier</param>
        /// <returns>LocalizedLabel object or null</returns>
        public LocalizedLabel FindLabel(string inLabelId)
        {
            foreach (LocalizedLabel currentLabel in this.Labels)
            {
                // Ids are compared with ordinal equality, so a match must agree in case; the first
                // match wins if ids repeat.
                if (currentLabel.Id == inLabelId)
                {
                    //double-check
                    try
                    {
                        // Fills every available language that has no title with the title in the
                        // solution's own language; any failure, such as a language string that
                        // does not parse, is swallowed and the label is still returned.
                        VerifyLabels(currentLabel, currentLabel.GetTitle(Int32.Parse(___RibbonDiffXML().parent().Parent.CustomizationXML.GetParent().Language)));
                    }
                    catch { }

                    return currentLabel;
                }
            }
            return (null);
        }

        /// <summary>
        /// Create an new entry into LocLabels. If the label with the specified Id exists, simply change its label.
        /// </summary>
        /// <param name="inLabelId">Unique Identifier</param>
        /// <param name="lngCode">Language Code i.e. 1033 is for English (United States)</param>
        /// <param name="label">Caption</param>
        /// <returns>LocalizedLabel object</returns>
        public LocalizedLabel CreateLabel(string inLabelId, int lngCode, string label)
        {
            LocalizedLabel foundLabel;
            // Calling this with an existing id only sets or overwrites that language's title, and
            // never adds a second LocLabel.
            foundLabel = FindLabel(inLabelId);
            if (foundLabel != null)
                foundLabel.SetTitle(lngCode, label);
            else
            {
                foundLabel = LocalizedLabel.GenerateLocalizedLabel(inLabelId, lngCode, label, this);
                // Drops the cached list so that Labels re-reads the XML and includes the new
                // element.
                mvarLabels = null;
            }
            // Runs after the create or the update, so each available language that still has no
            // title gets this same caption.
            this.VerifyLabels(foundLabel, label);
            return (foundLabel);
        }

        /// <summary>
        /// Only fills languages that have no title and never overwrites existing captions; any
        /// exception, such as a missing connection, ends the loop silently.
        /// </summary>
        public void VerifyLabels(LocalizedLabel lbl, String label)
        {
            try
            {
                foreach (Int32 AVAILABLELANGUAGE in mvarRibbonDiffXML.parent().Parent.CustomizationXML.GetParent().connection.AvailableLanguages)
                    if (lbl.GetTitle(AVAILABLELANGUAGE) == null)
                        lbl.SetTitle(AVAILABLELANGUAGE, label);
            }
            catch { }
        }

        // Remove Execute
        internal bool ___DeleteLabel(LocalizedLabel inLocalizedLabel)
        {
            // The XML node is removed first, and the cached list is only touched when it has been
            // built, so an unbuilt cache stays null.
            ___locLabelsNode().RemoveChild(inLocalizedLabel.OwnerHierarchyObject());
            if (mvarLabels != null)
                mvarLabels.Remove(inLocalizedLabel);

            return true;
        }
    }
}
