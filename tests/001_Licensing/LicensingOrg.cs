using System;
using System.IO;
using System.Linq;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.Titan.Settings;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace Suite.Tests.Licensing
{
    /// <summary>
    /// One stand-in organization for a licensing test: a data file holding two product settings
    /// records (RecordManager, Docflow) and the signed-in user, a saved profile pointing at it, and
    /// the connection the programs get from that profile.
    /// </summary>
    internal sealed class LicensingOrg : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "lic-" + Guid.NewGuid().ToString("N"));
        // Lower case: Mono's registry lists key names in lower case, and the login dialog matches them.
        public readonly string Profile = @"Software\ALVORIA\CrmDataProvider\Profiles\lic" + Guid.NewGuid().ToString("N");
        private readonly string app = @"Software\ALVORIA\CrmDataProvider\RecordManagerProductEdition";
        public readonly ManagedConnection Connection;

        public LicensingOrg(eProduct product = eProduct.RecordManager)
        {
            Directory.CreateDirectory(Root);
            string user = Guid.NewGuid().ToString();
            File.WriteAllText(DataFile, JObject.Parse(@"{ 'metadata': {}, 'records': {
  'systemuser': [ { 'systemuserid': { '$guid': '" + user + @"' }, 'domainname': 'CONTOSO\\admin', 'fullname': 'Admin' } ],
  'usersettings': [ { 'systemuserid': { '$guid': '" + user + @"' }, 'uilanguageid': 1033, 'localeid': 1033 } ],
  'alvoria_settings': [
    { 'alvoria_settingsid': { '$guid': '" + Guid.NewGuid() + @"' }, 'alvoria_key': 'RecordManager', 'alvoria_type': 'ProductEdition' },
    { 'alvoria_settingsid': { '$guid': '" + Guid.NewGuid() + @"' }, 'alvoria_key': 'Docflow', 'alvoria_type': 'ProductEdition' } ],
  'alvoria_settingskeyvalue': [] } }").ToString());
            using (var key = Registry.CurrentUser.CreateSubKey(Profile))
            {
                key.SetValue("ToolingConnectionEnabled", "True");
                key.SetValue("ToolingConnectionString", "DataFile=" + DataFile + @";Username=CONTOSO\admin");
                key.SetValue("OrganisationName", "crm");
            }
            // The product's active profile, which the program's start reads.
            using (var key = Registry.CurrentUser.CreateSubKey(app))
                key.SetValue("ActiveProfile", Profile);
            Connection = ManagedConnection.GetManagedConnection(product, eProductType.ProductEdition, Profile);
            SettingsEntity.InvalidateCache(Connection);
            Connection.ResetLicense();
        }

        public string DataFile { get { return Path.Combine(Root, "crm.json"); } }

        /// <summary>The key/value rows of the settings records as the organization holds them now.</summary>
        public JObject[] Values()
        {
            var now = JObject.Parse(File.ReadAllText(DataFile));
            return (now["records"]?["alvoria_settingskeyvalue"] as JArray ?? new JArray()).Cast<JObject>().ToArray();
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Profile, false);
            using (var key = Registry.CurrentUser.CreateSubKey(app))
                key.DeleteValue("ActiveProfile", false);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
