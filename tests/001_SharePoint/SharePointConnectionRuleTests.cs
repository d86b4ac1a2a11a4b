namespace Suite.Tests.SharePoint
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using NORVIRA;
    using Xunit;

    /// <summary>
    /// The URL and name rules of 001's SharePointConnection that every document location passes.
    /// </summary>
    public sealed class SharePointConnectionRuleTests
    {
        [Fact]
        public void Urls_DefaultPortsAreStripped_RedirectsTakeTheLongestSource()
        {
            Assert.Equal("https://sp.example/sites/a", SharePointConnection.StripDefaultPortsFromUrl("https://sp.example:443/sites/a"));
            Assert.Equal("http://sp.example/sites/a", SharePointConnection.StripDefaultPortsFromUrl("http://sp.example:80/sites/a"));
            Assert.Equal("https://sp.example:8443/sites/a", SharePointConnection.StripDefaultPortsFromUrl("https://sp.example:8443/sites/a"));

            string relative;
            Assert.True("http://sp.example/sites/a".StartsWithUrl("https://sp.example/sites/a", out relative));
            Assert.Equal("/", relative);
            Assert.True("https://sp.example/sites/a".StartsWithUrl("http://sp.example/sites/a", out relative));
            Assert.Equal("/", relative);

            SharePointConnection.EvaluateRedirects("https://redirect.example|https://b.example;;https://redirect.example/sites/x|https://c.example/y;broken");
            Assert.Equal("https://c.example/y/Docs/a.txt", SharePointConnection.ApplyRedirects("https://redirect.example/sites/x/Docs/a.txt"));
            Assert.Equal("https://b.example/sites/z", SharePointConnection.ApplyRedirects("HTTPS://redirect.example/sites/z"));
            Assert.Equal("https://other.example/sites/x", SharePointConnection.ApplyRedirects("https://other.example/sites/x"));
        }

        [Fact]
        public void Names_AreCutToTheMaximumKeepingTheTailAndExtension_AndRefusedWhenTheFolderLeavesNoRoom()
        {
            string folder = "https://sp.example/sites/dev/Docs/";
            string modified;

            Assert.True(SharePointConnection.SharepointLocationLengthValid(folder + new string('h', 50) + new string('t', 10) + ".docx", out modified, 10, 50, Guid.Empty, 10));
            Assert.Equal(folder + new string('h', 35) + new string('t', 10) + ".docx", modified);

            Assert.True(SharePointConnection.SharepointLocationLengthValid(folder + new string('n', 300) + ".pdf", out modified, 10, 500, Guid.Empty));
            Assert.Equal(260, modified.Length);
            Assert.EndsWith("nnn.pdf", modified);

            string deep = folder + new string('d', 240) + "/";
            Assert.False(SharePointConnection.SharepointLocationLengthValid(deep + "letter.pdf", out modified, 10, 128, Guid.Empty));
            Assert.Equal(deep + "letter.pdf", modified);
        }

        [Fact]
        public void SiteFromFullUrl_MovesUpALevel_WhenContextInfoReportsNoWebUrl()
        {
            string sites;
            using (Serve(c => "{\"d\":{\"GetContextWebInformation\":" + (c.Request.RawUrl == "/sites/dev/_api/contextinfo" ? "{\"WebFullUrl\":\"http://" + c.Request.Url.Authority + "/sites/dev\"}" : "{}") + "}}", out sites))
            {
                string site = sites + "/dev";

                // The constructor needs the client object model, which is not here; this call uses
                // nothing that the constructor sets up.
                var connection = (SharePointConnection)FormatterServices.GetUninitializedObject(typeof(SharePointConnection));
                Task<string> found = Task.Run(() => connection.GetSiteFromFullUrl(site + "/Docs/Case/a.txt", new NetworkCredential("alice", "secret"), null, Guid.Empty));
                Assert.True(found.Wait(TimeSpan.FromSeconds(20)), "the contextinfo call kept asking the same level");
                Assert.Equal(site, found.Result);
            }
        }

        [Fact]
        public void Download_OfAVersion_GivesNothing_WhenTheVersionLookupFails()
        {
            string sites;
            using (Serve(c => c.Request.RawUrl == "/sites/dev/Docs/a.txt" ? "current" : null, out sites))
            {
                var connection = (SharePointConnection)FormatterServices.GetUninitializedObject(typeof(SharePointConnection));
                connection._persitantInitParameters = new PersitantInitParameters();
                Assert.Null(connection.DownloadFromFullUrl(null, sites + "/dev/Docs/a.txt", false, "1.0"));
            }
        }

        [Fact]
        public void CheckIn_SendsTheRequestDigestAlone()
        {
            var connection = (SharePointConnection)FormatterServices.GetUninitializedObject(typeof(SharePointConnection));
            connection.SharePointUser = "alice";
            connection.SharePointPassword = "secret";
            Assert.True(CheckIn(connection, "alice"));
        }

        [Fact]
        public void CheckIn_WithTheAlternateLoginForm_SignsInAsUserAtDomain()
        {
            var connection = (SharePointConnection)FormatterServices.GetUninitializedObject(typeof(SharePointConnection));
            connection.SharePointUser = "CORP\\alice";
            connection.SharePointPassword = "secret";
            connection.useFQDNLogin = true;
            Assert.True(CheckIn(connection, "alice@CORP"));
        }

        [Fact]
        public void FileExists_FindsTheFileInItsFolder()
        {
            var connection = (SharePointConnection)FormatterServices.GetUninitializedObject(typeof(SharePointConnection));
            Assert.True(OnShellSite("alice", (c, call) => call == "/Files?$filter=Name eq 'a.txt'" ? "{\"d\":{\"results\":[{}]}}" : null,
                site => connection.FileExistsRESTShell(site + "/dev", "Docs", "/sites/dev/Docs", "a.txt", new NetworkCredential("alice", "secret"))));
        }

        [Fact]
        public void Folder_CreatedOnTheSite_IsThenFoundInItsLibrary()
        {
            var connection = (SharePointConnection)FormatterServices.GetUninitializedObject(typeof(SharePointConnection));
            var credentials = new NetworkCredential("alice", "secret");
            string created = null, query = "/_api/web/Lists/GetByTitle('Docs')/RootFolder/Folders?$select=ServerRelativeUrl&$filter=Name eq ";
            Assert.Equal(new[] { false, true, true }, OnShellSite("alice", (c, call) =>
            {
                if (call == "/_api/Web/Folders" && new System.IO.StreamReader(c.Request.InputStream).ReadToEnd().Contains("'ServerRelativeUrl': '/sites/dev/Docs/Case/'"))
                {
                    created = "Case";
                    return "{\"d\":{\"ServerRelativeUrl\":\"/sites/dev/Docs/Case\"}}";
                }
                return call.StartsWith(query) ? "{\"d\":{\"results\":[" + (call == query + "'" + created + "'" ? "{}" : "") + "]}}" : null;
            }, site => new[]
            {
                connection.FolderExistsRESTShell(site + "/dev", "Docs", "Case", credentials),
                connection.CreateFolderRESTShell(site + "/dev", "Docs", "/sites/dev/Docs/Case", credentials),
                connection.FolderExistsRESTShell(site + "/dev", "Docs", "Case", credentials),
            }));
        }

        [Fact]
        public void CheckedOut_IsNotReportedForAFileOfCheckOutTypeNone()
        {
            string site;
            using (Serve(c => "{\"d\":{\"CheckOutType\":" + (Uri.UnescapeDataString(c.Request.RawUrl).EndsWith("/Files('open.txt')/checkouttype") ? 0 : 2) + "}}", out site))
            {
                var connection = (SharePointConnection)FormatterServices.GetUninitializedObject(typeof(SharePointConnection));
                var folder = (RootObject)("{\"d\":{\"__metadata\":{\"uri\":\"" + site + "/dev/_api/Web/GetFolderByServerRelativeUrl('/sites/dev/Docs')\"}}}");
                Assert.False((bool)Private.Call(connection, "CheckFileIsCheckedOutSharepointREST", site + "/dev", folder, "a.txt", null, null));
                Assert.True((bool)Private.Call(connection, "CheckFileIsCheckedOutSharepointREST", site + "/dev", folder, "open.txt", null, null));
            }
        }

        [Fact]
        public void Attributes_AreMergedAsJson_WithTextEscapedAndNumbersInvariant()
        {
            string site, payload = null, remark = "He said \"yes\"\r\nC:\\Docs\\a.txt";
            using (Serve(c =>
            {
                string url = Uri.UnescapeDataString(c.Request.RawUrl), item = "/sites/dev/_api/Web/Lists/Items(1)";
                if (url.EndsWith("?$select=ListItemAllFields"))
                    return "{\"d\":{\"__metadata\":{\"type\":\"SP.Data.DocsItem\",\"uri\":\"http://" + c.Request.Url.Authority + item + "\"}}}";
                if (url == item + "/_api/contextInfo")
                    return "<d:GetContextWebInformation xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\"><d:FormDigestValue>0x1</d:FormDigestValue></d:GetContextWebInformation>";
                if (url != item || c.Request.Headers["X-RequestDigest"] != "0x1")
                    return null;
                payload = new System.IO.StreamReader(c.Request.InputStream).ReadToEnd();
                return string.Empty;
            }, out site))
            {
                var connection = (SharePointConnection)FormatterServices.GetUninitializedObject(typeof(SharePointConnection));
                var folder = (RootObject)("{\"d\":{\"__metadata\":{\"uri\":\"" + site + "/dev/_api/Web/GetFolderByServerRelativeUrl('/sites/dev/Docs')\"}}}");
                Private.Call(folder, "SetFields", (FieldsObject)"{\"d\":{\"results\":[{\"StaticName\":\"Remark\",\"FieldTypeKind\":3},{\"StaticName\":\"Price\",\"FieldTypeKind\":10}]}}");
                var attributes = new System.Collections.Generic.Dictionary<string, object> { { "Remark", remark }, { "Price", "1,5" } };
                var culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try { Assert.NotNull(Private.Call(connection, "SaveAttribute", site + "/dev", folder, "a.txt", attributes, null, Guid.Empty, false, null)); }
                finally { Thread.CurrentThread.CurrentCulture = culture; }
            }
            var merged = System.Xml.Linq.XElement.Load(System.Runtime.Serialization.Json.JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(payload), System.Xml.XmlDictionaryReaderQuotas.Max));
            Assert.Equal(remark, (string)merged.Element("Remark"));
            Assert.Equal("1.5", (string)merged.Element("Price"));
        }

        [Fact]
        public void SiteContext_ThatFailedToOpen_IsNotTakenFromAnotherSite()
        {
            string site = "http://127.0.0.1:1/sites/";
            var connection = (SharePointConnection)FormatterServices.GetUninitializedObject(typeof(SharePointConnection));
            connection._persitantInitParameters = new PersitantInitParameters();
            bool throwOnException = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException;
            ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException = false;
            try
            {
                Assert.Equal(site + "a", connection.InitSharepointObjects(true, false, site + "a", inPreloadLists: false).Url);
                // Site b does not answer, so this fails and the error is suppressed.
                connection.InitSharepointObjects(false, false, site + "b", inPreloadLists: false);
                Assert.Equal(site + "b", connection.InitSharepointObjects(true, false, site + "b", inPreloadLists: false).Url);
            }
            finally { ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException = throwOnException; }
        }

        [Fact]
        public void ServiceUri_SwitchesToAnotherSite_WithoutAdal()
        {
            string site;
            using (Serve(c => c.Request.RawUrl.StartsWith("/sites/b/") ? "{\"d\":{\"GetContextWebInformation\":{\"WebFullUrl\":\"http://" + c.Request.Url.Authority + "/sites/b\"}}}" : null, out site))
            {
                // The stand-in refuses the query that loads site b, so that error is suppressed here.
                OnSiteA(site, false, connection =>
                {
                    Assert.Equal(site + "/a", connection.clientContext.Url);
                    connection.UpdateServiceUri(site + "/b/Docs/a.txt");
                    Assert.Equal(site + "/b", connection.clientContext.Url);
                });
            }
        }

        [Fact]
        public void ServiceUri_OfASiteThatDoesNotAnswer_FailsTheSwitch()
        {
            string site;
            using (Serve(c => null, out site))
                OnSiteA(site, true, connection => Assert.Contains("/b/Docs/_api/contextinfo", Assert.Throws<Exception>(() => connection.UpdateServiceUri(site + "/b/Docs/a.txt")).Message));
        }

        [Fact]
        public void ServerUrl_ContextAware_OfASiteThatDoesNotAnswer_FailsTheLookup()
        {
            string site;
            using (Serve(c => null, out site))
                OnSiteA(site, true, connection =>
                {
                    connection.ReEvaluateContext = true;
                    Assert.Contains("/b/Docs/_api/contextinfo", Assert.Throws<Exception>(() => connection.SharepointServerURLContextAware(site + "/b/Docs/a.txt")).Message);
                });
        }

        /// <summary>
        /// Runs inAction on a connection made to inSite's site "a", with context awareness enforced
        /// and Debugger.ThrowOnException set to inThrowOnException.
        /// </summary>
        private static void OnSiteA(string inSite, bool inThrowOnException, Action<SharePointConnection> inAction)
        {
            var connection = new SharePointConnection(inSite + "/a", "alice", "secret", null, null, inSite + "/a", null, null, inURLExceptionList: "");
            bool enforce = SharePointConnection.EnforceContextAwareness, throwOnException = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException;
            SharePointConnection.EnforceContextAwareness = true;
            ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException = inThrowOnException;
            try { inAction(connection); }
            finally
            {
                SharePointConnection.EnforceContextAwareness = enforce;
                ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException = throwOnException;
            }
        }

        /// <summary>
        /// Checks a file in through the REST shell, with the connection's credentials.
        /// </summary>
        private static bool CheckIn(SharePointConnection inConnection, string inUser)
        {
            return OnShellSite(inUser, (c, call) => call.StartsWith("/Files('a.txt')/CheckIn(") && c.Request.Headers["X-HTTP-Method"] == "MERGE" ? string.Empty : null,
                site => inConnection.CheckinFileToSharepointRESTShell(site + "/dev", site + "/dev/Docs/a.txt", "Contract", inConnection.SharepointCredentials));
        }

        /// <summary>
        /// Runs inCall with the "/sites" address of a site that signs in only inUser (password
        /// "secret"), takes a call only with the digest it issued and has the folder /sites/dev/Docs;
        /// inAnswer answers the calls on that folder (the URL after it) and the site's other API
        /// calls (the URL after /sites/dev), or 403 where it gives null.
        /// </summary>
        private static T OnShellSite<T>(string inUser, Func<HttpListenerContext, string, string> inAnswer, Func<string, T> inCall)
        {
            string site, digest = "0x" + Guid.NewGuid().ToString("N"), web = "/sites/dev", folder = web + "/_api/Web/GetFolderByServerRelativeUrl('/sites/dev/Docs')";
            using (Serve(c =>
            {
                var user = (HttpListenerBasicIdentity)c.User.Identity;
                string url = Uri.UnescapeDataString(c.Request.RawUrl);
                if (user.Name != inUser || user.Password != "secret")
                    return null;
                if (url == "/sites/dev/_api/contextinfo")
                    return "<d:GetContextWebInformation xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\"><d:FormDigestValue>" + digest + "</d:FormDigestValue></d:GetContextWebInformation>";
                if (c.Request.Headers["X-RequestDigest"] != digest || !url.StartsWith(web + "/_api/", StringComparison.OrdinalIgnoreCase))
                    return null;
                if (url.Equals(folder, StringComparison.OrdinalIgnoreCase))
                    return "{\"d\":{\"__metadata\":{\"uri\":\"http://" + c.Request.Url.Authority + folder + "\"}}}";
                return inAnswer(c, url.Substring(url.StartsWith(folder, StringComparison.OrdinalIgnoreCase) ? folder.Length : web.Length));
            }, out site, AuthenticationSchemes.Basic))
            {
                return inCall(site);
            }
        }

        /// <summary>
        /// Answers each request on a free loopback port with inAnswer's text, or with 403 where it
        /// gives null, until disposed; outSite is the port's "/sites" address.
        /// </summary>
        private static HttpListener Serve(Func<HttpListenerContext, string> inAnswer, out string outSite, AuthenticationSchemes inSchemes = AuthenticationSchemes.Anonymous)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener { AuthenticationSchemes = inSchemes };
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch { return; }
                    string answer = inAnswer(context);
                    if (answer == null)
                        context.Response.StatusCode = 403;
                    byte[] body = Encoding.UTF8.GetBytes(answer ?? "{}");
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            outSite = "http://127.0.0.1:" + port + "/sites";
            return listener;
        }

        [Fact]
        public void Names_ThatFitTheMaximumAreKept_WhenATailIsPreserved()
        {
            string name = "https://sp.example/sites/dev/Docs/" + new string('h', 30) + new string('t', 10) + ".docx";
            string modified;

            Assert.True(SharePointConnection.SharepointLocationLengthValid(name, out modified, 10, 50, Guid.Empty, 10));
            Assert.Equal(name, modified);
        }
    }
}
