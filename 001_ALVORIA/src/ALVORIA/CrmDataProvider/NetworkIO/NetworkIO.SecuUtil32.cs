using System;
using System.Runtime.InteropServices;

namespace ALVORIA.CrmDataProvider.NetworkIO
{
    /// <summary>
    /// Passed as the dwLogonProvider integer; zero selects the system default provider.
    /// </summary>
    public enum LogonProvider
    {
        LOGON32_PROVIDER_DEFAULT = 0,
        LOGON32_PROVIDER_WINNT35 = 1,
        LOGON32_PROVIDER_WINNT40 = 2,
        LOGON32_PROVIDER_WINNT50 = 3
    } ;

    /// <summary>
    /// Passed as the dwLogonType integer of LogonUser.
    /// </summary>
    public enum LogonType
    {
        LOGON32_LOGON_INTERACTIVE = 2,
        LOGON32_LOGON_NETWORK = 3,
        LOGON32_LOGON_BATCH = 4,
        LOGON32_LOGON_SERVICE = 5,
        LOGON32_LOGON_UNLOCK = 7,
        LOGON32_LOGON_NETWORK_CLEARTEXT = 8,
        LOGON32_LOGON_NEW_CREDENTIALS = 9
    }

    /// <summary>
    /// P/Invoke wrappers. Token handles from LogonUser and DuplicateToken must be released with
    /// CloseHandle. The advapi32 imports set SetLastError, so after a failure the error code is
    /// read with Marshal.GetLastWin32Error. ImpersonateLoggedOnUser and RevertToSelf return nonzero
    /// on success as an int, and impersonation stays on the calling thread until RevertToSelf.
    /// </summary>
    public class SecuUtil32
    {
        // Obtains user token
        /// <summary>
        /// LogonUser initiates a logon operation for the user to the system.
        /// </summary>
        /// <param name="lpszUsername">Specifies the username string.</param>
        /// <param name="lpszDomain">Specifies the domain or server.</param>
        /// <param name="lpszPassword">Specifies the password string.</param>
        /// <param name="dwLogonType">Specifies the logon type.</param>
        /// <param name="dwLogonProvider">Specifies the logon provider.</param>
        /// <param name="TokenHandle">Receives a handle to the newly logged-on user’s primary token.</param>
        /// <returns>bool</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(String lpszUsername,
                                            String lpszDomain,
                                            String lpszPassword,
                                            int dwLogonType,
                                            int dwLogonProvider,
                                            ref IntPtr TokenHandle);

        // Closes open object handle
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// DuplicateToken public function duplicates the security token of the user.
        /// </summary>
        /// <param name="ExistingTokenHandle">Specifies the existing handle to duplicate.</param>
        /// <param name="SECURITY_IMPERSONATION_LEVEL">Specifies a SECURITY_IMPERSONATION_LEVEL enumerated type that supplies the impersonation level of the new token.</param>
        /// <param name="DuplicateTokenHandle">Receives the duplicate handle.</param>
        /// <returns>bool</returns>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool DuplicateToken(IntPtr ExistingTokenHandle,
                                                 int SECURITY_IMPERSONATION_LEVEL,
                                                 ref IntPtr DuplicateTokenHandle);

        // Obtains authorization
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int ImpersonateLoggedOnUser(IntPtr hToken);

        // Revokes authorization
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RevertToSelf();
    }
}
