/*
 * Builds or reuses a SharePointConnection under a shared lock and checks whether an absolute file
 * URL fits SharePoint's length limits, shortening the file name when it does not. HookToNORVIRA
 * turns the target folder and optional subfolder into a document path. A new connection gets a
 * context only on request, while an existing one always gets a new context.
 * SharepointLocationLengthValid picks the on-premises or Online limit from static settings, trims
 * the base file name in two passes and keeps the extension and folder intact. The limits live in
 * static fields, so every caller in the process shares them.
 */
using Microsoft.SharePoint.Client;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.PerfectCoding;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;
using Microsoft.Xrm.Sdk;

using System.Web.Script.Serialization;

#region NuGetPackages
using NORVIRA;

#endregion

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        #region Constructors, Fields, Properties and static Methods
        public static SharePointConnection HookToNORVIRA(SharePointConnection inTmpSC, string inHomeRealmADFS, string inAuthADFS, string inSPCompleteFilePath, string subFolderName, bool inRemoveFileNameFromURL, string inSPUser, string inSPPwd, string inSPDomain, string inServerNameWithSites, string inRelativeUrl, string inFilename, List<string> inRelyingPartyTrustIdentifiersCrm = null, List<string> inRelyingPartyTrustIdentifiersSP = null, string inAlternativeSPConfiguration = null, string inURLExceptionList = "", string inExternalContextUrl = null, bool inDisableContextApi = false, bool inPreloadLists = true, bool inInitializeContextOnCreate = false, bool inAdalEnabled = false, string inAdalConnection = null)
        {
            // each file download to the sharepoint server needs to have a subfolder - can not be single folder, as CRM writes them all with the same name...
            lock (syncRoot)
            {
                SPInitDataExchange tmpNORVIRAInit;
                string documentPath = string.Empty;
                if (string.IsNullOrEmpty(subFolderName))
                {
                    documentPath = inSPCompleteFilePath + "/";
                }
                else
                {
                    documentPath = inSPCompleteFilePath + "/" + subFolderName + "/";
                }
                if (inTmpSC == null)
                {
                    inTmpSC = new SharePointConnection(documentPath, inSPUser, inSPPwd, inSPDomain, inServerNameWithSites, inRelativeUrl, 
                        inFilename, inHomeRealmADFS, inAuthADFS, inRelyingPartyTrustIdentifiersCrm, inRelyingPartyTrustIdentifiersSP, 
                        inAlternativeSPConfiguration, inURLExceptionList, true, null, false, true, false, inAdalEnabled, inAdalConnection);
                    // Without this flag the method fetches no context for the new connection, so
                    // SharePointInitializationData keeps whatever the constructor left there.
                    if (inInitializeContextOnCreate)
                    {
                        // create the context
                        tmpNORVIRAInit = inTmpSC.GetSharepointContext(documentPath, inServerNameWithSites, inRelativeUrl, inFilename, inRemoveFileNameFromURL, inSPUser, inSPDomain, inSPPwd, inAlternativeSPConfiguration, inURLExceptionList, true, inExternalContextUrl, inDisableContextApi, inPreloadLists, false);
                        inTmpSC.SharePointInitializationData = tmpNORVIRAInit;
                    }
                }
                else
                {
                    tmpNORVIRAInit = inTmpSC.GetSharepointContext(documentPath, inServerNameWithSites, inRelativeUrl, inFilename, inRemoveFileNameFromURL, inSPUser, inSPDomain, inSPPwd, inAlternativeSPConfiguration, inURLExceptionList, true, inExternalContextUrl, inDisableContextApi, inPreloadLists, false);
                    inTmpSC.SharePointInitializationData = tmpNORVIRAInit;
                }
                return inTmpSC;
            }
        }
        public delegate bool CSOMFileExistsHandler(string inFileName);
        public delegate string GetAttributeType(string inAttributeName);
        /// <summary>
        /// Sets the maximum path length and file name length that is allowed for a file saved to sharepoint. 
        /// </summary>
        public static int SharepointMaxTotalPathLength
        {
            get
            {
                // Backed by a static field, so a change here affects every later length check in
                // the process. The setter does not validate the value.
                return maxPathLength;
            }
            set
            {
                maxPathLength = value;
            }
        }
        /// <summary>
        /// Sets the maximum path length and file name length that is allowed for a file saved to sharepoint Online. 
        /// </summary>
        public static int SharepointOnlineMaxTotalPathLength
        {
            get
            {
                // Used instead of SharepointMaxTotalPathLength when the URL's authority matches
                // "*.sharepoint.com". It is also static and unvalidated.
                return maxUrlLength;
            }
            set
            {
                maxUrlLength = value;
            }
        }
        /// <summary>
        /// Chooses what the length limit counts. With serverRelative, SharepointLocationLengthValid
        /// adds the authority length to the limit, because the path it measures still includes the
        /// server.
        /// </summary>
        public enum ePathLengthReference
        {
            serverRelative = 0,
            serverAbsolute = 1
        }
        /// <summary>
        /// Flags enum: all equals byRelativeUrl | bySplitUrl (1 | 2 = 3), so a caller can test each
        /// option with a bitwise AND.
        /// </summary>
        [Flags]
        public enum eRestAPIOptions
        {
            byRelativeUrl = 1,
            bySplitUrl = 2,
            all = 3
        }

        /// <summary>
        /// Returns true with a possibly shortened modifiedFilePath. It returns false when even
        /// inMinLength characters of name would not fit, or when an exception is swallowed because
        /// Debugger.ThrowOnException is off. inMaxLength caps the file name including its
        /// extension, while the total limit comes from the static settings.
        /// preserverFilenameTrailingCharacterCount keeps that many characters from the end of the
        /// base name when it is cut. The debugger session starts only while debugging is active,
        /// and it uses the plugin debugger when debuggerGuid is not empty.
        /// </summary>
        public static bool SharepointLocationLengthValid(string inAbsoluteFilePathInclServer, out string modifiedFilePath, int inMinLength, int inMaxLength, Guid debuggerGuid, int preserverFilenameTrailingCharacterCount = 0)
        {
            IDebugger Instance = null;
            if (Debugger.DebuggingIsActive)
            {
                if (debuggerGuid == Guid.Empty)
                {
                    Instance = Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
                }
                else
                {
                    Instance = Debugger.PluginDebugger(debuggerGuid)
                                                 .StartMemberDebugging(MethodInfo.GetCurrentMethod().ReflectedType.Name,
                                                                       MethodInfo.GetCurrentMethod().Name);
                }
            }
            // Set before any work, so every false return leaves the caller with the unchanged
            // input.
            modifiedFilePath = inAbsoluteFilePathInclServer;
            if (Debugger.DebuggingIsActive && Instance != null)
            {
                Instance.Information("inAbsoluteFilePathInclServer=" + inAbsoluteFilePathInclServer);
                Instance.Information("inMinLength=" + inMinLength);
                Instance.Information("inMaxLength=" + inMaxLength);
                Instance.Information("debuggerGuid=" + debuggerGuid);
            }
            try
            {
                int tmpSPMaxLength = SharepointMaxTotalPathLength;
                int tmpMaxLength = tmpSPMaxLength;
                try
                {
                    // A URL that cannot be parsed is ignored here and keeps the on-premises limit.
                    // The second Uri parse below is outside this inner try, so in serverRelative
                    // mode the same input throws into the outer catch instead.
                    Uri tmpUri = new Uri(inAbsoluteFilePathInclServer);
                    if (tmpUri.Authority.Like("*.sharepoint.com"))
                    {
                        tmpMaxLength = SharepointOnlineMaxTotalPathLength;
                        if (Instance != null)
                        {
                            Instance.Information("Is SharepointOnline.");
                        }
                    }
                }
                catch
                {
                }
                // Splits at the last slash. An input with no slash gives -1, and Substring(0, -1)
                // then throws, which ends in the outer catch and returns false.
                int lastSlashIndex = inAbsoluteFilePathInclServer.LastIndexOf("/");
                string fileName = inAbsoluteFilePathInclServer.Substring(lastSlashIndex + 1).TrimStart(new []{'/'});
                // Trailing slashes are trimmed and exactly one is added back, so the path lengths
                // below count one separator.
                string pathWithoutFileName = inAbsoluteFilePathInclServer.Substring(0, lastSlashIndex).TrimEnd(new[] { '/' }) + "/";
                // GetExtension keeps the dot and takes only the last segment: "report.final.docx"
                // gives base "report.final" and extension ".docx".
                string fileNameReduced = Path.GetFileNameWithoutExtension(fileName);
                string extension = Path.GetExtension(fileName);
                if (Debugger.DebuggingIsActive)
                {
                    if (Instance != null)
                    {
                        Instance.Information("pathWithoutFileName=" + pathWithoutFileName + "," + fileNameReduced + "," + extension);
                    }
                }
                if (SharepointPathServerRelative == ePathLengthReference.serverRelative)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (Instance != null)
                        {
                            Instance.Information("Adding Server length a physical path of unpaired with FileNameToCheck");
                        }
                    }
                    // For example, a limit of 400 with authority "srv01" (5 characters) becomes
                    // 405. A port, if present, counts too, because Authority includes it.
                    tmpMaxLength += new Uri(inAbsoluteFilePathInclServer).Authority.Length;
                }
                if (Debugger.DebuggingIsActive)
                {
                    if (Instance != null)
                    {
                        Instance.Information("reducedSharepointMaxLength=" + tmpMaxLength);
                    }
                }
                // First pass: the base name may not exceed inMaxLength minus the extension. With
                // inMaxLength 20 and ".docx", the cap is 15. A 26-letter name "a…z" with 4
                // preserved characters becomes its first 11 letters plus "wxyz".
                if (fileNameReduced.Length > inMaxLength - extension.Length)
                {
                    if (preserverFilenameTrailingCharacterCount > 0 && fileNameReduced.Length > preserverFilenameTrailingCharacterCount)
                    {
                        fileNameReduced = fileNameReduced.Substring(0, inMaxLength - extension.Length - preserverFilenameTrailingCharacterCount) + fileNameReduced.Substring(fileNameReduced.Length - preserverFilenameTrailingCharacterCount);
                    }
                    else
                    {
                        fileNameReduced = fileNameReduced.Substring(0, inMaxLength - extension.Length);
                    }
                    if (Debugger.DebuggingIsActive)
                    {
                        if (Instance != null)
                        {
                            Instance.Information("fileNameReducedlonger=" + fileNameReduced);
                        }
                    }
                }
                // Rejects the path before any second cut when the folder, the minimum name length
                // and the extension already exceed the total limit. In that case modifiedFilePath
                // stays as the input.
                if (pathWithoutFileName.Length + inMinLength + extension.Length > tmpMaxLength)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (Instance != null)
                        {
                            Instance.Information("inMaxLength=" + tmpMaxLength + " would leave a file name smaller than inMinLength. pathWithoutFileName.Length, inMinLength, extension.Length=" + pathWithoutFileName.Length + inMinLength + extension.Length + ".");
                        }
                    }
                    return false;
                }
                // Second pass: the name shrinks to whatever the total limit leaves after the
                // folder and extension. With a limit of 100, a folder of 80 and ".docx", the base
                // name is cut to 15 characters, with any preserved tail taken from the end.
                if (pathWithoutFileName.Length + fileNameReduced.Length + extension.Length > tmpMaxLength)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (Instance != null)
                        {
                            Instance.Information("inMaxLength=" + tmpMaxLength + ". Final FilePathAbsolute would be longer. Reduce fileNameReduced:pathReduced.Length + fileNameReduced.Length=" + (pathWithoutFileName.Length + fileNameReduced.Length + extension.Length));
                        }
                    }
                    if (preserverFilenameTrailingCharacterCount > 0 && fileNameReduced.Length > preserverFilenameTrailingCharacterCount)
                    {
                        fileNameReduced = fileNameReduced.Substring(0, tmpMaxLength - extension.Length - pathWithoutFileName.Length - preserverFilenameTrailingCharacterCount) + fileNameReduced.Substring(fileNameReduced.Length - preserverFilenameTrailingCharacterCount);
                    }
                    else
                    {
                        fileNameReduced = fileNameReduced.Substring(0, tmpMaxLength - extension.Length - pathWithoutFileName.Length);
                    }
                    if (Debugger.DebuggingIsActive)
                    {
                        if (Instance != null)
                        {
                            Instance.Information("reducedFileName=" + fileNameReduced);
                        }
                    }
                }
                // The folder and extension are never shortened; only the base name changes.
                modifiedFilePath = pathWithoutFileName + fileNameReduced + extension;
                if (Debugger.DebuggingIsActive)
                {
                    if (Instance != null)
                    {
                        Instance.Information("modifiedFilePath=" + modifiedFilePath + " and its length=" + modifiedFilePath.Length);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                if (Debugger.DebuggingIsActive)
                {
                    if (Instance != null)
                    {
                        Instance.Error(e);
                        for (Exception iEx = e.InnerException; iEx != null; iEx = iEx.InnerException)
                        {
                            Instance.InnerError(iEx);
                        }
                        Instance.LastException = e;
                    }
                }
                // With ThrowOnException set, the original exception is rethrown after it has been
                // logged. Otherwise the method returns false, and modifiedFilePath keeps the
                // original input.
                if (Debugger.ThrowOnException)
                {
                    throw;
                }
                if (Debugger.DebuggingIsActive)
                {
                    if (Instance != null)
                    {
                        Instance.Information("Returning null and false");
                    }
                }
                return false;
            }
            finally
            {
                // Runs on every exit, including early returns and rethrows, so a started debugger
                // session is always closed.
                if (Debugger.DebuggingIsActive)
                {
                    if (Instance != null)
                    {
                        Instance.StopMemberDebugging();
                    }
                }
            }
        }
        #endregion
    }
}
