/*
 * Walks every organization that CRM discovery returns for a connection, decides which ones to
 * process, and for each one verifies required solutions, reads or creates its settings record,
 * fills in default values, and publishes. The caller passes an IOrganizationBrowser whose handlers
 * are attached to this class's events for the length of one Start call. Those handlers answer
 * yes/no questions and receive settings and version information along the way. The install
 * container given to Start is kept in a static field, so InsertCommonValues and the language step
 * read the container from the most recent Start call. Hosted-CRM identity endpoints are copied
 * into settings by InsertAdfsValues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;

using ALVORIA.CrmDataProvider.InstallFramework;
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;
using ALVORIA.CrmDataProvider.Crm5.Solutions;
using ALVORIA.CrmDataProvider.WebService;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;


namespace ALVORIA.CrmDataProvider.InstallFramework
{
    /// <summary>
    /// There is one shared browser, reached through Instance. Each Start call reuses the same event
    /// fields, so handlers from one run must be removed before another application starts.
    /// </summary>
    public class OrganizationBrowser
    {
        #region Singelton
        /// <summary>
        /// Created on first access to Instance and then returned on every later access.
        /// </summary>
        private static OrganizationBrowser mInstance;
        /// <summary>
        /// Holds the container from the latest Start call. It is set even when the argument is null
        /// or not a DefaultInstallContainer, which clears any earlier value.
        /// </summary>
        private static DefaultInstallContainer mContainerInfo;
        /// <summary>
        /// The object is built lazily on the first get; every later get returns that same object.
        /// </summary>
        public static OrganizationBrowser Instance
        {
            get
            {
                if (mInstance == null)
                    mInstance = new OrganizationBrowser();

                return mInstance;
            }

        }
        #endregion

        #region Events
        public delegate void OrganizationSolutionVersionInfoEvent(Microsoft.Xrm.Sdk.Discovery.OrganizationDetail inOrganization, SolutionVersionInfo inSVN);
        /// <summary>
        /// Unlike the other events, this one is checked for null before it is raised.
        /// </summary>
        public event OrganizationSolutionVersionInfoEvent OnSolutionVersionInfo;

        public delegate void OrganizationConnectEvent(Microsoft.Xrm.Sdk.Discovery.OrganizationDetail inOrganization, ManagedConnection manageConnection);
        /// <summary>
        /// Raised for an organization that already has a settings record, before its version info
        /// and default values are handled. The handler receives the connection currently used for
        /// that organization.
        /// </summary>
        public event OrganizationConnectEvent OnOrganizationFoundForDeletion;

        public delegate void OrganizationSettingsEvent(Microsoft.Xrm.Sdk.Discovery.OrganizationDetail inOrganization, SettingsEntity inSettingsEntity);
        /// <summary>
        /// Raised last for an organization with existing settings, after version information, ADFS
        /// values and the multiple-settings trace have run.
        /// </summary>
        public event OrganizationSettingsEvent OnOrganizationHasSettings;

        public delegate bool OrganizationContinueEvent(Microsoft.Xrm.Sdk.Discovery.OrganizationDetail inOrganization);
        /// <summary>
        /// Asked when an organization has no settings record. A true result creates one; false
        /// leaves the organization without settings and raises none of the settings events. With
        /// several handlers attached, the delegate returns the last handler's result.
        /// </summary>
        public event OrganizationContinueEvent OnContinueOrganizationCreateSettingsRequest;

        public delegate void OrganizationEvent(Microsoft.Xrm.Sdk.Discovery.OrganizationDetail inOrganization);

        /// <summary>
        /// Raised after a new settings record has been created and given its common default values.
        /// </summary>
        public event OrganizationSettingsEvent OnOrganizationSettingsCreated;
        public delegate void VoidEvent();
        /// <summary>
        /// Raised once when discovery returns null or an empty list; Start then returns without
        /// looking at any organization.
        /// </summary>
        public event VoidEvent NoOrganizationsFound;
        /// <summary>
        /// Asked per organization before solution verification. True runs the required-solution
        /// checks, but only when an install container was supplied.
        /// </summary>
        public event OrganizationContinueEvent OnContinueVerifySolutionsForOrganisation;
        #endregion

        /// <summary>
        /// Subscribes the application's handler for each of the seven events declared above. Start
        /// calls this before raising anything, which is why the raise calls below do not test most
        /// events for null.
        /// </summary>
        private void AddEvent(IOrganizationBrowser inApplication)
        {
            this.OnOrganizationFoundForDeletion += inApplication.OnOrganizationFoundForDeletion;
            this.OnOrganizationHasSettings += inApplication.OnOrganizationHasSettings;
            this.OnContinueOrganizationCreateSettingsRequest += inApplication.OnContinueOrganizationCreateSettingsRequest;
            this.OnOrganizationSettingsCreated += inApplication.OnOrganizationSettingsCreated;
            this.NoOrganizationsFound += inApplication.NoOrganizationsFound;
            this.OnContinueVerifySolutionsForOrganisation += inApplication.OnContinueVerifySolutionsForOrganisation;
            this.OnSolutionVersionInfo += inApplication.OnSolutionVersionInfo;

        }
        /// <summary>
        /// Mirrors AddEvent handler for handler, so after a run the events hold only what they held
        /// before it.
        /// </summary>
        private void RemoveEvent(IOrganizationBrowser inApplication)
        {
            this.OnOrganizationFoundForDeletion -= inApplication.OnOrganizationFoundForDeletion;
            this.OnOrganizationHasSettings -= inApplication.OnOrganizationHasSettings;
            this.OnContinueOrganizationCreateSettingsRequest -= inApplication.OnContinueOrganizationCreateSettingsRequest;
            this.OnOrganizationSettingsCreated -= inApplication.OnOrganizationSettingsCreated;
            this.NoOrganizationsFound -= inApplication.NoOrganizationsFound;
            this.OnContinueVerifySolutionsForOrganisation -= inApplication.OnContinueVerifySolutionsForOrganisation;
            this.OnSolutionVersionInfo -= inApplication.OnSolutionVersionInfo;
        }

        /// <summary>
        /// Builds a connection for the product and product type, then runs the browser with no
        /// organization filter and no install container.
        /// </summary>
        public void Start(IOrganizationBrowser inApplication, Titan.Settings.eProduct inProduct, eProductType inProductType)
        {
            ManagedConnection lManagedConnection =
                ManagedConnection.GetManagedConnection(inProduct, inProductType);

            this.Start(inApplication, lManagedConnection);
        }

        /// <summary>
        /// Passing null for both the filter and the container means every organization is visited,
        /// and the solution-verification and language-file steps are skipped.
        /// </summary>
        public void Start(IOrganizationBrowser inApplication, ManagedConnection inConnection)
        {
            this.Start(inApplication, inConnection, null, null);
        }

        /// <summary>
        /// The organization filter uses unique names, and a null or empty list means no filtering.
        /// inContainerInfo is used only if it is a DefaultInstallContainer. inConnection is moved
        /// from organization to organization by changing its organization name and resetting it.
        /// When a container is given, it may also be replaced by a per-organization config
        /// connection, and that replacement stays in place for later organizations unless it is
        /// restored.
        /// </summary>
        public void Start(IOrganizationBrowser inApplication, ManagedConnection inConnection, List<string> inLimitOrganizationBrowserToOrganizationsList, object inContainerInfo)
        {
            ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => start");

            // A value of another type becomes null here, which turns off solution verification and
            // the language-file step just as passing null would.
            DefaultInstallContainer lContainerInfo = inContainerInfo as DefaultInstallContainer;
            OrganizationBrowser.mContainerInfo = lContainerInfo;

            try
            {
                // Handlers are attached inside the try, so the finally removes them on every exit:
                // normal end, early return and exception.
                AddEvent(inApplication);

                ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => actual start");


                // Discovery runs through the shared instance's volatile communicator, using the
                // init parameters of the connection that was passed in.
                List<Microsoft.Xrm.Sdk.Discovery.OrganizationDetail> lOrganizationList =
          ManagedConnection.Instance.CrmCommunicatorVolatile.CrmOrganisations(inConnection.InitParameters);

                // An empty result is treated the same as null: the application is notified once,
                // and the finally still detaches its handlers.
                if (lOrganizationList == null || lOrganizationList.Count == 0)
                {
                    ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => !!! no orgs found");
                    NoOrganizationsFound();
                    return;
                }

                // Each organization is handled in turn. A failure in one is caught and reported,
                // and the loop moves on. The exceptions are a failed solution verification and, in
                // silent mode, an exception while verifying a solution; both return from Start and
                // stop the whole loop.
                foreach (Microsoft.Xrm.Sdk.Discovery.OrganizationDetail lOrganizationDetail in lOrganizationList)
                {
                    // Example: with filter {"orgA"}, discovery result "orgB" is skipped and "orgA"
                    // is kept. With a null or empty filter nothing is skipped at this point.
                    bool lSkip = false;
                    if (inLimitOrganizationBrowserToOrganizationsList != null)
                    {
                        if ((inLimitOrganizationBrowserToOrganizationsList.Count > 0) && !inLimitOrganizationBrowserToOrganizationsList.Contains(lOrganizationDetail.UniqueName))
                            lSkip = true;
                    }

                    // Start upgrade here

                    try
                    {
                        // Applies only to applications that also implement IUpgradeHandler. For
                        // them, an organization without a settings record is skipped.
                        if (inApplication is IUpgradeHandler)
                        {
                            ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Determine upgrade");
                            // The connection is pointed at the current organization and reset
                            // before the settings lookup, because the lookup uses this connection.
                            inConnection.InitParameters.OrganisationName = lOrganizationDetail.UniqueName;
                            inConnection.ResetConnection();
                            // Retrieve existing sttings
                            ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Determine Settings to determine update");
                            // A null result means no settings record was found for this
                            // organization, and it is then excluded from processing.
                            SettingsEntity lSEntity = SettingsEntity.RetrieveSettingsEntity(inConnection.Product, inConnection.ProductType, inConnection, false, false);
                            // If the lookup throws instead of returning null, the catch below only
                            // logs, and the organization is not skipped by this check.
                            if (lSEntity == null)
                            {
                                ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Default settings limit orgs");
                                lSkip = true;
                            }
                            else
                            {
                                // Found settings leave lSkip as the filter set it.
                                ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Determine Settings to determine -software- update");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors in the upgrade check are logged and swallowed so that one
                        // organization's lookup failure does not stop the loop.
                        ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Determin upgrade Error: " + ex.Message);
                    }

                    // End upgrade
                    if (!lSkip)
                    {
                        // Keeps the connection as it was before this organization, so it can be
                        // restored after a config-connection failure or an error.
                        ManagedConnection lOrganizationConnection = inConnection;
                        try
                        {
                            ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => process organisation: " + lOrganizationDetail.UniqueName);
                            // Done again here because the upgrade block above runs only for
                            // IUpgradeHandler applications.
                            inConnection.InitParameters.OrganisationName = lOrganizationDetail.UniqueName;
                            inConnection.ResetConnection();

                            ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Retrieve Settings to check if connection to CRM is ok");
                            SettingsEntity lSettingsEntity;

                            // The application decides per organization whether solutions are
                            // verified. A false answer goes straight to the settings step.
                            if (OnContinueVerifySolutionsForOrganisation(lOrganizationDetail))
                            {
                                ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Start verification of solutions : " + lOrganizationDetail.UniqueName);

                                // Without a container there is no list of required solutions and
                                // no plugin requirement, so verification is skipped.
                                if (lContainerInfo != null)
                                {
                                    // The exit code is cleared before the config connection is
                                    // built. A non-zero code on the returned connection then means
                                    // this organization failed the checks, and the loop moves on.
                                    ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Create default connection to organization");
                                    bool lResult;

                                    try
                                    {
                                        // Do organisation filter here
                                        inConnection.EnvironmentExitCode = 0;

                                        // inConnection is replaced by a config connection for this
                                        // organization, using the container's plugin requirement.
                                        // After the continue below, the replacement is still
                                        // inConnection for the next organization.
                                        inConnection = ManagedConnection.GetManagedConnectionForConfig(inConnection.Product, inConnection.ProductType, true, lContainerInfo.RequiresPlugins, lOrganizationDetail.UniqueName, false, false, true);
                                        if (inConnection.EnvironmentExitCode != 0)
                                        {
                                            // Skipping here bypasses the settings step and
                                            // publishing for this organization only.
                                            ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Skipping Organization: '" + lOrganizationDetail.UniqueName + "' because it does not meet the required checks");
                                            continue;
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        // When the config connection cannot be built, the saved
                                        // connection is put back before the loop moves on.
                                        ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Skipping Organization because : " + ex.Message);
                                        inConnection = lOrganizationConnection;

                                        // In silent mode the error is only logged; otherwise the
                                        // user sees it before the next organization is tried.
                                        if (!lContainerInfo.SilentInstall)
                                        {
                                            MessageBox.Show(
                                            "Skipping Organization: '" + lOrganizationDetail.UniqueName + "' because : " + Environment.NewLine + Environment.NewLine + ex.Message,
                                             "Welcome to " + lOrganizationDetail.UniqueName,
                                             MessageBoxButtons.OK,
                                             MessageBoxIcon.Error);

                                        }

                                        ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start ==> Skipping Organization");
                                        continue;

                                    }





                                    // Every required solution is verified in list order on the
                                    // current connection. Each result decides whether processing
                                    // goes on.
                                    ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Default connection to organization created");
                                    // inConnection is only null here if the config call returned
                                    // null, in which case verification is skipped and the later
                                    // settings lookup uses the null connection.
                                    if (inConnection != null)
                                    {
                                        // The outcome for one solution decides the run. A false
                                        // result ends Start entirely. An exception shows a message
                                        // and moves on to the next solution in interactive mode,
                                        // but ends Start in silent mode.
                                        foreach (RequiredSolutionInfoContainer lSolutionInfo in lContainerInfo.RequiredSolutions)
                                        {
                                            try
                                            {
                                                try
                                                {
                                                    // The notification is informational; any failure to
                                                    // show it is ignored so that verification still
                                                    // runs.
                                                    InstallManager.Instance.ShowNotification(
                                                    @"Evaluating the status of " + lSolutionInfo.SolutionFile + @"..." + Environment.NewLine +
                                                    @"Your patience is much appreciated. This step can take up to 5 minutes to complete...",
                                                    ManagedConnection.Instance.ProductDisplayName,
                                                     30000);
                                                }
                                                catch
                                                {

                                                }

                                                // Force the Solution to processed
                                                lResult = InstallManager.Instance.ProcessSolutionVerification(lSolutionInfo, true, inConnection);

                                                // if fails and has error handling do action

                                                if (!lResult && lSolutionInfo.ImportErrorAction != null)
                                                {
                                                    // Only reached when the first verification failed
                                                    // and the solution has an error handler.
                                                    ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Retrying install of solution after err handling: " + lSolutionInfo.SolutionFile);
                                                    ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Call Error action");

                                                    // A true result from the handler triggers one more
                                                    // verification. The handler is taken off the
                                                    // solution during that retry and put back
                                                    // afterwards, so the solution keeps it.
                                                    if (lSolutionInfo.ImportErrorAction(lSolutionInfo, inConnection))
                                                    {
                                                        ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Error solved, retrying installation");
                                                        Func<RequiredSolutionInfoContainer, ManagedConnection, bool> lEventHandler = lSolutionInfo.ImportErrorAction;
                                                        lSolutionInfo.ImportErrorAction = null;
                                                        // This retry runs with ImportErrorAction set to
                                                        // null. Its result replaces the first one.
                                                        lResult = InstallManager.Instance.ProcessSolutionVerification(lSolutionInfo, true, inConnection);
                                                        lSolutionInfo.ImportErrorAction = lEventHandler;

                                                        if (!lResult)
                                                            ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => An error occured after error handling, install abort");
                                                    }
                                                    else
                                                    {
                                                        // When the handler returns false, the solution's
                                                        // stored original result becomes the outcome. A true
                                                        // value there lets the run continue despite the
                                                        // failed verification.
                                                        ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => The original result will used as verification result:" + lSolutionInfo.ImportErrorOriginalresult.ToString());
                                                        lResult = lSolutionInfo.ImportErrorOriginalresult;
                                                    }
                                                }

                                                // A failed solution returns from Start, so
                                                // organizations after this one are not processed and
                                                // nothing is published for this one.
                                                if (!lResult)
                                                {
                                                    ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => Retrying install of solution: " + lSolutionInfo.SolutionFile);

                                                    if (!lContainerInfo.SilentInstall)
                                                    {
                                                        MessageBox.Show(
                                                         "An error occured during the importation of " + lSolutionInfo.SolutionFile,
                                                         "Welcome to " + lOrganizationDetail.UniqueName,
                                                         MessageBoxButtons.OK,
                                                         MessageBoxIcon.Error);
                                                    }
                                                    return;
                                                }

                                            }
                                            catch (Exception ex)
                                            {
                                                // Exceptions differ from a false result: interactive
                                                // installs show a message and move on to the next
                                                // solution, while silent installs return from Start.
                                                ManagedConnection.Instance.DefaultDebugger.Error("OrganizationBrowser.Start => Install failed of solution: " + lSolutionInfo.SolutionFile, ex);

                                                if (!lContainerInfo.SilentInstall)
                                                {
                                                    MessageBox.Show(
                                                     "An error occured during the importation of " + lSolutionInfo.SolutionFile + Environment.NewLine +
                                                     ex.Message,
                                                     "Welcome to " + lOrganizationDetail.UniqueName,
                                                     MessageBoxButtons.OK,
                                                     MessageBoxIcon.Error);
                                                }
                                                else
                                                {
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                            }


                            // Reached whether or not verification ran, as long as nothing above
                            // skipped the organization or returned.
                            ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start ==> Continue processing organization");


                            // Settings are read again through the connection that may have just
                            // been replaced, so the result reflects this organization after
                            // verification.
                            lSettingsEntity =
                               SettingsEntity.RetrieveSettingsEntity(inConnection.Product, inConnection.ProductType, inConnection, false, false);

                            ManagedConnection.Instance.DebugMsg("~OrganizationBrowser.Start => Retrieve Settings (" +
                               (lSettingsEntity == null ? "Bad" : "good"));

                            // No settings record: the application is asked whether to create one.
                            // Declining leaves lSettingsEntity null, which also skips the language
                            // step.
                            if (lSettingsEntity == null)
                            {
                                if (this.OnContinueOrganizationCreateSettingsRequest(lOrganizationDetail))
                                {
                                    ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start =>  Creating settings");

                                    lSettingsEntity =
                                       SettingsEntity.CreateOrRetrieveSettingsEntity(inConnection.Product, inConnection);

                                    SolutionVersionInfo lSvi = new SolutionVersionInfo(lSettingsEntity.GetValue(SettingsEntity.SOLUTION_BUILD_VERSION, "0.0.0.0"),
                                                                                        lSettingsEntity.GetValue(SettingsEntity.SOLUTION_COMPILE_DATE, "0.0.0.0"),
                                                                                        lSettingsEntity.GetValue(SettingsEntity.SOLUTION_SVN_VERSION, "0.0.0.0"));
                                    if (OnSolutionVersionInfo != null)
                                        OnSolutionVersionInfo(lOrganizationDetail, lSvi);

                                    // Common defaults are written before the application receives
                                    // the new record in the created event.
                                    InsertCommonValues(lSettingsEntity);

                                    this.OnOrganizationSettingsCreated(lOrganizationDetail, lSettingsEntity);


                                }
                            }
                            else
                            {
                                ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start => OnOrganizationFoundForDeletion");
                                // Existing settings: the events and updates below run in a fixed
                                // order. First the found event, then version info, version
                                // information, ADFS values and the trace, and last the
                                // has-settings event.
                                this.OnOrganizationFoundForDeletion(lOrganizationDetail, inConnection);

                                SolutionVersionInfo lSvi = new SolutionVersionInfo(lSettingsEntity.GetValue(SettingsEntity.SOLUTION_BUILD_VERSION, "0.0.0.0"),
                                                                                    lSettingsEntity.GetValue(SettingsEntity.SOLUTION_COMPILE_DATE, "0.0.0.0"),
                                                                                    lSettingsEntity.GetValue(SettingsEntity.SOLUTION_SVN_VERSION, "0.0.0.0"));
                                if (OnSolutionVersionInfo != null)
                                    OnSolutionVersionInfo(lOrganizationDetail, lSvi);

                                // Receives lContainerInfo as is, which can be null when no
                                // container was supplied.
                                InstallManager.CreateVersionInformation(lSettingsEntity, lContainerInfo, inConnection);


                                // Only ADFS values are filled in for existing records;
                                // InsertCommonValues is used only for new ones.
                                InsertAdfsValues(lSettingsEntity);


                                Validation.TraceMultipleSettings(inConnection, true);

                                this.OnOrganizationHasSettings(lOrganizationDetail, lSettingsEntity);

                            }

                            // Failures while loading language files are swallowed, so they never
                            // cancel publishing for the organization.
                            try
                            {
                                if (mContainerInfo != null && lSettingsEntity != null)
                                {
                                    // Each entry maps a key to a file path relative to the
                                    // installation folder. Example: key 7 and value "\lang\a.html"
                                    // become the setting "Settings_SupportedLanguage_7". The file
                                    // path becomes the installation path plus "lang\a.html".
                                    foreach (KeyValuePair<int, string> lSupportedLang in mContainerInfo.SettingsSupportedLanguages)
                                    {
                                        try
                                        {
                                            // Trimming the leading backslash keeps Path.Combine
                                            // from treating the relative value as rooted and
                                            // ignoring the installation path.
                                            string lFile = Path.Combine(DPRegistryController.ApplicationInstallationPath.TrimEnd('\\'), lSupportedLang.Value.TrimStart('\\'));
                                            // Missing files are skipped without error, and an
                                            // exception for one language does not stop the others.
                                            if (File.Exists(lFile))
                                            {
                                                string lValueHtml = File.OpenText(lFile).ReadToEnd();
                                                lSettingsEntity.SetValue("Settings_SupportedLanguage_" + lSupportedLang.Key.ToString(), lValueHtml);
                                            }
                                        }
                                        catch
                                        {

                                        }

                                    }

                                    // The default language file is stored under the key without a
                                    // numeric suffix, using the same path rule.
                                    if (!String.IsNullOrEmpty(mContainerInfo.DefaultSettingsSupportedLanguage))
                                    {
                                        string lFile = Path.Combine(DPRegistryController.ApplicationInstallationPath.TrimEnd('\\'), mContainerInfo.DefaultSettingsSupportedLanguage.TrimStart('\\'));
                                        if (File.Exists(lFile))
                                        {
                                            string lValueHtml = File.OpenText(lFile).ReadToEnd();
                                            lSettingsEntity.SetValue("Settings_SupportedLanguage", lValueHtml);
                                        }
                                    }
                                }
                            }
                            catch
                            {

                            }
                        }
                        catch (Exception ex)
                        {
                            // Any unhandled error for this organization is logged and shown
                            // (unless silent). The loop then goes on to the next organization.
                            ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start ==> Error with organization '" + lOrganizationDetail.UniqueName + "': " + ex.Message);
                            // A null connection marks the failure so the publish step below is
                            // skipped. The saved connection is then put back for the next
                            // organization.
                            inConnection = null;

                            if (lContainerInfo == null || !lContainerInfo.SilentInstall)
                            {
                                MessageBox.Show(
                                    "Error with organization '" + lOrganizationDetail.UniqueName + Environment.NewLine + Environment.NewLine +
                                    ex.Message,

                                    "Welcome to " + lOrganizationDetail.UniqueName,
                                     MessageBoxButtons.OK,
                                     MessageBoxIcon.Error);
                            }
                        }

                        // This is logged before publishing and runs whether or not the
                        // organization succeeded.
                        ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start ==> Solutions published for organization");

                        // Runs for every organization not skipped before this point, unless its
                        // processing ended in the catch above.
                        if (inConnection != null)
                            MsCrmLiveSolution.PublishAll(inConnection);
                        else
                            inConnection = lOrganizationConnection;
                    }
                    else
                    {
                        // Reached for organizations removed by the name filter or by the upgrade
                        // check.
                        ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start ==> Skipping organization  " + lOrganizationDetail.UniqueName + " because it does not meet the requirements");
                    }
                }
                // Only logged when the loop finishes; an early return from a failed solution does
                // not reach this line.
                ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start ==> Done");

            }
            finally
            {
                // Detaching here means a later Start with another application does not also call
                // this application's handlers.
                RemoveEvent(inApplication);
            }
        }

        /// <summary>
        /// Fills a newly created settings record with defaults. The root path is always
        /// overwritten; the other values are written only when their key is empty, so existing
        /// values are kept. Depends on mContainerInfo from the latest Start call for the IIS port.
        /// </summary>
        public void InsertCommonValues(SettingsEntity se)
        {
            ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start ==> Adding common values");

            se.SetValue(SettingsEntity.SOLUTION_ROOTPATH, DPRegistryController.ApplicationInstallationPath);

            if (String.IsNullOrEmpty(
                    se.GetValue(SettingsEntity.SOLUTION_LOGGING_FOLDER, string.Empty)))
            {
                ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start ==> No Log folder specified");

                // The value is stored unexpanded, as the literal environment-variable form.
                se.SetValue(SettingsEntity.SOLUTION_LOGGING_FOLDER, "%USERPROFILE%");

            }

            try
            {
                ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start ==> Configuring Default global alias");

                // Example: with a global alias "setup_" and the display name "Product in a Cloud",
                // the alias ends with " in a cloud" (compared in lower case), so it drops back to
                // "setup_". With global options "x" the stored key is "setup__x".
                string lAlias =
                    ManagedConnection.globalSetupAlias + se.ParsedConnection.ProductDisplayName;

                if (lAlias.ToLower().EndsWith(@" in a Cloud".ToLower()))
                    lAlias = ManagedConnection.globalSetupAlias;

                // The whole alias is lowercased; no trimming takes place despite the variable
                // name.
                string lAliasTrimmed = lAlias.ToLower();

                if (!String.IsNullOrEmpty(ManagedConnection.globalOptions))
                    lAliasTrimmed += "_" + ManagedConnection.globalOptions;

                // Only an empty global setup key is filled; an existing value is never replaced.
                if (String.IsNullOrEmpty(
                        se.GetValue(SettingsEntity.SOLUTION_GLOBAL_SETUP_KEY, string.Empty)))
                {
                    ManagedConnection.Instance.DebugMsg("OrganizationBrowser.Start ==> Set global setup value '" + lAliasTrimmed);

                    se.SetValue(SettingsEntity.SOLUTION_GLOBAL_SETUP_KEY, lAliasTrimmed);
                }
            }
            catch
            {

            }

            // Configure IIS portal alias
            if (mContainerInfo != null && mContainerInfo.IISSites.Count > 0)
            {
                // Only the first IIS site is used, and only when its applied port is zero or more.
                // Example: port 8080 is stored as "8080" when no port is set yet.
                if (mContainerInfo.IISSites[0].AppliedPort >= 0)
                {
                    if (String.IsNullOrEmpty(
                        se.GetValue(SettingsEntity.SOLUTION_IISPORT, string.Empty)))
                    {
                        se.SetValue(SettingsEntity.SOLUTION_IISPORT, mContainerInfo.IISSites[0].AppliedPort.ToString());
                    }

                }
            }

            // New records also receive the hosted-CRM identity endpoints.
            InsertAdfsValues(se);


        }

        /// <summary>
        /// Copies identity-provider hosts into settings, only for hosted CRM connections whose
        /// communicator is a CrmService2011. Each value is written only when its key is empty. The
        /// two endpoint blocks are guarded separately, so a failure in one does not stop the other.
        /// Any other error is swallowed, leaving the record unchanged.
        /// </summary>
        public static void InsertAdfsValues(SettingsEntity se)
        {
            try
            {
                if (se.ParsedConnection != null)
                {
                    // Other connection types are left alone.
                    if (se.ParsedConnection.InitParameters.CrmConnectionType == ALVORIA.CrmDataProvider.Helper.Definitions.eCrmConnectionType.crmHosted)
                    {

                        CrmService2011 lCrmService = se.ParsedConnection.CrmCommunicator as CrmService2011;
                        if (lCrmService != null)
                        {
                            if (lCrmService.discoServiceManagement.CrossRealmIssuerEndpoints != null)
                            {
                                if (lCrmService.discoServiceManagement.CrossRealmIssuerEndpoints.Count > 0)
                                {
                                    try
                                    {
                                        if (String.IsNullOrEmpty(
                                           se.GetValue(SettingsEntity.SOLUTION_HOSTEDCRM_STSAUTHURL, string.Empty)))
                                        {
                                            string lValue = ((Uri)lCrmService.discoServiceManagement.CrossRealmIssuerEndpoints.Keys.First()).GetLeftPart(UriPartial.Authority);
                                            se.SetValue(SettingsEntity.SOLUTION_HOSTEDCRM_STSAUTHURL, lValue);

                                        }
                                    }

                                    catch
                                    {

                                    }
                                }
                            }
                            // This check does not depend on the cross-realm block above and runs
                            // even if that block found nothing.
                            if (lCrmService.discoServiceManagement.IssuerEndpoints != null)
                            {
                                if (lCrmService.discoServiceManagement.IssuerEndpoints.Count > 0)
                                {
                                    try
                                    {
                                        if (String.IsNullOrEmpty(
                                        se.GetValue(SettingsEntity.SOLUTION_HOSTEDCRM_STSHOSTURL, string.Empty)))
                                        {
                                            // The first issuer endpoint in enumeration order is
                                            // used, and its address is cut to scheme and authority
                                            // the same way as the auth URL.
                                            KeyValuePair<string, Microsoft.Xrm.Sdk.Client.IssuerEndpoint> lIe = lCrmService.discoServiceManagement.IssuerEndpoints.First();

                                            string lValue = lIe.Value.IssuerAddress.Uri.GetLeftPart(UriPartial.Authority);

                                            se.SetValue(SettingsEntity.SOLUTION_HOSTEDCRM_STSHOSTURL, lValue);
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch
            {

            }

        }
    }
}
