/*
 * Keeps a ServiceProxy's security token usable. PrepareCredentials clears whichever credential
 * kind the proxy's authentication type does not use. AuthenticateDevice loads or registers device
 * credentials on first use and caches them for later calls. RenewTokenIfRequired re-authenticates
 * once the token is within fifteen minutes of expiry.
 */
using Microsoft.Xrm.Sdk.Client;
using System;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace ALVORIA.CrmDataProvider.WebService
{
    public sealed class AutoRefreshSecurityToken<TProxy, TService> where TProxy : ServiceProxy<TService> where TService : class
    {
        private ClientCredentials _deviceCredentials;
        private TProxy _serviceProxy;

        public AutoRefreshSecurityToken(TProxy proxy)
        {
            if (proxy == null)
            {
                throw new ArgumentNullException("proxy");
            }

            _serviceProxy = proxy;
        }

        public void PrepareCredentials()
        {
            if (_serviceProxy.ClientCredentials == null)
            {
                return;
            }

            // Active Directory clears the user name and password, Federation and LiveId clear the
            // Windows credential, and any other type leaves both as they are.
            switch (_serviceProxy.ServiceConfiguration.AuthenticationType)
            {
                case AuthenticationProviderType.ActiveDirectory:
                    _serviceProxy.ClientCredentials.UserName.UserName = null;
                    _serviceProxy.ClientCredentials.UserName.Password = null;
                    break;
                case AuthenticationProviderType.Federation:
                case AuthenticationProviderType.LiveId:
                    _serviceProxy.ClientCredentials.Windows.ClientCredential = null;
                    break;
            }
        }

        public SecurityTokenResponse AuthenticateDevice()
        {
            if (_deviceCredentials == null)
            {
                _deviceCredentials = DeviceIdManager.LoadOrRegisterDevice(_serviceProxy.ServiceConfiguration.CurrentIssuer.IssuerAddress.Uri);
            }

            return _serviceProxy.ServiceConfiguration.AuthenticateDevice(_deviceCredentials);
        }

        public void RenewTokenIfRequired()
        {
            // A missing token is never renewed here. Example: with the token expiring at 10:20, a
            // call at 10:10 renews (10:25 >= 10:20), but a token expiring at 10:30 is left alone.
            if (_serviceProxy.SecurityTokenResponse == null || !(DateTime.UtcNow.AddMinutes(15.0) >= _serviceProxy.SecurityTokenResponse.Response.Lifetime.Expires))
            {
                return;
            }

            try
            {
                _serviceProxy.Authenticate();
            }
            catch (CommunicationException)
            {
                // A communication failure is swallowed while the old token is still unexpired, so
                // callers keep using it.
                if (_serviceProxy.SecurityTokenResponse == null || DateTime.UtcNow >= _serviceProxy.SecurityTokenResponse.Response.Lifetime.Expires)
                {
                    throw;
                }
            }
        }
    }
}
