/*
 * Keeps one service object per API key in a static, case-insensitive concurrent dictionary,
 * creating it on first request. GetPrinters returns that service's printers, and ClearCache
 * removes the entry so the next call builds a new one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace PrintNode
{
    public class PrintNodeManager
    {
        private static readonly Lazy<PrintNodeManager> lazyInstance = new Lazy<PrintNodeManager>(() => new PrintNodeManager());

        public static PrintNodeManager Instance
        {
            get { return lazyInstance.Value; }
        }

        public static ConcurrentDictionary<string, PrintNodeService> _knownServices = new ConcurrentDictionary<string, PrintNodeService>(StringComparer.OrdinalIgnoreCase);

        private static object syncLock = new object();

        public List<PrintNodePrinter> GetPrinters(string inApiKey)
        {
            PrintNodeService service = null;
            // If two threads miss at once, both construct a service, but only one TryAdd succeeds;
            // the loser rereads and returns the stored instance.
            if (!_knownServices.TryGetValue(inApiKey, out service))
            {
                service = new PrintNodeService(inApiKey);
                if (!_knownServices.TryAdd(inApiKey, service))
                {
                    _knownServices.TryGetValue(inApiKey, out service);
                }
            }
            // Returns an empty list when the service or its printer list is null.
            return service?.Printers ?? new List<PrintNodePrinter>();
        }

        public void ClearCache(string inClientId)
        {
            PrintNodeService removed;
            // Uses the same case-insensitive key as GetPrinters, so "ABC" removes an entry added
            // as "abc".
            _knownServices.TryRemove(inClientId, out removed);
        }
    }
}
