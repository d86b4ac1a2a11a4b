using System;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Xml;


namespace CrmDataProvider.Helper
{
    /// <summary> 
    /// Provides simple check for the latest product version in a public RSS feed URL 
    /// </summary> 
    public class VersionCheckerRSS
    {
        #region Declaration Section
        /// <summary>
        /// Must be the exact leading text of a feed item's TITLE for that item to be chosen; the
        /// rest of that title is read as the version.
        /// </summary>
        private string _productTitle;                    //title of this product to identify it in the RSS feed stream 
        private string _URLAdress;                       //this is the netpage public URL containing the RSS Feed XML stream
        /// <summary>
        /// Baseline for the comparison in IsNewVersionAvailable; only a feed version strictly
        /// greater than this counts as new.
        /// </summary>
        private Version _currentVersion = null;          //current file version this current App
        /// <summary>
        /// Null until GetVersionFromPage finds a matching item, and reset to null at the start of
        /// every parse.
        /// </summary>
        private Version _newVersion = null;              //actually RSS feed version
        /// <summary>
        /// Set to true only by GetPageData when the download fails; nothing in this class sets it
        /// back to false, so one failed check stays reported for the life of the instance.
        /// </summary>
        private bool _errorRSSFeedLoading = false;

        /// <summary>
        /// This text, including its parenthesised part, must begin a feed item's TITLE exactly for
        /// a version to be found.
        /// </summary>
        public const string ProductTitle_VELTEVIKClient = "DocumentsCorePack Client (Template Designer)";
        public const string CheckURL_VELTEVIKClient = "http://www.updates.example/DesktopModules/Orizonti_NukeNews/getRSS.aspx?pid=0&tid=504&mid=2617&cnt=5";

        #endregion

