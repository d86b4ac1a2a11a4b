using System;
using System.Net;
using System.ServiceModel;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// Looks at a call that failed after its retries, before the last attempt: the failure is
    /// logged, and when it is a connection failure (endpoint not reached, timeout, broken
    /// channel) the last attempt waits CrmService2011Handler.TransientRetryDelayBase seconds so
    /// the server can come back.
    /// </summary>
    internal static class SwapManager
    {
        internal static void AnalyzeSwapRequest(Exception inFailure)
        {
            IDebugger debug = Debugger.DebuggingIsActive ? Debugger.UserDebugger.StartMemberDebugging("SwapManager.AnalyzeSwapRequest") : null;
            try
            {
                if (debug != null)
                    debug.Error("Call failed after its retries", inFailure);
                if (inFailure is CommunicationException || inFailure is TimeoutException || inFailure is WebException)
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(CrmService2011Handler.TransientRetryDelayBase));
            }
            finally
            {
                if (debug != null)
                    debug.StopMemberDebugging();
            }
        }
    }
}
