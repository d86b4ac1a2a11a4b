using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace SelriLor.Helper
{
    /// <summary>
    /// Extensions the service uses on the queue's subkey names and on its registry keys.
    /// </summary>
    public static class ServiceExtensions
    {
        /// <summary>
        /// The first item, or the type's default (null for names) when there is none.
        /// </summary>
        public static T FirstOrUserDefault<T>(this IEnumerable<T> inItems)
        {
            return inItems.FirstOrDefault();
        }

        /// <summary>
        /// Renames a subkey: copies its values and subkeys to the new name, then deletes the old
        /// tree. An existing key of the new name gets the copied values added.
        /// </summary>
        public static void Rename(this RegistryKey inParent, string inOldName, string inNewName)
        {
            using (RegistryKey source = inParent.OpenSubKey(inOldName))
            using (RegistryKey target = inParent.CreateSubKey(inNewName))
            {
                CopyKey(source, target);
            }
            inParent.DeleteSubKeyTree(inOldName);
        }

        private static void CopyKey(RegistryKey inSource, RegistryKey inTarget)
        {
            foreach (string valueName in inSource.GetValueNames())
            {
                inTarget.SetValue(valueName, inSource.GetValue(valueName), inSource.GetValueKind(valueName));
            }
            foreach (string subKeyName in inSource.GetSubKeyNames())
            {
                using (RegistryKey source = inSource.OpenSubKey(subKeyName))
                using (RegistryKey target = inTarget.CreateSubKey(subKeyName))
                {
                    CopyKey(source, target);
                }
            }
        }
    }
}
