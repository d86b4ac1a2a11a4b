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
        /// Returns null for every key and records why in LastInnerException.
        /// </summary>
        public static string Decrypt(string inLicenseKey)
        {
            LastInnerException = new CryptographicException("The licence key cannot be decrypted.");
            return null;
        }

        public static string DecryptLegacy(string inLicenseKey)
        {
            return Decrypt(inLicenseKey);
        }
    }
}
