namespace ALVORIA.LicenseManager.Forms
{
    partial class ProductSelector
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProductSelector));
            this.infoListItem20131 = new ALVORIA.CrmDataProvider.UserControls.InfoListItem2013();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.pnlBottomLine = new System.Windows.Forms.Panel();
            this.btnOK = new System.Windows.Forms.Button();
            this.pnlContent = new System.Windows.Forms.Panel();
            this.lbProducts = new System.Windows.Forms.ListBox();
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.pnlHeaderLineBottom = new System.Windows.Forms.Panel();
            this.pnlHeaderLineTop = new System.Windows.Forms.Panel();
            this.pnlBottom.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // infoListItem20131
            // 
            this.infoListItem20131.BackColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.infoListItem20131.ButtonText = StringResolver.ResolveString(1977217922);
            this.infoListItem20131.Details = StringResolver.ResolveString(1977213430);
            this.infoListItem20131.Dock = System.Windows.Forms.DockStyle.Top;
            this.infoListItem20131.Font = new System.Drawing.Font(StringResolver.ResolveString(1977217811), 8.25F);
            this.infoListItem20131.ForeColor = System.Drawing.Color.Black;
            this.infoListItem20131.Header = StringResolver.ResolveString(1977212938);
            this.infoListItem20131.Image = null;
            this.infoListItem20131.InvertColor = true;
            this.infoListItem20131.IsChecked = false;
            this.infoListItem20131.LinkName = StringResolver.ResolveString(1977217586);
            this.infoListItem20131.LinkTarget = null;
            this.infoListItem20131.LinkVisible = false;
            this.infoListItem20131.Location = new System.Drawing.Point(0, 0);
            this.infoListItem20131.Name = StringResolver.ResolveString(1977217574);
            this.infoListItem20131.OptionChecked = false;
            this.infoListItem20131.OptionText = StringResolver.ResolveString(1977217554);
            this.infoListItem20131.ShowButton = false;
            this.infoListItem20131.ShowCheckbox = false;
            this.infoListItem20131.ShowOption = false;
            this.infoListItem20131.Size = new System.Drawing.Size(457, 83);
            this.infoListItem20131.TabIndex = 0;
            this.infoListItem20131.Tag2 = null;
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = System.Drawing.Color.White;
            this.pnlBottom.Controls.Add(this.pnlBottomLine);
            this.pnlBottom.Controls.Add(this.btnOK);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.ForeColor = System.Drawing.Color.Black;
            this.pnlBottom.Location = new System.Drawing.Point(0, 446);
            this.pnlBottom.Name = StringResolver.ResolveString(1977214201);
            this.pnlBottom.Size = new System.Drawing.Size(457, 36);
            this.pnlBottom.TabIndex = 1;
            // 
            // pnlBottomLine
            // 
            this.pnlBottomLine.BackColor = System.Drawing.Color.Gainsboro;
            this.pnlBottomLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlBottomLine.ForeColor = System.Drawing.Color.Gainsboro;
            this.pnlBottomLine.Location = new System.Drawing.Point(0, 0);
            this.pnlBottomLine.Name = StringResolver.ResolveString(1977213026);
            this.pnlBottomLine.Size = new System.Drawing.Size(457, 1);
            this.pnlBottomLine.TabIndex = 6;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.BackColor = System.Drawing.Color.White;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOK.Font = new System.Drawing.Font(StringResolver.ResolveString(1977217811), 8.25F);
            this.btnOK.ForeColor = System.Drawing.Color.Black;
            this.btnOK.Location = new System.Drawing.Point(373, 7);
            this.btnOK.Name = StringResolver.ResolveString(1977217922);
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = StringResolver.ResolveString(1977213023);
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // pnlContent
            // 
            this.pnlContent.BackColor = System.Drawing.Color.White;
            this.pnlContent.Controls.Add(this.lbProducts);
            this.pnlContent.Controls.Add(this.pnlHeader);
            this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContent.Location = new System.Drawing.Point(0, 83);
            this.pnlContent.Name = StringResolver.ResolveString(1977217951);
            this.pnlContent.Padding = new System.Windows.Forms.Padding(15);
            this.pnlContent.Size = new System.Drawing.Size(457, 363);
            this.pnlContent.TabIndex = 2;
            // 
            // lbProducts
            // 
            this.lbProducts.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lbProducts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbProducts.Font = new System.Drawing.Font(StringResolver.ResolveString(1977217811), 10F);
            this.lbProducts.FormattingEnabled = true;
            this.lbProducts.ItemHeight = 17;
            this.lbProducts.Location = new System.Drawing.Point(15, 41);
            this.lbProducts.Name = StringResolver.ResolveString(1977212998);
            this.lbProducts.Size = new System.Drawing.Size(427, 307);
            this.lbProducts.TabIndex = 3;
            this.lbProducts.DoubleClick += new System.EventHandler(this.lbProducts_DoubleClick);
            // 
            // pnlHeader
            // 
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.Controls.Add(this.pnlHeaderLineBottom);
            this.pnlHeader.Controls.Add(this.pnlHeaderLineTop);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(15, 15);
            this.pnlHeader.Name = StringResolver.ResolveString(1977219650);
            this.pnlHeader.Size = new System.Drawing.Size(427, 26);
            this.pnlHeader.TabIndex = 4;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTitle.Font = new System.Drawing.Font(StringResolver.ResolveString(1977217811), 12F);
            this.lblTitle.ForeColor = System.Drawing.Color.Black;
            this.lblTitle.Location = new System.Drawing.Point(0, 1);
            this.lblTitle.Name = StringResolver.ResolveString(1977214818);
            this.lblTitle.Size = new System.Drawing.Size(138, 21);
            this.lblTitle.TabIndex = 7;
            this.lblTitle.Text = StringResolver.ResolveString(1977213116);
            // 
            // pnlHeaderLineBottom
            // 
            this.pnlHeaderLineBottom.BackColor = System.Drawing.Color.FromArgb(230, 230, 230);
            this.pnlHeaderLineBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlHeaderLineBottom.ForeColor = System.Drawing.Color.Gainsboro;
            this.pnlHeaderLineBottom.Location = new System.Drawing.Point(0, 25);
            this.pnlHeaderLineBottom.Name = StringResolver.ResolveString(1977213079);
            this.pnlHeaderLineBottom.Size = new System.Drawing.Size(427, 1);
            this.pnlHeaderLineBottom.TabIndex = 6;
            // 
            // pnlHeaderLineTop
            // 
            this.pnlHeaderLineTop.BackColor = System.Drawing.Color.LightGray;
            this.pnlHeaderLineTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeaderLineTop.ForeColor = System.Drawing.Color.Gainsboro;
            this.pnlHeaderLineTop.Location = new System.Drawing.Point(0, 0);
            this.pnlHeaderLineTop.Name = StringResolver.ResolveString(1977213059);
            this.pnlHeaderLineTop.Size = new System.Drawing.Size(427, 1);
            this.pnlHeaderLineTop.TabIndex = 5;
            // 
            // ProductSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(457, 482);
            this.Controls.Add(this.pnlContent);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.infoListItem20131);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = (System.Drawing.Icon)resources.GetObject(StringResolver.ResolveString(1977219039));
            this.Name = StringResolver.ResolveString(1977213170);
            this.Text = StringResolver.ResolveString(1977213160);
            this.TopMost = true;
            this.pnlBottom.ResumeLayout(false);
            this.pnlContent.ResumeLayout(false);
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.ResumeLayout(false);
        }

        private ALVORIA.CrmDataProvider.UserControls.InfoListItem2013 infoListItem20131;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Panel pnlContent;
        private System.Windows.Forms.ListBox lbProducts;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Panel pnlHeaderLineBottom;
        private System.Windows.Forms.Panel pnlHeaderLineTop;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Panel pnlBottomLine;
    }
}
