using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.Threading
{
    /// <summary>
    /// Runs a delegate on a thread-pool task and waits up to a timeout; on timeout it cancels first
    /// and aborts the thread only if the task is still running.
    /// </summary>
    public class ThreadingHelper
    {
        /// <summary>
        /// Helper function allowing the execution of a selected method  to be performed in a thread.
        /// </summary>
        /// <typeparam name="TOut">type of return var</typeparam>
        /// <param name="invokeAsThread">the method to execute as cancellable action. This delegate takes a cancellation token as parameter an returns an results.</param>
        /// <param name="maxTimeoutSeconds">maximum time in seconds before this thread is canceled and the calling thread stops waiting for an result.</param>
        /// <returns>the result returned from the delegated function</returns>
        public static TOut InvokeThreaded<TOut>(Func<System.Threading.CancellationToken, TOut> invokeAsThread, int maxTimeoutSeconds = 120)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive) debugger = Debugger.UserDebugger.StartMemberDebugging();
            if (debugger != null) debugger.Information($"Executing Task: {invokeAsThread?.Target} with timeout {maxTimeoutSeconds} .... ");
            TOut result;

            // Stays default(TOut) unless the delegate assigns it, so a timed-out call normally
            // returns default(TOut).
            result = default(TOut);
            try
            {
                Thread backgroundTaskThread = null;
                CancellationTokenSource cancelToken = new CancellationTokenSource();
                Task backgroundTask = null;
                Exception internalException = null;


                backgroundTask = Task.Run(() =>
                {
                    try
                    {
                        // The worker thread is kept so it can be aborted if it ignores the
                        // cancellation token.
                        backgroundTaskThread = Thread.CurrentThread;
                        result = invokeAsThread.Invoke(cancelToken.Token);
                    }
                    catch (Exception ex)
                    {
                        internalException = ex;
                    }
                });

                if (debugger != null) debugger.Information("Task started .... ");

                // Wait takes milliseconds, so the default of 120 seconds becomes 120000.
                if (!backgroundTask.Wait(maxTimeoutSeconds*1000))
                {
                    if(internalException != null) throw internalException;

                    if (debugger != null) debugger.Information("Task timeout reached ... try cancel task gracefully ... ");
                    cancelToken.Cancel();
                    // Gives the delegate two seconds to observe the cancelled token before the
                    // thread is aborted.
                    Thread.Sleep(2000);

                    if (!backgroundTask.IsCompleted)
                    {
                        backgroundTaskThread.Abort();

                        if (debugger != null) debugger.Information("Task could not canceled afer a wait of 2 seconds ... thread aborted ... ");
                    }

                    else if (debugger != null) debugger.Information("Task gracefull canceled ... ");
                }
                else if (internalException != null) throw internalException;

                return result;
            }
            finally
            {
                if (debugger != null) debugger.StopMemberDebugging();
            }
        }

    }
}
