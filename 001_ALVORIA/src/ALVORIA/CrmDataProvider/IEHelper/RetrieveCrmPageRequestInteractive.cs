/*
 * Drives an Internet Explorer automation instance to a target CRM page, waits through any logon
 * page, then schedules capture of the loaded page. _cram_BeforeNavigate2 picks a logon page
 * structure from the first URL it sees. _cram_NavigateComplete2 compares each URL with Uri and
 * UriLoadedID through IsPageEqual, then either hands off to DocumentComplete_CaptureInfo or starts
 * a 500 ms poll that runs the logon script on an STA thread. DocumentComplete_CaptureInfo marks
 * the session logged in and sends near-miss URLs through about:blank so the navigation handler
 * reloads Uri; otherwise it starts a 1250 ms timer that calls CaptureData. The timer handlers run
 * on thread-pool threads and share LoggedIn, LogonInProgress and _continueThread with the
 * navigation handlers.
 */
using System;
using System.Linq;
using System.Threading;
using System.Timers;
using SHDocVw;
using mshtml;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.IEHelper
{
    public partial class RetrieveCrmPageRequestInteractive
    {

        public delegate bool ContinueOptionRequest();

        public event ContinueOptionRequest OnCloseIE;

        /// <summary>
        /// COM automation object for the browser window; every navigation, URL read and visibility
        /// change in this class goes through it.
        /// </summary>
        InternetExplorer _cram;
        public InternetExplorer IEHandle
        {
            get { return _cram; }
            set { _cram = value; }
        }

        private bool _closeafter = true;

        public bool CloseAfterRetrieve
        {
            get { return _closeafter; }
            set { _closeafter = value; }
        }

        private string _url;

        /// <summary>
        /// Target page address; IsPageEqual counts a case-insensitive exact match as reaching the
        /// page, and so does a current URL that Uri starts with.
        /// </summary>
        public string Uri
        {
            get { return _url; }
            set { _url = value; }
        }

        private string _urlid;

        /// <summary>
        /// Case-insensitive substring whose presence anywhere in the current URL also counts as
        /// reaching the target page.
        /// </summary>
        public string UriLoadedID
        {
            get { return _urlid; }
            set { _urlid = value; }
        }

        private string _value;

        public string InnerText
        {
            get { return _value; }
            set { _value = value; }
        }

        private string _ohtml;

        public string OuterHtml
        {
            get { return _ohtml; }
            set { _ohtml = value; }
        }

        private bool _visible;

        public bool IEVisible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        private bool _suppInteractive;

        public bool SuppressInteractive
        {
            get { return _suppInteractive; }
            set { _suppInteractive = value; }
        }

        private bool _loginProgress;

        public bool LogonInProgress
        {
            get { return _loginProgress; }
            set { _loginProgress = value; }
        }

        private bool _preventClosing;

        public bool PreventCloseIE
        {
            get { return _preventClosing; }
            set { _preventClosing = value; }
        }

        private bool _loggedIn;

        public bool LoggedIn
        {
            get { return _loggedIn; }
            set { _loggedIn = value; }
        }

        private bool _fileDownload;
        private IAuthenticatedBrowserProvider _authenticatedBrowser;
        private bool _firstRun;
        private bool _captureRunning;
        private string _capturedUrl;

        /// <summary>
        /// Logon poll timer (500 ms via PerformTimer); the next two are the command-state debounce
        /// timer and the delay before CaptureData (both 1250 ms).
        /// </summary>
        System.Timers.Timer _timer = new System.Timers.Timer();
        System.Timers.Timer _timerClose = new System.Timers.Timer();
        System.Timers.Timer _timerInfo = new System.Timers.Timer();

        AutoResetEvent _are;
        AutoResetEvent _closeable;


        //Kompatibilität
        public RetrieveCrmPageRequestInteractive()
        {
            // CloseAfterRetrieve repeats its field initializer; the other flags start false, which
            // lets the first non-target navigation begin logon polling.
            CloseAfterRetrieve = true;
            IEVisible = false;
            LogonInProgress = false;
            PreventCloseIE = false;
            SuppressInteractive = false;
            return;
        }



        /// <summary>
        /// Each call replaces the previous Elapsed handler, so one tick runs the handler once.
        /// </summary>
        private void PerformTimer()
        {
            // Stopping and then re-enabling restarts the 500 ms countdown from zero.
            _timer.Stop();
            _timer.Interval = 500;
            _timer.Enabled = true;
            _timer.Elapsed -= new ElapsedEventHandler(_timer_Elapsed);
            _timer.Elapsed += new ElapsedEventHandler(_timer_Elapsed);
        }


        /// <summary>
        /// Each call replaces the previous handler; a burst of command state changes triggers
        /// one capture check per tick.
        /// </summary>
        private void PerformTimerClosing()
        {
            // Stopping first restarts the countdown, so during a burst of changes the check runs
            // 1250 ms after the last one.
            _timerClose.Stop();
            _timerClose.Interval = 1250;
            _timerClose.Enabled = true;
            _timerClose.Elapsed -= new ElapsedEventHandler(_timerClose_Elapsed);
            _timerClose.Elapsed += new ElapsedEventHandler(_timerClose_Elapsed);
        }

        /// <summary>
        /// Schedules CaptureData 1250 ms later; a second call before it fires pushes the capture
        /// back by restarting the countdown.
        /// </summary>
        private void PerformInfo()
        {
            _timerInfo.Stop();
            _timerInfo.Interval = 1250;
            _timerInfo.Enabled = true;
            _timerInfo.Elapsed -= new ElapsedEventHandler(_timerInfo_Elapsed);
            _timerInfo.Elapsed += new ElapsedEventHandler(_timerInfo_Elapsed);
        }

        void _timerInfo_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping makes this a one-shot, so each PerformInfo call leads to at most one
            // CaptureData.
            _timerInfo.Stop();
            _timerInfo.Enabled = false;

            CaptureData();
        }

        void _timerClose_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _timerClose.Stop();

            // Passing nulls works because DocumentComplete_CaptureInfo reads neither argument and
            // fetches the browser's current URL itself.
            DocumentComplete_CaptureInfo(null, null);

        }

        //Do not access from other threads!
        private int _counter = 0;

        /// <summary>
        /// Each tick makes one logon check; TestServerResponseForLogon restarts the timer unless it
        /// ran the logon script, so polling ends after a script run or after 20 checks (about 10
        /// seconds at 500 ms).
        /// </summary>
        void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _timer.Stop();
            _timer.Enabled = false;
            if (_counter < 20)
            {
                TestServerResponseForLogon();
                _counter++;
                return;
            }

            // Reaching here means 20 checks ran without a script run; the reset lets a later
            // PerformTimer start a fresh round of 20.
            _counter = 0;
            return;
        }

        /// <summary>
        /// Logon structure chosen from the first navigated URL; while it is null the logon script
        /// never runs.
        /// </summary>
        LogonPageStructure lps;
        /// <summary>
        /// While true, _cram_NavigateComplete2 does not start logon polling;
        /// DocumentComplete_CaptureInfo clears it once the target page is reached exactly.
        /// </summary>
        public bool IsManualLogon = false;

        private void TestServerResponseForLogon()
        {
            try
            {

                // The script runs only while not logged in and when the current URL resolves to
                // the same logon structure chosen at the first navigation.
                if (LoggedIn == false && lps != null && LogonPageStructure.GetLogonTypeForUrl(_currentURL.ToString()) == lps)
                {
                    LogonInProgress = true;
                    LogonPageStructure.LogonFinished += new EventHandler(LogonPageStructure_LogonFinished);
                    AutoResetEvent are = new AutoResetEvent(false);
                    _are = are;

                    // The script gets its own single-threaded-apartment thread with IEHandle as
                    // its argument, and Join blocks this timer thread until the script finishes.
                    Thread thr = new Thread(lps.ProcessJSThreaded);
                    thr.Name = "Logon Processing Server";
                    thr.SetApartmentState(ApartmentState.STA);
                    thr.Start(IEHandle);
                    thr.Join();

                    // Pumps pending Windows messages on the current thread once the script thread
                    // has ended.
                    System.Windows.Forms.Application.DoEvents();

                    // Returning skips the timer restart below, so polling stops after one script
                    // run.
                    return;

                }

            }
            catch
            {
            }
            // Reached when the URL is not the logon page or when a check throws; either way the
            // next 500 ms tick checks again.
            _timer.Start();
        }

        void LogonPageStructure_LogonFinished(object sender, EventArgs e)
        {
        }

        private bool _executingScript = false;
        bool _initialOpenRun = false;

        void _cram_NavigateComplete2(object pDisp, ref object URL)
        {
            // The COM Navigate call takes its optional arguments by reference, so each is passed
            // as Type.Missing.
            object url = System.Type.Missing, targetframe = System.Type.Missing, flags = System.Type.Missing, header = System.Type.Missing;

            if (URL.ToString() == "about:blank")
            {
                // about:blank is the relay DocumentComplete_CaptureInfo uses: arriving on it sends
                // the browser to the full Uri.
                IEHandle.Navigate(Uri, ref url, ref targetframe, ref flags, ref header);
            }

            this._currentURL = URL.ToString();

            if (URL != null)
            {
                bool? isProtectedView = AuthenticatedIE.IsProtectedModeURL(URL.ToString());
                if (isProtectedView != null && (bool)isProtectedView)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (_debugger != null)
                            _debugger.Information("Blocking navigation to potential protected / panning mode." + URL.ToString());
                    }
                }
            }

            if (Debugger.DebuggingIsActive)
            {
                if (_debugger != null)
                    _debugger.Information("WebControlType reports: ...navigated to " + URL.ToString());
            }

            // On the target page, capture runs if not yet logged in, or after an about:blank
            // reroute set _initialOpenRun; a logged-in session otherwise ignores further arrivals.
            if (IsPageEqual(this._currentURL))
            {
                if (LoggedIn == false || _initialOpenRun == true)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (_debugger != null)
                            _debugger.Information("Invoking navigation complete.");
                    }
                    DocumentComplete_CaptureInfo(null, null);
                }

            }
            else
            {
                // Logon polling starts only when no logon is in progress, none is manual and the
                // session is not logged in; after a reroute, about:blank arrives here with
                // LoggedIn true and is ignored.
                if (LogonInProgress == false && IsManualLogon == false && LoggedIn == false)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (_debugger != null)
                            _debugger.Information("Checking for logon page.");
                    }
                    _timer.Stop();
                    PerformTimer();
                }
            }
        }

        void _cram_BeforeNavigate2(object pDisp, ref object URL)
        {

            // Only the first navigation's URL picks the logon structure; later navigations keep
            // it.
            if (lps == null)
            {
                lps = LogonPageStructure.GetLogonTypeForUrl(URL.ToString());
            }
        }

        //zumindest für thread (gesonderte prozessmessage) notwendig
        bool _continueThread = false;

        //zumindest für threading notwendig
        string _currentURL = null;

        private bool IsPageEqual(string urlToEval)
        {
            string isURL = null;

            try
            {
                if (!string.IsNullOrEmpty(urlToEval))
                    isURL = urlToEval;

                if (string.IsNullOrEmpty(isURL))
                        isURL = IEHandle.LocationURL;



                if (Debugger.DebuggingIsActive)
                {
                    if (_debugger != null)
                        _debugger.Information("Testing URL..." + isURL);
                }

                bool PageEqual = (isURL.ToLower().Contains(this.UriLoadedID.ToLower()) || isURL.ToLower() == this.Uri.ToLower());

                bool ? result;
                
                if (!PageEqual) {
                    if (this.Uri.ToString().ToLower().StartsWith(isURL.ToString().ToLower())) {
                        result = true;
                    }
                    else {
                        result = isURL.ToString().ToLower().Contains(this.UriLoadedID.ToLower());
                    }
                }
                else {
                    result = true;
                }

                PageEqual = (bool)result;

                
                if (Debugger.DebuggingIsActive)
                {
                    if (_debugger != null)
                        _debugger.Information("URL comparison state: " + PageEqual.ToString());
                }
                 
                return PageEqual;

            }
            catch
            {
            }

            return false;
        }


        /// <summary>
        /// On a match it marks the session logged in and hides the window, then either reroutes a
        /// near match or schedules capture; on no match it stops polling and clears the logon
        /// flags.
        /// </summary>
        private void DocumentComplete_CaptureInfo(object sender, EventArgs e)
        {
            if (_continueThread == true)
                return;


            // take over _current URL if not inherited by externally assigned object
            string url = _currentURL;

            try
            {

                // The browser's live URL wins over _currentURL; if reading it throws, the recorded
                // URL is used.
                url = IEHandle.LocationURL.ToString();
            }
            catch
            {
            }


            if (Debugger.DebuggingIsActive)
            {
                if (_debugger != null)
                    _debugger.Information("Logged in state reset. - complete event");
            }
            if (IsPageEqual(url))
            {
                _timer.Stop();
                LoggedIn = true;
                LogonInProgress = false;
                if (Debugger.DebuggingIsActive)
                {
                    if (_debugger != null)
                        _debugger.Information("Logged in and complete, processing....");
                }



                try
                {
                    // A failure to hide the window is ignored so that processing continues.
                    IEHandle.Visible = false;
                }
                catch
                {
                }

                // Example: Uri "…/main.aspx?id=7" and live URL "…/main.aspx": Uri starts with the
                // live URL, so instead of capturing, the browser goes via about:blank back to the
                // full Uri, and _initialOpenRun makes _cram_NavigateComplete2 still capture
                // although LoggedIn is now true.
                if (url.ToString().ToLower() != Uri.ToString().ToLower())
                {
                    if (Uri.ToString().ToLower().StartsWith(url.ToString().ToLower()) || url.ToString().ToLower().Contains(UriLoadedID.ToLower()))
                    {

                        _initialOpenRun = true;
                        try
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                if (_debugger != null)
                                    _debugger.Information("Forwarding to URL, minor mismatch...");
                            }
                            _cram.Navigate("about:blank");
                        }
                        catch
                        {
                        }

                        return;

                    }
                }

                if (Debugger.DebuggingIsActive)
                {
                    if (_debugger != null)
                        _debugger.Information("Checking for additional actions...");
                }

                // Only a case-insensitive exact match with Uri gets here, since every other match
                // IsPageEqual accepts satisfies the reroute test above.
                IsManualLogon = false;
                if (_continueThread == false)
                {
                    PerformInfo();
                    return;
                }
            }
            else
            {
                if (Debugger.DebuggingIsActive)
                {
                    if (_debugger != null)
                        _debugger.Information("URL... still logging in - abort and reset timer.");
                }
                // Not on the target page: stopping the poll and clearing both flags lets the next
                // non-target navigation start polling again.
                _timer.Stop();
                LoggedIn = false;
                LogonInProgress = false;
            }
        }


        /// <summary>
        /// Every command state change restarts the 1250 ms delay that re-runs
        /// DocumentComplete_CaptureInfo.
        /// </summary>
        private void _cram_CommandStateChange(object sender, EventArgs e)
        {
            if (Debugger.DebuggingIsActive)
            {
                if (_debugger != null)
                    _debugger.Information("WebControlType: Command state change event...");
            }

            PerformTimerClosing();


        }


        private IDebugger _debugger;

        /// <summary>
        /// Its single object parameter fits ParameterizedThreadStart; parms carries the URL,
        /// debugger, interactive-suppression flag and browser provider at positions 0 to 3,
        /// unpacked through AuthenticatedIE.GetFromParams and passed to Retrieve.
        /// </summary>
        public void RetrieveThreaded(object parms)
        {
            string url = AuthenticatedIE.GetFromParams<string>(parms, 0);


            IDebugger debugger = AuthenticatedIE.GetFromParams<IDebugger>(parms, 1);

            bool suppressInteractive = AuthenticatedIE.GetFromParams<bool>(parms, 2);


            IAuthenticatedBrowserProvider authbrw = AuthenticatedIE.GetFromParams<IAuthenticatedBrowserProvider>(parms, 3);

            if (Debugger.DebuggingIsActive)
            {
                if (debugger != null)
                    debugger.Information("Retrieving Values....");
            }

            Retrieve(url, debugger, suppressInteractive, authbrw);


        }

    }
}
