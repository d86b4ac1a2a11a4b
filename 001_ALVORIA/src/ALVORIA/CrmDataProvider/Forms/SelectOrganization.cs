/*
 * Shows a small window with a drop-down list of CRM organizations and records the one the user
 * confirms. The constructor binds the list it is given to the drop-down and preselects the first
 * entry, with member-level debug logging around that step. The OK handler copies the current item
 * into a field, and the SelectedOrganization property returns that field after the window is
 * dismissed.
 */
using Microsoft.Xrm.Sdk.Discovery;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.UserControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.Forms
{
    public class SelectOrganization : Form
    {
        /// <summary>
        /// Stays null until OK is clicked. Cancel has no click handler and only sets
        /// DialogResult.Cancel, so after a cancel the property returns null.
        /// </summary>
        OrganizationDetail selectedOrganization;
        private IContainer components = null;
        private Label lblOrganization;
        private Button btnOk;
        public ComboBox cbOrganizations;
        private Button btnCancel;

        [MethodName("SelectOrganization")]
        public SelectOrganization(List<OrganizationDetail> orgs)
        {
            Debugger.DebuggingIsActive = true;
            Debugger.StaticDebugger.Information(Strings.OPENING___ + new System.Diagnostics.StackTrace().ToString());
            InitializeComponent();
            IDebugger debugPad = null;
            if (Debugger.DebuggingIsActive)
                debugPad = Debugger.UserDebugger.StartMemberDebugging(ResourceLookup.ars(-1282788628), null);
            try
            {
                if (Debugger.DebuggingIsActive && debugPad != null)
                    debugPad.Information(Strings.___BEGINING___);
                // Binding the list makes each OrganizationDetail an item, displayed by its
                // FriendlyName. Setting index 0 on an empty list throws, and control passes to the
                // catch block.
                cbOrganizations.DataSource = orgs;
                cbOrganizations.DisplayMember = "FriendlyName";
                cbOrganizations.SelectedIndex = 0;
                if (Debugger.DebuggingIsActive && debugPad != null)
                    debugPad.Information(Strings.___END____);
            }
            catch (Exception e)
            {
                if (Debugger.DebuggingIsActive && debugPad != null)
                {
                    debugPad.Error(e);
                    // Walks the whole InnerException chain so that each nested cause is logged
                    // after the outer error.
                    Exception innerException = e.InnerException;
                    while (innerException != null)
                    {
                        debugPad.InnerError(innerException);
                        innerException = innerException.InnerException;
                    }
                }
                debugPad.LastException = e;
                // Rethrows only when the global switch asks for it. Otherwise the constructor
                // returns and the form opens with whatever binding was reached.
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException)
                    throw e;
                if (Debugger.DebuggingIsActive && debugPad != null)
                    debugPad.Information(Strings.___FINISHED_WITH_ERRORS___);
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugPad != null)
                    debugPad.StopMemberDebugging(null);
            }
        }

        public OrganizationDetail SelectedOrganization
        {
            get
            {
                return selectedOrganization;
            }
        }

        void btnOk_Click(object sender, EventArgs e)
        {
            // SelectedItem is the bound OrganizationDetail itself, not its display text, so the
            // cast holds when DataSource was a list of OrganizationDetail.
            selectedOrganization = (OrganizationDetail)cbOrganizations.SelectedItem;
            DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectOrganization));
            this.lblOrganization = new Label();
            this.cbOrganizations = new ComboBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblOrganization
            // 
            this.lblOrganization.AutoSize = true;
            this.lblOrganization.Location = new Point(12, 9);
            this.lblOrganization.Name = ResourceLookup.ars(-1282660200);
            this.lblOrganization.Size = new Size(148, 13);
            this.lblOrganization.TabIndex = 0;
            this.lblOrganization.Text = ResourceLookup.ars(-1282788667);
            // 
            // cbOrganizations
            // 
            this.cbOrganizations.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbOrganizations.FormattingEnabled = true;
            this.cbOrganizations.Location = new Point(15, 34);
            this.cbOrganizations.Name = ResourceLookup.ars(-1282788690);
            this.cbOrganizations.Size = new Size(324, 21);
            this.cbOrganizations.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new Point(133, 70);
            this.btnOk.Name = ResourceLookup.ars(-1282788736);
            this.btnOk.Size = new Size(100, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = ResourceLookup.ars(-1282616851);
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new Point(239, 70);
            this.btnCancel.Name = ResourceLookup.ars(-1282788721);
            this.btnCancel.Size = new Size(100, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = ResourceLookup.ars(-1282616885);
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // SelectOrganization
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(351, 105);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.cbOrganizations);
            this.Controls.Add(this.lblOrganization);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = (Icon)resources.GetObject(ResourceLookup.ars(-1282658514));
            this.Name = ResourceLookup.ars(-1282788628);
            this.Text = ResourceLookup.ars(-1282788706);
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
