/*
 * Gives access to the CustomActions element of a RibbonDiffXml and to typed wrappers for its child
 * CustomAction elements. The constructor locates the element once. Actions builds and caches the
 * wrapper list on first read, choosing a scale or group subclass for each child, and the find
 * methods search that cached list. Creating a group clears the cache so that the next read
 * rebuilds the list from the XML, while RemoveSubElement edits both the XML and the list.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ALVORIA.CrmDataProvider.Helper;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    public class CustomActions
    {
        private RibbonDiffXml parent;
        /// <summary>
        /// Built lazily by Actions; setting it to null makes the next read rebuild every wrapper as
        /// a new object.
        /// </summary>
        private List<CustomAction> actions;
        /// <summary>
        /// Stays null when there is no parent, no ribbon diff node or no CustomActions child;
        /// Actions is then empty and GetCustomActionsNode returns null.
        /// </summary>
        internal XmlNode ca;

        #region Constructors

        internal CustomActions(RibbonDiffXml p)
        {
            parent = p;
            if (parent != null)
            {
                if (parent.ribbonDiffXmlNode() != null)
                {
                    ca = XmlHelper.FindNode("CustomActions", parent.ribbonDiffXmlNode().ChildNodes);
                }
            }
        }

        #endregion

        internal RibbonDiffXml GetRibbonDiffXml()
        {
            return parent;
        }

        internal XmlNode GetCustomActionsNode()
        {
            return ca;
        }

        #region Public Properties

        public List<CustomAction> Actions
        {
            get
            {
                try
                {
                    // The list is built once and then reused until a create call sets it back to
                    // null.
                    if (actions == null)
                    {
                        actions = new List<CustomAction>();
                        if (ca != null)
                        {
                            foreach (XmlNode node in ca.ChildNodes)
                            {
                                // A child matching none of the checks, such as a CustomAction with
                                // neither a scale element nor a Group element, is added as null,
                                // so the list may hold null entries.
                                CustomAction act = null;


                                // A child with both a scale element and a Group ends up as a
                                // group, since the later check overwrites act.
                                if (XmlHelper.FindNode("MaxSize", node.ChildNodes) != null)
                                {
                                    act = new CustomActionScale(this, node);
                                }

                                if (XmlHelper.FindNode("Scale", node.ChildNodes) != null)
                                    act = new CustomActionScale(this, node);


                                if (XmlHelper.FindNode("Group", node.ChildNodes) != null)
                                {
                                    // A Group child without a Location attribute throws here; the
                                    // catch below keeps the entries built so far, and the
                                    // remaining children are not read until the cache is reset.
                                    string gName = node.Attributes["Location"].Value;
                                    // The HomepageGrid test comes first, so a location containing
                                    // both names becomes a grid group; anything else falls back to
                                    // a form group.
                                    if (gName.IndexOf("Mscrm.HomepageGrid") != -1)
                                        act = new CustomActionGroupGrid(this, node);
                                    else if (gName.IndexOf("Mscrm.SubGrid") != -1)
                                        act = new CustomActionGroupSubGrid(this, node);
                                    else
                                        act = new CustomActionGroupForm(this, node);
                                }
                                actions.Add(act);
                            }
                        }
                    }
                }
                catch
                { }

                return actions;
            }
        }

        public CustomActionGroup FindGroup(string inGroupId)
        {
            // Searches the cached list in order and returns the first group whose Id is exactly
            // equal; null entries fail the type test and are skipped.
            foreach (CustomAction act in Actions)
            {
                if (act is CustomActionGroup)
                {
                    if (((CustomActionGroup)act).Id == inGroupId)
                        return (CustomActionGroup)act;
                }
            }

            return null;
        }

        #endregion

        #region Private/Internal Methods

        /// <summary>
        /// Differs from FindOrCreateGroupToReturn only in passing true rather than false to
        /// CreateCustomActionGroup.
        /// </summary>
        internal CustomActionGroup FindOrCreateGroup(string groupId, RuleDefinitions.eEnableRoles enableRoles,
            RuleDefinitions.eDisplayRoles displayRoles)
        {
            foreach (CustomAction act in Actions)
            {
                if (act is CustomActionGroup)
                {
                    if (((CustomActionGroup)act).Id == groupId)
                        return (CustomActionGroup)act;
                }
            }

            // Not found -> create a new group
            CustomActionGroup retval = CustomActionGroup.CreateCustomActionGroup(true, groupId, this, enableRoles,
                displayRoles);
            //Refresh list
            actions = null;
            // The returned group is not the same instance the rebuilt list will hold, since the
            // next Actions read creates new wrappers.
            return retval;
        }

        internal CustomActionGroup FindOrCreateGroupToReturn(string groupId, RuleDefinitions.eEnableRoles enableRoles,
            RuleDefinitions.eDisplayRoles displayRoles)
        {
            foreach (CustomAction act in Actions)
            {
                if (act is CustomActionGroup)
                {
                    if (((CustomActionGroup)act).Id == groupId)
                        return (CustomActionGroup)act;
                }
            }

            // Not found -> create a new group
            CustomActionGroup retval = CustomActionGroup.CreateCustomActionGroup(false, groupId, this, enableRoles,
                displayRoles);
            //Refresh list
            actions = null;
            return retval;
        }

        internal CustomActionScale FindMapScale(string locationId, CustomActionScale.mapscaleType mapscaleType)
        {
            foreach (CustomAction act in Actions)
            {
                if (act is CustomActionScale)
                {
                    // GroupID is the Location of the inner scale element, that is, the groupId
                    // given at creation; for example locationId "G" with Popup matches a Scale
                    // element at "G" whose Sequence is "52".
                    if (((CustomActionScale)act).GroupID == locationId &&
                        ((CustomActionScale)act).GetUIScaleSize() == mapscaleType)
                        return (CustomActionScale)act;
                }
            }

            return null;
        }

        /// <summary>
        /// The XML removal happens before the list removal; a list not built yet is built from the
        /// remaining XML.
        /// </summary>
        internal bool RemoveSubElement(CustomAction act)
        {
            // The custom action node must be a direct child of ca, or RemoveChild throws.
            this.ca.RemoveChild(act.GetCustomActionNode());
            Actions.Remove(act);
            // Returns true whenever it returns at all; a failure surfaces as an exception instead.
            return true;
        }

        #endregion
    }
}
