/*
 * Keeps a process-wide registry of CRM connection objects. One of them is the active Instance,
 * which the static factory methods configure and return; isolated instances live outside the
 * registry. Each connection builds its CRM communicator from its InitParameters on first use and
 * caches it. A static cache keyed by online user mail and organization lets instances share
 * communicators. Reset, online and offline events fire when parameters or offline state change.
 * Around that, each connection caches data fetched from CRM (version, languages, user cultures,
 * license info, subscription IDs, app module roles, settings), and ResetConnection clears these
 * together. GetManagedConnectionForConfig runs an interactive setup path of login dialog,
 * organization choice, role and language checks and solution verification. One lock guards the
 * registry and the factories, while the settings cache and the shared communicator cache are read
 * and written without it.
 */
#pragma warning disable S101, S1643, S1450, S1066, S1854, CA1305, S3053, S3427

#region Namespaces

using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.ServiceModel;
using System.Security.Principal;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Crm.Sdk.Messages;
using ALVORIA.CrmDataProvider.InstallFramework;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
using ALVORIA.CrmDataProvider.Plugins;
using System.Collections.Generic;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.WebService;
using ALVORIA.CrmDataProvider.PerfectCoding;
using CrmDataProvider.CRMWebService;
using ALVORIA.CrmDataProvider.Licensing;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.MetaData;
using ALVORIA.CrmDataProvider;
using System.Runtime.ExceptionServices;
using System.Globalization;
using System.Resources;
using ALVORIA.CrmDataProvider.Interfaces;
using ALVORIA.CrmDataProvider.Titan.Settings;
using System.Data;
using System.Web;
using System.Reflection;
using ALVORIA.MSGraphAPI;
using ALVORIA.CrmDataProvider.ADAL.Server2Server;
using ALVORIA.CrmDataProvider.PerfectCoding;
using CrmDataProvider.CRMWebService;

#endregion

namespace ALVORIA.CrmDataProvider
{
	/// <summary>
	/// Marked serializable. The communicator field is excluded with NonSerialized, so a
	/// deserialized copy builds it again on its first CrmCommunicator read when it has parameters.
	/// </summary>
	[Serializable]
	public class ManagedConnection
	{
		/// <summary>
		/// The active connection returned by Instance. ActivateInstance also stores it in
		/// _connectionInstances under its InstanceID.
		/// </summary>
		private static ManagedConnection _connectionInstance;
		/// <summary>
		/// Mirrors the active instance's ID; ActivateInstance keeps the two in step.
		/// </summary>
		private static Guid _activeInstanceID = Guid.Empty;
		/// <summary>
		/// Single monitor guarding the registry, the active instance and the factory methods.
		/// Monitor is reentrant, so Instance can call ActivateInstance while it already holds the
		/// lock.
		/// </summary>
		private static object _connectionLockInstance = new object();
		/// <summary>
		/// Most recent first-chance exception anywhere in the AppDomain. LastError writes it and
		/// RetryOnConnectionError consumes it once.
		/// </summary>
		private static Exception lastError = null;		

		/// <summary>
		/// Registry of activatable connections keyed by InstanceID. Only ActivateInstance adds
		/// entries, so isolated connections are not in it.
		/// </summary>
		private static Dictionary<Guid, ManagedConnection> _connectionInstances = new Dictionary<Guid, ManagedConnection>();

		public static string globalOptions = string.Empty;
		public static string globalSetupAlias = string.Empty;
		public static string DefaultInstallFile = "Eula.txt";

		/// <summary>
		/// Minimum solution version that GetManagedConnectionForConfig passes to the solution
		/// verification before it returns a non-standalone connection.
		/// </summary>
		public static Version RequiredEntityVersion = new Version("0.0.0.0");

		/// <summary>
		/// Communicators shared by every instance, keyed by online user mail followed by
		/// organization name. CrmCommunicator reads and writes it without taking a lock.
		/// </summary>
		private static Dictionary<string, ICrmCommunication> cachedAzureConnecteions = new Dictionary<string, ICrmCommunication>();

		/// <summary>
		/// Runs once per AppDomain. Removing before adding keeps at most one subscription of
		/// LastError to first-chance exceptions, which fire for every thrown exception, including
		/// ones caught later.
		/// </summary>
		static ManagedConnection()
		{
			AppDomain.CurrentDomain.FirstChanceException -= LastError;
			AppDomain.CurrentDomain.FirstChanceException += LastError;
		}

		/// <summary>
		/// Exit code chosen by the config flow: -42 marks a failed or cancelled setup started from
		/// the org browser, where the process is not ended directly.
		/// </summary>
		private int environmentExitCode = 0;
		public int EnvironmentExitCode
		{
			get
			{
				return this.environmentExitCode;
			}
			set
			{
				this.environmentExitCode = value;
			}
		}

		/// <summary>
		/// Reads through Instance, so the first read creates and registers an instance when none is
		/// active yet.
		/// </summary>
		public static System.Guid ActiveInstanceID
		{
			get
			{
				lock (_connectionLockInstance)
				{
					return Instance.InstanceID;
				}
			}
		}

		/// <summary>
		/// Returns true when no instance is active or the ID is empty, without looking at the
		/// registry. Membership is checked only for a non-empty ID while an instance is active.
		/// </summary>
		public static bool ActivateInstanceExists(Guid inInstanceID)
		{
			lock (_connectionLockInstance)
			{
				if (_connectionInstance != null && inInstanceID != Guid.Empty)
				{
					return _connectionInstances.ContainsKey(inInstanceID);
				}

				return true;
			}
		}

		/// <summary>
		/// Clears this connection's settings list, drops its metadata cache entry and then
		/// unregisters it by ID. Any exception, for example from missing InitParameters, yields
		/// false.
		/// </summary>
		public static bool RemoveInstance(ManagedConnection inConnection)
		{
            try
            {
				inConnection.ClearEntityCache();

				// The metadata key is the discovery URL followed directly by the organization
				// name, e.g. discovery URL D and organization 'org1' give D immediately followed
				// by 'org1'.
				string key = inConnection.InitParameters.GetDiscoveryWebServiceUrl(false);
				key += inConnection.InitParameters.OrganisationName;
				MetaData.MetaDataManager.Instance.RemoveFromCache(key);

				return ALVORIA.CrmDataProvider.ManagedConnection.RemoveInstance(inConnection.InstanceID);
            }
            catch
            {
            }

			return false;
		}

		/// <summary>
		/// Returns true for an empty ID, an unknown ID or a completed removal. It returns false
		/// only when an exception escapes the inner handler.
		/// </summary>
		public static bool RemoveInstance(Guid inInstanceID)
		{
			try
			{
				if (inInstanceID != Guid.Empty)
				{
					lock (_connectionLockInstance)
					{
						if (_connectionInstances.ContainsKey(inInstanceID))
						{
							try
							{
								// Reset and dispose are best effort. The cast throws when the
								// communicator is not a CrmService2011, and a null communicator
								// fails on the call. Either failure is swallowed, so the entry is
								// still removed.
								_connectionInstances[inInstanceID].ResetConnection();
								((CrmService2011)_connectionInstances[inInstanceID].CrmCommunicator).DisposeProvider();
							}
							catch
							{
							}
							_connectionInstances.Remove(inInstanceID);
						}
						else
						{
							return true;
						}
					}
				}
			}
			catch
			{

				return false;
			}

			return true;

		}

		/// <summary>
		/// Loads the role IDs through LicenseHelperDotNet on first read. A null result is not
		/// cached, so each read retries the lookup and hands out a fresh empty list in the
		/// meantime.
		/// </summary>
		public List<Guid> AppModuleRoles
		{
			get
			{
                if (this._appModuleRoles == null)
                {
					this._appModuleRoles = LicenseHelperDotNet.GetAppendAppModuleRoles(this);
                }

				return this._appModuleRoles ?? new List<Guid>();
			}
			private set
			{
				this._appModuleRoles = value;
			}
		}
		private List<Guid> _appModuleRoles = null;

		/// <summary>
		/// Forces the next AppModuleRoles read to reload; ResetConnection also clears this field.
		/// </summary>
		public void ResetAppModuleRoleCache()
        {
			this._appModuleRoles = null;
        }

		/// <summary>
		/// Cached subscription number as text. It stays null until a preset or a lookup supplies
		/// one.
		/// </summary>
		private string _subscriptionID;

		public string SubscriptionID(eProduct inProduct)
		{
			string inPresetValue = string.Empty;
			return this.SubscriptionID(inProduct, ref inPresetValue);
		}

		/// <summary>
		/// Resolves once per instance. A non-blank preset wins and is cached; otherwise the
		/// settings lookup runs with 15 as the maximum and its result is written back to the ref
		/// argument. Exceptions are swallowed and the current cached value is returned.
		/// </summary>
		public string SubscriptionID(eProduct inProduct, ref string inPresetValue)
		{
			try
			{
				if (this._subscriptionID == null)
				{
					if (!string.IsNullOrWhiteSpace(inPresetValue))
					{
						this._subscriptionID = inPresetValue;
					}
					else
					{
						int maxSubscriptionPossible = 15;
						int? subscriptionNumberNullable = SimpleSettings.GetSubscriptionNumberNullable(this, inProduct, maxSubscriptionPossible);
						// A lookup result of 3 caches and returns "3". A null result leaves the
						// field null, so the next call looks up again.
						this._subscriptionID
							= (subscriptionNumberNullable == null)
							? null
							: subscriptionNumberNullable.GetValueOrDefault().ToString();
						inPresetValue = this._subscriptionID;
					}
				}
			}
			catch { }

			return this._subscriptionID;
		}

		/// <summary>
		/// Reads the EnableExclusiveUserCounting setting on first use. Only a value matching
		/// TextConstants.StringPositive under Like turns the flag on.
		/// </summary>
		public bool CountUsersWithSecurityRolesOnly
		{
			get
			{
				if (!this._countUsersWithSecurityRolesOnly.HasValue)
				{
					try
					{
						// False is stored before the lookup, so a failing lookup is cached as
						// false and not retried until ResetConnection clears the field.
						this._countUsersWithSecurityRolesOnly = false;

						string setting = SimpleSettings.RetrieveSingleSettingsKeyGlobal(SimpleSettings.eSimpleSettingKeys.EnableExclusiveUserCounting, this, SimpleSettings.GetDefaultValueString(SimpleSettings.eSimpleSettingKeys.EnableExclusiveUserCounting)) ?? string.Empty;
						if (setting.Like(TextConstants.StringPositive))
						{
							this._countUsersWithSecurityRolesOnly = true;
							if (Debugger.DebuggingIsActive)
							{
								Instance.DebugMsg("EnableExclusiveUserCounting is [true]");
							}
						}
					}
					catch { }
				}
				return this._countUsersWithSecurityRolesOnly.HasValue && this._countUsersWithSecurityRolesOnly.Value;
			}
			private set
			{
				this._countUsersWithSecurityRolesOnly = value;
			}
		}
		private bool? _countUsersWithSecurityRolesOnly = null;

		/// <summary>
		/// Alias of CountUsersWithSecurityRolesOnly; GetCrmDomainNames uses it to choose the query
		/// path.
		/// </summary>
		public bool CrmExclusiveUserCounting
		{
			get
			{
				return this.CountUsersWithSecurityRolesOnly;
			}
		}

		/// <summary>
		/// Changing the flag in either direction replaces the user-count cache and clears the
		/// team-member cache. Assigning the current value keeps both.
		/// </summary>
		public bool EnableUserCountCache
		{
			get
			{
				return this._enableUserCountCache;
			}
			set
			{
				if (this._enableUserCountCache != value)
				{
					this._userCountCache = new Dictionary<string, System.Tuple<List<string>, Dictionary<string, List<string>>>>();
					this._tmCountCache = null;
					this._enableUserCountCache = value;
				}
			}
		}
		private bool _enableUserCountCache = false;

		/// <summary>
		/// Internal caches reset by EnableUserCountCache. The tuple pairs a name list with a
		/// name-to-list map, the same shape that GetCrmDomainNamesPAPAL returns.
		/// </summary>
		internal Dictionary<string, System.Tuple<List<string>, Dictionary<string, List<string>>>> _userCountCache = new Dictionary<string, System.Tuple<List<string>, Dictionary<string, List<string>>>>();
		internal List<MSGraphAPI.User> _tmCountCache = null;

		/// <summary>
		/// Subscription-number and tenant-ID caches, each with its own timestamp and lock object.
		/// ResetConnection sets both timestamps back to DateTime.MinValue.
		/// </summary>
		internal Dictionary<eProduct, int> _subscriptionNumbersCache;
		internal DateTime _subscriptionNumbersCacheTimeStamp = DateTime.MinValue;
		internal object _subscriptionNumbersCacheLock = new object();
		internal string _tenantIdCache;
		internal DateTime _tenantIdCacheTimeStamp = DateTime.MinValue;
		internal object _tenantIdCacheLock = new object();

		public bool UseMsGraphCache
		{
			get
			{
				return this._useMsGraphCache;
			}
			set
			{
				this._useMsGraphCache = value;
			}
		}
		private bool _useMsGraphCache = false;

		/// <summary>
		/// Created on first read with delegates bound to this connection, so the cache reads
		/// through CrmCommunicator and writes through Upsert. Product is passed by value at
		/// creation, so changing Product later does not reach the existing cache.
		/// </summary>
		public MsGraphCache MsGraphCache
		{
			get
			{
				if (this._msGraphCache == null)
				{
					IDebugger inDebug = null;
					if (Debugger.DebuggingIsActive)
					{
						inDebug = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("MsGraphCache");
					}
					this._msGraphCache = new MsGraphCache(
						new Func<QueryBase, EntityCollection>(this.CrmCommunicator_ActuallyRetrieveMultiple),
						new Func<string, string, bool>(this.Upsert),
						this.Product, inDebug, false);
				}
				return this._msGraphCache;
			}
		}
		private MsGraphCache _msGraphCache;

