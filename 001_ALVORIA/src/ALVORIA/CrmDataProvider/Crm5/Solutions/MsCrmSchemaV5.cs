/*
 * Works with a CRM organization through a ManagedConnection and with solution customization XML.
 * MsCrmPublisher looks publisher records up by unique name or id, creates either of its two
 * publishers when the lookup finds nothing, and caches the result per instance before handing it
 * to new MsCrmLiveSolution objects. MsCrmSolutionXML reads and writes selected solution values
 * through the node helpers of its base class. SDKMessageStep builds or completes one step element
 * under the node of an SDKMessageSteps owner, filling each child with a default only when it is
 * empty. It also resolves the message id and the plugin type id from the connection and the plugin
 * assembly reference.
 */
namespace ALVORIA.CrmDataProvider.Crm5.Solutions
{
    using System;


    using System.IO;


    using ALVORIA.CrmDataProvider.Helper;

    using ALVORIA.CrmDataProvider.Plugins;

    using System.Xml;

    using System.Collections.Generic;

    /// <summary>
    /// Holds one connection and caches two publisher entities, so each is fetched or created at
    /// most once per instance.
    /// </summary>
    public class MsCrmPublisher
    {

        /// <summary>
        /// Replaced by BelmeTixPublisher on every call, so it holds the most recently built object.
        /// </summary>
        private static MsCrmPublisher instance;

        private ManagedConnection crmConnection;

        private global::CrmDataProvider.CRMWebService.Publisher managedPublisher;

        private global::CrmDataProvider.CRMWebService.Publisher unmanagedPublisher;

        public MsCrmPublisher(ManagedConnection inCrmConnection)
        {
            this.crmConnection = inCrmConnection;
        }

        /// <summary>
        /// Builds a new object each time rather than reusing the stored one, then stores it in the
        /// static field and returns it.
        /// </summary>
        public static MsCrmPublisher BelmeTixPublisher(ManagedConnection inCrmConnection)
        {
            instance = new MsCrmPublisher(inCrmConnection);
            return instance;
        }

        /// <summary>
        /// Queries all columns with a single equality condition on the unique name. When several
        /// records match, only the first returned is used; null means nothing matched.
        /// </summary>
        public static global::CrmDataProvider.CRMWebService.Publisher RetrievePublisher(string inPublisherUniqueName, ManagedConnection inCrmConnection)
        {
            Microsoft.Xrm.Sdk.Query.QueryExpression query = new Microsoft.Xrm.Sdk.Query.QueryExpression();
            query.EntityName = dx.ars(-1282601802);
            query.ColumnSet = new Microsoft.Xrm.Sdk.Query.ColumnSet(true);
            query.Criteria = new Microsoft.Xrm.Sdk.Query.FilterExpression();
            Microsoft.Xrm.Sdk.Query.ConditionExpression condition = new Microsoft.Xrm.Sdk.Query.ConditionExpression();
            condition = new Microsoft.Xrm.Sdk.Query.ConditionExpression();
            condition.AttributeName = dx.ars(-1282604135);
            condition.Operator = Microsoft.Xrm.Sdk.Query.ConditionOperator.Equal;
            condition.Values.Add(inPublisherUniqueName);
            query.Criteria.Conditions.Add(condition);
            Microsoft.Xrm.Sdk.EntityCollection result = inCrmConnection.CrmCommunicator.RetrieveMultiple(query);
            if (result.Entities.Count > 0) {
                return ((global::CrmDataProvider.CRMWebService.Publisher)(result.Entities[0]));
            }
            return null;
        }

