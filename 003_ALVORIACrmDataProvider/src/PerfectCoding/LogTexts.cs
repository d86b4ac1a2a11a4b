namespace ALVORIA.CrmDataProvider.PerfectCoding
{
    /// <summary>
    /// Characters that log lines are put together with.
    /// </summary>
    public static class LogCharacters
    {
        public const string AtSign = "@";
        public const string Backslash = "\\";
        public const string Dot = ".";
        public const string SquareBracketOpen = "[";
        public const string SquareBracketClose = "]";
    }
}

namespace ALVORIA.CrmDataProvider.PerfectCoding.SVC
{
    /// <summary>
    /// The log texts of the PDF printer handling.
    /// </summary>
    public static class PDFPrintMessages
    {
        public const string RequestedUser = "Requested user: ";
        public const string CurrentUser = "Current user: ";
        public const string UserAfterImpersonation = "User after impersonation: ";
        public const string ImpersonateStackSize = "Impersonation stack holds ";
        public const string ImpersonateStackSizeEnding = " user(s)";
        public const string ReturnImpersonationSuccess = "Impersonation succeeded: ";
        public const string ReturnImpersonationFail = "Impersonation failed: ";
        public const string Undo = "Undo impersonation";
        public const string Success = "Success";
        public const string Fail = "Fail";
        public const string BeginLogin = "Begin login";
        public const string BeginLoginGets = "Begin login, reading the credentials";
        public const string RestoreToPrinter = "Default printer to restore: ";
        public const string IteratingInstalledPrinters = "Iterating the installed printers";
        public const string SwitchingToPrinter = "Switching to printer: ";
        public const string BeginSetDefault = "Begin setting the default printer";
        public const string BeginPDFPrinterLoading = "Begin loading the PDF printer";
        public const string BeginAddToPrinterList = "Begin adding to the printer list";
        public const string FinishedInstalledPrintersIteration = "Finished iterating the installed printers, ";
        public const string FinishedPrinterIterationEnding = " printer(s) known";
    }
}
