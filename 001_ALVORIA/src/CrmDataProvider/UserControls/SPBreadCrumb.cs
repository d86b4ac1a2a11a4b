/*
 * Provides a toolbar breadcrumb for building and browsing a SharePoint address. The user enters
 * the protocol, server, the segment after a colon and the site collection in the toolbar, and each
 * level of sub-sites and lists then appears as an added drop-down button. Edits to those fields,
 * or to the credential properties, restart a five-second timer whose tick runs ConnectToServer,
 * which calls VerifyServerName to create a ClientContext and load the root web, then LoadSubSites
 * to add the first drop-down. Choosing an entry runs SiteMenuItem_Click, which removes deeper
 * buttons, stores the choice in that button's Tag and loads the next level. The siteStack of
 * buttons is the shared state that the Get methods and FullPath turn back into strings, while
 * FullPath and SetPath replay a path by clicking matching entries.
 */
using Microsoft.SharePoint.Client;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.NetworkIO;
using ALVORIA.CrmDataProvider.PerfectCoding;
using NORVIRA;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace CrmDataProvider.UserControls
{
    public class SPBreadCrumb : UserControl
    {
        /// <summary>
        /// Signature of UrlChanged; it carries no arguments, so handlers read the current path back
        /// through FullPath or the Get methods.
        /// </summary>
        public delegate void VoidEvent();
        /// <summary>
        /// Shared by every instance and passed unchanged into each SharePointConnection built in
        /// VerifyServerName.
        /// </summary>
        public static string _AdvancedSPConfig = string.Empty;
        /// <summary>
        /// Text shown in the empty server box; ServerName and ServerNameWOSitesCollections treat
        /// this exact text as no server and return null.
        /// </summary>
        private static string ServerPlaceholder = "Server";
        /// <summary>
        /// Initial caption of each newly added breadcrumb button until an entry from its drop-down
        /// is chosen.
        /// </summary>
        private static string NewSiteButtonText = "http://...";

        /// <summary>
        /// Replaced by a new context on every VerifyServerName call; LoadSubSites issues its
        /// queries through whichever context was made last.
        /// </summary>
        private ClientContext clientContext;
        /// <summary>
        /// Web of the context's site, used by LoadSubSites as the starting level while siteStack is
        /// empty.
        /// </summary>
        private Web rootWeb;
        /// <summary>
        /// Created once in the constructor and used only to measure text so that toolbar items can
        /// be sized to their contents.
        /// </summary>
        private Graphics graphics;
        private bool supressTimer;
        private int miniumServerTextWidth;
        private string sharePointUser;
        private string sharePointPassword;
        private string aDFSLocation;
        private string homeRealmDiscovery;
        private bool isSettingPath;
        private SharePointConnection sharePointConnection;
        private IContainer components;
        private ToolStrip toolStrip;
        private ImageList imageList;
        private ToolStripComboBoxChangeAware serverComboBox;
        private ToolStripSplitButtonChangeAware protocolButton;
        private ToolStripMenuItem httpMenuItem;
        private ToolStripMenuItem httpsMenuItem;
        private ToolStripLabel siteCollectionSeparatorLabel;
        private ToolStripTextBoxChangeAware webAppTextBox;
        private ToolStripButton logonButton;
        private ToolStripSeparator logonSeparator;
        private ToolStripTextBoxChangeAware siteCollectionTextBox;
        private ToolStripLabel webAppSeparatorLabel;
        private ToolStripButton connectButton;
        private Timer refreshTimer;
        /// <summary>
        /// Breadcrumb buttons in the order they were added, with the deepest level on top; each one
        /// is also an item of toolStrip, and its Tag holds the Web or List chosen from its
        /// drop-down, or nothing until a choice is made.
        /// </summary>
        private Stack<object> siteStack = new Stack<object>();

        /// <summary>
        /// Builds the toolbar, fills the server list with computers found on the network (any
        /// failure leaves the list empty), and routes change notifications from the four address
        /// fields into the refresh timer.
        /// </summary>
        public SPBreadCrumb()
        {
            InitializeComponent();
            serverComboBox.Width = 120;
            graphics = CreateGraphics();
            serverComboBox.Text = ServerPlaceholder;
            try
            {
                foreach (KeyValuePair<string, IPAddress> computer in NetworkBrowser.NetworkComputers())
                {
                    // Each entry pairs the computer's name with its IP address as text.
                    serverComboBox.Items.Add(new ComboBoxItem(computer.Key, computer.Value.ToString()));
                }
            }
            catch
            {
            }
            ((IChangeAwareControl)serverComboBox).OnControlChanged += new ControlChanged(OnChildControlChanged);
            ((IChangeAwareControl)protocolButton).OnControlChanged += new ControlChanged(OnChildControlChanged);
            ((IChangeAwareControl)webAppTextBox).OnControlChanged += new ControlChanged(OnChildControlChanged);
            ((IChangeAwareControl)siteCollectionTextBox).OnControlChanged += new ControlChanged(OnChildControlChanged);
        }

        /// <summary>
        /// Raised by LoadSubSites after a new level is added, and also when the current selection
        /// is not a Web (a list was chosen), so listeners see every change of the selected path.
        /// </summary>
        public event VoidEvent UrlChanged;

        /// <summary>
        /// When set to true disables the timer and event firing.
        /// </summary>
        public bool SupressTimer { get => supressTimer; set => supressTimer = value; }
        /// <summary>
        /// Use this to set the minimum text size for the server name.
        /// </summary>
        public int MiniumServerTextWidth { get => miniumServerTextWidth; set => miniumServerTextWidth = value; }

        /// <summary>
        /// Gets and sets the sharepoint user name. 
        /// Note:: the user name can be in domain\\username or username@domain
        /// </summary>
        public string SharePointUser
        {
            // The four credential setters restart the timer only when the value really changes, so
            // assigning the same value does not trigger a reconnect.
            get => sharePointUser;
            set
            {
                if (sharePointUser != value)
                {
                    sharePointUser = value;
                    RestartTimer();
                }
            }
        }
        /// <summary>
        /// Gets and sets the sharepoint password
        /// </summary>
        public string SharePointPassword
        {
            get => sharePointPassword;
            set
            {
                if (sharePointPassword != value)
                {
                    sharePointPassword = value;
                    RestartTimer();
                }
            }
        }
        /// <summary>
        /// When using ADFS authentication contains the ADFS server hosting the configuration.
        /// </summary>
        public string ADFSLocation
        {
            get => aDFSLocation;
            set
            {
                if (aDFSLocation != value)
                {
                    aDFSLocation = value;
                    RestartTimer();
                }
            }
        }
        /// <summary>
        /// When using ADFS authentication contains the HomeRealm discovery location.
        /// </summary>
        public string HomeRealmDiscovery
        {
            get => homeRealmDiscovery;
            set
            {
                if (homeRealmDiscovery != value)
                {
                    homeRealmDiscovery = value;
                    RestartTimer();
                }
            }
        }

        /// <summary>
        /// Stops only a running timer; unlike RestartTimer it does not check SupressTimer.
        /// </summary>
        private void StopTimer()
        {
            if (refreshTimer.Enabled)
                refreshTimer.Stop();
        }

        /// <summary>
        /// Restarts the timer that issues a request to the server with the information from the combo box.
        /// </summary>
        private void RestartTimer()
        {
            // Every edit calls this, so the countdown starts again after each change; with the
            // 5000 ms interval, a connect happens only five seconds after the last edit.
            if (SupressTimer)
                return;
            if (refreshTimer.Enabled)
                refreshTimer.Stop();
            refreshTimer.Start();
        }

        /// <summary>
        /// Shows or hides the logon button together with its separator so that no stray separator
        /// remains.
        /// </summary>
        public bool ShowLogon
        {
            get => logonButton.Visible;
            set
            {
                logonButton.Visible = value;
                logonSeparator.Visible = value;
            }
        }
        /// <summary>
        /// Get or sets the full path for the type of authentication
        /// </summary>
        /// <value>string with all information needed to load the server interface.
        /// ie. http://SharepointServer/SiteCollection/Site/Library</value>
        public string FullPath
        {
            get => GetServerNamesAndSites() + "/" + GetLibrary();
            set
            {
                string[] pathSegments = value.ToLower().Split(new char[1]
                {
                  '/'
                }, StringSplitOptions.RemoveEmptyEntries);
                // At least a protocol and a server segment are needed; shorter input leaves the
                // control unchanged.
                if (pathSegments.Length < 2)
                    return;
                this.isSettingPath = true;
                try
                {
                    // Any first segment other than "http:" selects https.
                    if (pathSegments[0] == "http:")
                        this.protocolButton.Text = "http://";
                    else
                        this.protocolButton.Text = "https://";
                    this.webAppTextBox.Text = "";
                    // A colon after the first character splits the host, so "srv:8080" sets the
                    // server to "srv" and the box after the colon to "8080".
                    if (pathSegments[1].IndexOf(":") > 0)
                    {
                        this.serverComboBox.Text = pathSegments[1].Substring(0, pathSegments[1].IndexOf(":"));
                        this.webAppTextBox.Text = pathSegments[1].Substring(pathSegments[1].IndexOf(":") + 1);
                    }
                    else
                        this.serverComboBox.Text = pathSegments[1];
                    // Connects and loads the first level before the remaining segments are matched
                    // against its drop-down entries.
                    this.VerifyServerName();
                    this.LoadSubSites();
                    // Each remaining segment is compared with the top button's entries; a match is
                    // clicked, which pushes the next level, so the following segment is searched
                    // one level deeper. A segment without a match leaves the same button on top.
                    for (int index = 2; index < pathSegments.Length; ++index)
                    {
                        foreach (ToolStripMenuItem item in ((ToolStripSplitButton)this.siteStack.Peek()).DropDownItems)
                        {
                            // Sub-site entries begin with "/", and list titles may differ in case,
                            // so both sides are normalized before comparing.
                            if (item.Text.Trim('/').ToLower() == pathSegments[index])
                            {
                                this.SiteMenuItem_Click(item, null);
                                break;
                            }
                        }
                    }
                }
                catch
                {
                }
                this.isSettingPath = false;
            }
        }
        /// <summary>
        /// Sets the UI with the correct path.
        /// </summary>
        /// <param name="server">WebServer</param>
        /// <param name="sitesCollection">Sites collection</param>
        /// <param name="spSites"> May be empty if root site is desired</param>
        /// <param name="sites">May be empty when no children sites are desired</param>
        public void SetPath(string server, string sitesCollection, string spSites, string sites)
        {
            // Sub-site names from spSites and sites are lowercased and split on '/'; each is
            // matched in turn, as in the FullPath setter, after the server is connected.
            string[] strArray = (spSites + sites).ToLower().Split(new char[1] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            this.isSettingPath = true;
            try
            {
                // A leading scheme is moved into the protocol button and cut from the server
                // string; without a scheme the protocol button keeps its current value.
                if (server.ToLower().StartsWith("http:"))
                {
                    this.protocolButton.Text = "http://";
                    server = server.Substring(7);
                }
                else if (server.ToLower().StartsWith("https://"))
                {
                    this.protocolButton.Text = "https://";
                    server = server.Substring(8);
                }
                this.webAppTextBox.Text = "";
                if (server.IndexOf(":") > 0)
                {
                    this.serverComboBox.Text = server.Substring(0, server.IndexOf(":"));
                    this.webAppTextBox.Text = server.Substring(server.IndexOf(":") + 1);
                }
                else
                    this.serverComboBox.Text = server;
                this.siteCollectionTextBox.Text = sitesCollection;
                this.VerifyServerName();
                this.LoadSubSites();
                for (int index = 0; index < strArray.Length; ++index)
                {
                    foreach (ToolStripMenuItem item in ((ToolStripSplitButton)this.siteStack.Peek()).DropDownItems)
                    {
                        if (item.Text.Trim('/').ToLower() == strArray[index])
                        {
                            this.SiteMenuItem_Click(item, null);
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            this.isSettingPath = false;
        }
        /// <summary>
        /// Get the server name.  
        /// Note:: Any text data changed in the SharePoint server textbox is not considered final until
        /// the textbox is either validated as an existing SharePoint Server or an item is selected from the 
        /// list.
        /// </summary>
        public string ServerName
        {
            get
            {
                // Returns null while no real server is entered, which callers such as LoadSubSites
                // and ConnectToServer use as the "not connected" signal.
                if (string.IsNullOrEmpty(this.protocolButton.Text) || string.IsNullOrEmpty(this.serverComboBox.Text) || this.serverComboBox.Text == ServerPlaceholder)
                    return null;
                string siteCollectionPart = string.Empty;
                // "<<None>>" is the initial text of the site-collection box and means no site
                // collection.
                if (!string.IsNullOrEmpty(this.siteCollectionTextBox.Text) && this.siteCollectionTextBox.Text != "<<None>>")
                    siteCollectionPart = "/" + this.siteCollectionTextBox.Text;
                string webAppPart = string.Empty;
                if (!string.IsNullOrEmpty(this.webAppTextBox.Text) && this.webAppTextBox.Text != "!")
                    webAppPart = ":" + this.webAppTextBox.Text;
                return this.protocolButton.Text + this.serverComboBox.Text + webAppPart + siteCollectionPart;
            }
        }
        /// <summary>
        /// This may be the server name minus the sitecollection. Be sure the sites correspond.
        /// </summary>
        public string ServerNameWOSitesCollections
        {
            get
            {
                if (string.IsNullOrEmpty(this.protocolButton.Text) || string.IsNullOrEmpty(this.serverComboBox.Text) || this.serverComboBox.Text == ServerPlaceholder)
                    return null;
                string empty = string.Empty;
                if (!string.IsNullOrEmpty(this.webAppTextBox.Text) && this.webAppTextBox.Text != "!")
                    empty = ":" + this.webAppTextBox.Text;
                return this.protocolButton.Text + this.serverComboBox.Text + empty;
            }
        }

        /// <summary>
        /// Any change in the server, protocol or colon or site-collection fields only restarts the
        /// countdown; the connection is made later by the timer tick.
        /// </summary>
        private void OnChildControlChanged(object sender, object oldValue, object newValue)
        {
            this.RestartTimer();
        }

        private bool HasServerText()
        {
            // Unlike ServerName, this accepts the "Server" placeholder; ConnectToServer then
            // filters that case out through ServerName.
            return this.serverComboBox.Text != null && !string.IsNullOrEmpty(this.serverComboBox.Text);
        }

        /// <summary>
        /// Loads the sub sites and lists of the current site into a new breadcrumb button.
        /// </summary>
        private void LoadSubSites()
        {
            // The wait cursor is always restored in finally, even when a query throws to the
            // caller.
            try
            {
                Cursor = Cursors.WaitCursor;

                if (ServerName != null)
                {
                    // The level to expand is the root web when no breadcrumb exists, otherwise the
                    // Web chosen in the top button; when the top button holds a List, the cast
                    // gives null and nothing more is loaded.
                    Web crmWeb = rootWeb;
                    if (siteStack.Count != 0)
                        crmWeb = ((ToolStripItem)siteStack.Peek()).Tag as Web;
                    if (crmWeb == null)
                    {
                        UrlChanged?.Invoke();
                        return;
                    }
                    WebCollection webs = crmWeb.Webs;
                    // Webs and Lists are loaded with separate ExecuteQuery round trips, so either
                    // one can throw after the other has succeeded; the new button is added only
                    // when both succeed.
                    clientContext.Load(webs);
                    clientContext.ExecuteQuery();
                    var items = new List<ToolStripMenuItem>();

                    ToolStripSplitButton ssb2 = new ToolStripSplitButton
                    {
                        Text = NewSiteButtonText,
                        Width = 66,
                    };
                    foreach (Web web in webs)
                    {
                        ToolStripMenuItem item = null;
                        // The caption is the last URL segment with its leading slash, e.g.
                        // "/sites/hr/team" gives "/team".
                        item = new ToolStripMenuItem(web.ServerRelativeUrl.Substring(web.ServerRelativeUrl.LastIndexOf("/")),
                            imageList.Images["document.gif"]);
                        // Each entry records its owning button and its target, which
                        // SiteMenuItem_Click reads back as index 0 and index 1.
                        item.Tag = new object[2]
                        {
                          ssb2,
                          web
                        };
                        items.Add(item);
                        item.Click += this.SiteMenuItem_Click;
                    }
                    ListCollection crmLists = crmWeb.Lists;
                    clientContext.Load(crmLists);
                    clientContext.ExecuteQuery();
                    foreach (List list in crmLists)
                    {
                        ToolStripMenuItem item = null;
                        // Document libraries and other lists get different icons but are handled
                        // the same way when chosen.
                        if (list.BaseType != BaseType.DocumentLibrary)
                        {
                            item = new ToolStripMenuItem(list.Title, this.imageList.Images["EventLog32.png"]);
                        }
                        else
                        {
                            item = new ToolStripMenuItem(list.Title, this.imageList.Images["DocLibrary.gif"]);
                        }
                        item.Tag = new object[2]
                        {
                          ssb2,
                          list
                        };
                        items.Add(item);
                        item.Click += this.SiteMenuItem_Click;
                    }
                    ssb2.DropDownItems.AddRange(items.ToArray());
                    this.toolStrip.Items.Add(ssb2);
                    // The new button is appended to the end of the toolbar and pushed onto the
                    // stack, keeping the stack order and the visual order the same.
                    this.siteStack.Push(ssb2);
                    UrlChanged?.Invoke();
                }
                else
                {
                    // Without a server, all breadcrumb buttons are removed.
                    while (this.siteStack.Count > 0)
                        this.toolStrip.Items.Remove((ToolStripItem)this.siteStack.Pop());
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Gets the entire site (host->site collection+sites).
        /// </summary>
        /// <returns>Returns the entire presentation layer site.</returns>
        public string GetServerNamesAndSites()
        {
            // Walks the stack from the first level to the deepest and appends "/name" for each
            // selected Web; a List selection adds nothing here.
            string serverNamesAndSites = this.ServerName;
            // Stack.ToArray lists the top first, so the array is reversed to build the path from
            // the site root outward.
            object[] array = this.siteStack.ToArray();
            Array.Reverse(array);
            foreach (ToolStripSplitButton item in array)
            {
                if (item.Tag is Web)
                {
                    serverNamesAndSites += ((Web)item.Tag).ServerRelativeUrl.Substring(((Web)item.Tag).ServerRelativeUrl.LastIndexOf("/"));
                }
            }
            return serverNamesAndSites;
        }
        /// <summary>
        /// Gets the site collection (host->site collection).
        /// This may be the Server name as long as the SiteCollection tab contains the site collection and
        /// the site collection name does not also exist as a site name(which it normally should not).
        /// </summary>
        /// <returns>Returns the entire host-> site collection.</returns>
        public string GetServerNamesAndSiteCollecctions()
        {
            // Same value as ServerName, so it includes the site collection but no sub-sites.
            return this.ServerName;
        }
        /// <summary>
        /// Gets the site collection for the server
        /// </summary>
        /// <returns>Returns a string containing the shared collection</returns>
        public string GetServerSitesCollection()
        {
            // The "<<None>>" marker is turned into an empty string so that callers can concatenate
            // the result directly.
            if (this.siteCollectionTextBox.Text == "<<None>>")
                return string.Empty;
            return this.siteCollectionTextBox.Text;
        }
        /// <summary>
        /// Gets the sites below the site collection.
        /// </summary>
        public string GetServerSites()
        {
            // Same walk as GetServerNamesAndSites without the server prefix, e.g. two levels
            // "team" and "docs" give "/team/docs".
            string getServerSitesCollection = string.Empty;
            object[] array = this.siteStack.ToArray();
            Array.Reverse(array);
            foreach (ToolStripSplitButton item in array)
            {
                if (item.Tag is Web)
                {
                    getServerSitesCollection += ((Web)item.Tag).ServerRelativeUrl.Substring(((Web)item.Tag).ServerRelativeUrl.LastIndexOf("/"));
                }
            }
            return getServerSitesCollection;
        }
        /// <summary>
        /// Gets the lowest selected library or list.
        /// </summary>
        /// <returns>lowest order document library</returns>
        public string GetLibrary()
        {
            // Walks from the deepest level upward and returns the first List title found, or an
            // empty string when no list is selected.
            foreach (ToolStripSplitButton item in this.siteStack.ToArray())
            {
                if (item.Tag is List)
                {
                    return ((List)item.Tag).Title;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Handles choosing an entry from any breadcrumb drop-down, whether by the user or replayed
        /// by FullPath and SetPath.
        /// </summary>
        private void SiteMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripSplitButton ssb = (ToolStripSplitButton)((object[])((ToolStripMenuItem)sender).Tag)[0];
            ssb.Text = ((ToolStripMenuItem)sender).Text;
            ssb.Image = ((ToolStripMenuItem)sender).Image;
            // Sizes the button to its new caption plus 25 pixels for the image and the split
            // arrow.
            ssb.Width = 25 + (int)this.graphics.MeasureString(ssb.Text, ssb.Font).Width;
            // Choosing again from a shallower button removes every button above it, so the path is
            // cut back to that level before the new choice is loaded.
            if (this.siteStack.Contains(ssb))
            {
                while (this.siteStack.Peek() != ssb)
                {
                    var item = (ToolStripSplitButton)siteStack.Pop();
                    this.toolStrip.Items.Remove(item);
                }
            }
            // The Tag is set after the trimming so that LoadSubSites reads the new selection from
            // the top of the stack.
            ssb.Tag = ((object[])((ToolStripMenuItem)sender).Tag)[1];
            this.LoadSubSites();
        }

        /// <summary>
        /// Any exception is logged when debugging is active, and is rethrown only when
        /// Debugger.ThrowOnException is set; otherwise it is swallowed here.
        /// </summary>
        [MethodName("VerifyServerName")]
        private void VerifyServerName()
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
                debugger = Debugger.UserDebugger.StartMemberDebugging("NORTEVIA.DataProvider.SPBreadCrumb.Sub(Sub).VerifyServerName", null);
            try
            {
                if (ServerName == null)
                    return;
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("Method: SPBreadCrumb try server name 1");
                // A new context is built for the full ServerName, including the colon segment and
                // site collection, so the root web is the site-collection web.
                this.clientContext = new ClientContext(ServerName);
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("Method: ClientContext successful ServerName: " + ServerName);
                string userName = SharePointUser;
                string password = SharePointPassword;
                // A server name ending in ".onmicrosoft.com" uses the claims helper hooked into
                // every outgoing request, and no Credentials are set on the context.
                if (!string.IsNullOrEmpty(this.serverComboBox.Text) && this.serverComboBox.Text.ToLower().EndsWith(".onmicrosoft.com"))
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("Method: Setup Online Authentication");
                    this.sharePointConnection = new SharePointConnection(ServerName, userName, password, string.Empty, null, null, null, null,
                        _AdvancedSPConfig, true, null, false, true, false, false, null);
                    MsOnlineClaimsHelper clientInformation = new MsOnlineClaimsHelper(ServerName, userName, password, sharePointConnection);
                    clientContext.ExecutingWebRequest += new EventHandler<WebRequestEventArgs>(clientInformation.clientContext_ExecutingWebRequest);
                }
                else
                {
                    // With an ADFS location, the claims helper is attached and Credentials are
                    // still set below; without one, only Credentials are used.
                    if (!string.IsNullOrEmpty(ADFSLocation))
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("Method: Setup ADFS Authentication");
                        this.sharePointConnection = new SharePointConnection(ServerName, userName, password, string.Empty, HomeRealmDiscovery,
                            ADFSLocation, null, null, _AdvancedSPConfig, true, null, false, true, false, false, null);
                        MsOnlineClaimsHelper clientInformation = new MsOnlineClaimsHelper(ServerName, userName, password, this.sharePointConnection);
                        clientContext.ExecutingWebRequest += new EventHandler<WebRequestEventArgs>(clientInformation.clientContext_ExecutingWebRequest);
                    }
                    this.clientContext.Credentials = this.SharepointCredentials;
                }
                // rootWeb is replaced before the query runs, so it refers to the new context even
                // when ExecuteQuery then throws.
                rootWeb = clientContext.Web;
                clientContext.Load(rootWeb);
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("Method: Context Making Call to server.");
                // This is the only server round trip here; reaching the next line means the server
                // answered.
                clientContext.ExecuteQuery();
                this.protocolButton.Image = this.imageList.Images["Synchroniser.png"];
                // A successful check removes all old breadcrumbs, because they belong to the
                // previous context.
                while (this.siteStack.Count > 0)
                    this.toolStrip.Items.Remove((ToolStripItem)this.siteStack.Pop());
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("Method: End Sub");
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);
                    for (Exception innerException = ex.InnerException; innerException != null; innerException = innerException.InnerException)
                        debugger.InnerError(innerException);
                    debugger.LastException = ex;
                }
                // Rethrowing lets ConnectToServer show the error icon and tooltip; when it is not
                // rethrown, errors surface there only if LoadSubSites throws later.
                if (Debugger.ThrowOnException)
                    throw;
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("Method: End Sub");
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Shared by the connect button and the timer: it verifies the server, loads the first
        /// level and reports any failure on the protocol button.
        /// </summary>
        private void ConnectToServer()
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // The interim icon is set and DoEvents lets it paint before the blocking network
                // calls start.
                this.protocolButton.Image = this.imageList.Images["web.GIF"];
                System.Windows.Forms.Application.DoEvents();
                if (this.ServerName != null)
                {
                    this.VerifyServerName();
                    this.LoadSubSites();
                }
                this.protocolButton.ToolTipText = string.Empty;
            }
            catch (Exception ex)
            {
                // Errors whose message contains "not working" get the warning icon, all others the
                // error icon; the tooltip shows the message and, when present, the inner
                // exception's message.
                if (ex.Message.ToLower().Contains("not working"))
                    this.protocolButton.Image = this.imageList.Images["warning16x16.ico"];
                else
                    this.protocolButton.Image = this.imageList.Images["Erreur.png"];
                this.protocolButton.ToolTipText = ex.Message + Environment.NewLine + (ex.InnerException != null ? ex.InnerException.Message : null);
                this.ClearBreadCrumbs();
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Removes every breadcrumb button from both the stack and the toolbar, leaving the fixed
        /// address fields.
        /// </summary>
        private void ClearBreadCrumbs()
        {
            if (this.siteStack != null)
            {
                while (this.siteStack.Count > 0)
                    this.toolStrip.Items.Remove((ToolStripItem)this.siteStack.Pop());
            }
        }

        private void ProtocolMenuItem_Click(object sender, EventArgs e)
        {
            // Picking a protocol from the drop-down only changes the text; the reconnect comes
            // from the timer.
            this.protocolButton.Text = ((ToolStripMenuItem)sender).Text;
            this.RestartTimer();
        }

        /// <summary>
        /// Handles protocol and server text changes: it keeps the "!" marker in step with https,
        /// strips a scheme pasted into the server box and resizes the box.
        /// </summary>
        private void ServerOrProtocol_TextChanged(object sender, EventArgs e)
        {
            if (this.protocolButton.Text != null)
            {
                // Switching to https puts "!" into an empty colon box; switching away removes it,
                // so ServerName adds a ":" part only for real text.
                if (this.protocolButton.Text.ToLower() == "https://")
                {
                    if (this.webAppTextBox.Text == "")
                        this.webAppTextBox.Text = "!";
                }
                else if (this.webAppTextBox.Text == "!")
                    this.webAppTextBox.Text = "";
            }
            // Reassigning Text raises TextChanged again; on that pass there is nothing left to
            // strip, so the loop ends.
            if (this.serverComboBox.Text.ToLower().StartsWith("http://"))
                this.serverComboBox.Text = this.serverComboBox.Text.Substring(7);
            if (this.serverComboBox.Text.ToLower().StartsWith("https://"))
                this.serverComboBox.Text = this.serverComboBox.Text.Substring(8);
            this.serverComboBox.Text = this.serverComboBox.Text.Trim(new char[1]
            {
              '/'
            });
            // Width is the measured text plus 27 pixels, never below MiniumServerTextWidth, e.g. a
            // 60-pixel name gives 87 unless the minimum is larger.
            int width = 27 + (int)this.graphics.MeasureString(this.serverComboBox.Text, this.serverComboBox.Font).Width;
            if (width < this.MiniumServerTextWidth)
                width = this.MiniumServerTextWidth;
            this.serverComboBox.Width = width;
            // Replaces the light gray placeholder colour once real text is present.
            this.serverComboBox.ForeColor = this.ForeColor;
        }

        /// <summary>
        /// Stops a pending connect while the logon dialog is open and restarts it afterwards only
        /// if it had been running.
        /// </summary>
        private void LogonButton_Click(object sender, EventArgs e)
        {
            bool enabled = this.refreshTimer.Enabled;
            this.StopTimer();
            // The result holds the user and password, optionally followed by the ADFS location and
            // the home realm; a null result leaves all four values unchanged.
            string[] login = FrmRequestCredentialsADFS.GetLogin(null, "Connect to site", this.SharePointUser, this.SharePointPassword, this.ADFSLocation, this.HomeRealmDiscovery);
            if (login != null)
            {
                // Each setter restarts the timer on its own when its value changes, so new
                // credentials lead to a reconnect even if no connect was pending.
                this.SharePointUser = login[0];
                this.SharePointPassword = login[1];
                if (login.Length > 2)
                    this.ADFSLocation = login[2];
                if (login.Length > 3)
                    this.HomeRealmDiscovery = login[3];
            }
            if (enabled)
                this.RestartTimer();
        }

        public ICredentials SharepointCredentials
        {
            get
            {
                ICredentials sharepointCredentials;
                if (string.IsNullOrEmpty(this.SharePointUser))
                    return CredentialCache.DefaultCredentials;
                try
                {
                    // A separator counts only after the first character; a leading '\' or '@'
                    // falls through to the plain-name case.
                    if (this.SharePointUser.IndexOf("\\") > 0)
                    {
                        string[] strArray = this.SharePointUser.Split(new char[1]
                        {
                          '\\'
                        }, StringSplitOptions.RemoveEmptyEntries);
                        sharepointCredentials = new NetworkCredential(strArray[1], this.SharePointPassword, strArray[0]);
                    }
                    else if (this.SharePointUser.IndexOf("@") > 0)
                    {
                        string[] strArray = this.SharePointUser.Split(new char[1]
                        {
                          '@'
                        }, StringSplitOptions.RemoveEmptyEntries);
                        sharepointCredentials = new NetworkCredential(strArray[0], this.SharePointPassword, strArray[1]);
                    }
                    else
                        sharepointCredentials = new NetworkCredential(this.SharePointUser, this.SharePointPassword, string.Empty);
                }
                catch
                {
                    // Malformed names end up here, e.g. "dom\" splits to ["dom"], reading index 1
                    // throws, and the default credentials are returned.
                    sharepointCredentials = CredentialCache.DefaultCredentials;
                }
                return sharepointCredentials;
            }
        }

        /// <summary>
        /// Opening the list switches from the gray placeholder colour to the control's normal
        /// colour.
        /// </summary>
        private void ServerComboBox_DropDown(object sender, EventArgs e)
        {
            this.serverComboBox.ForeColor = this.ForeColor;
        }

        /// <summary>
        /// Removes leading slashes and sizes the site-collection box by the same rule as the server
        /// box: the measured text plus 27 pixels, at least MiniumServerTextWidth.
        /// </summary>
        private void SiteCollectionTextBox_TextChanged(object sender, EventArgs e)
        {
            this.siteCollectionTextBox.Text = this.siteCollectionTextBox.Text.TrimStart(new char[1]
            {
              '/'
            });
            int width = 27 + (int)this.graphics.MeasureString(this.siteCollectionTextBox.Text, this.siteCollectionTextBox.Font).Width;
            if (width < this.MiniumServerTextWidth)
                width = this.MiniumServerTextWidth;
            this.siteCollectionTextBox.Width = width;
            this.siteCollectionTextBox.ForeColor = this.ForeColor;
        }

        /// <summary>
        /// Stops the pending countdown so a manual connect is not followed by a second timer-driven
        /// one.
        /// </summary>
        private void ConnectButton_Click(object sender, EventArgs e)
        {
            StopTimer();

            ConnectToServer();
        }

        /// <summary>
        /// The timer is stopped first, so each countdown triggers at most one connect attempt; an
        /// empty server box skips it.
        /// </summary>
        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            this.StopTimer();
            if (!this.HasServerText())
                return;
            this.ConnectToServer();
        }

        /// <summary>
        /// components owns the image list and the refresh timer created in InitializeComponent, so
        /// disposing it releases both.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed toolbar items in display order: connect, logon, separator, protocol,
        /// server, ":", the colon box, "/" and site collection. Breadcrumb buttons are later
        /// appended after these, and the image keys set here are the names that the rest of the
        /// class looks up.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(SPBreadCrumb));
            toolStrip = new ToolStrip();
            connectButton = new ToolStripButton();
            logonButton = new ToolStripButton();
            logonSeparator = new ToolStripSeparator();
            protocolButton = new ToolStripSplitButtonChangeAware();
            httpMenuItem = new ToolStripMenuItem();
            httpsMenuItem = new ToolStripMenuItem();
            serverComboBox = new ToolStripComboBoxChangeAware();
            webAppSeparatorLabel = new ToolStripLabel();
            webAppTextBox = new ToolStripTextBoxChangeAware();
            siteCollectionSeparatorLabel = new ToolStripLabel();
            siteCollectionTextBox = new ToolStripTextBoxChangeAware();
            imageList = new ImageList(components);
            refreshTimer = new Timer(components);
            toolStrip.SuspendLayout();
            SuspendLayout();
            toolStrip.BackColor = Color.Transparent;
            toolStrip.Dock = DockStyle.Fill;
            toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip.Items.AddRange(new ToolStripItem[9]
            {
                connectButton,
                logonButton,
                logonSeparator,
                protocolButton,
                serverComboBox,
                webAppSeparatorLabel,
                webAppTextBox,
                siteCollectionSeparatorLabel,
                siteCollectionTextBox
            });
            toolStrip.Location = new Point(0, 0);
            toolStrip.Name = "toolStrip";
            toolStrip.Size = new Size(561, 26);
            toolStrip.TabIndex = 0;
            toolStrip.Text = "toolStrip1";
            connectButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            connectButton.Image = (Image)componentResourceManager.GetObject("ffae");
            connectButton.ImageTransparentColor = Color.Magenta;
            connectButton.Name = "connectButton";
            connectButton.Size = new Size(23, 23);
            connectButton.Text = "Connect to site...";
            connectButton.Click += new EventHandler(this.ConnectButton_Click);
            logonButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            logonButton.Image = (Image)componentResourceManager.GetObject("ffaf");
            logonButton.ImageTransparentColor = Color.Magenta;
            logonButton.Name = "logonButton";
            logonButton.Size = new Size(23, 23);
            logonButton.Text = "Show/Refresh Logon Dialog ...";
            logonButton.Click += new EventHandler(this.LogonButton_Click);
            logonSeparator.Name = "logonSeparator";
            logonSeparator.Size = new Size(6, 26);
            protocolButton.DropDownItems.AddRange(new ToolStripItem[2]
            {
                httpMenuItem,
                httpsMenuItem
            });
            protocolButton.Image = (Image)componentResourceManager.GetObject("protocolButton.Image");
            protocolButton.ImageTransparentColor = Color.Magenta;
            protocolButton.Name = "protocolButton";
            protocolButton.Size = new Size(74, 23);
            protocolButton.Text = "http://";
            protocolButton.TextChanged += new EventHandler(this.ServerOrProtocol_TextChanged);
            httpMenuItem.Name = "httpMenuItem";
            httpMenuItem.Size = new Size(114, 22);
            httpMenuItem.Text = "http://";
            httpMenuItem.Click += new EventHandler(this.ProtocolMenuItem_Click);
            httpsMenuItem.Name = "httpsMenuItem";
            httpsMenuItem.Size = new Size(114, 22);
            httpsMenuItem.Text = "https://";
            httpsMenuItem.Click += new EventHandler(this.ProtocolMenuItem_Click);
            serverComboBox.AutoCompleteMode = AutoCompleteMode.Suggest;
            serverComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            serverComboBox.AutoSize = false;
            serverComboBox.DropDownWidth = 140;
            serverComboBox.ForeColor = Color.LightGray;
            serverComboBox.Name = "serverComboBox";
            serverComboBox.Size = new Size(98, 23);
            serverComboBox.Text = "Server";
            serverComboBox.DropDown += new EventHandler(this.ServerComboBox_DropDown);
            serverComboBox.TextUpdate += new EventHandler(this.ServerOrProtocol_TextChanged);
            serverComboBox.TextChanged += new EventHandler(this.ServerOrProtocol_TextChanged);
            webAppSeparatorLabel.Name = "webAppSeparatorLabel";
            webAppSeparatorLabel.Size = new Size(10, 23);
            webAppSeparatorLabel.Text = ":";
            webAppTextBox.Name = "webAppTextBox";
            webAppTextBox.Size = new Size(36, 26);
            webAppTextBox.Text = "";
            siteCollectionSeparatorLabel.Name = "siteCollectionSeparatorLabel";
            siteCollectionSeparatorLabel.Size = new Size(12, 23);
            siteCollectionSeparatorLabel.Text = "/";
            siteCollectionTextBox.AutoCompleteMode = AutoCompleteMode.Suggest;
            siteCollectionTextBox.AutoSize = false;
            siteCollectionTextBox.ForeColor = Color.LightGray;
            siteCollectionTextBox.Name = "siteCollectionTextBox";
            siteCollectionTextBox.Size = new Size(84, 23);
            siteCollectionTextBox.Text = "<<None>>";
            siteCollectionTextBox.TextChanged += new EventHandler(this.SiteCollectionTextBox_TextChanged);
            imageList.ImageStream = (ImageListStreamer)componentResourceManager.GetObject("fae1");
            imageList.TransparentColor = Color.Transparent;
            imageList.Images.SetKeyName(0, "Erreur.png");
            imageList.Images.SetKeyName(1, "Synchroniser.png");
            imageList.Images.SetKeyName(2, "warning16x16.ico");
            imageList.Images.SetKeyName(3, "web.GIF");
            imageList.Images.SetKeyName(4, "DocLibrary.gif");
            imageList.Images.SetKeyName(5, "document.gif");
            imageList.Images.SetKeyName(6, "EventLog32.png");
            refreshTimer.Interval = 5000;
            refreshTimer.Tick += new EventHandler(this.RefreshTimer_Tick);
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(toolStrip);
            DoubleBuffered = true;
            Name = "SPBreadCrumb";
            Size = new Size(561, 26);
            toolStrip.ResumeLayout(false);
            toolStrip.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
