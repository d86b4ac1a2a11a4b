namespace Suite.Tests.SharePoint
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using SharepointSwitch = NORVIRA.SharepointSwitch;
    using SpServer = global::SharePointServer.SharePointServer;
    using Xunit;

    /// <summary>
    /// Through 001's SharepointSwitch (HookToNORVIRA, REST path) against the SharePoint
    /// stand-in on a free loopback port, backed by a temporary folder with one library.
    /// </summary>
    public sealed class SharepointSwitchTests : SharePointSite
    {
        [Fact]
        public void Documents_ThroughTheSwitch_CreateUploadListDownloadTagCheckInDeleteAndRefuseAName()
        {
            SharepointSwitch sp = SharepointSwitch.HookToNORVIRA(null, null, null, library, null, false, "CORP\\alice", "secret", null,
                inServerNameWithSites: null, inRelativeUrl: null, inFilename: null, UseSPRestAPI: true);
            Assert.Null(sp.CSOM);
            Assert.Equal(server.SiteUrl.ToString(), sp.GetRESTContextUri());

            string actual;
            Assert.True(sp.VerifySharepointFolderExists(library + "/Case 1", true, out actual));
            byte[] second = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
            string one = sp.UploadFileToSharepointFullUrl(new MemoryStream(Encoding.UTF8.GetBytes("first document")), library + "/Case 1/one.txt", inEnableForceCheckin: true);
            string two = sp.UploadFileToSharepointFullUrl(new MemoryStream(second), library + "/Case 1/Scans/two.bin");

            Assert.Equal(new[] { "/sites/dev/Shared Documents/Case 1/Scans" }, sp.EnumerateSubFolder(library + "/Case 1"));
            Assert.Equal(second, sp.DownloadFromFullUrl(two).ToArray());
            sp.SaveAttributes(one, new Dictionary<string, object> { { "Title", "Contract" } }, null);
            string file = "web/GetFileByServerRelativeUrl('/sites/dev/Shared%20Documents/Case%201/one.txt')";
            Assert.Contains("\"Title\":\"Contract\"", Get(file + "/ListItemAllFields"));
            Assert.Contains("\"CheckOutType\":2", Get(file));

            Assert.True(sp.DeleteFileFromSharePoint(one));
            Assert.False(File.Exists(Path.Combine(folder, "Shared Documents", "Case 1", "one.txt")));
            var refused = Assert.Throws<ArgumentException>(() => sp.UploadFileToSharepointFullUrl(new MemoryStream(new byte[1]), library + "/_vti_bin/a.txt"));
            Assert.Equal("Folder \"_vti_bin\" Name is reserved.", refused.Message);
        }
    }
}
