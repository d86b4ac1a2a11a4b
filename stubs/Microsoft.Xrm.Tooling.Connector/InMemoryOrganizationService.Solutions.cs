// Stand-in, not the real library (the CRM tooling connector is not served on NuGet): solution, user and
// organization requests of the in-memory organization service. A solution import reads the manifest
// (solution.xml) of the zip and keeps solution, publisher and importjob rows; customizations are not
// applied. An export writes a zip with the manifest of a solution row and its component rows.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace Microsoft.Xrm.Tooling.Connector
{
    public sealed partial class InMemoryOrganizationService
    {
        /// <summary>Runs the request at once and keeps the outcome in a completed asyncoperation row.</summary>
        private Guid ExecuteAsync(OrganizationRequest request)
        {
            var operation = new Entity("asyncoperation");
            operation["name"] = request.RequestName;
            operation["operationtype"] = new OptionSetValue(request.RequestName == "ImportSolution" ? 3 : 0);
            operation["statecode"] = new OptionSetValue(3);
            operation["ownerid"] = new EntityReference("systemuser", UserId);
            try
            {
                Execute(request);
                operation["statuscode"] = new OptionSetValue(30);
            }
            catch (FaultException<OrganizationServiceFault> fault)
            {
                operation["statuscode"] = new OptionSetValue(31);
                operation["message"] = fault.Detail.Message;
                operation["errorcode"] = fault.Detail.ErrorCode;
            }
            return Create(operation);
        }

        private Guid ImportSolution(byte[] customizationFile, Guid importJobId)
        {
            XElement manifest;
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(customizationFile ?? new byte[0]), ZipArchiveMode.Read))
                using (var stream = zip.GetEntry("solution.xml").Open())
                    manifest = XDocument.Load(stream).Root.Element("SolutionManifest");
                if (manifest == null || (string)manifest.Element("UniqueName") == null) throw new InvalidDataException("solution.xml has no SolutionManifest/UniqueName.");
            }
            catch (Exception ex) when (ex is InvalidDataException || ex is NullReferenceException || ex is System.Xml.XmlException)
            {
                throw Fault(unchecked((int)0x80048060), "The import file is invalid: " + ex.Message);
            }
            string uniqueName = (string)manifest.Element("UniqueName");
            string friendlyName = (string)manifest.Element("LocalizedNames")?.Elements("LocalizedName").FirstOrDefault()?.Attribute("description") ?? uniqueName;
            string version = (string)manifest.Element("Version") ?? "1.0.0.0";
            DateTime started = DateTime.UtcNow;

            var publisherXml = manifest.Element("Publisher");
            string publisherName = (string)publisherXml?.Element("UniqueName") ?? "DefaultPublisher";
            var publisher = Data.Rows("publisher").Values.FirstOrDefault(p => string.Equals(p.GetAttributeValue<string>("uniquename"), publisherName, StringComparison.OrdinalIgnoreCase));
            Guid publisherId = publisher?.Id ?? Create(new Entity("publisher")
            {
                ["uniquename"] = publisherName,
                ["friendlyname"] = (string)publisherXml?.Element("LocalizedNames")?.Elements("LocalizedName").FirstOrDefault()?.Attribute("description") ?? publisherName,
                ["customizationprefix"] = (string)publisherXml?.Element("CustomizationPrefix"),
            });

            var solution = Data.Rows("solution").Values.FirstOrDefault(s => string.Equals(s.GetAttributeValue<string>("uniquename"), uniqueName, StringComparison.OrdinalIgnoreCase));
            var values = new Entity("solution")
            {
                ["uniquename"] = uniqueName,
                ["friendlyname"] = friendlyName,
                ["version"] = version,
                ["ismanaged"] = (string)manifest.Element("Managed") == "1",
                ["publisherid"] = new EntityReference("publisher", publisherId) { Name = publisherName },
                ["installedon"] = started,
            };
            if (solution == null) Create(values);
            else { values.Id = solution.Id; Update(values); }

            var job = new Entity("importjob", importJobId == Guid.Empty ? Guid.NewGuid() : importJobId)
            {
                ["solutionname"] = uniqueName,
                ["name"] = "Customizations",
                ["progress"] = 100d,
                ["startedon"] = started,
                ["completedon"] = DateTime.UtcNow,
                ["data"] = new XElement("importexportxml", new XAttribute("progress", "100"), new XAttribute("processed", "true"),
                    new XElement("solutionManifests", new XElement("solutionManifest", new XAttribute("languagecode", "1033"),
                        new XAttribute("id", uniqueName), new XAttribute("LocalizedName", friendlyName), new XAttribute("processed", "true"),
                        new XElement("UniqueName", uniqueName), new XElement("Version", version),
                        new XElement("result", new XAttribute("result", "success"), new XAttribute("errorcode", "0"), new XAttribute("errortext", ""))))).ToString(SaveOptions.DisableFormatting),
            };
            if (Data.Rows("importjob").ContainsKey(job.Id)) Delete("importjob", job.Id);
            Create(job);
            return job.Id;
        }

        private Entity SolutionNamed(string uniqueName)
        {
            var solution = Data.Rows("solution").Values.FirstOrDefault(s => string.Equals(s.GetAttributeValue<string>("uniquename"), uniqueName, StringComparison.OrdinalIgnoreCase));
            if (solution == null)
                throw Fault(unchecked((int)0x8004F021), "The solution " + uniqueName + " does not exist.");
            return solution;
        }

        private Guid AddSolutionComponent(Guid componentId, int componentType, string solutionUniqueName)
        {
            var solution = SolutionNamed(solutionUniqueName);
            var existing = Data.Rows("solutioncomponent").Values.FirstOrDefault(c => c.GetAttributeValue<EntityReference>("solutionid")?.Id == solution.Id && c.GetAttributeValue<Guid>("objectid") == componentId);
            if (existing != null) return existing.Id;
            return Create(new Entity("solutioncomponent")
            {
                ["solutionid"] = solution.ToEntityReference(),
                ["objectid"] = componentId,
                ["componenttype"] = new OptionSetValue(componentType),
            });
        }

        private byte[] ExportSolution(string uniqueName, bool managed)
        {
            var solution = SolutionNamed(uniqueName);
            var publisher = solution.GetAttributeValue<EntityReference>("publisherid");
            var components = Data.Rows("solutioncomponent").Values.Where(c => c.GetAttributeValue<EntityReference>("solutionid")?.Id == solution.Id)
                .Select(c => new XElement("RootComponent", new XAttribute("type", c.GetAttributeValue<OptionSetValue>("componenttype")?.Value ?? 0), new XAttribute("id", c.GetAttributeValue<Guid>("objectid").ToString("B"))));
            var manifest = new XDocument(new XElement("ImportExportXml", new XAttribute("version", Data.Version),
                new XElement("SolutionManifest",
                    new XElement("UniqueName", solution.GetAttributeValue<string>("uniquename")),
                    new XElement("LocalizedNames", new XElement("LocalizedName", new XAttribute("description", solution.GetAttributeValue<string>("friendlyname") ?? uniqueName), new XAttribute("languagecode", "1033"))),
                    new XElement("Version", solution.GetAttributeValue<string>("version") ?? "1.0.0.0"),
                    new XElement("Managed", managed ? "1" : "0"),
                    new XElement("Publisher", new XElement("UniqueName", publisher?.Name ?? "DefaultPublisher")),
                    new XElement("RootComponents", components))));
            var memory = new MemoryStream();
            using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
            {
                Write(zip, "solution.xml", manifest);
                Write(zip, "customizations.xml", new XDocument(new XElement("ImportExportXml", new XElement("Entities"))));
                Write(zip, "[Content_Types].xml", new XDocument(new XElement(XName.Get("Types", "http://schemas.openxmlformats.org/package/2006/content-types"),
                    new XElement(XName.Get("Default", "http://schemas.openxmlformats.org/package/2006/content-types"), new XAttribute("Extension", "xml"), new XAttribute("ContentType", "application/octet-stream")))));
            }
            return memory.ToArray();
        }

        private static void Write(ZipArchive zip, string name, XDocument document)
        {
            using (var stream = zip.CreateEntry(name).Open())
                document.Save(stream);
        }

        /// <summary>Languages: the organization's base language and the rows of languagelocale.</summary>
        private int[] AvailableLanguages()
        {
            return new[] { Organization.GetAttributeValue<int?>("languagecode") }
                .Concat(Data.Rows("languagelocale").Values.Select(l => l.GetAttributeValue<int?>("localeid")))
                .Where(l => l.HasValue).Select(l => l.Value).Distinct().ToArray();
        }

        /// <summary>Enabled users with the access mode asked; available = the organization's licensecount less those.</summary>
        private OrganizationResponse LicenseInfo(int accessMode)
        {
            int granted = Data.Rows("systemuser").Values.Count(u => !u.GetAttributeValue<bool>("isdisabled") && (u.GetAttributeValue<OptionSetValue>("accessmode")?.Value ?? 0) == accessMode);
            int licences = Organization.GetAttributeValue<int?>("licensecount") ?? granted;
            return Response(new RetrieveLicenseInfoResponse(), "GrantedLicenseCount", granted, "AvailableCount", Math.Max(0, licences - granted));
        }

        private Entity UserSettings(Guid userId, ColumnSet columns)
        {
            var settings = Data.Rows("usersettings").Values.FirstOrDefault(s => QueryEngine.Compare(QueryEngine.Get(s, "systemuserid"), userId) == 0);
            if (settings == null) throw NotFound("usersettings", userId);
            return Project(settings, columns);
        }

        /// <summary>Access rights of a user on a record: the privileges of the user's roles on its entity.</summary>
        private AccessRights PrincipalAccess(EntityReference target, EntityReference principal)
        {
            Find(target.LogicalName, target.Id);
            string schemaName = (string)Data.Hint(target.LogicalName)?["schemaname"] ?? target.LogicalName;
            var held = UserPrivileges(principal.Id).Select(p => Data.Rows("privilege").TryGetValue(p.PrivilegeId, out var row) ? row.GetAttributeValue<string>("name") : null);
            var rights = AccessRights.None;
            var byType = new[] { AccessRights.CreateAccess, AccessRights.ReadAccess, AccessRights.WriteAccess, AccessRights.DeleteAccess, AccessRights.AssignAccess, AccessRights.ShareAccess, AccessRights.AppendAccess, AccessRights.AppendToAccess };
            for (int i = 0; i < PrivilegeTypes.Length; i++)
                if (held.Any(n => string.Equals(n, "prv" + PrivilegeTypes[i] + schemaName, StringComparison.OrdinalIgnoreCase)))
                    rights |= byType[i];
            return rights;
        }

        private Microsoft.Xrm.Sdk.Metadata.OneToManyRelationshipMetadata Relationship(string schemaName)
        {
            var found = Data.EntityNames.SelectMany(Lookups).FirstOrDefault(r => string.Equals(r.SchemaName, schemaName, StringComparison.OrdinalIgnoreCase));
            if (found == null) throw Fault(unchecked((int)0x80040217), "Could not find relationship " + schemaName + ".");
            return found;
        }
    }
}
