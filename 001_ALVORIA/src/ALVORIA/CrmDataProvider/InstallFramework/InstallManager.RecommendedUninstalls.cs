/*
 * Scans the machine's Uninstall registry hives (native, then Wow6432Node) into a dictionary of
 * installed programs keyed by lower-cased display name, and matches that dictionary against the
 * recommended uninstalls of an install container. ProcessRecommendedUninstalls keeps matches whose
 * recorded major/minor versions equal the installed ones and stores them, serialized, in a
 * registry value under the application root. DetectRecommendedUninstalls keeps matches whose
 * installed version is not newer than the detect version and returns them instead. CreateWebSite
 * walks the IIS site requests and reuses or creates a product default page, asking the Instance
 * callbacks whether to go on, which port to use and how to handle failures.
 * getDllPathForSetAssembly joins a data provider folder with a product's relative assembly
 * location.
 */
using Microsoft.Win32;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Exceptions;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

// Purpose: Handles installation of CRM Data Providers

namespace ALVORIA.CrmDataProvider.InstallFramework {
    public partial class InstallManager : IOrganizationBrowser {
        /// <summary>
        /// Collects installed programs that match the recommended uninstalls by name and by exact
        /// version, copies each recommendation's message and warning onto the matching program, and
        /// writes all matches to the "DetectedSystemPrograms" value under
        /// DPRegistryController.ApplicationRegistryRoot. It returns nothing and reports no failure.
        /// Callers only see the result by reading that registry value back. With no match, no value
        /// is written.
        /// </summary>
        public void ProcessRecommendedUninstalls(InfoContainer.DefaultInstallContainer installationInfo,
            IDebugger debug)
        {
            // Any exception thrown anywhere below ends the method quietly, so a failure during the
            // scan means no registry value is written.
            try {
                // A null recommendation list skips all registry work. An empty list still scans
                // both hives, finds no match and writes nothing.
                if (installationInfo.RecommendedUninstalls != null) {
                    if (Debugger.DebuggingIsActive && debug != null) {
                        debug.Information("Reading installed programs..");
                    }
                    // Key is the lower-cased DisplayName, so names that differ only in case share
                    // one entry. The first key seen for a name is kept and later ones are ignored.
                    var allSystemPrograms = new Dictionary<string, UninstallInfo>();
                    // Holds references to the dictionary's UninstallInfo objects, not copies, so
                    // message and warning values set through the dictionary also show up here.
                    var detectedSystemProgramInfo = new List<UninstallInfo>();
                    // Opened read-only; OpenSubKey yields null when the hive does not exist, which
                    // the check below turns into "no programs from this hive".
                    RegistryKey localMachine = Registry.LocalMachine.OpenSubKey(
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall", false);
                    if (Debugger.DebuggingIsActive) {
                        if (debug != null) {
                            debug.Information("Reading machine 32b hive..");
                        }
                    }
                    if (localMachine != null) {
                        // Subkey names are product codes or arbitrary identifiers; the program's
                        // identity comes from the DisplayName value read inside the key.
                        string[] subKeyNames = localMachine.GetSubKeyNames();
                        for (int i = 0; (i < subKeyNames.Length); i++) {
                            string s_subKey = subKeyNames[i];
                            if (Debugger.DebuggingIsActive && debug != null) {
                                debug.Information("Reading key.." + s_subKey);
                            }
                            // Each entry is reopened by its full path from HKLM rather than
                            // through localMachine, and that same full path is stored as
                            // UninstallRegistry.
                            RegistryKey registryDetails = Registry.LocalMachine.OpenSubKey(
                                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + s_subKey, false);
                            // Keys whose SystemComponent value reads as "1" are skipped. A key
                            // without that value defaults to an empty string and is collected.
                            if (registryDetails.GetValue("SystemComponent", string.Empty)
                                .ToString().ToLower() != "1".ToLower()) {
                                if (Debugger.DebuggingIsActive && debug != null) {
                                    debug.Information("Key not system component, valid..");
                                }
                                // Missing DisplayName becomes an empty string, so all unnamed
                                // entries collapse onto the single "" key and only the first of
                                // them is stored.
                                string displayName = registryDetails.GetValue("DisplayName", string.Empty)
                                    .ToString().ToLower();
                                if (Debugger.DebuggingIsActive && debug != null) {
                                    debug.Information("Product name:" + displayName);
                                }
                                if (!allSystemPrograms.ContainsKey(displayName)) {
                                    // VersionMajor and VersionMinor default to 0 when the values
                                    // are absent. ProductName keeps the original casing, while the
                                    // dictionary key is lower-cased.
                                    allSystemPrograms.Add(displayName, new UninstallInfo() {
                                        ProductName =
                                        registryDetails.GetValue("DisplayName", string.Empty)
                                        .ToString(),
                                        UninstallString =
                                        registryDetails.GetValue("UninstallString", string.Empty)
                                        .ToString(),
                                        Version =
                                        registryDetails.GetValue("DisplayVersion", string.Empty)
                                        .ToString(),
                                        VersionMajor =
                                        (int)registryDetails.GetValue("VersionMajor", 0),
                                        VersionMinor =
                                        (int)registryDetails.GetValue("VersionMinor", 0),
                                        UninstallRegistry =
                                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + s_subKey
                                    });
                                }
                            }
                        }
                    }
                    /* ---Wow64 programs--- */
                    RegistryKey localMachineWow64 = Registry.LocalMachine.OpenSubKey(
                        "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall", false);
                    if (Debugger.DebuggingIsActive) {
                        if (debug != null) {
                            debug.Information("Reading machine 64b hive..");
                        }
                    }
                    // The Wow6432Node hive is read second, so when both hives list the same
                    // display name, the entry from the native hive is the one kept.
                    if (localMachineWow64 != null) {
                        string[] subKeyNames = localMachineWow64.GetSubKeyNames();
                        for (int i = 0; (i < subKeyNames.Length); i++) {
                            string s_subKey = subKeyNames[i];
                            if (Debugger.DebuggingIsActive && debug != null) {
                                debug.Information("Reading key.." + s_subKey);
                            }
                            RegistryKey registryDetails = Registry.LocalMachine.OpenSubKey(
                                "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + s_subKey, false);
                            // Same SystemComponent filter as the native hive: only a value reading
                            // "1" excludes the entry.
                            if (registryDetails.GetValue("SystemComponent", string.Empty)
                                .ToString().ToLower() != "1".ToLower()) {
                                if (Debugger.DebuggingIsActive && debug != null) {
                                    debug.Information("Key not system component, valid..");
                                }
                                string displayName = registryDetails.GetValue("DisplayName", string.Empty)
                                    .ToString().ToLower();
                                if (Debugger.DebuggingIsActive && debug != null) {
                                    debug.Information("Product name:" + displayName);
                                }
                                // Names already taken from the native hive, or earlier in this
                                // hive, are not replaced.
                                if (!allSystemPrograms.ContainsKey(displayName)) {
                                    allSystemPrograms.Add(displayName, new UninstallInfo() {
                                        ProductName =
                                        registryDetails.GetValue("DisplayName", string.Empty)
                                        .ToString(),
                                        UninstallString =
                                        registryDetails.GetValue("UninstallString", string.Empty)
                                        .ToString(),
                                        Version =
                                        registryDetails.GetValue("DisplayVersion", string.Empty)
                                        .ToString(),
                                        VersionMajor =
                                        (int)registryDetails.GetValue("VersionMajor", 0),
                                        VersionMinor =
                                        (int)registryDetails.GetValue("VersionMinor", 0),
                                        UninstallRegistry =
                                        "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + s_subKey
                                    });
                                }
                            }
                        }
                    }
                    if (Debugger.DebuggingIsActive && debug != null) {
                        debug.Information("Checking recommended uninstalls against registry..");
                    }
                    // Each recommendation is looked up by its lower-cased DisplayName, so matching
                    // is case-insensitive but needs the whole name to be equal. Substrings do not
                    // match.
                    foreach (InfoContainer.RecommendedUninstallContainer recommendedUninstall in
                        installationInfo.RecommendedUninstalls) {
                        // A recommended DisplayName of null would throw here and end the method
                        // through the outer catch.
                        if (allSystemPrograms.ContainsKey(recommendedUninstall.DisplayName.ToLower())) {
                            // When a major version is given it must equal the installed one
                            // exactly. For example, recommended 5 with installed 6 or 4 skips the
                            // entry.
                            if (recommendedUninstall.VersionMajor != null) {
                                if (recommendedUninstall.VersionMajor != allSystemPrograms
                                    [recommendedUninstall.DisplayName.ToLower()].VersionMajor) {
                                    // Continue if we have a major version to work with
                                    // and major version isn't the same as detected.
                                    continue;
                                }
                            }
                            // The minor version is checked the same way and independently of the
                            // major. When both are null, a name match alone is enough.
                            if (recommendedUninstall.VersionMinor != null) {
                                if (recommendedUninstall.VersionMinor != allSystemPrograms
                                    [recommendedUninstall.DisplayName.ToLower()].VersionMinor) {
                                    // Continue if we have a minor version to work with
                                    // and minor version isn't the same as detected.
                                    continue;
                                }
                            }
                            if (Debugger.DebuggingIsActive && debug != null) {
                                debug.Information("Found matching system program: " 
                                    + recommendedUninstall);
                            }
                            // The message and warning are set on the shared UninstallInfo. If two
                            // recommendations match the same program, the last one's texts win and
                            // the object is added to the list twice.
                            allSystemPrograms[recommendedUninstall.DisplayName.ToLower()]
                                .UninstallMessage = recommendedUninstall.UninstallMessage;
                            allSystemPrograms[recommendedUninstall.DisplayName.ToLower()]
                                .UninstallWarning = recommendedUninstall.UninstallWarning;
                            detectedSystemProgramInfo
                                .Add(allSystemPrograms[recommendedUninstall.DisplayName.ToLower()]);
                        }
                    }
                    // With no matches the registry is left untouched, so any value written by an
                    // earlier run stays as it was.
                    if (detectedSystemProgramInfo.Count > 0) {
                        if (Debugger.DebuggingIsActive && debug != null) {
                            debug.Information("Preparing to update registry with info..");
                        }
                        // Starting from null, string concatenation treats null as empty, so every
                        // entry is prefixed with a comma. Two matches A and B give ",A,B" where A
                        // and B are their Serialize() output.
                        string serializedBody = null;
                        foreach (UninstallInfo detectedSystemProgram in detectedSystemProgramInfo) {
                            serializedBody += "," + detectedSystemProgram.Serialize();
                        }
                        if (Debugger.DebuggingIsActive && debug != null) {
                            debug.Information("Registry value:" + serializedBody);
                        }
                        // CreateSubKey opens the key or creates it, for writing, under HKLM. If it
                        // returns null, the write is skipped.
                        RegistryKey localMachineCrm = Registry.LocalMachine.CreateSubKey(
                            DPRegistryController.ApplicationRegistryRoot);
                        if (localMachineCrm != null) {
                            if (Debugger.DebuggingIsActive && debug != null) {
                                debug.Information("Successfully opened registry:" +
                                    DPRegistryController.ApplicationRegistryRoot);
                            }
                            try {
                                // A failed write is swallowed separately, so the "Finished" log
                                // line below is still reached.
                                localMachineCrm.SetValue("DetectedSystemPrograms", serializedBody);
                            }
                            catch {
                                /* Nop */
                            }
                        }
                        if (Debugger.DebuggingIsActive && debug != null) {
                            debug.Information("Finished updating registry..");
                        }
                    }
                }
            }
            catch {
                /* Nop */
            }
        }

        /// <summary>
        /// Static counterpart of ProcessRecommendedUninstalls that returns the matching programs
        /// instead of writing them to the registry. Its version rule also differs: a recommendation
        /// matches unless the installed version is newer than its
        /// VersionMajorDetect/VersionMinorDetect. Returns an empty list when there are no
        /// recommendations or when anything throws, so callers never get null.
        /// </summary>
        public static List<UninstallInfo> DetectRecommendedUninstalls(
            InfoContainer.DefaultInstallContainer installationInfo,
            IDebugger debug)
        {
            // The exception is swallowed and control falls through to the empty list at the end,
            // so an error looks the same as "nothing found".
            try {
                if (installationInfo.RecommendedUninstalls != null) {
                    if (Debugger.DebuggingIsActive && debug != null) {
                        debug.Information("Reading installed programs..");
                    }
                    // Same dictionary rules as the instance method: lower-cased DisplayName key,
                    // first entry wins, native hive before Wow6432Node.
                    var allSystemPrograms = new Dictionary<string, UninstallInfo>();
                    var detectedSystemProgramInfo = new List<UninstallInfo>();
                    RegistryKey localMachine = Registry.LocalMachine.OpenSubKey(
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall", false);
                    if (Debugger.DebuggingIsActive) {
                        if (debug != null) {
                            debug.Information("Reading machine 32b hive..");
                        }
                    }
                    // A missing native Uninstall hive only skips this hive. The Wow6432Node scan
                    // still runs.
                    if (localMachine != null) {
                        string[] subKeyNames = localMachine.GetSubKeyNames();
                        for (int i = 0; (i < subKeyNames.Length); i++) {
                            string s_subKey = subKeyNames[i];
                            if (Debugger.DebuggingIsActive && debug != null) {
                                debug.Information("Reading key.." + s_subKey);
                            }
                            RegistryKey registryDetails = Registry.LocalMachine.OpenSubKey(
                                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + s_subKey, false);
                            // Entries whose SystemComponent reads "1" are left out. A missing
                            // value defaults to an empty string and the entry is kept.
                            if (registryDetails.GetValue("SystemComponent", string.Empty)
                                .ToString().ToLower() != "1".ToLower()) {
                                if (Debugger.DebuggingIsActive && debug != null) {
                                    debug.Information("Key not system component, valid..");
                                }
                                string displayName = registryDetails.GetValue("DisplayName", string.Empty)
                                    .ToString().ToLower();
                                if (Debugger.DebuggingIsActive && debug != null) {
                                    debug.Information("Product name:" + displayName + " version:" +
                                        registryDetails.GetValue("DisplayVersion", string.Empty)
                                        .ToString());
                                }
                                // Later entries with a name already present, including other
                                // unnamed "" entries, are dropped.
                                if (!allSystemPrograms.ContainsKey(displayName)) {
                                    allSystemPrograms.Add(displayName, new UninstallInfo() {
                                        ProductName =
                                        registryDetails.GetValue("DisplayName", string.Empty)
                                        .ToString(),
                                        UninstallString =
                                        registryDetails.GetValue("UninstallString", string.Empty)
                                        .ToString(),
                                        Version =
                                        registryDetails.GetValue("DisplayVersion", string.Empty)
                                        .ToString(),
                                        VersionMajor =
                                        (int)registryDetails.GetValue("VersionMajor", 0),
                                        VersionMinor =
                                        (int)registryDetails.GetValue("VersionMinor", 0),
                                        UninstallRegistry =
                                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + s_subKey
                                    });
                                }
                            }
                        }
                    }
                    /* ---Wow64 programs--- */
                    RegistryKey localMachineWow64 = Registry.LocalMachine.OpenSubKey(
                        "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall", false);
                    if (Debugger.DebuggingIsActive) {
                        if (debug != null) {
                            debug.Information("Reading machine 64b hive..");
                        }
                    }
                    // Second hive; its entries only add names not already collected from the
                    // native hive.
                    if (localMachineWow64 != null) {
                        string[] subKeyNames = localMachineWow64.GetSubKeyNames();
                        for (int i = 0; (i < subKeyNames.Length); i++) {
                            string s_subKey = subKeyNames[i];
                            if (Debugger.DebuggingIsActive && debug != null) {
                                debug.Information("Reading key.." + s_subKey);
                            }
                            RegistryKey registryDetails = Registry.LocalMachine.OpenSubKey(
                                "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + s_subKey, false);
                            // Same SystemComponent filter as the native hive.
                            if (registryDetails.GetValue("SystemComponent", string.Empty)
                                .ToString().ToLower() != "1".ToLower()) {
                                if (Debugger.DebuggingIsActive && debug != null) {
                                    debug.Information("Key not system component, valid..");
                                }
                                string displayName = registryDetails.GetValue("DisplayName", string.Empty)
                                    .ToString().ToLower();
                                if (Debugger.DebuggingIsActive && debug != null) {
                                    debug.Information("Product name:" + displayName + " version:" +
                                        registryDetails.GetValue("DisplayVersion", string.Empty)
                                        .ToString());
                                }
                                // First-wins across both hives, as above.
                                if (!allSystemPrograms.ContainsKey(displayName)) {
                                    allSystemPrograms.Add(displayName, new UninstallInfo() {
                                        ProductName =
                                        registryDetails.GetValue("DisplayName", string.Empty)
                                        .ToString(),
                                        UninstallString =
                                        registryDetails.GetValue("UninstallString", string.Empty)
                                        .ToString(),
                                        Version =
                                        registryDetails.GetValue("DisplayVersion", string.Empty)
                                        .ToString(),
                                        VersionMajor =
                                        (int)registryDetails.GetValue("VersionMajor", 0),
                                        VersionMinor =
                                        (int)registryDetails.GetValue("VersionMinor", 0),
                                        UninstallRegistry =
                                        "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + s_subKey
                                    });
                                }
                            }
                        }
                    }
                    if (Debugger.DebuggingIsActive && debug != null) {
                        debug.Information("Checking " + installationInfo.RecommendedUninstalls.Count + 
                            " recommended uninstalls against registry..");
                    }
                    foreach (InfoContainer.RecommendedUninstallContainer recommendedUninstall in
                        installationInfo.RecommendedUninstalls) {
                        // Programs absent from both hives are not reported at all, whatever the
                        // version settings.
                        if (allSystemPrograms.ContainsKey(recommendedUninstall.DisplayName.ToLower())) {
                            if (Debugger.DebuggingIsActive && debug != null) {
                                debug.Information("Recommended major version detect: " + 
                                    recommendedUninstall.VersionMajorDetect + "." + 
                                    recommendedUninstall.VersionMinorDetect + 
                                    " vs.Installed version: " + 
                                    allSystemPrograms[recommendedUninstall.DisplayName.ToLower()].VersionMajor +
                                    "." + allSystemPrograms[recommendedUninstall.DisplayName.ToLower()].VersionMinor);
                            }
                            // Skips the recommendation when the installed major version is higher
                            // than the detect major. For example, detect 5 with installed 6 is
                            // skipped, while installed 5 or 4 continues to the next checks.
                            if (recommendedUninstall.VersionMajorDetect != null) {
                                if (recommendedUninstall.VersionMajorDetect < allSystemPrograms
                                    [recommendedUninstall.DisplayName.ToLower()].VersionMajor) {
                                    // Continue if we have a major version to work with
                                    // and major version is the greater than detected.
                                    if (Debugger.DebuggingIsActive && debug != null) {
                                        debug.Information("Found installed version newer than" +
                                                " recommended version, processing next entry..");
                                    }
                                    continue;
                                }
                            }
                            // Minor versions are compared only when the majors are equal, and only
                            // if a minor detect value is given. Detect 5.2 skips installed 5.3 but
                            // keeps 5.2 and 5.1. Installed 4.9 is kept without a minor check. A
                            // null major detect skips both checks, so any installed version
                            // matches.
                            if (recommendedUninstall.VersionMajorDetect != null) {
                                if (recommendedUninstall.VersionMajorDetect == allSystemPrograms
                                    [recommendedUninstall.DisplayName.ToLower()].VersionMajor) {
                                    // ok so major version is the same, are we checking minor?
                                    if (recommendedUninstall.VersionMinorDetect != null) {
                                        // we are checking minor, is detected minor version
                                        // > installed minor version?
                                        if (recommendedUninstall.VersionMinorDetect < allSystemPrograms
                                        [recommendedUninstall.DisplayName.ToLower()].VersionMinor) {
                                            // Continue if we have a minor version to work with
                                            // and minor version is the greater than detected.
                                            if (Debugger.DebuggingIsActive && debug != null) {
                                                debug.Information("Found installed version newer than" +
                                                        " recommended version, processing next entry..");
                                            }
                                            continue;
                                        }
                                    }
                                }
                            }
                            if (Debugger.DebuggingIsActive && debug != null) {
                                debug.Information("Found matching system program: "
                                    + recommendedUninstall);
                            }
                            // Copies the recommendation's texts onto the shared UninstallInfo.
                            // Duplicate recommendations for one program overwrite each other, and
                            // the program is listed once per match.
                            allSystemPrograms[recommendedUninstall.DisplayName.ToLower()]
                                .UninstallMessage = recommendedUninstall.UninstallMessage;
                            allSystemPrograms[recommendedUninstall.DisplayName.ToLower()]
                                .UninstallWarning = recommendedUninstall.UninstallWarning;
                            detectedSystemProgramInfo
                                .Add(allSystemPrograms[recommendedUninstall.DisplayName.ToLower()]);
                        }
                    }
                    if (Debugger.DebuggingIsActive && debug != null) {
                        debug.Information("Finished checking versions against registry..");
                    }
                    // The list may contain the same UninstallInfo more than once if several
                    // recommendations named it.
                    return detectedSystemProgramInfo;
                }
            }
            catch {
                /* Nop */
            }
            // Reached only when RecommendedUninstalls is null or an exception was caught.
            return new List<UninstallInfo>();
        }

        /// <summary>
        /// Processes each requested IIS site in order and returns installSuccess unless a page
        /// creation fails and the failure callback declines to continue, in which case it returns
        /// installFailed at once. For each site flagged CreateWebPage and approved by
        /// OnContinueIISSiteInstallation, an existing product default page's port is reused.
        /// Otherwise a port is taken from presetPort, from the OnIISSiteRequestApplicationPort
        /// callback or from the port dialog, and a new default page is created. The chosen port is
        /// stored on the container's AppliedPort.
        /// </summary>
        public static int CreateWebSite(List<InfoContainer.IISSiteCreationContainer> IISSites,
            IDebugger debug, int presetPort = -1)
        {
            InfoContainer.IISSiteCreationContainer selectedIISSite = null;
            int int_newPort;
            // selectedIISSite is reassigned every iteration and only used within it.
            foreach (InfoContainer.IISSiteCreationContainer iisiteCreationContainer in IISSites) {
                // Sites without CreateWebPage are skipped entirely; their AppliedPort is not
                // touched.
                if (!iisiteCreationContainer.CreateWebPage) {
                    continue;
                }
                selectedIISSite = iisiteCreationContainer;
                // A false answer skips this site silently and processing goes on with the next
                // one; it does not cause installFailed.
                if (Instance.OnContinueIISSiteInstallation(selectedIISSite)) {
                    if (Debugger.DebuggingIsActive && debug != null) {
                        debug.Information("User request new web page..");
                    }
                    Exception exception = null;
                    bool virtualDirectoryCreated = false;
                    if (Debugger.DebuggingIsActive && debug != null) {
                        debug.Information("Checking if we have existing product pages for current web site.");
                    }
                    // With an override product the lookup is done for that product only; otherwise
                    // the helper's parameterless check is used.
                    eProduct? product = null;
                    int webPagePort = -1;
                    if (selectedIISSite.OverrideWebSiteProduct != null) {
                        product = selectedIISSite.OverrideWebSiteProduct;
                        webPagePort = VirtualDirectoryHelper.VirtualDirectoryHelper.CheckProductDefaultPageExists(product.Value);
                    }
                    else {
                        webPagePort = VirtualDirectoryHelper.VirtualDirectoryHelper.CheckProductDefaultPageExists();
                    }
                    if (Debugger.DebuggingIsActive && debug != null) {
                        debug.Information("Check result: " + webPagePort);
                    }
                    // Any positive port means a product page already exists, so no new page is
                    // created and that port is reused.
                    if (webPagePort > 0) {
                        if (Debugger.DebuggingIsActive && debug != null) {
                            debug.Information("We have existing product pages..");
                        }
                        selectedIISSite.AppliedPort = webPagePort;
                    }
                    else {
                        if (Debugger.DebuggingIsActive && debug != null) {
                            debug.Information("No product pages found for current web site.");
                        }
                        // A non-negative presetPort is used directly and suppresses both the
                        // callback and the dialog.
                        int_newPort = presetPort;
                        if (int_newPort < 0) {
                            try {
                                // The callback, when set, replaces the dialog. If it throws, the
                                // catch below falls back to the dialog.
                                if (Instance.OnIISSiteRequestApplicationPort != null) {
                                    int_newPort = Instance.OnIISSiteRequestApplicationPort();
                                }
                                else {
                                    if (Debugger.DebuggingIsActive && debug != null) {
                                        debug.Information("Requesting open web page from creator..");
                                    }
                                    int_newPort = FrmRequestPort.RequestWebPagePort();
                                }
                            }
                            catch (Exception getPortEx) {
                                if (Debugger.DebuggingIsActive && debug != null) {
                                    debug.Error("Failed to request web page port from UI.", getPortEx);
                                }
                                // Second attempt through the dialog. If it also throws,
                                // int_newPort keeps whatever it held before, which may still be
                                // the negative presetPort, and that value is applied below.
                                try {
                                    int_newPort = FrmRequestPort.RequestWebPagePort();
                                }
                                catch (Exception debugOut) {
                                    if (Debugger.DebuggingIsActive && debug != null) {
                                        debug.Error("Failed to UI request web page port again.", debugOut);
                                    }
                                }
                            }
                        }
                        // AppliedPort is set before page creation, so it holds the requested port
                        // even when creation fails.
                        selectedIISSite.AppliedPort = int_newPort;
                        try {
                            // The same port and override product are passed as on the retry below.
                            VirtualDirectoryHelper.VirtualDirectoryHelper
                                .CreateProductDefaultPage(int_newPort, true, selectedIISSite.OverrideWebSiteProduct);
                            virtualDirectoryCreated = true;
                            if (Debugger.DebuggingIsActive) {
                                if (debug != null) {
                                    debug.Information("Virtual directory created..");
                                }
                            }
                        }
                        catch (Exception ex) {
                            exception = ex;
                            if (Debugger.DebuggingIsActive) {
                                if (debug != null) {
                                    debug.Information("Failed to create virtual directory: " + exception.Message);
                                }
                            }
                        }
                        // A failed creation asks OnRetryIISSiteInstallation for a decision. The
                        // exception captured above is handed to it for display or logging.
                        if (!virtualDirectoryCreated) {
                            if (Debugger.DebuggingIsActive && debug != null) {
                                debug.Information("Requesting failure resolution..");
                            }
                            InfoContainer.IISSiteCreationContainer retryIISSite;
                            // On retry the page is created again with the original port and
                            // product. The retryIISSite returned through the out parameter is not
                            // used in this method.
                            if (Instance.OnRetryIISSiteInstallation(out retryIISSite, exception)) {
                                try {
                                    VirtualDirectoryHelper.VirtualDirectoryHelper
                                    .CreateProductDefaultPage(int_newPort, true, selectedIISSite.OverrideWebSiteProduct);
                                    // A successful retry moves on to the next site.
                                    continue;
                                }
                                catch {
                                    // If the retry throws, the site-failed callback decides: false
                                    // aborts the whole method with installFailed, true moves on to
                                    // the next site.
                                    if (Instance.OnContinueIISSiteInstallationFailed(selectedIISSite) == false) {
                                        if (Debugger.DebuggingIsActive && debug != null) {
                                            debug.Information("Aborting installation process..");
                                        }
                                        Debugger.StaticDebugger.Information("Aborting installation process..");
                                        return installFailed;
                                    }
                                    continue;
                                }
                            }
                            // Reached when no retry was requested. Again false aborts with
                            // installFailed, and anything else falls through to the next site.
                            if (Instance.OnContinueIISSiteInstallationFailed(selectedIISSite) == false) {
                                if (Debugger.DebuggingIsActive && debug != null) {
                                    debug.Information("Aborting installation process..");
                                }
                                Debugger.StaticDebugger.Information("Aborting installation process..");
                                return installFailed;
                            }
                        }
                    }
                }
            }
            // Reached after every site was processed or skipped without an abort, including when
            // no site asked for a web page.
            return installSuccess;
        }

        /// <summary>
        /// Builds the full path of a product's version assembly by appending the product's relative
        /// location from SettingsEntity.ProductVersionAssembliesRelativeLocation to the
        /// dataProvider folder. Returns null when the product has no entry.
        /// </summary>
        static string getDllPathForSetAssembly(eProduct product, string dataProvider)
        {
            string assemblyPath = null;
            // Products without a configured location return null, so callers must handle a null
            // path.
            if (SettingsEntity.ProductVersionAssembliesRelativeLocation.ContainsKey(product)) {
                // Leading backslashes are trimmed because Path.Combine returns the second argument
                // alone when it is rooted. For example, "C:\DP" with "\bin\x.dll" becomes
                // "C:\DP\bin\x.dll" instead of "\bin\x.dll".
                assemblyPath = System.IO.Path
                    .Combine(dataProvider, SettingsEntity
                        .ProductVersionAssembliesRelativeLocation[product].TrimStart('\\'));
            }
            return assemblyPath;
        }
    }
}
