using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Windows.Forms;
using CrmDataProvider.CRMWebService;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Discovery;
using ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap;
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;

using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;

namespace ALVORIA.CrmDataProvider.InstallFramework.TemplateClasses
{
    /// <summary>
    /// Default Uninstall for CRM Applications
    /// </summary>
    public abstract class DefaultUninstall : IUninstallHandler
    {
#region [Properties ans Fields]
        /// <summary>
        /// Null means no remembered choice yet, so each base solution found triggers the
        /// confirmation dialog; true or false is applied to every later base solution without
        /// asking.
        /// </summary>
        private Boolean? _CascadeDeleteSolutions = null;
        /// <summary>
        /// Set after the first answer to a base solution prompt, whether yes or no, so the "same
        /// action for all" question is asked at most once per instance.
        /// </summary>
        private Boolean _HasAnsweredCascadeDeleteSolutions = false;
        
       
        /// <summary>
        /// Remembered choice whether found base product solutions should be deleted.
        /// </summary>
        public Boolean? CascadeDeleteSolutions
        {
            get { return this._CascadeDeleteSolutions; }
            set
            {
                this._CascadeDeleteSolutions = value;

            }

        }

        /// <summary>
        /// The path where the application is installed.
        /// </summary>
        public abstract string ApplicationPath { get; }
#endregion
#region Before Uninstall
   

        /// <summary>
        /// This method will be run when the uninstall process starts and returns the container holding the uninstall information.
        /// </summary>
        public abstract DefaultUninstallContainer OnApplicationUninstallStart();

        /// <summary>
        /// This method will be called before uninstalling the sitemap. If the SiteMap or Sitemap Entity contain IDs, the SiteMap has to be updated to have no ID(s).
        /// </summary>
        /// <param name="inSiteMap">The SiteMap that will be uploaded.</param>
        public abstract void OnRemoveSiteMap(ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap.SiteMap inSiteMap);

        /// <summary>
        /// This method will be called should you regret the request in case they promp for conitnued may be easier tho !
        /// </summary>
        public Boolean OnContinueUpgradingUninstallListOrganizationsRequest()
        { return false; }

        /// <summary>
        /// This method will be run per org before looking for solutions.
        /// </summary>
        /// <param name="inOrganization">The Organizationdetail that was found in the CRM.</param>
        /// <param name="inSettingsEntity">The Entity that was already found, browse these to know what the value is called that you are looking for.</param>
        public virtual void OnUpgradingUninstallOrganizationHasSettings(OrganizationDetail inOrganization, SettingsEntity inSettingsEntity)
        {
        }
      
        /// <summary>
        /// This method will allow you to remove any settingas created , this is an uninstall context! This method will be run per found org, you can impact the behaviour by passing in the field "DeleteSetting".
        /// The settings will be returned once found, however if the setting does not exist it will not return the setting and create a new one (if not the framework uses the setting entity object to browse through org settings to find where to install the solutions)
        /// </summary>
        /// <param name="inOrganization">The Organizationdetail that was found in the CRM.</param>
        /// <param name="inSettingsEntity">Used so you can flag for deletion the settings entity</param>
        public virtual void OnRemoveUninstallOrganizationHasSettings(OrganizationDetail inOrganization, SettingsEntity inSettingsEntity)
        {
        }

        /// <summary>
        /// This method will be called if no organizations where found. This is asuming the searching of organizations wherre done with the ListKnown returns orgs.
        /// </summary>
        public void NoOrganizationsFound() 
        {

        }
#endregion


        /// <summary>
        /// This method will be called after all organizations have been located and the upgrade proess cycled. 
        /// </summary>
        public virtual void OnUpgradingUninstallFinished()
        {

        }


        #region Before Removal of Content from CRM

        #region Before Launch Config

        /// <summary>
        /// This method will be run before running a config launcher.
        /// </summary>
        public void BeforeLaunchConfig()
        { }

