namespace ALVORIA.CrmDataProvider.Forms
{
    /// <summary>
    /// The texts the organisation selection writes to the debug log, and those of FrmEnableMsGraph.
    /// </summary>
    internal static class Strings
    {
        internal const string OPENING___ = "Opening...";
        internal const string ___BEGINING___ = "--- Begining ---";
        internal const string ___END____ = "--- End ---";
        internal const string ___FINISHED_WITH_ERRORS___ = "--- Finished with errors ---";

        // FrmEnableMsGraph: the consent dialog's texts, and where the browser lands after consent
        // (the component host, its query keys and the confirm URL pattern).
        internal const string AuthMsgSPHeader = "Grant SharePoint access";
        internal const string AuthMsgSPBody = "Enter your tenant and sign in as an administrator to grant the application access to SharePoint.";
        internal const string AuthMsgSPKnownTenantHeader = "Grant SharePoint access";
        internal const string AuthMsgSPKnownTenantBody = "Sign in as an administrator of your tenant to grant the application access to SharePoint.";
        internal const string GetTenantIDCustomValue = "<tenant of the signed-in account>";
        internal const string HostComponentName = "*alvoria*";
        internal const string ColleCurrentUrl = "currenturl";
        internal const string ConsentConfirmBrowserUrl = "*adminconsent*";
        internal const string ColleAccessToken = "access_token";
        internal const string AuthConsentURLNullMesssage = "No consent address could be built for this tenant.";
        internal const string EmptyDataCaptionMesssage = "Consent";
    }
}
