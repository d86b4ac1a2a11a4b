/*
 * Holds the CRM entity metadata catalog for one organization service and fills it lazily from the
 * server. The constructor fixes the target load level. Without a cache folder only the
 * entity-level catalog is wanted. With one, the target is the full catalog, guarded by a timestamp
 * check against a file in a per-service cache folder. LoadFromServer chooses between these paths,
 * and LoadMetaDataAndCatalogFromCrm and LoadEntityDetailsFromCrm fill four lookup maps: by logical
 * name and by type code, each with a customizable-only twin. The indexers and list properties
 * compare loadStatus, entityLoadStatus and desiredLoadStatus before delegating to the base, so a
 * read can trigger a server call. RefreshMetaData and Verify clear the maps and reload them when a
 * refresh is requested or the CRM timestamp changes.
 */
namespace ALVORIA.CrmDataProvider.MetaData
{
    using global::ALVORIA.CrmDataProvider.Titan.Settings;
    using global::ALVORIA.CrmDataProvider.PerfectCoding;

    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xrm.Sdk;
    using Microsoft.Xrm.Sdk.Messages;
    using Microsoft.Xrm.Sdk.Metadata;
    using System.IO;
    using System.Reflection;


    #endregion

    /// <summary>
    /// Each instance caches metadata for the service passed to its constructor; loadStatus,
    /// entityLoadStatus and desiredLoadStatus together decide when an accessor goes back to the
    /// server.
    /// </summary>
    [Serializable]
    public class MetaDataCollectionPreRu12Plugins : MetaDataCollectionBase
    {
        /// <summary>
        /// Load levels shared by the three status fields; the accessors compare them with != to
        /// decide whether a reload is needed.
        /// </summary>
        public enum eLoadStatus
        {
            /// <summary>
            /// Default value of loadStatus until a load runs, so it never equals desiredLoadStatus
            /// and the first list access loads.
            /// </summary>
            eNotLoaded,
            /// <summary>
            /// Set when the catalog was fetched with a filter other than EntityFilters.All, or
            /// after a single entity's details were merged in.
            /// </summary>
            ePartialLoaded,
            /// <summary>
            /// Set after an EntityFilters.All load or when LoadFromServer finishes its cache-folder
            /// path.
            /// </summary>
            eFullLoaded
        }

        /// <summary>
        /// Only a non-null cache folder triggers loading here. Without one, LocalCacheFolder stays
        /// null and the first accessor call loads the entity-level catalog instead.
        /// </summary>
        internal MetaDataCollectionPreRu12Plugins(IOrganizationService inService,
                                       string inCacheFolder, 
                                       bool inTryRetrieveFromSettingsCache,
                                       bool inDoNotUpdate,
                                       eProduct inProduct)
            : base(inService, inProduct)
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("MetaDataCollection.Constructor called");

            this.TryRetrieveFromSettingsCache = inTryRetrieveFromSettingsCache;
            this.DoNotUpdate = inDoNotUpdate;

            // A missing cache folder lowers the target to the entity-level catalog; with a folder
            // the full catalog is the target, and that pairing is what RefreshMetaData relies on.
            if (inCacheFolder == null)
                this.desiredLoadStatus = eLoadStatus.ePartialLoaded;
            else
                this.desiredLoadStatus = eLoadStatus.eFullLoaded;

            if (inCacheFolder == null)
                return;

            // Nests MetaData and the service's hash code under the given folder, e.g. cache
            // becomes cache/MetaData/<hash>, so services with different hash codes use separate
            // timestamp files.
            this.LocalCacheFolder = Path.Combine(inCacheFolder, "MetaData", inService.GetHashCode().ToString());

            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("LocalCacheFolder: " + this.LocalCacheFolder);

            // LocalCacheFolder must be assigned before this call, since LoadFromServer branches on
            // it being null.
            this.LoadFromServer();
        }

