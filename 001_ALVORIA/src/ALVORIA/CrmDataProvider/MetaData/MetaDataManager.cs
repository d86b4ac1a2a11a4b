/*
 * Keeps one shared cache of CRM metadata collections for the whole process and builds relative
 * record-open URLs from an embedded XML list. Callers reach it through Instance. Reads made with a
 * ManagedConnection go through the caching GetMetaDataReadAll, which keys a shared dictionary by
 * the connection's discovery web service URL followed by its organisation name, and builds a
 * collection only when that key is missing. Reads made with an IOrganizationService build a new
 * collection on every call and never touch the dictionary. LoadOnDemandRequired decides which
 * collection type gets built, and each public method opens a debugger scope that its finally block
 * closes.
 */
using System.Xml;
using Microsoft.Xrm.Sdk;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Reflection;
using System.Xml.Linq;

namespace ALVORIA.CrmDataProvider.MetaData
{
    /// <summary>
    /// Singleton: the constructor is private and only the Instance getter creates an object, so the
    /// cache, the URL list and the load-on-demand flag are shared by every caller in the process.
    /// </summary>
    public class MetaDataManager
    {
        #region singleton implementation

        // To protect id getter
        private static MetaDataManager instance = null;
        /// <summary>
        /// Guards only the creation of the single instance. Reads and writes of the cache
        /// dictionary lock on the dictionary itself.
        /// </summary>
        private static readonly object padlock = new Object();
        /// <summary>
        /// Filled on the first read of UrlList from the assembly's embedded resource, then reused
        /// for the life of the instance.
        /// </summary>
        private System.Xml.XmlDocument urlListDoc;
        /// <summary>
        /// When true, new collections are the load-on-demand RU12 type, otherwise the pre-RU12
        /// types. The flag is read only when a collection is built, so a cached collection keeps
        /// the type it was built with.
        /// </summary>
        private bool loadOnDemandRequired = false;

        static MetaDataManager()
        {
        }

        #region fields

        /// <summary>
        /// Cache of built collections, keyed by the discovery web service URL and the organisation
        /// name run together with no separator. Only the ManagedConnection read path adds entries,
        /// and each access to it locks on the dictionary itself.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, MetaDataCollection> _list = new System.Collections.Generic.Dictionary<string, MetaDataCollection>();

        #endregion fields

        #endregion singleton implementation



        private MetaDataManager()
        {
        }

