/*
 * Lets JavaScriptSerializer turn JSON objects into dynamic objects when the requested type is
 * object; it returns null for any other type and cannot serialize. The nested DynamicJsonObject
 * wraps the parsed dictionary. A member read, or an index read with one non-null index, gives null
 * for a missing key and passes a found value through WrapValue. WrapValue wraps nested
 * dictionaries and ArrayList elements recursively, so chained dynamic access keeps working.
 * ToString rebuilds JSON-like text by walking the dictionary and recursing into nested
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;

internal sealed partial class DynamicJsonConverter : JavaScriptConverter
{
    #region Methods

    public override object Deserialize(
      IDictionary<string, object> dictionary,
      Type type,
      JavaScriptSerializer serializer)
    {
        if (dictionary == null)
            throw new ArgumentNullException(nameof(dictionary));
        // Only a target type of exactly object produces a DynamicJsonObject; every other type
        // falls to the default branch and yields null.
        switch (type)
        {
            case Type _ when (type == typeof(object)):
                return new DynamicJsonObject(dictionary);
            default:
                return null;
        }
    }

    public override IDictionary<string, object> Serialize(
      object obj,
      JavaScriptSerializer serializer)
    {
        // Conversion runs one way only, so any attempt to serialize through this converter throws.
        throw new NotSupportedException();
    }

    #endregion Methods

    #region Properties

    public override IEnumerable<Type> SupportedTypes
    {
        get
        {
            // Listing only typeof(object) makes the serializer consult this converter for object
            // targets; a new read-only collection is built on every read.
            return new System.Collections.ObjectModel.ReadOnlyCollection<Type>(new List<Type>(
              new Type[1] { typeof(object) }));
        }
    }

    #endregion Properties

    private sealed partial class DynamicJsonObject : DynamicObject
    {
        #region Fields

        /// <summary>
        /// The constructor stores the caller's dictionary itself, not a copy, so later changes to
        /// that dictionary show through member reads.
        /// </summary>
        private readonly IDictionary<string, object> dictionary;

        #endregion Fields

        #region Constructors

        public DynamicJsonObject(IDictionary<string, object> dictionary)
        {
            if (dictionary == null)
                throw new ArgumentNullException(nameof(dictionary));
            this.dictionary = dictionary;
        }

        #endregion Constructors

        #region Methods

        public override string ToString()
        {
            // The opening brace is written here and AppendMembers writes the closing one; for
            // example, a:1 and b:{c:true} yield {"a":1,"b":{"c":true}}.
            var stringBuilder = new StringBuilder("{");
            AppendMembers(stringBuilder);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// A missing key reads as null instead of failing the binding, so absent JSON members do
        /// not throw. A found value passes through WrapValue before it is returned.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (!dictionary.TryGetValue(binder.Name, out result))
            {
                result = null;
                return true;
            }
            result = WrapValue(result);
            return true;
        }

        public override bool TryGetIndex(
          GetIndexBinder binder,
          object[] indexes,
          out object result)
        {
            // The single index is turned into a string key with ToString, so d[1] looks up "1";
            // several indexes or a null index fall back to the base DynamicObject behaviour.
            if (indexes.Length == 1 && indexes[0] != null)
            {
                if (!dictionary.TryGetValue(indexes[0].ToString(), out result))
                {
                    result = null;
                    return true;
                }
                result = WrapValue(result);
                return true;
            }
            return base.TryGetIndex(binder, indexes, out result);
        }

        private void AppendMembers(StringBuilder sb)
        {
            var first = true;
            foreach (var pair in dictionary)
            {
                // A comma goes before every key except the first.
                sb.Append(first ? "\"" : ",\"").Append(pair.Key).Append("\":");
                first = false;
                // A nested dictionary gets its own opening brace, and the recursive call appends
                // its closing brace; any other value is written by a fresh JavaScriptSerializer.
                if (pair.Value is IDictionary<string, object> inner) { sb.Append('{'); new DynamicJsonObject(inner).AppendMembers(sb); }
                else sb.Append(new JavaScriptSerializer().Serialize(pair.Value));
            }
            sb.Append('}');
        }

        private static object WrapValue(object result)
        {
            // ArrayList contents become a List<object> whose elements are each wrapped, so
            // dictionaries inside arrays are dynamic too; any other value is returned unchanged.
            if (result is IDictionary<string, object> inner)
                return new DynamicJsonObject(inner);
            if (result is System.Collections.ArrayList list)
                return list.ToArray().Select(WrapValue).ToList();
            return result;
        }

        #endregion Methods
    }
}
