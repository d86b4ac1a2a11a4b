/*
 * Loads a Dynamics CRM solution package (a zip) and unpacks it into a folder next to the zip. It
 * then parses its [Content_Types].xml, solution.xml and customizations.xml into wrapper objects
 * that callers edit through Solution and Customization. The import methods write the edited XML
 * back into that folder (ModifySolution), zip the folder again (PackSolution or
 * PackUnmanagedSolution) and send the bytes to the organization service. They use either a plain
 * ImportSolutionRequest or one wrapped in ExecuteAsyncRequest whose asyncoperation record is
 * polled. The outcome is kept in lastImportJob and judged by ImportJobFailed, which reads result
 * nodes from the job's Data XML. Extraction and BuildMetaData must have run in the constructor
 * before any import, because every later step reads packageDirectory and the parsed XML.
 */
using CrmDataProvider;
using CrmDataProvider.CRMWebService;
using ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.InstallFramework;
using ALVORIA.CrmDataProvider.MetaData;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions
{
    /// <summary>
    /// Each instance owns one extraction folder, named after the zip, plus the XML parsed from it.
    /// Creating a second instance for the same zip path deletes and re-extracts that same folder,
    /// replacing whatever edits the first one saved there. Instances are normally built through
    /// LoadExportedSolutionFromZip.
    /// </summary>
    public class MsCrmExportedSolution
    {
        /// <summary>
        /// Status codes of an asyncoperation record, matched against job.StatusCode.Value as plain
        /// ints while ImportAsProtectedAsync polls. Succeeded (30) is the only code that ends the
        /// wait with success. Pausing, Canceling, Failed and Canceled end it as a failure.
        /// WaitingForResources, Waiting, InProgress and any unlisted code keep the loop polling.
        /// </summary>
        private enum AsyncOperationState
        {
            WaitingForResources = 0,
            Waiting = 10,
            InProgress = 20,
            Pausing = 21,
            Canceling = 22,
            Succeeded = 30,
            Failed = 31,
            Canceled = 32
        }

        /// <summary>
        /// Organization connection used for every service call. Its CrmCommunicator sends the
        /// requests. Its InitParameters.CrmConnectionType and CrmVersion decide whether
        /// ImportAsProtectedAsync rewrites PackageType before importing.
        /// </summary>
        internal ManagedConnection connection;
        /// <summary>
        /// Set by BuildMetaData from [Content_Types].xml. It stays null if extraction failed or its
        /// constructor threw.
        /// </summary>
        private MsCrmContentTypesXML contentTypesXml;
        /// <summary>
        /// Parsed solution.xml, exposed as Solution. The import methods set IsManaged, UniqueName
        /// and Version on it before packing, and ModifySolution saves its document back to disk.
        /// </summary>
        private MsCrmSolutionXML solutionXml;
        /// <summary>
        /// Parsed customizations.xml, exposed as Customization. ModifySolution saves it back only
        /// when it and its document are non-null.
        /// </summary>
        private MsCrmCustomizationsXML customizationsXml;
        /// <summary>
        /// Result of the latest import attempt. It is null before any import and after Import
        /// catches an exception; ImportJobFailed treats null as a failed job.
        /// </summary>
        private ImportJob lastImportJob;
        /// <summary>
        /// Read from solution.xml in BuildMetaData and refreshed from Solution.Version just before
        /// packing, so that PackSolution can put the current version into the output file name.
        /// </summary>
        private string version;
        /// <summary>
        /// Folder the zip was extracted into. ModifySolution saves the edited XML here, and both
        /// pack methods zip everything beneath it, subfolders included.
        /// </summary>
        private string packageDirectory;
        /// <summary>
        /// Full path of the zip passed to the constructor. Both the repacked file names and the
        /// "_import.zip" copy are derived from its file name.
        /// </summary>
        private string exportedPackage;
        /// <summary>
        /// Directory holding the exported zip. Repacked packages and the "_import.zip" copy are
        /// written here.
        /// </summary>
        private string packageFolder;
        /// <summary>
        /// Unique name that Import uses to look up the installed solution after a successful
        /// import. LoadExportedSolutionFromZip defaults it to the zip's file name without
        /// extension.
        /// </summary>
        private string packageUniqueName;
        /// <summary>
        /// Cached language code. Filled lazily by Language and overwritten by both pack methods
        /// from Solution.LanguageCode.
        /// </summary>
        private string language;
        /// <summary>
        /// Version minimum supplied by SolutionVersionMapping.PostProcessSolutionPath through
        /// LoadExportedSolutionFromZip. It is kept here for callers through the public property.
        /// </summary>
        private int incrementMinorMinimum;
        private int incrementMajorMinimum;
        /// <summary>
        /// Path of the zip last handed to an import. It is null when packing returned null.
        /// </summary>
        private string importedFromPath;
        /// <summary>
        /// Chooses the path taken by ImportAsProtected(string). When true, the package is renamed,
        /// repacked and imported synchronously with import-job retries; when false, the unchanged
        /// package goes through ImportAsProtectedAsync.
        /// </summary>
        private bool supressAsync;
        /// <summary>
        /// Remembers the package paths and unpacks the zip immediately, parsing its XML only if
        /// extraction produced a folder. A non-zip path, a missing file or failed extraction leaves
        /// Solution, Customization and Version null. Exceptions are logged and, unless
        /// Debugger.ThrowOnException is set, swallowed, so callers can receive a partly built
        /// object and should check Solution before importing.
        /// </summary>
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("ctor::MsCrmExportedSolution(string inExportedPackage, string inPackageUniqueName, ManagedConnection inConnection)")]
        public MsCrmExportedSolution(string inExportedPackage, string inPackageUniqueName, ManagedConnection inConnection)
        {
            // dbg is only assigned when debugging is active at entry, and every log call below
            // checks both conditions, so logging calls are skipped entirely when it stays null.
            ALVORIA.CrmDataProvider.PerfectCoding.IDebugger dbg = null;
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                dbg = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("ctor::MsCrmExportedSolution(string inExportedPackage, string inPackageUniqueName, ManagedConnection inConnection)", null);
            }
            try
            {
                // Cleared so that ImportedFromPath only ever reflects a package sent by one of
                // this instance's import methods.
                this.ImportedFromPath = null;
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information("Connection is valid with value" + inExportedPackage);
                }
                this.connection = inConnection;
                // For example, "C:\pkg\Sol.zip" gives the package folder "C:\pkg", where repacked
                // files will later be written.
                this.packageFolder = Path.GetDirectoryName(inExportedPackage);
                this.packageUniqueName = inPackageUniqueName;
                this.exportedPackage = inExportedPackage;
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information("Start extracting the package...");
                }
                // Passing null as the alternative name makes ExtractPackage use the zip's own
                // name, so "C:\pkg\Sol.zip" is unpacked into "C:\pkg\Sol".
                this.packageDirectory = this.ExtractPackage(inExportedPackage, null);
                // BuildMetaData needs the extracted files. When ExtractPackage returns null, the
                // parsed XML fields stay null.
                if (this.packageDirectory != null)
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("...finished.");
                    }
                    this.BuildMetaData();
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information("...ready constructing");
                }
            }
            catch (Exception __exception__)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Error(__exception__);
                    // Walks the whole InnerException chain so that each nested cause is logged
                    // separately.
                    for (System.Exception innerException = __exception__.InnerException; innerException != null; innerException = innerException.InnerException) { dbg.InnerError(innerException); }
                    dbg.LastException = __exception__;
                }
                // With ThrowOnException the original exception reaches the caller unchanged.
                // Otherwise construction ends quietly, keeping whatever fields were set before the
                // failure.
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException) { throw; }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information("...aborted constructing on exception");
                }
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging();
                }
            }
        }
        public int IncrementMinorMinimum
        {
            get
            {
                return this.incrementMinorMinimum;
            }
            set
            {
                this.incrementMinorMinimum = value;
            }
        }
        public int IncrementMajorMinimum
        {
            get
            {
                return this.incrementMajorMinimum;
            }
            set
            {
                this.incrementMajorMinimum = value;
            }
        }
        public String Version
        {
            get
            {
                return this.version;
            }
        }
        /// <summary>
        /// Read lazily from solution.xml on first access and cached. While Solution is null it
        /// returns null and tries again on the next call. The pack methods refresh the cache each
        /// time they run.
        /// </summary>
        public String Language
        {
            get
            {
                if (this.language == null && this.Solution != null)
                {
                    this.language = this.Solution.LanguageCode;
                }
                return this.language;
            }
        }
        public String ImportedFromPath
        {
            get
            {
                return this.importedFromPath;
            }
            set
            {
                this.importedFromPath = value;
            }
        }
        /// <summary>
        /// Unpacks inPackagePath into a folder beside it, named after the file or after
        /// inAlternativePackageExtractionFolderName, and returns that folder. It returns null if
        /// the path does not end in ".zip" in any letter case, if the file is missing, or if
        /// extraction fails in both the default and the fallback folder. A folder left from an
        /// earlier run is removed first, because the pack methods later zip the whole folder and
        /// any stale file would end up in the new package.
        /// </summary>
        private String ExtractPackage(string inPackagePath, string inAlternativePackageExtractionFolderName)
        {
            string packageDirectory;
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("packageFile: " + inPackagePath);
            }
            // The extension check ignores case, so "SOL.ZIP" is accepted as well.
            if (!inPackagePath.ToLower().EndsWith(".zip"))
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("not a zip");
                }
                return null;
            }
            if (!System.IO.File.Exists(inPackagePath))
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("File does not exist");
                }
                return null;
            }
            try
            {
                string zipFilePath = Path.GetDirectoryName(inPackagePath);
                // Example: "C:\pkg\Sol.zip" with no alternative name gives "Sol", so
                // packageDirectory becomes "C:\pkg\Sol". In the retry below the tick count is
                // appended to "Sol" and a fresh sibling folder is used instead.
                string strRealArchiveFileName = inAlternativePackageExtractionFolderName;
                if (inAlternativePackageExtractionFolderName == null)
                {
                    strRealArchiveFileName = Path.GetFileNameWithoutExtension(inPackagePath);
                }
                packageDirectory = Path.Combine(zipFilePath, strRealArchiveFileName);
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("unziping to directory: " + packageDirectory);
                }
                // Failures to clear the old folder are only logged. Extraction then goes into the
                // existing folder, over the files still in it.
                if (Directory.Exists(packageDirectory))
                {
                    try
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("deleting directory");
                        }
                        try
                        {
                            // Read-only flags are cleared first because Directory.Delete refuses
                            // to remove read-only files. If clearing fails, deletion is still
                            // attempted.
                            FileIO.RemoveReadOnlyFlag(packageDirectory, true);
                        }
                        catch
                        {
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                            {
                                ManagedConnection.Instance.DebugMsg("could not remove ReadOnly flag");
                            }
                        }
                        Directory.Delete(packageDirectory, true);
                    }
                    catch (System.Exception exc)
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("could not delete directory: " + exc.Message);
                        }
                    }
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("creating directory");
                }
                try
                {
                    Directory.CreateDirectory(packageDirectory);
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("extracting zip");
                    }
                    try
                    {
                        FastZip fastZip = new FastZip();
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("fastzip ready");
                        }
                        // First attempt uses SharpZipLib's FastZip. Any exception it throws falls
                        // through to the System.IO.Compression fallback below.
                        fastZip.ExtractZip(inPackagePath, packageDirectory, string.Empty);
                    }
                    catch (System.Exception exc)
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("Error while extracting with SharpZip, now retrying with ZipFile: " + exc.Message + ", inner Exception: " + exc.InnerException?.Message);
                        }
                        // Partly extracted output is deleted before the fallback, because
                        // ZipFile.ExtractToDirectory throws when a target file already exists.
                        if (Directory.Exists(packageDirectory))
                        {
                            Directory.Delete(packageDirectory, true);
                        }
                        System.IO.Compression.ZipFile.ExtractToDirectory(inPackagePath, packageDirectory);
                    }
                }
                catch (Exception e)
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Exception while extracting zip file:" + e.Message + ", InnerException: " + e.InnerException?.Message);
                    }
                    // Only the first call, which has no alternative name, retries, using a unique
                    // folder such as "Sol" followed by the current tick count. In that retry the
                    // name is set, so a second failure is rethrown; the retry's outer catch logs
                    // it and the retry returns null.
                    if (string.IsNullOrWhiteSpace(inAlternativePackageExtractionFolderName))
                    {
                        return this.ExtractPackage(inPackagePath, strRealArchiveFileName + DateTime.Now.Ticks.ToString());
                    }
                    throw;
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("return: " + packageDirectory);
                }
                return packageDirectory;
            }
            catch (System.Exception e)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("EXCEPTION packageFile: " + e.Message);
                }
            }
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("end: packageDirectory == null");
            }
            return null;
        }
        private bool Repack(string path)
        {
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Repacking " + path);
            }
            return true;
        }
        /// <summary>
        /// Writes the edited XML back with ModifySolution, then zips packageDirectory into a new
        /// file whose name has the solution version appended. Returns that path, or null when
        /// modification fails, the path is not a zip, an old file can't be deleted, zipping fails,
        /// or an exception is swallowed. For unique names ending in "_managed", the version is
        /// first set from the organization's latest installed version with the minor part raised by
        /// one.
        /// </summary>
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("PackSolution(string inSolutionPackage)")]
        private String PackSolution(string packageFile, bool addRibbonDiffXmlDepenencies)
        {
            ALVORIA.CrmDataProvider.PerfectCoding.IDebugger dbg = null;
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                dbg = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("PackSolution(string inSolutionPackage)", null);
            }
            string retVal;
            string sExitValues = string.Empty;
            retVal = null;
            try
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information("packageFile: " + packageFile);
                }
                // Looks up the newest installed solution with the same unique name. When none is
                // found, the version from solution.xml is kept unchanged.
                global::CrmDataProvider.CRMWebService.Solution solution = MsCrmLiveSolution.RetrieveLatestSolutions(this.Solution.UniqueName, this.connection, false);
                if (solution != null)
                {
                    Version current = new Version(solution.Version);
                    if (this.Solution.UniqueName.ToLower().EndsWith("_managed")
                        && !this.Solution.UniqueName.ToLower().EndsWith("_base"))
                    {
                        this.Solution.Version =
                            current.Major +
                            "." +
                            (current.Minor + 1).ToString();
                    }
                }

                // Synced before the file name below is built, because that name uses this.Version.
                this.version = this.Solution.Version;
                this.language = this.Solution.LanguageCode;

                // Must run before zipping, because the zip is built from the files on disk and not
                // from the in-memory documents.
                if (!this.ModifySolution(addRibbonDiffXmlDepenencies))
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("Solution modification aborted!");
                    }
                    retVal = null;
                }
                else
                {
                    if (!packageFile.ToLower().EndsWith(".zip"))
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        {
                            dbg.Information("not a zip");
                        }
                        return null;
                    }

                    // Worked example: "C:\pkg\Sol.zip" with Version "2.4" becomes
                    // "C:\pkg\Sol2.4.zip". The replacement is case-sensitive and applies to every
                    // ".zip" substring in the path.
                    packageFile = packageFile?.Replace(".zip", this.Version + ".zip");
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("updated import packageFile:" + packageFile);
                    }
                    bool doCopy = false;

                    // An older package with the same versioned name is removed first. If it is
                    // locked, doCopy is set, no zip is written and null is returned.
                    if (File.Exists(packageFile))
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        {
                            dbg.Information("deleting old file");
                        }
                        try
                        {
                            File.Delete(packageFile);
                        }
                        catch (System.Exception exc)
                        {
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information("file is locked: " + exc.Message);
                            }
                            retVal = null;
                            doCopy = true;
                        }
                    }
                    if (!doCopy)
                    {
                        try
                        {
                            string p = Path.GetDirectoryName(packageFile);
                            string pa = Path.GetFileName(packageFile);
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information("creating zip file: " + pa + "  in folder:" + p);
                            }
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information("zipping...");
                            }
                            // The true argument makes FastZip recurse, so every file and subfolder
                            // under packageDirectory goes into the archive with paths relative to
                            // that folder.
                            new FastZip().CreateZip(packageFile, this.packageDirectory, true, string.Empty);
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information("...zipping finished");
                            }
                            retVal = packageFile;
                        }
                        catch (System.Exception exc)
                        {
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information("ERROR while generating zip file: " + exc.Message);
                            }
                        }
                    }
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information("end: returning packageFile");
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    if (retVal != null)
                    {
                        sExitValues = " retVal= " + retVal.ToString();
                    }
                    else
                    {
                        sExitValues = " retVal = NULL";
                    }
                }
                return retVal;
            }
            catch (Exception __exception__)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Error(__exception__);
                    for (System.Exception innerException = __exception__.InnerException; innerException != null; innerException = innerException.InnerException) { dbg.InnerError(innerException); }
                    dbg.LastException = __exception__;
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException) { throw; }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    if (retVal != null)
                    {
                        sExitValues = " retVal= ";
                    }
                    else
                    {
                        sExitValues = " retVal = NULL";
                    }
                }
                // A swallowed exception always produces null, even when retVal had already been
                // set before the failure.
                return null;
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging(sExitValues);
                }
            }
        }
        /// <summary>
        /// Packs an unmanaged solution under the original file name. The exported zip is first
        /// renamed aside with an "_OrgImported" plus a GUID suffix, then a fresh zip of
        /// packageDirectory is written at the original path. Throws ArgumentException unless
        /// Solution.IsManaged is "0". Returns the path, or null when ModifySolution fails, the path
        /// is not a zip, an existing file can't be deleted, or zipping fails.
        /// </summary>
        private String PackUnmanagedSolution(string inPackageFile, bool addRibbonDiffXmlDepenencies)
        {
            if (this.Solution.IsManaged != "0")
            {
                throw new ArgumentException("This exporter only works for unmanaged solutions!");
            }
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("packageFile: " + inPackageFile);
            }
            // Version and language are refreshed before modification, as in PackSolution, but this
            // method never changes the version.
            this.version = this.Solution.Version;
            this.language = this.Solution.LanguageCode;

            if (!this.ModifySolution(addRibbonDiffXmlDepenencies))
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Solution modification aborted!");
                }
                return null;
            }

            if (!inPackageFile.ToLower().EndsWith(".zip"))
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("not a zip");
                }
                return null;
            }

            try
            {
                // Removes a leftover file with the plain "_OrgImported.zip" suffix; failures are
                // ignored. The path is lower-cased first, so "C:\Pkg\Sol.zip" is checked as
                // "c:\pkg\sol_OrgImported.zip".
                if (File.Exists(inPackageFile.ToLower().Replace(".zip", "_OrgImported.zip")))
                {
                    File.Delete(inPackageFile.ToLower().Replace(".zip", "_OrgImported.zip"));
                }
            }
            catch
            {
            }

            // Moves the exported zip to a name such as "c:\pkg\sol_OrgImported" plus a new GUID
            // plus ".zip". The GUID keeps the target name unused, and the move frees the original
            // path for the new zip. An exception from File.Move is not caught here and reaches the
            // caller.
            File.Move(inPackageFile, inPackageFile.ToLower().Replace(".zip", "_OrgImported" + Guid.NewGuid() + ".zip"));

            String retVal;
            // Deletes a file at the original path only if one still exists there after the move.
            // If deletion fails, the method returns null without zipping.
            if (File.Exists(inPackageFile))
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("deleting old file");
                }
                try
                {
                    File.Delete(inPackageFile);
                }
                catch (System.Exception exc)
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("file is locked: " + exc.Message);
                    }
                    return null;
                }
            }
            try
            {
                string p = Path.GetDirectoryName(inPackageFile);
                string pa = Path.GetFileName(inPackageFile);
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("creating zip file: " + pa + "  in folder:" + p);
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("zipping...");
                }
                // Zips the whole extraction folder recursively, which includes the
                // customizations.xml and solution.xml just saved by ModifySolution, into the now
                // free original path.
                new FastZip().CreateZip(inPackageFile, this.packageDirectory, true, string.Empty);
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("...zipping finished");
                }
                retVal = inPackageFile;
            }
            catch (System.Exception exc)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("ERROR while generating zip file: " + exc.Message);
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("end: packing failed");
                }
                return null;
            }
            return retVal;
        }

        /// <summary>
        /// Removes from customizations.xml every entity whose lower-cased name does not match a
        /// lower-cased logical name in inMDC. For example, if inMDC holds "account" and "contact",
        /// an entity named "Lead" is deleted. Candidates are collected in a separate list first, so
        /// Entities.Items is not changed while it is being enumerated.
        /// </summary>
        public int RemoveTrailingEntities(MetaDataCollection inMDC)
        {
            int retVal = 0;
            List<string> entityNames = new List<string>();
            foreach (EntityMetadata emd in inMDC.Entities)
            {
                entityNames.Add(emd.LogicalName.ToLower());
            }
            List<CustomizationXMLClasses.Entity> emdUnused = new List<CustomizationXMLClasses.Entity>();
            foreach (CustomizationXMLClasses.Entity current in Customization.Entities.Items)
            {
                if (!entityNames.Contains(current.Name.ToLower()))
                {
                    emdUnused.Add(current);
                }
            }
            foreach (CustomizationXMLClasses.Entity removeEntity in emdUnused)
            {
                Customization.Entities.DeleteEntity(removeEntity);
            }
            return retVal;
        }

        /// <summary>
        /// Parses the extracted package files in a fixed order: [Content_Types].xml, then
        /// solution.xml, then customizations.xml. Each wrapper receives this instance as its owner.
        /// If one constructor throws, the later fields stay unset and false is returned; the
        /// constructor does not check this result. Version starts from solution.xml here and is
        /// only replaced when a pack or import method runs.
        /// </summary>
        private bool BuildMetaData()
        {
            try
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Building MetaData");
                }
                string spath = this.packageDirectory;
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("path: " + this.packageDirectory);
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("trying contenttypes...");
                }
                this.contentTypesXml = new MsCrmContentTypesXML(Path.Combine(spath, "[Content_Types].xml"), this);

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("tryied contenttypes...");
                }

                this.solutionXml = new MsCrmSolutionXML(Path.Combine(spath, "solution.xml"), this);

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("tryied solution...");
                }

                this.customizationsXml = new MsCrmCustomizationsXML(Path.Combine(spath, "customizations.xml"), this);
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("tryied customizations...");
                }

                // This is the only place version is set before any packing, so Version mirrors the
                // exported package until an import method runs.
                this.version = this.solutionXml.Version;
                this.packageDirectory = spath;

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("...ready with building MetaData");
                }
                return true;
            }
            catch (System.Exception e)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("EXCEPTION on building metaData: " + e.Message);
                }
            }
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("ERROR while building metadata!");
            }
            return false;
        }
        /// <summary>
        /// Parsed customizations.xml. Edits made through it reach the package only when
        /// ModifySolution saves it during packing.
        /// </summary>
        public MsCrmCustomizationsXML Customization
        {
            get
            {
                return this.customizationsXml;
            }
        }
        /// <summary>
        /// Parsed solution.xml. It is null when extraction or parsing failed, in which case the
        /// import methods throw on first use and fall into their catch blocks.
        /// </summary>
        public MsCrmSolutionXML Solution
        {
            get
            {
                return this.solutionXml;
            }
        }
        /// <summary>
        /// Last ImportJob stored by an import method. After a successful ImportAsProtectedAsync it
        /// is an ALVORIAImportJob.
        /// </summary>
        public ImportJob ImportDetails
        {
            get
            {
                return this.lastImportJob;
            }
        }

        private void SetImportDetails(ImportJob inImportDetails)
        {
            this.lastImportJob = inImportDetails;
        }

        /// <summary>
        /// Blocking convenience form that returns only the success flag from
        /// ImportAsProtectedAsync. The job details stay available through ImportDetails on the
        /// paths that store them.
        /// </summary>
        public bool ImportAsProtected(bool inDoNotRepack = false, bool addRibbonDiffXmlDepenencies = true, bool inOverwriteSln = false)
        {
            return this.ImportAsProtectedAsync(inDoNotRepack, addRibbonDiffXmlDepenencies, inOverwriteSln).Item1;
        }

        /// <summary>
        /// Imports the package as unmanaged through an ExecuteAsyncRequest, then blocks while
        /// polling the asyncoperation record every three seconds, for up to two hours. Returns
        /// (true, ALVORIAImportJob) when the status becomes Succeeded. Returns (false, job whose
        /// Data holds a descriptor) when the status is a failure state or the time runs out, and
        /// (false, lastImportJob) when there is no file to import or an exception is swallowed.
        /// </summary>
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("ImportAsProtected")]
        public Tuple<bool, ImportJob> ImportAsProtectedAsync(bool inDoNotRepack = false, bool addRibbonDiffXmlDepenencies = true, bool inOverwriteSln = false)
        {
            string sFile;
            ALVORIA.CrmDataProvider.PerfectCoding.IDebugger dbg = null;

            // Format template whose two slots are escaped before filling, so quotes and angle
            // brackets from the service message can't break the attributes. Call sites put the
            // heading into {0}, the LanguageCode attribute, and the detail into {1}.
            var sDescription = @"<Descriptors><Description LanguageCode=""{0}"" Description=""{1}"" /></Descriptors>";

            var importDetails = new ImportJob();
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                dbg = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("ImportAsProtectedAsync(bool inDoNotRepack)", null);
            }

            string sExitValues = string.Empty;
            bool retVal = false;
            try
            {
                // Set to "0" before packing because PackUnmanagedSolution throws unless
                // Solution.IsManaged is "0".
                this.solutionXml.IsManaged = "0";
                this.version = this.Solution.Version;

                // With inDoNotRepack the exported zip is sent as exported, and ModifySolution does
                // not run. Otherwise the package is rebuilt at packageFolder plus the file name
                // plus ".zip", which is the exported path itself when that already ended in
                // ".zip".
                sFile = inDoNotRepack ? this.exportedPackage : this.PackUnmanagedSolution(Path.Combine(this.packageFolder, Path.GetFileNameWithoutExtension(this.exportedPackage) + ".zip"), addRibbonDiffXmlDepenencies);

                this.ImportedFromPath = sFile;

                var loadImportDetailFromAsyncOperation = false;
                // The PackageType rewrite below is chosen only for connections that are not
                // crmLive and whose CRM major version is 9; every other connection imports the
                // bytes unchanged.
                if (this.connection.InitParameters.CrmConnectionType != Definitions.eCrmConnectionType.crmLive)
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("Connection is not live => googLE connection => no ExecuteAsync methods!");
                    }
                    loadImportDetailFromAsyncOperation = this.connection.CrmVersion.Major == 9;
                }

                // A null sFile means packing failed. The import is skipped and the method returns
                // false with the previous lastImportJob.
                if (sFile != null)
                {
                    FileStream fs = new FileStream(sFile, FileMode.Open, FileAccess.Read);
                    byte[] bytesCustomizationFile = new byte[fs.Length];
                    Int32 nFileLen = (Int32)fs.Length;
                    Int32 nBytesRead = 0;
                    // Reads until the buffer is full or Read returns 0, since one Read call may
                    // return fewer bytes than requested.
                    while (nFileLen > 0)
                    {
                        Int32 nCurBytesRead = fs.Read(bytesCustomizationFile, nBytesRead, nFileLen);
                        if (nCurBytesRead == 0)
                        {
                            break;
                        }
                        nBytesRead += nCurBytesRead;
                        nFileLen -= nCurBytesRead;
                    }
                    fs.Close();

                    #region modify PackageType in solution.xml
                    if (loadImportDetailFromAsyncOperation)
                    {
                        try
                        {
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information("modify PackageType in customizations.xml");
                            }
                            // ZipArchive in Update mode needs a readable, writable, seekable
                            // stream, so the bytes are copied into an expandable MemoryStream. The
                            // doubled capacity only presizes it.
                            var ms = new MemoryStream(bytesCustomizationFile.Length * 2);
                            ms.Write(bytesCustomizationFile, 0, bytesCustomizationFile.Length);
                            // The ZipArchive must be disposed before ms.ToArray below, because the
                            // updated archive is only fully written to the stream on disposal.
                            // ToArray still works after the MemoryStream itself is disposed.
                            using (ms)
                            using (var z = new ZipArchive(ms, ZipArchiveMode.Update, false))
                            {
                                try
                                {
                                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    {
                                        dbg.Information("get entry");
                                    }
                                    // If solution.xml is missing, e is null and the next line
                                    // throws. The empty catch then leaves the archive as it was.
                                    var e = z.GetEntry("solution.xml");

                                    var li = e.Length;
                                    string solutionContent = null;
                                    using (var i = e.Open())
                                    {
                                        var d = new byte[li];
                                        // The entry stream is read until the buffer is full or the
                                        // stream ends, and only the bytes read are decoded.
                                        int n = 0;
                                        while (n < li)
                                        {
                                            int r = i.Read(d, n, (int)li - n);
                                            if (r == 0)
                                            {
                                                break;
                                            }
                                            n += r;
                                        }
                                        solutionContent = Encoding.UTF8.GetString(d, 0, n);
                                        var t = "PackageType";
                                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                        {
                                            dbg.Information("look for PackageType");
                                        }
                                        // Worked example: for text containing
                                        // PackageType="Managed" followed by "\r\n", the result
                                        // keeps everything up to and including "PackageType",
                                        // appends ="Unmanaged", and resumes at the "\r", giving
                                        // PackageType="Unmanaged" and then "\r\n". Whatever stood
                                        // between the name and the carriage return is dropped, so
                                        // the value must be the last thing on its line.
                                        var pt = solutionContent.IndexOf(t, StringComparison.OrdinalIgnoreCase);
                                        if (pt < 0)
                                        {
                                            throw new ArgumentException("Cannot determine PackageType");
                                        }

                                        // The search for "\r" starts one character past the end of
                                        // the name, so it finds the end of the line that holds
                                        // PackageType.
                                        var spt = solutionContent.IndexOf("\r", pt + t.Length + 1, StringComparison.OrdinalIgnoreCase);
                                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                        {
                                            dbg.Information("update xml");
                                        }

                                        solutionContent = solutionContent.Substring(0, pt + t.Length) + "=\"Unmanaged\"" + solutionContent.Substring(spt);
                                    }
                                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    {
                                        dbg.Information("remove entry");
                                    }
                                    // The old entry is deleted and a new one is created with only
                                    // the rewritten UTF-8 text, so the archive keeps a single
                                    // solution.xml entry.
                                    e.Delete();

                                    e = z.CreateEntry("solution.xml");
                                    using (var s = e.Open())
                                    {
                                        var contentBytes = Encoding.UTF8.GetBytes(solutionContent);
                                        s.Write(contentBytes, 0, contentBytes.Length);
                                    }
                                }
                                catch
                                { //file contains no PackageType Variable, skip and import as is...
                                }
                            }
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information("write to disk");
                            }
                            // These bytes, changed or not, are the ones sent in the import request
                            // below.
                            bytesCustomizationFile = ms.ToArray();

                            try
                            {
                                // A copy of the sent bytes is written as "<name>_import.zip" in
                                // the package folder. A failed write is ignored, because the
                                // import uses the in-memory bytes.
                                System.IO.File.WriteAllBytes(Path.Combine(this.packageFolder, Path.GetFileNameWithoutExtension(this.exportedPackage) + "_import.zip"), bytesCustomizationFile);
                            }
                            catch
                            { }
                        }
                        catch (Exception e)
                        {
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Error("Error while modifying PackageType in customizations.xml: ", e);
                            }
                        }
                    }
                    #endregion
                    // A fresh ImportJobId per call gives the import its own job id.
                    // OverwriteUnmanagedCustomizations follows the caller's inOverwriteSln.
                    ImportSolutionRequest importRequest = new ImportSolutionRequest();
                    importRequest.ImportJobId = Guid.NewGuid();
                    importRequest.CustomizationFile = bytesCustomizationFile;
                    importRequest.PublishWorkflows = true;
                    importRequest.OverwriteUnmanagedCustomizations = inOverwriteSln;

                    ImportSolutionResponse importRes = null;

                    bool async = true;

                    // 3600 * 2 is 7200 seconds, two hours. With a 3-second pause per round, that
                    // allows roughly 2400 status checks.
                    const int Seconds = 3600 * 2; //wie lage sollen wir sie warten
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("ImportAsProtected started");
                    }
                    // The request is wrapped in ExecuteAsyncRequest. The returned AsyncJobId
                    // identifies the asyncoperation record polled below, and any exception here
                    // goes to the method's catch, which returns false.
                    var request = new ExecuteAsyncRequest() { Request = importRequest };
                    var guid = (this.connection.CrmCommunicator.Execute(request) as ExecuteAsyncResponse).AsyncJobId;

                    if (async)
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        {
                            dbg.Information("ImportAsProtected wait for async Step");
                        }
                        var start = DateTime.Now;
                        var end = DateTime.Now.AddSeconds(Seconds);
                        // Each round sleeps first and then polls, so the first status check
                        // happens three seconds after submission. The deadline is checked only at
                        // the top of each round.
                        while (end >= DateTime.Now)
                        {
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information("ImportAsProtected sleeping for a while (3s) to give CRM a chance - slept: " + (DateTime.Now - start).TotalSeconds + " seconds");
                            }
                            Thread.Sleep(3000);
                            try
                            {
                                // Only name, statuscode and message are fetched. message supplies
                                // the error text shown on failure.
                                var job = this.connection.CrmCommunicator.Retrieve("asyncoperation", guid, new ColumnSet("name", "statuscode", "message"))
                                .ToEntity<global::CrmDataProvider.CRMWebService.AsyncOperation>();
                                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Information("ImportAsProtected job found statuscode: " + job.StatusCode.Value);
                                }
                                var sStatus = @"CRM-Asyncstatus: ";
                                var statusCode = job.StatusCode.Value;
                                // Builds a readable label for the notification. An unknown code
                                // keeps only the "CRM-Asyncstatus: " prefix.
                                switch (statusCode)
                                {
                                    case (int)AsyncOperationState.WaitingForResources:
                                        sStatus += "Waiting For Resources";
                                        break;
                                    case (int)AsyncOperationState.Waiting:
                                        sStatus += "Waiting";
                                        break;
                                    case (int)AsyncOperationState.InProgress:
                                        sStatus += "InProgress";
                                        break;
                                    case (int)AsyncOperationState.Pausing:
                                        sStatus += "Pausing";
                                        break;
                                    case (int)AsyncOperationState.Canceling:
                                        sStatus += "Canceling";
                                        break;
                                    case (int)AsyncOperationState.Failed:
                                        sStatus += "Failed";
                                        break;
                                    case (int)AsyncOperationState.Succeeded:
                                        sStatus += "Succeeded";
                                        break;
                                    case (int)AsyncOperationState.Canceled:
                                        sStatus += "Canceled";
                                        break;
                                }
                                // Shows the status and the whole seconds elapsed on every round,
                                // titled with the package file name.
                                InstallManager.Instance.ShowNotification(sStatus + " , running " + (int)(DateTime.Now - start).TotalSeconds + " seconds", Path.GetFileNameWithoutExtension(sFile), 30000);
                                // Decides the outcome. Failure states return at once, Succeeded
                                // returns success, and every other code continues polling.
                                switch (statusCode)
                                {
                                    case (int)AsyncOperationState.Pausing:
                                    case (int)AsyncOperationState.Canceling:
                                    case (int)AsyncOperationState.Failed:
                                    case (int)AsyncOperationState.Canceled:
                                        {
                                            var message = @"Import LAST ERROR ==>" + this.ImportedFromPath + Environment.NewLine + Environment.NewLine;
                                            message += @"CRM-Asyncstatus  : " + job.StatusCode.Value + Environment.NewLine + Environment.NewLine;
                                            message += @"CRM-Message  : " + job.Message + Environment.NewLine + Environment.NewLine;

                                            try
                                            {
                                                // Each regex match keeps its own angle brackets. It
                                                // is escaped and wrapped in a new pair of brackets
                                                // on its own line, and the joined text is escaped
                                                // again as the Description attribute.
                                                var messageregex = new System.Text.RegularExpressions.Regex(@"<(.*?)>");
                                                String doubleCheck = "";
                                                foreach (var matches in messageregex.Matches(job.Message))
                                                {
                                                    doubleCheck += "<" + System.Security.SecurityElement.Escape(matches.ToString()) + ">" + Environment.NewLine;
                                                }
                                                importDetails.Data = string.Format(sDescription, @"Import LAST ERROR ==>" + this.ImportedFromPath, System.Security.SecurityElement.Escape(doubleCheck));
                                            }
                                            catch
                                            {
                                                // If the message cannot be processed, for example
                                                // when it is null, the escaped full failure text is
                                                // used as the LanguageCode value and the description
                                                // is left empty.
                                                importDetails.Data = string.Format(sDescription, System.Security.SecurityElement.Escape(message), string.Empty);
                                            }

                                            // The message box is shown only when not running
                                            // silently, so unattended installs never block here.
                                            if (!InstallManager.RunSilent)
                                            {
                                                MessageBox.Show(message, "Import from " + Path.GetFileNameWithoutExtension(sFile) + " failed!");
                                            }
                                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                            {
                                                dbg.Information("ImportAsProtected has failed" + message);
                                            }
                                            // The failure details are stored so that ImportDetails
                                            // and ImportAsProtected(string) see the same job that
                                            // is returned.
                                            this.SetImportDetails(importDetails);

                                            return new Tuple<bool, ImportJob>(false, importDetails);
                                        }
                                    case (int)AsyncOperationState.Succeeded:
                                        {
                                            // On success a new ALVORIAImportJob replaces any
                                            // earlier details. Its Data is what
                                            // ImportJobSuccesfull later checks.
                                            this.SetImportDetails(new ALVORIAImportJob());
                                            return new Tuple<bool, ImportJob>(true, this.ImportDetails);
                                        }
                                    default:
                                        {
                                            // Waiting, WaitingForResources, InProgress and
                                            // unlisted codes go on to the next round.
                                            continue;
                                        }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // The timeout result carries a message that includes the Seconds limit. It
                        // is not stored through SetImportDetails, so ImportDetails keeps its
                        // earlier value.
                        importDetails.Data = string.Format(sDescription, System.Security.SecurityElement.Escape(string.Format(@"Solvanix wartet maximal {0} Sekunden auf die Migrationsergebnisse ohne Erfolg", Seconds)), string.Empty);
                        return new Tuple<bool, ImportJob>(false, importDetails);
                    }
                    retVal = importRes != null;
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    sExitValues = " retVal= " + retVal.ToString();
                }
                // Reached only when sFile was null, so the result is false with the previously
                // stored job.
                return new Tuple<bool, ImportJob>(retVal, this.lastImportJob);
            }
            catch (Exception __exception__)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Error(__exception__);
                    for (System.Exception innerException = __exception__.InnerException; innerException != null; innerException = innerException.InnerException) { dbg.InnerError(innerException); }
                    dbg.LastException = __exception__;
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException) { throw; }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    sExitValues = " retVal= " + false.ToString();
                }
                // With ThrowOnException off, any failure in packing, reading or submitting ends
                // here as false with the previously stored job.
                return new Tuple<bool, ImportJob>(false, this.lastImportJob);
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging(sExitValues);
                }
            }
        }
        public bool SupressAsync
        {
            get
            {
                return this.supressAsync;
            }
            set
            {
                this.supressAsync = value;
            }
        }

        /// <summary>
        /// Imports the package and returns the installed solution named inNewSolutionName, or null.
        /// With SupressAsync set, it renames the solution in solution.xml and raises the version
        /// for "_managed" names. It then repacks, deletes an installed "_managed" solution of that
        /// name, and runs a synchronous ImportSolutionRequest, retrying the import-job lookup after
        /// tolerated errors. Otherwise it delegates to ImportAsProtectedAsync with the exported
        /// file unchanged. On both paths ImportJobSuccesfull on lastImportJob decides whether the
        /// solution is looked up.
        /// </summary>
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("ImportAsProtected(string inNewSolutionName)")]
        public MsCrmLiveSolution ImportAsProtected(string inNewSolutionName, bool addRibbonDiffXmlDepenencies = true, bool inOverwriteSln = false)
        {
            ALVORIA.CrmDataProvider.PerfectCoding.IDebugger dbg = null;
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                dbg = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("ImportAsProtected(string inNewSolutionName)", null);
            }
            MsCrmLiveSolution retVal;
            string sExitValues = string.Empty;

            retVal = null;
            try
            {
                if (this.SupressAsync)
                {
                    // The rename happens before the lookup and packing below, so the version
                    // lookup and the packed solution.xml both use the new unique name.
                    this.solutionXml.IsManaged = "0";
                    this.solutionXml.UniqueName = inNewSolutionName;
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("Trying to find solution in crm...");
                    }

                    global::CrmDataProvider.CRMWebService.Solution crmsol = MsCrmLiveSolution.RetrieveLatestSolutions(this.Solution.UniqueName, this.connection, false);
                    global::CrmDataProvider.CRMWebService.Solution solution = crmsol;
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("...tried to find solution in crm.");
                    }

                    //if there is not solution existing yet, take it version from xml
                    if (solution != null)
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        {
                            dbg.Information("Version from crm: " + solution.Version.ToString());
                        }

                        Version current = new Version(solution.Version);

                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        {
                            dbg.Information("Last Version from crm parsed");
                        }

                        if (this.Solution.UniqueName.ToLower().EndsWith("_managed") && !this.Solution.UniqueName.ToLower().EndsWith("_base"))
                        {
                            this.Solution.Version =
                                current.Major +
                                "." +
                                (current.Minor + 1).ToString();
                        }
                    }

                    this.version = this.Solution.Version;

                    string packedPath = this.PackSolution(
                        Path.Combine(this.packageFolder, Path.GetFileNameWithoutExtension(this.exportedPackage) + ".zip"), addRibbonDiffXmlDepenencies);
                    this.ImportedFromPath = packedPath;
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("Package to import: " + packedPath);
                    }

                    // When packing returns null, no request is sent. lastImportJob keeps its
                    // earlier value and is still checked below.
                    if (packedPath != null)
                    {
                        FileStream fs = new FileStream(packedPath, FileMode.Open, FileAccess.Read);
                        byte[] bytesCustomizationFile = new byte[fs.Length];
                        Int32 nFileLen = (Int32)fs.Length;
                        Int32 nBytesRead = 0;
                        while (nFileLen > 0)
                        {
                            Int32 nCurBytesRead = fs.Read(bytesCustomizationFile, nBytesRead, nFileLen);
                            if (nCurBytesRead == 0)
                            {
                                break;
                            }
                            nBytesRead += nCurBytesRead;
                            nFileLen -= nCurBytesRead;
                        }
                        fs.Close();

                        ImportSolutionRequest importRequest = new ImportSolutionRequest();

                        importRequest.ImportJobId = Guid.NewGuid();
                        // The job id is kept so that the importjob record can be read back after a
                        // timeout, even though no response arrived.
                        var importJobId = importRequest.ImportJobId;

                        importRequest.CustomizationFile = bytesCustomizationFile;
                        importRequest.PublishWorkflows = true;
                        // This path always overwrites unmanaged customizations.
                        importRequest.OverwriteUnmanagedCustomizations = true;

                        ImportSolutionResponse importRes = null;

                        try
                        {
                            // An installed solution with a unique name ending in "_managed" is
                            // deleted before the import starts.
                            if (this.solutionXml.UniqueName.ToLower().EndsWith("_managed"))
                            {
                                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Information("Delete Solutions for Managed-install");
                                }
                                MsCrmLiveSolution.DeleteSolution(this.solutionXml.UniqueName, this.connection);
                            }

                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Information("starting first import async...");
                            }

                            try
                            {
                                try
                                {
                                    // Synchronous import. It returns only after the service
                                    // finishes or the call fails.
                                    importRes = (ImportSolutionResponse)this.connection.CrmCommunicator.Execute(importRequest);
                                }
                                catch (Exception __exceptionTO__)
                                {
                                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    {
                                        dbg.Error("Catching Exception " + __exceptionTO__.GetType().ToString(), __exceptionTO__);
                                    }
                                    // Rethrows everything except
                                    // FaultException<OrganizationServiceFault>, TimeoutException
                                    // and SqlException. Even those are rethrown when the message
                                    // starts with "Could not process an async job". A tolerated
                                    // error leaves importRes null.
                                    if (!(__exceptionTO__ is FaultException<OrganizationServiceFault>
                                        || __exceptionTO__ is System.TimeoutException
                                        || __exceptionTO__ is SqlException)
                                        || __exceptionTO__.Message.StartsWith("Could not process an async job"))
                                    {
                                        throw;
                                    }
                                }

                                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Information("first import async done.");
                                }

                                if (importRes != null)
                                {
                                    // Reads back the full importjob record, whose Data holds the
                                    // result XML that ImportJobFailed evaluates.
                                    ImportJob retrieveImport = (ImportJob)this.connection.CrmCommunicator.Retrieve("importjob", importJobId, new ColumnSet(true));

                                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    {
                                        dbg.Information("retrieved import state from crm");
                                    }
                                    this.lastImportJob = retrieveImport;
                                }
                                else
                                {
                                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    {
                                        dbg.Information("not able to retrieve import state from crm - response is tiemout");
                                    }
                                    // A null response is turned into a TimeoutException so that
                                    // the catch below handles it like a real timeout and starts
                                    // the retry loop.
                                    throw new TimeoutException("not able to retrieve import state from crm - response is tiemout");
                                }
                            }
                            catch (Exception importException)
                            {
                                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                {
                                    dbg.Error("Import did not finish in time, waiting for the import job", importException);
                                }
                                Exception remainingException = importException;
                                Exception retryException = importException;
                                // Waits up to 15 rounds of 60 seconds, at most 15 minutes, while
                                // the latest error is a tolerated type without the async-job
                                // prefix. Example: the import times out, round 1 Retrieve throws
                                // SqlException, and round 2 succeeds; that clears both exceptions
                                // and the loop ends. If the first error was not tolerated, no
                                // round runs.
                                for (int retries = 0;
                                    (retryException is FaultException<OrganizationServiceFault>
                                    || retryException is System.TimeoutException
                                    || retryException is SqlException)
                                    && !retryException.Message.StartsWith("Could not process an async job")
                                    && retries < 15;
                                    retries++)
                                {
                                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    {
                                        dbg.Information("waiting one minute before retrieving the import job...");
                                    }
                                    Thread.Sleep(60000);
                                    try
                                    {
                                        ImportJob retriedImport = (ImportJob)this.connection.CrmCommunicator.Retrieve("importjob", importJobId, new ColumnSet(true));
                                        this.lastImportJob = retriedImport;
                                        // A Retrieve that returns without throwing clears
                                        // remainingException, so no exception is rethrown after
                                        // the loop, whatever Retrieve returned.
                                        remainingException = null;
                                        if (retriedImport != null)
                                        {
                                            retryException = null;
                                        }
                                    }
                                    catch (Exception retrieveException)
                                    {
                                        remainingException = retrieveException;
                                        retryException = retrieveException;
                                    }
                                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    {
                                        dbg.Information("...retrieving the import job done");
                                    }
                                }
                                if (remainingException != null)
                                {
                                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                                    {
                                        dbg.Information("import job could not be retrieved");
                                    }
                                    // Reached when retries ran out or the error was not tolerated.
                                    // The exception goes to the catch below for one last lookup.
                                    throw remainingException;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            {
                                dbg.Error("Import failed, importJobId corrupted! LAST TRY!", e);
                            }

                            // One last read of the import job. If that also fails, a job is built
                            // in memory whose Data holds the error text, so lastImportJob is never
                            // null after this block.
                            ImportJob retrieveImport = null;
                            try
                            {
                                retrieveImport = (ImportJob)this.connection.CrmCommunicator.Retrieve("importjob", importJobId, new ColumnSet(true));
                            }
                            catch
                            {
                                retrieveImport = new ImportJob();
                                retrieveImport.Data = "ERROR: " + e.Message + " - probably network connection was interrupted during import! ERROR WHILE RETRIEVING jobstate from CRM!";
                            }

                            this.lastImportJob = retrieveImport;

                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                            {
                                if (retrieveImport != null)
                                {
                                    dbg.Error("Retrieved job status: " + retrieveImport.Data);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Sends the exported zip unchanged, because inDoNotRepack is true. The success
                    // case returns an ALVORIAImportJob in Item2.
                    Tuple<bool, ImportJob> importResult = this.ImportAsProtectedAsync(true, addRibbonDiffXmlDepenencies, inOverwriteSln);
                    this.lastImportJob = importResult.Item2;
                }

                // Decides from lastImportJob whether the import counts as successful. Only then is
                // the solution looked up under inNewSolutionName, and a failed lookup still gives
                // null.
                if (ImportJobSuccesfull(this.lastImportJob))
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("Retrieve solutions: " + inNewSolutionName);
                    }

                    var crmsol = MsCrmLiveSolution.RetrieveLatestSolutions(inNewSolutionName, this.connection, false);
                    if (crmsol == null)
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        {
                            dbg.Information("retrieving solutions failed");
                        }
                        retVal = null;
                    }
                    else
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                        {
                            dbg.Information("retrieving solutions done, creating MsCrmLiveSolution");
                        }
                        retVal = new MsCrmLiveSolution(crmsol, this.connection);
                    }
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    if (retVal != null)
                    {
                        sExitValues = " retVal= " + retVal.ToString();
                    }
                    else
                    {
                        sExitValues = " retVal = NULL";
                    }
                }
                return retVal;
            }
            catch (Exception __exception__)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Error(__exception__);
                    for (System.Exception innerException = __exception__.InnerException; innerException != null; innerException = innerException.InnerException) { dbg.InnerError(innerException); }
                    dbg.LastException = __exception__;
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException) { throw; }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    if (retVal != null)
                    {
                        sExitValues = " retVal= ";
                    }
                    else
                    {
                        sExitValues = " retVal = NULL";
                    }
                }
                return null;
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging(sExitValues);
                }
            }
        }

        /// <summary>
        /// Imports the package as managed with a synchronous request. Returns the installed
        /// solution looked up by packageUniqueName, or null when packing fails, the request or the
        /// import-job read throws (which leaves lastImportJob null), or the job reports a failed
        /// result. Workflows are published, and no retry is made.
        /// </summary>
        public MsCrmLiveSolution Import(bool addRibbonDiffXmlDepenencies = true)
        {
            // Set to "1" before packing, so this path sends the package as managed.
            this.solutionXml.IsManaged = "1";
            string packedPath = this.PackSolution(
                Path.Combine(this.packageFolder, Path.GetFileNameWithoutExtension(this.exportedPackage) + ".zip"), addRibbonDiffXmlDepenencies);
            this.ImportedFromPath = packedPath;

            if (packedPath != null)
            {
                FileStream fs = new FileStream(packedPath, FileMode.Open, FileAccess.Read);
                Int32 nFileLen;
                Int32 nBytesRead;
                byte[] bytesCustomizationFile = new byte[fs.Length];
                nFileLen = (Int32)fs.Length;
                nBytesRead = 0;
                while (nFileLen > 0)
                {
                    Int32 nCurBytesRead = fs.Read(bytesCustomizationFile, nBytesRead, nFileLen);
                    if (nCurBytesRead == 0)
                    {
                        break;
                    }
                    nBytesRead += nCurBytesRead;
                    nFileLen -= nCurBytesRead;
                }
                fs.Close();

                ImportSolutionRequest importRequest = new ImportSolutionRequest();
                importRequest.ImportJobId = Guid.NewGuid();
                importRequest.CustomizationFile = bytesCustomizationFile;
                importRequest.PublishWorkflows = true;

                try
                {
                    ImportSolutionResponse importRes = (ImportSolutionResponse)this.connection.CrmCommunicator.Execute(importRequest);
                    // Reads back the importjob with all columns. Its Data result nodes decide
                    // success below.
                    ImportJob retrieveImport = (ImportJob)this.connection.CrmCommunicator.Retrieve("importjob", importRequest.ImportJobId, new ColumnSet(true));
                    this.lastImportJob = retrieveImport;
                }
                catch (System.Exception exc)
                {
                    string debugMsg = exc.Message;
                    // Clearing the job makes ImportJobSuccesfull return false, so any exception
                    // here leads to null.
                    this.lastImportJob = null;
                }
                if (ImportJobSuccesfull(this.lastImportJob))
                {
                    return new MsCrmLiveSolution(
                        MsCrmLiveSolution.RetrieveLatestSolutions(this.packageUniqueName, this.connection, false),
                        this.connection);
                }
            }
            return null;
        }
        /// <summary>
        /// Saves customizations.xml and solution.xml from their in-memory documents into
        /// packageDirectory. solution.xml is adjusted first: a manifest version below 7 becomes
        /// Program.crmExportVersion with matching publish-version attributes, and a RootComponent
        /// may be added when customizations contain CustomConnectors. A missing document is skipped
        /// and still counts as success. False is returned only when an exception occurs.
        /// </summary>
        private bool ModifySolution(bool addRibbonDiffXmlDepenencies)
        {
            Version inCrmVersion = null;
            XmlNode rootComponentsNode = null;
            XmlNode rootComponentsNode2 = null;
            XmlAttribute attribute;
            bool retVal = false;
            try
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Solution modification started");
                }
                if (this.customizationsXml != null && this.customizationsXml.GetXmlDocument() != null)
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("saving " + Path.Combine(this.packageDirectory, "customizations.xml"));
                    }
                    // Language nodes are verified before saving, so the checked document is the
                    // one written to disk.
                    this.customizationsXml.VerifyLanguageNodes();
                    this.customizationsXml.GetXmlDocument().Save(Path.Combine(this.packageDirectory, "customizations.xml"));
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("...ready");
                    }
                    retVal = true;
                }
                else
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("not a customizations.xml");
                    }
                    retVal = true;
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Solution adding dependencies");
                }
                if (this.solutionXml != null && this.solutionXml.GetXmlDocument() != null)
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("saving solution.xml");
                    }
                    // The manifest root element, ImportExportXml, carries the version attribute
                    // that the checks below read and may overwrite.
                    XmlNode manifestNode = XmlHelper.FindNode("ImportExportXml", this.solutionXml.GetXmlDocument().ChildNodes);
                    if (manifestNode != null)
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("found manifestNode");
                        }
                        inCrmVersion = null;
                        try
                        {
                            Version v = new Version(manifestNode.Attributes["version"].Value);
                            inCrmVersion = v;
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                            {
                                ManagedConnection.Instance.DebugMsg("CRM Version: " + inCrmVersion);
                            }
                        }
                        catch (Exception)
                        {
                            //could be CRM2015 version or even greater one
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                            {
                                ManagedConnection.Instance.DebugMsg("version is not System.Version: " + manifestNode.Attributes["version"].Value);
                            }
                            // Fallback for strings Version cannot parse. Only the first character
                            // is used, so "9.1.0.0.1" becomes 9.0. A first character that is not a
                            // digit makes Int32.Parse throw, and the method returns false.
                            Version v = new Version(Int32.Parse(manifestNode.Attributes["version"].Value.Substring(0, 1)), 0);
                            inCrmVersion = v;
                        }
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("versionparsed: " + inCrmVersion);
                        }
                        // Only manifests below major 7 are rewritten. The version attribute and
                        // AppVariabilityPublishVersion then both get Program.crmExportVersion, and
                        // Strings2015TranslationPublishVersion is removed.
                        if (inCrmVersion.Major < 7)
                        {
                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                            {
                                ManagedConnection.Instance.DebugMsg("overwrite crmexport version if < 7");
                            }
                            manifestNode.Attributes["version"].Value = Program.crmExportVersion;

                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                            {
                                ManagedConnection.Instance.DebugMsg("change pubversion");
                            }
                            if (manifestNode.Attributes["Strings2015TranslationPublishVersion"] != null)
                                manifestNode.Attributes.Remove(manifestNode.Attributes["Strings2015TranslationPublishVersion"]);
                            // Attributes are created through the owning document before appending,
                            // because an XmlAttribute from another document cannot be added.
                            if (manifestNode.Attributes["AppVariabilityPublishVersion"] == null)
                            {
                                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                                {
                                    ManagedConnection.Instance.DebugMsg("create publishversion");
                                }
                                attribute = this.solutionXml.GetXmlDocument().CreateAttribute("AppVariabilityPublishVersion");
                                attribute.Value = Program.crmExportVersion;
                                manifestNode.Attributes.Append(attribute);
                            }
                            else
                            {
                                manifestNode.Attributes["AppVariabilityPublishVersion"].Value = Program.crmExportVersion;
                                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                                {
                                    ManagedConnection.Instance.DebugMsg("set pubversion");
                                }

                            }
                        }
                    }
                    //Thats the step that handles the missmatch error, that occures when crm wants to update ribbonsdiffxmlfiles in its version check
                    //the ribbondiffxml has entityname, lsnguagecode and ribbonlocation as primary key
                    //that means if there is no added dependency on the languagenode of a entity/language in ribbon xml,
                    //crm will not update (even partially) the xml on next import...
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("looking for CustomConnectors");
                    }
                    if (XmlHelper.FindNode("CustomConnectors", Customization.GetXmlDocument().ChildNodes) != null)
                    {
                        rootComponentsNode = XmlHelper.FindNode("RootComponents", this.solutionXml.GetXmlDocument().ChildNodes);
                        if (rootComponentsNode != null)
                        {
                            // Searches RootComponents for a RootComponent whose behavior attribute
                            // is "0", passing true as the last argument. Only when none is found
                            // and addRibbonDiffXmlDepenencies is set is a new one added.
                            rootComponentsNode2 = XmlHelper.FindNodeByNameAndAttribute("behavior", "0", "RootComponent", rootComponentsNode.ChildNodes, true);
                            if (rootComponentsNode2 == null)
                            {
                                if (addRibbonDiffXmlDepenencies)
                                {
                                    // The new element gets a fixed schemaName, behavior "0" and
                                    // type "1". It is created from the solution document because
                                    // AppendChild requires nodes owned by the same document.
                                    rootComponentsNode2 = this.solutionXml.GetXmlDocument().CreateElement("RootComponent");
                                    attribute = this.solutionXml.GetXmlDocument().CreateAttribute("schemaName");
                                    attribute.Value = "zzzStoryLineSolution";
                                    rootComponentsNode2.Attributes.Append(attribute);
                                    attribute = this.solutionXml.GetXmlDocument().CreateAttribute("behavior");
                                    attribute.Value = "0";
                                    rootComponentsNode2.Attributes.Append(attribute);
                                    attribute = this.solutionXml.GetXmlDocument().CreateAttribute("type");
                                    attribute.Value = "1";
                                    rootComponentsNode2.Attributes.Append(attribute);
                                    rootComponentsNode.AppendChild(rootComponentsNode2);
                                }
                            }
                        }
                    }

                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("saving " + Path.Combine(this.packageDirectory, "customizations.xml"));
                    }
                    // solution.xml is saved after both adjustments, so the pack step zips the
                    // changed manifest and root components.
                    this.solutionXml.GetXmlDocument().Save(Path.Combine(this.packageDirectory, "solution.xml"));
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("...ready");
                    }
                    retVal = true;
                }
                else
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("weird: not yet loaded builded metadata - will modify later");
                    }
                    retVal = true;
                }
                return retVal;
            }
            catch (Exception exc)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Exception while modifying solution: " + exc.Message);
                }
            }
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("ERROR while modifying solution!");
            }
            return false;
        }
        /// <summary>
        /// Convenience overload. A null unique name makes the loader use the zip's file name.
        /// </summary>
        public static MsCrmExportedSolution LoadExportedSolutionFromZip(string inPath, ManagedConnection inConnection)
        {
            return MsCrmExportedSolution.LoadExportedSolutionFromZip(inPath, null, inConnection);
        }

        /// <summary>
        /// Lets SolutionVersionMapping.PostProcessSolutionPath redirect the path and supply version
        /// minimums, checks that the resulting file exists, and then builds the instance. Returns
        /// null for a blank path or a missing file. Because the constructor swallows its own
        /// errors, a non-null result may still lack parsed XML.
        /// </summary>
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("LoadExportedSolutionFromZip(string inPath, string uniqueName, ManagedConnection inConnection)")]
        public static MsCrmExportedSolution LoadExportedSolutionFromZip(string inPath, string uniqueName, ManagedConnection inConnection)
        {
            ALVORIA.CrmDataProvider.PerfectCoding.IDebugger dbg = null;
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                dbg = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("LoadExportedSolutionFromZip(string inPath, string uniqueName, ManagedConnection inConnection)", null);
            }
            MsCrmExportedSolution retVal;
            string sExitValues = string.Empty;

            retVal = null;
            try
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information("Checking package file:" + inPath);
                }
                if (string.IsNullOrWhiteSpace(inPath))
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("Invalid file to import");
                    }
                    return null;
                }

                // Item1 is the path to load, which may differ from inPath. Item2 and Item3 are the
                // major and minor minimums stored on the new instance.
                var parts = ALVORIA.CrmDataProvider.InstallFramework.SolutionVersionMapping.PostProcessSolutionPath(inConnection, inPath);

                inPath = parts.Item1;

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information("Changed location:" + inPath);
                }


                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information("packageFile exists:" + inPath);
                }

                // The existence check runs on the post-processed path, so a redirect to a missing
                // file returns null.
                if (!System.IO.File.Exists(inPath))
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Information("packageFile not found");
                    }
                    return null;
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information("Package exists, now call  new MsCrmExportedSolution(inPath, inConnection);");
                }

                // Default name example: "C:\pkg\Sol_managed.zip" gives "Sol_managed". Import later
                // uses it to find the installed solution.
                if (uniqueName == null)
                {
                    uniqueName = Path.GetFileNameWithoutExtension(inPath);
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information("uniqueName of package to load: inPath " + uniqueName);
                }

                MsCrmExportedSolution retVal2 = new MsCrmExportedSolution(inPath, uniqueName, inConnection);
                retVal2.IncrementMajorMinimum = parts.Item2;
                retVal2.IncrementMinorMinimum = parts.Item3;

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information("retVal2.IncrementMajorMinimum = parts.Item2: " + retVal2.IncrementMajorMinimum);
                    dbg.Information("retVal2.IncrementMinorMinimum = parts.Item3: " + retVal2.IncrementMinorMinimum);
                }

                retVal = retVal2;
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    if (retVal != null)
                    {
                        sExitValues = " retVal= " + retVal.ToString();
                    }
                    else
                    {
                        sExitValues = " retVal = NULL";
                    }
                }
                return retVal;
            }
            catch (Exception __exception__)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Error(__exception__);
                    for (System.Exception innerException = __exception__.InnerException; innerException != null; innerException = innerException.InnerException) { dbg.InnerError(innerException); }
                    dbg.LastException = __exception__;
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException) { throw; }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    if (retVal != null)
                    {
                        sExitValues = " retVal= ";
                    }
                    else
                    {
                        sExitValues = " retVal = NULL";
                    }
                }
                return null;
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging(sExitValues);
                }
            }
        }

        /// <summary>
        /// Plain negation of ImportJobFailed, so a null job counts as unsuccessful.
        /// </summary>
        public static bool ImportJobSuccesfull(ImportJob inImportDetails)
        {
            return !MsCrmExportedSolution.ImportJobFailed(inImportDetails);
        }
        /// <summary>
        /// Treats a null job as failed. Otherwise it parses Data as XML and reports failure as soon
        /// as any node returned by XmlHelper.FindNodes for "result" has a result attribute other
        /// than success or warning, compared case-insensitively. For example, result="Warning"
        /// passes while result="failure" fails. With no such nodes the job counts as successful.
        /// Data that is not XML makes LoadXml throw to the caller.
        /// </summary>
        public static bool ImportJobFailed(ImportJob inImportDetails)
        {
            string node;
            if (inImportDetails == null)
            {
                return true;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(inImportDetails.Data);
            foreach (XmlNode importExportXmlNode in XmlHelper.FindNodes("result", doc.ChildNodes, true))
            {
                node = importExportXmlNode.Attributes["result"].Value;
                if (node.ToLower() != "success" && node.ToLower() != "warning")
                {
                    return true;
                }
            }
            return false;
        }
    }
}
