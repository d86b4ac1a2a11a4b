/*
 * Builds and caches a map of every installed Windows printer to a PDFPrinter, optionally reading
 * them under another Windows account through impersonation. KnownPrinters loads the map lazily
 * through LoadPrinters. LoadPrinters impersonates the stored UserName and Password when they
 * differ from the logged-on account, then makes each printer the system default in turn so
 * PDFPrinter reads that printer's values, and finally restores the previous default and reverts.
 * Impersonation contexts are kept on a stack: each successful ImpersonateUser pushes one and each
 * RevertUser pops the latest, so calls must be paired in LIFO order. Changing UserName or Password
 * drops the cache, so the next KnownPrinters access reloads under the new account.
 */
using ALVORIA.CrmDataProvider.NetworkIO;
using ALVORIA.CrmDataProvider.Printing.PDFPrint;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using m = ALVORIA.CrmDataProvider.PerfectCoding.SVC.PDFPrintMessages;

namespace ALVORIA.CrmDataProvider.Printing
{
    /// <summary>
    /// A shared instance is available through Instance, but the constructor is public, so other
    /// instances can exist, each with its own printer cache, credentials and impersonation stack.
    /// </summary>
    public class PDFPrintManager
    {
        /// <summary>
        /// Null means the printers have not been loaded yet. Otherwise the map is keyed by the
        /// printer name exactly as PrinterSettings.InstalledPrinters reports it.
        /// </summary>
        private Dictionary<string, ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter> knownPrinters;
        private string username;
        private string password;

        public delegate void ImpersonateFailedEvent(string inUserName);
        public event ImpersonateFailedEvent OnImpersonationFailed;
        /// <summary>
        /// Marked volatile so the double-checked lock in Instance never hands out a reference to an
        /// object whose construction is not yet visible to another thread.
        /// </summary>
        private static volatile PDFPrintManager instance;
        private static object lockMe = new object();
        /// <summary>
        /// Holds one context per successful ImpersonateUser call that has not yet been undone. The
        /// top entry is the identity the thread is currently running as.
        /// </summary>
        private Stack<WindowsImpersonationContext> impersonatedusers = new Stack<WindowsImpersonationContext>();

        /// <summary>
        /// With CharSet.Auto the Unicode entry point is used on NT-based Windows. The returned bool
        /// is ignored by every caller in this class.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "SetDefaultPrinter", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetDefaultPrinter(string Name);

