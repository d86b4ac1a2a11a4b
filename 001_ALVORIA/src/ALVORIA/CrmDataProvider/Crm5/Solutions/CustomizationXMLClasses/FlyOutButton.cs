/*
 * Models a ribbon flyout button stored as a "control" XML element inside a parent Controls
 * collection. Create builds that element with default attributes and a sequence after its
 * siblings. It then wraps the element and sets up two command definitions in the ribbon diff: a
 * fill command that populates the menu and a click command for its items. Both are keyed by the
 * button Id plus a fixed suffix. They are cached in fields and looked up by that key when the
 * cache is empty. Delete removes the commands, the related localized labels and the control
 * itself.
 */
using System;
using System.Linq;
using System.Collections.Generic;


namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{

    public partial class FlyOutButton : Button
    {
        internal FlyOutButton(Controls inParent, System.Xml.XmlNode inNode) : base(inParent, inNode) { }

        /// <summary>
        /// Cached command definitions, null until established or found by Id; the Delete methods
        /// reset them to null.
        /// </summary>
        protected CommandDefinition fillMenuCommand = null;
        protected CommandDefinition clickMenuCommand = null;

        /// <summary>
        /// Uses no enable or display role restrictions.
        /// </summary>
        internal static FlyOutButton Create(string uniqueName, Controls parent)
        {
            return Create(uniqueName, parent, RuleDefinitions.eEnableRoles.NoRestrictions, RuleDefinitions.eDisplayRoles.NoRestrictions);
        }

        /// <summary>
        /// After this returns, PopulateDynamically reads true, because EstablishFormAccessRule
        /// overwrites the "false" written here.
        /// </summary>
        internal static FlyOutButton Create(string uniqueName, Controls parent, RuleDefinitions.eEnableRoles enableRoles, RuleDefinitions.eDisplayRoles displayRoles)
        {

            {
                System.Xml.XmlAttribute attrib;

                System.Xml.XmlNode node = parent.GetControlsNode().OwnerDocument.CreateElement("control");

                attrib = parent.GetControlsNode().OwnerDocument.CreateAttribute("id");
                attrib.Value = uniqueName;
                node.Attributes.Append(attrib);

                attrib = parent.GetControlsNode().OwnerDocument.CreateAttribute("PopulateDynamically");
                attrib.Value = "false";
                node.Attributes.Append(attrib);

                attrib = parent.GetControlsNode().OwnerDocument.CreateAttribute("control");
                attrib.Value = "FlyOutButton";
                node.Attributes.Append(attrib);

                attrib = parent.GetControlsNode().OwnerDocument.CreateAttribute("Sequence");

                // The new control goes after the highest existing Sequence. For siblings with 10,
                // 30 and 20 the result is 40; with no siblings it is 10. Every sibling needs a
                // numeric Sequence attribute, or int.Parse throws.
                int seq = 0;
                foreach (Control ctrl in parent.ControlsList)
                {
                    if (int.Parse(ctrl.GetControlNode().Attributes["Sequence"].Value) > seq)
                        seq = int.Parse(ctrl.GetControlNode().Attributes["Sequence"].Value);
                }
                attrib.Value = (seq + 10).ToString();
                node.Attributes.Append(attrib);

                attrib = parent.GetControlsNode().OwnerDocument.CreateAttribute("ContextValue");
                attrib.Value = string.Empty;
                node.Attributes.Append(attrib);

                attrib = parent.GetControlsNode().OwnerDocument.CreateAttribute("DefaultFormHeaderValue");
                attrib.Value = string.Empty;
                node.Attributes.Append(attrib);

                attrib = parent.GetControlsNode().OwnerDocument.CreateAttribute("DefaultMobileValue");
                attrib.Value = string.Empty;
                node.Attributes.Append(attrib);

                attrib = parent.GetControlsNode().OwnerDocument.CreateAttribute("Width");
                attrib.Value = "100";
                node.Attributes.Append(attrib);

                // OnRequestImageWrapper may swap the default icon file name, and the returned name
                // is the one stored.
                attrib = parent.GetControlsNode().OwnerDocument.CreateAttribute("small_16_x_16_web_resource");
                string iconName = "alvoria_flyout_icon_16_16.png";
                iconName = parent.GetParentCAG().GetRibbonDiffXml().parent().Parent.CustomizationXML.OnRequestImageWrapper(uniqueName, iconName, MsCrmCustomizationsXML.eImgSize.alvoria_icon16x16);
                attrib.Value = iconName;
                node.Attributes.Append(attrib);

                attrib = parent.GetControlsNode().OwnerDocument.CreateAttribute("large_32_x_32_web_resource");
                iconName = "alvoria_flyout_icon_32_32.png";
                iconName = parent.GetParentCAG().GetRibbonDiffXml().parent().Parent.CustomizationXML.OnRequestImageWrapper(uniqueName, iconName, MsCrmCustomizationsXML.eImgSize.alvoria_icon32x32);
                attrib.Value = iconName;
                node.Attributes.Append(attrib);

                // The element is appended before the wrapper is built, so the new FlyOutButton
                // sees its node already in the controls tree.
                parent.GetControlsNode().AppendChild(node);
                parent.AttachLocalizedLabels();

                FlyOutButton retVal = new FlyOutButton(parent, node);
                // Replaces any existing fill and click commands for this Id with fresh ones that
                // carry the given roles.
                retVal.EstablishFormAccessRule(enableRoles, displayRoles);

                // Registers the two default icon names with the solution, whatever names the
                // wrapper returned above.
                MsCrmLiveSolution.AddChildToSolution(parent.GetParentCAG().GetRibbonDiffXml().parent().Parent.CustomizationXML.GetParent().Solution, "alvoria_flyout_icon_32_32.png");
                MsCrmLiveSolution.AddChildToSolution(parent.GetParentCAG().GetRibbonDiffXml().parent().Parent.CustomizationXML.GetParent().Solution, "alvoria_flyout_icon_16_16.png");

                return retVal;

            }
        }

        /// <summary>
        /// Returns false when the attribute is missing or is not "true" or "false".
        /// </summary>
        public bool PopulateDynamically
        {
            get
            {
                try
                {
                    return bool.Parse(this.GetControlNode().Attributes["PopulateDynamically"].Value.ToLower());
                }
                catch { }

                return false;
            }
            // Creates the attribute if it is absent and writes "true" or "false" in lowercase.
            set
            {
                System.Xml.XmlAttribute attrib = null;
                try
                {
                    attrib = this.GetControlNode().Attributes["PopulateDynamically"];
                }
                catch { }

                if (attrib == null)
                {
                    attrib = this.GetControlNode().OwnerDocument.CreateAttribute("PopulateDynamically");
                    this.GetControlNode().Attributes.Append(attrib);
                }

                attrib.Value = value.ToString().ToLower();
            }
        }

        /// <summary>
        /// Value of the FillCommand attribute, or null when it is absent.
        /// </summary>
        private string GetCommandDefinition()
        {
            try
            {
                return this.GetControlNode().Attributes["FillCommand"].Value;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Holds the fill command's id, which EstablishFormAccessRuleForFillMenu writes.
        /// </summary>
        private void SetCommandDefinition(string inCommandName)
        {
            System.Xml.XmlAttribute attrib = null;
            try
            {
                attrib = this.GetControlNode().Attributes["FillCommand"];
            }
            catch { }
            if (attrib == null)
            {
                attrib = this.GetControlNode().OwnerDocument.CreateAttribute("FillCommand");
                this.GetControlNode().Attributes.Append(attrib);
            }

            attrib.Value = inCommandName.ToString();
        }

        /// <summary>
        /// When the cache is empty, the definition is looked up on each read and not stored. For Id
        /// "btn1" the key is "btn1_filterButtonClickAction_Command".
        /// </summary>
        public CommandDefinition FillMenuCommand
        {
            get
            {
                if (fillMenuCommand != null)
                {
                    return fillMenuCommand;
                }
                return base.parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.FindCommandDefinition(Id + "_filterButtonClickAction_Command");
            }
        }

        /// <summary>
        /// Fill comes before click; each one deletes and recreates its own definition.
        /// </summary>
        internal void EstablishFormAccessRule(RuleDefinitions.eEnableRoles enableRoles, RuleDefinitions.eDisplayRoles displayRoles)
        {
            EstablishFormAccessRuleForFillMenu(enableRoles, displayRoles);
            EstablishFormAccessRuleForClickMenuButton(enableRoles, displayRoles);
        }

        /// <summary>
        /// Deleting any existing definition first keeps a single definition per id, since a new one
        /// is created afterwards.
        /// </summary>
        internal void EstablishFormAccessRuleForFillMenu(RuleDefinitions.eEnableRoles enableRoles, RuleDefinitions.eDisplayRoles displayRoles)
        {

            fillMenuCommand = base.parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.FindCommandDefinition(Id + "_filterButtonClickAction_Command");
            if (fillMenuCommand != null)
            {
                fillMenuCommand.Delete();
            }
            this.SetCommandDefinition(Id + "_filterButtonClickAction_Command");
            // Dynamic population is switched on, so the ribbon uses the fill command to build the
            // menu.
            this.PopulateDynamically = true;
            fillMenuCommand = base.parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.CreateCommandDefinition(Id + "_filterButtonClickAction_Command", enableRoles, displayRoles);

        }


        /// <summary>
        /// Same fallback as FillMenuCommand, using the "_subMenuClickMenuAction_Command" suffix.
        /// </summary>
        public CommandDefinition ClickMenuCommand
        {
            get
            {
                if (clickMenuCommand != null)
                {
                    return clickMenuCommand;
                }
                return base.parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.FindCommandDefinition(Id + "_subMenuClickMenuAction_Command");

            }
        }

        /// <summary>
        /// No attribute on the control points to this command; the only link is the Id-based name.
        /// </summary>
        internal void EstablishFormAccessRuleForClickMenuButton(RuleDefinitions.eEnableRoles enableRoles, RuleDefinitions.eDisplayRoles displayRoles)
        {

            clickMenuCommand = base.parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.FindCommandDefinition(Id + "_subMenuClickMenuAction_Command");
            if (clickMenuCommand != null)
            {
                clickMenuCommand.Delete();
            }
            clickMenuCommand = base.parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.CreateCommandDefinition(Id + "_subMenuClickMenuAction_Command", enableRoles, displayRoles);

        }

        /// <summary>
        /// Resolution order: the cached field, then a lookup by id, then a new definition without
        /// role restrictions.
        /// </summary>
        public void SetFillMenuAction(string jsLibraryResource, string javaScriptFunction, List<CommandDefinition.eJavaScriptCommands> inCommandParamaters)
        {
            if (fillMenuCommand == null)
            {
                fillMenuCommand = base.parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.FindCommandDefinition(Id + "_filterButtonClickAction_Command");
            }
            // EstablishFormAccessRuleForFillMenu assigns fillMenuCommand, so SetAction below has a
            // target.
            if (fillMenuCommand == null)
            {
                this.EstablishFormAccessRuleForFillMenu(RuleDefinitions.eEnableRoles.NoRestrictions, RuleDefinitions.eDisplayRoles.NoRestrictions);
            }
            fillMenuCommand.SetAction(jsLibraryResource, javaScriptFunction, inCommandParamaters);

        }

        /// <summary>
        /// The default parameters are the command properties and the selected entity type name, in
        /// that order.
        /// </summary>
        public void SetFillMenuAction(string jsLibraryResource, string javaScriptFunction)
        {

            List<CommandDefinition.eJavaScriptCommands> commands = new List<CommandDefinition.eJavaScriptCommands>();
            commands.Add(CommandDefinition.eJavaScriptCommands.CommandProperties);
            commands.Add(CommandDefinition.eJavaScriptCommands.SelectedEntityTypeName);

            SetFillMenuAction(jsLibraryResource, javaScriptFunction, commands);
        }

        /// <summary>
        /// Resolves the command the same way as SetFillMenuAction, but uses the click command key.
        /// </summary>
        public void SetClickMenuAction(string jsLibraryResource, string javaScriptFunction, Dictionary<CommandDefinition.eJavaScriptCommands, string> inCommandParamaters)
        {
            if (clickMenuCommand == null)
            {
                clickMenuCommand = base.parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.FindCommandDefinition(Id + "_subMenuClickMenuAction_Command");
            }
            if (clickMenuCommand == null)
            {
                this.EstablishFormAccessRuleForClickMenuButton(RuleDefinitions.eEnableRoles.NoRestrictions, RuleDefinitions.eDisplayRoles.NoRestrictions);
            }
            clickMenuCommand.SetAction(jsLibraryResource, javaScriptFunction, inCommandParamaters);
        }

        /// <summary>
        /// The defaults add the selected item ids to the fill defaults; each value is null.
        /// </summary>
        public void SetClickMenuAction(string jsLibraryResource, string javaScriptFunction)
        {

            Dictionary<CommandDefinition.eJavaScriptCommands, string> commands = new Dictionary<CommandDefinition.eJavaScriptCommands, string>();
            commands.Add(CommandDefinition.eJavaScriptCommands.CommandProperties, null);
            commands.Add(CommandDefinition.eJavaScriptCommands.SelectedEntityTypeName, null);
            commands.Add(CommandDefinition.eJavaScriptCommands.SelectedControlSelectedItemIds, null);
            SetClickMenuAction(jsLibraryResource, javaScriptFunction, commands);

        }
        /// <summary>
        /// Removes the item, fill and click command definitions, each taken from its cache or found
        /// by Id. It then removes the Id+".general.information" and Id+".general.disclaimer" labels
        /// and detaches the control. It always returns true.
        /// </summary>
        public bool Delete()
        {
            if (itemCommand == null)
            {
                itemCommand = base.parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.FindCommandDefinition(Id + "_flyoutItemCommand_Command");
            }
            if (itemCommand != null)
            {
                itemCommand.Delete();
                itemCommand = null;
            }

            if (fillMenuCommand == null)
            {
                fillMenuCommand = base.parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.FindCommandDefinition(Id + "_filterButtonClickAction_Command");
            }
            if (fillMenuCommand != null)
            {
                fillMenuCommand.Delete();
                fillMenuCommand = null;
            }

            if (clickMenuCommand == null)
            {
                clickMenuCommand = base.parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.FindCommandDefinition(Id + "_subMenuClickMenuAction_Command");
            }
            if (clickMenuCommand != null)
            {
                clickMenuCommand.Delete();
                clickMenuCommand = null;
            }

            // A label that does not exist is skipped.
            LocalizedLabel label = base.parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels.FindLabel(Id + ".general.information");

            if (label != null)
            {
                label.RemoveLocalizedLabel();
            }

            label = base.parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels.FindLabel(Id + ".general.information");

            if (label != null)
            {
                label.RemoveLocalizedLabel();
            }

            label = base.parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels.FindLabel(Id + ".general.disclaimer");

            if (label != null)
            {
                label.RemoveLocalizedLabel();
            }

            // The control leaves its parent last, after the command and label lookups that use the
            // parent chain.
            base.parent.RemoveControl(this);

            return true;
        }

        /// <summary>
        /// Runs the same steps, in the same order, as Delete.
        /// </summary>
        public bool DeleteNoCascade()
        {
            if (itemCommand == null)
            {
                itemCommand = base.parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.FindCommandDefinition(Id + "_flyoutItemCommand_Command");
            }
            if (itemCommand != null)
            {
                itemCommand.Delete();
                itemCommand = null;
            }

            if (fillMenuCommand == null)
            {
                fillMenuCommand = base.parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.FindCommandDefinition(Id + "_filterButtonClickAction_Command");
            }
            if (fillMenuCommand != null)
            {
                fillMenuCommand.Delete();
                fillMenuCommand = null;
            }

            if (clickMenuCommand == null)
            {
                clickMenuCommand = base.parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.FindCommandDefinition(Id + "_subMenuClickMenuAction_Command");
            }
            if (clickMenuCommand != null)
            {
                clickMenuCommand.Delete();
                clickMenuCommand = null;
            }

            LocalizedLabel label = base.parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels.FindLabel(Id + ".general.information");

            if (label != null)
            {
                label.RemoveLocalizedLabel();
            }

            label = base.parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels.FindLabel(Id + ".general.information");

            if (label != null)
            {
                label.RemoveLocalizedLabel();
            }

            label = base.parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels.FindLabel(Id + ".general.disclaimer");

            if (label != null)
            {
                label.RemoveLocalizedLabel();
            }

            base.parent.RemoveControl(this);

            return true;
        }

    }
}
