using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Principal;

using System.IO.Compression;
using System.Diagnostics;

namespace ALVORIA.CrmDataProvider.PerfectCoding
{
    /// <summary>
    /// Marks a class, enum, constructor, method or property with a display name; ToString returns
    /// that name unchanged.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Enum | System.AttributeTargets.Constructor | System.AttributeTargets.Method | System.AttributeTargets.Property)]
    public class MethodName : System.Attribute
    {
        private string name;

        public MethodName(string name)
        {
            this.name = name;
        }
        public string Name
        {
			get { return name; }
		}
        public override string  ToString()
        {
 	         return Name;
        }


	}


    /// <summary>
    /// Process-wide entry point: keeps one cached UserDebug per identity key in knownDebugger and
    /// holds the global settings all debuggers read. Every lookup or change of knownDebugger is
    /// made under threadLock.
    /// </summary>
    public static class Debugger
    {
        /// <summary>
        /// Age limit in days for zipped logs. The settings in this block are plain public fields
        /// with no locking, so set them before logging starts.
        /// </summary>
        public static int MaximumZipFileAgeInDays = 30;
        public static bool PurgeAllUsers = true;
        public static SearchOption DeleteOldZipFilesSearchOption = SearchOption.TopDirectoryOnly;
        public static int MaxDebugEnabledDays = 10;

        public static Exception LastException = null;
        static private Object threadLock = new Object();
        static private bool debugMode = false;

        static private bool throwOnException = true;
        static private bool fullStackTrace = false;
        static private string blankID;
        /// <summary>
        /// Flags enum: targets combine bitwise, e.g. eEvent|eFile is 3, the default set in the
        /// static constructor.
        /// </summary>
        [Flags]
        public enum eDebugTarget
        {
            eEvent = 1,
            eFile = 2,
            eObjectEvent = 4
        }
        static public eDebugTarget Debugtarget{get;set;}





        public enum eMsgType
        {
            Information,
            Error,
            InnerError,
            StartBlock,
            EndBlock,
            StackTrace,
            Exception,
            LegacyDebug,
            Static
        }

        /// <summary>
        /// Keys are built from Identity: Identity alone, Identity + "_" + a request Guid, or
        /// Identity + a log file name. Entries are only removed by the CleanUp methods, so every
        /// key that is never cleaned up stays for the lifetime of the process.
        /// </summary>
        static internal Dictionary<string, UserDebug> knownDebugger = new Dictionary<string, UserDebug>();
        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes.
        /// </summary>
        internal const int MAX_LOGFILE_SIZE = 1024 * 1024 *10; //in Bytes
       


        #region Static debugging
        /// <summary>
        /// Shared by every caller of StaticDebugger regardless of identity, so all static logging
        /// goes to staticlog.log.
        /// </summary>
        internal static UserDebug staticUser = new UserDebug("staticlog.log") { Identity = "staticlogidentity" };
        internal static TaggedDebugger staticDebug = null;

        internal static Assembly systemWebAssembly = null;

        /// <summary>
        /// The message is passed by ref, so a handler may rewrite the line before later handlers
        /// see it.
        /// </summary>
        public delegate void WriteLogLine(ref string msg);

        public delegate void WriteLogLineExtension(ref string msg, IDebugDataExtensionBase dbgExtensionData);

        public delegate void WriteLogLineSource(ref string msg, Object source);

        public delegate void WriteLogObject(DebugLine msg);

        public delegate void WriteLogObjectExtension(DebugLine msg, IDebugDataExtensionBase dbgExtensionData);

        static public event WriteLogLineExtension OnStaticWriteLogLineExtension;

        static public event WriteLogLine OnStaticWriteLogLine;

        static public event WriteLogLineSource OnStaticWriteLogLineSource;

        static public event WriteLogObjectExtension OnStaticWriteLogObjectExtension;

        static public event WriteLogObject OnStaticWriteLogObject;

        static public event WriteLogObject OnLogObjectCollectorEvent;
        static public event WriteLogObjectExtension OnLogObjectExtensionCollectorEvent;

        static internal LogFiles LogFiles
        {
            get { return logFiles; }
            set { logFiles = value; }
        }

        static public bool ThrowOnException
        {
            get { return throwOnException; }
            set { throwOnException = value; }
        }

