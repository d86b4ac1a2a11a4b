/*
 * Gives typed access to a "privilege" record on top of the SDK Entity. Scalar properties read and
 * write the entity's attribute bag by logical name, and relationship properties read and write its
 * related-entity collections. Each setter raises PropertyChanging before the write and
 * PropertyChanged after it. Id and PrivilegeId are kept in step, so setting either one updates
 * both the "privilegeid" attribute and the base Id. Subscribing to and unsubscribing from both
 * events use lock-free compare-and-swap loops instead of locks.
 */
namespace CrmDataProvider.CRMWebService
{
	#region Entities

	#region Privilege

	/// <summary>
	/// 'Privilege'.<br />
	/// Represents a role privilege. This call is part of the Security Management group.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("privilege")]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
	public class Privilege : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		
		/// <summary>
		/// Default Constructor.
		/// </summary>
		public Privilege() : 
				base(EntityLogicalName)
		{
		}
		
		/// <summary>
		/// Passed to the base constructor, so every instance built with the default constructor
		/// starts with this logical name.
		/// </summary>
		public const string EntityLogicalName = "privilege";
		
		public const int EntityTypeCode = 1023;

		/// <summary>
		/// Backing delegate for PropertyChanged. It is null while nobody is subscribed and is
		/// changed only by the compare-and-swap loops in the event accessors.
		/// </summary>
		private global::System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;

		private global::System.ComponentModel.PropertyChangingEventHandler propertyChangingHandler;

		#region Event Handler Methods

