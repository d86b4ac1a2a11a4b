/*
 * Connects to a Dynamics CRM/365 organization service and holds the connection state that the rest
 * of the class works from: the proxies, the init parameters, cached identity and organization
 * data. The parameterised constructor attaches a caller's authentication-failure handler only
 * while it connects, and connects under a static lock so that two instances never build their
 * channels at the same time. ServiceProxy and CreateProxyInstance choose among a standard proxy, a
 * generic organization proxy with an optional invoker, and a server-to-server connection.
 * WhoAmIResponse looks up the current user's identity in three places: the HTTP session, then an
 * instance field, then a live WhoAmIRequest, which may be refined through an external-id lookup on
 * the discovery service.
 */
namespace ALVORIA.CrmDataProvider.WebService
{
    // System Imports
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Runtime.Serialization.Formatters;
    using System.Xml.Serialization;
    using System.Web.Services.Description;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using Encoding = System.Text.Encoding;
    using Uri = System.Uri;
    using System.Threading;

    // AD Imports
    using Microsoft.IdentityModel;
    using Microsoft.IdentityModel.Protocols;

    // Xrm Sdk Imports
    using Microsoft.Crm.Sdk.Messages;
    using Microsoft.Xrm.Sdk;
    using Microsoft.Xrm.Sdk.Client;
    using Microsoft.Xrm.Sdk.WebServiceClient;
    using Microsoft.Xrm.Sdk.Discovery;
    using TimeZoneInfo = System.TimeZoneInfo;
    using Version = System.Version;

    //Entity
    using global::CrmDataProvider.CRMWebService;
    using ALVORIA.CrmDataProvider.Helper;
    using Microsoft.Xrm.Sdk.Query;
    using PerfectCoding;
    using ALVORIA.CrmDataProvider.ADAL.Server2Server;
    using ALVORIA.CrmDataProvider.Interfaces;
    using Microsoft.Xrm.Tooling.Connector;
    using System.Net.NetworkInformation;

    /// <summary>
    /// Provides methods for connecting and communicating with a Dynamics CRM/365 organization service
    /// </summary>
    public partial class CrmService2011:ICrmCommunication
	{
        /// <summary>
        /// Indicates whether proxy types are enabled
        /// </summary>
        public static bool EnableProxyTypes = true;

        /// <summary>
        /// Event for Online Type Mismatch Exception
        /// </summary>
        public static event OnlineTypeMismatchEvent OnOnlineTypeMismatch;

        /// <summary>
        /// Static Event for authentication failure
        /// </summary>
        public static event AuthenticationFailure OnAuthenticationFailure;

        /// <summary>
        /// Instance event for authentication failure
        /// </summary>
        public event AuthenticationFailure OnInstanceAuthenticationFailure;

        /// <summary>
        /// Static backing field, so its value is shared by every instance in the process and starts
        /// as false.
        /// </summary>
        private static bool _automaticCredentialsUpdate = false;
        /// <summary>
        /// Allows to disable or enable automatic credentials update
        /// </summary>
        public static bool AutomaticCredentialsUpdate
        {
            get
            {
                return _automaticCredentialsUpdate;
            }
            set
            {
                _automaticCredentialsUpdate = value;
            }
        }

        /// <summary>
        /// Disable advanced exception handling
        /// </summary>
        public static bool AdvancedExceptionHandling
        {
            get
            {
                // Reads the static advExceptionHandling field, which starts as true; setting it
                // changes behaviour for all instances, not only this one.
                return advExceptionHandling;
            }
            set
            {
                advExceptionHandling = value;
            }
        }

        /// <summary>
        /// Wrapper that CreateProxyInstance builds on first use and reuses after that; once it is
        /// set, later changes to the proxy fields below do not reach it.
        /// </summary>
        private IPTMOrganizationProxy _organizationProxy = null;
        /// <summary>
        /// When set, this proxy wins everywhere: ServiceProxy returns it directly and
        /// CreateProxyInstance wraps it before looking at any other field.
        /// </summary>
        private OrganizationServiceProxy _proxyStandard = null;
        private IOrganizationService _orgServiceProxy = null;
        /// <summary>
        /// Factory for the organization service; CreateProxyInstance prefers it over
        /// _orgServiceProxy, but only when _orgServiceProxy is also non-null.
        /// </summary>
        private Func<IOrganizationService> _proxyInvoker=null;
        private AdalCore _adal = null;

