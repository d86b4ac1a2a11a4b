using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.Helper;
using Microsoft.Win32;
using Xunit;

namespace Suite.Tests.Connection
{
    [Collection("Connection")]
    public class EndPointTests
    {
        private const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

        [Fact]
        public void FailedEndPointDialog_TryUri_ListsTheUnreachableAddress_AndAsksAgain()
        {
            var parameters = new InitParameters { OrganisationName = "sales", CrmConnectionType = Definitions.eCrmConnectionType.crmStandard };
            var form = (FrmFailedCrmEndPoint)Activator.CreateInstance(typeof(FrmFailedCrmEndPoint), Any, null,
                new object[] { new List<string> { "https://crm.invalid/a", "https://crm.invalid/b" }, null, parameters }, null);
            using (form)
            {
                form.Show();
                var address = (TextBox)typeof(FrmFailedCrmEndPoint).GetField("txtOrgName", Any).GetValue(form);
                var urls = (ListBox)typeof(FrmFailedCrmEndPoint).GetField("lbUrls", Any).GetValue(form);
                address.Text = "127.0.0.1:1";
                typeof(FrmFailedCrmEndPoint).GetMethod("txtOrgName_Leave", Any).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Equal("https://127.0.0.1:1", address.Text);

                typeof(FrmFailedCrmEndPoint).GetMethod("btnCheck_Click", Any).Invoke(form, new object[] { null, EventArgs.Empty });

                Assert.Null(form.FinalCrmUrl);
                Assert.Equal(new object[] { "https://crm.invalid/b", "https://127.0.0.1:1/XRMServices/2011/Organization.svc/web" }, urls.Items.Cast<object>());
                Assert.Equal("RetryAgainMessage", ((Label)typeof(FrmFailedCrmEndPoint).GetField("lblMsg", Any).GetValue(form)).Text);
                Assert.Equal(string.Empty, address.Text);
            }
        }

        [Fact]
        public void SaveAsNewProfile_BeforeAnyConnectionWasMade_WritesTheWholeProfile()
        {
            var parameters = new InitParameters { OrganisationName = "sales", ToolingConnectionEnabled = true, ToolingConnectionString = "DataFile=/tmp/x.json" };
            // As at a program's start: no connection and no registry controller yet.
            typeof(ManagedConnection).GetField("_connectionInstance", Any).SetValue(null, null);
            typeof(DPRegistryController).GetField("instance", Any).SetValue(null, null);

            string profile = parameters.SaveAsNewProfile(DPRegistryController.ProfilesRegistryRoot, "Sales " + Guid.NewGuid());
            try
            {
                var stored = new InitParameters(profile);
                Assert.StartsWith("Sales ", stored.ProfileName);
                Assert.Equal("DataFile=/tmp/x.json", stored.ToolingConnectionString);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(profile, false);
            }
        }
    }
}
