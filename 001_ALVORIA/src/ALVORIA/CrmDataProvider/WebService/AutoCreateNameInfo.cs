using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Query;
using PerfectCoding = ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ALVORIA.CrmDataProvider.WebService
{
    #region AutoCreateNameInfo
    /// <summary>
    /// <c>AutoCreateNameInfo</c>
    /// <para>CRM Document Management Data MAnagement Provider, Helper Class</para>
    /// <para>Holds information about entity attribute names and document length</para>
    /// </summary>
    public class AutoCreateNameInfo
    {
        private int maxFileLength;
        private int minFileLength;
        private int maxFolderLength;
        private Dictionary<string, string> entityNameAttributes;
        private IOrganizationService orgService;
        private Dictionary<string, EntityMetadata> entityMetadata;
        private Guid? debugGuid;

        /// <summary>
        /// Default Constructor
        /// </summary>
        private AutoCreateNameInfo()
        {
            // Int32.MaxValue and zero stand for no length limit, so a constructor that sets no
            // lengths puts no bound on names.
            this.MaxFolderLength = Int32.MaxValue;
            this.MaxFileLength = Int32.MaxValue;
            this.MinFileLength = 0;
            this.EntityNameAttributes = new Dictionary<string, string>();

            // Cache of entity metadata keyed by lower-cased logical name; it lives as long as this
            // instance and is never cleared.
            this.EntityMetadata = new Dictionary<string, EntityMetadata>();
        }

        /// <summary>
        /// Constructor 1
        /// <param name="inOrgService">Organization serivce to use for access to CRM</param>
        /// <param name="inMaxFolderLength">Max length of folders</param>
        /// <param name="inMaxFileLength">Max length of file name</param>
        /// <param name="inMinFileLength">Min length of file name</param>
        /// <param name="inFolderNameAttribute"></param>
        /// <para>Constructor using Max Lengths</para>
        /// </summary>
        public AutoCreateNameInfo(IOrganizationService inOrgService,
            int inMaxFolderLength, int inMaxFileLength, int inMinFileLength, string inFolderNameAttribute, Guid? inDebugGuid = null) : this(inOrgService, inMaxFolderLength, inFolderNameAttribute, inDebugGuid)
        {
            // Runs after the chained constructor has filled the folder length and name attributes,
            // so only the file lengths are set here.
            this.MaxFileLength = inMaxFileLength;
            this.MinFileLength = inMinFileLength;
        }

        /// <summary>
        /// Constructor 2
        /// <param name="inOrgService">Organization service to use for access to CRM</param>
        /// <param name="inMaxFolderLength">Max length of folderss</param>
        /// <param name="inFolderNameAttribute"></param>
        /// <para>Constructor using default File Lengths</para>
        /// </summary>
        public AutoCreateNameInfo(IOrganizationService inOrgService,
            int inMaxFolderLength, string inFolderNameAttribute, Guid? inDebugGuid = null) : this()
        {
            // The service must be set first, since the metadata lookups made later go through it.
            this.OrganizationService(inOrgService);
            debugGuid = inDebugGuid;

            PerfectCoding.IDebugger debugger = null;
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                // A null or empty debug id selects the user debugger; any other id selects the
                // plugin debugger for that id.
                if ((debugGuid == null) || (debugGuid == Guid.Empty))
                {
                    debugger = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(nameof(AutoCreateNameInfo));    // Prepare debugging       
                }
                else
                {
                    debugger = PerfectCoding.Debugger.PluginDebugger(debugGuid.Value).StartMemberDebugging(nameof(AutoCreateNameInfo));    // Prepare debugging                           
                }
            }

            // Code Section for Debugging
            this.MaxFolderLength = inMaxFolderLength;
            // Setting format is "entity;attribute" pairs joined by '|', for example
            // "account;name|contact;fullname" gives two entries. Pairs that do not split into
            // exactly two parts are skipped. A repeated entity name makes Add throw, and a null
            // setting string throws on Split.
            Dictionary<string, string> tempEntityNameAttributes = new Dictionary<string, string>();
            foreach (string setting in inFolderNameAttribute.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] settingParts = setting.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (settingParts.Length == 2)
                    tempEntityNameAttributes.Add(settingParts[0], settingParts[1]);
            }
            // Keys are stored as written, while lookups lower-case the logical name, so only
            // lower-case entity names in the setting are ever found.
            this.EntityNameAttributes = tempEntityNameAttributes;
            // End of Code Section for Debugging
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (debugger != null)
                    debugger.StopMemberDebugging(nameof(AutoCreateNameInfo));     // Finish Debugging
            }
        }

        /// <summary>
        /// Maps a settings key to the name of the public property it fills, and the value is
        /// applied by reflection. A property name that does not exist leaves the setting ignored
        /// and logged as unrecognised.
        /// </summary>
        static Dictionary<string, string> _assocDict = new Dictionary<string, string>()
        {
            { "fmDocumentMaxLengthFile", nameof(MaxFileLength) },
            { "fmProviderDocIdElement", nameof(EntityNameAttributes) },
            { "fm_ADN_StructureMaxLengthFolder", nameof(MaxFolderLength) }
        };
        /// <summary>
        /// Constructor 3
        /// <param name="inOrgService">Organization serivce to use for access to CRM</param>
        /// <param name="inSettings">Settings entity from which to read the defaults</param>
        /// <para>Constructor configuring from Settings entity</para>
        /// </summary>
        public AutoCreateNameInfo(IOrganizationService inOrgService, Titan.Settings.SettingsEntity inSettings, Guid? inDebugGuid = null) : this()
        {
            // Starts from the defaults of the private constructor, so any key missing from the
            // settings or failing to parse leaves its unlimited default in place.
            this.OrganizationService(inOrgService);
            debugGuid = inDebugGuid;

            PerfectCoding.IDebugger debugger = null;
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if ((debugGuid == null) || (debugGuid == Guid.Empty))
                {
                    debugger = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(nameof(AutoCreateNameInfo));    // Prepare debugging       
                }
                else
                {
                    debugger = PerfectCoding.Debugger.PluginDebugger(debugGuid.Value).StartMemberDebugging(nameof(AutoCreateNameInfo));    // Prepare debugging                           
                }
            }

            // Code Section for Debugging
            // Configure from Setting Entity, if defined
            if (inSettings != null)
            {
                if (PerfectCoding.Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                        debugger.Information("Reading values from Settings;");
                }
                System.Reflection.PropertyInfo prop;
                foreach (var keyPairAssoc in _assocDict)
                {
                    // Each key is read and applied on its own, and any failure, such as an int
                    // that does not parse, is logged and skipped so the remaining keys still
                    // apply.
                    try
                    {
                        // Get the value from the settings
                        string val = inSettings.GetValue(keyPairAssoc.Key);
                        if (PerfectCoding.Debugger.DebuggingIsActive)
                        {
                            if (debugger != null)
                                debugger.Information("Retrieving " + keyPairAssoc.Key + ": '" + val);
                        }
                        // Convert if we have something
                        if (val != null)
                        {
                            // Set it on our object
                            prop = typeof(AutoCreateNameInfo).GetProperty(keyPairAssoc.Value, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                            if (prop != null)
                            {
                                if (prop.PropertyType == typeof(string))
                                {
                                    if (PerfectCoding.Debugger.DebuggingIsActive)
                                    {
                                        if (debugger != null)
                                            debugger.Information("Casting as string");
                                    }
                                    prop.SetValue(this, val);
                                }
                                else if (prop.PropertyType == typeof(int))
                                {
                                    if (PerfectCoding.Debugger.DebuggingIsActive)
                                    {
                                        if (debugger != null)
                                            debugger.Information("Casting as int");
                                    }
                                    // Int32.Parse throws on empty or non-numeric text, and that
                                    // exception is caught below.
                                    prop.SetValue(this, Int32.Parse(val));
                                }
                                else if ((prop.PropertyType.IsGenericType) &&
                                    (prop.PropertyType.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
                                {
                                    if (PerfectCoding.Debugger.DebuggingIsActive)
                                    {
                                        if (debugger != null)
                                            debugger.Information("Casting as Dictionary");
                                    }

                                    // Parsed the same way as the folder name attribute in
                                    // Constructor 2, so the same rules apply for pairs, duplicates
                                    // and case.
                                    Dictionary<string, string> tempDictionary = new Dictionary<string, string>();
                                    foreach (string setting in val.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                                    {
                                        string[] settingParts = setting.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                        if (settingParts.Length == 2)
                                            tempDictionary.Add(settingParts[0], settingParts[1]);
                                    }
                                    prop.SetValue(this, tempDictionary);
                                }
                            }
                            else
                            {
                                if (PerfectCoding.Debugger.DebuggingIsActive)
                                {
                                    if (debugger != null)
                                        debugger.Information("Unrecognised Setting Key;");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (PerfectCoding.Debugger.DebuggingIsActive)
                        {
                            if (debugger != null)
                                debugger.Error("Unable to retrieve key from settings.", ex);
                        }
                    }
                }
            }
            // End of Code Section for Debugging
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (debugger != null)
                    debugger.StopMemberDebugging(nameof(AutoCreateNameInfo));     // Finish Debugging
            }
        }

        /// <summary>
        /// Property for MaximumNameLength to CRM file name
        /// </summary>
        public int MaxFileLength { get => maxFileLength; set => maxFileLength = value; }
        /// <summary>
        /// Property for MinimumNameLength to CRM file name
        /// </summary>
        public int MinFileLength { get => minFileLength; set => minFileLength = value; }
        /// <summary>
        /// Property for MaximumNameLength to CRM folder name
        /// </summary>
        public int MaxFolderLength { get => maxFolderLength; set => maxFolderLength = value; }
        /// <summary>
        /// Attribute name to values on referenced entities to be used for creating folder names
        /// </summary>
        public Dictionary<string, string> EntityNameAttributes { get => entityNameAttributes; set => entityNameAttributes = value; }
        /// <summary>
        /// Organization Service for retrieving values
        /// </summary>

        public IOrganizationService OrgService => orgService;

        /// <summary>
        /// To set orgservice
        /// </summary>
        /// <param name="orgService">Organization Service for retrieving values</param>
        internal void OrganizationService(IOrganizationService orgService)
        {
            this.orgService = orgService;
        }

        /// <summary>
        /// Collection of entity metadata by logical name
        /// </summary>
        private Dictionary<string, EntityMetadata> EntityMetadata { get => entityMetadata; set => entityMetadata = value; }

        /// <summary>
        /// Property for our current attribute values
        /// </summary>
        /// <returns>String value of the attributes</returns>
        public override string ToString()
        {
            // The folder length uses ": " as its separator, while the file lengths use ";".
            string result = 
                "MaxFolderLength: " + MaxFolderLength + ";" +
                "MaxFileLength;" + MaxFileLength + ";" +
                "MinFileLength;" + MinFileLength + ";";
            try
            {
                if (EntityNameAttributes != null)
                {
                    result +=
                            EntityNameAttributes.Count + ";";
                foreach (KeyValuePair<String, String> attribute in EntityNameAttributes)
                        result += attribute.Key + ": " + attribute.Value + ";";
                    result += "\n";
                }
                else
                {
                    result += "NameAttributes is null";
                }
            }
            catch (Exception ex)
            {
                result += " UNABLE TO PROVIDE FULL STRING VALUE;" + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Returns true if the entity logical Name is in the list of attributes.
        /// </summary>
        /// <param name="inLogicalName">logical name of entity</param>
        /// <returns>true if the entity logical Name is in the list of attributes</returns>
        public bool HasCustomValue(string inLogicalName)
        {
            // The logical name is lower-cased before lookup, and a null name throws.
            return this.EntityNameAttributes.ContainsKey(inLogicalName.ToLower());
        }

        /// <summary>
        /// Supporting method for retrieving attributes from entities
        /// </summary>
        /// <param name="inLogicalName">Logical member of entity</param>
        /// <returns>
        /// The specific attribute on the entity to use.
        /// <para>If a custom attribute has been configured, that value is returned</para>
        /// <para>Otherwise the default PrimaryNameAttribute of the entity is returned</para>
        /// </returns>
        public string GetEntityDisplayAttribute(string inLogicalName)
        {
            PerfectCoding.IDebugger debugger = null;
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if ((debugGuid == null) || (debugGuid == Guid.Empty))
                {
                    debugger = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(nameof(GetEntityDisplayAttribute));    // Prepare debugging       
                }
                else
                {
                    debugger = PerfectCoding.Debugger.PluginDebugger(debugGuid.Value).StartMemberDebugging(nameof(GetEntityDisplayAttribute));    // Prepare debugging                           
                }
            }

            // Code Section for Debugging
            string result = null;
            // A configured attribute takes priority; otherwise the entity's primary name attribute
            // from the metadata is used, and fetching it costs a metadata round trip on the first
            // use per entity.
            if (this.EntityNameAttributes.ContainsKey(inLogicalName.ToLower()))
            {
                if (PerfectCoding.Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                        debugger.Information("Using this.EntityNameAttributes");
                }
                result = this.EntityNameAttributes[inLogicalName.ToLower()];
            }
            else
            {
                if (PerfectCoding.Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                        debugger.Information("Determining PrimaryNameAttribute");
                }
                result = this.MetadataForEntity(inLogicalName).PrimaryNameAttribute;
            }
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (debugger != null)
                    debugger.Information("Using " + result);
            }
            // End of Code Section for Debugging
            return result;
        }

        /// <summary>
        /// Retrieves the primary name attribute value for the current instance
        /// </summary>
        /// <param name="inLogicalName">Logical name of the entity</param>
        /// <param name="inId">Unique identification</param>
        /// <returns>Primary name attribute value</returns>
        public string GetInstanceValue(string inLogicalName, Guid inId)
        {
            PerfectCoding.IDebugger debugger = null;
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if ((debugGuid == null) || (debugGuid == Guid.Empty))
                {
                    debugger = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(nameof(GetInstanceValue));    // Prepare debugging       
                }
                else
                {
                    debugger = PerfectCoding.Debugger.PluginDebugger(debugGuid.Value).StartMemberDebugging(nameof(GetInstanceValue));    // Prepare debugging                           
                }
            }

            // The attribute is resolved outside the try, so failures here are not retried.
            string attribute = this.GetEntityDisplayAttribute(inLogicalName);
            try
            {
                // Throws if the record does not carry the attribute, for example when its value is
                // null, and that failure also leads into the single retry.
                return this.OrgService.Retrieve(inLogicalName, inId, new ColumnSet(attribute))[attribute].ToString();
            }
            catch (Exception)
            {
                if (PerfectCoding.Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                        debugger.Error(string.Concat("GetInstanceValue: Exception. Now trying again in a second.\ninLogicalName: ", inLogicalName, ";\n", inId, ";\n", attribute));
                }
                try
                {
                    // One retry after a short pause
                    Thread.Sleep( 500 );
                    return this.OrgService.Retrieve(inLogicalName, inId, new ColumnSet(attribute))[attribute].ToString();
                }
                catch (Exception)
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive)
                    {
                        if (debugger != null)
                            debugger.Error("GetInstanceValue: Second exception. Give up; went all out. Throwing exception.");
                    }
                    throw;
                }
            }
            finally
            {
                // Called without a member name, unlike the other methods.
                if (debugger != null)
                    debugger.StopMemberDebugging();     // Finish Debugging
            }
        }

        /// <summary>
        /// Returns whether document management is enabled for the specified entity
        /// </summary>
        /// <param name="inLogicalName">Logical name of the entity</param>
        /// <returns>true if document management is enabled</returns>
        public bool IsDocumentManagementEnabled(string inLogicalName)
        {
            // .Value throws if the metadata does not set the flag.
            return this.MetadataForEntity(inLogicalName).IsDocumentManagementEnabled.Value;
        }

        /// <summary>
        /// Retrieves the object type code for the specified entity
        /// </summary>
        /// <param name="inLogicalName">Logical name of the entity</param>
        /// <returns>Object type code of the entity</returns>
        public int ObjectTypeCode(string inLogicalName)
        {
            return this.MetadataForEntity(inLogicalName).ObjectTypeCode.Value;
        }

        /// <summary>
        /// Retrieves the metadata for a specific entity
        /// </summary>
        /// <param name="inLogicalName">Entity logical name</param>
        /// <returns>EntityMetadata of requested entity</returns>
        private EntityMetadata MetadataForEntity(string inLogicalName)
        {
            PerfectCoding.IDebugger debugger = null;
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if ((debugGuid == null) || (debugGuid == Guid.Empty))
                {
                    debugger = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(nameof(MetadataForEntity));    // Prepare debugging       
                }
                else
                {
                    debugger = PerfectCoding.Debugger.PluginDebugger(debugGuid.Value).StartMemberDebugging(nameof(MetadataForEntity));    // Prepare debugging                           
                }
            }

            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (debugger != null)
                    debugger.Information("inLogicalName: " + inLogicalName);
            }
            // Metadata is fetched once per lower-cased name and served from the cache after that.
            if (!this.EntityMetadata.ContainsKey(inLogicalName.ToLower()))
            {
                if (PerfectCoding.Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                        debugger.Information("Retrieveing Metadata");
                }
                // Retrieve the metadata
                EntityMetadata result = new EntityMetadata();
                RetrieveEntityRequest request = new RetrieveEntityRequest();
                // Only entity-level metadata is requested, without attributes, which keeps the
                // response small.
                request.EntityFilters = EntityFilters.Entity;
                request.LogicalName = inLogicalName.ToLower();
                RetrieveEntityResponse response = null;

                try
                {
                    // If this call fails the error is only logged, response stays null, and the
                    // response.EntityMetadata access below then throws a NullReferenceException.
                    response = (RetrieveEntityResponse)this.OrgService.Execute(request);
                }
                catch (Exception ex)
                {
                    if (PerfectCoding.Debugger.DebuggingIsActive)
                    {
                        if (debugger != null)
                            debugger.Error("Unable to retrieve metadata", ex);
                    }
                }
                if (PerfectCoding.Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                        debugger.Information("response.EntityMetadata: " + response.EntityMetadata);
                }
                this.EntityMetadata.Add(inLogicalName.ToLower(), response.EntityMetadata);
            }
            if (PerfectCoding.Debugger.DebuggingIsActive)
            {
                if (debugger != null)
                    debugger.StopMemberDebugging(nameof(MetadataForEntity)); // Finish Debugging
            }
            return this.EntityMetadata[inLogicalName.ToLower()];
        }
    }
    #endregion
}