        private OrganizationServiceContext _serviceContext = null;
        private IServiceManagement<IOrganizationService> _orgServiceManagement = null;
        private SecurityTokenResponse _securityTokenResponse = null;

        private DiscoveryServiceProxy _discoveryProxy = null;
        /// <summary>
        /// Provides access to the discovery server management API.
        /// </summary>
        public IServiceManagement<IDiscoveryService> discoServiceManagement;

        static readonly object CreationBlocker = new Object();
        /// <summary>
        /// This object server to block any attempt of multiple proxy
        /// </summary>
        public static object channelConstructorLock = new object();

        /// <summary>
        /// Static web proxy, filled once by the static constructor with the system default proxy.
        /// </summary>
        private static System.Net.IWebProxy Proxy = null;                        //Web Proxy Credential
        private static bool advExceptionHandling = true;
        /// <summary>
        /// Flag that the ErrorOccured getter clears each time it is read.
        /// </summary>
        private bool _forceCredentialRenew = false;
        private bool _errorOccured = false;

        /// <summary>
        /// Read by ServerName, Https, TimeOut, LinkedOrganization and WhoAmIResponse; the
        /// parameterless constructor does not assign it.
        /// </summary>
        private InitParameters _initParams;
        private UserSettings _userSettings;
        /// <summary>
        /// External identity value used by WhoAmIResponse to look up the CRM user; domain spoofing
        /// rewrites this field in place.
        /// </summary>
        private string _ifdEigenvalue;
        /// <summary>
        /// Second external id, tried only when the lookup by _ifdEigenvalue returns an empty user
        /// id.
        /// </summary>
        private string _azureUsername;
        private string _organizationText = string.Empty;
        private Guid _currentUserId = Guid.Empty;
        private Dictionary<string, int> _entityTypeCodes = new Dictionary<string, int>();
        private string _crmVersionText;
        private TimeZoneInfo _userTimeZone;
        private bool _isConnected;
        private CrmServiceClient _crmServiceClient;
        private Dictionary<string, string> _nameMappings = new Dictionary<string, string>()
        {
            { "Key1", "Value1" },
            { "Key2", "Value2" },
            { "Key3", "Value3" },
            { "Key4", "Value4" },
            { "Key5", "Value5" },
            { "Key6", "Value6" }
        };
        private string _firstDefaultText = "";
        private string _secondDefaultText = "";
        private CrmServiceClient _clonedCrmServiceClient;

        /// <summary>
        /// Enables queries on the organization
        /// </summary>
        public static bool EnableOrgQuery = false;

        /// <summary>
        /// Security token response of the organization service
        /// </summary>
        public SecurityTokenResponse OrganizationTokenResponse;

        private int _requestCounter;
        private bool _isCrmOffline;
        private string _errorMessage;
        private bool _traceFetchRuntime;
        private string webApplicationUrl;
        private static readonly object lockAllBindings = new object();

        /// <summary>
        /// The handler is passed as Delegate and cast to AuthenticationFailure, so a delegate of
        /// any other type throws InvalidCastException before the connection is attempted.
        /// </summary>
        public CrmService2011(InitParameters inInitParams, Delegate inOnInstanceAuthenticationFailure = null)
        {
            // Debug pattern used throughout: cDebug exists only while debugging is active, and
            // every log call checks both conditions again.
            IDebugger cDebug = null;
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                cDebug = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
            }

            try
            {
#pragma warning disable IDE0031 // Utiliser la propagation de la valeur null
                // Subscribing before connecting means authentication failures raised while
                // ConnectCRMServiceWithParameters runs reach the caller's handler.
                if (inOnInstanceAuthenticationFailure != null)
                {
                    OnInstanceAuthenticationFailure += (AuthenticationFailure)inOnInstanceAuthenticationFailure;
                }
#pragma warning restore IDE0031 // Utiliser la propagation de la valeur null

                // The if has no braces and guards only the log call; the two lines after it run on
                // every construction.
                if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                    cDebug.Information("Enabling trace set to first before constructor...");

                    TraceFetchRuntime = false;
                    // Global proxy settings are applied outside the lock, before the connection is
                    // made.
                    inInitParams.HandleGlobalProxySettings(cDebug);

                // channelConstructorLock is public and static, so all constructions in the process
                // run one at a time, and other code can take the same lock to wait for them.
                lock (channelConstructorLock)
                {
                    ConnectCRMServiceWithParameters(inInitParams);
                }
            }
            finally {
                if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                    cDebug.StopMemberDebugging();

#pragma warning disable IDE0031 // Utiliser la propagation de la valeur null
                // Removed in finally, so the handler only ever sees failures from this
                // construction, whether the connection succeeded or threw.
                if (inOnInstanceAuthenticationFailure != null)
                {
                    OnInstanceAuthenticationFailure -= (AuthenticationFailure)inOnInstanceAuthenticationFailure;
                }
#pragma warning restore IDE0031 // Utiliser la propagation de la valeur null
            }
        }

