using System;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    /// <summary>
    /// A security token of an application user that is missing, malformed or not valid; ErrCode
    /// tells which.
    /// </summary>
    public class TokenSecurityException : Exception
    {
        public TokenSecurityException() : base()
        {
        }

        public TokenSecurityException(string message) : base(message)
        {
        }

        public TokenSecurityException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public int ErrCode { get; set; }
    }
}
