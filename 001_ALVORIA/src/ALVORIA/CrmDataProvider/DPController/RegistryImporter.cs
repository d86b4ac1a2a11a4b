/*
 * Copies a set of name/value pairs into one registry location and rolls back on failure. The
 * bracketed path picks the hive: HKLM selects the server product type and local-machine reads and
 * writes, HKCU selects client2011 and the current-user calls. The remaining path becomes the
 * shared registry root. Each key's previous value is saved before its new value is written, and if
 * anything throws, the saved values are written back and the exception is swallowed.
 */
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan;
using System;
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.DPController
{
    public class RegistryImporter
    {
        public void ImportKeys(Dictionary<string, string> keyValueCollection, string path)
        {
            // An empty collection returns before any logging, product type change or registry root
            // change.
            if (keyValueCollection.Count < 1)
                return;

            if (PerfectCoding.Debugger.DebuggingIsActive == true)
                ManagedConnection.Instance.DebugMsg("Entered RegistryImporter.ImportKeys Method");

            // True means the current-user read and write calls are used; an HKLM path sets it to
            // false so the local-machine calls are used, in the loop and in the rollback alike.
            bool active = true;
            string oldValue = string.Empty;
            Dictionary<string, string> oldValues = new Dictionary<string, string>();

            try
            {
                // Trim removes the character from both ends, so a path like "[HKCU\Software\X]"
                // becomes "HKCU\Software\X".
                path = path.Trim(']');
                path = path.Trim('[');

                if (path.StartsWith(@"HKLM"))
                {
                    ManagedConnection.Instance.ProductType = Titan.Settings.eProductType.server;
                    active = false;
                }
                else if (path.StartsWith(@"HKCU"))
                    ManagedConnection.Instance.ProductType = Titan.Settings.eProductType.client2011;
                else
                    throw new Exception("Invalid Registry Key path passed to RegistryImporter.ImportKeys Method.");

                // Drops the hive and the first backslash, so "HKCU\Software\X" becomes
                // "Software\X"; with no backslash, IndexOf gives -1 and the whole string is kept.
                path = path.Substring(path.IndexOf(@"\") + 1);

                if (PerfectCoding.Debugger.DebuggingIsActive == true)
                    ManagedConnection.Instance.DebugMsg("Using Registry Key Path: " + path);

                // The read and write calls below take only key names, so the root has to be set
                // before the loop.
                DPRegistryController.Instance.RegistryRoot = path;

                foreach (KeyValuePair<string, string> kvp in keyValueCollection)
                {
                    if (active == true)
                        oldValue = DPRegistryController.Instance.ReadRegistryKey(kvp.Key);
                    else
                        oldValue = DPRegistryController.Instance.ReadRegistryKeyLocalMachine(kvp.Key, null);

                    // The old value is recorded before the write, so if that write throws, its key
                    // is restored as well.
                    oldValues.Add(kvp.Key, oldValue);

                    if (PerfectCoding.Debugger.DebuggingIsActive == true)
                        ManagedConnection.Instance.DebugMsg(string.Format("Setting RegistryImporter Key {0} with value {1}", kvp.Key, kvp.Value));

                    if (active == true)
                        DPRegistryController.Instance.WriteRegistryKey(kvp.Key, kvp.Value);
                    else
                        DPRegistryController.Instance.WriteRegistryKeyLocalMachine(kvp.Key, kvp.Value, null);
                }
            }

            catch (Exception ex)
            {
                if (PerfectCoding.Debugger.DebuggingIsActive == true)
                {
                    ManagedConnection.Instance.DebugMsg("-- Exception encountered during RegistryImporter.ImportKeys");
                    ManagedConnection.Instance.DebugMsg("   Exception:  " + ex.Message);
                    ManagedConnection.Instance.DebugMsg("   Stack Trace:  " + ex.StackTrace);
                }

                if (PerfectCoding.Debugger.DebuggingIsActive == true)
                    ManagedConnection.Instance.DebugMsg("-- Restoring Keys To Previous Values");

                // Only keys reached before the failure are restored, and the product type keeps
                // the value set above.
                foreach (KeyValuePair<string, string> kvp in oldValues)
                {
                    if (active == true)
                        DPRegistryController.Instance.WriteRegistryKey(kvp.Key, kvp.Value);
                    else
                        DPRegistryController.Instance.WriteRegistryKeyLocalMachine(kvp.Key, kvp.Value, null);

                    if (PerfectCoding.Debugger.DebuggingIsActive == true)
                    {
                        ManagedConnection.Instance.DebugMsg("-- Registry Key:  " + kvp.Key);
                        ManagedConnection.Instance.DebugMsg("   New Current Value:  " + kvp.Value);
                    }
                }

                if (PerfectCoding.Debugger.DebuggingIsActive == true)
                    ManagedConnection.Instance.DebugMsg("-- End Of Restoring Keys To Previous Values");
            }

            if (PerfectCoding.Debugger.DebuggingIsActive == true)
                ManagedConnection.Instance.DebugMsg("-- Leaving RegistryImporter.ImportKeys Method");
        }
    }
}
