/*
 * Keeps proxy and two-step ADFS settings in plain properties and copies them between those
 * properties and an InitParameters object. InitializeAdditionalInitData reads stored parameters
 * into the properties and splits ProxyURL into a protocol and a name. PopulateInitParameters
 * writes the properties back and joins the two parts again. The constructor subscribes to the
 * connection control's additional-info request, so each request runs PopulateInitParameters on the
 * control's parameters and then sets UAGADFSUrl. When an exception reaches either method's outer
 * catch, the method logs it if debugging is active and then rethrows it or returns null, depending
 * on ThrowOnException.
 */
using Microsoft.Xrm.Sdk;
using ALVORIA.CrmDataProvider.UserControls;
using System;
using static ALVORIA.CrmDataProvider.PerfectCoding.Debugger;

namespace ALVORIA.CrmDataProvider.Helper
{
    public class InitParamsExtendedHandler
    {
        private bool _cbEnableProxy;
        private bool _cbUseDefault;
        private bool _cbTwoStepADFS;
        private string _ProxyPassword;
        private string _ProxyDomain;
        private string _ProxyUser;
        private bool _DisableDefaultProxy;
        private bool _ProxyWPAC;
        private string _ProxyName;
        private string _ProxyProtocol;
        private string _tbUAGADFS;
        private ConnectionControlCRM5 connectionControlCRM;
        /// <summary>
        /// The control is stored before the null check, so a null argument fails here before
        /// anything is subscribed.
        /// </summary>
        public InitParamsExtendedHandler(ConnectionControlCRM5 inConnectionControlCRM)
        {
            connectionControlCRM = inConnectionControlCRM;
            if (connectionControlCRM == null)
            {
                throw new ArgumentNullException("inConnectionControlCRM");
            }
            // The subscription ties this instance's current property values to every later
            // parameter request from the control.
            connectionControlCRM.OnInitParametersAditionalInfoRequest += InitParamsHandler_OnInitParametersAditionalInfoRequest;
        }
        /// <summary>
        /// These properties are simple pass-throughs with no checks. Values set here are what the
        /// next request from the control copies out.
        /// </summary>
        public bool cbEnableProxy { get { return _cbEnableProxy; } set { _cbEnableProxy = value; } }
        public bool cbUseDefault { get { return _cbUseDefault; } set { _cbUseDefault = value; } }
        public bool cbTwoStepADFS { get { return _cbTwoStepADFS; } set { _cbTwoStepADFS = value; } }
        public string ProxyPassword { get { return _ProxyPassword; } set { _ProxyPassword = value; } }
        public string ProxyDomain { get { return _ProxyDomain; } set { _ProxyDomain = value; } }
        public string ProxyUser { get { return _ProxyUser; } set { _ProxyUser = value; } }
        public bool DisableDefaultProxy { get { return _DisableDefaultProxy; } set { _DisableDefaultProxy = value; } }
        public bool ProxyWPAC { get { return _ProxyWPAC; } set { _ProxyWPAC = value; } }
        public string ProxyName { get { return _ProxyName; } set { _ProxyName = value; } }
        public string ProxyProtocol { get { return _ProxyProtocol; } set { _ProxyProtocol = value; } }
        public string tbUAGADFS { get { return _tbUAGADFS; } set { _tbUAGADFS = value; } }

        /// <summary>
        /// Any non-empty secret is logged as the same eight asterisks, so the log does not reveal
        /// its length. A null or empty secret is logged as an empty string.
        /// </summary>
        private static string MaskSecret(string inValue)
        {
            return string.IsNullOrEmpty(inValue) ? "" : "********";
        }

