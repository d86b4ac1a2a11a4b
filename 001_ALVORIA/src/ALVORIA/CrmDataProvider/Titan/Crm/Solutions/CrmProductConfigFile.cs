namespace ALVORIA.CrmDataProvider.Titan.Crm.Solutions
{
    /// <summary>
    /// Names of a product's customization file in the Config solution folders: product name,
    /// product type, then this extension. The file is an exported solution zip.
    /// </summary>
    public static class CrmProductConfigFile
    {
        public const string c_ALVORIAProductCustomizationFilenameExtension = ".zip";
    }
}
