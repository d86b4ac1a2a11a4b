/*
 * Finds the CRM organizations a user can reach and builds discovery and organization service
 * proxies for the partial CrmService2011 class. ToolingConnectionOrganizations tries
 * CrmServiceClient discovery up to three times with different credential sets, then falls back to
 * describing the single organization of the client returned by SetHybridToolingProxy.
 * GetDiscoveryProxy chooses between two proxy builders by SDK level and offline state, and uses
 * the shared Debugger.ThrowOnException flag to control whether failures propagate.
 * GetOrganizationProxy builds an organization proxy from a token response when one is given, or
 * else from the login credentials. Each method here that starts member debugging stops it in a
 * finally block, so start and stop calls stay paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Tooling.Connector;
using System.ServiceModel.Description;
using System.ServiceModel;
using System.Net;
using System.IdentityModel.Tokens;
using Microsoft.IdentityModel.Protocols.WSTrust;
using System.Net.Http;
using System.Net.Security;
using System.Security;

using ALVORIA.CrmDataProvider.Exceptions;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Interfaces;
using ALVORIA.CrmDataProvider.Helper;

namespace ALVORIA.CrmDataProvider.WebService
{
    public partial class CrmService2011 : ICrmCommunication
    {
        #region Public Methods
        /// <summary>
        /// Returns the organizations discovered for inIP, or an empty list when every attempt
        /// fails; exceptions inside the attempts are logged when debugging is on and are not
        /// rethrown from this method.
        /// </summary>
        public  List<OrganizationDetail> ToolingConnectionOrganizations(InitParameters inIP)
        {
        // Stays null until a discovery call succeeds; the later null checks on it decide whether
        // the next fallback runs.
        OrganizationDetailCollection orgsColl = null;
        IDebugger debugger = null;
        if (Debugger.DebuggingIsActive)
        {
            debugger = Debugger.UserDebugger.StartMemberDebugging("ToolingConnectionOrganizations", null);
        }
        try
        {
            try
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("StaticConnection: " + inIP.UserName + ":" + inIP.UserDomain);
                }
                // The first attempt uses Windows-style network credentials that include the
                // domain; the password is passed through bkb before use.
                NetworkCredential orgCred = new NetworkCredential(inIP.UserName, inIP.WebServiceUserPassword.bkb(), inIP.UserDomain);
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("DiscoveryProxy url: " + inIP.CrmToolingDiscoUri + "; Token address url: " + inIP.UAGADFSUrl);
                }
                try
                {
                    // A blank UAGADFSUrl is passed as a null Uri instead of being parsed, because
                    // constructing a Uri from an empty string throws.
                    orgsColl = CrmServiceClient.DiscoverOrganizations(new Uri(inIP.CrmToolingDiscoUri), string.IsNullOrWhiteSpace(inIP.UAGADFSUrl) ? null : new Uri(inIP.UAGADFSUrl), orgCred);

                }
                catch
                {
                    // If the network-credential call throws, discovery is retried with user name
                    // and password client credentials and no device credentials; a failure here
                    // reaches the catch below and leaves orgsColl null.
                    ClientCredentials clientCredentials = new ClientCredentials();
                    clientCredentials.UserName.UserName = inIP.UserName;
                    clientCredentials.UserName.Password = inIP.WebServiceUserPassword.bkb();
                    orgsColl = CrmServiceClient.DiscoverOrganizations(new Uri(inIP.CrmToolingDiscoUri), string.IsNullOrWhiteSpace(inIP.UAGADFSUrl) ? null : new Uri(inIP.UAGADFSUrl), clientCredentials, null);
                }

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    // If discovery returned null, reading Count throws and the catch below logs
                    // it, leaving orgsColl null for the second round.
                    debugger.Information("Orgs returned by discovery service: " + orgsColl.Count + " org(s).");
                }
            }
            catch (Exception ex)
            {

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error("Exception on 1st getting of orgs", ex);

                }
            }
            // The second round runs only when the first round produced nothing; it differs from
            // the earlier client-credential call by also passing inIP.DeviceCredentials.
            if (orgsColl == null)
            {

                try
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("AutoConnectWithCredentials: " + inIP.UserName);
                    }
                    ClientCredentials cc = new ClientCredentials();
                    cc.UserName.UserName = inIP.UserName;
                    cc.UserName.Password = inIP.WebServiceUserPassword.bkb();
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("DiscoveryProxy url: " + inIP.CrmToolingDiscoUri + "; Token address url: " + inIP.UAGADFSUrl);
                    }
                    orgsColl = CrmServiceClient.DiscoverOrganizations(new Uri(inIP.CrmToolingDiscoUri), string.IsNullOrWhiteSpace(inIP.UAGADFSUrl) ? null : new Uri(inIP.UAGADFSUrl), cc, inIP.DeviceCredentials);
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Orgs returned by discovery service: " + orgsColl.Count + " org(s).");
                    }
                }
                catch (Exception ex)
                {

                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Error("Exception on 2nd getting of orgs", ex);

                    }
                }
            }

            if (orgsColl != null)
            {
                // Converts the discovery collection into the List type this method returns.
                return orgsColl.ToList();
            }
            else
            {
                try
                {
                    // Final fallback: connect directly through the hybrid tooling client and
                    // report only the organization it is connected to.
                    CrmServiceClient crmServiceClient = SetHybridToolingProxy(inIP);

                    if (crmServiceClient != null)
                    {
                        OrganizationDetail inOurOrg = new Microsoft.Xrm.Sdk.Discovery.OrganizationDetail();
                        inOurOrg.FriendlyName = crmServiceClient.ConnectedOrgFriendlyName;
                        inOurOrg.UniqueName = crmServiceClient.ConnectedOrgUniqueName;
                        inOurOrg.OrganizationVersion = crmServiceClient.ConnectedOrgVersion.ToString();
                        // Endpoints are cleared first so the returned detail holds only the
                        // connected organization's published endpoints.
                        inOurOrg.Endpoints.Clear();
                        inOurOrg.Endpoints.AddRange(crmServiceClient.ConnectedOrgPublishedEndpoints);

                        List<OrganizationDetail> outRetOrgs = new List<OrganizationDetail>();
                        outRetOrgs.Add(inOurOrg);
                        return outRetOrgs;
                    }
                }
                catch { }
            }
        }
        catch (Exception ex)
        {

            if (Debugger.DebuggingIsActive && debugger != null)
            {
                debugger.Error("Orgs exception", ex);

            }
        }
        finally
        {
            if (Debugger.DebuggingIsActive && debugger != null)
            {
                debugger.StopMemberDebugging();
            }
        }
            // Reached when discovery failed in all rounds and the hybrid client was null or threw,
            // or when the outer catch logged an exception.
            return new List<OrganizationDetail>();
        }

        /// <summary>
        /// Builds a discovery proxy: the OAuth builder serves the pre509 SDK level or offline CRM,
        /// and the device-credential builder serves every other case. On failure it logs the
        /// exception chain, then rethrows if the caller's ThrowOnException is set, or returns null
        /// with outConfiguration null.
        /// </summary>
        [MethodName("GetDiscoveryProxy")]
        public DiscoveryServiceProxy GetDiscoveryProxy(string discoveryServiceUrl, InitParameters inIP, out IServiceManagement<IDiscoveryService> outConfiguration, bool isRetry = false)
        {
            DiscoveryServiceProxy retProxy = null;
            // Collected along the way and handed to StopMemberDebugging in the outer finally.
            string debugMessage = string.Empty;

            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging("GetDiscoveryProxy", null);
            }

            // Cleared up front so the out parameter is assigned on every exit path, including
            // early failures.
            outConfiguration = null;
            try
            {

                // The caller's flag is saved and forced to true so that GetDiscoveryProxyOAuth
                // rethrows its failures here instead of returning null; the inner finally restores
                // it.
                bool debuggerThrowOnException = Debugger.ThrowOnException;
                Debugger.ThrowOnException = true;
                try
                {
                    if ((inIP.SDKLevel == Definitions.eSDKLevel.pre509) || (InitParameters.IsCrmOffline))
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("Discovery service at: " + "On-Prem or IsOffline");
                        }
                        retProxy = GetDiscoveryProxyOAuth(discoveryServiceUrl, inIP, out outConfiguration);

                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("Connect to IPC");
                        }
                        retProxy = GetDiscoveryProxyDeviceCred(discoveryServiceUrl, inIP, out outConfiguration);

                    }
                }
                catch (Exception ex)
                {
                    string errorCode = "Unknown";
                    // Only a FaultException inner exception carries a SOAP fault sub-code; any
                    // other failure is reported as "Unknown".
                    if (ex.InnerException is FaultException)
                    {
                        errorCode = ((FaultException)ex.InnerException).Code.SubCode.Name;
                    }

                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Authentication failed with: " + errorCode);
                    }
                    // Rethrowing lets the inner finally restore ThrowOnException before the outer
                    // catch runs, so the outer catch decides by the caller's original setting and
                    // not by the forced true.
                    throw;
                }
                finally
                {
                    // Restoring here, before the outer catch runs, keeps the global flag from
                    // staying true after this method returns or throws.
                    Debugger.ThrowOnException = debuggerThrowOnException;
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {

                        if (retProxy != null)
                        {
                            debugMessage = "Returning new Proxy: " + retProxy.ToString();
                        }
                        else
                        {
                            debugMessage = "Returning null Proxy.";
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);
                    // Walks the whole inner-exception chain so that every nested cause is logged,
                    // not only the top exception.
                    for (Exception inEx = ex.InnerException; inEx != null; inEx = inEx.InnerException)
                    {
                        debugger.InnerError(inEx);
                    }
                    debugger.LastException = ex;
                }
                // With the caller's flag set, the exception propagates; otherwise the method
                // swallows it and returns a null proxy.
                if (Debugger.ThrowOnException)
                {
                    throw ex;
                }

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    if (retProxy != null)
                    {
                        debugMessage = "Returning new Proxy.";
                    }
                    else
                    {
                        debugMessage = "Probably, exception was caught. Error string from trace: p.LastError: ";
                    }
                }
                // Ensures callers never receive a configuration paired with a failed proxy.
                outConfiguration = null;
                return null;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging(debugMessage);
                }
            }
            // Reached only when no exception escaped the inner block; retProxy may still be null
            // if a builder returned null.
            return retProxy;
        }
        /// <summary>
        /// Returning a discovery management proxy instance.
        /// </summary>
        /// <param name="discoveryServiceUrl">The discovery service url.</param>
        /// <param name="inIP">The input init parameters.</param>
        /// <returns>
        /// The <see cref="DiscoveryServiceProxy" />
        /// </returns>
        [MethodName("GetDiscoveryProxyPre509")]
        private DiscoveryServiceProxy GetDiscoveryProxyOAuth(string discoveryServiceUrl, InitParameters inIP, out IServiceManagement<IDiscoveryService> outConfiguration)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging("GetDiscoveryProxyOAuth", null);
            }

            // This path never produces a service management object, so callers always get a null
            // configuration from it.
            outConfiguration = null;
            try
            {
                // Builds the proxy from the discovery URL and LoginCredentials alone; a malformed
                // URL throws from the Uri constructor and is handled below.
                return new DiscoveryServiceProxy(new Uri(discoveryServiceUrl), null, inIP.LoginCredentials, null);
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);
                    for (Exception inEx = ex.InnerException; inEx != null; inEx = inEx.InnerException)
                    {
                        debugger.InnerError(inEx);
                    }
                    debugger.LastException = ex;
                }
                // When called from GetDiscoveryProxy this flag is true, so the failure propagates
                // to that method's catch instead of returning null.
                if (Debugger.ThrowOnException)
                {
                    throw ex;
                }

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("Probably, exception was caught. Error string from trace: p.LastError: ");
                }
                // Returned only when ThrowOnException was off, so the caller must handle a null
                // proxy.
                return null;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Chooses the constructor by input: with both a management object and a token response,
        /// the proxy uses the token; with only a management object, it uses inIP.LoginCredentials;
        /// with no management object, it throws.
        /// </summary>
        public static OrganizationServiceProxy GetOrganizationProxy(InitParameters inIP, IServiceManagement<IOrganizationService> inOrganizationServiceManagement, SecurityTokenResponse inOrganizationTokenResponse)
        {
            if (inOrganizationServiceManagement != null)
            {
                if (inOrganizationTokenResponse != null)
                {
                    return new OrganizationServiceProxy(inOrganizationServiceManagement, inOrganizationTokenResponse);
                }
            }
            // Reached with a null management object either alone or alongside a token response,
            // since the token branch above requires both.
            if (inOrganizationServiceManagement == null)
            {
                throw new ArgumentNullException("Management object is null");
            }
            // Fallback when the token response is null: authentication relies on the stored login
            // credentials instead.
            return new OrganizationServiceProxy(inOrganizationServiceManagement, inIP.LoginCredentials);
        }
        #endregion
    }
}
