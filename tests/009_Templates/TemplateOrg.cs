using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.VariantTypes;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace Suite.Tests.Templates
{
    /// <summary>
    /// One stand-in organization for a test: its data file (templates and their annotations), a saved
    /// profile pointing at it, the connection XML the console reads, and a scratch folder.
    /// </summary>
    internal sealed class TemplateOrg : IDisposable
    {
        public const string TemplateEntity = "alvoria_belmetix_dcptemplates";
        public readonly string Root = Path.Combine(Path.GetTempPath(), "tpl-" + Guid.NewGuid().ToString("N"));
        public readonly string Profile = "Templates" + Guid.NewGuid().ToString("N");
        private readonly JObject data;

        public TemplateOrg()
        {
            Directory.CreateDirectory(Root);
            // The template entity with its state names, and the product's server solution, whose
            // version decides whether a preview image is made.
            data = JObject.Parse(@"{
  'metadata': {
    'account': { 'objecttypecode': 1, 'primaryid': 'accountid', 'primaryname': 'name', 'displayname': 'Account' },
    'alvoria_belmetix_dcptemplates': { 'objecttypecode': 10050, 'primaryid': 'alvoria_belmetix_dcptemplatesid', 'primaryname': 'alvoria_name', 'displayname': 'Template',
      'attributes': { 'alvoria_labeltemplate': 'Boolean', 'statecode': { 'type': 'State', 'options': { '0': 'Active', '1': 'Inactive' } } } } },
  'records': { 'alvoria_belmetix_dcptemplates': [], 'annotation': [],
    'solution': [ { 'solutionid': '" + Guid.NewGuid() + @"', 'uniquename': 'AutoMergeServerCore', 'version': '2018.1.0.0' } ] } }");
            Save();
            using (var key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\ALVORIA EDV-Systeme\\Profiles\\" + Profile))
            {
                key.SetValue("ToolingConnectionEnabled", "True");
                key.SetValue("ToolingConnectionString", "DataFile=" + DataFile + ";Username=tester");
                key.SetValue("OrganisationName", "org" + Profile);
            }
        }

        public string DataFile { get { return Path.Combine(Root, "crm.json"); } }

        /// <summary>The connection XML of Connect.ProvidedParameters, naming the saved profile.</summary>
        public string ConnectionXml()
        {
            string path = Path.Combine(Root, "connection.xml");
            File.WriteAllText(path, "<Connection><Registry>" + Profile + "</Registry><ConnectionDialog>false</ConnectionDialog><Parameters><Server/><Username/><Password/><Organization/><ConnectionType/></Parameters></Connection>");
            return path;
        }

        public Guid AddTemplate(string name, string entity, string group, byte[] file)
        {
            Guid id = Guid.NewGuid();
            ((JArray)data["records"][TemplateEntity]).Add(new JObject(new JProperty(TemplateEntity + "id", id.ToString()), new JProperty("alvoria_name", name),
                new JProperty("alvoria_entitytype", entity), new JProperty("alvoria_group", group), new JProperty("statecode", new JObject(new JProperty("$option", 0)))));
            ((JArray)data["records"]["annotation"]).Add(new JObject(new JProperty("annotationid", Guid.NewGuid().ToString()), new JProperty("isdocument", true), new JProperty("filename", name),
                new JProperty("documentbody", Convert.ToBase64String(file)), new JProperty("objectid", new JObject(new JProperty("$ref", TemplateEntity), new JProperty("id", id.ToString())))));
            Save();
            return id;
        }

        /// <summary>The records of a table as the organization holds them now.</summary>
        public JObject[] Records(string logicalName)
        {
            var now = JObject.Parse(File.ReadAllText(DataFile));
            return (now["records"]?[logicalName] as JArray ?? new JArray()).Cast<JObject>().ToArray();
        }

        /// <summary>The document of the template record with this name.</summary>
        public byte[] Document(string name)
        {
            string id = (string)Records(TemplateEntity).Single(t => (string)t["alvoria_name"] == name)[TemplateEntity + "id"];
            return Convert.FromBase64String((string)Records("annotation").Single(a => (string)a["objectid"]["id"] == id)["documentbody"]);
        }

        private void Save()
        {
            File.WriteAllText(DataFile, data.ToString());
        }

        /// <summary>A Word document marked as a template of the entity by its WordMailMerge property.</summary>
        public static byte[] Docx(string entity, string text)
        {
            using (var stream = new MemoryStream())
            {
                using (var doc = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
                {
                    doc.AddMainDocumentPart().Document = new DocumentFormat.OpenXml.Wordprocessing.Document(new Body(new Paragraph(new Run(new Text(text)))));
                    if (entity != null)
                    {
                        doc.AddCustomFilePropertiesPart().Properties = new Properties(new CustomDocumentProperty(new VTLPWSTR(entity)) { FormatId = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}", PropertyId = 2, Name = "WordMailMerge" });
                    }
                }
                return stream.ToArray();
            }
        }

        public static string WriteDocx(string folder, string name, string entity, string text)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            File.WriteAllBytes(path, Docx(entity, text));
            return path;
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\ALVORIA EDV-Systeme\\Profiles\\" + Profile, false);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
