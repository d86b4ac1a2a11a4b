using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALVORIA.MSGraphAPI
{
    /// <summary>
    /// Enhanced addition to MSGraphAPI class to allow for saving "Cache" to CRM and to allow for a little bit more flexability on the calling end (and a little less)
    /// </summary>
    public class MsGraphCache : IGraphApi
    {
        /// <summary>
        /// Both delegates are required by the constructor, which throws ArgumentNullException when
        /// either is null, so later calls use them without checks.
        /// </summary>
        private readonly Func<QueryBase, Microsoft.Xrm.Sdk.EntityCollection> dataReader = null;
        private readonly Func<string, string, bool> settingWriter = null;
        private readonly eProduct parentProduct = eProduct.GlobalSettings;
        /// <summary>
        /// Kept here so that a cache item created later receives the same sink, and the setter also
        /// pushes it to any cache item that already exists.
        /// </summary>
        private Action<string> graphMessageSink = null;
        private IDebugger debug;
        private bool fireAndForget = false;
        private Guid? graphTenantId = null;
        private MsGraphAPI mapiField = null;
        private DateTime lastSettingsRead = DateTime.MinValue;
        /// <summary>
        /// Minutes. While no tenant id is known, settings are read again at most once per this
        /// interval, so frequent Enabled checks don't hit CRM each time.
        /// </summary>
        private int timeBetweenChecks = 60; // reduce number of calls to settings during Enabled checks
        private TeamMemberCacheItem tmCacheItem = null;
        /// <summary>
        /// Guards CreateCache against re-entry. A nested call while a build is running returns null
        /// instead of starting a second build.
        /// </summary>
        private bool cacheCreationInProgress = false;

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="inDataReader">Data serializer</param>
        /// <param name="inSettingsWriter">used for PT Licensing global settings - writes the data</param>
        /// <param name="debug">Optional - supplies a debugger</param>
        public MsGraphCache(Func<QueryBase, Microsoft.Xrm.Sdk.EntityCollection> inDataReader, Func<string, string, bool> inSettingsWriter, eProduct inProduct = eProduct.GlobalSettings, IDebugger debug = null, bool inFireAndForget = false)
        {
            this.dataReader = inDataReader ?? throw new ArgumentNullException(nameof(inDataReader), "Data Reader function for CTOR of MsGraphCache was null");
            this.settingWriter = inSettingsWriter ?? throw new ArgumentNullException(nameof(inSettingsWriter), "Setting writer function for CTOR of MsGraphCache was null");
            this.parentProduct = inProduct;
            this.debug = debug;
            this.FireAndForget = inFireAndForget;
        }

        public Action<string> GraphMessageSink { get => this.graphMessageSink; set { this.graphMessageSink = value; if (this.tmCacheItem != null) { this.tmCacheItem.GraphMessageSink = this.graphMessageSink; } } }

        public bool FireAndForget { get => this.fireAndForget; set => this.fireAndForget = value; }

        /// <summary>
        /// Initializes cache function if needed.
        /// </summary>
        /// <param name="debug"></param>
        public void SetAlternativeDebugger(IDebugger debug)
        {
            // A null argument keeps the current debugger rather than clearing it.
            if (debug != null)
            {
                this.debug = debug;
            }
        }

        /// <summary>
        /// Always false in this implementation, whatever the UPN.
        /// </summary>
        public bool UserIsReadOnlyUsers(string inUpn) { return false; }
        /// <summary>
        /// Fetches User information from Azure *ONLY*
        /// </summary>
        /// <returns></returns>
        public List<User> GetTeamMembersInCrm(ManagedConnection inParsedConnection = null, bool inCreateUserOverview = false, IEnumerable<User> inTMCache = null) => this.GetTeamMembersInCrmInternal(inParsedConnection, inCreateUserOverview);

        /// <summary>
        /// Exposed so it's testable, most of the time this is internal where it can be private and testable.
        /// </summary>
        /// <param name="inParsedConnection"></param>
        /// <param name="inCreateUserOverview"></param>
        /// <returns></returns>
        internal List<User> GetTeamMembersInCrmInternal(ManagedConnection inParsedConnection, bool inCreateUserOverview)
        {
            var debugger = this.debug;

            // Stays null if reading the cache throws, because the catch only logs. Callers must
            // handle a null result.
            List<User> completedUsers = null;
            try
            {
                if (inCreateUserOverview)
                {
                    // The overview list is matched on email address and the team-member list on
                    // UPN, which is why the clipping below compares different fields.
                    completedUsers = TeamMemberCache.AAD_UPNs;
                }
                else
                {
                    completedUsers = TeamMemberCache.TeamMembersUPNs;
                }

                // special user overview for 'fast' UI load
                // this is hit rarely, so doing its own thing w/e hitting CRM 
                if (inParsedConnection != null)
                {
                    // grab CRM domain names
                    var emailMap = inParsedConnection.GetCrmDomainNames(inParsedConnection).Select(d => d.ToLower()).ToList();
                    debugger?.Information("User Analysis found email mapping from CRM as (crm): " + emailMap?.Count);

                    if (Debugger.DebuggingIsActive) { debugger?.Information($"User Analysis found email mapping from CRM as (crm): {emailMap?.Count}.  Unwrapping those now."); }

                    IEnumerable<User> clipped = null;
                    if (inCreateUserOverview)
                    {
                        // Comparison is case-insensitive because both the domain names and the
                        // user values are lower-cased. A user with a null emailAddress or upn
                        // throws here, which the catch swallows and which leaves the result null.
                        clipped = TeamMemberCache.AAD_UPNs.Where(d => emailMap.Contains(d.emailAddress.ToLower()));
                    }
                    else
                    {
                        clipped = TeamMemberCache.TeamMembersUPNs.Where(d => emailMap.Contains(d.upn.ToLower()));
                    }
                    // ToList runs the filter now, so any exception from it is caught here rather
                    // than in the caller.
                    completedUsers = clipped.ToList();
                    if (Debugger.DebuggingIsActive) { debugger?.Information(completedUsers?.Count() + " users that need to be checked"); }
                }
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive) { debugger?.Error("MSGraphCache.GetTeamMembersInCrmInternal Exception was throws during eval", ex); }
            }
            return completedUsers;
        }

        /// <summary>
        /// Wraps settings check for Azure and PowerAdmin Settings
        /// Note that the Guid can be empty IF the plugin hasn't been activated - frequent check of this value is not recommended.
        /// </summary>
        public bool Enabled
        {
            get
            {
                try
                {
                    // Reading GraphTenantId may throw, for example when Guid.Parse gets a
                    // malformed setting. The catch turns that into false.
                    return this.GraphTenantId != Guid.Empty;
                }
                catch { }
                return false;
            }
        }

        /// <summary>
        /// Wraps access to internal functions for AzureID
        /// </summary>
        public Guid GraphTenantId
        {
            get
            {
                // Once a tenant id has been parsed it is kept for the life of this instance and
                // settings are never read again. Only a missing value gets retried.
                if (!this.graphTenantId.HasValue)
                {
                    // With lastSettingsRead at DateTime.MinValue the first call always reads.
                    // After a miss, with the 60-minute default, a read at 10:00 UTC is not
                    // repeated before 11:00 UTC.
                    if (this.lastSettingsRead.AddMinutes(this.timeBetweenChecks) <= DateTime.UtcNow)
                    {
                        // The timestamp is set before the read, so a read that throws also waits
                        // the full interval before the next attempt.
                        this.lastSettingsRead = DateTime.UtcNow;
                        var rrwa = SimpleSettings.RetrieveSingleSettingsKey(ALVORIA.CrmDataProvider.Titan.Settings.eProduct.GlobalSettings, "PTMSGRAPHAPI_TENANTID", this.dataReader, string.Empty, this.debug);

                        if (string.IsNullOrWhiteSpace(rrwa))
                        {
                            // The global setting wins. The product-specific setting is only a
                            // fallback, and it is skipped when the product is itself
                            // GlobalSettings.
                            if (this.parentProduct != eProduct.GlobalSettings)
                            {
                                rrwa = SimpleSettings.RetrieveSingleSettingsKey(this.parentProduct, "PTMSGRAPHAPI_TENANTID", this.dataReader, string.Empty, this.debug);
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(rrwa))
                        {
                            // A non-empty value that is not a GUID throws FormatException out of
                            // this getter.
                            this.graphTenantId = Guid.Parse(rrwa);
                        }
                        else
                        {
                            this.graphTenantId = null;
                        }
                    }
                }
                if (this.graphTenantId.HasValue)
                {
                    return this.graphTenantId.Value;
                }
                return Guid.Empty;
            }
        }

        private MsGraphAPI MGraphAPI
        {
            get
            {
                // Created once with the tenant id known at first use. A tenant id found later does
                // not rebuild this instance.
                this.mapiField ??= new MsGraphAPI(this.GraphTenantId, null, this.debug, false, MsGraphAPI.Scope.Licensing);
                return this.mapiField;
            }
        }

        private TeamMemberCacheItem MGetTeamMembersCache() => new TeamMemberCacheItem(() => this.CreateCache(), this.dataReader, this.settingWriter, this.GraphTenantId, this.GraphMessageSink, () => this.debug);

        public TeamMemberCacheItem TeamMemberCache
        {
            get
            {
                if (this.tmCacheItem != null)
                {
                    this.tmCacheItem.GraphMessageSink = this.GraphMessageSink;
                    //2023-3-23 DCR-16427 found that there is a case where both are false because the initial load probably managed to be locked/contentious.
                    //This triggers a tight loop of automatic re-create until a successful startup.
                    // FIXED: Startup was slow causing the startup to be missed, leading to another RMW scenario, and thus an eventual corruption event
                    // WEB comm will cause CRM to do a RMW write with nothing in the primary 2mb entry causing corruption (as it was slow to load, and isn't related to performance issues)
                    if (!this.tmCacheItem.ExistsInABS && !this.tmCacheItem.ExistsInCrm)
                    {
                        // A cache item that is in neither ABS nor CRM is thrown away after 2
                        // minutes so it gets re-created. Before that, the same item is reused so
                        // that startup doesn't loop.
                        if (this.tmCacheItem.CreatedOn.AddMinutes(2) < DateTime.UtcNow)
                        {
                            this.tmCacheItem = null;
                        }
                    }
                }
                if (this.tmCacheItem == null)
                {
                    this.tmCacheItem = this.MGetTeamMembersCache();
                    if (!this.tmCacheItem.ExistsInCrm)
                    {
                        // When the cache is in ABS but not in CRM, it is written to the immediate
                        // setting and returned without waiting for a build.
                        if (this.tmCacheItem.ExistsInABS)
                        {
                            this.settingWriter?.Invoke("PTMSGRAPHAPI_IMMEDIATE", this.tmCacheItem.Base64Cipher);
                            return this.tmCacheItem;
                        }
                        // Neither store has the cache, so wait for a build (or start one,
                        // depending on FireAndForget) before returning.
                        this.tmCacheItem.AwaitCache(this.settingWriter, this.FireAndForget);
                        return this.tmCacheItem;
                    }
                    this.tmCacheItem.VerifyCache(this.settingWriter, this.FireAndForget);
                }
                else
                {
                    this.tmCacheItem.VerifyCache(this.settingWriter, this.FireAndForget);
                }
                return this.tmCacheItem;
            }
        }

        /// <summary>
        /// Each access goes through TeamMemberCache, so it may create or verify the cache first.
        /// </summary>
        public SkuLicense SkuLicense => this.TeamMemberCache.SkuLicense;

        /// <summary>
        /// Interop method to have SPECIFIC Hosting ENV be able to rebuild cache.
        /// Use:
        /// Serializer.Serialize(null, MsGraphAPI.AzureFunctions.JSONGraphCacheResponse).Base64Encode
        /// </summary>
        /// <returns></returns>
        public AzureFunctions.JSONGraphCacheResponse CreateCache()
        {
            if (this.cacheCreationInProgress)
            {
                // A null return here means a build is already running, not that the build failed.
                return null;
            }
            AzureFunctions.JSONGraphCacheResponse json = null;
            var lastError = string.Empty;
            try
            {
                this.cacheCreationInProgress = true;
                this.debug?.Information("CreateCache.Enter");
                // lastError receives the last exception stack from the build. When it is empty, a null
                // json means the result will arrive asynchronously.
                json = AzureAsyncTeamMemberCacheInterop.BuildCache(this.GraphTenantId, this.FireAndForget, out lastError);
                return json;
            }
            finally
            {
                if (!string.IsNullOrWhiteSpace(lastError))
                {
                    this.debug?.Information("CreateCache.Exit.ExceptionLastStack: " + lastError);
                }
                else if (json == null)
                {
                    this.debug?.Information("CreateCache.Exit.AwaitAsync");
                }
                else
                {
                    this.debug?.Information("CreateCache.Exit.Fresh");
                }
                // Cleared in finally so that an exception during a build doesn't block every later
                // build.
                this.cacheCreationInProgress = false;
            }
        }

        public UserCollection GetUsers(List<string> crmUpns)
        {
            var o = new UserCollection();
            o.Users = this.TeamMemberCache.GetUsers(crmUpns);
            return o;
        }

        public UserCollection GetUsers()
        {
            var o = new UserCollection();
            // Null asks the cache for all users instead of a filtered list.
            o.Users = this.TeamMemberCache.GetUsers(null);
            return o;
        }
    }
}
