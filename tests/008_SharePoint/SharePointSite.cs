namespace Suite.Tests.SharePoint
{
    using System;
    using System.IO;
    using System.Net;
    using SpServer = global::SharePointServer.SharePointServer;

    /// <summary>
    /// The SharePoint stand-in on a free loopback port, backed by a temporary folder holding one
    /// library, "Shared Documents"; the debug hook the code registers is reset afterwards.
    /// </summary>
    public abstract class SharePointSite : IDisposable
    {
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "sp-" + Guid.NewGuid().ToString("N"));
        protected readonly SpServer server;
        protected readonly string library;

        protected SharePointSite()
        {
            Directory.CreateDirectory(Path.Combine(folder, "Shared Documents"));
            server = new SpServer(folder, "/sites/dev", 0, new NetworkCredential("alice", "secret"));
            server.Start();
            library = server.SiteUrl + "/Shared Documents";
        }

        public void Dispose()
        {
            SharepointRESTAPI.Debugging.SPDebug.Register(null, true);
            server.Dispose();
            Directory.Delete(folder, true);
        }

        protected string Get(string inApi)
        {
            using (var client = new System.Net.WebClient { Credentials = new NetworkCredential("alice", "secret") })
            {
                client.Headers["Accept"] = "application/json;odata=minimalmetadata";
                return client.DownloadString(server.SiteUrl + "/_api/" + inApi);
            }
        }
    }
}
