// Stand-in for the printer password cipher (DataConversion.DecryptStringAES), not served on NuGet.
// It decrypts nothing: every stored value is refused, so a printer configuration's password is
// used as it stands (the code's own fallback).
using System.Security.Cryptography;

namespace ALVORIA.CrmDataProvider
{
    public static class DataConversion
    {
        public static string DecryptStringAES(string inCipherText)
        {
            throw new CryptographicException("The stored value cannot be decrypted.");
        }
    }
}
