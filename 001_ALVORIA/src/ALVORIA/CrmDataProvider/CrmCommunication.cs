/*
 * Builds CRM communication providers, one caller at a time under a shared static lock. The
 * parameterised GetProvider constructs a CrmService2011 from the init parameters and treats an
 * empty current-user id as a failed login. On failure it retries once after two seconds, then
 * optionally keeps asking for new parameters through the connection dialog. On the full path it
 * applies the service's LCID and publishes the provider as DPUIController's active interface. Any
 * exception is logged with its inner chain and stored as the debugger's last exception, then
 * rethrown or turned into a null result depending on Debugger.ThrowOnException.
 */
namespace ALVORIA.CrmDataProvider
{
    using System;
    using Helper;
    using Interfaces;
    using WebService;
    using CrmDataProvider.PerfectCoding;
    using CrmDataProvider.Certificates;
    using DPController;
    public class CrmCommunication
    {
        /// <summary>
        /// Shared by both GetProvider overloads, so a parameterless call waits for a running login
        /// attempt, including its sleep and dialog loop, to finish.
        /// </summary>
        private static Object lockObject = new Object();
        [MethodName("GetProvider")]
        public static ICrmCommunication GetProvider(Helper.InitParameters param)
        {
            lock (lockObject)
            {
                // md is null when debugging is off, and every logging call uses it
                // null-conditionally, so the same path runs with or without a debugger.
                IDebugger md = Debugger.DebuggingIsActive ? Debugger.UserDebugger.StartMemberDebugging() : null;
                try
                {
                    md?.Information("******************* START INITING ************");
                    ICrmCommunication provider = null;
                    md?.Information("Asking for the crmsvc: custom web service file");
                    // The EnableCRMDirect setting is only written to the log here and does not
                    // change which provider is built.
                    var useServices = ManagedConnection.Instance.EnableCRMDirect;
                    md?.Information("Read the connection mode setting");
                    md?.Information("**************************** USING ENABLE CRM DIRECT: " + useServices.ToString());
                    try
                    {
                        provider = new CrmService2011(param);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                    // Quick connect makes a single user check with no retry. It marks failure on
                    // both the caller's parameters and the managed connection's own
                    // InitParameters, and returns before the LCID is applied or the provider
                    // becomes the active interface.
                    if (ManagedConnection.Instance.QuickConnect)
                    {
                        if (provider.GetCurrentCrmUser().UserId == Guid.Empty)
                        {
                            param.ConnectionSuccess = false;
                            ManagedConnection.Instance.InitParameters.ConnectionSuccess = false;
                        }
                        return provider;
                    }

                    // An empty UserId means the service could not resolve the logged-in user. One
                    // more attempt is made with the same parameters after a two second pause.
                    if (provider == null || provider.GetCurrentCrmUser().UserId == Guid.Empty)
                    {
                        System.Threading.Thread.Sleep(2000);
                        provider = new CrmService2011(param);
                    }

                    // Failure is recorded after the single retry and before any dialog attempt.
                    if (provider == null || provider.GetCurrentCrmUser().UserId == Guid.Empty)
                    {
                        param.ConnectionSuccess = false;
                    }

                    // With retries enabled the loop ends only when a user resolves or the dialog
                    // returns null parameters.
                    if (param.RetryOnConnectionFailed)
                    {
                        while (provider == null || provider.GetCurrentCrmUser().UserId == Guid.Empty)
                        {
                            //Sets back the login to required situation
                            param.ResetLoginCredentials();
                            // The dialog supplies fresh parameters that replace param for the next
                            // construction attempt.
                            param = ManagedConnection.Instance.ShowConnectionDialog(false);
                            if (param == null)
                                break;
                            provider = new CrmService2011(param);
                        }
                    }
                    // ReadLCID comes from the concrete CrmService2011, so the interface reference
                    // is cast back to that type.
                    ManagedConnection.Instance.ApplyLcid(((CrmService2011)provider).ReadLCID());
                    DPUIController.Instance.ActiveInterface = provider;
                    if (md != null)
                    {
                        if (provider != null)
                            md.Information("Returning the constructed provider: " + provider.ToString());
                        else
                            md.Information("Provider is null reference");
                    }
                    return provider;
                }
                catch (Exception ex)
                {
                    md?.Error(ex);
                    if (md != null)
                    {
                        // Walks the whole InnerException chain so nested causes are logged one by
                        // one, outermost first.
                        var innerException = ex.InnerException;
                        while(innerException != null)
                        {
                            md.InnerError(innerException);
                            innerException = innerException.InnerException;
                        }
                    }
                    // Stored whether or not debugging is active, so callers that receive null can
                    // still inspect the failure.
                    Debugger.UserDebugger.LastException = ex;
                    if (Debugger.ThrowOnException)
                        throw ex;
                    md?.Information("Connection Failed");
                    return null;
                }
                finally
                {
                    // Runs on every exit, including the quick-connect return and rethrown
                    // exceptions, so each debugging session started above is stopped.
                    md?.StopMemberDebugging();
                }
            }
        }
        /// <summary>
        /// Builds a provider from the service's default construction only, with no user check,
        /// retry, LCID or registration as the active interface.
        /// </summary>
        public static ICrmCommunication GetProvider()
        {
            lock (lockObject)
            {
                IDebugger md = Debugger.DebuggingIsActive ? Debugger.UserDebugger.StartMemberDebugging() : null;
                try
                {
                    md?.Information("******************* START INITING ************");
                    ICrmCommunication provider = null;
                    try
                    {
                        provider = new CrmService2011();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                    if (md != null)
                    {
                        if (provider != null)
                            md.Information("Returning the constructed provider: " + provider.ToString());
                        else
                            md.Information("Provider is null reference");
                    }
                    return provider;
                }
                catch (Exception ex)
                {
                    md?.Error(ex);
                    if (md != null)
                    {
                        var innerException = ex.InnerException;
                        while (innerException != null)
                        {
                            md.InnerError(innerException);
                            innerException = innerException.InnerException;
                        }
                    }
                    Debugger.UserDebugger.LastException = ex;
                    if (Debugger.ThrowOnException)
                        throw ex;
                    md?.Information("Connection Failed");
                    return null;
                }
                finally
                {
                    md?.StopMemberDebugging();
                }
            }
        }
        public static void InstallCertificate(string certPath)
        {
            CertificateManager.AddCertificate(certPath);
        }

        public static void SetCredentials(System.Net.ICredentials securityCredentials)
        {
            // The credentials go to the shared DPUIController instance rather than to any single
            // provider.
            DPUIController.Instance.HttpCredentials = securityCredentials;
        }
    }
}
