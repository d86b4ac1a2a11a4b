namespace ALVORIA.CrmDataProvider.UserControls
{
  partial class ucLicenseEditor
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
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucLicenseEditor));
      this.pnlTitle = new System.Windows.Forms.Panel();
      this.lblTop = new System.Windows.Forms.Label();
      this.pnlbottom = new System.Windows.Forms.Panel();
      this.btnOK = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.lblCounter = new System.Windows.Forms.Label();
      this.pnlMainContent = new System.Windows.Forms.Panel();
      this.pnlbottom2 = new System.Windows.Forms.Panel();
      this.splitContainer2 = new System.Windows.Forms.SplitContainer();
      this.grboxAD = new System.Windows.Forms.GroupBox();
      this.lstADDeviceObjects = new System.Windows.Forms.ListView();
      this.ColumnHeader = new System.Windows.Forms.ColumnHeader();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.SupressedDevicesImageList = new System.Windows.Forms.ImageList(this.components);
      this.grboxOwnUsers = new System.Windows.Forms.GroupBox();
      this.Panel1 = new System.Windows.Forms.Panel();
      this.lstOwnUsers = new System.Windows.Forms.ListView();
      this.ColumnHeader3 = new System.Windows.Forms.ColumnHeader();
      this.Panel6 = new System.Windows.Forms.Panel();
      this.txtUserName = new System.Windows.Forms.TextBox();
      this.Panel7 = new System.Windows.Forms.Panel();
      this.Button1 = new System.Windows.Forms.Button();
      this.Label2 = new System.Windows.Forms.Label();
      this.pnltop2 = new System.Windows.Forms.Panel();
      this.Panel3 = new System.Windows.Forms.Panel();
      this.Panel5 = new System.Windows.Forms.Panel();
      this.Label5 = new System.Windows.Forms.Label();
      this.Panel4 = new System.Windows.Forms.Panel();
      this.txtServerName = new System.Windows.Forms.TextBox();
      this.Panel2 = new System.Windows.Forms.Panel();
      this.Label1 = new System.Windows.Forms.Label();
      this.Panel8 = new System.Windows.Forms.Panel();
      this.cmbDomain = new System.Windows.Forms.ComboBox();
      this.Panel10 = new System.Windows.Forms.Panel();
      this.btnReload = new System.Windows.Forms.Button();
      this.pnlTitle.SuspendLayout();
      this.pnlbottom.SuspendLayout();
      this.pnlMainContent.SuspendLayout();
      this.splitContainer2.Panel1.SuspendLayout();
      this.splitContainer2.Panel2.SuspendLayout();
      this.splitContainer2.SuspendLayout();
      this.grboxAD.SuspendLayout();
      this.grboxOwnUsers.SuspendLayout();
      this.Panel1.SuspendLayout();
      this.Panel6.SuspendLayout();
      this.Panel7.SuspendLayout();
      this.pnltop2.SuspendLayout();
      this.Panel3.SuspendLayout();
      this.Panel5.SuspendLayout();
      this.Panel4.SuspendLayout();
      this.Panel2.SuspendLayout();
      this.Panel8.SuspendLayout();
      this.Panel10.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnlTitle
      // 
      this.pnlTitle.BackColor = System.Drawing.Color.Transparent;
      this.pnlTitle.Controls.Add(this.lblTop);
      this.pnlTitle.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlTitle.Location = new System.Drawing.Point(0, 0);
      this.pnlTitle.Name = "pnlTitle";
      this.pnlTitle.Padding = new System.Windows.Forms.Padding(5, 3, 5, 3);
      this.pnlTitle.Size = new System.Drawing.Size(417, 41);
      this.pnlTitle.TabIndex = 0;
      // 
      // lblTop
      // 
      this.lblTop.Dock = System.Windows.Forms.DockStyle.Left;
      this.lblTop.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblTop.Location = new System.Drawing.Point(5, 3);
      this.lblTop.Name = "lblTop";
      this.lblTop.Size = new System.Drawing.Size(404, 35);
      this.lblTop.TabIndex = 0;
      this.lblTop.Text = "Lizenzberechtigte";
      this.lblTop.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // pnlbottom
      // 
      this.pnlbottom.BackColor = System.Drawing.Color.Transparent;
      this.pnlbottom.Controls.Add(this.btnOK);
      this.pnlbottom.Controls.Add(this.btnCancel);
      this.pnlbottom.Controls.Add(this.lblCounter);
      this.pnlbottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.pnlbottom.Location = new System.Drawing.Point(0, 529);
      this.pnlbottom.Name = "pnlbottom";
      this.pnlbottom.Padding = new System.Windows.Forms.Padding(5, 4, 3, 4);
      this.pnlbottom.Size = new System.Drawing.Size(417, 27);
      this.pnlbottom.TabIndex = 1;
      // 
      // btnOK
      // 
      this.btnOK.Dock = System.Windows.Forms.DockStyle.Right;
      this.btnOK.Location = new System.Drawing.Point(264, 4);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(75, 19);
      this.btnOK.TabIndex = 3;
      this.btnOK.Text = "Speichern";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
      this.btnCancel.Location = new System.Drawing.Point(339, 4);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 19);
      this.btnCancel.TabIndex = 2;
      this.btnCancel.Text = "Abbrechen";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // lblCounter
      // 
      this.lblCounter.Dock = System.Windows.Forms.DockStyle.Left;
      this.lblCounter.ForeColor = System.Drawing.Color.Green;
      this.lblCounter.Location = new System.Drawing.Point(5, 4);
      this.lblCounter.Name = "lblCounter";
      this.lblCounter.Size = new System.Drawing.Size(158, 19);
      this.lblCounter.TabIndex = 1;
      this.lblCounter.Text = "42 Lizenzen Verwendet";
      this.lblCounter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.lblCounter.Visible = false;
      // 
      // pnlMainContent
      // 
      this.pnlMainContent.BackColor = System.Drawing.Color.Transparent;
      this.pnlMainContent.Controls.Add(this.splitContainer2);
      this.pnlMainContent.Controls.Add(this.pnlbottom2);
      this.pnlMainContent.Controls.Add(this.pnltop2);
      this.pnlMainContent.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlMainContent.Location = new System.Drawing.Point(0, 41);
      this.pnlMainContent.Name = "pnlMainContent";
      this.pnlMainContent.Padding = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.pnlMainContent.Size = new System.Drawing.Size(417, 488);
      this.pnlMainContent.TabIndex = 2;
      // 
      // pnlbottom2
      // 
      this.pnlbottom2.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlbottom2.Location = new System.Drawing.Point(2, 29);
      this.pnlbottom2.Name = "pnlbottom2";
      this.pnlbottom2.Size = new System.Drawing.Size(413, 14);
      this.pnlbottom2.TabIndex = 1;
      // 
      // splitContainer2
      // 
      this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer2.Location = new System.Drawing.Point(2, 43);
      this.splitContainer2.Name = "splitContainer2";
      this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // splitContainer2.Panel1
      // 
      this.splitContainer2.Panel1.Controls.Add(this.grboxAD);
      // 
      // splitContainer2.Panel2
      // 
      this.splitContainer2.Panel2.Controls.Add(this.grboxOwnUsers);
      this.splitContainer2.Size = new System.Drawing.Size(413, 425);
      this.splitContainer2.SplitterDistance = 214;
      this.splitContainer2.SplitterWidth = 6;
      this.splitContainer2.TabIndex = 5;
      // 
      // grboxAD
      // 
      this.grboxAD.Controls.Add(this.lstADDeviceObjects);
      this.grboxAD.Dock = System.Windows.Forms.DockStyle.Fill;
      this.grboxAD.Location = new System.Drawing.Point(0, 0);
      this.grboxAD.Name = "grboxAD";
      this.grboxAD.Size = new System.Drawing.Size(413, 214);
      this.grboxAD.TabIndex = 5;
      this.grboxAD.TabStop = false;
      this.grboxAD.Text = "Objekte im aktuellen Active Directory";
      // 
      // lstADDeviceObjects
      // 
      this.lstADDeviceObjects.CheckBoxes = true;
      this.lstADDeviceObjects.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColumnHeader,
            this.columnHeader2});
      this.lstADDeviceObjects.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lstADDeviceObjects.HideSelection = false;
      this.lstADDeviceObjects.LargeImageList = this.SupressedDevicesImageList;
      this.lstADDeviceObjects.Location = new System.Drawing.Point(3, 16);
      this.lstADDeviceObjects.MultiSelect = false;
      this.lstADDeviceObjects.Name = "lstADDeviceObjects";
      this.lstADDeviceObjects.Size = new System.Drawing.Size(407, 195);
      this.lstADDeviceObjects.SmallImageList = this.SupressedDevicesImageList;
      this.lstADDeviceObjects.TabIndex = 2;
      this.lstADDeviceObjects.UseCompatibleStateImageBehavior = false;
      this.lstADDeviceObjects.View = System.Windows.Forms.View.Details;
      // 
      // ColumnHeader
      // 
      this.ColumnHeader.Text = "DEVICE NAME";
      this.ColumnHeader.Width = 203;
      // 
      // columnHeader2
      // 
      this.columnHeader2.Text = "Gruppe";
      this.columnHeader2.Width = 178;
      // 
      // SupressedDevicesImageList
      // 
      this.SupressedDevicesImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SupressedDevicesImageList.ImageStream")));
      this.SupressedDevicesImageList.TransparentColor = System.Drawing.Color.Transparent;
      this.SupressedDevicesImageList.Images.SetKeyName(0, "SIDNotes40.png");
      this.SupressedDevicesImageList.Images.SetKeyName(1, "disablecontactdevice.png");
      // 
      // grboxOwnUsers
      // 
      this.grboxOwnUsers.Controls.Add(this.Panel1);
      this.grboxOwnUsers.Dock = System.Windows.Forms.DockStyle.Fill;
      this.grboxOwnUsers.Location = new System.Drawing.Point(0, 0);
      this.grboxOwnUsers.Name = "grboxOwnUsers";
      this.grboxOwnUsers.Size = new System.Drawing.Size(413, 205);
      this.grboxOwnUsers.TabIndex = 4;
      this.grboxOwnUsers.TabStop = false;
      this.grboxOwnUsers.Text = "Benutzerdefinierte Objecte";
      // 
      // Panel1
      // 
      this.Panel1.Controls.Add(this.lstOwnUsers);
      this.Panel1.Controls.Add(this.Panel6);
      this.Panel1.Controls.Add(this.Panel7);
      this.Panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Panel1.Location = new System.Drawing.Point(3, 16);
      this.Panel1.Name = "Panel1";
      this.Panel1.Size = new System.Drawing.Size(407, 186);
      this.Panel1.TabIndex = 2;
      // 
      // lstOwnUsers
      // 
      this.lstOwnUsers.CheckBoxes = true;
      this.lstOwnUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColumnHeader3});
      this.lstOwnUsers.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lstOwnUsers.FullRowSelect = true;
      this.lstOwnUsers.HideSelection = false;
      this.lstOwnUsers.LargeImageList = this.SupressedDevicesImageList;
      this.lstOwnUsers.Location = new System.Drawing.Point(0, 32);
      this.lstOwnUsers.MultiSelect = false;
      this.lstOwnUsers.Name = "lstOwnUsers";
      this.lstOwnUsers.Size = new System.Drawing.Size(407, 154);
      this.lstOwnUsers.SmallImageList = this.SupressedDevicesImageList;
      this.lstOwnUsers.TabIndex = 5;
      this.lstOwnUsers.UseCompatibleStateImageBehavior = false;
      this.lstOwnUsers.View = System.Windows.Forms.View.Details;
      // 
      // ColumnHeader3
      // 
      this.ColumnHeader3.Text = "DEVICE NAME";
      this.ColumnHeader3.Width = 386;
      // 
      // Panel6
      // 
      this.Panel6.Controls.Add(this.txtUserName);
      this.Panel6.Controls.Add(this.Panel7);
      this.Panel6.Controls.Add(this.Label2);
      this.Panel6.Dock = System.Windows.Forms.DockStyle.Top;
      this.Panel6.Location = new System.Drawing.Point(0, 6);
      this.Panel6.Name = "Panel6";
      this.Panel6.Padding = new System.Windows.Forms.Padding(5, 3, 3, 3);
      this.Panel6.Size = new System.Drawing.Size(407, 26);
      this.Panel6.TabIndex = 2;
      // 
      // txtUserName
      // 
      this.txtUserName.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtUserName.Location = new System.Drawing.Point(79, 3);
      this.txtUserName.Name = "txtUserName";
      this.txtUserName.Size = new System.Drawing.Size(300, 20);
      this.txtUserName.TabIndex = 4;
      // 
      // Panel7
      // 
      this.Panel7.Controls.Add(this.Button1);
      this.Panel7.Dock = System.Windows.Forms.DockStyle.Right;
      this.Panel7.Location = new System.Drawing.Point(379, 3);
      this.Panel7.Name = "Panel7";
      this.Panel7.Size = new System.Drawing.Size(25, 20);
      this.Panel7.TabIndex = 2;
      // 
      // Button1
      // 
      this.Button1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Button1.Location = new System.Drawing.Point(0, 0);
      this.Button1.Name = "Button1";
      this.Button1.Size = new System.Drawing.Size(25, 20);
      this.Button1.TabIndex = 0;
      this.Button1.Text = "Add";
      this.Button1.UseVisualStyleBackColor = true;
      this.Button1.Click += new System.EventHandler(this.btnAddUser_Click);
      // 
      // Label2
      // 
      this.Label2.Dock = System.Windows.Forms.DockStyle.Left;
      this.Label2.Location = new System.Drawing.Point(5, 3);
      this.Label2.Name = "Label2";
      this.Label2.Size = new System.Drawing.Size(74, 20);
      this.Label2.TabIndex = 0;
      this.Label2.Text = "Name\t";
      this.Label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // pnltop2
      // 
      this.pnltop2.Controls.Add(this.Panel3);
      this.pnltop2.Controls.Add(this.Panel8);
      this.pnltop2.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnltop2.Location = new System.Drawing.Point(2, 0);
      this.pnltop2.Name = "pnltop2";
      this.pnltop2.Size = new System.Drawing.Size(413, 29);
      this.pnltop2.TabIndex = 0;
      // 
      // Panel3
      // 
      this.Panel3.Controls.Add(this.Panel5);
      this.Panel3.Controls.Add(this.Panel2);
      this.Panel3.Controls.Add(this.Label1);
      this.Panel3.Dock = System.Windows.Forms.DockStyle.Top;
      this.Panel3.Location = new System.Drawing.Point(0, 26);
      this.Panel3.Name = "Panel3";
      this.Panel3.Padding = new System.Windows.Forms.Padding(5, 3, 3, 3);
      this.Panel3.Size = new System.Drawing.Size(413, 26);
      this.Panel3.TabIndex = 1;
      // 
      // Panel5
      // 
      this.Panel5.Controls.Add(this.Panel4);
      this.Panel5.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Panel5.Location = new System.Drawing.Point(5, 3);
      this.Panel5.Name = "Panel5";
      this.Panel5.Padding = new System.Windows.Forms.Padding(5, 3, 3, 3);
      this.Panel5.Size = new System.Drawing.Size(380, 20);
      this.Panel5.TabIndex = 1;
      // 
      // Label5
      // 
      this.Label5.Dock = System.Windows.Forms.DockStyle.Left;
      this.Label5.Location = new System.Drawing.Point(5, 3);
      this.Label5.Name = "Label5";
      this.Label5.Size = new System.Drawing.Size(74, 20);
      this.Label5.TabIndex = 0;
      this.Label5.Text = "Name";
      this.Label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // Panel4
      // 
      this.Panel4.Controls.Add(this.txtServerName);
      this.Panel4.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Panel4.Location = new System.Drawing.Point(79, 3);
      this.Panel4.Name = "Panel4";
      this.Panel4.Size = new System.Drawing.Size(296, 20);
      this.Panel4.TabIndex = 2;
      // 
      // txtServerName
      // 
      this.txtServerName.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtServerName.Location = new System.Drawing.Point(0, 0);
      this.txtServerName.Name = "txtServerName";
      this.txtServerName.Size = new System.Drawing.Size(296, 20);
      this.txtServerName.TabIndex = 1;
      // 
      // Panel2
      // 
      this.Panel2.Controls.Add(this.Panel10);
      this.Panel2.Dock = System.Windows.Forms.DockStyle.Right;
      this.Panel2.Location = new System.Drawing.Point(379, 3);
      this.Panel2.Name = "Panel2";
      this.Panel2.Size = new System.Drawing.Size(25, 20);
      this.Panel2.TabIndex = 1;
      this.Panel2.Visible = false;
      // 
      // Label1
      // 
      this.Label1.Dock = System.Windows.Forms.DockStyle.Left;
      this.Label1.Location = new System.Drawing.Point(5, 3);
      this.Label1.Name = "Label1";
      this.Label1.Size = new System.Drawing.Size(74, 20);
      this.Label1.TabIndex = 0;
      this.Label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // Panel8
      // 
      this.Panel8.Controls.Add(this.cmbDomain);
      this.Panel8.Controls.Add(this.Label5);
      this.Panel8.Dock = System.Windows.Forms.DockStyle.Top;
      this.Panel8.Location = new System.Drawing.Point(0, 0);
      this.Panel8.Name = "Panel8";
      this.Panel8.Padding = new System.Windows.Forms.Padding(5, 3, 3, 3);
      this.Panel8.Size = new System.Drawing.Size(413, 26);
      this.Panel8.TabIndex = 0;
      // 
      // cmbDomain
      // 
      this.cmbDomain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.cmbDomain.FormattingEnabled = true;
      this.cmbDomain.Location = new System.Drawing.Point(79, 3);
      this.cmbDomain.Name = "cmbDomain";
      this.cmbDomain.Size = new System.Drawing.Size(300, 21);
      this.cmbDomain.TabIndex = 3;
      this.cmbDomain.SelectedIndexChanged += new System.EventHandler(this.cmbDomain_SelectedIndexChanged);
      // 
      // Panel10
      // 
      this.Panel10.Controls.Add(this.btnReload);
      this.Panel10.Dock = System.Windows.Forms.DockStyle.Right;
      this.Panel10.Location = new System.Drawing.Point(379, 5);
      this.Panel10.Name = "Panel10";
      this.Panel10.Size = new System.Drawing.Size(25, 20);
      this.Panel10.TabIndex = 2;
      this.Panel10.Visible = false;
      // 
      // btnReload
      // 
      this.btnReload.Dock = System.Windows.Forms.DockStyle.Fill;
      this.btnReload.Location = new System.Drawing.Point(0, 0);
      this.btnReload.Name = "btnReload";
      this.btnReload.Size = new System.Drawing.Size(25, 20);
      this.btnReload.TabIndex = 0;
      this.btnReload.Text = "...";
      this.btnReload.UseVisualStyleBackColor = true;
      // 
      // ucLicenseEditor
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Controls.Add(this.pnlMainContent);
      this.Controls.Add(this.pnlbottom);
      this.Controls.Add(this.pnlTitle);
      this.Name = "ucLicenseEditor";
      this.Size = new System.Drawing.Size(417, 556);
      this.pnlTitle.ResumeLayout(false);
      this.pnlbottom.ResumeLayout(false);
      this.pnlMainContent.ResumeLayout(false);
      this.splitContainer2.Panel1.ResumeLayout(false);
      this.splitContainer2.Panel2.ResumeLayout(false);
      this.splitContainer2.ResumeLayout(false);
      this.grboxAD.ResumeLayout(false);
      this.grboxOwnUsers.ResumeLayout(false);
      this.Panel1.ResumeLayout(false);
      this.Panel6.ResumeLayout(false);
      this.Panel6.PerformLayout();
      this.Panel7.ResumeLayout(false);
      this.pnltop2.ResumeLayout(false);
      this.Panel3.ResumeLayout(false);
      this.Panel5.ResumeLayout(false);
      this.Panel4.ResumeLayout(false);
      this.Panel4.PerformLayout();
      this.Panel2.ResumeLayout(false);
      this.Panel8.ResumeLayout(false);
      this.Panel10.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Panel pnlTitle;
    private System.Windows.Forms.Panel pnlbottom;
    private System.Windows.Forms.Label lblTop;
    private System.Windows.Forms.Panel pnlMainContent;
    private System.Windows.Forms.Panel pnltop2;
    private System.Windows.Forms.Panel Panel3;
    private System.Windows.Forms.Panel Panel5;
    private System.Windows.Forms.Label Label5;
    private System.Windows.Forms.Panel Panel4;
    private System.Windows.Forms.TextBox txtServerName;
    private System.Windows.Forms.Panel Panel2;
    private System.Windows.Forms.Label Label1;
    private System.Windows.Forms.Panel Panel8;
    private System.Windows.Forms.ComboBox cmbDomain;
    private System.Windows.Forms.Panel Panel10;
    private System.Windows.Forms.Label lblCounter;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnReload;
    private System.Windows.Forms.Panel pnlbottom2;
    private System.Windows.Forms.Panel Panel1;
    private System.Windows.Forms.ListView lstOwnUsers;
    private System.Windows.Forms.ColumnHeader ColumnHeader3;
    private System.Windows.Forms.SplitContainer splitContainer2;
    private System.Windows.Forms.GroupBox grboxAD;
    private System.Windows.Forms.ListView lstADDeviceObjects;
    private System.Windows.Forms.ColumnHeader ColumnHeader;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.ImageList SupressedDevicesImageList;
    private System.Windows.Forms.GroupBox grboxOwnUsers;
    private System.Windows.Forms.Panel Panel6;
    private System.Windows.Forms.TextBox txtUserName;
    private System.Windows.Forms.Panel Panel7;
    private System.Windows.Forms.Button Button1;
    private System.Windows.Forms.Label Label2;
  }
}
