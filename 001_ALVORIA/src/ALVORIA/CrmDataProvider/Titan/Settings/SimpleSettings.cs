/*
 * Reads and writes product settings kept in CRM as a container record per product, with key/value
 * records joined to it. Static readers build a QueryExpression for the product's server-type
 * container, inner-join the value records with the wanted key, and convert the aliased value to
 * the requested type through a TypeDescriptor converter. When no row is found or conversion fails,
 * they return the caller's default. Instances load one container's value rows into a dictionary
 * with lower-cased keys. A static dictionary per organisation and product keeps such instances
 * under one lock, and GetCachedValue, GetValue, SetValue and DeleteValue keep both in step. Other
 * statics read container columns, cache tenant id and subscription numbers on the connection for
 * some minutes, and upsert single values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security;
using ALVORIA.CrmDataProvider.PerfectCoding;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.WebServiceClient;
using System.Web.Services.Protocols;//WebServiceExceptions  

namespace ALVORIA.CrmDataProvider.Titan.Settings
{
    /// <summary>
    /// Objekt für die Abfrage der ALVORIA CrmSettings
    /// </summary>
    [Serializable]
    public class   SimpleSettings {

        /// <summary>
        /// This lock guards the lookups and inserts on the static organisation/product cache in
        /// GetOrLoadCached, and the reads and writes of the cached value dictionaries.
        /// </summary>
        private static object cachedLock = new object();
        // stellt das letzte gelesene Settings Objekt pro Crm und Produkt bereit
        private static System.Collections.Generic.Dictionary<string,System.Collections.Generic.Dictionary<ALVORIA.CrmDataProvider.Titan.Settings.eProduct,SimpleSettings>> cache = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<ALVORIA.CrmDataProvider.Titan.Settings.eProduct, SimpleSettings>>();


        /// <summary>
        /// Keys of global settings the data provider reads itself.
        /// </summary>
        public enum eSimpleSettingKeys { EnableExclusiveUserCounting, EnableExperimentalPreEmptiveFetch, EnableFetchSpliting }

        /// <summary>
        /// The value a key has while CRM holds none: fetch splitting is on, the other switches off.
        /// </summary>
        public static string GetDefaultValueString(eSimpleSettingKeys inKey)
        {
            // bool.TrueString and bool.FalseString are "True" and "False". The boolean
            // TypeDescriptor converter used by the generic readers accepts both, so the returned
            // string can be passed straight on as a default and converted back.
            return inKey == eSimpleSettingKeys.EnableFetchSpliting ? bool.TrueString : bool.FalseString;
        }

        /// <summary>
        /// The SHA-1 hash of the text (UTF-8) as lower-case hex: a fixed-length key safe for any
        /// setting or cache name.
        /// </summary>
        public static string SHA1(string inText)
        {
            // The using block disposes the hash object after the one ComputeHash call. A null text
            // is hashed as the empty string, so null and "" give the same key.
            using (var sha = System.Security.Cryptography.SHA1.Create())
            {
                // ComputeHash returns 20 bytes, and each becomes two lower-case hex digits through
                // "x2" (byte 10 gives "0a", byte 255 gives "ff"). The result is therefore always
                // 40 characters long, whatever the input length.
                return string.Concat(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(inText ?? string.Empty)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// The enum member name, for example "EnableFetchSpliting", is the exact key text searched
        /// for in CRM, so renaming a member changes which stored setting is read.
        /// </summary>
        public static String RetrieveSingleSettingsKeyGlobal(eSimpleSettingKeys inKey, ManagedConnection inCrmConnection, string inDefault)
        {
            // Goes through the string overload to the generic global reader with T as string. That
            // reader searches every server-type container, not one product's container.
            return RetrieveSingleSettingsKeyGlobal(inKey.ToString(), inCrmConnection, inDefault);
        }

        #region Settings

        /// <summary>
        /// Liest einen Einstellungswert eines Produkts über den übergebenen Datenleser aus.
        /// Falls kein Wert ermittelt werden kann, wird der inDefault-Wert zurückgeliefert.
        /// </summary>
        /// <typeparam name="T">Skalarer Datentyp, z.B. string Boolean usw.</typeparam>
        /// <param name="inProduct">Produktbezeichnung z.B. eProduct.IntelliCoder</param>
        /// <param name="inSettingsName">Name des Schlüssels</param>
        /// <param name="inDataReader">Funktion, die die Abfrage gegen das Crm-System ausführt</param>
        /// <param name="inDefault">Standardwert, wenn im Crm kein Einstellungswert ermittelt werden kann.</param>
        /// <param name="debug">Optionaler Debugger für die Protokollierung</param>
        /// <returns>Den ermittelten (boxed) Wert als vom Typ T. Sollte eine Typumwandlung nicht erfolgreich sein, wird der inDefault-Wert (unboxed) zurückgeliefert.</returns>
        public static T RetrieveSingleSettingsKey<T>(eProduct inProduct, string inSettingsName, Func<QueryBase, EntityCollection> inDataReader, T inDefault = default(T), IDebugger debug = null) {

            // Only a found row whose value converts to T gives a non-default result. Every other
            // path returns inDefault, including an exception from the reader, which is only
            // recorded on the debugger.
            try {
                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Started"); //<<<<
                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Read the Settings");

                // The query selects containers whose key is the product's display name and whose
                // type is server, then inner-joins their value rows. Because the join is inner, a
                // container that lacks the requested key yields no row at all, the same as having
                // no container.
                var query = new QueryExpression("alvoria_settings");
                {
                    // The product is cast to eProductDisplayName before ToString, so the stored
                    // container key is that enum's member name for the same numeric value, not the
                    // eProduct name.
                    query.Criteria.AddCondition("alvoria_key", ConditionOperator.Equal, ((eProductDisplayName)inProduct).ToString());
                    query.Criteria.AddCondition("alvoria_type", ConditionOperator.Equal, eProductType.server.ToString());
                    // The container columns only identify the row. The value itself arrives
                    // through the link entity's columns.
                    query.ColumnSet = new ColumnSet("alvoria_settingsid", "alvoria_key", "alvoria_type");

                    // EntityAlias "settingsvalue" makes the linked columns come back as
                    // AliasedValue attributes named "settingsvalue." plus the column name. The
                    // Contains and indexer calls below use exactly these names, so changing the
                    // alias breaks the lookup.
                    LinkEntity linkSettingsName = new LinkEntity()
                    {
                        Columns = new ColumnSet("alvoria_settingskeyvalueid", "alvoria_key", "alvoria_value"),
                        EntityAlias = "settingsvalue",
                        LinkFromEntityName = "alvoria_settings",
                        LinkFromAttributeName = "alvoria_settingsid",
                        LinkToEntityName = "alvoria_settingskeyvalue",
                        LinkToAttributeName = "alvoria_settingsid",
                        JoinOperator = JoinOperator.Inner
                    };
                    // This link criterion filters the value rows by key. The container criteria
                    // above choose the product, so both must match for a row to come back.
                    linkSettingsName.LinkCriteria.AddCondition("alvoria_key", ConditionOperator.Equal, inSettingsName);

                    query.LinkEntities.Add(linkSettingsName);
                }

                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Excecute query");
                // The caller's delegate runs the query, so the connection and rights are the
                // caller's. A null collection would throw at the Count below and end in the catch,
                // giving inDefault.
                EntityCollection results = inDataReader(query);
                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Had results: ");

                // When several rows match, for example two containers for the product or a key
                // stored twice, only the first row in the order CRM returns is used.
                if (results.Entities.Count > 0)
                {
                    if (Debugger.DebuggingIsActive && debug != null) debug.Information("Result: " + results.Entities.Count.ToString());

                    // CRM leaves null columns out of returned entities, so a value record with an
                    // empty value has no aliased attribute here and the method gives inDefault.
                    if (results[0].Contains("settingsvalue.alvoria_value"))
                    {
                        // Linked columns are wrapped in AliasedValue. Unwrapping gives the raw
                        // column value, which is then read through its ToString.
                        object value = results[0]["settingsvalue.alvoria_value"]; if (value is AliasedValue) value = ((AliasedValue)value).Value;

                        if (typeof(T) == typeof(string))
                        {
                            // The cast through object lets the string be returned as T. No
                            // conversion happens, so the stored text comes back unchanged.
                            return (T)(object)value.ToString();
                        }
                        else
                        {
                            try
                            {
                                if (Debugger.DebuggingIsActive && debug != null) debug.Information("- Try cast");

                                // Other types go through their TypeConverter from the text. For
                                // example, "True" becomes bool true and "42" becomes int 42, while
                                // "abc" for int throws and the inner catch returns inDefault
                                // instead of reaching the outer catch.
                                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(value.ToString());
                            }
                            catch
                            {
                                return inDefault;
                            }

                        }
                    }
                    else {
                        return inDefault;
                    }
                }
                else
                {
                    return inDefault;
                }

            }
            catch (Exception ex)
            {
                // The inner-exception chain is logged only while debugging is active.
                // LastException is set whenever a debugger was passed in, so callers can check it
                // even with logging off.
                if (Debugger.DebuggingIsActive && debug != null)
                {
                    debug.Error(ex);
                    Exception inner = ex.InnerException;
                    while (inner != null)
                    {
                        debug.InnerError(inner);
                        inner = inner.InnerException;
                    }
                }
                if (debug != null) debug.LastException = ex;

                return inDefault;

            }
            finally
            {
                // StopMemberDebugging is called on the caller's debugger on every exit path,
                // including the returns inside the try block.
                if (Debugger.DebuggingIsActive && debug != null) debug.StopMemberDebugging();
            }
        }

        #region Cached Object : Settings View a specified ALVORIA CrmSystem

        public DateTime CreationTime { get { return creationTime; } set { creationTime = value; } }
        public eProduct Product { get { return product; } set { product = value; } }
        /// <summary>
        /// ParsedConnection has no setter. The constructor assigns it once through SetCrmMC, and
        /// every instance query, create, update and delete goes through it.
        /// </summary>
        public ManagedConnection ParsedConnection { get { return crmMC; } }

        eProduct product;
        eProductType productType;
        /// <summary>
        /// Keys are lower-cased value keys. Values are either value records fetched from CRM, which
        /// carry their id, or placeholders made without an id. SetValue and DeleteValue tell these
        /// apart by Guid.Empty.
        /// </summary>
        Dictionary<string, Entity> settingsCache; // Einstellungsschlüssel, Einstellungswert (Lowercase name)
        /// <summary>
        /// The container record. It stays null when no container could be read. RetrieveOrCreate,
        /// RetrieveFromCache and GetOrLoadCached treat null as having no settings, and the instance
        /// queries need its Id.
        /// </summary>
        Entity settingsEntity;

        DateTime creationTime;

        /// <summary>
        /// Taken from the connection in the constructor and reused as the first choice of debugger
        /// by the instance methods.
        /// </summary>
        IDebugger _localCachedDebugger;

        ManagedConnection crmMC;
        void SetCrmMC(ManagedConnection inMC) {
            crmMC = inMC;
        }
        /// <summary>
        /// Objekt für die Abfrage der ALVORIA CrmSettings
        /// </summary>
        [MethodName("SettingsEntity")]
        internal SimpleSettings(eProduct inProduct, ManagedConnection  inMC, bool createIfNot = true) : base() {
            // The field keeps the connection's debugger, which may be null. The local declared
            // next has the same name and hides the field for the rest of the constructor.
            this._localCachedDebugger = inMC.localDebugger;
            // Inside the constructor this local is used. It falls back to a new member debugger
            // when the connection has none, and is null when debugging is off.
            IDebugger _localCachedDebugger;
            if (Debugger.DebuggingIsActive) {
                _localCachedDebugger = this._localCachedDebugger ?? Debugger.UserDebugger.StartMemberDebugging();
            }
            else {
                _localCachedDebugger = null;
            }
            try {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Started"); //<<<<
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("CTOR-Implementation - SimpleSettings - Read creation details");

                // The connection and Product must be set before InitOrCreateSettings, which reads
                // both to build its query.
                SetCrmMC(inMC);
                Product = inProduct;

                // The first pass runs with isRetry false. A missing container may then be created
                // and read once more.
                InitOrCreateSettings(false, createIfNot);
             if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("End");//<<<<

            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null)
                {
                    _localCachedDebugger.Error(ex);
                    Exception inner = ex.InnerException;
                    while (inner != null)
                    {
                        _localCachedDebugger.InnerError(inner);
                        inner = inner.InnerException;
                    }
                }
                if (_localCachedDebugger != null) _localCachedDebugger.LastException = ex;

                // With ThrowOnException set, the error leaves the constructor. Otherwise the
                // object is still returned with whatever state was reached, for example with
                // settingsEntity null, which callers check.
                if (Debugger.ThrowOnException)
                    throw ex;

                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("End with Ex");//<<<<


            }
            finally
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Liest den Einstellungscontainer des Produkts. Ist keiner vorhanden, wird einer angelegt und erneut gelesen.
        /// </summary>
        /// <param name="isRetry">true beim erneuten Lesen nach einer Neuanlage</param>
        /// <param name="createIfNot"></param>
        [MethodName("InitOrCreateSettings")]
        private void InitOrCreateSettings(bool isRetry, bool createIfNot)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive) {
                // The instance's cached debugger is preferred. A fresh member debugger is started
                // only when debugging is active and the connection supplied none.
                debugger = _localCachedDebugger ?? Debugger.UserDebugger.StartMemberDebugging();
            }
            try
            {
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("Started"); //<<<<
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("Read the Settings");

                var query = new QueryExpression("alvoria_settings");
                {
                    query.Criteria.AddCondition("alvoria_key", ConditionOperator.Equal, ((eProductDisplayName)Product).ToString());
                    query.Criteria.AddCondition("alvoria_type", ConditionOperator.Equal, eProductType.server.ToString());
                    // createdon is fetched as well so CreationTime can be filled from the
                    // container row.
                    query.ColumnSet = new ColumnSet("alvoria_settingsid", "alvoria_key", "alvoria_type", "createdon");
                }

                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("Excecute query");
                // This call is the container lookup that decides whether to read the value rows or
                // create a container.
                EntityCollection results = ParsedConnection.CrmCommunicator.RetrieveMultiple(query);

                if (results.Entities.Count == 0)
                {
                    // On the retry pass a still-missing container is left alone and settingsEntity
                    // stays null. This limits the recursion below to a single extra call.
                    if (isRetry) return;

                    // With product type none, no container is created and the instance keeps
                    // settingsEntity null.
                    if (ParsedConnection.ProductType == eProductType.none)
                    {
                        if (debugger != null) debugger.Information("No product type, settings container not created");
                        return;
                    }

                    // The new container gets the same key and server type the lookup filters on,
                    // so the retry query can find it.
                    var newSettings = new Entity("alvoria_settings");
                    newSettings.Attributes.Add("alvoria_key", ((eProductDisplayName)Product).ToString());
                    newSettings.Attributes.Add("alvoria_type", eProductType.server.ToString());
                    // The id returned by Create is not kept. The retry reads the container back
                    // instead, which also fills settingsEntity and the value rows.
                    ParsedConnection.CrmCommunicator.Create(newSettings);

                    // An empty dictionary gives value lookups a store before the retry pass
                    // replaces it.
                    settingsCache = new Dictionary<string, Entity>();
                    // Any failure to read or cast createdon is ignored, leaving CreationTime
                    // unchanged.
                    try { CreationTime = (DateTime)newSettings.Attributes["createdon"]; }
                    catch { }

                    // Passing isRetry true ends the recursion after this one re-read, whatever it
                    // finds.
                    InitOrCreateSettings(true, true);
                }
                else
                {
                    // With several matching containers, the first returned is used for all value
                    // reads and writes of this instance.
                    settingsEntity = results[0];
                    try { CreationTime = (DateTime)settingsEntity.Attributes["createdon"]; }
                    catch { }

                    // ReadSettingsData needs settingsEntity set, because it filters the value rows
                    // by the container id.
                    ReadSettingsData();
                }

                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("End");//<<<<
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);
                    Exception inner = ex.InnerException;
                    while (inner != null)
                    {
                        debugger.InnerError(inner);
                        inner = inner.InnerException;
                    }
                }
                if (debugger != null) debugger.LastException = ex;

                // Same rule as in the constructor: rethrow when configured, otherwise record the
                // error and return with partial state.
                if (Debugger.ThrowOnException)
                    throw ex;

                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("End with Ex");//<<<<
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null) debugger.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Liest alle Einstellungswerte des Containers in den Zwischenspeicher (Schlüssel in Kleinbuchstaben)
        /// </summary>
        [MethodName("ReadSettingsData")]
        private void ReadSettingsData()
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive) {
                // Uses the instance's debugger, or starts a member debugger when debugging is on
                // and none is cached.
                debugger = _localCachedDebugger ?? Debugger.UserDebugger.StartMemberDebugging();
            }
            try
            {
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("Started"); //<<<<
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("Read the settings values");

                var query = new QueryExpression("alvoria_settingskeyvalue");
                // All value rows of this container are read in one query. There is no key filter
                // here, unlike GetValue.
                query.Criteria.AddCondition("alvoria_settingsid", ConditionOperator.Equal, settingsEntity.Id);
                query.ColumnSet = new ColumnSet("alvoria_key", "alvoria_value");

                EntityCollection results = ParsedConnection.CrmCommunicator.RetrieveMultiple(query);
                // A new dictionary replaces the old one, so keys deleted in CRM since the last
                // read do not survive a reload.
                settingsCache = new Dictionary<string, Entity>();

                foreach (Entity setting in results.Entities)
                {
                    try
                    {
                        if (setting.Attributes.Contains("alvoria_key"))
                        {
                            // Keys are lower-cased, so "Timeout" and "timeout" fall into one
                            // entry. GetCachedValue, SetValue and DeleteValue look up with ToLower
                            // to match.
                            string key = setting.Attributes["alvoria_key"].ToString().ToLower();
                            // The first row for a key is kept. Later duplicates only replace it
                            // under the rule below.
                            if (!settingsCache.ContainsKey(key))
                            {
                                settingsCache.Add(key, setting);
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("Duplicate settings key found");
                                try
                                {
                                    object value;
                                    // A duplicate replaces the kept row only when its own value is
                                    // not blank and the kept value is blank. Example: a first row
                                    // "" and a second row "30" keep "30", while a first row "10"
                                    // and a second row "30" keep "10".
                                    if (setting.Attributes.TryGetValue("alvoria_value", out value) && !string.IsNullOrWhiteSpace((value ?? string.Empty).ToString()))
                                    {
                                        if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("Duplicate has value: " + value);

                                        object cachedValue;
                                        settingsCache[key].Attributes.TryGetValue("alvoria_value", out cachedValue);
                                        if (string.IsNullOrWhiteSpace((cachedValue ?? string.Empty).ToString()))
                                        {
                                            if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("Replace empty cached value by duplicate");
                                            settingsCache[key] = setting;
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                    catch { }
                }

                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("End");//<<<<
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);
                    Exception inner = ex.InnerException;
                    while (inner != null)
                    {
                        debugger.InnerError(inner);
                        inner = inner.InnerException;
                    }
                }
                if (debugger != null) debugger.LastException = ex;

                // Rethrows when configured. Otherwise the dictionary keeps the rows added before
                // the failure.
                if (Debugger.ThrowOnException)
                    throw ex;

                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("End with Ex");//<<<<
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null) debugger.StopMemberDebugging();
            }
        }
        #endregion


        /// <summary>
        /// Liest einen Wert aus dem ALVORIA Settings of the CRM Organisation (zugehörige Entität Settings) aus den Einstellungen der Organisation
        /// </summary>
        /// <param name="inSettingsName"></param>
        /// <param name="inCrmConnection"></param>
        /// <param name="inDefault"></param>
        /// <returns></returns>
        public static String RetrieveSingleSettingsKeyGlobal(string inSettingsName, ManagedConnection inCrmConnection, string inDefault)
        {
            // T is string, so each stored value is compared with inDefault as text, with ordinal
            // case-sensitive equality.
            return RetrieveSingleSettingsKeyGlobal<string>(inSettingsName, inCrmConnection, inDefault);
        }

        /// <summary>
        /// Liest einen Wert aus dem ALVORIA Settings of the CRM Organisation (zugehörige Entität Settings) aus den Einstellungen der Organisation
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inSettingsName"></param>
        /// <param name="inCrmConnection"></param>
        /// <param name="inDefault"></param>
        /// <returns></returns>
        public static T RetrieveSingleSettingsKeyGlobal<T>(string inSettingsName, ManagedConnection inCrmConnection, T inDefault)
        {
            IDebugger _localCachedDebugger;
            if (Debugger.DebuggingIsActive) {
                // The connection's debugger is preferred. A member debugger is started only if it
                // is missing and debugging is active.
                _localCachedDebugger = inCrmConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging();
            }
            else {
                _localCachedDebugger = null;
            }
            try
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Started"); //<<<<

                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Read the ALVORIA Global Settings (bundle settings with server product) >" + inSettingsName);

                var query = new QueryExpression("alvoria_settings");
                {
                    // No product key condition is set, so value rows with the requested key from
                    // every server-type container are candidates, in the order CRM returns them.
                    query.Criteria.AddCondition("alvoria_type", ConditionOperator.Equal, eProductType.server.ToString());
                    query.ColumnSet = new ColumnSet("alvoria_settingsid", "alvoria_key", "alvoria_type");

                    LinkEntity linkSettingsName = new LinkEntity()
                    {
                        Columns = new ColumnSet("alvoria_settingskeyvalueid", "alvoria_key", "alvoria_value"),
                        EntityAlias = "settingsvalue",
                        LinkFromEntityName = "alvoria_settings",
                        LinkFromAttributeName = "alvoria_settingsid",
                        LinkToEntityName = "alvoria_settingskeyvalue",
                        LinkToAttributeName = "alvoria_settingsid",
                        JoinOperator = JoinOperator.Inner
                    };
                    linkSettingsName.LinkCriteria.AddCondition("alvoria_key", ConditionOperator.Equal, inSettingsName);

                    query.LinkEntities.Add(linkSettingsName);
                }

                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Excecute query");
                EntityCollection results = inCrmConnection.CrmCommunicator.RetrieveMultiple(query);

                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Result: " + results.Entities.Count.ToString());

                // The first row whose value converts and differs from inDefault wins. Values equal
                // to the default are skipped, so the default is returned only when every row
                // equals it, fails to convert, or has no value. Example with default "False": rows
                // "False" then "True" give "True".
                foreach (Entity setting in results.Entities)
                {

                    if (setting.Contains("settingsvalue.alvoria_value"))
                    {
                        object value = setting["settingsvalue.alvoria_value"]; if (value is AliasedValue) value = ((AliasedValue)value).Value;

                        if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Check " + value + " vs. " + inDefault);

                        if (typeof(T) == typeof(string))
                        {
                            object result = value.ToString();
                            // string.Equals is ordinal and case-sensitive. With default "False", a
                            // stored "false" counts as different and is returned.
                            if (result.Equals(inDefault)) continue;

                            return (T)result;

                        }
                        else
                        {
                            try
                            {
                                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("- Try cast for " + typeof(T));

                                // A value that does not convert to T is logged and the next
                                // container's row is tried, as the German comment below describes.
                                var result = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(value.ToString());

                                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Check " + result + " vs. " + inDefault); //<<<<

                                // Equals runs on the converted value, boxed for value types. For
                                // bool with default false, a stored "True" converts to true,
                                // differs from the default and is returned.
                                if (result.Equals(inDefault)) continue;

                                return result;
                            }
                            catch (Exception ex)
                            {
                                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Error("try parse", ex);
                                //dann ggf. nächsten Eintrag (Mailanlage kann nicht umgewandelt werden (da Datentyp string), aber ggf. ist auf einer anderen Organisation der korrekte Typ vorhanden)
                            }

                        }
                    }

                }


                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Result: default");//<<<<

                // Reached when no row qualified. The return after the finally block is used only
                // after a caught exception.
                return inDefault;

            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null)
                {
                    _localCachedDebugger.Error(ex);
                    Exception inner = ex.InnerException;
                    while (inner != null)
                    {
                        _localCachedDebugger.InnerError(inner);
                        inner = inner.InnerException;
                    }
                }
                if (_localCachedDebugger != null) _localCachedDebugger.LastException = ex;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.StopMemberDebugging();
            }

            if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Result: default");//<<<<

            return inDefault;
        }


        /// <summary>
        /// Same search as the connection-based global reader, but the caller's delegate runs the
        /// query and the caller's debugger is logged to and stopped in the finally block.
        /// </summary>
        public static T RetrieveSingleSettingsKeyGlobalDelegated<T>(string inSettingsName, Func<QueryBase, EntityCollection> dataReader, T inDefault, IDebugger debug) {

            try
            {
                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Started"); //<<<<

                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Read the Settings");

                var query = new QueryExpression("alvoria_settings");
                {
                    query.Criteria.AddCondition("alvoria_type", ConditionOperator.Equal, eProductType.server.ToString());
                    query.ColumnSet = new ColumnSet("alvoria_settingsid", "alvoria_key", "alvoria_type");

                    LinkEntity linkSettingsName = new LinkEntity()
                    {
                        Columns = new ColumnSet("alvoria_settingskeyvalueid", "alvoria_key", "alvoria_value"),
                        EntityAlias = "settingsvalue",
                        LinkFromEntityName = "alvoria_settings",
                        LinkFromAttributeName = "alvoria_settingsid",
                        LinkToEntityName = "alvoria_settingskeyvalue",
                        LinkToAttributeName = "alvoria_settingsid",
                        JoinOperator = JoinOperator.Inner
                    };
                    linkSettingsName.LinkCriteria.AddCondition("alvoria_key", ConditionOperator.Equal, inSettingsName);

                    query.LinkEntities.Add(linkSettingsName);
                }

                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Excecute query");
                EntityCollection results = dataReader(query);

                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Result: " + results.Entities.Count.ToString());

                foreach (Entity setting in results.Entities)
                {

                    if (setting.Contains("settingsvalue.alvoria_value"))
                    {
                        object value = setting["settingsvalue.alvoria_value"]; if (value is AliasedValue) value = ((AliasedValue)value).Value;

                        if (Debugger.DebuggingIsActive && debug != null) debug.Information("Check " + value + " vs. " + inDefault);

                        if (typeof(T) == typeof(string))
                        {
                            object result = value.ToString();
                            // Equal to the default means "not set here": the loop moves on to the
                            // next container's row.
                            if (result.Equals(inDefault)) continue;

                            return (T)result;

                        }
                        else
                        {
                            try
                            {
                                if (Debugger.DebuggingIsActive && debug != null) debug.Information("- Try cast for " + typeof(T));

                                var result = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(value.ToString());

                                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Check " + result + " vs. " + inDefault); //<<<<

                                // A converted value equal to inDefault is skipped in the same way,
                                // so a non-default value in any container takes precedence.
                                if (result.Equals(inDefault)) continue;

                                return result;
                            }
                            catch (Exception ex)
                            {
                                if (Debugger.DebuggingIsActive && debug != null) debug.Error("try parse", ex);
                                //dann ggf. nächsten Eintrag (Mailanlage kann nicht umgewandelt werden (da Datentyp string), aber ggf. ist auf einer anderen Organisation der korrekte Typ vorhanden)
                            }

                        }
                    }

                }


                if (Debugger.DebuggingIsActive && debug != null) debug.Information("Result: default");//<<<<

                return inDefault;

            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debug != null)
                {
                    debug.Error(ex);
                    Exception inner = ex.InnerException;
                    while (inner != null)
                    {
                        debug.InnerError(inner);
                        inner = inner.InnerException;
                    }
                }
                if (debug != null) debug.LastException = ex;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debug != null) debug.StopMemberDebugging();
            }

            if (Debugger.DebuggingIsActive && debug != null) debug.Information("Result: default");//<<<<

            // Reached only after an exception was caught and recorded. The caller cannot tell this
            // from "not found" except through the debugger's LastException.
            return inDefault;



        }




        /// <summary>
        /// Liest einen Einstellungswert eines Produkts als Zeichenkette aus
        /// </summary>
        /// <param name="inProduct"></param>
        /// <param name="inSettingsName"></param>
        /// <param name="inCrmConnection"></param>
        /// <param name="inDefault"></param>
        /// <returns></returns>
        public static String RetrieveSingleSettingsKey(eProduct inProduct, string inSettingsName, ManagedConnection inCrmConnection, string inDefault = null)
        {
            // Calls the generic connection-based reader with T as string, so the stored text is
            // returned unchanged when present.
            return RetrieveSingleSettingsKey<String>(inProduct, inSettingsName, inCrmConnection, inDefault);
        }


        /// <summary>
        /// Liest mehrere Einstellungswerte eines Produkts in einer Abfrage aus.
        /// Werte, die nicht in den angegebenen Typ umgewandelt werden können, fehlen im Ergebnis.
        /// </summary>
        /// <param name="inProduct"></param>
        /// <param name="inSettingsNames">Schlüsselnamen mit dem jeweils gewünschten Datentyp</param>
        /// <param name="inCrmConnection"></param>
        /// <returns></returns>
        public static Dictionary<string, object> RetrieveSettingsKeys(eProduct inProduct, Dictionary<string, Type> inSettingsNames, ManagedConnection inCrmConnection)
        {

            IDebugger _localCachedDebugger;
            if (Debugger.DebuggingIsActive) {
                // Connection debugger first, otherwise a member debugger while debugging is
                // active.
                _localCachedDebugger = inCrmConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging();
            }
            else {
                _localCachedDebugger = null;
            }

         // The dictionary is created before the try block, so entries gathered before an exception
         // are still returned by the final return.
         Dictionary<string, object> results = new Dictionary<string, object>();

            try
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Started"); //<<<<
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Read the Settings");

                var query = new QueryExpression("alvoria_settings");
                {
                    query.Criteria.AddCondition("alvoria_key", ConditionOperator.Equal, ((eProductDisplayName)inProduct).ToString());
                    query.Criteria.AddCondition("alvoria_type", ConditionOperator.Equal, eProductType.server.ToString());
                    query.ColumnSet = new ColumnSet("alvoria_settingsid", "alvoria_key", "alvoria_type");

                    LinkEntity linkSettingsName = new LinkEntity()
                    {
                        Columns = new ColumnSet("alvoria_settingskeyvalueid", "alvoria_key", "alvoria_value"),
                        EntityAlias = "settingsvalue",
                        LinkFromEntityName = "alvoria_settings",
                        LinkFromAttributeName = "alvoria_settingsid",
                        LinkToEntityName = "alvoria_settingskeyvalue",
                        LinkToAttributeName = "alvoria_settingsid",
                        JoinOperator = JoinOperator.Inner
                    };
                    // One query fetches all keys. ConditionOperator.In takes the names as an
                    // object array, so each key is boxed.
                    linkSettingsName.LinkCriteria.AddCondition("alvoria_key", ConditionOperator.In, inSettingsNames.Keys.Select(temp => (object)temp).ToArray());
                    query.LinkEntities.Add(linkSettingsName);
                }

                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Excecute query");
                var entityCollection = inCrmConnection.CrmCommunicator.RetrieveMultiple(query);
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Had results: ");

                foreach (Entity setting in entityCollection.Entities)
                {

                    if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Result: " + entityCollection.Entities.Count.ToString());

                    if (setting.Contains("settingsvalue.alvoria_value"))
                    {
                        object value = setting["settingsvalue.alvoria_value"]; if (value is AliasedValue) value = ((AliasedValue)value).Value;
                        // The returned key is used to find the caller's entry. The result is then
                        // stored under the caller's spelling, not the spelling stored in CRM.
                        object key = setting["settingsvalue.alvoria_key"]; if (key is AliasedValue) key = ((AliasedValue)key).Value;

                        // Matching ignores case, as the CRM's does. A key that comes back twice
                        // keeps its first value, as the single-key read does.
                        var keyValue = (from a in inSettingsNames where string.Equals(a.Key, key.ToString(), StringComparison.OrdinalIgnoreCase) select a).First();
                        if (results.ContainsKey(keyValue.Key)) continue;

                        // Each key's type comes from the caller's dictionary. Example: {"Timeout":
                        // typeof(int)} with stored "30" gives a boxed int 30, while stored "abc"
                        // leaves "Timeout" out of the result.
                        if (keyValue.Value == typeof(string))
                        {
                            results.Add(keyValue.Key, value.ToString());
                        }
                        else
                        {
                            try
                            {
                                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("- Try cast");

                                // A failed conversion adds nothing, so callers must check
                                // ContainsKey rather than expect an entry for every requested
                                // name.
                                results.Add(keyValue.Key, TypeDescriptor.GetConverter(keyValue.Value).ConvertFromString(value.ToString()));
                            }
                            catch
                            {
                            }

                        }
                    }

                }



                // An empty result means no requested key had a value, or none converted.
                return results;

            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null)
                {
                    _localCachedDebugger.Error(ex);
                    Exception inner = ex.InnerException;
                    while (inner != null)
                    {
                        _localCachedDebugger.InnerError(inner);
                        inner = inner.InnerException;
                    }
                }
                if (_localCachedDebugger != null) _localCachedDebugger.LastException = ex;

            }
            finally
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.StopMemberDebugging();
            }

            return results;
        }


        /// <summary>
        /// Liest einen Wert aus dem ALVORIA Settings of the CRM Organisation (zugehörige Entität Settings) aus den Einstellungen der Organisation
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inProduct"></param>
        /// <param name="inSettingsName"></param>
        /// <param name="inCrmConnection"></param>
        /// <param name="inDefault"></param>
        /// <returns></returns>
        public static T RetrieveSingleSettingsKey<T>(eProduct inProduct, string inSettingsName, ManagedConnection inCrmConnection, T inDefault=default(T))
        {

            IDebugger _localCachedDebugger;
            if (Debugger.DebuggingIsActive) {
                // Connection debugger first, otherwise a member debugger while debugging is
                // active.
                _localCachedDebugger = inCrmConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging();
            }
            else {
                _localCachedDebugger = null;
            }
            
            try
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Started"); //<<<<
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Read the Settings");

                var query = new QueryExpression("alvoria_settings");
                {
                    // The container is chosen by the product's display-name text and server type,
                    // the same as in InitOrCreateSettings, so both find the same container.
                    query.Criteria.AddCondition("alvoria_key", ConditionOperator.Equal, ((eProductDisplayName)inProduct).ToString());
                    query.Criteria.AddCondition("alvoria_type", ConditionOperator.Equal, eProductType.server.ToString());
                    query.ColumnSet = new ColumnSet("alvoria_settingsid", "alvoria_key", "alvoria_type");

                    LinkEntity linkSettingsName = new LinkEntity()
                    {
                        Columns = new ColumnSet("alvoria_settingskeyvalueid", "alvoria_key", "alvoria_value"),
                        EntityAlias = "settingsvalue",
                        LinkFromEntityName = "alvoria_settings",
                        LinkFromAttributeName = "alvoria_settingsid",
                        LinkToEntityName = "alvoria_settingskeyvalue",
                        LinkToAttributeName = "alvoria_settingsid",
                        JoinOperator = JoinOperator.Inner
                    };
                    linkSettingsName.LinkCriteria.AddCondition("alvoria_key", ConditionOperator.Equal, inSettingsName);

                    query.LinkEntities.Add(linkSettingsName);
                }

                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Excecute query");
                // Same query and conversion as the delegated reader above, run through the
                // connection's communicator.
                EntityCollection results = inCrmConnection.CrmCommunicator.RetrieveMultiple(query);
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Had results: ");

                if (results.Entities.Count > 0)
                {
                    if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Result: " + results.Entities.Count.ToString());

                    // A matching row without the aliased value means the stored value is empty in
                    // CRM. inDefault is returned in that case.
                    if (results[0].Contains("settingsvalue.alvoria_value"))
                    {
                        object value = results[0]["settingsvalue.alvoria_value"]; if (value is AliasedValue) value = ((AliasedValue)value).Value;

                        if (typeof(T) == typeof(string))
                        {
                            return (T)(object)value.ToString();
                        }
                        else
                        {
                            try
                            {
                                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("- Try cast");

                                // Converts from text with T's TypeConverter. A failure returns
                                // inDefault right away and does not reach the outer catch.
                                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(value.ToString());
                            }
                            catch
                            {
                                return inDefault;
                            }

                        }
                    }
                    else
                        return inDefault;
                }
                else
                    return inDefault;



            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null)
                {
                    _localCachedDebugger.Error(ex);
                    Exception inner = ex.InnerException;
                    while (inner != null)
                    {
                        _localCachedDebugger.InnerError(inner);
                        inner = inner.InnerException;
                    }
                }
                if (_localCachedDebugger != null) _localCachedDebugger.LastException = ex;

            }
            finally
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.StopMemberDebugging();
            }
            // Reached only after an exception was caught and recorded on the debugger.
            return inDefault;
        }

        #region Cached

        /// <summary>
        /// Liest den Einstellungscontainer des Produkts ohne Neuanlage
        /// </summary>
        public static SimpleSettings Retrieve(eProduct inProduct, ManagedConnection inCrmConnection)
        {
            // Unlike RetrieveOrCreate, the instance is returned even when no container was read.
            // Instance methods that filter by the container id then have no container to use.
            return new SimpleSettings(inProduct, inCrmConnection, false);
        }

        /// <summary>
        /// Liest den Einstellungscontainer des Produkts und legt ihn bei Bedarf an
        /// </summary>
        public static SimpleSettings RetrieveOrCreate(eProduct inProduct, ManagedConnection inCrmConnection)
        {
            // The constructor cannot yield null. A null return here comes from the settingsEntity
            // check, meaning no container could be read or created.
            SimpleSettings settings = new SimpleSettings(inProduct, inCrmConnection, true);
            if (settings == null || settings.settingsEntity == null)
                return null;
            return settings;
        }

        /// <summary>
        /// Liest einen Wert aus dem zwischengespeicherten Einstellungssatz. Ist keiner zwischengespeichert, wird der Wert direkt aus dem Crm gelesen.
        /// </summary>
        public static string RetrieveSingleSettingsKeyFromCacheorLoad(eProduct inProduct, string inSettingsName, ManagedConnection inCrmConnection, string inDefault = null)
        {
            // Only an already cached instance is used. When none is cached, every call queries CRM
            // directly and nothing is added to the cache.
            SimpleSettings settings = GetOrLoadCached(inProduct, inCrmConnection, false);
            if (settings == null || settings.settingsEntity == null)
                return RetrieveSingleSettingsKey(inProduct, inSettingsName, inCrmConnection, inDefault);
            // updateInCache is false, so a miss read from CRM updates only this cached instance's
            // own dictionary, which is the cached one anyway.
            return settings.GetCachedValue(inSettingsName, inDefault, false);
        }

        /// <summary>
        /// Liest einen Wert aus dem zwischengespeicherten Einstellungssatz, der bei Bedarf geladen wird.
        /// Nicht vorhandene Schlüssel werden mit dem Standardwert zwischengespeichert.
        /// </summary>
        public static string RetrieveSingleSettingsKeyFromCacheorLoad_New(eProduct inProduct, string inSettingsName, ManagedConnection inCrmConnection, string inDefault = null)
        {
            string result;
            try
            {
                // Loads the product's instance into the cache when it is missing, so later calls
                // can answer from memory.
                SimpleSettings settings = GetOrLoadCached(inProduct, inCrmConnection, true);
                if (settings == null || settings.settingsEntity == null)
                {
                    result = RetrieveSingleSettingsKey(inProduct, inSettingsName, inCrmConnection, inDefault);
                }
                else
                {
                    // A value missing from the dictionary is read from CRM and, with updateInCache
                    // true, added to the cached instance under its lower-cased key.
                    result = settings.GetCachedValue(inSettingsName, inDefault, true);
                    lock (cachedLock)
                    {
                        // A key also missing in CRM gets a placeholder holding inDefault, stored
                        // under the name as passed. It has an empty logical name and no id, so
                        // SetValue and DeleteValue still go to CRM for it.
                        if (!settings.settingsCache.ContainsKey(inSettingsName))
                        {
                            Entity placeholder = new Entity(string.Empty);
                            placeholder.Attributes.Add("alvoria_value", inDefault);
                            settings.settingsCache.Add(inSettingsName, placeholder);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including one from the direct read, gives inDefault.
                result = inDefault;
            }
            return result;
        }

        /// <summary>
        /// Liefert den zwischengespeicherten Einstellungssatz oder null
        /// </summary>
        public static SimpleSettings RetrieveFromCache(eProduct inProduct, ManagedConnection inCrmConnection)
        {
            // Does not load. It returns null when nothing is cached or the cached instance has no
            // container.
            SimpleSettings settings = GetOrLoadCached(inProduct, inCrmConnection, false);
            if (settings == null || settings.settingsEntity == null)
                return null;
            return settings;
        }

        /// <summary>
        /// Liefert den zwischengespeicherten Einstellungssatz und lädt ihn bei Bedarf
        /// </summary>
        public static SimpleSettings RetrieveOrCreateFromCache(eProduct inProduct, ManagedConnection inCrmConnection)
        {
            // Loads through the constructor with createIfNot false when missing. Null is returned
            // when the loaded instance has no container.
            return GetOrLoadCached(inProduct, inCrmConnection, true);
        }

        private static SimpleSettings GetOrLoadCached(eProduct inProduct, ManagedConnection inCrmConnection, bool loadIfMissing)
        {
            // The whole lookup, including any constructor call and its CRM queries, runs inside
            // cachedLock. Other threads using the cache or the value dictionaries wait until the
            // load finishes.
            lock (cachedLock)
            {
                try
                {
                    Dictionary<eProduct, SimpleSettings> productCache = null;
                    // The organisation name is lower-cased, so "Sales" and "sales" share one cache
                    // entry.
                    string organisation = inCrmConnection.InitParameters.OrganisationName.ToLower();
                    if (cache.ContainsKey(organisation))
                    {
                        productCache = cache[organisation];
                    }
                    else
                    {
                        productCache = new Dictionary<eProduct, SimpleSettings>();
                        // The organisation entry is added even when this call goes on to return
                        // null, leaving an empty product dictionary behind.
                        cache.Add(organisation, productCache);
                    }

                    if (!productCache.ContainsKey(inProduct))
                    {
                        if (loadIfMissing)
                        {
                            SimpleSettings settings = new SimpleSettings(inProduct, inCrmConnection, false);
                            // An instance without a container is not cached, so the next call
                            // tries to load it again.
                            if (settings.settingsEntity == null)
                                return null;
                            productCache.Add(inProduct, settings);
                        }
                        else
                            return null;
                    }

                    return productCache[inProduct];
                }
                catch { }
                // Any exception, for example a missing organisation name, gives null. Callers then
                // fall back to reading CRM directly.
                return null;
            }
        }

        /// <summary>
        /// Liefert den zwischengespeicherten Wert, sonst wird er aus dem Crm gelesen
        /// </summary>
        public string GetCachedValue(string inKey, string inDefault = null, bool updateInCache = false)
        {
            // A hit needs both the key and a value attribute. Otherwise the value is read from the
            // CRM. A cached null value (a missing key kept with a null default) gives inDefault.
            lock (cachedLock)
            {
                // The key is lower-cased for lookup, so "Timeout" finds an entry stored as
                // "timeout". A cached null value gives inDefault through the null-conditional and
                // ?? operators.
                if (settingsCache.ContainsKey(inKey.ToLower()) && settingsCache[inKey.ToLower()].Attributes.ContainsKey("alvoria_value"))
                    return settingsCache[inKey.ToLower()].Attributes["alvoria_value"]?.ToString() ?? inDefault;
            }

            // GetValue runs outside the lock because it queries CRM, and it takes cachedLock
            // itself only for its dictionary writes.
            return GetValue(inKey, inDefault, updateInCache);
        }

        /// <summary>
        /// Liest den Wert aus dem Crm und übernimmt ihn in den Zwischenspeicher
        /// </summary>
        public string GetValue(string inKey, string inDefault = null, bool updateInCache = false)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive) {
                // The instance's debugger is preferred. A member debugger is started only if
                // needed while debugging is on.
                debugger = _localCachedDebugger ?? Debugger.UserDebugger.StartMemberDebugging();
            }
            try
            {
                // An empty or null key returns string.Empty, not inDefault.
                if (string.IsNullOrEmpty(inKey))
                {
                    if (debugger != null) debugger.Information("No key given");
                    return string.Empty;
                }

                var query = new QueryExpression("alvoria_settingskeyvalue");
                // The query filters by this instance's container id. If settingsEntity is null,
                // the access throws and the catch blocks return inDefault.
                query.Criteria.AddCondition("alvoria_settingsid", ConditionOperator.Equal, settingsEntity.Id);
                query.Criteria.AddCondition("alvoria_key", ConditionOperator.Equal, inKey);
                query.ColumnSet = new ColumnSet("alvoria_key", "alvoria_value");

                // Only the first matching record is used when the key is stored more than once.
                EntityCollection results = ParsedConnection.CrmCommunicator.RetrieveMultiple(query);
                if (results.Entities.Count > 0)
                {
                    Entity found = results.Entities[0];
                    string organisation = ParsedConnection.InitParameters.OrganisationName.ToLower();

                    lock (cachedLock)
                    {
                        // With updateInCache, the instance kept in the static cache for this
                        // organisation and product is updated too, which may be a different object
                        // from this one.
                        if (updateInCache && cache.ContainsKey(organisation) && cache[organisation].ContainsKey(Product))
                        {
                            SimpleSettings cachedSettings = cache[organisation][Product];
                            if (cachedSettings.settingsCache.ContainsKey(inKey.ToLower()))
                                cachedSettings.settingsCache[inKey.ToLower()].Attributes["alvoria_value"] = found.Attributes["alvoria_value"];
                            else
                                cachedSettings.settingsCache.Add(inKey.ToLower(), found);
                        }

                        // This instance's own dictionary is always updated, whatever updateInCache
                        // says.
                        if (settingsCache.ContainsKey(inKey.ToLower()))
                            settingsCache[inKey.ToLower()].Attributes["alvoria_value"] = found.Attributes["alvoria_value"];
                        else
                            settingsCache.Add(inKey.ToLower(), found);
                    }

                    // A record with an empty value lacks the attribute, so the indexer throws and
                    // the catch below returns inDefault.
                    return found.Attributes["alvoria_value"].ToString();
                }

                return inDefault;
            }
            catch (SoapException ex)
            {
                // Detail of a SoapException is the fault's XML, added to the message. Both catches
                // record the error on the global user debugger, even when debugging is off.
                if (debugger != null) debugger.Information("Error while reading the value: " + ex.Message + " | " + ex.Detail.OuterXml);
                Debugger.UserDebugger.LastException = ex;
            }
            catch (Exception ex)
            {
                if (debugger != null) debugger.Information("Error while reading the value: " + ex.Message + " | " + ex.StackTrace);
                Debugger.UserDebugger.LastException = ex;
            }
            return inDefault;
        }

        /// <summary>
        /// Schreibt den Wert. Liefert true, wenn ein bestehender Wert überschrieben wurde, false bei Neuanlage.
        /// </summary>
        public bool SetValue(string inKey, string inValue, bool updateInCache = false)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive) {
                // The instance's debugger is preferred. A member debugger is started only while
                // debugging is active and none is cached.
                debugger = _localCachedDebugger ?? Debugger.UserDebugger.StartMemberDebugging();
            }

            if (string.IsNullOrEmpty(inKey))
            {
                if (debugger != null) debugger.Information("Empty key, nothing to do");
                // An empty key writes nothing and reports true, the same result as an overwrite.
                return true;
            }

            Entity setting = null;
            // A cached entity is updated directly, without reading it again. A placeholder kept
            // for a key missing in the CRM has no id, so the CRM is asked instead.
            lock (cachedLock)
            {
                // Only a cached record with a real id is reused. A placeholder from
                // RetrieveSingleSettingsKeyFromCacheorLoad_New has Guid.Empty and leads to the CRM
                // query instead.
                if (settingsCache.ContainsKey(inKey.ToLower()) && settingsCache[inKey.ToLower()].Id != Guid.Empty)
                    setting = settingsCache[inKey.ToLower()];
            }

            if (setting == null)
            {
                var query = new QueryExpression("alvoria_settingskeyvalue");
                query.Criteria.AddCondition("alvoria_settingsid", ConditionOperator.Equal, settingsEntity.Id);
                query.Criteria.AddCondition("alvoria_key", ConditionOperator.Equal, inKey);
                query.ColumnSet = new ColumnSet("alvoria_key", "alvoria_value");

                EntityCollection results = ParsedConnection.CrmCommunicator.RetrieveMultiple(query);
                // The first matching record for this container is the one that gets overwritten.
                if (results.Entities.Count > 0)
                    setting = results.Entities[0];
            }

            if (setting != null)
            {
                // The value is set on the record object itself. When it came from the dictionary,
                // the cached value changes here, before Update is sent.
                setting["alvoria_value"] = inValue;
                ParsedConnection.CrmCommunicator.Update(setting);
                // true signals that an existing value was overwritten.
                return true;
            }

            // The new record carries key, value and the active flag, but no container reference.
            // The link is made by the Associate call after Create.
            var newSetting = new Entity("alvoria_settingskeyvalue");
            newSetting.Attributes.Add("alvoria_key", inKey);
            newSetting.Attributes.Add("alvoria_value", inValue);
            newSetting.Attributes.Add("alvoria_active", true);

            if (debugger != null) debugger.Information("Create new settings value");

            Guid newSettingId = ParsedConnection.CrmCommunicator.Create(newSetting);

            var relatedEntities = new EntityReferenceCollection();
            relatedEntities.Add(new EntityReference(settingsEntity.LogicalName, settingsEntity.Id));
            // Associating through this relationship with the referencing role attaches the new
            // value record to this instance's container.
            var relationship = new Relationship("alvoria_settings_settingskeyvalue");
            relationship.PrimaryEntityRole = EntityRole.Referencing;
            ParsedConnection.CrmCommunicator.GetBaseProvider().Associate("alvoria_settingskeyvalue", newSettingId, relationship, relatedEntities);

            // Reads the new record back so this instance's dictionary, and the static cache when
            // updateInCache is set, hold it with its id.
            GetValue(inKey, null, updateInCache);
            // false signals that the value was newly created.
            return false;
        }

        /// <summary>
        /// Löscht den Wert im Crm und im Zwischenspeicher. Liefert false, wenn kein Wert gefunden wurde.
        /// </summary>
        public bool DeleteValue(string inKey, bool updateInCache = false)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive) {
                debugger = _localCachedDebugger ?? Debugger.UserDebugger.StartMemberDebugging();
            }

            if (string.IsNullOrEmpty(inKey))
            {
                if (debugger != null) debugger.Information("Empty key, nothing to do");
                // An empty key deletes nothing and reports true.
                return true;
            }

            Entity setting = null;
            // The organisation key is computed outside the lock. Later it is used to remove the
            // key from the static cache instance as well.
            string organisation = ParsedConnection.InitParameters.OrganisationName.ToLower();
            lock (cachedLock)
            {
                // As in SetValue, a placeholder without an id is not used. The record is looked up
                // in CRM instead.
                if (settingsCache.ContainsKey(inKey.ToLower()) && settingsCache[inKey.ToLower()].Id != Guid.Empty)
                    setting = settingsCache[inKey.ToLower()];
            }

            if (setting == null)
            {
                var query = new QueryExpression("alvoria_settingskeyvalue");
                query.Criteria.AddCondition("alvoria_settingsid", ConditionOperator.Equal, settingsEntity.Id);
                query.Criteria.AddCondition("alvoria_key", ConditionOperator.Equal, inKey);
                query.ColumnSet = new ColumnSet("alvoria_key", "alvoria_value");

                EntityCollection results = ParsedConnection.CrmCommunicator.RetrieveMultiple(query);
                if (results.Entities.Count > 0)
                    setting = results.Entities[0];
            }

            if (setting != null)
            {
                // Deletes by the record's logical name, lower-cased, and id. Records reaching here
                // always come from CRM and have an id.
                ParsedConnection.CrmCommunicator.Delete(setting.LogicalName.ToLower(), setting.Id);

                // The key is removed from this instance and from the cached instance for the
                // organisation and product, whatever updateInCache says.
                lock (cachedLock)
                {
                    if (settingsCache.ContainsKey(inKey.ToLower()))
                        settingsCache.Remove(inKey.ToLower());

                    if (cache.ContainsKey(organisation) && cache[organisation].ContainsKey(Product) && cache[organisation][Product].settingsCache.ContainsKey(inKey.ToLower()))
                        cache[organisation][Product].settingsCache.Remove(inKey.ToLower());
                }

                return true;
            }
            // false means no record for the key existed in this container.
            return false;
        }


        /// <summary>
        /// Abfrage mehrerer
        /// </summary>
        /// <param name="inMC"></param>
        /// <param name="inAttributeName"></param>
        /// <returns></returns>
        public static Dictionary<string, T> GetAttributes<T>(ManagedConnection inMC, params string[] inAttributeName)
        {
            try
            {
                // Uses the connection's own product. Any failure gives an empty dictionary.
                return GetAttributes<T>(inMC, inMC.Product, inAttributeName);
            }
            catch { }
            return new Dictionary<string, T>();
        }

        /// <summary>
        /// Erkennt nur Einstellungen (Einstellung aus Einstellungsentität)
        /// </summary>
        /// <param name="inMC"></param>
        /// <param name="inAttributeName"></param>
        /// <returns></returns>
        public static Dictionary<string,T> GetAttributes<T>(ManagedConnection inMC, eProduct inProduct, params string[] inAttributeName)
        {
            Dictionary<string, T> result = new Dictionary<string, T>();
            try
            {
                var query = new QueryExpression("alvoria_settings");
                {

                    // The criteria go into an AND filter, so the container must match both the
                    // product key and the server type.
                    var condition = query.Criteria.AddFilter(LogicalOperator.And);
                    // These are columns of the container record itself, not value rows from
                    // alvoria_settingskeyvalue.
                    query.ColumnSet = new ColumnSet(inAttributeName);
                    // The product is cast to eProductDisplayName for the key text, as in the other
                    // container queries.
                    condition.AddCondition("alvoria_key", ConditionOperator.Equal, ((eProductDisplayName)inProduct).ToString());
                    condition.AddCondition("alvoria_type", ConditionOperator.Equal, eProductType.server.ToString());
                }


                var SimpleSettingsCollection = inMC.CrmCommunicator.RetrieveMultiple(query);
                if (SimpleSettingsCollection.Entities.Count > 0)
                {
                    // Only requested names are taken, compared without case. CRM leaves null
                    // columns out, so a requested column that is empty has no entry.
                    foreach (var attr in SimpleSettingsCollection.Entities[0].Attributes.Where(a => inAttributeName.Contains(a.Key, StringComparer.OrdinalIgnoreCase)))
                    {
                        try
                        {
                            if (typeof(T) == typeof(string))
                            {
                                var tempResult = attr.Value;
                                // For string, the raw column value is cast, not converted. A
                                // non-string column such as a number throws here, the catch below
                                // swallows it, and that attribute is left out.
                                result.Add(attr.Key, (T)tempResult);
                            }
                            else
                            {
                                try
                                {
                                    // For other types the column's text goes through the
                                    // TypeConverter, for example "5" to int 5.
                                    T tempResult = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(attr.Value.ToString());
                                    result.Add(attr.Key, tempResult);
                                }
                                catch
                                {
                                    // Unlike RetrieveSettingsKeys, a failed conversion still adds
                                    // the attribute, with default(T), such as 0 for int.
                                    result.Add(attr.Key, default(T));
                                }
                            }
                        }
                        catch { }

                    }
                }
            }
            catch { }
            return result;
        }



        /// <summary>
        /// Fragt die ID der ALVORIA Settings (sofern korrekt ausgefüllt) des zugeh Entra Tenants ab. Ruft die Impementation mit dem aktuellen inMC.Produkt auf
        /// </summary>
        /// <param name="inMC"></param>
        /// <param name="CacheTimeMinutes"></param>
        /// <returns></returns>
        public static string GetGraphTenantIdFromCRM(ManagedConnection inMC, int CacheTimeMinutes = 15)
        {
            // Uses the connection's product, so the tenant id is read from that product's
            // container.
            return GetGraphTenantIdFromCRM(inMC, inMC.Product, CacheTimeMinutes);
        }

        /// <summary>
        /// Fragt die ID der ALVORIA Settings (sofern korrekt ausgefüllt) des zugeh Entra Tenants ab.
        /// </summary>
        /// <param name="inMC"></param>
        /// <param name="inProduct"></param>
        /// <param name="CacheTimeMinutes"></param>
        /// <returns></returns>
        public static string GetGraphTenantIdFromCRM(ManagedConnection inMC, eProduct inProduct, int CacheTimeMinutes = 15)
        {
            // The lock is per connection, and the cached tenant id lives on the connection object,
            // so every caller on that connection shares it.
            lock (inMC._tenantIdCacheLock)
            {
                // The cache is cleared once more than CacheTimeMinutes have passed. With 15, a
                // value stamped 15 minutes ago is kept, and one stamped 16 minutes ago is read
                // again.
                if (inMC._tenantIdCacheTimeStamp.AddMinutes(CacheTimeMinutes) < DateTime.UtcNow) inMC._tenantIdCache = null;

                // Blank values count as missing too. When the setting is absent, the empty default
                // keeps the cache blank, so every call queries CRM again.
                if (string.IsNullOrWhiteSpace(inMC._tenantIdCache))
                {
                    //Caching TenantId
                    inMC._tenantIdCache = RetrieveSingleSettingsKey(inProduct, "helper_microsoft_graph_tenantid", inMC, string.Empty);
                    // The timestamp is set only after a read, starting a new expiry window.
                    inMC._tenantIdCacheTimeStamp = DateTime.UtcNow;
                }

                return inMC._tenantIdCache;
            }
        }


        public static int? GetSubscriptionNumberNullable(ManagedConnection inMC, eProduct inProduct, int CacheTimeMinutes = 15)
        {
            // Passes only the asked product, but within the cache window the dictionary filled by
            // an earlier call is returned.
            var res = GetSubscriptionNumbers(inMC, CacheTimeMinutes, inProduct);
            // A product without a cached number gives null here, while GetSubscriptionNumber gives
            // -1 for the same case.
            if (res.TryGetValue(inProduct, out int z))
            {
                return z;
            }
            else
                return null;
        }

        public static int GetSubscriptionNumber(ManagedConnection inMC, eProduct inProduct, int CacheTimeMinutes = 15)
        {
            // -1 marks "no number" because the method returns a plain int.
            var tmpres = GetSubscriptionNumbers(inMC, CacheTimeMinutes, inProduct); 
            if (tmpres.TryGetValue(inProduct, out int z))
            {
                return z;
            }
            else
                return -1;
        }

        /// <summary>
        /// Liest die Lizenzanzahl wie in System.Lizenzen hinterlegt aus
        /// 
        /// Wird AutoMerge oder DocumentsCorePack abgefragt, werden beide abgefragt
        /// 
        /// </summary>
        /// <param name="inMC"></param>
        /// <param name="CacheTimeMinutes"></param>
        /// <param name="inProducts"></param>
        /// <returns></returns>
        public static Dictionary<eProduct, int> GetSubscriptionNumbers(ManagedConnection inMC, int CacheTimeMinutes = 15, params eProduct[] inProducts)
        {

            // A copy is made so the additions below never change the caller's array.
            var checkProducts = new List<eProduct>(inProducts);

            lock (inMC._subscriptionNumbersCacheLock)
            {
                // The query runs only after the cache window has expired. Until then the stored
                // dictionary is returned as is, even if it was filled for other products than the
                // ones asked now.
                if (inMC._subscriptionNumbersCacheTimeStamp.AddMinutes(CacheTimeMinutes) < DateTime.UtcNow)
                {
                    inMC._subscriptionNumbersCache = null;

                    //Wenn inMC.product nicht drin ist, integriere
                    if (checkProducts.Count == 0)
                        checkProducts.Add(inMC.Product);

                    
                    // When either of the two paired products is asked, both are added so one query
                    // fills numbers for both.
                    if (checkProducts.Contains(eProduct.AutoMerge) || checkProducts.Contains(eProduct.DocumentsCorePack))
                    {
                        //Auto-Merge- und VelteVik-Lizenzen sind regelmäßig redundant
                        if (!checkProducts.Contains(eProduct.AutoMerge))  checkProducts.Add(eProduct.AutoMerge);
                        if (!checkProducts.Contains(eProduct.DocumentsCorePack)) checkProducts.Add(eProduct.DocumentsCorePack);
                    }



                    if (inMC._subscriptionNumbersCache == null)
                    { 
                        inMC._subscriptionNumbersCache = new Dictionary<eProduct, int>();

                        var query = new QueryExpression("alvoria_settings");
                        {
                            var condition = query.Criteria.AddFilter(LogicalOperator.And);
                            query.ColumnSet = new ColumnSet("alvoria_subscriptionnumber", "alvoria_key"); 
                            // The In condition lists the eProduct member names as container keys.
                            condition.AddCondition("alvoria_key", ConditionOperator.In, checkProducts.Select(a => a.ToString()).ToArray() ); 
                            condition.AddCondition("alvoria_type", ConditionOperator.Equal, eProductType.server.ToString()); //Enger Rückgabewert: Server 
                        }
 
                        var SettingsEntityCollection = inMC.CrmCommunicator.RetrieveMultiple(query);
                        foreach (Entity attributeResult in SettingsEntityCollection.Entities)
                        {
                            try
                            { 
                                // The returned key is parsed as an eProductDisplayName name and
                                // cast to eProduct. A key that is not such a name throws, and that
                                // container is skipped.
                                var productIdName = (eProduct) (eProductDisplayName) Enum.Parse(typeof(eProductDisplayName), attributeResult.Attributes["alvoria_key"].ToString());

                                // A container without the number column, which includes an empty
                                // number in CRM, is left out of the result.
                                if (!attributeResult.Attributes.ContainsKey("alvoria_subscriptionnumber")) continue;

                                // The column is converted through its text, for example "25" to
                                // 25. Non-numeric text throws and the container is skipped.
                                var val = (int)TypeDescriptor.GetConverter(typeof(int)).ConvertFromString(attributeResult.Attributes["alvoria_subscriptionnumber"].ToString());

                                // Add throws on a second container for the same product. The first
                                // number is kept and the duplicate is skipped.
                                inMC._subscriptionNumbersCache.Add(productIdName, val); 

                            }
                            catch { } 
                        }

                        // The timestamp is set after the loop, so an exception from the query
                        // itself leaves the old timestamp and a null cache.
                        inMC._subscriptionNumbersCacheTimeStamp = DateTime.UtcNow;
                    }
                }
                return inMC._subscriptionNumbersCache;
            }
        }


        public static T GetAttribute<T>(ManagedConnection inMC, string inAttributeName, T inDefaultValue = default(T))
        {
            try
            {
                // Uses the connection's product. Any failure gives inDefaultValue.
                return GetAttribute(inMC, inMC.Product, inAttributeName, inDefaultValue);
            }
            catch { }
            return inDefaultValue;
        }

        /// <summary>
        /// Erkennt nur Einstellungen (Einstellung aus Einstellungsentität)
        /// </summary>
        /// <param name="inMC"></param>
        /// <param name="inAttributeName"></param>
        /// <returns></returns>
        public static T GetAttribute<T>(ManagedConnection inMC, eProduct inProduct, string inAttributeName, T inDefaultValue = default(T))
        {
         
            try
            {
                var query = new QueryExpression("alvoria_settings");
                {

                    var condition = query.Criteria.AddFilter(LogicalOperator.And);
                    // The requested name is a column of the container record itself, not a
                    // value-record key.
                    query.ColumnSet = new ColumnSet(inAttributeName);
                    condition.AddCondition("alvoria_key", ConditionOperator.Equal, ((eProductDisplayName) inProduct).ToString());
                    condition.AddCondition("alvoria_type", ConditionOperator.Equal, eProductType.server.ToString());
                }


                var SimpleSettingsCollection = inMC.CrmCommunicator.RetrieveMultiple(query);
                if (SimpleSettingsCollection.Entities.Count > 0)
                { 
                    // Contains is false when the column is empty in CRM, because null columns are
                    // not returned.
                    if (SimpleSettingsCollection.Entities[0].Contains(inAttributeName))
                    {
                        try
                        {
                            if (typeof(T) == typeof(string))
                            {
                                // For string, ToString is used, unlike GetAttributes, which casts.
                                // A number column holding 5 gives "5" here.
                                return (T)(object) SimpleSettingsCollection.Entities[0].Attributes[inAttributeName].ToString();
                            }
                            else
                            {
                                try
                                {
                                    // Other types convert from the column's text. A failure
                                    // returns inDefaultValue right away.
                                    return (T) TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(SimpleSettingsCollection.Entities[0].Attributes[inAttributeName].ToString());
                                }
                                catch
                                {
                                    return inDefaultValue;
                                }
                            }
                        }
                        catch { }

                    }
                }
            }
            catch { }
            return inDefaultValue;
        }
        #endregion

        /// <summary>
        /// Schreibt / überschreibt den Settingswert.
        /// </summary>
        /// <param name="inProduct"></param>
        /// <param name="inSettingsName"></param>
        /// <param name="inCrmConnection"></param>
        /// <param name="inValue"></param>
        public static bool Upsert(eProduct inProduct, string inSettingsName, ManagedConnection inCrmConnection, string inValue)
        {
            string dummy;
            // Calls the full overload and discards the previous value.
            return SimpleSettings.Upsert(inProduct, inSettingsName, inCrmConnection, inValue, out dummy);

        }

        /// <summary>
        /// Schreibt / überschreibt den Settingswert.
        /// </summary>
        /// <param name="inProduct"></param>
        /// <param name="inSettingsName"></param>
        /// <param name="inCrmConnection"></param>
        /// <param name="inValue"></param>
        /// <param name="OriginalValue">Wert, den die Einstellung vor dem Upsert hatte. Wird bei Neuanlage mit null ausgegeben.</param>
        public  static bool Upsert(eProduct inProduct, string inSettingsName, ManagedConnection inCrmConnection, string inValue, out string OriginalValue)
        {

            IDebugger _localCachedDebugger;
            if (Debugger.DebuggingIsActive) {
                _localCachedDebugger = inCrmConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging();
            }
            else {
                _localCachedDebugger = null;
            }


            // OriginalValue stays null when a new record is created or when the call fails.
            OriginalValue = null;

            try
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Started"); //<<<<
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Read the Settings");

                // The value record is looked up directly by key, joined to the product's server
                // container, in one query.
                var query = new QueryExpression("alvoria_settingskeyvalue");
                {
                    query.ColumnSet = new ColumnSet("alvoria_settingskeyvalueid", "alvoria_key", "alvoria_value"); 
                    query.Criteria.AddCondition("alvoria_key", ConditionOperator.Equal, inSettingsName);

                    LinkEntity linkSettingsSystemname = new LinkEntity()
                    {
                        LinkFromEntityName = "alvoria_settingskeyvalue",
                        LinkFromAttributeName = "alvoria_settingsid",
                        LinkToEntityName = "alvoria_settings",
                        LinkToAttributeName = "alvoria_settingsid",
                        JoinOperator = JoinOperator.Inner
                    };

                    linkSettingsSystemname.LinkCriteria.AddCondition("alvoria_key", ConditionOperator.Equal, ((eProductDisplayName)inProduct).ToString());
                    linkSettingsSystemname.LinkCriteria.AddCondition("alvoria_type", ConditionOperator.Equal, eProductType.server.ToString());

                    query.LinkEntities.Add(linkSettingsSystemname);

                }

             
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Excecute query");
                var entityCollection = inCrmConnection.CrmCommunicator.RetrieveMultiple(query);
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Had results: ");

                if (entityCollection.Entities.Count > 0)
                {
                    if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Result: " + entityCollection.Entities.Count.ToString() + " result");
                    // A stored empty value is reported as string.Empty, while creation leaves
                    // null, so callers can tell the two apart.
                    try { OriginalValue = entityCollection[0]["alvoria_value"]?.ToString() ?? string.Empty; }
                    catch { }

                    // Only the first matching record is changed, even when the key is stored more
                    // than once.
                    entityCollection[0]["alvoria_value"] = inValue;

                    inCrmConnection.CrmCommunicator.Update(entityCollection[0]);


                    if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Setting updated");//<<<<

                    return true;

                }
                else
                {
                    if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Retrieve Setting ");//<<<<

                    // If no container exists, this returns Guid.Empty. The Create below then fails
                    // and is recorded in the catch block, and false is returned.
                    var SettingsId = SimpleSettings.RetrieveSingleSetting(inProduct, inCrmConnection);

                    var setting = new Entity("alvoria_settingskeyvalue");
                    setting["alvoria_key"] = inSettingsName;
                    setting["alvoria_value"] = inValue;
                    // Here the container is linked through the lookup column at creation, while
                    // SetValue creates first and associates afterwards.
                    setting["alvoria_settingsid"] = new EntityReference("alvoria_settings", SettingsId);

                    if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Create Setting");//<<<<
                    inCrmConnection.CrmCommunicator.Create(setting);
                    if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Settings created");//<<<<
                    // A create also reports true. The out value, still null, shows that nothing
                    // existed before.
                    return true;
                }



            }
            catch (Exception ex)
            {
                // The static LastException is set on every failure, whatever the debugging state.
                ALVORIA.CrmDataProvider.PerfectCoding.Debugger.LastException = ex;

                if (Debugger.DebuggingIsActive && _localCachedDebugger != null)
                {
                    _localCachedDebugger.Error(ex);
                    Exception inner = ex.InnerException;
                    while (inner != null)
                    {
                        _localCachedDebugger.InnerError(inner);
                        inner = inner.InnerException;
                    }
                }
                if (_localCachedDebugger != null) _localCachedDebugger.LastException = ex;

            }
            finally
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.StopMemberDebugging();
            }
            // Only an update or a create returns true, from inside the try block; a caught
            // failure returns false.
            return false;
        }

        /// <summary>
        /// Returns the id of the product's server-type container, or Guid.Empty when there is none
        /// or the query fails. The not-found exceptions below are thrown only to be recorded in the
        /// catch.
        /// </summary>
        public static Guid RetrieveSingleSetting(eProduct inProduct, ManagedConnection inCrmConnection)
        {
            IDebugger _localCachedDebugger;
            if (Debugger.DebuggingIsActive) {
                _localCachedDebugger = inCrmConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging();
            }
            else {
                _localCachedDebugger = null;
            }
            try
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Started"); //<<<<

                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Read the Settings");

                var query = new QueryExpression("alvoria_settings");
                {
                    query.Criteria.AddCondition("alvoria_key", ConditionOperator.Equal, ((eProductDisplayName)inProduct).ToString());
                    query.Criteria.AddCondition("alvoria_type", ConditionOperator.Equal, eProductType.server.ToString());
                    query.ColumnSet = new ColumnSet("alvoria_settingsid", "alvoria_key", "alvoria_type");

                }

                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Excecute query");
                var entityCollection = inCrmConnection.CrmCommunicator.RetrieveMultiple(query);
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Had results: ");

                if (entityCollection.Entities.Count > 0)
                {//settingsentity
                    if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.Information("Result: " + entityCollection.Entities.Count.ToString());

                    if (entityCollection[0].Contains("alvoria_settingsid"))
                    {
                        // The id is read back through its text form and parsed as a Guid.
                        return Guid.Parse(entityCollection[0]["alvoria_settingsid"].ToString());


                    }
                    else
                        throw new Exception("Setting container type (alvoria_settings) for product " + inProduct.ToString() + " not found.");
                }
                else
                    throw new Exception("Setting container type (alvoria_settings) for product " + inProduct.ToString() + " not found.");



            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null)
                {
                    _localCachedDebugger.Error(ex);
                    Exception inner = ex.InnerException;
                    while (inner != null)
                    {
                        _localCachedDebugger.InnerError(inner);
                        inner = inner.InnerException;
                    }
                }
                if (_localCachedDebugger != null) _localCachedDebugger.LastException = ex;

            }
            finally
            {
                if (Debugger.DebuggingIsActive && _localCachedDebugger != null) _localCachedDebugger.StopMemberDebugging();
            }
            // Reached only after an exception was recorded. Guid.Empty signals that there is no
            // container.
            return Guid.Empty;
        }

        internal static T GetDataImpl<T>(eProduct inProduct, string inSettingsName, Func<QueryBase, EntityCollection> inDataReader, T inDefault, IDebugger debug)
        {
            // Wraps the given debugger in a lambda that always returns the same instance, so both
            // overloads share one implementation.
            return GetDataImpl(inProduct, inSettingsName, inDataReader, inDefault, () => debug);
        }

        internal static T GetDataImpl<T>(eProduct inProduct, string inSettingsName, Func<QueryBase, EntityCollection> inDataReader, T inDefault, Func<IDebugger> debuggerProvider)
        {
            try
            {
                // The provider is invoked at each log line, so it may return different debuggers
                // or null. Unlike the other readers, these calls do not check DebuggingIsActive.
                debuggerProvider?.Invoke()?.Information("Started"); //<<<<
                debuggerProvider?.Invoke()?.Information("Read the Settings");

                var query = new QueryExpression("alvoria_settings");
                {
                    query.Criteria.AddCondition("alvoria_key", ConditionOperator.Equal, ((eProductDisplayName)inProduct).ToString());
                    query.Criteria.AddCondition("alvoria_type", ConditionOperator.Equal, eProductType.server.ToString());
                    query.ColumnSet = new ColumnSet("alvoria_settingsid", "alvoria_key", "alvoria_type");

                    LinkEntity linkSettingsName = new LinkEntity()
                    {
                        Columns = new ColumnSet("alvoria_settingskeyvalueid", "alvoria_key", "alvoria_value"),
                        EntityAlias = "settingsvalue",
                        LinkFromEntityName = "alvoria_settings",
                        LinkFromAttributeName = "alvoria_settingsid",
                        LinkToEntityName = "alvoria_settingskeyvalue",
                        LinkToAttributeName = "alvoria_settingsid",
                        JoinOperator = JoinOperator.Inner
                    };
                    linkSettingsName.LinkCriteria.AddCondition("alvoria_key", ConditionOperator.Equal, inSettingsName);

                    query.LinkEntities.Add(linkSettingsName);
                }

                debuggerProvider?.Invoke()?.Information("Excecute query");
                EntityCollection results = inDataReader(query);
                debuggerProvider?.Invoke()?.Information("Had results: ");

                // Same rules as the other single-key readers: the first row is used, a missing
                // value or failed conversion gives inDefault, and a string returns the text
                // unchanged.
                if (results.Entities.Count > 0)
                {
                    debuggerProvider?.Invoke()?.Information("Result: " + results.Entities.Count.ToString());

                    if (results[0].Contains("settingsvalue.alvoria_value"))
                    {
                        object value = results[0]["settingsvalue.alvoria_value"]; if (value is AliasedValue) value = ((AliasedValue)value).Value;

                        if (typeof(T) == typeof(string))
                        {
                            return (T)(object)value.ToString();
                        }

                        try
                        {
                            debuggerProvider?.Invoke()?.Information("- Try cast");

                            // Converts the text with T's TypeConverter, for example "True" to bool
                            // true. A failure is caught right here and returns inDefault.
                            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(value.ToString());
                        }
                        catch
                        {
                            return inDefault;
                        }
                    }
                    return inDefault;
                }
                return inDefault;
            }
            catch (Exception ex)
            {
                // The error chain is logged only while debugging is active, but LastException
                // below is set whenever the provider yields a debugger.
                if (Debugger.DebuggingIsActive && debuggerProvider != null)
                {
                    debuggerProvider.Invoke()?.Error(ex);
                    Exception inner = ex.InnerException;
                    while (inner != null)
                    {
                        debuggerProvider.Invoke()?.InnerError(inner);
                        inner = inner.InnerException;
                    }
                }
                IDebugger debugger = debuggerProvider?.Invoke();
                if (debugger != null) debugger.LastException = ex;
            }
            finally
            {
                // The finally block stops member debugging on whatever debugger the provider
                // returns at that moment, while debugging is active.
                if (Debugger.DebuggingIsActive && debuggerProvider != null) debuggerProvider.Invoke()?.StopMemberDebugging();
            }
            // Reached only after an exception was caught and recorded.
            return inDefault;
        }
        #endregion
    }
}
