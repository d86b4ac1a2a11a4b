namespace ALVORIA.CrmDataProvider.Forms
{
    partial class ProfileOptions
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfileOptions));
            this.create_package = new System.Windows.Forms.Panel();
            this.create_group = new System.Windows.Forms.GroupBox();
            this.create_text = new System.Windows.Forms.Label();
            this.create_button = new System.Windows.Forms.Button();
            this.update_package = new System.Windows.Forms.Panel();
            this.update_group = new System.Windows.Forms.GroupBox();
            this.update_text = new System.Windows.Forms.Label();
            this.update_button = new System.Windows.Forms.Button();
            this.skip_package = new System.Windows.Forms.Panel();
            this.skip_group = new System.Windows.Forms.GroupBox();
            this.skip_text = new System.Windows.Forms.Label();
            this.skip_button = new System.Windows.Forms.Button();
            this.cancel_package = new System.Windows.Forms.Panel();
            this.cancel_group = new System.Windows.Forms.GroupBox();
            this.cancel_text = new System.Windows.Forms.Label();
            this.cancel_button = new System.Windows.Forms.Button();
            this.create_package.SuspendLayout();
            this.create_group.SuspendLayout();
            this.update_package.SuspendLayout();
            this.update_group.SuspendLayout();
            this.skip_package.SuspendLayout();
            this.skip_group.SuspendLayout();
            this.cancel_package.SuspendLayout();
            this.cancel_group.SuspendLayout();
            this.SuspendLayout();
            this.create_package.BackColor = System.Drawing.SystemColors.Window;
            this.create_package.Controls.Add(this.create_group);
            this.create_package.Dock = System.Windows.Forms.DockStyle.Top;
            this.create_package.Location = new System.Drawing.Point(0, 0);
            this.create_package.Name = "create_package";
            this.create_package.Size = new System.Drawing.Size(563, 58);
            this.create_package.TabIndex = 3;
            this.create_group.Controls.Add(this.create_text);
            this.create_group.Controls.Add(this.create_button);
            this.create_group.Dock = System.Windows.Forms.DockStyle.Fill;
            this.create_group.Location = new System.Drawing.Point(0, 0);
            this.create_group.Name = "create_group";
            this.create_group.Size = new System.Drawing.Size(563, 58);
            this.create_group.TabIndex = 2;
            this.create_group.TabStop = false;
            this.create_text.AutoSize = true;
            this.create_text.Location = new System.Drawing.Point(100, 24);
            this.create_text.Name = "label1";
            this.create_text.Size = new System.Drawing.Size(295, 13);
            this.create_text.TabIndex = 3;
            this.create_text.Text = "Create Package(s) with existing ALVORIA SharePoint Code (Recommended)";
            this.create_button.Location = new System.Drawing.Point(18, 19);
            this.create_button.Name = "create_button";
            this.create_button.Size = new System.Drawing.Size(75, 23);
            this.create_button.TabIndex = 2;
            this.create_button.Text = " Create";
            this.create_button.UseVisualStyleBackColor = true;
            this.create_button.Click += new System.EventHandler(this.create_button_Click);
            this.update_package.BackColor = System.Drawing.SystemColors.Window;
            this.update_package.Controls.Add(this.update_group);
            this.update_package.Dock = System.Windows.Forms.DockStyle.Top;
            this.update_package.Location = new System.Drawing.Point(0, 58);
            this.update_package.Name = "update_package";
            this.update_package.Size = new System.Drawing.Size(563, 58);
            this.update_package.TabIndex = 4;
            this.update_group.Controls.Add(this.update_text);
            this.update_group.Controls.Add(this.update_button);
            this.update_group.Dock = System.Windows.Forms.DockStyle.Fill;
            this.update_group.Location = new System.Drawing.Point(0, 0);
            this.update_group.Name = "update_group";
            this.update_group.Size = new System.Drawing.Size(563, 58);
            this.update_group.TabIndex = 2;
            this.update_group.TabStop = false;
            this.update_text.AutoSize = true;
            this.update_text.Location = new System.Drawing.Point(100, 24);
            this.update_text.Name = "update_text";
            this.update_text.Size = new System.Drawing.Size(223, 13);
            this.update_text.TabIndex = 3;
            this.update_text.Text = "Update ALVORIA profile based solution package(s) with existing ALVORIA SharePoint Code";
            this.update_button.Location = new System.Drawing.Point(18, 19);
            this.update_button.Name = "update_button";
            this.update_button.Size = new System.Drawing.Size(75, 23);
            this.update_button.TabIndex = 2;
            this.update_button.Text = " Update";
            this.update_button.UseVisualStyleBackColor = true;
            this.update_button.Click += new System.EventHandler(this.update_button_Click);
            this.skip_package.BackColor = System.Drawing.SystemColors.Window;
            this.skip_package.Controls.Add(this.skip_group);
            this.skip_package.Dock = System.Windows.Forms.DockStyle.Top;
            this.skip_package.Location = new System.Drawing.Point(0, 116);
            this.skip_package.Name = "skip_package";
            this.skip_package.Size = new System.Drawing.Size(563, 58);
            this.skip_package.TabIndex = 5;
            this.skip_group.Controls.Add(this.skip_text);
            this.skip_group.Controls.Add(this.skip_button);
            this.skip_group.Dock = System.Windows.Forms.DockStyle.Fill;
            this.skip_group.Location = new System.Drawing.Point(0, 0);
            this.skip_group.Name = "skip_group";
            this.skip_group.Size = new System.Drawing.Size(563, 58);
            this.skip_group.TabIndex = 2;
            this.skip_group.TabStop = false;
            this.skip_text.AutoSize = true;
            this.skip_text.Location = new System.Drawing.Point(100, 24);
            this.skip_text.Name = "skip_text";
            this.skip_text.Size = new System.Drawing.Size(388, 13);
            this.skip_text.TabIndex = 3;
            this.skip_text.Text = "Do not create the script. Jump to next method (Not recommended for all other users" +
    ")";
            this.skip_button.Location = new System.Drawing.Point(18, 19);
            this.skip_button.Name = "skip_button";
            this.skip_button.Size = new System.Drawing.Size(75, 23);
            this.skip_button.TabIndex = 2;
            this.skip_button.Text = "Skip";
            this.skip_button.UseVisualStyleBackColor = true;
            this.skip_button.Click += new System.EventHandler(this.skip_button_Click);
            this.cancel_package.BackColor = System.Drawing.SystemColors.Window;
            this.cancel_package.Controls.Add(this.cancel_group);
            this.cancel_package.Dock = System.Windows.Forms.DockStyle.Top;
            this.cancel_package.Location = new System.Drawing.Point(0, 174);
            this.cancel_package.Name = "cancel_package";
            this.cancel_package.Size = new System.Drawing.Size(563, 58);
            this.cancel_package.TabIndex = 6;
            this.cancel_group.Controls.Add(this.cancel_text);
            this.cancel_group.Controls.Add(this.cancel_button);
            this.cancel_group.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cancel_group.Location = new System.Drawing.Point(0, 0);
            this.cancel_group.Name = "cancel_group";
            this.cancel_group.Size = new System.Drawing.Size(563, 58);
            this.cancel_group.TabIndex = 2;
            this.cancel_group.TabStop = false;
            this.cancel_text.AutoSize = true;
            this.cancel_text.Location = new System.Drawing.Point(100, 24);
            this.cancel_text.Name = "cancel_text";
            this.cancel_text.Size = new System.Drawing.Size(232, 13);
            this.cancel_text.TabIndex = 3;
            this.cancel_text.Text = "Cancel Operation and Do nothing. Exit from script";
            this.cancel_button.Location = new System.Drawing.Point(18, 19);
            this.cancel_button.Name = "cancel_button";
            this.cancel_button.Size = new System.Drawing.Size(75, 23);
            this.cancel_button.TabIndex = 2;
            this.cancel_button.Text = "Cancel";
            this.cancel_button.UseVisualStyleBackColor = true;
            this.cancel_button.Click += new System.EventHandler(this.cancel_button_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(563, 233);
            this.Controls.Add(this.cancel_package);
            this.Controls.Add(this.skip_package);
            this.Controls.Add(this.update_package);
            this.Controls.Add(this.create_package);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ProfileOptions";
            this.Text = "ProfileOptions";
            this.create_package.ResumeLayout(false);
            this.create_group.ResumeLayout(false);
            this.create_group.PerformLayout();
            this.update_package.ResumeLayout(false);
            this.update_group.ResumeLayout(false);
            this.update_group.PerformLayout();
            this.skip_package.ResumeLayout(false);
            this.skip_group.ResumeLayout(false);
            this.skip_group.PerformLayout();
            this.cancel_package.ResumeLayout(false);
            this.cancel_group.ResumeLayout(false);
            this.cancel_group.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel create_package;
        private System.Windows.Forms.GroupBox create_group;
        private System.Windows.Forms.Label create_text;
        private System.Windows.Forms.Button create_button;
        private System.Windows.Forms.Panel update_package;
        private System.Windows.Forms.GroupBox update_group;
        private System.Windows.Forms.Label update_text;
        private System.Windows.Forms.Button update_button;
        private System.Windows.Forms.Panel skip_package;
        private System.Windows.Forms.GroupBox skip_group;
        private System.Windows.Forms.Label skip_text;
        private System.Windows.Forms.Button skip_button;
        private System.Windows.Forms.Panel cancel_package;
        private System.Windows.Forms.GroupBox cancel_group;
        private System.Windows.Forms.Label cancel_text;
        private System.Windows.Forms.Button cancel_button;
    }
}
