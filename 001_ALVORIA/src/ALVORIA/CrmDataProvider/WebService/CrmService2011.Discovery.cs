/*
 * Works out which CRM user a connection runs as and which organizations it can reach, as part of
 * the CrmService2011 class. The CrmUser property picks one of three user lookups by deployment
 * flag. The two lookups shown first read an ASP.NET session entry keyed by organisation name, then
 * fall back to the _whoAmIResponse field, and write their result back to the session.
 * CrmOrganisations tries global server-to-server discovery, then Server2ServerConnection(), then a
 * tooling client, and last the 2011 discovery endpoint. That endpoint is reached through
 * ConnectToDiscovery and CreateDiscoveryServiceProxy, which change the process-wide certificate
 * callback and default web proxy under the CreationBlocker lock. A message-security fault from
 * discovery can lead to a credential prompt and a recursive retry.
 */
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using static System.Extensions;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.ADAL;
using ALVORIA.CrmDataProvider.Interfaces;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System.Windows.Forms;
using Microsoft.Xrm.Tooling.Connector;

namespace ALVORIA.CrmDataProvider.WebService
{
    using ADAL = Microsoft.IdentityModel.Clients.ActiveDirectory;

    public partial class CrmService2011 : ICrmCommunication
    {
        #region Properties

        /// <summary>
        /// OnPrem version of who am I
        /// </summary>
        /// <returns></returns>
        private ALVORIAWhoAmIResponse CrmUserOnPrem()
        {
            // Resolves the caller by reading the systemuser record for the proxy's CallerId. A
            // cached session entry is reused only when its UserId equals that CallerId, so a
            // session whose caller changed gets a fresh record.
            ALVORIAWhoAmIResponse response = null;

            IDebugger debug = null;

            // When debugging is active, the member debugger opened here is closed in the finally
            // block on every exit, including the early return of a cached entry.
            if (Debugger.DebuggingIsActive) debug = Debugger.UserDebugger.StartMemberDebugging("InnerCrmUser");

            try
            {
                // The session key is the prefix plus the organisation name, so each organisation
                // in one session keeps its own entry; for example, organisation Sales uses
                // ALVORIAWhoAmIResponse_Sales.
                if (System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Session != null && System.Web.HttpContext.Current.Session["ALVORIAWhoAmIResponse_" + _initParams.OrganisationName] != null)
                {
                    ALVORIAWhoAmIResponse responseFromCache = (ALVORIAWhoAmIResponse)System.Web.HttpContext.Current.Session["ALVORIAWhoAmIResponse_" + _initParams.OrganisationName];

                    // An entry cached for a different caller is skipped but not removed here; it
                    // is overwritten by the store further down.
                    if (responseFromCache.UserId == CreateProxyInstance().CallerId)
                    {
                        Guid cachedUserID = responseFromCache.UserId;

                        if (Debugger.DebuggingIsActive && debug != null) debug.Information("Response stored in Session and a valid response: " + cachedUserID.ToString());

                        // User is empty guid
                        if (responseFromCache.UserId == System.Guid.Empty) // Session has expired - user should not be defined at this point or never be Guid.emty
                        {
                            if (Debugger.DebuggingIsActive && debug != null) debug.Information("EmptyGuid in cached object - requesting new instance from CRM");
                            // Clearing the entry makes later lookups miss the cache, and this call
                            // falls through to the CRM read below.
                            System.Web.HttpContext.Current.Session["ALVORIAWhoAmIResponse_" + _initParams.OrganisationName] = null;
                        }
                        else return responseFromCache;
                    }
                }

                // ColumnSet(true) requests every column of the systemuser record. businessunitid
                // and organizationid are then read by key and cast directly, so both must be
                // present on the record.
                Microsoft.Xrm.Sdk.Entity entity = Retrieve("systemuser", this.CreateProxyInstance().CallerId, new ColumnSet(true));

                // The result is also kept in _whoAmIResponse, so InnerCrmUser can reuse it when no session is
                // available.
                _whoAmIResponse = new ALVORIAWhoAmIResponse(((EntityReference)entity.Attributes["businessunitid"]).Id,
                    (Guid)entity.Attributes["organizationid"], this.CreateProxyInstance().CallerId);

                // store in session if set
                if (System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Session != null)
                {
                    if (Debugger.DebuggingIsActive && debug != null) debug.Information("Stored cached ALVORIAWhoAmIResponse_" + _whoAmIResponse.UserId.ToString());
                    // This write replaces any previous entry for the organisation, including one
                    // cached for another caller.
                    System.Web.HttpContext.Current.Session["ALVORIAWhoAmIResponse_" + _initParams.OrganisationName] = _whoAmIResponse;
                }

                response = _whoAmIResponse;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debug != null) debug.StopMemberDebugging();
            }

