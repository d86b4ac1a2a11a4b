namespace Suite.Tests.Blob
{
    using System;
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
    }
}
