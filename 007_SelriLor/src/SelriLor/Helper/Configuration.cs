using Microsoft.Win32;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.Licensing;
using ALVORIA.CrmDataProvider.MetaData;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan;
using ALVORIA.CrmDataProvider.Titan.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace SelriLor.Helper
{
    /// <summary>
    /// This class holds basic configuration information.
    /// </summary>
	public class Configuration
    {
        /*
        --------------------------------------------------------------------------------
        Private Variables
        --------------------------------------------------------------------------------
        */
        #region Private Variables

        /// <summary>
        /// The event logger for logging messages.
        /// </summary>
        private EventLogger m_EventLogger = null;

        /// <summary>
        /// Holds the application data registry root path.
        /// </summary>
        private string m_ApplicationDataRegistryRoot;

        /// <summary>
        /// Holds a full file path location to a log file for logging output.
        /// </summary>
        private string m_LogFilePath;

        /// <summary>
        /// Gets or sets whether we stop on error or continue on error.
        /// Specifies whether the uploader should halt the process if one upload fails.
        /// </summary>
        private bool m_StopOnError;

        /// <summary>
        /// The service name, used with the event log.
        /// </summary>
        private string m_UniqueServiceName;

        /// <summary>
        /// The batch size of each upload batch.
        /// </summary>
        private int m_BatchSize;

        /// <summary>
        /// Whether to use batch processing in uploading data.
        /// </summary>
        private bool m_BatchProcessing;

        /// <summary>
        /// Controls whether we should add debugging messages and information to the log.
        /// </summary>		
        private bool m_Debug;

        /// <summary>
        /// Whether to delete all existing info upon start.
        /// </summary>
        private bool m_DeleteExistingInfo;

        /// <summary>
        /// The start time for querying.
        /// </summary>
        private DateTime m_StartTime;

        /// <summary>
        /// The end time for querying.
        /// </summary>
        private DateTime m_EndTime;

        /// <summary> 
        /// Whether to pickup after the records that are already uploaded.
        /// </summary>
        private bool m_PickupOnExistingData;

        /// <summary>
        /// The configuration of what should be uploaded.
        /// </summary>		
        private Dictionary<string, List<string>> m_ConfigToAdd;

        /// <summary>
        /// The configuration of what should be removed.
        /// </summary>
        private Dictionary<string, List<string>> m_ConfigToRemove;

        /// <summary> 
        /// The managed connection to the organization.
        /// </summary>	
        private ManagedConnection m_ManagedConnection;

        /// <summary> 
        /// The init parameters and organization information.
        /// </summary>	
        private InitParameters m_InitParameters;

        /// <summary>
        /// The event logger handed out to external callers.
        /// </summary>
        private EventLogger externaleventlogger;
        #endregion

        /*
        --------------------------------------------------------------------------------
        Constructor
        --------------------------------------------------------------------------------
        */
        #region Constructors
        /// <summary>
        /// Instantiates the configuration object with default values.
        /// </summary>
        public Configuration()
        {
            // A null root makes Save build a fresh path from the service name.
            this.m_ApplicationDataRegistryRoot = null;

            this.m_StopOnError = true;
            this.m_DeleteExistingInfo = false;
            this.m_PickupOnExistingData = false;
            // End starts equal to start, so a new configuration covers an empty time span.
            this.m_StartTime = DateTime.Now;
            this.m_EndTime = this.m_StartTime;
            this.m_BatchProcessing = true;
            this.m_BatchSize = 250;
            m_UniqueServiceName = "SelriLor";
        }

        /// <summary>
        /// Instantiates the configuration object with the registry root path 
        /// of the service. 
        /// </summary>
        public Configuration(string inRegistryRoot) : this()
        {
            // Runs after the parameterless constructor, so registry values overwrite the defaults
            // and any missing value keeps its default.
            InitAfterConstructor(inRegistryRoot);
        }

        /// <summary>
        /// Gets or sets the event logger.
        /// </summary>
        public EventLogger EventLogger
        {
            get { return this.m_EventLogger; }
            set { this.m_EventLogger = value; }
        }

        /// <summary>
        /// Gets or sets the registry root path.
        /// </summary>
        public string RegistryRoot
        {
            get { return this.m_ApplicationDataRegistryRoot; }
            set { this.m_ApplicationDataRegistryRoot = value; }
        }

        /// <summary>
        /// Gets or sets the log file path. This is the full file path
        /// to a log output location.
        /// </summary>
        public string LogFilePath
        {
            get { return this.m_LogFilePath; }
            set { this.m_LogFilePath = value; }
        }

        /// <summary>
        /// Gets or sets whether we stop on error or continue on error.
        /// Specifies whether the uploader should halt the process if one 
        /// upload fails.
        /// </summary> 
        public bool StopOnError
        {
            get { return this.m_StopOnError; }
            set { this.m_StopOnError = value; }
        }

        /// <summary>
        /// Gets or sets the unique service name.
        /// </summary>
        public string UniqueServiceName
        {
            get
            {
                return m_UniqueServiceName;
            }
            set
            {
                m_UniqueServiceName = value;
            }
        }

        /// <summary>
        /// Gets or sets the CRM batch size. This is the max number of requests 
        /// that will be made as a single request to the server.
        /// </summary>
        public int BatchSize
        {
            get { return this.m_BatchSize; }
            set { this.m_BatchSize = value; }
        }

        /// <summary>
        /// Gets or sets whether to use batch processing.
        /// </summary>
        public bool BatchProcessing
        {
            get { return this.m_BatchProcessing; }
            set { this.m_BatchProcessing = value; }
        }


        /// <summary>
        /// Gets or sets whether to add logging messages and events throughout the entire
        /// run of the upload. This is usually used for debugging general problems.
        /// </summary>
        public bool Debug
        {
            get { return this.m_Debug; }
            set { this.m_Debug = value; }
        }

        /// <summary>
        /// Indicates whether to delete all existing content upon start.
        /// </summary>
        public bool DeleteExistingInfo
        {
            get { return m_DeleteExistingInfo; }
            set { m_DeleteExistingInfo = value; }
        }

        /// <summary>
        /// The begin processing date and time. This value is not used for querying, but only used to restart from.
        /// </summary>
        public DateTime StartTime
        {
            get { return m_StartTime; }
            set { m_StartTime = value; }
        }

        /// <summary>
        /// The end processing date and time. This value is not used for querying, but only used to restart from.
        /// </summary>
        public DateTime EndTime
        {
            get { return m_EndTime; }
            set { m_EndTime = value; }
        }

        public bool PickupOnExistingData
        {
            get { return m_PickupOnExistingData; }
            set { m_PickupOnExistingData = value; }
        }

        /// <summary>
        /// The configuration of what should be uploaded.
        /// </summary>
        public Dictionary<string, List<string>> ConfigToAdd
        {
            get { return m_ConfigToAdd; }
            set { m_ConfigToAdd = value; }
        }

        /// <summary>
        /// The configuration of what should be removed.
        /// </summary>
        public Dictionary<string, List<string>> ConfigToRemove
        {
            get { return m_ConfigToRemove; }
            set { m_ConfigToRemove = value; }
        }

        #endregion

        /*
        --------------------------------------------------------------------------------
        Tests the license
        --------------------------------------------------------------------------------
        */
        #region GetLicense
        /// <summary>
        /// Checks the license of this product for the current managed connection.
        /// </summary>
        /// <returns>The license result, NULL when an error occorded</returns>
        [MethodName("GetLicense")]
        public LicenseResult GetLicense()
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
                debugger = Debugger.UserDebugger.StartMemberDebugging("GetLicense");

            string debugProperties = string.Empty;

            LicenseResult licenseResult = null;
            try
            {
                // ManagedConnection returns null when creating the connection fails, so no licence
                // check is made and null is returned.
                if (ManagedConnection != null)
                {
                    // The cached licence is cleared first so the check runs again against the
                    // server.
                    ManagedConnection.ResetLicense();

                    licenseResult = ManagedConnection.CheckLicense(
                        eProduct.TitanTFM, 
                        Assembly.GetExecutingAssembly());
                }

                // The licence result is written to the debug output only while debugging is active
                // and a debugger was obtained.
                if (Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                    {
                        if (licenseResult != null)
                            debugProperties = "licenseResult: " + licenseResult.ToString();
                        else
                            debugProperties = "licenseResult is null";
                    }
                }
                return licenseResult;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                    if (debugger != null)
                    {
                        debugger.Error(ex);
                        for (Exception e = ex.InnerException;
                                e != null;
                                e = e.InnerException)
                            debugger.InnerError(e);
                        debugger.LastException = ex;
                    }
                // ThrowOnException decides whether callers see the exception or only a null
                // result.
                if (Debugger.ThrowOnException)
                    throw ex;
                else
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (debugger != null)
                        {
                            if (licenseResult != null)
                                debugProperties = "licenseResult: ";
                            else
                                debugProperties = "licenseResult is null";
                        }
                    }
                    return null;
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                    {
                        debugger.StopMemberDebugging(debugProperties);
                    }
                }
            }
        }
        #endregion

        /*
        --------------------------------------------------------------------------------
        Gets the connection info
        --------------------------------------------------------------------------------
        */
        #region Getters
        /// <summary>
        /// Gets the managed connection for this config.
        /// </summary> 
        public ManagedConnection ManagedConnection
        {
            get
            {
                // The connection is created again when there is none yet or
                // the active profile has changed.

                if (m_ManagedConnection == null ||
                    m_ManagedConnection.InitParameters.ActiveProfile != this.InitParameters.ActiveProfile)
                {
                    // Reset the active connection if we had one.

                    if (m_ManagedConnection != null)
                        m_ManagedConnection.ResetConnection();

                    // New connection, with the organisation name when one is given.

                    try
                    {
                        // The organisation name is passed only when one is set, so an empty name
                        // falls back to the profile's default organisation.
                        if (!String.IsNullOrEmpty(InitParameters.OrganisationName))
                        {
                            m_ManagedConnection = ManagedConnection.GetManagedConnection(
                                eProduct.TitanTFM,
                                eProductType.TitanServerModule, 
                                InitParameters.ActiveProfile, 
                                InitParameters.OrganisationName);                         
                        }
                        else{
                            m_ManagedConnection = ManagedConnection.GetManagedConnection(
                                eProduct.TitanTFM, 
                                eProductType.TitanServerModule, 
                                InitParameters.ActiveProfile);
                        }
                             
                    }
                    catch
                    {
                        // A failed connect returns null and leaves the field unchanged, so the
                        // next read tries again.
                        return null;
                    }
                }

                return m_ManagedConnection;
            }
        }

        /// <summary> 
        /// Gets or sets the init parameters and organization information.
        /// </summary>
        public InitParameters InitParameters
        {
            get { return m_InitParameters; }
            set
            {
                // Setting the same instance again is a no-op.
                if (m_InitParameters != value)
                {
                    m_InitParameters = value;
                }
            }
        }

        /// <summary>
        /// Returns the list of entities, attribtues etc. for the selected
        /// ManagedConnection.
        /// </summary>
        public MetaDataCollection MetaData
        {
            get
            {
                // Turns on load-on-demand before every read of the metadata.
                MetaDataManager.Instance.LoadOnDemandRequired = true;
                return MetaDataManager.Instance.GetMetaData(ManagedConnection, false, false);
            }
        }

        /// <summary>
        /// Resets the connection so it needs to be created before it can be used again.
        /// </summary>
        public void ResetConnection()
        {
            // Throws when no connection can be made, because the getter then returns null.
            ManagedConnection.ResetConnection();
        }
        #endregion

        /*
        --------------------------------------------------------------------------------
        Initializes the configuration
        --------------------------------------------------------------------------------
        */
        #region Initialize

        /// <summary>
        /// Remove "HKEY_LOCAL_MACHINE\" part from the string as we already supply the HKEY_LOCAL_MACHINE when initialising
        /// </summary>
        /// <param name="inRegistryRoot"></param>
        [MethodName("Initialize")]
        private void InitAfterConstructor(string inRegistryRoot)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
                debugger = Debugger.UserDebugger.StartMemberDebugging("Initialize");

            try
            {
                // "HKEY_LOCAL_MACHINE\\" is 19 characters long; Load already opens the path below
                // Registry.LocalMachine. A null root throws here and is handled like any other
                // failure.
                if (inRegistryRoot.ToUpper().StartsWith("HKEY_LOCAL_MACHINE\\"))
                    inRegistryRoot = inRegistryRoot.Substring(19);

                // Loading comes first because connecting needs the InitParameters that Load reads.
                this.Load(inRegistryRoot);

                if (Debugger.DebuggingIsActive)
                    if (debugger != null)
                        debugger.Information("Loaded data");

                if (this.InitParameters != null)
                {
                    if (Debugger.DebuggingIsActive)
                        if (debugger != null)
                            debugger.Information("Create connection");

                    // Reading the property creates the connection at once, so a connection problem
                    // shows up here at start; a failure here does not stop the configuration from
                    // loading.
                    try
                    {
                        // Create connection
                        ManagedConnection managedConnection = this.ManagedConnection;
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive)
                            if (debugger != null)
                                debugger.Information("Problem with connection: " + ex.Message);
                    }
                }

                if (Debugger.DebuggingIsActive)
                    if (debugger != null)
                        debugger.Information("Exit");

                return;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                    if (debugger != null)
                    {
                        debugger.Error(ex);
                        for (Exception e = ex.InnerException;
                                e != null;
                                e = e.InnerException)
                            debugger.InnerError(e);
                        debugger.LastException = ex;
                    }
                // When ThrowOnException is off, a failed load leaves the constructor defaults in
                // place.
                if (Debugger.ThrowOnException)
                    throw ex;
                else
                {
                    if (Debugger.DebuggingIsActive)
                        if (debugger != null)
                            debugger.Information("Exit caused by error");
                    return;
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                    {
                        debugger.StopMemberDebugging();
                    }
                }
            }
        }
        #endregion

        /*
        --------------------------------------------------------------------------------
        Saves the current configuration in the registry
        --------------------------------------------------------------------------------
        */
        #region Save
        /// <summary>
        /// Saves the current configuration in the registry. 
        /// </summary> 
        [MethodName("Save")]
        public void Save()
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
                debugger = Debugger.UserDebugger.StartMemberDebugging("Save");

            try
            {
                // Get registry information.
                RegistryKey registryKey = null;

                // We substring the user-supplied instance name (unique name) to a smaller size if required.
                const int MaximumInstanceLength = 256;
                string theValidatedRegistryEntryName = string.Empty;

                theValidatedRegistryEntryName = this.UniqueServiceName;
                // Names longer than 256 characters are cut to the first 256 when building a new
                // key path.
                if (theValidatedRegistryEntryName.Length > MaximumInstanceLength)
                    theValidatedRegistryEntryName = theValidatedRegistryEntryName.Substring(0, MaximumInstanceLength);
                                                
                // Check if we have a registry root
                if (this.RegistryRoot == null)
                {
                    // Create new registry path from the instance name                                            
                    this.RegistryRoot = DPRegistryController.ApplicationRegistryRoot +
                        "\\PluginServiceConfigurations\\" +
                        theValidatedRegistryEntryName;
                    // A null root is replaced by a fixed path under the application root, named
                    // after the service.
                    registryKey = Registry.LocalMachine.CreateSubKey(this.RegistryRoot);
                }
                else
                {
                    // Attempt to open the current location. If fail, then create a new one.
                    registryKey = Registry.LocalMachine.OpenSubKey(this.RegistryRoot, true);
                    // A root that no longer exists is replaced by the default path instead of
                    // being created again.
                    if (registryKey == null)
                    {
                        this.RegistryRoot = DPRegistryController.ApplicationRegistryRoot +
                        "\\PluginServiceConfigurations\\" +
                        theValidatedRegistryEntryName;
                        registryKey = Registry.LocalMachine.CreateSubKey(this.RegistryRoot);
                    }
                }

                // Write the values in the registry
                if (registryKey != null)
                {
                    // Only required in this service
                    registryKey.SetValue("Batch Size", this.BatchSize);

                    if (this.InitParameters != null)
                    {
                        // The profile and OrganisationName are written here, both of which Load
                        // reads.
                        registryKey.SetValue("Active Profile", m_InitParameters.ActiveProfile);                        
                        registryKey.SetValue("OrganisationName", m_InitParameters.OrganisationName ?? string.Empty);
                    }                    

                    // A null LogFilePath is stored as an empty string.
                    registryKey.SetValue("LogFilePath", this.LogFilePath ?? string.Empty);
                    // Flags are stored as text such as "True" so that bool.TryParse in Load can
                    // read them back.
                    registryKey.SetValue("StopOnError", this.StopOnError.ToString());
                    // Logging is saved as a boolean value, which the registry converts to text,
                    // and Load then reads it with bool.TryParse.
                    registryKey.SetValue("Logging", this.Debug);

                    registryKey.SetValue("DeleteExistingInfo", this.DeleteExistingInfo.ToString());
                    registryKey.SetValue("PickupOnExistingData", this.PickupOnExistingData.ToString());

                    registryKey.SetValue("Batch Size", this.BatchSize.ToString());

                    // Times are stored as tick counts in text form; Load turns them back with the
                    // DateTime(long) constructor.
                    registryKey.SetValue("StartTime", this.StartTime.Ticks.ToString());
                    registryKey.SetValue("EndTime", this.EndTime.Ticks.ToString());

                    // Convert the Dictionary objects into byte streams so these can be stored into the registry
                    MemoryStream stream = new MemoryStream();
                    // Serialize is expected to leave the stream positioned at the start, because
                    // ReadBytes reads from the current position.
                    Serialization.Serialize(stream, this.ConfigToAdd);
                    byte[] b;
                    using (BinaryReader br = new BinaryReader(stream))
                    {
                        // The stream length is cast to int; registry values have to stay well
                        // below that size anyway.
                        b = br.ReadBytes((int)stream.Length);
                    }
                    // The dictionaries are stored as binary values, and Load reads them back as
                    // byte[].
                    registryKey.SetValue("ConfigToAdd", b, RegistryValueKind.Binary);

                    stream = new MemoryStream();
                    Serialization.Serialize(stream, this.ConfigToRemove);
                    using (BinaryReader br = new BinaryReader(stream))
                    {
                        b = br.ReadBytes((int)stream.Length);
                    }
                    registryKey.SetValue("ConfigToRemove", b, RegistryValueKind.Binary);
                }

                if (Debugger.DebuggingIsActive)
                    if (debugger != null)
                        debugger.Information("Exit");
                return;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                    if (debugger != null)
                    {
                        debugger.Error(ex);
                        for (Exception e = ex.InnerException;
                                e != null;
                                e = e.InnerException)
                            debugger.InnerError(e);
                        debugger.LastException = ex;
                    }
                if (Debugger.ThrowOnException)
                    throw ex;
                else
                {
                    if (Debugger.DebuggingIsActive)
                        if (debugger != null)
                            debugger.Information("Exit caused by error");
                    return;
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                    {
                        debugger.StopMemberDebugging();
                    }
                }
            }
        }
        #endregion

        /*
        --------------------------------------------------------------------------------
        Creates a new configuration
        --------------------------------------------------------------------------------
        */
        #region NewConfiguration
        /// <summary>
        /// Creates a new configuration item.
        /// </summary>
        /// <param name="inRegistryRoot">The registry root path to open as the configuration source.</param>
        /// <returns></returns>
        public static Configuration NewConfiguration(string inRegistryRoot)
        {
            return new Configuration(inRegistryRoot);
        }
        #endregion

        /*
        --------------------------------------------------------------------------------
        Get a separate event logger that can be used by external callers to log messages
        --------------------------------------------------------------------------------
        */
        #region Getters
        /// <summary>
        /// Gets the event logger.
        /// </summary>
        public EventLogger ExternalEventLogger
        {
            get
            {
                if (externaleventlogger == null)
                {
                    // No logger is created while the service name is empty; after that the cache
                    // is kept even if the name changes.
                    if (string.IsNullOrEmpty(UniqueServiceName)) return null;
                    // The source is always "SelriLor", whatever UniqueServiceName holds.
                    externaleventlogger = new EventLogger("SelriLor");
                }

                return externaleventlogger;
            }
        }
        #endregion

        /*
        --------------------------------------------------------------------------------
        Loads the configuration
        --------------------------------------------------------------------------------
        */
        #region Load

        /// <summary>
        /// Loads the configuration at the given registry location. 
        /// </summary> 
        [MethodName("Load")]
        private void Load(string registryPath)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
                debugger = Debugger.UserDebugger.StartMemberDebugging("Load");

            // Ensure the right registry path
            this.RegistryRoot = registryPath;

            bool theParseSuccess;
            string debugProperties = string.Empty;
            Configuration theConfig = this;
            try
            {
                // Opened read-only; a missing key leaves every value at its default.
                RegistryKey theRegistryKey = Registry.LocalMachine.OpenSubKey(registryPath);

                // Extra insurance if the code for some reason gets the registry value in a shreded form
                if (theRegistryKey == null)
                    theRegistryKey = Registry.LocalMachine.OpenSubKey(registryPath.Replace("HKEY_LOCAL_MACHINE\\", ""));

                if (theRegistryKey != null)
                {
                    if (Debugger.DebuggingIsActive)
                        if (debugger != null)
                            debugger.Information("TheRegistry: " + theRegistryKey.Name + " UniqueServiceName: " + theConfig.UniqueServiceName);

                    // Load parameters.
                    int theParseBatchSize = 50;
                    // A missing "Batch Size" value makes ToString throw on null, which aborts the
                    // whole load; a value that does not parse gives 0, not 50.
                    int.TryParse(theRegistryKey.GetValue("Batch Size").ToString(), out theParseBatchSize);
                    this.BatchSize = theParseBatchSize;
                    
                    // InitParameters, and with it the connection, exists only when an "Active
                    // Profile" value is stored.
                    if (theRegistryKey.GetValue("Active Profile", null) != null)
                    {
                        this.InitParameters = new InitParameters(theRegistryKey.GetValue("Active Profile").ToString());
                        this.InitParameters.OrganisationName =
                            theRegistryKey.GetValue("OrganisationName", this.InitParameters.OrganisationName).ToString();
                    }

                    // A missing LogFilePath throws and stops every read after this one.
                    this.LogFilePath = theRegistryKey.GetValue("LogFilePath").ToString();
                    theParseSuccess = false;
                    bool.TryParse(theRegistryKey.GetValue("Logging", false.ToString()).ToString(), out theParseSuccess);
                    this.Debug = theParseSuccess;
                    // TryParse writes false whenever it fails, so the starting value true has no
                    // effect, and text that does not parse turns StopOnError off.
                    theParseSuccess = true;
                    bool.TryParse(theRegistryKey.GetValue("StopOnError", true.ToString()).ToString(), out theParseSuccess);
                    this.StopOnError = theParseSuccess;
                    theParseSuccess = false;
                    bool.TryParse(theRegistryKey.GetValue("DeleteExistingInfo", false.ToString()).ToString(), out theParseSuccess);
                    this.DeleteExistingInfo = theParseSuccess;
                    theParseSuccess = false;
                    bool.TryParse(theRegistryKey.GetValue("PickupOnExistingData", false.ToString()).ToString(), out theParseSuccess);
                    this.PickupOnExistingData = theParseSuccess;
                    int theBatchSizeWithDefault = 250;
                    // Read again with a default of 250; this value replaces the earlier read.
                    int.TryParse(theRegistryKey.GetValue("Batch Size", 250.ToString()).ToString(), out theBatchSizeWithDefault);
                    this.BatchSize = theBatchSizeWithDefault;

                    // One "now" value is shared, so a missing start and end get the same time.
                    long theTicks = DateTime.Now.Ticks;
                    try
                    {
                        long theStartTicks;
                        if (!long.TryParse(theRegistryKey.GetValue("StartTime", theTicks).ToString(), out theStartTicks))
                            theStartTicks = theTicks;
                        // Ticks outside the DateTime range throw, and the catch keeps the previous
                        // value.
                        this.StartTime = new DateTime(theStartTicks);
                    }
                    catch // If we have a problem with translating it like this we dont want to stop the import, just no starttime
                    {
                    }
                    try // If we have a problem with translating it like this we dont want to stop the import, just no endtime
                    {
                        long theEndTicks;
                        if (!long.TryParse(theRegistryKey.GetValue("EndTime", theTicks).ToString(), out theEndTicks))
                            theEndTicks = theTicks;
                        this.EndTime = new DateTime(theEndTicks);
                    }
                    catch
                    {
                    }
                    try // If we have a problem with translating it like this we dont want to stop the import, just no configuration
                    {
                        byte[] b = (byte[])theRegistryKey.GetValue("ConfigToAdd", null);
                        if (b != null)
                        {
                            MemoryStream stream = new MemoryStream(b);
                            Dictionary<string, List<string>> theConfigToAdd = null;
                            // Corrupt data is ignored and the previous dictionary is kept.
                            Serialization.Deserialize(stream, ref theConfigToAdd);
                            this.ConfigToAdd = theConfigToAdd;
                        }
                    }
                    catch
                    { }

                    try // If we have a problem with translating it like this we dont want to stop the import, just no configuration
                    {

                        byte[] b = (byte[])theRegistryKey.GetValue("ConfigToRemove", null);
                        if (b != null)
                        {

                            MemoryStream stream = new MemoryStream(b);
                            Dictionary<string, List<string>> theConfigToRemove = null;
                            Serialization.Deserialize(stream, ref theConfigToRemove);
                            this.ConfigToRemove = theConfigToRemove;
                        }
                    }
                    catch
                    { }
                }

                if (Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                    {
                        if (theConfig != null)
                            debugProperties = "theConfig: " + theConfig.ToString();
                        else
                            debugProperties = "theConfig is null";
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                    if (debugger != null)
                    {
                        debugger.Error(ex);
                        for (Exception e = ex.InnerException;
                                e != null;
                                e = e.InnerException)
                            debugger.InnerError(e);
                        debugger.LastException = ex;
                    }
                if (Debugger.ThrowOnException)
                    throw ex;
                else
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (debugger != null)
                        {
                            if (theConfig != null)
                                debugProperties = "theConfig: ";
                            else
                                debugProperties = "theConfig is null";
                        }
                    }
                    return;
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                    {
                        debugger.StopMemberDebugging(debugProperties);
                    }
                }
            }
        }
        #endregion

        /*
        --------------------------------------------------------------------------------
        Keeps the same RegistryRoot, but reloads the config values
        --------------------------------------------------------------------------------
        */
        #region Refresh
        /// <summary>
        /// Reloads the configuration.
        /// </summary> 
        [MethodName("Refresh")]
        public void Refresh()
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
                debugger = Debugger.UserDebugger.StartMemberDebugging("Load");

            // Refresh keeps RegistryRoot and InitParameters; it does not reread the profile, the
            // flags DeleteExistingInfo and PickupOnExistingData, or the dictionaries.
            string registryPath = this.RegistryRoot;

            bool theParseSuccess;
            string debugProperties = string.Empty;
            Configuration theConfig = this;
            try
            {
                RegistryKey theRegistryKey = Registry.LocalMachine.OpenSubKey(registryPath);                
                if (theRegistryKey == null) // Extra insurance if the code for some reason gets the registry value in a shreded form
                    theRegistryKey = Registry.LocalMachine.OpenSubKey(registryPath.Replace("HKEY_LOCAL_MACHINE\\", ""));

                if (theRegistryKey != null)
                {
                    if (Debugger.DebuggingIsActive)
                        if (debugger != null)
                            debugger.Information("TheRegistry: " + theRegistryKey.Name + " UniqueServiceName: " + theConfig.UniqueServiceName);

                    // Load parameters.
                    int theParseBatchSize = 50;
                    int.TryParse(theRegistryKey.GetValue("Batch Size").ToString(), out theParseBatchSize);
                    this.BatchSize = theParseBatchSize;

                    this.LogFilePath = theRegistryKey.GetValue("LogFilePath").ToString();
                    theParseSuccess = false;
                    bool.TryParse(theRegistryKey.GetValue("Logging", false.ToString()).ToString(), out theParseSuccess);
                    this.Debug = theParseSuccess;
                    theParseSuccess = true;
                    bool.TryParse(theRegistryKey.GetValue("StopOnError", true.ToString()).ToString(), out theParseSuccess);
                    this.StopOnError = theParseSuccess;
                    int theBatchSizeWithDefault = 250;
                    int.TryParse(theRegistryKey.GetValue("Batch Size", 250.ToString()).ToString(), out theBatchSizeWithDefault);
                    this.BatchSize = theBatchSizeWithDefault;

                    long theTicks = DateTime.Now.Ticks;
                    try
                    {
                        long theStartTicks;
                        if (!long.TryParse(theRegistryKey.GetValue("StartTime", theTicks).ToString(), out theStartTicks))
                            theStartTicks = theTicks;
                        this.StartTime = new DateTime(theStartTicks);
                    }
                    catch // If we have a problem with translating it like this we dont want to stop the import, just no starttime
                    {
                    }
                    try // If we have a problem with translating it like this we dont want to stop the import, just no endtime
                    {
                        long theEndTicks;
                        if (!long.TryParse(theRegistryKey.GetValue("EndTime", theTicks).ToString(), out theEndTicks))
                            theEndTicks = theTicks;
                        this.EndTime = new DateTime(theEndTicks);
                    }
                    catch
                    {
                    }
                }

                if (Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                    {
                        if (theConfig != null)
                            debugProperties = "theConfig: " + theConfig.ToString();
                        else
                            debugProperties = "theConfig is null";
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                    if (debugger != null)
                    {
                        debugger.Error(ex);
                        for (Exception e = ex.InnerException;
                                e != null;
                                e = e.InnerException)
                            debugger.InnerError(e);
                        debugger.LastException = ex;
                    }
                if (Debugger.ThrowOnException)
                    throw ex;
                else
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (debugger != null)
                        {
                            if (theConfig != null)
                                debugProperties = "theConfig: ";
                            else
                                debugProperties = "theConfig is null";
                        }
                    }
                    return;
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    if (debugger != null)
                    {
                        debugger.StopMemberDebugging(debugProperties);
                    }
                }
            }
        }
        #endregion
        

        #region enums

        /// <summary>
        /// State values for the service.
        /// </summary>
        public enum eServiceState
        {
            active,
            idle
        }

        /// <summary>
        /// Work phases of one run.
        /// </summary>
        public enum eWorkState
        {
            activeTimeSleep,
            adding,
            batchSleep,
            deleting,
            finished
        }
        #endregion
    }
}
