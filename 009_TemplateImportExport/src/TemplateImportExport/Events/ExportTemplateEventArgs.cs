namespace TemplateImportExport.Events
{
    /// <summary>
    /// Carries one export progress message.
    /// </summary>
    public class ExportTemplateEventArgs : System.EventArgs
    {
        public string Message { get; private set; }

        public ExportTemplateEventArgs(string msg)
        {
            Message = msg;
        }
    }
}
