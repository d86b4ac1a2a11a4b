/*
 * Wraps a generic CRM entity record of logical name "competitorproduct" in typed properties,
 * reading each field from the entity's attribute collection by its logical name. The competitor,
 * product and version fields are read-only here, so their values arrive only through whatever
 * fills the attribute collection, such as a retrieve. The record's own identifier is the one
 * writable field, and its setter keeps the attribute and the base Id in step. Two many-to-many
 * properties read and replace related-entity collections, and every setter raises PropertyChanging
 * before its change and PropertyChanged after it.
 */
namespace CrmDataProvider.CRMWebService
{
	/// <summary>
	/// 'CompetitorProduct'.<br />
	/// Links a competitor product to a competitor.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("competitorproduct")]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
	public class CompetitorProduct : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		#region Constructor

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public CompetitorProduct() : 
				base(EntityLogicalName)
		{
		}

		#endregion

		#region Attributes & Relationships

		/// <summary>
		/// 'CompetitorId'.<br />
		/// Unique identifier for the competitor with which the competitor product is associated.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("competitorid")]
		public System.Nullable<System.Guid> CompetitorId
		{
			get
			{
				// GetAttributeValue returns default, here null, when the attribute is absent from
				// the collection, so a record loaded without this column reads as null rather than
				// throwing.
				return this.GetAttributeValue<System.Nullable<System.Guid>>("competitorid");
			}
		}
		
		/// <summary>
		/// 'CompetitorProductId'.<br />
		/// Unique identifier of the competitor product.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("competitorproductid")]
		public System.Nullable<System.Guid> CompetitorProductId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>("competitorproductid");
			}
			set
			{
				// Raised before the attribute and Id are touched, so PropertyChanging handlers
				// still see the old identifier.
				this.OnPropertyChanging("CompetitorProductId");
				this.SetAttributeValue("competitorproductid", value);
				// Keeps base.Id consistent with the attribute: assigning a Guid sets both to it,
				// while assigning null stores null in the attribute and Guid.Empty in Id.
				if (value.HasValue)
				{
					base.Id = value.Value;
				}
				else
				{
					base.Id = System.Guid.Empty;
				}
				this.OnPropertyChanged("CompetitorProductId");
			}
		}
		
		/// <summary>
		/// 'Id'.<br />
		/// Unique identifier for entity instances
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("competitorproductid")]
		public override System.Guid Id
		{
			// Returns the base Id, which the identifier setter keeps in step, instead of reading
			// the attribute collection.
			get
			{
				return base.Id;
			}
			set
			{
				// Routes through CompetitorProductId so the attribute, base Id and change events
				// all update together; the Guid converts to a nullable with a value, so setting Id
				// to Guid.Empty stores Guid.Empty in the attribute, not null.
				this.CompetitorProductId = value;
			}
		}

		/// <summary>
		/// 'ProductId'.<br />
		/// Unique identifier for the product that is associated with the competitor product.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("productid")]
		public System.Nullable<System.Guid> ProductId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>("productid");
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
		/// N:N, 'userentityinstancedata_competitorproduct'
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_competitorproduct")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.UserEntityInstanceData> userentityinstancedata_competitorproduct
		{
			get
			{
				// The null argument asks for the relationship without an entity role; the SDK
				// returns null when this relationship is not present in RelatedEntities, so
				// callers should check before enumerating.
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_competitorproduct", null);
			}
			set
			{
				this.OnPropertyChanging("userentityinstancedata_competitorproduct");
				// Replaces the whole related set stored for this relationship with value rather
				// than appending to it.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_competitorproduct", null, value);
				this.OnPropertyChanged("userentityinstancedata_competitorproduct");
			}
		}
		
		/// <summary>
		/// N:N, 'competitorproduct_association'
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("competitorproduct_association")]
		public System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Competitor> competitorproduct_association
		{
			get
			{
				return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Competitor>("competitorproduct_association", null);
			}
			set
			{
				this.OnPropertyChanging("competitorproduct_association");
				// Same order as the other relationship setter: changing event, replacement of the
				// related set, then changed event.
				this.SetRelatedEntities<CrmDataProvider.CRMWebService.Competitor>("competitorproduct_association", null, value);
				this.OnPropertyChanged("competitorproduct_association");
			}
		}

		#endregion

		#region Constants
		
		/// <summary>
		/// Passed to the base constructor, so every instance created with the default constructor
		/// carries this logical name; it must match the EntityLogicalNameAttribute on the class.
		/// </summary>
		public const string EntityLogicalName = "competitorproduct";

		public const int EntityTypeCode = 1006;

		#endregion

		#region Events

		/// <summary>
		/// Backing delegates for the two events; the custom accessors below update them and the
		/// On... methods invoke them.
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
				// Lock-free subscribe: snapshot the current delegate, build a combined one, and
				// install it only if the field still holds the snapshot; if another thread changed
				// it meanwhile, CompareExchange returns the newer value and the loop retries with
				// it, so concurrent subscriptions are not lost.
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
					// Delegate.Remove drops the last matching occurrence of value; if value was
					// never subscribed, the list comes back unchanged and the exchange still
					// succeeds.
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
            // With no subscribers nothing is raised and no event args are created.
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
            if ((this._PropertyChanging != null))
			{
                this._PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
            }
        }

		#endregion
	}
}
