/*
 * A scrollable panel that accepts only IInfoListItem controls and manages their checked state.
 * Each added item has its check-change event routed to one handler. When multi-select is off, that
 * handler unchecks every other item before raising OnItemCheckedChanged. The query properties walk
 * Controls in collection order and cast each child to IInfoListItem. They rely on ControlAdded
 * having removed any other kind of control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.UserControls
{
    public class InfoListItemContainer : Panel
    {
        #region Events

        /// <summary>
        /// A public delegate field rather than an event. It is raised after the other items are
        /// deselected, and the sender is the item whose state changed.
        /// </summary>
        public EventHandler OnItemCheckedChanged;
        #endregion

        #region Attributes

        private bool allowMultiSelect;
        private IContainer components;

        #endregion

        #region Constructors/Destructors

        public InfoListItemContainer()
        {
            this.InitializeComponent();

            // Containers start in single-select mode.
            this.AllowMultiSelect = false;

            // Provide a hook to make sure only our objects are added to this control container
            this.ControlAdded += new ControlEventHandler(this.InfoListItemContainer_ControlAdded);
        }

        /// <summary>
        /// ControlAdded runs after the control is already in Controls, so a control that is not an
        /// IInfoListItem is taken back out here.
        /// </summary>
        private void InfoListItemContainer_ControlAdded(object sender, ControlEventArgs e)
        {
            if (e.Control is IInfoListItem)
            {
                // Item added is OK, make sure we watch it
                ((IInfoListItem)e.Control).OnCheckedChanged += this.InfoListItemContainer_ItemCheckedChanged;
            }
            else if (this.Controls.Contains(e.Control))
            {
                // Item is not OK, and already added...remove it
                this.Controls.Remove(e.Control);
            }
        }
        /// <summary>
        /// At design time this returns before both the deselection and the notification.
        /// </summary>
        private void InfoListItemContainer_ItemCheckedChanged(object sender, EventArgs e)
        {
            // Do not perform any logic if in design mode
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;

            // Logic for deselecting other items if multiselect not allowed is handled here
            if (!this.AllowMultiSelect)
            {
                // Deselect other controls
                foreach (IInfoListItem item in this.Controls)
                {
                    // The comparison is by reference. Every other item is set to unchecked, even
                    // when the change that triggered the handler was an uncheck.
                    if (item != sender)
                        item.IsChecked = false;
                }
            }

            // Inform anyone handling this that the selection has changed
            if (this.OnItemCheckedChanged != null)
                this.OnItemCheckedChanged(sender, e);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Switching to false does not uncheck items that are already checked. Exclusivity applies
        /// only from the next check change.
        /// </summary>
        public bool AllowMultiSelect
        {
            get { return this.allowMultiSelect; }
            set
            {
                this.allowMultiSelect = value;
            }
        }
        /// <summary>
        /// An empty container returns true.
        /// </summary>
        public bool AllItemsChecked
        {
            get
            {
                foreach (IInfoListItem item in this.Controls)
                {
                    if (!item.IsChecked)
                        return false;
                }

                return true;
            }
        }
        /// <summary>
        /// Returns the first checked item in Controls order, or null if none is checked. For
        /// example, with A unchecked and B and C checked, this returns B.
        /// </summary>
        public IInfoListItem SelectedItem
        {
            get
            {
                IInfoListItem selectedItem = null;

                foreach (IInfoListItem item in this.Controls)
                {
                    if (item.IsChecked)
                    {
                        selectedItem = item;
                        break;
                    }
                }

                return selectedItem;
            }
        }
        /// <summary>
        /// Builds a new list on each call, so changes to the list do not affect the items' checked
        /// state.
        /// </summary>
        public List<IInfoListItem> SelectedItems
        {
            get
            {
                List<IInfoListItem> selectedItems = new List<IInfoListItem>();

                foreach (IInfoListItem item in this.Controls)
                {
                    if (item.IsChecked)
                        selectedItems.Add(item);
                }

                return selectedItems;
            }
        }

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// AutoScroll lets items that overflow the panel be reached by scrolling.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PaginationTopPanel
            // 
            this.AutoScroll = true;
            this.Name = "PaginationTopPanel";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
