/*
 * Exposes a "competitorsalesliterature" CRM record, which pairs a competitor with a sales
 * literature item, as typed properties over the base entity's attribute and related-entity
 * collections. The competitor, sales literature and version values can only be read through this
 * class; the record identifier is the one that can be set, and its setter mirrors the value into
 * base.Id. Two many-to-many properties hand out and replace the linked user data and sales
 * literature collections. Setters notify listeners through PropertyChanging and PropertyChanged
 * events whose subscription lists are updated without locks.
 */
namespace CrmDataProvider.CRMWebService
{
	/// <summary>
	/// 'CompetitorSalesLiterature'.<br />
	/// Associates a sales literature for a competitor.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("competitorsalesliterature")]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
	public class CompetitorSalesLiterature : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		#region Constructor

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public CompetitorSalesLiterature() : 
				base(EntityLogicalName)
		{
		}

		#endregion

		#region Attributes & Relationships

		/// <summary>
		/// 'CompetitorId'.<br />
		/// Unique identifier of the competitor.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("competitorid")]
		public System.Nullable<System.Guid> CompetitorId
		{
			get
			{
				// No setter is offered, so this id reaches the object only through its attribute
				// collection; an absent attribute reads as null.
				return this.GetAttributeValue<System.Nullable<System.Guid>>("competitorid");
			}
		}
		
