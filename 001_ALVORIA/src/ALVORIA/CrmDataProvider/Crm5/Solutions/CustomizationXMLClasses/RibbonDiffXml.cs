/*
 * Wraps XML nodes of an entity's customization. Navigation holds a navigation node and its owner,
 * and adds a navbar child on demand. RibbonDiffXml holds an entity's RibbonDiffXml node and lazily
 * builds CustomActions, RuleDefinitions, CommandDefinitions and LocalizedLabels wrappers, passing
 * itself to each of them. A group lookup first asks CustomActions. If no group matches and the
 * entity has no RibbonDiffXml node yet, the entity creates and reloads one, and only then is the
 * group found or created.
 */
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    public class Navigation
    {
        XmlNode _navXmlNode;
        string _parentEntityName;
        /// <summary>
        /// Holds either an Entity or an EntityForm, stored as object and tested with is wherever it
        /// is used.
        /// </summary>
        object _parent;

        /// <summary>
        /// For an Entity the stored name is its lowercased Name. For any other parent it is the
        /// lowercased FormID string, so ParentEntityName then holds a form id rather than an entity
        /// name.
        /// </summary>
        internal Navigation(XmlNode navXmlNode, object parent) //One or the other parent gets passed here, not both.
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Navigation.constructor");

            _navXmlNode = navXmlNode;
            _parent = parent;

            if (_parent is Entity)
                _parentEntityName = (_parent as Entity).Name.ToLower();
            else //(_parent is EntityForm)
                _parentEntityName = (_parent as EntityForm).FormID.ToString().ToLower();
        }

        internal object parent()
        {
            return _parent;
        }

        public string ParentEntityName
        {
            get { return _parentEntityName; }
        }

        internal XmlNode navXmlNode()
        {
            return _navXmlNode;
        }

        public NavBar NavBar
        {
            get
            {
                // Each read wraps the first navbar child in a new NavBar object. When no navbar
                // child exists, reading this property adds one to the XML, so use HasNavBar to
                // test for it without changing anything.
                XmlNode n = XmlHelper.FindNode("navbar", _navXmlNode.ChildNodes);
                if (n == null)
                {
                    //The node is created on first access of NavBar.
                    n = _navXmlNode.OwnerDocument.CreateElement("navbar");
                    _navXmlNode.AppendChild(n);
                }
                return new NavBar(n, this);
            }
        }

        /// <summary>
        /// Does nothing unless a navbar child exists. Otherwise the owning Entity or EntityForm is
        /// asked to delete its navigation with false, and this node is not edited here.
        /// </summary>
        internal void DeleteNavBar()
        {
            if (XmlHelper.FindNode("navbar", _navXmlNode.ChildNodes) != null)
                if (parent() is Entity)
                    (parent() as Entity).DeleteNavigation(false);
                else
                    (parent() as EntityForm).DeleteNavigation(false);
        }

        public bool HasNavBar()
        {
            return (XmlHelper.FindNode("navbar", _navXmlNode.ChildNodes) != null);
        }
    }

    //-----------------------------------------------CustomActions and CommandDefinitions/RuleDefinitions--------------------------------------------------

    public class RibbonDiffXml
    {
        XmlNode _ribbonDiffXmlNode;
        CustomActions _customActions;
        LocalizedLabels _localizedLabels;
        string _parentEntityName;

        //PowerShell getter/setters refuse to call overloaded methods/constructors. Do not overload this.
        RuleDefinitions _ruleDefinitions;
        CommandDefinitions _commandDefinitions;

        /// <summary>
        /// Supplies the name, the connection and the current RibbonDiffXml_ used when a missing
        /// ribbon node has to be created.
        /// </summary>
        Entity _parent;


        /// <summary>
        /// Do not expose constructor. Use getter on Entity.
        /// </summary>
        /// <param name="ribbonDiffXmlNode"></param>
        /// <param name="parent">Parent Entity</param>
        internal RibbonDiffXml(XmlNode ribbonDiffXmlNode, Entity parent)
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("RibbonDiffXml.Constructor");

            _ribbonDiffXmlNode = ribbonDiffXmlNode;
            _parent = parent;
            _parentEntityName = parent.Name.ToLower();
        }

        internal Entity parent()
        {
            return _parent;
        }

        public string ParentEntityName
        {
            get { return _parentEntityName; }
        }

        internal XmlNode ribbonDiffXmlNode()
        {
            return _ribbonDiffXmlNode;
        }

        public CustomActions CustomActions
        {
            get
            {
                // The cached wrapper is replaced whenever its node lookup returns null, so this
                // getter never hands out null.
                if (_customActions == null || _customActions.GetCustomActionsNode() == null) //Don't return a null value...
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("CustomActions.getter");

                    _customActions = new CustomActions(this); //...instead, create/return an object instance.
                }
                return _customActions;
            }
        }

        public RuleDefinitions RuleDefinitions
        {
            //PowerShell getter/setters refuse to call overloaded methods/constructors. Do not overload this.
            get
            {
                // Built on first use and then reused; unlike CustomActions, this cache is not
                // rebuilt afterwards.
                if (_ruleDefinitions == null)
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("RuleDefinitions.getter");

                    _ruleDefinitions = new RuleDefinitions(this);
                }
                return _ruleDefinitions;
            }
        }

        public CommandDefinitions CommandDefinitions
        {
            //PowerShell getter/setters refuse to call overloaded methods/constructors. Do not overload this.
            get
            {
                if (_commandDefinitions == null)
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("CommandDefinitions.getter");

                    _commandDefinitions = new CommandDefinitions(this);
                }
                return _commandDefinitions;
            }
        }

        public LocalizedLabels LocalizedLabels
        {
            get
            {
                if (_localizedLabels == null)
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("LocalizedLabels.getter");

                    _localizedLabels = new LocalizedLabels(this);
                }
                return _localizedLabels;
            }
        }

        /// <summary>
        /// These two private shortcuts differ only in the flag. True lets
        /// CustomActions.FindOrCreateGroup create the group, while false routes to
        /// CustomActions.FindOrCreateGroupToReturn.
        /// </summary>
        CustomActionGroup FindOrCreateGroup(string formType, RuleDefinitions.eEnableRoles enableRoles, RuleDefinitions.eDisplayRoles displayRoles)
        {
            return FindOrCreateGroup(true, formType, enableRoles, displayRoles);
        }

        CustomActionGroup FindOrCreateGroup_NoCreate(string formType, RuleDefinitions.eEnableRoles enableRoles, RuleDefinitions.eDisplayRoles displayRoles)
        {
            return FindOrCreateGroup(false, formType, enableRoles, displayRoles);
        }

        /// <summary>
        /// Returns the group for formType when CustomActions already has it. Otherwise it makes
        /// sure a RibbonDiffXml node exists and then defers to CustomActions, picking the method by
        /// createIfDoesNotExist. Any exception is logged only while debugging, and the method then
        /// returns null.
        /// </summary>
        internal CustomActionGroup FindOrCreateGroup(bool createIfDoesNotExist, string formType, RuleDefinitions.eEnableRoles enableRoles, RuleDefinitions.eDisplayRoles displayRoles)
        {
            CustomActionGroup c = null;
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("ribbon.FindOrCreateGroup - Form: " + formType);
            try
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("try FindGroup");

                CustomActionGroup group = CustomActions.FindGroup(formType);

                if (group != null)
                {
                    c = group;
                }
                else //if (c == null)
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("if (c == null)");

                    // The check reads the entity's current RibbonDiffXml_ instead of this object's
                    // field. After CreateCustomAction and SetRibbonDiffXml reload the entity, the
                    // field is copied from it.
                    if (parent().RibbonDiffXml_.ribbonDiffXmlNode() == null) //There is no <RibbonDiffXml> node at all. We need to create one and save it
                    {
                        parent().connection().CreateCustomAction(parent().entityInfoNode(), parent().Name);
                        parent().SetRibbonDiffXml();
                        _ribbonDiffXmlNode = parent().RibbonDiffXml_.ribbonDiffXmlNode(); //this is the important part. the getter will return null until this gets set.
                    }

                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("createIfDoesNotExist?");

                    if (createIfDoesNotExist)
                    {
                        // This reads the CustomActions getter again, which rebuilds the cached
                        // wrapper if its node lookup returns null at this point.
                        c = CustomActions.FindOrCreateGroup(formType, enableRoles, displayRoles);
                    }
                    else
                    {
                        c = CustomActions.FindOrCreateGroupToReturn(formType, enableRoles, displayRoles);
                    }
                }

                return c;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("exception Get: " + ex.Message);
            }
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("returning null");
            // Reached only when the try block threw, because every other path returns c inside it.
            return null;
        }
    }
}
