/*
 * Wraps one CommandDefinition XML element of a ribbon diff. Its EnableRules, DisplayRules and
 * Actions children are located once, when the wrapper is built, and edited in place afterwards.
 * Create builds a new element with rule references for the chosen enable and display roles plus an
 * empty Actions node, and appends it to the parent's CommandDefinitions node. The SetAction
 * overloads write either a CallWebResource or a JavaScriptFunction action; the JavaScript form
 * also records the library and a per-entity form-script entry in the customization document's
 * RibbonDiffXml. New nodes are created from the parent node's owner document, and Delete hands
 * removal back to the parent collection.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ALVORIA.CrmDataProvider.Helper;
using Microsoft.Xrm.Sdk.Metadata;
using ALVORIA.CrmDataProvider.MetaData;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses {
	public class CommandDefinition {
		protected XmlNode root;
		/// <summary>
		/// These child nodes are found by name in the constructor and never refreshed, so nodes
		/// replaced in the XML later are not seen here.
		/// </summary>
		protected XmlNode enableRules;
		protected XmlNode displayRules;
		protected XmlNode actions;
		protected CommandDefinitions parent;

		#region eJavaScriptCommands enum
		///<summary>
		/// Available javascript commands
		///</summary>
		public enum eJavaScriptCommands {
			SelectedControlSelectedItemIds,
			PrimaryEntityTypeCode,
			SelectedEntityTypeCode,
			SelectedEntityTypeName,
			CommandProperties,
			StringParameter,
			BoolParameter,
			PrimaryEntityTypeName,
			SelectedControlSelectedItemCount,
			PrimaryItemIds
		}
		#endregion

		internal CommandDefinition(CommandDefinitions parent, XmlNode root) {
			this.root = root;
			this.parent = parent;
			enableRules = XmlHelper.FindNode("EnableRules", root.ChildNodes);
			displayRules = XmlHelper.FindNode("DisplayRules", root.ChildNodes);
			actions = XmlHelper.FindNode("Actions", root.ChildNodes);
		}

		internal XmlNode GetXMLNode() {
			return root;
		}

		public string Id {
			get {
				// Throws if the element has no Id attribute, because .Value is read from a null
				// attribute.
				return root.Attributes["Id"].Value;
			}
		}

		/// <summary>
		/// Reuses the first CallWebResource under Actions or adds one, then creates or overwrites
		/// WebResource and PassParams. PassParams is written in lowercase, so true becomes "true".
		/// Needs actions to be non-null.
		/// </summary>
		internal void SetAction(string url, bool passParams) {
			XmlNode actionCallUrl = XmlHelper.FindNode("CallWebResource", actions.ChildNodes);
			if (actionCallUrl == null) {
				actionCallUrl = parent.GetCommandDefinitionsNode().OwnerDocument.CreateElement("CallWebResource");
				actions.AppendChild(actionCallUrl);
			}
			if (actionCallUrl.Attributes["WebResource"] == null) {
				var actionCallUrlLocation = parent.GetCommandDefinitionsNode().OwnerDocument.CreateAttribute("WebResource");
				actionCallUrlLocation.Value = url;
				actionCallUrl.Attributes.Append(actionCallUrlLocation);
			} else {
				actionCallUrl.Attributes["WebResource"].Value = url;
			}
			if (actionCallUrl.Attributes["PassParams"] == null) {
				var actionCallUrlLocation = parent.GetCommandDefinitionsNode().OwnerDocument.CreateAttribute("PassParams");
				actionCallUrlLocation.Value = passParams.ToString().ToLower();
				actionCallUrl.Attributes.Append(actionCallUrlLocation);
			} else {
				actionCallUrl.Attributes["PassParams"].Value = passParams.ToString().ToLower();
			}
		}

		///<summary>
		/// Returns assigned variable
		///</summary>
		public string JavaScriptFunction {
			// Returns null when Actions, the JavaScriptFunction node or its FunctionName attribute
			// is missing.
			get {
				if (actions != null) {
					XmlNode functionCall = XmlHelper.FindNode("JavaScriptFunction", actions.ChildNodes);
					if (functionCall != null) {
						if (functionCall.Attributes["FunctionName"] != null) {
							return functionCall.Attributes["FunctionName"].Value;
						}
					}
				}
				return null;
			}
		}

		///<summary>
		/// Returns assigned variable
		///</summary>
		public string Library {
			// Strips the "$webresource:" prefix that SetAction adds, so "$webresource:new_lib.js"
			// gives "new_lib.js". Replace is case-sensitive, so a prefix in other casing is
			// returned unchanged.
			get {
				if (actions != null) {
					XmlNode functionCall = XmlHelper.FindNode("JavaScriptFunction", actions.ChildNodes);
					if (functionCall != null) {
						if (functionCall.Attributes["Library"] != null) {
							return functionCall.Attributes["Library"].Value.Replace("$webresource:", string.Empty);
						}
					}
				}
				return null;
			}
		}

		///<summary>
		///Add a function to call on button click.
		///</summary>
		/// <param name="library">ex) $webresource:my_js_source_file_location</param>
		internal void SetAction(string library, string javaScriptFunction, List<eJavaScriptCommands> javaScriptFunctionParameters) {
			// Converts the list into a dictionary with null values. A repeated command makes
			// Dictionary.Add throw. A null list stays null, so no parameter elements are written.
			Dictionary<eJavaScriptCommands, string> dictionary = null;
			if (javaScriptFunctionParameters != null) {
				dictionary = new Dictionary<eJavaScriptCommands, string>();
				foreach (var parameter in javaScriptFunctionParameters) {
					dictionary.Add(parameter, null);
				}
			}
			this.SetAction(library, javaScriptFunction, dictionary);
		}

		internal void SetAction(string library, string javaScriptFunction,
			Dictionary<eJavaScriptCommands, string> javaScriptFunctionParameters) {
			XmlAttribute attribute;
			// The existing action is looked up before the prefix is normalized. The prefix check
			// is case-insensitive, so "$WebResource:x" is kept as is.
			var actionCallFunction = XmlHelper.FindNode("JavaScriptFunction", actions.ChildNodes);
			if (!library.ToLower()
				.StartsWith("$webresource:")) {
				library = "$webresource:" + library;
			}

			var entityName = GetFormXML().GetParentRibbonDiffXml().ParentEntityName;

			//Register source data if customization xml is present
			var libraryClean = library;
			// 13 is the length of "$webresource:", so libraryClean is the bare name, such as
			// "new_lib.js".
			if (libraryClean.ToLower().StartsWith("$webresource:")) {
				libraryClean = libraryClean.Substring(13);
			}

			var msCrmSolution = GetFormXML().GetParentRibbonDiffXml().parent().Parent.CustomizationXML.GetParent().Customization;
			// Registration runs only when the customization document exists and has a top-level
			// RibbonDiffXml. Otherwise only the action node is written.
			if (msCrmSolution != null) {
				var ribbonDiffXml = XmlHelper.FindNode("RibbonDiffXml", msCrmSolution.Document.ChildNodes);
				if (ribbonDiffXml != null) {
					// Collects every ImageKey and WebResource node below RibbonDiffXml, maps each
					// WebResource value to its Id, and tracks the largest numeric Id. Known
					// resources can then reuse their Id, and new entries get unused ones.
					var ribbonContextGroups = XmlHelper.FindNodes("ImageKey", ribbonDiffXml.ChildNodes, true);
					ribbonContextGroups.AddRange(XmlHelper.FindNodes("WebResource", ribbonDiffXml.ChildNodes, true));
					var imageKeys = new Dictionary<string, string>();
					var largest = -1;
					// The outer catch ends the scan at the first node whose Id is missing or not
					// numeric, keeping what was gathered so far. The inner catch leaves the name
					// empty for nodes without WebResource; such nodes are left out of the map but
					// still count toward the largest Id.
					try {
						foreach (var imageKeyXML in ribbonContextGroups) {
							var name = string.Empty;
							try {
								name = imageKeyXML.Attributes["WebResource"].Value;
							} catch { }
							if (!string.IsNullOrEmpty(name) && !imageKeys.ContainsKey(name)) {
								imageKeys.Add(name, imageKeyXML.Attributes["Id"].Value);
							}
							var id = imageKeyXML.Attributes["Id"].Value;
							if (largest < int.Parse(id)) {
								largest = int.Parse(id);
							}
						}
					} catch {
					}

					// A WebResource node whose Prefix equals the entity name means the entity
					// already has an entry. Its sibling ImageKey, which must carry WebResource and
					// BaseUrl attributes, is pointed at the library with a BaseUrl of the
					// connection's product followed by "://#HOST#:#PORT#/".
					var entityNode = XmlHelper.FindNodeByNameAndAttribute("Prefix", entityName, "WebResource", ribbonDiffXml.ChildNodes, true);
					if (entityNode != null) {
						var templateAlias = XmlHelper.FindNode("ImageKey", entityNode.ParentNode.ChildNodes);
						var webResource = libraryClean;
						templateAlias.Attributes["WebResource"].Value = webResource;
						templateAlias.Attributes["BaseUrl"].Value = GetFormXML().GetParentRibbonDiffXml().parent().Parent.CustomizationXML.GetParent().connection.Product.ToString() +
																	"://#HOST#:#PORT#/";
					} else {
						// Otherwise a new UtilityTemplateAlias holds an ImageKey for the library
						// and a WebResource for the entity's form scripts. Ids come from the map
						// or from largest + 1. Example: with largest at 4 and neither value known,
						// the library gets 5 and the form-script entry gets 6. If no nodes were
						// scanned, largest stays -1 and the first Id is 0.
						var utilityTemplateAlias = msCrmSolution.Document.CreateElement("UtilityTemplateAlias");
						var imageKey = msCrmSolution.Document.CreateElement("ImageKey");
						attribute = msCrmSolution.Document.CreateAttribute("Id");
						var value = libraryClean;
						if (imageKeys.ContainsKey(value)) {
							attribute.Value = imageKeys[value];
						} else {
							largest++;
							attribute.Value = largest.ToString();
							imageKeys.Add(value, attribute.Value);
						}
						imageKey.Attributes.Append(attribute);
						attribute = msCrmSolution.Document.CreateAttribute("BaseUrl");
						attribute.Value = "http://#HOST#:#PORT#/";
						imageKey.Attributes.Append(attribute);
						attribute = msCrmSolution.Document.CreateAttribute("WebResource");
						attribute.Value = value;
						imageKey.Attributes.Append(attribute);
						attribute = msCrmSolution.Document.CreateAttribute("BaseUrl");
						attribute.Value = GetFormXML().GetParentRibbonDiffXml().parent().Parent.CustomizationXML.GetParent().connection.Product.ToString() +
										  "://#HOST#:#PORT#/";
						imageKey.Attributes.Append(attribute);
						utilityTemplateAlias.AppendChild(imageKey);

						imageKey = msCrmSolution.Document.CreateElement("WebResource");
						attribute = msCrmSolution.Document.CreateAttribute("Id");
						// The value is "$Metadata:" plus the entity's MetadataId plus
						// ".FormCreationScripts". The entity name must be present in the
						// connection's metadata for the indexer to succeed.
						value = "$Metadata:" +
								MetaDataManager.Instance.GetMetaData(
									GetFormXML().GetParentRibbonDiffXml().parent().Parent.CustomizationXML.GetParent().connection, false, false, null)[entityName]
									.MetadataId.ToString() +
								".FormCreationScripts";
						if (imageKeys.ContainsKey(value)) {
							attribute.Value = imageKeys[value];
						} else {
							largest++;
							attribute.Value = largest.ToString();
							imageKeys.Add(value, attribute.Value);
						}
						imageKey.Attributes.Append(attribute);
						attribute = msCrmSolution.Document.CreateAttribute("BaseUrl");
						attribute.Value = "http://#HOST#:#PORT#/";
						imageKey.Attributes.Append(attribute);
						attribute = msCrmSolution.Document.CreateAttribute("WebResource");
						attribute.Value = value;
						imageKey.Attributes.Append(attribute);
						attribute = msCrmSolution.Document.CreateAttribute("Prefix");
						attribute.Value = entityName;
						imageKey.Attributes.Append(attribute);
						utilityTemplateAlias.AppendChild(imageKey);
						ribbonDiffXml.AppendChild(utilityTemplateAlias);
					}
				}
			}

			// Only one JavaScriptFunction action is kept; later calls update it instead of adding
			// another.
			if (actionCallFunction == null) {
				actionCallFunction = parent.GetCommandDefinitionsNode()
					.OwnerDocument.CreateElement("JavaScriptFunction");
				actions.AppendChild(actionCallFunction);
			}

			if (actionCallFunction != null && javaScriptFunctionParameters != null) {
				foreach (var nodeValue in javaScriptFunctionParameters) {
					var node = nodeValue.Key;

					// StringParameter and BoolParameter become elements of those names, with the
					// dictionary value in a value attribute. An element already present is left
					// untouched, so its value is not updated.
					if (node == eJavaScriptCommands.StringParameter ||
						node == eJavaScriptCommands.BoolParameter) {
						var parameter = XmlHelper.FindNode(node.ToString(), actionCallFunction.ChildNodes);
						if (parameter == null) {
							parameter = parent.GetCommandDefinitionsNode().OwnerDocument.CreateElement(node.ToString());
							var nodeHelp = parent.GetCommandDefinitionsNode().OwnerDocument.CreateAttribute("value");
							nodeHelp.Value = nodeValue.Value;
							parameter.Attributes.Append(nodeHelp);
							actionCallFunction.AppendChild(parameter);
						}
					} else {
						// Other commands become NoSpaceSeparator elements whose value is the
						// command name. They are looked up by that value, so each command appears
						// at most once.
						var parameter = XmlHelper.FindNodeByNameAndAttribute("value", node.ToString(), "NoSpaceSeparator",
							actionCallFunction.ChildNodes, true);
						if (parameter == null) {
							parameter = parent.GetCommandDefinitionsNode().OwnerDocument.CreateElement("NoSpaceSeparator");
							var nodeHelp = parent.GetCommandDefinitionsNode().OwnerDocument.CreateAttribute("value");
							nodeHelp.Value = node.ToString();
							parameter.Attributes.Append(nodeHelp);
							actionCallFunction.AppendChild(parameter);
						}
					}
				}
			}
			// FunctionName and Library are created or overwritten on every call, so the latest
			// call wins.
			if (actionCallFunction.Attributes["FunctionName"] == null) {
				attribute = parent.GetCommandDefinitionsNode().OwnerDocument.CreateAttribute("FunctionName");
				attribute.Value = javaScriptFunction;
				actionCallFunction.Attributes.Append(attribute);
			} else {
				actionCallFunction.Attributes["FunctionName"].Value = javaScriptFunction;
			}
			if (actionCallFunction.Attributes["Library"] == null) {
				attribute = parent.GetCommandDefinitionsNode().OwnerDocument.CreateAttribute("Library");
				attribute.Value = library;
				actionCallFunction.Attributes.Append(attribute);
			} else {
				actionCallFunction.Attributes["Library"].Value = library;
			}
		}

		#region UsedValues
		/// <summary>
		/// Returns the owning CommandDefinitions collection, through which the ribbon diff and the
		/// connection are reached.
		/// </summary>
		private CommandDefinitions GetFormXML() {
			return parent;
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Default overload with no enable or display restrictions.
		/// </summary>
		internal static CommandDefinition Create(string id, CommandDefinitions parent) {
			var res = Create(id, parent, RuleDefinitions.eEnableRoles.NoRestrictions,
				RuleDefinitions.eDisplayRoles.NoRestrictions);
			return res;
		}

		internal static CommandDefinition Create(string id, CommandDefinitions parent, RuleDefinitions.eEnableRoles enableRole, RuleDefinitions.eDisplayRoles displayRole) {
			var commandDefinition = parent.GetCommandDefinitionsNode().OwnerDocument.CreateElement("CommandDefinition");
			var attr = parent.GetCommandDefinitionsNode().OwnerDocument.CreateAttribute("Id");
			attr.Value = id;
			commandDefinition.Attributes.Append(attr);


			//EnableRules
			var enableRulesNode = parent.GetCommandDefinitionsNode().OwnerDocument.CreateElement("EnableRules");
			// Adds one EnableRuleRef for each rule id that the parent's RuleDefinitions returns
			// for the enable role.
			foreach (string enableRuleId in parent.GetParentRibbonDiffXml().RuleDefinitions.GetEnableRuleIds(enableRole)) {
				var enableRuleRef = parent.GetCommandDefinitionsNode().OwnerDocument.CreateElement("EnableRuleRef");
				attr = parent.GetCommandDefinitionsNode().OwnerDocument.CreateAttribute("Id");
				attr.Value = enableRuleId;
				enableRuleRef.Attributes.Append(attr);
				enableRulesNode.AppendChild(enableRuleRef);
			}
			commandDefinition.AppendChild(enableRulesNode);

			//DisplayRules
			var displayRulesNode = parent.GetCommandDefinitionsNode().OwnerDocument.CreateElement("DisplayRules");
			List<string> ruleList = null;
			// Ids containing "SubGrid" (a case-sensitive match) call GetDisplayRuleIds with false;
			// all other ids use its default overload.
			if (id.Contains("SubGrid")) {
				ruleList = parent.GetParentRibbonDiffXml()
					.RuleDefinitions.GetDisplayRuleIds(displayRole, false);
			} else {
				ruleList = parent.GetParentRibbonDiffXml()
					.RuleDefinitions.GetDisplayRuleIds(displayRole);
			}

			foreach (string displayRuleId in ruleList) {
				var displayRuleRef = parent.GetCommandDefinitionsNode().OwnerDocument.CreateElement("DisplayRuleRef");
				attr = parent.GetCommandDefinitionsNode().OwnerDocument.CreateAttribute("Id");
				attr.Value = displayRuleId;
				displayRuleRef.Attributes.Append(attr);
				displayRulesNode.AppendChild(displayRuleRef);
			}
			commandDefinition.AppendChild(displayRulesNode);

			//Actions
			var actions = parent.GetCommandDefinitionsNode().OwnerDocument.CreateElement("Actions");
			commandDefinition.AppendChild(actions);


			// Appended to the CommandDefinitions node and then wrapped. The constructor finds the
			// EnableRules, DisplayRules and Actions children added above.
			parent.GetCommandDefinitionsNode().AppendChild(commandDefinition);
			return new CommandDefinition(parent, commandDefinition);
		}

		/// <summary>
		/// Returns the parent's RemoveCommandDefinition result. The wrapper's own fields are not
		/// cleared.
		/// </summary>
		internal bool Delete() {
			return GetFormXML().RemoveCommandDefinition(this);
		}
		#endregion
	}
}