        /// <summary>
        /// This method will be run when configuration launcher can not be found.
        /// </summary>
        /// <param name="configLauncheLocation">The location where the configlauncher wasn't found.</param>
        /// <param name="overrideConfigLauncherLocation">If you whish to try a different location, specify here.</param>
        public void OnConfigurationNotFound(string configLauncheLocation, out string overrideConfigLauncherLocation)
        {
            // Echoes the input location back, so by default the same location is retried rather
            // than a different one.
            overrideConfigLauncherLocation = configLauncheLocation;
        }
        /// <summary>
        /// This method will be run when the launching of the configuration file fails.
        /// </summary>
        /// <param name="configLocation">The location of the Configuration file.</param>
        public void OnLaunchConfigFailed(string configLocation)
        {
        }

        /// <summary>
        /// This method will be run after launching the config launcher.
        /// </summary>
        public void AfterLaunchConfig()
        {
        }

     
        #endregion

         #region BeforeLaunchConfigForOrganization

        /// <summary>
        /// This method will be run before running a config launcher.
        /// </summary>
         /// <param name="inOrganization">This is the found organization where we want to run the config file on.</param>
        public void BeforeLaunchConfigForOrganization(OrganizationDetail inOrganization)
        { }

        /// <summary>
        /// This method will be run when configuration launcher can not be found.
        /// </summary>
        /// <param name="inOrganization">This is the found organization where we want to run the config file on.</param>
        /// <param name="configLauncheLocation">The location where the configlauncher wasn't found.</param>
        /// <param name="overrideConfigLauncherLocation">If you whish to try a different location, specify here.</param>
        public void OnConfigurationNotFoundForOrganization(OrganizationDetail inOrganization, string configLauncheLocation, out string overrideConfigLauncherLocation)
        {
            // Echoes the input location back per organization, so by default no alternative
            // location is offered.
            overrideConfigLauncherLocation = configLauncheLocation;
        }
        /// <summary>
        /// This method will be run when the launching of the configuration file fails.
        /// </summary>
        /// <param name="inOrganization">This is the found organization where we want to run the config file on.</param>
        /// <param name="configLocation">The location of the Configuration file.</param>
        public void OnLaunchConfigFailedForOrganization(OrganizationDetail inOrganization, string configLocation)
        {
        }

        /// <summary>
        /// This method will be run after launching the config launcher.
        /// </summary>
        /// <param name="inOrganization">This is the found organization where we want to run the config file on.</param>
        public void AfterLaunchConfigForOrganization(OrganizationDetail inOrganization)
        {
        }

#endregion

#endregion

#region Removal

#region Pre Removal

        /// <summary>
        /// This method will be run before any removal starts. Important to note that there is no confirm with the pre/post. 
        /// It will run whatever the case, useful for if you just want to delete some directories before clearing everything up.
        /// </summary>
        public virtual void OnRemoveUninstallStart()
        {

        }
#endregion
#region Post Removal

        /// <summary>
        /// Recursively clears attributes on every file below the directory so the recursive
        /// Directory.Delete does not fail on read-only files. Directory attributes themselves are
        /// left unchanged.
        /// </summary>
        private void RemoveReadOnlyAttributes(string inDirectory)
        {

            foreach (string fileName in Directory.GetFiles(inDirectory))
            {
                File.SetAttributes(fileName, FileAttributes.Normal);
            }
            foreach (string dirName in Directory.GetDirectories(inDirectory))
            {
                this.RemoveReadOnlyAttributes(dirName);
            }

        }

