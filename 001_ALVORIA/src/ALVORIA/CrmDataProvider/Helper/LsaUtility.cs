using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ALVORIA.CrmDataProvider.Helper
{
	public class LsaUtility
	{
		// ObjectAttributes is defined in the MSDN documentation
		// of this function.
		[DllImport("advapi32.dll", PreserveSig = true)]
		private static extern UInt32 LsaOpenPolicy(ref LSA_UNICODE_STRING sn,
			ref LSA_OBJECT_ATTRIBUTES oa, int acc, out IntPtr lh);
		// The LSA_UNICODE_STRING data type,
		// which the LsaAddAccountRights function uses to represent
		// various strings, such as account, privilege constant
		// and system names,
		// The LSA_OBJECT_ATTRIBUTES structure,
		// which the LSAOpenPolicy function uses to specify the attributes
		// of the connection
		[StructLayout(LayoutKind.Sequential)]
		private struct LSA_OBJECT_ATTRIBUTES
		{
			public int Length;
			public IntPtr RootDirectory;
			public LSA_UNICODE_STRING ObjectName;
			public UInt32 Attributes;
			public IntPtr SecurityDescriptor;
			public IntPtr SecurityQualityOfService;
		}
		// The UNICODE_STRING structure manipulated by the LSA functions.
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct LSA_UNICODE_STRING
		{
			public ushort Length;
			public ushort MaximumLength;
			public IntPtr Buffer;
		}
		[DllImport("advapi32.dll", SetLastError = true, PreserveSig = true)]
		private static extern UInt32 LsaAddAccountRights(IntPtr pol,
			IntPtr sid, LSA_UNICODE_STRING[] ps, UInt32 cps);
		[DllImport("advapi32")]
		public static extern void FreeSid(IntPtr pSid);
		[DllImport("advapi32.dll", SetLastError = true, PreserveSig = true, CharSet = CharSet.Auto)]
		private static extern bool LookupAccountName(string sys, string acc,
			IntPtr sid, ref int sidSize, StringBuilder dom,
			ref int domSize, ref int use);
		[DllImport("advapi32.dll")]
		private static extern bool IsValidSid(IntPtr psid);
		[DllImport("advapi32.dll", PreserveSig = true)]
		private static extern long LsaClose(IntPtr obj);
		[DllImport("kernel32.dll")]
		private static extern int GetLastError();
		[DllImport("advapi32.dll")]
		private static extern UInt32 LsaNtStatusToWinError(UInt32 err);

		/// <summary>
		/// Grants one user right to the account in the local security policy. Returns 0 on success,
		/// otherwise the Win32 error code from the first step that failed.
		/// </summary>
		public static long SetRight(string accountName, string privilegeName)
		{
			long win32Error = 0L;

			// Get the SID of the account using LookupAccountName.
			IntPtr sid = IntPtr.Zero;
			StringBuilder domain;
			int sidSize = 0;
			domain = new StringBuilder();
			int domainSize = 0;
			int use = 0;
			// This first call passes a null SID and zero sizes. It is expected to fail and only
			// report the SID and domain buffer sizes needed, which size the buffers below.
			LookupAccountName(String.Empty, accountName, sid,
				ref sidSize, domain, ref domainSize, ref use);
			// Allocate buffers.
			domain = new StringBuilder(domainSize);
			// Unmanaged buffer sized from the first lookup. The second lookup fills it with the
			// account's SID.
			sid = Marshal.AllocHGlobal(sidSize);
			// Retrieve the SID of the account.
			bool sidAvailable = LookupAccountName(String.Empty, accountName,
				sid, ref sidSize, domain, ref domainSize, ref use);

			Console.WriteLine("LookupAccountName was {0}", sidAvailable);
			Console.WriteLine("Is SID valid ? {0}", IsValidSid(sid));
			Console.WriteLine("Domain is {0}", domain.ToString());

			// Check if LookupAccountName successfully retrieved the SID.
			if (!sidAvailable)
			{
				win32Error = Marshal.GetLastWin32Error();
				Console.WriteLine("LookupAccountName failed: " + win32Error);

			}
			else
			{
				// An empty system name (zero length, null buffer) opens the policy of the local
				// machine.
				LSA_UNICODE_STRING systemName = new LSA_UNICODE_STRING();
				// Open the LSA policy.
				IntPtr lsaPolicy = IntPtr.Zero;
				LSA_OBJECT_ATTRIBUTES lsaObjAttrs = new LSA_OBJECT_ATTRIBUTES();
				// The RootDirectory, SecurityDescriptor,
				// and SecurityQualityOfService members must be set to IntPtr.Zero
				// unless they are actually used by the LSA.
				// They are reserved for future versions of LSAOpenPolicy.
				// For more information,
				// see http://msdn.microsoft.com/library/en-us/secauthz/security/lsa_object_attributes.asp.
				lsaObjAttrs.Length = 0;
				lsaObjAttrs.RootDirectory = IntPtr.Zero;
				lsaObjAttrs.Attributes = 0;
				lsaObjAttrs.SecurityDescriptor = IntPtr.Zero;
				lsaObjAttrs.SecurityQualityOfService = IntPtr.Zero;
				// Must pass System.Security.UnmanagedCodePermission
				// to call this method.
				win32Error = LsaNtStatusToWinError(LsaOpenPolicy(ref systemName, ref lsaObjAttrs,
					0x00001FFF, out lsaPolicy));
				// LsaNtStatusToWinError maps the NTSTATUS result, so zero still means success
				// here.
				if (win32Error != 0)
				{
					Console.WriteLine("OpenPolicy failed: " + win32Error);
				}
				else
				{
					// To add privilege constants to an existing account,
					// use the LsaAddAccountRights function.
					// Create an array of LSA_UNICODE_STRING structures
					// to pass to LsaAddAccountRights.
					LSA_UNICODE_STRING[] userRights = new LSA_UNICODE_STRING[1];
					userRights[0] = new LSA_UNICODE_STRING();
					userRights[0].Buffer = Marshal.StringToHGlobalUni(privilegeName);
					// Length counts bytes without the terminator. MaximumLength adds one character
					// for the null that StringToHGlobalUni writes. For example, a 12-character
					// right name gives 24 and 26.
					userRights[0].Length = (ushort)(privilegeName.Length * UnicodeEncoding.CharSize);
					userRights[0].MaximumLength = (ushort)((privilegeName.Length + 1) * UnicodeEncoding.CharSize);

					// Call LsaAddAccountRights to add
					// the privilege constant to the account.
					win32Error = LsaNtStatusToWinError(LsaAddAccountRights(lsaPolicy, sid, userRights, 1));
					if (win32Error != 0)
					{
						Console.WriteLine("Attempt failed: " + win32Error);
					}
					// Close the LSA policy handle.
					LsaClose(lsaPolicy);
				}
				FreeSid(sid);
			}
			return win32Error;
		}
	}
}