        #region Construction
        /// <summary> 
        /// VersionCheckerRSS class default constructor 
        /// </summary> 
        /// <param name="URLAdress">string</param> 
        /// <param name="ProductTitle">string</param> 
        /// <param name="CurrentVersion">Version</param> 
        public VersionCheckerRSS(string URLAdress, string ProductTitle, Version CurrentVersion)
        {
            _productTitle = ProductTitle;
            _URLAdress = URLAdress;
            _currentVersion = CurrentVersion;
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Lets a caller tell a failed download apart from a feed that simply has no newer version,
        /// since IsNewVersionAvailable returns false in both cases.
        /// </summary>
        public bool ErrorRSSFeedLoading
        {
            get
            {
                return _errorRSSFeedLoading;
            }
        }
        private void SetErrorRSSFeedLoading(bool value)
        {
            _errorRSSFeedLoading = value;
        }
        /// <summary>
        /// Holds the version read from the feed even when it is not newer than the current one;
        /// null when no item matched or the title could not be parsed.
        /// </summary>
        public Version NewVersion
        {
            get
            {
                return _newVersion;
            }
        }
        #endregion

        #region METHODS
        /// <summary> 
        /// Check if the new version is available. public RSS feed is checked for the defined product title and its version position. 
        /// Not found or invalid RSS feed means the current version is the top version franchise. 
        /// </summary> 
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("IsNewVersionAvailable")]
        public bool IsNewVersionAvailable()
        {

            // debugger exists only while debugging is active; each later use rechecks
            // DebuggingIsActive and null, and returnValue carries the text handed to
            // StopMemberDebugging in the finally block.
            var debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive ? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("IsNewVersionAvailable") : null;
            string returnValue = string.Empty;
            try
            {
                bool blnNewVersionAvailable = false;

                // GET THE PUBLIC RSS FEED PAGE AS STRING 
                //--------------------------------------- 
                string RSSfeed_page = null;
                RSSfeed_page = GetPageData();

                // A null page means GetPageData failed and an empty one means the feed had no
                // content; both skip parsing and report no new version.
                if (!string.IsNullOrEmpty(RSSfeed_page))
                {
                    //DETECT THE NEW VERSION AVAILABLE 
                    //-------------------------------- 
                    if (GetVersionFromPage(RSSfeed_page) > _currentVersion)
                    {
                        blnNewVersionAvailable = true;
                    }
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                    returnValue = "return value: " + blnNewVersionAvailable.ToString();

                return blnNewVersionAvailable;
            }
            catch (Exception errImportLatestVersions)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                {
                    // The whole InnerException chain is logged, one InnerError call per nested
                    // exception, and the outer exception is kept as LastException.
                    debugger.Error(errImportLatestVersions);
                    var inner = errImportLatestVersions.InnerException;
                    while (inner != null)
                    {
                        debugger.InnerError(inner);
                        inner = inner.InnerException;
                    }
                    debugger.LastException = errImportLatestVersions;
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                    returnValue = "return value: " + false.ToString();

                return false;
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                    debugger.StopMemberDebugging(returnValue);
            }
        }
        /// <summary> 
        /// Gets the public RSS feed page  
        /// </summary> 
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("GetPageData")]
        private string GetPageData()
        {

            var debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive ? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("GetPageData") : null;
            string returnValue = string.Empty;
            string RSSDataString = null;
            try
            {
                // GET THE PUBLIC RSS PAGE STREAM VIA WEBREQUEST/WEBRESPONSE 
                //--------------------------------------------------------- 
                WebRequest myWebRequest = null;
                string pageData = null;
                // WebRequest.Create chooses the handler from the URL scheme and throws for an
                // unsupported scheme or a malformed address; that lands in the catch below and is
                // treated like any other download failure.
                myWebRequest = WebRequest.Create(_URLAdress);

                if (myWebRequest != null)
                {
                    // GetResponse throws WebException on connection failures and, for HTTP, on
                    // error status codes, so only a successful response reaches the reader.
                    using (WebResponse myWebResponse = myWebRequest.GetResponse())
                    {
                        if (myWebResponse != null)
                        {
                            using (Stream sRSSData = myWebResponse.GetResponseStream())
                            {

                                if (sRSSData != null)
                                {
                                    // StreamReader decodes as UTF-8 unless a byte order mark says
                                    // otherwise; the nested using blocks close the reader, the
                                    // stream and the response in reverse order.
                                    using (StreamReader rRSSReader = new StreamReader(sRSSData))
                                    {
                                        if (rRSSReader != null)
                                        {
                                            pageData = rRSSReader.ReadToEnd();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                RSSDataString = pageData;

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                {
                    if (RSSDataString != null)
                    {
                        returnValue = "return value: " + RSSDataString.ToString();
                    }
                    else
                    {
                        returnValue = "return value: " + "null";
                    }
                }

                return RSSDataString;
            }
            catch (Exception errWebClient)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(errWebClient);
                    var inner = errWebClient.InnerException;
                    while (inner != null)
                    {
                        debugger.InnerError(inner);
                        inner = inner.InnerException;
                    }
                    debugger.LastException = errWebClient;
                }
                // Records the failure for ErrorRSSFeedLoading; returning null then makes
                // IsNewVersionAvailable skip parsing and return false.
                SetErrorRSSFeedLoading(true);

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                {
                    if (RSSDataString != null)
                    {
                        returnValue = "return value: ";
                    }
                    else
                    {
                        returnValue = "return value: " + "null";
                    }
                }

                return null;
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                    debugger.StopMemberDebugging(returnValue);
            }
        }
        /// <summary> 
        /// Extract the current latest version of this product from the public RSS feed stream 
        /// </summary> 
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("GetVersionFromPage")]
        private Version GetVersionFromPage(string RSSDataString)
        {

            var debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive ? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("GetVersionFromPage") : null;
            Version returnValue_VersionNumber = new Version(0, 0, 0, 0);
            string returnValue = string.Empty;
            try
            {
                // Cleared first so a parse that finds nothing or throws leaves NewVersion null
                // instead of the result of an earlier call.
                _newVersion = null;

                //FIND THE CURRENT PRODUCT VERSION ON THE TOP OF THE RSS FEDD 
                //----------------------------------------------------------- 
                if (!string.IsNullOrEmpty(RSSDataString))
                {
                    XmlDocument RSS_XMLDoc = new XmlDocument();
                    // With no resolver, LoadXml does not fetch external DTDs or entities the feed
                    // refers to; malformed XML still throws, ends in the catch and returns
                    // 0.0.0.0.
                    RSS_XMLDoc.XmlResolver = null;
                    RSS_XMLDoc.LoadXml(RSSDataString);

                    // RSSitemColl HAS TO MATCH XML NODES, E.G.: <ITEM> 
                    //------------------------------------------------ 
                    XmlNodeList RSSitemColl = RSS_XMLDoc.SelectNodes("//ITEM");
                    // XPath and XML names are case-sensitive, so only elements named exactly ITEM,
                    // at any depth, are searched, and the child check below likewise needs TITLE
                    // in capitals.
                    if (RSSitemColl != null && RSSitemColl.Count > 0)
                    {
                        // LOOP TROUGH THE <ITEM> COLLECTIONS AND FIND THE ONE MATCHING TO THE PRODUCT TITLE, 
                        // E.G.: <TITLE>DocumentsCorePack Client (Template Designer) 5.0</TITLE> 
                        //------------------------------------------------------------------ 
                        foreach (XmlNode RSSitemNode in RSSitemColl)
                        {
                            // GET <ITEM>'s <TITLE> 
                            //---------------------------------- 
                            XmlNode TitleNode = null;
                            // Only direct children of the item are searched, and the first TITLE
                            // found is used.
                            foreach (XmlNode RSSitemChildNode in RSSitemNode.ChildNodes)
                            {
                                if (RSSitemChildNode.Name == "TITLE")
                                {
                                    TitleNode = RSSitemChildNode;
                                    break;
                                }
                            }

                            // DETECT THE CORRECT PRODUCT NAME 
                            //---------------------------------------------------- 
                            if (TitleNode != null && !string.IsNullOrEmpty(TitleNode.InnerText)
                                && TitleNode.InnerText.StartsWith(_productTitle))
                            {
                                returnValue_VersionNumber = new Version(TitleNode.InnerText.Replace(_productTitle, string.Empty).Replace("(", string.Empty).Replace(")", string.Empty));
                                _newVersion = returnValue_VersionNumber;
                                // Stops at the first match, so when several items match, the one
                                // earliest in the document decides the version.
                                break;
                            }
                        }// ends foreach
                    }
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                {
                    if (returnValue_VersionNumber != null)
                    {
                        returnValue = "return value: " + returnValue_VersionNumber.ToString();
                    }
                    else
                    {
                        returnValue = "return value: " + "null";
                    }
                }

                return returnValue_VersionNumber;
            }
            catch (Exception errImportLatestVersions)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(errImportLatestVersions);
                    var inner = errImportLatestVersions.InnerException;
                    while (inner != null)
                    {
                        debugger.InnerError(inner);
                        inner = inner.InnerException;
                    }
                    debugger.LastException = errImportLatestVersions;
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                {
                    if (returnValue_VersionNumber != null)
                    {
                        returnValue = "return value: " + new Version(0, 0, 0, 0);
                    }
                    else
                    {
                        returnValue = "return value: " + "null";
                    }
                }

                return new Version(0, 0, 0, 0); //some simple error handling... 
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                    debugger.StopMemberDebugging(returnValue);
            }
        }
        /// <summary> 
        /// Checks whether the product homepage can be reached 
        /// </summary> 
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("CheckConnectionToHomepage")]
        public static bool CheckConnectionToHomepage()
        {

            var debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive ? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("CheckConnectionToHomepage") : null;
            string returnValue = string.Empty;
            bool retOK = false;
            try
            {
                //try to determine if the target homepage contents a string and this means it could be reached 
                WebResponse myWebResponse = null;
                WebRequest myWebRequest = null;
                retOK = false;
                // A fixed address is probed, independent of any instance's feed URL, which is why
                // the method can be static.
                myWebRequest = WebRequest.Create("http://www.updates.example/ping.aspx");
                if (myWebRequest != null)
                {
                    var response = myWebRequest.GetResponse();
                    using (myWebResponse = response)
                    {
                        if (myWebResponse != null)
                        {
                            // Reachability counts only when the response body contains the
                            // expected marker text; any other page served successfully gives
                            // false.
                            if (new StreamReader(myWebResponse.GetResponseStream()).ReadToEnd().Contains("Orizonti!Pingresponse"))
                            {
                                retOK = true;
                            }
                        }// ends result OK 
                    }
                }// ends Request OK 

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                    returnValue = "return value: " + retOK.ToString();

                return retOK;
            }
            catch (Exception errPing)
            {
                // if error occured, means the connection could not reached 
                //---------------------------------------------------------------- 
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(errPing);
                    var inner = errPing.InnerException;
                    while (inner != null)
                    {
                        debugger.InnerError(inner);
                        inner = inner.InnerException;
                    }
                    debugger.LastException = errPing;
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                    returnValue = "return value: " + false.ToString();

                // Any failure, such as no network or an HTTP error status, is reported as
                // unreachable rather than thrown to the caller.
                return false;
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
                    debugger.StopMemberDebugging(returnValue);
            }
        }
        #endregion
    }
    //eof class 
}
//eof namespace 
