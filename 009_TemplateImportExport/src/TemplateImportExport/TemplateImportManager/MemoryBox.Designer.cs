using System;
using System.Drawing;
using System.Windows.Forms;

namespace TemplateImportExport.TemplateImportManager
{
    partial class MemoryBox
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Button btYes;
        private Button btNo;
        private Button btNewWithSameName;
        private CheckBox checkBox_All;
        private RichTextBox richTextBox1;
        private TextBox tb_renameTemplateField;
        private Label lbl_renameTemplateFieldDescription;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MemoryBox));
            this.btYes = new System.Windows.Forms.Button();
            this.btNo = new System.Windows.Forms.Button();
            this.btNewWithSameName = new System.Windows.Forms.Button();
            this.checkBox_All = new System.Windows.Forms.CheckBox();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.tb_renameTemplateField = new System.Windows.Forms.TextBox();
            this.lbl_renameTemplateFieldDescription = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btYes
            // 
            this.btYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btYes.Location = new System.Drawing.Point(12, 121);
            this.btYes.Name = "btYes";
            this.btYes.Size = new System.Drawing.Size(75, 23);
            this.btYes.TabIndex = 0;
            this.btYes.Text = "Overwrite";
            this.btYes.UseVisualStyleBackColor = true;
            this.btYes.Click += new System.EventHandler(this.btYes_Click);
            // 
            // btNo
            // 
            this.btNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btNo.Location = new System.Drawing.Point(147, 122);
            this.btNo.Name = "btNo";
            this.btNo.Size = new System.Drawing.Size(75, 23);
            this.btNo.TabIndex = 2;
            this.btNo.Text = "Skip";
            this.btNo.UseVisualStyleBackColor = true;
            this.btNo.Click += new System.EventHandler(this.btNo_Click);
            // 
            // btNewWithSameName
            // 
            this.btNewWithSameName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btNewWithSameName.Location = new System.Drawing.Point(264, 122);
            this.btNewWithSameName.Name = "btNewWithSameName";
            this.btNewWithSameName.Size = new System.Drawing.Size(139, 23);
            this.btNewWithSameName.TabIndex = 9;
            this.btNewWithSameName.Text = "Create with new Name";
            this.btNewWithSameName.UseVisualStyleBackColor = true;
            this.btNewWithSameName.Click += new System.EventHandler(this.btNewWithSameName_Click);
            // 
            // checkBox_All
            // 
            this.checkBox_All.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBox_All.AutoSize = true;
            this.checkBox_All.Location = new System.Drawing.Point(12, 98);
            this.checkBox_All.Name = "checkBox_All";
            this.checkBox_All.Size = new System.Drawing.Size(97, 17);
            this.checkBox_All.TabIndex = 11;
            this.checkBox_All.Text = "For all Conflicts";
            this.checkBox_All.UseVisualStyleBackColor = true;
            this.checkBox_All.CheckedChanged += new System.EventHandler(this.checkBox_All_CheckedChanged);
            // 
            // richTextBox1
            // 
            this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox1.BackColor = System.Drawing.Color.White;
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox1.Location = new System.Drawing.Point(12, 12);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(383, 52);
            this.richTextBox1.TabIndex = 12;
            this.richTextBox1.Text = "";
            // 
            // tb_renameTemplateField
            // 
            this.tb_renameTemplateField.Location = new System.Drawing.Point(112, 70);
            this.tb_renameTemplateField.Name = "tb_renameTemplateField";
            this.tb_renameTemplateField.Size = new System.Drawing.Size(254, 20);
            this.tb_renameTemplateField.TabIndex = 13;
            this.tb_renameTemplateField.Visible = false;
            this.tb_renameTemplateField.TextChanged += new System.EventHandler(this.tb_renameTemplateField_TextChanged);
            // 
            // lbl_renameTemplateFieldDescription
            // 
            this.lbl_renameTemplateFieldDescription.AutoSize = true;
            this.lbl_renameTemplateFieldDescription.Location = new System.Drawing.Point(9, 73);
            this.lbl_renameTemplateFieldDescription.Name = "lbl_renameTemplateFieldDescription";
            this.lbl_renameTemplateFieldDescription.Size = new System.Drawing.Size(97, 13);
            this.lbl_renameTemplateFieldDescription.TabIndex = 14;
            this.lbl_renameTemplateFieldDescription.Text = "Rename Template:";
            this.lbl_renameTemplateFieldDescription.Visible = false;
            // 
            // MemoryBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(415, 157);
            this.Controls.Add(this.lbl_renameTemplateFieldDescription);
            this.Controls.Add(this.tb_renameTemplateField);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.checkBox_All);
            this.Controls.Add(this.btNewWithSameName);
            this.Controls.Add(this.btNo);
            this.Controls.Add(this.btYes);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(372, 153);
            this.Name = "MemoryBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MemoryBox";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.MemoryBox_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
