using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.Licensing;
using ALVORIA.CrmDataProvider.ListMenuControl;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.UserControls;
using ALVORIA.LicenseManager.Forms;
using Suite.Tests.Licensing;
using Xunit;
using static Suite.Tests.Private;
using static Suite.Tests.Dialogs;

namespace Suite.Tests.LicenseManager
{
    /// <summary>
    /// The License Manager's own forms, created headless under Xvfb, driven through the
    /// handlers their buttons and timer call, over the in-memory CRM reached by a saved profile.
    /// </summary>
    public class LicenseManagerTests
    {
        /// <summary>The main window as its start timer leaves it: connected, products listed.</summary>
        private static FrmLicenseManager Started(LicensingOrg org)
        {
            var form = new FrmLicenseManager(org.Connection);
            Click(form, "Timer_AfterStartTick");
            return form;
        }

        [Theory]
        [InlineData(null)]
        [InlineData("RECORDMANAGER")]
        public void MainWindowOpensWithMenuAndLicencePanel(string product)
        {
            using (var form = new FrmLicenseManager(product == null ? new string[0] : new[] { product }))
            {
                Assert.IsType<ListMenuControl>(Field<object>(form, "cmMenu"));
                var panel = Field<Panel>(form, "pnlLicenseInfo");
                Assert.Same(Field<object>(form, "ucLicenseInfo1"), panel.Controls.OfType<ucLicenseInfo>().Single());
                Assert.True(Field<Timer>(form, "timer1").Enabled);
            }
        }

        [Fact]
        public void StartConnectsThroughTheLoginDialogAndListsTheInstalledProducts()
        {
            using (var org = new LicensingOrg())
            using (var form = new FrmLicenseManager(new[] { "RECORDMANAGER" }))
            {
                form.Show();
                // The user confirms the dialog preset with the product's saved profile.
                var answer = new Timer { Interval = 100 };
                answer.Tick += (s, e) =>
                {
                    foreach (var login in Application.OpenForms.OfType<LoginFormCRM5>().Where(f => f.Visible).ToList())
                        Click(Field<object>(login, "ucConnectionControl1"), "btnSTDConnect_Click");
                };
                answer.Start();
                Click(form, "Timer_AfterStartTick");
                answer.Dispose();
                // The dialog's end gives the window back to the user.
                Assert.True(form.Enabled);

                var items = Field<Dictionary<eProduct, ListMenuItem>>(form, "overallMenuItem");
                Assert.Equal(new[] { eProduct.Docflow, eProduct.RecordManager }, items.Keys.OrderBy(p => p.ToString()).ToArray());
                // No key is installed, so each product's check refuses it; the menu shows that state.
                Assert.All(items.Values, i => Assert.Equal(LicenseResult.eLicenseStates.invalid, ((LicenseResult)i.Tag2).LicenseState));
                Assert.All(items.Values, i => Assert.NotNull(i.Image));
                Assert.Equal("Portal", items[eProduct.RecordManager].HeaderText);
                // The product named on the command line is selected and its licence shown.
                Assert.Same(items[eProduct.RecordManager].Tag2, Field<ucLicenseInfo>(form, "ucLicenseInfo1").LicenseResult);
            }
        }

        [Fact]
        public void SelectingAProductShowsItsLicenceAndRefreshChecksAgain()
        {
            using (var org = new LicensingOrg())
            using (var form = Started(org))
            {
                var docflow = Field<Dictionary<eProduct, ListMenuItem>>(form, "overallMenuItem")[eProduct.Docflow];
                var panel = Field<ucLicenseInfo>(form, "ucLicenseInfo1");
                // A click on the side menu, as the item's message filter sees it with the cursor over the item.
                form.Show();
                var cursor = Cursor.Position;
                Cursor.Position = docflow.PointToScreen(new System.Drawing.Point(docflow.Width / 2, docflow.Height / 2));
                foreach (int button in new[] { 0x201, 0x202 })
                {
                    var message = Message.Create(docflow.Handle, button, IntPtr.Zero, IntPtr.Zero);
                    docflow.PreFilterMessage(ref message);
                }
                Cursor.Position = cursor;
                var shown = (LicenseResult)docflow.Tag2;
                Assert.Same(shown, panel.LicenseResult);
                Click(form, "ButtonGetLicenseUpdate_Click");
                Assert.NotSame(shown, docflow.Tag2);
                Assert.Same(docflow.Tag2, panel.LicenseResult);
            }
        }

