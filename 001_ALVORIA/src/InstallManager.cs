/*
 * Creates a Windows scheduled task from a ScheduledTaskInfoContainer and declares the delegate
 * signatures that InstallManager uses for install, upgrade, uninstall, backup, solution, sitemap,
 * IIS site and config-launcher callbacks. CreateScheduledTask resolves the executable and working
 * folder against the installation location, sets parameters, run time, account and triggers, then
 * saves the task. Every step is traced through a member debugger that exists only while
 * Debugger.DebuggingIsActive is set. The debugger is opened before any work and stopped in the
 * finally block. Failures are logged with their whole inner-exception chain and are passed to the
 * caller only when Debugger.ThrowOnException is set.
 */
using System;namespace ALVORIA.CrmDataProvider.InstallFramework{using System.Collections.Generic;using System.IO;using System.Linq;using System.Text;using ALVORIA.CrmDataProvider.PerfectCoding;using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;using ALVORIA.CrmDataProvider.Crm5.Solutions;using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;using ALVORIA.CrmDataProvider.Helper;using ALVORIA.CrmDataProvider.Titan.Settings;using Microsoft.Xrm.Sdk.Discovery;using Microsoft.Xrm.Sdk;using Microsoft.Web.Administration;using System.Net.Http;using System.ServiceModel;using Microsoft.Xrm.Tooling.Connector;using Microsoft.Xrm.Sdk.Client;using Microsoft.Xrm.Sdk.WebServiceClient;using global::CrmDataProvider.CRMWebService;public partial class InstallManager:IOrganizationBrowser{
#region Members & Structures
#region InstallManager Workflow Events
/// <summary>
/// Expects inTaskInfo and its TaskTrigger collection to be non-null; a null for either fails inside
/// the inner try and is handled like any other task error.
/// </summary>
[MethodName("CreateScheduledTask")]public static void CreateScheduledTask(InfoContainer.ScheduledTaskInfoContainer inTaskInfo,string inInstallationLocation){IDebugger localDebugger=null;
    if(Debugger.DebuggingIsActive)
    {
        // When debugging is off, localDebugger stays null, which is why every later use checks it.
        localDebugger=Debugger.UserDebugger.StartMemberDebugging("CreateScheduledTask",(string)null);
    }
    try
    {
        TaskScheduler.ScheduledTasks localService=new TaskScheduler.ScheduledTasks();
        TaskScheduler.Task localTask=default(TaskScheduler.Task);
        // Errors from building or saving the task are traced here and then passed on to the outer
        // handler, which rethrows them only when Debugger.ThrowOnException is set.
        try
        {
            localTask=localService.CreateTask(inTaskInfo.TaskName);
            // Path.Combine joins the two parts, so "C:\App" and "bin\run.exe" give
            // "C:\App\bin\run.exe"; if the relative part is rooted, the installation location is
            // dropped.
            localTask.ApplicationName=Path.Combine(inInstallationLocation,inTaskInfo.RelativeTaskExecuteableLocation);
            // An empty or null parameter string leaves Parameters at whatever value the new task
            // already has.
            if(!string.IsNullOrEmpty(inTaskInfo.ParametersForTask))localTask.Parameters=inTaskInfo.ParametersForTask;
            localTask.WorkingDirectory=Path.Combine(inInstallationLocation,inTaskInfo.RelativeTaskWorkFolderLocation);
            localTask.Comment=inTaskInfo.TaskDescription;
            // The whole-minute setting becomes a TimeSpan, so 90 gives a limit of one hour thirty
            // minutes.
            localTask.MaxRunTime=TimeSpan.FromMinutes(inTaskInfo.MaxRuntimeInMinutes);
            if(!string.IsNullOrEmpty(inTaskInfo.TaskUserFullQualifiedLogon))
            {
                localTask.SetAccountInformation(inTaskInfo.TaskUserFullQualifiedLogon,inTaskInfo.TaskUserPassword);
            }
            else
            {
                // Without a configured logon, an empty account name and a null password are still
                // passed explicitly instead of leaving the account unset.
                localTask.SetAccountInformation(string.Empty,null);
            }
            foreach(TaskScheduler.StartableTrigger loopTrigger in inTaskInfo.TaskTrigger)
            {
                // Each StartableTrigger is cast to Trigger; an element that is not a Trigger
                // throws InvalidCastException here, so Save is never reached.
                localTask.Triggers.Add((TaskScheduler.Trigger)loopTrigger);
            }
            // Close and Dispose run only after Save succeeds.
            localTask.Save();
            localTask.Close();
            localService.Dispose();
        }
        catch(Exception localException)
        {
            if(Debugger.DebuggingIsActive)
            {
                if(localDebugger != null)localDebugger.Error("ScheduledTask Error",localException);
            }
            // A bare throw keeps the original stack trace for the outer handler.
            throw;
        }
        // This message is written only when the inner try block completed and the task was
        // saved.
        if(Debugger.DebuggingIsActive)
        {
            if(localDebugger != null)localDebugger.Information("ScheduledTask created");
        }
    }
    catch(Exception localException)
    {
        if(Debugger.DebuggingIsActive)
        {
            if(localDebugger != null)
            {
                // Logs the outer exception and then each inner exception in turn. For A wrapping B
                // wrapping C, this gives Error(A), InnerError(B), InnerError(C).
                localDebugger.Error(localException);
                var innerException=localException.InnerException;
                while(innerException != null)
                {
                    localDebugger.InnerError(innerException);
                    innerException=innerException.InnerException;
                }
                // Stores the failure on the debugger so it can be read after the method returns.
                localDebugger.LastException=localException;
            }
        }
        // Without ThrowOnException, the error is swallowed and the method returns normally, so a
        // caller cannot tell from the call alone that no task was saved.
        if(Debugger.ThrowOnException)throw localException;
        if(Debugger.DebuggingIsActive)
        {
            if(localDebugger != null)localDebugger.Information("Error On CreateScheduledTask");
        }
    }
    finally
    {
        if(Debugger.DebuggingIsActive)
        {
            // Runs on success and on failure, so every StartMemberDebugging is matched by a stop.
            if(localDebugger != null)localDebugger.StopMemberDebugging();
        }
    }
}
#endregion
#endregion
#region Event Definitions
public delegate void DefaultUninstallContainerEvent(InfoContainer.DefaultUninstallContainer iDefaultUninstallContainer);
/// <summary>
/// The out parameter is how a handler hands back a replacement location for the silent registry
/// file.
/// </summary>
public delegate void RequestSilentRegistryFile(out string overrideSilentRegistryLocation);
public delegate void UseSilentRegistryFile(string silentRegistryLocation,out string overrideSilentRegistryLocation);
public delegate void RequestInitParameters(string registryRootLocation);
public delegate void RespondInitParameters(InitParameters actualSelection);
public delegate InfoContainer.DefaultInstallContainer RequestControlInfoInstall();
public delegate InfoContainer.DefaultInstallContainer RequestControlInfoUpgrade();
public delegate InfoContainer.DefaultUninstallContainer RequestControlInfoUninstall();
public delegate InfoContainer.DefaultBackupContainer RequestControlInfoBackup();
public delegate InfoContainer.DefaultInstallContainer PostProcessControlInfoInstall(InfoContainer.DefaultInstallContainer inInfoContainer);
public delegate InfoContainer.DefaultUninstallContainer PostProcessControlInfoUninstall(InfoContainer.DefaultUninstallContainer inInfoContainer);
public delegate void ScheduledTaskCreationSuccess(InfoContainer.ScheduledTaskInfoContainer inTask);
public delegate void ScheduledTaskCreationFailed(InfoContainer.ScheduledTaskInfoContainer inTask,Exception reason);
public delegate void SolutionProcessing(out MsCrmExportedSolution targetSolution);
public delegate void SolutionVersionInfoEvent(InstallFramework.SolutionVersionInfo inSVN);
/// <summary>
/// The handler fills a map keyed by Guid with a bool for each entry.
/// </summary>
public delegate void RequestAdditionalRightsCheck(out Dictionary<Guid,bool> additionalRight);
/// <summary>
/// The bool result decides whether processing continues after an additional-rights check fails.
/// </summary>
public delegate bool AdditionalRightsFailedContinueRequest(Dictionary<Guid,bool> additionalRight);
public delegate bool OnRequestIISSiteInstallation(InfoContainer.IISSiteCreationContainer currentSite);
public delegate void OnIISSiteInstallationFailed(InfoContainer.IISSiteCreationContainer currentSite);
/// <summary>
/// The handler returns a bool and, through the out parameter, a site container, and it receives the
/// exception that caused the failure.
/// </summary>
public delegate bool OnRequestISSiteInstallationFailureRetry(out InfoContainer.IISSiteCreationContainer currentSite,Exception errorOccured);
public delegate bool SolutionProcessingFailedContinueRequest(MsCrmExportedSolution targetSolution,global::CrmDataProvider.CRMWebService.ImportJob errorOccured);
public delegate bool OrganizationSolutionContinueEvent(OrganizationDetail inOrganization,global::CrmDataProvider.CRMWebService.Solution inSolution,InfoContainer.DefaultUninstallContainer inDefaultUninstallContainer);
public delegate bool ContinueRequest();
public delegate void ChangeSitemap(Crm5.Solutions.SiteMap.SiteMap inSiteMap);
public delegate void VoidDelegate();
public delegate int IISSiteRequestApplicatioPort();
public delegate bool ContinueRequestSiteMapFailed(global::CrmDataProvider.CRMWebService.ImportJob errorOccured);
public delegate void RequestConfigLauncher(string configLauncheLocation,out string overrideConfigLauncherLocation);
/// <summary>
/// This is the per-organization form of RequestConfigLauncher, with the OrganizationDetail added in
/// front of the same parameters.
/// </summary>
public delegate void RequestConfigLauncherForOrganization(OrganizationDetail inOrganization,string configLauncheLocation,out string overrideConfigLauncherLocation);
public delegate void LaunchConfigFailed(string configLocation);
public delegate void LaunchConfigFailedForOrganization(OrganizationDetail inOrganization,string configLocation);
public delegate void SettingsEntityCreated(ALVORIA.CrmDataProvider.Titan.Settings.SettingsEntity settings);
#endregion
}
}
