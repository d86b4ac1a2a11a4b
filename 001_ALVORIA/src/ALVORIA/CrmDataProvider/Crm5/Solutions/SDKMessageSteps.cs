/*
 * Keeps the plugin step entries of a solution's customizations XML in line with the root component
 * and dependency entries of the solution XML. The constructor loads the existing
 * SdkMessageProcessingStep nodes for one plugin assembly into an in-memory list. GetSdkMessageStep
 * finds a step by entity, plugin class and message, or creates its node and wrapper, and then
 * writes RootComponent and MissingDependencies entries into the solution document. Remove takes
 * the step node and those entries out again. Clear, GetSdkMessageStep and Remove each change the
 * list and the SdkMessageSteps node together. Plugin assembly details come from the server and are
 * cached after the first successful fetch.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.Plugins;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions
{
	public class SDKMessageSteps
	{
		/// <summary>
		/// Wrappers for the step nodes that sit under _XmlNode. Lookups read this list, not the
		/// XML, so it must stay in step with the node's children.
		/// </summary>
		private List<SDKMessageStep> _SDKMessageSteps = new List<SDKMessageStep>();
		private MsCrmCustomizationsXML _MsCrmCustomizationsXML;
		/// <summary>
		/// The SdkMessageSteps element of the customizations document. It is null when the document
		/// has none, until GetSdkMessageStep creates it.
		/// </summary>
		private XmlNode _XmlNode;

		/// <summary>
		/// Cache filled lazily by GetPluginAssemblyReference. It stays null while every retrieval
		/// fails.
		/// </summary>
		internal PluginRegistration.PluginAssemblyStructure PluginAssemblyStructure;

		private string _PluginAssemblyNameReference;
		private string _PluginAssemblySolutionReference;

		public string pluginAssemblyNameReference
		{
			get { return (_PluginAssemblyNameReference); }
			set { _PluginAssemblyNameReference = value; }
		}

		public string pluginAssemblySolutionReference
		{
			get { return (_PluginAssemblySolutionReference); }
			set { _PluginAssemblySolutionReference = value; }
		}

		/// <summary>
		/// Blank or null references fall back to the fixed defaults, so both properties are set
		/// before the XML is scanned.
		/// </summary>
		internal SDKMessageSteps(MsCrmCustomizationsXML msCrmCustomizationsXML, string pluginAssemblyNameReference = null, string pluginAssemblySolutionReference = null)
		{
			if (string.IsNullOrEmpty(pluginAssemblyNameReference))
				this.pluginAssemblyNameReference = "ALVORIA";
			else
				this.pluginAssemblyNameReference = pluginAssemblyNameReference;

			if (string.IsNullOrEmpty(pluginAssemblySolutionReference))
				this.pluginAssemblySolutionReference = "ALVORIAPlugins";
			else
				this.pluginAssemblySolutionReference = pluginAssemblySolutionReference;

			if (PerfectCoding.Debugger.DebuggingIsActive)
				ManagedConnection.Instance.DebugMsg("Creating new instance of CrmDataProvider.Plugins.PluginRegistration.SdkMessageSteps for '" + pluginAssemblyNameReference);

			_MsCrmCustomizationsXML = msCrmCustomizationsXML;
			// The search starts at the document's child nodes, so it depends on how
			// XmlHelper.FindNode descends into the tree.
			_XmlNode = XmlHelper.FindNode("SdkMessageSteps", _MsCrmCustomizationsXML.GetXmlDocument().ChildNodes);

			// A step is kept when its whole outer XML contains the assembly name reference as
			// plain text. Any step that mentions a longer name containing that text also matches.
			// With no SdkMessageSteps node, the list stays empty.
			if (_XmlNode != null)
				foreach (XmlNode _PluginAssemblyXmlNode_ in _XmlNode.ChildNodes)
					if (_PluginAssemblyXmlNode_.OuterXml.Contains(_PluginAssemblyNameReference))
						_SDKMessageSteps.Add(new SDKMessageStep(_PluginAssemblyXmlNode_, this, null, null, null));
		}

		/// <summary>
		/// Returns the cached assembly record, or fetches it by assembly name over the parent's
		/// connection. Exceptions are swallowed, so a failed fetch returns null and the next call
		/// tries again. GetSdkMessageStep dereferences the result directly, so it needs the fetch
		/// to succeed.
		/// </summary>
		internal PluginRegistration.PluginAssemblyStructure GetPluginAssemblyReference()
		{
			try { if (PluginAssemblyStructure == null) { PluginAssemblyStructure = PluginRegistration.RetrievePluginAssemblyByAssemblyName(_PluginAssemblyNameReference, _MsCrmCustomizationsXML.GetParent().connection, false); } }
			catch { }

			return (PluginAssemblyStructure);
		}

		/// <summary>
		/// RemoveAll drops the children and attributes of the SdkMessageSteps element but leaves
		/// the element in the document, so later additions reuse it. Without that node, the list is
		/// left untouched.
		/// </summary>
		public void Clear()
		{
			if (_XmlNode != null)
			{
				_XmlNode.RemoveAll();

				if (_SDKMessageSteps != null)
					_SDKMessageSteps.Clear();
			}
		}

		/// <summary>
		/// Returns the matching step, creating it first when none exists. It then brings the
		/// solution document's dependency entries up to date whether the step was found or created.
		/// The latest solution record is fetched on each call, because its version goes into every
		/// solution attribute written below.
		/// </summary>
		internal SDKMessageStep GetSdkMessageStep(string primaryEntity, string assemblyWithNamespaceAndClass, string sdkMessageName)
		{
			SDKMessageStep _SDKMessageStep = FindSdkMessageStep(primaryEntity, assemblyWithNamespaceAndClass, sdkMessageName);

			XmlDocument _XmlDocument = GetMsCrmCustomizationsXML().GetParent().Solution.GetXmlDocument();
			global::CrmDataProvider.CRMWebService.Solution _Solution = MsCrmLiveSolution.RetrieveLatestSolutions(this.pluginAssemblySolutionReference, this._MsCrmCustomizationsXML.GetParent().connection, false);
			Dictionary<string, string> _Version;
			int versionIndexer;
			string _Key = string.Empty;
			string _Value = string.Empty;
			XmlAttribute _XmlAttribute;

			XmlNode _XmlNode_Resource;
			XmlNode _XmlNode_Required;
			XmlNode _XmlNode_SdkMessageProcessingStep;
			XmlNode _XmlNode_Temp;
			XmlNode _XmlNode_RootComponents;
			XmlNode _XmlNode_MissingDependencies;
			List<XmlNode> _XmlNodes;

			// Add SdkMessageProcessingStep if required
			if (_SDKMessageStep == null)
			{
				if (this._XmlNode == null)
				{
					// The container is created on demand and placed before the PluginAssemblies
					// element. If that element is missing, InsertBefore with a null reference
					// appends it at the end of the document element.
					this._XmlNode = GetMsCrmCustomizationsXML().GetXmlDocument().CreateElement("SdkMessageSteps");
					XmlNode _XmlNode_Placeholder = XmlHelper.FindNode("PluginAssemblies", GetMsCrmCustomizationsXML().GetXmlDocument().DocumentElement.ChildNodes);
					GetMsCrmCustomizationsXML().GetXmlDocument().DocumentElement.InsertBefore(this._XmlNode, _XmlNode_Placeholder);
				}

				_XmlNode_SdkMessageProcessingStep = GetMsCrmCustomizationsXML().GetXmlDocument().CreateElement("SdkMessageProcessingStep");
				this._XmlNode.AppendChild(_XmlNode_SdkMessageProcessingStep);

				// The new wrapper gets the class, entity and message, which is different from the
				// constructor's load path, where these are passed as null and read from existing
				// XML.
				_SDKMessageStep = new SDKMessageStep(_XmlNode_SdkMessageProcessingStep, this, assemblyWithNamespaceAndClass, primaryEntity, sdkMessageName);
				_SDKMessageSteps.Add(_SDKMessageStep);

				// Add SdkMessageProcessingStep to RootComponents -->
				_XmlNode_RootComponents = XmlHelper.FindNode("RootComponents", _XmlDocument.ChildNodes);
				if (_XmlNode_RootComponents != null)
				{
					// The lookup checks for an existing RootComponent for this step id, so a
					// repeat call does not add a second entry. This happens only when the solution
					// document has a RootComponents element.
					_XmlNode_Resource = XmlHelper.FindNodeByNameAndAttribute("sdkmessageprocessingstepid", _SDKMessageStep.SdkMessageProcessingStepId.ToString().ToLower(), "RootComponent", _XmlNode_RootComponents.ChildNodes, true);
					if (_XmlNode_Resource == null)
					{
						_XmlNode_Resource = _XmlDocument.CreateElement("RootComponent");
						_XmlNode_RootComponents.AppendChild(_XmlNode_Resource);

						_XmlAttribute = _XmlDocument.CreateAttribute("schemaName");
						_XmlAttribute.Value = "SdkMessageProcessingStepImage";
						_XmlNode_Resource.Attributes.Append(_XmlAttribute);

						_XmlAttribute = _XmlDocument.CreateAttribute("sdkmessageprocessingstepid");
						// The step id is written in lower case inside braces, for example
						// "{3f2a...}". Remove searches for this exact form.
						_XmlAttribute.Value = "{" + _SDKMessageStep.SdkMessageProcessingStepId.ToString().ToLower() +  "}";
						_XmlNode_Resource.Attributes.Append(_XmlAttribute);

						_XmlAttribute = _XmlDocument.CreateAttribute("componentState");
						_XmlAttribute.Value = "0";
						_XmlNode_Resource.Attributes.Append(_XmlAttribute);
					}
				}
			}

			// Add Plugin Type and Plugin Assembly to MissingDependencies -->
			_XmlNode_MissingDependencies = XmlHelper.FindNode("MissingDependencies", _XmlDocument.ChildNodes);
			if (_XmlNode_MissingDependencies != null)
			{
				// Required and MissingDependency nodes are gathered together so the scan below
				// sees every type number already used in the dependency list.
				_XmlNodes = XmlHelper.FindNodes("Required", _XmlNode_MissingDependencies.ChildNodes, true);
				_XmlNodes.AddRange(XmlHelper.FindNodes("MissingDependency", _XmlNode_MissingDependencies.ChildNodes, true));

				_Version = new Dictionary<string, string>();
				// Starting at -1 means the first new type number is 0 when no dependencies exist
				// yet.
				versionIndexer = -1;

				// Collect the type ids already in use
				try
				{
					// Builds a map from displayName to type number and tracks the largest type.
					// For example, types 0, 1 and 2 leave versionIndexer at 2, so new entries get
					// 3, 4 and 5. A missing type attribute or a non-numeric type stops the scan at
					// that node, and the outer catch hides the failure.
					foreach (XmlNode _XmlNode_ in _XmlNodes)
					{
						_Key = string.Empty;
						try { _Key = _XmlNode_.Attributes["displayName"].Value; }
						catch { }

						// Only the first type seen for a displayName is recorded. Nodes with no
						// displayName still count towards the maximum.
						if (!string.IsNullOrEmpty(_Key) && !_Version.ContainsKey(_Key))
							_Version.Add(_Key, _XmlNode_.Attributes["type"].Value);

						_Value = _XmlNode_.Attributes["type"].Value;
						if (versionIndexer < int.Parse(_Value))
							versionIndexer = int.Parse(_Value);
					}
				}
				catch { }

				// Check if the SdkMessageProcessingStep dependency exists
				_XmlNode_Temp = XmlHelper.FindNodeByNameAndAttribute("displayName", "{" + _SDKMessageStep.SdkMessageProcessingStepId.ToString().ToLower() + "}", "MissingDependency", _XmlNode_MissingDependencies.ChildNodes, true);
				// When the step already has a MissingDependency, the entry is updated in place
				// rather than duplicated. This refreshes its solution version and the plugin type
				// key on the Required sibling in the same Resource.
				if (_XmlNode_Temp != null)
				{
					_Key = "{" + _SDKMessageStep.SdkMessageProcessingStepId.ToString().ToLower() + "}";
					_XmlNode_Temp.Attributes["displayName"].Value = _Key;
					if (_XmlNode_Temp.Attributes["solution"] != null)
						_XmlNode_Temp.Attributes["solution"].Value = this.pluginAssemblySolutionReference + " " + _Solution.Version + " ";
					_XmlNode_Temp = XmlHelper.FindNode("Required", _XmlNode_Temp.ParentNode.ChildNodes);
					// The ?? binds to the whole concatenation, which is never null, so a null
					// token only yields an empty tail. The key looks like
					// "Ns.Class.ALVORIA.1.0.0.0.token".
					_Key = assemblyWithNamespaceAndClass + "." + this._PluginAssemblyNameReference + "." + GetPluginAssemblyReference().PluginAssembly.Version + "." + GetPluginAssemblyReference().PluginAssembly.PublicKeyToken ?? string.Empty;
					_XmlNode_Temp.Attributes["displayName"].Value = _Key;
					_XmlNode_Temp.Attributes["solution"].Value = this.pluginAssemblySolutionReference + " " + _Solution.Version + " ";
				}
				else
				{
					_XmlNode_Resource = _XmlDocument.CreateElement("Resource");
					_XmlNode_Required = _XmlDocument.CreateElement("Required");
					_XmlAttribute = _XmlDocument.CreateAttribute("type");
					_Key = assemblyWithNamespaceAndClass + "." + this._PluginAssemblyNameReference + "." + GetPluginAssemblyReference().PluginAssembly.Version + "." + GetPluginAssemblyReference().PluginAssembly.PublicKeyToken ?? string.Empty;
					// The plugin type reuses the type number already recorded for its key.
					// Otherwise it takes the next free number and records it, so the step entry
					// that follows gets a different one.
					if (_Version.ContainsKey(_Key))
						_XmlAttribute.Value = _Version[_Key];
					else
					{
						++versionIndexer;
						_XmlAttribute.Value = versionIndexer.ToString();
						_Version.Add(_Key, _XmlAttribute.Value);
					}
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlAttribute = _XmlDocument.CreateAttribute("schemaName");
					_XmlAttribute.Value = "PluginType";
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlAttribute = _XmlDocument.CreateAttribute("displayName");
					_XmlAttribute.Value = _Key;
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlAttribute = _XmlDocument.CreateAttribute("solution");
					_XmlAttribute.Value = this.pluginAssemblySolutionReference + " " + _Solution.Version + " ";
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlNode_Resource.AppendChild(_XmlNode_Required);

					// Each new Resource pairs a Required PluginType with a MissingDependency for
					// the step. Remove deletes this pairing as one unit.
					_XmlNode_Required = _XmlDocument.CreateElement("MissingDependency");
					_XmlAttribute = _XmlDocument.CreateAttribute("type");
					_Key = "{" + _SDKMessageStep.SdkMessageProcessingStepId.ToString().ToLower() + "}";
					if (_Version.ContainsKey(_Key))
						_XmlAttribute.Value = _Version[_Key];
					else
					{
						versionIndexer++;
						_XmlAttribute.Value = versionIndexer.ToString();
						_Version.Add(_Key, _XmlAttribute.Value);
					}
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlAttribute = _XmlDocument.CreateAttribute("schemaName");
					_XmlAttribute.Value = "SdkMessageProcessingStepImage";
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlAttribute = _XmlDocument.CreateAttribute("displayName");
					_XmlAttribute.Value = _Key;
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlNode_Resource.AppendChild(_XmlNode_Required);
					_XmlNode_MissingDependencies.AppendChild(_XmlNode_Resource);
				}

				// Check if the Plugin Assembly dependency exists
				_XmlNode_Temp = XmlHelper.FindNodeByNameAndAttribute("displayName", this._PluginAssemblyNameReference + "." + GetPluginAssemblyReference().PluginAssembly.Version + "." + GetPluginAssemblyReference().PluginAssembly.PublicKeyToken, "MissingDependency", _XmlNode_MissingDependencies.ChildNodes, true);
				if (_XmlNode_Temp != null)
				{
					_Key = _PluginAssemblyNameReference + "." + GetPluginAssemblyReference().PluginAssembly.Version + "." + GetPluginAssemblyReference().PluginAssembly.PublicKeyToken ?? string.Empty;
					_XmlNode_Temp.Attributes["displayName"].Value = _Key;
					_XmlNode_Temp = XmlHelper.FindNode("Required", _XmlNode_Temp.ParentNode.ChildNodes);
					_Key = _PluginAssemblyNameReference + "." + GetPluginAssemblyReference().PluginAssembly.Version + "." + GetPluginAssemblyReference().PluginAssembly.PublicKeyToken ?? string.Empty;
					_XmlNode_Temp.Attributes["displayName"].Value = _Key;
					_XmlNode_Temp.Attributes["solution"].Value = this.pluginAssemblySolutionReference + " " + _Solution.Version + " ";
				}
				else
				{
					_XmlNode_Resource = _XmlDocument.CreateElement("Resource");
					_XmlNode_Required = _XmlDocument.CreateElement("Required");

					// Get type id
					_XmlAttribute = _XmlDocument.CreateAttribute("type");
					// A reused key takes its recorded number. A new key advances the counter past
					// any number assigned earlier in this call.
					_Key = this._PluginAssemblyNameReference + "." + GetPluginAssemblyReference().PluginAssembly.Version + "." + GetPluginAssemblyReference().PluginAssembly.PublicKeyToken ?? string.Empty;
					if (_Version.ContainsKey(_Key))
						_XmlAttribute.Value = _Version[_Key];
					else
					{
						++versionIndexer;
						_XmlAttribute.Value = versionIndexer.ToString();
						_Version.Add(_Key, _XmlAttribute.Value);
					}
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlAttribute = _XmlDocument.CreateAttribute("schemaName");
					_XmlAttribute.Value = "PluginAssembly";
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlAttribute = _XmlDocument.CreateAttribute("displayName");
					_XmlAttribute.Value = _Key;
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlAttribute = _XmlDocument.CreateAttribute("solution");
					_XmlAttribute.Value = this.pluginAssemblySolutionReference + " " + _Solution.Version + " ";
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlNode_Required.Attributes.Append(_XmlAttribute);

					_XmlNode_Resource.AppendChild(_XmlNode_Required);

					_XmlNode_Required = _XmlDocument.CreateElement("MissingDependency");
					_XmlAttribute = _XmlDocument.CreateAttribute("type");
					// The MissingDependency takes the counter's current value rather than a lookup
					// by key.
					_XmlAttribute.Value = versionIndexer.ToString();
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlAttribute = _XmlDocument.CreateAttribute("schemaName");
					_XmlAttribute.Value = "PluginAssembly";
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlAttribute = _XmlDocument.CreateAttribute("displayName");
					_XmlAttribute.Value = this._PluginAssemblyNameReference + "." + GetPluginAssemblyReference().PluginAssembly.Version + "." + GetPluginAssemblyReference().PluginAssembly.PublicKeyToken ?? string.Empty;
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlNode_Required.Attributes.Append(_XmlAttribute);
					_XmlNode_Resource.AppendChild(_XmlNode_Required);

					_XmlNode_MissingDependencies.AppendChild(_XmlNode_Resource);
				}
			}

			return (_SDKMessageStep);
		}

		/// <summary>
		/// First narrows to steps for the entity, using an exact case-sensitive comparison. It then
		/// resolves the message name to an id with a server call, and returns the first step whose
		/// raw plugin name matches without regard to case and whose message id equals that id.
		/// Returns null when nothing matches.
		/// </summary>
		internal SDKMessageStep FindSdkMessageStep(string primaryEntity, string assemblyWithNamespaceAndClass, string sdkMessageName)
		{
			Guid _Guid;

			List<SDKMessageStep> _SDKMessageSteps = FindSdkMessageSteps(primaryEntity);

			Guid guid = PluginRegistration.RetrieveSdkMessageId(sdkMessageName, GetMsCrmCustomizationsXML().GetParent().connection);
			_Guid = guid;

			foreach (SDKMessageStep _SDKMessageStep_ in _SDKMessageSteps)
				if ((_SDKMessageStep_.RawPluginName.ToLower() == assemblyWithNamespaceAndClass.ToLower()) && (_SDKMessageStep_.SdkMessageId == _Guid))
					return (_SDKMessageStep_);

			return (null);
		}

		/// <summary>
		/// Uses the same entity filter, message id lookup and matching rule as FindSdkMessageStep,
		/// and returns the first match or null.
		/// </summary>
		internal SDKMessageStep FindSdkMessageOverrideStep(string primaryEntity, string assemblyWithNamespaceAndClass, string sdkMessageName)
		{
			Guid _Guid;

			List<SDKMessageStep> _SDKMessageSteps = FindSdkMessageSteps(primaryEntity);

			Guid guid = PluginRegistration.RetrieveSdkMessageId(sdkMessageName, GetMsCrmCustomizationsXML().GetParent().connection);
			_Guid = guid;

			foreach (SDKMessageStep _SDKMessageStep_ in _SDKMessageSteps)
				if ((_SDKMessageStep_.RawPluginName.ToLower() == assemblyWithNamespaceAndClass.ToLower()) && (_SDKMessageStep_.SdkMessageId == _Guid))
					return (_SDKMessageStep_);

			return (null);
		}

		/// <summary>
		/// Returns a new list, so changes a caller makes to it do not affect the held steps. No
		/// match gives an empty list, not null.
		/// </summary>
		internal List<SDKMessageStep> FindSdkMessageSteps(string primaryEntity)
		{
			List<SDKMessageStep> _SDKMessageSteps = new List<SDKMessageStep>();

			foreach (SDKMessageStep _SDKMessageStep_ in this._SDKMessageSteps)
				if (_SDKMessageStep_.PrimaryEntity == primaryEntity)
					_SDKMessageSteps.Add(_SDKMessageStep_);

			return (_SDKMessageSteps);
		}

		internal MsCrmCustomizationsXML GetMsCrmCustomizationsXML() { return (_MsCrmCustomizationsXML); }

		internal XmlNode GetXmlNode() { return (_XmlNode); }

		/// <summary>
		/// The step node must be a child of the SdkMessageSteps element, which must exist. The
		/// wrapper is removed from the list right after its node, so lookups no longer find it.
		/// </summary>
		internal void Remove(SDKMessageStep sDKMessageStep)
		{
			#region Clear SdkMessageSteps

			this._XmlNode.RemoveChild(sDKMessageStep.GetNode());
			_SDKMessageSteps.Remove(sDKMessageStep);

			#endregion

			#region Clear Dependencies

			XmlDocument _XmlDocument = GetMsCrmCustomizationsXML().GetParent().Solution.GetXmlDocument();
			// This local hides the field of the same name for the rest of the method. From here it
			// points to nodes in the solution document.
			XmlNode _XmlNode;

			_XmlNode = XmlHelper.FindNode("MissingDependencies", _XmlDocument.ChildNodes);

			if (_XmlNode != null)
			{
				// The step's MissingDependency is found by its braced, lower-case id. Its parent
				// Resource is removed, which also drops the Required plugin type paired with it.
				XmlNode _XmlNode_MissingDependency = XmlHelper.FindNodeByNameAndAttribute("displayName", "{" + sDKMessageStep.SdkMessageProcessingStepId.ToString().ToLower() + "}", "MissingDependency", _XmlNode.ChildNodes, true);

				if (_XmlNode_MissingDependency != null)
					_XmlNode.RemoveChild(_XmlNode_MissingDependency.ParentNode);
			}

			#endregion

			#region Clear RootComponents

			_XmlNode = XmlHelper.FindNode("RootComponents", _XmlDocument.ChildNodes);

			if (_XmlNode != null)
			{
				// The RootComponent is matched on the braced, lower-case id that GetSdkMessageStep
				// writes, and only that element is removed.
				XmlNode _XmlNode_MissingDependency = XmlHelper.FindNodeByNameAndAttribute("sdkmessageprocessingstepid", "{" + sDKMessageStep.SdkMessageProcessingStepId.ToString().ToLower() + "}", "RootComponent", _XmlNode.ChildNodes, true);

				if (_XmlNode_MissingDependency != null)
					_XmlNode.RemoveChild(_XmlNode_MissingDependency);
			}

			#endregion
		}
	}
}
