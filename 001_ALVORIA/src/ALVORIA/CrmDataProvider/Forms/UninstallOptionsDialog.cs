/*
 * Asks, on server installations only, whether an uninstall should remove just the extension or
 * everything, and returns the answer as an eUninstallOption. The static UninstallOptions property
 * builds the dialog, shows it modally and reads selectedOption once it closes. The constructor
 * fills placeholders in the item texts. The OK handler maps the checked item to an option and
 * keeps the dialog open until one is chosen.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.UserControls;

namespace ALVORIA.CrmDataProvider.Forms
{
    public class UninstallOptionsDialog : Form
    {
        public enum eUninstallOption 
        { 
            applicationOnly,
            fullUninstall,
            cancelUninstall,
            validationOnly
        }
        /// <summary>
        /// Starts as cancelUninstall, so closing the window without a valid OK leaves that value.
        /// The Cancel button is hidden in the layout, so the window's close box is the visible way
        /// out.
        /// </summary>
        internal eUninstallOption selectedOption = eUninstallOption.cancelUninstall;

        private IContainer components = null;
        private InfoListItem infoListItem1;
        private Panel panel1;
        private GroupBox groupBox1;
        private Panel panel2;
        private InfoListItemContainer infoListItemContainer1;
        private InfoListItem infoListItem4;
        private InfoListItem infoListItem6;
        private Button btnCancel;
        private Button btnOk;

        private UninstallOptionsDialog()
        {
            InitializeComponent();
            try
            {
                // Fills the {0} and {1} slots of the designer text with the product name and type.
                // Any failure here or below is swallowed, and the text keeps its raw placeholders.
                infoListItem1.Details = string.Format(infoListItem1.Details, ManagedConnection.Instance.ProductDisplayName, ManagedConnection.Instance.ProductType.ToString());
                string _applicationMessage = "Since you are removing the Extension only without removing the CRM Organization " +
                    "and the Web Application then you must copy the CrmDataProvider folder from the Installation path {0} " +
                    "and install it in the Execution path by using the single installation.\r\n\r\n" +
                    "This method is to keep the extension in a safe location" +
                    "\r\n\r\n" +
                    "To install the CrmDataProvider single installation.";
                infoListItem4.Details = string.Format(_applicationMessage, DPRegistryController.ApplicationInstallationPath);
            }
            catch { }
        }

        public static eUninstallOption UninstallOptions
        {
            get
            {
                // Any product type other than server skips the dialog and returns fullUninstall
                // directly.
                if (ManagedConnection.Instance.ProductType == eProductType.server)
                {
                    UninstallOptionsDialog uninstallOptions = new UninstallOptionsDialog();
                    uninstallOptions.TopMost = true;
                    DialogResult res = uninstallOptions.ShowDialog();
                    return uninstallOptions.selectedOption;
                }
                else
                {
                    return eUninstallOption.fullUninstall;
                }
            }
        }

        void btnOk_Click(object sender, EventArgs e)
        {
            // Compares the container's selection by reference with the two option items. If
            // neither matches, a message box is shown and the dialog stays open for another try.
            if (infoListItemContainer1.SelectedItem == infoListItem4)
                selectedOption = eUninstallOption.applicationOnly;
            else if (infoListItemContainer1.SelectedItem == infoListItem6)
                selectedOption = eUninstallOption.fullUninstall;
            else
            {
                MessageBox.Show(ResourceLookup.ars(-1282787520), ResourceLookup.ars(-1282787525));
                return;
            }
            this.Close();
        }

        void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UninstallOptionsDialog));
            this.panel1 = new Panel();
            this.btnCancel = new Button();
            this.btnOk = new Button();
            this.groupBox1 = new GroupBox();
            this.panel2 = new Panel();
            this.infoListItemContainer1 = new InfoListItemContainer();
            this.infoListItem6 = new InfoListItem();
            this.infoListItem4 = new InfoListItem();
            this.infoListItem1 = new InfoListItem();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.infoListItemContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnOk);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 318);
            this.panel1.Name = ResourceLookup.ars(-1282617077);
            this.panel1.Size = new Size(699, 42);
            this.panel1.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(539, 9);
            this.btnCancel.Name = ResourceLookup.ars(-1282674268);
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = ResourceLookup.ars(-1282616885);
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Visible = false;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOk.Location = new Point(615, 9);
            this.btnOk.Name = ResourceLookup.ars(-1282670731);
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = ResourceLookup.ars(-1282787572);
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.panel2);
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.Location = new Point(0, 70);
            this.groupBox1.Name = ResourceLookup.ars(-1282615940);
            this.groupBox1.Padding = new Padding(10);
            this.groupBox1.Size = new Size(699, 248);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = ResourceLookup.ars(-1282625766);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.infoListItemContainer1);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point(10, 23);
            this.panel2.Name = ResourceLookup.ars(-1282616876);
            this.panel2.Padding = new Padding(10, 0, 0, 0);
            this.panel2.Size = new Size(679, 215);
            this.panel2.TabIndex = 1;
            // 
            // infoListItemContainer1
            // 
            this.infoListItemContainer1.AllowMultiSelect = false;
            this.infoListItemContainer1.AutoScroll = true;
            this.infoListItemContainer1.Controls.Add(this.infoListItem6);
            this.infoListItemContainer1.Controls.Add(this.infoListItem4);
            this.infoListItemContainer1.Dock = DockStyle.Fill;
            this.infoListItemContainer1.Location = new Point(10, 0);
            this.infoListItemContainer1.Name = ResourceLookup.ars(-1282787553);
            this.infoListItemContainer1.Size = new Size(669, 215);
            this.infoListItemContainer1.TabIndex = 0;
            // 
            // infoListItem6
            // 
            this.infoListItem6.BackColor = Color.Transparent;
            this.infoListItem6.BorderStyle = BorderStyle.FixedSingle;
            this.infoListItem6.Details = resources.GetString(ResourceLookup.ars(-1282787336));
            this.infoListItem6.Dock = DockStyle.Top;
            this.infoListItem6.Font = new Font(ResourceLookup.ars(-1282660189), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.infoListItem6.Header = ResourceLookup.ars(-1282787379);
            this.infoListItem6.IsChecked = false;
            this.infoListItem6.LinkName = ResourceLookup.ars(-1282671495);
            this.infoListItem6.LinkTarget = null;
            this.infoListItem6.LinkVisible = false;
            this.infoListItem6.Location = new Point(0, 149);
            this.infoListItem6.Name = ResourceLookup.ars(-1282787418);
            this.infoListItem6.ShowCheckbox = true;
            this.infoListItem6.Size = new Size(669, 64);
            this.infoListItem6.TabIndex = 1;
            this.infoListItem6.Tag2 = null;
            // 
            // infoListItem4
            // 
            this.infoListItem4.BackColor = Color.Transparent;
            this.infoListItem4.BorderStyle = BorderStyle.FixedSingle;
            this.infoListItem4.Details = resources.GetString(ResourceLookup.ars(-1282787405));
            this.infoListItem4.Dock = DockStyle.Top;
            this.infoListItem4.Font = new Font(ResourceLookup.ars(-1282660189), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.infoListItem4.Header = ResourceLookup.ars(-1282787448);
            this.infoListItem4.IsChecked = false;
            this.infoListItem4.LinkName = ResourceLookup.ars(-1282671495);
            this.infoListItem4.LinkTarget = null;
            this.infoListItem4.LinkVisible = false;
            this.infoListItem4.Location = new Point(0, 0);
            this.infoListItem4.Name = ResourceLookup.ars(-1282787730);
            this.infoListItem4.ShowCheckbox = true;
            this.infoListItem4.Size = new Size(669, 149);
            this.infoListItem4.TabIndex = 0;
            this.infoListItem4.Tag2 = null;
            // 
            // infoListItem1
            // 
            this.infoListItem1.BackColor = Color.White;
            this.infoListItem1.Details = resources.GetString(ResourceLookup.ars(-1282787713));
            this.infoListItem1.Dock = DockStyle.Top;
            this.infoListItem1.Font = new Font(ResourceLookup.ars(-1282660189), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.infoListItem1.Header = ResourceLookup.ars(-1282787753);
            this.infoListItem1.IsChecked = false;
            this.infoListItem1.LinkName = ResourceLookup.ars(-1282671495);
            this.infoListItem1.LinkTarget = null;
            this.infoListItem1.LinkVisible = false;
            this.infoListItem1.Location = new Point(0, 0);
            this.infoListItem1.Name = ResourceLookup.ars(-1282787793);
            this.infoListItem1.ShowCheckbox = false;
            this.infoListItem1.Size = new Size(699, 70);
            this.infoListItem1.TabIndex = 0;
            this.infoListItem1.Tag2 = null;
            // 
            // UninstallOptionsDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(699, 360);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.infoListItem1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = (Icon)resources.GetObject(ResourceLookup.ars(-1282658514));
            this.Name = ResourceLookup.ars(-1282787777);
            this.Text = ResourceLookup.ars(-1282787816);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.infoListItemContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
