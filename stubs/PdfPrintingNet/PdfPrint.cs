// Stand-in for PdfPrintingNet.PdfPrint (the PDF printing library is not served on NuGet).
// A printer is a device this machine lacks: Print hands the file to a plain spool folder,
// <spool>/<PrinterName>/<file name>, where <spool> is the PDFPRINTINGNET_SPOOL environment
// variable or <temp>/PdfPrintingNet.
using System;
using System.Drawing.Printing;
using System.IO;

namespace PdfPrintingNet
{
    public class PdfPrint
    {
        public enum Status { Success, Failure, Fatal, Aborted, BadConfiguration, BadExtension, BadPageRange, BadPaperSize, BadPrinterName, BadResolution, Bind, Open, Close, Config }
        public enum RangeTypes { AllPages, Selection, SomePages, CurrentPage }
        public enum ScaleTypes { None, ScaleToFit, Shrink }

        public PdfPrint(string inLicenseKey, string inPassCode) { }

        public string PrinterName { get; set; }
        public bool Collate { get; set; }
        public short Copies { get; set; } = 1;
        public Duplex DuplexType { get; set; } = Duplex.Default;
        public bool IsLandscape { get; set; }
        public string Pages { get; set; }
        public PaperSize PaperSize { get; set; }
        public PaperSource PaperSource { get; set; }
        public PrinterResolution PrinterResolution { get; set; }
        public bool PrintInColor { get; set; }
        public RangeTypes RangeType { get; set; } = RangeTypes.AllPages;
        public ScaleTypes Scale { get; set; } = ScaleTypes.ScaleToFit;

        public Status Print(string inFileName)
        {
            if (string.IsNullOrEmpty(PrinterName) || PrinterName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return Status.BadPrinterName;
            if (!string.Equals(Path.GetExtension(inFileName), ".pdf", StringComparison.OrdinalIgnoreCase))
                return Status.BadExtension;
            if (!File.Exists(inFileName))
                return Status.Open;
            var spool = Environment.GetEnvironmentVariable("PDFPRINTINGNET_SPOOL");
            if (string.IsNullOrEmpty(spool))
                spool = Path.Combine(Path.GetTempPath(), "PdfPrintingNet");
            var queue = Directory.CreateDirectory(Path.Combine(spool, PrinterName)).FullName;
            File.Copy(inFileName, Path.Combine(queue, Path.GetFileName(inFileName)), true);
            return Status.Success;
        }
    }
}
