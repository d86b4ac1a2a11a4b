/*
 * Connects this service wrapper to a Dynamics CRM organization service and reads per-user settings
 * through that connection. ConnectCRMServiceWithParameters(InitParameters) is the entry point,
 * also run by ResetConnection under a lock: it aborts and clears every existing channel, stores
 * the parameters in _initParams, and picks a connect path from the hosting context and connection
 * type. The endpoint-based methods choose a service URL, get a security token for non-Active
 * Directory endpoints, and build _proxyStandard from _orgServiceManagement and
 * _securityTokenResponse. UserSettings, UserTimeZone and the currency methods go through Execute,
 * Retrieve and RetrieveMultiple, so they rely on a connection being in place. They cache their
 * results in _userSettings and _userTimeZone.
 */
using System;
using System.Linq;
using System.Xml;
using System.Net;
using System.IO;
using System.Data;
using System.Web;
using System.Runtime.InteropServices;
using System.Web.Services;
using System.ServiceModel.Channels;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk.WebServiceClient;
using Microsoft.Xrm.Sdk.Metadata;
using System.Xml.Serialization;
using System.Security.Cryptography;
using CrmDataProvider.CRMWebService;
using ALVORIA.CrmDataProvider.Interfaces;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Certificates;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.ADAL.Server2Server;
using ALVORIA.CrmDataProvider.ADAL;

namespace ALVORIA.CrmDataProvider.WebService
{
    public partial class CrmService2011 : ICrmCommunication
    {
        #region Login

        #region Connect Functions
        /// <summary>
        /// Try to Connect CRMOnPremise Without discovery Service
        /// </summary>
        /// <param name="strUrl">String url that contains server name and port and organozation parameters 
        /// </param>
        private void ConnectCRMServiceWithParameters(string strUrl)
        {
            AuthenticationCredentials authCredentials = null;
            try
            {
                // The management object is created from the URL alone. Its PolicyConfiguration
                // supplies the token service identifier that the ADFS branch below uses as
                // AppliesTo.
                _orgServiceManagement = ServiceConfigurationFactory.CreateManagement<IOrganizationService>(new Uri(strUrl));
                // Only non-Active Directory endpoint types run the token steps. For Active
                // Directory, whatever _securityTokenResponse already holds is passed to
                // GetOrganizationProxy as it is.
                if (_initParams.EndpointType != AuthenticationProviderType.ActiveDirectory)
                {
                    authCredentials = new AuthenticationCredentials();

                    if (!string.IsNullOrWhiteSpace(_initParams.UAGADFSUrl))
                    {
                        authCredentials = new AuthenticationCredentials();
                        authCredentials.AppliesTo = new Uri(_orgServiceManagement.PolicyConfiguration.SecureTokenServiceIdentifier);
                        authCredentials.HomeRealm = new Uri("https://" + this._initParams.UAGADFSUrl + "/adfs/services/trust");
                    }

                    // A user principal name takes precedence: when one is set, neither client
                    // credentials nor LiveId device credentials are attached.
                    if (!string.IsNullOrWhiteSpace(_initParams.UserPrincipalName))
                    {
                        authCredentials.UserPrincipalName = _initParams.UserPrincipalName;
                    } 
                    else
                    {
                        authCredentials.ClientCredentials = _initParams.LoginCredentials;
                        // LiveId endpoints also send the device credentials, wrapped as supporting
                        // credentials.
                        if (_initParams.EndpointType == AuthenticationProviderType.LiveId)
                        {
                            authCredentials.SupportingCredentials = new AuthenticationCredentials();
                            authCredentials.SupportingCredentials.ClientCredentials = _initParams.DeviceCredentials;
                        }
                    }
                    AuthenticationCredentials tokenCreds = _orgServiceManagement.Authenticate(authCredentials);

                    // With ADFS, the token from the first Authenticate call is passed back into a
                    // second Authenticate call, and the token it returns replaces the first one.
                    if (!string.IsNullOrWhiteSpace(_initParams.UAGADFSUrl))
                    {
                        AuthenticationCredentials newTokenCreds = _orgServiceManagement.Authenticate(new AuthenticationCredentials { SecurityTokenResponse = tokenCreds.SecurityTokenResponse });

                        SecurityTokenResponse x = null;
                        x = newTokenCreds.SecurityTokenResponse;
                        _securityTokenResponse = x;

                        tokenCreds = newTokenCreds;
                    }

                    // A token is stored only when authentication returned one; otherwise the
                    // earlier _securityTokenResponse stays in place.
                    if ((tokenCreds != null) && (tokenCreds.SecurityTokenResponse != null))
                        _securityTokenResponse = tokenCreds.SecurityTokenResponse;
                }
            }
            catch (Exception)
            {
                throw;
            }
            // Unlike ConnectCRMServiceEndPoint, this overload sets no timeout, replaces no
            // bindings and creates no service context.
            _proxyStandard = GetOrganizationProxy(_initParams, _orgServiceManagement, _securityTokenResponse);
            if (EnableProxyTypes)
            {
                _proxyStandard.EnableProxyTypes();
            }



        }


