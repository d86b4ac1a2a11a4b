namespace Suite.Tests.SharePoint
{
    using System;
    using System.IO;
    using System.Net;
    using System.Windows.Forms;
    using ALVORIA.CrmDataProvider.UserControls;
    using SpServer = global::SharePointServer.SharePointServer;
    using Xunit;

    /// <summary>
    /// The SharePoint location screen (ucSharepointNew) under Xvfb over the SharePoint stand-in:
    /// validating a folder address signs in over REST and walks the navigator down to it.
    /// </summary>
    public sealed class ucSharepointNewTests : SharePointSite
    {
        public ucSharepointNewTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "Shared Documents", "Case 1"));
        }

        [Fact]
        public void Validate_OverRest_OpensTheSiteAndSelectsTheLibraryFolder()
        {
            using (var form = new Form())
            {
                var screen = new ucSharepointNew { ShowLog = false, UseSharepointRESTAPI = true };
                form.Controls.Add(screen);
                form.Show();

                screen.Load(server.SiteUrl + "/Shared Documents/Case 1", "CORP\\alice", "secret", string.Empty, string.Empty);

                Assert.Equal(server.SiteUrl.ToString(), screen.ContextUrl);
                Assert.Equal(new Tuple<string, string>("/Shared Documents/Case 1", "/sites/dev/Shared Documents/Case 1"), screen.LibraryUrl);
                Assert.True(screen.HasLibrarySelected);
            }
        }
    }
}
