/*
 * Exception carrying a numeric ErrorCode, with a static table that maps two known codes to
 * messages shown to users.
 */
using System.Collections.Generic;
using ALVORIA.CrmDataProvider.Exceptions;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    public class AdalException : AzureStatusRequiredCriticalException
    {
        /// <summary>
        /// The AdalErrors keys are copied from these fields when the type is initialized, so
        /// reassigning a field later does not change the dictionary keys.
        /// </summary>
        public static int retrievePrivilegeForUserError = -2147209463;

        public static int consentError = -1000000000;

        int _errorCode;

        public AdalException()
        {
        }

        public AdalException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        public static readonly Dictionary<int, string> AdalErrors = new Dictionary<int, string>()
        {
            { retrievePrivilegeForUserError, "The user doesn't have access to the AD Privilege table or it is offsynch with the Azure. Invite the user to log in with fresh password!" },
            { consentError, "The required consents are not granted!"  }
        };

        /// <summary>
        /// Defaults to 0, because no constructor sets it; callers must assign it after
        /// construction.
        /// </summary>
        public int ErrorCode
        {
            get
            {
                return _errorCode;
            }

            set
            {
                _errorCode = value;
            }
        }
    }
}
