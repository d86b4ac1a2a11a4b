/*
 * Builds sets of CRM privilege ids that a feature needs, checks those sets against a user's role
 * privileges, grants or removes privileges on every role, and tests whether the current account
 * can register a plugin assembly. Each Get...Privileges method resolves ids in one of three ways:
 * from the fixed PrivilegeId-to-Guid table, from entity metadata through GetPrivilegeId, or from a
 * direct RetrieveEntityRequest through RetrievePrivilegeId. It collects them into a Guid-to-bool
 * dictionary whose flag means the privilege must be held at Global depth. The public
 * UserHas/UserCan methods pass such a set to PopulateMissingPrivileges, which asks the server once
 * per privilege and returns the ones the user lacks. ParseMissingPrivileges turns those ids into
 * names from the static knownPrivileges map. That map is seeded from the enum table on first use
 * and grows with every metadata lookup, so the text it produces depends on which lookups have
 * already run.
 */
namespace ALVORIA.CrmDataProvider.MetaData {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Crm.Sdk.Messages;
    using Microsoft.Xrm.Sdk;
    using Microsoft.Xrm.Sdk.Messages;
    using Microsoft.Xrm.Sdk.Metadata;
    using Microsoft.Xrm.Sdk.Metadata.Query;
    using Microsoft.Xrm.Sdk.Query;
    using PerfectLinq;
    using ALVORIA.CrmDataProvider.Helper;
    using ALVORIA.CrmDataProvider.PerfectCoding;
    using ALVORIA.CrmDataProvider.Plugins;

    
    /// <summary>
    /// Holds no instance state. Every method works through the two static dictionaries below and
    /// the ManagedConnection passed in. The exceptions are GetUserAccessMask and the debug output,
    /// which go through ManagedConnection.Instance instead, so those calls may reach a different
    /// connection than the one a caller supplied elsewhere.
    /// </summary>
    public static class PrivilegeManagement
    {
        /// <summary>
        /// Entity logical names used as the LogicalName of metadata lookups. Each value must match
        /// an entity in the target organization. If one does not, GetPrivilegeId yields Guid.Empty
        /// and the privilege drops out of its set without notice, while RetrievePrivilegeId lets
        /// the server's failure propagate to its caller.
        /// </summary>
        private const string PluginDataEntityName1 = "plugindataentity1";
        private const string PluginDataEntityName2 = "plugindataentity2";
        private const string PluginDataEntityName3 = "plugindataentity3";
        private const string PluginDataEntityName4 = "plugindataentity4";
        private const string PluginDataEntityName5 = "plugindataentity5";
        private const string PluginDataEntityName6 = "plugindataentity6";
        /// <summary>
        /// Read on this entity is required by the license set, the AMPS read set and the basic read
        /// set, so renaming it changes all three checks at once.
        /// </summary>
        private const string LicenseEntityName = "licenseentity";
        /// <summary>
        /// Requested with all seven privilege types in GetDPSRolePrivileges, alongside the role
        /// entity itself; it appears in no other set.
        /// </summary>
        private const string RoleRelatedEntityName = "rolerelatedentity";
        /// <summary>
        /// The settings entity contributes only Write to the config set, but Read to the settings,
        /// AMPS and basic read sets. The detail entity below is required with seven types in the
        /// config set.
        /// </summary>
        private const string SettingsEntityName = "settingsentity";
        private const string SettingsDetailEntityName = "settingsdetailentity";
        /// <summary>
        /// Appears only in the AMPS read set.
        /// </summary>
        private const string AmpsEntityName = "ampsentity";
        /// <summary>
        /// The four shared-read entities appear in both the AMPS read set and the basic read set,
        /// always with Read only.
        /// </summary>
        private const string SharedReadEntityName1 = "sharedreadentity1";
        private const string SharedReadEntityName2 = "sharedreadentity2";
        private const string SharedReadEntityName3 = "sharedreadentity3";
        private const string SharedReadEntityName4 = "sharedreadentity4";
        /// <summary>
        /// These three entities are required only by the basic read set and distinguish it from the
        /// AMPS set.
        /// </summary>
        private const string VELTEVIKBasicEntityName1 = "dcpbasicentity1";
        private const string VELTEVIKBasicEntityName2 = "dcpbasicentity2";
        private const string VELTEVIKBasicEntityName3 = "dcpbasicentity3";
        /// <summary>
        /// Both template entities are used only by GetTemplateReadPrivileges.
        /// </summary>
        private const string TemplateEntityName1 = "templateentity1";
        private const string TemplateEntityName2 = "templateentity2";

        /// <summary>
        /// Maps privilege ids to display names for ParseMissingPrivileges. The static constructor
        /// seeds it with the enum member names. GetPrivilegeId and RetrievePrivilegeId add server
        /// names as they see new ids. Entries are only ever added, never removed or replaced, so
        /// the first name recorded for an id wins.
        /// </summary>
        private static Dictionary<Guid, string> knownPrivileges = new Dictionary<Guid, string>();

        /// <summary>
        /// Null until GetIdentifiedPrivilegeKeyValuePairs first runs; after that it holds the fixed
        /// enum-to-Guid table and is never rebuilt.
        /// </summary>
        private static Dictionary<PrivilegeManagement.PrivilegeId, Guid> identifiedPrivileges = null;

        /// <summary>
        /// Runs once, before the first use of any member, and copies the enum table into
        /// knownPrivileges. This lets ParseMissingPrivileges name the well-known privileges even
        /// when no metadata lookup has happened yet. An exception here would make every later
        /// access to the class fail with TypeInitializationException.
        /// </summary>
        static PrivilegeManagement()
        {
            foreach (KeyValuePair<PrivilegeManagement.PrivilegeId, System.Guid> identifiedKeyValuePair in 
                PrivilegeManagement.GetIdentifiedPrivilegeKeyValuePairs())
            {
                // The guard keeps Add from throwing if two enum members were ever given the same
                // Guid; the first member's name would then be the one shown.
                if (!PrivilegeManagement.knownPrivileges.ContainsKey(identifiedKeyValuePair.Value))
                {
                    // The stored text is the enum member name as written, for example
                    // "prvMailMerge", not a name from the server.
                    PrivilegeManagement.knownPrivileges.Add(
                        identifiedKeyValuePair.Value, identifiedKeyValuePair.Key.ToString());
                }
            }
        }

        /// <summary>
        /// Parses the missing privileges.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <returns></returns>
        public static string ParseMissingPrivileges(
            IEnumerable<KeyValuePair<Guid, bool>> items)
        {
            // Only the keys are used and the global-depth flags are dropped. This lets a
            // missing-privilege dictionary from PopulateMissingPrivileges or an outFailedPrivilges
            // argument be passed in unchanged.
            return PrivilegeManagement.ParseMissingPrivileges(items.Select(x => x.Key));
        }

        /// <summary>
        /// Parses the missing privileges.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <returns></returns>
        public static string ParseMissingPrivileges(
            IEnumerable<Guid> items)
        {
            // Walks knownPrivileges rather than items, so the output follows the dictionary's
            // enumeration and not the caller's order. Ids with no recorded name are dropped
            // silently. Example: items holding the prvMailMerge id and one id never seen by a
            // lookup gives text naming only prvMailMerge. items is enumerated once per known
            // entry, so a lazy sequence is re-evaluated each time.
            return knownPrivileges.Where(x => items.Contains(x.Key)).Select(x => x.Value).ToCSV(Delimiter.Comma, false, int.MaxValue);
        }

