// Stand-in for the licence key decryption (PerfectCoding.Crypt.Decryption), not served on NuGet. The real decryption
// is not part of the suite; this one decrypts no key, so every licence key is refused.
using System;
using System.Security.Cryptography;

namespace ALVORIA.CrmDataProvider.PerfectCoding.Crypt
{
    public static class Decryption
    {
        /// <summary>
        /// The exception of the last refused key.
        /// </summary>
        public static Exception LastInnerException { get; private set; }

        /// <summary>
        /// Decrypts no key: the content is empty (no fields, which every caller refuses), and why is
        /// recorded in LastInnerException.
        /// </summary>
        public static string Decrypt(string inLicenseKey)
        {
            LastInnerException = new CryptographicException("The licence key cannot be decrypted.");
            return string.Empty;
        }

        /// <summary>
        /// No key is a key of the old format: null.
        /// </summary>
        public static string DecryptLegacy(string inLicenseKey)
        {
            Decrypt(inLicenseKey);
            return null;
        }
    }
}
