// Stand-in for the SSFieldDef field-definition library (not served on NuGet): the names of the
// product's file and media fields that FetchMethods reads, and the FetchXML names it matches.
// The CRM logical names are the names of the constants.
namespace SSFieldDef
{
    public static class FieldDefinitionParser
    {
        /// <summary>Suffix of the attribute that holds the file name of an image or file field.</summary>
        public const string FileNameSuffix = "_filename";
    }

    public static class TankConst
    {
        public const string xtz_country = "xtz_country";
        public const string xtz_iso_country_code = "xtz_iso_country_code";
        public const string xtz_locale = "xtz_locale";
        public const string xtz_nuts001 = "xtz_nuts001";
        public const string xtz_nuts002 = "xtz_nuts002";
        public const string xtz_nuts003 = "xtz_nuts003";
        public const string xtz_nuts007 = "xtz_nuts007";
        public const string alvoria_webinteractionvar = "alvoria_webinteractionvar";
        public const string xtz_interactionvarsettings_file = "xtz_interactionvarsettings_file";
        public const string xtz_dialogue_logo_file = "xtz_dialogue_logo_file";
        public const string xtz_dialogue_media_file = "xtz_dialogue_media_file";
        public const string xtz_location_logo_file = "xtz_location_logo_file";
        public const string xtz_contentbindingvalue_file = "xtz_contentbindingvalue_file";
        public const string xtz_print2fax_file = "xtz_print2fax_file";
        public const string xtz_print2pdf_file = "xtz_print2pdf_file";
        public const string xtz_print2print_file = "xtz_print2print_file";
        public const string xtz_alvoria_variable_locked_document = "xtz_alvoria_variable_locked_document";
        public const string xtz_column_file = "xtz_column_file";
        public const string xtz_overwrite_file = "xtz_overwrite_file";

        /// <summary>Entities whose records carry a file body: notes, e-mail attachments, documents.</summary>
        public const string DocumentAttachment = "annotation";
        public const string FileAttachment = "activitymimeattachment";
        public const string Document = "xtz_document";

        /// <summary>Id attribute of the entities named by a suffix: EntityId + IdExtension.</summary>
        public const string EntityId = "entity";
        public const string IdExtension = "id";

        /// <summary>FetchXML names: attribute nodes and the attributes read on them.</summary>
        public const string AttributeNodeName = "attribute";
        public const string EntityProperty = "entity";
        public const string NameProperty = "name";
        public const string LanguageCodeProperty = "languagecode";
        public const string TypeProperty = "type";
        public const string PicklistValue = "picklist";

        /// <summary>Attribute value pattern that matches every value.</summary>
        public const string like_wildcard = "*";
    }
}
