/*
 * Holds the server-to-server sign-in part of CrmService2011, plus a helper that asks a discovery
 * service for its organizations and retries once. ConnectCrmServerToServer reads the IFD user name
 * and password from the registry and gets a token from the discovery endpoint. It then
 * authenticates against the organization endpoint and stores the management object, token and
 * organization proxy in instance fields that the rest of the class uses. Last, it runs a WhoAmI
 * request and sets CallerId to CrmUser.UserId. Both methods log through an optional per-member
 * debugger and, unless Debugger.ThrowOnException is set, end without throwing.
 */
using System;
using ALVORIA.CrmDataProvider.Helper;
using System.Web;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Discovery;
using System.Net;
using System.ServiceModel.Description;
using Microsoft.IdentityModel.Claims;
using Discovery = Microsoft.Xrm.Sdk.Discovery;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using ALVORIA.CrmDataProvider.Interfaces;
using Microsoft.Crm.Sdk.Messages;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System.Security.Principal;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;

namespace ALVORIA.CrmDataProvider.WebService
{
    public partial class CrmService2011 : ALVORIA.CrmDataProvider.Interfaces.ICrmCommunication
    {
        [MethodName("DiscoverOrganizations")]
        private static OrganizationDetailCollection DiscoverOrganizations(
            IDiscoveryService service)
        {
            // Stays null unless one of the two Execute calls succeeds, so callers can get null
            // back instead of an exception.
            OrganizationDetailCollection result = null;
            // The debugger exists only while debugging is active, so every log call below checks
            // both the flag and null before using it.
            var debugger = Debugger.DebuggingIsActive ? Debugger.UserDebugger.StartMemberDebugging("static private void", null) : null;
            try
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("static private void   DiscoverOrganizations\t");
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("static private void \t \t \t \t      Requesting organization list...\t");
                // The same request object is sent again on the retry below, so both attempts ask
                // for the same thing.
                RetrieveOrganizationsRequest orgRequest = new RetrieveOrganizationsRequest();
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("static private void\t");
                RetrieveOrganizationsResponse orgResponse;
                try
                {
                    // A failure here does not leave the method. It is handled by the catch below,
                    // which makes exactly one more attempt.
                    orgResponse = (RetrieveOrganizationsResponse)service.Execute(orgRequest);
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("static private void \t \t \t       _DISCOVERORGANIZATIONS: Retrieved Org Details: " +
                        orgResponse.Details.Count);
                    // Details is the collection of organizations the discovery service returned.
                    // It is passed back as is, without copying or filtering.
                    result = orgResponse.Details;
                }
                catch (Exception requestEx)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Error("static private void  _DISCOVERORGANIZATIONS:" +
                        requestEx.Message);
                    // This failure goes to Trace as well as to the debugger, so it is recorded
                    // even when debugging is off.
                    Trace.WriteLine("static private void  _DISCOVERORGANIZATIONS:" + requestEx.Message);
                    try
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Error("static private void  _DISCOVERORGANIZATIONS:Reture Org Again");
                        Trace.WriteLine("static private void  _DISCOVERORGANIZATIONS:Reture Org Again");
                        try
                        {
                            // Any exception from ClearDeviceFile is discarded, so a problem here
                            // never stops the second attempt.
                            DeviceIdManager.ClearDeviceFile(null);
                        }
                        catch 
                        {
                        }
                        // This is the second and last attempt. If it throws too, the catch below
                        // logs the error and rethrows it.
                        result = ((RetrieveOrganizationsResponse)service.Execute(orgRequest)).Details;

                    }
                    catch (Exception retryEx)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Error("static private void  _DISCOVERORGANIZATIONS:" +
                            retryEx.Message);
                        Trace.WriteLine("static private void  _DISCOVERORGANIZATIONS:" + retryEx.Message);
                        // Only the first inner exception is written here. The outer catch walks
                        // the whole chain, but only when debugging is active.
                        if (retryEx.InnerException != null)
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Error("static private void  inner exception:" +
                                retryEx.InnerException.Message);
                            Trace.WriteLine("static private void  inner exception:" + retryEx.InnerException.Message);
                        }
                        // Rethrows to the outer catch of this method. That catch decides whether
                        // the caller sees the exception or gets null.
                        throw;
                    }
                }
            }
            catch (Exception exc)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(exc);
                    for (Exception ie = exc.InnerException;
                        ie != null; ie = ie.InnerException)
                        debugger.InnerError(ie);
                }
                // Unlike the logging above, this runs whenever a debugger instance exists, so
                // LastException holds the final failure even though no Information or Error line
                // was written for it.
                if (debugger != null)
                    debugger.LastException = exc;
                // With ThrowOnException off, the exception stops here and the method returns null.
                // Callers must handle a null collection.
                if (Debugger.ThrowOnException) throw exc;
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("static private void  Continue with out Org Details");
                return null;
            }
            finally
            {
                // Runs on every exit path, including the returns inside try and catch, so member
                // debugging is always closed once it has started.
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.StopMemberDebugging();
            }
            // Reached only when the try block finishes without an exception. The result then comes
            // from either the first or the second Execute.
            return result;
        }

        /// <summary>
        /// Signs in to the discovery and organization endpoints with the IFD credentials stored in
        /// the registry, builds the organization proxy in _proxyStandard, then sets CallerId to
        /// CrmUser.UserId. Any failure is swallowed unless Debugger.ThrowOnException is set, which
        /// can leave the instance without a connection.
        /// </summary>
        [MethodName("ConnectCrmServerToServer")]
        public void ConnectCrmServerToServer()
        {
            // The debugger is created only while debugging is active. The same instance is handed
            // to CrmService2011Handler before the WhoAmI call further down.
            var debugger = Debugger.DebuggingIsActive ? Debugger.UserDebugger.StartMemberDebugging("public void", null) : null;
            try
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("public void   ConnectCrmServerToServer\t");
                // Set before any network call, so the flag stays true even if the connection
                // attempt below fails.
                _initParams.IsIFDConnected = true;
                // The discovery endpoint is built from CrmDiscoveryName with any trailing slashes
                // removed. For example, a name ending in '/' becomes that name without the slash
                // plus '/web?SDKClientVersion=7.0.1.0071'.
                Uri discoveryUri = new Uri(_initParams.CrmDiscoveryName.TrimEnd(new[] { '/' }) +
                    "/web?SDKClientVersion=7.0.1.0071");
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("public void   \t \t  Get the discovery webservice for a specific Org");
                // Stays empty unless the session holds a URL. An empty value leaves
                // _initParams.DiscoveryWebServiceUrl unchanged.
                var DiscoWeSe = string.Empty;
                try
                {
                    // A URL stored in the session overrides _initParams.DiscoveryWebServiceUrl. Errors
                    // reading the session, such as HttpContext.Current being null outside a
                    // request, are ignored and the configured URL is kept.
                    if (HttpContext.Current.Session[TextConstants.CrmWebServicesUrl] != null)
                        DiscoWeSe = HttpContext.Current.Session[TextConstants.CrmWebServicesUrl].ToString();
                }
                catch
                {
                }
                // The session URL feeds only DiscoveryWebServiceUrl, which becomes the
                // organization endpoint at the later CreateManagement call. The discovery endpoint
                // above still comes from CrmDiscoveryName.
                if (!string.IsNullOrEmpty(DiscoWeSe))
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("public void\tCONNECTCRMSERVERTOSERVER Found '" + DiscoWeSe);


                    // The suffix check ignores letter case. A value that already ends with
                    // '/web?SDKClientVersion=7.0.1.0071' is used unchanged, so the suffix is never
                    // added twice.
                    if (DiscoWeSe.ToLower().EndsWith("/web?SDKClientVersion=7.0.1.0071".ToLower()))
                    {
                        _initParams.DiscoveryWebServiceUrl = DiscoWeSe;
                    }
                    else
                    {
                        // Trailing slashes are trimmed before the suffix is added. A value ending
                        // in 'org/' becomes 'org/web?SDKClientVersion=7.0.1.0071'.
                        _initParams.DiscoveryWebServiceUrl =DiscoWeSe.TrimEnd(new[] {'/'})+"/web?SDKClientVersion=7.0.1.0071";
                    }
                }

                // A null or malformed DiscoveryWebServiceUrl makes this constructor throw. The
                // outer catch then ends the connection attempt.
                Uri uri = new Uri(_initParams.DiscoveryWebServiceUrl);
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("public void\t \t \t \t \t \t \t \t        Constructed Uri " +
                        uri.ToString());

                // These credentials are filled from the registry values below. They are attached
                // to the discovery authentication request and are the same instance that the
                // organization request starts from.
                ClientCredentials credentials = new ClientCredentials();
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("public void\t \t \t Inital credentials to " +
                       "Organization parameter");

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    // Logs the registry location and key name being read, so a missing
                    // configuration can be traced to the exact key.
                    debugger.Information("public void   \t \t \t \tRegistry.LocalMachine.OpenSubKey(@Root)        = HKLM\\Software" + DPController.DPRegistryController.Instance.RegistryRoot);
                    debugger.Information("public void   \t \t \t \tREGISTRYHANDLER.REGISTRYKEYS.IFDUSERNAME  = " + DPController.DPRegistryController.eRegKeys.IFDUserName.ToString());
                }

                // Get data from reg
                string iFDUserName = DPController.DPRegistryController.Instance.ReadRegistryKey(DPController.DPRegistryController.eRegKeys.IFDUserName, String.Empty);
                // The registry value is used even when it is empty. The read falls back to
                // String.Empty, never null.
                credentials.UserName.UserName = iFDUserName;
                if(Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("public void  CONNECTCRMSERVERTOSERVER \t \t \t \t \tIFDUSERNAME          = " + iFDUserName);
                string iFDPassWord = DPController.DPRegistryController.Instance.ReadRegistryKey(DPController.DPRegistryController.eRegKeys.IFDPassword, String.Empty);
                // The password itself never reaches the log. Only a mask is written, or an empty
                // string when no password is stored.
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("public void  CONNECTCRMSERVERTOSERVER         \t \t \t    IFDPASSWORD          = " +
                        (String.IsNullOrEmpty(iFDPassWord) ? String.Empty : "********"));

                // Check what isn't configured
                if (String.IsNullOrEmpty(iFDUserName) ||
                    String.IsNullOrEmpty(iFDPassWord))
                {
                    // Missing values are only logged. The method carries on and tries to
                    // authenticate with whatever was read.
                    if(Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("public void  Username/Password credentials are missing. Please check configuration");
                }

                // Descrypt
                iFDPassWord = jw.Encrypt(iFDPassWord);
                // The value returned by jw.Encrypt is what is sent as the password, and it is also
                // the value stored in _initParams.IFDPassWord.
                credentials.UserName.Password = iFDPassWord;
                _initParams.IFDPassWord = iFDPassWord;
                // These stored values are what the organization authentication below uses when no
                // user principal name is configured.
                _initParams.IFDUserName = iFDUserName;
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("public void public   \t ConnectCRMServerToServer\t server_uri=" +
                        discoveryUri.ToString());
                var config = ServiceConfigurationFactory.
                    CreateConfiguration<IDiscoveryService>(discoveryUri);
                AuthenticationCredentials AuthCredentials;
                // Remains null unless the discovery authentication block runs to the end. It is
                // the token used by the fallback proxy creation further down.
                SecurityTokenResponse responseToken = null;
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("public void  ConnectCRMSERVERTOSERVER\t \t \t Discovery service management object");
                    IServiceManagement<IDiscoveryService> discoServiceManagement = null;
                    // GetDiscoveryProxy also returns the discovery service management object
                    // through its out parameter. That object is kept in a field and used for both
                    // Authenticate calls below.
                    this._discoveryProxy = GetDiscoveryProxy(discoveryUri.ToString(), _initParams, out discoServiceManagement, false);
                    this.discoServiceManagement = discoServiceManagement;

                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("public void  \t \t \t \t \t \t \t \t \tFinished");

                    AuthCredentials = new AuthenticationCredentials();
                    if (!String.IsNullOrWhiteSpace(_initParams.UAGADFSUrl))
                    {
                        AuthCredentials = new AuthenticationCredentials();
                        AuthCredentials.AppliesTo = new Uri(discoServiceManagement.PolicyConfiguration.SecureTokenServiceIdentifier);
                        AuthCredentials.HomeRealm = new Uri("https://" + _initParams.UAGADFSUrl + "/adfs/services/trust/13/integratedwindowsauth");
                    }

                    AuthCredentials.ClientCredentials = credentials;
                    AuthenticationCredentials discoveryTokenResponse = null;
                    AuthenticationCredentials responseCredentials = null;
                    // An authentication failure is only logged here, and discoveryTokenResponse
                    // stays null. Reading its token later then throws, and the outer catch ends
                    // the connection.
                    try
                    {
                        discoveryTokenResponse = discoServiceManagement.Authenticate(AuthCredentials);
                    }
                    catch (Exception authenticateEx)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Error("public void  ConnectCRMServerToServer \t Execute Rest Exception", authenticateEx);
                    }

                    // On the UAG/ADFS path the first token is exchanged in a second Authenticate
                    // call. The resulting token is exposed through OrganizationTokenResponse.
                    if (!String.IsNullOrWhiteSpace(_initParams.UAGADFSUrl))
                    {
                        var res = discoServiceManagement.Authenticate(new AuthenticationCredentials()
                        {
                            SecurityTokenResponse = discoveryTokenResponse.SecurityTokenResponse
                        });
                        SecurityTokenResponse securityTokenResponse = res.SecurityTokenResponse;
                        DiscoveryServiceProxy discoveryProxy = new DiscoveryServiceProxy(discoServiceManagement,
                            securityTokenResponse);
                        OrganizationTokenResponse = securityTokenResponse;

                    }

                    responseCredentials = discoveryTokenResponse;
                    // This discovery token becomes the fallback for building the organization
                    // proxy when the organization-specific authentication does not produce one.
                    responseToken = responseCredentials.SecurityTokenResponse;
                }
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("public void  ConnectCrmServerToserver\t DONE. Discovery service management object_uri===" +
                        uri.ToString());
                // Management for the organization service is created from the
                // DiscoveryWebServiceUrl-based uri, not from discoveryUri.
                IServiceManagement<IOrganizationService> orgServiceManagement =
                    ServiceConfigurationFactory.CreateManagement<IOrganizationService>(uri);
                try
                {
                    // Stored before the authentication attempt, so the field is set even if
                    // authentication below throws.
                    _orgServiceManagement = orgServiceManagement;
                    // Active Directory endpoints skip this whole block. _proxyStandard then stays as it was
                    // and, if null, is built from the discovery token further down.
                    if (_initParams.EndpointType != AuthenticationProviderType.ActiveDirectory)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("public void  \t \t \t \t Non-ADFS Auth for EnpointType " +
                            _initParams.EndpointType.ToString());
                        // A fresh credentials object is used, so nothing from the discovery
                        // request carries over except what is copied in below.
                        AuthCredentials = new AuthenticationCredentials();
                        if (!String.IsNullOrWhiteSpace(_initParams.UAGADFSUrl))
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("public void  \t \t \t \t AuthCredentials.UAGADFSUrl=" + _initParams.UAGADFSUrl);
                            AuthCredentials = new AuthenticationCredentials();
                            // Same scheme as for discovery, but AppliesTo now comes from the
                            // organization service's STS identifier.
                            AuthCredentials.AppliesTo = new Uri(_orgServiceManagement.PolicyConfiguration.SecureTokenServiceIdentifier);
                            AuthCredentials.HomeRealm = new Uri("https://" + _initParams.UAGADFSUrl + "/adfs/services/trust/13/integratedwindowsauth");
                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                debugger.Information("public void  \t \t AuthCredentials.AppliesTo=" + AuthCredentials.AppliesTo);
                                debugger.Information("public void  \t \t AuthCredentials.HomeRealm=" + AuthCredentials.HomeRealm);
                            }
                        }
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("public void \t \t \t \t \t \t \t \t AUTHENTICATECLIENT");
                        // A user principal name takes priority over username and password.
                        // Otherwise the IFD credentials are used, falling back to
                        // _initParams.LoginCredentials when no IFD user name is stored.
                        if (!String.IsNullOrWhiteSpace(_initParams.UserPrincipalName))
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("public void \t \t \t \t \t \t \tm_AppConfig.UserPrincipalName=" +
                                _initParams.UserPrincipalName);
                            AuthCredentials.UserPrincipalName = _initParams.UserPrincipalName;
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("public void \t \t \t \t AuthCredentials.ClientCredentials");
                            if (!String.IsNullOrEmpty(_initParams.IFDUserName))
                            {
                                // Copies the values stored from the registry earlier. This writes
                                // into the ClientCredentials object that the new
                                // AuthenticationCredentials already holds.
                                AuthCredentials.ClientCredentials.UserName.UserName = _initParams.IFDUserName;
                                AuthCredentials.ClientCredentials.UserName.Password = _initParams.IFDPassWord;
                            }
                            else
                                AuthCredentials.ClientCredentials = _initParams.LoginCredentials;
                            // For LiveId endpoints the device credentials are attached as
                            // supporting credentials. This happens only in the user-name branch,
                            // not when a user principal name is used.
                            if (_initParams.EndpointType == AuthenticationProviderType.LiveId)
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information("public void \t \t \t \t \t \t \t \t Federation.ClientCredentials");
                                AuthCredentials.SupportingCredentials = new AuthenticationCredentials();
                                AuthCredentials.SupportingCredentials.ClientCredentials =
                                    _initParams.DeviceCredentials;
                            }
                        }

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("public void \t \t \t \t \t \t \t \t|SEND REQUEST to SharePoint|");
                        // An exception here skips the rest of this block and is logged by the
                        // catch below. The proxy is then built from the discovery token.
                        AuthenticationCredentials responseCredentials = _orgServiceManagement.Authenticate(AuthCredentials);

                        if (!string.IsNullOrWhiteSpace(_initParams.UAGADFSUrl))
                        {
                            if(Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("public void \t \t \t \t \t \t \t \t|AUTHCRED|");
                            // On the UAG/ADFS path the token from the first call is exchanged
                            // again. The result replaces responseCredentials, so the check below
                            // reads the exchanged token.
                            var resServ = _orgServiceManagement.Authenticate(new AuthenticationCredentials()
                            {
                                SecurityTokenResponse = responseCredentials.SecurityTokenResponse
                            });
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("public void \t \t \t \t \t \t \t \t|AUTHCRED|");
                            SecurityTokenResponse securityTokenResponse = null;
                            securityTokenResponse = resServ.SecurityTokenResponse;
                            _securityTokenResponse = securityTokenResponse;
                            responseCredentials = resServ;
                        }

                        // If no token came back, _securityTokenResponse keeps its earlier value,
                        // and that value is passed to GetOrganizationProxy.
                        if (responseCredentials != null && responseCredentials.SecurityTokenResponse != null)
                        {
                            _securityTokenResponse = responseCredentials.SecurityTokenResponse;
                        }

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("public void \t \t \t \t \t \t \t \t*-----------------------*");
                        _proxyStandard = GetOrganizationProxy(_initParams, _orgServiceManagement,
                            _securityTokenResponse);
                    }
                }
                catch (Exception getexc)
                {
                    // The error is only logged. Execution continues to the null check below, which
                    // builds a proxy a different way.
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Error("------OrganizationServiceProxy", getexc);
                }
                // Covers Active Directory endpoints and failures in the block above, as long as no
                // proxy was already set. The proxy is then built from the discovery token in
                // responseToken.
                if (_proxyStandard == null)
                {
                    if(Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("public void \t\t Create OrganizationProxy Using configuration.ClientCredentials");
                    _proxyStandard = new OrganizationServiceProxy(orgServiceManagement, responseToken);
                }

                // Runs for either way the proxy was built. It must come before the requests below
                // so they can use the proxy types.
                if (EnableProxyTypes)
                {
                    _proxyStandard.EnableProxyTypes();
                }

                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("public void \t\t Creating the ClaimsPrincipal for WhoIAm and Principal");

                // User name values come from the thread's claims principal when one is present.
                // Only the first identity is read, and _azureUsername stays null when no GivenName claim
                // exists.
                if (Thread.CurrentPrincipal is IClaimsPrincipal)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("public void \t\t | Retrieve the Token claims |");
                    // Only the first identity is read. Identity.Name is stored in _ifdEigenvalue
                    // whether or not it is authenticated.
                    var identity = ((IClaimsPrincipal)Thread.CurrentPrincipal).Identities[0];
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("public void \t\t identity.Name=" + identity.Name);
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("public void \t\t identity.IsAuthenticated=" + identity.IsAuthenticated.ToString());
                    // Takes the value of the first GivenName claim. If there is none,
                    // FirstOrDefault returns null.
                    _azureUsername = identity.Claims.Where(c => c.ClaimType == System.IdentityModel.Claims.ClaimTypes.GivenName).Select(c => c.Value).FirstOrDefault();
                    _ifdEigenvalue = identity.Name;
                }
                else
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("public void \t\t | Retrieve the Token claims |***not claims***");
                }
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("public void \t\t userName=" + _azureUsername);

                try
                {
                    // The debugger is put on CrmService2011Handler before the call, so the handler
                    // code can reach it during the request.
                    CrmService2011Handler.ThreadStaticDebugger = debugger;
                    // A failure here is logged and ignored. It does not stop the Retrieve or the
                    // CallerId assignment that follow.
                    this.CreateProxyInstance().Execute(new WhoAmIRequest());
                }
                catch (Exception Whoam)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Error("---WhoAmIRequest-", Whoam);
                }
                // There is no local catch here. If the systemuser record for CrmUser.UserId cannot
                // be retrieved, the outer catch ends the method and CallerId is never changed.
                Guid systemUserId = (Guid)this.Retrieve("systemuser", CrmUser.UserId,
                              new Microsoft.Xrm.Sdk.Query.ColumnSet(true))["systemuserid"];
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("public void \t\t Retrieve the Current Caller user-id=" + CrmUser.UserId);
                // The previous CallerId is saved in _currentUserId before the proxy starts acting as
                // CrmUser.UserId.
                _currentUserId = this.CreateProxyInstance().CallerId;
                // From here on, requests made through this proxy run on behalf of CrmUser.UserId
                // instead of the signed-in account.
                this.CreateProxyInstance().CallerId = CrmUser.UserId;

                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("public void \t  ConnectCRMSERVERTOSERVER End");
                return;
            }
            catch (Exception exc)
            {
                // The whole inner-exception chain is logged. In this method LastException is
                // recorded only while debugging is active.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(exc);
                    for (Exception ie = exc.InnerException;
                        ie != null; ie = ie.InnerException)
                        debugger.InnerError(ie);
                    debugger.LastException = exc;
                }
                // With ThrowOnException off, the caller gets no exception. The instance may be
                // left partly connected, with some fields set and others not.
                if (Debugger.ThrowOnException) throw exc;
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("public void  Continue with out a connection");
                return;
            }
            finally
            {
                // Runs after every return and after a rethrow, so member debugging started at the
                // top is always stopped.
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.StopMemberDebugging();
            }
        }
    }
}
