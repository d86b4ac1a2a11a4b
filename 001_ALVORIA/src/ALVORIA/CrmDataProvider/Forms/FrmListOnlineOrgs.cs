/*
 * Lets the user pick a CRM Online datacenter for an organization by checking candidate host names
 * in DNS. The constructor starts a background STA thread that builds seven names, resolves each
 * one, and does every UI change through the SynchronizationContext captured on the UI thread. That
 * context is called with Send, so the worker waits for each update to finish. Each name becomes a
 * list row whose Tag holds the datacenter suffix. OK raises OnUpdateDataCenter with the Tag of the
 * single selected row and closes with DialogResult.OK, and a double-click on a row goes through
 * the same handler.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Threading;

namespace ALVORIA.CrmDataProvider.Forms
{
  public partial class FrmListOnlineOrgs : Form
  {
    string mOrgName;
    SynchronizationContext parentContext;

    private FrmListOnlineOrgs() {
      InitializeComponent();
    }

    public FrmListOnlineOrgs(string inOrgName) : this () {
            // OK stays disabled until a row is selected, and the label's {0} placeholder is filled
            // with the organization name before the scan starts.
            btnOk.Enabled = false;
      btnCancel.Enabled = true;

      mOrgName = inOrgName;
      lab_inDirectory.Text = string.Format(lab_inDirectory.Text, mOrgName);
      StartHostLookup();
    }

    #region ping host

    static int managePort = 8080;

    private void StartHostLookup() {
      // Captured while still on the UI thread, because the worker sends every later UI update
      // through this context.
      parentContext = SynchronizationContext.Current;
      Thread thread = new Thread(LookUpHosts);
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
    }


    private void LookUpHosts() {
      ListViewItem lvItem;
      string orgName;

      string hostName = null;
      // Send blocks until the list has been cleared, so no old rows mix with the new candidates.
      parentContext.Send(CreaterLinkButtons, null);

      IPHostEntry hostEntry = null;
      if (hostEntry == null) {
            // There are seven candidates, 0 to 6, and only a non-zero index is appended. For
            // organization "myorg", index 0 gives "myorg.crm.dynamics.com" and index 3 gives
            // "myorg.crm3.dynamics.com".
            for (int port = 0; port < 7; port++) {
                // Leaves between lookups when an abort has been requested, without sending
                // FinishWork.
                if (Thread.CurrentThread.ThreadState == ThreadState.AbortRequested) return;
                hostName = mOrgName;
                orgName = "crm";
                if (port > 0) orgName += port;
                    orgName += ".dynamics.com";

                hostName = hostName + "." + orgName;
                parentContext.Send(UpdateStatus, hostName);

                try {
                  // A failed lookup throws, the catch drops the exception, and hostEntry stays
                  // null, so the row is marked "NoServer".
                  hostEntry = Dns.GetHostEntry(hostName);
                  parentContext.Send(HostResolveFinished, hostName);
                } catch {
                }

                lvItem = new ListViewItem();
                lvItem.Text = hostName;
                if (hostEntry != null) {
                  // Only the first resolved address is shown.
                  lvItem.SubItems.Add(hostEntry.AddressList[0].ToString());
                  lvItem.ImageKey = "Ok";
                }
                else {
                  lvItem.SubItems.Add("Server not found");
                  lvItem.ImageKey = "NoServer";
                }
                // The Tag holds only the suffix without the organization, for example
                // "crm3.dynamics.com". This is the value btnOk_Click passes to OnUpdateDataCenter.
                lvItem.Tag = orgName;

                parentContext.Send(AddListViewItem, lvItem);

                // Reset so the next candidate starts out unresolved.
                hostEntry = null;
              }
      }
      parentContext.Send(FinishWork, null);
    }

    // The steps of the scan, run on the UI thread through parentContext.

    /// <summary>Empties the list before the candidates are added.</summary>
    private void CreaterLinkButtons(object state) {
      ListViewItemTool.Items.Clear();
    }

    /// <summary>Shows which host is being looked up.</summary>
    private void UpdateStatus(object hostName) {
      labSearchInfo.Text = "Searching " + hostName + " ...";
    }

    /// <summary>Shows that the host was found.</summary>
    private void HostResolveFinished(object hostName) {
      labSearchInfo.Text = hostName + " found";
    }

    private void AddListViewItem(object item) {
      ListViewItemTool.Items.Add((ListViewItem)item);
    }

    /// <summary>Ends the scan: the list is complete.</summary>
    private void FinishWork(object state) {
      labSearchInfo.Text = string.Empty;
      Cursor = Cursors.Default;
    }

    public delegate void UpdateEvent(string data);
    /// <summary>
    /// Receives the Tag of the chosen row, which is the datacenter suffix.
    /// </summary>
    public event UpdateEvent OnUpdateDataCenter;

    private void btnOk_Click(object sender, EventArgs e) {
      // Exactly one selected row is required. With no row or several rows selected, a message is
      // shown and the dialog stays open.
      if (ListViewItemTool.SelectedItems.Count == 1) {
        if (OnUpdateDataCenter != null) OnUpdateDataCenter(ListViewItemTool.SelectedItems[0].Tag.ToString());
        this.DialogResult = DialogResult.OK;
      }
      else {
        MessageBox.Show("Please select one of the CRM Datacenters first", "CRM Datacenter");
      }
    }

    private void btnCancel_Click(object sender, EventArgs e) {
      this.DialogResult = DialogResult.Cancel;
    }

    private void OnDoubleClick(object sender, EventArgs e) {
      // Uses the point stored by OnMouseUp, so the double-click only confirms when that point lies
      // on a row.
      ListViewItem lvItem = ListViewItemTool.GetItemAt(mouseLocation.X, mouseLocation.Y);
      if (lvItem != null) {
        btnOk_Click(null, null);
      }
    }

    /// <summary>
    /// Arguments of the last mouse-up over the list, read by OnDoubleClick.
    /// </summary>
    MouseEventArgs mouseLocation;
    private void OnMouseUp(object sender, MouseEventArgs e) {
      mouseLocation = e;
    }

    private void ListViewItemTool_SelectedIndexChanged(object sender, EventArgs e) {
      // Enables OK once any row is selected, but btnOk_Click still demands exactly one.
      btnOk.Enabled = ListViewItemTool.SelectedItems.Count > 0;
    }

    #endregion

    #region designer

    private IContainer components = null;
    private Panel panelBottom;
    private Button btnCancel;
    private GroupBox groupBoxDatacenters;
    private Panel panelHeader;
    private Panel panelDirectory;
    private Label lab_inDirectory;
    private PictureBox pictureBoxLogo;
    private Button btnOk;
    private ImageList imageListStatus;
    private Panel panelList;
    private Panel panelTop;
    private Label labSearchInfo;
    private Label label1;
    private ListView ListViewItemTool;
    private ColumnHeader columnHost;
    private ColumnHeader columnAddress;
    private Label labHint;

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmListOnlineOrgs));
      panelBottom = new Panel();
      btnOk = new Button();
      btnCancel = new Button();
      groupBoxDatacenters = new GroupBox();
      panelList = new Panel();
      ListViewItemTool = new ListView();
      columnHost = new ColumnHeader();
      columnAddress = new ColumnHeader();
      imageListStatus = new ImageList(components);
      panelTop = new Panel();
      labSearchInfo = new Label();
      label1 = new Label();
      panelHeader = new Panel();
      labHint = new Label();
      panelDirectory = new Panel();
      lab_inDirectory = new Label();
      pictureBoxLogo = new PictureBox();
      panelBottom.SuspendLayout();
      groupBoxDatacenters.SuspendLayout();
      panelList.SuspendLayout();
      panelTop.SuspendLayout();
      panelHeader.SuspendLayout();
      panelDirectory.SuspendLayout();
      ((ISupportInitialize)pictureBoxLogo).BeginInit();
      SuspendLayout();

      // panelBottom
      panelBottom.Controls.Add(btnOk);
      panelBottom.Controls.Add(btnCancel);
      panelBottom.Dock = DockStyle.Bottom;
      panelBottom.Location = new Point(5, 367);
      panelBottom.Name = "panelBottom";
      panelBottom.Size = new Size(456, 36);
      panelBottom.TabIndex = 1;

      // btnOk
      btnOk.Location = new Point(300, 6);
      btnOk.Name = "btnOk";
      btnOk.Size = new Size(75, 23);
      btnOk.TabIndex = 1;
      btnOk.Text = "OK";
      btnOk.UseVisualStyleBackColor = true;
      btnOk.Click += new EventHandler(btnOk_Click);

      // btnCancel
      btnCancel.Location = new Point(381, 6);
      btnCancel.Name = "btnCancel";
      btnCancel.Size = new Size(75, 23);
      btnCancel.TabIndex = 0;
      btnCancel.Text = "Cancel";
      btnCancel.UseVisualStyleBackColor = true;
      btnCancel.Click += new EventHandler(btnCancel_Click);

      // groupBoxDatacenters
      groupBoxDatacenters.Controls.Add(panelList);
      groupBoxDatacenters.Controls.Add(panelHeader);
      groupBoxDatacenters.Dock = DockStyle.Fill;
      groupBoxDatacenters.Location = new Point(5, 5);
      groupBoxDatacenters.Name = "groupBoxDatacenters";
      groupBoxDatacenters.Padding = new Padding(3, 6, 3, 3);
      groupBoxDatacenters.Size = new Size(456, 362);
      groupBoxDatacenters.TabIndex = 3;
      groupBoxDatacenters.TabStop = false;
      groupBoxDatacenters.Text = "CRM Online Datacenters";

      // panelList
      panelList.Controls.Add(ListViewItemTool);
      panelList.Controls.Add(panelTop);
      panelList.Dock = DockStyle.Fill;
      panelList.Location = new Point(3, 87);
      panelList.Name = "panelList";
      panelList.Size = new Size(450, 272);
      panelList.TabIndex = 6;

      // ListViewItemTool
      ListViewItemTool.Columns.AddRange(new ColumnHeader[] { columnHost, columnAddress });
      ListViewItemTool.Dock = DockStyle.Fill;
      ListViewItemTool.LargeImageList = imageListStatus;
      ListViewItemTool.Location = new Point(0, 0);
      ListViewItemTool.Name = "ListViewItemTool";
      ListViewItemTool.Size = new Size(450, 272);
      ListViewItemTool.SmallImageList = imageListStatus;
      ListViewItemTool.TabIndex = 9;
      ListViewItemTool.UseCompatibleStateImageBehavior = false;
      ListViewItemTool.View = View.Details;
      ListViewItemTool.Visible = false;
      ListViewItemTool.SelectedIndexChanged += new EventHandler(ListViewItemTool_SelectedIndexChanged);
      ListViewItemTool.DoubleClick += new EventHandler(OnDoubleClick);
      ListViewItemTool.MouseUp += new MouseEventHandler(OnMouseUp);

      // columnHost
      columnHost.Text = "Server";
      columnHost.Width = 325;

      // columnAddress
      columnAddress.Text = "IP Address";
      columnAddress.Width = 120;

      // imageListStatus
      imageListStatus.ImageStream = (ImageListStreamer)resources.GetObject("imageListStatus.ImageStream");
      imageListStatus.TransparentColor = Color.Transparent;
      imageListStatus.Images.SetKeyName(0, "NoServer");
      imageListStatus.Images.SetKeyName(1, "Ok");
      imageListStatus.Images.SetKeyName(2, "Pending");
      imageListStatus.Images.SetKeyName(3, "Error");

      // panelTop
      panelTop.Controls.Add(labSearchInfo);
      panelTop.Controls.Add(label1);
      panelTop.Dock = DockStyle.Fill;
      panelTop.Location = new Point(0, 0);
      panelTop.Name = "panelTop";
      panelTop.Size = new Size(450, 272);
      panelTop.TabIndex = 10;

      // labSearchInfo
      labSearchInfo.Dock = DockStyle.Top;
      labSearchInfo.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
      labSearchInfo.Location = new Point(0, 87);
      labSearchInfo.Name = "labSearchInfo";
      labSearchInfo.Size = new Size(450, 63);
      labSearchInfo.TabIndex = 1;
      labSearchInfo.Text = "Please wait while the datacenters are checked.";
      labSearchInfo.TextAlign = ContentAlignment.TopCenter;

      // label1
      label1.Dock = DockStyle.Top;
      label1.Font = new Font("Microsoft Sans Serif", 15.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
      label1.Location = new Point(0, 0);
      label1.Name = "label1";
      label1.Size = new Size(450, 87);
      label1.TabIndex = 0;
      label1.Text = "Searching...";
      label1.TextAlign = ContentAlignment.MiddleCenter;

      // panelHeader
      panelHeader.BackColor = Color.White;
      panelHeader.Controls.Add(labHint);
      panelHeader.Controls.Add(panelDirectory);
      panelHeader.Dock = DockStyle.Top;
      panelHeader.Location = new Point(3, 19);
      panelHeader.Name = "panelHeader";
      panelHeader.Size = new Size(450, 68);
      panelHeader.TabIndex = 4;

      // labHint
      labHint.Dock = DockStyle.Fill;
      labHint.Font = new Font("Microsoft Sans Serif", 8.25f);
      labHint.Location = new Point(0, 29);
      labHint.Name = "labHint";
      labHint.Size = new Size(450, 39);
      labHint.TabIndex = 5;
      labHint.Text = "Select the datacenter that hosts your organization.";
      labHint.TextAlign = ContentAlignment.MiddleCenter;

      // panelDirectory
      panelDirectory.Controls.Add(lab_inDirectory);
      panelDirectory.Controls.Add(pictureBoxLogo);
      panelDirectory.Dock = DockStyle.Top;
      panelDirectory.Location = new Point(0, 0);
      panelDirectory.Name = "panelDirectory";
      panelDirectory.Size = new Size(450, 29);
      panelDirectory.TabIndex = 4;

      // lab_inDirectory
      lab_inDirectory.Dock = DockStyle.Fill;
      lab_inDirectory.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
      lab_inDirectory.Location = new Point(51, 0);
      lab_inDirectory.Name = "lab_inDirectory";
      lab_inDirectory.Size = new Size(399, 29);
      lab_inDirectory.TabIndex = 4;
      lab_inDirectory.Text = "Organization: {0}";
      lab_inDirectory.TextAlign = ContentAlignment.MiddleCenter;

      // pictureBoxLogo
      pictureBoxLogo.BackgroundImageLayout = ImageLayout.Zoom;
      pictureBoxLogo.Dock = DockStyle.Left;
      pictureBoxLogo.Image = (Image)resources.GetObject("pictureBoxLogo.Image");
      pictureBoxLogo.Location = new Point(0, 0);
      pictureBoxLogo.Name = "pictureBoxLogo";
      pictureBoxLogo.Size = new Size(51, 29);
      pictureBoxLogo.SizeMode = PictureBoxSizeMode.Zoom;
      pictureBoxLogo.TabIndex = 0;
      pictureBoxLogo.TabStop = false;

      // FrmListOnlineOrgs
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(466, 403);
      ControlBox = false;
      Controls.Add(groupBoxDatacenters);
      Controls.Add(panelBottom);
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      Icon = (Icon)resources.GetObject("$this.Icon");
      Name = "FrmListOnlineOrgs";
      Padding = new Padding(5, 5, 5, 0);
      Text = "CRM Online Datacenters";
      TopMost = true;
      panelBottom.ResumeLayout(false);
      groupBoxDatacenters.ResumeLayout(false);
      panelList.ResumeLayout(false);
      panelTop.ResumeLayout(false);
      panelHeader.ResumeLayout(false);
      panelDirectory.ResumeLayout(false);
      ((ISupportInitialize)pictureBoxLogo).EndInit();
      ResumeLayout(false);
    }

    #endregion
  }
}
