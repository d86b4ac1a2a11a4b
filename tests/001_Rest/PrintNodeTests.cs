namespace Suite.Tests.Rest
{
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using PrintNode;
    using PrintNode.JSON;
    using Xunit;

    public class PrintNodeTests
    {
        private sealed class Reply : HttpMessageHandler
        {
            public HttpStatusCode Status;
            public string Body;
            public HttpRequestMessage Request;
            public string Content = "1";

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Request = request;
                Body = request.Content == null ? null : await request.Content.ReadAsStringAsync();
                return new HttpResponseMessage(Status) { Content = new StringContent(Content) };
            }
        }

        private static bool PrintThrough(Reply reply)
        {
            var saved = PrintNodeService._httpClient;
            PrintNodeService._httpClient = new HttpClient(reply);
            try
            {
                var printer = new PrintNodePrinter(new JSONPrintNodePrinter { Id = 42, Name = "Office" }, new PrintNodeService("key"));
                return printer.Print(new MemoryStream(new byte[] { 0x25, 0x50, 0x44, 0x46 }));
            }
            finally
            {
                PrintNodeService._httpClient = saved;
            }
        }

        [Fact]
        public void Print_PostsThePdfAsBase64JobForThePrinter_AndCountsCreatedAsSuccess()
        {
            var reply = new Reply { Status = HttpStatusCode.Created };

            Assert.True(PrintThrough(reply));
            Assert.Equal(HttpMethod.Post, reply.Request.Method);
            Assert.Contains("\"printerId\":42", reply.Body);
            Assert.Contains("\"contentType\":\"pdf_base64\"", reply.Body);
            Assert.Contains("\"content\":\"JVBERg==\"", reply.Body);
        }

        [Fact]
        public void Print_AnOkReplyThatIsNotCreatedCountsAsFailure()
        {
            Assert.False(PrintThrough(new Reply { Status = HttpStatusCode.OK }));
        }

        [Fact]
        public void Printers_APrinterWhoseReplyHasNoCapabilitiesGetsAnEmptyCapabilityList()
        {
            var saved = PrintNodeService._httpClient;
            PrintNodeService._httpClient = new HttpClient(new Reply { Status = HttpStatusCode.OK, Content = "[{\"id\":7,\"name\":\"Label\",\"capabilities\":null}]" });
            try
            {
                var printer = new PrintNodeService("key").Printers[0];
                Assert.Equal("Label", printer.DisplayName);
                Assert.Empty(printer.Capabilities);
            }
            finally
            {
                PrintNodeService._httpClient = saved;
            }
        }

        [Fact]
        public void PrintIxPrinterList_ReadsThePrinterCapabilitySection()
        {
            var list = (PrintIx.JSON.JSONPrintIxPrinterCollection)("{\"printers\":[{\"id\":\"p1\",\"name\":\"Office\",\"capabilities\":{\"printer\":{" +
                "\"media_size\":{\"option\":[{\"name\":\"ISO_A4\",\"widthMicrons\":210000,\"heightMicrons\":297000}]},\"copies\":{\"max\":99}}}}]}");

            var printer = Assert.IsType<PrintIx.JSON.Printer2>(list.Printers[0].Capabilities.Printer);
            Assert.Equal("ISO_A4", printer.MediaSize.Option[0].Name);
            Assert.Equal(99, printer.Copies.Max);
        }
    }
}
