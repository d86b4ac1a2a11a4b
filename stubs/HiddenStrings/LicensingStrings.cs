// Stand-in for Core.Licensing.Strings (the licensing code's string decoder and cache cipher), not
// served on NuGet. HTMLDecode decodes nothing: it hands back its encoded id as the placeholder.
// Encrypt and Decrypt refuse, like the licence key decryption beside them, so no team member
// cache is written or read and the count is always taken afresh.
using System.Security.Cryptography;

namespace Core.Licensing
{
    public static class Strings
    {
        public static string HTMLDecode(string inEncoded)
        {
            return inEncoded;
        }

        public static string Encrypt(string inText)
        {
            throw new CryptographicException("The licensing cache cannot be encrypted.");
        }

        public static string Decrypt(string inText)
        {
            throw new CryptographicException("The licensing cache cannot be decrypted.");
        }
    }
}
