/*
 * Holds the settings and results of one page fetch through an Internet Explorer automation object,
 * with a handler shaped for its DocumentComplete event. The handler records each completed URL and
 * sets the general wait handle on every completion. It sets the load wait handle only when load
 * waiting is on and the URL matches the request. Matching checks the completed URL, or the
 * browser's current location when none is given, against Uri and UriLoadedID.
 */
using System;
using System.Threading;

using mshtml;

using ALVORIA.CrmDataProvider;

using SHDocVw;

namespace ALVORIA.CrmDataProvider.IEHelper
{
    public class RetrieveCrmPageRequest
    {
        #region Private Members

        PerfectCoding.IDebugger debugger;
        private InternetExplorer _ieHandle = null;
        private bool _closeAfterRetrieve = false;
        private string _uri;
        private string _uriLoadedID;
        private string _innerText;
        private string _outerHtml;
        private bool _ieVisible;
        /// <summary>
        /// The document-complete handler sets both events, so they must exist before it runs, or
        /// its Set calls throw.
        /// </summary>
        private AutoResetEvent _waitHandle;
        private AutoResetEvent _waitLoadHandle;
        /// <summary>
        /// While false, completions never signal _waitLoadHandle, whatever the URL.
        /// </summary>
        private bool useWaitLoadhandle = false;
        private String lastLocationURLSetByDocumentComplte;
        #endregion

        #region Public Members
        public RetrieveCrmPageRequest()
        {
            CloseAfterRetrieve = true;
            IEVisible = false;
        }

        public InternetExplorer IEHandle
        {
            get
            {

                return _ieHandle;
            }

            set
            {
                _ieHandle = value;
            }
        }

        public bool CloseAfterRetrieve
        {
            get
            {

                return _closeAfterRetrieve;
            }

            set
            {
                _closeAfterRetrieve = value;

            }
        }

        public String Uri
        {
            get
            {

                return _uri;
            }

            set
            {
                _uri = value;
            }
        }

        public String UriLoadedID
        {
            get
            {

                return _uriLoadedID;
            }

            set
            {
                _uriLoadedID = value;
            }
        }

        public String InnerText
        {
            get
            {

                return _innerText;
            }

            set
            {
                _innerText = value;
            }
        }

        public String OuterHtml
        {
            get
            {

                return _outerHtml;
            }

            set
            {
                _outerHtml = value;
            }
        }

        public bool IEVisible
        {
            get
            {

                return _ieVisible;
            }

            set
            {
                _ieVisible = value;
            }
        }
        #endregion

        void _ieHandle_DocumentComplete(object pDisp, ref object URL)
        {
            // The URL is stored before any signal, so a woken waiter can read the latest completed
            // URL.
            lastLocationURLSetByDocumentComplte = URL.ToString();
            if (PerfectCoding.Debugger.DebuggingIsActive)
                if (debugger != null)
                {
                    debugger.Information("DocCompleted for: " + URL.ToString());
                }

            if (useWaitLoadhandle && IsExpectedUrl(URL.ToString()))
                _waitLoadHandle.Set();

            // Set for every completion, including URLs that don't match, so this handle only shows
            // that some document finished.
            _waitHandle.Set();
        }
        private bool IsExpectedUrl(string passedIn)
        {
            try
            {
                string url = passedIn;
                // A null or empty URL falls back to the browser's current LocationURL.
                if (String.IsNullOrEmpty(url))
                    url = IEHandle.LocationURL;

                return (url.ToLower().Contains(UriLoadedID.ToLower()) || (url.ToLower() == Uri.ToLower()));
            }
            catch
            {
            }
            // Any exception, such as one from a null IEHandle, Uri or UriLoadedID, is swallowed
            // and counts as no match.
            return false;
        }
    }
}
