namespace Suite.Tests.Printing
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Principal;
    using System.Threading.Tasks;
    using ALVORIA.CrmDataProvider.Printing;
    using Xunit;

    public class PrintJobTests
    {
        private const string LocalOffice =
            "<PrinterCapabilities><ALVORIAPrinterType><![CDATA[localPDF]]></ALVORIAPrinterType>" +
            "<ALVORIAPrinterId><![CDATA[office-1]]></ALVORIAPrinterId><ALVORIAPrinterName><![CDATA[Office]]></ALVORIAPrinterName>" +
            "<ConfigurationName><![CDATA[Invoices]]></ConfigurationName><Description><![CDATA[Invoices]]></Description>" +
            "<TicketCapabilities /></PrinterCapabilities>";

        private static string PrintFile(string extension, out string spool, out bool printed, string configuration = LocalOffice, bool runAsync = false)
        {
            string folder = Path.Combine(Path.GetTempPath(), "suite-print-" + Guid.NewGuid().ToString("N"));
            spool = Path.Combine(folder, "spool");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "invoice" + extension);
            File.WriteAllBytes(file, new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2d });
            Environment.SetEnvironmentVariable("PDFPRINTINGNET_SPOOL", spool);
            try
            {
                printed = new PrinterConfiguration(configuration).CreatePrintJob().Print(file, runAsync);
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

        [Fact]
        public void Print_RunAsync_ReportsAPrintThePrinterRefuses()
        {
            string spool;
            bool printed;
            PrintFile(".pdf", out spool, out printed, LocalOffice.Replace("[Office]", "[Off/ice]"), true);

            Assert.False(printed);
        }

        [Fact]
        public void CloudPrintMimeType_HtmlFile_IsTextHtml()
        {
            var job = new PrinterConfiguration(LocalOffice).CreatePrintJob();

            Assert.Equal("text/html", Private.Call(job, "GetMimeTypeStringByFileExtension", "html"));
        }

        [Fact]
        public void ServerExecPost_PostsTheFormBodyToTheGivenAddress()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(address);
                listener.Start();
                Task<string> received = listener.GetContextAsync().ContinueWith(t =>
                {
                    string request = t.Result.Request.HttpMethod + " " + t.Result.Request.Url.AbsolutePath + " " + new StreamReader(t.Result.Request.InputStream).ReadToEnd();
                    using (var writer = new StreamWriter(t.Result.Response.OutputStream))
                        writer.Write("{}");
                    return request;
                });

                Assert.Equal("{}", Private.Call(GoogleCloudPrintManager.Instance, "ServerExecPost", "token", address + "submit", "job"));
                Assert.Equal("POST /submit post=job", received.Result);
            }
        }

        [Fact]
        public void ImpersonateAndRevertUser_WithoutCredentials_KeepsTheEarlierImpersonation()
        {
            var manager = new PDFPrintManager();
            var impersonations = Private.Field<Stack<WindowsImpersonationContext>>(manager, "impersonatedusers");
            impersonations.Push(WindowsIdentity.GetCurrent().Impersonate());
            try
            {
                Assert.False(manager.ImpersonateAndRevertUser(null, null));
                Assert.Single(impersonations);
            }
            finally
            {
                manager.RevertUser();
            }
        }

        [Fact]
        public void CheckCredentialsEqualLoggedOnUser_RecognisesTheLoggedOnUserGivenAsDomainBackslashUser()
        {
            Assert.True(PDFPrintManager.CheckCredentialsEqualLoggedOnUser(Environment.UserDomainName + "\\" + Environment.UserName));
        }
    }
}
