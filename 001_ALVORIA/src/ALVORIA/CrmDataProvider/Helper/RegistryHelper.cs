using System;
using Microsoft.Win32;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.Helper
{
    public class RegistryHelper
    {
        public delegate void ErrorOccuredDelegate(Exception ex);

        /// <summary>
        /// Raised if an error occured
        /// </summary>
        public static event ErrorOccuredDelegate OnError;

        /// <summary>
        /// Reads a encoded value from registry if neccessary decode the value
        /// Tries to  read with default extension "enc". If the "enc" keyname is empty
        /// the  inSettingsName will used instead
        /// </summary>
        /// <param name="configRoot">The RegistryKey to read from</param>
        /// <param name="inSettingsName">Keyname to read (extension)</param>
        /// <param name="inEncSuffix">Suffix of encoded value key name.</param>
        /// <returns></returns>
        public static string ReadOptionalEncodedRegString(RegistryKey configRoot, string inSettingsName, string inEncSuffix = "enc")
        {
            // The suffixed value wins. If inSettingsName + inEncSuffix (for example "Password" +
            // "enc" = "Passwordenc") holds a non-empty string, it is Base64-decoded. Otherwise the
            // plain value is returned, or an empty string if it is absent.
            var encKey = (string)configRoot.GetValue(inSettingsName + inEncSuffix, string.Empty);
            if (!string.IsNullOrEmpty(encKey))
                return Base64EncodeDecode.Base64Decode(encKey);
            return (string)configRoot.GetValue(inSettingsName, string.Empty);
        }


        public static void WriteRegistryKey(string keyName, string inValue, string path)
        {
            // CreateSubKey opens the key under the current user's hive if it exists and creates it
            // otherwise.
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(path);
            if(rk != null)
                rk.SetValue(keyName, inValue);
            else
                RaiseOnError(new ArgumentOutOfRangeException(keyName));
        }

        /// <summary>
        /// Returns an empty string when the key exists but the value does not. Returns null, after
        /// raising OnError, when the key path does not exist.
        /// </summary>
        public static string ReadRegistryKey(string keyName, string path)
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(path);
            if (rk != null)
                if (rk.GetValue(keyName) != null)
                    return rk.GetValue(keyName).ToString();
                else
                    return string.Empty;
            else
                RaiseOnError(new ArgumentOutOfRangeException(keyName));
            return null;
        }

        /// <summary>
        /// Same contract as ReadRegistryKey, but reads from the local machine hive.
        /// </summary>
        public static string ReadRegistryKeyLM(string keyName, string path)
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(path);
            if (rk != null)
                if (rk.GetValue(keyName) != null)
                    return rk.GetValue(keyName).ToString();
                else
                    return string.Empty;
            else
                RaiseOnError(new ArgumentOutOfRangeException(keyName));
            return null;
        }


        /// <summary>
        /// Errors are reported only through OnError; with no subscriber they are dropped.
        /// </summary>
        public static void RaiseOnError(Exception ex)
        {
            if (OnError != null)
                OnError(ex);
        }

    }
}
