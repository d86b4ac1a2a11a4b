namespace Suite.Tests.SharePoint
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using ALVORIA.CrmDataProvider.UserControls;
    using Xunit;

    /// <summary>
    /// The app access screen (ucSPAppAccess) opened in a form under Xvfb: a saved configuration
    /// with a tenant turns the consent on, which then needs a library; without one the screen is
    /// valid as cancelled.
    /// </summary>
    public sealed class ucSPAppAccessTests
    {
        [Fact]
        public void SavedConfiguration_WithATenant_RequiresALibrary_ElseTheCancelledScreenIsValid()
        {
            using (var form = new Form())
            {
                var screen = new ucSPAppAccess();
                form.Controls.Add(screen);
                form.Show();

                Assert.True(screen.IsValid);
                Assert.False(screen.Load("no saved settings"));
                Assert.True(screen.CancelRequested);

                var saved = new Dictionary<string, object> { { "TenantID", Guid.NewGuid() }, { "txtSharepointUrl", "http://127.0.0.1:1/sites/dev" } };
                Assert.True(screen.Load(System.AttributeExtensions.Serialize(saved)));
                Assert.False(screen.CancelRequested);
                Assert.False(screen.IsValid);
            }
        }
    }
}
