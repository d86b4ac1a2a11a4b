using System;
using System.Globalization;
using System.Linq;
using System.Security.AccessControl;
using System.Threading;
using Microsoft.Win32;

namespace ALVORIA.CrmDataProvider.Helper
{
	public class CrmOutlookService
	{
		#region Fields

		#endregion

		#region Properties

		/// <summary>
		/// Returns a value indicating whether the Outlook integrator is loaded.
		/// </summary>
		public bool IsCrmClientLoaded
		{
			get
			{
				Mutex crmMutex = null;

				try
				{
					// Only checks whether the mutex exists and never waits on it. ReadPermissions
					// is enough for that check.
					if(Mutex.TryOpenExisting(this.GetMutexName(å1d.å4d), MutexRights.ReadPermissions, out crmMutex))
					{
						return true;
					}
					return false;
				}
				catch(WaitHandleCannotBeOpenedException)
				{
					return false;
				}
				finally
				{
					// Closes the handle so that this check does not keep the mutex alive after the
					// add-in exits.
					if(crmMutex != null)
					{
						crmMutex.Close();
						crmMutex = null;
					}
				}
			}
		}

		/// <summary>
		/// Indicates whether Microsoft CRM is offline.
		/// </summary>
		public bool IsCrmClientOffline
		{
			get
			{
				using (RegistryKey key = this.GetRegistryKey())
				{
					// The cast throws if the value is missing or is not a DWORD.
					int value = (int)key.GetValue(å1d.å25);
					return value != 0;
				}
			}
		}

		/// <summary>
		/// Indicates whether Microsoft CRM is desktop client.
		/// </summary>
		public bool IsCrmDesktopClient
		{
			get
			{
				using (RegistryKey key = this.GetRegistryKey())
				{
					int value = (int)key.GetValue(å1d.å30);
					return value != 0;
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Gets the Mutex name to check if the Outlook integrator is loaded.
		/// </summary>
		/// <param name="baseName">Name from the registry.</param>
		/// <returns>Returns the converted Mutex name to look for.</returns>
		private string GetMutexName(string baseName)
		{
			// Backslashes are replaced because a backslash in a mutex name is read as a namespace
			// separator.
			string currentUser = Environment.UserName.Replace('\\', '-');
			return string.Format(CultureInfo.InvariantCulture, å1d.å0e, baseName, currentUser);
		}

		//// <summary>
		/// Opens the Microsoft CRM registry key.
		/// </summary>
		/// <returns>Returns the opened registry key.</returns>
		private RegistryKey GetRegistryKey()
		{
			// Throws instead of returning null, so callers always get an open key that they must
			// dispose.
			RegistryKey key = Registry.CurrentUser.OpenSubKey(å1d.å03);
			if(key == null)
			{
				throw new InvalidOperationException(å1d.å29);
			}
			return key;
		}

		#endregion
	}
}
