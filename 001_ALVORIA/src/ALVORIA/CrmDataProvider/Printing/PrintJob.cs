/*
 * Sends one file on disk to a printer described by a PrinterConfiguration, choosing the transport
 * by its PrinterType: a local PDF print library, Printix, Universal Print, PrintNode or Google
 * Cloud Print. The public Print first checks that the file exists and that its extension names a
 * ValidPrintingMimeType member. The local, Printix, Universal Print and PrintNode paths then
 * accept only PDF files. The cloud path instead maps the extension to a MIME type, stores it in
 * ContentType and hands the bytes to a private Print overload. Each step overwrites
 * LatestPrintInformation, and every method logs through an optional debugger session that its
 * finally block closes.
 */
using PdfPrintingNet;
using ALVORIA.CrmDataProvider.PerfectCoding;
using PrintIx.JSON;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using PrintIx;

namespace ALVORIA.CrmDataProvider.Printing
{
    /// <summary>
    /// A print job object to provide centralized access to all the supported printing types
    /// </summary>
    public class PrintJob
    {
        /// <summary>
        /// Set only by the cloud branch of the public Print, just before that branch calls the
        /// byte-array overload, which sends it with the cloud print request. It stays null until a
        /// cloud print is tried.
        /// </summary>
        private string mContentType;
        /// <summary>
        /// Supplied by the constructor and read by every print path to choose the transport and
        /// build its printer object. The public Print reads PrinterType without a null check, so a
        /// null configuration raises an exception inside its try block. That exception is then
        /// either rethrown or turned into a false result.
        /// </summary>
        private PrinterConfiguration mPrintingConfiguration;
        /// <summary>
        /// Backing field for LatestPrintInformation. It is overwritten at each step of a print call
        /// and is never cleared at the start of one.
        /// </summary>
        private string mLatestPrintingInformation;

        /// <summary>
        /// The constructor for direct initialization of the job
        /// </summary>
        public PrintJob(PrinterConfiguration inConfig)
        {
            // Only the reference is stored. The printer objects are built from it each time Print
            // runs, so every call sees whatever state the configuration object has at that moment.
            PrintingConfiguration = inConfig;
        }

        private PrinterConfiguration PrintingConfiguration
        {
            get { return mPrintingConfiguration; }
            set { mPrintingConfiguration = value; }
        }


        /// <summary>
        /// -1 means no override. The setter ignores zero and negative values, so once a count is
        /// set it can be changed but never returned to -1. Only the cloud print overload reads it,
        /// passing it to ToTicket. The local, Printix and Universal Print paths take their copy
        /// count from the objects built from the configuration, and PrintNode sends no count at
        /// all.
        /// </summary>
        private int mCopies = -1;

        /// <summary>
        /// Overwrite the printing configuration for the number of copies to print
        /// </summary>
        public int Copies
        {
            set
            {
                // Example: setting 3 stores 3. Setting 0 or -2 afterwards leaves 3 in place.
                if (value > 0)
                    mCopies = value;
            }
            get { return mCopies; }
        }

        /// <summary>
        /// Print a file
        /// </summary>
        /// <param name="inFilePath">A full name path to the file to print</param>
        /// <param name="inRunAsync">Run the call Async</param>
        [PerfectCoding.MethodName("Print")]
        public bool Print(string inFilePath, bool inRunAsync = false)
        {
            // A session is obtained only when debugging is active at entry. Every later log call
            // also checks for null, so with debugging off the method runs without logging.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                // The session is named by reflection after the running method, so both Print
                // overloads open sessions named "Print".
                debugger = Debugger.UserDebugger.StartMemberDebugging(MethodBase.GetCurrentMethod().Name);

            }

