/*
 * AdalCore connection for Microsoft Graph. The resource is fixed to the Graph address and the
 * client id is a constant, which RefreshTokenCid also returns. The token is acquired lazily on the
 * first read of AuthenticationResult and then cached in _authResult.
 */
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using System;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    public class AdalGraph : AdalCore
    {
        /// <summary>
        /// Redirect URI passed to AcquireToken together with the constant client id.
        /// </summary>
        Uri callBackUri = new Uri("https://insight.example");
        private const string GraphResource = "https://graph.microsoft.com";
        private const string GraphClientUserId = "00000000-0000-0000-0000-000000000000";
        public AdalGraph():base(new Uri(GraphResource))
        {
            _externalAuthenticationRequired = false;
            _externalAuthenticationValue = null;

        }
      
        public static AdalGraph Load(string inData)
        {
            return LoadConnection<AdalGraph>(inData);
        }

        /// <summary>
        /// Returns the same client id that is used to acquire the token.
        /// </summary>
        public override string RefreshTokenCid()
        {
            return GraphClientUserId;
        }

        /// <summary>
        /// Sets a static client Id
        /// </summary>
        internal override AuthenticationResult AuthenticationResult
        {
            get
            {
                // Later reads return the cached result without contacting the authority again.
                if (_authResult == null)
                {
                    Log("Calling AcquireTokenByAuthorizationCodeAsync");
                    _authResult = AuthenticationContext.AcquireToken(_resourceAddress, GraphClientUserId, callBackUri);
                    Log("AcquireTokenByAuthorizationCodeAsync done");
                    Log($"following refresh token is cached: {_authResult.ExpiresOn} Current :{DateTime.Now.ToUniversalTime()}, RefreshTime=");
                    System.Diagnostics.Trace.WriteLine($"following refresh token is cached: {_authResult.ExpiresOn} Current :{DateTime.Now.ToUniversalTime()}, RefreshTime=");
                    // The authenticated event fires only when a token is newly acquired, not on
                    // cached reads.
                    if (_authResult != null)
                    {
                        RaiseOnUserAuthenticated();
                    }                    
                }
                return _authResult;
            }
        }
    }
}
