/*
 * Writes messages to a dedicated Windows event log under a named source and reads that source's
 * records back, newest first. A logger is built either from a source name, which it tries to
 * register against the log, or from an existing EventLog. The EventLog property lazily creates the
 * writer, and the Reader and Query properties lazily build a filtered reader; each is cached until
 * reset. WriteLine splits long messages into several entries, and InstallEventLogger hands out one
 * shared instance whose source name depends on the registered product.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.Helper
{
    public class EventLogger
    {
        public static readonly string EventLogName = dx.ars(-1282734411); //"IntegrationLog"
        /// <summary>
        /// Format template for the record filter; the source name is substituted into it when Query
        /// is first built.
        /// </summary>
        private static string query = dx.ars(-1282796367); //"*[System/Provider/@Name='{0}']"

        private EventLogReader _reader;
        private EventLogQuery _query;

        /// <summary>
        /// Created on first use and kept, so a second enumeration of Items continues from where the
        /// previous one stopped. Reload drops it, so the next access starts again from the newest
        /// record.
        /// </summary>
        private EventLogReader Reader
        {
            get
            {
                if (_reader == null)
                {
                    _reader = new EventLogReader(Query);
                }

                return _reader;
            }
        }

        /// <summary>
        /// The filter is formatted from the source value current at first access and then cached,
        /// so later changes to EventSource do not alter it. ReverseDirection makes records come
        /// back newest first.
        /// </summary>
        private EventLogQuery Query
        {
            get
            {
                if (_query == null)
                {
                    _query = new EventLogQuery(EventLogName, PathType.LogName,
                        string.Format(query, _eventSource));
                    _query.ReverseDirection = true;
                }

                return _query;
            }
        }

        private string _eventSource;

        public string EventSource
        {
            get { return _eventSource; }
            set { _eventSource = value;
            }
        }

        /// <summary>
        /// Registers the source with the log when it is not yet known. Any exception from the check
        /// or the creation is swallowed, so construction always succeeds and a problem only shows
        /// up later when writing.
        /// </summary>
        public EventLogger(string inEventSource)
        {
            EventSource = inEventSource;
            try
            {
#pragma warning disable CS0618 // Type or member is obsolete
                if (!EventLog.SourceExists(inEventSource))
#pragma warning restore CS0618 // Type or member is obsolete
#pragma warning disable CS0618 // Type or member is obsolete
                    EventLog.CreateEventSource(inEventSource, EventLogName);
#pragma warning restore CS0618 // Type or member is obsolete
            }
            catch
            {
            }
        }

        /// <summary>
        /// A null log is accepted: EventSource becomes null, and the EventLog property then builds
        /// a fresh instance with that null source.
        /// </summary>
        public EventLogger(EventLog inEventLog)
        {
            EventSource = inEventLog?.Source;
            _eventLog = inEventLog;
        }

        private EventLog _eventLog;

        /// <summary>
        /// Builds the writer lazily for the log and the source current at that moment. Raising the
        /// size limit to at least 102400 kilobytes is best effort: any exception from it is ignored
        /// and the instance is still returned.
        /// </summary>
        public EventLog EventLog
        {
            get
            {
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
                    catch (Exception)
                    {
                    }
                }

                return _eventLog;
            }
        }

        /// <summary>
        /// Returns a snapshot array of the log's entries, or an empty array when no log is
        /// available. It returns null when reading fails, so callers must tell null apart from
        /// empty.
        /// </summary>
        private EventLogEntry[] GetLogEntries()
        {
            EventLogEntry[] results;

            try
            {
                if (EventLog != null)
                {
                    // Getting a copy of the log entries and using that is better
                    results = new EventLogEntry[EventLog.Entries.Count];
                    EventLog.Entries.CopyTo(results, 0);
                }
                else
                {
                    results = new EventLogEntry[0];
                }
            }
            catch (Exception)
            {
                return null;
            }

            return results;
        }

        public void Reload()
        {
            _reader = null;
        }

        public IEnumerable<EventRecord> Items
        {
            get
            {
                // ReadEvent returns null at the end of the query, which ends the enumeration.
                for (EventRecord record = Reader.ReadEvent(); record != null; record = Reader.ReadEvent())
                {
                    if (record != null)
                    {
                        yield return record;
                    }
                }
            }
        }
        
        /// <summary>
        /// Each entry holds at most 32765 characters. For a 70000-character message, the loop
        /// writes 32765 characters at offsets 0 and 32765. It then stops because 65530 + 32765 is
        /// not below 70000, and the final call writes the remaining 4470 characters.
        /// </summary>
        public void WriteLine(string inMessage, EventLogEntryType inType)
        {
            try
            {
                if (inMessage.Length > 32765)
                {
                    int startIndex = 0;
                    int length = 32765;
                    
                    while (startIndex + length < inMessage.Length)
                    {
                        EventLog.WriteEntry(inMessage.Substring(startIndex, length), inType);
                        startIndex = startIndex + length;
                    }
                    EventLog.WriteEntry(inMessage.Substring(startIndex), inType);
                }
                else
                {
                    EventLog.WriteEntry(inMessage, inType);
                }
            }
            catch (Exception e)
            {
                // Discarding the cached writer makes the EventLog property build a new one, which
                // then records the failure message as an error. If that also throws, the error is
                // dropped. A null message ends up here as well.
                _eventLog = null;
                try
                {
                    EventLog.WriteEntry(e.Message, EventLogEntryType.Error);
                }
                catch { }
            }
        }

        private static object _lock = new object();

        /// <summary>
        /// Ensures a registry key for the source exists under the log's key in LocalMachine,
        /// creating it when needed. When a particular value is missing there, it builds a file path
        /// from a value read from another key plus the runtime's major, minor and build numbers. It
        /// stores that path only if the file exists.
        /// </summary>
        private void RegisterEventLog()
        {
            EventLog val = new EventLog();
            val.Log = EventLogName;
            val.Source = EventSource;
            val.MaximumKilobytes = 102400L;
            _ = Encoding.ASCII.GetBytes(string.Empty);
            string keyPath = dx.ars(-1282796390) + EventLogName;
            Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                keyPath + dx.ars(-1282656115) + EventSource);
            if (registryKey == null)
                registryKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyPath + dx.ars(-1282656115) + EventSource);
            
            if (registryKey.GetValue(dx.ars(-1282774200)) == null)
            {
                Microsoft.Win32.RegistryKey registryKey2 =
                    Microsoft.Win32.Registry.LocalMachine.OpenSubKey(dx.ars(-1282774237));
                if (registryKey2 != null)
                {
                    object value = registryKey2.GetValue(dx.ars(-1282774261), null,
                        Microsoft.Win32.RegistryValueOptions.None);
                    if (value != null)
                    {
                        string text = value.ToString() + dx.ars(-1282658787) + Environment.Version.Major +
                                      dx.ars(-1282627813) + Environment.Version.Minor + dx.ars(-1282627813) +
                                      Environment.Version.Build + dx.ars(-1282774247);
                        if (File.Exists(text))
                        {
                            // The key opened earlier is read-only, so it is reopened writable
                            // before the value is set.
                            registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                                keyPath + dx.ars(-1282656115) + EventSource, true);
                            registryKey.SetValue(dx.ars(-1282774200), text,
                                Microsoft.Win32.RegistryValueKind.String);
                        }
                    }

                    registryKey2.Close();
                }
            }

            registryKey.Close();
        }

        static EventLogger _installLogger = null;
        /// <summary>
        /// Lazy, lock-guarded single instance shared by all callers. Its source name is a fixed
        /// prefix followed by the product name, or by nothing when the product is Undefined.
        /// </summary>
        public static EventLogger InstallEventLogger
        {
            get
            {
                lock (_lock)
                {
                    if (_installLogger == null)
                    {
                        _installLogger = new EventLogger(dx.ars(-1282681341)
                            + (DPController.DPRegistryController.Product != Titan.Settings.eProduct.Undefined ? DPController.DPRegistryController.Product.ToString() : string.Empty));
                    }

                    return _installLogger;
                }
            }
        }
    }
}
