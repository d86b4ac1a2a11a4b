namespace ConfigSchema
{
    /// <summary>
    /// The CRM records of the telephony configuration: one per searched attribute of a source
    /// entity (the attribute is in elsarix_destinedattribute).
    /// </summary>
    public static class ApplicationDataManner
    {
        public const string EntityName = "elsarix_applicationdatamanner";
        public const string SourceEntityName = "elsarix_sourceentityname";
    }
}
