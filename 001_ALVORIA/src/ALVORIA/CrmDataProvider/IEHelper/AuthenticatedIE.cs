/*
 * Fetches the text of a web page through browser-based request objects on a separate STA thread
 * and returns it as a string. It also builds Basic authorization headers and asks IEFRAME.dll
 * whether a URL would open in protected mode. In the blocking path, LoadUrlInInternetExplorer
 * starts a thread running LoadUrlInInternetExplorerThreaded and joins it, and that worker tries a
 * second, fresh request if the first returns empty text. In the interactive path,
 * LoadUrlInInternetExplorerThreadedInteractive runs on the caller's thread, starts its own STA
 * thread and waits on the static loadIEInteractiveComplete event. Both paths pass data through an
 * object array: slot 0 holds the URL, 1 the auth provider, 2 the result text, 3 the debugger, 4
 * the XML flag and 5 the suppress-interactive flag.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using mshtml;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Text;
using System.Linq;
using ALVORIA.CrmDataProvider.PerfectCoding;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;

namespace ALVORIA.CrmDataProvider.IEHelper
{
    public class AuthenticatedIE
    {
        [DllImport("IEFRAME.dll")]
        public static extern int IEIsProtectedModeURL(string pszUrl);

        public static int DefaultPageLoadTimeout = 10000;

        private static AutoResetEvent DoCompleteHandle;

        public static AutoResetEvent loadIEInteractiveComplete = null;

        /// <summary>
        /// Encoding.ASCII replaces any character outside ASCII with '?' before the bytes are
        /// Base64-encoded, so such characters in the user name or password are not kept.
        /// </summary>
        public static string GetBasicAuthorizationHeader(string inUser, string inPassword)
        {
            // The header value is plain Base64 of "user:password".
            return "Basic " + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(inUser + ":" + inPassword));
        }

        /// <summary>
        /// IEIsProtectedModeURL returns 0 (S_OK) when the URL would open in protected mode, which
        /// maps to true. It returns 1 (S_FALSE) when it would not, which maps to false. Any other
        /// result, or an exception such as a failure to load the DLL, gives null.
        /// </summary>
        public static bool? IsProtectedModeURL(string inUrl)
        {
            try
            {
                var isProtectedMode = IEIsProtectedModeURL(inUrl);
                if (isProtectedMode == 0)
                {
                    return true;
                }
                else if (isProtectedMode == 1)
                {
                    return false;
                }
                else return null; // error
            }
            catch
            {
                return null;  // error
            }
        }

        private static void _oWebBrowser_DocumentComplete(object pDisp, ref object URL)
        {
            DoCompleteHandle.Set();
        }


        /// <summary>
        /// The apartment state has to be set before Start because it can't change after the thread
        /// runs; browser COM objects need STA. Join has no timeout, so the caller blocks for as
        /// long as the worker runs.
        /// </summary>
        public static string LoadUrlInInternetExplorer(string inUrl, IDebugger debug, bool inIsReslutXML = false, IAuthenticatedBrowserProvider authProvider=null)
        {
            if (Debugger.DebuggingIsActive && debug != null) debug.Information("IE-Helper LoadUrlInInternetExplorer");
            Thread t = new Thread(new ParameterizedThreadStart(LoadUrlInInternetExplorerThreaded));
            t.SetApartmentState(ApartmentState.STA);
            // Slot 2 starts as null and is the only slot the worker writes back.
            object[] parameters = new object[] { inUrl, authProvider, null, debug, inIsReslutXML };
            if (Debugger.DebuggingIsActive)
            {
                if (debug != null) debug.Information("IE-Helper Thread Parameters");
            }
            t.Start(parameters);
            t.Join();
            if (Debugger.DebuggingIsActive && debug != null) debug.Information("IE-Helper LoadUrlInInternetExplorer XXThread OK");
            // Gives null if the worker never wrote slot 2, for example when it failed before its last
            // line.
            return parameters[2]?.ToString();
        }

        public static string LoadUrlInInternetExplorerInteractive(string inUrl, ALVORIA.CrmDataProvider.PerfectCoding.IDebugger debug, bool inIsReslutXML = false, IAuthenticatedBrowserProvider authProvider=null, bool suppressInteractive = false)
        {
            if (Debugger.DebuggingIsActive && debug != null) debug.Information("IE-Helper LoadUrlInInternetExplorer");
            object[] parameters = new object[] { inUrl, authProvider, null, debug, inIsReslutXML, suppressInteractive };
            if (Debugger.DebuggingIsActive)
            {
                if (debug != null) debug.Information("IE-Helper Thread Parameters");
            }
            // No thread is started here; the called method starts its own STA thread and bounds
            // the wait itself.
            var return_value = LoadUrlInInternetExplorerThreadedInteractive(parameters);
            if (Debugger.DebuggingIsActive && debug != null) debug.Information("IE-Helper LoadUrlInInternetExplorer XXThread OK");
            // Text takes priority: ManualLoginRequiredException is thrown only when no text came
            // back and the request reports IsManualLogon.
            if (parameters[2] != null) return parameters[2].ToString();
            else if (return_value.IsManualLogon)
            {
                throw new ManualLoginRequiredException();

            }
            else return null;
        }

        //Parameters 
        // 0 string Url
        // 1 AuthenticatedBrowserProvider
        // 2 Text as out parameter
        // 3 IDebugger Debug
        // 4 bool IsResultXML
        public static void LoadUrlInInternetExplorerThreaded(object parameters)
        {
            // The debugger and the XML flag are read inside try blocks, so a short array or a
            // wrong type leaves them at null and false. The URL and provider casts below are
            // unguarded, so a wrong type there throws on the worker thread.
            IDebugger debug=null;
            try {
                debug = (IDebugger)((object[])parameters)[3];
            } catch(Exception)
            {
                 
            }
            bool isResultXML = false;
            try
            {
                isResultXML = (bool)((object[])parameters)[4];
            }
            catch (Exception) { }

            string url = (string)((object[])parameters)[0];

            IAuthenticatedBrowserProvider authBrowserProvider = (IAuthenticatedBrowserProvider)((object[])parameters)[1];

            RetrieveCrmPageRequest rp = new RetrieveCrmPageRequest();
            try
            {
                rp.IEVisible = false;
            }
            catch { }

            if (Debugger.DebuggingIsActive && debug != null) debug.Information("IE-Helper RetrieveCrmPageRequest");
            rp.Retrieve(url, debug, isResultXML, authBrowserProvider);

            // Second Level try - with new IE WebBrowser
            if (string.IsNullOrEmpty(rp.InnerText))
            {
                rp = new RetrieveCrmPageRequest();
                try
                {
                    rp.IEVisible = false;
                } catch { }

                if (Debugger.DebuggingIsActive && debug != null) debug.Information("IE-Helper #2 Thread");
                rp.Retrieve(url, debug, isResultXML, authBrowserProvider);
            }

            if (Debugger.DebuggingIsActive && debug != null) debug.Information("IE-Helper Result: " + rp.InnerText);
            ((object[])parameters)[2] = rp.InnerText;
        }

        /// <summary>
        /// Any failure gives default(T): a non-array argument, an index out of range or a wrong
        /// type. For example, a null slot read as bool makes the unboxing throw, so the result is
        /// false; a missing reference slot gives null.
        /// </summary>
        public static T GetFromParams<T>(object parameters, int inIndex)
        {
            T return_value;
            try
            {
                return_value = (T)((object[])parameters)[inIndex];
            }
            catch
            {
                return_value = default(T);
            }
            return return_value;
        }

        public static RetrieveCrmPageRequestInteractive LoadUrlInInternetExplorerThreadedInteractive (object parameters)
        {
            IDebugger debug = GetFromParams<IDebugger>(parameters, 3);
            bool isResultXML = GetFromParams<bool>(parameters, 4);
            
            string url = GetFromParams<string>(parameters, 0);

            IAuthenticatedBrowserProvider authBrowserProvider = GetFromParams<IAuthenticatedBrowserProvider>(parameters, 1);

            var rp = new RetrieveCrmPageRequestInteractive();
            // With the five-element array from the blocking call's layout, slot 5 is out of range
            // and this yields false.
            rp.SuppressInteractive = GetFromParams<bool>(parameters, 5);
            try
            {
                rp.IEVisible = false;
            }
            catch { }

            if (Debugger.DebuggingIsActive && debug != null)
                debug.Information("IE-Helper RetrieveCrmPageRequest");
            // Each call stores a new unsignalled event in the static field before the thread
            // starts; the wait below ends when it is set or after 46000 ms.
            loadIEInteractiveComplete = new AutoResetEvent(false);
            Thread t = new Thread(new ParameterizedThreadStart(rp.RetrieveThreaded));
            t.SetApartmentState(ApartmentState.STA);
            object[] parameters_th = new object[] { url, debug, isResultXML, authBrowserProvider };
            if (Debugger.DebuggingIsActive && debug != null) 
                debug.Information("IE-Helper Thread Parameters");
            t.Start(parameters_th);
            t.Name = url;
            if (Debugger.DebuggingIsActive && debug != null)
                debug.Information("IE-Helper Wait Interactive");
            // The return value of WaitOne is not checked, and the thread is not joined. After a
            // timeout the code goes on and reads whatever InnerText rp holds at that moment.
            loadIEInteractiveComplete.WaitOne(46000);
            if (Debugger.DebuggingIsActive && debug != null)
                debug.Information("IE-Helper XXWait Interactive");
            if (Debugger.DebuggingIsActive)
            {
                if (debug != null)
                    debug.Information("IE-Helper Result: " + rp.InnerText);
            }
            ((object[])parameters)[2] = rp.InnerText;
            // The request is returned so the caller can look at IsManualLogon when no text
            // arrived.
            return rp;
        }
    }
}
