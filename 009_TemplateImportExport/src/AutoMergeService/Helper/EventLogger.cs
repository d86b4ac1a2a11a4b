/*
 * Writes messages to a named Windows event log under a given source, and can read back the log's
 * entries. The constructor registers the source if it is missing. The EventLog property opens the
 * log lazily on first use. WriteLine cleans and splits each message, then raises OnWriteLine with
 * the cleaned text.
 */
using ALVORIA.CrmDataProvider.Helper;
using System;
using System.Diagnostics;

namespace AutoMergeService.Helper
{
    public class EventLogger : IEventLogger
    {
        #region Fields
        private EventLog _eventLog;
        private readonly static char[] invalidEventMsgChars = new char[] { '\'','<','>' };
        /// <summary>
        /// Messages longer than this many characters are written as several consecutive entries.
        /// </summary>
        private const int maxLineLength = 25000;
        public readonly static string EventLogName = "www.crm-tools.example";
        #endregion

        public event EventLogTracer.WriteLineDelegate OnWriteLine;

        #region Properties
        public string EventSource { get; set; }

        /// <summary>
        /// Created on first access, and again after WriteLine clears the field on a failure;
        /// raising the size limit to 102400 KB is best effort, and a failure there still returns
        /// the log.
        /// </summary>
        public EventLog EventLog
        {
            get {
                if (_eventLog == null)
                {
                    _eventLog = new EventLog();
                    _eventLog.Log = EventLogName;
                    _eventLog.Source = EventSource;
                    try
                    {
                        if (_eventLog.MaximumKilobytes < 102400)
                            _eventLog.MaximumKilobytes = 102400;
                    }
                    catch (Exception) { }
                }
                return _eventLog;
            }
        }

        /// <summary>
        /// Returns a copy of all current entries, or null if reading the log throws.
        /// </summary>
        public EventLogEntry[] Events
        {
            get
            {
                try
                {
                    EventLogEntry[] el = null;
                    if (EventLog != null)
                    {
                        el = new EventLogEntry[EventLog.Entries.Count];
                        EventLog.Entries.CopyTo(el, 0);
                    }
                    else
                        el = new EventLogEntry[0];
                    return el;

                }
                catch (Exception)
                {
                    return null;
                }                
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Errors from registering the source are swallowed, so construction succeeds even when the
        /// source cannot be created.
        /// </summary>
        public EventLogger(string inEventSource)
        {
            EventSource = inEventSource;
            try
            {
                if (!EventLog.SourceExists(inEventSource))
                {
                    EventLog.CreateEventSource(inEventSource, EventLogName);
                }
            }
            catch { }
        }
        #endregion

        #region Methods
        public void WriteLine(string inMessage, EventLogEntryType inType)
        {
            try
            {
                //Replace invalid characters in the event message text
                foreach (char c in invalidEventMsgChars)
                {
                    inMessage = inMessage.Replace(c, ' ');
                }
                if (inMessage.Length > EventLogger.maxLineLength)
                {
                    int c = 0;
                    // For a 60000-character message, entries of 25000 characters start at 0 and
                    // 25000; the loop stops at c = 50000 because 75000 is not below 60000, and the
                    // last 10000 characters are written below.
                    for (int s = EventLogger.maxLineLength; c + s < inMessage.Length; c += s)
                        EventLog.WriteEntry(inMessage.Substring(c, s), inType);
                    EventLog.WriteEntry(inMessage.Substring(c), inType);
                }
                else
                    EventLog.WriteEntry(inMessage, inType);

                // Raised only after every write succeeded, and with the whole cleaned message
                // rather than its chunks.
                OnWriteLine?.Invoke(inMessage, inType);
            }
            catch (Exception ex)
            {
                //force reopen
                _eventLog = null;
                // A null message also lands here, because Replace throws on it; the error text
                // goes through a newly opened log, and a failure there is ignored.
                try
                {
                    EventLog.WriteEntry(ex.Message + ", " + ex.InnerException?.Message, EventLogEntryType.Error);
                }
                catch { }
                
            }
        }
        #endregion
    
    }
}
