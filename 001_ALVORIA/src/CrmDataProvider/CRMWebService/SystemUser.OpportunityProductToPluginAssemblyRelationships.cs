/*
 * Extends the early-bound SystemUser entity with navigation properties, each exposing the
 * OpportunityProduct, OrderClose, Organization, OwnerMapping, PhoneCall, PickListMapping or
 * PluginAssembly records tied to a user through one named relationship. Every getter reads a typed
 * sequence through the inherited Entity.GetRelatedEntities, and every setter replaces it through
 * SetRelatedEntities, so the data sits in the base class's related-entities store; this file
 * declares no fields. Each setter calls OnPropertyChanging before the write and OnPropertyChanged
 * after it, passing the same dx.ars key used for the read and the write. The null second argument
 * in every call leaves the entity role unspecified.
 */
namespace CrmDataProvider.CRMWebService {
	
	
	public partial class SystemUser : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged {
		
		/// <summary>
		/// The attribute string is what the SDK's early-bound mapping reads for this property, and
		/// it is written out literally, while the accessors pass a dx.ars result, so editing one of
		/// the two never changes the other.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_opportunityproductbase_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.OpportunityProduct> lk_opportunityproductbase_createdby {
			// The result comes from the entity's in-memory related-entities collection, so it
			// reflects only records that were loaded with this user or assigned earlier; reading
			// does not query the server.
			get {
				// The generic argument fixes the element type and must match the entity class for
				// this relationship; the role argument is left null because the two ends are
				// different entity types, so there is no self-referencing side to pick.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.OpportunityProduct>(dx.ars(-1282500211), null);
			}
			// Assigning replaces the whole related set stored under this key rather than appending
			// to it.
			set {
				// Called before the write so that anything it triggers still sees the previous
				// collection.
				this.OnPropertyChanging(dx.ars(-1282500211));
				// Stores the new sequence under the same dx.ars key the getter reads, so a
				// following get returns what was just assigned.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.OpportunityProduct>(dx.ars(-1282500211), null, value);
				// Called only after the write so that listeners reacting to the change already see
				// the new collection.
				this.OnPropertyChanged(dx.ars(-1282500211));
			}
		}
		
