namespace ALVORIA.CrmDataProvider.Forms
{
    /// <summary>
    /// The texts and keys of the consent dialog (FrmEnableMsGraph). Their resources are not in the
    /// repository: each is a placeholder made from its own name, so the sign-in host never matches
    /// and the dialog ends without a consent.
    /// </summary>
    internal static partial class Strings
    {
        internal const string AuthMsgSPHeader = "AuthMsgSPHeader";
        internal const string AuthMsgSPBody = "AuthMsgSPBody";
        internal const string AuthMsgSPKnownTenantHeader = "AuthMsgSPKnownTenantHeader";
        internal const string AuthMsgSPKnownTenantBody = "AuthMsgSPKnownTenantBody";
        internal const string HostComponentName = "HostComponentName";
        internal const string ColleCurrentUrl = "ColleCurrentUrl";
        internal const string ConsentConfirmBrowserUrl = "ConsentConfirmBrowserUrl";
        internal const string ColleAccessToken = "ColleAccessToken";
        internal const string GetTenantIDCustomValue = "GetTenantIDCustomValue";
        internal const string AuthConsentURLNullMesssage = "AuthConsentURLNullMesssage";
        internal const string EmptyDataCaptionMesssage = "EmptyDataCaptionMesssage";
    }
}
