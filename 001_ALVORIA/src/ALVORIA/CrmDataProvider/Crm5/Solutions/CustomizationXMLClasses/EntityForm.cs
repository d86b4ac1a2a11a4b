/*
 * Wraps one form element of an entity and gives access to its tabs, navigation bar, form libraries
 * and events by reading and editing the form's "rules" child. The constructor caches the rules,
 * tabs and Navigation nodes once. Later accessors reuse the cached rules node, search for it again
 * only when it is null, and create missing child elements under it. NavBar, FormLibraries and
 * Events first ask the owning Entity to ensure navigation XML for this form's FormID. FormID is
 * parsed from the "objectid" child on first read and then cached.
 */
using System;
using System.Linq;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    public class EntityForm
    {
        XmlNode _node;
        Entity _parent;
        XmlNode _navigation;
        XmlNode _formTabsNode;
        XmlNode _rules;
        /// <summary>
        /// Null until FormID is first read, then holds the parsed id.
        /// </summary>
        Guid? _formGuid;

        /// <summary>
        /// One member, main; nothing in this class reads it.
        /// </summary>
        public enum eSupportedFormType
        {
            main
        }

        /// <summary>
        /// The form element needs a "rules" child, because its ChildNodes is read immediately to
        /// find "tabs" and "Navigation" with FindNodeFlat.
        /// </summary>
        internal EntityForm(XmlNode xmlNode, Entity parent)
        {
            if (PerfectCoding.Debugger.DebuggingIsActive)
                (ManagedConnection.Instance).DebugMsg($"CustomizationXMLClasses::EntityForm::Ctor");

            this._node = xmlNode;
            this._parent = parent;

            this._rules = Helper.XmlHelper.FindNode("rules", this._node.ChildNodes);
            this._formTabsNode = Helper.XmlHelper.FindNodeFlat("tabs", this._rules.ChildNodes);

            this._navigation = Helper.XmlHelper.FindNodeFlat("Navigation", this._rules.ChildNodes);
        }
        /// <summary>
        /// Navbar and NavbarItems
        /// </summary>
        public bool HasNavBar()
        {
            // Searches the form element's children via FindNode rather than using the cached
            // _navigation. Returns false when none is found; otherwise the answer comes from a
            // Navigation wrapper. No XML is created.
            XmlNode formNavigationNode = Helper.XmlHelper.FindNode("Navigation", _node.ChildNodes);
            if (formNavigationNode == null)
                return false;

            Navigation formNavigation = new Navigation(formNavigationNode, this);
            return formNavigation.HasNavBar();
        }


        /// <summary>
        /// After EntityNavigation(FormID, true, true), wraps the "Navigation" child of rules,
        /// appending a new empty one when missing. Throws ArgumentOutOfRangeException when no rules
        /// node can be found.
        /// </summary>
        private Navigation XmlNavigation
        {
            get
            {
                this.Parent.EntityNavigation(FormID, true, true);

                if (_rules == null)
                    this._rules = Helper.XmlHelper.FindNode("rules", _node.ChildNodes);

                if (this._rules != null)
                {
                    XmlNode navigation = Helper.XmlHelper.FindNode("Navigation", this._rules.ChildNodes);
                    if (navigation == null)
                    {
                        navigation = _node.OwnerDocument.CreateElement("Navigation");
                        this._rules.AppendChild(navigation);
                    }

                    return new Navigation(navigation, this);
                }
                throw new ArgumentOutOfRangeException("found no entity");
            }
        }

        public NavBar NavBar
        {
            get { return this.XmlNavigation.NavBar; }
        }

        /// <summary>
        /// Delete form rules navigation
        /// </summary>
        public void DeleteNavigation(bool checkNavItems = false)
        {
            // Empties every "Navigation" child of the cached rules node with XmlNode.RemoveAll,
            // which drops its children and attributes but keeps the element. Nothing happens when
            // _rules is null.
            if (this._rules != null)
            {
                foreach (XmlNode xnode in this._rules.ChildNodes)
                {
                    if (xnode.Name == "Navigation")
                    {
                        xnode.RemoveAll();
                    }
                }
            }
        }

        /// <summary>
        /// Parses the InnerText of the "objectid" child on first read and caches it; text that is
        /// not a valid Guid makes the Guid constructor throw FormatException.
        /// </summary>
        public Guid FormID
        {
            get
            {
                if (this._formGuid == null)
                    this._formGuid = new Guid(Helper.XmlHelper.FindNode("objectid", this._node.ChildNodes).InnerText);
                return this._formGuid.Value;
            }
        }

        /// <summary>
        /// Check if Form has Tabs
        /// </summary>
        public bool HasTabs
        {
            // Reports the cached tabs node, so it turns true once Tabs has created one.
            get
            {
                return this._formTabsNode != null;
            }
        }

        public FormTabs Tabs
        {
            // Creates and appends an empty "tabs" element under the cached rules node when
            // missing, and caches it so later reads and HasTabs see it.
            get
            {
                if (this._formTabsNode == null)
                {
                    this._formTabsNode = this._node.OwnerDocument.CreateElement("tabs");
                    this._rules.AppendChild(this._formTabsNode);
                }

                return new FormTabs(this._formTabsNode, this);
            }
        }

        /// <summary>The entity that holds this form.</summary>
        internal Entity FindForm() { return this.Parent; }

        internal Entity Parent
        {
            get { return this._parent; }
        }

        internal XmlNode _xmlNode
        {
            get { return this._node; }
        }

        public FormLibraries FormLibraries
        {
            // Same pattern as the Entity version, but scoped to this form's rules node. A new
            // formlibraries element gets action="append". Throws ArgumentOutOfRangeException when
            // rules cannot be found.
            get
            {
                this.Parent.EntityNavigation(FormID, true, true);

                if (_rules == null)
                    this._rules = Helper.XmlHelper.FindNode("rules", _node.ChildNodes);

                if (this._rules != null)
                {
                    XmlNode formLibraries = Helper.XmlHelper.FindNode("formlibraries", this._rules.ChildNodes);
                    if (formLibraries == null)
                    {
                        formLibraries = this._node.OwnerDocument.CreateElement("formlibraries");
                        XmlAttribute action = this._node.OwnerDocument.CreateAttribute("action");
                        action.Value = "append";
                        formLibraries.Attributes.Append(action);
                        this._rules.AppendChild(formLibraries);
                    }

                    return new FormLibrariesTyped<EntityForm>(formLibraries, this);
                }
                throw new ArgumentOutOfRangeException("found no entity");
            }
        }
        public Events Events
        {
            // Ensures navigation XML for this form, then wraps the "Events" child of rules,
            // appending an empty one without attributes when missing.
            get
            {
                this.Parent.EntityNavigation(FormID, true, true);

                if (_rules == null)
                    this._rules = Helper.XmlHelper.FindNode("rules", _node.ChildNodes);

                if (this._rules != null)
                {
                    XmlNode events = Helper.XmlHelper.FindNode("Events", this._rules.ChildNodes);
                    if (events == null)
                    {
                        events = this._node.OwnerDocument.CreateElement("Events");
                        this._rules.AppendChild(events);
                    }

                    return new EventsTyped<EntityForm>(events, this);
                }
                throw new ArgumentOutOfRangeException("found no entity");
            }
        }

        /// <summary>
        /// Skips EntityNavigation, so it never creates XML. It does nothing when rules or
        /// formlibraries is missing and never throws for either.
        /// </summary>
        public void RemoveFormLibraries()
        {
            if (_rules == null)
                this._rules = Helper.XmlHelper.FindNode("rules", _node.ChildNodes);

            if (this._rules != null)
            {
                XmlNode formLibraries = Helper.XmlHelper.FindNode("formlibraries", this._rules.ChildNodes);
                if (formLibraries != null)
                {
                    this._rules.RemoveChild(formLibraries);
                }
            }
        }
        /// <summary>
        /// Same as RemoveFormLibraries, for the "Events" child of rules.
        /// </summary>
        public void RemoveEvents()
        {
            if (_rules == null)
                this._rules = Helper.XmlHelper.FindNode("rules", _node.ChildNodes);

            if (this._rules != null)
            {
                XmlNode events = Helper.XmlHelper.FindNode("Events", this._rules.ChildNodes);
                if (events != null)
                {
                    this._rules.RemoveChild(events);
                }
            }
        }
    }
}