		/// <summary>
		/// With exclusive counting off, falls back to the plain systemuser query. Otherwise it
		/// returns only the name list from the helper's tuple.
		/// </summary>
		public List<string> GetCrmDomainNames(ManagedConnection inParsedConnection)
        {
			if (!inParsedConnection.CrmExclusiveUserCounting)
			{
				return this.GetCrmDomainNames_Deprecated(inParsedConnection);
			}

			return LicenseHelperDotNet.GetCRMUserNames(
				inCRMConnection: inParsedConnection,
				inShowCRMUserDisabledInMessageList: false,
				inUserLCID: null).Item1;
        }

		/// <summary>
		/// Makes the same choice as GetCrmDomainNames but keeps the helper's second item. The
		/// fallback path pairs the names with an empty dictionary.
		/// </summary>
		public Tuple<List<string>, Dictionary<string, List<string>>> GetCrmDomainNamesPAPAL(ManagedConnection inParsedConnection)
		{
			if (!inParsedConnection.CrmExclusiveUserCounting)
			{
				return new Tuple<List<string>, Dictionary<string, List<string>>>(
					this.GetCrmDomainNames_Deprecated(inParsedConnection), new Dictionary<string, List<string>>());
			}

			return LicenseHelperDotNet.GetCRMUserNames(
				inCRMConnection: inParsedConnection,
				inShowCRMUserDisabledInMessageList: false,
				inUserLCID: null);
		}

		/// <summary>
		/// Queries enabled users with access mode 0 and returns their domain names, one entry per
		/// returned record. GetAttributeValue gives null for a user record without a domain name.
		/// </summary>
		public List<string> GetCrmDomainNames_Deprecated(ManagedConnection inParsedConnection)
        {
			QueryExpression qe = new QueryExpression(SystemUser.EntityLogicalName);
			qe.ColumnSet = new ColumnSet(SystemUser.Fields.DomainName);
			FilterExpression filter = qe.Criteria;
			filter.AddCondition(SystemUser.Fields.IsDisabled, ConditionOperator.Equal, false);
			filter.AddCondition(SystemUser.Fields.AccessMode, ConditionOperator.Equal, 0);

			// Both wrapper methods call this method only when this same flag is false, so the role
			// join below takes effect for callers that invoke the method directly.
			if (inParsedConnection.CountUsersWithSecurityRolesOnly)
			{
				// An inner join to systemuserroles on systemuserid keeps only users holding at
				// least one role. The NotIn condition sits on the link, so a user with roles {A,
				// B} where A is an app-module role is kept through B, while a user holding only A
				// is dropped.
				var linkEntity = new LinkEntity(
					linkFromEntityName: SystemUser.EntityLogicalName,
					linkToEntityName: SystemUserRoles.EntityLogicalName,
					linkFromAttributeName: SystemUser.PrimaryIdAttribute,
					linkToAttributeName: SystemUser.PrimaryIdAttribute,
					joinOperator: JoinOperator.Inner);
				linkEntity.EntityAlias = "T";

				var appModuleRoles = inParsedConnection.AppModuleRoles;
				if (appModuleRoles?.Count > 0)
				{
					linkEntity.LinkCriteria.AddCondition(
						attributeName: SystemUserRoles.Fields.RoleId,
						conditionOperator: ConditionOperator.NotIn,
						values: appModuleRoles.Select(x => (object)x).ToArray());
				}

				qe.LinkEntities.Add(linkEntity);
				// The join yields one row per matching role; Distinct collapses these to one row
				// per user.
				qe.Distinct = true;
			}

			return new List<string>(
				inParsedConnection.CrmCommunicator.RetrieveMultiple(qe).Entities.Select(
					x => x.GetAttributeValue<string>(SystemUser.Fields.DomainName)));
		}

		/// <summary>
		/// Returns the library location of the first active-plugin app record. It returns null when
		/// there is no communicator, no record, or neither URL field. A library URL is url-decoded
		/// and used as is; a bare URI is prefixed with values taken from each ancestor reached
		/// through the tenant-root reference.
		/// </summary>
		public static string CRMSharepointIntegrationURI(ICrmCommunication inCrm)
		{
			string url = null;
			if (inCrm != null)
			{
				QueryExpression query = new QueryExpression(firm_App.EntityLogicalName);
				query.ColumnSet = new ColumnSet(firm_App.Fields.firm_SharePointLibraryURL, firm_App.Fields.firm_SharePointURI, firm_App.Fields.firm_TenantRoot);
				query.Criteria.AddCondition(firm_App.Fields.ActivePlugins, ConditionOperator.Equal, true);

				EntityCollection apps = null;

				ConditionExpression ce = null;
				// The query is tried first with the statecode filter. If it throws, the condition
				// is removed and the same query runs again; a second failure propagates to the
				// caller.
				try
                {
					ce = new ConditionExpression("statecode", ConditionOperator.Equal, 0);
					query.Criteria.AddCondition(ce);
					apps = inCrm.RetrieveMultiple(query);
				}
				catch (Exception)
                {
					query.Criteria.Conditions.Remove(ce);
					apps = inCrm.RetrieveMultiple(query);
				}

				// Only the first returned record is read. With several active apps, the query sets
				// no order, so the service's order decides which one.
				if (apps.Entities.Count > 0)
				{
					if (apps.Entities[0].Contains(firm_App.Fields.firm_SharePointLibraryURL))
					{
						url = HttpUtility.UrlDecode(apps.Entities[0].GetAttributeValue<string>(firm_App.Fields.firm_SharePointLibraryURL) ?? string.Empty);
					}
					else if (apps.Entities[0].Contains(firm_App.Fields.firm_SharePointURI))
					{
						string possibleURL = apps.Entities[0].GetAttributeValue<string>(firm_App.Fields.firm_SharePointURI);
						EntityReference parentRef = apps.Entities[0].GetAttributeValue<EntityReference>(firm_App.Fields.firm_TenantRoot);
						// Walks up the tenant-root chain until a record has no parent, prepending
						// a value at each level. Example: child URI 'docs' with a parent library
						// 'lib/a/' gives 'lib/a/docs'.
						while (parentRef != null)
						{
							Microsoft.Xrm.Sdk.Entity parent = inCrm.Retrieve(parentRef.LogicalName, parentRef.Id, new ColumnSet(firm_App.Fields.firm_SharePointLibraryURL, firm_App.Fields.firm_SharePointURI, firm_App.Fields.firm_TenantRoot));

							if (parent.Contains(firm_App.Fields.firm_SharePointLibraryURL))
							{
								// Trim strips slashes at both ends of the parent's value, so
								// exactly one slash joins it to the accumulated path.
								possibleURL = HttpUtility.UrlDecode(parent.GetAttributeValue<string>(firm_App.Fields.firm_SharePointLibraryURL) ?? string.Empty).Trim(new char[] { '/' }) + "/" + possibleURL;
							}
							else if (parent.Contains(firm_App.Fields.firm_SharePointURI))
							{
								possibleURL = HttpUtility.UrlDecode(parent.GetAttributeValue<string>(firm_App.Fields.firm_SharePointURI) ?? string.Empty).Trim(new char[] { '/' }) + "/" + possibleURL;
							}

							parentRef = parent.GetAttributeValue<EntityReference>(firm_App.Fields.firm_TenantRoot);
						}
						url = possibleURL;
					}
				}
			}

			return url;
		}

		/// <summary>
		/// With no active instance or an empty ID, creates a fresh connection, registers it under
		/// its new random InstanceID, makes it active and returns that new ID rather than the
		/// argument. Otherwise it switches the active instance to the registered one; the
		/// Dictionary indexer throws KeyNotFoundException for an unknown ID.
		/// </summary>
		public static Guid ActivateInstance(Guid inInstanceID)
		{
			lock (_connectionLockInstance)
			{
				if (_connectionInstance == null || inInstanceID == Guid.Empty)
				{
					if (Debugger.DebuggingIsActive)
					{
						Debugger.StaticDebugger.Information("Creating new instance");
					}
					if (_connectionInstances.ContainsKey(inInstanceID))
					{
						_connectionInstances.Remove(inInstanceID);
					}
					ManagedConnection newInstance = new ManagedConnection();
					_connectionInstance = newInstance;
					_activeInstanceID = _connectionInstance.InstanceID;
					if (Debugger.DebuggingIsActive)
					{
						Debugger.StaticDebugger.Information("Instance id will be" + _activeInstanceID.ToString());
					}
					if (_connectionInstances.ContainsKey(_activeInstanceID))
					{
						_connectionInstances.Remove(_activeInstanceID);
					}
					_connectionInstances.Add(_activeInstanceID, newInstance);
					// On the creation path the registry controller is told Guid.Empty; on the
					// switch path it gets the real ID.
					DPController.DPRegistryController.ActivateInstance(Guid.Empty);
					if (Debugger.DebuggingIsActive)
					{
						Debugger.StaticDebugger.Information("New instance was created with id" + _connectionInstance.InstanceID.ToString());
					}
					return _connectionInstance.InstanceID;
				}
				else
				{
					if (Debugger.DebuggingIsActive)
					{
						Debugger.StaticDebugger.Information("Activate existing instance");
					}
					_connectionInstance = _connectionInstances[inInstanceID];
					DPController.DPRegistryController.ActivateInstance(inInstanceID);
					if (Debugger.DebuggingIsActive)
					{
						Debugger.StaticDebugger.Information("Instance with id" + _connectionInstance.InstanceID.ToString() + " activated");
					}
					_activeInstanceID = _connectionInstance.InstanceID;
				}

				return _connectionInstance.InstanceID;
			}
		}
		/// <summary>
		/// Activates a new instance under the lock on first read, so the first reader on any thread
		/// creates it and later readers share it.
		/// </summary>
		public static ManagedConnection Instance
		{
			get
			{
				lock (_connectionLockInstance)
				{
					if (_connectionInstance == null)
					{
						// Create instance with empty guid.
						ActivateInstance(Guid.Empty);
					}

					return _connectionInstance;
				}
			}
		}

		/// <summary>
		/// Per-instance notifications. CrmCommunicator raises these when the offline state flips,
		/// and the InitParameters and RegistryRoot setters raise ConnectionReset.
		/// </summary>
		public event NotificationEvent ConnectionChangeToOffline;
		public event NotificationEvent ConnectionChangeToOnline;
		public event NotificationEvent ConnectionChange;
		public event NotificationEvent ConnectionReset;
		/// <summary>
		/// Static events shared by every instance: message forwarding, critical-exception
		/// reporting, and the retry decision used by RetryOnConnectionError.
		/// </summary>
		public static event MessageEvent OnRaiseMessage;
		public static event CriticalExceptionEncountered OnCriticalExceptionEncountered;
		public static event ConnectionErrorNoRetry OnConnectionErrorNoRetry;

		public bool EnableLocalTMCache
		{
			get
			{
				return this.enableLocalTMCache;
			}
			set
			{
				this.enableLocalTMCache = value;
			}
		}
		private bool enableLocalTMCache = false;

		public int LocalTMCacheTTL
		{
			get
			{
				return this.localTMCacheTTL;
			}
			set
			{
				this.localTMCacheTTL = value;
			}
		}
		/// <summary>
		/// Defaults to the team-member cache timeout defined in LicenseHelperDotNet.
		/// </summary>
		private int localTMCacheTTL = LicenseHelperDotNet.LocalTeamMemberCacheTimeout;

		/// <summary>
		/// When a first-chance exception has been recorded and a handler is subscribed, returns the
		/// handler's verdict for it and clears the record. The next read without a new exception
		/// falls back to the stored flag.
		/// </summary>
		public bool RetryOnConnectionError
		{
			get
			{
				if (lastError != null && OnConnectionErrorNoRetry != null)
				{
					bool isConnectionError = OnConnectionErrorNoRetry?.Invoke(lastError) ?? false;
					lastError = null;
					return isConnectionError;
				}
				return this._retryOnConnectionError;
			}
			set
			{
				this._retryOnConnectionError = value;
			}
		}
		private bool _retryOnConnectionError = true;

		/// <summary>
		/// Records every first-chance exception, so lastError can hold an exception that was caught
		/// later and has nothing to do with a connection.
		/// </summary>
		private static void LastError(object sender, FirstChanceExceptionEventArgs e)
        {
			lastError = e.Exception;
        }

		/// <summary>
		/// EXPERIMENTAL, possibly unstable feature. !!!!CAUTION!!!! Do not enable this feature in applications that create, update or delete crm items!!!!
		/// </summary>
		public static bool EnableGlobalFetchImageAwareness { get; set; } = false;

		/// <summary>
		/// Invokes the subscribers directly; an exception thrown by a subscriber reaches the
		/// caller.
		/// </summary>
		public static void RaiseCriticalExceptionEncountered(Exception ex, string msg, string method)
		{
			if (OnCriticalExceptionEncountered != null)
			{
				OnCriticalExceptionEncountered(ex, msg, method);
			}
		}

		private UserDebug userDebug = Debugger.UserDebugger;

		public UserDebug UserDebug
		{
			get
			{
				return this.userDebug;
			}
		}

		private IDebugger defaultDebug = null;

		/// <summary>
		/// Returns the member debugger once the constructor or DebugMsg has created one; until then
		/// it returns the static debugger.
		/// </summary>
		public IDebugger DefaultDebugger
		{
			get
			{

				if (this.defaultDebug != null)
				{
					return this.defaultDebug;
				}

				return Debugger.StaticDebugger;
			}
		}

		/// <summary>
		/// Wraps this connection and the source entity for code written against the plugin
		/// service-provider interface.
		/// </summary>
		public IServiceProvider ToPluginServiceProvider(EntityReference sourceEntity)
		{
			return new PTMIServiceProvider(this, sourceEntity);
		}
		/// <summary>
		/// DEPRECATED!
		/// </summary>
		[Obsolete("ONLY required for plugin codesharing cross-compiles.DNT!!!!")]
		public IDebugger localDebugger
		{
			get
			{
				return null;
			}
		}

		public bool EnableFetchLogging
		{
			get
			{
				return this.enableFetchLogging;
			}
			set
			{
				this.enableFetchLogging = value;
			}
		}
		private bool enableFetchLogging = true;