        static public bool FullStackTrace
        {
            get { return fullStackTrace; }
            set { fullStackTrace = value; }
        }
        /// <summary>
        /// Debug Folder Location
        /// default is the Temp-Folder of the local system (Windows)
        /// defaults to the home folder of the executet dll i.e. for plugin registration tool
        /// defaults overridden  in static initilizer
        /// </summary>
        static public string DebugFolderLocation
        {
            get { return debugFolderLocation; }
            set
            {
                // While RestrictToTempFolder is set, any assignment is silently ignored and the
                // folder keeps its current value.
                if (RestrictToTempFolder) return;

                if (value != Debugger.DebugFolderLocation)
                {
                    if (DebuggingIsActive)
                    {
                        StaticDebugger.Information("Set DebugFolderLocation to " + value);
                    }
                    if (!System.IO.Directory.Exists(value))
                    {
                        if (DebuggingIsActive)
                        {
                            StaticDebugger.Information("Create DebugFolderLocation, folder doesnt exist");
                        }
                        // The folder is created before it is assigned, so a failure here leaves
                        // the previous location in force; with ThrowOnException off the new value
                        // is still assigned.
                        CreateDirectoryTree(value);
                    }
                    if (debugFolderLocation != value)
                    {
                        // Cached log file entries point into the old folder; clearing them makes
                        // later writes start files in the new folder.
                        LogFiles.Logs.Clear();
                    }
                    debugFolderLocation = value;

                }
            }
        }

        /// <summary>
        /// Must be called with the same Identity that created the debugger, otherwise the key built
        /// here does not match and nothing is removed.
        /// </summary>
        static public void CleanUpPluginDebuggerByIdentity(Guid LocalRequestID)
        {
            lock (threadLock)
            {
                // Same key format as PluginDebugger, e.g. "DOMAIN_user_" followed by the Guid.
                string identity = Identity + "_" + LocalRequestID.ToString();
                if (knownDebugger.ContainsKey(identity))
                {
                    knownDebugger.Remove(identity);
                }
            }

        }

        /// <summary>
        /// Removes both the file entry and the cached debugger so that the next
        /// UserDebuggerWithSpecificLogFile call starts fresh.
        /// </summary>
        static public void CleanUpUserDebuggerWithSpecificLogFile(string logFileName)
        {
            lock (threadLock)
            {
                string identity = Identity;

                // ADD File to Identity
                identity += logFileName;

                if (LogFiles != null && LogFiles.Logs != null && LogFiles.Logs.ContainsKey(identity))
                {
                    LogFiles.Logs.Remove(identity);
                }

                if (knownDebugger.ContainsKey(identity))
                {
                    knownDebugger.Remove(identity);
                }
            }
        }
        [MethodName("CreateDirectoryTree")]

        /// <summary>
        /// CreateDirectoryTree
        /// is intelligent and does create all desired directories ignoring existing ones
        /// i.e. c:\myDoc\idc\x\t\fsd can be created if only c:\myDoc exist
        /// UNC – compatible
        /// </summary>

