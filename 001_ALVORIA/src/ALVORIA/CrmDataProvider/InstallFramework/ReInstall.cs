using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Crm.Sdk.Messages;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel;
using xml = CrmDataProvider.CRMWebService;
using ALVORIA.CrmDataProvider.Crm5.Solutions;
using ALVORIA.CrmDataProvider.InstallFramework;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
using Microsoft.Xrm.Tooling.Connector;
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.InstallFramework
{
    /// <summary>
    /// Holds the three versions recorded for an installed solution. It is marked Serializable so it
    /// can be persisted or passed across serialization boundaries with the rest of the install
    /// data.
    /// </summary>
    [Serializable]
    public class SolutionVersionInfo
    {
        #region Properties

        /// <summary>
        /// Each version property starts at 0.0 and keeps that value whenever its input string
        /// cannot be parsed.
        /// </summary>
        public System.Version ExecutableVersion { get; set; }
        public System.Version GeneralSlnVersion { get; set; }
        public System.Version CoreSlnVersion { get; set; }

        /// <summary>
        /// Sets every version to 0.0, so none of the properties is null after construction, even
        /// when parsing fails later.
        /// </summary>
        public SolutionVersionInfo()
        {
            ExecutableVersion = new Version(0, 0);
            GeneralSlnVersion = new Version(0, 0);
            CoreSlnVersion = new Version(0, 0);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so that a null, empty or malformed string
        /// leaves that one version at 0.0 instead of throwing.
        /// </summary>
        public SolutionVersionInfo(string inCoreSlnVersion, string inExecutableVersion, string inGeneralSlnVersion) : this()
        {
            // Each parse has its own try block, so a bad core version does not stop the executable
            // or general versions from being read.
            try { CoreSlnVersion = new Version(inCoreSlnVersion); }
            catch { }
            try { ExecutableVersion = new Version(inExecutableVersion); }
            catch { }
            try { GeneralSlnVersion = new Version(inGeneralSlnVersion); }
            catch { }
        }
        #endregion
    }

    /// <summary>
    /// Mapping Class for the Folders and Major Version + Runtime Methods
    /// Use the format of major.minor as Key
    /// </summary>
    public class SolutionVersionMapping
    {
        #region Properties
        /// <summary>
        /// Defines the Folder Version - Major.Minor as Key, a delegate as Value
        /// Add Folder Locations with naming major.minor name my extending this dictionary
        /// The Delegate has to return a tuple of sub folder, major and minor version to link the solution
        /// Add configuration mappings here
        /// </summary>
        public static Dictionary<System.Version, Func<ManagedConnection, Tuple<string, int, int>>> FolderMaps;
        #endregion

        /// <summary>
        /// The static constructor fills FolderMaps before any static member is used, so lookups
        /// never see a null dictionary unless a caller replaces it.
        /// </summary>
        static SolutionVersionMapping()
        {
            // Shares the initialisation with ResetFolderMaps, so callers can restore the defaults
            // after adding their own mappings.
            ResetFolderMaps();
        }

        /// <summary>
        /// Replaces the whole dictionary, not just its entries, so any mappings added at runtime
        /// are discarded.
        /// </summary>
        public static void ResetFolderMaps()
        {
            // A null delegate, as for 8.2, means the plain major.minor folder is used with no sub
            // folder.
            FolderMaps = new Dictionary<Version, Func<ManagedConnection, Tuple<string, int, int>>>
            {
                //Default mapping
                {new System.Version(8, 2), null},
                {new System.Version(9, 0), RetrieveFolderMap}
            };
        }

        /// <summary>
        /// Evaluates the Support of new Solution versioning by checking
        /// whether the entity with the given logical name exists
        /// </summary>
        /// <param name="inMC"></param>
        /// <param name="inLogicalEvaluationLicenseMgr"></param>
        /// <returns></returns>
        private static bool EvaluateNewVersionSupport(ManagedConnection inMC, string inLogicalEvaluationLicenseMgr)
        {
            //Eval Logging
            IDebugger loDbg_ = null;
            // Debugger logging is optional. Every log call below also checks loDbg_ for null,
            // because StartMemberDebugging runs only while debugging is active.
            if (Debugger.DebuggingIsActive)
                loDbg_ = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282856036) /* "EvaluateNewVersionSupport" */, null);
            // The finally block always ends member debugging, including when the fault is
            // rethrown.
            try
            {
                // This stays false unless the Execute call below returns without throwing.
                bool ret = false;
                {
                    // Only entity-level metadata is requested, which is enough to prove the entity
                    // exists without loading its attributes.
                    RetrieveEntityRequest rer = new RetrieveEntityRequest()
                    {
                        LogicalName = inLogicalEvaluationLicenseMgr,
                        EntityFilters = Microsoft.Xrm.Sdk.Metadata.EntityFilters.Entity,
                    };
                    // Only the "not found" fault code turns into false. Every other fault and
                    // every other exception propagates to the caller.
                    try
                    {
                        // The response is not inspected. Reaching the next line is the proof that
                        // the entity exists.
                        OrganizationResponse org_resp = inMC.CrmCommunicator.GetBaseProvider().Execute(rer);
                        ret = true;
                    }
                    catch (FaultException<Microsoft.Xrm.Sdk.OrganizationServiceFault> fex)
                    {
                        //Eval Logging
                        if (Debugger.DebuggingIsActive && loDbg_ != null)
                            loDbg_.Information(dx.ars(-1282856332) /* "Fault: " */ + fex.Detail?.ErrorCode);
                        //If we have a Error_CODE_NOT_FOUND (-2147220969)  we know the logicalname does not exist and has to return false
                        if (fex.Detail.ErrorCode == -2147220969)
                        {
                            // -2147220969 is the platform's not-found error code, so it means the
                            // entity is absent and is not treated as an error.
                            ret = false;
                        }
                        else
                            //Throw
                            throw;
                    }
                    catch (Exception)
                    {
                        //Eval Logging
                        if (Debugger.DebuggingIsActive && loDbg_ != null)
                            loDbg_.Error(dx.ars(-1282856358) /*"Error on retrieving Entity Definition for Entity "*/ + inLogicalEvaluationLicenseMgr + dx.ars(-1282856390) /*"."*/);
                        //Any other exception is thrown
                        throw;
                    }
                }
                // This line is reached only on success or on the not-found fault, because every
                // other path rethrows.
                return ret;
            }
            finally
            {
                //Stop Eval Logging
                if (loDbg_ != null)
                    loDbg_.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Folder map delegate for the new Solution versioning
        /// </summary>
        /// <param name="inMC"></param>
        /// <returns></returns>
        private static Tuple<string, int, int> RetrieveFolderMap(ManagedConnection inMC)
        {
            //Eval Logging
            IDebugger loDbg_ = null;
            // This logging setup follows the same pattern as EvaluateNewVersionSupport: it is
            // active only while debugging is on, and the finally block always stops it.
            if (Debugger.DebuggingIsActive)
                loDbg_ = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282856439)/*"RetrieveFolderMap"*/, null);
            try
            {
                // The metadata lookup decides which branch this delegate returns.
                string defaultLogicalViewName = dx.ars(-1282575169);
                // The sub folder name is returned when the entity lookup reports that the entity
                // does not exist.
                string solutionFolder = dx.ars(-1282856213) /*"1.0.0.0"*/;
                //Check if New Version Evaluation is to be done
                if (inMC != null && !EvaluateNewVersionSupport(inMC, defaultLogicalViewName))
                {
                    //Eval Logging
                    if (Debugger.DebuggingIsActive && loDbg_ != null)
                        loDbg_.Information(defaultLogicalViewName + dx.ars(-1282856203) + solutionFolder);
                    // Returns the sub folder together with major 1 and minor 1000.
                    // RetrieveEvaluatedSolutionPath passes these numbers back to the caller only
                    // when a file is found inside that sub folder.
                    return new Tuple<string, int, int>(solutionFolder, 1, 1000);
                }
                //Eval Logging
                if (Debugger.DebuggingIsActive && loDbg_ != null)
                    loDbg_.Information(dx.ars(-1282856231)); /*"No ManagedConnection present or missing full functionality. Using default paths."*/
                //Return Default Info - Exe Folder for the moment
                return new Tuple<string, int, int>(string.Empty, 0, 0);
            }
            finally
            {
                //Stop Eval Logging
                if (loDbg_ != null)
                    loDbg_.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Searches the mapped folders for the solution file, newest matching version first
        /// </summary>
        /// <param name="inMC"></param>
        /// <param name="inPath"></param>
        /// <returns></returns>
        private static Tuple<string, int, int> RetrieveEvaluatedSolutionPath(ManagedConnection inMC, string inPath)
        {
            //Eval Logging
            IDebugger loDbg_ = null;
            // This uses the same optional logging pattern as the other members.
            // StopMemberDebugging in the finally block runs on every exit path, including the null
            // check that throws.
            if (Debugger.DebuggingIsActive)
                loDbg_ = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282856271), null);
            try
            {
                // A connection is required because CrmVersion is read from it directly.
                if (inMC == null)
                    throw new ArgumentNullException(dx.ars(-1282856312));
                // Only map keys less than or equal to this server version are considered. For
                // example, a 9.1 server tries both 9.0 and 8.2, while an 8.2 server tries only
                // 8.2.
                Version crmVersion = inMC.CrmVersion;
                // Candidate paths are built as directory\major.minor[\sub folder]\file name from
                // the directory and file name of the input path.
                string solutionDirectory = Path.GetDirectoryName(inPath);
                string solutionFileName = Path.GetFileName(inPath);
                //Eval Logging
                if (Debugger.DebuggingIsActive && loDbg_ != null)
                    loDbg_.Information(dx.ars(-1282856587) + crmVersion.ToString());

                // Keys are sorted descending by their text form, not as Version values. The first
                // candidate whose file exists is returned.
                foreach (KeyValuePair<Version, Func<ManagedConnection, Tuple<string, int, int>>> folderMap in FolderMaps
                    .Where(fm => fm.Key <= crmVersion)
                    .OrderByDescending(fm => fm.Key.ToString()))
                {
                    if (folderMap.Key == null)
                        continue;

                    // The folder is declared outside the try block so that the catch block can log
                    // which folder failed.
                    string folder = string.Empty;
                    // An exception from a delegate or a path operation is logged and skipped, so
                    // the loop moves on to the next, lower mapping instead of aborting.
                    try
                    {
                        folder = folderMap.Key.Major + dx.ars(-1282627813) + folderMap.Key.Minor;
                        // Default numbers when no sub folder applies: major 1, minor 0.
                        int major = 1;
                        int minor = 0;
                        // A null delegate or a null result leaves subFolder null, so only the base
                        // major.minor folder is tried.
                        Tuple<string, int, int> mapResult = folderMap.Value?.Invoke(inMC);
                        string subFolder = mapResult?.Item1;
                        // The major and minor values from the delegate are used only when it
                        // returned a non-empty sub folder.
                        if (!string.IsNullOrEmpty(subFolder))
                        {
                            folder = folder + dx.ars(-1282656115) + subFolder;
                            major = mapResult.Item2;
                            minor = mapResult.Item3;
                        }
                        //Eval Logging
                        if (Debugger.DebuggingIsActive && loDbg_ != null)
                            loDbg_.Information(dx.ars(-1282856615) + folderMap.Key.ToString() + dx.ars(-1282856642) + folder);

                        // This is the first candidate, which includes the sub folder when there is
                        // one.
                        string solutionPath = Path.Combine(solutionDirectory, folder, solutionFileName);
                        //Eval Logging
                        if (Debugger.DebuggingIsActive && loDbg_ != null)
                            loDbg_.Information(dx.ars(-1282856688) + solutionPath);
                        // The first existing file ends the search. Lower mappings are never
                        // checked after a match.
                        if (File.Exists(solutionPath))
                            return new Tuple<string, int, int>(solutionPath, major, minor);

                        //Fall back to the major.minor folder without sub folder
                        if (!string.IsNullOrEmpty(subFolder))
                        {
                            //Eval Logging
                            if (Debugger.DebuggingIsActive && loDbg_ != null)
                                loDbg_.Information(dx.ars(-1282856463));
                            // The fallback is tried only when a sub folder was attempted. It
                            // rebuilds the base folder and resets minor to 0 but keeps the
                            // delegate's major. For example, a 1, 1000 result becomes 1, 0.
                            folder = folderMap.Key.Major + dx.ars(-1282627813) + folderMap.Key.Minor;
                            minor = 0;
                            solutionPath = Path.Combine(solutionDirectory, folder, solutionFileName);
                            //Eval Logging
                            if (Debugger.DebuggingIsActive && loDbg_ != null)
                                loDbg_.Information(dx.ars(-1282856688) + solutionPath);
                            if (File.Exists(solutionPath))
                                return new Tuple<string, int, int>(solutionPath, major, minor);
                        }
                        //Eval Logging
                        if (Debugger.DebuggingIsActive && loDbg_ != null)
                            loDbg_.Information(dx.ars(-1282856519) + folder + dx.ars(-1282856862));
                    }
                    catch (Exception ex)
                    {
                        //Eval Logging
                        if (Debugger.DebuggingIsActive && loDbg_ != null)
                            loDbg_.Error(dx.ars(-1282856896) + folder, ex);
                    }
                }
                //Eval Logging
                if (Debugger.DebuggingIsActive && loDbg_ != null)
                    loDbg_.Information(dx.ars(-1282856871));
                // A null path with 0, 0 tells PostProcessSolutionPath that no mapping matched.
                return new Tuple<string, int, int>(null, 0, 0);
            }
            finally
            {
                //Stop Eval Logging
                if (loDbg_ != null)
                    loDbg_.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Evaluates the solution path for the CRM version of the connection
        /// </summary>
        /// <param name="inMC"></param>
        /// <param name="inPath"></param>
        /// <returns></returns>
        public static Tuple<string, int, int> PostProcessSolutionPath(ManagedConnection inMC, string inPath)
        {
            // This holds the raw search result, so it can be trimmed and checked before it is
            // returned.
            Tuple<string, int, int> lastRet;

            //Eval Logging
            IDebugger loDbg_ = null;
            // This uses the same optional logging pattern. The finally block always stops member
            // debugging.
            if (Debugger.DebuggingIsActive)
                loDbg_ = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282856898) /*"PostProcessSolutionPath"*/, null);
            try
            {
                // This null check is repeated here so the exception is raised before any search or
                // logging of the input path.
                if (inMC == null)
                    throw new ArgumentNullException(dx.ars(-1282856312));
                //Eval Logging
                if (Debugger.DebuggingIsActive && loDbg_ != null)
                    loDbg_.Information(dx.ars(-1282856936) /*"InputPath: "*/ + inPath);
                //Eval Folder
                lastRet = RetrieveEvaluatedSolutionPath(inMC, inPath);
                //Eval Logging
                if (Debugger.DebuggingIsActive && loDbg_ != null)
                    loDbg_.Information(dx.ars(-1282856710) /*"Solution Path: "*/ + lastRet.Item1?.Trim());
                //Return if exists
                if (!string.IsNullOrEmpty(lastRet.Item1?.Trim()))
                    return new Tuple<string, int, int>(lastRet.Item1?.Trim(), lastRet.Item2, lastRet.Item3);
                else
                {
                    //Eval Logging
                    if (Debugger.DebuggingIsActive && loDbg_ != null)
                        loDbg_.Information(dx.ars(-1282856756) /*"No Mapping found. Send back input path."*/);
                    //Return default
                    return new Tuple<string, int, int>(inPath, 0, 0);
                }
            }
            finally
            {
                //Stop Eval Logging
                if (loDbg_ != null)
                    loDbg_.StopMemberDebugging();
            }
        }
    }
}
