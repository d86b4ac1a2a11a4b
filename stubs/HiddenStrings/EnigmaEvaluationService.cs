// Stand-in for the decryption of the signed licensing rules (EnigmaEvaluationService), not served
// on NuGet. Like the licence key decryption beside it, it decrypts nothing: every encrypted rule set
// is refused, so JSONLicensingRules only takes plain JSON rules (and then drops their role whitelist).
using System.Security.Cryptography;

namespace ALVORIA.CrmDataProvider.Licensing
{
    public static class EnigmaEvaluationService
    {
        public static string DecryptLicenseResult(string inEncrypted)
        {
            throw new CryptographicException("The licensing rules cannot be decrypted.");
        }
    }
}
