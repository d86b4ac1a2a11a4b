using System;
using System.Threading;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// A simple runtime profiler for Debugging-Purpose
    /// </summary>
    public class RuntimeProfiler
    {
        internal DateTime startTimestamp;
        internal TimeSpan accumulatedRunTime;
        internal string   stepLog;

        /// <summary>
        /// Singleton Design Pattern
        /// </summary>
        static readonly RuntimeProfiler instance = new RuntimeProfiler();

        /// <summary>
        /// The empty static constructor keeps the type from being marked beforefieldinit, so
        /// instance is created on first access to the type.
        /// </summary>
        static RuntimeProfiler()
        {
        }

        public static RuntimeProfiler Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Starts the Timer
        /// </summary>
        public static void StartTimer()
        {
            // Clears the log and the total; call this before a series of GetStepTime calls.
            Instance.stepLog = string.Empty;
            Instance.startTimestamp = DateTime.Now;
            Instance.accumulatedRunTime = new TimeSpan(0);
        }

        /// <summary>
        /// Adds the running time to the total and returns the total TimeSpan
        /// for Debugging-Purpose
        /// </summary>
        /// <returns></returns>
        public static TimeSpan GetRunTime(bool doDebug)
        {
            // Adds only the time since startTimestamp, which GetStepTime resets, so a call right
            // after a step adds almost nothing.
            var runningTime = DateTime.Now - Instance.startTimestamp;
            RuntimeProfiler.Instance.accumulatedRunTime += runningTime;
            Instance.stepLog += "Total runtime: " + Instance.accumulatedRunTime + Environment.NewLine;
            if(doDebug)
            {
                // Debugging is forced on just for this message and then restored, so the log is
                // written whatever the current setting.
                bool oldDebugSetting = Debugger.DebuggingIsActive;
                Debugger.DebuggingIsActive = true;
                ManagedConnection.Instance.DebugMsg(Instance.stepLog);
                Debugger.DebuggingIsActive = oldDebugSetting;
            }

            return Instance.accumulatedRunTime;
        }

        /// <summary>
        /// Logs a step, restarts the Timer and returns the TimeSpan of the step
        /// for Debugging-Purpose
        /// </summary>
        /// <returns></returns>
        public static TimeSpan GetStepTime(string stepName)
        {
            // Step times accumulate: steps of 100 ms and 250 ms followed by GetRunTime 20 ms later
            // give a total of 370 ms.
            var runningTime = DateTime.Now - Instance.startTimestamp;
            RuntimeProfiler.Instance.accumulatedRunTime += runningTime;
            Instance.stepLog += "Step '" + stepName + "' (t=" + runningTime + Environment.NewLine;
            Instance.startTimestamp = DateTime.Now;

            return runningTime;
        }

    }
}
