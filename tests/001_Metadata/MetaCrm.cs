namespace Suite.Tests.Metadata
{
    using System;
    using System.IO;
    using ALVORIA.CrmDataProvider;
    using ALVORIA.CrmDataProvider.Helper;
    using ALVORIA.CrmDataProvider.Titan.Settings;

    /// <summary>A saved profile (registry, file-backed under Mono) naming a data file of the in-memory CRM.</summary>
    internal static class MetaCrm
    {
        public static ManagedConnection Connect(string json)
        {
            string dataFile = Path.Combine(Path.GetTempPath(), "meta-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(dataFile, json);
            _ = ManagedConnection.Instance;
            var parameters = new InitParameters
            {
                ToolingConnectionEnabled = true,
                ToolingConnectionString = "DataFile=" + dataFile + @";Username=CONTOSO\admin",
                OrganisationName = "org" + Guid.NewGuid().ToString("N").Substring(0, 8),
            };
            string profile = parameters.SaveAsNewProfile(@"Software\ALVORIA\Tests\Profiles", "meta");
            return ManagedConnection.GetManagedConnection(eProduct.ManagedConnection, eProductType.standAloneClient, profile);
        }
    }
}
