using System.Collections.Generic;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace NORVIRA
{
    /// <summary>
    /// Members of SharePointConnection that its other parts call and no part holds.
    /// </summary>
    public partial class SharePointConnection
    {
        // Folder address formats of GetRestFolderPath: {0} the site, {1} the server relative folder.
        private const string RestPathString = "{0}/_api/web/GetFolderByServerRelativeUrl('{1}')";
        private const string OdataPathString = "{0}/_api/web/GetFolderByServerRelativeUrl('{1}')?$format=json";
        private const string ODataNoFormsBasedString = "{0}/_api/web/GetFolderByServerRelativeUrl('{1}')?$select=ServerRelativeUrl";

        /// <summary>
        /// The form SharepointSwitch and HookToNORVIRA create: the library URL is the complete path.
        /// </summary>
        public SharePointConnection(string inSharepointServerURL, string inSharePointUser, string inSharePointPassword, string inSharePointDomain,
            string inServerNameWithSites, string inRelativeUrl, string inFilename, string inHomeRealmAdfs, string inAuthAdfs,
            List<string> inRelyingPartyTrustIdentifiersCrm, List<string> inRelyingPartyTrustIdentifiersSP, string inAlternativeSPConfiguration,
            string inURLExceptionList, bool inCreateDocumentLocation, string inExternalContextUrl, bool inDisableContextApi, bool inPreloadLists,
            bool inEnableFormsAuthentication, bool inAdalEnabled, string inAdalConnection)
            : this(inSharepointServerURL, inSharePointUser, inSharePointPassword, inSharePointDomain, inSharepointServerURL, inServerNameWithSites, inRelativeUrl, inFilename,
                  inHomeRealmAdfs, inAuthAdfs, inRelyingPartyTrustIdentifiersCrm, inRelyingPartyTrustIdentifiersSP, inAlternativeSPConfiguration, inURLExceptionList,
                  inCreateDocumentLocation, inExternalContextUrl, inDisableContextApi, inPreloadLists, inEnableFormsAuthentication, inAdalEnabled, inAdalConnection)
        {
        }

        /// <summary>
        /// The form the settings overloads call: ADFS endpoint and login URL by name, the trust
        /// identifiers as lists. Hands on to the main HookToNORVIRA.
        /// </summary>
        public static SharePointConnection HookToNORVIRA(SharePointConnection inTmpSC, string inADFSEndpointUrl, string inP3WADFSLoginUrl, string inSPCompleteFilePath,
            string subFolderName, bool inRemoveFileNameFromURL, string inSPUser, string inSPPwd, string inSPDomain, string inRelyingPartyTrustIdentifiersCrm,
            string inRelyingPartyTrustIdentifiersSP, string inRelyingPartyTrustCredentialKey, List<string> inRelyingPartyTrustIdentifiersCrmList,
            List<string> inRelyingPartyTrustIdentifiersSPList, string inAlternativeSPConfiguration, string inURLExceptionList, string inExternalContextUrl,
            bool inDisableContextApi, bool inPreloadLists, bool inLogoutFromOtherSessions, bool inAdalEnabled, string inAdalConnection,
            string inServerNameWithSites = null, string inRelativeUrl = null, string inFilename = null)
        {
            return HookToNORVIRA(inTmpSC, inADFSEndpointUrl, inP3WADFSLoginUrl, inSPCompleteFilePath, subFolderName, inRemoveFileNameFromURL, inSPUser, inSPPwd, inSPDomain,
                inServerNameWithSites, inRelativeUrl, inFilename, inRelyingPartyTrustIdentifiersCrmList, inRelyingPartyTrustIdentifiersSPList, inAlternativeSPConfiguration,
                inURLExceptionList, inExternalContextUrl, inDisableContextApi, inPreloadLists, false, inAdalEnabled, inAdalConnection);
        }

        /// <summary>
        /// Request digest of the site and the server relative URL of a folder in its library; returns
        /// the server relative URL of the file in it, its name encoded.
        /// </summary>
        private string GetDocLibRelativeUrlShell(string inFileName, string inFolderName, string inSPServer, out string outRequestDigest, out string outFolderUrl, IDebugger inDebugger)
        {
            outRequestDigest = GetFormDigestShell(inSPServer, SharepointCredentials);
            outFolderUrl = "/" + ALVORIAUrlPathEncode(inFolderName ?? string.Empty, true, true).Trim('/');
            if (Debugger.DebuggingIsActive && inDebugger != null) inDebugger.Information("Folder URL: " + outFolderUrl);
            return outFolderUrl.TrimEnd('/') + "/" + ALVORIAUrlPathEncode(inFileName, true, true);
        }

        /// <summary>
        /// The check-in address of a file in a library; its check-out address comes back through
        /// outCheckOutUrl.
        /// </summary>
        private string getCheckOutAndCheckInURLShell(string inSPServer, string inLibraryName, string inFileName, System.Net.ICredentials inCredentials, out string outCheckOutUrl)
        {
            string fileUrl = GetFolderUrlShell(inSPServer, (inLibraryName ?? string.Empty).TrimEnd('/') + "/" + inFileName, inCredentials);
            outCheckOutUrl = fileUrl + "/CheckOut()";
            return fileUrl + "/CheckIn(comment='New Major Version',checkintype=2)";
        }
    }
}
