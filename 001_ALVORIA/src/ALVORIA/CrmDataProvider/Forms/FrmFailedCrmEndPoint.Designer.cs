#pragma warning disable
using System;

namespace ALVORIA.CrmDataProvider.Forms
{
    partial class FrmFailedCrmEndPoint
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmFailedCrmEndPoint));
            this.gbFailedUrls = new System.Windows.Forms.GroupBox();
            this.lbUrls = new System.Windows.Forms.ListBox();
            this.lblFailedUrls = new System.Windows.Forms.Label();
            this.lblGetOrguri = new System.Windows.Forms.Label();
            this.lblOccured = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblMsg = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.gbEnterUrl = new System.Windows.Forms.GroupBox();
            this.btnCheck = new System.Windows.Forms.Button();
            this.lblOrg = new System.Windows.Forms.Label();
            this.txtOrgName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.gbFailedUrls.SuspendLayout();
            this.panel1.SuspendLayout();
            this.gbEnterUrl.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbFailedUrls
            // 
            this.gbFailedUrls.Controls.Add(this.lbUrls);
            this.gbFailedUrls.Controls.Add(this.lblFailedUrls);
            this.gbFailedUrls.Controls.Add(this.lblGetOrguri);
            this.gbFailedUrls.Controls.Add(this.lblOccured);
            this.gbFailedUrls.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbFailedUrls.Location = new System.Drawing.Point(5, 5);
            this.gbFailedUrls.Name = "gbFailedUrls";
            this.gbFailedUrls.Padding = new System.Windows.Forms.Padding(5, 5, 5, 10);
            this.gbFailedUrls.Size = new System.Drawing.Size(810, 168);
            this.gbFailedUrls.TabIndex = 0;
            this.gbFailedUrls.TabStop = false;
            this.gbFailedUrls.Text = "Failed Endpoints";
            // 
            // lbUrls
            // 
            this.lbUrls.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lbUrls.FormattingEnabled = true;
            this.lbUrls.Location = new System.Drawing.Point(5, 76);
            this.lbUrls.Name = "lbUrls";
            this.lbUrls.Size = new System.Drawing.Size(800, 82);
            this.lbUrls.TabIndex = 4;
            // 
            // lblFailedUrls
            // 
            this.lblFailedUrls.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblFailedUrls.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFailedUrls.Location = new System.Drawing.Point(5, 80);
            this.lblFailedUrls.Name = "label1";
            this.lblFailedUrls.Size = new System.Drawing.Size(800, 20);
            this.lblFailedUrls.TabIndex = 1;
            this.lblFailedUrls.Text = "URLS that failed :";
            this.lblFailedUrls.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblGetOrguri
            // 
            this.lblGetOrguri.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblGetOrguri.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblGetOrguri.Location = new System.Drawing.Point(5, 46);
            this.lblGetOrguri.Name = "lblGetOrguri";
            this.lblGetOrguri.Size = new System.Drawing.Size(800, 34);
            this.lblGetOrguri.TabIndex = 3;
            this.lblGetOrguri.Text = "Cannot connect to Service Endpoint.  Probably this is connection failure. Server" +
    " may be stopped or offline , V.Private Network Region has changed after FSI 9.1 " +
    ", it\'s recommended to create a new profile using one of these strings :";
            this.lblGetOrguri.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblOccured
            // 
            this.lblOccured.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblOccured.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOccured.Location = new System.Drawing.Point(5, 18);
            this.lblOccured.Name = "lblOccured";
            this.lblOccured.Size = new System.Drawing.Size(800, 28);
            this.lblOccured.TabIndex = 0;
            this.lblOccured.Text = " Failure Occured";
            this.lblOccured.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblMsg);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(5, 234);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(810, 42);
            this.panel1.TabIndex = 2;
            // 
            // lblMsg
            // 
            this.lblMsg.AutoSize = true;
            this.lblMsg.ForeColor = System.Drawing.Color.Red;
            this.lblMsg.Location = new System.Drawing.Point(10, 16);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(0, 13);
            this.lblMsg.TabIndex = 81;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.BackColor = System.Drawing.SystemColors.Control;
            this.btnClose.Location = new System.Drawing.Point(730, 11);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 80;
            this.btnClose.Text = "OK";
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // gbEnterUrl
            // 
            this.gbEnterUrl.Controls.Add(this.btnCheck);
            this.gbEnterUrl.Controls.Add(this.lblOrg);
            this.gbEnterUrl.Controls.Add(this.txtOrgName);
            this.gbEnterUrl.Controls.Add(this.label1);
            this.gbEnterUrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbEnterUrl.Location = new System.Drawing.Point(5, 173);
            this.gbEnterUrl.Name = "gbEnterUrl";
            this.gbEnterUrl.Padding = new System.Windows.Forms.Padding(5);
            this.gbEnterUrl.Size = new System.Drawing.Size(810, 61);
            this.gbEnterUrl.TabIndex = 3;
            this.gbEnterUrl.TabStop = false;
            this.gbEnterUrl.Text = "Try Uri";
            // 
            // btnCheck
            // 
            this.btnCheck.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCheck.BackColor = System.Drawing.SystemColors.Control;
            this.btnCheck.Location = new System.Drawing.Point(730, 21);
            this.btnCheck.Name = "button1";
            this.btnCheck.Size = new System.Drawing.Size(75, 23);
            this.btnCheck.TabIndex = 82;
            this.btnCheck.Text = "Try Uri";
            this.btnCheck.UseVisualStyleBackColor = false;
            this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
            // 
            // lblOrg
            // 
            this.lblOrg.AutoSize = true;
            this.lblOrg.Location = new System.Drawing.Point(387, 26);
            this.lblOrg.Name = "lblOrg";
            this.lblOrg.Size = new System.Drawing.Size(209, 13);
            this.lblOrg.TabIndex = 2;
            this.lblOrg.Text = "/XRMServices/2011/Organization.svc/web";
            // 
            // txtOrgName
            // 
            this.txtOrgName.Location = new System.Drawing.Point(107, 23);
            this.txtOrgName.Name = "txtOrgName";
            this.txtOrgName.Size = new System.Drawing.Size(274, 20);
            this.txtOrgName.TabIndex = 1;
            this.txtOrgName.TextChanged += new System.EventHandler(this.txtOrgName_TextChanged);
            this.txtOrgName.Leave += new System.EventHandler(this.txtOrgName_Leave);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(91, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Organization Name";
            // 
            // FrmFailedCrmEndPoint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(820, 281);
            this.Controls.Add(this.gbEnterUrl);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.gbFailedUrls);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmFailedCrmEndPoint";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Text = "CRM Service Connection Error";
            this.gbFailedUrls.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.gbEnterUrl.ResumeLayout(false);
            this.gbEnterUrl.PerformLayout();
            this.ResumeLayout(false);

    }
        #endregion

        private System.Windows.Forms.GroupBox gbFailedUrls;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblOccured;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label lblFailedUrls;
        private System.Windows.Forms.Label lblGetOrguri;
        private System.Windows.Forms.ListBox lbUrls;
        private System.Windows.Forms.GroupBox gbEnterUrl;
        private System.Windows.Forms.Button btnCheck;
        private System.Windows.Forms.Label lblOrg;
        private System.Windows.Forms.TextBox txtOrgName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblMsg;
    }
#pragma warning restore
}