        /// <summary>
        /// Static, so timestamp checks from all instances in the process, including reading the
        /// timestamp file, run one at a time.
        /// </summary>
        static object myTimeStampLock = new object();

        /// <summary>
        /// Stays null when the constructor got no cache folder; LoadFromServer then loads only the
        /// entity-level catalog.
        /// </summary>
        public string LocalCacheFolder { get; private set; }
        /// <summary>
        /// When true, LoadFromServer skips the CRM timestamp comparison and Verify returns at once;
        /// RefreshMetaData forces it true while it reloads.
        /// </summary>
        public bool DoNotUpdate { get; set; }
        public bool TryRetrieveFromSettingsCache { get; set; } 

        /// <summary>
        /// Level of the last catalog load; the list properties compare it with desiredLoadStatus
        /// and the indexers with eFullLoaded.
        /// </summary>
        private eLoadStatus loadStatus;
        /// <summary>
        /// Target level fixed in the constructor: eFullLoaded only when a cache folder was given.
        /// </summary>
        private eLoadStatus desiredLoadStatus = eLoadStatus.ePartialLoaded;
        /// <summary>
        /// Tracks whether the maps hold the whole entity catalog; RefreshMetaData and Verify drop
        /// it to ePartialLoaded when they clear the maps, which makes the next list access reload.
        /// </summary>
        private eLoadStatus entityLoadStatus = eLoadStatus.ePartialLoaded;