        static public void CreateDirectoryTree(string inPath, bool disableDebug = false)
        {
            // threadLock is reentrant for the same thread, so nested calls through UserDebugger
            // below do not deadlock.
            lock (threadLock)
            {
                IDebugger debug = null;
                if (!disableDebug)
                {
                    if (DebuggingIsActive)
                    {
                        debug = UserDebugger.StartMemberDebugging("CreateDirectoryTree");
                    }
                }
                try
                {
                    //First Folder with Drive Letter or UNC Path
                    var folders = inPath.Substring(inPath.IndexOf(@"\") + 1).Split(new string[] { @"\" }, StringSplitOptions.RemoveEmptyEntries);
                    string rootFolder = inPath.Substring(0, inPath.IndexOf(@"\") + 1);
                    // For a UNC path the root is "\\server\", found by searching for the next
                    // backslash from index 2. For "\\srv\share\logs" the root is "\\srv\" and the
                    // folders are share and logs.
                    if (inPath.StartsWith(@"\\"))
                    {
                        folders = inPath.Substring(inPath.IndexOf(@"\", 2) + 1).Split(new string[] { @"\" }, StringSplitOptions.RemoveEmptyEntries);
                        rootFolder = inPath.Substring(0, inPath.IndexOf(@"\", 2) + 1);
                    }
                    foreach (var folder in folders)
                    {
                        // For "C:\a\b" the root is "C:\" and the steps are "C:\a" and then
                        // "C:\a\b".
                        rootFolder = Path.Combine(rootFolder, folder);
                        if (!Directory.Exists(rootFolder))
                        {
                            Directory.CreateDirectory(rootFolder);
                        }
                    }
                    if (DebuggingIsActive && debug != null)
                    {
                        debug.Information("finished");
                    }

                }
                catch (Exception exp)
                {
                    if (DebuggingIsActive && debug != null)
                    {
                        debug.Error(exp);
                        Exception inExp = exp.InnerException;
                        while (inExp != null)
                        {
                            debug.InnerError(inExp);
                            inExp = inExp.InnerException;
                        }
                        debug.LastException = exp;
                    }
                    if (ThrowOnException)
                    {
                        // "throw exp" resets the stack trace of the exception to this point.
                        throw exp;
                    }
                    if (DebuggingIsActive && debug != null)
                    {
                        debug.Information("ExceptionHandling returning");
                    }
                    return;
                }
                finally
                {
                    if (DebuggingIsActive && debug != null)
                    {
                        debug.StopMemberDebugging();
                    }
                }
            }
        }
        /// <summary>
        /// The static debug file name
        /// </summary>
        static public string StaticDebugFileName
        {
            get { return staticUser.DebugFileName; }
            set { staticUser.DebugFileName = value; }
        }

        /// <summary>
        /// Runs once before any member is used. If the temp folder cannot be used, it falls back to
        /// the folder of the executing DLL; if that also fails the location stays null.
        /// </summary>
        static Debugger()
        {
            string fn = Guid.Empty.ToString();
            blankID = fn;
            StackTraceLogDepth = 2;
            Debugtarget=eDebugTarget.eEvent|eDebugTarget.eFile;
            try
            {
                // Checked through the property getter; at this point it is always null unless a
                // field initializer has set it.
                if (DebugFolderLocation == null)
                { //Use Temp Folder

                    debugFolderLocation = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "debuglogs.example");
                    if (!System.IO.Directory.Exists(debugFolderLocation))
                    {
                        System.IO.Directory.CreateDirectory(debugFolderLocation);
                    }

                }

            }
            catch
            {
                try
                {
                    // Use path of DLL
                    debugFolderLocation = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                }
                catch
                {
                }

            }


        }

        public static void Debugger_OnLogObjectCollectorEvent(DebugLine msg)
        {
            if (OnLogObjectCollectorEvent != null)
            {
                OnLogObjectCollectorEvent(msg);
            }
        }

        public static void Debugger_OnLogObjectExtensionCollectorEvent(DebugLine msg, IDebugDataExtensionBase dbgExtensionData)
        {
            if (OnLogObjectExtensionCollectorEvent != null)
            {
                OnLogObjectExtensionCollectorEvent(msg, dbgExtensionData);
            }
        }



        /// <summary>
        /// Returns the Debugger for static / quick and dirty logging
        /// The loggger is a configured Taggedbugger
        /// The Loggged text is tagged with "StaticDebugging"
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        static public IStaticDebugger StaticDebugger
        {
            get
            {
                lock (threadLock)
                {
                    if (staticDebug == null)
                    {
                        staticDebug = new TaggedDebugger(staticUser, 0, false);
                        staticDebug.MethodName = "StaticDebugging";
                        staticDebug.OnWriteLogLine += staticDebug_OnWriteLogLine;
                        staticDebug.OnWriteLogLineExtension += staticDebug_OnWriteLogLineExtension;
                        staticDebug.OnWriteLogObject += staticDebug_OnWriteLogObject;
                        staticDebug.OnWriteLogObjectExtension += staticDebug_OnWriteLogObjectExtension;
                    }
                    return staticDebug;
                }
            }
        }

        private static void staticDebug_OnWriteLogObjectExtension(DebugLine msg, IDebugDataExtensionBase dbgExtensionData)
        {
            if (OnStaticWriteLogObjectExtension != null)
            {
                OnStaticWriteLogObjectExtension(msg, dbgExtensionData);
            }
        }

        private static void staticDebug_OnWriteLogLineExtension(ref string msg, IDebugDataExtensionBase dbgExtensionData)
        {
            if (OnStaticWriteLogLineExtension != null)
            {
                OnStaticWriteLogLineExtension(ref msg, dbgExtensionData);
            }
        }

        private static void staticDebug_OnWriteLogObject(DebugLine msg)
        {
            if (OnStaticWriteLogObject != null)
            {
                OnStaticWriteLogObject(msg);
            }
        }

        private static void staticDebug_OnWriteLogLine(ref string msg)
        {
            if (OnStaticWriteLogLine != null)
            {
                OnStaticWriteLogLine(ref msg);
            }
        }
        #endregion

        #region Trace ID based debugging
        /// <summary>
        /// UserDomainProperty returns the PropertyInfo for "UserDomainName"
        /// </summary>
        /// <remarks></remarks>
        static private System.Reflection.PropertyInfo userDomainProperty = null;
        static public System.Reflection.PropertyInfo UserDomainProperty
        {
            get
            {
                if (userDomainProperty == null)
                {
                    userDomainProperty = typeof(System.Environment).GetProperty("UserDomainName", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                }
                return userDomainProperty;
            }
        }

        /// <summary>
        /// UserNameProperty returns the PropertyInfo for "UserName"
        /// </summary>
        /// <remarks></remarks>
        static private System.Reflection.PropertyInfo userNameProperty = null;
        static public System.Reflection.PropertyInfo UserNameProperty
        {
            get
            {
                if (userNameProperty == null)
                {
                    userNameProperty = typeof(System.Environment).GetProperty("UserName", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                }
                return userNameProperty;
            }
        }

        /// <summary>
        /// The Identity of the current user / trace identifier
        /// </summary>
        static public string Identity
        {
            get
            {
                lock (threadLock)
                {
                    try
                    {
                        // first try HTTP-Context
                        IPrincipal p = null;
                        string fn = string.Empty;
                        try
                        {
                            if (systemWebAssembly == null)
                            {
                                // System.Web is loaded by name through reflection so there is no
                                // compile-time reference to it; when it cannot be loaded the
                                // lookup throws below and falls back to the environment.
                                systemWebAssembly = Assembly.Load("System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            Type httpCtx = systemWebAssembly.GetType("System.Web.HttpContext", false);
                            if (httpCtx != null)
                            {
                                var httpCurrent = httpCtx.GetProperty("Current", BindingFlags.Static | BindingFlags.Public).GetValue(null, null);
                                if (httpCurrent != null)
                                {
                                    // Inside a web request every authenticated user gets a
                                    // separate debugger and log file.
                                    p = (IPrincipal)httpCtx.GetProperty("User", BindingFlags.Instance | BindingFlags.Public).GetValue(httpCurrent, null);
                                }
                            }
                        }
                        catch
                        {
                        }
                        if (p != null)
                        {
                            fn = p.Identity.Name.Replace(@"\", "_");
                        }
                        else
                        {
                            try
                            {
                                // UserName is concatenated as an object, so a null value yields
                                // "DOMAIN_".
                                fn = Debugger.UserDomainProperty.GetValue(null, null).ToString() + "_" + Debugger.UserNameProperty.GetValue(null, null);
                            }
                            catch
                            { //might not be available with System.Environment.UserDomainName.
                                try
                                {
                                    fn = Debugger.UserNameProperty.GetValue(null, null).ToString();
                                }
                                catch
                                {
                                    try
                                    { // if its silverlight DataProvider-sandbox use really direct method
                                        if (System.Reflection.Assembly.GetExecutingAssembly().GetType("ALVORIA.SilverlightDataProvider.CrmSoapService.DelegateStack") != null)
                                        {
                                            fn = "SilverLight";
                                        }
                                        else
                                        {
                                            fn = "Plugin";
                                        }
                                    }
                                    catch
                                    {
                                        fn = "Plugin";
                                    }
                                }
                            }
                        }
                        return fn;
                    }
                    catch
                    {
                        // Any failure leaves all such callers sharing one debugger under this key.
                        return "IdentityUnknown";
                    }
                }
            }
        }

        /// <summary>
        /// Returns the user debugger instance of this identity.
        /// this one is based on the settings of the global properties
        /// if it does not exist, the instance will be created.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        static public UserDebug UserDebugger
        {
            get
            {
                lock (threadLock)
                {
                    // All debuggers are get cached in knownDebugger, the collection is
                    // Identity based, if there is not debugger for the Identity, i.e. the user
                    // currently running in the asp.net process, the debugger will be created
                    // and returned
                    string sourceName = Identity;
                    if (!knownDebugger.ContainsKey(sourceName))
                    {
                        UserDebug theDbg = new UserDebug();
                        knownDebugger.Add(sourceName, theDbg);
                    }
                    // Another caller may have created it already; the lock makes checking and
                    // adding one atomic step.
                    return knownDebugger[sourceName];
                }
            }
        }


        /// <summary>
        /// Gets the user debugger SOURCE.
        /// </summary>
        /// <value>The user debugger SOURCE.</value>
        /// <remarks></remarks>
        static public UserDebug UserDebuggerSource(object inParams)
        {
            lock (threadLock)
            {
                // All debuggers are get cached in knownDebugger, the collection is
                // Identity based, if there is not debugger for the Identity, i.e. the user
                // currently running in the asp.net process, the debugger will be created
                // and returned
                string sourceName = Identity;
                if (!knownDebugger.ContainsKey(sourceName))
                {
                    UserDebug theDbg = new UserDebug(inParams);
                    knownDebugger.Add(sourceName, theDbg);
                }
                return knownDebugger[sourceName];
            }
        }

        /// <summary>
        /// Each request Guid gets its own debugger; release it with CleanUpPluginDebuggerByIdentity
        /// or it stays cached.
        /// </summary>
        static public UserDebug PluginDebugger(Guid inInstanceDelimiter, object source)
        {
            lock (threadLock)
            {
                // All debuggers are get cached in knownDebugger, the collection is
                // Identity based, if there is not debugger for the Identity, i.e. the user
                // currently running in the asp.net process, the debugger will be created
                // and returned
                string sourceName = Identity + "_" + inInstanceDelimiter.ToString();
                if (!knownDebugger.ContainsKey(sourceName))
                {
                    UserDebug theDbg = new UserDebug(source);
                    theDbg.Tag = inInstanceDelimiter;
                    knownDebugger.Add(sourceName, theDbg);
                }
                return knownDebugger[sourceName];
            }
        }

        static public UserDebug PluginDebugger(Guid inInstanceDelimiter)
        {
            lock (threadLock)
            {
                // All debuggers are get cached in knownDebugger, the collection is
                // Identity based, if there is not debugger for the Identity, i.e. the user
                // currently running in the asp.net process, the debugger will be created
                // and returned
                string sourceName = Identity + "_" + inInstanceDelimiter.ToString();
                if (!knownDebugger.ContainsKey(sourceName))
                {
                    UserDebug theDbg = new UserDebug();
                    theDbg.Tag = inInstanceDelimiter;
                    knownDebugger.Add(sourceName, theDbg);
                }
                return knownDebugger[sourceName];
            }
        }



        static public UserDebug PluginDebuggerNoSandbox(IDebugDataExtensionBase inDebugExtensionBase)
        {
            lock (threadLock)
            {
                // All debuggers are get cached in knownDebugger, the collection is
                // Identity based, if there is not debugger for the Identity, i.e. the user
                // currently running in the asp.net process, the debugger will be created
                // and returned
                string sourceName = Identity + "_" + inDebugExtensionBase.LocalRequestID.ToString();
                if (!knownDebugger.ContainsKey(sourceName))
                {
                    UserDebug theDbg = new UserDebug("", inDebugExtensionBase);
                    // The debugger's Identity is set to the full cache key so it can be matched
                    // again later.
                    theDbg.Identity = sourceName;
                    knownDebugger.Add(sourceName, theDbg);
                }
                return knownDebugger[sourceName];
            }
        }

        static public UserDebug UserDebuggerWithSpecificLogFile(string logFileName)
        {
            lock (threadLock)
            {
                // All debuggers are get cached in knownDebugger, the collection is
                // Identity based, if there is not debugger for the Identity, i.e. the user
                // currently running in the asp.net process, the debugger will be created
                // and returned
                string identity = Identity;

                // ADD File to Identity
                identity += logFileName;

                if (!knownDebugger.ContainsKey(identity))
                {
                    UserDebug theDbg = new UserDebug(logFileName);
                    theDbg.Identity = identity;
                    knownDebugger.Add(identity, theDbg);
                }
                return knownDebugger[identity];
            }
        }

        static public UserDebug UserDebuggerWithSpecificLogFileNoSandbox(string logFileName, IDebugDataExtensionBase inDbgExtensionBase)
        {
            lock (threadLock)
            {
                // All debuggers are get cached in knownDebugger, the collection is
                // Identity based, if there is not debugger for the Identity, i.e. the user
                // currently running in the asp.net process, the debugger will be created
                // and returned
                string identity = Identity;

                // ADD File to Identity
                identity += logFileName;

                if (!knownDebugger.ContainsKey(identity))
                {
                    UserDebug theDbg = new UserDebug(logFileName, inDbgExtensionBase);
                    theDbg.Identity = identity;
                    knownDebugger.Add(identity, theDbg);
                }
                return knownDebugger[identity];
            }
        }
        #endregion

        #region "Global Settings for IDebugger Instances"
        private static int _maxDebugLineSize = 0;
        /// <summary>
        /// Gets the max size of a debug line size, if set to 0 or less no check is performend
        /// </summary>
        static public int MaxDebugLineSize { get { return _maxDebugLineSize; } set { _maxDebugLineSize = value; } }

        /// <summary>
        /// If DebuggingIsActive is true all debugging with are turned on.
        /// </summary>
        static public bool DebuggingIsActive { get { return debugMode; } set { debugMode = value; } }

        /// <summary>
        /// Lines that set a block, or an error block, apart in a log.
        /// </summary>
        public const string DebugSeperator = "------------------------------------------------------------";
        public const string DebugErrorSeperator = "************************************************************";

        public enum DEBUGLEVEL { INFORMATION }

        /// <summary>
        /// The log text for entering the calling member: the level, the member and its parameter types.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public string _DebugMsgParams(DEBUGLEVEL inLevel)
        {
            MethodBase member = new StackFrame(1).GetMethod();
            return inLevel + ": " + member.DeclaringType?.Name + "." + member.Name + "(" + string.Join(", ", Array.ConvertAll(member.GetParameters(), p => p.ParameterType.Name)) + ")";
        }

        /// <summary>
        /// If FetchDebuggingIsActive is true all debugging during plugin fetch operation will be turned on.
        /// </summary>
        static public bool FetchDebuggingIsActive { get; set; }

        /// <summary>
        /// Whenever there is no (valid) folder setting, use the temp folder instead
        /// </summary>
        static public bool DebugToTempOnNoFolder = false;

        /// <summary>
        /// Restricts the Debugger to store in the Temp-Folder only
        /// i.e.to avoid that different users have write access rights
        /// to different folders on the CRM-Server
        /// </summary>
        static public bool RestrictToTempFolder { get; set; }

        /// <summary>
        /// Instructs the debugger to trace on the Assembly. Use this if the
        /// debugging must be traced to one Assembly in a AppDomain, but the
        /// EntryAssembly is of another type
        /// </summary>
        /// <remarks></remarks>
        static public Assembly AlternateEntryAssembly { get; set; }

        /// <summary>
        /// Defines the number of line of the stacktrace, which will be logged.
        /// </summary>
        static public int StackTraceLogDepth { get; set; }
        #endregion


        static private LogFiles logFiles = new LogFiles();
        static private string debugFolderLocation = null;



        static internal bool ZipLogFile(string logFileName)
        {
            return ZipFunctions.ZipLogFile(logFileName);
        }
        static internal bool ZipLogFile(string logFileName, bool addDateToZipFileName)
        {
            return ZipFunctions.ZipLogFile(logFileName, addDateToZipFileName);
        }



    }

    /// <summary>
    /// This class encapsulates the debug line data
    /// It offers properties for the type data
    /// Use the operator ToString() to convert the Instance into a compatible debug line into the log file
    /// </summary>
    /// <remarks></remarks>
    public class DebugLine
    {
        private string indent;
        public object Tag { get; set; }
        public enum eColumn
        {
            TimeStamp = 0,
            MessageType = 1,
            MethodName = 2,
            Message = 3,
            ThreadNameAndID = 4,
            LegacyColumnInvokes = 5,
            MethodInstanceID = 6,
            CallingAssembly = 7,
            EOLIdentifier = 99
        }
        private Dictionary<eColumn, object> lineData = new Dictionary<eColumn, object>();

       private DebugLine()
        {
            lineData.Add(eColumn.TimeStamp, null);
            lineData.Add(eColumn.MessageType, null);
            lineData.Add(eColumn.MethodName, null);
            lineData.Add(eColumn.Message, null);
            lineData.Add(eColumn.ThreadNameAndID, null);
            lineData.Add(eColumn.LegacyColumnInvokes, null);
            lineData.Add(eColumn.MethodInstanceID, null);
            lineData.Add(eColumn.CallingAssembly, null);
            lineData.Add(eColumn.EOLIdentifier, null);
        }

        internal static DebugLine New(Debugger.eMsgType inType, string inIndent, string instanceID, string methodName, string callingAssembly, object inTag = null)
        {
            var fn = new DebugLine();

            fn.Attribute[eColumn.TimeStamp] = DateTime.Now;
            // Padded to 12 characters, e.g. "Error" becomes "Error_______", so the columns line
            // up.
            fn.Attribute[eColumn.MessageType] = inType.ToString().PadRight(12, '_');
            fn.Attribute[eColumn.MethodName] = methodName;
            fn.Attribute[eColumn.Message] = "";
            fn.Attribute[eColumn.ThreadNameAndID] = Thread.CurrentThread.Name + ";" + Thread.CurrentThread.ManagedThreadId.ToString();
            fn.Attribute[eColumn.LegacyColumnInvokes] = "unusedOnnewDebug";
            // Joins instance and method, e.g. "3_Load".
            fn.Attribute[eColumn.MethodInstanceID] = instanceID + "_" + methodName;
            fn.Attribute[eColumn.CallingAssembly] = callingAssembly;
            fn.Attribute[eColumn.EOLIdentifier] = "~EOL~";
            fn.indent = "";
            fn.Tag = inTag;
            return fn;
        }

        public Dictionary<eColumn, object> Attribute
        {
            get
            { return lineData; }
        }

        /// <summary>
        /// The TimeStamp as DateTime object
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public DateTime TimeStamp
        {
            get { return (DateTime)this.Attribute[eColumn.TimeStamp]; }
        }

        /// <summary>
        /// The MessageType as string
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string MessageType
        {
            get { return this.Attribute[eColumn.MessageType].ToString(); }
        }

        /// <summary>
        /// The MethodName
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string MethodName
        {
            get { return this.Attribute[eColumn.MethodName].ToString(); }
        }

        public string CallingAssembly
        {
            get { return this.Attribute[eColumn.CallingAssembly].ToString(); }
        }

        /// <summary>
        /// All Messages will be trimmed for a clean output
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string Message
        {
            get { return this.Attribute[eColumn.Message].ToString().Trim(); }
            set
            {
                if (value != null)
                {
                    this.Attribute[eColumn.Message] = value.Trim();
                }
                else
                {
                    this.Attribute[eColumn.Message] = string.Empty;
                }
            }
        }
        public string ThreadNameAndID
        {
            get { return this.Attribute[eColumn.ThreadNameAndID].ToString(); }
        }
        public string LegacyColumnInvokes
        {
            get { return this.Attribute[eColumn.LegacyColumnInvokes].ToString(); }
            set { this.Attribute[eColumn.LegacyColumnInvokes] = value; }
        }
        public string MethodInstanceID
        {
            get { return this.Attribute[eColumn.MethodInstanceID].ToString(); }
        }

        /// <summary>
        /// Converts the formated data into the default debug line format
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public override string ToString()
        {
            // Milliseconds follow a colon, not a dot, e.g. "2020-01-31 13:05:09:042".
            string fn = ((DateTime)this.Attribute[eColumn.TimeStamp]).ToString("yyyy-MM-dd HH:mm:ss:fff");

            fn += "|";
            fn += this.Attribute[eColumn.MessageType].ToString();
            fn += "|";
            fn += this.Attribute[eColumn.MethodName].ToString();
            fn += "|";
            if (Debugger.MaxDebugLineSize > 0)
            {
                if (this.Attribute[eColumn.Message].ToString().Length > Debugger.MaxDebugLineSize)
                {
                    // Only the message is truncated; the other columns are always written in full.
                    fn += this.Attribute[eColumn.Message].ToString().Substring(0, Debugger.MaxDebugLineSize);
                }
                else
                {
                    fn += this.Attribute[eColumn.Message].ToString();
                }
            }
            else
            {
                fn += this.Attribute[eColumn.Message].ToString();
            }
            fn += "|";
            fn += this.Attribute[eColumn.ThreadNameAndID].ToString();
            fn += "|";
            fn += this.Attribute[eColumn.LegacyColumnInvokes].ToString();
            fn += "|";
            fn += this.Attribute[eColumn.MethodInstanceID].ToString();
            fn += "|";
            fn += this.Attribute[eColumn.CallingAssembly].ToString();
            fn += "|";
            fn += this.Attribute[eColumn.EOLIdentifier].ToString();
            return fn;
        }

    }
}
