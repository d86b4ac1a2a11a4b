/*
 * Keeps a hidden login cache alive as a single shared instance: either an Internet Explorer object
 * held in a static field or a FrmLoginCache form. BuildWebControlCache runs only when
 * IsIFDConnected is true and IsMSO365 is false. It shows a new cache form if none is stored and
 * starts a timer. The form reports back through ClosingRequest, which on its first call stores the
 * form and its last loaded URI. Each timer tick asks the stored form whether it is alive at that
 * URI. When the form signals its death, CacheClosingRequest drops it, so a later build creates
 * another.
 */
using System;
using System.Drawing;
using System.Timers;
using ALVORIA.CrmDataProvider.Forms;
using SHDocVw;

namespace ALVORIA.CrmDataProvider.Helper
{
    public class LoginCacheProvider
    {
        public EventHandler OnCacheBuildFinished;
        /// <summary>
        /// 60000 milliseconds is one minute.
        /// </summary>
        internal static readonly int IECacheCheckSchedule = 60000;
        /// <summary>
        /// 1800000 milliseconds is 30 minutes. This is the timer interval, so CheckCache runs about
        /// every 30 minutes.
        /// </summary>
        internal static readonly int IECacheMaxDuration = 1800000;
        private static InternetExplorer browser = null;
        /// <summary>
        /// Created once when the type is first used. Instance returns this same object every time.
        /// </summary>
        private static LoginCacheProvider _instance = new LoginCacheProvider();
        private static FrmLoginCache _frmCache = null;
        private Timer _CacheControlListener = new Timer();
        private string _lastLoadedURI;
        private bool _EnableIECache;
        private bool _EnableWCCache;

        public bool EnableIECache { get { return _EnableIECache; } set { _EnableIECache = value; } }
        public bool EnableWCCache { get { return _EnableWCCache; } set { _EnableWCCache = value; } }
        public static LoginCacheProvider Instance { get { return _instance; } }

        public void BuildWebControlCache(InitParameters inInitParams)
        {
            // If either condition fails, the method returns early, so the timer is neither stopped
            // nor restarted.
            if (!inInitParams.IsIFDConnected || inInitParams.IsMSO365)
            {
                return;
            }
            _CacheControlListener.Stop();
            _CacheControlListener.Interval = IECacheMaxDuration;
            _CacheControlListener.Elapsed += OnTimedEvent;
            if (_frmCache == null)
            {
                FrmLoginCache frmCache = new FrmLoginCache(inInitParams);
                frmCache.OnCloseForm += this.ClosingRequest;
                frmCache.Show();
            }
            _CacheControlListener.Start();
        }
        /// <summary>
        /// The first browser passed in becomes the cached one and is hidden, and an error while
        /// hiding it is ignored. The method returns false for that first call and for the same
        /// browser again, and true for any other browser while one is held.
        /// </summary>
        internal bool HoldForm(InternetExplorer inbrowser)
        {
            if (browser == null)
            {
                browser = inbrowser;
                try
                {
                    browser.Visible = false;
                }
                catch
                {
                }
                return false;
            }
            return (inbrowser != browser);
        }

        /// <summary>
        /// Clearing the field lets the next HoldForm call adopt a new browser.
        /// </summary>
        public void IECacheHasDied()
        {
            browser = null;
        }

        public bool IsWebControlCacheAlive { get { return _frmCache != null; } }
        public bool IsIECacheAlive { get { return browser != null;} }

        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // Stopping the timer first prevents another tick from starting while CheckCache runs.
            // The finally block restarts the timer even if CheckCache throws.
            _CacheControlListener.Stop();
            try
            {
                CheckCache();
            }
            finally
            {
                _CacheControlListener.Start();
            }
            return;
        }
        /// <summary>
        /// On the first call the form is stored and its death event is hooked, and the method
        /// returns false. Later calls raise OnCacheBuildFinished and return true unless the form
        /// passed in is the stored one.
        /// </summary>
        private bool ClosingRequest(FrmLoginCache inFrmCache)
        {
            if (_frmCache == null)
            {
                _frmCache = inFrmCache;
                _lastLoadedURI = inFrmCache.LastLoadedUri;
                _frmCache.OnCachedDied += this.CacheClosingRequest;
                return false;
            }
            if (OnCacheBuildFinished != null)
            {
                OnCacheBuildFinished(this, new EventArgs());
            }

            return _frmCache != inFrmCache;
        }

        private void CacheClosingRequest(object sender, EventArgs e)
        {
            // Unhooking before clearing the field means this form's later events no longer reach
            // this instance.
            _frmCache.OnCachedDied -= this.CacheClosingRequest ;
            _frmCache = null;
        }

        private void CheckCache()
        {
            if (_frmCache != null)
            {
                _frmCache.IsAlive(_lastLoadedURI);
            }
        }

        public void Show()
        {
            if (_frmCache != null)
            {
                // The cache form is shown at a fixed 986 by 555 size. Nothing happens when no form
                // is stored.
                _frmCache.Size = new Size(986, 555);
                _frmCache.Visible = true;
            }
        }
    }
}
