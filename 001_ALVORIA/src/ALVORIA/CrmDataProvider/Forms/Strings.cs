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
    }
}
