/*
 * Maps a field definition returned as JSON onto a data contract, and adds a collection type over
 * it. The four odata.* keys contain dots, which C# names can't, so DataMember Name binds them to
 * underscore properties; every other member binds by its own property name. Parsing goes through
 * the explicit string operators, which pass the text to JsonResponseParser typed for the target
 * class.
 */
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    [DataContract]
    public class JSONField : JSONBase
    {
        public JSONField() { }

        /// <summary>
        /// Used as a cast, e.g. (JSONField)jsonText; no check of the text is made here, so the
        /// result on empty or malformed input is whatever JsonResponseParser gives.
        /// </summary>
        public static explicit operator JSONField(string inJson)
        {
            return JsonResponseParser<JSONField>.Parse(inJson);
        }
        [DataMember(Name = "odata.type")]
        public string odata_type { get; set; }
        [DataMember(Name = "odata.id")]
        public string odata_id { get; set; }
        [DataMember(Name = "odata.metadata")]
        public string odata_metadata { get; set; }
        [DataMember(Name = "odata.editLink")]
        public string odata_editLink { get; set; }
        /// <summary>
        /// Members declared without a Name use the property name as the JSON key, so renaming any
        /// of these properties changes which key it reads; keys absent from the input leave bool
        /// and int members at false and 0.
        /// </summary>
        [DataMember()]
        public bool AutoIndexed { get; set; }
        [DataMember()]
        public bool CanBeDeleted { get; set; }
        [DataMember()]
        public string ClientSideComponentId { get; set; }
        /// <summary>
        /// Declared object rather than string, unlike the same-named member in
        /// JSONCustomActionElement, so no fixed type is imposed on this value.
        /// </summary>
        [DataMember()]
        public object ClientSideComponentProperties { get; set; }
        [DataMember()]
        public object CustomFormatter { get; set; }
        [DataMember()]
        public object DefaultFormula { get; set; }
        [DataMember()]
        public object DefaultValue { get; set; }
        [DataMember()]
        public string Description { get; set; }
        [DataMember()]
        public string Direction { get; set; }
        [DataMember()]
        public bool EnforceUniqueValues { get; set; }
        [DataMember()]
        public string EntityPropertyName { get; set; }
        [DataMember()]
        public bool Filterable { get; set; }
        [DataMember()]
        public bool FromBaseType { get; set; }
        [DataMember()]
        public string Group { get; set; }
        [DataMember()]
        public bool Hidden { get; set; }
        [DataMember()]
        public string Id { get; set; }
        [DataMember()]
        public bool Indexed { get; set; }
        [DataMember()]
        public string InternalName { get; set; }
        [DataMember()]
        public string JSLink { get; set; }
        [DataMember()]
        public bool PinnedToFiltersPane { get; set; }
        [DataMember()]
        public bool ReadOnlyField { get; set; }
        [DataMember()]
        public bool Required { get; set; }
        [DataMember()]
        public string SchemaXml { get; set; }
        [DataMember()]
        public string Scope { get; set; }
        [DataMember()]
        public bool Sealed { get; set; }
        [DataMember()]
        public int ShowInFiltersPane { get; set; }
        [DataMember()]
        public bool Sortable { get; set; }
        [DataMember()]
        public string StaticName { get; set; }
        [DataMember()]
        public string Title { get; set; }
        [DataMember()]
        public int FieldTypeKind { get; set; }
        [DataMember()]
        public string TypeAsString { get; set; }
        [DataMember()]
        public string TypeDisplayName { get; set; }
        [DataMember()]
        public string TypeShortDescription { get; set; }
        [DataMember()]
        public object ValidationFormula { get; set; }
        [DataMember()]
        public object ValidationMessage { get; set; }
        [DataMember()]
        public int MaxLength { get; set; }
    }

    /// <summary>
    /// Adds nothing beyond what JSONCollectionBase&lt;JSONField&gt; supplies except the string
    /// cast; having no access modifier, it is internal, while JSONField itself is public.
    /// </summary>
    [DataContract]
    class JSONFieldsCollection : JSONCollectionBase<JSONField>
    {
        public JSONFieldsCollection() { }
        public static explicit operator JSONFieldsCollection(string inJson)
        {
            return JsonResponseParser<JSONFieldsCollection>.Parse(inJson);
        }

    }
}
