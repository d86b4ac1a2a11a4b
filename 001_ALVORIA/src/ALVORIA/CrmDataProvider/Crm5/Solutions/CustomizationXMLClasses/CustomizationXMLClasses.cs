using System;
using System.Collections.Generic;
using System.Xml;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Helper;

/* This module contains the Code for the following classes:
 *  FormTabs
 *  Handlers
 *  Library
 *  LocalizedLabel
 */
namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    /// <summary>
    /// Class containing useful methods for collections of Form Tabs (QuickForms and regular forms)
    /// </summary>
    public class FormTabs
    {
        /// <summary>
        /// Reference to the underlying XmlNode
        /// </summary>
        private XmlNode tabsNode;

        /// <summary>
        /// Reference to the underlying contained EntityForm
        /// </summary>
        private EntityForm entityForm;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="inTabs">Reference to underlying XmlNode</param>
        /// <param name="inForm">Reference to underlying EntityForm</param>
        internal FormTabs(XmlNode inTabs, EntityForm inForm)
        {
            // The trace message is sent only while debugging is active.
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("FormTabs(System.Xml.XmlNode, EntityForm)");

            tabsNode = inTabs;
            entityForm = inForm;
        }

        internal EntityForm FormHierarchy
        {
            get { return entityForm; }
        }

        /// <summary>
        /// Create a new form tab with the specificed name and label.
        /// </summary>
        /// <param name="inTabName">Name of the new tab</param>
        /// <param name="inTabLabel">Display name for the new tab</param>
        /// <returns>The newly created tab</returns>
        public FormTab CreateTab(string inTabName, string inTabLabel)
        {
            // CreateTab never makes a duplicate: when a tab with this name already exists
            // (case-insensitive), it comes back unchanged and the label passed in is ignored.
            FormTab ft = FindTab(inTabName);
            if (ft != null)
                return ft;
            else
                return InternalTabCreation(inTabName, inTabLabel);
        }

        /// <summary>
        /// Helper function for adding an attribute to an XML node
        /// </summary>
        /// <param name="inNode">Node to attach the attribute to</param>
        /// <param name="inName">Name of the attribute</param>
        /// <param name="inValue">Value of the attribute</param>
        private void AddXmlAttribute(XmlNode inNode, String inName, String inValue)
        {
            XmlAttribute att = inNode.OwnerDocument.CreateAttribute(inName);
            att.Value = inValue;

            inNode.Attributes.Append(att);
        }

        /// <summary>
        /// Actually do the work for the tab creation
        /// </summary>
        /// <param name="tabName">Name of new tab</param>
        /// <param name="tabLabel">Display label for new tab</param>
        /// <returns>The new tab</returns>
        private FormTab InternalTabCreation(string tabName, string tabLabel)
        {
            Guid g;
            // Create the root node for the tab
            XmlNode tabNode = tabsNode.OwnerDocument.CreateElement("tab");
            AddXmlAttribute(tabNode, "expanded", "true");

            // Name attribute for the tab
            AddXmlAttribute(tabNode, "name", tabName);
            XmlNode textNode;

            // Give the tab a unique ID
            AddXmlAttribute(tabNode, "id", (g = Guid.NewGuid()).ToString("B"));
            AddXmlAttribute(tabNode, "IsUserDefined", "1");
            AddXmlAttribute(tabNode, "locklevel", "1");
            AddXmlAttribute(tabNode, "showlabel", "true");
            AddXmlAttribute(tabNode, "verticallayout", "true");
            AddXmlAttribute(tabNode, "availableforphone", "1");
            // The tab is attached to the document before its children are built. If a later step
            // throws, a partly built tab is left in place.
            tabsNode.AppendChild(tabNode);
            
            // Create the labels node for the tab, and all of its children
            XmlNode labelsNode = tabsNode.OwnerDocument.CreateElement("labels");
            tabNode.AppendChild(labelsNode);

            // Each language the solution lists gets one label carrying the same tab text, so the
            // tab shows this caption whatever the user's language. With no languages listed, the
            // labels element stays empty.
            foreach (int langCode in entityForm.Parent.Parent.CustomizationXML.GetParent().connection.AvailableLanguages)
            {
                textNode = tabsNode.OwnerDocument.CreateElement("label");

                AddXmlAttribute(textNode, "description", tabLabel);
                AddXmlAttribute(textNode, "languagecode", langCode.ToString());

                labelsNode.AppendChild(textNode);
            }

            // Create the columns node for the nodes
            XmlNode columnsNode = tabsNode.OwnerDocument.CreateElement("columns");
            tabNode.AppendChild(columnsNode);

            // Create the column node
            XmlNode colNode = tabsNode.OwnerDocument.CreateElement("column");
            columnsNode.AppendChild(colNode);
            AddXmlAttribute(colNode, "width", "100%");
            AddXmlAttribute(colNode, "id", "1");

            // Create the sections node for the nodes
            XmlNode sectionsNode = tabsNode.OwnerDocument.CreateElement("sections");
            colNode.AppendChild(sectionsNode);

            XmlNode sectionNode;
            // Create the section node for the nodes
            sectionNode = tabsNode.OwnerDocument.CreateElement("section");
            sectionsNode.AppendChild(sectionNode);
            // The section name is unique: "_section_" followed by a new GUID without separators,
            // so tabs created in quick succession still get distinct section names.
            AddXmlAttribute(sectionNode, "name", "_section_" + Guid.NewGuid().ToString("N"));
            AddXmlAttribute(sectionNode, "showlabel", "false");
            AddXmlAttribute(sectionNode, "showbar", "false");
            AddXmlAttribute(sectionNode, "locklevel", "1");

            // Give the section a unique ID
            AddXmlAttribute(sectionNode, "id", "{" + Guid.NewGuid().ToString("D") + "}");
            AddXmlAttribute(sectionNode, "IsUserDefined", "1");
            AddXmlAttribute(sectionNode, "layout", "varwidth");
            AddXmlAttribute(sectionNode, "columns", "111");
            AddXmlAttribute(sectionNode, "labelwidth", "115");
            AddXmlAttribute(sectionNode, "celllabelalignment", "Left");
            AddXmlAttribute(sectionNode, "celllabelposition", "Left");
            AddXmlAttribute(sectionNode, "colspan", "4");
            AddXmlAttribute(sectionNode, "availableforphone", "1");

            // Create section labels node
            labelsNode = tabsNode.OwnerDocument.CreateElement("labels");
            sectionNode.AppendChild(labelsNode);

            #region Create Labels
            // Create labels node for the section
            foreach (int langCode in entityForm.Parent.Parent.CustomizationXML.GetParent().connection.AvailableLanguages)
            {
                textNode = tabsNode.OwnerDocument.CreateElement("label");

                AddXmlAttribute(textNode, "description", tabName);
                AddXmlAttribute(textNode, "languagecode", langCode.ToString());

                labelsNode.AppendChild(textNode);
            }
            #endregion

            // Create the rows node
            XmlNode rowsNode = tabsNode.OwnerDocument.CreateElement("rows");
            sectionNode.AppendChild(rowsNode);

            // Create the row node for the nodes
            XmlNode rowNode = tabsNode.OwnerDocument.CreateElement("row");
            rowsNode.AppendChild(rowNode);
            AddXmlAttribute(rowNode, "colspan", "4");

            // Create new FormTab, and return it
            return new FormTab(tabNode, this);
        }

        private bool RemoveTab(FormTab inTab)
        {
            // XmlNode.RemoveChild throws when the node is not a child of tabsNode, so this only
            // returns false if removal yields null.
            return tabsNode.RemoveChild(inTab.Node) != null;
        }

        public FormTab FindTab(string inName)
        {
            try
            {
                // Finding a tab by name is case-insensitive; any node without a "name" attribute
                // throws, and the empty catch makes the whole search return null, even when a
                // later tab would have matched.
                foreach (XmlNode node in tabsNode.ChildNodes)
                {
                    if (node.Attributes["name"].Value.ToLower() == inName.ToLower())
                    {
                        return new FormTab(node, this);
                    }
                }
            }
            catch { }

            return null;
        }
        public FormTab FindTab(Guid inTabId)
        {
            try
            {
                // A tab whose "id" is missing or is not a valid GUID throws, and the empty catch
                // then returns null for the whole search, so tabs after it are never compared.
                foreach (XmlNode node in tabsNode.ChildNodes)
                {
                    if (new Guid(node.Attributes["id"].Value) == inTabId)
                    {
                        return new FormTab(node, this);
                    }
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Reference to the underlying Xml
        /// </summary>
        /// <returns>Reference to the underlying Xml</returns>
        internal XmlNode OwnerHierarchyObject()
        {
            return this.tabsNode;
        }
    }

    public class Handlers
    {
        private XmlNode handlerNode;
        private string entityContext;
        private Event eventNode;
        private List<Handler> handlersCollection;

        #region General Methods
        internal Handlers(XmlNode inNode, Event inEvent)
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Handlers(System.Xml.XmlNode, Event)");

            handlerNode = inNode;
            eventNode = inEvent;
            entityContext = inEvent.Parent.ParentEntityName;
        }

        /// <summary>
        /// Return the Event containing this set of Handlers
        /// </summary>
        internal Event Collection
        {
            get { return eventNode; }
        }

        /// <summary>
        /// Return the name of the containing Entity
        /// </summary>
        public string ParentEntityName
        {
            get { return entityContext; }
        }

        /// <summary>
        /// Get reference to the contained Xml
        /// </summary>
        /// <returns>Reference to the Xml</returns>
        internal XmlNode OwnerHierarchyObject()
        {
            return handlerNode;
        }
        #endregion

        #region Handler Collection Access
        /// <summary>
        /// Return a collection of wrappers for each child handler in the collection
        /// </summary>
        public List<Handler> HandlersList
        {
            get
            {
                try
                {
                    // The list is built once, on first access, and cached; nodes added or removed
                    // straight in the XML afterwards are not reflected. If building fails partway,
                    // the partial list is kept.
                    if (handlersCollection == null)
                    {
                        handlersCollection = new List<Handler>();

                        if (handlerNode != null)
                        {
                            foreach (XmlNode inNode in handlerNode.ChildNodes)
                            {
                                handlersCollection.Add(new Handler(inNode, this));
                            }
                        }
                    }
                }
                catch { }

                return handlersCollection;
            }
        }
        /// <summary>
        /// Return the specified Handler function, or null if it does not exist
        /// </summary>
        /// <param name="inName">Name of function to find</param>
        /// <param name="inLibraryName">Name of the library containing the function</param>
        /// <returns>Handler reference, or null if the specified function does not exist</returns>
        public Handler RetrieveHandler(string inName, string inLibraryName)
        {
            foreach (Handler inNode in HandlersList)
            {
                // Both names are compared case-sensitively; a handler counts as a match only when
                // its function and its library match.
                if (inNode.FunctionName == inName)
                {
                    if (inNode.LibraryName == inLibraryName)
                        return inNode;
                }
            }

            return null;
        }
        /// <summary>
        /// Create a new handler node in this collection, or return the existing one
        /// if this node already exists
        /// </summary>
        /// <param name="inFunctionName">Name of function to create or retrieve</param>
        /// <param name="inLibraryName">Name of the library containing the function</param>
        /// <returns>Reference to new or existing function</returns>
        public Handler CreateOrRetrieveHandler(string inFunctionName, string inLibraryName)
        {
            Handler retVal = RetrieveHandler(inFunctionName, inLibraryName);
            if (retVal != null)
                return retVal;

            XmlNode handlerNode = eventNode._xmlNode.OwnerDocument.CreateElement("Handler");
            // The new element goes under this collection's node, while only the owning event's
            // node is used to reach the document that creates it; both must belong to the same
            // XmlDocument.
            this.handlerNode.AppendChild(handlerNode);

            retVal = new Handler(handlerNode, this);
            retVal.FunctionName = inFunctionName;
            retVal.LibraryName = inLibraryName;
            retVal.HandlerUniqueId = Guid.NewGuid();
            retVal.Enabled = true;
            retVal.Parameters = string.Empty;
            retVal.PassExecutionContext = true;

            // This adds to the cached list that HandlersList filled in by the RetrieveHandler call
            // above, so the cache and the XML stay in step without being rebuilt.
            this.handlersCollection.Add(retVal);
            return retVal;
        }
        /// <summary>
        /// Remove the specified handler function and reference
        /// </summary>
        /// <param name="inHandler">Function to be removed</param>
        public void RemoveHandler(Handler inHandler)
        {
            // The handler is matched again by function name and library name, so any wrapper for
            // the same pair removes the node, even one that is not the instance held in the cache.
            Handler node = RetrieveHandler(inHandler.FunctionName, inHandler.LibraryName);

            if (node != null)
            {
                handlerNode.RemoveChild(node.GetNode());
                handlersCollection.Remove(node);

                // Once the last handler is gone, the owning event is asked to drop its handlers
                // element rather than leave an empty one in the XML.
                if (handlersCollection.Count == 0)
                {
                    eventNode.RemoveHandlers();
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Class containing useful methods and accessors for Javascript libraries
    /// </summary>
    public class Library
    {
        private XmlNode lib;
        private FormLibraries collection;

        internal Library(XmlNode inNode, FormLibraries inCollection)
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Library(System.Xml.XmlNode, FormLibraries)");

            lib = inNode;
            collection = inCollection;
        }

        /// <summary>
        /// Return underlying contained Xml
        /// </summary>
        internal XmlNode OwnerHierarchyObject()
        {
            return this.lib;
        }

        /// <summary>
        /// Get/Set name of Javascript library
        /// </summary>
        public string Name
        {
            get
            {
                XmlAttribute att = null;

                // A missing attribute comes back as null, and the catch also covers a node with no
                // attribute collection, so either case reads as an empty name.
                try { att = lib.Attributes["name"]; }
                catch { }

                if (att != null)
                    return att.Value;
                else
                    return string.Empty;
            }
            set
            {
                XmlAttribute att = null;

                try { att = lib.Attributes["name"]; }
                catch { }

                // The attribute is created on first set, so the setter also works on a library
                // node that has no name yet.
                if (att == null)
                {
                    att = lib.OwnerDocument.CreateAttribute("name");
                    lib.Attributes.Append(att);
                }

                att.Value = value;
            }
        }
        /// <summary>
        /// Get/Set unique ID of library
        /// </summary>
        public Guid LibraryUniqueId
        {
            get
            {
                // A missing or malformed id reads as Guid.Empty instead of throwing.
                try { return new Guid(lib.Attributes["libraryUniqueId"].Value); }
                catch { }

                return Guid.Empty;
            }
            set
            {
                XmlAttribute att = null;

                try { att = lib.Attributes["libraryUniqueId"]; }
                catch { }

                if (att == null)
                {
                    att = lib.OwnerDocument.CreateAttribute("libraryUniqueId");
                    lib.Attributes.Append(att);
                }

                // Guid.ToString() writes the "D" format without braces; the getter reads either
                // form.
                att.Value = value.ToString();
            }
        }
    }

    public class LocalizedLabel
    {
        /// <summary>
        /// Reference to the localizedLabel node
        /// </summary>
        protected XmlNode root;
        /// <summary>
        /// Reference to the localizedLabels node
        /// </summary>
        protected XmlNode titles;
        private LocalizedLabels parent;

        internal LocalizedLabel(LocalizedLabels inParent, XmlNode inNode)
        {
            root = inNode;
            parent = inParent;
            // titles is looked up once, when the object is built; if the node has no
            // localizedLabels child, GetTitle, SetTitle and TitlesCollection will fail, and only
            // SetTitle catches that failure.
            titles = XmlHelper.FindNode("localizedLabels", inNode.ChildNodes);
        }

        /// <summary>
        /// Return underlying contained Xml
        /// </summary>
        /// <returns>Reference to the underlying root Xml</returns>
        internal XmlNode OwnerHierarchyObject()
        {
            return this.root;
        }

        /// <summary>
        /// Get a reference to the underlying label's ID
        /// </summary>
        public string Id
        {
            get
            {
                return root.Attributes["labelid"].Value;
            }
        }
        /// <summary>
        /// Get title for a specific language code
        /// </summary>
        /// <param name="languageCode">language to retrieve</param>
        /// <returns>Title, or null if no text for that language</returns>
        public string GetTitle(int languageCode)
        {
            XmlNode reqdNode = XmlHelper.FindNodeByAttribute("languagecode", languageCode.ToString(), titles.ChildNodes, true);
            if (reqdNode != null)
            {
                return reqdNode.Attributes["description"].Value;
            }
            return null;
        }
        public Dictionary<int, string> TitlesCollection
        {
            get
            {
                Dictionary<int, string> retVal = new Dictionary<int, string>();

                foreach (XmlNode node in titles.ChildNodes)
                {
                    // Only the first label for each language code is kept, and later duplicates
                    // are skipped. A missing or non-numeric languagecode throws out of the getter,
                    // as does a missing description.
                    if (!retVal.ContainsKey(int.Parse(node.Attributes["languagecode"].Value)))
                        retVal.Add(int.Parse(node.Attributes["languagecode"].Value), node.Attributes["description"].Value);
                }

                return retVal;
            }
        }

        /// <summary>
        /// Generate the Xml for a new localized label for the solution's language code
        /// with the specified title
        /// </summary>
        /// <param name="inTitle">Title for new label</param>
        /// <param name="parent">Labels object that owns this label</param>
        /// <returns>Reference to the new child node</returns>
        internal static XmlNode GenerateLocalizedLabel(string inTitle, LocalizedLabels parent)
        {
            // The solution's Language string must parse as an int, or int.Parse throws
            // FormatException.
            int code = int.Parse(parent.___RibbonDiffXML().parent().Parent.CustomizationXML.GetParent().Language);

            return GenerateLocalizedLabel(code, inTitle, parent);
        }

        /// <summary>
        /// Generate the Xml for a new localized label for the specified language code
        /// with the specified title
        /// </summary>
        /// <param name="languageCode">Language code for new label</param>
        /// <param name="inTitle">Title for new label</param>
        /// <param name="inOwner">Labels object that owns this label</param>
        /// <returns>Reference to the new child node</returns>
        internal static XmlNode GenerateLocalizedLabel(int languageCode, string inTitle, LocalizedLabels inOwner)
        {
            XmlAttribute att;
            // The label element is returned without being attached; callers must append it to the
            // localizedLabels node themselves.
            XmlElement retVal = inOwner.___locLabelsNode().OwnerDocument.CreateElement("label");

            // Create the languagecode attribute
            att = inOwner.___locLabelsNode().OwnerDocument.CreateAttribute("languagecode");
            att.Value = languageCode.ToString();
            retVal.Attributes.Append(att);

            // Create the description attribute
            att = inOwner.___locLabelsNode().OwnerDocument.CreateAttribute("description");
            att.Value = inTitle;
            retVal.Attributes.Append(att);
            return retVal;
        }

        /// <summary>
        /// Set the title for the label in the specified language code
        /// </summary>
        /// <param name="languageCode">language to set</param>
        /// <param name="inTitle">title to set</param>
        /// <returns>true on success</returns>
        public bool SetTitle(int languageCode, string inTitle)
        {
            try
            {
                // Massage the title if the caller has indicated that we should
                inTitle = parent.___RibbonDiffXML().parent().Parent.CustomizationXML.OnRequestTranslationWrapper(this.Id, languageCode, inTitle);

                // The final true ignores case differences in the attribute value; when a label for
                // the language exists it is overwritten, otherwise a new label is appended, so
                // each language has at most one entry written here.
                XmlNode inLabel = XmlHelper.FindNodeByAttribute("languagecode", languageCode.ToString(), titles.ChildNodes, true);
                if (inLabel != null)
                {
                    inLabel.Attributes["description"].Value = inTitle;
                    return true;
                }
                else
                {
                    titles.AppendChild(GenerateLocalizedLabel(languageCode, inTitle, parent));
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Create a new LocalizedLabel child, from two strings, for the specified group of localized labels
        /// </summary>
        /// <param name="labelID">ID of the new label</param>
        /// <param name="languageCode">Language code for new label</param>
        /// <param name="labelTitle">Label title to create</param>
        /// <param name="parent">LocalizedLabels object that owns this Label</param>
        /// <returns>Reference to the new LocalizedLabel</returns>
        internal static LocalizedLabel GenerateLocalizedLabel(string labelID, int languageCode, string labelTitle, LocalizedLabels parent)
        {
            // See what the massaged value of the title is so we know what language we will really use
            // to display the label
            try
            {
                // The title is massaged before any XML is built, so the stored text matches what
                // SetTitle would store for the same id and language.
                labelTitle = parent.___RibbonDiffXML().parent().Parent.CustomizationXML.OnRequestTranslationWrapper(labelID, languageCode, labelTitle);

                XmlAttribute att;
                XmlNode retVal = (XmlNode)parent.___locLabelsNode().OwnerDocument.CreateElement("localizedLabel");

                att = parent.___locLabelsNode().OwnerDocument.CreateAttribute("labelid");
                att.Value = labelID;
                retVal.Attributes.Append(att);

                XmlNode labels = parent.___locLabelsNode().OwnerDocument.CreateElement("localizedLabels");
                retVal.AppendChild(labels);

                labels.AppendChild(LocalizedLabel.GenerateLocalizedLabel(languageCode, labelTitle, parent));

                // The new localizedLabel is attached to the parent only after it is fully built,
                // so a failure before this point leaves the parent unchanged and returns null.
                parent.___locLabelsNode().AppendChild(retVal);
                return new LocalizedLabel(parent, retVal);
            }
            catch
            {
            }

            return null;
        }

        internal bool RemoveLocalizedLabel()
        {
            return parent.___DeleteLabel(this);
        }
    }
}