        /// <summary>
        /// Same query as the name overload, but the equality condition is on a different attribute
        /// and uses the Guid value.
        /// </summary>
        public static global::CrmDataProvider.CRMWebService.Publisher RetrievePublisher(System.Guid inPublisherId, ManagedConnection inCrmConnection)
        {
            Microsoft.Xrm.Sdk.Query.QueryExpression query = new Microsoft.Xrm.Sdk.Query.QueryExpression();
            query.EntityName = dx.ars(-1282601802);
            query.ColumnSet = new Microsoft.Xrm.Sdk.Query.ColumnSet(true);
            query.Criteria = new Microsoft.Xrm.Sdk.Query.FilterExpression();
            Microsoft.Xrm.Sdk.Query.ConditionExpression condition = new Microsoft.Xrm.Sdk.Query.ConditionExpression();
            condition = new Microsoft.Xrm.Sdk.Query.ConditionExpression();
            condition.AttributeName = dx.ars(-1282604093);
            condition.Operator = Microsoft.Xrm.Sdk.Query.ConditionOperator.Equal;
            condition.Values.Add(inPublisherId);
            query.Criteria.Conditions.Add(condition);
            Microsoft.Xrm.Sdk.EntityCollection result = inCrmConnection.CrmCommunicator.RetrieveMultiple(query);
            if (result.Entities.Count > 0) {
                return ((global::CrmDataProvider.CRMWebService.Publisher)(result.Entities[0]));
            }
            return null;
        }

        /// <summary>
        /// On first read, looks the publisher up by its fixed unique name. If none exists, it is
        /// created with fixed field values. Either way the object is cached, so later reads make no
        /// server call.
        /// </summary>
        public global::CrmDataProvider.CRMWebService.Publisher ManagedPublisher
        {
            get
            {
                if ((this.managedPublisher == null)) {
                    Microsoft.Xrm.Sdk.Entity publisher = RetrievePublisher(dx.ars(-1282719220), this.crmConnection);
                    if ((publisher == null)) {
                        this.managedPublisher = new global::CrmDataProvider.CRMWebService.Publisher();
                        this.managedPublisher.UniqueName = dx.ars(-1282719220);
                        this.managedPublisher.FriendlyName = dx.ars(-1282718996);
                        this.managedPublisher.SupportingWebsiteUrl = dx.ars(-1282719029);
                        this.managedPublisher.CustomizationPrefix = dx.ars(-1282719063);
                        this.managedPublisher.EMailAddress = dx.ars(-1282719049);
                        // The id returned by Create is copied onto the local object so that
                        // callers receive a publisher that carries its key.
                        System.Guid publisherId = this.crmConnection.CrmCommunicator.Create(this.managedPublisher);
                        this.managedPublisher.PublisherId = publisherId;
                    }
                    else {
                        this.managedPublisher = ((global::CrmDataProvider.CRMWebService.Publisher)(publisher));
                    }
                }
                return this.managedPublisher;
            }
        }

        /// <summary>
        /// Follows the same lazy pattern as ManagedPublisher but with its own unique name, which
        /// also serves as the friendly name. The remaining fields share the managed publisher's
        /// values.
        /// </summary>
        public global::CrmDataProvider.CRMWebService.Publisher UnmanagedPublisher
        {
            get
            {
                if ((this.unmanagedPublisher == null)) {
                    Microsoft.Xrm.Sdk.Entity publisher = RetrievePublisher(dx.ars(-1282719082), this.crmConnection);
                    if ((publisher == null)) {
                        this.unmanagedPublisher = new global::CrmDataProvider.CRMWebService.Publisher();
                        this.unmanagedPublisher.UniqueName = dx.ars(-1282719082);
                        this.unmanagedPublisher.FriendlyName = dx.ars(-1282719082);
                        this.unmanagedPublisher.SupportingWebsiteUrl = dx.ars(-1282719029);
                        this.unmanagedPublisher.CustomizationPrefix = dx.ars(-1282719063);
                        this.unmanagedPublisher.EMailAddress = dx.ars(-1282719049);
                        System.Guid publisherId = this.crmConnection.CrmCommunicator.Create(this.unmanagedPublisher);
                        this.unmanagedPublisher.PublisherId = publisherId;
                    }
                    else {
                        this.unmanagedPublisher = ((global::CrmDataProvider.CRMWebService.Publisher)(publisher));
                    }
                }
                return this.unmanagedPublisher;
            }
        }

        /// <summary>
        /// Passes a fixed default version string to the overload below.
        /// </summary>
        public MsCrmLiveSolution CreateSolution(bool inIsManaged)
        {
            return CreateSolution(dx.ars(-1282719372), inIsManaged);
        }

