using System.IO.Compression;
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.PerfectCoding
{
    /// <summary>
    /// Contains information about all currently active logfiles
    /// </summary>
    /// <remarks></remarks>
    internal sealed class LogFiles
    {
        /// <summary>
        /// Keyed by the same identity strings that Debugger uses. Cleared when DebugFolderLocation
        /// changes, and single entries are removed by CleanUpUserDebuggerWithSpecificLogFile.
        /// </summary>
        private Dictionary<string, LogFileHelper> logs;

        /// <summary>
        /// Gets the dictionary containing all logfiles
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public Dictionary<string, LogFileHelper> Logs
        {
            get { return logs; }
        }
        public LogFiles()
        {
            logs = new Dictionary<string, LogFileHelper>();
        }
    }

    /// <summary>
    /// Contains all required information about the current logfile
    /// </summary>
    /// <remarks></remarks>
    internal sealed class LogFileHelper
    {
        private string logFileName;
        /// <summary>
        /// An int, which is enough for sizes up to MAX_LOGFILE_SIZE (10,485,760 bytes).
        /// </summary>
        private int logFileSize;

        /// <summary>
        /// Gets or sets the name of the log file.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string LogFileName
        {
            get { return logFileName; }
            set { logFileName = value; }
        }

        /// <summary>
        /// Gets or sets the size of the log file.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public int LogFileSize
        {
            get { return logFileSize; }
            set { logFileSize = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogFileHelper"/> class.
        /// </summary>
        /// <param name="logFileName">Name of the log file.</param>
        /// <param name="logFileSize">Size of the log file.</param>
        /// <remarks></remarks>
        public LogFileHelper(string logFileName, int logFileSize)
        {
            this.logFileName = logFileName;
            this.logFileSize = logFileSize;
        }

    }

}
