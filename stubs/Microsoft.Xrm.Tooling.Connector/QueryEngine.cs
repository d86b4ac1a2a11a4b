// Stand-in, not the real library (the CRM tooling connector is not served on NuGet): runs
// QueryExpression / QueryByAttribute queries over the rows of the in-memory organization service:
// link-entities (inner and outer), and/or filters, the condition operators below, orders, distinct,
// top count and paging (count, page, paging cookie, more records, total record count).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace Microsoft.Xrm.Tooling.Connector
{
    internal sealed class QueryEngine
    {
        /// <summary>One result row: the main record and the records joined to it, by alias.</summary>
        internal sealed class Row
        {
            public Entity Main;
            public Dictionary<string, Entity> Links = new Dictionary<string, Entity>(StringComparer.OrdinalIgnoreCase);

            public Row With(string alias, string entityName, Entity linked)
            {
                var copy = new Row { Main = Main, Links = new Dictionary<string, Entity>(Links, StringComparer.OrdinalIgnoreCase) };
                copy.Links[alias] = linked;
                if (!copy.Links.ContainsKey(entityName)) copy.Links[entityName] = linked;
                return copy;
            }
        }

        private const int MaxPage = 5000;
        private readonly InMemoryOrganizationService _store;
        private readonly Dictionary<LinkEntity, string> _aliases = new Dictionary<LinkEntity, string>();

        public QueryEngine(InMemoryOrganizationService store)
        {
            _store = store;
        }

        public static QueryExpression FromQueryByAttribute(QueryByAttribute query)
        {
            if (query.Attributes.Count == 0 || query.Attributes.Count != query.Values.Count)
                throw InMemoryOrganizationService.Fault(unchecked((int)0x80040203), "QueryByAttribute needs as many values as attributes, and at least one.");
            var expression = new QueryExpression(query.EntityName) { ColumnSet = query.ColumnSet, PageInfo = query.PageInfo, TopCount = query.TopCount };
            for (int i = 0; i < query.Attributes.Count; i++)
                expression.Criteria.AddCondition(query.Attributes[i], ConditionOperator.Equal, query.Values[i]);
            expression.Orders.AddRange(query.Orders);
            return expression;
        }

        #region Selecting rows

        /// <summary>Joined, filtered and ordered rows of a query, before paging.</summary>
        public List<Row> Select(QueryExpression query)
        {
            var rows = _store.Data.Rows(query.EntityName).Values.Select(e => new Row { Main = e }).ToList();
            rows = Join(rows, r => r.Main, query.LinkEntities);
            rows = rows.Where(r => Matches(query.Criteria, r, r.Main)).ToList();
            var orders = query.Orders.Select(o => new KeyValuePair<Func<Row, object>, bool>(Key(null, o.AttributeName), o.OrderType == OrderType.Descending))
                .Concat(LinkOrders(query.LinkEntities)).ToList();
            if (orders.Count > 0)
                rows.Sort((a, b) =>
                {
                    foreach (var order in orders)
                    {
                        int result = CompareForOrder(order.Key(a), order.Key(b));
                        if (result != 0) return order.Value ? -result : result;
                    }
                    return 0;
                });
            return rows;
        }

        private IEnumerable<KeyValuePair<Func<Row, object>, bool>> LinkOrders(IEnumerable<LinkEntity> links)
        {
            foreach (var link in links)
            {
                foreach (var order in link.Orders)
                    yield return new KeyValuePair<Func<Row, object>, bool>(Key(Alias(link), order.AttributeName), order.OrderType == OrderType.Descending);
                foreach (var nested in LinkOrders(link.LinkEntities))
                    yield return nested;
            }
        }

        private static Func<Row, object> Key(string alias, string attribute)
        {
            return row =>
            {
                Entity entity = alias == null ? row.Main : (row.Links.TryGetValue(alias, out var linked) ? linked : null);
                return entity != null && entity.Contains(attribute) ? entity[attribute] : null;
            };
        }

        internal string Alias(LinkEntity link)
        {
            string alias;
            if (!_aliases.TryGetValue(link, out alias))
                _aliases[link] = alias = link.EntityAlias ?? link.LinkToEntityName + (_aliases.Count + 1).ToString(CultureInfo.InvariantCulture);
            return alias;
        }

        private List<Row> Join(List<Row> rows, Func<Row, Entity> source, IEnumerable<LinkEntity> links)
        {
            foreach (var link in links)
            {
                string alias = Alias(link);
                var targets = _store.Data.Rows(link.LinkToEntityName).Values;
                var joined = new List<Row>();
                foreach (var row in rows)
                {
                    Entity from = source(row);
                    object key = from == null ? null : Get(from, link.LinkFromAttributeName);
                    var matches = key == null ? new List<Row>() : targets
                        .Where(t => Compare(Get(t, link.LinkToAttributeName), key) == 0)
                        .Select(t => row.With(alias, link.LinkToEntityName, t))
                        .Where(r => Matches(link.LinkCriteria, r, r.Links[alias]))
                        .ToList();
                    if (matches.Count == 0 && link.JoinOperator != JoinOperator.Inner)
                        matches.Add(row.With(alias, link.LinkToEntityName, null));
                    joined.AddRange(matches);
                }
                rows = Join(joined, r => r.Links[alias], link.LinkEntities);
            }
            return rows;
        }

        #endregion

        #region Conditions

        private bool Matches(FilterExpression filter, Row row, Entity current)
        {
            if (filter == null) return true;
            var results = filter.Conditions.Select(c => Matches(c, row, current))
                .Concat(filter.Filters.Select(f => Matches(f, row, current)));
            return filter.FilterOperator == LogicalOperator.Or ? !results.Any() || results.Any(r => r) : results.All(r => r);
        }

        private bool Matches(ConditionExpression condition, Row row, Entity current)
        {
            Entity entity = current;
            if (!string.IsNullOrEmpty(condition.EntityName) && !row.Links.TryGetValue(condition.EntityName, out entity))
            {
                if (!string.Equals(condition.EntityName, row.Main.LogicalName, StringComparison.OrdinalIgnoreCase))
                    throw InMemoryOrganizationService.Fault(unchecked((int)0x80041103), "No link-entity with the alias " + condition.EntityName + " is in the query.");
                entity = row.Main;
            }
            object value = entity == null ? null : Get(entity, condition.AttributeName);
            var values = Flatten(condition.Values).ToList();
            // An option given by its name, as "Active" for statecode, is compared with the option's label.
            decimal number;
            if (value is OptionSetValue option && values.Count > 0 && values[0] is string name && !decimal.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                value = _store.Data.OptionLabel(entity.LogicalName, condition.AttributeName, option.Value) ?? value;
            if (values.Count == 0 && !NoValue.Contains(condition.Operator))
                throw InMemoryOrganizationService.Fault(unchecked((int)0x80040203), "The condition on " + condition.AttributeName + " (" + condition.Operator + ") needs a value.");
            switch (condition.Operator)
            {
                case ConditionOperator.Null: return value == null;
                case ConditionOperator.NotNull: return value != null;
                case ConditionOperator.Equal: return Compare(value, values[0]) == 0;
                case ConditionOperator.NotEqual: return value != null && Compare(value, values[0]) != 0;
                case ConditionOperator.In: return values.Any(v => Compare(value, v) == 0);
                case ConditionOperator.NotIn: return value != null && values.All(v => Compare(value, v) != 0);
                case ConditionOperator.GreaterThan: return Compare(value, values[0]) > 0;
                case ConditionOperator.GreaterEqual: return Compare(value, values[0]) >= 0;
                case ConditionOperator.LessThan: return Compare(value, values[0]) < 0;
                case ConditionOperator.LessEqual: return Compare(value, values[0]) <= 0;
                case ConditionOperator.Like: return value != null && Like(value, (string)values[0]);
                case ConditionOperator.NotLike: return value != null && !Like(value, (string)values[0]);
                case ConditionOperator.BeginsWith: return value != null && Like(value, values[0] + "%");
                case ConditionOperator.DoesNotBeginWith: return value != null && !Like(value, values[0] + "%");
                case ConditionOperator.EndsWith: return value != null && Like(value, "%" + values[0]);
                case ConditionOperator.DoesNotEndWith: return value != null && !Like(value, "%" + values[0]);
                case ConditionOperator.EqualUserId: return Compare(value, _store.UserId) == 0;
                case ConditionOperator.NotEqualUserId: return value != null && Compare(value, _store.UserId) != 0;
                case ConditionOperator.On: return value is DateTime onDay && onDay.Date == ToDate(values[0]).Date;
                case ConditionOperator.OnOrBefore: return value is DateTime before && before.Date <= ToDate(values[0]).Date;
                case ConditionOperator.OnOrAfter: return value is DateTime after && after.Date >= ToDate(values[0]).Date;
            }
            throw InMemoryOrganizationService.Fault(unchecked((int)0x8004111C), "The condition operator " + condition.Operator + " is not supported by the in-memory organization service.");
        }

        private static readonly ConditionOperator[] NoValue =
        {
            ConditionOperator.Null, ConditionOperator.NotNull, ConditionOperator.EqualUserId, ConditionOperator.NotEqualUserId,
        };

        private static DateTime ToDate(object value)
        {
            return value is DateTime date ? date : DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        private static IEnumerable<object> Flatten(IEnumerable values)
        {
            foreach (var value in values)
            {
                if (value is IEnumerable inner && !(value is string) && !(value is byte[]))
                    foreach (var item in Flatten(inner)) yield return item;
                else yield return value;
            }
        }

        /// <summary>SQL LIKE: % any text, _ one character, [..] a set; not case sensitive.</summary>
        private static bool Like(object value, string pattern)
        {
            string regex = "^" + Regex.Replace(pattern, @"\[[^\]]*\]|%|_|[^%_\[]+", m =>
                m.Value == "%" ? ".*" : m.Value == "_" ? "." : m.Value.StartsWith("[") ? m.Value : Regex.Escape(m.Value)) + "$";
            return Regex.IsMatch(Convert.ToString(Normalize(value), CultureInfo.InvariantCulture), regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        #endregion

        #region Values

        internal static object Get(Entity entity, string attribute)
        {
            object value;
            return entity.Attributes.TryGetValue(attribute, out value) ? value : null;
        }

        /// <summary>The plain value of an attribute: the id of a lookup, the number of an option or amount.</summary>
        internal static object Normalize(object value)
        {
            switch (value)
            {
                case AliasedValue aliased: return Normalize(aliased.Value);
                case EntityReference reference: return reference.Id;
                case OptionSetValue option: return (decimal)option.Value;
                case Money money: return money.Value;
                case DateTime date: return date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date;
                case Enum named: return Convert.ToDecimal(named, CultureInfo.InvariantCulture);
                case int _: case long _: case short _: case decimal _: case double _: case float _: case byte _:
                    return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>Compares a stored value with a condition value (which fetch XML gives as text);
        /// null when either is missing or they cannot be compared.</summary>
        internal static int? Compare(object stored, object given)
        {
            object a = Normalize(stored), b = Normalize(given);
            if (a == null || b == null) return null;
            string text = b as string;
            switch (a)
            {
                case Guid id:
                    Guid other;
                    if (b is Guid g) return id.CompareTo(g);
                    return text != null && Guid.TryParse(text, out other) ? id.CompareTo(other) : (int?)null;
                case decimal number:
                    decimal parsed;
                    if (b is decimal d) return number.CompareTo(d);
                    if (b is bool flag) return number.CompareTo(flag ? 1m : 0m);
                    return text != null && decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? number.CompareTo(parsed) : (int?)null;
                case bool yes:
                    if (b is bool other2) return yes.CompareTo(other2);
                    if (b is decimal n) return (yes ? 1m : 0m).CompareTo(n);
                    if (text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase)) return yes.CompareTo(true);
                    if (text == "0" || string.Equals(text, "false", StringComparison.OrdinalIgnoreCase)) return yes.CompareTo(false);
                    return null;
                case DateTime date:
                    DateTime when;
                    if (b is DateTime dt) return date.CompareTo(dt);
                    return text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out when) ? date.CompareTo(when) : (int?)null;
                case string s:
                    if (b is Guid gid) { Guid sid; return Guid.TryParse(s, out sid) ? sid.CompareTo(gid) : (int?)null; }
                    return string.Compare(s, Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
            }
            return a.Equals(b) ? 0 : (int?)null;
        }

        /// <summary>Order of two stored values: missing values first, then by value.</summary>
        internal static int CompareForOrder(object x, object y)
        {
            if (x == null || y == null) return (x == null ? 0 : 1) - (y == null ? 0 : 1);
            if (x is EntityReference rx && y is EntityReference ry)
                return string.Compare(rx.Name ?? rx.Id.ToString(), ry.Name ?? ry.Id.ToString(), StringComparison.OrdinalIgnoreCase);
            return Compare(x, y) ?? string.Compare(Convert.ToString(Normalize(x), CultureInfo.InvariantCulture), Convert.ToString(Normalize(y), CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Results

        public EntityCollection RunFetch(string fetchXml)
        {
            return FetchXml.Parse(fetchXml).Run(this);
        }

        public EntityCollection Run(QueryExpression query)
        {
            var rows = Select(query);
            var entities = rows.Select(r => ToEntity(query, r)).ToList();
            if (query.Distinct)
            {
                string idName = _store.Data.PrimaryIdName(query.EntityName);
                if (query.ColumnSet != null && !query.ColumnSet.AllColumns && !query.ColumnSet.Columns.Contains(idName))
                    foreach (var entity in entities) entity.Attributes.Remove(idName);
                entities = entities.GroupBy(Signature).Select(g => g.First()).ToList();
            }
            return Page(query.EntityName, entities, query.TopCount, query.PageInfo);
        }

        internal EntityCollection Page(string entityName, List<Entity> entities, int? topCount, PagingInfo paging)
        {
            var result = new EntityCollection { EntityName = entityName };
            int total = entities.Count;
            if (topCount.HasValue)
            {
                result.Entities.AddRange(entities.Take(topCount.Value));
                return result;
            }
            int count = paging != null && paging.Count > 0 ? paging.Count : MaxPage;
            int page = paging != null && paging.PageNumber > 1 ? paging.PageNumber : 1;
            var slice = entities.Skip((page - 1) * count).Take(count).ToList();
            result.Entities.AddRange(slice);
            result.MoreRecords = total > page * count;
            if (slice.Count > 0 && slice[0].Id != Guid.Empty)
                result.PagingCookie = string.Format("<cookie page=\"{0}\"><{1} last=\"{2:B}\" first=\"{3:B}\" /></cookie>",
                    page, _store.Data.PrimaryIdName(entityName), slice[slice.Count - 1].Id, slice[0].Id);
            if (paging != null && paging.ReturnTotalRecordCount)
                result.TotalRecordCount = total;
            return result;
        }

        private Entity ToEntity(QueryExpression query, Row row)
        {
            var entity = _store.Project(row.Main, query.ColumnSet);
            AddLinkColumns(entity, row, query.LinkEntities);
            return entity;
        }

        private void AddLinkColumns(Entity entity, Row row, IEnumerable<LinkEntity> links)
        {
            foreach (var link in links)
            {
                string alias = Alias(link);
                Entity linked = row.Links[alias];
                if (linked != null && link.Columns != null)
                {
                    var formatted = _store.FormattedValues(linked).ToDictionary(f => f.Key, f => f.Value);
                    foreach (var attribute in linked.Attributes)
                    {
                        if (!link.Columns.AllColumns && !link.Columns.Columns.Contains(attribute.Key)) continue;
                        string key = alias + "." + attribute.Key;
                        entity[key] = new AliasedValue(link.LinkToEntityName, attribute.Key, _store.Output(attribute.Value));
                        if (formatted.ContainsKey(attribute.Key)) entity.FormattedValues[key] = formatted[attribute.Key];
                    }
                }
                AddLinkColumns(entity, row, link.LinkEntities);
            }
        }

        private static string Signature(Entity entity)
        {
            return string.Join("|", entity.Attributes.OrderBy(a => a.Key, StringComparer.Ordinal)
                .Select(a => a.Key + "=" + Convert.ToString(Normalize(a.Value), CultureInfo.InvariantCulture)));
        }

        #endregion
    }
}
