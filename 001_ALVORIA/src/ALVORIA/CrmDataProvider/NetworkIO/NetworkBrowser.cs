namespace ALVORIA.CrmDataProvider.NetworkIO
{
	using System;
	using System.Collections.Generic;
	using System.Net;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Lists the servers returned by NetServerEnum, each with its resolved IP address.
	/// </summary>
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
			int num;
			Dictionary<string, IPAddress> computers = new Dictionary<string, IPAddress>();
			int num2 = 1;
			int num3 = 2;
			IntPtr ptr = IntPtr.Zero;
			int dwEntriesRead = 0;
			int dwTotalEntries = 0;
			int num6 = 0;
			int num7 = Marshal.SizeOf(typeof(_SERVER_INFO_100));
			try
			{
				// Level 100 matches _SERVER_INFO_100, and -1 asks for every entry in one buffer. A
				// non-zero result leaves the dictionary empty.
				if (NetServerEnum(null, 100, ref ptr, -1, out dwEntriesRead, out dwTotalEntries, num2 | num3, null, out num6) == 0)
				{
					for (num = 0; num < dwEntriesRead; num++)
					{
						// Entries lie back to back, num7 bytes apart.
						_SERVER_INFO_100 structure = (_SERVER_INFO_100) Marshal.PtrToStructure(new IntPtr(ptr.ToInt64() + (num * num7)), typeof(_SERVER_INFO_100));
						// A duplicate name makes Add throw, and any exception returns null instead
						// of a partial list.
						computers.Add(structure.ServerName, NetworkTools.GetIPOfName(structure.ServerName));
					}
				}
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				// This runs on every path, including after the catch returns.
				NetApiBufferFree(ptr);
			}
			return computers;
		}
	}
}
