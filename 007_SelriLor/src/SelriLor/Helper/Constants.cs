namespace SelriLor.Helper
{
    /// <summary>
    /// Texts of the setup screen's service state label and the registry value it reads the
    /// service's state from (the one the service writes).
    /// </summary>
    public static class Constants
    {
        public const string cServiceUnknown = "unknown";
        public const string cServiceWaitStatus = " (waiting)";
        public const string cServiceState = Properties.Resources.ReqName_EventState;
    }
}
