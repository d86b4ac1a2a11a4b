// Stand-in, not the real library (the CRM tooling connector is not served on NuGet): metadata of the
// in-memory organization service, made from what the store holds: the entities and attributes of its
// records (types read from the values, lookup targets from the references) and the optional
// "metadata" section of the data file (object type code, primary id/name, display names, attribute
// types and option labels). Entity privileges come from the store's privilege rows (prv<Type><Schema>).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;
using Newtonsoft.Json.Linq;

namespace Microsoft.Xrm.Tooling.Connector
{
    public sealed partial class InMemoryOrganizationService
    {
        private static readonly string[] PrivilegeTypes = { "Create", "Read", "Write", "Delete", "Assign", "Share", "Append", "AppendTo" };

        internal int? ObjectTypeCode(string logicalName)
        {
            var code = Data.Hint(logicalName)?["objecttypecode"];
            if (code != null) return (int)code;
            if (!Data.Knows(logicalName)) return null;
            return 10000 + (int)(BitConverter.ToUInt32(Hash(logicalName), 0) % 50000);
        }

        private static byte[] Hash(string text)
        {
            using (var md5 = MD5.Create()) return md5.ComputeHash(Encoding.UTF8.GetBytes(text.ToLowerInvariant()));
        }

        private static void Set(object target, string property, object value)
        {
            target.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public).SetValue(target, value);
        }

        private static Label Label(string text)
        {
            var label = new LocalizedLabel(text, 1033);
            return new Label(label, new[] { label });
        }

        private void EnsureEntity(string logicalName)
        {
            if (!Data.Knows(logicalName))
                throw Fault(unchecked((int)0x80040217), "Could not find entity with the name " + logicalName + ".");
        }

        private string EntityNamed(Guid metadataId)
        {
            var name = Data.EntityNames.FirstOrDefault(n => new Guid(Hash("entity:" + n)) == metadataId);
            if (name == null) throw Fault(unchecked((int)0x80040217), "Could not find entity with the id " + metadataId + ".");
            return name;
        }

        internal EntityMetadata EntityMetadataFor(string logicalName, EntityFilters filters)
        {
            EnsureEntity(logicalName);
            var hint = Data.Hint(logicalName) ?? new JObject();
            string display = (string)hint["displayname"] ?? logicalName;
            var metadata = new EntityMetadata
            {
                LogicalName = logicalName,
                SchemaName = (string)hint["schemaname"] ?? logicalName,
                DisplayName = Label(display),
                DisplayCollectionName = Label((string)hint["displaycollectionname"] ?? display),
                MetadataId = new Guid(Hash("entity:" + logicalName)),
                IsActivity = Data.PrimaryIdName(logicalName) == "activityid",
                IsCustomizable = new BooleanManagedProperty(true),
            };
            Set(metadata, "ObjectTypeCode", ObjectTypeCode(logicalName));
            Set(metadata, "PrimaryIdAttribute", Data.PrimaryIdName(logicalName));
            Set(metadata, "PrimaryNameAttribute", PrimaryName(logicalName));
            Set(metadata, "IsCustomEntity", logicalName.Contains("_"));
            Set(metadata, "IsIntersect", (bool?)hint["isintersect"] ?? false);
            Set(metadata, "IsManaged", false);
            Set(metadata, "EntitySetName", (string)hint["entitysetname"] ?? logicalName + "s");
            var attributes = Attributes(logicalName);
            Set(metadata, "Attributes", (filters & EntityFilters.Attributes) != 0 ? attributes.ToArray() : null);
            Set(metadata, "Privileges", (filters & EntityFilters.Privileges) != 0 ? Privileges(metadata.SchemaName) : null);
            bool relations = (filters & EntityFilters.Relationships) != 0;
            Set(metadata, "ManyToOneRelationships", relations ? Lookups(logicalName).ToArray() : null);
            Set(metadata, "OneToManyRelationships", relations
                ? Data.EntityNames.SelectMany(Lookups).Where(r => r.ReferencedEntity == logicalName).ToArray() : null);
            Set(metadata, "ManyToManyRelationships", relations ? ManyToMany(logicalName).ToArray() : null);
            return metadata;
        }

