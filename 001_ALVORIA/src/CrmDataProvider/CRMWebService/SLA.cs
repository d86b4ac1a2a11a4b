namespace CrmDataProvider.CRMWebService {
    
    
    /// <summary>
    /// 'SLA'.<br />
    /// SLA level of service defined for response and resolution times for a case.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
    [Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("sla")]
    public class SLA : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged {
        
        public const string EntityLogicalName = "sla";

        public const int EntityTypeCode = 9750;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("allowpauseresume")]
        public bool? AllowPauseResume {
            get {
                return this.GetAttributeValue<bool?>(dx.ars(-1282575871));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282575848));
                this.SetAttributeValue(dx.ars(-1282575871), value);
                this.OnPropertyChanged(dx.ars(-1282575848));
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("applicablefrom")]
        public string ApplicableFrom {
            get {
                return this.GetAttributeValue<string>(dx.ars(-1282575629));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282575676));
                this.SetAttributeValue(dx.ars(-1282575629), value);
                this.OnPropertyChanged(dx.ars(-1282575676));
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("applicablefrompicklist")]
        public Microsoft.Xrm.Sdk.OptionSetValue ApplicableFromPickList {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282575655));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282575686));
                this.SetAttributeValue(dx.ars(-1282575655), value);
                this.OnPropertyChanged(dx.ars(-1282575686));
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("businesshoursid")]
        public Microsoft.Xrm.Sdk.EntityReference BusinessHoursId {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282575721));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282576023));
                this.SetAttributeValue(dx.ars(-1282575721), value);
                this.OnPropertyChanged(dx.ars(-1282576023));
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("changedattributelist")]
        public string ChangedAttributeList {
            get {
                return this.GetAttributeValue<string>(dx.ars(-1282576061));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282576034));
                this.SetAttributeValue(dx.ars(-1282576061), value);
                this.OnPropertyChanged(dx.ars(-1282576034));
            }
        }
        
        /// <summary>
        /// State of the SLA.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("componentstate")]
        public Microsoft.Xrm.Sdk.OptionSetValue ComponentState {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282470115));
            }
        }
        
        /// <summary>
        /// Shows who created the record.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdby")]
        public Microsoft.Xrm.Sdk.EntityReference CreatedBy {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282464161));
            }
        }
        
        /// <summary>
        /// Shows the date and time when the record was created. The date and time are displayed in the time zone selected in Microsoft Dynamics CRM options.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdon")]
        public System.Nullable<System.DateTime> CreatedOn {
            get {
                return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282464209));
            }
        }
        
        /// <summary>
        /// Shows who created the record on behalf of another user.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdonbehalfby")]
        public Microsoft.Xrm.Sdk.EntityReference CreatedOnBehalfBy {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282464193));
            }
        }
        
        /// <summary>
        /// Type additional information to describe the SLA.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("description")]
        public string Description {
            get {
                return this.GetAttributeValue<string>(dx.ars(-1282464508));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282464486));
                this.SetAttributeValue(dx.ars(-1282464508), value);
                this.OnPropertyChanged(dx.ars(-1282464486));
            }
        }
        
        /// <summary>
        /// Shows the conversion rate of the record's currency. The exchange rate is used to convert all money fields in the record from the local currency to the system's default currency.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("exchangerate")]
        public System.Nullable<decimal> ExchangeRate {
            get {
                return this.GetAttributeValue<System.Nullable<decimal>>(dx.ars(-1282458850));
            }
        }
        
        /// <summary>
        /// Specifies whether the SLA is the default policy.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("isdefault")]
        public bool? IsDefault {
            get {
                return this.GetAttributeValue<bool?>(dx.ars(-1282576075));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282576123));
                this.SetAttributeValue(dx.ars(-1282576075), value);
                this.OnPropertyChanged(dx.ars(-1282576123));
            }
        }
        
        /// <summary>
        /// Indicates whether the solution component is part of a managed solution. (Read-only)
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("ismanaged")]
        public bool? IsManaged {
            get {
                return this.GetAttributeValue<bool?>(dx.ars(-1282469981));
            }
        }
        
        /// <summary>
        /// Shows who modified the record.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedby")]
        public Microsoft.Xrm.Sdk.EntityReference ModifiedBy {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282458938));
            }
        }
        
        /// <summary>
        /// Shows the date and time when the record was last modified. The date and time are displayed in the time zone selected in Microsoft Dynamics CRM options.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedon")]
        public System.Nullable<System.DateTime> ModifiedOn {
            get {
                return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282458921));
            }
        }
        
        /// <summary>
        /// Shows who last updated the record on behalf of another user.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedonbehalfby")]
        public Microsoft.Xrm.Sdk.EntityReference ModifiedOnBehalfBy {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282458972));
            }
        }
        
        /// <summary>
        /// Type a descriptive name for the service level policy.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("name")]
        public string Name {
            get {
                return this.GetAttributeValue<string>(dx.ars(-1282458947));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282459000));
                this.SetAttributeValue(dx.ars(-1282458947), value);
                this.OnPropertyChanged(dx.ars(-1282459000));
            }
        }
        
        /// <summary>
        /// Shows the object type code of the entity.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objecttypecode")]
        public Microsoft.Xrm.Sdk.OptionSetValue ObjectTypeCode {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282470289));
            }
        }
        
        /// <summary>
        /// Hidden. (Deprecated)
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("overwritetime")]
        public System.Nullable<System.DateTime> OverwriteTime {
            get {
                return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282470315));
            }
        }
        
        /// <summary>
        /// Owner Id
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("ownerid")]
        public Microsoft.Xrm.Sdk.EntityReference OwnerId {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282459479));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282459461));
                this.SetAttributeValue(dx.ars(-1282459479), value);
                this.OnPropertyChanged(dx.ars(-1282459461));
            }
        }
        
        /// <summary>
        /// Unique identifier for Business Unit associated with record.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningbusinessunit")]
        public Microsoft.Xrm.Sdk.EntityReference OwningBusinessUnit {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282457747));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282572545));
                this.SetAttributeValue(dx.ars(-1282457747), value);
                this.OnPropertyChanged(dx.ars(-1282572545));
            }
        }
        
        /// <summary>
        /// Unique identifier for Team associated with record.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningteam")]
        public Microsoft.Xrm.Sdk.EntityReference OwningTeam {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282457782));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282421950));
                this.SetAttributeValue(dx.ars(-1282457782), value);
                this.OnPropertyChanged(dx.ars(-1282421950));
            }
        }
        
        /// <summary>
        /// Unique identifier for User associated with record.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owninguser")]
        public Microsoft.Xrm.Sdk.EntityReference OwningUser {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282457765));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282421933));
                this.SetAttributeValue(dx.ars(-1282457765), value);
                this.OnPropertyChanged(dx.ars(-1282421933));
            }
        }

        /// <summary>
        /// Unique identifier for entity instances
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("slaid")]
        public System.Nullable<System.Guid> SLAId {
            get {
                return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282537277));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282537265));
                this.SetAttributeValue(dx.ars(-1282537277), value);
                if (value.HasValue) {
                    base.Id = value.Value;
                }
                else {
                    base.Id = System.Guid.Empty;
                }
                this.OnPropertyChanged(dx.ars(-1282537265));
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("slaid")]
        public override System.Guid Id {
            get {
                return base.Id;
            }
            set {
                this.SLAId = value;
            }
        }
        
        /// <summary>
        /// Unique identifier for entity instances
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("slaidunique")]
        public System.Nullable<System.Guid> SLAIdUnique {
            get {
                return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282576107));
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("slatype")]
        public Microsoft.Xrm.Sdk.OptionSetValue SLAType {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282575893));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282575883));
                this.SetAttributeValue(dx.ars(-1282575893), value);
                this.OnPropertyChanged(dx.ars(-1282575883));
            }
        }
        
        /// <summary>
        /// Unique identifier of the associated solution.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("solutionid")]
        public System.Nullable<System.Guid> SolutionId {
            get {
                return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282470359));
            }
        }
        
        /// <summary>
        /// Select whether the SLA record is active. Service level policies can be created only when SLAs are active.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("statecode")]
        public System.Nullable<CrmDataProvider.CRMWebService.SLAState> StateCode {
            get {
                Microsoft.Xrm.Sdk.OptionSetValue optionSet = this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282458565));
                if ((optionSet != null)) {
                    return ((CrmDataProvider.CRMWebService.SLAState)(System.Enum.ToObject(typeof(CrmDataProvider.CRMWebService.SLAState), optionSet.Value)));
                }
                else {
                    return default(System.Nullable<CrmDataProvider.CRMWebService.SLAState>);
                }
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282449287));
                if ((value == null)) {
                    this.SetAttributeValue(dx.ars(-1282458565), null);
                }
                else {
                    this.SetAttributeValue(dx.ars(-1282458565), new Microsoft.Xrm.Sdk.OptionSetValue(((int)(value))));
                }
                this.OnPropertyChanged(dx.ars(-1282449287));
            }
        }
        
        /// <summary>
        /// Select the SLA's status.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("statuscode")]
        public Microsoft.Xrm.Sdk.OptionSetValue StatusCode {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>(dx.ars(-1282458613));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282458600));
                this.SetAttributeValue(dx.ars(-1282458613), value);
                this.OnPropertyChanged(dx.ars(-1282458600));
            }
        }
        
        /// <summary>
        /// Unique identifier of the currency associated with the entity.
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("transactioncurrencyid")]
        public Microsoft.Xrm.Sdk.EntityReference TransactionCurrencyId {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282460759));
            }
        }
        
        /// <summary>
        /// Version Number
        /// </summary>
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("versionnumber")]
        public System.Nullable<long> VersionNumber {
            get {
                return this.GetAttributeValue<System.Nullable<long>>(dx.ars(-1282461175));
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("workflowid")]
        public Microsoft.Xrm.Sdk.EntityReference WorkflowId {
            get {
                return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282422152));
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282422199));
                this.SetAttributeValue(dx.ars(-1282422152), value);
                this.OnPropertyChanged(dx.ars(-1282422199));
            }
        }
        
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("sla_Annotation")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Annotation> sla_Annotation {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Annotation>(dx.ars(-1282468580), null);
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282468580));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Annotation>(dx.ars(-1282468580), null, value);
                this.OnPropertyChanged(dx.ars(-1282468580));
            }
        }
        
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("sla_cases")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Incident> sla_cases {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Incident>(dx.ars(-1282519771), null);
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282519771));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Incident>(dx.ars(-1282519771), null, value);
                this.OnPropertyChanged(dx.ars(-1282519771));
            }
        }
        
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("sla_entitlement")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Entitlement> sla_entitlement {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Entitlement>(dx.ars(-1282536163), null);
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282536163));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Entitlement>(dx.ars(-1282536163), null, value);
                this.OnPropertyChanged(dx.ars(-1282536163));
            }
        }
        
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("sla_entitlementtemplate")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.EntitlementTemplate> sla_entitlementtemplate {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.EntitlementTemplate>(dx.ars(-1282537676), null);
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282537676));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.EntitlementTemplate>(dx.ars(-1282537676), null, value);
                this.OnPropertyChanged(dx.ars(-1282537676));
            }
        }
        
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("sla_slaitem_slaId")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SLAItem> sla_slaitem_slaId {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.SLAItem>(dx.ars(-1282575929), null);
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282575929));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.SLAItem>(dx.ars(-1282575929), null, value);
                this.OnPropertyChanged(dx.ars(-1282575929));
            }
        }
        
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("slabase_AsyncOperations")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.AsyncOperation> slabase_AsyncOperations {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>(dx.ars(-1282443736), null);
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282443736));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.AsyncOperation>(dx.ars(-1282443736), null, value);
                this.OnPropertyChanged(dx.ars(-1282443736));
            }
        }
        
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("slabase_BulkDeleteFailures")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.BulkDeleteFailure> slabase_BulkDeleteFailures {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>(dx.ars(-1282450975), null);
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282450975));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.BulkDeleteFailure>(dx.ars(-1282450975), null, value);
                this.OnPropertyChanged(dx.ars(-1282450975));
            }
        }
        
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("slabase_ProcessSessions")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessSession> slabase_ProcessSessions {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282588793), null);
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282588793));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282588793), null, value);
                this.OnPropertyChanged(dx.ars(-1282588793));
            }
        }
        
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("slabase_userentityinstancedatas")]
        public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UserEntityInstanceData> slabase_userentityinstancedatas {
            get {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>(dx.ars(-1282575905), null);
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282575905));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>(dx.ars(-1282575905), null, value);
                this.OnPropertyChanged(dx.ars(-1282575905));
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningbusinessunit"), Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("business_unit_slabase")]
        public CrmDataProvider.CRMWebService.BusinessUnit business_unit_slabase {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>(dx.ars(-1282428934), null);
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282428934));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.BusinessUnit>(dx.ars(-1282428934), null, value);
                this.OnPropertyChanged(dx.ars(-1282428934));
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdby"), Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_slabase_createdby")]
        public CrmDataProvider.CRMWebService.SystemUser lk_slabase_createdby {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282575999), null);
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdonbehalfby"), Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_slabase_createdonbehalfby")]
        public CrmDataProvider.CRMWebService.SystemUser lk_slabase_createdonbehalfby {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282575972), null);
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedby"), Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_slabase_modifiedby")]
        public CrmDataProvider.CRMWebService.SystemUser lk_slabase_modifiedby {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282576317), null);
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedonbehalfby"), Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_slabase_modifiedonbehalfby")]
        public CrmDataProvider.CRMWebService.SystemUser lk_slabase_modifiedonbehalfby {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282576289), null);
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("businesshoursid"), Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("slabase_businesshoursid")]
        public CrmDataProvider.CRMWebService.Calendar slabase_businesshoursid {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Calendar>(dx.ars(-1282431464), null);
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282431464));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Calendar>(dx.ars(-1282431464), null, value);
                this.OnPropertyChanged(dx.ars(-1282431464));
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("workflowid"), Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("slabase_workflowid")]
        public CrmDataProvider.CRMWebService.Workflow slabase_workflowid {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Workflow>(dx.ars(-1282576381), null);
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282576381));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Workflow>(dx.ars(-1282576381), null, value);
                this.OnPropertyChanged(dx.ars(-1282576381));
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningteam"), Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("team_slaBase")]
        public CrmDataProvider.CRMWebService.Team team_slaBase {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Team>(dx.ars(-1282576360), null);
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282576360));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.Team>(dx.ars(-1282576360), null, value);
                this.OnPropertyChanged(dx.ars(-1282576360));
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("transactioncurrencyid"), Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("TransactionCurrency_SLA")]
        public CrmDataProvider.CRMWebService.TransactionCurrency TransactionCurrency_SLA {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.TransactionCurrency>(dx.ars(-1282576145), null);
            }
        }
        
        [Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owninguser"), Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("user_slabase")]
        public CrmDataProvider.CRMWebService.SystemUser user_slabase {
            get {
                return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282576183), null);
            }
            set {
                this.OnPropertyChanging(dx.ars(-1282576183));
                this.SetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>(dx.ars(-1282576183), null, value);
                this.OnPropertyChanged(dx.ars(-1282576183));
            }
        }
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private void OnPropertyChanging(string propertyName) {
            if ((this.PropertyChanging != null)) {
                this.PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
            }
        }
    }
}
