/*
 * Keeps Dynamics CRM installs and upgrades on track in this part of InstallManager: it detaches an
 * uninstall handler from the manager's upgrade and remove events, shows tray balloon
 * notifications, and makes sure a connection reports a major version of 9 or above. The version
 * check loops through a prompt, the connection dialog and a connection reset until the version is
 * high enough or the user cancels. The two public solution-verification forms both delegate to the
 * ProcessSolutionVerification overload that hands back an ImportJob. The error-returning form also
 * reads the failed job's XML to list failing object ids, each with the nearest ancestor
 * FriendlyName.
 */
#region Imported Namespaces
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using global::CrmDataProvider.CRMWebService;
using ALVORIA.CrmDataProvider.Crm5.Solutions;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;
using ALVORIA.CrmDataProvider.PerfectCoding;
#endregion

namespace ALVORIA.CrmDataProvider.InstallFramework
{
    #region Install Manager Class
    /// <summary>
    /// ALVORIA ----- Upgrading and remove framework
    /// </summary>
    public partial class InstallManager : IOrganizationBrowser
    {
        #region Event Distribution for UPGRADING uninstall handler classes

        /// <summary>
        /// Detaches every handler method from its matching event on this manager, so the handler
        /// gets no more upgrade-uninstall, config-launch or remove callbacks; removing a delegate
        /// that was never attached is a no-op in C#, so a second call is harmless.
        /// </summary>
        internal void RemoveUpgradingUninstallListener(IUninstallHandler inUninstallHandler)
        {
            OnApplicationUninstallStart -= inUninstallHandler.OnApplicationUninstallStart;
            OnContinueUpgradingUninstallListOrganizationsRequest -= inUninstallHandler.OnContinueUpgradingUninstallListOrganizationsRequest;
            OnUpgradingUninstallOrganizationHasSettings -= inUninstallHandler.OnUpgradingUninstallOrganizationHasSettings;
            NoOrganizationsFound -= inUninstallHandler.NoOrganizationsFound;
            OnUpgradingUninstallFinished -= inUninstallHandler.OnUpgradingUninstallFinished;
            BeforeLaunchConfig -= inUninstallHandler.BeforeLaunchConfig;
            OnConfigurationNotFound -= inUninstallHandler.OnConfigurationNotFound;
            OnLaunchConfigFailed -= inUninstallHandler.OnLaunchConfigFailed;
            AfterLaunchConfig -= inUninstallHandler.AfterLaunchConfig;
            BeforeLaunchConfigForOrganization -= inUninstallHandler.BeforeLaunchConfigForOrganization;
            OnConfigurationNotFoundForOrganization -= inUninstallHandler.OnConfigurationNotFoundForOrganization;
            OnLaunchConfigFailedForOrganization -= inUninstallHandler.OnLaunchConfigFailedForOrganization;
            AfterLaunchConfigForOrganization -= inUninstallHandler.AfterLaunchConfigForOrganization;
            OnRemoveUninstallStart -= inUninstallHandler.OnRemoveUninstallStart;
            OnRemoveUninstallFinish -= inUninstallHandler.OnRemoveUninstallFinish;
            OnContinueRemoveSettingsEntityRequest -= inUninstallHandler.OnContinueRemoveSettingsEntityRequest;
            OnContinueRetrieveSitemap -= inUninstallHandler.OnContinueRetrieveSitemap;
            OnRemoveSiteMap -= inUninstallHandler.OnRemoveSiteMap;
            OnContinueRemoveSiteMapFailedRequest -= inUninstallHandler.OnContinueRemoveSiteMapFailedRequest;
            OnRemoveUninstallOrganizationHasSettings -= inUninstallHandler.OnRemoveUninstallOrganizationHasSettings;
            OnContinueDeleteSolutionRequest -= inUninstallHandler.OnContinueDeleteSolutionRequest;
        }

        #endregion

        #region MicrosoftCRMExtensions