            return response;
        }

        /// <summary>
        /// Adapts to different deployment by choosing method of calling who am i
        /// </summary>
        [MethodName("CrmUser")]
        public ALVORIAWhoAmIResponse CrmUser
        {
            get
            {
                // IFD is checked before Azure, so when both flags are set WhoAmIResponse() is
                // used.
                if (_initParams.IsIFDConnected) return WhoAmIResponse();

                // Azure-connected deployments take the CallerId-checked lookup in CrmUserOnPrem.
                if (_initParams.IsAzureConnected) return CrmUserOnPrem();

                // All other deployments use InnerCrmUser, which takes a response from GetUserIdThreadSafe() via
                // _whoAmIResponse.
                return InnerCrmUser();
            }
        }

        /// <summary>
        /// org service version of who am I
        /// </summary>
        /// <returns></returns>
        private ALVORIAWhoAmIResponse InnerCrmUser()
        {
            // Unlike CrmUserOnPrem, this lookup returns a session entry without comparing its
            // UserId to any caller id. One session therefore keeps one user per organisation until
            // the entry is cleared or replaced.
            ALVORIAWhoAmIResponse response = null;

            IDebugger debug = null;

            if (Debugger.DebuggingIsActive) debug = Debugger.UserDebugger.StartMemberDebugging("InnerCrmUser");

            try
            {
                // check session first
                if (System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Session != null && System.Web.HttpContext.Current.Session["ALVORIAWhoAmIResponse_" + _initParams.OrganisationName] != null)
                {
                    ALVORIAWhoAmIResponse responseFromCache = (ALVORIAWhoAmIResponse)System.Web.HttpContext.Current.Session["ALVORIAWhoAmIResponse_" + _initParams.OrganisationName];

                    if (Debugger.DebuggingIsActive && debug != null) debug.Information("Response stored in Session: " + responseFromCache.UserId.ToString());

                    // Only an empty UserId invalidates the entry; any other stored id is returned
                    // as it is.
                    if (responseFromCache.UserId == System.Guid.Empty) // Session has expired - user should not be defined at this point or never be Guid.emty
                    {
                        if (Debugger.DebuggingIsActive && debug != null) debug.Information("EmptyGuid in cached object - requesting new instance from CRM");
                        System.Web.HttpContext.Current.Session["ALVORIAWhoAmIResponse_" + _initParams.OrganisationName] = null;
                    }
                    else return responseFromCache;
                }

                if (Debugger.DebuggingIsActive && debug != null) debug.Information("No valid response stored in Session");

                // Without a session, a response already held in _whoAmIResponse is returned as is; with a
                // session, GetUserIdThreadSafe() is called again so the session gets a fresh entry.
                if (_whoAmIResponse != null)
                {
                    if (Debugger.DebuggingIsActive && debug != null) debug.Information("Cached response for user " + _whoAmIResponse.UserId);

                    if (System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Session != null)
                    {
                        if (Debugger.DebuggingIsActive && debug != null) debug.Information("Session available - requesting new response");
                    }
                    else return _whoAmIResponse;
                }

                // GetUserIdThreadSafe() is expected to set _whoAmIResponse; the store below and the return value both read _whoAmIResponse
                // afterwards.
                GetUserIdThreadSafe();

                // store in session if set
                if (System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Session != null)
                {
                    // If GetUserIdThreadSafe() leaves _whoAmIResponse null, this reads _whoAmIResponse.UserId and throws when debugging is
                    // on.
                    if (Debugger.DebuggingIsActive && debug != null) debug.Information("Stored ALVORIAWhoAmIResponse_" + _whoAmIResponse.UserId.ToString());
                    // Every pass that reaches this point overwrites the session entry, so it holds
                    // the latest result of GetUserIdThreadSafe().
                    System.Web.HttpContext.Current.Session["ALVORIAWhoAmIResponse_" + _initParams.OrganisationName] = _whoAmIResponse;
                }

                response = _whoAmIResponse;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debug != null) debug.StopMemberDebugging();
            }

