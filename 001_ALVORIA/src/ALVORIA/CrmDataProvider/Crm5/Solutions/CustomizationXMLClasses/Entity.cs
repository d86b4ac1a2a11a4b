/*
 * Wraps one entity element of a customization XML document and exposes its ribbon diff, forms,
 * form libraries, events and navigation bar as objects that read and edit that element in place.
 * The constructor builds a RibbonDiffXml wrapper from the entity's "RibbonDiffXml" child, then
 * derives the VirtualForm and VirtualGrid from it, so both must be rebuilt whenever the ribbon
 * wrapper is replaced. Most accessors first call EntityNavigation, which asks the parent Entities
 * collection to create navigation XML and reload its entities. They then look up the node named
 * "entities" whose "name" attribute is "Navigation", creating missing children under its "rules"
 * child. The SDK message step wrappers come from the parent's CustomizationXML, so the parent must
 * expose it when the constructor runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    public class Entity
    {
        /// <summary>
        /// The entity's XML element; every lookup and edit in this class works on it or on its
        /// OwnerDocument.
        /// </summary>
        XmlNode _node;
        string _name;
        /// <summary>
        /// Built from the current _ribbon; replaced by SetRibbonDiffXml() and by DeleteNavigation
        /// when it removes the ribbon node.
        /// </summary>
        VirtualForm _form;
        /// <summary>
        /// Built from the current _ribbon; only SetRibbonDiffXml() replaces it after construction.
        /// </summary>
        VirtualGrid _grid;
        Entities _parent;
        VirtualSDKMessageSteps _messages;
        VirtualSDKMessageStepsNoSandBox _messagesnosandbox;
        int _objectTypeCode;

        RibbonDiffXml _ribbon;

        /// <summary>
        /// Order matters: the ribbon wrapper is set before _form and _grid because both read
        /// RibbonDiffXml_. The message step wrappers read parent.CustomizationXML, so parent must
        /// be non-null and already hold that object.
        /// </summary>
        internal Entity(XmlNode xmlNode, string name, int objectTypeCode, Entities parent)
        {
            if (PerfectCoding.Debugger.DebuggingIsActive)
                (ManagedConnection.Instance).DebugMsg($"CustomizationXMLClasses::Entity::Ctor");

            this._node = xmlNode;
            this._name = name;
            // Goes through the ObjectTypeCode setter; the value is stored as given and never
            // compared with the XML.
            this.ObjectTypeCode = objectTypeCode;


            this._parent = parent;

            if (PerfectCoding.Debugger.DebuggingIsActive)
                (ManagedConnection.Instance).DebugMsg($"CustomizationXMLClasses::Entity::Ctor::AfterAssignments");
            this.SetRibbonDiffXml(
                new RibbonDiffXml(
                    Helper.XmlHelper.FindNode("RibbonDiffXml", this._node.ChildNodes)
                    , this)
                    );

            this._form = new VirtualForm(this.RibbonDiffXml_);
            this._grid = new VirtualGrid(this.RibbonDiffXml_);


            if (PerfectCoding.Debugger.DebuggingIsActive)
                (ManagedConnection.Instance).DebugMsg($"CustomizationXMLClasses::Entity::Ctor::already loaded");
            // Each wrapper gets this entity plus the parent's shared step collection, so steps are
            // held once in CustomizationXML, not copied per entity.
            _messages = new VirtualSDKMessageSteps(this, this.Parent.CustomizationXML.SDKMessageSteps);
            _messagesnosandbox = new VirtualSDKMessageStepsNoSandBox(this, this.Parent.CustomizationXML.SDKMessageStepsNoSandBox);
        }
        public int ObjectTypeCode { get => this._objectTypeCode; set => this._objectTypeCode = value; }

        /// <summary>
        /// Re-reads the "RibbonDiffXml" child of the entity node and replaces the ribbon wrapper,
        /// then rebuilds _form and _grid so they follow it. Call this after the entity XML has been
        /// changed underneath this object.
        /// </summary>
        internal void SetRibbonDiffXml()
        {
            this.SetRibbonDiffXml(
                new RibbonDiffXml(
                    Helper.XmlHelper.FindNode("RibbonDiffXml", this._node.ChildNodes)
                    , this)
                    );
            this._form = new VirtualForm(this.RibbonDiffXml_);
            this._grid = new VirtualGrid(this.RibbonDiffXml_);
        }

        /// <summary>
        /// Removes the entity's whole "RibbonDiffXml" child. It does so only when that child has
        /// both a "Navigation" and a "form" child, plus a "rules" child whose children are all
        /// "navbaritem" or "navbargroup". With checkNavItems true, a navbaritem whose "Titles"
        /// child has children also keeps the node. Example: rules holding navbaritem and
        /// navbargroup is removed; adding one "button" child keeps it. An empty rules element
        /// counts as removable, and a missing rules leaves everything in place.
        /// </summary>
        public void DeleteNavigation(bool checkNavItems = false)
        {
            XmlNode RibbonDiffXml = Helper.XmlHelper.FindNode("RibbonDiffXml", this._xmlNode.ChildNodes);
            if (RibbonDiffXml != null)
            {
                XmlNode Navigation = Helper.XmlHelper.FindNode("Navigation", RibbonDiffXml.ChildNodes);
                XmlNode NavigationList = Helper.XmlHelper.FindNode("form", RibbonDiffXml.ChildNodes);
                if (Navigation != null && NavigationList != null)
                {
                    XmlNode nodes = Helper.XmlHelper.FindNode("rules", RibbonDiffXml.ChildNodes);
                    bool RemoveNode = true; ;
                    if (nodes != null)
                    {
                        foreach (XmlNode node in nodes.ChildNodes)
                        {
                            if (checkNavItems && node.Name.ToLower() == "navbaritem" && Helper.XmlHelper.FindNode("Titles", node.ChildNodes).HasChildNodes)
                            {
                                RemoveNode = false;
                                break;
                            }
                            if (node.Name.ToLower() != "navbaritem" && node.Name.ToLower() != "navbargroup")
                            {
                                RemoveNode = false;
                                break;
                            }
                        }
                        if (RemoveNode)
                        {
                            this._xmlNode.RemoveChild(RibbonDiffXml);
                            // Only _form is rebuilt here, from the existing ribbon wrapper;
                            // _ribbon and _grid keep their previous objects.
                            this._form = new VirtualForm(this.RibbonDiffXml_);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same node as _node; used when removing children and to reach OwnerDocument when creating
        /// elements.
        /// </summary>
        internal XmlNode _xmlNode
        {
            get { return this._node; }
        }

        /// <summary>The entity node; Events creates its new elements in this node's document.</summary>
        internal XmlNode EventNodes { get { return this._node; } }
        /// <summary>
        /// Returns the "EntityInfo" child as FindNode finds it; nothing is created.
        /// </summary>
        internal XmlNode entityInfoNode() { return Helper.XmlHelper.FindNode("EntityInfo", this._node.ChildNodes); }
        /// <summary>
        /// Walks Parent, its CustomizationXML and GetParent() to reach the connection, so each link
        /// in that chain must be set.
        /// </summary>
        internal ManagedConnection connection() { return this.Parent.CustomizationXML.GetParent().connection; }

        internal Entities Parent
        {
            get { return this._parent; }
        }

        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Current ribbon wrapper; only SetRibbonDiffXml changes it.
        /// </summary>
        internal RibbonDiffXml RibbonDiffXml_ { get { return this._ribbon; } }
        internal void SetRibbonDiffXml(RibbonDiffXml ribbon)
        {
            _ribbon = ribbon;
        }

        /// <summary>
        /// Searches the parent's shared SDKMessageSteps collection, keyed by this entity's name
        /// plus the given name and category, rather than going through the _messages wrapper.
        /// </summary>
        internal SDKMessageStep GetSDKMessageStep(string name, string category)
        {
            return this.Parent.CustomizationXML.SDKMessageSteps.GetSdkMessageStep(this._name, name, category);
        }
        /// <summary>
        /// Same lookup as GetSDKMessageStep, against the shared no-sandbox collection.
        /// </summary>
        internal SDKMessageStep GetSDKMessageStepNoSandbox(string name, string category)
        {
            return this.Parent.CustomizationXML.SDKMessageStepsNoSandBox.GetSdkMessageStep(this._name, name, category);
        }
        public VirtualSDKMessageSteps SDKMessageSteps
        {
            get
            {
                return this._messages;
            }
        }
        /// <summary>
        /// Returns the no-sandbox wrapper built in the constructor.
        /// </summary>
        public VirtualSDKMessageSteps SDKMessageStepsNoSandBox
        {
            get
            {
                return this._messagesnosandbox;
            }
        }

        /// <summary>
        /// Passes this entity's node and name, with the given form id and flags, to
        /// Parent.CreateNavigationXML and returns the node it produces. Parent.loadEntities() is
        /// then called so the collection reflects any XML that call added. Accessors that create
        /// XML call this first.
        /// </summary>
        internal XmlNode EntityNavigation(Guid? formGuid, bool createIfNotExists, bool returnNavInfoNodeInCaseOfZuneBug)
        {
            XmlNode FormXml = Helper.XmlHelper.FindNodeByNameAndAttribute("entities", "name", "Navigation", this._node.ChildNodes, true);
            XmlNode navigation = this.Parent.CreateNavigationXML(this._node, this._name, formGuid, createIfNotExists, returnNavInfoNodeInCaseOfZuneBug);
            this.Parent.loadEntities();
            return navigation;
        }

        #region NavBar

        /// <summary>
        /// NavBar for Entity-View or Grid
        /// </summary>
        public bool HasNavBar()
        {
            // Read-only: returns false when the lookup node or its "Navigation" child is missing;
            // otherwise the answer comes from a Navigation wrapper over that child. Unlike NavBar,
            // it never adds XML.
            XmlNode formXml = Helper.XmlHelper.FindNodeByNameAndAttribute("entities", "name", "Navigation", this._node.ChildNodes, true);
            if (formXml != null)
            {
                XmlNode formNavigationNode = Helper.XmlHelper.FindNode("Navigation", formXml.ChildNodes);

                if (formNavigationNode == null)
                    return false;

                Navigation formNavigation = new Navigation(formNavigationNode, this);
                return formNavigation.HasNavBar();
            }
            return false;
        }

        /// <summary>
        /// True only if the lookup node exists and has a "formlibraries" child; nothing is created.
        /// </summary>
        public bool HasFormLibrary()
        {
            XmlNode formXml = Helper.XmlHelper.FindNodeByNameAndAttribute("entities", "name", "Navigation", this._node.ChildNodes, true);
            return formXml != null && Helper.XmlHelper.FindNode("formlibraries", formXml.ChildNodes) != null;
        }

        /// <summary>
        /// Reads through XmlNavigation, so merely reading NavBar can add navigation XML to the
        /// document.
        /// </summary>
        public NavBar NavBar
        {
            get
            {
                return this.XmlNavigation.NavBar;
            }
        }
        /// <summary>
        /// Ensures navigation XML via EntityNavigation(null, true, true), then wraps the
        /// "Navigation" child of the lookup node. When that child is missing, a new empty
        /// Navigation element is appended under the lookup node's "rules" child. Throws
        /// ArgumentOutOfRangeException when the lookup node, or the rules node needed for creation,
        /// is absent.
        /// </summary>
        private Navigation XmlNavigation
        {
            get
            {
                this.EntityNavigation(null, true, true);
                XmlNode entity = Helper.XmlHelper.FindNodeByNameAndAttribute("entities", "name", "Navigation", this._node.ChildNodes, true);
                if (entity != null)
                {
                    XmlNode navigation = Helper.XmlHelper.FindNode("Navigation", entity.ChildNodes);
                    if (navigation == null)
                    {
                        XmlNode rules = Helper.XmlHelper.FindNode("rules", entity.ChildNodes);
                        if (rules == null)
                        {
                            throw new ArgumentOutOfRangeException("found no 'rules'-node");
                        }

                        navigation = this._xmlNode.OwnerDocument.CreateElement("Navigation");
                        rules.AppendChild(navigation);
                    }

                    return new Navigation(navigation, this);
                }

                throw new ArgumentOutOfRangeException("found no entity");
            }

        }
        #endregion

        #region FormLibraries
        /// <summary>
        /// Removes the "formlibraries" child of the "rules" node. It does nothing when the lookup
        /// node or formlibraries is missing, and throws when rules is missing. Unlike the
        /// FormLibraries getter it skips EntityNavigation, so no XML is created.
        /// </summary>
        public void RemoveFormLibraries()
        {
            XmlNode formXml = Helper.XmlHelper.FindNodeByNameAndAttribute("entities", "name", "Navigation", this._node.ChildNodes, true);

            if (formXml != null)
            {
                XmlNode rules = Helper.XmlHelper.FindNode("rules", formXml.ChildNodes);
                if (rules == null)
                {
                    throw new ArgumentOutOfRangeException("found no 'rules'-node");
                }

                XmlNode formLibraries = Helper.XmlHelper.FindNode("formlibraries", rules.ChildNodes);
                if (formLibraries != null)
                {
                    rules.RemoveChild(formLibraries);
                }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Same pattern as RemoveFormLibraries, for the "Events" child of rules; no navigation XML
        /// is created.
        /// </summary>
        public void RemoveEvents()
        {
            XmlNode formXml = Helper.XmlHelper.FindNodeByNameAndAttribute("entities", "name", "Navigation", this._node.ChildNodes, true);
            if (formXml != null)
            {
                XmlNode rules = Helper.XmlHelper.FindNode("rules", formXml.ChildNodes);
                if (rules == null)
                {
                    throw new ArgumentOutOfRangeException("found no 'rules'-node");
                }

                XmlNode events = Helper.XmlHelper.FindNode("Events", rules.ChildNodes);
                if (events != null)
                {
                    rules.RemoveChild(events);
                }
            }
        }
        #endregion

        #region EntityForms

        /// <summary>
        /// Has the Entity an EntityForm?
        /// </summary>
        public bool HasEntityForm
        {
            // True when the lookup node exists; this check creates no XML.
            get
            {
                return Helper.XmlHelper.FindNodeByNameAndAttribute("entities", "name", "Navigation", this._node.ChildNodes, true) != null;
            }
        }

        /// <summary>
        /// Calls EntityNavigation with inFormGuid and creation enabled, then returns the first
        /// EntityForms entry whose FormID equals inFormGuid. Returns null when the lookup node is
        /// missing or no form matches.
        /// </summary>
        public EntityForm CreateEntityForm(Guid inFormGuid)
        {
            this.EntityNavigation(inFormGuid, true, true);
            XmlNode FormXml = Helper.XmlHelper.FindNodeByNameAndAttribute("entities", "name", "Navigation", this._node.ChildNodes, true);
            if (FormXml != null)
            {
                foreach (EntityForm form in this.EntityForms)
                {
                    if (form.FormID == inFormGuid)
                    { 
                        return form;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Lists all EntityForms
        /// </summary>
        public List<EntityForm> EntityForms
        {
            // Builds a new list on every read, with one fresh EntityForm per direct child of the
            // lookup node named exactly "form" (case-sensitive). The list is empty when the lookup
            // node is missing.
            get
            {
                List<EntityForm> retVal = new List<EntityForm>();
                XmlNode FormXml = Helper.XmlHelper.FindNodeByNameAndAttribute("entities", "name", "Navigation", this._node.ChildNodes, true);

                if (FormXml != null)
                {
                    foreach (XmlNode xmlNode in FormXml.ChildNodes)
                    {
                        if (xmlNode.Name == "form")
                        {
                            retVal.Add(new EntityForm(xmlNode, this));
                        }
                    }
                }

                return retVal;
            }
        }
        #endregion

        #region FormLibrary

        /// <summary>
        /// The lookup searches the whole entity node, rules included; a missing library list is
        /// appended under rules.
        /// </summary>
        public FormLibraries FormLibraries
        {
            // Ensures navigation XML first, then wraps "formlibraries" in
            // FormLibrariesTyped<Entity>. A newly created element gets action="append" before
            // being added. Throws ArgumentOutOfRangeException when the lookup node or its rules
            // child is missing.
            get
            {
                this.EntityNavigation(null, true, true);
                XmlNode FormXml = Helper.XmlHelper.FindNodeByNameAndAttribute("entities", "name", "Navigation", this._node.ChildNodes, true);

                if (FormXml != null)
                {
                    XmlNode formLibraries = Helper.XmlHelper.FindNode("formlibraries", FormXml.ChildNodes);
                    if (formLibraries == null)
                    {
                        XmlNode rules = Helper.XmlHelper.FindNode("rules", FormXml.ChildNodes);
                        if (rules == null)
                        {
                            throw new ArgumentOutOfRangeException("found no 'rules'-node");
                        }

                        formLibraries = this._xmlNode.OwnerDocument.CreateElement("formlibraries");
                        XmlAttribute action = this._xmlNode.OwnerDocument.CreateAttribute("action");
                        action.Value = "append";
                        formLibraries.Attributes.Append(action);
                        rules.AppendChild(formLibraries);
                    }

                    return new FormLibrariesTyped<Entity>(formLibraries, this);
                }

                throw new ArgumentOutOfRangeException("found no entity");
            }
        }

        /// <summary>
        /// Same pattern as FormLibraries: the lookup searches the whole entity node, rules
        /// included, and a missing Events element is appended under rules.
        /// </summary>
        public Events Events
        {
            // Returns an EventsTyped<Entity> wrapper. A newly created Events element carries no
            // action attribute, unlike a new formlibraries element. Throws
            // ArgumentOutOfRangeException under the same conditions as FormLibraries.
            get
            {
                this.EntityNavigation(null, true, true);
                XmlNode FormXml = Helper.XmlHelper.FindNodeByNameAndAttribute("entities", "name", "Navigation", this._node.ChildNodes, true);

                if (FormXml != null)
                {
                    XmlNode events = Helper.XmlHelper.FindNode("Events", FormXml.ChildNodes);
                    if (events == null)
                    {
                        XmlNode rules = Helper.XmlHelper.FindNode("rules", FormXml.ChildNodes);
                        if (rules == null)
                        {
                            throw new ArgumentOutOfRangeException("found no 'rules'-node");
                        }

                        events = this._xmlNode.OwnerDocument.CreateElement("Events");
                        rules.AppendChild(events);
                    }

                    return new EventsTyped<Entity>(events, this);
                }

                throw new ArgumentOutOfRangeException("found no entity");
            }
        }
        #endregion

        /// <summary>
        /// The wrapper built at construction or by the last SetRibbonDiffXml or DeleteNavigation.
        /// </summary>
        public VirtualForm Form
        {
            get
            {
                return this._form;
            }
        }

        /// <summary>
        /// The wrapper built at construction or by the last SetRibbonDiffXml.
        /// </summary>
        public VirtualGrid Grid
        {
            get
            {
                return this._grid;
            }
        }
        /// <summary>
        /// Delegates removal to Parent.DeleteRibbonDiffXml; this object's _ribbon, _form and _grid
        /// are not changed here.
        /// </summary>
        public void RemoveRibbonDiffXml()
        {
            Parent.DeleteRibbonDiffXml(this);
        }
    }

}
