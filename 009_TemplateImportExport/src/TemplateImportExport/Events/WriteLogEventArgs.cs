namespace TemplateImportExport.Events
{
    /// <summary>
    /// Carries one log line written through Helper.Log.
    /// </summary>
    public class WriteLogEventArgs : System.EventArgs
    {
        public string Message { get; private set; }

        public WriteLogEventArgs(string msg)
        {
            Message = msg;
        }
    }
}
