namespace CrmDataProvider.CRMWebService
{
	// Early-bound entities (customization, solutions, plug-ins, processes, imports and system jobs), with the members their callers use.

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("solution")]
	public class Solution : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "solution";

		public Solution() : base(EntityLogicalName)
		{
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("solutionid")]
		public System.Nullable<System.Guid> SolutionId
		{
			get { return this.GetAttributeValue<System.Nullable<System.Guid>>("solutionid"); }
			set
			{
				this.SetAttributeValue("solutionid", value);
				base.Id = value ?? System.Guid.Empty;
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("solutionid")]
		public override System.Guid Id
		{
			get { return base.Id; }
			set { this.SolutionId = value; }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("description")]
		public string Description
		{
			get { return this.GetAttributeValue<string>("description"); }
			set { this.SetAttributeValue("description", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("friendlyname")]
		public string FriendlyName
		{
			get { return this.GetAttributeValue<string>("friendlyname"); }
			set { this.SetAttributeValue("friendlyname", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("ismanaged")]
		public System.Nullable<bool> IsManaged
		{
			get { return this.GetAttributeValue<System.Nullable<bool>>("ismanaged"); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("publisherid")]
		public Microsoft.Xrm.Sdk.EntityReference PublisherId
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("publisherid"); }
			set { this.SetAttributeValue("publisherid", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("uniquename")]
		public string UniqueName
		{
			get { return this.GetAttributeValue<string>("uniquename"); }
			set { this.SetAttributeValue("uniquename", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("version")]
		public string Version
		{
			get { return this.GetAttributeValue<string>("version"); }
			set { this.SetAttributeValue("version", value); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("publisher")]
	public class Publisher : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "publisher";

		public Publisher() : base(EntityLogicalName)
		{
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("publisherid")]
		public System.Nullable<System.Guid> PublisherId
		{
			get { return this.GetAttributeValue<System.Nullable<System.Guid>>("publisherid"); }
			set
			{
				this.SetAttributeValue("publisherid", value);
				base.Id = value ?? System.Guid.Empty;
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("publisherid")]
		public override System.Guid Id
		{
			get { return base.Id; }
			set { this.PublisherId = value; }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("customizationprefix")]
		public string CustomizationPrefix
		{
			get { return this.GetAttributeValue<string>("customizationprefix"); }
			set { this.SetAttributeValue("customizationprefix", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("emailaddress")]
		public string EMailAddress
		{
			get { return this.GetAttributeValue<string>("emailaddress"); }
			set { this.SetAttributeValue("emailaddress", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("friendlyname")]
		public string FriendlyName
		{
			get { return this.GetAttributeValue<string>("friendlyname"); }
			set { this.SetAttributeValue("friendlyname", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("supportingwebsiteurl")]
		public string SupportingWebsiteUrl
		{
			get { return this.GetAttributeValue<string>("supportingwebsiteurl"); }
			set { this.SetAttributeValue("supportingwebsiteurl", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("uniquename")]
		public string UniqueName
		{
			get { return this.GetAttributeValue<string>("uniquename"); }
			set { this.SetAttributeValue("uniquename", value); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("publisheraddress")]
	public class PublisherAddress : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "publisheraddress";

		public PublisherAddress() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("sitemap")]
	public class SiteMap : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "sitemap";

		public SiteMap() : base(EntityLogicalName)
		{
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("sitemapxml")]
		public string SiteMapXml
		{
			get { return this.GetAttributeValue<string>("sitemapxml"); }
			set { this.SetAttributeValue("sitemapxml", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("sitemapid")]
		public System.Nullable<System.Guid> SiteMapId
		{
			get { return this.GetAttributeValue<System.Nullable<System.Guid>>("sitemapid"); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("versionnumber")]
		public System.Nullable<long> VersionNumber
		{
			get { return this.GetAttributeValue<System.Nullable<long>>("versionnumber"); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("solutioncomponent")]
	public class SolutionComponent : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "solutioncomponent";

		public SolutionComponent() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("pluginassembly")]
	public class PluginAssembly : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "pluginassembly";

		public PluginAssembly() : base(EntityLogicalName)
		{
		}

		public static class Fields
		{
			public const string Content = "content";
			public const string Culture = "culture";
			public const string IsolationMode = "isolationmode";
			public const string Name = "name";
			public const string PluginAssemblyId = "pluginassemblyid";
			public const string PublicKeyToken = "publickeytoken";
			public const string SourceType = "sourcetype";
			public const string Version = "version";
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("pluginassemblyid")]
		public System.Nullable<System.Guid> PluginAssemblyId
		{
			get { return this.GetAttributeValue<System.Nullable<System.Guid>>("pluginassemblyid"); }
			set
			{
				this.SetAttributeValue("pluginassemblyid", value);
				base.Id = value ?? System.Guid.Empty;
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("pluginassemblyid")]
		public override System.Guid Id
		{
			get { return base.Id; }
			set { this.PluginAssemblyId = value; }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("content")]
		public string Content
		{
			get { return this.GetAttributeValue<string>("content"); }
			set { this.SetAttributeValue("content", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("culture")]
		public string Culture
		{
			get { return this.GetAttributeValue<string>("culture"); }
			set { this.SetAttributeValue("culture", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("isolationmode")]
		public Microsoft.Xrm.Sdk.OptionSetValue IsolationMode
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("isolationmode"); }
			set { this.SetAttributeValue("isolationmode", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("name")]
		public string Name
		{
			get { return this.GetAttributeValue<string>("name"); }
			set { this.SetAttributeValue("name", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("publickeytoken")]
		public string PublicKeyToken
		{
			get { return this.GetAttributeValue<string>("publickeytoken"); }
			set { this.SetAttributeValue("publickeytoken", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("sourcetype")]
		public Microsoft.Xrm.Sdk.OptionSetValue SourceType
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("sourcetype"); }
			set { this.SetAttributeValue("sourcetype", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("version")]
		public string Version
		{
			get { return this.GetAttributeValue<string>("version"); }
			set { this.SetAttributeValue("version", value); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("plugintype")]
	public class PluginType : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "plugintype";

		public PluginType() : base(EntityLogicalName)
		{
		}

		public static class Fields
		{
			public const string PluginAssemblyId = "pluginassemblyid";
			public const string PluginTypeId = "plugintypeid";
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("friendlyname")]
		public string FriendlyName
		{
			get { return this.GetAttributeValue<string>("friendlyname"); }
			set { this.SetAttributeValue("friendlyname", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("pluginassemblyid")]
		public Microsoft.Xrm.Sdk.EntityReference PluginAssemblyId
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("pluginassemblyid"); }
			set { this.SetAttributeValue("pluginassemblyid", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("typename")]
		public string TypeName
		{
			get { return this.GetAttributeValue<string>("typename"); }
			set { this.SetAttributeValue("typename", value); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("plugintypestatistic")]
	public class PluginTypeStatistic : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "plugintypestatistic";

		public PluginTypeStatistic() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("sdkmessageprocessingstep")]
	public class SdkMessageProcessingStep : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "sdkmessageprocessingstep";

		public SdkMessageProcessingStep() : base(EntityLogicalName)
		{
		}

		public static class Fields
		{
			public const string Rank = "rank";
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("asyncautodelete")]
		public System.Nullable<bool> AsyncAutoDelete
		{
			get { return this.GetAttributeValue<System.Nullable<bool>>("asyncautodelete"); }
			set { this.SetAttributeValue("asyncautodelete", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("description")]
		public string Description
		{
			get { return this.GetAttributeValue<string>("description"); }
			set { this.SetAttributeValue("description", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("eventhandler")]
		public Microsoft.Xrm.Sdk.EntityReference EventHandler
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("eventhandler"); }
			set { this.SetAttributeValue("eventhandler", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("filteringattributes")]
		public string FilteringAttributes
		{
			get { return this.GetAttributeValue<string>("filteringattributes"); }
			set { this.SetAttributeValue("filteringattributes", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("impersonatinguserid")]
		public Microsoft.Xrm.Sdk.EntityReference ImpersonatingUserId
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("impersonatinguserid"); }
			set { this.SetAttributeValue("impersonatinguserid", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("invocationsource")]
		public Microsoft.Xrm.Sdk.OptionSetValue InvocationSource
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("invocationsource"); }
			set { this.SetAttributeValue("invocationsource", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("ismanaged")]
		public System.Nullable<bool> IsManaged
		{
			get { return this.GetAttributeValue<System.Nullable<bool>>("ismanaged"); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("mode")]
		public Microsoft.Xrm.Sdk.OptionSetValue Mode
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("mode"); }
			set { this.SetAttributeValue("mode", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("name")]
		public string Name
		{
			get { return this.GetAttributeValue<string>("name"); }
			set { this.SetAttributeValue("name", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("rank")]
		public System.Nullable<int> Rank
		{
			get { return this.GetAttributeValue<System.Nullable<int>>("rank"); }
			set { this.SetAttributeValue("rank", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("sdkmessagefilterid")]
		public Microsoft.Xrm.Sdk.EntityReference SdkMessageFilterId
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("sdkmessagefilterid"); }
			set { this.SetAttributeValue("sdkmessagefilterid", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("sdkmessageid")]
		public Microsoft.Xrm.Sdk.EntityReference SdkMessageId
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("sdkmessageid"); }
			set { this.SetAttributeValue("sdkmessageid", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("stage")]
		public Microsoft.Xrm.Sdk.OptionSetValue Stage
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("stage"); }
			set { this.SetAttributeValue("stage", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("supporteddeployment")]
		public Microsoft.Xrm.Sdk.OptionSetValue SupportedDeployment
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("supporteddeployment"); }
			set { this.SetAttributeValue("supporteddeployment", value); }
		}

		// The name of the step's message, as the server names the sdkmessageid lookup.
		public string SdkMessageName
		{
			get { return this.SdkMessageId == null ? null : this.SdkMessageId.Name; }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("webresource")]
	public class WebResource : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "webresource";

		public WebResource() : base(EntityLogicalName)
		{
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("content")]
		public string Content
		{
			get { return this.GetAttributeValue<string>("content"); }
			set { this.SetAttributeValue("content", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("displayname")]
		public string DisplayName
		{
			get { return this.GetAttributeValue<string>("displayname"); }
			set { this.SetAttributeValue("displayname", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("name")]
		public string Name
		{
			get { return this.GetAttributeValue<string>("name"); }
			set { this.SetAttributeValue("name", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("solutionid")]
		public System.Nullable<System.Guid> SolutionId
		{
			get { return this.GetAttributeValue<System.Nullable<System.Guid>>("solutionid"); }
			set { this.SetAttributeValue("solutionid", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("webresourceidunique")]
		public System.Nullable<System.Guid> WebResourceIdUnique
		{
			get { return this.GetAttributeValue<System.Nullable<System.Guid>>("webresourceidunique"); }
			set { this.SetAttributeValue("webresourceidunique", value); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("sdkmessageprocessingstepimage")]
	public class SdkMessageProcessingStepImage : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "sdkmessageprocessingstepimage";

		public SdkMessageProcessingStepImage() : base(EntityLogicalName)
		{
		}

		public static class Fields
		{
			public const string SdkMessageProcessingStepId = "sdkmessageprocessingstepid";
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("attributes")]
		public string Attributes1
		{
			get { return this.GetAttributeValue<string>("attributes"); }
			set { this.SetAttributeValue("attributes", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("entityalias")]
		public string EntityAlias
		{
			get { return this.GetAttributeValue<string>("entityalias"); }
			set { this.SetAttributeValue("entityalias", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("imagetype")]
		public Microsoft.Xrm.Sdk.OptionSetValue ImageType
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("imagetype"); }
			set { this.SetAttributeValue("imagetype", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("messagepropertyname")]
		public string MessagePropertyName
		{
			get { return this.GetAttributeValue<string>("messagepropertyname"); }
			set { this.SetAttributeValue("messagepropertyname", value); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("sdkmessageprocessingstepid")]
		public Microsoft.Xrm.Sdk.EntityReference SdkMessageProcessingStepId
		{
			get { return this.GetAttributeValue<Microsoft.Xrm.Sdk.EntityReference>("sdkmessageprocessingstepid"); }
			set { this.SetAttributeValue("sdkmessageprocessingstepid", value); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("sdkmessagefilter")]
	public class SdkMessageFilter : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "sdkmessagefilter";

		public SdkMessageFilter() : base(EntityLogicalName)
		{
		}

		public static class Fields
		{
			public const string IsCustomProcessingStepAllowed = "iscustomprocessingstepallowed";
			public const string PrimaryObjectTypeCode = "primaryobjecttypecode";
			public const string SdkMessageId = "sdkmessageid";
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("sdkmessage")]
	public class SdkMessage : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "sdkmessage";

		public SdkMessage() : base(EntityLogicalName)
		{
		}

		public static class Fields
		{
			public const string IsPrivate = "isprivate";
			public const string Name = "name";
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("workflow")]
	public class Workflow : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "workflow";

		public Workflow() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("workflowlog")]
	public class WorkflowLog : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "workflowlog";

		public WorkflowLog() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("processsession")]
	public class ProcessSession : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "processsession";

		public ProcessSession() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("processstage")]
	public class ProcessStage : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "processstage";

		public ProcessStage() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("processtrigger")]
	public class ProcessTrigger : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "processtrigger";

		public ProcessTrigger() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("savedquery")]
	public class SavedQuery : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "savedquery";

		public SavedQuery() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("systemform")]
	public class SystemForm : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "systemform";

		public SystemForm() : base(EntityLogicalName)
		{
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("formid")]
		public System.Nullable<System.Guid> FormId
		{
			get { return this.GetAttributeValue<System.Nullable<System.Guid>>("formid"); }
			set
			{
				this.SetAttributeValue("formid", value);
				base.Id = value ?? System.Guid.Empty;
			}
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("formid")]
		public override System.Guid Id
		{
			get { return base.Id; }
			set { this.FormId = value; }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("dependency")]
	public class Dependency : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "dependency";

		public Dependency() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("entitymap")]
	public class EntityMap : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "entitymap";

		public EntityMap() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("attributemap")]
	public class AttributeMap : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "attributemap";

		public AttributeMap() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("import")]
	public class Import : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "import";

		public Import() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("importjob")]
	public class ImportJob : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "importjob";

		public ImportJob() : base(EntityLogicalName)
		{
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("data")]
		public string Data
		{
			get { return this.GetAttributeValue<string>("data"); }
			set { this.SetAttributeValue("data", value); }
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("importfile")]
	public class ImportFile : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "importfile";

		public ImportFile() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("importlog")]
	public class ImportLog : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "importlog";

		public ImportLog() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("importmap")]
	public class ImportMap : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "importmap";

		public ImportMap() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("importentitymapping")]
	public class ImportEntityMapping : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "importentitymapping";

		public ImportEntityMapping() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("columnmapping")]
	public class ColumnMapping : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "columnmapping";

		public ColumnMapping() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("ownermapping")]
	public class OwnerMapping : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "ownermapping";

		public OwnerMapping() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("picklistmapping")]
	public class PickListMapping : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "picklistmapping";

		public PickListMapping() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("duplicaterule")]
	public class DuplicateRule : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "duplicaterule";

		public DuplicateRule() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("duplicaterulecondition")]
	public class DuplicateRuleCondition : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "duplicaterulecondition";

		public DuplicateRuleCondition() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("bulkdeleteoperation")]
	public class BulkDeleteOperation : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "bulkdeleteoperation";

		public BulkDeleteOperation() : base(EntityLogicalName)
		{
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("failurecount")]
		public System.Nullable<int> FailureCount
		{
			get { return this.GetAttributeValue<System.Nullable<int>>("failurecount"); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("successcount")]
		public System.Nullable<int> SuccessCount
		{
			get { return this.GetAttributeValue<System.Nullable<int>>("successcount"); }
		}

		[Microsoft.Xrm.Sdk.AttributeLogicalNameAttribute("statecode")]
		public System.Nullable<BulkDeleteOperationState> StateCode
		{
			get
			{
				Microsoft.Xrm.Sdk.OptionSetValue optionSet = this.GetAttributeValue<Microsoft.Xrm.Sdk.OptionSetValue>("statecode");
				return optionSet == null ? default(System.Nullable<BulkDeleteOperationState>) : (BulkDeleteOperationState)optionSet.Value;
			}
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("bulkdeletefailure")]
	public class BulkDeleteFailure : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "bulkdeletefailure";

		public BulkDeleteFailure() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("bulkoperation")]
	public class BulkOperation : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "bulkoperation";

		public BulkOperation() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("bulkoperationlog")]
	public class BulkOperationLog : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "bulkoperationlog";

		public BulkOperationLog() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("recurrencerule")]
	public class RecurrenceRule : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "recurrencerule";

		public RecurrenceRule() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("routingrule")]
	public class RoutingRule : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "routingrule";

		public RoutingRule() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("routingruleitem")]
	public class RoutingRuleItem : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "routingruleitem";

		public RoutingRuleItem() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("slaitem")]
	public class SLAItem : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "slaitem";

		public SLAItem() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("meapmonitored")]
	public class MEAPMonitored : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "meapmonitored";

		public MEAPMonitored() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("sharepointsite")]
	public class SharePointSite : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "sharepointsite";

		public SharePointSite() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("sharepointdocument")]
	public class SharePointDocument : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "sharepointdocument";

		public SharePointDocument() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("sharepointdocumentlocation")]
	public class SharePointDocumentLocation : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "sharepointdocumentlocation";

		public SharePointDocumentLocation() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("alvoria_belmetix_key")]
	public class alvoria_belmetix_key : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "alvoria_belmetix_key";

		public alvoria_belmetix_key() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("alvoria_belmetix_settings")]
	public class alvoria_belmetix_settings : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "alvoria_belmetix_settings";

		public alvoria_belmetix_settings() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("alvoria_belmetixcom_debug")]
	public class alvoria_belmetixcom_debug : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "alvoria_belmetixcom_debug";

		public alvoria_belmetixcom_debug() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("alvoria_belmetixcommetadata")]
	public class alvoria_belmetixcommetadata : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "alvoria_belmetixcommetadata";

		public alvoria_belmetixcommetadata() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("alvoria_belmetixextractorservicetracker")]
	public class alvoria_belmetixextractorservicetracker : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "alvoria_belmetixextractorservicetracker";

		public alvoria_belmetixextractorservicetracker() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("alvoria_belmetixtemp")]
	public class alvoria_belmetixtemp : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "alvoria_belmetixtemp";

		public alvoria_belmetixtemp() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("msdyn_postalbum")]
	public class msdyn_PostAlbum : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "msdyn_postalbum";

		public msdyn_PostAlbum() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("msdyn_postconfig")]
	public class msdyn_PostConfig : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "msdyn_postconfig";

		public msdyn_PostConfig() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("msdyn_wallsavedquery")]
	public class msdyn_wallsavedquery : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "msdyn_wallsavedquery";

		public msdyn_wallsavedquery() : base(EntityLogicalName)
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("msdyn_wallsavedqueryusersettings")]
	public class msdyn_wallsavedqueryusersettings : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "msdyn_wallsavedqueryusersettings";

		public msdyn_wallsavedqueryusersettings() : base(EntityLogicalName)
		{
		}
	}
}
