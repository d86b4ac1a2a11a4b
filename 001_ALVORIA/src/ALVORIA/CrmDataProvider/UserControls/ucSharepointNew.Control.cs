/*
 * Provides a WinForms control that collects SharePoint connection settings, validates them by
 * opening a connection and then lets the user browse sites and libraries in a breadcrumb
 * toolstrip. The settings are a server URL plus either user, password and ADFS endpoints or a
 * serialized server-to-server connection. btnValidate_Click builds a CtrlSharepointAbstractor over
 * either the REST client or the SOAP connection, stores it in m_spConenction and adds a root
 * drop-down button to tsNavigator. tsNavigator_ItemAdded pushes every added item onto
 * NavigationStack, which LoadPath and HasLibrarySelected peek to find the current level. Save
 * packs the fields and the chosen library into a string dictionary, and Load(string, bool)
 * restores them, validates again and navigates back to the saved path. btnConfirm_Click hands the
 * context URL, library and credentials to OnConfirmSPConnection subscribers.
 */
using Microsoft.SharePoint.Client;
using SharepointRESTAPI;
using SPAbstraction;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Text;
using System.Windows.Forms;
using IDebugHandler = SharepointRESTAPI.Debugging.IDebugHandler;
using MissingConsentException = SharepointRESTAPI.Exceptions.MissingConsentException;
using Strings = ALVORIA.CrmDataProvider.Resources.Strings;
using System.Reflection;
using ALVORIA.CrmDataProvider.PerfectCoding;
using static ALVORIA.CrmDataProvider.ADAL.Server2Server.AdalTokenInfo;
using ALVORIA.CrmDataProvider.WebService;
using ALVORIA.CrmDataProvider.ADAL.Server2Server;
using ALVORIA.CrmDataProvider.Exceptions;
using ALVORIA.CrmDataProvider.Forms;