        /// <summary>
        /// Reading either publisher property here can trigger a server lookup or creation. The
        /// second constructor argument is always null.
        /// </summary>
        public MsCrmLiveSolution CreateSolution(string inVersion, bool inIsManaged)
        {
            MsCrmLiveSolution solution = null;
            if (inIsManaged) {
                solution = new MsCrmLiveSolution(this.ManagedPublisher, null, inVersion, this.crmConnection);
            }
            else {
                solution = new MsCrmLiveSolution(this.UnmanagedPublisher, null, inVersion, this.crmConnection);
            }
            return solution;
        }
    }

    /// <summary>
    /// Each property maps to one node, or one attribute of a node, in the file loaded by the base
    /// class. Values stay strings, so IsManaged is never parsed to a bool.
    /// </summary>
    public class MsCrmSolutionXML : CustomizationXMLBase
    {
        public MsCrmSolutionXML(string inFile, MsCrmExportedSolution inParent) : base(inFile, inParent) { }

        /// <summary>
        /// Reads and writes an attribute of a node rather than the node's text, unlike the other
        /// properties.
        /// </summary>
        public string LanguageCode
        {
            get
            {
                return this.GetNodeAttributeValue(dx.ars(-1282704136), dx.ars(-1282417130));
            }
            set
            {
                this.SetNodeAttributeValue(dx.ars(-1282704136), dx.ars(-1282417130), value);
            }
        }

        public string Version
        {
            get
            {
                return this.GetNodeValue(dx.ars(-1282489937));
            }
            set
            {
                this.SetNodeValue(dx.ars(-1282489937), value);
            }
        }

        public string IsManaged
        {
            get
            {
                return this.GetNodeValue(dx.ars(-1282715931));
            }
            set
            {
                this.SetNodeValue(dx.ars(-1282715931), value);
            }
        }

        public string UniqueName
        {
            get
            {
                return this.GetNodeValue(dx.ars(-1282604434));
            }
            set
            {
                this.SetNodeValue(dx.ars(-1282604434), value);
            }
        }
    }

    /// <summary>
    /// The constructor fills base.Data, so the value is present even when the object is handled as
    /// the base type.
    /// </summary>
    public class ALVORIAImportJob : global::CrmDataProvider.CRMWebService.ImportJob
    {

        public ALVORIAImportJob()
        {
            base.Data = dx.ars(-1282719418);
        }

        /// <summary>
        /// This hides the base property, so only code typed as ALVORIAImportJob reads this getter.
        /// Code using the base type sees base.Data, which the constructor sets to the same value.
        /// </summary>
        public new string Data
        {
            get
            {
                return dx.ars(-1282719418);
            }
        }
    }


    /// <summary>
    /// Wraps one step element. Each field keeps the child element it manages, so the setters write
    /// straight into the shared document.
    /// </summary>
    public class SDKMessageStep
    {

        private SDKMessageSteps steps;

        private System.Xml.XmlNode stepNode;

        private System.Xml.XmlNode pluginTypeNameNode;

        private System.Xml.XmlNode primaryEntityNode;

        private System.Xml.XmlNode stepOptionNode1;

        private System.Xml.XmlNode stepOptionNode2;

        private System.Xml.XmlNode stepOptionNode3;

        private System.Xml.XmlNode stepOptionNode4;

        private System.Xml.XmlNode stepOptionNode5;

        private System.Xml.XmlNode sdkMessageIdNode;

        private System.Xml.XmlNode pluginTypeIdNode;

        private System.Xml.XmlNode stepOptionNode6;

        private System.Xml.XmlNode stepOptionNode7;

        private System.Xml.XmlNode stepOptionNode8;

        private System.Xml.XmlNode stepOptionNode9;

        private System.Xml.XmlNode stepOptionNode10;

        private string messageName = string.Empty;

        private string rawPluginName;