        /// <summary>
        /// Connect CRM ON Premise By Discovery Service checking Monitoring and Reading From Reg if Monitoring Service Run and Reading is going true
        /// </summary>
        /// <param name="orgDetail"></param>
        /// <param name="useSSL"></param>
        [MethodName("ConnectCrmServiceEndPointOnPremise")]
        private void ConnectCRMServiceEndPoint(OrganizationDetail orgDetail, bool useSSL)
        {
            // The URL is chosen in this order, each later step overriding the earlier: the
            // organization service endpoint, then the web application endpoint for HTTPS, then
            // either a registry override or, only when there is none, an NLB URL.
            string serverName = default(string);
            string dpProtocal = default(string);

            bool endPointSatus = default(bool);
            Microsoft.Win32.RegistryKey key = default(Microsoft.Win32.RegistryKey);

            IDebugger CrmLog = null;
            if (Debugger.DebuggingIsActive) CrmLog = Debugger.UserDebugger.StartMemberDebugging("CrmService2011.ConnectCRMServiceEndPoint");
            try
            {
                if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Information("createCRMServiceEndPoint: Create Service EndPoint To -URL=" + orgDetail.UrlName);
                if (orgDetail == null)
                {
                    if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Information("createCRMServiceEndPoint:DiscoverCRMOrganizations return NULL organizations ");
                    throw new ArgumentNullException("Organizations");
                }
                serverName = null;
                if (Debugger.DebuggingIsActive && (CrmLog != null)) CrmLog.Information("createCRMServiceEndPoint: Get Endpoint URL from Service Information ");

                // The discovered organization service endpoint is the default. The HTTPS test
                // below ignores case because of ToLower.
                string organizationEndpoint = orgDetail.Endpoints[EndpointType.OrganizationService];
                serverName = organizationEndpoint;

                if (serverName.ToLower().Contains("https://"))
                {
                    if (Debugger.DebuggingIsActive && (CrmLog != null)) CrmLog.Information("createCRMServiceEndPoint: Checking If endpoint has HTTPS to UseSSL");

                    // When the endpoint is HTTPS but no web application endpoint is listed, the
                    // discovered endpoint is kept.
                    if (orgDetail.Endpoints.ContainsKey(EndpointType.WebApplication))
                    {
                        // Only the trailing slash of the web application URL is dropped before
                        // the service path is added, so its host and path stay whole.
                        string newUrl = orgDetail.Endpoints[EndpointType.WebApplication].TrimEnd('/') + "/XRMServices/2011/Organization.svc";
                        // Example: a web application URL ending in /org/ gives a URL ending in
                        // /org/XRMServices/2011/Organization.svc.
                        serverName = newUrl;
                    }
                }

                if (Debugger.DebuggingIsActive && (CrmLog != null)) CrmLog.Information("createCRMServiceEndPoint: Retuened URL Is :" + serverName);

                try
                {
                    if (Debugger.DebuggingIsActive && (CrmLog != null)) CrmLog.Information("createCRMServiceEndPoint: Calling Read DPApps from Registry .. ");

                    // endPointSatus records whether the registry supplied an override. It decides
                    // whether the NLB branch runs.
                    endPointSatus = false;
                    try
                    {
                        if (Debugger.DebuggingIsActive && (CrmLog != null)) CrmLog.Information("createCRMServiceEndPoint: Open Registry Key " + DPRegistryController.ApplicationRegistryRoot);
                        // The key is opened read-only under HKEY_LOCAL_MACHINE. A missing key, an
                        // empty value or any read error (dropped by the empty catch) all mean no
                        // override.
                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(DPRegistryController.ApplicationRegistryRoot, false);
                        if (key != null)
                        {
                            // A non-empty Protocal value replaces the whole URL, not only its
                            // scheme.
                            dpProtocal = key.GetValue("Protocal", string.Empty).ToString();
                            if (!string.IsNullOrEmpty(dpProtocal))
                            {
                                if (Debugger.DebuggingIsActive && (CrmLog != null)) CrmLog.Information("createCRMServiceEndPoint: DpProtocal value returned =" + dpProtocal);
                                endPointSatus = true;
                                serverName = dpProtocal;
                            }
                        }
                    }
                    catch
                    {
                    }

                    if (!endPointSatus)
                    {
                        // NLB settings are used only when NLB is enabled in the parameters.
                        if (this._initParams.NLB)
                        {
                            if (Debugger.DebuggingIsActive && (CrmLog != null)) CrmLog.Information("createCRMServiceEndPoint: Calling CRM Monitoring Service Reading From Registry ..");
                            string readEndPointNLB = this._initParams.NLBEndPointUrl;

                            // A configured NLB endpoint URL replaces the URL outright.
                            if (!string.IsNullOrEmpty(readEndPointNLB))
                            {
                                if (Debugger.DebuggingIsActive && (CrmLog != null)) CrmLog.Information("createCRMServiceEndPoint: Reading NLB Url From Registry");
                                serverName = readEndPointNLB;
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && (CrmLog != null)) CrmLog.Information("createCRMServiceEndPoint: Reading NLB Url From Gloabl Registry Key");
                                // Otherwise the path of the URL chosen so far is appended to
                                // AccessibleCrmServerNameIgnoreVolatile. For a path of
                                // /org/XRMServices/2011/Organization.svc, that server value is
                                // followed directly by this path. If the Uri cannot be parsed, the
                                // outer catch swallows the error and serverName is left unchanged.
                                Uri SameServerEndPointURI = new Uri(serverName);
                                serverName = _initParams.AccessibleCrmServerNameIgnoreVolatile + SameServerEndPointURI.AbsolutePath;
                            }

                        }
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive && (CrmLog != null)) CrmLog.Information("createCRMServiceEndPoint: Monitoring Service Havent retuen any EndPoing in Registry .. Resulting Value ");
                    }



                }
                catch
                {

                }
                if (Debugger.DebuggingIsActive && (CrmLog != null)) CrmLog.Information("createCRMServiceEndPoint: Build Organization URL= " + serverName);

