/*
 * Builds an XML answer for a CRM record that tells a document-management client which auto-create
 * structure applies, which SharePoint URLs to use and which parent record the documents belong to.
 * The class wraps one connection, built from either a managed connection or a plugin
 * IOrganizationService. It reads entity metadata through the MetaData property, which static event
 * handlers shared by all instances can serve and store. RetrieveAutoCreateInformation drives the
 * work: it queries structure records, picks a source entity from the first default site, follows a
 * lookup to the destination record and resolves URLs, appending progress markers to criticalEx
 * along the way.
 */
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.MetaData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Xml;


namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary />
    /// <remarks />
   
    public class DocumentManagementWebService 
    {
        // eventhandler zum Zwischenspeichern der Metadaten (backup Management) für spätere Verwendungen
        /// <summary />
        public delegate void MetaDataCollectionCreate(MetaDataCollection mdc, System.WeakReference<MetaData.ConnectionAbstractor> inService, Guid inGuid);
        /// <summary />
        public static event MetaDataCollectionCreate OnMetaDataCollectionCreate;

        /// <summary />
        public delegate MetaDataCollection MetaDataCollectionRequest(System.WeakReference<MetaData.ConnectionAbstractor> inService, Guid inGuid);
        /// <summary />
        public static event MetaDataCollectionRequest OnMetaDataCollectionRequest;


        // ####################### VARIABLEN Start #######################

        private static readonly object lockMeta = new object();

        /// <summary />
        public System.Guid? PluginID { get; set; }

        /// <summary />
        public MetaData.ConnectionAbstractor _connection { get; set; }
        /// <summary>
        /// Process-wide metadata, filled at most once by GetMetaDataWrapper under lockMeta. The
        /// connection of the first caller decides its content. Nothing in this class resets it, so
        /// later callers with other connections get the same collection.
        /// </summary>
        private static MetaDataCollection mData = null;
        /// <summary>
        /// Per-instance metadata behind the MetaData property. Without a request handler it is
        /// loaded once and then kept. With a handler attached, each read of MetaData replaces it
        /// with the handler's answer before the null check runs.
        /// </summary>
        private MetaDataCollection mMetaData;
        /// <summary>
        /// Weak reference passed to both metadata events. It is set only when a managed connection
        /// was passed in, even if the wrapper was built from the plugin service. With only a plugin
        /// service it stays null, and handlers receive null.
        /// </summary>
        private System.WeakReference<MetaData.ConnectionAbstractor> mConn;
        /// <summary>
        /// Passed to the metadata events together with mConn. It takes the constructor's inGuid, so
        /// instances created without a guid all pass Guid.Empty.
        /// </summary>
        private System.Guid mGuid = Guid.Empty;
        /// <summary>
        /// Holds the debugger the constructor opened. The constructor stops that debugger in its
        /// finally block before returning, and every other member opens its own.
        /// </summary>
        private PerfectCoding.IDebugger activityDebugger;

        /// <summary />
        public System.Collections.Generic.List<int> preloadedMetadata = new System.Collections.Generic.List<int>();
        /// <summary />
        public StringBuilder criticalEx = new StringBuilder();
        /// <summary>
        /// Copied from the constructor's inAutoCreateInfo and may be null.
        /// </summary>
        internal AutoCreateNameInfo gAutoCreateInfo;

        // ####################### VARIABLEN End #######################

        #region USE-LESS ENTITIES
        /// <summary>
        /// <para>Liste von Entitaeten die zumindest eine der Eigenschaften besitzen:</para>
        /// <para>1. Customizable: ist true</para>
        /// <para>2. ist nicht im Bereich AutoMerge/XRM sichtbar.</para>
        /// </summary>
        /// <remarks />
        protected static List<string> CustomizableButUseLessEntities = new List<string>
        {
            "catalog"
            ,"clientupdate"
            ,"queue"
            ,"queueitem"
            ,"hierarchyrule"
            ,"routingrule"
            ,"mailbox"
            ,"mailboxstatistics"
            ,"mailboxtrackingfolder"
            ,"syncerror"
            ,"actioncard"
            ,"actioncarduserstate"
            ,"advancedsimilarityrule"
            ,"columnmapping"
            ,"fieldpermission"
            ,"fieldsecurityprofile"
            ,"flowmachine"
            ,"importdata"
            ,"importexportxml"
            ,"importlog"
            ,"importmap"
            ,"importsource"
            ,"internaladdress"
            ,"msdyncrmnd_notification"
            ,"msdyncrmnd_notificationdefinition"
            ,"msdyncrmnd_notificationstate"
            ,"msdyncrmnd_notificationtemplate"
            ,"msdyncrmnd_notificationusersetting"
            ,"msdyn_cloudflowsolution"
            ,"msdyn_cloudmachine"
            ,"msdyngpg_generatedproductdescription"
            ,"msdyngpg_generatedproductdescriptionenrichment"
            ,"msdyngpg_propertydefinition"
            ,"msdyngpg_propertypromptchecklist"
            ,"msdyngpg_propertypromptcustomfield"
            ,"msdyngpg_propertypromptkeywords"
            ,"msdyngpg_propertypropmttargetaudience"
            ,"msdyngpg_propertypropmttone"
            ,"msdyngpg_propertyrange"
            ,"msdyngpg_settings"
            ,"msdyngpg_textanalysisresult"
            ,"msdyngpg_webcrawlerjobs"
            ,"msdyngpg_webcrawlerpagesvisited"
            ,"msdynmkt_abusereport"
            ,"msfp_alert"
            ,"msfp_question"
            ,"msfp_surveyinvite"
            ,"msfp_surveyinviteactivity"
            ,"msfp_surveyquestionsentationorder"
            ,"msfp_surveyquestionsentationorderversion"
            ,"msfp_surveyquestionresponsemetadata"
            ,"msfp_surveyrecommendation"
            ,"msfp_surveyrecommendationversion"
            ,"msfp_surveyresponse"
            ,"msfp_surveyresponseversion"
            ,"msfp_surveyrulecondition"
            ,"msfp_surveyruleconditionversion"
            ,"msfp_surveyruleobjectivefeedback"
            ,"msfp_surveyruleobjectivefeedbackversion"
            ,"msfp_surveytransaction"
            ,"msfp_surveytransactionlog"
            ,"msfp_surveytrigger"
            ,"msfp_surveytriggerversion"
            ,"OrganizationStatistics"
            ,"organizationsummary"
            ,"personalsecuritywizardsetting"
            ,"phonetocaserule"
            ,"procesiat"
            ,"processsettings"
            ,"processsettingsresponse"
            ,"processterminationscope"
            ,"processterminationscoperesponse"
            ,"purchaseorderproduct"
            ,"resourcegroup"
            ,"ribboncommand"
            ,"ribboncontextgroup"
            ,"ribbondiff"
            ,"ribbonrule"
            ,"ribbontabtocommandmap"
            ,"rolledup"
            ,"roomsetupconfiguration"
            ,"rubricattribute"
            ,"rubricieldvalue"
            ,"sandboxterritorymapping"
            ,"scheduleaction"
            ,"scheduleassistantconfiguration"
            ,"scheduleassistantrecommendation"
            ,"scheduleproposal"
            ,"scheduleslotproposal"
            ,"scheduleweekevent"
            ,"servicevery"
            ,"syncattributemap"
            ,"syncattributemappingprofile"
            ,"synchronizationschedule"
            ,"synchronizationstatus"
            ,"tracepensage"
            ,"traceregarderenius"
            ,"workflowlibrary"
            ,"workflowlibraryworkflow"
            ,"mspp_pagesummary"
            ,"msfp_alertrule"
            ,"msfp_ruleexecutionlog"
            ,"mspcsc_autocreatestructure"
        };
        #endregion


        // ####################### CONSTRUCTOR Start #######################

        /// <summary />
        /// <remarks />
        public DocumentManagementWebService(ManagedConnection inService, Guid? inGuid = null, Microsoft.Xrm.Sdk.IOrganizationService inPluginService = null, AutoCreateNameInfo inAutoCreateInfo = null, string inPreLoadMetaData = null)
        {
            // PluginID and mGuid both come from inGuid. PluginID chooses the per-plugin debugger
            // and becomes the metadata CorrelationID; mGuid is what the metadata events receive.
            PluginID = inGuid;

            #region ActivityLog START
            // Stays null when debugging is off, so every later log call is guarded by both the
            // debugging flag and a null check.
            PerfectCoding.IDebugger dbg = null;

            // A guid that is missing or Guid.Empty selects the user debugger, and any other guid
            // selects the debugger for that plugin id. Every member of the class repeats this
            // choice and stops the debugger it opened in its finally block.
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (!PluginID.HasValue || PluginID.Value == Guid.Empty)
                {
                    dbg = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    dbg = PerfectCoding.Debugger.PluginDebugger(PluginID.Value).StartMemberDebugging();
                }

            }
            #endregion

            try
            {


                // At least one connection source is required. Passing both is allowed, and then
                // the plugin service is the one wrapped below.
                if (inService == null && inPluginService == null)
                {
                    //Parameter can not be null
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("Parameter can not be null");
                    }
                    throw new ArgumentNullException("inService and inPluginService");
                }

                // A null inGuid leaves mGuid at Guid.Empty and PluginID null.
                if (inGuid.HasValue)
                {
                    mGuid = inGuid.Value;
                }

                gAutoCreateInfo = inAutoCreateInfo;

                // The plugin service takes precedence: the managed connection is wrapped only when
                // no IOrganizationService is given. Later code tells the two paths apart by
                // whether _connection.OrganizationService is null.
                if (inPluginService == null)
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("use default connection. id: " + inService.InstanceID);
                    }
                    _connection = new MetaData.ConnectionAbstractor(inService);
                }
                else
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("Create connection with IOrganizationService");
                    }
                    _connection = new MetaData.ConnectionAbstractor(inPluginService, Titan.Settings.eProduct.AutoMerge);
                }

                // The weak reference points at the wrapper just created, not at inService. It does
                // not keep the wrapper alive, so it relies on this instance holding _connection.
                if (inService != null)
                {
                    mConn = new WeakReference<ConnectionAbstractor>(_connection);
                }

                activityDebugger = dbg;

                #region preload Mensatas
                // inPreLoadMetaData is either "all" in any letter case, which stores the single
                // sentinel -1, or a comma list of object type codes. For example, "1,2,10" becomes
                // [1, 2, 10]. The MetaData getter uses this list only when it loads metadata
                // itself.
                if (!string.IsNullOrEmpty(inPreLoadMetaData))
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("preloadMetadata: " + inPreLoadMetaData);

                    // A value that does not parse, such as "1,x" or "1,,2", throws inside
                    // ConvertAll before the assignment. The list then keeps its earlier empty
                    // content, no precaching happens, and the error is only logged.
                    try
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("ARRAY: ");
                        // "all" adds -1 to the existing empty list, while a code list replaces the
                        // list with a new one.
                        if (inPreLoadMetaData.ToLower() == "all")
                        {
                            preloadedMetadata.Add(-1);
                        }
                        else preloadedMetadata = new List<int>(Array.ConvertAll<string, int>(inPreLoadMetaData.Split(','), int.Parse));
                    }
                    catch (Exception exx)
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Error("ARRAY ex: ", exx);
                    }

                }
                #endregion preload Mensatas


            }
            finally
            {
                #region ActivityLog START
                // The constructor's debugger is stopped here on both success and failure, after it
                // has already been copied into activityDebugger.
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging("end");
                }
                #endregion

            }


        }
        // ####################### CONSTRUCTOR End #######################

        // ####################### FUNCTIONS IMPLEMENTATION Start #######################

        /// <summary />
        public MetaDataCollection MetaData
        {
            // Loading order: ask the request handler first, and only when that yields null, load
            // through MetaDataManager, optionally precache, and pass the result to the create
            // handler. A non-null mMetaData with no handler skips the load entirely. A failure to
            // obtain metadata always ends in an exception, never a null return.
            get
            {
                PerfectCoding.IDebugger dbg = null;
                #region ActivityLog START
                if (PerfectCoding.Debugger.DebuggingIsActive)
                {
                    if (!PluginID.HasValue || PluginID.Value == Guid.Empty)
                    {
                        dbg = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
                    }
                    else
                    {
                        dbg = PerfectCoding.Debugger.PluginDebugger(PluginID.Value).StartMemberDebugging();
                    }



                }
                #endregion
                try
                {
                    // When a handler is attached, its answer always replaces mMetaData, including
                    // a value stored through the setter or loaded earlier. A null answer forces
                    // the reload below.
                    if (OnMetaDataCollectionRequest != null)
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("Try to load Metadata from Cache");


                        mMetaData = OnMetaDataCollectionRequest(mConn, mGuid);

                    }


                    // Cache more complete than old cache. So reload if cache failed
                    if (mMetaData == null)
                    {
                        // LoadOnDemandRequired is set on the shared MetaDataManager instance, not
                        // per call, before either load path runs.
                        MetaDataManager.Instance.LoadOnDemandRequired = true;
                        // The plugin-service path is used whenever the wrapper holds an
                        // IOrganizationService, and the managed-connection path only otherwise.
                        // Both pass PluginID along.
                        if (_connection.OrganizationService != null)
                        {
                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information("reload with pluginService ");
                            mMetaData = MetaDataManager.Instance.GetMetaData(_connection.OrganizationService, Titan.Settings.eProduct.AutoMerge, false, false, PluginID);
                        }
                        else
                        {
                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information("reload with Auto-Akquise ");
                            mMetaData = MetaDataManager.Instance.GetMetaData(_connection.ManagedConnection, false, false, PluginID);
                        }
                        #region debug

                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("mmd: " + mMetaData.InstanceID + " conn: " + _connection.InstanceID);

                        // Precaching applies only to the RU12 collection type. It runs when that
                        // collection has no entities loaded yet and a preload list exists. The
                        // sentinel list [-1] is sent as an empty list, and any other list is sent
                        // as given. Errors here are logged and swallowed, so the metadata is still
                        // returned without the precache.
                        MetaDataCollectionRU12 mRU12 = null;
                        var errr = string.Empty;
                        try
                        {
                            mRU12 = mMetaData as MetaDataCollectionRU12;
                            if (mRU12 != null)
                            {
                                // A plugin id becomes the collection's CorrelationID; without one,
                                // the property is left as loaded.
                                if (PluginID.HasValue)
                                    mRU12.CorrelationID = PluginID.Value;
                            }

                            if (mRU12.LoadedEntities().Count == 0 && preloadedMetadata.Count > 0)
                            {
                                if (preloadedMetadata.Count == 1 && preloadedMetadata[0] == -1)
                                {
                                    mRU12.PrecacheEntityMetadata(new List<int>(), out errr);
                                }
                                else
                                    mRU12.PrecacheEntityMetadata(preloadedMetadata, out errr);
                            }
                        }
                        catch (Exception ex)
                        {
                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Error("errr: ", ex);
                        }

                        // The freshly loaded collection, precached or not, goes to the create
                        // handler with the same connection reference and guid the request handler
                        // received.
                        if (OnMetaDataCollectionCreate != null)
                        {
                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information("Save Metadata to Cache");
                            OnMetaDataCollectionCreate(mMetaData, mConn, mGuid);
                        }
                    }





                    // The null-conditional reads keep this log line from throwing before the
                    // explicit null check below.
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("mmd: " + mMetaData?.InstanceID + " conn: " + _connection?.InstanceID);


                    // Null here means both the handler and the reload produced nothing, and the
                    // exception replaces a null return.
                    if (mMetaData == null)
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Error("mMetaData IS NULL");
                        throw new Exception("Metadata could not be loaded.  Please check the configuration and local Auto Akquise settings");
                    }
                    #endregion debug

                }
                finally
                {
                    #region ActivityLog START
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.StopMemberDebugging();
                    }
                    #endregion
                }

                return mMetaData;
            }
            set
            {
                // Only stores the value. If a request handler is attached, the next read of
                // MetaData overwrites it.
                mMetaData = value;
            }
        }


        
        // ####################### FUNCTIONS IMPLEMENTATION End #######################

        #region __ ####################### DocumentManagement Start #######################
        // ____________________________ STATIC FUNCTIONS ____________________________

        /// <summary />
        /// Hilfsmethode um ein <see cref="System.Xml.XmlDocument"/> mit XmlResolver auf null zu erstellen.
        /// Dient als zentrale Methode gegen XXE (XML External Entity) Injection und ähnliche Angriffe.
        public static System.Xml.XmlDocument CreateXmlDocument()
        {
            // XmlResolver is null, so a later Load or LoadXml on this document does not fetch
            // external resources such as DTDs or entities.
            return new System.Xml.XmlDocument { XmlResolver = null };
        }

        /// <summary />
        /// Hilfsmethode um ein <see cref="System.Xml.XmlDocument"/> mit XmlResolver auf null anhand eines XML-Strings zu erstellen.
        /// Verwendet XmlReader mit DtdProcessing.Prohibit um Angriffe über XXE zu verhindern.
        public static System.Xml.XmlDocument CreateXmlDocument(string xml)
        {
            // Null or empty input returns an empty document instead of raising a parse error.
            if (xml == null || xml.Length == 0)
            {
                return new System.Xml.XmlDocument { XmlResolver = null };
            }

            // Only IgnoreWhitespace is set. DtdProcessing keeps the XmlReaderSettings default,
            // Prohibit, so input containing a DTD throws an XmlException during loading.
            // Whitespace-only text nodes are dropped from the result.
            var settings = new System.Xml.XmlReaderSettings();
            settings.IgnoreWhitespace = true;

            using (var sr = new System.IO.StringReader(xml))
            {
                using (var reader = System.Xml.XmlReader.Create(sr, settings))
                {
                    // The reader is created and disposed here. The overload below also closes it,
                    // and XmlReader allows closing more than once.
                    return CreateXmlDocument(reader);
                }
            }
        }

        /// <summary />
        /// Hilfsmethode um ein <see cref="System.Xml.XmlDocument"/> mit XmlResolver auf null anhand eines <see cref="System.Xml.XmlReader"/> zu erstellen.
        /// Die XmlReaderSettings sollten hier bereits entsprechend konfiguriert sein (z.B. DtdProcessing.Prohibit).
        public static System.Xml.XmlDocument CreateXmlDocument(System.Xml.XmlReader reader)
        {
            // A reader passed in is closed after loading and cannot be reused by the caller. Its
            // settings are not changed here, so any DTD handling depends on how the caller created
            // it.
            var doc = new System.Xml.XmlDocument { XmlResolver = null };
            doc.Load(reader);
            reader.Close();
            return doc;
        }

        /// <summary />
        public static MetaDataCollection GetMetaDataWrapper(ConnectionAbstractor inConn)
        {
            // The static cache is filled at most once under lockMeta. The connection argument
            // matters only on the first call; later calls return the cached collection whatever
            // connection they pass. When both forms exist, the managed connection is preferred
            // over the organization service.
            lock (lockMeta)
            {
                if (mData == null)
                {
                    if (inConn.ManagedConnection != null)
                        mData = MetaDataManager.Instance.GetMetaData(inConn.ManagedConnection);
                    else
                        mData =
                        MetaDataManager.Instance.GetMetaData(inConn.OrganizationService, inConn.Product);


                }


            }
            return mData;
        }
        // ____________________________ STATIC FUNCTIONS ____________________________


        #region MetaDataWrapper
        SortedDictionary<string, Microsoft.Xrm.Sdk.Metadata.EntityMetadata> emds = new SortedDictionary<string, EntityMetadata>();
        /// <summary>
        /// otcmds maps object type code to entity metadata and leaves out entities without a code.
        /// emds, above, holds the same entities keyed by logical name in sorted order.
        /// </summary>
        Dictionary<int, Microsoft.Xrm.Sdk.Metadata.EntityMetadata> otcmds = new Dictionary<int, EntityMetadata>();

        /// <summary>
        /// Same key as otcmds, limited to customizable entities that are not in
        /// CustomizableButUseLessEntities.
        /// </summary>
        Dictionary<int, Microsoft.Xrm.Sdk.Metadata.EntityMetadata> wusotcmds = new Dictionary<int, EntityMetadata>();

        /// <summary>
        /// Logical-name counterpart of wusotcmds, sorted by name.
        /// </summary>
        SortedDictionary<string, Microsoft.Xrm.Sdk.Metadata.EntityMetadata> wusemds =
            new SortedDictionary<string, EntityMetadata>();



        /// <summary>
        /// Returns the live dictionary, not a copy. loadMetadatas replaces the field, so a
        /// reference taken before a reload keeps the old contents.
        /// </summary>
        internal SortedDictionary<string, Microsoft.Xrm.Sdk.Metadata.EntityMetadata> Emds()
        {
            return emds;
        }

        /// <summary>
        /// Returns the live dictionary, with the same replacement rule as Emds.
        /// </summary>
        internal Dictionary<int, Microsoft.Xrm.Sdk.Metadata.EntityMetadata> Otcmds()
        {
            return otcmds;
        }
        #endregion MetaDataWrapper


        /// <summary>
        /// Looks the name up through the MetaData property, which may run the full load and handler
        /// calls described there. Any failure is added to criticalEx and rethrown unchanged. The
        /// outcome for a name the collection does not know depends on the collection's indexer.
        /// </summary>
        private Microsoft.Xrm.Sdk.Metadata.EntityMetadata entityMetadataWrapper(string entityLogicalName)
        {
            PerfectCoding.IDebugger dbg = null;
            #region ActivityLog START
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (!PluginID.HasValue || PluginID.Value == Guid.Empty)
                {
                    dbg = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    dbg = PerfectCoding.Debugger.PluginDebugger(PluginID.Value).StartMemberDebugging();
                }


            }
            #endregion


            try
            {


                // Each call reads the MetaData property again, so with a request handler attached
                // every lookup consults the handler.
                return MetaData[entityLogicalName];

            }
            catch (Exception ex)
            {
                criticalEx.AppendLine("Ex: " + ex.Message + ex.StackTrace);
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Error("Ex", ex);
                throw;
            }
            finally
            {
                #region ActivityLog START
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging();
                }
                #endregion
            }
        }

        /// <summary>
        /// Type-code counterpart of the lookup above, with the same MetaData access, logging to
        /// criticalEx and rethrow.
        /// </summary>
        private Microsoft.Xrm.Sdk.Metadata.EntityMetadata entityMetadataWrapper(int otc)
        {
            PerfectCoding.IDebugger dbg = null;
            #region ActivityLog START
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (!PluginID.HasValue || PluginID.Value == Guid.Empty)
                {
                    dbg = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    dbg = PerfectCoding.Debugger.PluginDebugger(PluginID.Value).StartMemberDebugging();
                }


            }
            #endregion

            try
            {
                return MetaData[otc];

            }
            catch (Exception ex)
            {
                criticalEx.AppendLine("Ex: " + ex.Message + ex.StackTrace);
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Error("Exx", ex);
                throw;
            }
            finally
            {
                #region ActivityLog START
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging();
                }
                #endregion
            }
        }

        /// <summary>
        /// Fetches all entity metadata with one RetrieveAllEntitiesRequest using the given filters
        /// and rebuilds the four maps from scratch. The request runs before the new dictionaries
        /// are assigned, so a failed request leaves the old maps untouched. A failure inside the
        /// loop leaves partly filled new maps. For duplicate keys, the first entity seen is kept.
        /// </summary>
        private void loadMetadatas(Microsoft.Xrm.Sdk.Metadata.EntityFilters inFilters)
        {
            #region ActivityLog START
            PerfectCoding.IDebugger dbg = null;
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (!PluginID.HasValue || PluginID.Value == Guid.Empty)
                {
                    dbg = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    dbg = PerfectCoding.Debugger.PluginDebugger(PluginID.Value).StartMemberDebugging();
                }


            }
            #endregion


            try
            {
                RetrieveAllEntitiesRequest lMetaDataRequest = new RetrieveAllEntitiesRequest();
                lMetaDataRequest.EntityFilters = inFilters;
                if (PerfectCoding.Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("### retrieveAllEntities");
                // The response is cast directly, so any other response type throws here and ends
                // in the catch below.
                RetrieveAllEntitiesResponse lMetaDataResponse = (RetrieveAllEntitiesResponse)_connection.Execute(lMetaDataRequest);
                if (PerfectCoding.Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("###done ");
                // Fresh dictionaries replace the old ones instead of being cleared, so references
                // handed out earlier by Emds or Otcmds keep the previous data.
                emds = new SortedDictionary<string, Microsoft.Xrm.Sdk.Metadata.EntityMetadata>();
                otcmds = new Dictionary<int, Microsoft.Xrm.Sdk.Metadata.EntityMetadata>();
                wusotcmds = new Dictionary<int, Microsoft.Xrm.Sdk.Metadata.EntityMetadata>();
                wusemds =
                    new SortedDictionary<string, Microsoft.Xrm.Sdk.Metadata.EntityMetadata>();
                if (PerfectCoding.Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("writing caches");

                foreach (Microsoft.Xrm.Sdk.Metadata.EntityMetadata lEntity in lMetaDataResponse.EntityMetadata)
                {
                    if (lEntity.ObjectTypeCode != null)
                    {
                        // Otcmds() and Emds() return the dictionaries just assigned above, so
                        // these adds fill the new maps.
                        if (!Otcmds().ContainsKey((int)lEntity.ObjectTypeCode))
                            Otcmds().Add((int)lEntity.ObjectTypeCode, lEntity);
                    }


                    if (!Emds().ContainsKey(lEntity.LogicalName))
                    {
                        Emds().Add(lEntity.LogicalName, lEntity);
                    }



                    // IsCustomizable is a managed property whose Value is read directly. The
                    // exclusion list is checked with List.Contains, which compares exactly,
                    // including case. For example, a logical name "organizationstatistics" does
                    // not match the "OrganizationStatistics" entry.
                    if (lEntity.IsCustomizable.Value && !CustomizableButUseLessEntities.Contains(lEntity.LogicalName))
                    {
                        if (lEntity.ObjectTypeCode != null)
                        {
                            if (!wusotcmds.ContainsKey((int)lEntity.ObjectTypeCode))
                                wusotcmds.Add((int)lEntity.ObjectTypeCode, lEntity);
                        }

                        // An entity without a type code can still appear in wusemds while being
                        // absent from wusotcmds.
                        if (!wusemds.ContainsKey(lEntity.LogicalName))
                        {
                            wusemds.Add(lEntity.LogicalName, lEntity);
                        }

                    }
                }
                return;
            }
            catch (Exception ex)
            {
                criticalEx.AppendLine("Ex: " + ex.Message + ex.StackTrace);
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Error("Exx", ex);
                throw;
            }
            finally
            {
                #region ActivityLog START
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging();
                }
                #endregion
            }
        }

        /// <summary />
        public string RetrieveAutoCreateInformation(Guid currentRecordId, string currentEntityName, bool ignoreGrid = false)
        {
            // Converts the logical name to its object type code and hands off to the overload
            // below. With a plugin service it uses the instance metadata; otherwise it uses the
            // process-wide cache from GetMetaDataWrapper, which reflects the first connection that
            // filled it.
            EntityMetadata mdd = null;

            if (_connection.OrganizationService != null)
            {
                mdd = entityMetadataWrapper(currentEntityName);
            }

            else
            {
                mdd = GetMetaDataWrapper(_connection)[currentEntityName];
            }
            // ObjectTypeCode.Value is read directly, so the entity must resolve and carry a type
            // code.
            return RetrieveAutoCreateInformation(currentRecordId, mdd.ObjectTypeCode.Value, ignoreGrid);

        }

        /// <summary />
        public string ResolveRelativeUrl(Guid inSharepointRelativeSiteId)
        {
            #region ActivityLog START
            // Builds a full URL by walking up the parent chain of sharepointrelativesite records.
            // A record with absoluteurl ends the walk, and a record with relativeurl appends it to
            // its parent's resolved URL. For example, relativeurl "b" under a parent with
            // absoluteurl "root/a/" yields "root/a/b". Each recursion level opens its own debugger
            // and, on failure, adds its own entry to criticalEx before rethrowing.
            PerfectCoding.IDebugger dbg = null;
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (!PluginID.HasValue || PluginID.Value == Guid.Empty)
                {
                    dbg = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    dbg = PerfectCoding.Debugger.PluginDebugger(PluginID.Value).StartMemberDebugging();
                }


            }
            #endregion

            try
            {


                Microsoft.Xrm.Sdk.Entity res = null;


                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("SharepointRelativeSite Id: " + inSharepointRelativeSiteId);
                // All columns are requested because the branches below need absoluteurl,
                // relativeurl and the parent reference.
                res = _connection.Retrieve("sharepointrelativesite",
                        inSharepointRelativeSiteId,
                        new ColumnSet(true));
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("OK");
                if (res != null)
                {
                    // absoluteurl wins even when relativeurl is also present, so relativeurl is
                    // used only on records without an absolute URL attribute.
                    if (res.Contains("absoluteurl"))
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("absoluteurl: " + res["absoluteurl"]);
                        return res["absoluteurl"].ToString();
                    }
                    else if (res.Contains("relativeurl"))
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("parentsharepointrelativesiteid: " + ((EntityReference)res["parentsharepointrelativesiteid"]).Id);
                        // The parent's URL loses any trailing slashes before exactly one slash and
                        // the relative part are added, so parents "root/a" and "root/a/" give the
                        // same result. Recursion stops only at a record with absoluteurl.
                        string resolvedParentUrl = ResolveRelativeUrl(((EntityReference)res["parentsharepointrelativesiteid"]).Id).TrimEnd('/') + '/' + res["relativeurl"].ToString();
                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("resolvedParentUrl: " + resolvedParentUrl);

                        return resolvedParentUrl;

                    }
                    else
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("parentsharepointrelativesiteid: ");
                        // Reached when the record has neither URL attribute.
                        throw new ArgumentException("Could not resolve relative URL because the given sharepointRelativeSite " + inSharepointRelativeSiteId + "contains neither 'absoluteurl' nor 'parentsharepointrelativesiteid'");


                    }


                }
                else
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("parentsharepointrelativesiteid NOT OK ");
                    throw new ArgumentException("Could not resolve relative URL because the given sharepointRelativeSite " + inSharepointRelativeSiteId + "does not exist on the given organization");

                }


            }
            catch (Exception ex)
            {
                criticalEx.AppendLine("Ex: " + ex.Message + ex.StackTrace);
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Error("Exx", ex);
                throw;
            }
            finally
            {
                #region ActivityLog START
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging();
                }
                #endregion
            }

        }

        /// <summary />
        public string RetrieveAutoCreateInformation(Guid currentRecordId, int currentEntityOtc, bool ignoreGrid = false)
        {
            #region ActivityLog START
            // Returns an XML root named Element. It contains, in order, EntityMetadataCount, an
            // optional EnableGrid, an optional EntityMetadata block, and an optional
            // DestinationEntity block that appears only together with EntityMetadata. It returns
            // null instead of XML when a non-list structure has no document structure. It throws
            // when the structure query failed or a named source entity is unknown.
            PerfectCoding.IDebugger dbg = null;
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (!PluginID.HasValue || PluginID.Value == Guid.Empty)
                {
                    dbg = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    dbg = PerfectCoding.Debugger.PluginDebugger(PluginID.Value).StartMemberDebugging();
                }


            }
            #endregion

            try
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("currentRecordId: " + currentRecordId + " currentEntityTypeNO: " + currentEntityOtc);
                // The document comes from the parameterless CreateXmlDocument. The root element is
                // attached only at the very end, after all its children are in place.
                XmlDocument doc = CreateXmlDocument();
                XmlElement xmlElement = doc.CreateElement("Element");
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("RetrieveCurrentRecord start");

                // Markers are appended to criticalEx as the method progresses. Nothing in this
                // class clears them, so the builder grows across all calls made on one instance.
                criticalEx.AppendLine("");
                // Looks up active auto-create structure records for the current record. A null
                // result means the query itself failed, which leads to the exception in the else
                // branch far below.
                EntityCollection des = RetrieveCurrentRecord(currentRecordId, currentEntityOtc);

                criticalEx.AppendLine("abcd");
                DataCollection<Entity> entityMetadatas = null;

                if (des != null)
                {
                    // These records are used only for EntityMetadataCount. The EntityMetadata
                    // block below is built from the destination's structure record or from a
                    // default site instead.
                    entityMetadatas = des.Entities;

                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("entityMetadatas");

                    XmlElement xmlElementEntityMetadataCountt = doc.CreateElement("EntityMetadataCount");
                    int entityMetadataCount = 0;
                    if (entityMetadatas != null)
                        entityMetadataCount = entityMetadatas.Count;

                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("entityMetadatas: " + entityMetadataCount + " found");

                    // The count is written with the invariant culture, so the digits never carry
                    // culture-specific grouping.
                    xmlElementEntityMetadataCountt.InnerText = entityMetadataCount.ToString(CultureInfo.InvariantCulture);
                    xmlElement.AppendChild(xmlElementEntityMetadataCountt);

                    criticalEx.AppendLine("ed1");
                    if (entityMetadatas != null || entityMetadatas.Count == 0)
                    {
                        criticalEx.AppendLine("ed2");
                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("entityMetadatas nicht null und nicht leer");


                        // Initilize
                        Entity entityMetadata = null;
                        LookupValue destinationEntity = null;
                        bool retrieveDestination = false;
                        int destinationEntityTypeCode = 0;

                        criticalEx.AppendLine("ed3");

                        // DocumentManagement receives both connection forms plus this instance,
                        // and supplies the default sites and the sites that have a grid.
                        DocumentManagement documentManagement = new DocumentManagement(_connection.ManagedConnection, this, _connection.OrganizationService);

                        criticalEx.AppendLine("edd");
                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("RetrieveDefaultSites start ");

                        criticalEx.AppendLine("ed5");
                        EntityCollection defaultSites = documentManagement.RetrieveDefaultSites();
                        criticalEx.AppendLine("ed4");

                        EntityMetadata entitySourceMetadataBO = null;
                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("defaultSites");
                        // Only the first default site is consulted for
                        // mspcsc_sourceentitytypecode; any further default sites are ignored.
                        if (defaultSites.Entities.Count >= 1)
                        {
                            criticalEx.AppendLine("ed6");
                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information("defaultSites nicht ");

                            bool hasSourceEntity = false;
                            if (defaultSites[0].Attributes.ContainsKey("mspcsc_sourceentitytypecode") && defaultSites[0]["mspcsc_sourceentitytypecode"] != null)
                            {
                                criticalEx.AppendLine("ed7");
                                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    dbg.Information("mspcsc_sourceentitytypecode found");

                                int nTypeCode = 0;
                                // An integer value is treated as an object type code and resolved
                                // by code. A textual value other than "none" is treated as a
                                // logical name.
                                if (int.TryParse(defaultSites[0]["mspcsc_sourceentitytypecode"].ToString(), out nTypeCode))
                                {
                                    criticalEx.AppendLine("ed8");
                                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                        dbg.Information("nTypeCode: " + nTypeCode);
                                    // The lookup source follows the connection type: instance
                                    // metadata with a plugin service, the process-wide cache
                                    // otherwise.
                                    if (_connection.OrganizationService != null)
                                    {
                                        entitySourceMetadataBO = entityMetadataWrapper(nTypeCode);
                                    }
                                    else
                                    {
                                        entitySourceMetadataBO = GetMetaDataWrapper(_connection)[nTypeCode];
                                    }
                                }
                                else
                                {
                                    criticalEx.AppendLine("ed9");
                                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                        dbg.Information("mspcsc_sourceentitytypecode: " + defaultSites[0]["mspcsc_sourceentitytypecode"].ToString());

                                    // "none" in any letter case leaves nTypeCode at 0, so no
                                    // source entity is used.
                                    if (defaultSites[0]["mspcsc_sourceentitytypecode"].ToString().ToLower() != "none")
                                    {
                                        // The codes 1 and 2 only mark that a source entity is
                                        // named. The lookup below uses the name itself on both
                                        // connection paths.
                                        nTypeCode = 1;
                                        if (defaultSites[0]["mspcsc_sourceentitytypecode"].ToString().ToLower() == "contract")
                                        {
                                            nTypeCode = 2;
                                        }
                                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                            dbg.Information("source entity given by name");

                                        criticalEx.AppendLine("ee10");
                                        if (_connection.OrganizationService != null)
                                        {
                                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                                dbg.Information("otc: " + nTypeCode);
                                            // The name is lowercased before the lookup, so
                                            // "Contract" and "contract" resolve to the same
                                            // entity.
                                            entitySourceMetadataBO = entityMetadataWrapper(defaultSites[0]["mspcsc_sourceentitytypecode"].ToString().ToLower());
                                        }
                                        else
                                        {
                                            entitySourceMetadataBO = GetMetaDataWrapper(_connection)[defaultSites[0]["mspcsc_sourceentitytypecode"].ToString().ToLower()];
                                        }

                                        // A name that resolves to null raises
                                        // ArgumentNullException with the lowercased name, which
                                        // the outer catch records in criticalEx.
                                        if (entitySourceMetadataBO != null)
                                        {
                                            criticalEx.AppendLine("ee11");
                                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                                dbg.Information("entitySourceMetadataBO: " + entitySourceMetadataBO.LogicalName);
                                        }
                                        else
                                        {
                                            criticalEx.AppendLine("ee12");
                                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                                dbg.Information("entityMetadataCollection.Entities.Contains: " + defaultSites[0]["mspcsc_sourceentitytypecode"].ToString().ToLower() + " not found");
                                            throw new ArgumentNullException("entityMetadataCollection.Entities.Contains: " + defaultSites[0]["mspcsc_sourceentitytypecode"].ToString().ToLower() + " not found");
                                        }
                                    }
                                }
                                // Non-zero means a source entity exists. For example, "contract"
                                // gives 2 and true, "none" gives 0 and false, and a parsed "0"
                                // also gives false even though a lookup by code 0 already ran.
                                hasSourceEntity = nTypeCode != 0;
                            }
                            retrieveDestination = hasSourceEntity;

                        }
                        else
                        {
                            criticalEx.AppendLine("ee14");
                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information("defaultSites . . ..");
                        }

                        // With a source entity, the destination type code is taken from its
                        // metadata when available. RetrieveDestinationRecord then follows the
                        // current record's lookup to a record of that type and may fill
                        // entityMetadata through its ref parameter.
                        if (retrieveDestination)
                        {
                            criticalEx.AppendLine("ee17");
                            if (entitySourceMetadataBO == null)
                            {
                                destinationEntityTypeCode = (int)defaultSites[0]["mspcsc_sourceentitytypecode"];
                            }
                            else
                            {
                                destinationEntityTypeCode = entitySourceMetadataBO.ObjectTypeCode.Value;
                            }

                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information("destinationEntityTypeCode als otc" + destinationEntityTypeCode);

                            criticalEx.AppendLine("ee18");
                            // entityMetadata is null going in, so after the call it holds the
                            // destination's structure record only if exactly one qualifying record
                            // was found.
                            destinationEntity = RetrieveDestinationRecord(currentRecordId,
                                currentEntityOtc, destinationEntityTypeCode, ref entityMetadata);
                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            {
                                if (destinationEntity != null)
                                    dbg.Information("destinationEntity: name: " + destinationEntity.Name + " id: " + destinationEntity.ID + " type: " + destinationEntity.Type);
                                else dbg.Information("destinationEntity is null. Continue ");
                            }
                            criticalEx.AppendLine("ee19");
                        }
                        if (entityMetadata != null && PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("ee20" + Microsoft.Xrm.Sdk.Extensions.Dump(entityMetadata));

                        // When no structure record came from the destination, the first default
                        // site itself supplies the EntityMetadata block, so its own id, title and
                        // URLs are written.
                        if (entityMetadata == null && defaultSites.Entities.Count >= 1)
                        {
                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information("ee22");

                            criticalEx.AppendLine("1");
                            entityMetadata = defaultSites[0];
                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information("ee23" + Microsoft.Xrm.Sdk.Extensions.Dump(entityMetadata));
                        }

                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("ee24");

                        criticalEx.AppendLine("ee25");
                        // EnableGrid is written with the text "True" whenever any site has a grid
                        // or the caller passed ignoreGrid. Otherwise the element is left out
                        // entirely rather than written as false.
                        EntityCollection entitySites = documentManagement.RetrieveSitesWithIsGridPresent();
                        criticalEx.AppendLine("ee26");
                        if ((entitySites.Entities.Count > 0) | (ignoreGrid))
                        {
                            criticalEx.AppendLine("ee27");
                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information("EnableGrid");

                            XmlElement xmlElementEnableGrid = doc.CreateElement("EnableGrid");
                            xmlElementEnableGrid.InnerText = Boolean.TrueString;
                            xmlElement.AppendChild(xmlElementEnableGrid);
                        }

                        criticalEx.AppendLine("ee28");
                        // Without a default site and without a destination structure record, the
                        // XML holds only the count and possibly EnableGrid.
                        if (entityMetadata != null)
                        {
                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information("entityMetadata != null");

                            XmlElement xmlElementEntityMetadata = doc.CreateElement("EntityMetadata");
                            XmlElement xmlElementEntityMetadata_guid = doc.CreateElement("EntityMetadata_Guid");
                            XmlElement xmlElementEntityMetadata_entityTypeCode = doc.CreateElement("EntityMetadata_EntityTypeCode");
                            XmlElement xmlElementEntityMetadata_Title = doc.CreateElement("EntityMetadata_Title");
                            XmlElement xmlElementEntityMetadata_Url = doc.CreateElement("EntityMetadata_Url");
                            XmlElement xmlElementEntityMetadata_SourceUrl = doc.CreateElement("EntityMetadata_SourceUrl");

                            xmlElementEntityMetadata_guid.InnerText = entityMetadata.Id.ToString();

                            criticalEx.AppendLine("rt10_1a");
                            criticalEx.AppendLine("logicalname: " + entityMetadata.LogicalName.ToLower());

                            // The type code comes from the chosen record's logical name, not from
                            // the current record's type.
                            int currentEntityTypeCode = -1;
                            try
                            {
                                if (_connection.OrganizationService != null)
                                {
                                    currentEntityTypeCode = entityMetadataWrapper(entityMetadata.LogicalName.ToLower()).ObjectTypeCode.Value;
                                }
                                else
                                {
                                    // This path reads the instance MetaData property rather than
                                    // the static cache used elsewhere for this connection type.
                                    // Each of these reads may call the request handler again.
                                    criticalEx.AppendLine("entities: " + this.MetaData.Entities.Count);
                                    if (this.MetaData[entityMetadata.LogicalName.ToLower()] == null)
                                        criticalEx.AppendLine("metadata is null");
                                    criticalEx.AppendLine("rt10_1b");
                                    if (!this.MetaData[entityMetadata.LogicalName.ToLower()].ObjectTypeCode.HasValue)
                                        criticalEx.AppendLine("rt10_1c");
                                    currentEntityTypeCode = this.MetaData[entityMetadata.LogicalName.ToLower()].ObjectTypeCode.Value;
                                }
                            }
                            catch (Exception)
                            {
                                criticalEx.AppendLine("rt10_1d");
                                // Fallback when the metadata lookup throws: a single
                                // RetrieveEntityRequest for that entity. If it returns no
                                // metadata, the new exception message contains the whole
                                // criticalEx trail.
                                RetrieveEntityRequest retrieveEntityRequest = new RetrieveEntityRequest
                                {
                                    EntityFilters = EntityFilters.Entity,
                                    LogicalName = entityMetadata.LogicalName.ToLower(),
                                    RetrieveAsIfPublished = false
                                };
                                criticalEx.AppendLine("rt10_1b");
                                RetrieveEntityResponse retrieveEntityResponse = (RetrieveEntityResponse)_connection.Execute(retrieveEntityRequest);
                                criticalEx.AppendLine("rt10_1c");
                                EntityMetadata retrievedEntityMetadata = retrieveEntityResponse.EntityMetadata;
                                criticalEx.AppendLine("rt10_1e");
                                if (retrievedEntityMetadata != null)
                                {
                                    criticalEx.AppendLine("rt10_1f");
                                    currentEntityTypeCode = retrievedEntityMetadata.ObjectTypeCode.Value;
                                }
                                else
                                {
                                    criticalEx.AppendLine("rt10_1g");
                                    throw new Exception("Entity metadata could not be retrieved: " + criticalEx.ToString());
                                }
                                criticalEx.AppendLine("rt10_1h");
                            }

                            criticalEx.AppendLine("rt10_1");
                            xmlElementEntityMetadata_entityTypeCode.InnerText = currentEntityTypeCode.ToString(CultureInfo.InvariantCulture);
                            if (entityMetadata != null && PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information("entityMetadata: " + Microsoft.Xrm.Sdk.Extensions.Dump(entityMetadata));
                            xmlElementEntityMetadata_Title.InnerText = (string)entityMetadata["mspcsc_title"];

                            var inCreateStructure = false;
                            criticalEx.AppendLine("rt10_2");
                            // A missing or null mspcsc_aslist counts as false.
                            if (entityMetadata.Contains("mspcsc_aslist"))
                            {
                                criticalEx.AppendLine("rt10_3");
                                if (entityMetadata["mspcsc_aslist"] == null)
                                    inCreateStructure = false;
                                else
                                    inCreateStructure = (bool)entityMetadata["mspcsc_aslist"];
                            }

                            // URL choice: with ignoreGrid, both URLs come from the relative-site
                            // chain of the record's id. A false or absent aslist flag asks the
                            // platform for site-collection and absolute URLs and requires a
                            // document structure. A true flag also uses the relative-site chain.
                            if (ignoreGrid)
                            {
                                criticalEx.AppendLine("rt10_4");
                                // The chosen record's id is passed as a sharepointrelativesite id,
                                // and the same resolved URL goes into both Url and SourceUrl.
                                string resolvedUrl = ResolveRelativeUrl(entityMetadata.Id);
                                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Information("EntityMetadata_Url");
                                    dbg.Information("ignoreGrid resolvedUrl: " + resolvedUrl);
                                }
                                xmlElementEntityMetadata_Url.InnerText = resolvedUrl;
                                xmlElementEntityMetadata_SourceUrl.InnerText = resolvedUrl;
                            }
                            else if (!inCreateStructure | ignoreGrid)
                            {
                                criticalEx.AppendLine("rt10_5");
                                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    dbg.Information("not(mspcsc_aslist).ignoreGrid");

                                if (!entityMetadata.Contains("mspcsc_documentstructure") || entityMetadata["mspcsc_documentstructure"] == null)
                                {
                                    criticalEx.AppendLine("st1");
                                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                        dbg.Information("mspcsc_siteid is null");
                                    // Returning null here discards the partly built XML, so
                                    // callers get null rather than a document without URLs.
                                    return null;
                                }

                                criticalEx.AppendLine("rt10_6");
                                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    dbg.Information("mspcsc_siteid is not null");

                                // Index 0 is the site collection URL and goes into SourceUrl;
                                // index 1 is the absolute URL and goes into Url, following the
                                // order RetrieveAbsoluteAndSiteCollectionUrl returns.
                                var resolvedUrls = RetrieveAbsoluteAndSiteCollectionUrl(entityMetadata.LogicalName, entityMetadata.Id);
                                xmlElementEntityMetadata_SourceUrl.InnerText = resolvedUrls[0];
                                xmlElementEntityMetadata_Url.InnerText = resolvedUrls[1];
                                criticalEx.AppendLine("rt10_7");
                            }
                            else
                            {
                                criticalEx.AppendLine("rt10_4");
                                // Same resolution as the ignoreGrid branch, reached when
                                // mspcsc_aslist is true.
                                string resolvedUrl = ResolveRelativeUrl(entityMetadata.Id);
                                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Information("EntityMetadata_Url");
                                    dbg.Information("ignoreGrid resolvedUrl: " + resolvedUrl);
                                }
                                xmlElementEntityMetadata_Url.InnerText = resolvedUrl;
                                xmlElementEntityMetadata_SourceUrl.InnerText = resolvedUrl;
                            }

                            criticalEx.AppendLine("rt10");

                            // Children are appended in the fixed order guid, type code, title,
                            // URL, source URL.
                            xmlElementEntityMetadata.AppendChild(xmlElementEntityMetadata_guid);
                            xmlElementEntityMetadata.AppendChild(xmlElementEntityMetadata_entityTypeCode);
                            xmlElementEntityMetadata.AppendChild(xmlElementEntityMetadata_Title);
                            xmlElementEntityMetadata.AppendChild(xmlElementEntityMetadata_Url);
                            xmlElementEntityMetadata.AppendChild(xmlElementEntityMetadata_SourceUrl);

                            xmlElement.AppendChild(xmlElementEntityMetadata);

                            // Added only when a destination record was found, and always after the
                            // EntityMetadata block.
                            if (destinationEntity != null)
                            {
                                criticalEx.AppendLine("ff1");
                                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    dbg.Information("ff");
                                XmlElement xmlElementOpportunity = doc.CreateElement("DestinationEntity");

                                XmlElement xmlElementDestinationEntity_guid = doc.CreateElement("DestinationEntity_Guid");
                                xmlElementDestinationEntity_guid.InnerText = destinationEntity.ID.ToString();

                                XmlElement xmlElementDestinationEntity_name = doc.CreateElement("DestinationEntity_Name");
                                xmlElementDestinationEntity_name.InnerText = destinationEntity.Name;

                                XmlElement xmlElementDestinationEntity_EntityTypeCode =
                                    doc.CreateElement("DestinationEntity_EntityTypeCode");

                                // The type comes from the LookupValue built in
                                // RetrieveDestinationRecord, which holds the destination
                                // metadata's object type code.
                                xmlElementDestinationEntity_EntityTypeCode.InnerText =
                                    destinationEntity.Type.ToString(CultureInfo.InvariantCulture);
                                XmlElement xmlElementDestinationEntity_EntityTypeDescription =
                                  doc.CreateElement("DestinationEntity_EntityTypeDescription");
                                criticalEx.AppendLine("ff3");

                                // The description is the destination entity's logical name, looked
                                // up again by the destination type code chosen above.
                                string entityTypeCode = null;
                                try
                                {
                                    EntityMetadata entityMetDataBO;
                                    if (_connection.OrganizationService != null)
                                    {
                                        entityMetDataBO = entityMetadataWrapper(destinationEntityTypeCode);

                                    }
                                    else
                                    {
                                        entityMetDataBO = MetaData[destinationEntityTypeCode];
                                    }

                                    criticalEx.AppendLine("ff2");
                                    entityTypeCode = entityMetDataBO.LogicalName;
                                }
                                catch (Exception ex)
                                {
                                    criticalEx.AppendLine("ex");
                                    throw ex;
                                }

                                criticalEx.AppendLine("ff4");
                                xmlElementDestinationEntity_EntityTypeDescription.InnerText = entityTypeCode;
                                xmlElementOpportunity.AppendChild(xmlElementDestinationEntity_guid);
                                xmlElementOpportunity.AppendChild(xmlElementDestinationEntity_name);
                                xmlElementOpportunity.AppendChild(xmlElementDestinationEntity_EntityTypeCode);
                                xmlElementOpportunity.AppendChild(xmlElementDestinationEntity_EntityTypeDescription);

                                xmlElement.AppendChild(xmlElementOpportunity);
                            }
                            else
                            {
                                criticalEx.AppendLine("dd23");
                                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    dbg.Information("gg");
                            }
                            criticalEx.AppendLine("rt12");
                        }
                    }

                    criticalEx.AppendLine("rt1");
                    // Attaching the root last makes OuterXml the single Element with all its
                    // children, for example
                    // <Element><EntityMetadataCount>1</EntityMetadataCount><EnableGrid>True</EnableGrid>…</Element>.
                    doc.AppendChild(xmlElement);
                    string result = doc.OuterXml;
                    criticalEx.AppendLine("rt2");
                    return result;
                }
                else
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("pretmdEx:");

                    // A null collection comes only from RetrieveCurrentRecord catching a failed
                    // query, so this message covers any such failure.
                    throw new Exception("Fehler: die service Config wurde nicht gefunden. Gucken Sie doch genau in den Einstellungen nach; ifDMS ist im Einstellungen oder ggf. Entitaet des Metadatasatzes...");

                }

            }
            catch (Exception ex)
            {
                // Every failure, including those from the helpers, adds its message and stack
                // trace to criticalEx and is rethrown unchanged.
                criticalEx.AppendLine("Ex: " + ex.Message + ex.StackTrace);
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Error("Exx", ex);
                throw;
            }
            finally
            {
                #region ActivityLog START
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging();
                }
                #endregion
            }

        }
        #endregion

        #region helpers

        /// <summary>
        /// Queries mspcsc_autocreatestructure for active records (statecode 0) whose
        /// mspcsc_entityrecordid and mspcsc_entitytypecode match, with all columns. It serves both
        /// the current record and the destination record. A failed query is logged and swallowed,
        /// so the method returns null in that case instead of throwing.
        /// </summary>
        EntityCollection RetrieveCurrentRecord(Guid inCurrentRecordId, int inCurrentObjectTypeCode)
        {
            #region ActivityLog START
            PerfectCoding.IDebugger dbg = null;
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (!PluginID.HasValue || PluginID.Value == Guid.Empty)
                {
                    dbg = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    dbg = PerfectCoding.Debugger.PluginDebugger(PluginID.Value).StartMemberDebugging();
                }


            }
            #endregion

            QueryExpression entityMetadataQueryExpression = new QueryExpression();
            entityMetadataQueryExpression.EntityName = "mspcsc_autocreatestructure";

            #region columns            
            entityMetadataQueryExpression.ColumnSet = new ColumnSet(true);
            #endregion columns

            #region conditions
            entityMetadataQueryExpression.Criteria.AddCondition("mspcsc_entityrecordid", ConditionOperator.Equal,
                inCurrentRecordId);

            entityMetadataQueryExpression.Criteria.AddCondition("mspcsc_entitytypecode", ConditionOperator.Equal,
                inCurrentObjectTypeCode);

            // statecode 0 limits the result to active structure records.
            entityMetadataQueryExpression.Criteria.AddCondition("statecode", ConditionOperator.Equal, 0);
            #endregion conditions

            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (dbg != null)
                {
                    dbg.Information("entityMetadataQueryExpression:");
                    dbg.Information("inCurrentRecordId: " + inCurrentRecordId.ToString());
                    dbg.Information("inCurrentObjectTypeCode: " + inCurrentObjectTypeCode.ToString());
                }
            }
            EntityCollection entityMetadataCollection = null;
            try
            {
                // On success the unfiltered result is kept first, so a failure in the filtering
                // below still returns it.
                var foundRecords = _connection.RetrieveMultiple(entityMetadataQueryExpression);
                entityMetadataCollection = foundRecords;
                try
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("entityMetadataCollection.Entities.Count: " + entityMetadataCollection.Entities.Count + " before filter");

                    // Keeps only entities whose logical name is the queried one, and wraps them in
                    // a new collection.
                    var filteredEntityMetaDataCollection = entityMetadataCollection.Entities.Where(e => (e as Entity).LogicalName == "mspcsc_autocreatestructure").ToList();

                    EntityCollection filteredCollection = new EntityCollection(filteredEntityMetaDataCollection);



                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("entityMetadataCollection.Entities.Count afterfilter: " + filteredCollection.Entities.Count);

                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        if (filteredCollection.Entities.Count != entityMetadataCollection.Entities.Count)
                            dbg.Information("ereeorro");
                        else
                            dbg.Information("ok");
                    }

                    // From here on, the filtered collection is the one returned.
                    entityMetadataCollection = filteredCollection;


                    // The attribute dump runs only in debug mode. Any exception inside it, for
                    // example from a null attribute value, is ignored.
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        try
                        {
                            foreach (Entity ent in entityMetadataCollection.Entities)
                            {
                                dbg.Information("e: " + ent.LogicalName + " ,, " + ent.Id.ToString());
                                string aa = string.Empty;
                                foreach (var attrr in ent.Attributes)
                                {
                                    aa += ",,,, " + attrr.Key + ", " + attrr.Value + ", " + attrr.Value.GetType().ToString() + " ,";
                                }
                                dbg.Information("Attribrutes: " + aa);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {


                }

            }
            catch (Exception ex)
            {
                // The failure reaches criticalEx but is not rethrown; entityMetadataCollection
                // stays null.
                criticalEx.AppendLine("ex " + ex.Message + ex.StackTrace);
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Error("EX", ex);
            }
            finally
            {
                #region ActivityLog START
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging();
                }
                #endregion
            }
            return entityMetadataCollection;
        }

        /// <summary>
        /// Finds the record of the destination type that the current record points to through a
        /// many-to-one lookup, and returns it as a LookupValue. It also returns that destination's
        /// structure record through inEntity when exactly one active one with a document structure
        /// exists. It returns null when both types match, metadata is missing, no single lookup
        /// qualifies, or the lookup is empty.
        /// </summary>
        LookupValue RetrieveDestinationRecord(Guid currentRecordId, int currentEntityTypeCode, int destinationEntityTypeCode, ref Entity inEntity)
        {
            #region ActivityLog START
            PerfectCoding.IDebugger dbg = null;
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (!PluginID.HasValue || PluginID.Value == Guid.Empty)
                {
                    dbg = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    dbg = PerfectCoding.Debugger.PluginDebugger(PluginID.Value).StartMemberDebugging();
                }


            }
            #endregion


            try
            {
                criticalEx.AppendLine("rt$");
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("RetrieveDestinationRecord start");

                // Equal types mean there is no parent to follow. For example, codes 1 and 1 return
                // null at once without touching metadata.
                if (currentEntityTypeCode == destinationEntityTypeCode)
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("currentEntityTypeCode:" + currentEntityTypeCode + " == destinationEntityTypeCode");
                    return null;
                }


                EntityMetadata currentEntityMetadataBo;
                EntityMetadata destinationEntityMetadataBo;

                if (_connection.OrganizationService != null)
                {
                    criticalEx.AppendLine("rt/1/m/");
                    currentEntityMetadataBo = entityMetadataWrapper(currentEntityTypeCode);
                    destinationEntityMetadataBo = entityMetadataWrapper(destinationEntityTypeCode);
                }
                else
                {
                    criticalEx.AppendLine("rt/2/m/");
                    currentEntityMetadataBo = MetaData[currentEntityTypeCode];
                    destinationEntityMetadataBo = MetaData[destinationEntityTypeCode];
                }
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("RetrieveDestinationRecord ab");

                #region debug info
                try
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("metadata type");
                    // MetaData is read here only to log its type. With a request handler attached
                    // this still calls the handler, and any error is swallowed.
                    if (MetaData is MetaDataCollectionRU12)
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("RetrieveDestinationRecord");
                    }
                    else if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("mMetaData");
                }
                catch (Exception ex)
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Error("dd", ex);
                }
                #endregion

                // On the plugin path, relationship metadata is loaded on demand for both entities,
                // and the current entity's metadata is then read again from MetaData by type code.
                if (_connection.OrganizationService != null)
                {
                    criticalEx.AppendLine("rp/1/mm");
                    currentEntityMetadataBo.OneToManyRelationshipsOnDemand(MetaData);
                    destinationEntityMetadataBo.OneToManyRelationshipsOnDemand(MetaData);
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("entityMetadataWrapper: " + currentEntityTypeCode);
                    currentEntityMetadataBo = MetaData[currentEntityTypeCode];
                }



                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("currentEntityMetadataBO take done");
                // Only the current entity's metadata is checked here; the destination's is fetched
                // again and checked below.
                if (currentEntityMetadataBo == null)
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("currentEntityMetadataBO NULLLLLLLLLLLLLLLLLLLLLL " + currentEntityTypeCode + " debugInfo: " + (MetaData is MetaDataCollectionRU12 ? (MetaData as MetaDataCollectionRU12).DebugInfo : "keine"));
                    return null;
                }

                // Destination metadata is read a second time, after the on-demand relationship
                // load above.
                if (_connection.OrganizationService != null)
                {
                    criticalEx.AppendLine("rp/1/m2");
                    destinationEntityMetadataBo = entityMetadataWrapper(destinationEntityTypeCode);

                }
                else
                {
                    criticalEx.AppendLine("rp/2/m2");

                    destinationEntityMetadataBo = MetaData[destinationEntityTypeCode];
                }

                if (destinationEntityMetadataBo == null)
                {
                    criticalEx.AppendLine("rp/1/m2nn");
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("destinationEntityMetadataBO NULLLLLLLLLLLLLLLLLLLLLL " + destinationEntityTypeCode + " not found");
                    return null;
                }

               // Candidates are the current entity's many-to-one relationships, that is, lookups
               // on the current entity. ReferencedEntity is the entity each lookup points to.
               List<OneToManyRelationshipMetadata> relationships = new List<OneToManyRelationshipMetadata>();
                // ManyToOneRelationshipsOnDemand is called twice: once for the null test and once
                // to copy the items.
                if (currentEntityMetadataBo.ManyToOneRelationshipsOnDemand(MetaData) != null)
                {
                    criticalEx.AppendLine("rrr");
                    relationships.AddRange(currentEntityMetadataBo.ManyToOneRelationshipsOnDemand(MetaData));
                }
                List<OneToManyRelationshipMetadata> filteredRelationships = new List<OneToManyRelationshipMetadata>();

                List<OneToManyRelationshipMetadata> customRelationships = new List<OneToManyRelationshipMetadata>();


                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("rel");

                foreach (var relationship in relationships)
                {
                    criticalEx.AppendLine("eee");
                    EntityMetadata toEntityMetadatanew = null;
                    if (_connection.OrganizationService != null)
                    {
                        criticalEx.AppendLine("ee1");
                        toEntityMetadatanew = entityMetadataWrapper(relationship.ReferencedEntity);
                    }
                    else
                    {
                        criticalEx.AppendLine("el1");
                        toEntityMetadatanew = MetaData[relationship.ReferencedEntity];
                    }

                    // IsCustomRelationship.Value is read directly; false marks a system
                    // relationship.
                    bool bble = relationship.IsCustomRelationship.Value;
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("toEntityMetadatanew: " + toEntityMetadatanew.LogicalName);
                        dbg.Information("bbl: " + bble);
                    }

                    // Relationships are split by origin: system relationships go into
                    // filteredRelationships, custom ones into customRelationships. A single
                    // system relationship wins over custom ones.
                    if (toEntityMetadatanew.ObjectTypeCode != destinationEntityTypeCode)
                    {
                        criticalEx.AppendLine("rrr3");
                    }
                    else if (!bble)
                    {
                        criticalEx.AppendLine("rrr1");
                        filteredRelationships.Add(relationship);
                    }
                    else
                    {
                        criticalEx.AppendLine("rrr2");
                        customRelationships.Add(relationship);
                    }

                }
                criticalEx.AppendLine("for loop ende");
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("filter!");
                // Several system lookups to the destination are narrowed by schema name. An
                // opportunity target with opportunity_invoice or mspcsc_Opportunity_Invoice, or a
                // contract target with Contract_Invoice or mspcsc_Contract_Invoice, is kept alone.
                // If none matches, all entries remain and the count stays above one.
                if (filteredRelationships.Count > 1)
                {
                    criticalEx.AppendLine("rle1");
                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("multiple lookup");
                    foreach (var frelationship in filteredRelationships)
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("frelationship foreach:");
                        EntityMetadata toEntityMetadatanew = null;

                        string schemaName = null;
                        if (_connection.OrganizationService != null)
                        {
                            toEntityMetadatanew = entityMetadataWrapper(frelationship.ReferencedEntity);
                        }
                        else
                        {
                            toEntityMetadatanew = MetaData[frelationship.ReferencedEntity];
                        }

                        schemaName = frelationship.SchemaName;

                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        {
                            dbg.Information("toEntityMetadatanew:" + toEntityMetadatanew.LogicalName);
                            dbg.Information("ScehmaName: " + schemaName);
                        }

                        string referencedEntityName = toEntityMetadatanew.LogicalName;

                        if (referencedEntityName.Equals("opportunity") &&
                             (schemaName.Equals("opportunity_invoice") || schemaName.Equals("mspcsc_Opportunity_Invoice"))
                            )
                        {
                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information("ee!! frelationship.SchemaName: " + frelationship.SchemaName);
                            // The list is cleared while it is being enumerated, and the break
                            // right after prevents the enumerator from moving on.
                            filteredRelationships.Clear();
                            filteredRelationships.Add(frelationship);
                            break;
                        }
                        else if (referencedEntityName.Equals("contract") &&
                            (schemaName.Equals("Contract_Invoice") ||
                             schemaName.Equals("mspcsc_Contract_Invoice")))
                        {
                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information("ee!! frelationship.SchemaName: " + frelationship.SchemaName);
                            filteredRelationships.Clear();
                            filteredRelationships.Add(frelationship);
                            break;
                        }
                        else
                        {
                            if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information(" Relationship does not match");

                        }



                    }
                }

                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("refaatr set");

                // An attribute is chosen only when a count is exactly one, checking system
                // relationships first and custom ones second. For example, two unmatched system
                // lookups and one custom lookup select the custom one. Two custom lookups and no
                // system one select none, and the method returns null.
                string referenceAttribute = string.Empty;

                if (filteredRelationships.Count == 1)
                {
                    referenceAttribute = filteredRelationships[0].ReferencingAttribute;
                }
                else
                {
                    if (customRelationships.Count == 1)
                    {
                       referenceAttribute = customRelationships[0].ReferencingAttribute;
                    }
                }
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("refaatr " + referenceAttribute);

                try
                {
                    if (!String.IsNullOrEmpty(referenceAttribute))
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("found referenceAttribute ");

                        // Only the lookup column is read from the current record. An empty lookup
                        // is absent from the result and leads to the null return further down.
                        Entity recordNamedasrefattr = _connection.Retrieve(currentEntityMetadataBo.LogicalName, currentRecordId, new ColumnSet(referenceAttribute));

                        EntityReference destinationRecordReference = null;
                        if (recordNamedasrefattr != null && recordNamedasrefattr.Attributes.ContainsKey(referenceAttribute))
                        {
                            destinationRecordReference = recordNamedasrefattr[referenceAttribute] as EntityReference;

                        }

                        if (destinationRecordReference != null)
                        {
                            if (destinationEntityMetadataBo.ObjectTypeCode == destinationEntityTypeCode)
                            {
                                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    dbg.Information("found relationship. checkpoint 1 ");

                                // The destination record's structure records are queried with the
                                // same active-record rules as for the current record.
                                EntityCollection entityCollection = RetrieveCurrentRecord(destinationRecordReference.Id, destinationEntityMetadataBo.ObjectTypeCode.Value);

                                // Exactly one record with a non-null mspcsc_documentstructure is
                                // required to pass it back through inEntity; otherwise inEntity
                                // stays as the caller passed it. The done flag only affects
                                // logging.
                                bool done = true;
                                if (entityCollection.Entities.Count == 1 && entityCollection[0].Contains("mspcsc_documentstructure") && entityCollection[0]["mspcsc_documentstructure"] != null)
                                {
                                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                        dbg.Information("entities count is 1");
                                    inEntity = entityCollection.Entities[0];

                                    done = false;

                                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                        dbg.Information("destinationRecord od" + inEntity);

                                }



                                if (done && PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Information("not done. take next.");
                                    if (entityCollection.Entities.Count > 0) dbg.Information("EntityCollection[0].entityId: " + entityCollection[0].Id.ToString());
                                }



                                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    dbg.Information("checkpoint 2 ");

                                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Information("from destinationEntityMetadataBo.LogicalName: " + destinationEntityMetadataBo.LogicalName);
                                    dbg.Information("destinationreference.logicalname: " + destinationRecordReference.LogicalName);
                                }

                                // The LookupValue is built only when the lookup's logical name
                                // matches the destination entity, compared case-insensitively. It
                                // is returned whether or not a structure record was found.
                                LookupValue destinationRecord = null;
                                // Get relationship destination
                                if (destinationEntityMetadataBo.LogicalName.ToLower() == destinationRecordReference.LogicalName.ToLower())
                                {
                                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                        dbg.Information("currentRelatedEntitiesAreSame test");

                                    destinationRecord = new LookupValue(destinationRecordReference.Id, destinationEntityMetadataBo.ObjectTypeCode.Value, destinationRecordReference.Name, destinationRecordReference.LogicalName);
                                }
                                else
                                {
                                    if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                        dbg.Information("Das Ziel-Feld liegt nicht in der Entitaet des Quell-Datensatzes sodass wir nicht weiter Vordergruende ziehen muessen.");
                                }
                                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    dbg.Information("end of destinationRecordReference.LogicalName");

                                // Return
                                return destinationRecord;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }


                // Return null by default
                return null;
            }
            catch (Exception ex)
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Error("Exx", ex);
                throw;
            }
            finally
            {
                #region ActivityLog START
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging();
                }
                #endregion
            }
        }

        /// <summary />
        public string[] RetrieveAbsoluteAndSiteCollectionUrl(string logicalName, Guid entityId)
        {
            #region ActivityLog START
            // Asks the platform for the URLs of the given record through
            // RetrieveAbsoluteAndSiteCollectionUrlRequest. It returns them in a fixed order: site
            // collection URL first, absolute URL second. Failures are logged and rethrown but,
            // unlike the other public members, not added to criticalEx.
            PerfectCoding.IDebugger dbg = null;
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (!PluginID.HasValue || PluginID.Value == Guid.Empty)
                {
                    dbg = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging();
                }
                else
                {
                    dbg = PerfectCoding.Debugger.PluginDebugger(PluginID.Value).StartMemberDebugging();
                }


            }
            #endregion

            try
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("RetrieveAbsoluteAndSiteCollectionUrl ");

                var retrieveAbsoluteAndSiteCollectionUrlRequest = new RetrieveAbsoluteAndSiteCollectionUrlRequest();
                // The target is built from the caller's logical name and id, so the name must
                // match the entity the id belongs to.
                var entityReference = new EntityReference(logicalName, entityId);

                retrieveAbsoluteAndSiteCollectionUrlRequest.Target = entityReference;
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("RetrieveAbsoluteAndSiteCollectionUrl " + logicalName + " end of " + entityId);

                // The response is cast with as, and its URLs are read after the debug block on
                // every call, not only when logging.
                var response = _connection.Execute(retrieveAbsoluteAndSiteCollectionUrlRequest) as RetrieveAbsoluteAndSiteCollectionUrlResponse;

                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information("cassssssssssssssssthrow");
                    dbg.Information("the url: " + response.SiteCollectionUrl.ToString());
                    dbg.Information("retSCUrl" + response.AbsoluteUrl.ToString());
                }
                // Callers rely on this order: RetrieveAutoCreateInformation writes index 0 to
                // SourceUrl and index 1 to Url.
                return new string[] { response.SiteCollectionUrl.ToString(), response.AbsoluteUrl.ToString() };
            }
            catch (Exception ex)
            {
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    dbg.Error("Exx", ex);
                throw;
            }
            finally
            {
                #region ActivityLog START
                if (PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging();
                }
                #endregion
            }
        }
        #endregion
    }
}
