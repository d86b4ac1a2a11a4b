/*
 * Data contracts for Microsoft Graph OData responses and the caches built from them.
 * SubscribedSkuCollection parses an OData collection JSON body into SKUs with their service plans
 * and prepaid unit counts. AdminConsentResult turns the token of a failed consent into a message.
 * TeamMemberCacheItem builds its state in its constructor from a cipher kept in CRM settings; when
 * that copy is missing or over a day old, it checks a blob-stored copy and writes a newer one back
 * to settings. VerifyCache then judges the cached directory's age against a one-day refresh window
 * and a fourteen-day grace period. It starts background refreshes through AwaitCache and records a
 * grace stamp that is shared through the same settings key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Web;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
namespace ALVORIA.MSGraphAPI
{
    [DataContract]
    public class ServicePlan
    {
        [DataMember]
        public string provisioningStatus;

        [DataMember]
        public string appliesTo;

        [DataMember]
        public string servicePlanName;

        [DataMember]
        public string servicePlanId;

        public override string ToString()
        {
            // An unset servicePlanName interpolates to an empty string rather than throwing.
            return $"{servicePlanName}";
        }
    }

    [DataContract]
    public class PrepaidUnits
    {
        [DataMember]
        public int enabled;

        [DataMember]
        public int suspended;

        [DataMember]
        public int warning;
    }

    public class SubscribedSku
    {
        [DataMember]
        public string capabilityStatus { get; set; }

        [DataMember]
        public int consumedUnits { get; set; }

        [DataMember]
        public string id { get; set; }

        [DataMember]
        public PrepaidUnits prepaidUnits { get; set; }

        [DataMember]
        public List<ServicePlan> servicePlans { get; set; }

        [DataMember]
        public string skuId { get; set; }

        [DataMember]
        public string skuPartNumber { get; set; }

        [DataMember]
        public string appliesTo { get; set; }

        public override string ToString()
        {
            // When prepaidUnits is null, the null-conditional accesses yield null and those two
            // values render as nothing after the colon.
            return $"{{\"skuId\":{skuId},\"consumedUnits\":{consumedUnits},\"prepaidUnits.enabled\":{prepaidUnits?.enabled},\"prepaidUnits.warning\":{prepaidUnits?.warning}}}";
        }
    }

    [DataContract]
    public class SubscribedSkuCollection
    {
        [DataMember(Name = "@odata.context")]
        public string odatacontext { get; set; }

        [DataMember(Name = "value")]
        public List<SubscribedSku> Items { get; set; }

        [NonSerialized]
        private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(SubscribedSkuCollection));

        /// <summary>
        /// Lets a raw response be cast directly, e.g. (SubscribedSkuCollection)"{\"value\":[]}"
        /// yields an empty Items list; the string is encoded as UTF-8 before being read.
        /// </summary>
        public static explicit operator SubscribedSkuCollection(string inJson) =>
            (SubscribedSkuCollection)roSerializer.ReadObject(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(inJson)));
    }

    [DataContract]
    public class AdminConsentResult
    {
        [DataMember]
        public bool completed;

        [DataMember]
        public bool isSuccess;

        private string _adminConsentToken;
        /// <summary>
        /// _deserializing routes the token setter into buffering mode, and _tokenReceived records
        /// that the payload actually carried a token.
        /// </summary>
        private bool _deserializing, _tokenReceived;

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context) { _deserializing = true; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _deserializing = false;
            // Data contract members are read in alphabetical order by default, so
            // adminConsentToken arrives before isSuccess. Re-running the setter here, with
            // _deserializing already false, applies the success mapping with the final isSuccess.
            // The payload setter skips the setter entirely when no token was sent.
            if (_tokenReceived) adminConsentToken = _adminConsentToken;
        }

        [DataMember]
        public string adminConsentToken
        {
            get
            {
                return _adminConsentToken;
            }
            set
            {
                // A failed consent replaces the token with the message that AwanMessage.GetMessage
                // maps it to; during deserialization this is applied once all members are set.
                if (_deserializing) { _adminConsentToken = value; _tokenReceived = true; return; }
                // Outside deserialization, the mapping uses whatever isSuccess holds at that
                // moment, so isSuccess must be set before the token. Reading the property back
                // after a failure returns the mapped message, not the raw value.
                _adminConsentToken = (isSuccess) ? value : AwanMessage.GetMessage(value);
            }
        }

    }

    [DataContract]
    public class SKUCacheItem
    {
        static DataContractSerializer _dcs = new DataContractSerializer(typeof(SKUCacheItem));

        [DataMember]
        public SubscribedSkuCollection SKUs { get; internal set; }

        /// <summary>
        /// The default is local time from DateTime.Now and is overwritten when an instance is read
        /// back.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; internal set; } = DateTime.Now;

        public string ToJson
        {
            get
            {
                var memStream = new System.IO.MemoryStream();
                // DataContractSerializer writes its XML representation into the stream. The
                // position is rewound so the reader starts at the beginning.
                _dcs.WriteObject(memStream, this);
                memStream.Position = 0;
                return new System.IO.StreamReader(memStream).ReadToEnd();
            }
        }

        public static SKUCacheItem Parse(string inJson)
        {
            // The text is encoded as UTF-16 before the serializer reads it back, so it must be the
            // same serialized form that ToJson produces.
            var memStream = new System.IO.MemoryStream(Encoding.Unicode.GetBytes(inJson));
            memStream.Position = 0;
            return (SKUCacheItem)_dcs.ReadObject(memStream);
        }

    }

    [DataContract]
    public class TeamMemberCacheItem
    {
        static readonly DataContractSerializer _dcs = new DataContractSerializer(typeof(AzureFunctions.AFTeamMemberCacheItem));

        public const string CacheSettingsName = "GraphCacheTM";
        /// <summary>
        /// 14 * 24 = 336 hours, the grace period after which a cached directory counts as expired.
        /// </summary>
        public const int GracePeriodHours = 14 * 24;
        /// <summary>
        /// A cache older than 24 hours is treated as obsolete, and a background refresh is
        /// requested.
        /// </summary>
        public const int ForceRefreshPeriodHours = 24;

        /// <summary>
        /// The CRM query delegate is kept so GrantGrace can re-read the settings key after
        /// construction.
        /// </summary>
        Func<Microsoft.Xrm.Sdk.Query.QueryBase, Microsoft.Xrm.Sdk.EntityCollection> _dataReader;
        Action _updateGraphRequestHandler;
        /// <summary>
        /// This writer takes a settings key and a value. It stores the cipher under
        /// CacheSettingsName, both for a newer blob copy and for a granted grace stamp.
        /// </summary>
        Func<string,string, bool> _settingsWriter;
        public Action<string> GraphMessageSink { get; set; }
        Func<ALVORIA.CrmDataProvider.PerfectCoding.IDebugger> _debug;

        public Guid TenantId { get; set; }
        public bool ExistsInCrm { get; set; }
        public bool ExistsInABS { get; set; }
        public string Base64Cipher { get; private set; }

        [DataMember]
        public DateTime CreatedOn { get; internal set; } = DateTime.Now;

        [DataMember]
        public DateTime GraceTimeStamp { get; internal set; } = DateTime.MinValue;

        [DataMember]
        internal List<User> _aadUPNs { get; set; }

        /// <summary>
        /// When the list is null, a fresh empty list is returned on each read, so items added to
        /// that result are not kept.
        /// </summary>
        public List<User> AAD_UPNs => (_aadUPNs == null) ? new List<User>() : _aadUPNs;

        [DataMember]
        public SkuLicense SkuLicense { get; internal set; } = new SkuLicense() { OtherLicenseCount = 0, TeamLicenseCount = 0 };

        /// <summary>
        /// Only users whose SkuLicense flags include UPNLicense.TeamLicense count as team members.
        /// The list is rebuilt on each access.
        /// </summary>
        public List<User> TeamMembersUPNs => AAD_UPNs.Where(_ => _.SkuLicense.HasFlag(UPNLicense.TeamLicense)).ToList();


        #region constructor

        public TeamMemberCacheItem(
            Action inUpdateGraphRequestHandler,
            Func<Microsoft.Xrm.Sdk.Query.QueryBase, Microsoft.Xrm.Sdk.EntityCollection> inCrmDataReader,
            Func<string, string, bool> inSettingsWriter,
            Guid inTenantId,
            Action<string> inGraphMessageSink,
            Func<ALVORIA.CrmDataProvider.PerfectCoding.IDebugger> debug = null)
        {
            _dataReader = inCrmDataReader;
            _debug = debug;

            _updateGraphRequestHandler = inUpdateGraphRequestHandler;
            TenantId = inTenantId;
            _settingsWriter = inSettingsWriter;
            GraphMessageSink = inGraphMessageSink;

            _debug?.Invoke()?.Information("Entering TeamMemberCacheItem ctor");

            //A) get system setting blob cipher
            var cipher = ALVORIA.CrmDataProvider.Titan.Settings.SimpleSettings.RetrieveSingleSettingsKey<string>(
                ALVORIA.CrmDataProvider.Titan.Settings.eProduct.GlobalSettings,
                CacheSettingsName, 
                inCrmDataReader, string.Empty,
                debug?.Invoke()
                );

            AzureFunctions.AFTeamMemberCacheItem settingsCacheItem = null, blobCacheItem = null;

            //A1) get crm info
            var inCrm = true;
            var inABS = false;
            // A blank or missing setting skips parsing, and a cipher that fails to load is logged
            // and ignored, leaving settingsCacheItem null.
            if (!string.IsNullOrWhiteSpace(cipher))
            {
                _debug?.Invoke()?.Information(" - Deserializing cipher...");
                try
                {
                    settingsCacheItem = AzureFunctions.AFTeamMemberCacheItem.Load(cipher, true);
                    inCrm = true;
                    _debug?.Invoke()?.Information($" - Settings cache: {(settingsCacheItem == null ? "not available" : $"{settingsCacheItem.CreatedOn}")}");
                }
                catch
                {
                    _debug?.Invoke()?.Information("Failed to deserialize the cipher");
                }
            }

            //B) get blob cache
            AzureFunctions.AFTeamMemberCacheItem tmci = settingsCacheItem;
            // A missing settings item uses DateTime.MinValue, so the blob is always consulted. For
            // example, settings created at 10:00 are still used alone until 10:00 the next day;
            // after that the blob is checked.
            if ((settingsCacheItem?.CreatedOn ?? DateTime.MinValue).AddHours(ForceRefreshPeriodHours) < DateTime.UtcNow)
            {
                _debug?.Invoke()?.Information("Settings cache too old, checking with blob storage...");
                blobCacheItem = ReadBlobCache();
                inABS = blobCacheItem != null;
                _debug?.Invoke()?.Information($" - Blob cache: {(blobCacheItem == null ? "not available" : $"{blobCacheItem.CreatedOn}")}");
                // The blob copy wins only when it is strictly newer; an equal or missing blob
                // keeps the settings copy. Its cipher is then written back so later constructions
                // find it in settings.
                if ((blobCacheItem?.CreatedOn ?? DateTime.MinValue) > (settingsCacheItem?.CreatedOn ?? DateTime.MinValue))
                {
                    _debug?.Invoke()?.Information("Blob cache is newer than the settings one, use it and update the settings...");
                    tmci = blobCacheItem;
                    cipher = blobCacheItem.Base64Cipher;
                    _settingsWriter?.Invoke(CacheSettingsName, cipher);
                    _debug?.Invoke()?.Information("Updated settings cache");
                }
            }

            // C) update self
            if(tmci != null)
                UpdateSelf(tmci, inCrm, inABS);

        }

        #endregion constructor

        #region private methods

        /// <summary>
        /// Copies every cached field from the loaded item, and stores the origin flags passed in by
        /// the caller.
        /// </summary>
        internal void UpdateSelf(AzureFunctions.AFTeamMemberCacheItem tmci, bool inCrm, bool inABS)
        {
            _aadUPNs = tmci._aadUPNs;
            CreatedOn = tmci.CreatedOn;
            SkuLicense = tmci.SkuLicense;
            ExistsInCrm = inCrm;
            ExistsInABS = inABS;
            Base64Cipher = tmci.Base64Cipher;
            GraceTimeStamp = tmci.GraceTimeStamp;

        }

        internal AzureFunctions.AFTeamMemberCacheItem ReadBlobCache()
        {
            AzureFunctions.AFTeamMemberCacheItem blobCacheItem = null;
            // Any exception from the blob lookup is logged and turned into a null result, so
            // callers treat a failure the same as a missing blob.
            try
            {
                _debug?.Invoke()?.Information(" -- retrieving blob cache for this tenant");
                blobCacheItem = AzureAsyncTeamMemberCacheInterop.GetCache(TenantId);
                _debug?.Invoke()?.Information(" -- done get blob cache");
            }
            catch (Exception exc)
            {
                _debug?.Invoke()?.Error(" -- getting cache failed", exc);
            }
            return blobCacheItem;
        }

        public bool VerifyCache(Func<string, string, bool> updateSettingsHandler = null, bool FireAndForget = false)
        {
            // For example, a cache created 30 hours ago passes this check and requests a refresh
            // but stays under the 336-hour grace limit. The method then reports the directory as
            // updated and returns true.
            if (CreatedOn.AddHours(ForceRefreshPeriodHours) < DateTime.UtcNow)
            {
                // Provided cache is obsolete
                _debug?.Invoke()?.Information(string.Format(" Provided cache is obsolte, created {0}, older than {1} hours", CreatedOn, ForceRefreshPeriodHours));
                GraphMessageSink?.Invoke(Properties.Resources.StrDirectoryNotUpdated);

                AwaitCache(updateSettingsHandler, FireAndForget);
            }

            // For a cache 15 days old, both checks pass, and AwaitCache may be called twice; the
            // second call is absorbed by its 15-minute throttle.
            if (CreatedOn.AddHours(GracePeriodHours) < DateTime.UtcNow)
            {
                // Provided cache is expired
                _debug?.Invoke()?.Information(string.Format(" Provided cache is expired, created {0}, older than {1} hours", CreatedOn, GracePeriodHours));
                // TentativeGraceTS is replaced only when this call granted grace. Otherwise it
                // keeps the value read before GrantGrace ran.
                var TentativeGraceTS = GraceTimeStamp;
                if (GrantGrace())
                {
                    TentativeGraceTS = GraceTimeStamp;
                    AwaitCache(updateSettingsHandler, FireAndForget);
                }
                // A granted stamp is already now + 24 hours, so this check turns false about 48
                // hours after the grant. When it does, the user list is cleared and the method
                // returns false, so later lookups see no users.
                if (TentativeGraceTS.AddHours(ForceRefreshPeriodHours) < DateTime.UtcNow)
                {
                    // Granted grace is older than configured ForceRefreshPeriodHours
                    _debug?.Invoke()?.Information(string.Format(" Provided cache is expired, created {0}, older than {1} hours", GraceTimeStamp, ForceRefreshPeriodHours));
                    GraphMessageSink?.Invoke($"{Properties.Resources.StrDirectoryNotUpdated} {Properties.Resources.StrCacheExpiredMessage} Azure Entra membership check is skipped.");
                    _aadUPNs = new List<User>();
                    return false;
                }
                // Provided cache is expired but grace is still granted
                GraphMessageSink?.Invoke($"{Properties.Resources.StrDirectoryNotUpdated} {Properties.Resources.StrCacheExpiredMessage} Azure Entra membership check continues.");
                return true;
            }
            // Provided cache is verified to be valid
            GraphMessageSink?.Invoke(string.Format($"{Properties.Resources.StrDirectoryUpdated} {{0}} GMT.", CreatedOn));
            return true;
        }

        private bool GrantGrace()
        {
            _debug?.Invoke()?.Information(" Attempt to grant grace cache...");
            // Grace is attempted only once per instance: a stamp already set makes the method
            // return false without touching settings.
            if (GraceTimeStamp == DateTime.MinValue)
            {
                _debug?.Invoke()?.Information(" tentative grace...");
                // Ok still no grace granted, nobody else did it before us...
                DateTime currentTimeStamp = DateTime.UtcNow;

                // The tentative stamp is set before checking settings, so this instance ends up
                // holding either its own stamp or the one found in storage.
                GraceTimeStamp = currentTimeStamp.AddHours(ForceRefreshPeriodHours);

                var cipher = ALVORIA.CrmDataProvider.Titan.Settings.SimpleSettings.RetrieveSingleSettingsKey<string>(
                        ALVORIA.CrmDataProvider.Titan.Settings.eProduct.GlobalSettings,
                        CacheSettingsName, _dataReader, string.Empty, _debug?.Invoke()
                    );
                AzureFunctions.AFTeamMemberCacheItem settingsCacheItem = null;
                if (!string.IsNullOrWhiteSpace(cipher))
                {
                    _debug?.Invoke()?.Information(" - Deserializing cipher...");
                    try
                    {
                        settingsCacheItem = AzureFunctions.AFTeamMemberCacheItem.Load(cipher, true);
                    }
                    catch { }
                }
                // The stored item is consulted so two instances running at once agree on one
                // stamp. The first to find it unset writes its own stamp back under
                // CacheSettingsName and reports success. Any later instance adopts the stored
                // stamp instead.
                if (settingsCacheItem.GraceTimeStamp == DateTime.MinValue)
                {
                    settingsCacheItem.GraceTimeStamp = GraceTimeStamp;
                    _settingsWriter?.Invoke(CacheSettingsName, settingsCacheItem.Save());
                    return true;
                }
                GraceTimeStamp = settingsCacheItem.GraceTimeStamp;
                _debug?.Invoke()?.Information($" grace already granted by simultaneously running task until {settingsCacheItem.GraceTimeStamp}");
            }
            return false;
        }

        #endregion private methods

        public List<User> GetUsers(List<string> inUserNames = null)
        {
            // We only have email addreses, the only well knwon service method is TeamMembershipGet which would call us;
            // since TeamMembershipGet doesn't provide VerifyCache, we need to apply it ourselves.

            if (TeamMembersUPNs == null)
            {
                _debug?.Invoke()?.Information(" No UPN info, contructing caller request result");
                // Apparently, NPC just wants to know the users themselves, understanding that the API validated the caller against SKU assignments
                if (inUserNames != null)
                {
                    var infoResultFromUPNs = new List<User>();
                    // Each requested name is turned into a User through User's explicit conversion
                    // from string.
                    infoResultFromUPNs.AddRange(inUserNames.Select(_ => (User)_));
                    return infoResultFromUPNs;
                }
                return new List<User>(); // That's certainly an error
            }

            // Without a filter, all team-licensed users are returned. Otherwise the result keeps
            // cached users whose UPN exactly matches a requested name; the comparison is
            // case-sensitive. Requested names missing from the cache are dropped.
            return (inUserNames == null)
                ? TeamMembersUPNs
            :   new List<User>( TeamMembersUPNs.Where( _=> inUserNames.Contains(_.UPN)));
        }

        #region private

        /// <summary>
        /// Wrap the call... it's been a blocking call on ALL ALVORIA instances.
        /// </summary>
        /// <param name="inSettingsWriter">recreate the blob</param>
        internal void AwaitCache(Func<string, string, bool> inSettingsWriter = null, bool inFireAndForget = false)
        {
            _debug?.Invoke()?.Information("Entering ALVORIA::TeamMemberCacheItem::AwaitCache");
            // The throttle is per instance: the first call runs because the stamp starts at
            // MinValue. After that, calls at 10:00 and 10:10 start one task, and one at 10:16
            // starts another.
            if (awaitCacheTimeStamp.AddMinutes(15) < DateTime.UtcNow)
            {
                // The stamp is taken before the task starts, so a refresh that fails still blocks
                // retries for 15 minutes.
                awaitCacheTimeStamp = DateTime.UtcNow;

                try
                {
                    // Both branches run on the thread pool and return at once, so the caller never
                    // waits for the refresh. In fire-and-forget mode, the inner task is discarded
                    // and its faults are not logged.
                    if (inFireAndForget)
                        _ = Task.Run(() =>
                        {
                            InteropTasks.TeamMemberTask awaitCacheTask = new InteropTasks.TeamMemberTask(inSettingsWriter, _debug);
                            _ = awaitCacheTask.AwaitCacheAsync();
                        });
                    else
                        _ = Task.Run(async () =>
                        {
                            InteropTasks.TeamMemberTask awaitCacheTask = new InteropTasks.TeamMemberTask(inSettingsWriter, _debug);
                            await awaitCacheTask.AwaitCacheAsync();
                        }).ContinueWith((t) =>
                        {
                            // In the waiting mode, the continuation logs a faulted refresh,
                            // including exceptions raised by AwaitCacheAsync.
                            if (t.IsFaulted && t.Exception is Exception exc)
                            {
                                _debug?.Invoke()?.Information($"TASK FAULTED: {exc.ExceptionDetail()}");
                            }
                        });
                }
                finally
                {
                    _debug?.Invoke()?.Information("Leaving ALVORIA::TeamMemberCacheItem::AwaitCache");
                }
            }
        }

        /// <summary>
        /// Holds the time of the last refresh start for the 15-minute throttle in AwaitCache. It is
        /// not a data member, so it is not persisted.
        /// </summary>
        DateTime awaitCacheTimeStamp = DateTime.MinValue;

        #endregion private
    }

    [DataContract]
    public class DelegatedCacheItem
    {
        static DataContractSerializer _dcs = new DataContractSerializer(typeof(AzureFunctions.AFDelegatedCacheItem));

        [DataMember]
        public DateTime CreatedOn { get; internal set; } = DateTime.Now;

        [DataMember]
        internal List<User> _aadUPNs { get; set; }

        /// <summary>
        /// A null list yields a new empty list on each read, so changes must go through _aadUPNs to
        /// persist.
        /// </summary>
        public List<User> AAD_UPNs => (_aadUPNs == null) ? new List<User>() : _aadUPNs;

        [DataMember]
        public SkuLicense SkuLicense { get; internal set; } = new SkuLicense() { OtherLicenseCount = 0, TeamLicenseCount = 0 };

    }

    [DataContract]
    public class UPNCacheItem
    {
        static DataContractSerializer _dcs = new DataContractSerializer(typeof(List<User>));

        [DataMember]
        public DateTime CreatedOn { get; internal set; } = DateTime.Now;

        [DataMember]
        internal List<User> _aadUPNs { get; set; }

        /// <summary>
        /// As in the other cache items, reads of a null list return a throwaway empty list.
        /// </summary>
        public List<User> AAD_UPNs => (_aadUPNs == null) ? new List<User>() : _aadUPNs;

        [DataMember]
        public SkuLicense SkuLicense { get; internal set; } = new SkuLicense() { OtherLicenseCount = 0, TeamLicenseCount = 0 };

    }
}
