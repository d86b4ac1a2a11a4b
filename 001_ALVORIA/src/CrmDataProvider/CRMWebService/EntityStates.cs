using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Web;
using System.Xml.XPath;

namespace CrmDataProvider.CRMWebService {
    /// <summary>
    /// DataContract for Serializing Entity enum - AccountState.
    /// </summary>
    [DataContractAttribute]
    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    public enum AccountState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - ActivityPointer_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ActivityPointerState : int {

        [EnumMemberAttribute()]
        Open = 0,

        [EnumMemberAttribute()]
        Completed = 1,

        [EnumMemberAttribute()]
        Canceled = 2,

        [EnumMemberAttribute()]
        Scheduled = 3,
    }

    /// <summary>
    /// DataContract for Serializing Entity enum - Appointment_StateCode.
    /// </summary>
    [DataContractAttribute]
    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    public enum AppointmentState : int {

        [EnumMemberAttribute()]
        Open = 0,

        [EnumMemberAttribute()]
        Completed = 1,

        [EnumMemberAttribute()]
        Canceled = 2,

        [EnumMemberAttribute()]
        Scheduled = 3,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - AsyncOperation_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum AsyncOperationState : int {

        [EnumMemberAttribute()]
        Ready = 0,

        [EnumMemberAttribute()]
        Suspended = 1,

        [EnumMemberAttribute()]
        Locked = 2,

        [EnumMemberAttribute()]
        Completed = 3,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - BulkDeleteOperation_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum BulkDeleteOperationState : int {

        [EnumMemberAttribute()]
        Ready = 0,

        [EnumMemberAttribute()]
        Suspended = 1,

        [EnumMemberAttribute()]
        Locked = 2,

        [EnumMemberAttribute()]
        Completed = 3,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - BulkOperation_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum BulkOperationState : int {

        [EnumMemberAttribute()]
        Open = 0,

        [EnumMemberAttribute()]
        Closed = 1,

        [EnumMemberAttribute()]
        Canceled = 2,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - CampaignActivity_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum CampaignActivityState : int {

        [EnumMemberAttribute()]
        Open = 0,

        [EnumMemberAttribute()]
        Closed = 1,

        [EnumMemberAttribute()]
        Canceled = 2,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - CampaignResponse_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum CampaignResponseState : int {

        [EnumMemberAttribute()]
        Open = 0,

        [EnumMemberAttribute()]
        Closed = 1,

        [EnumMemberAttribute()]
        Canceled = 2,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Campaign_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum CampaignState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - ColumnMapping_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ColumnMappingState : int {

        [EnumMemberAttribute()]
        Active = 0,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - ConnectionRole_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ConnectionRoleState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Connection_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ConnectionState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Contact_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ContactState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - ContractDetail_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ContractDetailState : int {

        [EnumMemberAttribute()]
        Existing = 0,

        [EnumMemberAttribute()]
        Renewed = 1,

        [EnumMemberAttribute()]
        Canceled = 2,

        [EnumMemberAttribute()]
        Expired = 3,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Contract_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ContractState : int {

        [EnumMemberAttribute()]
        Draft = 0,

        [EnumMemberAttribute()]
        Invoiced = 1,

        [EnumMemberAttribute()]
        Active = 2,

        [EnumMemberAttribute()]
        OnHold = 3,

        [EnumMemberAttribute()]
        Canceled = 4,

        [EnumMemberAttribute()]
        Expired = 5,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - ConvertRule_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ConvertRuleState : int {

        [EnumMemberAttribute()]
        Draft = 0,

        [EnumMemberAttribute()]
        Active = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - DiscountType_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum DiscountTypeState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - DuplicateRule_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum DuplicateRuleState : int {

        [EnumMemberAttribute()]
        Inactive = 0,

        [EnumMemberAttribute()]
        Active = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - DynamicProperty_prop_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum DynamicPropertyState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Draft = 1,

        [EnumMemberAttribute()]
        Retired = 2,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - EmailServerProfile_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum EmailServerProfileState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Email_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum EmailState : int {

        [EnumMemberAttribute()]
        Open = 0,

        [EnumMemberAttribute()]
        Completed = 1,

        [EnumMemberAttribute()]
        Canceled = 2,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Entitlement_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum EntitlementState : int {

        [EnumMemberAttribute()]
        Draft = 0,

        [EnumMemberAttribute()]
        Active = 1,

        [EnumMemberAttribute()]
        Cancelled = 2,

        [EnumMemberAttribute()]
        Expired = 3,

        [EnumMemberAttribute()]
        Waiting = 4,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Fax_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum FaxState : int {

        [EnumMemberAttribute()]
        Open = 0,

        [EnumMemberAttribute()]
        Completed = 1,

        [EnumMemberAttribute()]
        Canceled = 2,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - GoalRollupQuery_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum GoalRollupQueryState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Goal_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum GoalState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - ImportEntityMapping_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ImportEntityMappingState : int {

        [EnumMemberAttribute()]
        Active = 0,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - ImportFile_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ImportFileState : int {

        [EnumMemberAttribute()]
        Active = 0,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - ImportLog_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ImportLogState : int {

        [EnumMemberAttribute()]
        Active = 0,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - ImportMap_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ImportMapState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Import_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ImportState : int {

        [EnumMemberAttribute()]
        Active = 0,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - IncidentResolution_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum IncidentResolutionState : int {

        [EnumMemberAttribute()]
        Open = 0,

        [EnumMemberAttribute()]
        Completed = 1,

        [EnumMemberAttribute()]
        Canceled = 2,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Incident_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum IncidentState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Resolved = 1,

        [EnumMemberAttribute()]
        Canceled = 2,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Invoice_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum InvoiceState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Closed = 1,

        [EnumMemberAttribute()]
        Paid = 2,

        [EnumMemberAttribute()]
        Canceled = 3,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - KbArticle_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum KbArticleState : int {

        [EnumMemberAttribute()]
        Draft = 1,

        [EnumMemberAttribute()]
        Unapproved = 2,

        [EnumMemberAttribute()]
        Published = 3,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Lead_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum LeadState : int {

        [EnumMemberAttribute()]
        Open = 0,

        [EnumMemberAttribute()]
        Qualified = 1,

        [EnumMemberAttribute()]
        Disqualified = 2,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Letter_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum LetterState : int {

        [EnumMemberAttribute()]
        Open = 0,

        [EnumMemberAttribute()]
        Completed = 1,

        [EnumMemberAttribute()]
        Canceled = 2,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - List_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ListState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - LookUpMapping_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum LookUpMappingState : int {

        [EnumMemberAttribute()]
        Active = 0,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - MEAPMonitored_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum MEAPMonitoredState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - MEAPOrganization_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum MEAPOrganizationState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - MailMergeTemplate_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum MailMergeTemplateState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Mailbox_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum MailboxState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Metric_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum MetricState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - OpportunityClose_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum OpportunityCloseState : int {

        [EnumMemberAttribute()]
        Open = 0,

        [EnumMemberAttribute()]
        Completed = 1,

        [EnumMemberAttribute()]
        Canceled = 2,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Opportunity_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum OpportunityState : int {

        [EnumMemberAttribute()]
        Open = 0,

        [EnumMemberAttribute()]
        Won = 1,

        [EnumMemberAttribute()]
        Lost = 2,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - OrderClose_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum OrderCloseState : int {

        [EnumMemberAttribute()]
        Open = 0,

        [EnumMemberAttribute()]
        Completed = 1,

        [EnumMemberAttribute()]
        Canceled = 2,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - OwnerMapping_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum OwnerMappingState : int {

        [EnumMemberAttribute()]
        Active = 0,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - PhoneCall_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum PhoneCallState : int {

        [EnumMemberAttribute()]
        Open = 0,

        [EnumMemberAttribute()]
        Completed = 1,

        [EnumMemberAttribute()]
        Canceled = 2,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - PickListMapping_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum PickListMappingState : int {

        [EnumMemberAttribute()]
        Active = 0,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Position_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum PositionState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - PriceLevel_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum PriceLevelState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - ProcessSession_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ProcessSessionState : int {

        [EnumMemberAttribute()]
        Incomplete = 0,

        [EnumMemberAttribute()]
        Complete = 1,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - ProductAssociation_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ProductAssociationState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,

        [EnumMemberAttribute()]
        Draft = 2,

        [EnumMemberAttribute()]
        UnderRevision = 3,
    }

    [GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    /// <summary>
    /// DataContract for Serializing Entity enum - Product_StateCode.
    /// </summary>
    [DataContractAttribute]
    public enum ProductState : int {

        [EnumMemberAttribute()]
        Active = 0,

        [EnumMemberAttribute()]
        Inactive = 1,

        [EnumMemberAttribute()]
        Draft = 2,

        [EnumMemberAttribute()]
        UnderRevision = 3,
    }
}
