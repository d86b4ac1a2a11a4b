using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace ALVORIA.CrmDataProvider.PluginBase
{
    /// <summary>
    /// Load the ALVORIA product custom settings, to use this class follow the next steps:
    /// 1) Check if the product has the custom settings, if the component don't have run the next steps:
    ///     a) Create an entity "ALVORIA_Product" with the Name (Schema naName: ALVORIA_Name) of the product or
    ///     component e.g. "CCP 10.5.1.2"
    ///     b) For each setting create an entity "ALVORIA_ProductSetting" with the myProperties "ALVORIA_Name" and
    ///     "ALVORIA_Value" and link the "ALVORIA_Product" to the "ALVORIA_ProductSettings" relationship
    /// 2) Create the component custom settings class:
    ///     a) Create a new class based in PluginSettings class
    ///     b) Override the _queryFilter property to notify that we need to load only the component settings
    /// </summary>
    public class PluginSettings
    {
        #region Instance members
        private ContextManagement _pluginManager;

        private string _productName;

        private List<PluginSetting> _settings;

        private Guid _settingsId = Guid.Empty;

        private List<string> _excludedSettingNames = new List<string>();

        private List<string> _includedSettingNames = new List<string>();

        /// <summary>
        /// These columns are read for every setting record, and Update reuses them when it
        /// retrieves a record before writing.
        /// </summary>
        internal readonly ColumnSet SettingColumns = new ColumnSet(new string[] { dx.ars(-1282548300), dx.ars(-1282548322), dx.ars(-1282548681) });
        #endregion Instance members
        public PluginSettings(ContextManagement inPM)
        {
            this.SetPluginManager(inPM);
        }

        public ContextManagement PluginManager
        {
            get
            {
                return _pluginManager;
            }
        }
        private void SetPluginManager(ContextManagement myPluginManager)
        {
            _pluginManager = myPluginManager;
        }

        /// <summary>
        /// Get/Set the product name
        /// </summary>
        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                _productName = value;
            }
        }

        /// <summary>
        /// Get/Set the excluded settings names to load
        /// </summary>
        public List<string> ExcludedSettingNames
        {
            get
            {
                return _excludedSettingNames;
            }
            set
            {
                _excludedSettingNames = value;
            }
        }

        /// <summary>
        /// Get/Set the included settings names to load
        /// </summary>
        public List<string> IncludedSettingNames
        {
            get
            {
                return _includedSettingNames;
            }
            set
            {
                _includedSettingNames = value;
            }
        }

        /// <summary>
        /// Get/Set the charging settings collection
        /// </summary>
        public List<PluginSetting> Settings
        {
            get
            {
                // The settings load lazily on first access and are then cached. Changes to the
                // filters or ProductName after that have no effect on this instance.
                if (_settings == null)
                {
                    _settings = new List<PluginSetting>();
                    LoadSettings();
                }
                return _settings;
            }
        }

        /// <summary>
        /// Get the setting value by the setting name
        /// </summary>
        /// <param name="inSettingsName">Setting to get the value</param>
        /// <returns>The setting Value</returns>
        public string this[String inSettingsName]
        {
            get
            {
                PluginSetting settings = null;
                try
                {
                    // Only the first setting with a matching name counts, and the match is
                    // case-sensitive. Null means the name was not found or loading failed.
                    settings = Settings.Where(s => s.Name == inSettingsName).FirstOrDefault();
                    if (settings != null)
                    {
                        PluginManager.Information(dx.ars(-1282916547), inSettingsName + dx.ars(-1282655965) + settings.Value);
                        return settings.Value;
                    }
                    PluginManager.Information(dx.ars(-1282916547), inSettingsName + dx.ars(-1282916583));
                }
                catch (Exception errorMessage)
                {
                    PluginManager.Error(dx.ars(-1282916374), errorMessage);
                }
                return null;
            }
        }

        /// <summary>
        /// Get the value of a setting with a specific type
        /// </summary>
        /// <typeparam name="T">The setting return type</typeparam>
        /// <param name="inSettingsName">Setting to get the value</param>
        /// <param name="inDefaultValue">The default value if the setting value can't be converted to the type</param>
        /// <returns>The setting value in the specific type</returns>
        public T GetValue<T>(String inSettingsName, T inDefaultValue = default(T))
        {
            try
            {
                PluginManager.Information(dx.ars(-1282916407), dx.ars(-1282916439) + inSettingsName + dx.ars(-1282918186) + typeof(T).FullName);
                if (typeof(T) == typeof(string))
                {
                    PluginManager.Information(dx.ars(-1282916407), dx.ars(-1282916420));
                    string stringValue = this[inSettingsName];
                    return stringValue != null ? (T)(object)stringValue : inDefaultValue;
                }
                try
                {
                    PluginManager.Information(dx.ars(-1282916407), dx.ars(-1282916468) + this[inSettingsName].ToString());
                    return (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(this[inSettingsName].ToString());
                }
                catch
                {
                    PluginManager.Information(dx.ars(-1282916407), inSettingsName + dx.ars(-1282916753));
                    return inDefaultValue;
                }
            }
            catch
            {
            }
            return default(T);
        }

        /// <summary>
        /// Load the ALVORIA product setting from CRM
        /// </summary>
        private void LoadSettings()
        {
            PluginManager.Information(dx.ars(-1282916796), dx.ars(-1282916769));
            if (_settings != null)
                _settings.Clear();
            try
            {
                // Per-record errors are logged and skipped, so one bad record does not stop the
                // others from loading. An empty result leaves an empty list, so a missing product
                // or query failure also looks like "no settings".
                foreach (Entity entity in PluginManager.Service.RetrieveMultiple(Query).Entities)
                {
                    try
                    {
                        // Duplicate names keep only the first record returned.
                        if (_settings.Where(p => p.Name == entity[dx.ars(-1282548681)].ToString()).FirstOrDefault() == null)
                        {
                            PluginSetting setting = new PluginSetting
                            {
                                Id = entity.Id,
                                Name = entity[dx.ars(-1282548681)].ToString(),
                                Value = (entity.GetAttributeValue<string>(dx.ars(-1282548300)) ?? String.Empty).ToString(),
                                Parent = this
                            };
                            _settings.Add(setting);
                            PluginManager.Information(dx.ars(-1282916796), dx.ars(-1282916821) + setting.ToString());
                        }
                    }
                    catch (Exception errorMessage)
                    {
                        PluginManager.Error(dx.ars(-1282916812), errorMessage);
                    }
                }
            }
            catch (Exception errorMessage)
            {
                PluginManager.Error(dx.ars(-1282916812), errorMessage);
            }
        }

        /// <summary>
        /// Get the ALVORIA_Product GUID from Crm
        /// </summary>
        public Guid SettingsID
        {
            get
            {
                // Guid.Empty is used as "not looked up yet". When no product matches, the query
                // runs again on every access.
                if (_settingsId == Guid.Empty)
                {
                    PluginManager.Information(dx.ars(-1282916838), dx.ars(-1282916624) + this.ProductName);
                    QueryExpression query = new QueryExpression(dx.ars(-1282551206));
                    query.ColumnSet = new ColumnSet(new string[] { dx.ars(-1282548650) });
                    query.Criteria.AddCondition(dx.ars(-1282548681), ConditionOperator.Equal, this.ProductName);
                    query.Criteria.AddCondition(dx.ars(-1282551270), ConditionOperator.Equal, dx.ars(-1282916671));
                    var collection = PluginManager.Service.RetrieveMultiple(query);
                    if (collection.Entities.Count > 0)
                        _settingsId = collection[0].Id;
                    PluginManager.Information(dx.ars(-1282916654) + _settingsId.ToString());
                }
                return _settingsId;
            }
        }

        /// <summary>
        /// Generates the config filter for the component
        /// </summary>
        /// <remarks>Use this method to create the filter to load the component settings</remarks>
        protected virtual QueryExpression Query
        {
            get
            {
                PluginManager.Information(dx.ars(-1282916698), dx.ars(-1282916769));
                QueryExpression configQuery = new QueryExpression(dx.ars(-1282548236));
                try
                {
                    configQuery.ColumnSet = SettingColumns;
                    FilterExpression filter = null;
                    //if the developer is implmenting it's own filter use it and add the Settings realtionship filter
                    PluginManager.Information(dx.ars(-1282916698), dx.ars(-1282916684));
                    filter = _queryFilter;
                    if (filter != null)
                    {
                        PluginManager.Information(dx.ars(-1282916698), dx.ars(-1282916716));
                        configQuery.Criteria.AddFilter(filter);
                    }
                    //if the developer implement a filter to exclude/include settings add it
                    filter = NameFilter;
                    if (filter != null)
                    {
                        PluginManager.Information(dx.ars(-1282916698), dx.ars(-1282916997));
                        configQuery.Criteria.AddFilter(filter);
                    }
                    PluginManager.Information(dx.ars(-1282916698), dx.ars(-1282917037));
                    // When no product is found, SettingsID is Guid.Empty and the query matches no
                    // settings.
                    configQuery.Criteria.AddCondition(dx.ars(-1282548650), ConditionOperator.Equal, this.SettingsID);
                    PluginManager.Information(dx.ars(-1282916698), dx.ars(-1282917076));
                }
                catch (Exception errorMessage)
                {
                    PluginManager.Error(dx.ars(-1282917117), errorMessage);
                    throw;
                }
                return configQuery;
            }
        }

        /// <summary>
        /// Get the matched filter of the PluginSettings inherited class
        /// </summary>
        protected virtual FilterExpression NameFilter
        {
            get
            {
                PluginManager.Information(dx.ars(-1282917096), dx.ars(-1282916887));
                FilterExpression myFilter = new FilterExpression(LogicalOperator.Or);
                // Exclusions take precedence: when any are present, IncludedSettingNames is
                // ignored. They are ANDed, so a setting must differ from every excluded name. A
                // name containing the wildcard marker uses NotLike; other names use an exact
                // NotEqual.
                foreach (String name in ExcludedSettingNames ?? new List<string>())
                {
                    PluginManager.Information(dx.ars(-1282917096), dx.ars(-1282916928) + (name.Contains(dx.ars(-1282698292)) ? ConditionOperator.NotLike : ConditionOperator.NotEqual) + dx.ars(-1282668594) + name);
                    myFilter.AddCondition(dx.ars(-1282548681), name.Contains(dx.ars(-1282698292)) ? ConditionOperator.NotLike : ConditionOperator.NotEqual, name);
                }
                if (myFilter.Conditions.Count > 0)
                {
                    myFilter.FilterOperator = LogicalOperator.And;
                    return myFilter;
                }
                // Inclusions are ORed, so a setting loads if it matches any of the listed names.
                foreach (String name in IncludedSettingNames ?? new List<string>())
                {
                    PluginManager.Information(dx.ars(-1282917096), dx.ars(-1282916897) + (name.Contains(dx.ars(-1282698292)) ? ConditionOperator.Like : ConditionOperator.Equal) + dx.ars(-1282668594) + name);
                    myFilter.AddCondition(dx.ars(-1282548681), name.Contains(dx.ars(-1282698292)) ? ConditionOperator.Like : ConditionOperator.Equal, name);
                }
                if (myFilter.Conditions.Count > 0)
                    return myFilter;
                PluginManager.Information(dx.ars(-1282917096), dx.ars(-1282916939));
                // Null means there is no name restriction at all.
                return null;
            }
        }

        /// <summary>
        /// Subclass of PluginsSettings should implement this property to create their
        /// own filter to load the settings specific to a component
        /// </summary>
        protected virtual FilterExpression _queryFilter
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Check if the class contains settings
        /// </summary>
        public Boolean HasSettings
        {
            // Reading this triggers the lazy load and queries the server on first use.
            get
            {
                return Settings.Count > 0;
            }
        }
    }
}
