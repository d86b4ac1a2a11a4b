namespace ALVORIA.LicenseManager
{
    /// <summary>
    /// Fixed texts of the License Manager: the argument names of the licence notification
    /// ("name:value", matched in case labels), the settings key of its mail language, and the
    /// label under which the product list shows eBranding.
    /// </summary>
    internal static class Strings
    {
        internal const string propNotific_SMTPServer = "SMTPServer";
        internal const string propNotific_Username = "Username";
        internal const string propNotific_Password = "Password";
        internal const string propNotific_LoginDomain = "LoginDomain";
        internal const string propNotific_AuthMethod = "AuthMethod";
        internal const string propNotific_Port = "Port";
        internal const string propNotific_SSLTLS = "SSLTLS";
        internal const string propNotific_FromField = "FromField";
        internal const string propNotific_OrganisationName = "OrganisationName";
        internal const string propNotific_CurrentLicenseCount = "CurrentLicenseCount";
        internal const string propNotific_ContainingMailAddress = "ContainingMailAddress";
        internal const string propNotific_LanguageRecipient = "LanguageRecipient";

        // ProductSelector lists eBranding under Titan plus this text and maps the selected label
        // back by the same text, so the label and the separator are one.
        internal const string TitanProductListSeparator = " (eBranding)";
        internal const string TitanName = TitanProductListSeparator;
        internal const string TitanNameVersionYear = "Titan 2013";
    }
}
