/*
 * Adapts a Graph print endpoint to the CRM printing layer's printer type by copying the endpoint's
 * id into both UniqueName and Id. Print runs a whole job against that endpoint in a fixed order:
 * create the job, open an upload session sized to the PDF, upload the bytes, validate, then start.
 * Every step after the first is keyed by the job response from the first. Capabilities are built
 * once, on first read, from a static list of colour mode, copies, paper sizes and orientation.
 * That list is taken from the local machine's default printer settings rather than from the remote
 * printer.
 */
using System;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Printing;
using System.Collections.Generic;
using System.IO;
using System.Drawing.Printing;
using System.Linq;
using PrintIx;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    
    public class ALVORIAUniversalPrinter : ALVORIA.CrmDataProvider.Printing.ALVORIAPrinter
    {
        /// <summary>
        /// The Graph endpoint that every Print step goes through; only the constructor sets it.
        /// </summary>
        private UniversalPrinterBase _printer { get; set; }
        private string _path { get; set; }
        private IDebugger _debug;
        protected PrinterSettings settings;
        /// <summary>
        /// Set after the first Capabilities read so that later reads return the same list instead
        /// of rebuilding it.
        /// </summary>
        private bool _capabilitesAdded = false;

        private PrintIx.ALVORIAPrinterConfig _ALVORIAConfig = new PrintIx.ALVORIAPrinterConfig() ;


        public ALVORIAUniversalPrinter(UniversalPrinterBase inPrinter)
        {
            _printer = inPrinter;
            UniqueName  = inPrinter.PrinterId;
            // Name returns DisplayName, so this is the endpoint type's route segment, e.g.
            // "print/shares" for a share.
            DisplayName = inPrinter.GraphName;
            Id          = inPrinter.PrinterId;
            settings    = new PrinterSettings();
        }


        public override string Name
        {
            get { return DisplayName; }
        }

       

        /// <summary>
        /// A null inDetails makes CreatePrintJob send its built-in default configuration. The
        /// uploaded document is named "AMDocument.pdf" and sent as application/pdf. Exceptions from
        /// job creation, the upload session, the upload or the start call reach the caller. A
        /// failing validation does not reach the caller, so the job is still started.
        /// </summary>
        public JSONPrintJobStatus Print(System.IO.MemoryStream inPDFContent, string inJobtitle = "AMDocument", JSONEmptyJob inDetails = null)
        {
            JSONPrintJobPrinterResponse res = _printer.CreatePrintJob(inDetails);
            // The size is the stream's full Length, and ToArray below copies the whole buffer
            // whatever the Position is, so the declared size and the uploaded byte count match.
            JSONUploadSessionResponse uploadSession = _printer.CreateUploadSession(res, "AMDocument.pdf", inPDFContent.Length)  ;
            _printer.UploadFile(uploadSession, inPDFContent.ToArray(),"application/pdf");
            _printer.VerifyUpload(res);
            // Returns the status reported by the start call for the job created first.
            return _printer.StartPrintJob(res);
        }


        public override List<PrinterCapability> Capabilities
        {
            get
            {
                // On first read, base.Capabilities is replaced by the static list built with
                // _debug, which may be null because every debug write uses ?.
                if (!_capabilitesAdded)
                {
                    base.Capabilities = new List<PrinterCapability>();
                    foreach (PrinterCapability printercapability in UnviersalPrintPDFCapabilities(_debug))
                    {
                        base.Capabilities.Add(printercapability);
                    }
                    _capabilitesAdded = true;
                }

                return base.Capabilities;
            }
        }

        /// <summary>
        /// Builds capabilities in this order: colour mode defaulting to Color, copies, paper sizes,
        /// and orientation defaulting to Portrait. The paper-size entry is left out if anything in
        /// its block throws. Debug lines are written only while debugging is active and debug is
        /// not null.
        /// </summary>
        public static List<ALVORIA.CrmDataProvider.Printing.PrinterCapability> UnviersalPrintPDFCapabilities(IDebugger debug)
        {
            string defaultPaperSize = null;
            List<ALVORIA.CrmDataProvider.Printing.PrinterCapability> list = new List<ALVORIA.CrmDataProvider.Printing.PrinterCapability>();
            PrinterCapability item;
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                debug?.Information("    loading paper sizes");
            }
            // The parameterless PrinterSettings targets the machine's default printer, so copies
            // and paper sizes reflect that printer.
            var printerSettings = new PrinterSettings();
            if (true)
            {
                list.Add(ALVORIAPrinter.AttachCapabilites<ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter.eColorMode>(ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter.CapabilitesColorMode, ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter.CapabilitesColorMode, true, ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter.eColorMode.Color.ToString(), string.Empty, ""));
            }
            // The null check only guards the SelectionType write; the item is added to the list
            // either way.
            item = ALVORIAPrinter.AttachCapabilites<short>(ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter.CapabilitesCopies, ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter.CapabilitesCopies, printerSettings.Copies, null, null, string.Empty);
            if (item != null)
            {
                item.SelectionType = "";
            }
            list.Add(item);
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
                debug?.Information("    loading default paper size");
            }
            try
            {
                // An installed paper size is kept only when its PaperName matches one of these
                // names exactly, case included.
                var requiredSizes = new List<string> {"A4","A3","A5","W5","ENV B5","W6"};
                try
                {
                    // Joined as Kind;RawKind;Height;Width;PaperName, e.g. "A4;9;1169;827;A4" for
                    // portrait A4. If reading the default page settings throws, the value stays
                    // null.
                    defaultPaperSize = string.Concat(
                        new object[]
                        {
                            printerSettings.DefaultPageSettings.PaperSize.Kind,
                            ";",
                            printerSettings.DefaultPageSettings.PaperSize.RawKind,
                            ";",
                            printerSettings.DefaultPageSettings.PaperSize.Height,
                            ";",
                            printerSettings.DefaultPageSettings.PaperSize.Width,
                            ";",
                            printerSettings.DefaultPageSettings.PaperSize.PaperName
                        });
                }
                catch
                {
                }
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                    debug?.Information("    value: " + defaultPaperSize);
                }

                IEnumerable<PaperSize> paperSizes = printerSettings.PaperSizes.Cast<PaperSize>()
                    .Where(p => requiredSizes.Contains(p.PaperName));
                // When no installed size matches, a fixed list is used instead. Sizes are in
                // hundredths of an inch, e.g. A4 is 827 by 1169. This list also carries Letter and
                // Legal, which the filter above does not name.
                if (paperSizes.Count() == 0)
                {
                    paperSizes = new List<PaperSize>
                    {
                          new PaperSize("A4", 827,  1169)
                        {
                            PaperName = "A4",
                            RawKind   = (int) PaperKind.A4
                        },
                        new PaperSize("A3", 1169, 1654)
                        {
                            PaperName = "A3",
                            RawKind   = (int) PaperKind.A3
                        },
                        new PaperSize("A5", 583,  827)
                        {
                            PaperName = "A5",
                            RawKind   = (int) PaperKind.A5
                        },
                        new PaperSize("Letter", 850,  1100)
                        {
                            PaperName = "Letter",
                            RawKind   = (int) PaperKind.Letter
                        },
                        new PaperSize("Legal", 850,  1400)
                        {
                            PaperName = "Legal",
                            RawKind   = (int) PaperKind.Legal
                        },
                        new PaperSize("W5", 725,  1050)
                        {
                            PaperName = "W5",
                            RawKind   = (int) PaperKind.Executive
                        }
                    };
                }
                // The default-size string built above is passed alongside the chosen sizes.
                list.Add(ALVORIAPrinter.AttachCapabilites<PrinterSettings.PaperSizeCollection>(ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter.CapabilitesPaperSize, ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter.CapabilitesPaperSize, paperSizes, defaultPaperSize, (string) null,  ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter.DescPaperSize));
            }
            catch
            {
            }
            list.Add(ALVORIAPrinter.AttachCapabilites<ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter.eOrientation>(ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter.CapabilitesOrientation, ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter.CapabilitesOrientation, null, ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter.eOrientation.Portrait.ToString(), string.Empty, ALVORIA.CrmDataProvider.Printing.PDFPrint.PDFPrinter.CapabilitesDescOrientation));
            return list;
        }

        public PrintIx.ALVORIAPrinterConfig ALVORIAConfig
        {
            get { return _ALVORIAConfig; }
            set { _ALVORIAConfig = value; }
        }
    }
}
