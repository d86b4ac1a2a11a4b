using System;
using System.Collections.Generic;
using Microsoft.Xrm.Sdk;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// The 'resultset' node of a fetch result: one 'result' element for each record, one child
    /// element for each attribute, its text the value in the culture of the ResultSet.
    /// </summary>
    internal class ResultSetHelper : XmlObject<EntityCollection>
    {
        internal ResultSetHelper(EntityCollection inEC, ResultSet inContext) : base("resultset", inEC, inContext)
        {
            _xmlObjectAttributer = new Dictionary<string, Func<string>>
            {
                { "morerecords", () => Value.MoreRecords ? "1" : "0" },
                { "paging-cookie", () => Value.PagingCookie }
            };
            _ = Attributes;
            foreach (var entity in inEC.Entities)
            {
                var result = inContext.CreateElement("result");
                foreach (var attribute in entity.Attributes)
                    result.AppendChild(inContext.CreateElement(attribute.Key)).InnerText = ToText(attribute.Value, inContext.Culture);
                AppendChild(result);
            }
        }

        protected override Dictionary<string, Func<string>> XmlObjectAttributer => _xmlObjectAttributer;

        private static string ToText(object inValue, IFormatProvider inCulture)
        {
            switch (inValue)
            {
                case EntityReference reference: return reference.Id.ToString();
                case OptionSetValue option: return option.Value.ToString(inCulture);
                case Money money: return money.Value.ToString(inCulture);
                case AliasedValue aliased: return ToText(aliased.Value, inCulture);
                default: return Convert.ToString(inValue, inCulture);
            }
        }
    }
}
