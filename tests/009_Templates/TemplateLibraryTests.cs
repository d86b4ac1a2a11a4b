using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.Helper;
using TemplateImportExport;
using TemplateImportExport.Import;
using TemplateImportExport.TemplateImportManager;
using Xunit;
using ZetaLongPaths;
using static Suite.Tests.Dialogs;

namespace Suite.Tests.Templates
{
    [CollectionDefinition("Templates", DisableParallelization = true)]
    public class TemplatesCollection
    {
    }

    /// <summary>
    /// TI1, TI2 and the conflict and naming rules of the import.
    /// </summary>
    [Collection("Templates")]
    public class TemplateLibraryTests
    {
        /// <summary>A connection of its own to the organization, as Connect.ConnectionDialog makes one.</summary>
        private static ManagedConnection Isolated(TemplateOrg org)
        {
            var connection = ManagedConnection.GetIsolatedConnection(ALVORIA.CrmDataProvider.Titan.Settings.eProduct.PLATIN, ALVORIA.CrmDataProvider.Titan.Settings.eProductType.PRODUCTION, false);
            connection.InitParameters = new InitParameters("SOFTWARE\\ALVORIA EDV-Systeme\\Profiles\\" + org.Profile);
            connection.ResetConnection();
            return connection;
        }

        private static string[] Names(TemplateOrg org)
        {
            return org.Records(TemplateOrg.TemplateEntity).Select(t => (string)t["alvoria_name"]).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void Transfer_CopiesTheTemplates_AndAsksOnceForTheClash()
        {
            using (var source = new TemplateOrg())
            using (var target = new TemplateOrg())
            {
                Guid offer = source.AddTemplate("Offer.docx", "account", "1", TemplateOrg.Docx("account", "source offer"));
                Guid letter = source.AddTemplate("Letter.docx", "account", "1", TemplateOrg.Docx("account", "letter"));
                target.AddTemplate("Offer.docx", "account", "1", TemplateOrg.Docx("account", "target offer"));
                var transfer = new TemplateImportExport.Transfer.Transfer(false) { SourceConnection = Isolated(source), TargetConnection = Isolated(target) };
                int shown = 0;
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    var box = Application.OpenForms.OfType<MemoryBox>().FirstOrDefault(f => f.Visible);
                    if (box != null)
                    {
                        shown++;
                        box.Controls.Find("btYes", true).OfType<Button>().Single().PerformClick();
                    }
                };
                timer.Start();

                transfer.TransferTemplates(new List<KeyValuePair<Guid, string>> { new KeyValuePair<Guid, string>(offer, "Offer.docx"), new KeyValuePair<Guid, string>(letter, "Letter.docx") });
                timer.Dispose();

                Assert.Equal(1, shown);
                Assert.Equal(new[] { "Letter.docx", "Offer.docx" }, Names(target));
                Assert.Equal(source.Document("Offer.docx"), target.Document("Offer.docx"));
            }
        }

        [Fact]
        public void Export_CanceledByTheUser_RemovesTheExportedFolder()
        {
            using (var org = new TemplateOrg())
            {
                org.AddTemplate("Offer.docx", "account", "1", TemplateOrg.Docx("account", "offer"));
                org.AddTemplate("Letter.docx", "account", "1", TemplateOrg.Docx("account", "letter"));
                string folder = Path.Combine(org.Root, "export");
                var exporter = new TemplateImportExport.Export.Exporter(folder, Connect.ProvidedParameters(org.ConnectionXml()));
                // The user cancels while the first template is exported.
                exporter.ExportProgressEvent += (s, e) => exporter.wasCanceled = true;

                exporter.Export(true, Path.Combine(org.Root, "templates.zip"));

                Assert.False(Directory.Exists(folder));
            }
        }

