/*
 * Hosts a CrmBrowserControl that logs in to a CRM server and can later check whether that login
 * still holds. When the form is shown, it navigates to the server URL from InitParameters. On
 * logon-finished, a logged-in state closes the form; otherwise the form is enlarged to show the
 * login page and the start URL is loaded again. IsAlive reuses the form at 1x1 pixels: it swaps
 * the logon handler for a verification handler, refreshes to a given URL, and raises OnCachedDied
 * if the browser ends up elsewhere. Closing can be vetoed through OnCloseForm, in which case the
 * form is hidden instead.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.IEHelper;
using ALVORIA.CrmDataProvider.Helper;
using System.Drawing;

namespace ALVORIA.CrmDataProvider.Forms
{
  public class FrmLoginCache : Form
  {
    #region ctor / dtor

    private FrmLoginCache() {
      InitializeComponent();
    }

    public FrmLoginCache(InitParameters inParams) : this() {
      // Passes the parameters to LogonPageStructure.Register before the form can be shown and
      // navigate.
      IEHelper.LogonPageStructure.Register(inParams);
      initParams = inParams;
    }

    public string initialURL { get { return _initialURL; } set { _initialURL = value; } }

    #endregion
    #region private member

    string _initialURL;
    InitParameters initParams;
    private string verification = string.Empty;
    private bool keepOpen = false;
    #endregion

    public delegate Boolean ContinueOptionRequest(FrmLoginCache inCtrl);
    public event ContinueOptionRequest OnCloseForm;
    public event EventHandler OnCachedDied;



    public void Navigate(string inUrl) {
      // The handler is attached before the Url is set, so the finished event of this navigation
      // reaches it.
      crmBrowserControl1.OnBrowserLogonFinished += new ALVORIA.CrmDataProvider.UserControls.CrmBrowserControl.BrowserStateChanged(crmBrowserControl1_OnBrowserLogonFinished);
      initialURL = inUrl;
      crmBrowserControl1.Url = new Uri(initialURL);
    }
    void crmBrowserControl1_OnBrowserLogonFinished(bool success) {
      if (crmBrowserControl1.LoggedIn) {
          label1.Text = "Copy cookie data to CrmDataprovider";
          Thread.Sleep(500);
          // Closing runs FrmLoginCache_FormClosing, where OnCloseForm may cancel the close and
          // hide the form instead.
          Close();
      }
      else {
        // Not logged in, so the form grows large enough for the browser and the start URL is
        // loaded again.
        Size = new Size(986, 555);
        label1.Text = "Login Dialog";
        crmBrowserControl1.Url = new Uri(initialURL);
      }
    }
    void crmBrowserControl2_OnBrowserLogonFinished(bool success) {
        // The check passes when the current browser URL equals the verification URL or starts with
        // it, ignoring case. For example, a verification ".../org" passes for ".../org/main".
        if (verification.ToLower() == crmBrowserControl1.Browser.Url.ToString().ToLower() ||
          crmBrowserControl1.Browser.Url.ToString().ToLower().StartsWith(verification.ToLower()))
        keepOpen = true;
      else {
        keepOpen = false;
        if (OnCachedDied != null) OnCachedDied(this, new EventArgs());
      }

      // Puts the normal logon handler back, so later logon events reach
      // crmBrowserControl1_OnBrowserLogonFinished again.
      crmBrowserControl1.OnBrowserLogonFinished -= crmBrowserControl2_OnBrowserLogonFinished;
      crmBrowserControl1.OnBrowserLogonFinished += new ALVORIA.CrmDataProvider.UserControls.CrmBrowserControl.BrowserStateChanged(crmBrowserControl1_OnBrowserLogonFinished);
    }


    public void IsAlive(string inVerificationUrl) {

      // A 1x1 window lets the browser run the check while it stays practically invisible.
      Size = new Size(1, 1);
      Show();

      verification = inVerificationUrl;

      try {
          // While the check runs, logon events reach the verification handler instead of the
          // normal one. Any exception from this swap or from the refresh is dropped.
          crmBrowserControl1.OnBrowserLogonFinished -= crmBrowserControl1_OnBrowserLogonFinished;
          crmBrowserControl1.OnBrowserLogonFinished += new ALVORIA.CrmDataProvider.UserControls.CrmBrowserControl.BrowserStateChanged(crmBrowserControl2_OnBrowserLogonFinished);
        crmBrowserControl1.RefreshBrowser(verification);
      }
      catch (Exception) {
      }
    }

    void FrmLoginCache_Shown(object sender, EventArgs e) {
        Navigate(initParams.AccessibleCrmServerNameWithOrganisation);
    }

    void FrmLoginCache_FormClosing(object sender, FormClosingEventArgs e) {
      if (OnCloseForm != null) {
        // When the handler returns false, the close is cancelled and the form is only hidden, so
        // the object stays in use.
        if (!OnCloseForm(this)) {
          e.Cancel = true;
          Visible = false;
        }
      }
    }

    public string LastLoadedUri { get { return crmBrowserControl1.Url.ToString(); } }

    #region designer

    private IContainer components = null;
    private Panel panelTop;
    private Panel panelBottom;
    private ALVORIA.CrmDataProvider.UserControls.CrmBrowserControl crmBrowserControl1;
    private Label label1;

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmLoginCache));
      panelTop = new Panel();
      label1 = new Label();
      panelBottom = new Panel();
      crmBrowserControl1 = new ALVORIA.CrmDataProvider.UserControls.CrmBrowserControl();
      panelTop.SuspendLayout();
      panelBottom.SuspendLayout();
      SuspendLayout();

      // panelTop
      panelTop.Controls.Add(label1);
      panelTop.Dock = DockStyle.Top;
      panelTop.Location = new Point(0, 0);
      panelTop.Name = "panelTop";
      panelTop.Size = new Size(319, 71);
      panelTop.TabIndex = 0;

      // label1
      label1.AutoSize = true;
      label1.Location = new Point(33, 26);
      label1.Name = "label1";
      label1.Size = new Size(78, 13);
      label1.TabIndex = 0;
      label1.Text = "Connecting...";

      // panelBottom
      panelBottom.Controls.Add(crmBrowserControl1);
      panelBottom.Dock = DockStyle.Fill;
      panelBottom.Location = new Point(0, 71);
      panelBottom.Name = "panelBottom";
      panelBottom.Size = new Size(319, 3);
      panelBottom.TabIndex = 2;

      // crmBrowserControl1
      crmBrowserControl1.Location = new Point(12, 6);
      crmBrowserControl1.LoggedIn = false;
      crmBrowserControl1.LogonInProgress = false;
      crmBrowserControl1.Name = "crmBrowserControl1";
      crmBrowserControl1.ShowConnectionInfoPanel = true;
      crmBrowserControl1.Size = new Size(946, 441);
      crmBrowserControl1.TabIndex = 0;
      crmBrowserControl1.Url = null;

      // FrmLoginCache
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(319, 74);
      Controls.Add(panelBottom);
      Controls.Add(panelTop);
      FormBorderStyle = FormBorderStyle.SizableToolWindow;
      Icon = (Icon)resources.GetObject("$this.Icon");
      Name = "FrmLoginCache";
      Text = "CRM Login";
      FormClosing += new FormClosingEventHandler(FrmLoginCache_FormClosing);
      Shown += new EventHandler(FrmLoginCache_Shown);
      panelTop.ResumeLayout(false);
      panelTop.PerformLayout();
      panelBottom.ResumeLayout(false);
      ResumeLayout(false);
    }

    #endregion
  }
}
