namespace ALVORIA.CrmDataProvider.Titan.Settings
{
    /// <summary>
    /// Keys of system values kept in the settings records.
    /// </summary>
    public static class eSystemValues
    {
        public const string SwitchViewConfiguration = "SwitchViewConfiguration";
        public const string ImportOnlyTheIdsForDevelopmentStepByStepInstallation = "ImportOnlyTheIdsForDevelopmentStepByStepInstallation";
    }

    /// <summary>
    /// Fixed names of the application: the file the connection is handed on in, and the prefix
    /// of the suite's solution names.
    /// </summary>
    public static class AppProperties
    {
        public const string CrmAccessReference = "CrmAccessReference.bin";
        public const string StringAppProtocol = "ALVORIA";
    }

    /// <summary>
    /// The port proposed for a product's web site.
    /// </summary>
    public enum eProductDefaultPort
    {
        DocumentsCorePack = 8080
    }
}

namespace ALVORIA.CrmDataProvider.Titan.Configuration
{
    /// <summary>
    /// The values of an on/off configuration switch, in lower case.
    /// </summary>
    public static class eConfigurationSwitches
    {
        public const string DO = "do";
        public const string DONOT = "donot";
    }
}
