/*
 * Turns one key/value data item into node text. Inner text comes from a formatter picked by the
 * value's runtime type, and attributes come from per-type sets of named formatters. The static
 * constructor fills both lookup tables once. GetValueType caches the value's type, and both the
 * InnerText and Attributes getters use it to pick their entries. Attribute text is produced lazily
 * through closures built by CreateAttribute.
 */
using Microsoft.Xrm.Sdk;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CrmDataProvider {
	internal sealed partial class ValueNode : DataNode<KeyValuePair<string, object>> {
		/// <summary>
		/// Keyed by exact runtime type. A subclass of a listed type finds no entry and falls
		/// through to the composite-format branch of InnerText.
		/// </summary>
		private static Dictionary<Type, Func<object, CultureInfo, string>> formatters;
		/// <summary>
		/// For each value type, this pairs attribute names with the formatter that produces that
		/// attribute's text.
		/// </summary>
		private static Dictionary<Type, Dictionary<string, Func<object, CultureInfo, string>>> attributeFormatters;
		protected Type valueType;

		static ValueNode() {
			Dictionary<Type, Func<object, CultureInfo, string>> typeFormatters = new Dictionary<Type, Func<object, CultureInfo, string>>();
			typeFormatters.Add(typeof(object), new Func<object, CultureInfo, string>(FormatObject));
			typeFormatters.Add(typeof(Money), new Func<object, CultureInfo, string>(FormatMoney));
			typeFormatters.Add(typeof(Guid), new Func<object, CultureInfo, string>(FormatGuid));
			typeFormatters.Add(typeof(DateTime), new Func<object, CultureInfo, string>(FormatDateTime));
			typeFormatters.Add(typeof(EntityReference), new Func<object, CultureInfo, string>(FormatEntityReference));
			typeFormatters.Add(typeof(OptionSetValue), new Func<object, CultureInfo, string>(FormatOptionSetValue));
			typeFormatters.Add(typeof(bool), new Func<object, CultureInfo, string>(FormatBoolean));
			typeFormatters.Add(typeof(decimal), new Func<object, CultureInfo, string>(FormatDecimal));
			typeFormatters.Add(typeof(AliasedValue), new Func<object, CultureInfo, string>(FormatAliasedValue));
			formatters = typeFormatters;

			Dictionary<Type, Dictionary<string, Func<object, CultureInfo, string>>> typeAttributeFormatters = new Dictionary<Type, Dictionary<string, Func<object, CultureInfo, string>>>();
			// Money attributes reuse the Money formatter, but Money inner text goes through the
			// decimal formatter instead.
			typeAttributeFormatters.Add(typeof(Money), new Dictionary<string, Func<object, CultureInfo, string>>() { { dx.ars(-1282875648), formatters[typeof(Money)] } });
			typeAttributeFormatters.Add(typeof(EntityReference), new Dictionary<string, Func<object, CultureInfo, string>>() { { dx.ars(-1282875627), new Func<object, CultureInfo, string>(FormatReferenceField1) }, { dx.ars(-1282875421), new Func<object, CultureInfo, string>(FormatReferenceField2) }, { dx.ars(-1282458947), new Func<object, CultureInfo, string>(FormatReferenceField3) }, { dx.ars(-1282431221), new Func<object, CultureInfo, string>(FormatReferenceField4) } });
			typeAttributeFormatters.Add(typeof(bool), new Dictionary<string, Func<object, CultureInfo, string>>() { { dx.ars(-1282458947), formatters[typeof(object)] } });
			typeAttributeFormatters.Add(typeof(DateTime), new Dictionary<string, Func<object, CultureInfo, string>>() { { dx.ars(-1282875410), new Func<object, CultureInfo, string>(FormatDateField1) }, { dx.ars(-1282875403), new Func<object, CultureInfo, string>(FormatDateField2) } });
			attributeFormatters = typeAttributeFormatters;
		}

		protected Type GetValueType() {
			// The type is cached after the first non-null read. A null value leaves the cache
			// null, so the value is read again on the next call.
			if (valueType == null) {
				object value = GetData().Value;
				valueType = value != null ? value.GetType() : null;
			}
			return valueType;
		}

		public override string InnerText {
			get {
				base.InnerText = string.Empty;
				if (string.IsNullOrWhiteSpace(base.InnerText)) {
					KeyValuePair<string, object> item = GetData();
					if (item.Value != null) {
						// Values here are non-null, so the lookup key is never null. For example,
						// a Guid uses FormatGuid, while an int has no entry and goes to
						// string.Format.
						if (formatters.ContainsKey(GetValueType())) {
							if (GetValueType() == typeof(Money)) {
								Func<object, CultureInfo, string> decimalFormatter = formatters[typeof(decimal)];
								item = GetData();
								base.InnerText = decimalFormatter.Invoke(item.Value, GetContext().GetCulture());
							} else {
								Func<object, CultureInfo, string> formatter = formatters[GetValueType()];
								item = GetData();
								base.InnerText = formatter.Invoke(item.Value, GetContext().GetCulture());
							}
						} else {
							CultureInfo culture = GetContext()?.GetCulture();
							string format = dx.ars(-1282677151);
							item = GetData();
							base.InnerText = string.Format(culture, format, item.Value);
						}
					}
				}
				return base.InnerText;
			}
		}

		protected override Dictionary<string, Func<string>> Attributes {
			get {
				// Built once per node. For null values or types without an entry, the existing
				// attributes field is returned unchanged.
				if (attributes == null && GetValueType() != null && attributeFormatters.ContainsKey(GetValueType())) {
					// Each name/formatter pair becomes a NodeAttribute, which is then split back
					// into a name and a value factory for the dictionary.
					IEnumerable<NodeAttribute> nodeAttributes = attributeFormatters[GetValueType()].Select(CreateAttribute);
					attributes = new Dictionary<string, Func<string>>(nodeAttributes.ToDictionary<NodeAttribute, string, Func<string>>(GetAttributeName, GetAttributeValue));
				}
				return attributes;
			}
		}

		private NodeAttribute CreateAttribute(KeyValuePair<string, Func<object, CultureInfo, string>> formatter) {
			// The lambda captures this pair, so FormatWith runs only when the attribute's value is
			// requested and applies this entry's formatter.
			return new NodeAttribute(formatter.Key, () => FormatWith(formatter));
		}
	}
}
