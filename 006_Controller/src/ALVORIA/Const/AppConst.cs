namespace ALVORIA.Const
{
    /// <summary>
    /// Registry value names of the tool under the application's registry root.
    /// </summary>
    public static class AppConst
    {
        /// <summary>"do" when the integration server components are installed.</summary>
        public const string SettingsKey_PLUGINVERSION = "PluginVersion";
    }
}
