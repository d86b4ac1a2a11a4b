using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ALVORIA.CrmDataProvider.WebApi.CRM.JSON
{
    /// <summary>
    /// A managed flag of CRM metadata as the web interface returns it in JSON: its value, whether a
    /// customizer may change it, and the name of the managed property behind it.
    /// </summary>
    [DataContract]
    public class BooleanManagedProperty
    {
        [DataMember(Name = "Value")]
        public bool Value { get; set; }

        [DataMember(Name = "CanBeChanged")]
        public bool CanBeChanged { get; set; }

        [DataMember(Name = "ManagedPropertyLogicalName")]
        public string ManagedPropertyLogicalName { get; set; }
    }

    /// <summary>A label of CRM metadata: its text in every language and in the user's language.</summary>
    [DataContract]
    public class LabelContract
    {
        [DataMember(Name = "LocalizedLabels")]
        public IList<LocalizedLabel> LocalizedLabels { get; set; }

        [DataMember(Name = "UserLocalizedLabel")]
        public UserLocalizedLabel UserLocalizedLabel { get; set; }
    }

    /// <summary>The label text in the user's language.</summary>
    [DataContract]
    public class UserLocalizedLabel : LocalizedLabel
    {
    }

    [DataContract]
    public class DisplayName : LabelContract
    {
    }

    [DataContract]
    public class DisplayCollectionName : LabelContract
    {
    }

    [DataContract]
    public class IsAuditEnabled : BooleanManagedProperty
    {
    }

    [DataContract]
    public class IsValidForQueue : BooleanManagedProperty
    {
    }

    [DataContract]
    public class IsConnectionsEnabled : BooleanManagedProperty
    {
    }

    [DataContract]
    public class IsCustomizable : BooleanManagedProperty
    {
    }

    [DataContract]
    public class IsRenameable : BooleanManagedProperty
    {
    }

    [DataContract]
    public class IsMappable : BooleanManagedProperty
    {
    }

    [DataContract]
    public class IsDuplicateDetectionEnabled : BooleanManagedProperty
    {
    }

    [DataContract]
    public class CanCreateAttributes : BooleanManagedProperty
    {
    }

    [DataContract]
    public class CanCreateForms : BooleanManagedProperty
    {
    }

    [DataContract]
    public class CanCreateViews : BooleanManagedProperty
    {
    }

    [DataContract]
    public class CanCreateCharts : BooleanManagedProperty
    {
    }

    [DataContract]
    public class CanBeRelatedEntityInRelationship : BooleanManagedProperty
    {
    }

    [DataContract]
    public class CanBePrimaryEntityInRelationship : BooleanManagedProperty
    {
    }

    [DataContract]
    public class CanBeInManyToMany : BooleanManagedProperty
    {
    }

    [DataContract]
    public class CanBeInCustomEntityAssociation : BooleanManagedProperty
    {
    }

    [DataContract]
    public class CanEnableSyncToExternalSearchIndex : BooleanManagedProperty
    {
    }

    [DataContract]
    public class CanModifyAdditionalSettings : BooleanManagedProperty
    {
    }

    [DataContract]
    public class CanChangeHierarchicalRelationship : BooleanManagedProperty
    {
    }

    [DataContract]
    public class CanChangeTrackingBeEnabled : BooleanManagedProperty
    {
    }

    [DataContract]
    public class IsMailMergeEnabled : BooleanManagedProperty
    {
    }

    [DataContract]
    public class IsVisibleInMobile : BooleanManagedProperty
    {
    }

    [DataContract]
    public class IsVisibleInMobileClient : BooleanManagedProperty
    {
    }

    [DataContract]
    public class IsReadOnlyInMobileClient : BooleanManagedProperty
    {
    }

    [DataContract]
    public class IsOfflineInMobileClient : BooleanManagedProperty
    {
    }
}
