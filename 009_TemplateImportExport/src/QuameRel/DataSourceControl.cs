/*
 * Defines the event argument types for progress updates and for the end of a template import;
 * their properties can only be set through the constructors.
 */
#region Using Directives
using System;
using System.Collections.Generic;

using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.PerfectCoding;
#endregion Using Directives

namespace QuameRel
{
    #region EventArgs

    public class ProgressEventArgs : EventArgs
   {
      public string Message { get; private set; }
      public bool MoveProgressBar { get; private set; }

      public ProgressEventArgs(string message, bool moveProgressBar)
      {
            // When debugging is active, each new instance logs its message and progress-bar flag
            // through the shared connection's debug output.
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("new progresseventargs");
                ManagedConnection.Instance.DebugMsg("message: " + message);
                ManagedConnection.Instance.DebugMsg("moveprogressbar: " + moveProgressBar);
            }
         Message = message;
         MoveProgressBar = moveProgressBar;
      }
   }

    public class TemplateImportFinishedEventArgs : EventArgs
    {
        public Dictionary<string, string> TemplatesWithErrors { get; private set; }

        public bool Successfull { get; private set; }

        /// <summary>
        /// The dictionary is kept as given, with no copy and no null check.
        /// </summary>
        public TemplateImportFinishedEventArgs(bool successfull, Dictionary<string, string> templatesWithErrors)
        {
            Successfull = successfull;
            TemplatesWithErrors = templatesWithErrors;
        }
    }

    #endregion EventArgs
}
