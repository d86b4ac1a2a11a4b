/*
 * Wraps one navigation-bar XML element and the NavBarItem children under it, reading and writing
 * attributes and child elements in place in the owning document. Items are exposed through a
 * lazily built list of wrappers, and every path that appends a new item element sets that list
 * back to null so the next read rebuilds it from the XML. The lookup, create-or-retrieve and
 * product-link methods all resolve items by Id through ___navBarItem. Deleting an item goes
 * through ___DeleteNavBarItem, which also asks the owning Navigation to delete the bar once no
 * children remain.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{

    public class NavBar
    {
        // MEMO:  be careful, as they are same, whichever is /NavBar or / HomepageGrid/Navbar
        private XmlNode mvarNavBarNode;
        /// <summary>
        /// Holds the same node as mvarNavBarNode, since both are set from the constructor argument;
        /// attribute and child access below goes through this field, while
        /// ___navBarCustomizationXMLNode hands out the other one.
        /// </summary>
        private XmlNode mvarNavBarXMLNode;
        private Navigation mvarNavigation;
        /// <summary>
        /// Cache of item wrappers, null until NavBarItems is first read and reset to null whenever
        /// an item element is appended, so the list is rebuilt from the current child nodes.
        /// </summary>
        private List<NavBarItem> mvarNavBarItems;

        internal NavBar(XmlNode pNavBarNode, Navigation pNavigation)
        {
            // Emits an information-level debug message only while debugging is active; the node
            // and the navigation are stored either way.
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg(Debugger._DebugMsgParams(Debugger.DEBUGLEVEL.INFORMATION));

            mvarNavBarNode = pNavBarNode;
            mvarNavBarXMLNode = pNavBarNode;

            this.mvarNavigation = pNavigation;
        }

        internal Navigation ___navigation() { return (this.mvarNavigation); }

        internal XmlNode ___navBarCustomizationXMLNode() { return (this.mvarNavBarNode); }

        /// <summary>
        /// Indicates whether the nav bar is valid for all create forms
        /// </summary>
        public SiteMap.SiteMap.eBoolParam ValidForCreate
        {
            get
            {
                String attributeValue;
                SiteMap.SiteMap.eBoolParam result;

                try
                {
                    // A missing attribute makes the indexer return null, so reading Value throws
                    // and the catch falls through to Undefined.
                    attributeValue = mvarNavBarXMLNode.Attributes["ValidForCreate"].Value;
                    // The == comparison is exact and case-sensitive against the enum names, so
                    // only "False" or "True" map to a value; any other text, such as "false",
                    // reads as Undefined.
                    if (attributeValue == SiteMap.SiteMap.eBoolParam.False.ToString())
                    {
                        result = SiteMap.SiteMap.eBoolParam.False;
                        return (result);
                    }
                    if (attributeValue == SiteMap.SiteMap.eBoolParam.True.ToString())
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

                try { prop = mvarNavBarXMLNode.Attributes["ValidForCreate"]; }
                catch { }

                // Undefined removes the attribute instead of writing it, so a later read finds it
                // missing and yields Undefined again.
                if (value == SiteMap.SiteMap.eBoolParam.Undefined)
                {
                    if (prop != null)
                        mvarNavBarXMLNode.Attributes.Remove(prop);

                    return;
                }
                if (prop == null)
                {
                    prop = mvarNavBarXMLNode.OwnerDocument.CreateAttribute("ValidForCreate");
                    mvarNavBarXMLNode.Attributes.Append(prop);
                }
                // Any value other than False is written as "True", so the stored text is always
                // one of the two names the getter matches.
                if (value == SiteMap.SiteMap.eBoolParam.False)
                    prop.Value = SiteMap.SiteMap.eBoolParam.False.ToString();
                else
                    prop.Value = SiteMap.SiteMap.eBoolParam.True.ToString();
            }
        }

        /// <summary>
        /// Indicates whether the nav bar is valid for all read/write forms
        /// </summary>
        public SiteMap.SiteMap.eBoolParam ValidForUpdate
        {
            // Follows the same read rules as ValidForCreate, applied to the ValidForUpdate
            // attribute: a missing attribute or text other than exactly "False" or "True" gives
            // Undefined.
            get
            {
                String attributeValue;
                SiteMap.SiteMap.eBoolParam result;

                try
                {
                    attributeValue = this.mvarNavBarXMLNode.Attributes["ValidForUpdate"].Value;
                    if (attributeValue == SiteMap.SiteMap.eBoolParam.False.ToString())
                    {
                        result = SiteMap.SiteMap.eBoolParam.False;
                        return (result);
                    }
                    if (attributeValue == SiteMap.SiteMap.eBoolParam.True.ToString())
                    {
                        result = SiteMap.SiteMap.eBoolParam.True;
                        return (result);
                    }
                }
                catch { }

                return (SiteMap.SiteMap.eBoolParam.Undefined);
            }
            // Follows the same write rules as ValidForCreate: Undefined removes the attribute,
            // False writes "False" and anything else writes "True", creating the attribute on
            // first use.
            set
            {
                XmlAttribute prop = null;

                try { prop = mvarNavBarXMLNode.Attributes["ValidForUpdate"]; }
                catch { }

                if (value == SiteMap.SiteMap.eBoolParam.Undefined)
                {
                    if (prop != null)
                        mvarNavBarXMLNode.Attributes.Remove(prop);

                    return;
                }
                if (prop == null)
                {
                    prop = mvarNavBarXMLNode.OwnerDocument.CreateAttribute("ValidForUpdate");
                    mvarNavBarXMLNode.Attributes.Append(prop);
                }
                if (value == SiteMap.SiteMap.eBoolParam.False)
                    prop.Value = SiteMap.SiteMap.eBoolParam.False.ToString();
                else
                    prop.Value = SiteMap.SiteMap.eBoolParam.True.ToString();
            }
        }

        /// <summary>
        /// Retrieve all Nav Items in NavBar
        /// </summary>
        public List<NavBarItem> NavBarItems
        {
            get
            {
                XmlNode itemNode;
                if (this.mvarNavBarItems == null)
                {
                    this.mvarNavBarItems = new List<NavBarItem>();
                    // Wraps each child node in document order, so the list holds one wrapper for
                    // every child of the bar element.
                    foreach (XmlNode childNode in this.mvarNavBarXMLNode.ChildNodes)
                    {
                        itemNode = childNode;
                        NavBarItem navbarItem = new NavBarItem(this, itemNode);
                        this.mvarNavBarItems.Add(navbarItem);
                    }
                }
                return (this.mvarNavBarItems);
            }
        }

        internal NavBarItem ___navBarItem(String pID)
        {
            // A linear scan by exact, case-sensitive Id. The first match wins if two items share
            // an Id, and null comes back when none matches. Reading NavBarItems here builds the
            // cache if it is empty.
            foreach (NavBarItem tempNavBarItem in this.NavBarItems)
            {
                if (tempNavBarItem.Id == pID)
                {
                    NavBarItem result = tempNavBarItem;
                    return (result);
                }
            }
            return (null);
        }
        /// <summary>
        /// Replace-style creation: an existing item with the same Id is deleted first, then a fresh
        /// element is built from the given values. Because that delete may remove the last item,
        /// the owning Navigation's DeleteNavBar can run before ___New appends the new element to
        /// this bar's node.
        /// </summary>
        internal NavBarItem ___navBarItem(String pID, NavBarItem.eAreaType pAreaType, String pURL, NavBarItem.eClient pClient)
        {
            NavBarItem result;

            result = this.___navBarItem(pID);
            if (result != null)
            {
                result.Delete();
                result = null;
            }
            result = NavBarItem.___New(pID,pAreaType, this, pURL, pClient);
            // The new element was appended straight to the XML, so the cached list is dropped to
            // make the next NavBarItems read include it.
            this.mvarNavBarItems = null;

            return (result);
        }


        /// <summary>
        /// Retrieve Existing or Create a new navigation bar item.
        /// </summary>
        /// <param name="navBarItemID">Unique Identifier</param>
        /// <param name="areaID">i.e. “Info”, “Marketing”, “Sales”, or “Service”</param>
        /// <param name="Url">Url of the item</param>
        /// <param name="Client">Client the item is shown in</param>
        /// <returns>navbar item</returns>
        public NavBarItem CreateOrRetrieveNavBarItem(String navBarItemID, NavBarItem.eAreaType areaID, String Url, NavBarItem.eClient Client)
        {
            NavBarItem tempNavBarItem;

            // An existing item is returned untouched; areaID, Url and Client are applied only when
            // a new element has to be created.
            tempNavBarItem = this.___navBarItem(navBarItemID);
            if (tempNavBarItem != null)
                return (tempNavBarItem);

            tempNavBarItem = NavBarItem.___New(navBarItemID, areaID, this, Url, Client);

            this.mvarNavBarItems = null;

            return (tempNavBarItem);

        }

        private ManagedConnection GetConnection()
        {
            // The navigation's parent is either an Entity or an EntityForm. A form sits one level
            // deeper, hence the extra Parent hop to reach the same customization XML. Any parent
            // that is not an Entity takes the EntityForm branch.
            if (this.___navigation().parent() is Entity)
                return ((this.___navigation().parent() as Entity).Parent.CustomizationXML.GetParent().connection);
            else
                return ((this.___navigation().parent() as EntityForm).Parent.Parent.CustomizationXML.GetParent().connection);
        }
        private String RequestImage(String pName, String pFolder, MsCrmCustomizationsXML.eImgSize pSize)
        {
            // Forwards to OnRequestImageWrapper on the customization XML, reached by the same
            // Entity or EntityForm route as GetConnection, and returns its string as is.
            if (this.___navigation().parent() is Entity)
                return ((this.___navigation().parent() as Entity).Parent.CustomizationXML.OnRequestImageWrapper(pName, pFolder, pSize));
            else
                return ((this.___navigation().parent() as EntityForm).Parent.Parent.CustomizationXML.OnRequestImageWrapper(pName, pFolder, pSize));
        }
        /// <summary>
        /// Retrieve product link or create new one.
        /// if link not exists it auto-adds a product, then retrieves it
        /// </summary>
        /// <param name="pageId">Product</param>
        /// <param name="webResourceName">the default prefix is prepended to the name</param>
        /// <param name="dummyDamitsUeberallKracht">make interface-definition different to other method</param>
        /// <returns>navbar item</returns>
        public NavBarItem CreateOrRetrieveProductLink(String pageId, String webResourceName, Boolean dummyDamitsUeberallKracht)
        {
            // The item Id is the connection's product name followed by pageId; for example, a
            // product whose ToString is "Crm" with pageId "Home" gives "CrmHome".
            // RetrieveProductLink builds the same Id.
            NavBarItem result;
            String tempIcon;

            // get navBarItemID
            String navBarItemID = GetConnection().Product.ToString() + pageId;

            // others if new
            NavBarItem.eAreaType areaID = NavBarItem.eAreaType.Info;
            NavBarItem.eClient Client = NavBarItem.eClient.All;
            // The default prefix is added before the lookup, but the lookup compares only the Id,
            // so an existing item keeps whatever Url it already has.
            webResourceName = Constant.Prefix.Default + webResourceName;

            result = this.___navBarItem(navBarItemID);
            if (result != null)
                return (result);

            // New product links always get area Info and client All.
            result = NavBarItem.___New(navBarItemID, areaID, this, webResourceName, Client);

            tempIcon = Constant.Product.Icon;
            // pageId is passed as the image name and Constant.Product.Icon as the folder. The
            // returned string becomes the Icon attribute, and the Icon setter also hands it to the
            // solution.
            tempIcon = RequestImage(pageId, tempIcon, MsCrmCustomizationsXML.eImgSize.alvoria_icon16x16);
            result.Icon = tempIcon;

            // The AvailableOffline setter stores this as the lower-case string "false".
            result.AvailableOffline = false;

            this.mvarNavBarItems = null;

            return (result);
        }

        /// <summary>
        /// Retrieve a product link.
        /// </summary>
        /// <param name="pageId">page-id</param>
        /// <returns>navbar item</returns>
        public NavBarItem RetrieveProductLink(String pageId)
        {
            eProduct tempProduct = GetConnection().Product;
            // Builds the Id exactly as CreateOrRetrieveProductLink does, so links created there
            // are found here; returns null when absent.
            string navBarItemID = tempProduct.ToString() + pageId;

            return (this.___navBarItem(navBarItemID));
        }

        /// <summary>
        /// Retrieve NavBarItem
        /// </summary>
        /// <param name="navBarItemID">Unique Identifier <see cref="NavBarItem.Id"/></param>
        /// <returns>navbar item or null</returns>
        public NavBarItem RetrieveNavBarItem(String navBarItemID)
        {
            return (this.___navBarItem(navBarItemID));
        }

        internal void ___DeleteIfEmpty()
        {
            // Does no emptiness check of its own; ___DeleteNavBarItem calls it only after the item
            // count has reached zero.
            this.___navigation().DeleteNavBar();
        }

        internal Boolean ___DeleteNavBarItem(NavBarItem navigationNavBarItem)
        {
            // Removes the XML element first, then the cached wrapper if the cache exists.
            this.mvarNavBarXMLNode.RemoveChild(navigationNavBarItem.___NavBarItemNode());
            if (this.mvarNavBarItems != null)
                this.mvarNavBarItems.Remove(navigationNavBarItem);
            // If the cache was null, reading NavBarItems rebuilds it from the remaining child
            // nodes, so the count reflects the XML either way. The method returns true whenever
            // RemoveChild does not throw.
            if (this.NavBarItems.Count == 0)
                this.___DeleteIfEmpty();
            return true;
        }
    }
}
