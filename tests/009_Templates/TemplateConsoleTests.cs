using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json.Linq;
using ServiceTool;
using Xunit;

namespace Suite.Tests.Templates
{
    /// <summary>
    /// The console's start, ConsoleAppBase.Main, with the arguments a user types.
    /// </summary>
    [Collection("Templates")]
    public class TemplateConsoleTests
    {
        private static string Run(params string[] args)
        {
            var output = new StringWriter();
            TextWriter before = Console.Out;
            Console.SetOut(output);
            try
            {
                ConsoleAppBase.Main(args);
            }
            finally
            {
                Console.SetOut(before);
            }
            return output.ToString();
        }

        [Fact]
        public void Export_WritesEachTemplateBelowEntityAndGroup_AndTheZip()
        {
            using (var org = new TemplateOrg())
            {
                Guid offer = org.AddTemplate("Offer.docx", "account", "1", TemplateOrg.Docx("account", "offer"));
                Guid letter = org.AddTemplate("Letter.docx", "account", "Sales/Letters", TemplateOrg.Docx("account", "letter"));
                // A template whose entity type is empty is skipped, the others are still exported.
                org.AddTemplate("Draft.docx", "account", "1", TemplateOrg.Docx("account", "draft"));
                var data = JObject.Parse(File.ReadAllText(org.DataFile));
                ((JArray)data["records"][TemplateOrg.TemplateEntity]).Cast<JObject>().Single(t => (string)t["alvoria_name"] == "Draft.docx").Remove("alvoria_entitytype");
                File.WriteAllText(org.DataFile, data.ToString());
                string folder = Path.Combine(org.Root, "export");
                string zip = Path.Combine(org.Root, "zips", "templates.zip");

                string output = Run("-mode:export", "-folder:" + folder, "-connection:" + org.ConnectionXml(), "-zip:" + zip);

                Assert.DoesNotContain("Error:", output);
                Assert.Equal(org.Document("Offer.docx"), File.ReadAllBytes(Path.Combine(folder, "account", "1", offer.ToString("D") + "_Offer.docx")));
                Assert.True(File.Exists(Path.Combine(folder, "account", "Sales_Letters", letter.ToString("D") + "_Letter.docx")));
                using (var archive = ZipFile.OpenRead(zip))
                {
                    Assert.Equal(2, archive.Entries.Count(e => e.Name.EndsWith(".docx")));
                }
            }
        }

        [Fact]
        public void Import_CreatesNewTemplates_AndAnswersTheClashWithThePreset()
        {
            using (var org = new TemplateOrg())
            {
                org.AddTemplate("Offer.docx", "account", "1", TemplateOrg.Docx("account", "old offer"));
                string folder = Path.Combine(org.Root, "import");
                TemplateOrg.WriteDocx(Path.Combine(folder, "1"), "Offer.docx", "account", "new offer");
                TemplateOrg.WriteDocx(Path.Combine(folder, "1"), "Letter.docx", "account", "letter");

                Run("-mode:import", "-folder:" + folder, "-connection:" + org.ConnectionXml(), "-preset:CreateNew");

                var names = org.Records(TemplateOrg.TemplateEntity).Select(t => (string)t["alvoria_name"]).OrderBy(n => n).ToArray();
                Assert.Equal(new[] { "Letter.docx", "Offer(1).docx", "Offer.docx" }, names);
                Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "1", "Offer.docx")), org.Document("Offer(1).docx"));
                Assert.Equal("1", (string)org.Records(TemplateOrg.TemplateEntity).Single(t => (string)t["alvoria_name"] == "Letter.docx")["alvoria_group"]);
            }
        }

        [Fact]
        public void MissingMandatoryParameter_EndsWithItsMessageAndTheHelp()
        {
            string output = Run("-mode:export", "-connection:nothing.xml");

            Assert.Contains("Error: Required parmeter is manditory but is missing: -folder:", output);
            Assert.Contains("Command line help for Template import/export", output);
        }

        [Fact]
        public void UnknownModeOrPreset_IsRefusedBeforeAnyConnection()
        {
            string output = Run("-mode:copy", "-folder:x", "-connection:nothing.xml");

            Assert.Contains("Error: Invalid value -mode: Must be a value from the supported values.", output);
            // The importer acts on None, Yes, No and CreateNew only.
            output = Run("-mode:import", "-folder:x", "-connection:nothing.xml", "-preset:YesToAll");

            Assert.Contains("Error: Invalid value -preset: Must be a value from the supported values.", output);
        }
    }
}
