using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.IEHelper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ReusableLibrary.Controls;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using System.Web;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace ALVORIA.CrmDataProvider.UserControls
{
    public partial class CrmBrowserControl : UserControl
    {
        #region events and private members

        /// <summary>
        /// Event handler wich occurs if the logon in success
        /// </summary>
        /// <param name="newState"></param>
        public delegate void BrowserStateChanged(bool newState);
        public event BrowserStateChanged OnBrowserLogonFinished;

        private Timer timer = new Timer();
        private Timer LogonRetryTimer = new Timer();
        private int _timerRetryCounter = 0;
        private bool _isLoggedIn = false;
        private bool _isLogonRunning = false;
        public bool LogonInProgress
        {
            get { return _isLogonRunning; }
            set { _isLogonRunning = value; }
        }

        /// <summary>
        /// set this true to prevent the automatic logon
        /// this will prevent the LoggedIn flag will get true
        /// -> we assume the situation as already logged in
        /// </summary>
        static private bool _disableAutomaticLogon = false;
        static public bool DisableAutomaticLogon
        {
            get { return _disableAutomaticLogon; }
            set { _disableAutomaticLogon = value; }
        }

        /// <summary>
        /// only to check in situations (if needed) if the user is already logged in
        /// either thru the crm browsercontrol or a given http-POST request
        /// (useful if the autologon process is doing the login process)
        /// </summary>
        public bool LoggedIn
        {
            get
            {
                // While automatic logon is disabled this always reports true, whatever the stored
                // flag holds.
                if (DisableAutomaticLogon)
                    return true;
                return _isLoggedIn;
            }
            set { _isLoggedIn = value; }
        }

        private LogonPageStructure _logonType = null;
        private int _retryCounter = 0;
        private Uri _url;
        private bool _evaluateCrmUrl = false;
        private bool _isAppliedCrmUri = false;
        private WebBrowserDocumentCompletedEventArgs stateObj;

        private List<String> _redirectTokens = new List<string>()
        {
            "appwebpagecontrols/_controls/forms.aspx",
            "main.aspx"
        };
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CrmBrowserControl"/> class.
        /// </summary>
        public CrmBrowserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Occurs before the webbrowser is closed
        /// </summary>
        public event EventHandler Closing
        {
            add
            {
                webBrowser.Closing += value;
            }
            remove
            {
                webBrowser.Closing -= value;
            }
        }

        /// <summary>
        /// transition from login process to the browser, throug the web control
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="WebBrowserNavigatedEventArgs"/> instance containing the event data.</param>
        private void WebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            IDebugger wrkMbr;

            if (Debugger.DebuggingIsActive)
                wrkMbr = Debugger.UserDebugger.StartMemberDebugging("WebBrowser_Navigated", null);
            else
                wrkMbr = null;

            try
            {
                if (Debugger.DebuggingIsActive && wrkMbr != null)
                    wrkMbr.Information("Navigated URL: " + e.Url.ToString());

                // The logon page type is taken from the first navigated URL that resolves to one.
                // After that it stays fixed while it is non-null.
                if (_logonType == null)
                    _logonType = LogonPageStructure.GetLogonTypeForUrl(e.Url.ToString());

                tbNavigatedUrl.Text = e.Url.ToString();

                if (Debugger.DebuggingIsActive && wrkMbr != null)
                    wrkMbr.Information("processing logon....finished");
            }
            catch (Exception)
            {
                // Failures while detecting the logon type are swallowed so navigation continues.
                // The address box then keeps its previous text.
                return;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && wrkMbr != null)
                    wrkMbr.StopMemberDebugging();
            }
        }

        public bool ShowConnectionInfoPanel
        {
            get
            {
                return pnlShowConnection.Visible;
            }
            set
            {
                pnlShowConnection.Visible = value;
            }
        }

        /// <summary>
        /// Starts the timer which repeats the logon evaluation.
        /// </summary>
        private void StartLogonRetryTimer()
        {
            // With automatic logon disabled no polling starts, so the scripted sign-in never runs
            // from DocumentCompleted redirects.
            if (DisableAutomaticLogon)
                return;

            timer.Interval = 250;
            timer.Enabled = true;
            timer.Tick -= timer_Tick;
            timer.Tick += timer_Tick;
        }
        /// <summary>
        /// Launches the logon retry timer.
        /// </summary>
        private void LaunchLogonRetryTimer()
        {
            LogonRetryTimer.Interval = 750;
            LogonRetryTimer.Enabled = true;
            LogonRetryTimer.Tick += LogonRetryTimer_Tick;
        }

        /// <summary>
        /// Handles the Tick event of the LogonRetryTimer control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void LogonRetryTimer_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the Tick event of the timer control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void timer_Tick(object sender, EventArgs e)
        {
            // 20 ticks at 250 ms poll the logon for about 5 seconds. After that the timer stops
            // and the counter resets for the next run.
            if (_timerRetryCounter < 20)
            {
                EvalLogon();
                _timerRetryCounter++;
            }
            else
            {
                timer.Stop();
                _timerRetryCounter = 0;
            }
        }
        /// <summary>
        /// Gets or sets the Url.
        /// </summary>
        public Uri Url
        {
            get { return _url; }
            set
            {
                _url = value;

                // With the web control cache enabled, navigation waits until the cache exists. If
                // the cache is already alive, the pending build handler is detached first so it
                // cannot navigate a second time.
                if (LoginCacheProvider.Instance.EnableWCCache)
                {
                    if (LoginCacheProvider.Instance.IsWebControlCacheAlive)
                    {
                        try
                        {
                            LoginCacheProvider.Instance.OnCacheBuildFinished -= OnWCCBuildFinished;
                        }
                        catch { }
                        webBrowser.Url = value;
                        // Every new target resets the logon state and both retry counters, so the
                        // retry budgets start again from zero.
                        _isLoggedIn = false;
                        _retryCounter = 0;
                        _timerRetryCounter = 0;
                        return;
                    }

                    LoginCacheProvider.Instance.OnCacheBuildFinished += OnWCCBuildFinished;
                    // The return leaves navigation to OnWCCBuildFinished, which navigates once the
                    // cache build completes.
                    LoginCacheProvider.Instance.BuildWebControlCache(ManagedConnection.Instance.InitParameters);
                    return;
                }

                webBrowser.Url = value;
                _isLoggedIn = false;
                _retryCounter = 0;
                _timerRetryCounter = 0;
            }
        }

        void OnWCCBuildFinished(object sender, EventArgs e)
        {
            // This uses _url at the time the build finishes, so if the address was set again while
            // the build was pending, the newest address is loaded.
            webBrowser.Url = _url;
            _isLoggedIn = false;
            _retryCounter = 0;
            _timerRetryCounter = 0;
        }

        /// <summary>
        /// Gets the browser.
        /// </summary>
        public WebBrowser Browser
        {
            get
            {
                return webBrowser;
            }
        }

        /// <summary>
        /// Disposes the web browser.
        /// </summary>
        public void DisposeWebBrowser()
        {
            webBrowser.Visible = false;
            webBrowser.Dispose();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [evaluate URI as CRM URI].
        /// </summary>
        public bool EvaluateUriAsCrmUri
        {
            get { return _evaluateCrmUrl; }
            set
            {
                _evaluateCrmUrl = value;
                // Script error dialogs are suppressed exactly when CRM deep-link evaluation is on.
                Browser.ScriptErrorsSuppressed = value;
            }
        }

        /// <summary>
        /// Gets the redirect identifier tokens.
        /// </summary>
        /// <value>The redirect identifier tokens.</value>
        public List<string> RedirectIdentifierTokens
        {
            get
            {
                return this._redirectTokens;
            }
        }
        /// <summary>
        /// Register a CRM deep link as a token<br />
        /// The existence of this token in the url will result in the redirecting of the page to the original request incl the parameters<br />
        /// The register by this method help to narrow down the filter for url/request resluts<br />
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        private void SetRedirectIdentifierTokens(List<string> tokens)
        {
            // This replaces the list instance. Callers holding the old list from
            // RedirectIdentifierTokens no longer affect matching.
            this._redirectTokens = tokens;
        }


        /// <summary>
        /// Handles the DocumentCompleted event of the WebBrowser control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="WebBrowserDocumentCompletedEventArgs"/> instance containing the event data.</param>
        private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // about:blank never reaches stateObj or the logon logic.
            if (e.Url.ToString() == "about:blank")
                return;

            // this code part makes possible to stay in portal.dll domain...
            webBrowser.Document.Window.Open(string.Empty, "_self", string.Empty, false);

            // stateObj keeps the last completed document, which EvalLogon and WebBrowser_Logon
            // read. Those methods fail on null until the first non-blank document has completed.
            stateObj = e;
            // Host and port are compared case-insensitively. The deep-link handling only applies
            // when the loaded page is on the same authority as the requested URL.
            if (_url != null && webBrowser.Url.Authority?.ToLower() == _url.Authority?.ToLower())
            {
                NameValueCollection webBrowserCollection = HttpUtility.ParseQueryString(webBrowser.Url.Query.ToString());
                NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(_url.Query.ToString());

                // these tokens indicate a incomming request to cms to get back the content to this deep link request
                // so we should accept this url and stay on that page to grab the content
                // but this is only valid for this situation
                // in every other case we should redirect to origin if cms deep link is detected
                if (!_isAppliedCrmUri && EvaluateUriAsCrmUri)
                {
                    // Tokens are matched against the lower-cased browser URL, so any token added
                    // to RedirectIdentifierTokens has to be lower case or it will never match.
                    string baseToken = RedirectIdentifierTokens.Where(x => this.webBrowser.Url.ToString().ToLower().Contains(x)).FirstOrDefault();
                    if (baseToken != null)
                    {
                        if (webBrowserCollection.Count > 0)
                        {
                            List<string> browserKeys = new List<string>(webBrowserCollection.Cast<string>());
                            List<string> urlKeys = new List<string>(nameValueCollection.Cast<string>());

                            int matches = browserKeys.Intersect(urlKeys).Count();
                            // One query key may be missing before the page counts as off target.
                            // If the requested URL has 4 keys and the loaded page shares only 2 of
                            // them, 2 < 3 and the browser is sent back to the requested URL. If it
                            // shares 3, the page is accepted.
                            if (matches < nameValueCollection.Keys.Count - 1)
                            {
                                // Set before navigating so the next DocumentCompleted does not
                                // redirect again. That would loop between the deep link and the
                                // page the server chose.
                                _isAppliedCrmUri = true;
                                webBrowser.Url = _url;
                            }
                        }
                    }
                }
                else if (webBrowserCollection.Count == nameValueCollection.Count)
                {
                    // Once the query key counts match again, the flag is cleared so a later deep
                    // link can trigger one redirect of its own.
                    if (_isAppliedCrmUri) _isAppliedCrmUri = false;
                }
            }

            // A case-insensitive prefix match on the requested URL is what counts as having
            // reached the target page. Any other page starts the polling logon evaluation instead.
            if (_url != null && webBrowser.Url.ToString().ToLower().StartsWith(_url.ToString().ToLower()))
            {
                if (!this._isLoggedIn)
                {
                    WebBrowser_Logon(null, new EventArgs());
                }
            }
            else
            {
                timer.Stop();
                if (!this._isLoggedIn)
                {
                    StartLogonRetryTimer();
                }
            }
        }

        /// <summary>
        /// Evals the logon.
        /// </summary>
        [MethodName("EvalLogon")]
        private void EvalLogon()
        {
            IDebugger wrkMbr = null;

            if (Debugger.DebuggingIsActive)
                wrkMbr = Debugger.UserDebugger.StartMemberDebugging("EvalLogon", null);

            try
            {
                if (!_isLoggedIn)
                {
                    if (Debugger.DebuggingIsActive && wrkMbr != null)
                        wrkMbr.Information("starting WebBrowser_Logon with url: ");

                    if (_logonType != null)
                    {
                        if (Debugger.DebuggingIsActive && wrkMbr != null)
                            wrkMbr.Information("logon succeeded");

                        // The scripted sign-in only runs when the current page resolves to the
                        // same logon page type that was detected on navigation. The poll timer is
                        // stopped first so the script is not injected again on the next tick.
                        if (_logonType == LogonPageStructure.GetLogonTypeForUrl(stateObj.Url.ToString()))
                        {
                            timer.Stop();
                            EventHandler eh = new EventHandler(WebBrowser_Logon);
                            // WebBrowser_Logon is attached to the static LogonFinished event, so
                            // it runs when the sign-in script reports completion.
                            LogonPageStructure.LogonFinished += eh;

                            if (Debugger.DebuggingIsActive)
                            {
                                if (wrkMbr != null)
                                    wrkMbr.Information("firing LogonPageStructure.ProcessJS ...");
                            }
                            _logonType.ProcessJS(webBrowser.Document, "USERNAME_PLACEHOLDER", "PASSWORD_PLACEHOLDER");
                        }
                    }
                }

                if (Debugger.DebuggingIsActive && wrkMbr != null)
                    wrkMbr.Information("processing logon....finished");
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && wrkMbr != null)
                {
                    wrkMbr.Error(ex);
                    Exception innerEx = ex.InnerException;
                    while (innerEx != null)
                    {
                        wrkMbr.InnerError(innerEx);
                        innerEx = innerEx.InnerException;
                    }
                    wrkMbr.LastException = ex;
                }
                // With ThrowOnException set, the error propagates out of the timer tick. Otherwise
                // it is only logged and polling continues.
                if (Debugger.ThrowOnException)
                    throw ex;

                if (Debugger.DebuggingIsActive && wrkMbr != null)
                    wrkMbr.Information("processing logon....failed");
            }
            finally
            {
                if (Debugger.DebuggingIsActive && wrkMbr != null)
                    wrkMbr.StopMemberDebugging();
            }
        }

        #region Navigation to URL methods
        /// <summary>
        /// Navigates to a specific page in the Microsoft CRM application. Service address is already specified.
        /// </summary>
        /// <param name="urlString">The string represents URI to navigate to.</param>
        public void Navigate(string urlString)
        {
            // _url is set before navigating so DocumentCompleted compares against the new target.
            // An invalid string throws here, before any navigation, and leaves the previous target
            // in place.
            _url = new Uri(urlString);
            Browser.Navigate(urlString);
        }
        /// <summary>
        /// Navigates to a specific page in the Microsoft CRM application. Service address is already specified.
        /// </summary>
        /// <param name="url">The URI to navigate to.</param>
        public void Navigate(Uri url)
        {
            _url = url;
            Browser.Navigate(url);
        }

        /// <summary>
        /// Navigates to a specific page in the Microsoft CRM application. Service address is already specified.
        /// </summary>
        /// <param name="urlString">The string represents URI to navigate to.</param>
        /// <param name="newWindow">if set to <c>true</c> [new window].</param>
        public void Navigate(string urlString, bool newWindow)
        {
            _url = new Uri(urlString);
            Browser.Navigate(urlString, newWindow);
        }
        /// <summary>
        /// Navigates to a specific page in the Microsoft CRM application. Service address is already specified.
        /// </summary>
        /// <param name="urlString">The string represents URI to navigate to.</param>
        /// <param name="targetFrameName">Name of the target frame.</param>
        public void Navigate(string urlString, string targetFrameName)
        {
            _url = new Uri(urlString);
            Browser.Navigate(urlString, targetFrameName);
        }
        /// <summary>
        /// Navigates to a specific page in the Microsoft CRM application. Service address is already specified.
        /// </summary>
        /// <param name="url">The URI to navigate to.</param>
        /// <param name="newWindow">if set to <c>true</c> [new window].</param>
        public void Navigate(Uri url, bool newWindow)
        {
            _url = url;
            Browser.Navigate(url, newWindow);
        }
        /// <summary>
        /// Navigates to a specific page in the Microsoft CRM application. Service address is already specified.
        /// </summary>
        /// <param name="url">The URI to navigate to.</param>
        /// <param name="targetFrameName">Name of the target frame.</param>
        public void Navigate(Uri url, string targetFrameName)
        {
            _url = url;
            Browser.Navigate(url, targetFrameName);
        }

        /// <summary>
        /// Navigates to a specific page in the Microsoft CRM application. Service address is already specified.
        /// </summary>
        /// <param name="urlString">The string represents URI to navigate to.</param>
        /// <param name="targetFrameName">Name of the target frame.</param>
        /// <param name="postData">The post data.</param>
        /// <param name="additionalHeaders">The additional headers.</param>
        public void Navigate(string urlString, string targetFrameName, byte[] postData, string additionalHeaders)
        {
            _url = new Uri(urlString);
            Browser.Navigate(urlString, targetFrameName, postData, additionalHeaders);
        }
        /// <summary>
        /// Navigates to a specific page in the Microsoft CRM application. Service address is already specified.
        /// </summary>
        /// <param name="url">The URI to navigate to.</param>
        /// <param name="targetFrameName">Name of the target frame.</param>
        /// <param name="postData">The post data.</param>
        /// <param name="additionalHeaders">The additional headers.</param>
        public void Navigate(Uri url, string targetFrameName, byte[] postData, string additionalHeaders)
        {
            _url = url;
            Browser.Navigate(url, targetFrameName, postData, additionalHeaders);
        }
        #endregion

        /// <summary>
        /// validate by timer return value, if logon goes well
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void WebBrowser_Logon(object sender, EventArgs e)
        {
            // Success means the last completed document starts with the requested URL, compared
            // case-insensitively. _url must be set, otherwise this throws.
            if (stateObj.Url.ToString().ToLower().StartsWith(_url.ToString().ToLower()))
            {
                LogonRetryTimer.Stop();
                timer.Stop();
                _isLoggedIn = true;
                LogonInProgress = false;
                // The argument is LogonInProgress, which is always false here in both branches.
                // Subscribers must read LoggedIn to tell success from failure.
                if (OnBrowserLogonFinished != null)
                    OnBrowserLogonFinished(LogonInProgress);
            }
            else
            {
                // Up to 5 retries, each started by the 750 ms retry timer. The sixth failure stops
                // both timers and reports the logon as finished without success.
                if (_retryCounter < 5)
                {
                    _retryCounter++;
                    LaunchLogonRetryTimer();
                }
                else
                {
                    LogonRetryTimer.Stop();
                    timer.Stop();
                    _isLoggedIn = false;
                    LogonInProgress = false;
                    if (OnBrowserLogonFinished != null)
                        OnBrowserLogonFinished(LogonInProgress);
                }
            }
        }

        public void RefreshBrowser(string inLastLoadedWCCUrl)
        {
            // If the browser has moved away from the last cached page address (compared
            // case-insensitively), the logon is treated as lost and is evaluated again after the
            // reload.
            if (inLastLoadedWCCUrl.ToLower() != webBrowser.Url.ToString().ToLower())
                _isLoggedIn = false;
            // Assigning a fresh Uri of the current address reloads the same page.
            webBrowser.Url = new Uri(webBrowser.Url.ToString());
        }

        private void btnHideConnectionInfo_Click(object sender, EventArgs e)
        {
            pnlConnection.Dock = DockStyle.None;
            // The collapsed width of 22 matches one 22-pixel button, leaving only the expand
            // button visible.
            pnlConnection.Width = 22;
            btnConnectionRight.Visible = false;
            btnConnectionLeft.Visible = true;
        }

        private void btnShowConnectionInfo_Click(object sender, EventArgs e)
        {
            // Docking to the top lets the address bar span the full width of the control.
            pnlConnection.Dock = DockStyle.Top;
            btnConnectionRight.Visible = true;
            btnConnectionLeft.Visible = false;
        }

        private void tbConnectionInfo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                btnNavigate_Click(null, null);
            }
        }

        private void btnNavigate_Click(object sender, EventArgs e)
        {
            Uri uri = null;

            // Only absolute URIs are accepted. Any other text is ignored with no message.
            if (Uri.TryCreate(tbConnectionInfo.Text, UriKind.Absolute, out uri))
            {
                this.webBrowser.Url = uri;
                // This path does not touch _url, so DocumentCompleted keeps comparing against the
                // last target set through Url or Navigate.
                this.webBrowser.Navigate(uri);
            }
        }
    }
}
