using ALVORIA.CrmDataProvider.Helper;
using System;
using System.Xml;
using System.Collections.Generic;
namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
	/// <summary>
	/// Wraps the Controls element of a CustomActionGroup, creating it when absent.
	/// </summary>
	public class Controls
    {
        private List<Control> m_ControlsList;
        private CustomActionGroup m_CAGBase;
        private XmlNode root;

        internal Controls(CustomActionGroup inActionGroup, XmlNode inNode)
        {
            this.m_CAGBase = inActionGroup;
            this.root = inNode;

            // A missing Controls element is created and appended at once, so building this wrapper
            // changes the document even if no control is ever added.
            if (this.root == null)
            {
                this.root = this.m_CAGBase.GetRootNode().OwnerDocument.CreateElement("Controls");
                XmlAttribute id = this.m_CAGBase.GetRootNode().OwnerDocument.CreateAttribute("Id");
                // For example, a group with Id "My.Group" gets a Controls element with Id
                // "My.Group.Controls".
                id.Value = this.m_CAGBase.Id + ".Controls";
                this.root.Attributes.Append(id);

                this.m_CAGBase.GetRootNode().AppendChild(this.root);
            }
        }

        internal CustomActionGroup GetParentCAG() { return this.m_CAGBase; }

        public List<Control> ControlsList
        {
            get
            {
                if (this.m_ControlsList == null)
                {
                    this.m_ControlsList = new List<Control>();

                    // Loop through all of our child elements
                    foreach (XmlNode childObject in this.GetControlsNode())
                    {
                        // Element names are matched exactly and case-sensitively; anything else
                        // falls back to a plain Control.
                        if (childObject.Name == "Button")
                            this.m_ControlsList.Add(new Button(this, childObject));
                        else if (childObject.Name == "SplitButton")
                            this.m_ControlsList.Add(new SplitButton(this, childObject));
                        else if (childObject.Name == "FlyoutButton")
                            this.m_ControlsList.Add(new FlyOutButton(this, childObject));
                        else
                            this.m_ControlsList.Add(new Control(this, childObject));
                    }
                }

                return this.m_ControlsList;
            }
        }

        internal XmlNode GetControlsNode() { return this.root; }

        public string Id { get { return this.root.Attributes["Id"].Value; } }

        /// <summary>
        /// Finds all controls containing partialControlId in id.
        /// </summary>
        public List<Control> FindControls(string partialControlId)
        {
            List<Control> controls = new List<Control>();
            foreach (var control in this.ControlsList)
            {
                // Substring match, case-sensitive; an empty partialControlId matches every
                // control.
                if (control.Id.Contains(partialControlId))
                    controls.Add(control);
            }
            return controls;
        }

        /// <summary>
        /// Finds the specified control in this control group.
        /// </summary>
        /// <param name="inControlId">The ID of the Control node.</param>
        /// <returns>A <see cref="Control"/> instance if found, or <see langword="null"/> if not found.</returns>
        public Control FindControl(string inControlId)
        {
            foreach (Control control in this.ControlsList)
            {
                // Returns the first control with an exact Id match.
                if (control.Id == inControlId)
                    return control;
            }

            return null;
        }

        public Button CreateButton(string inButtonID)
        {
            // look for button first
            Button b = (Button)this.FindControl(inButtonID);
            // An existing control with the same id is returned unchanged, unlike command
            // definitions, which are replaced; the cast throws if that id belongs to a different
            // control type.
            if (b != null)
                return b;

            b = Button.Create(inButtonID, this);
            return b;
        }

        public SplitButton CreateSplitButton(string inButtonID)
        {
            SplitButton b = (SplitButton)this.FindControl(inButtonID);
            if (b != null)
                return b;

            b = SplitButton.CreateSplitButtonNode(inButtonID, this);
            return b;
        }

        public FlyOutButton CreateFlyOutButton(string inButtonID)
        {
            FlyOutButton b = (FlyOutButton)this.FindControl(inButtonID);
            if (b != null)
                return b;

            b = FlyOutButton.Create(inButtonID, this);
            return b;
        }

        /// <summary>
        /// Forces ControlsList to rebuild from XML on its next read.
        /// </summary>
        internal void MarkAsDirty() { this.m_ControlsList = null; }

        /// <summary>
        /// Called after a control is appended: the list is rebuilt on its next read and the ribbon's
        /// LocLabels element, which holds the control's labels, is created if missing.
        /// </summary>
        internal void AttachLocalizedLabels() { MarkAsDirty(); _ = GetParentCAG().GetRibbonDiffXml().LocalizedLabels; }

        internal bool RemoveControl(Control deadControl)
        {
            this.GetControlsNode().RemoveChild(deadControl.GetControlNode());
            // A cache dropped by MarkAsDirty is rebuilt here from the XML, which no longer holds
            // the removed node.
            this.ControlsList.Remove(deadControl);

            // remove the entire group if this is the last child
            if (this.ControlsList.Count == 0)
                return this.GetParentCAG().RemoveControlsGroup(this);

            return true;
        }

        internal bool RemoveControlNoCheck(Control deadControl)
        {
            // Same as RemoveControl but keeps the group even when it becomes empty, for callers
            // that refill it.
            this.GetControlsNode().RemoveChild(deadControl.GetControlNode());
            this.ControlsList.Remove(deadControl);
            return true;
        }
    }
}
