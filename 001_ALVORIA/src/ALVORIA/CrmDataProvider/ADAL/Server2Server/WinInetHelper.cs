using System;
using System.Runtime.InteropServices;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    /// <summary>
    /// The WinINet session the embedded browser sign-in uses.
    /// </summary>
    public static class WinInetHelper
    {
        private const int INTERNET_OPTION_END_BROWSER_SESSION = 42;

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        /// <summary>Ends the browser session, so session cookies of an earlier sign-in are dropped.</summary>
        public static void EndBrowserSession()
        {
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0);
        }
    }
}
