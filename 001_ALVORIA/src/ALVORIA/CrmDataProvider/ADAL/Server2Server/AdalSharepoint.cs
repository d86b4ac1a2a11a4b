/*
 * Supplies SharePoint ClientContext objects that authenticate with this connection's bearer token.
 * ClientContext caches one context per instance and rebuilds it when a different URL is requested.
 * AttachAdalToExistingContext applies the same handling to a context the caller created. In both
 * cases anonymous mode is set, form digest handling is turned off, and a handler adds the
 * Authorization header and an optional proxy to each request.
 */
using System;
using System.Net;
using Microsoft.SharePoint.Client;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using NORVIRA;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    public class AdalSharepoint : AdalCore
    {
        ClientContext _clientContext;

        public AdalSharepoint(Uri inSharepointContextAddress) : base(inSharepointContextAddress)
        {
            _externalAuthenticationRequired = false;
            _externalAuthenticationValue = null;
        }

        /// <summary>
        /// Marks external authentication as required and stores the given value in the inherited
        /// fields.
        /// </summary>
        public AdalSharepoint(Uri inSharepointContextAddress, string inExternalAuthenticationValue) : base(inSharepointContextAddress)
        {
            _externalAuthenticationRequired = true;
            _externalAuthenticationValue = inExternalAuthenticationValue;
        }

        public static AdalSharepoint Load(string inData)
        {
           return LoadConnection<AdalSharepoint>(inData);
        }
  
        /// <summary>
        /// Alias for ResourceAddress, so setting it changes the base resource.
        /// </summary>
        public string SharepointContext { get { return ResourceAddress; } set { ResourceAddress = value; } }
        public ClientContext ClientContext(string inContextUri)
        {
            // A null or malformed string makes the Uri constructor throw before any caching
            // happens.
            return ClientContext(new Uri(inContextUri));
        }
        public ClientContext ClientContext(Uri inContextUri)
        {
            // A null inContextUri falls back to ResourceAddress only when nothing is cached;
            // otherwise the cached context is returned unchanged.
            if (_clientContext == null)
            {
                if(inContextUri != null)
                {
                    _clientContext = new ClientContext(inContextUri);
                }
                else
                {
                    _clientContext = new ClientContext(this.ResourceAddress);
                }
                _clientContext.AuthenticationMode = ClientAuthenticationMode.Anonymous;
                _clientContext.FormDigestHandlingEnabled = false;
                _clientContext.ExecutingWebRequest += clientContext_ExecutingWebRequest;
            }
            else if(inContextUri != null)
            {
                // The comparison ignores case, so a URL that differs only in letter case reuses
                // the cached context. A different URL discards it, and the recursive call rebuilds
                // once with the non-null URI.
                if(Uri.Compare(inContextUri, new Uri(_clientContext.Url), UriComponents.AbsoluteUri, UriFormat.UriEscaped, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    _clientContext = null;
                    return ClientContext(inContextUri);                    
                }
            }

            return _clientContext;
        }

        /// <summary>
        /// The next ClientContext call builds a fresh context.
        /// </summary>
        public void ResetClientContext()
        {
            _clientContext = null;
        }

        public ClientContext AttachAdalToExistingContext(ClientContext inSPContext)
        {
            inSPContext.AuthenticationMode = ClientAuthenticationMode.Anonymous;
            inSPContext.FormDigestHandlingEnabled = false;
            inSPContext.ExecutingWebRequest += clientContext_ExecutingWebRequest;

            return inSPContext;
        }

        void clientContext_ExecutingWebRequest(object sender, WebRequestEventArgs e)
        {
            // BearerToken is read on each outgoing request rather than once at setup.
            e.WebRequestExecutor.RequestHeaders["Authorization"] = BearerToken;
            // The proxy is applied only when the static SharePointConnection.SPProxy is set.
            if(SharePointConnection.SPProxy != null)
            {
                e.WebRequestExecutor.WebRequest.Proxy = SharePointConnection.SPProxy;
            }
        }

    }
}