        [DllImport("winspool.drv", EntryPoint = "GetDefaultPrinter", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool GetDefaultPrinter(StringBuilder pszBuffer, ref int size);

        /// <summary>
        /// Returns the system default printer name, or null when GetDefaultPrinter fails, for
        /// example when no default is set or the name does not fit the 256-character buffer passed
        /// as size.
        /// </summary>
        public string DefaultPrinter
        {
            get
            {
                StringBuilder dp = new StringBuilder(256);
                int size = dp.Capacity;
                if (GetDefaultPrinter(dp, ref size))
                {
                    return dp.ToString().Trim();
                }
                else
                {
                    return null;
                }
            }
        }
        public string UserName
        {
            get { return username; }
            // Setting the same value keeps the cache. Any different value, including null, clears
            // it so the printer list is read again under the new account.
            set { if (username != value) knownPrinters = null; username = value; }
        }
        public string Password
        {
            get { return password; }
            set { if (password != value) knownPrinters = null; password = value; }
        }


        public static PDFPrintManager Instance
        {
            get
            {
                // Double-checked locking: the outer test avoids taking the lock once the instance
                // exists, and the inner test stops two threads that both passed the outer test
                // from each creating an instance.
                if (instance == null)
                {
                    lock (lockMe)
                    {
                        if (instance == null) instance = new PDFPrintManager();
                    }
                }
                return instance;
            }
        }
        public PDFPrintManager()
        {
        }

        public Dictionary<string, PDFPrinter> KnownPrinters
        {
            get
            {
                // The empty dictionary is assigned before LoadPrinters runs because LoadPrinters
                // adds straight into knownPrinters. If loading fails, the empty or partly filled
                // map is still cached and returned until the cache is reset.
                if (knownPrinters == null)
                {
                    knownPrinters = new Dictionary<string, PDFPrinter>();
                    LoadPrinters();
                }
                return knownPrinters;
            }
        }
        public void ResetPrinterCache()
        {
            // The next KnownPrinters read reloads the printer list, and with it the impersonation
            // and default-printer switching.
            knownPrinters = null;
        }
        /// <summary>
        /// Splits the account name into domain and user, logs on with a network logon, and on
        /// success pushes the context so RevertUser can undo it later. Returns true only when a
        /// context was obtained. A null result, or an exception swallowed from
        /// NetworkSecurity.ImpersonateUser, raises OnImpersonationFailed and yields false.
        /// </summary>
        [MethodName("CreateImpersonationContext")]
        private bool ImpersonateUser(string inUser, string inPwd)
        {
            string domain = "";
            string user = "";
            // The debugger is only obtained while debugging is active, so every log call below
            // checks both the flag and the reference.
            IDebugger debugger = null;

            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging();
            }
            bool returnValue = false;

            string endReturnDebug = string.Empty;
            // A null inUser makes Contains throw. The outer catch then returns false, or rethrows
            // when Debugger.ThrowOnException is set.
            try
            {
                // Backslash form: the part before the separator goes into domain and the part after
                // into user. An "@" anywhere overrides this below, with the part before "@"
                // taken as user and the part after as domain. A name without either separator gets
                // an empty domain.
                user = (inUser.Contains(LogCharacters.Backslash) ? inUser.Split(LogCharacters.Backslash.ToCharArray())[1] : inUser);
                domain = (inUser.Contains(LogCharacters.Backslash) ? inUser.Split(LogCharacters.Backslash.ToCharArray())[0] : string.Empty);
                if (inUser.Contains(LogCharacters.AtSign))
                {
                    string[] ar = inUser.Split(LogCharacters.AtSign.ToCharArray());
                    user = ar[0]; domain = ar[1];
                }

                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(m.RequestedUser + user + LogCharacters.Backslash + domain);
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(m.CurrentUser + string.Format("Domain={0}, Name={1}, Machine={2}", Environment.UserDomainName, Environment.UserName, Environment.MachineName));

                WindowsImpersonationContext impersonatedUser = null;
                try
                {
                    // LOGON32_LOGON_NETWORK with the default provider is passed for every call,
                    // whatever form the account name takes.
                    impersonatedUser = NetworkSecurity.ImpersonateUser(domain, user, inPwd, LogonType.LOGON32_LOGON_NETWORK, LogonProvider.LOGON32_PROVIDER_DEFAULT);
                    if (impersonatedUser != null)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(m.UserAfterImpersonation + string.Format("Domain={0}, Name={1}, Machine={2}", Environment.UserDomainName, Environment.UserName, Environment.MachineName));

                        impersonatedusers.Push(impersonatedUser);
                        returnValue = true;
                    }
                }
                catch
                {

                }

                // This also covers the case where the inner catch swallowed an exception, because
                // impersonatedUser stays null and nothing was pushed.
                if (impersonatedUser == null)
                {
                    // Handlers receive the user name followed by the domain between
                    // LogCharacters.SquareBracketOpen and SquareBracketClose. For "CORP\svc" that
                    // is svc, then CORP inside those brackets.
                    if (OnImpersonationFailed != null) OnImpersonationFailed(user + LogCharacters.SquareBracketOpen + domain + LogCharacters.SquareBracketClose);
                    returnValue = false;
                }

                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(m.ImpersonateStackSize + impersonatedusers.Count + m.ImpersonateStackSizeEnding);
                if (Debugger.DebuggingIsActive && debugger != null) endReturnDebug = m.ReturnImpersonationSuccess + returnValue.ToString(); 

                return returnValue;
            }
            catch (Exception exc)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(exc);
                    Exception innerException = exc.InnerException;
                    while (innerException != null)
                    {
                        debugger.InnerError(innerException);
                        innerException = innerException.InnerException;
                    }
                    debugger.LastException = exc;
                }
                // With ThrowOnException set, the exception leaves the method after the finally
                // block has stopped member debugging.
                if (Debugger.ThrowOnException) throw exc;
                if (Debugger.DebuggingIsActive && debugger != null) endReturnDebug = m.ReturnImpersonationFail + returnValue.ToString();
                return returnValue;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging(endReturnDebug);
                }
            }
        }

        /// <summary>
        /// Undoes only the most recent impersonation. Nested impersonations need one call each, and
        /// calling it with an empty stack does nothing besides logging.
        /// </summary>
        [MethodName("RevertUser")]
        public void RevertUser()
        {
            IDebugger debugger = null;

            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging();
            }
            try
            {
                if (impersonatedusers.Count > 0)
                {
                    if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(m.Undo);
                    // Pop removes the context before Undo runs, so it leaves the stack even if
                    // Undo throws.
                    impersonatedusers.Pop().Undo();
                    if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(m.ImpersonateStackSize + impersonatedusers.Count + m.ImpersonateStackSizeEnding);
                }
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(m.Success);
            }
            catch (Exception exc)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(exc);
                    Exception innerException = exc.InnerException;
                    while (innerException != null)
                    {
                        debugger.InnerError(innerException);
                        innerException = innerException.InnerException;
                    }
                    debugger.LastException = exc;
                }
                if (Debugger.ThrowOnException) throw exc;
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(m.Fail);
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// User login aware.
        /// </summary>
        /// <returns>This will check whether the current account is the same username as the given one. 
        /// If they are the same, it will not impersonate, else it does.</returns>
        /// <param name="inUser">In user.</param>
        /// <param name="inPwd">In pwd.</param>
        [MethodName("VerifyUserCredentialsValid")]
        public bool ImpersonateAndRevertUser(string inUser, string inPwd)
        {
            // Impersonates and reverts at once, so the thread keeps its identity and the result
            // only says whether the logon worked. False is returned both for rejected credentials
            // and when no logon is attempted: an empty name or password, or the logged-on account.
            return ImpersonateUser(inUser, inPwd, true);
        }

        /// <summary>
        /// Checks the credentials equal logged on user.
        /// </summary>
        /// <returns><c>true</c>, if credentials equal logged on user was checked, <c>false</c> otherwise.</returns>
        /// <param name="inUserName">In user name.</param>
        public static bool CheckCredentialsEqualLoggedOnUser(string inUserName)
        {
            string userName;
            string domainName;
            try
            {
                string currentDso = string.Empty;
                string currentName = string.Empty;
                try
                {
                    currentName = Dns.GetHostEntry("LocalHost").HostName.Split(LogCharacters.Dot.ToCharArray(), 2)[1].ToLower();
                }
                catch { }

                // Null, empty or whitespace-only names never match, so callers go on to
                // impersonate.
                if (!string.IsNullOrWhiteSpace(inUserName))
                {
                    // Here the split mirrors ImpersonateUser: the part before the backslash counts
                    // as domain and the part after as user, and "@" puts the user first. With no
                    // separator, the current Windows domain is assumed, so only the user names are
                    // compared.
                    if (inUserName.Contains(LogCharacters.Backslash))
                    {
                        // If both separators appear, the backslash branch wins here, whereas
                        // ImpersonateUser lets "@" override the backslash split.
                        string[] ar = inUserName.Split(LogCharacters.Backslash.ToCharArray());
                        userName = ar[1]; domainName = ar[0];
                    }
                    else if (inUserName.Contains(LogCharacters.AtSign))
                    {
                        string[] ar = inUserName.Split(LogCharacters.AtSign.ToCharArray());
                        userName = ar[0]; domainName = ar[1];
                    }
                    else { userName = inUserName; domainName = Environment.UserDomainName; }

                    //if the domain contains a divider, cut off after the last divider
                    if (domainName.Contains(LogCharacters.Dot))
                    {
                        // Keeps the text before the last dot, so "corp.local" becomes "corp" and
                        // "a.b.c" becomes "a.b" before being compared with the Windows domain
                        // name.
                        domainName = domainName.Substring(0, domainName.LastIndexOf(LogCharacters.Dot));
                    }

                    // Both parts must match the current Environment values ignoring case. A
                    // different user in the same domain gives false.
                    return ((domainName.ToLower() == Environment.UserDomainName.ToLower()) && (userName.ToLower() == Environment.UserName.ToLower()));
                }
                else return false;//nothing to compare
            }
            catch { }
            // Reached when parsing throws, for example on a "@" name with nothing after it in a
            // form that splits into fewer parts than indexed.
            return false;

        }
        /// <summary>
        /// Verifies the user credentials valid.
        /// </summary>
        /// <returns><c>true</c>, if user credentials valid was verified, <c>false</c> otherwise.</returns>
        /// <param name="inUser">In user.</param>
        /// <param name="inPwd">In pwd.</param>
        [MethodName("VerifyUserCredentialsValid")]
        bool ImpersonateUser(string inUser, string inPwd, bool revert)
        {
            // The finally block reads this to decide whether to revert, so it must hold the
            // impersonation result before finally runs.
            bool returnValue = false;
            IDebugger debugger = null;

            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging();
            }
            try
            {
                //impersonate only if username and pass are supplied and login is different as the current user
                if (!string.IsNullOrEmpty(inUser) && !string.IsNullOrEmpty(inPwd) && !PDFPrintManager.CheckCredentialsEqualLoggedOnUser(inUser))
                {
                    if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(m.BeginLogin);
                    // The assignment happens before the return leaves the method, so finally sees
                    // true after a successful logon and, when revert is set, pops that same
                    // context.
                    return returnValue = ImpersonateUser(inUser, inPwd);
                }
                else
                {
                    // Skipped impersonation is logged as success but still falls through to the
                    // final return false, so callers such as LoadPrinters will not revert
                    // anything.
                    if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(m.BeginLoginGets);
                    if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(m.Success);
                }
            }
            catch (Exception exc)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(exc);
                    Exception innerException = exc.InnerException;
                    while (innerException != null)
                    {
                        debugger.InnerError(innerException);
                        innerException = innerException.InnerException;
                    }
                    debugger.LastException = exc;
                }
                // With ThrowOnException set, the exception propagates after finally has run and
                // reverted any impersonation.
                if (Debugger.ThrowOnException) throw exc;
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(m.Fail);
            }
            finally
            {
                //we create debugging message for revert here and because we call impersonate we must revert
                if (revert && returnValue) RevertUser();
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
            //if false returned
            return false;
        }

        /// <summary>
        /// User login aware impersonate.
        /// </summary>
        /// <returns><c>true</c>, if login aware was impersonated, <c>false</c> otherwise.</returns>
        /// <param name="inUser">In user.</param>
        /// <param name="inPwd">In pwd.</param>
        public bool ImpersonateUserLoginAware(string inUser, string inPwd)
        {
            //when a user logs on, invoke this method passing his login data
            return ImpersonateUser(inUser, inPwd, false);
        }

        /// <summary>
        /// Loads the printers.
        /// </summary>
        [MethodName("LoadPrinters")]
        public void LoadPrinters()
        {
            // All work is inside an outer try with an empty catch, so LoadPrinters never lets an
            // exception reach its caller, even when ThrowOnException is set.
            IDebugger debugger = null;
            // Empty means there was no default to put back, and the restore step is skipped.
            string restoreToPrinter = string.Empty;
            string currentPrinter = string.Empty;
            try
            {

                if (Debugger.DebuggingIsActive)
                {
                    debugger = Debugger.UserDebugger.StartMemberDebugging();
                }

                // Set only when this call pushed a context, so the finally block pops exactly what
                // this method added and leaves earlier impersonations alone.
                bool impersonated = false;
                try
                {
                    // If impersonation is skipped or fails, printers are read under the current
                    // account and nothing is reverted at the end.
                    impersonated = ImpersonateUserLoginAware(UserName, Password);

				    //get default prior switching printer
				    restoreToPrinter = (string.IsNullOrEmpty(this.DefaultPrinter) ? string.Empty : this.DefaultPrinter);

                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information(m.RestoreToPrinter + restoreToPrinter);
                        debugger.Information(m.IteratingInstalledPrinters);
                    }


                    // Each printer is handled in its own try, so one printer that fails is logged
                    // and left out of the map while the rest still load.
                    foreach (string printer in PrinterSettings.InstalledPrinters)
                    {
                        // Kept outside the inner try so the name of the printer being processed is
                        // available for logging.
                        currentPrinter = printer;
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information(m.SwitchingToPrinter + currentPrinter);
                        }

                        try
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                debugger.Information(m.BeginSetDefault);
                            }

                            //needed in order to retrieve right values from printer in pdfprinter
                            SetDefaultPrinter(currentPrinter);

                            //create pdfprintersetting for the given activedirectory-printer
                            PrinterSettings ps = new PrinterSettings();
                            // The settings object is tied to this printer by name. PDFPrinter then
                            // reads its values while this printer is also the system default.
                            ps.PrinterName = currentPrinter;

                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                debugger.Information(m.BeginPDFPrinterLoading);
                            }

                            //create pdfprinter
                            PDFPrinter pp = new PDFPrinter(ps);

                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                debugger.Information(m.BeginAddToPrinterList);
                            }

                            //add
                            knownPrinters.Add(currentPrinter, pp);

                        }
                        catch (Exception exc)
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                // Only logged. The loop goes on with the next printer and the
                                // default printer is still restored afterwards.
                                debugger.Error("Creating the PDF Printer Setting failed", exc);
                            }
                        }
                    }

                    //restore current default printer
                    if (!string.IsNullOrEmpty(restoreToPrinter)) 
                    {
                        // This restore runs only when the loop finishes. An exception from
                        // enumerating InstalledPrinters jumps to the catch and leaves whichever
                        // printer was last set as the default.
                        SetDefaultPrinter(restoreToPrinter);
                    }

                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        //amount of loaded printers
                        debugger.Information(m.FinishedInstalledPrintersIteration + knownPrinters.Count + m.FinishedPrinterIterationEnding);
                    }

                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information(m.Success);
                    }

                }
                catch (Exception exc)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Error(exc);
                        Exception innerException = exc.InnerException;
                        while (innerException != null)
                        {
                            debugger.InnerError(innerException);
                            innerException = innerException.InnerException;
                        }
                        debugger.LastException = exc;
                    }
                    // A rethrow here still passes through the finally block, which reverts the
                    // impersonation, and is then swallowed by the outer empty catch.
                    if (Debugger.ThrowOnException) throw exc;
                    if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(m.Fail);
                }
                finally
                {
                    // This pops the impersonation pushed at the start, if one was pushed, also
                    // when reading the printers throws.
                    if (impersonated) RevertUser();
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.StopMemberDebugging();
                    }
                }
            }
            catch { }
        }
    }
}
