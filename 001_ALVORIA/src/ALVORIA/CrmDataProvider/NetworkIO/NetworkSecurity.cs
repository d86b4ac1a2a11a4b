/*
 * Runs code under another Windows account. It logs on with a user name, domain and password and
 * makes the current thread use the resulting token. ImpersonateForWebApp switches the thread
 * directly and reports success as a bool, so the caller reverts with UndoImpersonateForWebApp. The
 * other three methods duplicate the logon token, impersonate through WindowsIdentity and return
 * the WindowsImpersonationContext, which the caller undoes or disposes to revert; they return null
 * when none was started. ImpersonateUserWMM and ImpersonateUser can replace the passed credentials
 * with registry values, and ImpersonateUserUsingActiveProfile reads its credentials from the
 * registry and hands them to ImpersonateUser.
 */
using Microsoft.Win32;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace ALVORIA.CrmDataProvider.NetworkIO
{
    /// <summary>
    /// Helpers for impersonating Windows users.
    /// </summary>
    public class NetworkSecurity
    {
        /// <summary>
        /// Reverts the calling thread to its own identity. It pairs with ImpersonateForWebApp,
        /// which returns no context object that could be undone.
        /// </summary>
        public static void UndoImpersonateForWebApp()
        {
            SecuUtil32.RevertToSelf();
        }

        /// <summary>
        /// Logs on and switches the calling thread itself. Returns true once impersonation has been
        /// requested, and false if logon fails or anything throws. The user name, domain, logon
        /// type and provider are written to the debug log; the password is not.
        /// </summary>
        public static bool ImpersonateForWebApp(string userName, string domain,
            string password, LogonType logonType, LogonProvider logonProvider)
        {
            IntPtr logonToken;
            bool logonSuccessfull;
            int lastError;
            try
            {
                ManagedConnection.Instance.DebugMsg("");
                ManagedConnection.Instance.DebugMsg("ImpersonateUser-WMM:userName:" + userName);
                ManagedConnection.Instance.DebugMsg("ImpersonateUser-WMM:domain:" + domain);
                ManagedConnection.Instance.DebugMsg("ImpersonateUser-WMM:logonType:" + logonType.ToString());
                ManagedConnection.Instance.DebugMsg("ImpersonateUser-WMM:logonProvider:" + logonProvider.ToString());
                IntPtr logonTokenDefaultValue = System.IntPtr.Zero;
                logonToken = logonTokenDefaultValue;

                ManagedConnection.Instance.DebugMsg("ImpersonateUser-WMM:Calling LogonUser");
                // On success logonToken holds a new token handle. It is closed once the thread is
                // impersonating, since the thread keeps its own copy.
                logonSuccessfull = SecuUtil32.LogonUser(userName, domain, password, (int)logonType, (int)logonProvider, ref logonToken);
              
                ManagedConnection.Instance.DebugMsg("ImpersonateUser-WMM:Result logonSuccessfull:" + logonSuccessfull.ToString());
                if (!logonSuccessfull)
                {
                    lastError = Marshal.GetLastWin32Error();
                    // The message carries the user name and the Win32 code, and a stack trace of
                    // the caller is added below to show which path failed.
                    string errorMessage = string.Format("LogonUser failed for userName '{0}' with win32Error code: {1}", userName, lastError);

                    ManagedConnection.Instance.DebugMsg(errorMessage + Environment.NewLine + new System.Diagnostics.StackTrace().ToString());

                    return false;
                }

                ManagedConnection.Instance.DebugMsg("ImpersonateUser-WMM:Successfull logged on, ImpersonateLoggedOnUser...");
                SecuUtil32.ImpersonateLoggedOnUser(logonToken);
                SecuUtil32.CloseHandle(logonToken);
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged by message only and turned into false, so callers see the
                // same result as a failed logon.
                ManagedConnection.Instance.DebugMsg("ImpersonateUser-WMM: Got Exception Msg:" + ex.Message);
                return false;
            }// end try
        }

        /// <summary>
        /// Impersonates with credentials taken from the current user's registry. Returns the
        /// context, or null when impersonation is switched off or no user is configured. Unlike
        /// ImpersonateUser, failures are thrown rather than returned as null.
        /// </summary>
        public static WindowsImpersonationContext ImpersonateUserWMM(string strDomain, string strLogin,
                                                        string strPwd, LogonType logonType,
                                                        LogonProvider logonProvider)
        {
            RegistryKey reg = null;
            // OpenSubKey returns null if the key is absent, which is reported as
            // ApplicationException.
            RegistryKey snurr = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\PerfectToolkit\\Core", false);
            if (snurr == null)
                throw new System.ApplicationException("Registry key Software\\PerfectToolkit\\Core not found in LocalMachine");
            // The value defaults to "true" when absent. Only the text "false", in any letter case,
            // turns impersonation off; any other value, such as "0", leaves it on.
            object useimpersonation = snurr.GetValue("UseImpersonation", "true");
            string useimp = useimpersonation.ToString();
            if (useimp.ToLower() == "false")
            {
                return null;
            }
            else
            {
                try
                {
                
                    reg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\PerfectToolkit\\Core", false);

                    WindowsImpersonationContext impersonationContext;


                    // A missing HKCU key or an empty impusername means no impersonation, and the
                    // method returns null without calling LogonUser.
                    if (reg != null)
                    {
                        if (reg.GetValue("impusername", string.Empty).ToString().Length > 0)
                        {
                            try
                            {
                                // When a user name is configured, the registry values replace the
                                // caller's domain, password and login, and missing values are read
                                // as empty strings.
                                strDomain = reg.GetValue("impDomain", string.Empty).ToString();
                                strPwd = reg.GetValue("imppassword", string.Empty).ToString();
                                strLogin = reg.GetValue("impusername", string.Empty).ToString();
                            }
                            catch (ApplicationException ex)
                            {
                                throw new System.Exception("Fel vid impersonering:" + ex.Message);
                            }
                        }
                        else
                        {

                            impersonationContext = default(WindowsImpersonationContext);
                            return impersonationContext;
                        }
                    }
                    else
                    {
                        impersonationContext = default(WindowsImpersonationContext);
                        return impersonationContext;
                    }


                    IntPtr userHandle = new IntPtr(0);
                    IntPtr dupeTokenHandle = new IntPtr(0);

                    // Initialize tokens
                    userHandle = IntPtr.Zero;
                    dupeTokenHandle = IntPtr.Zero;
                   

                    bool returnValue = SecuUtil32.LogonUser(strLogin, strDomain, strPwd, (int)logonType, (int)logonProvider, ref userHandle);

                    if (false == returnValue)
                    {
                        // On failure, the Win32 error code and a stack trace go into the exception
                        // text, which the outer catch wraps again.
                        int ret = Marshal.GetLastWin32Error();
                        throw new System.ApplicationException("LogonUser failed with error code : " + ret.ToString() +
                                                              Environment.NewLine +
                                                              new System.Diagnostics.StackTrace().ToString(), null);
                    }

                    // Level 2 is the impersonation level. WindowsIdentity needs an impersonation
                    // token to call Impersonate. Both handles are closed once impersonation has
                    // started.
                    bool duplicated = SecuUtil32.DuplicateToken(userHandle, 2, ref dupeTokenHandle);
                    // if this call fails close token handle to prevent handle leak.
                    if (false == duplicated)
                    {
                        SecuUtil32.CloseHandle(userHandle);
                        throw new System.ApplicationException("Couldn't create dup token", null);
                    }

                    // This identity can now be used in Impersonation


                    var id = new WindowsIdentity(dupeTokenHandle);
                    // The caller must keep this context and call Undo or Dispose on it to return
                    // the thread to its own identity.
                    impersonationContext = id.Impersonate();
                    SecuUtil32.CloseHandle(dupeTokenHandle);
                    SecuUtil32.CloseHandle(userHandle);

                    return impersonationContext;
                }
                catch (Exception ex)
                {
                    // Every failure in the block, including the LogonUser and DuplicateToken
                    // errors above, is rewrapped as an ApplicationException with the same message
                    // and the original as inner exception.
                    throw new System.ApplicationException(ex.Message, ex);
                }// end try
            }// end if
        }


        /// <summary>
        /// Impersonates with the given credentials, which organisation-specific registry values may
        /// replace, and returns the context or null. Failures are logged and turned into null
        /// instead of being thrown.
        /// </summary>
        public static WindowsImpersonationContext ImpersonateUser(string strDomain, string strLogin,
                                                        string strPwd, LogonType logonType, 
                                                        LogonProvider logonProvider)
        {

            InitParameters spid;
            Microsoft.Win32.RegistryKey registryKeyReadOnly = null;

            WindowsImpersonationContext returnValue;

            try
            {

                if (Debugger.DebuggingIsActive == true)
                {
                    ManagedConnection.Instance.DebugMsg("ImpersonateUser");
                }
                if (Debugger.DebuggingIsActive == true)
                {
                    ManagedConnection.Instance.DebugMsg("domain  :" + strDomain);
                }
                if (Debugger.DebuggingIsActive == true)
                {
                    ManagedConnection.Instance.DebugMsg("User    :" + strLogin);
                }


                IntPtr userHandle = new IntPtr(0);
                IntPtr dupeTokenHandle = new IntPtr(0);

                // Initialize tokens

                IntPtr dummy = IntPtr.Zero;
                userHandle = dummy;
                IntPtr dummy1 = IntPtr.Zero;
                dupeTokenHandle = dummy1;

                try
                {
                    // The registry override applies only to the DocumentsCorePack server product.
                    // Value names end in the organisation name from InitParameters; for
                    // organisation "Org1" they are UseSpecialOrg1, UsernameOrg1, DomainOrg1 and
                    // PasswordOrg1.
                    if (ManagedConnection.Instance.Product == eProduct.DocumentsCorePack && ManagedConnection.Instance.ProductType == eProductType.Server)
                    {
                        // registryKeyReadOnly stays null when the key is absent, so the GetValue
                        // calls below throw. The catch below logs that, and the passed-in
                        // credentials stay in use.
                        Microsoft.Win32.RegistryKey registryKeyReadOnly0 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(DPRegistryController.ApplicationRegistryRoot, false);
                        if (registryKeyReadOnly0 != null)
                            registryKeyReadOnly = registryKeyReadOnly0;

                        spid = ManagedConnection.Instance.InitParameters; //Find out what Personality we are handling
                        if (Debugger.DebuggingIsActive == true)
                            ManagedConnection.Instance.DebugMsg("Settings for UseSpecial: " + Convert.ToBoolean(registryKeyReadOnly.GetValue("UseSpecial" + spid.OrganisationName, "False")).ToString());
                        // A string value must read "True" or "False" in any case, and a numeric
                        // value counts as true when non-zero. Any other text throws, is logged by
                        // the catch, and leaves the caller's credentials in place.
                        if (Convert.ToBoolean(registryKeyReadOnly.GetValue("UseSpecial" + spid.OrganisationName, "False")))
                        {

                            strLogin = registryKeyReadOnly.GetValue("Username" + spid.OrganisationName, string.Empty).ToString();
                            strDomain = registryKeyReadOnly.GetValue("Domain" + spid.OrganisationName, string.Empty).ToString();
                            // Only the password is passed through bkb() before use.
                            strPwd = registryKeyReadOnly.GetValue("Password" + spid.OrganisationName, string.Empty).ToString().bkb();

                            if (Debugger.DebuggingIsActive == true)
                            {
                                ManagedConnection.Instance.DebugMsg("domain  :" + strDomain);
                            }
                            if (Debugger.DebuggingIsActive == true)
                            {
                                ManagedConnection.Instance.DebugMsg("User    :" + strLogin);
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    ManagedConnection.Instance.DebugMsg(ex.Message);
                }

                // Reached with either the caller's credentials or the registry ones, whichever the
                // block above left in place.
                bool returnValue1 = SecuUtil32.LogonUser(strLogin, strDomain, strPwd, (int)logonType, (int)logonProvider, ref userHandle);

                if (false == returnValue1)
                {
                    int errorCode = Marshal.GetLastWin32Error();
                    string line0 = "LogonUser failed with error code : {0}";
                    string format = string.Format(line0, errorCode);
                    ManagedConnection.Instance.DebugMsg(format + Environment.NewLine
                                                                            + new System.Diagnostics.StackTrace().ToString());
                    return null;
                }

                // Duplicates at level 2, the same as ImpersonateUserWMM, so WindowsIdentity can
                // impersonate with the copy.
                bool ret = SecuUtil32.DuplicateToken(userHandle, 2, ref dupeTokenHandle);
                // if this call fails close token handle to prevent handle leak.
                if (false == ret)
                {
                    SecuUtil32.CloseHandle(userHandle);
                    ManagedConnection.Instance.DebugMsg("Couldn't create dup token");
                    return null;
                }
                var id = new System.Security.Principal.WindowsIdentity(dupeTokenHandle);
                returnValue = id.Impersonate();
                SecuUtil32.CloseHandle(dupeTokenHandle);
                SecuUtil32.CloseHandle(userHandle);
                return returnValue;
            }
            catch (Exception ex0)
            {
                ManagedConnection.Instance.DebugMsg(ex0.Message);
                return null;
            }
        }

        /// <summary>
        /// Reads User, Domain and PW from the application's HKCU key, or from the HKLM key when the
        /// HKCU one is missing, then impersonates through ImpersonateUser.
        /// </summary>
        public static WindowsImpersonationContext ImpersonateUserUsingActiveProfile(LogonType logonType,
                                                                                    LogonProvider logonProvider)
        {
            string strLogin;
            string stPwd;
            string strDomain;

            try
            {
                if (Debugger.DebuggingIsActive == true)
                { ManagedConnection.Instance.DebugMsg("NetworkSecurity : ImpersonateUserUsingActiveProfile"); }

                Microsoft.Win32.RegistryKey registryKeyReadOnly = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(DPRegistryController.GetApplicationRegistryRootUser().ToString(), false);
                if (Debugger.DebuggingIsActive == true)
                    ManagedConnection.Instance.DebugMsg(DPRegistryController.GetApplicationRegistryRootUser().ToString());
                if (Debugger.DebuggingIsActive == true)
                {
                    ManagedConnection.Instance.DebugMsg(DPRegistryController.GetApplicationRegistryRootUser().ToString());
                }
                if (registryKeyReadOnly == null)
                {
                    if (Debugger.DebuggingIsActive == true)
                        ManagedConnection.Instance.DebugMsg("NetworkSecurity : ImpersonateUserUsingActiveProfile : No HKCU..." + Environment.NewLine + "Get again from HKLM...");
                    // If neither key exists, the GetValue calls below throw, and the method
                    // returns null from the catch.
                    registryKeyReadOnly = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(DPRegistryController.GetApplicationRegistryRootMachine().ToString(), false);
                    if (Debugger.DebuggingIsActive == true)
                    {
                        ManagedConnection.Instance.DebugMsg("NetworkSecurity : ImpersonateUserUsingActiveProfile : No HKCU..." + Environment.NewLine + "Get again from HKLM..." + registryKeyReadOnly.Name.ToString());
                    }
                }
                if (Debugger.DebuggingIsActive == true)
                { ManagedConnection.Instance.DebugMsg("NetworkSecurity : ImpersonateUserUsingActiveProfile : Get settings..."); }

                // A missing value counts as false, as in ImpersonateUser. Only "true" or "false"
                // text works here.
                bool useSpecial = System.Convert.ToBoolean(registryKeyReadOnly.GetValue("UseSpecial", "False").ToString());
                if (Debugger.DebuggingIsActive == true)
                { ManagedConnection.Instance.DebugMsg("NetworkSecurity : ImpersonateUserUsingActiveProfile : Read profile..."); }

                strDomain = registryKeyReadOnly.GetValue("Domain", string.Empty).ToString();

                // PW is passed through bkb() only at the ImpersonateUser call, not here.
                stPwd = registryKeyReadOnly.GetValue("PW", string.Empty).ToString();

                strLogin = registryKeyReadOnly.GetValue("User", string.Empty).ToString();

                // Here UseSpecial set to true means no impersonation: the credentials are cleared
                // and null is returned. In ImpersonateUser, a flag with the same prefix instead
                // selects registry credentials.
                if (useSpecial)
                {
                    if (Debugger.DebuggingIsActive == true)
                    { ManagedConnection.Instance.DebugMsg("NetworkSecurity : ImpersonateUserUsingActiveProfile : No Impersonation needed..."); }
                    strDomain = String.Empty;
                    strLogin = String.Empty;
                    stPwd = String.Empty;
                }

                if (!useSpecial)
                {
                    if (Debugger.DebuggingIsActive == true)
                    {
                        ManagedConnection.Instance.DebugMsg("NetworkSecurity : ImpersonateUserUsingActiveProfile : Impersonation needed...");
                        ManagedConnection.Instance.DebugMsg("stDomain  :" + strDomain + Environment.NewLine + "strLogin  :" + strLogin);
                    }
                    // A logon failure inside ImpersonateUser also comes back as null, so callers
                    // cannot tell it apart from UseSpecial being true.
                    return ImpersonateUser(strDomain, strLogin, stPwd.bkb(), logonType, logonProvider);
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex0)
            {
                // Errors are logged only when debugging is active; either way the method falls
                // through and returns null.
                if (Debugger.DebuggingIsActive == true)
                {
                    ManagedConnection.Instance.DebugMsg("FEL" + ex0.Message);
                }
                if (Debugger.DebuggingIsActive == true)
                {
                    ManagedConnection.Instance.DebugMsg(ex0.Message);
                }
            }

            return null;
        }
    }
}
