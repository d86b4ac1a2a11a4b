using System;
using System.Runtime.InteropServices;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// The WinHTTP calls that find the proxy of an address from a proxy auto-config (PAC) file.
    /// </summary>
    internal static class Win32Api
    {
        internal const int WINHTTP_AUTOPROXY_AUTO_DETECT = 0x00000001;
        internal const int WINHTTP_AUTOPROXY_CONFIG_URL = 0x00000002;
        internal const int WINHTTP_AUTO_DETECT_TYPE_DHCP = 0x00000001;
        internal const int WINHTTP_AUTO_DETECT_TYPE_DNS_A = 0x00000002;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct WINHTTP_AUTOPROXY_OPTIONS
        {
            public int dwFlags;
            public int dwAutoDetectFlags;
            public string lpszAutoConfigUrl;
            public IntPtr lpvReserved;
            public int dwReserved;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAutoLogonIfChallenged;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct WINHTTP_PROXY_INFO
        {
            public int dwAccessType;
            public string lpszProxy;
            public string lpszProxyBypass;
        }

        [DllImport("winhttp.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern IntPtr WinHttpOpen(string pwszUserAgent, int dwAccessType, IntPtr pwszProxyName, IntPtr pwszProxyBypass, int dwFlags);

        [DllImport("winhttp.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool WinHttpGetProxyForUrl(IntPtr hSession, string lpcwszUrl, ref WINHTTP_AUTOPROXY_OPTIONS pAutoProxyOptions, ref WINHTTP_PROXY_INFO pProxyInfo);

        [DllImport("winhttp.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool WinHttpCloseHandle(IntPtr hInternet);

        internal static int GetLastError()
        {
            return Marshal.GetLastWin32Error();
        }
    }
}
