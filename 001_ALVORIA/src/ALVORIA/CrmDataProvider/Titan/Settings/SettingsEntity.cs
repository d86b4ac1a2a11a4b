using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace ALVORIA.CrmDataProvider.Titan.Settings
{
    /// <summary>
    /// The settings container of one product and product type in CRM (alvoria_settings, keyed by
    /// the display name of the product and the name of the type) with its key/value rows
    /// (alvoria_settingskeyvalue), the same records SimpleSettings reads. Loaded containers are
    /// kept in the connection's LocalCachedSettings until InvalidateCache.
    /// </summary>
    [Serializable]
    public class SettingsEntity
    {
        public const string ENTITY_LOGICAL_NAME = "alvoria_settings";
        public const string RELATION_KEY = "alvoria_settingsid";
        private const string FIELD_KEY = "alvoria_key";
        private const string FIELD_TYPE = "alvoria_type";
        private const string TEMP_KEY_PREFIX = "temp_";

        public const string SOLUTION_ROOTPATH = "Solution_RootPath";
        public const string SOLUTION_LOGGING_FOLDER = "Solution_LoggingFolder";
        public const string SOLUTION_GLOBAL_SETUP_KEY = "Solution_GlobalSetupKey";
        public const string SOLUTION_IISPORT = "Solution_IISPort";
        public const string SOLUTION_HOSTEDCRM_STSAUTHURL = "Solution_HostedCrm_STSAuthUrl";
        public const string SOLUTION_HOSTEDCRM_STSHOSTURL = "Solution_HostedCrm_STSHostUrl";
        public const string SOLUTION_BUILD_VERSION = "Solution_BuildVersion";
        public const string SOLUTION_COMPILE_DATE = "Solution_CompileDate";
        public const string SOLUTION_SVN_VERSION = "Solution_SvnVersion";
        public const string csFirstLevelSeperator = ".";
        public const string s_sIsInstalledKey = "IsInstalled";
        public const string s_sIsInstalledTrue = "True";
        public const string s_sHeroicEnd = "Settings written, installation finished.";
        public const string s_sFinalBattleDefeat = "Settings could not be written, installation failed.";

        /// <summary>
        /// The licence name of each licensed product: the eLicenseNames entry of the same name.
        /// </summary>
        public static readonly Dictionary<eProduct, eLicenseNames> ProductLicenseNames =
            Enum.GetValues(typeof(eProduct)).Cast<eProduct>()
                .Where(p => Enum.IsDefined(typeof(eLicenseNames), p.ToString()))
                .ToDictionary(p => p, p => (eLicenseNames)Enum.Parse(typeof(eLicenseNames), p.ToString()));

        /// <summary>
        /// The assembly, relative to the installation path, whose version is a product's version.
        /// Products without an entry are read without an assembly.
        /// </summary>
        public static readonly Dictionary<eProduct, string> ProductVersionAssembliesRelativeLocation = new Dictionary<eProduct, string>();

        private Entity container;
        private Dictionary<string, Entity> values = new Dictionary<string, Entity>();

        public eProduct Product { get; private set; }
        public eProductType ProductType { get; private set; }
        public Guid SettingsEntityKey { get { return container.Id; } }
        public DateTime CreationTime { get; private set; }
        [NonSerialized]
        private ManagedConnection parsedConnection;
        public ManagedConnection ParsedConnection { get { return parsedConnection; } }

        private SettingsEntity(ManagedConnection inConnection, Entity inContainer, eProduct inProduct, eProductType inType)
        {
            parsedConnection = inConnection;
            container = inContainer;
            Product = inProduct;
            ProductType = inType;
            object created;
            if (inContainer.Attributes.TryGetValue("createdon", out created) && created is DateTime)
                CreationTime = (DateTime)created;
        }

        public static string GetProductDisplayNameFromProductEnum(eProduct inProduct)
        {
            return ((eProductDisplayName)(int)inProduct).ToString();
        }

        /// <summary>
        /// Returns the settings of the product and type, from the connection's cache unless
        /// inRefresh, or null when CRM holds none and inCreateIfNotExists is false.
        /// </summary>
        public static SettingsEntity RetrieveSettingsEntity(eProduct inProduct, eProductType inType, ManagedConnection inConnection, bool inRefresh, bool inCreateIfNotExists = false)
        {
            List<SettingsEntity> cache = inConnection.LocalCachedSettings;
            SettingsEntity cached = cache.FirstOrDefault(s => s.Product == inProduct && s.ProductType == inType);
            if (cached != null && !inRefresh)
                return cached;

            var query = new QueryExpression(ENTITY_LOGICAL_NAME) { ColumnSet = new ColumnSet(true) };
            query.Criteria.AddCondition(FIELD_KEY, ConditionOperator.Equal, GetProductDisplayNameFromProductEnum(inProduct));
            query.Criteria.AddCondition(FIELD_TYPE, ConditionOperator.Equal, inType.ToString());
            Entity found = inConnection.CrmCommunicator.RetrieveMultiple(query).Entities.FirstOrDefault();
            if (found == null)
            {
                if (!inCreateIfNotExists)
                    return null;
                found = new Entity(ENTITY_LOGICAL_NAME);
                found[FIELD_KEY] = GetProductDisplayNameFromProductEnum(inProduct);
                found[FIELD_TYPE] = inType.ToString();
                found.Id = inConnection.CrmCommunicator.Create(found);
                found = inConnection.CrmCommunicator.Retrieve(ENTITY_LOGICAL_NAME, found.Id, new ColumnSet(true));
            }

            var result = new SettingsEntity(inConnection, found, inProduct, inType);
            result.Refresh();
            if (cached != null)
                cache.Remove(cached);
            cache.Add(result);
            return result;
        }

        public static SettingsEntity CreateOrRetrieveSettingsEntity(eProduct inProduct, ManagedConnection inConnection)
        {
            return RetrieveSettingsEntity(inProduct, eProductType.server, inConnection, false, true);
        }

        /// <summary>
        /// Reads (or creates) the server settings from CRM, bypassing the cache.
        /// </summary>
        public static SettingsEntity CreateOrRetrieveSettingsEntityCrmDirect(eProduct inProduct, ManagedConnection inConnection, string inOrganisationName)
        {
            return RetrieveSettingsEntity(inProduct, eProductType.server, inConnection, true, true);
        }

        /// <summary>
        /// The creation time of the settings record, or DateTime.MinValue when there is none.
        /// </summary>
        public static DateTime RetrieveSettingsEntityTimeStamp(eProduct inProduct, eProductType inType, ManagedConnection inConnection)
        {
            SettingsEntity settings = RetrieveSettingsEntity(inProduct, inType, inConnection, false);
            return settings == null ? DateTime.MinValue : settings.CreationTime;
        }

        /// <summary>
        /// All settings records of the organisation, optionally of one product and/or type. With
        /// inKeys only those values are loaded.
        /// </summary>
        public static List<SettingsEntity> Items(ManagedConnection inConnection, bool inRefresh, bool inIncludeTemporary, eProduct? inProduct, eProductType? inType, List<string> inKeys)
        {
            var query = new QueryExpression(ENTITY_LOGICAL_NAME) { ColumnSet = new ColumnSet(true) };
            if (inProduct.HasValue)
                query.Criteria.AddCondition(FIELD_KEY, ConditionOperator.Equal, GetProductDisplayNameFromProductEnum(inProduct.Value));
            if (inType.HasValue)
                query.Criteria.AddCondition(FIELD_TYPE, ConditionOperator.Equal, inType.Value.ToString());

            var result = new List<SettingsEntity>();
            foreach (Entity found in inConnection.CrmCommunicator.RetrieveMultiple(query).Entities)
            {
                eProductDisplayName product;
                eProductType type;
                // Records of names this program does not know are left out.
                if (!Enum.TryParse(found.GetAttributeValue<string>(FIELD_KEY), out product) || !Enum.TryParse(found.GetAttributeValue<string>(FIELD_TYPE), out type))
                    continue;
                var settings = new SettingsEntity(inConnection, found, (eProduct)product, type);
                settings.Load(inKeys, inIncludeTemporary);
                result.Add(settings);
            }
            return result;
        }

        public static void InvalidateCache(ManagedConnection inConnection)
        {
            inConnection.LocalCachedSettings.Clear();
        }

        /// <summary>
        /// Deletes the settings record with all its values from CRM and from the cache.
        /// </summary>
        public static void Remove(SettingsEntity inSettings)
        {
            inSettings.Refresh();
            foreach (Entity value in inSettings.values.Values)
                inSettings.ParsedConnection.CrmCommunicator.Delete(value.LogicalName, value.Id);
            inSettings.ParsedConnection.CrmCommunicator.Delete(ENTITY_LOGICAL_NAME, inSettings.SettingsEntityKey);
            inSettings.ParsedConnection.LocalCachedSettings.Remove(inSettings);
        }

        /// <summary>
        /// The value rows of this record as last loaded (the License Manager reads its version
        /// file from them).
        /// </summary>
        public EntityCollection SettingsCache
        {
            get { return new EntityCollection(values.Values.ToList()); }
        }

        /// <summary>
        /// Reads all values of this record again.
        /// </summary>
        public void Refresh()
        {
            Load(null, true);
        }

        private void Load(List<string> inKeys, bool inIncludeTemporary)
        {
            values = new Dictionary<string, Entity>();
            foreach (Entity row in QueryValues(null).Entities)
            {
                string key = (row.GetAttributeValue<string>(SettingsKey.FIELD_SETTING) ?? string.Empty).ToLower();
                if (inKeys != null && !inKeys.Any(k => k.ToLower() == key))
                    continue;
                if (!inIncludeTemporary && key.StartsWith(TEMP_KEY_PREFIX))
                    continue;
                if (!values.ContainsKey(key))
                    values.Add(key, row);
            }
        }

        private EntityCollection QueryValues(string inKey)
        {
            var query = new QueryExpression(SettingsKey.ENTITY_LOGICAL_NAME) { ColumnSet = new ColumnSet(true) };
            query.Criteria.AddCondition(RELATION_KEY, ConditionOperator.Equal, SettingsEntityKey);
            if (inKey != null)
                query.Criteria.AddCondition(SettingsKey.FIELD_SETTING, ConditionOperator.Equal, inKey);
            return ParsedConnection.CrmCommunicator.RetrieveMultiple(query);
        }

        /// <summary>
        /// Reads the one value again from CRM.
        /// </summary>
        public void RefreshUnsplitKey(string inKey)
        {
            Entity row = QueryValues(inKey).Entities.FirstOrDefault();
            values.Remove(inKey.ToLower());
            if (row != null)
                values.Add(inKey.ToLower(), row);
        }

        public bool ContainsKey(string inKey)
        {
            return !string.IsNullOrEmpty(inKey) && values.ContainsKey(inKey.ToLower());
        }

        public string GetValue(Enum inKey)
        {
            return GetValue(inKey.ToString());
        }

        /// <summary>
        /// The value of the key, or inDefault when the record has none. inRefresh reads it from
        /// CRM first; inSecure decodes a value written by SetSecureValue.
        /// </summary>
        public string GetValue(string inKey, string inDefault = null, bool inRefresh = false, bool inSecure = false)
        {
            if (string.IsNullOrEmpty(inKey))
                return inDefault;
            if (inRefresh)
                RefreshUnsplitKey(inKey);
            Entity row;
            if (!values.TryGetValue(inKey.ToLower(), out row) || !row.Contains(SettingsKey.FIELD_VALUE))
                return inDefault;
            string value = row[SettingsKey.FIELD_VALUE]?.ToString();
            return inSecure ? jw.bkb(value) : value;
        }

        /// <summary>
        /// Writes the value. Returns true when the value is stored.
        /// </summary>
        public bool SetValue(string inKey, string inValue)
        {
            if (string.IsNullOrEmpty(inKey))
                return false;
            Entity row;
            if (values.TryGetValue(inKey.ToLower(), out row))
            {
                var update = new Entity(row.LogicalName) { Id = row.Id };
                update[SettingsKey.FIELD_VALUE] = inValue;
                ParsedConnection.CrmCommunicator.Update(update);
                row[SettingsKey.FIELD_VALUE] = inValue;
                return true;
            }
            row = new Entity(SettingsKey.ENTITY_LOGICAL_NAME);
            row[SettingsKey.FIELD_SETTING] = inKey;
            row[SettingsKey.FIELD_VALUE] = inValue;
            row[RELATION_KEY] = new EntityReference(ENTITY_LOGICAL_NAME, SettingsEntityKey);
            row.Id = ParsedConnection.CrmCommunicator.Create(row);
            values.Add(inKey.ToLower(), row);
            return true;
        }

        /// <summary>
        /// Writes the value encoded; GetValue with inSecure reads it back.
        /// </summary>
        public bool SetSecureValue(string inKey, string inValue, bool inOverwrite)
        {
            if (!inOverwrite && ContainsKey(inKey))
                return false;
            return SetValue(inKey, jw.bjy(inValue));
        }

        /// <summary>
        /// Temporary values are rows of their own (prefixed key) that other records, such as
        /// attachments, may point at.
        /// </summary>
        public bool SetTempValue(string inName, string inValue)
        {
            return SetValue(TEMP_KEY_PREFIX + inName, inValue);
        }

        public string GetTempValue(string inName)
        {
            return GetValue(TEMP_KEY_PREFIX + inName, null, true);
        }

        public string GetTemporarySettingsKeyID(string inName)
        {
            Entity row;
            return values.TryGetValue((TEMP_KEY_PREFIX + inName).ToLower(), out row) ? row.Id.ToString() : null;
        }

        /// <summary>
        /// Writes the configuration kept in CRM under the file name of inTargetFile (the newest
        /// attachment of the temporary value of that name, as the metadata cache keeps its zip) to
        /// inTargetFile. False when CRM holds none.
        /// </summary>
        public bool GetLatestCrmBackedConfiguration(string inTargetFile)
        {
            string name = System.IO.Path.GetFileName(inTargetFile);
            RefreshUnsplitKey(TEMP_KEY_PREFIX + name);
            string keyId = GetTemporarySettingsKeyID(name);
            if (keyId == null)
                return false;
            var query = new QueryExpression("annotation") { ColumnSet = new ColumnSet("documentbody") };
            query.Criteria.AddCondition("objectid", ConditionOperator.Equal, new Guid(keyId));
            query.AddOrder("createdon", OrderType.Descending);
            Entity latest = ParsedConnection.CrmCommunicator.RetrieveMultiple(query).Entities.FirstOrDefault(a => a.Contains("documentbody"));
            if (latest == null)
                return false;
            System.IO.File.WriteAllBytes(inTargetFile, Convert.FromBase64String(latest.GetAttributeValue<string>("documentbody")));
            return true;
        }

        public bool DeleteTempValue(string inName)
        {
            string key = (TEMP_KEY_PREFIX + inName).ToLower();
            RefreshUnsplitKey(key);
            Entity row;
            if (!values.TryGetValue(key, out row))
                return false;
            ParsedConnection.CrmCommunicator.Delete(row.LogicalName, row.Id);
            values.Remove(key);
            return true;
        }
    }

    /// <summary>
    /// The key/value rows of a settings record.
    /// </summary>
    public static class SettingsKey
    {
        public const string ENTITY_LOGICAL_NAME = "alvoria_settingskeyvalue";
        public const string FIELD_SETTING = "alvoria_key";
        public const string FIELD_VALUE = "alvoria_value";
    }
}
