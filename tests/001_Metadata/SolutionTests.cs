namespace Suite.Tests.Metadata
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Xml;
    using ALVORIA.CrmDataProvider;
    using ALVORIA.CrmDataProvider.Crm5.Solutions;
    using ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses;
    using CrmDataProvider.CRMWebService;
    using Xunit;

    /// <summary>A solution zip loaded, imported, published, exported and deleted through the solution classes.</summary>
    public class SolutionTests
    {
        private const string User = "{\"records\":{\"systemuser\":[{\"domainname\":\"CONTOSO\\\\admin\"}]}}";

        /// <summary>The three files of an exported solution, the manifest naming the solution and its publisher.</summary>
        internal static string SolutionZip(string uniqueName, string version, string folder = null)
        {
            folder = folder ?? Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sln-" + Guid.NewGuid().ToString("N"))).FullName;
            string path = Path.Combine(folder, uniqueName + ".zip");
            using (var zip = System.IO.Compression.ZipFile.Open(path, ZipArchiveMode.Create))
            {
                Action<string, string> add = (name, text) => { using (var w = new StreamWriter(zip.CreateEntry(name).Open())) w.Write(text); };
                add("[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"xml\" ContentType=\"application/octet-stream\" /></Types>");
                add("solution.xml", "<ImportExportXml version=\"9.0.0.0\" SolutionPackageVersion=\"9.0\" languagecode=\"1033\"><SolutionManifest><UniqueName>" + uniqueName + "</UniqueName>"
                    + "<LocalizedNames><LocalizedName description=\"" + uniqueName + "\" languagecode=\"1033\" /></LocalizedNames><Descriptions /><Version>" + version + "</Version><Managed>0</Managed>"
                    + "<Publisher><UniqueName>alvoria</UniqueName><LocalizedNames><LocalizedName description=\"ALVORIA\" languagecode=\"1033\" /></LocalizedNames><CustomizationPrefix>alvoria</CustomizationPrefix></Publisher>"
                    + "<RootComponents /><MissingDependencies /></SolutionManifest></ImportExportXml>");
                add("customizations.xml", "<ImportExportXml><Entities /><Roles /><Workflows /><EntityMaps /><EntityRelationships /><OrganizationSettings /><optionsets /><Languages><Language>1033</Language></Languages></ImportExportXml>");
            }
            return path;
        }

        [Fact]
        public void SolutionZip_IsImported_Published_Exported_AndDeleted()
        {
            var conn = MetaCrm.Connect(User);
            string zip = SolutionZip("AlvoriaTest", "1.0.0.0");

            var live = MsCrmExportedSolution.LoadExportedSolutionFromZip(zip, conn).Import();

            Assert.Equal("1.0.0.0", MsCrmLiveSolution.RetrieveLatestSolutions("AlvoriaTest", conn).Version);
            Assert.True(live.Publish());
            Assert.NotNull(live.Export(Path.GetDirectoryName(zip)));
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(zip), "AlvoriaTest", "1.0.0.0", "AlvoriaTest.zip")));
            Assert.True(live.Delete());
            Assert.Null(MsCrmLiveSolution.RetrieveLatestSolutions("AlvoriaTest", conn));
        }

        [Fact]
        public void NewSolution_SavedOnce_IsExported()
        {
            var live = MsCrmLiveSolution.RetrieveLatestOrCreateSolution("AlvoriaNew", MetaCrm.Connect(User), false);
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sln-" + Guid.NewGuid().ToString("N"))).FullName;

            Assert.True(live.Save());
            Assert.NotNull(live.Export(folder));
        }

        [Fact]
        public void SolutionWithAGeneratedName_IsSavedWithThatNameAsItsFriendlyName()
        {
            var conn = MetaCrm.Connect(User);
            var live = MsCrmPublisher.BelmeTixPublisher(conn).CreateSolution("1.0.0.0", false);

            Assert.True(live.Save());
            Assert.Equal(live.UniqueName, MsCrmLiveSolution.RetrieveLatestSolutions(live.UniqueName, conn).FriendlyName);
        }

        [Fact]
        public void Import_RefusedAfterAnEarlierImport_ReturnsNoSolution()
        {
            var conn = MetaCrm.Connect(User);
            var exported = MsCrmExportedSolution.LoadExportedSolutionFromZip(SolutionZip("AlvoriaAgain", "1.0.0.0"), conn);
            Assert.NotNull(exported.Import());

            // the organization refuses the next import of the package: its manifest no longer names the solution
            var manifest = (XmlDocument)Private.Call(exported.Solution, "GetXmlDocument");
            XmlNode name = manifest.SelectSingleNode("//SolutionManifest/UniqueName");
            name.ParentNode.RemoveChild(name);

            Assert.Null(exported.Import());
            Assert.Null(exported.ImportDetails);
        }

        [Fact]
        public void ImportJob_FailsOnAnyResultButSuccessOrWarning()
        {
            Func<string, ImportJob> job = result => new ImportJob { Data = "<importexportxml><solutionManifests><solutionManifest><result result=\"" + result + "\" /></solutionManifest></solutionManifests></importexportxml>" };

            Assert.False(MsCrmExportedSolution.ImportJobFailed(job("success")));
            Assert.False(MsCrmExportedSolution.ImportJobFailed(job("Warning")));
            Assert.True(MsCrmExportedSolution.ImportJobFailed(job("failure")));
            Assert.True(MsCrmExportedSolution.ImportJobFailed(null));
        }

        [Fact]
        public void CommandDefinition_CreatedAndRemoved_LeavesNoDefinition()
        {
            XmlDocument document;
            var ribbon = AccountRibbon("AlvoriaRibbon", MetaCrm.Connect(User), out document);

            var definition = ribbon.CommandDefinitions.CreateCommandDefinition("alvoria.account.command", RuleDefinitions.eEnableRoles.NoRestrictions, RuleDefinitions.eDisplayRoles.NoRestrictions);
            Private.Call(definition, "Delete");

            Assert.Empty(ribbon.CommandDefinitions.CommandDefinitionItems);
        }

        [Fact]
        public void Button_WithAnAction_IsDeleted()
        {
            var conn = MetaCrm.Connect("{\"metadata\":{\"account\":{\"objecttypecode\":1,\"schemaname\":\"Account\"}}," + User.Substring(1));
            XmlDocument document;
            var ribbon = AccountRibbon("AlvoriaButton", conn, out document);
            var group = (CustomActionGroup)Private.Call(ribbon.CustomActions, "FindOrCreateGroup", "alvoria.account.group", RuleDefinitions.eEnableRoles.NoRestrictions, RuleDefinitions.eDisplayRoles.NoRestrictions);

            var button = group.Controls.CreateButton("alvoria.account.button");
            button.SetAction("alvoria_script.js", "run");
            button.Delete();

            Assert.Null(document.SelectSingleNode("//button"));
        }

        [Fact]
        public void Group_AskedForAgain_IsFoundAndKeptOnce()
        {
            XmlDocument document;
            var ribbon = AccountRibbon("AlvoriaGroup", MetaCrm.Connect(User), out document);

            Private.Call(ribbon.CustomActions, "FindOrCreateGroup", "alvoria.account.group", RuleDefinitions.eEnableRoles.NoRestrictions, RuleDefinitions.eDisplayRoles.NoRestrictions);
            Private.Call(ribbon.CustomActions, "FindOrCreateGroup", "alvoria.account.group", RuleDefinitions.eEnableRoles.NoRestrictions, RuleDefinitions.eDisplayRoles.NoRestrictions);

            Assert.NotNull(ribbon.CustomActions.FindGroup("alvoria.account.group"));
            Assert.Equal(1, document.SelectNodes("//CustomAction").Count);
        }

        [Fact]
        public void EntityMap_WrittenAgainForTheSameEntity_IsKeptOnce()
        {
            var conn = MetaCrm.Connect("{\"metadata\":{\"account\":{\"objecttypecode\":1,\"schemaname\":\"Account\"}}," + User.Substring(1));
            var exported = MsCrmExportedSolution.LoadExportedSolutionFromZip(SolutionZip("AlvoriaMaps", "1.0.0.0"), conn);
            var solution = (XmlDocument)Private.Call(exported.Solution, "GetXmlDocument");
            solution.DocumentElement.InnerXml += "<IconVectorNames /><EntityMaps />";

            Assert.Equal("account", exported.Customization.Entities["account"].Name);
            Private.Call(exported.Customization.Entities, "AppendEntityMap", "account");

            Assert.Equal(1, solution.SelectNodes("//EntityMapGroup").Count);
            Assert.Equal(2, solution.SelectNodes("//IconVectorNames/RootComponent").Count);
        }

        [Fact]
        public void DeletedEntity_LeavesNoRootComponentOrEntityMap()
        {
            var exported = MsCrmExportedSolution.LoadExportedSolutionFromZip(SolutionZip("AlvoriaDelete", "1.0.0.0"), MetaCrm.Connect(User));
            var solution = (XmlDocument)Private.Call(exported.Solution, "GetXmlDocument");
            solution.SelectSingleNode("//RootComponents").InnerXml = "<RootComponent type=\"accountDisplayName\" />";
            solution.DocumentElement.InnerXml += "<EntityMaps><EntityMap logicalName=\"account\" /></EntityMaps>";
            exported.Customization.BaseDocument.SelectSingleNode("//Entities").InnerXml = "<Entity><Name>Account</Name><ObjectTypeCode>1</ObjectTypeCode></Entity>";

            exported.Customization.Entities.DeleteEntity(exported.Customization.Entities["account"]);

            Assert.NotNull(solution.SelectSingleNode("//RootComponents"));
            Assert.Null(solution.SelectSingleNode("//RootComponent"));
            Assert.Null(solution.SelectSingleNode("//EntityMap"));
        }

        [Fact]
        public void DeletedEntity_AskedForAgain_IsAddedBack()
        {
            var conn = MetaCrm.Connect("{\"metadata\":{\"account\":{\"objecttypecode\":1,\"schemaname\":\"Account\"}}," + User.Substring(1));
            var entities = MsCrmExportedSolution.LoadExportedSolutionFromZip(SolutionZip("AlvoriaReadd", "1.0.0.0"), conn).Customization.Entities;

            entities.DeleteEntity(entities["account"]);

            Assert.Equal("account", entities["account"].Name);
        }

        [Fact]
        public void FormEventHandlers_NameTheirEntity()
        {
            var exported = MsCrmExportedSolution.LoadExportedSolutionFromZip(SolutionZip("AlvoriaHandlers", "1.0.0.0"), MetaCrm.Connect(User));
            exported.Customization.BaseDocument.SelectSingleNode("//Entities").InnerXml = "<Entity><Name>Account</Name><ObjectTypeCode>1</ObjectTypeCode><Navigation entities=\"name\"><form><objectid>"
                + Guid.NewGuid().ToString("B") + "</objectid><rules /></form></Navigation></Entity>";

            var handlers = exported.Customization.Entities["account"].EntityForms[0].Events.CreateEvent("onload", true).Handlers;

            Assert.Equal("account", handlers.ParentEntityName);
        }

        [Fact]
        public void SectionSetToAutoFit_ReportsIt_AndKeepsOneAutoFitRow()
        {
            XmlDocument document;
            var section = FormSection("AlvoriaForm", "<rows><row><cell /></row></rows>", out document);

            section.AutoFit = true;
            section.AutoFit = true;

            Assert.True(section.AutoFit);
            Assert.Equal(2, document.SelectNodes("//section[@name='main']/rows/row").Count);
        }

        [Fact]
        public void SectionWithoutRows_SetToASize_GetsThatManyRows()
        {
            XmlDocument document;
            var section = FormSection("AlvoriaRows", "<labels />", out document);

            section.Size = 3;

            Assert.Equal(3, document.SelectNodes("//section[@name='main']/rows/row").Count);
        }

        [Theory]
        [InlineData("AlvoriaCell", "<labels />", "WebResource_alvoria")]
        [InlineData("AlvoriaCellAgain", "<rows><row><cell><control id=\"name\" /></cell><cell><control id=\"WebResource_alvoria\" /></cell></row></rows>", "name")]
        public void WebResourceCell_IsAddedOnce_ToASectionWithoutRows_OrBesideTheOtherCellsOfItsRow(string inName, string inSectionXml, string inKeptControlId)
        {
            XmlDocument document;
            var section = FormSection(inName, inSectionXml, out document);

            section.CreateWebRessourceCell("WebResource_alvoria", "alvoria_page.htm");

            Assert.NotNull(document.SelectSingleNode("//section[@name='main']/rows/row/cell/control[@id='" + inKeptControlId + "']"));
            Assert.Equal(1, document.SelectNodes("//control[@id='WebResource_alvoria']").Count);
        }

        /// <summary>The ribbon of the account entity of a loaded solution, with empty action, command, rule and label lists.</summary>
        private static RibbonDiffXml AccountRibbon(string inName, ManagedConnection inConnection, out XmlDocument outDocument)
        {
            var exported = MsCrmExportedSolution.LoadExportedSolutionFromZip(SolutionZip(inName, "1.0.0.0"), inConnection);
            outDocument = exported.Customization.BaseDocument;
            outDocument.SelectSingleNode("//Entities").InnerXml = "<Entity><Name>Account</Name><ObjectTypeCode>1</ObjectTypeCode>"
                + "<RibbonDiffXml><CustomActions /><CommandDefinitions /><RuleDefinitions /><LocLabels /></RibbonDiffXml></Entity>";
            return Private.Field<RibbonDiffXml>(exported.Customization.Entities["account"], "_ribbon");
        }

        /// <summary>The section "main" of the account form of a loaded solution, holding inSectionXml.</summary>
        private static TabSection FormSection(string inName, string inSectionXml, out XmlDocument outDocument)
        {
            var exported = MsCrmExportedSolution.LoadExportedSolutionFromZip(SolutionZip(inName, "1.0.0.0"), MetaCrm.Connect(User));
            outDocument = exported.Customization.BaseDocument;
            outDocument.SelectSingleNode("//Entities").InnerXml = "<Entity><Name>Account</Name><ObjectTypeCode>1</ObjectTypeCode><Navigation entities=\"name\"><form><objectid>" + Guid.NewGuid().ToString("B") + "</objectid>"
                + "<rules><tabs><tab name=\"general\"><columns><section name=\"main\">" + inSectionXml + "</section></columns></tab></tabs></rules></form></Navigation></Entity>";
            return exported.Customization.Entities["account"].EntityForms[0].Tabs.FindTab("general").Sections.FindTabSection("main");
        }
    }
}