                AuthenticationCredentials authCredentials = null;
                try
                {
                    // From here on, a failure is not swallowed. It reaches the caller after the
                    // finally block stops debugging.
                    _orgServiceManagement = ServiceConfigurationFactory.CreateManagement<IOrganizationService>(new Uri(serverName));

                    // Active Directory endpoints get no token step; the proxy is built without a
                    // security token and _securityTokenResponse keeps its earlier value.
                    if (_initParams.EndpointType != AuthenticationProviderType.ActiveDirectory)
                    {
                        // The credentials follow the same rules as the string-URL overload: an
                        // ADFS realm when a host is set, then either the UPN or client
                        // credentials, plus device credentials for LiveId.
                        authCredentials = new AuthenticationCredentials();
                        if (!string.IsNullOrWhiteSpace(_initParams.UAGADFSUrl))
                        {
                            authCredentials = new AuthenticationCredentials();
                            authCredentials.AppliesTo = new Uri(_orgServiceManagement.PolicyConfiguration.SecureTokenServiceIdentifier);
                            authCredentials.HomeRealm = new Uri("https://" + this._initParams.UAGADFSUrl + "/adfs/services/trust");
                        }
                        if (!string.IsNullOrWhiteSpace(_initParams.UserPrincipalName))
                        {
                            authCredentials.UserPrincipalName = _initParams.UserPrincipalName;
                        }
                        else
                        {
                            authCredentials.ClientCredentials = _initParams.LoginCredentials;
                            if (_initParams.EndpointType == AuthenticationProviderType.LiveId)
                            {
                                authCredentials.SupportingCredentials = new AuthenticationCredentials();
                                authCredentials.SupportingCredentials.ClientCredentials = _initParams.DeviceCredentials;
                            }
                        }

                        AuthenticationCredentials tokenCreds = _orgServiceManagement.Authenticate(authCredentials);

                        if (!string.IsNullOrWhiteSpace(_initParams.UAGADFSUrl))
                        {
                            // This is the same two-step ADFS token exchange as in the string-URL
                            // overload.
                            AuthenticationCredentials newTokenCreds = _orgServiceManagement.Authenticate(new AuthenticationCredentials { SecurityTokenResponse = tokenCreds.SecurityTokenResponse });

                            SecurityTokenResponse x = null;
                            x = newTokenCreds.SecurityTokenResponse;
                            _securityTokenResponse = x;

                            tokenCreds = newTokenCreds;
                        }

                        if ((tokenCreds != null) && (tokenCreds.SecurityTokenResponse != null))
                            _securityTokenResponse = tokenCreds.SecurityTokenResponse;
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }

                _proxyStandard = GetOrganizationProxy(_initParams, _orgServiceManagement, _securityTokenResponse);
                if (EnableProxyTypes)
                {
                    _proxyStandard.EnableProxyTypes();
                }

                // TimeOutAsMinutes becomes the proxy timeout. For example, 5 gives 00:05:00, and 0
                // gives a zero TimeSpan.
                _proxyStandard.Timeout = new System.TimeSpan(0, _initParams.TimeOutAsMinutes, 0);

                // Each endpoint first gets the proxy timeout on its existing binding. That binding
                // is then replaced by a CustomBinding built from it, so the size limits below can
                // be set on the replacement.
                foreach (var serviceEndpoint in _proxyStandard.ServiceConfiguration.ServiceEndpoints.Values)
                {
                    serviceEndpoint.Binding.CloseTimeout = _proxyStandard.Timeout;
                    serviceEndpoint.Binding.OpenTimeout = _proxyStandard.Timeout;
                    serviceEndpoint.Binding.ReceiveTimeout = _proxyStandard.Timeout;
                    serviceEndpoint.Binding.SendTimeout = _proxyStandard.Timeout;

                    var newBinding = new CustomBinding(serviceEndpoint.Binding);
                    serviceEndpoint.Binding = newBinding;
                    // The same 100 MB (100 × 1024 × 1024 = 104,857,600 bytes) is passed twice,
                    // once as a long and once as an int.
                    newBinding.SetMaxBufferSizeRecursive(100L * 1024 * 1024);
                    newBinding.SetMaxBufferSizeRecursive(100 * 1024 * 1024);

                    // String content is capped at the same 104,857,600 bytes, while array length
                    // and bytes per read are raised to int.MaxValue.
                    newBinding.GetReaderQuotas().MaxStringContentLength = 104857600;
                    newBinding.GetReaderQuotas().MaxArrayLength = int.MaxValue;
                    newBinding.GetReaderQuotas().MaxBytesPerRead = int.MaxValue;

                    // The four timeouts are set again on the replacement binding, so it carries
                    // the proxy timeout whatever the copy took over.
                    newBinding.CloseTimeout = _proxyStandard.Timeout;
                    newBinding.OpenTimeout = _proxyStandard.Timeout;
                    newBinding.ReceiveTimeout = _proxyStandard.Timeout;
                    newBinding.SendTimeout = _proxyStandard.Timeout;


                }

                // The context is created only after the bindings are replaced, and it wraps the
                // same _proxyStandard.
                _serviceContext = new OrganizationServiceContext(_proxyStandard);

                if (_initParams.ImpersonateCaller)
                {
                    // With caller impersonation, _currentUserId takes the CallerId of the proxy
                    // that CreateProxyInstance returns.
                    _currentUserId = CreateProxyInstance().CallerId;
                }

                if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Information("createCRMServiceEndPoint: Connect Success..");
            }
            finally
            {
                if (Debugger.DebuggingIsActive && (CrmLog != null)) CrmLog.StopMemberDebugging();
            }

        }