        private string PrimaryName(string logicalName)
        {
            var given = (string)Data.Hint(logicalName)?["primaryname"];
            if (given != null) return given;
            var names = AttributeNames(logicalName);
            return new[] { "name", "fullname", "subject", "title" }.FirstOrDefault(names.Contains);
        }

        private HashSet<string> AttributeNames(string logicalName)
        {
            var names = new HashSet<string>(Data.Rows(logicalName).Values.SelectMany(r => r.Attributes.Keys));
            var hinted = Data.Hint(logicalName)?["attributes"] as JObject;
            if (hinted != null) names.UnionWith(hinted.Properties().Select(p => p.Name));
            names.Add(Data.PrimaryIdName(logicalName));
            return names;
        }

        private IEnumerable<OneToManyRelationshipMetadata> Lookups(string logicalName)
        {
            foreach (var lookup in Attributes(logicalName).OfType<LookupAttributeMetadata>())
                foreach (var target in lookup.Targets ?? new string[0])
                    yield return new OneToManyRelationshipMetadata
                    {
                        SchemaName = target + "_" + logicalName + "_" + lookup.LogicalName,
                        ReferencedEntity = target,
                        ReferencedAttribute = Data.PrimaryIdName(target),
                        ReferencingEntity = logicalName,
                        ReferencingAttribute = lookup.LogicalName,
                        MetadataId = new Guid(Hash("relationship:" + target + "." + logicalName + "." + lookup.LogicalName)),
                    };
        }

        private SecurityPrivilegeMetadata[] Privileges(string schemaName)
        {
            var result = new List<SecurityPrivilegeMetadata>();
            foreach (var row in Data.Rows("privilege").Values)
            {
                string name = row.GetAttributeValue<string>("name") ?? "";
                int type = Array.FindLastIndex(PrivilegeTypes, t => string.Equals(name, "prv" + t + schemaName, StringComparison.OrdinalIgnoreCase));
                if (type < 0) continue;
                var privilege = (SecurityPrivilegeMetadata)Activator.CreateInstance(typeof(SecurityPrivilegeMetadata), true);
                Set(privilege, "PrivilegeId", row.Id);
                Set(privilege, "Name", name);
                Set(privilege, "PrivilegeType", (PrivilegeType)(type + 1));
                foreach (var depth in new[] { "CanBeBasic", "CanBeLocal", "CanBeDeep", "CanBeGlobal" })
                    Set(privilege, depth, row.GetAttributeValue<bool?>(depth.ToLowerInvariant()) ?? true);
                result.Add(privilege);
            }
            return result.ToArray();
        }

        private List<AttributeMetadata> Attributes(string logicalName)
        {
            var hinted = Data.Hint(logicalName)?["attributes"] as JObject ?? new JObject();
            string idName = Data.PrimaryIdName(logicalName), primaryName = PrimaryName(logicalName);
            var result = new List<AttributeMetadata>();
            foreach (var name in AttributeNames(logicalName).OrderBy(n => n, StringComparer.Ordinal))
            {
                var values = Data.Rows(logicalName).Values.Select(r => QueryEngine.Get(r, name)).Where(v => v != null).ToList();
                var hint = hinted[name] as JObject ?? (hinted[name] != null ? new JObject { ["type"] = hinted[name] } : new JObject());
                string type = (string)hint["type"] ?? (name == idName ? "Uniqueidentifier" : TypeOf(name, values.FirstOrDefault()));
                var attribute = NewAttribute(type, values, hint);
                attribute.LogicalName = name;
                attribute.SchemaName = (string)hint["schemaname"] ?? name;
                attribute.DisplayName = Label((string)hint["displayname"] ?? name);
                attribute.MetadataId = new Guid(Hash("attribute:" + logicalName + "." + name));
                attribute.IsValidForCreate = true;
                attribute.IsValidForUpdate = name != idName;
                Set(attribute, "EntityLogicalName", logicalName);
                Set(attribute, "IsPrimaryId", name == idName);
                Set(attribute, "IsPrimaryName", name == primaryName);
                Set(attribute, "IsValidForRead", true);
                Set(attribute, "IsCustomAttribute", name.Contains("_"));
                result.Add(attribute);
            }
            return result;
        }

