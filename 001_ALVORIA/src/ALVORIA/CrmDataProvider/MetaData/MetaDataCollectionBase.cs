/*
 * Holds cached CRM entity metadata in memory and manages two persistent copies of it: serialized
 * files in a local cache folder, and a zipped file split into note attachments on a temporary
 * settings key in CRM. Lookups by name or object type code read protected dictionaries that this
 * class never fills itself, while the list properties return freshly sorted copies. Freshness is
 * decided by MetaDataReadRequired, which compares the server's metadata timestamp string with a
 * timestamp file written next to each data file, and the writers save the data before the
 * timestamp. Every method that takes the static lock shares one process-wide mutex, and an
 * inEntitiesOnly flag selects the full or entities-only file set. A shared static exclusion list,
 * a lock-free refresh event and server-side existence checks with optional debug tracing complete
 * the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.Serialization;

using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;
using Microsoft.Xrm.Sdk.Query;

using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.MetaData
{
	/// <summary>
	/// Metadata collection base class
	/// </summary>
	public abstract class MetaDataCollectionBase : MetaDataCollection
	{
		/// <summary>
		/// Each cache artefact comes as a full and an entities-only ("small") pair. Every method
		/// below that takes inEntitiesOnly uses the small name when the flag is true and the full
		/// name otherwise, so both variants can sit side by side in one cache folder.
		/// </summary>
		protected const string metadataFileNameFull = "metadata.bin";					// Full name of metadata
		protected const string metadataFileNameSmall = "metadatasmall.bin";				// Entities only metadata
		protected const string metadataFileNameFullCompressed = "metadata.zip";			// Compressed full name of metadata
		protected const string metadataFileNameSmallCompressed = "metadatasmall.zip";	// Compressed entities only metadata
		/// <summary>
		/// These files hold the server timestamp string that the matching .bin file was written
		/// for. MetaDataReadRequired compares their text with the server value to decide whether
		/// the .bin file is still current.
		/// </summary>
		protected const string metadataTimeStampFileNameFull = "metadatatimestamp.txt"; // Metadata timestamp for full metadata
		protected const string metadataTimeStampFileNameSmall = "metadatatimestampsmall.txt"; // Metadata timestamp for entities only metadata
		/// <summary>
		/// The diff files are touched only by GetDiffMetaDataTimeStamp and
		/// SetDiffMetaDataTimeStamp. They are separate from the cache timestamp files above, so
		/// writing one never changes the other.
		/// </summary>
		protected const string metadataTimeStampDiffFull = "metadatatimestampdiff.txt";	// Metadata timestamp diff checker
		protected const string metadataTimeStampDiffSmall = "metadatatimestampdiffsmall.txt";	// Metadata timestamp diff checker
		/// <summary>
		/// Written by WriteUnavailableEntitiesTimeStampToDisk and read back by
		/// GetUnavailableEntitiesTimeStampFromDisk. Both use the same file name.
		/// </summary>
		protected const string unavailableEntititesTimeStamp = "unavailableentititestimestamp.txt";	// Metafiles timestamp diff checker
		#region PartSetter
		/// <summary>
		/// Backing field of OnMetadataRefreshRequired. It stays null until the first subscriber is
		/// added, and RaiseMetadataRefreshRequired returns false while it is null.
		/// </summary>
		private MetadataUpdateRequest _askServerForMetadataRefresh = null;
		#endregion
		#region PartSetter
		/// <summary>
		/// Starts as an empty string, not null. Only this class and derived classes can change it,
		/// through the protected setter of MetaDataTimeStamp.
		/// </summary>
		private string _metaDataTimeStamp = string.Empty;
		#endregion

		/// <summary>
		/// Every server call made by the instance methods here goes through this wrapper.
		/// UpdateConnectionAbstractor replaces it but keeps its Product.
		/// </summary>
		protected ConnectionAbstractor crmConnection;

		/// <summary>
		/// When several handlers are combined, invoking the delegate runs each one in order and
		/// yields only the last handler's bool.
		/// </summary>
		public delegate bool MetadataUpdateRequest();

		public enum eLoadStatus : int
		{
			eNotLoaded = 0,
			ePartialLoaded = 1,
			eFullLoaded = 2,
		}

		public enum eRU12FullMetaDataLoadBehaviour : int
		{
			ePartial = 0,
			eFull = 1,
		}

		// Protocol to access the instance ID
		private Guid _instanceID = Guid.NewGuid();


		/// <summary>
		/// Metadata collection constructor method
		/// </summary>
		/// <param name="inConnection">Connection to be used</param>
		public MetaDataCollectionBase(ManagedConnection inConnection)
		{
			// Both constructors set display-name ascending as the default. Entities,
			// CustomizeableEntities and ActivityEntities apply SortOrder each time they are read,
			// so a later change through SortOrder affects only the next read.
			SortOrder = EntityMetaDataComparer.SortOrder.DisplayNameAscending;
			crmConnection = new ConnectionAbstractor(inConnection);
		}

		/// <summary>
		/// Metadata collection constructor method
		/// </summary>
		/// <param name="inConnection">Connection to be used</param>
		/// <param name="inProduct">Product</param>
		public MetaDataCollectionBase(IOrganizationService inConnection, eProduct inProduct)
		{
			SortOrder = EntityMetaDataComparer.SortOrder.DisplayNameAscending;
			crmConnection = new ConnectionAbstractor(inConnection, inProduct);
		}


		/*==============================================================================*/
		#region Laststatic Members

		private static object mutex = new Object();

		/// <summary>
		/// The entries are EntityMetadata property names. Because this is a public static List, an
		/// edit made by any caller is seen by every instance in the process.
		/// </summary>
		public static List<string> EntityMetadataProperties = new List<string>(new string[]
			 			{
							"Attributes",
							"DisplayCollectionName" ,														
							"DisplayName" ,				
			 				"Description",
							"IsCustomizable",
							"IsReadOnly",
							"IsManaged",
							"IsCustomEntity",														
							"ObjectTypeCode" ,	
							"Privileges",	
							"RecurrenceBaseEntityLogicalName",
							"IsImportable",						
							"IsAvailableOffline",						
							"IsPrivate",
							"AllowQuickCreate",
							"IsRenameable",
							"IsMailMergeEnabled",
							"IsReadingPaneEnabled",
							"IsValidForCharts",
							"IsConnectionsEnabled",
							"IsMappable",
							"IsNotes",
							"IsValidForQueue",
							"IsActivity",
							"IsActivityParty",
							"HasFeedback",
							"EntityHelpUrlEnabled",
							"EntityHelpUrl",
							"SchemaName",
							"LogicalCollectionName",
							"PrimaryIdAttribute",
							"PrimaryNameAttribute",							
							"ActivityTypeMask",
							"Datastore",							
							"ChangeTrackingEnabled",
							"OwnershipType",															
							"AutoCreateAccessTeams",							
							"AutoCreateSecurityRoles",	
							"IsValidForAdvancedFind",
			 				"IsAuditEnabled",
			 				"IsDuplicateDetectionEnabled", 
							"IsBusinessProcessEnabled",
							"IsOfflineInMobileClient",
							"SyncToExternalSearchIndex",
							"AutoRouteToOwnerQueue",
							"IsValidForMobileOfflineProfile",
							"CanBeInManyToOne",
							"CanBePrimaryEntityInRelationship",
							"CanBeRelatedEntityInRelationship",
							"CanCreateAttributes",
							"CanCreateCharts",
							"CanCreateForms",
							"CanCreateViews",
							"CanEnableSyncToExternalSearchIndex",
							"CanExtendTickets",
							"CanModifyAdditionalSettings"
						}
			 );


		/// <summary>
		/// A shorter list of the same kind, limited to logical name, display name, type code,
		/// schema name and the change tracking flag.
		/// </summary>
		public static List<string> EntityMetadataLoDProperties = new List<string>(new string[]
																					{
                                                                                        "LogicalName",
																						"DisplayName",																		
																						"ObjectTypeCode",
																						"SchemaName",
																						"ChangeTrackingEnabled"
																					}
																		 );


		/// <summary>
		/// Provide a static container with defined non customizeable non viewable entities
		/// </summary>
		public static List<string> CustomizableButUseLessEntities = new List<string>(new string[]
																				{
                                                                                    #region Simple Entities
                                                                                    "accountbaseduomschedule",
																					"article",
																					"articletemplate",																					
																					"aspnetrole",
																					"aspnetrolerole",																					
																					"asyncoperation",
																					"businessunitmap",
																					"businessunitnewsarticle",																																										
																					"campaignactivity",
																					"campaignresponse",
																					"constraintbasedgroup",
																					"contactbaseduomschedule",
																					"externalparty",
																					"externalpartyitem",
																					"feedback",
																					"feedbackrule",
																					"fixedmonthlyfiscalcalendar",
																					"goal",
																					"goalrollupquery",
																					"indexstatus",
																					"invoicedetail",
																					"kbarticletemplate",	
																					"leadaddress",
                                                                                    #endregion      
                                                                                    #region Simple Entities
                                                                                    "msfp_alert",
																					"msfp_alertrule",
																					"msfp_alerttask",
																					"msfp_alerttemplate",																					
																					"msfp_surveyremindersettings",
																					"multientitysearchentities",																					
																					"notification",
																					"opportunityclose",
																					"opportunityproduct",																					
																					"organizationstatistic",
																					"partnerapplication",																																										
																					"partnerlead",
																					"partnerleadquote",
																					"quarterlyfiscalcalendar",
																					"quotedetail",
																					"relationshiprole",
																					"relationshiprolemap",
																					"reportfolder",																					
																					"salesliteraturearticle",
																					"salesorderdetail",
																					"searchcustomization",
                                                                                    #endregion      
                                                                                    #region simple entities
                                                                                    "searchentitystat",
																					"semiannualfiscalcalendar",
																					"socialactivity",
																					"socialprofile",																					
																					"sync_excludedrecords",
																					"synchronizationlog",																					
																					"systemformbase",
																					"systemuser",
																					"systemuserprofiles",																					
																					"tabletpermission",
																					"tabletpermissionscope",																																										
																					"templatearticle",
																					"templatebase",
																					"templatepagebase",
																					"uomschedulebase",
																					"usermachine",
																					"userform",
																					"webpagelog",	
                                                                                    #endregion                                                              
																				}
																		 );


		/// <summary>
		/// Names of the entities excluded by default
		/// </summary>
		private static string[] DefaultExcludedEntityNames = new string[]
																					{
                                                                                        // Stock entities																					
																						"accountbaseduomschedule",
																						"article",
																						"articletemplate",																					
																						"aspnetrole",
																						"aspnetrolerole",																					
																						"asyncoperation",
																						"businessunitmap",
																						"businessunitnewsarticle",
																						"campaignactivity",
																						"campaignresponse",
																						"constraintbasedgroup",
																						"contactbaseduomschedule",
																						"externalparty",
																						"externalpartyitem",
																						"feedback",
																						"feedbackrule",																					
																						"fixedmonthlyfiscalcalendar",
																						"goal",
																						"goalrollupquery",																					
																						"indexstatus",
																						"invoicedetail",																					
																						"kbarticletemplate",																					
																						"leadaddress",
																						"msfp_alert",
																						"msfp_alertrule",
																						"msfp_alerttask",
																						"msfp_alerttemplate",																					
																						"msfp_surveyremindersettings",
																						"multientitysearchentities",																					
																						"notification",																						
																						"opportunityclose",
																						"opportunityproduct",																					
																						"organizationstatistic",
																						"partnerapplication",
																						"partnerlead",
																						"partnerleadquote",
																						"quarterlyfiscalcalendar",
																						"quotedetail",
																						"relationshiprole",																						
																						"relationshiprolemap",
																						"reportfolder",																					
																						"salesliteraturearticle",
																						"salesorderdetail",																					
																						"searchcustomization",																					
																						"searchentitystat",																					
																						"semiannualfiscalcalendar",																					
																						"socialactivity",
																						"socialprofile",																					
																						"sync_excludedrecords",																					
																						"synchronizationlog",																																										
																						"systemformbase",																																										
																						"systemuser",
																						"systemuserprofiles",																					
																						"tabletpermission",
																						"tabletpermissionscope",
																						"templatearticle",																						
																						"templatebase",
																						"templatepagebase",																						
																						"uomschedulebase",
																						"usermachine",
																						"userform",	
																						"webpagelog",
                                                                                    };


		/// <summary>
		/// Provide a static container with defined excluded entities
		/// </summary>
		protected static List<string> DefaultExcludedEntities = new List<string>(DefaultExcludedEntityNames);

        #endregion

		/*==============================================================================*/
		#region PartSetter
		public Guid InstanceID
		{
			// Returns the Guid generated in the field initializer. Nothing in this class reassigns
			// it, so it tells instances apart for the whole lifetime of an object.
			get { return _instanceID; }
		}
		#endregion
		#region PartSetter
		/// <summary>
		/// Register for the event so we can get notified when an updated of the metadata is required
		/// </summary>
		public event MetaDataCollectionBase.MetadataUpdateRequest OnMetadataRefreshRequired // Delegate object
		{
			// Lock-free subscribe. The loop reads the current delegate, builds a combined one and
			// publishes it only if the field still holds the value it read. CompareExchange
			// returns the value it found, so on a race the loop retries with the newer value and
			// no concurrent subscription is lost.
			add { MetadataUpdateRequest _oldHandler;
				MetadataUpdateRequest _newHandler;
				do {
					_oldHandler = _askServerForMetadataRefresh;
					_newHandler = (MetadataUpdateRequest)Delegate.Combine(_oldHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref _askServerForMetadataRefresh, _newHandler, _oldHandler) != _oldHandler);

			}
			// Uses the same compare-and-swap retry as add. Delegate.Remove drops the last matching
			// occurrence of the handler, and removing a handler that was never added leaves the
			// field unchanged.
			remove { MetadataUpdateRequest _oldHandler;
				MetadataUpdateRequest _newHandler;
				MetadataUpdateRequest _removedHandler = value;
				do {
					_oldHandler = _askServerForMetadataRefresh;
					_newHandler = (MetadataUpdateRequest)Delegate.Remove(_oldHandler, _removedHandler);
				}
				while (System.Threading.Interlocked.CompareExchange(ref _askServerForMetadataRefresh, _newHandler, _oldHandler) != _oldHandler);

			}
		}
		#endregion
		#region PartSetter
		/// <summary>
		/// Accesor to the metadata timestamp
		/// </summary>
		public string MetaDataTimeStamp
		{
			get { return _metaDataTimeStamp; }
			protected set { _metaDataTimeStamp = value; }
		}
		#endregion

		/*==============================================================================*/
		/// <summary>
		/// Called to update the internal connection
		/// </summary>
		/// <param name="inNewConnection">active connection to be used to talk to server</param>
		public void UpdateConnectionAbstractor(IOrganizationService inNewConnection)
		{
			// Wraps the new service but reuses the product of the current wrapper. That means
			// crmConnection must already be set, which both constructors do, before this is
			// called.
			crmConnection = new ConnectionAbstractor(inNewConnection, crmConnection.Product);
		}

		/*==============================================================================*/
		#region SystemAddition

		/// <summary>
		/// Reset the default exclude list
		/// </summary>
		public static void ResetExcludedEntities()
		{
			// Assigns a new copy of the built-in names, which undoes any earlier Add, Remove or
			// Clear. The source array is never changed, so a reset always restores the same list.
			DefaultExcludedEntities = new List<string>(DefaultExcludedEntityNames);
		}


		/// <summary>
		/// Query the exclude list regarding a certain entity
		/// Names have to be given in lower case
		/// </summary>
		/// <param name="inEntityName">The entity to test</param>
		/// <returns>Information wether the supplied entity is in the excluded list</returns>
		public static bool IsEntityExcluded(string inEntityName)
		{
			// List.Contains compares strings exactly, including case, so "goal" is found but
			// "Goal" is not.
			return (DefaultExcludedEntities.Contains(inEntityName));
		}


		/// <summary>
		/// Add exclusion to the exclude list
		/// </summary>
		/// <param name="inEntityNames">What do you want to exclude?</param>
		/// <returns>delta of the exclude list</returns>
		public static int AddToExcludedEntities(IEnumerable<string> inEntityNames)
		{
			// The list is assigned when the type is loaded, so this guard only matters if it has
			// been set to null since then.
			if (DefaultExcludedEntities == null)
			{
                ResetExcludedEntities();
			}

			int _before = DefaultExcludedEntities.Count;
			// Union keeps the existing order, appends names not yet present and drops repeats, so
			// the delta counts only new names. Example: with N names already including "goal",
			// adding {"goal","account","account"} yields N+1 names and returns 1. A new list
			// object replaces the old one rather than editing it.
			DefaultExcludedEntities = new List<string>(DefaultExcludedEntities.Union(inEntityNames));
			return DefaultExcludedEntities.Count - _before;
		}


		/// <summary>
		/// Remove exclusions to the exclude list
		/// </summary>
		/// <param name="inEntityNames">What do you want to exclude?</param>
		/// <returns>delta of the exclude list</returns>
		public static int RemoveFromExcludedEntities(IEnumerable<string> inEntityNames)
		{
			if (DefaultExcludedEntities == null)
			{
                ResetExcludedEntities();
			}

			int _before = DefaultExcludedEntities.Count;

			// Unlike AddToExcludedEntities, this edits the shared list in place. List.Remove
			// deletes one occurrence per call and ignores absent names, so the result is zero or
			// negative. Example: removing {"goal","unknown"} returns -1.
			foreach (string _entityName in inEntityNames)
			{
				DefaultExcludedEntities.Remove(_entityName);
			}
			return DefaultExcludedEntities.Count - _before;
		}


		public static bool ClearExcludedEntitiesList()
		{
			bool Success = false;
			try
			{
				// Empties the shared list in place, so IsEntityExcluded returns false for every
				// name until ResetExcludedEntities or AddToExcludedEntities fills it again. Any
				// exception, for example from a null list, is swallowed and reported as false.
				DefaultExcludedEntities.Clear();
				Success = true;
            }
			catch { }
			return Success;
		}

		#endregion

		/*==============================================================================*/
		/// <summary>
		/// Used to dump information about self to a string
		/// </summary>
		/// <returns>Information string</returns>
		public override string ToString()
		{
			// Builds a tab-indented, multi-line text. The entity count comes from the name-keyed
			// map, and the load status and ID source are added only when the instance is a
			// MetaDataCollectionRU12.
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("\tDumpping information about object: " + this.GetType().FullName);
			if (byEntityNames != null)
			{
				sb.AppendLine("\tNumber of entities: " + byEntityNames.Count + "\n");
			}
			else
			{
				sb.AppendLine("\tNumber of entities: metadata is null\n");
			}
			if (this is MetaDataCollectionRU12)
			{
				sb.AppendLine("\tEntity load status: " + (this as MetaDataCollectionRU12).EntityLoadStatus);
				sb.AppendLine("\tID source: " + (this as MetaDataCollectionRU12).IdSource);
			}
			return sb.ToString();
		}


		/// <summary>
		/// This method should be up called from the external event listener
		/// </summary>
		/// <param name="inMetaData">Updated or newly created object</param>
		public virtual void HandleEntityUpdatedEvent(MetadataWrapper inMetaData)
		{
		}


		/// <summary>
		/// This method should be up called from the external event listener
		/// </summary>
		/// <param name="inMetaData">Deleted object</param>
		public virtual void HandleEntityDeletedEvent(MetadataWrapper inMetaData)
		{
		}


		/// <summary>
		/// Internal method to let all subscribers know about the fact that the metadata are requested to be refreshed
		/// </summary>
		/// <returns>Registration succeessful</returns>
		public bool RaiseMetadataRefreshRequired()
		{
			// Returns whatever the invoked delegate returns, which with several subscribers is the
			// last one's result. False means either that nobody subscribed or that the last
			// handler returned false.
			if (_askServerForMetadataRefresh != null)
			{
				return _askServerForMetadataRefresh();
			}
			return false;
		}

		#region Methods for fast metadata version retrieval

		/// <summary>
		/// Read out the metadata version/timestamp information from CRM
		/// </summary>        
		[MethodName("ReadCrmMetaDataTimeStamp")]
		protected static string ReadCrmMetaDataTimeStamp(ConnectionAbstractor inCrmConnenction)
		{
			// This tracing pattern repeats in every server-calling method below. A member debugger
			// is started only while debugging is active, it receives messages along the way, and
			// it is stopped in finally with the text collected in _debugerReturnValue.
			IDebugger _memberDbg = null;
			if (Debugger.DebuggingIsActive)
			{
				_memberDbg = Debugger.UserDebugger.StartMemberDebugging("ReadCrmMetaDataTimeStamp", null);
			}

			string _debugerReturnValue = string.Empty;
			string resultValue = null;

			try
			{
				// The static mutex serialises cache and timestamp work across all instances. A C#
				// lock is re-entrant for the thread that holds it, so MetaDataReadRequired can
				// call this method while it already owns the mutex.
				lock (mutex)
				{
					if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.Information("Enter LOCK");
					RetrieveTimestampRequest Request = new RetrieveTimestampRequest();
					if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.Information("Sending RetrieveTimestampRequest");
					// One RetrieveTimestampRequest yields the server's metadata timestamp string.
					// It is returned unchanged, and callers here only test it for equality.
					var Response = (RetrieveTimestampResponse)inCrmConnenction.Execute(Request);
					string timestamp = Response.Timestamp;
					if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.Information("Got RetrieveTimestampResponse: " + timestamp);
					resultValue = timestamp;
				}

				if (Debugger.DebuggingIsActive && _memberDbg != null)
				{
					if (resultValue != null)
						_debugerReturnValue = "Return Value= [" + resultValue.ToString();
					else
						_debugerReturnValue = "Return Value= [null]";
				}
				return resultValue;
			}
			catch (Exception _exc)
			{
				if (Debugger.DebuggingIsActive && _memberDbg != null)
				{
					_memberDbg.Error(_exc);
					// Walks the whole InnerException chain so that every nested cause is logged,
					// not only the outermost one.
					for (Exception inner = _exc.InnerException; inner
													   != null; inner = inner.InnerException)
					{
						_memberDbg.InnerError(inner);
					}
					_memberDbg.LastException = _exc;
				}

				// Debugger.ThrowOnException selects the failure mode: either rethrow to the caller
				// or swallow the error and return null. MetaDataReadRequired treats that null like
				// any other value, so it never equals a disk timestamp.
				if (Debugger.ThrowOnException)
				{
					throw _exc;
				}
				else
				{
					if (Debugger.DebuggingIsActive && _memberDbg != null)
					{
						if (resultValue != null)
							_debugerReturnValue = "Return Value after exception= [";
						else
							_debugerReturnValue = "Return Value= [null] after exception";
					}
					return null;
				}
			}
			finally
			{
				if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.StopMemberDebugging(_debugerReturnValue);
			}
		}


		/// <summary>
		/// Read out the unavailable entities from CRM
		/// </summary>        
		[MethodName("ReadUnavailableEntitiesTimeStamp")]
		protected static string ReadUnavailableEntitiesTimeStamp(ConnectionAbstractor inCrmConnenction)
		{
			IDebugger _memberDbg = null;
			if (Debugger.DebuggingIsActive)
			{
				_memberDbg = Debugger.UserDebugger.StartMemberDebugging("ReadUnavailableEntitiesTimeStamp", null);
			}

			string _debugerReturnValue = string.Empty;
			string resultValue = null;
			try
			{
				lock (mutex)
				{
					if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.Information("Enter LOCK");
					// Queries settings records joined on RELATION_KEY to settings key records. The
					// link requires the key's setting field to equal the name of the
					// eProduct.DocumentsCorePack enum member, and the main criteria require the
					// same-named field to read "Unavailable Entities". Only the value column is
					// fetched.
					QueryExpression query = new QueryExpression(SettingsEntity.ENTITY_LOGICAL_NAME);
					query.AddLink(SettingsKey.ENTITY_LOGICAL_NAME, SettingsEntity.RELATION_KEY, SettingsEntity.RELATION_KEY).LinkCriteria.AddCondition(SettingsKey.FIELD_SETTING, ConditionOperator.Equal, eProduct.DocumentsCorePack.ToString());
					query.Criteria.AddCondition(SettingsKey.FIELD_SETTING, ConditionOperator.Equal, "Unavailable Entities");

					query.ColumnSet = new ColumnSet(new string[] { SettingsKey.FIELD_VALUE });

					EntityCollection settingsEntities = inCrmConnenction.RetrieveMultiple(query);

					// Takes the first returned row. With no rows, or no value field on that row,
					// the result stays null, just as it does after a swallowed error.
					if (settingsEntities.Entities.Count > 0 && settingsEntities.Entities[0].Contains(SettingsKey.FIELD_VALUE))
					{
						resultValue = (settingsEntities.Entities[0][SettingsKey.FIELD_VALUE]).ToString();
					}
				}

				if (Debugger.DebuggingIsActive && _memberDbg != null)
				{
					if (resultValue != null)
						_debugerReturnValue = "Return Value= [" + resultValue.ToString();
					else
						_debugerReturnValue = "Return Value= [null]";
				}
				return resultValue;
			}
			catch (Exception _exc)
			{
				if (Debugger.DebuggingIsActive && _memberDbg != null)
				{
					_memberDbg.Error(_exc);
					for (Exception inner = _exc.InnerException; inner
													   != null; inner = inner.InnerException)
					{
						_memberDbg.InnerError(inner);
					}
					_memberDbg.LastException = _exc;
				}

				if (Debugger.ThrowOnException)
				{
					throw _exc;
				}
				else
				{
					if (Debugger.DebuggingIsActive && _memberDbg != null)
					{
						if (resultValue != null)
							_debugerReturnValue = "Return Value after exception= [";
						else
							_debugerReturnValue = "Return Value= [null] after exception";
					}

					return null;
				}
			}
			finally
			{
				if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.StopMemberDebugging(_debugerReturnValue);
			}
		}


		/// <summary>
		/// Returns the live dictionary, not a copy, so anything changed through it also shows in
		/// the indexers and the list properties.
		/// </summary>
		internal SortedDictionary<string, EntityMetadata> ByEntityNames
		{
			get
			{
				return byEntityNames;
			}
		}

		/// <summary>
		/// Also the live dictionary. The int indexer and GetEntityNameByTypeCode read from it.
		/// </summary>
		internal Dictionary<int, EntityMetadata> ByEntityTypeCode
		{
			get
			{
				return byEntityTypeCode;
			}
		}

		#endregion


		/// <summary>
		/// Two lookups over the cached entities, one keyed by name and one by object type code,
		/// plus a second pair for the customizable subset that CustomizeableEntities and
		/// GetCustomizeableEntity read. This class only reads all four maps.
		/// </summary>
		protected SortedDictionary<string, EntityMetadata> byEntityNames = new SortedDictionary<string, EntityMetadata>();
		protected Dictionary<int, EntityMetadata> byEntityTypeCode = new Dictionary<int, EntityMetadata>();
		protected SortedDictionary<string, EntityMetadata> byEntityNamesCustomizeable = new SortedDictionary<string, EntityMetadata>();
		protected Dictionary<int, EntityMetadata> byEntityTypeCodeCustomizeable = new Dictionary<int, EntityMetadata>();

		/*==============================================================================*/
		public abstract void SaveToCrmCache();

		public abstract void RefreshMetaData(bool inTryRetrieveFromSettingsCache);

		public abstract void Verify();

		/// <summary>
		/// defaultFilter is EntityFilters.All whenever a caller leaves it out.
		/// </summary>
		public abstract void PostLoadDetails(string inEntityName, EntityFilters defaultFilter = EntityFilters.All);

		/// <summary>
		/// Returns null rather than throwing for an unknown type code. GetEntityNameByTypeCode and
		/// the Get... helpers below depend on that null.
		/// </summary>
		public virtual EntityMetadata this[int inEntityTypeCode]
		{
			get
			{
				if (ByEntityTypeCode.ContainsKey(inEntityTypeCode))
				{
					return ByEntityTypeCode[inEntityTypeCode];
				}
				else
				{
					return null;
				}
			}
		}


		/// <summary>
		/// Lookup uses the exact key. GetRelations lowercases its argument before calling this
		/// indexer, so it only finds entries stored under lowercase keys.
		/// </summary>
		public virtual EntityMetadata this[string inEntitySchemaName]
		{
			get
			{
				if (ByEntityNames.ContainsKey(inEntitySchemaName))
				{
					return ByEntityNames[inEntitySchemaName];
				}
				else
				{
					return null;
				}
			}
		}


		public virtual List<EntityMetadata> Entities
		{
			get
			{
				// Each read copies the values into a new list and sorts it by the current
				// SortOrder. The list is new, but the EntityMetadata objects inside it are the
				// cached ones, so editing them changes the cache.
				List<EntityMetadata> _allMetadata = new List<EntityMetadata>(byEntityNames.Values);
				_allMetadata.Sort(new EntityMetaDataComparer(SortOrder));
				return _allMetadata;
			}
		}


		public virtual List<EntityMetadata> CustomizeableEntities
		{
			get
			{
				// Same copy-and-sort as Entities, but over the customizable name map only.
				List<EntityMetadata> _customizeableMetadata = new List<EntityMetadata>(byEntityNamesCustomizeable.Values);
				_customizeableMetadata.Sort(new EntityMetaDataComparer(SortOrder));
				return _customizeableMetadata;
			}
		}


		/// <summary>
		/// Returns the customizable metadata for a certain entity
		/// </summary>
		/// <param name="inEntityTypeCode">EntityType Code (OTC)</param>
		public virtual EntityMetadata GetCustomizeableEntity(int inEntityTypeCode)
		{
			// Returns null for an unknown code. Only the customizable map is consulted, so an
			// entity that exists only in the full map also gives null.
			if (byEntityTypeCodeCustomizeable.ContainsKey(inEntityTypeCode))
			{
				return this.byEntityTypeCodeCustomizeable[inEntityTypeCode];
			}
			else
			{
				return null;
			}
		}


		/// <summary>
		/// Returns the customizable metadata for a certain entity
		/// </summary>
		/// <param name="inEntitySchemaName">Entity name</param>
		public virtual EntityMetadata GetCustomizeableEntity(string inEntitySchemaName)
		{
			if (byEntityNamesCustomizeable.ContainsKey(inEntitySchemaName))
			{
				return this.byEntityNamesCustomizeable[inEntitySchemaName];
			}
			else
			{
				return null;
			}
		}


		/// <summary>
		/// Scans the name map, not the type-code map, then applies the same sort as Entities.
		/// </summary>
		public virtual List<EntityMetadata> ActivityEntities
		{
			get
			{
				List<EntityMetadata> _entities = new List<EntityMetadata>();
				foreach (EntityMetadata em in byEntityNames.Values)
				{
					// IsActivity is a nullable bool, and null counts as not an activity.
					if (em.IsActivity != null)
					{
						if ((bool)em.IsActivity)
						{
							_entities.Add(em);
						}
					}
				}
				_entities.Sort(new EntityMetaDataComparer(SortOrder));
				return _entities;
			}
		}


		/// <summary>
		/// Returns the entity name to the related entity type code (OTC)
		/// </summary>
		/// <param name="inEntityTypeCode">EntityType Code (OTC)</param>
		/// <returns>Entity Schema Name</returns>
		public string GetEntityNameByTypeCode(int inEntityTypeCode)
		{
			// Returns null both for an unknown type code and for a cached entry whose LogicalName
			// is null.
			EntityMetadata resultMetadata = this[inEntityTypeCode];
			if (resultMetadata != null)
			{
				return resultMetadata.LogicalName;
			}
			return null;

		}


		/// <summary>
		/// Returns the EntityTypeCode (OTC) to the related entity schema name
		/// </summary>
		/// <param name="inEntitySchemaName">Entity Logical Name</param>
		/// <returns>Entity type code (OTC)</returns>
		public int? GetEntityTypeCodeFromName(string inEntitySchemaName)
		{
			// Returns null when the name is unknown and also when a known entity has no
			// ObjectTypeCode.
			EntityMetadata resultMetadata = this[inEntitySchemaName];
			if (resultMetadata != null)
			{
				return resultMetadata.ObjectTypeCode;
			}
			return null;
		}


		public EntityMetaDataComparer.SortOrder SortOrder
		{
			get { return _sortOrder; }
			set { _sortOrder = value; }
		}
		/// <summary>
		/// Set by both constructors to DisplayNameAscending before any list property can be read.
		/// </summary>
		private EntityMetaDataComparer.SortOrder _sortOrder; // Sorting order applied when fetching eg. entities

		/// <summary>
		/// Returns a list of all entities available for line item charts
		/// </summary>
		/// <returns>List of supported entities</returns>
		public List<Microsoft.Xrm.Sdk.Metadata.EntityMetadata> EntitiesForLineItemCount
		{
			get
			{
				EntityMetadata _entityMetadata;
				int? _objectTypeCode;

				List<EntityMetadata> _allMetaData = new List<EntityMetadata>();
				// Walks the already sorted Entities list, so the result keeps that order.
				foreach (EntityMetadata _metadata in this.Entities)
				{
					_entityMetadata = _metadata;

					// Non-customizable entities are skipped unless their ObjectTypeCode is 4200,
					// 4502 or 4503. Example: a non-customizable entity with code 4200 goes on to
					// the next checks, while one with any other code reaches continue.
					if (!_entityMetadata.IsCustomizable.Value)
					{
						_objectTypeCode = _entityMetadata.ObjectTypeCode;
						if (_objectTypeCode.Value != 4200)
						{
							_objectTypeCode = _entityMetadata.ObjectTypeCode;
							if (_objectTypeCode.Value != 4502 && _objectTypeCode.Value != 4503)
							{
								continue;
							}
						}
					}

					// Activities are dropped next, then the five logical names listed below are
					// left out as well.
					if (_entityMetadata.IsActivity != null && _entityMetadata.IsActivity == true)
						continue;
					if (_entityMetadata.LogicalName != "activitypointer" &&
						_entityMetadata.LogicalName != "bulkdeletefailure" &&
						_entityMetadata.LogicalName != "postrolebase" &&
						_entityMetadata.LogicalName != "principalobjectattributeaccess" &&
						_entityMetadata.LogicalName != "processstageparameter")
					{
						// These assignments overwrite labels on the cached EntityMetadata objects
						// themselves. Once this getter has run, Entities and the indexers show the
						// new names too. The sort happened before the relabelling, so these items
						// keep their earlier positions.
						if (_entityMetadata.LogicalName == "contracttemplate")
						{
							_entityMetadata.DisplayCollectionName.UserLocalizedLabel.Label = "Contract Templates";
							_entityMetadata.DisplayName.UserLocalizedLabel.Label = "Contract Templates";
						}
						if (_entityMetadata.LogicalName == "quotetemplate")
						{
							_entityMetadata.DisplayCollectionName.UserLocalizedLabel.Label = "Quote Templates";
							_entityMetadata.DisplayName.UserLocalizedLabel.Label = "Quote Templates";
						}
						if (_entityMetadata.LogicalName == "sharepointdocumentlocation")
						{
							_entityMetadata.DisplayCollectionName.UserLocalizedLabel.Label = "Document Locations";
							_entityMetadata.DisplayName.UserLocalizedLabel.Label = "Document Locations";
						}
						_allMetaData.Add(_entityMetadata);
					}
				}
				return _allMetaData;
			}
		}

		/*==============================================================================*/
		#region PartSetter
		[MethodName("CheckEntityExists")]
		public bool CheckEntityExists(string entityLogicalName)
		{
			IDebugger _memberDbg = null;
			if (Debugger.DebuggingIsActive)
			{
				// CheckEntityExists asks the server directly with an entity-only filter instead of
				// using the cache, so it also finds entities that were never loaded here.
				_memberDbg = Debugger.UserDebugger.StartMemberDebugging("CheckEntityExists", null);
			}

			string _debugerReturnValue = string.Empty;
			bool value = false;
			try
			{
				if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.Information("Checking Entity: [" + entityLogicalName);
				RetrieveEntityRequest request = new RetrieveEntityRequest();
				request.LogicalName = entityLogicalName;
				request.EntityFilters = EntityFilters.Entity;
				// Any failure of the request, such as an unknown name, is swallowed here and
				// leaves value false. The outer catch is therefore only reached by failures
				// outside this inner block.
				try
				{
					if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.Information("Sending RetrieveEntityRequest");
					var resultEntityMetadata = (RetrieveEntityResponse)crmConnection.Execute(request);
					if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.Information("Got RetrieveEntityMetadataResponse (success)");
					if (resultEntityMetadata.EntityMetadata == null)
					{
						value = false;
					}
					else
					{
						value = true;
					}
				}
				catch
				{
				}
				if (Debugger.DebuggingIsActive && _memberDbg != null)
				{
					_debugerReturnValue = "Return Value= [" + value.ToString();
				}

				return value;
			}
			catch (Exception _exc)
			{
				if (Debugger.DebuggingIsActive && _memberDbg != null)
				{
					_memberDbg.Error(_exc);
					for (Exception inner = _exc.InnerException; inner
													   != null; inner = inner.InnerException)
					{
						_memberDbg.InnerError(inner);
					}
					_memberDbg.LastException = _exc;
				}

				if (Debugger.ThrowOnException)
				{
					throw _exc;
				}
				else
				{
					if (Debugger.DebuggingIsActive && _memberDbg != null)
					{
						_debugerReturnValue = "Return Value after exception= [" + false.ToString();
					}
					return false;
				}
			}
			finally
			{
				if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.StopMemberDebugging(_debugerReturnValue);
			}
		}
		#endregion

		#region PartSetter
		[MethodName("CheckAttributeExists")]
		public bool CheckAttributeExists(string inEntityLogicalName, string inAttributeLogicalName)
		{
			IDebugger _memberDbg = null;
			if (Debugger.DebuggingIsActive)
			{
				_memberDbg = Debugger.UserDebugger.StartMemberDebugging("CheckAttributeExists", null);
			}

			string _debugerReturnValue = string.Empty;
			bool value = false;
			try
			{
				if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.Information("Checking Entity: [" + inEntityLogicalName + "] Attribute: [" + inAttributeLogicalName);

				// Unlike CheckEntityExists, this method uses the cached entity and its attributes
				// from AttributesOnDemand. Any exception on this path ends in the outer catch,
				// which either rethrows or returns false.
				EntityMetadata entity = this[inEntityLogicalName];
				var attrs = entity.AttributesOnDemand(this);

				if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.Information("Got RetrieveAttributeMetadataResponse with [" + attrs.Length);
				foreach (Microsoft.Xrm.Sdk.Metadata.AttributeMetadata _atr in attrs)
				{
					if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.Information("Comparing: " + _atr.LogicalName.ToLower() + " <=> " + inAttributeLogicalName.ToLower());
					// Both sides are lowercased, so "AccountId" matches "accountid". The loop
					// stops at the first match.
					if (_atr.LogicalName.ToLower() == inAttributeLogicalName.ToLower())
					{
						value = true;
						break;
					}
				}

				if (Debugger.DebuggingIsActive && _memberDbg != null)
				{
					_debugerReturnValue = "Return Value= [" + value.ToString();
				}
				return value;
			}
			catch (Exception _exc)
			{
				if (Debugger.DebuggingIsActive && _memberDbg != null)
				{
					_memberDbg.Error(_exc);
					for (Exception inner = _exc.InnerException; inner
													   != null; inner = inner.InnerException)
					{
						_memberDbg.InnerError(inner);
					}
					_memberDbg.LastException = _exc;
				}

				if (Debugger.ThrowOnException)
				{
					throw _exc;
				}
				else
				{
					if (Debugger.DebuggingIsActive && _memberDbg != null)
					{
						_debugerReturnValue = "Return Value after exception= [" + false.ToString();
					}

					return false;
				}
			}
			finally
			{
				if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.StopMemberDebugging(_debugerReturnValue);
			}
		}
		#endregion

		#region PartSetter
		[MethodName("CheckRelationExists")]
		public bool CheckRelationExists(string relationSchemaName)
		{
			IDebugger _memberDbg = null;
			if (Debugger.DebuggingIsActive)
			{
				_memberDbg = Debugger.UserDebugger.StartMemberDebugging("CheckRelationExists", null);
			}

			string _debugerReturnValue = string.Empty;
			bool value = false;
			try
			{
				if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.Information("Checking Relation: [" + relationSchemaName);

				// Asks the server by relationship schema name. As in CheckEntityExists, a failed
				// request is swallowed and gives false.
				RetrieveRelationshipRequest request = new RetrieveRelationshipRequest();
				request.Name = relationSchemaName;
				try
				{
					if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.Information("Sending RetrieveRelationshipRequest");
					var resultEntityMetadata = (RetrieveRelationshipResponse)crmConnection.Execute(request);
					if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.Information("Got RetrieveRelationshipResponse (success)");
					if (resultEntityMetadata.RelationshipMetadata == null)
					{
						value = false;
					}
					else
					{
						value = true;
					}
				}
				catch
				{
				}

				if (Debugger.DebuggingIsActive && _memberDbg != null)
				{
					_debugerReturnValue = "Return Value= [" + value.ToString();
				}
				return value;
			}
			catch (Exception _exc)
			{
				if (Debugger.DebuggingIsActive && _memberDbg != null)
				{
					_memberDbg.Error(_exc);
					for (Exception inner = _exc.InnerException; inner
													   != null; inner = inner.InnerException)
					{
						_memberDbg.InnerError(inner);
					}
					_memberDbg.LastException = _exc;
				}

				if (Debugger.ThrowOnException)
				{
					throw _exc;
				}
				else
				{
					if (Debugger.DebuggingIsActive && _memberDbg != null)
					{
						_debugerReturnValue = "Return Value after exception= [" + false.ToString();
					}

					return false;
				}
			}
			finally
			{
				if (Debugger.DebuggingIsActive && _memberDbg != null) _memberDbg.StopMemberDebugging(_debugerReturnValue);
			}
		}
		#endregion


		/*==============================================================================*/
		public List<RelationshipMetadataBase> GetRelations(string inFromEntity, string inToEntity)
		{
			// The source name is lowercased before the lookup. If the cached entry has no
			// attributes yet, AttributesOnDemand is called and the entity is looked up again, so
			// the loops below use whatever the indexer holds after that call.
			EntityMetadata _entity = this[inFromEntity.ToLower()];
			if (_entity != null && _entity.Attributes == null)
			{
				_entity.AttributesOnDemand(this);
				_entity = this[inFromEntity.ToLower()];
			}
			List<RelationshipMetadataBase> _relations = new List<RelationshipMetadataBase>();

			// An unknown source entity gives an empty list, never null.
			if (_entity != null)
			{
				// For many-to-many relationships only Entity2LogicalName is compared with the
				// target, ignoring case.
				foreach (ManyToManyRelationshipMetadata manyManyRelation in _entity.ManyToManyRelationships)
				{
					if (manyManyRelation.Entity2LogicalName.ToLower() == inToEntity.ToLower())
					{
						_relations.Add(manyManyRelation);
					}
				}
				foreach (OneToManyRelationshipMetadata oneToManyRelation in _entity.OneToManyRelationships)
				{
					// For one-to-many, the target entity is matched as the referencing side.
					if (oneToManyRelation.ReferencingEntity.ToLower() == inToEntity.ToLower())
					{
						_relations.Add(oneToManyRelation);
					}
				}

				// For many-to-one, the target entity is matched as the referenced side.
				// Relationships from all three collections are concatenated in this order.
				foreach (OneToManyRelationshipMetadata ManyToOne in _entity.ManyToOneRelationships)
				{
					if (ManyToOne.ReferencedEntity.ToLower() == inToEntity.ToLower())
					{
						_relations.Add(ManyToOne);
					}
				}
			}

			// Results are ordered many-to-many first, then one-to-many, then many-to-one, and a
			// relationship can appear once per collection it belongs to.
			return _relations;
		}


		/// <summary>
		/// Retrieves the entity name for an entity type code from the URL list
		/// </summary>
		/// <param name="inEntityObjectTypeCode">Entity Type code (OTC)</param>
		public string GetEntityNameFromUrlList(int inEntityObjectTypeCode)
		{
			// Searches the child nodes of the shared URL list XML for a node whose objectTypeCode
			// attribute equals the code as decimal text. It returns that node's element name, or
			// null when no node matches.
			System.Xml.XmlNode _entityNode = Helper.XmlHelper.FindNodeByAttribute("objectTypeCode", inEntityObjectTypeCode.ToString(), MetaDataManager.Instance.UrlList.ChildNodes, true);
			if (_entityNode == null)
			{
				return null;
			}
			else
			{
				return _entityNode.Name;
			}
		}


		public string GetRelativeEntityOpenUrlFromUrlList2011(string inEntitySchemaName)
		{
			// Both overloads hand the name, and optionally the record id, straight to the
			// MetaDataManager singleton without using this instance's cache.
			return MetaDataManager.Instance.GetRelativeEntityOpenUrlFromUrlListOnly2011(inEntitySchemaName);
		}


		public string GetRelativeEntityOpenUrlFromUrlList2011(string inEntitySchemaName, Guid id)
		{
			return MetaDataManager.Instance.GetRelativeEntityOpenUrlFromUrlListOnly2011(inEntitySchemaName, id);
		}


		public string GetRelativeEntityOpenUrlFromUrlList2011ContentPage(string inEntitySchemaName, Guid id)
		{
			// The ObjectTypeCode
			int? _objectTypeCode = this[inEntitySchemaName].ObjectTypeCode;

			// Precondition: the entity must be in the cache and must have an ObjectTypeCode.
			// Otherwise the indexer's null or the empty nullable fails before the manager is
			// called.
			return MetaDataManager.Instance.GetRelativeEntityOpenUrlFromUrlListOnly2011ContentPage(_objectTypeCode.Value, id);
		}



		#region MetaData Methods for fast metadata version retrieval

		/// <summary>
		/// Retrieve the time stamp of metadata file on disk
		/// </summary>
		public static bool GetDiskCacheMetaDataTimeStamp(string inLocalCacheFolder, bool inEntitiesOnly, out string currentMetaDataTS)
		{
			// The out value is empty until a file has been read, and it stays empty whenever the
			// method returns false.
			string activeTimeStampFile = metadataTimeStampFileNameFull;
			if (inEntitiesOnly)
			{
				activeTimeStampFile = metadataTimeStampFileNameSmall;
			}
			currentMetaDataTS = string.Empty;
			try
			{
				// Returns true only when the file exists and was read to the end. A missing file
				// or any read error gives false. The text is used exactly as stored, with no
				// trimming, so it must match the server string character for character.
				if (File.Exists(Path.Combine(inLocalCacheFolder, activeTimeStampFile)))
				{

					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Trying to retrieve folder");
					StreamReader sr = File.OpenText(Path.Combine(inLocalCacheFolder, activeTimeStampFile));
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Succesfully retrieved folder");
					string dataFromFile = sr.ReadToEnd();
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("File contents");
					sr.Close();
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Time Stamp on Disk is [" + dataFromFile);
					currentMetaDataTS = dataFromFile;
					return true;
				}
			}
			catch { }
			return false;
		}


		/// <summary>
		/// Retrieve the time stamp of file unavailable entities file on disk
		/// </summary>
		/// <param name="inLocalCacheFolder"></param>
		/// <returns>The time stamp of the Metafiles entities or null on error</returns>
		public static string GetUnavailableEntitiesTimeStampFromDisk(string inLocalCacheFolder)
		{
			// Same read pattern as GetDiskCacheMetaDataTimeStamp, but a missing file or an error
			// is reported as null instead of through a flag.
			string activeTimeStampFile = unavailableEntititesTimeStamp;
			try
			{
				if (File.Exists(Path.Combine(inLocalCacheFolder, activeTimeStampFile)))
				{

					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Trying to retrieve folder");
					StreamReader sr = File.OpenText(Path.Combine(inLocalCacheFolder, activeTimeStampFile));
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Succesfully retrieved folder");
					string dataFromFile = sr.ReadToEnd();
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("File contents");
					sr.Close();
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Time Stamp on Disk is [" + dataFromFile);
					return dataFromFile;
				}
			}
			catch { }
			return null;
		}


		public static bool GetDiffMetaDataTimeStamp(string inLocalCacheFolder, bool inEntitiesOnly, out string currentMetaDataTS)
		{
			// Reads the diff file for the chosen variant. The rules for false and for the empty
			// out value are the same as in GetDiskCacheMetaDataTimeStamp.
			string activeTimeStampFile = metadataTimeStampDiffFull;
			if (inEntitiesOnly)
			{
				activeTimeStampFile = metadataTimeStampDiffSmall;
			}
			currentMetaDataTS = string.Empty;
			try
			{
				if (File.Exists(Path.Combine(inLocalCacheFolder, activeTimeStampFile)))
				{

					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Trying to retrieve folder");
					StreamReader sr = File.OpenText(Path.Combine(inLocalCacheFolder, activeTimeStampFile));
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Succesfully retrieved folder");
					string dataFromFile = sr.ReadToEnd();
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("File contents");
					sr.Close();
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Time Stamp on Disk is [" + dataFromFile);
					currentMetaDataTS = dataFromFile;
					return true;
				}
			}
			catch { }
			return false;
		}


		public static bool SetDiffMetaDataTimeStamp(string inLocalCacheFolder, bool inEntitiesOnly, string currentMetaDataTS)
		{
			string activeTimeStampFile = metadataTimeStampDiffFull;
			if (inEntitiesOnly)
			{
				activeTimeStampFile = metadataTimeStampDiffSmall;
			}
			// Writes through WriteMetaDataTimeStamp and passes its result on to the caller.
			bool value = WriteMetaDataTimeStamp(inLocalCacheFolder, activeTimeStampFile, currentMetaDataTS);
			if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Time Stamp on Disk is SET");
			return value;
		}


		public static bool WriteMetaDataTimeStamp(string inLocalCacheFolder, string inFileName, string currentMetaDataTS)
		{
			try
			{
				FileStream timeStampStream;
				// FileMode.Create truncates an existing file, so no text from the old value
				// remains. The folder is not created here, so a missing folder makes this return
				// false, as does any other exception.
				timeStampStream = File.Open(Path.Combine(inLocalCacheFolder, inFileName), FileMode.Create, FileAccess.ReadWrite);
				timeStampStream.Write(System.Text.Encoding.UTF8.GetBytes(currentMetaDataTS), 0, currentMetaDataTS.Length);
				timeStampStream.Close();
				return true;
			}
			catch { }
			return false;
		}


		public static bool MetaDataReadRequired(string inLocalCacheFolder, ConnectionAbstractor inCrmConnenction, bool inEntitiesOnly, out string currentMetaDataTS)
		{
			string crmMetaDataTimyStamp;
			bool metaDataSame;
			// The mutex is held across both reads, so no cache writer that locks can replace the
			// disk timestamp between the server read and the comparison.
			lock (mutex)
			{
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Enter Metadata Version Mutex: " + inLocalCacheFolder);
				crmMetaDataTimyStamp = ReadCrmMetaDataTimeStamp(inCrmConnenction);
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Time Stamp on Crm [" + crmMetaDataTimyStamp);
				// The out parameter gets the server value even when no reload is needed, so the
				// caller can store it with freshly loaded data.
				currentMetaDataTS = crmMetaDataTimyStamp;

				string diskMetaDataTimyStamp = string.Empty;
				if (GetDiskCacheMetaDataTimeStamp(inLocalCacheFolder, inEntitiesOnly, out diskMetaDataTimyStamp))
				{
					// Plain string equality decides the result. Example: disk "A" and server "A"
					// give false. Disk "A" with server "B", or no timestamp file at all, give
					// true.
					metaDataSame = diskMetaDataTimyStamp == crmMetaDataTimyStamp;
				}
				else
				{
					metaDataSame = false;
				}
			}
			return !metaDataSame;
		}


		public static void WriteMetaDataToDisk(string inLocalCacheFolder, string currentTS, List<EntityMetadata> inItems, bool inEntitiesOnly)
		{
			lock (mutex)
			{
				string metaDataFileNameNew;
				string metaDataTimeStampFileNameNew;
				if (inEntitiesOnly)
				{
					metaDataFileNameNew = metadataFileNameSmall;
					metaDataTimeStampFileNameNew = metadataTimeStampFileNameSmall;
				}
				else
				{
					metaDataFileNameNew = metadataFileNameFull;
					metaDataTimeStampFileNameNew = metadataTimeStampFileNameFull;
				}

				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Trying to save items to lokal cache folder: " + inLocalCacheFolder);
				// Serialises the whole list as an EntityMetadata[] with DataContractSerializer.
				// GetEnitityCache and GetEntityCacheInSetting deserialise the same type. The
				// folder is created first if it is missing.
				DataContractSerializer dcs = new DataContractSerializer(typeof(EntityMetadata[]));
				Directory.CreateDirectory(inLocalCacheFolder);
				Stream entityCache;
				// The data file is overwritten first, and its timestamp file is written only after
				// the data stream has been closed. An exception while writing the data leaves this
				// method before the timestamp is touched.
				entityCache = File.Open(Path.Combine(inLocalCacheFolder, metaDataFileNameNew), FileMode.Create, FileAccess.ReadWrite);
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Created FileSream");
				dcs.WriteObject(entityCache, inItems.ToArray());
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Written contents to DataContract");
				entityCache.Close();
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Closed Stream");
				// Save Version in Timestamp file
				WriteMetaDataTimeStamp(inLocalCacheFolder, metaDataTimeStampFileNameNew, currentTS);
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Contents written");
			}
		}


		public static void WriteMetaDataTimeStamp(string inLocalCacheFolder, string currentTS, bool inEntitiesOnly)
		{
			lock (mutex)
			{
				// Writes only the timestamp file, with no data. The bool returned by the inner
				// writer is discarded, so the caller is not told about a failure.
				string metaDataTimeStampFileNameNew = metadataTimeStampFileNameFull;
				if (inEntitiesOnly)
				{
					metaDataTimeStampFileNameNew = metadataTimeStampFileNameSmall;
				}

				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Trying to save items to lokal cache folder: " + inLocalCacheFolder);
				// Save Version in Timestamp file
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("File Stream created");
				WriteMetaDataTimeStamp(inLocalCacheFolder, metaDataTimeStampFileNameNew, currentTS);
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Contents written");
			}
		}


		/// <summary>
		/// Stores the unavailable entities timestamp to disk
		/// </summary>
		/// <param name="inLocalCacheFolder"></param>
		/// <param name="currentTS"></param>
		public static void WriteUnavailableEntitiesTimeStampToDisk(string inLocalCacheFolder, string currentTS)
		{
			string unAvailableTimeStampNew = unavailableEntititesTimeStamp;

			try
			{
				// Failures here are only logged and never reported to the caller.
				FileStream unAvailableTimeStampFile = File.Open(Path.Combine(inLocalCacheFolder, unAvailableTimeStampNew), FileMode.Create, FileAccess.ReadWrite);
				unAvailableTimeStampFile.Write(System.Text.Encoding.UTF8.GetBytes(currentTS), 0, currentTS.Length);
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Contents written");
				unAvailableTimeStampFile.Close();
			}
			catch (System.Exception e)
			{
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("-> Exception: " + e.Message);
			}
			finally
			{
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("<- Write Unavailable Entities");
			}
		}


		internal static void SetEnitityChache(string inLocalCacheFolder, string currentTS, List<EntityMetadata> inItems, ConnectionAbstractor inCrmConnection)
		{
			// Stores the full variant; the five-argument overload handles the entities-only case.
			SetEnitityChache(inLocalCacheFolder, currentTS, inItems, inCrmConnection, false);
		}

		/// <summary>
		/// Stores the metadata on disk and as compressed attachments in the CRM settings
		/// </summary>
		internal static void SetEnitityChache(string inLocalCacheFolder, string currentTS, List<EntityMetadata> inItems, ConnectionAbstractor inCrmConnection, bool inEntitiesOnly)
		{
			lock (mutex)
			{
				// Selects the archive, raw data and timestamp file names for the variant from the
				// same flag.
				string metaDataFileNameCompressed = metadataFileNameFullCompressed;
				if (inEntitiesOnly)
				{
					metaDataFileNameCompressed = metadataFileNameSmallCompressed;
				}
				string metaDataFileNameNew = metadataFileNameFull;
				if (inEntitiesOnly)
				{
					metaDataFileNameNew = metadataFileNameSmall;
				}
				string metaDataTimeStampFileNameNew = metadataTimeStampFileNameFull;
				if (inEntitiesOnly)
				{
					metaDataTimeStampFileNameNew = metadataTimeStampFileNameSmall;
				}

				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Trying to save items to cache folder: " + inLocalCacheFolder);
				DataContractSerializer dcs = new DataContractSerializer(typeof(EntityMetadata[]));
				Directory.CreateDirectory(inLocalCacheFolder);
				// Same serialisation and overwrite as WriteMetaDataToDisk, so both write identical
				// raw files.
				Stream entityCache = File.Open(Path.Combine(inLocalCacheFolder, metaDataFileNameNew), FileMode.Create, FileAccess.ReadWrite);
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Created FileStream");
				dcs.WriteObject(entityCache, inItems.ToArray());
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Written contents to DataContract");
				entityCache.Close();
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Closed Stream");

				// Compress the metadata file
				string zipFileName = Path.Combine(inLocalCacheFolder, metaDataFileNameCompressed);
				ICSharpCode.SharpZipLib.Zip.FastZip fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
				// Any old archive is deleted first, and a failed delete is ignored.
				try { if (File.Exists(zipFileName)) File.Delete(zipFileName); }
				catch { }
				// CreateZip runs with recursion off and uses the raw file name as its filter. The
				// archive is built from the top level of the cache folder right after the .bin
				// file was rewritten.
				fastZip.CreateZip(zipFileName, inLocalCacheFolder, false, metaDataFileNameNew);

				// Save Version in Timestamp file
				FileStream timeStampStream = File.Open(Path.Combine(inLocalCacheFolder, metaDataTimeStampFileNameNew), FileMode.Create, FileAccess.ReadWrite);
				// The local timestamp file is written before any upload. The local cache therefore
				// counts as current even if the upload below fails.
				timeStampStream.Write(System.Text.Encoding.UTF8.GetBytes(currentTS), 0, currentTS.Length);
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Time stamp written");
				timeStampStream.Close();

				// From here on the archive is copied into CRM. Without a settings entity only the
				// local copy is written.
				SettingsEntity _settingsEntity = SettingsEntity.CreateOrRetrieveSettingsEntity(inCrmConnection.Product, inCrmConnection.ManagedConnection);
				if (_settingsEntity != null)
				{
					// The temporary value under the archive name is deleted and then re-created
					// holding currentTS. GetEntityCacheInSetting reads this value as the timestamp
					// of the CRM copy and treats an empty value as "no copy". Chunks are uploaded
					// only when SetTempValue succeeds.
					_settingsEntity.DeleteTempValue(metaDataFileNameCompressed);
					if (_settingsEntity.SetTempValue(metaDataFileNameCompressed, currentTS))
					{
						Stream zipStream = File.Open(zipFileName, FileMode.Open, FileAccess.Read);
						// Base64 turns n bytes into about 4n/3 characters, and 4/3 is less than
						// 1.4, so each encoded chunk stays under the attachment limit. Example: a
						// limit of 5,242,880 gives chunkSize 3,744,914, whose Base64 text is
						// 4,993,220 characters.
						int chunkSize = (int)((decimal)inCrmConnection.GetMaxAttachmentSize() / 1.4m);
						// Example: an 8,000,000-byte archive with chunkSize 3,744,914 gives
						// floor(2.136)+1 = 3 chunks. A 100,000-byte archive gives a single chunk.
						int chunkCount = (int)(Math.Floor((decimal)zipStream.Length / (decimal)chunkSize) + 1.0m);
						for (int chunk = 0; chunk < chunkCount; chunk++)
						{
							// Each chunk reads the remaining bytes, capped at chunkSize. For the
							// 8,000,000-byte example the chunks hold 3,744,914, then 3,744,914,
							// then 510,172 bytes.
							int bytesToRead = (int)zipStream.Length - chunkSize * chunk;
							if (bytesToRead > chunkSize)
							{
								bytesToRead = chunkSize;
							}
							byte[] buffer = new byte[bytesToRead];
							zipStream.Read(buffer, 0, bytesToRead);

							// Store the file chunk as attachment of the temporary settings key
							Entity attachment = new Entity();
							attachment.LogicalName = "annotation";
							attachment.Attributes.Add("isdocument", true);
							// Several chunks get a three-digit suffix, "metadata.zip000",
							// "metadata.zip001" and so on. The reader sorts by file name ascending
							// to rebuild them in this order. A single chunk keeps the bare name.
							if (chunkCount > 1)
							{
								attachment.Attributes.Add("filename", metadataFileNameFullCompressed + chunk.ToString().PadLeft(3, '0'));
							}
							else
							{
								attachment.Attributes.Add("filename", metadataFileNameFullCompressed);
							}
							attachment.Attributes.Add("mimetype", "application/zip");
							attachment.Attributes.Add("documentbody", System.Convert.ToBase64String(buffer));
							// WhoAmI runs once per chunk to set the owner. objectid links the note
							// to the temporary settings key whose id GetEntityCacheInSetting
							// filters on.
							attachment.Attributes.Add("ownerid", new EntityReference("systemuser", inCrmConnection.WhoAmI().UserId));
							attachment.Attributes.Add("objectid", new EntityReference(SettingsKey.ENTITY_LOGICAL_NAME, new Guid(_settingsEntity.GetTemporarySettingsKeyID(metaDataFileNameCompressed))));

							CreateRequest createRequest = new CreateRequest();
							createRequest.Target = attachment;
							try
							{
								if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Uploading metadata file part");
								inCrmConnection.Execute(createRequest);
							}
							catch (System.Exception exc)
							{
								if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("-> Exception: " + exc.Message);
								// Rethrowing stops the upload at the failed chunk. Earlier chunks
								// stay in CRM, and the lock statement releases the mutex.
								throw;
							}
						}
						zipStream.Close();
					}
				}
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Metadata stored in CRM settings");
			}
		}


		internal static EntityMetadata[] GetEnitityCache(string inLocalCacheFolder, bool inEntitiesOnly)
		{
			lock (mutex)
			{
				string metaDataFileNameNew;

				if (inEntitiesOnly)
				{
					metaDataFileNameNew = metadataFileNameSmall;
				}
				else
				{
					metaDataFileNameNew = metadataFileNameFull;
				}

				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Trying to LOAD items from lokal cache folder: " + inLocalCacheFolder);
				EntityMetadata[] metaDataFromCache = null;
				try
				{
					// Any failure while opening or deserialising, including a missing file, gives
					// null rather than an exception.
					Stream entityCache = File.Open(Path.Combine(inLocalCacheFolder, metaDataFileNameNew), FileMode.Open, FileAccess.Read);
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Created FileSream");
					DataContractSerializer dcs = new DataContractSerializer(typeof(EntityMetadata[]));
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Created DC Serializer");
					metaDataFromCache = (EntityMetadata[])dcs.ReadObject(entityCache);
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("READ DataContract");
					entityCache.Close();
					return metaDataFromCache;
				}
				catch
				{
					return null;
				}
			}
		}


		internal static string GetEntityCacheInSetting(ConnectionAbstractor inCrmConnenction, bool inEntitiesOnly)
		{
			string result = null;
			// Timestamp-only overload. The folder is null, which is fine because the call returns
			// before any file access. The CRM timestamp arrives through the out parameter.
			GetEntityCacheInSetting(null, inCrmConnenction, inEntitiesOnly, true, out result);
			return result;
		}

		internal static EntityMetadata[] GetEntityCacheInSetting(string inLocalCacheFolder, ConnectionAbstractor inCrmConnenction, bool inEntitiesOnly)
		{
			string timeStampInSettings = null;
			// Data overload. The CRM timestamp is read but not passed on, and the result is the
			// deserialised array or null.
			return GetEntityCacheInSetting(inLocalCacheFolder, inCrmConnenction, inEntitiesOnly, false, out timeStampInSettings);
		}


		internal static EntityMetadata[] GetEntityCacheInSetting(string inLocalCacheFolder, ConnectionAbstractor inCrmConnenction, bool inEntitiesOnly, bool inJustTimeStamp, out string timeStampInSettings)
		{
			string metaDataFileNameNew;
			string metaDataFileNameNewRaw;
			string metaDataTimeStampFileNameNew;

			// Stays null unless a settings entity is found.
			timeStampInSettings = null;

			if (inEntitiesOnly)
			{
				metaDataFileNameNew = metadataFileNameSmallCompressed;
				metaDataFileNameNewRaw = metadataFileNameSmall;
				metaDataTimeStampFileNameNew = metadataTimeStampFileNameSmall;
			}
			else
			{
				metaDataFileNameNew = metadataFileNameFullCompressed;
				metaDataFileNameNewRaw = metadataFileNameFull;
				metaDataTimeStampFileNameNew = metadataTimeStampFileNameFull;
			}

			lock (mutex)
			{
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Trying to LOAD items from CRM settings");
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Retrieving setting entity");

				SettingsEntity _settingsEntity = SettingsEntity.RetrieveSettingsEntity(inCrmConnenction.Product, eProductType.server, inCrmConnenction.ManagedConnection, false, false);
				if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Retrieved setting entity");

				if (_settingsEntity != null)
				{
					string metaDataFromSettings = _settingsEntity.GetTempValue(metaDataFileNameNew);
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Got data from CRM settings: " + metaDataFromSettings);
					timeStampInSettings = metaDataFromSettings;

					// An empty value means no CRM copy, so the method returns null without
					// touching the disk.
					if (string.IsNullOrEmpty(metaDataFromSettings))
					{
						return null;
					}

					// The timestamp-only path stops here, after the out parameter has been set.
					if(inJustTimeStamp)
						return null;

					// Get entity references
					QueryExpression _query = new QueryExpression("annotation");
					_query.ColumnSet.AddColumn("filename");
					// Finds the document notes on this temporary key whose names start with the
					// archive prefix. The ascending order on filename puts chunk 000 before 001,
					// so appending them in sequence rebuilds the uploaded archive.
					_query.Criteria.AddCondition("filename", ConditionOperator.BeginsWith, metadataFileNameFullCompressed);
					_query.Criteria.AddCondition("isdocument", ConditionOperator.Equal, true);
					_query.Criteria.AddCondition("objectid", ConditionOperator.Equal, _settingsEntity.GetTemporarySettingsKeyID(metaDataFileNameNew));
					
					// Add order to assure correct sort order of file chunks 
					_query.AddOrder("filename", OrderType.Ascending);

					EntityCollection _entityReferences = inCrmConnenction.RetrieveMultiple(_query);

					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Retrieved settings multiple [" + _entityReferences.Entities.Count.ToString());

					if (_entityReferences.Entities.Count > 0)
					{
						if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Found [" + _entityReferences.Entities.Count);

						// Every failure in download, unzip or timestamp writing is swallowed here.
						// The method then still reaches the disk read below and returns whatever
						// raw file is present in the folder.
						try
						{
							string zipFileDownloadFilename = Path.Combine(inLocalCacheFolder, metaDataFileNameNew);

							#region Retrieve attachment

							if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("ZIP local file [" + zipFileDownloadFilename);
							// Any old archive is deleted first so the chunks start on an empty
							// file; a failed delete is ignored.
							try { if (File.Exists(zipFileDownloadFilename)) File.Delete(zipFileDownloadFilename); }
							catch { }

							FileStream _localFile = new FileStream(zipFileDownloadFilename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);

							foreach (Entity _attachmentReferenceEntity in _entityReferences.Entities)
							{
								if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Checking attachment [" + _attachmentReferenceEntity["filename"]);
								// A note whose name does not carry the prefix closes the file and
								// throws. The throw is caught by the surrounding catch, and the
								// method falls through to the disk read.
								if (_attachmentReferenceEntity["filename"].ToString().ToLower().StartsWith(metadataFileNameFullCompressed.ToLower()))
								{
									Entity settingZip = inCrmConnenction.Retrieve("annotation", _attachmentReferenceEntity.Id, new ColumnSet(new string[] { "documentbody" }));
									if(settingZip != null)
									{
										byte[] buffer = System.Convert.FromBase64String(settingZip.Attributes["documentbody"].ToString());

										//Write it to a file in disk.
										_localFile.Write(buffer, 0, buffer.Length);
									}
								}
								else
								{
									_localFile.Close();
									throw new System.ArgumentException("Retrieved file is not not the required one");
								}
							}

							// Rewinds the assembled archive so the zip reader starts at its first
							// byte.
							_localFile.Seek(0, SeekOrigin.Begin);

							#endregion

							#region Uncompress ZIP file

							ICSharpCode.SharpZipLib.Zip.ZipInputStream unZip = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(_localFile);
							ICSharpCode.SharpZipLib.Zip.ZipEntry fileEntry = null;
							while ((fileEntry = unZip.GetNextEntry()) != null)
							{
								// Create a local path if it does not exist
								// The extraction paths we're extracting the contents into
								// base and destination path on disk               
								string baseDirectoryName = inLocalCacheFolder;
								// GetFileName drops any directory part of the entry name. Only the
								// entry whose name equals the raw cache file name, ignoring case,
								// is extracted, and every other entry is skipped.
								string destinationFileName = System.IO.Path.GetFileName(fileEntry.Name);

								// Ensure to create non existing folder using the IO.Directory.CreateDirectory method		        
								if (baseDirectoryName != string.Empty)
									System.IO.Directory.CreateDirectory(baseDirectoryName);

								if (destinationFileName != null && destinationFileName.ToLower() == metaDataFileNameNewRaw.ToLower())
								{
									// Build real filename                
									string filePath = System.IO.Path.Combine(inLocalCacheFolder, metaDataFileNameNewRaw);

									// Extraction using the underlying file system               
									System.IO.FileStream streamWriter = System.IO.File.Create(filePath);
									// Copies the entry in 2048-byte blocks until Read returns 0,
									// which marks the end of that entry.
									int size = 2048;
									byte[] data = new byte[2048];
									while (true)
									{
										size = unZip.Read(data, 0, data.Length);
										if (size > 0)
										{
											streamWriter.Write(data, 0, size);
										}
										else
											break;
									}
									streamWriter.Close();
								}
							}
							unZip.Close();
							_localFile.Close();

							#endregion

							// Write timestamp file

							if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Writing time stamp: ");
							FileStream timeStampStream;
							// The CRM timestamp is written to disk only after extraction has
							// finished. The local cache is then marked as matching the CRM copy,
							// and a later MetaDataReadRequired compares against this value.
							timeStampStream = File.Open(Path.Combine(inLocalCacheFolder, metaDataTimeStampFileNameNew), FileMode.Create, FileAccess.ReadWrite);
							timeStampStream.Write(System.Text.Encoding.UTF8.GetBytes(metaDataFromSettings), 0, metaDataFromSettings.Length);
							if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Contents written: ");
							timeStampStream.Close();
						}
						catch (System.Exception)
						{
						}
					}
				}

				// The timestamp-only path also ends here when no settings entity was found.
				if(inJustTimeStamp)
					return null;

				#region Result

				string localCacheFileName = Path.Combine(inLocalCacheFolder, metaDataFileNameNewRaw);

				// Reads the raw file from the disk cache whether or not a download happened.
				// Deserialisation errors here are not caught and reach the caller, and a missing
				// file gives null.
				if (File.Exists(localCacheFileName))
				{
					Stream entityCache = File.Open(localCacheFileName, FileMode.Open, FileAccess.Read);
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Created FileSream");
					DataContractSerializer dcs = new DataContractSerializer(typeof(EntityMetadata[]));
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Created DC Serializer");
					EntityMetadata[] metaDataFromCache = (EntityMetadata[])dcs.ReadObject(entityCache);
					if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("READ DataContract");
					entityCache.Close();
					return metaDataFromCache;
				}
				return null;

				#endregion
			}
		}
		#endregion
	}
}
