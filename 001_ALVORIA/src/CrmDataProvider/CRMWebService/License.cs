/*
 * Wraps the SDK Entity as a typed "license" record whose properties read and write its attribute
 * collection. Each setter raises PropertyChanging, stores the value with SetAttributeValue, then
 * raises PropertyChanged, so listeners get a notification before and after every change. Id and
 * LicenseId stay in step because both setters end in LicenseId, which also writes base.Id.
 * OrganizationId and organization_licenses have no setter. Subscribers for the two events live in
 * two private delegate fields, which are updated with compare-and-swap loops instead of locks.
 */
namespace CrmDataProvider.CRMWebService
{
	/// <summary>
	/// 'License'.<br />
	/// 
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute(), 
	 Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("license"), 
	 System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
	public class License : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Logical name of the entity.
		/// </summary>
		public const string EntityLogicalName = "license";
		
		/// <summary>
		/// Entity's Object Type Code.
		/// </summary>
		public const int EntityTypeCode = 2027;
		
		/// <summary>
		/// Holds the PropertyChanged subscribers; it is null when there are none, and
		/// OnPropertyChanged reads it to decide whether to raise the event.
		/// </summary>
		private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
		
		/// <summary>
		/// Holds the PropertyChanging subscribers; it is null when there are none, and
		/// OnPropertyChanging checks it the same way.
		/// </summary>
		private System.ComponentModel.PropertyChangingEventHandler propertyChangingHandler;
		
		/// <summary>
		/// Date and time when the license was installed.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("installedon")]
		public System.Nullable<System.DateTime> InstalledOn
		{
			get
			{
				// GetAttributeValue returns default(T) when the attribute is absent, so an unset
				// install date comes back as null rather than an exception.
				return this.GetAttributeValue<System.Nullable<System.DateTime>>(dx.ars(-1282496710));
			}
			set
			{
				// The notification name and the attribute key come from different dx.ars
				// arguments, so this setter uses two separate values that must stay paired.
				this.OnPropertyChanging(dx.ars(-1282496760));
				this.SetAttributeValue(dx.ars(-1282496710), value);
				this.OnPropertyChanged(dx.ars(-1282496760));
			}
		}
		
