namespace ALVORIA.CrmDataProvider
{
    /// <summary>
    /// Fixed names the data provider shares: CRM attribute and table names of the plug-in base,
    /// the error mark of the SharePoint folder results and the OAuth end points.
    /// </summary>
    public static class Constants
    {
        public const string ATTRIBUTE_ID = "id";
        public const string CONCATENATOR = ", ";
        public const string ERROR_TOKEN = "ERROR";
        public const string PluginSettingsRootKey = "ALVORIA";
        public const string SHAREDLIBCONFIG_TABLE = "alvoria_sharedlibconfig";
        public const string SHAREDLIBCONFIG_GUID = "alvoria_sharedlibconfigid";
        public const string SHAREDLIBCONFIG_FIELD_NAME = "alvoria_name";
        public const string SHAREDLIBCONFIG_FIELD_VAL = "alvoria_value";
        public const string IssuerUri = "https://login.microsoftonline.com/common/";
        public const string OAuthAuthorizeEndpoint = "oauth2/authorize";
    }

    /// <summary>
    /// Fixed texts: the positive setting value and the keys of the ASP.NET application and session.
    /// </summary>
    public static class TextConstants
    {
        public const string StringPositive = "true";
        public const string StatusInfoEntityMessages = "StatusInfoEntityMessages_";
        public const string ApplicationID = "ApplicationID";
        public const string CrmWebServicesUrl = "CrmWebServicesUrl";
    }
}
