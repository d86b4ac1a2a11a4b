// Stand-in, not the real library: Microsoft.Xrm.Tooling.Connector is not served on NuGet and there is
// no CRM server here. CrmServiceClient keeps the members the suite calls and connects to the in-memory
// organization service (InMemoryOrganizationService) kept in the data file that its connection string
// names: "DataFile=/path/crm.json", or a Url (ServiceUri, Server) that is a file: URI or a plain path,
// e.g. "AuthType=Office365;Url=file:///path/crm.json;Username=user@org;Password=x".
// Username picks the systemuser (domainname) that WhoAmI answers. Passwords are not checked.
using System;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel.Description;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.WebServiceClient;

namespace Microsoft.Xrm.Tooling.Connector
{
    public class CrmServiceClient : IOrganizationService, IDisposable
    {
        private readonly InMemoryOrganizationService _store;
        private readonly StoreWebProxyClient _webClient;

        public CrmServiceClient(string crmConnectionString)
        {
            try
            {
                var settings = new DbConnectionStringBuilder { ConnectionString = crmConnectionString ?? "" };
                string path = DataFilePath(Value(settings, "DataFile") ?? Value(settings, "Url") ?? Value(settings, "ServiceUri") ?? Value(settings, "Server"));
                if (path == null)
                    throw new ArgumentException("The connection string names no data file (DataFile=... or a file Url).");
                if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(path))))
                    throw new DirectoryNotFoundException("The folder of the data file " + path + " does not exist.");
                _store = InMemoryOrganizationService.Connect(path, Value(settings, "Username") ?? Value(settings, "UserName") ?? Value(settings, "User ID"));
                CrmConnectOrgUriActual = new Uri(Path.GetFullPath(path));
                _webClient = new StoreWebProxyClient(CrmConnectOrgUriActual, _store);
                TraceControlSettings.Trace(TraceEventType.Information, "Connected to " + ConnectedOrgUniqueName + " as " + _store.UserId);
            }
            catch (Exception ex)
            {
                LastCrmException = ex;
                LastCrmError = ex.Message;
                TraceControlSettings.Trace(TraceEventType.Error, "Connection failed: " + ex.Message);
            }
        }

        private static string Value(DbConnectionStringBuilder settings, string key)
        {
            object value;
            return settings.TryGetValue(key, out value) && !string.IsNullOrWhiteSpace(value as string) ? (string)value : null;
        }

        /// <summary>The data file of a DataFile / Url value: a file: URI or a plain path; null for other URIs.</summary>
        private static string DataFilePath(string value)
        {
            if (value == null) return null;
            Uri uri;
            if (Uri.TryCreate(value, UriKind.Absolute, out uri))
            {
                if (!uri.IsFile) return null;
                value = uri.LocalPath;
            }
            // A Url may carry a service path after the file name (.../crm.json/XRMServices/2011/...).
            int end = value.IndexOf(".json", StringComparison.OrdinalIgnoreCase);
            return end > 0 ? value.Substring(0, end + ".json".Length) : value;
        }

        public bool IsReady { get { return _store != null; } }

        public string LastCrmError { get; private set; } = string.Empty;

        public Exception LastCrmException { get; private set; }

        public Uri CrmConnectOrgUriActual { get; private set; }

        public string ConnectedOrgFriendlyName { get { return _store?.Organization.GetAttributeValue<string>("name") ?? ConnectedOrgUniqueName; } }

        public string ConnectedOrgUniqueName
        {
            get { return _store == null ? null : _store.Organization.GetAttributeValue<string>("uniquename") ?? Path.GetFileNameWithoutExtension(CrmConnectOrgUriActual.LocalPath); }
        }

        public Guid ConnectedOrgId { get { return _store?.Organization.Id ?? Guid.Empty; } }

        public Version ConnectedOrgVersion { get { return _store == null ? null : new Version(_store.Data.Version); } }

        public EndpointCollection ConnectedOrgPublishedEndpoints
        {
            get
            {
                var endpoints = new EndpointCollection();
                if (_store != null)
                {
                    endpoints.Add(EndpointType.OrganizationService, CrmConnectOrgUriActual.AbsoluteUri);
                    endpoints.Add(EndpointType.OrganizationDataService, CrmConnectOrgUriActual.AbsoluteUri);
                    endpoints.Add(EndpointType.WebApplication, CrmConnectOrgUriActual.AbsoluteUri);
                }
                return endpoints;
            }
        }

        /// <summary>Null: the stand-in has no SOAP proxy, like a client connected through the web endpoint.</summary>
        public OrganizationServiceProxy OrganizationServiceProxy { get { return null; } }

        public OrganizationWebProxyClient OrganizationWebProxyClient { get { return _webClient; } }

        public Guid GetMyCrmUserId()
        {
            return Store.UserId;
        }

        private InMemoryOrganizationService Store
        {
            get
            {
                if (_store == null)
                    throw new InvalidOperationException("The client is not connected: " + LastCrmError);
                return _store;
            }
        }

        /// <summary>Lists the organization kept in the data file that the discovery URI names (a file: URI).</summary>
        public static OrganizationDetailCollection DiscoverOrganizations(Uri discoveryServiceUri, Uri homeRealmUri, NetworkCredential networkCredential)
        {
            return Discover(discoveryServiceUri, networkCredential?.UserName);
        }

        public static OrganizationDetailCollection DiscoverOrganizations(Uri discoveryServiceUri, Uri homeRealmUri, ClientCredentials clientCredentials, ClientCredentials deviceCredentials)
        {
            return Discover(discoveryServiceUri, clientCredentials?.UserName?.UserName);
        }

        private static OrganizationDetailCollection Discover(Uri discoveryServiceUri, string userName)
        {
            if (!discoveryServiceUri.IsFile)
                throw new WebException("The discovery service " + discoveryServiceUri + " cannot be reached.", WebExceptionStatus.NameResolutionFailure);
            var client = new CrmServiceClient("DataFile=" + discoveryServiceUri.LocalPath + ";Username=" + userName);
            if (!client.IsReady)
                throw new WebException(client.LastCrmError, client.LastCrmException, WebExceptionStatus.ConnectFailure, null);
            var detail = new OrganizationDetail
            {
                OrganizationId = client.ConnectedOrgId,
                FriendlyName = client.ConnectedOrgFriendlyName,
                UniqueName = client.ConnectedOrgUniqueName,
                UrlName = client.ConnectedOrgUniqueName,
                OrganizationVersion = client.ConnectedOrgVersion.ToString(),
                State = OrganizationState.Enabled,
            };
            detail.Endpoints.AddRange(client.ConnectedOrgPublishedEndpoints);
            var organizations = new OrganizationDetailCollection();
            organizations.Add(detail);
            return organizations;
        }

        #region IOrganizationService

        public Guid Create(Entity entity) { return Store.Create(entity); }

        public Entity Retrieve(string entityName, Guid id, ColumnSet columnSet) { return ProxyTypes.Typed(Store.Retrieve(entityName, id, columnSet)); }

        public void Update(Entity entity) { Store.Update(entity); }

        public void Delete(string entityName, Guid id) { Store.Delete(entityName, id); }

        public OrganizationResponse Execute(OrganizationRequest request) { return ProxyTypes.Typed(Store.Execute(request)); }

        public void Associate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities)
        {
            Store.Associate(entityName, entityId, relationship, relatedEntities);
        }

        public void Disassociate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities)
        {
            Store.Disassociate(entityName, entityId, relationship, relatedEntities);
        }

        public EntityCollection RetrieveMultiple(QueryBase query) { return ProxyTypes.Typed(Store.RetrieveMultiple(query)); }

        #endregion

        public void Dispose()
        {
            _webClient?.Dispose();
        }
    }

    /// <summary>The web client the tooling client hands out: every call goes to the in-memory store
    /// instead of a WCF channel, acting for CallerId when it is set.</summary>
    internal sealed class StoreWebProxyClient : OrganizationWebProxyClient
    {
        private readonly InMemoryOrganizationService _store;

        public StoreWebProxyClient(Uri serviceUri, InMemoryOrganizationService store) : base(serviceUri, false)
        {
            _store = store;
        }

        /// <summary>The store acting for the CallerId user when one is set.</summary>
        private InMemoryOrganizationService Store { get { return _store.As(CallerId); } }

        protected override Guid CreateCore(Entity entity) { return Store.Create(entity); }

        protected override Entity RetrieveCore(string entityName, Guid id, ColumnSet columnSet) { return ProxyTypes.Typed(Store.Retrieve(entityName, id, columnSet)); }

        protected override void UpdateCore(Entity entity) { Store.Update(entity); }

        protected override void DeleteCore(string entityName, Guid id) { Store.Delete(entityName, id); }

        protected override OrganizationResponse ExecuteCore(OrganizationRequest request) { return ProxyTypes.Typed(Store.Execute(request)); }

        protected override void AssociateCore(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities)
        {
            Store.Associate(entityName, entityId, relationship, relatedEntities);
        }

        protected override void DisassociateCore(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities)
        {
            Store.Disassociate(entityName, entityId, relationship, relatedEntities);
        }

        protected override EntityCollection RetrieveMultipleCore(QueryBase query) { return ProxyTypes.Typed(Store.RetrieveMultiple(query)); }
    }

    /// <summary>Records come back as early-bound classes when a loaded assembly marked
    /// [assembly: ProxyTypesAssembly] holds a class for their logical name, else as Entity.</summary>
    internal static class ProxyTypes
    {
        private static readonly MethodInfo ToEntity = typeof(Entity).GetMethod("ToEntity");

        public static Entity Typed(Entity entity)
        {
            if (entity == null || entity.GetType() != typeof(Entity)) return entity;
            var type = TypeFor(entity.LogicalName);
            return type == null ? entity : (Entity)ToEntity.MakeGenericMethod(type).Invoke(entity, null);
        }

        public static EntityCollection Typed(EntityCollection collection)
        {
            for (int i = 0; collection != null && i < collection.Entities.Count; i++)
                collection.Entities[i] = Typed(collection.Entities[i]);
            return collection;
        }

        public static OrganizationResponse Typed(OrganizationResponse response)
        {
            foreach (var key in response.Results.Keys.ToList())
            {
                if (response.Results[key] is Entity entity) response.Results[key] = Typed(entity);
                else if (response.Results[key] is EntityCollection collection) Typed(collection);
            }
            return response;
        }

        private static Type TypeFor(string logicalName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.IsDefined(typeof(ProxyTypesAssemblyAttribute), false)))
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                var found = types.FirstOrDefault(t => IsProxyFor(t, logicalName));
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>A type that cannot be loaded here (its base or a field's type is missing under Mono) is no proxy type.</summary>
        private static bool IsProxyFor(Type type, string logicalName)
        {
            try
            {
                return typeof(Entity).IsAssignableFrom(type) && !type.IsAbstract
                    && type.GetCustomAttribute<EntityLogicalNameAttribute>()?.LogicalName == logicalName;
            }
            catch (Exception ex) when (ex is TypeLoadException || ex is ReflectionTypeLoadException || ex is FileNotFoundException)
            {
                return false;
            }
        }
    }

    /// <summary>Trace settings of the tooling client: the level and listeners its connection messages go to.</summary>
    public static class TraceControlSettings
    {
        private static readonly TraceSource Source = new TraceSource("Microsoft.Xrm.Tooling.Connector.CrmServiceClient", SourceLevels.Off);

        public static SourceLevels TraceLevel
        {
            get { return Source.Switch.Level; }
            set { Source.Switch.Level = value; }
        }

        public static void AddTraceListener(TraceListener listener)
        {
            Source.Listeners.Add(listener);
        }

        internal static void Trace(TraceEventType type, string message)
        {
            Source.TraceEvent(type, 0, message);
            Source.Flush();
        }
    }
}
