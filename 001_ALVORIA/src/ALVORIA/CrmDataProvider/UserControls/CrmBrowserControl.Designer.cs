using ReusableLibrary.Controls;
namespace ALVORIA.CrmDataProvider.UserControls
{
    partial class CrmBrowserControl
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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CrmBrowserControl));
            this.pnlShowConnection = new System.Windows.Forms.Panel();
            this.chkOption3 = new System.Windows.Forms.CheckBox();
            this.chkOption2 = new System.Windows.Forms.CheckBox();
            this.chkOption1 = new System.Windows.Forms.CheckBox();
            this.tbNavigatedUrl = new System.Windows.Forms.TextBox();
            this.webBrowser = new ExtendedWebBrowser();
            this.pnlConnection = new System.Windows.Forms.Panel();
            this.pnlNavigation = new System.Windows.Forms.Panel();
            this.tbConnectionInfo = new System.Windows.Forms.TextBox();
            this.btnNavigate = new System.Windows.Forms.Button();
            this.btnConnectionRight = new System.Windows.Forms.Button();
            this.btnConnectionLeft = new System.Windows.Forms.Button();
            this.pnlShowConnection.SuspendLayout();
            this.pnlConnection.SuspendLayout();
            this.pnlNavigation.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlShowConnection
            // 
            this.pnlShowConnection.Controls.Add(this.chkOption3);
            this.pnlShowConnection.Controls.Add(this.chkOption2);
            this.pnlShowConnection.Controls.Add(this.chkOption1);
            this.pnlShowConnection.Controls.Add(this.tbNavigatedUrl);
            this.pnlShowConnection.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlShowConnection.Enabled = false;
            this.pnlShowConnection.Location = new System.Drawing.Point(0, 433);
            this.pnlShowConnection.Name = "pnlShowConnection";
            this.pnlShowConnection.Size = new System.Drawing.Size(729, 31);
            this.pnlShowConnection.TabIndex = 0;
            // 
            // chkOption3
            // 
            this.chkOption3.AutoSize = true;
            this.chkOption3.Location = new System.Drawing.Point(563, 8);
            this.chkOption3.Name = "chkOption3";
            this.chkOption3.Size = new System.Drawing.Size(57, 17);
            this.chkOption3.TabIndex = 3;
            this.chkOption3.Text = "Option 3";
            this.chkOption3.UseVisualStyleBackColor = true;
            // 
            // chkOption2
            // 
            this.chkOption2.AutoSize = true;
            this.chkOption2.Location = new System.Drawing.Point(480, 8);
            this.chkOption2.Name = "chkOption2";
            this.chkOption2.Size = new System.Drawing.Size(77, 17);
            this.chkOption2.TabIndex = 2;
            this.chkOption2.Text = "Option 2";
            this.chkOption2.UseVisualStyleBackColor = true;
            // 
            // chkOption1
            // 
            this.chkOption1.AutoSize = true;
            this.chkOption1.Location = new System.Drawing.Point(418, 8);
            this.chkOption1.Name = "chkOption1";
            this.chkOption1.Size = new System.Drawing.Size(56, 17);
            this.chkOption1.TabIndex = 1;
            this.chkOption1.Text = "Option 1";
            this.chkOption1.UseVisualStyleBackColor = true;
            // 
            // tbNavigatedUrl
            // 
            this.tbNavigatedUrl.Location = new System.Drawing.Point(20, 6);
            this.tbNavigatedUrl.Name = "tbNavigatedUrl";
            this.tbNavigatedUrl.Size = new System.Drawing.Size(349, 20);
            this.tbNavigatedUrl.TabIndex = 0;
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(729, 433);
            this.webBrowser.TabIndex = 1;
            this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.WebBrowser_DocumentCompleted);
            this.webBrowser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.WebBrowser_Navigated);
            // 
            // pnlConnection
            // 
            this.pnlConnection.BackColor = System.Drawing.Color.Transparent;
            this.pnlConnection.Controls.Add(this.pnlNavigation);
            this.pnlConnection.Controls.Add(this.btnConnectionRight);
            this.pnlConnection.Controls.Add(this.btnConnectionLeft);
            this.pnlConnection.Location = new System.Drawing.Point(0, 0);
            this.pnlConnection.Name = "pnlConnection";
            this.pnlConnection.Size = new System.Drawing.Size(22, 22);
            this.pnlConnection.TabIndex = 2;
            // 
            // pnlNavigation
            // 
            this.pnlNavigation.Controls.Add(this.tbConnectionInfo);
            this.pnlNavigation.Controls.Add(this.btnNavigate);
            this.pnlNavigation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlNavigation.Location = new System.Drawing.Point(44, 0);
            this.pnlNavigation.Name = "pnlNavigation";
            this.pnlNavigation.Size = new System.Drawing.Size(0, 22);
            this.pnlNavigation.TabIndex = 2;
            // 
            // tbConnectionInfo
            // 
            this.tbConnectionInfo.BackColor = System.Drawing.Color.White;
            this.tbConnectionInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbConnectionInfo.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbConnectionInfo.Location = new System.Drawing.Point(0, 0);
            this.tbConnectionInfo.Name = "tbConnectionInfo";
            this.tbConnectionInfo.Size = new System.Drawing.Size(0, 22);
            this.tbConnectionInfo.TabIndex = 3;
            this.tbConnectionInfo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbConnectionInfo_KeyDown);
            // 
            // btnNavigate
            // 
            this.btnNavigate.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnNavigate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNavigate.ForeColor = System.Drawing.Color.Gray;
            this.btnNavigate.Image = ((System.Drawing.Image)(resources.GetObject("btnNavigate.Image")));
            this.btnNavigate.Location = new System.Drawing.Point(-22, 0);
            this.btnNavigate.Name = "btnNavigate";
            this.btnNavigate.Size = new System.Drawing.Size(22, 22);
            this.btnNavigate.TabIndex = 2;
            this.btnNavigate.UseVisualStyleBackColor = true;
            this.btnNavigate.Click += new System.EventHandler(this.btnNavigate_Click);
            // 
            // btnConnectionRight
            // 
            this.btnConnectionRight.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnConnectionRight.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConnectionRight.ForeColor = System.Drawing.Color.Gray;
            this.btnConnectionRight.Image = ((System.Drawing.Image)(resources.GetObject("btnConnectionRight.Image")));
            this.btnConnectionRight.Location = new System.Drawing.Point(22, 0);
            this.btnConnectionRight.Name = "btnConnectionRight";
            this.btnConnectionRight.Size = new System.Drawing.Size(22, 22);
            this.btnConnectionRight.TabIndex = 1;
            this.btnConnectionRight.UseVisualStyleBackColor = true;
            this.btnConnectionRight.Visible = false;
            this.btnConnectionRight.Click += new System.EventHandler(this.btnHideConnectionInfo_Click);
            // 
            // btnConnectionLeft
            // 
            this.btnConnectionLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnConnectionLeft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConnectionLeft.ForeColor = System.Drawing.Color.Gray;
            this.btnConnectionLeft.Image = ((System.Drawing.Image)(resources.GetObject("btnConnectionLeft.Image")));
            this.btnConnectionLeft.Location = new System.Drawing.Point(0, 0);
            this.btnConnectionLeft.Name = "btnConnectionLeft";
            this.btnConnectionLeft.Size = new System.Drawing.Size(22, 22);
            this.btnConnectionLeft.TabIndex = 0;
            this.btnConnectionLeft.UseVisualStyleBackColor = true;
            this.btnConnectionLeft.Click += new System.EventHandler(this.btnShowConnectionInfo_Click);
            // 
            // CrmBrowserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlConnection);
            this.Controls.Add(this.webBrowser);
            this.Controls.Add(this.pnlShowConnection);
            this.Name = "CrmBrowserControl";
            this.Size = new System.Drawing.Size(729, 464);
            this.pnlShowConnection.ResumeLayout(false);
            this.pnlShowConnection.PerformLayout();
            this.pnlConnection.ResumeLayout(false);
            this.pnlNavigation.ResumeLayout(false);
            this.pnlNavigation.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel pnlShowConnection;
        private ExtendedWebBrowser webBrowser;
        private System.Windows.Forms.TextBox tbNavigatedUrl;
        private System.Windows.Forms.CheckBox chkOption3;
        private System.Windows.Forms.CheckBox chkOption2;
        private System.Windows.Forms.CheckBox chkOption1;
        private System.Windows.Forms.Panel pnlConnection;
        private System.Windows.Forms.Button btnConnectionLeft;
        private System.Windows.Forms.Button btnConnectionRight;
        private System.Windows.Forms.Panel pnlNavigation;
        private System.Windows.Forms.Button btnNavigate;
        private System.Windows.Forms.TextBox tbConnectionInfo;
    }
}
