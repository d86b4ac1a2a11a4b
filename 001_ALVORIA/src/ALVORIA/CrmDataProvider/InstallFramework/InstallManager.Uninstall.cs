/*
 * Uninstalls a product, either for the whole machine or for a limited set of organizations,
 * through hooks that subclasses or handlers can override. Uninstall builds the uninstall
 * container, checks the CRM connection and reads a registry flag. When the flag is set, it hands
 * off to the organization browser in upgrade mode and returns. Otherwise it runs the removal steps
 * in order: stop IIS app pools, launch a configuration program, walk the organizations, remove web
 * sites, delete solutions, then delete the registry key and scheduled tasks. The explicit
 * IOrganizationBrowser methods are the browser's callbacks and read the shared
 * defaultUninstallContainer field, which Uninstall sets only while the browser runs.
 * VerifyTaskSchedulerIsRunning is static and independent of the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.Helper;
using Microsoft.Win32;
using ALVORIA.CrmDataProvider.DPController;
using CrmDataProvider.CRMWebService;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Web.Administration;
using System.Threading;
using ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap;
using ALVORIA.CrmDataProvider.Crm5.Solutions;
using System.IO;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Crm.Sdk.Messages;
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.PerfectCoding;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;


namespace ALVORIA.CrmDataProvider.InstallFramework
{
    public partial class InstallManager : IOrganizationBrowser
    {
        /// <summary>
        /// Runs the uninstall in a fixed order, and most steps write a trace message through
        /// ManagedConnection.Instance.DebugMsg. The machine-wide steps (app pools, web sites,
        /// registry key, scheduled tasks) run only when the container's
        /// LimitUninstallToOrganisations is null or empty. The organization-level steps are skipped
        /// when the options dialog returns validationOnly. Exceptions are not caught at this level
        /// except inside the individual steps noted below, so an uncaught failure ends the
        /// uninstall after the finally block has run.
        /// </summary>
        public void Uninstall(ALVORIA.CrmDataProvider.InstallFramework.Interfaces.IUninstallHandler uninstallHandler)
        {
            ALVORIA.CrmDataProvider.InstallFramework.InfoContainer.DefaultUninstallContainer uninstallContainer = null;
            ManagedConnection connection = null;
            Boolean debugToFile;
            ALVORIA.CrmDataProvider.InstallFramework.InfoContainer.DefaultUninstallContainer processedContainer = null;

            try
            {
                // Paired with RemoveUpgradingUninstallListener in the finally block. Whatever is
                // attached here for this handler is detached on every exit path, including the
                // early returns below.
                WireUp_ForUninstall(uninstallHandler);
                // debugToFile records whether this call switched debugging on. Only in that case
                // is a debug file name assigned below, so a session that was already debugging
                // keeps its own file settings.
                debugToFile = false;
                if (!Debugger.DebuggingIsActive)
                {
                    debugToFile = true;
                    Debugger.DebuggingIsActive = true;
                }

                // The container returned here must not be null. No null check follows, and the
                // ApplicationPath assignment below would throw with a null container.
                uninstallContainer = OnApplicationUninstallStart();
                if (OnPrepareUninstallInfoContainer != null)
                {
                    // The hook may replace the container. A null result keeps the container built
                    // by OnApplicationUninstallStart().
                    processedContainer = OnPrepareUninstallInfoContainer(uninstallContainer);
                    if (processedContainer != null)
                    {
                        uninstallContainer = processedContainer;
                    }
                }
                // The handler's ApplicationPath is assigned after the prepare hook, so it
                // overrides any path that the hook or OnApplicationUninstallStart set.
                uninstallContainer.ApplicationPath = uninstallHandler.ApplicationPath;
                if (debugToFile)
                {
                    Debugger.UserDebugger.DebugFileName = dx.ars(-1282749396);
                }

                // In silent mode, or when IsBelmeTixAzureServer returns true for the product, the
                // method logs and returns before any connection is opened. Nothing is removed in
                // this case.
                if (RunSilent || IsBelmeTixAzureServer(uninstallContainer.UnInstallProduct))
                {
                    Debugger.StaticDebugger.Information(dx.ars(-1282749440));
                    return;
                }

                // The connection is chosen by product and product type from the container. It is
                // used for every CRM call that follows and is passed on to the organization
                // browser.
                connection = ManagedConnection.GetManagedConnection(uninstallContainer.UnInstallProduct, uninstallContainer.UnInstallProductType);

                try
                {
                    // Reading the current user serves as a connection probe. Any exception sends
                    // control to the catch block, which asks the user for new connection
                    // parameters instead of failing.
                    Guid currentUserId = connection.CrmCommunicator.GetCurrentCrmUser().UserId;
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282749187) + currentUserId.ToString());
                }
                catch
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282749274));
                    // A null result from the connection dialog means no new parameters were
                    // supplied. The uninstall then returns without changing anything, and the
                    // finally block still runs.
                    InitParameters connectionParameters = ManagedConnection.Instance.ShowConnectionDialog(false, connection.InitParameters, true);
                    if (connectionParameters != null)
                    {
                        ManagedConnection.Instance.DebugMsg(dx.ars(-1282751641));
                        // The connection is reset with the new parameters but is not probed again.
                        // A connection that still fails will surface at the first real CRM call
                        // further down.
                        connection.ResetConnection(connectionParameters);
                        ManagedConnection.Instance.DebugMsg(dx.ars(-1282751652));
                    }
                    else
                    {
                        ManagedConnection.Instance.DebugMsg(dx.ars(-1282751714));
                        return;
                    }
                }

                ManagedConnection.Instance.DebugMsg(dx.ars(-1282751496));

                string registryKeyName = DPRegistryController.ApplicationRegistryRoot;
                // The application registry key must exist. OpenSubKey returns null for a missing
                // key, and the GetValue call on the next line would then throw before any removal
                // step runs.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(registryKeyName, true);
                // GetValue uses its second argument as the default when the value is missing.
                // Boolean.Parse accepts only text that reads as true or false (case-insensitive),
                // so any other stored text throws here.
                Boolean isUninstall = Boolean.Parse(key.GetValue(dx.ars(-1282762701), dx.ars(-1282629533)).ToString());
                key.Close();
                ManagedConnection.Instance.DebugMsg(dx.ars(-1282751571));

                // A null or empty LimitUninstallToOrganisations means a full, machine-wide
                // uninstall. A list such as one organization name skips the app-pool stop here and
                // the other machine-wide steps further down.
                if (uninstallContainer.LimitUninstallToOrganisations == null || uninstallContainer.LimitUninstallToOrganisations.Count == 0)
                {
                    foreach (String webApplicationName in uninstallContainer.WebApplicationNames)
                    {
                        ManagedConnection.Instance.DebugMsg(dx.ars(-1282751901) + webApplicationName);
                        // The app pool is looked up per web application name. A null result,
                        // meaning no pool was found, skips stopping for that name.
                        ApplicationPool applicationPool = VirtualDirectoryHelper.VirtualDirectoryHelper.GetAppPoolForWebSite(webApplicationName);

                        if (applicationPool != null)
                        {
                            try
                            {
                                // A failure to stop one pool is logged with its stack trace, and
                                // the loop continues with the next web application.
                                applicationPool.Stop();
                            }
                            catch (Exception e)
                            {
                                ManagedConnection.Instance.DebugMsg(dx.ars(-1282751914) + e.Message + Environment.NewLine + e.StackTrace);
                            }
                            ManagedConnection.Instance.DebugMsg(dx.ars(-1282751998) + applicationPool.Name + dx.ars(-1282751975));
                        }
                    }
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282751759));
                }
                else
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282751828));
                }
                Boolean installationRestoreSucceeded = false;
                if (isUninstall)
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282752151));
                    // The browser runs only when OnContinueUpgradingUninstallListOrganizationsRequest() agrees and the container asks for the
                    // browser. OnContinueUpgradingUninstallListOrganizationsRequest() is evaluated first and is always called.
                    bool run = OnContinueUpgradingUninstallListOrganizationsRequest() && uninstallContainer.InvokeOrganizationBrowser;
                    if (run)
                    {
                        ManagedConnection.Instance.DebugMsg(dx.ars(-1282752167));
                        // This overload passes no limit list and no container, and
                        // defaultUninstallContainer is not set on this path. The callbacks in this
                        // mode rely on OnOrganizationHasSettings reading the same registry flag
                        // and stopping after its upgrade hook.
                        OrganizationBrowser.Instance.Start(this, connection);
                    }
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282752247));

                    // OnUpgradingUninstallFinished() runs before the early return whether or not the browser was started.
                    OnUpgradingUninstallFinished();
                    return;
                }

                ManagedConnection.Instance.DebugMsg(dx.ars(-1282752061));
                // Marks the start of the removal path. Everything after this point runs only when
                // the registry flag was false.
                OnRemoveUninstallStart();

                if (uninstallContainer.LimitUninstallToOrganisations == null || uninstallContainer.LimitUninstallToOrganisations.Count == 0)
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282752088));
                    // The options dialog is consulted for every product except the three listed.
                    // For those three, it is consulted only when ManagedConnection.globalOptions
                    // equals a fixed value. For one of those three products without that option,
                    // installationRestoreSucceeded stays false and the full removal runs.
                    if ((uninstallContainer.UnInstallProduct != eProduct.ActivityTools &&
                       uninstallContainer.UnInstallProduct != eProduct.GroupCalendar &&
                       uninstallContainer.UnInstallProduct != eProduct.AttachmentExtractor) ||
                       ManagedConnection.globalOptions == dx.ars(-1282748597))
                    {
                        ALVORIA.CrmDataProvider.Forms.UninstallOptionsDialog.eUninstallOption uninstallOption = UninstallOptionsDialog.UninstallOptions;
                        if (uninstallOption == UninstallOptionsDialog.eUninstallOption.cancelUninstall)
                        {
                            // Cancelling throws out of Uninstall. The finally block still calls
                            // RemoveUpgradingUninstallListener, and none of the later removal steps run.
                            throw new Exception(dx.ars(-1282752107));
                        }
                        // validationOnly sets installationRestoreSucceeded, which skips the
                        // configuration launch, the organization browser and the solution
                        // deletion. The machine-wide web-site, registry and scheduled-task steps
                        // still run for a full uninstall.
                        if (uninstallOption == UninstallOptionsDialog.eUninstallOption.validationOnly)
                        {
                            installationRestoreSucceeded = true;
                        }
                    }
                }
                else
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282752406));
                }
                if (!installationRestoreSucceeded)
                {
                    // This configuration program runs once, before the organization browser, and
                    // gets no organization name. The organization-aware variant is launched per
                    // organization from OnOrganizationHasSettings.
                    if (uninstallContainer.InvokeConfigOrganizationUnaware && uninstallContainer.ConfigPath != null)
                    {
                        ManagedConnection.Instance.DebugMsg(dx.ars(-1282752463));
                        BeforeLaunchConfig();
                        Process executableProcess = new Process();
                        // ConfigPath is resolved against the installation path. Path.Combine
                        // returns ConfigPath unchanged when it is already an absolute path.
                        String executableFilePath = Path.Combine(DPRegistryController.ApplicationInstallationPath, uninstallContainer.ConfigPath);
                        if (!File.Exists(executableFilePath))
                        {
                            ManagedConnection.Instance.DebugMsg(dx.ars(-1282752278) + executableFilePath);
                            // OnConfigurationNotFound may supply a different path through its out parameter. The
                            // existence check below is repeated on whatever path comes back.
                            OnConfigurationNotFound(executableFilePath, out executableFilePath);
                        }
                        if (File.Exists(executableFilePath))
                        {
                            ManagedConnection.Instance.DebugMsg(dx.ars(-1282752296) + executableFilePath);
                            executableProcess.StartInfo.FileName = executableFilePath;
                            String executableArguments = String.Empty;
                            // Each parameter is followed by the same separator string, so the
                            // argument line ends with a trailing separator. For parameters a and
                            // b, the result is a, separator, b, separator.
                            foreach (String argument in uninstallContainer.ParseToConfigBeforeOrganisationNameParameters)
                            {
                                executableArguments += argument + dx.ars(-1282668594);
                            }
                            ManagedConnection.Instance.DebugMsg(dx.ars(-1282752382) + executableArguments);
                            executableProcess.StartInfo.Arguments = executableArguments;
                            executableProcess.StartInfo.CreateNoWindow = false;
                            executableProcess.StartInfo.UseShellExecute = true;
                            executableProcess.Start();
                            // WaitForExit blocks the uninstall until the configuration program
                            // ends. AfterLaunchConfig therefore runs only after it exits, and the
                            // exit code is not checked.
                            executableProcess.WaitForExit();
                            AfterLaunchConfig();
                        }
                        else
                        {
                            // Reached when neither the original path nor the one returned by
                            // OnConfigurationNotFound exists. The uninstall carries on after this
                            // hook.
                            OnLaunchConfigFailed(executableFilePath);
                        }
                    }

                    // defaultUninstallContainer holds the container only while the browser runs, because the browser
                    // callbacks read their solution list and settings from it. It is cleared right
                    // after the browser returns.
                    defaultUninstallContainer = uninstallContainer;
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282750612));

                    if (uninstallContainer.InvokeOrganizationBrowser)
                    {
                        ManagedConnection.Instance.DebugMsg(dx.ars(-1282752167));
                        // Passes the limit list and the container to the browser, which calls back
                        // into the IOrganizationBrowser methods below. Those callbacks read
                        // defaultUninstallContainer, which must still be set at this point.
                        OrganizationBrowser.Instance.Start(this, connection, uninstallContainer.LimitUninstallToOrganisations, defaultUninstallContainer);
                    }
                    defaultUninstallContainer = null;
                }
                else
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282750685));
                }

                ManagedConnection.Instance.DebugMsg(dx.ars(-1282750487));

                if (uninstallContainer.LimitUninstallToOrganisations == null || uninstallContainer.LimitUninstallToOrganisations.Count == 0)
                {
                    foreach (string virtualDirectoryName in uninstallContainer.WebApplicationNames)
                    {
                        ManagedConnection.Instance.DebugMsg(dx.ars(-1282750497) + virtualDirectoryName);
                        // A web site that RemoveWebSite reports as not removed is logged, and the
                        // loop moves on to the next name without stopping the uninstall.
                        if (!VirtualDirectoryHelper.VirtualDirectoryHelper.RemoveWebSite(virtualDirectoryName))
                        {
                            ManagedConnection.Instance.DebugMsg(dx.ars(-1282750584) + virtualDirectoryName + dx.ars(-1282750858));
                            continue;
                        }
                        ManagedConnection.Instance.DebugMsg(dx.ars(-1282750894) + virtualDirectoryName + dx.ars(-1282750928));
                    }
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282750955));
                }
                else
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282750773));
                }

                if (!installationRestoreSucceeded)
                {

                    // Solutions are deleted here only when no organization browser ran, using the
                    // connection's own organization. With the browser, the per-organization
                    // deletion happens in OnOrganizationFoundForDeletion instead.
                    if (!uninstallContainer.InvokeOrganizationBrowser)
                    {
                        ManagedConnection.Instance.DebugMsg(dx.ars(-1282750819));
                        foreach (var sln in uninstallContainer.RemoveSolutions)
                        {
                            // A null result means the solution is not present, and it is only
                            // logged. The Delete call here has no try block, so a failing delete
                            // ends Uninstall and skips the registry and scheduled-task steps.
                            Solution solutionInstall = MsCrmLiveSolution.RetrieveLatestSolutions(sln, connection, false);
                            if (solutionInstall != null)
                            {
                                ManagedConnection.Instance.DebugMsg(dx.ars(-1282751159) + solutionInstall.UniqueName + dx.ars(-1282655899) + solutionInstall.Version);
                                connection.CrmCommunicator.Delete(dx.ars(-1282558720), solutionInstall.Id);
                                continue;
                            }
                            ManagedConnection.Instance.DebugMsg(dx.ars(-1282751188) + sln);
                        }
                        // Publishing runs whenever the list is non-empty, even if none of the
                        // solutions were found. The response is not inspected.
                        if (uninstallContainer.RemoveSolutions.Count > 0)
                        {
                            ManagedConnection.Instance.DebugMsg(dx.ars(-1282751212));
                            PublishAllXmlRequest publishAllXmlRequest = new PublishAllXmlRequest();
                            PublishAllXmlResponse publishAllXmlResponse = (PublishAllXmlResponse)connection.CrmCommunicator.Execute(publishAllXmlRequest);
                        }
                    }
                }
                else
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282750773));
                }

                ManagedConnection.Instance.DebugMsg(dx.ars(-1282751024) + registryKeyName);

                if (uninstallContainer.LimitUninstallToOrganisations == null || uninstallContainer.LimitUninstallToOrganisations.Count == 0)
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282751049) + registryKeyName);
                    try
                    {
                        // PreserverRegistry keeps the application key. Otherwise DeleteSubKey
                        // throws when the key has subkeys or no longer exists, and that exception
                        // is only logged.
                        if (!uninstallContainer.PreserverRegistry)
                        {
                            Registry.LocalMachine.DeleteSubKey(registryKeyName);
                        }
                        else
                        {
                            ManagedConnection.Instance.DebugMsg(dx.ars(-1282751364));
                        }
                    }

                    catch (Exception e)
                    {
                        ManagedConnection.Instance.DebugMsg(dx.ars(-1282751488) +
                            e.Message);
                    }
                }
                else
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282751254) + registryKeyName);
                }
                if (uninstallContainer.LimitUninstallToOrganisations == null || uninstallContainer.LimitUninstallToOrganisations.Count == 0)
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282751299));
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282745529));

                    try
                    {
                        // The scheduler object is created only when there are task names. With
                        // zero names the loop below never runs, so the null scheduler is never
                        // used.
                        TaskScheduler.ScheduledTasks scheduler = null;
                        if (uninstallContainer.ScheduledTaskNames.Count > 0)
                            scheduler = new TaskScheduler.ScheduledTasks();

                        foreach (string scheduledTaskName in uninstallContainer.ScheduledTaskNames)
                        {
                            // A failure to delete one task is logged by name, and the remaining
                            // tasks are still tried. Errors outside the loop are caught by the
                            // outer handler.
                            try
                            {
                                ManagedConnection.Instance.DebugMsg(dx.ars(-1282745562) +
                                    scheduledTaskName);
                                scheduler.DeleteTask(scheduledTaskName);
                            }
                            catch (Exception)
                            {
                                ManagedConnection.Instance.DebugMsg(dx.ars(-1282745593) + scheduledTaskName);
                            }
                        }
                        ManagedConnection.Instance.DebugMsg(dx.ars(-1282745364));
                    }

                    catch (Exception e)
                    {
                        ManagedConnection.Instance.DebugMsg(dx.ars(-1282745388) + e.Message);
                    }
                }
                else
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282745464));
                }

                ManagedConnection.Instance.DebugMsg(dx.ars(-1282745764));
                // Receives the final container, including any replacement made by the prepare
                // hook.
                OnRemoveUninstallFinish(uninstallContainer);

                ManagedConnection.Instance.DebugMsg(dx.ars(-1282745843));
            }
            finally
            {
                // RemoveUpgradingUninstallListener runs on every exit, including the early returns and thrown exceptions.
                RemoveUpgradingUninstallListener(uninstallHandler);
            }
        }

        /// <summary>
        /// Browser callback for each organization during removal, reading its settings from
        /// defaultUninstallContainer. With a non-empty limit list, organizations whose UniqueName
        /// is not in it are skipped; the match is exact List.Contains. For example, with the list
        /// [orgA], orgB is only logged and orgA is processed.
        /// </summary>
        void ALVORIA.CrmDataProvider.InstallFramework.Interfaces.IOrganizationBrowser.OnOrganizationFoundForDeletion(OrganizationDetail inOrganization, ManagedConnection connection)
        {
            ManagedConnection.Instance.DebugMsg(dx.ars(-1282750819));
            if (defaultUninstallContainer.LimitUninstallToOrganisations != null &&
                defaultUninstallContainer.LimitUninstallToOrganisations.Count > 0 &&
                !defaultUninstallContainer.LimitUninstallToOrganisations.Contains(inOrganization.UniqueName))
            {
                ManagedConnection.Instance.DebugMsg(dx.ars(-1282745624) + inOrganization.UniqueName + dx.ars(-1282745636));
            }
            else
            {
                Boolean anySolutionRemoved = false;

                foreach (var sln in defaultUninstallContainer.RemoveSolutions)
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282745720) + sln);
                    Solution solutionInstall = MsCrmLiveSolution.RetrieveLatestSolutions(sln, connection, false);
                    if (solutionInstall != null)
                    {
                        // OnContinueDeleteSolutionRequest decides for each organization whether this found solution is
                        // removed. A solution that is not found is only logged.
                        if (OnContinueDeleteSolutionRequest(inOrganization, solutionInstall, defaultUninstallContainer))
                        {
                            ManagedConnection.Instance.DebugMsg(dx.ars(-1282751159) + solutionInstall.UniqueName + dx.ars(-1282655899) + solutionInstall.Version);
                            try
                            {
                                // A failed delete is logged, and anySolutionRemoved is still set
                                // afterwards. An approved but failed deletion therefore still
                                // triggers the publish below.
                                connection.CrmCommunicator.Delete(dx.ars(-1282558720), solutionInstall.Id);
                            }
                            catch (Exception e)
                            {
                                ManagedConnection.Instance.
                                    DebugMsg(dx.ars(-1282751159) + solutionInstall.UniqueName + dx.ars(-1282655899) +
                                    solutionInstall.Version + dx.ars(-1282745997) + e.Message);
                            }
                            anySolutionRemoved = true;
                        }
                        continue;
                    }
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282751188) + sln);
                }
                // Publishing needs at least one solution that was found and approved for deletion.
                // For example, with two listed solutions and neither found in this organization,
                // nothing is published.
                Boolean publishAll = anySolutionRemoved && defaultUninstallContainer.RemoveSolutions.Count > 0;
                if (publishAll)
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282751212));
                    PublishAllXmlRequest publishAllXmlRequest = new PublishAllXmlRequest();
                    PublishAllXmlResponse publishAllXmlResponse = (PublishAllXmlResponse)connection.CrmCommunicator.Execute(publishAllXmlRequest);
                }
            }
        }

        void ALVORIA.CrmDataProvider.InstallFramework.Interfaces.IOrganizationBrowser.OnSolutionVersionInfo(OrganizationDetail inOrganization, SolutionVersionInfo versionInfo)
        {
            // Forwards the version info only when a subscriber is attached. The organization
            // argument is not passed on.
            if (OnSolutionVersionInfo != null)
            {
                OnSolutionVersionInfo(versionInfo);
            }
        }

        /// <summary>
        /// Browser callback for each organization that has a settings entity. When the registry
        /// upgrade flag is false, the steps run in this order: the removal hook, the
        /// organization-aware configuration program, the sitemap edit, and removal of the settings
        /// entity. When the entity removed was the last relevant one, a cleanup step offers to
        /// delete a fixed solution.
        /// </summary>
        void ALVORIA.CrmDataProvider.InstallFramework.Interfaces.IOrganizationBrowser.OnOrganizationHasSettings(OrganizationDetail inOrganization, ALVORIA.CrmDataProvider.Titan.Settings.SettingsEntity inSettings)
        {
            Solution solutionInstall;
            ManagedConnection connection;
            Process executableProcess;
            String configFile;

            string keyName = DPRegistryController.ApplicationRegistryRoot;
            RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName, true);

            // This is the same registry flag as in Uninstall. When it is set, only tracing and OnUpgradingUninstallOrganizationHasSettings
            // run for this organization, and the rest of the method is skipped.
            Boolean isUninstall = Boolean.Parse(key.GetValue(dx.ars(-1282762701), dx.ars(-1282629533)).ToString());

            if (isUninstall)
            {
                Validation.TraceMultipleSettings(inSettings.ParsedConnection, true);
                OnUpgradingUninstallOrganizationHasSettings(inOrganization, inSettings);
                return;
            }
            else
            {
                OnRemoveUninstallOrganizationHasSettings(inOrganization, inSettings);
            }

            // The null check lets this callback run when the browser was started without a
            // container. In that case the configuration launch is skipped.
            if (defaultUninstallContainer != null
                && defaultUninstallContainer.InvokeConfigOrganizationAware)
            {
                BeforeLaunchConfigForOrganization(inOrganization);
                executableProcess = new Process();
                // A null ConfigPath is turned into an empty string so that Path.Combine gets a
                // string. The result then names the installation folder itself, which File.Exists
                // reports as missing, so onConfigurationNotFoundForOrganization is consulted.
                if (defaultUninstallContainer.ConfigPath == null) defaultUninstallContainer.ConfigPath = String.Empty;
                configFile = System.IO.Path.Combine(DPRegistryController.ApplicationInstallationPath, defaultUninstallContainer.ConfigPath);
                if (!System.IO.File.Exists(configFile))
                {
                    onConfigurationNotFoundForOrganization(inOrganization, configFile, out configFile);
                }
                if (System.IO.File.Exists(configFile))
                {
                    executableProcess.StartInfo.FileName = configFile;
                    string arguments = String.Empty;
                    foreach (String argument in defaultUninstallContainer.ParseToConfigBeforeOrganisationNameParameters)
                    {
                        arguments += (argument + dx.ars(-1282668594));
                    }
                    // The organization's unique name is appended last, after the separated
                    // parameters. For parameters a and b, the arguments are a, separator, b,
                    // separator, then the organization name.
                    arguments += inOrganization.UniqueName;
                    executableProcess.StartInfo.Arguments = arguments;
                    executableProcess.StartInfo.CreateNoWindow = false;
                    executableProcess.StartInfo.UseShellExecute = true;
                    executableProcess.Start();
                    executableProcess.WaitForExit();
                    // As with the organization-unaware launch, the follow-up hook runs only after
                    // the program exits, and its exit code is ignored.
                    afterLaunchConfigForOrganization(inOrganization);
                }
                else
                {
                    onLaunchConfigFailedForOrganization(inOrganization, configFile);
                }
            }


            // When the hook agrees, the sitemap is retrieved, handed to onRemoveSiteMap for
            // editing, then saved and published through the organization's parsed connection.
            if (OnContinueRetrieveSitemap())
            {
                Crm5.Solutions.SiteMap.SiteMap siteMap = Crm5.Solutions.SiteMap.SiteMap.RetrieveSitemap(inSettings.ParsedConnection);
                onRemoveSiteMap(siteMap);
                siteMap.SaveAndPublishToCRM(inSettings.ParsedConnection);
            }

            if (OnContinueRemoveSettingsEntityRequest())
            {
                connection = inSettings.ParsedConnection;

                ManagedConnection.Instance.DebugMsg(dx.ars(-1282746045));
                // Remove runs before Items, so the list below shows the settings entities that
                // remain for this organization after this one is gone.
                SettingsEntity.Remove(inSettings);
                ManagedConnection.Instance.DebugMsg(dx.ars(-1282746071));

                List<SettingsEntity> settingsEntities = SettingsEntity.Items(connection, false, false, null, null, null);

                // True when no entities remain, or when exactly one remains and its product is
                // Plugin. For example, 0 remaining gives true, 1 Plugin gives true, 1 of another
                // product gives false, and 2 or more give false.
                Boolean lastPluginSettingsTitanNode = settingsEntities.Count < 2;
                if (lastPluginSettingsTitanNode)
                    if (settingsEntities.Count > 0)
                        lastPluginSettingsTitanNode = settingsEntities[0].Product == eProduct.Plugin;

                ManagedConnection.Instance.DebugMsg(dx.ars(-1282745877));

                // For an AutoMerge connection, the count-based result is replaced. It becomes true
                // unless some remaining product is outside the three listed values. For example,
                // remaining Plugin and AutoMerge keep it true, while any other eProduct value
                // makes it false.
                if (connection.Product == eProduct.AutoMerge)
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282745893));
                    List<eProduct> products = new List<eProduct>();
                    foreach (SettingsEntity settingsEntity in settingsEntities)
                    {
                        ManagedConnection.Instance.DebugMsg(dx.ars(-1282745983) + settingsEntity.Product);
                        products.Add(settingsEntity.Product);
                    }
                    lastPluginSettingsTitanNode = true;
                    foreach (eProduct product in products)
                    {
                        if (product != eProduct.AutoMerge &&
                            product != eProduct.DocumentsCorePack &&
                            product != eProduct.Plugin)
                        {
                            ManagedConnection.Instance.DebugMsg(dx.ars(-1282746246) + product);
                            lastPluginSettingsTitanNode = false;
                            break;
                        }
                    }
                }

                ManagedConnection.Instance.DebugMsg(dx.ars(-1282746365) + lastPluginSettingsTitanNode.ToString());

                // Only when no other relevant product remains does the cleanup run: publish all
                // customizations, pause, look up a fixed solution, and ask the user before
                // deleting it.
                if (lastPluginSettingsTitanNode)
                {
                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282746149));

                    PublishAllXmlRequest publishAllXmlRequest = new PublishAllXmlRequest();
                    PublishAllXmlResponse publishAllXmlResponse = (PublishAllXmlResponse)(inSettings.ParsedConnection.CrmCommunicator.Execute(publishAllXmlRequest));


                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282746187));

                    // Pauses five seconds between the publish and the solution lookup. The call
                    // blocks the calling thread.
                    System.Threading.Thread.Sleep(5000);

                    ManagedConnection.Instance.DebugMsg(dx.ars(-1282744462));

                    solutionInstall = MsCrmLiveSolution.RetrieveLatestSolutions(dx.ars(-1282719530), connection, false);
                    if (solutionInstall != null)
                    {
                        // The dialog defaults to Button2, the No button, so pressing Enter does
                        // not delete. Only an explicit Yes starts the deletion.
                        if (MessageBox.Show(
                            dx.ars(-1282744524) +
                            inOrganization.FriendlyName +
                            dx.ars(-1282717919) +
                            inOrganization.UniqueName + dx.ars(-1282649726) + Environment.NewLine + Environment.NewLine +
                            dx.ars(-1282744349) +
                            solutionInstall.UniqueName +
                            dx.ars(-1282717919) +
                            solutionInstall.Version +
                            dx.ars(-1282744324)
                            + Environment.NewLine +
                            dx.ars(-1282744411) + Environment.NewLine +
                            dx.ars(-1282744786),
                            defaultUninstallContainer.UnInstallProduct.ToString() + dx.ars(-1282744588),
                            MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {

                            ManagedConnection.Instance.DebugMsg(dx.ars(-1282751159) + solutionInstall.UniqueName + dx.ars(-1282655899) + solutionInstall.Version + dx.ars(-1282655899) + solutionInstall.Id.ToString());
                            try
                            {
                                // This is the first delete attempt. On failure the code waits 15
                                // seconds, retrieves the solution again and retries once. If that
                                // retry also throws, it falls into a loop that asks the user.
                                connection.CrmCommunicator.Delete(dx.ars(-1282558720), solutionInstall.Id);
                            }
                            catch (Exception e)
                            {
                                ManagedConnection.Instance.DefaultDebugger.Error(dx.ars(-1282744661), e);
                                ManagedConnection.Instance.DebugMsg(dx.ars(-1282751159) + solutionInstall.UniqueName + dx.ars(-1282655899) + solutionInstall.Version + dx.ars(-1282745997) + e.Message);
                                ManagedConnection.Instance.DebugMsg(dx.ars(-1282746187));
                                System.Threading.Thread.Sleep(15000);
                                try
                                {
                                    // The solution is retrieved again before the retry. A null
                                    // result means it no longer exists, and no second delete is
                                    // attempted.
                                    solutionInstall = MsCrmLiveSolution.RetrieveLatestSolutions(dx.ars(-1282719530), connection, false);
                                    if (solutionInstall != null)
                                    {
                                        connection.CrmCommunicator.Delete(dx.ars(-1282558720), solutionInstall.Id);
                                    }
                                }
                                catch (Exception e3)
                                {
                                    ManagedConnection.Instance.DefaultDebugger.Error(dx.ars(-1282744681), e3);

                                    // Repeats for as long as the user answers Yes. Each Yes resets
                                    // the connection and tries the delete again, and failures are
                                    // only logged. A successful delete does not leave the loop;
                                    // only a No answer ends it.
                                    while (MessageBox.Show(
                                    new StringBuilder(dx.ars(-1282744524))
                                        .Append(inOrganization.FriendlyName)
                                        .Append(dx.ars(-1282717919))
                                        .Append(inOrganization.UniqueName).Append(dx.ars(-1282649726))
                                        .Append(Environment.NewLine).Append(Environment.NewLine)
                                        .Append(dx.ars(-1282745043))
                                        .Append(solutionInstall.UniqueName)
                                        .Append(dx.ars(-1282717919))
                                        .Append(solutionInstall.Version)
                                        .Append(dx.ars(-1282745060))
                                        .Append(Environment.NewLine)
                                        .Append(dx.ars(-1282744854)).ToString(),
                                    defaultUninstallContainer.UnInstallProduct.ToString() + dx.ars(-1282744952),
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                                    {
                                        try
                                        {
                                            // The parameterless ResetConnection runs before each
                                            // user-confirmed attempt, so every retry uses a
                                            // freshly reset connection.
                                            connection.ResetConnection();
                                            connection.CrmCommunicator.Delete(dx.ars(-1282558720), solutionInstall.Id);
                                        }
                                        catch (Exception e2)
                                        {
                                            ManagedConnection.Instance.DefaultDebugger.Error(dx.ars(-1282745024), e2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always answers false, so no organization gets a settings entity created during
        /// uninstall.
        /// </summary>
        bool ALVORIA.CrmDataProvider.InstallFramework.Interfaces.IOrganizationBrowser.OnContinueOrganizationCreateSettingsRequest(OrganizationDetail inOrganization)
        {
            return false;
        }

        /// <summary>
        /// Intentionally empty, because settings creation is always declined above.
        /// </summary>
        void ALVORIA.CrmDataProvider.InstallFramework.Interfaces.IOrganizationBrowser.OnOrganizationSettingsCreated(OrganizationDetail inOrganization, SettingsEntity inSettings)
        {
        }

        void ALVORIA.CrmDataProvider.InstallFramework.Interfaces.IOrganizationBrowser.NoOrganizationsFound()
        {
            // Forwards to the class's own NoOrganizationsFound member, which is not part of the
            // interface.
            NoOrganizationsFound();
        }

        /// <summary>
        /// Always returns false, so solution verification is declined for every organization.
        /// </summary>
        public bool OnContinueVerifySolutionsForOrganisation(OrganizationDetail inOrganization)
        {
            return false;
        }

        /// <summary>
        /// Invokes a WMI method on a fixed management path with a single string argument. It then
        /// runs a program from the Windows directory with fixed arguments and waits for it to exit.
        /// A failure in the WMI step is logged and does not stop the process launch. A failure in
        /// the launch goes to the outer catch.
        /// </summary>
        [MethodName("VerifyTaskSchedulerIsRunning")]
        public static void VerifyTaskSchedulerIsRunning()
        {
            IDebugger debugger = null;
            // A member debugger exists only when debugging is active at entry. Every later log
            // call checks both the active flag and the debugger, because debugging can be switched
            // off in between.
            if (Debugger.DebuggingIsActive) debugger = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282745223), null);
            try
            {
                try
                {
                    System.Management.ManagementObject slnservice = new System.Management.ManagementObject(new System.Management.ManagementPath(dx.ars(-1282745252)));
                    object[] args = new object[1];
                    args[0] = dx.ars(-1282745344);
                    slnservice.InvokeMethod(dx.ars(-1282745328), args);
                }
                catch (Exception e)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (debugger != null) debugger.Error(dx.ars(-1282745110), e);
                    }
                }

                Process readmeProcess = new Process();
                readmeProcess.StartInfo.FileName = System.IO.Path.Combine(WinAPIExternals.WindowsDirectory, dx.ars(-1282745133));
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1282745174) + readmeProcess.StartInfo.FileName);
                readmeProcess.StartInfo.Arguments = dx.ars(-1282745210);
                readmeProcess.StartInfo.CreateNoWindow = false;
                readmeProcess.StartInfo.UseShellExecute = true;
                readmeProcess.Start();
                readmeProcess.WaitForExit();

                // A non-zero exit code is only logged. The method continues and does not report
                // failure to the caller.
                if (readmeProcess.ExitCode != 0)
                {
                    if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1282745189));
                }

                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1282656226));
            }
            catch (Exception e)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error   (e                   );
                    // Walks the whole InnerException chain, so each nested cause is logged
                    // separately after the outer exception.
                    for (Exception ie = e.InnerException; ie != null; ie = ie.InnerException)
                    {
                         debugger.InnerError(           ie);
                    }
                    debugger.LastException = e;
                }
                // The exception is rethrown only when Debugger.ThrowOnException is set. Otherwise
                // it is swallowed after logging, and the caller sees a normal return.
                if (Debugger.ThrowOnException) throw e;
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1282656023));
            }
            finally
            {
                // Closes the member debugging scope opened at entry, whether the method returns
                // normally or throws.
                if (Debugger.DebuggingIsActive && debugger != null) debugger.StopMemberDebugging();
            }
        }
    }
}