namespace ALVORIA.CrmDataProvider.UserControls
    {
    /// <summary>
    /// Keeps the input fields, the open connection and the navigation history together, so every
    /// public property reads live control or toolstrip state rather than cached values.
    /// </summary>
    public class ucSharepointNew : UserControl
        {
        /// <summary>
        /// libraryUrl is the pair built by LibraryUrl: Item1 is the display path of chosen names
        /// and Item2 is the server-relative URL; the user name and password are passed exactly as
        /// typed.
        /// </summary>
        public delegate void ConfirmSPConnection(string contextUri, Tuple<String, String> libraryUrl, String inSPUserName, String inSPPassword);

        /// <summary>
        /// Raised only from btnConfirm_Click, which Commit and EvaluateConnection also reach; with
        /// no subscriber, confirming does nothing.
        /// </summary>
        public event ConfirmSPConnection OnConfirmSPConnection;

        /// <summary>
        /// Holds every item ever added to tsNavigator, in the order added, so Peek returns the most
        /// recently added one as the current navigation level.
        /// </summary>
        Stack<ToolStripItem> m_navigator;
        /// <summary>
        /// Static, so all instances share one list; each constructor replaces it with its own
        /// designer imageList, and the last control constructed supplies the images for all.
        /// </summary>
        static ImageList m_imageList;
        /// <summary>
        /// When true, EnableEvaluation keeps Validate disabled until both user name and password
        /// are filled.
        /// </summary>
        bool m_requiresCredentials;
        /// <summary>
        /// Set by btnValidate_Click and set to null by btnReset_Click; LibraryUrl and
        /// DefaultLibraryUrl compute the URL half of their result only while it is non-null.
        /// </summary>
        CtrlSharepointAbstractor m_spConenction;
        internal CtrlSharepointAbstractor SharepointConnection => m_spConenction;
        /// <summary>
        /// Null whenever no validation has produced a connection.
        /// </summary>
        internal Web CurrentWeb => m_spConenction?.Web;
        /// <summary>
        /// Serialized server-to-server connection; the setter switches Server2ServerActive on
        /// whenever it receives a non-empty value, but a null or empty value does not switch it
        /// off.
        /// </summary>
        string m_adalConnection;
        /// <summary>
        /// Registered with SPDebug just before a REST connection is opened in btnValidate_Click.
        /// </summary>
        IDebugHandler m_debugCallback = new GenericSPRESTAPIDebugHandler();

        /// <summary>
        /// The designer already checks cbSOAP, so the two SOAP assignments below raise no
        /// CheckedChanged; they just fix SOAP as the starting transport. ItemAdded must be wired
        /// before any validation, or NavigationStack would miss the root button.
        /// </summary>
        public ucSharepointNew()
            {
            InitializeComponent();
            ImageList = imageList;
            NavigationStack = new Stack<ToolStripItem>();
            panelTreeView.Visible = false;
            tsNavigator.ItemAdded += new ToolStripItemEventHandler(tsNavigator_ItemAdded);
            UseSharepointRESTAPI = false;
            cbSOAP.Checked = true;
            }

        /// <summary>
        /// A silent instance never shows MessageBox errors from Load or btnValidate_Click; errors
        /// still go to the log text box.
        /// </summary>
        public ucSharepointNew(bool inSilent) : this()
            {
            m_inSilent = inSilent;
            }

        /// <summary>
        /// Uses the first root drop-down button in the navigator; with no connection made yet, or
        /// on any exception, the result is an empty string.
        /// </summary>
        public string ContextUrl
            {
            get
                {
                try
                    {
                    foreach(ToolStripItem l_clickedItem in tsNavigator.Items)
                        {
                        if(l_clickedItem is CtrlSharepointToolStripDropDownButton)
                            {
                            return ((CtrlSharepointToolStripDropDownButton)l_clickedItem).GetSharepointAbstractor().ClientContextUrl;
                            }
                        }
                    }
                catch { }
                return string.Empty;
                }
            }

        /// <summary>
        /// Like LibraryUrl, but for any navigator button with no item chosen yet it picks one from
        /// that button's drop-down. It tries three passes in turn: a name matching *.aspx* or
        /// *.html*, then a URL matching those patterns, then any menu item. Within each pass the
        /// loop never breaks, so the last match wins. Every button appends "/" + name to the path,
        /// while the URL is overwritten, so the URL always reflects the last button processed.
        /// </summary>
        public Tuple<String, String> DefaultLibraryUrl
            {
            get
                {
                ToolStripItem l_defaultLibraryConfigured = null;
                string l_currentPath = string.Empty;
                string l_currentUrl = string.Empty;

                try
                    {
                    foreach(ToolStripItem l_item in tsNavigator.Items)
                        {
                        ICtrlSharepointToolStripButton l_castedButton = l_item as ICtrlSharepointToolStripButton;
                        if(l_castedButton == null)
                            {
                            continue;
                            }

                        // Reassigned for each button, so a choice made for an earlier button never
                        // carries over to a later one.
                        l_defaultLibraryConfigured = l_castedButton.AsCtrlSharepointToolStripItem();
                        if(l_defaultLibraryConfigured == null)
                            {
                            // A button whose item is unset but which is not a
                            // ToolStripDropDownButton throws here, and the outer catch returns
                            // whatever path and URL were built up to that point.
                            foreach(ToolStripItem l_menuItem in ((ToolStripDropDownButton)l_item).DropDown.Items)
                                {
                                try
                                    {
                                    // The per-item try skips drop-down entries that are not
                                    // ICtrlSharepointToolStripMenuItem, because the cast throws
                                    // for them.
                                    var l_test = ((ICtrlSharepointToolStripMenuItem)l_menuItem).AsSharepointToolStripItem().GetName();
                                    if (l_test.Like("*.aspx*") || l_test.Like("*.html*"))
                                        {
                                        l_defaultLibraryConfigured = l_menuItem;
                                        }
                                    }
                                catch { }
                                }


                            if(l_defaultLibraryConfigured == null)
                                {
                                foreach(ToolStripItem l_menuItem in ((ToolStripDropDownButton)l_item).DropDown.Items)
                                    {
                                    try
                                        {
                                        var l_test = ((ICtrlSharepointToolStripMenuItem)l_menuItem).AsSharepointToolStripItem().GetUrl();
                                        if (l_test.Like("*.aspx*") || l_test.Like("*.html*"))
                                            {
                                            l_defaultLibraryConfigured = l_menuItem;
                                            }
                                        }
                                    catch { }
                                    }
                                }

                            if(l_defaultLibraryConfigured == null)
                                {
                                foreach(ToolStripItem l_menuItem in ((ToolStripDropDownButton)l_item).DropDown.Items)
                                    {
                                    if(l_menuItem is ICtrlSharepointToolStripMenuItem)
                                        {
                                        l_defaultLibraryConfigured = l_menuItem;
                                        }
                                    }
                                }
                            }

                        // List view items already carry a server-relative URL, so no trimming is
                        // needed on this branch.
                        if(l_defaultLibraryConfigured is ICtrlSharepointListViewItem)
                            {
                            var l_spContextSelectedDoc = ((ICtrlSharepointListViewItem)l_defaultLibraryConfigured).AsCtrlSharepointListViewItem();

                            l_currentPath += "/" + l_spContextSelectedDoc.Title;
                            l_currentUrl = "/" + l_spContextSelectedDoc.ServerRelativeUrl;
                            }
                        else if(l_defaultLibraryConfigured is ICtrlSharepointToolStripMenuItem)
                            {
                            var l_spContextSelectedDoc = ((ICtrlSharepointToolStripMenuItem)l_defaultLibraryConfigured).AsSharepointToolStripItem();
                            l_currentPath += "/" + l_spContextSelectedDoc.GetName();
                            if(m_spConenction != null)
                                {
                                string l_tmpSubstring = string.Empty;
                                // Example: GetUrl "/sites/a/Shared Documents/Forms/AllItems.aspx"
                                // ends with aspx and contains "forms", so it is cut at the last
                                // '/' to "/sites/a/Shared Documents/Forms". Trimming slashes and
                                // re-prefixing gives "/sites/a/Shared Documents/Forms". EndsWith
                                // here is case-sensitive, while the "forms" test compares the
                                // lower-cased URL.
                                if(l_spContextSelectedDoc.GetUrl().EndsWith(@"aspx") && l_spContextSelectedDoc.GetUrl().ToLower().Contains(@"forms"))
                                    {
                                    l_tmpSubstring = l_spContextSelectedDoc.GetUrl().Substring(0, l_spContextSelectedDoc.GetUrl().LastIndexOf(@"/")).Trim(new char[] { '/' });
                                    }
                                else
                                    {
                                    l_tmpSubstring = l_spContextSelectedDoc.GetUrl().Trim(new char[] { '/' });
                                    }
                                l_currentUrl = "/" + l_tmpSubstring;
                                }
                            }
                        }
                    }
                catch { }
                // On an exception this returns the partial path and URL accumulated before the
                // failure, not an empty pair.
                return new Tuple<String, string>(l_currentPath, l_currentUrl);
                }
            }

        /// <summary>
        /// Returns null rather than throwing when no connection exists, because the
        /// NullReferenceException is swallowed.
        /// </summary>
        public string ClientContextUri
            {
            get
                {
                try
                    {
                    return m_spConenction.ClientContextUrl;
                    }
                catch { }
                return null;
                }
            }

        public string AdalSharepointConnection
            {
            get { return m_adalConnection; }
            // Load(string, string) and btnValidate_Click rely on this side effect to turn
            // server-to-server mode on. btnReset_Click and the error handlers set null here, which
            // leaves the mode unchanged.
            set
                {
                m_adalConnection = value;
                if(!string.IsNullOrEmpty(m_adalConnection))
                    this.Server2ServerActive = true;

                }
            }

        /// <summary>
        /// Only the constructor assigns the stack; after that, items are added to it only by
        /// tsNavigator_ItemAdded.
        /// </summary>
        internal Stack<ToolStripItem> NavigationStack
            {
            get { return m_navigator; }
            private set { m_navigator = value; }
            }

        internal static ImageList ImageList
            {
            get { return m_imageList; }
            private set { m_imageList = value; }
            }

        bool m_useSharepointAPIbyDefault = false;
        /// <summary>
        /// The field and cbSOAP.Checked are kept as inverses. Setting the checkbox fires
        /// cbSOAP_CheckedChanged, which writes this property back with the same value, and that
        /// second write changes nothing, so no loop occurs.
        /// </summary>
        public bool UseSharepointRESTAPI
            {
            get { return m_useSharepointAPIbyDefault; }
            set
                {
                m_useSharepointAPIbyDefault = value;
                cbSOAP.Checked = !value;
                }
            }

        bool m_listSitesOnLibrary = true;
        /// <summary>
        /// The REST transport always reports false regardless of the stored flag.
        /// </summary>
        public bool ListSites
            {
            get
                {
                if (this.UseSharepointRESTAPI)
                    return false;
                return m_listSitesOnLibrary;
                }
            set { m_listSitesOnLibrary = value; }
            }


        bool m_showLog = true;
        /// <summary>
        /// Controls both whether btnValidate_Click routes Debugger output into txtDebug and whether
        /// ChangeUIState shows the debug panel.
        /// </summary>
        public bool ShowLog
            {
            get { return m_showLog; }
            set { m_showLog = value; }
            }

        public bool RequiresCredentials
            {
            get { return m_requiresCredentials; }
            set { m_requiresCredentials = value; }
            }

        /// <summary>
        /// Subscribed to Debugger.OnLogObjectCollectorEvent only for the duration of
        /// btnValidate_Click; it appends each entry as its own line.
        /// </summary>
        private void WriteLog(DebugLine debugLine)
            {
            this.txtDebug.Text += debugLine + Environment.NewLine;
            }


        #region Library Url

        /// <summary>
        /// Builds the result only from items actually chosen on each navigator button, and buttons
        /// without a choice add nothing. Example: buttons with chosen menu items named "Sub" (URL
        /// "/sites/Sub") and "Documents" (URL "/sites/Sub/Documents/Forms/AllItems.aspx") give the
        /// path "/Sub/Documents" and the URL "/sites/Sub/Documents/Forms".
        /// </summary>
        public Tuple<String, String> LibraryUrl
            {
            get
                {
                ToolStripItem l_clickedItem = null;
                string l_currentPath = string.Empty;
                string l_currentUrl = string.Empty;

                try
                    {
                    foreach(ToolStripItem l_item in tsNavigator.Items)
                        {
                        ICtrlSharepointToolStripButton l_castedButton = l_item as ICtrlSharepointToolStripButton;
                        if(l_castedButton != null)
                            {
                            l_clickedItem = l_castedButton.AsCtrlSharepointToolStripItem();
                            if(l_clickedItem is ICtrlSharepointListViewItem)
                                {
                                var l_spContextSelectedDoc = ((ICtrlSharepointListViewItem)l_clickedItem).AsCtrlSharepointListViewItem();

                                l_currentPath += @"/" + l_spContextSelectedDoc.Title;
                                l_currentUrl = @"/" + l_spContextSelectedDoc.ServerRelativeUrl;
                                }
                            else if(l_clickedItem is ICtrlSharepointToolStripMenuItem)
                                {
                                var l_spContextSelectedDoc = ((ICtrlSharepointToolStripMenuItem)l_clickedItem).AsSharepointToolStripItem();
                                l_currentPath += @"/" + l_spContextSelectedDoc.GetName();
                                if (m_spConenction != null)
                                    {
                                    string l_tmpSubstring = string.Empty;
                                    if (l_spContextSelectedDoc.GetUrl().EndsWith(@"aspx") &&
                                        l_spContextSelectedDoc.GetUrl().ToLower().Contains(@"forms"))
                                        {
                                        // Drops the final page segment of a forms view URL;
                                        // without the forms test, a plain library URL keeps its
                                        // whole path apart from surrounding slashes.
                                        l_tmpSubstring = l_spContextSelectedDoc.GetUrl().Substring(0, l_spContextSelectedDoc.GetUrl().LastIndexOf(@"/")).Trim(new char[] { '/' });
                                        }
                                    else
                                        {
                                        l_tmpSubstring = l_spContextSelectedDoc.GetUrl().Trim(new char[] { '/' });
                                        }

                                    // Overwritten, not appended, so only the deepest chosen item's
                                    // URL survives.
                                    l_currentUrl = @"/" + l_tmpSubstring;
                                    }
                                }
                            }
                        }
                    }
                catch { }
                return new Tuple<String, String>(l_currentPath, l_currentUrl);
                }
            }
        #endregion

        /// <summary>
        /// True only when the top of the stack is a button whose chosen item is a menu item; a
        /// chosen list view item gives false. An empty stack makes Peek throw
        /// InvalidOperationException, which is caught, so the result is false.
        /// </summary>
        public bool HasLibrarySelected
            {
            get
                {
                try
                    {
                    ICtrlSharepointToolStripButton l_clickedItem = NavigationStack.Peek() as ICtrlSharepointToolStripButton;
                    if(l_clickedItem != null)
                        {
                        return l_clickedItem.AsCtrlSharepointToolStripItem() != null &&
                               l_clickedItem.AsCtrlSharepointToolStripItem() is ICtrlSharepointToolStripMenuItem;
                        }
                    }
                catch { }
                return false;
                }
            }


        /// <summary>
        /// Runs the same path as clicking Confirm; exceptions thrown by event subscribers are
        /// swallowed here.
        /// </summary>
        public void Commit()
            {
            try
                {
                btnConfirm_Click(null, new EventArgs());
                }
            catch { }
            }

        CrmService2011 m_crmConnection;
        /// <summary>
        /// Assigning the same instance again does nothing; otherwise the Load from CRM button is
        /// shown only while a connection is set.
        /// </summary>
        public CrmService2011 CrmConnection
            {
            get { return m_crmConnection; }
            set
                {
                if(value != m_crmConnection)
                    {
                    m_crmConnection = value;
                    btnLoadFromCrm.Visible = m_crmConnection != null;
                    }
                }
            }

        /// <summary>
        /// Every toolstrip addition is pushed, including both items btnValidate_Click adds, so
        /// LoadPath's Peek sees the newest level after each navigation step.
        /// </summary>
        private void tsNavigator_ItemAdded(object sender, ToolStripItemEventArgs e)
            {
            NavigationStack.Push(e.Item);
            }

        /// <summary>
        /// Assigning the text boxes fires URL_Ctrl_Changed for the server, user and password
        /// fields, which refreshes the Validate button. Server-to-server mode is forced off before
        /// the connection is opened.
        /// </summary>
        public void Load(string inSPName, string inUser, string inPwd, string inAdfs, string inHRAdfs)
            {
            this.txtSharepoint.Text = inSPName;
            txtUserName.Text = inUser;
            txtPassword.Text = inPwd;
            txtAdfs.Text = inAdfs;
            txtHomeRealmAdfs.Text = inHRAdfs;
            this.Server2ServerActive = false;

            btnValidate_Click(this.btnValidate, new EventArgs());
            }

        /// <summary>
        /// A non-empty connection turns server-to-server mode on through the property setter; an
        /// empty one leaves the current mode as it is.
        /// </summary>
        public void Load(string inSPName, string inAdalConnection)
            {
            this.txtSharepoint.Text = inSPName;
            this.AdalSharepointConnection = inAdalConnection;
            btnValidate_Click(this.btnValidate, new EventArgs());
            }

        /// <summary>
        /// The keys are fixed and distinct, so Dictionary.Add cannot throw for duplicates.
        /// loadDefaultLibrary chooses DefaultLibraryUrl, which fills in buttons that have no
        /// choice, over LibraryUrl. With serialize, the dictionary is binary-formatted,
        /// Base64-encoded and, when encrypt is true, passed through Encrypt. Otherwise a tagged
        /// text form is returned.
        /// </summary>
        public string Save(bool loadDefaultLibrary = false, bool encrypt = true, bool serialize = true)
            {
            Dictionary<String, String> l_settings = new Dictionary<string, string>();

            l_settings.Add(@"SharepointServer", this.txtSharepoint.Text);
            l_settings.Add(@"SharepointUser", this.txtUserName.Text);
            l_settings.Add(@"SharepointPwd", this.txtPassword.Text);
            l_settings.Add(@"Adfs", this.txtAdfs.Text);
            l_settings.Add(@"HomeRealmAdfs", this.txtHomeRealmAdfs.Text);
            l_settings.Add(@"ContextUrl", this.ContextUrl);

            Tuple<string, string> l_libraryUrl = null;
            if (loadDefaultLibrary)
                {
                l_libraryUrl = this.DefaultLibraryUrl;
                }
            else
                {
                l_libraryUrl = this.LibraryUrl;
                }

            // Item1, the display path of chosen names, is what Load later feeds to LoadPath; Item2
            // is stored alongside it.
            l_settings.Add(@"LibraryUrl", l_libraryUrl.Item1);
            l_settings.Add(@"LibraryServerRelativeUrl", l_libraryUrl.Item2);
            // May be null; the dictionary stores null values as they are.
            l_settings.Add(@"AdalSharepointConnection", this.AdalSharepointConnection);
            // bool.ToString yields "True" or "False", which Load reads back with Like and
            // bool.Parse.
            l_settings.Add(@"AdalEnabled", this.Server2ServerActive.ToString());
            l_settings.Add(@"NoApiEnabled", this.cbDisableApi.Checked.ToString());
            l_settings.Add(@"UseSharepointAPI", (!cbSOAP.Checked).ToString());

            if(serialize)
                {
                BinaryFormatter l_bf = new BinaryFormatter();
                MemoryStream l_ms = new MemoryStream();
                l_bf.Serialize(l_ms, l_settings);
                string l_serializedString = Convert.ToBase64String(l_ms.ToArray());

                if(encrypt)
                    {
                    return l_serializedString.Encrypt();
                    }

                return l_serializedString;
                }
            // Text form, e.g. a null value for "Adfs" is replaced by an empty string before
            // encoding, giving a segment "Adfs<VALUE>" + encoded + "</VALUE>" after the leading
            // "<START></START>". Load below does not read this form.
            StringBuilder l_normalString = new StringBuilder(@"<START></START>");

            foreach(var l_set in l_settings)
                {
                l_normalString.Append(l_set.Key + @"<VALUE>" + (l_set.Value ?? string.Empty).ToBase64(Encoding.ASCII, false) + @"</VALUE>");
                }
            return l_normalString.ToString();
            }

        /// <summary>
        /// Expects the string Save produces with its default arguments: the input is decrypted,
        /// Base64-decoded and deserialized. Blank input returns at once, and any failure in these
        /// steps reaches the outer catch.
        /// </summary>
        public void Load(string inSettings, bool inOverrideAdal = true)
            {
            if(string.IsNullOrWhiteSpace(inSettings))
                return;


            try
                {
                MemoryStream l_ms = new MemoryStream(Convert.FromBase64String(inSettings.Decrypt()));
                BinaryFormatter l_bf = new BinaryFormatter();
                // The binder limits deserialization to the string dictionary and its parts;
                // anything else throws before an object is built.
                l_bf.Binder = new SettingsBinder();
                var l_dic = (Dictionary<String, String>)l_bf.Deserialize(l_ms);

                // Each key sits in its own try, so a missing or malformed value skips just that
                // field and the rest still load.
                try
                    {
                    if (l_dic.ContainsKey(@"UseSharepointAPI"))
                        {
                        // Restored first so that the validation below uses the saved transport;
                        // the setter already updates cbSOAP, and the next line repeats that.
                        this.UseSharepointRESTAPI = bool.Parse(l_dic[@"UseSharepointAPI"]);
                        cbSOAP.Checked = !this.UseSharepointRESTAPI;
                        }
                    }
                catch { }

                try
                    {
                    if(l_dic.ContainsKey(@"SharepointServer"))
                        {
                        this.txtSharepoint.Text = l_dic[@"SharepointServer"];
                        }
                    }
                catch { }

                try
                    {
                    if(l_dic.ContainsKey(@"SharepointUser"))
                        {
                        this.txtUserName.Text = l_dic[@"SharepointUser"];
                        }
                    }
                catch { }

                try
                    {
                    if(l_dic.ContainsKey(@"SharepointPwd"))
                        {
                        this.txtPassword.Text = l_dic[@"SharepointPwd"];
                        }
                    }
                catch { }

                try
                    {
                    if(l_dic.ContainsKey(@"Adfs"))
                        {
                        this.txtAdfs.Text = l_dic[@"Adfs"];
                        }
                    }
                catch { }

                try
                    {
                    if(l_dic.ContainsKey(@"HomeRealmAdfs"))
                        {
                        this.txtHomeRealmAdfs.Text = l_dic[@"HomeRealmAdfs"];
                        }
                    }
                catch { }

                try
                    {
                    if(l_dic.ContainsKey(@"AdalEnabled"))
                        {
                        // Read before the stored connection; a non-empty stored connection turns
                        // the mode on again through AdalSharepointConnection's setter even when
                        // this value is "False".
                        this.Server2ServerActive = l_dic[@"AdalEnabled"].Like(@"True");
                        }
                    }
                catch { }

                try
                    {
                    if(l_dic.ContainsKey(@"AdalSharepointConnection"))
                        {
                        // With inOverrideAdal false, a connection already held by the control is
                        // kept, and the stored one is used only when the current one is blank.
                        if (inOverrideAdal || string.IsNullOrWhiteSpace(this.AdalSharepointConnection))
                            {
                            this.AdalSharepointConnection = l_dic[@"AdalSharepointConnection"];
                            }
                        }
                    }
                catch { }

                try
                    {
                    if(l_dic.ContainsKey(@"NoApiEnabled"))
                        {
                        this.cbDisableApi.Checked = bool.Parse(l_dic[@"NoApiEnabled"]);
                        }
                    }
                catch { }

                // Validates only when a valid server URI is present and the credential requirement
                // is met; the null sender and arguments are not used by the handler.
                if (this.EnableEvaluation())
                    {
                    btnValidate_Click(null, null);
                    }

                // Indexes without ContainsKey, so settings lacking "LibraryUrl" raise
                // KeyNotFoundException, which the outer catch reports unless silent.
                this.LoadPath(l_dic[@"LibraryUrl"]);
                }
            catch(Exception lException)
                {
                if (!m_inSilent)
                    {
                    MessageBox.Show(Strings.SerializedObjectErrorMessage + lException.Message, Strings.GenericErrorTitle);
                    }
                }

            }

        [MethodName("LoadPath")]
        private bool LoadPath(string inPath)
            {
            IDebugger l_debug = null;

            if (Debugger.DebuggingIsActive)
                {
                l_debug = Debugger.UserDebugger.StartMemberDebugging("_rr7r09Sw8upurGvDkAw2NLPPssKrzww7EKJL0x", null);
                }

            try
                {
                if (!string.IsNullOrEmpty(inPath))
                    {
                    string[] l_servers = inPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

                    for (int i = 0; i < l_servers.Length; i++)
                        {
                        var l_serverToFind = l_servers[i];

                        ICtrlSharepointToolStripButton l_clickedItem = NavigationStack.Peek() as ICtrlSharepointToolStripButton;

                        // When the newest item is not a navigator button, that segment is skipped
                        // and the loop moves to the next one.
                        if (l_clickedItem != null)
                            {
                            var l_ctrlItem = l_clickedItem.FindItem(l_serverToFind);
                            l_clickedItem.ClickItemMenu(l_ctrlItem);
                            }
                        }
                    }
                return true;
                }
            catch (Exception lEx)
                {
                if (Debugger.DebuggingIsActive && l_debug != null)
                    {
                    l_debug.Error(lEx);
                    // Logs each nested exception after the outer one, from outermost to innermost.
                    for (var l_exception = lEx.InnerException; l_exception != null; l_exception = l_exception.InnerException)
                        {
                        l_debug.InnerError(l_exception);
                        }
                    l_debug.LastException = lEx;
                    }
                }
            finally
                {
                if (Debugger.DebuggingIsActive && l_debug != null)
                    {
                    l_debug.StopMemberDebugging();
                    }
                }
            return false;
            }

        /// <summary>
        /// Null when the field is blank or is not an absolute URI, because the UriFormatException
        /// is swallowed.
        /// </summary>
        public Uri SharepointServer
            {
            get
                {
                try
                    {
                    if(!string.IsNullOrWhiteSpace(txtSharepoint.Text))
                        return new Uri(txtSharepoint.Text);
                    }
                catch { }
                return null;
                }
            }

        public Uri AdfsServer
            {
            get
                {
                try
                    {
                    if(!string.IsNullOrWhiteSpace(txtAdfs.Text))
                        return new Uri(txtAdfs.Text);
                    }
                catch { }
                return null;
                }
            }

        public Uri HomeRealmServer
            {
            get
                {
                try
                    {
                    if(!string.IsNullOrWhiteSpace(txtHomeRealmAdfs.Text))
                        return new Uri(txtHomeRealmAdfs.Text);
                    }
                catch { }
                return null;
                }
            }

        private Uri GetConnectionUrl()
            {
            try
                {
                if(!string.IsNullOrWhiteSpace(txtSharepoint.Text))
                    {
                    if(cbDisableApi.Checked)
                        return new Uri(txtSharepoint.Text.TrimEnd(new char[] { '/' }));
                    else
                        return new Uri(txtSharepoint.Text.TrimEnd(new char[] { '/' }) + @"/_vti_bin/sites.asmx");
                    }
                }
            catch { }
            return null;
            }

        /// <summary>
        /// Null unless both user name and password are non-blank; whitespace counts as blank.
        /// </summary>
        public ICredentials SharepointCredentials
            {
            get
                {
                if ((string.IsNullOrWhiteSpace(txtUserName.Text)) ||
                    (string.IsNullOrWhiteSpace(txtPassword.Text)))
                    {
                    return null;
                    }
                return new NetworkCredential(txtUserName.Text, txtPassword.Text);
                }
            }

        bool m_server2server = false;
        bool m_inSilent = false;
        /// <summary>
        /// Acts only on a real change. Active mode hides both the user/password panel and the ADFS
        /// panel, and cbAdals follows the value unless the change came from that checkbox itself.
        /// </summary>
        public bool Server2ServerActive
            {
            get
                {
                return m_server2server;
                }
            set
                {
                if (m_server2server != value)
                    {
                    m_server2server = value;
                    // Skipping the write while cbAdals_CheckedChanged is running avoids assigning
                    // the checkbox from inside its own event.
                    if (!m_manuallyChangedOnlineCheckbox)
                        {
                        cbAdals.Checked = m_server2server;
                        }

                    panelServer2Server.Visible = !m_server2server;
                    panelServer2Server2.Visible = !m_server2server;
                    }
                }
            }

        public bool RestAPIDisabled
            {
            get { return this.cbDisableApi.Checked; }
            }

        private bool EnableEvaluation()
            {
            var l_enabled = this.SharepointServer != null && (this.SharepointCredentials != null || RequiresCredentials == false);
            btnValidate.Enabled = l_enabled;
            try
                {
                cbAdals.Visible = (this.SharepointServer?.ToString().Like("*.sharepoint.com*") ?? false);
                }
            catch { }

            return l_enabled;
            }

        /// <summary>
        /// Wired to TextChanged of the server, user and password boxes; only the side effects of
        /// EnableEvaluation matter here.
        /// </summary>
        private void URL_Ctrl_Changed(object sender, EventArgs e)
            {
            bool l_enabled = this.EnableEvaluation();
            }

        /// <summary>
        /// Opens a connection from the current fields and, on success, swaps the input panels for
        /// the navigator and navigates to the rest of the server URL. The log handler is attached
        /// at the start and detached in finally, so txtDebug collects Debugger output only during
        /// validation.
        /// </summary>
        private void btnValidate_Click(object sender, EventArgs e)
            {
            SharepointRESTAPI.SharepointBase l_connection = null;
            NORVIRA.SharePointConnection l_SPConnection = null;

            txtDebug.Text = string.Empty;
            if (ShowLog)
                {
                if (Debugger.DebuggingIsActive == false)
                    {
                    // Switches global debugging on only when it was off, and adds the object-event
                    // target so entries reach OnLogObjectCollectorEvent.
                    Debugger.DebuggingIsActive = m_showLog;
                    Debugger.Debugtarget |= Debugger.eDebugTarget.eObjectEvent;
                    }

                try
                    {
                    Debugger.WriteLogObject l_writer = new Debugger.WriteLogObject(WriteLog);
                    // Removing a fresh delegate for the same method and target removes an earlier
                    // subscription, so the add below never leaves WriteLog subscribed twice.
                    Debugger.OnLogObjectCollectorEvent -= l_writer;
                    }
                catch { }
                Debugger.OnLogObjectCollectorEvent += new Debugger.WriteLogObject(WriteLog);
                }

            try
                {
                Cursor.Current = Cursors.WaitCursor;

                l_SPConnection = null;
                l_connection = null;
                if (this.Server2ServerActive)
                    {
                    if (String.IsNullOrEmpty(this.AdalSharepointConnection))
                        {
                        AdalSharepoint l_adal = new AdalSharepoint(new Uri(SharepointServer.GetLeftPart(UriPartial.Authority)));
                        try
                            {
                            var l_context = l_adal.ClientContext(SharepointServer);
                            l_context.Load(l_context.Web);
                            l_context.ExecuteQuery();

                            this.AdalSharepointConnection = l_adal.SaveConnection(null);
                            }
                        catch (Exception l_ex)
                            {
                            this.WriteLogError(@"Error: " + l_ex.Message);
                            }
                        }
                    }

                if(this.Server2ServerActive && (!String.IsNullOrEmpty(this.AdalSharepointConnection)))
                    {
                    try
                        {
                        cbAdals.Text = @"Retrieving Azure Information...";
                        // Only changes the checkbox caption; if decryption fails or the UPN is
                        // empty, the caption stays "Retrieving Azure Information...".
                        String  l_upn =
                            TokenDecrpytion.DecryptSerializedAdalConnection(this.AdalSharepointConnection)
                                .upn;
                        if (!String.IsNullOrEmpty(l_upn))
                            {
                            cbAdals.Text = @"Server2Server Active (" + l_upn + @")";
                            }
                        }
                    catch { }
                    }

                if (this.UseSharepointRESTAPI)
                    {
                    SharepointRESTAPI.Debugging.SPDebug.Register(m_debugCallback, true);
                    if (this.Server2ServerActive && (!String.IsNullOrEmpty(this.AdalSharepointConnection)))
                        {
                        // The REST client receives the serialized connection and the server text
                        // joined by ";;".
                        l_connection = SharepointBase.Connect(AdalSharepointConnection + @";;" + this.txtSharepoint.Text);
                        }
                    else if (GetConnectionUrl().ToString().Like("*.sharepoint.com*"))
                        {
                        // sharepoint.com hosts connect without ADFS endpoints; other hosts pass
                        // the ADFS and home realm fields.
                        l_connection = SharepointBase.Connect(GetConnectionUrl(), this.txtUserName.Text,
                            this.txtPassword.Text, false, null, null);
                        }
                    else
                        {
                        l_connection = SharepointBase.Connect(GetConnectionUrl(), this.txtUserName.Text,
                            this.txtPassword.Text, false, this.txtAdfs.Text, this.txtHomeRealmAdfs.Text);
                        }
                    }
                else
                    {
                    // The SOAP path always gets a fresh Guid and passes both the server-to-server
                    // flag and its connection, so both authentication styles go through one
                    // parameter object.
                    l_SPConnection = new NORVIRA.SharePointConnection(new NORVIRA.PersitantInitParameters()
                        {
                        inAlternativeSPConfiguration =
                            string.Empty,
                        inAuthAdfs = this.txtAdfs.Text,
                        inCreateDocumentLocation = true,
                        inDisableContextApi = this.cbDisableApi.Checked,
                        inEnableFormsAuthentication = false,
                        inHomeRealmAdfs = this.txtHomeRealmAdfs.Text,
                        inSharepointServerContainingURL = GetConnectionUrl(),
                        inSharePointUser = this.txtUserName.Text,
                        inSharePointPassword = this.txtPassword.Text,
                        inGuid = Guid.NewGuid(),
                        inAdalEnabled = this.Server2ServerActive,
                        inAdalConnection = this.AdalSharepointConnection

                        });
                    }

                // Exactly one of the two connections is non-null here, depending on
                // UseSharepointRESTAPI.
                m_spConenction = new CtrlSharepointAbstractor(l_SPConnection, l_connection);

                if (m_spConenction.IsConnected)
                    {
                    ChangeUIState(true);

                    var l_clientButton = new CtrlSharepointToolStripDropDownButton(m_spConenction.ClientContextUrl,
                        m_spConenction);

                    l_clientButton.LoadItems(this);
                    string l_path = this.SharepointServer.ToString().Substring(new Uri(m_spConenction.ClientContextUrl).ToString().Length);
                    // Adding raises ItemAdded, so the root button and then its drop-down are
                    // pushed onto NavigationStack before LoadPath peeks.
                    this.tsNavigator.Items.Add(l_clientButton);
                    this.tsNavigator.Items.Add(l_clientButton.GetDropDownMenu());
                    LoadPath(l_path);
                    }
                else
                    {
                    WriteLogError("Connection Failed");
                    }
                }
            catch(AzureStatusRequiredCriticalException ACS)
                {
                // The stored server-to-server connection is dropped so the next validation
                // acquires a new one.
                this.AdalSharepointConnection = null;
                this.WriteLogError(ACS.Message);
                string message = @"Error:" + Environment.NewLine;
                message += ACS.Message;

                Cursor.Current = Cursors.Default;
                if (!m_inSilent)
                    {
                    MessageBox.Show(message, @"Error");
                    }
                }
            catch (MissingConsentException l_mce)
                {
                Uri l_realUri = null;
                if (Uri.TryCreate(l_mce.ConsentUri, UriKind.Absolute, out l_realUri))
                    {
                    // A consent failure keeps the current connection and only offers the consent
                    // page; the supplied delegate ignores the tenant id and always returns the URI
                    // parsed from the exception.
                    FrmEnableMsGraph.GetConsentSPKnownTenant(tenantId => l_realUri);
                    }
                }
            catch(Exception ex)
                {
                // Clearing the connection does not turn server-to-server mode off, so the next
                // validation tries to acquire a new one.
                this.AdalSharepointConnection = null;

                this.WriteLogError(ex.Message);
                string message = @"Error:" + Environment.NewLine;
                message += ex.Message + Environment.NewLine;
                // Only one level of inner exception is added to the message box text.
                if(ex.InnerException != null)
                    {
                    message += ex.InnerException.Message + Environment.NewLine;
                    }


                Cursor.Current = Cursors.Default;
                if (!m_inSilent)
                    {
                    MessageBox.Show(message, @"Error");
                    }
                }
            finally
                {
                Cursor.Current = Cursors.Default;
                try
                    {
                    // Detaching here keeps txtDebug from receiving global Debugger output after
                    // validation, whether it succeeded or failed.
                    Debugger.OnLogObjectCollectorEvent -= new Debugger.WriteLogObject(WriteLog);
                    }
                catch { }
                }

            }

        private void WriteLogInformation(string inText)
            {
            WriteLog(LogLevel.information, inText);
            }

        private void WriteLogError(string inText)
            {
            WriteLog(LogLevel.error, inText);
            }

        /// <summary>
        /// The enum name is written in angle brackets, e.g. WriteLogError("Connection Failed") adds
        /// "&lt;error&gt;Connection Failed".
        /// </summary>
        private void WriteLog(LogLevel inLevel, string inText)
            {
            txtDebug.Text += @"<" + inLevel + @">" + inText + Environment.NewLine;
            }


        /// <summary>
        /// true hides every input panel and shows the navigator, with the debug panel shown only
        /// when ShowLog is set; false reverses this and always hides the debug panel.
        /// </summary>
        private void ChangeUIState(bool visible)
            {
            gbSharepointSelection.Visible = !visible;
            panelValidate.Visible = !visible;
            panelServer2Server.Visible = !visible;
            panelServer2Server2.Visible = !visible;
            panelTreeView.Visible = visible;
            panelDebug.Visible = visible ? this.ShowLog : false;
            }

        private void txtSharepoint_Leave(object sender, EventArgs e)
            {
            if (!string.IsNullOrWhiteSpace(txtSharepoint.Text) && !txtSharepoint.Text.ToLower().StartsWith(@"https://") && !txtSharepoint.Text.ToLower().StartsWith(@"http://"))
                {
                if (!txtSharepoint.Text.ToLower().Contains(@".sharepoint.com"))
                    {
                    txtSharepoint.Text = @"https://" + txtSharepoint.Text;
                    }
                else
                    {
                    txtSharepoint.Text = @"https://" + txtSharepoint.Text;
                    }
                }
            }

        public void Reset()
            {
            btnReset_Click(null, null);
            }

        /// <summary>
        /// Returns the control to the input state: the connection and navigator items are dropped
        /// and the server-to-server connection is cleared, though the mode flag stays as it was.
        /// </summary>
        private void btnReset_Click(object sender, EventArgs e)
            {
            try
                {
                Debugger.WriteLogObject l_writer = new Debugger.WriteLogObject(WriteLog);
                Debugger.OnLogObjectCollectorEvent -= l_writer;
                }
            catch { }

            ChangeUIState(false);
            m_spConenction = null;
            this.AdalSharepointConnection = null;

            tsNavigator.Items.Clear();


            // Applied after ChangeUIState(false), which had shown both credential panels, so they
            // stay hidden while server-to-server mode is still active.
            panelServer2Server.Visible = !this.Server2ServerActive;
            panelServer2Server2.Visible = !this.Server2ServerActive;
            }

        private void tsNavigator_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
            {
            }

        private void txtDebug_KeyDown(object sender, KeyEventArgs e)
            {
            // Ctrl+A selects the whole log, and Handled stops further processing of the key.
            if(e.Control && e.KeyCode == Keys.A)
                {
                if (sender != null)
                    {
                    ((TextBox)sender).SelectAll();
                    }
                e.Handled = true;
                }
            }

        /// <summary>
        /// The order matters: CRM fields are loaded (a no-op without a CRM connection), then the
        /// connection is validated, then confirmation is raised with whatever path validation
        /// reached.
        /// </summary>
        public void EvaluateConnection()
            {
            btnLoadFromCrm_Click(btnLoadFromCrm, new EventArgs());
            btnValidate_Click(btnValidate, new EventArgs());
            btnConfirm_Click(btnConfirm, new EventArgs());
            }

        /// <summary>
        /// Passes LibraryUrl, so only items actually chosen are reported; the log handler is
        /// detached first in case validation left it attached.
        /// </summary>
        private void btnConfirm_Click(object sender, EventArgs e)
            {
            try
                {
                Debugger.WriteLogObject l_writer = new Debugger.WriteLogObject(WriteLog);
                Debugger.OnLogObjectCollectorEvent -= l_writer;
                }
            catch { }

            if (OnConfirmSPConnection != null)
                {
                OnConfirmSPConnection(this.ContextUrl, this.LibraryUrl, this.txtUserName.Text, this.txtPassword.Text);
                }
            }

        private void btnLoadFromCrm_Click(object sender, EventArgs e)
            {
            if (this.CrmConnection != null)
                {
                // Credentials are copied only when the CRM parameters do not enable
                // server-to-server SharePoint; the server URL is taken from CRM in both cases.
                if (!m_crmConnection.GetInitializationParameters().Server2ServerSharepointEnabled)
                    {
                    this.txtUserName.Text = m_crmConnection.GetInitializationParameters().UserName ?? string.Empty;

                    if (!string.IsNullOrEmpty(m_crmConnection.GetInitializationParameters().UserDomain) && !this.txtUserName.Text.Contains(@"@") && !this.txtUserName.Text.Contains(@"\"))
                        {
                        txtUserName.Text += @"@" + m_crmConnection.GetInitializationParameters().UserDomain;
                        }

                    if (this.txtUserName.Text.Contains(@"\"))
                        {
                        var splits = this.txtUserName.Text.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        if (splits.Length == 2)
                            txtUserName.Text = splits[1] + @"@" + splits[0];
                        }

                    this.txtPassword.Text = jw.Decrypt(m_crmConnection.GetInitializationParameters().UserPassword);
                    }

                txtSharepoint.Text = ManagedConnection.CRMSharepointIntegrationURI(this.m_crmConnection);
                }
            }

        /// <summary>
        /// True only while cbAdals_CheckedChanged runs, telling the Server2ServerActive setter not
        /// to write back to the checkbox.
        /// </summary>
        bool m_manuallyChangedOnlineCheckbox = false;
        private void cbAdals_CheckedChanged(object sender, EventArgs e)
            {
            m_manuallyChangedOnlineCheckbox = true;
            this.Server2ServerActive = cbAdals.Checked;
            m_manuallyChangedOnlineCheckbox = false;
            }

        /// <summary>
        /// No API applies only to the SOAP transport: it is disabled and cleared when SOAP is
        /// unchecked, and the REST flag is set to the inverse of the SOAP box.
        /// </summary>
        private void cbSOAP_CheckedChanged(object sender, EventArgs e)
            {
            this.cbDisableApi.Enabled = this.cbSOAP.Checked;
            if(!this.cbSOAP.Checked)
                {
                this.cbDisableApi.Checked = false;
                }
            this.UseSharepointRESTAPI = !this.cbSOAP.Checked;
            }

        /// <summary>
        /// cbSOAP starts hidden in the designer; this double-click is the only place in the control
        /// that makes it visible.
        /// </summary>
        private void lblPassword_DoubleClick(object sender, EventArgs e)
            {
            this.cbSOAP.Visible = true;
            }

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
        /// Designer layout: the top-docked panels stack from server URL through credentials, ADFS,
        /// validation buttons and navigator, with the debug panel filling the rest. cbSOAP,
        /// cbAdals, btnLoadFromCrm, btnConfirm and the debug panel start hidden. The image list
        /// keys are "site", "library", "folder", "file" and "list".
        /// </summary>
        private void InitializeComponent()
            {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucSharepointNew));
            this.panelServer2Server = new System.Windows.Forms.Panel();
            this.panelUserName = new System.Windows.Forms.Panel();
            this.panelUserName2 = new System.Windows.Forms.Panel();
            this.txtUserName = new System.Windows.Forms.WaterMarkTextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.panelPassword = new System.Windows.Forms.Panel();
            this.panelPassword2 = new System.Windows.Forms.Panel();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.gbSharepointSelection = new System.Windows.Forms.Panel();
            this.panelSharepoint = new System.Windows.Forms.Panel();
            this.txtSharepoint = new System.Windows.Forms.WaterMarkTextBox();
            this.lblSharepoint = new System.Windows.Forms.Label();
            this.panelServer2Server2 = new System.Windows.Forms.Panel();
            this.panelHomeRealm = new System.Windows.Forms.Panel();
            this.panelHomeRealm2 = new System.Windows.Forms.Panel();
            this.txtHomeRealmAdfs = new System.Windows.Forms.WaterMarkTextBox();
            this.lblHomeRealm = new System.Windows.Forms.Label();
            this.panelAdfs = new System.Windows.Forms.Panel();
            this.panelAdfs2 = new System.Windows.Forms.Panel();
            this.txtAdfs = new System.Windows.Forms.WaterMarkTextBox();
            this.lblAdfs = new System.Windows.Forms.Label();
            this.lblAuthentication = new System.Windows.Forms.Label();
            this.panelValidate = new System.Windows.Forms.Panel();
            this.cbSOAP = new System.Windows.Forms.CheckBox();
            this.cbDisableApi = new System.Windows.Forms.CheckBox();
            this.cbAdals = new System.Windows.Forms.CheckBox();
            this.btnLoadFromCrm = new System.Windows.Forms.Button();
            this.btnValidate = new System.Windows.Forms.Button();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.panelTreeView = new System.Windows.Forms.Panel();
            this.tsNavigator = new System.Windows.Forms.ToolStrip();
            this.panelNavigatorButtons = new System.Windows.Forms.Panel();
            this.btnConfirm = new System.Windows.Forms.Button();
            this.btnReset = new System.Windows.Forms.Button();
            this.panelDebug = new System.Windows.Forms.Panel();
            this.txtDebug = new System.Windows.Forms.TextBox();
            this.panelServer2Server.SuspendLayout();
            this.panelUserName.SuspendLayout();
            this.panelUserName2.SuspendLayout();
            this.panelPassword.SuspendLayout();
            this.panelPassword2.SuspendLayout();
            this.gbSharepointSelection.SuspendLayout();
            this.panelSharepoint.SuspendLayout();
            this.panelServer2Server2.SuspendLayout();
            this.panelHomeRealm.SuspendLayout();
            this.panelHomeRealm2.SuspendLayout();
            this.panelAdfs.SuspendLayout();
            this.panelAdfs2.SuspendLayout();
            this.panelValidate.SuspendLayout();
            this.panelTreeView.SuspendLayout();
            this.panelNavigatorButtons.SuspendLayout();
            this.panelDebug.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelServer2Server
            // 
            this.panelServer2Server.Controls.Add(this.panelUserName);
            this.panelServer2Server.Controls.Add(this.panelPassword);
            this.panelServer2Server.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelServer2Server.Location = new System.Drawing.Point(0, 29);
            this.panelServer2Server.Name = "panelServer2Server";
            this.panelServer2Server.Padding = new System.Windows.Forms.Padding(3);
            this.panelServer2Server.Size = new System.Drawing.Size(787, 29);
            this.panelServer2Server.TabIndex = 6;
            // 
            // panelUserName
            // 
            this.panelUserName.Controls.Add(this.panelUserName2);
            this.panelUserName.Controls.Add(this.lblUserName);
            this.panelUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelUserName.Location = new System.Drawing.Point(3, 3);
            this.panelUserName.Name = "panelUserName";
            this.panelUserName.Padding = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.panelUserName.Size = new System.Drawing.Size(460, 23);
            this.panelUserName.TabIndex = 13;
            this.panelUserName.TabStop = true;
            // 
            // panelUserName2
            // 
            this.panelUserName2.Controls.Add(this.txtUserName);
            this.panelUserName2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelUserName2.Location = new System.Drawing.Point(100, 0);
            this.panelUserName2.Name = "panelUserName2";
            this.panelUserName2.Size = new System.Drawing.Size(357, 22);
            this.panelUserName2.TabIndex = 10;
            this.panelUserName2.TabStop = true;
            // 
            // txtUserName
            // 
            this.txtUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtUserName.Location = new System.Drawing.Point(0, 0);
            this.txtUserName.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(357, 22);
            this.txtUserName.TabIndex = 200;
            this.txtUserName.WaterMarkColor = System.Drawing.Color.LightGray;
            this.txtUserName.WaterMarkText = "user@domain.example";
            this.txtUserName.TextChanged += new System.EventHandler(this.URL_Ctrl_Changed);
            // 
            // lblUserName
            // 
            this.lblUserName.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblUserName.Location = new System.Drawing.Point(3, 0);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(97, 22);
            this.lblUserName.TabIndex = 0;
            this.lblUserName.Text = "User:";
            this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panelPassword
            // 
            this.panelPassword.Controls.Add(this.panelPassword2);
            this.panelPassword.Controls.Add(this.lblPassword);
            this.panelPassword.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelPassword.Location = new System.Drawing.Point(463, 3);
            this.panelPassword.Name = "panelPassword";
            this.panelPassword.Padding = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.panelPassword.Size = new System.Drawing.Size(321, 23);
            this.panelPassword.TabIndex = 14;
            // 
            // panelPassword2
            // 
            this.panelPassword2.Controls.Add(this.txtPassword);
            this.panelPassword2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPassword2.Location = new System.Drawing.Point(70, 0);
            this.panelPassword2.Name = "panelPassword2";
            this.panelPassword2.Padding = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.panelPassword2.Size = new System.Drawing.Size(248, 22);
            this.panelPassword2.TabIndex = 10;
            // 
            // txtPassword
            // 
            this.txtPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtPassword.Location = new System.Drawing.Point(0, 0);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(245, 22);
            this.txtPassword.TabIndex = 0;
            this.txtPassword.UseSystemPasswordChar = true;
            this.txtPassword.TextChanged += new System.EventHandler(this.URL_Ctrl_Changed);
            // 
            // lblPassword
            // 
            this.lblPassword.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblPassword.Location = new System.Drawing.Point(3, 0);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(67, 22);
            this.lblPassword.TabIndex = 0;
            this.lblPassword.Text = "Password:";
            this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblPassword.DoubleClick += new System.EventHandler(this.lblPassword_DoubleClick);
            // 
            // gbSharepointSelection
            // 
            this.gbSharepointSelection.Controls.Add(this.panelSharepoint);
            this.gbSharepointSelection.Controls.Add(this.lblSharepoint);
            this.gbSharepointSelection.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbSharepointSelection.Location = new System.Drawing.Point(0, 0);
            this.gbSharepointSelection.Name = "gbSharepointSelection";
            this.gbSharepointSelection.Padding = new System.Windows.Forms.Padding(3);
            this.gbSharepointSelection.Size = new System.Drawing.Size(787, 29);
            this.gbSharepointSelection.TabIndex = 5;
            // 
            // panelSharepoint
            // 
            this.panelSharepoint.Controls.Add(this.txtSharepoint);
            this.panelSharepoint.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelSharepoint.Location = new System.Drawing.Point(103, 3);
            this.panelSharepoint.Name = "panelSharepoint";
            this.panelSharepoint.Padding = new System.Windows.Forms.Padding(0, 1, 6, 0);
            this.panelSharepoint.Size = new System.Drawing.Size(681, 23);
            this.panelSharepoint.TabIndex = 10;
            // 
            // txtSharepoint
            // 
            this.txtSharepoint.BackColor = System.Drawing.Color.White;
            this.txtSharepoint.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSharepoint.Location = new System.Drawing.Point(0, 1);
            this.txtSharepoint.Name = "txtSharepoint";
            this.txtSharepoint.Size = new System.Drawing.Size(675, 22);
            this.txtSharepoint.TabIndex = 100;
            this.txtSharepoint.WaterMarkColor = System.Drawing.Color.LightGray;
            this.txtSharepoint.WaterMarkText = "https://tenant.sharepoint.com/sites/site";
            this.txtSharepoint.TextChanged += new System.EventHandler(this.URL_Ctrl_Changed);
            this.txtSharepoint.Leave += new System.EventHandler(this.txtSharepoint_Leave);
            // 
            // lblSharepoint
            // 
            this.lblSharepoint.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblSharepoint.Location = new System.Drawing.Point(3, 3);
            this.lblSharepoint.Name = "lblSharepoint";
            this.lblSharepoint.Size = new System.Drawing.Size(100, 23);
            this.lblSharepoint.TabIndex = 0;
            this.lblSharepoint.Text = "Sharepoint:";
            this.lblSharepoint.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panelServer2Server2
            // 
            this.panelServer2Server2.Controls.Add(this.panelHomeRealm);
            this.panelServer2Server2.Controls.Add(this.panelAdfs);
            this.panelServer2Server2.Controls.Add(this.lblAuthentication);
            this.panelServer2Server2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelServer2Server2.Location = new System.Drawing.Point(0, 58);
            this.panelServer2Server2.Name = "panelServer2Server2";
            this.panelServer2Server2.Size = new System.Drawing.Size(787, 58);
            this.panelServer2Server2.TabIndex = 7;
            // 
            // panelHomeRealm
            // 
            this.panelHomeRealm.Controls.Add(this.panelHomeRealm2);
            this.panelHomeRealm.Controls.Add(this.lblHomeRealm);
            this.panelHomeRealm.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHomeRealm.Location = new System.Drawing.Point(0, 29);
            this.panelHomeRealm.Name = "panelHomeRealm";
            this.panelHomeRealm.Padding = new System.Windows.Forms.Padding(3);
            this.panelHomeRealm.Size = new System.Drawing.Size(787, 29);
            this.panelHomeRealm.TabIndex = 12;
            // 
            // panelHomeRealm2
            // 
            this.panelHomeRealm2.Controls.Add(this.txtHomeRealmAdfs);
            this.panelHomeRealm2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelHomeRealm2.Location = new System.Drawing.Point(103, 3);
            this.panelHomeRealm2.Name = "panelHomeRealm2";
            this.panelHomeRealm2.Padding = new System.Windows.Forms.Padding(0, 1, 6, 1);
            this.panelHomeRealm2.Size = new System.Drawing.Size(681, 23);
            this.panelHomeRealm2.TabIndex = 10;
            // 
            // txtHomeRealmAdfs
            // 
            this.txtHomeRealmAdfs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtHomeRealmAdfs.Location = new System.Drawing.Point(0, 1);
            this.txtHomeRealmAdfs.Name = "txtHomeRealmAdfs";
            this.txtHomeRealmAdfs.Size = new System.Drawing.Size(675, 22);
            this.txtHomeRealmAdfs.TabIndex = 500;
            this.txtHomeRealmAdfs.WaterMarkColor = System.Drawing.Color.LightGray;
            this.txtHomeRealmAdfs.WaterMarkText = "https://adfs.example/adfs/ls/";
            // 
            // lblHomeRealm
            // 
            this.lblHomeRealm.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblHomeRealm.Location = new System.Drawing.Point(3, 3);
            this.lblHomeRealm.Name = "lblHomeRealm";
            this.lblHomeRealm.Size = new System.Drawing.Size(100, 23);
            this.lblHomeRealm.TabIndex = 10;
            this.lblHomeRealm.Text = "Home Realm:";
            this.lblHomeRealm.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panelAdfs
            // 
            this.panelAdfs.Controls.Add(this.panelAdfs2);
            this.panelAdfs.Controls.Add(this.lblAdfs);
            this.panelAdfs.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelAdfs.Location = new System.Drawing.Point(0, 0);
            this.panelAdfs.Name = "panelAdfs";
            this.panelAdfs.Padding = new System.Windows.Forms.Padding(3);
            this.panelAdfs.Size = new System.Drawing.Size(787, 29);
            this.panelAdfs.TabIndex = 11;
            // 
            // panelAdfs2
            // 
            this.panelAdfs2.Controls.Add(this.txtAdfs);
            this.panelAdfs2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelAdfs2.Location = new System.Drawing.Point(103, 3);
            this.panelAdfs2.Name = "panelAdfs2";
            this.panelAdfs2.Padding = new System.Windows.Forms.Padding(0, 1, 6, 0);
            this.panelAdfs2.Size = new System.Drawing.Size(681, 23);
            this.panelAdfs2.TabIndex = 10;
            // 
            // txtAdfs
            // 
            this.txtAdfs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtAdfs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtAdfs.Location = new System.Drawing.Point(0, 1);
            this.txtAdfs.Name = "txtAdfs";
            this.txtAdfs.Size = new System.Drawing.Size(675, 20);
            this.txtAdfs.TabIndex = 400;
            this.txtAdfs.WaterMarkColor = System.Drawing.Color.LightGray;
            this.txtAdfs.WaterMarkText = "https://adfs.example/adfs/services/trust";
            // 
            // lblAdfs
            // 
            this.lblAdfs.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblAdfs.Location = new System.Drawing.Point(3, 3);
            this.lblAdfs.Name = "lblAdfs";
            this.lblAdfs.Size = new System.Drawing.Size(100, 23);
            this.lblAdfs.TabIndex = 10;
            this.lblAdfs.Text = "ADFS:";
            this.lblAdfs.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblAuthentication
            // 
            this.lblAuthentication.Location = new System.Drawing.Point(5, 51);
            this.lblAuthentication.Name = "lblAuthentication";
            this.lblAuthentication.Size = new System.Drawing.Size(98, 13);
            this.lblAuthentication.TabIndex = 7;
            this.lblAuthentication.Text = "Authentication:";
            this.lblAuthentication.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panelValidate
            // 
            this.panelValidate.Controls.Add(this.cbSOAP);
            this.panelValidate.Controls.Add(this.cbDisableApi);
            this.panelValidate.Controls.Add(this.cbAdals);
            this.panelValidate.Controls.Add(this.btnLoadFromCrm);
            this.panelValidate.Controls.Add(this.btnValidate);
            this.panelValidate.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelValidate.Location = new System.Drawing.Point(0, 116);
            this.panelValidate.Name = "panelValidate";
            this.panelValidate.Size = new System.Drawing.Size(787, 32);
            this.panelValidate.TabIndex = 8;
            // 
            // cbSOAP
            // 
            this.cbSOAP.AutoSize = true;
            this.cbSOAP.Checked = true;
            this.cbSOAP.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbSOAP.Dock = System.Windows.Forms.DockStyle.Left;
            this.cbSOAP.Location = new System.Drawing.Point(185, 0);
            this.cbSOAP.Name = "cbSOAP";
            this.cbSOAP.Size = new System.Drawing.Size(133, 32);
            this.cbSOAP.TabIndex = 703;
            this.cbSOAP.Text = "Use SOAP";
            this.cbSOAP.UseVisualStyleBackColor = true;
            this.cbSOAP.Visible = false;
            this.cbSOAP.CheckedChanged += new System.EventHandler(this.cbSOAP_CheckedChanged);
            // 
            // cbDisableApi
            // 
            this.cbDisableApi.AutoSize = true;
            this.cbDisableApi.Dock = System.Windows.Forms.DockStyle.Left;
            this.cbDisableApi.Location = new System.Drawing.Point(94, 0);
            this.cbDisableApi.Name = "cbDisableApi";
            this.cbDisableApi.Size = new System.Drawing.Size(91, 32);
            this.cbDisableApi.TabIndex = 702;
            this.cbDisableApi.Text = "No API";
            this.cbDisableApi.UseVisualStyleBackColor = true;
            // 
            // cbAdals
            // 
            this.cbAdals.AutoSize = true;
            this.cbAdals.Dock = System.Windows.Forms.DockStyle.Left;
            this.cbAdals.Location = new System.Drawing.Point(0, 0);
            this.cbAdals.Name = "cbAdals";
            this.cbAdals.Size = new System.Drawing.Size(94, 32);
            this.cbAdals.TabIndex = 701;
            this.cbAdals.Text = "Retrieving Azure Information...";
            this.cbAdals.UseVisualStyleBackColor = true;
            this.cbAdals.Visible = false;
            this.cbAdals.CheckedChanged += new System.EventHandler(this.cbAdals_CheckedChanged);
            // 
            // btnLoadFromCrm
            // 
            this.btnLoadFromCrm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLoadFromCrm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLoadFromCrm.Location = new System.Drawing.Point(466, 4);
            this.btnLoadFromCrm.Name = "btnLoadFromCrm";
            this.btnLoadFromCrm.Size = new System.Drawing.Size(153, 23);
            this.btnLoadFromCrm.TabIndex = 600;
            this.btnLoadFromCrm.Text = "Load from CRM";
            this.btnLoadFromCrm.UseVisualStyleBackColor = true;
            this.btnLoadFromCrm.Visible = false;
            this.btnLoadFromCrm.Click += new System.EventHandler(this.btnLoadFromCrm_Click);
            // 
            // btnValidate
            // 
            this.btnValidate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnValidate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnValidate.Location = new System.Drawing.Point(625, 4);
            this.btnValidate.Name = "btnValidate";
            this.btnValidate.Size = new System.Drawing.Size(153, 23);
            this.btnValidate.TabIndex = 700;
            this.btnValidate.Text = "Validate";
            this.btnValidate.UseVisualStyleBackColor = true;
            this.btnValidate.Click += new System.EventHandler(this.btnValidate_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "site");
            this.imageList.Images.SetKeyName(1, "library");
            this.imageList.Images.SetKeyName(2, "folder");
            this.imageList.Images.SetKeyName(3, "file");
            this.imageList.Images.SetKeyName(4, "list");
            // 
            // panelTreeView
            // 
            this.panelTreeView.Controls.Add(this.tsNavigator);
            this.panelTreeView.Controls.Add(this.panelNavigatorButtons);
            this.panelTreeView.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTreeView.Location = new System.Drawing.Point(0, 148);
            this.panelTreeView.Name = "panelTreeView";
            this.panelTreeView.Size = new System.Drawing.Size(787, 25);
            this.panelTreeView.TabIndex = 9;
            // 
            // tsNavigator
            // 
            this.tsNavigator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsNavigator.Location = new System.Drawing.Point(0, 0);
            this.tsNavigator.Name = "tsNavigator";
            this.tsNavigator.Size = new System.Drawing.Size(733, 25);
            this.tsNavigator.TabIndex = 800;
            this.tsNavigator.Text = "Navigator";
            this.tsNavigator.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.tsNavigator_ItemClicked);
            // 
            // panelNavigatorButtons
            // 
            this.panelNavigatorButtons.Controls.Add(this.btnConfirm);
            this.panelNavigatorButtons.Controls.Add(this.btnReset);
            this.panelNavigatorButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelNavigatorButtons.Location = new System.Drawing.Point(733, 0);
            this.panelNavigatorButtons.Name = "panelNavigatorButtons";
            this.panelNavigatorButtons.Size = new System.Drawing.Size(54, 25);
            this.panelNavigatorButtons.TabIndex = 9;
            // 
            // btnConfirm
            // 
            this.btnConfirm.Image = ((System.Drawing.Image)(resources.GetObject("btnConfirm.Image")));
            this.btnConfirm.Location = new System.Drawing.Point(1, 0);
            this.btnConfirm.Name = "btnConfirm";
            this.btnConfirm.Size = new System.Drawing.Size(12, 23);
            this.btnConfirm.TabIndex = 0;
            this.btnConfirm.UseVisualStyleBackColor = true;
            this.btnConfirm.Visible = false;
            this.btnConfirm.Click += new System.EventHandler(this.btnConfirm_Click);
            // 
            // btnReset
            // 
            this.btnReset.BackColor = System.Drawing.Color.White;
            this.btnReset.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnReset.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnReset.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnReset.Image = ((System.Drawing.Image)(resources.GetObject("btnReset.Image")));
            this.btnReset.Location = new System.Drawing.Point(18, 1);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(33, 23);
            this.btnReset.TabIndex = 900;
            this.btnReset.UseVisualStyleBackColor = false;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // panelDebug
            // 
            this.panelDebug.Controls.Add(this.txtDebug);
            this.panelDebug.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDebug.Location = new System.Drawing.Point(0, 173);
            this.panelDebug.Name = "panelDebug";
            this.panelDebug.Padding = new System.Windows.Forms.Padding(3, 5, 3, 3);
            this.panelDebug.Size = new System.Drawing.Size(787, 206);
            this.panelDebug.TabIndex = 10;
            this.panelDebug.Visible = false;
            // 
            // txtDebug
            // 
            this.txtDebug.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDebug.Location = new System.Drawing.Point(3, 5);
            this.txtDebug.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.txtDebug.Multiline = true;
            this.txtDebug.Name = "txtDebug";
            this.txtDebug.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtDebug.Size = new System.Drawing.Size(781, 198);
            this.txtDebug.TabIndex = 0;
            this.txtDebug.WordWrap = false;
            this.txtDebug.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtDebug_KeyDown);
            // 
            // ucSharepointNew
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelDebug);
            this.Controls.Add(this.panelTreeView);
            this.Controls.Add(this.panelValidate);
            this.Controls.Add(this.panelServer2Server2);
            this.Controls.Add(this.panelServer2Server);
            this.Controls.Add(this.gbSharepointSelection);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ucSharepointNew";
            this.Size = new System.Drawing.Size(787, 379);
            this.panelServer2Server.ResumeLayout(false);
            this.panelUserName.ResumeLayout(false);
            this.panelUserName2.ResumeLayout(false);
            this.panelUserName2.PerformLayout();
            this.panelPassword.ResumeLayout(false);
            this.panelPassword2.ResumeLayout(false);
            this.panelPassword2.PerformLayout();
            this.gbSharepointSelection.ResumeLayout(false);
            this.panelSharepoint.ResumeLayout(false);
            this.panelSharepoint.PerformLayout();
            this.panelServer2Server2.ResumeLayout(false);
            this.panelHomeRealm.ResumeLayout(false);
            this.panelHomeRealm2.ResumeLayout(false);
            this.panelHomeRealm2.PerformLayout();
            this.panelAdfs.ResumeLayout(false);
            this.panelAdfs2.ResumeLayout(false);
            this.panelAdfs2.PerformLayout();
            this.panelValidate.ResumeLayout(false);
            this.panelValidate.PerformLayout();
            this.panelTreeView.ResumeLayout(false);
            this.panelTreeView.PerformLayout();
            this.panelNavigatorButtons.ResumeLayout(false);
            this.panelDebug.ResumeLayout(false);
            this.panelDebug.PerformLayout();
            this.ResumeLayout(false);
            }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelServer2Server;
        private System.Windows.Forms.Panel gbSharepointSelection;
        private System.Windows.Forms.Panel panelSharepoint;
        private System.Windows.Forms.WaterMarkTextBox txtSharepoint;
        private System.Windows.Forms.Label lblSharepoint;
        private System.Windows.Forms.Panel panelServer2Server2;
        private System.Windows.Forms.Panel panelValidate;
        private System.Windows.Forms.Button btnValidate;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Panel panelTreeView;
        private System.Windows.Forms.ToolStrip tsNavigator;
        private System.Windows.Forms.Panel panelNavigatorButtons;
        private System.Windows.Forms.Button btnConfirm;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.Panel panelDebug;
        private System.Windows.Forms.TextBox txtDebug;
        private System.Windows.Forms.Label lblAuthentication;
        private System.Windows.Forms.Panel panelAdfs;
        private System.Windows.Forms.Panel panelAdfs2;
        private System.Windows.Forms.Label lblAdfs;
        private System.Windows.Forms.WaterMarkTextBox txtAdfs;
        private System.Windows.Forms.Panel panelHomeRealm;
        private System.Windows.Forms.Panel panelHomeRealm2;
        private System.Windows.Forms.Label lblHomeRealm;
        private System.Windows.Forms.WaterMarkTextBox txtHomeRealmAdfs;
        private System.Windows.Forms.Panel panelPassword;
        private System.Windows.Forms.Panel panelPassword2;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Panel panelUserName;
        private System.Windows.Forms.Panel panelUserName2;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.WaterMarkTextBox txtUserName;
        private System.Windows.Forms.Button btnLoadFromCrm;
        private System.Windows.Forms.CheckBox cbAdals;
        private System.Windows.Forms.CheckBox cbDisableApi;
        /// <summary>
        /// Checked selects the SOAP transport; UseSharepointRESTAPI always holds its inverse.
        /// </summary>
        private System.Windows.Forms.CheckBox cbSOAP;

        /// <summary>
        /// Only the names matter, because WriteLog prints them inside angle brackets.
        /// </summary>
        private enum LogLevel
            {
            information = 0,
            error = 1,
            }

        /// <summary>
        /// Limits what Load can deserialize to the types a string-to-string Dictionary needs for
        /// binary serialization: the dictionary, its key/value pairs and pair array, and the
        /// default string comparer type it records.
        /// </summary>
        private sealed class SettingsBinder : SerializationBinder
            {
            static readonly Type[] s_allowedTypes = new Type[]
                {
                typeof(Dictionary<string, string>),
                typeof(KeyValuePair<string, string>),
                typeof(KeyValuePair<string, string>[]),
                EqualityComparer<string>.Default.GetType()
                };

            /// <summary>
            /// Resolves the combined type and assembly name, then accepts it only if it is in the
            /// allowed list. An unresolvable or unlisted type throws a SerializationException
            /// carrying the type name, which Load's outer catch turns into its error message.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
                {
                Type l_type = Type.GetType(typeName + ", " + assemblyName);
                if (l_type == null || Array.IndexOf(s_allowedTypes, l_type) < 0)
                    {
                    throw new SerializationException(typeName);
                    }
                return l_type;
                }
            }
        }
    }
