// Stand-in, not the real library (the CRM tooling connector is not served on NuGet): the JSON data file
// behind the in-memory organization service. Format:
// {
//   "version": "9.0.0.0",                                   (optional, what RetrieveVersion answers)
//   "metadata": { "account": { "objecttypecode": 1, "primaryid": "accountid", "primaryname": "name",
//                              "displayname": "Account",
//                              "attributes": { "industrycode": { "type": "Picklist",
//                                                                "options": { "1": "Accounting" } },
//                                              "name": "String" } } },      (all optional)
//   "records": { "account": [ { "accountid": "<guid>", "name": "Contoso",
//                               "primarycontactid": { "$ref": "contact", "id": "<guid>", "name": "..." },
//                               "statecode": { "$option": 0 }, "revenue": { "$money": 10.5 },
//                               "createdon": { "$date": "2024-01-31T10:00:00Z" } } ] }
// }
// Plain JSON strings, whole numbers, other numbers and true/false are string, int (long when larger),
// double and bool; the primary id attribute is a plain guid string. Other types are objects with one
// "$" key: $ref (+ id, name), $option, $options [..], $money, $date, $guid, $decimal, $double, $long,
// $bytes (base64), $entities [records with "$entity": logical name].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xrm.Sdk;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Xrm.Tooling.Connector
{
    internal sealed class DataFile
    {
        public readonly string Path;
        public string Version = "9.0.0.0";
        public JObject Metadata = new JObject();
        public readonly Dictionary<string, Dictionary<Guid, Entity>> Tables =
            new Dictionary<string, Dictionary<Guid, Entity>>(StringComparer.OrdinalIgnoreCase);
        private DateTime _seenWrite;
        private long _seenLength = -1;

        public DataFile(string path)
        {
            Path = path;
        }

        public Dictionary<Guid, Entity> Table(string logicalName)
        {
            Dictionary<Guid, Entity> table;
            if (!Tables.TryGetValue(logicalName, out table))
                Tables[logicalName] = table = new Dictionary<Guid, Entity>();
            return table;
        }

        private static readonly Dictionary<Guid, Entity> NoRows = new Dictionary<Guid, Entity>();

        /// <summary>The rows of a table for reading; an unknown table is empty and stays unknown.</summary>
        public Dictionary<Guid, Entity> Rows(string logicalName)
        {
            Dictionary<Guid, Entity> table;
            return Tables.TryGetValue(logicalName, out table) ? table : NoRows;
        }

        /// <summary>True when the entity has records, an (empty) table in the file, or metadata.</summary>
        public bool Knows(string logicalName)
        {
            return Tables.ContainsKey(logicalName) || Metadata[logicalName] != null;
        }

        public IEnumerable<string> EntityNames
        {
            get { return Tables.Keys.Concat(Metadata.Properties().Select(p => p.Name)).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(n => n); }
        }

        public JObject Hint(string logicalName)
        {
            return Metadata[logicalName] as JObject;
        }

        public string PrimaryIdName(string logicalName)
        {
            return (string)Hint(logicalName)?["primaryid"] ?? (logicalName == "usersettings" ? "systemuserid" : logicalName + "id");
        }

        public string OptionLabel(string logicalName, string attribute, int value)
        {
            return (string)(Hint(logicalName)?["attributes"]?[attribute] as JObject)?["options"]?[value.ToString(CultureInfo.InvariantCulture)];
        }

        #region Reading and writing

        /// <summary>Reads the file again when it changed since it was last read or written.</summary>
        public void Refresh()
        {
            var info = new FileInfo(Path);
            if (!info.Exists)
            {
                if (_seenLength >= 0) { Tables.Clear(); Metadata = new JObject(); _seenLength = -1; }
                return;
            }
            if (info.LastWriteTimeUtc == _seenWrite && info.Length == _seenLength)
                return;
            JObject root;
            using (var reader = new JsonTextReader(File.OpenText(Path)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                root = JObject.Load(reader);
            Tables.Clear();
            Version = (string)root["version"] ?? "9.0.0.0";
            Metadata = root["metadata"] as JObject ?? new JObject();
            var records = root["records"] as JObject ?? new JObject();
            foreach (var table in records.Properties())
            {
                var rows = Table(table.Name);
                foreach (JObject record in table.Value.Children<JObject>())
                {
                    var entity = ReadRecord(table.Name, record);
                    rows[entity.Id] = entity;
                }
            }
            _seenWrite = info.LastWriteTimeUtc;
            _seenLength = info.Length;
        }

        public void Save()
        {
            var records = new JObject();
            foreach (var table in Tables.OrderBy(t => t.Key, StringComparer.Ordinal))
                records[table.Key] = new JArray(table.Value.Values.Select(WriteRecord));
            var root = new JObject { ["version"] = Version };
            if (Metadata.HasValues) root["metadata"] = Metadata;
            root["records"] = records;
            string temp = Path + ".tmp";
            File.WriteAllText(temp, root.ToString(Formatting.Indented));
            if (File.Exists(Path)) File.Delete(Path);
            File.Move(temp, Path);
            var info = new FileInfo(Path);
            _seenWrite = info.LastWriteTimeUtc;
            _seenLength = info.Length;
        }

        private Entity ReadRecord(string logicalName, JObject record)
        {
            string idName = PrimaryIdName(logicalName);
            var entity = new Entity(logicalName);
            foreach (var property in record.Properties())
            {
                if (property.Name == "$entity" || property.Name == "$id") continue;
                entity[property.Name] = property.Name == idName && property.Value.Type == JTokenType.String
                    ? Guid.Parse((string)property.Value)
                    : ReadValue(property.Value);
            }
            string id = (string)record["$id"];
            entity.Id = id != null ? Guid.Parse(id) : entity.GetAttributeValue<Guid?>(idName) ?? Guid.NewGuid();
            entity[idName] = entity.Id;
            return entity;
        }

        private JObject WriteRecord(Entity entity)
        {
            string idName = PrimaryIdName(entity.LogicalName);
            var record = new JObject();
            foreach (var attribute in entity.Attributes.OrderBy(a => a.Key == idName ? "" : a.Key, StringComparer.Ordinal))
                record[attribute.Key] = attribute.Key == idName && attribute.Value is Guid id ? new JValue(id.ToString()) : WriteValue(attribute.Value);
            return record;
        }

        private object ReadValue(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Null: return null;
                case JTokenType.String: return (string)token;
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.Float: return (double)token;
                case JTokenType.Integer:
                    long whole = (long)token;
                    return whole >= int.MinValue && whole <= int.MaxValue ? (object)(int)whole : whole;
            }
            var value = token as JObject;
            var key = value?.Properties().Select(p => p.Name).FirstOrDefault(n => n.StartsWith("$"));
            var inner = key == null ? null : value[key];
            switch (key)
            {
                case "$ref": return new EntityReference((string)inner, Guid.Parse((string)value["id"])) { Name = (string)value["name"] };
                case "$option": return new OptionSetValue((int)inner);
                case "$options": return new OptionSetValueCollection(inner.Select(o => new OptionSetValue((int)o)).ToList());
                case "$money": return new Money((decimal)inner);
                case "$decimal": return (decimal)inner;
                case "$double": return (double)inner;
                case "$long": return (long)inner;
                case "$guid": return Guid.Parse((string)inner);
                case "$bytes": return Convert.FromBase64String((string)inner);
                case "$date": return DateTime.Parse((string)inner, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                case "$entities":
                    return new EntityCollection(inner.Children<JObject>().Select(r => ReadRecord((string)r["$entity"], r)).ToList());
            }
            throw new InvalidDataException("Value not understood in " + Path + ": " + token.ToString(Formatting.None));
        }

        private JToken WriteValue(object value)
        {
            switch (value)
            {
                case null: return JValue.CreateNull();
                case string text: return new JValue(text);
                case bool flag: return new JValue(flag);
                case int number: return new JValue(number);
                case double real: return new JValue(real);
                case EntityReference reference:
                    var written = new JObject { ["$ref"] = reference.LogicalName, ["id"] = reference.Id.ToString() };
                    if (reference.Name != null) written["name"] = reference.Name;
                    return written;
                case OptionSetValue option: return new JObject { ["$option"] = option.Value };
                case OptionSetValueCollection options: return new JObject { ["$options"] = new JArray(options.Select(o => o.Value)) };
                case Money money: return new JObject { ["$money"] = money.Value };
                case decimal exact: return new JObject { ["$decimal"] = exact };
                case float single: return new JObject { ["$double"] = (double)single };
                case long big: return new JObject { ["$long"] = big };
                case Guid guid: return new JObject { ["$guid"] = guid.ToString() };
                case byte[] bytes: return new JObject { ["$bytes"] = Convert.ToBase64String(bytes) };
                case DateTime date: return new JObject { ["$date"] = date.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture) };
                case EntityCollection collection:
                    return new JObject
                    {
                        ["$entities"] = new JArray(collection.Entities.Select(e =>
                        {
                            var record = WriteRecord(e);
                            record.AddFirst(new JProperty("$entity", e.LogicalName));
                            return record;
                        }))
                    };
                case AliasedValue aliased: return WriteValue(aliased.Value);
            }
            return new JValue(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
