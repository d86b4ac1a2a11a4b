/*
 * Implements Json.NET's reference resolver over a two-way table of reference ids and objects taken
 * from the serialization context, so lookups work in either direction. GetReference hands out new
 * ids from a counter held by the resolver itself, while AddReference stores ids read from input.
 */
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

internal sealed class JsonReferenceResolver : IReferenceResolver
{
    private int referenceCount;

    private ReferenceTable<string, object> GetReferenceTable(object context)
    {
        SerializerErrorHandler handler;

        if (context is SerializerErrorHandler)
        {
            handler = (SerializerErrorHandler)context;
        }
        else
        {
            // Any context that is neither a handler nor a provider is rejected with a
            // JsonException.
            if (!(context is ReferenceContextProvider))
                throw new JsonException(ResourceLookup.ars(-1282632765));
            handler = ((ReferenceContextProvider)context).GetInternalSerializer();
        }
        return handler.GetMappings();
    }

    public object ResolveReference(object context, string reference)
    {
        ReferenceTable<string, object> table = GetReferenceTable(context);
        object value;
        table.TryGetByFirst(reference, out value);
        return value;
    }

    public string GetReference(object context, object value)
    {
        ReferenceTable<string, object> table = GetReferenceTable(context);
        string reference;

        // An object already in the table keeps its id; otherwise the counter issues "1", "2" and
        // so on in invariant culture, and ids keep counting across every table served by the same
        // resolver.
        if (!table.TryGetBySecond(value, out reference))
        {
            ++referenceCount;
            reference = referenceCount.ToString(CultureInfo.InvariantCulture);
            table.Set(reference, value);
        }
        return reference;
    }

    public void AddReference(object context, string reference, object value)
    {
        ReferenceTable<string, object> table = GetReferenceTable(context);
        table.Set(reference, value);
    }

    public bool IsReferenced(object context, object value)
    {
        ReferenceTable<string, object> table = GetReferenceTable(context);
        string reference;
        return table.TryGetBySecond(value, out reference);
    }
}
