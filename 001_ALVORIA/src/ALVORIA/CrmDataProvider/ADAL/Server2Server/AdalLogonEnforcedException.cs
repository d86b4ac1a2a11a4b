using System;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    /// <summary>
    /// The server-to-server connection needs the user to sign in again; ConnectCrm passes it on
    /// unchanged instead of trying the other connection paths.
    /// </summary>
    public class AdalLogonEnforcedException : AdalException
    {
        public AdalLogonEnforcedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