        /// <summary>
        /// Builds the table on the first call and returns the same dictionary on every later call.
        /// Both the static constructor and GetIdentifiedPrivilege read it through this method.
        /// </summary>
        private static Dictionary<PrivilegeManagement.PrivilegeId, Guid> GetIdentifiedPrivilegeKeyValuePairs()
        {
            if (PrivilegeManagement.identifiedPrivileges == null)
            {
                PrivilegeManagement.identifiedPrivileges = new Dictionary<PrivilegeManagement.PrivilegeId, Guid>();
                // Every PrivilegeId member gets exactly one Add here, in declaration order. A
                // second Add with an existing key would throw ArgumentException and, because the
                // static constructor calls this method, break the whole class. A new enum member
                // needs its own line here, or GetIdentifiedPrivilege returns Guid.Empty for it.
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvReadOptionSet, new Guid("97d64b25-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvPublishCustomization, new Guid("c099A23f-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvDeleteEntity, new Guid("54d43fb8-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvBulkEdit, new Guid("d7f3dfe1-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvWriteOptionSet, new Guid("1858019a-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvDeleteCustomization, new Guid("7cf616a4-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvReadOwnCalendar, new Guid("f13ab810-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvDeleteRelationship, new Guid("007f3930-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvWriteEntity, new Guid("93005357-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvSendInviteForLive, new Guid("1501e5f7-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvWriteCustomization, new Guid("a7204bc0-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvBrowseAvailability, new Guid("e7c5a2f7-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvExportToExcel, new Guid("6a17d67a-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvQuickCreate, new Guid("f35858f7-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvReadAttribute, new Guid("5256fde4-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvISVExtensions, new Guid("05b6fd12-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvGoMobile, new Guid("74030df6-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvPublishOrgReport, new Guid("23298c27-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvOverrideCreatedOnCreatedBy, new Guid("f74650e6-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvExportCustomization, new Guid("0b265321-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvUseInternetMarketing, new Guid("24fe6dfe-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvWriteOwnCalendar, new Guid("09ec8d57-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvMailMerge, new Guid("54b9c0e4-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvReadLicense, new Guid("5fd87f13-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvCreateCustomization, new Guid("6afd00a2-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvDeleteAuditPartitions, new Guid("d51f40f7-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvDeleteOwnCalendar, new Guid("f5ee2429-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvWriteBusinessClosureCalendar, new Guid("cb109aa3-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvReadEntity, new Guid("7d823f56-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvPrint, new Guid("78e41f7f-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvReadDeletedEntityAudit, new Guid("9e5d20e2-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvWebMailMerge, new Guid("83071ff9-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvReadAuditPartitions, new Guid("0ef3a65c-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvCreateEntity, new Guid("9089c97d-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvDeleteAttribute, new Guid("e4b3cfbb-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvWriteAttribute, new Guid("dabb0760-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvActOnBehalfOfAnotherUser, new Guid("02d6fa82-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvWorkflowExecution, new Guid("d15cf64c-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvImportCustomization, new Guid("94f2faf4-f056-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvAllowQuickCampaign, new Guid("3b064020-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvReadRelationship, new Guid("4e1d8ffa-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvCreateAttribute, new Guid("270be7e3-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvAddressBook, new Guid("2cd7e6df-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvReadCustomization, new Guid("c6183111-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvCreateOptionSet, new Guid("32055fd6-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvSendAsUser, new Guid("6647fe49-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvTurnDevErrorsOnOff, new Guid("78e13704-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvCreateRelationship, new Guid("a848ea7e-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvConfigureInternetMarketing, new Guid("1ecce6ca-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvCreateOwnCalendar, new Guid("ae06de3d-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvSyncToOutlook, new Guid("49595f47-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvWriteRelationship, new Guid("b7874600-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvPromoteToAdmin, new Guid("c3d6f682-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvPublishRSReport, new Guid("da30ed28-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvMerge, new Guid("6cf925ec-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvLanguageSettings, new Guid("d0fff159-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvSearchAvailability, new Guid("0da8fa6e-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvBulkDelete, new Guid("adf63f45-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvDeleteOptionSet, new Guid("e85f7159-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvGoOffline, new Guid("47825dd1-f156-4dad-9286-3f910b415229"));
                PrivilegeManagement.identifiedPrivileges.Add(
                    PrivilegeManagement.PrivilegeId.prvCreateWebResource, new Guid("3b7d51e2-f256-4dad-9286-3f910b415229"));

            }

            // The dictionary is handed out by reference, so any caller that changed it would
            // change the table for all later lookups.
            return PrivilegeManagement.identifiedPrivileges;
        }

        /// <summary>
        /// Updates the privilege dictionary
        /// </summary>
        /// <param name="inPrivilegeDictionary">The in privilege dictionary.</param>
        /// <param name="inPrivilegeID">The in privilege ID.</param>
        /// <param name="inIsPrivilegeGlobal">if set to <c>true</c> [in is privilege global].</param>
        private static void UpdatePrivilegeDictionary(Dictionary<Guid, bool> inPrivilegeDictionary, Guid inPrivilegeID, bool inIsPrivilegeGlobal)
        {
            // Guid.Empty is what every lookup method returns on failure. Skipping it means an
            // unresolved privilege is left out of the set instead of being checked or granted as
            // an empty id.
            if (inPrivilegeID == Guid.Empty) return;
            // The first value wins. Example: adding id X with true and then X with false leaves X
            // mapped to true. A set therefore keeps the depth flag of whichever call inserted the
            // id first.
            if (inPrivilegeDictionary.ContainsKey(inPrivilegeID)) return;
            inPrivilegeDictionary.Add(inPrivilegeID, inIsPrivilegeGlobal);
        }

        /// <summary>
        /// Updates the privilege dictionary
        /// </summary>
        /// <param name="inPrivilegeDictionary">The in privilege dictionary.</param>
        /// <param name="inPrivilegeDictionaryToAdd">The in privilege dictionary to add.</param>
        private static void UpdatePrivilegeDictionary(
            Dictionary<Guid, bool> inPrivilegeDictionary, 
            Dictionary<Guid, bool> inPrivilegeDictionaryToAdd)
        {
            // Merges another set with the same first-wins rule, so entries already in
            // inPrivilegeDictionary keep their flags and Guid.Empty keys are skipped.
            foreach (var kvp in inPrivilegeDictionaryToAdd)
            {
                UpdatePrivilegeDictionary(inPrivilegeDictionary, kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Resolves an enum member to its Guid through the fixed table. It makes no server call and
        /// needs no connection, which is why the mail merge and VELTEVIK sets can name these
        /// privileges without metadata.
        /// </summary>
        private static System.Guid GetIdentifiedPrivilege(PrivilegeId inPrivilegeID)
        {
            if (PrivilegeManagement.GetIdentifiedPrivilegeKeyValuePairs().ContainsKey(inPrivilegeID))
            {
                return PrivilegeManagement.GetIdentifiedPrivilegeKeyValuePairs()[inPrivilegeID];
            }

            // Every current enum member has a table entry, so this fallback is only reached for a
            // member added without one. UpdatePrivilegeDictionary then ignores the result.
            return Guid.Empty;
        }

        /// <summary>
        /// Gets the effective access rights that a user has for a given record.
        /// </summary>
        /// <param name="targetEntity">The target entity.</param>
        /// <returns></returns>
        public static AccessRights GetUserAccessMask(EntityReference targetEntity)
        {
            // Asks the server for the rights of the current CRM user, not of an arbitrary user, on
            // one record. Both the principal id and the request go through
            // ManagedConnection.Instance rather than a caller-supplied connection.
            var request = new RetrievePrincipalAccessRequest()
                              {
                                  Principal = new EntityReference(
                                      CRMDBConstants.VELTEVIKUserEntity.EntityName, 
                                      ManagedConnection.Instance.CrmCommunicator.GetCurrentCrmUser().UserId),
                                  Target = targetEntity
                              };
            // The direct cast throws InvalidCastException if the communicator returns anything
            // other than a RetrievePrincipalAccessResponse; no exception is caught here.
            var response = (RetrievePrincipalAccessResponse)ManagedConnection.Instance.CrmCommunicator.Execute(request);
            return response.AccessRights;
        }

        /// <summary>
        /// Gets the DPS plugin data entity privileges.
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        internal static Dictionary<Guid, bool> GetDPSPluginDataEntityPrivileges(ManagedConnection inCrmConnection)
        {
            // Collects Create, Delete, Write and Read for six plugin data entities, which is up to
            // 24 ids, each flagged as needing Global depth. Every id comes from GetPrivilegeId, so
            // an entity missing from the metadata shrinks the set instead of throwing.
            var allPrivileges = new Dictionary<Guid, bool>();
            // Each call is a separate metadata lookup; the four types for one entity are resolved
            // one after another against the same entity metadata.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName1, PrivilegeType.Create, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName1, PrivilegeType.Delete, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName1, PrivilegeType.Write, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName1, PrivilegeType.Read, inCrmConnection),
                true);

            // The same four-type block repeats for every plugin data entity. Adding a type such as
            // Append means extending all six blocks, because nothing loops over the names.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName2, PrivilegeType.Create, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName2, PrivilegeType.Delete, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName2, PrivilegeType.Write, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName2, PrivilegeType.Read, inCrmConnection),
                true);

            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName3, PrivilegeType.Create, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName3, PrivilegeType.Delete, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName3, PrivilegeType.Write, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName3, PrivilegeType.Read, inCrmConnection),
                true);

            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName4, PrivilegeType.Create, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName4, PrivilegeType.Delete, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName4, PrivilegeType.Write, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName4, PrivilegeType.Read, inCrmConnection),
                true);

            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName5, PrivilegeType.Create, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName5, PrivilegeType.Delete, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName5, PrivilegeType.Write, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName5, PrivilegeType.Read, inCrmConnection),
                true);

            // Last of the six blocks. The set that UserHasIsolatedPluginRoles checks is exactly
            // what this method returns.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName6, PrivilegeType.Create, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName6, PrivilegeType.Delete, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName6, PrivilegeType.Write, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(PluginDataEntityName6, PrivilegeType.Read, inCrmConnection),
                true);

            // The dictionary is new on each call, so callers may change it without affecting other
            // sets.
            return allPrivileges;
        }

        /// <summary>
        /// Gets the license privileges.
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        internal static Dictionary<Guid, bool> GetLicensePrivileges(ManagedConnection inCrmConnection)
        {
            // Builds the three Read privileges needed for licensing: the user entity, the role
            // entity and the license entity. All three use RetrievePrivilegeId, which sends a
            // RetrieveEntityRequest per call and lets server errors propagate instead of returning
            // Guid.Empty.
            var allPrivileges = new Dictionary<Guid, bool>();
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(
                    CRMDBConstants.VELTEVIKUserEntity.EntityName,
                    PrivilegeType.Read,
                    inCrmConnection),
                            true);

            // Role Read also appears in the AMPS and basic read sets; those sets are built
            // separately, so the id is checked again there.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(
                    CRMDBConstants.RoleEntity.EntityName,
                    PrivilegeType.Read,
                    inCrmConnection),
                            true);

            // The same license Read id is requested again by GetAmpsReadPrivileges and
            // GetVELTEVIKBasicReadPrivileges, each time with its own server round trip.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(
                    LicenseEntityName,
                    PrivilegeType.Read,
                    inCrmConnection),
                            true);

            return allPrivileges;
        }

        /// <summary>
        /// Gets the role privileges.
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        internal static Dictionary<Guid, bool> GetDPSRolePrivileges(ManagedConnection inCrmConnection)
        {
            // Builds up to 14 ids: all seven privilege types for the role entity and for
            // RoleRelatedEntityName, each flagged Global. GetVELTEVIKConfigPrivileges merges this
            // set after the VELTEVIK set.
            var allPrivileges = new Dictionary<Guid, bool>();

            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(CRMDBConstants.RoleEntity.EntityName, PrivilegeType.Create, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(CRMDBConstants.RoleEntity.EntityName, PrivilegeType.Delete, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(CRMDBConstants.RoleEntity.EntityName, PrivilegeType.Write, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(CRMDBConstants.RoleEntity.EntityName, PrivilegeType.Read, inCrmConnection),
                true);
            // Append, AppendTo and Assign are required here but not in the plugin data set, which
            // stops at the four basic types.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(CRMDBConstants.RoleEntity.EntityName, PrivilegeType.Append, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(CRMDBConstants.RoleEntity.EntityName, PrivilegeType.AppendTo, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(CRMDBConstants.RoleEntity.EntityName, PrivilegeType.Assign, inCrmConnection),
                true);

            // The related entity repeats the same seven types in the same order as the role entity
            // above.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(RoleRelatedEntityName, PrivilegeType.Create, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(RoleRelatedEntityName, PrivilegeType.Delete, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(RoleRelatedEntityName, PrivilegeType.Write, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(RoleRelatedEntityName, PrivilegeType.Read, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(RoleRelatedEntityName, PrivilegeType.Append, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(RoleRelatedEntityName, PrivilegeType.AppendTo, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(RoleRelatedEntityName, PrivilegeType.Assign, inCrmConnection),
                true);

            return allPrivileges;
        }

        /// <summary>
        /// Gets the DPS config privileges.
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns>A dictionary of privileges</returns>
        internal static Dictionary<Guid, bool> GetDPSConfigPrivileges(ManagedConnection inCrmConnection)
        {
            // Builds up to eight ids, all flagged Global: Write on the settings entity and all
            // seven types on the settings detail entity. UserHasDefaultRoles checks exactly this
            // set, and GetDPSConfigLicensePrivileges extends it.
            var allPrivileges = new Dictionary<Guid, bool>();
            // Only Write is needed on the settings entity itself; Read on it is demanded by the
            // separate read sets, not here.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(SettingsEntityName, PrivilegeType.Write, inCrmConnection),
                true);

            // Create through Assign on the detail entity come from GetPrivilegeId, so errors
            // become Guid.Empty and the privilege is left out.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(SettingsDetailEntityName, PrivilegeType.Create, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(SettingsDetailEntityName, PrivilegeType.Delete, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(SettingsDetailEntityName, PrivilegeType.Write, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(SettingsDetailEntityName, PrivilegeType.Read, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(SettingsDetailEntityName, PrivilegeType.Append, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(SettingsDetailEntityName, PrivilegeType.AppendTo, inCrmConnection),
                true);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(SettingsDetailEntityName, PrivilegeType.Assign, inCrmConnection),
                true);

            return allPrivileges;
        }

        /// <summary>
        /// Gets the privileges needed to read the settings.
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <param name="requiresGlobalDepth">if set to <c>true</c> [requires global depth].</param>
        /// <returns></returns>
        internal static Dictionary<Guid, bool> GetSettingsReadPrivileges(ManagedConnection inCrmConnection, bool requiresGlobalDepth)
        {
            // The caller's requiresGlobalDepth becomes the flag of every entry, so one call yields
            // either a Global-only or an any-depth check for both ids.
            var allPrivileges = new Dictionary<Guid, bool>();
            // Uses RetrievePrivilegeId, so a failed RetrieveEntityRequest throws out of
            // UserCanReadSettings instead of being hidden.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(SettingsEntityName, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(SettingsDetailEntityName, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);

            return allPrivileges;
        }

        /// <summary>
        /// Gets the privileges needed to read the AMPS data.
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <param name="requiresGlobalDepth">if set to <c>true</c> [requires global depth].</param>
        /// <returns></returns>
        internal static Dictionary<Guid, bool> GetAmpsReadPrivileges(ManagedConnection inCrmConnection, bool requiresGlobalDepth)
        {
            // Overlaps with the VELTEVIK basic set. Because of deduplication, an id shared by both sets
            // is stored only once.
            var allPrivileges = new Dictionary<Guid, bool>();
            // Ten Read privileges, each carrying the caller's depth flag. Compared with the basic
            // set, this one adds AmpsEntityName and lacks the three basic entities.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(SettingsEntityName, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(AmpsEntityName, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(SettingsDetailEntityName, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(SharedReadEntityName1, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            // The user and role entities come from CRMDBConstants rather than this class's
            // constants; a mismatch there affects this set and the license and basic sets alike.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(CRMDBConstants.VELTEVIKUserEntity.EntityName, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(SharedReadEntityName2, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(CRMDBConstants.RoleEntity.EntityName, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(SharedReadEntityName3, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(LicenseEntityName, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            // SharedReadEntityName4 closes the set. Every lookup here is a separate server
            // request, so this method makes ten round trips per call.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(SharedReadEntityName4, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);

            return allPrivileges;
        }

        /// <summary>
        /// Gets the privileges needed for the basic read access.
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <param name="requiresGlobalDepth">if set to <c>true</c> [requires global depth].</param>
        /// <returns></returns>
        internal static Dictionary<Guid, bool> GetVELTEVIKBasicReadPrivileges(ManagedConnection inCrmConnection, bool requiresGlobalDepth)
        {
            // Twelve Read privileges with the caller's depth flag. The first entries match the
            // AMPS set's order, with the three basic entities interleaved among them.
            var allPrivileges = new Dictionary<Guid, bool>();
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(SettingsEntityName, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(SettingsDetailEntityName, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(SharedReadEntityName1, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(CRMDBConstants.VELTEVIKUserEntity.EntityName, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            // The basic entities are the only entries in this set that no other set requests.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(VELTEVIKBasicEntityName1, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(SharedReadEntityName2, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(CRMDBConstants.RoleEntity.EntityName, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(VELTEVIKBasicEntityName2, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(SharedReadEntityName3, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(LicenseEntityName, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(SharedReadEntityName4, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(VELTEVIKBasicEntityName3, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);

            // UserCanReadVELTEVIKBasic only counts the returned entries, so an id that failed to
            // resolve is neither required nor reported.
            return allPrivileges;
        }

        /// <summary>
        /// Gets the privileges needed to read the document templates.
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <param name="requiresGlobalDepth">if set to <c>true</c> [requires global depth].</param>
        /// <returns></returns>
        internal static Dictionary<Guid, bool> GetTemplateReadPrivileges(ManagedConnection inCrmConnection, bool requiresGlobalDepth)
        {
            // Two Read ids for the template entities with the caller's depth flag; this is the
            // smallest read set and drives UserCanReadDocumentsCorePackTemplates.
            var allPrivileges = new Dictionary<Guid, bool>();
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(TemplateEntityName1, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.RetrievePrivilegeId(TemplateEntityName2, PrivilegeType.Read, inCrmConnection),
                requiresGlobalDepth);

            return allPrivileges;
        }

        /// <summary>
        /// Gets the config privileges together with the license read privilege.
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        internal static Dictionary<Guid, bool> GetDPSConfigLicensePrivileges(ManagedConnection inCrmConnection)
        {
            // Starts from the whole config set, then adds Read on the configuration entity and the
            // fixed prvReadLicense id. Because the config set goes in first, its flags win on any
            // shared id, though every entry here is flagged true either way.
            var allPrivileges = new Dictionary<Guid, bool>();
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetDPSConfigPrivileges(inCrmConnection));

            // This lookup goes through GetPrivilegeId, while the license privilege below comes
            // from the fixed table and needs no server call at all.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(
                    CRMDBConstants.VELTEVIKConfigurationEntity.EntityName,
                    Microsoft.Xrm.Sdk.Metadata.PrivilegeType.Read,
                    inCrmConnection),
                            true);

            // prvReadLicense is taken from the enum table, unlike GetLicensePrivileges, which
            // looks up Read on LicenseEntityName through metadata; the two methods therefore check
            // different ids.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvReadLicense),
                            true);

            return allPrivileges;
        }

        /// <summary>
        /// Gets the mail merge privileges.
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        internal static Dictionary<Guid, bool> GetMailMergePrivileges(ManagedConnection inCrmConnection)
        {
            // Both ids come from the fixed table, so this set does not depend on the connection's
            // metadata. It always contains the same two entries, each flagged Global.
            // EnableMailMerge grants them and DisableMailMerge removes them.
            var allPrivileges = new Dictionary<Guid, bool>();
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvMailMerge),
                            true);

            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvWebMailMerge),
                            true);

            return allPrivileges;
        }

        /// <summary>
        /// Gets the veltevik privileges.
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        internal static Dictionary<Guid, bool> GetVELTEVIKPrivileges(ManagedConnection inCrmConnection)
        {
            // Sixteen ids come straight from the enum table and two come from metadata (Read and
            // Write on the configuration entity). All eighteen are flagged Global, so any missing
            // entry is reported with the Global depth requirement by PopulateMissingPrivileges.
            var allPrivileges = new Dictionary<Guid, bool>();
            
            //with additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvCreateEntity),
                            true);

            //normal
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvReadEntity),
                            true);

            //with additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvWriteEntity),
                            true);

            //with additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvCreateAttribute),
                            true);

            //normal
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvReadAttribute),
                            true);

            //with additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvWriteAttribute),
                            true);

            //with additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvCreateRelationship),
                            true);

            //additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvReadRelationship),
                            true);

            //additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvWriteRelationship),
                            true);

            //with additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvImportCustomization),
                            true);

            //additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvExportCustomization),
                            true);

