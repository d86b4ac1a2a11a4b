/*
 * Decides whether one required CRM solution package should be imported into the organization
 * behind a given connection, imports it if so, and reports the outcome as a Boolean. The single
 * method resolves the package path, loads the zip and adjusts the required version. It then runs a
 * chain of gates: connection type, a dependency on another installed solution and its version, an
 * optional user confirmation, and a comparison with the installed version. Most gates that decline
 * the import return true, so a skipped package counts as success. After an import it either
 * publishes the result and assigns security roles, or routes the failure through per-connection
 * ignore rules, the OnSolutionProcessingFailed handler and an Abort/Retry/Ignore dialog, while the
 * BeforeSolutionProcessing handler can swap the package before the version check.
 */
using CrmDataProvider;
using ALVORIA.CrmDataProvider.Crm5.Solutions;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;
using ALVORIA.CrmDataProvider.MetaData;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.InstallFramework
{
    public partial class InstallManager : IOrganizationBrowser
    {
        #region Public Methods
        /// <summary>
        /// Returns true when the package was imported and published, or when some rule decides it
        /// need not be imported. Returns false when the dependency check throws, when an
        /// ImportErrorAction is set for a failure on a listed connection type, when the failure
        /// handling after an import lowers the result, or when the outer try throws and
        /// Debugger.ThrowOnException is off. triggerEvents controls whether the
        /// BeforeSolutionProcessing and OnSolutionProcessingFailed handlers are called.
        /// outImportDetails is filled only once an import has been attempted.
        /// </summary>
        [MethodName("ProcessSolutionVerification")]
        public Boolean ProcessSolutionVerification(InfoContainer.RequiredSolutionInfoContainer inSolutionInfo, Boolean triggerEvents, ManagedConnection inCrmConnection, out global::CrmDataProvider.CRMWebService.ImportJob outImportDetails)
        {
            InfoContainer.RequiredSolutionInfoContainer loSolutionInfo = default(InfoContainer.RequiredSolutionInfoContainer);
            MsCrmExportedSolution loExportedSolutionZip = default(MsCrmExportedSolution);
            // lbReturn starts true and is lowered only on failure paths after an import. lbIgnored
            // has two meanings in turn: first "package not required for this connection type",
            // later "this import failure must be handled as an error".
            Boolean lbReturn = true, lbIgnored = default(Boolean);
            String lcSolutionImportFile = default(String);
            // The debugger object is created only if debugging is active on entry, so every later
            // log call checks both the flag and loDebugger; switching debugging on during the call
            // leaves loDebugger null and nothing is logged.
            IDebugger loDebugger = null;
            if (Debugger.DebuggingIsActive)
            {
                loDebugger = Debugger.UserDebugger.StartMemberDebugging(MethodBase.GetCurrentMethod().Name, null);
            }
            String lcDebugTraceMessage = String.Empty;
            Version loSolutionVersion;
            // Set inside the version-operator switch: true means the dependency condition is not
            // met, and the method then returns true without importing.
            Boolean haReturn = false;
            Boolean lbUpdate;
            global::CrmDataProvider.CRMWebService.Solution loInstalledSolution;
            String lcDoNotUseMessage;
            InfoContainer.RequiredSolutionInfoContainer.eCrmConnection? lnDoNotUseSourceType;
            DialogResult lnReturn;
            DialogResult lnResult;
            Exception loLastException;

            // Cleared first so that every early return, and the outer catch when it fires before
            // an import, leaves the caller with null rather than an unassigned value.
            outImportDetails = null;

            try
            {
                if (Debugger.DebuggingIsActive && loDebugger != null)
                {
                    loDebugger.Information("\nStart importing solution for specific customer ...");
                }

                loSolutionInfo = inSolutionInfo;
                // By default SolutionFile is treated as relative to the application installation
                // directory; Path.Combine returns SolutionFile unchanged when it is already a
                // rooted path.
                String lcTemp = Path.Combine(DPRegistryController.ApplicationInstallationPath, loSolutionInfo.SolutionFile);
                lcSolutionImportFile = lcTemp;

                // With UseAbsolutePath the combined value is discarded and SolutionFile is used
                // exactly as given.
                if (loSolutionInfo.UseAbsolutePath)
                {
                    if (Debugger.DebuggingIsActive && loDebugger != null)
                    {
                        loDebugger.Information("\tThe given path " + loSolutionInfo.SolutionFile + " was choosen ... ");
                    }

                    String lcTempFile = loSolutionInfo.SolutionFile;
                    lcSolutionImportFile = lcTempFile;
                }
                else
                {
                    if (Debugger.DebuggingIsActive && loDebugger != null)
                    {
                        loDebugger.Information("\tThe combined application installation path '" + lcSolutionImportFile + "' was choosen ... ");
                    }
                }

                // The package is loaded before any gate runs, so a load that throws lands in the
                // outer catch and returns false even for a package that the connection-type gate
                // would have skipped.
                MsCrmExportedSolution loTemp = MsCrmExportedSolution.LoadExportedSolutionFromZip(lcSolutionImportFile, inCrmConnection);
                loExportedSolutionZip = loTemp;

                // SupressAsync is set on the package object before Import or ImportAsProtected is
                // later called on that same object.
                if (loSolutionInfo.EnforceSyncImport == true)
                {
                    loExportedSolutionZip.SupressAsync = true;
                }

                if (Debugger.DebuggingIsActive && loDebugger != null)
                {
                    loDebugger.Information("\tInformations overall:\n\t\t" +
                        "Dependent Solution: " + loSolutionInfo.RequiredVersion + "\n\t\t" +
                        "Is CDS Aware: " + loSolutionInfo.IsCDSAwareSolution.ToString());
                }

                // The two increments stored on the package are added to RequiredVersion below;
                // zeroing one here switches it off. The minor increment is cleared for packages
                // that are not CDS aware.
                if (!loSolutionInfo.IsCDSAwareSolution)
                {
                    loExportedSolutionZip.IncrementMinorMinimum = 0;
                }

                // The major increment is cleared when the required major is 2020 or higher; a null
                // RequiredVersion falls back to 2020 here, so it clears the major increment as
                // well.
                if ((loSolutionInfo.RequiredVersion?.Major ?? 2020) >= 2020)
                {
                    loExportedSolutionZip.IncrementMajorMinimum = 0;
                }

                if (loSolutionInfo.RequiredVersion != null)
                {
                    loSolutionInfo.RequiredVersion = new Version(loSolutionInfo.RequiredVersion.Major + loExportedSolutionZip.IncrementMajorMinimum, loSolutionInfo.RequiredVersion.Minor + loExportedSolutionZip.IncrementMinorMinimum);
                }

                if (Debugger.DebuggingIsActive && loDebugger != null)
                {
                    loDebugger.Information("\tWill consider version: " + loSolutionInfo.RequiredVersion);
                }

                if (loSolutionInfo != null)
                {
                    if (Debugger.DebuggingIsActive && loDebugger != null)
                    {
                        loDebugger.Information("\tPropocessing: " + loSolutionInfo.SolutionFile);
                    }

                    lbIgnored = true;

                    // The package goes on only if the flag for the connection's type is set in
                    // RequiredForConnectionType. Example: a value combining crmStandard and
                    // crmLive lets standard and live connections through and skips hosted ones. A
                    // connection type other than these three leaves lbIgnored true.
                    if (inCrmConnection.InitParameters.CrmConnectionType == Definitions.eCrmConnectionType.crmStandard)
                    {
                        if ((loSolutionInfo.RequiredForConnectionType & InfoContainer.RequiredSolutionInfoContainer.eCrmConnection.crmStandard) == InfoContainer.RequiredSolutionInfoContainer.eCrmConnection.crmStandard)
                        {
                            lbIgnored = false;
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && loDebugger != null)
                            {
                                loDebugger.Information("\tNot required: Connection CRM STANDARD is not set as required and will be ignored");
                            }
                        }
                    }
                    else if (inCrmConnection.InitParameters.CrmConnectionType == Definitions.eCrmConnectionType.crmHosted)
                    {
                        if ((loSolutionInfo.RequiredForConnectionType & InfoContainer.RequiredSolutionInfoContainer.eCrmConnection.crmHosted) == InfoContainer.RequiredSolutionInfoContainer.eCrmConnection.crmHosted)
                        {
                            lbIgnored = false;
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && loDebugger != null)
                            {
                                loDebugger.Information("\tNot required: Connection CRM HOSTED is not set as required and will be ignored");
                            }
                        }
                    }
                    else if (inCrmConnection.InitParameters.CrmConnectionType == Definitions.eCrmConnectionType.crmLive)
                    {
                        if ((loSolutionInfo.RequiredForConnectionType & InfoContainer.RequiredSolutionInfoContainer.eCrmConnection.crmLive) == InfoContainer.RequiredSolutionInfoContainer.eCrmConnection.crmLive)
                        {
                            lbIgnored = false;
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && loDebugger != null)
                            {
                                loDebugger.Information("\tNot required: Connection CRM LIVE is not set as required and will be ignored");
                            }
                        }
                    }

                    // A package not required for this connection type returns true. It counts as
                    // handled, no import is attempted, and outImportDetails stays null.
                    if (lbIgnored == true)
                    {
                        if (Debugger.DebuggingIsActive && loDebugger != null)
                        {
                            loDebugger.Information("\tSolution file '" + loSolutionInfo.RequiredForConnectionType + "' is not required for CRM connection '" + inCrmConnection.InitParameters.CrmConnectionType.ToString());
                        }
                        return true;
                    }

                    // if a solutionname is present, we want to check if the solution is available
                    if (!string.IsNullOrEmpty(inSolutionInfo.DependentFromSolution))
                    {
                        if (Debugger.DebuggingIsActive && loDebugger != null)
                        {
                            loDebugger.Information("\tCheck if solution " + inSolutionInfo.DependentFromSolution + " is installed");
                        }

                        // Any exception raised by the lookup or the version parsing is caught
                        // below and ends the whole method with false, unlike the declining gates,
                        // which return true. If no solution comes back while a version condition
                        // is set, reading its Version throws and takes that route.
                        try
                        {
                            // retrieve solution
                            loInstalledSolution = MsCrmLiveSolution.RetrieveLatestSolutions(inSolutionInfo.DependentFromSolution, inCrmConnection, false);

                            // Without DependentFromSolutionVersion the operator is not evaluated,
                            // and only the presence rules after the switch apply.
                            if (inSolutionInfo.DependentFromSolutionVersion != null)
                            {
                                loSolutionVersion = new Version(loInstalledSolution.Version);
                                if (Debugger.DebuggingIsActive && loDebugger != null)
                                {
                                    loDebugger.Information("\t\tWorking with '" + inSolutionInfo.DependentFromSolutionVersion.ToString() + "'");
                                    loDebugger.Information("\t\tCheck against '" + loSolutionVersion + "'");
                                    loDebugger.Information("\t\tOperator is  '" + inSolutionInfo.DependentFromSolutionVersionOperator + "'");
                                }

                                // The operator reads as "installed OPERATOR required". When the
                                // condition fails, the method returns true, so the package is
                                // skipped rather than reported as an error.
                                haReturn = false;

                                // Solution version
                                switch (inSolutionInfo.DependentFromSolutionVersionOperator)
                                {
                                    // equal lets the import continue only when the installed and
                                    // required versions match in all four components.
                                    case InfoContainer.RequiredSolutionInfoContainer.eOperator.equal:
                                        if (loSolutionVersion != inSolutionInfo.DependentFromSolutionVersion)
                                        {
                                            if (Debugger.DebuggingIsActive && loDebugger != null)
                                            {
                                                loDebugger.Information("\t\tVersion is unequal");
                                            }
                                            return true;
                                        }
                                        else
                                        {
                                            if (Debugger.DebuggingIsActive && loDebugger != null)
                                            {
                                                loDebugger.Information("\t\tVersion is equal");
                                            }
                                        }
                                        break;
                                    // unequal is the reverse: identical versions skip the import,
                                    // and any difference lets it continue.
                                    case InfoContainer.RequiredSolutionInfoContainer.eOperator.unequal:
                                        if (loSolutionVersion == inSolutionInfo.DependentFromSolutionVersion)
                                        {
                                            if (Debugger.DebuggingIsActive && loDebugger != null)
                                            {
                                                loDebugger.Information("\t\tVersion is unequal");
                                            }
                                            return true;
                                        }
                                        else
                                        {
                                            if (Debugger.DebuggingIsActive && loDebugger != null)
                                            {
                                                loDebugger.Information("\t\tVersion is equal");
                                            }
                                        }
                                        break;
                                    case InfoContainer.RequiredSolutionInfoContainer.eOperator.greater:
                                        // Major Could be
                                        if (loSolutionVersion.Major < inSolutionInfo.DependentFromSolutionVersion.Major)
                                        {
                                            // An installed major below the required major fails
                                            // the condition whatever the lower components are.
                                            haReturn = true;
                                        }
                                        else if (loSolutionVersion.Major == inSolutionInfo.DependentFromSolutionVersion.Major
                                            && loSolutionVersion.Minor < inSolutionInfo.DependentFromSolutionVersion.Minor)
                                        {
                                            // Major is equal but Minor is greater
                                            haReturn = true;
                                        }
                                        else if (loSolutionVersion.Major == inSolutionInfo.DependentFromSolutionVersion.Major
                                            && loSolutionVersion.Minor == inSolutionInfo.DependentFromSolutionVersion.Minor
                                            && loSolutionVersion.Build < inSolutionInfo.DependentFromSolutionVersion.Build)
                                        {
                                            // Major and Minor is equal, but Build is greater
                                            haReturn = true;
                                        }
                                        else if (loSolutionVersion.Major == inSolutionInfo.DependentFromSolutionVersion.Major
                                            && loSolutionVersion.Minor == inSolutionInfo.DependentFromSolutionVersion.Minor
                                            && loSolutionVersion.Build == inSolutionInfo.DependentFromSolutionVersion.Build
                                            && loSolutionVersion.Revision < inSolutionInfo.DependentFromSolutionVersion.Revision)
                                        {
                                            // Major, Minor and Build is equal, but Revision is greater
                                            haReturn = true;
                                        }

                                        // Needed because the chain above only catches a strictly
                                        // lower installed version; without it, identical versions
                                        // would pass under greater.
                                        if (loSolutionVersion == inSolutionInfo.DependentFromSolutionVersion)
                                        {
                                            // if the versions are exactly equal
                                            haReturn = true;
                                        }

                                        if (Debugger.DebuggingIsActive && loDebugger != null)
                                        {
                                            if (haReturn)
                                            {
                                                loDebugger.Information("\t\tVersion is greater");
                                            }
                                            else
                                            {
                                                loDebugger.Information("\t\tWe meet already a newer version");
                                            }
                                        }

                                        if (haReturn)
                                        {
                                            return true;
                                        }
                                        break;
                                    case InfoContainer.RequiredSolutionInfoContainer.eOperator.greaterequal:
                                        // Major Could be
                                        if (loSolutionVersion.Major < inSolutionInfo.DependentFromSolutionVersion.Major)
                                        {
                                            haReturn = true;
                                        }
                                        else if (loSolutionVersion.Major == inSolutionInfo.DependentFromSolutionVersion.Major
                                            && loSolutionVersion.Minor < inSolutionInfo.DependentFromSolutionVersion.Minor)
                                        {
                                            // Major is equal but Minor is greater
                                            haReturn = true;
                                        }
                                        else if (loSolutionVersion.Major == inSolutionInfo.DependentFromSolutionVersion.Major
                                            && loSolutionVersion.Minor == inSolutionInfo.DependentFromSolutionVersion.Minor
                                            && loSolutionVersion.Build < inSolutionInfo.DependentFromSolutionVersion.Build)
                                        {
                                            // Major and Minor is equal, but Build is greater
                                            haReturn = true;
                                        }
                                        else if (loSolutionVersion.Major == inSolutionInfo.DependentFromSolutionVersion.Major
                                            && loSolutionVersion.Minor == inSolutionInfo.DependentFromSolutionVersion.Minor
                                            && loSolutionVersion.Build == inSolutionInfo.DependentFromSolutionVersion.Build
                                            && loSolutionVersion.Revision < inSolutionInfo.DependentFromSolutionVersion.Revision)
                                        {
                                            // Major, Minor and Build is equal, but Revision is greater
                                            haReturn = true;
                                        }

                                        // Identical versions keep the condition met; the chain
                                        // above never marks them as failed.
                                        if (loSolutionVersion == inSolutionInfo.DependentFromSolutionVersion)
                                        {
                                            // if the versions are exactly equal
                                            haReturn = false;
                                        }

                                        if (Debugger.DebuggingIsActive && loDebugger != null)
                                        {
                                            if (haReturn)
                                            {
                                                loDebugger.Information("\t\tVersion is greater");
                                            }
                                            else
                                            {
                                                loDebugger.Information("\t\tWe meet already a newer version");
                                            }
                                        }

                                        if (haReturn)
                                        {
                                            return true;
                                        }
                                        break;
                                    case InfoContainer.RequiredSolutionInfoContainer.eOperator.lesser:
                                        // Major Could be
                                        if (loSolutionVersion.Major > inSolutionInfo.DependentFromSolutionVersion.Major)
                                        {
                                            // An installed major above the required major fails
                                            // the condition under lesser, whatever the lower
                                            // components are.
                                            haReturn = true;
                                        }
                                        else if (loSolutionVersion.Major == inSolutionInfo.DependentFromSolutionVersion.Major
                                            && loSolutionVersion.Minor > inSolutionInfo.DependentFromSolutionVersion.Minor)
                                        {
                                            // Major is equal but Minor is greater
                                            haReturn = true;
                                        }
                                        else if (loSolutionVersion.Major == inSolutionInfo.DependentFromSolutionVersion.Major
                                            && loSolutionVersion.Minor == inSolutionInfo.DependentFromSolutionVersion.Minor
                                            && loSolutionVersion.Build > inSolutionInfo.DependentFromSolutionVersion.Build)
                                        {
                                            // Major and Minor is equal, but Build is greater
                                            haReturn = true;
                                        }
                                        else if (loSolutionVersion.Major == inSolutionInfo.DependentFromSolutionVersion.Major
                                            && loSolutionVersion.Minor == inSolutionInfo.DependentFromSolutionVersion.Minor
                                            && loSolutionVersion.Build == inSolutionInfo.DependentFromSolutionVersion.Build
                                            && loSolutionVersion.Revision > inSolutionInfo.DependentFromSolutionVersion.Revision)
                                        {
                                            // Major, Minor and Build is equal, but Revision is greater
                                            haReturn = true;
                                        }

                                        // Needed so that identical versions fail under lesser; the
                                        // chain above only catches a strictly higher installed
                                        // version.
                                        if (loSolutionVersion == inSolutionInfo.DependentFromSolutionVersion)
                                        {
                                            // if the versions are exactly equal
                                            haReturn = true;
                                        }

                                        if (Debugger.DebuggingIsActive && loDebugger != null)
                                        {
                                            if (haReturn)
                                            {
                                                loDebugger.Information("\t\tVersion is lesser");
                                            }
                                            else
                                            {
                                                loDebugger.Information("\t\tWe meet already a newer version");
                                            }
                                        }

                                        if (haReturn)
                                        {
                                            return true;
                                        }
                                        break;
                                    case InfoContainer.RequiredSolutionInfoContainer.eOperator.lesserequal:
                                        // Major Could be
                                        if (loSolutionVersion.Major > inSolutionInfo.DependentFromSolutionVersion.Major)
                                        {
                                            haReturn = true;
                                        }
                                        else if (loSolutionVersion.Major == inSolutionInfo.DependentFromSolutionVersion.Major
                                            && loSolutionVersion.Minor > inSolutionInfo.DependentFromSolutionVersion.Minor)
                                        {
                                            // Major is equal but Minor is greater
                                            haReturn = true;
                                        }
                                        else if (loSolutionVersion.Major == inSolutionInfo.DependentFromSolutionVersion.Major
                                            && loSolutionVersion.Minor == inSolutionInfo.DependentFromSolutionVersion.Minor
                                            && loSolutionVersion.Build > inSolutionInfo.DependentFromSolutionVersion.Build)
                                        {
                                            // Major and Minor is equal, but Build is greater
                                            haReturn = true;
                                        }
                                        else if (loSolutionVersion.Major == inSolutionInfo.DependentFromSolutionVersion.Major
                                            && loSolutionVersion.Minor == inSolutionInfo.DependentFromSolutionVersion.Minor
                                            && loSolutionVersion.Build == inSolutionInfo.DependentFromSolutionVersion.Build
                                            && loSolutionVersion.Revision > inSolutionInfo.DependentFromSolutionVersion.Revision)
                                        {
                                            // Major, Minor and Build is equal, but Revision is greater
                                            haReturn = true;
                                        }

                                        // Identical versions keep the condition met under
                                        // lesserequal.
                                        if (loSolutionVersion == inSolutionInfo.DependentFromSolutionVersion)
                                        {
                                            // if the versions are exactly equal
                                            haReturn = false;
                                        }

                                        if (Debugger.DebuggingIsActive && loDebugger != null)
                                        {
                                            if (haReturn)
                                            {
                                                loDebugger.Information("\t\tVersion is lesser");
                                            }
                                            else
                                            {
                                                loDebugger.Information("\t\tWe meet already a newer version");
                                            }
                                        }

                                        if (haReturn)
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }

                            // Now we either check for the versions or we break because we got an error
                            if (inSolutionInfo.InstallIfAbsent == true)
                            {
                                if (Debugger.DebuggingIsActive && loDebugger != null)
                                {
                                    loDebugger.Information("\t\tWe are allowed to install if the solution is NOT present");
                                }

                                // InstallIfAbsent skips the import whenever the dependent solution
                                // is already installed. It is checked first, so when both flags
                                // are set, InstallIfPresent is never consulted.
                                if (loInstalledSolution != null)
                                {
                                    if (Debugger.DebuggingIsActive && loDebugger != null)
                                    {
                                        loDebugger.Information("\t\tThe solution is present.");
                                    }
                                    return true;
                                }
                            }
                            else if (inSolutionInfo.InstallIfPresent == true)
                            {
                                if (Debugger.DebuggingIsActive && loDebugger != null)
                                {
                                    loDebugger.Information("\t\tWe are allowed to install if the solution is present");
                                }

                                // InstallIfPresent is consulted only when InstallIfAbsent is off;
                                // a missing dependent solution then skips the import with true.
                                // With neither flag set, the package continues whether or not the
                                // dependency is present.
                                if (loInstalledSolution == null)
                                {
                                    if (Debugger.DebuggingIsActive && loDebugger != null)
                                    {
                                        loDebugger.Information("\t\tThe solution is absent. Since we need to install now, we will not continue");
                                    }
                                    return true;
                                }
                            }
                        }
                        catch (Exception loEx)
                        {
                            if (Debugger.DebuggingIsActive && loDebugger != null)
                            {
                                loDebugger.Error("\tError during check of publisher:", loEx);
                            }

                            // Any failure while checking the dependency ends the method with
                            // false. No import has been attempted and outImportDetails stays null.
                            return false;
                        }
                    }

                    // So far we have no error, but we should now check if we have to act manually and import
                    if (inSolutionInfo.ConfirmImportSolution)
                    {
                        if (Debugger.DebuggingIsActive && loDebugger != null)
                        {
                            loDebugger.Information("\tConfirmation for import needed for solution " + inSolutionInfo.SolutionName);
                        }

                        // lbUpdate here only decides whether the confirmation dialog is shown; it
                        // is reset before the version check further down.
                        lbUpdate = true;
                        // With AutoconfirmOnSolutionExists, an installed solution named
                        // SolutionName counts as confirmation. This lookup uses SolutionName from
                        // the container, while the version check below uses the unique name read
                        // from the package.
                        if (inSolutionInfo.AutoconfirmOnSolutionExists && MsCrmLiveSolution.RetrieveLatestSolutions(inSolutionInfo.SolutionName, inCrmConnection, false) != null)
                        {
                            if (Debugger.DebuggingIsActive && loDebugger != null)
                            {
                                loDebugger.Information("\tSolution already found and auto confirmation was given - skipping confirm dialog.");
                            }
                            lbUpdate = false;
                        }

                        if (lbUpdate)
                        {
                            if (Debugger.DebuggingIsActive && loDebugger != null)
                            {
                                loDebugger.Information("\tNow we ask the user via dialog messages if we want to update a solution");
                            }

                            // Only a starting value; one of the dialogs below overwrites it before
                            // it is compared.
                            lnReturn = DialogResult.Abort;

                            // The rich dialog is used only when RichTextContent holds at least one
                            // entry; if it throws, the plain box with ConfirmImportMessage is
                            // shown instead, so the user is still asked.
                            if (inSolutionInfo.RichTextContent != null && inSolutionInfo.RichTextContent._Content != null && inSolutionInfo.RichTextContent._Content.Count > 0)
                            {
                                try
                                {
                                    if (Debugger.DebuggingIsActive && loDebugger != null)
                                    {
                                        loDebugger.Information("\tRich Message Box will be used");
                                    }
                                    lnReturn = RichMessageBox.ShowDialog(inSolutionInfo.RichTextContent._Content, inSolutionInfo.ConfirmImportMessageHeader, null, null, false, inSolutionInfo.ConfirmImportOptions, MessageBoxIcon.Asterisk);
                                }
                                catch (Exception loEx)
                                {
                                    if (Debugger.DebuggingIsActive && loDebugger != null)
                                    {
                                        loDebugger.Error(loEx);
                                    }
                                    // The fallback uses the plain-text ConfirmImportMessage rather
                                    // than the rich content, with the same header and buttons.
                                    lnReturn = MessageBox.Show(inSolutionInfo.ConfirmImportMessage, inSolutionInfo.ConfirmImportMessageHeader, inSolutionInfo.ConfirmImportOptions);
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && loDebugger != null)
                                {
                                    loDebugger.Information("\tMessage Box will be used");
                                }
                                lnReturn = MessageBox.Show(inSolutionInfo.ConfirmImportMessage, inSolutionInfo.ConfirmImportMessageHeader, inSolutionInfo.ConfirmImportOptions);
                            }

                            // Any answer other than ConfirmImportPositiveResult declines the
                            // import and returns true, so a declined package is not treated as an
                            // error. Example: with YesNo buttons and Yes as the positive result,
                            // clicking No skips the package.
                            if (lnReturn != inSolutionInfo.ConfirmImportPositiveResult)
                            {
                                return true;
                            }
                        }
                    }

                    // BeforeSolutionProcessing gets an out parameter and may hand back a different
                    // package to import; a null result keeps the package loaded from the zip. If
                    // several handlers are attached, the value written by the last one is what
                    // arrives here. Without triggerEvents the handler is not called.
                    MsCrmExportedSolution loSolutionZip = loExportedSolutionZip;
                    if (triggerEvents == true && BeforeSolutionProcessing != null)
                    {
                        BeforeSolutionProcessing(out loSolutionZip);
                    }

                    if (loSolutionZip != null)
                    {
                        loExportedSolutionZip = loSolutionZip;
                    }

                    // The import is assumed to be needed unless a check below decides otherwise;
                    // in both check modes, a solution that is not yet installed keeps lbUpdate
                    // true.
                    lbUpdate = true;
                    loInstalledSolution = null;

                    if (Debugger.DebuggingIsActive && loDebugger != null)
                    {
                        loDebugger.Information("\tTrace: Checking Solution for Import - " + loExportedSolutionZip.Solution.UniqueName);
                    }


                    // AlwaysUpdate bypasses both checks. AutoDetect compares the package's own
                    // version with the installed one; otherwise the installed version is compared
                    // with the adjusted RequiredVersion.
                    if (!inSolutionInfo.AlwaysUpdate)
                    {
                        if (inSolutionInfo.AutoDetect)
                        {
                            if (Debugger.DebuggingIsActive && loDebugger != null)
                            {
                                loDebugger.Information("\tTrace: Receiving Solution Version for automatic update check - " + loExportedSolutionZip.Solution.UniqueName);
                            }

                            // The installed solution is looked up by the unique name read from the
                            // package, which may have been replaced by the handler above, and not
                            // by SolutionName.
                            loInstalledSolution = MsCrmLiveSolution.RetrieveLatestSolutions(loExportedSolutionZip.Solution.UniqueName, inCrmConnection, false);
                            if (loInstalledSolution != null)
                            {
                                Version lloSolutionZipVersion = new Version(loExportedSolutionZip.Solution.Version);
                                Version lloSolutionVersion = new Version(loInstalledSolution.Version);

                                if (Debugger.DebuggingIsActive && loDebugger != null)
                                {
                                    loDebugger.Information("\tTrace: CompareVersion - Previous Version:" + lloSolutionVersion + " Current Version: " + lloSolutionZipVersion);
                                }

                                lbUpdate = lloSolutionZipVersion > lloSolutionVersion;
                                if (Debugger.DebuggingIsActive && loDebugger != null)
                                {
                                    loDebugger.Information("\tTrace: CompareVersion - " + lbUpdate);
                                }
                            }
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && loDebugger != null)
                            {
                                loDebugger.Information("\tTrace: Receiving Solution Version for manual update check - " + loExportedSolutionZip.Solution.UniqueName);
                            }

                            loInstalledSolution = MsCrmLiveSolution.RetrieveLatestSolutions(loExportedSolutionZip.Solution.UniqueName, inCrmConnection, false);
                            // A solution that is not installed keeps lbUpdate true, so a first
                            // install always proceeds.
                            if (loInstalledSolution != null)
                            {
                                if (Debugger.DebuggingIsActive && loDebugger != null)
                                {
                                    loDebugger.Information("\tTrace: CompareVersion - Previous Version:" + loInstalledSolution.Version + " Current Version: " + loSolutionInfo.RequiredVersion);
                                }

                                lbUpdate = !(new Version(loInstalledSolution.Version) >= loSolutionInfo.RequiredVersion);
                                if (Debugger.DebuggingIsActive && loDebugger != null)
                                {
                                    loDebugger.Information("\tTrace: CompareVersion - " + lbUpdate);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive && loDebugger != null)
                        {
                            loDebugger.Information("\tTrace: We had to update the solution in any case - " + loExportedSolutionZip.Solution.UniqueName);
                        }

                        lbUpdate = true;
                    }


                    // Everything below runs only when an import is due; otherwise lbReturn is
                    // still true and the method returns it.
                    if (lbUpdate)
                    {
                        // Stays null if the protected import throws; a null job with no reported
                        // failure is handled as a failure further down.
                        MsCrmLiveSolution loReturnedJob = null;

                        if (Debugger.DebuggingIsActive && loDebugger != null)
                        {
                            loDebugger.Information("\tStart Solutions Import ............\t.....");
                            System.Diagnostics.Trace.WriteLine("\tStart Solutions Import ............\t.....");
                        }

                        // A protected import that throws is only logged, and the outcome is then
                        // judged from ImportDetails by ImportJobFailed. The plain Import call is
                        // not wrapped, so its exceptions reach the outer catch and return false.
                        if (loSolutionInfo.ImportAsProtected)
                        {
                            try
                            {
                                // AddRibbonDiffXmlDepenencies and OverwriteUnmanagedCustomizations
                                // are passed only on the protected path; Import(true) takes
                                // neither.
                                loReturnedJob = loExportedSolutionZip.ImportAsProtected(loExportedSolutionZip.Solution.UniqueName, loSolutionInfo.AddRibbonDiffXmlDepenencies, inSolutionInfo.OverwriteUnmanagedCustomizations);
                            }
                            catch (Exception loEx)
                            {
                                if (Debugger.DebuggingIsActive && loDebugger != null)
                                {
                                    loDebugger.Error("\t\tError while importing as protecded:", loEx);
                                    System.Diagnostics.Trace.WriteLine("\t\tError while importing as protecded:" + loEx.Message + loEx.StackTrace);
                                }
                            }
                        }
                        else
                        {
                            loReturnedJob = loExportedSolutionZip.Import(true);
                        }

                        // ImportDetails is handed to the caller whether the import succeeded or
                        // not.
                        outImportDetails = loExportedSolutionZip.ImportDetails;

                        // Import Error:
                        if (MsCrmExportedSolution.ImportJobFailed(loExportedSolutionZip.ImportDetails))
                        {
                            // From here, lbIgnored means "handle this failure as an error". It
                            // starts true and is cleared only if the connection's flag is set in
                            // IgnoreImportErrorForConnectionType.
                            lbIgnored = true;

                            // Without IgnoreImportErrorForConnectionType, every failure goes
                            // straight to the error handling further below.
                            if (loSolutionInfo.IgnoreImportErrorForConnectionType != null)
                            {
                                // OK, now we have a value to work with
                                if (Debugger.DebuggingIsActive && loDebugger != null)
                                {
                                    loDebugger.Information("\t\tWe can work with specific import errors.");
                                }

                                // Check for CRM_STANDARD
                                if (inCrmConnection.InitParameters.CrmConnectionType == Definitions.eCrmConnectionType.crmStandard)
                                {
                                    // Masking keeps only the current connection's bit. Example:
                                    // crmHosted set on a hosted connection yields crmHosted and
                                    // clears lbIgnored, while the same value on a standard
                                    // connection yields no match and the failure stays an error.
                                    lnDoNotUseSourceType = loSolutionInfo.IgnoreImportErrorForConnectionType & InfoContainer.RequiredSolutionInfoContainer.eCrmConnection.crmStandard;
                                    if (lnDoNotUseSourceType == InfoContainer.RequiredSolutionInfoContainer.eCrmConnection.crmStandard)
                                    {
                                        lbIgnored = false;
                                    }
                                }
                                else if (inCrmConnection.InitParameters.CrmConnectionType == Definitions.eCrmConnectionType.crmHosted)
                                {
                                    lnDoNotUseSourceType = loSolutionInfo.IgnoreImportErrorForConnectionType & InfoContainer.RequiredSolutionInfoContainer.eCrmConnection.crmHosted;
                                    if (lnDoNotUseSourceType == InfoContainer.RequiredSolutionInfoContainer.eCrmConnection.crmHosted)
                                    {
                                        lbIgnored = false;
                                    }
                                }
                                else if (inCrmConnection.InitParameters.CrmConnectionType == Definitions.eCrmConnectionType.crmLive)
                                {
                                    lnDoNotUseSourceType = loSolutionInfo.IgnoreImportErrorForConnectionType & InfoContainer.RequiredSolutionInfoContainer.eCrmConnection.crmLive;
                                    if (lnDoNotUseSourceType == InfoContainer.RequiredSolutionInfoContainer.eCrmConnection.crmLive)
                                    {
                                        lbIgnored = false;
                                    }
                                }

                                if (Debugger.DebuggingIsActive && loDebugger != null)
                                {
                                    loDebugger.Information("\t\tSolution import error indicator: " + lbIgnored.ToString());
                                }

                                // Error Must be ignored:
                                if (lbIgnored == false)
                                {
                                    // For a failure cleared for this connection type, a set
                                    // ImportErrorAction records ImportErrorOriginalresult and
                                    // makes the result false without any dialog. Without an
                                    // action, a message is shown unless suppressed and the result
                                    // stays true, so the failed import counts as success.
                                    if (loSolutionInfo.ImportErrorAction != null)
                                    {
                                        if (Debugger.DebuggingIsActive && loDebugger != null)
                                        {
                                            loDebugger.Information("\t\tWe got a error for import, but we do have set an error action for that - which means the error is still considered to be ok.");
                                        }

                                        // just skip this and return negative - but do not set solution error
                                        loSolutionInfo.ImportErrorOriginalresult = true;
                                        lbReturn = false;
                                    }
                                    else
                                    {
                                        if (Debugger.DebuggingIsActive && loDebugger != null)
                                        {
                                            loDebugger.Information("\t\tWe trigger this message and stop working with the solutions.");
                                        }
                                        lcDoNotUseMessage = null;
                                        if (String.IsNullOrEmpty(loSolutionInfo.IgnoreImportErrorMessage))
                                        {
                                            // The default text is used when no
                                            // IgnoreImportErrorMessage is configured;
                                            // SupressImportErrorMessage hides the box but does not
                                            // change the result.
                                            lcDoNotUseMessage = "Error while importing solution " + inSolutionInfo.SolutionFile + "." + Environment.NewLine + "Import could not be resolved." + Environment.NewLine + "Would you like to repeat it and stop the search or ignore it?";
                                        }
                                        else
                                        {
                                            lcDoNotUseMessage = loSolutionInfo.IgnoreImportErrorMessage;
                                        }
                                        if (!loSolutionInfo.SupressImportErrorMessage)
                                        {
                                            MessageBox.Show(lcDoNotUseMessage, "Error on " + inCrmConnection.InitParameters.OrganisationName, MessageBoxButtons.OK);
                                        }
                                        lbReturn = true;
                                    }
                                }
                            }

                            // Import Install on return!
                            if (lbIgnored == true)
                            {
                                if (Debugger.DebuggingIsActive && loDebugger != null)
                                {
                                    loDebugger.Information("\tTrace: Error during Import of Solution");
                                    System.Diagnostics.Trace.WriteLine("\tTrace: Error during Import of Solution" + loExportedSolutionZip.ImportDetails.Data);
                                }

                                // With triggerEvents, OnSolutionProcessingFailed decides: a false
                                // return makes the result false, while true, or no handler at all,
                                // keeps it true. Without triggerEvents the result is false. The
                                // dialog below can still change it.
                                if (triggerEvents)
                                {
                                    if (OnSolutionProcessingFailed != null)
                                    {
                                        if (OnSolutionProcessingFailed(loExportedSolutionZip, loExportedSolutionZip.ImportDetails) == false)
                                        {
                                            lbReturn = false;
                                        }
                                    }
                                }
                                else
                                {
                                    lbReturn = false;
                                }

                                // The whole dialog block sits in a try with an empty catch, so an
                                // exception during a retry or the version lookup leaves lbReturn
                                // at the value decided above and is not reported.
                                try
                                {
                                    String lcCombinedMessage = String.Empty;
                                    lcCombinedMessage += @"Error while importing solution " + loSolutionInfo.SolutionFile + "." + Environment.NewLine + Environment.NewLine;
                                    lcCombinedMessage += "Import could not be resolved." + Environment.NewLine;
                                    lcCombinedMessage += "Unless the solution version is correct you should stop now and solve the import error." + Environment.NewLine + Environment.NewLine;
                                    lcCombinedMessage += "Would you like to repeat it and stop the search, abort or ignore it?" + Environment.NewLine;

                                    if(Debugger.DebuggingIsActive && loDebugger != null)
                                    {
                                        loDebugger.Information("\tInvalid import - show dialog now ");
                                    }
                                    // None remains when SupressImportErrorMessage is set, so no
                                    // branch below runs and the result stays as decided above.
                                    lnResult = DialogResult.None;

                                    if (!loSolutionInfo.SupressImportErrorMessage)
                                    {
                                        lnResult = MessageBox.Show(lcCombinedMessage, "User interaction needed for error in org " + inCrmConnection.InitParameters.OrganisationName, MessageBoxButtons.AbortRetryIgnore);
                                    }

                                    // Retry shows the import details form and then imports the
                                    // same package once more; on the protected path it passes
                                    // false for overwriting unmanaged customizations. The result
                                    // is then set purely from this second attempt, replacing the
                                    // handler's decision. A successful retry does not reach the
                                    // publish and security-role step, which runs only after a
                                    // first attempt without failure.
                                    if (lnResult == DialogResult.Retry)
                                    {
                                        if(Debugger.DebuggingIsActive && loDebugger != null)
                                        {
                                            loDebugger.Information("\tWe clicked RETRY on invalid solution import!");
                                        }
                                        FrmShowImport.ShowDialog(loExportedSolutionZip);
                                        if (loSolutionInfo.ImportAsProtected)
                                        {
                                            loReturnedJob = loExportedSolutionZip.ImportAsProtected(loExportedSolutionZip.Solution.UniqueName,
                                                loSolutionInfo.AddRibbonDiffXmlDepenencies, false);
                                        }
                                        else
                                        {
                                            loReturnedJob = loExportedSolutionZip.Import(true);
                                        }

                                        // A second failure is final: a message is shown, the
                                        // result is false, and no further attempt is offered.
                                        if (MsCrmExportedSolution.ImportJobFailed(loExportedSolutionZip.ImportDetails))
                                        {
                                            MessageBox.Show("Import failed after second try - quitting ...", inCrmConnection.InitParameters.OrganisationName);
                                            lbReturn = false;
                                        }
                                        else
                                        {
                                            // we have a success now
                                            lbReturn = true;
                                        }
                                    }
                                    else if (lnResult == DialogResult.Abort)
                                    {
                                        // Abort only shows the import details form; lbReturn keeps
                                        // the value decided above.
                                        if (Debugger.DebuggingIsActive && loDebugger != null)
                                        {
                                            loDebugger.Information("\tWe clicked ABORT on invalid solution import - we just show the import dialog.");
                                        }
                                        FrmShowImport.ShowDialog(loExportedSolutionZip);
                                    }
                                    else if (lnResult == DialogResult.Ignore)
                                    {
                                        // Ignore the error, but we will now compare the version ourselfs ...
                                        loInstalledSolution = MsCrmLiveSolution.RetrieveLatestSolutions(loExportedSolutionZip.Solution.UniqueName, inCrmConnection, false);
                                        // Ignore re-reads the installed solution and accepts the
                                        // failure only if its version reaches RequiredVersion.
                                        // Otherwise a message asks for a manual import and the
                                        // result keeps the value decided above.
                                        if (loInstalledSolution != null)
                                        {
                                            if (new Version(loInstalledSolution.Version) >= loSolutionInfo.RequiredVersion)
                                            {
                                                if (Debugger.DebuggingIsActive && loDebugger != null)
                                                {
                                                    loDebugger.Information("\tWe ignore the invalid solution import result - we determined the version correct after the import.");
                                                }
                                                lbReturn = true; // we set to true, since we found the solution in the correct version.
                                            }
                                            else
                                            {
                                                MessageBox.Show("The required solution you try to import is not in the in the installed version ! After the importing you need to import the main solution manually! Then continue with CRM Data Import");
                                            }
                                        }
                                        else
                                        {
                                            MessageBox.Show("It seems that the required solution you try to import is not present !  You need to import the main solution manually! Then continue with CRM Data Import");
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                        else
                        {
                            // NO IMPORT ERROR - WE got this far

                            if (loReturnedJob != null)
                            {
                                // Publishing and role assignment happen only after a first attempt
                                // that reported no failure and returned a job. Each name in
                                // RequiredSecurityRoles is passed to ApplySecurityRoleToAllUser in
                                // list order, and an exception from any of them reaches the outer
                                // catch and returns false.
                                loReturnedJob.Publish();


                                if (Debugger.DebuggingIsActive && loDebugger != null)
                                {
                                    loDebugger.Information("\tWe have security roles here: ");
                                }
                                foreach (String lcRequiredSecurityRole in loSolutionInfo.RequiredSecurityRoles)
                                {
                                    if (Debugger.DebuggingIsActive && loDebugger != null)
                                    {
                                        loDebugger.Information("\t\tTrying to apply security role: " + lcRequiredSecurityRole);
                                    }

                                    Roles.ApplySecurityRoleToAllUser(lcRequiredSecurityRole, inCrmConnection);

                                }
                            }
                            else
                            {
                                // No failure was reported, but no job was returned either. This is
                                // treated like a failed import and passed to OnSolutionProcessingFailed with
                                // null details.
                                if (triggerEvents)
                                {
                                    if (OnSolutionProcessingFailed != null)
                                    {
                                        if (OnSolutionProcessingFailed(loExportedSolutionZip, null) == false)
                                        {
                                            lbReturn = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // Without triggerEvents, a missing job always yields false.
                                    lbReturn = false;
                                }
                            }
                        }
                    }
                }

                if (Debugger.DebuggingIsActive && loDebugger != null)
                {
                    lcDebugTraceMessage = "Return value will be " + lbReturn.ToString();
                }

                // Reached by every path that did not return early; the value is true unless a
                // failure path above lowered it.
                return lbReturn;
            }
            catch (Exception loException)
            {
                // The exception and each nested inner exception are written to the debugger in
                // order from outermost to innermost, and the outermost one is stored in
                // loDebugger.LastException.
                if (Debugger.DebuggingIsActive && loDebugger != null)
                {
                    loDebugger.Error(loException);
                    loLastException = loException.InnerException;
                    while (loLastException != null)
                    {
                        loDebugger.InnerError(loLastException);
                        loLastException = loLastException.InnerException;
                    }
                    loDebugger.LastException = loException;
                }

                // With Debugger.ThrowOnException the exception goes to the caller instead of
                // becoming false; the finally block still closes the debugging session.
                if (Debugger.ThrowOnException)
                {
                    throw loException;
                }

                if (Debugger.DebuggingIsActive && loDebugger != null)
                {
                    lcDebugTraceMessage = "Error occured - return will be false";
                }

                // Any exception that is not rethrown becomes false; outImportDetails keeps
                // whatever was assigned before the throw.
                return false;
            }
            finally
            {
                // Runs on every exit, including early returns and a rethrow, and closes the member
                // debugging session opened at entry. lcDebugTraceMessage is set only at the final
                // return or in the catch, so early returns close it with an empty message.
                if (Debugger.DebuggingIsActive && loDebugger != null)
                {
                    loDebugger.StopMemberDebugging(lcDebugTraceMessage);
                }
            }
        }
        #endregion
    }
}
