// Stand-in, not the real library: the CRM tooling connector (Microsoft.Xrm.Tooling.Connector) is not
// served on NuGet and there is no CRM server here. This file holds a small in-memory organization
// service whose records live in a JSON data file (see DataFile.cs), so that a run can be given input
// and its result read back. It does the work itself; nothing is answered from a fixed table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace Microsoft.Xrm.Tooling.Connector
{
    /// <summary>
    /// In-memory organization service over one data file, acting for one user. Every change is written
    /// back to the file. The data of a file is shared by every service on it inside a process, and the
    /// file is read again when another process (or a test) has rewritten it.
    /// </summary>
    public sealed partial class InMemoryOrganizationService : IOrganizationService
    {
        private static readonly Dictionary<string, DataFile> Open = new Dictionary<string, DataFile>(StringComparer.OrdinalIgnoreCase);

        internal readonly DataFile Data;

        /// <summary>The user (systemuser record) the service acts for: whom WhoAmI answers.</summary>
        public Guid UserId { get; private set; }

        internal object Sync { get { return Data; } }

        private InMemoryOrganizationService(DataFile data)
        {
            Data = data;
        }

        /// <summary>Opens the store kept in <paramref name="path"/> for the user <paramref name="userName"/>
        /// (a systemuser's domainname; the record is made when the store has none of that name).</summary>
        public static InMemoryOrganizationService Connect(string path, string userName)
        {
            path = System.IO.Path.GetFullPath(path);
            DataFile data;
            lock (Open)
            {
                if (!Open.TryGetValue(path, out data))
                    Open[path] = data = new DataFile(path);
            }
            var store = new InMemoryOrganizationService(data);
            lock (store.Sync)
            {
                store.Data.Refresh();
                store.UserId = store.EnsureUser(string.IsNullOrEmpty(userName) ? Environment.UserName : userName);
                return store;
            }
        }

        /// <summary>The same store acting for another user (impersonation through CallerId).</summary>
        internal InMemoryOrganizationService As(Guid userId)
        {
            if (userId == Guid.Empty || userId == UserId) return this;
            lock (Sync)
            {
                Data.Refresh();
                Find("systemuser", userId);
            }
            return new InMemoryOrganizationService(Data) { UserId = userId };
        }

        #region Organization, business unit and user rows

        internal Entity Organization
        {
            get
            {
                var org = Data.Rows("organization").Values.FirstOrDefault();
                if (org != null) return org;
                org = new Entity("organization", Guid.NewGuid());
                org["name"] = System.IO.Path.GetFileNameWithoutExtension(Data.Path);
                org["languagecode"] = 1033;
                return Insert(org);
            }
        }

        internal Entity RootBusinessUnit
        {
            get
            {
                var bu = Data.Rows("businessunit").Values.FirstOrDefault(b => b.GetAttributeValue<EntityReference>("parentbusinessunitid") == null);
                if (bu != null) return bu;
                bu = new Entity("businessunit", Guid.NewGuid());
                bu["name"] = Organization.GetAttributeValue<string>("name");
                bu["organizationid"] = Organization.ToEntityReference();
                return Insert(bu);
            }
        }

        private Guid EnsureUser(string userName)
        {
            int rows = Data.Tables.Values.Sum(t => t.Count);
            var user = Data.Rows("systemuser").Values.FirstOrDefault(u => string.Equals(u.GetAttributeValue<string>("domainname"), userName, StringComparison.OrdinalIgnoreCase));
            if (user == null)
            {
                user = new Entity("systemuser", Guid.NewGuid());
                user["domainname"] = userName;
                user["fullname"] = userName;
                user["businessunitid"] = RootBusinessUnit.ToEntityReference();
                user["isdisabled"] = false;
                Insert(user);
            }
            if (rows != Data.Tables.Values.Sum(t => t.Count) || !System.IO.File.Exists(Data.Path))
                Data.Save();
            return user.Id;
        }

        #endregion

        #region Faults

        internal static FaultException<OrganizationServiceFault> Fault(int code, string message)
        {
            var fault = new OrganizationServiceFault { ErrorCode = code, Message = message, Timestamp = DateTime.UtcNow };
            return new FaultException<OrganizationServiceFault>(fault, new FaultReason(message));
        }

        internal static FaultException<OrganizationServiceFault> NotFound(string entityName, Guid id)
        {
            return Fault(unchecked((int)0x80040217), string.Format("{0} With Id = {1} Does Not Exist", entityName, id));
        }

        #endregion

        #region IOrganizationService

        public Guid Create(Entity entity)
        {
            lock (Sync)
            {
                Data.Refresh();
                var row = Clone(entity);
                string idName = Data.PrimaryIdName(row.LogicalName);
                Guid id = row.Id != Guid.Empty ? row.Id : (row.GetAttributeValue<Guid?>(idName) ?? Guid.NewGuid());
                if (Data.Rows(row.LogicalName).ContainsKey(id))
                    throw Fault(unchecked((int)0x80040237), "Cannot insert duplicate key.");
                row.Id = id;
                DateTime now = DateTime.UtcNow;
                row["createdon"] = now;
                row["modifiedon"] = now;
                row["createdby"] = new EntityReference("systemuser", UserId);
                row["modifiedby"] = new EntityReference("systemuser", UserId);
                if (!row.Contains("statecode")) row["statecode"] = new OptionSetValue(0);
                if (!row.Contains("statuscode")) row["statuscode"] = new OptionSetValue(1);
                // As the server does, a plug-in step also names its plug-in type in plugintypeid.
                if (row.LogicalName == "sdkmessageprocessingstep" && row.GetAttributeValue<EntityReference>("eventhandler")?.LogicalName == "plugintype") row["plugintypeid"] = row["eventhandler"];
                Insert(row);
                Data.Save();
                return id;
            }
        }

        /// <summary>Puts a row into its table as it is (the primary id attribute is set from Id).</summary>
        internal Entity Insert(Entity row)
        {
            row[Data.PrimaryIdName(row.LogicalName)] = row.Id;
            Data.Table(row.LogicalName)[row.Id] = row;
            return row;
        }

        public Entity Retrieve(string entityName, Guid id, ColumnSet columnSet)
        {
            lock (Sync)
            {
                Data.Refresh();
                return Project(Find(entityName, id), columnSet);
            }
        }

        internal Entity Find(string entityName, Guid id)
        {
            Entity row;
            if (!Data.Rows(entityName).TryGetValue(id, out row))
                throw NotFound(entityName, id);
            return row;
        }

        public void Update(Entity entity)
        {
            lock (Sync)
            {
                Data.Refresh();
                Guid id = entity.Id != Guid.Empty ? entity.Id : entity.GetAttributeValue<Guid>(Data.PrimaryIdName(entity.LogicalName));
                var row = Find(entity.LogicalName, id);
                foreach (var attribute in entity.Attributes)
                    row[attribute.Key] = CloneValue(attribute.Value);
                row["modifiedon"] = DateTime.UtcNow;
                row["modifiedby"] = new EntityReference("systemuser", UserId);
                Data.Save();
            }
        }

        public void Delete(string entityName, Guid id)
        {
            lock (Sync)
            {
                Data.Refresh();
                Find(entityName, id);
                Data.Rows(entityName).Remove(id);
                Data.Save();
            }
        }

        public EntityCollection RetrieveMultiple(QueryBase query)
        {
            lock (Sync)
            {
                Data.Refresh();
                if (query is FetchExpression fetch)
                    return new QueryEngine(this).RunFetch(fetch.Query);
                if (query is QueryByAttribute byAttribute)
                    return new QueryEngine(this).Run(QueryEngine.FromQueryByAttribute(byAttribute));
                if (query is QueryExpression expression)
                    return new QueryEngine(this).Run(expression);
                throw Fault(unchecked((int)0x80040203), "Unsupported query type " + (query == null ? "null" : query.GetType().Name));
            }
        }

        /// <summary>N:N associations are kept as rows of an intersect table named after the relationship
        /// (its schema name without "_association"), holding the two record ids.</summary>
        public void Associate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities)
        {
            lock (Sync)
            {
                Data.Refresh();
                Find(entityName, entityId);
                var table = IntersectName(relationship);
                foreach (var related in relatedEntities)
                {
                    Find(related.LogicalName, related.Id);
                    string[] names = IntersectColumns(entityName, related.LogicalName);
                    bool exists = Data.Rows(table).Values.Any(r => Matches(r, names, entityId, related.Id));
                    if (exists)
                        throw Fault(unchecked((int)0x80040237), "Cannot insert duplicate key.");
                    var row = new Entity(table, Guid.NewGuid());
                    row[names[0]] = entityId;
                    row[names[1]] = related.Id;
                    Insert(row);
                }
                Data.Save();
            }
        }

        public void Disassociate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities)
        {
            lock (Sync)
            {
                Data.Refresh();
                var rows = Data.Rows(IntersectName(relationship));
                foreach (var related in relatedEntities)
                {
                    string[] names = IntersectColumns(entityName, related.LogicalName);
                    foreach (var row in rows.Values.Where(r => Matches(r, names, entityId, related.Id)).ToList())
                        rows.Remove(row.Id);
                }
                Data.Save();
            }
        }

        private static string IntersectName(Relationship relationship)
        {
            string name = relationship.SchemaName.ToLowerInvariant();
            return name.EndsWith("_association") ? name.Substring(0, name.Length - "_association".Length) : name;
        }

        private static string[] IntersectColumns(string first, string second)
        {
            return first == second ? new[] { first + "idone", second + "idtwo" } : new[] { first + "id", second + "id" };
        }

        private static bool Matches(Entity row, string[] names, Guid first, Guid second)
        {
            return row.GetAttributeValue<Guid>(names[0]) == first && row.GetAttributeValue<Guid>(names[1]) == second;
        }

        #endregion

        #region Copies

        /// <summary>Copy of a stored row with only the asked columns (the primary id always comes along).</summary>
        internal Entity Project(Entity row, ColumnSet columns)
        {
            var result = new Entity(row.LogicalName, row.Id);
            string idName = Data.PrimaryIdName(row.LogicalName);
            foreach (var attribute in row.Attributes)
            {
                if (columns == null || columns.AllColumns || columns.Columns.Contains(attribute.Key) || attribute.Key == idName)
                    result[attribute.Key] = Output(attribute.Value);
            }
            foreach (var formatted in FormattedValues(row))
            {
                if (result.Contains(formatted.Key)) result.FormattedValues[formatted.Key] = formatted.Value;
            }
            return result;
        }

        /// <summary>Formatted values the server adds: lookup names, option labels from the metadata, yes/no.</summary>
        internal IEnumerable<KeyValuePair<string, string>> FormattedValues(Entity row)
        {
            foreach (var attribute in row.Attributes)
            {
                if (attribute.Value is OptionSetValue option)
                {
                    string label = Data.OptionLabel(row.LogicalName, attribute.Key, option.Value);
                    if (label != null) yield return new KeyValuePair<string, string>(attribute.Key, label);
                }
                else if (attribute.Value is bool flag)
                    yield return new KeyValuePair<string, string>(attribute.Key, flag ? "Yes" : "No");
                else if (attribute.Value is EntityReference reference && (reference.Name ?? NameOf(reference)) != null)
                    yield return new KeyValuePair<string, string>(attribute.Key, reference.Name ?? NameOf(reference));
            }
        }

        /// <summary>A copy of a stored value as the server returns it: a lookup carries the current
        /// primary name of the record it points to.</summary>
        internal object Output(object value)
        {
            var copy = CloneValue(value);
            if (copy is EntityReference reference)
                reference.Name = NameOf(reference) ?? reference.Name;
            return copy;
        }

        private string NameOf(EntityReference reference)
        {
            Entity target;
            if (!Data.Rows(reference.LogicalName).TryGetValue(reference.Id, out target)) return null;
            string name = (string)Data.Hint(reference.LogicalName)?["primaryname"]
                ?? new[] { "name", "fullname", "subject", "title" }.FirstOrDefault(target.Contains);
            return name == null ? null : target.GetAttributeValue<object>(name) as string;
        }

        internal static Entity Clone(Entity entity)
        {
            var copy = new Entity(entity.LogicalName, entity.Id);
            foreach (var attribute in entity.Attributes)
                copy[attribute.Key] = CloneValue(attribute.Value);
            return copy;
        }

        internal static object CloneValue(object value)
        {
            switch (value)
            {
                case EntityReference reference:
                    return new EntityReference(reference.LogicalName, reference.Id) { Name = reference.Name };
                case OptionSetValue option:
                    return new OptionSetValue(option.Value);
                case Money money:
                    return new Money(money.Value);
                case OptionSetValueCollection options:
                    return new OptionSetValueCollection(options.Select(o => new OptionSetValue(o.Value)).ToList());
                case EntityCollection collection:
                    return new EntityCollection(collection.Entities.Select(Clone).ToList()) { EntityName = collection.EntityName };
                case Entity entity:
                    return Clone(entity);
                case byte[] bytes:
                    return bytes.Clone();
                case DateTime date:
                    return date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date;
                default:
                    return value;
            }
        }

        #endregion
    }
}
