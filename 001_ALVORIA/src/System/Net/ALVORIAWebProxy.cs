/*
 * A WebProxy whose address and credentials come from InitParameters. The base constructor first
 * sets ProxyURL as the address, then SetRestProxy refines it if UseWebProxy is set. The address is
 * then either the string returned by PTMWPADProxy.GetProxyForUrlUsingPac for the CRM server name,
 * or ProxyURL again. Credentials are read from the ManagedConnection singleton's InitParameters
 * rather than from the constructor argument. Debug output is written only while
 * Debugger.DebuggingIsActive, and any exception during setup is caught and discarded, leaving
 * whatever was assigned before it.
 */
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.WebService;
using System;
using System.Runtime.InteropServices.WindowsRuntime;

namespace System.Net
{
    /// <summary>
    /// Proxy Einstellung für App.Config nicht vorhanden und für CrmConnection per ManagedConnection Instance Object vorhanden
    /// </summary>
    public class ALVORIAWebProxy : WebProxy
    {
        private InitParameters _initParams;

        public ALVORIAWebProxy(InitParameters inIP):base(inIP.ProxyURL)
        {
            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("-> RestProxy instance");

            // Must be assigned before SetRestProxy, which reads only this property.
            initParams = inIP;

            SetRestProxy();
        }

        public InitParameters initParams { get => _initParams; set => _initParams = value; }

        private void SetRestProxy()
        {
            try
            {
                if (initParams ==null)
                {
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("RESTError: init parameters not successfully loaded");
                    return;
                }
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("##################### REST PROXY START (start load Proxy and Proxy Credentials) #####################");
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("ProxyURL: " + initParams.ProxyURL);

                // When UseWebProxy is false, the address stays the ProxyURL given to the base
                // constructor and no credentials are assigned.
                if (initParams.UseWebProxy)
                {
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Use Proxy for RESTCall => START WPADProxy");

                    if (initParams.ProxyWPAC)
                    {
                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("find WPADProxy URL for Url Address");

                        // A returned string that is not a valid absolute URI throws here, and the
                        // catch keeps the earlier address.
                        Address = new Uri(
                            ALVORIA.CrmDataProvider.WebService.PTMWPADProxy.GetProxyForUrlUsingPac(initParams.AccessibleCrmServerName, initParams.ProxyURL)
                            );
                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg($"Proxy APPLIED URL: {Address}");
                    }
                    else
                    {
                        Address = new Uri(initParams.ProxyURL);
                    }
                    // Taken from the singleton's parameters, not from initParams, so both must be
                    // loaded.
                    Credentials = ManagedConnection.Instance.InitParameters.ProxyCredentials;
                    // Reference comparison: only the exact DefaultCredentials instance turns
                    // UseDefaultCredentials on.
                    if (Credentials == CredentialCache.DefaultCredentials) this.UseDefaultCredentials = true;
                    else this.UseDefaultCredentials = false;
                }
                else if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("-!> Do not use Proxy for RESTCall: UseWebProxy is set in FALSE");
                }
            catch
            {}
        }
    }
}
