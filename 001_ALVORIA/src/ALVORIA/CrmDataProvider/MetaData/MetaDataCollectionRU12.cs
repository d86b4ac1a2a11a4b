/*
 * Keeps the organization's entity metadata in memory for one connection. It fills that store from
 * the organization service, from disk snapshots or from cache rows read through
 * MetaDataCollectionBase, and brings it forward with incremental RetrieveMetadataChanges requests.
 * LoadMetaData picks a source by comparing timestamps, and its paths end in the
 * CrmCacheAttributeFileAdd overloads, which register each entity in the base class's name and
 * type-code lookups and in parallel dictionaries of EntityMetadataCacheItem. myClientTimeStamp,
 * the server stamp of the last merge, decides whether the next merge starts from empty lookups or
 * first removes what the server reports deleted. Indexers and list properties read under the
 * static oLockObject, which the merge also holds, and fetch missing entities on demand; progress
 * goes out through OnPostLoadStateChange.
 */
using AMPlugin;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.MetaData.Cache;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;

using SortedListOfStringEntityMetadata = System.Collections.Generic.SortedDictionary<string, Microsoft.Xrm.Sdk.Metadata.EntityMetadata>;

namespace ALVORIA.CrmDataProvider.MetaData
{
	public partial class MetaDataCollectionRU12 : MetaDataCollectionBase
	{
		/// <summary>
		/// Instance lock that LoadMetaData holds while it merges a server update onto data read
		/// from disk. The Entities getter waits on it while myIsReadingMetaData is set, so a reader
		/// does not start on lookups that are halfway through that update.
		/// </summary>
		private object MetaDataLock = new object();

		#region Locking atributes

		/// <summary>
		/// Static, so this one lock serialises cache merges and lookups across all instances of
		/// this class, not just this one. The indexers, the list properties, PostLoadDetails,
		/// PrecacheEntityMetadata and the central merge take it. Monitor is reentrant, so the
		/// nested merges and PostLoadDetails calls that run while the merge already holds it do not
		/// block themselves.
		/// </summary>
		private static object oLockObject = new object();

		/// <summary>
		/// Asks for a replacement organization service. Both GetCrmMetaData retry paths use it as
		/// the last attempt when the connection has no ManagedConnection, make one call on it and
		/// then release it.
		/// </summary>
		protected IOrganizationService InvokeOnRefreshOrganizationService()
		{
			return EventWrapper.InvokeOnRefreshOrganizationService();
		}

		#endregion

		#region private properties

		/// <summary>
		/// Cleared at the start of each LoadMetaData run. It is set only in that method's catch
		/// block, and only while debugging is active, because the assignment sits inside the
		/// debugger check.
		/// </summary>
		private Exception LoadMetaDataException_cache = null;
		/// <summary>
		/// Server version stamp of the last merged metadata. When it is null, the next run of the
		/// five-argument merge replaces all four base lookups instead of applying deletions, and
		/// the list getters refetch everything. RetrieveMetaDataUpdate uses it as the default
		/// client stamp, and EntityTimeStamp is derived from it.
		/// </summary>
		private string myClientTimeStamp = null;
		private string CrmCacheTimeStampFull = null;
		/// <summary>
		/// True only while LoadMetaData holds MetaDataLock for an incremental update. The Entities
		/// getter reads it to decide whether to wait for that lock first.
		/// </summary>
		private bool myIsReadingMetaData = false;
		private string CrmCacheTimeStampSmall_cache = null;
		/// <summary>
		/// Stamps of the full and the small disk cache as last read or written.
		/// RetrieveMetaDataUpdate falls back to the matching one when neither the caller nor
		/// myClientTimeStamp supplies a client stamp, and LoadMetaData stamps merged disk data with
		/// them.
		/// </summary>
		private string DiskCacheTimeStampFull_cache = null;
		private string DiskCacheTimeStampSmall_cache = null;
		/// <summary>
		/// GC.GetTotalMemory after the LoadMetaData run minus the value before it. When the run
		/// returns before the first measurement, the "before" value is still 0, so this holds the
		/// whole heap size instead.
		/// </summary>
		internal long MetadataMemorySize;

		/// <summary>
		/// Parallel to the base byEntityNames and byEntityTypeCode lookups, but these hold
		/// EntityMetadataCacheItem wrappers that carry a timestamp. The attribute, relationship and
		/// privilege accessors below read through them. Name keys are lowercased wherever this
		/// class adds them.
		/// </summary>
		private Dictionary<string, EntityMetadataCacheItem> byEntityNames_cache = new Dictionary<string, EntityMetadataCacheItem>();
		private Dictionary<int, EntityMetadataCacheItem> byEntityTypeCode_cache = new Dictionary<int, EntityMetadataCacheItem>();
		/// <summary>
		/// Filled only for entities whose IsCustomizable value is true and whose logical name is
		/// not in CustomizableButUseLessEntities, matching the filter used on the base customizable
		/// lookups.
		/// </summary>
		private Dictionary<string, EntityMetadataCacheItem> byEntityNamesCustomizeable_cache = new Dictionary<string, EntityMetadataCacheItem>();
		private Dictionary<int, EntityMetadataCacheItem> byEntityTypeCodeCustomizeable_cache = new Dictionary<int, EntityMetadataCacheItem>();

		#endregion

		#region Constructors

		/// <summary>
		/// Empty selects the user debugger in the methods that check this field; any other value
		/// selects the plugin debugger for that id. Several methods, such as LoadMetaData and the
		/// merge, use the user debugger without checking.
		/// </summary>
		internal Guid InstanceIDForPlugins = Guid.Empty;

		public MetaDataCollectionRU12(ManagedConnection inConnection)
			: base(inConnection)
		{
		}

		public MetaDataCollectionRU12(IOrganizationService inConnection, ALVORIA.CrmDataProvider.Titan.Settings.eProduct inProduct)
			: base(inConnection, inProduct)
		{

		}

		#endregion

		#region public properties

		public string CrmCacheTSFull
		{
			get
			{
				return (this.CrmCacheTimeStampFull);
			}
		}
		private void WriteCrmCacheTSFull(string value)
		{
			this.CrmCacheTimeStampFull = value;
		}

		public string CrmCacheTSSmall
		{
			get
			{
				return (this.CrmCacheTimeStampSmall_cache);
			}
		}
		private void WriteCrmCacheTSSmall(string value)
		{
			this.CrmCacheTimeStampSmall_cache = value;
		}

		public string DiskCacheTSFull
		{
			get
			{
				return (this.DiskCacheTimeStampFull_cache);
			}
		}
		private void WriteDiskCacheTSFull(string value)
		{
			this.DiskCacheTimeStampFull_cache = value;
		}

		public string DiskCacheTSSmall
		{
			get
			{
				return (this.DiskCacheTimeStampSmall_cache);
			}

		}
		private void WriteDiskCacheTSSmall(string value)
		{
			this.DiskCacheTimeStampSmall_cache = value;
		}

		/// <summary>
		/// LoadMetaData sets this to ePartialLoaded or eFullLoaded depending on the path it takes,
		/// and LoadAllEntities sets eFullLoaded. LoadEntityData reads it to decide whether a load
		/// has anything left to do.
		/// </summary>
		public eLoadStatus EntityLoadStatus { get; set; }

		public Exception LoadMetaDataException
		{
			get
			{
				return (this.LoadMetaDataException_cache);
			}
		}

		/// <summary>
		/// The part of myClientTimeStamp before the first "&amp;&amp;&amp;", or the whole stamp
		/// when there is no separator. For example, a stored stamp "A&amp;&amp;&amp;B" is returned
		/// as "A".
		/// </summary>
		public string EntityTimeStamp
		{
			get
			{
				return (this.EntityTimeStampUpdateable(myClientTimeStamp));
			}
		}

		/// <summary>
		/// When true, every indexer hit calls UpdateMetadata on the cached item. Every read of
		/// Entities, ActivityEntities or CustomizeableEntities also re-runs a full request and
		/// merge, even when the cache is already filled.
		/// </summary>
		public bool KeepUpdated { get; set; }

		/// <summary>
		/// Cuts a stamp at its first "&amp;&amp;&amp;" separator; null and empty strings come back
		/// unchanged. ReadCrmMetaDataTimeStamp uses it when only the leading part is wanted.
		/// </summary>
		private string EntityTimeStampUpdateable(string TimeStamp)
		{
			string res = TimeStamp;
			if (!string.IsNullOrEmpty(res))
			{
				if (res.Contains("&&&"))
					res = res.Substring(0, res.IndexOf("&&&"));
			}
			return res;
		}

		#endregion

		#region Overridden Superclass Methods

		/// <summary>
		/// Builds a multi-line text listing the lookup sizes and, for each entity, its type code,
		/// logical name and relationship counts. A null relationship array makes .Length throw; the
		/// separate try blocks drop only that count and keep the rest of the line. Any other
		/// failure appends "&lt;ERROR&gt;" and returns what was built so far.
		/// </summary>
		public string DebugInfo
		{
			get
			{
				string debugInfo = string.Empty;
				try
				{
					debugInfo += "Entity Collection byEntityNames: ";

					if (this.byEntityNames != null)
						debugInfo += this.byEntityNames.Count + " Entities" + System.Environment.NewLine;
					else
						debugInfo += "<null>" + System.Environment.NewLine;

					debugInfo += "Entity Collection byEntityTypeCode: ";

					if (this.byEntityNames_cache != null)
						debugInfo += this.byEntityNames_cache.Count + " Entities" + System.Environment.NewLine;
					else
						debugInfo += "<null>" + System.Environment.NewLine;

					debugInfo += "Entity Details: ";

					if (this.byEntityNames != null)
					{
						// Iterates the base name lookup directly without taking oLockObject, so a
						// merge running on another thread can make the enumeration throw; the
						// outer catch turns that into "<ERROR>".
						foreach (KeyValuePair<string, EntityMetadata> d in this.byEntityNames)
						{
							if (d.Value != null)
							{
								debugInfo += d.Value.ObjectTypeCode;
								debugInfo += " - " + d.Value.LogicalName;
								try
								{
									debugInfo += " M2O: " + d.Value.ManyToOneRelationships.Length;
								}
								catch (Exception) { }
								try
								{
									debugInfo += " O2M: " + d.Value.OneToManyRelationships.Length;
								}
								catch (Exception) { }
								try
								{
									debugInfo += " M2M: " + d.Value.ManyToManyRelationships.Length;
								}
								catch (Exception) { }
							}
							else
								debugInfo += d.Key + " <EMPTY>";

							debugInfo += " Entities" + System.Environment.NewLine;
						}
					}

					debugInfo += System.Environment.NewLine + "End of Metadtada Instance Information";

				}
				catch
				{
					debugInfo += "<ERROR>";
				}

				return (debugInfo);
			}
		}

		/// <summary>
		/// Sends the given request together with a RetrieveTimestampRequest in one
		/// ExecuteMultipleRequest. ContinueOnError lets the timestamp response come back even when
		/// the first request fails, and each response item carries the index of its request. Any
		/// exception from Execute is swallowed and null is returned, so a caller must treat null as
		/// total failure.
		/// </summary>
		private ExecuteMultipleResponse HandleBatchRequest(OrganizationRequest inRequest)
		{
			ExecuteMultipleResponse reqQ = null;
			ExecuteMultipleRequest bulkReq = new ExecuteMultipleRequest();
			RetrieveTimestampRequest reqTS = new RetrieveTimestampRequest();

			bulkReq.Requests = new OrganizationRequestCollection();
			bulkReq.Requests.Add(inRequest);
			bulkReq.Requests.Add(reqTS);
			bulkReq.Settings = new ExecuteMultipleSettings()
			{
				ContinueOnError = true,
				ReturnResponses = true
			};
			try
			{
				reqQ = crmConnection.Execute(bulkReq) as ExecuteMultipleResponse;
			}
			catch
			{
			}
			return (reqQ);
		}

