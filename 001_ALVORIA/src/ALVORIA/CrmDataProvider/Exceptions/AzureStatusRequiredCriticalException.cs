using System;

namespace ALVORIA.CrmDataProvider.Exceptions
{
    /// <summary>
    /// A connection failure that needs the user to act in Azure (sign in again, grant consent): a
    /// critical exception for the CRM connection.
    /// </summary>
    public class AzureStatusRequiredCriticalException : ServiceCriticalException
    {
        public AzureStatusRequiredCriticalException() : base(eSystemImpact.CrmConnection)
        {
        }

        public AzureStatusRequiredCriticalException(string message, Exception innerException) : base(message, eSystemImpact.CrmConnection, innerException)
        {
        }
    }
}
