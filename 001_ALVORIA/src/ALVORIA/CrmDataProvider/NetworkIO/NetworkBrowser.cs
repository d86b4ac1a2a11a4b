/*
 * Lists the workstations and servers that the Windows NetServerEnum call reports and pairs each
 * name with an address from NetworkTools.GetIPOfName.
 */
namespace ALVORIA.CrmDataProvider.NetworkIO
{
	using System;
	using System.Collections.Generic;
	using System.Net;
	using System.Runtime.InteropServices;

	public sealed class NetworkBrowser
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct _SERVER_INFO_100
		{
			internal int PlatformId;
			[MarshalAs(UnmanagedType.LPWStr)]
			internal string ServerName;
		}

		[DllImport("Netapi32", SetLastError=true), System.Security.SuppressUnmanagedCodeSecurity]
		public static extern int NetApiBufferFree(IntPtr pBuf);
		[System.Security.SuppressUnmanagedCodeSecurity, DllImport("Netapi32", SetLastError=true, CharSet=CharSet.Auto)]
		public static extern int NetServerEnum(string ServerNane, int dwLevel, ref IntPtr pBuf, int dwPrefMaxLen, out int dwEntriesRead, out int dwTotalEntries, int dwServerType, string domain, out int dwResumeHandle);
		public static Dictionary<string, IPAddress> NetworkComputers()
		{
			int index;
			Dictionary<string, IPAddress> computers = new Dictionary<string, IPAddress>();
			int workstationType = 1;
			int serverType = 2;
			IntPtr ptr = IntPtr.Zero;
			int dwEntriesRead = 0;
			int dwTotalEntries = 0;
			int resumeHandle = 0;
			int entrySize = Marshal.SizeOf(typeof(_SERVER_INFO_100));
			try
			{
				// A max length of -1 lets the API size the buffer itself, and the type mask 1|2
				// asks for workstations and servers; a non-zero status leaves the dictionary
				// empty.
				if (NetServerEnum(null, 100, ref ptr, -1, out dwEntriesRead, out dwTotalEntries, workstationType | serverType, null, out resumeHandle) == 0)
				{
					for (index = 0; index < dwEntriesRead; index++)
					{
						// Entries lie back to back, entrySize bytes apart.
						_SERVER_INFO_100 structure = (_SERVER_INFO_100) Marshal.PtrToStructure(new IntPtr(ptr.ToInt64() + (index * entrySize)), typeof(_SERVER_INFO_100));
						// A repeated name makes Add throw, which the catch turns into null.
						computers.Add(structure.ServerName, NetworkTools.GetIPOfName(structure.ServerName));
					}
				}
			}
			catch (Exception)
			{
				// Any failure returns null rather than a partly filled dictionary.
				return null;
			}
			finally
			{
				// Frees the API-allocated buffer on every path, including after an exception.
				NetApiBufferFree(ptr);
			}
			return computers;
		}
	}
}
