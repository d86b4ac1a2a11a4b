/*
 * Wraps one printer from the print service's JSON printer list as a printer of the host
 * application and prints a PDF on it in three web calls through the shared PrintIxService: create
 * a job at the printer's submit link, upload the PDF to the job's first upload link, then post to
 * the job's upload-completed link. The service does the URL building, the bearer authentication
 * and the retries. Only the upload goes out without the bearer token, carrying the upload link's
 * own headers instead. Capabilities are built once per instance from a PrinterSettings of the
 * local machine, not from the remote printer.
 */
using PrintIx.JSON;
using ALVORIA.CrmDataProvider.Printing;
using ALVORIA.CrmDataProvider.Printing.PDFPrint;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net.Http;
using static ALVORIA.CrmDataProvider.PerfectCoding.Debugger;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace PrintIx
{
    public partial class PrintIxPrinter : ALVORIA.CrmDataProvider.Printing.ALVORIAPrinter
    {
        /// <summary>
        /// Defines various duplex setttings
        /// </summary>
        public enum ePrintIxDuplex { NONE, SHORT_EDGE, LONG_EDGE }
        /// <summary>
        /// The service that created this printer; every web call of this printer goes through its
        /// CallService.
        /// </summary>
        private PrintIxService service;
        /// <summary>
        /// JSON description of the remote printer; its submit link is the base URL for every new
        /// job.
        /// </summary>
        private JSONPrintIxPrinter printer;
        private ALVORIA.CrmDataProvider.PerfectCoding.IDebugger debugger;

        /// <summary>
        /// print settings of current instance
        /// </summary>
        protected PrinterSettings settings;

        //Backing field for capabilities so far.
        private bool capabilitiesLoaded = false;
        /// <summary>
        /// Starts as a default instance, so ALVORIAConfig returns an object until a caller assigns
        /// something else.
        /// </summary>
        private ALVORIAPrinterConfig alvoriaConfig = new ALVORIAPrinterConfig();
        /// <summary>
        /// UniqueName and Id both take the remote printer id, which is the key the service indexer
        /// matches. DisplayName, and through it Name, takes the remote name. No web call is made
        /// here.
        /// </summary>
        public PrintIxPrinter(JSONPrintIxPrinter inPrinter, PrintIxService inService)
        {
            this.printer = inPrinter;
            this.service = inService;
            this.UniqueName = inPrinter.Id;
            this.DisplayName = inPrinter.Name;
            this.Id = inPrinter.Id;
            this.settings = new PrinterSettings();
        }

        public override string Name { get { return this.DisplayName; } }

        /// <summary>
        /// Print a file on current printer.
        /// </summary>
        /// <param name="inPDFContent">the pdf ready to print.</param>
        /// <param name="inJobtitle">name of job.</param>
        /// <param name="inDetails">The printIx Job details.</param>
        /// <returns>Returns added <see cref="JSONActiveJob"/></returns>
        public JSONActiveJob Print(MemoryStream inPDFContent, string inJobtitle = "AMDocument", JSONPrintIxJobDetails inDetails = null)
        {

            // The job must exist first, because the upload link and the upload-completed link both
            // come from the job returned here.
            var job = this.CreateJob(inJobtitle, inDetails);

            // The upload's response text is discarded. A failed upload throws from CallService
            // after its retries, so the completion post is not sent.
            this.UploadJob(job, inPDFContent);
            // Posts with no body to the job's upload-completed link and converts the response text
            // to the active job.
            return this.service.CallService<JSONActiveJob>(job.Links.UploadCompleted.Href, null, HttpMethod.Post);

        }

        //Upload job to the correct place.
        private string UploadJob(JSONPrintIxJob a, MemoryStream b)
        {

            // First() throws InvalidOperationException when the job has no upload links; any links
            // after the first are ignored.
            UploadLink uploadLink = a.UploadLinks.First();
            var url = uploadLink.Url;
            // The final false sends this request without the service's bearer token, so only the
            // upload link's headers go with it.
            return this.service.CallService<string>(url, null, HttpMethod.Put, b, null, (x) =>
            {

                // CallWebService runs this callback after it has set the body and its JSON content
                // type, so a Content-Type from the upload link replaces that type.
                AddUploadHeaders(x, uploadLink.Headers);

            }, false);

        }

        // Headers of the upload link replace those of the same name; content headers such as
        // Content-Type go on the content.
        private static void AddUploadHeaders(HttpRequestMessage a, Dictionary<string, string> b)
        {
            // A null header dictionary leaves the request exactly as CallWebService built it.
            if (b == null)
                return;
            foreach (var h in b)
            {
                // Content- headers belong on HttpContent. Removing the header before adding it
                // makes the link's value replace the existing one instead of being appended, for
                // example Content-Type application/json replaced by the link's type.
                if (a.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                {
                    a.Content.Headers.Remove(h.Key);
                    a.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                else
                {
                    // Every other header goes on the request. Without content, a Content- header
                    // also lands here, where TryAddWithoutValidation returns false and the header
                    // is not added.
                    a.Headers.Remove(h.Key);
                    a.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
        }

        /// <summary>
        /// Creates the job on the service with the details posted as a UTF-8 JSON body; null
        /// details become a default details object.
        /// </summary>
        private JSONPrintIxJob CreateJob(string a, JSONPrintIxJobDetails inDetails)
        {
            if (inDetails == null)
                inDetails = new JSONPrintIxJobDetails();
            // Only scheme, host, port and path of the submit link are kept, so any query on the
            // link is replaced by the title parameter.
            var url = new Uri(this.printer.Links.Submit.Href);
            // Spaces in the title become '+'. For example, "Monthly Report" gives
            // "...?title=Monthly+Report". Other characters are not escaped.
            return this.service.CallService<JSONPrintIxJob>
                (url.GetLeftPart(UriPartial.Authority) + url.AbsolutePath + "?title=" + a.Replace(' ', '+'),
                null, HttpMethod.Post, inDetails.ToJsonStreamUTF8(), null, null, true);
        }

        /// <summary>
        /// a list of all printer capabilities
        /// </summary>
        public override List<PrinterCapability> Capabilities
        {
            get
            {
                // Built on the first read and cached through the flag; later reads return the same
                // list.
                if (!this.capabilitiesLoaded)
                {
                    base.Capabilities = new List<PrinterCapability>();
                    // The static builder receives this printer's debugger but does not read
                    // anything from the remote printer.
                    foreach (var item in PrintIxCapabilities(this.debugger))
                    {
                        base.Capabilities.Add(item);
                    }
                    this.capabilitiesLoaded = true;
                }
                return base.Capabilities;
            }
        }
        /// <summary>
        /// Collects all capabilities of Printer from printer system.
        /// </summary>
        /// <param name="debug">debugger</param>
        /// <returns></returns>
        public static List<PrinterCapability> PrintIxCapabilities(IDebugger debug)
        {
            // default() is the enum's zero value, and its name becomes the default of the color
            // mode capability.
            PDFPrinter.eColorMode colorMode = default(PDFPrinter.eColorMode);
            Duplex duplexMode = Duplex.Default;
            var capabilities = new List<PrinterCapability>();
            PrinterCapability cap;

            // A new PrinterSettings refers to the local default printer. Its Duplex, Copies and
            // PaperSizes supply the values below.
            var paperSources = new PrinterSettings();


            if (DebuggingIsActive) debug?.Information("Read Printersettings");

            // Capabilities for color mode
            // for PrintIX obsolete
            if (true)
            {
                capabilities.Add(AttachCapabilites<PDFPrinter.eColorMode>("colorMode", "SPECIAL", (true), colorMode.ToString(), string.Empty, "Color mode"));

            }
            // Dublex Setting are not implemented yet in PMP

            capabilities.Add(AttachCapabilites<Duplex>("Duplex", "SPECIAL", paperSources.Duplex, duplexMode.ToString(), string.Empty, "No Duplex implemented"));
            //Copies
            cap = AttachCapabilites<short>("Copies", "COPIES", paperSources.Copies, null, null, string.Empty);
            // The null check keeps the SelectionType assignment from throwing if no capability
            // came back.
            if (cap != null)
                cap.SelectionType = string.Empty;
            capabilities.Add(cap);
            if (DebuggingIsActive && debug is not null)
                debug.Information("Printersettings readed");

            //Define Document Papersizes
            try
            {
                // Installed paper sizes are kept only when their PaperName equals one of these
                // names exactly, with case-sensitive matching.
                System.Collections.Generic.List<string> PageSizes = new System.Collections.Generic.List<string>
                {
                    "Folio8",
                    "Folio9",
                    "Folio11",
                    "Foolscap",
                    "Dl",
                    "Ledger",
                    "Executive",
                    "LargePostcard",
                    "DoublePostcard",
                    "A3Rotated",
                    "A4Rotated",
                    "A3ExtraTransverse",
                    "A2",
                    "A3",
                    "A3ExtraTransverse",
                    "A4",
                    "A5",
                    "A4ExtraTransverse",
                    "A6",
                    "A10",
                    "A2ExtraTransverse",
                    "A3ExtraTransverse",
                    "A4",
                    "A5ExtraTransverse",
                    "B3",
                    "B4",
                    "B5",
                    "B6",
                    "B5ExtraTransverse",
                    "C1",
                    "C2",
                    "B4Envelope",
                    "C3Envelope"
                };

                // Stays as the default value when the local default paper size cannot be read.
                string defaultSizeName = "DEFAULTPAGESIZEENUM";

                try
                {
                    var originalDefaultSize = paperSources.DefaultPageSettings.PaperSize;
                    // Joins the size as Kind;RawKind;Height;Width;PaperName. For example, A4 gives
                    // "A4;9;1169;827;A4", with sizes in hundredths of an inch.
                    defaultSizeName = originalDefaultSize.Kind + ";" + originalDefaultSize.RawKind + ";" + originalDefaultSize.Height + ";" + originalDefaultSize.Width + ";" + originalDefaultSize.PaperName;
                }
                catch
                { }

                if (DebuggingIsActive && debug is not null)
                    debug.Information("Will read Printersizes close to DEFINITION ----> PrinterDefaultSizesName=" + defaultSizeName);
                // The query is deferred: Count() runs it once and the capability runs it again.
                var AvailablePages =
                    from PaperSize knownpageSize in paperSources.PaperSizes
                    where PageSizes.Contains(knownpageSize.PaperName)
                    select knownpageSize;
                // When no installed size matches a listed name, this fixed list is offered
                // instead.
                if (AvailablePages.Count() == 0)
                {
                    AvailablePages = new List<PaperSize>()
                        {
                            new PaperSize("Foolscap", 1169, 1654){ PaperName = "Foolscap", RawKind = (int)System.Drawing.Printing.PaperKind.A3 },
                            new PaperSize("Dl", 827, 1169){ PaperName = "Dl", RawKind = (int)System.Drawing.Printing.PaperKind.A4 },
                            new PaperSize("Ledger", 583, 827){ PaperName = "Ledger", RawKind = (int)System.Drawing.Printing.PaperKind.A5 },
                            new PaperSize("Letter", 850, 1100){ PaperName = "Letter", RawKind = (int)System.Drawing.Printing.PaperKind.Letter },
                            new PaperSize("11X17", 1100, 1700){ PaperName = "11X17", RawKind = (int)System.Drawing.Printing.PaperKind.Tabloid },
                            new PaperSize("Legal", 850, 1400){ PaperName = "Legal", RawKind = (int)System.Drawing.Printing.PaperKind.Legal },
                            new PaperSize("Letter Small", 550, 850){ PaperName = "Letter Small", RawKind = (int)System.Drawing.Printing.PaperKind.Statement },
                            new PaperSize("Executive", 725, 1050){ PaperName = "Executive", RawKind = (int)System.Drawing.Printing.PaperKind.Executive }
                        };
                }
                // An exception anywhere in this block is swallowed, so only the paper-size
                // capability is left out; the capabilities before and after it are still returned.
                capabilities.Add(AttachCapabilites<PrinterSettings.PaperSizeCollection>("documentPaperSizes", "SPECIAL", AvailablePages, defaultSizeName, string.Empty, "This is an read blocking error and need attention"));
            }
            catch
            {
            }
            // Orientation carries no values, only a Portrait default, and is added last whatever
            // happened with the paper sizes.
            capabilities.Add(AttachCapabilites<PDFPrinter.eOrientation>("DocumentOrientation", "SPECIAL", null, PDFPrinter.eOrientation.Portrait.ToString(), string.Empty, "Failed to Attach prints PrinterSettings"));

            return capabilities;
        }
        /// <summary>
        /// Plain get and set over the backing field, with no checks.
        /// </summary>
        public ALVORIAPrinterConfig ALVORIAConfig
        {
            get
            {
                return this.alvoriaConfig;
            }
            set
            {

                this.alvoriaConfig = value;

            }

        }
    }
}
