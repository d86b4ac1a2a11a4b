/*
 * Accepts the server certificate of a web request only when the reported certificate problem code
 * is zero; any other code rejects it.
 */
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace ALVORIA.CrmDataProvider.Certificates
{
    public class LocalPolicy : ICertificatePolicy
    {
        public bool CheckValidationResult(
            ServicePoint srvPoint,
            X509Certificate certificate,
            WebRequest request,
            int certificateProblem)
        {
            return certificateProblem == 0;
        }
    }
}
