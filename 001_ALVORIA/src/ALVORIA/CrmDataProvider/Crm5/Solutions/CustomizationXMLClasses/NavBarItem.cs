/*
 * Wraps one NavBarItem XML element inside a NavBar and exposes its attributes as properties that
 * read and write the node in place. Getters fall back to Undefined, null or false when an
 * attribute is missing or cannot be parsed, and most setters remove the attribute when given
 * Undefined or null. ___New builds the element with Id, Url, Client, Area and PassParams, appends
 * it under the bar and sets an empty Icon. Delete hands removal back to the NavBar so its cache
 * and empty-bar cleanup stay in step. Titles live in a child element that ___titles creates on
 * demand as the first child, and SetLanguageTitle updates or adds one title per language code.
 */
using System;
using System.Xml;
using ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{

    public class NavBarItem
    {
        /// <summary>
        /// Stored as the member name text, so Sales is written as "Sales". Undefined is never
        /// written; it means the attribute is absent or unparsable, and assigning it removes the
        /// attribute.
        /// </summary>
        public enum eAreaType
        {
            Info,
            Sales,
            Service,
            Marketing,
            Undefined
        }

        /// <summary>
        /// Stored by member name in the Client attribute. Undefined marks a missing or unparsable
        /// value, and assigning it removes the attribute.
        /// </summary>
        public enum eClient
        {
            Web,
            Outlook,
            All,
            Undefined
        }

        private XmlNode mvarNavBarItemNode;
        /// <summary>
        /// Same node as mvarNavBarItemNode. The properties use this field, while ___NavBarItemNode
        /// returns the other one to NavBar for removal.
        /// </summary>
        private XmlNode mvarNavBarItemXMLNode;
        private NavBar mvarNavBar;

        internal NavBarItem(NavBar pNavBar, XmlNode pNode)
        {
            // Emits an information-level debug message only while debugging is active;
            // construction continues the same either way.
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg(Debugger._DebugMsgParams(Debugger.DEBUGLEVEL.INFORMATION));

            mvarNavBarItemNode = pNode;
            mvarNavBarItemXMLNode = pNode;

            this.mvarNavBar = pNavBar;
        }

        internal NavBar ___navBar()
        {
            return (this.mvarNavBar);
        }

        internal XmlNode ___NavBarItemNode()
        {
            return (this.mvarNavBarItemNode);
        }

        public eAreaType Area
        {
            get
            {
                String attributeValue;
                eAreaType result;

                try
                {
                    attributeValue = this.mvarNavBarItemXMLNode.Attributes["Area"].Value;
                    // Enum.Parse without the ignore-case flag is case-sensitive, so "info" throws
                    // and falls through to Undefined, while "Info" gives Info.
                    eAreaType tempResult = ((eAreaType)Enum.Parse(typeof(eAreaType), attributeValue));
                    result = tempResult;
                    return (result);
                }
                catch { }

                return (eAreaType.Undefined);
            }
            set
            {
                XmlAttribute XMLNodeAttribute = null;

                try { XMLNodeAttribute = this.mvarNavBarItemXMLNode.Attributes["Area"]; }
                catch { }

                // Undefined removes the attribute. Any other value is written as its member name,
                // creating the attribute if it is missing.
                if (value == eAreaType.Undefined)
                {
                    if (XMLNodeAttribute != null)
                        this.mvarNavBarItemXMLNode.Attributes.Remove(XMLNodeAttribute);

                    return;
                }

                if (XMLNodeAttribute == null)
                {
                    XMLNodeAttribute = this.mvarNavBarItemXMLNode.OwnerDocument.CreateAttribute("Area");
                    this.mvarNavBarItemXMLNode.Attributes.Append(XMLNodeAttribute);
                }
                XMLNodeAttribute.Value = value.ToString();
            }
        }
        public eClient Client
        {
            get
            {
                String attributeValue;
                eClient result;
                try
                {
                    attributeValue = this.mvarNavBarItemXMLNode.Attributes["Client"].Value;
                    // Parsing is the same as for Area: the exact, case-sensitive member name, or
                    // Undefined for a missing attribute or any other text.
                    eClient tempResult = ((eClient)Enum.Parse(typeof(eClient), attributeValue));
                    result = tempResult;
                    return (result);
                }
                catch { }

                return (eClient.Undefined);
            }
            set
            {
                XmlAttribute XMLNodeAttribute = null;

                try { XMLNodeAttribute = this.mvarNavBarItemXMLNode.Attributes["Client"]; }
                catch { }

                if (value == eClient.Undefined)
                {
                    if (XMLNodeAttribute != null)
                        this.mvarNavBarItemXMLNode.Attributes.Remove(XMLNodeAttribute);

                    return;

                }

                if (XMLNodeAttribute == null)
                {
                    XMLNodeAttribute = this.mvarNavBarItemXMLNode.OwnerDocument.CreateAttribute("Client");
                    this.mvarNavBarItemXMLNode.Attributes.Append(XMLNodeAttribute);
                }
                XMLNodeAttribute.Value = value.ToString();
            }
        }

        public Boolean AvailableOffline
        {
            get
            {
                Boolean result;
                // Boolean.Parse accepts "true" or "false" in any letter case. A missing attribute
                // or any other text reads as false, so false and absent look the same.
                try { Boolean tempResult = Boolean.Parse(this.mvarNavBarItemXMLNode.Attributes["AvailableOffline"].Value); result = tempResult; return (result); }
                catch { }
                return (false);
            }
            set
            {
                XmlAttribute prop = null;

                try { prop = this.mvarNavBarItemXMLNode.Attributes["AvailableOffline"]; }
                catch { }

                // No value removes this attribute. It is created on first write and from then on
                // holds lower-case "true" or "false".
                if (prop == null)
                {
                    prop = this.mvarNavBarItemXMLNode.OwnerDocument.CreateAttribute("AvailableOffline");
                    this.mvarNavBarItemXMLNode.Attributes.Append(prop);
                }
                prop.Value = value.ToString().ToLower();
            }

        }
        public String Url
        {
            get
            {
                String result;
                // Returns null when the attribute is missing; an attribute that is present but
                // empty reads as the empty string.
                try { String tempResult = this.mvarNavBarItemXMLNode.Attributes["Url"].Value; result = tempResult; return (result); }
                catch { }
                return (null);
            }
            set
            {
                XmlAttribute prop = null;

                try { prop = this.mvarNavBarItemXMLNode.Attributes["Url"]; }
                catch { }

                // Null removes the attribute; any other string, including the empty string, is
                // written as given.
                if (value == null)
                {
                    if (prop != null)
                        this.mvarNavBarItemXMLNode.Attributes.Remove(prop);

                    return;
                }
                if (prop == null)
                {
                    prop = this.mvarNavBarItemXMLNode.OwnerDocument.CreateAttribute("Url");
                    this.mvarNavBarItemXMLNode.Attributes.Append(prop);
                }
                prop.Value = value;
            }
        }
        public String Icon
        {
            get
            {
                String result;
                try { String tempResult = this.mvarNavBarItemXMLNode.Attributes["Icon"].Value; result = tempResult; return (result); }
                catch { }
                return (null);
            }
            set
            {
                XmlAttribute prop = null;

                try { prop = this.mvarNavBarItemXMLNode.Attributes["Icon"]; }
                catch { }

                // Null removes the attribute and returns before the solution call below.
                if (value == null)
                {
                    if (prop != null)
                        this.mvarNavBarItemXMLNode.Attributes.Remove(prop);

                    return;
                }
                if (prop == null)
                {
                    prop = this.mvarNavBarItemXMLNode.OwnerDocument.CreateAttribute("Icon");
                    this.mvarNavBarItemXMLNode.Attributes.Append(prop);
                }
                prop.Value = value;
                // Every non-null assignment, including the empty string written by ___New, passes
                // the value and the owning solution to MsCrmLiveSolution.AddChildToSolution.
                MsCrmLiveSolution.AddChildToSolution(this.GetSolution(), value);
            }
        }

        private MsCrmSolutionXML GetSolution()
        {
            // Walks from the bar's Navigation to its Entity or EntityForm parent, as
            // NavBar.GetConnection does, and returns the Solution of the customization XML's
            // parent.
            if (this.___navBar().___navigation().parent() is Entity)
                return ((this.___navBar().___navigation().parent() as Entity).Parent.CustomizationXML.GetParent().Solution);
            else
                return ((this.___navBar().___navigation().parent() as EntityForm).Parent.Parent.CustomizationXML.GetParent().Solution);
        }

        private String GetTranslatedTitle(String pName, Int32 pFolder, String pURL)
        {
            // Uses the same Entity or EntityForm route as GetSolution and returns the result of
            // ___NavBarItemTranslation as is.
            if (this.___navBar().___navigation().parent() is Entity)
                return ((this.___navBar().___navigation().parent() as Entity).Parent.CustomizationXML.___NavBarItemTranslation(pName, pFolder, pURL));
            else
                return ((this.___navBar().___navigation().parent() as EntityForm).Parent.Parent.CustomizationXML.___NavBarItemTranslation(pName, pFolder, pURL));
        }

        /// <summary>
        /// Unique identifier
        /// </summary>
        public String Id
        {
            get
            {
                String result;
                // NavBar finds items by comparing this value, so changing Id changes which lookups
                // return the item.
                try { String tempResult = this.mvarNavBarItemXMLNode.Attributes["Id"].Value; result = tempResult; return (result); }
                catch { }
                return (null);
            }
            set
            {
                XmlAttribute prop = null;

                try { prop = this.mvarNavBarItemXMLNode.Attributes["Id"]; }
                catch { }

                if (value == null)
                {
                    if (prop != null)
                        this.mvarNavBarItemXMLNode.Attributes.Remove(prop);

                    return;
                }

                if (prop == null)
                {
                    prop = this.mvarNavBarItemXMLNode.OwnerDocument.CreateAttribute("Id");
                    this.mvarNavBarItemXMLNode.Attributes.Append(prop);
                }
                prop.Value = value;
            }
        }

        public SiteMap.SiteMap.eBoolParam PassParams
        {
            get
            {
                String attributeValue;
                SiteMap.SiteMap.eBoolParam result;
                try
                {
                    attributeValue = this.mvarNavBarItemXMLNode.Attributes["PassParams"].Value;
                    // The enum-name strings are compared ignoring case, so lower-case "true" (as
                    // written by ___New) reads back as True.
                    if (String.Equals(attributeValue, SiteMap.SiteMap.eBoolParam.False.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        result = SiteMap.SiteMap.eBoolParam.False;
                        return (result);
                    }
                    if (String.Equals(attributeValue, SiteMap.SiteMap.eBoolParam.True.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        result = SiteMap.SiteMap.eBoolParam.True;
                        return (result);
                    }
                }
                catch { }

                return (SiteMap.SiteMap.eBoolParam.Undefined);
            }
            set
            {
                XmlAttribute prop = null;

                try { prop = this.mvarNavBarItemXMLNode.Attributes["PassParams"]; }
                catch { }

                // Undefined removes the attribute. The setter writes capitalised "False" or
                // "True", which differs in case from the lower-case "true" that ___New writes.
                if (value == SiteMap.SiteMap.eBoolParam.Undefined)
                {
                    if (prop != null)
                        this.mvarNavBarItemXMLNode.Attributes.Remove(prop);

                    return;
                }
                if (prop == null)
                {
                    prop = this.mvarNavBarItemXMLNode.OwnerDocument.CreateAttribute("PassParams");
                    this.mvarNavBarItemXMLNode.Attributes.Append(prop);
                }
                if (value == SiteMap.SiteMap.eBoolParam.False)
                    prop.Value = SiteMap.SiteMap.eBoolParam.False.ToString();
                else
                    prop.Value = SiteMap.SiteMap.eBoolParam.True.ToString();
            }
        }

        /// <summary>
        /// Performs no duplicate check. The NavBar callers look the Id up first and either return
        /// the existing item or delete it before calling here.
        /// </summary>
        internal static NavBarItem ___New(String navBarItemID, eAreaType areaId, NavBar pNavBar, String Url, eClient Client)
        {
            XmlNode XMLNode;
            XmlAttribute XMLNodeAttribute;

            // create xml-element
            XMLNode = pNavBar.___navBarCustomizationXMLNode().OwnerDocument.CreateElement("NavBarItem");

            // Id
            XMLNodeAttribute = pNavBar.___navBarCustomizationXMLNode().OwnerDocument.CreateAttribute("Id");
            XMLNodeAttribute.Value = navBarItemID;
            XMLNode.Attributes.Append(XMLNodeAttribute);

            // Url
            XMLNodeAttribute = pNavBar.___navBarCustomizationXMLNode().OwnerDocument.CreateAttribute("Url");
            XMLNodeAttribute.Value = Url;
            XMLNode.Attributes.Append(XMLNodeAttribute);

            // Client
            XMLNodeAttribute = pNavBar.___navBarCustomizationXMLNode().OwnerDocument.CreateAttribute("Client");
            // Client and Area are written as enum member names, which the Client and Area getters
            // parse back by exact match.
            XMLNodeAttribute.Value = Client.ToString();
            XMLNode.Attributes.Append(XMLNodeAttribute);

            // Area
            XMLNodeAttribute = pNavBar.___navBarCustomizationXMLNode().OwnerDocument.CreateAttribute("Area");
            XMLNodeAttribute.Value = areaId.ToString();
            XMLNode.Attributes.Append(XMLNodeAttribute);

            // PassParams ' false doesnt works
            XMLNodeAttribute = pNavBar.___navBarCustomizationXMLNode().OwnerDocument.CreateAttribute("PassParams");
            // New items always get PassParams "true" in lower case, which the PassParams getter
            // reads as True.
            XMLNodeAttribute.Value = "true";
            XMLNode.Attributes.Append(XMLNodeAttribute);

            // Appended as the last child of the bar's node. Each caller then resets the bar's
            // cached item list so the new element appears there.
            pNavBar.___navBarCustomizationXMLNode().AppendChild(XMLNode);
            //Create NavBarItem object
            NavBarItem tempResult = new NavBarItem(pNavBar, XMLNode);
            // Goes through the Icon setter, which adds an empty Icon attribute and makes the
            // solution call with an empty string; CreateOrRetrieveProductLink later overwrites the
            // value with a real icon.
            tempResult.Icon = string.Empty;
            return tempResult;
        }

        /// <summary>
        /// Delete current navigation bar item
        /// </summary>
        /// <returns>true when deleted</returns>
        public Boolean Delete()
        {
            // NavBar removes the element and the cached wrapper and, if no items remain, asks its
            // Navigation to delete the bar. The result is true whenever no exception is thrown.
            return (this.___navBar().___DeleteNavBarItem(this));
        }

        // Return Titles
        public Titles Titles
        {
            get
            {
                // Each read builds a new Titles wrapper around the child element that FindNodeFlat
                // finds among the item's child nodes, or returns null when none is found.
                var titleNode = Helper.XmlHelper.FindNodeFlat("Titles", mvarNavBarItemXMLNode.ChildNodes);
                if (titleNode != null)
                    return new Titles(titleNode, this);
                return null;
            }
        }

        internal Titles ___titles()
        {
            // Creates and inserts the Titles element only when it is absent, then reads the
            // property again, so the caller gets a wrapper around the node that is now in the XML.
            if (Titles == null)
            {
                Titles newTitles = Titles.AddTitlesToNavBarItem(this);
                this.___titles(newTitles);
            }

            return Titles;
        }

        internal void ___titles(Titles pTitles)
        {
            // Inserting before the first child keeps Titles as the item's first child; an item
            // with no children just gets it appended.
            if (this.mvarNavBarItemXMLNode.HasChildNodes)
                this.mvarNavBarItemXMLNode.InsertBefore(pTitles.iRoot(), this.mvarNavBarItemXMLNode.ChildNodes[0]);
            else
                this.mvarNavBarItemXMLNode.AppendChild(pTitles.iRoot());
        }

        public void SetLanguageTitle(String inLCID, String inText)
        {
            Title title;
            // ___titles runs first, so a Titles element exists on the item even if a later step
            // throws.
            Titles tempTitles = ___titles();
            // Language codes are compared as strings, for example "1033". An existing entry
            // receives inText unchanged, without translation.
            foreach (Title loopingVariable in tempTitles.GetChildren())
            {
                title = loopingVariable;
                if (title.LCID == inLCID)
                {
                    title.Text = inText;
                    return;
                }
            }
            // Set Translation for NavBarItem if newly-created
            inText = this.GetTranslatedTitle(this.Id, Int32.Parse(inLCID), inText);

            // Create Title
            Title newTitle = tempTitles.NewTitle();
            // A new title gets the translated text rather than inText as passed. A non-numeric
            // inLCID has already thrown a FormatException in Int32.Parse before NewTitle is
            // reached.
            newTitle.LCID = inLCID;
            newTitle.Text = inText;
        }
    }

}