        /// <summary>
        /// The null check and the creation both run under padlock, so two threads reading at once
        /// cannot each create an instance. Every read takes the lock, even after the instance
        /// exists.
        /// </summary>
        public static MetaDataManager Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new MetaDataManager();
                    }
                    return instance;
                }
            }
        }


        #region public methods

        /// <summary>
        /// Delegates to the caching GetMetaDataReadAll with a null local cache base folder, whereas
        /// the three-argument GetMetaDataReadAll passes the application installation path. Both
        /// store their result under the same key, so whichever call fills a key first decides the
        /// folder used for that cached collection.
        /// </summary>
        [MethodName("GetMetaData")]
        public MetaDataCollection GetMetaData(
            ManagedConnection inConnection,
            bool inTryRetrieveFromSettingsCache = false,
            bool inDoNotUpdate = false,
            Guid? inPluginGuid = null)
        {
            IDebugger memberDebugger = null;
            // A null or empty plugin id logs to the user debugger, and any other id selects that
            // plugin's debugger. Unlike the methods without a plugin id, the scope is started even
            // when debugging is inactive; only the Information and Stop calls check
            // DebuggingIsActive.
            if (inPluginGuid == null || inPluginGuid == System.Guid.Empty)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("GetMetaData(ManagedConnection)", null);
            }
            else
            {
                memberDebugger = Debugger.PluginDebugger(inPluginGuid.Value).StartMemberDebugging("GetMetaData(ManagedConnection)", null);
            }
            try
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inConnectionCrmVersion"); }
                return GetMetaDataReadAll(inConnection, null, inTryRetrieveFromSettingsCache, inDoNotUpdate);
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }
        /// <summary>
        /// No cache is consulted here. Each call ends in the private GetMetaData for
        /// IOrganizationService and builds a new collection for the given product, with a null
        /// local cache base folder.
        /// </summary>
        [MethodName("GetMetaData")]
        public MetaDataCollection GetMetaData(
            IOrganizationService inConnection,
            ALVORIA.CrmDataProvider.Titan.Settings.eProduct inProduct,
            bool inTryRetrieveFromSettingsCache = false,
            bool inDoNotUpdate = false,
            Guid? inPluginGuid = null)
        {
            IDebugger memberDebugger = null;
            if (inPluginGuid == null || inPluginGuid == System.Guid.Empty)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("GetMetaData(IOrganizationService)", null);
            }
            else
            {
                memberDebugger = Debugger.PluginDebugger(inPluginGuid.Value).StartMemberDebugging("GetMetaData(IOrganizationService)", null);
            }
            try
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inConnectionCrmVersion"); }
                return GetMetaDataReadAll(inConnection, null, inProduct, inTryRetrieveFromSettingsCache, inDoNotUpdate, true, inPluginGuid);
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }

        /// <summary>
        /// On a cache hit the existing collection comes back unchanged, so the two flags take
        /// effect only when this call is the one that builds the collection.
        /// </summary>
        [MethodName("GetMetaDataReadAll")]
        public MetaDataCollection GetMetaDataReadAll(
            ManagedConnection inConnection,
            bool inTryRetrieveFromSettingsCache = false, bool inDoNotUpdate = false)
        {
            IDebugger memberDebugger = null;
            if (Debugger.DebuggingIsActive)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("GetMetaDataReadAll(ManagedConnection)", null);
            }
            try
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inConnectionCrmVersion"); }
                return GetMetaDataReadAll(inConnection, DPRegistryController.ApplicationInstallationPath, inTryRetrieveFromSettingsCache, inDoNotUpdate);
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }

        /// <summary>
        /// Removes any cached entry for the connection's key, then reads again so that a new
        /// collection is built and stored. The removal and the re-read lock separately. If another
        /// thread stores the key in between, the re-read returns that thread's collection.
        /// </summary>
        [MethodName("GetMetaDataForceReadAll")]
        public MetaDataCollection GetMetaDataForceReadAll(
            ManagedConnection inConnection,
            bool inTryRetrieveFromSettingsCache = false, bool inDoNotUpdate = false)
        {
            IDebugger memberDebugger = null;
            if (Debugger.DebuggingIsActive)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("GetMetaDataForceReadAll", null);
            }
            var cacheKey = string.Empty;
            try
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inConnectionCrmVersion"); }
                // Must be built exactly as in the caching GetMetaDataReadAll, or the removal
                // misses the entry and the stale collection is returned.
                cacheKey += inConnection.InitParameters.GetDiscoveryWebServiceUrl(false);
                cacheKey += inConnection.InitParameters.OrganisationName;
                lock (this._list)
                {
                    if (this._list.ContainsKey(cacheKey))
                    {
                        this._list.Remove(cacheKey);
                    }
                }
                return GetMetaDataReadAll(inConnection, DPRegistryController.ApplicationInstallationPath, inTryRetrieveFromSettingsCache, inDoNotUpdate);
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }

        #endregion public methods

        #region non public methods

        /// <summary>
        /// Builds a collection for a ManagedConnection, choosing its type by the flag. The flag is
        /// read through Instance, which is this same object because only Instance creates one. The
        /// RU12 type receives only the connection, so the folder and both flags matter only for the
        /// pre-RU12 type.
        /// </summary>
        private MetaDataCollection GetMetaData(
            ManagedConnection inConnection,
            string inLocalCacheBaseFolder,
            bool inTryRetrieveFromSettingsCache = false, bool inDoNotUpdate = false)
        {
            if (Instance.LoadOnDemandRequired)
            {
                return new MetaDataCollectionRU12(inConnection);
            }
            else
            {
                return new MetaDataCollectionPreRU12(inConnection, inLocalCacheBaseFolder, inTryRetrieveFromSettingsCache, inDoNotUpdate); ;
            }
        }
        /// <summary>
        /// Same choice for an IOrganizationService. The product goes to both types, while the
        /// folder and the two flags go only to the pre-RU12 plugin type.
        /// </summary>
        private MetaDataCollection GetMetaData(
            IOrganizationService inConnection,
            string inLocalCacheBaseFolder,
            ALVORIA.CrmDataProvider.Titan.Settings.eProduct inProduct,
            bool inTryRetrieveFromSettingsCache = false,
            bool inDoNotUpdate = false,
            Guid? inPluginGuid = null)
        {
            IDebugger memberDebugger = null;
            if (inPluginGuid == null || inPluginGuid == System.Guid.Empty)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("GetMetaData(IOrganizationService, string)", null);
            }
            else
            {
                memberDebugger = Debugger.PluginDebugger(inPluginGuid.Value).StartMemberDebugging("GetMetaData(IOrganizationService, string)", null);
            }
            try
            {
                if (Instance.LoadOnDemandRequired)
                {
                    if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("MetaDataManager.LoadOnDemandRequired"); }
                    return new MetaDataCollectionRU12(inConnection, inProduct);
                }
                else
                {
                    if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("MetaDataManager.LoadOnDemandRequired is off"); }
                    return new MetaDataCollectionPreRu12Plugins(inConnection, inLocalCacheBaseFolder, inTryRetrieveFromSettingsCache, inDoNotUpdate, inProduct);
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }

        /// <summary>
        /// Cache-aside read. The membership check, the build and the store each take the lock
        /// separately, so a slow build does not block other threads. As a result, two threads that
        /// miss the same key can both build a collection, and the later Add then fails on the
        /// duplicate.
        /// </summary>
        [MethodName("GetMetaDataReadAll")]
        public MetaDataCollection GetMetaDataReadAll(ManagedConnection inConnection,
                                                     string inLocalCacheBaseFolder,
                                                     bool inTryRetrieveFromSettingsCache = false,
                                                     bool inDoNotUpdate = false, bool doNotCache = false)
        {
            IDebugger memberDebugger = null;
            if (Debugger.DebuggingIsActive)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("GetMetaDataReadAll(ManagedConnection)", null);
            }
            var cacheKey = string.Empty;
            try
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inConnectionCrmVersion"); }
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inLocalCacheBaseFolder = " + inLocalCacheBaseFolder); }
                cacheKey += inConnection.InitParameters.GetDiscoveryWebServiceUrl(false);
                cacheKey += inConnection.InitParameters.OrganisationName;
                bool isCached;
                lock (this._list)
                {
                    isCached = this._list.ContainsKey(cacheKey);
                }
                // On a miss the collection is built outside any lock, using the folder and flags
                // of this call.
                if (!isCached)
                {
                    var metaDataCollection = this.GetMetaData(
                        inConnection,
                        inLocalCacheBaseFolder,
                        inTryRetrieveFromSettingsCache,
                        inDoNotUpdate);
                    // With doNotCache the new collection is returned without being stored, so the
                    // next call for the same key builds again.
                    if (doNotCache)
                    {
                        return metaDataCollection;
                    }
                    try
                    {
                        if (!doNotCache)
                        {
                            lock (this._list)
                            {
                                // Dictionary.Add throws when the key already exists. The empty
                                // catch below discards that error, so the entry stored first stays
                                // in the cache.
                                this._list.Add(cacheKey, metaDataCollection);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // hmmm... do not overwrite ... ok
                    }
                }
                MetaDataCollection returnValue;
                // Reading back from the dictionary, instead of returning the local collection,
                // hands a thread that lost the race the collection already stored.
                lock (this._list)
                {
                    returnValue = this._list[cacheKey];
                }
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("returnValue = " + returnValue); }
                return returnValue;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }


        /// <summary>
        /// Builds a new collection on every call through the private GetMetaData; nothing is read
        /// from or written to the cache, whatever doNotCache holds.
        /// </summary>
        [MethodName("GetMetaDataReadAll")]
        public MetaDataCollection GetMetaDataReadAll(IOrganizationService inConnection,
                                                     string inLocalCacheBaseFolder,
                                                     ALVORIA.CrmDataProvider.Titan.Settings.eProduct inProduct,
                                                     bool inTryRetrieveFromSettingsCache = false,
                                                     bool inDoNotUpdate = false, bool doNotCache = false,
                                                     Guid? inPluginGuid = null)
        {
            IDebugger memberDebugger = null;
            if (inPluginGuid == null || inPluginGuid == System.Guid.Empty)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("GetMetaDataReadAll(IOrganizationService)", null);
            }
            else
            {
                memberDebugger = Debugger.PluginDebugger(inPluginGuid.Value).StartMemberDebugging("GetMetaDataReadAll(IOrganizationService)", null);
            }
            try
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inConnectionCrmVersion"); }
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inLocalCacheBaseFolder = " + inLocalCacheBaseFolder); }

                return GetMetaData(inConnection, inLocalCacheBaseFolder, inProduct, inTryRetrieveFromSettingsCache, inDoNotUpdate, inPluginGuid);
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }

        /// <summary>
        /// Copies the cached values under the lock, then calls each collection's Verify outside it.
        /// That way a long verification does not block cache readers, and additions or removals
        /// during the loop cannot break the enumeration.
        /// </summary>
        [MethodName("Verify")]
        public void Verify()
        {
            IDebugger memberDebugger = null;
            if (Debugger.DebuggingIsActive)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("Verify", null);
            }
            try
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inConnectionCrmVersion"); }
                System.Collections.Generic.List<MetaDataCollection> collections;
                lock (this._list)
                {
                    collections = new System.Collections.Generic.List<MetaDataCollection>(this._list.Values);
                }
                foreach (var metaDataCollection in collections)
                {
                    metaDataCollection.Verify();
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }

        /// <summary>
        /// Loaded from the assembly's manifest resource on the first read and kept in urlListDoc
        /// for all later reads.
        /// </summary>
        internal XmlDocument UrlList
        {
            get
            {
                if (this.urlListDoc == null)
                {
                    this.urlListDoc = new XmlDocument();

                    var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("CrmDataProvider.MetaData.URLList-Default.xml");
                    this.urlListDoc.Load(stream);
                }

                return this.urlListDoc;
            }
        }

        /// <summary>
        /// Finds the node whose ObjectTypeCodes attribute matches the code's decimal text. A match
        /// yields an etn URL with that node's element name; no match falls back to the number
        /// itself. For example, an unmatched code 5 gives
        /// "main.aspx?etc=5&amp;pagetype=entityrecord".
        /// </summary>
        [MethodName("GetRelativeEntityOpenUrlFromUrlListOnly")]
        public string GetRelativeEntityOpenUrlFromUrlListOnly2011(int inEntityObjectTypeCode)
        {
            IDebugger memberDebugger = null;
            if (Debugger.DebuggingIsActive)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("GetRelativeEntityOpenUrlFromUrlListOnly", null);
            }
            try
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inEntityObjectTypeCode = " + inEntityObjectTypeCode.ToString()); }
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inConnectionCrmVersion"); }
                var xmlNode = XmlHelper.FindNodeByAttribute("ObjectTypeCodes", inEntityObjectTypeCode.ToString(), MetaDataManager.Instance.UrlList.ChildNodes, true);
                if (xmlNode == null)
                {
                    if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("Not found"); }
                    return "main.aspx?etc=" + inEntityObjectTypeCode + "&pagetype=entityrecord";
                }
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("returnValue = " + xmlNode.InnerText); }
                return "main.aspx?etn=" + xmlNode.Name + "&pagetype=entityrecord";
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }

        /// <summary>
        /// Finds the node by its name. Both branches return an etn URL: the matched node's name, or
        /// the input unchanged. For example, an unmatched "account" gives
        /// "main.aspx?etn=account&amp;pagetype=entityrecord".
        /// </summary>
        [MethodName("GetRelativeEntityOpenUrlFromUrlListOnly")]
        public string GetRelativeEntityOpenUrlFromUrlListOnly2011(string inEntitySchemaName)
        {
            IDebugger memberDebugger = null;
            if (Debugger.DebuggingIsActive)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("GetRelativeEntityOpenUrlFromUrlListOnly", null);
            }
            try
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inConnectionCrmVersion"); }
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inEntitySchemaName = " + inEntitySchemaName.ToString()); }
                var xmlNode = XmlHelper.FindNode(inEntitySchemaName, MetaDataManager.Instance.UrlList.ChildNodes);
                if (xmlNode == null)
                {
                    if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("Not found"); }
                    return "main.aspx?etn=" + inEntitySchemaName + "&pagetype=entityrecord";
                }
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("returnValue = " + xmlNode.InnerText); }
                return "main.aspx?etn=" + xmlNode.Name + "&pagetype=entityrecord";
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }

        /// <summary>
        /// Returns only a query fragment starting with "&amp;typename=", with no page or "?". A
        /// match uses the node's ObjectTypeCodes attribute value; otherwise the code itself is
        /// used, so an unmatched 5 gives "&amp;typename=5".
        /// </summary>
        [MethodName("GetRelativeEntityOpenUrlFromUrlListOnly")]
        private string GetRelativeEntityOpenUrlFromUrlListOnly2011ContentPage(int inEntityTypeCode)
        {
            IDebugger memberDebugger = null;
            if (Debugger.DebuggingIsActive)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("GetRelativeEntityOpenUrlFromUrlListOnly", null);
            }
            try
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inConnectionCrmVersion"); }
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inEntitySchemaName = " + inEntityTypeCode.ToString()); }
                var xmlNode = XmlHelper.FindNodeByAttribute("ObjectTypeCodes", inEntityTypeCode.ToString(), MetaDataManager.Instance.UrlList.ChildNodes, true);
                if (xmlNode != null)
                {
                    if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("Found Id"); }
                    return "&typename=" + xmlNode.Attributes["ObjectTypeCodes"].Value;
                }
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("returnValue = " + "&typename=" + inEntityTypeCode); }
                return "&typename=" + inEntityTypeCode;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }

        /// <summary>
        /// Appends the record id and newWindow=true to the schema-name URL. That base always
        /// contains "?", so the "&amp;id=" branch is taken, giving
        /// "main.aspx?etn=account&amp;pagetype=entityrecord&amp;id=&lt;guid&gt;&amp;newWindow=true"
        /// for an unmatched "account".
        /// </summary>
        [MethodName("GetRelativeEntityOpenUrlFromUrlListOnly")]
        public string GetRelativeEntityOpenUrlFromUrlListOnly2011(string inEntitySchemaName, Guid id)
        {
            IDebugger memberDebugger = null;
            if (Debugger.DebuggingIsActive)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("GetRelativeEntityOpenUrlFromUrlListOnly", null);
            }
            try
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inConnectionCrmVersion"); }
                var candidateUrl = GetRelativeEntityOpenUrlFromUrlListOnly2011(inEntitySchemaName);
                // The separator depends on whether a query string already exists: "&" to extend
                // it, "?" to start one.
                if (candidateUrl.IndexOf("?") > -1)
                {
                    candidateUrl += "&id=" + id.ToString() + "&newWindow=true";
                }
                else
                {
                    candidateUrl += "?id=" + id.ToString() + "&newWindow=true";
                }
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("returnValue = " + candidateUrl); }
                return candidateUrl;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }

        /// <summary>
        /// Same as the schema-name variant, but built on the type-code URL. Both of its branches
        /// contain "?", so the id is joined with "&amp;".
        /// </summary>
        [MethodName("GetRelativeEntityOpenUrlFromUrlListOnly")]
        public string GetRelativeEntityOpenUrlFromUrlListOnly2011(int inEntityObjectTypeCode, Guid id)
        {
            IDebugger memberDebugger = null;
            if (Debugger.DebuggingIsActive)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("GetRelativeEntityOpenUrlFromUrlListOnly", null);
            }
            try
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inConnectionCrmVersion"); }
                var candidateUrl = GetRelativeEntityOpenUrlFromUrlListOnly2011(inEntityObjectTypeCode);
                if (candidateUrl.IndexOf("?") > -1)
                {
                    candidateUrl += "&id=" + id.ToString() + "&newWindow=true";
                }
                else
                {
                    candidateUrl += "?id=" + id.ToString() + "&newWindow=true";
                }
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("returnValue = " + candidateUrl); }
                return candidateUrl;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }
        /// <summary>
        /// Changing this affects only collections built afterwards. To rebuild an entry under the
        /// new setting, use GetMetaDataForceReadAll or RemoveFromCache.
        /// </summary>
        public bool LoadOnDemandRequired { get => this.loadOnDemandRequired; set => this.loadOnDemandRequired = value; }

        /// <summary>
        /// Builds on the "&amp;typename=" fragment, which has no "?", so the "?id=" branch is
        /// taken. For example, an unmatched 5 gives
        /// "&amp;typename=5?id=&lt;guid&gt;&amp;newWindow=true". Any braces at either end of the id
        /// text are trimmed off.
        /// </summary>
        [MethodName("GetRelativeEntityOpenUrlFromUrlListOnly")]
        public string GetRelativeEntityOpenUrlFromUrlListOnly2011ContentPage(int inEntityObjectTypeCode, Guid id)
        {
            IDebugger memberDebugger = null;
            if (Debugger.DebuggingIsActive)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("GetRelativeEntityOpenUrlFromUrlListOnly", null);
            }
            try
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inConnectionCrmVersion"); }
                var candidateUrl = GetRelativeEntityOpenUrlFromUrlListOnly2011ContentPage(inEntityObjectTypeCode);
                if (candidateUrl.IndexOf("?") > -1)
                {
                    candidateUrl += "&id=" + id.ToString().Trim(new char[] { '{', '}' }) + "&newWindow=true";
                }
                else
                {
                    candidateUrl += "?id=" + id.ToString().Trim(new char[] { '{', '}' }) + "&newWindow=true";
                }
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("returnValue = " + candidateUrl); }
                return candidateUrl;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }

        /// <summary>
        /// The key must be the discovery URL and organisation name run together, as the caching
        /// read builds it. An unknown key is ignored. After a removal, the next ManagedConnection
        /// read for that key builds a new collection.
        /// </summary>
        [MethodName("RemoveFromCache")]
        public void RemoveFromCache(string cacheKey)
        {
            IDebugger memberDebugger = null;
            if (Debugger.DebuggingIsActive)
            {
                memberDebugger = Debugger.UserDebugger.StartMemberDebugging("RemoveFromCache", null);
            }
            try
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.Information("inConnectionCrmVersion"); }
                lock (this._list)
                {
                    if (this._list.ContainsKey(cacheKey))
                    {
                        this._list.Remove(cacheKey);
                    }
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive && memberDebugger != null) { memberDebugger.StopMemberDebugging(); }
            }
        }

        #endregion non public methods
    }

}
