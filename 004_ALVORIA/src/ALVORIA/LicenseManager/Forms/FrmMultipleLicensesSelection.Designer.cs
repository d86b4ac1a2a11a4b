namespace ALVORIA.LicenseManager.Forms
{
    partial class FrmMultipleLicensesSelection
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMultipleLicensesSelection));
            this.infoListItem20131 = new ALVORIA.CrmDataProvider.UserControls.InfoListItem2013();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.infoListItemContainer1 = new ALVORIA.CrmDataProvider.UserControls.InfoListItemContainer();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // infoListItem20131
            // 
            this.infoListItem20131.BackColor = System.Drawing.Color.Transparent;
            this.infoListItem20131.ButtonText = StringResolver.ResolveString(1977217922);
            this.infoListItem20131.Details = StringResolver.ResolveString(1977214944);
            this.infoListItem20131.Dock = System.Windows.Forms.DockStyle.Top;
            this.infoListItem20131.Font = new System.Drawing.Font(StringResolver.ResolveString(1977217811), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.infoListItem20131.Header = StringResolver.ResolveString(1977214583);
            this.infoListItem20131.Image = null;
            this.infoListItem20131.InvertColor = true;
            this.infoListItem20131.IsChecked = false;
            this.infoListItem20131.LinkName = StringResolver.ResolveString(1977217586);
            this.infoListItem20131.LinkTarget = null;
            this.infoListItem20131.LinkVisible = false;
            this.infoListItem20131.Location = new System.Drawing.Point(0, 0);
            this.infoListItem20131.Name = StringResolver.ResolveString(1977214549);
            this.infoListItem20131.OptionChecked = false;
            this.infoListItem20131.OptionText = StringResolver.ResolveString(1977217554);
            this.infoListItem20131.ShowButton = false;
            this.infoListItem20131.ShowCheckbox = false;
            this.infoListItem20131.ShowOption = false;
            this.infoListItem20131.Size = new System.Drawing.Size(479, 50);
            this.infoListItem20131.TabIndex = 0;
            this.infoListItem20131.Tag2 = null;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 243);
            this.pnlButtons.Name = StringResolver.ResolveString(1977214201);
            this.pnlButtons.Padding = new System.Windows.Forms.Padding(5);
            this.pnlButtons.Size = new System.Drawing.Size(479, 33);
            this.pnlButtons.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnOK.Location = new System.Drawing.Point(324, 5);
            this.btnOK.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
            this.btnOK.Name = StringResolver.ResolveString(1977217896);
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = StringResolver.ResolveString(1977214530);
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCancel.Location = new System.Drawing.Point(399, 5);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
            this.btnCancel.Name = StringResolver.ResolveString(1977219738);
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = StringResolver.ResolveString(1977219723);
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 50);
            this.groupBox1.Name = StringResolver.ResolveString(1977214640);
            this.groupBox1.Size = new System.Drawing.Size(479, 9);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // infoListItemContainer1
            // 
            this.infoListItemContainer1.AllowMultiSelect = false;
            this.infoListItemContainer1.AutoScroll = true;
            this.infoListItemContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.infoListItemContainer1.Location = new System.Drawing.Point(0, 59);
            this.infoListItemContainer1.Name = StringResolver.ResolveString(1977214624);
            this.infoListItemContainer1.Size = new System.Drawing.Size(479, 184);
            this.infoListItemContainer1.TabIndex = 4;
            // 
            // FrmMultipleLicensesSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(479, 276);
            this.Controls.Add(this.infoListItemContainer1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.infoListItem20131);
            this.Font = new System.Drawing.Font(StringResolver.ResolveString(1977217811), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Icon = (System.Drawing.Icon)resources.GetObject(StringResolver.ResolveString(1977219039));
            this.Name = StringResolver.ResolveString(1977214599);
            this.Text = StringResolver.ResolveString(1977214688);
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private ALVORIA.CrmDataProvider.UserControls.InfoListItem2013 infoListItem20131;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.GroupBox groupBox1;
        private ALVORIA.CrmDataProvider.UserControls.InfoListItemContainer infoListItemContainer1;
    }
}
