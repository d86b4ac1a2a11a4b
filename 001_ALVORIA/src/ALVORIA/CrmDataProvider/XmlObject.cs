/*
 * An XmlElement base that carries a typed value and rebuilds its XML attributes from a map of
 * attribute names to string producers. The element has no prefix and an empty namespace. The
 * owning document must be a ResultSet, because the constructor casts it. Value_Set stores a value
 * and then reads Attributes and InnerText so the XML is regenerated from it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ALVORIA.CrmDataProvider.WebService;

namespace ALVORIA.CrmDataProvider
{
    internal abstract class XmlObject<T0> : XmlElement
    {
        private readonly ResultSet _resultSet;
        private T0 _value;
        protected Dictionary<string, Func<string>> _xmlObjectAttributer;
        private readonly Dictionary<string, Func<string>> _attributes;

        protected internal XmlObject(string name, T0 value, XmlDocument context) : base(__nsXmlObjectPre, name, __nsXmlObject, context)
        {
            _resultSet = (ResultSet)context;
            Value_Set(value);
        }

        private static string __nsXmlObjectPre = string.Empty;
        private static string __nsXmlObject = string.Empty;

        protected ResultSet Context => _resultSet;
        protected T0 Value => _value;

        protected void Value_Set(T0 value)
        {
            // An equal value skips regeneration. A null current value always takes the new value,
            // even when that value is also null.
            if (!ReferenceEquals(_value, null) && _value.Equals(value))
            {
                return;
            }

            _value = value;

            // force property-gen
            _ = Attributes;
            _ = InnerText;

            return;
        }

        /// <summary>
        /// Derived classes can override this to supply their own map. A null map leaves the
        /// existing attributes as they are.
        /// </summary>
        protected virtual Dictionary<string, Func<string>> XmlObjectAttributer => _xmlObjectAttributer;

        public override XmlAttributeCollection Attributes
        {
            get
            {
                if (XmlObjectAttributer != null)
                {
                    // Every producer is evaluated again on each read. A non-null result creates or
                    // updates the attribute, and a null result removes any attribute with that
                    // name.
                    foreach (var pair in XmlObjectAttributer)
                    {
                        var v = pair.Value?.Invoke();
                        if (v != null)
                        {
                            if (base.Attributes[pair.Key] == null)
                            {
                                base.Attributes.Append(base.OwnerDocument.CreateAttribute(pair.Key));
                            }
                            base.Attributes[pair.Key].Value = v;
                        }
                        else if (base.Attributes[pair.Key] != null)
                        {
                            base.Attributes.Remove(base.Attributes[pair.Key]);
                        }
                    }
                }
                return base.Attributes;
            }
        }

    }
}
