/*
 * Routes SharePoint operations to one of two backends: a CSOM SharePointConnection or a REST
 * SharepointBase. In nearly every operation the CSOM connection wins when set, REST is used
 * otherwise, and a neutral empty, false or null result comes back when neither exists. Most CSOM
 * calls first re-point the connection at the target URL through UpdateServiceUri before doing the
 * work. SwitchContext moves between site contexts and caches CSOM connections per absolute URI, so
 * returning to a site reuses its earlier connection. The static HookToNORVIRA overloads gather
 * ADFS and trust settings and all funnel into the widest overload, which builds or reinitializes
 * an instance under one static lock. The class also serves as the debug handler, keeping one
 * debugger per Guid between OnStartDebugging and OnStopDebugging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SharePoint.Client;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;
using SharepointRESTAPI;
using SharepointRESTAPI.Debugging;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Net;

namespace NORVIRA
{
	/// <summary>
	/// Holds at most one CSOM and one REST connection; callers may swap either through the CSOM and
	/// REST properties, but the file-exists subscription is made only in the constructor.
	/// </summary>
	public class SharepointSwitch : IDebugHandler
	{
		/// <summary>
		/// CSOM connections keyed by the absolute site URI they were used for; SwitchContext fills
		/// it and ResetCSOMCache replaces it.
		/// </summary>
		internal Dictionary<Uri, SharePointConnection> csomConnectionCache = new Dictionary<Uri, SharePointConnection>();
		private SharePointConnection csomConnection;
		private SharepointBase restConnection;
		private object tag;
		private bool debuggingEnabled;
		private IDebugDataExtensionBase debugExtensionBase;
		/// <summary>
		/// Explicit override for RegExFileAndFolder; while null or empty the getter falls back to
		/// the CSOM connection.
		/// </summary>
		private string regExFileAndFolder;
		/// <summary>
		/// Debuggers that are still open, keyed by the id handed out from OnStartDebugging.
		/// </summary>
		private Dictionary<Guid, IDebugger> debuggers = new Dictionary<Guid, IDebugger>();

		/// <summary>
		/// One lock shared by every HookToNORVIRA overload. The overloads call each other while
		/// holding it, which works because a Monitor lock is reentrant on the same thread.
		/// </summary>
		private static object spxlock = new object();
		/// <summary>
		/// These three defaults start as null and are passed as server, relative URL and filename
		/// by the overloads that don't take those arguments.
		/// </summary>
		private static string defaultServerNameWithSites = null;
		private static string defaultRelativeUrl = null;
		private static string defaultFilename = null;

		/// <summary>
		/// Either connection may be null. Each non-null connection has its upload file-exists
		/// callback routed to OnFileExists, and only a REST connection causes registration with
		/// SPDebug.
		/// </summary>
		public SharepointSwitch(SharePointConnection inAESharepointConnection, SharepointBase inAESPRestConnection, bool debugEnabled, IDebugDataExtensionBase inDebugExtensionBase = null)
		{
			csomConnection = inAESharepointConnection;
			restConnection = inAESPRestConnection;
			DebuggingEnabled = debugEnabled;
			DebugExtensionBase = inDebugExtensionBase;
			if (csomConnection != null)
			{
				csomConnection.OnUploadFileExistsReturnExisting += new SharePointConnection.CSOMFileExistsHandler(OnFileExists);
			}
			if (restConnection != null)
			{
				restConnection.OnUploadFileExistsReturnExisting += new SharepointBase.RESTFileExistsHandler(OnFileExists);
			}
			if (restConnection != null)
			{
				SPDebug.Register(this, true);
			}
		}

		public object Tag
		{
			get { return this.tag; }
			set { tag = value; }
		}

		public bool DebuggingEnabled
		{
			get { return this.debuggingEnabled; }
			set { debuggingEnabled = value; }
		}

		public IDebugDataExtensionBase DebugExtensionBase
		{
			get { return this.debugExtensionBase; }
			set { debugExtensionBase = value; }
		}

		public event FileExistsHandler OnUploadFileExistsReturnExisting;

		/// <summary>
		/// Answers false when nobody subscribed; otherwise returns the subscriber's answer, passing
		/// Tag so the handler gets the caller's context. With several subscribers only the last
		/// one's return value counts.
		/// </summary>
		private bool OnFileExists(String fileName)
		{
			// Copying the event to a local first means an unsubscribe between the null check and
			// the call can't leave a null delegate to invoke.
			FileExistsHandler handler = OnUploadFileExistsReturnExisting;
			if (handler == null)
				return false;

			return handler(fileName, Tag);
		}

		/// <summary>
		/// Assigns a new dictionary instead of clearing, so a reference to the old dictionary
		/// obtained earlier keeps its entries.
		/// </summary>
		public void ResetCSOMCache()
		{
			csomConnectionCache = new Dictionary<Uri, SharePointConnection>();
		}

		/// <summary>
		/// Prefers the REST context URL, then the CSOM client context URL. A missing or relative
		/// URL such as "/sites/a" fails the absolute-URI parse and yields null.
		/// </summary>
		public Uri ContextUri
		{
			get {
				Uri result;
				String contextUrl = restConnection?.ContextUri;

				if (contextUrl == null)
					contextUrl = csomConnection?.clientContext?.Url ?? String.Empty;

				if (Uri.TryCreate(contextUrl, UriKind.Absolute, out result))
					return result;

				return null;
			}
		}
		
		/// <summary>
		/// Points the active connection at a new site context; a null or blank URL leaves
		/// everything as it is.
		/// </summary>
		public void SwitchContext(String inNewContextUri, Func<SharePointConnection, Uri, SharePointConnection> renewFunctionCSOM = null)
		{
			Boolean switchNeeded;
			Uri currentUri, newUri;

			if (String.IsNullOrWhiteSpace(inNewContextUri))
				return;
			
			// When the last non-empty path segment contains the looked-up text, everything from
			// the last '/' on is cut so the context becomes the parent path.
			if (inNewContextUri.Split(new Char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Last().Contains(dx.ars(-1282627813)))
				inNewContextUri = inNewContextUri.Substring(0, inNewContextUri.LastIndexOf('/'));

			// Lets CSOM rewrite the URL to the resolved context; any failure is ignored and the
			// switch goes on with the string as it then stands.
			if (csomConnection != null)
				try { csomConnection.GetContextFromFullUrl(csomConnection.claimsHelper, inNewContextUri, out inNewContextUri, false, true, true); } catch {}

			currentUri = ContextUri;
			// Throws if the URL, after the steps above, is not a valid absolute URI.
			newUri = new Uri(inNewContextUri);
            
			switchNeeded = true;

			// With no current context a switch is always made.
			if (currentUri != null)
            {
                if (Uri.Compare(currentUri, newUri, UriComponents.AbsoluteUri, UriFormat.UriEscaped, StringComparison.InvariantCultureIgnoreCase) != 0)
				{
					switchNeeded = true;

					// The outgoing CSOM connection is cached under its old URI before being
					// replaced, so switching back later reuses it instead of renewing.
					if (csomConnection != null)
						if (!csomConnectionCache.ContainsKey(currentUri))
							csomConnectionCache.Add(currentUri, csomConnection);
				}
				else
					switchNeeded = false;
			}
			
			if (switchNeeded)
			{
				if (csomConnection != null)
				{
					// A cached connection wins. Otherwise the renew function builds one from the
					// current connection and the new URI; a missing function or null result keeps
					// the current connection, which is then cached under the new URI as well.
					if (csomConnectionCache.ContainsKey(newUri))
						csomConnection = csomConnectionCache[newUri];
					else if ((csomConnection = renewFunctionCSOM?.Invoke(csomConnection, newUri) ?? csomConnection) != null)
						if (!csomConnectionCache.ContainsKey(newUri))
							csomConnectionCache.Add(newUri, csomConnection);
				}
				else if (restConnection != null)
					restConnection.GetContextInfo(newUri, true);
			}
		}

		/// <summary>
		/// Only checks that a connection object exists, not that it can reach the server.
		/// </summary>
		public bool IsConnected
		{
			get {
				if (csomConnection != null)
					return true;

				return restConnection != null;
			}
		}

		/// <summary>
		/// Gives null when no REST connection is present, even if CSOM has a context.
		/// </summary>
		public String GetRESTContextUri()
		{
			SharepointBase rest = restConnection;
			if (rest == null)
				return null;

			return rest.ContextUri;
		}

		/// <summary>
		/// For CSOM, writes the new URLs into the stored init parameters and builds a fresh
		/// connection from them; the previous connection object is dropped, not updated. For REST
		/// only the service URI is moved to the site collection URL.
		/// </summary>
		public void ResetLocation(Uri inDefaultlocationurl, String inSitecollectionurl)
		{
			if (csomConnection != null)
			{
				PersitantInitParameters parameters = csomConnection._persitantInitParameters;
				
				parameters.inSharepointServerContainingURL = inDefaultlocationurl;
				parameters.inExternalContextUrl = inSitecollectionurl;
				csomConnection = new SharePointConnection(parameters);
			}
			else if (restConnection != null)
			{
				restConnection.UpdateServiceUri(new Uri(inSitecollectionurl));
			}
		}

		/// <summary>
		/// Null-coalescing chain: CSOM result if CSOM exists, else REST result, else an empty list,
		/// so callers never get null when neither connection exists.
		/// </summary>
		public List<String> EnumerateSubFolder(String inUri)
		{
			csomConnection?.UpdateServiceUri(inUri);

			return
				(
					csomConnection?.EnumerateSubItems(inUri).Select(f => f.ServerRelativeUrl).ToList()
					??
					restConnection?.EnumerateSubFolder(inUri).Select(f => f.ServerRelativeUrl).ToList()
					??
					new List<String>()
				);
		}

		/// <summary>
		/// Gives false when neither connection exists.
		/// </summary>
		public Boolean DeleteFileFromSharePoint(String inFullFileName)
		{
			csomConnection?.UpdateServiceUri(inFullFileName);

			return
				(
					csomConnection?.DeleteFileFromSharePoint(inFullFileName)
					??
					(restConnection?.DeleteFile(inFullFileName) ?? false)
				);
		}

		/// <summary>
		/// Both backends are asked with a 0.95 factor; any exception, or no connection at all,
		/// yields (false, empty string, 0).
		/// </summary>
		public Tuple<Boolean, String, Int64> EvaluateQuotaLimit()
		{
			try
			{
				if (csomConnection != null)
				{
					return csomConnection.EvaluateQuotaLimit(0.95);
				}
				if (restConnection != null)
				{
					return restConnection.EvaluateQuotaLimit(0.95);
				}
			}
			catch
			{}

			return new Tuple<Boolean, String, Int64>(false, String.Empty, 0);
		}

		public ALVORIA.CrmDataProvider.ADAL.Server2Server.AdalSharepoint AdalDesktopConnection
		{
			get {
				return csomConnection?.AdalDesktopConnection;
			}
		}

		/// <summary>
		/// Falls through to the REST error when CSOM is absent or reports no upload error.
		/// </summary>
		public String LastUploadError
		{
			get {
				
				return (csomConnection?.LastUploadError ?? restConnection?.LastError);
			}
		}

		/// <summary>
		/// Only CSOM answers this; without it the result is (false, null) and contentType is null.
		/// </summary>
		public Tuple<Boolean, RootObject> VerifySharepointFolderExistsREST(String inFullUrlFolderonly, ICredentials inCredentials, out String contentType, Dictionary<String, String> inAttributeDefinition = null, Boolean inCollectFieldInformation = false, RESTOptions inOptions = null)
		{
			csomConnection?.UpdateServiceUri(inFullUrlFolderonly);

			// The out value must be assigned before the return, because without CSOM nothing else
			// sets it.
			contentType = null;
			
			return
				(
					csomConnection?.VerifySharepointFolderExistsREST(inFullUrlFolderonly, inCredentials, out contentType, inAttributeDefinition, inCollectFieldInformation, inOptions)
					??
					new Tuple<Boolean, RootObject>(false, null)
				);
		}

		/// <summary>
		/// With REST, success means VerifyPathExists returned a non-empty path, and the retry,
		/// rename and fallback-context arguments have no effect.
		/// </summary>
		public Boolean VerifySharepointFolderExists(String path, Boolean createIfNotExists, out String actualPath, Int32 inRetries = 15, Boolean inRenameIfExists = false, ClientContext inFallbackContext = null)
		{
			csomConnection?.UpdateServiceUri(path);

			actualPath = null;

			if (csomConnection != null)
				return csomConnection.VerifySharepointFolderExists(path, createIfNotExists, out actualPath, inRetries, inRenameIfExists, inFallbackContext);

			if (restConnection != null)
			{
				actualPath = restConnection.VerifyPathExists(path);

				return !String.IsNullOrEmpty(actualPath);
			}
			
			return false;
		}

		/// <summary>
		/// Order of precedence: the explicit value, then the CSOM connection's value, then an empty
		/// string; setting null or empty restores the fallback.
		/// </summary>
		public String RegExFileAndFolder
		{
			get {
				if (!String.IsNullOrEmpty(regExFileAndFolder))
					return regExFileAndFolder;

				if (csomConnection != null)
					return csomConnection.RegExFileAndFolder;

				return String.Empty;
			}
			set { regExFileAndFolder = value; }
		}

		/// <summary>
		/// Only CSOM reports saved values; the REST branch adds the attributes and still returns an
		/// empty dictionary.
		/// </summary>
		public Dictionary<String, String> SaveAttributes(String path, Dictionary<String, Object> asListItem, Guid? inDebuggerGuid, Boolean inCreateIfAbsent = false)
		{
			csomConnection?.UpdateServiceUri(path);

			if (csomConnection != null)
				return csomConnection.SaveAttributes(path, asListItem, inDebuggerGuid, inCreateIfAbsent);

			if (restConnection != null)
				restConnection.AddAttributes(path, asListItem);
			
            return new Dictionary<String, String>();
		}


		/// <summary>
		/// Same routing as the dictionary overload, with the attributes given as XML.
		/// </summary>
		public Dictionary<String, String> SaveAttributes(String path, String inXml, Guid? inDebuggerGuid, Boolean inCreateIfAbsent = false)
		{
			csomConnection?.UpdateServiceUri(path);

			if (csomConnection != null)
				return csomConnection.SaveAttributes(path, inXml, inDebuggerGuid, inCreateIfAbsent);

			if (restConnection != null)
				restConnection.AddAttributes(path, inXml);

            return new Dictionary<String, String>();
		}

		/// <summary>
		/// The REST branch ignores listId and passes an empty string as its second argument.
		/// </summary>
		internal void CreateList(String listUrl, ListTemplateType templateType, Guid listId)
		{
			csomConnection?.UpdateServiceUri(listUrl);

			if (csomConnection != null)
				csomConnection.CreateList(listUrl, templateType, listId);
			else if (restConnection != null)
				restConnection.CreateList(listUrl, String.Empty, templateType);
		}

		/// <summary>
		/// Turns optional attribute XML into a key/value dictionary, then uploads through CSOM or
		/// REST. Returns whatever the chosen backend returns, or null when no connection exists.
		/// </summary>
		public String UploadFileToSharepointFullUrl(MemoryStream inFileContent, String inCompleteUrl, Boolean overwrite = false, Boolean inCreateDocumentLocation = true, Boolean inFormsAuthentication = false, String inAssigntoUser = null, Boolean iterateDublicatesByTimeStamp = false, Boolean inEnableForceCheckin = false, Boolean inCheckinAsMajorVersion = true, Int32 inMinFileNameLength = 10, Int32 inMaxFileNameLength = 128, String inUpnPrefix = null, String inAttributeXML = null)
		{
			csomConnection?.UpdateServiceUri(inCompleteUrl);

			Dictionary<String, Object> attributes = new Dictionary<String, Object>();

			// Blank XML leaves the attribute dictionary empty and the upload goes ahead without
			// attributes.
			if (!String.IsNullOrWhiteSpace(inAttributeXML))
			{
				System.Xml.XmlDocument fileAttributes = new System.Xml.XmlDocument();

				try
				{
					fileAttributes.LoadXml(inAttributeXML);

					// For each matching element, a key child and a value child are looked up;
					// elements missing either are skipped.
					foreach (System.Xml.XmlNode element in ALVORIA.CrmDataProvider.Helper.XmlHelper.FindNodes(dx.ars(-1283061039), fileAttributes.ChildNodes, true))
					{
						System.Xml.XmlNode key = ALVORIA.CrmDataProvider.Helper.XmlHelper.FindNode(dx.ars(-1283061074), element.ChildNodes);
						System.Xml.XmlNode value = ALVORIA.CrmDataProvider.Helper.XmlHelper.FindNode(dx.ars(-1283061119), element.ChildNodes);

						if (key != null)
						{
							if (value != null)
							{
								// Keys are trimmed but values are kept as written. A repeated key
								// makes Add throw, which the catch below absorbs, so pairs read
								// before it stay and later ones are dropped; malformed XML leaves
								// the dictionary empty.
								attributes.Add(key.InnerText.Trim(), value.InnerText);
							}
						}
					}
				}
				catch
				{ }
			}


			if (csomConnection != null)
				return csomConnection.UploadFileToSharepointFullUrl(inFileContent, inCompleteUrl, overwrite, inCreateDocumentLocation, inFormsAuthentication, inAssigntoUser, iterateDublicatesByTimeStamp, inEnableForceCheckin, inCheckinAsMajorVersion, inMinFileNameLength, inMaxFileNameLength, inUpnPrefix, attributes);

			if (restConnection != null)
			{
				// These lengths are set on the shared REST connection and stay in effect for its
				// later uploads.
				restConnection.MinFileNameLength = inMinFileNameLength;
				restConnection.MaxFileNameLength = inMaxFileNameLength;

				return restConnection.UploadFile(inCompleteUrl, inFileContent, overwrite, attributes, inAssigntoUser, inEnableForceCheckin, inCreateDocumentLocation, iterateDublicatesByTimeStamp, inUpnPrefix);
			}

			return null;
		}
		
		public SharePointConnection CSOM
		{
			get { return this.csomConnection; }
			set { csomConnection = value; }
		}

		public SharepointBase REST
		{
			get { return this.restConnection; }
			set { restConnection = value; }
		}

		/// <summary>
		/// Only CSOM exposes credentials; a REST-only instance returns null.
		/// </summary>
		public ICredentials SharepointCredentials
		{
			get {
				if (csomConnection != null)
					return csomConnection.SharepointCredentials;

				return null;
			}
		}

		/// <summary>
		/// CSOM server URL first, REST server otherwise, null when neither exists.
		/// </summary>
		public String SharepointServerURL
		{
			get {
				return
					(
						CSOM?.SharepointServerURL
						??
						(
							REST?.Server
						)
					);
			}
		}

		/// <summary>
		/// Returns CSOM's stream directly; for REST the file is written into a new stream.
		/// </summary>
		public MemoryStream DownloadFromFullUrl(String atmUrl, Boolean throwIfLocked = false)
		{
			csomConnection?.UpdateServiceUri(atmUrl);

			if (csomConnection != null)
				return csomConnection.DownloadFromFullUrl(atmUrl, throwIfLocked, null);

			if (restConnection != null)
			{
				MemoryStream content = new MemoryStream();

				restConnection.DownloadFile(atmUrl, content, throwIfLocked);

				// Rewinds after the REST download so the caller reads from the start rather than
				// from the end of the written data.
				if (content.CanSeek)
					content.Seek(0, SeekOrigin.Begin);

				return content;
			}
			
			return null;
		}

		/// <summary>
		/// Gives false when neither connection exists.
		/// </summary>
		public Boolean AssignRWUserAccess(String inFullUrl, String inAssignToUser, String inUpnPrefix = null)
		{
			csomConnection?.UpdateServiceUri(inFullUrl);


			if (csomConnection != null)
				return csomConnection.AssignRWUserAccess(inFullUrl, inAssignToUser, inUpnPrefix);

			if (restConnection != null)
				return restConnection.AssignRWUserAccess(inFullUrl, inAssignToUser, inUpnPrefix);

			return false;
		}

		/// <summary>
		/// Settings-driven entry point that resolves ADFS values and trust identifiers, then
		/// delegates with the static defaults and no context initialization on create.
		/// </summary>
		public static SharepointSwitch HookToNORVIRA(SharepointSwitch inTmpSC
				                                          , SettingsEntity inSettings
				                                          , String inSPCompleteFilePath
				                                          , String subFolderName
				                                          , Boolean inRemoveFileNameFromURL
				                                          , String inSPUser
				                                          , String inSPPwd
				                                          , String inSPDomain
		                                                  , String inAlternativeSPConfiguration = null
														  , String inURLExceptionList = ""
									                      , String inExternalContextUrl = null
				                                          , Boolean inDisableContextApi = false
				                                          , Boolean inPreloadLists = true
				                                          , Boolean inAdalEnabled = false
				                                          , String inAdalConnection = null
														  , Boolean UseSPRestAPI = false
		                                                  )
		{
			lock (spxlock)
			{
				var credentials = new Credentials(inSPUser, inSPDomain);

				// Most specific setting first: a key built from user name and domain, then one
				// from domain alone, then a global key, stopping at the first non-empty value.
				var authADFS = inSettings.GetValue(credentials.UserName + dx.ars(-1282656107) + credentials.Domain + dx.ars(-1283046660));
				if (String.IsNullOrEmpty(authADFS))
					authADFS = inSettings.GetValue(credentials.Domain + dx.ars(-1283046660));
				if (String.IsNullOrEmpty(authADFS))
					authADFS = inSettings.GetValue(dx.ars(-1282856051));

				var homeRealmADFS = inSettings.GetValue(credentials.UserName + dx.ars(-1282656107) + credentials.Domain + dx.ars(-1283046708));
				if (String.IsNullOrEmpty(homeRealmADFS))
					homeRealmADFS = inSettings.GetValue(credentials.Domain + dx.ars(-1283046708));
				if (String.IsNullOrEmpty(homeRealmADFS))
					homeRealmADFS = inSettings.GetValue(dx.ars(-1282856007));

				inSettings.GetValue(dx.ars(-1283046751));


				var crmTrustIdentifiersSetting = inSettings.GetValue(dx.ars(-1282714701));
				var spTrustIdentifiersSetting = inSettings.GetValue(dx.ars(-1282714723));

				List<String> relyingPartyTrustIdentifiersCrm = null;
				List<String> relyingPartyTrustIdentifiers = null;

				// A missing setting makes Split throw; the catch leaves the list null, which is
				// passed on as such.
				try { relyingPartyTrustIdentifiersCrm = new List<String>(crmTrustIdentifiersSetting.Split(dx.ars(-1282714731).ToArray())); }
				catch (Exception) { }

				try { relyingPartyTrustIdentifiers = new List<String>(spTrustIdentifiersSetting.Split(dx.ars(-1282714731).ToArray())); }
				catch (Exception) { }
								 
				return
					HookToNORVIRA(inTmpSC, homeRealmADFS, authADFS, inSPCompleteFilePath, subFolderName, inRemoveFileNameFromURL, inSPUser, inSPPwd, inSPDomain, defaultServerNameWithSites, defaultRelativeUrl, defaultFilename, relyingPartyTrustIdentifiersCrm, relyingPartyTrustIdentifiers, inAlternativeSPConfiguration, inURLExceptionList, inExternalContextUrl, inDisableContextApi, inPreloadLists, false, inAdalEnabled, inAdalConnection, UseSPRestAPI);
			}
		}

        /// <summary>
        /// Takes ADFS values and trust lists directly and forwards them with the static defaults.
        /// Nested calls take spxlock again on the same thread, which a Monitor lock allows.
        /// </summary>
        public static SharepointSwitch HookToNORVIRA(SharepointSwitch inTmpSC
                                                          , String inHomeRealmADFS
                                                          , String inAuthADFS
                                                          , String inSPCompleteFilePath
                                                          , String subFolderName
                                                          , Boolean inRemoveFileNameFromURL
                                                          , String inSPUser
                                                          , String inSPPwd
                                                          , String inSPDomain
                                                          , List<String> inRelyingPartyTrustIdentifiersCrm = null
                                                          , List<String> inRelyingPartyTrustIdentifiersSP = null
                                                          , String inAlternativeSPConfiguration = null
														,String inURLExceptionList =""
														, String inExternalContextUrl=null
                                                          , Boolean inDisableContextApi = false
                                                          , Boolean inPreloadLists = true
                                                          , Boolean inAdalEnabled = false
                                                          , String inAdalConnection = null
                                                          , Boolean UseSPRestAPI = false
                                                          )
        {
			lock (spxlock)
			{
				return
					HookToNORVIRA(inTmpSC, inHomeRealmADFS, inAuthADFS, inSPCompleteFilePath, subFolderName, inRemoveFileNameFromURL, inSPUser, inSPPwd, inSPDomain, defaultServerNameWithSites, defaultRelativeUrl, defaultFilename, inRelyingPartyTrustIdentifiersCrm, inRelyingPartyTrustIdentifiersSP, inAlternativeSPConfiguration, inURLExceptionList
				                , inExternalContextUrl
				                , inDisableContextApi, inPreloadLists, false, inAdalEnabled, inAdalConnection, UseSPRestAPI);
			}
        }

        /// <summary>
        /// Unlike the overload without server arguments, this reads only the global ADFS keys, with
        /// no per-user or per-domain lookup, and passes the caller's server, relative URL and
        /// filename.
        /// </summary>
        public static SharepointSwitch HookToNORVIRA(SharepointSwitch inTmpSC
				                                          , SettingsEntity inSettings
				                                          , String inSPCompleteFilePath
				                                          , String subFolderName
				                                          , Boolean inRemoveFileNameFromURL
				                                          , String inSPUser
				                                          , String inSPPwd
				                                          , String inSPDomain
		                                                  , String inServerNameWithSites
		                                                  , String inRelativeUrl
		                                                  , String inFilename
				                                          , String inAlternativeSPConfiguration = null
														  , String inURLExceptionList = ""
									                      , String inExternalContextUrl = null
				                                          , Boolean inDisableContextApi = false
				                                          , Boolean inPreloadLists = true
				                                          , Boolean inAdalEnabled = false
				                                          , String inAdalConnection = null
														  , Boolean UseSPRestAPI = false
		                                                  )
		{
			lock (spxlock)
			{
				var homeRealmADFS = inSettings.GetValue(dx.ars(-1282856007));
				var authADFS = inSettings.GetValue(dx.ars(-1282856051));
				var crmTrustIdentifiersSetting = inSettings.GetValue(dx.ars(-1282714701));
				var spTrustIdentifiersSetting = inSettings.GetValue(dx.ars(-1282714723));

				List<String> relyingPartyTrustIdentifiersCrm = null;
				List<String> relyingPartyTrustIdentifiers = null;

				try { relyingPartyTrustIdentifiersCrm = new List<String>(crmTrustIdentifiersSetting.Split(dx.ars(-1282714731).ToArray())); }
				catch (Exception) { }

				try { relyingPartyTrustIdentifiers = new List<String>(spTrustIdentifiersSetting.Split(dx.ars(-1282714731).ToArray())); }
				catch (Exception) { }

				return
					HookToNORVIRA(inTmpSC, homeRealmADFS, authADFS, inSPCompleteFilePath, subFolderName, inRemoveFileNameFromURL, inSPUser, inSPPwd, inSPDomain, inServerNameWithSites, inRelativeUrl, inFilename, relyingPartyTrustIdentifiersCrm, relyingPartyTrustIdentifiers, inAlternativeSPConfiguration, inURLExceptionList, inExternalContextUrl, inDisableContextApi, inPreloadLists, false, inAdalEnabled, inAdalConnection, UseSPRestAPI);
			}
		}

		/// <summary>
		/// Creates a new switch when inTmpSC is null, otherwise reinitializes the CSOM context of
		/// the given one. The REST branches return before sharepointPath is used, and
		/// inRemoveFileNameFromURL, inExternalContextUrl, inDisableContextApi and inPreloadLists
		/// only reach CSOM context initialization.
		/// </summary>
		public static SharepointSwitch HookToNORVIRA(SharepointSwitch inTmpSC
				                                          , String inHomeRealmADFS
				                                          , String inAuthADFS
				                                          , String inSPCompleteFilePath
				                                          , String subFolderName
				                                          , Boolean inRemoveFileNameFromURL
				                                          , String inSPUser
				                                          , String inSPPwd
				                                          , String inSPDomain
		                                                  , String inServerNameWithSites
		                                                  , String inRelativeUrl
		                                                  , String inFilename
		                                                  , List<String> inRelyingPartyTrustIdentifiersCrm = null
		                                                  , List<String> inRelyingPartyTrustIdentifiersSP = null
		                                                  , String inAlternativeSPConfiguration = null
														  , String inURLExceptionList = ""
														  , String inExternalContextUrl = null
				                                          , Boolean inDisableContextApi = false
				                                          , Boolean inPreloadLists = true
				                                          , Boolean inInitializeContextOnCreate = false
				                                          , Boolean inAdalEnabled = false
				                                          , String inAdalConnection = null
														  , Boolean UseSPRestAPI = false
		                                                  , IDebugDataExtensionBase inDebugExtensionBase = null)
		{
			String sharepointPath;

			lock (spxlock)
			{
				sharepointPath = String.Empty;

				// The same appended segment follows the file path and, when given, the subfolder
				// too, so "p" with subfolder "s" becomes p, segment, s, segment.
				if (String.IsNullOrEmpty(subFolderName))
					sharepointPath = inSPCompleteFilePath + dx.ars(-1282655899);
				else
					sharepointPath = inSPCompleteFilePath + dx.ars(-1282655899) + subFolderName + dx.ars(-1282655899);

				if (inTmpSC == null)
				{
					if (UseSPRestAPI)
					{
						String userName = inSPUser;

						// A domain, when given, is joined in front of the user name for REST
						// sign-in.
						if (!String.IsNullOrWhiteSpace(inSPDomain))
							userName = inSPDomain + dx.ars(-1282656115) + inSPUser;
						
						if (inAdalEnabled && !String.IsNullOrWhiteSpace(inAdalConnection))
						{
							// The switch is built before context info is fetched, so its
							// constructor has already subscribed the file-exists callback and
							// registered for debugging when this call runs.
							SharepointBase restConnection = SharepointBase.Connect(inAdalConnection + dx.ars(-1282714731));

							SharepointSwitch result = new SharepointSwitch(null, restConnection, false, inDebugExtensionBase);

							restConnection.GetContextInfo(new Uri(inSPCompleteFilePath), true);

							return result;
						}
						else
						{
							return new SharepointSwitch(null, SharepointBase.Connect(new Uri(inSPCompleteFilePath), userName, inSPPwd, false, inAuthADFS, inHomeRealmADFS), false, inDebugExtensionBase);
						}
					}
					else
					{
						inTmpSC = new SharepointSwitch(new SharePointConnection(sharepointPath, inSPUser, inSPPwd, inSPDomain, inServerNameWithSites, inRelativeUrl, inFilename, inHomeRealmADFS, inAuthADFS, inRelyingPartyTrustIdentifiersCrm, inRelyingPartyTrustIdentifiersSP, inAlternativeSPConfiguration, inURLExceptionList, true, null, false, true, false, inAdalEnabled, inAdalConnection), null, false, inDebugExtensionBase);

						// Without this flag the new CSOM switch is returned without a loaded
						// context; set it to fetch and store the initialization data here.
						if (inInitializeContextOnCreate)
						{
							SPInitDataExchange clientContext = inTmpSC.CSOM.GetSharepointContext(sharepointPath, inServerNameWithSites, inRelativeUrl, inFilename, inRemoveFileNameFromURL, inSPUser, inSPDomain, inSPPwd, inAlternativeSPConfiguration, inURLExceptionList, true, inExternalContextUrl, inDisableContextApi, inPreloadLists);

							inTmpSC.CSOM.SharePointInitializationData = clientContext;
						}
					}
				}
				else
				{
					// An existing switch without CSOM is returned unchanged, and
					// inDebugExtensionBase is not applied to an existing switch.
					if (inTmpSC.CSOM != null)
					{
						SPInitDataExchange clientContext = inTmpSC.CSOM.GetSharepointContext(sharepointPath, inServerNameWithSites, inRelativeUrl, inFilename, inRemoveFileNameFromURL, inSPUser, inSPDomain, inSPPwd, inAlternativeSPConfiguration, inURLExceptionList, true, inExternalContextUrl, inDisableContextApi, inPreloadLists);

						inTmpSC.CSOM.SharePointInitializationData = clientContext;
					}
				}
				return inTmpSC;
			}
		}
		
		/// <summary>
		/// Reports the DebuggingEnabled flag.
		/// </summary>
		public Boolean OnDebuggingEnabled()
		{
			return DebuggingEnabled;
		}

		/// <summary>
		/// Each call gets a new Guid, opening a debugger tied to DebugExtensionBase when one is set
		/// or the user debugger otherwise. Pass the id to the other On* methods and finish with
		/// OnStopDebugging.
		/// </summary>
		public Guid OnStartDebugging(String inMethodName)
		{
			Guid id = Guid.NewGuid();

			if (!debuggers.ContainsKey(id))
			{
				if (DebugExtensionBase != null)
					debuggers.Add(id, Debugger.PluginDebuggerNoSandbox(DebugExtensionBase).StartMemberDebugging(inMethodName));
				else
					debuggers.Add(id, Debugger.UserDebugger.StartMemberDebugging(inMethodName));
			}

			return id;
		}

		/// <summary>
		/// Ids that were never started or are already stopped are ignored, here and in OnError.
		/// </summary>
		public void OnInformation(Guid id, String inMethodName, String inMessage)
		{
			if (debuggers.ContainsKey(id))
				debuggers[id].Information(inMessage);
		}

		public void OnError(Guid id, String inMethodName, String inMessage, Exception ex)
		{
			if (debuggers.ContainsKey(id))
				debuggers[id].Error(inMessage, ex);
		}

		/// <summary>
		/// Stops and removes the debugger, so a second stop with the same id does nothing.
		/// </summary>
		public void OnStopDebugging(Guid id, String inMethodName, String inMessage)
		{
			if (debuggers.ContainsKey(id))
			{
				debuggers[id].StopMemberDebugging(inMessage);
				debuggers.Remove(id);
			}
		}
		
		/// <summary>
		/// Signature for OnUploadFileExistsReturnExisting: receives the file name and the switch's
		/// Tag.
		/// </summary>
		public delegate Boolean FileExistsHandler(String inFileName, Object tag);

		/// <summary>
		/// Only the CSOM branch returns its own result. With REST the out value is filled from
		/// VerifyPathExists on the joined path and the method returns false, so REST callers have
		/// to read outActualSubFolderName.
		/// </summary>
		public Boolean CreateSharepointSubFolder(String serverRelativeURl, String subFolderName, out String outActualSubFolderName, Int32 maxRetries = 15)
		{
			outActualSubFolderName = null;

			if (csomConnection != null)
				return csomConnection.CreateSharepointSubFolder(serverRelativeURl, subFolderName, out outActualSubFolderName, maxRetries);

			if (restConnection != null)
				outActualSubFolderName = restConnection.VerifyPathExists(serverRelativeURl + dx.ars(-1282655899) + subFolderName);

			return false;
		}
		
        /// <summary>
        /// Does nothing for a REST-only instance.
        /// </summary>
        internal void ClearParentCache()
        {
			if (csomConnection == null)
				return;

			csomConnection.ClearSharepointParentCache();
        }
	}
}
