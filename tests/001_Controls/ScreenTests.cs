namespace Suite.Tests.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using ALVORIA.CrmDataProvider.Forms;
    using ALVORIA.CrmDataProvider.UserControls;
    using Xunit;

    public class ScreenTests
    {
        [Fact]
        public void SharedControls_OpenOnAForm()
        {
            var controls = new Control[]
            {
                new ucMetaDataList(), new ucExtendedConfigLaunch(), new LabelDPI(),
                new XmlView(), new InfoListItem(), new InfoListItem2013(), new InfoListItemContainer(), new ALVORIA.CrmDataProvider.ListMenuControl.ListMenuControl(),
            };
            using (var form = new Form())
            {
                foreach (var control in controls)
                {
                    var panel = new Panel();
                    panel.Controls.Add(control);
                    form.Controls.Add(panel);
                }
                form.Show();
                Application.DoEvents();
                foreach (var control in controls)
                    Assert.True(control.Created, control.GetType().Name);
            }
            foreach (Form splash in new Form[] { new ALVORIA.CrmDataProvider.Helper.DefaultSplashScreen(), new CrmDataProvider.Helper.AdvancedSplashScreen() })
                using (splash)
                {
                    splash.Show();
                    Application.DoEvents();
                    Assert.True(splash.Created, splash.GetType().Name);
                }
        }

        [Fact]
        public void XmlView_MalformedXmlText_KeepsTheLoadedDocument()
        {
            using (var view = new XmlView())
            {
                view.XmlText = "<filter><condition attribute='statecode' /></filter>";
                view.XmlText = "<filter><condition attribute='statecode'></filter>";
                Assert.Equal("<filter><condition attribute=\"statecode\" /></filter>", view.XmlText);
            }
        }

        [Fact]
        public void XmlView_ShowsTheXmlDeclarationAsAProcessingInstruction()
        {
            using (var view = new XmlView())
            {
                view.XmlText = "<?xml version='1.0'?><filter />";
                Assert.Equal(new[] { "<? version=\"1.0\" ?>", "<filter/>" }, view.Text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None));
                view.XmlText = "<filter><![CDATA[a<b]]></filter>";
                Assert.Contains("<![CDATA[a<b]]>", view.Text);
            }
        }

        [Fact]
        public void EnableMsGraph_ClosedWithoutConsent_GivesNoConsent()
        {
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) => { timer.Stop(); foreach (Form f in Application.OpenForms) if (f is FrmEnableMsGraph) { f.Close(); break; } };
            timer.Start();

            Assert.Null(FrmEnableMsGraph.GetConsent(tenant => new Uri("https://127.0.0.1/consent/" + tenant)));
        }
    
        [Fact]
        public void CheckedListBoxColumn_TakesOnlyItsCell_AndItsEditorStartsFromTheCellsChecks()
        {
            var column = new CheckedListBoxColumn { CellTemplate = new CheckedListBoxCell() };
            Assert.Throws<InvalidCastException>(() => column.CellTemplate = new DataGridViewTextBoxCell());

            using (var form = new Form())
            {
                var grid = new DataGridView { Dock = DockStyle.Fill };
                grid.Columns.Add(column);
                form.Controls.Add(grid);
                form.Show();
                grid.Rows.Add();
                var cell = (CheckedListBoxCell)grid.Rows[0].Cells[0];
                cell.ListBox.Items.AddRange(new object[] { "read", "write" });
                cell.ListBox.SetItemChecked(1, true);

                grid.CurrentCell = cell;
                Assert.True(grid.BeginEdit(false));
                var editor = (CheckedListBoxColumnEditingControl)grid.EditingControl;
                Assert.Equal(new object[] { "read", "write" }, editor.Items.Cast<object>());
                Assert.Equal(new object[] { "write" }, editor.CheckedItems.Cast<object>());
            }
        }
    
        private static string Png()
        {
            using (var image = new System.Drawing.Bitmap(4, 4))
            using (var stream = new System.IO.MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        [Fact]
        public void Icon_ListsTheOrganizationsManagedImages_AndShowsThePickedOne()
        {
            string png = Png();
            using (var org = new Suite.Tests.Connection.CrmOrg())
            {
                foreach (var resource in new[] { new { Name = "alvoria_/logo.png", Managed = true }, new { Name = "alvoria_/draft.png", Managed = false } })
                    org.Add("webresource", Newtonsoft.Json.Linq.JObject.FromObject(new Dictionary<string, object>
                    {
                        ["webresourceid"] = Guid.NewGuid().ToString(), ["name"] = resource.Name, ["displayname"] = resource.Name,
                        ["webresourcetype"] = new Dictionary<string, object> { ["$option"] = 5 }, ["ismanaged"] = resource.Managed, ["content"] = png,
                    }));
                org.Connect();

                var icon = new ucIcon();
                icon.SetSelected("alvoria_/draft.png");
                Assert.False(icon.HasChanged);
                icon.SetSelected("alvoria_/logo.png");
                Assert.True(icon.HasChanged);
                Assert.Equal("alvoria_/logo.png", icon.ResourceName);
            }
        }
    
        [Fact]
        public void Icon_Reset_SelectsTheDefaultImageAgain()
        {
            string png = Png();
            using (var org = new Suite.Tests.Connection.CrmOrg())
            {
                foreach (string name in new[] { "alvoria_/logo.png", "alvoria_/other.png" })
                    org.Add("webresource", Newtonsoft.Json.Linq.JObject.FromObject(new Dictionary<string, object>
                    {
                        ["webresourceid"] = Guid.NewGuid().ToString(), ["name"] = name, ["displayname"] = name,
                        ["webresourcetype"] = new Dictionary<string, object> { ["$option"] = 5 }, ["ismanaged"] = true, ["content"] = png,
                    }));
                org.Connect();

                var icon = new ucIcon { DefaultSelection = "alvoria_/logo.png" };
                icon.SetSelected("alvoria_/other.png");
                Private.Click(icon, "btnReset_Click");

                Assert.Equal("alvoria_/logo.png", icon.ResourceName);
            }
        }

        [Fact]
        public void RibbonResources_LabelsSavedToTheSettingsRecord_LoadAgainPerLanguage()
        {
            using (var org = new Suite.Tests.Connection.CrmOrg())
            {
                org.Add("alvoria_settings", Newtonsoft.Json.Linq.JObject.FromObject(new Dictionary<string, object>
                {
                    ["alvoria_settingsid"] = Guid.NewGuid().ToString(), ["alvoria_key"] = "DocumentsCorePack", ["alvoria_type"] = "client",
                }));
                foreach (int lcid in new[] { 1033, 1031 })
                    org.Add("languagelocale", Newtonsoft.Json.Linq.JObject.FromObject(new Dictionary<string, object> { ["languagelocaleid"] = Guid.NewGuid().ToString(), ["localeid"] = lcid }));
                org.Connect();
                var saved = new ucRibbonResources { SettingsName = "RibbonResources" };
                saved.AddLabel("Button", "Print", "btnPrint");
                saved.AddLanguageToLabel("Drucken", "btnPrint", 1031);
                saved.Save();

                var loaded = new ucRibbonResources { SettingsName = "RibbonResources" };
                loaded.Load();

                Assert.Equal("Drucken", loaded.inSolution_OnRequestTranslation("btnPrint", 1031, null));
                Assert.Equal("Print", loaded.inSolution_OnRequestTranslation("btnPrint", 1033, null));
            }
        }
    }
}
