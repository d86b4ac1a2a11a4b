#pragma warning disable
using System;

namespace ALVORIA.CrmDataProvider.Forms
{
    partial class FrmEnableMsGraph
    {
        #region Windows Form Designer generated code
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmEnableMsGraph));
            this.infoListItem21 = new ALVORIA.CrmDataProvider.UserControls.InfoListItem2013();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.txtArbeitgeberKriminalitaetsbekaempfung = new System.Windows.Forms.WaterMarkTextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnAccept = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.webBrowserConsent = new System.Windows.Forms.WebBrowser();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // infoListItem21
            // 
            this.infoListItem21.BackColor = System.Drawing.Color.White;
            this.infoListItem21.ButtonText = "button1";
            this.infoListItem21.Details = "You need to grant consent manually. Press  \'Grant\' button below , try to grant th" +
    "e consent and close this form after that. goal is to try to store the correct re" +
    "fresh_token value in settings.";
            this.infoListItem21.Dock = System.Windows.Forms.DockStyle.Top;
            this.infoListItem21.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.infoListItem21.Header = "You have to grant MS Graph";
            this.infoListItem21.Image = null;
            this.infoListItem21.InvertColor = true;
            this.infoListItem21.IsChecked = false;
            this.infoListItem21.LinkName = "Link1";
            this.infoListItem21.LinkTarget = null;
            this.infoListItem21.LinkVisible = false;
            this.infoListItem21.Location = new System.Drawing.Point(0, 0);
            this.infoListItem21.Name = "infoListItem21";
            this.infoListItem21.OptionChecked = false;
            this.infoListItem21.OptionText = "option1";
            this.infoListItem21.ShowButton = false;
            this.infoListItem21.ShowCheckbox = false;
            this.infoListItem21.ShowOption = false;
            this.infoListItem21.Size = new System.Drawing.Size(494, 93);
            this.infoListItem21.TabIndex = 0;
            this.infoListItem21.Tag2 = null;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.txtArbeitgeberKriminalitaetsbekaempfung);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 93);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(494, 72);
            this.panel1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(26, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(58, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Tenant ID :";
            // 
            // txtArbeitgeberKriminalitaetsbekaempfung
            // 
            this.txtArbeitgeberKriminalitaetsbekaempfung.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtArbeitgeberKriminalitaetsbekaempfung.Location = new System.Drawing.Point(90, 26);
            this.txtArbeitgeberKriminalitaetsbekaempfung.Name = "txtArbeitgeberKriminalitaetsbekaempfung";
            this.txtArbeitgeberKriminalitaetsbekaempfung.Size = new System.Drawing.Size(283, 20);
            this.txtArbeitgeberKriminalitaetsbekaempfung.TabIndex = 4;
            this.txtArbeitgeberKriminalitaetsbekaempfung.WaterMarkColor = System.Drawing.Color.LightGray;
            this.txtArbeitgeberKriminalitaetsbekaempfung.WaterMarkText = "Enter tenant ID here, copy paste from O365 URL. Leave empty for /common endpoint";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnAccept);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 166);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(494, 37);
            this.panel2.TabIndex = 2;
            // 
            // btnAccept
            // 
            this.btnAccept.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnAccept.Location = new System.Drawing.Point(409, 7);
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(75, 23);
            this.btnAccept.TabIndex = 0;
            this.btnAccept.Text = "Start Grant";
            this.btnAccept.UseVisualStyleBackColor = true;
            this.btnAccept.Click += new System.EventHandler(this.BtnAccept_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.webBrowserConsent);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 165);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new System.Windows.Forms.Padding(3);
            this.panel3.Size = new System.Drawing.Size(494, 1);
            this.panel3.TabIndex = 3;
            this.panel3.Visible = false;
            // 
            // webBrowserConsent
            // 
            this.webBrowserConsent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowserConsent.Location = new System.Drawing.Point(3, 3);
            this.webBrowserConsent.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowserConsent.Name = "webBrowserConsent";
            this.webBrowserConsent.Size = new System.Drawing.Size(488, 20);
            this.webBrowserConsent.TabIndex = 0;
            // 
            // FrmEnableMsGraph
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(494, 203);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.infoListItem21);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmEnableMsGraph";
            this.Text = "MS Graph Permission";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

    }
        #endregion

        private ALVORIA.CrmDataProvider.UserControls.InfoListItem2013 infoListItem21;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button btnAccept;
        private System.Windows.Forms.WebBrowser webBrowserConsent;
        private System.Windows.Forms.WaterMarkTextBox txtArbeitgeberKriminalitaetsbekaempfung;
        private System.Windows.Forms.Label label1;
    }
#pragma warning restore
}