        private static string TypeOf(string name, object value)
        {
            switch (value)
            {
                case EntityReference _: return name == "ownerid" ? "Owner" : "Lookup";
                case OptionSetValue _: return name == "statecode" ? "State" : name == "statuscode" ? "Status" : "Picklist";
                case OptionSetValueCollection _: return "MultiSelectPicklist";
                case Money _: return "Money";
                case DateTime _: return "DateTime";
                case bool _: return "Boolean";
                case int _: return "Integer";
                case long _: return "BigInt";
                case decimal _: return "Decimal";
                case double _: return "Double";
                case Guid _: return "Uniqueidentifier";
                case EntityCollection _: return "PartyList";
                case byte[] _: return "Image";
            }
            return "String";
        }

        private AttributeMetadata NewAttribute(string type, List<object> values, JObject hint)
        {
            switch (type)
            {
                case "String":
                    int longest = values.OfType<string>().Select(s => s.Length).DefaultIfEmpty(0).Max();
                    return new StringAttributeMetadata { MaxLength = (int?)hint["maxlength"] ?? Math.Max(100, longest) };
                case "Memo": return new MemoAttributeMetadata { MaxLength = (int?)hint["maxlength"] ?? 2000 };
                case "Integer": return new IntegerAttributeMetadata();
                case "BigInt": return new BigIntAttributeMetadata();
                case "Decimal": return new DecimalAttributeMetadata();
                case "Double": return new DoubleAttributeMetadata();
                case "Money": return new MoneyAttributeMetadata();
                case "DateTime": return new DateTimeAttributeMetadata();
                case "Uniqueidentifier": return new UniqueIdentifierAttributeMetadata();
                case "Image": return new ImageAttributeMetadata();
                case "EntityName": return new EntityNameAttributeMetadata();
                case "Boolean":
                    return new BooleanAttributeMetadata(new BooleanOptionSetMetadata(new OptionMetadata(Label("Yes"), 1), new OptionMetadata(Label("No"), 0)));
                case "Lookup": case "Customer": case "Owner": case "PartyList":
                    var lookup = new LookupAttributeMetadata();
                    Set(lookup, "AttributeType", (AttributeTypeCode)Enum.Parse(typeof(AttributeTypeCode), type));
                    var targets = hint["targets"]?.Values<string>() ?? values.SelectMany(v => v is EntityCollection parties
                        ? parties.Entities.Select(e => e.GetAttributeValue<EntityReference>("partyid")).Where(r => r != null)
                        : new[] { (EntityReference)v }).Select(r => r.LogicalName);
                    lookup.Targets = targets.Distinct().OrderBy(t => t).ToArray();
                    return lookup;
                case "Picklist": return new PicklistAttributeMetadata { OptionSet = Options(values, hint) };
                case "State": return new StateAttributeMetadata { OptionSet = Options(values, hint) };
                case "Status": return new StatusAttributeMetadata { OptionSet = Options(values, hint) };
                case "MultiSelectPicklist": return new MultiSelectPicklistAttributeMetadata { OptionSet = Options(values, hint) };
            }
            throw Fault(unchecked((int)0x80040203), "Unknown attribute type '" + type + "' in the metadata of the data file.");
        }

        private static OptionSetMetadata Options(List<object> values, JObject hint)
        {
            var labels = new SortedDictionary<int, string>();
            foreach (var value in values.SelectMany(v => v is OptionSetValueCollection many ? many.Select(o => o.Value) : new[] { ((OptionSetValue)v).Value }))
                labels[value] = value.ToString(CultureInfo.InvariantCulture);
            foreach (var option in (hint["options"] as JObject ?? new JObject()).Properties())
                labels[int.Parse(option.Name, CultureInfo.InvariantCulture)] = (string)option.Value;
            var set = new OptionSetMetadata { IsGlobal = false, OptionSetType = OptionSetType.Picklist };
            foreach (var label in labels) set.Options.Add(new OptionMetadata(Label(label.Value), label.Key));
            return set;
        }

