/*
 * Runs one complete product installation against a Dynamics CRM organisation and returns a numeric
 * result code. It attaches the handler, then builds the install settings container, which an
 * optional hook may replace. An organisation is chosen by a preset name, by a connection dialog,
 * or by importing a registry file in silent mode. It then checks prerequisites and user rights,
 * verifies the required solutions, and applies security roles and the site map. On-premise web
 * sites, the settings entity, the configuration program and scheduled tasks follow, and the work
 * ends with a publish of all changes. The local variables `connection`, `connectionConfig`,
 * `installedNetVersionVerified` and `xDebugger` carry state between the stages. The handler is
 * attached first and detached in the `finally` block on every exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;
using ALVORIA.CrmDataProvider.MetaData;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System.IO;
using System.Diagnostics;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;

namespace ALVORIA.CrmDataProvider.InstallFramework
{
    public partial class InstallManager : IOrganizationBrowser
    {
        #region Installation

        /// <summary>
        /// Called by the calling installation code to do installation.
        /// </summary>
        [MethodName("StartInstallation")]
        private int StartInstallation(IInstallHandler InstallHandler)
        {
            // Set only when debugging is already active on entry. Every later member-level log
            // call checks it for null, so switching debugging on manually further down does not
            // add member-level logging.
            IDebugger xDebugger = null;

            // Starts as `installFailed`. Every early exit sets it to `installFailed` again before
            // returning, and only the normal end of the method replaces it with the container's
            // `ReturnCode`.
            int ret = installFailed;

            // Text handed to `StopMemberDebugging` in the `finally` block. It stays empty unless
            // one of the two result branches fills it, and both of them do so only while member
            // debugging is running.
            string debugResult = string.Empty;

            // Holds -1 until the container's `ReturnCode` is copied near the end. The outer catch
            // logs whatever value it holds at that moment, so an exception thrown earlier logs -1.
            int exitCode = -1;

            // Set only by the registry check in the interactive path for server products without a
            // preset organisation. It is read again later to decide whether the IIS web site is
            // created.
            bool installedNetVersionVerified = false;

            // Records that this method, not the caller, turned debugging on, so that the debug
            // output file is redirected further down.
            bool debuggingEnabledManually = false;

            // Written through the static debugger, which logs whether or not member debugging is
            // running.
            Debugger.StaticDebugger.Information("Entered StartInstallation");

            #region Enable Debugging

            // `StartMemberDebugging` is called only here. The matching `StopMemberDebugging` in
            // the `finally` block runs under the same `xDebugger` null check.
            if (Debugger.DebuggingIsActive)
                xDebugger = Debugger.UserDebugger.StartMemberDebugging();
            #endregion

            #region InstallHandler

            // Covers every step after member debugging starts. Exceptions not handled inside reach
            // the outer catch, and the `finally` block unwires the handler even on early returns.
            try
            {
                // Must run before callbacks such as `OnApplicationStart` and
                // `OnPrepareInstallInfoContainer` are used. `WireDown_ForConfigure` in `finally`
                // undoes it.
                WireUp_ForConfigure(InstallHandler);

                #region Enable Debugging
                // Switches debugging on for the rest of the run when it was off. Because
                // `xDebugger` stays null in that case, the effect is limited to static-debugger
                // messages and the redirected debug file.
                if (!Debugger.DebuggingIsActive)
                {
                    //Manually enabling debug mode
                    debuggingEnabledManually = true;
                    Debugger.DebuggingIsActive = true;
                }
                #endregion

                // The container returned here supplies the flags that drive every later branch,
                // such as `SilentInstall`, `RequiresCRM`, the required solutions, the roles, the
                // IIS sites and the scheduled tasks.
                InfoContainer.DefaultInstallContainer installContainer = OnApplicationStart();

                // The optional hook may return a replacement container. A null result keeps the
                // original, so the hook cannot remove the container.
                if (OnPrepareInstallInfoContainer != null)
                {
                    InfoContainer.DefaultInstallContainer preparedContainer = OnPrepareInstallInfoContainer(installContainer);

                    if (preparedContainer != null)
                        installContainer = preparedContainer;
                }

                // When `ShowProgressMessageBoxes` is set, each stage shows a modal message box
                // that blocks until the user closes it.
                if (installContainer.ShowProgressMessageBoxes)
                    MessageBox.Show("Starting connection to installation handler");

                // This first connection is built from the product and product type only, before
                // any organisation is known. It supplies the dialog and the product names for
                // messages. The interactive path replaces it once an organisation is chosen, while
                // the silent path keeps using it.
                var connection = ManagedConnection.GetManagedConnection(installContainer.InstallProduct, installContainer.InstallProductType, false, true);

                if (installContainer.ShowProgressMessageBoxes)
                    MessageBox.Show("Requested settings of the installation handler");

                // Registry path under HKLM that is used for `ShowErrors`, for the application
                // registry settings, and as the source of `InitParameters` after a silent registry
                // import.
                string appRootPath = DPRegistryController.ApplicationRegistryRoot;
                ManagedConnection.Instance.DebugMsg("for appRootPath: " + appRootPath);

                try
                {
                    // `OpenSubKey` returns null when the key does not exist, and `SetValue` then
                    // throws. The empty catch ignores that and any access error, so `ShowErrors`
                    // is written only when the key exists and can be opened for writing.
                    Registry.LocalMachine.OpenSubKey(appRootPath, true).SetValue("ShowErrors", "True");
                }
                catch
                {
                }

                // The debug output file is redirected to a fixed path only when this method turned
                // debugging on itself.
                if (debuggingEnabledManually)
                    Debugger.UserDebugger.DebugFileName = @"c:\debug.txt";


                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Successfully read the settings form the registry");

                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information(installContainer.ToString());

                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Requested choice of the user");

                Debugger.StaticDebugger.Information("Successfully read the settings form the registry");


                Debugger.StaticDebugger.Information(installContainer.ToString());


                // No "Requested choice" message with the product is logged when the product is
                // `AutoMerge`.
                if (connection.Product != eProduct.AutoMerge)
                    Debugger.StaticDebugger.Information("Requested choice of the user: Product=" + connection.Product);


                Debugger.StaticDebugger.Information("Successfully read the settings form the registry");

                Debugger.StaticDebugger.Information("Requested choice of the user");

                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Start of the installation dialogs");

                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Write the new installation registry settings to the registry");

                // Runs before the organisation settings are chosen or imported. Its counterpart
                // `AfterRetrieveInitParameters` runs after both the interactive and the silent
                // branch.
                BeforeRetrieveInitParameters(appRootPath);

                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("New installation registry settings written to the registry");

                if (Debugger.DebuggingIsActive && xDebugger != null)
                {
                    xDebugger.Information("Registry: Registry " + appRootPath);
                    xDebugger.Information("Registry: InstallDir " + DPRegistryController.ApplicationInstallationPath);
                    // `IntPtr.Size` is 8 in a 64-bit process and 4 in a 32-bit one, so this logs
                    // the bitness of the running installer process.
                    if (IntPtr.Size == 8)
                        xDebugger.Information("Registry: bool InstallOnly64 = true");
                    else
                        xDebugger.Information("Registry: bool InstallOnly64 = false");
                }



                // Filled from a preset organisation name, from the connection dialog, or from the
                // imported registry file. Both of its null outcomes end the installation before
                // `AfterRetrieveInitParameters` is reached.
                ALVORIA.CrmDataProvider.Helper.InitParameters connectionConfig = null;

                // The interactive branch chooses an organisation and checks prerequisites. The
                // silent branch takes everything from a registry file.
                if (!installContainer.SilentInstall)
                {
                    if (Debugger.DebuggingIsActive && xDebugger != null)
                        xDebugger.Information("Requesting user connection");

                    // A preset organisation name skips the dialog. The settings come from the
                    // active profile with only the organisation name overridden. The same preset
                    // also skips the .NET check, one registry rewrite and the creation of the IIS
                    // site later on.
                    if (!string.IsNullOrEmpty(installContainer.PresetInstallationOrganizationName))
                    {
                        if (Debugger.DebuggingIsActive && xDebugger != null)
                            xDebugger.Information("PresetInstallationOrganizationName is not empty. Preselecting the connection");

                        connectionConfig = new ALVORIA.CrmDataProvider.Helper.InitParameters(DPRegistryController.ActiveProfile);
                        connectionConfig.OrganisationName = installContainer.PresetInstallationOrganizationName;
                    }
                    else
                    {
                        // The dialog result may be null. That ends the installation below with the
                        // "Didn't receive connectionConfig object" log.
                        connectionConfig = connection.ShowConnectionDialog(false, null);
                    }

                    if (Debugger.DebuggingIsActive && xDebugger != null)
                        xDebugger.Information("User connection config selected");

                    if (connectionConfig != null)
                    {
                        // A product that cannot be installed online stops with an error box when a
                        // CRM Live connection was chosen. The user must run setup again with an
                        // on-premise organisation.
                        if (!installContainer.CanBeInstalledOnline)
                        {
                            if (connectionConfig.CrmConnectionType == ALVORIA.CrmDataProvider.Helper.Definitions.eCrmConnectionType.crmLive)
                            {
                                MessageBox.Show(connection.Product.ToString() + " " + connection.ProductType.ToString() + @" is not available for CRM Live/CRM Online.
Please use a connection to a CRM On-Premise organisation.

Please run this setup again.", "Information Exchange Platform - Error - " + connection.Product.ToString() + " " + connection.ProductType.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                ret = installFailed;
                                return ret;
                            }
                        }
                    }


                    if (connectionConfig != null)
                    {
                        #region ErrorHandling
                        // The .NET check runs only when all of the following hold: the product
                        // needs CRM or uses a web site with CRM, it is a server product, the
                        // connection is not CRM Live, and no organisation was preset. For example,
                        // a solution-type install or a CRM Live connection leaves
                        // `installedNetVersionVerified` false without reading the registry.
                        if ((installContainer.RequiresCRM) || (installContainer.UseWebSiteIfCRMPresent))
                        {
                            if ((installContainer.InstallProductType == eProductType.server) && (connectionConfig.CrmConnectionType != ALVORIA.CrmDataProvider.Helper.Definitions.eCrmConnectionType.crmLive))
                            {
                                if (string.IsNullOrEmpty(installContainer.PresetInstallationOrganizationName))
                                {
                                    try
                                    {
                                        if (Debugger.DebuggingIsActive && xDebugger != null)
                                            xDebugger.Information("Try to check of the .net version is equal or higher than 6");

                                        // The key reads the "Full" value under the v4.0 policy key
                                        // and parses it as a Version. The version must be at
                                        // least 4.6. A missing key, an empty value or an unparsable
                                        // value leaves the flag false. Parse errors are swallowed
                                        // by the empty catch.
                                        RegistryKey dotNetVersionKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\.NETFramework\policy\v4.0");

                                        if (dotNetVersionKey != null)
                                        {
                                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                                xDebugger.Information(".NET Full Framework is installed.");

                                            string key = dotNetVersionKey.GetValue("Full", string.Empty).ToString();

                                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                                xDebugger.Information("Result of the version check: " + key);

                                            if (!string.IsNullOrEmpty(key))
                                            {
                                                Version installedNET = new Version(key);

                                                // `Version` compares its components in order. A
                                                // value of "4.7" passes, while "4.5.2" fails because
                                                // its minor part 5 is below 6.
                                                if (installedNET >= new Version(4, 6))
                                                {
                                                    installedNetVersionVerified = true;

                                                    if (Debugger.DebuggingIsActive && xDebugger != null)
                                                        xDebugger.Information("Verified that the .net version is correct: " + key + " (Allowed >= 6)");
                                                }
                                                else
                                                {
                                                    if (Debugger.DebuggingIsActive && xDebugger != null)
                                                        xDebugger.Information("The .net version is lower than 6: " + key);
                                                }
                                            }
                                            else
                                            {
                                                if (Debugger.DebuggingIsActive && xDebugger != null)
                                                    xDebugger.Information("The registry key does not contain a value.");
                                            }

                                        }
                                        else
                                        {
                                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                                xDebugger.Information(".NET <= 4.0 Framework is installed. This is not allowed.");
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    if (Debugger.DebuggingIsActive && xDebugger != null)
                                        xDebugger.Information("Checked .net version check: Result: " + installedNetVersionVerified.ToString());

                                    // A failed or skipped version check stops the installation
                                    // only for products with `RequiresCRM`. Products that merely
                                    // use the web site continue, and the false flag later just
                                    // skips web site creation.
                                    if ((!installedNetVersionVerified) && (installContainer.RequiresCRM))
                                    {
                                        MessageBox.Show("The product " + connection.Product.ToString() + " " + connection.ProductType.ToString() +
                                        @" is only for CRM Provider available if the .NET Framework 4.6 or higher is installed.
Please install .NET Framework 4.6 or higher and retry setup.", "Information Exchange Platform - Error - " + connection.Product.ToString() + " " + connection.ProductType.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        ret = installFailed;
                                        return ret;
                                    }
                                }
                            }
                        }
                        #endregion
                    }

                    if (connectionConfig != null)
                    {
                        if (Debugger.DebuggingIsActive && xDebugger != null)
                            xDebugger.Information("Writing install path settings to the registry");

                        // The first registry write uses the profile from the chosen settings,
                        // before the organisation connection exists.
                        SetApplicationRegistry(appRootPath, installContainer.InstallLocation, connectionConfig.ActiveProfile);

                        // Drops the first connection. A new one is made for the picked profile and
                        // organisation; solution-only installs get it without the configuration
                        // checks.
                        connection = null;

                        // Non-solution products connect through `GetManagedConnectionForConfig`,
                        // which takes the organisation name and `RequiresPlugins`. Solution
                        // products use the plain factory with the profile and organisation name.
                        if (installContainer.InstallProductType != eProductType.solution)
                        {
                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                xDebugger.Information("Creating the managed connection to check if the product is already installed");

                            if (installContainer.ShowProgressMessageBoxes)
                                MessageBox.Show("Checking connection to installation organization");

                            connection = ManagedConnection.GetManagedConnectionForConfig(installContainer.InstallProduct, installContainer.InstallProductType,
                                true, installContainer.RequiresPlugins, connectionConfig.OrganisationName, false, false, false);
                        }
                        else
                        {
                            connection = ManagedConnection.GetManagedConnection(installContainer.InstallProduct, installContainer.InstallProductType,
                                connectionConfig.ActiveProfile, connectionConfig.OrganisationName);
                        }

                        // Either factory may return null. This is treated as a failed installation
                        // with no message box, only log entries.
                        if (connection == null)
                        {
                            #region Connection error
                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                xDebugger.Information("ERROR: Didn't receive connection object");

                            Debugger.StaticDebugger.Information("ERROR: Didn't receive connection object");

                            ret = installFailed;

                            return ret;

                            #endregion
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                xDebugger.Information("Writing install path settings to the registry of the new selected organisation");


                            //Update registry for new organisation
                            if (string.IsNullOrEmpty(installContainer.PresetInstallationOrganizationName))
                                SetApplicationRegistry(appRootPath, installContainer.InstallLocation, connection.InitParameters.ActiveProfile);

                        }

                    }
                    else
                    {
                        #region Connection nulls
                        if (Debugger.DebuggingIsActive && xDebugger != null)
                            xDebugger.Information("ERROR: Didn't receive connectionConfig object");

                        Debugger.StaticDebugger.Information("ERROR: Didn't receive connectionConfig object");
                        ret = installFailed;
                        return ret;
                        #endregion
                    }

                    // For server products, `DynamicsV9Verification` runs with `RunSilent`, and the
                    // registry is then rewritten with the connection's profile. An exception from
                    // either call ends the installation with `installFailed` and no log entry.
                    try
                    {
                        if (installContainer.InstallProductType == eProductType.server)
                        {
                            DynamicsV9Verification(connection, RunSilent);

                            // update registry for new organisation
                            SetApplicationRegistry(appRootPath, installContainer.InstallLocation, connection.InitParameters.ActiveProfile);
                        }
                    }
                    catch
                    {
                        ret = installFailed;

                        return ret;
                    }

                }
                else
                {
                    #region Silent install

                    // When a silent registry file is set and exists, `CheckForTransformFile` may
                    // return a replacement path, and an empty result keeps the original. Otherwise
                    // a search result replaces the property, even when that result is empty.
                    if ((!string.IsNullOrEmpty(installContainer.SilentRegistryFile)) &&
                        System.IO.File.Exists(installContainer.SilentRegistryFile))
                    {
                        string newRegistryFile = string.Empty;
                        SettingImportManager.CheckForTransformFile(installContainer.SilentRegistryFile, out newRegistryFile);

                        if (!string.IsNullOrEmpty(newRegistryFile))
                            installContainer.SilentRegistryFile = newRegistryFile;
                    }
                    else
                    {
                        //Try to find a registry file if the property wasn't set before
                        string foundRegistryFile = string.Empty;
                        SettingImportManager.SearchForRegistryFile(out foundRegistryFile);
                        installContainer.SilentRegistryFile = foundRegistryFile;
                    }


                    //Import the file
                    if ((!string.IsNullOrEmpty(installContainer.SilentRegistryFile)) &&
                        System.IO.File.Exists(installContainer.SilentRegistryFile))
                    {
                        // The import writes the file's settings into the registry.
                        // `InitParameters` is then read back from `appRootPath`, so the import has
                        // to come first.
                        DPRegistryController.ImportRegeditFile(installContainer.SilentRegistryFile);

                        // In the silent branch `connection` is not replaced, so all later CRM
                        // calls use the connection created at the start from product and type
                        // alone.
                        connectionConfig = new ALVORIA.CrmDataProvider.Helper.InitParameters(appRootPath);

                        SettingImportManager.CheckSilentProfileConnection(connectionConfig);
                    }
                    else
                    {
                        #region Connection error
                        if (Debugger.DebuggingIsActive && xDebugger != null)
                            xDebugger.Information("ERROR: SilentRegistryFile not defined");

                        Debugger.StaticDebugger.Information("ERROR: SilentRegistryFile not defined");

                        ret = installFailed;

                        return ret;
                        #endregion
                    }


                    #endregion
                }

                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Connecting to the installation organisation");

                // `connectionConfig` is non-null here in both branches, because each branch
                // returns earlier when it has no settings.
                AfterRetrieveInitParameters(connectionConfig);

                if (installContainer.ShowProgressMessageBoxes)
                    MessageBox.Show("End initialisation from install handler");


                // The CRM access check runs only when the container reports that the process is
                // not running as an administrative user.
                if (!installContainer.RunsAsAdministrativeUser)
                {
                    if (Debugger.DebuggingIsActive && xDebugger != null)
                        xDebugger.Information("Not running as administrative user");

                    #region Check if user is CRM admin

                    try
                    {
                        // Reads the current system user with all columns, only so that its
                        // `accessmode` attribute can be read.
                        Microsoft.Xrm.Sdk.Entity currentSystemUser = connection.CrmCommunicator.Retrieve(global::CrmDataProvider.CRMWebService.SystemUser.EntityLogicalName,
                            connection.CrmCommunicator.GetCurrentCrmUser().UserId, new Microsoft.Xrm.Sdk.Query.ColumnSet(true));

                        // An `accessmode` value of 0 is accepted. Any other value counts as
                        // lacking full CRM access, which leads to the warning below.
                        if (((Microsoft.Xrm.Sdk.OptionSetValue)currentSystemUser.Attributes["accessmode"]).Value != 0)
                        {
                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                xDebugger.Information("Problem with user permissions. User " + currentSystemUser.Id.ToString() + " - " + ((Microsoft.Xrm.Sdk.OptionSetValue)currentSystemUser.Attributes["accessmode"]).Value.ToString());

                            // Silent installs continue without asking. Interactively, answering No
                            // ends the installation. Any exception in this block, such as a failed
                            // retrieval, a missing attribute or a failed cast, is ignored and the
                            // installation continues.
                            if ((!installContainer.SilentInstall) && (MessageBox.Show("The current user has no full access to CRM. Do you want to continue the installation?",
                                    "Installation Warning", MessageBoxButtons.YesNo) == DialogResult.No))
                            {
                                #region CRM admin check failed

                                ret = installFailed;

                                return ret;

                                #endregion
                            }
                        }


                    }
                    catch
                    {
                    }

                    #endregion
                }


                #region Apply field security

                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Checking for field security");

                Dictionary<Guid, bool> securityList = null;

                // The hook may leave the list null, which skips the whole field security step.
                OnRequestAdditionalPrivileges(out securityList);

                if (securityList != null)
                {
                    if (Debugger.DebuggingIsActive && xDebugger != null)
                        xDebugger.Information("Field security list is not empty. Verifying privileges");

                    // Returns the entries whose privileges could not be confirmed. An empty result
                    // shows the success message, and otherwise the hook decides whether the
                    // installation continues.
                    Dictionary<Guid, bool> notOkSecurityList = PrivilegeManagement.VerifyFieldSecurityPrivilege(securityList, connection.CrmCommunicator.GetCurrentCrmUser().UserId, connection);

                    if (notOkSecurityList.Count <= 0)
                    {
                        FieldSecurityAppliedMessage.Show();
                    }
                    else
                    {
                        if (!OnContinueAdditionalPrivilegeCheckFailed(notOkSecurityList))
                        {
                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                xDebugger.Information("User has no permissions to apply field security. Installation failed");


                            Debugger.StaticDebugger.Information("User has no permissions to apply field security. Installation failed");

                            ret = installFailed;

                            return ret;
                        }
                    }
                }


                #endregion

                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Start verifying required solutions");

                if (installContainer.ShowProgressMessageBoxes)
                    MessageBox.Show("Verification of CRM version");


                // Required solutions are verified in container order. The first failure that is
                // not recovered ends the installation, so later solutions in the list are not
                // checked.
                foreach (InfoContainer.RequiredSolutionInfoContainer reqSolution in installContainer.RequiredSolutions)
                {
                    try
                    {
                        if (installContainer.ShowProgressMessageBoxes)
                            MessageBox.Show("Verification of required solution" + " from file " + reqSolution.SolutionFile);

                        try
                        {
                            // Errors from the notification are ignored so that they cannot fail
                            // the verification.
                            Instance.ShowNotification("Importing required solution: " + reqSolution.SolutionFile + " (this should take 30 seconds max!)" +
                            Environment.NewLine + "You will receive a success message when the import is done!", connection.ProductDisplayName, 30000);
                        }
                        catch
                        {
                        }

                        bool verificationSucceeded = ProcessSolutionVerification(reqSolution, true, connection);

                        // Recovery is attempted only when verification fails and an
                        // `ImportErrorAction` exists. If the action returns true, verification
                        // runs once more with the action temporarily set to null and then
                        // restored. If it returns false, the result becomes
                        // `ImportErrorOriginalresult`, which can turn the failure into a success.
                        if ((verificationSucceeded == false) && (reqSolution.ImportErrorAction != null))
                        {
                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                xDebugger.Information("Verification failed (required solution) for file " + reqSolution.SolutionFile);

                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                xDebugger.Information("Doing ImportErrorAction()");

                            if (reqSolution.ImportErrorAction(reqSolution, connection))
                            {
                                if (Debugger.DebuggingIsActive && xDebugger != null)
                                    xDebugger.Information("Verifying required solution from file again");

                                var importAction = reqSolution.ImportErrorAction;
                                reqSolution.ImportErrorAction = null;
                                verificationSucceeded = ProcessSolutionVerification(reqSolution, true, connection);
                                reqSolution.ImportErrorAction = importAction;


                                if (!verificationSucceeded)
                                    if (Debugger.DebuggingIsActive && xDebugger != null)
                                        xDebugger.Information("Verification failed 2nd time (required solution)");


                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && xDebugger != null)
                                    xDebugger.Information("ImportErrorAction returned false. Returning " + reqSolution.ImportErrorOriginalresult.ToString());

                                verificationSucceeded = reqSolution.ImportErrorOriginalresult;
                            }

                        }


                        // Both branches return `installFailed`. The only difference is that an
                        // interactive install also shows an error box.
                        if (verificationSucceeded == false)
                        {
                            #region Exit Installation
                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                xDebugger.Information("Verification failed (required solution) for file " + reqSolution.SolutionFile);
                            if (!installContainer.SilentInstall)
                            {
                                MessageBox.Show("Verification of the needed CRM version failed" + " from file " + reqSolution.SolutionFile, "Installation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                                ret = installFailed;

                                return ret;
                            }
                            else
                            {
                                ret = installFailed;

                                return ret;
                            }
                            #endregion
                        }
                    }
                    catch (Exception ex)
                    {
                        #region Exit Installation 2
                        if (Debugger.DebuggingIsActive && xDebugger != null)
                            xDebugger.Error("Verification failed (required solution) for file " + reqSolution.SolutionFile, ex);

                        // An exception from the verification, the recovery action or the retry is
                        // handled here in the same way as a failed verification, with the
                        // exception message added to the box.
                        if (!installContainer.SilentInstall)
                        {
                            MessageBox.Show("Verification of the needed CRM version failed" + " from file " + reqSolution.SolutionFile + Environment.NewLine + ex.Message, "Installation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            ret = installFailed;
                            return ret;
                        }
                        else
                        {
                            ret = installFailed;
                            return ret;
                        }
                        #endregion
                    }
                }

                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Done verifying required solutions");


                if (installContainer.ShowProgressMessageBoxes)
                    MessageBox.Show("Apply role settings");

                try
                {
                    // When roles are required, they are applied without asking. The question is
                    // shown only interactively, with at least one role, when roles are not
                    // required and `CommitSecurityRolesApplication` is set. For example,
                    // `Requires` set to false, `Commit` set to true and two roles lists both
                    // roles, and answering Yes applies them. In every other case with `Requires`
                    // false, no roles are applied.
                    bool verified = installContainer.RequiresSecurityRolesApplication;

                    if (!installContainer.SilentInstall && installContainer.SecurityRolesToApplyToAllUsers.Count > 0
                        && !installContainer.RequiresSecurityRolesApplication && installContainer.CommitSecurityRolesApplication)
                    {
                        string userList = "Do you want to apply the following security roles to all users?" + Environment.NewLine + Environment.NewLine;

                        foreach (string uiSecurityRolesToApply in installContainer.SecurityRolesToApplyToAllUsers)
                        {
                            userList += uiSecurityRolesToApply + Environment.NewLine;
                        }
                        userList += Environment.NewLine;
                        userList += "These settings are requirements for the correct work of the Information Exchange Platform!" + Environment.NewLine;
                        userList += "Please cancel if you want to apply the settings manually on your own!" + Environment.NewLine;
                        userList += "Click yes to apply all roles" + Environment.NewLine;
                        // Only Yes applies the roles. The dialog title uses the organisation name
                        // from the current connection.
                        verified = MessageBox.Show(userList, connection.InitParameters.OrganisationName + " - Information Exchange Platform - Question", MessageBoxButtons.YesNo) == DialogResult.Yes;
                    }


                    if (verified)
                    {
                        // Each role is applied independently. A failure for one role shows a
                        // warning in interactive installs and moves on to the next role, so role
                        // errors never fail the installation.
                        foreach (string securityRolesToApply in installContainer.SecurityRolesToApplyToAllUsers)
                        {
                            try
                            {
                                if (Debugger.DebuggingIsActive && xDebugger != null)
                                    xDebugger.Information("Retrieving security role " + securityRolesToApply);

                                // The role records are looked up by name and passed, together with
                                // that name, to the method that assigns them to all users.
                                global::CrmDataProvider.CRMWebService.Role[] roles = Roles.GetRole(securityRolesToApply, connection);

                                if (Debugger.DebuggingIsActive && xDebugger != null)
                                    xDebugger.Information("Applying security roles to all users");

                                Roles.ApplyBelmeTixSecurityRoleToAllUser(roles, securityRolesToApply, connection);
                            }
                            catch (Exception ex)
                            {
                                if (Debugger.DebuggingIsActive && xDebugger != null)
                                    xDebugger.Error("Retrieving security role " + securityRolesToApply + " to all users", ex);

                                if (!installContainer.SilentInstall)
                                {
                                    MessageBox.Show("Error while applying role to all users " + securityRolesToApply + ". This can happen if the user you logged in has no administrative rights. " +
                                       "Please contact an administrator with correct administrative rights and ask him to configure the settings by hand.", "Security role(s) Error - " +
                                       installContainer.InstallProduct.ToString() + " - Installation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors outside the per-role handling, for example while building the
                    // question, are also only warnings. This box is shown even in silent installs.
                    if (Debugger.DebuggingIsActive && xDebugger != null)
                        xDebugger.Error("Error while applying roles to all users", ex);

                    MessageBox.Show("Error while applying roles to all users. This can happen if the user you logged in has no administrative rights. " +
                      "Please contact an administrator with correct administrative rights and ask him to configure the settings by hand.", "Security role(s) Error - " +
                      installContainer.InstallProduct.ToString() + " - Installation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }







                if (installContainer.ShowProgressMessageBoxes)
                    MessageBox.Show("Site Mao update");

                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Checking if a Site Map update is needed");

                // `OnContinueRetrieveSitemap` is evaluated first, so the hook runs for every
                // product type. Its result is used only for non-solution products.
                if (OnContinueRetrieveSitemap() && installContainer.InstallProductType != eProductType.solution)
                {
                    if (Debugger.DebuggingIsActive && xDebugger != null)
                        xDebugger.Information("Retrieving Site Map");

                    ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap.SiteMap siteMap = Crm5.Solutions.SiteMap.SiteMap.RetrieveSitemap(connection);


                    if (installContainer.ShowProgressMessageBoxes)
                        MessageBox.Show("Site Map update AddSiteMapEntries() - to do start");

                    // The hook edits the retrieved site map in memory. `SaveAndPublishToCRM` then
                    // writes it back, so the hook must run before the save.
                    OnChangeSiteMap(siteMap);

                    siteMap.SaveAndPublishToCRM(connection);
                }



                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Publishing the changes to CRM");

                // IIS handling applies only to on-premise connections. CRM Live connections only
                // log a message.
                if (connection.InitParameters.CrmConnectionType != ALVORIA.CrmDataProvider.Helper.Definitions.eCrmConnectionType.crmLive)
                {
                    #region Create IIS for OnPremise


                    // Without a preset organisation, the web site is created when the .NET check
                    // passed and the product needs CRM or uses the web site. A `CreateWebSite`
                    // result other than `installSuccess` ends the installation. Without a passed
                    // check, `RequiresCRM` ends the installation with an error box, and any other
                    // product silently skips the web site.
                    if (string.IsNullOrEmpty(installContainer.PresetInstallationOrganizationName))
                    {
                        if (Debugger.DebuggingIsActive && xDebugger != null)
                            xDebugger.Information("Checking IIS installation");

                        if (installedNetVersionVerified)
                        {
                            if ((installContainer.RequiresCRM) || (installContainer.UseWebSiteIfCRMPresent))
                            {
                                if (CreateWebSite(installContainer.IISSites, xDebugger, -1) != installSuccess)
                                {
                                    ret = installFailed;
                                    return ret;
                                }
                            }
                        }
                        else
                        {
                            if (installContainer.RequiresCRM)
                            {
                                if (Debugger.DebuggingIsActive && xDebugger != null)
                                    xDebugger.Information("Error: a .net version lower than 4.0 is installed and no IIS website is installed");

                                MessageBox.Show("The product " + connection.Product.ToString() + " " + connection.ProductType.ToString() +
                                    @" is only for CRM Provider available if the .NET Framework 4.6 or higher is installed.
Please install .NET Framework 4.6 or higher and retry setup.", "Information Exchange Platform - Error - " + connection.Product.ToString() + " " + connection.ProductType.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                ret = installFailed;
                                return ret;
                            }
                        }
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive && xDebugger != null)
                            xDebugger.Information("Checking IIS installation: Preset organization: Not needed");


                        // With a preset organisation no site is created. For each site that wants
                        // a web page, the port of an existing default page is looked up, and only
                        // a positive result is stored in `AppliedPort`.
                        foreach (InfoContainer.IISSiteCreationContainer element in installContainer.IISSites)
                        {
                            if (element.CreateWebPage)
                            {
                                if (Debugger.DebuggingIsActive && xDebugger != null)
                                    xDebugger.Information("Checking for IIS default page");

                                int installedPort = -1;
                                if (element.OverrideWebSiteProduct.HasValue)
                                    installedPort = VirtualDirectoryHelper.VirtualDirectoryHelper.CheckProductDefaultPageExists(element.OverrideWebSiteProduct.Value);
                                else
                                    installedPort = VirtualDirectoryHelper.VirtualDirectoryHelper.CheckProductDefaultPageExists();

                                if (Debugger.DebuggingIsActive && xDebugger != null)
                                    xDebugger.Information("Checking for IIS default page: Result: " + installedPort);

                                if (installedPort > 0)
                                {
                                    if (Debugger.DebuggingIsActive && xDebugger != null)
                                        xDebugger.Information("The IIS default page was found");

                                    element.AppliedPort = installedPort;
                                }

                            }

                        }



                    }

                    #endregion
                }
                else
                {
                    if (Debugger.DebuggingIsActive && xDebugger != null)
                        xDebugger.Information("Found Dynamics CRM for Marketing CRM Live");
                }


                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Creating ESA");

                if (installContainer.ShowProgressMessageBoxes)
                    MessageBox.Show("Insert common ESA entries");


                // The settings entity, the port, the version information and the configuration
                // program are handled only for non-solution products.
                if (installContainer.InstallProductType != eProductType.solution)
                {
                    if (Debugger.DebuggingIsActive && xDebugger != null)
                        xDebugger.Information("Creating or retrieving the settings entity");

                    //Create the Settings Entity
                    SettingsEntity settings = SettingsEntity.CreateOrRetrieveSettingsEntity(installContainer.InstallProduct, connection);

                    if (installContainer.ShowProgressMessageBoxes)
                        MessageBox.Show("Retrieved ESA");

                    //Insert common values to the settings entity
                    OrganizationBrowser.Instance.InsertCommonValues(settings);

                    try
                    {
                        // The port is written only when the first IIS site has an `AppliedPort` of
                        // 0 or more and the setting is still empty, so an existing value is never
                        // overwritten. For example, 5000 is stored as "5000". Any exception in
                        // this step is ignored.
                        if ((installContainer != null) && (installContainer.IISSites.Count > 0) &&
                            (installContainer.IISSites[0].AppliedPort >= 0) &&
                            (string.IsNullOrEmpty(settings.GetValue("IEPDPPortNumber", string.Empty))))
                        {
                            settings.SetValue("IEPDPPortNumber", installContainer.IISSites[0].AppliedPort.ToString());
                        }

                    }
                    catch
                    {
                    }

                    if (installContainer.ShowProgressMessageBoxes)
                        MessageBox.Show("Issuing ESA");

                    //Issue
                    if (settings != null)
                    {
                        #region Issue the settings entity

                        // Each version field falls back to the literal "<empty>" when the settings
                        // entity has no value for it.
                        SolutionVersionInfo solutionInfo = new SolutionVersionInfo(settings.GetValue("VersionInformation.Product.Product", "<empty>"),
                            settings.GetValue("VersionInformation.Product.Version", "<empty>"), settings.GetValue("VersionInformation.Product.Suffix", "<empty>"));

                        // Subscribers see the version information before
                        // `CreateVersionInformation` writes the new version data.
                        if (OnSolutionVersionInfo != null)
                            OnSolutionVersionInfo(solutionInfo);

                        CreateVersionInformation(settings, installContainer, connection);

                        Titan.Settings.Validation.TraceMultipleSettings(connection, true);

                        ManagedConnectionCheck.CheckSettings(settings);
                        #endregion
                    }
                    else
                    {
                        #region ESA Creation failed
                        // This branch is reached only when the factory returned no settings
                        // entity. It runs the product check before failing the installation.
                        ManagedConnectionCheck.CheckProductAvailable();

                        if (Debugger.DebuggingIsActive && xDebugger != null)
                            xDebugger.Information("ERROR: ESA Creation failed!");

                        Debugger.StaticDebugger.Information("ERROR: ESA Creation failed!");

                        ret = installFailed;
                        return ret;
                        #endregion
                    }

                    if (installContainer.ShowProgressMessageBoxes)
                        MessageBox.Show("Done issuing");


                    #region Action Config
                    if (!installContainer.SilentInstall)
                    {

                        #region ConfigAction
                        if (Debugger.DebuggingIsActive && xDebugger != null)
                            xDebugger.Information("Executing actions after installation");

                        #region Start Config
                        // The readiness check runs before the configuration program is located or
                        // launched.
                        ManagedConnectionCheck.CheckInstallationReady();

                        Process configApp = new Process();

                        // A null `ConfigPath` becomes empty, so `Path.Combine` returns the install
                        // location itself. That path is a directory, which fails the file check
                        // below and triggers the search.
                        if (installContainer.ConfigPath == null)
                            installContainer.ConfigPath = string.Empty;

                        string configPath = Path.Combine(installContainer.InstallLocation, installContainer.ConfigPath);

                        if (Debugger.DebuggingIsActive && xDebugger != null)
                            xDebugger.Information("ConfigFile: " + configPath);

                        if (!System.IO.File.Exists(configPath))
                        {
                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                xDebugger.Information("ConfigFile not found at path. Searching for one in the install path");

                            // The search replaces `configPath` with its result. If nothing is
                            // found, the existence check below fails and the path-based readiness
                            // check runs instead.
                            HelpFunctions.HelpFunctions.SearchForConfigFile(configPath, out configPath);
                        }

                        if (System.IO.File.Exists(configPath))
                        {
                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                xDebugger.Information("ConfigFile found. Start executing");


                            configApp.StartInfo.FileName = configPath;

                            string config = string.Empty;
                            // The arguments are each preset parameter followed by a space, then
                            // the organisation name. For example, parameters "/a" and "/b" with
                            // organisation "Sales" give "/a /b Sales".
                            foreach (string installParam in installContainer.ParseToConfigBeforeOrganisationNameParameters)
                            {
                                config += installParam + " ";
                            }

                            config += connection.InitParameters.OrganisationName;


                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                xDebugger.Information("Arguments to config: " + config);

                            configApp.StartInfo.Arguments = config;
                            configApp.StartInfo.CreateNoWindow = false;
                            // With `UseShellExecute` set, the program is started through the
                            // Windows shell rather than as a direct child process with redirected
                            // streams.
                            configApp.StartInfo.UseShellExecute = true;
                            configApp.Start();

                            // Blocks only when `WaitForConfigExit` is set. Otherwise
                            // `CheckInstallationDone` runs right after the program starts.
                            if (installContainer.WaitForConfigExit)
                                configApp.WaitForExit();

                            if (Debugger.DebuggingIsActive && xDebugger != null)
                                xDebugger.Information("Arguments to config: Finished");

                            ManagedConnectionCheck.CheckInstallationDone();
                        }
                        else
                        {
                            // When no configuration file is found, the readiness check receives
                            // the path that was tried.
                            ManagedConnectionCheck.CheckInstallationReady(configPath);
                        }

                        #endregion

                        #endregion
                    }
                    #endregion
                }



                #region Scheduled tasks
                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Creating scheduled tasks if needed");

                // Scheduled tasks are handled for every product type and for silent installs
                // alike.
                if (installContainer.ScheduledTasks.Count > 0)
                {
                    try
                    {
                        if (Debugger.DebuggingIsActive && xDebugger != null)
                            xDebugger.Information("Verify SchedulerService is running");

                        // If this check throws, `OnStartTaskSchedulerFailed` is called, but task
                        // creation below still proceeds.
                        VerifyTaskSchedulerIsRunning();

                    }
                    catch
                    {
                        if (Debugger.DebuggingIsActive && xDebugger != null)
                            xDebugger.Information("Will not install scheduled tasks2");

                        OnStartTaskSchedulerFailed();
                    }


                    if (Debugger.DebuggingIsActive && xDebugger != null)
                        xDebugger.Information("Creating scheduled tasks");

                    // Each task is created separately. A failure is reported through the callback
                    // and the loop continues, so task errors never fail the installation.
                    foreach (InfoContainer.ScheduledTaskInfoContainer element in installContainer.ScheduledTasks)
                    {
                        try
                        {
                            CreateScheduledTask(element, installContainer.InstallLocation);
                            OnScheduledTaskCreationSuccess(element);
                        }
                        catch (Exception ex)
                        {
                            OnScheduledTaskCreationFailed(element, ex);
                        }
                    }
                }
                else
                {
                    if (Debugger.DebuggingIsActive && xDebugger != null)
                        xDebugger.Information("Will not install scheduled tasks3");
                }
                #endregion

                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Scheduled tasks processed");

                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Publishing all changes");

                // Publishes all customizations made above before the recommended uninstalls are
                // processed and the result is returned.
                ALVORIA.CrmDataProvider.Crm5.Solutions.MsCrmLiveSolution.PublishAll(connection);

                //Check if recommended uninstalls need to be done
                ProcessRecommendedUninstalls(installContainer, xDebugger);

                // Set the return value to the return code provided by the installation code.
                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Returning install result code");

                // The caller receives the container's `ReturnCode`, which may be any value, rather
                // than a fixed success constant.
                exitCode = installContainer.ReturnCode;

                if (Debugger.DebuggingIsActive && xDebugger != null)
                    debugResult = "Returning result: " + exitCode.ToString();

                ret = exitCode;

                return ret;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && xDebugger != null)
                {
                    xDebugger.Error(ex);

                    // Walks the whole chain of inner exceptions so that each nested cause is
                    // logged.
                    for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    {
                        xDebugger.InnerError(inner);
                    }

                    xDebugger.LastException = ex;
                }

                // When `ThrowOnException` is set, the exception leaves the method. The `finally`
                // block still unwires the handler and stops member debugging.
                if (Debugger.ThrowOnException)
                    throw ex;

                if (Debugger.DebuggingIsActive && xDebugger != null)
                    debugResult = "Returning result2: " + exitCode.ToString();

                ret = installFailed;

                return ret;
            }
            finally
            {
                // Runs on every exit path, including the early returns and a rethrown exception,
                // so the handler wired at the start is always unwired.
                WireDown_ForConfigure(InstallHandler);

                //Disable debugging mode
                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.StopMemberDebugging(debugResult);
            }

            #endregion
        }

        #endregion
    }
}
