// Opens the service's setup screen (ServiceStatus) as its caller does, over the in-memory CRM kept in
// $SV1_DIR/crm.json (mono's csharp script under Xvfb, run in the service's output folder; see README).
// The profile needs explicit credentials (no integrated security) and a discovery address that lists
// the organization of the data file.
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.Titan.Settings;

var data = System.Environment.GetEnvironmentVariable("SV1_DIR") + "/crm.json";
Microsoft.Xrm.Tooling.Connector.InMemoryOrganizationService.Connect(data, "svc");
var profile = @"Software\ALVORIA\CrmDataProvider\Profiles\SV1Setup";
var key = Registry.CurrentUser.CreateSubKey(profile);
key.SetValue("ToolingConnectionEnabled", "True");
key.SetValue("ToolingConnectionString", "DataFile=" + data + ";Username=svc");
key.SetValue("OrganisationName", "crm");
key.SetValue("CrmDiscoveryName", "file://" + data);
key.SetValue("CrmUseIntegratedSecurity", "False");
ManagedConnection.GetManagedConnection(eProduct.TitanTFM, eProductType.TitanServerModule, profile);
var toAdd = new Dictionary<string, List<string>> { { "contact", new List<string> { "telephone1", "mobilephone" } } };
Application.Run(new SelriLor.Management.ServiceStatus(toAdd, new Dictionary<string, List<string>>(),
    ManagedConnection.Instance.InitParameters.AccessibleCrmServerNameWithOrganisation));
