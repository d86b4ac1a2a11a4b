using System.Collections.Generic;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.UserControls
{
    partial class ucLabels
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        internal Dictionary<int, DataGridViewRow> _labelUserControlLabels = new Dictionary<int, DataGridViewRow>();
        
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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblLabel = new System.Windows.Forms.Label();
            this.dgLanguages = new System.Windows.Forms.DataGridView();
            this.CLM_Langauge = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CLM_LCID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CLM_displayname = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgLanguages)).BeginInit();
            this.SuspendLayout();
            // 
            // lblLabel
            // 
            this.lblLabel.BackColor = System.Drawing.Color.WhiteSmoke;
            this.lblLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblLabel.Location = new System.Drawing.Point(0, 0);
            this.lblLabel.Name = "lblLabel";
            this.lblLabel.Size = new System.Drawing.Size(480, 23);
            this.lblLabel.TabIndex = 0;
            this.lblLabel.Text = "<LABEL>";
            this.lblLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dgLanguages
            // 
            this.dgLanguages.AllowUserToAddRows = false;
            this.dgLanguages.AllowUserToDeleteRows = false;
            this.dgLanguages.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgLanguages.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.CLM_Langauge,
            this.CLM_LCID,
            this.CLM_displayname});
            this.dgLanguages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgLanguages.Location = new System.Drawing.Point(0, 23);
            this.dgLanguages.Name = "dgLanguages";
            this.dgLanguages.Size = new System.Drawing.Size(480, 114);
            this.dgLanguages.TabIndex = 4;
            this.dgLanguages.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvLanguages_CellEndEdit);
            // 
            // CLM_Langauge
            // 
            this.CLM_Langauge.Frozen = true;
            this.CLM_Langauge.HeaderText = "Language";
            this.CLM_Langauge.Name = "CLM_Langauge";
            this.CLM_Langauge.ReadOnly = true;
            this.CLM_Langauge.Width = 60;
            // 
            // CLM_LCID
            // 
            this.CLM_LCID.HeaderText = "LCID";
            this.CLM_LCID.Name = "CLM_LCID";
            this.CLM_LCID.ReadOnly = true;
            // 
            // CLM_displayname
            // 
            this.CLM_displayname.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.CLM_displayname.HeaderText = "Label";
            this.CLM_displayname.Name = "CLM_displayname";
            // 
            // ucLabels
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgLanguages);
            this.Controls.Add(this.lblLabel);
            this.Name = "ucLabels";
            this.Size = new System.Drawing.Size(480, 137);
            ((System.ComponentModel.ISupportInitialize)(this.dgLanguages)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblLabel;
        private System.Windows.Forms.DataGridView dgLanguages;
        private System.Windows.Forms.DataGridViewTextBoxColumn CLM_Langauge;
        private System.Windows.Forms.DataGridViewTextBoxColumn CLM_LCID;
        private System.Windows.Forms.DataGridViewTextBoxColumn CLM_displayname;
    }
}
