/*
 * Turns one JSON entity-definition document into a flat property bag using
 * DataContractJsonSerializer. The only way in from text is the explicit cast operator. It encodes
 * the string as UTF-8, wraps the bytes in a memory stream and hands them to a single serializer
 * held in a static field. The serializer fills each [DataMember] property whose Name equals a JSON
 * key and ignores keys it has no member for. Keys the payload lacks leave their fields at CLR
 * defaults. No property depends on another, so after the cast they can be read in any order.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Text;
namespace ALVORIA.CrmDataProvider.WebApi.CRM.JSON
{
    /// <summary>
    /// [DataContract] makes serialization opt-in: only members marked [DataMember] take part. The
    /// private fields below are therefore invisible to the serializer, and every value reaches them
    /// through the matching public property. Instances are created by the serializer without
    /// running a constructor, so logic placed in a constructor or a field initializer would be
    /// skipped when the object comes from the cast.
    /// </summary>
    [DataContract]
    public class EntityDefinition
    {
        /// <summary>
        /// Like every instance field here, this starts at its CLR default (0, false or null) and
        /// keeps that value when the JSON has no matching key. An absent key and an explicit
        /// default value in the payload therefore look the same afterwards.
        /// </summary>
        private int activityTypeMask;
        private bool autoRouteToOwnerQueue;
        private bool canTriggerWorkflow;
        private bool entityHelpUrlEnabled;
        /// <summary>
        /// Declared as object, so it holds whatever runtime value the serializer built for this
        /// JSON token. A consumer has to test the runtime type before casting, since nothing here
        /// narrows it.
        /// </summary>
        private object entityHelpUrl;
        private bool isDocumentManagementEnabled;
        private bool isOneNoteIntegrationEnabled;
        private bool isInteractionCentricEnabled;
        private bool isKnowledgeManagementEnabled;
        private bool isSLAEnabled;
        private bool isBPFEntity;
        private bool isDocumentRecommendationsEnabled;
        private bool isMSTeamsIntegrationEnabled;
        /// <summary>
        /// Built once when the type is initialized and reused by every cast. The type handed to the
        /// constructor fixes the root contract, so it must stay typeof(EntityDefinition) for the
        /// operator's cast of the ReadObject result to succeed.
        /// </summary>
        private static readonly DataContractJsonSerializer _dcs = new DataContractJsonSerializer(typeof(EntityDefinition));
        private object settingOf;
        /// <summary>
        /// These identifiers are kept as object rather than Guid, so no format check happens on
        /// read. A caller that needs a Guid must convert the value itself and handle the null left
        /// by an absent key.
        /// </summary>
        private object dataProviderId;
        private object dataSourceId;
        private bool autoCreateAccessTeams;
        private bool isActivity;
        private bool isActivityParty;
        private bool isAvailableOffline;
        private bool isChildEntity;
        private bool isAIRUpdated;
        /// <summary>
        /// The four icon names are object-typed as well, unlike the string-typed name fields
        /// further down, so they cannot be concatenated or compared as text without a type check
        /// first.
        /// </summary>
        private object iconLargeName;
        private object iconMediumName;
        private object iconSmallName;
        private object iconVectorName;
        private bool isCustomEntity;
        private bool isBusinessProcessEnabled;
        private bool syncToExternalSearchIndex;
        private bool isOptimisticConcurrencyEnabled;
        private bool changeTrackingEnabled;
        private bool isImportable;
        private bool isIntersect;
        private bool isManaged;
        private bool isEnabledForCharts;
        private bool isEnabledForTrace;
        private bool isValidForAdvancedFind;
        /// <summary>
        /// One of the three int members with ActivityTypeMask and ObjectTypeCode. None is
        /// range-checked, and a missing key yields 0 rather than an error.
        /// </summary>
        private int daysSinceRecordLastModified;
        /// <summary>
        /// Kept as raw text; nothing in this class parses or validates the filter content, and it
        /// is null when the key is absent.
        /// </summary>
        private string mobileOfflineFilters;
        private bool isReadingPaneEnabled;
        private bool isQuickCreateEnabled;
        /// <summary>
        /// The string members from here through EntitySetName are copied exactly as they appear in
        /// the JSON, with no trimming or case normalization. Any comparison a caller makes against
        /// them has to choose its own casing rules.
        /// </summary>
        private string logicalName;
        private int objectTypeCode;
        private string ownershipType;
        private string primaryNameAttribute;
        private string primaryImageAttribute;
        private string primaryIdAttribute;
        private object recurrenceBaseEntityLogicalName;
        private string reportViewName;
        private string schemaName;
        private string introducedVersion;
        private bool isStateModelAware;
        private bool enforceStateTransitions;
        private object externalName;
        private string entityColor;
        private string logicalCollectionName;
        private object externalCollectionName;
        private string collectionSchemaName;
        private string entitySetName;
        private bool isEnabledForExternalChannels;
        private bool isPrivate;
        private bool usesBusinessDataLabelTable;
        private bool isLogicalEntity;
        private bool hasNotes;
        private bool hasActivities;
        private bool hasFeedback;
        private bool isSolutionAware;
        /// <summary>
        /// Stored as a string, not a Guid, so equality checks against a Guid need a parse. Text
        /// comparisons are sensitive to the casing and formatting of the payload.
        /// </summary>
        private string metadataId;
        /// <summary>
        /// Object-typed like the other loosely typed members, so its value is whatever the
        /// serializer produced for the token, not a bool.
        /// </summary>
        private object hasChanged;
        /// <summary>
        /// From here down to isOfflineInMobileClient, each field's type carries the same name as
        /// its JSON key. The key's value is read through that type's own contract instead of as a
        /// bool or string, and each field stays null when its key is missing.
        /// </summary>
        private Description description;
        private DisplayCollectionName displayCollectionName;
        private DisplayName displayName;
        private IsAuditEnabled isAuditEnabled;
        private IsValidForQueue isValidForQueue;
        private IsConnectionsEnabled isConnectionsEnabled;
        private IsCustomizable isCustomizable;
        private IsRenameable isRenameable;
        private IsMappable isMappable;
        private IsDuplicateDetectionEnabled isDuplicateDetectionEnabled;
        private CanCreateAttributes canCreateAttributes;
        private CanCreateForms canCreateForms;
        private CanCreateViews canCreateViews;
        private CanCreateCharts canCreateCharts;
        private CanBeRelatedEntityInRelationship canBeRelatedEntityInRelationship;
        private CanBePrimaryEntityInRelationship canBePrimaryEntityInRelationship;
        private CanBeInManyToMany canBeInManyToMany;
        private CanBeInCustomEntityAssociation canBeInCustomEntityAssociation;
        private CanEnableSyncToExternalSearchIndex canEnableSyncToExternalSearchIndex;
        private CanModifyAdditionalSettings canModifyAdditionalSettings;
        private CanChangeHierarchicalRelationship canChangeHierarchicalRelationship;
        private CanChangeTrackingBeEnabled canChangeTrackingBeEnabled;
        private IsMailMergeEnabled isMailMergeEnabled;
        private IsVisibleInMobile isVisibleInMobile;
        private IsVisibleInMobileClient isVisibleInMobileClient;
        private IsReadOnlyInMobileClient isReadOnlyInMobileClient;
        private IsOfflineInMobileClient isOfflineInMobileClient;
        /// <summary>
        /// Null when the Privileges key is absent and an empty list when the JSON array is empty.
        /// Iterating code should handle both.
        /// </summary>
        private List<Privilege> privileges;
        /// <summary>
        /// Element type object, so each entry's runtime type follows whatever the serializer
        /// created for that array element.
        /// </summary>
        private List<object> settings;

        /// <summary>
        /// Parses JSON text into a new instance. The string becomes UTF-8 bytes in a MemoryStream,
        /// the shared serializer reads the stream, and its object result is cast to this type.
        /// Being explicit, the operator runs only with a written cast such as
        /// (EntityDefinition)json. A null string makes Encoding.GetBytes throw
        /// ArgumentNullException, and text the serializer cannot read as this contract makes
        /// ReadObject throw, so failures surface from the cast expression itself.
        /// </summary>
        public static explicit operator EntityDefinition(string inJson)
            => (EntityDefinition)_dcs.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));

        /// <summary>
        /// Each DataMember Name must match its JSON key exactly, including case. Changing a Name
        /// string makes that value silently fall back to its default, while renaming only the C#
        /// property keeps the mapping intact.
        /// </summary>
        [DataMember(Name = "ActivityTypeMask")]
        public int ActivityTypeMask
        {
            // Data contract serialization needs both a getter and a setter on every [DataMember]
            // property. Removing a setter makes the serializer reject the whole type, which would
            // break the cast for every payload.
            get { return this.activityTypeMask; }
            // Setters do no validation: any value, including null for reference types, is stored
            // as given, both by the serializer and by callers.
            set { this.activityTypeMask = value; }
        }

        [DataMember(Name = "AutoRouteToOwnerQueue")]
        public bool AutoRouteToOwnerQueue
        {
            get { return this.autoRouteToOwnerQueue; }
            set { this.autoRouteToOwnerQueue = value; }
        }

        [DataMember(Name = "CanTriggerWorkflow")]
        public bool CanTriggerWorkflow
        {
            get { return this.canTriggerWorkflow; }
            set { this.canTriggerWorkflow = value; }
        }

        [DataMember(Name = "EntityHelpUrlEnabled")]
        public bool EntityHelpUrlEnabled
        {
            get { return this.entityHelpUrlEnabled; }
            set { this.entityHelpUrlEnabled = value; }
        }

        /// <summary>
        /// Read independently of EntityHelpUrlEnabled; nothing ties the two, so a true flag can sit
        /// beside a null URL and the reverse.
        /// </summary>
        [DataMember(Name = "EntityHelpUrl")]
        public object EntityHelpUrl
        {
            get { return this.entityHelpUrl; }
            set { this.entityHelpUrl = value; }
        }

        [DataMember(Name = "IsDocumentManagementEnabled")]
        public bool IsDocumentManagementEnabled
        {
            get { return this.isDocumentManagementEnabled; }
            set { this.isDocumentManagementEnabled = value; }
        }

        [DataMember(Name = "IsOneNoteIntegrationEnabled")]
        public bool IsOneNoteIntegrationEnabled
        {
            get { return this.isOneNoteIntegrationEnabled; }
            set { this.isOneNoteIntegrationEnabled = value; }
        }

        [DataMember(Name = "IsInteractionCentricEnabled")]
        public bool IsInteractionCentricEnabled
        {
            get { return this.isInteractionCentricEnabled; }
            set { this.isInteractionCentricEnabled = value; }
        }

        [DataMember(Name = "IsKnowledgeManagementEnabled")]
        public bool IsKnowledgeManagementEnabled
        {
            get { return this.isKnowledgeManagementEnabled; }
            set { this.isKnowledgeManagementEnabled = value; }
        }

        [DataMember(Name = "IsSLAEnabled")]
        public bool IsSLAEnabled
        {
            get { return this.isSLAEnabled; }
            set { this.isSLAEnabled = value; }
        }

        [DataMember(Name = "IsBPFEntity")]
        public bool IsBPFEntity
        {
            get { return this.isBPFEntity; }
            set { this.isBPFEntity = value; }
        }

        [DataMember(Name = "IsDocumentRecommendationsEnabled")]
        public bool IsDocumentRecommendationsEnabled
        {
            get { return this.isDocumentRecommendationsEnabled; }
            set { this.isDocumentRecommendationsEnabled = value; }
        }

        [DataMember(Name = "IsMSTeamsIntegrationEnabled")]
        public bool IsMSTeamsIntegrationEnabled
        {
            get { return this.isMSTeamsIntegrationEnabled; }
            set { this.isMSTeamsIntegrationEnabled = value; }
        }

        /// <summary>
        /// Object-typed, so a caller receives the serializer's raw value for SettingOf and must
        /// inspect its type before use.
        /// </summary>
        [DataMember(Name = "SettingOf")]
        public object SettingOf
        {
            get { return this.settingOf; }
            set { this.settingOf = value; }
        }

        [DataMember(Name = "DataProviderId")]
        public object DataProviderId
        {
            get { return this.dataProviderId; }
            set { this.dataProviderId = value; }
        }

        [DataMember(Name = "DataSourceId")]
        public object DataSourceId
        {
            get { return this.dataSourceId; }
            set { this.dataSourceId = value; }
        }

        [DataMember(Name = "AutoCreateAccessTeams")]
        public bool AutoCreateAccessTeams
        {
            get { return this.autoCreateAccessTeams; }
            set { this.autoCreateAccessTeams = value; }
        }

        [DataMember(Name = "IsActivity")]
        public bool IsActivity
        {
            get { return this.isActivity; }
            set { this.isActivity = value; }
        }

        [DataMember(Name = "IsActivityParty")]
        public bool IsActivityParty
        {
            get { return this.isActivityParty; }
            set { this.isActivityParty = value; }
        }

        [DataMember(Name = "IsAvailableOffline")]
        public bool IsAvailableOffline
        {
            get { return this.isAvailableOffline; }
            set { this.isAvailableOffline = value; }
        }

        [DataMember(Name = "IsChildEntity")]
        public bool IsChildEntity
        {
            get { return this.isChildEntity; }
            set { this.isChildEntity = value; }
        }

        [DataMember(Name = "IsAIRUpdated")]
        public bool IsAIRUpdated
        {
            get { return this.isAIRUpdated; }
            set { this.isAIRUpdated = value; }
        }

        [DataMember(Name = "IconLargeName")]
        public object IconLargeName
        {
            get { return this.iconLargeName; }
            set { this.iconLargeName = value; }
        }

        [DataMember(Name = "IconMediumName")]
        public object IconMediumName
        {
            get { return this.iconMediumName; }
            set { this.iconMediumName = value; }
        }

        [DataMember(Name = "IconSmallName")]
        public object IconSmallName
        {
            get { return this.iconSmallName; }
            set { this.iconSmallName = value; }
        }

        [DataMember(Name = "IconVectorName")]
        public object IconVectorName
        {
            get { return this.iconVectorName; }
            set { this.iconVectorName = value; }
        }

        [DataMember(Name = "IsCustomEntity")]
        public bool IsCustomEntity
        {
            get { return this.isCustomEntity; }
            set { this.isCustomEntity = value; }
        }

        [DataMember(Name = "IsBusinessProcessEnabled")]
        public bool IsBusinessProcessEnabled
        {
            get { return this.isBusinessProcessEnabled; }
            set { this.isBusinessProcessEnabled = value; }
        }

        [DataMember(Name = "SyncToExternalSearchIndex")]
        public bool SyncToExternalSearchIndex
        {
            get { return this.syncToExternalSearchIndex; }
            set { this.syncToExternalSearchIndex = value; }
        }

        [DataMember(Name = "IsOptimisticConcurrencyEnabled")]
        public bool IsOptimisticConcurrencyEnabled
        {
            get { return this.isOptimisticConcurrencyEnabled; }
            set { this.isOptimisticConcurrencyEnabled = value; }
        }

        [DataMember(Name = "ChangeTrackingEnabled")]
        public bool ChangeTrackingEnabled
        {
            get { return this.changeTrackingEnabled; }
            set { this.changeTrackingEnabled = value; }
        }

        [DataMember(Name = "IsImportable")]
        public bool IsImportable
        {
            get { return this.isImportable; }
            set { this.isImportable = value; }
        }

        [DataMember(Name = "IsIntersect")]
        public bool IsIntersect
        {
            get { return this.isIntersect; }
            set { this.isIntersect = value; }
        }

        [DataMember(Name = "IsManaged")]
        public bool IsManaged
        {
            get { return this.isManaged; }
            set { this.isManaged = value; }
        }

        [DataMember(Name = "IsEnabledForCharts")]
        public bool IsEnabledForCharts
        {
            get { return this.isEnabledForCharts; }
            set { this.isEnabledForCharts = value; }
        }

        [DataMember(Name = "IsEnabledForTrace")]
        public bool IsEnabledForTrace
        {
            get { return this.isEnabledForTrace; }
            set { this.isEnabledForTrace = value; }
        }

        [DataMember(Name = "IsValidForAdvancedFind")]
        public bool IsValidForAdvancedFind
        {
            get { return this.isValidForAdvancedFind; }
            set { this.isValidForAdvancedFind = value; }
        }

        /// <summary>
        /// Like the other int members, a missing key yields 0, so callers cannot tell "no data"
        /// from a genuine zero without checking the JSON.
        /// </summary>
        [DataMember(Name = "DaysSinceRecordLastModified")]
        public int DaysSinceRecordLastModified
        {
            get { return this.daysSinceRecordLastModified; }
            set { this.daysSinceRecordLastModified = value; }
        }

        [DataMember(Name = "MobileOfflineFilters")]
        public string MobileOfflineFilters
        {
            get { return this.mobileOfflineFilters; }
            set { this.mobileOfflineFilters = value; }
        }

        [DataMember(Name = "IsReadingPaneEnabled")]
        public bool IsReadingPaneEnabled
        {
            get { return this.isReadingPaneEnabled; }
            set { this.isReadingPaneEnabled = value; }
        }

        [DataMember(Name = "IsQuickCreateEnabled")]
        public bool IsQuickCreateEnabled
        {
            get { return this.isQuickCreateEnabled; }
            set { this.isQuickCreateEnabled = value; }
        }

        /// <summary>
        /// Returned unchanged from the payload; callers that use it as a lookup key inherit the
        /// payload's exact spelling and case.
        /// </summary>
        [DataMember(Name = "LogicalName")]
        public string LogicalName
        {
            get { return this.logicalName; }
            set { this.logicalName = value; }
        }

        /// <summary>
        /// Plain int with no range or known-value check; any number the JSON carries is accepted as
        /// is.
        /// </summary>
        [DataMember(Name = "ObjectTypeCode")]
        public int ObjectTypeCode
        {
            get { return this.objectTypeCode; }
            set { this.objectTypeCode = value; }
        }

        /// <summary>
        /// A string rather than an enum, so unexpected values pass through without error and
        /// callers must handle text they don't recognize.
        /// </summary>
        [DataMember(Name = "OwnershipType")]
        public string OwnershipType
        {
            get { return this.ownershipType; }
            set { this.ownershipType = value; }
        }

        /// <summary>
        /// PrimaryNameAttribute, PrimaryImageAttribute and PrimaryIdAttribute are independent
        /// strings; nothing here checks that they are non-empty or refer to one another.
        /// </summary>
        [DataMember(Name = "PrimaryNameAttribute")]
        public string PrimaryNameAttribute
        {
            get { return this.primaryNameAttribute; }
            set { this.primaryNameAttribute = value; }
        }

        [DataMember(Name = "PrimaryImageAttribute")]
        public string PrimaryImageAttribute
        {
            get { return this.primaryImageAttribute; }
            set { this.primaryImageAttribute = value; }
        }

        [DataMember(Name = "PrimaryIdAttribute")]
        public string PrimaryIdAttribute
        {
            get { return this.primaryIdAttribute; }
            set { this.primaryIdAttribute = value; }
        }

        /// <summary>
        /// Object-typed, in contrast to the string-typed LogicalName, so it cannot be compared to a
        /// logical name without a type check.
        /// </summary>
        [DataMember(Name = "RecurrenceBaseEntityLogicalName")]
        public object RecurrenceBaseEntityLogicalName
        {
            get { return this.recurrenceBaseEntityLogicalName; }
            set { this.recurrenceBaseEntityLogicalName = value; }
        }

        [DataMember(Name = "ReportViewName")]
        public string ReportViewName
        {
            get { return this.reportViewName; }
            set { this.reportViewName = value; }
        }

        [DataMember(Name = "SchemaName")]
        public string SchemaName
        {
            get { return this.schemaName; }
            set { this.schemaName = value; }
        }

        /// <summary>
        /// Kept as text, not parsed into System.Version. Comparing two values as strings orders
        /// them character by character, so a numeric comparison needs a parse first.
        /// </summary>
        [DataMember(Name = "IntroducedVersion")]
        public string IntroducedVersion
        {
            get { return this.introducedVersion; }
            set { this.introducedVersion = value; }
        }

        [DataMember(Name = "IsStateModelAware")]
        public bool IsStateModelAware
        {
            get { return this.isStateModelAware; }
            set { this.isStateModelAware = value; }
        }

        [DataMember(Name = "EnforceStateTransitions")]
        public bool EnforceStateTransitions
        {
            get { return this.enforceStateTransitions; }
            set { this.enforceStateTransitions = value; }
        }

        /// <summary>
        /// ExternalName and ExternalCollectionName are object-typed while their logical
        /// counterparts are strings, so the two families need different handling by callers.
        /// </summary>
        [DataMember(Name = "ExternalName")]
        public object ExternalName
        {
            get { return this.externalName; }
            set { this.externalName = value; }
        }

        [DataMember(Name = "EntityColor")]
        public string EntityColor
        {
            get { return this.entityColor; }
            set { this.entityColor = value; }
        }

        /// <summary>
        /// LogicalCollectionName, CollectionSchemaName and EntitySetName are read separately and
        /// never derived from one another or from LogicalName.
        /// </summary>
        [DataMember(Name = "LogicalCollectionName")]
        public string LogicalCollectionName
        {
            get { return this.logicalCollectionName; }
            set { this.logicalCollectionName = value; }
        }

        [DataMember(Name = "ExternalCollectionName")]
        public object ExternalCollectionName
        {
            get { return this.externalCollectionName; }
            set { this.externalCollectionName = value; }
        }

        [DataMember(Name = "CollectionSchemaName")]
        public string CollectionSchemaName
        {
            get { return this.collectionSchemaName; }
            set { this.collectionSchemaName = value; }
        }

        /// <summary>
        /// Returned exactly as delivered; any URL or query a caller builds from it gets no escaping
        /// or validation here.
        /// </summary>
        [DataMember(Name = "EntitySetName")]
        public string EntitySetName
        {
            get { return this.entitySetName; }
            set { this.entitySetName = value; }
        }

        [DataMember(Name = "IsEnabledForExternalChannels")]
        public bool IsEnabledForExternalChannels
        {
            get { return this.isEnabledForExternalChannels; }
            set { this.isEnabledForExternalChannels = value; }
        }

        [DataMember(Name = "IsPrivate")]
        public bool IsPrivate
        {
            get { return this.isPrivate; }
            set { this.isPrivate = value; }
        }

        [DataMember(Name = "UsesBusinessDataLabelTable")]
        public bool UsesBusinessDataLabelTable
        {
            get { return this.usesBusinessDataLabelTable; }
            set { this.usesBusinessDataLabelTable = value; }
        }

        [DataMember(Name = "IsLogicalEntity")]
        public bool IsLogicalEntity
        {
            get { return this.isLogicalEntity; }
            set { this.isLogicalEntity = value; }
        }

        [DataMember(Name = "HasNotes")]
        public bool HasNotes
        {
            get { return this.hasNotes; }
            set { this.hasNotes = value; }
        }

        [DataMember(Name = "HasActivities")]
        public bool HasActivities
        {
            get { return this.hasActivities; }
            set { this.hasActivities = value; }
        }

        [DataMember(Name = "HasFeedback")]
        public bool HasFeedback
        {
            get { return this.hasFeedback; }
            set { this.hasFeedback = value; }
        }

        [DataMember(Name = "IsSolutionAware")]
        public bool IsSolutionAware
        {
            get { return this.isSolutionAware; }
            set { this.isSolutionAware = value; }
        }

        /// <summary>
        /// Has no typed identifier; converting it to a Guid is left to the caller, who must handle
        /// a null from an absent key.
        /// </summary>
        [DataMember(Name = "MetadataId")]
        public string MetadataId
        {
            get { return this.metadataId; }
            set { this.metadataId = value; }
        }

        /// <summary>
        /// Object rather than bool, so a JSON true, false or null all land here as whatever value
        /// the serializer created; test its type before treating it as a flag.
        /// </summary>
        [DataMember(Name = "HasChanged")]
        public object HasChanged
        {
            get { return this.hasChanged; }
            set { this.hasChanged = value; }
        }

        /// <summary>
        /// Description, DisplayCollectionName and DisplayName are nested values read through their
        /// own types and stay null when the JSON omits them. Dereferencing them without a null
        /// check can throw on sparse payloads.
        /// </summary>
        [DataMember(Name = "Description")]
        public Description Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        [DataMember(Name = "DisplayCollectionName")]
        public DisplayCollectionName DisplayCollectionName
        {
            get { return this.displayCollectionName; }
            set { this.displayCollectionName = value; }
        }

        [DataMember(Name = "DisplayName")]
        public DisplayName DisplayName
        {
            get { return this.displayName; }
            set { this.displayName = value; }
        }

        /// <summary>
        /// The property shares its name with its type. C# allows this, and in expressions inside
        /// this class the bare name resolves to the property or the type according to context.
        /// </summary>
        [DataMember(Name = "IsAuditEnabled")]
        public IsAuditEnabled IsAuditEnabled
        {
            get { return this.isAuditEnabled; }
            set { this.isAuditEnabled = value; }
        }

        [DataMember(Name = "IsValidForQueue")]
        public IsValidForQueue IsValidForQueue
        {
            get { return this.isValidForQueue; }
            set { this.isValidForQueue = value; }
        }

        [DataMember(Name = "IsConnectionsEnabled")]
        public IsConnectionsEnabled IsConnectionsEnabled
        {
            get { return this.isConnectionsEnabled; }
            set { this.isConnectionsEnabled = value; }
        }

        [DataMember(Name = "IsCustomizable")]
        public IsCustomizable IsCustomizable
        {
            get { return this.isCustomizable; }
            set { this.isCustomizable = value; }
        }

        [DataMember(Name = "IsRenameable")]
        public IsRenameable IsRenameable
        {
            get { return this.isRenameable; }
            set { this.isRenameable = value; }
        }

        [DataMember(Name = "IsMappable")]
        public IsMappable IsMappable
        {
            get { return this.isMappable; }
            set { this.isMappable = value; }
        }

        [DataMember(Name = "IsDuplicateDetectionEnabled")]
        public IsDuplicateDetectionEnabled IsDuplicateDetectionEnabled
        {
            get { return this.isDuplicateDetectionEnabled; }
            set { this.isDuplicateDetectionEnabled = value; }
        }

        /// <summary>
        /// The capability members from CanCreateAttributes to CanChangeTrackingBeEnabled follow the
        /// same pattern: a nested value of a same-named type that is null when the key is absent.
        /// </summary>
        [DataMember(Name = "CanCreateAttributes")]
        public CanCreateAttributes CanCreateAttributes
        {
            get { return this.canCreateAttributes; }
            set { this.canCreateAttributes = value; }
        }

        [DataMember(Name = "CanCreateForms")]
        public CanCreateForms CanCreateForms
        {
            get { return this.canCreateForms; }
            set { this.canCreateForms = value; }
        }

        [DataMember(Name = "CanCreateViews")]
        public CanCreateViews CanCreateViews
        {
            get { return this.canCreateViews; }
            set { this.canCreateViews = value; }
        }

        [DataMember(Name = "CanCreateCharts")]
        public CanCreateCharts CanCreateCharts
        {
            get { return this.canCreateCharts; }
            set { this.canCreateCharts = value; }
        }

        [DataMember(Name = "CanBeRelatedEntityInRelationship")]
        public CanBeRelatedEntityInRelationship CanBeRelatedEntityInRelationship
        {
            get { return this.canBeRelatedEntityInRelationship; }
            set { this.canBeRelatedEntityInRelationship = value; }
        }

        [DataMember(Name = "CanBePrimaryEntityInRelationship")]
        public CanBePrimaryEntityInRelationship CanBePrimaryEntityInRelationship
        {
            get { return this.canBePrimaryEntityInRelationship; }
            set { this.canBePrimaryEntityInRelationship = value; }
        }

        [DataMember(Name = "CanBeInManyToMany")]
        public CanBeInManyToMany CanBeInManyToMany
        {
            get { return this.canBeInManyToMany; }
            set { this.canBeInManyToMany = value; }
        }

        [DataMember(Name = "CanBeInCustomEntityAssociation")]
        public CanBeInCustomEntityAssociation CanBeInCustomEntityAssociation
        {
            get { return this.canBeInCustomEntityAssociation; }
            set { this.canBeInCustomEntityAssociation = value; }
        }

        [DataMember(Name = "CanEnableSyncToExternalSearchIndex")]
        public CanEnableSyncToExternalSearchIndex CanEnableSyncToExternalSearchIndex
        {
            get { return this.canEnableSyncToExternalSearchIndex; }
            set { this.canEnableSyncToExternalSearchIndex = value; }
        }

        [DataMember(Name = "CanModifyAdditionalSettings")]
        public CanModifyAdditionalSettings CanModifyAdditionalSettings
        {
            get { return this.canModifyAdditionalSettings; }
            set { this.canModifyAdditionalSettings = value; }
        }

        [DataMember(Name = "CanChangeHierarchicalRelationship")]
        public CanChangeHierarchicalRelationship CanChangeHierarchicalRelationship
        {
            get { return this.canChangeHierarchicalRelationship; }
            set { this.canChangeHierarchicalRelationship = value; }
        }

        [DataMember(Name = "CanChangeTrackingBeEnabled")]
        public CanChangeTrackingBeEnabled CanChangeTrackingBeEnabled
        {
            get { return this.canChangeTrackingBeEnabled; }
            set { this.canChangeTrackingBeEnabled = value; }
        }

        /// <summary>
        /// The mail-merge and mobile-client members below hold nested values the same way, so each
        /// needs a null check before its contents are read.
        /// </summary>
        [DataMember(Name = "IsMailMergeEnabled")]
        public IsMailMergeEnabled IsMailMergeEnabled
        {
            get { return this.isMailMergeEnabled; }
            set { this.isMailMergeEnabled = value; }
        }

        [DataMember(Name = "IsVisibleInMobile")]
        public IsVisibleInMobile IsVisibleInMobile
        {
            get { return this.isVisibleInMobile; }
            set { this.isVisibleInMobile = value; }
        }

        [DataMember(Name = "IsVisibleInMobileClient")]
        public IsVisibleInMobileClient IsVisibleInMobileClient
        {
            get { return this.isVisibleInMobileClient; }
            set { this.isVisibleInMobileClient = value; }
        }

        [DataMember(Name = "IsReadOnlyInMobileClient")]
        public IsReadOnlyInMobileClient IsReadOnlyInMobileClient
        {
            get { return this.isReadOnlyInMobileClient; }
            set { this.isReadOnlyInMobileClient = value; }
        }

        [DataMember(Name = "IsOfflineInMobileClient")]
        public IsOfflineInMobileClient IsOfflineInMobileClient
        {
            get { return this.isOfflineInMobileClient; }
            set { this.isOfflineInMobileClient = value; }
        }

        /// <summary>
        /// The setter stores the given list reference without copying, so later changes made
        /// through that list are visible here and the reverse.
        /// </summary>
        [DataMember(Name = "Privileges")]
        public List<Privilege> Privileges
        {
            get { return this.privileges; }
            set { this.privileges = value; }
        }

        /// <summary>
        /// Holds the raw Settings array. With element type object, every entry's runtime type has
        /// to be checked before it is used.
        /// </summary>
        [DataMember(Name = "Settings")]
        public List<object> Settings
        {
            get { return this.settings; }
            set { this.settings = value; }
        }
    }
}
