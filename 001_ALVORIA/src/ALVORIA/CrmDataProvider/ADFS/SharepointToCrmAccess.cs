using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using Microsoft.IdentityModel.Claims;

namespace ALVORIA.CrmDataProvider.ADFS
{
    /// <summary>
    /// The certificate and the user the ADFS configuration signs in with.
    /// </summary>
    internal static class SharepointToCrmAccess
    {
        /// <summary>
        /// The certificate with the thumbprint from the user's or the machine's personal store;
        /// null when none is given or found (no certificate has been recorded for this domain).
        /// </summary>
        internal static X509Certificate2 GetCertificateByThumbPrint(string thumbprint = null)
        {
            if (string.IsNullOrEmpty(thumbprint))
                return null;
            foreach (StoreLocation location in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
            {
                var store = new X509Store(StoreName.My, location);
                store.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                store.Close();
                if (found.Count > 0)
                    return found[0];
            }
            return null;
        }

        /// <summary>The upn claim of a claims principal, else the principal's name; null when it has none.</summary>
        internal static string GetUserPrincipalNameFromCurrentPrincipal(this IPrincipal principal)
        {
            Claim upn = (principal.Identity as IClaimsIdentity)?.Claims.FirstOrDefault(c => c.ClaimType == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/upn");
            string name = upn != null ? upn.Value : principal.Identity.Name;
            return string.IsNullOrEmpty(name) ? null : name;
        }
    }
}