        /// <summary>
        /// The order of steps matters. The plugin type name is settled first, because the plugin
        /// type id lookup below compares against pluginTypeName. Throws ArgumentOutOfRangeException
        /// when either the message id or the plugin type id cannot be resolved.
        /// </summary>
        internal SDKMessageStep(System.Xml.XmlNode stepNode, SDKMessageSteps steps, string pluginTypeName, string primaryEntity, string messageName)
        {
            this.stepNode = stepNode;
            this.steps = steps;
            this.messageName = messageName;
			// With no type name given, the name is recovered from the XML. The first EnsureNode
			// call keeps any existing text because overwrite is false, and the second call
			// rewrites the element with the recovered name plus the current assembly version and
			// token.
			if (string.IsNullOrEmpty(pluginTypeName))
			{
				try
				{
					System.Xml.XmlNode inNode = this.EnsureNode(
						dx.ars(-1282719401), pluginTypeName + dx.ars(-1282463435) + steps.pluginAssemblyNameReference + dx.ars(-1282719448) +
						steps.GetPluginAssemblyReference().PluginAssembly.Version + dx.ars(-1282719431) + steps.GetPluginAssemblyReference().PluginAssembly.PublicKeyToken, false);

					pluginTypeNameNode = inNode;
					// The text before the first separator becomes the type name. If the separator
					// is absent, IndexOf returns -1 and Substring throws, and the catch turns that
					// into ArgumentException, discarding the original exception.
					string typeName = pluginTypeNameNode.InnerText.Substring(0, pluginTypeNameNode.InnerText.IndexOf(dx.ars(-1282649187)));

					pluginTypeName = typeName;

					inNode = this.EnsureNode(dx.ars(-1282719401), pluginTypeName + dx.ars(-1282463435) + steps.pluginAssemblyNameReference + dx.ars(-1282719448) + steps.GetPluginAssemblyReference().PluginAssembly.Version + dx.ars(-1282719431) + steps.GetPluginAssemblyReference().PluginAssembly.PublicKeyToken ?? string.Empty, true);
					
					pluginTypeNameNode = inNode;
				}
				catch
				{
					throw new ArgumentException(dx.ars(-1282719258));
				}
			}
			else
			{
				// A supplied type name always overwrites the element, which refreshes the assembly
				// version and token in it.
				pluginTypeNameNode = this.EnsureNode(dx.ars(-1282719401), 
					pluginTypeName + dx.ars(-1282463435) + steps.pluginAssemblyNameReference + dx.ars(-1282719448) + steps.GetPluginAssemblyReference().PluginAssembly.Version + dx.ars(-1282719431) + steps.GetPluginAssemblyReference().PluginAssembly.PublicKeyToken ?? string.Empty, true);
			}

			RawPluginName = pluginTypeName;
            // These calls keep existing text; only missing or empty elements receive the defaults
            // shown.
            this.primaryEntityNode = this.EnsureNode(dx.ars(-1282555889), primaryEntity);
            this.stepOptionNode1 = this.EnsureNode(dx.ars(-1282580609), dx.ars(-1282620469));
            this.stepOptionNode2 = this.EnsureNode(dx.ars(-1282464486), dx.ars(-1282719284));
            this.stepOptionNode3 = this.EnsureNode(dx.ars(-1282580894), dx.ars(-1282620469));
            this.stepOptionNode4 = this.EnsureNode(dx.ars(-1282580928), dx.ars(-1282620469));
            this.stepOptionNode5 = this.EnsureNode(dx.ars(-1282425896), dx.ars(-1282620469));
            // Created empty so that an id already in the XML is kept. Only when the element is
            // empty is the id fetched by message name, and it is then wrapped in the same prefix
            // and suffix used for the other ids.
            this.sdkMessageIdNode = this.EnsureNode(dx.ars(-1282587255), string.Empty);
            if (string.IsNullOrEmpty(this.sdkMessageIdNode.InnerText)) {
                System.Guid messageId = PluginRegistration.RetrieveSdkMessageId(messageName, steps.GetMsCrmCustomizationsXML().GetParent().connection);
                if ((messageId == System.Guid.Empty)) {
                    throw new ArgumentOutOfRangeException((dx.ars(-1282719311) + messageName));
                }
                this.sdkMessageIdNode = this.EnsureNode(dx.ars(-1282587255), (dx.ars(-1282622861) + (messageId.ToString() + dx.ars(-1282622869))));
            }
            // Plugin types are compared case-insensitively by lowercasing both sides, and the
            // first match overwrites the element. If nothing matches, the element stays empty and
            // the check below throws.
            this.pluginTypeIdNode = this.EnsureNode(dx.ars(-1282580724), string.Empty);
            if (string.IsNullOrEmpty(this.pluginTypeIdNode.InnerText)) {
                foreach (PluginRegistration.PluginTypeStructure pluginType in this.steps.GetPluginAssemblyReference().PluginTypes) {
                    if ((pluginType.PluginType.TypeName.ToLower() == pluginTypeName.ToLower())) {
                        this.pluginTypeIdNode = this.EnsureNode(dx.ars(-1282580724), (dx.ars(-1282622861) + (pluginType.PluginType.Id.ToString() + dx.ars(-1282622869))), true);
                        break;
                    }
                }
                if (string.IsNullOrEmpty(this.pluginTypeIdNode.InnerText)) {
                    throw new ArgumentOutOfRangeException((dx.ars(-1282719347) + pluginTypeName));
                }
            }
            this.stepOptionNode6 = this.EnsureNode(dx.ars(-1282719633), dx.ars(-1282719670));
            this.stepOptionNode7 = this.EnsureNode(dx.ars(-1282580834), dx.ars(-1282734849));
            this.stepOptionNode8 = this.EnsureNode(dx.ars(-1282434046), dx.ars(-1282620469));
            this.stepOptionNode9 = this.EnsureNode(dx.ars(-1282527824), dx.ars(-1282729744));
            this.stepOptionNode10 = this.EnsureNode(dx.ars(-1282581184), dx.ars(-1282729744));
            // The name attribute is built from the entity and message only when it is missing, so
            // a name already in the XML survives.
            if (string.IsNullOrEmpty(this.Name)) {
                this.Name = string.Format(dx.ars(-1282719663), primaryEntity, messageName);
            }
            // The getter returns Guid.Empty both for a missing attribute and for unparseable text,
            // so either case gets a fresh random id.
            if ((this.SdkMessageProcessingStepId == System.Guid.Empty)) {
                this.SetSdkMessageProcessingStepId(System.Guid.NewGuid());
            }
			// Ensures one more child element exists; when it is new, it is left empty.
			this.EnsureNode(dx.ars(-1282719684), string.Empty);
		}

