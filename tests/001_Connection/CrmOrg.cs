using System;
using System.IO;
using System.Linq;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Titan.Settings;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace Suite.Tests.Connection
{
    /// <summary>
    /// One stand-in organization for a test: its data file (a user, a settings container with its
    /// values), and a saved profile below the program's profile root pointing at it.
    /// </summary>
    internal sealed class CrmOrg : IDisposable
    {
        public static readonly Guid UserId = new Guid("5d1b3c49-1c7e-4b8a-9b0e-0a7d1c2e3f41");
        public readonly string Root = Path.Combine(Path.GetTempPath(), "conn-" + Guid.NewGuid().ToString("N"));
        public readonly string Name = "org" + Guid.NewGuid().ToString("N");
        public readonly string Profile;
        private readonly JObject data;

        public CrmOrg(int uiLanguageId = 1033)
        {
            Directory.CreateDirectory(Root);
            Guid settings = Guid.NewGuid();
            data = JObject.Parse(@"{
  'metadata': { 'account': { 'objecttypecode': 1, 'primaryid': 'accountid', 'primaryname': 'name' } },
  'records': {
    'organization': [ { 'organizationid': '" + Guid.NewGuid() + @"', 'name': 'Contoso', 'uniquename': '" + Name + @"' } ],
    'systemuser': [ { 'systemuserid': '" + UserId + @"', 'domainname': 'CONTOSO\\ann', 'fullname': 'Ann Smith' } ],
    'usersettings': [ { 'systemuserid': '" + UserId + @"', 'uilanguageid': " + uiLanguageId + @" } ],
    'alvoria_settings': [ { 'alvoria_settingsid': '" + settings + @"', 'alvoria_key': 'DocumentsCorePack', 'alvoria_type': 'server' } ],
    'alvoria_settingskeyvalue': [ { 'alvoria_settingskeyvalueid': '" + Guid.NewGuid() + @"', 'alvoria_key': 'TemplateFolder', 'alvoria_value': 'Templates',
      'alvoria_settingsid': { '$ref': 'alvoria_settings', 'id': '" + settings + @"' } } ],
    'account': [] } }");
            Save();
            Profile = SaveProfile("DataFile=" + DataFile + @";Username=CONTOSO\ann");
        }

        public string DataFile { get { return Path.Combine(Root, "crm.json"); } }

        /// <summary>Writes a profile as the login dialog leaves it: tooling connection on, with its string.</summary>
        public string SaveProfile(string toolingConnectionString)
        {
            string profile = DPRegistryController.ProfilesRegistryRoot + "\\" + Name;
            using (var key = Registry.CurrentUser.CreateSubKey(profile))
            {
                key.SetValue("ToolingConnectionEnabled", "True");
                key.SetValue("ToolingConnectionString", toolingConnectionString);
                key.SetValue("OrganisationName", Name);
            }
            return profile;
        }

        public ManagedConnection Connect()
        {
            return ManagedConnection.GetManagedConnection(eProduct.DocumentsCorePack, eProductType.client, Profile);
        }

        public void Add(string logicalName, JObject record)
        {
            var table = (JArray)data["records"][logicalName] ?? (JArray)(data["records"][logicalName] = new JArray());
            table.Add(record);
            Save();
        }

        /// <summary>The records of a table as the organization holds them now.</summary>
        public JObject[] Records(string logicalName)
        {
            var now = JObject.Parse(File.ReadAllText(DataFile));
            return (now["records"]?[logicalName] as JArray ?? new JArray()).Cast<JObject>().ToArray();
        }

        private void Save()
        {
            File.WriteAllText(DataFile, data.ToString());
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Profile, false);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
