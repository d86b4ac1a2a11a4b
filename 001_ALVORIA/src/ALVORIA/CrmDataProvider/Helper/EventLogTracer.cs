using System.Diagnostics;

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Holds the delegate through which event loggers hand on each line they wrote.
    /// </summary>
    public static class EventLogTracer
    {
        public delegate void WriteLineDelegate(string message, EventLogEntryType type);
    }
}