		/// <summary>
		/// The setter changes only the stored string. The message id element and the name attribute
		/// are left as they are.
		/// </summary>
		public string MessageName
        {
            get
            {
                return this.messageName;
            }
            set
            {
                this.messageName = value;
            }
        }

        /// <summary>
        /// Holds the type name used by the constructor, which is recovered from the XML when none
        /// was passed.
        /// </summary>
        public string RawPluginName
        {
            get
            {
                return this.rawPluginName;
            }
            set
            {
                this.rawPluginName = value;
            }
        }

        /// <summary>
        /// Convenience overload that never overwrites existing text.
        /// </summary>
        private System.Xml.XmlNode EnsureNode(string nodeName, string defaultValue)
        {
            return this.EnsureNode(nodeName, defaultValue, false);
        }

        /// <summary>
        /// Finds a direct child by name and appends a new element if none exists. The default is
        /// written when the text is empty or overwrite is true. For example, existing text "x"
        /// stays "x" when overwrite is false, and becomes the default when it is true.
        /// </summary>
        private System.Xml.XmlNode EnsureNode(string nodeName, string defaultValue, bool overwrite)
        {
            System.Xml.XmlNode node = XmlHelper.FindNode(nodeName, this.stepNode.ChildNodes);
            if ((node == null)) {
                // New elements are appended at the end, so in a fresh step the child order follows
                // the order of the EnsureNode calls in the constructor.
                node = this.steps.GetMsCrmCustomizationsXML().GetXmlDocument().CreateNode(System.Xml.XmlNodeType.Element, nodeName, null);
                this.stepNode.AppendChild(node);
            }
            if ((string.IsNullOrEmpty(node.InnerText) | overwrite)) {
                node.InnerText = defaultValue;
            }
            return node;
        }