		/// <summary>
		/// 'CompetitorSalesLiteratureId'.<br />
		/// Unique identifier of the competitor sales literature relationship.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("competitorsalesliteratureid")]
		public System.Nullable<System.Guid> CompetitorSalesLiteratureId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>("competitorsalesliteratureid");
			}
			set
			{
				// The order matters to listeners: the changing notice goes out while both the
				// attribute and base.Id still hold the previous value, and the changed notice only
				// after both are updated.
				this.OnPropertyChanging("CompetitorSalesLiteratureId");
				this.SetAttributeValue("competitorsalesliteratureid", value);
				// Worked case: setting a Guid stores it in the attribute and in base.Id; setting
				// null stores null in the attribute and sets base.Id to Guid.Empty, since Id
				// itself cannot be null.
				if (value.HasValue)
				{
					base.Id = value.Value;
				}
				else
				{
					base.Id = System.Guid.Empty;
				}
				this.OnPropertyChanged("CompetitorSalesLiteratureId");
			}
		}
		
		/// <summary>
		/// 'Id'.<br />
		/// Unique identifier for entity instances
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("competitorsalesliteratureid")]
		public override System.Guid Id
		{
			get
			{
				return base.Id;
			}
			set
			{
				// Assigning Id goes through the nullable identifier property rather than base.Id
				// directly, which keeps the attribute filled and raises both events; the
				// non-nullable Guid always arrives with a value, so this path never writes null.
				this.CompetitorSalesLiteratureId = value;
			}
		}

		/// <summary>
		/// 'SalesLiteratureId'.<br />
		/// Unique identifier of the sales literature.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("salesliteratureid")]
		public System.Nullable<System.Guid> SalesLiteratureId
		{
			get
			{
				// Read from the attribute collection like the other read-only ids; null if the
				// column was not retrieved.
				return this.GetAttributeValue<System.Nullable<System.Guid>>("salesliteratureid");
			}
		}
		
		/// <summary>
		/// 'VersionNumber'.<br />
		/// Version Number
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("versionnumber")]
		public System.Nullable<long> VersionNumber
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<long>>("versionnumber");
			}
		}

		/// <summary>
		/// N:N, 'userentityinstancedata_competitorsalesliterature'
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_competitorsalesliterature")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UserEntityInstanceData> userentityinstancedata_competitorsalesliterature
		{
			get
			{
				// Returns the entities held under this relationship name with no role; null if the
				// relationship has not been added to RelatedEntities, as opposed to an empty
				// sequence.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_competitorsalesliterature", null);
			}
			set
			{
				this.OnPropertyChanging("userentityinstancedata_competitorsalesliterature");
				// The supplied sequence replaces whatever was stored for this relationship,
				// between the changing and changed notifications.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_competitorsalesliterature", null, value);
				this.OnPropertyChanged("userentityinstancedata_competitorsalesliterature");
			}
		}
		
		/// <summary>
		/// N:N, 'competitorsalesliterature_association'
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("competitorsalesliterature_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.SalesLiterature> competitorsalesliterature_association
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.SalesLiterature>("competitorsalesliterature_association", null);
			}
			set
			{
				this.OnPropertyChanging("competitorsalesliterature_association");
				// Replaces the linked sales literature set the same way, with the same
				// notification order.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.SalesLiterature>("competitorsalesliterature_association", null, value);
				this.OnPropertyChanged("competitorsalesliterature_association");
			}
		}

		#endregion

		#region Constants
		
		/// <summary>
		/// Handed to the base constructor so new instances start with this logical name; keep it
		/// equal to the value in the EntityLogicalNameAttribute.
		/// </summary>
		public const string EntityLogicalName = "competitorsalesliterature";

		public const int EntityTypeCode = 26;

		#endregion

		#region Events

		/// <summary>
		/// Stored explicitly so the event accessors can swap them atomically and OnPropertyChanged
		/// and OnPropertyChanging can invoke them.
		/// </summary>
		private System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;
		
		private System.ComponentModel.PropertyChangingEventHandler _PropertyChanging;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
            add
			{
				// Retry loop: combine the handler into a snapshot, then publish with
				// CompareExchange only if no other thread replaced the field first; a mismatch
				// returns the fresh value, which becomes the next snapshot.
				System.ComponentModel.PropertyChangedEventHandler _event = _PropertyChanged;
				System.ComponentModel.PropertyChangedEventHandler _prevHandler;
				do
				{
					_prevHandler = _event;
					System.ComponentModel.PropertyChangedEventHandler _newHandler = (System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Combine(_prevHandler, value);
					_event = System.Threading.Interlocked.CompareExchange(ref _PropertyChanged, _newHandler, _prevHandler);
				} while ((_event != _prevHandler));
            }
            remove
			{
				System.ComponentModel.PropertyChangedEventHandler _event = _PropertyChanged;
				System.ComponentModel.PropertyChangedEventHandler _prevHandler;
				do
				{
					_prevHandler = _event;
					// Removing a handler that is not subscribed yields the same delegate, so
					// without contention the loop ends on the first pass without changing
					// anything.
					System.ComponentModel.PropertyChangedEventHandler _newHandler = (System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Remove(_prevHandler, value);
					_event = System.Threading.Interlocked.CompareExchange(ref _PropertyChanged, _newHandler, _prevHandler);
				} while ((_event != _prevHandler));
            }
        }
        
        /// <summary>
        /// Occurs when a property value is changing.
        /// </summary>
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging
		{
            add
			{
				System.ComponentModel.PropertyChangingEventHandler _event = _PropertyChanging;
				System.ComponentModel.PropertyChangingEventHandler _prevHandler;
				do
				{
					_prevHandler = _event;
					// Same compare-and-swap pattern as PropertyChanged, applied to the changing
					// event.
					System.ComponentModel.PropertyChangingEventHandler _newHandler = (System.ComponentModel.PropertyChangingEventHandler)global::System.Delegate.Combine(_prevHandler, value);
					_event = System.Threading.Interlocked.CompareExchange(ref _PropertyChanging, _newHandler, _prevHandler);
				} while ((_event != _prevHandler));
            }
            remove
			{
				System.ComponentModel.PropertyChangingEventHandler _event = _PropertyChanging;
				System.ComponentModel.PropertyChangingEventHandler _prevHandler;
				do
				{
					_prevHandler = _event;
					System.ComponentModel.PropertyChangingEventHandler _newHandler = (System.ComponentModel.PropertyChangingEventHandler)global::System.Delegate.Remove(_prevHandler, value);
					_event = System.Threading.Interlocked.CompareExchange(ref _PropertyChanging, _newHandler, _prevHandler);
				} while ((_event != _prevHandler));
            }
        }
        
        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        private void OnPropertyChanged(string propertyName)
		{
            // No handlers means no notification and no event args allocation.
            if ((this._PropertyChanged != null))
			{
                this._PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// Raises the PropertyChanging event.
        /// </summary>
        /// <param name="propertyName">The name of the property that is changing.</param>
        private void OnPropertyChanging(string propertyName)
		{
            // Runs before a setter writes, so handlers here observe the value about to be
            // replaced.
            if ((this._PropertyChanging != null))
			{
                this._PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
            }
        }

		#endregion
	}
}
