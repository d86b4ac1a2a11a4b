namespace ALVORIA.CrmDataProvider.UserControls
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    partial class ucRibbonResources
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tpgImage = new System.Windows.Forms.TabPage();
            this.gbxImage16 = new System.Windows.Forms.GroupBox();
            this.ucIconFO16 = new ALVORIA.CrmDataProvider.UserControls.ucIcon();
            this.gbxImage32 = new System.Windows.Forms.GroupBox();
            this.ucIconR32 = new ALVORIA.CrmDataProvider.UserControls.ucIcon();
            this.ucIconR16 = new ALVORIA.CrmDataProvider.UserControls.ucIcon();
            this.tpgLabels = new System.Windows.Forms.TabPage();
            this.pnlLabels = new System.Windows.Forms.Panel();
            this.tabControl1.SuspendLayout();
            this.tpgImage.SuspendLayout();
            this.gbxImage16.SuspendLayout();
            this.gbxImage32.SuspendLayout();
            this.tpgLabels.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tpgImage);
            this.tabControl1.Controls.Add(this.tpgLabels);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(609, 275);
            this.tabControl1.TabIndex = 0;
            // 
            // tpgImage
            // 
            this.tpgImage.Controls.Add(this.gbxImage16);
            this.tpgImage.Controls.Add(this.gbxImage32);
            this.tpgImage.Location = new System.Drawing.Point(4, 22);
            this.tpgImage.Name = "tpgImage";
            this.tpgImage.Padding = new System.Windows.Forms.Padding(8);
            this.tpgImage.Size = new System.Drawing.Size(601, 249);
            this.tpgImage.TabIndex = 0;
            this.tpgImage.Text = "Image";
            this.tpgImage.UseVisualStyleBackColor = true;
            // 
            // gbxImage16
            // 
            this.gbxImage16.Controls.Add(this.ucIconFO16);
            this.gbxImage16.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxImage16.Location = new System.Drawing.Point(8, 153);
            this.gbxImage16.Name = "gbxImage16";
            this.gbxImage16.Size = new System.Drawing.Size(585, 88);
            this.gbxImage16.TabIndex = 1;
            this.gbxImage16.TabStop = false;
            this.gbxImage16.Text = "image (16x16) for CRM 2011";
            this.gbxImage16.Visible = false;
            // 
            // ucIconFO16
            // 
            this.ucIconFO16.DefaultIcon = null;
            this.ucIconFO16.Dock = System.Windows.Forms.DockStyle.Top;
            this.ucIconFO16.HasChanged = false;
            this.ucIconFO16.ImageSize = ALVORIA.CrmDataProvider.Crm5.Solutions.MsCrmCustomizationsXML.eImgSize.alvoria_icon16x16;
            this.ucIconFO16.Location = new System.Drawing.Point(3, 16);
            this.ucIconFO16.Name = "ucIconFO16";
            this.ucIconFO16.ResourceName = "2015_F&O_alvoria_Elements_24_Issue != null ? 2015_F&O_alvoria_Elements_24_Issue : WebResource" +
    "_icon16x16_default.PNG";
            this.ucIconFO16.Size = new System.Drawing.Size(579, 57);
            this.ucIconFO16.TabIndex = 0;
            // 
            // gbxImage32
            // 
            this.gbxImage32.Controls.Add(this.ucIconR32);
            this.gbxImage32.Controls.Add(this.ucIconR16);
            this.gbxImage32.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbxImage32.Location = new System.Drawing.Point(8, 8);
            this.gbxImage32.Name = "gbxImage32";
            this.gbxImage32.Size = new System.Drawing.Size(585, 145);
            this.gbxImage32.TabIndex = 0;
            this.gbxImage32.TabStop = false;
            this.gbxImage32.Text = "image (";
            // 
            // ucIconR32
            // 
            this.ucIconR32.DefaultIcon = null;
            this.ucIconR32.Dock = System.Windows.Forms.DockStyle.Top;
            this.ucIconR32.HasChanged = false;
            this.ucIconR32.ImageSize = ALVORIA.CrmDataProvider.Crm5.Solutions.MsCrmCustomizationsXML.eImgSize.alvoria_icon32x32;
            this.ucIconR32.Location = new System.Drawing.Point(3, 73);
            this.ucIconR32.Name = "ucIconR32";
            this.ucIconR32.ResourceName = "2015_R_alvoria_appSettings_32";
            this.ucIconR32.Size = new System.Drawing.Size(579, 57);
            this.ucIconR32.TabIndex = 1;
            this.ucIconR32.Visible = false;
            // 
            // ucIconR16
            // 
            this.ucIconR16.DefaultIcon = null;
            this.ucIconR16.Dock = System.Windows.Forms.DockStyle.Top;
            this.ucIconR16.HasChanged = false;
            this.ucIconR16.ImageSize = ALVORIA.CrmDataProvider.Crm5.Solutions.MsCrmCustomizationsXML.eImgSize.alvoria_icon16x16;
            this.ucIconR16.Location = new System.Drawing.Point(3, 16);
            this.ucIconR16.Name = "ucIconR16";
            this.ucIconR16.ResourceName = "2015_F&O_alvoria_Elements_24_Issue != null ? 2015_F&O_alvoria_Elements_24_Issue : WebResource" +
    "_icon16x16_default.PNG";
            this.ucIconR16.Size = new System.Drawing.Size(579, 57);
            this.ucIconR16.TabIndex = 0;
            // 
            // tpgLabels
            // 
            this.tpgLabels.Controls.Add(this.pnlLabels);
            this.tpgLabels.Location = new System.Drawing.Point(4, 22);
            this.tpgLabels.Name = "tpgLabels";
            this.tpgLabels.Padding = new System.Windows.Forms.Padding(3);
            this.tpgLabels.Size = new System.Drawing.Size(601, 249);
            this.tpgLabels.TabIndex = 1;
            this.tpgLabels.Text = "Labels";
            this.tpgLabels.UseVisualStyleBackColor = true;
            // 
            // pnlLabels
            // 
            this.pnlLabels.AutoScroll = true;
            this.pnlLabels.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLabels.Location = new System.Drawing.Point(3, 3);
            this.pnlLabels.Name = "pnlLabels";
            this.pnlLabels.Size = new System.Drawing.Size(595, 243);
            this.pnlLabels.TabIndex = 0;
            // 
            // ucRibbonResources
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "ucRibbonResources";
            this.Size = new System.Drawing.Size(609, 275);
            this.tabControl1.ResumeLayout(false);
            this.tpgImage.ResumeLayout(false);
            this.gbxImage16.ResumeLayout(false);
            this.gbxImage32.ResumeLayout(false);
            this.tpgLabels.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private TabControl tabControl1;
        private TabPage tpgImage;
        private TabPage tpgLabels;
        private Panel pnlLabels;
        private GroupBox gbxImage32;
        private ucIcon ucIconR32;
        private ucIcon ucIconR16;
        private GroupBox gbxImage16;
        private ucIcon ucIconFO16;
    }
}
