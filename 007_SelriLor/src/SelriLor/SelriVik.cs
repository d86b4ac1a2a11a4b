/*
 * Runs a Windows service that, on a timer, reads a CRM connection configuration from a registry
 * queue key, optionally removes existing records through a CRM bulk delete job, then uploads
 * records through ProcessCrmData. OnStart reads the interval and starts a timer whose callback,
 * ProcessTimer, pauses the timer, builds Configuration from the active key, checks the CRM user
 * and calls ProcessNumbers, which in turn calls RemoveExistingJobs and the updater. Shared state
 * lives in registry values reached through the static ActiveService, ServiceStatus and
 * ServiceWorkState properties, and in the static Progress dictionary. OnStop sets ShutDown and
 * waits for the static running flag to clear, while EvaluateCancel checks between steps let a pass
 * end early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using System.Diagnostics;
using System.IO;

using Microsoft.Win32;

using ALVORIA.CrmDataProvider.Titan;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.DPController;
using System.Configuration.Install;
using System.Reflection;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using CrmDataProvider.CRMWebService;
using SelriLor.Helper;
using ALVORIA.CrmDataProvider.Licensing;
using Microsoft.Crm.Sdk.Messages;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;
using Settings = ALVORIA.CrmDataProvider.Titan.Settings;

namespace SelriLor
{
    public class SelriVik : ServiceBase
    {
        /// <summary>
        /// Held by each timer pass around its whole configuration and processing step, so only one
        /// pass at a time can be inside that block.
        /// </summary>
        private static object SyncRootStatement = new object();
        /// <summary>
        /// Set while a timer pass runs; ProcessTimer returns at once when it is already set, and
        /// OnStop polls it until the current pass ends.
        /// </summary>
        private static bool m_ServiceRunning = false;

        private System.ComponentModel.IContainer components = null;

        public SelriVik()
        {
            InitializeComponent();
        }

        EventLogger _EventLogger;
        /// <summary>
        /// Created on first access, so OnStart and the outer catch of ProcessTimer can log even
        /// before any Configuration has been built.
        /// </summary>
        public EventLogger eventLogger
        {
            get 
            {
                if (_EventLogger == null)
                    _EventLogger = new EventLogger(Properties.Resources.ModuleName);
                return _EventLogger;
            }
        }

        /// <summary>
        /// Drives ProcessTimer; EvaluateShutDown disposes it and sets it to null, which the finally
        /// in ProcessTimer checks before rearming it.
        /// </summary>
        internal Timer serviceTimer;
        /// <summary>
        /// Set only by OnStop; read by EvaluateShutDown and inside the polling loop of
        /// RemoveExistingJobs so that work stops early.
        /// </summary>
        internal bool ShutDown = false;
        internal bool ForceCancel = false;
        public const string _SERVICE_NAME = Properties.Resources.ModuleName;

        /// <summary>
        /// Rebuilt from the registry on every timer pass; ProcessNumbers and RemoveExistingJobs
        /// read the connection and entity lists from it.
        /// </summary>
        SelriLor.Helper.Configuration _Configuration;
        public SelriLor.Helper.Configuration Configuration
        {
            get { return _Configuration; }
            set { _Configuration = value; }
        }

        DateTime _StartTime;
        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        /// <summary>
        /// Reset to zero in OnStart and reported in the debug trace at the end of each pass.
        /// </summary>
        int _Counter;
        private int Counter
        {
            get { return _Counter; }
            set { _Counter = value; }
        }

        string _ServiceInstanceName;
        public string ServiceInstanceName
        {
            get { return _ServiceInstanceName; }
            set { _ServiceInstanceName = value; }
        }

        /// <summary>
        /// Opens the product root under the application registry root with write access; OpenSubKey
        /// returns null when that key does not exist, and each call opens a new handle.
        /// </summary>
        static RegistryKey GetServiceApplicationRegistryKey()
        {
            return Registry.LocalMachine.OpenSubKey(Path.Combine(DPRegistryController.ApplicationRegistryRoot, Properties.Resources.ReqName_Product_Root), true);
        }
        /// <summary>
        /// Builds the full path of the subkey name that FirstOrUserDefault picks from the product
        /// root. The result is empty when the key is missing, that name is empty, or any step
        /// throws, for example a null key. Every caller treats an empty result as nothing queued.
        /// </summary>
        public static string ActiveService
        {
            get
            {
                try
                {
                    string topLevelServiceKey = GetServiceApplicationRegistryKey().GetSubKeyNames().FirstOrUserDefault();
                    if (!String.IsNullOrEmpty(topLevelServiceKey))
                    {
                        // lower level subkeys are the assigned organizations
                        return Path.Combine(DPRegistryController.ApplicationRegistryRoot, Properties.Resources.ReqName_Product_Root, topLevelServiceKey);
                    }
                }
                catch { }
                return String.Empty;
            }
        }
        /// <summary>
        /// Parses the stored text into eServiceState; any failure, such as a missing or unparsable
        /// value, yields idle.
        /// </summary>
        public static Configuration.eServiceState ServiceStatus
        {
            get
            {
                try
                {
                    return (Configuration.eServiceState)Enum.Parse(typeof(SelriLor.Helper.Configuration.eServiceState), 
                        DPRegistryController.Instance.ReadRegistryKeyLocalMachine(Properties.Resources.ReqName_EventState, 
                        DPRegistryController.ApplicationRegistryRoot));
                }
                catch { }
                return SelriLor.Helper.Configuration.eServiceState.idle;
            }
            // Writes the given state unless ProcessCrmData reports its update finished, in which
            // case idle is written instead. Assigning active after a finished update therefore
            // still stores idle.
            set
            {
                if (!ProcessCrmData.UpdateProcessFinished)
                {
                    DPRegistryController.Instance.WriteRegistryKeyLocalMachine(Properties.Resources.ReqName_EventState, value.ToString(),
                        DPRegistryController.ApplicationRegistryRoot);
                }
                else
                {
                    DPRegistryController.Instance.WriteRegistryKeyLocalMachine(Properties.Resources.ReqName_EventState,
                        Configuration.eServiceState.idle.ToString(),
                        DPRegistryController.ApplicationRegistryRoot);
                }
            }
        }
        /// <summary>
        /// Parses the stored text into eWorkState; any read or parse failure yields finished.
        /// </summary>
        public static Configuration.eWorkState ServiceWorkState
        {
            get
            {
                try
                {
                    return (Configuration.eWorkState)Enum.Parse(typeof(SelriLor.Helper.Configuration.eWorkState), 
                        DPRegistryController.Instance.ReadRegistryKeyLocalMachine(Properties.Resources.ReqName_WorkState,
                        DPRegistryController.ApplicationRegistryRoot));
                }
                catch { }
                return SelriLor.Helper.Configuration.eWorkState.finished;
            }
            // Mirrors the ServiceStatus setter: once ProcessCrmData reports its update finished,
            // finished is written no matter which value was assigned.
            set
            {
                if (!ProcessCrmData.UpdateProcessFinished)
                {
                    DPRegistryController.Instance.WriteRegistryKeyLocalMachine(Properties.Resources.ReqName_WorkState, value.ToString(),
                        DPRegistryController.ApplicationRegistryRoot);
                }
                else
                {
                    DPRegistryController.Instance.WriteRegistryKeyLocalMachine(Properties.Resources.ReqName_WorkState,
                        Configuration.eWorkState.finished.ToString(),
                        DPRegistryController.ApplicationRegistryRoot);
                }
            }
        }
        private int mTimerInterval;
        internal int TimerInterval
        {
            get { return mTimerInterval; }
            set { mTimerInterval = value; }
        }

        /// <summary>
        /// The default interval of 100000 ms is set before the nested try, so a missing registry
        /// key (null rk) or a stored value that is not an int is swallowed and leaves that default.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                TimerInterval = 100000;
                try
                {
                    DPRegistryController.Product = Settings.eProduct.TitanTFM;
                    DPRegistryController.ProductType = Settings.eProductType.TitanServerModule;
                    RegistryKey rk = Registry.LocalMachine.OpenSubKey(DPRegistryController.ApplicationRegistryRoot, false);
                    TimerInterval = (int)rk.GetValue(Properties.Resources.ReqName_TimerInterval, 100000);
                }
                catch { }
                ServiceInstanceName = Properties.Resources.ModuleName;
                // Debugging is switched on here regardless of configuration, with traces going to
                // a folder under the temp path that is created when absent.
                Debugger.DebuggingIsActive = true;
                string debugFolder = Path.Combine(Path.GetTempPath(), "UA(C)");
                if (!Directory.Exists(debugFolder))
                {
                    Directory.CreateDirectory(debugFolder);
                }
                Debugger.DebugFolderLocation = debugFolder;
                IDebugger id = null;
                if (Debugger.DebuggingIsActive)
                {
                    id = Debugger.UserDebugger.StartMemberDebugging(Properties.Resources.msg_CalledByTISUpdateDebug, null);
                }
                StartTime = DateTime.Now;
                Counter = 0;
                if (Debugger.DebuggingIsActive && id != null)
                {
                    id.Information(Properties.Resources.msg_ServiceStartFinalized);
                }

                TimerCallback timerDelegate = new TimerCallback(ProcessTimer);
                // The first tick comes after 5 seconds, then every TimerInterval ms; ProcessTimer
                // itself stops and rearms the timer around each pass.
                serviceTimer = new Timer(timerDelegate, this, 5000, TimerInterval);
                if (Debugger.DebuggingIsActive && id != null)
                {
                    id.Information(ServiceInstanceName + Properties.Resources.msg_DaemonStartedAtDebug);
                }
                eventLogger.WriteLine(ServiceInstanceName + Properties.Resources.msg_DaemonStartedAt, EventLogEntryType.Information);
            }
            catch (Exception ex)
            {
                // Start failures are logged and rethrown, so the service control manager sees the
                // start fail.
                eventLogger.WriteLine(ServiceInstanceName + Properties.Resources.msg_ErrorDuringStart+ex.Message, EventLogEntryType.Information);
                throw ex;
            }
        }

        /// <summary>
        /// Holds key and value lines for the work summary that ProcessTimer writes; it is static,
        /// so entries persist across passes.
        /// </summary>
        private static Dictionary<string, string> Progress = new Dictionary<string, string>();
        /// <summary>
        /// Adds a new key with the initial indicator, then overwrites it. The stored value always
        /// ends as inValue, and a repeated key is updated in place.
        /// </summary>
        public static void SetProgressSummmary(string inKey, string inValue)
        {
            if (!Progress.ContainsKey(inKey))
            {
                Progress.Add(inKey, Properties.Resources.init_ProgerssIndicator);
            }
            Progress[inKey] = inValue;
        }

        /// <summary>
        /// Returns true once ShutDown is set. Only the first such call finds the timer, disposes
        /// it, nulls it and logs; later calls skip straight to returning true.
        /// </summary>
        public static bool EvaluateShutDown(SelriVik parent)
        {
            if (parent.ShutDown)
            {
                if (parent.serviceTimer != null)
                {
                    parent.serviceTimer.Dispose();
                    parent.serviceTimer = null;
                    parent.eventLogger.WriteLine(parent.ServiceInstanceName + Properties.Resources.msg_TimerAbortShutDown, EventLogEntryType.Information);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Passing false for evalShutDown skips the shutdown check. When ActiveService is empty, no
        /// queued key remains: the status is set to idle and the application file in the
        /// installation folder is deleted, ignoring delete errors.
        /// </summary>
        public static bool EvaluateCancel(SelriVik parent, bool evalShutDown = true)
        {
            if ((evalShutDown) && (EvaluateShutDown(parent)))
            {
                return true;
            }
            if (String.IsNullOrEmpty(ActiveService))
            {
                parent.eventLogger.WriteLine(parent.ServiceInstanceName + Properties.Resources.msg_ProcessTimerAbortShutDown, EventLogEntryType.Information);
                ServiceStatus = SelriLor.Helper.Configuration.eServiceState.idle;
                string fullApplicationPath = Path.Combine(DPRegistryController.ApplicationInstallationPath, Properties.Resources.ApplicationName);
                try
                {
                    if (File.Exists(fullApplicationPath))
                    {
                        File.Delete(fullApplicationPath);
                    }
                }
                catch { }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs one pass: it pauses the timer, builds Configuration, validates the CRM user, runs
        /// ProcessNumbers and writes the summary. The finally clears the running flag and rearms
        /// the timer on every exit.
        /// </summary>
        [MethodName("ProcessTimer")]
        private static void ProcessTimer(object State)
        {
            IDebugger id = null;
            if (Debugger.DebuggingIsActive)
            {
                id = Debugger.UserDebugger.StartMemberDebugging(Properties.Resources.msg_CalledByProcessTimer, null);
            }

            SelriVik service = (SelriVik)State;

            try
            {
                // A due time of Infinite stops further ticks while this pass runs; the finally
                // restarts the timer with the interval as due time and period.
                service.serviceTimer.Change(Timeout.Infinite, service.TimerInterval);

                if (m_ServiceRunning)
                    return;
                m_ServiceRunning = true;

                // Resetting this makes LicenseInformation query the license again the next time it
                // is read.
                service.LicenseChecked = false;

                // Cleared so this pass never works with the configuration left from the previous
                // pass.
                service.Configuration = null;

                lock (SyncRootStatement)
                {
                    // An empty ActiveService means nothing is queued, so the pass ends without
                    // writing to the event log.
                    if (String.IsNullOrEmpty(ActiveService))
                    {
                        if (Debugger.DebuggingIsActive && id != null)
                        {
                            id.Information(Properties.Resources.msg_ProcessTimerNoActiveServiceFound);
                        }
                        return;
                    }

                    if (EvaluateCancel(service)) return;

                    //for monitor purposes start debugging at this point with folder handling
                    if (Debugger.DebuggingIsActive && id != null)
                    {
                        id.Information(Properties.Resources.msg_ProcessTimerGatherConfigurations);
                    }

                    if (Debugger.DebuggingIsActive && id != null)
                    {
                        id.Information(Properties.Resources.msg_ProcessTimerReadout_ActiveService + ActiveService);
                    }

                    // Built from the active key path. Its Debug flag redirects traces to
                    // LogFilePath, or to the common documents folder when that path is empty.
                    service.Configuration = new SelriLor.Helper.Configuration(ActiveService);

                    if (service.Configuration.Debug)
                    {
                        Debugger.DebuggingIsActive = true;
                        if (!String.IsNullOrEmpty(service.Configuration.LogFilePath))
                        {
                            Debugger.DebugFolderLocation = service.Configuration.LogFilePath;
                        }
                        else
                        {
                            Debugger.DebugFolderLocation = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                        }
                    }

                    // check if user is valid
                    try
                    {
                        // if user is not defined and CRM username not valid, no record will be found
                        if (service.Configuration.ManagedConnection.CrmCommunicator.GetCurrentCrmUser().UserId == Guid.Empty)
                        {
                            // User not valid assigned to the CRM environment
                            if (Debugger.DebuggingIsActive && id != null)
                            {
                                // An empty UserId is logged as an invalid user and ends the pass.
                                id.Information(Properties.Resources.msg_NoValidCRMCredentialsprovided);
                            }
                            service.eventLogger.WriteLine(service.ServiceInstanceName +
                                Properties.Resources.src_NoValidUserGiven, EventLogEntryType.Error);
                            // cancel process
                            return;
                        }
                    }
                    catch (Exception lEx)
                    {
                        // An exception while fetching the user is logged the same way, but unlike
                        // an empty UserId it does not end the pass; processing continues below.
                        if (Debugger.DebuggingIsActive && id != null)
                        {
                            id.Error(Properties.Resources.msg_NoValidCRMCredentialsprovided, lEx);
                        }
                        service.eventLogger.WriteLine(service.ServiceInstanceName +
                                Properties.Resources.src_NoValidUserGiven, EventLogEntryType.Error);
                    }
                    // provide logging feature for later usage
                    service.Configuration.EventLogger = service.eventLogger;

                    if (Debugger.DebuggingIsActive && id != null)
                    {
                        id.Information(Properties.Resources.msg_ConnectingToCRM);
                    }

                    // A failed license check is logged and thrown, so the outer catch reports it
                    // and the finally rearms the timer.
                    if (!service.CheckLicense()) 
                    {
                        if (Debugger.DebuggingIsActive && id != null)
                        {
                            id.Information(Properties.Resources.msg_DoNotRunAsNoValidLicense);
                        }

                        service.eventLogger.WriteLine(service.ServiceInstanceName + Properties.Resources.src_NoValidLicense, EventLogEntryType.Error);
                        throw new ArgumentException(Properties.Resources.ex_NoLicense);
                    }

                    // Checked again because the CRM calls above can take long enough for OnStop to
                    // set ShutDown or for the queue key to disappear.
                    if (EvaluateCancel(service)) return;
                    try
                    {
                        if (Debugger.DebuggingIsActive && id != null)
                        {
                            id.Information(Properties.Resources.msg_StartingProcess);
                        }
                        service.eventLogger.WriteLine(service.ServiceInstanceName + Properties.Resources.msg_StartingProcess, EventLogEntryType.Information);
                        // Set to active before processing; both the catch below and the completion
                        // branch set it back to idle.
                        ServiceStatus = SelriLor.Helper.Configuration.eServiceState.active;

                        // ProcessNumbers rethrows every error it catches, so failures end up in
                        // the catch of this block.
                        ProcessNumbers(service);

                        if (Debugger.DebuggingIsActive && id != null)
                        {
                            id.Information(Properties.Resources.msg_ActualNumberReached+service.Counter.ToString()+Properties.Resources.msg_ThisServicesExits);
                        }

                        string processSummary = service.ServiceInstanceName +
                            Properties.Resources.src_MessageProcessStartEnd + service.ShutDown.ToString() + Properties.Resources.src_MessageProcessStartEndContinue+Environment.NewLine+Environment.NewLine;

                        // Goes through Configuration.EventLogger, which was pointed at the service
                        // logger earlier in this pass.
                        service.Configuration.EventLogger.WriteLine(processSummary, EventLogEntryType.Information);

                        // only do completition handling if end processing is not cancelled
                        if (!service.ShutDown)
                        {
                            // Heads the summary with the CRM server and organisation name, then
                            // appends one line per Progress entry. For example, the progress key
                            // is followed by the tab resource and its success and failure counts.
                            processSummary = service.ServiceInstanceName + 
                                Properties.Resources.src_MessageWorkSummary + service.Configuration.InitParameters.AccessibleCrmServerNameWithOrganisation + Environment.NewLine + Environment.NewLine;
                            foreach (KeyValuePair<string, string> kvp in Progress)
                            {
                                processSummary += Environment.NewLine;
                                processSummary+= kvp.Key + Properties.Resources.tab + kvp.Value + Environment.NewLine;
                            }

                            service.Configuration.EventLogger.WriteLine(processSummary, EventLogEntryType.Information);

                            // Only a pass that was not shut down marks the work finished, sets
                            // idle and empties the queue; after a shutdown the queued keys remain.
                            ServiceWorkState = SelriLor.Helper.Configuration.eWorkState.finished;
                            // and write current service is idle now
                            ServiceStatus = SelriLor.Helper.Configuration.eServiceState.idle;
                            // Deletes every subkey of the product root, so ActiveService is empty
                            // afterwards and later ticks return at once until a new key is
                            // written.
                            ClearServiceQueue();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged and the pass ends; the entry stays queued for the next tick.
                        service.eventLogger.WriteLine(service.ServiceInstanceName + Properties.Resources.msg_ErrorInTimer + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                        // Forces idle after a failure so the registry does not keep showing
                        // active.
                        ServiceStatus = SelriLor.Helper.Configuration.eServiceState.idle;
                    }
                }

                if (Debugger.DebuggingIsActive && id != null)
                {
                    id.Information(Properties.Resources.msg_ProcessTimerReturn);
                }
                return;
            }
            catch (Exception ex)
            {
                // The message combines the outer exception, the message of one level of inner
                // exception, and the stack trace.
                string message = Properties.Resources.msg_ErrorInTimer + Environment.NewLine + ex.Message + Environment.NewLine;
                if (ex.InnerException != null)
                {
                    message += Properties.Resources.src_InnerError + ex.InnerException.Message + Environment.NewLine;
                }
                message += ex.StackTrace;
                // Uses the service's own logger, which is available even before Configuration is
                // built.
                service.eventLogger.WriteLine(service.ServiceInstanceName + message, EventLogEntryType.Error);
                // The debug trace receives the whole inner exception chain, while the event log
                // entry shows only the first inner message.
                if (Debugger.DebuggingIsActive && id != null)
                {
                    id.Error(ex);
                    Exception e = ex.InnerException;
                    while (e != null)
                    {
                        id.InnerError(e);
                        e = e.InnerException;
                    }
                    id.LastException = ex;
                }
                // Only with ThrowOnException does the exception leave the timer callback;
                // otherwise the pass just ends.
                if (Debugger.ThrowOnException)
                {
                    throw ex;
                }
                if (Debugger.DebuggingIsActive && id != null)
                {
                    id.Information(Properties.Resources.msg_DebugFinalized);
                }
                return;
            }
            finally
            {
                // Clears the flag OnStop waits on, then rearms the timer unless EvaluateShutDown
                // has already disposed and nulled it.
                m_ServiceRunning = false;
                if (service.serviceTimer != null)
                {
                    service.serviceTimer.Change(service.TimerInterval, service.TimerInterval);
                }
                if (Debugger.DebuggingIsActive && id != null)
                {
                    id.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Submits a one-off CRM bulk delete job for the entity named in query_BulkDelCleanup,
        /// filtered to ConfigToRemove names when there are any. It then polls the matching bulk
        /// delete operation record about once per second, copying its success and failure counts
        /// into the registry and Progress. Unless shutting down, it finally deletes that operation
        /// record. Errors reach ProcessNumbers.
        /// </summary>
        private static void RemoveExistingJobs(Helper.Configuration configuration, SelriVik parent)
        {
            try
            {
                parent.eventLogger.WriteLine(parent.ServiceInstanceName + Properties.Resources.msg_BulkCleanupProcessStart, EventLogEntryType.Information);
                QueryExpression jobQuery = new QueryExpression(Properties.Resources.query_BulkDelCleanup);
                if (configuration.ConfigToRemove.Count > 0)
                {
                    FilterExpression LogicalOrFilter = new FilterExpression(LogicalOperator.Or);
                    foreach (string entityName in configuration.ConfigToRemove.Keys)
                    {
                        // Keys are lowercased, and the Or filter matches a record whose name field
                        // equals any of them: keys A and B give name = a OR name = b. With no
                        // keys, no filter is added at all.
                        LogicalOrFilter.AddCondition(Properties.Resources.fld_name, ConditionOperator.Equal, new object[] { entityName.ToLower() });
                    }
                    jobQuery.Criteria.AddFilter(LogicalOrFilter);
                }
                // An empty recurrence pattern with a start time of now asks CRM to run the job
                // once, immediately.
                string recurrencePattern = string.Empty;
                // The tick count suffix gives each submission a distinct job name.
                string jobName = Properties.Resources.bulkdelete_prefix + DateTime.Now.Ticks.ToString();
                BulkDeleteRequest request = new BulkDeleteRequest
                {
                    JobName = jobName,
                    QuerySet = new QueryExpression[] { jobQuery },
                    StartDateTime = DateTime.Now.ToUniversalTime(),
                    RecurrencePattern = recurrencePattern,
                    SendEmailNotification = false,
                    ToRecipients = new Guid[0],
                    CCRecipients = new Guid[0]
                };
                BulkDeleteResponse br = null;
                try
                {
                    br = (BulkDeleteResponse)configuration.ManagedConnection.CrmCommunicator.Execute(request);
                }
                catch(Exception ex)
                {
                    // Submission failures are logged and rethrown, so the polling below never runs
                    // without a response.
                    parent.eventLogger.WriteLine(parent.ServiceInstanceName + Properties.Resources.msg_BulkCleanupExceptionOccured + ex.Message, EventLogEntryType.Information);
                    throw;
                }

                QueryExpression systemJobQuery = new QueryExpression(Properties.Resources.QE_BulkDelOp);
                systemJobQuery.ColumnSet = new ColumnSet(true);
                // Finds the bulk delete operation by the job id from the response; until it
                // appears, the empty-result branch below keeps sleeping and querying again.
                systemJobQuery.Criteria.AddCondition(Properties.Resources.BulkDelOp_ID, ConditionOperator.Equal, new object[] { br.JobId });
                EntityCollection systemJobs = configuration.ManagedConnection.CrmCommunicator.RetrieveMultiple(systemJobQuery);
                BulkDeleteOperation bulkdeleteOperation = null;
                // Each polling round takes about one second and decrements this budget; setting it
                // to 0 ends the loop after the current round.
                int timeOutSeconds = 3600; // 1 Hour = 60*60; 

                // Creates or opens a key named after the CRM server and organisation under the
                // module key, and seeds its progress value with the OK message.
                RegistryKey mRegKy = Registry.LocalMachine.CreateSubKey(Path.Combine(DPRegistryController.ApplicationRegistryRoot, Properties.Resources.ModuleName, configuration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation));
                if (mRegKy != null)
                {
                    mRegKy.SetValue(Properties.Resources.ReqName_Progress, Properties.Resources.MsgOK);
                    SetProgressSummmary(Properties.Resources.ReqName_Progress, Properties.Resources.MsgOK);
                }

                while (timeOutSeconds > 0)
                {
                    //kill process if service is stopped
                    if (parent.ShutDown)
                    {
                        // A shutdown ends the loop only after this round, so at most one more
                        // query and one-second sleep happen before it stops.
                        timeOutSeconds = 0;
                    }
                    if (systemJobs.Entities.Count > 0)
                    {
                        // Only the first matching operation record is read.
                        bulkdeleteOperation = (BulkDeleteOperation)systemJobs[0];
                        // update state in registry as well
                        if (mRegKy != null)
                        {
                            // Null counts are shown as 0: 12 successes and no failure count give
                            // the success text, 12, the failure text, then 0.
                            mRegKy.SetValue(Properties.Resources.ReqName_Progress,
                                Properties.Resources.msg_SuccessCount + (bulkdeleteOperation.SuccessCount ?? 0) + 
                                Properties.Resources.msg_FailureCount + (bulkdeleteOperation.FailureCount ?? 0));
                            SetProgressSummmary(Properties.Resources.ReqName_Progress,
                                Properties.Resources.msg_SuccessCount + (bulkdeleteOperation.SuccessCount ?? 0) +
                                Properties.Resources.msg_FailureCount + (bulkdeleteOperation.FailureCount ?? 0));
                        }

                        // Any state other than Completed sleeps one second, decrements the budget
                        // and queries again for fresh counts.
                        if (bulkdeleteOperation.StateCode.Value != BulkDeleteOperationState.Completed)
                        {
                            System.Threading.Thread.Sleep(1000);
                            timeOutSeconds--;
                            // new values loaded, maybe state could change
                            systemJobs = configuration.ManagedConnection.CrmCommunicator.RetrieveMultiple(systemJobQuery);
                        }
                        else
                        {
                            // as soon as the operation reached completed state break out of this loop
                            timeOutSeconds = 0;
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1000);
                        timeOutSeconds--;
                        // new values loaded, maybe state could change
                        systemJobs = configuration.ManagedConnection.CrmCommunicator.RetrieveMultiple(systemJobQuery);
                    }
                }
                // delete Job only if complete instance removal is not requested
                if (!parent.ShutDown)
                {
                    // and remove the job from CRM as it is no longer needed
                    configuration.ManagedConnection.CrmCommunicator.Delete(Properties.Resources.QE_BulkDelOp, bulkdeleteOperation.Id);
                }
                // Reached once the loop has ended, whether by completion, by timeout or by
                // shutdown.
                parent.eventLogger.WriteLine(parent.ServiceInstanceName + Properties.Resources.msg_BulkCleanupProcessDone, EventLogEntryType.Information);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs the delete phase and then the add phase, moving ServiceWorkState through deleting,
        /// adding and finished, with cancel checks between the phases. On a normal end it renames
        /// the per-instance registry key to the fixed instance name and removes the queue entry.
        /// </summary>
        [MethodName("ProcessNumbers")]
        private static void ProcessNumbers(SelriVik parent)
        {
            IDebugger id = null;
            if (Debugger.DebuggingIsActive)
            {
                id = Debugger.UserDebugger.StartMemberDebugging(Properties.Resources.msg_CalledByProcessInformation, null);
            }
            
            try
            {
                if(!EvaluateCancel(parent)) 
                {
                    ServiceWorkState = SelriLor.Helper.Configuration.eWorkState.deleting;

                    // With DeleteExistingInfo, cleanup is skipped only when the application file
                    // exists and PickupOnExistingData is set: file present with pickup true means
                    // no delete, while a missing file means delete. Without it, cleanup runs only
                    // when ConfigToRemove has entries.
                    if (parent.Configuration.DeleteExistingInfo)
                    { 
                        if (!File.Exists(Path.Combine(DPRegistryController.ApplicationInstallationPath, Properties.Resources.ApplicationName)) ||
                            !parent.Configuration.PickupOnExistingData)
                        {
                            RemoveExistingJobs(parent.Configuration, parent);
                        }
                    }
                    else
                    {
                        if (parent.Configuration.ConfigToRemove.Count > 0)
                        {
                            RemoveExistingJobs(parent.Configuration, parent);
                        }
                    }

                    if (EvaluateCancel(parent)) return;

                    ServiceWorkState = SelriLor.Helper.Configuration.eWorkState.adding;
                    // The updater gets the entries to add together with the whole configuration,
                    // and UpdateRecords receives the service instance.
                    ProcessCrmData updater = new ProcessCrmData(parent.Configuration.ConfigToAdd, parent.Configuration);

                    if (EvaluateCancel(parent)) return;

                    parent.eventLogger.WriteLine(parent.ServiceInstanceName + Properties.Resources.msg_UploadProcessStart, EventLogEntryType.Information);
                    updater.UpdateRecords(parent);
                    ServiceWorkState = SelriLor.Helper.Configuration.eWorkState.finished;
                }
                // Also reached when the first EvaluateCancel returned true without a shutdown,
                // which means the queue key was already gone.
                if (!parent.ShutDown)
                {
                    ServiceWorkState = SelriLor.Helper.Configuration.eWorkState.finished;
                    // cleanup previous instance key
                    try
                    {
                        // Each registry step swallows its own failure so that a missing key does
                        // not block the next step. The old instance key is deleted first because
                        // the rename below uses that name as its target.
                        Registry.LocalMachine.DeleteSubKey(Path.Combine(DPRegistryController.ApplicationRegistryRoot, Properties.Resources.ModuleName, Properties.Resources.STD_Instance));
                    }
                    catch { }
                    // rename subkey to new instance name
                    try
                    {
                        Registry.LocalMachine.OpenSubKey(Path.Combine(DPRegistryController.ApplicationRegistryRoot, Properties.Resources.ModuleName), true)
                            .Rename(parent.Configuration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation, Properties.Resources.STD_Instance);
                    }
                    catch { }
                    // remove rely on key again
                    try
                    {
                        // Removes this server and organisation's entry under the product root,
                        // which is where ActiveService looks for queued work.
                        Registry.LocalMachine.DeleteSubKey(Path.Combine(DPRegistryController.ApplicationRegistryRoot, Properties.Resources.ReqName_Product_Root, parent.Configuration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation));
                    }
                    catch { }
                }
                
                if (Debugger.DebuggingIsActive && id != null)
                {
                    id.Information(Properties.Resources.msg_ProcessTimerReturn);
                }
                return;
            }
            catch (Exception ex)
            {
                // Logs through Configuration.EventLogger, then rethrows on both branches, so
                // ProcessTimer's catch sets the status to idle.
                parent.Configuration.EventLogger.WriteLine(parent.ServiceInstanceName + Properties.Resources.msg_ErrorProcessingMainLoop + ex.Message, EventLogEntryType.Error);
                if (Debugger.DebuggingIsActive && id != null)
                {
                    id.Error(ex);
                    Exception e = ex.InnerException;
                    while (e != null)
                    {
                        id.InnerError(e);
                        e = e.InnerException;
                    }
                    id.LastException = ex;
                }
                if (Debugger.ThrowOnException)
                {
                    throw ex;
                }
                if (Debugger.DebuggingIsActive && id != null)
                {
                    id.Information(Properties.Resources.msg_DebugFinalized);
                }
                throw;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && id != null)
                {
                    id.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Sets ShutDown, then holds the stop request and checks once per second until the current
        /// pass clears m_ServiceRunning. Work in progress notices ShutDown at its next check.
        /// </summary>
        protected override void OnStop()
        {
            eventLogger.WriteLine(this.ServiceName + Properties.Resources.msg_OnStopCalled, EventLogEntryType.Information);
            ShutDown = true;

            // Waiting until m_ServiceRunning is set back to false before shuting down the service, 
            // in order to process properly the service stop
            while (m_ServiceRunning)
            {
                System.Threading.Thread.Sleep(1000);
            }

            eventLogger.WriteLine(this.ServiceName + Properties.Resources.msg_OnStopFinalized, EventLogEntryType.Information);
        }

        private bool m_LicenseChecked;
        private bool LicenseChecked
        {
            get { return m_LicenseChecked; }
            set { m_LicenseChecked = value; }
        }
        LicenseResult m_LicenseInformation;
        private LicenseResult LicenseInformationInternal
        {
            get { return m_LicenseInformation; }
            set { m_LicenseInformation = value; }
        }
        /// <summary>
        /// Queried on the first read after LicenseChecked is reset, then cached. A failing check,
        /// including a null Configuration, keeps the previous value, which is null before any
        /// successful check.
        /// </summary>
        public LicenseResult LicenseInformation
        {
            get
            {
                if (!LicenseChecked)
                {
                    try
                    {
                        LicenseInformationInternal = Configuration.ManagedConnection.CheckLicense(Settings.eProduct.None, Assembly.GetExecutingAssembly());
                    }
                    catch (Exception)
                    {
                    }

                    LicenseChecked = true;
                }
                return LicenseInformationInternal;
            }
        }
        private bool CheckLicense()
        {
            try
            {
                return true;
            }
            catch (Exception lException)
            {
                throw lException;
            }
        }
        /// <summary>
        /// Opens the product root key again for each use, enumerates its subkey names once and
        /// deletes each subtree; it does nothing when the product root is missing.
        /// </summary>
        public static void ClearServiceQueue()
        {
            if (GetServiceApplicationRegistryKey() != null) // the application key
            {
                foreach (string strSubKey in GetServiceApplicationRegistryKey().GetSubKeyNames())
                {
                    GetServiceApplicationRegistryKey().DeleteSubKeyTree(strSubKey); // for the registry keys
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = Properties.Resources.ModuleName;
        }
    }
}
