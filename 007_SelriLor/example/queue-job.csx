// Prepares a run of the service (mono's csharp script, run in the service's output folder; see README):
// a saved profile pointing at the data file $SV1_DIR/crm.json, and a job queued by the service's own
// Configuration.Save under its registry root: the phone fields of contacts, old rows removed first.
using System.Collections.Generic;
using Microsoft.Win32;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Titan.Settings;

var dir = System.Environment.GetEnvironmentVariable("SV1_DIR");
var profile = @"Software\ALVORIA\CrmDataProvider\Profiles\SV1";
var key = Registry.CurrentUser.CreateSubKey(profile);
key.SetValue("ToolingConnectionEnabled", "True");
key.SetValue("ToolingConnectionString", "DataFile=" + dir + "/crm.json;Username=CONTOSO\\svc");
key.SetValue("OrganisationName", "phones");
key.SetValue("CrmDiscoveryName", "crm.example");
DPRegistryController.Product = eProduct.TitanTFM;
DPRegistryController.ProductType = eProductType.TitanServerModule;
var job = new SelriLor.Helper.Configuration();
job.InitParameters = new ALVORIA.CrmDataProvider.Helper.InitParameters(profile);
job.LogFilePath = dir;
job.DeleteExistingInfo = true;
job.ConfigToAdd = new Dictionary<string, List<string>> { { "contact", new List<string> { "telephone1", "mobilephone" } } };
job.ConfigToRemove = new Dictionary<string, List<string>>();
job.Save();
System.Console.WriteLine("queued: " + job.RegistryRoot);
