/*
 * Runs the upgrade path of the installer and exposes the public entry points for installing,
 * upgrading and backing up. upg_Upgrade wires up the upgrade handler and reads the install
 * container from onApplicationUpgradeStart, and that container decides every later branch. On the
 * full path it takes a CRM connection, writes a registry marker, copies the Eula file, creates
 * product default pages on IIS sites, starts an application pool, runs the organization browser
 * and readme, then processes recommended uninstalls. Silent runs and hosted servers leave early
 * with 0, a failed connection returns -5, and a full run returns the container's ReturnCode.
 * WireDown_ForUpgrade runs in a finally block on every exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Crm.Sdk.Messages;
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;
using ALVORIA.CrmDataProvider.Titan.Settings;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Tooling.Connector;
using Microsoft.Xrm.Sdk.Discovery;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.DPController;
using static ALVORIA.CrmDataProvider.Helper.Definitions;
using System.Diagnostics;
using Microsoft.Web.Administration;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;

namespace ALVORIA.CrmDataProvider.InstallFramework
{
    public partial class InstallManager: IOrganizationBrowser
    {
        #region Public Methods

        /// <summary>
        /// Returns 0 for a silent run or a hosted server, -5 when no connection can be obtained or
        /// the user cancels, and otherwise infos.ReturnCode. The method has only try/finally, so
        /// any exception thrown by a step that is not wrapped in its own catch reaches the caller
        /// after WireDown_ForUpgrade has run.
        /// </summary>
        private int upg_Upgrade(IUpgradeHandler inApplication)
        {
            int retVal;
            InfoContainer.DefaultInstallContainer infos;
            // Becomes true only when this method switched debugging on itself. Later it is used to
            // name the debug file "Upgrade".
            bool keepDebuggingStatus = false;
            ManagedConnection connMgr;
            bool checkSkipUpgrade;


            try
            {
                // Must come before onApplicationUpgradeStart and the other handler callbacks,
                // which go through the wired-up application; the finally block undoes it.
                WireUp_ForUpgrade(inApplication);

     	        // Debugging is forced on for the whole upgrade, so every DebugMsg below is
     	        // written.
     	        if (!Debugger.DebuggingIsActive)
                {
                    keepDebuggingStatus = true;
                    Debugger.DebuggingIsActive = true;
                }
            

                // The returned container drives every branch that follows: product, product type,
                // connection and plugin needs, silent flag, IIS sites and return code.
                infos = onApplicationUpgradeStart();
                
                // A silent run does no upgrade work at all. It only calls onUpgradeFinished and reports success,
                // before any connection or registry step.
                if (RunSilent)
                {
                    Debugger.StaticDebugger.Information("Error Popups are suppressed");
                    onUpgradeFinished();
                    retVal = 0;
                    return retVal;
                }

                // Stays null for products that need no CRM connection. Later steps that read
                // connMgr are guarded by RequiresCRMConnection or by the null-conditional check on
                // the connection type.
                connMgr = null;
                checkSkipUpgrade = false;

                // A hosted server calls onUpgradeFinished here and sets checkSkipUpgrade. It still
                // writes the registry marker below and then returns 0, so onUpgradeFinished is not
                // called a second time.
                if (IsBelmeTixAzureServer(infos.InstallProduct))
                {
                    ManagedConnection.Instance.DebugMsg("Skipping upgrade steps for hosted server");
                    onUpgradeFinished();
                    checkSkipUpgrade = true;
                }
                else if (infos.InstallProductType == eProductType.server)
                {
                    ManagedConnection.Instance.DebugMsg("Infos: InstallProductType is server");
                    // Both calls differ only in their last argument. ReducedInteraction passes
                    // false, so no user interaction is enabled while connecting.
                    if (ReducedInteraction)
                    {
                        ManagedConnection.Instance.DebugMsg("Bypassing User Interaction 1");
                        connMgr = 
                            ManagedConnection.GetManagedConnectionForConfig(
                                infos.InstallProduct,     infos.InstallProductType, 
                                true,   // Allow Catch Errors
                                infos.RequiresPlugins,    null,    false, 
                                false);     
                    }
                    else
                    {
                    connMgr = ManagedConnection.GetManagedConnectionForConfig(
                            infos.InstallProduct, infos.InstallProductType, 
                             true,       // Allow Catch Errors
                             infos.RequiresPlugins, null, false, 
                            true    // Enable User Interaction
                            );     
                    }
                }
                else if (infos.RequiresCRMConnection)
                {
                    ManagedConnection.Instance.DebugMsg("Infos: RequiresCRMConnection set to true");
                    
                    connMgr = ManagedConnection.GetManagedConnectionForConfig(
                        infos.InstallProduct, infos.InstallProductType, 
                        true,       // Allow Catch Errors
                        infos.RequiresPlugins, null, false, 
                        false);     

                }
                else
                {
                    ManagedConnection.Instance.DebugMsg("Infos: RequiresCRMConnection set to false");
                }

                // Retries until a connection exists. A silent install gives up at once with -5.
                // Otherwise the user is asked: Yes cancels with -5, and No retries with user
                // interaction enabled. A server product that does not require a CRM connection
                // never enters this loop, even if connMgr is null.
                if (!checkSkipUpgrade && infos.RequiresCRMConnection)
                {
                    while (connMgr == null)
                    {
                        ManagedConnection.Instance.DebugMsg("FAILED to Get Managed Connection");
                        if (!infos.SilentInstall)
                        {
                            if (DialogResult.Yes == MessageBox.Show(
                                "FAILED to Get Connection Manager: You can cancel, retry or run installation again" + Environment.NewLine + "Do you want to cancel upgrade?", 
                                infos.InstallProduct + " Upgrade",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Warning)
                                )
                            {
                                retVal = -5;
                                return retVal;
                            }
                            else
                            {
                                connMgr = ManagedConnection.GetManagedConnectionForConfig(
                                    infos.InstallProduct,
                                    infos.InstallProductType,
                                    true,   // Allow Catch Errors
                                    infos.RequiresPlugins, null, false,
                                    true    // Enable User Interaction
                                    );
                            }
                        }
                        else
                        {
                            retVal = -5;
                            return retVal;
                        }
                    }
                }



                if (!checkSkipUpgrade)
                {
                    // The debug file is renamed only when this method turned debugging on, so an
                    // existing debug session keeps its own file name.
                    if (keepDebuggingStatus)
                    {
                        Debugger.UserDebugger.DebugFileName = "Upgrade";                     
                    }

                    ManagedConnection.Instance.DebugMsg("**********************************************************");
                    ManagedConnection.Instance.DebugMsg("***  This is a Plugin Upgrade");
                    ManagedConnection.Instance.DebugMsg(infos.ToString());
                    ManagedConnection.Instance.DebugMsg("**********************************************************");
                }




                // The marker is written on both the hosted-server path and the full path. Any
                // failure is swallowed, including a missing key, for which OpenSubKey returns null
                // and SetValue throws.
                var CurrentAppRegRoot = DPRegistryController.ApplicationRegistryRoot;
                ManagedConnection.Instance.DebugMsg("CurrentAppRegRoot: " + CurrentAppRegRoot);
                try
                {
                    var regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(CurrentAppRegRoot, true);
                    regKey.SetValue("StandardUpgrade", "true:from_src:" + "upgrade v5.0.3  crm14");
                }
                catch
                {

                }

                // The hosted-server path ends here with success, after the marker and before any
                // file, IIS or organization work.
                if (checkSkipUpgrade)
                {
                    retVal = 0;
                    return retVal;
                }

                #region Copy Eula.txt to Crm Web     Root FileName = ManagedConnection.DefaultInstallFile
                
                // Source and destination both lie in the application installation directory. The
                // destination name comes from ManagedConnection.DefaultInstallFile, and a missing
                // Eula.txt is only logged.
                try
                {
                    var fileNameFrom = Path.Combine(DPRegistryController.ApplicationInstallationPath, "Eula.txt");
                    ManagedConnection.Instance.DebugMsg("Copying " + fileNameFrom);
                    if (File.Exists(fileNameFrom))
                    {
                        ManagedConnection.Instance.DebugMsg("Eula.txt exists in Installation Directory");
                        var fileToCrmRoot = Path.Combine(DPRegistryController.ApplicationInstallationPath, ManagedConnection.DefaultInstallFile);
                        ManagedConnection.Instance.DebugMsg("Will Copy to...  ");
                        // The read-only flag is cleared first because File.Copy with overwrite
                        // fails on a read-only destination. Any error in this block is swallowed
                        // and the upgrade continues.
                        if (File.Exists(fileToCrmRoot))
                        {
                            FileAttributes attributes = File.GetAttributes(fileToCrmRoot);
                            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                attributes = attributes & ~FileAttributes.ReadOnly;
                                ManagedConnection.Instance.DebugMsg("Removed ReadOnly from destination");
                                File.SetAttributes(fileToCrmRoot, attributes);
                            }
                        }
                        ManagedConnection.Instance.DebugMsg("Attributes OK...");
                        File.Copy(fileNameFrom, fileToCrmRoot, true);
                        ManagedConnection.Instance.DebugMsg("File copy complete  to --> " + fileToCrmRoot);
                    }
                    else
                    {
                        ManagedConnection.Instance.DebugMsg("Eula.txt is MISSING from Installation Directory");
                    }
                }
                catch 
                {     
                    
                }

                #endregion Copy Eula.txt to Crm Web     Root FileName = ManagedConnection.DefaultInstallFile
                


                #region Setup Crm Web Root 
                // Set true only when the CRM registry CurrentVersion has a major version of 6 or
                // more. It gates page creation below.
                bool checkIfCrmServerInstalled = false;
                // A server type that does not require a CRM connection may have no connMgr; without
                // one the connection is not known to be local, so the block is skipped as well.
                if (infos.InstallProductType == eProductType.server 
                    && connMgr?.InitParameters.CrmConnectionType == eCrmConnectionType.crmStandard
                    && string.IsNullOrEmpty(infos.PresetInstallationOrganizationName))
                {
                    if (infos.RequiresCRM || infos.UseWebSiteIfCRMPresent)
                    {
                        try
                        {

                            // The key is read under WOW6432Node. A missing key leaves the flag
                            // false and is only logged.
                            RegistryKey setupRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\MSCRM");
                            if (setupRegKey != null)
                            {
                                var crmVersionText = setupRegKey.GetValue("CurrentVersion", string.Empty).ToString();

                                if (!string.IsNullOrEmpty(crmVersionText))
                                {
                                    var vers = new Version(crmVersionText);
                                    if (vers.Major >= 6)
                                    {
                                        checkIfCrmServerInstalled = true;
                                        if (Debugger.DebuggingIsActive)
                                        {
                                            ManagedConnection.Instance.DebugMsg("CheckIfCrmServerInstalled: We have a major a higher than 5 = (" + crmVersionText + ") so suitable crmwebroot is allowed.");
                                        }
                                    }
                                    else
                                    {
                                        if (Debugger.DebuggingIsActive)
                                        {
                                            ManagedConnection.Instance.DebugMsg("WARNING: CrmWebRoot Check cannot be performed since version found is not 5 or greater = " + crmVersionText);
                                        }
                                    }
                                }
                                else
                                {
                                    if (Debugger.DebuggingIsActive)
                                    {
                                        ManagedConnection.Instance.DebugMsg("WARNING: CrmWebRoot Check cannot be performed since version cannot be read or discovered");
                                    }
                                }

                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive)
                                {
                                    ManagedConnection.Instance.DebugMsg("WARNING: CrmWebRoot Check cannot be performed since version cannot be read or discovered because SetupRegKey is Null");
                                }
                            }
                        }
                        catch
                        {

                        }
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("checkIfCrmServerInstalled: " + checkIfCrmServerInstalled.ToString());
                        }

                        // The outer condition already proved connMgr non-null, so the Product
                        // fields used in the message can be read here.
                        if (checkIfCrmServerInstalled == false && infos.RequiresCRM)
                        {
                           MessageBox.Show("This product requires a CRM server component. Please chose CRM to install options or disable Debugging to suppress this message.\n\nProduct: " + connMgr.Product.ToString() + " " + connMgr.ProductType.ToString() + ".", "CRM is required for " + connMgr.Product.ToString() + " " + connMgr.ProductType.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }


                // Runs only when CRM version 6 or later was detected. Otherwise only the debug
                // message in the else branch is written.
                if (checkIfCrmServerInstalled)
                {
                    Exception excCopying;
                    int iisPort;
                    foreach (var iisSiteInfo in infos.IISSites)
                    {
                        // Pages are handled only for sites flagged CreateWebPage that also pass
                        // onContinueUpgradeIISSiteInstallation. The && stops onContinueUpgradeIISSiteInstallation from being called for sites without the flag.
                        if ((iisSiteInfo.CreateWebPage == true)
                            && onContinueUpgradeIISSiteInstallation(iisSiteInfo))
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                ManagedConnection.Instance.DebugMsg("About to check if a crmwebroot folder exists in the ApplicationRoot");
                            }
                            excCopying = null;
                            {
						
                                // The helper returns a positive port when the default page already
                                // exists. OverrideWebSiteProduct selects another product's page
                                // instead of the default one.
                                iisPort = -1;
                                if (iisSiteInfo.OverrideWebSiteProduct != null)
                                {
                                    iisPort = VirtualDirectoryHelper.VirtualDirectoryHelper.CheckProductDefaultPageExists((eProduct)iisSiteInfo.OverrideWebSiteProduct);
                                }
                                else
                                {
                                    iisPort = VirtualDirectoryHelper.VirtualDirectoryHelper.CheckProductDefaultPageExists();
                                }

                                

                                // A positive port means the product default page already exists.
                                // Its port is recorded and the pages are left unchanged. Otherwise
                                // a port is taken from onIISSiteUpgradeRequestApplicationPort and the page is created on it.
                                if (iisPort > 0)
                                {
                                    if (Debugger.DebuggingIsActive)
                                    {
                                        ManagedConnection.Instance.DebugMsg("The virtual directory DOES exist");
                                    }
                                    iisSiteInfo.AppliedPort = iisPort;
                                    // just keep the pages as is
                                }
                                else
                                {
                                    // The handler supplies the port, and it is stored on the site
                                    // entry before creation is attempted, so AppliedPort holds it
                                    // even if creation fails.
                                    iisPort = onIISSiteUpgradeRequestApplicationPort();
                                    iisSiteInfo.AppliedPort = iisPort;

                                    try
                                    {
                                        // A failure is logged and shown to the user, and the loop
                                        // then goes on to the next site.
                                        VirtualDirectoryHelper.VirtualDirectoryHelper.CreateProductDefaultPage(iisPort,true, iisSiteInfo.OverrideWebSiteProduct);
                                        if (Debugger.DebuggingIsActive)
                                        {
                                            ManagedConnection.Instance.DebugMsg("After create default product page ");
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        excCopying = exc;
                                        if (Debugger.DebuggingIsActive)
                                        {
                                            ManagedConnection.Instance.DebugMsg("Error: Cannot create product page Site " + exc.Message);
                                        }
                                        MessageBox.Show("Error Create default Product Page for " + connMgr.Product.ToString() + " " + connMgr.ProductType.ToString() + ".", "Product Install Error in Site " + connMgr.Product.ToString() + " " + connMgr.ProductType.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }                             
                            }

                        }
                    }
                }
                else
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Cannot create default page because CRMWebRoot doesn't exist");
                    }
                }

                #endregion Setup Crm Web Root

                ManagedConnection.Instance.DebugMsg("***  Managed Connection Obtained");

                #region Start App Pool

                // The pool name is built from the ManagedConnection product and product type, not
                // from the site entry, so every iteration targets the same pool. Example: product
                // AutoMerge with type server looks up "AutoMergeserver". A missing pool is
                // skipped, and a start error is only logged.
                foreach (var iisSiteInfo in infos.IISSites)
                {
                    ManagedConnection.Instance.DebugMsg("***  GetAppPoolForWebSite");
                    var appPool = VirtualDirectoryHelper.VirtualDirectoryHelper.GetAppPoolForWebSite(ManagedConnection.Instance.Product.ToString() + ManagedConnection.Instance.ProductType.ToString());
                    if (appPool != null)
                    {
                        try
                        {
                            appPool.Start();
                        }
                        catch (Exception exc)
                        {
                            ManagedConnection.Instance.DebugMsg("***  Error stopping pool: " + exc.Message + Environment.NewLine + exc.StackTrace);
                        }
                        ManagedConnection.Instance.DebugMsg("***  Stopped Pool: " + appPool.Name);
                    }
                }


                ManagedConnection.Instance.DebugMsg("***  Stop/Start of Application Pool Complete");

                #endregion Start App Pool

                ManagedConnection.Instance.DebugMsg("***  Non Plugin Step running");

                #region Open Org Browser

                // Discovery failures are swallowed and leave discovered null. The organization
                // browser still runs for server products, and only the readme step depends on
                // discovery.
                if (infos.RequiresCRMConnection )
                {
                    List<OrganizationDetail> discovered = null;
                    try
                    {
                        discovered = connMgr.CrmCommunicator.CrmOrganisations(connMgr.InitParameters);
                    }
                    catch
                    {
                    }

     
                    if (infos.InstallProductType == eProductType.server)
                    {
                        ManagedConnection.Instance.DebugMsg("Must run OrganizationBrowser for infos.InstallProductType == eProductType.server");
                        // Run only if in eLive connection type


                        bool allowRunOrganizationBrowser = true;
                        
                        List<string> extractOrganizations = null;
                        
                        // ActivityTools and GroupCalendar get an organization list only on a
                        // crmLive connection. The "local" global option below overrides that and
                        // always allows it.
                        if (infos.InstallProduct == eProduct.ActivityTools || infos.InstallProduct == eProduct.GroupCalendar)
                        {
                            if (connMgr.InitParameters.CrmConnectionType != eCrmConnectionType.crmLive)
                            {
                                // do not run orgbrowser
                                allowRunOrganizationBrowser = false;
                            }
                        }

                        if (ManagedConnection.globalOptions == "local")
                        {
                            ManagedConnection.Instance.DebugMsg("Must run OrganizationBrowser for for local mode override");
                            allowRunOrganizationBrowser = true;
                        }

                        if (allowRunOrganizationBrowser)
                        {
                            ManagedConnection.Instance.DebugMsg("Setting up OrganizationBrowser for Installation of Organization " + connMgr.InitParameters.OrganisationName);
                            extractOrganizations = new List<string>();
                            extractOrganizations.Add(connMgr.InitParameters.OrganisationName);
                        }
                        else
                        {
                            ManagedConnection.Instance.DebugMsg("Skipping run of OrganizationBrowser");
                        }

                        // The browser is started even when it is not allowed; in that case the
                        // list it receives is null instead of one entry holding the connected
                        // organization's name.
                        OrganizationBrowser.Instance.Start(inApplication, connMgr, extractOrganizations, infos);
                    }

                    // With a null list, discovered?.Count is null and the comparison is false, so
                    // the readme opens only when at least one organization was discovered and
                    // interaction is not reduced.
                    if (discovered?.Count >= 1)
                    {
                        ManagedConnection.Instance.DebugMsg("Invoked InstallOverview because discovered?.Count >= 1");
                        if (!ReducedInteraction)
                        {
                            InvokeInstallOverview(infos);
                        }
                    }



                }

                  
                #endregion Open Org Browser

                #region Uninstall Recommends, ...

                try
                {
                    // Errors in recommended uninstalls are swallowed, so they never change the
                    // return code.
                    ProcessRecommendedUninstalls(infos, ManagedConnection.Instance.DefaultDebugger);
                }
                catch
                {}
                #endregion


                ManagedConnection.Instance.DebugMsg("About to invoke cleanErrorPopup");

                onUpgradeFinished();

                ManagedConnection.Instance.DebugMsg("5.0.19 MSIX: cleanErrorPopup done (move to silentinstall)");


                // The full path returns whatever code the container holds. It is not forced to 0.
                retVal = infos.ReturnCode;
            }
            finally
            {
                // Runs on every exit, including the early returns for silent, hosted and
                // failed-connection runs and any exception thrown.
                WireDown_ForUpgrade(inApplication);
            }

            return retVal;

        }

        /// <summary>
        /// Takes an object and silently does nothing unless it is a DefaultInstallContainer. It
        /// maps the product to a readme file inside InstallLocation and opens it only if that file
        /// exists.
        /// </summary>
        public void InvokeInstallOverview(object parms)
        {
            ManagedConnection.Instance.DebugMsg("entering InvokeInstallOverview");

            var infos = parms as InfoContainer.DefaultInstallContainer;

            if (infos != null)
            {
                ManagedConnection.Instance.DebugMsg("InvokeInstallOverview installloc is ");
                var installLoc = infos.InstallLocation;
                string exeName = string.Empty;
                if (infos.InstallProduct == eProduct.ActivityTools)
                {
                    exeName = "Readme.html";
                    // ActivityTools with the "local" global option opens LocalReadme.html instead
                    // of Readme.html.
                    if(ManagedConnection.globalOptions == "local")
                    {
                        exeName = "LocalReadme.html";
                    }


                }
                else if (infos.InstallProduct == eProduct.AttachmentExtractor)
                {
                    exeName = "DocumentHandlingExtractor_Readme.html";
                }
                else if (infos.InstallProduct == eProduct.AutoMerge)
                {
                    exeName = "AutoMerge_Readme.html";
                }
                else if (infos.InstallProduct == eProduct.DocumentsCorePack)
                {
                    exeName = "DPs_Readme.html";
                }
                else if (infos.InstallProduct == eProduct.GroupCalendar)
                {
                    exeName = "UpgradeOverview.txt";
                }
                else if (infos.InstallProduct == eProduct.PowerSearch)
                {
                    exeName = "Readme.html";
                }
                else if (infos.InstallProduct == eProduct.SmartBar)
                {
                    exeName = "Insight_Readme.html";
                }
                else if (infos.InstallProduct == eProduct.SnippetCompiler)
                {
                    exeName = "SnippetCompiler_Readme.html";
                }

                // An unmapped product leaves exeName empty, so the combined path is
                // InstallLocation itself. File.Exists returns false for a directory, so nothing is
                // opened.
                installLoc = Path.Combine(installLoc, exeName);
                if (File.Exists(installLoc))
                {
                    // The readme path is passed straight to Process.Start.
                    Process.Start(installLoc);
                }
                
            }
        }


        /// <summary>
        /// Unlike Upgrade, this wrapper catches any exception from StartInstallation, logs it and
        /// returns installFailed instead of throwing.
        /// </summary>
        public int Install(IInstallHandler inApplication)
        {
            int returnResult;
            try
            {
                returnResult = StartInstallation(inApplication);
            }
            catch(Exception exc)
            {
                
                Debugger.StaticDebugger.Error("Cannot perform upgrade",exc);
                returnResult = installFailed;                 
            }
            return returnResult;
        }


        /// <summary>
        /// Passes the result of upg_Upgrade through unchanged, so exceptions from the upgrade reach
        /// the caller after WireDown_ForUpgrade has run.
        /// </summary>
        public int Upgrade(IUpgradeHandler inApplication)
        {
            return upg_Upgrade(inApplication);
        }


        /// <summary>
        /// Returns StartBackup's result unchanged, with no exception handling of its own.
        /// </summary>
        public int Backup(IBackupHandler backupHandler)
        {
            return StartBackup(backupHandler);
        }

        #endregion Public Methods
    }
}
