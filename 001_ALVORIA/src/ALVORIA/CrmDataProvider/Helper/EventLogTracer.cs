using System.Diagnostics;

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Event log tracing: listeners of a logger get each written line with its entry type.
    /// </summary>
    public static class EventLogTracer
    {
        public delegate void WriteLineDelegate(string inMessage, EventLogEntryType inType);
    }
}
