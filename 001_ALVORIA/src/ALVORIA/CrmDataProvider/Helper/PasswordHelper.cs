namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Called by ADFSCookieController.Initialize when processPwd is set. No caller sets it and no
    /// file tells of a rule, so a password is taken as it stands.
    /// </summary>
    internal static class PasswordHelper
    {
        public static string CorrectPassword(string inPassword)
        {
            return inPassword;
        }
    }
}
