/*
 * Holds every setting needed to reach a CRM server, including server and discovery names,
 * credentials, proxy options, timeouts and serialized OAuth token connections, and moves them
 * between the Windows registry, Base64 binary serialization and the connection code.
 * ReadFromRegistry fills the object from a profile key through the shared DPRegistryController
 * singleton, repointing its RegistryRoot, and WriteSettings does the reverse for the save and
 * profile methods; calls that change RegistryRoot therefore must not interleave. Many URL getters
 * rewrite the stored names on every read, adding an http or https scheme or swapping the host for
 * localhost and the offline port when IsCrmOffline is true. RefreshTokens renews the serialized
 * ADAL connections once their last-update stamps fall outside a time window and can write the
 * results back to the registry. LoginCredentials and ProxyCredentials build and cache WCF and
 * network credentials from the stored user names and passwords.
 */
using Microsoft.Win32;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;
using System.ServiceModel.Description;
using ALVORIA.CrmDataProvider.DPController;
using Microsoft.Xrm.Sdk.Client;
using ALVORIA.CrmDataProvider.NetworkIO;
using ALVORIA.CrmDataProvider.WebService;

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Needed by SerializeAsBase64, which hands the whole object to BinaryFormatter; fields marked
    /// NonSerialized (cached credentials, proxy and device credentials, orgDetail) are dropped and
    /// come back null on a deserialized copy, to be rebuilt lazily by their getters.
    /// </summary>
    [Serializable()]
    public class InitParameters : ALVORIA.CrmDataProvider.IEHelper.IAuthenticatedBrowserProviderADFSExtended, ALVORIA.CrmDataProvider.IEHelper.IAuthenticatedBrowserProvider
    {
        /// <summary>
        /// Result of GetExplicitConnectionType; Unknown is returned only when the server-to-server
        /// details carry no AuthenticationProtocol entry.
        /// </summary>
        public enum eConnectionType
        {
            OnPremiseCredentials,
            OnPremiseIntegrated,
            IFD,
            OnlineWSTRUST,
            OnlineServer2Server,
            OnlineAppAccess,
            Unknown
        }

        /// <summary>
        /// Builds the defaults through the parameterless constructor, then loads the named profile;
        /// nothing is thrown to the caller, so a failed load must be detected by checking
        /// ConnectionSuccess, which is set false, with the exception kept in
        /// Debugger.UserDebugger.LastException.
        /// </summary>
        public InitParameters(string registryRoot, bool refreshTokens = true) : this()
        {
            try
            {
                this.ReadFromRegistry(registryRoot, refreshTokens);
            }
            catch (Microsoft.IdentityModel.Clients.ActiveDirectory.AdalServiceException ee)
            {
                ConnectionSuccess = false;
                Debugger.UserDebugger.LastException = ee;
            }
            catch (Exception e)
            {
                ConnectionSuccess = false;
                Debugger.UserDebugger.LastException = e;
            }
        }

        public InitParameters()
        {
            this.EnableEndPointFailover = false;
            this.AuthFailureCount = 0;
            this.SetUserPrincipalName(null);
            this.NLB = false;
            this.NLBEndPointUrl = string.Empty;
            this.Version = new Version("5.0.0.0");
            this.LastUpdateAdalCRM = DateTime.MinValue;
            this.LastUpdateAdalSP = DateTime.MinValue;
            this.LastUpdateAdalGlobalDisco = DateTime.MinValue;
        }

        /// <summary>
        /// Fixed hex text turned into a string by ConvertHexStringToString and passed as the second
        /// argument to bjx and bjz by SPSPassword; its content is not interpreted anywhere in this
        /// class.
        /// </summary>
        private static readonly string _FakeingHexString = "4B00450059005F0050004C0041004300450048004F004C00440045005200";
        /// <summary>
        /// Static, so one CrmOutlookService is shared by every instance; IsCrmOffline and
        /// IsCrmOfflineCapable both ask it whether the client is loaded before falling back to the
        /// registry.
        /// </summary>
        private static CrmOutlookService _OutlookClient = new CrmOutlookService();
        /// <summary>
        /// Backing store for the static TreatAppDomainAsClient, so the setting applies process-wide
        /// rather than per parameter set.
        /// </summary>
        private static bool _useCallingDomain = false;

        public bool NewConnection { get; set; }

        /// <summary>
        /// Maps the stored settings to one connection kind: crmStandard splits on integrated
        /// security, crmHosted is IFD, any other type without server-to-server is OnlineWSTRUST,
        /// and with server-to-server the protocol stored in the connection text decides.
        /// </summary>
        public eConnectionType GetExplicitConnectionType()
        {
            if (CrmConnectionType == Definitions.eCrmConnectionType.crmStandard)
            {
                if (WebServiceIntegratedSecurity == false)
                    return eConnectionType.OnPremiseCredentials;
                else
                    return eConnectionType.OnPremiseIntegrated;
            }
            else if (CrmConnectionType == Definitions.eCrmConnectionType.crmHosted)
                return eConnectionType.IFD;
            else if (Server2ServerEnabled == false)
                return eConnectionType.OnlineWSTRUST;
            else
            {
                string protocol = string.Empty;
                // Nothing here catches a failure to read Server2ServerConnection as a string
                // dictionary, so any exception from that step reaches the caller.
                Dictionary<string, string> _details = Server2ServerConnection.Deserialize<Dictionary<string, string>>();
                if (_details.TryGetValue("AuthenticationProtocol", out protocol))
                {
                    // Only the exact, case-sensitive text ClientCredentials selects
                    // OnlineAppAccess; any other protocol value falls to OnlineServer2Server.
                    if (protocol == "ClientCredentials")
                        return eConnectionType.OnlineAppAccess;
                    else
                        return eConnectionType.OnlineServer2Server;
                }
                return eConnectionType.Unknown;
            }
        }

        /// <summary>
        /// Turns each pair of hex digits into one byte (pair i starts at character i &lt;&lt; 1,
        /// i.e. 2i) and decodes the bytes as UTF-16 little-endian; for instance "6100" gives bytes
        /// 0x61, 0x00 and so the single character "a". An odd trailing digit is ignored by the
        /// integer division.
        /// </summary>
        private string ConvertHexStringToString()
        {
            byte[] bytes = new byte[_FakeingHexString.Length / 2];
            for (int i = 0; i < bytes.Length; ++i)
                bytes[i] = System.Convert.ToByte(_FakeingHexString.Substring(i << 1, 2), 16);
            return System.Text.Encoding.Unicode.GetString(bytes);
        }

        public Version Version { get; set; }

        /// <summary>
        /// Set by ReadFromRegistry to true only when the UseLocalDiscovery registry value exists
        /// and is not blank, independently of the value UseLocalDiscovery itself ends up with.
        /// </summary>
        public bool ContainsGlobalDiscoInfo { get; set; }

        /// <summary>
        /// Any non-empty Guid here, or in OverrideAdalWebAppImpersonate, makes ImpersonateCaller
        /// return true even when the connection is not IFD.
        /// </summary>
        public Guid OverrideIFDImpersonate { get; set; }
        
        public Guid OverrideAdalWebAppImpersonate { get; set; }

        /// <summary>
        /// Cache filled by LoginCredentials; ResetLoginCredentials clears it so the next read
        /// rebuilds it from the current user name, password and endpoint type.
        /// </summary>
        [NonSerialized()]
        private ClientCredentials _loginCredentials = null;

        /// <summary>
        /// Excluded from binary serialization and not copied by Clone, so it is null on any copy
        /// produced by DeserializeFromBase64 or Clone.
        /// </summary>
        [NonSerialized()]
        public Microsoft.Xrm.Sdk.Discovery.OrganizationDetail orgDetail;

        /// <summary>
        /// Read from the registry through bkb and written back through bjy only when non-blank;
        /// together with CustomClientId it decides whether CreateCustomClientApp yields an app or
        /// null.
        /// </summary>
        private string _customClientSecret;
        public string CustomClientSecret
        {
            get
            {
                return _customClientSecret;
            }
            set
            {
                _customClientSecret = value;
            }
        }

        private string _customClientId;
        public string CustomClientId
        {
            get
            {
                return _customClientId;
            }
            set
            {
                _customClientId = value;
            }
        }

        /// <summary>
        /// Drives EndpointType under pre509, GetExplicitConnectionType and the URL builders; it is
        /// persisted as its integer value and read back with a plain cast.
        /// </summary>
        private Definitions.eCrmConnectionType crmConnectionType;
        public Definitions.eCrmConnectionType CrmConnectionType
        {
            get
            {
                return crmConnectionType;
            }
            set
            {
                crmConnectionType = value;
            }
        }

        /// <summary>
        /// Serialized ADAL connection used for global discovery; RefreshTokens replaces it with
        /// refreshed text, and when it is blank DeserializeFromBase64 switches UseLocalDiscovery
        /// on.
        /// </summary>
        private string _server2ServerConnectionDisco;
        /// <summary>
        /// Serialized Adal Token Details
        /// </summary>
        public string Server2ServerConnectionDisco
        {
            get
            {
                return _server2ServerConnectionDisco;
            }
            set
            {

                _server2ServerConnectionDisco = value;
            }
        }

        public bool? OverridenHasChanged { get; set; } = null;

        /// <summary>
        /// ReadFromRegistry forces this false whenever server-to-server is enabled or the
        /// connection type is crmLive, otherwise it takes the stored value, defaulting to true when
        /// the key is absent.
        /// </summary>
        public bool UseLocalDiscovery { get; set; } = false;

        public bool ToolingConnectionEnabled { get; set; }

        public string ToolingConnectionString { get; set; }

        /// <summary>
        /// Gates the CRM and global discovery blocks of RefreshTokens as well as CrmAdalUser,
        /// AdalConnectionTypeName and AppAccessEmailAddress.
        /// </summary>
        private bool _server2ServerEnabled = false;
        public bool Server2ServerEnabled
        {
            get
            {

                return _server2ServerEnabled;
            }
            set
            {
                _server2ServerEnabled = value;
            }
        }

        /// <summary>
        /// Serialized ADAL connection for the CRM Web API; RefreshTokens swaps it for the text
        /// saved after a token refresh, and GetExplicitConnectionType reads its
        /// AuthenticationProtocol entry.
        /// </summary>
        private string _server2ServerConnection;
        public string Server2ServerConnection
        {
            get
            {
                return _server2ServerConnection;
            }
            set
            {
                _server2ServerConnection = value;
            }
        }

        /// <summary>
        /// Enables the third, SharePoint block of RefreshTokens, which refreshes
        /// Server2ServerSharepointConnection on its own LastUpdateAdalSP stamp.
        /// </summary>
        public bool Server2ServerSharepointEnabled { get; set; } = false;

        public string Server2ServerSharepointConnection { get; set; }

        public string GraphTenantId { get; set; } = null;

        public string SharePointAdalUser { get; set; } = null;

        public Definitions.eSDKLevel SDKLevel { get; set; }

        public bool EnableEndPointFailover { get; set; }

        public bool IsMSO365 { get; set; } = false;

        public bool ShowErrorDialog { get; set; } = false;

        /// <summary>
        /// The three stamps are compared with now minus the refresh window in RefreshTokens and
        /// persisted as tick counts; a stored tick count of zero leaves the stamp at MinValue,
        /// which forces a refresh.
        /// </summary>
        public DateTime LastUpdateAdalGlobalDisco { get; set; } = DateTime.MinValue;

        public DateTime LastUpdateAdalCRM { get; set; } = DateTime.MinValue;

        public DateTime LastUpdateAdalSP { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Loaded with Guid.Parse; a missing or unparsable registry value leaves Guid.Empty because
        /// the parse failure is caught.
        /// </summary>
        private Guid _organisationID = Guid.Empty;
        public Guid OrganizationID
        {
            get
            {
                return _organisationID;
            }
            set
            {
                _organisationID = value;
            }
        }

        /// <summary>
        /// Loaded from a registry value named "DomainSpoofing" by plain string rather than by
        /// eRegKeys, and shown by ToString under the label Header Domain Name.
        /// </summary>
        public string DomainSpoofing
        {
            get
            {
                return _domainSpoofing;
            }
            set
            {
                _domainSpoofing = value;
            }
        }

        /// <summary>
        /// Chooses the branch taken by HandleGlobalProxySettings: true uses the stored proxy or no
        /// proxy, false uses the system proxy.
        /// </summary>
        public bool UseWebProxy
        {
            get
            {
                return useWebProxy;
            }
            set
            {
                useWebProxy = value;
            }
        }
        public bool DisableDefaultProxy { get; set; } = false;
        public string CrmOnlineUserMail { get; set; } = string.Empty;

        public bool SkipCrmOrganisationsMethod
        {
            get
            {
                return skipCrmOrganisationsMethod;
            }
            set
            {
                skipCrmOrganisationsMethod = value;
            }
        }

        /// <summary>
        /// Checks that the server name and both discovery urls are set
        /// </summary>
        public bool Verify()
        {
            // Reads the raw backing fields rather than the properties, so offline substitution and
            // scheme prefixing play no part; whitespace-only values pass.
            if (string.IsNullOrEmpty(this.crmServerName))
                return false;
            if (string.IsNullOrEmpty(this.discoveryMetabaseServiceUrl))
                return false;
            if (string.IsNullOrEmpty(this.discoveryCrmServiceUrl))
                return false;
            return true;
        }

        private string organisationFriendlyName;
        public string OrganisationFriendlyName
        {
            get
            {
                return organisationFriendlyName;
            }
            set
            {
                organisationFriendlyName = value;
            }
        }

        /// <summary>
        /// Chooses the scheme ApplyScheme adds to CrmDiscoveryName and to the tooling URIs;
        /// CrmServerName and VolatileServerName use HttpsConnection instead.
        /// </summary>
        public bool HttpsDiscovery
        {
            get
            {
                return httpsDiscovery;
            }
            set
            {
                httpsDiscovery = value;
            }
        }

        /// <summary>
        /// Filled by ReadFromRegistry with Enum.TryParse; unrecognized text sets it to null, while
        /// a missing or empty registry value leaves whatever it held before.
        /// </summary>
        private AuthenticationProviderType? _overrideEndpointType;
        public AuthenticationProviderType? OverrideEndpointType
        {
            get
            {
                return _overrideEndpointType;
            }
            set
            {
                _overrideEndpointType = value;
            }
        }

        // this dictionary keeps track of custom service objects
        public Dictionary<string, string> CustomServiceStrings = new Dictionary<string, string>();

        /// <summary>
        /// The "PUSERFIELD" default only survives on objects never loaded from the registry,
        /// because ReadFromRegistry overwrites it with the stored value and uses an empty string
        /// when the key is absent.
        /// </summary>
        private string perUserFieldName = "PUSERFIELD";

        #region user overridable

        /// <summary>
        /// Static, so setting it on any instance changes it for all of them.
        /// </summary>
        public static bool TreatAppDomainAsClient
        {
            get
            {
                return _useCallingDomain;
            }
            set
            {
                _useCallingDomain = value;
            }
        }
        public string PerUserFieldName
        {
            get
            {
                return perUserFieldName;
            }
            set
            {
                perUserFieldName = value;
            }
        }
        /// <summary>
        /// Milliseconds; 180000 ms is 3 minutes. TimeOutAsMinutes converts it with a floor of 10
        /// minutes.
        /// </summary>
        private int timeOut = 180000; //default of 3 mins. Overridable by registry.
        #endregion

        #region updatable strings - any changes, make sure you update Clone();

        /// <summary>
        /// Used by IsIFDConnected, the AccessibleCrmServerName* builders, the "CustomUrl_" lookup
        /// and the offline organisation comparison in IsCrmOffline.
        /// </summary>
        private string organisationName = string.Empty;
        /// <summary>
        /// The organisation name in CRM that we are to attach to on the CRM server
        /// </summary>
        public string OrganisationName
        {
            get
            {
                return organisationName;
            }
            set
            {
                organisationName = value;
            }
        }
        /// <summary>
        /// Raw server name without scheme handling; the CrmServerName getter adds a scheme or
        /// substitutes the offline host, while Verify, Clone and the offline URL rewriting read
        /// this field directly.
        /// </summary>
        private string crmServerName = string.Empty;

        /// <summary>
        /// The hostname where discovery can be found.
        /// </summary>
        private string crmDiscoveryName;

        public string ProfileName { get; set; } = null;

        /// <summary>
        /// Determines whether the connection is to be made on an HTTPS default port 443
        /// </summary>
        private bool httpsDiscovery;

        /// <summary>
        /// Determines if the architecture uses a proxy server
        /// </summary>
        private bool useWebProxy;

        /// <summary>
        /// Determines if we are to skip the organisaions request and attempt to connect directly to the CRM SOAP API
        /// </summary>
        private bool skipCrmOrganisationsMethod;

        /// <summary>
        /// Contains the proxy http address (http://name) if we have a proxy
        /// </summary>
        private string proxyURL = string.Empty;

        /// <summary>
        /// A non-empty value enables the ADFS function name and parameters returned through
        /// IAuthenticatedBrowserProviderADFSExtended.
        /// </summary>
        private string uagADFSURL = string.Empty;

        /// <summary>
        /// The port on our CRM server that we communicate with 
        /// </summary>
        private int serverPort = 80;

        /// <summary>
        /// A url to a certificate that needs validation for an https connection.
        /// </summary>
        private string httpsCertificatePath = string.Empty;

        /// <summary>
        /// With the default true, LoginCredentials returns null for ActiveDirectory endpoints
        /// instead of building explicit Windows credentials.
        /// </summary>
        private bool webIntegratedSecurity = true;

        private bool proxyWPAC = false;
        /// <summary>
        /// With the default true, ProxyCredentials uses CredentialCache.DefaultCredentials and
        /// ignores the stored proxy user name and password.
        /// </summary>
        private bool proxyIntegratedSecurity = true;
        /// <summary>
        /// The user id used to login to the Web Server
        /// </summary>
        private string userName = string.Empty;
        /// <summary>
        /// Stored form of the password; the UserPassword getter returns it through bjy and the
        /// setter decides what is stored.
        /// </summary>
        private string userPwd = string.Empty;

        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
            }
        }

        /// <summary>
        /// The setter first tries bkb on the incoming text and keeps that result when it is
        /// non-empty; if bkb returns empty or throws, the text is stored exactly as given. The
        /// getter always passes the stored text through bjy, so the stored form and the returned
        /// form differ.
        /// </summary>
        public string UserPassword
        {
            get
            {
                return userPwd.bjy();
            }
            set
            {
                try
                {
                    string val = value.bkb();
                    if (string.IsNullOrEmpty(val) == false)
                        value = val;
                }
                catch { }
                userPwd = value;
            }
        }

        /// <summary>
        /// Blank stored text returns an empty string without calling bjx; otherwise both directions
        /// pass the text from ConvertHexStringToString as the second argument, and the setter keeps
        /// the original value when bjz fails or returns empty.
        /// </summary>
        public string SPSPassword
        {
            get
            {
                if (string.IsNullOrWhiteSpace(spsPassWord))
                    return string.Empty;
                return spsPassWord.bjx(ConvertHexStringToString());
            }
            set
            {
                try
                {
                    string val = value.bjz(ConvertHexStringToString());
                    if (string.IsNullOrEmpty(val) == false)
                        value = val;
                }
                catch { }
                spsPassWord = value;
            }
        }

        /// <summary>
        /// Puts the stored spsPassWord field into the text box as it is held, not the output of the
        /// SPSPassword getter, routing the write through the InvokeIfRequired extension.
        /// </summary>
        public void SetControl(System.Windows.Forms.TextBox inTB)
        {
            inTB.InvokeIfRequired(setControlSPS);
        }
        private void setControlSPS(System.Windows.Forms.TextBox inTB)
        {
            inTB.Text = spsPassWord;
        }
        private string spsPassWord;
        /// <summary>
        /// The domain of the user id used to login to the Web Server
        /// </summary>
        private string userDomain = string.Empty;

        /// <summary>
        /// A username to allow us to connect through the proxy
        /// </summary>
        private string proxyUserName = string.Empty;

        /// <summary>
        /// A password to allow us to connect through the proxy
        /// </summary>
        private string proxyUserPwd = string.Empty;

        public string UserDomain
        {
            get
            {
                return userDomain;
            }
            set
            {
                userDomain = value;
            }
        }

        public string ProxyUserName
        {
            get
            {
                return proxyUserName;
            }
            set
            {
                proxyUserName = value;
            }
        }

        public string ProxyUserPassword
        {
            get
            {
                return proxyUserPwd.bjy();
            }
            set
            {
                proxyUserPwd = value;
            }
        }

        public string ProxyUserDomain
        {
            get
            {
                return proxyUserDomain;
            }
            set
            {
                proxyUserDomain = value;
            }
        }

        /// <summary>
        /// A user domain to allow us to connect through the proxy
        /// </summary>
        private string proxyUserDomain = string.Empty;

        /// <summary>
        /// We need to store the server name this connection in to allow us to match
        /// server name, organisation and user.
        /// We may have references by DNS or by hard ip
        /// </summary>
        private string volatileServerName;

        /// <summary>
        /// In offline mode the getter returns "localhost:" plus CrmOfflinePort with no scheme;
        /// otherwise it adds http or https according to HttpsConnection. AccessibleCrmServerName
        /// tests the raw field, not this getter, to decide whether a volatile name is present.
        /// </summary>
        public string VolatileServerName
        {
            get
            {
                if (IsCrmOffline)
                    return "localhost:" + CrmOfflinePort;
                else
                    return ApplyScheme(volatileServerName, HttpsConnection);
            }
            set
            {
                volatileServerName = value;
            }
        }

        private string _domainSpoofing;

        private string ifdUserName;
        private string ifdPassword;

        public string IFDUserName
        {
            get
            {
                return ifdUserName;
            }
            set
            {
                ifdUserName = value;
            }
        }

        public string IFDPassWord
        {
            get
            {
                return ifdPassword;
            }
            set
            {
                ifdPassword = value;
            }
        }

        private bool isIFDConnected = false;
        private bool isAzureConnected = false;

        /// <summary>
        /// An explicit true in isIFDConnected wins at once; otherwise the answer is true only for
        /// crmHosted, except that outside an ASP.NET request a discovery URL that already carries
        /// the organisation as a path segment returns false. Any exception yields false.
        /// </summary>
        public bool IsIFDConnected
        {
            get
            {
                if (isIFDConnected)
                    return isIFDConnected;
                try
                {
                    if (System.Web.HttpContext.Current == null)
                    {
                        if ((discoveryCrmServiceUrl ?? string.Empty).ToLower().Replace("//", "").Contains(("/" + organisationName).ToLower()))
                            return false;
                    }
                    return isIFDConnected || CrmConnectionType == Definitions.eCrmConnectionType.crmHosted;
                }
                catch { }
                return false;
            }
            set
            {
                isIFDConnected = value;
            }
        }

        public bool IsAzureConnected
        {
            get
            {
                return isAzureConnected;
            }
            set
            {
                isAzureConnected = value;
            }
        }

        /// <summary>
        /// Used to store the user id of the user who logged into crm and was authenticated if we are running web based from IIS
        /// </summary>
        private string crmAuthenticationTokenUserID;

        public string CrmAuthenticationTokenUserID
        {
            get
            {
                return crmAuthenticationTokenUserID;
            }
            set
            {
                crmAuthenticationTokenUserID = value;
            }
        }

        private string crmAuthenticationType = "0";
        public string CrmAuthenticationType
        {
            get
            {
                return crmAuthenticationType;
            }
            set
            {
                crmAuthenticationType = value;
            }
        }

        /// <summary>
        /// Filled only as a side effect of building LoginCredentials and read by GetUserName and
        /// GetPassword; once the credentials are cached they keep the values from that build.
        /// </summary>
        private string internalUserName = string.Empty;
        private string internalPwd = string.Empty;

        /// <summary>
        /// Returned by EndpointType only when SDKLevel is not pre509; if never set it holds the
        /// enum's default value.
        /// </summary>
        private Microsoft.Xrm.Sdk.Client.AuthenticationProviderType _endpointType;

        /// <summary>
        /// Flag used by remoting to bring back to client side when false
        /// </summary>
        private bool connectionSuccess = false;

        /// <summary>
        /// Flag to determine if this is a new connection and it worked the first time
        /// </summary>
        private bool webConnectionSuccess = false;

        /// <summary>
        /// Used to know when we need to query the CRM server details again since we are asking for
        /// a new connection
        /// </summary>
        private bool parameterChanged = false;

        private bool retryOnConnectionFailed;

        /// <summary>
        /// The timeout value for our web service connections
        /// </summary>
        private int crmServiceTimeOut;

        /// <summary>
        /// While this is zero and IsMSO365 is false, LoginCredentials for OnlineFederation returns
        /// null and records the current user principal name instead of using the stored user name.
        /// </summary>
        private int _authFailureCount;

        /// <summary>
        /// Null until LoginCredentials looks up the current principal on the OnlineFederation path,
        /// and set to an empty string once explicit credentials are used there instead.
        /// </summary>
        private string _userPrincipalName;

        #endregion

        #region non-overridable properties.

        public bool ForceClientConnection { get; set; }

        public int AuthFailureCount
        {
            get { return _authFailureCount; }
            set { _authFailureCount = value; }
        }
        public string UserPrincipalName
        {
            get { return _userPrincipalName; }
        }
        private void SetUserPrincipalName(string value)
        {
            _userPrincipalName = value;
        }
        #endregion

        #region virtual properties

        /// <summary>
        /// True for IFD connections or when either override Guid is set; otherwise false.
        /// </summary>
        public bool ImpersonateCaller
        {
            get
            {
                if (IsIFDConnected)
                    return true;
                if (OverrideIFDImpersonate != Guid.Empty)
                    return true;
                if (OverrideAdalWebAppImpersonate != Guid.Empty)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Excluded from XML and JSON serialization because it is a delegate; each call builds a
        /// new CustomClientApp from the values current at that moment, so changes to the client id
        /// or secret after the handler is handed out are still seen by RefreshConnection.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [System.Web.Script.Serialization.ScriptIgnore]
        public Func<CustomClientApp> CustomCredentialsHandler
        {
            get
            {
                return GetCustomClientApp;
            }
        }

        private CustomClientApp CreateCustomClientApp()
        {
            // Both the id and the secret must be non-blank; if either is missing the result is
            // null.
            if (!string.IsNullOrWhiteSpace(CustomClientId) && !string.IsNullOrWhiteSpace(CustomClientSecret))
                return new CustomClientApp()
                {
                    CustomClientId = CustomClientId,
                    CustomClientSecret = CustomClientSecret
                };
            return null;
        }

        private CustomClientApp GetCustomClientApp()
        {
            return CreateCustomClientApp();
        }

        public static bool ShowUserDialog { get; set; }
        public static bool StopConnecting { get; set; } = false;

        /// <summary>
        /// Set by ReadFromRegistry and the SaveAsNewProfile methods; RefreshTokens points the
        /// shared registry root at it before doing anything else.
        /// </summary>
        private string activeProfile;
        public string ActiveProfile
        {
            get
            {
                return activeProfile;
            }
            set
            {
                activeProfile = value;
            }
        }

        private string ApplyScheme(string url, bool https)
        {
            if (url.Like("http*"))
                return url;
            if (string.IsNullOrEmpty(url))
                return url;
            if (https)
                return "https://" + url;
            return "http://" + url;
        }

        /// <summary>
        /// Loads the serialized connection with the custom client app handler, refreshes its token
        /// and returns the text saved afterwards; blank input is returned unchanged without any
        /// token work. Exceptions are not caught here but in the calling block of RefreshTokens.
        /// </summary>
        private string RefreshConnection(string inSource)
        {
            if (!string.IsNullOrWhiteSpace(inSource))
            {
                ADAL.Server2Server.AdalCore core = ADAL.Server2Server.AdalCore.LoadConnection(inSource, CustomCredentialsHandler);
                core.RefreshToken();
                return core.SaveConnection(null);
            }
            return inSource;
        }

        /// <summary>
        /// Uses a 12-hour window between refreshes.
        /// </summary>
        public bool RefreshTokens(bool forceUpdate, Microsoft.Win32.RegistryHive? inTargetLocation)
        {
            return RefreshTokens(forceUpdate, inTargetLocation, 12);
        }

        /// <summary>
        /// Runs three independent blocks (CRM Web API, global discovery, SharePoint), each skipped
        /// when not forced and now is still within tokenTimeOut hours of its stamp; with a stamp of
        /// 08:00 and 12 hours, a call at 19:59 skips and one at 20:01 refreshes. A failure in one
        /// block does not stop the others, the errors are rethrown at the end, and the result is
        /// true if any block ran.
        /// </summary>
        public bool RefreshTokens(bool forceUpdate, Microsoft.Win32.RegistryHive? inTargetLocation, int tokenTimeOut)
        {
            bool tokensUpdated = false;
            Action<DPRegistryController.eRegKeys, string> simplewrite = null;
            string message = string.Empty;
            Exception otherExceptionCaptured = null;
            Microsoft.IdentityModel.Clients.ActiveDirectory.AdalServiceException pex = null;

            try
            {
                // Points the shared registry controller at this object's profile so that any
                // write-back lands in the same profile it was loaded from.
                if (string.IsNullOrEmpty(ActiveProfile) == false)
                    DPRegistryController.Instance.RegistryRoot = ActiveProfile;
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("RefreshTokens - Target Location is: " + inTargetLocation);
                // A null target means nothing is persisted; LocalMachine selects the local machine
                // writer and any other hive selects the current-user writer.
                if (inTargetLocation != null)
                {
                    if (inTargetLocation == RegistryHive.LocalMachine)
                        simplewrite = DPRegistryController.Instance.WriteRegistryKeyLocalMachine;
                    else
                        simplewrite = DPRegistryController.Instance.WriteRegistryKey;
                }

                try
                {
                    if (Server2ServerEnabled == true)
                    {
                        // The empty branch is the case where the token is still within its window
                        // and no refresh is done.
                        if (forceUpdate == false && DateTime.Now <= LastUpdateAdalCRM.AddHours(tokenTimeOut))
                        {
                            // we are attempting to delay some of the operations
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Override Net Dataset: CRM Web API Attempting Update, last updated " + LastUpdateAdalCRM);
                            // The connection text is replaced first and the stamp only afterwards,
                            // so if RefreshConnection throws, the stamp keeps its old value and
                            // the next call tries again.
                            Server2ServerConnection = RefreshConnection(Server2ServerConnection);
                            tokensUpdated = true;
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Override Net Dataset: CRM Web API Update Completed");
                            if (simplewrite != null)
                                simplewrite(DPRegistryController.eRegKeys.Server2ServerConnection, this.Server2ServerConnection);
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Override Net Dataset: CRM Web API Updating Last Updated Date");
                            // DateTime.Now is local time; ReadFromRegistry rebuilds the stamp from
                            // its ticks, so it is compared against local time again on the next
                            // run.
                            this.LastUpdateAdalCRM = System.DateTime.Now;
                            if (simplewrite != null)
                                simplewrite(DPRegistryController.eRegKeys.LastUpdateAdalCRM, LastUpdateAdalCRM.Ticks.ToString());
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Override Net Dataset: CRM Web API Date Completed");
                        }
                    }
                }
                catch (Microsoft.IdentityModel.Clients.ActiveDirectory.AdalServiceException ie)
                {
                    // The ADAL exception is kept separately so it can be rethrown unwrapped at the
                    // end; its message is still appended to the combined text.
                    message += $"CRM Web API Token Acquisition Failed: {ie.Message.Trim(' ')}.";
                    pex = ie;
                }
                catch (Exception e)
                {
                    message += $"CRM Web API Token Acquisition Failed: {e.Message.Trim(' ')}.";
                    otherExceptionCaptured = e;
                }

                try
                {
                    if (Server2ServerEnabled == true)
                    {
                        if (forceUpdate == false && DateTime.Now <= LastUpdateAdalGlobalDisco.AddHours(tokenTimeOut))
                        {

                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Net Dataset Global Discovery: CRM Web API Attempting Update, last updated " + LastUpdateAdalGlobalDisco);
                            // When there is no discovery connection text, the refresh is skipped,
                            // yet the block still counts as updated, writes the empty text and
                            // moves the stamp to now.
                            if (string.IsNullOrWhiteSpace(Server2ServerConnectionDisco) == false)
                            {
                                Server2ServerConnectionDisco = RefreshConnection(Server2ServerConnectionDisco);
                            }
                            tokensUpdated = true;
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Override Net Dataset: CRM Web API Update Completed");
                            if (simplewrite != null)
                                simplewrite(DPRegistryController.eRegKeys.Server2ServerConnectionDisco, this.Server2ServerConnectionDisco);
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Override Net Dataset: CRM Web API Updating Last Updated Date");
                            this.LastUpdateAdalGlobalDisco = System.DateTime.Now;
                            if (simplewrite != null)
                                simplewrite(DPRegistryController.eRegKeys.LastUpdateAdalGlobalDisco, LastUpdateAdalGlobalDisco.Ticks.ToString());
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Override Net Dataset: CRM Web API Date Completed");
                        }
                    }
                }
                catch (Microsoft.IdentityModel.Clients.ActiveDirectory.AdalServiceException ie)
                {
                    message += $"CRM Web API Token Acquisition Failed: {ie.Message.Trim(' ')}.";
                    pex = ie;
                }
                catch (Exception e)
                {
                    message += $"CRM Global Discovery Web API Token Acquisition Failed: {e.Message.Trim(' ')}.";
                    otherExceptionCaptured = e;
                }

                try
                {
                    // This block only depends on Server2ServerSharepointEnabled, and its single
                    // catch treats an AdalServiceException like any other exception, so a
                    // SharePoint ADAL failure is wrapped rather than rethrown as is.
                    if (Server2ServerSharepointEnabled == true)
                    {
                        if (forceUpdate == false && DateTime.Now <= LastUpdateAdalSP.AddHours(tokenTimeOut))
                        {

                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Net Dataset: SharePoint Attempting Update, last updated " + LastUpdateAdalSP);
                            Server2ServerSharepointConnection = RefreshConnection(Server2ServerSharepointConnection);
                            tokensUpdated = true;
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Override Net Dataset: CRM Web API Update Completed");
                            if (simplewrite != null)
                                simplewrite(DPRegistryController.eRegKeys.Server2ServerSharepointConnection, this.Server2ServerSharepointConnection);
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Override Net Dataset: CRM Web API Updating Last Updated Date");
                            this.LastUpdateAdalSP = System.DateTime.Now;
                            if (simplewrite != null)
                                simplewrite(DPRegistryController.eRegKeys.LastUpdateAdalSP, LastUpdateAdalSP.Ticks.ToString());
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Net Dataset: SharePoint Date Completed");
                        }
                    }
                }
                catch (Exception e)
                {
                    message += $"SharePoint Token Acquisition Failed: {e.Message.Trim(' ')}.";
                    otherExceptionCaptured = e;
                }

                // A captured ADAL exception takes priority; if several blocks raised one, only the
                // last is thrown, and other exceptions are then not reported.
                if (pex != null)
                    throw pex;

                // The combined message joins each failed block's text, e.g. "CRM Web API Token
                // Acquisition Failed: x.SharePoint Token Acquisition Failed: y.", and the inner
                // exception is the last non-ADAL exception captured.
                if (otherExceptionCaptured != null)
                    throw new Exception(message, otherExceptionCaptured);

            }
            catch (Microsoft.IdentityModel.Clients.ActiveDirectory.AdalServiceException xcp)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Override Net Dataset (Outer): Exception Hit - " + xcp.Message);
                throw;
            }
            catch (Exception e)
            {
                // Logs the whole inner-exception chain when debugging is active, then rethrows the
                // original exception unchanged.
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Override Net Dataset (Outer): Exception Hit - " + e.Message);
                    while (e.InnerException != null)
                    {
                        e = e.InnerException;
                        ManagedConnection.Instance.DebugMsg("Override Net Dataset (Outer): Exception Hit - " + e.Message);
                    }
                }
                throw;
            }

            return tokensUpdated;
        }

        /// <summary>
        /// When DiscoveryWebServiceUrl is set, the result is that URL lower-cased with the 2011
        /// discovery service path replaced by "/api/discovery". Otherwise it is built from
        /// CrmDiscoveryName; for crmLive, the part after the first dot is kept, the dot position
        /// being taken from the raw stored name, and "disco." is prefixed.
        /// </summary>
        public string CrmToolingDiscoUri
        {
            get
            {
                string result = null;
                if (string.IsNullOrWhiteSpace(DiscoveryWebServiceUrl) == false)
                    result = DiscoveryWebServiceUrl.ToLower().Replace("/xrmservices/2011/discovery.svc", "/api/discovery");

                if (string.IsNullOrWhiteSpace(result))
                {
                    if (CrmConnectionType == ALVORIA.CrmDataProvider.Helper.Definitions.eCrmConnectionType.crmLive)
                    {
                        string newUrl = this.CrmDiscoveryName.Substring(crmDiscoveryName.IndexOf('.') + 1);
                        result = ApplyScheme($"https://disco.{newUrl}/api/discovery", httpsDiscovery);
                    }
                    else
                        result = ApplyScheme($"{this.CrmDiscoveryName}/api/discovery", httpsDiscovery);
                }
                return result;
            }
        }

        public string CrmToolingBaseUri
        {
            get
            {
                string result = null;
                if (string.IsNullOrWhiteSpace(DiscoveryWebServiceUrl) == false)
                    result = DiscoveryWebServiceUrl.ToLower().Replace("/XRMServices/2011/Discovery.svc".ToLower(), string.Empty);

                if (string.IsNullOrWhiteSpace(result))
                    result = ApplyScheme(this.CrmDiscoveryName, httpsDiscovery);
                return result;
            }
        }

        /// <summary>
        /// Writes each setting as text through the given writer, which decides the hive. Booleans
        /// use ToString ("True"/"False"), matching the bool.Parse calls in ReadFromRegistry; dates
        /// are stored as ticks and the connection type as its integer. Passwords are written
        /// through their getters, so the stored values are what bjy returns, and ReadFromRegistry
        /// passes them through bkb.
        /// </summary>
        private void WriteSettings(Action<DPRegistryController.eRegKeys, string> write)
        {
            write(DPRegistryController.eRegKeys.CrmCertificatePath, HttpsCertificatePath);
            write(DPRegistryController.eRegKeys.CrmConnectionType, ((int)CrmConnectionType).ToString());
            write(DPRegistryController.eRegKeys.CrmDiscoveryName, CrmDiscoveryName);
            write(DPRegistryController.eRegKeys.CrmDomain, UserDomain);
            write(DPRegistryController.eRegKeys.CrmPassWord, UserPassword);
            write(DPRegistryController.eRegKeys.CrmServerName, CrmServerName);
            write(DPRegistryController.eRegKeys.CrmUseHttps, HttpsConnection.ToString());
            write(DPRegistryController.eRegKeys.CrmUseIntegratedSecurity, WebServiceIntegratedSecurity.ToString());
            write(DPRegistryController.eRegKeys.CrmUserName, UserName);
            write(DPRegistryController.eRegKeys.DisableDefaultProxy, DisableDefaultProxy.ToString());
            write(DPRegistryController.eRegKeys.DiscoveryCrmServiceUrl, DiscoveryWebServiceUrl);
            write(DPRegistryController.eRegKeys.DiscoveryMetabaseServiceUrl, DiscoveryMetabaseServiceUrl);
            write(DPRegistryController.eRegKeys.HttpsDiscovery, HttpsDiscovery.ToString());
            write(DPRegistryController.eRegKeys.isMSO365, IsMSO365.ToString());
            write(DPRegistryController.eRegKeys.ShowErrorDialog, ShowErrorDialog.ToString());
            write(DPRegistryController.eRegKeys.NLB, NLB.ToString());
            write(DPRegistryController.eRegKeys.NLBEndPointUrl, (NLBEndPointUrl ?? string.Empty).ToString());
            write(DPRegistryController.eRegKeys.OrganisationFriendlyName, OrganisationFriendlyName);
            write(DPRegistryController.eRegKeys.OrganisationName, OrganisationName);
            write(DPRegistryController.eRegKeys.PerUserFieldName, PerUserFieldName);
            write(DPRegistryController.eRegKeys.ProxyCrmDomain, ProxyUserDomain);
            write(DPRegistryController.eRegKeys.ProxyCrmPassWord, ProxyUserPassword);
            write(DPRegistryController.eRegKeys.ProxyCrmUserName, ProxyUserName);
            write(DPRegistryController.eRegKeys.proxyIntegratedSecurity, ProxyIntegratedSecurity.ToString());
            write(DPRegistryController.eRegKeys.ProxyUrl, ProxyURL);
            write(DPRegistryController.eRegKeys.ProxyWPAC, ProxyWPAC.ToString());
            write(DPRegistryController.eRegKeys.RetryOnConnectionFailed, RetryOnConnectionFailed.ToString());
            write(DPRegistryController.eRegKeys.SDKLevel, SDKLevel.ToString());
            write(DPRegistryController.eRegKeys.Server2ServerConnection, (Server2ServerConnection ?? string.Empty).ToString());
            write(DPRegistryController.eRegKeys.Server2ServerEnabled, Server2ServerEnabled.ToString());
            write(DPRegistryController.eRegKeys.Server2ServerSharepointConnection, (Server2ServerSharepointConnection ?? string.Empty).ToString());
            write(DPRegistryController.eRegKeys.Server2ServerSharepointEnabled, Server2ServerSharepointEnabled.ToString());
            write(DPRegistryController.eRegKeys.TimeOut, TimeOut.ToString());
            write(DPRegistryController.eRegKeys.UAGADFSUrl, UAGADFSUrl);
            write(DPRegistryController.eRegKeys.UseWebProxy, UseWebProxy.ToString());
            write(DPRegistryController.eRegKeys.Version, (Version ?? new Version("5.0.0.0")).ToString());
            write(DPRegistryController.eRegKeys.LastUpdateAdalCRM, LastUpdateAdalCRM.Ticks.ToString());
            write(DPRegistryController.eRegKeys.LastUpdateAdalSP, LastUpdateAdalSP.Ticks.ToString());
            write(DPRegistryController.eRegKeys.LastUpdateAdalGlobalDisco, LastUpdateAdalGlobalDisco.Ticks.ToString());
            write(DPRegistryController.eRegKeys.GraphTenantId, GraphTenantId ?? string.Empty);
            write(DPRegistryController.eRegKeys.ToolingConnectionEnabled, ToolingConnectionEnabled.ToString());
            write(DPRegistryController.eRegKeys.ToolingConnectionString, ToolingConnectionString ?? string.Empty);
            write(DPRegistryController.eRegKeys.OrganizationID, OrganizationID.ToString());
            write(DPRegistryController.eRegKeys.Server2ServerConnectionDisco, Server2ServerConnectionDisco?.ToString() ?? string.Empty);
            write(DPRegistryController.eRegKeys.UseLocalDiscovery, UseLocalDiscovery.ToString());
            write(DPRegistryController.eRegKeys.CustomClientId, CustomClientId?.ToString() ?? string.Empty);
            // The secret is written only when non-blank, so saving an object without a secret
            // leaves any secret already in the registry untouched.
            if (!string.IsNullOrWhiteSpace(CustomClientSecret?.ToString()))
                write(DPRegistryController.eRegKeys.CustomClientSecret, CustomClientSecret.bjy());
        }

        /// <summary>
        /// Writes to the current-user hive under the given root, which stays set as the shared
        /// registry root afterwards.
        /// </summary>
        public void WriteToRegistry(string root)
        {
            DPRegistryController.Instance.RegistryRoot = root;
            WriteSettings(DPRegistryController.Instance.WriteRegistryKey);
        }

        /// <summary>
        /// Creates a new profile under root named by an upper-case GUID, writes the settings, the
        /// custom URL pairs and the description there, and makes it the active profile; root
        /// "Software\X\Profiles" yields a path such as "Software\X\Profiles\3F2A...". The shared
        /// registry root is left pointing at the new profile.
        /// </summary>
        public string SaveAsNewProfile(string root, string inDescription)
        {
            string profileGuid = Guid.NewGuid().ToString().ToUpper();
            ProfileName = inDescription;
            DPRegistryController.Instance.RegistryRoot = root + @"\" + profileGuid;
            WriteSettings(DPRegistryController.Instance.WriteRegistryKey);
            foreach (KeyValuePair<string, string> p in CustomServiceStrings)
            {
                DPRegistryController.Instance.WriteRegistryKey(p.Key, p.Value);
            }
            DPRegistryController.Instance.WriteRegistryKey(DPRegistryController.eRegKeys.Description, inDescription);
            activeProfile = root + @"\" + profileGuid;
            return root + @"\" + profileGuid;
        }

        /// <summary>
        /// Overwrites an existing profile in place; the description is written only for a non-empty
        /// name, and ActiveProfile is not changed.
        /// </summary>
        public string UpdateToProfile(string root, string newName)
        {
            DPRegistryController.Instance.RegistryRoot = root;
            ProfileName = newName;
            if (!string.IsNullOrEmpty(newName))
                DPRegistryController.Instance.WriteRegistryKey(DPRegistryController.eRegKeys.Description, newName);
            WriteSettings(DPRegistryController.Instance.WriteRegistryKey);
            foreach (KeyValuePair<string, string> p in CustomServiceStrings)
            {
                DPRegistryController.Instance.WriteRegistryKey(p.Key, p.Value);
            }
            return root;
        }

        /// <summary>
        /// Same as UpdateToProfile but writes to the local machine hive.
        /// </summary>
        public string UpdateToProfileLM(string root, string newName)
        {
            DPRegistryController.Instance.RegistryRoot = root;
            ProfileName = newName;
            if (!string.IsNullOrEmpty(newName))
                DPRegistryController.Instance.WriteRegistryKeyLocalMachine(DPRegistryController.eRegKeys.Description, newName);
            WriteSettings(DPRegistryController.Instance.WriteRegistryKeyLocalMachine);
            foreach (KeyValuePair<string, string> p in CustomServiceStrings)
            {
                DPRegistryController.Instance.WriteRegistryKeyLocalMachine(p.Key, p.Value, null);
            }
            return root;
        }

        /// <summary>
        /// The optional subRegistryPath is inserted between root and the new GUID; unlike
        /// SaveAsNewProfile, the description is written before the settings. The full path becomes
        /// ActiveProfile and is returned.
        /// </summary>
        public string SaveAsNewProfileLocalMachine(string root, string inDescription, string subRegistryPath = null)
        {
            string profileGuid = Guid.NewGuid().ToString().ToUpper();
            ProfileName = inDescription;
            if (string.IsNullOrEmpty(subRegistryPath))
                DPRegistryController.Instance.RegistryRoot = root + @"\" + profileGuid;
            else
                DPRegistryController.Instance.RegistryRoot = root + @"\" + subRegistryPath + @"\" + profileGuid;
            DPRegistryController.Instance.WriteRegistryKeyLocalMachine(DPRegistryController.eRegKeys.Description, inDescription);
            WriteSettings(DPRegistryController.Instance.WriteRegistryKeyLocalMachine);
            foreach (KeyValuePair<string, string> p in CustomServiceStrings)
            {
                DPRegistryController.Instance.WriteRegistryKeyLocalMachine(p.Key, p.Value, null);
            }
            activeProfile = DPRegistryController.Instance.RegistryRoot;
            return DPRegistryController.Instance.RegistryRoot;
        }

        /// <summary>
        /// Points the shared root at the profile subkey, then passes root itself to
        /// DeleteRegistryKey, so what is removed depends on how DeleteRegistryKey combines its
        /// argument with RegistryRoot.
        /// </summary>
        public void DeleteProfile(string root, string guid)
        {
            DPRegistryController.Instance.RegistryRoot = root + @"\" + guid.ToString();
            DPRegistryController.Instance.DeleteRegistryKey(root);
        }

        public void WriteToRegistryLocalMachine(string root)
        {
            DPRegistryController.Instance.RegistryRoot = root;
            WriteSettings(DPRegistryController.Instance.WriteRegistryKeyLocalMachine);
            foreach (KeyValuePair<string, string> p in CustomServiceStrings)
            {
                DPRegistryController.Instance.WriteRegistryKeyLocalMachine(p.Key, p.Value, null);
            }
        }

        public string CrmDiscoveryName
        {
            get
            {
                if (IsCrmOffline)
                    return "localhost:" + CrmOfflinePort;
                else
                    return ApplyScheme(crmDiscoveryName, HttpsDiscovery);
            }
            set
            {
                crmDiscoveryName = value;
            }
        }

        /// <summary>
        /// The user language used for the CrmService
        /// </summary>
        private string language;
        public string Language
        {
            get
            {
                return language;
            }
            set
            {
                language = value;
            }
        }

        /// <summary>
        /// The path to find the localized language file.
        /// </summary>
        private string languageFileLocation;
        public string LanguageFileLocation
        {
            get
            {
                return languageFileLocation;
            }
            set
            {
                languageFileLocation = value;
            }
        }

        //
        // Proxy Settings
        //
        public string ProxyURL
        {
            get
            {
                return proxyURL;
            }
            set
            {
                proxyURL = value;
            }
        }

        public bool ProxyWPAC
        {
            get
            {
                return proxyWPAC;
            }
            set
            {
                proxyWPAC = value;
            }
        }

        public string UAGADFSUrl
        {
            get
            {
                return uagADFSURL;
            }
            set
            {
                uagADFSURL = value;
            }
        }

        /// <summary>
        /// ReadFromRegistry turns this off again whenever no endpoint URL is stored, so NLB is only
        /// true with a non-empty NLBEndPointUrl after a load.
        /// </summary>
        private bool nlb = false;
        public bool NLB
        {
            get
            {
                return nlb;
            }
            set
            {
                nlb = value;
            }
        }

        private string nlbendpointURL;
        public string NLBEndPointUrl
        {
            get
            {
                return nlbendpointURL;
            }
            set
            {
                nlbendpointURL = value;
            }
        }

        /// <summary>
        /// Returns the upn from the decrypted server-to-server connection; returns null when the
        /// feature is off, the text is empty or decryption fails in any way.
        /// </summary>
        public string CrmAdalUser
        {
            get
            {
                try
                {
                    if (Server2ServerEnabled == true && string.IsNullOrEmpty(Server2ServerConnection) == false)
                        return ALVORIA.CrmDataProvider.ADAL.Server2Server.AdalTokenInfo.TokenDecrpytion.DecryptSerializedAdalConnection(Server2ServerConnection).upn;
                }
                catch { }
                return null;
            }
        }

        public string SharepointAdalUser
        {
            get
            {
                try
                {
                    if (Server2ServerSharepointEnabled == true && string.IsNullOrEmpty(Server2ServerSharepointConnection) == false)
                        return ALVORIA.CrmDataProvider.ADAL.Server2Server.AdalTokenInfo.TokenDecrpytion.DecryptSerializedAdalConnection(Server2ServerSharepointConnection).upn;
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// Returns the Name of what ConnectionType reports for the CRM connection text, or null
        /// when the feature is off, the text is empty or the call throws.
        /// </summary>
        public string AdalConnectionTypeName
        {
            get
            {
                try
                {
                    if (Server2ServerEnabled == true && string.IsNullOrEmpty(Server2ServerConnection) == false)
                    {
                        string typeSource = null;
                        return ADAL.Server2Server.AdalCore.ConnectionType(Server2ServerConnection, out typeSource).Name;
                    }
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// Returns the out value filled by ConnectionType rather than its return value; null under
        /// the same conditions as AdalConnectionTypeName.
        /// </summary>
        public string AppAccessEmailAddress
        {
            get
            {
                try
                {
                    if (Server2ServerEnabled == true && string.IsNullOrEmpty(Server2ServerConnection) == false)
                    {
                        string typeSource = null;
                        ADAL.Server2Server.AdalCore.ConnectionType(Server2ServerConnection, out typeSource);
                        return typeSource;
                    }
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// Starts at 2525 and replaces it only after the registry value under the current user's
        /// key parses as an integer; a missing key, a missing value or unparsable text all leave
        /// 2525.
        /// </summary>
        public int CrmOfflinePort
        {
            get
            {
                RegistryKey sk1 = null;
                Int32 result = 2525;
                try
                {
                    sk1 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Example Vendor\\Partnership Technology Manager");
                    if (sk1 != null)
                    {
                        var port = Int32.Parse(sk1.GetValue("CrmOfflinePort", 2525).ToString());
                        result
                            = port;
                    }
                }
                catch
                {

                }
                return result;
            }
        }

        public int CrmOnlinePort
        {
            get
            {
                int port = -1;
                try
                {
                    if (CrmServerName.LastIndexOf(":") > -1)
                    {
                        port = Int32.Parse(CrmServerName.Substring(CrmServerName.LastIndexOf(":") + 1));
                    }
                }
                catch
                { }
                return port;
            }
        }

        /// <summary>
        /// Changes the process-wide WebRequest.DefaultWebProxy, so it affects every later web
        /// request in the process; any exception is swallowed and the previous proxy stays.
        /// </summary>
        public void HandleGlobalProxySettings(ALVORIA.CrmDataProvider.PerfectCoding.IDebugger debug)
        {
            try
            {
                if (this.UseWebProxy == true)
                {
                    if (DisableDefaultProxy == true)
                    {
                        if (debug != null)
                            debug.Information("Forcing Web Request to NOT use default proxy server");
                        System.Net.IWebProxy webproxy = null;
                        // Assigning null means requests go directly with no proxy at all.
                        System.Net.WebRequest.DefaultWebProxy = webproxy;
                    }
                    else
                    {
                        if (debug != null)
                            debug.Information("Forcing Web Request to explicity use the defined proxy settings");
                        System.Net.ALVORIAWebProxy webproxy = new System.Net.ALVORIAWebProxy(this);
                        System.Net.WebRequest.DefaultWebProxy = webproxy;
                    }
                }
                else
                {
                    if (debug != null)
                        debug.Information("Forcing Web Request to use the web browser (an system) proxy settings");
                    System.Net.IWebProxy webproxy = System.Net.WebRequest.GetSystemWebProxy();
                    System.Net.WebRequest.DefaultWebProxy = webproxy;
                }
            }
            catch
            { }
        }

        public string DiscoveryMetabaseServiceUrl
        {
            get
            {
                if (IsCrmOffline == true)
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("CRM Offline: Returning Modified Discovery URL");
                    string oururl = discoveryMetabaseServiceUrl;
                    if (!string.IsNullOrEmpty(crmServerName))
                        oururl = oururl.Replace(crmServerName, "localhost:" + CrmOfflinePort);
                    else
                        oururl = oururl.Replace(crmDiscoveryName, "localhost:" + CrmOfflinePort);
                    if (oururl.ToLower().StartsWith("https://"))
                        oururl = "http://" + oururl.Substring(8);
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("Changed Old URL: " + discoveryMetabaseServiceUrl + "\n To New URL: " + oururl);
                    return oururl;
                }
                else
                    return discoveryMetabaseServiceUrl;
            }
            set
            {
                discoveryMetabaseServiceUrl = value;
            }
        }

        /// <summary>
        /// Looks up key "CustomUrl_" plus the organisation name, e.g. "CustomUrl_sales"; a missing
        /// entry or an empty value returns null.
        /// </summary>
        public string CustomDiscoveryWebServiceUrl
        {
            get
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("CustomDiscoveryWebServiceUrl -> Getting url for: CustomUrl_");

                if (CustomServiceStrings != null && CustomServiceStrings.ContainsKey("CustomUrl_" + OrganisationName) == true)
                {
                    string retVal = CustomServiceStrings["CustomUrl_" + OrganisationName];
                    if (string.IsNullOrEmpty(retVal) == false)
                    {
                        if (Debugger.DebuggingIsActive)
                            ManagedConnection.Instance.DebugMsg("CustomDiscoveryWebServiceUrl -> Returning custom discovery url as: " + retVal);
                        return retVal;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The getter always applies the offline rewriting; the setter stores the raw URL, which
        /// GetDiscoveryWebServiceUrl(false) returns unchanged.
        /// </summary>
        public string DiscoveryWebServiceUrl
        {
            get
            {
                return GetDiscoveryWebServiceUrl(true);
            }
            set
            {
                discoveryCrmServiceUrl = value;
            }
        }

        /// <summary>
        /// Uses the same offline rewriting as DiscoveryMetabaseServiceUrl; passing false skips the
        /// offline check and its registry and client lookups entirely.
        /// </summary>
        public string GetDiscoveryWebServiceUrl(bool NoticeCRMOffline = true)
        {
            if (NoticeCRMOffline == true && IsCrmOffline == true)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("CRM Offline: Returning Modified 'DiscoveryWebServiceUrl' URL");

                string oururl = discoveryCrmServiceUrl;
                if (!string.IsNullOrEmpty(crmServerName)) 
                    oururl = oururl.Replace(crmServerName, "localhost:" + CrmOfflinePort);
                else
                    oururl = oururl.Replace(crmDiscoveryName, "localhost:" + CrmOfflinePort);
              
                if (oururl.ToLower().StartsWith("https://"))
                    oururl = "http://" + oururl.Substring(8);
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Changed Old URL: " + discoveryCrmServiceUrl + "\n To New URL: " + oururl);
                return oururl;
            }
            else
                return discoveryCrmServiceUrl;
        }

        public int TimeOut
        {
            get
            {
                return timeOut;
            }
            set
            {
                timeOut = value;
            }
        }

        /// <summary>
        /// Values up to 1000 ms give 10; otherwise whole minutes with a floor of 10, so the default
        /// 180000 ms (3 minutes) gives 10 and 900000 ms gives 15.
        /// </summary>
        public int TimeOutAsMinutes
        {
            get
            {
                if (timeOut <= 1000)
                    return 10;
                return Math.Max(timeOut / 60000, 10);
            }
        }

        /// <summary>
        /// An empty root returns at once with nothing changed, not even ActiveProfile. Each value
        /// is read in its own try, so a bad entry leaves only that setting at its previous or
        /// default value while the rest still load. Token refresh, when enabled, runs last because
        /// it needs the fully loaded object.
        /// </summary>
        public void ReadFromRegistry(string root, bool refreshTokens = true)
        {
            if (string.IsNullOrEmpty(root))
                return;

            // Only client products get the fallback: when the profile is in neither hive, the
            // DefaultProfile value under the application key is used instead, and any failure in
            // that lookup is reported as the same ArgumentNullException. Server products carry on
            // reading the missing key.
            if (Registry.CurrentUser.OpenSubKey(root) == null && Registry.LocalMachine.OpenSubKey(root) == null && ManagedConnection.Instance.ProductType == eProductType.client)
            {
                try
                {
                    RegistryKey appKey = Registry.LocalMachine.OpenSubKey(DPRegistryController.ApplicationRegistryRoot, false);
                    if (appKey != null)
                    {
                        string defaultProfile = appKey.GetValue("DefaultProfile", string.Empty).ToString();
                        if (string.IsNullOrEmpty(defaultProfile) == false)
                            root = defaultProfile;
                    }
                    if (Registry.CurrentUser.OpenSubKey(root) == null && Registry.LocalMachine.OpenSubKey(root) == null)
                        throw new ArgumentNullException("root", "Registry profile " + root + " could not be found");
                }
                catch
                {
                    throw new ArgumentNullException("root", "Registry profile " + root + " could not be found");
                }
            }

            // Set before any read and cleared after the last one.
            DPRegistryController.Instance.SuspendRootCreate = true;
            DPRegistryController.Instance.RegistryRoot = root;
            CrmServerName = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.CrmServerName, "");
            IsMSO365 = false;
            try
            {
                IsMSO365 = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.isMSO365, "False"));
            }
            catch { }
            ShowErrorDialog = false;
            try
            {
                ShowErrorDialog = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.ShowErrorDialog, "False"));
            }
            catch { }
            try
            {
                HttpsCertificatePath = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.CrmCertificatePath, string.Empty);
            }
            catch { }
            try
            {
                HttpsConnection = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.CrmUseHttps, "False"));
            }
            catch { }
            try
            {
                string version = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.Version, "0.0.0.0");
                Version = new Version(version);
            }
            catch { }
            try
            {
                UserDomain = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.CrmDomain, string.Empty);
                UserName = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.CrmUserName, string.Empty);
                // The stored text passes through bkb here and the UserPassword setter then tries
                // bkb once more, keeping that second result only when it is non-empty.
                UserPassword = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.CrmPassWord, string.Empty).bkb();
            }
            catch { }
            try
            {
                ProxyUserDomain = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.ProxyCrmDomain, string.Empty);
                ProxyUserName = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.ProxyCrmUserName, string.Empty);
                ProxyUserPassword = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.ProxyCrmPassWord, string.Empty).bkb();
            }
            catch { }
            try
            {
                string endpointType = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.OverrideEndpointType, string.Empty);
                if (string.IsNullOrEmpty(endpointType) == false)
                {
                    AuthenticationProviderType parsedType;
                    // Enum.TryParse is case-sensitive in this overload, so text differing in case
                    // from an AuthenticationProviderType name sets the override to null.
                    if (Enum.TryParse(endpointType, out parsedType))
                        OverrideEndpointType = parsedType;
                    else
                        OverrideEndpointType = null;
                }
            }
            catch { }
            try
            {
                CustomClientId = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.CustomClientId, (string)null);
                // CustomClientId is assigned before the secret, so a failure while reading the
                // secret still leaves the id loaded.
                CustomClientSecret = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.CustomClientSecret, (string)null).bkb();
            }
            catch { }
            try
            {
                OrganizationID = Guid.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.OrganizationID, Guid.Empty.ToString()));
            }
            catch { }
            // Replaces the dictionary with whatever ReadRegistryKeys returns for the "CustomUrl_"
            // prefix, dropping any entries added before the load.
            CustomServiceStrings = DPRegistryController.Instance.ReadRegistryKeys("CustomUrl_");
            ProfileName = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.Description, string.Empty);
            try
            {
                TimeOut = int.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.TimeOut, "180000"));
            }
            catch { }
            try
            {
                // The endpoint is read only when NLB is on, and NLB is switched off again when the
                // endpoint is empty; the constructor's empty endpoint makes that happen when the
                // key is missing.
                NLB = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.NLB, "False"));
                if (NLB)
                    NLBEndPointUrl = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.NLBEndPointUrl, string.Empty);
                if (string.IsNullOrEmpty(NLBEndPointUrl))
                    NLB = false;
            }
            catch { }
            try
            {
                // Presetting on509 means a missing key or unparsable text leaves on509 rather than
                // the enum's first value.
                SDKLevel = Definitions.eSDKLevel.on509;
                SDKLevel = (Definitions.eSDKLevel)Enum.Parse(typeof(Definitions.eSDKLevel), DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.SDKLevel, "on509"));
            }
            catch { }
            try
            {
                // A stored tick count of zero leaves the stamp at its current value, MinValue
                // after construction, which makes the next RefreshTokens call refresh that token.
                long ticks = long.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.LastUpdateAdalCRM, "0"));
                if (ticks > 0L)
                    LastUpdateAdalCRM = new DateTime(ticks);
            }
            catch { }
            try
            {
                long ticks = long.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.LastUpdateAdalGlobalDisco, "0"));
                if (ticks > 0L)
                    LastUpdateAdalGlobalDisco = new DateTime(ticks);
            }
            catch { }
            try
            {
                long ticks = long.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.LastUpdateAdalSP, "0"));
                if (ticks > 0L)
                    LastUpdateAdalSP = new DateTime(ticks);
            }
            catch { }
            try
            {
                crmDiscoveryName = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.CrmDiscoveryName, string.Empty);
            }
            catch { }
            try
            {
                // The integer is cast without validation, so a number outside the enum's defined
                // values is kept as it is.
                CrmConnectionType = (Definitions.eCrmConnectionType)int.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.CrmConnectionType, "0"));
            }
            catch { }
            try
            {
                discoveryMetabaseServiceUrl = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.DiscoveryMetabaseServiceUrl, string.Empty);
            }
            catch { }
            try
            {
                discoveryCrmServiceUrl = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.DiscoveryCrmServiceUrl, string.Empty);
            }
            catch { }
            try
            {
                Server2ServerEnabled = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.Server2ServerEnabled, bool.FalseString));
                Server2ServerConnection = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.Server2ServerConnection, string.Empty);
            }
            catch { }
            try
            {
                Server2ServerSharepointEnabled = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.Server2ServerSharepointEnabled, bool.FalseString));
                Server2ServerSharepointConnection = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.Server2ServerSharepointConnection, string.Empty);
            }
            catch { }
            try
            {
                string localDiscovery = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.UseLocalDiscovery, (string)null);
                ContainsGlobalDiscoInfo = !string.IsNullOrWhiteSpace(localDiscovery);
                // This block must follow the server-to-server and connection type reads. For
                // example, with server-to-server off, type crmStandard and no stored value,
                // UseLocalDiscovery becomes true while ContainsGlobalDiscoInfo is false.
                if (Server2ServerEnabled || CrmConnectionType == Definitions.eCrmConnectionType.crmLive)
                    UseLocalDiscovery = false;
                else
                    UseLocalDiscovery = bool.Parse(localDiscovery ?? bool.TrueString);
                Server2ServerConnectionDisco = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.Server2ServerConnectionDisco, string.Empty);
            }
            catch { }
            try
            {
                GraphTenantId = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.GraphTenantId, (string)null);
            }
            catch { }
            try
            {
                WebServiceIntegratedSecurity = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.CrmUseIntegratedSecurity, "True"));
            }
            catch { }
            try
            {
                ProxyIntegratedSecurity = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.proxyIntegratedSecurity, "True"));
            }
            catch { }
            try
            {
                WebServiceIntegratedSecurity = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.CrmUseIntegratedSecurity, "True"));
            }
            catch { }
            try
            {
                HttpsDiscovery = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.HttpsDiscovery, "False"));
            }
            catch { }
            try
            {
                // An absent key yields an empty string here, replacing the "PUSERFIELD" field
                // initializer.
                PerUserFieldName = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.PerUserFieldName, string.Empty);
            }
            catch { }
            try
            {
                RetryOnConnectionFailed = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.RetryOnConnectionFailed, "False"));
            }
            catch { }
            try
            {
                OrganisationName = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.OrganisationName, string.Empty);
            }
            catch { }
            try
            {
                OrganisationFriendlyName = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.OrganisationFriendlyName, string.Empty);
            }
            catch { }
            try
            {
                UseWebProxy = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.UseWebProxy, "False"));
            }
            catch { }
            try
            {
                ProxyURL = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.ProxyUrl, string.Empty);
            }
            catch { }
            try
            {
                ProxyWPAC = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.ProxyWPAC, "False"));
            }
            catch { }
            try
            {
                DisableDefaultProxy = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.DisableDefaultProxy, "False"));
            }
            catch { }
            try
            {
                ToolingConnectionEnabled = bool.Parse(DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.ToolingConnectionEnabled, "False"));
            }
            catch { }
            try
            {
                ToolingConnectionString = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.ToolingConnectionString, string.Empty);
            }
            catch { }
            try
            {
                DomainSpoofing = DPRegistryController.Instance.ReadRegistryKey("DomainSpoofing", string.Empty);
            }
            catch { }
            try
            {
                UAGADFSUrl = DPRegistryController.Instance.ReadRegistryKey(DPRegistryController.eRegKeys.UAGADFSUrl, string.Empty);
            }
            catch { }
            DPRegistryController.Instance.SuspendRootCreate = false;
            // Records the root actually read, which may be the DefaultProfile substituted above.
            activeProfile = root;
            // The refresh is not forced, so the 12-hour window applies, and refreshed tokens are
            // written back to the hive the controller last read from. Exceptions from it escape
            // this method and are caught by the registry-root constructor.
            if (Server2ServerEnabled || Server2ServerSharepointEnabled)
            {
                if (refreshTokens)
                    RefreshTokens(false, DPRegistryController.Instance.lastKeyReadHive);
            }
        }

        /// <summary>
        /// The Org Discovery CRMService URL, overridable by the user
        /// </summary>
        private string discoveryCrmServiceUrl;

        /// <summary>
        /// The Org Discovery URL, overridable by the user
        /// </summary>
        private string discoveryMetabaseServiceUrl;

        /// <summary>
        /// These aliases return the same user name, password and domain under SQL and web service
        /// names; the passwords come from the UserPassword getter, so callers such as
        /// LoginCredentials pass them through bkb before use.
        /// </summary>
        public string SqlUserName
        {
            get
            {
                return UserName;
            }
        }

        public bool RetryOnConnectionFailed
        {
            get
            {
                return retryOnConnectionFailed;
            }
            set
            {
                retryOnConnectionFailed = value;
            }
        }

        public string SqlUserPassword
        {
            get
            {
                return UserPassword;
            }
        }

        public string SqlUserDomain
        {
            get
            {
                return UserDomain;
            }
        }

        public string WebServiceUserName
        {
            get
            {
                return UserName;
            }
        }

        public string WebServiceUserPassword
        {
            get
            {
                return UserPassword;
            }
        }

        public string WebServiceUserDomain
        {
            get
            {
                return UserDomain;
            }
        }

        /// <summary>
        /// When set, these callbacks replace the ManagedConnection product type and organisation
        /// name lookups in IsCrmOffline.
        /// </summary>
        public static IsCrmOfflineDataCallback<eProductType> OnRetrieveOfflineProduct;
        public static IsCrmOfflineDataCallback<string> OnRetrieveOfflineOrgName;

        public delegate T IsCrmOfflineDataCallback<T>();
        public enum eOfflineCheckData : int
        {
            productType,
            organizationName
        }

        /// <summary>
        /// True when this program runs on a Linux host (a container), where a licence key must
        /// carry the container marker.
        /// </summary>
        public static bool HttpGetLocalRequestIsLinux()
        {
            // True whenever the runtime reports PlatformID.Unix.
            return Environment.OSVersion.Platform == PlatformID.Unix;
        }

        /// <summary>
        /// Retrieves a setting based on whether CRM is offline and hosted on a client PC (Version 3 Outlook Offline)
        /// </summary>
        public static bool IsCrmOffline
        {
            // Server products are never offline. When the client is loaded, a desktop client is
            // never offline and otherwise its own offline flag is returned. Without it, a fixed
            // registry value under the current user must equal an expected string and the stored
            // organisation must match the current one. Any exception yields false, and every URL
            // getter calls this, so each read may touch the registry.
            get
            {
                try
                {
                    if (OnRetrieveOfflineProduct != null)
                    {
                        if (OnRetrieveOfflineProduct() == eProductType.server)
                            return false;
                    }
                    else
                    {
                        if (ManagedConnection.Instance.ProductType == eProductType.server)
                            return false;
                    }
                    if (_OutlookClient.IsCrmClientLoaded)
                    {
                        if (_OutlookClient.IsCrmDesktopClient)
                            return false;

                        return _OutlookClient.IsCrmClientOffline;
                    }
                    else
                    {
                        try
                        {
                            RegistryKey sk1 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\MSCRMClient");
                            // The default given to GetValue differs from the expected text, so a
                            // missing value compares unequal and the property returns false.
                            if (sk1 != null && sk1.GetValue("Create_favorites_ActiveX1", "Create_favorites_ActiveX1?2148732850").ToString() == "Create_favorites_ActiveX1?2147749916")
                            {
                                try
                                {
                                    string __org = sk1.GetValue("organization", string.Empty).ToString();
                                    // allow for overriden offline data comparisson
                                    if (OnRetrieveOfflineOrgName != null)
                                    {
                                        if (__org != OnRetrieveOfflineOrgName())
                                            return false;
                                    }
                                    else
                                    { // use default logic
                                        // An exception during the organisation check is swallowed
                                        // and the result is still true, because only an actual
                                        // mismatch returns false.
                                        if (__org != ManagedConnection.Instance.InitParameters.OrganisationName)
                                            return false;
                                    }
                                }
                                catch { }
                                return true;
                            }
                        }
                        catch { }
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Retrieves whether the function is capable of CRM offline
        /// </summary>
        public static bool IsCrmOfflineCapable
        {
            // With the client loaded the answer is true for any client that is not the desktop
            // client; otherwise a fixed registry value under the current user is compared with an
            // expected string, and a missing key or any exception yields false.
            get
            {
                try
                {
                    if (_OutlookClient.IsCrmClientLoaded)
                        return !_OutlookClient.IsCrmDesktopClient;
                    else
                    {
                        try
                        {
                            RegistryKey sk1 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\MSCRMClient");
                            if (sk1 != null)
                                if (sk1.GetValue("Create_favorites_ActiveX", "Create_favorites_ActiveX1?2148732850").ToString() == "2147749916")
                                    return true;
                        }
                        catch { }
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// CRM server can be an IP, a server name or a webfarm name based on AD
        /// </summary>
        public string CrmServerName
        {
            get
            {
                if (IsCrmOffline == true)
                    return "localhost:" + CrmOfflinePort;
                else
                    return ApplyScheme(crmServerName, HttpsConnection);
            }
            set
            {
                crmServerName = value;
            }
        }

        /// <summary>
        /// Overrideable property which will either return the hardcoded CRM server name
        /// or the override string if there is one. Can be an IP, a server name or a webfarm 
        /// name based on AD.
        /// </summary>
        public string AccessibleCrmServerName
        {
            get
            {
                string retVal = string.Empty;

                if (string.IsNullOrEmpty(this.volatileServerName) == true)
                {
                    if (IsCrmOffline == true)
                        retVal = "http://localhost:" + CrmOfflinePort;
                    else
                        retVal = this.CrmDiscoveryName.TrimEnd(new char[] { '/' });
                }
                else
                {
                    if (IsCrmOffline == true)
                        retVal = this.VolatileServerName.Replace("http:", "http://localhost:");
                    else
                        retVal = this.VolatileServerName.TrimEnd(new char[] { '/' });
                }

                return (retVal);
            }
        }
        /// <summary>
        /// Same as AccessibleCrmServerName but never looks at the volatile server name.
        /// </summary>
        public string AccessibleCrmServerNameIgnoreVolatile
        {
            get
            {
                string retVal = string.Empty;

                if (IsCrmOffline == true)
                    retVal = "http://localhost:" + CrmOfflinePort;
                else
                    retVal = this.CrmDiscoveryName.TrimEnd(new char[] { '/' });
                return (retVal);
            }
        }
        public string AccessibleCrmServerNameWithOrganisationOverride(bool inForceIFD)
        {
            if (inForceIFD == true)
            {
                string retVal = string.Empty;
                string orgString = string.Empty;
                string nameString = string.Empty;
                orgString = this.organisationName;
                nameString = string.Empty;
                if (this.CrmDiscoveryName.ToLower().Like("http://" + orgString + ".*") || this.CrmDiscoveryName.ToLower().Like("https://" + orgString + ".*"))
                    orgString = string.Empty;

                if (string.IsNullOrEmpty(this.volatileServerName) == true)
                {
                    if (IsCrmOffline == true)
                        retVal = this.CrmDiscoveryName.TrimEnd(new char[] { '/' });
                    else
                        retVal = this.CrmDiscoveryName.Replace("//", "//" + orgString).TrimEnd(new char[] { '/' }) + nameString;
                }
                else
                {
                    if (IsCrmOffline == true)
                        retVal = this.CrmDiscoveryName.TrimEnd(new char[] { '/' });
                    else
                        retVal = this.VolatileServerName.TrimEnd(new char[] { '/' }) + nameString;
                }

                return (retVal);
            }
            else
                return this.AccessibleCrmServerNameWithOrganisation;
        }
        
        public string AccessibleCrmServerNameWithOrganisation
        {
            get
            {
                string retVal = string.Empty;
                string orgString = string.Empty;
                string nameString = string.Empty;

                if (this.IsIFDConnected == true)
                {
                    orgString = this.organisationName;
                    nameString = string.Empty;
                    if (this.CrmDiscoveryName.ToLower().Like("http://" + orgString + ".*") || this.CrmDiscoveryName.ToLower().Like("https://" + orgString + ".*"))
                        orgString = string.Empty;
                }
                else
                {
                    orgString = string.Empty;
                    nameString = "/" + this.organisationName;
                }

                if (CrmConnectionType == ALVORIA.CrmDataProvider.Helper.Definitions.eCrmConnectionType.crmLive && IsCrmOffline == false)
                {
                    if (!string.IsNullOrEmpty(this.DiscoveryWebServiceUrl) && this.DiscoveryWebServiceUrl.Length > 9 && this.DiscoveryWebServiceUrl.IndexOf("/", 9) > 0)
                        return (this.DiscoveryWebServiceUrl.Substring(0, this.DiscoveryWebServiceUrl.IndexOf("/", 9)));
                    else
                        return (this.DiscoveryWebServiceUrl.ToLower().Replace("/xrmservices/2011/discovery.svc", string.Empty));
                }
                else
                {
                    if (string.IsNullOrEmpty(this.volatileServerName) == true)
                    {
                        if (IsCrmOffline == true)
                            retVal = this.CrmDiscoveryName.TrimEnd(new char[] { '/' });
                        else
                            retVal = this.CrmDiscoveryName.Replace("//", "//" + orgString).TrimEnd(new char[] { '/' }) + nameString;
                    }
                    else
                    {
                        if (IsCrmOffline == true)
                            retVal = this.CrmDiscoveryName.TrimEnd(new char[] { '/' });
                        else
                            retVal = this.VolatileServerName.TrimEnd(new char[] { '/' }) + nameString;
                    }

                    return (retVal);
                }

            }
        }

        /// <summary>
        /// The port on our CRM server that we communicate with 
        /// </summary>
        public int ServerPort
        {
            get
            {
                return serverPort;
            }
            set
            {
                serverPort = value;
            }
        }

        /// <summary>
        /// Determines whether the connection is to be made on an HTTPS default port 443
        /// </summary>
        public bool HttpsConnection
        {
            get
            {
                return httpsConnection;
            }
            set
            {
                httpsConnection = value;
            }
        }
        /// <summary>
        /// Determines whether the connection is to be made on an HTTPS default port 443
        /// </summary>
        private bool httpsConnection;

        //
        // Flags to be used by controllers
        //
        public bool ParameterChanged
        {
            get
            {
                return parameterChanged;
            }
            set
            {
                parameterChanged = value;
            }
        }

        //
        //Crm Server Authentication Functions
        //
        /// <summary>
        /// Determines if the Web Server NT Login is to be used for the Web Service
        /// </summary>
        public bool WebServiceIntegratedSecurity
        {
            get
            {
                return webIntegratedSecurity;
            }
            set
            {
                webIntegratedSecurity = value;
            }
        }
        /// <summary>
        /// Determines if the Proxy NT Login is to be used for the proxy address
        /// </summary>
        public bool ProxyIntegratedSecurity
        {
            get
            {
                return proxyIntegratedSecurity;
            }
            set
            {
                proxyIntegratedSecurity = value;
            }
        }

        /// <summary>
        /// Determines if the connection was a success
        /// </summary>
        public bool ConnectionSuccess
        {
            get
            {
                return connectionSuccess;
            }
            set
            {
                connectionSuccess = value;
            }
        }

        /// <summary>
        /// Setting this also sets ConnectionSuccess to the same value.
        /// </summary>
        public bool WebConnectionSuccess
        {
            get
            {
                return webConnectionSuccess;
            }
            set
            {
                webConnectionSuccess = value;
                this.ConnectionSuccess = webConnectionSuccess;
            }
        }

        /// <summary>
        /// Determines if a connection is to be made on an HTTPS connection and if there are any certificates to be used
        /// </summary> 
        public string HttpsCertificatePath
        {
            // A null or empty path turns HTTPS off; a path to a missing file throws
            // FileNotFoundException after the field has already been assigned, leaving the HTTPS
            // flag as it was; an existing file turns HTTPS on.
            get
            {
                return httpsCertificatePath;
            }
            set
            {
                httpsCertificatePath = value;
                if ((httpsCertificatePath == null) || (httpsCertificatePath == string.Empty))
                {
                    httpsConnection = false;
                    return;
                }
                else if (!File.Exists(httpsCertificatePath))
                    throw new FileNotFoundException("CertificateFileNameNotExist", httpsCertificatePath);
                httpsConnection = true;
            }
        }
        /// <summary>
        /// Needed after changing the user name, password or endpoint type, because LoginCredentials
        /// otherwise keeps returning the cached object.
        /// </summary>
        public void ResetLoginCredentials()
        {
            this._loginCredentials = null;
        }

        public ClientCredentials LoginCredentials
        {
            get
            {
                if (this._loginCredentials == null)
                {
                    this._loginCredentials = new ClientCredentials();
                    string username = this.WebServiceUserName;
                    string domainname = string.Empty;

                    if (username.IndexOf(@"\") > -1)
                    {
                        domainname = username.Substring(0, username.IndexOf(@"\"));
                        username = username.Substring(username.IndexOf(@"\") + 1);
                    }
                    else
                    {
                        domainname = this.WebServiceUserDomain;
                    }

                    switch (this.EndpointType)
                    {
                        case AuthenticationProviderType.ActiveDirectory:
                            // With integrated security the credentials are dropped and null
                            // returned, yet the internal user name and password are still filled
                            // for the browser helpers.
                            if (this.WebServiceIntegratedSecurity == false)
                                this._loginCredentials.Windows.ClientCredential = new System.Net.NetworkCredential(username, this.WebServiceUserPassword.bkb(), domainname);
                            else
                                this._loginCredentials = null;
                            if (string.IsNullOrEmpty(domainname) == false)
                                internalUserName = domainname + @"\" + username;
                            else
                                internalUserName = this.userName;
                            internalPwd = this.WebServiceUserPassword.bkb();
                            break;
                        case AuthenticationProviderType.LiveId:
                        case AuthenticationProviderType.Federation: // IFD_Version
                            if (string.IsNullOrEmpty(domainname) == false)
                                _loginCredentials.UserName.UserName = domainname + @"\" + username;
                            else
                                _loginCredentials.UserName.UserName = this.userName;
                            _loginCredentials.UserName.Password = this.WebServiceUserPassword.bkb();
                            internalUserName = _loginCredentials.UserName.UserName;
                            internalPwd = _loginCredentials.UserName.Password;
                            break;
                        case AuthenticationProviderType.OnlineFederation: // Online Version

                            // On the first attempt for a non-Office-365 account, null credentials
                            // are returned and the current user principal name is recorded once;
                            // after an authentication failure, or for Office 365, the stored user
                            // name and password are used and the principal name is cleared to
                            // empty.
                            if (this.AuthFailureCount == 0 && this.IsMSO365 == false)
                            {
                                if (this._userPrincipalName == null)
                                {
                                    this._userPrincipalName = UserPrincipal.Current.UserPrincipalName;
                                }
                                this._loginCredentials = null;
                                return null;
                            }
                            else
                            {
                                this.SetUserPrincipalName(string.Empty);
                            }
                            _loginCredentials.UserName.UserName = this.userName;
                            _loginCredentials.UserName.Password = this.WebServiceUserPassword.bkb();
                            internalUserName = _loginCredentials.UserName.UserName;
                            internalPwd = _loginCredentials.UserName.Password;
                            break;
                        default:
                            this._loginCredentials = null;
                            internalUserName = null;
                            internalPwd = null;
                            break;
                    }
                    return this._loginCredentials;
                }
                else
                {
                    return this._loginCredentials;
                }
            }
        }

        /// <summary>
        /// Reads LoginCredentials only for its side effect of filling internalUserName; any
        /// exception yields null. Once the credentials are cached, the name from that earlier build
        /// is returned.
        /// </summary>
        string IEHelper.IAuthenticatedBrowserProvider.GetUserName()
        {
            try
            {
                var dummy = this.LoginCredentials;
                return internalUserName;
            }
            catch { return null; }
        }

        /// <summary>
        /// Same pattern as GetUserName, returning the password captured when LoginCredentials was
        /// built.
        /// </summary>
        string IEHelper.IAuthenticatedBrowserProvider.GetPassword()
        {
            try
            {
                var dummy = this.LoginCredentials;
                return internalPwd;
            }
            catch { return null; }
        }

        [NonSerialized()]
        private ICredentials proxyCredentials;
        public ICredentials ProxyCredentials
        {
            get
            {
                if (this.proxyCredentials == null)
                {
                    if (this.ProxyIntegratedSecurity == false)
                    {
                        string username = this.ProxyUserName;
                        string domainname = string.Empty;

                        if (username.IndexOf(@"\") > -1)
                        {
                            domainname = username.Substring(0, username.IndexOf(@"\"));
                            username = username.Substring(username.IndexOf(@"\") + 1);
                        }
                        else
                        {
                            domainname = this.ProxyUserDomain;
                        }

                        if (string.IsNullOrEmpty(this.ProxyUserName) == false)
                            this.proxyCredentials = new NetworkCredential(username, this.ProxyUserPassword.bkb(), domainname);
                        else
                            this.proxyCredentials = CredentialCache.DefaultCredentials;
                    }
                    else
                        this.proxyCredentials = CredentialCache.DefaultCredentials;
                }
                return this.proxyCredentials;
            }
        }

        [NonSerialized()]
        private ClientCredentials deviceCredentials;
        /// <summary>
        /// Registers a device only for LiveId endpoints and only once per instance; the field is
        /// not serialized, so a deserialized copy registers again.
        /// </summary>
        public ClientCredentials DeviceCredentials
        {
            get
            {
                if (this.deviceCredentials == null && this.EndpointType == AuthenticationProviderType.LiveId)
                {
                    this.deviceCredentials = ALVORIA.CrmDataProvider.WebService.DeviceIdManager.RegisterDevice();
                }
                return this.deviceCredentials;
            }
        }

        /// <summary>
        /// Each read performs a fresh Windows logon of type LOGON32_LOGON_NEW_CREDENTIALS, which
        /// applies the stored credentials to outbound network access; the caller owns the returned
        /// context and must undo it.
        /// </summary>
        public WindowsImpersonationContext ImpersonatedUser
        {
            get
            {
                return NetworkSecurity.ImpersonateUser(this.UserDomain, this.UserName, this.UserPassword.bkb(), LogonType.LOGON32_LOGON_NEW_CREDENTIALS, LogonProvider.LOGON32_PROVIDER_DEFAULT);
            }
        }

        /// <summary>
        /// Returns the function name only when an ADFS URL is stored, otherwise null.
        /// </summary>
        object IEHelper.IAuthenticatedBrowserProviderADFSExtended.GetADFSFunctionName()
        {
            if (string.IsNullOrEmpty(this.uagADFSURL))
                return null;
            return "UAGADFSLogin";
        }

        object[] IEHelper.IAuthenticatedBrowserProviderADFSExtended.GetADFSFunctionParameters()
        {
            if (string.IsNullOrEmpty(this.uagADFSURL))
                return null;
            object[] parameters = new object[2];
            parameters[0] = this.uagADFSURL.TrimEnd(new char[] { '/' }) + "/adfs/ls/";
            parameters[1] = 100;
            return parameters;
        }
        #endregion

        #region "Properties"

        public int CrmServiceTimeOut
        {
            get
            {
                return crmServiceTimeOut;
            }
            set
            {
                crmServiceTimeOut = value;
            }
        }

        /// <summary>
        /// Clones this object
        /// </summary>
        /// <returns></returns>
        public InitParameters Clone()
        {
            // Copies values through the public setters, so their side effects apply: the
            // certificate path setter can throw FileNotFoundException if the file has since
            // disappeared, which is why HttpsConnection is copied after it. Fields not listed
            // here, such as the ADAL stamps, ActiveProfile, GraphTenantId and UseLocalDiscovery,
            // start at their constructor defaults in the clone.
            InitParameters result = new InitParameters();
            result.CrmServerName = this.crmServerName;
            result.CrmServiceTimeOut = this.CrmServiceTimeOut;
            result.HttpsCertificatePath = this.HttpsCertificatePath;
            result.HttpsConnection = this.HttpsConnection;
            result.UserName = this.UserName;
            // The UserPassword getter returns the bjy form, which is passed through bkb before the
            // setter, and the setter then tries bkb again.
            result.UserPassword = this.UserPassword.bkb();
            result.UserDomain = this.UserDomain;

            result.ServerPort = this.ServerPort;
            result.RetryOnConnectionFailed = this.RetryOnConnectionFailed;
            result.OrganisationName = this.OrganisationName;
            result.OrganisationFriendlyName = this.OrganisationFriendlyName;

            result.DiscoveryMetabaseServiceUrl = this.discoveryMetabaseServiceUrl;
            result.DiscoveryWebServiceUrl = this.discoveryCrmServiceUrl;
            result.CrmConnectionType = this.CrmConnectionType;
            result.TimeOut = TimeOut;
            result.CrmDiscoveryName = this.crmDiscoveryName;
            result.HttpsDiscovery = this.HttpsDiscovery;

            result.UseWebProxy = this.UseWebProxy;
            result.SkipCrmOrganisationsMethod = this.SkipCrmOrganisationsMethod;
            result.IsMSO365 = this.IsMSO365;
            result.ShowErrorDialog = ShowErrorDialog;
            result.SDKLevel = this.SDKLevel;

            result.ProxyUserName = this.ProxyUserName;
            result.ProxyUserPassword = this.ProxyUserPassword.bkb();
            result.ProxyUserDomain = this.ProxyUserDomain;
            result.ProxyIntegratedSecurity = this.ProxyIntegratedSecurity;
            result.ProxyURL = this.ProxyURL;
            result.ProxyWPAC = this.ProxyWPAC;
            result.DisableDefaultProxy = this.DisableDefaultProxy;
            result.UAGADFSUrl = this.UAGADFSUrl;
            result.DomainSpoofing = this.DomainSpoofing;
            result.NLB = this.NLB;
            result.NLBEndPointUrl = this.NLBEndPointUrl;
            result.Server2ServerEnabled = this.Server2ServerEnabled;
            result.Server2ServerConnection = this.Server2ServerConnection;
            result.Server2ServerConnectionDisco = this.Server2ServerConnectionDisco;
            result.Server2ServerSharepointEnabled = this.Server2ServerSharepointEnabled;
            result.Server2ServerSharepointConnection = this.Server2ServerSharepointConnection;
            result.CustomClientId = this.CustomClientId;
            result.CustomClientSecret = this.CustomClientSecret;
            result.Version = this.Version;

            // The clone's dictionary starts empty, so Add cannot meet a duplicate key, and later
            // edits to either dictionary do not affect the other.
            foreach (KeyValuePair<string, string> p in this.CustomServiceStrings)
            {
                result.CustomServiceStrings.Add(p.Key, p.Value);
            }

            return result;
        }

        /// <summary>
        /// Builds a multi-line text dump where each item sits in its own try, so a null property
        /// drops only that line; passwords appear only as asterisks, and only when set.
        /// </summary>
        public override string ToString()
        {
            string toString;
            try
            {
                toString = string.Empty;

                try
                {
                    toString = toString + "Profile used = " + this.ActiveProfile + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    toString = toString + "CRM Server name = " + this.CrmServerName.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                bool boolValue;
                int intValue;

                try
                {
                    boolValue = this.IsMSO365;
                    toString = toString + "IsMSO365 = " + boolValue.ToString() + System.Environment.NewLine;
                }
                catch
                { }
                try
                {
                    boolValue = this.ShowErrorDialog;
                    toString = toString + "Show Error Dialogs = " + boolValue.ToString() + System.Environment.NewLine;
                }
                catch
                { }
                try
                {
                    intValue = this.CrmServiceTimeOut;
                    toString = toString + "CRM Service TimeOut = " + intValue.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    toString = toString + "Https Certificate Path = " + this.HttpsCertificatePath.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    boolValue = this.HttpsConnection;
                    toString = toString + "Https Connection = " + boolValue.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    boolValue = this.HttpsDiscovery;
                    toString = toString + "Https Discovery = " + boolValue.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    toString = toString + "User Name = " + this.UserName.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                if (!string.IsNullOrEmpty(this.UserPassword))
                    toString = toString + "User Password = " + "********" + System.Environment.NewLine;

                try
                {
                    toString = toString + "User Domain = " + this.UserDomain.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    toString = toString + "Proxy User Name = " + this.ProxyUserName.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                if (!string.IsNullOrEmpty(this.ProxyUserPassword))
                    toString = toString + "Proxy User Password = " + "********" + System.Environment.NewLine;

                try
                {
                    toString = toString + "Proxy User Domain = " + this.ProxyUserDomain.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    toString = toString + "Proxy URL = " + this.ProxyURL.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    boolValue = this.ProxyWPAC;
                    toString = toString + "Proxy WPAC = " + boolValue.ToString() + System.Environment.NewLine;
                }
                catch
                { }
                try
                {
                    boolValue = this.DisableDefaultProxy;
                    toString = toString + "Disable Default Proxy = " + boolValue.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    toString = toString + "UAG ADFS URL = " + this.UAGADFSUrl?.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    toString = toString + "Header Domain Name = " + this.DomainSpoofing?.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    boolValue = this.ProxyIntegratedSecurity;
                    toString = toString + "Proxy Integrated Security = " + boolValue.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    boolValue = this.UseWebProxy;
                    toString = toString + "Use Web Proxy = " + boolValue.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    intValue = this.ServerPort;
                    toString = toString + "Server Port = " + intValue.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    boolValue = this.RetryOnConnectionFailed;
                    toString = toString + "Retry On Connection Failed = " + boolValue.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    toString = toString + "Organisation Name = " + this.OrganisationName.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    toString = toString + "Discovery Metabase Service URL = " + this.DiscoveryMetabaseServiceUrl?.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    toString = toString + "Discovery Web Service URL = " + this.DiscoveryWebServiceUrl.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    toString = toString + "Crm Connection Type = " + this.CrmConnectionType.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    intValue = this.TimeOut;
                    toString = toString + "Time Out = " + intValue.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    toString = toString + "SDK Level = " + this.SDKLevel.ToString() + System.Environment.NewLine;
                }
                catch
                { }

                try
                {
                    boolValue = this.UseWebProxy;
                    toString = toString + "OnpremiseWebProxy = " + boolValue.ToString();
                }
                catch
                { }
                try
                {
                    boolValue = this.NLB;
                    toString = toString + "NLB " + boolValue.ToString();
                }
                catch
                { }
                try
                {
                    toString = toString + "NLB Endpoint =" + NLBEndPointUrl.ToString();
                }
                catch
                { }

                try
                {
                    foreach (KeyValuePair<string, string> item in this.CustomServiceStrings)
                    {
                        toString += item.Key + ":" + item.Value;
                    }
                }
                catch
                { }
            }
            catch (Exception e)
            {
                toString = "TS: Unable to print " + e.Message;
            }
            return toString;
        }

        /// <summary>
        /// Serializes every serializable field, passwords in their stored form included, to
        /// BinaryFormatter bytes encoded as Base64.
        /// </summary>
        public string SerializeAsBase64()
        {
            return SerializeAsBase64(this);
        }

        public static string SerializeAsBase64(InitParameters inSource)
        {
            using (MemoryStream str = new MemoryStream())
            {
                BinaryFormatter b = new BinaryFormatter();
                b.Serialize(str, inSource);
                return System.Convert.ToBase64String(str.ToArray());
            }
        }

        /// <summary>
        /// Invalid Base64 throws FormatException from the conversion; after deserialization a blank
        /// global discovery connection switches UseLocalDiscovery on.
        /// </summary>
        public static InitParameters DeserializeFromBase64(string inBase64Representation)
        {
            using (MemoryStream str = new MemoryStream(System.Convert.FromBase64CharArray(inBase64Representation.ToCharArray(), 0, inBase64Representation.Length)))
            {
                BinaryFormatter b = new BinaryFormatter();
                InitParameters result = (InitParameters)b.Deserialize(str);
                if (string.IsNullOrWhiteSpace(result.Server2ServerConnectionDisco))
                    result.UseLocalDiscovery = true;
                return result;
            }
        }

        /// <summary>
        /// Under pre509 the endpoint is derived from the connection type: crmStandard gives
        /// ActiveDirectory, crmHosted Federation, crmLive LiveId and any other value
        /// OnlineFederation. Any other SDK level returns the stored value, so the setter has no
        /// effect while SDKLevel is pre509.
        /// </summary>
        public AuthenticationProviderType EndpointType
        {
            get
            {
                if (this.SDKLevel == Definitions.eSDKLevel.pre509)
                {
                    if (this.CrmConnectionType == Definitions.eCrmConnectionType.crmStandard)
                        return AuthenticationProviderType.ActiveDirectory;

                    if (this.CrmConnectionType == Definitions.eCrmConnectionType.crmHosted)
                        return AuthenticationProviderType.Federation;

                    if (this.CrmConnectionType == Definitions.eCrmConnectionType.crmLive)
                        return AuthenticationProviderType.LiveId;

                    return AuthenticationProviderType.OnlineFederation;
                }
                return this._endpointType;
            }
            set
            {
                this._endpointType = value;
            }
        }

        #endregion
    }
}
