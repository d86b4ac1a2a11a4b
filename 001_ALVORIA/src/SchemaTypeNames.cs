/*
 * Maps schema type names, read from resources, to Json.NET's JsonSchemaType values.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Schema;

internal static class SchemaTypeNames
{
    /// <summary>
    /// Eight names map one each to String, Object, Integer, Float, Null, Boolean, Array and Any;
    /// the default comparer makes lookups case-sensitive, and two equal names would make the
    /// initializer throw.
    /// </summary>
    public static readonly IDictionary<string, JsonSchemaType> SchemaTypeNames2 = (IDictionary<string, JsonSchemaType>)new Dictionary<string, JsonSchemaType>()
    {
        {
            ResourceLookup.ars(-1282631452), JsonSchemaType.String
        },
        {
            ResourceLookup.ars(-1282631439), JsonSchemaType.Object
        },
        {
            ResourceLookup.ars(-1282631486), JsonSchemaType.Integer
        },
        {
            ResourceLookup.ars(-1282517171), JsonSchemaType.Float
        },
        {
            ResourceLookup.ars(-1282629521), JsonSchemaType.Null
        },
        {
            ResourceLookup.ars(-1282631476), JsonSchemaType.Boolean
        },
        {
            ResourceLookup.ars(-1282631458), JsonSchemaType.Array
        },
        {
            ResourceLookup.ars(-1282631510), JsonSchemaType.Any
        }
    };
}