		/// <summary>
		/// EnableCRMDirect and EnableCrmServiceLog exclude each other only on true: setting one to
		/// true clears the other, while setting one to false leaves the other unchanged.
		/// </summary>
		public bool EnableCRMDirect
		{
			get
			{
				return this.enableCRMDirect;
			}
			set
			{
				this.enableCRMDirect = value;
				if (this.enableCRMDirect == true)
				{
					this.enableCrmServiceLog = !this.enableCRMDirect;
				}
			}
		}
		private bool enableCRMDirect = false;

		public bool EnableCrmServiceLog
		{
			get
			{
				return this.enableCrmServiceLog;
			}
			set
			{
				this.enableCrmServiceLog = value;
				if (this.enableCrmServiceLog == true)
				{
					this.enableCRMDirect = !this.enableCrmServiceLog;
				}
			}
		}
		private bool enableCrmServiceLog = false;

		/// <summary>
		/// Is called when RaiseMessage is called.
		/// </summary>
		/// <param name="message">Message</param>
		private static void CrmConnection_RaiseMessage(string message, IDebugger debug)
		{
			// Forwards to OnRaiseMessage and, when it is active, the given debugger. Exceptions
			// from either are swallowed, so progress messages do not interrupt the calling flow.
			try
			{
				//Only raise event if there is anyone listening
				if (OnRaiseMessage != null)
				{
					OnRaiseMessage(message);
				}

				if (debug != null)
				{
					if (debug.Active)
					{
						debug.Information(message);
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// The second parameter is not read; the call forwards to the single-argument overload.
		/// </summary>
		public void DebugMsg(string inMsg, bool obsolete)
		{
			DebugMsg(inMsg);
		}

		/// <summary>
		/// Debug helper function. Will write the message to the default debugger.
		/// </summary>
		/// <param name="inMsg"></param>
		public void DebugMsg(string inMsg)
		{
			// Writes only while debugging is active, and creates the member debugger on first use.
			if (Debugger.DebuggingIsActive)
			{
				if (this.defaultDebug == null)
				{

					this.defaultDebug = this.userDebug.StartMemberDebugging("CrmConnection2011");
				}
				this.defaultDebug.Information(inMsg);
			}
		}

		private List<int> availableLanguages = null;

		/// <summary>
		/// Fetched once from the organization. The empty list is stored before the request runs, so
		/// if the request throws, the exception propagates and later reads return the empty list
		/// without retrying.
		/// </summary>
		public List<int> AvailableLanguages
		{
			get
			{
				if (this.availableLanguages == null)
				{
					this.availableLanguages = new List<int>();

					RetrieveAvailableLanguagesRequest retrieveAvailableLanguagesRequest =
						new RetrieveAvailableLanguagesRequest();
					RetrieveAvailableLanguagesResponse objRetrieveAvailableLanguagesResponse = (RetrieveAvailableLanguagesResponse)this.CrmCommunicator.Execute(retrieveAvailableLanguagesRequest);
					this.availableLanguages.AddRange(objRetrieveAvailableLanguagesResponse.LocaleIds);
				}

				return this.availableLanguages;
			}
			private set
			{
				this.availableLanguages = value;
			}
		}

		/// <summary>
		/// Each instance gets a new random GUID. The setter can change it, but that does not rekey
		/// the entry in _connectionInstances.
		/// </summary>
		public Guid InstanceID
		{
			get
			{
				return this.instanceID;
			}
			set
			{
				this.instanceID = value;
			}
		}
		private Guid instanceID = Guid.NewGuid();

		private Version _crmVersion = null;

		/// <summary>
		/// Cached after the first successful read. With no communicator or no response the version
		/// falls back to 5.0.0.0. An exception returns 0.0 without caching, so the next read
		/// retries.
		/// </summary>
		public Version CrmVersion
		{
			get
			{
				try
				{
					if (this._crmVersion == null)
					{
						this._crmVersion = new Version((this.CrmCommunicator?.Execute(new RetrieveVersionRequest()) as RetrieveVersionResponse)?.Version ?? "5.0.0.0");
					}

					return this._crmVersion;
				}
				catch { }
				return new Version();
			}
			set
			{
				this._crmVersion = value;
			}
		}

		/// <summary>
		/// Caches false on the first read and returns the cached value.
		/// </summary>
		public bool IsRollup8OrNewer
		{
			get
			{
				if (!this._isRollup8OrNewer.HasValue)
				{
					this._isRollup8OrNewer = false;
				}

				return this._isRollup8OrNewer.Value;
			}
		}
		private bool? _isRollup8OrNewer = null;

		/// <summary>
		/// Clears both license caches, so the next LicenseInfoRequest and LicenseReadOnlyUserCount
		/// reads query CRM again.
		/// </summary>
		public void ResetCrmLicenseInfo()
		{
			try
			{
				this._retrieveLicenseResponseTimeStamp = DateTime.MinValue;
				this._retrieveLicenseResponse = null;
				this._retrieveReadOnlyCountTimeStamp = DateTime.MinValue;
				this._retrieveReadOnlyCount = null;
			}
			catch { }
		}

		/// <summary>
		/// Refetched when the cached response is absent or its timestamp is more than an hour old.
		/// The request asks for license info with AccessMode 0.
		/// </summary>
		public RetrieveLicenseInfoResponse LicenseInfoRequest
		{
			get
			{
				if (this._retrieveLicenseResponseTimeStamp.AddHours(1) < DateTime.Now)
                {
					this._retrieveLicenseResponse = null;
				}
				if (this._retrieveLicenseResponse == null)
				{
					RetrieveLicenseInfoRequest infoRequest = new RetrieveLicenseInfoRequest();
					infoRequest.AccessMode = 0;
					this._retrieveLicenseResponse = (RetrieveLicenseInfoResponse)CrmCommunicator.Execute(infoRequest);
					this._retrieveLicenseResponseTimeStamp = DateTime.Now;
				}

				return this._retrieveLicenseResponse;
			}
		}
		private RetrieveLicenseInfoResponse _retrieveLicenseResponse = null;
		private DateTime _retrieveLicenseResponseTimeStamp = DateTime.MinValue;

		/// <summary>
		/// Counts subscription-to-user records with license type 2 through FetchXML. The reply is
		/// parsed into a DataSet whose 'table' rows are the records, as the layout note below
		/// shows.
		/// </summary>
		public int LicenseReadOnlyUserCount
		{
			get
			{
				// The timestamp is compared against one hour and is reset by ResetCrmLicenseInfo.
				if (this._retrieveReadOnlyCountTimeStamp.AddHours(1) < DateTime.Now)
                {
					this._retrieveReadOnlyCount = null;
                }

				if (!this._retrieveReadOnlyCount.HasValue)
				{
					// Zero is stored first, so any failure below leaves a cached 0.
					this._retrieveReadOnlyCount = 0;

					StringBuilder sbFetchXml = new StringBuilder(string.Empty, 1024);
					sbFetchXml.Append("<fetch mapping=\"logical\">");
					sbFetchXml.Append("<entity name=\"alvoria_subscriptiontouserorgaccess\">");
					sbFetchXml.Append("<attribute name=\"alvoria_userlicenseid\" />");
					sbFetchXml.Append("<filter type=\"and\">");
					sbFetchXml.Append("<condition attribute=\"alvoria_licensetype\" operator=\"eq\" value=\"2\" />");
					sbFetchXml.Append("</filter>");
					sbFetchXml.Append("</entity>");
					sbFetchXml.Append("</fetch>");
					string sFetchXml = sbFetchXml.ToString();

					// fetch
					//      dataset
					//           table
					//                alvoria_userlicenseid

					try
					{
						string reply = this.CrmCommunicator.Fetch(sFetchXml);
						// An empty reply returns -1 to this caller, while the cache keeps the 0
						// stored above.
						if (reply == string.Empty)
						{
							return -1;
						}

						DataSet ds = new DataSet();
						StringReader fetchReader = new StringReader(reply);
						ds.ReadXml(fetchReader);
						// ReadXml names tables after repeated elements. A reply with no 'table'
						// but a 'value' table counts 0. If neither table exists, the null access
						// throws and the catch stores 0. Example: three records produce three rows
						// and a count of 3.
						if (ds.Tables["table"] == null && ds.Tables["value"] != null)
						{
							this._retrieveReadOnlyCount = 0;
						}
						else
						{
							this._retrieveReadOnlyCount = ds.Tables["table"].Rows.Count;
						}
					}
					catch
					{
						this._retrieveReadOnlyCount = 0;
					}
				}

				return this._retrieveReadOnlyCount.Value;
			}
		}
		private int? _retrieveReadOnlyCount = null;
		private DateTime _retrieveReadOnlyCountTimeStamp = DateTime.MinValue;

		/// <summary>
		/// When true, CrmCommunicator returns right after creating the provider if InitParameters
		/// already report a successful connection, skipping the user-ID test.
		/// </summary>
		public bool QuickConnect
		{
			get
			{
				return this.quickConnect;
			}
			set
			{
				this.quickConnect = value;
			}
		}
		private bool quickConnect = true;

		public string ClientNameFromBootStrapper
		{
			get
			{
				return clientNameFromBootStrapper;
			}
			set
			{
				clientNameFromBootStrapper = value;
			}
		}
		private string clientNameFromBootStrapper = string.Empty;

		public string WLIDToken
		{
			get
			{
				return this.wlidToken;
			}
			set
			{
				this.wlidToken = value;
			}
		}
		private string wlidToken = string.Empty;

		public bool IsActivityToolViewActive
		{
			get
			{
				return this.isActivityToolViewActive;
			}
			set
			{
				this.isActivityToolViewActive = value;
			}
		}
		private bool isActivityToolViewActive = false;

		public bool BlockInteractiveMessages
		{
			get
			{
				return this.blockInteractiveMessages;
			}
			set
			{
				this.blockInteractiveMessages = value;
			}
		}

		private bool blockInteractiveMessages = false;

		/// <summary>
		/// Queue of pending messages: LastMessage takes the oldest one, MessageStack drains all of
		/// them.
		/// </summary>
		private ArrayList messageStack = new ArrayList();

		public string LastMessage
		{
			get
			{
				// Takes from index 0, so messages come out in the order they were added; an empty
				// queue gives an empty string.
				if (this.messageStack.Count > 0)
				{
					string sMsg = this.messageStack[0].ToString();
					this.messageStack.RemoveAt(0);

					return sMsg;
				}

				return string.Empty;
			}
		}

		public string[] MessageStack
		{
			get
			{
				// Copies all messages, then clears the queue, so a second read returns an empty
				// array.
				string[] messages = (string[])this.messageStack.ToArray(typeof(string));
				this.messageStack.Clear();

				return messages;
			}
		}

		/// <summary>
		/// Each overload delegates to the login form. GetManagedConnectionForConfig treats a null
		/// result as the user leaving the dialog and returns null itself.
		/// </summary>
		public InitParameters ShowConnectionDialog(bool saveToCurrentUser, InitParameters inPresetProfile, bool inAllowContinueWithoutSavedProfile, bool loadConnection)
		{
			return LoginFormCRM5.ShowConnectionDialog(saveToCurrentUser, inPresetProfile, inAllowContinueWithoutSavedProfile, loadConnection);
		}

		public InitParameters ShowConnectionDialog(bool saveToCurrentUser, InitParameters inPresetProfile, bool inAllowContinueWithoutSavedProfile = false)
		{
			return LoginFormCRM5.ShowConnectionDialog(saveToCurrentUser, inPresetProfile, inAllowContinueWithoutSavedProfile);
		}

		public InitParameters ShowConnectionDialog(bool saveToCurrentUser)
		{
			return LoginFormCRM5.ShowConnectionDialog(saveToCurrentUser);
		}

		public Microsoft.Xrm.Sdk.Discovery.OrganizationDetail ShowOrganizationSelector()
		{
			return ShowOrganizationSelector(this.InitParameters);
		}

		public Microsoft.Xrm.Sdk.Discovery.OrganizationDetail ShowOrganizationSelector(ManagedConnection managedConnection)
		{
			return ShowOrganizationSelector(managedConnection.InitParameters);
		}

		/// <summary>
		/// Lists organizations and returns one: none gives null, exactly one is taken without
		/// asking, and several open a selection dialog where Cancel gives null.
		/// </summary>
		[MethodName("ShowOrganizationSelector")]
		public Microsoft.Xrm.Sdk.Discovery.OrganizationDetail ShowOrganizationSelector(InitParameters initParameters)
		{
			IDebugger debug = null;

			if (Debugger.DebuggingIsActive)
			{
				debug = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("ShowOrganizationSelector");
			}

			try
			{
				if (Debugger.DebuggingIsActive && debug != null)
				{
					debug.Information("START");
				}


				Microsoft.Xrm.Sdk.Discovery.OrganizationDetail returnValue = null;
				List<Microsoft.Xrm.Sdk.Discovery.OrganizationDetail> crmOrganisations = null;

				// Local discovery and the default path both use a fresh volatile communicator.
				// Global discovery is used only when this connection's own parameters carry a
				// server-to-server discovery value, even when another parameter set was passed in.
				if (initParameters.UseLocalDiscovery)
				{
					crmOrganisations = this.CrmCommunicatorVolatile.CrmOrganisations(initParameters);
				}
				else
                {
					if (!string.IsNullOrEmpty(this.initParam.Server2ServerConnectionDisco))
					{
						crmOrganisations = GlobalDiscovery.Organizations(initParameters).Organizations.
							Select<OrganizationGlobalDetail, Microsoft.Xrm.Sdk.Discovery.OrganizationDetail>(x => x).ToList();
					}
					else
					{
						crmOrganisations = this.CrmCommunicatorVolatile.CrmOrganisations(initParameters);
					}
				}

				if (crmOrganisations == null || crmOrganisations.Count == 0)
				{
					returnValue = null;
				}
				else if (crmOrganisations.Count == 1)
				{
					returnValue = crmOrganisations[0];
				}
				else
				{
					SelectOrganization selectOrganization = new SelectOrganization(crmOrganisations);
					if (selectOrganization.ShowDialog() == DialogResult.Cancel)
					{
						returnValue = null;
					}
					else
					{
						returnValue = selectOrganization.SelectedOrganization;
					}
				}

				if (Debugger.DebuggingIsActive && debug != null)
				{
					if (returnValue != null)
					{
						debug.Information("Result: " + returnValue.ToString());
					}
					else
					{
						debug.Information("Result: NULL");
					}
				}

				return returnValue;
			}
			catch (Exception ex)
			{
				// Errors are logged with their chain of inner exceptions. With ThrowOnException
				// set they propagate; otherwise the method returns null, the same result as no
				// choice.
				if (Debugger.DebuggingIsActive && debug != null)
				{
					debug.Error(ex);
					for (Exception iEx = ex.InnerException; iEx != null; iEx = iEx.InnerException)
					{
						debug.InnerError(iEx);
					}
					debug.LastException = ex;
				}
				if (Debugger.ThrowOnException)
				{
					throw ex;
				}

				if (Debugger.DebuggingIsActive && debug != null)
				{
					debug.Information("END - NULL");
				}

				return null;
			}
			finally
			{
				if (Debugger.DebuggingIsActive && debug != null)
				{
					debug.StopMemberDebugging();
				}
			}

		}

		public eProductType ProductType
		{
			get
			{
				return this.requestedType;
			}
			set
			{
				this.requestedType = value;
			}
		}
		/// <summary>
		/// Internal so the factory methods can set it directly; defaults to a standalone client.
		/// </summary>
		internal eProductType requestedType = eProductType.standAloneClient;

		public eProduct Product
		{
			get
			{
				return this.requestedProduct;
			}
			set
			{
				this.requestedProduct = value;
			}
		}
		internal eProduct requestedProduct = eProduct.Undefined;

		public string ProductDisplayName
		{
			get
			{
				// Casts the product value to the display-name enum, so display names depend on the
				// two enums sharing numeric values. AutoMerge has a fixed name instead.
				eProductDisplayName displayNameProduct = (eProductDisplayName)this.requestedProduct;

				if (this.requestedProduct == eProduct.AutoMerge)
				{
					return "Merge Center";
				}
				else
				{
					return displayNameProduct.ToString();
				}
			}
		}

		/// <summary>
		/// Each Raise helper invokes the subscribers only when at least one is attached.
		/// </summary>
		private void Raise_ConnectionChangeToOffline()
		{
			if (this.ConnectionChangeToOffline != null)
			{
				this.ConnectionChangeToOffline();
			}
		}
		private void Raise_ConnectionChangeToOnline()
		{
			if (this.ConnectionChangeToOnline != null)
			{
				this.ConnectionChangeToOnline();
			}
		}
		private void Raise_ConnectionChange()
		{
			if (this.ConnectionChange != null)
			{
				this.ConnectionChange();
			}
		}

		/// <summary>
		/// Empty the entity cache.
		/// </summary>
		public void ClearEntityCache()
		{
			// Does nothing while there are no parameters.
			if (this.InitParameters != null)
			{
				this.ClearEntityCache(this.InitParameters.OrganisationName);
			}
		}

		public void ClearEntityCache(string orgUniqueName)
		{
			if (Debugger.DebuggingIsActive)
			{
				ManagedConnection.Instance.DebugMsg("ClearEntityCache:" + orgUniqueName);
			}

			// Replaces the list for the lower-cased organization name with a new empty one, adding
			// the key if it is missing. The map is static, so every connection to the same
			// organization sees the cleared list. A null name throws.
			cachedSettings[orgUniqueName.ToLower()] = new List<SettingsEntity>();
		}

		/// <summary>
		/// A local settings cache.
		/// </summary>
		public List<SettingsEntity> LocalCachedSettings
		{
			get
			{
				// Keys the static cache by lower-cased organization name, with
				// 'DefaultOrganization' when there are no parameters. So 'Org1' and 'org1' share
				// one list.
				string orgUniqueName = this.InitParameters?.OrganisationName ?? "DefaultOrganization";

				if (Debugger.DebuggingIsActive)
				{
					ManagedConnection.Instance.DebugMsg("LocalCachedSettings " + orgUniqueName);
				}

				if (!cachedSettings.ContainsKey(orgUniqueName.ToLower()))
				{
					if (Debugger.DebuggingIsActive)
					{
						ManagedConnection.Instance.DebugMsg("Creating list");
					}
					cachedSettings.Add(orgUniqueName.ToLower(), new List<SettingsEntity>());
				}
				else
				{
					if (Debugger.DebuggingIsActive)
					{
						ManagedConnection.Instance.DebugMsg("List exists");
					}
				}

				return cachedSettings[orgUniqueName.ToLower()];
			}
		}

		/// <summary>
		/// The in memory settings cache.
		/// </summary>

		private static Dictionary<string, List<SettingsEntity>> cachedSettings = new Dictionary<string, List<SettingsEntity>>();
		/// <summary>
		/// When non-empty, Language returns this for every instance.
		/// </summary>
		public static string ForceTranslatorLanguage = null;

		private void Raise_ConnectionReset()
		{
			if (this.ConnectionReset != null)
			{
				this.ConnectionReset();
			}
		}

		/// <summary>
		/// RegistryRoot passes this into the InitParameters it builds, so it must be set before
		/// RegistryRoot to take effect; the factory methods follow that order.
		/// </summary>
		public bool RefreshToken
		{
			get
			{
				return this.needToken;
			}
			set
			{
				this.needToken = value;
			}
		}
		private bool needToken = true;

		/// <summary>
		/// Assigning a different profile drops the communicator, raises ConnectionReset, rebuilds
		/// InitParameters from the new profile and reloads translations when the profile is
		/// non-empty. Assigning the current value does nothing, so the existing parameters survive.
		/// </summary>
		public string RegistryRoot
		{
			get
			{
				return this.regRoot;
			}
			set
			{
				if (this.regRoot != value)
				{
					if (Debugger.DebuggingIsActive)
					{
						Instance.DebugMsg("RegistryRoot Change Event");
						Instance.DebugMsg(Environment.StackTrace);
						Instance.DebugMsg("RegistryRoot was raised by:");
					}
					if (Debugger.DebuggingIsActive)
					{
						Instance.DebugMsg("old RegistryRoot - " + this.regRoot);
					}
					this.crmCommunicator = null;
					this.Raise_ConnectionReset();
					if (Debugger.DebuggingIsActive)
					{
						Instance.DebugMsg("new RegistryRoot - " + value);
					}
					this.regRoot = value;
					// Written to the field directly, bypassing the InitParameters setter, so no
					// second reset event fires here.
					this.initParam = new InitParameters(this.regRoot, this.RefreshToken);
					if (Debugger.DebuggingIsActive)
					{
						Instance.DebugMsg("initParam:" + this.initParam.ToString());
					}
					if (!string.IsNullOrEmpty(this.regRoot))
					{
						Translation.Translation.ReloadAllLanguages();
					}
					else
					{
						if (Debugger.DebuggingIsActive)
						{
							Instance.DebugMsg("Error - reg root is null or empty!");
						}
					}
				}
			}
		}
		private string regRoot = null;
		private string logFileLocation = null;

		/// <summary>
		/// Resolution order: ForceTranslatorLanguage, then the cached value, then the CRM user's
		/// two-letter culture name (such as 'de' for LCID 1031), then the server settings entry
		/// 'Language', then 'en-US'. The final default is returned without caching, so each such
		/// read repeats the lookups.
		/// </summary>
		public string Language
		{
			get
			{
				if (!string.IsNullOrEmpty(ForceTranslatorLanguage))
				{
					return ForceTranslatorLanguage;
				}

				if (string.IsNullOrEmpty(this.language))
				{
					this.language = null;

					if (Debugger.DebuggingIsActive)
					{
						Instance.DebugMsg("CRM Setting - Language);");
					}

					try
					{
						this.language = this.CRMLocalizedUserLanguage;
						if (Debugger.DebuggingIsActive)
						{
							Instance.DebugMsg("CRM Setting - Language:" + this.language);
						}
					}
					catch
					{
					}

					if (string.IsNullOrEmpty(this.language))
					{
						if (Debugger.DebuggingIsActive)
						{
							Instance.DebugMsg("ALVORIA Settings - Language);");
						}

						// Reads settings for the active Instance's product, not this connection's.
						SettingsEntity currentPropertySettings = SettingsEntity.RetrieveSettingsEntity(Instance.Product, eProductType.server, this, false);
						if (currentPropertySettings != null)
						{
							this.language = currentPropertySettings.GetValue("Language");
						}
					}

					if (string.IsNullOrEmpty(this.language))
					{
						if (Debugger.DebuggingIsActive)
						{
							Instance.DebugMsg("Use default");
						}
						return "en-US";
					}
				}

				if (Debugger.DebuggingIsActive)
				{
					Instance.DebugMsg("Language is:" + this.language);
				}
				return this.language;
			}
			set
			{
				this.language = value;
			}
		}
		private string language = null;

		/// <summary>
		/// Prefers a Translations folder under the install path and falls back to
		/// bin\Debug\Translations when that folder does not exist; the fallback path is not
		/// checked. If building the path throws, null is returned and the next read tries again.
		/// </summary>
		public string LanguageFileLocation
		{
			get
			{
				if (this.languageFileLocation == null)
				{
					try
					{
						this.languageFileLocation = Path.Combine(DPController.DPRegistryController.ApplicationInstallationPath, "Translations");

						if (!Directory.Exists(this.languageFileLocation))
						{
							this.languageFileLocation = Path.Combine(DPController.DPRegistryController.ApplicationInstallationPath, @"bin\Debug\Translations");
						}
					}
					catch { }
				}
				return this.languageFileLocation;
			}
			set
			{
				this.languageFileLocation = value;
			}
		}
		private string languageFileLocation = null;
		/// <summary>
		/// Offline state seen at the last CrmCommunicator read; the Set flag records whether a
		/// baseline has been taken yet.
		/// </summary>
		private bool lastStatusOffline = false;
		private bool lastStatusOfflineSet = false;

		#region "Translation Handling"
		/// <summary>
		/// Built by CrmCommunicator on first use and dropped by resets and parameter changes.
		/// </summary>
		[NonSerialized]
		private ICrmCommunication crmCommunicator = null;
		/// <summary>
		/// Once true, CheckLicense, CheckLicenseAsPlugin and CheckLicenseADBased return
		/// licenseResult without recomputing, whatever product is passed, until ResetLicense clears
		/// the flag.
		/// </summary>
		private bool licenseRead = false;
		private LicenseResult licenseResult = new LicenseResult();

		public LicenseResult CheckLicense(eProduct inProduct, Assembly buildAssembly)
		{
			return this.CheckLicense(inProduct, buildAssembly, null);
		}

		/// <summary>
		/// On the first call builds the license information and validates it, then caches the
		/// result. If building throws, the error is logged and a null information object is
		/// validated instead.
		/// </summary>
		public LicenseResult CheckLicense(eProduct inProduct, Assembly buildAssembly, string inLicString)
		{
			IDebugger debug = null;
			if (Debugger.DebuggingIsActive)
			{
				debug = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("CheckLicense");
			}
			try
			{
				if (Debugger.DebuggingIsActive)
				{
					Instance.DebugMsg("START");
				}

				if (!this.licenseRead)
				{
					if (debug != null)
					{
						debug.Information("License not read - reading license");
					}
					LicenseRequiredInformation licInfo = null;
					try
					{
						licInfo = LicenseHelperDotNet.CreateLicenseRequiredInformation(inProduct, buildAssembly, this, inLicString);
						if (debug != null)
						{
							debug.Information("CrmDC - " + licInfo.Message);
						}
					}
					catch (Exception ex)
					{
						if (debug != null)
						{
							debug.Error("Error reading CRM license - " + ex);
						}
					}

					if (debug != null)
					{
						debug.Information("Validating license");
					}
					this.licenseResult = LicenseValidation.CheckLicense(licInfo, false, debug);

					this.licenseRead = true;
				}

				return this.licenseResult;
			}
			finally
			{
				if (debug != null)
				{
					debug.StopMemberDebugging();
				}
			}
		}

		/// <summary>
		/// Loads the JSON licensing rules for this organization and adds each list to the default
		/// SKU model. Non-GUID entries are skipped, and numbering counts only accepted ones: ['x',
		/// g1, g2] registers g1 as 'Json_1' and g2 as 'Json_2'. A failing entry is skipped alone; a
		/// failure outside the loops stops the remaining steps.
		/// </summary>
		internal void InitializeSKUInformation()
		{
			try
			{
				JSONLicensingRules jsonLicensingRules = JSONLicensingRules.Rules(this.InitParameters?.OrganisationName);

				int intRuleId = 1;
				foreach (string s in jsonLicensingRules.TeamMemberSKUs)
				{
					try
					{
						if (Guid.TryParse(s, out _))
						{
							SKULicenseModelModification.AddTeamMemberSKUInfoToDefault(s, "Json_" + intRuleId);
							intRuleId++;
						}
					}
					catch { }
				}
				// The counter restarts for each list, so the same rule names appear in different
				// lists.
				intRuleId = 1;
				foreach (string s in jsonLicensingRules.SingleAssignmentIgnoreSKUs)
				{
					try
					{
						if (Guid.TryParse(s, out _))
						{
							SKULicenseModelModification.AddSingleAssignmentIgnoreSKULicensesToDefault(s, "Json_" + intRuleId);
							intRuleId++;
						}
					}
					catch { }
				}
				intRuleId = 1;
				foreach (string s in jsonLicensingRules.KnownCommonSKULicenses)
				{
					try
					{
						if (Guid.TryParse(s, out _))
						{
							SKULicenseModelModification.AddKnownCommonSKULicensesToDefault(s, "Json_" + intRuleId);
							intRuleId++;
						}
					}
					catch { }
				}
				SKULicenseModelModification.AddCRMSkuNameFilterToDefault(jsonLicensingRules.CRMSkuNameFilter);
				SKULicenseModelModification.AddKnownCRMSKUsToDefault(jsonLicensingRules.KnownCRMSKUs);
				SKULicenseModelModification.AddAccumulativePowAppPerAppSKUs(jsonLicensingRules.AccumulativePowAppPerAppSKUs);
			}
			catch
			{ }
		}

		/// <summary>
		/// Plugin variant of CheckLicense. It builds the information from the version string, the
		/// parsed connection, the per-user field and the key, and shares the same once-per-instance
		/// cache.
		/// </summary>
		public LicenseResult CheckLicenseAsPlugin(eProduct inProduct, string inVersionNumber, ManagedConnection inParsedConnection, string inPerUserLicensingField = null, string inLicenseKey = null, SettingsEntity inSettings = null)
		{
			IDebugger debug = null;
			if (Debugger.DebuggingIsActive)
			{
				debug = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("CheckLicenseAsPlugin");
			}
			try
			{
				if (debug != null)
				{
					debug.Information("START");
				}

				if (!this.licenseRead)
				{
					if (debug != null)
					{
						debug.Information("License not read - reading license");
					}
					LicenseRequiredInformation licInfo = null;
					try
					{
						licInfo = LicenseHelperDotNet.CreateLicenseRequiredInformationForPlugin(inProduct, inVersionNumber, inParsedConnection, inPerUserLicensingField, inLicenseKey);
						if (debug != null)
						{
							debug.Information("CrmDC - " + licInfo.Message);
						}
					}
					catch (Exception ex)
					{
						if (debug != null)
						{
							debug.Information("Error reading CRM license - " + ex.Message);
						}
					}

					if (debug != null)
					{
						debug.Information("Validating license");
					}
					this.licenseResult = LicenseValidation.CheckLicense(licInfo, false, debug);

					this.licenseRead = true;
				}

				return this.licenseResult;
			}
			finally
			{
				if (debug != null)
				{
					debug.StopMemberDebugging();
				}
			}
		}

		/// <summary>
		/// Unlike the other cached variants, an exception while building the information propagates
		/// here and leaves licenseRead false.
		/// </summary>
		public LicenseResult CheckLicenseADBased(eProduct inProduct, Assembly buildAssembly)
		{
			if (!this.licenseRead)
			{
				IDebugger debug = null;
				if (Debugger.DebuggingIsActive)
				{
					debug = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("CheckLicenseADBased");
				}

				LicenseRequiredInformation licInfo = LicenseHelperDotNet.CreateLicenseRequiredInformation(inProduct, buildAssembly, this);

				this.licenseResult = LicenseValidation.CheckLicense(licInfo, false, debug);

				this.licenseRead = true;

				if (debug != null)
				{
					debug.StopMemberDebugging();
				}
			}

			return this.licenseResult;
		}

		/// <summary>
		/// Recomputes on every call and overwrites licenseResult without touching licenseRead, so
		/// it neither uses nor fills the cache flag.
		/// </summary>
		public LicenseResult CheckLicenseLM(eProduct inProduct, Assembly buildAssembly, string inLicString, SettingsEntity inSettings)
		{
			IDebugger debug = null;
			if (Debugger.DebuggingIsActive)
			{
				debug = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("CheckLicenseLM");
			}
			try
			{
				if (debug != null)
				{
					debug.Information("START");
				}

				LicenseRequiredInformation licInfo = null;
				try
				{
					licInfo = LicenseHelperDotNet.CreateLicenseRequiredInformationLM(inProduct, buildAssembly, this, inLicString, inSettings);
					if (debug != null)
					{
						debug.Information("CrmDC - " + licInfo.Message);
					}
				}
				catch (Exception ex)
				{
					if (debug != null)
					{
						debug.Error("Error reading CRM license - ", ex);
					}
				}

				if (debug != null)
				{
					debug.Information("Validating license");
				}
				this.licenseResult = LicenseValidation.CheckLicense(licInfo, false, debug);

				return this.licenseResult;
			}
			finally
			{
				if (debug != null)
				{
					debug.StopMemberDebugging();
				}
			}
		}

		public bool LicenseRead
		{
			get
			{
				return this.licenseRead;
			}
		}

		/// <summary>
		/// Also clears the cached CRM version, so the next read fetches it again.
		/// </summary>
		public void ResetLicense()
		{
			this.licenseRead = false;
			this._crmVersion = null;
		}

		/// <summary>
		/// Retrieve the default translator
		/// </summary>
		public Translation.Translation DefaultTranslator
		{
			// Loads a translation for the current Language on each read; any failure yields null.
			get
			{
				try
				{
					return Translation.Translation.LoadLanguage(this.Language, this.LanguageFileLocation);
				}
				catch { }
				return null;
			}
		}

		public Translation.Translation GetTranslator(string inLanguage)
		{
			try
			{
				return Translation.Translation.LoadLanguage(inLanguage, this.LanguageFileLocation);
			}
			catch { }
			return null;
		}

		public Translation.Translation GetTranslator(string inLanguage, string inLanguageFileLocation)
		{
			try
			{
				return Translation.Translation.LoadLanguage(inLanguage, inLanguageFileLocation);
			}
			catch { }
			return null;
		}

		/// <summary>
		/// Access the init param for the connection. Can be changed to force a profile.
		/// </summary>
		public InitParameters InitParameters
		{
			// A different reference drops the communicator and raises ConnectionReset.
			// Translations are reloaded on every assignment, including when the value is the same.
			get
			{
				return this.initParam;
			}
			set
			{
				if (this.initParam != value)
				{
					this.crmCommunicator = null;
					this.Raise_ConnectionReset();
				}
				this.initParam = value;
				Translation.Translation.ReloadAllLanguages();
			}
		}
		private InitParameters initParam = null;

		public void ResetConnection()
		{
			this.ResetConnection(this.initParam);
		}

		/// <summary>
		/// Setting null and then the parameters back makes the setter see a change even for the
		/// same object, so the communicator is dropped. With non-null old and new parameters,
		/// ConnectionReset fires twice. The caches cleared afterwards are refilled by their
		/// properties on next read.
		/// </summary>
		public void ResetConnection(InitParameters inP)
		{
			InitParameters tmpOldParams = inP;

			this.InitParameters = null;
			this.crmCommunicator = null;

			this.InitParameters = tmpOldParams;

			// Refresh Roles from plugin
			this._appModuleRoles = null;
			this._countUsersWithSecurityRolesOnly = null;

			// Refresh CRM Version
			this._crmVersion = null;
			this._subscriptionNumbersCacheTimeStamp = DateTime.MinValue;
			this._tenantIdCacheTimeStamp = DateTime.MinValue;

			SettingsEntity.InvalidateCache(this);

			if (this.InitParameters != null)
			{
				this.InitParameters.ResetLoginCredentials();
			}

			this.ResetLicense();
			this.localizedCultureInfo = null;

			// Inside a web request that has a session, drops the status messages stored under the
			// organization name of the passed parameters.
			if (HttpContext.Current != null && HttpContext.Current.Session != null)
			{
				HttpContext.Current.Session[TextConstants.StatusInfoEntityMessages + tmpOldParams.OrganisationName] = null;
			}

			if (Debugger.DebuggingIsActive)
			{
				Instance.DebugMsg("reset Connection" + Environment.NewLine + this.initParam?.ToString() + Environment.NewLine + "------------");
			}
		}

		// Default Constructor
		private ManagedConnection()
		{
			// The constructor is private, so instances come only from ActivateInstance and the
			// factory methods. OptimizerDisabled null lets UseFetchOptimizer consult settings, and
			// FetchSplittingEnabled true makes EnableFetchSplitting return true without reading
			// them.
			if (Debugger.DebuggingIsActive)
			{
				this.defaultDebug = this.userDebug.StartMemberDebugging("CrmConnection2011");
			}

			this.RetryOnConnectionError = true;
			this.OptimizerDisabled = null;
			this.EnvironmentExitCode = 0;
			this.FetchSplittingEnabled = true;
		}

		public bool IsCrmCommunicatorInitialized
		{
			get
			{
				return (this.crmCommunicator != null);
			}
		}

#nullable enable

		/// <summary>
		/// Returns a new provider from CrmCommunication.GetProvider() on every read, without
		/// parameters and without caching; discovery uses it. Failures are logged and give null
		/// unless ThrowOnException is set.
		/// </summary>
		[MethodName("CrmCommunicatorVolatile")]
		public ICrmCommunication? CrmCommunicatorVolatile
		{
			get
			{
				ICrmCommunication? returnValue = null;

				// Initalize debug
				IDebugger debug = null;
				if (Debugger.DebuggingIsActive)
				{
					debug = Instance.UserDebug.StartMemberDebugging("CrmCommunicatorVolatile");
				}

				try
				{
					if (Debugger.DebuggingIsActive && debug != null)
					{
						debug.Information("START");
					}

					returnValue = CrmCommunication.GetProvider();

					return returnValue;
				}
				catch (Exception ex)
				{
					if (Debugger.DebuggingIsActive && debug != null)
					{
						debug.Error(ex);
						for (Exception iEx = ex.InnerException; iEx != null; iEx = iEx.InnerException)
						{
							debug.InnerError(iEx);
						}
					}
					this.userDebug.LastException = ex;
					if (Debugger.ThrowOnException)
					{
						throw ex;
					}

					if (Debugger.DebuggingIsActive && debug != null)
					{
						debug.Information("END - NULL");
					}
					returnValue = null;
				}
				finally
				{
					if (Debugger.DebuggingIsActive && debug != null)
					{
						debug.StopMemberDebugging();
					}
				}

				return returnValue;
			}
		}

		/// <summary>
		/// Returns the cached communicator, building it when missing. It reuses a shared one if a
		/// WhoAmI probe succeeds; otherwise it creates a provider from InitParameters, registers it
		/// in the shared cache, tests it with the current user ID and marks failures. Without
		/// parameters, or on an exception when ThrowOnException is off, it returns null.
		/// </summary>
		[MethodName("CrmCommunicator")]
		public ICrmCommunication? CrmCommunicator
		{
			get
			{
				ICrmCommunication? returnValue = null;

				// Initalize debug
				IDebugger debug = null;
				if (Debugger.DebuggingIsActive)
				{
					debug = Instance.UserDebug.StartMemberDebugging("CrmCommunicator");
				}

				try
				{
					if (Debugger.DebuggingIsActive && debug != null)
					{
						debug.Information("START");
					}

					if (this.initParam == null)
					{
						if (Debugger.DebuggingIsActive && debug != null)
						{
							debug.Information("END - NULL");
						}
						return null;
					}

					// The first read only records the offline state as a baseline; later reads
					// compare against it.
					if (!this.lastStatusOfflineSet)
					{
						this.lastStatusOfflineSet = true;
						this.lastStatusOffline = InitParameters.IsCrmOffline;
					}

					bool fireChangeEvent = false;

					// A flip of the offline state discards the communicator so one matching the
					// new state is built. It also queues the change events that are raised at the
					// end.
					if (this.lastStatusOffline != InitParameters.IsCrmOffline)
					{
						if (Debugger.DebuggingIsActive && debug != null)
						{
							debug.Information("Connection status was changed since last call.");
						}

						this.lastStatusOffline = InitParameters.IsCrmOffline;
						this.crmCommunicator = null;

						fireChangeEvent = true;
					}

					// Acquiring and releasing this lock at once makes the getter wait while
					// another thread holds it.
					lock (CrmService2011.channelConstructorLock)
					{
					}

					// The shared key is user mail followed by organization name, e.g. 'user1' and
					// 'org1' give 'user1org1'.
					if (this.crmCommunicator == null && !string.IsNullOrEmpty(this.initParam.CrmOnlineUserMail))
					{
						// Check if shared memory can be used.
						string azureShare = this.initParam.CrmOnlineUserMail + this.initParam.OrganisationName;

						if (ManagedConnection.cachedAzureConnecteions.ContainsKey(azureShare))
						{
							ICrmCommunication azureCrm = ManagedConnection.cachedAzureConnecteions[azureShare];
							try
							{
								// A WhoAmI call proves the shared communicator still answers
								// before it is adopted. On failure a trace line is written, and
								// the creation path below builds a new communicator and overwrites
								// the cache entry.
								azureCrm.Execute(new WhoAmIRequest());
								this.crmCommunicator = azureCrm;
							}
							catch (Exception ex)
							{
								// This reads the application id from HttpContext.Current when one
								// exists. Without a web context or that application value, an empty
								// Guid is logged.
								Guid appId = (HttpContext.Current?.Application[TextConstants.ApplicationID] as Guid?) ?? Guid.Empty;
								System.Diagnostics.Trace.WriteLine("Failed reusing Communicator for [" + this.initParam.CrmOnlineUserMail + Environment.NewLine + "AppID: " + appId.ToString("B") + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
							}
						}
					}

					if (this.crmCommunicator == null)
					{
						// Online connections are switched to HTTPS for both service and discovery
						// before the provider is created.
						if (this.initParam.CrmConnectionType == ALVORIA.CrmDataProvider.Helper.Definitions.eCrmConnectionType.crmLive)
						{
							if (Debugger.DebuggingIsActive && debug != null)
							{
								debug.Information("Crm Communication Type is online.");
							}
							this.initParam.HttpsConnection = true;
							this.initParam.HttpsDiscovery = true;
						}

						if (Debugger.DebuggingIsActive && debug != null)
						{
							debug.Information("InitializeServer");
						}
						if (Debugger.DebuggingIsActive && debug != null)
						{
							debug.Information("InitParam:" + this.initParam.ToString());
						}
						InitParameters tempParams = this.initParam;

						if (tempParams == null)
						{
							throw new ArgumentNullException("InitParameters", "Cannot initialize without init params");
						}


						if (Debugger.DebuggingIsActive && debug != null)
						{
							debug.Information("creating new service");
						}

						this.crmCommunicator = CrmCommunication.GetProvider(tempParams);

						// Adds or overwrites the shared entry, so later instances with the same
						// user and organization reuse this communicator.
						if (!string.IsNullOrEmpty(this.initParam.CrmOnlineUserMail))
						{
							string azureShare = tempParams.CrmOnlineUserMail + tempParams.OrganisationName;
							if (ManagedConnection.cachedAzureConnecteions.ContainsKey(azureShare))
							{
								ManagedConnection.cachedAzureConnecteions[azureShare] = this.crmCommunicator;
							}
							else
							{
								ManagedConnection.cachedAzureConnecteions.Add(azureShare, this.crmCommunicator);
							}
						}
						if (Debugger.DebuggingIsActive && debug != null)
						{
							debug.Information("service created");
						}

						// This early return skips re-reading the parameters, the user test, the
						// ParentConnection assignment and this read's change events.
						if (this.QuickConnect && this.InitParameters.ConnectionSuccess)
						{
							return this.crmCommunicator;
						}

						if (Debugger.DebuggingIsActive && debug != null)
						{
							debug.Information("Get Initialization Parameters");
						}
						// The provider's view of the parameters replaces the field directly,
						// bypassing the setter, so no reset is raised.
						this.initParam = this.crmCommunicator.GetInitializationParameters();
						bool needToInitialize = false;
						try
						{
							if (Debugger.DebuggingIsActive && debug != null)
							{
								debug.Information("Testing Connection by retrieving Userid");
							}
							Guid UserId = this.crmCommunicator.GetCurrentCrmUser().UserId;
							string UserIdString = UserId.ToString();
							// An empty user ID counts as a failed connection, the same as an
							// exception.
							if (UserIdString == Guid.Empty.ToString())
							{
								needToInitialize = true;
							}
							else
							{
								this.InitParameters.ConnectionSuccess = true;
							}
							if (Debugger.DebuggingIsActive && debug != null)
							{
								debug.Information("Userid for module is:" + UserIdString);
								debug.Information("Current Windows User is:" + WindowsIdentity.GetCurrent().Name);
								try
								{
									debug.Information("Impersonated User is:" + WindowsIdentity.GetCurrent(true).Name);
								}
								catch (Exception ex)
								{
									debug.Information("Impersonated User ex:" + ex.Message);
								}
							}
						}
						catch (Exception ex)
						{
							if (Debugger.DebuggingIsActive && debug != null)
							{
								debug.Information("Connection Error:");
								debug.Error(ex);
							}
							needToInitialize = true;
						}

						// Online only: when the server name matches the online-service host check,
						// discovery runs through the active Instance's volatile communicator. The
						// connection is then marked unsuccessful.
						if (needToInitialize && !InitParameters.IsCrmOffline)
						{
							if (Debugger.DebuggingIsActive && debug != null)
							{
								debug.Information("Has error while connecting, retrying to Initialize");
							}
							// Try to initialize server and retrieve CrmOrg -- > May be on CrmLive and user is not a member of org
							if (this.initParam.CrmServerName.ToLower().IndexOf("crm.dynamics.com") != -1)
							{
								if (Debugger.DebuggingIsActive && debug != null)
								{
									debug.Information("GetInitializationParameters - Through CrmOrgs");
								}
								Instance.CrmCommunicatorVolatile.CrmOrganisations(this.initParam);
								if (Debugger.DebuggingIsActive && debug != null)
								{
									debug.Information("GetInitializationParameters - Through AccountDiscoveryTenant - complete");
								}
							}
							this.InitParameters.ConnectionSuccess = false;
						}

						// A communicator for an unsuccessful connection is kept but switched into
						// its error state.
						if (!this.initParam.ConnectionSuccess)
						{
							this.crmCommunicator.SetError();
						}

						// Back-reference from the communicator to this connection, set only on the
						// full creation path.
						this.crmCommunicator.ParentConnection = this;
					}

					// The offline or online event fires first, then the general ConnectionChange.
					if (fireChangeEvent)
					{
						if (InitParameters.IsCrmOffline)
						{
							this.Raise_ConnectionChangeToOffline();
						}
						else
						{
							this.Raise_ConnectionChangeToOnline();
						}
						this.Raise_ConnectionChange();
					}

					returnValue = this.crmCommunicator;

					if (Debugger.DebuggingIsActive && debug != null)
					{
						if (returnValue != null)
						{
							debug.Information("Result: " + returnValue.ToString());
						}
						else
						{
							debug.Information("Result: NULL");
						}
					}

					return returnValue;
				}
				catch (Exception ex)
				{
					if (Debugger.DebuggingIsActive && debug != null)
					{
						debug.Error(ex);
						for (Exception iEx = ex.InnerException; iEx != null; iEx = iEx.InnerException)
						{
							debug.InnerError(iEx);
						}
					}
					this.userDebug.LastException = ex;
					if (Debugger.ThrowOnException)
					{
						throw ex;
					}

					if (Debugger.DebuggingIsActive && debug != null)
					{
						debug.Information("END - NULL");
					}
					returnValue = null;
				}
				finally
				{
					if (Debugger.DebuggingIsActive && debug != null)
					{
						debug.StopMemberDebugging();
					}
				}

				return returnValue;
			}
		}
#nullable restore

		/// <summary>
		/// Empties the shared communicator cache for every instance; each instance keeps the
		/// communicator it already holds.
		/// </summary>
		public void ResetAllAzureConnections()
		{
			ManagedConnection.cachedAzureConnecteions.Clear();
		}

		/// <summary>
		/// The id is the mail-plus-organization key that CrmCommunicator uses.
		/// </summary>
		public void ResetAzureConnection(string id)
		{
			if (ManagedConnection.cachedAzureConnecteions.ContainsKey(id))
			{
				bool removedEntry = ManagedConnection.cachedAzureConnecteions.Remove(id);
			}
		}

		/// <summary>
		/// True only when the current CRM user ID is non-empty, and reading it may create the
		/// communicator. An exception is traced and stored on the active Instance's default
		/// debugger, where GetManagedConnectionForConfig reads it, and the result is false.
		/// </summary>
		public bool ConnectionSuccess
		{
			get
			{
				try
				{
					Guid crmUserId = Guid.Empty;
					if (this.CrmCommunicator != null)
					{
						if (this.CrmCommunicator.GetCurrentCrmUser() != null)
						{
							Guid temp = this.CrmCommunicator.GetCurrentCrmUser().UserId;
							crmUserId = temp;
						}
					}

					return !(crmUserId == Guid.Empty);
				}
				catch (Exception ex)
				{
					System.Diagnostics.Trace.WriteLine("-- Exception while initializing. RetieveCurrentCrmUser -- " + ex.Message);
					Instance.DefaultDebugger.LastException = ex;
				}

				return false;
			}
		}

		/// <summary>
		/// Defaults to 1033. GetLanguageCodeId, SetLanguageCodeId and LanguageCodeID all read or
		/// write this one field.
		/// </summary>
		private int lcid = 1033;
		internal int GetLanguageCodeId()
		{
			return this.lcid;
		}
		internal void SetLanguageCodeId(int languageCodeId)
		{
			this.lcid = languageCodeId;
		}

		public int LanguageCodeID
		{
			get
			{
				return this.lcid;
			}
			set
			{
				this.lcid = value;
			}
		}

		#endregion


		/// <summary>
		/// Returns a connection. this will auto-initialize a connection according to the entities registried.
		/// </summary>
		public static ManagedConnection GetManagedConnection(
			eProduct inProduct, eProductType inProductType, bool createImmediate, InitParameters inInitParameters)
		{
			// Delegates to the full overload as a shared, non-isolated connection.
			return GetManagedConnection(inProduct, inProductType, createImmediate, false, false, inInitParameters);
		}

		public static ManagedConnection GetManagedConnection(eProduct inProduct, eProductType inProductType)
		{
			return GetManagedConnection(inProduct, inProductType, false);
		}

		/// <summary>
		/// Returns a connection. this will auto-initialize a connection according to the entities registried.
		/// </summary>
		public static ManagedConnection GetManagedConnection(eProduct inProduct, eProductType inProductType, bool createImmediate, bool refreshToken = true)
		{
			return GetManagedConnection(inProduct, inProductType, createImmediate, false, false, null, refreshToken);
		}

		/// <summary>
		/// Returns an isolated connection. this will auto-initialize a connection according to the entities registried.
		/// </summary>
		public static ManagedConnection GetIsolatedConnection(eProduct inProduct, eProductType inProductType, bool createImmediate)
		{
			// Isolated with refreshToken false and no parameters. The new instance's
			// InitParameters stay null, so its CrmCommunicator returns null until a caller assigns
			// parameters.
			return GetManagedConnection(inProduct, inProductType, createImmediate, false, true, refreshToken:false);
		}

		/// <summary>
		/// Returns a connection. this will auto-initialize a connection according to the entities registried.
		/// </summary>
		public static ManagedConnection GetManagedConnection(eProduct inProduct, eProductType inProductType, bool createImmediate, bool activateDebugging, bool inIsolated = false, InitParameters inInitParameters = null, bool refreshToken = true)
		{
			// Configures and returns the shared Instance under the lock: product, type, the static
			// credentials flag, RefreshToken, then RegistryRoot. That order matters because
			// RegistryRoot builds InitParameters with the current RefreshToken. A passed parameter
			// set only chooses the profile for the shared Instance, and the isolated path still
			// applies these settings to the shared Instance first.
			lock (_connectionLockInstance)
			{
				// Get product (Settings Management)
				Instance.requestedProduct = inProduct;
				// Get producttype (Client/Server)
				Instance.requestedType = inProductType;
				// Set send token flag depending on product type
				if (inProductType == eProductType.standAloneClient)
				{
					// Send token multiple times
					CrmService2011.AutomaticCredentialsUpdate = true;
				}
				else
				{
					// Any other product type turns the flag off. It is static, so the most recent
					// factory call decides it for every connection.
					CrmService2011.AutomaticCredentialsUpdate = false;
				}

				Instance.RefreshToken = refreshToken;

				if (inInitParameters != null)
				{
					Instance.RegistryRoot = inInitParameters.ActiveProfile;
				}
				else
                {
					Instance.RegistryRoot = DPController.DPRegistryController.ActiveProfile;
				}

				// The isolated instance is neither registered nor activated, and it receives the
				// passed parameters only when some were given.
				if (inIsolated)
                {
					// Create a full new instance and return its reference
					ManagedConnection newInstance = new ManagedConnection();
					if (inInitParameters != null)
					{
						newInstance.InitParameters = inInitParameters;
					}
					newInstance.requestedProduct = inProduct;
					newInstance.requestedType = inProductType;
					if (createImmediate == true)
					{
						_ = newInstance.CrmCommunicator;
					}
					return newInstance;
				}

				// createImmediate forces the communicator to be built now rather than on first
				// use.
				if (createImmediate == true)
				{
					_ = Instance.CrmCommunicator;
				}

				if (Debugger.DebuggingIsActive)
				{
					Instance.DebugMsg("Done");
				}
				return Instance;
			}
		}

		public static ManagedConnection GetIsolatedManagedConnection(bool createImmediate, bool activateDebugging, InitParameters inInitParameters)
        {
			lock (_connectionLockInstance)
			{
                if (inInitParameters == null)
                {
					throw new ArgumentNullException("inInitParameters", "inInitParameters cannot be null on getting isolated connection!");
				}

				// Create a full new instance and return its reference
				ManagedConnection newInstance = new ManagedConnection();
				// RefreshToken false is set before RegistryRoot, so the interim parameters are
				// built with it.
				newInstance.RefreshToken = false;
				// RegistryRoot is set first, because it builds new InitParameters from the active
				// profile. The caller's parameters are then assigned over them.
				newInstance.RegistryRoot = inInitParameters.ActiveProfile;
				if (inInitParameters != null)
				{
					newInstance.InitParameters = inInitParameters;
				}
				if (createImmediate == true)
				{
					_ = newInstance.CrmCommunicator;
				}
				return newInstance;
			}
        }

		/// <summary>
		/// Returns a connection. this will auto-initialize a connection according to the entities registried.
		/// </summary>
		public static ManagedConnection GetManagedConnection(eProduct inProduct, eProductType inProductType, string inActiveProfile)
		{
			// Like the main overload, but it always builds the communicator and leaves
			// RefreshToken as the previous call set it.
			lock (_connectionLockInstance)
			{
				// Get product (Settings Management)
				Instance.requestedProduct = inProduct;
				// Get producttype (Client/Server)
				Instance.requestedType = inProductType;
				// Set send token flag depending on product type
				if (inProductType == eProductType.standAloneClient)
				{
					// Send token multiple times
					CrmService2011.AutomaticCredentialsUpdate = true;
				}
				else
				{
					CrmService2011.AutomaticCredentialsUpdate = false;
				}

				Instance.RegistryRoot = inActiveProfile;

				_ = Instance.CrmCommunicator;

				if (Debugger.DebuggingIsActive)
				{
					Instance.DebugMsg("Done");
				}
				return Instance;
			}
		}

		/// <summary>
		/// Returns a connection. this will auto-initialize a connection according to the entities registried.
		/// </summary>
		public static ManagedConnection GetManagedConnection(eProduct inProduct, eProductType inProductType, string inActiveProfile, string inOverrideOrgname)
		{
			lock (_connectionLockInstance)
			{
				// Get product (Settings Management)
				Instance.requestedProduct = inProduct;
				// Get producttype (Client/Server)
				Instance.requestedType = inProductType;
				// Set send token flag depending on product type
				if (inProductType == eProductType.standAloneClient)
				{
					// Send token multiple times
					CrmService2011.AutomaticCredentialsUpdate = true;
				}
				else
				{
					CrmService2011.AutomaticCredentialsUpdate = false;
				}

				Instance.RegistryRoot = inActiveProfile;

				// The override is written into the parameters before connecting. When the profile
				// equals the current one, RegistryRoot keeps the existing parameters, so the
				// override persists in them.
				Instance.InitParameters.OrganisationName = inOverrideOrgname;
				_ =Instance.CrmCommunicator;

				if (Debugger.DebuggingIsActive)
				{
					Instance.DebugMsg("Done");
				}
				return Instance;
			}
		}

		/// <summary>
		/// Handles the CRM connection initialization
		/// </summary>
		/// <param name="inProduct"></param>
		/// <param name="inProductType"></param>
		/// <param name="inActivateDebugging"></param>
		/// <param name="inCheckForPluginRights"></param>
		public static ManagedConnection GetManagedConnectionForConfig(eProduct inProduct, eProductType inProductType, bool inActivateDebugging, bool inCheckForPluginRights)
        {
			return GetManagedConnectionForConfig(inProduct, inProductType, inActivateDebugging, inCheckForPluginRights, null, false, false, false);
		}

		/// <summary>
		/// Handles the CRM connection initialization
		/// </summary>
		/// <param name="inProduct"></param>
		/// <param name="inProductType"></param>
		/// <param name="inActivateDebugging"></param>
		/// <param name="inCheckForPluginRights"></param>
		/// <param name="inOrganizationName"></param>
		/// <param name="inAllowContinueWithoutSavedProfile"></param>
		/// <param name="forceConnectionDialog"></param>
		/// <param name="startedFromOrgBrowser"></param>
		/// <returns></returns>
		[MethodName("GetManagedConnectionForConfig")]
		public static ManagedConnection GetManagedConnectionForConfig(eProduct inProduct, eProductType inProductType
			, bool inActivateDebugging, bool inCheckForPluginRights, string inOrganizationName
			, bool inAllowContinueWithoutSavedProfile, bool forceConnectionDialog, bool startedFromOrgBrowser = false)
		{
			// Interactive setup path. It gets the shared connection, recovers a failed login or a
			// forced dialog through the login form, fixes the organization, then repeats role and
			// language checks until they pass or the user quits. For non-standalone products it
			// also verifies the required solution. Returns null on a cancelled dialog, a failed
			// solution check or a suppressed exception.
			lock (_connectionLockInstance)
			{
				// Sets the process-wide debugging switch from the argument, which affects all
				// instances.
				Debugger.DebuggingIsActive = inActivateDebugging;
				IDebugger debug = null;

				if (Debugger.DebuggingIsActive)
				{
					debug = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("GetManagedConnectionForConfig");
				}

				try
				{
					if (Debugger.DebuggingIsActive && debug != null)
					{
						debug.Information("START");
						debug.Information("InitParamType:" + inProductType);
						debug.Information("Activate Debugging: " + inActivateDebugging.ToString());
						debug.Information("Check for plugin rights: " + inCheckForPluginRights.ToString());
						debug.Information("Orgname to connect to: " + inOrganizationName);
						debug.Information("Allow continue w/o profile: " + inAllowContinueWithoutSavedProfile.ToString());
						debug.Information("Force Connection Dialog: " + forceConnectionDialog.ToString());
						debug.Information("Started from Org Browser: " + startedFromOrgBrowser.ToString());
					}

					ManagedConnection returnValue = null;
					CrmConnection_RaiseMessage("GetManagedConnection calling", debug);
					returnValue = GetManagedConnection(inProduct, inProductType, false, refreshToken:true);
					returnValue.EnvironmentExitCode = 0;
					CrmConnection_RaiseMessage("GetManagedConnection done", debug);

					if (inProductType == eProductType.standAloneClient)
					{
						try
						{
							// A standalone client takes the organization from the profile and
							// ignores the argument.
							inOrganizationName = returnValue.InitParameters.OrganisationName;
						}
						catch { }
					}

					if (!forceConnectionDialog)
					{
						if (returnValue.ConnectionSuccess == false)
						{
							if (Debugger.DebuggingIsActive && debug != null)
							{
								debug.Information("Connection was not successfully");
							}

							// The debugger may have recorded a LastException while testing the
							// connection. ConnectionSuccess stores one when GetCurrentCrmUser
							// throws.
							Exception ex = Instance.DefaultDebugger.LastException;
							string message = ex?.Message;
							if (ex?.InnerException != null)
							{
								message = message + System.Environment.NewLine + ex.InnerException.Message;
							}

							DPController.DPUIController.RaiseMessageBoxShowEvent(
								new DPController.DPUIController.MessageBoxShowEventArgs(
									"Could not connect to CRM!\n\nReason: " + ex?.Message
									, "Could not connect to CRM!"
									, MessageBoxButtons.OK
									, MessageBoxIcon.Exclamation));

							// Start ConnectionDialog.
							InitParameters tempParams = null;
							if (Debugger.DebuggingIsActive && debug != null)
							{
								debug.Information("Start login dialog");
							}
							// Shows the dialog preset with the current parameters. The chosen
							// parameters replace the field directly, and ResetConnection applies
							// them.
							tempParams = returnValue.ShowConnectionDialog(false, returnValue.initParam, inAllowContinueWithoutSavedProfile);
							if (tempParams == null)
							{
								return null;
							}
							returnValue.initParam = tempParams;
							returnValue.ResetConnection();
						}

						if (Debugger.DebuggingIsActive && debug != null)
						{
							debug.Information("Request Org Name:" + inOrganizationName);
						}
						// Without an organization name the user picks one; otherwise the name
						// serves as both unique and friendly name.
						if (string.IsNullOrEmpty(inOrganizationName))
						{
							if (Debugger.DebuggingIsActive && debug != null)
							{
								debug.Information("Prompt User to select Organization");
							}
							Microsoft.Xrm.Sdk.Discovery.OrganizationDetail d = returnValue.ShowOrganizationSelector();
							if (d == null)
							{
								return null;
							}

							returnValue.InitParameters.OrganisationName = d.UniqueName;
							returnValue.InitParameters.OrganisationFriendlyName = d.FriendlyName;
						}
						else
						{
							returnValue.InitParameters.OrganisationName = inOrganizationName;
							returnValue.InitParameters.OrganisationFriendlyName = inOrganizationName;
						}

						returnValue.ResetConnection();
					}
					else
					{
						InitParameters tempParams = null;

						tempParams = returnValue.ShowConnectionDialog(false, returnValue.initParam, inAllowContinueWithoutSavedProfile);
						if (tempParams == null)
						{
							return null;
						}
						returnValue.initParam = tempParams;
						returnValue.ResetConnection();
					}

					CrmConnection_RaiseMessage("Connection established.", debug);

					bool needInit = false;
					bool organizationLanguageOK = false;

					// For a standalone client both flags start true, as does hasRequiredRole, so
					// the check loop below is skipped. Other products start with needInit false
					// and enter it.
					if (inProductType == eProductType.standAloneClient)
					{
						CrmConnection_RaiseMessage("ADD_UNOBVIOUS This is a standalone client. We can check Version number without prompt.", debug);
						//We are a standalone client. we can check the version number without prompting the user.
						needInit = true;
						organizationLanguageOK = true;
					}

					CrmConnection_RaiseMessage("ADD_UNOBVIOUS Ensure Connection when user has already changed without Ping", debug);
					// Ensure connection when user has already changed without Ping

					bool hasRequiredRole = true;
					Guid crmUserId = Guid.Empty;
					// A failing user lookup shows an error and ends the process with -42. When
					// started from the org browser, the exit code is set instead and the flow
					// continues into the checks.
					try
					{
						crmUserId = returnValue.CrmCommunicator.GetCurrentCrmUser().UserId;
						CrmConnection_RaiseMessage("User connected to organization with userid: " + crmUserId.ToString(), debug);
					}
					catch (Exception ex)
					{
						string errorMessage = "An unexpected error occurred while attempting to connect to CRM organization named: [";
						errorMessage += Environment.NewLine + Environment.NewLine;

						if (ex is FaultException<OrganizationServiceFault>)
						{
							errorMessage += Environment.NewLine + ((FaultException<OrganizationServiceFault>)ex).Detail.ErrorCode;
							errorMessage += Environment.NewLine + ((FaultException<OrganizationServiceFault>)ex).Detail.Message;
						}
						else
						{
							errorMessage += ex.Message;
						}
						MessageBox.Show(errorMessage, "Connection error to " + inOrganizationName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

						if (startedFromOrgBrowser)
						{
							returnValue.EnvironmentExitCode = -42;
						}
						else
						{
							Environment.Exit(-42);
						}
					}

					// Each pass recomputes all three checks. The loop ends when all of them pass,
					// or leaves through process exit, Cancel or a null dialog result.
					while (!needInit || !organizationLanguageOK || !hasRequiredRole)
					{
						hasRequiredRole = true;
						Dictionary<Guid, bool> FoundRoles = null;
						// needInit means the user holds the configuration roles. With plugin
						// checks it also requires the isolated plugin roles, and for standard or
						// hosted connections hasRequiredRole requires the right to install
						// plugins.
						needInit = PrivilegeManagement.UserHasConfigRoles(returnValue.CrmCommunicator.GetCurrentCrmUser().UserId, out FoundRoles, returnValue);
						if (inCheckForPluginRights)
						{
							needInit &= PrivilegeManagement.UserHasIsolatedPluginRoles(returnValue.CrmCommunicator.GetCurrentCrmUser().UserId, out FoundRoles, returnValue);
							if (returnValue.InitParameters.CrmConnectionType == ALVORIA.CrmDataProvider.Helper.Definitions.eCrmConnectionType.crmStandard
								|| returnValue.InitParameters.CrmConnectionType == ALVORIA.CrmDataProvider.Helper.Definitions.eCrmConnectionType.crmHosted)
							{
								hasRequiredRole = PrivilegeManagement.IsUserAbleToInstallPlugin(returnValue);
								if (Debugger.DebuggingIsActive)
								{
									if (debug != null)
									{
										debug.Information("Has role to install plugins is: " + hasRequiredRole.ToString());
									}
								}
							}
							else
							{
								if (Debugger.DebuggingIsActive)
								{
									if (debug != null)
									{
										debug.Information("Not offline or AD - skip plugin roles");
									}
								}
							}
						}

						// Drops the cached user cultures so the language check reads fresh
						// settings after a reconnect.
						returnValue.ResetLocalizedInfo();

						int OrgLCID = 1033;
						int FallbackLCID = 1033;
						try
						{
							QueryExpression qsettings = new QueryExpression("organization");
							qsettings.ColumnSet = new ColumnSet(true);

							if (Debugger.DebuggingIsActive)
							{
								if (debug != null)
								{
									debug.Information("Retrieving Organization language");
								}
							}

							EntityCollection results = returnValue.CrmCommunicator.RetrieveMultiple(qsettings);
							if (Debugger.DebuggingIsActive)
							{
								if (debug != null)
								{
									debug.Information("Items retrieved: " + results.Entities.Count);
								}
							}

							// Takes languagecode from the first organization record. On failure
							// OrgLCID stays 1033 and OrganizationCulture keeps its earlier value.
							OrgLCID = (int)results.Entities[0].Attributes["languagecode"];
							if (Debugger.DebuggingIsActive)
							{
								if (debug != null)
								{
									debug.Information("OrgLCID: " + OrgLCID);
								}
							}

							returnValue.OrganizationCulture = new CultureInfo(OrgLCID);

							if (Debugger.DebuggingIsActive)
							{
								if (debug != null)
								{
									debug.Information("Organization Culture Name" + OrgLCID);
								}
							}
						}
						catch (Exception ex)
						{
							if (Debugger.DebuggingIsActive)
							{
								if (debug != null)
								{
									debug.Error("Failed retrieving user language. " + ex.Message);
								}
							}
						}

						FallbackLCID = OrgLCID;
						// The user's UI culture LCID is used unless reading it recorded a
						// LanguageException. In that case the organization LCID is used and a
						// warning is shown.
						FallbackLCID = returnValue.CRMLocalizedUserCultureInfo.LCID;
						if (returnValue.LanguageException != null)
						{
							FallbackLCID = OrgLCID;
							MessageBox.Show(
								"A language error occured. Falling back to organizational language:"
								+ Environment.NewLine + "Org Language is:" + returnValue.OrganizationCulture.DisplayName + " - (" + OrgLCID + ")" + Environment.NewLine + "Detail:" + returnValue.LanguageException.Message
								,"Operational warning", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						}
						if (Debugger.DebuggingIsActive)
						{
							if (debug != null)
							{
								debug.Information("FALLING BACK TO LCID:" + FallbackLCID);
							}
						}

						// Example: organization 1033 with user UI 1031 fails the check, and both
						// 1033 passes. A language exception also passes, since the fallback then
						// equals the organization LCID.
						organizationLanguageOK = (FallbackLCID == OrgLCID);

						if (!needInit || !organizationLanguageOK || !hasRequiredRole)
						{
							// Close splash screen - its defect on this point.
							SplashScreen.CloseForm();

							string message = string.Empty;
							string hintString = "Login to different CRM Organization";
							if (startedFromOrgBrowser)
							{
								hintString = "Select different CRM Organization";
							}
							MessageBoxButtons mButton = MessageBoxButtons.OKCancel;
							string checkFailedOrgName = inOrganizationName;
							if (string.IsNullOrEmpty(inOrganizationName))
							{
								checkFailedOrgName = returnValue.InitParameters.OrganisationName;
							}
							// The message reports the first failing check, in the order roles,
							// language, plugin rights.
							if (!needInit)
							{
								message = "Setting this module is not allowed in this organization." + Environment.NewLine + Environment.NewLine + "If you are ok with this you may continue loading the module without this organization being updated." + Environment.NewLine + "Canceling will exit the module.";
							}
							else if (!organizationLanguageOK)
							{
								message = "Language Mismatch: the connection language differs from the organization language. Cancel will exit the application.";
							}
							else if (!hasRequiredRole)
							{
								message = "You must be part of the configuration role in order to use this application in configuration mode. Please " + hintString;
							}

							// When the user chooses Cancel from the org browser, the exit code
							// is set and the connection is returned without further checks.
							if (MessageBox.Show(message, "CRM Setup required for " + checkFailedOrgName, mButton, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
							{
								if (startedFromOrgBrowser)
								{
									returnValue.EnvironmentExitCode = -42;
									return returnValue;
								}
								else
								{
									// Outside the org browser, Cancel ends the process.
									Environment.Exit(-42);
								}
							}
							else
							{
								InitParameters tempParams = null;

								// Start Login Dialog
								tempParams = returnValue.ShowConnectionDialog(false);
								if (tempParams == null)
								{
									return null;
								}

								returnValue.ResetConnection(tempParams);
								returnValue.ResetLocalizedInfo();

								// Cleared so the loop condition holds and every check runs again
								// against the new login.
								needInit = false;
								organizationLanguageOK = false;
								hasRequiredRole = false;
							}
						}
					}

					CrmConnection_RaiseMessage("User Connected Successfully", debug);

					// Check for Version
					if (inProductType != eProductType.standAloneClient)
					{
						// Non-standalone products require the managed solution file at
						// RequiredEntityVersion, imported as protected and overwriting unmanaged
						// customizations. A failed verification returns null.
						InstallFramework.InfoContainer.RequiredSolutionInfoContainer reqInfo;
						reqInfo = new RequiredSolutionInfoContainer();
						reqInfo.ImportAsProtected = true;
						reqInfo.RequiredVersion = ManagedConnection.RequiredEntityVersion;

						reqInfo.SolutionFile = "rollup4_managed.zip";
						reqInfo.OverwriteUnmanagedCustomizations = true;

						CrmConnection_RaiseMessage("Performing check and install", debug);

						if (!InstallManager.Instance.ProcessSolutionVerification(reqInfo, false, returnValue))
						{
							CrmConnection_RaiseMessage("Returning false", debug);
							return null;
						}
					}
					else
					{
						CrmConnection_RaiseMessage("Standalone client", debug);
					}

					// Returns the shared Instance, the same object GetManagedConnection returned
					// above, since activation needs the lock this thread holds.
					ManagedConnection r = Instance;
					if (Debugger.DebuggingIsActive && debug != null)
					{
						if (r != null)
						{
							debug.Information("Result: " + r.ToString());
						}
						else
						{
							debug.Information("Result: NULL");
						}
					}

					return r;
				}
				catch (Exception ex)
				{
					if (Debugger.DebuggingIsActive && debug != null)
					{
						debug.Error(ex);
						for (Exception iEx = ex.InnerException; iEx != null; iEx = iEx.InnerException)
						{
							debug.InnerError(iEx);
						}
						debug.LastException = ex;
					}
					if (Debugger.ThrowOnException)
					{
						throw ex;
					}

					if (Debugger.DebuggingIsActive && debug != null)
					{
						debug.Information("END - NULL");
					}

					return null;
				}
				finally
				{
					if (Debugger.DebuggingIsActive && debug != null)
					{
						debug.StopMemberDebugging();
					}
				}
			} // END LOCK
		}



		public static string GetWindowsVersion()
		{
			return Environment.OSVersion.VersionString;
		}

		/// <summary>
		/// Checks only that Environment.OSVersion reports platform Win32NT with major version 6.
		/// </summary>
		public static bool IsWindowsServer2008
		{
			get
			{
				OperatingSystem os = Environment.OSVersion;
				if (os.Version.Major == 6)
				{
					if (os.Platform == PlatformID.Win32NT)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Two-letter ISO name of the user's culture, e.g. 'de' for 1031. Null when no culture is
		/// available or reading fails.
		/// </summary>
		public string CRMLocalizedUserLanguage
		{
			get
			{
				try
				{
					if (this.CRMLocalizedUserCultureInfo != null)
					{
						return this.CRMLocalizedUserCultureInfo.TwoLetterISOLanguageName;
					}
				}
				catch
				{
				}
				return null;
			}
		}

		/// <summary>
		/// LCID of the user's culture, or 0 when none is available or reading fails.
		/// </summary>
		public int CRMLocalizedUserLanguageCode
		{
			get
			{
				if (Debugger.DebuggingIsActive)
				{
					Instance.DebugMsg("CRMLocalizedUserLanguage >>> CODE");
				}
				try
				{
					if (this.CRMLocalizedUserCultureInfo != null)
					{
						return this.CRMLocalizedUserCultureInfo.LCID;
					}
				}
				catch
				{
				}
				return 0;
			}
		}

		/// <summary>
		/// Exception from the last CRMLocalizedUserCultureInfo read, cleared at the start of each
		/// read. GetManagedConnectionForConfig uses it to fall back to the organization language.
		/// </summary>
		public Exception LanguageException
		{
			get
			{
				return this.langEx;
			}
			set
			{
				this.langEx = value;
			}
		}
		private Exception langEx = null;

		public Exception LanguageException2
		{
			get
			{
				return this.langEx2;
			}
			set
			{
				this.langEx2 = value;
			}
		}
		private Exception langEx2 = null;

		/// <summary>
		/// Set by GetManagedConnectionForConfig from the organization's language code; the culture
		/// properties fall back to it.
		/// </summary>
		public CultureInfo OrganizationCulture
		{
			get
			{
				return this.orgCulture;
			}
			set
			{
				this.orgCulture = value;
			}
		}
		private CultureInfo orgCulture = null;

		/// <summary>
		/// Reads the user's UI language from a CrmService2011 communicator and caches a positive
		/// LCID as a culture. Missing or non-positive values and exceptions return the organization
		/// culture or 1033 without caching. With any other communicator type, the result stays null
		/// until ApplyLcid sets one.
		/// </summary>
		public CultureInfo CRMLocalizedUserCultureInfo
		{
			get
			{
				this.LanguageException = null;

				if (Debugger.DebuggingIsActive)
				{
					Instance.DebugMsg("CRMLocalizedUserCultureInfo >>>");
				}
				try
				{
					if (this.localizedCultureInfo == null)
					{
						if (Debugger.DebuggingIsActive)
						{
							Instance.DebugMsg("loc cInfo is null");
						}
						if (this.CrmCommunicator is CrmService2011)
						{
							if (Debugger.DebuggingIsActive)
							{
								Instance.DebugMsg("connect is CrmService2011");
							}
							int UILanguageId = -1;

							// Reading CrmCommunicator may build the connection; the provider's
							// UserSettings supplies the UI language ID.
							int? o = (this.CrmCommunicator as CrmService2011).UserSettings.UILanguageId;
							if (o.HasValue)
							{
								UILanguageId = o.Value;
							}
							else
							{
								return this.OrganizationCulture ?? new CultureInfo(1033);
							}

							if (Debugger.DebuggingIsActive)
							{
								Instance.DebugMsg("UIn is: " + UILanguageId);
							}

							if (UILanguageId > 0)
							{
								this.localizedCultureInfo = CultureInfo.GetCultureInfo(UILanguageId);
							}
							else
							{
								if (this.OrganizationCulture != null)
								{
									if (Debugger.DebuggingIsActive)
									{
										Instance.DebugMsg("Returning OrgCInfo" + this.OrganizationCulture.Name);
									}
									return this.OrganizationCulture;
								}
								return new CultureInfo(1033);
							}
						}
					}
				}
				catch (Exception ex)
				{
					if (Debugger.DebuggingIsActive)
					{
						Instance.DebugMsg("Exception retrieveing language");
					}
					this.LanguageException = ex;
					if (this.OrganizationCulture != null)
					{
						if (Debugger.DebuggingIsActive)
						{
							Instance.DebugMsg("Returning OrgCInfo" + this.OrganizationCulture.Name);
						}
						return this.OrganizationCulture;
					}
					return new CultureInfo(1033);
				}

				return this.localizedCultureInfo;
			}
		}
		private CultureInfo localizedCultureInfo = null;

		/// <summary>
		/// Takes the UI language the provider read for the user, so the localized culture needs
		/// no further lookup; zero, a negative value or an unknown LCID leaves it to be looked up.
		/// </summary>
		internal void ApplyLcid(int inLcid)
		{
			try
			{
				if (inLcid > 0)
				{
					this.localizedCultureInfo = CultureInfo.GetCultureInfo(inLcid);
				}
			}
			catch (CultureNotFoundException)
			{
			}
		}

		/// <summary>
		/// Same shape as CRMLocalizedUserCultureInfo, but it reads the user's locale ID and has its
		/// own cache and LanguageException2.
		/// </summary>
		public CultureInfo CRMLocalizedUserCultureInfo2
		{
			get
			{
				this.LanguageException2 = null;

				if (Debugger.DebuggingIsActive)
				{
					Instance.DebugMsg("CRMLocalizedUserCultureInfo >>>");
				}
				try
				{
					if (this.localizedCultureInfo2 == null)
					{
						if (Debugger.DebuggingIsActive)
						{
							Instance.DebugMsg("loc cInfo is null");
						}
						if (this.CrmCommunicator is CrmService2011)
						{
							if (Debugger.DebuggingIsActive)
							{
								Instance.DebugMsg("connect is CrmService2011");
							}
							int locale = -1;

							int? o = (this.CrmCommunicator as CrmService2011).UserSettings.LocaleId;
							if (o.HasValue)
							{
								locale = o.Value;
							}
							else
							{
								return this.OrganizationCulture ?? new CultureInfo(1033);
							}

							if (Debugger.DebuggingIsActive)
							{
								Instance.DebugMsg("Locale is: " + locale);
							}

							if (locale > 0)
							{
								this.localizedCultureInfo2 = CultureInfo.GetCultureInfo(locale);
							}
							else
							{
								if (this.OrganizationCulture != null)
								{
									if (Debugger.DebuggingIsActive)
									{
										Instance.DebugMsg("Returning OrgCInfo" + this.OrganizationCulture.Name);
									}
									return this.OrganizationCulture;
								}
								return new CultureInfo(1033); // default to en-US
							}
						}
					}
				}
				catch (Exception ex)
				{
					if (Debugger.DebuggingIsActive)
					{
						Instance.DebugMsg("Exception retrieveing language");
					}
					this.LanguageException2 = ex;
					if (this.OrganizationCulture != null)
					{
						if (Debugger.DebuggingIsActive)
						{
							Instance.DebugMsg("Returning OrgCInfo" + this.OrganizationCulture.Name);
						}
						return this.OrganizationCulture;
					}
					return new CultureInfo(1033);
				}

				return this.localizedCultureInfo2;
			}
		}
		private CultureInfo localizedCultureInfo2 = null;

		/// <summary>
		/// Clears the provider's user settings and both culture caches so the next reads fetch
		/// again. Reading CrmCommunicator here may build the connection.
		/// </summary>
		public void ResetLocalizedInfo()
		{
			CrmService2011 cs = this.CrmCommunicator as CrmService2011;

			if (cs != null)
			{
				cs.UserSettings = null;
			}

			this.localizedCultureInfo = null;
			this.localizedCultureInfo2 = null;
		}

		/// <summary>
		/// Settings entity that UseFetchOptimizer and EnableFetchSplitting consult while their
		/// flags are null.
		/// </summary>
		public SettingsEntity SettingsCache
		{
			get
			{
				return this.settingsCache;
			}
			set
			{
				this.settingsCache = value;
			}
		}
		private SettingsEntity settingsCache = null;

		/// <summary>
		/// Set by Ping, and configmanager, if null this value will be overwritten with the result of the query!
		/// </summary>
		public bool? OptimizerDisabled { get; set; }

		/// <summary>
		/// With OptimizerDisabled null, parses the EnableExperimentalPreEmptiveFetch setting:
		/// 'true' caches OptimizerDisabled as false and returns true. An unparsable value, or no
		/// settings at all, returns false without caching, so the setting is parsed again on the
		/// next read.
		/// </summary>
		public bool UseFetchOptimizer
		{
			get
			{
				if (this.OptimizerDisabled == null)
				{
					if (this.SettingsCache != null)
					{
						bool value;
						if (bool.TryParse(this.SettingsCache.GetValue(SimpleSettings.eSimpleSettingKeys.EnableExperimentalPreEmptiveFetch), out value))
						{
							this.OptimizerDisabled = !value;
							return value;
						}
						return false;
					}
					return false;
				}
				return !(bool)this.OptimizerDisabled;
			}
		}

		public bool? FetchSplittingEnabled
		{
			get
			{
				return this.fetchSplittingEnabled;
			}
			set
			{
				this.fetchSplittingEnabled = value;
			}
		}
		private bool? fetchSplittingEnabled = true;

		/// <summary>
		/// A null flag reads the EnableFetchSpliting setting and caches a parsed value. It falls
		/// back to true when there are no settings or the value does not parse.
		/// </summary>
		public bool EnableFetchSplitting
		{
			get
			{
				if (this.FetchSplittingEnabled == null)
				{
					if (this.SettingsCache != null)
					{
						bool value;
						if (bool.TryParse(this.SettingsCache.GetValue(SimpleSettings.eSimpleSettingKeys.EnableFetchSpliting), out value))
						{
							this.FetchSplittingEnabled = value;
							return value;
						}
						return true;
					}
					return true;
				}
				return (bool)this.FetchSplittingEnabled;
			}
		}

		/// <summary>
		/// Returns the SHA1 result that SimpleSettings computes for the input.
		/// </summary>
		public static string SaveString(string inString)
		{
			return SimpleSettings.SHA1(inString);
		}

		/// <summary>
		/// Read delegate handed to MsGraphCache; goes through the current communicator.
		/// </summary>
		private EntityCollection CrmCommunicator_ActuallyRetrieveMultiple(QueryBase query)
		{
			return this.CrmCommunicator.RetrieveMultiple(query);
		}

		/// <summary>
		/// Write delegate handed to MsGraphCache. It first ensures the MergeCenter settings entity
		/// exists for this organization, then upserts the key into the global settings.
		/// </summary>
		private bool Upsert(String key, String value)
		{
			SettingsEntity.CreateOrRetrieveSettingsEntityCrmDirect(eProduct.MergeCenter, this, this.InitParameters?.OrganisationName);
			return SimpleSettings.Upsert(eProduct.GlobalSettings, key, this, value);
		}

		/// <summary>
		/// Adds an empty RibbonDiffXml section right after the entity's EntityInfo node, for an
		/// entity that has none yet.
		/// </summary>
		internal void CreateCustomAction(System.Xml.XmlNode entityInfoNode, string entityName)
		{
			entityInfoNode.ParentNode.InsertAfter(entityInfoNode.OwnerDocument.CreateElement("RibbonDiffXml"), entityInfoNode);
		}

		/// <summary>
		/// RetryOnConnectionError returns this handler's answer as its own result.
		/// </summary>
		public delegate bool ConnectionErrorNoRetry(Exception ex);

		public delegate void CriticalExceptionEncountered(Exception ex, string msg, string method);

		public delegate void MessageEvent(string inMessage);

		public delegate void NotificationEvent();

		/// <summary>
		/// Connection dialog choices, numbered 0 to 2.
		/// </summary>
		public enum eConnectionDialogOptions : int
		{
			WebServiceOnly = 0,
			AllConnections = 1,
			AllconnectionsSqlPreferred = 2,
		}
	}
}
