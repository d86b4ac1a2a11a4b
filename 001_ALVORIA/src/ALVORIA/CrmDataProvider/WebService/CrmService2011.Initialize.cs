/*
 * Sets up the connection a CrmService2011 instance uses to talk to Dynamics CRM, choosing among a
 * local offline client, a server-to-server ADAL connection, another API communicator, or discovery
 * of an organization by name. ConnectCrm is the dispatcher: it resets login credentials, then
 * tries each path in that order and returns at the first one that applies. ConnectCrmAzureToOnline
 * builds an authenticated OrganizationServiceProxy from the discovery URL and impersonates the CRM
 * user matched by e-mail, caching the result in the web session. Server2ServerConnection creates
 * the ADAL object on first use and caches it in _adal, so repeated calls reuse the first
 * connection. Connection failures are logged through the debugger and rethrown only when
 * Debugger.ThrowOnException is set.
 */
namespace ALVORIA.CrmDataProvider.WebService
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Net;
  using System.Net.Security;
  using System.Reflection;
  using System.Resources;
  using System.ServiceModel;
  using System.ServiceModel.Channels;
  using System.ServiceModel.Description;
  using System.Xml;
  using Microsoft.Crm.Sdk.Messages;
  using Microsoft.Xrm.Sdk;
  using Microsoft.Xrm.Sdk.Client;
  using Microsoft.Xrm.Sdk.Discovery;
  using Microsoft.Xrm.Sdk.Messages;
  using Microsoft.Xrm.Sdk.Metadata;
  using Microsoft.Xrm.Sdk.Metadata.Query;
  using Microsoft.Xrm.Sdk.Query;

  using System.Linq;
  using ALVORIA.CrmDataProvider.ADAL.Server2Server;
  using ALVORIA.CrmDataProvider.Helper;
  using System.Security.Cryptography.X509Certificates;
  using ALVORIA.CrmDataProvider.Interfaces;
  using ALVORIA.CrmDataProvider.PerfectCoding;

  /// <summary>
  /// Provides the connection to a Microsoft Dynamics CRM 2011 discovery or organization web service.
  /// </summary>
  public partial class CrmService2011 : ICrmCommunication
  {

    #region CreateStandardBinding

    /// <summary>
    /// Create a BasicHttpBinding, which Online and OnPremises require.
    /// </summary>
    /// <param name="timeout">Timeout in Minutes</param>
    /// <returns></returns>
    private static BasicHttpBinding CreateStandardBinding(int timeout)
    {
      // Every binding is built under the shared lockAllBindings lock, so concurrent callers create
      // bindings one at a time; each call still returns its own new binding object.
      lock (CrmService2011.lockAllBindings)
      {
        BasicHttpBinding binding = new BasicHttpBinding();
        // TransportCredentialOnly sends the Windows credentials at the HTTP transport level
        // without message security, which lets the binding work against plain http endpoints.
        binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
        binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
        binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Windows;
        // Message size and reader quotas are raised to int.MaxValue so large CRM responses are not
        // rejected by the WCF default limits.
        binding.MaxReceivedMessageSize = int.MaxValue;
        binding.CloseTimeout = new TimeSpan(0, 5, 0);
        binding.OpenTimeout = new TimeSpan(0, 5, 0);
        binding.SendTimeout = new TimeSpan(0, 5, 0);
        // Only the receive timeout follows the parameter, while close, open and send stay fixed at
        // five minutes; for timeout = 20, ReceiveTimeout is 00:20:00 and SendTimeout is 00:05:00.
        binding.ReceiveTimeout = new TimeSpan(0, timeout, 0);
        XmlDictionaryReaderQuotas quotas = new XmlDictionaryReaderQuotas();
        quotas.MaxStringContentLength = int.MaxValue;
        quotas.MaxBytesPerRead = int.MaxValue;
        quotas.MaxArrayLength = int.MaxValue;
        binding.ReaderQuotas = quotas;

        return binding;
      }
    }

    #endregion CreateStandardBinding

    #region CrmIntialize

    #region ConnectCrmAzureToOnline

    /// <summary>
    /// Connect CRM Azure
    /// </summary>
    [MethodName("ConnectCrmAzureToOnline")]
    public void ConnectCrmAzureToOnline()
    {
      IDebugger debugger = null;
      if (Debugger.DebuggingIsActive)
        debugger = Debugger.UserDebugger.StartMemberDebugging(MethodBase.GetCurrentMethod());

      try
      {
        if (Debugger.DebuggingIsActive)
          if (debugger != null) debugger.Information("Connect CRM");
        // The flag is set before any network call, so it stays true even when the connection later
        // fails.
        _initParams.IsAzureConnected = true;
        Uri serviceUri = new Uri(_initParams.DiscoveryWebServiceUrl);
        AuthenticationCredentials authCredentials = new AuthenticationCredentials();
        _initParams.EndpointType = AuthenticationProviderType.LiveId;
        authCredentials.ClientCredentials = _initParams.LoginCredentials;
        ClientCredentials credentials = new ClientCredentials();

        credentials.UserName.UserName = _initParams.UserName;
        string pass = _initParams.UserPassword;
        // The stored password is Base64-encoded and is decoded here only for the username
        // credential; authCredentials carries LoginCredentials instead.
        pass = Helper.Base64EncodeDecode.Base64Decode(pass);
        credentials.UserName.Password = pass;


        // CreateConfiguration reads the service metadata at the discovery URL to learn the
        // authentication type and the issuer.
        var config = ServiceConfigurationFactory.CreateConfiguration<IOrganizationService>(serviceUri);
        SecurityTokenResponse deviceTokenResponse = null;
        // For Live ID the device is loaded or registered and authenticated first, because the user
        // token request takes the device token; for other types deviceTokenResponse stays null.
        if (AuthenticationProviderType.LiveId == config.AuthenticationType)
        {
          var issuer = config.CurrentIssuer;
          if (issuer != null)
          {
            var deviceCredentials = DeviceIdManager.LoadOrRegisterDevice(issuer.IssuerAddress.Uri);
            deviceTokenResponse = config.AuthenticateDevice(deviceCredentials);
          }
        }
        SecurityTokenResponse tokenResponse = null;
        // Any failure of the username/password authentication falls back to a service-management
        // authentication with LoginCredentials; if that also throws, the outer catch handles it.
        try
        {
          tokenResponse = config.Authenticate(credentials, deviceTokenResponse);
        }
        catch
        {
          tokenResponse = ServiceConfigurationFactory.CreateManagement<IOrganizationService>(serviceUri)
          .Authenticate(authCredentials).SecurityTokenResponse;
        }
        // The proxy is built from the configuration and the token of whichever authentication
        // succeeded.
        _proxyStandard = new OrganizationServiceProxy(config, tokenResponse);

        // EnableProxyTypes is read from the static CrmService2011 switch, so it applies alike to
        // every instance.
        if (CrmService2011.EnableProxyTypes)
        {
          _proxyStandard.EnableProxyTypes();
        }

        // Subscribing to ChannelFaulted lets OnChannelFaulted react whenever this proxy's WCF
        // channel faults.
        this._proxyStandard.ServiceChannel.ChannelFaulted += new EventHandler<ChannelFaultedEventArgs>(OnChannelFaulted);

        // Each endpoint gets the proxy timeout and is rewrapped in a CustomBinding so buffer sizes
        // and reader quotas can be raised; any error here is swallowed and the proxy keeps
        // whatever settings were applied before it.
        try
        {
          _proxyStandard.Timeout = TimeSpan.FromMinutes(_initParams.TimeOutAsMinutes);
          foreach (ServiceEndpoint serviceEndpoint in this._proxyStandard.ServiceConfiguration.ServiceEndpoints.Values)
          {
            serviceEndpoint.Binding.CloseTimeout = this._proxyStandard.Timeout;
            serviceEndpoint.Binding.OpenTimeout = this._proxyStandard.Timeout;
            serviceEndpoint.Binding.ReceiveTimeout = this._proxyStandard.Timeout;
            serviceEndpoint.Binding.SendTimeout = this._proxyStandard.Timeout;
            var binding = new CustomBinding(serviceEndpoint.Binding);
            serviceEndpoint.Binding = binding;
            // 104857600 bytes is 100 MiB (100 × 1024 × 1024); the size is passed once as a long
            // and once as an int.
            binding.SetMaxBufferSizeRecursive(104857600L);
            binding.SetMaxBufferSizeRecursive(104857600);
            binding.GetReaderQuotas().MaxStringContentLength = 104857600;
            binding.GetReaderQuotas().MaxArrayLength = int.MaxValue;
            binding.GetReaderQuotas().MaxBytesPerRead = int.MaxValue;
            binding.GetReaderQuotas().MaxNameTableCharCount = int.MaxValue;
            binding.CloseTimeout = this._proxyStandard.Timeout;
            binding.OpenTimeout = this._proxyStandard.Timeout;
            binding.ReceiveTimeout = this._proxyStandard.Timeout;
            binding.SendTimeout = this._proxyStandard.Timeout;
          }
        }
        catch { }

        // Looks up the enabled system user whose internal e-mail equals CrmOnlineUserMail,
        // returning only its id, business unit and organization.
        RetrieveMultipleRequest systemUserRequest = new RetrieveMultipleRequest();

        QueryExpression systemUserQuery = new QueryExpression("systemuser");

        systemUserQuery.ColumnSet.AddColumn("systemuserid");
        systemUserQuery.ColumnSet.AddColumn("businessunitid");
        systemUserQuery.ColumnSet.AddColumn("organizationid");

        systemUserQuery.Criteria.AddCondition("internalemailaddress", ConditionOperator.Equal, _initParams.CrmOnlineUserMail);
        systemUserQuery.Criteria.AddCondition("isdisabled", ConditionOperator.Equal, false);

        systemUserRequest.Query = systemUserQuery;

        RetrieveMultipleResponse systemUserResponse = (RetrieveMultipleResponse)Execute(systemUserRequest);

        // Exactly one match is required; zero users or several users with the same mail throw and
        // end in the catch below.
        if (systemUserResponse.EntityCollection.Entities.Count != 1)
        {
          throw new Exception("Benutzer für " + _initParams.CrmOnlineUserMail + " konnte nicht ermittelt werden. Wurde der Benutzer nur 1 mal in CRM gefunden?");
        }
        // The caller id held before impersonation is saved in _currentUserId, then replaced by the
        // found user's id so later requests run as that user.
        _currentUserId = CreateProxyInstance().CallerId;
        CreateProxyInstance().CallerId = (Guid)systemUserResponse.EntityCollection.Entities[0]["systemuserid"];

        // The WhoAmI answer is built from the query result rather than from a WhoAmI request, and
        // cached in the session under the organization name; this needs an active HttpContext with
        // session state.
        _whoAmIResponse = new ALVORIAWhoAmIResponse(((EntityReference)systemUserResponse.EntityCollection.Entities[0].Attributes["businessunitid"]).Id, (Guid)systemUserResponse.EntityCollection.Entities[0].Attributes["organizationid"], CreateProxyInstance().CallerId);
        System.Web.HttpContext.Current.Session["_cacheALVORIAWhoAmIResponse_" + _initParams.OrganisationName] = _whoAmIResponse;
        // The organization's initial caller id is read from application state only to write it
        // into the trace.
        var orgInitialCallerIdGUID = (Guid)System.Web.HttpContext.Current.Application["_currentUserId"];
        System.Diagnostics.Trace.WriteLine("CrmService2011 - ConnectCrmAzureToOnline" + _initParams.CrmOnlineUserMail
          + System.Environment.NewLine + "OrgInitialCallerId" + orgInitialCallerIdGUID.ToString("D"));
        if (Debugger.DebuggingIsActive)
          if (debugger != null) debugger.Information("Connection established");
      }
      catch (Exception ex)
      {
        var orgInitialCallerIdGUID = (Guid)System.Web.HttpContext.Current.Application["_currentUserId"];
        System.Diagnostics.Trace.WriteLine("CrmService2011 - ConnectCrmAzureToOnline" + _initParams.CrmOnlineUserMail + ": ERROR !!!!!!!!!!!!!!!"
          + System.Environment.NewLine + "OrgInitialCallerId" + orgInitialCallerIdGUID.ToString("D")
          + System.Environment.NewLine + ex.Message
          + System.Environment.NewLine + ex.StackTrace);
        // Logs the error and then every nested inner exception, outermost first, and keeps ex as
        // the debugger's last exception.
        if (Debugger.DebuggingIsActive)
          if (debugger != null)
          {
            debugger.Error(ex);
            Exception innerException = ex.InnerException;
            while (innerException != null)
            {
              debugger.InnerError(innerException);
              innerException = innerException.InnerException;
            }
            debugger.LastException = ex;
          }
        // When ThrowOnException is false, the failure is only logged. _proxyStandard may then be
        // left unset or half-configured.
        if (Debugger.ThrowOnException)
          throw ex;
        if (Debugger.DebuggingIsActive)
          if (debugger != null) debugger.Information("Connection failed");
      }
      finally
      {
        if (Debugger.DebuggingIsActive)
          if (debugger != null) debugger.StopMemberDebugging();
      }
    }

    /// <summary>
    /// Runs when the proxy channel faults: calls DeviceIdManager.ClearDeviceFile and traces the
    /// event, and any exception inside is only traced, so nothing propagates out of the event
    /// handler.
    /// </summary>
    private void OnChannelFaulted(object sender, ChannelFaultedEventArgs e)
    {
      try
      {
        System.Diagnostics.Trace.WriteLine("CrmService2011 - OnChannelFaulted - Faulted - FORCE REAUTH");
        var empty = string.Empty;
        DeviceIdManager.ClearDeviceFile(empty);
        var orgInitialCallerIdGUID = (Guid)System.Web.HttpContext.Current.Application["_currentUserId"];
        System.Diagnostics.Trace.WriteLine("CrmService2011 - OnChannelFaulted - Faulted - FORCE REAUTH" + System.Environment.NewLine +
          "OrgInitialCallerId" + orgInitialCallerIdGUID.ToString("D"));
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("CrmService2011 - OnChannelFaulted ERROR !!! on error reactivation" +
          ex.Message + System.Environment.NewLine +
          ex.StackTrace);
      }

    }

    /// <summary>
    /// Gets or sets Url of web application to use for CRM integration
    /// </summary>
    public string WebApplicationUrl
    {
      get => webApplicationUrl;
      set => webApplicationUrl = value;
    }

    #endregion ConnectCrmAzureToOnline

    #region ADAL Connection

    /// <summary>
    /// Returns the username and CRMServer as string that the adal connection is using or NULL if ADAL is not configured
    /// </summary>
    /// <returns></returns>
    public string AdalInfo()
    {
      // Returns the remote address of the ADAL proxy's channel, or null through the
      // null-conditional when Server2Server is disabled; if reading the address throws, the
      // connection's ToString is returned instead.
      try
      {
        return Server2ServerConnection()?.Proxy.InnerChannel.RemoteAddress.Uri.ToString();
      }
      catch
      {
        return Server2ServerConnection()?.ToString();
      }
    }

    /// <summary>
    /// Gets or sets ADAL connection object
    /// </summary>
    /// <returns></returns>
    internal AdalCore Server2ServerConnection()
    {
      IDebugger debugger = null;
      if (Debugger.DebuggingIsActive)
        debugger = Debugger.UserDebugger.StartMemberDebugging(MethodBase.GetCurrentMethod());

      // With Server2Server disabled no ADAL object is created, and ConnectCrm moves on to its
      // other connection paths.
      if (!_initParams.Server2ServerEnabled)
        return null;


      // The ADAL connection is built once and cached in _adal; later calls return it unchanged
      // even if session or configuration values change.
      if (_adal == null)
      {
        // Source priority: a configured connection string first, then a user name stored in the
        // web session, otherwise an AdalDesktop against AccessibleCrmServerName.
        if (!String.IsNullOrEmpty(_initParams.Server2ServerConnection))
        {
          if (Debugger.DebuggingIsActive)
            if (debugger != null) debugger.Information("Connection: Loaded Connection String From Config File | Custom Credentials Generation is set:" + (_initParams.CustomCredentialsHandler != null));
          _adal = AdalCore.LoadConnection(_initParams.Server2ServerConnection, _initParams.CustomCredentialsHandler);
          CheckDiablocImpersonates(_adal);
        }
        else if (System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Session != null
          && !String.IsNullOrEmpty((System.Web.HttpContext.Current.Session["AdalCrmUserName"] ?? string.Empty).ToString()))
        {
          if (Debugger.DebuggingIsActive)
            if (debugger != null) debugger.Information("Connecting with a WebApp ADAL Connection");
          var adalUsernameCache = (System.Web.HttpContext.Current.Session["AdalCrmUserName"] ?? string.Empty).ToString();
          // The CRM URL is taken from the session entry AdalCrmPassword; an empty value makes the
          // Uri constructor throw.
          var adalCrmUrlCache = (System.Web.HttpContext.Current.Session["AdalCrmPassword"] ?? string.Empty).ToString();

          _adal = new AdalDesktopWebApp(adalUsernameCache, new Uri(adalCrmUrlCache), _initParams.CustomCredentialsHandler);
          _initParams.IsAzureConnected = true;
          _orgServiceProxy = _adal.OrganizationWebProxyClient;
          // The session user is validated and the id it returns becomes the proxy's caller id, so
          // requests run as that user.
          CreateProxyInstance().CallerId = _adal.ValidateConnection(adalUsernameCache);
        }
        else
        {
          _adal = new AdalDesktop(new Uri(_initParams.AccessibleCrmServerName), _initParams.CustomCredentialsHandler);
        }

        // The proxy and its invoker are taken from the ADAL object whichever of the three sources
        // created it.
        _orgServiceProxy = _adal.OrganizationWebProxyClient;
        _proxyInvoker = _adal.OrganizationWebProxyClientInvoker;
        if (_adal is AdalDesktopWebApp)
        {
          var serverGetCrmImpersonateFunction = (AdalDesktopWebApp)_adal;

          // This check passes only when no session user name exists, that is, when the web-app
          // ADAL object came from the configured connection string.
          if (System.Web.HttpContext.Current == null || System.Web.HttpContext.Current.Session == null || String.IsNullOrEmpty((System.Web.HttpContext.Current.Session["AdalCrmUserName"] ?? string.Empty).ToString()))
          {
            //maybe custom credentials was triggered, has higher priority then .config variables
            if (_initParams.CustomCredentialsHandler?.Invoke()?.CustomClientId != null)
            {
              if (debugger != null) debugger.Information("CustomCredentialsHandler triggered | SaaS Mode with CustomClientId " + _initParams.CustomCredentialsHandler?.Invoke()?.CustomClientId);
            }
            else
            {
              if (debugger != null) debugger.Information("VerifySecurityToken triggered | normal mode with stored credentials");
              // Without a custom client id, the token is verified with the object's CRM user name
              // and the stored password.
              serverGetCrmImpersonateFunction.VerifySecurityToken(serverGetCrmImpersonateFunction.CrmUserName, _initParams.UserPassword, null);
            }
          }
        }
      }

      return _adal;
    }

    /// <summary>
    /// For a web-app ADAL connection, resolves the CRM user to impersonate and stores its id in
    /// both override settings; other ADAL types pass through unchanged.
    /// </summary>
    private void CheckDiablocImpersonates(AdalCore ADALServerConnection)
    {
      Func<System.Guid> impersonateUser = () =>
      {
        if (ADALServerConnection is AdalDesktopWebApp)
        {
          return Guid.Empty;
        }
        else
        {
          return Guid.Empty;
        }
      };
      if (ADALServerConnection is AdalDesktopWebApp)
      {
        string productionCrmUserName = ((AdalDesktopWebApp)ADALServerConnection).CrmUserName;
        Guid? newImpersonateDIALOC = ((AdalDesktopWebApp)ADALServerConnection).InternalTokenLessImpersonate;
        // A preset id equal to Guid.Empty triggers a lookup of the enabled system user by e-mail,
        // whose first result supplies the id; a null preset skips the lookup and ends in the
        // exception below.
        if (newImpersonateDIALOC == Guid.Empty)
        {
          var query = new QueryExpression("systemuser");
          query.ColumnSet = new ColumnSet();
          query.Criteria.AddCondition("internalemailaddress", ConditionOperator.Equal, productionCrmUserName);
          query.Criteria.AddCondition("isdisabled", ConditionOperator.Equal, false);
          var task = ADALServerConnection.RetrieveMultiple(query);
          newImpersonateDIALOC = task.Entities.FirstOrDefault()?.Id;
        }
        if (newImpersonateDIALOC.HasValue)
        {
          _initParams.OverrideIFDImpersonate = newImpersonateDIALOC.Value;
          _initParams.OverrideAdalWebAppImpersonate = newImpersonateDIALOC.Value;

          ADALServerConnection.ImpersonateAsUser = impersonateUser;
        }
        else
        {
          // Reached when no id is known, either because the lookup found no user or because the
          // preset id was null.
          throw new Exception("CrmUserName " + productionCrmUserName + " for User Impersonation not found in CRM Organization. Exception has only effect on Diabloc");
        }
      }
    }
    #endregion ADAL Connection

    #region ConnectCrmOnPremise

    /// <summary>
    /// Connect the local CRM offline client
    /// </summary>
    [MethodName("ConnectCrmOffline")]
    private void ConnectCrmOffline()
    {
      IDebugger debugger = null;
      if (Debugger.DebuggingIsActive)
        debugger = Debugger.UserDebugger.StartMemberDebugging(MethodBase.GetCurrentMethod());

      try
      {
        var clientCredentials = new ClientCredentials();

        IServiceManagement<IOrganizationService> serviceManagement;

        // The port value follows "localhost:", and the URL always uses http.
        Uri uriRemote = new Uri(string.Format(CultureInfo.CurrentCulture, @"http://localhost:{0}/XRMSERVICES/2011/ORGANIZATION.SVC", _initParams.CrmOfflinePort));

        serviceManagement = ServiceConfigurationFactory.CreateManagement<IOrganizationService>(uriRemote);
        // The process's default Windows credentials authenticate against the local offline
        // service, cast from CredentialCache.DefaultCredentials to NetworkCredential.
        clientCredentials.Windows.ClientCredential = (NetworkCredential)CredentialCache.DefaultCredentials;
        _proxyStandard = new OrganizationServiceProxy(serviceManagement, clientCredentials);

        // Adding ProxyTypesBehavior to the current endpoint enables early-bound entity types on
        // this proxy.
        _proxyStandard.ServiceConfiguration.CurrentServiceEndpoint.Behaviors.Add(new ProxyTypesBehavior());
        if (Debugger.DebuggingIsActive)
          if (debugger != null) debugger.Information("Connection established");
      }
      catch (Exception ex)
      {
        // Same reporting as the other connect methods: the inner exception chain is logged, and
        // the exception escapes only when ThrowOnException is set.
        if (Debugger.DebuggingIsActive)
          if (debugger != null)
          {
            debugger.Error(ex);
            Exception innerException = ex.InnerException;
            while (innerException != null)
            {
              debugger.InnerError(innerException);
              innerException = innerException.InnerException;
            }
            debugger.LastException = ex;
          }
        if (Debugger.ThrowOnException)
          throw ex;
        if (Debugger.DebuggingIsActive)
          if (debugger != null) debugger.Information("Connection failed");
      }
      finally
      {
        if (Debugger.DebuggingIsActive)
          if (debugger != null) debugger.StopMemberDebugging();
      }
    }

    #endregion ConnectCrmOnPremise

    #region ConnectCrmOnline

    /// <summary>
    /// Connect CRM Online
    /// </summary>
    /// <param name="force"></param>
    [MethodName("ConnectCrm")]
    private void ConnectCrm(bool force)
    {
      IDebugger debugger = null;
      if (Debugger.DebuggingIsActive)
        debugger = Debugger.UserDebugger.StartMemberDebugging(MethodBase.GetCurrentMethod());

      try
      {
        if (Debugger.DebuggingIsActive)
          if (debugger != null) debugger.Information("Connect CRM");
        if (Debugger.DebuggingIsActive)
          if (debugger != null) debugger.Information("Calling ResetLogonCredentials to ensure they are unset");
        // Login credentials are reset before any path is chosen, so none from a previous connect
        // carry over.
        _initParams.ResetLoginCredentials();

        // The offline client takes precedence over every other connection path.
        if (InitParameters.IsCrmOffline == true)
        {
          ConnectCrmOffline();
          return;
        }


        // The first call creates and caches the ADAL connection, and the later calls in this
        // branch reuse the same object.
        if (Server2ServerConnection() != null)
        {
          if (Debugger.DebuggingIsActive)
            if (debugger != null) debugger.Information("Server2Server Connection will be established");

          // When CrmDiscoveryName does not contain "discovery" in any letter case, it is treated
          // as an organization URI and verified against the ADAL connection; discovery URLs skip
          // this check.
          if (!(_initParams?.CrmDiscoveryName ?? string.Empty).ToLower().Contains("discovery"))
            Server2ServerConnection().VerifyOrganizationUri(_initParams?.CrmDiscoveryName);

          return;
        }

        // When the other API communicator is available it is used, and organization discovery is
        // skipped.
        if (PropApiCommunicator2011() != null)
        {
          if (Debugger.DebuggingIsActive)
            if (debugger != null) debugger.Information("AzureConnection was established");
          return;
        }

        List<OrganizationDetail> organizations = CrmOrganisations(_initParams);

        OrganizationDetail orgToConnect = null;

        OrganizationDetail organizationDetail = null;
        if (Debugger.DebuggingIsActive)
          if (debugger != null) debugger.Information("Checking all CRM organizations");
        OrganizationDetail unfriendlyOrgToConnect = null;

        // A null organization list aborts here; an empty list falls through and ends in the
        // ArgumentNullException below.
        if (organizations == null)
        {
          throw new Exception("CrmService2011:ConnectToCRM: organizations does not contains an accessible CRM organization");
        }

        // A UniqueName match wins and stops the loop, while a FriendlyName match is only
        // remembered and a later friendly match replaces it; with OrganisationName "Sales" and
        // organizations [X with FriendlyName "Sales", Y with UniqueName "Sales"], Y is chosen.
        foreach (OrganizationDetail organization in organizations)
        {
          if (organization.UniqueName == _initParams.OrganisationName)
          {
            orgToConnect = organization;
            break;
          }
          if (organization.FriendlyName == _initParams.OrganisationName)
            unfriendlyOrgToConnect = organization;
        }

        orgToConnect = orgToConnect ?? unfriendlyOrgToConnect;

        if (orgToConnect == null)
        {
          if (Debugger.DebuggingIsActive)
            if (debugger != null) debugger.Information("CrmService2011:ConnectToCRM: Could not find matching organizationsDetails organization so falling back to previous organization if found");
          orgToConnect = organizationDetail;
        }
        if (orgToConnect != null)
        {
          if (Debugger.DebuggingIsActive)
            if (debugger != null) debugger.Information("CrmService2011:ConnectToCRM: Connecting to organization matching " + orgToConnect.UniqueName);
          // Connects to the chosen organization's endpoint, passing force through unchanged.
          ConnectCRMServiceEndPoint(orgToConnect, force);
        }
        else
        {
          if (Debugger.DebuggingIsActive)
            if (debugger != null) debugger.Information("CrmService2011:ConnectToCRM: Not falling back as no previous organization found");
          throw new ArgumentNullException("organization");
        }
        if (Debugger.DebuggingIsActive)
          if (debugger != null) debugger.Information("CrmService2011:ConnectToCRM: Finished calling ConnectCrmOnline");
        if (Debugger.DebuggingIsActive)
          if (debugger != null) debugger.Information("Connection established");
        return;
      }
      catch (ADAL.Server2Server.AdalLogonEnforcedException)
      {
        // Rethrow unchanged so it is not reported as a normal exception
        throw;
      }
      catch (Exception ex)
      {
        // Every failure other than AdalLogonEnforcedException ends here; with ThrowOnException off
        // the method returns normally and no connection is set up.
        if (Debugger.DebuggingIsActive)
          if (debugger != null)
          {
            debugger.Error(ex);
            Exception innerException = ex.InnerException;
            while (innerException != null)
            {
              debugger.InnerError(innerException);
              innerException = innerException.InnerException;
            }
            debugger.LastException = ex;
          }
        if (Debugger.ThrowOnException)
          throw ex;
        if (Debugger.DebuggingIsActive)
          if (debugger != null) debugger.Information("Connection failed");
      }
      finally
      {
        // Ends the debugging scope opened at method entry, whether the method succeeded, failed or
        // returned early.
        if (Debugger.DebuggingIsActive)
          if (debugger != null) debugger.StopMemberDebugging();
      }
    }

    #endregion ConnectCrmOnline

    #endregion CrmIntialize

  }
}
