namespace Suite.Tests.Metadata
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ALVORIA.CrmDataProvider;
    using ALVORIA.CrmDataProvider.MetaData;
    using CrmDataProvider.CRMWebService;
    using Microsoft.Crm.Sdk.Messages;
    using Microsoft.Xrm.Sdk.Query;
    using Xunit;

    /// <summary>Metadata, roles and privileges over a saved profile to the in-memory CRM.</summary>
    public class MetadataTests
    {
        private static readonly Guid UserId = new Guid("11111111-0000-0000-0000-000000000001");
        private static readonly Guid ReadSettings = new Guid("33333333-0000-0000-0000-000000000001"), ReadDetails = new Guid("33333333-0000-0000-0000-000000000002");

        /// <summary>A user in the root business unit, the two settings entities with their read privileges, no roles yet.</summary>
        private static ALVORIA.CrmDataProvider.ManagedConnection Organization()
        {
            const string bu = "22222222-0000-0000-0000-000000000001";
            return MetaCrm.Connect("{\"metadata\":{\"systemuserroles\":{\"isintersect\":true,\"entity1\":\"systemuser\",\"entity2\":\"role\"}},\"records\":{" +
                "\"businessunit\":[{\"businessunitid\":{\"$guid\":\"" + bu + "\"},\"name\":\"Root\"}]," +
                "\"systemuser\":[{\"systemuserid\":{\"$guid\":\"" + UserId + "\"},\"domainname\":\"CONTOSO\\\\admin\",\"fullname\":\"Admin\",\"businessunitid\":{\"$ref\":\"businessunit\",\"id\":\"" + bu + "\"}}]," +
                "\"settingsentity\":[{\"name\":\"s\"}],\"settingsdetailentity\":[{\"name\":\"d\"}]," +
                "\"privilege\":[{\"privilegeid\":{\"$guid\":\"" + ReadSettings + "\"},\"name\":\"prvReadsettingsentity\"},{\"privilegeid\":{\"$guid\":\"" + ReadDetails + "\"},\"name\":\"prvReadsettingsdetailentity\"}]}}");
        }

        private static void GrantRole(ALVORIA.CrmDataProvider.ManagedConnection conn, PrivilegeDepth depth)
        {
            var roles = Roles.CreateRole("Settings reader", conn);
            Assert.True(Roles.SetRolePrivileges(roles, new[] { new RolePrivilege((int)depth, ReadSettings), new RolePrivilege((int)depth, ReadDetails) }, conn));
            Roles.ApplyRoleToUser((SystemUser)conn.CrmCommunicator.Retrieve("systemuser", UserId, new ColumnSet(true)), roles, conn);
        }

        [Fact]
        public void Metadata_IsReadAndCached_AndARoleGivenToTheUserLetsHimReadTheSettings()
        {
            var conn = Organization();

            var metadata = MetaDataManager.Instance.GetMetaData(conn);
            Assert.Same(metadata, MetaDataManager.Instance.GetMetaData(conn));
            Assert.Equal("settingsentityid", metadata["settingsentity"].PrimaryIdAttribute);

            Dictionary<Guid, bool> missing;
            Assert.False(PrivilegeManagement.UserCanReadSettings(UserId, out missing, conn, false));
            GrantRole(conn, PrivilegeDepth.Local);

            Assert.Contains(Roles.GetRolesOfUser(UserId, conn), r => r.Name == "Settings reader");
            Assert.True(PrivilegeManagement.UserCanReadSettings(UserId, out missing, conn, false));
            Assert.Empty(missing);
        }

        [Fact]
        public void FullLoad_InTheBackground_KeepsALoadedEntityReadableMeanwhile()
        {
            var names = Enumerable.Range(0, 120).Select(i => "new_entity" + i).ToList();
            var conn = MetaCrm.Connect("{\"metadata\":{" + string.Join(",", names.Select(n => "\"" + n + "\":{}")) + "},\"records\":{}}");
            var metadata = new MetaDataCollectionRU12(conn);
            Assert.NotNull(metadata["new_entity119"]);

            metadata.LoadMetaDataAsync(false, null);
            int missed = 0;
            var until = DateTime.Now.AddMinutes(1);
            while (metadata.EntityLoadStatus != MetaDataCollectionBase.eLoadStatus.eFullLoaded && DateTime.Now < until)
                if (metadata["new_entity119"] == null)
                    missed++;

            Assert.Equal(MetaDataCollectionBase.eLoadStatus.eFullLoaded, metadata.EntityLoadStatus);
            Assert.Equal(0, missed);
        }

        [Fact]
        public void LineItemEntities_NameTheQuoteTemplatesAndDocumentLocationsAsWhatTheyAre()
        {
            var conn = MetaCrm.Connect("{\"metadata\":{\"quotetemplate\":{},\"sharepointdocumentlocation\":{}},\"records\":{}}");

            var names = MetaDataManager.Instance.GetMetaData(conn).EntitiesForLineItemCount.ToDictionary(e => e.LogicalName, e => e.DisplayName.UserLocalizedLabel.Label);

            Assert.Equal("Quote Templates", names["quotetemplate"]);
            Assert.Equal("Document Locations", names["sharepointdocumentlocation"]);
        }

        [Fact]
        public void PrivilegeCheck_RequiringGlobalDepth_ListsThePrivilegesHeldOnlyLocally()
        {
            var conn = Organization();
            GrantRole(conn, PrivilegeDepth.Local);

            Dictionary<Guid, bool> missing;
            Assert.False(PrivilegeManagement.UserCanReadSettings(UserId, out missing, conn, true));
            Assert.Equal(new[] { ReadSettings, ReadDetails }, missing.Keys);
        }
    }
}
