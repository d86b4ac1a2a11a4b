namespace Suite.Tests.Blob
{
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using ALVORIA.BlobManagement;
    using Xunit;

    public class BlobConnectionTests
    {
        [Fact]
        public void SasUri_NamesAccountAndContainer_AndItsTokenJoinsEveryRequestAddress()
        {
            var blobs = new ABSRestManager(new Uri("https://contoso.blob.core.windows.net/documents?sv=2020&sig=abc"));

            Assert.Equal("contoso", blobs.ABSAccountName);
            Assert.Equal("documents", blobs.ABSDefaultContainer);
            Assert.Equal("https://contoso.blob.core.windows.net/documents/a.pdf?sv=2020&sig=abc", blobs.ApiEndPoint("/documents/a.pdf"));
            Assert.Equal("https://contoso.blob.core.windows.net/documents?restype=container&comp=list&sv=2020&sig=abc",
                blobs.ApiEndPoint("/documents?restype=container&comp=list"));
        }

        [Fact]
        public void AccountKeyConnection_SignsEachRequest_AndKeepsTheKeyOutOfItsAddress()
        {
            string key = Convert.ToBase64String(Encoding.ASCII.GetBytes("contoso-account-key"));

            var request = new AzureBlobConnectionREST("contoso", key, "documents").CreateRestRequest("GET", "/documents/a.pdf");

            Assert.Equal("https://contoso.blob.core.windows.net/documents/a.pdf", request.RequestUri.OriginalString);
            string stringToSign = "GET\n\n\n\n\n\n\n\n\n\n\n\nx-ms-date:" + request.Headers["x-ms-date"] + "\nx-ms-version:2017-11-09\n/contoso/documents/a.pdf";
            using (var hmac = new HMACSHA256(Convert.FromBase64String(key)))
                Assert.Equal("SharedKey contoso:" + Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign))), request.Headers["Authorization"]);
        }
    }
}
