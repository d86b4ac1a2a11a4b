using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.UserControls
{
    partial class ucIcon
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code


        private System.ComponentModel.ComponentResourceManager ucIconComponentRM = new System.ComponentModel.ComponentResourceManager(typeof(ucIcon));
        private Dictionary<string, ALVORIA.CrmDataProvider.Helper.ComboBoxItem> _webResourceComboBoxitems = new Dictionary<string, ALVORIA.CrmDataProvider.Helper.ComboBoxItem>();

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucIcon));
            this.pUserControl = new System.Windows.Forms.Panel();
            this.pValue = new System.Windows.Forms.Panel();
            this.cbValue = new System.Windows.Forms.ComboBox();
            this.plPublish = new System.Windows.Forms.Panel();
            this.btnReset = new System.Windows.Forms.Button();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.pbDefault = new System.Windows.Forms.PictureBox();
            this.lblResourceType = new System.Windows.Forms.Label();
            this.pUserControl.SuspendLayout();
            this.pValue.SuspendLayout();
            this.plPublish.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbDefault)).BeginInit();
            this.SuspendLayout();
            // 
            // pUserControl
            // 
            this.pUserControl.Controls.Add(this.pValue);
            this.pUserControl.Controls.Add(this.plPublish);
            this.pUserControl.Controls.Add(this.pbDefault);
            this.pUserControl.Controls.Add(this.lblResourceType);
            this.pUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pUserControl.Location = new System.Drawing.Point(0, 0);
            this.pUserControl.Name = "pUserControl";
            this.pUserControl.Size = new System.Drawing.Size(591, 57);
            this.pUserControl.TabIndex = 1;
            // 
            // pValue
            // 
            this.pValue.Controls.Add(this.cbValue);
            this.pValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pValue.Location = new System.Drawing.Point(87, 0);
            this.pValue.Name = "pValue";
            this.pValue.Padding = new System.Windows.Forms.Padding(5, 17, 5, 5);
            this.pValue.Size = new System.Drawing.Size(377, 57);
            this.pValue.TabIndex = 5;
            // 
            // cbValue
            // 
            this.cbValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbValue.FormattingEnabled = true;
            this.cbValue.Location = new System.Drawing.Point(5, 17);
            this.cbValue.Name = "cbValue";
            this.cbValue.Size = new System.Drawing.Size(367, 21);
            this.cbValue.TabIndex = 0;
            this.cbValue.SelectedIndexChanged += new System.EventHandler(cbValue_SelectedIndexChanged);
            // 
            // plPublish
            // 
            this.plPublish.Controls.Add(this.btnReset);
            this.plPublish.Controls.Add(this.btnRefresh);
            this.plPublish.Dock = System.Windows.Forms.DockStyle.Right;
            this.plPublish.Location = new System.Drawing.Point(464, 0);
            this.plPublish.Name = "plPublish";
            this.plPublish.Size = new System.Drawing.Size(127, 57);
            this.plPublish.TabIndex = 4;
            // 
            // btnReset
            // 
            this.btnReset.Location = new System.Drawing.Point(38, 16);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(75, 23);
            this.btnReset.TabIndex = 5;
            this.btnReset.Text = "Reset";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Image = ((System.Drawing.Image)(resources.GetObject("btnRefresh.Image")));
            this.btnRefresh.Location = new System.Drawing.Point(1, 16);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(26, 23);
            this.btnRefresh.TabIndex = 4;
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.button2_Click);
            // 
            // pbDefault
            // 
            this.pbDefault.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbDefault.BackgroundImage")));
            this.pbDefault.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pbDefault.Dock = System.Windows.Forms.DockStyle.Left;
            this.pbDefault.Location = new System.Drawing.Point(36, 0);
            this.pbDefault.Name = "pbDefault";
            this.pbDefault.Size = new System.Drawing.Size(51, 57);
            this.pbDefault.TabIndex = 1;
            this.pbDefault.TabStop = false;
            // 
            // lblResourceType
            // 
            this.lblResourceType.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblResourceType.Location = new System.Drawing.Point(0, 0);
            this.lblResourceType.Name = "lblResourceType";
            this.lblResourceType.Size = new System.Drawing.Size(36, 57);
            this.lblResourceType.TabIndex = 0;
            this.lblResourceType.Text = "<TEXT>";
            this.lblResourceType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ucIcon
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pUserControl);
            this.Name = "ucIcon";
            this.Size = new System.Drawing.Size(591, 57);
            this.pUserControl.ResumeLayout(false);
            this.pValue.ResumeLayout(false);
            this.plPublish.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbDefault)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pUserControl;
        private System.Windows.Forms.PictureBox pbDefault;
        private System.Windows.Forms.Label lblResourceType;
        private System.Windows.Forms.Panel pValue;
        private System.Windows.Forms.ComboBox cbValue;
        private System.Windows.Forms.Panel plPublish;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.Button btnReset;
    }
}
