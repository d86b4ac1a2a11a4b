/*
 * Extends the system job entity with typed navigation properties, each one following a many-to-one
 * relationship from another record type to the job. Each getter reads the related record from the
 * base entity's related-entity collection, keyed by the relationship schema name. Each setter
 * stores a record under that key, with a property-changing notification before the store and a
 * property-changed notification after it. Most properties are tagged with the regardingobjectid
 * column. SdkMessageProcessingStep uses owningextensionid, and the two owner properties use
 * owninguser and owningteam and have no setter.
 */
namespace CrmDataProvider.CRMWebService
{
	
	
	/// <summary>
	/// Represents an system job in Microsoft Dynamics CRM.
	/// </summary>
	public partial class AsyncOperation : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{

		/// <summary>
		/// N:1, SalesLiteratureItem_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SalesLiteratureItem_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.SalesLiteratureItem SalesLiteratureItem_AsyncOperations
		{
			// Reads only what the base entity already holds in its related-entity collection;
			// nothing is fetched from the server here, and the result is null when no record has
			// been attached under this schema name.
			get
			{
				// The null argument is the entity role; it stays unset because the two ends of
				// this relationship are different entity types, so the schema name alone is enough
				// to identify the entry.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SalesLiteratureItem>("SalesLiteratureItem_AsyncOperations", null);
			}
			// Setters in this class all follow the same three steps: changing notification, store,
			// changed notification.
			set
			{
				// Raised before the store so a handler still sees the previous related record;
				// moving it after the store would hand listeners the new value twice.
				this.OnPropertyChanging("SalesLiteratureItem_AsyncOperations");
				// Passing null removes the entry for this schema name; any other value replaces
				// whatever was stored under it.
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SalesLiteratureItem>("SalesLiteratureItem_AsyncOperations", null, value);
				// Raised only after the store, so a handler that reads the property back gets the
				// value just assigned.
				this.OnPropertyChanged("SalesLiteratureItem_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, SalesOrder_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SalesOrder_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.SalesOrder SalesOrder_AsyncOperations
		{
			// Shares the regardingobjectid column with the sales literature property above, but
			// uses its own collection key.
			get
			{
				// A record stored through SalesLiteratureItem_AsyncOperations is not returned here
				// even though both map to the same column, because the lookup key is
				// SalesOrder_AsyncOperations.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SalesOrder>("SalesOrder_AsyncOperations", null);
			}
			set
			{
				// The string passed to both notifications is exactly the property name; listeners
				// that match on names, such as data binding, stop updating if the property is
				// renamed and this literal is not.
				this.OnPropertyChanging("SalesOrder_AsyncOperations");
				// Three strings must stay in step: the schema name in the attribute, this key, and
				// the one in the getter; if they differ, a stored value cannot be read back
				// through the property.
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SalesOrder>("SalesOrder_AsyncOperations", null, value);
				this.OnPropertyChanged("SalesOrder_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, SalesOrderDetail_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SalesOrderDetail_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.SalesOrderDetail SalesOrderDetail_AsyncOperations
		{
			get
			{
				// The generic argument sets the declared return type; SalesOrderDetail is the
				// entity class from this namespace.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SalesOrderDetail>("SalesOrderDetail_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("SalesOrderDetail_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SalesOrderDetail>("SalesOrderDetail_AsyncOperations", null, value);
				this.OnPropertyChanged("SalesOrderDetail_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, SavedQuery_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SavedQuery_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.SavedQuery SavedQuery_AsyncOperations
		{
			get
			{
				// As with the other getters, reading this property has no side effects and raises
				// no notification.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SavedQuery>("SavedQuery_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("SavedQuery_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SavedQuery>("SavedQuery_AsyncOperations", null, value);
				this.OnPropertyChanged("SavedQuery_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, SdkMessageProcessingStep_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SdkMessageProcessingStep_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningextensionid")]
		public CrmDataProvider.CRMWebService.SdkMessageProcessingStep SdkMessageProcessingStep_AsyncOperations
		{
			// Bound to owningextensionid rather than regardingobjectid, so this is a separate link
			// from the regarding-record properties around it, kept under its own schema name.
			get
			{
				// Returns null until a processing step record has been placed under
				// SdkMessageProcessingStep_AsyncOperations.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SdkMessageProcessingStep>("SdkMessageProcessingStep_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("SdkMessageProcessingStep_AsyncOperations");
				// Storing a step here leaves every regardingobjectid-based entry in the collection
				// unchanged.
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SdkMessageProcessingStep>("SdkMessageProcessingStep_AsyncOperations", null, value);
				this.OnPropertyChanged("SdkMessageProcessingStep_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, SemiAnnualFiscalCalendar_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SemiAnnualFiscalCalendar_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.SemiAnnualFiscalCalendar SemiAnnualFiscalCalendar_AsyncOperations
		{
			get
			{
				// The property name and the schema name are the same string, which is the pattern
				// for every property in this class.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SemiAnnualFiscalCalendar>("SemiAnnualFiscalCalendar_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("SemiAnnualFiscalCalendar_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SemiAnnualFiscalCalendar>("SemiAnnualFiscalCalendar_AsyncOperations", null, value);
				this.OnPropertyChanged("SemiAnnualFiscalCalendar_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, Service_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Service_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.Service Service_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Service>("Service_AsyncOperations", null);
			}
			// Setting Service_AsyncOperations raises the notifications even when the new value is
			// the same record as the old one; no equality check is made before the store.
			set
			{
				this.OnPropertyChanging("Service_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Service>("Service_AsyncOperations", null, value);
				this.OnPropertyChanged("Service_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, ServiceAppointment_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("ServiceAppointment_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.ServiceAppointment ServiceAppointment_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.ServiceAppointment>("ServiceAppointment_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("ServiceAppointment_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.ServiceAppointment>("ServiceAppointment_AsyncOperations", null, value);
				this.OnPropertyChanged("ServiceAppointment_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, SharePointDocumentLocation_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SharePointDocumentLocation_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.SharePointDocumentLocation SharePointDocumentLocation_AsyncOperations
		{
			get
			{
				// Typed as SharePointDocumentLocation; the getter returns whatever is held under
				// this schema name, or null when nothing is.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SharePointDocumentLocation>("SharePointDocumentLocation_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("SharePointDocumentLocation_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SharePointDocumentLocation>("SharePointDocumentLocation_AsyncOperations", null, value);
				this.OnPropertyChanged("SharePointDocumentLocation_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, SharePointSite_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SharePointSite_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.SharePointSite SharePointSite_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SharePointSite>("SharePointSite_AsyncOperations", null);
			}
			set
			{
				// Same pattern: notify changing, store under SharePointSite_AsyncOperations,
				// notify changed.
				this.OnPropertyChanging("SharePointSite_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SharePointSite>("SharePointSite_AsyncOperations", null, value);
				this.OnPropertyChanged("SharePointSite_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, Site_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Site_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.Site Site_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Site>("Site_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("Site_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Site>("Site_AsyncOperations", null, value);
				this.OnPropertyChanged("Site_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, slabase_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("slabase_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.SLA slabase_AsyncOperations
		{
			get
			{
				// The property name keeps the lowercase schema name slabase_AsyncOperations, while
				// the element type is SLA; the key string must match the schema name exactly as
				// written.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SLA>("slabase_AsyncOperations", null);
			}
			set
			{
				// The notification carries the lowercase name slabase_AsyncOperations, so a
				// listener filtering on a capitalised name would miss it.
				this.OnPropertyChanging("slabase_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SLA>("slabase_AsyncOperations", null, value);
				this.OnPropertyChanged("slabase_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, SocialActivity_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SocialActivity_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.SocialActivity SocialActivity_AsyncOperations
		{
			get
			{
				// Keyed by SocialActivity_AsyncOperations and typed as SocialActivity; empty when
				// no record has been attached.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SocialActivity>("SocialActivity_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("SocialActivity_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SocialActivity>("SocialActivity_AsyncOperations", null, value);
				this.OnPropertyChanged("SocialActivity_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, SocialProfile_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SocialProfile_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.SocialProfile SocialProfile_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SocialProfile>("SocialProfile_AsyncOperations", null);
			}
			set
			{
				// Replaces any previously stored SocialProfile under this key; there is no way to
				// hold two profiles for this relationship through the property.
				this.OnPropertyChanging("SocialProfile_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SocialProfile>("SocialProfile_AsyncOperations", null, value);
				this.OnPropertyChanged("SocialProfile_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, Subject_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Subject_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.Subject Subject_AsyncOperations
		{
			get
			{
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Subject>("Subject_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("Subject_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Subject>("Subject_AsyncOperations", null, value);
				this.OnPropertyChanged("Subject_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, system_user_asyncoperation
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("system_user_asyncoperation"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owninguser")]
		public CrmDataProvider.CRMWebService.SystemUser system_user_asyncoperation
		{
			// Read-only: with no setter, the owning user can only appear here if it was already
			// put into the related-entity collection some other way.
			get
			{
				// Both this and SystemUser_AsyncOperations return SystemUser, but they use
				// different schema names and columns (owninguser versus regardingobjectid), so
				// each reads a separate entry.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("system_user_asyncoperation", null);
			}
		}
		
		/// <summary>
		/// N:1, SystemForm_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SystemForm_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.SystemForm SystemForm_AsyncOperations
		{
			get
			{
				// Keyed by SystemForm_AsyncOperations; returns null until a form record is
				// attached.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemForm>("SystemForm_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("SystemForm_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SystemForm>("SystemForm_AsyncOperations", null, value);
				this.OnPropertyChanged("SystemForm_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, SystemUser_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SystemUser_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.SystemUser SystemUser_AsyncOperations
		{
			get
			{
				// Reads the user that the job is regarding, not the owning user exposed by
				// system_user_asyncoperation.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("SystemUser_AsyncOperations", null);
			}
			set
			{
				// Only this regarding-user link is settable; the owner link of the same type has
				// no setter.
				this.OnPropertyChanging("SystemUser_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.SystemUser>("SystemUser_AsyncOperations", null, value);
				this.OnPropertyChanged("SystemUser_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, Task_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Task_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.Task Task_AsyncOperations
		{
			get
			{
				// The type argument is the Task entity class from this namespace.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Task>("Task_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("Task_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Task>("Task_AsyncOperations", null, value);
				this.OnPropertyChanged("Task_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, team_asyncoperation
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("team_asyncoperation"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningteam")]
		public CrmDataProvider.CRMWebService.Team team_asyncoperation
		{
			// Read-only owner link, bound to owningteam; the class offers no setter for it.
			get
			{
				// The key team_asyncoperation differs from Team_AsyncOperations in more than
				// letter case (the plural s as well), and the two map to different columns, so the
				// getters do not share a value.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Team>("team_asyncoperation", null);
			}
		}
		
		/// <summary>
		/// N:1, Team_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Team_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.Team Team_AsyncOperations
		{
			get
			{
				// Returns the team the job is regarding, held apart from the owning team above.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Team>("Team_AsyncOperations", null);
			}
			set
			{
				// Notifies under Team_AsyncOperations; a listener watching team_asyncoperation
				// gets no event from this setter.
				this.OnPropertyChanging("Team_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Team>("Team_AsyncOperations", null, value);
				this.OnPropertyChanged("Team_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, Template_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Template_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.Template Template_AsyncOperations
		{
			get
			{
				// Returns null unless a Template record has been stored under
				// Template_AsyncOperations.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Template>("Template_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("Template_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Template>("Template_AsyncOperations", null, value);
				this.OnPropertyChanged("Template_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, Territory_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Territory_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.Territory Territory_AsyncOperations
		{
			get
			{
				// Keyed by Territory_AsyncOperations and bound to regardingobjectid like most
				// properties in this class.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Territory>("Territory_AsyncOperations", null);
			}
			set
			{
				// The notification name must match the property name so that change listeners pick
				// up the new territory.
				this.OnPropertyChanging("Territory_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.Territory>("Territory_AsyncOperations", null, value);
				this.OnPropertyChanged("Territory_AsyncOperations");
			}
		}
		
		/// <summary>
		/// N:1, TransactionCurrency_AsyncOperations
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("TransactionCurrency_AsyncOperations"), Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public CrmDataProvider.CRMWebService.TransactionCurrency TransactionCurrency_AsyncOperations
		{
			get
			{
				// Returns the currency record held under TransactionCurrency_AsyncOperations, or
				// null when none is attached.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.TransactionCurrency>("TransactionCurrency_AsyncOperations", null);
			}
			set
			{
				// The notification is raised before SetRelatedEntity runs, so listeners still see
				// the old currency during the changing event.
				this.OnPropertyChanging("TransactionCurrency_AsyncOperations");
				this.SetRelatedEntity<CrmDataProvider.CRMWebService.TransactionCurrency>("TransactionCurrency_AsyncOperations", null, value);
				// Completes the setter's change pair; a handler reading the property now gets the
				// currency just stored, or null if null was assigned.
				this.OnPropertyChanged("TransactionCurrency_AsyncOperations");
			}
		}
	}
}
#pragma warning restore CS1591
