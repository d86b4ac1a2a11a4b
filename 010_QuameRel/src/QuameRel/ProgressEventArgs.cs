/*
 * Event data that carries a status message and a flag telling handlers whether to advance a
 * progress bar; both values are fixed at construction.
 */
namespace QuameRel {
    using ALVORIA.CrmDataProvider.PerfectCoding;
    using System;

    public class ProgressEventArgs : EventArgs {
        public string Message { get; private set; }
        public bool MoveProgressBar { get; private set; }
        public ProgressEventArgs(string message, bool moveProgressBar) {
            // Logging runs before the properties are set, so it reads the constructor arguments; a
            // null message logs as just the prefix.
            if (Debugger.DebuggingIsActive) {
                ALVORIA.CrmDataProvider.ManagedConnection.Instance.DebugMsg("new progresseventargs");
                ALVORIA.CrmDataProvider.ManagedConnection.Instance.DebugMsg("message: " + message);
                ALVORIA.CrmDataProvider.ManagedConnection.Instance.DebugMsg("moveprogressbar: " + moveProgressBar.ToString());
            }
            this.Message = message;
            this.MoveProgressBar = moveProgressBar;
        }
    }
}