            // Later holds the lower-cased extension with its dot: "C:\jobs\Invoice.PDF" gives
            // ".pdf". Each branch trims the dot before comparing, leaving "pdf".
            string localAny = string.Empty;
            // Closing text passed to StopMemberDebugging in the finally block. It is filled only
            // when a debugger session exists, and stays empty otherwise.
            string vDebuggingErrorText = string.Empty;
            // Stays false in several cases: a missing file, an extension that is not a
            // ValidPrintingMimeType member, a PrinterType not handled below, or a non-PDF file on
            // one of the PDF-only paths.
            bool vRetVal = false;
            try
            {
                //
                // Test for an existing file
                //
                if (System.IO.File.Exists(inFilePath))
                {
                    // Written before the extension is validated. A file whose extension is
                    // rejected therefore ends with the "Ignoring" message from the else branch
                    // instead.
                    LatestPrintInformation = "Found valid print file on host: " + System.IO.Path.GetExtension(inFilePath);
                    if (Debugger.DebuggingIsActive)
                    {
                        if (debugger != null) debugger.Information(LatestPrintInformation);
                    }
                    //
                    // extract the extension from the passed in file name
                    //
                    localAny = System.IO.Path.GetExtension(inFilePath).ToLower();
                    // Holds the parsed extension. Only the cloud branch uses it, passing it to the
                    // byte-array Print.
                    ValidPrintingMimeType Fine;
                    // The parse is case-insensitive and succeeds only when the trimmed extension
                    // names a ValidPrintingMimeType member; for ".pdf" the text "pdf" is tried. A
                    // file with no extension gives an empty string, which fails the parse and
                    // leads to the ignoring branch.
                    if (Enum.TryParse<ValidPrintingMimeType>(localAny.Trim(".".ToCharArray()), ignoreCase: true,
                    result: out Fine))
                    {
                        LatestPrintInformation = "File extension is valid: " + localAny.Trim(".".ToCharArray());
                        if (Debugger.DebuggingIsActive)
                        {
                            if (debugger != null) debugger.Information(LatestPrintInformation);
                        }
                        // Each of the five PrinterType branches below builds its own printer
                        // object from the configuration. Any other type falls through with vRetVal
                        // still false, and LatestPrintInformation keeps the "File extension is
                        // valid" message.
                        if (PrintingConfiguration.PrinterType == ePrinterType.localPDF)
                        {
                            // localAny is already lower case, so ".pdf" becomes "pdf" and matches.
                            // ".png", for example, passes the enum parse above but is refused
                            // here.
                            var localPdf = ((localAny.Trim(".".ToCharArray()).ToLower()) == "pdf");

                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                if (localPdf)
                                {
                                    LatestPrintInformation = "File is PDF file.";
                                }
                                else
                                {
                                    LatestPrintInformation = "File is not a PDF file: " + localAny;
                                }
                                debugger.Information(LatestPrintInformation);
                            }
                            // A non-PDF file ends this branch with vRetVal false. The "not a PDF"
                            // message is assigned only when a debugger exists, so without one
                            // LatestPrintInformation still reads "File extension is valid".
                            if (localPdf == true)
                            {
                                //
                                // Configuration is Local Printer, Type is PDF, use direct print utility
                                //
                                LatestPrintInformation = "Loaded printing configuration result type.";
                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Information(LatestPrintInformation);
                                }
                                // The PdfPrint object carries the printer name, copies, duplex,
                                // paper, resolution, colour, range and scaling read from the
                                // configuration. These are logged below, and Print(inFilePath)
                                // prints with them.
                                PdfPrint Printing = PrintingConfiguration.ToPDFPrint();

                                //
                                // Validate configuration vs incomming prining configuration
                                //

                                if (!string.IsNullOrEmpty(inFilePath) == false)
                                {
                                    // Distinguishes a null path from an empty one only for the
                                    // message text. Both set vRetVal to false.
                                    if (inFilePath == null)
                                        LatestPrintInformation = "Directly provided pdf file name is NULL";
                                    else
                                        LatestPrintInformation = "Directly provided pdf file name is empty";

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information(LatestPrintInformation);
                                    }
                                    vRetVal = false;
                                }
                                else
                                {
                                    vRetVal = true;

                                }
                                // The file is checked again right before printing, and this result
                                // alone decides whether the print step below runs. If the file was
                                // removed after the first check, vRetVal becomes false and nothing
                                // is sent.
                                if (!System.IO.File.Exists(inFilePath))
                                {
                                    LatestPrintInformation = "Directly provided pdf file was not found: " + inFilePath;
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information(LatestPrintInformation);
                                    }
                                    vRetVal = false;
                                }
                                else
                                {
                                    vRetVal = true;
                                }
                                if (true == vRetVal)
                                {
                                    //
                                    // The two previous test passed
                                    //
                                    LatestPrintInformation = "Adding self to process to allow for spooling.";
                                    if (Debugger.DebuggingIsActive)
                                    {
                                        if (debugger != null) debugger.Information(LatestPrintInformation);
                                    }
                                    // Impersonation must be in place before Print, and RevertUser
                                    // must follow it, so the spooler runs under the configured
                                    // account. The revert is in a finally block, so it also runs
                                    // when Print throws.
                                    bool impersonated = PDFPrintManager.Instance.ImpersonateUserLoginAware(PrintingConfiguration.UserName, PrintingConfiguration.PassWord);
                                    LatestPrintInformation = "Sending pdf file to printing: " + inFilePath;
                                    if (Debugger.DebuggingIsActive)
                                    {
                                        if (debugger != null)
                                        {
                                            debugger.Information(LatestPrintInformation);
                                            // Logs the domain, user and machine as Environment
                                            // reports them while impersonation is in place. The
                                            // same line is logged again after the revert, so the
                                            // two can be compared in the debug output.
                                            debugger.Information("Impersonating: " + string.Format(@"Domain\User: \\{0}\{1}@{2}", Environment.UserDomainName, Environment.UserName, Environment.MachineName));
                                            debugger.Information("Printing to: " + Printing.PrinterName);
                                            debugger.Information("Option Collate: " + Printing.Collate.ToString());
                                            // These values come from the PdfPrint object built
                                            // above, so they show what the library will use, not
                                            // the Copies property of this class.
                                            debugger.Information("Copies: " + Printing.Copies);
                                            debugger.Information("Duplex: " + Printing.DuplexType);
                                            debugger.Information("Landscape: " + Printing.IsLandscape.ToString());
                                            debugger.Information("Pages: " + Printing.Pages);
                                            debugger.Information("PaperSize: " + Printing.PaperSize);
                                            debugger.Information("PaperSource: " + Printing.PaperSource);
                                            debugger.Information("Resolution: " + Printing.PrinterResolution);
                                            debugger.Information("InColor: " + Printing.PrintInColor.ToString());
                                            debugger.Information("Range: " + Printing.RangeType);
                                            debugger.Information("Scaling: " + Printing.Scale);
                                        }
                                    }
                                    //
                                    // Execute the print job
                                    //
                                    PdfPrint.Status Jobstate =
                                        PdfPrint.Status.Success;
                                    // In async mode the print runs as a task and the method waits
                                    // for it, so its status and any exception it throws are handled
                                    // as in the sync case, and RevertUser runs only after printing.
                                    try
                                    {
                                        if (inRunAsync == true)
                                        {
                                            // StartNew runs Print on a thread-pool thread, and
                                            // GetResult blocks this thread until it finishes.
                                            // GetResult rethrows the task's exception directly
                                            // rather than wrapped in an AggregateException, so the
                                            // catch block logs the original exception type.
                                            Jobstate = Task<PdfPrint.Status>.Factory.StartNew(() =>
                                                Printing.Print(inFilePath)).GetAwaiter().GetResult();
                                        }
                                        else
                                        {
                                            Jobstate = Printing.Print(inFilePath);

                                        }
                                    }
                                    finally
                                    {
                                        // This is written even when Print throws. If an exception
                                        // then reaches the catch block, this revert message is
                                        // what remains in LatestPrintInformation.
                                        LatestPrintInformation = "Returning self to previous security token.";
                                        if (Debugger.DebuggingIsActive)
                                        {
                                            if (debugger != null) debugger.Information(LatestPrintInformation);
                                        }
                                        if (impersonated) PDFPrintManager.Instance.RevertUser();
                                    }


                                    // Logged after the revert, so it can be compared with the
                                    // identity logged before printing.
                                    if (Debugger.DebuggingIsActive)
                                    {
                                        if (debugger != null)
                                        {
                                            debugger.Information("Impersonating: " + string.Format(@"Domain\User: \\{0}\{1}@{2}", Environment.UserDomainName, Environment.UserName, Environment.MachineName));
                                        }
                                    }
                                    // Any status other than Success counts as a failure. For
                                    // example, BadPrinterName leaves "Printing failed:
                                    // BadPrinterName" in LatestPrintInformation and returns false.
                                    if (Jobstate != PdfPrint.Status.Success)
                                    {
                                        LatestPrintInformation = "Printing failed: " + StringFromPrintJobStatus(Jobstate);
                                        if (Debugger.DebuggingIsActive)
                                        {
                                            if (debugger != null) debugger.Information(LatestPrintInformation);
                                        }
                                        vRetVal = false;
                                    }
                                    else
                                    {
                                        LatestPrintInformation = "Printing success!";
                                        if (Debugger.DebuggingIsActive)
                                        {
                                            if (debugger != null) debugger.Information(LatestPrintInformation);
                                        }
                                        vRetVal = true;
                                    }
                                }
                            }
                        }
                        else if (PrintingConfiguration.PrinterType == ePrinterType.printix)
                        {

                            // The Printix path accepts only PDF, tested the same way as in the
                            // local branch. A non-PDF file returns false.
                            var localPdf = ((localAny.Trim(".".ToCharArray()).ToLower()) == "pdf");

                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                LatestPrintInformation = localPdf ? "File is PDF file." : "File is not a PDF file: " + localAny;
                                debugger.Information(LatestPrintInformation);

                            }
                            if (localPdf == true)
                            {
                                // Unlike the local branch, this message is assigned whether or not
                                // a debugger exists.
                                LatestPrintInformation = "File is PDF file host, loading printing job.";
                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Information(LatestPrintInformation);
                                }