        [Fact]
        public void TemplateImportManager_ImportsAFolder_MappingEntityCodeFoldersToTheObjectTypeCode_AndCreatesNewOnTheClash()
        {
            using (var org = new TemplateOrg())
            {
                org.AddTemplate("Offer.docx", "account", "Sales", TemplateOrg.Docx("account", "old offer"));
                string folder = Path.Combine(org.Root, "import");
                TemplateOrg.WriteDocx(Path.Combine(folder, "Sales"), "Offer.docx", "account", "offer");
                TemplateOrg.WriteDocx(Path.Combine(folder, "10001"), "Letter.docx", "account", "letter");
                var files = new ZlpDirectoryInfo(folder).GetFiles("*.docx", SearchOption.AllDirectories);
                var manager = new QuameRel.TemplateImportManager(Isolated(org), files);
                bool? finished = null;
                manager.ImportFinished += (s, e) => finished = e.Successfull;
                // No listener on the manager's events: the clash is answered in its own MemoryBox.
                WhileAnswering(() => { manager.PerformImport(); return 0; },
                    On<MemoryBox>(box => box.Controls.Find("btNewWithSameName", true).OfType<Button>().Single().PerformClick()));

                Assert.True(finished);
                var records = org.Records(TemplateOrg.TemplateEntity);
                Assert.Equal("Sales", (string)records.Single(t => (string)t["alvoria_name"] == "Offer(1).docx")["alvoria_group"]);
                Assert.Equal("1", (string)records.Single(t => (string)t["alvoria_name"] == "Letter.docx")["alvoria_group"]);
                Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "Sales", "Offer.docx")), org.Document("Offer(1).docx"));
            }
        }

        [Fact]
        public void MessageBox_ShowsTheQuestion_AndAnswersTheClickedButton()
        {
            QuameRel.Forms.frmMessageForm shown = null;
            int images = 0;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<QuameRel.Forms.frmMessageForm>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    shown = form;
                    images = form.Controls.OfType<PictureBox>().Count();
                    form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "No").PerformClick();
                }
            };
            timer.Start();

            DialogResult result = QuameRel.Forms.MessageBox.Show("Overwrite the template?", "Templates", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            timer.Dispose();

            Assert.Equal(DialogResult.No, result);
            Assert.Equal("Templates", shown.Text);
            Assert.Equal(1, images);
        }

        private static TemplateImportExport.Helper.TemplateImportResult Import(TemplateOrg org, string folder, MemoryBoxResult preset)
        {
            return new Importer(folder, Connect.ProvidedParameters(org.ConnectionXml()), preset).Import();
        }

        [Fact]
        public void PresetNo_LeavesTheExistingTemplateAlone()
        {
            using (var org = new TemplateOrg())
            {
                byte[] old = TemplateOrg.Docx("account", "old");
                org.AddTemplate("Offer.docx", "account", "1", old);
                string folder = Path.Combine(org.Root, "import");
                TemplateOrg.WriteDocx(Path.Combine(folder, "1"), "Offer.docx", "account", "new");

                Assert.True(Import(org, folder, MemoryBoxResult.No).GlobalSuccess);

                Assert.Equal(new[] { "Offer.docx" }, Names(org));
                Assert.Equal(old, org.Document("Offer.docx"));
            }
        }

        [Fact]
        public void PresetYes_ReplacesTheDocumentUnderTheSameRecord()
        {
            using (var org = new TemplateOrg())
            {
                Guid id = org.AddTemplate("Offer.docx", "account", "1", TemplateOrg.Docx("account", "old"));
                string folder = Path.Combine(org.Root, "import");
                string file = TemplateOrg.WriteDocx(Path.Combine(folder, "1"), "Offer.docx", "account", "new");

                Assert.True(Import(org, folder, MemoryBoxResult.Yes).GlobalSuccess);

                Assert.Equal(id.ToString(), (string)org.Records(TemplateOrg.TemplateEntity).Single()[TemplateOrg.TemplateEntity + "id"]);
                Assert.Single(org.Records("annotation"));
                Assert.Equal(File.ReadAllBytes(file), org.Document("Offer.docx"));
            }
        }

        [Fact]
        public void PresetYes_OverwritesAShortNamedTemplate_AfterAFileNamedWithARecordId()
        {
            using (var org = new TemplateOrg())
            {
                Guid letter = org.AddTemplate("Letter.docx", "account", "1", TemplateOrg.Docx("account", "old letter"));
                Guid offer = org.AddTemplate("Offer.docm", "account", "1", TemplateOrg.Docx("account", "old offer"));
                string folder = Path.Combine(org.Root, "import");
                // The importer takes the .docx files before the .docm files.
                TemplateOrg.WriteDocx(Path.Combine(folder, "1"), letter.ToString("D") + "_Letter.docx", "account", "new letter");
                string file = TemplateOrg.WriteDocx(Path.Combine(folder, "1"), "Offer.docm", "account", "new offer");

                var result = Import(org, folder, MemoryBoxResult.Yes);

                Assert.Empty(result.TemplatesWithErrors);
                Assert.True(result.GlobalSuccess);
                Assert.Equal(new[] { "Letter.docx", "Offer.docm" }, Names(org));
                Assert.Equal(File.ReadAllBytes(file), org.Document("Offer.docm"));
            }
        }

        [Fact]
        public void FileNamedWithARecordId_IsCreatedUnderThatId_WithoutThePrefix()
        {
            using (var org = new TemplateOrg())
            {
                Guid id = Guid.NewGuid();
                string folder = Path.Combine(org.Root, "import");
                TemplateOrg.WriteDocx(Path.Combine(folder, "1"), id.ToString("D") + "_Offer.docx", "account", "offer");

                Assert.True(Import(org, folder, MemoryBoxResult.None).GlobalSuccess);

                var record = org.Records(TemplateOrg.TemplateEntity).Single();
                Assert.Equal("Offer.docx", (string)record["alvoria_name"]);
                Assert.Equal(id.ToString(), (string)record[TemplateOrg.TemplateEntity + "id"]);
            }
        }

        [Fact]
        public void DocumentWithoutWordMailMerge_IsReportedAndNotImported()
        {
            using (var org = new TemplateOrg())
            {
                string folder = Path.Combine(org.Root, "import");
                string file = TemplateOrg.WriteDocx(Path.Combine(folder, "1"), "Plain.docx", null, "plain");

                var result = Import(org, folder, MemoryBoxResult.None);

                Assert.False(result.GlobalSuccess);
                Assert.Equal("No valid veltevik template", result.TemplatesWithErrors[Path.GetFullPath(file)]);
                Assert.Empty(org.Records(TemplateOrg.TemplateEntity));
            }
        }
    }
}
