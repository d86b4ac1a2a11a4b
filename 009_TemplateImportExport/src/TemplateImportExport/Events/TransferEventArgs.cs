/*
 * Event data that carries one message string, fixed at construction.
 */
using System;

namespace TemplateImportExport.Events
{
    public class TransferEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public TransferEventArgs(string msg)
        {
            Message = msg;

        }
    }
}
