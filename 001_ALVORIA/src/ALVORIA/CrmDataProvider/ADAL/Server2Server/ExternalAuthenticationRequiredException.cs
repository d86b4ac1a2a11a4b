using System;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    /// <summary>
    /// A web connection (AdalWeb) has no sign-in yet: the user must be sent to AuthorizationUri,
    /// which returns to RedirectUri with the code for the request AdalRequestId.
    /// </summary>
    public class ExternalAuthenticationRequiredException : AdalException
    {
        public ExternalAuthenticationRequiredException(Guid inAdalRequestId, Uri inAuthorizationUri, Uri inRedirectUri)
            : base("The user must sign in at " + inAuthorizationUri, null)
        {
            AdalRequestId = inAdalRequestId;
            AuthorizationUri = inAuthorizationUri;
            RedirectUri = inRedirectUri;
        }

        public Guid AdalRequestId { get; private set; }
        public Uri AuthorizationUri { get; private set; }
        public Uri RedirectUri { get; private set; }
    }

    /// <summary>The sign-in answer (the address the user came back with) a web connection was last given.</summary>
    public static class CustomAuthorizationData
    {
        public static string ExternalAuthenticationValue { get; set; }
    }
}
