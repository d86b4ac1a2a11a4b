namespace ALVORIA.CrmDataProvider.Forms
{
    /// <summary>
    /// The texts the organisation selection writes to the debug log.
    /// </summary>
    internal static partial class Strings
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
    }
}
