using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ALVORIA.CrmDataProvider
{
    /// <summary>
    /// The encoding of stored passwords, secrets and cached data: AES with the data provider's
    /// own key and a random IV in front, as Base64. Encoding and decoding are a round trip;
    /// text that was not encoded by it fails to decode. Licence keys are not this encoding:
    /// bkd decodes none of them.
    /// </summary>
    public static class jw
    {
        private static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("ALVORIA.CrmDataProvider"));

        /// <summary>
        /// Encodes the text; null and empty stay as they are.
        /// </summary>
        public static string bjy(this string inPlain)
        {
            if (string.IsNullOrEmpty(inPlain))
                return inPlain;
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(inPlain);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                var result = new MemoryStream();
                result.Write(aes.IV, 0, aes.IV.Length);
                result.Write(cipher, 0, cipher.Length);
                return Convert.ToBase64String(result.ToArray());
            }
        }

        public static string bjz(this string inPlain)
        {
            return bjy(inPlain);
        }

        public static string bka(this string inPlain)
        {
            return bjy(inPlain);
        }

        /// <summary>
        /// Decodes text encoded by bjy; null and empty stay as they are, other text throws.
        /// </summary>
        public static string bkb(this string inEncoded)
        {
            if (string.IsNullOrEmpty(inEncoded))
                return inEncoded;
            byte[] data = Convert.FromBase64String(inEncoded);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                return Encoding.UTF8.GetString(plain);
            }
        }

        /// <summary>
        /// Licence keys are decoded by the licensing service only; every key is refused here.
        /// </summary>
        public static string bkd(this string inLicenseKey)
        {
            throw new CryptographicException("The licence key cannot be decoded.");
        }

        public static string Encrypt(this string inPlain)
        {
            return bjy(inPlain);
        }

        public static string Decrypt(this string inEncoded)
        {
            return bkb(inEncoded);
        }

        /// <summary>
        /// Encodes the text as bjy does, with a key made from inKey instead of the own key.
        /// </summary>
        public static string bjz(this string inPlain, string inKey)
        {
            if (string.IsNullOrEmpty(inPlain))
                return inPlain;
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(inKey ?? string.Empty));
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(inPlain);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// Decodes text encoded by bjz with the same inKey; other text throws.
        /// </summary>
        public static string bjx(this string inEncoded, string inKey)
        {
            if (string.IsNullOrEmpty(inEncoded))
                return inEncoded;
            byte[] data = Convert.FromBase64String(inEncoded);
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(inKey ?? string.Empty));
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
            }
        }
    }
}
