using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.UserControls
{
    public class ucExtendedConfigLaunch : UserControl
    {
        private IContainer components;
        private Panel panelList;
        private InfoListItemContainer infoListItemContainer1;
		
		public ucExtendedConfigLaunch()
		{
			//This call is required by the Windows Form Designer.
			InitializeComponent();
		}

        public List<InfoListItem2013> CreateMenu(List<MenuItem> inMenuItems)
        {
            List<InfoListItem2013> createdList = new List<InfoListItem2013>();

            InfoListItem2013 createdItem;
            int height = 0;
            // Each entry is cast to ALVORIAMenuItem, so a plain MenuItem in the list throws
            // InvalidCastException.
            foreach (ALVORIAMenuItem item in inMenuItems)
            {
                createdItem = new InfoListItem2013();
                createdItem.Dock = DockStyle.Top;
                infoListItemContainer1.Controls.Add(createdItem);
                // Index 0 puts each new item at the back of the dock order, so with top docking
                // the items show in list order.
                infoListItemContainer1.Controls.SetChildIndex(createdItem, 0);
                createdItem.ShowCheckbox = true;
                createdItem.IsChecked = true;
                // Height is summed before the other properties are set, so it uses the item's
                // default height.
                height += createdItem.Height;
                createdItem.Tag = item;
                createdItem.Header = item.Text;
                createdItem.ShowCheckbox = false;
                createdItem.ShowButton = true;
                createdItem.ButtonText = "Launch";
                if (item.TagOptionEnabled != null && item.OptionMessage!=null)
                {
					// When no disabled tag is given, an unchecked option falls back to the item's
					// original tag.
					if (item.TagOptionDisabled == null)
						item.TagOptionDisabled = item.Tag;
                    createdItem.ShowOption = true;
                    createdItem.OptionText = item.OptionMessage;
                }
                createdItem.Image = item.Image;
                createdItem.OnButtonClick += ClickStatus;
                createdItem.DoubleClick += new EventHandler(createdItem_DoubleClick);
                createdItem.Click += new EventHandler(this.panelList_Click);
                if (!String.IsNullOrEmpty(item.LaunchMessage))
                    createdItem.Details = item.LaunchMessage;
                else
                    createdItem.Details = "";
                createdItem.BorderStyle = BorderStyle.FixedSingle;
                createdList.Add(createdItem);
            }
            this.Height = height;
            return createdList;
        }

        private void panelList_Click(object sender, EventArgs e)
        {
            ClickStatus(sender, e);
        }

        private void createdItem_DoubleClick(object sender, EventArgs e)
        {
            ClickStatus(sender, e);
        }

        /// <summary>
        /// Button click, item click and double-click all come here; with an option shown, the menu
        /// item's tag is switched by the checkbox before it is performed.
        /// </summary>
        private void ClickStatus(object sender, EventArgs e)
        {
            MenuItem item = (MenuItem) ((InfoListItem2013) sender).Tag;
			if (((InfoListItem2013)sender).ShowOption)
			{
				if (((InfoListItem2013)sender).OptionChecked)
				{
					item.Tag = ((ALVORIAMenuItem)((InfoListItem2013)sender).Tag).TagOptionEnabled;
				}
				else
				{
					item.Tag = ((ALVORIAMenuItem)((InfoListItem2013)sender).Tag).TagOptionDisabled;
				}
			}
            item.PerformClick();
            // The panel hides itself after every launch.
            this.Visible = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
	
		private void InitializeComponent()
		{
			this.panelList = new System.Windows.Forms.Panel();
			this.infoListItemContainer1 = new ALVORIA.CrmDataProvider.UserControls.InfoListItemContainer();
			this.panelList.SuspendLayout();
			this.SuspendLayout();
			//
			//panelList
			//
			this.panelList.Controls.Add(this.infoListItemContainer1);
			this.panelList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelList.Location = new System.Drawing.Point(0, 0);
			this.panelList.Name = "panelList";
			this.panelList.Size = new System.Drawing.Size(564, 354);
			this.panelList.TabIndex = 4;
			//
			//infoListItemContainer1
			//
			this.infoListItemContainer1.AllowMultiSelect = true;
			this.infoListItemContainer1.AutoScroll = true;
			this.infoListItemContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.infoListItemContainer1.Location = new System.Drawing.Point(0, 0);
			this.infoListItemContainer1.Name = "infoListItemContainer1";
			this.infoListItemContainer1.Size = new System.Drawing.Size(564, 354);
			this.infoListItemContainer1.TabIndex = 0;
			//
			//ucExtendedConfigLaunch
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.panelList);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "ucExtendedConfigLaunch";
			this.Size = new System.Drawing.Size(564, 354);
			this.panelList.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
