/*
 * Keeps the entity metadata of one CRM organization in four lookup maps (by logical name and by
 * type code, each for all entities and for customizable ones) and fills them from a disk cache, a
 * settings cache or the server. Passing a cache folder to the constructor makes the desired state
 * full. LoadCache then checks the server metadata stamp, reads or rewrites the cache files, and
 * falls back to a full RetrieveAllEntities download. Without a folder the collection stays
 * partial, and lookups that miss pull entities from CRM on demand. loadStatus and entityLoadStatus
 * are shared by every loader and decide when the list getters call LoadCache again;
 * RefreshMetaData and Verify empty the maps before reloading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using ALVORIA.CrmDataProvider.PerfectCoding;
using System.IO.Compression;

using System.Xml.Serialization;
using ALVORIA.CrmDataProvider.Helper;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Messages;

namespace ALVORIA.CrmDataProvider.MetaData
{
    /// <summary>
    /// Represents the MetaData of the current Crm Environment
    /// </summary>
    /// <remarks>February 8, 2011</remarks>
    [Serializable]
    public class MetaDataCollectionPreRU12 : MetaDataCollectionBase
    {
        /// <summary>
        /// Actual load state. LoadCache's folder path and an EntityFilters.All download set it to
        /// full. A single-entity load, an entity-only download and LoadCache's no-folder path set
        /// it to partial.
        /// </summary>
        private eLoadStatus loadStatus;
        /// <summary>
        /// Target state, set to full by the constructor when a cache folder is given. The Entities,
        /// CustomizeableEntities and ActivityEntities getters call LoadCache while loadStatus
        /// differs from it, and RefreshMetaData and Verify reload only when it is full.
        /// </summary>
        private eLoadStatus desiredLoadStatus       = eLoadStatus.ePartialLoaded;
        /// <summary>
        /// Marks whether the entity list is complete. The list getters also call LoadCache while
        /// this is not full, and RefreshMetaData and Verify set it back to partial after clearing
        /// the maps.
        /// </summary>
        private eLoadStatus entityLoadStatus        = eLoadStatus.ePartialLoaded;

        /// <summary>
        /// Organization-specific cache directory. It stays null when the constructor gets no
        /// folder, and that null sends LoadCache to the direct CRM path.
        /// </summary>
        private string localCacheFolder             = null;
        /// <summary>
        /// When true, LoadCache skips the server stamp check and Verify returns without reading the
        /// stamp.
        /// </summary>
        private bool doNotUpdate                    = false;
        /// <summary>
        /// Lets LoadCache fall back to GetEntityCacheInSetting when the disk cache returns null.
        /// </summary>
        private bool tryRetrieveFromSettingsCache   = false;


        /// <summary>
        /// Stores the flags and the desired state, then either returns without loading or builds
        /// the cache path and runs LoadCache at once.
        /// </summary>
        internal MetaDataCollectionPreRU12(ManagedConnection connection, string inLocalCacheFolder, bool inTryRetrieveFromSettingsCache, bool inDoNotUpdate) :base(connection)
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("MetaDataCollectionPreRU12(string): Start");

            this.TryRetrieveFromSettingsCache = inTryRetrieveFromSettingsCache;
            this.doNotUpdate = inDoNotUpdate;

            // A null folder means partial loading. In that case nothing is loaded here, so the
            // first getter call or lookup miss triggers the first load.
            if (inLocalCacheFolder == null)
                this.desiredLoadStatus = eLoadStatus.ePartialLoaded;
            else
                this.desiredLoadStatus = eLoadStatus.eFullLoaded;

            if (inLocalCacheFolder == null)
            {
                // called internally, no need to reload due to order of execution
                return;
            }

            
            string inOrg = connection.InitParameters.OrganisationName;
            // The folder becomes inLocalCacheFolder\MetaData\<organization name>, with "_" and the
            // organization id in braces appended when that id is not empty. For example, C:\Cache
            // with organization Sales gives C:\Cache\MetaData\Sales_{...}.
            if (connection.CrmCommunicator.GetCurrentCrmUser().OrganizationId != System.Guid.Empty)
            {
                inOrg = inOrg + "_" + connection.CrmCommunicator.GetCurrentCrmUser().OrganizationId.ToString("b");
            }

            this.SetLocalCacheFolder(System.IO.Path.Combine(inLocalCacheFolder, "MetaData", inOrg));
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("this.LocalCacheFolder: XML: " + this.LocalCacheFolder);
            // LocalCacheFolder must be set before this call, since LoadCache picks its path by
            // whether the folder is null.
            LoadCache();
        }

        private static readonly object cacheSyncRoot = new object();

        public string LocalCacheFolder
        {
            get
            {
                return this.localCacheFolder;
            }
        }

        private void SetLocalCacheFolder(string value)
        {
            this.localCacheFolder = value;
        }

        public bool DoNotUpdate
        {
            get
            {
                return this.doNotUpdate;
            }
            set
            {
                this.doNotUpdate = value;
            }
        }
        public bool TryRetrieveFromSettingsCache
        {
            get
            {
                return this.tryRetrieveFromSettingsCache;
            }
            set
            {
                this.tryRetrieveFromSettingsCache = value;
            }
        }



        /// <summary>
        /// Calls MetaDataReadRequired only for its out stamp and ignores the returned flag, then
        /// stores the entity list under that stamp. Reading Entities here can run LoadCache first
        /// if the load state is behind the desired one.
        /// </summary>
        public override void SaveToCrmCache()
        {
            string inTimeStamp = string.Empty;

            MetaDataCollectionBase.MetaDataReadRequired(this.LocalCacheFolder, this.crmConnection, false, out inTimeStamp);

            MetaDataCollectionBase.SetEnitityChache(this.LocalCacheFolder, inTimeStamp, this.Entities, this.crmConnection);
        }

        /// <summary>
        /// Central loader used by the constructor, the list getters, RefreshMetaData and Verify.
        /// With no cache folder it downloads entity-level metadata only. With a folder it chooses
        /// between a fresh full download when the stamp changed, the disk cache, the settings
        /// cache, and finally a full download that is written back to disk when both caches yield
        /// null.
        /// </summary>
        private void LoadCache()
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("LoadCache(): Start");
                ManagedConnection.Instance.DebugMsg("DoNotUpdate-Flag: " + this.DoNotUpdate);
            }
            if (this.LocalCacheFolder == null)
            {
                // Partial Load directly from CRM on demand
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("LoadCache(): Load for direct crm communication (don't use with MetaDataCollection class!)");
                // EntityFilters.Entity retrieves entity information without the detail
                // EntityFilters.All brings. That is why loadStatus stays partial here while the
                // entity list is marked complete.
                LoadMetaDataFromCrm(EntityFilters.Entity);
                loadStatus = eLoadStatus.ePartialLoaded;
                entityLoadStatus = eLoadStatus.eFullLoaded;
                return;
            }
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("LoadCache(): Full Load needed.");

            // Makes sure the folder exists before the existence check below and before any cache
            // file is written.
            FileIO.CreateDirectoryTree(this.LocalCacheFolder);
            
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Value of doNotUpdate Flag: " + this.DoNotUpdate);
            if (!string.IsNullOrEmpty(this.LocalCacheFolder) && Directory.Exists(this.LocalCacheFolder))
            {
                // -------------------------------------
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("====>  Loading MetaDataCollection from cache");
                string timeStamp = string.Empty;
                bool inUpdateRequired = false;
                
                // The stamp is fetched only when updates are allowed. With DoNotUpdate set,
                // timeStamp keeps its initial value and inUpdateRequired stays false, so the
                // existing cache is used.
                if (!this.DoNotUpdate)
                {
                    inUpdateRequired = MetaDataCollectionBase.MetaDataReadRequired(this.LocalCacheFolder, this.crmConnection, false, out timeStamp);
                }
                
                if (!this.DoNotUpdate && inUpdateRequired)
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("Need to completely load new data to cache, since timestamp is different.");
                    // Full, uncached load         
                    RefreshMetaData_DirectlyFromCrm();

                    // rewrite new cache files
                    MetaDataCollectionBase.WriteMetaDataToDisk(this.LocalCacheFolder, timeStamp, this.Entities, false);
                }
                else
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("Loading existing metadata cache.");
                    EntityMetadata[] metaDataArray = null;

                    // A null result means the disk cache could not be used, and it triggers the
                    // fallbacks below.
                    metaDataArray = MetaDataCollectionBase.GetEnitityCache(this.LocalCacheFolder, false);
                    if (metaDataArray == null)
                    {
                        // If the local cache is broken, maybe the settings cache is good
                        if (this.TryRetrieveFromSettingsCache)
                        {
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Trying to load metadata cache from settings files.");
                            metaDataArray = MetaDataCollectionBase.GetEntityCacheInSetting(this.LocalCacheFolder, this.crmConnection, false);
                            if (metaDataArray == null)
                            {
                                // For some reason both caches are broken... download the metadata again.
                                RefreshMetaData_DirectlyFromCrm();
                                MetaDataCollectionBase.WriteMetaDataToDisk(this.LocalCacheFolder, timeStamp, this.Entities, false);
                                // This early return skips storing MetaDataTimeStamp, but the full
                                // download has already set both load states to full.
                                return;
                            }
                        }
                        else
                        {
                            RefreshMetaData_DirectlyFromCrm();
                            MetaDataCollectionBase.WriteMetaDataToDisk(this.LocalCacheFolder, timeStamp, this.Entities, false);
                            return;
                        }
                    }
                    // Adds the cached entities to the maps as they are, without reading anything
                    // from the server.
                    LoadMetaData(metaDataArray);
                }
                // Only the paths that reach this line store the stamp. When DoNotUpdate is set,
                // the stored value is the unfilled initial one.
                this.MetaDataTimeStamp = timeStamp;
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("MetaData TimeStamp: " + this.MetaDataTimeStamp);
            }
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("MetaData cache loaded sucessfully.");

            // Marks the collection complete, so the list getters stop calling LoadCache until a
            // reload or single-entity load changes the states.
            this.loadStatus = eLoadStatus.eFullLoaded;
            this.entityLoadStatus = eLoadStatus.eFullLoaded;
        }

        /// <summary>
        /// Adds cached entities to the existing maps, keeping the first entry when a key repeats.
        /// Entities without a type code can be found by name only. An entity in
        /// CustomizableButUseLessEntities still goes into the all-entity maps, because the continue
        /// comes after those adds; it is kept out of the customizable maps only.
        /// </summary>
        private void LoadMetaData(EntityMetadata[] inMetaDataArray)
        {
            foreach (EntityMetadata metaData in inMetaDataArray)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Loading MetaData of Entity with TypeCode " + metaData.ObjectTypeCode);
                if (metaData.ObjectTypeCode.HasValue)
                {
                    // NEW map active entity metadata also accessible by typecode
                    if (!ByEntityTypeCode.ContainsKey((int)metaData.ObjectTypeCode.Value))
                        ByEntityTypeCode.Add((int)metaData.ObjectTypeCode.Value, metaData);
                }

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Loading MetaData of Entity with DisplayName " + metaData.DisplayName);
                if (!this.ByEntityNames.ContainsKey(metaData.LogicalName))
                    this.ByEntityNames.Add(metaData.LogicalName, metaData);
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Loaded MetaData of Entity with LogicalName " + metaData.LogicalName);

                if (metaData.IsCustomizable.Value)
                {
                    // ignore customizeable internal entities like attachment.
                    if (CustomizableButUseLessEntities.Contains(metaData.LogicalName))
                        continue;

                    if (metaData.ObjectTypeCode.HasValue)
                    {
                        if (!this.byEntityTypeCodeCustomizeable.ContainsKey((int)metaData.ObjectTypeCode.Value))
                            this.byEntityTypeCodeCustomizeable.Add((int)metaData.ObjectTypeCode.Value, metaData);
                    }

                    if (!this.byEntityNamesCustomizeable.ContainsKey(metaData.LogicalName))
                        this.byEntityNamesCustomizeable.Add(metaData.LogicalName, metaData);
                }
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Loaded customizable? value is: " + metaData.IsCustomizable.Value.ToString());
            }
        }


        /// <summary>
        /// Empties all four maps and marks the entity list partial. Only when the desired state is
        /// full does it delete MetaData.bin and run LoadCache. Otherwise the maps fill again
        /// through later lookups or list getter calls, which reach LoadCache's no-folder path.
        /// </summary>
        [MethodName("RefreshMetaData")]
        public override void RefreshMetaData(bool inTryRetrieveFromSettingsCache)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging("MetaDataCollectionPreRU12.RefreshMetaData", (string)null);
            }
            // Forces DoNotUpdate during the reload, so LoadCache skips the server stamp check
            // and goes straight to the disk, settings or download path. The old value is
            // restored after the reload, also if an exception is thrown.
            bool oldDoNoUpdateFlag = this.DoNotUpdate;
            try
            {
                this.DoNotUpdate = true;
                // The new settings-cache flag stays in effect after the call; only DoNotUpdate is
                // restored.
                this.TryRetrieveFromSettingsCache = inTryRetrieveFromSettingsCache;
                this.byEntityNames = null;
                this.byEntityTypeCode = null;
                this.byEntityNamesCustomizeable = null ;
                this.byEntityTypeCodeCustomizeable = null ;

                this.byEntityNames = new SortedDictionary<string, EntityMetadata>();
                this.byEntityTypeCode = new Dictionary<int, EntityMetadata>();
                this.byEntityTypeCodeCustomizeable = new Dictionary<int, EntityMetadata>();
                this.byEntityNamesCustomizeable = new SortedDictionary<string, EntityMetadata>();

                this.entityLoadStatus = eLoadStatus.ePartialLoaded;
                if (this.desiredLoadStatus == eLoadStatus.eFullLoaded)
                {
                    // Delete Metadata File to force full reload of metadata.
                    if (System.IO.File.Exists(System.IO.Path.Combine(this.LocalCacheFolder, @"MetaData.bin")))
                    {
                        System.IO.File.Delete(System.IO.Path.Combine(this.LocalCacheFolder, @"MetaData.bin"));
                    }

                    // in any case, the metadata needs a reload
                    this.LoadCache();
                }
                this.DoNotUpdate = oldDoNoUpdateFlag;       // reset the DoNotUpdate status!
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information("MetaData collection refreshed.");
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);
                    Exception innerEx = ex.InnerException;
                    while (innerEx != null)
                    {
                        debugger.InnerError(innerEx);
                        innerEx = innerEx.InnerException;
                    }

                    debugger.LastException = ex;
                }
                if (Debugger.ThrowOnException)
                    throw ex;
                else
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("The MetaData collection could not be refreshed.");
                }
            }
            finally
            {
                this.DoNotUpdate = oldDoNoUpdateFlag;
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Compares the metadata timestamp of Crm with the loaded one and reloads the metadata if required.
        /// </summary>
        public override void Verify()
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Checking for update");
            // With DoNotUpdate set, neither the stamp nor the maps are touched.
            if (this.DoNotUpdate)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Metadata collection not set for update in general. If requested on demand, metadata will be updated singly for entity.");
                return;
            }
            string timeStampFromCrm = MetaDataCollectionBase.ReadCrmMetaDataTimeStamp(this.crmConnection);

            // A changed stamp clears and reloads only when RaiseMetadataRefreshRequired returns
            // true. With a partial desired state the cleared maps are left empty to be filled on
            // demand.
            if (timeStampFromCrm != MetaDataTimeStamp)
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

                    if (this.desiredLoadStatus == eLoadStatus.eFullLoaded)
                    {
                        LoadCache();
                    }
                }
            }
            // The server stamp is stored even when the reload was declined, so the same stamp does
            // not trigger the check again on the next call.
            this.MetaDataTimeStamp = timeStampFromCrm;
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Saved new MetaDataTimeStamp.");
        }

        /// <summary>
        ///  Wrapper method for full reload of entity metadata.
        /// </summary>
        private void RefreshMetaData_DirectlyFromCrm()
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Full Crm load method invoked.");
            // EntityFilters.All makes LoadMetaDataFromCrm mark both load states full.
            LoadMetaDataFromCrm(EntityFilters.All);
        }

        /// <summary>
        /// Method for loading entity metadata directly from Crm.
        /// </summary>
        /// <param name="inFilters">Type of refresh request.</param>
        private void LoadMetaDataFromCrm(EntityFilters inFilters)
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Loading metadata directly from CRM with filters: " + inFilters.ToString());
            RetrieveAllEntitiesRequest retrieveAllEntitiesRequest = new RetrieveAllEntitiesRequest()
            {
                EntityFilters = inFilters
            };

            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Executing Request...");

            // A single RetrieveAllEntities call with no retry, unlike the single-entity overload.
            RetrieveAllEntitiesResponse retrieveAllEntitiesResponse = (RetrieveAllEntitiesResponse)this.crmConnection.Execute(retrieveAllEntitiesRequest);
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("finished.");
            // The maps are replaced only after the request has returned, so a failing request
            // leaves the previous maps in place.
            this.byEntityNames = new SortedDictionary<string, EntityMetadata>();
            this.byEntityTypeCode = new Dictionary<int, EntityMetadata>();
            this.byEntityTypeCodeCustomizeable = new Dictionary<int, EntityMetadata>();
            this.byEntityNamesCustomizeable = new SortedDictionary<string, EntityMetadata>();
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Initializing CRM MetaData Cache!");
            }
            
            // The first entry per key wins. Entities in CustomizableButUseLessEntities are left
            // out of the customizable maps only.
            foreach (EntityMetadata em in retrieveAllEntitiesResponse.EntityMetadata)
            {

                // NEW map active entity metadata also accessible by typecode
                if (em.ObjectTypeCode != null)
                {
                    if (!this.ByEntityTypeCode.ContainsKey((int)em.ObjectTypeCode))
                        this.ByEntityTypeCode.Add((int)em.ObjectTypeCode, em);
                }
                if (!this.ByEntityNames.ContainsKey(em.LogicalName))
                    this.ByEntityNames.Add(em.LogicalName, em);
                
                // split to avoid multi-key
                if (em.IsCustomizable.Value)
                {
                    // ignore customizeable internal entities like attachment.
                    if (CustomizableButUseLessEntities.Contains(em.LogicalName))
                        continue;

                    if (em.ObjectTypeCode != null)
                    {
                        if (!this.byEntityTypeCodeCustomizeable.ContainsKey((int)em.ObjectTypeCode))
                            this.byEntityTypeCodeCustomizeable.Add(((int)em.ObjectTypeCode), em);
                    }

                    if (!this.byEntityNamesCustomizeable.ContainsKey(em.LogicalName))
                        this.byEntityNamesCustomizeable.Add(em.LogicalName, em);
                }
            }
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("End of load method indicator.");

            // Any filter other than All counts as entity-only: the list is complete but its
            // details are not. loadStatus therefore stays partial, and the list getters keep
            // calling LoadCache while the desired state is full.
            if (inFilters != EntityFilters.All)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("MetaDataCollection.LoadMetaDataFromCrm(): Entity Load Status set to Full");
                this.loadStatus = eLoadStatus.ePartialLoaded;
                this.entityLoadStatus = eLoadStatus.eFullLoaded;
            }
            else
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("MetaDataCollection.LoadMetaDataFromCrm(): Metadata Load Status set to Full");
                this.loadStatus = eLoadStatus.eFullLoaded;
                this.entityLoadStatus = eLoadStatus.eFullLoaded;
            }
        }

        /// <summary>
        /// Method for loading the metadata of a single entity directly from CRM.
        /// </summary>
        /// <param name="inName">Name of entity.</param>
        /// <param name="inFilters">Type of refresh request.</param>
        private void LoadMetaDataFromCrm(string inName, EntityFilters inFilters)
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Loading metadata directly from CRM for single entity.");
            RetrieveEntityResponse ret = null;

            RetrieveEntityRequest retrieveEntityRequest = new RetrieveEntityRequest()
            {
                EntityFilters = inFilters,
                LogicalName = inName,
                RetrieveAsIfPublished = false
            };
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Executing Request...");

            // Makes up to three attempts: the first one, a second after a 500 ms pause, and, when
            // a ManagedConnection exists, a third after trying to call a public
            // LoadLegacyOrganization method on the communicator. Errors from that method call are
            // ignored; an exception from the third attempt propagates.
            try
            {
                ret = (RetrieveEntityResponse)this.crmConnection.Execute(retrieveEntityRequest);
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Exception occured trying to retrieve metadata information: " + ex.Message);
                    if (ex.InnerException != null)
                        ManagedConnection.Instance.DebugMsg("Inner exception: " + ex.InnerException.Message);
                }
                System.Threading.Thread.Sleep(500);
                try
                {
                    ret = (RetrieveEntityResponse)this.crmConnection.Execute(retrieveEntityRequest);
                }
                catch (Exception ex2)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Second exception occured trying to retrieve metadata information: " + ex2.Message);
                        if (ex2.InnerException != null)
                            ManagedConnection.Instance.DebugMsg("Inner exception: " + ex2.InnerException.Message);
                    }
                    // try to reconnect
                    if (this.crmConnection.ManagedConnection != null)
                    {
                        try
                        {
                            // Looked up by reflection, so the null-conditional invoke does nothing
                            // when the communicator type has no such public instance method.
                            this.crmConnection.ManagedConnection.CrmCommunicator.GetType().GetMethod("LoadLegacyOrganization", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)?.Invoke(this.crmConnection.ManagedConnection.CrmCommunicator, null);
                        }
                        catch
                        {
                        }
                        ret = (RetrieveEntityResponse)this.crmConnection.Execute(retrieveEntityRequest);
                    }
                }
            }
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Finished");

            // Unlike the bulk loads, existing entries are overwritten here, so a single-entity
            // load refreshes data already in the maps. A null EntityMetadata leaves the maps
            // untouched.
            EntityMetadata em = ret.EntityMetadata;

            if (em != null)
            {
                // Needed for calls mapped to typecode instead of entityname. Also needed for approving email and documents.
                if (em.ObjectTypeCode != null)
                {
                    // NEW map active entity metadata also accessible by typecode
                    if (!this.ByEntityTypeCode.ContainsKey((int)em.ObjectTypeCode))
                        this.ByEntityTypeCode.Add((int)em.ObjectTypeCode, em);
                    else
                        this.ByEntityTypeCode[(int)em.ObjectTypeCode] = em;
                }

                if (!this.ByEntityNames.ContainsKey(em.LogicalName))
                    this.ByEntityNames.Add(em.LogicalName, em);
                else
                    this.ByEntityNames[em.LogicalName] = em;

                // split to avoid multi-key

                if (em.IsCustomizable.Value)
                {
                    if (CustomizableButUseLessEntities.Contains(em.LogicalName))
                    {
                        // This return also skips the loadStatus assignment below for entities in
                        // CustomizableButUseLessEntities.
                        return;
                    }
                    // Also needed for mapping letters to typecode.

                    if (em.ObjectTypeCode != null)
                    {
                        if (!this.byEntityTypeCodeCustomizeable.ContainsKey((int)em.ObjectTypeCode))
                            this.byEntityTypeCodeCustomizeable.Add((int)em.ObjectTypeCode, em);
                        else
                            this.byEntityTypeCodeCustomizeable[(int)em.ObjectTypeCode] = em;

                    }

                    if (!this.byEntityNamesCustomizeable.ContainsKey(em.LogicalName))
                        this.byEntityNamesCustomizeable.Add(em.LogicalName, em);
                    else
                        this.byEntityNamesCustomizeable[em.LogicalName] = em;

                }
            }
   
            // A single-entity load marks the collection partial even after a full load. A
            // following Entities read with a full desired state then runs LoadCache again.
            this.loadStatus = eLoadStatus.ePartialLoaded;

            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("End of load method");
        }

        /// <summary>
        /// Loads one entity by name with the given filters, All by default, replacing any entry for
        /// it already in the maps.
        /// </summary>
        public override void PostLoadDetails(string inEntityName, EntityFilters defaultFilter = EntityFilters.All)
        {
            LoadMetaDataFromCrm(inEntityName, defaultFilter);
        }

        /// <summary>
        /// A missing type code cannot be fetched singly, so the whole entity list is downloaded
        /// with EntityFilters.Entity, replacing all four maps. When loadStatus is already full no
        /// download happens, and the base lookup decides the result.
        /// </summary>
        public override EntityMetadata this[int inEntityTypeCode]
        {
            get
            {
                if (!this.ByEntityTypeCode.ContainsKey(inEntityTypeCode) && this.loadStatus != eLoadStatus.eFullLoaded)
                {
                    LoadMetaDataFromCrm(EntityFilters.Entity);
                }
                return base[inEntityTypeCode];
            }
        }

        /// <summary>
        /// A missing name fetches just that entity and adds it to the existing maps, leaving the
        /// other entries as they are.
        /// </summary>
        public override EntityMetadata this[string inEntitySchemaName]
        {
            get
            {
                if (!this.ByEntityNames.ContainsKey(inEntitySchemaName) && this.loadStatus != eLoadStatus.eFullLoaded)
                {
                    LoadMetaDataFromCrm(inEntitySchemaName, EntityFilters.Entity);
                }
                return base[inEntitySchemaName];
            }
        }

        /// <summary>
        /// Same check as the type-code indexer, but made against the customizable map. A miss still
        /// downloads the whole entity list.
        /// </summary>
        public override EntityMetadata GetCustomizeableEntity(int inEntityTypeCode)
        {
            if (!this.byEntityTypeCodeCustomizeable.ContainsKey(inEntityTypeCode) && this.loadStatus != eLoadStatus.eFullLoaded)
            {
                LoadMetaDataFromCrm(EntityFilters.Entity);
            }
            return base.GetCustomizeableEntity(inEntityTypeCode);
        }


        /// <summary>
        /// Fetches only the named entity. It lands in the customizable maps only if IsCustomizable
        /// is true and it is not in CustomizableButUseLessEntities.
        /// </summary>
        public override EntityMetadata GetCustomizeableEntity(string inEntitySchemaName)
        {
            if (!this.byEntityNamesCustomizeable.ContainsKey(inEntitySchemaName) && this.loadStatus != eLoadStatus.eFullLoaded)
            {
                LoadMetaDataFromCrm(inEntitySchemaName, EntityFilters.Entity);
            }
            return base.GetCustomizeableEntity(inEntitySchemaName);
        }

        /// <summary>
        /// Gets all entities the MetaData represents
        /// </summary>
        /// <remarks>February 8, 2011</remarks>
        public override List<EntityMetadata> Entities
        {
            get
            {
                // Reloads through LoadCache when the load state falls short of the desired one or
                // the entity list is incomplete. For example, with a full desired state, a
                // PostLoadDetails call leaves loadStatus partial, so the next read here runs
                // LoadCache.
                if ((loadStatus != desiredLoadStatus) || (entityLoadStatus != eLoadStatus.eFullLoaded))
                {
                    LoadCache();
                }
                return base.Entities;
            }
        }
        /// <summary>
        /// Gets only customizeable entities the MetaData represents
        /// </summary>
        /// <remarks>February 8, 2011</remarks>
        public override List<EntityMetadata> CustomizeableEntities
        {

            get
            {
                // Same reload condition as Entities, so the base list is built from the maps only
                // after any pending load.
                if ((loadStatus != desiredLoadStatus) || (entityLoadStatus != eLoadStatus.eFullLoaded))
                {
                    LoadCache();
                }
                return base.CustomizeableEntities;
            }
        }

        public override List<EntityMetadata> ActivityEntities
        {
            get
            {
                // Same reload condition as Entities, so the activity list reflects the maps after
                // any pending load.
                if ((loadStatus != desiredLoadStatus) || (entityLoadStatus != eLoadStatus.eFullLoaded))
                {
                    LoadCache();
                }
                return base.ActivityEntities;             
            }
        }
    }
}
