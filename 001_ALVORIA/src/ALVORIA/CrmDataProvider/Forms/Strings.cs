namespace ALVORIA.CrmDataProvider.Forms
{
    /// <summary>
    /// The texts of the connection and consent forms; the first four are what the organisation
    /// selection writes to the debug log.
    /// </summary>
    internal static class Strings
    {
        internal const string OPENING___ = "Opening...";
        internal const string ___BEGINING___ = "--- Begining ---";
        internal const string ___END____ = "--- End ---";
        internal const string ___FINISHED_WITH_ERRORS___ = "--- Finished with errors ---";

        // The failed end point dialog (FrmFailedCrmEndPoint): its messages' resources are not in the
        // repository, so each is a placeholder made from its name; the scheme is what its name says.
        internal const string AnErrorTrying = "AnErrorTrying";
        internal const string FailWebServiceDisplayText = "FailWebServiceDisplayText";
        internal const string RetryAgainMessage = "RetryAgainMessage";
        internal const string HttpsProtocol = "https";
        internal const string HttpsProtocolWebUrl = "https://";

        // The consent dialog (FrmEnableMsGraph): its texts' and keys' resources are not in the
        // repository, so each is a placeholder made from its own name; the sign-in host never
        // matches and the dialog ends without a consent.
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
