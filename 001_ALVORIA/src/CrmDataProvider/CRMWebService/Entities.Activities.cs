namespace CrmDataProvider.CRMWebService
{
	// Early-bound entities (activities, notes and posts), with the members their callers use.

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("activitypointer")]
	public class ActivityPointer : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "activitypointer";

		public ActivityPointer() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("activityparty")]
	public class ActivityParty : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "activityparty";

		public ActivityParty() : base(EntityLogicalName)
		{
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("activitypartyid")]
		public System.Nullable<System.Guid> ActivityPartyId
		{
			get { return this.GetAttributeValue<System.Nullable<System.Guid>>("activitypartyid"); }
			set
			{
				this.SetAttributeValue("activitypartyid", value);
				base.Id = value ?? System.Guid.Empty;
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("activitypartyid")]
		public override System.Guid Id
		{
			get { return base.Id; }
			set { this.ActivityPartyId = value; }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("addressused")]
		public string AddressUsed
		{
			get { return this.GetAttributeValue<string>("addressused"); }
			set { this.SetAttributeValue("addressused", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("participationtypemask")]
		public Microsoft.Xrm.Sdk.OptionSetValue ParticipationTypeMask
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("participationtypemask"); }
			set { this.SetAttributeValue("participationtypemask", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("partyid")]
		public Microsoft.Xrm.Sdk.EntityReference PartyId
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("partyid"); }
			set { this.SetAttributeValue("partyid", value); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("activitymimeattachment")]
	public class ActivityMimeAttachment : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "activitymimeattachment";

		public ActivityMimeAttachment() : base(EntityLogicalName)
		{
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("body")]
		public string Body
		{
			get { return this.GetAttributeValue<string>("body"); }
			set { this.SetAttributeValue("body", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("filename")]
		public string FileName
		{
			get { return this.GetAttributeValue<string>("filename"); }
			set { this.SetAttributeValue("filename", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objectid")]
		public Microsoft.Xrm.Sdk.EntityReference ObjectId
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("objectid"); }
			set { this.SetAttributeValue("objectid", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("objecttypecode")]
		public string ObjectTypeCode
		{
			get { return this.GetAttributeValue<string>("objecttypecode"); }
			set { this.SetAttributeValue("objecttypecode", value); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("annotation")]
	public class Annotation : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "annotation";

		public Annotation() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("email")]
	public class Email : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "email";

		public Email() : base(EntityLogicalName)
		{
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("createdon")]
		public System.Nullable<System.DateTime> CreatedOn
		{
			get { return this.GetAttributeValue<System.Nullable<System.DateTime>>("createdon"); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("subject")]
		public string Subject
		{
			get { return this.GetAttributeValue<string>("subject"); }
			set { this.SetAttributeValue("subject", value); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("fax")]
	public class Fax : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "fax";

		public Fax() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("letter")]
	public class Letter : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "letter";

		public Letter() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("phonecall")]
	public class PhoneCall : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "phonecall";

		public PhoneCall() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("task")]
	public class Task : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "task";

		public Task() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("serviceappointment")]
	public class ServiceAppointment : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "serviceappointment";

		public ServiceAppointment() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("recurringappointmentmaster")]
	public class RecurringAppointmentMaster : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "recurringappointmentmaster";

		public RecurringAppointmentMaster() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("socialactivity")]
	public class SocialActivity : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "socialactivity";

		public SocialActivity() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("socialprofile")]
	public class SocialProfile : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "socialprofile";

		public SocialProfile() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("post")]
	public class Post : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "post";

		public Post() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("postcomment")]
	public class PostComment : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "postcomment";

		public PostComment() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("postfollow")]
	public class PostFollow : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "postfollow";

		public PostFollow() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("postlike")]
	public class PostLike : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "postlike";

		public PostLike() : base(EntityLogicalName)
		{
		}
	}
}
