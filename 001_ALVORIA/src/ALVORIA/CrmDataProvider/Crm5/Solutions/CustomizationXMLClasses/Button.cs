/*
 * Wraps a ribbon "button" XML element and keeps it in step with entries elsewhere in the same
 * ribbon diff: localized labels keyed Id + "_button" and Id + "_btnTooltip", and a command
 * definition keyed Id + "_btnCommandLabel". Create builds the element with default attributes and
 * a sequence after its siblings, appends it, then creates its command and registers the default
 * icons with the solution. The setters find or create the label or command by its derived id and
 * point the button's attributes at it with a "$LocLabels:" reference. Delete and DeleteNoCascade
 * remove the command and labels before detaching the element, and they reset the cached command.
 */
using System.Xml;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.MetaData;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses {
	public partial class Button : Control {
		internal Button(Controls inParent, XmlNode inNode) : base(inParent, inNode) { }

		/// <summary>
		/// Finds or creates the label entry, then writes "$LocLabels:&lt;label id&gt;" into
		/// LabelId. ToolTipTitle gets the same reference only while it is empty, so a title set
		/// earlier by SetToolTipTitle is kept. Both attributes must already exist on the element,
		/// as Create ensures, because the code assigns through the attribute indexer.
		/// </summary>
		public LocalizedLabel SetLabel(int languageCode, string label) {
			LocalizedLabel result = parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels.FindLabel(Id + "_button");
			if (result == null) {
				result = parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels.CreateLabel(Id + "_button", languageCode, label);
			} else {
				result.SetTitle(languageCode, label);
			}
			root.Attributes["LabelId"].Value = "$LocLabels:" + result.Id;
			if (string.IsNullOrEmpty(root.Attributes["ToolTipTitle"].Value)) {
				root.Attributes["ToolTipTitle"].Value = "$LocLabels:" + result.Id;
			}
			return result;
		}

		/// <summary>
		/// Builds a new language-code-to-text map from the "_button" label on each read, so edits
		/// to the returned dictionary change nothing. If there is no label, the map is empty.
		/// </summary>
		public System.Collections.Generic.Dictionary<int, string> Labels {
			get {
				var dictionary = new System.Collections.Generic.Dictionary<int, string>();
				var localizedLabel = parent.GetParentCAG()
					.GetRibbonDiffXml().LocalizedLabels.FindLabel(Id + "_button");
				if (localizedLabel != null) {
					foreach (var value in localizedLabel.TitlesCollection) {
						if (!dictionary.ContainsKey(value.Key)) {
							dictionary.Add(value.Key, value.Value);
						}
					}
				}
				return dictionary;
			}
		}

		/// <summary>
		/// Writes the same text into every available language that already has a title, then into
		/// the current language last, and returns that call's label. Example: available languages
		/// 1033 and 1031, a title only for 1031, current language 1033: 1031 is updated in the loop
		/// and 1033 by the final call. Language must parse as an integer.
		/// </summary>
		public LocalizedLabel SetLabel(string label) {
			int languageCode = 0;
			int currentLanguage = int.Parse(parent.GetParentCAG().GetRibbonDiffXml()
				.parent().Parent.CustomizationXML.GetParent().Language);
			foreach (int language in parent.GetParentCAG().GetRibbonDiffXml()
				.parent().Parent.CustomizationXML.GetParent().connection.AvailableLanguages) {
				languageCode = language;
				if (!Labels.ContainsKey(languageCode)) {
					continue;
				}
				if (currentLanguage != languageCode) {
					SetLabel(languageCode, label);
				}
			}
			return SetLabel(currentLanguage, label);
		}

		/// <summary>
		/// Besides setting the attribute, adds the given image name to the connection's solution
		/// through AddChildToSolution.
		/// </summary>
		public void SetImage16x16(string imageLocation) {
			root.Attributes["Image16by16"].Value = imageLocation;
			MsCrmLiveSolution.AddChildToSolution(GetParentSection().GetParentCAG().GetRibbonDiffXml()
				.parent().Parent.CustomizationXML.GetParent().Solution, imageLocation);
		}

		public void SetImage32x32(string imageLocation) {
			root.Attributes["Image32by32"].Value = imageLocation;
			MsCrmLiveSolution.AddChildToSolution(GetParentSection().GetParentCAG().GetRibbonDiffXml()
				.parent().Parent.CustomizationXML.GetParent().Solution, imageLocation);
		}

		/// <summary>
		/// Uses the connection's current language, parsed as an integer.
		/// </summary>
		public LocalizedLabel SetToolTipTitle(string label) {
			int currentLanguage = int.Parse(parent.GetParentCAG().GetRibbonDiffXml().
				parent().Parent.CustomizationXML.GetParent().Language);
			return SetToolTipTitle(currentLanguage, label);
		}

		/// <summary>
		/// Shares the Id + "_button" label with SetLabel, so a title given here also replaces the
		/// text that LabelId refers to for that language.
		/// </summary>
		public LocalizedLabel SetToolTipTitle(int languageCode, string label) {
			LocalizedLabel localizedLabel = parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels.FindLabel(Id + "_button");
			if (localizedLabel == null) {
				localizedLabel = parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels.CreateLabel(Id + "_button", languageCode, label);
			} else {
				localizedLabel.SetTitle(languageCode, label);
			}
			root.Attributes["ToolTipTitle"].Value = "$LocLabels:" + localizedLabel.Id;
			return localizedLabel;
		}

		public LocalizedLabel SetToolTipDescription(string label) {
			int currentLanguage = int.Parse(parent.GetParentCAG().GetRibbonDiffXml().
				parent().Parent.CustomizationXML.GetParent().Language);
			return SetToolTipDescription(currentLanguage, label);
		}

		/// <summary>
		/// Uses its own Id + "_btnTooltip" label, separate from the button label, and always
		/// overwrites TooltipDescription.
		/// </summary>
		public LocalizedLabel SetToolTipDescription(int languageCode, string label) {
			LocalizedLabel localizedLabel = parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels.FindLabel(Id + "_btnTooltip");
			if (localizedLabel == null) {
				localizedLabel = parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels.CreateLabel(Id + "_btnTooltip", languageCode, label);
			} else {
				localizedLabel.SetTitle(languageCode, label);
			}
			root.Attributes["TooltipDescription"].Value = "$LocLabels:" + localizedLabel.Id;
			return localizedLabel;
		}

		/// <summary>
		/// Default overload with no enable or display restrictions on the new command.
		/// </summary>
		internal static Button Create(string id, Controls parent) {
			return Create(id, parent, RuleDefinitions.eEnableRoles.NoRestrictions, RuleDefinitions.eDisplayRoles.NoRestrictions);
		}

		internal static Button Create(string id, Controls parent, RuleDefinitions.eEnableRoles enableRole, RuleDefinitions.eDisplayRoles displayRole) {
			XmlAttribute attr;
			XmlNode controlNode = parent.GetControlsNode()
				.OwnerDocument.CreateElement("button");
			attr = parent.GetControlsNode().OwnerDocument.CreateAttribute("Id");
			attr.Value = id;
			controlNode.Attributes.Append(attr);
			attr = parent.GetControlsNode().OwnerDocument.CreateAttribute("displaylabel");
			attr.Value = id + "_btnCommandLabel";
			controlNode.Attributes.Append(attr);

			attr = parent.GetControlsNode().OwnerDocument.CreateAttribute("sequence");
			// The new button goes 10 past the highest existing sequence. Example: siblings at 10,
			// 30 and 20 give 40, and an empty control list gives 10. Every sibling must have a
			// numeric sequence attribute, or the parse fails.
			int largestButtonPosition = 0;
			foreach (Control control in parent.ControlsList) {
				var ctrl = control;
				if (int.Parse(ctrl.GetControlNode().Attributes["sequence"].Value) > largestButtonPosition) {
					var currentPosition = int.Parse(ctrl.GetControlNode().Attributes["sequence"].Value);
					largestButtonPosition = currentPosition;
				}
			}
			attr.Value = (largestButtonPosition + 10).ToString();
			controlNode.Attributes.Append(attr);

			// These three start empty but must exist, because the label setters assign through the
			// indexer. SetLabel fills ToolTipTitle only because it is still empty here.
			attr = parent.GetControlsNode().OwnerDocument.CreateAttribute("LabelId");
			attr.Value = string.Empty;
			controlNode.Attributes.Append(attr);
			attr = parent.GetControlsNode().OwnerDocument.CreateAttribute("ToolTipTitle");
			attr.Value = string.Empty;
			controlNode.Attributes.Append(attr);
			attr = parent.GetControlsNode().OwnerDocument.CreateAttribute("TooltipDescription");
			attr.Value = string.Empty;
			controlNode.Attributes.Append(attr);

			attr = parent.GetControlsNode().OwnerDocument.CreateAttribute("alt");
			attr.Value = "Alternate Text";
			controlNode.Attributes.Append(attr);

			attr = parent.GetControlsNode().OwnerDocument.CreateAttribute("Image16by16");
			// The default icon name is passed to OnRequestImageWrapper, and whatever it returns
			// becomes the attribute value.
			var resource16by16 = "alvoria_icon16x16";
			resource16by16 = parent.GetParentCAG().GetRibbonDiffXml().parent().Parent.CustomizationXML
				.OnRequestImageWrapper(id, resource16by16, MsCrmCustomizationsXML.eImgSize.alvoria_icon16x16);
			attr.Value = resource16by16;
			controlNode.Attributes.Append(attr);


			attr = parent.GetControlsNode().OwnerDocument.CreateAttribute("Image32by32");
			var resource32by32 = "alvoria_icon32x32";
			resource32by32 = parent.GetParentCAG().GetRibbonDiffXml().parent().Parent.CustomizationXML
				.OnRequestImageWrapper(id, resource32by32, MsCrmCustomizationsXML.eImgSize.alvoria_icon32x32);
			attr.Value = resource32by32;
			controlNode.Attributes.Append(attr);


			attr = parent.GetControlsNode().OwnerDocument.CreateAttribute("Image32by32Name");
			var image32By32Name = "image32x32";
			attr.Value = image32By32Name;
			controlNode.Attributes.Append(attr);

			// The element is appended and the parent is marked dirty before the wrapper and its
			// command are created.
			parent.GetControlsNode().AppendChild(controlNode);
			parent.MarkAsDirty();

			var btn = new Button(parent, controlNode);
			btn.CreateCommand(enableRole, displayRole);

			// Registers the default icon names with the solution even when OnRequestImageWrapper
			// returned other values.
			MsCrmLiveSolution.AddChildToSolution(btn.GetParentSection().GetParentCAG().GetRibbonDiffXml().parent().Parent.CustomizationXML.GetParent().Solution,
				"alvoria_icon32x32");
			MsCrmLiveSolution.AddChildToSolution(btn.GetParentSection().GetParentCAG().GetRibbonDiffXml().parent().Parent.CustomizationXML.GetParent().Solution,
				"alvoria_icon16x16");

			return btn;
		}

		///<summary>
		///Gets the command associated with the button
		///</summary>
		public CommandDefinition Command {
			// Returns the cached command when it is set. Otherwise it looks up Id +
			// "_btnCommandLabel" on each read without storing the result.
			get {
				if (itemCommand != null) {
					return itemCommand;
				}
				return parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions.FindCommandDefinition(Id + "_btnCommandLabel");
			}
		}

		/// <summary>
		/// Assigns the command to this button
		/// </summary>
		internal void CreateCommand(RuleDefinitions.eEnableRoles enableRoles, RuleDefinitions.eDisplayRoles displayRoles) {
			// Deletes any existing definition with the same id first, so recreating the command
			// replaces it instead of adding a second one with that id.
			itemCommand = parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions
				.FindCommandDefinition(Id + "_btnCommandLabel");
			if (itemCommand != null) {
				itemCommand.Delete();
			}
			itemCommand = parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions
				.CreateCommandDefinition(Id + "_btnCommandLabel", enableRoles, displayRoles);
		}

		///<summary>
		/// Sets the action command to this button
		///</summary>
		public void SetAction(string jsLibraryResource, string javaScriptFunction,
			System.Collections.Generic.List<CommandDefinition.eJavaScriptCommands> inCommandParamaters) {
			// Tries the cached command first, then the lookup by id, and creates a new
			// unrestricted command only if both fail, so existing enable and display rules are
			// kept.
			if (itemCommand == null) {
				itemCommand = parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions
					.FindCommandDefinition(Id + "_btnCommandLabel");
			}
			if (itemCommand == null) {
				CreateCommand(RuleDefinitions.eEnableRoles.NoRestrictions, RuleDefinitions.eDisplayRoles.NoRestrictions);
			}
			itemCommand.SetAction(jsLibraryResource, javaScriptFunction, inCommandParamaters);
		}

		///<summary>
		/// Sets the action command to this button
		///</summary>
		public void SetAction(string jsLibraryResource, string javaScriptFunction) {
			// Passing null adds no parameter elements to the JavaScriptFunction action.
			SetAction(jsLibraryResource, javaScriptFunction, null);
		}

		/// <summary>
		/// Finds or creates the command in the same order as SetAction, then writes a
		/// CallWebResource action.
		/// </summary>
		public void SetUrl(string url, bool passParams) {
			if (itemCommand == null) {
				itemCommand = parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions
					.FindCommandDefinition(Id + "_btnCommandLabel");
			}
			if (itemCommand == null) {
				CreateCommand(RuleDefinitions.eEnableRoles.NoRestrictions, RuleDefinitions.eDisplayRoles.NoRestrictions);
			}
			itemCommand.SetAction(url, passParams);
		}
		
		/// <summary>
		/// Removes the command, then the "_button" and "_btnTooltip" labels, then detaches the
		/// button through RemoveControl. Returns true whatever was found.
		/// </summary>
		public bool Delete() {
			if (itemCommand == null) {
				itemCommand = parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions
					.FindCommandDefinition(Id + "_btnCommandLabel");
			}
			if (itemCommand != null) {
				itemCommand.Delete();
				// Clearing the cache stops Command and the setters from using the deleted
				// definition.
				itemCommand = null;
			}

			//Delete label
			LocalizedLabel label = parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels
				.FindLabel(Id + "_button");
			if (label != null) {
				label.RemoveLocalizedLabel();
			}
			label = parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels
				.FindLabel(Id + "_button");
			if (label != null) {
				label.RemoveLocalizedLabel();
			}
			label = parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels
				.FindLabel(Id + "_btnTooltip");
			if (label != null) {
				label.RemoveLocalizedLabel();
			}

			//Remove from parent
			parent.RemoveControl(this);
			return true;
		}

		/// <summary>
		/// Same cleanup as Delete, but the button is detached with RemoveControlNoCheck instead of
		/// RemoveControl.
		/// </summary>
		public bool DeleteNoCascade() {
			if (itemCommand == null) {
				itemCommand = parent.GetParentCAG().GetRibbonDiffXml().CommandDefinitions
					.FindCommandDefinition(Id + "_btnCommandLabel");
			}
			if (itemCommand != null) {
				itemCommand.Delete();
				itemCommand = null;
			}
			//Delete label
			LocalizedLabel label = parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels
				.FindLabel(Id + "_button");
			if (label != null) {
				label.RemoveLocalizedLabel();
			}
			label = parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels
				.FindLabel(Id + "_button");
			if (label != null) {
				label.RemoveLocalizedLabel();
			}
			label = parent.GetParentCAG().GetRibbonDiffXml().LocalizedLabels
				.FindLabel(Id + "_btnTooltip");
			if (label != null) {
				label.RemoveLocalizedLabel();
			}

			//Remove from parent
			parent.RemoveControlNoCheck(this);
			return true;
		}
	}
}