		/// <summary>
		/// Event Handler for the PropertyChanged event and its associated event arguments.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
			// Takes a snapshot of the current handler chain, builds snapshot + value, and installs
			// it only if the field still holds the snapshot. This keeps concurrent subscribers
			// from overwriting each other.
			add
			{
				global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChangedHandler;
				global::System.ComponentModel.PropertyChangedEventHandler comparand;
				do
				{
					comparand = handler;
					// CompareExchange returns the field's value from before the call. If another
					// thread changed the field in the meantime, that value differs from comparand,
					// so the loop retries with the newer chain. If threads A and B both read chain
					// X, A installs X+a, and B's exchange fails and returns X+a, so B then
					// installs X+a+b.
					handler = global::System.Threading.Interlocked.CompareExchange(ref this.propertyChangedHandler,comparand + value,comparand);
				}
				while (handler != comparand);
			}
			// Same retry loop as add, but with delegate removal. Removing a handler that is not in
			// the chain leaves the chain as it was, and removing the last handler leaves the field
			// null.
			remove
			{
				global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChangedHandler;
				global::System.ComponentModel.PropertyChangedEventHandler comparand;
				do
				{
					comparand = handler;
					// The exchange succeeds only when no other thread changed the field since the
					// snapshot, so a concurrent add is not lost.
					handler = global::System.Threading.Interlocked.CompareExchange(ref this.propertyChangedHandler,comparand - value,comparand);
				}
				while (handler != comparand);
			}
		}

		/// <summary>
		/// Event Handler for the PropertyChanging event and its associated event arguments.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging
		{
			// Mirrors the PropertyChanged accessors for the propertyChangingHandler field, with
			// the same snapshot-and-retry loop.
			add
			{
				global::System.ComponentModel.PropertyChangingEventHandler handler = this.propertyChangingHandler;
				global::System.ComponentModel.PropertyChangingEventHandler comparand;
				do
				{
					comparand = handler;
					handler = global::System.Threading.Interlocked.CompareExchange(ref this.propertyChangingHandler,comparand + value,comparand);
				}
				while (handler != comparand);
			}
			remove
			{
				global::System.ComponentModel.PropertyChangingEventHandler handler = this.propertyChangingHandler;
				global::System.ComponentModel.PropertyChangingEventHandler comparand;
				do
				{
					comparand = handler;
					handler = global::System.Threading.Interlocked.CompareExchange(ref this.propertyChangingHandler,comparand - value,comparand);
				}
				while (handler != comparand);
			}
		}

		/// <summary>
		/// Called when a Property Changed.
		/// </summary>
		/// <param name="propertyName">The name of the property that has been updated.</param>
		private void OnPropertyChanged(string propertyName)
		{
			// With no subscribers the field is null, so nothing is raised and no event args are
			// allocated.
			if (this.propertyChangedHandler != null)
				this.propertyChangedHandler.Invoke(this,new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Called when a property change is being made.
		/// </summary>
		/// <param name="propertyName">The name of the property that has is being updated.</param>
		private void OnPropertyChanging(string propertyName)
		{
			// Same null check for PropertyChanging listeners.
			if (this.propertyChangingHandler != null)
				this.propertyChangingHandler.Invoke(this,new global::System.ComponentModel.PropertyChangingEventArgs(propertyName));
		}

		#endregion
		
		#region Attributes

		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("accessright")]
		public global::System.Nullable<int> AccessRight
		{
			get
			{
				// The SDK returns default(T) when the attribute is missing from the bag, so an
				// unloaded AccessRight reads as null.
				return this.GetAttributeValue<global::System.Nullable<int>>("accessright");
			}
			set
			{
				// Raised before SetAttributeValue, so PropertyChanging handlers that read
				// AccessRight still see the old value. PropertyChanged follows the write, so its
				// handlers see the new value.
				this.OnPropertyChanging("AccessRight");
				this.SetAttributeValue("accessright", value);
				this.OnPropertyChanged("AccessRight");
			}
		}
		
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("canbebasic")]
		public global::System.Nullable<bool> CanBeBasic
		{
			get
			{
				return this.GetAttributeValue<global::System.Nullable<bool>>("canbebasic");
			}
			set
			{
				this.OnPropertyChanging("CanBeBasic");
				this.SetAttributeValue("canbebasic", value);
				this.OnPropertyChanged("CanBeBasic");
			}
		}
		
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("canbedeep")]
		public global::System.Nullable<bool> CanBeDeep
		{
			get
			{
				return this.GetAttributeValue<global::System.Nullable<bool>>("canbedeep");
			}
			set
			{
				this.OnPropertyChanging("CanBeDeep");
				this.SetAttributeValue("canbedeep", value);
				this.OnPropertyChanged("CanBeDeep");
			}
		}
		
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("canbeglobal")]
		public global::System.Nullable<bool> CanBeGlobal
		{
			get
			{
				return this.GetAttributeValue<global::System.Nullable<bool>>("canbeglobal");
			}
			set
			{
				this.OnPropertyChanging("CanBeGlobal");
				this.SetAttributeValue("canbeglobal", value);
				this.OnPropertyChanged("CanBeGlobal");
			}
		}
		
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("canbelocal")]
		public global::System.Nullable<bool> CanBeLocal
		{
			get
			{
				return this.GetAttributeValue<global::System.Nullable<bool>>("canbelocal");
			}
			set
			{
				this.OnPropertyChanging("CanBeLocal");
				this.SetAttributeValue("canbelocal", value);
				this.OnPropertyChanged("CanBeLocal");
			}
		}
		
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("name")]
		public string Name
		{
			get
			{
				return this.GetAttributeValue<string>("name");
			}
			set
			{
				this.OnPropertyChanging("Name");
				this.SetAttributeValue("name", value);
				this.OnPropertyChanged("Name");
			}
		}
		
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("privilegeid")]
		public global::System.Nullable<System.Guid> PrivilegeId
		{
			get
			{
				// Reads the attribute bag. The Id override below reads base.Id instead, and this
				// setter is what keeps the two equal.
				return this.GetAttributeValue<global::System.Nullable<System.Guid>>("privilegeid");
			}
			set
			{
				this.OnPropertyChanging("PrivilegeId");
				this.SetAttributeValue("privilegeid", value);
				// Mirrors the nullable attribute into the non-nullable base Id. Setting a value g
				// makes Id return g, and setting null makes Id return Guid.Empty.
				if (value.HasValue)
				{
					base.Id = value.Value;
				}
				else
				{
					base.Id = System.Guid.Empty;
				}
				this.OnPropertyChanged("PrivilegeId");
			}
		}
		
		/// <summary>
		/// Maps to the same "privilegeid" logical name as PrivilegeId, so both properties describe
		/// one stored value.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("privilegeid")]
		public override System.Guid Id
		{
			get
			{
				return base.Id;
			}
			set
			{
				// Routes through PrivilegeId, so assigning Id also writes the attribute and raises
				// change events under the name "PrivilegeId" rather than "Id". The value is always
				// non-null here, so base.Id ends up equal to what was assigned.
				this.PrivilegeId = value;
			}
		}
		
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("versionnumber")]
		public global::System.Nullable<long> VersionNumber
		{
			get
			{
				// Has no setter, so this class never raises change events for it. It reports
				// whatever "versionnumber" value the attribute bag holds, or null if that
				// attribute is absent.
				return this.GetAttributeValue<global::System.Nullable<long>>("versionnumber");
			}
		}

		#endregion
		
		#region Relationships

		/// <summary>
		/// 1:N, 'Privilege_AsyncOperations'
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Privilege_AsyncOperations")]
		public global::System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.AsyncOperation> Privilege_AsyncOperations
		{
			get
			{
				// The null argument passes no EntityRole, since this relationship joins two
				// different entity types. The result comes from this entity's own related-entities
				// collection.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.AsyncOperation>("Privilege_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("Privilege_AsyncOperations");
				// Replaces the related AsyncOperation set stored on this entity under the schema
				// name, with change events around the write as for scalar attributes.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.AsyncOperation>("Privilege_AsyncOperations", null, value);
				this.OnPropertyChanged("Privilege_AsyncOperations");
			}
		}
		
		/// <summary>
		/// 1:N, 'Privilege_BulkDeleteFailures'
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Privilege_BulkDeleteFailures")]
		public global::System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.BulkDeleteFailure> Privilege_BulkDeleteFailures
		{
			get
			{
				// Same pattern as Privilege_AsyncOperations, keyed by the
				// "Privilege_BulkDeleteFailures" schema name.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.BulkDeleteFailure>("Privilege_BulkDeleteFailures", null);
			}
			set
			{
				this.OnPropertyChanging("Privilege_BulkDeleteFailures");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.BulkDeleteFailure>("Privilege_BulkDeleteFailures", null, value);
				this.OnPropertyChanged("Privilege_BulkDeleteFailures");
			}
		}

		/// <summary>
		/// 1:N, 'userentityinstancedata_privilege'
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_privilege")]
		public global::System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.UserEntityInstanceData> userentityinstancedata_privilege
		{
			get
			{
				// The property name keeps the schema name's lowercase spelling, so the name passed
				// to the change events matches the relationship name exactly.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_privilege", null);
			}
			set
			{
				this.OnPropertyChanging("userentityinstancedata_privilege");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_privilege", null, value);
				this.OnPropertyChanged("userentityinstancedata_privilege");
			}
		}
		
		/// <summary>
		/// N:N, 'roleprivileges_association'
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("roleprivileges_association")]
		public global::System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.Role> roleprivileges_association
		{
			get
			{
				// The many-to-many link to Role, read from the same related-entities store with no
				// role. The matching setter replaces the whole related Role set rather than adding
				// to it.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.Role>("roleprivileges_association", null);
			}
			set
			{
				this.OnPropertyChanging("roleprivileges_association");
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.Role>("roleprivileges_association", null, value);
				this.OnPropertyChanged("roleprivileges_association");
			}
		}

		#endregion
	}
	#endregion

	#endregion

}