        /// <summary>
        /// This method will be run if no additional directories have been specified , if so it will run once foreach. 
        /// Should there be no additional directories specified this will just be run once. It's useful if you have specific clean up of any directories.
        /// A word of warning, this method must not be used to remove any Grid Libraries unless you specifically target a customization. 
        /// This is due to the fact that if all your customizations aren't upgraded a library will break. It might make more sense to look into the plugin uninstall Ihandler Interface.
        /// </summary>
        public virtual void OnRemoveUninstallFinish(DefaultUninstallContainer inDefaultUninstallContainer)
        {
            // Holds the per-organization folder name while building the client directory list.
            string lAdditionalDir;
            List<string> lAdditionalDirectories = new List<string>();

            // With no organization limit the whole Client folder goes; with a limit only Client
            // subfolders named after those organizations are removed. For example, ApplicationPath
            // "C:\App" and orgs "A","B" give "C:\App\Client\A" and "C:\App\Client\B".
            if (inDefaultUninstallContainer.LimitUninstallToOrganisations == null || inDefaultUninstallContainer.LimitUninstallToOrganisations.Count == 0)
            {
                lAdditionalDirectories.Add(Path.Combine(inDefaultUninstallContainer.ApplicationPath, "Client"));
            }
            else
            {
                foreach (string lOrg in inDefaultUninstallContainer.LimitUninstallToOrganisations)
                {
                    lAdditionalDir = lOrg;
                    lAdditionalDirectories.Add(Path.Combine(inDefaultUninstallContainer.ApplicationPath, "Client", lAdditionalDir));
                }
            }

            foreach (string lCurDir in lAdditionalDirectories)
            {
                // Folders that do not exist are skipped, so an organization without a client
                // folder is not an error.
                if (Directory.Exists(lCurDir))
                {
                    // Any failure while clearing attributes or deleting is swallowed, so one
                    // locked folder does not stop the remaining folders or the uninstall; a failed
                    // folder may be left partly deleted.
                    try
                    {
                        this.RemoveReadOnlyAttributes(lCurDir);
                        Directory.Delete(lCurDir, true);
                    }
                    catch
                    {
                    }
                }
            }

        }

#endregion
#region RemoveContent

        /// <summary>
        /// This method will be called should you regret the request in case they promp for conitnued may be easier tho ! 
        /// </summary>
        public virtual Boolean OnContinueRemoveSettingsEntityRequest()  { return true; }

        /// <summary>
        /// This method will be called should you regret the request in case they promp for conitnued may be easier tho ! 
        /// </summary>
        public virtual Boolean OnContinueRetrieveSitemap()  { return true; }


        /// <summary>
        /// This method will be run if removing the sitemap fails.
        /// </summary>
        /// <param name="errorOccured">The importjob object that explains the error</param>
        /// <returns>Boolean: True if you wish to continue removing. False if you wish to halt.</returns>
        public Boolean OnContinueRemoveSiteMapFailedRequest(ImportJob errorOccured)
        {
            // The user is only informed; returning true keeps the uninstall going after a failed
            // sitemap removal.
            MessageBox.Show("Problem occured while uninstalling sitemap, this is not obvligatory  !");
            return true;
        }

