/*
 * Uploads a memory stream to SharePoint when given an absolute URL, and keeps a cache of processed
 * URLs. The URL goes through ApplyRedirects, and if its host does not match, through
 * StripDefaultPortsFromUrl. It is then split against the context-aware server URL into a
 * server-relative path, which is passed to the relative-path UploadFileToSharepoint overload.
 * After that come the optional follow-up steps: saving attributes, changing the owner and checking
 * in. ReEvaluateContext is true only while the match and upload run. Any other exception is
 * rethrown when Debugger.ThrowOnException is set; otherwise the method returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using Microsoft.SharePoint.Client;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        /// <summary>
        /// Returns the inner upload's result, null when the URL is null after redirects, or an
        /// empty string when an exception is caught and not rethrown.
        /// </summary>
        [MethodName("UploadFileToSharepointFullUrl")]
        public string UploadFileToSharepointFullUrl(
            MemoryStream inFileContent, string inCompleteUrl, bool overwrite = false,
            bool inCreateDocumentLocation = true, bool inFormsAuthentication = false, string inAssigntoUser = null, 
            bool iterateDublicatesByTimeStamp = false, bool inEnableForceCheckin = false, bool inCheckinAsMajorVersion = true,
            int inMinFileNameLength = 10, int inMaxFileNameLength = 128, string inUpnPrefix = null,
            Dictionary<string, object> inAttributes = null)
        {
            // Stays null until the main path assigns the inner upload's result or the catch
            // assigns string.Empty.
            string retVal = null;
            // Remains null while debugging is inactive, which is why each later use checks both
            // DebuggingIsActive and null.
            IDebugger debugger = null;
            try
            {
                if (Debugger.DebuggingIsActive)
                {
                    // An empty contextInstanceId selects the user-level debugger; otherwise the debugger tied to
                    // that plugin id is used.
                    if (contextInstanceId == Guid.Empty)
                        debugger = Debugger.UserDebugger.StartMemberDebugging(MethodBase.GetCurrentMethod());
                    else
                        debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(MethodBase.GetCurrentMethod());
                }

                try
                {
                    // Redirects are applied first, so the null test, the logging and both URL
                    // matches below all see the redirected URL.
                    inCompleteUrl = ApplyRedirects(inCompleteUrl);

                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("UploadFileToSharepoint");
                        if (inFileContent != null)
                            debugger.Information("MemoryStreamLength: " + inFileContent.Length + " Stream.Position: " + inFileContent.Position);
                        else
                            debugger.Information("inFileContent is null!");
                        debugger.Information("inCompleteUrl: " + inCompleteUrl);
                        debugger.Information("overwrite: " + overwrite);
                        debugger.Information("inCreateDocumentLocation: " + inCreateDocumentLocation);
                        debugger.Information("inFormsAuthentication: " + inFormsAuthentication);
                        debugger.Information("assigntoUser: " + inAssigntoUser);
                        debugger.Information("iterateDublicatesByTimeStamp: " + iterateDublicatesByTimeStamp);
                        debugger.Information("enableForceCheckin: " + inEnableForceCheckin);
                        debugger.Information("checkinAsMajorVersion: " + inCheckinAsMajorVersion);
                        debugger.Information("upnPrefix: " + inUpnPrefix);
                        debugger.Information("AttributeCount: " + (inAttributes?.Count ?? 0));
                    }

                    // A null URL returns null and clears lastUploadError before any server call. This runs
                    // after ApplyRedirects, so a redirect that yields null also ends here.
                    if (inCompleteUrl == null)
                    {
                        lastUploadError = "";
                        return null;
                    }

                    // The caller's argument is overwritten here, so passing false for
                    // inCreateDocumentLocation has no effect while EnforceContextAwareness is on.
                    if (EnforceContextAwareness)
                    {
                        inCreateDocumentLocation = true; // required!
                        if (debugger != null)
                            debugger.Information("EnforceContextAwareness forced inCreateDocumentLocation to: " + inCreateDocumentLocation);
                    }

                    if (!inCompleteUrl.ToLowerInvariant().StartsWith(SharepointServerURL.ToLowerInvariant().TrimEnd('/') + "/"))
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("url missmatch.");
                        }
                        // Only a URL that fails the prefix test is rewritten, using this
                        // connection's contextInstanceId, before the context-aware match below.
                        inCompleteUrl = StripDefaultPortsFromUrl(inCompleteUrl, this.contextInstanceId);
                    }

                    string sharepointServerRelativeUrl = null;
                    // Set before SharepointServerURLContextAware is called and reset in the
                    // finally below, so it is only true during the match and upload, even when
                    // they throw.
                    ReEvaluateContext = true;
                    try
                    {
                        // The match is made against
                        // SharepointServerURLContextAware(inCompleteUrl), not the plain
                        // SharepointServerURL tested above. On success, the remainder is written
                        // to sharepointServerRelativeUrl.
                        if (inCompleteUrl.StartsWithUrl(SharepointServerURLContextAware(inCompleteUrl), out sharepointServerRelativeUrl))
                        {
                            // this methode also supports rooted urls (like: https://abc.sharepoint.com/xyz/MyDoc/file.docx?debug=true#timestamp )
                            inCompleteUrl = CheckUrl(inCompleteUrl); // removes query and hash
                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                debugger.Information("host relative inCompleteUrl: " + inCompleteUrl);
                            }

                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                debugger.Information("SharepointServerURL " + SharepointServerURL + " relativeURL: " + sharepointServerRelativeUrl);
                            }
                            string retValue = string.Empty;
                            // Uses the connection's own clientContext, credentials cast to
                            // NetworkCredential, and claimsHelper. It passes the same literal 3
                            // that the shorter overload below passes.
                            retValue = UploadFileToSharepoint(inFileContent, SharepointServerURL, sharepointServerRelativeUrl, clientContext, (NetworkCredential)SharepointCredentials, claimsHelper, overwrite, 3, inCreateDocumentLocation, inFormsAuthentication, iterateDublicatesByTimeStamp, inMinFileNameLength, inMaxFileNameLength);

                            // A blank or whitespace-only result skips attribute saving.
                            if (!string.IsNullOrWhiteSpace(retValue))
                            {
                                // save attributes
                                if ((inAttributes?.Count ?? 0) > 0)
                                {
                                    try
                                    {
                                        // The returned map is used only for logging. A failure is
                                        // logged and swallowed, so retVal still gets the uploaded
                                        // path.
                                        Dictionary<string, string> savedAttributes = SaveAttributes(retValue, inAttributes);
                                        if (Debugger.DebuggingIsActive && debugger != null)
                                        {
                                            foreach (KeyValuePair<string, string> item in savedAttributes)
                                                if (Debugger.DebuggingIsActive && debugger != null)
                                                    debugger.Information("Attribute saved: " + item.Key + " - " + item.Value);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        if (Debugger.DebuggingIsActive && debugger != null)
                                            debugger.Error("SaveAttributes", e);
                                    }
                                }
                            }

                            // assign user
                            if (!string.IsNullOrEmpty(inAssigntoUser) && !string.IsNullOrEmpty(retValue))
                            {
                                try
                                {
                                    ChangeOwnerOfFile(retValue, inAssigntoUser, inUpnPrefix);
                                }
                                catch (Exception e)
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Error("ChangeOwner", e);
                                }
                            }

                            // enableForceCheckin
                            if (inEnableForceCheckin)
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Information("enableForceCheckin. checkinAsMajorVersion: " + inCheckinAsMajorVersion);
                                }
                                try
                                {
                                    CheckinFile(retValue, "Auto checkin. Invoking Web Service Method CheckInFile",
                                        inCheckinAsMajorVersion ? CheckinType.MajorCheckIn : CheckinType.MinorCheckIn);
                                }
                                catch (Exception e)
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Error("ChangeOwner", e);
                                }
                            }

                            // Assigned even when any of the follow-up steps above failed.
                            retVal = retValue;
                        }
                        else
                        {
                            // A URL that is not under the context-aware server URL is an error.
                            // ThrowSpecialized gets the first chance to throw an
                            // SPServerContextMismatchException built from this exception, and the
                            // plain throw after it runs if that call returns.
                            System.Exception exception = new Exception("inCompleteUrl: " + inCompleteUrl + " does not base on SharePointConnection.SharepointServerURL: " + this.SharepointServerURL + "." + Environment.NewLine +
                                "Probably because the Dynamics 365 installation is on premise, but your test code points not to the on premise environment. Try to use a local URL like http://localhost/SharePoint/sites/someurl");
                            SPException.ThrowSpecialized<SPServerContextMismatchException>(exception);
                            throw exception;
                        }
                    }
                    finally
                    {
                        ReEvaluateContext = false;
                    }
                }
                catch (Exception e)
                {
                    // Logs the caught exception, then each inner exception down the chain, and
                    // stores the outermost one in debugger.LastException.
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Error(e);
                        Exception inner = e.InnerException;
                        while (inner != null)
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.InnerError(inner);
                            inner = inner.InnerException;
                        }

                        debugger.LastException = e;
                    }

                    // The bare throw keeps the original stack trace, and the outer finally still
                    // stops debugging.
                    if (Debugger.ThrowOnException)
                        throw;

                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("An error occured, but debugger is not enabled. Errormessage is written to the UploadedFilePath.");
                    }
                    // An empty string marks a swallowed error, as distinct from the null returned
                    // for a null URL.
                    retVal = string.Empty;
                }
            }
            finally
            {
                // Paired with StartMemberDebugging. It runs on every exit, including the early
                // null return and a rethrow.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Uploads the binary file to the Sharepoint.
        /// </summary>
        /// <param name="inFileContent">The in file content.</param>
        /// <param name="inRelativeFolderAndFileName">Name of the in relative folder and file.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        /// <param name="inCreateDocumentLocation">if set to <c>true</c> [in create document location].</param>
        /// <returns></returns>
        public string UploadFileToSharepoint(MemoryStream inFileContent, string inRelativeFolderAndFileName, bool overwrite = false,
            bool inCreateDocumentLocation = true,
            int inMinFileNameLength = 10, int inMaxFileNameLength = 128)
        {
            // Uses the connection's own server URL, context, credentials and claimsHelper, and
            // passes false for forms authentication and for timestamp-based duplicates. It applies
            // no redirects and does no attribute, owner or check-in steps.
            return this.UploadFileToSharepoint(inFileContent, this.SharepointServerURL, inRelativeFolderAndFileName, this.clientContext, (NetworkCredential)this.SharepointCredentials, this.claimsHelper, overwrite, 3, inCreateDocumentLocation, false, false, inMinFileNameLength, inMaxFileNameLength);
        }

        #region Utility Methods

        /// <summary>
        /// Creates processedUrls on first use. A set holding more than 10000 entries is emptied
        /// entirely on the next call, so a set at 10001 entries comes back empty.
        /// </summary>
        internal HashSet<string> ReturnParentCache()
        {
            if (processedUrls == null)
                processedUrls = new HashSet<string>();
            if (processedUrls.Count > 10000)
            {
                processedUrls.Clear();
            }

            return processedUrls;
        }

        [MethodName("ClearSharepointParentCache")]
        public int ClearSharepointParentCache()
        {
            int clearedElements = 0;
            if (processedUrls != null)
            {
                // The count is read through ReturnParentCache, which may itself clear the set:
                // with 10001 entries, this reads 0.
                clearedElements = ReturnParentCache().Count;
                processedUrls.Clear();
            }
            // Returns 0 when the cache was never created.
            return clearedElements;
        }

        #endregion
    }
}
