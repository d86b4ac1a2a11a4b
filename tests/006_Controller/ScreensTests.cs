using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.UserControls;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;
using static Suite.Tests.Private;

namespace Suite.Tests.Controller
{
    /// <summary>
    /// The configuration tool launched by the install framework for an organization of the
    /// in-memory CRM; its screens save the ticked fields, the edited filter XML, and apply a change set.
    /// </summary>
    public class ScreensTests : IDisposable
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "ct2-" + Guid.NewGuid().ToString("N"));
        private static readonly string Org = "org" + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// The organization: the user, its language, its role with the customization privileges
        /// the configuration needs, the account records with their telephony
        /// configuration rows, the entities the privilege checks look up; the product's install
        /// folder holds its required solution; the active profile points at the data file.
        /// </summary>
        private static string Organization()
        {
            Directory.CreateDirectory(Root);
            string user = Guid.NewGuid().ToString(), role = Guid.NewGuid().ToString();
            var metadata = new JObject { ["account"] = new JObject { ["objecttypecode"] = 1, ["primaryid"] = "accountid", ["primaryname"] = "name", ["displayname"] = "Account" } };
            foreach (string entity in new[] { "plugindataentity1", "plugindataentity2", "plugindataentity3", "plugindataentity4", "plugindataentity5", "plugindataentity6", "rolerelatedentity", "settingsentity", "settingsdetailentity", "configurationentity" })
            {
                metadata[entity] = new JObject();
            }
            var data = new JObject
            {
                ["metadata"] = metadata,
                ["records"] = JObject.Parse(@"{
  'organization': [ { 'organizationid': '" + Guid.NewGuid() + @"', 'uniquename': '" + Org + @"', 'languagecode': 1033 } ],
  'systemuser': [ { 'systemuserid': '" + user + @"', 'domainname': 'CONTOSO\\ann' } ],
  'usersettings': [ { 'systemuserid': '" + user + @"', 'uilanguageid': 1033 } ],
  'role': [ { 'roleid': '" + role + @"', 'name': 'Customizer' } ],
  'systemuserroles': [ { 'systemuserid': { '$guid': '" + user + @"' }, 'roleid': { '$guid': '" + role + @"' } } ],
  'account': [ { 'name': 'A', 'telephone1': '1' }, { 'name': 'B', 'telephone1': '2' }, { 'name': 'C' } ],
  'elsarix_applicationdatamanner': [
    { 'elsarix_sourceentityname': 'account', 'elsarix_destinedattribute': 'telephone1' },
    { 'elsarix_sourceentityname': 'account', 'elsarix_destinedattribute': 'fax' } ] }"),
            };
            // The customization privileges (create, read, write of entities, attributes and
            // relationships, web resources, import, export, publish) the configuration roles need, held globally.
            var privileges = new JArray();
            foreach (string privilege in ("270be7e3-f156 9089c97d-f056 a848ea7e-f156 3b7d51e2-f256 0b265321-f056 05b6fd12-f056 94f2faf4-f056 c099a23f-f056 " +
                "5256fde4-f056 c6183111-f156 7d823f56-f056 4e1d8ffa-f156 dabb0760-f056 a7204bc0-f056 93005357-f056 b7874600-f156").Split(' '))
            {
                privileges.Add(JObject.Parse("{ 'roleid': { '$guid': '" + role + "' }, 'privilegeid': { '$guid': '" + privilege + "-4dad-9286-3f910b415229' }, 'privilegedepthmask': 8 }"));
            }
            data["records"]["roleprivileges"] = privileges;
            string dataFile = Path.Combine(Root, "crm.json");
            File.WriteAllText(dataFile, data.ToString());
            File.Copy(Metadata.SolutionTests.SolutionZip("rollup4_managed", "1.0.0.0"), Path.Combine(Root, "rollup4_managed.zip"));

            string profile = DPRegistryController.ProfilesRegistryRoot + "\\" + Org;
            using (var key = Registry.CurrentUser.CreateSubKey(profile))
            {
                key.SetValue("ToolingConnectionEnabled", "True");
                key.SetValue("ToolingConnectionString", "DataFile=" + dataFile + @";Username=CONTOSO\ann");
                key.SetValue("OrganisationName", Org);
            }
            using (var key = Registry.CurrentUser.CreateSubKey(DPRegistryController.ApplicationRegistryRootByProduct(eProduct.CTI4CRM, eProductType.SharedService)))
            {
                key.SetValue("ActiveProfile", profile);
                key.SetValue("InstallationPath", Root);
            }
            // The plug-in test writes the dummy plug-in below TEMP, which Mono leaves unset.
            Environment.SetEnvironmentVariable("TEMP", Root);
            return dataFile;
        }

        /// <summary>The session names the shared debug log after the tool, turns debugging on and metadata to load on demand: all are put back.</summary>
        private readonly string logName = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.DebugFileName;
        private readonly bool onDemand = ALVORIA.CrmDataProvider.MetaData.MetaDataManager.Instance.LoadOnDemandRequired;

        public void Dispose()
        {
            ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.DebugFileName = logName;
            ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive = false;
            ALVORIA.CrmDataProvider.MetaData.MetaDataManager.Instance.LoadOnDemandRequired = onDemand;
            Registry.CurrentUser.DeleteSubKeyTree(DPRegistryController.ProfilesRegistryRoot + "\\" + Org, false);
            using (var key = Registry.CurrentUser.OpenSubKey(DPRegistryController.ApplicationRegistryRootByProduct(eProduct.CTI4CRM, eProductType.SharedService), true))
            {
                key?.DeleteValue("ActiveProfile", false);
                key?.DeleteValue("InstallationPath", false);
            }
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        /// <summary>
        /// From the message loop of the XmlEditorForm once it is open: types the XML into its view
        /// and saves at once, before the editor's 2 s refresh has taken the text in.
        /// </summary>
        private static void TypeAndSave(string xml)
        {
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                var editor = Application.OpenForms.OfType<XmlEditorForm>().FirstOrDefault();
                if (editor == null) return;
                timer.Stop();
                Field<XmlView>(editor, "xmlViewControl1").Text = xml;
                Field<Button>(editor, "btn_save").PerformClick();
            };
            timer.Start();
        }

        private static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void Screens_save_the_ticked_fields_and_edited_filter_and_apply_the_change_set()
        {
            string dataFile = Organization();
            // as the install handler that launches the tool does: metadata with its attributes, loaded on demand
            ALVORIA.CrmDataProvider.MetaData.MetaDataManager.Instance.LoadOnDemandRequired = true;
            // The configuration file as installed: the integration searches telephone1 and fax of the accounts.
            string configFile = Path.Combine(Root, "TelephonyIntegration_ALVORIA.xml");
            File.WriteAllText(configFile, "<NewDataSet><account><Campos_x0020_permitidos_x0020_por_x0020_integracion>telephone1,fax</Campos_x0020_permitidos_x0020_por_x0020_integracion></account></NewDataSet>");

            using (var tool = new ConfigurationForm(new[] { "CommandLineArguments", Org }))
            {
                tool.Show();
                Assert.Equal(Org, AppSession.GetInstance().Connection.InitParameters.OrganisationName);
                Find<ListBox>(tool, "entityList").SelectedItem = "account";

                // ExportViewForm, opened for the chosen entity: name shown in the quick view,
                // telephone1 also searched and read on a call, the filter edited in the XmlEditorForm.
                string[] searched = null;
                var timer = new Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.OfType<ExportViewForm>().FirstOrDefault();
                    if (form == null) return;
                    timer.Stop();
                    searched = Find<DataGridView>(form, "fieldsGrid").Rows.Cast<DataGridViewRow>().Where(r => (bool)r.Cells["customerLookupColumn"].Value).Select(r => (string)r.Cells["attributeNameColumn"].Value).ToArray();
                    foreach (DataGridViewRow field in Find<DataGridView>(form, "fieldsGrid").Rows)
                    {
                        string name = (string)field.Cells["attributeNameColumn"].Value;
                        field.Cells["quickViewColumn"].Value = name == "name" || name == "telephone1";
                        field.Cells["customerLookupColumn"].Value = field.Cells["callColumn"].Value = name == "telephone1";
                    }
                    TypeAndSave("<filter><condition attribute='statecode' /></filter>");
                    Find<Button>(form, "selectColumnsButton").PerformClick();
                    Find<Button>(form, "acceptButton").PerformClick();
                };
                timer.Start();
                Find<Button>(tool, "openButton").PerformClick();
                // the fields the configuration file searches come ticked
                Assert.Equal(new[] { "telephone1" }, searched);

                // SyncProgressForm over the change: the accounts counted through FetchXML, the
                // configuration rows of the attribute no longer searched deleted.
                Find<Button>(tool, "applyButton").PerformClick();
                var sync = Application.OpenForms.OfType<SyncProgressForm>().Single();
                var counted = Find<ListView>(sync, "resultContainer").Items[0];
                Assert.Equal(new[] { "Removed: account", "3", "3" }, counted.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                // With the test box ticked, No to "Deleting account. Are you sure?" keeps the rows.
                Find<CheckBox>(sync, "cbxOnlyTestDeletion").Checked = true;
                Dialogs.WhileAnswering(() => Click(sync, "StartDeletion"), new System.Collections.Generic.KeyValuePair<Func<Form, bool>, Action<Form>>(f => f.GetType().Name == "MessageBoxForm", no => no.DialogResult = DialogResult.No));
                Assert.Equal(new[] { "telephone1", "fax" }, JObject.Parse(File.ReadAllText(dataFile))["records"]["elsarix_applicationdatamanner"].Select(r => (string)r["elsarix_destinedattribute"]));
                Find<CheckBox>(sync, "cbxOnlyTestDeletion").Checked = false;
                // Start is hidden once a run began: its handler runs again.
                Click(sync, "StartDeletion");
            }

            var saved = new DataSet();
            saved.ReadXml(configFile);
            DataRow row = saved.Tables["account"].Rows[0];
            Assert.Equal("name,telephone1", row["Campos presentados en Consulta rapida"]);
            Assert.Equal("telephone1", row["Campos permitidos por integracion"]);
            Assert.Equal("telephone1", row["Campo recuperado cliente"]);
            Assert.Equal("1", row["ObjectTypeCode"]);
            Assert.Equal("<filter><condition attribute=\"statecode\" /></filter>", row["FiltrosBusqueda"]);

            var left = JObject.Parse(File.ReadAllText(dataFile))["records"]["elsarix_applicationdatamanner"].Select(r => (string)r["elsarix_destinedattribute"]);
            Assert.Equal(new[] { "telephone1" }, left);
        }
    }
}