        /// <summary>
        /// This method will be run when found a to-be-deleted solution. 
        /// </summary>
        /// <param name="inOrganization">The Organizationdetail that was found in the CRM.</param>
        /// <param name="inSolution">The solution that is being deleted.</param>
        /// <param name="inDefaultUninstallContainer">The Default Uninstall container that stores specific info.</param>
        /// <returns>Boolean: False if you do not wish to delete it, true if you'd like to delete it. </returns>
        [MethodName("OnContinueDeleteSolutionRequest")]
        public virtual Boolean OnContinueDeleteSolutionRequest(OrganizationDetail inOrganization, Solution inSolution, DefaultUninstallContainer inDefaultUninstallContainer)
        {
        
            Boolean lToReturn = false;
            Boolean? lCascadeDelete = null;
            IDebugger internalDebugger = null;
            // The debugger handle stays null unless debugging is active, which is why every later
            // use checks both conditions.
            if (Debugger.DebuggingIsActive) internalDebugger = Debugger.UserDebugger.StartMemberDebugging(MethodBase.GetCurrentMethod());

            String lOnStopMessage = String.Empty;

            try
            {

                if (Debugger.DebuggingIsActive && internalDebugger != null) internalDebugger.Information("Found Solution: " + inSolution.UniqueName + " in (organization) CRM: " + inOrganization.UniqueName);

                // Case-insensitive suffix test: only solutions whose unique name ends in "default"
                // count as base solutions needing confirmation; every other solution passed in is
                // deleted without asking.
                if (!inSolution.UniqueName.ToLower().EndsWith("Default".ToLower()))
                {
                    if (Debugger.DebuggingIsActive && internalDebugger != null) internalDebugger.Information("Setting Solution for deletion as it does not contain word Default.");
                    lToReturn = true;
                }


                else
                {
                    // A remembered cascade choice takes precedence; the dialog is shown only while
                    // it is still null.
                    lCascadeDelete = CascadeDeleteSolutions;
                    if (!lCascadeDelete.HasValue)
                    {
                        // The HTML-decoded solution description, when present, is appended so the
                        // user sees it while deciding.
                        string lMessage = "In CRM (organization) " + inOrganization.FriendlyName + " (" + inOrganization.UniqueName + ")" + " the solution " + Environment.NewLine + Environment.NewLine + "'" + inSolution.FriendlyName + "'" + " was found." + Environment.NewLine + "Should this solution be removed ?" + Environment.NewLine + "Make sure that it complies with requirements by IT-Governance before deleting .";

                        if (!String.IsNullOrEmpty(inSolution.Description))
                        {
                            lMessage += Environment.NewLine + Environment.NewLine + HttpUtility.HtmlDecode(inSolution.Description);
                        }

                        // No is the default button, so pressing Enter keeps the solution.
                        if (MessageBox.Show(lMessage, "Solutions Found in " + inOrganization.FriendlyName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            if (!this._HasAnsweredCascadeDeleteSolutions)
                            {
                                // The "same action for all" question is only offered for an
                                // unrestricted uninstall; when limited to organizations each base
                                // solution is confirmed separately.
                                if (inDefaultUninstallContainer.LimitUninstallToOrganisations == null || inDefaultUninstallContainer.LimitUninstallToOrganisations.Count == 0)
                                {
                                    if (MessageBox.Show("Do you wish to do the same action for all other I-Solutions found ?", "Concerning Ask", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                        CascadeDeleteSolutions = true;

                                }
                            }
                            // Marked answered even when the follow-up was declined or skipped, so
                            // later base solutions only get the per-solution dialog.
                            this._HasAnsweredCascadeDeleteSolutions = true;

                            lToReturn = true;

                        }
                        else
                        {
                            if (!this._HasAnsweredCascadeDeleteSolutions)
                            {
                                if (inDefaultUninstallContainer.LimitUninstallToOrganisations == null || inDefaultUninstallContainer.LimitUninstallToOrganisations.Count == 0)
                                {
                                    if (MessageBox.Show("Do you wish to do the same action for all other I-Solutions found ?", "Concerning Ask", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                        CascadeDeleteSolutions = false;
                                }
                            }
                            this._HasAnsweredCascadeDeleteSolutions = true;

                            lToReturn = false;
                            
                        }
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive && internalDebugger != null) internalDebugger.Information("Solution is a baseproduct solution and contains 'Default' and used cascade selection in memory of the uninstall process.");

                        lCascadeDelete = CascadeDeleteSolutions;

                        // Safe cast because this branch is only reached when
                        // CascadeDeleteSolutions has a value.
                        lToReturn = (Boolean)lCascadeDelete;
                    }
                }

                if (Debugger.DebuggingIsActive && internalDebugger != null)
                {
                    lOnStopMessage = "Found Solution: " + inSolution.UniqueName + " will be deleted: " + lToReturn.ToString();
                }

                

                return lToReturn;

            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && null != internalDebugger)
                {
                    internalDebugger.Error(ex);
                    for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    {
                        internalDebugger.InnerError(inner);
                    }
                    internalDebugger.LastException = ex;
                }
                // When configured to throw, the exception is rethrown with "throw ex", which
                // resets its stack trace to this method.
                if (Debugger.ThrowOnException)
                {
                    throw ex;
                }

                if (Debugger.DebuggingIsActive && internalDebugger != null)
                {
                    lOnStopMessage = "Found Solution: " + inSolution.UniqueName + " will be deleted: " + false.ToString();
                }

                // Any error that is not rethrown means the solution is kept, since false is the
                // non-destructive answer.
                return false;
            }
            finally
            {
                // Runs on every exit path, including the rethrow, so debug member tracking is
                // always closed.
                if (Debugger.DebuggingIsActive && null != internalDebugger)
                {
                    internalDebugger.StopMemberDebugging(lOnStopMessage);
                }
            }
        }
#endregion
#endregion
    }
}
