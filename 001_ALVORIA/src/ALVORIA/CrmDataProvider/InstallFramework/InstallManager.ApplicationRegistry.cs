/*
 * Writes an application path and a connection profile as values under a key beneath
 * HKEY_LOCAL_MACHINE, creating the key if absent. The instance method skips blank inputs; the
 * static variants write without that check. Each method wraps its SetValue calls in an empty
 * catch, so write failures are silently dropped, while CreateSubKey errors still reach the caller.
 */
using Microsoft.Win32;
using System;
using System.Data.SqlClient;
using System.Management;
using System.Security.Cryptography;

namespace ALVORIA.CrmDataProvider.InstallFramework
{
    public partial class InstallManager : Interfaces.IOrganizationBrowser
    {
        public void SetApplicationRegistry(string inApplicationRegistryRoot, string inApplicationPath, string inConnectionProfile)
        {
            // CreateSubKey opens the key or creates it; it sits outside the try, so missing write
            // access to HKLM throws to the caller.
            RegistryKey RegKey = Registry.LocalMachine.CreateSubKey(inApplicationRegistryRoot);

            if (RegKey != null)
            {

                try
                {
                    if (!string.IsNullOrWhiteSpace(inApplicationPath))
                    {
                        // Only spaces are trimmed: "  app  " is stored as "app", but tabs and
                        // newlines are kept.
                        RegKey.SetValue(dx.ars(-1282483708), inApplicationPath.Trim(' '));
                    }

                    if (!string.IsNullOrWhiteSpace(inConnectionProfile))
                    {
                        RegKey.SetValue(dx.ars(-1282718709), inConnectionProfile);
                    }
                }
                catch
                {
                }
            }
        }

        public static void SetConnectionRegistryStatic(string inApplicationRegistryRoot, string inApplicationPath, string inConnectionProfile)
        {
            RegistryKey RegKey = Registry.LocalMachine.CreateSubKey(inApplicationRegistryRoot);

            if (RegKey != null)
            {

                try
                {
                    RegKey.SetValue(dx.ars(-1282718709), inConnectionProfile);
                }
                catch
                {
                }
            }
        }

        public static void SetApplicationRegistryStatic(string inApplicationRegistryRoot, string inApplicationPath, string inConnectionProfile)
        {
            RegistryKey RegKey = Registry.LocalMachine.CreateSubKey(inApplicationRegistryRoot);

            if (RegKey != null)
            {

                try
                {
                    // A null inApplicationPath makes Trim throw; the catch swallows it, so the
                    // connection profile below is not written either.
                    RegKey.SetValue(dx.ars(-1282483708), inApplicationPath.Trim(' '));

                    RegKey.SetValue(dx.ars(-1282718709), inConnectionProfile);
                }
                catch
                {
                }
            }
        }

    }
}
