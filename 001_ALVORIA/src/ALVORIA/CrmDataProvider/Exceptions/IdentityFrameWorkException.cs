using System;

namespace ALVORIA.CrmDataProvider.Exceptions
{
    /// <summary>
    /// The identity framework the CRM sign-in needs (System.IdentityModel) could not be loaded: a
    /// critical exception for the CRM connection that carries the original failure.
    /// </summary>
    public class IdentityFrameWorkException : ServiceCriticalException
    {
        public IdentityFrameWorkException(Exception innerException) : base(innerException.Message, eSystemImpact.CrmConnection, innerException)
        {
        }
    }
}