        /// <summary>
        /// Returns true when the timestamp file is missing or its text differs from the CRM
        /// timestamp. The CRM value always comes back through CrmTimeStamp, even when the file
        /// matches.
        /// </summary>
        private static bool FileIsOutDated(string inLocalCacheFolder, 
                                           ConnectionAbstractor crmConnection, 
                                           out string CrmTimeStamp)
        {
            string result;

            lock(myTimeStampLock)
            { 
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("FileTimeIsOutDated called with cacheFolder: " + inLocalCacheFolder);

                // The server is queried before the file is checked, so every call costs one CRM
                // round trip while holding the lock.
                result = ReadCrmMetaDataTimeStamp(crmConnection);

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("CrmTimeStamp = " + result);

                CrmTimeStamp = result;

                if (File.Exists(Path.Combine(inLocalCacheFolder, metadataTimeStampFileNameFull)))
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("TimeStampFile exists");

                    StreamReader TimeStampReader;

                    TimeStampReader = File.OpenText(Path.Combine(inLocalCacheFolder, metadataTimeStampFileNameFull));

                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("TimeStampReader opened");

                    // ReadToEnd takes the whole file and the comparison below is an exact string
                    // match, so e.g. a trailing newline in the file counts as a change.
                    result = TimeStampReader.ReadToEnd();

                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("TimeStampReader has been read");

                    TimeStampReader.Close();

                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("LocalTimeStamp = " + result);

                   return CrmTimeStamp != result;
                }

                // No timestamp file counts as outdated, so the first check against a new cache
                // folder leads to a load from CRM.
                return true;
            }
        }

        /// <summary>
        /// Empty override: calling it on this collection writes nothing.
        /// </summary>
        public override void SaveToCrmCache()
        {
        }

        /// <summary>
        /// Chooses how to fill the maps. With no cache folder it loads the entity-level catalog.
        /// With a cache folder it creates the folder tree and, unless DoNotUpdate is set, compares
        /// timestamps before loading the full catalog. Called from the constructor,
        /// RefreshMetaData, Verify and the list properties.
        /// </summary>
        private void LoadFromServer()
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("LoadFromServer");
                ManagedConnection.Instance.DebugMsg("inDoNotUpdate=" + this.DoNotUpdate.ToString());
            }

            if (this.LocalCacheFolder == null)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("---no cache folder");

                // EntityFilters.Entity fetches entity-level data only, which is what a
                // desiredLoadStatus of ePartialLoaded asks for.
                this.LoadMetaDataAndCatalogFromCrm(EntityFilters.Entity);
                this.loadStatus = eLoadStatus.ePartialLoaded;
                this.entityLoadStatus = eLoadStatus.eFullLoaded;
                return;
            }

            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("---with cache folder");

            // Creates the folder before the existence check below, so a freshly configured folder
            // passes Directory.Exists.
            ALVORIA.CrmDataProvider.Helper.FileIO.CreateDirectoryTree(this.LocalCacheFolder);

            if (!string.IsNullOrEmpty(this.LocalCacheFolder))
            {
                if (LocalCacheFolder != null &&
                    Directory.Exists(this.LocalCacheFolder))
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("cache Folder not null");

                    string CrmTimeStamp = string.Empty;

                    bool isFileOutDated = false;

                    // With DoNotUpdate set no timestamp is read and isFileOutDated stays false, so
                    // control goes to the else branch.
                    if (this.DoNotUpdate == false)
                    {
                        isFileOutDated = FileIsOutDated(LocalCacheFolder, crmConnection, out CrmTimeStamp);
                    }

                    // An outdated or missing timestamp file leads to a full EntityFilters.All load
                    // when updates are allowed.
                    if (this.DoNotUpdate == false && isFileOutDated)
                    {
                        if (Debugger.DebuggingIsActive)
                            ManagedConnection.Instance.DebugMsg("going to load from crm");

                        this.LoadMetaDataFromCrm();
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive)
                            ManagedConnection.Instance.DebugMsg("going to load from local file");

                        EntityMetadata[] result = null;

                        if (result == null)
                        {
                            if (this.TryRetrieveFromSettingsCache == true)
                            {
                                if (result == null)
                                {
                                    LoadMetaDataFromCrm();
                                    return;
                                }
                            }
                            else
                            {
                                LoadMetaDataFromCrm();
                                return;
                            }
                        }

                        this.SetMetadata(result);
                    }

                    // Records the CRM timestamp that Verify later compares against; if DoNotUpdate
                    // skipped the check, CrmTimeStamp still holds its initial value.
                    this.MetaDataTimeStamp = CrmTimeStamp;

                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("MetaDataTimeStamp set to: " + this.MetaDataTimeStamp);
                }
            }

            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("cache folder for MetaDaTa does not exist!");

            // Every path reaching here leaves both statuses at eFullLoaded, so the list properties
            // stop calling LoadFromServer while desiredLoadStatus is eFullLoaded.
            this.loadStatus = eLoadStatus.eFullLoaded;
            this.entityLoadStatus = eLoadStatus.eFullLoaded;
        }

        /// <summary>
        /// Adds each entity to the name and type-code maps, keeping the first entry when a key
        /// repeats; entities without an ObjectTypeCode appear only in the name maps. Customizable
        /// entities also go to the customizable maps unless their logical name is in
        /// CustomizableButUseLessEntities.
        /// </summary>
        private void SetMetadata(EntityMetadata[] inMetaData)
        {
            foreach (EntityMetadata aEntityMetaData in inMetaData)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("aEntityMetaData.ObjectTypeCode = " + aEntityMetaData.ObjectTypeCode);

                if (aEntityMetaData.ObjectTypeCode.HasValue)
                {
                    if (!ByEntityTypeCode.ContainsKey(aEntityMetaData.ObjectTypeCode.Value))
                    {
                        this.ByEntityTypeCode.Add(aEntityMetaData.ObjectTypeCode.Value, aEntityMetaData);
                    }
                }

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("MyEntitiesByEntityTypeCode done");

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("aEntityMetaData.DisplayName = " + aEntityMetaData.DisplayName);

                if (!this.ByEntityNames.ContainsKey(aEntityMetaData.LogicalName))
                {
                    this.ByEntityNames.Add(aEntityMetaData.LogicalName, aEntityMetaData);
                }

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("MyEntitiesByEntityNames done LogicalName = " + aEntityMetaData.LogicalName);

                // IsCustomizable.Value is read without a null check, so each entry must carry that
                // property.
                if (aEntityMetaData.IsCustomizable.Value)
                {
                    // continue also skips the Customizeable debug message at the end of the loop
                    // for these entities.
                    if (CustomizableButUseLessEntities.Contains(aEntityMetaData.LogicalName))
                        continue;

                    if (aEntityMetaData.ObjectTypeCode.HasValue)
                    {
                        if (!this.byEntityTypeCodeCustomizeable.ContainsKey(aEntityMetaData.ObjectTypeCode.Value))
                        {
                            this.byEntityTypeCodeCustomizeable.Add(aEntityMetaData.ObjectTypeCode.Value, aEntityMetaData);
                        }
                    }

                    if (!this.byEntityNamesCustomizeable.ContainsKey(aEntityMetaData.LogicalName))
                    {
                        this.byEntityNamesCustomizeable.Add(aEntityMetaData.LogicalName, aEntityMetaData);
                    }
                }

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Customizeable=" + aEntityMetaData.IsCustomizable.Value.ToString());
            }
        }

        /// <summary>
        /// Clears all four maps and, when the full catalog is the target, deletes the timestamp
        /// file and reloads. With an entity-level target the maps stay empty, and entityLoadStatus
        /// ePartialLoaded makes the next list-property access reload. Exceptions are logged with
        /// their inner-exception chain and rethrown only when Debugger.ThrowOnException is set;
        /// otherwise the call returns with the maps as the failure left them.
        /// </summary>
        [MethodName("RefreshMetaData")]
        public override void RefreshMetaData(bool inTryRetrieveFromSettingsCache)
        {
            bool oldDoNotUpdate = false;
            IDebugger debugger = null;

            if (Debugger.DebuggingIsActive)
                debugger = Debugger.UserDebugger.StartMemberDebugging("MetaDataCollection.RefreshMetaData()");

            try
            {
                oldDoNotUpdate = this.DoNotUpdate;

                // DoNotUpdate is forced on for the duration of the reload and restored afterwards,
                // including when LoadFromServer throws.
                this.DoNotUpdate = true;

                this.TryRetrieveFromSettingsCache = inTryRetrieveFromSettingsCache;

                this.byEntityNames = null;
                this.byEntityTypeCode = null;
                this.byEntityNamesCustomizeable = null;
                this.byEntityTypeCodeCustomizeable = null;

                this.byEntityNames = new SortedDictionary<string, EntityMetadata>();
                this.byEntityTypeCode = new Dictionary<int, EntityMetadata>();
                this.byEntityTypeCodeCustomizeable = new Dictionary<int, EntityMetadata>();
                this.byEntityNamesCustomizeable = new SortedDictionary<string, EntityMetadata>();
                // ePartialLoaded here makes the list properties reload even when the load below is
                // skipped.
                this.entityLoadStatus = eLoadStatus.ePartialLoaded;

                // LocalCacheFolder is non-null in this branch, because the constructor sets
                // eFullLoaded only together with a cache folder.
                if (this.desiredLoadStatus == ALVORIA.CrmDataProvider.MetaData.MetaDataCollectionPreRu12Plugins.eLoadStatus.eFullLoaded)
                {
                    if (File.Exists(Path.Combine(this.LocalCacheFolder, metadataTimeStampFileNameFull)))
                    {
                        // Without the timestamp file, a later timestamp check reports the cache
                        // outdated.
                        File.Delete(Path.Combine(this.LocalCacheFolder, metadataTimeStampFileNameFull));
                    }

                    // DoNotUpdate is true at this point, so LoadFromServer skips the timestamp
                    // comparison.
                    this.LoadFromServer();
                }

                this.DoNotUpdate = oldDoNotUpdate;

                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("MetaDataCollection.RefreshMetaData ended successfully");
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);

                    Exception innerException = ex.InnerException;

                    // Walks the whole InnerException chain so each nested error is logged, not
                    // only the outermost one.
                    while (innerException != null)
                    {
                        debugger.InnerError(innerException);
                        innerException = innerException.InnerException;
                    }

                    debugger.LastException = ex;
                }
                
                // Rethrows with the original stack trace; the finally block still restores
                // DoNotUpdate.
                if (Debugger.ThrowOnException)
                    throw;

                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("MetaDataCollection.RefreshMetaData ended with an error");
            }
            finally
            {
                this.DoNotUpdate = oldDoNotUpdate;

                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Does nothing while DoNotUpdate is set. Otherwise it reads the CRM timestamp. When that
        /// differs from MetaDataTimeStamp and RaiseMetadataRefreshRequired returns true, it clears
        /// the maps and reloads them if the full catalog is the target.
        /// </summary>
        public override void Verify()
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("MetaDataCollection.Verify called");

            if (this.DoNotUpdate)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("MetaDataCollection.Verify DoNotUpdate");

                return;
            }

            string crmTimeStamp = ReadCrmMetaDataTimeStamp(this.crmConnection);

            if (crmTimeStamp != this.MetaDataTimeStamp)
            {
                if (RaiseMetadataRefreshRequired())
                {
                    this.byEntityNames = null;
                    this.byEntityTypeCode = null;
                    this.byEntityNamesCustomizeable = null;
                    this.byEntityTypeCodeCustomizeable = null;

                    this.byEntityNames = new SortedDictionary<string, EntityMetadata>();
                    this.byEntityTypeCode = new Dictionary<int, EntityMetadata>();
                    this.byEntityTypeCodeCustomizeable = new Dictionary<int, EntityMetadata>();
                    this.byEntityNamesCustomizeable = new SortedDictionary<string, EntityMetadata>();
                    this.entityLoadStatus = eLoadStatus.ePartialLoaded;

                    if (this.desiredLoadStatus == ALVORIA.CrmDataProvider.MetaData.MetaDataCollectionPreRu12Plugins.eLoadStatus.eFullLoaded)
                        this.LoadFromServer();
                }
            }

            // The new timestamp is stored even when the refresh was declined, e.g. stored T1,
            // server T2, refresh declined: the next Verify compares T2 with T2 and does nothing.
            this.MetaDataTimeStamp = crmTimeStamp;

            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("MetaDataTimeStamp now updated");
        }

        /// <summary>
        /// Full-catalog load; the EntityFilters.All filter is what sets both statuses to
        /// eFullLoaded.
        /// </summary>
        private void LoadMetaDataFromCrm()
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("LoadMetaDataFromCrm");

            this.LoadMetaDataAndCatalogFromCrm(EntityFilters.All);
        }

        /// <summary>
        /// Fetches every entity with one RetrieveAllEntitiesRequest and replaces all four maps with
        /// new ones, so entries merged earlier by LoadEntityDetailsFromCrm are dropped. Duplicate
        /// keys keep the first entity returned. A failing Execute throws out of this method before
        /// the maps are replaced.
        /// </summary>
        private void LoadMetaDataAndCatalogFromCrm(EntityFilters inFilter)
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("LoadMetaDataAndCatalogFromCrm with filter = " + inFilter.ToString());

            RetrieveAllEntitiesRequest request = new RetrieveAllEntitiesRequest();

            request.EntityFilters = inFilter;

            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("call request");

            RetrieveAllEntitiesResponse response = (RetrieveAllEntitiesResponse)this.crmConnection.Execute(request);

            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("request called");

            this.byEntityNames = new SortedDictionary<string, EntityMetadata>();
            this.byEntityTypeCode = new Dictionary<int, EntityMetadata>();
            this.byEntityTypeCodeCustomizeable = new Dictionary<int, EntityMetadata>();
            this.byEntityNamesCustomizeable = new SortedDictionary<string, EntityMetadata>();

            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("going through items");

            foreach (EntityMetadata _EntityData in response.EntityMetadata)
            {
                if (_EntityData.ObjectTypeCode.HasValue)
                {
                    if (!this.ByEntityTypeCode.ContainsKey(_EntityData.ObjectTypeCode.Value))
                        this.ByEntityTypeCode.Add(_EntityData.ObjectTypeCode.Value, _EntityData);
                }

                if (!this.ByEntityNames.ContainsKey(_EntityData.LogicalName))
                    this.ByEntityNames.Add(_EntityData.LogicalName, _EntityData);

                // Same rule as SetMetadata: customizable entities enter the customizable maps
                // unless listed in CustomizableButUseLessEntities.
                if (_EntityData.IsCustomizable.Value)
                {
                    if (!CustomizableButUseLessEntities.Contains(_EntityData.LogicalName))
                    {
                        if (_EntityData.ObjectTypeCode.HasValue)
                        {
                            if (!this.byEntityTypeCodeCustomizeable.ContainsKey(_EntityData.ObjectTypeCode.Value))
                                this.byEntityTypeCodeCustomizeable.Add(_EntityData.ObjectTypeCode.Value, _EntityData);
                        }

                        if (!this.byEntityNamesCustomizeable.ContainsKey(_EntityData.LogicalName))
                            this.byEntityNamesCustomizeable.Add(_EntityData.LogicalName, _EntityData);
                    }
                }
            }

            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("all items done");

            // EntityFilters is a flags enum, so any combination short of All, e.g. Entity |
            // Attributes, counts as a partial load.
            if (inFilter != EntityFilters.All)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("going to half status");

                this.loadStatus = eLoadStatus.ePartialLoaded;
                // The entity list is complete even with a narrow filter, so entityLoadStatus is
                // full while loadStatus stays partial.
                this.entityLoadStatus = eLoadStatus.eFullLoaded;
            }
            else
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("going to full status");

                this.loadStatus = eLoadStatus.eFullLoaded;
                this.entityLoadStatus = eLoadStatus.eFullLoaded;
            }
        }

        /// <summary>
        /// Fetches one entity by logical name and merges it into the maps, overwriting an existing
        /// entry, whereas the bulk loads keep the first. Failures never reach the caller, because
        /// the outer catch only logs.
        /// </summary>
        private void LoadEntityDetailsFromCrm(string inEntityName, EntityFilters inFilter)
        {
            try
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("LoadEntityDetailsFromCrm");

                RetrieveEntityRequest inRequest = new RetrieveEntityRequest();
                inRequest.EntityFilters = inFilter;
                inRequest.LogicalName = inEntityName;
                // With RetrieveAsIfPublished false the server returns published metadata, not
                // unpublished customizations.
                inRequest.RetrieveAsIfPublished = false;

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("going to call RetrieveEntityRequest");

                RetrieveEntityResponse outResponse = null;

                try
                {
                    RetrieveEntityResponse inResponse = (RetrieveEntityResponse)crmConnection.Execute(inRequest);
                    outResponse = inResponse;
                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("first try to get Details failed: " + ex.Message);

                    if (ex.InnerException != null)
                        if (Debugger.DebuggingIsActive)
                            ManagedConnection.Instance.DebugMsg("InnerException: " + ex.InnerException.Message);

                    // A single 500 ms pause before the second attempt.
                    int WaitTime = 500;

                    System.Threading.Thread.Sleep(WaitTime);

                    try
                    {
                        RetrieveEntityResponse inResponse = (RetrieveEntityResponse)crmConnection.Execute(inRequest);
                        outResponse = inResponse;
                    }
                    catch (Exception ex2)
                    {
                        if (Debugger.DebuggingIsActive)
                            ManagedConnection.Instance.DebugMsg("second try to get Details also failed: " + ex2.Message);

                        if (ex2.InnerException != null)
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("InnerException: " + ex2.InnerException.Message);

                        // reconnect facade
                        if (crmConnection.ManagedConnection != null)
                        {
                            try
                            {
                                // Looks up a public instance method named Connect on the
                                // communicator by reflection and, if found, calls it without
                                // arguments; errors from this reconnect are ignored, while a
                                // failing third Execute goes to the outer catch.
                                MethodInfo mm = crmConnection.ManagedConnection.CrmCommunicator.GetType().GetMethod("Connect", BindingFlags.Public | BindingFlags.Instance);
                                mm?.Invoke(crmConnection.ManagedConnection.CrmCommunicator, null);
                            }
                            catch
                            {

                            }

                            // and retry again
                            RetrieveEntityResponse inResponse = (RetrieveEntityResponse)crmConnection.Execute(inRequest);
                            outResponse = inResponse;
                        }
                    }
                }

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("RetrieveEntityRequest returned");

                // If ManagedConnection was null after two failed attempts, outResponse is still
                // null here and this read throws into the outer catch.
                Microsoft.Xrm.Sdk.Metadata.EntityMetadata aEntityData = outResponse.EntityMetadata;

                if (aEntityData != null)
                {
                    if (aEntityData.ObjectTypeCode.HasValue)
                    {
                        if (!this.ByEntityTypeCode.ContainsKey(aEntityData.ObjectTypeCode.Value))
                        {
                            this.ByEntityTypeCode.Add(aEntityData.ObjectTypeCode.Value, aEntityData);
                        }
                        else
                        {
                            // Replaces the existing entry so details fetched later win over the
                            // catalog entry.
                            this.ByEntityTypeCode[aEntityData.ObjectTypeCode.Value] = aEntityData;
                        }
                    }

                    if (!this.ByEntityNames.ContainsKey(aEntityData.LogicalName))
                    {
                        this.ByEntityNames.Add(aEntityData.LogicalName, aEntityData);
                    }
                    else
                    {
                        this.ByEntityNames[aEntityData.LogicalName] = aEntityData;
                    }

                    if (aEntityData.IsCustomizable.Value)
                    {
                        // Returning here skips the loadStatus update below, so loadStatus keeps
                        // its previous value for these entities.
                        if (CustomizableButUseLessEntities.Contains(aEntityData.LogicalName))
                            return;

                        if (aEntityData.ObjectTypeCode.HasValue)
                        {
                            if (!this.byEntityTypeCodeCustomizeable.ContainsKey(aEntityData.ObjectTypeCode.Value))
                            {
                                this.byEntityTypeCodeCustomizeable.Add(aEntityData.ObjectTypeCode.Value, aEntityData);
                            }
                            else
                            {
                                this.byEntityTypeCodeCustomizeable[aEntityData.ObjectTypeCode.Value] = aEntityData;
                            }
                        }

                        if (!this.byEntityNamesCustomizeable.ContainsKey(aEntityData.LogicalName))
                        {
                            this.byEntityNamesCustomizeable.Add(aEntityData.LogicalName, aEntityData);
                        }
                        else
                        {
                            this.byEntityNamesCustomizeable[aEntityData.LogicalName] = aEntityData;
                        }
                    }
                }

                // Any merge that reaches here sets loadStatus to ePartialLoaded; with
                // desiredLoadStatus eFullLoaded the next list-property access therefore calls
                // LoadFromServer again.
                this.loadStatus = eLoadStatus.ePartialLoaded;

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("LoadEntityDetailsFromCrm successfully ended");
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("LoadEntityDetailsFromCrm HARD ERROR: " + ex.Message);
            }
        }

        /// <summary>
        /// Defaults to EntityFilters.All, while the string lookups below fetch only
        /// EntityFilters.Entity.
        /// </summary>
        public override void PostLoadDetails(string inEntityName, EntityFilters defaultFilter = EntityFilters.All)
        {
            this.LoadEntityDetailsFromCrm(inEntityName, defaultFilter);
        }

        /// <summary>
        /// A miss while loadStatus is not eFullLoaded reloads the whole entity-level catalog, which
        /// replaces all maps and sets loadStatus to ePartialLoaded. A code still absent afterwards
        /// repeats the same full request on every later lookup until loadStatus reaches
        /// eFullLoaded.
        /// </summary>
        public override EntityMetadata this[int inEntityTypeCode]
        {
            get
            {
                if ((!ByEntityTypeCode.ContainsKey(inEntityTypeCode)) &&
                    loadStatus != eLoadStatus.eFullLoaded)
                    this.LoadMetaDataAndCatalogFromCrm(EntityFilters.Entity);

                return base[inEntityTypeCode];
            }
        }

        /// <summary>
        /// The key is matched against LogicalName; a miss fetches only that entity, and since
        /// LoadEntityDetailsFromCrm swallows errors the base lookup runs even when the fetch
        /// failed.
        /// </summary>
        public override EntityMetadata this[string inEntitySchemaName]
        {
            get
            {
                if ((!ByEntityNames.ContainsKey(inEntitySchemaName)) &&
                    loadStatus != eLoadStatus.eFullLoaded)
                    this.LoadEntityDetailsFromCrm(inEntitySchemaName, EntityFilters.Entity);

                return base[inEntitySchemaName];
            }
        }

        /// <summary>
        /// A miss reloads the whole entity-level catalog; an entity that is not customizable or is
        /// listed in CustomizableButUseLessEntities never enters this map, so each lookup for it
        /// repeats the request while loadStatus is not eFullLoaded.
        /// </summary>
        public override EntityMetadata GetCustomizeableEntity(int inEntityTypeCode)
        {
            if ((!byEntityTypeCodeCustomizeable.ContainsKey(inEntityTypeCode)) &&
                loadStatus != eLoadStatus.eFullLoaded)
                this.LoadMetaDataAndCatalogFromCrm(EntityFilters.Entity);

            return base.GetCustomizeableEntity(inEntityTypeCode);
        }

        /// <summary>
        /// Like the string indexer, a miss fetches just this entity; if it is excluded from the
        /// customizable maps it still lands in the name maps.
        /// </summary>
        public override EntityMetadata GetCustomizeableEntity(string inEntitySchemaName)
        {
            if ((!byEntityNamesCustomizeable.ContainsKey(inEntitySchemaName)) &&
                loadStatus != eLoadStatus.eFullLoaded)
                this.LoadEntityDetailsFromCrm(inEntitySchemaName, EntityFilters.Entity);

            return base.GetCustomizeableEntity(inEntitySchemaName);
        }

        /// <summary>
        /// Reloads when the last load level differs from the target or the maps were cleared. For
        /// example, without a cache folder the first load leaves loadStatus at ePartialLoaded,
        /// equal to desiredLoadStatus, and entityLoadStatus at eFullLoaded, so later reads use the
        /// maps as they are.
        /// </summary>
        public override List<EntityMetadata> Entities
        {
            get
            {
                if ((this.loadStatus != this.desiredLoadStatus) ||
                    (this.entityLoadStatus != eLoadStatus.eFullLoaded))
                    this.LoadFromServer();

                return base.Entities;
            }
        }

        /// <summary>
        /// Same reload rule as Entities before reading the customizable list from the base.
        /// </summary>
        public override List<EntityMetadata> CustomizeableEntities
        {
            get
            {
                if ((this.loadStatus != this.desiredLoadStatus) ||
                    (this.entityLoadStatus != eLoadStatus.eFullLoaded))
                    this.LoadFromServer();

                return base.CustomizeableEntities;
            }
        }

        /// <summary>
        /// Same reload rule as Entities; the activity list itself comes from the base class.
        /// </summary>
        public override List<EntityMetadata> ActivityEntities
        {
            get
            {
                if ((this.loadStatus != this.desiredLoadStatus) ||
                    (this.entityLoadStatus != eLoadStatus.eFullLoaded))
                    this.LoadFromServer();

                return base.ActivityEntities;
            }
        }
    }
}
