// Stand-in for the ADFS home realm sign-in of CachedCookieContainer (a sign-in service, not rebuilt):
// it signs in nowhere and adds no cookie, so the container reports no claims session and the
// connection goes on with its plain credentials.
namespace ALVORIA.CrmDataProvider.Helper
{
    internal static class HomeRealmClaimsHelper
    {
        public static void GetSamlToken(CachedCookieContainer inContainer)
        {
        }
    }
}