        /// <summary>
        /// Appends an empty step element to the owner's node before constructing, so the
        /// constructor fills every child from defaults.
        /// </summary>
        internal static SDKMessageStep Create(SDKMessageSteps steps, string pluginTypeName, string primaryEntity, string messageName)
        {
            System.Xml.XmlNode node = steps.GetMsCrmCustomizationsXML().GetXmlDocument().CreateNode(System.Xml.XmlNodeType.Element, dx.ars(-1282719519), null);
            steps.GetXmlNode().AppendChild(node);
            return new SDKMessageStep(node, steps, pluginTypeName, primaryEntity, messageName);
        }

        internal System.Xml.XmlNode GetNode()
        {
            return this.stepNode;
        }

		/// <summary>
		/// Read live from the element text, so it reflects later writes made through
		/// SetPrimaryEntity.
		/// </summary>
		public string PrimaryEntity
		{
			get
			{
				return this.primaryEntityNode.InnerText;
			}
		}

		/// <summary>
		/// Writes only the element; a name attribute derived earlier from the entity is not
		/// updated.
		/// </summary>
		internal void SetPrimaryEntity(string primaryEntity)
        {
            this.primaryEntityNode.InnerText = primaryEntity;
        }

        /// <summary>
        /// The getter returns null when the attribute is missing, because the null indexer result
        /// makes .Value throw and the catch handles it. Assigning null removes the attribute; any
        /// other value creates the attribute on demand.
        /// </summary>
        public string Name
        {
            get
            {
                string name = null;
                try {
                    name = this.stepNode.Attributes[dx.ars(-1282459000)].Value;
                }
                catch {
                    return null;
                }
                return name;
            }
            set
            {
                System.Xml.XmlAttribute attribute = null;
                try {
                    attribute = this.stepNode.Attributes[dx.ars(-1282459000)];
                }
                catch {
                }
                if ((value == null)) {
                    if ((attribute == null)) {
                        return;
                    }
                    this.stepNode.Attributes.Remove(attribute);
                    return;
                }
                if ((attribute == null)) {
                    attribute = this.stepNode.OwnerDocument.CreateAttribute(dx.ars(-1282459000));
                    this.stepNode.Attributes.Append(attribute);
                }
                attribute.Value = value;
            }
        }

        /// <summary>
        /// Returns Guid.Empty when the attribute is missing or its text is not a valid Guid.
        /// </summary>
        public System.Guid SdkMessageProcessingStepId
        {
            get
            {
                System.Guid id = System.Guid.Empty;
                try {
                    id = new System.Guid(this.stepNode.Attributes[dx.ars(-1282580948)].Value);
                }
                catch {
                    return System.Guid.Empty;
                }
                return id;
            }
        }

        /// <summary>
        /// Creates the attribute if it is absent and stores the id wrapped in the same prefix and
        /// suffix as the id elements.
        /// </summary>
        internal void SetSdkMessageProcessingStepId(System.Guid id)
        {
            System.Xml.XmlAttribute attribute = null;
            try {
                attribute = this.stepNode.Attributes[dx.ars(-1282580948)];
            }
            catch {
            }
            if ((attribute == null)) {
                attribute = this.stepNode.OwnerDocument.CreateAttribute(dx.ars(-1282580948));
                this.stepNode.Attributes.Append(attribute);
            }
            attribute.Value = (dx.ars(-1282622861) + (id.ToString() + dx.ars(-1282622869)));
        }

        /// <summary>
        /// Parses the element text without a guard, so unlike SdkMessageProcessingStepId, invalid
        /// text throws.
        /// </summary>
        public System.Guid SdkMessageId
        {
            get
            {
                return new System.Guid(this.sdkMessageIdNode.InnerText);
            }
        }

        /// <summary>
        /// Overwrites the element text with the lowercased id, wrapped like the other ids.
        /// </summary>
        internal void SetSdkMessageId(System.Guid id)
        {
            this.sdkMessageIdNode.InnerText = (dx.ars(-1282622861) + (id.ToString().ToLower() + dx.ars(-1282622869)));
        }

        /// <summary>
        /// Delegates removal to the owning SDKMessageSteps, passing this wrapper; the stepNode
        /// reference is not cleared here.
        /// </summary>
        public void Delete()
        {
            this.steps.Remove(this);
        }
    }
}
