namespace ALVORIA.CrmDataProvider.Titan
{
    /// <summary>
    /// Where CrmWebConfig finds a hosted installation's CRM configuration: a folder named by a
    /// value of a machine registry key, holding the configuration XML file.
    /// </summary>
    internal static class ResourceHelper
    {
        internal const string DEF_CUSTOM_REGISTRY_PATH = @"Software\ALVORIA\Titan";
        internal const string DEF_CUSTOM_CRM_CONFIG_CONNECTIONSTRING = "CrmConfigPath";
        internal const string DEF_CUSTOM_CRM_CONFIG_XML_FILE = "CrmConfig.xml";
    }
}
