namespace Suite.Tests.Printing
{
    using System;
    using System.IO;
    using ALVORIA.CrmDataProvider.Printing;
    using Xunit;

    public class PrintJobTests
    {
        private const string LocalOffice =
            "<PrinterCapabilities><ALVORIAPrinterType><![CDATA[localPDF]]></ALVORIAPrinterType>" +
            "<ALVORIAPrinterId><![CDATA[office-1]]></ALVORIAPrinterId><ALVORIAPrinterName><![CDATA[Office]]></ALVORIAPrinterName>" +
            "<ConfigurationName><![CDATA[Invoices]]></ConfigurationName><Description><![CDATA[Invoices]]></Description>" +
            "<TicketCapabilities /></PrinterCapabilities>";

        private static string PrintFile(string extension, out string spool, out bool printed)
        {
            string folder = Path.Combine(Path.GetTempPath(), "suite-print-" + Guid.NewGuid().ToString("N"));
            spool = Path.Combine(folder, "spool");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "invoice" + extension);
            File.WriteAllBytes(file, new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2d });
            Environment.SetEnvironmentVariable("PDFPRINTINGNET_SPOOL", spool);
            try
            {
                printed = new PrinterConfiguration(LocalOffice).CreatePrintJob().Print(file);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PDFPRINTINGNET_SPOOL", null);
            }
            return file;
        }

        [Fact]
        public void Print_LocalPdfConfiguration_SpoolsTheFileToTheNamedPrinter()
        {
            string spool;
            bool printed;
            string file = PrintFile(".pdf", out spool, out printed);

            Assert.True(printed);
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(spool, "Office", "invoice.pdf")));
        }

        [Fact]
        public void Print_LocalPdfConfiguration_RefusesAValidButNonPdfFile()
        {
            string spool;
            bool printed;
            PrintFile(".docx", out spool, out printed);

            Assert.False(printed);
            Assert.False(Directory.Exists(spool));
        }
    }
}
