/*
 * Builds an authenticated proxy for the CRM discovery service. It picks the sign-in route from the
 * authentication type the endpoint reports, or from an override, and tries a user principal name
 * first when one is set. When a federated sign-in is refused, it asks for new credentials through
 * a callback or a form and then calls itself again. Trace output goes through a debugger only
 * while debugging is active. The token obtained is stored in OrganizationTokenResponse. Alongside
 * sit a request helper, a binding wrapper that keeps another binding's elements, and two comparers
 * that order items by display name.
 */
using Microsoft.IdentityModel.Claims;
using Microsoft.Win32;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.ADAL.Server2Server;
using ALVORIA.CrmDataProvider.Exceptions;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using SharepointRESTAPI;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IdentityModel.Tokens;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Windows.Forms;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;

namespace ALVORIA.CrmDataProvider.WebService
{
    public partial class CrmService2011 : Interfaces.ICrmCommunication
    {
        public delegate void OnlineTypeMismatchEvent(bool isMso365);

        /// <summary>
        /// Returns the discovery proxy, or null when an exception reached the outer catch and
        /// Debugger.ThrowOnException is off. serviceManagement receives the management object built
        /// from discoveryUri, or stays null when building it failed. Credential retries and the
        /// Active Directory retry call this method again with the same initParams, so every change
        /// made to initParams before a retry carries into it.
        /// </summary>
        [MethodName("GetDiscoveryProxy")]
        DiscoveryServiceProxy GetDiscoveryProxyDeviceCred(string discoveryUri, InitParameters initParams, out IServiceManagement<IDiscoveryService> serviceManagement)
        {
            // Times only the CreateManagement call below.
            Stopwatch stopwatch = new Stopwatch();
            // Stays null unless debugging is active, which is why every trace call checks both
            // conditions.
            IDebugger _debugger = null;
            if (Debugger.DebuggingIsActive)
                _debugger = Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().Name,
                    null);
            AuthenticationCredentials creds;
            IServiceManagement<IDiscoveryService> discoveryManagement = null;
            // Assigned up front so the out parameter is defined on every exit, including
            // exceptions raised before the management object exists.
            serviceManagement = null;
            if (Debugger.DebuggingIsActive && _debugger != null)
                _debugger.Information("serviceManagement = (IServiceManagement<IDiscoveryService>)null;");
            try
            {
                creds = null;
                if (Debugger.DebuggingIsActive && _debugger != null)
                    _debugger.Information("creds = (AuthenticationCredentials)null;");
                try
                {
                    stopwatch.Start();
                    // A malformed discoveryUri makes the Uri constructor throw, and that lands in
                    // the catch below like any other creation failure.
                    discoveryManagement =
                        ServiceConfigurationFactory.CreateManagement<IDiscoveryService>(new Uri(discoveryUri));
                    // Set as soon as creation succeeds, so the caller keeps the management object
                    // even when authentication later fails and the outer catch returns null.
                    serviceManagement = discoveryManagement;
                    stopwatch.Stop();
                    if (Debugger.DebuggingIsActive && _debugger != null)
                        _debugger.Information(MethodInfo.GetCurrentMethod().Name + " ran in " + stopwatch.ElapsedMilliseconds);
                }
                catch (Exception ex)
                {
                    // Without the error dialog, every creation failure propagates to the outer
                    // catch. That catch either rethrows or returns null.
                    if (!initParams.ShowErrorDialog)
                        throw;
                    if (Debugger.DebuggingIsActive && _debugger != null)
                        _debugger.Error("Exception caught CreateManagement(new Uri(discoveryUri));", ex);
                    // A WebException inside the failure marks SkipCrmOrganisationsMethod on
                    // initParams and still propagates to the outer catch.
                    if ((ex.InnerException != null && ex.InnerException is WebException))
                    {
                        initParams.SkipCrmOrganisationsMethod = true;
                        throw;
                    }
                    // After reporting, the method does not stop. It goes on with
                    // discoveryManagement still null.
                    if (ex is FileNotFoundException)
                    {
                        // Only a missing-file error whose message names that System.IdentityModel
                        // assembly is wrapped in IdentityFrameWorkException. Every other failure
                        // is reported as it is.
                        if (ex.Message.ToLower().Contains("file or assembly name System.IdentityModel, Version=5.0.0.0, Culture=neutral, PublicKeyToken=neutral".ToLower()))
                            ManagedConnection.RaiseCriticalExceptionEncountered(new IdentityFrameWorkException(ex),
                                "CRM authentication discovery failure", "Comment: An unknown exception was thrown in method: GetDiscoveryProxy.");
                        else
                            ManagedConnection.RaiseCriticalExceptionEncountered(ex, "CRM authentication discovery failure",
                                "Comment: An unknown exception was thrown in method: GetDiscoveryProxy.");
                    }
                    else
                        ManagedConnection.RaiseCriticalExceptionEncountered(ex, "CRM authentication discovery failure",
                            "Comment: An unknown exception was thrown in method: GetDiscoveryProxy.");
                }
                if (Debugger.DebuggingIsActive && _debugger != null)
                    _debugger.Information("Start determining authentication provider type");
                // discoveryManagement stays null only when CreateManagement threw and the error was
                // not rethrown. The fallback to ActiveDirectory then sends the flow to the Active
                // Directory branch.
                if (discoveryManagement != null)
                {
                    initParams.EndpointType =
                        discoveryManagement
                            .AuthenticationType;
                }
                else
                    initParams.EndpointType =
                        AuthenticationProviderType.ActiveDirectory;
                if (Debugger.DebuggingIsActive && _debugger != null)
                    _debugger.Information("Authentication provider type = " + initParams.EndpointType);
                // The override replaces both the reported type and the fallback. For example, an
                // override of LiveId sends the flow into the LiveId branch even when the endpoint
                // reported ActiveDirectory.
                if (initParams.OverrideEndpointType != null)
                {
                    if (Debugger.DebuggingIsActive && _debugger != null)
                        _debugger.Information("initParams.OverrideEndpointType = " + initParams.OverrideEndpointType);
                    initParams.EndpointType = initParams.OverrideEndpointType.Value;
                }
                if (Debugger.DebuggingIsActive && _debugger != null)
                    _debugger.Information(("Creating new AuthenticationCredentials"));
                creds = new AuthenticationCredentials();
                // The principal-name attempt is skipped when the name is blank or the connection
                // is flagged as Office 365.
                if (!string.IsNullOrWhiteSpace(initParams.UserPrincipalName) && !initParams.IsMSO365)
                {
                    if (Debugger.DebuggingIsActive && _debugger != null)
                        _debugger.Information("creds.UserPrincipalName = " + initParams.UserPrincipalName);
                    creds.UserPrincipalName = initParams.UserPrincipalName;
                    try
                    {
                        if (Debugger.DebuggingIsActive && _debugger != null)
                            _debugger.Information("Autenticating user " + initParams.UserPrincipalName);
                        AuthenticationCredentials upnToken =
                            discoveryManagement.Authenticate(creds);
                        if (Debugger.DebuggingIsActive && _debugger != null)
                            _debugger.Information("HomeRealm: " + upnToken.HomeRealm.ToString());
                        DiscoveryServiceProxy discoverProxy = new DiscoveryServiceProxy(discoveryManagement, upnToken.SecurityTokenResponse);
                        // Same property the token paths further down set, so it always holds the
                        // token response of the route that succeeded.
                        OrganizationTokenResponse = upnToken.SecurityTokenResponse;
                        if (Debugger.DebuggingIsActive && _debugger != null)
                            _debugger.Information("CheckAccountValidity(discoverProxy);");
                        // If the account check throws, control goes to the catch blocks below. The
                        // principal-name route then falls through to the endpoint-type branches
                        // instead of returning.
                        CheckAccountValidity(discoverProxy);
                        if (Debugger.DebuggingIsActive && _debugger != null)
                            _debugger.Information("return discoverProxy;");
                        return discoverProxy;
                    }
                    catch (SecurityAccessDeniedException ex)
                    {
                        if (Debugger.DebuggingIsActive && _debugger != null)
                            _debugger.Error("SecurityAccessDeniedException: sometimes this occurs due to failed authentication", ex);
                        // Only this exact message is handled here. The failure count goes up, the
                        // principal name is cleared and the method continues with the other
                        // routes. Any other access-denied error propagates to the outer catch.
                        if (ex.Message.Contains("Login Failed - invalid username/email or password"))
                        {
                            if (Debugger.DebuggingIsActive && _debugger != null)
                                _debugger.Error("Profile ActiveDirectory for tenant (orgfriendlyname) was not found");
                            initParams.AuthFailureCount++;
                            creds.UserPrincipalName = string.Empty;
                            _ = initParams.LoginCredentials;
                        }
                        else
                            throw ex;
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive && _debugger != null)
                            _debugger.Error("Exception in UPN", ex);
                        // The fault is looked for in the exception itself and in its immediate
                        // inner exception only. Deeper nesting is not examined.
                        FaultException fEx = ex as FaultException;
                        if (ex.InnerException != null && ex.InnerException is FaultException)
                            fEx = ex.InnerException as FaultException;
                        if (fEx != null)
                        {
                            if (Debugger.DebuggingIsActive && _debugger != null)
                                _debugger.Information("Error is FaultException");
                            string code = fEx.Code.SubCode.Name;
                            if (Debugger.DebuggingIsActive && _debugger != null)
                                _debugger.Information("Fault subcode: " + code);
                            // Only this subcode, with AdvancedExceptionHandling on, leads to a
                            // credential retry. Every other failure of the principal-name attempt
                            // is swallowed, and the method moves on to the endpoint-type branches.
                            if (code == "FederatedSecurityTokenServiceSecurityFault" && AdvancedExceptionHandling)
                            {
                                // A registered OnInstanceAuthenticationFailure callback takes precedence over the built-in
                                // credentials form. If the callback returns null, the fault is
                                // rethrown and the form is not tried.
                                if (OnInstanceAuthenticationFailure != null)
                                {
                                    CredentialsContainer loginDetails = OnInstanceAuthenticationFailure.Invoke(creds, initParams);
                                    if (loginDetails != null)
                                    {
                                        initParams.UserName = loginDetails.UserName;
                                        initParams.UserPassword = loginDetails.Password;
                                        // A blank domain leaves the previously stored domain in
                                        // place.
                                        if (!String.IsNullOrEmpty(loginDetails.Domain))
                                            initParams.UserDomain = loginDetails.Domain;
                                        // Runs after the new name, password and domain are stored
                                        // and before the method calls itself with the same
                                        // initParams.
                                        initParams.ResetLoginCredentials();
                                        // The recursive call writes its management object into the
                                        // local variable. The caller's serviceManagement keeps the
                                        // value assigned earlier in this call.
                                        DiscoveryServiceProxy discoverProxy = GetDiscoveryProxyDeviceCred(discoveryUri, initParams, out discoveryManagement);
                                        // The profile is updated only when the recursive attempt
                                        // returns without throwing.
                                        initParams.UpdateToProfile(initParams.ActiveProfile,initParams.ProfileName);
                                        return discoverProxy;
                                    }
                                    throw fEx;
                                }
                                // Without a callback, the form is offered only when
                                // AutomaticCredentialsUpdate is on. Cancelling the form rethrows
                                // the fault, and with neither option set the fault is swallowed.
                                if (AutomaticCredentialsUpdate)
                                {
                                    // The form opens prefilled with the current user name and the
                                    // stored password after it passes through jw.Decrypt.
                                    CredentialsContainer loginDetails = FrmRequestCredentialsDetailed.GetLogin(initParams, null, "Authentication failed, please enter your credentials", initParams.UserName, jw.Decrypt(initParams.UserPassword));
                                    if (loginDetails != null)
                                    {
                                        initParams.UserName = loginDetails.UserName;
                                        if (!String.IsNullOrEmpty(loginDetails.Domain))
                                            initParams.UserDomain = loginDetails.Domain;
                                        initParams.UserPassword = loginDetails.Password;
                                        initParams.ResetLoginCredentials();
                                        DiscoveryServiceProxy discoverProxy = GetDiscoveryProxyDeviceCred(discoveryUri, initParams, out discoveryManagement);
                                        initParams.UpdateToProfile(initParams.ActiveProfile, initParams.ProfileName);
                                        return discoverProxy;
                                    }
                                    throw fEx;
                                }
                            }
                        }
                    }
                }
                if (Debugger.DebuggingIsActive && _debugger != null)
                    _debugger.Information("Finished UPN");
                // Every endpoint type other than ActiveDirectory takes this token-request route,
                // including types forced by the override.
                if (initParams.EndpointType != AuthenticationProviderType.ActiveDirectory)
                {
                    if (Debugger.DebuggingIsActive && _debugger != null)
                        _debugger.Information("creds for non-AD authentication");
                    // Starts from fresh credentials, so the principal name set for the earlier
                    // attempt is not sent here.
                    creds = new AuthenticationCredentials();
                    // When UAGADFSUrl is set, the token is requested from that host's /adfs/ls/
                    // endpoint. The request applies to the secure token service identifier taken
                    // from the endpoint's policy configuration.
                    if (!string.IsNullOrWhiteSpace(initParams.UAGADFSUrl))
                    {
                        if (Debugger.DebuggingIsActive && _debugger != null)
                            _debugger.Information("creds for UAG ADFS connection");
                        creds = new AuthenticationCredentials
                        {
                            AppliesTo = new Uri(discoveryManagement.PolicyConfiguration.SecureTokenServiceIdentifier),
                            HomeRealm = new Uri("https://" + initParams.UAGADFSUrl + "/adfs/ls/"),
                            ClientCredentials = new System.ServiceModel.Description.ClientCredentials()
                        };
                        if (Debugger.DebuggingIsActive && _debugger != null)
                        {
                            _debugger.Information("AppliesTo = " + creds.AppliesTo);
                            _debugger.Information("HomeRealm = " + creds.HomeRealm);
                        }
                        // A dedicated IFD user name takes priority. Only when it is empty does the
                        // gateway request use the general login credentials.
                        if (!string.IsNullOrEmpty(initParams.IFDUserName))
                        {
                            creds.ClientCredentials.UserName.UserName = initParams.IFDUserName;
                            creds.ClientCredentials.UserName.Password = initParams.IFDPassWord;
                        }
                        else
                            creds.ClientCredentials = initParams.LoginCredentials;
                    }
                    else
                        creds.ClientCredentials = initParams.LoginCredentials;
                    // For LiveId, the login credentials are rebuilt through ResetLoginCredentials,
                    // and the device credentials travel as supporting credentials alongside them.
                    if (initParams.EndpointType == AuthenticationProviderType.LiveId)
                    {
                        initParams.ResetLoginCredentials();
                        creds.ClientCredentials = initParams.LoginCredentials;
                        if (Debugger.DebuggingIsActive && _debugger != null)
                            _debugger.Information("creds.SupportingCredentials = new AuthenticationCredentials();");
                        creds.SupportingCredentials = new AuthenticationCredentials();
                        creds.SupportingCredentials.ClientCredentials = initParams.DeviceCredentials;
                    }
                    if (Debugger.DebuggingIsActive && _debugger != null)
                        _debugger.Information("Starting AuthenticationCredentials token = null;");
                    // Stays null when Authenticate fails and the failure is neither rethrown nor
                    // turned into a retry. The branches below test for that.
                    AuthenticationCredentials token = null;
                    try
                    {
                        token = discoveryManagement.Authenticate(creds);
                        if (Debugger.DebuggingIsActive && _debugger != null)
                            _debugger.Information("token = " + token);
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive && _debugger != null)
                            _debugger.Error("Exception in UPN", ex);
                        // Same fault lookup as the principal-name handler: the exception itself or
                        // its immediate inner exception.
                        FaultException fEx = ex as FaultException;
                        if (ex.InnerException != null && ex.InnerException is FaultException)
                            fEx = ex.InnerException as FaultException;
                        if (fEx != null)
                        {
                            if (Debugger.DebuggingIsActive && _debugger != null)
                                _debugger.Information("Error is FaultException");
                            string code = fEx.Code.SubCode.Name;
                            if (Debugger.DebuggingIsActive && _debugger != null)
                                _debugger.Information("Fault subcode: " + code);
                            if (code == "FederatedSecurityTokenServiceSecurityFault" && AdvancedExceptionHandling)
                            {
                                if (OnInstanceAuthenticationFailure != null)
                                {
                                    CredentialsContainer loginDetails = OnInstanceAuthenticationFailure.Invoke(creds, initParams);
                                    if (loginDetails != null)
                                    {
                                        initParams.UserName = loginDetails.UserName;
                                        initParams.UserPassword = loginDetails.Password;
                                        if (!String.IsNullOrEmpty(loginDetails.Domain))
                                            initParams.UserDomain = loginDetails.Domain;
                                        initParams.ResetLoginCredentials();
                                        DiscoveryServiceProxy discoverProxy = GetDiscoveryProxyDeviceCred(discoveryUri, initParams, out discoveryManagement);
                                        initParams.UpdateToProfile(initParams.ActiveProfile, initParams.ProfileName);
                                        return discoverProxy;
                                    }
                                    throw fEx;
                                }
                                // Unlike the principal-name handler, this form path also needs
                                // ShowErrorDialog. Without it the fault propagates to the outer
                                // catch.
                                if (AutomaticCredentialsUpdate)
                                {
                                    if (!initParams.ShowErrorDialog)
                                        throw fEx;
                                    // The message box blocks until it is dismissed, and the
                                    // credentials form opens only after that.
                                    MessageBox.Show(("Error authenticating to " + ManagedConnection.Instance.Product) + Environment.NewLine + Environment.NewLine + "For better support on diagnosing errors, install the latest version of the .Net framework.", ("Authentication Failure: " + ManagedConnection.Instance.Product));
                                    CredentialsContainer loginDetails = FrmRequestCredentialsDetailed.GetLogin(initParams, null, "Authentication failed, please enter your credentials", initParams.UserName, jw.Decrypt(initParams.UserPassword));
                                    if (loginDetails != null)
                                    {
                                        initParams.UserName = loginDetails.UserName;
                                        if (!String.IsNullOrEmpty(loginDetails.Domain))
                                            initParams.UserDomain = loginDetails.Domain;
                                        initParams.UserPassword = loginDetails.Password;
                                        initParams.ResetLoginCredentials();
                                        DiscoveryServiceProxy discoverProxy = GetDiscoveryProxyDeviceCred(discoveryUri, initParams, out discoveryManagement);
                                        initParams.UpdateToProfile(initParams.ActiveProfile, initParams.ProfileName);
                                        return discoverProxy;
                                    }
                                    throw fEx;
                                }
                            }
                        }
                    }
                    if (Debugger.DebuggingIsActive && _debugger != null)
                        _debugger.Information("Start not AD");
                    if (!string.IsNullOrWhiteSpace(initParams.UAGADFSUrl))
                    {
                        // The gateway flow is two steps. The token from the federation service is
                        // exchanged for the server's own token, and the discovery proxy is built
                        // from that second token. If the first Authenticate call failed and was
                        // swallowed, token is null here and a FaultException is raised.
                        if (token == null)
                            throw new FaultException("Failed to retrieve token");
                        // The second request carries only the first token's response and no client
                        // credentials.
                        AuthenticationCredentials serverToken =
                            discoveryManagement.Authenticate(new AuthenticationCredentials
                            {
                                SecurityTokenResponse =
                                    token.SecurityTokenResponse
                            });
                        Microsoft.Xrm.Sdk.Client.SecurityTokenResponse securityTokenResponse = serverToken.SecurityTokenResponse;
                        DiscoveryServiceProxy discoverProxy = new DiscoveryServiceProxy(discoveryManagement, securityTokenResponse);
                        OrganizationTokenResponse = securityTokenResponse;
                        if (Debugger.DebuggingIsActive && _debugger != null)
                            _debugger.Information("CheckAccountValidity(discoverProxy);");
                        CheckAccountValidity(discoverProxy);
                        if (Debugger.DebuggingIsActive && _debugger != null)
                            _debugger.Information("return discoverProxy (UAG ADFS);");
                        return discoverProxy;
                    }
                    // Outside the gateway route the first token is used directly, and no account
                    // check is run before returning.
                    if (token != null)
                    {
                        OrganizationTokenResponse = token.SecurityTokenResponse;
                        return new DiscoveryServiceProxy(discoveryManagement, token.SecurityTokenResponse);
                    }
                    // Raised when no token came back; the outer catch handles it like any other
                    // failure.
                    throw new FaultException("Failed to retrieve token");
                }
                if (Debugger.DebuggingIsActive && _debugger != null)
                    _debugger.Information("Start AD");
                try
                {
                    // On the Active Directory path the proxy is built straight from the login
                    // credentials, with no token request. If discoveryManagement is null because
                    // CreateManagement failed with ShowErrorDialog set, the endpoint type
                    // defaulted to ActiveDirectory above and this is the branch that runs.
                    DiscoveryServiceProxy discoverProxy = new DiscoveryServiceProxy(discoveryManagement, initParams.LoginCredentials);
                    // Resetting on success means a later failure on this path gets its own retry.
                    _requestCounter = 0;
                    return discoverProxy;
                }
                catch
                {
                    // _requestCounter allows exactly one retry of the Active Directory path: the first failure
                    // sets it to 1 and calls this method again, and a second failure resets it to
                    // 0 and throws. Both the success path and the final failure reset it, so the
                    // next call starts from zero.
                    if (_requestCounter < 1)
                    {
                        _requestCounter++;
                        if (Debugger.DebuggingIsActive && _debugger != null)
                            _debugger.Information("AD authfailure - apply user default credentials - count: " + _requestCounter);
                        // The retry passes the caller's out parameter rather than the local
                        // discoveryManagement. This overwrites what was assigned earlier in this
                        // call.
                        return GetDiscoveryProxyDeviceCred(discoveryUri, initParams, out serviceManagement);
                    }
                    _requestCounter = 0;
                    throw new Exception("Active Directory authentication failed");
                }
            }
            catch (Exception ex)
            {
                // The top exception and each inner exception in the chain are logged, and the top
                // one is kept as LastException.
                if (Debugger.DebuggingIsActive && _debugger != null)
                {
                    _debugger.Error(ex);
                    for (Exception innerException = ex.InnerException; innerException != null; innerException = innerException.InnerException)
                        _debugger.InnerError(innerException);
                    _debugger.LastException = ex;
                }
                // When ThrowOnException is off, the exception is swallowed here and the method
                // returns null below.
                if (Debugger.ThrowOnException)
                    throw ex;
                if (Debugger.DebuggingIsActive && _debugger != null)
                    _debugger.Information("SDK.OrganizationData.OrganizationDataCollection cannot be deserialized because the data contract for type 'SDK.OrganizationData.OrganizationDataCollection' is not marked as serializable.");
            }
            finally
            {
                // Runs on every exit, including returns from recursive calls and swallowed
                // exceptions, so each StartMemberDebugging is matched.
                if (Debugger.DebuggingIsActive && _debugger != null)
                    _debugger.StopMemberDebugging();
            }
            // Reached only when the outer catch swallowed an exception.
            return null;
        }

        /// <summary>
        /// Shape of the handler invoked as OnInstanceAuthenticationFailure with the rejected
        /// credentials and the current initParams. Returning null makes the caller rethrow the
        /// fault. Returning details stores them and starts a new attempt.
        /// </summary>
        public delegate CredentialsContainer AuthenticationFailure(AuthenticationCredentials authCredentials,
            InitParameters inIP);

        /// <summary>
        /// Runs the request on the organisation proxy returned by GetProxyIfNull. Exceptions from
        /// Execute pass through to the caller.
        /// </summary>
        /// <summary>
        /// Confirms that the signed-in account may use the discovery service: asking it for the
        /// account's organizations throws when it may not.
        /// </summary>
        private static void CheckAccountValidity(IDiscoveryService inDiscoveryService)
        {
            // The response is discarded; only whether the call throws matters.
            inDiscoveryService.Execute(new RetrieveOrganizationsRequest());
        }

        /// <summary>
        /// Gets a proxy from CreateProxyInstance on every call and returns whatever Execute returns
        /// for the request.
        /// </summary>
        private OrganizationResponse ExecuteRequest(OrganizationRequest request)
        {
            IPTMOrganizationProxy orgProxy = CreateProxyInstance();
            return orgProxy.Execute(request);
        }

        private sealed partial class WrappedBinding : System.ServiceModel.Channels.Binding
        {
            /// <summary>
            /// Copied once in the constructor, so later changes to the source binding are not seen
            /// by this wrapper.
            /// </summary>
            private System.ServiceModel.Channels.BindingElementCollection elements;
            private System.ServiceModel.Channels.TransportBindingElement transport;
            private System.ServiceModel.Channels.MtomMessageEncodingBindingElement mtomEncoding;
            private System.ServiceModel.Channels.TextMessageEncodingBindingElement textEncoding;

            internal WrappedBinding(System.ServiceModel.Channels.Binding binding)
            {
                if (binding == null)
                    throw new ArgumentNullException("binding");
                // Fails fast on a null binding before any element is read.
                elements = binding.CreateBindingElements();
                InitializeElements();
            }

            /// <summary>
            /// Finds the transport and the message encoding among the copied elements.
            /// </summary>
            private void InitializeElements()
            {
                // Find returns the first element of the requested type or null. Any of these three
                // fields can be null, which Scheme allows for in the transport's case.
                transport = elements.Find<System.ServiceModel.Channels.TransportBindingElement>();
                mtomEncoding = elements.Find<System.ServiceModel.Channels.MtomMessageEncodingBindingElement>();
                textEncoding = elements.Find<System.ServiceModel.Channels.TextMessageEncodingBindingElement>();
            }

            public override System.ServiceModel.Channels.BindingElementCollection CreateBindingElements()
            {
                // Hands out a clone each time, so callers cannot change the collection this
                // wrapper keeps.
                return elements.Clone();
            }

            public override string Scheme
            {
                get
                {
                    // A binding without a transport element reports an empty scheme instead of
                    // throwing.
                    if (transport == null)
                        return string.Empty;
                    return transport.Scheme;
                }
            }
        }

        public class StringComparerClass : IComparer
        {
            /// <summary>
            /// Both arguments are cast to Entity, so any other type throws InvalidCastException.
            /// The comparison is culture-sensitive, and a null display name sorts before any other
            /// value.
            /// </summary>
            public int Compare(object x, object y)
            {
                Entity first = (Entity)x;
                Entity second = (Entity)y;
                return string.Compare(first.Displayname, second.Displayname);
            }
        }

        public class StringComparerClass2 : IComparer
        {
            /// <summary>
            /// Same ordering rule as the Entity comparer, applied to EntityAttributes by
            /// DisplayName. Items of any other type throw InvalidCastException.
            /// </summary>
            public int Compare(object x, object y)
            {
                EntityAttributes first = (EntityAttributes)x;
                EntityAttributes second = (EntityAttributes)y;
                return string.Compare(first.DisplayName, second.DisplayName);
            }
        }
    }
}
