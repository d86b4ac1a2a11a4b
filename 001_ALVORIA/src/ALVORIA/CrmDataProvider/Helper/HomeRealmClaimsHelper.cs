// Stand-in for the ADFS home realm sign-in of CachedCookieContainer and the Microsoft Online realm
// discovery of ucSPConnection (sign-in services, not rebuilt): it signs in nowhere and adds no
// cookie, so the container reports no claims session and the connection goes on with its plain
// credentials; discovery finds no federation.
namespace ALVORIA.CrmDataProvider.Helper
{
    internal static class HomeRealmClaimsHelper
    {
        public enum AuthenticationTypeMSO
        {
            unknown,
            managed,
            federated
        }

        public static AuthenticationTypeMSO AuthenticationDiscovery(System.Guid inDebuggerGuid, string inUser, out System.Uri outFederationUrl)
        {
            outFederationUrl = null;
            return AuthenticationTypeMSO.unknown;
        }

        public static void GetSamlToken(CachedCookieContainer inContainer)
        {
        }
    }
}
