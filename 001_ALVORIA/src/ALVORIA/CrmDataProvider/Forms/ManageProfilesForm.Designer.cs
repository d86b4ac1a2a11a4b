namespace ALVORIA.CrmDataProvider.Forms
{
    partial class ManageProfilesForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel header_panel;
        private System.Windows.Forms.Panel footer_panel;
        private System.Windows.Forms.Panel profiles_panel;
        private System.Windows.Forms.ListBox profiles_listbox;
        private System.Windows.Forms.Button delete_button;
        private System.Windows.Forms.Button edit_button;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button rename_button;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageProfilesForm));
            this.header_panel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.footer_panel = new System.Windows.Forms.Panel();
            this.rename_button = new System.Windows.Forms.Button();
            this.edit_button = new System.Windows.Forms.Button();
            this.delete_button = new System.Windows.Forms.Button();
            this.profiles_panel = new System.Windows.Forms.Panel();
            this.profiles_listbox = new System.Windows.Forms.ListBox();
            this.header_panel.SuspendLayout();
            this.footer_panel.SuspendLayout();
            this.profiles_panel.SuspendLayout();
            this.SuspendLayout();
            this.header_panel.Controls.Add(this.label1);
            this.header_panel.Dock = System.Windows.Forms.DockStyle.Top;
            this.header_panel.Location = new System.Drawing.Point(0, 0);
            this.header_panel.Name = "header_panel";
            this.header_panel.Size = new System.Drawing.Size(304, 38);
            this.header_panel.TabIndex = 0;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.label1.Size = new System.Drawing.Size(304, 38);
            this.label1.TabIndex = 0;
            this.label1.Text = "You can edit profile information here";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.footer_panel.Controls.Add(this.rename_button);
            this.footer_panel.Controls.Add(this.edit_button);
            this.footer_panel.Controls.Add(this.delete_button);
            this.footer_panel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.footer_panel.Location = new System.Drawing.Point(0, 244);
            this.footer_panel.Name = "footer_panel";
            this.footer_panel.Size = new System.Drawing.Size(304, 38);
            this.footer_panel.TabIndex = 1;
            this.rename_button.Location = new System.Drawing.Point(93, 6);
            this.rename_button.Name = "rename_button";
            this.rename_button.Size = new System.Drawing.Size(75, 23);
            this.rename_button.TabIndex = 2;
            this.rename_button.Text = "Rename";
            this.rename_button.UseVisualStyleBackColor = true;
            this.rename_button.Click += new System.EventHandler(this.rename_button_Click);
            this.edit_button.Location = new System.Drawing.Point(12, 6);
            this.edit_button.Name = "edit_button";
            this.edit_button.Size = new System.Drawing.Size(75, 23);
            this.edit_button.TabIndex = 1;
            this.edit_button.Text = "Edit";
            this.edit_button.UseVisualStyleBackColor = true;
            this.edit_button.Click += new System.EventHandler(this.edit_button_Click);
            this.delete_button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.delete_button.Location = new System.Drawing.Point(224, 6);
            this.delete_button.Name = "delete_button";
            this.delete_button.Size = new System.Drawing.Size(75, 23);
            this.delete_button.TabIndex = 0;
            this.delete_button.Text = "Delete";
            this.delete_button.UseVisualStyleBackColor = true;
            this.delete_button.Click += new System.EventHandler(this.delete_button_Click);
            this.profiles_panel.Controls.Add(this.profiles_listbox);
            this.profiles_panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.profiles_panel.Location = new System.Drawing.Point(0, 38);
            this.profiles_panel.Name = "profiles_panel";
            this.profiles_panel.Padding = new System.Windows.Forms.Padding(5);
            this.profiles_panel.Size = new System.Drawing.Size(304, 206);
            this.profiles_panel.TabIndex = 2;
            this.profiles_listbox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.profiles_listbox.FormattingEnabled = true;
            this.profiles_listbox.Location = new System.Drawing.Point(5, 5);
            this.profiles_listbox.Name = "profiles_listbox";
            this.profiles_listbox.Size = new System.Drawing.Size(294, 196);
            this.profiles_listbox.TabIndex = 0;
            this.profiles_listbox.DoubleClick += new System.EventHandler(this.listbox_DoubleClick);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(304, 282);
            this.Controls.Add(this.profiles_panel);
            this.Controls.Add(this.footer_panel);
            this.Controls.Add(this.header_panel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ManageProfilesForm";
            this.Text = "Registry Editor";
            this.TopMost = true;
            this.header_panel.ResumeLayout(false);
            this.footer_panel.ResumeLayout(false);
            this.profiles_panel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
