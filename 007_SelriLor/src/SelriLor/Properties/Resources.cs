namespace SelriLor.Properties
{
    /// <summary>
    /// The service's texts and registry names (no resource file is in the repo): registry value and
    /// key names under the application root, the installer's parameter names, the CRM names of the
    /// cleanup job and the event-log and debug messages.
    /// </summary>
    internal static class Resources
    {
        // names
        internal const string ModuleName = "SelriLor";
        internal const string ApplicationName = "SelriLor.run";
        internal const string ReqName_Product_Root = "PluginServiceConfigurations";
        internal const string ReqName_EventState = "ServiceState";
        internal const string ReqName_WorkState = "WorkState";
        internal const string ReqName_TimerInterval = "TimerInterval";
        internal const string ReqName_Progress = "Progress";
        internal const string STD_Instance = "Instance";
        internal const string STD_Service_Name = "service";
        internal const string STD_Service_LOGON = "logon";
        internal const string QE_BulkDelOp = "bulkdeleteoperation";
        internal const string BulkDelOp_ID = "asyncoperationid";
        internal const string query_BulkDelCleanup = "irvsd_telefonnyie_nomera";
        internal const string fld_name = "irvsd_entitynaimenovaniie";
        internal const string bulkdelete_prefix = "SelriLor cleanup ";
        internal const string MsgOK = "OK";
        internal const string tab = "\t";
        internal const string init_ProgerssIndicator = "0";

        // messages
        internal const string ArgEx_NoServiceName = "No service name given: pass service=<name>.";
        internal const string ex_NoLicense = "No valid licence.";
        internal const string msg_ActualNumberReached = "Actual number reached: ";
        internal const string msg_BulkCleanupExceptionOccured = " : bulk cleanup failed: ";
        internal const string msg_BulkCleanupProcessDone = " : bulk cleanup done";
        internal const string msg_BulkCleanupProcessStart = " : bulk cleanup started";
        internal const string msg_CalledByProcessInformation = "ProcessNumbers";
        internal const string msg_CalledByProcessTimer = "ProcessTimer";
        internal const string msg_CalledByTISUpdateDebug = "OnStart";
        internal const string msg_ConnectingToCRM = "Connecting to CRM";
        internal const string msg_DaemonStartedAt = " started at the interval set";
        internal const string msg_DaemonStartedAtDebug = " started";
        internal const string msg_DebugFinalized = "Debug finalized";
        internal const string msg_DoNotRunAsNoValidLicense = "Not run: no valid licence";
        internal const string msg_ErrorDuringStart = " : error during start: ";
        internal const string msg_ErrorInTimer = "Error in timer";
        internal const string msg_ErrorProcessingMainLoop = " : error processing the main loop: ";
        internal const string msg_FailureCount = ", failures: ";
        internal const string msg_NoValidCRMCredentialsprovided = "No valid CRM credentials provided";
        internal const string msg_OnStopCalled = " : stop requested";
        internal const string msg_OnStopFinalized = " : stopped";
        internal const string msg_ProcessTimerAbortShutDown = " : queue empty, process ends";
        internal const string msg_ProcessTimerGatherConfigurations = "Gathering configurations";
        internal const string msg_ProcessTimerNoActiveServiceFound = "No queued service found";
        internal const string msg_ProcessTimerReadout_ActiveService = "Active service: ";
        internal const string msg_ProcessTimerReturn = "Return";
        internal const string msg_ServiceStartFinalized = "Service start finalized";
        internal const string msg_StartingProcess = " : starting process";
        internal const string msg_SuccessCount = "Successes: ";
        internal const string msg_ThisServicesExits = ", the pass exits";
        internal const string msg_TimerAbortShutDown = " : timer stopped for shutdown";
        internal const string msg_UploadProcessStart = " : adding numbers";
        internal const string src_InnerError = "Inner error: ";
        internal const string src_MessageProcessStartEnd = " : process ended, stop requested: ";
        internal const string src_MessageProcessStartEndContinue = ".";
        internal const string src_MessageWorkSummary = " : work summary for ";
        internal const string src_NoValidLicense = " : no valid licence";
        internal const string src_NoValidUserGiven = " : no valid CRM user given";
    }
}
