namespace WordMailMerge
{
    /// <summary>
    /// Hands the message box captions the translation of the connection's current language.
    /// </summary>
    internal static class SettingsController
    {
        public static ALVORIA.CrmDataProvider.Translation.Translation Translator
        {
            get { return ALVORIA.CrmDataProvider.Translation.Translation.LoadLanguage(); }
        }
    }
}
