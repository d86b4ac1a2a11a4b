namespace Suite.Tests.Metadata
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Reflection;
    using System.Linq;
    using ALVORIA.CrmDataProvider;
    using ALVORIA.CrmDataProvider.Helper;
    using ALVORIA.CrmDataProvider.MetaData;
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
                OrganisationName = Path.GetFileNameWithoutExtension(dataFile),
            };
            string profile = parameters.SaveAsNewProfile(@"Software\ALVORIA\Tests\Profiles", "meta");
            return ManagedConnection.GetManagedConnection(eProduct.ManagedConnection, eProductType.standAloneClient, profile);
        }

        /// <summary>An organization whose user holds, through one role, every privilege on the given entities at global depth.</summary>
        public static string Administered(params string[] entities)
        {
            string user = Guid.NewGuid().ToString(), role = Guid.NewGuid().ToString();
            var privileges = entities.SelectMany(e => new[] { "Create", "Read", "Write", "Delete", "Assign", "Share", "Append", "AppendTo" }.Select(t => new { Id = Guid.NewGuid(), Name = "prv" + t + e })).ToList();
            // and the organization-wide privileges, whose ids are fixed in every organization
            var wellKnown = (IDictionary)typeof(PrivilegeManagement).GetMethod("GetIdentifiedPrivilegeKeyValuePairs", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            privileges.AddRange(wellKnown.Keys.Cast<object>().Select(k => new { Id = (Guid)wellKnown[k], Name = k.ToString() }));
            return "{\"metadata\":{\"systemuserroles\":{\"isintersect\":true,\"entity1\":\"systemuser\",\"entity2\":\"role\"}," + string.Join(",", entities.Select(e => "\"" + e + "\":{}")) + "},\"records\":{"
                + "\"systemuser\":[{\"systemuserid\":{\"$guid\":\"" + user + "\"},\"domainname\":\"CONTOSO\\\\admin\",\"fullname\":\"Admin\"}],"
                + "\"usersettings\":[{\"systemuserid\":{\"$guid\":\"" + user + "\"},\"uilanguageid\":1033}],"
                + "\"role\":[{\"roleid\":{\"$guid\":\"" + role + "\"},\"name\":\"System Administrator\"}],"
                + "\"systemuserroles\":[{\"systemuserid\":{\"$guid\":\"" + user + "\"},\"roleid\":{\"$guid\":\"" + role + "\"}}],"
                + "\"privilege\":[" + string.Join(",", privileges.Select(p => "{\"privilegeid\":{\"$guid\":\"" + p.Id + "\"},\"name\":\"" + p.Name + "\"}")) + "],"
                + "\"roleprivileges\":[" + string.Join(",", privileges.Select(p => "{\"roleid\":{\"$guid\":\"" + role + "\"},\"privilegeid\":{\"$guid\":\"" + p.Id + "\"},\"privilegedepthmask\":8}")) + "]}}";
        }
    }
}
