/*
 * Formats a log entry and hands it to subscribers of the static Write event; this class writes
 * nothing anywhere by itself.
 */
using System;
using TemplateImportExport.Events;

namespace TemplateImportExport.Helper
{
    public static class Log
    {
        public static string LogFile { get; set; }
        private static float _FileSize { get; set; }

        public static event EventHandler<WriteLogEventArgs> Write;

        public static void WriteLog(string content)
        {
            // The timestamp follows the current culture's format, and the trailing newline lets
            // subscribers append entries directly.
            string writeStatement = DateTime.Now.ToString() + ": " + content + Environment.NewLine;
            try
            {
                // Write is null with no subscriber, so this call is then skipped.
                Write?.Invoke(null, new WriteLogEventArgs(writeStatement));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
