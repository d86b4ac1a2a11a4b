/*
 * Event data that carries one message string, fixed at construction.
 */
namespace TemplateImportExport.Events
{
    public class ImportTemplateKvpArgs: System.EventArgs
    {
        public string Message { get; private set; }

        public ImportTemplateKvpArgs(string msg)
        {
            Message = msg;
        }
    }
}