        internal AttributeMetadata AttributeMetadataFor(string logicalName, string attribute)
        {
            EnsureEntity(logicalName);
            var found = Attributes(logicalName).FirstOrDefault(a => a.LogicalName == attribute);
            if (found == null)
                throw Fault(unchecked((int)0x80040217), "Could not find attribute " + attribute + " of entity " + logicalName + ".");
            return found;
        }

        /// <summary>Changes with every entity, attribute or type the store gains or loses.</summary>
        private string MetadataTimestamp()
        {
            var text = new StringBuilder();
            foreach (var name in Data.EntityNames)
                foreach (var attribute in Attributes(name))
                    text.Append(name).Append('.').Append(attribute.LogicalName).Append(':').Append(attribute.AttributeType).Append(';');
            return BitConverter.ToUInt32(Hash(text.ToString()), 0).ToString(CultureInfo.InvariantCulture);
        }

        private OrganizationResponse RetrieveMetadataChanges(EntityQueryExpression query)
        {
            var result = new EntityMetadataCollection();
            foreach (var name in Data.EntityNames)
            {
                var entity = EntityMetadataFor(name, EntityFilters.All);
                if (query != null && !Matches(entity, query.Criteria)) continue;
                if (query?.AttributeQuery?.Criteria != null)
                    Set(entity, "Attributes", entity.Attributes.Where(a => Matches(a, query.AttributeQuery.Criteria)).ToArray());
                result.Add(entity);
            }
            return Response(new RetrieveMetadataChangesResponse(), "EntityMetadata", result, "ServerVersionStamp", MetadataTimestamp());
        }

        private static bool Matches(object metadata, MetadataFilterExpression filter)
        {
            if (filter == null) return true;
            var results = filter.Conditions.Select(c => Matches(metadata, c)).Concat(filter.Filters.Select(f => Matches(metadata, f)));
            return filter.FilterOperator == Microsoft.Xrm.Sdk.Query.LogicalOperator.Or ? !results.Any() || results.Any(r => r) : results.All(r => r);
        }

        private static bool Matches(object metadata, MetadataConditionExpression condition)
        {
            var property = metadata.GetType().GetProperty(condition.PropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
            if (property == null)
                throw Fault(unchecked((int)0x80040203), "Metadata has no property " + condition.PropertyName + ".");
            object value = property.GetValue(metadata);
            var given = condition.Value is IEnumerable many && !(condition.Value is string) ? many.Cast<object>().ToList() : new List<object> { condition.Value };
            Func<object, bool> equal = g => SameMetadataValue(value, g);
            switch (condition.ConditionOperator)
            {
                case MetadataConditionOperator.Equals: return equal(given[0]);
                case MetadataConditionOperator.NotEquals: return !equal(given[0]);
                case MetadataConditionOperator.In: return given.Any(equal);
                case MetadataConditionOperator.NotIn: return !given.Any(equal);
                case MetadataConditionOperator.GreaterThan: return value != null && QueryEngine.Compare(value, given[0]) > 0;
                case MetadataConditionOperator.LessThan: return value != null && QueryEngine.Compare(value, given[0]) < 0;
            }
            throw Fault(unchecked((int)0x80040203), "Metadata condition " + condition.ConditionOperator + " is not supported by the in-memory organization service.");
        }

        private static bool SameMetadataValue(object value, object given)
        {
            if (value == null || given == null) return value == given;
            if (value is Enum && !(given is Enum)) return Convert.ToInt32(value, CultureInfo.InvariantCulture) == Convert.ToInt32(given, CultureInfo.InvariantCulture);
            if (value is BooleanManagedProperty managed) value = managed.Value;
            return value.Equals(given) || string.Equals(Convert.ToString(value, CultureInfo.InvariantCulture), Convert.ToString(given, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }
    }
}
