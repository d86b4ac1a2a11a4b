/*
 * Holds a schema name together with a typed attribute value. The constructor sets both, and both
 * stay writable afterwards.
 */
namespace ALVORIA.CrmDataProvider.WebService
{
    public class AttributeCRMDirect<T>
    {
        public AttributeCRMDirect(string inSchemaName, T inAttributeValue)
        {
            AttributeValue = inAttributeValue;
            SchemaName = inSchemaName;
        }

        public T AttributeValue { get; set; }
        public string SchemaName { get; set; }
    }
}