            //additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvPublishCustomization),
                            true);

            //additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvISVExtensions),
                            true);

            //additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvWriteCustomization),
                            true);

            //additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvReadCustomization),
                            true);

            //additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetIdentifiedPrivilege(
                    PrivilegeManagement.PrivilegeId.prvCreateWebResource),
                            true);

            //normal
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(
                    CRMDBConstants.VELTEVIKConfigurationEntity.EntityName,
                    Microsoft.Xrm.Sdk.Metadata.PrivilegeType.Read,
                    inCrmConnection),
                            true);

            //with additional privilege
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetPrivilegeId(
                    CRMDBConstants.VELTEVIKConfigurationEntity.EntityName,
                    Microsoft.Xrm.Sdk.Metadata.PrivilegeType.Write,
                    inCrmConnection),
                            true);

            // Holds up to eighteen distinct ids; fewer only if a configuration-entity lookup
            // failed and returned Guid.Empty.
            return allPrivileges;
        }

        /// <summary>
        /// Gets the veltevik privileges together with the role privileges.
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        internal static Dictionary<Guid, bool> GetVELTEVIKConfigPrivileges(ManagedConnection inCrmConnection)
        {
            // Combines the eighteen VELTEVIK ids with the fourteen role ids. The two sets share no
            // lookup, so the result normally holds up to 32 entries. Both sets flag everything
            // true, so the merge order does not change any flag today.
            var allPrivileges = new Dictionary<Guid, bool>();
            // The VELTEVIK privileges are merged first, so if an id appears in both sets, its flag from
            // that set is kept.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetVELTEVIKPrivileges(inCrmConnection));

            // Merged second, so a role privilege whose id already came from the VELTEVIK set is
            // skipped here.
            PrivilegeManagement.UpdatePrivilegeDictionary(
                allPrivileges,
                PrivilegeManagement.GetDPSRolePrivileges(inCrmConnection));

            // UserHasConfigRoles checks this combined set, which costs one RetrieveUserPrivileges
            // round trip per entry.
            return allPrivileges;
        }

        /// <summary>
        /// Gets the privilege id from the entity metadata retrieved from the CRM.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="privType">Type of the priv.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        private static System.Guid RetrievePrivilegeId(
            string entityName, PrivilegeType privType, ManagedConnection inCrmConnection)
        {
            // Asks the server for one entity's privilege metadata only. This is a fresh request on
            // every call, unlike GetPrivilegeId, which reads through MetaDataManager.
            var request = new RetrieveEntityRequest()
                              {
                                  EntityFilters = EntityFilters.Privileges,
                                  LogicalName = entityName
                              };
            // The as-cast yields null for an unexpected response type. Together with the null
            // checks this gives Guid.Empty instead of throwing, but an exception from Execute
            // itself is not caught.
            var response = inCrmConnection.CrmCommunicator.Execute(request) as RetrieveEntityResponse;
            if (response != null && response.EntityMetadata != null)
            {
                // Returns the first privilege whose type matches, so the order of the metadata's
                // Privileges array decides the result if an entity listed a type twice.
                foreach (var securityPrivilegeMetadata in response.EntityMetadata.Privileges)
                {
                    // The match is returned immediately. Only privileges passed over before it
                    // reach the name-recording step below, so the returned id itself is not added
                    // to knownPrivileges here.
                    if (securityPrivilegeMetadata.PrivilegeType == privType)
                    {
                        return securityPrivilegeMetadata.PrivilegeId;
                    }

                    // A privilege with no Name is recorded as its type followed by " privilige-id
                    // is " and its id. For example, a nameless Write privilege gets text starting
                    // with "Write privilige-id is ", which ParseMissingPrivileges will then show.
                    if (!PrivilegeManagement.knownPrivileges.ContainsKey(securityPrivilegeMetadata.PrivilegeId))
                    {
                        PrivilegeManagement.knownPrivileges.Add(
                            securityPrivilegeMetadata.PrivilegeId,
                            securityPrivilegeMetadata.Name
                            ?? (string)(securityPrivilegeMetadata.PrivilegeType + " privilige-id is "
                                        + securityPrivilegeMetadata.PrivilegeId));
                    }
                }
            }

            // Reached when the response is unusable or no privilege has the requested type;
            // callers then drop the entry through UpdatePrivilegeDictionary.
            return Guid.Empty;
        }

        /// <summary>
        /// Gets the privilege id.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="privType">Type of the priv.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        public static System.Guid GetPrivilegeId(
            string entityName, PrivilegeType privType, ManagedConnection inCrmConnection)
        {
            // Unlike RetrievePrivilegeId, this catches every exception and reports it only as a
            // debug message. A missing entity, a failed metadata load or a failed privilege load
            // all end as Guid.Empty.
            try
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(
                        "Retrieving privileges for " + privType.ToString() + " for entity:" + entityName);
                }

                // The indexer picks the one entity's metadata, and the whole collection fetched on
                // the next line is handed to PrivilegesOnDemand so it can fill in privileges that
                // the cached metadata may not yet hold.
                var metadata = MetaDataManager.Instance.GetMetaData(inCrmConnection)[entityName];
                var localMetaData = MetaDataManager.Instance.GetMetaData(inCrmConnection);
                var privileges =
                    metadata.PrivilegesOnDemand(localMetaData);
                // The first privilege of the requested type wins, the same rule as in
                // RetrievePrivilegeId.
                foreach (var securityPrivilegeMetadata in privileges)
                {
                    if (securityPrivilegeMetadata.PrivilegeType == privType)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg(
                                "Retrieving privileges for " + privType.ToString() + " for entity:"
                                + securityPrivilegeMetadata.PrivilegeId.ToString());
                        }

                        // Here the matching privilege itself is recorded before returning, so ids
                        // resolved through this method can later be named by
                        // ParseMissingPrivileges, with the same fallback text for a missing Name.
                        if (!PrivilegeManagement.knownPrivileges.ContainsKey(securityPrivilegeMetadata.PrivilegeId))
                        {
                            PrivilegeManagement.knownPrivileges.Add(
                                securityPrivilegeMetadata.PrivilegeId,
                                securityPrivilegeMetadata.Name
                                ?? (string)(securityPrivilegeMetadata.PrivilegeType + " privilige-id is "
                                            + securityPrivilegeMetadata.PrivilegeId));
                        }

                        return securityPrivilegeMetadata.PrivilegeId;
                    }
                }
            }
            catch (Exception e)
            {
                // The message text is the only trace of the failure; the caller sees only
                // Guid.Empty.
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Error " + e.Message);
                }
            }

            // Also reached when the entity has no privilege of the requested type, which is not an
            // error and produces no message.
            return Guid.Empty;
        }

        /// <summary>
        /// Adds the given privileges to every role in the CRM.
        /// </summary>
        /// <param name="inPrivilegeFilters">The privileges to add.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        private static void GetPrivilegedRoles(
            Dictionary<Guid, bool> inPrivilegeFilters, ManagedConnection inCrmConnection)
        {
            // Despite its name, this overload grants the given privileges to every role returned
            // by the query, with no filter on business unit or role name.
            var q = new QueryExpression(CRMDBConstants.RoleEntity.EntityName);
            var rd =
                inCrmConnection.CrmCommunicator.RetrieveMultiple(q);
            // Roles are updated one at a time. A failure inside UpdatePrivilegedRole's try block
            // is logged and the loop continues, but an exception from its role retrieval ends the
            // loop and leaves later roles unchanged.
            foreach (var e in rd.Entities)
            {
                // The loop relies on each returned record being a Role with a RoleId; the cast and
                // .Value are not guarded.
                var pr = (global::CrmDataProvider.CRMWebService.Role)e;
                PrivilegeManagement.UpdatePrivilegedRole(
                    inPrivilegeFilters, pr.RoleId.Value, inCrmConnection);
            }
        }

        /// <summary>
        /// Removes the given privilege from every role in the CRM.
        /// </summary>
        /// <param name="inPrivilegeID">The privilege to remove.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        private static void GetPrivilegedRoles(Guid inPrivilegeID,  ManagedConnection inCrmConnection)
        {
            // This overload removes one privilege from every role. DisableMailMerge calls it once
            // per privilege, so the role query runs again for each id.
            var q = new QueryExpression(CRMDBConstants.RoleEntity.EntityName);
            var rd =
                inCrmConnection.CrmCommunicator.RetrieveMultiple(q);
            foreach (var e in rd.Entities)
            {
                var pr = (global::CrmDataProvider.CRMWebService.Role)e;
                // Each role gets its own RemovePrivilegeRoleRequest; errors from that request are
                // only logged, so the method gives no sign of which roles kept the privilege.
                PrivilegeManagement.UpdatePrivilegedRole(
                    inPrivilegeID, pr.RoleId.Value, inCrmConnection);
            }
        }

        /// <summary>
        /// Updates the privilege of a role in the CRM
        /// </summary>
        /// <param name="inPrivilegeFilters">The in privilege filters.</param>
        /// <param name="inRoleID">The in role ID.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        private static bool UpdatePrivilegedRole(
            Dictionary<Guid, bool> inPrivilegeFilters, Guid inRoleID, ManagedConnection inCrmConnection)
        {
            // Grants every entry of inPrivilegeFilters to one role in a single
            // AddPrivilegesRoleRequest. It returns false whenever it returns, and its callers
            // ignore the result.
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Retrieving Userroles");
            }

            // Runs before the try block, so a failure to retrieve the role propagates to
            // GetPrivilegedRoles and stops its loop. The role id sent later is the one read back
            // here, not inRoleID.
            var role =
                (global::CrmDataProvider.CRMWebService.Role)inCrmConnection.CrmCommunicator.Retrieve(CRMDBConstants.RoleEntity.EntityName, 
                inRoleID, new ColumnSet(new []{CRMDBConstants.RoleEntity.FieldRoleID, CRMDBConstants.RoleEntity.FieldName}));
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("executing the addPrivilegesRequest");
            }

            // The outer catch covers building the request. The inner catches below cover only
            // executing it, so both paths end in a debug message and the same false result.
            try
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("adding privilege for role " + inRoleID);
                }

                var addPrivilegesRequest2 = new AddPrivilegesRoleRequest();

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(
                        "recreating new AddPrivilegesRoleRequest in order to resolve a bug in SOAP4CRM.AddPrivilegesRoleRequest");
                }

                addPrivilegesRequest2.RoleId = (Guid)role.RoleId;
                var privileges = new List<RolePrivilege>();
                // One RolePrivilege per dictionary entry. An empty dictionary still sends a
                // request with an empty privilege array.
                foreach (var item in inPrivilegeFilters)
                {
                    RolePrivilege rolePrivilegeItem = null;
                    // The integer depths follow the PrivilegeDepth enumeration: 3 is Global and 1
                    // is Local. A Global-flagged entry is granted at Global depth, which
                    // UserHasPrivilege with requiresGlobalDepth true will accept; any other entry
                    // is granted at Local depth.
                    if (item.Value)
                    {
                        rolePrivilegeItem = new RolePrivilege(3, item.Key);
                    }
                    else
                    {
                        rolePrivilegeItem = new RolePrivilege(1, item.Key);
                    }

                    privileges.Add(rolePrivilegeItem);
                }

                // All privileges go in one request, so the server applies or rejects the batch as
                // a unit rather than per privilege.
                addPrivilegesRequest2.Privileges = privileges.ToArray();
                try
                {
                    // The response is not inspected; success is taken to mean no exception.
                    var response = (AddPrivilegesRoleResponse)inCrmConnection.CrmCommunicator.Execute(addPrivilegesRequest2);
                }
                catch (System.Web.Services.Protocols.SoapException sex)
                {
                    // SoapException is caught first so its Detail XML can be logged; the more
                    // general catch below would otherwise swallow it with only the message.
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg(
                            "Error while adding privilege"
                            + sex.Detail.OuterXml);
                    }
                }
                catch (Exception fe)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg(
                            "Error while adding privilege"
                            + fe.Message);
                    }
                }
            }
            catch (Exception e)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(
                        "SOAP addRolePrivileges failed:"
                        + e.Message);
                }
            }

            // The result does not distinguish success from a caught failure.
            return false;
        }

        /// <summary>
        /// Removes a privilege from a role in the CRM
        /// </summary>
        /// <param name="inPrivilegeFilter">The privilege to remove.</param>
        /// <param name="inRoleID">The in role ID.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        private static bool UpdatePrivilegedRole(
            Guid inPrivilegeFilter, Guid inRoleID, ManagedConnection inCrmConnection)
        {
            // Removes one privilege from one role. It follows the same pattern as the add
            // overload: the role is retrieved outside the try block, and every later error is
            // caught and logged.
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Retrieving Userroles");
            }

            // An exception here propagates and ends the caller's loop over roles, just as in the
            // add overload.
            var role =
                (global::CrmDataProvider.CRMWebService.Role)inCrmConnection.CrmCommunicator.Retrieve(CRMDBConstants.RoleEntity.EntityName,
                inRoleID, new ColumnSet(new[] { CRMDBConstants.RoleEntity.FieldRoleID, CRMDBConstants.RoleEntity.FieldName }));

            try
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("adding privilege for role " + inRoleID);
                }

                var addPrivilegesRequest2 = new RemovePrivilegeRoleRequest();

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(
                        "recreating new AddPrivilegesRoleRequest in order to resolve a bug in SOAP4CRM.AddPrivilegesRoleRequest");
                }

                // The role id again comes from the retrieved record rather than from inRoleID.
                addPrivilegesRequest2.RoleId = (Guid)role.RoleId;
                // Removal takes no depth, so the privilege goes regardless of the depth at which
                // the role held it.
                addPrivilegesRequest2.PrivilegeId = inPrivilegeFilter;
                try
                {
                    var response = (RemovePrivilegeRoleResponse)inCrmConnection.CrmCommunicator.Execute(addPrivilegesRequest2);
                }
                catch (System.Web.Services.Protocols.SoapException sex)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg(
                            "Error while removing privilege"
                            + sex.Detail.OuterXml);
                    }
                }
                catch (Exception fe)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg(
                            "Error while removing privilege"
                            + fe.Message);
                    }
                }
            }
            catch (Exception e)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(
                        "SOAP removeRolePrivileges failed:"
                        + e.Message);
                }
            }

            // Returns false whenever it returns, whether or not the removal succeeded.
            return false;
        }

        /// <summary>
        /// User the has privilege.
        /// </summary>
        /// <param name="requiresGlobalDepth">if set to <c>true</c> [requires global depth].</param>
        /// <param name="inPrivilege">The in privilege.</param>
        /// <param name="inUserID">The in user ID.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns>
        /// returns true if the user has the privilege required.
        /// </returns>
        public static Boolean UserHasPrivilege(
            Boolean requiresGlobalDepth, Guid inPrivilege, Guid inUserID, ManagedConnection inCrmConnection)
        {
            // Fetches all of the user's role privileges in one request. Because
            // PopulateMissingPrivileges calls this method per entry, the full list is fetched
            // again for every privilege checked.
            var retrieveUserPrivilegesRequest =
                new RetrieveUserPrivilegesRequest();
            retrieveUserPrivilegesRequest.UserId = inUserID;
            var retrieveUserPrivilegesResponse = (RetrieveUserPrivilegesResponse)inCrmConnection.CrmCommunicator.Execute(retrieveUserPrivilegesRequest);
            // Returns true at the first qualifying entry. With requiresGlobalDepth set, an entry
            // for the right id at Local or Deep depth is passed over, and a later Global entry for
            // the same id still matches.
            foreach (var rp in retrieveUserPrivilegesResponse.RolePrivileges)
            {
                if (requiresGlobalDepth)
                {
                    // Example: a user whose only role holds the id at Local depth gives false
                    // here, but true when requiresGlobalDepth is false.
                    if (rp.PrivilegeId == inPrivilege && rp.Depth == PrivilegeDepth.Global)
                    {
                        return true;
                    }
                }
                else
                if (rp.PrivilegeId == inPrivilege)
                {
                    // Any depth is enough in this branch, including Basic.
                    return true;
                }
            }

            // Also the result for a user with no role privileges at all.
            return false;
        }

        /// <summary>
        /// Returns the privileges of the filters that the user does not have.
        /// </summary>
        /// <param name="inPrivilegeFilters">The in privilege filters.</param>
        /// <param name="inUserID">The in user ID.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        internal static Dictionary<Guid, bool> PopulateMissingPrivileges(
            Dictionary<Guid, bool> inPrivilegeFilters, Guid inUserID, ManagedConnection inCrmConnection)
        {
            // Collects every entry of inPrivilegeFilters that the user fails to hold at the
            // required depth, keeping the original flag. An empty filter gives an empty result
            // without any server call.
            var missingprivileges = new Dictionary<Guid, bool>();
            foreach (var kp in inPrivilegeFilters)
            {
                // The entry's flag is passed as requiresGlobalDepth. For example, {A: true, B:
                // false} with A held only at Local depth and B held at any depth yields {A: true}.
                if (!PrivilegeManagement.UserHasPrivilege(kp.Value, kp.Key, inUserID, inCrmConnection))
                {
                    // Keys come from a dictionary, so Add cannot meet a duplicate here.
                    missingprivileges.Add(kp.Key, kp.Value);
                }
            }

            return missingprivileges;
        }

        /// <summary>
        /// Enables the mail merge.
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        public static void EnableMailMerge(
            ManagedConnection inCrmConnection)
        {
            // Both mail merge ids come from the fixed table and are flagged Global, so every role
            // receives them at Global depth.
            var privileges = PrivilegeManagement.GetMailMergePrivileges(inCrmConnection);

            // Grants them role by role; see GetPrivilegedRoles for how failures on single roles
            // are handled.
            PrivilegeManagement.GetPrivilegedRoles(privileges, inCrmConnection);            
        }

        /// <summary>
        /// Disables the mail merge.
        /// </summary>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        public static void DisableMailMerge(
            ManagedConnection inCrmConnection)
        {
            // Removes the same two ids that EnableMailMerge grants. Each id triggers its own pass
            // over all roles, so every role is retrieved and updated twice.
            var privileges = PrivilegeManagement.GetMailMergePrivileges(inCrmConnection);

            foreach (var privilegeID in privileges)
            {
                PrivilegeManagement.GetPrivilegedRoles(privilegeID.Key, inCrmConnection);
            }
        }

        /// <summary>
        /// Users the has default roles.
        /// </summary>
        /// <param name="inUserId">The in user id.</param>
        /// <param name="outFailedPrivilges">The out failed privilges.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        public static Boolean UserHasDefaultRoles(
            Guid inUserId,
            out Dictionary<Guid, bool> outFailedPrivilges, 
            ManagedConnection inCrmConnection)
        {
            // Checks the eight-entry config set. The out dictionary carries the missing ids with
            // their flags, ready for ParseMissingPrivileges.
            outFailedPrivilges =
                PopulateMissingPrivileges(PrivilegeManagement.GetDPSConfigPrivileges(inCrmConnection), inUserId, inCrmConnection);
            // True only when nothing is missing, which includes the case where every lookup failed
            // and the set was empty.
            return outFailedPrivilges.Count == 0;
        }

        /// <summary>
        /// Users the can read settings.
        /// </summary>
        /// <param name="inUserId">The in user id.</param>
        /// <param name="outFailedPrivilges">The out failed privilges.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <param name="requiresGlobalDepth"></param>
        /// <returns></returns>
        public static Boolean UserCanReadSettings(
            Guid inUserId,
            out Dictionary<Guid, bool> outFailedPrivilges, 
            ManagedConnection inCrmConnection,
            Boolean requiresGlobalDepth)
        {
            // The depth flag is passed into set building, not into the check;
            // PopulateMissingPrivileges reads it back from each entry.
            outFailedPrivilges = PopulateMissingPrivileges(
                    PrivilegeManagement.GetSettingsReadPrivileges(inCrmConnection, requiresGlobalDepth), 
                    inUserId,
                    inCrmConnection);
            return outFailedPrivilges.Count == 0;
        }

        /// <summary>
        /// Users the can read VELTEVIK basic.
        /// </summary>
        /// <param name="inUserId">The in user id.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <param name="requiresGlobalDepth"></param>
        /// <returns></returns>
        public static Boolean UserCanReadVELTEVIKBasic(
            Guid inUserId,
            ManagedConnection inCrmConnection,
            Boolean requiresGlobalDepth)
        {
            var failedPrivilages = new Dictionary<Guid, bool>();
            // Only the count of missing privileges is used; which privileges failed is not
            // returned to the caller.
            failedPrivilages =
                PopulateMissingPrivileges(
                    PrivilegeManagement.GetVELTEVIKBasicReadPrivileges(inCrmConnection, requiresGlobalDepth), 
                    inUserId,
                    inCrmConnection);
            // Lookup exceptions from RetrievePrivilegeId are not caught here and reach the caller
            // of this method.
            return failedPrivilages.Count == 0;
        }

        /// <summary>
        /// Users the can read AMPS.
        /// </summary>
        /// <param name="inUserId">The in user id.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <param name="requiresGlobalDepth"></param>
        /// <returns></returns>
        public static Boolean UserCanReadAmps(
            Guid inUserId,
            ManagedConnection inCrmConnection,
            Boolean requiresGlobalDepth)
        {
            var failedPrivilages = new Dictionary<Guid, bool>();
            // Like the basic check, this reports only whether all ten AMPS read privileges are
            // held; which ones are missing is not exposed.
            failedPrivilages =
                PopulateMissingPrivileges(
                    PrivilegeManagement.GetAmpsReadPrivileges(inCrmConnection, requiresGlobalDepth), 
                    inUserId,
                    inCrmConnection);
            return failedPrivilages.Count == 0;
        }

        /// <summary>
        /// Users the can read documents core pack templates.
        /// </summary>
        /// <param name="inUserId">The in user id.</param>
        /// <param name="outFailedPrivilges">The out failed privilges.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <param name="requiresGlobalDepth">if set to <c>true</c> [requires global depth].</param>
        /// <returns></returns>
        public static Boolean UserCanReadDocumentsCorePackTemplates(
            Guid inUserId,
            out Dictionary<Guid, bool> outFailedPrivilges, 
            ManagedConnection inCrmConnection,
            Boolean requiresGlobalDepth)
        {
            // Two template Read privileges at the requested depth; failures are returned through
            // the out parameter.
            outFailedPrivilges =
                PopulateMissingPrivileges(
                    PrivilegeManagement.GetTemplateReadPrivileges(inCrmConnection, requiresGlobalDepth), inUserId, inCrmConnection);
            return outFailedPrivilges.Count == 0;
        }

        /// <summary>
        /// Users the has config roles.
        /// </summary>
        /// <param name="inUserId">The in user id.</param>
        /// <param name="outFailedPrivilges">The out failed privilges.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        public static Boolean UserHasConfigRoles(
            Guid inUserId,
            out Dictionary<Guid, bool> outFailedPrivilges,
            ManagedConnection inCrmConnection)
        {
            // Checks the combined VELTEVIK and role set, so the out dictionary may hold both
            // fixed-table and metadata ids.
            outFailedPrivilges =
               PopulateMissingPrivileges(
                   PrivilegeManagement.GetVELTEVIKConfigPrivileges(inCrmConnection), inUserId, inCrmConnection);
            return outFailedPrivilges.Count == 0;
        }

        /// <summary>
        /// Users the has isolated plugin roles.
        /// </summary>
        /// <param name="inUserId">The in user id.</param>
        /// <param name="outFailedPrivilges">The out failed privilges.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        public static Boolean UserHasIsolatedPluginRoles(
           Guid inUserId,
           out Dictionary<Guid, bool> outFailedPrivilges,
           ManagedConnection inCrmConnection)
        {
            // Checks the 24 plugin data privileges, all at Global depth.
            outFailedPrivilges =
                PopulateMissingPrivileges(
                    PrivilegeManagement.GetDPSPluginDataEntityPrivileges(inCrmConnection), inUserId, inCrmConnection);
            return outFailedPrivilges.Count == 0;
        }

        /// <summary>
        /// Users the has licensing required roles.
        /// </summary>
        /// <param name="inUserId">The in user id.</param>
        /// <param name="outFailedPrivilges">The out failed privilges.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        public static Boolean UserHasLicensingRequiredRoles(
           Guid inUserId,
           out Dictionary<Guid, bool> outFailedPrivilges,
           ManagedConnection inCrmConnection)
        {
            // Checks Read on the user, role and license entities at Global depth. These lookups
            // can throw because they use RetrievePrivilegeId.
            outFailedPrivilges =
                PopulateMissingPrivileges(
                    PrivilegeManagement.GetLicensePrivileges(inCrmConnection), inUserId, inCrmConnection);
            return outFailedPrivilges.Count == 0;
        }

        /// <summary>
        /// Users the has system administrator role.
        /// </summary>
        /// <param name="inUserId">The in user id.</param>
        /// <param name="inCrmConnection">The in CRM connection.</param>
        /// <returns></returns>
        public static Boolean UserHasSystemAdministratorRole(
            Guid inUserId,
            ManagedConnection inCrmConnection)
        {
            // Any exception, including one from parsing the role id constant or from the role
            // check, is swallowed, and false is returned. A false result therefore means either no
            // such role or a failed check.
            bool rval = false;
            try
            {
                rval =
                    Roles.CheckUserHasRole(
                        inUserId,
                        new Guid(CRMDBConstants.DefaultRoleSystemsAdministrator),
                        inCrmConnection);
            }
            catch 
            {
            }

            return rval;
        }
        
        /// <summary>The field security profiles of the list that the user is no member of; empty when all are applied.</summary>
        public static Dictionary<Guid, bool> VerifyFieldSecurityPrivilege(Dictionary<Guid, bool> inProfiles, Guid inUserId, ManagedConnection inCrmConnection)
        {
            // Reads the user's rows from the systemuserprofiles relationship, taking only the
            // profile id column. This is one query regardless of how many profiles are passed in.
            var query = new QueryExpression("systemuserprofiles") { ColumnSet = new ColumnSet("fieldsecurityprofileid") };
            query.Criteria.AddCondition("systemuserid", ConditionOperator.Equal, inUserId);
            // GetAttributeValue returns Guid.Empty for a row without the attribute, so such a row
            // cannot match a real profile id.
            var memberOf = inCrmConnection.CrmCommunicator.RetrieveMultiple(query).Entities.Select(e => e.GetAttributeValue<Guid>("fieldsecurityprofileid")).ToList();
            // Keeps the entries of inProfiles the user is not linked to, with their original
            // values. Example: {A: true, B: false} for a user linked only to A gives {B: false}.
            // An empty input gives an empty result.
            return inProfiles.Where(p => !memberOf.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
        }

        /// <summary>
        /// Determines whether this instance [can install core package].
        /// </summary>
        /// <returns>
        /// true if this instance [can install core package] otherwise, false.
        /// </returns>
        public static bool IsUserAbleToInstallPlugin(ManagedConnection inCrmConnection)
        {
            // Tests plugin installation by doing it: the embedded dummy assembly is written to a
            // temp file, registered if no assembly of that name exists yet, and then unregistered.
            // True means every step ran without an exception. Any failure is caught, logged and
            // reported as false.
            string path;
            try
            {
                //// TEST plugin dll "MetaData/ALVORIA.CrmDataProvider.DummyPlugin.dll" which should be available as a binary resource
                ////    to check if the dll is present
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(
                        "IsUserAbleToInstallPlugin.ReadResource");
                }
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(
                        "IsUserAbleToInstallPlugin.ReadResource");
                }

                // Reads the dummy assembly bytes from the embedded resources. If this or the
                // length logging fails, the method ends in the catch below and returns false.
                var buffer = DPRessourceController.GetBinary("ALVORIA.CrmDataProvider.DummyPlugin.dll");

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(
                        "IsUserAbleToInstallPlugin.ReadResource.Length="
                            + buffer.Length);
                }

                // The temp folder is chosen in order: the user-scope TEMP variable, then the
                // process-scope one, then the machine-scope one. Each later value is tried only
                // when the earlier one is not an existing directory.
                path = System.Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User);
                if (!System.IO.Directory.Exists(path))
                {
                    path = System.Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Process);
                }

                if (!System.IO.Directory.Exists(path))
                {
                    // The machine value is used without checking that it exists. If it is null,
                    // Path.Combine throws and the method returns false.
                    path = System.Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Machine);
                }

                // A new Guid per call gives a fresh name such as
                // ALVORIA.CrmDataProvider.DummyPlugin.<new guid>.dll, so repeated calls do not
                // collide on the file.
                path = System.IO.Path.Combine(path, "ALVORIA.CrmDataProvider.DummyPlugin." + Guid.NewGuid().ToString() + ".dll");

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("IsUserAbleToInstallPlugin.Path:" + path);
                }

                // Errors while clearing an existing file are swallowed. If the file could not be
                // removed, the Create below is where the failure surfaces.
                try
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg(
                            "IsUserAbleToInstallPlugin.checking if plugin .dll already exists");
                    }

                    // With a fresh Guid in the name, this branch is only taken if a file of that
                    // exact name already exists.
                    if (System.IO.File.Exists(path))
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg(
                                "IsUserAbleToInstallPlugin.plugin .dll already exists on path:");
                        }

                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg(
                                "IsUserAbleToInstallPlugin.trying to remove attributes");
                        }

                        // Attributes are reset to Normal first because File.Delete fails on a
                        // read-only file.
                        System.IO.File.SetAttributes(path, System.IO.FileAttributes.Normal);
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg(
                                "IsUserAbleToInstallPlugin.removed attributes");
                        }

                        System.IO.File.Delete(path);
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg(
                                "IsUserAbleToInstallPlugin.deleted dll successfully");
                        }
                    }
                }
                catch
                {
                }

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("IsUserAbleToInstallPlugin.Trying to create empty File");
                }

                // FileMode.Create truncates any leftover file. FileShare.None keeps other handles
                // off the file until it is closed.
                var fs = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
                var writer = new System.IO.BinaryWriter(fs);

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(
                        "IsUserAbleToInstallPlugin.Trying to Write Data");
                }

                // Writes the whole resource buffer; the assembly on disk is byte-identical to the
                // embedded one.
                writer.Write(buffer);
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("IsUserAbleToInstallPlugin.Wrote Data");
                }

                // Close file and dll handles
                writer.Close();
                // The stream must be closed before registration reads the file from the path, or
                // the exclusive handle would block that read.
                fs.Close();

                // TEST "ALVORIA.CrmDataProvider.DummyPlugin" and contained class "DummyClass" if it exists
                var DummyPluginFriendlyName = "ALVORIA.CrmDataProvider.DummyPlugin";
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(
                        "IsUserAbleToInstallPlugin.Retrieving plugin");
                }

                // Looks up an already registered assembly by its friendly name, so a dummy
                // assembly left over from an earlier run is reused instead of being registered
                // twice.
                var dll = ALVORIA.CrmDataProvider.Plugins.PluginRegistration.RetrievePluginAssemblyByAssemblyName(DummyPluginFriendlyName, inCrmConnection, false);
                var dllInfo = new PluginRegistration.PluginInfoContainer();
                // Only the no-existing-assembly branch registers. Registration success is what
                // actually proves the installation right.
                if (dll == null)
                {
                    dllInfo.Location = path;
                    dllInfo.PluginFriendlyName = DummyPluginFriendlyName;
                    dllInfo.RegisteredTypeFullName = DummyPluginFriendlyName + ".DummyClass";
                    dllInfo.Description = "used to test if AMPS users are able to install a plugin";

                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("IsUserAbleToInstallPlugin.Registering plugin");
                    }

                    PluginRegistration.RegisterPlugin(dllInfo, inCrmConnection);
                }
                else
                {
                    // For an assembly that already exists, the same description fields are filled
                    // so UnregisterPlugin can act on it; no registration is attempted on this
                    // path.
                    dllInfo.Location = path;
                    dllInfo.PluginFriendlyName = DummyPluginFriendlyName;
                    dllInfo.RegisteredTypeFullName = DummyPluginFriendlyName + ".DummyClass";
                    dllInfo.Description = "used to test if AMPS users are able to install a plugin";

                    // The id of the first registered plugin type is attached when there is one, so
                    // that type can be targeted during unregistration.
                    if (dll.PluginTypes.Count > 0)
                    {
                        dllInfo.RegisteredTypeGuid = dll.PluginTypes[0].PluginType.Id;
                    }
                }

                // REMOVE PluginType from CRM in order to cleanup
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("IsUserAbleToInstallPlugin.UnregisteringPlugin");
                }

                // Runs on both branches, so a successful call leaves no dummy registration behind.
                // If this step throws, the method returns false even though registration
                // succeeded.
                PluginRegistration.UnregisterPlugin(dllInfo, inCrmConnection);
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("IsUserAbleToInstallPlugin.Returning true");
                }
                // Reached only when reading, writing, registering and unregistering all completed
                // without throwing.
                return true;
            }
            catch (Exception e)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(
                        "IsUserAbleToInstallPlugin.Error while testing in DataProvider:"
                            + e.Message);
                }
                // SOAP faults carry their detail in XML; it is logged in addition to the message
                // above.
                if (e is System.Web.Services.Protocols.SoapException && Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(
                        "SOAP Detail:"
                        + ((System.Web.Services.Protocols.SoapException)e).Detail.OuterXml);
                }
            }

            // Every caught failure ends here; the caller cannot tell which step failed.
            return false;
        }

        /// <summary>
        /// Privilage
        /// </summary>
        private enum PrivilegeId
        {
            /// <summary>
            /// Member names double as display text: the static constructor stores them in
            /// knownPrivileges, so renaming a member changes what ParseMissingPrivileges reports.
            /// The numeric values are never used, because each member is mapped to its Guid
            /// explicitly in GetIdentifiedPrivilegeKeyValuePairs, so reordering members is
            /// harmless. A new member needs a matching table entry.
            /// </summary>
            prvReadOptionSet, prvPublishCustomization, prvDeleteEntity, prvBulkEdit, prvWriteOptionSet, 
            prvDeleteCustomization, prvReadOwnCalendar, prvDeleteRelationship, prvWriteEntity, prvSendInviteForLive, 
            prvWriteCustomization, prvBrowseAvailability, prvExportToExcel, prvQuickCreate, prvReadAttribute, 
            prvISVExtensions, prvGoMobile, prvPublishOrgReport, prvOverrideCreatedOnCreatedBy, prvExportCustomization, 
            prvUseInternetMarketing, prvWriteOwnCalendar, prvMailMerge, prvReadLicense, prvCreateCustomization, 
            prvDeleteAuditPartitions, prvDeleteOwnCalendar, prvWriteBusinessClosureCalendar, prvReadEntity, prvPrint, 
            prvReadDeletedEntityAudit, prvWebMailMerge, prvReadAuditPartitions, prvCreateEntity, prvDeleteAttribute, 
            prvWriteAttribute, prvActOnBehalfOfAnotherUser, prvWorkflowExecution, prvImportCustomization, prvAllowQuickCampaign, 
            prvReadRelationship, prvCreateAttribute, prvAddressBook, prvReadCustomization, prvCreateOptionSet, 
            prvSendAsUser, prvTurnDevErrorsOnOff, prvCreateRelationship, prvConfigureInternetMarketing, prvCreateOwnCalendar, 
            prvSyncToOutlook, prvWriteRelationship, prvPromoteToAdmin, prvPublishRSReport, prvMerge, 
            prvLanguageSettings, prvSearchAvailability, prvBulkDelete, prvDeleteOptionSet, prvGoOffline, 
            prvCreateWebResource, 
        }
    }
} 