        [Fact]
        public void ImportedLicenceFileWithMalformedKeyIsRefused()
        {
            using (var org = new LicensingOrg())
            using (var form = Started(org))
            {
                string file = Path.Combine(org.Root, "licence.xml");
                File.WriteAllText(file, "<License>\r\nLicenseData=not-a-licence-key\r\n</License>");
                // As ButtonSelectLicense_Click opens it for the chosen file.
                using (var preview = new FrmLicenseFilePreview(file, org.Connection, Field<List<eProduct>>(form, "foundProductTypes")))
                {
                    form.Show();
                    string shown = null;
                    bool installOffered = true;
                    // The user reads the refusal in the modal preview and cancels it.
                    WhileAnswering(() => preview.ShowDialog(), On<FrmLicenseFilePreview>(_ =>
                    {
                        shown = preview.Controls.Find("valMessage", true).Single().Text;
                        installOffered = Field<Button>(preview, "btnInstallLicense").Visible;
                        Click(preview, "btnCancel_Click");
                    }));
                    Assert.Equal("=not-a-licence-key", preview.LicenseInfoString);
                    Assert.Equal(LicenseResult.eLicenseStates.invalid, preview.SelectedLicense.LicenseState);
                    Assert.StartsWith("License key is not valid!", preview.SelectedLicense.LicenseMessage);
                    // The preview's licence panel shows the refusal.
                    Assert.StartsWith("License key is not valid!", shown);
                    Assert.False(installOffered);
                    Assert.False(preview.InstallLicense);
                    // The preview's end gives the window back to the user.
                    Assert.True(form.Enabled);
                }
                Assert.DoesNotContain(org.Values(), v => (string)v["alvoria_key"] == "title");
            }
        }

        [Fact]
        public void PackageOfLicencesWithoutAReadableOneIsRefused()
        {
            using (var org = new LicensingOrg())
            {
                string file = Path.Combine(org.Root, "licences.plic");
                using (var zip = ZipFile.Open(file, ZipArchiveMode.Create))
                    foreach (var name in new[] { "a.lic", "b.lic" })
                        using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                            writer.Write("LicenseData=" + name);
                // The selection dialog lists no product it can read; cancelling it leaves nothing to preview.
                var close = new Timer { Interval = 200 };
                close.Tick += (s, e) =>
                {
                    foreach (var open in Application.OpenForms.OfType<FrmMultipleLicensesSelection>().ToList())
                        Click(open, "btnCancel_Click");
                };
                close.Start();
                var error = Assert.Throws<ArgumentNullException>(() => new FrmLicenseFilePreview(file, org.Connection, new List<eProduct> { eProduct.RecordManager }));
                close.Dispose();
                Assert.Contains("Invalid license file content.", error.Message);
            }
        }

        [Fact]
        public void DeviceListIsSavedToTheProductSettings()
        {
            using (var org = new LicensingOrg())
            using (var form = Started(org))
            {
                // The device editor the help button opens: a device is added and the list confirmed.
                FrmDeviceLicenses shown = null;
                var answer = new Timer { Interval = 100 };
                answer.Tick += (s, e) =>
                {
                    foreach (var devices in Application.OpenForms.OfType<FrmDeviceLicenses>().Where(f => f.Visible).ToList())
                    {
                        shown = devices;
                        var editor = devices.Controls.OfType<ucDeviceLicenseEditor>().Single();
                        Field<TextBox>(editor, "txtDeviceName").Text = "PC7";
                        Click(editor, "btnAdd_Click");
                        Click(editor, "btnOK_Click");
                    }
                };
                answer.Start();
                Click(form, "ButtonHelp_Click");
                answer.Dispose();
                Assert.True(shown.DevicesUpdated);
                Assert.Equal("PC7|", (string)org.Values().Single(v => (string)v["alvoria_key"] == "LicensedDevices")["alvoria_value"]);
            }
        }
    }
}
