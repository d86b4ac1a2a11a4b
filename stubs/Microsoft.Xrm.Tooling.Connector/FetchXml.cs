// Stand-in, not the real library (the CRM tooling connector is not served on NuGet): fetch XML for the
// in-memory organization service. Parses fetch into a QueryExpression (attribute, all-attributes,
// order, filter/condition with value children, link-entity, count/page/paging-cookie/top/distinct/
// returntotalrecordcount), runs aggregate fetches (count, countcolumn, sum, avg, min, max, groupby),
// writes a QueryExpression back as fetch XML, and writes the resultset XML of ExecuteFetch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml.Linq;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace Microsoft.Xrm.Tooling.Connector
{
    internal sealed class FetchXml
    {
        /// <summary>An attribute with an aggregate or an alias: alias, function, attribute, link alias.</summary>
        internal sealed class Column
        {
            public string Alias, Aggregate, Attribute, EntityAlias;
            public bool GroupBy;
        }

        private static readonly Dictionary<string, ConditionOperator> Operators = new Dictionary<string, ConditionOperator>
        {
            { "eq", ConditionOperator.Equal }, { "ne", ConditionOperator.NotEqual }, { "neq", ConditionOperator.NotEqual },
            { "gt", ConditionOperator.GreaterThan }, { "ge", ConditionOperator.GreaterEqual },
            { "lt", ConditionOperator.LessThan }, { "le", ConditionOperator.LessEqual },
            { "like", ConditionOperator.Like }, { "not-like", ConditionOperator.NotLike },
            { "in", ConditionOperator.In }, { "not-in", ConditionOperator.NotIn },
            { "null", ConditionOperator.Null }, { "not-null", ConditionOperator.NotNull },
            { "begins-with", ConditionOperator.BeginsWith }, { "not-begin-with", ConditionOperator.DoesNotBeginWith },
            { "ends-with", ConditionOperator.EndsWith }, { "not-end-with", ConditionOperator.DoesNotEndWith },
            { "eq-userid", ConditionOperator.EqualUserId }, { "ne-userid", ConditionOperator.NotEqualUserId },
            { "on", ConditionOperator.On }, { "on-or-before", ConditionOperator.OnOrBefore }, { "on-or-after", ConditionOperator.OnOrAfter },
        };

        public QueryExpression Query;
        public bool Aggregate;
        public readonly List<Column> Columns = new List<Column>();

        public static FetchXml Parse(string fetchXml)
        {
            XElement fetch;
            try
            {
                fetch = XElement.Parse(fetchXml);
            }
            catch (System.Xml.XmlException ex)
            {
                throw InMemoryOrganizationService.Fault(unchecked((int)0x80040203), "Invalid fetch XML: " + ex.Message);
            }
            var entity = fetch.Element("entity");
            if (fetch.Name.LocalName != "fetch" || entity == null)
                throw InMemoryOrganizationService.Fault(unchecked((int)0x80040203), "Fetch XML needs a fetch element holding an entity element.");
            var result = new FetchXml { Aggregate = Flag(fetch, "aggregate") };
            var query = result.Query = new QueryExpression((string)entity.Attribute("name")) { Distinct = Flag(fetch, "distinct") };
            query.ColumnSet = result.ReadColumns(entity, null);
            foreach (var order in entity.Elements("order"))
                query.AddOrder((string)order.Attribute("attribute") ?? (string)order.Attribute("alias"), Flag(order, "descending") ? OrderType.Descending : OrderType.Ascending);
            foreach (var filter in entity.Elements("filter"))
                if (query.Criteria.Conditions.Count == 0 && query.Criteria.Filters.Count == 0) query.Criteria = ReadFilter(filter);
                else query.Criteria.AddFilter(ReadFilter(filter));
            foreach (var link in entity.Elements("link-entity"))
                query.LinkEntities.Add(result.ReadLink(link, query.EntityName));
            int number;
            if (int.TryParse((string)fetch.Attribute("top"), out number)) query.TopCount = number;
            var paging = new PagingInfo { ReturnTotalRecordCount = Flag(fetch, "returntotalrecordcount"), PagingCookie = (string)fetch.Attribute("paging-cookie") };
            if (int.TryParse((string)fetch.Attribute("count"), out number)) paging.Count = number;
            if (int.TryParse((string)fetch.Attribute("page"), out number)) paging.PageNumber = number;
            query.PageInfo = paging;
            return result;
        }

        private static bool Flag(XElement element, string name)
        {
            string value = (string)element.Attribute(name);
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        private ColumnSet ReadColumns(XElement entity, string alias)
        {
            if (entity.Element("all-attributes") != null) return new ColumnSet(true);
            var columns = new ColumnSet();
            foreach (var attribute in entity.Elements("attribute"))
            {
                string name = (string)attribute.Attribute("name");
                columns.AddColumn(name);
                string aggregate = (string)attribute.Attribute("aggregate"), columnAlias = (string)attribute.Attribute("alias");
                if (aggregate != null || columnAlias != null || Flag(attribute, "groupby"))
                    Columns.Add(new Column { Alias = columnAlias ?? name, Aggregate = aggregate, Attribute = name, EntityAlias = alias, GroupBy = Flag(attribute, "groupby") });
            }
            return columns;
        }

        private LinkEntity ReadLink(XElement element, string parentName)
        {
            var link = new LinkEntity(parentName, (string)element.Attribute("name"), (string)element.Attribute("to"), (string)element.Attribute("from"),
                (string)element.Attribute("link-type") == "outer" ? JoinOperator.LeftOuter : JoinOperator.Inner);
            link.EntityAlias = (string)element.Attribute("alias") ?? link.LinkToEntityName;
            link.Columns = ReadColumns(element, link.EntityAlias);
            foreach (var order in element.Elements("order"))
                link.Orders.Add(new OrderExpression((string)order.Attribute("attribute"), Flag(order, "descending") ? OrderType.Descending : OrderType.Ascending));
            foreach (var filter in element.Elements("filter"))
                if (link.LinkCriteria.Conditions.Count == 0 && link.LinkCriteria.Filters.Count == 0) link.LinkCriteria = ReadFilter(filter);
                else link.LinkCriteria.AddFilter(ReadFilter(filter));
            foreach (var nested in element.Elements("link-entity"))
                link.LinkEntities.Add(ReadLink(nested, link.LinkToEntityName));
            return link;
        }

        private static FilterExpression ReadFilter(XElement element)
        {
            var filter = new FilterExpression((string)element.Attribute("type") == "or" ? LogicalOperator.Or : LogicalOperator.And);
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName == "filter")
                    filter.AddFilter(ReadFilter(child));
                else if (child.Name.LocalName == "condition")
                {
                    string name = (string)child.Attribute("operator");
                    ConditionOperator op;
                    if (name == null || !Operators.TryGetValue(name, out op))
                        throw InMemoryOrganizationService.Fault(unchecked((int)0x8004111C), "The fetch operator '" + name + "' is not supported by the in-memory organization service.");
                    var values = child.Elements("value").Select(v => (object)v.Value).ToList();
                    if (child.Attribute("value") != null) values.Insert(0, (string)child.Attribute("value"));
                    var condition = new ConditionExpression((string)child.Attribute("attribute"), op, values.ToArray());
                    condition.EntityName = (string)child.Attribute("entityname");
                    filter.AddCondition(condition);
                }
            }
            return filter;
        }

        #region Running

        public EntityCollection Run(QueryEngine engine)
        {
            if (!Aggregate)
            {
                var result = engine.Run(Query);
                foreach (var column in Columns.Where(c => c.EntityAlias == null && c.Alias != c.Attribute))
                    foreach (var entity in result.Entities.Where(e => e.Contains(column.Attribute)))
                        entity[column.Alias] = new AliasedValue(Query.EntityName, column.Attribute, entity[column.Attribute]);
                return result;
            }
            var rows = engine.Select(Query);
            var groups = Columns.Where(c => c.GroupBy).ToList();
            var entities = new List<Entity>();
            foreach (var group in rows.GroupBy(r => string.Join("|", groups.Select(g => Convert.ToString(QueryEngine.Normalize(Value(r, g)), CultureInfo.InvariantCulture)))))
            {
                var entity = new Entity(Query.EntityName);
                foreach (var column in Columns)
                {
                    var values = group.Select(r => Value(r, column)).ToList();
                    object value = column.GroupBy ? values[0] : Compute(column, values);
                    if (value != null)
                        entity[column.Alias] = new AliasedValue(column.EntityAlias == null ? Query.EntityName : null, column.Attribute, value);
                }
                entities.Add(entity);
            }
            if (entities.Count == 0 && groups.Count == 0)
                entities.Add(new Entity(Query.EntityName));
            if (entities.Count == 1 && groups.Count == 0)
                foreach (var column in Columns.Where(c => c.Aggregate == "count" || c.Aggregate == "countcolumn"))
                    if (!entities[0].Contains(column.Alias)) entities[0][column.Alias] = new AliasedValue(Query.EntityName, column.Attribute, 0);
            foreach (var order in Query.Orders.Reverse().Where(o => Columns.Any(c => c.Alias == o.AttributeName)))
            {
                Func<Entity, object> key = e => e.Contains(order.AttributeName) ? e[order.AttributeName] : null;
                var comparer = Comparer<object>.Create(QueryEngine.CompareForOrder);
                entities = (order.OrderType == OrderType.Descending ? entities.OrderByDescending(key, comparer) : entities.OrderBy(key, comparer)).ToList();
            }
            return engine.Page(Query.EntityName, entities, Query.TopCount, Query.PageInfo);
        }

        private static object Value(QueryEngine.Row row, Column column)
        {
            Entity entity = column.EntityAlias == null ? row.Main : (row.Links.TryGetValue(column.EntityAlias, out var linked) ? linked : null);
            return entity == null ? null : QueryEngine.Get(entity, column.Attribute);
        }

        private static object Compute(Column column, List<object> values)
        {
            var present = values.Where(v => v != null).ToList();
            switch (column.Aggregate)
            {
                case "count": return values.Count;
                case "countcolumn": return present.Count;
                case "min": return present.OrderBy(v => v, Comparer<object>.Create(QueryEngine.CompareForOrder)).FirstOrDefault();
                case "max": return present.OrderBy(v => v, Comparer<object>.Create(QueryEngine.CompareForOrder)).LastOrDefault();
                case "sum":
                case "avg":
                    if (present.Count == 0) return null;
                    decimal sum = present.Sum(v => (decimal)QueryEngine.Normalize(v));
                    decimal result = column.Aggregate == "sum" ? sum : sum / present.Count;
                    if (present[0] is Money) return new Money(result);
                    if (present[0] is int && column.Aggregate == "sum") return (int)result;
                    return result;
            }
            throw InMemoryOrganizationService.Fault(unchecked((int)0x80040203), "The aggregate '" + column.Aggregate + "' is not supported by the in-memory organization service.");
        }

        #endregion

        #region Writing

        /// <summary>Fetch XML of a QueryExpression (QueryExpressionToFetchXmlRequest).</summary>
        public static string FromQuery(QueryExpression query)
        {
            var fetch = new XElement("fetch", new XAttribute("mapping", "logical"));
            if (query.Distinct) fetch.Add(new XAttribute("distinct", "true"));
            if (query.TopCount.HasValue) fetch.Add(new XAttribute("top", query.TopCount.Value));
            if (query.PageInfo != null && query.PageInfo.Count > 0)
            {
                fetch.Add(new XAttribute("count", query.PageInfo.Count));
                fetch.Add(new XAttribute("page", Math.Max(1, query.PageInfo.PageNumber)));
            }
            var entity = new XElement("entity", new XAttribute("name", query.EntityName));
            WriteColumns(entity, query.ColumnSet);
            foreach (var order in query.Orders)
                entity.Add(new XElement("order", new XAttribute("attribute", order.AttributeName), new XAttribute("descending", order.OrderType == OrderType.Descending ? "true" : "false")));
            WriteFilter(entity, query.Criteria);
            foreach (var link in query.LinkEntities)
                entity.Add(WriteLink(link));
            fetch.Add(entity);
            return fetch.ToString(SaveOptions.DisableFormatting);
        }

        private static void WriteColumns(XElement element, ColumnSet columns)
        {
            if (columns == null) return;
            if (columns.AllColumns) element.Add(new XElement("all-attributes"));
            else foreach (var column in columns.Columns) element.Add(new XElement("attribute", new XAttribute("name", column)));
        }

        private static XElement WriteLink(LinkEntity link)
        {
            var element = new XElement("link-entity", new XAttribute("name", link.LinkToEntityName), new XAttribute("from", link.LinkToAttributeName),
                new XAttribute("to", link.LinkFromAttributeName), new XAttribute("link-type", link.JoinOperator == JoinOperator.Inner ? "inner" : "outer"));
            if (link.EntityAlias != null) element.Add(new XAttribute("alias", link.EntityAlias));
            WriteColumns(element, link.Columns);
            foreach (var order in link.Orders)
                element.Add(new XElement("order", new XAttribute("attribute", order.AttributeName), new XAttribute("descending", order.OrderType == OrderType.Descending ? "true" : "false")));
            WriteFilter(element, link.LinkCriteria);
            foreach (var nested in link.LinkEntities) element.Add(WriteLink(nested));
            return element;
        }

        private static void WriteFilter(XElement parent, FilterExpression filter)
        {
            if (filter == null || (filter.Conditions.Count == 0 && filter.Filters.Count == 0)) return;
            var element = new XElement("filter", new XAttribute("type", filter.FilterOperator == LogicalOperator.Or ? "or" : "and"));
            foreach (var condition in filter.Conditions)
            {
                var name = Operators.Where(o => o.Value == condition.Operator).Select(o => o.Key).FirstOrDefault();
                if (name == null)
                    throw InMemoryOrganizationService.Fault(unchecked((int)0x8004111C), "The condition operator " + condition.Operator + " is not supported by the in-memory organization service.");
                var written = new XElement("condition", new XAttribute("attribute", condition.AttributeName), new XAttribute("operator", name));
                if (condition.EntityName != null) written.Add(new XAttribute("entityname", condition.EntityName));
                var values = condition.Values.Cast<object>().ToList();
                if (values.Count == 1 && condition.Operator != ConditionOperator.In && condition.Operator != ConditionOperator.NotIn)
                    written.Add(new XAttribute("value", Text(values[0])));
                else foreach (var value in values) written.Add(new XElement("value", Text(value)));
                element.Add(written);
            }
            foreach (var nested in filter.Filters) WriteFilter(element, nested);
            parent.Add(element);
        }

        internal static string Text(object value)
        {
            switch (value)
            {
                case null: return "";
                case Guid id: return id.ToString("B").ToUpperInvariant();
                case EntityReference reference: return reference.Id.ToString("B").ToUpperInvariant();
                case OptionSetValue option: return option.Value.ToString(CultureInfo.InvariantCulture);
                case Money money: return money.Value.ToString(CultureInfo.InvariantCulture);
                case bool flag: return flag ? "1" : "0";
                case DateTime date: return date.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture);
                case AliasedValue aliased: return Text(aliased.Value);
                case Enum named: return Convert.ToInt32(named, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The resultset XML that ExecuteFetch answers.</summary>
        public static string ResultSet(EntityCollection result, Func<string, int?> typeCode)
        {
            var text = new StringBuilder();
            text.Append("<resultset morerecords=\"").Append(result.MoreRecords ? "1" : "0").Append('"');
            if (result.PagingCookie != null) text.Append(" paging-cookie=\"").Append(SecurityElement.Escape(result.PagingCookie)).Append('"');
            text.Append('>');
            foreach (var entity in result.Entities)
            {
                text.Append("<result>");
                foreach (var attribute in entity.Attributes)
                {
                    object value = attribute.Value is AliasedValue aliased ? aliased.Value : attribute.Value;
                    text.Append('<').Append(attribute.Key);
                    if (value is EntityReference reference)
                    {
                        if (reference.Name != null) text.Append(" name=\"").Append(SecurityElement.Escape(reference.Name)).Append('"');
                        int? code = typeCode(reference.LogicalName);
                        if (code.HasValue) text.Append(" type=\"").Append(code.Value).Append('"');
                    }
                    string formatted;
                    if (entity.FormattedValues.TryGetValue(attribute.Key, out formatted) && !(value is EntityReference))
                        text.Append(" name=\"").Append(SecurityElement.Escape(formatted)).Append('"');
                    text.Append('>').Append(SecurityElement.Escape(Text(value))).Append("</").Append(attribute.Key).Append('>');
                }
                text.Append("</result>");
            }
            return text.Append("</resultset>").ToString();
        }

        #endregion
    }
}
