/*
 * Records and reads version data for an installed product, and runs the backup step of an install.
 * CreateVersionInformation reads the client DLL's version without executing it and stores it in a
 * SettingsEntity. It then stores the versions of two solutions from the connected organization in
 * the same SettingsEntity. RetrieveServerVersionInformation finds the server DLL through the
 * registry and returns its version. StartBackup wires up handlers, raises the backup events in a
 * fixed order, marks the product as installed in the registry and always wires down again. Two
 * static readers take a flag and a parallelism count from the server registry key and cache them
 * after the first call.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Win32;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.Crm5.Solutions;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;
using System.ServiceModel;
using System.ServiceModel.Description;
using CrmDataProvider.CRMWebService;

namespace ALVORIA.CrmDataProvider.InstallFramework
{
    public partial class InstallManager : IOrganizationBrowser
    {
        #region version information
        /// <summary>
        /// Writes up to three entries into se: the client assembly version, the connector solution
        /// version and the product's Tilan solution version. The assembly part and each solution
        /// lookup are guarded on their own, so a failure in one still lets the later ones run. The
        /// outer catch only logs and does not rethrow, so callers never see an exception from here.
        /// </summary>
        [MethodName("CreateVersionInformation")]
        public static void CreateVersionInformation(SettingsEntity se, DefaultInstallContainer inInstallInfo, ManagedConnection inConnection)
        {
            // dbg stays null when debugging is off, so every log call below is guarded by a null
            // check.
            IDebugger dbg = null;
            if (Debugger.DebuggingIsActive)
            {
                dbg = Debugger.UserDebugger.StartMemberDebugging("CreateVersionInformation", null);
            }
            try
            {
                Assembly ass = null;
                // The DLL path comes from the product and install location in inInstallInfo. When
                // the file is absent, ass stays null and only the not-found branch runs.
                string fileName = getDllPathForSetAssembly(inInstallInfo.InstallProduct, inInstallInfo.InstallLocation);
                if (File.Exists(fileName))
                {
                    // A reflection-only load reads the assembly's metadata and version without
                    // running any of its code.
                    ass = Assembly.ReflectionOnlyLoadFrom(fileName);
                }

                if (ass != null)
                {
                    string
                        assemblyVersion =
                            ass.GetName().Version.Major + SettingsEntity.csFirstLevelSeperator + ass.GetName().Version.Minor;
                    if (dbg != null)
                    {
                        dbg.Information("    Create ClientAssemblyVersion=" + assemblyVersion);
                    }
                    se.SetValue(nameof(enmClientVersionInformation.ClientAssemblyVersion), assemblyVersion);
                    if (dbg != null)
                    {
                        dbg.Information("Try Write additional encoded registry information");
                    }
                    try
                    {
                        se.SetSecureValue(
                            nameof(enmSecureClientVersionInformation.ClientAssemblyFullVersion),
                            ass.GetName().Version.ToString(),
                            true);
                    }
                    catch { }
                }
                else
                {
                    if (dbg != null)
                    {
                        dbg.Information("Die entsprechende Assembly wurde nicht gefunden.    ==>" + fileName);
                    }
                }

                try
                {
                    // Looks up the latest solution by the connector's unique name through
                    // inConnection. A null result only writes a log line, and no
                    // ServerAssemblyVersion is set.
                    Solution crmTToolSolution =
                        MsCrmLiveSolution.RetrieveLatestSolutions(CrmSettings.s_sMsCrmConnectorSolutionUniqueName, inConnection, false);
                    if (crmTToolSolution != null)
                    {
                        string crmVersion = crmTToolSolution.Version;
                        if (dbg != null)
                        {
                            dbg.Information("    Create ServerAssemblyVersion=" + crmVersion);
                        }

                        // Stores the solution's version string exactly as the organization reports
                        // it, without cutting it to major and minor.
                        se.SetValue(nameof(enmClientVersionInformation.ServerAssemblyVersion), crmVersion);
                        if (dbg != null)
                        {
                            dbg.Information("Try Write additional encoded registry information");
                        }
                    }
                    else
                    {
                        if (dbg != null)
                        {
                            dbg.Information("Die entprechende Solution wurde nicht gefunden.    ==>organisation " + inConnection.InitParameters.OrganisationName);
                        }
                    }
                }
                catch { }

                try
                {
                    // The Tilan solution name is built from the product enum's name plus a
                    // configured suffix. A product named X is looked up as X followed by that
                    // suffix.
                    eProduct eP = inInstallInfo.InstallProduct;
                    Solution crmTilanSolution =
                        MsCrmLiveSolution.RetrieveLatestSolutions(
                            eP.ToString() + CrmSettings.s_sMsCrmTilanSolutionUniqueName,
                            inConnection, false);
                    if (crmTilanSolution != null)
                    {
                        string crmVersion = crmTilanSolution.Version;
                        if (dbg != null)
                        {
                            dbg.Information("    Create TilanAssemblyVersion=" + crmVersion);
                        }

                        se.SetValue(nameof(enmClientVersionInformation.TilanAssemblyVersion), crmVersion);
                        if (dbg != null)
                        {
                            dbg.Information("Try Write additional encoded registry information");
                        }
                    }
                    else
                    {
                        if (dbg != null)
                        {
                            dbg.Information("Die entsprechende TilanSolution wurde nicht gefunden. Produkt " + eP.ToString() + "    ==>organisation " + inConnection.InitParameters.OrganisationName);
                        }

                        // Fallback lookup under the product name followed by the literal "Tilan".
                        // It runs only when the configured name found nothing. Whichever lookup
                        // succeeds writes the same TilanAssemblyVersion key.
                        crmTilanSolution =
                            MsCrmLiveSolution.RetrieveLatestSolutions(
                                eP.ToString() + "Tilan",
                                inConnection, false);
                        if (crmTilanSolution != null)
                        {
                            string crmVersion = crmTilanSolution.Version;
                            if (dbg != null)
                            {
                                dbg.Information("    Create TilanAssemblyVersion=" + crmVersion);
                            }

                            se.SetValue(nameof(enmClientVersionInformation.TilanAssemblyVersion), crmVersion);
                            if (dbg != null)
                            {
                                dbg.Information("Try Write additional encoded registry information");
                            }
                        }
                        else if (dbg != null)
                        {
                            dbg.Information("Die entsprechende TilanSolution wurde nicht gefunden. Produkt " + eP.ToString() + "    ==>alternative Solution, organisation " + inConnection.InitParameters.OrganisationName);
                        }
                    }
                }
                catch { }

                // Logs the success marker only when the whole method reached its end without an
                // exception.
                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information(SettingsEntity.s_sHeroicEnd);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and walks the InnerException chain to its end, then stores
                // the outer exception as the debugger's last one.
                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Error(ex);
                    Exception inner = ex.InnerException;
                    while (inner != null)
                    {
                        dbg.InnerError(inner);
                        inner = inner.InnerException;
                    }
                    dbg.LastException = ex;
                }
                if (!Debugger.ThrowOnException && Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information(SettingsEntity.s_sFinalBattleDefeat);
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging();
                }
            }
        }
        /// <summary>
        /// Returns the version of the product's server DLL, or null when the file is missing or any
        /// step throws. The debug name given here differs from the C# method name.
        /// </summary>
        [MethodName("RetrieveVersionInformation")]
        public static Version RetrieveServerVersionInformation(eProduct inProduct)
        {
            IDebugger dbg = null;
            if (Debugger.DebuggingIsActive)
            {
                dbg = Debugger.UserDebugger.StartMemberDebugging("RetrieveVersionInformation", null);
            }
            try
            {
                // The server install path is read from the registry for inProduct, and the DLL
                // path is derived from it.
                string installationPath = DPRegistryController.ApplicationInstallationPathVolatile(inProduct, eProductType.server);
                Assembly ass = null;
                string fileName = getDllPathForSetAssembly(inProduct, installationPath);
                // The path is compared after lowercasing, so a difference only in letter case
                // still counts as a match. When the target is the running assembly or the entry
                // assembly, its version is read directly and the file is not loaded a second time.
                if (Assembly.GetExecutingAssembly().Location.ToLower() == fileName.ToLower())
                {
                    return Assembly.GetExecutingAssembly().GetName().Version;
                }
                Assembly entryAssembly = Assembly.GetEntryAssembly();
                if (entryAssembly != null && entryAssembly.Location.ToLower() == fileName.ToLower())
                {
                    return entryAssembly.GetName().Version;
                }
                // Only a file that exists is reflection-only loaded. Otherwise the method falls
                // through to return null.
                if (File.Exists(fileName))
                {
                    ass = Assembly.ReflectionOnlyLoadFrom(fileName);
                    if (ass != null)
                    {
                        return ass.GetName().Version;
                    }
                }
                else
                {
                    dbg.Information("Die entsprechende Assembly wurde nicht gefunden.    ==>" + fileName);
                }
                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information(SettingsEntity.s_sHeroicEnd);
                }
                return null;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Error(ex);
                    Exception inner = ex.InnerException;
                    while (inner != null)
                    {
                        dbg.InnerError(inner);
                        inner = inner.InnerException;
                    }
                    dbg.LastException = ex;
                }
                if (!Debugger.ThrowOnException && Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Information(SettingsEntity.s_sFinalBattleDefeat);
                }
                // Any exception while resolving or loading the DLL ends in a null result instead
                // of a throw.
                return null;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.StopMemberDebugging();
                }
            }
        }
        #endregion version information

        #region private sub methods

        /// <summary>
        /// Runs the backup phase of an install and returns a code. The RunSilent path returns 0, a
        /// refused custom action returns installSuccess, and otherwise the code is the one set in
        /// the backup container. Wiring is torn down in finally on every exit, including
        /// exceptions, which this method does not catch at its outer level.
        /// </summary>
        private int StartBackup(IBackupHandler inInstallInformationProvider)
        {
            DefaultBackupContainer backupContainer;
            bool writeDebugFile;
            string registryRoot;
            try
            {
                // Handlers for the backup events must be attached before any of the On... events
                // below are invoked. WireDown_ForBackup in finally undoes this.
                WireUp_ForBackup(inInstallInformationProvider);
                writeDebugFile = true;
                if (!Debugger.DebuggingIsActive)
                {
                    // Debugging is switched on for the whole backup if it was off, so the debug
                    // output below is always produced.
                    Debugger.DebuggingIsActive = true;
                }

                // The subscriber supplies the product and product type that drive every registry
                // and connection lookup after this point.
                backupContainer = OnApplicationBackupStart.Invoke();
                // In silent mode the product is only marked as installed, and the method returns
                // before opening any CRM connection. OpenSubKey returns null for a missing key, so
                // a missing application key throws out of the method here.
                if (RunSilent)
                {
                    DPRegistryController.Product = backupContainer.InstallProduct;
                    DPRegistryController.ProductType = backupContainer.InstallProductType;
                    registryRoot = DPRegistryController.ApplicationRegistryRoot;
                    ((IDebugger)Debugger.StaticDebugger).Information("Schreibe Die neue Version in: " + registryRoot);
                    Registry.LocalMachine.OpenSubKey(registryRoot, true).SetValue(SettingsEntity.s_sIsInstalledKey, SettingsEntity.s_sIsInstalledTrue);
                    ((IDebugger)Debugger.StaticDebugger).Information("Die Registry für den Installpfad wurde erfolgreich geschrieben.");
                    return 0;
                }
                var crmConnection = ManagedConnection.GetManagedConnection(backupContainer.InstallProduct, backupContainer.InstallProductType);

                if (writeDebugFile)
                {
                    Debugger.UserDebugger.DebugFileName = "DataProviderProfesionalTitanWizard.txt";
                }
                try
                {
                    // The CRM version check and the application registry setup run only for the
                    // server product type.
                    if (backupContainer.InstallProductType == eProductType.server)
                    {
                        DynamicsV9Verification(crmConnection, RunSilent);
                        SetApplicationRegistry(DPRegistryController.ApplicationRegistryRoot, null, crmConnection.InitParameters.ActiveProfile);
                    }
                }
                catch (InvalidOperationException)
                {
                    // An InvalidOperationException aborts the backup. Any other failure is only
                    // logged, and the install goes on without a verified connection.
                    throw;
                }
                catch (Exception ex)
                {
                    try
                    {
                        // The null-conditional chain keeps the log line buildable even when the
                        // connection or its parameters are null. The inner try makes sure a
                        // logging failure cannot escape the handler.
                        ManagedConnection.Instance.DebugMsg("Das Installationsprogramm bekam keine Testverbindung zur Datenbank: " + crmConnection?.InitParameters?.OrganisationName + " die beim Weiterinstallieren nach eventuell Stoerenden Begleitprozessen schauen sollte." + Environment.NewLine + "    inInstallInformationProvider.BackupInfo ist moeglicherweise unvollstaendig!");
                        ManagedConnection.Instance.DebugMsg("Exception:" + ex.Message);
                        if (ex.InnerException != null)
                        {
                            ManagedConnection.Instance.DebugMsg("Exception:" + ex.InnerException.Message);
                        }
                    }
                    catch { }
                }
                ManagedConnection.Instance.DebugMsg("Open hard coded application registry ...");
                var applicationRegistryRoot = DPRegistryController.ApplicationRegistryRoot;
                ManagedConnection.Instance.DebugMsg("Application registry path " + applicationRegistryRoot);
                // Marks the product as installed in the registry for both server and client types,
                // after the optional verification.
                Registry.LocalMachine.OpenSubKey(applicationRegistryRoot, true).SetValue(SettingsEntity.s_sIsInstalledKey, SettingsEntity.s_sIsInstalledTrue);
                ManagedConnection.Instance.DebugMsg("Application registry opened and wrote in.");


                try
                {
                    // The VOID file in the install folder is copied to a file with the "_old"
                    // suffix. When no VOID file exists, nothing is copied.
                    var voidFile =
                        Path.Combine(DPRegistryController.ApplicationInstallationPath, "VOID");

                    ManagedConnection.Instance.DebugMsg("Reference path was: " + voidFile);

                    // the old VOID file is kept as a copy
                    if (File.Exists(voidFile))
                    {
                        ManagedConnection.Instance.DebugMsg("Delete VOID file to void old installation");

                        var oldVoidFile = voidFile + "_old";
                        ManagedConnection.Instance.DebugMsg("Fix the file attributes of the old VOID file");
                        // File.Copy with overwrite fails on a read-only target, so the ReadOnly
                        // flag of an existing "_old" copy is cleared first.
                        if (File.Exists(oldVoidFile))
                        {
                            var attributes = File.GetAttributes(oldVoidFile);
                            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                attributes = attributes & ~FileAttributes.ReadOnly;
                                ManagedConnection.Instance.DebugMsg("File attribute ReadOnly now removed");
                                File.SetAttributes(oldVoidFile, attributes);
                            }
                        }

                        ManagedConnection.Instance.DebugMsg("Write copied VOID file");
                        // The VOID file is copied, not moved, so it stays in place next to its
                        // "_old" copy.
                        File.Copy(voidFile, oldVoidFile, true);
                        ManagedConnection.Instance.DebugMsg("Written new file as a copy: " + voidFile + "_old");
                    }
                    else
                    {
                        ManagedConnection.Instance.DebugMsg("No VOID file exists.");
                    }
                }
                catch
                {
                }

                // When the subscriber declines the custom backup action, the method returns
                // installSuccess. The organization browser and OnBackupFinished are then skipped.
                if (!OnContinueCustomBackupActionRequest.Invoke())
                {
                    ManagedConnection.Instance.DebugMsg("Jump over th Organization Browser Workaround  issue #61 and #66 with return...");
                    return installSuccess;
                }

                // The request event is raised again here, so a subscriber is asked twice on this
                // path.
                if (OnContinueCustomBackupActionRequest.Invoke())
                {
                    ManagedConnection.Instance.DebugMsg("Start organization browser.");
                    // inInstallInformationProvider is cast to IOrganizationBrowser, so a provider
                    // that does not implement it throws InvalidCastException here.
                    OrganizationBrowser.Instance.Start((IOrganizationBrowser)inInstallInformationProvider, crmConnection);
                }
                ManagedConnection.Instance.DebugMsg("Start the reference path class method.");
                OnBackupFinished.Invoke();
                return backupContainer.ReturnCode;
            }
            finally
            {
                WireDown_ForBackup(inInstallInformationProvider);
            }
        }
        #endregion private sub methods

        #region static properties
        /// <summary>
        /// The result is cached on the first call, and every later call returns it whatever product
        /// is passed. It becomes true only when the server switch parses as true and the API value
        /// is non-blank.
        /// </summary>
        public static bool IsBelmeTixAzureServer(eProduct inProduct)
        {
            if (!cachedCheckResult.HasValue)
            {
                try
                {
                    // Set to false before the registry is read, so a missing key or any exception
                    // leaves the cached answer false instead of unset.
                    cachedCheckResult = false;
                    ManagedConnection.Instance.DebugMsg("Read azure server switch ...");
                    RegistryKey applicationKey =
                        Registry.LocalMachine.OpenSubKey(
                            DPRegistryController.ApplicationRegistryRootByProduct(inProduct, eProductType.server),
                            false);
                    bool isAzureServer;
                    // A missing switch value defaults to "False". A value that does not parse also
                    // leaves the result false.
                    if (
                        Boolean.TryParse(
                            applicationKey.GetValue(CrmSettings.s_sBelmeTixServerRegValue, false.ToString()).ToString(),
                            out isAzureServer))
                    {
                        if (isAzureServer)
                        {
                            // The API entry is read through RegistryHelper's encoded-string
                            // reader. For example, a switch of "True" together with a non-blank
                            // API value gives true.
                            cachedCheckResult =
                                !string.IsNullOrWhiteSpace(
                                    RegistryHelper.ReadOptionalEncodedRegString(
                                        applicationKey,
                                        CrmSettings.s_sBelmeTixServerApiRegValue,
                                        null));
                            ManagedConnection.Instance.DebugMsg("    azure server switch is enabled with " + cachedCheckResult);
                        }
                    }
                }
                catch
                { }
            }
            return (bool)cachedCheckResult;
        }

        /// <summary>
        /// Reads the parallelism count from the server registry key and caches it after the first
        /// call, so later calls ignore inProduct. The default is 8 when the value is missing, does
        /// not parse, or the read throws.
        /// </summary>
        public static int MaxDegreesOfParallelism(eProduct inProduct)
        {
            if (!cachedCheckValue.HasValue)
            {
                try
                {
                    // Seeded with 8 before the registry is touched, so an exception from a missing
                    // key still leaves a usable value.
                    cachedCheckValue = 8;
                    ManagedConnection.Instance.DebugMsg("Read degrees of parallelism ...");
                    RegistryKey applicationKey =
                        Registry.LocalMachine.OpenSubKey(
                            DPRegistryController.ApplicationRegistryRootByProduct(inProduct, eProductType.server),
                            false);
                    int degreesOfParallelism;
                    // A stored "4" yields 4, and a non-numeric value such as "abc" yields 8. Zero
                    // and negative numbers pass through as parsed, since no range check is
                    // applied.
                    if (
                        int.TryParse(
                            applicationKey.GetValue(CrmSettings.s_sBelmeTixMaxDegreeOfParallelismValue, "8").ToString(),
                            out degreesOfParallelism))
                    {
                        cachedCheckValue = degreesOfParallelism;
                    }
                    else
                    {
                        cachedCheckValue = 8;
                    }
                }
                catch
                { }
            }
            return (int)cachedCheckValue;
        }
        #endregion static properties
    }
}
