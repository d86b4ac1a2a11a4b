/*
 * Appends timestamped lines to a text box that must be assigned before logging; each line is the
 * current local time, a separator and the message.
 */
using System;
using System.Windows.Forms;

namespace TemplateImportExportTestApplication.Classes
{
    internal static class Log
    {
        public static TextBox Container { get; set; }

        internal static void Write(string msg)
        {
            if (Container != null)
            {
                Container.AppendText(DateTime.Now.ToString() + " | " + msg + Environment.NewLine);
            }
            else
            {
                // Writing before Container is assigned throws instead of silently dropping the
                // message.
                throw new Exception("Container not set");
            }
        }
    }
}