                                //
                                // Validate configuration vs incomming prining configuration
                                //

                                if (!String.IsNullOrEmpty(inFilePath) == false)
                                {
                                    if (inFilePath == null)
                                        LatestPrintInformation = "Directly provided pdf file name is NULL";
                                    else
                                        LatestPrintInformation = "Directly provided pdf file name is empty";

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information(LatestPrintInformation);
                                    }
                                    vRetVal = false;
                                }
                                else
                                {
                                    vRetVal = true;

                                }

                                // As in the local branch, this existence check alone sets vRetVal
                                // for the upload step below.
                                if (!System.IO.File.Exists(inFilePath))
                                {
                                    LatestPrintInformation = "Directly provided pdf file was not found: " + inFilePath;
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information(LatestPrintInformation);
                                    }
                                    vRetVal = false;
                                }
                                else
                                {
                                    vRetVal = true;
                                }
                                if (true == vRetVal)
                                {

                                    LatestPrintInformation = "Loading pdf file on to host: " + inFilePath;
                                    // ToPrintIxPrinter builds the Printix client. Its
                                    // ALVORIAConfig supplies the settings that are logged and
                                    // sent, so copies, colour, paper and orientation come from the
                                    // configuration, not from the Copies property.
                                    PrintIxPrinter lPrintixPrinter = PrintingConfiguration.ToPrintIxPrinter();
                                    ALVORIAPrinterConfig load = lPrintixPrinter.ALVORIAConfig;
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information(LatestPrintInformation);
                                        // No impersonation is done on this path. The line only
                                        // logs the identity that Environment currently reports.
                                        debugger.Information("Impersonating: " + string.Format(@"Domain\User: \\{0}\{1}@{2}", Environment.UserDomainName, Environment.UserName, Environment.MachineName));
                                        debugger.Information("Printing to: " + load.PrinterName);
                                        debugger.Information("Copies: " + load.Copies);
                                        debugger.Information("Duplex: " + load.DuplexType);
                                        debugger.Information("Landscape: " + load.IsLandscape.ToString());
                                        debugger.Information("PaperSize: " + load.PaperSize);
                                        debugger.Information("InColor: " + load.PrintInColor.ToString());
                                    }


                                    // System.Drawing Duplex.Horizontal (short-edge binding) is
                                    // mapped to SHORT_EDGE and Duplex.Vertical (long-edge binding)
                                    // to LONG_EDGE. Simplex and Default both become NONE.
                                    var lDuplex = PrintIxPrinter.ePrintIxDuplex.NONE;
                                    if (load.DuplexType == System.Drawing.Printing.Duplex.Horizontal)
                                    {
                                        lDuplex = PrintIxPrinter.ePrintIxDuplex.SHORT_EDGE;
                                    }
                                    else if (load.DuplexType == System.Drawing.Printing.Duplex.Vertical)
                                    {
                                        lDuplex = PrintIxPrinter.ePrintIxDuplex.LONG_EDGE;
                                    }
                                    // The job details sent with the upload use text values. Duplex
                                    // is the enum name, such as SHORT_EDGE or NONE. MediaSize
                                    // falls back to "na" when the configuration has no paper size.
                                    // Orientation is "landscape" or "portrait".
                                    var lPrintJobDetails = new PrintIx.JSON.JSONPrintIxJobDetails()
                                    {
                                        Color = load.PrintInColor,
                                        Copies = load.Copies,
                                        Duplex = lDuplex.ToString(),
                                        MediaSize = load.PaperSize?.PaperName ?? "na",
                                        PageOrientation = load.IsLandscape ? "landscape" : "portrait"
                                    };
                                    // The Printix result is folded into PdfPrint.Status so the
                                    // shared failure handling can be used. A returned job whose
                                    // Success is false becomes Failure, reported as "Printing
                                    // failed: Print failure".
                                    var lJobLaunched = PdfPrint.Status.Success;

                                    // The whole file is read into memory and handed to the client
                                    // as a stream. The same "PrintITMobile" text is passed on
                                    // every transport whose Print call takes one.
                                    var lJobFileStream = new MemoryStream(System.IO.File.ReadAllBytes(inFilePath));

                                    if (inRunAsync == true)
                                    {
                                        // As in the local path, the method waits for the task and
                                        // checks its job as in the sync case below.
                                        lJobLaunched = Task<JSONActiveJob>.Factory.StartNew(() =>
                                        lPrintixPrinter.Print(lJobFileStream, "PrintITMobile", lPrintJobDetails)).GetAwaiter().GetResult().Success ? PdfPrint.Status.Success : PdfPrint.Status.Failure;
                                    }
                                    else
                                    {
                                        lJobLaunched = lPrintixPrinter.Print(lJobFileStream, "PrintITMobile", lPrintJobDetails).Success ? PdfPrint.Status.Success : PdfPrint.Status.Failure;
                                    }

                                    // Only Success and Failure can reach here on this path.
                                    if (lJobLaunched != PdfPrint.Status.Success)
                                    {
                                        LatestPrintInformation = "Printing failed: " + StringFromPrintJobStatus(lJobLaunched);
                                        if (Debugger.DebuggingIsActive)
                                        {
                                            if (debugger != null) debugger.Information(LatestPrintInformation);
                                        }
                                        vRetVal = false;
                                    }
                                    else
                                    {
                                        LatestPrintInformation = "Printing success!";
                                        if (Debugger.DebuggingIsActive)
                                        {
                                            if (debugger != null) debugger.Information(LatestPrintInformation);
                                        }
                                        vRetVal = true;
                                    }
                                }

                            }
                        }
                        else if (PrintingConfiguration.PrinterType == ePrinterType.universalPrint)
                        {

                            // The Universal Print path runs the same PDF and file checks as the
                            // Printix branch, with a different client and job description.
                            var localPdf = ((localAny.Trim(".".ToCharArray()).ToLower()) == "pdf");

                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                LatestPrintInformation = localPdf ? "File is PDF file." : "File is not a PDF file: " + localAny;
                                debugger.Information(LatestPrintInformation);

                            }
                            if (localPdf == true)
                            {
                                LatestPrintInformation = "File is PDF file host, loading printing job.";
                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Information(LatestPrintInformation);
                                }

                                //
                                // Validate configuration vs incomming prining configuration
                                //

                                if (!String.IsNullOrEmpty(inFilePath) == false)
                                {
                                    if (inFilePath == null)
                                        LatestPrintInformation = "Directly provided pdf file name is NULL";
                                    else
                                        LatestPrintInformation = "Directly provided pdf file name is empty";

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information(LatestPrintInformation);
                                    }
                                    vRetVal = false;
                                }
                                else
                                {
                                    vRetVal = true;

                                }

                                if (!System.IO.File.Exists(inFilePath))
                                {
                                    LatestPrintInformation = "Directly provided pdf file was not found: " + inFilePath;
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information(LatestPrintInformation);
                                    }
                                    vRetVal = false;
                                }
                                else
                                {
                                    vRetVal = true;
                                }
                                if (true == vRetVal)
                                {

                                    LatestPrintInformation = "Loading pdf file on to host: " + inFilePath;
                                    // ToUniversalPrinter builds the client. As with Printix, its
                                    // ALVORIAConfig supplies the settings that are logged and
                                    // sent.
                                    ALVORIA.MSGraphAPI.UniversalPrint.ALVORIAUniversalPrinter lPrinter = PrintingConfiguration.ToUniversalPrinter();

                                    ALVORIAPrinterConfig load = lPrinter.ALVORIAConfig;
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information(LatestPrintInformation);
                                        debugger.Information("Impersonating: " + string.Format(@"Domain\User: \\{0}\{1}@{2}", Environment.UserDomainName, Environment.UserName, Environment.MachineName));
                                        debugger.Information("Printing to: " + load.PrinterName);
                                        debugger.Information("Copies: " + load.Copies);
                                        debugger.Information("Duplex: " + load.DuplexType);
                                        debugger.Information("Landscape: " + load.IsLandscape.ToString());
                                        debugger.Information("PaperSize: " + load.PaperSize);
                                        debugger.Information("InColor: " + load.PrintInColor.ToString());
                                    }


                                    // colorMode is "color" only when colour printing is set, and
                                    // null otherwise. mediaSize falls back to "na". No duplex
                                    // value is sent on this path, unlike Printix.
                                    var lPrintJobDetails = new ALVORIA.MSGraphAPI.UniversalPrint.JSONEmptyJob()
                                    {
                                        colorMode = load.PrintInColor ? "color" : null,
                                        copies = load.Copies,
                                        mediaSize = load.PaperSize?.PaperName ?? "na",
                                        orientation = load.IsLandscape ? ALVORIA.MSGraphAPI.UniversalPrint.OrientationType.Landscape : ALVORIA.MSGraphAPI.UniversalPrint.OrientationType.Portrait
                                    };

                                    // The job counts as launched only when the returned status
                                    // reports JobState processing. Every other state maps to
                                    // Failure and to the message "Printing failed: Print failure".
                                    var lJobLaunched = PdfPrint.Status.Success;

                                    var lJobFileStream = new MemoryStream(System.IO.File.ReadAllBytes(inFilePath));

                                    if (inRunAsync == true)
                                    {
                                        // The async form waits for the task, as on the other
                                        // paths, and applies the same processing test to the
                                        // status it returns.
                                        lJobLaunched = Task<MSGraphAPI.UniversalPrint.JSONPrintJobStatus>.Factory.StartNew(() =>
                                        lPrinter.Print(lJobFileStream, "PrintITMobile", lPrintJobDetails)).GetAwaiter().GetResult().JobState == ALVORIA.MSGraphAPI.UniversalPrint.JSONPrintJobStatus.eJobState.processing ? PdfPrint.Status.Success : PdfPrint.Status.Failure;
                                    }
                                    else
                                    {
                                        lJobLaunched = lPrinter.Print(lJobFileStream, "PrintITMobile", lPrintJobDetails).JobState == ALVORIA.MSGraphAPI.UniversalPrint.JSONPrintJobStatus.eJobState.processing ? PdfPrint.Status.Success : PdfPrint.Status.Failure;
                                    }

                                    if (lJobLaunched != PdfPrint.Status.Success)
                                    {
                                        LatestPrintInformation = "Printing failed: " + StringFromPrintJobStatus(lJobLaunched);
                                        if (Debugger.DebuggingIsActive)
                                        {
                                            if (debugger != null) debugger.Information(LatestPrintInformation);
                                        }
                                        vRetVal = false;
                                    }
                                    else
                                    {
                                        LatestPrintInformation = "Printing success!";
                                        if (Debugger.DebuggingIsActive)
                                        {
                                            if (debugger != null) debugger.Information(LatestPrintInformation);
                                        }
                                        vRetVal = true;
                                    }
                                }

                            }
                        }
                        else if (PrintingConfiguration.PrinterType == ePrinterType.printnode)
                        {

                            // The PrintNode path runs the same PDF and file checks. Unlike the
                            // Printix and Universal Print paths, it sends no job settings with the
                            // file.
                            var localPdf = ((localAny.Trim(".".ToCharArray()).ToLower()) == "pdf");

                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                LatestPrintInformation = localPdf ? "File is PDF file." : "File is not a PDF file: " + localAny;
                                debugger.Information(LatestPrintInformation);

                            }
                            if (localPdf == true)
                            {
                                LatestPrintInformation = "File is PDF file host, loading printing job.";
                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Information(LatestPrintInformation);
                                }

                                //
                                // Validate configuration vs incomming prining configuration
                                //

                                if (!String.IsNullOrEmpty(inFilePath) == false)
                                {
                                    if (inFilePath == null)
                                        LatestPrintInformation = "Directly provided pdf file name is NULL";
                                    else
                                        LatestPrintInformation = "Directly provided pdf file name is empty";

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information(LatestPrintInformation);
                                    }
                                    vRetVal = false;
                                }
                                else
                                {
                                    vRetVal = true;

                                }

                                if (!System.IO.File.Exists(inFilePath))
                                {
                                    LatestPrintInformation = "Directly provided pdf file was not found: " + inFilePath;
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information(LatestPrintInformation);
                                    }
                                    vRetVal = false;
                                }
                                else
                                {
                                    vRetVal = true;
                                }
                                if (true == vRetVal)
                                {
                                    LatestPrintInformation = "Loading pdf file on to host: " + inFilePath;
                                    // The configuration's printer is used as a
                                    // PrintNode.PrintNodePrinter. No printer settings are logged
                                    // on this path, only the loading message.
                                    var printer = PrintingConfiguration.ToPrintNodePrinter();
                                    PrintNode.PrintNodePrinter lPrinter = printer;


                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information(LatestPrintInformation);
                                    }
                                    var lJobLaunched = PdfPrint.Status.Success;

                                    var lJobFileStream = new MemoryStream(System.IO.File.ReadAllBytes(inFilePath));

                                    if (inRunAsync == true)
                                    {
                                        // As in the other paths, the method waits for the task, and
                                        // a false result is mapped to Aborted as in the sync case.
                                        lJobLaunched = Task<bool>.Factory.StartNew(() =>
                                        lPrinter.Print(lJobFileStream, null, "PrintITMobile")).GetAwaiter().GetResult() ? PdfPrint.Status.Success : PdfPrint.Status.Aborted;
                                    }
                                    else
                                    {
                                        // Print reports a bool, and false maps to Aborted, so the
                                        // failure message reads "Printing failed: Print job
                                        // aborted". The async form above passes the same
                                        // arguments, including the null.
                                        if (!lPrinter.Print(lJobFileStream, null, "PrintITMobile"))
                                        {
                                            lJobLaunched = PdfPrint.Status.Aborted;
                                        }
                                        else
                                        {
                                            lJobLaunched = PdfPrint.Status.Success;
                                        }
                                    }

                                    if (lJobLaunched != PdfPrint.Status.Success)
                                    {
                                        LatestPrintInformation = "Printing failed: " + StringFromPrintJobStatus(lJobLaunched);
                                        if (Debugger.DebuggingIsActive)
                                        {
                                            if (debugger != null) debugger.Information(LatestPrintInformation);
                                        }
                                        vRetVal = false;
                                    }
                                    else
                                    {
                                        LatestPrintInformation = "Printing success!";
                                        if (Debugger.DebuggingIsActive)
                                        {
                                            if (debugger != null) debugger.Information(LatestPrintInformation);
                                        }
                                        vRetVal = true;
                                    }
                                }

                            }
                        }

                        else if (PrintingConfiguration.PrinterType == ePrinterType.cloudPrint)
                        {
                            // Google Cloud Print is the only path that accepts extensions other
                            // than PDF. It takes any parsed member that the lookup maps to a MIME
                            // type.
                            LatestPrintInformation = "Configuration is Cloud Print: ";
                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                debugger.Information(LatestPrintInformation);
                            }

                            //
                            // Configuration type limits the allowed file extensions
                            //
                            string localMimeType = GetMimeTypeStringByFileExtension(localAny.Trim(".".ToCharArray()));
                            // The lookup returns an empty string for an enum member it does not
                            // map, and only a non-empty result is sent. For "jpg", for example,
                            // ContentType becomes "image/jpeg" before the upload.
                            if (localMimeType != string.Empty)
                            {
                                // ContentType must be set before the overload runs, because the
                                // overload reads it when calling the cloud print service.
                                ContentType = localMimeType;
                                LatestPrintInformation = "Print file name: " + inFilePath + ", mime type: " + ContentType;
                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Information(LatestPrintInformation);
                                }
                                // The whole file is read into a byte array. The file name without
                                // its folder becomes inTitle for the ticket, and the overload's
                                // result is returned as this call's result.
                                vRetVal = Print(File.ReadAllBytes(inFilePath), Fine, Path.GetFileName(inFilePath));
                            }
                            else
                            {
                                LatestPrintInformation = "CloudPrint does not support this mime type: " + localAny;
                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    debugger.Information(LatestPrintInformation);
                                    debugger.Information("ERROR: Printer supports PDF only");
                                }
                                vRetVal = false;
                            }
                        }
                    }
                    else
                    {
                        // An extension that fails the enum parse ends the call with false and this
                        // message, and no printer object is built.
                        LatestPrintInformation = "Ignoring print proper print document type: " + localAny;
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information(LatestPrintInformation);
                        }
                    }
                }
                else
                {
                    // File.Exists returns false for a null, empty, missing or inaccessible path,
                    // so each of these ends here with false and without an exception.
                    LatestPrintInformation = "Ignoring print missing document.";
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information(LatestPrintInformation);
                    }
                }

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    // Only the final success flag is recorded as the session's closing text.
                    vDebuggingErrorText = "Printing result: " + vRetVal.ToString();
                }
                return vRetVal;
            }
            catch (Exception vException)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {

                    // The whole inner-exception chain is logged, one InnerError call per level,
                    // and the outermost exception is kept as the debugger's LastException.
                    debugger.Error(vException);
                    // output inner exception
                    Exception inner = vException.InnerException;
                    while (inner != null)
                    {
                        debugger.InnerError(inner);
                        inner = inner.InnerException;
                    }

                    debugger.LastException = vException;

                }

                // With ThrowOnException set, the exception propagates to the caller after logging,
                // and the finally block still closes the debugger session. Otherwise the call
                // returns false.
                if (Debugger.ThrowOnException)
                {
                    throw vException;
                }

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    vDebuggingErrorText = "EXCEPTION raised";
                }
                return false;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging(vDebuggingErrorText);
                }
            }
        }

        /// <summary>
        /// A getter for a latest printing message.
        /// </summary>
        public String LatestPrintInformation
        {
            // Each Print call overwrites this step by step rather than clearing it first. On the
            // cloud path it ends holding the raw response text from the service.
            get { return mLatestPrintingInformation; }
            set { mLatestPrintingInformation = value; }
        }


        /// <summary>
        /// Maps an extension, with or without surrounding dots, to a MIME type string: "jpg" or
        /// ".JPG" both give "image/jpeg". It returns an empty string for text that is not a
        /// ValidPrintingMimeType member or is a member the switch does not map. It returns null
        /// when an exception is caught with ThrowOnException off.
        /// </summary>
        [PerfectCoding.MethodName("GetMimeTypeStringByFileExtension")]
        private string GetMimeTypeStringByFileExtension(string inFileExtension)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging(MethodBase.GetCurrentMethod().Name);

            }
            string vDebuggingErrorText = string.Empty;
            string lReturnMimeType;
            lReturnMimeType = string.Empty;
            try
            {
                ValidPrintingMimeType Fine;
                // Trim removes dots from both ends, so text the caller has already trimmed passes
                // through unchanged.
                if (Enum.TryParse<ValidPrintingMimeType>(inFileExtension.Trim(".".ToCharArray()),
                    ignoreCase: true, result: out Fine))
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("File extension is valid: " + inFileExtension.Trim(".".ToCharArray()));
                    }
                    // The loop finds the enum name equal to the parsed value, ignoring case, and
                    // parses that name again. The switch then runs on the same member the first
                    // parse produced.
                    string[] lNames = Enum.GetNames(typeof(ValidPrintingMimeType));

                    for (int lIter = 0; lIter < lNames.Length; lIter++)
                    {
                        var lName = lNames[lIter];

                        if (Fine.ToString().ToLower() == lName.ToLower())
                        {
                            ValidPrintingMimeType GetFineMimeType;
                            Enum.TryParse(lName.ToLower(), out GetFineMimeType);

                            // Seven members have MIME strings. For example, docx gives the Office
                            // Open XML word-processing type and pdf gives "application/pdf". Any
                            // other member reaches default and yields an empty string.
                            switch (GetFineMimeType)
                            {
                                case ValidPrintingMimeType.doc:
                                    lReturnMimeType = "application/msword";
                                    break;
                                case ValidPrintingMimeType.docx:
                                    lReturnMimeType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                                    break;
                                case ValidPrintingMimeType.pdf:
                                    lReturnMimeType = "application/pdf";
                                    break;
                                case ValidPrintingMimeType.html:
                                    lReturnMimeType = "text/html";
                                    break;
                                case ValidPrintingMimeType.jpg:
                                    lReturnMimeType = "image/jpeg";
                                    break;
                                case ValidPrintingMimeType.bmp:
                                    lReturnMimeType = "image/bmp";
                                    break;
                                case ValidPrintingMimeType.png:
                                    lReturnMimeType = "image/png";
                                    break;
                                default:
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information("File extension is not valid for printing: " + inFileExtension.Trim(".".ToCharArray()));
                                    }
                                    lReturnMimeType = string.Empty;
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("File extension is not valid for printing: " + inFileExtension.Trim(".".ToCharArray()));
                    }
                    lReturnMimeType = string.Empty;
                }
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    if (lReturnMimeType != null)
                    {
                        vDebuggingErrorText = "Printing result: " + lReturnMimeType.ToString();
                    }
                    else
                    {
                        vDebuggingErrorText = "No printing supported";

                    }
                }
                return lReturnMimeType;
            }
            catch (Exception vException)
            {
                // Uses the same logging and rethrow rule as the public Print. When the exception
                // is not rethrown, the result is null rather than an empty string.
                if (Debugger.DebuggingIsActive && debugger != null)
                {

                    debugger.Error(vException);
                    // output inner exception
                    Exception inner = vException.InnerException;
                    while (inner != null)
                    {
                        debugger.InnerError(inner);
                        inner = inner.InnerException;
                    }

                    debugger.LastException = vException;

                }

                if (Debugger.ThrowOnException)
                {
                    throw vException;
                }

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    if (lReturnMimeType != null)
                    {
                        vDebuggingErrorText = "EXCEPTION raised";
                    }
                    else
                    {
                        vDebuggingErrorText = "Exception detecting file extensions";

                    }
                }
                return null;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging(vDebuggingErrorText);
                }
            }
        }


        /// <summary>
        /// Turns a PdfPrint.Status into text for the "Printing failed:" message, and any value not
        /// listed becomes "Exception". The Printix and Universal Print paths pass only Failure
        /// here, and PrintNode only Aborted.
        /// </summary>
        private string StringFromPrintJobStatus(PdfPrint.Status Jobstate)
        {
            switch (Jobstate)
            {
                case PdfPrint.Status.BadConfiguration:
                    return "BadConfiguration";
                case PdfPrint.Status.BadExtension:
                    return "BadExtension";
                case PdfPrint.Status.BadPageRange:
                    return "BadPageRange";
                case PdfPrint.Status.BadPaperSize:
                    return "BadPaperSize";
                case PdfPrint.Status.BadPrinterName:
                    return "BadPrinterName";
                case PdfPrint.Status.BadResolution:
                    return "BadResolution";
                case PdfPrint.Status.Bind:
                    return "Bind error";
                case PdfPrint.Status.Failure:
                    return "Print failure";
                case PdfPrint.Status.Fatal:
                    return "Fatal error (does not apply)";
                case PdfPrint.Status.Open:
                    return "Error opening source PDF document";
                case PdfPrint.Status.Success:
                    return "Success";
                case PdfPrint.Status.Aborted:
                    return "Print job aborted";
                case PdfPrint.Status.Close:
                    return "Error closing source PDF document";
                case PdfPrint.Status.Config:
                    return "Configuration error";
                default:
                    return "Exception";
            }
        }
        #region CloudPrint
        /// <summary>
        /// Set by the public Print's cloud branch and read by the byte-array overload. No other
        /// member sets it.
        /// </summary>
        private string ContentType
        {
            set { mContentType = value; }
            get { return mContentType; }
        }

        /// <summary>
        /// Sends file bytes to Google Cloud Print through GoogleCloudPrintManager when the
        /// configuration type is cloudPrint, and returns whether the response looks successful. The
        /// printer is addressed as "/printers/" followed by the configured printer's Id, so an Id
        /// "abc" gives "/printers/abc". Every other configuration type returns false.
        /// </summary>
        [PerfectCoding.MethodName("Print")]
        bool Print(byte[] cpdFile, ValidPrintingMimeType inMimeType, string inTitle)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging(MethodBase.GetCurrentMethod().Name);

            }
            string vDebuggingErrorText = string.Empty;
            bool vRetVal = false;
            try
            {
                //
                // printer might not exist
                //
                if (PrintingConfiguration == null)
                {
                    return false;
                }
                //
                // Test proper printer setup
                //
                if (PrintingConfiguration.PrinterType == ePrinterType.cloudPrint)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Configuration is Cloud Print: " + PrintingConfiguration.GetCloudPrintUser());
                    }

                    //
                    // Populate parameters for CloudPrint
                    //
                    var ticket = new Dictionary<string, object>();

                    // The request is a dictionary with four entries. It holds the raw bytes as
                    // content, the configuration's Description as title rather than the file name,
                    // a ticket built from Copies and the file name, and a fixed tag value.
                    ticket.Add("content", cpdFile);
                    ticket.Add("title", PrintingConfiguration.Description);
                    // The Copies property is passed as the job's copy count; it is -1 unless the
                    // caller set one.
                    ticket.Add("ticket", PrintingConfiguration.ToTicket(Copies, inTitle));
                    ticket.Add("tag", "-tag:^all");
                    if (Debugger.DebuggingIsActive)
                    {
                        if (debugger != null)
                        {
                            debugger.Information("Print file contents: " + cpdFile.Length);
                            debugger.Information("Print job title: " + ticket["title"]);
                            // The value logged as "contenttype" is the ticket entry, not the
                            // ContentType property.
                            debugger.Information("Print job contenttype: " + ticket["ticket"]);
                        }
                    }
                    //
                    // Call for printing, printer needs to be identified by ID
                    //                    
                    var resultData = GoogleCloudPrintManager.Instance.Print(PrintingConfiguration.GetCloudPrintUser(),
                                        "/printers/" + PrintingConfiguration.Printer.Id,
                                        ticket, ContentType);


                    //
                    // Document put in the Queue
                    //
                    LatestPrintInformation = resultData;

                    // Success is detected by text matching on the raw response: the job counts as
                    // failed if the response contains "\"success\": false" exactly, or if it is
                    // empty or null, as after a failed request. A response with different spacing,
                    // such as "success":false, counts as success.
                    vRetVal = !string.IsNullOrEmpty(LatestPrintInformation) && !LatestPrintInformation.Contains("\"success\": false");

                    // The raw response is logged in both outcomes, so the debugger shows what the
                    // success test was applied to.
                    if (vRetVal == false)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("CloudPrint return data: " + LatestPrintInformation);
                        }
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("CloudPrint success detected: " + LatestPrintInformation);
                        }
                    }
                }
                else if (PrintingConfiguration.PrinterType == ePrinterType.localPDF)
                {
                    // The local PDF type is printed by the public Print itself. Reaching here only
                    // logs a message, and vRetVal stays false.
                    LatestPrintInformation = "Configuration is Local Printer, Type is PDF";
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information(LatestPrintInformation);
                    }
                }

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    vDebuggingErrorText = "Printing result: " + vRetVal.ToString();
                }
                return vRetVal;
            }
            catch (Exception vException)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {

                    debugger.Error(vException);
                    // output inner exception
                    Exception inner = vException.InnerException;
                    while (inner != null)
                    {
                        debugger.InnerError(inner);
                        inner = inner.InnerException;
                    }

                    debugger.LastException = vException;

                }

                if (Debugger.ThrowOnException)
                {
                    throw vException;
                }

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    // The closing text reads "EXCEPTION raisedFalse", because false.ToString()
                    // gives "False" and no space is added.
                    vDebuggingErrorText = "EXCEPTION raised" + false.ToString();
                }
                return false;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging(vDebuggingErrorText);
                }
            }
        }
        #endregion
    }
}
