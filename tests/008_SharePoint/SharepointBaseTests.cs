namespace Suite.Tests.SharePoint
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using SharepointRESTAPI;
    using SpServer = global::SharePointServer.SharePointServer;
    using Xunit;

    /// <summary>
    /// 008 against the SharePoint stand-in on a free loopback port, backed by a temporary folder
    /// holding one library, "Shared Documents".
    /// </summary>
    public sealed class SharepointBaseTests : SharePointSite
    {
        private SharepointBase Connect(string inPassword = "secret")
        {
            return SharepointBase.Connect(new Uri(library), "CORP\\alice", inPassword, false, null, null);
        }

        [Fact]
        public void Documents_CreateUploadListDownloadTagCheckInDelete()
        {
            SharepointBase sp = Connect();
            Assert.Equal(server.SiteUrl.ToString(), sp.ContextUri);
            Assert.IsType<SharepointOnPremise>(sp);

            Assert.Equal(library + "/Case 1", sp.VerifyPathExists(library + "/Case 1"));
            byte[] first = Encoding.UTF8.GetBytes("first document");
            byte[] second = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
            string one = sp.UploadFile(library + "/Case 1/one.txt", new MemoryStream(first), inAttributes: new Dictionary<string, object> { { "Title", "Contract" } }, inEnableForceCheckin: true);
            string two = sp.UploadFile(library + "/Case 1/Scans/two.bin", new MemoryStream(second));

            Assert.Equal(library + "/Case 1/one.txt", one);
            Assert.Equal(new[] { "/sites/dev/Shared Documents/Case 1/Scans" }, sp.EnumerateSubFolder(library + "/Case 1").Select(f => f.ServerRelativeUrl));
            MemoryStream downloaded = new MemoryStream();
            Assert.True(sp.DownloadFile(two, downloaded));
            Assert.Equal(second, downloaded.ToArray());

            string item = Get("web/GetFileByServerRelativeUrl('/sites/dev/Shared%20Documents/Case%201/one.txt')");
            Assert.Contains("\"CheckOutType\":2", item);
            Assert.Contains("\"UIVersionLabel\":\"1.0\"", item);
            Assert.Contains("\"Title\":\"Contract\"", Get("web/GetFileByServerRelativeUrl('/sites/dev/Shared%20Documents/Case%201/one.txt')/ListItemAllFields"));

            Assert.True(sp.DeleteFile(one));
            Assert.False(File.Exists(Path.Combine(folder, "Shared Documents", "Case 1", "one.txt")));
            Assert.True(File.Exists(Path.Combine(folder, "Shared Documents", "Case 1", "Scans", "two.bin")));
        }

        [Fact]
        public void Connect_WithAWrongPassword_FailsWithTheServersAnswer()
        {
            var error = Assert.Throws<InvalidOperationException>(() => Connect("wrong"));
            Assert.EndsWith("failed: Access denied.", error.Message);
        }

        [Fact]
        public void Names_ReservedFolderIsRefused_InvalidCharactersReplaced_LongNamesCut()
        {
            SharepointBase sp = Connect();

            var refused = Assert.Throws<ArgumentException>(() => sp.UploadFile(library + "/_vti_bin/a.txt", new MemoryStream(new byte[1])));
            Assert.Equal("Folder \"_vti_bin\" Name is reserved.", refused.Message);
            Assert.False(Directory.Exists(Path.Combine(folder, "Shared Documents", "_vti_bin")));

            Assert.Equal(library + "/a_b_c.txt", sp.UploadFile(library + "/a*b:c.txt", new MemoryStream(new byte[1])));
            // '#' and '?' are replaced too, not cut off as fragment or query.
            string memo = sp.UploadFile(library + "/Case 1/Memo #2?.txt", new MemoryStream(new byte[] { 7 }));
            Assert.Equal(library + "/Case 1/Memo _2_.txt", memo);
            MemoryStream downloaded = new MemoryStream();
            Assert.True(sp.DownloadFile(memo, downloaded));
            Assert.Equal(new byte[] { 7 }, downloaded.ToArray());

            sp.MaxFileNameLength = 12;
            Assert.Equal(library + "/abcdefghijkl.txt", sp.UploadFile(library + "/abcdefghijklmnopqrstuvwxyz.txt", new MemoryStream(new byte[1])));

            sp.MaxFileNameLength = 128;
            string deep = library + "/" + new string('d', 225) + "/" + new string('f', 50) + ".txt";
            Assert.StartsWith("Path \"/sites/dev/Shared Documents/ddd", Assert.Throws<ArgumentException>(() => sp.UploadFile(deep, new MemoryStream(new byte[1]))).Message);
        }

        [Fact]
        public void Upload_OfAnExistingFile_AsksTheHandler_ThenStampsOrFails()
        {
            SharepointBase sp = Connect();
            string url = library + "/report.txt";
            Assert.Equal(url, sp.UploadFile(url, new MemoryStream(new byte[] { 1 })));

            List<string> asked = new List<string>();
            sp.OnUploadFileExistsReturnExisting += name => { asked.Add(name); return asked.Count == 1; };
            Assert.Equal(url, sp.UploadFile(url, new MemoryStream(new byte[] { 2 })));
            Assert.Null(sp.UploadFile(url, new MemoryStream(new byte[] { 2 })));
            Assert.Contains("already exists", sp.LastError);
            string stamped = sp.UploadFile(url, new MemoryStream(new byte[] { 3 }), inIterateDublicatesByTimeStamp: true);

            Assert.Equal(new[] { "report.txt", "report.txt", "report.txt" }, asked);
            Assert.Matches(@"/report_\d{17}\.txt$", stamped);
            Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(Path.Combine(folder, "Shared Documents", "report.txt")));
        }

        [Fact]
        public void Attributes_AnUnknownColumnIsReportedInLastError()
        {
            SharepointBase sp = Connect();
            string url = sp.UploadFile(library + "/memo.txt", new MemoryStream(new byte[] { 1 }));

            Assert.False(sp.AddAttributes(url, "<attributes><attribute><key>Title</key><value>Memo</value></attribute><attribute><key>Owner</key><value>Bob</value></attribute></attributes>"));
            Assert.Contains("Field <Owner> (Bob) failed", sp.LastError);
            Assert.Contains("\"Title\":\"Memo\"", Get("web/GetFileByServerRelativeUrl('/sites/dev/Shared%20Documents/memo.txt')/ListItemAllFields"));
        }

        [Fact]
        public void Download_OfACheckedOutFile_ThrowsWhenAskedTo_AndMissingFilesFail()
        {
            SharepointBase sp = Connect();
            string url = sp.UploadFile(library + "/draft.txt", new MemoryStream(new byte[] { 5 }));

            Assert.Throws<IOException>(() => sp.DownloadFile(url, new MemoryStream(), true));
            Assert.False(sp.DownloadFile(library + "/none.txt", new MemoryStream()));
            Assert.Contains("File Not Found", sp.LastError);
            Assert.False(sp.DeleteFile(library + "/none.txt"));
        }

        [Fact]
        public void Upload_ForAUser_GivesThatUserContributeOnTheFileAlone()
        {
            SharepointBase sp = Connect();
            sp.UploadFile(library + "/bob.txt", new MemoryStream(new byte[] { 1 }), inAssignToUser: "CORP\\bob");

            Assert.Null(sp.LastError);
            Assert.Contains("\"HasUniqueRoleAssignments\":true", Get("web/GetFileByServerRelativeUrl('/sites/dev/Shared%20Documents/bob.txt')/ListItemAllFields"));
        }

        [Fact]
        public void Settings_SavedAndReloaded_KeepTheDomainSuffix()
        {
            SharepointOnPremise sp = (SharepointOnPremise)Connect();
            sp.SupressLogonDomainSuffix = false;

            SharepointOnPremise reloaded = new SharepointOnPremise((Dictionary<string, object>)sp.Save());

            Assert.Equal("i:0#.w|corp.example.com\\bob", reloaded.FormatLoginName("bob@corp.example.com"));
        }

        [Fact]
        public void Quota_IsReachedAtTheGivenShareOfTheSiteStorage()
        {
            SharepointBase sp = Connect();
            sp.UploadFile(library + "/big.bin", new MemoryStream(new byte[960]));
            server.Quota = 1000;

            Assert.Equal(new Tuple<bool, string, long>(true, "960 Bytes", 960), sp.EvaluateQuotaLimit(0.95));
            Assert.False(sp.EvaluateQuotaLimit(0.97).Item1);
        }

        private sealed class Trace : SharepointRESTAPI.Debugging.IDebugHandler
        {
            public readonly List<string> Lines = new List<string>();
            public bool OnDebuggingEnabled() => true;
            public Guid OnStartDebugging(string inMethodName) => Guid.NewGuid();
            public void OnInformation(Guid id, string inMethodName, string inMessage) { lock (Lines) { Lines.Add(inMethodName + ": " + inMessage); } }
            public void OnError(Guid id, string inMethodName, string inMessage, Exception ex) { }
            public void OnStopDebugging(Guid id, string inMethodName, string inMessage) { }
        }

        [Fact]
        public void Connect_WithAStoredServerToServerConnection_SendsItsTokenButDoesNotTraceIt()
        {
            server.BearerToken = "tok-4711";
            var stored = new Dictionary<string, string> { { "Result", "{\"AccessToken\":\"tok-4711\"}" }, { "Resource", "https://elsewhere.example/" } };
            MemoryStream serialized = new MemoryStream();
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(serialized, stored);
            Trace trace = new Trace();
            SharepointRESTAPI.Debugging.SPDebug.Register(trace, true);
            try
            {
                SharepointBase sp = SharepointBase.Connect(Convert.ToBase64String(serialized.ToArray()) + ";;" + library);

                Assert.IsType<SharepointOnline>(sp);
                Assert.Equal(server.SiteUrl.ToString(), sp.ContextUri);
                Assert.NotNull(sp.UploadFile(library + "/s2s.txt", new MemoryStream(new byte[] { 9 })));
            }
            finally
            {
                SharepointRESTAPI.Debugging.SPDebug.Register(null, true);
            }
            Assert.Contains(trace.Lines, l => l.StartsWith("GetWebRequest: \nSendWebRequest method: POST"));
            Assert.DoesNotContain(trace.Lines, l => l.Contains("tok-4711"));
        }

        private enum Template { DocumentLibrary = 101 }

        [Fact]
        public void Lists_AreFilteredOnTheServer_AndCreated()
        {
            SharepointBase sp = Connect();
            Assert.True(sp.CreateList("/sites/dev/Invoices", "bills", Template.DocumentLibrary));

            Assert.Equal(new[] { "Invoices", "Shared Documents" }, sp.Lists().Select(l => l.Title));
            var filter = new SharepointRESTAPI.Sharepoint.EndPoints.Requests.ListFilterItem(SharepointRESTAPI.Sharepoint.EndPoints.Requests.ListsEndpoint.eColumn.Title, "Shared Documents");
            var found = sp.Lists(new[] { filter }).Single();
            Assert.Equal("Shared Documents", found.SchemaName);
            Assert.Equal(server.SiteUrl.GetLeftPart(UriPartial.Authority) + "/sites/dev/Shared Documents", found.FriendlyListUri);

            // A number is sent as it is, not as an XML name ("_x0031_01").
            var byTemplate = new SharepointRESTAPI.Sharepoint.EndPoints.Requests.ListFilterItem(SharepointRESTAPI.Sharepoint.EndPoints.Requests.ListsEndpoint.eColumn.BaseTemplate, 101);
            Assert.Contains("$filter=BaseTemplate eq 101", new SharepointRESTAPI.Sharepoint.EndPoints.Requests.ListsEndpoint(sp).Query(new[] { byTemplate }, SharepointRESTAPI.Sharepoint.EndPoints.FilterItemBase.eFilterConcatinator.or));
        }
    }
}
