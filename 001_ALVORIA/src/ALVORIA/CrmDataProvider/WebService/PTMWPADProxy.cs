using System;
using System.Linq;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// Finds the proxy for an address by running a PAC script fetched from a given URI through
    /// WinHTTP.
    /// </summary>
    public class PTMWPADProxy
    {
        /// <summary>
        /// This class can be used to simplify detection and setting of proxy information
        /// for use in applications that require connectivity to the Microsoft Dynamics CRM 
        /// server or any other HTTP and HTTPS based connections.
        /// The class uses the WinHTTP API from Microsoft which is more fully featured proxy management library compared to other managed libraries.
        /// Active directory and DHCP discovery can be used to automatically detect the proxy server address.
        /// Pac scripts can also be configured using Active directory, DHCP or a static URL.
        /// 
        /// Details of the API and its functionality can be found over at http://msdn.microsoft.com/en-us/library/aa384098.aspx
        /// </summary>
        public static string GetProxyForUrlUsingPac(string DestinationUrl, string PacUri)
        {

            // Validate the passed PAC URL to ensure it follows a valid URI pattern
            try
            {
                // Builds a Uri only to check the format; a malformed value throws and is rethrown
                // with the URI in the message.
                new Uri(PacUri);
            }
            catch (Exception)
            {
                throw new Exception("The specified PAC URI " + PacUri + " is invalid. A valid URI pattern must be specified for this method to function.");
            }

            IntPtr session = Win32Api.WinHttpOpen("WinHTTP AutoProxy Sample/1.0", 0, IntPtr.Zero, IntPtr.Zero, 0);

            Win32Api.WINHTTP_AUTOPROXY_OPTIONS hOptions = new Win32Api.WINHTTP_AUTOPROXY_OPTIONS();
            Win32Api.WINHTTP_PROXY_INFO hProxyInfo = new Win32Api.WINHTTP_PROXY_INFO();

            // Only the config URL flag is set, so the auto-detect flags below take no part in the
            // lookup.
            hOptions.dwFlags = Win32Api.WINHTTP_AUTOPROXY_CONFIG_URL;
            hOptions.dwAutoDetectFlags = Win32Api.WINHTTP_AUTO_DETECT_TYPE_DHCP |
                                         Win32Api.WINHTTP_AUTO_DETECT_TYPE_DNS_A;
            hOptions.lpszAutoConfigUrl = PacUri;

            bool retVal = Win32Api.WinHttpGetProxyForUrl(session, DestinationUrl, ref hOptions, ref hProxyInfo);
            // The session is closed before the result is checked, so it is released on both
            // outcomes.
            Win32Api.WinHttpCloseHandle(session);
            if (retVal)
            {
                return hProxyInfo.lpszProxy;
            }
            else
            {
                // A failure with a zero error code returns null instead of throwing.
                int errorCode = Win32Api.GetLastError();
                if (errorCode != 0)
                {
                    throw new Exception("Exception thrown while getting proxy for url. Error code: " + errorCode);
                }
                return null;
            }
        }
    }
}
