/*
 * Holds debug lines in memory and writes none until an error is reported or WriteLazyLogs is
 * called. After that, lines go straight to the TaggedDebugger base. The switch is one-way, because
 * loggingActive is never set back to false.
 */
using System.Collections.Generic;

using System;

namespace ALVORIA.CrmDataProvider.PerfectCoding
{
    /// <summary>
    /// LazyDebugger queues the debug info until an error must be reported.
    /// </summary>
    /// <remarks></remarks>
    public class LazyDebugger : TaggedDebugger
    {
        /// <summary>
        /// Created when the first line is queued; null before that and after CleanUp.
        /// </summary>
        private List<DebugLine> debugLines;
        private bool loggingActive = false;
        internal LazyDebugger(UserDebug inParent, int inLevel, bool hookDefaultEvents = true)
            : base(inParent, inLevel, hookDefaultEvents)
        {
        }

        protected override void DebugMsg(DebugLine inDebugLine)
        {
            if (inDebugLine == null) return;
            if (loggingActive)
            {
                base.DebugMsg(inDebugLine);
            }
            else
            { //queque lines until error
                if (debugLines == null)
                {
                    debugLines = new List<DebugLine>();
                }
                debugLines.Add(inDebugLine);
            }
        }

        protected override void Error(string inInformation, Exception inException, string additionalIndent)
        {
            if (!loggingActive)
            {
                // Flushes the queued lines first, so the lines leading up to the error come before
                // it in the log.
                WriteLazyLogs();
            }
            base.Error(inInformation, inException, additionalIndent);
        }

        protected override void CleanUp()
        {
            if (debugLines != null)
            {
                debugLines.Clear();
            }
            // Dropping the list discards unflushed lines; a later queued line starts a new list.
            debugLines = null;
            base.CleanUp();
        }

        public void WriteLazyLogs()
        {
            // Set before flushing so later DebugMsg calls skip the queue.
            loggingActive = true;
            if (debugLines != null)
            {
                foreach (DebugLine l in debugLines)
                {
                    base.DebugMsg(l);
                }
                debugLines.Clear();
            }
        }
    }
}