        /// <summary>
        /// Close all Web Service Connection
        /// </summary>
        private void closeWebServiceConnection()
        {
            IDebugger CrmLog = null;
            if (Debugger.DebuggingIsActive) CrmLog = Debugger.UserDebugger.StartMemberDebugging("CrmService2011.closeWebServiceConnection");
            try
            {
                // Each channel is aborted inside its own try. A failure on one is logged, and the
                // other channels are still aborted.
                if (_proxyStandard != null)
                {
                    try
                    {
                        _proxyStandard.ServiceChannel.Abort();
                    }
                    catch (System.Exception ie)
                    {
                        if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Error("Close Connection \"_proxyStandard.ServiceChannel.Abort():\"", ie);
                    }
                }
                if (_orgServiceProxy != null)
                {
                    try
                    {
                        // _orgServiceProxy is cast to AdalCore, and its WCF proxy is aborted only
                        // when it is not already Closed. A failed cast is caught and logged like
                        // any abort error.
                        if (((AdalCore)_orgServiceProxy).Proxy.State != System.ServiceModel.CommunicationState.Closed)
                            ((AdalCore)_orgServiceProxy).Proxy.Abort();
                    }
                    catch (System.Exception ie)
                    {
                        if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Error("Close Connection \"((AdalCore)_service).Proxy.Abort():\"", ie);
                    }
                }
                if (_discoveryProxy != null)
                {
                    try
                    {
                        _discoveryProxy.ServiceChannel.Abort();
                    }
                    catch (System.Exception e)
                    {
                        if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Error("Close Connection \"discoveryServiceProxy.ServiceChannel.Abort():\"", e);
                    }
                }
                if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Information("CloseWebServiceConnection: Successfull");

                // After the aborts, the ADAL state is reset and every connection field, the linked
                // organization and the cached user settings are cleared, so the next connect
                // starts from nothing. _userTimeZone and _currentUserId are not cleared and
                // survive a reconnect.
                _adal?.Reset();

                _organizationProxy = null;
                _proxyStandard = null; _orgServiceProxy = null; _serviceContext = null; _orgServiceManagement = null; _securityTokenResponse = null; _discoveryProxy = null; discoServiceManagement = null;
                linkedOrganization = null;
                _userSettings = null;
                _adal = null;
            }
            catch (System.Web.Services.Protocols.SoapException certex)
            {
                // Only SoapException is caught here. It is recorded in the error fields and passed
                // to f_Error, while any other exception reaches the caller.
                Debugger.UserDebugger.LastException = certex;
                _errorOccured = true;
                _errorMessage = certex.Message;
                f_Error(certex, string.Empty, string.Empty, string.Empty);

            }
            finally
            {
                if (Debugger.DebuggingIsActive) CrmLog.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Reset Router to intili new connection from Scrash
        /// </summary>
        public void ResetConnection()
        {

            // The lock keeps concurrent ResetConnection calls from tearing down and rebuilding the
            // channels at the same time. _initParams is typed InitParameters, so the overload
            // below runs, not the string-URL one.
            lock (channelConstructorLock)
            {

                ConnectCRMServiceWithParameters(_initParams);

            }

        }

        /// <summary>
        /// Connect CRM On Premise by Setup Parameters
        /// </summary>
        /// <param name="organizationServiceParameter"></param>
        [MethodName("CreateCommToMSCRM3")]
        private void ConnectCRMServiceWithParameters(InitParameters organizationServiceParameter)
        {
            IDebugger CrmLog = null;
            if (Debugger.DebuggingIsActive) CrmLog = Debugger.UserDebugger.StartMemberDebugging("CrmService2011.ConnectCRMServiceWithParameters");
            try
            {

                try
                {
                    // Existing channels are closed first and any error is ignored. This runs
                    // before the null check, so even a null argument drops the current connection.
                    closeWebServiceConnection();
                }
                catch { }

                if (organizationServiceParameter == null)
                    throw new System.ArgumentNullException("organizationServiceParameter cannot be null");
                // ConnectionSuccess stays false unless every step below completes; a SOAP failure
                // is recorded in _errorOccured/_errorMessage and is not rethrown.
                organizationServiceParameter.ConnectionSuccess = false;
                _organizationProxy = null;
                // The parameters are stored before any connect method runs, because the connect
                // code reads _initParams rather than the argument.
                this._initParams = organizationServiceParameter;
                if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Information("ServerPort=" + _initParams.ServerPort);

                // _isCrmOffline comes from a static member of InitParameters, not from the
                // instance passed in.
                _isCrmOffline = InitParameters.IsCrmOffline;

                if ((Debugger.DebuggingIsActive) && (CrmLog != null))
                {
                    CrmLog.Information("isOffline");
                    CrmLog.Information("Is CRM Offline");
                }

                // A non-empty certificate path is handed to CertificateManager before any
                // connection attempt.
                if (_initParams.HttpsCertificatePath != null && _initParams.HttpsCertificatePath != string.Empty)
                    CertificateManager.AddCertificate(_initParams.HttpsCertificatePath);

                if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Information("CreateCommToMSCRM: Start Creating CRM Connection");

                // Inside an HTTP request without ForceClientConnection, the connection type
                // chooses the path: crmHosted uses ConnectCrmServerToServer, and every other type
                // except crmLive uses ConnectCrm. Outside a request, or when a client connection
                // is forced, ConnectCrm is always used.
                if ((HttpContext.Current != null) && (!organizationServiceParameter.ForceClientConnection))
                {
                    if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Information("CreateCommToMSCRM: Try to Connect from local host");
                    if (this._initParams.CrmConnectionType == ALVORIA.CrmDataProvider.Helper.Definitions.eCrmConnectionType.crmHosted)
                    {
                        if ((Debugger.DebuggingIsActive) && (CrmLog != null))
                        {
                            CrmLog.Information("CreateCommToMSCRM: this is CRM Online Environment");
                        }
                        this.ConnectCrmServerToServer();
                    }
                    else if (this._initParams.CrmConnectionType == ALVORIA.CrmDataProvider.Helper.Definitions.eCrmConnectionType.crmLive)
                    {
                        // For crmLive, the user name "impersonate" switches on server-to-server
                        // and uses ConnectCrm. Any other user name goes through
                        // ConnectCrmAzureToOnline.
                        if (_initParams.UserName == "impersonate")
                        {
                            this._initParams.Server2ServerEnabled = true;
                            ConnectCrm(organizationServiceParameter.EnableEndPointFailover);
                        }
                        else
                        {
                            if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Information("CreateCommToMSCRM: this is CRM OnPremise Environment");
                            ConnectCrmAzureToOnline();
                        }
                    }
                    else
                    {
                        if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Information("CreateCommToMSCRM: Admin has Choose IIS Server To Server Connection");
                        ConnectCrm(organizationServiceParameter.EnableEndPointFailover);
                    }
                }
                else
                {
                    if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Information("CreateCommToMSCRM: isCrmOffline= False,Ignoring IIS Server To Server Connection");
                    ConnectCrm(organizationServiceParameter.EnableEndPointFailover);
                }

                if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Information("CreateCommToMSCRM: Create Connection is Success..");
                // This is reached only when the chosen connect method returned without throwing.
                organizationServiceParameter.ConnectionSuccess = true;
            }
            catch (System.Web.Services.Protocols.SoapException certex)
            {
                // A SoapException is recorded rather than rethrown, which leaves ConnectionSuccess
                // false. Other exceptions propagate after the finally block.
                Debugger.UserDebugger.LastException = certex;
                _errorOccured = true;
                _errorMessage = certex.Message;
                f_Error(certex, string.Empty, string.Empty, string.Empty);
            }
            finally
            {
                if (Debugger.DebuggingIsActive) CrmLog.StopMemberDebugging();
            }
        }

        public int ReadLCID()
        {
            // Returns the linked organization's language code. When that code is null, Value
            // throws and the catch returns 0x409 (1033 decimal). The same fallback applies if
            // reading LinkedOrganization itself fails.
            System.Nullable<int> LangCode = null;
            int LCID = default(int);
            System.Exception ex = default(System.Exception);
            try
            {
                System.Nullable<int> x = LinkedOrganization.LanguageCode;
                LangCode = x;
                int xx = LangCode.Value;

                LCID = xx;
            }
            catch (System.Exception e)
            {
                ex = e;
                Debugger.UserDebugger.LastException = ex;
                return 0x409;
            }
            return LCID;
        }
        #endregion
        /// <summary>
        /// Read User Settings inge order to recognize the user timezone Code
        /// </summary>
        /// <returns>if this method set System Nullable UserSettings record as result of Query</returns>
        public UserSettings UserSettings
        {
            get
            {
                IDebugger CrmLog = null;
                if (Debugger.DebuggingIsActive) CrmLog = Debugger.UserDebugger.StartMemberDebugging("CrmService2011.UserSettings");
                try
                {
                    // The settings are read once and cached in _userSettings. A failed or empty read leaves
                    // _userSettings null, so the next access tries again; errors are only logged, and null
                    // is returned.
                    if (_userSettings == null)
                    {
                        if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Information("CrmService2011.UserTimeZone: Read UserSettings");
                        // All columns are requested for the user that GetCurrentCrmUser returns.
                        RetrieveUserSettingsSystemUserRequest retrieveUserSettingsSystemUserRequest = new RetrieveUserSettingsSystemUserRequest
                        {
                            ColumnSet = new ColumnSet(true),
                            EntityId = this.GetCurrentCrmUser().UserId
                        };
                        if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Information("CrmService2011.UserTimeZone: UserId=" + this.GetCurrentCrmUser().UserId);
                        RetrieveUserSettingsSystemUserResponse retrieveUserSettingsSystemUserResponse = (RetrieveUserSettingsSystemUserResponse)this.Execute(retrieveUserSettingsSystemUserRequest);
                        if ((retrieveUserSettingsSystemUserResponse == null) || (retrieveUserSettingsSystemUserResponse.Entity == null))
                        {
                            if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Information("CrmService2011.UserTimeZone: return null UserSettings!?");

                        }
                        else
                        {
                            // The direct cast succeeds only when the returned entity is already a
                            // UserSettings instance. Otherwise the InvalidCastException is logged
                            // by the catch and null is returned.
                            _userSettings = (UserSettings)retrieveUserSettingsSystemUserResponse.Entity;
                        }


                    }
                }
                catch (System.Exception ex)
                {
                    if ((Debugger.DebuggingIsActive) && (CrmLog != null)) CrmLog.Error("CrmService2011.UserTimeZone: Failed!", ex);
                }
                finally
                {
                    if (Debugger.DebuggingIsActive && (CrmLog != null)) CrmLog.StopMemberDebugging();
                }
                return _userSettings;
            }
            set
            {
                // Assigning replaces the cache. Assigning null makes the next get read the
                // settings from CRM again.
                _userSettings = value;
            }

        }

        public TimeZoneInfo UserTimeZone
        {
            get
            {
                if (_userTimeZone == null)
                {
                    // 110 is the fallback code used when no settings, or no TimeZoneCode in them,
                    // are available.
                    int timeZoneCode = 110;

                    // This reads the UserSettings property, so it may trigger the settings query.
                    // Once the property returns non-null, _userSettings holds the same object,
                    // which is why the field can be read next.
                    if (UserSettings != null)
                        if (UserSettings.TimeZoneCode != null)
                            timeZoneCode = _userSettings.TimeZoneCode.Value;

                    // The query reads only the standardname column of the timezonedefinition rows
                    // whose timezonecode matches.
                    QueryExpression qeTimeZoneDefinition = new QueryExpression();
                    qeTimeZoneDefinition.EntityName = "timezonedefinition";
                    qeTimeZoneDefinition.ColumnSet = new ColumnSet("standardname");
                    qeTimeZoneDefinition.Criteria.AddCondition("timezonecode", ConditionOperator.Equal, timeZoneCode);
                    // First() throws if no timezonedefinition matches, and FindSystemTimeZoneById
                    // throws if StandardName is not a Windows zone id. The result is cached in _userTimeZone
                    // only on success.
                    _userTimeZone =
                        TimeZoneInfo.FindSystemTimeZoneById(this.RetrieveMultiple(qeTimeZoneDefinition).Entities.First().
                                ToEntity<TimeZoneDefinition>().StandardName);
                }
                return _userTimeZone;
            }
        }

        /// <summary>
        /// Read UserSettings in order to get TransactionCurrencyId Coller
        /// </summary>
        /// <returns>getting TransactionCurrency Columns Cloection</returns>
        public TransactionCurrency ReadTransactionCurrency()
        {
            UserSettings userSetting = this.UserSettings;

            // Without user settings or a currency in them, the organization's base currency is read,
            // as SetTransactionCurrency does.
            if (userSetting == null || userSetting.TransactionCurrencyId == null)
                return this.ReadTransactionCurrency(this.LinkedOrganization.BaseCurrencyId.Id);
            // Both paths go through the Guid overload, so a failed retrieve returns null instead
            // of throwing.
            return this.ReadTransactionCurrency(userSetting.TransactionCurrencyId.Id);
        }

        /// <summary>
        /// Read TransactionCurrency  Per Guid in Currency entity in CRM
        /// </summary>
        /// <param name="transactioncurrencyID">transactioncurrency Guid in CRM</param>
        /// <returns>Trun Trasaction Record as TransactionCurrency Type</returns>
        public TransactionCurrency ReadTransactionCurrency(Guid transactioncurrencyID)
        {
            TransactionCurrency TransactionCurrency = default(TransactionCurrency);
            System.Exception ex = default(System.Exception);
            try
            {
                // All columns are retrieved and the entity is cast to TransactionCurrency. Any
                // failed retrieve or cast is stored as LastException, and null is returned.
                TransactionCurrency de = (TransactionCurrency)this.Retrieve("transactioncurrency", transactioncurrencyID, new ColumnSet(true));
                TransactionCurrency = de;
            }
            catch (System.Exception e)
            {
                ex = e;
                Debugger.UserDebugger.LastException = ex;
                return null;
            }
            return TransactionCurrency;
        }

        /// <summary>
        /// Set SettransactionCurrency Usersettings 
        /// </summary>
        public void SetTransactionCurrency()
        {
            // Writes back the currency the user's settings already name, or the organization's
            // base currency when they name none. Both go through the Guid overload, which clears
            // the cached settings.
            if (this.UserSettings.TransactionCurrencyId != null)
            {
                this.SetTransactionCurrency(this.UserSettings.TransactionCurrencyId.Id);
            }
            else
            {
                this.SetTransactionCurrency(this.LinkedOrganization.BaseCurrencyId.Id);
            }
        }

        /// <summary>
        /// Makes the currency the transaction currency of the current user: it is saved in the
        /// user's settings in CRM, so it stays in effect for later calls.
        /// </summary>
        public void SetTransactionCurrency(Guid inTransactionCurrencyId)
        {
            // Only the transactioncurrencyid attribute is set, so the update carries just that one
            // setting.
            Microsoft.Xrm.Sdk.Entity settings = new Microsoft.Xrm.Sdk.Entity("usersettings");
            settings["transactioncurrencyid"] = new EntityReference("transactioncurrency", inTransactionCurrencyId);
            this.Execute(new UpdateUserSettingsSystemUserRequest { UserId = this.GetCurrentCrmUser().UserId, Settings = settings });
            // The cache is cleared only after Execute returns, so the next UserSettings read
            // fetches the new currency. If the update throws, the old cache stays.
            _userSettings = null;
        }
        #endregion

        #region Utilty Methods

        /// <summary>
        /// Returned the InitializationsParameters as a? organisation Current Parameter? model
        /// </summary>
        /// <returns></returns>
        public InitParameters GetInitializationParameters()
        {
            // Returns the parameters stored by the last call to the InitParameters connect
            // overload. That is the same object whose ConnectionSuccess the call set.
            return _initParams;
        }



        /// <summary>
        /// Seriallize an entiy Metadata is external file System Xml
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="md"></param>
        /// <returns></returns>
        public bool SerializeMetadata(Object writer, EntityMetadata md)
        {
            Boolean result_serializeMetadata = default(Boolean);
            Exception ie = default(Exception);
            try
            {
                // The serializer is built for the runtime type of md, so a subclass is written
                // with its own members. A null md throws here.
                XmlSerializer xmlSerializer = new XmlSerializer((md).GetType());
                // writer must be a StreamWriter. It is flushed and closed, so the caller cannot
                // write to it afterwards.
                xmlSerializer.Serialize((StreamWriter)writer, md);
                ((StreamWriter)writer).Flush();
                ((StreamWriter)writer).Close();
                // The method either returns true or throws; it never returns false.
                Boolean hold_result = true;
                result_serializeMetadata = hold_result;
            }
            catch (Exception ex)
            {
                ie = ex;
                Debugger.UserDebugger.LastException = ie;
                // Any failure, including a writer of the wrong type, is rethrown as a plain
                // Exception. It carries the original message and the original's inner exception,
                // not the original exception itself.
                throw new Exception(ie.Message, ie.InnerException);
            }
            return result_serializeMetadata;
        }


        #endregion
    }
}
