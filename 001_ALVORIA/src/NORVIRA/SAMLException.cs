using System;

namespace NORVIRA
{
    /// <summary>
    /// A claims (SAML) sign-in that failed; the connection code rethrows it untouched.
    /// </summary>
    public class SAMLException : SPException
    {
        public SAMLException(string message) : base(message)
        {
            ErrorCode = (int)eSPException.Authentication;
        }

        public SAMLException(string message, Exception innerException) : base(message, innerException)
        {
            ErrorCode = (int)eSPException.Authentication;
        }
    }
}
