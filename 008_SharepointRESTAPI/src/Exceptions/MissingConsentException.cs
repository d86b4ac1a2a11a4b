using System;

namespace SharepointRESTAPI.Exceptions
{
    /// <summary>
    /// The tenant has not granted the application access; ConsentUri is where an administrator
    /// grants it.
    /// </summary>
    public class MissingConsentException : Exception
    {
        public MissingConsentException(string inConsentUri, Exception inInner = null)
            : base("Consent is missing for this tenant: " + inConsentUri, inInner)
        {
            ConsentUri = inConsentUri;
        }

        public string ConsentUri { get; }
    }
}
