// Opens the 001 install window over the 006 InstallStatus handler, as the product's setup does, for the
// in-memory CRM kept in $CT_DIR/crm.json; $CT_DIR is also the product's install folder (mono's csharp
// script under Xvfb, run in 006's output folder; see README). The profile is the one the tool connects with.
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Titan.Settings;

var folder = System.Environment.GetEnvironmentVariable("CT_DIR");
var profile = DPRegistryController.ProfilesRegistryRoot + @"\contoso";
var key = Registry.CurrentUser.CreateSubKey(profile);
key.SetValue("ToolingConnectionEnabled", "True");
key.SetValue("ToolingConnectionString", "DataFile=" + folder + "/crm.json;Username=CONTOSO\\ann");
key.SetValue("OrganisationName", "contoso");
// the window and the installers work on the server type, the configuration tool's session on SharedService
foreach (var type in new[] { eProductType.server, eProductType.SharedService })
{
    var app = Registry.CurrentUser.CreateSubKey(DPRegistryController.ApplicationRegistryRootByProduct(eProduct.CTI4CRM, type));
    app.SetValue("ActiveProfile", profile);
    app.SetValue("InstallationPath", folder);
}
var window = new InstallStatus().CreateInstallStatusWindow(eProduct.CTI4CRM);
// Mono leaves the window disabled after a dialog that its loading or install thread showed over it
var timer = new Timer { Interval = 500 };
timer.Tick += (s, e) => { if (!window.Enabled && Application.OpenForms.Cast<Form>().Count(f => f.Visible) == 1) window.Enabled = true; };
timer.Start();
Application.Run(window);
