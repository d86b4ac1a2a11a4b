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
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("publisher")]
	public class Publisher : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "publisher";

		public Publisher() : base(EntityLogicalName)
		{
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
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	[Microsoft.Xrm.Sdk.Client.EntityLogicalNameAttribute("pluginassembly")]
	public class PluginAssembly : Microsoft.Xrm.Sdk.Entity
	{
		public const string EntityLogicalName = "pluginassembly";

		public PluginAssembly() : base(EntityLogicalName)
		{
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
