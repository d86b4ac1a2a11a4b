/*
 * Wraps the SDK Entity attribute bag so an appointment record can be read and written through
 * typed properties. Each attribute property reads its value by lowercase logical name with
 * GetAttributeValue and writes it with SetAttributeValue. Each write sits between a
 * PropertyChanging and a PropertyChanged notification. The record key lives both in the activityid
 * attribute and in the base Id, and both setters route through ActivityId so the two stay equal.
 * Party lists are stored as EntityCollection values and come back as ActivityParty sequences,
 * while relationship properties read and write the entity's related-entity collections by schema
 * name.
 */
using System.Linq;

namespace CrmDataProvider.CRMWebService
{
	
	
	#region Entities

	#region Appointment

	/// <summary>
	/// 'Appointment'.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CrmSvcUtil", "7.0.0000.1794")]
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("appointment")]
	public class Appointment : global::Microsoft.Xrm.Sdk.Entity, global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged
	{
		
		/// <summary>
		/// Default Constructor.
		/// </summary>
		public Appointment() : 
				base(EntityLogicalName)
		{
		}
		
		/// <summary>
		/// Passed to the base Entity constructor, so every new instance has this logical name
		/// before any attribute is assigned; the same string is given in the
		/// EntityLogicalNameAttribute on the class.
		/// </summary>
		public const string EntityLogicalName = "appointment";
		
		/// <summary>
		/// Numeric entity type code kept as a constant; no member of this class reads it.
		/// </summary>
		public const int EntityTypeCode = 4201;
		
		/// <summary>
		/// Raised after a setter has stored its value; the argument carries the C# property name
		/// such as "ActivityId", not the lowercase logical attribute name used as the storage key.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raised before a setter stores its value, so a handler that reads the property at that
		/// moment still sees the old value.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		
		/// <summary>
		/// Every setter calls this as its last step, after SetAttributeValue, so listeners are told
		/// only once the bag already holds the new value.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			// With no subscribers the event field is null, so the call is skipped and a write
			// stores the value without any notification.
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Every setter calls this as its first step, before anything is stored.
		/// </summary>
		private void OnPropertyChanging(string propertyName)
		{
			// Same guard as OnPropertyChanged; each raised event gets a new
			// PropertyChangingEventArgs.
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, new global::System.ComponentModel.PropertyChangingEventArgs(propertyName));
			}
		}

		#region Attributes
		
		/// <summary>
		/// The record key as a nullable Guid, read from the activityid attribute. A fresh instance
		/// whose attribute was never set reads null here while Id reads Guid.Empty, so the two can
		/// differ until this setter runs.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("activityid")]
		public System.Nullable<System.Guid> ActivityId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>("activityid");
			}
			set
			{
				// The changing event fires before either the attribute or base.Id is touched, so a
				// handler still sees both old values.
				this.OnPropertyChanging("ActivityId");
				this.SetAttributeValue("activityid", value);
				// Keeps base.Id in step with the attribute. Setting Guid G stores G in activityid
				// and makes Id return G; setting null stores null in activityid and resets Id to
				// Guid.Empty.
				if (value.HasValue)
				{
					base.Id = value.Value;
				}
				else
				{
					base.Id = System.Guid.Empty;
				}
				// Raised only after both the attribute and base.Id are updated, so a listener
				// reading either property sees the same key.
				this.OnPropertyChanged("ActivityId");
			}
		}
		
		/// <summary>
		/// Overrides the base key so that writes through Id also land in the activityid attribute.
		/// Reads come straight from base.Id, which the ActivityId setter keeps in step.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("activityid")]
		public override System.Guid Id
		{
			get
			{
				return base.Id;
			}
			set
			{
				// The Guid is lifted to a nullable Guid with a value. Assigning Guid.Empty
				// therefore stores an empty Guid in activityid instead of null. The notifications
				// raised name ActivityId, not Id.
				this.ActivityId = value;
			}
		}
		
		/// <summary>
		/// No setter, so this class offers no typed way to assign it; the value comes from whatever
		/// was placed in the attribute bag, and the getter returns null when the attribute is
		/// absent.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("activitytypecode")]
		public string ActivityTypeCode
		{
			get
			{
				return this.GetAttributeValue<string>("activitytypecode");
			}
		}
		
		/// <summary>
		/// Nullable int. Null covers both an absent attribute and one stored as null, and this
		/// getter cannot tell them apart.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("actualdurationminutes")]
		public System.Nullable<int> ActualDurationMinutes
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<int>>("actualdurationminutes");
			}
			set
			{
				// Order matters: Changing, then store, then Changed. Every setter in the class
				// keeps this order, and storing before Changing would show listeners the new value
				// in the before-event.
				this.OnPropertyChanging("ActualDurationMinutes");
				this.SetAttributeValue("actualdurationminutes", value);
				this.OnPropertyChanged("ActualDurationMinutes");
			}
		}
		
		/// <summary>
		/// The DateTime is returned as held in the attribute bag; no time-zone conversion is done
		/// here, so its kind depends on where the value came from.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("actualend")]
		public System.Nullable<System.DateTime> ActualEnd
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>("actualend");
			}
			set
			{
				this.OnPropertyChanging("ActualEnd");
				this.SetAttributeValue("actualend", value);
				this.OnPropertyChanged("ActualEnd");
			}
		}
		
		/// <summary>
		/// Nothing ties this to ActualEnd. A start later than the end is stored exactly as given,
		/// and neither setter checks the other.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("actualstart")]
		public System.Nullable<System.DateTime> ActualStart
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>("actualstart");
			}
			set
			{
				this.OnPropertyChanging("ActualStart");
				this.SetAttributeValue("actualstart", value);
				this.OnPropertyChanged("ActualStart");
			}
		}
		
		/// <summary>
		/// Plain string attribute. An empty string and null are stored as distinct values, and the
		/// getter returns whichever was set.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("category")]
		public string Category
		{
			get
			{
				return this.GetAttributeValue<string>("category");
			}
			set
			{
				this.OnPropertyChanging("Category");
				this.SetAttributeValue("category", value);
				this.OnPropertyChanged("Category");
			}
		}
		
		/// <summary>
		/// Read-only lookup. It returns an EntityReference, not the user record. The matching
		/// SystemUser is reached through lk_appointment_createdby, which names the same createdby
		/// attribute.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdby")]
		public global::Microsoft.Xrm.Sdk.EntityReference CreatedBy
		{
			get
			{
				return this.GetAttributeValue<global::Microsoft.Xrm.Sdk.EntityReference>("createdby");
			}
		}
		
		/// <summary>
		/// Read-only; the settable date attribute is OverriddenCreatedOn, a separate key, so
		/// assigning that property does not change what this getter returns.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdon")]
		public System.Nullable<System.DateTime> CreatedOn
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>("createdon");
			}
		}
		
		/// <summary>
		/// Read-only reference; null when the attribute is absent from the bag.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdonbehalfby")]
		public global::Microsoft.Xrm.Sdk.EntityReference CreatedOnBehalfBy
		{
			get
			{
				return this.GetAttributeValue<global::Microsoft.Xrm.Sdk.EntityReference>("createdonbehalfby");
			}
		}
		
		/// <summary>
		/// Settable free text; the setter stores the value with no length or content check.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("description")]
		public string Description
		{
			get
			{
				return this.GetAttributeValue<string>("description");
			}
			set
			{
				this.OnPropertyChanging("Description");
				this.SetAttributeValue("description", value);
				this.OnPropertyChanged("Description");
			}
		}
		
		/// <summary>
		/// Read-only decimal; this class neither computes nor assigns it.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("exchangerate")]
		public System.Nullable<decimal> ExchangeRate
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<decimal>>("exchangerate");
			}
		}
		
		/// <summary>
		/// Settable string stored as given; no format check is made.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("globalobjectid")]
		public string GlobalObjectId
		{
			get
			{
				return this.GetAttributeValue<string>("globalobjectid");
			}
			set
			{
				this.OnPropertyChanging("GlobalObjectId");
				this.SetAttributeValue("globalobjectid", value);
				this.OnPropertyChanged("GlobalObjectId");
			}
		}
		
		/// <summary>
		/// Settable nullable int; any value, including negative numbers, is stored unchanged.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("importsequencenumber")]
		public System.Nullable<int> ImportSequenceNumber
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<int>>("importsequencenumber");
			}
			set
			{
				this.OnPropertyChanging("ImportSequenceNumber");
				this.SetAttributeValue("importsequencenumber", value);
				this.OnPropertyChanged("ImportSequenceNumber");
			}
		}
		
		/// <summary>
		/// Read-only option set exposed as the raw OptionSetValue. Unlike StateCode, no enum
		/// mapping is applied, so callers read its integer Value themselves.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("instancetypecode")]
		public global::Microsoft.Xrm.Sdk.OptionSetValue InstanceTypeCode
		{
			get
			{
				return this.GetAttributeValue<global::Microsoft.Xrm.Sdk.OptionSetValue>("instancetypecode");
			}
		}
		
		/// <summary>
		/// Stored independently of the schedule attributes; setting true here does not adjust
		/// ScheduledStart, ScheduledEnd or either duration.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("isalldayevent")]
		public System.Nullable<bool> IsAllDayEvent
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<bool>>("isalldayevent");
			}
			set
			{
				this.OnPropertyChanging("IsAllDayEvent");
				this.SetAttributeValue("isalldayevent", value);
				this.OnPropertyChanged("IsAllDayEvent");
			}
		}
		
		/// <summary>
		/// Settable nullable bool; null, true and false are three distinct stored states.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("isbilled")]
		public System.Nullable<bool> IsBilled
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<bool>>("isbilled");
			}
			set
			{
				this.OnPropertyChanging("IsBilled");
				this.SetAttributeValue("isbilled", value);
				this.OnPropertyChanged("IsBilled");
			}
		}
		
		/// <summary>
		/// Settable nullable bool, same pattern as IsBilled; no other attribute is touched when it
		/// changes.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("ismapiprivate")]
		public System.Nullable<bool> IsMapiPrivate
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<bool>>("ismapiprivate");
			}
			set
			{
				this.OnPropertyChanging("IsMapiPrivate");
				this.SetAttributeValue("ismapiprivate", value);
				this.OnPropertyChanged("IsMapiPrivate");
			}
		}
		
		/// <summary>
		/// Read-only flag; no setter exists, so it reflects only what is already in the bag.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("isregularactivity")]
		public System.Nullable<bool> IsRegularActivity
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<bool>>("isregularactivity");
			}
		}
		
		/// <summary>
		/// Settable flag stored as given; the class performs nothing else when it changes.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("isworkflowcreated")]
		public System.Nullable<bool> IsWorkflowCreated
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<bool>>("isworkflowcreated");
			}
			set
			{
				this.OnPropertyChanging("IsWorkflowCreated");
				this.SetAttributeValue("isworkflowcreated", value);
				this.OnPropertyChanged("IsWorkflowCreated");
			}
		}
		
		/// <summary>
		/// Settable free-text string; nothing parses or validates it here.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("location")]
		public string Location
		{
			get
			{
				return this.GetAttributeValue<string>("location");
			}
			set
			{
				this.OnPropertyChanging("Location");
				this.SetAttributeValue("location", value);
				this.OnPropertyChanged("Location");
			}
		}
		
		/// <summary>
		/// Read-only reference; the related SystemUser entity is exposed through
		/// lk_appointment_modifiedby.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedby")]
		public global::Microsoft.Xrm.Sdk.EntityReference ModifiedBy
		{
			get
			{
				return this.GetAttributeValue<global::Microsoft.Xrm.Sdk.EntityReference>("modifiedby");
			}
		}
		
		/// <summary>
		/// Read-only string returned as stored; this class does not interpret its contents.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedfieldsmask")]
		public string ModifiedFieldsMask
		{
			get
			{
				return this.GetAttributeValue<string>("modifiedfieldsmask");
			}
		}
		
		/// <summary>
		/// Read-only; null when the attribute was not placed in the bag.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedon")]
		public System.Nullable<System.DateTime> ModifiedOn
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>("modifiedon");
			}
		}
		
		/// <summary>
		/// Read-only reference paired with lk_appointment_modifiedonbehalfby, which names the same
		/// attribute.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedonbehalfby")]
		public global::Microsoft.Xrm.Sdk.EntityReference ModifiedOnBehalfBy
		{
			get
			{
				return this.GetAttributeValue<global::Microsoft.Xrm.Sdk.EntityReference>("modifiedonbehalfby");
			}
		}
		
		/// <summary>
		/// Party-list attribute. It is held in the bag as an EntityCollection, and this property
		/// converts between that collection and a sequence of ActivityParty in both directions.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("optionalattendees")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.ActivityParty> OptionalAttendees
		{
			get
			{
				// Raw collection read; null when the attribute is absent.
				var entityCollection = ((global::Microsoft.Xrm.Sdk.EntityCollection)(this.GetAttributeValue<global::Microsoft.Xrm.Sdk.EntityCollection>("optionalattendees")));
				// Both the collection and its Entities list must be present; otherwise the result
				// is null rather than an empty sequence, so callers must null-check before
				// enumerating.
				if (((entityCollection != null) 
							&& (entityCollection.Entities != null)))
				{
					// Cast is deferred: nothing is converted until the result is enumerated. An
					// element that is a plain Entity, not an ActivityParty, raises
					// InvalidCastException then, not here.
					return entityCollection.Entities.Cast<ActivityParty>();
				}
				else
				{
					return null;
				}
			}
			set
			{
				this.OnPropertyChanging("OptionalAttendees");
				// Null is stored as-is to clear the attribute. Any other value, even an empty
				// sequence, becomes a new EntityCollection.
				if ((value == null))
				{
					this.SetAttributeValue("optionalattendees", value);
				}
				else
				{
					// The List constructor enumerates the value immediately, so a deferred query
					// runs once here and later changes to the caller's sequence are not seen.
					// Covariance lets the ActivityParty sequence fill a List of Entity; two
					// parties in gives a collection with those two references.
					this.SetAttributeValue("optionalattendees", new global::Microsoft.Xrm.Sdk.EntityCollection(new System.Collections.Generic.List<global::Microsoft.Xrm.Sdk.Entity>(value)));
				}
				this.OnPropertyChanged("OptionalAttendees");
			}
		}
		
		/// <summary>
		/// Same EntityCollection round trip as OptionalAttendees. The setter accepts any number of
		/// parties, with no count check.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("organizer")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.ActivityParty> Organizer
		{
			get
			{
				// Read of the raw stored collection for the organizer attribute; absent gives
				// null.
				var entityCollection = ((global::Microsoft.Xrm.Sdk.EntityCollection)(this.GetAttributeValue<global::Microsoft.Xrm.Sdk.EntityCollection>("organizer")));
				if (((entityCollection != null) 
							&& (entityCollection.Entities != null)))
				{
					// An empty stored collection yields an empty sequence here; only an absent
					// attribute or a null Entities list gives null.
					return entityCollection.Entities.Cast<ActivityParty>();
				}
				else
				{
					// Null, not an empty sequence, so code that enumerates the result directly
					// fails on records where organizer was not set.
					return null;
				}
			}
			set
			{
				this.OnPropertyChanging("Organizer");
				// Assigning null clears the attribute, while assigning an empty sequence stores an
				// empty collection; the getter later distinguishes these as null versus empty.
				if ((value == null))
				{
					this.SetAttributeValue("organizer", value);
				}
				else
				{
					// The parties are copied into a new list at assignment time; the stored
					// collection holds the same ActivityParty objects, not copies of them.
					this.SetAttributeValue("organizer", new global::Microsoft.Xrm.Sdk.EntityCollection(new System.Collections.Generic.List<global::Microsoft.Xrm.Sdk.Entity>(value)));
				}
				this.OnPropertyChanged("Organizer");
			}
		}
		
		/// <summary>
		/// Read-only date; no setter exists, so this class only reports what is already held.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("originalstartdate")]
		public System.Nullable<System.DateTime> OriginalStartDate
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>("originalstartdate");
			}
		}
		
		/// <summary>
		/// Settable nullable int stored unchanged.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("outlookownerapptid")]
		public System.Nullable<int> OutlookOwnerApptId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<int>>("outlookownerapptid");
			}
			set
			{
				this.OnPropertyChanging("OutlookOwnerApptId");
				this.SetAttributeValue("outlookownerapptid", value);
				this.OnPropertyChanged("OutlookOwnerApptId");
			}
		}
		
		/// <summary>
		/// Settable date kept apart from CreatedOn; writing it changes only the overriddencreatedon
		/// key on this instance.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("overriddencreatedon")]
		public System.Nullable<System.DateTime> OverriddenCreatedOn
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>("overriddencreatedon");
			}
			set
			{
				this.OnPropertyChanging("OverriddenCreatedOn");
				this.SetAttributeValue("overriddencreatedon", value);
				this.OnPropertyChanged("OverriddenCreatedOn");
			}
		}
		
		/// <summary>
		/// Settable owner reference. OwningUser, OwningTeam and OwningBusinessUnit are separate
		/// read-only attributes, and this setter does not update them.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("ownerid")]
		public global::Microsoft.Xrm.Sdk.EntityReference OwnerId
		{
			get
			{
				return this.GetAttributeValue<global::Microsoft.Xrm.Sdk.EntityReference>("ownerid");
			}
			set
			{
				this.OnPropertyChanging("OwnerId");
				this.SetAttributeValue("ownerid", value);
				this.OnPropertyChanged("OwnerId");
			}
		}
		
		/// <summary>
		/// Read-only reference; the matching BusinessUnit entity is reached through
		/// business_unit_appointment_activities.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningbusinessunit")]
		public global::Microsoft.Xrm.Sdk.EntityReference OwningBusinessUnit
		{
			get
			{
				return this.GetAttributeValue<global::Microsoft.Xrm.Sdk.EntityReference>("owningbusinessunit");
			}
		}
		
		/// <summary>
		/// Read-only reference; its entity form is team_appointment, which names the same
		/// owningteam attribute.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningteam")]
		public global::Microsoft.Xrm.Sdk.EntityReference OwningTeam
		{
			get
			{
				return this.GetAttributeValue<global::Microsoft.Xrm.Sdk.EntityReference>("owningteam");
			}
		}
		
		/// <summary>
		/// Read-only reference; its entity form is user_appointment, which names the same
		/// owninguser attribute.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owninguser")]
		public global::Microsoft.Xrm.Sdk.EntityReference OwningUser
		{
			get
			{
				return this.GetAttributeValue<global::Microsoft.Xrm.Sdk.EntityReference>("owninguser");
			}
		}
		
		/// <summary>
		/// Raw OptionSetValue. Any integer can be stored, because no range check against allowed
		/// option values happens here.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("prioritycode")]
		public global::Microsoft.Xrm.Sdk.OptionSetValue PriorityCode
		{
			get
			{
				return this.GetAttributeValue<global::Microsoft.Xrm.Sdk.OptionSetValue>("prioritycode");
			}
			set
			{
				this.OnPropertyChanging("PriorityCode");
				this.SetAttributeValue("prioritycode", value);
				this.OnPropertyChanged("PriorityCode");
			}
		}
		
		/// <summary>
		/// Settable nullable Guid; stored as given, with no check that it refers to anything.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("processid")]
		public System.Nullable<System.Guid> ProcessId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>("processid");
			}
			set
			{
				this.OnPropertyChanging("ProcessId");
				this.SetAttributeValue("processid", value);
				this.OnPropertyChanged("ProcessId");
			}
		}
		
		/// <summary>
		/// One reference that several many-to-one relationship properties below name as their
		/// attribute, such as Account_Appointments, Contact_Appointments and
		/// Opportunity_Appointments.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::Microsoft.Xrm.Sdk.EntityReference RegardingObjectId
		{
			get
			{
				return this.GetAttributeValue<global::Microsoft.Xrm.Sdk.EntityReference>("regardingobjectid");
			}
			set
			{
				this.OnPropertyChanging("RegardingObjectId");
				this.SetAttributeValue("regardingobjectid", value);
				this.OnPropertyChanged("RegardingObjectId");
			}
		}
		
		/// <summary>
		/// Third party-list property with the same conversions. Null read when absent, an empty
		/// sequence read when an empty collection was stored.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("requiredattendees")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.ActivityParty> RequiredAttendees
		{
			get
			{
				// Reads the raw EntityCollection stored under requiredattendees.
				var entityCollection = ((global::Microsoft.Xrm.Sdk.EntityCollection)(this.GetAttributeValue<global::Microsoft.Xrm.Sdk.EntityCollection>("requiredattendees")));
				if (((entityCollection != null) 
							&& (entityCollection.Entities != null)))
				{
					// Deferred cast; a non-ActivityParty element fails only when the sequence is
					// enumerated.
					return entityCollection.Entities.Cast<ActivityParty>();
				}
				else
				{
					return null;
				}
			}
			set
			{
				this.OnPropertyChanging("RequiredAttendees");
				// Null clears the attribute; a non-null value, including an empty one, is wrapped
				// in a new collection.
				if ((value == null))
				{
					this.SetAttributeValue("requiredattendees", value);
				}
				else
				{
					// Enumerates the value once and copies the references into a new List, so the
					// stored collection is detached from the caller's sequence.
					this.SetAttributeValue("requiredattendees", new global::Microsoft.Xrm.Sdk.EntityCollection(new System.Collections.Generic.List<global::Microsoft.Xrm.Sdk.Entity>(value)));
				}
				this.OnPropertyChanged("RequiredAttendees");
			}
		}
		
		/// <summary>
		/// Stored independently of ScheduledStart and ScheduledEnd. For a 09:00 to 10:30 slot,
		/// nothing here derives 90, and setting 90 here does not move either date.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("scheduleddurationminutes")]
		public System.Nullable<int> ScheduledDurationMinutes
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<int>>("scheduleddurationminutes");
			}
			set
			{
				this.OnPropertyChanging("ScheduledDurationMinutes");
				this.SetAttributeValue("scheduleddurationminutes", value);
				this.OnPropertyChanged("ScheduledDurationMinutes");
			}
		}
		
		/// <summary>
		/// Settable date; no check keeps it after ScheduledStart.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("scheduledend")]
		public System.Nullable<System.DateTime> ScheduledEnd
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>("scheduledend");
			}
			set
			{
				this.OnPropertyChanging("ScheduledEnd");
				this.SetAttributeValue("scheduledend", value);
				this.OnPropertyChanged("ScheduledEnd");
			}
		}
		
		/// <summary>
		/// Settable date stored as given; changing it does not shift ScheduledEnd.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("scheduledstart")]
		public System.Nullable<System.DateTime> ScheduledStart
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.DateTime>>("scheduledstart");
			}
			set
			{
				this.OnPropertyChanging("ScheduledStart");
				this.SetAttributeValue("scheduledstart", value);
				this.OnPropertyChanged("ScheduledStart");
			}
		}
		
		/// <summary>
		/// Read-only key, also named as the attribute of recurringappointmentmaster_appointment
		/// below.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("seriesid")]
		public System.Nullable<System.Guid> SeriesId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>("seriesid");
			}
		}
		
		/// <summary>
		/// Settable reference; service_appointments below names the same serviceid attribute.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("serviceid")]
		public global::Microsoft.Xrm.Sdk.EntityReference ServiceId
		{
			get
			{
				return this.GetAttributeValue<global::Microsoft.Xrm.Sdk.EntityReference>("serviceid");
			}
			set
			{
				this.OnPropertyChanging("ServiceId");
				this.SetAttributeValue("serviceid", value);
				this.OnPropertyChanged("ServiceId");
			}
		}
		
		/// <summary>
		/// Settable nullable Guid; processstage_appointments below names the same stageid
		/// attribute.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("stageid")]
		public System.Nullable<System.Guid> StageId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>("stageid");
			}
			set
			{
				this.OnPropertyChanging("StageId");
				this.SetAttributeValue("stageid", value);
				this.OnPropertyChanged("StageId");
			}
		}
		
		/// <summary>
		/// Read-only typed view of the statecode option set as the AppointmentState enum; there is
		/// no setter, so state cannot be assigned through this class.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("statecode")]
		public global::CrmDataProvider.CRMWebService.AppointmentState? StateCode
		{
			get
			{
				global::Microsoft.Xrm.Sdk.OptionSetValue optionSet = this.GetAttributeValue<global::Microsoft.Xrm.Sdk.OptionSetValue>("statecode");
				// A missing option set gives null. Otherwise Enum.ToObject converts the integer
				// without validating it, so a number matching no AppointmentState member still
				// yields a non-null enum holding that number.
				return ((optionSet == null) ? ((global::CrmDataProvider.CRMWebService.AppointmentState?)(null)) : ((global::CrmDataProvider.CRMWebService.AppointmentState?)(global::System.Enum.ToObject(typeof(global::CrmDataProvider.CRMWebService.AppointmentState), optionSet.Value))));
			}
		}
		
		/// <summary>
		/// Raw OptionSetValue, unlike StateCode; the setter stores any integer value and does not
		/// check it against StateCode.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("statuscode")]
		public global::Microsoft.Xrm.Sdk.OptionSetValue StatusCode
		{
			get
			{
				return this.GetAttributeValue<global::Microsoft.Xrm.Sdk.OptionSetValue>("statuscode");
			}
			set
			{
				this.OnPropertyChanging("StatusCode");
				this.SetAttributeValue("statuscode", value);
				this.OnPropertyChanged("StatusCode");
			}
		}
		
		/// <summary>
		/// Settable string stored unchanged.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("subcategory")]
		public string Subcategory
		{
			get
			{
				return this.GetAttributeValue<string>("subcategory");
			}
			set
			{
				this.OnPropertyChanging("Subcategory");
				this.SetAttributeValue("subcategory", value);
				this.OnPropertyChanged("Subcategory");
			}
		}
		
		/// <summary>
		/// Settable string stored unchanged; null and empty remain distinct.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("subject")]
		public string Subject
		{
			get
			{
				return this.GetAttributeValue<string>("subject");
			}
			set
			{
				this.OnPropertyChanging("Subject");
				this.SetAttributeValue("subject", value);
				this.OnPropertyChanged("Subject");
			}
		}
		
		/// <summary>
		/// Settable nullable Guid stored as given.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("subscriptionid")]
		public System.Nullable<System.Guid> SubscriptionId
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<System.Guid>>("subscriptionid");
			}
			set
			{
				this.OnPropertyChanging("SubscriptionId");
				this.SetAttributeValue("subscriptionid", value);
				this.OnPropertyChanged("SubscriptionId");
			}
		}
		
		/// <summary>
		/// Settable nullable int stored unchanged; this class applies no time-zone rules itself.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("timezoneruleversionnumber")]
		public System.Nullable<int> TimeZoneRuleVersionNumber
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<int>>("timezoneruleversionnumber");
			}
			set
			{
				this.OnPropertyChanging("TimeZoneRuleVersionNumber");
				this.SetAttributeValue("timezoneruleversionnumber", value);
				this.OnPropertyChanged("TimeZoneRuleVersionNumber");
			}
		}
		
		/// <summary>
		/// Settable reference; TransactionCurrency_Appointment below names the same attribute.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("transactioncurrencyid")]
		public global::Microsoft.Xrm.Sdk.EntityReference TransactionCurrencyId
		{
			get
			{
				return this.GetAttributeValue<global::Microsoft.Xrm.Sdk.EntityReference>("transactioncurrencyid");
			}
			set
			{
				this.OnPropertyChanging("TransactionCurrencyId");
				this.SetAttributeValue("transactioncurrencyid", value);
				this.OnPropertyChanged("TransactionCurrencyId");
			}
		}
		
		/// <summary>
		/// Settable string stored as given; this class does not parse it.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("traversedpath")]
		public string TraversedPath
		{
			get
			{
				return this.GetAttributeValue<string>("traversedpath");
			}
			set
			{
				this.OnPropertyChanging("TraversedPath");
				this.SetAttributeValue("traversedpath", value);
				this.OnPropertyChanged("TraversedPath");
			}
		}
		
		/// <summary>
		/// Settable nullable int; no conversion of dates is performed here based on it.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("utcconversiontimezonecode")]
		public System.Nullable<int> UTCConversionTimeZoneCode
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<int>>("utcconversiontimezonecode");
			}
			set
			{
				this.OnPropertyChanging("UTCConversionTimeZoneCode");
				this.SetAttributeValue("utcconversiontimezonecode", value);
				this.OnPropertyChanged("UTCConversionTimeZoneCode");
			}
		}
		
		/// <summary>
		/// Read-only long; null when the attribute is absent from the bag.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("versionnumber")]
		public System.Nullable<long> VersionNumber
		{
			get
			{
				return this.GetAttributeValue<System.Nullable<long>>("versionnumber");
			}
		}
		#endregion
		
		#region Relationships

		#region 1:N, 'appointment_activity_mime_attachment'

		/// <summary>
		/// One to many relationship 'appointment_activity_mime_attachment'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("appointment_activity_mime_attachment")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.ActivityMimeAttachment> appointment_activity_mime_attachment
		{
			// Reads the related-entity set registered under this schema name with a null entity
			// role. It returns only what was loaded onto this instance and does not query
			// anything.
			get
			{
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.ActivityMimeAttachment>("appointment_activity_mime_attachment", null);
			}
			set
			{
				this.OnPropertyChanging("appointment_activity_mime_attachment");
				// Replaces the related set for this schema name on this instance. The null role
				// matches the getter, so both use the same relationship key.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.ActivityMimeAttachment>("appointment_activity_mime_attachment", null, value);
				this.OnPropertyChanged("appointment_activity_mime_attachment");
			}
		}

		#endregion
		
		#region 1:N, 'appointment_activity_parties'

		/// <summary>
		/// One to many relationship 'appointment_activity_parties'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("appointment_activity_parties")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.ActivityParty> appointment_activity_parties
		{
			get
			{
				// Related ActivityParty records held under this schema name. This set is kept
				// apart from the party-list attributes above, which live in the attribute bag.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.ActivityParty>("appointment_activity_parties", null);
			}
			set
			{
				this.OnPropertyChanging("appointment_activity_parties");
				// Writing here does not change OptionalAttendees, Organizer or RequiredAttendees,
				// which read the attribute bag instead.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.ActivityParty>("appointment_activity_parties", null, value);
				this.OnPropertyChanged("appointment_activity_parties");
			}
		}

		#endregion

		#region 1:N, 'Appointment_Annotation'

		/// <summary>
		/// One to many relationship 'Appointment_Annotation'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Appointment_Annotation")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.Annotation> Appointment_Annotation
		{
			get
			{
				// Related Annotation records under this schema name, as loaded onto this instance.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.Annotation>("Appointment_Annotation", null);
			}
			set
			{
				this.OnPropertyChanging("Appointment_Annotation");
				// Replaces the whole set; there is no merge with entries already held.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.Annotation>("Appointment_Annotation", null, value);
				this.OnPropertyChanged("Appointment_Annotation");
			}
		}

		#endregion
		
		#region 1:N, 'Appointment_AsyncOperations'

		/// <summary>
		/// One to many relationship 'Appointment_AsyncOperations'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Appointment_AsyncOperations")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.AsyncOperation> Appointment_AsyncOperations
		{
			get
			{
				// Related AsyncOperation records under this schema name.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.AsyncOperation>("Appointment_AsyncOperations", null);
			}
			set
			{
				this.OnPropertyChanging("Appointment_AsyncOperations");
				// Replaces the set for this relationship only; the other one-to-many sets are
				// untouched.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.AsyncOperation>("Appointment_AsyncOperations", null, value);
				this.OnPropertyChanged("Appointment_AsyncOperations");
			}
		}

		#endregion
		
		#region 1:N, 'Appointment_BulkDeleteFailures'

		/// <summary>
		/// One to many relationship 'Appointment_BulkDeleteFailures'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Appointment_BulkDeleteFailures")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.BulkDeleteFailure> Appointment_BulkDeleteFailures
		{
			get
			{
				// Related BulkDeleteFailure records under this schema name.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.BulkDeleteFailure>("Appointment_BulkDeleteFailures", null);
			}
			set
			{
				this.OnPropertyChanging("Appointment_BulkDeleteFailures");
				// Null role, as in every relationship accessor here.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.BulkDeleteFailure>("Appointment_BulkDeleteFailures", null, value);
				this.OnPropertyChanged("Appointment_BulkDeleteFailures");
			}
		}

		#endregion
		
		#region 1:N, 'appointment_campaignresponse'

		/// <summary>
		/// One to many relationship 'appointment_campaignresponse'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("appointment_campaignresponse")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.CampaignResponse> appointment_campaignresponse
		{
			get
			{
				// Related CampaignResponse records under this schema name.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.CampaignResponse>("appointment_campaignresponse", null);
			}
			set
			{
				this.OnPropertyChanging("appointment_campaignresponse");
				// Replaces the stored set.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.CampaignResponse>("appointment_campaignresponse", null, value);
				this.OnPropertyChanged("appointment_campaignresponse");
			}
		}

		#endregion
		
		#region 1:N, 'appointment_connections1'

		/// <summary>
		/// One to many relationship 'appointment_connections1'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("appointment_connections1")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.Connection> appointment_connections1
		{
			get
			{
				// One of two Connection relationships; the schema name keeps its set separate from
				// appointment_connections2 even though both hold the same type.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.Connection>("appointment_connections1", null);
			}
			set
			{
				this.OnPropertyChanging("appointment_connections1");
				// Writes only the connections1 set.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.Connection>("appointment_connections1", null, value);
				this.OnPropertyChanged("appointment_connections1");
			}
		}

		#endregion
		
		#region 1:N, 'appointment_connections2'

		/// <summary>
		/// One to many relationship 'appointment_connections2'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("appointment_connections2")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.Connection> appointment_connections2
		{
			get
			{
				// Second Connection relationship; a record placed here does not appear in
				// appointment_connections1.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.Connection>("appointment_connections2", null);
			}
			set
			{
				this.OnPropertyChanging("appointment_connections2");
				// Writes only the connections2 set.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.Connection>("appointment_connections2", null, value);
				this.OnPropertyChanged("appointment_connections2");
			}
		}

		#endregion
		
		#region 1:N, 'Appointment_DuplicateBaseRecord'

		/// <summary>
		/// One to many relationship 'Appointment_DuplicateBaseRecord'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Appointment_DuplicateBaseRecord")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.DuplicateRecord> Appointment_DuplicateBaseRecord
		{
			get
			{
				// DuplicateRecord set under the base-record schema name, kept apart from the
				// matching-record set below of the same type.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.DuplicateRecord>("Appointment_DuplicateBaseRecord", null);
			}
			set
			{
				this.OnPropertyChanging("Appointment_DuplicateBaseRecord");
				// Writes only the base-record set.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.DuplicateRecord>("Appointment_DuplicateBaseRecord", null, value);
				this.OnPropertyChanged("Appointment_DuplicateBaseRecord");
			}
		}

		#endregion
		
		#region 1:N, 'Appointment_DuplicateMatchingRecord'

		/// <summary>
		/// One to many relationship 'Appointment_DuplicateMatchingRecord'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Appointment_DuplicateMatchingRecord")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.DuplicateRecord> Appointment_DuplicateMatchingRecord
		{
			get
			{
				// DuplicateRecord set under the matching-record schema name.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.DuplicateRecord>("Appointment_DuplicateMatchingRecord", null);
			}
			set
			{
				this.OnPropertyChanging("Appointment_DuplicateMatchingRecord");
				// Writes only the matching-record set.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.DuplicateRecord>("Appointment_DuplicateMatchingRecord", null, value);
				this.OnPropertyChanged("Appointment_DuplicateMatchingRecord");
			}
		}

		#endregion
		
		#region 1:N, 'appointment_PostFollows'

		/// <summary>
		/// One to many relationship 'appointment_PostFollows'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("appointment_PostFollows")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PostFollow> appointment_PostFollows
		{
			get
			{
				// Related PostFollow records under this schema name.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PostFollow>("appointment_PostFollows", null);
			}
			set
			{
				this.OnPropertyChanging("appointment_PostFollows");
				// Replaces the stored set.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PostFollow>("appointment_PostFollows", null, value);
				this.OnPropertyChanged("appointment_PostFollows");
			}
		}

		#endregion
		
		#region 1:N, 'appointment_principalobjectattributeaccess'

		/// <summary>
		/// One to many relationship 'appointment_principalobjectattributeaccess'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("appointment_principalobjectattributeaccess")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess> appointment_principalobjectattributeaccess
		{
			get
			{
				// Related PrincipalObjectAttributeAccess records under this schema name.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess>("appointment_principalobjectattributeaccess", null);
			}
			set
			{
				this.OnPropertyChanging("appointment_principalobjectattributeaccess");
				// Replaces the stored set.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.PrincipalObjectAttributeAccess>("appointment_principalobjectattributeaccess", null, value);
				this.OnPropertyChanged("appointment_principalobjectattributeaccess");
			}
		}

		#endregion
		
		#region 1:N, 'Appointment_ProcessSessions'

		/// <summary>
		/// One to many relationship 'Appointment_ProcessSessions'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Appointment_ProcessSessions")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.ProcessSession> Appointment_ProcessSessions
		{
			get
			{
				// Related ProcessSession records under this schema name.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.ProcessSession>("Appointment_ProcessSessions", null);
			}
			set
			{
				this.OnPropertyChanging("Appointment_ProcessSessions");
				// Replaces the stored set.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.ProcessSession>("Appointment_ProcessSessions", null, value);
				this.OnPropertyChanged("Appointment_ProcessSessions");
			}
		}

		#endregion
		
		#region 1:N, 'Appointment_QueueItem'

		/// <summary>
		/// One to many relationship 'Appointment_QueueItem'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Appointment_QueueItem")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.QueueItem> Appointment_QueueItem
		{
			get
			{
				// Related QueueItem records under this schema name.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.QueueItem>("Appointment_QueueItem", null);
			}
			set
			{
				this.OnPropertyChanging("Appointment_QueueItem");
				// Replaces the stored set.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.QueueItem>("Appointment_QueueItem", null, value);
				this.OnPropertyChanged("Appointment_QueueItem");
			}
		}

		#endregion
		
		#region 1:N, 'userentityinstancedata_appointment'

		/// <summary>
		/// One to many relationship 'userentityinstancedata_appointment'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("userentityinstancedata_appointment")]
		public System.Collections.Generic.IEnumerable<global::CrmDataProvider.CRMWebService.UserEntityInstanceData> userentityinstancedata_appointment
		{
			get
			{
				// Related UserEntityInstanceData records under this schema name.
				return this.GetRelatedEntities<global::CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_appointment", null);
			}
			set
			{
				this.OnPropertyChanging("userentityinstancedata_appointment");
				// Last one-to-many setter; it follows the same notify, store, notify order.
				this.SetRelatedEntities<global::CrmDataProvider.CRMWebService.UserEntityInstanceData>("userentityinstancedata_appointment", null, value);
				this.OnPropertyChanged("userentityinstancedata_appointment");
			}
		}

		#endregion

		#region N:1, 'Account_Appointments'

		/// <summary>
		/// Many to one relationship 'Account_Appointments'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Account_Appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.Account Account_Appointments
		{
			get
			{
				// Many-to-one read of a single related Account under this schema name. It is
				// tagged with regardingobjectid but reads the related-entity store, not that
				// attribute.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.Account>("Account_Appointments", null);
			}
			set
			{
				this.OnPropertyChanging("Account_Appointments");
				// Stores the related Account for this schema name. RegardingObjectId is a separate
				// attribute, and this call does not assign it.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.Account>("Account_Appointments", null, value);
				this.OnPropertyChanged("Account_Appointments");
			}
		}

		#endregion
		
		#region N:1, 'activity_pointer_appointment'

		/// <summary>
		/// Many to one relationship 'activity_pointer_appointment'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("activity_pointer_appointment")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("activityid")]
		public global::CrmDataProvider.CRMWebService.ActivityPointer activity_pointer_appointment
		{
			get
			{
				// Single related ActivityPointer, tagged with the activityid attribute.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.ActivityPointer>("activity_pointer_appointment", null);
			}
			set
			{
				this.OnPropertyChanging("activity_pointer_appointment");
				// Stores the related record for this schema name only; Id and ActivityId are not
				// changed by it.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.ActivityPointer>("activity_pointer_appointment", null, value);
				this.OnPropertyChanged("activity_pointer_appointment");
			}
		}

		#endregion

		#region N:1, 'BulkOperation_Appointment'

		/// <summary>
		/// Many to one relationship 'BulkOperation_Appointment'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("BulkOperation_Appointment")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.BulkOperation BulkOperation_Appointment
		{
			get
			{
				// Single related BulkOperation, another regardingobjectid relationship.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.BulkOperation>("BulkOperation_Appointment", null);
			}
			set
			{
				this.OnPropertyChanging("BulkOperation_Appointment");
				// Stores the related record for this schema name.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.BulkOperation>("BulkOperation_Appointment", null, value);
				this.OnPropertyChanged("BulkOperation_Appointment");
			}
		}

		#endregion
		
		#region N:1, 'business_unit_appointment_activities'

		/// <summary>
		/// N:1, business_unit_appointment_activities
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("business_unit_appointment_activities")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningbusinessunit")]
		public global::CrmDataProvider.CRMWebService.BusinessUnit business_unit_appointment_activities
		{
			get
			{
				// Read-only many-to-one; no setter exists, matching the read-only
				// OwningBusinessUnit attribute it is tagged with.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.BusinessUnit>("business_unit_appointment_activities", null);
			}
		}

		#endregion
		
		#region N:1, 'Campaign_Appointments'

		/// <summary>
		/// Many to one relationship 'Campaign_Appointments'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Campaign_Appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.Campaign Campaign_Appointments
		{
			get
			{
				// Single related Campaign under this schema name.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.Campaign>("Campaign_Appointments", null);
			}
			set
			{
				this.OnPropertyChanging("Campaign_Appointments");
				// Stores the related Campaign for this schema name.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.Campaign>("Campaign_Appointments", null, value);
				this.OnPropertyChanged("Campaign_Appointments");
			}
		}

		#endregion
		
		#region N:1, 'CampaignActivity_Appointments'

		/// <summary>
		/// Many to one relationship 'CampaignActivity_Appointments'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("CampaignActivity_Appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.CampaignActivity CampaignActivity_Appointments
		{
			get
			{
				// Single related CampaignActivity under this schema name.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.CampaignActivity>("CampaignActivity_Appointments", null);
			}
			set
			{
				this.OnPropertyChanging("CampaignActivity_Appointments");
				// Stores the related record for this schema name.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.CampaignActivity>("CampaignActivity_Appointments", null, value);
				this.OnPropertyChanged("CampaignActivity_Appointments");
			}
		}

		#endregion
		
		#region N:1, 'Contact_Appointments'

		/// <summary>
		/// Many to one relationship 'Contact_Appointments'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contact_Appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.Contact Contact_Appointments
		{
			get
			{
				// Single related Contact under this schema name.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.Contact>("Contact_Appointments", null);
			}
			set
			{
				this.OnPropertyChanging("Contact_Appointments");
				// Stores the related Contact for this schema name.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.Contact>("Contact_Appointments", null, value);
				this.OnPropertyChanged("Contact_Appointments");
			}
		}

		#endregion
		
		#region N:1, 'Contract_Appointments'

		/// <summary>
		/// N:1, Contract_Appointments
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Contract_Appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.Contract Contract_Appointments
		{
			get
			{
				// Single related Contract under this schema name.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.Contract>("Contract_Appointments", null);
			}
			set
			{
				this.OnPropertyChanging("Contract_Appointments");
				// Stores the related Contract for this schema name.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.Contract>("Contract_Appointments", null, value);
				this.OnPropertyChanged("Contract_Appointments");
			}
		}

		#endregion
		
		#region N:1, 'entitlement_Appointments'

		/// <summary>
		/// N:1, entitlement_Appointments
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("entitlement_Appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.Entitlement entitlement_Appointments
		{
			get
			{
				// Single related Entitlement under this schema name.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.Entitlement>("entitlement_Appointments", null);
			}
			set
			{
				this.OnPropertyChanging("entitlement_Appointments");
				// Stores the related record for this schema name.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.Entitlement>("entitlement_Appointments", null, value);
				this.OnPropertyChanged("entitlement_Appointments");
			}
		}

		#endregion
		
		#region N:1, 'entitlementtemplate_Appointments'

		/// <summary>
		/// N:1, entitlementtemplate_Appointments
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("entitlementtemplate_Appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.EntitlementTemplate entitlementtemplate_Appointments
		{
			get
			{
				// Single related EntitlementTemplate under this schema name.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.EntitlementTemplate>("entitlementtemplate_Appointments", null);
			}
			set
			{
				this.OnPropertyChanging("entitlementtemplate_Appointments");
				// Stores the related record for this schema name.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.EntitlementTemplate>("entitlementtemplate_Appointments", null, value);
				this.OnPropertyChanged("entitlementtemplate_Appointments");
			}
		}

		#endregion
		
		#region N:1, 'Incident_Appointments'

		/// <summary>
		/// Many to one relationship 'Incident_Appointments'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Incident_Appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.Incident Incident_Appointments
		{
			get
			{
				// Single related Incident under this schema name.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.Incident>("Incident_Appointments", null);
			}
			set
			{
				this.OnPropertyChanging("Incident_Appointments");
				// Stores the related record for this schema name.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.Incident>("Incident_Appointments", null, value);
				this.OnPropertyChanged("Incident_Appointments");
			}
		}

		#endregion
		
		#region N:1, 'Invoice_Appointments'

		/// <summary>
		/// Many to one relationship 'Invoice_Appointments'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Invoice_Appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.Invoice Invoice_Appointments
		{
			get
			{
				// Single related Invoice under this schema name.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.Invoice>("Invoice_Appointments", null);
			}
			set
			{
				this.OnPropertyChanging("Invoice_Appointments");
				// Stores the related record for this schema name.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.Invoice>("Invoice_Appointments", null, value);
				this.OnPropertyChanged("Invoice_Appointments");
			}
		}

		#endregion
		
		#region N:1, 'Lead_Appointments'

		/// <summary>
		/// Many to one relationship 'Lead_Appointments'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Lead_Appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.Lead Lead_Appointments
		{
			get
			{
				// Single related Lead under this schema name.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.Lead>("Lead_Appointments", null);
			}
			set
			{
				this.OnPropertyChanging("Lead_Appointments");
				// Stores the related record for this schema name.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.Lead>("Lead_Appointments", null, value);
				this.OnPropertyChanged("Lead_Appointments");
			}
		}

		#endregion
		
		#region N:1, 'lk_appointment_createdby'

		/// <summary>
		/// N:1, lk_appointment_createdby
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_appointment_createdby")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdby")]
		public global::CrmDataProvider.CRMWebService.SystemUser lk_appointment_createdby
		{
			get
			{
				// Read-only entity form of CreatedBy; it holds a SystemUser only if one was loaded
				// under this schema name.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.SystemUser>("lk_appointment_createdby", null);
			}
		}

		#endregion
		
		#region N:1, 'lk_appointment_createdonbehalfby'

		/// <summary>
		/// N:1, lk_appointment_createdonbehalfby
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_appointment_createdonbehalfby")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdonbehalfby")]
		public global::CrmDataProvider.CRMWebService.SystemUser lk_appointment_createdonbehalfby
		{
			get
			{
				// Read-only entity form of CreatedOnBehalfBy.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.SystemUser>("lk_appointment_createdonbehalfby", null);
			}
		}

		#endregion
		
		#region N:1, 'lk_appointment_modifiedby'

		/// <summary>
		/// N:1, lk_appointment_modifiedby
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_appointment_modifiedby")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedby")]
		public global::CrmDataProvider.CRMWebService.SystemUser lk_appointment_modifiedby
		{
			get
			{
				// Read-only entity form of ModifiedBy.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.SystemUser>("lk_appointment_modifiedby", null);
			}
		}

		#endregion
		
		#region N:1, 'lk_appointment_modifiedonbehalfby'

		/// <summary>
		/// N:1, lk_appointment_modifiedonbehalfby
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_appointment_modifiedonbehalfby")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("modifiedonbehalfby")]
		public global::CrmDataProvider.CRMWebService.SystemUser lk_appointment_modifiedonbehalfby
		{
			get
			{
				// Read-only entity form of ModifiedOnBehalfBy.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.SystemUser>("lk_appointment_modifiedonbehalfby", null);
			}
		}

		#endregion
		
		#region N:1, 'msdyn_postalbum_Appointments'

		/// <summary>
		/// Many to one relationship 'msdyn_postalbum_Appointments'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("msdyn_postalbum_Appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.msdyn_PostAlbum msdyn_postalbum_Appointments
		{
			get
			{
				// Single related msdyn_PostAlbum under this schema name, tagged with
				// regardingobjectid.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.msdyn_PostAlbum>("msdyn_postalbum_Appointments", null);
			}
			set
			{
				this.OnPropertyChanging("msdyn_postalbum_Appointments");
				// Stores the related record for this schema name.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.msdyn_PostAlbum>("msdyn_postalbum_Appointments", null, value);
				this.OnPropertyChanged("msdyn_postalbum_Appointments");
			}
		}

		#endregion
		
		#region N:1, 'Opportunity_Appointments'

		/// <summary>
		/// Many to one relationship 'Opportunity_Appointments'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Opportunity_Appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.Opportunity Opportunity_Appointments
		{
			get
			{
				// Single related Opportunity under this schema name.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.Opportunity>("Opportunity_Appointments", null);
			}
			set
			{
				this.OnPropertyChanging("Opportunity_Appointments");
				// Stores the related record for this schema name.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.Opportunity>("Opportunity_Appointments", null, value);
				this.OnPropertyChanged("Opportunity_Appointments");
			}
		}

		#endregion
		
		#region N:1, 'processstage_appointments'

		/// <summary>
		/// N:1, processstage_appointments
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("processstage_appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("stageid")]
		public global::CrmDataProvider.CRMWebService.ProcessStage processstage_appointments
		{
			get
			{
				// Single related ProcessStage, tagged with the stageid attribute.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.ProcessStage>("processstage_appointments", null);
			}
			set
			{
				this.OnPropertyChanging("processstage_appointments");
				// Stores the related stage for this schema name; StageId itself is not assigned by
				// this call.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.ProcessStage>("processstage_appointments", null, value);
				this.OnPropertyChanged("processstage_appointments");
			}
		}

		#endregion
		
		#region N:1, 'Quote_Appointments'

		/// <summary>
		/// Many to one relationship 'Quote_Appointments'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("Quote_Appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.Quote Quote_Appointments
		{
			get
			{
				// Single related Quote under this schema name.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.Quote>("Quote_Appointments", null);
			}
			set
			{
				this.OnPropertyChanging("Quote_Appointments");
				// Stores the related record for this schema name.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.Quote>("Quote_Appointments", null, value);
				this.OnPropertyChanged("Quote_Appointments");
			}
		}

		#endregion
		
		#region N:1, 'recurringappointmentmaster_appointment'

		/// <summary>
		/// N:1, recurringappointmentmaster_appointment
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("recurringappointmentmaster_appointment")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("seriesid")]
		public global::CrmDataProvider.CRMWebService.RecurringAppointmentMaster recurringappointmentmaster_appointment
		{
			get
			{
				// Read-only, matching the read-only SeriesId attribute it is tagged with.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.RecurringAppointmentMaster>("recurringappointmentmaster_appointment", null);
			}
		}

		#endregion
		
		#region N:1, 'SalesOrder_Appointments'

		/// <summary>
		/// Many to one relationship 'SalesOrder_Appointments'.
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("SalesOrder_Appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("regardingobjectid")]
		public global::CrmDataProvider.CRMWebService.SalesOrder SalesOrder_Appointments
		{
			get
			{
				// Single related SalesOrder under this schema name.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.SalesOrder>("SalesOrder_Appointments", null);
			}
			set
			{
				this.OnPropertyChanging("SalesOrder_Appointments");
				// Stores the related record for this schema name.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.SalesOrder>("SalesOrder_Appointments", null, value);
				this.OnPropertyChanged("SalesOrder_Appointments");
			}
		}

		#endregion
		
		#region N:1, 'service_appointments'

		/// <summary>
		/// N:1, service_appointments
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("service_appointments")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("serviceid")]
		public global::CrmDataProvider.CRMWebService.Service service_appointments
		{
			get
			{
				// Single related Service, tagged with serviceid.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.Service>("service_appointments", null);
			}
			set
			{
				this.OnPropertyChanging("service_appointments");
				// Stores the related Service for this schema name; ServiceId is a separate
				// attribute.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.Service>("service_appointments", null, value);
				this.OnPropertyChanged("service_appointments");
			}
		}

		#endregion
		
		#region N:1, 'team_appointment'

		/// <summary>
		/// N:1, team_appointment
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("team_appointment")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owningteam")]
		public global::CrmDataProvider.CRMWebService.Team team_appointment
		{
			get
			{
				// Read-only entity form of OwningTeam.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.Team>("team_appointment", null);
			}
		}

		#endregion
		
		#region N:1, 'TransactionCurrency_Appointment'

		/// <summary>
		/// N:1, TransactionCurrency_Appointment
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("TransactionCurrency_Appointment")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("transactioncurrencyid")]
		public global::CrmDataProvider.CRMWebService.TransactionCurrency TransactionCurrency_Appointment
		{
			get
			{
				// Single related TransactionCurrency, tagged with transactioncurrencyid.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.TransactionCurrency>("TransactionCurrency_Appointment", null);
			}
			set
			{
				this.OnPropertyChanging("TransactionCurrency_Appointment");
				// Stores the related currency for this schema name; TransactionCurrencyId is set
				// separately.
				this.SetRelatedEntity<global::CrmDataProvider.CRMWebService.TransactionCurrency>("TransactionCurrency_Appointment", null, value);
				this.OnPropertyChanged("TransactionCurrency_Appointment");
			}
		}

		#endregion
		
		#region N:1, 'user_appointment'

		/// <summary>
		/// N:1, user_appointment
		/// </summary>
		[global::Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("user_appointment")]
		[global::Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("owninguser")]
		public global::CrmDataProvider.CRMWebService.SystemUser user_appointment
		{
			get
			{
				// Read-only entity form of OwningUser; it is null-safe to read only if the caller
				// checks the result.
				return this.GetRelatedEntity<global::CrmDataProvider.CRMWebService.SystemUser>("user_appointment", null);
			}
		}

		#endregion

		#endregion
	}

	#endregion
	#endregion
}
