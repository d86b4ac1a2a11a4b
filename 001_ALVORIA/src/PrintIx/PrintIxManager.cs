/*
 * Keeps one PrintIxService per client id in a process-wide cache and exposes its printers. It also
 * defines the print settings a caller chooses. GetPrinters creates and registers a service on a
 * cache miss. ClearCache drops the entry so that the next call builds a new service.
 */
using System;

namespace PrintIx
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.Windows.Forms;

    public class ALVORIAPrinterConfig
    {
        private PaperSize paperSize;
        private int copies;
        private Duplex duplexType;
        private string printerName;
        private bool isLandscape;
        private bool printInColor;

        public PaperSize PaperSize
        {
            get
            {
                return this.paperSize;
            }
        }

        internal void SetPaperSize(PaperSize value)
        {
            this.paperSize = value;
        }

        public int Copies
        {
            get
            {
                return this.copies;
            }

            set
            {
                this.copies = value;
            }
        }

        public Duplex DuplexType
        {
            get
            {
                return this.duplexType;
            }

            set
            {
                this.duplexType = value;
            }
        }

        public string PrinterName
        {
            get
            {
                return this.printerName;
            }

            set
            {
                this.printerName = value;
            }
        }

        public bool IsLandscape
        {
            get
            {
                return this.isLandscape;
            }

            set
            {
                this.isLandscape = value;
            }
        }

        public bool PrintInColor
        {
            get
            {
                return this.printInColor;
            }

            set
            {
                this.printInColor = value;
            }
        }
    }

    public class PrintIxManager
    {
        private static readonly Lazy<PrintIxManager> instance = new Lazy<PrintIxManager>(() => new PrintIxManager());
        /// <summary>
        /// Static, so all callers share it whatever Instance they hold; keys ignore case, so "Abc"
        /// and "abc" share one service.
        /// </summary>
        public static ConcurrentDictionary<string, PrintIxService> _knownServices = new ConcurrentDictionary<string, PrintIxService>(StringComparer.OrdinalIgnoreCase);
        private static object syncRoot = new object();

        public static PrintIxManager Instance
        {
            get { return instance.Value; }
        }

        public List<PrintIxPrinter> GetPrinters(string inClientId, string inSecret)
        {
            PrintIxService result = null;

            // inSecret is used only when no service is cached yet; later calls for that id reuse
            // the cached one.
            if (!_knownServices.TryGetValue(inClientId, out result))
            {
                result = new PrintIxService(inClientId, inSecret);

                // If another thread registered the id first, the service built here is dropped and
                // the registered one is used instead.
                if (!_knownServices.TryAdd(inClientId, result))
                {
                    _knownServices.TryGetValue(inClientId, out result);
                }
            }

            // result is null only if ClearCache removed the entry just before this lookup; that
            // case and a null Printers both yield an empty list.
            return result?.Printers ?? new List<PrintIxPrinter>();
        }

        public void ClearCache(string inClientId)
        {
            // Does nothing for an unknown id; a service already handed out stays usable.
            _knownServices.TryRemove(inClientId, out PrintIxService printServices);
        }
    }
}