		/// <summary>
		/// Resolves a schema name in two steps. A RetrieveEntityRequest limited to
		/// EntityFilters.Entity learns the object type code, and the type-code overload then
		/// fetches the entity with CreateAttributeRequest's property set and returns the server
		/// stamp. The first step gets three attempts. If anything fails, all lookups are rebuilt
		/// with LoadAllEntities and byEntityNames is searched; if the name is still missing, the
		/// caught exception is rethrown. Because the type-code overload has its own reload
		/// fallback, one call can trigger two full reloads.
		/// </summary>
		private EntityMetadata GetCrmMetaData(string inEntitySchemaName, out string outTimeStamp)
		{
			RetrieveEntityRequest reqEntity;
			RetrieveEntityResponse respEntity;
			Exception myException;

			// The debugger exists only while debugging is active, and every later use checks both
			// conditions, so logging adds no work otherwise.
			IDebugger vbinDebugger = null;
			if (Debugger.DebuggingIsActive)
			{
				if (this.InstanceIDForPlugins == Guid.Empty)
					vbinDebugger = Debugger.UserDebugger.StartMemberDebugging();
				else
					vbinDebugger = Debugger.PluginDebugger(this.InstanceIDForPlugins).StartMemberDebugging();

			}

			// Assigned first because an out parameter must be set on every path, including the
			// rethrows.
			outTimeStamp = null;

			try
			{
				// Logical names are lowercase on the server, so the incoming name is lowered here.
				// RetrieveAsIfPublished false asks for the published definition only.
				reqEntity = new RetrieveEntityRequest()
				{
					EntityFilters = EntityFilters.Entity,
					LogicalName = inEntitySchemaName.ToLower(),
					RetrieveAsIfPublished = false
				};
				respEntity = null;

				try
				{
					respEntity = (RetrieveEntityResponse)this.crmConnection.Execute(reqEntity);
				}
				catch (Exception exC)
				{
					myException = exC;
					if (Debugger.DebuggingIsActive)
					{
						ManagedConnection.Instance.DebugMsg("MetaDataCollection: GetCrmMetaData(single) 1st invokation failed due to: " + myException.Message);
						if (myException.InnerException != null)
							ManagedConnection.Instance.DebugMsg("Innerexception is: " + myException.InnerException.Message);
					}

					// The second attempt runs after a fixed 500 ms pause and is otherwise
					// identical to the first.
					Thread.Sleep(500);
					try
					{
						respEntity = (RetrieveEntityResponse)this.crmConnection.Execute(reqEntity);
					}
					catch (Exception exC2)
					{
						if (Debugger.DebuggingIsActive)
						{
							ManagedConnection.Instance.DebugMsg("MetaDataCollection: GetCrmMetaData(single) 2nd invokation failed due to: " + exC2.Message);
							if (exC2.InnerException != null)
								ManagedConnection.Instance.DebugMsg("Innerexception is: " + exC2.InnerException.Message);
						}

						// With a ManagedConnection, its communicator's public InitiateConnection
						// method is invoked through reflection; ?. skips the call if no such
						// method exists, and any error from it is ignored. The third Execute then
						// runs on the same connection, and its exception goes to the outer catch.
						if (crmConnection.ManagedConnection != null)
						{
							try
							{
								crmConnection.ManagedConnection.CrmCommunicator.GetType().GetMethod("InitiateConnection", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)?.Invoke(crmConnection.ManagedConnection.CrmCommunicator, new object[] { });
							}
							catch
							{
							}
							respEntity = (RetrieveEntityResponse)this.crmConnection.Execute(reqEntity);
						}
						else
						{
							if (Debugger.DebuggingIsActive)
								ManagedConnection.Instance.DebugMsg("MetaDataCollection: GetCrmMetaData(single) managed connection is null, invoking EventWrapper.InvokeOnRefreshOrganizationService");
							// Without a ManagedConnection, a one-off replacement service is
							// requested. When none is available, throw; rethrows the second
							// failure, exC2.
							IOrganizationService tmpConnection = this.InvokeOnRefreshOrganizationService();
							if (tmpConnection != null)
							{
								respEntity = (RetrieveEntityResponse)tmpConnection.Execute(reqEntity);
								if (Debugger.DebuggingIsActive)
									ManagedConnection.Instance.DebugMsg("MetaDataCollection: GetCrmMetaData(single) managed connection reloaded by plugin event");
								// The replacement service is handed back right after its single
								// call; crmConnection itself is not replaced.
								crmConnection.ReleaseConnection(tmpConnection);
							}
							else
							{
								throw;
							}
						}
					}
				}

				// ObjectTypeCode is nullable. For an entity without one, .Value throws and control
				// goes to the catch and the full reload.
				int? typecode = respEntity.EntityMetadata.ObjectTypeCode;
				// Fetches the entity a second time by type code. This is what supplies
				// outTimeStamp, and it falls back to its own reload on failure.
				var result = this.GetCrmMetaData(typecode.Value, out outTimeStamp);
				if (result == null)
				{
					throw new System.ArgumentException("Get Entity Metadate by Schema Name failed for " + inEntitySchemaName);
				}
				return result;
			}
			catch (Exception e)
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Error("MetaDataCollection", e);

				// Rebuilds all four base lookups from entity-level data only. Entities that had
				// attributes or relationships merged into them are replaced by objects without
				// them, and the *_cache dictionaries are left as they were.
				this.LoadAllEntities(EntityFilters.Entity);

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Error("Schemaname Search after entity reload: " + inEntitySchemaName, e);

				// Compares the name exactly as passed, not lowercased, against the logical names
				// as the server returned them, because the SortedDictionary uses the default
				// case-sensitive string comparer.
				if (byEntityNames.ContainsKey(inEntitySchemaName))
					return byEntityNames[inEntitySchemaName];
				else
				{
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Error("This Request also failed! Entity '" + inEntitySchemaName + "' is really unavailable!!", e);
					throw;
				}
			}
			finally
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.StopMemberDebugging();
			}
		}

		/// <summary>
		/// Replaces the four base lookups with fresh ones built from one
		/// RetrieveAllEntitiesRequest. When a logical name or type code occurs twice, only the
		/// first entity is kept, and entities without a type code appear only in the name lookups.
		/// Whatever filter is passed, EntityLoadStatus ends as eFullLoaded. The *_cache
		/// dictionaries and myClientTimeStamp are not touched, and an Execute failure propagates to
		/// the caller.
		/// </summary>
		private void LoadAllEntities(EntityFilters inEntityFilter)
		{
			IDebugger vbinDebugger = null;
			if (Debugger.DebuggingIsActive)
			{
				if (this.InstanceIDForPlugins == Guid.Empty)
					vbinDebugger = Debugger.UserDebugger.StartMemberDebugging();
				else
					vbinDebugger = Debugger.PluginDebugger(this.InstanceIDForPlugins).StartMemberDebugging();
			}

			if (Debugger.DebuggingIsActive && vbinDebugger != null)
				vbinDebugger.Information("EntityFilter: " + inEntityFilter.ToString());

			RetrieveAllEntitiesRequest reqAllEntities = new RetrieveAllEntitiesRequest()
			{
				EntityFilters = inEntityFilter
			};

			if (Debugger.DebuggingIsActive && vbinDebugger != null)
				vbinDebugger.Information("Executing Request");

			RetrieveAllEntitiesResponse result = (RetrieveAllEntitiesResponse)this.crmConnection.Execute(reqAllEntities);
			if (Debugger.DebuggingIsActive && vbinDebugger != null)
				vbinDebugger.Information("Done");

			// New instances are assigned rather than the old ones cleared, so code that already
			// holds a reference to an old dictionary keeps seeing its old contents.
			byEntityNames = new SortedListOfStringEntityMetadata();
			byEntityTypeCode = new Dictionary<int, EntityMetadata>();
			byEntityTypeCodeCustomizeable = new Dictionary<int, EntityMetadata>();
			byEntityNamesCustomizeable = new SortedListOfStringEntityMetadata();

			if (Debugger.DebuggingIsActive && vbinDebugger != null)
				vbinDebugger.Information("Adding entities to cache");

			foreach (EntityMetadata entity in result.EntityMetadata)
			{
				if (entity.ObjectTypeCode != null)
				{
					if (!byEntityTypeCode.ContainsKey(entity.ObjectTypeCode.Value))
					{
						byEntityTypeCode.Add(entity.ObjectTypeCode.Value, entity);
					}
				}

				if (!byEntityNames.ContainsKey(entity.LogicalName))
				{
					byEntityNames.Add(entity.LogicalName, entity);
				}

				// IsCustomizable is a managed property whose .Value is the plain boolean; if the
				// property itself is null, this line throws and the rebuild stops halfway.
				if (entity.IsCustomizable.Value && !CustomizableButUseLessEntities.Contains(entity.LogicalName))
				{
					if (entity.ObjectTypeCode != null)
					{
						if (!byEntityTypeCodeCustomizeable.ContainsKey(entity.ObjectTypeCode.Value))
						{
							byEntityTypeCodeCustomizeable.Add(entity.ObjectTypeCode.Value, entity);
						}
					}
					if (!byEntityNamesCustomizeable.ContainsKey(entity.LogicalName))
					{
						byEntityNamesCustomizeable.Add(entity.LogicalName, entity);
					}
				}
			}

			if (Debugger.DebuggingIsActive && vbinDebugger != null)
				vbinDebugger.Information("Done");

			if (inEntityFilter != EntityFilters.All)
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("Creating Load On Demand Matrix");

				this.EntityLoadStatus = MetaDataCollectionBase.eLoadStatus.eFullLoaded;
			}
			else
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("ApplyLevelFilter");

				this.EntityLoadStatus = MetaDataCollectionBase.eLoadStatus.eFullLoaded;
			}

			if (Debugger.DebuggingIsActive && vbinDebugger != null)
				vbinDebugger.Information("Finished");
		}

		/// <summary>
		/// Fetches all listed type codes in one RetrieveMetadataChanges request, including the
		/// EntityMetadataLoDProperties, and registers each returned entity with the response's
		/// server stamp. Returns how many entities came back. On any failure it logs, rebuilds the
		/// lookups with LoadAllEntities under the lock and returns 0; if that reload also throws,
		/// the exception leaves the method. An empty list sends a filter with no conditions, and
		/// the server's answer to that decides the count.
		/// </summary>
		public int PrecacheEntityMetadata(List<int> inTypeCodes, out string outTimeStamp)
		{
			IDebugger vbinDebugger = null;
			if (Debugger.DebuggingIsActive)
			{
				if (this.InstanceIDForPlugins == Guid.Empty)
					vbinDebugger = Debugger.UserDebugger.StartMemberDebugging();
				else
					vbinDebugger = Debugger.PluginDebugger(this.InstanceIDForPlugins).StartMemberDebugging();
			}

			outTimeStamp = null;

			try
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("Preparing Metadata Filter Expression...");

				MetadataFilterExpression mfE = new MetadataFilterExpression(LogicalOperator.Or);
				int currentTypeCode;

				foreach (int typeCode in inTypeCodes)
				{
					currentTypeCode = typeCode;
					if (Debugger.DebuggingIsActive)
						if (vbinDebugger != null)
							vbinDebugger.Information("Adding DelegateType: " + currentTypeCode);

					// One Equals condition per code, joined by LogicalOperator.Or, so an entity
					// matches any listed code. For example, codes 1 and 2 give objecttypecode = 1
					// OR objecttypecode = 2.
					mfE.Conditions.Add(new MetadataConditionExpression("objecttypecode", MetadataConditionOperator.Equals, currentTypeCode));
				}

				try
				{
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Information("Generating Retrieve Request and Submitting to CRM/OrgSvc...");

					RetrieveMetadataChangesRequest request = null;
					// true adds EntityMetadataLoDProperties. With no client stamp, the server
					// returns the current definitions of all matches rather than only the changes.
					request = this.CreateAttributeRequest(mfE, true, null);

					RetrieveMetadataChangesResponse response = (RetrieveMetadataChangesResponse)this.crmConnection.Execute(request);
					// Set before the merge loop, so the caller receives the stamp even if a later
					// merge throws and the method falls back to returning 0.
					outTimeStamp = response.ServerVersionStamp;

					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Information("Request successfull, response contains " + response.EntityMetadata.Count + " entities");

					foreach (EntityMetadata resultEntity in response.EntityMetadata)
					{
						// The lock is taken per entity, so other threads can read between two
						// merges and may see only part of the requested set.
						lock (oLockObject) this.CrmCacheAttributeFileAdd(resultEntity, outTimeStamp);
					}
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
					{
						vbinDebugger.Information("Done all");
						vbinDebugger.Information(DebugInfo);
					}

					return response.EntityMetadata.Count;
				}
				catch (Exception e)
				{
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Error("MetadataInstance::UpdateMetaData: ", e);
					throw;
				}
				finally
				{
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.StopMemberDebugging();
				}
			}
			catch (Exception exe)
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Error("MetaDataCollection", exe);

				lock (oLockObject) this.LoadAllEntities(EntityFilters.Entity);
			}
			finally
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.StopMemberDebugging();
			}

			return (0);

		}

		/// <summary>
		/// Wraps the filter overload with a single objecttypecode condition. A null result, meaning
		/// the server returned zero or several entities, becomes an ArgumentException so the catch
		/// treats it like a request failure: full LoadAllEntities reload, then a lookup in
		/// byEntityTypeCode, and a rethrow if the code is still unknown.
		/// </summary>
		private EntityMetadata GetCrmMetaData(int inEntityTypeCode, out string outTimeStamp)
		{
			IDebugger vbinDebugger = null;
			if (Debugger.DebuggingIsActive)
			{
				if (this.InstanceIDForPlugins == Guid.Empty)
					vbinDebugger = Debugger.UserDebugger.StartMemberDebugging();
				else
					vbinDebugger = Debugger.PluginDebugger(this.InstanceIDForPlugins).StartMemberDebugging();

			}

			outTimeStamp = null;

			try
			{
				MetadataFilterExpression mfE = new MetadataFilterExpression(LogicalOperator.And);
				mfE.Conditions.Add(new MetadataConditionExpression("objecttypecode", MetadataConditionOperator.Equals, inEntityTypeCode));

				EntityMetadata result = this.GetCrmMetaData(mfE, out outTimeStamp);
				if (result == null)
				{
					throw new System.ArgumentException("Get Entity Metadate by Type Code failed for " + inEntityTypeCode);
				}

				return result;
			}
			catch (Exception e)
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Error("MetaDataCollection", e);

				this.LoadAllEntities(EntityFilters.Entity);

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Error("TypeCode Search after entity reload: " + inEntityTypeCode, e);

				if (byEntityTypeCode.ContainsKey(inEntityTypeCode))
					return byEntityTypeCode[inEntityTypeCode];
				else
				{
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Error("This Retriev Action also failed! Entity with Typecode '" + inEntityTypeCode + "' is really unavailable!", e);
					throw;
				}
			}
			finally
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.StopMemberDebugging();
			}
		}

		/// <summary>
		/// Runs one RetrieveMetadataChanges request for the filter without the
		/// EntityMetadataLoDProperties and without a client stamp, using the same three-attempt
		/// retry as the schema-name overload. It returns the entity only when exactly one came
		/// back; zero or several give null, although outTimeStamp is still set from the response.
		/// Exceptions are logged and rethrown.
		/// </summary>
		private EntityMetadata GetCrmMetaData(MetadataFilterExpression inFilter, out string outTimeStamp)
		{
			RetrieveMetadataChangesRequest reqAttribute;
			RetrieveMetadataChangesResponse respAttribute = null;
			Exception myException;

			IDebugger vbinDebugger = null;
			if (Debugger.DebuggingIsActive)
			{
				if (this.InstanceIDForPlugins == Guid.Empty)
					vbinDebugger = Debugger.UserDebugger.StartMemberDebugging();
				else
					vbinDebugger = Debugger.PluginDebugger(this.InstanceIDForPlugins).StartMemberDebugging();

			}

			outTimeStamp = null;

			// The log line is wrapped in its own try so that reading InstanceID or the
			// connection's InstanceID cannot stop the request.
			try
			{
				if (Debugger.DebuggingIsActive)
				{
					if (vbinDebugger != null)
						vbinDebugger.Information(@"Building Retrieve Request, Plugin " + this.InstanceID + " Connection " + this.crmConnection.InstanceID);
				}
			}
			catch
			{

			}
			try
			{
				// false leaves out the EntityMetadataLoDProperties; the null client stamp also
				// means no deleted-metadata filter is set.
				reqAttribute = this.CreateAttributeRequest(inFilter, false, null, null);
				respAttribute = null;

				try
				{
					respAttribute = (RetrieveMetadataChangesResponse)this.crmConnection.Execute(reqAttribute);
				}
				catch (Exception ex1)
				{
					myException = ex1;
					if (Debugger.DebuggingIsActive)
					{
						ManagedConnection.Instance.DebugMsg("MetaDataCollection: GetCrmMetaData(single) 1st invokation failed due to: " + myException.Message);
						if (myException.InnerException != null)
							ManagedConnection.Instance.DebugMsg("Innerexception is: " + myException.InnerException.Message);
					}

					Thread.Sleep(500);

					IOrganizationService tmpConnection;

					try
					{
						respAttribute = (RetrieveMetadataChangesResponse)this.crmConnection.Execute(reqAttribute);
					}
					catch (Exception ex2)
					{
						if (Debugger.DebuggingIsActive)
						{
							ManagedConnection.Instance.DebugMsg("MetaDataCollection: GetCrmMetaData(single) 2nd invokation failed due to: " + ex2.Message);
							if (ex2.InnerException != null)
								ManagedConnection.Instance.DebugMsg("Innerexception is: " + ex2.InnerException.Message);
						}
						// Same recovery as in the schema-name overload: reflectively re-initiate
						// the communicator and try once more, or make a single call on a
						// replacement service; when neither is available, the second failure is
						// rethrown.
						if (crmConnection.ManagedConnection != null)
						{
							try
							{
								crmConnection.ManagedConnection.CrmCommunicator.GetType().GetMethod("InitiateConnection", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)?.Invoke(crmConnection.ManagedConnection.CrmCommunicator, new object[] { });
							}
							catch
							{
							}
							respAttribute = (RetrieveMetadataChangesResponse)this.crmConnection.Execute(reqAttribute);
						}
						else
						{
							if (Debugger.DebuggingIsActive)
								ManagedConnection.Instance.DebugMsg("MetaDataCollection: GetCrmMetaData(single) managed connection is null, invoking EventWrapper.InvokeOnRefreshOrganizationService");
							tmpConnection = this.InvokeOnRefreshOrganizationService();
							if (tmpConnection != null)
							{
								respAttribute = (RetrieveMetadataChangesResponse)tmpConnection.Execute(reqAttribute);
								if (Debugger.DebuggingIsActive)
									ManagedConnection.Instance.DebugMsg("MetaDataCollection: GetCrmMetaData(single) managed connection reloaded by plugin event");
								crmConnection.ReleaseConnection(tmpConnection);
							}
							else
							{
								throw;
							}
						}
					}
				}

				// Stored before the count check, so a null return still hands the caller the
				// server stamp.
				outTimeStamp = respAttribute.ServerVersionStamp;

				if (respAttribute.EntityMetadata.Count == 1)
				{
					return respAttribute.EntityMetadata[0];
				}

			}
			catch (Exception e)
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Error("MetadataInstance::UpdateMetaData: ", e);
				throw;
			}
			finally
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.StopMemberDebugging();
			}
			return null;
		}

		/// <summary>
		/// Turns the TimeStamp into its stamp string, or into null when TimeStamp.IsEmpty reports
		/// it empty. A null stamp stored as myClientTimeStamp makes the next merge start from empty
		/// lookups.
		/// </summary>
		private void CrmCacheAttributeFileAdd(EntityMetadata[] inEM, TimeStamp inTimeStamp)
		{
			string timeStamp = null;

			if (!TimeStamp.IsEmpty(inTimeStamp))
			{
				timeStamp = inTimeStamp.ToStampString();
			}

			this.CrmCacheAttributeFileAdd(inEM, timeStamp, false);
		}

		/// <summary>
		/// Passes a null array, which makes the three-argument overload fetch all non-excluded
		/// entities from the server and merge them. The list getters use this form.
		/// </summary>
		private void CrmCacheAttributeFileAdd()
		{
			this.CrmCacheAttributeFileAdd((EntityMetadata[])null);
		}

		private void CrmCacheAttributeFileAdd(EntityMetadata[] inEM)
		{
			this.CrmCacheAttributeFileAdd(inEM, null, false);
		}

		private void CrmCacheAttributeFileAdd(EntityMetadata[] inEM, string inOptionsTimeStamp)
		{
			this.CrmCacheAttributeFileAdd(inEM, inOptionsTimeStamp, false);
		}

		/// <summary>
		/// With an array, wraps it in an EntityMetadataCollection and merges it with no response,
		/// so no deletions are applied. Without one, it requests every entity not in
		/// DefaultExcludedEntities without the EntityMetadataLoDProperties. An organization-service
		/// fault from that request is rethrown as ConvertFaultExceptionTo's plain Exception; other
		/// errors propagate unchanged. The response is passed on to the merge only when it reports
		/// deleted metadata.
		/// </summary>
		private void CrmCacheAttributeFileAdd(EntityMetadata[] inEM, string inOptionsTimeStamp, bool inReloadEntityOnTimeStampConflict)
		{
			EntityFilters entityfilter = EntityFilters.Entity;

			if (Debugger.DebuggingIsActive)
			{
				ManagedConnection.Instance.DebugMsg("CrmCacheAttributeFileAdd: Start. Filter: " + entityfilter.ToString());
			}

			RetrieveMetadataChangesRequest reqAttribute = null;
			RetrieveMetadataChangesResponse respAttribute = null;
			EntityMetadataCollection EMcoll;

			if (inEM != null)
			{
				EMcoll = new EntityMetadataCollection();
				EMcoll.AddRange(inEM);

				this.CrmCacheAttributeFileAdd(null, EMcoll, inOptionsTimeStamp, inReloadEntityOnTimeStampConflict, false);
			}
			else
			{
				reqAttribute = this.CreateAttributeRequest(false);
				try
				{
					respAttribute = this.crmConnection.Execute(reqAttribute) as RetrieveMetadataChangesResponse;
				}
				catch (Exception exC)
				{
					if (!string.IsNullOrEmpty(reqAttribute.ClientVersionStamp))
					{
						reqAttribute.ClientVersionStamp = null;
						respAttribute = this.crmConnection.Execute(reqAttribute) as RetrieveMetadataChangesResponse;
					}
					else
					{
						if (exC is FaultException<OrganizationServiceFault>)
						{
							FaultException<OrganizationServiceFault> myEx = null;
							myEx = (FaultException<OrganizationServiceFault>)exC;

							throw (ConvertFaultExceptionTo(myEx));

						}
						else
						{
							throw;
						}
					}
				}

				// Only a response that reports deleted metadata is handed to the merge, because
				// the merge reads it solely to apply those deletions.
				if (this.CrmCacheRequestRetrievedLODMD(respAttribute))
				{
					this.CrmCacheAttributeFileAdd(respAttribute, respAttribute.EntityMetadata, respAttribute.ServerVersionStamp, inReloadEntityOnTimeStampConflict, false);
				}
				else
				{
					this.CrmCacheAttributeFileAdd(null, respAttribute.EntityMetadata, respAttribute.ServerVersionStamp, inReloadEntityOnTimeStampConflict, false);
				}

			}
		}

		/// <summary>
		/// Flattens a fault into one message: the exception type and message, then one line for
		/// each fault in the chain, starting with Detail itself. For example, a Detail with message
		/// "X" whose InnerFault has an empty message gives three lines: the header, "Inner fault:
		/// X" and "&lt;no inner exception&gt;". A fault without Detail falls back to the
		/// exception's ToString.
		/// </summary>
		private Exception ConvertFaultExceptionTo(FaultException<OrganizationServiceFault> inSource)
		{
			Exception myDetail = null;
			OrganizationServiceFault detOSF = null;
			string msg = string.Empty;
			msg = msg + inSource.GetType().ToString() + ": " + inSource.Message + System.Environment.NewLine;
			if (inSource.Detail != null)
			{
				detOSF = inSource.Detail;
				while (detOSF != null)
				{
					if (string.IsNullOrEmpty(detOSF.Message))
					{
						msg = msg + "<no inner exception>" + System.Environment.NewLine;
					}
					else
					{
						msg = msg + "Inner fault: " + detOSF.Message + System.Environment.NewLine;
					}
					detOSF = detOSF.InnerFault;
				}
				myDetail = new Exception(msg);
			}
			else
			{
				myDetail = new Exception(inSource.ToString());
			}

			return myDetail;

		}

		/// <summary>
		/// The central merge, run under oLockObject. If myClientTimeStamp is null, the four base
		/// lookups are replaced by empty ones; otherwise the entities, attributes and relationships
		/// that a supplied response reports deleted are removed first. The new stamp is then
		/// stored, and each entity is either registered as delivered or, with
		/// inReloadEntityOnTimeStampConflict, fetched again through PostLoadDetails. Errors are
		/// logged and swallowed unless Debugger.ThrowOnException is set. The *_cache dictionaries
		/// are never cleared here.
		/// </summary>
		[MethodName("FillCollection")]
		private void CrmCacheAttributeFileAdd(RetrieveMetadataChangesResponse inCrmMDResponse, EntityMetadataCollection inCrmMdCollection, string inOptionsTimeStamp, bool inReloadEntityOnTimeStampConflict, bool InCalledFromCore)
		{
			IDebugger vbinDebugger = null;
			if (Debugger.DebuggingIsActive)
			{
				vbinDebugger = Debugger.UserDebugger.StartMemberDebugging();
			}

			// The lookups are rebuilt and merged under the lock the indexers take, so a
			// background load and a reading thread never use them at the same time.
			Monitor.Enter(oLockObject);
			try
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("Setting member variables");

				EntityMetadata CurrentEntityMetadata = null;
				List<AttributeMetadata> CurrentAttributeMetadata = null;
				List<OneToManyRelationshipMetadata> CurrentOneToManyMetadata = null;
				List<ManyToManyRelationshipMetadata> CurrentManyToManyRelationship = null;
				MetadataBase CurrentMetaData = null;

				// LoadMetaData's full load sets the stamp to null before it calls in, so that path
				// always starts from empty base lookups and the incoming collection becomes the
				// whole content.
				if (this.myClientTimeStamp == null)
				{
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Information("Client Timestamp == null, clear lists");

					byEntityNames = new SortedListOfStringEntityMetadata();
					byEntityTypeCode = new Dictionary<int, EntityMetadata>();
					byEntityTypeCodeCustomizeable = new Dictionary<int, EntityMetadata>();
					byEntityNamesCustomizeable = new SortedListOfStringEntityMetadata();
				}
				else
				{
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Information("Client Timestamp != null, do nothing on member variables");

					if (inCrmMDResponse != null)
					{
						// Deleted entities are reported only by MetadataId, so each id is matched
						// by scanning byEntityTypeCode. An entity without a type code is not in
						// that lookup and so is never removed here. A match is removed from all
						// four base lookups but not from the *_cache dictionaries.
						if (inCrmMDResponse.DeletedMetadata.ContainsKey(DeletedMetadataFilters.Entity))
						{
							foreach (Guid deletedEntityId in inCrmMDResponse.DeletedMetadata[DeletedMetadataFilters.Entity])
							{
								string currentEntityName = null;
								int currentObjectTypeCode = 0;

								if (Debugger.DebuggingIsActive && vbinDebugger != null)
									vbinDebugger.Information("LoDMD: Found Deleted Entity Guid in inCrmMDResponse:" + deletedEntityId);
								foreach (EntityMetadata loopEM in byEntityTypeCode.Values)
								{
									if (loopEM.MetadataId.HasValue)
									{
										if (loopEM.MetadataId.Value == deletedEntityId)
										{
											currentEntityName = loopEM.SchemaName;
											currentObjectTypeCode = loopEM.ObjectTypeCode.Value;
											break;
										}
									}
								}
								if (!string.IsNullOrEmpty(currentEntityName))
								{
									if (Debugger.DebuggingIsActive && vbinDebugger != null)
										vbinDebugger.Information("LoDMD: Removing " + currentEntityName + " with objecttypcode: " + currentObjectTypeCode);
									byEntityNames.Remove(currentEntityName);
									byEntityNamesCustomizeable.Remove(currentEntityName);
									byEntityTypeCode.Remove(currentObjectTypeCode);
									byEntityTypeCodeCustomizeable.Remove(currentObjectTypeCode);
								}
							}
						}

						// Each deleted attribute id is searched for through the entities'
						// Attributes arrays. An attribute whose parent entity is in the
						// deleted-entity list is skipped, since that entity was handled above.
						if (inCrmMDResponse.DeletedMetadata.ContainsKey(DeletedMetadataFilters.Attribute))
						{
							foreach (Guid deletedAttributeId in inCrmMDResponse.DeletedMetadata[DeletedMetadataFilters.Attribute])
							{
								CurrentEntityMetadata = null;
								CurrentMetaData = this.FindAttributeMetadataByMetadatId(deletedAttributeId, out CurrentEntityMetadata);
								if (CurrentMetaData != null)
								{
									if (CurrentEntityMetadata != null)
									{
										if (CurrentEntityMetadata.MetadataId.HasValue && inCrmMDResponse.DeletedMetadata.ContainsKey(DeletedMetadataFilters.Entity))
										{
											if (inCrmMDResponse.DeletedMetadata[DeletedMetadataFilters.Entity].Contains(CurrentEntityMetadata.MetadataId.Value))
											{
												// parent entity is deleted as well
												continue;
											}
										}
									}

									// List.Remove matches by reference, which works because the
									// object was taken from this same array. The shortened copy is
									// written back through reflection, and the entity is then
									// registered again with the new stamp.
									if (CurrentMetaData is AttributeMetadata)
									{
										CurrentAttributeMetadata = CurrentEntityMetadata.Attributes.ToList();
										CurrentAttributeMetadata.Remove((AttributeMetadata)CurrentMetaData);
										typeof(EntityMetadata).GetProperty("Attributes").SetValue(CurrentEntityMetadata, CurrentAttributeMetadata.ToArray());
										this.CrmCacheAttributeFileAdd(CurrentEntityMetadata, inOptionsTimeStamp);
									}
								}
							}
						}

						// Each deleted relationship id is searched for on every entity, checking
						// OneToMany, ManyToOne and ManyToMany in that order. The two passes below
						// handle both entities of the relationship, the second one found by
						// searching again while skipping the first holder's logical name.
						if (inCrmMDResponse.DeletedMetadata.ContainsKey(DeletedMetadataFilters.Relationship))
						{
							foreach (Guid deletedRSId in inCrmMDResponse.DeletedMetadata[DeletedMetadataFilters.Relationship])
							{
								CurrentEntityMetadata = null;
								CurrentMetaData = this.FindRelationshipMetadataByMetadatId(deletedRSId, out CurrentEntityMetadata, null);
								if (CurrentMetaData != null)
								{
									// a relationship is held by both related entities
									for (int pass = 0; pass < 2; pass++)
									{
										if (CurrentMetaData != null)
										{
											if (CurrentEntityMetadata != null)
											{
												if (CurrentEntityMetadata.MetadataId.HasValue && inCrmMDResponse.DeletedMetadata.ContainsKey(DeletedMetadataFilters.Entity))
												{
													if (inCrmMDResponse.DeletedMetadata[DeletedMetadataFilters.Entity].Contains(CurrentEntityMetadata.MetadataId.Value))
													{
														// continue skips the re-search at the end of the
														// pass, so the next pass sees the same deleted
														// holder again and skips too; the other holder is
														// then not looked for.
														continue;
													}
												}
											}

											if (CurrentMetaData is OneToManyRelationshipMetadata)
											{
												CurrentOneToManyMetadata = new List<OneToManyRelationshipMetadata>();
												// Contains compares against the entity's own
												// OneToManyRelationships array. false means the
												// object was found in ManyToOneRelationships, so
												// that array is rewritten instead.
												if (CurrentEntityMetadata.OneToManyRelationships.Contains((OneToManyRelationshipMetadata)CurrentMetaData))
												{
													CurrentOneToManyMetadata = CurrentEntityMetadata.OneToManyRelationships.ToList();
													CurrentOneToManyMetadata.Remove((OneToManyRelationshipMetadata)CurrentMetaData);
													typeof(EntityMetadata).GetProperty("OneToManyRelationships").SetValue(CurrentEntityMetadata, CurrentOneToManyMetadata.ToArray());
													this.CrmCacheAttributeFileAdd(CurrentEntityMetadata, inOptionsTimeStamp);
												}
												else
												{
													CurrentOneToManyMetadata = CurrentEntityMetadata.ManyToOneRelationships.ToList();
													CurrentOneToManyMetadata.Remove((OneToManyRelationshipMetadata)CurrentMetaData);
													typeof(EntityMetadata).GetProperty("ManyToOneRelationships").SetValue(CurrentEntityMetadata, CurrentOneToManyMetadata.ToArray());
													this.CrmCacheAttributeFileAdd(CurrentEntityMetadata, inOptionsTimeStamp);
												}
											}
											else if (CurrentMetaData is ManyToManyRelationshipMetadata)
											{
												CurrentManyToManyRelationship = new List<ManyToManyRelationshipMetadata>();
												CurrentManyToManyRelationship = CurrentEntityMetadata.ManyToManyRelationships.ToList();
												CurrentManyToManyRelationship.Remove((ManyToManyRelationshipMetadata)CurrentMetaData);
												typeof(EntityMetadata).GetProperty("ManyToManyRelationships").SetValue(CurrentEntityMetadata, CurrentManyToManyRelationship.ToArray());
												this.CrmCacheAttributeFileAdd(CurrentEntityMetadata, inOptionsTimeStamp);
											}

											// Skips the entity just handled. For a relationship of
											// an entity with itself, the search finds nothing, and
											// the second pass does nothing because CurrentMetaData
											// is null.
											CurrentMetaData = this.FindRelationshipMetadataByMetadatId(deletedRSId, out CurrentEntityMetadata, CurrentEntityMetadata.LogicalName);
										}
									}
								}
							}
						}
					}
				}

				// Stored before the loop, so an exception partway through still leaves the new
				// stamp in place. A null stamp, as from the one-argument array overload, makes the
				// next merge start from empty lookups again.
				this.myClientTimeStamp = inOptionsTimeStamp;

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("New CrmMetadata timestamp is " + this.myClientTimeStamp);

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("Adding EntityMetadata to local Caches");

				foreach (EntityMetadata itemEM in inCrmMdCollection)
				{
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Information("Entity: " + itemEM.SchemaName);

					// Re-fetches each entity by logical name instead of using the delivered
					// object. InCalledFromCore limits that fetch to entity-level data; otherwise
					// everything is loaded. PostLoadDetails takes oLockObject again, which the
					// same thread may do.
					if (inReloadEntityOnTimeStampConflict)
					{
						if (Debugger.DebuggingIsActive && vbinDebugger != null)
							vbinDebugger.Information("Reload entity on timestamp == true");

						if (InCalledFromCore)
							PostLoadDetails(itemEM.LogicalName.ToLower(), EntityFilters.Entity);
						else
							PostLoadDetails(itemEM.LogicalName.ToLower(), EntityFilters.All);
					}
					else
					{
						if (Debugger.DebuggingIsActive && vbinDebugger != null)
							vbinDebugger.Information("Reload entity on timestamp == false, Fill metadata in globale structures");

						// Registers the delivered object as it is, together with this call's
						// stamp.
						this.CrmCacheAttributeFileAdd(itemEM, inOptionsTimeStamp);
					}
				}

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("Done");

				return;
			}
			catch (Exception e)
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
				{
					Exception innerex;
					vbinDebugger.Error(e);

					for (innerex = e.InnerException; innerex != null; innerex = innerex.InnerException)
					{
						vbinDebugger.InnerError(innerex);
					}

					vbinDebugger.LastException = e;
				}
				if (Debugger.ThrowOnException) throw e;

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("Error catched but exception is ignored");

				return;
			}
			finally
			{
				// Released in finally, so the lock is freed even when the catch block rethrows
				// because ThrowOnException is set.
				Monitor.Exit(oLockObject);
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.StopMemberDebugging();
			}
		}

		/// <summary>
		/// Registers one entity in every applicable lookup and replaces any entry with the same
		/// key: base lookups receive the EntityMetadata, and the *_cache dictionaries receive a new
		/// EntityMetadataCacheItem carrying the stamp. Type-code lookups are skipped when
		/// ObjectTypeCode is null, and names are keyed by the lowercased logical name. Every caller
		/// in this class holds oLockObject; the method itself takes no lock.
		/// </summary>
		private void CrmCacheAttributeFileAdd(EntityMetadata inCurrentEntityMetadata, string inOptionsTimeStamp)
		{
			EntityMetadataCacheItem cacheItem = null;
			cacheItem = new EntityMetadataCacheItem(this.crmConnection, this, inCurrentEntityMetadata);
			cacheItem.TimeStamp = inOptionsTimeStamp;

			if (inCurrentEntityMetadata.ObjectTypeCode != null)
			{
				if (!base.byEntityTypeCode.ContainsKey(inCurrentEntityMetadata.ObjectTypeCode.Value))
				{
					base.byEntityTypeCode.Add(inCurrentEntityMetadata.ObjectTypeCode.Value, inCurrentEntityMetadata);
				}
				else
				{
					base.byEntityTypeCode[inCurrentEntityMetadata.ObjectTypeCode.Value] = inCurrentEntityMetadata;
				}
				if (!byEntityTypeCode_cache.ContainsKey(inCurrentEntityMetadata.ObjectTypeCode.Value))
				{
					byEntityTypeCode_cache.Add(inCurrentEntityMetadata.ObjectTypeCode.Value, cacheItem);
				}
				else
				{
					byEntityTypeCode_cache[inCurrentEntityMetadata.ObjectTypeCode.Value] = cacheItem;
				}
			}

			// The base name lookups are keyed by the lowercased logical name here, while
			// LoadAllEntities keys them by LogicalName as the server returned it.
			if (!base.byEntityNames.ContainsKey(inCurrentEntityMetadata.LogicalName.ToLower()))
			{
				base.byEntityNames.Add(inCurrentEntityMetadata.LogicalName.ToLower(), inCurrentEntityMetadata);
			}
			else
			{
				base.byEntityNames[inCurrentEntityMetadata.LogicalName.ToLower()] = inCurrentEntityMetadata;
			}
			if (!byEntityNames_cache.ContainsKey(inCurrentEntityMetadata.LogicalName.ToLower()))
			{
				byEntityNames_cache.Add(inCurrentEntityMetadata.LogicalName.ToLower(), cacheItem);
			}
			else
			{
				byEntityNames_cache[inCurrentEntityMetadata.LogicalName.ToLower()] = cacheItem;
			}

			// .Value throws if IsCustomizable itself is null, for example on metadata fetched
			// without that property; the exception goes to whichever caller is on the stack.
			if (inCurrentEntityMetadata.IsCustomizable.Value)
			{
				// Entities in CustomizableButUseLessEntities return here, after the general
				// lookups and before the customizable ones.
				if (CustomizableButUseLessEntities.Contains(inCurrentEntityMetadata.LogicalName))
				{
					return;
				}

				if (inCurrentEntityMetadata.ObjectTypeCode != null)
				{
					if (!base.byEntityTypeCodeCustomizeable.ContainsKey(inCurrentEntityMetadata.ObjectTypeCode.Value))
					{
						base.byEntityTypeCodeCustomizeable.Add(inCurrentEntityMetadata.ObjectTypeCode.Value, inCurrentEntityMetadata);
					}
					else
					{
						base.byEntityTypeCodeCustomizeable[inCurrentEntityMetadata.ObjectTypeCode.Value] = inCurrentEntityMetadata;
					}

					if (!byEntityTypeCodeCustomizeable_cache.ContainsKey(inCurrentEntityMetadata.ObjectTypeCode.Value))
					{
						byEntityTypeCodeCustomizeable_cache.Add(inCurrentEntityMetadata.ObjectTypeCode.Value, cacheItem);
					}
					else
					{
						byEntityTypeCodeCustomizeable_cache[inCurrentEntityMetadata.ObjectTypeCode.Value] = cacheItem;
					}
				}
				if (!base.byEntityNamesCustomizeable.ContainsKey(inCurrentEntityMetadata.LogicalName.ToLower()))
				{
					base.byEntityNamesCustomizeable.Add(inCurrentEntityMetadata.LogicalName.ToLower(), inCurrentEntityMetadata);
				}
				else
				{
					base.byEntityNamesCustomizeable[inCurrentEntityMetadata.LogicalName.ToLower()] = inCurrentEntityMetadata;
				}

				if (!byEntityNamesCustomizeable_cache.ContainsKey(inCurrentEntityMetadata.LogicalName.ToLower()))
				{
					byEntityNamesCustomizeable_cache.Add(inCurrentEntityMetadata.LogicalName.ToLower(), cacheItem);
				}
				else
				{
					byEntityNamesCustomizeable_cache[inCurrentEntityMetadata.LogicalName.ToLower()] = cacheItem;
				}
			}
		}

		#region Indexer

		/// <summary>
		/// On a miss in byEntityTypeCode_cache, fetches the entity by type code and adds it, with
		/// its stamp, to both cache dictionaries and both general base lookups; the customizable
		/// lookups are not updated on this path. On a hit, the item is refreshed only when
		/// KeepUpdated is set. Failures are logged and swallowed, and the result always comes from
		/// base[inEntityTypeCode].
		/// </summary>
		public override EntityMetadata this[int inEntityTypeCode]
		{
			get
			{
				IDebugger vbinDebugger = null;
				if (Debugger.DebuggingIsActive)
				{
					if (this.InstanceIDForPlugins == Guid.Empty)
						vbinDebugger = Debugger.UserDebugger.StartMemberDebugging();
					else
						vbinDebugger = Debugger.PluginDebugger(this.InstanceIDForPlugins).StartMemberDebugging();
				}

				lock (oLockObject)
				{
					try
					{
						if (!byEntityTypeCode_cache.ContainsKey(inEntityTypeCode))
						{
							if (Debugger.DebuggingIsActive)
								if (vbinDebugger != null)
									vbinDebugger.Information("Get from Crm: " + inEntityTypeCode);

							EntityMetadata newEM;
							EntityMetadataCacheItem vbinCache;
							string outTimeStamp = null;

							// Dictionary.Add throws on a key that already exists, for example
							// after GetCrmMetaData recovered through LoadAllEntities. The catch
							// below swallows that, and any Adds that ran before the throw stay in
							// place.
							newEM = this.GetCrmMetaData(inEntityTypeCode, out outTimeStamp);
							if (newEM != null)
							{
								if (Debugger.DebuggingIsActive)
									if (vbinDebugger != null)
										vbinDebugger.Information("Success!");

								vbinCache = new EntityMetadataCacheItem(this.crmConnection, this, newEM);
								vbinCache.TimeStamp = outTimeStamp;

								byEntityTypeCode_cache.Add(inEntityTypeCode, vbinCache);
								// Keyed by the lowercased SchemaName, which matches the merge
								// path's lowercased LogicalName whenever the two names differ only
								// in case.
								byEntityNames_cache.Add(newEM.SchemaName.ToLower(), vbinCache);

								base.byEntityTypeCode.Add(inEntityTypeCode, newEM);
								base.byEntityNames.Add(newEM.SchemaName.ToLower(), newEM);
							}
						}
						else
						{
							// A hit with KeepUpdated off costs nothing beyond the dictionary
							// lookup.
							if (KeepUpdated)
							{
								byEntityTypeCode_cache[inEntityTypeCode].UpdateMetadata(EntityMetadataCacheItem.eRelationType.None);
							}
						}
					}
					catch (Exception e)
					{
						if (Debugger.DebuggingIsActive)
							if (vbinDebugger != null)
								vbinDebugger.Error("Error on Get from Crm", e);

					}
					finally
					{
						if (Debugger.DebuggingIsActive)
						{
							if (vbinDebugger != null)
								vbinDebugger.StopMemberDebugging();
						}
					}
				}
				// The base lookup takes the lock again, after any load attempt. When loading
				// failed, the result depends entirely on what the base class does with an unknown
				// key.
				lock (oLockObject) return (base[inEntityTypeCode]);
			}
		}

		/// <summary>
		/// Same flow as the type-code indexer, keyed by the lowercased name. The fetched entity
		/// must have a type code, because ObjectTypeCode.Value is read for the type-code
		/// dictionaries; a null there throws and is swallowed by the catch.
		/// </summary>
		public override EntityMetadata this[string inEntitySchemaName]
		{
			get
			{
				IDebugger vbinDebugger = null;
				if (Debugger.DebuggingIsActive)
				{
					if (this.InstanceIDForPlugins == Guid.Empty)
						vbinDebugger = Debugger.UserDebugger.StartMemberDebugging();
					else
						vbinDebugger = Debugger.PluginDebugger(this.InstanceIDForPlugins).StartMemberDebugging();
				}

				lock (oLockObject)
				{
					try
					{
						// The cache check lowercases the name, but the final base lookup below
						// passes it unchanged, so how a mixed-case name is matched there is
						// decided by the base indexer.
						if (!byEntityNames_cache.ContainsKey(inEntitySchemaName.ToLower()))
						{
							if (Debugger.DebuggingIsActive)
								if (vbinDebugger != null)
									vbinDebugger.Information("Get from Crm: " + inEntitySchemaName);

							EntityMetadata newEM;
							EntityMetadataCacheItem vbinCache;
							string outTimeStamp = null;

							newEM = this.GetCrmMetaData(inEntitySchemaName, out outTimeStamp);
							if (newEM != null)
							{
								if (Debugger.DebuggingIsActive)
									if (vbinDebugger != null)
										vbinDebugger.Information("Success!");

								vbinCache = new EntityMetadataCacheItem(this.crmConnection, this, newEM);
								vbinCache.TimeStamp = outTimeStamp;

								byEntityTypeCode_cache.Add(newEM.ObjectTypeCode.Value, vbinCache);
								byEntityNames_cache.Add(newEM.SchemaName.ToLower(), vbinCache);

								base.byEntityTypeCode.Add(newEM.ObjectTypeCode.Value, newEM);
								base.byEntityNames.Add(newEM.SchemaName.ToLower(), newEM);
							}
						}
						else
						{
							if (KeepUpdated)
							{
								byEntityNames_cache[inEntitySchemaName.ToLower()].UpdateMetadata(EntityMetadataCacheItem.eRelationType.None);
							}
						}
					}
					catch (Exception e)
					{
						if (Debugger.DebuggingIsActive)
							if (vbinDebugger != null)
								vbinDebugger.Error("Error on Get from Crm", e);
					}
					finally
					{
						if (Debugger.DebuggingIsActive)
						{
							if (vbinDebugger != null)
								vbinDebugger.StopMemberDebugging();
						}
					}
				}
				// The lock is taken again for the base lookup, after the load attempt above has
				// released it.
				lock (oLockObject) return (base[inEntitySchemaName]);
			}
		}

		#endregion

		#region load on demand wrapper methods

		/// <summary>
		/// Each accessor goes through byEntityTypeCode_cache by the entity's type code. The entity
		/// must have a type code and must already be registered, or the dictionary indexer throws
		/// KeyNotFoundException. No lock is taken, and what the collections return is decided by
		/// EntityMetadataCacheItem.
		/// </summary>
		public AttributeMetadata[] GetAttributeMetadata(EntityMetadata inEntity)
		{
			return this.byEntityTypeCode_cache[inEntity.ObjectTypeCode.Value].Attributes.MetaData;
		}
		/// <summary>
		/// Looks up a single attribute by name through the cache item's attribute collection
		/// indexer.
		/// </summary>
		public AttributeMetadata GetAttributeMetadata(EntityMetadata inEntity, string inAttributeName)
		{
			return this.byEntityTypeCode_cache[inEntity.ObjectTypeCode.Value].Attributes[inAttributeName];
		}

		public OneToManyRelationshipMetadata[] GetRelationshipMetadataOneToMany(EntityMetadata inEntity)
		{
			return this.byEntityTypeCode_cache[inEntity.ObjectTypeCode.Value].RelationshipsOneToMany.MetaData;
		}

		/// <summary>
		/// Many-to-one and one-to-many relationships share the OneToManyRelationshipMetadata type;
		/// they differ in which side of the relationship this entity is on.
		/// </summary>
		public OneToManyRelationshipMetadata[] GetRelationshipMetadataManyToOne(EntityMetadata inEntity)
		{
			return this.byEntityTypeCode_cache[inEntity.ObjectTypeCode.Value].RelationshipsManyToOne.MetaData;
		}

		public ManyToManyRelationshipMetadata[] GetRelationshipMetadataManyToMany(EntityMetadata inEntity)
		{
			return this.byEntityTypeCode_cache[inEntity.ObjectTypeCode.Value].RelationshipsManyToMany.MetaData;
		}
		#endregion

		/// <summary>
		/// LoadMetaData raises it with inEntitiesOnly as the bool, and its finally block passes
		/// false. SaveToCrmCache passes false for its first report, and its list overload passes
		/// true for every report. Handlers run on whatever thread runs the load, which is the
		/// LoadFullMetaData thread for a full asynchronous load.
		/// </summary>
		public event PostLoadStateChange OnPostLoadStateChange;
		public delegate void PostLoadStateChange(AsyncLoaderInfo statusInfo, bool LoadSmallCache);

		#endregion

		#region Create Request Stuff
		/// <summary>
		/// Fetches the named entities with a logicalname In condition, no client stamp and the
		/// standard properties, plus EntityMetadataLoDProperties unless inEntitiesOnly is set, so
		/// the current definitions come back in full. A failed request returns null instead of
		/// throwing; a null name list throws at ToArray.
		/// </summary>
		private RetrieveMetadataChangesResponse GetAttributeMetaData(bool inEntitiesOnly, List<string> inSortedSchemaNames)
		{
			MetadataFilterExpression entityFilter = new MetadataFilterExpression();
			entityFilter.Conditions.Add(new MetadataConditionExpression("logicalname", MetadataConditionOperator.In, inSortedSchemaNames.ToArray()));

			return this.CreateAttributeRequestAndRunItThreaded(this.CreateAttributeRequest(entityFilter, !inEntitiesOnly, null), false);
		}

		public RetrieveMetadataChangesResponse RetrieveMetaDataUpdate(bool inEntitiesOnly, string inEntityTimeStamp = null)
		{
			return RetrieveMetaDataUpdate(inEntitiesOnly, inEntityTimeStamp, false, false);
		}

		public RetrieveMetadataChangesResponse RetrieveMetaDataUpdate(bool inEntitiesOnly, string inEntityTimeStamp, bool OnlyEntityLogicalName, bool LoadDeletedMedataData)
		{
			return RetrieveMetaDataUpdate(inEntitiesOnly, inEntityTimeStamp, OnlyEntityLogicalName, LoadDeletedMedataData, false);
		}

		/// <summary>
		/// Builds an incremental query over all entities not in DefaultExcludedEntities. The client
		/// stamp is the given one, else myClientTimeStamp, else the disk-cache stamp of the
		/// matching size; FullReload discards it so that everything is returned. For example,
		/// entities only with no stamp given and myClientTimeStamp null uses DiskCacheTSSmall.
		/// Deleted metadata is requested only when a stamp remains. Failures return null.
		/// </summary>
		public RetrieveMetadataChangesResponse RetrieveMetaDataUpdate(bool inEntitiesOnly, string inEntityTimeStamp, bool OnlyEntityLogicalName, bool LoadDeletedMedataData, bool FullReload)
		{
			DeletedMetadataFilters? cacheFilter = DeletedMetadataFilters.Entity | DeletedMetadataFilters.Attribute | DeletedMetadataFilters.Relationship;

			string ctStamp = null;
			if (inEntityTimeStamp == null)
			{
				inEntityTimeStamp = this.myClientTimeStamp;
			}

			MetadataFilterExpression entityFilter = new MetadataFilterExpression();
			entityFilter.Conditions.Add(new MetadataConditionExpression("logicalname", MetadataConditionOperator.NotIn, DefaultExcludedEntities.ToArray()));

			if (inEntityTimeStamp != null)
			{
				ctStamp = inEntityTimeStamp;
			}
			else
			{
				// Both disk stamps can be null as well, in which case the request carries no
				// client stamp and returns all matching entities.
				ctStamp = inEntitiesOnly ? this.DiskCacheTSSmall : this.DiskCacheTSFull;
			}

			if (LoadDeletedMedataData)
			{
				if (inEntitiesOnly)
				{
					cacheFilter = DeletedMetadataFilters.Entity;
				}
				else
				{
					cacheFilter = DeletedMetadataFilters.Entity | DeletedMetadataFilters.Attribute | DeletedMetadataFilters.Relationship;
				}
			}
			// Applied after every choice above, so FullReload always wins over any stamp.
			if (FullReload) ctStamp = null;

			RetrieveMetadataChangesRequest request = this.CreateAttributeRequest(entityFilter, !inEntitiesOnly, ctStamp, cacheFilter, OnlyEntityLogicalName);
			return this.CreateAttributeRequestAndRunItThreaded(request, false);
		}

		/// <summary>
		/// Runs the request on the calling thread: one attempt, and if that fails while a client
		/// stamp was set, a second attempt with the stamp cleared, which turns it into a full
		/// request. The request object is changed in place. A second failure, or a first failure
		/// without a stamp, is rethrown only when inThrowOnError is set; otherwise null comes back.
		/// A response of another type fails the cast and is handled the same way.
		/// </summary>
		private RetrieveMetadataChangesResponse CreateAttributeRequestAndRunItThreaded(RetrieveMetadataChangesRequest inRequest, bool inThrowOnError)
		{
			RetrieveMetadataChangesResponse result = null;
			try
			{
				result = null;

				try
				{
					result = (RetrieveMetadataChangesResponse)this.crmConnection.Execute(inRequest);
				}
				catch (Exception)
				{
					if (!string.IsNullOrEmpty(inRequest.ClientVersionStamp))
					{
						// retry without the client version stamp
						inRequest.ClientVersionStamp = null;
						result = (RetrieveMetadataChangesResponse)this.crmConnection.Execute(inRequest);
					}
					else
					{
						throw;
					}
				}

				return (result);
			}
			catch (Exception eRec)
			{
				if (inThrowOnError) throw eRec;
			}
			return (null);
		}
		#endregion

		#region loadingstuff

		/// <summary>
		/// Merges either the supplied response or a freshly requested incremental update; a null
		/// from that request is ignored without notice. Its ServerVersionStamp becomes the new
		/// client stamp. inEntitiesOnly doubles as the InCalledFromCore flag, so with reloadEntity
		/// set each entity is re-fetched at entity level only when inEntitiesOnly is true.
		/// </summary>
		public void UpdateMetaData(bool inEntitiesOnly, string inEntityTimeStamp = null, RetrieveMetadataChangesResponse inChanges = null, bool reloadEntity = false)
		{
			RetrieveMetadataChangesResponse response = inChanges;

			if (response == null)
			{
				response = RetrieveMetaDataUpdate(inEntitiesOnly, inEntityTimeStamp);
			}

			if (response != null)
			{
				if (CrmCacheRequestRetrievedLODMD(response))
				{
					this.CrmCacheAttributeFileAdd(response, response.EntityMetadata, response.ServerVersionStamp, reloadEntity, inEntitiesOnly);
				}
				else
				{
					this.CrmCacheAttributeFileAdd(null, response.EntityMetadata, response.ServerVersionStamp, reloadEntity, inEntitiesOnly);
				}
			}
		}

		/// <summary>
		/// True when DeletedMetadata has a key for entities, attributes or relationships; a null
		/// response or a null collection gives false. A key is enough even if its id list is empty.
		/// </summary>
		private bool CrmCacheRequestRetrievedLODMD(RetrieveMetadataChangesResponse inResponse)
		{
			if (inResponse == null)
				return false;
			if (inResponse.DeletedMetadata == null)
				return false;

			if (
				inResponse.DeletedMetadata.ContainsKey(DeletedMetadataFilters.Entity) ||
				inResponse.DeletedMetadata.ContainsKey(DeletedMetadataFilters.Attribute) ||
				inResponse.DeletedMetadata.ContainsKey(DeletedMetadataFilters.Relationship)
				)
				return true;
			return false;
		}

		/// <summary>
		/// Packs the arguments into the object array that LoadMetaData expects. An entities-only
		/// load runs synchronously on the caller's thread, and only a full load starts the
		/// LoadFullMetaData thread, which is a foreground thread by default. Only four values are
		/// passed, so LoadMetaData's optional fifth force-reload slot stays false. LoadMetaData
		/// catches its own errors, so neither path throws to the caller.
		/// </summary>
		public void LoadMetaDataAsync(bool inEntitiesOnly, string inLocalCacheFolder, bool inUpdateMetaData = true, eRU12FullMetaDataLoadBehaviour inLoadBehaviour = eRU12FullMetaDataLoadBehaviour.eFull)
		{
			Thread LoadFullMetaData;

			LoadFullMetaData = new Thread(this.LoadMetaData);
			LoadFullMetaData.Name = "LoadFullMetaData";
			Object[] oT = new object[] { inEntitiesOnly, inLocalCacheFolder, inUpdateMetaData, inLoadBehaviour };
			if (inEntitiesOnly)
				this.LoadMetaData(oT);
			else
				LoadFullMetaData.Start(oT);
		}

		/// <summary>
		/// An entities-only load is needed only from eNotLoaded, a full load from anything short of
		/// eFullLoaded. For example, at ePartialLoaded an entities-only request returns false and a
		/// full request returns true.
		/// </summary>
		private bool LoadEntityData(bool inEntitiesOnly)
		{
			if (inEntitiesOnly)
			{
				return (this.EntityLoadStatus == eLoadStatus.eNotLoaded);

			}
			else
			{
				return (this.EntityLoadStatus != eLoadStatus.eFullLoaded);

			}
		}

		/// <summary>
		/// Adapter from strings to TimeStamp. An empty server stamp stays null, so the core
		/// overload reads the current one itself.
		/// </summary>
		private bool RetrieveMetaDataUpdateOnExistingMD(bool inEntitiesOnly, string inClientTimeStamp, out RetrieveMetadataChangesResponse outResponse, string inCrmTimeStamp)
		{
			TimeStamp clientTimeStamp = null;
			TimeStamp crmTimeStamp = null;
			clientTimeStamp = new TimeStamp(inClientTimeStamp);
			if (!string.IsNullOrEmpty(inCrmTimeStamp))
			{
				crmTimeStamp = new TimeStamp(inCrmTimeStamp);
			}
			return this.RetrieveMetaDataUpdateOnExistingMD(inEntitiesOnly, clientTimeStamp, out outResponse, crmTimeStamp);
		}

		private bool RetrieveMetaDataUpdateOnExistingMD(bool inEntitiesOnly, string inClientTimeStamp, out RetrieveMetadataChangesResponse outResponse, TimeStamp inCrmTimeStamp)
		{
			TimeStamp clientTimeStamp = null;
			clientTimeStamp = new TimeStamp(inClientTimeStamp);
			return this.RetrieveMetaDataUpdateOnExistingMD(inEntitiesOnly, clientTimeStamp, out outResponse, inCrmTimeStamp);
		}

		/// <summary>
		/// Decides whether a server update must be merged, and fetches it. Without a client stamp
		/// it returns true with no response; when the stamps are equal under TimeStamp's !=
		/// operator it returns false. When they differ and the client stamp has a version part, it
		/// requests names and deletions since that stamp and then replaces the changed entities
		/// with full details. The result is true when deletions or changes were found. A client
		/// stamp without a version part gives true with no response, which leaves the caller
		/// nothing to merge.
		/// </summary>
		private bool RetrieveMetaDataUpdateOnExistingMD(bool inEntitiesOnly, TimeStamp inClientTimeStamp, out RetrieveMetadataChangesResponse outResponse, TimeStamp inCrmTimeStamp)
		{
			List<string> changedEntities = null;
			RetrieveMetadataChangesResponse detailResponse = null;
			bool fullReload = false;
			outResponse = null;

			if (TimeStamp.IsEmpty(inClientTimeStamp))
			{
				return true;
			}

			if (TimeStamp.IsEmpty(inCrmTimeStamp))
			{
				inCrmTimeStamp = new TimeStamp(ReadCrmMetaDataTimeStamp(true));
			}

			if (inClientTimeStamp != inCrmTimeStamp)
			{
				// For example, a client number of 120 against a server number of 100 sets
				// fullReload, and RetrieveMetaDataUpdate then sends no client stamp, so every
				// entity comes back.
				if (inClientTimeStamp.GetNumber() > inCrmTimeStamp.GetNumber())
				{
					fullReload = true;
				}

				if (!string.IsNullOrEmpty(inClientTimeStamp.GetVersionPart()))
				{
					// OnlyEntityLogicalName keeps this first answer small: only LogicalName and
					// SchemaName for each changed entity, plus the ids of deleted metadata.
					outResponse = RetrieveMetaDataUpdate(inEntitiesOnly, inClientTimeStamp.ToStampString(), true, true, fullReload);
					if (outResponse != null)
					{
						if (outResponse.EntityMetadata != null && outResponse.EntityMetadata.Count > 0)
						{
							changedEntities = new List<string>();
							foreach (EntityMetadata changedEntity in outResponse.EntityMetadata)
							{
								if (changedEntity != null)
								{
									changedEntities.Add(changedEntity.LogicalName);
								}
							}

							// A second request fetches the details. If it fails and returns null,
							// the name-only entities stay in the response and are merged as they
							// are.
							detailResponse = this.GetAttributeMetaData(inEntitiesOnly, changedEntities);
							if (detailResponse != null)
							{
								outResponse.EntityMetadata.Clear();
								outResponse.EntityMetadata.AddRange(detailResponse.EntityMetadata);
							}
						}

						// Deletions count as a change even when no entity definitions came back.
						if (this.CrmCacheRequestRetrievedLODMD(outResponse))
						{
							return true;
						}
						return outResponse.EntityMetadata != null && outResponse.EntityMetadata.Count > 0;
					}
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the first element whose MetadataId equals the given id, or null for a null or
		/// empty array or when nothing matches. MetadataIdMatch carries the id into the Where
		/// predicate.
		/// </summary>
		private MetadataBase FindMetadataByMetadataId(MetadataBase[] inMetadata, Guid inMetadataId)
		{
			MetadataIdMatch match = new MetadataIdMatch();
			match.MetadataId = inMetadataId;
			IEnumerable<MetadataBase> found = null;
			if (inMetadata != null)
			{
				if (inMetadata.Length != 0)
				{
					found = inMetadata.Where(new Func<MetadataBase, bool>(match.IsMatch));
					if (found.Count() > 0)
					{
						return found.First();
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Scans byEntityNames in its sorted key order and returns the first attribute with the id,
		/// together with its owning entity. The scan runs only when byEntityNames_cache has
		/// entries. An entity whose Attributes array is null is skipped by the null check in
		/// FindMetadataByMetadataId.
		/// </summary>
		private MetadataBase FindAttributeMetadataByMetadatId(Guid inMetadataId, out EntityMetadata outParentEntity)
		{
			MetadataBase result = null;
			outParentEntity = null;
			if (byEntityNames_cache != null)
			{
				if (byEntityNames_cache.Count > 0)
				{
					foreach (EntityMetadata em in byEntityNames.Values)
					{
						result = this.FindMetadataByMetadataId(em.Attributes, inMetadataId);
						if (result != null)
						{
							outParentEntity = em;
							return result;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same scan for relationships, checking OneToMany, ManyToOne and ManyToMany on each entity
		/// in that order.
		/// </summary>
		private MetadataBase FindRelationshipMetadataByMetadatId(Guid inMetadataId, out EntityMetadata outParentEntity, string inSkipEntityLogicalName)
		{
			MetadataBase result = null;
			outParentEntity = null;
			if (byEntityNames_cache != null)
			{
				if (byEntityNames_cache.Count > 0)
				{
					foreach (EntityMetadata em in byEntityNames.Values)
					{
						// The deletion merge passes the first holder's logical name here to find
						// the other entity of the same relationship.
						if (!string.IsNullOrEmpty(inSkipEntityLogicalName))
						{
							if (em.LogicalName == inSkipEntityLogicalName)
								continue;
						}

						result = this.FindMetadataByMetadataId(em.OneToManyRelationships, inMetadataId);
						if (result != null)
						{
							outParentEntity = em;
							return result;
						}
						result = this.FindMetadataByMetadataId(em.ManyToOneRelationships, inMetadataId);
						if (result != null)
						{
							outParentEntity = em;
							return result;
						}
						result = this.FindMetadataByMetadataId(em.ManyToManyRelationships, inMetadataId);
						if (result != null)
						{
							outParentEntity = em;
							return result;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The loader behind LoadMetaDataAsync. Its parameters are entities-only, the
		/// unavailable-entities stamp, update-metadata, the load behaviour and an optional
		/// force-reload flag. It returns at once when LoadEntityData reports nothing to do. With an
		/// unavailable-entities stamp it tries stored cache rows whose stamp equals the server's,
		/// then the disk cache (as it is, or with an incremental update merged on top), and for
		/// entities-only loads the full disk cache. When none applies, it loads from the server.
		/// Errors are caught and never rethrown.
		/// </summary>
		[MethodName("LoadFullMetaDataThreaded")]
		private void LoadMetaData(object inParameters)
		{
			IDebugger vbinDebugger = null;
			if (Debugger.DebuggingIsActive)
				vbinDebugger = Debugger.UserDebugger.StartMemberDebugging();

			object[] myParams = null;
			EntityMetadata[] currentMetaData = null;
			AsyncLoaderInfo infoObject = null;
			// Sent from finally as an unsuccessful Finished report unless a path clears it. Every
			// normal exit sets it to null, so only a caught exception leaves it set.
			AsyncLoaderInfo abortInfoObject = new AsyncLoaderInfo();
			abortInfoObject.Successfull = false;
			abortInfoObject.Status = AsyncLoaderInfo.LoadStatus.Finished;

			TimeStamp currentEntityMetadataTimeStamp = null;
			TimeStamp cachedSmallMetadataTimeStamp = null;
			TimeStamp cachedFullMetadataTimeStamp = null;
			string incUnavailableEntityTimeStamp = null;
			bool inEntitiesOnly = false;
			bool incUpdateMetaData = false;
			bool bForceReload = false;
			bool loadRequired = false;
			eRU12FullMetaDataLoadBehaviour loadBehaviour;

			RetrieveMetadataChangesResponse ResponseMetaData = null;
			RetrieveMetadataChangesResponse FullResponseMetaData = null;
			string fileStoreUnavailableEntitesTimeStamp = null;
			string loadedUnavailableEntitiesTimeStamp = null;
			bool loadFullFromCache = false;
			bool incForceEntityReload = false;

			// Checked once at the start, so whether progress is reported stays fixed for the whole
			// run.
			var onPostLoadCrmMetaDataContacted = OnPostLoadStateChange != null;

			long memoryBefore = 0;

			try
			{
				LoadMetaDataException_cache = null;
				myParams = (object[])inParameters;
				inEntitiesOnly = (bool)myParams[0];
				incUnavailableEntityTimeStamp = (string)myParams[1];
				incUpdateMetaData = (bool)myParams[2];
				loadBehaviour = (eRU12FullMetaDataLoadBehaviour)myParams[3];

				// The fifth element is optional; a value that is not a bool is ignored, and force
				// reload stays off.
				if (myParams.Length > 4)
				{
					try
					{
						bForceReload = (bool)myParams[4];
					}
					catch
					{

					}
				}

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
				{
					vbinDebugger.Information("LoadFullMetaDataThreaded");
					vbinDebugger.Information("(bool)myParams[0] = " + inEntitiesOnly.ToString());
					vbinDebugger.Information("(string)myParams[1] = " + incUnavailableEntityTimeStamp);
					vbinDebugger.Information("(bool)myParams[2] = " + incUpdateMetaData.ToString());
					vbinDebugger.Information("(bool)myParams[4] = " + bForceReload.ToString());
					vbinDebugger.Information("onPostLoadCrmMetaDataContacted = " + onPostLoadCrmMetaDataContacted.ToString());
				}

				if (onPostLoadCrmMetaDataContacted)
				{
					infoObject = new AsyncLoaderInfo();
					infoObject.LoadingType = AsyncLoaderInfo.DataType.Entity;
					infoObject.AddInformation("Splash Screenupdate for Metadata data refresh");
					infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.CHECKCACHE;
				}

				#region checkCRMLoginStateAndVersion

				// Checked before any measurement or server call, so an already loaded collection
				// costs only the Finished report.
				loadRequired = this.LoadEntityData(inEntitiesOnly);

				if (!loadRequired)
				{
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Information("LoadEntityData is " + loadRequired.ToString() + ", free memory and exit");

					if (onPostLoadCrmMetaDataContacted)
					{
						infoObject = AsyncLoaderInfo.Finished(infoObject);
						OnPostLoadStateChange(infoObject, inEntitiesOnly);
					}

					abortInfoObject = null;
					return;
				}

				#endregion

				// Forces a collection before measuring, so MetadataMemorySize reflects what this
				// run adds rather than earlier garbage.
				memoryBefore = GC.GetTotalMemory(true);

				if (onPostLoadCrmMetaDataContacted)
				{
					OnPostLoadStateChange(infoObject, inEntitiesOnly);
				}

				// Current server stamp, read once through a RetrieveMetadataChanges request. The
				// cache stamps below are compared against it.
				currentEntityMetadataTimeStamp = new TimeStamp(ReadCrmMetaDataTimeStamp(true));

				// Every cache read and write below is given this stamp. Without it the whole cache
				// section is skipped, and metadata comes from the server.
				if (!string.IsNullOrEmpty(incUnavailableEntityTimeStamp))
				{
					if (onPostLoadCrmMetaDataContacted)
					{
						infoObject.SetStepPercentage(0);
						infoObject.SetOverallPercentage(0);
						infoObject.LoadingFrom = AsyncLoaderInfo.DataSource.DiskCache;
						infoObject.AddInformation("Immediate Reload because of required unavailableentities");
						infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.VERIFYCACHE;
						OnPostLoadStateChange(infoObject, inEntitiesOnly);
					}

					loadFullFromCache = false;
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Information("Unavailable entities time stamp found, checking for reload force");

					incForceEntityReload = false;
					// Two views of the unavailable-entities stamp: the one stored on disk for this
					// key and the one read now. Only when updates are wanted are they compared: if
					// both exist and differ, the cached metadata is not used; if only the current
					// one exists, it is written to disk.
					fileStoreUnavailableEntitesTimeStamp = GetUnavailableEntitiesTimeStampFromDisk(incUnavailableEntityTimeStamp);
					loadedUnavailableEntitiesTimeStamp = ReadUnavailableEntitiesTimeStamp();

					if (incUpdateMetaData)
					{
						if (Debugger.DebuggingIsActive && vbinDebugger != null)
							vbinDebugger.Information("Check unavailable entities");
						if (!string.IsNullOrEmpty(loadedUnavailableEntitiesTimeStamp))
						{
							if (Debugger.DebuggingIsActive && vbinDebugger != null)
								vbinDebugger.Information("myUnavailableEntityTimeStamp != null");

							if (!string.IsNullOrEmpty(fileStoreUnavailableEntitesTimeStamp))
							{
								if (Debugger.DebuggingIsActive && vbinDebugger != null)
									vbinDebugger.Information("fileStoreUnavailableEntitesTimeStamp != null");

								if (fileStoreUnavailableEntitesTimeStamp != loadedUnavailableEntitiesTimeStamp)
								{
									incForceEntityReload = true;
									if (Debugger.DebuggingIsActive && vbinDebugger != null)
										vbinDebugger.Information("Entity collections are different so force reload");
								}
							}
							else
							{
								WriteUnavailableEntitiesTimeStampToDisk(incUnavailableEntityTimeStamp, loadedUnavailableEntitiesTimeStamp);
							}
						}
					}

					#region load small metadata
					if (inEntitiesOnly)
					{
						string outDiffSmallTimeStamp = null;

						// The diff stamp is the fallback client stamp for an incremental update.
						MetaDataCollectionBase.GetDiffMetaDataTimeStamp(incUnavailableEntityTimeStamp, true, out outDiffSmallTimeStamp);

						// A stamp without the "&&&" separator is discarded, so "A" becomes null
						// while "A&&&B" is kept.
						if (!string.IsNullOrEmpty(outDiffSmallTimeStamp) && !outDiffSmallTimeStamp.Contains("&&&"))
							outDiffSmallTimeStamp = null;

						// Its bool result is not used; whether a disk cache was found is judged
						// only by TimeStamp.IsEmpty on the stamp it produces.
						this.CrmCacheRequestMetaData(incUnavailableEntityTimeStamp, true, out cachedSmallMetadataTimeStamp);

						// The non-short-circuit | evaluates both flags; either one discards the
						// cached stamp, so the disk cache counts as absent.
						if (incForceEntityReload | bForceReload)
						{
							if (Debugger.DebuggingIsActive && vbinDebugger != null)
								vbinDebugger.Information("Forced reload, ignoring the cached timestamp");

							cachedSmallMetadataTimeStamp = null;
						}

						if (!TimeStamp.IsEmpty(cachedSmallMetadataTimeStamp))
						{
							if (Debugger.DebuggingIsActive && vbinDebugger != null)
								vbinDebugger.Information("cachedEntityMetadataTimeStamp != null (we found metadata in disk cache):");

							// & binds tighter than &&, so this reads as: not empty && ((cached !=
							// current) & incUpdateMetaData). With incUpdateMetaData false, an
							// outdated disk cache is loaded as it is in the else branch.
							if (!TimeStamp.IsEmpty(cachedSmallMetadataTimeStamp) && cachedSmallMetadataTimeStamp != currentEntityMetadataTimeStamp & incUpdateMetaData)
							{
								if (Debugger.DebuggingIsActive && vbinDebugger != null)
									vbinDebugger.Information("cachedEntityMetadataTimeStamp != currentEntityMetadataTimeStamp");

								// A second server read. If it still equals the stamp read at the
								// start, the stored cache rows can be trusted.
								TimeStamp crmEntityMetadataTimeStamp = new TimeStamp(ReadCrmMetaDataTimeStamp(true));

								if (crmEntityMetadataTimeStamp == currentEntityMetadataTimeStamp)
								{
									if (Debugger.DebuggingIsActive && vbinDebugger != null)
										vbinDebugger.Information("CRM TimeStamp == MC TimeStamp, read the cache rows");

									if (onPostLoadCrmMetaDataContacted)
									{
										infoObject.SetStepPercentage(0);
										infoObject.SetOverallPercentage(0);
										infoObject.LoadingFrom = AsyncLoaderInfo.DataSource.CrmCache;
										infoObject.AddInformation("Immediate read from Cache Row");
										infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.LOAD;
										OnPostLoadStateChange(infoObject, inEntitiesOnly);
									}

									// Reads the stored cache rows of the small set (true) for this
									// key.
									currentMetaData = MetaDataCollectionBase.GetEntityCacheInSetting(incUnavailableEntityTimeStamp, crmConnection, true);

									if (Debugger.DebuggingIsActive && vbinDebugger != null)
										vbinDebugger.Information("Cache rows read");

									// If no rows come back, nothing here returns, and control
									// falls through past the full-metadata section to the load
									// from the server.
									if (currentMetaData != null)
									{
										if (Debugger.DebuggingIsActive && vbinDebugger != null)
											vbinDebugger.Information("LoadEntityFromCachJob found " + currentMetaData.Length + " entt. in cache, write them to hashstructure");

										if (onPostLoadCrmMetaDataContacted)
										{
											infoObject.SetStepPercentage(50);
											infoObject.SetOverallPercentage(50);
											infoObject.LoadingFrom = AsyncLoaderInfo.DataSource.CrmCache;
											infoObject.AddInformation("Immediate read from Cache Row");
											infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.LOAD;
											OnPostLoadStateChange(infoObject, inEntitiesOnly);
										}

										this.CrmCacheAttributeFileAdd(currentMetaData, crmEntityMetadataTimeStamp);

										if (Debugger.DebuggingIsActive && vbinDebugger != null)
											vbinDebugger.Information("Do Variant1a - DoCrmRetrieveFromCrmStorable finished");

										// Records the current server stamp as the small set's diff
										// stamp for this key.
										WriteMetaDataTimeStamp(incUnavailableEntityTimeStamp, true, currentEntityMetadataTimeStamp);

										if (Debugger.DebuggingIsActive && vbinDebugger != null)
											vbinDebugger.Information("Timestamp written");

										if (onPostLoadCrmMetaDataContacted)
										{
											infoObject = AsyncLoaderInfo.Finished(infoObject);
											OnPostLoadStateChange(infoObject, inEntitiesOnly);
										}

										EntityLoadStatus = eLoadStatus.ePartialLoaded;
										abortInfoObject = null;
										return;
									}
								}
								else
								{
									if (Debugger.DebuggingIsActive && vbinDebugger != null)
										vbinDebugger.Information("CRM TimeStamp != MC TimeStamp");

									// Without a compound fallback stamp no incremental update is
									// possible, so the full disk cache is loaded instead, but only
									// if its stamp equals the server's.
									if (string.IsNullOrEmpty(outDiffSmallTimeStamp))
									{
										if (Debugger.DebuggingIsActive && vbinDebugger != null)
											vbinDebugger.Information("No fallback timestamp, check the full disk cache");

										cachedFullMetadataTimeStamp = null;
										this.CrmCacheRequestMetaData(incUnavailableEntityTimeStamp, false, out cachedFullMetadataTimeStamp);
										if (cachedFullMetadataTimeStamp == currentEntityMetadataTimeStamp)
										{
											if (Debugger.DebuggingIsActive && vbinDebugger != null)
												vbinDebugger.Information("Full disk cache is up to date, load it");

											loadFullFromCache = true;
										}
										else if (Debugger.DebuggingIsActive && vbinDebugger != null)
											vbinDebugger.Information("Full disk cache is outdated");
									}
									else
									{
										if (Debugger.DebuggingIsActive && vbinDebugger != null)
											vbinDebugger.Information("Load disk cache and get updates from Crm");

										if (onPostLoadCrmMetaDataContacted)
										{
											infoObject.SetStepPercentage(50);
											infoObject.SetOverallPercentage(50);
											infoObject.LoadingFrom = AsyncLoaderInfo.DataSource.DiskCache;
											infoObject.AddInformation("Immediate read from Cache Row");
											infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.LOAD;
											OnPostLoadStateChange(infoObject, inEntitiesOnly);
										}

										// ReadMetaDataFromDiskSmall sets DiskCacheTSSmall, so the
										// merge carries the disk cache's own stamp. If the read
										// fails, the null array makes the merge fetch everything
										// from the server.
										currentMetaData = ReadMetaDataFromDiskSmall(incUnavailableEntityTimeStamp);
										CrmCacheAttributeFileAdd(currentMetaData, DiskCacheTSSmall);

										ResponseMetaData = null;

										if (onPostLoadCrmMetaDataContacted)
										{
											infoObject.SetStepPercentage(50);
											infoObject.SetOverallPercentage(50);
											infoObject.LoadingFrom = AsyncLoaderInfo.DataSource.Crm;
											infoObject.AddInformation("Get Updates from Entities with 2nd Update Request");
											infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.UPDATE;
											OnPostLoadStateChange(infoObject, inEntitiesOnly);
										}

										try
										{
											// MetaDataLock together with the flag makes Entities
											// readers wait until this update has been merged;
											// finally clears the flag even if the update throws.
											lock (MetaDataLock)
											{
												string localtimestamp = null;
												this.myIsReadingMetaData = true;
												localtimestamp = this.myClientTimeStamp;

												// Prefers the stamp just stored by the disk merge
												// when it contains "&&&", else the diff stamp.
												if (string.IsNullOrWhiteSpace(localtimestamp) || !localtimestamp.Contains("&&&"))
													localtimestamp = outDiffSmallTimeStamp;

												// True with a response: merge it, then rewrite the
												// small disk cache under the new stamp. False with a
												// response: nothing changed, so only the stored
												// stamp and myClientTimeStamp move forward.
												if (this.RetrieveMetaDataUpdateOnExistingMD(true, localtimestamp, out ResponseMetaData, currentEntityMetadataTimeStamp))
												{
													if (ResponseMetaData != null)
													{
														this.UpdateMetaData(true, ResponseMetaData.ServerVersionStamp, ResponseMetaData, false);
														this.WriteMetaDataToDiskSmall(incUnavailableEntityTimeStamp, ResponseMetaData.ServerVersionStamp);
													}
												}
												else if (ResponseMetaData != null)
												{
													MetaDataCollectionBase.WriteMetaDataTimeStamp(incUnavailableEntityTimeStamp, "DiskCacheTSSmall", ResponseMetaData.ServerVersionStamp);
													this.myClientTimeStamp = ResponseMetaData.ServerVersionStamp;
												}
											}
										}
										finally
										{
											this.myIsReadingMetaData = false;
										}

										// Any response, changed or not, advances the diff stamp
										// used by the next run.
										if (ResponseMetaData != null)
											MetaDataCollectionBase.SetDiffMetaDataTimeStamp(incUnavailableEntityTimeStamp, true, ResponseMetaData.ServerVersionStamp);

										if (onPostLoadCrmMetaDataContacted)
										{
											infoObject = AsyncLoaderInfo.Finished(infoObject);
											OnPostLoadStateChange(infoObject, inEntitiesOnly);
										}

										if (Debugger.DebuggingIsActive && vbinDebugger != null)
											vbinDebugger.Information("PartialLoaded Done!");

										EntityLoadStatus = eLoadStatus.ePartialLoaded;
										abortInfoObject = null;
										return;
									}
								}
							}
							else
							{
								if (Debugger.DebuggingIsActive && vbinDebugger != null)
									vbinDebugger.Information("Disk cache is up to date, load it");

								if (onPostLoadCrmMetaDataContacted)
								{
									infoObject.SetStepPercentage(50);
									infoObject.SetOverallPercentage(50);
									infoObject.LoadingFrom = AsyncLoaderInfo.DataSource.DiskCache;
									infoObject.AddInformation("Force update because dynamic attribute metadata is not available");
									infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.LOAD;
									OnPostLoadStateChange(infoObject, inEntitiesOnly);
								}

								// Reached when the disk cache matches the current stamp, or when
								// updates are off; it is loaded without contacting the server
								// again.
								currentMetaData = ReadMetaDataFromDiskSmall(incUnavailableEntityTimeStamp);
								CrmCacheAttributeFileAdd(currentMetaData, DiskCacheTSSmall);

								if (onPostLoadCrmMetaDataContacted)
								{
									infoObject = AsyncLoaderInfo.Finished(infoObject);
									OnPostLoadStateChange(infoObject, inEntitiesOnly);
								}

								if (Debugger.DebuggingIsActive && vbinDebugger != null)
									vbinDebugger.Information("PartialLoaded Done!");

								EntityLoadStatus = eLoadStatus.ePartialLoaded;
								abortInfoObject = null;
								return;
							}
						}
						else
						{
							if (Debugger.DebuggingIsActive && vbinDebugger != null)
								vbinDebugger.Information("cachedEntityMetadataTimeStamp is null, so no disk cache is available ...");

							// With force reload the stamp is not read, so crmSmallTimeStamp stays
							// null and the cache rows are not used.
							TimeStamp crmSmallTimeStamp = null;
							if (!bForceReload)
							{
								crmSmallTimeStamp = new TimeStamp(ReadCrmMetaDataTimeStamp(true));
							}

							// Cache rows are used when a stamp was read and it either equals the
							// current one or updates are not wanted. For example, with
							// incUpdateMetaData false any non-empty stamp selects the rows; with
							// it true, a differing stamp does not.
							bool useCrmCache = (crmSmallTimeStamp == currentEntityMetadataTimeStamp || !incUpdateMetaData) && !TimeStamp.IsEmpty(crmSmallTimeStamp);
							// A changed set of unavailable entities overrides that choice.
							if (incUpdateMetaData && fileStoreUnavailableEntitesTimeStamp != null && loadedUnavailableEntitiesTimeStamp != fileStoreUnavailableEntitesTimeStamp)
							{
								useCrmCache = false;
							}

							if (useCrmCache)
							{
								if (Debugger.DebuggingIsActive && vbinDebugger != null)
									vbinDebugger.Information("Read the Crm cache rows");

								if (onPostLoadCrmMetaDataContacted)
								{
									infoObject.SetStepPercentage(50);
									infoObject.SetOverallPercentage(50);
									infoObject.LoadingFrom = AsyncLoaderInfo.DataSource.CrmCache;
									infoObject.AddInformation("Immediate read from Cache Row");
									infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.LOAD;
									OnPostLoadStateChange(infoObject, inEntitiesOnly);
								}

								currentMetaData = MetaDataCollectionBase.GetEntityCacheInSetting(incUnavailableEntityTimeStamp, crmConnection, true);
								this.CrmCacheAttributeFileAdd(currentMetaData, crmSmallTimeStamp);

								if (onPostLoadCrmMetaDataContacted)
								{
									infoObject = AsyncLoaderInfo.Finished(infoObject);
									OnPostLoadStateChange(infoObject, inEntitiesOnly);
								}

								if (Debugger.DebuggingIsActive && vbinDebugger != null)
									vbinDebugger.Information("Success...");

								// Stores the current unavailable-entities stamp on disk for the
								// next comparison.
								WriteUnavailableEntitiesTimeStampToDisk(incUnavailableEntityTimeStamp, loadedUnavailableEntitiesTimeStamp);
								EntityLoadStatus = eLoadStatus.ePartialLoaded;
								abortInfoObject = null;
								return;
							}

							if (Debugger.DebuggingIsActive && vbinDebugger != null)
								vbinDebugger.Information("Crm cache rows are not usable");

							// Under force reload this check is skipped as well, so an
							// entities-only load goes straight to the server.
							cachedFullMetadataTimeStamp = null;
							if (!bForceReload)
							{
								this.CrmCacheRequestMetaData(incUnavailableEntityTimeStamp, false, out cachedFullMetadataTimeStamp);
								if (cachedFullMetadataTimeStamp == currentEntityMetadataTimeStamp)
								{
									if (Debugger.DebuggingIsActive && vbinDebugger != null)
										vbinDebugger.Information("Full disk cache is up to date, load it");

									loadFullFromCache = true;
								}
								else if (Debugger.DebuggingIsActive && vbinDebugger != null)
									vbinDebugger.Information("Full disk cache is not available or outdated");
							}
						}
					}
					#endregion

					#region load full metadata
					// Runs for a full load, or for an entities-only load that found an up-to-date
					// full disk cache.
					if (!inEntitiesOnly | loadFullFromCache)
					{
						if (onPostLoadCrmMetaDataContacted)
						{
							infoObject.SetStepPercentage(0);
							infoObject.SetOverallPercentage(0);
							infoObject.LoadingFrom = AsyncLoaderInfo.DataSource.DiskCache;
							infoObject.AddInformation("Verify Metadata in Cache");
							infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.VERIFYCACHE;
							OnPostLoadStateChange(infoObject, inEntitiesOnly);
						}

						string outDiffFullTimeStamp = null;

						// Same "&&&" rule as for the small set: only a compound diff stamp is kept
						// as the fallback.
						MetaDataCollectionBase.GetDiffMetaDataTimeStamp(incUnavailableEntityTimeStamp, false, out outDiffFullTimeStamp);

						if (!string.IsNullOrEmpty(outDiffFullTimeStamp) && !outDiffFullTimeStamp.Contains("&&&"))
							outDiffFullTimeStamp = null;

						cachedFullMetadataTimeStamp = null;
						this.CrmCacheRequestMetaData(incUnavailableEntityTimeStamp, false, out cachedFullMetadataTimeStamp);

						if (incForceEntityReload | bForceReload)
						{
							if (Debugger.DebuggingIsActive && vbinDebugger != null)
								vbinDebugger.Information("reload due to incForceEntityReload, redefine cachedEntityMetadataTimeStamp");

							cachedFullMetadataTimeStamp = null;
						}

						if (!TimeStamp.IsEmpty(cachedFullMetadataTimeStamp))
						{
							if (Debugger.DebuggingIsActive && vbinDebugger != null)
								vbinDebugger.Information("cachedEntityMetadataTimeStamp != null, Timestamp: " + cachedFullMetadataTimeStamp);

							// As in the small case, & makes an outdated cache count only when
							// updates are wanted.
							if (cachedFullMetadataTimeStamp != currentEntityMetadataTimeStamp & incUpdateMetaData)
							{
								if (Debugger.DebuggingIsActive && vbinDebugger != null)
									vbinDebugger.Information("cachedEntityMetadataTimeStamp != currentEntityMetadataTimeStamp");

								// Unlike the small path, this reads the stamp with
								// ReadCrmMetaDataTimeStamp(false), which goes through
								// MetaDataCollectionBase rather than a RetrieveMetadataChanges
								// request.
								TimeStamp crmFullTimeStamp = new TimeStamp(ReadCrmMetaDataTimeStamp(false));
								if (incUpdateMetaData && fileStoreUnavailableEntitesTimeStamp != null && loadedUnavailableEntitiesTimeStamp != fileStoreUnavailableEntitesTimeStamp)
								{
									crmFullTimeStamp = null;
								}

								if (crmFullTimeStamp == currentEntityMetadataTimeStamp)
								{
									if (Debugger.DebuggingIsActive && vbinDebugger != null)
										vbinDebugger.Information("CRM TimeStamp == MC TimeStamp, read the cache rows");

									if (onPostLoadCrmMetaDataContacted)
									{
										infoObject.SetStepPercentage(0);
										infoObject.SetOverallPercentage(0);
										infoObject.LoadingFrom = AsyncLoaderInfo.DataSource.CrmCache;
										infoObject.AddInformation("Verify Metadata in Cache");
										infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.LOAD;
										OnPostLoadStateChange(infoObject, inEntitiesOnly);
									}

									// Reads the stored cache rows of the full set (false). If none
									// come back, control falls through to the load from the
									// server.
									currentMetaData = MetaDataCollectionBase.GetEntityCacheInSetting(incUnavailableEntityTimeStamp, crmConnection, false);

									if (Debugger.DebuggingIsActive && vbinDebugger != null)
										vbinDebugger.Information("Cache rows read");

									if (currentMetaData != null)
									{
										if (Debugger.DebuggingIsActive && vbinDebugger != null)
											vbinDebugger.Information("LoadEntityFromCachJob found " + currentMetaData.Length + " entt. in cache, write them to hashstructure");

										this.CrmCacheAttributeFileAdd(currentMetaData, crmFullTimeStamp);

										if (Debugger.DebuggingIsActive && vbinDebugger != null)
											vbinDebugger.Information("Do Variant2a - DoCrmRetrieveFromCrmStorable finished");

										WriteMetaDataTimeStamp(incUnavailableEntityTimeStamp, false, currentEntityMetadataTimeStamp);

										if (onPostLoadCrmMetaDataContacted)
										{
											infoObject = AsyncLoaderInfo.Finished(infoObject);
											OnPostLoadStateChange(infoObject, inEntitiesOnly);
										}

										if (Debugger.DebuggingIsActive && vbinDebugger != null)
											vbinDebugger.Information("FullLoaded Done!");

										EntityLoadStatus = eLoadStatus.eFullLoaded;
										abortInfoObject = null;
										return;
									}
								}
								else
								{
									if (Debugger.DebuggingIsActive && vbinDebugger != null)
										vbinDebugger.Information("CRM TimeStamp != MC TimeStamp");

									// Without a compound fallback stamp nothing returns here, and
									// control reaches the load from the server below.
									if (string.IsNullOrEmpty(outDiffFullTimeStamp))
									{
										if (Debugger.DebuggingIsActive && vbinDebugger != null)
											vbinDebugger.Information("No fallback timestamp, load from Crm");
									}
									else
									{
										if (Debugger.DebuggingIsActive && vbinDebugger != null)
											vbinDebugger.Information("Load disk cache and get updates from Crm");

										if (onPostLoadCrmMetaDataContacted)
										{
											infoObject.SetStepPercentage(0);
											infoObject.SetOverallPercentage(0);
											infoObject.LoadingFrom = AsyncLoaderInfo.DataSource.DiskCache;
											infoObject.AddInformation("Verify Metadata in Cache");
											infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.LOAD;
											OnPostLoadStateChange(infoObject, inEntitiesOnly);
										}

										// ReadMetaDataFromDiskFull sets DiskCacheTSFull, which
										// then stamps the merged disk data.
										currentMetaData = ReadMetaDataFromDiskFull(incUnavailableEntityTimeStamp);
										CrmCacheAttributeFileAdd(currentMetaData, DiskCacheTSFull);

										FullResponseMetaData = null;

										if (onPostLoadCrmMetaDataContacted)
										{
											infoObject.SetStepPercentage(0);
											infoObject.SetOverallPercentage(0);
											infoObject.LoadingFrom = AsyncLoaderInfo.DataSource.Crm;
											infoObject.AddInformation("Get Updates from ALL Entities/Attributes/...");
											infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.UPDATE;
											OnPostLoadStateChange(infoObject, inEntitiesOnly);
										}

										try
										{
											lock (MetaDataLock)
											{
												string localtimestamp = null;
												this.myIsReadingMetaData = true;
												localtimestamp = this.myClientTimeStamp;

												if (string.IsNullOrWhiteSpace(localtimestamp) || !localtimestamp.Contains("&&&"))
													localtimestamp = outDiffFullTimeStamp;

												// Only a true result with a response is merged and
												// written back. Unlike the small path, a false
												// result moves no stamps.
												if (this.RetrieveMetaDataUpdateOnExistingMD(false, localtimestamp, out FullResponseMetaData, currentEntityMetadataTimeStamp) && FullResponseMetaData != null)
												{
													this.UpdateMetaData(false, FullResponseMetaData.ServerVersionStamp, FullResponseMetaData, false);
													this.WriteMetaDataToDiskFull(incUnavailableEntityTimeStamp, FullResponseMetaData.ServerVersionStamp);
												}
											}
										}
										finally
										{
											this.myIsReadingMetaData = false;
										}

										// Both stored stamps for this key advance to the server
										// stamp of the response.
										if (FullResponseMetaData != null)
										{
											MetaDataCollectionBase.SetDiffMetaDataTimeStamp(incUnavailableEntityTimeStamp, false, FullResponseMetaData.ServerVersionStamp);
											MetaDataCollectionBase.WriteMetaDataTimeStamp(incUnavailableEntityTimeStamp, FullResponseMetaData.ServerVersionStamp, false);
										}

										if (onPostLoadCrmMetaDataContacted)
										{
											infoObject = AsyncLoaderInfo.Finished(infoObject);
											OnPostLoadStateChange(infoObject, inEntitiesOnly);
										}

										if (Debugger.DebuggingIsActive && vbinDebugger != null)
											vbinDebugger.Information("Success!");

										EntityLoadStatus = eLoadStatus.eFullLoaded;
										abortInfoObject = null;
										return;
									}
								}
							}
							else
							{
								// The disk cache is current, or updates are off; it is loaded
								// without a further server request.
								if (Debugger.DebuggingIsActive && vbinDebugger != null)
									vbinDebugger.Information("cachedEntityMetadataTimeStamp == crmEntityMetadataTimeStamp, Load Diskcachedata!");

								if (onPostLoadCrmMetaDataContacted)
								{
									infoObject.SetStepPercentage(0);
									infoObject.SetOverallPercentage(0);
									infoObject.LoadingFrom = AsyncLoaderInfo.DataSource.DiskCache;
									infoObject.AddInformation("Verify Metadata in Cache");
									infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.LOAD;
									OnPostLoadStateChange(infoObject, inEntitiesOnly);
								}

								currentMetaData = ReadMetaDataFromDiskFull(incUnavailableEntityTimeStamp);
								CrmCacheAttributeFileAdd(currentMetaData, DiskCacheTSFull);

								if (onPostLoadCrmMetaDataContacted)
								{
									infoObject = AsyncLoaderInfo.Finished(infoObject);
									OnPostLoadStateChange(infoObject, inEntitiesOnly);
								}

								if (Debugger.DebuggingIsActive && vbinDebugger != null)
									vbinDebugger.Information("FullLoaded Done!");

								EntityLoadStatus = eLoadStatus.eFullLoaded;
								abortInfoObject = null;
								return;
							}
						}
						else
						{
							if (Debugger.DebuggingIsActive && vbinDebugger != null)
								vbinDebugger.Information("cachedEntityMetadataTimeStamp is null, so no disk cache is available ...");

							// No full disk cache exists, so the stored cache rows are the last
							// option before the server.
							TimeStamp crmTimeStampNoCache = new TimeStamp(ReadCrmMetaDataTimeStamp(false));

							if (bForceReload)
							{
								crmTimeStampNoCache = null;
							}

							if (incUpdateMetaData && fileStoreUnavailableEntitesTimeStamp != null && loadedUnavailableEntitiesTimeStamp != fileStoreUnavailableEntitesTimeStamp)
							{
								crmTimeStampNoCache = null;
							}

							// Force reload or a changed set of unavailable entities has nulled the
							// stamp by now, which blocks the cache rows.
							if (!TimeStamp.IsEmpty(crmTimeStampNoCache))
							{
								// Same rule as in the small path: the stamp matches the current
								// one, or updates are not wanted.
								if (crmTimeStampNoCache == currentEntityMetadataTimeStamp || !incUpdateMetaData)
								{
									if (Debugger.DebuggingIsActive && vbinDebugger != null)
										vbinDebugger.Information("Read the Crm cache rows");

									currentMetaData = MetaDataCollectionBase.GetEntityCacheInSetting(incUnavailableEntityTimeStamp, crmConnection, false);
									this.CrmCacheAttributeFileAdd(currentMetaData, crmTimeStampNoCache);

									if (Debugger.DebuggingIsActive && vbinDebugger != null)
										vbinDebugger.Information("Success...");

									WriteUnavailableEntitiesTimeStampToDisk(incUnavailableEntityTimeStamp, loadedUnavailableEntitiesTimeStamp);
									EntityLoadStatus = eLoadStatus.eFullLoaded;

									if (onPostLoadCrmMetaDataContacted)
									{
										infoObject = AsyncLoaderInfo.Finished(infoObject);
										OnPostLoadStateChange(infoObject, inEntitiesOnly);
									}

									abortInfoObject = null;
									return;
								}
							}

							if (Debugger.DebuggingIsActive && vbinDebugger != null)
								vbinDebugger.Information("Crm cache rows are not usable, load from Crm");
						}
					}
					#endregion
				}

				// Reached when no cache source applied or no unavailable-entities stamp was given.
				if (onPostLoadCrmMetaDataContacted)
				{
					infoObject.SetStepPercentage(0);
					infoObject.SetOverallPercentage(0);
					infoObject.LoadingFrom = AsyncLoaderInfo.DataSource.Crm;
					infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.LOAD;
					OnPostLoadStateChange(infoObject, inEntitiesOnly);

					infoObject.SetStepPercentage(100);
					infoObject.SetOverallPercentage(10);
					infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.LOAD;
					// Entities.Count goes through this class's Entities getter, which itself
					// fetches and merges every entity when the cache dictionary is empty or no
					// client stamp is set.
					infoObject.Successfull = (Entities.Count != 0);
				}

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("Load Normal Crm Metadata");

				// This path makes no fetch of its own. WriteMetaDataToDiskSmall reads
				// this.Entities, whose getter fetches all entities when nothing is cached. Without
				// an unavailable-entities stamp nothing is written, and the status still becomes
				// ePartialLoaded.
				if (inEntitiesOnly)
				{
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Information("Load Entities only");

					if (EntityLoadStatus != eLoadStatus.eFullLoaded)
					{
						if (Debugger.DebuggingIsActive && vbinDebugger != null)
							vbinDebugger.Information("EntityLoadStatus != eLoadStatus.FullLoaded");

						if (!string.IsNullOrEmpty(incUnavailableEntityTimeStamp))
						{
							if (TimeStamp.IsEmpty(cachedSmallMetadataTimeStamp))
							{
								this.CrmCacheRequestMetaData(incUnavailableEntityTimeStamp, true, out cachedSmallMetadataTimeStamp);
							}

							// The disk cache is rewritten only when its stamp differs from the
							// server stamp; the diff stamp then records the current client stamp.
							if (currentEntityMetadataTimeStamp != cachedSmallMetadataTimeStamp)
							{
								this.WriteMetaDataToDiskSmall(incUnavailableEntityTimeStamp, currentEntityMetadataTimeStamp);
								MetaDataCollectionBase.SetDiffMetaDataTimeStamp(incUnavailableEntityTimeStamp, inEntitiesOnly, myClientTimeStamp);
							}
						}

						if (Debugger.DebuggingIsActive && vbinDebugger != null)
							vbinDebugger.Information("PartialLoaded Done!");

						EntityLoadStatus = eLoadStatus.ePartialLoaded;
						abortInfoObject = null;
						return;
					}
					else
					{
						if (Debugger.DebuggingIsActive && vbinDebugger != null)
							vbinDebugger.Information("EntityLoadStatus == eLoadStatus.FullLoaded");

						if (!string.IsNullOrEmpty(incUnavailableEntityTimeStamp) && currentEntityMetadataTimeStamp != cachedFullMetadataTimeStamp)
						{
							this.WriteMetaDataToDiskFull(incUnavailableEntityTimeStamp, currentEntityMetadataTimeStamp);
							MetaDataCollectionBase.SetDiffMetaDataTimeStamp(incUnavailableEntityTimeStamp, false, myClientTimeStamp);
						}

						if (Debugger.DebuggingIsActive && vbinDebugger != null)
							vbinDebugger.Information("FullLoaded Done!");

						abortInfoObject = null;
						return;
					}
				}
				else
				{
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Information("Load Full Crm Metadata");

					if (onPostLoadCrmMetaDataContacted)
						OnPostLoadStateChange(infoObject, inEntitiesOnly);

					int EntityCountForPerformanceDebug = 1;

					// Short of eFullLoaded, the small disk cache is written first if applicable
					// and the status is marked ePartialLoaded, then the full load below runs. An
					// already full collection only refreshes the full disk cache and returns.
					if (EntityLoadStatus != eLoadStatus.eFullLoaded)
					{
						if (Debugger.DebuggingIsActive && vbinDebugger != null)
							vbinDebugger.Information("EntityLoadStatus != eLoadStatus.FullLoaded");

						if (!string.IsNullOrEmpty(incUnavailableEntityTimeStamp))
						{
							if (TimeStamp.IsEmpty(cachedSmallMetadataTimeStamp))
							{
								this.CrmCacheRequestMetaData(incUnavailableEntityTimeStamp, true, out cachedSmallMetadataTimeStamp);
							}

							if (currentEntityMetadataTimeStamp != cachedSmallMetadataTimeStamp)
							{
								WriteMetaDataToDiskSmall(incUnavailableEntityTimeStamp, currentEntityMetadataTimeStamp);
								MetaDataCollectionBase.SetDiffMetaDataTimeStamp(incUnavailableEntityTimeStamp, true, myClientTimeStamp);
							}
						}

						if (Debugger.DebuggingIsActive && vbinDebugger != null)
							vbinDebugger.Information("PartialLoaded Done!");

						EntityLoadStatus = eLoadStatus.ePartialLoaded;
					}
					else if (EntityLoadStatus == eLoadStatus.eFullLoaded)
					{
						if (Debugger.DebuggingIsActive && vbinDebugger != null)
							vbinDebugger.Information("EntityLoadStatus == eLoadStatus.FullLoaded");

						if (!string.IsNullOrEmpty(incUnavailableEntityTimeStamp) && currentEntityMetadataTimeStamp != cachedFullMetadataTimeStamp)
						{
							this.WriteMetaDataToDiskFull(incUnavailableEntityTimeStamp, currentEntityMetadataTimeStamp);
							MetaDataCollectionBase.SetDiffMetaDataTimeStamp(incUnavailableEntityTimeStamp, false, myClientTimeStamp);
						}

						if (Debugger.DebuggingIsActive && vbinDebugger != null)
							vbinDebugger.Information("FullLoaded Done!");

						if (onPostLoadCrmMetaDataContacted)
						{
							infoObject = AsyncLoaderInfo.Finished(infoObject);
							OnPostLoadStateChange(infoObject, inEntitiesOnly);
						}

						abortInfoObject = null;
						return;
					}

					// eFull makes one request for all non-excluded entities, including the
					// EntityMetadataLoDProperties; any other behaviour reloads the entities one by
					// one.
					if (loadBehaviour == eRU12FullMetaDataLoadBehaviour.eFull)
					{
						if (Debugger.DebuggingIsActive && vbinDebugger != null)
							vbinDebugger.Information("Full Load, excluding " + DefaultExcludedEntities.Count + " entities");

						// Cleared so that the merge replaces all lookups instead of adding to
						// them.
						this.myClientTimeStamp = null;
						var vinReq = CreateAttributeRequest(true);
						var vbinResp = this.crmConnection.Execute(vinReq) as RetrieveMetadataChangesResponse;

						if (Debugger.DebuggingIsActive && vbinDebugger != null)
							vbinDebugger.Information("Load Done");

						CrmCacheAttributeFileAdd(vbinResp.EntityMetadata.ToArray(), vbinResp.ServerVersionStamp);
					}
					else
					{
						if (Debugger.DebuggingIsActive && vbinDebugger != null)
							vbinDebugger.Information("Load all " + Entities.Count + " with specific logic ...");

						// A copy of the current Entities list, which is itself fetched through the
						// getter if nothing is cached. PostLoadDetails then replaces each entity
						// with its full definition.
						List<EntityMetadata> entities = new List<EntityMetadata>(Entities);

						DateTime vindStart = DateTime.Now;

						int entityCount = 0;

						foreach (EntityMetadata em in entities)
						{
							if (!DefaultExcludedEntities.Contains(em.LogicalName))
							{
								AsyncLoaderInfo oInfo = infoObject;
								if (onPostLoadCrmMetaDataContacted)
								{
									oInfo.AddInformation(em.SchemaName);
									infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.LOADSINGLEENTITY;
								}

								if (Debugger.DebuggingIsActive && vbinDebugger != null)
									vbinDebugger.Information("Load " + em.SchemaName);

								string out_LoadReport = "";

								// A failure for one entity is logged, the loop continues, and that
								// entity keeps the metadata it had. Progress reporting still runs
								// for it below.
								try
								{
									this.PostLoadDetails(em.SchemaName, EntityFilters.All);
									entityCount++;

									TimeSpan vbinSpanLoadReport = DateTime.Now - vindStart;
									// Remaining time is the average time per entity so far
									// multiplied by the entities left. For example, 10 of 100
									// entities after 50 s gives 5 × 90 = 450 s, which is shown as
									// 7.5 min.
									double vindLeft = ((vbinSpanLoadReport.TotalSeconds / entityCount) * (entities.Count - entityCount));
									string timeUnit = "sec.";

									if (vindLeft > 60)
									{
										vindLeft = vindLeft / 60;
										timeUnit = "min.";
									}

									if (vindLeft > 60)
									{
										vindLeft = vindLeft / 60;
										timeUnit = "hours";
									}

									out_LoadReport = string.Format("{0}:{1}:{2}", vbinSpanLoadReport.Hours.ToString("00"), vbinSpanLoadReport.Minutes.ToString("00"), vbinSpanLoadReport.Seconds.ToString("00")) + System.Environment.NewLine;
									out_LoadReport += "Remaining: " + vindLeft.ToString("0.##") + " " + timeUnit;

									infoObject.ElapsedTime = vbinSpanLoadReport.Hours.ToString("00") + ":" + vbinSpanLoadReport.Minutes.ToString("00") + ":" + vbinSpanLoadReport.Seconds.ToString("00");
									infoObject.RemainingTime = vindLeft.ToString("0.##") + " " + timeUnit;
								}
								catch (Exception eRegion)
								{
									if (Debugger.DebuggingIsActive && vbinDebugger != null)
									{
										vbinDebugger.Information("Oops: Load progress report! " + em.SchemaName + eRegion.Message);
										if (eRegion.InnerException != null) vbinDebugger.Information("Inner:" + eRegion.InnerException.Message);
									}
								}

								if (onPostLoadCrmMetaDataContacted)
								{
									oInfo.Successfull = true;
									oInfo.SetStepPercentage(100);
									// Maps the entity position onto 10–90 % and reports only when
									// the value has risen by at least UpdatePercentageInterval.
									// For example, entity 50 of 200 gives 10 + 4000 / 200 = 30 in
									// integer arithmetic.
									if ((10 + ((EntityCountForPerformanceDebug * 80) / Entities.Count)) >= (oInfo.OverallPercentage + oInfo.UpdatePercentageInterval))
									{
										oInfo.SetOverallPercentage(10 + ((EntityCountForPerformanceDebug * 80) / Entities.Count));
										oInfo.AddInformation(em.SchemaName);
										OnPostLoadStateChange(oInfo, inEntitiesOnly);
									}
								}

								EntityCountForPerformanceDebug++;
							}
						}
					}

					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Information("Load Done");

					EntityLoadStatus = eLoadStatus.eFullLoaded;

					if (onPostLoadCrmMetaDataContacted)
					{
						infoObject.SetStepPercentage(95);
						infoObject.AddInformation("Update CRM Caches");
						OnPostLoadStateChange(infoObject, inEntitiesOnly);
					}

					// The full disk cache is written under the stamp read at the start of the run,
					// not a stamp returned by the load itself.
					if (!string.IsNullOrEmpty(incUnavailableEntityTimeStamp))
					{
						this.WriteMetaDataToDiskFull(incUnavailableEntityTimeStamp, currentEntityMetadataTimeStamp);
						MetaDataCollectionBase.SetDiffMetaDataTimeStamp(incUnavailableEntityTimeStamp, inEntitiesOnly, myClientTimeStamp);
					}

					abortInfoObject = null;
				}
				return;
			}
			catch (Exception e)
			{
				// The exception is kept in LoadMetaDataException only on this debug path; fault
				// exceptions are flattened first by ConvertFaultExceptionTo.
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
				{
					Exception innerex;
					vbinDebugger.Error(e);

					for (innerex = e.InnerException; innerex != null; innerex = innerex.InnerException)
					{
						vbinDebugger.InnerError(innerex);
					}

					if (e is FaultException<OrganizationServiceFault>)
					{
						FaultException<OrganizationServiceFault> myEx = null;
						myEx = (FaultException<OrganizationServiceFault>)e;
						vbinDebugger.LastException = ConvertFaultExceptionTo(myEx);
						this.LoadMetaDataException_cache = vbinDebugger.LastException;
					}
					else
					{
						vbinDebugger.LastException = e;
						this.LoadMetaDataException_cache = vbinDebugger.LastException;
					}
				}

				return;
			}
			finally
			{
				// Measured without forcing a collection, so garbage created during the run counts
				// toward the difference.
				long memoryAfter = GC.GetTotalMemory(false);
				MetadataMemorySize = memoryAfter - memoryBefore;

				// A caught exception leaves abortInfoObject set and sends an unsuccessful Finished
				// report. Otherwise a Finished report is added only when the last report was
				// neither finished nor at 100 %.
				if (abortInfoObject != null)
				{
					if (onPostLoadCrmMetaDataContacted)
					{
						OnPostLoadStateChange(abortInfoObject, false);
					}
				}
				else
				{
					if (onPostLoadCrmMetaDataContacted && infoObject != null)
					{
						if (infoObject.Status != AsyncLoaderInfo.LoadStatus.Finished &&
							 infoObject.OverallPercentage != 100)
						{
							infoObject = AsyncLoaderInfo.Finished(null);
							infoObject.LocalizeableID = AsyncLoaderInfo.eLocalizeableID.LOAD;
							OnPostLoadStateChange(infoObject, false);
						}
					}
				}

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.StopMemberDebugging();
			}
		}

		/// <summary>
		/// Stores the stamp string, or null for an empty TimeStamp, as the diff stamp for this key
		/// and size, and returns what SetDiffMetaDataTimeStamp returns.
		/// </summary>
		private static bool WriteMetaDataTimeStamp(string inUnavailableEntitiesTimeStamp, bool inEntitiesOnly, TimeStamp inTimeStamp)
		{
			string vbintimeStamp = null;

			if (!TimeStamp.IsEmpty(inTimeStamp))
			{
				vbintimeStamp = inTimeStamp.ToStampString();
			}

			return MetaDataCollectionBase.SetDiffMetaDataTimeStamp(inUnavailableEntitiesTimeStamp, inEntitiesOnly, vbintimeStamp);
		}

		/// <summary>
		/// Reads the disk cache stamp for the key and size and wraps it in a TimeStamp, which is
		/// created even when the read produced null.
		/// </summary>
		private bool CrmCacheRequestMetaData(string inUnavailableEntitiesTimeStamp, bool inEntitiesOnly, out TimeStamp outTimeStamp)
		{
			string timeStamp = null;
			outTimeStamp = null;

			bool processed = MetaDataCollectionBase.GetDiskCacheMetaDataTimeStamp(inUnavailableEntitiesTimeStamp, inEntitiesOnly, out timeStamp);
			outTimeStamp = new TimeStamp(timeStamp);

			return processed;
		}

		/// <summary>
		/// All entities except DefaultExcludedEntities, with no client stamp, so no deleted
		/// metadata is requested.
		/// </summary>
		private RetrieveMetadataChangesRequest CreateAttributeRequest(bool inInclOptionSets)
		{
			MetadataFilterExpression vinCriteriaFilter = new MetadataFilterExpression();
			vinCriteriaFilter.Conditions.Add(new MetadataConditionExpression("logicalname", MetadataConditionOperator.NotIn, DefaultExcludedEntities.ToArray()));

			return CreateAttributeRequest(vinCriteriaFilter, inInclOptionSets, null, null);
		}

		private RetrieveMetadataChangesRequest CreateAttributeRequest(MetadataFilterExpression inFilter, bool inInclOptionSets, string inClientVersionStamp)
		{
			return CreateAttributeRequest(inFilter, inInclOptionSets, inClientVersionStamp, null);
		}

		private RetrieveMetadataChangesRequest CreateAttributeRequest(MetadataFilterExpression inFilter, bool inInclOptionSets, string inClientVersionStamp, DeletedMetadataFilters? filterDeletedMetadataLoaded)
		{
			return CreateAttributeRequest(inFilter, inInclOptionSets, inClientVersionStamp, filterDeletedMetadataLoaded, false);
		}
		/// <summary>
		/// Asks only for the named properties: LogicalName and SchemaName when OnlyLogicalName is
		/// set, otherwise EntityMetadataProperties, plus EntityMetadataLoDProperties when
		/// inInclOptionSets is set. No AttributeQuery or RelationshipQuery is set on the query.
		/// </summary>
		private RetrieveMetadataChangesRequest CreateAttributeRequest(MetadataFilterExpression inFilter, bool inInclOptionSets, string inClientVersionStamp, DeletedMetadataFilters? filterDeletedMetadataLoaded, bool OnlyLogicalName)
		{
			MetadataPropertiesExpression memp = null;
			memp = new MetadataPropertiesExpression();
			memp.AllProperties = false;

			if (OnlyLogicalName)
			{
				memp.PropertyNames.Add("LogicalName");
				memp.PropertyNames.Add("SchemaName");
			}
			else
			{
				memp.PropertyNames.AddRange(MetaDataCollectionBase.EntityMetadataProperties);
			}

			if (inInclOptionSets)
			{
				memp.PropertyNames.AddRange(MetaDataCollectionBase.EntityMetadataLoDProperties);
			}

			EntityQueryExpression vbinEqX = new EntityQueryExpression()
			{
				Criteria = inFilter,
				Properties = memp
			};

			RetrieveMetadataChangesRequest vbinReq = new RetrieveMetadataChangesRequest()
			{
				ClientVersionStamp = inClientVersionStamp,
				Query = vbinEqX
			};

			// The server reports deleted metadata only in relation to a client stamp, so the
			// filter is set only when a stamp is present; a null filter leaves the request's
			// default.
			if (vbinReq.ClientVersionStamp != null)
			{
				if (filterDeletedMetadataLoaded != null)
				{
					vbinReq.DeletedMetadataFilters = filterDeletedMetadataLoaded.Value;
				}
			}

			return (vbinReq);
		}
		#endregion

		/// <summary>
		/// Writes the current Entities list to the full disk cache under the given stamp and then
		/// remembers that stamp as DiskCacheTSFull. Reading Entities may itself fetch from the
		/// server when nothing is cached. Errors are logged and swallowed unless ThrowOnException
		/// is set; after a failure DiskCacheTSFull keeps its old value.
		/// </summary>
		[MethodName("WriteMetaDataToDiskFull")]
		private void WriteMetaDataToDiskFull(string inUnavailableEntitiesTimeStamp, string inFullMetaDataTimeStamp)
		{
			IDebugger vbinDebugger = null;
			if (Debugger.DebuggingIsActive)
				vbinDebugger = Debugger.UserDebugger.StartMemberDebugging();

			try
			{
				MetaDataCollectionBase.WriteMetaDataToDisk(inUnavailableEntitiesTimeStamp, inFullMetaDataTimeStamp, this.Entities, false);
				WriteDiskCacheTSFull(inFullMetaDataTimeStamp);

				if (Debugger.DebuggingIsActive)
				{
					if (vbinDebugger != null)
						vbinDebugger.Information("New DiskCacheTimeStampFull: " + inFullMetaDataTimeStamp);
				}

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("Done");

				return;
			}
			catch (Exception e)
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
				{
					Exception innerex;
					vbinDebugger.Error(e);

					for (innerex = e.InnerException; innerex != null; innerex = innerex.InnerException)
					{
						vbinDebugger.InnerError(innerex);
					}

					vbinDebugger.LastException = e;
				}
				if (Debugger.ThrowOnException) throw e;

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("Error catched but exception is ignored");

				return;
			}
			finally
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.StopMemberDebugging();
			}
		}

		/// <summary>
		/// Adapter that passes null for an empty TimeStamp, so the cache is written without a
		/// stamp.
		/// </summary>
		private void WriteMetaDataToDiskFull(string inUnavailableEntitiesTimeStamp, TimeStamp inFullMetaDataTimeStamp)
		{
			string timeStamp = null;

			if (!TimeStamp.IsEmpty(inFullMetaDataTimeStamp))
			{
				timeStamp = inFullMetaDataTimeStamp.ToStampString();
			}

			WriteMetaDataToDiskFull(inUnavailableEntitiesTimeStamp, timeStamp);
		}

		/// <summary>
		/// Counterpart for the small set (true), with the same error handling; DiskCacheTSSmall
		/// changes only after a successful write.
		/// </summary>
		[MethodName("WriteMetaDataToDiskSmall")]
		private void WriteMetaDataToDiskSmall(string inUnavailableEntitiesTimeStamp, string inSmallMetaDataTimeStamp)
		{
			IDebugger vbinDebugger = null;
			if (Debugger.DebuggingIsActive)
				vbinDebugger = Debugger.UserDebugger.StartMemberDebugging();

			try
			{
				MetaDataCollectionBase.WriteMetaDataToDisk(inUnavailableEntitiesTimeStamp, inSmallMetaDataTimeStamp, this.Entities, true);
				WriteDiskCacheTSSmall(inSmallMetaDataTimeStamp);

				if (Debugger.DebuggingIsActive)
					if (vbinDebugger != null)
						vbinDebugger.Information("New DiskCacheTimeStampSmall:" + inSmallMetaDataTimeStamp);

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("Done");

				return;
			}
			catch (Exception e)
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
				{
					Exception innerex;
					vbinDebugger.Error(e);

					for (innerex = e.InnerException; innerex != null; innerex = innerex.InnerException)
					{
						vbinDebugger.InnerError(innerex);
					}

					vbinDebugger.LastException = e;
				}
				if (Debugger.ThrowOnException) throw e;

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("Error catched but exception is ignored");

				return;
			}
			finally
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.StopMemberDebugging();
			}
		}

		private void WriteMetaDataToDiskSmall(string inUnavailableEntitiesTimeStamp, TimeStamp inSmallMetaDataTimeStamp)
		{
			string timeStamp = null;

			if (!TimeStamp.IsEmpty(inSmallMetaDataTimeStamp))
			{
				timeStamp = inSmallMetaDataTimeStamp.ToStampString();
			}
			WriteMetaDataToDiskSmall(inUnavailableEntitiesTimeStamp, timeStamp);
		}

		/// <summary>
		/// Reads the small disk cache and sets DiskCacheTSSmall to the stamp stored with it, even
		/// when the data is null. A failure returns null. Callers pass the result straight into
		/// CrmCacheAttributeFileAdd, where a null array triggers a full fetch from the server.
		/// </summary>
		[MethodName("ReadMetaDataFromDiskSmall")]
		private EntityMetadata[] ReadMetaDataFromDiskSmall(string errortimestamp)
		{
			IDebugger vbinDebugger = null;

			if (Debugger.DebuggingIsActive)
				vbinDebugger = Debugger.UserDebugger.StartMemberDebugging();

			string debugstate = string.Empty;
			EntityMetadata[] metadata = null;

			try
			{
				string resultstring = null;
				// If reading the data throws, the stamp below is not read, and DiskCacheTSSmall
				// keeps its previous value.
				metadata = MetaDataCollectionBase.GetEnitityCache(errortimestamp, true);
				MetaDataCollectionBase.GetDiskCacheMetaDataTimeStamp(errortimestamp, true, out resultstring);

				WriteDiskCacheTSSmall(resultstring);
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("New DiskCacheTimeStampSmall: " + resultstring);

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
				{
					if (metadata != null)
						debugstate = "Data Elements Read: " + metadata.ToString();
					else
						debugstate = "FROM CACHE -> NULL";
				}

				return (metadata);
			}
			catch (Exception e)
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
				{
					Exception innerex;
					vbinDebugger.Error(e);

					for (innerex = e.InnerException; innerex != null; innerex = innerex.InnerException)
					{
						vbinDebugger.InnerError(innerex);
					}

					vbinDebugger.LastException = e;
				}

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
				{
					if (metadata != null)
						debugstate = "Error occured";
					else
						debugstate = "Error occured, no data";
				}

				return (null);
			}
			finally
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.StopMemberDebugging(debugstate);
			}
		}

		/// <summary>
		/// Full-set counterpart. It sets DiskCacheTSFull and returns null on failure, which
		/// likewise makes the following merge fetch from the server.
		/// </summary>
		[MethodName("ReadMetaDataFromDiskFull")]
		private EntityMetadata[] ReadMetaDataFromDiskFull(string errortimestamp)
		{
			IDebugger vbinDebugger = null;
			if (Debugger.DebuggingIsActive)
				vbinDebugger = Debugger.UserDebugger.StartMemberDebugging();

			string state = string.Empty;
			EntityMetadata[] CrmMetadata = null;

			try
			{
				string resultstring = null;
				CrmMetadata = MetaDataCollectionBase.GetEnitityCache(errortimestamp, false);
				MetaDataCollectionBase.GetDiskCacheMetaDataTimeStamp(errortimestamp, false, out resultstring);
				WriteDiskCacheTSFull(resultstring);

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.Information("New DiskCacheTimeStampFull: " + resultstring);

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
				{
					if (CrmMetadata != null)
						state = "Data Elements Read: " + CrmMetadata.ToString();
					else
						state = "FROM CACHE -> NULL";
				}

				return (CrmMetadata);
			}
			catch (Exception e)
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
				{
					Exception innerex;
					vbinDebugger.Error(e);

					for (innerex = e.InnerException; innerex != null; innerex = innerex.InnerException)
					{
						vbinDebugger.InnerError(innerex);
					}

					vbinDebugger.LastException = e;
				}

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
				{
					if (CrmMetadata != null)
						state = "Error occured";
					else
						state = "Error occured, no data";
				}

				return (null);
			}
			finally
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.StopMemberDebugging(state);
			}
		}

		#region Cache data access
		/// <summary>
		/// Rebuilds the cache written through SetEnitityChache in two phases.
		/// SaveToCrmCacheMandoryTaskList writes entity-level data for all non-excluded entities and
		/// returns them sorted, then the list overload fetches each entity with EntityFilters.All
		/// and writes the full set. Progress runs from 0 to 20 in the first phase and from 20 to
		/// 100 in the second.
		/// </summary>
		public override void SaveToCrmCache()
		{
			if (OnPostLoadStateChange != null)
			{
				PostLoadStateChange handler = OnPostLoadStateChange;
				var objInfo = new AsyncLoaderInfo();
				objInfo.AddInformation("Begin to create Cache rows");
				objInfo.SetOverallPercentage(0);
				objInfo.Status = AsyncLoaderInfo.LoadStatus.InProgress;
				handler(objInfo, false);
			}

			// An Execute failure in the first phase propagates from here before the second phase
			// starts.
			List<EntityMetadata> vbinWorkList = SaveToCrmCacheMandoryTaskList();
			SaveToCrmCache(vbinWorkList);
		}

		/// <summary>
		/// Makes one RetrieveEntityRequest with all filters per entity. A failing entity is skipped
		/// without a trace and is simply missing from what is written.
		/// </summary>
		private void SaveToCrmCache(List<EntityMetadata> work)
		{
			var objInfo = new AsyncLoaderInfo();
			objInfo.AddInformation("Start to create cache rows");
			objInfo.SetOverallPercentage(20);
			objInfo.Status = AsyncLoaderInfo.LoadStatus.InProgress;
			if (OnPostLoadStateChange != null)
			{
				OnPostLoadStateChange(objInfo, true);
			}

			string vbinFolder;
			SortedListOfStringEntityMetadata dictSorted;
			int loop;

			// The folder is the temp directory plus MetadataCache plus the organisation name.
			// Building it reads crmConnection.ManagedConnection, so this throws when there is
			// none.
			vbinFolder = Path.Combine(Path.GetTempPath(), "MetadataCache", crmConnection.ManagedConnection.InitParameters.OrganisationName);
			RetrieveEntityResponse rer;
			List<EntityMetadata> sortedEntities;
			string CurrentCacheTimeStamp = string.Empty;
			// Provides CurrentCacheTimeStamp, the stamp under which the set is written; this call
			// passes false, the task-list call true.
			MetaDataCollectionBase.MetaDataReadRequired(vbinFolder, crmConnection, false, out CurrentCacheTimeStamp);

			dictSorted = new SortedListOfStringEntityMetadata();
			loop = 0;

			RetrieveEntityRequest re;
			foreach (EntityMetadata em in work)
			{
				loop++;
				try
				{
					if (Debugger.DebuggingIsActive)
					{
						ManagedConnection.Instance.DebugMsg("LoadEntity: " + em.LogicalName);
					}
					if (OnPostLoadStateChange != null)
					{
						// For example, entity 5 of 10 gives 20 + 50 × 0.7 = 55, and the last
						// entity reaches 90.
						objInfo.SetOverallPercentage(20 + (int)(loop * 100.0 / work.Count * 0.7));
						OnPostLoadStateChange(objInfo, true);
					}

					re = new RetrieveEntityRequest()
					{
						EntityFilters = EntityFilters.All,
						LogicalName = em.LogicalName.ToLower(),
						RetrieveAsIfPublished = false
					};

					rer = (RetrieveEntityResponse)this.crmConnection.Execute(re);

					// Keyed by logical name, so a name listed twice keeps the definition fetched
					// last.
					if (!dictSorted.ContainsKey(em.LogicalName))
					{
						dictSorted.Add(em.LogicalName, rer.EntityMetadata);
					}
					else
					{
						dictSorted[em.LogicalName] = rer.EntityMetadata;
					}
				}
				catch (Exception)
				{
				}
			}

			sortedEntities = new List<EntityMetadata>(dictSorted.Values);
			// Written in EntityMetaDataComparer order for SortOrder rather than in dictionary key
			// order.
			sortedEntities.Sort(new EntityMetaDataComparer(this.SortOrder));

			if (OnPostLoadStateChange != null)
			{
				objInfo.AddInformation("Update Timestamp");
				objInfo.SetOverallPercentage(95);
				OnPostLoadStateChange(objInfo, true);
			}

			MetaDataCollectionBase.SetEnitityChache(vbinFolder, CurrentCacheTimeStamp, sortedEntities, this.crmConnection, false);

			if (OnPostLoadStateChange != null)
			{
				objInfo.AddInformation("Update Timestamp");
				objInfo.SetOverallPercentage(100);
				objInfo.Status = AsyncLoaderInfo.LoadStatus.Finished;
				OnPostLoadStateChange(objInfo, true);
			}
		}

		/// <summary>
		/// Makes one request for all non-excluded entities with the standard properties, keeps the
		/// first entity per logical name, sorts them by SortOrder and writes them with the partial
		/// flag (true). The sorted list is returned as the second phase's work list.
		/// </summary>
		private List<EntityMetadata> SaveToCrmCacheMandoryTaskList()
		{
			List<EntityMetadata> vbinWork;
			string vbinFolder;
			SortedListOfStringEntityMetadata dictSorted;

			vbinFolder = Path.Combine(Path.GetTempPath(), "MetadataCache", crmConnection.ManagedConnection.InitParameters.OrganisationName);
			vbinWork = null;

			string CurrentCacheTimeStamp = string.Empty;
			MetaDataCollectionBase.MetaDataReadRequired(vbinFolder, crmConnection, true, out CurrentCacheTimeStamp);

			if (Debugger.DebuggingIsActive)
			{
				ManagedConnection.Instance.DebugMsg("Get Last Cache");
			}
			if (Debugger.DebuggingIsActive)
			{
				ManagedConnection.Instance.DebugMsg("currentOptionsTimeStamp: " + myClientTimeStamp);
			}

			RetrieveMetadataChangesRequest vbinReq = CreateAttributeRequest(false);
			RetrieveMetadataChangesResponse vbinResp;

			// A response of another type makes vbinResp null, and the loop below then throws to
			// SaveToCrmCache.
			vbinResp = this.crmConnection.Execute(vbinReq) as RetrieveMetadataChangesResponse;

			dictSorted = new SortedListOfStringEntityMetadata();

			if (Debugger.DebuggingIsActive)
			{
				ManagedConnection.Instance.DebugMsg("Prepare Structure");
			}
			foreach (EntityMetadata em in vbinResp.EntityMetadata)
			{
				if (!dictSorted.ContainsKey(em.LogicalName))
				{
					dictSorted.Add(em.LogicalName, em);
				}
			}

			vbinWork = new List<EntityMetadata>(dictSorted.Values);
			vbinWork.Sort(new EntityMetaDataComparer(this.SortOrder));

			if (Debugger.DebuggingIsActive)
			{
				ManagedConnection.Instance.DebugMsg("Structure prepared");
			}

			if (OnPostLoadStateChange != null)
			{
				PostLoadStateChange handler = OnPostLoadStateChange;
				var objInfo = new AsyncLoaderInfo();
				objInfo.AddInformation("Start to partially update Cache rows");
				objInfo.SetOverallPercentage(10);
				objInfo.Status = AsyncLoaderInfo.LoadStatus.InProgress;
				handler(objInfo, false);
			}

			if (vbinWork != null)
			{
				// Written before the second phase starts, so entity-level data is stored even if
				// that phase later stops.
				MetaDataCollectionBase.SetEnitityChache(vbinFolder, CurrentCacheTimeStamp, vbinWork, this.crmConnection, true);
			}

			if (OnPostLoadStateChange != null)
			{
				PostLoadStateChange handler = OnPostLoadStateChange;
				var objInfo = new AsyncLoaderInfo();
				objInfo.AddInformation("Finished Partial Update");
				objInfo.SetOverallPercentage(20);
				objInfo.Status = AsyncLoaderInfo.LoadStatus.InProgress;
				handler(objInfo, false);
			}

			return (vbinWork);
		}

		public string ReadCrmMetaDataTimeStamp()
		{
			return ReadCrmMetaDataTimeStamp(false);
		}
		public string ReadCrmMetaDataTimeStamp(bool UseRetriveMetadataReq)
		{
			return ReadCrmMetaDataTimeStamp(UseRetriveMetadataReq, false);
		}

		public string ReadCrmMetaDataTimeStamp(bool UseRetriveMetadataReq, bool ReturnOnlyNumber)
		{
			return ReadCrmMetaDataTimeStamp(UseRetriveMetadataReq, ReturnOnlyNumber, false);
		}

		/// <summary>
		/// Reads the server stamp either through a RetrieveMetadataChanges request or through
		/// MetaDataCollectionBase. With IfOfflineReturnEntityTimeStamp, a result starting with
		/// "eOffline" is replaced by EntityTimeStamp, and ReturnOnlyNumber then cuts the result at
		/// its first "&amp;&amp;&amp;". For example, "A&amp;&amp;&amp;B" with ReturnOnlyNumber
		/// gives "A".
		/// </summary>
		public string ReadCrmMetaDataTimeStamp(bool UseRetriveMetadataReq, bool ReturnOnlyNumber, bool IfOfflineReturnEntityTimeStamp)
		{
			string res = null;
			if (UseRetriveMetadataReq)
			{
				res = ReadCrmMetaDataChangeTimeStamp();
			}
			else
			{
				res = MetaDataCollectionBase.ReadCrmMetaDataTimeStamp(crmConnection);
			}

			if (IfOfflineReturnEntityTimeStamp)
			{
				if (!string.IsNullOrEmpty(res))
				{
					if (res.StartsWith("eOffline"))
					{
						res = EntityTimeStamp;
					}
				}
			}

			if (ReturnOnlyNumber)
			{
				res = EntityTimeStampUpdateable(res);
			}

			return res;
		}

		/// <summary>
		/// In offline mode it returns TimeStamp.Offline()'s stamp string without contacting the
		/// server. Otherwise it sends a RetrieveMetadataChanges request that asks for no properties
		/// and has no client stamp, and reads only ServerVersionStamp. Because throw-on-error is
		/// set, failures reach the catch, which logs and returns null unless ThrowOnException is
		/// set.
		/// </summary>
		[MethodName("ReadCrmMetaDataChangeTimeStamp")]
		private string ReadCrmMetaDataChangeTimeStamp()
		{
			IDebugger vbinDebugger = null;
			string timeStamp = null;

			if (Debugger.DebuggingIsActive)
				vbinDebugger = Debugger.UserDebugger.StartMemberDebugging();

			string detailInfo = string.Empty;

			try
			{
				RetrieveMetadataChangesRequest request = null;
				RetrieveMetadataChangesResponse response = null;

				if (ALVORIA.CrmDataProvider.Helper.InitParameters.IsCrmOffline)
				{
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Information("Mode Offline - No CrmMetadataTimeStamp");

					return TimeStamp.Offline().ToStampString();
				}
				else
				{
					if (Debugger.DebuggingIsActive && vbinDebugger != null)
						vbinDebugger.Information("Mode Not Offline - Getting Timestamp from CRM");

					var metaDataProperties = new MetadataPropertiesExpression();
					metaDataProperties.AllProperties = false;

					var q = new EntityQueryExpression() { Properties = metaDataProperties };

					request = new RetrieveMetadataChangesRequest() { Query = q };

					// No client stamp is set, so the single attempt is not retried; a failure goes
					// straight to the catch.
					response = CreateAttributeRequestAndRunItThreaded(request, true);

					if (response != null)
						timeStamp = response.ServerVersionStamp;
				}

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
				{
					if (timeStamp != null)
						detailInfo = "Data Elements Read: " + timeStamp.ToString();
					else
						detailInfo = "FROM CACHE -> NULL";
				}

				return timeStamp;
			}
			catch (Exception e)
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
				{
					Exception innerex;
					vbinDebugger.Error(e);

					for (innerex = e.InnerException; innerex != null; innerex = innerex.InnerException)
					{
						vbinDebugger.InnerError(innerex);
					}

					vbinDebugger.LastException = e;
				}
				if (Debugger.ThrowOnException) throw e;

				if (Debugger.DebuggingIsActive && vbinDebugger != null)
				{
					if (timeStamp != null)
						detailInfo = "Error occured";
					else
						detailInfo = "Error occured, no data";
				}

				return (null);
			}
			finally
			{
				if (Debugger.DebuggingIsActive && vbinDebugger != null)
					vbinDebugger.StopMemberDebugging(detailInfo);
			}
		}

		#endregion

		#region helper
		public string ReadUnavailableEntitiesTimeStamp()
		{
			return MetaDataCollectionBase.ReadUnavailableEntitiesTimeStamp(crmConnection);
		}

		#endregion

		#region region post load
		/// <summary>
		/// Overridden with an empty body; calling it has no effect on this collection.
		/// </summary>
		public override void RefreshMetaData(bool inTryRetrieveFromSettingsCache)
		{
		}
		public override void Verify()
		{
		}

		/// <summary>
		/// Fetches one entity with the given filters, EntityFilters.All by default, and registers
		/// it under oLockObject with a null stamp on its cache item. Unlike the merges, this leaves
		/// myClientTimeStamp untouched. A failing request throws to the caller.
		/// </summary>
		public override void PostLoadDetails(string inEntityName, EntityFilters defaultFilter = EntityFilters.All)
		{
			EntityMetadata result = null;
			RetrieveEntityRequest reqEntity = new RetrieveEntityRequest()
			{
				EntityFilters = defaultFilter,
				LogicalName = inEntityName.ToLower(),
				RetrieveAsIfPublished = false
			};
			result = ((RetrieveEntityResponse)this.crmConnection.Execute(reqEntity)).EntityMetadata;

			if (result != null)
			{
				lock (oLockObject) CrmCacheAttributeFileAdd(result, (string)null);
			}
		}

		#endregion

		/// <summary>
		/// Before returning the base list, runs a full fetch and merge when the cache dictionary is
		/// empty or no client stamp is set, and on every call when KeepUpdated is set. The merge
		/// sets myClientTimeStamp, so later reads skip the fetch unless the stamp becomes null
		/// again.
		/// </summary>
		public override List<EntityMetadata> ActivityEntities
		{
			get
			{
				if (byEntityNames_cache == null || byEntityNames_cache.Count == 0 || myClientTimeStamp == null)
				{
					CrmCacheAttributeFileAdd();
				}
				else
				{
					if (this.KeepUpdated)
					{
						CrmCacheAttributeFileAdd();
					}
				}

				// The merge takes oLockObject itself; the check above runs outside the lock.
				lock (oLockObject) return base.ActivityEntities;
			}
		}

		public override List<EntityMetadata> CustomizeableEntities
		{
			get
			{
				// Tested against the customizable cache dictionary. When no entity qualifies as
				// customizable, that dictionary stays empty, and every read fetches again.
				if (byEntityNamesCustomizeable_cache == null || byEntityNamesCustomizeable_cache.Count == 0 || myClientTimeStamp == null)
				{
					CrmCacheAttributeFileAdd();
				}
				else
				{
					if (this.KeepUpdated)
					{
						CrmCacheAttributeFileAdd();
					}
				}
				lock (oLockObject) return base.CustomizeableEntities;
			}
		}

		/// <summary>
		/// Also waits for a LoadMetaData update that holds MetaDataLock, then applies the same
		/// empty-or-unstamped rule as the other list getters.
		/// </summary>
		public override List<EntityMetadata> Entities
		{
			get
			{
				if (this.myIsReadingMetaData == true)
				{
					// wait until a running metadata update has released the lock
					object objLock = this.MetaDataLock;
					bool objLockWasTaken = false;
					try
					{
						// Entered and released at once, so the lock only marks the point where the
						// update has finished and is not held during the read.
						System.Threading.Monitor.Enter(objLock, ref objLockWasTaken);
					}
					finally
					{
						if (objLockWasTaken)
						{
							System.Threading.Monitor.Exit(objLock);
						}
					}
				}

				if (byEntityNames_cache == null || byEntityNames_cache.Count == 0 || myClientTimeStamp == null)
				{
					CrmCacheAttributeFileAdd();
				}
				else
				{
					if (this.KeepUpdated)
					{
						CrmCacheAttributeFileAdd();
					}
				}

				lock (oLockObject) return base.Entities;
			}
		}

		/// <summary>
		/// Delegates to the general indexer, so a non-customizable entity is returned as well.
		/// </summary>
		public override EntityMetadata GetCustomizeableEntity(int inEntityTypeCode)
		{
			return this[inEntityTypeCode];
		}

		public override EntityMetadata GetCustomizeableEntity(string inEntitySchemaName)
		{
			return this[inEntitySchemaName];
		}

		/// <summary>
		/// Removes an entity reported as deleted from all eight dictionaries, by its logical name
		/// as given (not lowercased) and by its type code; other wrapper types are ignored. It
		/// takes no lock, and an entity without ObjectTypeCode throws at .Value.
		/// </summary>
		public override void HandleEntityDeletedEvent(MetadataWrapper inMetaData)
		{
			if (inMetaData is MetadataWrapper<EntityMetadata>)
			{
				var entity = (MetadataWrapper<EntityMetadata>)inMetaData;

				string logicName = entity.MetaData.LogicalName;
				int typeCode = entity.MetaData.ObjectTypeCode.Value;

				if (byEntityNames_cache.ContainsKey(logicName))
					byEntityNames_cache.Remove(logicName);

				if (byEntityNamesCustomizeable_cache.ContainsKey(logicName))
					byEntityNamesCustomizeable_cache.Remove(logicName);

				if (byEntityTypeCode_cache.ContainsKey(typeCode))
					byEntityTypeCode_cache.Remove(typeCode);

				if (byEntityTypeCodeCustomizeable_cache.ContainsKey(typeCode))
					byEntityTypeCodeCustomizeable_cache.Remove(typeCode);

				if (byEntityNames.ContainsKey(logicName))
					byEntityNames.Remove(logicName);

				if (byEntityNamesCustomizeable.ContainsKey(logicName))
					byEntityNamesCustomizeable.Remove(logicName);

				if (byEntityTypeCode.ContainsKey(typeCode))
					byEntityTypeCode.Remove(typeCode);

				if (byEntityTypeCodeCustomizeable.ContainsKey(typeCode))
					byEntityTypeCodeCustomizeable.Remove(typeCode);
			}
		}

		/// <summary>
		/// Replaces the entity only in those base lookups that already contain it; it never adds,
		/// and the *_cache dictionaries are not touched. Like the delete handler, it takes no lock.
		/// </summary>
		public override void HandleEntityUpdatedEvent(MetadataWrapper inMetaData)
		{
			if (inMetaData is MetadataWrapper<EntityMetadata>)
			{
				var entity = (MetadataWrapper<EntityMetadata>)inMetaData;

				string logicName = entity.MetaData.LogicalName;
				int typeCode = entity.MetaData.ObjectTypeCode.Value;
				EntityMetadata entityMetaData = entity.MetaData;

				if (byEntityNames.ContainsKey(logicName))
					byEntityNames[logicName] = entityMetaData;

				if (byEntityNamesCustomizeable.ContainsKey(logicName))
					byEntityNamesCustomizeable[logicName] = entityMetaData;

				if (byEntityTypeCode.ContainsKey(typeCode))
					byEntityTypeCode[typeCode] = entityMetaData;

				if (byEntityTypeCodeCustomizeable.ContainsKey(typeCode))
					byEntityTypeCodeCustomizeable[typeCode] = entityMetaData;
			}
		}

		#region privilege support
		/// <summary>
		/// Goes through the entity's cache item. It throws KeyNotFoundException when the type code
		/// was never registered in byEntityTypeCode_cache, and the entity must have a type code.
		/// </summary>
		internal SecurityPrivilegeMetadata[] GetPrivilegesForEntity(EntityMetadata inEntity)
		{
			return this.byEntityTypeCode_cache[inEntity.ObjectTypeCode.Value].Privileges.MetaData;
		}
		#endregion

		private sealed partial class MetadataIdMatch
		{
			/// <summary>
			/// The id that IsMatch compares each element's MetadataId against, so
			/// FindMetadataByMetadataId can pass a method group as the Where predicate.
			/// </summary>
			public Guid MetadataId;

			/// <summary>
			/// Nullable Guid comparison: an element without a MetadataId never equals the id being
			/// searched for.
			/// </summary>
			public bool IsMatch(MetadataBase inMetadata)
			{
				return inMetadata.MetadataId == this.MetadataId;
			}
		}
	}
}