        /// <summary>
        /// Shows the notification.
        /// </summary>
        /// <param name="inMessage">The in message.</param>
        /// <param name="inHeader">The in header.</param>
        /// <param name="delay">Provide the number of milliseconds to display notification: The minimum and maximum accepted values are 10 milliseconds and 60000 milliseconds (60 seconds) respectively.</param>
        public void ShowNotification(string inMessage, string inHeader, int delay = 30000)
        {
            // ShowBalloonTip takes the timeout first, then the title and then the text, so the
            // header is passed ahead of the message; the balloon always uses the Info icon.
            NotifyIcon.ShowBalloonTip(delay, inHeader, inMessage, ToolTipIcon.Info);
        }

        /// <summary>
        /// Verifies the that the connection is connected to version 9.X
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <param name="runSilent">if set to <c>true</c> [run silent].</param>
        /// <exception cref="System.InvalidOperationException">Operation cancelled by user</exception>
        public void DynamicsV9Verification(ManagedConnection inCrmConnection, bool runSilent)
        {
            // The scoped debugger exists only while debugging is active; otherwise it stays null,
            // the ?. calls below do nothing, and the finally block has nothing to stop.
            IDebugger scopedDebugger = PerfectCoding.Debugger.DebuggingIsActive ? PerfectCoding.Debugger.UserDebugger.StartMemberDebugging() : null;
            try
            {
                // In silent mode no dialog may be shown, so a pre-9 connection fails at once
                // instead of entering the prompting loop.
                if (runSilent && inCrmConnection.CrmVersion.Major < 9)
                {
                    throw new InvalidOperationException("Connection Failed");
                }

                // Repeats until the connection reports major version 9 or higher; for example, 8.2
                // leads to a prompt and the dialog, and if the reset then reports 9.1 the loop
                // ends. A Cancel or an empty dialog result throws InvalidOperationException, which
                // is the only other way out.
                while (inCrmConnection.CrmVersion.Major < 9)
                {
                    scopedDebugger?.Information("disconnected -- " + inCrmConnection.CrmVersion);
                    // A major version above 0 means a version was reported, so the message
                    // includes it; a major of 0 is treated as no usable version, and the message
                    // leaves it out.
                    if (inCrmConnection.CrmVersion.Major > 0)
                    {
                        String messageText = @"Attempting to connect with following parameters" + inCrmConnection?.InitParameters?.OrganisationName + " but is reporting an error:" + inCrmConnection?.CrmVersion.ToString() + Environment.NewLine +
                                             @" - if not connected, please provide new parameters in next dialog" + Environment.NewLine + Environment.NewLine +
                                             "This should workload connections on version 9.X Dynamics and above...  if not, please contact the Fabrikam Support Team";
                        Titan.Settings.eProduct product = inCrmConnection.Product;
                        // OK goes on to the connection dialog; Cancel ends the verification with
                        // the same exception used for silent failure.
                        if (MessageBox.Show(messageText, product + " : Titan -- Show connection settings...", MessageBoxButtons.OKCancel) == DialogResult.Cancel) throw new InvalidOperationException("Connection Failed");
                    }
                    else
                    {
                        String messageText = @"Attempting to connect with following parameters" + inCrmConnection?.InitParameters?.OrganisationName + Environment.NewLine +
                                             @" - if not connected, please provide new parameters in next dialog" + Environment.NewLine + Environment.NewLine +
                                             "This should workload connections on version 9.X Dynamics and above...  if not, please contact the Fabrikam Support Team";

                        Titan.Settings.eProduct product = inCrmConnection.Product;
                        if (MessageBox.Show(messageText, product + " : Titan -- Show connection settings...", MessageBoxButtons.OKCancel) == DialogResult.Cancel) throw new InvalidOperationException("Connection Failed");
                    }

                    scopedDebugger?.Information("connecting");
                    // reset the new connection
                    InitParameters inInitParameters = inCrmConnection.ShowConnectionDialog(false, inCrmConnection.InitParameters);
                    if (inInitParameters == null) throw new InvalidOperationException("Connection Failed");
                    scopedDebugger?.Information("disconnect and switch to 9 or 8...");
                    // After the reset the loop condition reads CrmVersion again, so the new
                    // connection is checked on the next pass.
                    inCrmConnection.ResetConnection(inInitParameters);
                }
            }
            finally
            {
                // Runs on both normal exit and every exception thrown above, so member debugging
                // is always closed.
                scopedDebugger?.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Processes the solution verification reporting possible errors -- [v48] This shoud also check for IMPORT Errors
        /// </summary>
        /// <param name="inSolutionInfo">The in solution information.</param>
        /// <param name="triggerEvents">if set to <c>true</c> [trigger events].</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        [MethodName("ProcessSolutionVerification")]
        public Tuple<bool, string> ProcessSolutionVerificationReturnErrors(
            RequiredSolutionInfoContainer inSolutionInfo,
            bool triggerEvents,
            ManagedConnection inCrmConnection)
        {
            // -- [v48] See if there are problems reported by the import...
            ImportJob job;
            // The out job carries the import job's details; when it comes back null, no parsing
            // happens and the error text stays null.
            bool solutionVerificationResult = this.ProcessSolutionVerification(inSolutionInfo, triggerEvents, inCrmConnection, out job);

            // A null string here means no error text, and callers see null as Item2; C# treats
            // null as empty in string concatenation, so the += appends below work from null.
            String errors = null;
            if (job != null)
            {
                // The job's XML data is parsed only when ImportJobFailed reports a failure; a
                // successful job leaves the error text null.
                if (MsCrmExportedSolution.ImportJobFailed(job))
                {
                    try
                    {
                        // -- it is possible the messages are returned to the job instance...
                        XmlDocument imoprtJobResult = new XmlDocument();
                        // LoadXml throws on data that is not well-formed XML, and the catch below
                        // turns that into the fallback message.
                        imoprtJobResult.LoadXml(job.Data);
                        // Collects the nodes named "result" from the whole loaded document, and
                        // each one is checked against the result and objectid tests.
                        IEnumerable<XmlNode> errorNodes = XmlHelper.FindNodes("result", imoprtJobResult.ChildNodes, true);
                        foreach (XmlNode node in errorNodes)
                        {
                            // -- if the result succeeded => no error means
                            if (node.Attributes["result"].Value.ToLower() != "success" && !node.Attributes["objectid"].Value.ToString().ToLower().Contains("00000000-0000-0000-0000-000000000000"))
                            {
                                // A node missing the result or objectid attribute throws here; the
                                // outer catch then appends its message and the scan stops, but the
                                // lines already built are kept.
                                errors += "+ Object Id: " + node.Attributes["objectid"].Value.ToString() + Environment.NewLine;

                                // -- LETS TRY TO GET THE PARENT INFO
                                errors += "++ "; XmlNode parentNode = node.ParentNode;
                                // Walks up at most 10 ancestors and takes the first FriendlyName
                                // found; a node with no such attribute throws, the empty catch
                                // swallows it, and the walk goes on. For example, an entity
                                // ancestor named Account gives "++ Account", while no match leaves
                                // just "++ ".
                                for (int p = 0; parentNode != null && p < 10; parentNode = parentNode.ParentNode, p++)
                                {
                                    try
                                    {
                                        errors += parentNode.Attributes["FriendlyName"].Value;
                                        break;
                                    }
                                    catch
                                    {
                                    }
                                }
                                // Ends the entry whether or not a friendly name was found, so each
                                // failing object takes two lines.
                                errors += Environment.NewLine;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Appends to any text already collected, so entries parsed before the
                        // failure stay in the result.
                        errors += "Could not parse the error information and reported little info : " + exception.Message;
                    }
                }
            }

            // Item1 is the verification outcome and Item2 is the import error text, or null when
            // there was none.
            Tuple<bool, string> returnValue = new Tuple<bool, string>(solutionVerificationResult, errors);
            return returnValue;
        }

        /// <summary>
        /// Processes the solution verification.
        /// </summary>
        /// <param name="inSolutionInfo">The in solution information.</param>
        /// <param name="triggerEvents">if set to <c>true</c> [trigger events].</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        [MethodName("ProcessSolutionVerification")]
        public bool ProcessSolutionVerification(
            RequiredSolutionInfoContainer inSolutionInfo,
            bool triggerEvents,
            ManagedConnection inCrmConnection)
        {
            // Same verification without error parsing: the import job is fetched only to satisfy
            // the out parameter and is then dropped.
            ImportJob job = null;
            return this.ProcessSolutionVerification(inSolutionInfo, triggerEvents, inCrmConnection, out job);
        }

        #endregion
    }
    #endregion
}