		/// <summary>
		/// Unique identifier of the license.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("licenseid")]
		public System.Nullable<System.Guid> LicenseId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282496738));
			}
			set
			{
				// The notification brackets both writes below, so listeners see the attribute and
				// base.Id updated together.
				this.OnPropertyChanging(dx.ars(-1282496530));
				this.SetAttributeValue(dx.ars(-1282496738), value);
				// The Guid is mirrored into base.Id, so the two identifiers cannot disagree.
				if (value.HasValue)
				{
					base.Id = value.Value;
				}
				else
				{
					// A null LicenseId clears base.Id to Guid.Empty. For example, assigning null
					// after a real Guid leaves Id reading Guid.Empty and not the old value.
					base.Id = System.Guid.Empty;
				}
				this.OnPropertyChanged(dx.ars(-1282496530));
			}
		}
		
		/// <summary>
		/// Gets or sets the unique identifier of a license.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("licenseid")]
		public override System.Guid Id
		{
			get
			{
				return base.Id;
			}
			set
			{
				// Setting Id goes through LicenseId so the attribute, base.Id and the
				// notifications all update. Assigning Guid.Empty stores a non-null Guid.Empty in
				// the attribute.
				this.LicenseId = value;
			}
		}
		
		/// <summary>
		/// Value of the license.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("licensekey")]
		public string LicenseKey
		{
			get
			{
				return this.GetAttributeValue<string>(dx.ars(-1282496514));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282496561));
				this.SetAttributeValue(dx.ars(-1282496514), value);
				this.OnPropertyChanged(dx.ars(-1282496561));
			}
		}
		
		/// <summary>
		/// Unique identifier of the license type.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("licensetype")]
		public System.Nullable<System.Guid> LicenseType
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>(dx.ars(-1282496548));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282496590));
				this.SetAttributeValue(dx.ars(-1282496548), value);
				this.OnPropertyChanged(dx.ars(-1282496590));
			}
		}
		
		/// <summary>
		/// Unique identifier of the organization with which the license is associated.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("organizationid")]
		public Microsoft.Xrm.Sdk.EntityReference OrganizationId
		{
			get
			{
				// There is no setter, so this reference can only be read from the attribute
				// collection.
				return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>(dx.ars(-1282454686));
			}
		}
		
		/// <summary>
		/// Version number of the time zone (daylight saving) rules.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("timezoneruleversionnumber")]
		public System.Nullable<int> TimeZoneRuleVersionNumber
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<int>>(dx.ars(-1282460695));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282460727));
				this.SetAttributeValue(dx.ars(-1282460695), value);
				this.OnPropertyChanged(dx.ars(-1282460727));
			}
		}
		
		/// <summary>
		/// Time zone code that was in use when the record was created.
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("utcconversiontimezonecode")]
		public System.Nullable<int> UTCConversionTimeZoneCode
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<int>>(dx.ars(-1282461111));
			}
			set
			{
				this.OnPropertyChanging(dx.ars(-1282461143));
				this.SetAttributeValue(dx.ars(-1282461111), value);
				this.OnPropertyChanged(dx.ars(-1282461143));
			}
		}

        /// <summary>
		/// 1:N, 'userentityinstancedata_license'
		/// </summary>
		[Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_license")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UserEntityInstanceData> userentityinstancedata_license
		{
			get
			{
				// The null role argument asks for the relationship without a primary or
				// referencing role.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>(dx.ars(-1282496640), null);
			}
			set
			{
                // Unlike the attribute setters, this relationship setter uses the same dx.ars
                // argument for the notification name and for the relationship key.
                this.OnPropertyChanging(dx.ars(-1282496640));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>(dx.ars(-1282496640), null, value);
                this.OnPropertyChanged(dx.ars(-1282496640));
			}
		}

        /// <summary>
		/// N:1, 'organization_licenses'
		/// </summary>
		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("organizationid"), 
		 Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("organization_licenses")]
		public CrmDataProvider.CRMWebService.Organization organization_licenses
		{
			get
			{
				// This is the many-to-one side, read with the same null role, and it offers no
				// setter.
				return this.GetRelatedEntity<CrmDataProvider.CRMWebService.Organization>(dx.ars(-1282496923), null);
			}
		}

        #region INotifyPropertyChanged && INotifyPropertyChanging utilities / events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Takes a snapshot of the current subscriber list so the loop can detect a
				// concurrent change.
				System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChangedHandler;
				System.ComponentModel.PropertyChangedEventHandler eventHandlerT;
				do
				{
					eventHandlerT = handler;
					// Delegate.Combine builds a new delegate and leaves the snapshot unchanged, so
					// a failed swap discards nothing that is shared.
					System.ComponentModel.PropertyChangedEventHandler eventHandler = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(eventHandlerT, value);
					// CompareExchange stores the combined delegate only if the field still equals
					// the snapshot. It returns what the field held, and if another thread changed
					// the field in between, the loop retries with that newer value, so no
					// subscription is lost.
					handler = System.Threading.Interlocked.CompareExchange(ref this.propertyChangedHandler, eventHandler, eventHandlerT);
				}
				while (handler != eventHandlerT);
            }
			remove
			{
				System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChangedHandler;
				System.ComponentModel.PropertyChangedEventHandler eventHandlerT;
				do
				{
					eventHandlerT = handler;
					// Delegate.Remove returns null once the last handler is gone, which resets the
					// field so OnPropertyChanged skips raising the event.
					System.ComponentModel.PropertyChangedEventHandler eventHandler = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(eventHandlerT, value);
					// This is the same retry-on-interference swap as in add, applied to the
					// reduced list.
					handler = System.Threading.Interlocked.CompareExchange(ref this.propertyChangedHandler, eventHandler, eventHandlerT);
				}
				while (handler != eventHandlerT);
			}
		}

        /// <summary>
        /// Occurs when a property value is changing.
        /// </summary>
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging
		{
			add
			{
				System.ComponentModel.PropertyChangingEventHandler handler = this.propertyChangingHandler;
				System.ComponentModel.PropertyChangingEventHandler eventHandlerT;
				do
				{
					eventHandlerT = handler;
					// This mirrors the PropertyChanged add path for the changing-event field.
					System.ComponentModel.PropertyChangingEventHandler eventHandler = (System.ComponentModel.PropertyChangingEventHandler)System.Delegate.Combine(eventHandlerT, value);
					handler = System.Threading.Interlocked.CompareExchange(ref this.propertyChangingHandler, eventHandler, eventHandlerT);
				}
				while (handler != eventHandlerT);
            }
			remove
			{
				System.ComponentModel.PropertyChangingEventHandler handler = this.propertyChangingHandler;
				System.ComponentModel.PropertyChangingEventHandler eventHandlerT;
				do
				{
					eventHandlerT = handler;
					// This mirrors the PropertyChanged remove path, and the field returns to null
					// after the final handler is removed.
					System.ComponentModel.PropertyChangingEventHandler eventHandler = (System.ComponentModel.PropertyChangingEventHandler)System.Delegate.Remove(eventHandlerT, value);
					handler = System.Threading.Interlocked.CompareExchange(ref this.propertyChangingHandler, eventHandler, eventHandlerT);
				}
				while (handler != eventHandlerT);
			}
		}


        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
			// When nobody has subscribed, no PropertyChangedEventArgs is allocated and nothing
			// runs.
			if ((this.propertyChangedHandler != null))
			{
				// The sender is this entity and the name is the one the setter passed in, so every
				// subscriber in the combined delegate gets the same arguments.
				this.propertyChangedHandler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}

        /// <summary>
        /// Raises the PropertyChanging event.
        /// </summary>
        private void OnPropertyChanging(string propertyName)
        {
			// Every setter calls this before writing, so handlers can still read the old value
			// through the getter.
			if ((this.propertyChangingHandler != null))
			{
				this.propertyChangingHandler(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
			}
		}

	#endregion
}

}