        /// <summary>
        /// Create object without initializing it
        /// </summary>
        public CrmService2011()
        {
            IDebugger cDebug = null;
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                cDebug = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
            }

            try
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                    cDebug.Information("CrmService2011 just created but not initialised");

                // Nothing is connected and _initParams keeps its default value, so members that
                // depend on it must not be used until the instance has been initialised some other
                // way.
                TraceFetchRuntime = false;
            }
            finally
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                    cDebug.StopMemberDebugging();
            }
        }
        /// <summary>
        /// Static constructor of class
        /// </summary>
        static CrmService2011()
        {
            // Runs once per application domain, the first time the type is used, so later changes
            // to WebRequest.DefaultWebProxy are not picked up here.
            if (Proxy == null)
            {
                Proxy = System.Net.WebRequest.DefaultWebProxy;
            }
        }

        /// <summary>
        /// Create proxy from the available service instances
        /// </summary>
        private IPTMOrganizationProxy CreateProxyInstance()
        {
            // Wrapper priority is _proxyStandard, then _proxyInvoker, then _orgServiceProxy; if
            // none of them is set the method returns null and will try again on the next call.
            if (_organizationProxy == null)
            {
                if (_proxyStandard != null)
                {
                    _organizationProxy = new ALVORIAOrganizationProxy(_proxyStandard);
                }
                else if (_orgServiceProxy != null)
                {
                    // Invoker wrapping happens only inside this branch, so an invoker set without
                    // _orgServiceProxy is ignored.
                    if (_proxyInvoker != null)
                    {
                        _organizationProxy = new ALVORIAOrganizationProxy(_proxyInvoker);
                    }
                    else
                    {
                        _organizationProxy = new ALVORIAOrganizationProxy(_orgServiceProxy);
                    }
                }
            }
            return _organizationProxy;
        }

        /// <summary>
        /// Provides access to the proxied instance of a app service client.
        /// </summary>
        public IOrganizationService ServiceProxy
        {
             get {
                // If we're using the standard proxy, return it
                if (_proxyStandard != null)
                {
                    // With a standard proxy the server-to-server logic below never runs.
                    return _proxyStandard;
                }

                try
                {
                    IDebugger cDebug = null;
                    if (PerfectCoding.Debugger.DebuggingIsActive)
                    {
                        cDebug = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
                    }

                    try {
                    // Yet need to create proxy
                    if (_orgServiceProxy != null && this._initParams.Server2ServerEnabled)
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                            cDebug.Information("Enable server to server communication. (Northwind)");

                        // Override previously defined instance
                        _orgServiceProxy = Server2ServerConnection().OrganizationWebProxyClient;
                        _proxyInvoker = Server2ServerConnection().OrganizationWebProxyClientInvoker;

                        if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                            cDebug.Information("_proxyInvoker has been intialised");
                    }
                    } catch(Exception e)
                        {
                        if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                            cDebug.Error("ERROR: Unable to initialise " + nameof(_proxyInvoker));
                    }finally
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                            cDebug.StopMemberDebugging();
                    }

                    // Server2ServerConnection() is called here whatever Server2ServerEnabled says;
                    // if it returns null, _orgServiceProxy is used, and if it or the cast throws,
                    // the empty catch leads to the same fallback at the end.
                    return (IOrganizationService)Server2ServerConnection() ?? _orgServiceProxy;
                }catch
                {
                }

                return _orgServiceProxy;
            }
        }


        /// <summary>
        /// Cleans up the dependencies of a service
        /// </summary>
        public void DisposeProvider()
        {
            // Do we have the standard proxy
            if (_proxyStandard != null)
            {
                // Yes, so dispose it
                _proxyStandard.Dispose();
            }
            else
            {
                // Probably the v4 ServiceProxy, so dispose it
                if (_orgServiceProxy != null)
                {
                    ((AdalCore)_orgServiceProxy).Proxy.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Set and read only through ParentConnection; this class does not fill it itself.
        /// </summary>
        private ManagedConnection parentConnection;
        /// <summary>
        /// Connection that owns this service
        /// </summary>
        public ManagedConnection ParentConnection
        {
            get
            {
                return parentConnection;
            }
            set
            {
                parentConnection = value;
            }
        }

        /// <summary>
        /// Used to Update Linked Organization . 
        /// </summary>
        public void ResetLinkedOrganization()
        {
            // Clears the cache so the next read of LinkedOrganization queries CRM again.
            linkedOrganization = null;
        }

        private Organization linkedOrganization;
        /// <summary>
        /// Property to get Linked Organization.
        /// </summary>
        public Organization LinkedOrganization
        {
            get
            {
                // Lazy load in two round trips: the current user's business unit with only
                // organizationid, then that organization with all columns; the result is cached
                // until ResetLinkedOrganization or the setter changes it.
                if (linkedOrganization == null)
                { 
                    // The as-cast gives null if Retrieve returns a different type, and the next
                    // line would then throw NullReferenceException.
                    BusinessUnit businessUnit = Retrieve("businessunit", GetCurrentCrmUser().BusinessUnitId, new Microsoft.Xrm.Sdk.Query.ColumnSet("organizationid")) as BusinessUnit;
                    if (_initParams.IsAzureConnected)
                    {
                        linkedOrganization = Retrieve("organization", businessUnit.OrganizationId.Id, new Microsoft.Xrm.Sdk.Query.ColumnSet(true)) as Organization;
                    }
                    else
                    {
                        linkedOrganization = Retrieve("organization", businessUnit.OrganizationId.Id, new Microsoft.Xrm.Sdk.Query.ColumnSet(true)) as Organization;
                    }


                }
                return linkedOrganization;
            }
            set
            {
                linkedOrganization = value;
            }
        }

        /// <summary>
        /// Allows to populate all that you need on the organisation.
        /// </summary>
        /// <param name="inRetrieveColumns"></param>
        /// <returns></returns>
        public Organization LinkedOrganizationForUpdate(params string[] inRetrieveColumns)
        {
            // Never cached and never touches linkedOrganization: each call makes the same two
            // round trips and returns only the requested columns, and with no column names the
            // ColumnSet asks for no attributes.
            BusinessUnit businessUnit = Retrieve("businessunit", GetCurrentCrmUser().BusinessUnitId, new Microsoft.Xrm.Sdk.Query.ColumnSet("organizationid")) as BusinessUnit;
            Organization organization= Retrieve("organization", businessUnit.OrganizationId.Id, new Microsoft.Xrm.Sdk.Query.ColumnSet(inRetrieveColumns)) as Organization;

            return organization;
        }

        /// <summary>
        /// Defaults to true; the setter below only logs and stores the value.
        /// </summary>
        private bool doNotUseCrmImpersonator = true;
        /// <summary>
        /// Indicates whether the CRM impersonator must not be used
        /// </summary>
        public bool DoNotUseCrmImpersonator
        {
            get
            {
                return doNotUseCrmImpersonator;
            }
            set
            {
                IDebugger cDebug = null;
                if (PerfectCoding.Debugger.DebuggingIsActive)
                {
                    cDebug = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
                }

                try
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                        cDebug.Information("DoNotUseCrmImpersonator: " + value.ToString());

                    doNotUseCrmImpersonator = value;
                }
                finally
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                        cDebug.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Value that indicates if any error has occurred in any function 
        /// using this instance of CrmService2011
        /// </summary>
        public bool ErrorOccured
        {
            get
            {
                // Read-and-reset: the first read after an error returns true and clears the flag,
                // so a second read returns false unless another error has occurred.
                bool cReturnValue = _errorOccured;
                _errorOccured = false;
                return cReturnValue;
            }
        }

        /// <summary>
        /// Returns Server Name
        /// </summary>
        public string ServerName
        {
            // Direct pass-throughs to _initParams; the Https and TimeOut setters change those
            // shared parameters rather than a copy.
            get { return _initParams.CrmServerName; }
        }

        /// <summary>
        /// Value that indicates if Https request is to be used
        /// </summary>
        public bool Https
        {
            get { return _initParams.HttpsConnection;  }
            set { _initParams.HttpsConnection = value; }
        }

        /// <summary>
        /// Timeout value (in Milliseconds) for Web Service calls
        /// </summary>
        public int TimeOut
        {
            get { return _initParams.CrmServiceTimeOut; }
            set { _initParams.CrmServiceTimeOut = value; }
        }

        /// <summary>
        /// Instance-level identity cache, used directly only when there is no HTTP session.
        /// </summary>
        private ALVORIAWhoAmIResponse _whoAmIResponse;
        /// <summary>
        /// Resolves the current user's identity: session cache first, then the instance field, then
        /// a live WhoAmIRequest that may be overridden by a configured user id or refined by an
        /// external-id lookup; the result is cached both ways, and null is returned if the request
        /// fails.
        /// </summary>
        private ALVORIAWhoAmIResponse WhoAmIResponse()
        {
            IDebugger cDebug = null;
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                cDebug = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
            }

            try
            {
                ALVORIAWhoAmIResponse cTmpResponse;
                // The session key is "WHOAMI_" plus the organisation name, so every instance for
                // the same organisation in one web session shares the cached identity.
                if ((System.Web.HttpContext.Current != null) && (System.Web.HttpContext.Current.Session != null) && System.Web.HttpContext.Current.Session["WHOAMI_" + _initParams.OrganisationName] != null)
                {
                    cTmpResponse = (ALVORIAWhoAmIResponse)System.Web.HttpContext.Current.Session["WHOAMI_" + _initParams.OrganisationName];

                    if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                        cDebug.Information("Session whoami userId: " + cTmpResponse.UserId);

                    // A cached entry with an empty user id is removed and the method queries again
                    // instead of returning it.
                    if (cTmpResponse.UserId == Guid.Empty)
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                            cDebug.Information("Cleaning empty WhoAmISession");

                        System.Web.HttpContext.Current.Session["WHOAMI_" + _initParams.OrganisationName] = null;
                    }
                    else
                    {
                        return cTmpResponse;
                    }
                }
                if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                    cDebug.Information("--else Session whoami userId: zero or cached value");

                // When a session exists, the cached field is not returned: control goes on, a
                // fresh WhoAmIRequest is executed, and its result is written back to the session
                // at the end.
                if (_whoAmIResponse != null)
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                        cDebug.Information("Class Level WhoAmIResponse userId: " + _whoAmIResponse.UserId);

                    if ((System.Web.HttpContext.Current != null) && (System.Web.HttpContext.Current.Session != null))
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                            cDebug.Information("Saving Class level WhoAmIResponse 'offline'");
                    }
                    else
                    {
                        return _whoAmIResponse;
                    }
                }

                if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                    cDebug.Information("_whoAmIResponse = null");

                // Retrieve the user id against the current logon credentials from the Web Service
                WhoAmIResponse cResponse = null;
                try
                {
                    // On failure the method returns null and leaves _whoAmIResponse and the
                    // session untouched, so callers must handle a null identity.
                    cResponse = (WhoAmIResponse)this.Execute(new WhoAmIRequest());
                }
                catch (Exception ex)
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                        cDebug.Error("Exception whoami: nil", ex);

                    return null;
                }

                Guid cOrganizationId = cResponse.OrganizationId;

                //Overide userID if OverrideIFDImpersonate
                if (_initParams.OverrideIFDImpersonate != Guid.Empty)
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                        cDebug.Information("Calling PAIDIFDSystemIntegration Service IFDImpersonate at URL: " + _initParams.OverrideIFDImpersonate);

                    _whoAmIResponse = new ALVORIAWhoAmIResponse(cResponse);
                    _whoAmIResponse.OverrideUserId(_initParams.OverrideIFDImpersonate);

                    if ((System.Web.HttpContext.Current != null) && (System.Web.HttpContext.Current.Session != null))
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                            cDebug.Information("Saving IFD Overide WhoAmIResponse userId: " + _whoAmIResponse.UserId);

                        System.Web.HttpContext.Current.Session["WHOAMI_" + _initParams.OrganisationName] = _whoAmIResponse;
                    }
                    return _whoAmIResponse;
                }
                if (!string.IsNullOrEmpty(_ifdEigenvalue))
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                        cDebug.Information("IFDEigenvalue not null");

                    try
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                            cDebug.Information("Finding CRM User By IFDEigenvalue...");

                        // Rewrites the domain part of the external id before the lookup; the
                        // result is stored back in _ifdEigenvalue, so later calls start from the
                        // spoofed value.
                        if (!string.IsNullOrEmpty(_initParams.DomainSpoofing))
                        {
                            if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                                cDebug.Information("DomainSpoofing: " + _initParams.DomainSpoofing + " token: " + _ifdEigenvalue);

                            if (_ifdEigenvalue.Contains("@"))
                            {
                                // Example: "user@old" with DomainSpoofing "new" becomes
                                // "user@new"; with "a@b@c" only "a" is kept, giving "a@new". A
                                // value holding both '@' and '\' takes this branch.
                                string[] eigenvalues = _ifdEigenvalue.Split('@');
                                _ifdEigenvalue = eigenvalues[0] + '@' + _initParams.DomainSpoofing;

                                if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                                    cDebug.Information("New IFD: " + _ifdEigenvalue);
                            }
                            else if (_ifdEigenvalue.Contains("\\"))
                            {
                                string[] eigenvalues = _ifdEigenvalue.Split('\\');
                                _ifdEigenvalue = _initParams.DomainSpoofing + '\\' + eigenvalues[1];

                                if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                                    cDebug.Information("New IFD: " + _ifdEigenvalue);
                            }
                            else
                            {
                                if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                                    cDebug.Information("Unable to parse DomainSpoofing" + _ifdEigenvalue);
                        }

                        }
                        else
                        {
                            if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                                cDebug.Information("No Domain Spoofing");
                    }

                        RetrieveUserIdByExternalIdRequest request = new RetrieveUserIdByExternalIdRequest();
                        request.ExternalId = "" + _ifdEigenvalue;
                        request.OrganizationId = cOrganizationId;

                        if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                        {
                            cDebug.Information("ExternalId: " + _ifdEigenvalue);
                            cDebug.Information("OrganisationId: " + cOrganizationId);
                            cDebug.Information("Call discServer...");
                    }

                        // A null _discoveryProxy throws NullReferenceException here, and the catch
                        // below falls back to the plain WhoAmI identity.
                        RetrieveUserIdByExternalIdResponse response = (RetrieveUserIdByExternalIdResponse)_discoveryProxy.Execute(request);

                        Guid cUserId = Guid.Empty;
                        if (response != null)
                        {
                            cUserId = response.UserId;
                            if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                                cDebug.Information("discServer response: " + cUserId.ToString());

                            // An empty result triggers a second lookup with _azureUsername; that
                            // second response is not null-checked, so a null response ends in the
                            // catch block and the WhoAmI fallback.
                            if (cUserId == Guid.Empty)
                            {
                                if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                                    cDebug.Information("Embeded creadential");

                                request = new RetrieveUserIdByExternalIdRequest();
                                request.ExternalId = "" + _azureUsername;
                                request.OrganizationId = cOrganizationId;

                                response = (RetrieveUserIdByExternalIdResponse)_discoveryProxy.Execute(request);
                                cUserId = response.UserId;

                                if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                                    cDebug.Information("Embedded discServer response: " + cUserId.ToString());
                            }
                        }
                        else
                        {
                            if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                        cDebug.Information("No response from discServer");
                    }

                        // Combines WhoAmI's business unit with the looked-up user id; if the
                        // discovery response was null or both lookups returned empty, the user id
                        // is Guid.Empty, and a session entry holding it is discarded on the next
                        // call.
                        ALVORIAWhoAmIResponse intResponse = new ALVORIAWhoAmIResponse
                                    (
                                    cResponse.BusinessUnitId,
                                    request.OrganizationId,
                                    cUserId
                                    );

                        _whoAmIResponse = intResponse;
                    }
                    catch (Exception ex)
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                            cDebug.Error("Discovery Service Exception getting userid", ex);

                        // Any failure in the lookup keeps the identity that WhoAmI itself
                        // returned.
                        _whoAmIResponse = new ALVORIAWhoAmIResponse(cResponse);
                    }
                }
                else
                {
                    _whoAmIResponse = new ALVORIAWhoAmIResponse(cResponse);
                }

                // Every path that reaches this point writes the result to the session, replacing
                // any entry removed or skipped earlier.
                if ((System.Web.HttpContext.Current != null) && (System.Web.HttpContext.Current.Session != null))
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                        cDebug.Information("Save WhoAmIResponse " + _whoAmIResponse.UserId.ToString());

                    System.Web.HttpContext.Current.Session["WHOAMI_" + _initParams.OrganisationName] = _whoAmIResponse;
                }
                return _whoAmIResponse;
            }
            finally
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && cDebug != null)
                    cDebug.StopMemberDebugging();
            }
        }//End WhoAmIResponse
    }
}