		/// <summary>
		/// Same pattern as the property above, but with its own dx.ars constant; the constant has
		/// to agree across the get, the set and both notifications, or reads and writes would
		/// address different slots.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_opportunityproductbase_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.OpportunityProduct> lk_opportunityproductbase_modifiedby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.OpportunityProduct>(dx.ars(-1282500485), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282500485));
				// The constant here is identical to the one in the getter, which is what makes a
				// set followed by a get round-trip on this relationship.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.OpportunityProduct>(dx.ars(-1282500485), null, value);
				this.OnPropertyChanged(dx.ars(-1282500485));
			}
		}
		
		/// <summary>
		/// OrderClose records are reached through four separate relationships below, each keyed by
		/// a distinct constant, so the same OrderClose can appear in more than one of these
		/// sequences.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_orderclose_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.OrderClose> lk_orderclose_createdby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.OrderClose>(dx.ars(-1282498621), null);
			}
			set {
				// The changing, write and changed calls happen in this order on every assignment,
				// including one that stores a sequence with no items.
				this.OnPropertyChanging(dx.ars(-1282498621));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.OrderClose>(dx.ars(-1282498621), null, value);
				this.OnPropertyChanged(dx.ars(-1282498621));
			}
		}
		
		/// <summary>
		/// Like its siblings, this accessor has no local state; two reads return whatever the base
		/// store holds at that moment under this key.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_orderclose_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.OrderClose> lk_orderclose_createdonbehalfby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.OrderClose>(dx.ars(-1282498595), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282498595));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.OrderClose>(dx.ars(-1282498595), null, value);
				this.OnPropertyChanged(dx.ars(-1282498595));
			}
		}
		
		/// <summary>
		/// Only the dx.ars argument and the attribute string differ from the neighbouring
		/// OrderClose properties; the element type and the null role are the same.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_orderclose_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.OrderClose> lk_orderclose_modifiedby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.OrderClose>(dx.ars(-1282498681), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282498681));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.OrderClose>(dx.ars(-1282498681), null, value);
				this.OnPropertyChanged(dx.ars(-1282498681));
			}
		}
		
		/// <summary>
		/// Assigning here leaves the other three OrderClose relationships untouched, because each
		/// is stored under its own key.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_orderclose_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.OrderClose> lk_orderclose_modifiedonbehalfby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.OrderClose>(dx.ars(-1282498970), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282498970));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.OrderClose>(dx.ars(-1282498970), null, value);
				this.OnPropertyChanged(dx.ars(-1282498970));
			}
		}
		
		/// <summary>
		/// Organization is reached through four relationships in this file, each stored under its
		/// own key.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_organization_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Organization> lk_organization_createdonbehalfby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Organization>(dx.ars(-1282489381), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282489381));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Organization>(dx.ars(-1282489381), null, value);
				this.OnPropertyChanged(dx.ars(-1282489381));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_organization_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Organization> lk_organization_modifiedonbehalfby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Organization>(dx.ars(-1282489469), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282489469));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Organization>(dx.ars(-1282489469), null, value);
				this.OnPropertyChanged(dx.ars(-1282489469));
			}
		}
		
		/// <summary>
		/// Keyed by a different constant from the two Organization properties above, so values set
		/// through one of them are not visible through this one.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_organizationbase_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Organization> lk_organizationbase_createdby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Organization>(dx.ars(-1282489752), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282489752));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Organization>(dx.ars(-1282489752), null, value);
				this.OnPropertyChanged(dx.ars(-1282489752));
			}
		}
		
		/// <summary>
		/// Same get-and-set pattern; the element type stays Organization and the role stays
		/// unspecified.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_organizationbase_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Organization> lk_organizationbase_modifiedby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Organization>(dx.ars(-1282489780), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282489780));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Organization>(dx.ars(-1282489780), null, value);
				this.OnPropertyChanged(dx.ars(-1282489780));
			}
		}
		
		/// <summary>
		/// The four OwnerMapping properties that follow repeat the pattern with four distinct
		/// constants.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_ownermapping_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.OwnerMapping> lk_ownermapping_createdby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.OwnerMapping>(dx.ars(-1282488330), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282488330));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.OwnerMapping>(dx.ars(-1282488330), null, value);
				this.OnPropertyChanged(dx.ars(-1282488330));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_ownermapping_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.OwnerMapping> lk_ownermapping_createdonbehalfby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.OwnerMapping>(dx.ars(-1282488362), null);
			}
			set {
				// The notification uses the same argument as the write, so listeners are told
				// about the property that actually changed.
				this.OnPropertyChanging(dx.ars(-1282488362));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.OwnerMapping>(dx.ars(-1282488362), null, value);
				this.OnPropertyChanged(dx.ars(-1282488362));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_ownermapping_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.OwnerMapping> lk_ownermapping_modifiedby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.OwnerMapping>(dx.ars(-1282488386), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282488386));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.OwnerMapping>(dx.ars(-1282488386), null, value);
				this.OnPropertyChanged(dx.ars(-1282488386));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_ownermapping_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.OwnerMapping> lk_ownermapping_modifiedonbehalfby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.OwnerMapping>(dx.ars(-1282488417), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282488417));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.OwnerMapping>(dx.ars(-1282488417), null, value);
				this.OnPropertyChanged(dx.ars(-1282488417));
			}
		}
		
		/// <summary>
		/// Worked case: assigning a list of two PhoneCall records calls OnPropertyChanging with
		/// this key, stores both under it, calls OnPropertyChanged with it, and a later get on this
		/// property yields those two records.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_phonecall_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PhoneCall> lk_phonecall_createdby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PhoneCall>(dx.ars(-1282489018), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282489018));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PhoneCall>(dx.ars(-1282489018), null, value);
				this.OnPropertyChanged(dx.ars(-1282489018));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_phonecall_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PhoneCall> lk_phonecall_createdonbehalfby {
			get {
				// Reads a separate slot from the createdby property above, so the two PhoneCall
				// sequences stay independent.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PhoneCall>(dx.ars(-1282489053), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282489053));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PhoneCall>(dx.ars(-1282489053), null, value);
				this.OnPropertyChanged(dx.ars(-1282489053));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_phonecall_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PhoneCall> lk_phonecall_modifiedby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PhoneCall>(dx.ars(-1282489084), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282489084));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PhoneCall>(dx.ars(-1282489084), null, value);
				this.OnPropertyChanged(dx.ars(-1282489084));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_phonecall_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PhoneCall> lk_phonecall_modifiedonbehalfby {
			get {
				// Getter and setter both use this one constant, so a set followed by a get
				// round-trips.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PhoneCall>(dx.ars(-1282488858), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282488858));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PhoneCall>(dx.ars(-1282488858), null, value);
				this.OnPropertyChanged(dx.ars(-1282488858));
			}
		}
		
		/// <summary>
		/// The four PickListMapping properties repeat the pattern with their own distinct
		/// constants.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_picklistmapping_createdby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PickListMapping> lk_picklistmapping_createdby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PickListMapping>(dx.ars(-1282483364), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282483364));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PickListMapping>(dx.ars(-1282483364), null, value);
				this.OnPropertyChanged(dx.ars(-1282483364));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_picklistmapping_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PickListMapping> lk_picklistmapping_createdonbehalfby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PickListMapping>(dx.ars(-1282483453), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282483453));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PickListMapping>(dx.ars(-1282483453), null, value);
				this.OnPropertyChanged(dx.ars(-1282483453));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_picklistmapping_modifiedby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PickListMapping> lk_picklistmapping_modifiedby {
			get {
				// The element type must stay PickListMapping here; the getter and setter share one
				// type argument for each relationship.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PickListMapping>(dx.ars(-1282483218), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282483218));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PickListMapping>(dx.ars(-1282483218), null, value);
				this.OnPropertyChanged(dx.ars(-1282483218));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_picklistmapping_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PickListMapping> lk_picklistmapping_modifiedonbehalfby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PickListMapping>(dx.ars(-1282483246), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282483246));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PickListMapping>(dx.ars(-1282483246), null, value);
				this.OnPropertyChanged(dx.ars(-1282483246));
			}
		}
		
		/// <summary>
		/// Only two PluginAssembly relationships appear in this file; each is keyed by its own
		/// constant.
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_pluginassembly_createdonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PluginAssembly> lk_pluginassembly_createdonbehalfby {
			get {
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PluginAssembly>(dx.ars(-1282483940), null);
			}
			set {
				this.OnPropertyChanging(dx.ars(-1282483940));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PluginAssembly>(dx.ars(-1282483940), null, value);
				this.OnPropertyChanged(dx.ars(-1282483940));
			}
		}
		
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_pluginassembly_modifiedonbehalfby")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.PluginAssembly> lk_pluginassembly_modifiedonbehalfby {
			get {
				// The last accessor follows the same rule: the type argument, the null role and
				// the dx.ars key match the setter below, so data written there is read back here.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.PluginAssembly>(dx.ars(-1282483766), null);
			}
			set {
				// As in every setter in this file, the changing call comes first, then the write,
				// then the changed call.
				this.OnPropertyChanging(dx.ars(-1282483766));
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.PluginAssembly>(dx.ars(-1282483766), null, value);
				this.OnPropertyChanged(dx.ars(-1282483766));
			}
		}
	}
}
