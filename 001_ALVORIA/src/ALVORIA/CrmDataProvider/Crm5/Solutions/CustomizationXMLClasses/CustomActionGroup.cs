using System.Xml;
using ALVORIA.CrmDataProvider.Helper;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    /// <summary>
    /// A CustomAction whose CommandUIDefinition holds one ribbon Group; the group's Controls element
    /// carries the buttons. The Location tells form, home page grid and sub-grid groups apart.
    /// </summary>
    public class CustomActionGroup : CustomAction
    {
        private Controls controls;

        internal CustomActionGroup(CustomActions inParent, XmlNode inNode) : base(inParent, inNode) { }

        /// <summary>The Group element under CommandUIDefinition.</summary>
        internal XmlNode GetRootNode()
        {
            return XmlHelper.FindNode("Group", this.commandUIDefinition.ChildNodes);
        }

        /// <summary>Id of the Group element.</summary>
        public string Id { get { return this.GetRootNode().Attributes["Id"].Value; } }

        public Controls Controls
        {
            get
            {
                if (this.controls == null)
                    this.controls = new Controls(this, XmlHelper.FindNode("Controls", this.GetRootNode().ChildNodes));
                return this.controls;
            }
        }

        /// <summary>The ribbon diff this group's CustomActions belong to.</summary>
        internal RibbonDiffXml GetRibbonDiffXml()
        {
            return this.parent.GetRibbonDiffXml();
        }

        /// <summary>Drops the whole group once its last control is gone.</summary>
        internal bool RemoveControlsGroup(Controls emptyControls)
        {
            return this.RemoveSelf();
        }

        /// <summary>
        /// Appends a CustomAction with a Group of the given id under the ribbon's CustomActions, on
        /// the main tab of the home page grid (grid) or of the form.
        /// </summary>
        internal static CustomActionGroup CreateCustomActionGroup(bool grid, string groupId, CustomActions parent,
            RuleDefinitions.eEnableRoles enableRoles, RuleDefinitions.eDisplayRoles displayRoles)
        {
            XmlNode ca = parent.GetCustomActionsNode();
            XmlDocument doc = ca.OwnerDocument;
            string location = (grid ? "Mscrm.HomepageGrid." : "Mscrm.Form.") + parent.GetRibbonDiffXml().ParentEntityName + ".MainTab.Groups._children";

            XmlElement action = doc.CreateElement("CustomAction");
            action.SetAttribute("Id", groupId + ".CustomAction");
            action.SetAttribute("Location", location);
            action.SetAttribute("Sequence", "110");
            XmlElement ui = doc.CreateElement("CommandUIDefinition");
            XmlElement group = doc.CreateElement("Group");
            group.SetAttribute("Id", groupId);
            group.SetAttribute("Sequence", "100");
            group.SetAttribute("Title", groupId);
            group.SetAttribute("Template", "Mscrm.Templates.Flexible2");
            XmlElement ctrls = doc.CreateElement("Controls");
            ctrls.SetAttribute("Id", groupId + ".Controls");
            group.AppendChild(ctrls);
            ui.AppendChild(group);
            action.AppendChild(ui);
            ca.AppendChild(action);

            if (grid)
                return new CustomActionGroupGrid(parent, action);
            return new CustomActionGroupForm(parent, action);
        }
    }

    /// <summary>A group on an entity form's ribbon.</summary>
    public class CustomActionGroupForm : CustomActionGroup
    {
        internal CustomActionGroupForm(CustomActions inParent, XmlNode inNode) : base(inParent, inNode) { }
    }

    /// <summary>A group on the home page grid's ribbon.</summary>
    public class CustomActionGroupGrid : CustomActionGroup
    {
        internal CustomActionGroupGrid(CustomActions inParent, XmlNode inNode) : base(inParent, inNode) { }
    }

    /// <summary>A group on a sub-grid's ribbon.</summary>
    public class CustomActionGroupSubGrid : CustomActionGroup
    {
        internal CustomActionGroupSubGrid(CustomActions inParent, XmlNode inNode) : base(inParent, inNode) { }
    }
}