        /// <summary>
        /// Writes UAGADFSUrl again: the text box value when two-step sign-in is on, else empty, so
        /// a URL held from before does not switch it back on at the next load. If
        /// PopulateInitParameters swallowed an error and returned null, this line throws.
        /// </summary>
        private InitParameters InitParamsHandler_OnInitParametersAditionalInfoRequest(InitParameters inInitParams)
        {
            inInitParams = PopulateInitParameters(inInitParams);
            inInitParams.UAGADFSUrl = cbTwoStepADFS ? tbUAGADFS : string.Empty;
            return inInitParams;
        }
        [PerfectCoding.MethodName("PopulateInitParameters")]
        public InitParameters PopulateInitParameters(InitParameters inInitParams)
        {
            // A debugger exists only while debugging is active. Every later use checks both the
            // flag and null, so a null from StartMemberDebugging is also tolerated.
            PerfectCoding.IDebugger debugger = null;
            if (DebuggingIsActive)
            {
                debugger = UserDebugger.StartMemberDebugging((string)null);
            }
            try
            {
                // A null argument is not an error: it skips all copying and is returned as null.
                if (inInitParams != null)
                {
                    if (DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("InitParamsExtendedHandler-inInitParams is not null");
                    }
                    // UseWebProxy is always written. The remaining proxy fields change only when
                    // the proxy is enabled, so a disabled proxy leaves the object's earlier proxy
                    // values in place.
                    inInitParams.UseWebProxy = cbEnableProxy;
                    if (cbEnableProxy)
                    {
                        inInitParams.ProxyUserPassword = ProxyPassword;
                        inInitParams.ProxyUserName = ProxyUser;
                        inInitParams.ProxyUserDomain = ProxyDomain;
                        inInitParams.ProxyIntegratedSecurity = cbUseDefault;
                        inInitParams.ProxyURL = ProxyProtocol + ProxyName;
                        inInitParams.DisableDefaultProxy = DisableDefaultProxy;
                        inInitParams.ProxyWPAC = ProxyWPAC;
                    }
                    if (DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("InitParamsExtendedHandler-proxy settings populated");
                    }

                    // When two-step sign-in is off, UAGADFSUrl is left as it was here. The event
                    // handler clears it afterwards.
                    if (cbTwoStepADFS)
                    {
                        inInitParams.UAGADFSUrl = tbUAGADFS;
                    }
                    if (DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("InitParamsExtendedHandler-cbEnableProxy:" + cbEnableProxy.ToString());
                        debugger.Information("InitParamsExtendedHandler-ProxyPassword:" + MaskSecret(ProxyPassword));
                        debugger.Information("InitParamsExtendedHandler-ProxyUser:" + ProxyUser);
                        debugger.Information("InitParamsExtendedHandler-ProxyDomain:" + ProxyDomain);
                        debugger.Information("InitParamsExtendedHandler-cbUseDefault:" + cbUseDefault.ToString());
                        debugger.Information("InitParamsExtendedHandler-ProxyProtocol:" + ProxyProtocol);
                        debugger.Information("InitParamsExtendedHandler-ProxyName:" + ProxyName);
                        debugger.Information("InitParamsExtendedHandler-DisableDefaultProxy:" + DisableDefaultProxy.ToString());
                        debugger.Information("InitParamsExtendedHandler-ProxyWPAC:" + ProxyWPAC.ToString());
                        debugger.Information("InitParamsExtendedHandler-cbTwoStepADFS:" + cbTwoStepADFS.ToString());
                        debugger.Information("InitParamsExtendedHandler-tbUAGADFS:" + tbUAGADFS);
                    }
                }
                // Returns the same object it was given, changed in place.
                return inInitParams;
            }
            catch (Exception e)
            {
                if (DebuggingIsActive && debugger != null)
                {
                    debugger.Error(e);
                    // Follows the InnerException chain down to the innermost exception and logs
                    // each level.
                    for (Exception innerException = e.InnerException; innerException != null; innerException = innerException.InnerException)
                    {
                        debugger.InnerError(innerException);
                    }
                    debugger.LastException = e;
                }
                // When ThrowOnException is false, control falls through to the final return, so
                // the caller gets null instead of an exception.
                if (ThrowOnException)
                {
                    throw e;
                }

                if (DebuggingIsActive && debugger != null)
                {
                    debugger.Information(Util.GetMethodDetails());
                }
            }
            finally
            {
                if (DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }

            // Reached only after a caught exception that was not rethrown.
            return null;
        }
        [PerfectCoding.MethodName("InitializeAdditionalInitData")]
        public InitParameters InitializeAdditionalInitData(InitParameters inInitParams)
        {
            PerfectCoding.IDebugger debugger = null;
            if (DebuggingIsActive)
            {
                debugger = UserDebugger.StartMemberDebugging((string)null);
            }
            try
            {
                if (inInitParams != null)
                {
                    // Any exception while copying is swallowed here. Fields copied before the
                    // failure keep their new values, and the method still returns the input.
                    try
                    {
                        if (DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("InitParamsExtendedHandler-inInitParams is not null");
                        }
                        cbEnableProxy = inInitParams.UseWebProxy;
                        // A null password is stored as an empty string. User and domain keep a
                        // null as it is.
                        ProxyPassword = inInitParams.ProxyUserPassword ?? "";
                        ProxyUser = inInitParams.ProxyUserName;
                        ProxyDomain = inInitParams.ProxyUserDomain;
                        cbUseDefault = inInitParams.ProxyIntegratedSecurity;
                        ProxyWPAC = inInitParams.ProxyWPAC;
                        DisableDefaultProxy = inInitParams.DisableDefaultProxy;
                        // A missing ProxyURL counts as empty. One without a scheme is the name as
                        // it stands, so no name or protocol of an earlier connection is kept.
                        string proxyUrl = inInitParams.ProxyURL ?? string.Empty;
                        if (proxyUrl.ToLower().StartsWith("https://"))
                        {
                            ProxyName = inInitParams.ProxyURL.Substring(8);
                            ProxyProtocol = "https://";
                        }
                        else if (proxyUrl.ToLower().StartsWith("http://"))
                        {
                            ProxyName = inInitParams.ProxyURL.Substring(7);
                            ProxyProtocol = "http://";
                        }
                        else
                        {
                            ProxyName = proxyUrl;
                            ProxyProtocol = string.Empty;
                        }
                        // A whitespace-only URL counts as off. When it is off, tbUAGADFS keeps any
                        // earlier value, but the event handler does not write it while
                        // cbTwoStepADFS is false.
                        cbTwoStepADFS = !string.IsNullOrWhiteSpace(inInitParams.UAGADFSUrl);
                        if (cbTwoStepADFS)
                        {
                            tbUAGADFS = inInitParams.UAGADFSUrl;
                        }
                        if (DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("InitParamsExtendedHandler-cbEnableProxy:" + cbEnableProxy.ToString());
                            debugger.Information("InitParamsExtendedHandler-ProxyPassword:" + MaskSecret(ProxyPassword));
                            debugger.Information("InitParamsExtendedHandler-ProxyUser:" + ProxyUser);
                            debugger.Information("InitParamsExtendedHandler-ProxyDomain:" + ProxyDomain);
                            debugger.Information("InitParamsExtendedHandler-cbUseDefault:" + cbUseDefault.ToString());
                            debugger.Information("InitParamsExtendedHandler-ProxyProtocol:" + ProxyProtocol);
                            debugger.Information("InitParamsExtendedHandler-DisableDefaultProxy:" + DisableDefaultProxy.ToString());
                            debugger.Information("InitParamsExtendedHandler-ProxyWPAC:" + ProxyWPAC.ToString());
                            debugger.Information("InitParamsExtendedHandler-cbTwoStepADFS:" + cbTwoStepADFS.ToString());
                            debugger.Information("InitParamsExtendedHandler-tbUAGADFS:" + tbUAGADFS);
                            debugger.Information("InitParamsExtendedHandler-ProxyName:" + ProxyName);
                        }
                    }
                    catch
                    {
                    }
                }
                // The object is returned unchanged. This method only reads from it into the
                // properties.
                return inInitParams;
            }
            catch (Exception e)
            {
                if (DebuggingIsActive && debugger != null)
                {
                    debugger.Error(e);
                    for (Exception innerException = e.InnerException; innerException != null; innerException = innerException.InnerException)
                    {
                        debugger.InnerError(innerException);
                    }
                    debugger.LastException = e;
                }
                // As in PopulateInitParameters, a non-rethrown error ends in a null return.
                if (ThrowOnException)
                {
                    throw e;
                }
                if (DebuggingIsActive && debugger != null)
                {
                    debugger.Information(Util.GetMethodDetails());
                }
            }
            finally
            {
                if (DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
            return null;
        }

        public void VerifyMFA()
        {
        }
    }
}