            return response;
        }
        #endregion

        #region Proxy Methods

        /// <summary>
        /// Returns _errorMessage as it currently stands; IsError reads ErrorOccured in the same
        /// way.
        /// </summary>
        public string GetError()
        {
            return this._errorMessage;
        }

        public bool IsError()
        {
            return this.ErrorOccured;
        }

        /// <summary>
        /// Gives the same result as reading the CrmUser property, including its choice of lookup by
        /// deployment flag.
        /// </summary>
        public ALVORIAWhoAmIResponse GetCurrentCrmUser()
        {
            return this.CrmUser;
        }

        public ALVORIAWhoAmIResponse GetCurrentCrmUser(bool forceRead)
        {
            // forceRead calls GetUserIdThreadSafe() before the property read so the user is resolved again instead
            // of coming from the per-instance value.
            if (forceRead) this.GetUserIdThreadSafe();

            // For deployments routed to InnerCrmUser, this read still checks the session first, so
            // a non-empty session entry is returned even after forceRead.
            return this.CrmUser;
        }

        /// <summary>
        /// ms partner center access to client - offline or online
        /// </summary>
        public bool IsCrmOffline
        {
            get
            {
                // partner center
                CrmOutlookService olService = new CrmOutlookService();

                // A new CrmOutlookService is created on each read, so the offline state is queried
                // every time rather than kept.
                return olService.IsCrmClientOffline;
            }
        }

        #endregion

        #region Private Methods 2011

        /// <summary>
        /// Used as a RemoteCertificateValidationCallback. It returns true only when SslPolicyErrors
        /// is None, so a name mismatch, a chain error or a missing certificate rejects the
        /// connection.
        /// </summary>
        public static bool TrustAllCertificateCallback(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
        {
            // Accept only certificates without policy errors
            return errors == SslPolicyErrors.None;
        }

        #region First Discovery

        /// <summary>
        /// Assigns the discovery service proxy by reading sever URI string and then authenticating via Active Directory etc
        /// </summary>
        /// <param name="serverUri"></param>
        /// <returns></returns>
        [MethodName("CreateDiscoveryService")]
        internal DiscoveryServiceProxy CreateDiscoveryServiceProxy(string serverUri, InitParameters initParams, out IServiceManagement<IDiscoveryService> myDiscoveryServiceManagement)
        {
            // Holding CreationBlocker serialises discovery setup, since the proxy and certificate settings
            // changed below are process-wide ServicePointManager and WebRequest state.
            lock (CreationBlocker)
            {
                // The out parameter is cleared first, so the caller sees null when setup fails
                // before GetDiscoveryProxy assigns it.
                myDiscoveryServiceManagement = null;

                IDebugger debug = null;

                if (Debugger.DebuggingIsActive) debug = Debugger.UserDebugger.StartMemberDebugging("CreateDiscoveryServiceProxy");

                try
                {
                    // Each call appends another copy of TrustAllCertificateCallback to the
                    // process-wide validation delegate.
                    ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(TrustAllCertificateCallback);

                    if (initParams.UseWebProxy)
                    {
                        if (Debugger.DebuggingIsActive && debug != null) debug.Information("Use Proxy");
                        // In both branches DisableDefaultProxy takes precedence: a null default
                        // proxy means later requests use no proxy at all.
                        if (initParams.DisableDefaultProxy)
                        {
                            WebRequest.DefaultWebProxy = null;
                        }
                        else
                        {
                            // With UseWebProxy, a ALVORIAWebProxy built from initParams becomes
                            // the default proxy for all later WebRequests in the process.
                            WebRequest.DefaultWebProxy = new ALVORIAWebProxy(initParams);
                        }
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive && debug != null) debug.Information("Use Proxy");
                        if (initParams.DisableDefaultProxy)
                        {
                            WebRequest.DefaultWebProxy = null;
                        }
                        else
                        {
                            // Without UseWebProxy, the stored proxy Proxy is put back, so a custom
                            // proxy from an earlier call does not stay in effect.
                            WebRequest.DefaultWebProxy = Proxy;
                        }
                    }

                    if (Debugger.DebuggingIsActive && debug != null) debug.Information("Discovery URL: " + serverUri);

                    DiscoveryServiceProxy dsp = GetDiscoveryProxy(serverUri, initParams, out myDiscoveryServiceManagement, false);

                    // The proxy is handed back unchanged; ConnectToDiscovery sets its timeout
                    // afterwards.
                    return dsp;
                }
                catch (ADAL.AdalException adalEx)
                {
                    // ADAL authentication errors skip the logging and ThrowOnException handling
                    // and always reach the caller.
                    throw adalEx;
                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive && debug != null)
                    {
                        debug.Error(ex);
                        // Walks the InnerException chain to its end, so each nested cause is
                        // logged and not only the outermost one.
                        for (Exception innerException = ex.InnerException;
                            innerException != null;
                            innerException = innerException.InnerException)
                        {
                            debug.InnerError(innerException);
                        }
                        debug.LastException = ex;
                    }
                    // With ThrowOnException off, the failure ends here and null is returned, so
                    // callers must handle a null proxy.
                    if (Debugger.ThrowOnException)
                    {
                        throw ex;
                    }
                    if (Debugger.DebuggingIsActive && debug != null)
                    {
                        debug.Information("Method Crmservice::ConnectToMsCrm finished with errors");
                    }

                    return null;
                }
                finally
                {
                    if (Debugger.DebuggingIsActive && debug != null) debug.StopMemberDebugging();
                }

            }
        }
        #endregion

        #region Second discovery and organization detail

        /// <summary>
        /// Second discovery used to decide target in cloud or on prem
        /// </summary>
        /// <param name="discoveryServiceUrl"></param>
        /// <returns></returns>
        [MethodName("ConnectToDiscovery")]
        protected DiscoveryServiceProxy ConnectToDiscovery(string discoveryServiceUrl)
        {
            // Works on the shared _initParams rather than a parameter; the timeout below and the
            // parameters handed to CreateDiscoveryServiceProxy come from it.
            InitParameters InitParams = _initParams;
            IDebugger debug = null;

            if (Debugger.DebuggingIsActive) debug = Debugger.UserDebugger.StartMemberDebugging("ConnectToDiscovery");

            try
            {
                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Try Outer block");

                DiscoveryServiceProxy dsp = null;

                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Start secured TLS stream");

                // Combines the current callback with TrustAllCertificateCallback and assigns the
                // result back, the same effect as +=. CreateDiscoveryServiceProxy then appends the
                // callback once more.
                RemoteCertificateValidationCallback callBack = ServicePointManager.ServerCertificateValidationCallback + new RemoteCertificateValidationCallback(TrustAllCertificateCallback);

                ServicePointManager.ServerCertificateValidationCallback = callBack;

                IServiceManagement<IDiscoveryService> myDiscoveryServiceManagement = null;

                try
                {
                    if (Debugger.DebuggingIsActive && debug != null) debug.Information("Try Full Server to server");

                    dsp = CreateDiscoveryServiceProxy(discoveryServiceUrl, InitParams, out myDiscoveryServiceManagement);

                    // Whatever the call left in the out variable, including null after a failure
                    // it handled itself, replaces discoServiceManagement.
                    this.discoServiceManagement = myDiscoveryServiceManagement;
                }
                catch (ADAL.AdalException adalEx)
                {
                    throw adalEx;
                }
                catch (Exception exception)
                {
                    // CreateDiscoveryServiceProxy returns null for its own non-ADAL errors unless
                    // Debugger.ThrowOnException is set, so non-ADAL exceptions arrive here only in
                    // that mode.
                    if (Debugger.DebuggingIsActive && debug != null) debug.Error("Inner block found exception", exception);

                    // The retry happens once, and only for Live ID authentication: the device file
                    // is cleared through DeviceIdManager before trying again. A second failure
                    // goes to the outer catch. The out variable still holds any value written
                    // before the failure, because out arguments are passed by reference.
                    if (myDiscoveryServiceManagement != null && myDiscoveryServiceManagement.AuthenticationType == AuthenticationProviderType.LiveId)
                    {
                        DeviceIdManager.ClearDeviceFile(null);

                        dsp = CreateDiscoveryServiceProxy(discoveryServiceUrl, InitParams, out myDiscoveryServiceManagement);

                        this.discoServiceManagement = myDiscoveryServiceManagement;
                    }
                    else
                    {
                        throw exception;
                    }
                }

                // TimeSpan(0, minutes, 0) means zero hours, the configured minutes and zero
                // seconds; for example, TimeOutAsMinutes 5 gives each discovery call a 5-minute
                // timeout. The timeout is not set when the proxy is null.
                if (dsp != null)
                    dsp.Timeout = new TimeSpan(0, InitParams.TimeOutAsMinutes, 0);

                if (Debugger.DebuggingIsActive && debug != null)
                {
                    if (dsp != null)
                        debug.Information("Returning details object of count: " + dsp.ToString());
                    else
                        debug.Information("Returning null object ");
                }
                return dsp;
            }
            catch (ADAL.AdalException adalEx)
            {
                throw adalEx;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debug != null)
                {
                    debug.Error(ex);
                    for (Exception innerException = ex.InnerException;
                        innerException != null;
                        innerException = innerException.InnerException)
                    {
                        debug.InnerError(innerException);
                    }
                    debug.LastException = ex;
                }
                // As in CreateDiscoveryServiceProxy, errors become a null result unless
                // ThrowOnException is set. CrmOrganisations passes that result on to
                // DiscoverOrganizations.
                if (Debugger.ThrowOnException)
                {
                    throw ex;
                }
                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Outer method finished with errors - return null");

                return null;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debug != null) debug.StopMemberDebugging();
            }
        }
        #endregion

        #region Organization Details
        /// <summary>
        /// fill all organizations in the list with every users org infoabout
        /// different user can have varying endpoints based on their profile at
        /// this server
        /// </summary>
        [MethodName("CrmOrganisations")]
        public List<OrganizationDetail> CrmOrganisations(InitParameters inInitParams)
        {
            // The incoming parameters are adopted only when none are set yet; later calls keep the
            // first _initParams, and the URI below is built from _initParams, not inInitParams.
            if (this._initParams == null)
            {
                this._initParams = inInitParams;
            }

            IDebugger debug = null;

            if (Debugger.DebuggingIsActive) debug = Debugger.UserDebugger.StartMemberDebugging("CrmOrganisations");
            // Global server-to-server discovery is used when local discovery is off and a
            // Server2ServerConnectionDisco value is set; both are read from the inInitParams of
            // this call.
            if (!inInitParams.UseLocalDiscovery && !string.IsNullOrEmpty(inInitParams.Server2ServerConnectionDisco))
            {
                // Each discovered organization is mapped field by field into an
                // OrganizationDetail; no endpoints are copied on this path.
                return ALVORIA.CrmDataProvider.ADAL.Server2Server.GlobalDiscovery.Organizations(inInitParams, null).Organizations.Select(x => new OrganizationDetail()
                {
                    FriendlyName = x.FriendlyName,
                    OrganizationId = x.OrganizationId,
                    OrganizationVersion = x.OrganizationVersion,
                    UniqueName = x.UniqueName,
                    UrlName = x.UrlName
                }).ToList();
            }

            // A non-null result from Server2ServerConnection() is returned before any tooling or discovery connection
            // is attempted.
            if (Server2ServerConnection() != null)
            {
                // Server2ServerConnection() is called a second time to read Organizations, rather
                // than the first result being reused.
                return Server2ServerConnection().Organizations;
            }

            CrmServiceClient olClient;

            // A non-null tooling client from SetHybridToolingProxy ends the method inside this
            // block; the discovery service further down runs only when it returns null.
            olClient = SetHybridToolingProxy(inInitParams);

            if (olClient != null)
            {
                // The dialog appears only when EnableOrgQuery is set, because && stops at a false
                // first operand. Answering Yes leaves the empty branch and falls through to
                // ToolingConnectionOrganizations. No, or EnableOrgQuery off, returns just the
                // connected organization.
                if (EnableOrgQuery && MessageBox.Show("Returning " + olClient.ConnectedOrgFriendlyName + " - Unique name " + olClient.ConnectedOrgUniqueName + "Continue to GLD discovery", "Pure Task Manager", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                }
                else
                {
                    OrganizationDetail detail = new OrganizationDetail();
                    detail.FriendlyName = olClient.ConnectedOrgFriendlyName;
                    detail.UniqueName = olClient.ConnectedOrgUniqueName;
                    detail.OrganizationVersion = olClient.ConnectedOrgVersion.ToString();
                    // The endpoint list is cleared before the connected organization's published
                    // endpoints are added, so it holds only those.
                    detail.Endpoints.Clear();

#pragma warning disable CS0618
                    // CS0618 is the warning for obsolete members; it is silenced only around this
                    // use of ConnectedOrgPublishedEndpoints.
                    detail.Endpoints.AddRange(olClient.ConnectedOrgPublishedEndpoints);
#pragma warning restore CS0618

                    List<OrganizationDetail> olDetails = new List<OrganizationDetail>();

                    olDetails.Add(detail);

                    return olDetails;
                }

                return ToolingConnectionOrganizations(inInitParams);
            }

            #region Technical User folder terminal services access

            // orgdetails stays null until discovery succeeds; the final catch uses it only to
            // choose its log message.
            List<OrganizationDetail> orgdetails = null;

            try
            {
                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Try Outer block - inside TU");
                // Only crmLive connections are checked against the domain, and only when a user
                // name is set or integrated security is off.
                if (inInitParams != null && inInitParams.CrmConnectionType == ALVORIA.CrmDataProvider.Helper.Definitions.eCrmConnectionType.crmLive)
                {
                    if (Debugger.DebuggingIsActive && debug != null) debug.Information("Crm : Check user credentials");

                    if (!(string.IsNullOrEmpty(inInitParams.UserName)) || inInitParams.WebServiceIntegratedSecurity == false)
                    {
                        if (Debugger.DebuggingIsActive && debug != null) debug.Information("Create Domain Context");
                        // When no domain can be reached, the resulting exception is ignored by the
                        // catch below and discovery goes on.
                        using (PrincipalContext ctx = new PrincipalContext(ContextType.Domain))
                        {
                            if (Debugger.DebuggingIsActive && debug != null) debug.Information("Crm : Network > Validate User");
                            // The result of ValidateCredentials is only logged; the method
                            // continues to discovery either way.
                            if (!ctx.ValidateCredentials(inInitParams.UserName, jw.bkb(inInitParams.UserPassword)))
                            {
                                // not working or passwort incorrect
                                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Crm : User is invalid");
                            }

                            if (Debugger.DebuggingIsActive && debug != null) debug.Information("Crm : User is Valid");
                        }
                    }
                }

            }
            catch (Exception adEx)
            {
                // ArgumentOutOfRangeException is rethrown; any other error from the domain check
                // is ignored.
                if (adEx is ArgumentOutOfRangeException)
                {
                    throw;
                }
                // we are not domain connected
            }

            try
            {
                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Try Outer block");
                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Build discovery URI");

                string serverUri = string.Empty;
                // For Microsoft 365 the scheme is always https, whatever HttpsDiscovery says.
                if (_initParams.IsMSO365)
                {
                    serverUri = "https://";
                    // Any scheme the name carries is replaced by https, with no slash left over.
                    serverUri += string.Format("{0}/XRMServices/2011/Discovery.svc",
                        _initParams.CrmDiscoveryName.Substring(_initParams.CrmDiscoveryName.IndexOf(@"//") + 1).TrimStart('/'));
                }
                else
                {
                    // HttpsDiscovery chooses the scheme only when the name carries none.
                    if (_initParams.HttpsDiscovery == true)
                    {
                        serverUri = "https://";
                    }
                    else
                    {
                        serverUri = "http://";
                    }

                    // When the name already starts with a scheme (http or https), the prefix chosen
                    // above is dropped and the name is used as given.
                    if (_initParams.CrmDiscoveryName.Like("http*://*"))
                    {
                        serverUri = string.Format("{0}/XRMServices/2011/Discovery.svc", _initParams.CrmDiscoveryName);
                    }
                    else
                    {
                        serverUri += String.Format("{0}/XRMServices/2011/Discovery.svc", _initParams.CrmDiscoveryName);
                    }
                }

                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Discovery URI: " + serverUri);

                try
                {
                    // ConnectToDiscovery handles its own non-ADAL errors unless ThrowOnException
                    // is set, so the SqlException branch below is reachable only in that mode.
                    _discoveryProxy = ConnectToDiscovery(serverUri);
                }
                catch (System.Data.SqlClient.SqlException)
                {
                    if (Debugger.DebuggingIsActive && debug != null) debug.Information("Pausing for 2 minutes, then retry");

                    // 120000 ms is two minutes, during which the thread blocks. The single retry
                    // is not caught here, so a second SqlException goes to the outer catch, where
                    // it becomes the generic communication exception.
                    System.Threading.Thread.Sleep(120000);
                    _discoveryProxy = ConnectToDiscovery(serverUri);

                    if (Debugger.DebuggingIsActive && debug != null) debug.Information("Retry successful");
                }

                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Get org details...");

                // The proxy is cast to IDiscoveryService for DiscoverOrganizations, and its
                // results are copied into a new list.
                orgdetails = new System.Collections.Generic.List<OrganizationDetail>(DiscoverOrganizations((IDiscoveryService)_discoveryProxy));

                if (Debugger.DebuggingIsActive && debug != null)
                {
                    if (orgdetails != null)
                        debug.Information("Returning details object of count: " + orgdetails.ToString());
                    else
                        debug.Information("Returning null object ");
                }

                return orgdetails;
            }
            catch (ADAL.AdalException adalEx)
            {
                throw adalEx;
            }
            catch (Exception alvoRiaException)
            {
                if (Debugger.DebuggingIsActive && debug != null) debug.Error("Exception in org service discovery", alvoRiaException);

                // The fault is taken from the exception itself, or from its inner exception when
                // that is a FaultException; the inner one wins when both are faults.
                FaultException discoveryFault = alvoRiaException as FaultException;

                if (alvoRiaException.InnerException != null && alvoRiaException.InnerException is FaultException)
                    discoveryFault = alvoRiaException.InnerException as FaultException;

                if (discoveryFault != null)
                {
                    if (Debugger.DebuggingIsActive && debug != null) debug.Information("Catching Discovery Security Fault");

                    string errorCode = string.Empty;

                    // A fault that is not wrapped (no inner exception) keeps an empty error code,
                    // so it is logged and handled below like any fault that is not recovered.
                    if ((FaultException)alvoRiaException.InnerException != null)
                    {
                        // SubCode.Name carries the SOAP fault sub-code; only
                        // MessageSecurityVerificationFailed starts credential recovery below.
                        errorCode = ((FaultException)alvoRiaException.InnerException).Code.SubCode.Name;
                    }

                    if (Debugger.DebuggingIsActive && debug != null) debug.Information("Error Code :" + errorCode);

                    CredentialsContainer inPassword = null;

                    // Credential recovery only runs for a message-security failure with
                    // AdvancedExceptionHandling on; OnInstanceAuthenticationFailure is asked first, OnAuthenticationFailure only when OnInstanceAuthenticationFailure is
                    // unset.
                    if (errorCode == "MessageSecurityVerificationFailed" && AdvancedExceptionHandling == true)
                    {
                        // the action delegate is used for returning the change credentials - we can have an independent 
                        // CredentialChange action for Crm service and technical user classes to support various
                        // deployments

                        if (OnInstanceAuthenticationFailure != null)
                            inPassword = OnInstanceAuthenticationFailure(null, inInitParams);
                        else if (OnAuthenticationFailure != null)
                        {
                            inPassword = OnAuthenticationFailure(null, inInitParams);
                        }

                        // Credentials returned by a delegate are written into inInitParams, and
                        // the whole lookup runs again as a recursive call; a fault in that call
                        // passes through this same handling. UpdateToProfile runs only after the
                        // retry has returned.
                        if (inPassword != null)
                        {
                            if (inPassword != null)
                            {
                                // These changes reach the retry's discovery step only when
                                // inInitParams is the same object as _initParams, as after the
                                // first call adopted it.
                                inInitParams.UserName = inPassword.UserName;
                                inInitParams.UserPassword = inPassword.Password;

                                if (!string.IsNullOrEmpty(inPassword.Domain))
                                {
                                    // The domain is replaced only when one was returned; an empty
                                    // domain keeps the earlier value.
                                    inInitParams.UserDomain = inPassword.Domain;
                                }

                                List<OrganizationDetail> result = CrmOrganisations(inInitParams);
                                inInitParams.UpdateToProfile(inInitParams.ActiveProfile,
                                    inInitParams.ProfileName);

                                return result;
                            }
                            else
                            {
                                throw alvoRiaException.InnerException;
                            }
                        }
                        else if (AutomaticCredentialsUpdate == true)
                        {
                            // This dialog is reached only when neither delegate produced
                            // credentials; it is prefilled from the current user name and stored
                            // password.
                            inPassword = FrmRequestCredentialsDetailed.GetLogin(inInitParams, null, "Wrong CRM Username or password - use ALVORIA Credentials ?", inInitParams.UserName, jw.bkb(inInitParams.UserPassword));
                            if (inPassword != null)
                            {
                                inInitParams.UserName = inPassword.UserName;
                                inInitParams.UserPassword = inPassword.Password;

                                if (!string.IsNullOrEmpty(inPassword.Domain))
                                {
                                    inInitParams.UserDomain = inPassword.Domain;
                                }

                                // Only this dialog path calls ResetLoginCredentials before
                                // retrying; the delegate path retries without it.
                                inInitParams.ResetLoginCredentials();
                                List<OrganizationDetail> result = CrmOrganisations(inInitParams);
                                inInitParams.UpdateToProfile(inInitParams.ActiveProfile,
                                    inInitParams.ProfileName);

                                return result;
                            }
                            else
                            {
                                // Cancelling the dialog rethrows the inner exception of the caught
                                // one.
                                throw alvoRiaException.InnerException;
                            }

                        }
                    }
                }
                else
                {
                    // Any exception that yields no FaultException ends here as a new exception
                    // with a fixed message, and skips the logging and ThrowOnException steps
                    // below.
                    throw new Exception("Communication Exception - Contact CRM Support");
                }

                // Reached for faults with another code, when AdvancedExceptionHandling is off, or
                // when neither the delegates nor AutomaticCredentialsUpdate supply credentials.
                if (Debugger.DebuggingIsActive && debug != null)
                {
                    debug.Error(alvoRiaException);
                    for (Exception innerException = alvoRiaException.InnerException;
                        innerException != null;
                        innerException = innerException.InnerException)
                    {
                        debug.InnerError(innerException);
                    }
                    debug.LastException = alvoRiaException;
                }

                // With ThrowOnException off, a discovery fault ends as a null list, as in the
                // other discovery methods.
                if (Debugger.ThrowOnException)
                {
                    throw alvoRiaException;
                }

                if (Debugger.DebuggingIsActive && debug != null)
                {
                    if (orgdetails != null)
                        debug.Information("Returning details object after error");
                    else
                        debug.Information("Outer method finished with errors - return null");
                }

                return null;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debug != null) debug.StopMemberDebugging();
            }
            #endregion
        }

        #endregion
        #endregion
    }
}
