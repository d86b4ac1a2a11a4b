/*
 * Wraps one section element of a form tab and edits its "rows" layout in place in the owning
 * XmlDocument. The rows element is looked up once, at construction. GetCellByControlID walks rows
 * and cells to find a control, and CreateWebRessourceCell uses it to drop an old cell before
 * appending a row whose cell holds a web resource control. That method and the Size setter both
 * rebuild the rows in the same order: filled rows, then empty padding rows, then the row marked
 * auto, which AutoFit adds or removes.
 */
using Microsoft.Win32;
using ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
	public class TabSection
	{
		private XmlNode tabSection;

		private TabSections tabSections;

		private XmlNode layout;

		/// <summary>
		/// Holds the row count that Size reports. It starts at 6 and matches the real number of
		/// rows only after the Size setter has run.
		/// </summary>
		private int layoutDefaultColumns = 6;

		internal TabSection(XmlNode inTabSectionXMLNode, TabSections inTabSections)
		{
			if (Debugger.DebuggingIsActive)
			{
				ManagedConnection.Instance.DebugMsg("ctor()");
			}
			tabSection = inTabSectionXMLNode;
			tabSections = inTabSections;
			// Sections without a "rows" child leave layout null; lookups then return null or
			// false, and CreateWebRessourceCell and the Size setter add the element first.
			layout = XmlHelper.FindNode("rows", tabSection.ChildNodes);
		}

		/// <summary>
		/// Returns a RowCell for the first "cell" element (name compared case-insensitively) that
		/// has a child whose id attribute matches inControlId. Returns null when there is no rows
		/// element or no match.
		/// </summary>
		public RowCell GetCellByControlID(string inControlId)
		{
			if (layout != null)
			{
				foreach (XmlNode row in layout.ChildNodes)
				{
					foreach (XmlNode cell in row.ChildNodes)
					{
						if (cell.Name.ToLower() != "cell" || XmlHelper.FindNodeByAttribute("id", inControlId.ToString(), cell.ChildNodes, false) == null)
						{
							continue;
						}
						return new RowCell(cell, this);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// XmlAttributeCollection.Append replaces an attribute of the same name, so a repeated key
		/// keeps only the last value.
		/// </summary>
		private void makeAttribute(XmlNode inParent, string key, string value)
		{
			XmlAttribute xmlAttribute = inParent.OwnerDocument.CreateAttribute(key);
			xmlAttribute.Value = value;
			inParent.Attributes.Append(xmlAttribute);
		}

		public RowCell CreateWebRessourceCell(string inControlId, string inWebRessourceName)
		{
			RowCell existingCell = GetCellByControlID(inControlId);
			if (existingCell != null)
			{
				// Only the old cell is removed, so the control ends up once, in a new row at the
				// end; other cells of its row stay, and a row left empty goes at the Size reset.
				XmlNode existingRow = existingCell.rowXmlNode().ParentNode;
				existingRow.RemoveChild(existingCell.rowXmlNode());
			}
			if (layout == null)
				layout = tabSection.AppendChild(tabSection.OwnerDocument.CreateElement("rows"));
			XmlNode row = tabSection.OwnerDocument.CreateElement("row");
			layout.AppendChild(row);
			XmlNode cell = tabSection.OwnerDocument.CreateElement("cell");
			row.AppendChild(cell);
			makeAttribute(cell, "showlabel", "false");
			makeAttribute(cell, "locklevel", "0");
			makeAttribute(cell, "id", Guid.NewGuid().ToString("B"));
			// colspan takes Size from before the reset below, for example 6 on a section whose
			// Size was never set.
			makeAttribute(cell, "colspan", Size.ToString());
			makeAttribute(cell, "auto", AutoFit.ToString().ToLower());
			makeAttribute(cell, "showmore", "false");
			XmlNode labels = tabSection.OwnerDocument.CreateElement("labels");
			cell.AppendChild(labels);
			foreach (int availableLanguage in tabSections.FormTab().ParentTabs.FormHierarchy.Parent.Parent.CustomizationXML.GetParent().connection.AvailableLanguages)
			{
				XmlNode label = tabSection.OwnerDocument.CreateElement("label");
				makeAttribute(label, "description", inControlId);
				makeAttribute(label, "languagecode", availableLanguage.ToString());
				labels.AppendChild(label);
			}
			XmlNode control = tabSection.OwnerDocument.CreateElement("control");
			cell.AppendChild(control);
			makeAttribute(control, "id", inControlId);
			makeAttribute(control, "classid", "{9FDF5F91-88B1-47F4-AD53-C11EFC01A01D}");
			XmlNode parameters = tabSection.OwnerDocument.CreateElement("Parameters");
			control.AppendChild(parameters);
			XmlNode parameter = tabSection.OwnerDocument.CreateElement("Url");
			parameter.InnerText = inWebRessourceName;
			parameters.AppendChild(parameter);
			parameter = tabSection.OwnerDocument.CreateElement("PassParameters");
			parameter.InnerText = "false";
			parameters.AppendChild(parameter);
			parameter = tabSection.OwnerDocument.CreateElement("Security");
			parameter.InnerText = "false";
			parameters.AppendChild(parameter);
			parameter = tabSection.OwnerDocument.CreateElement("Scrolling");
			parameter.InnerText = "auto";
			parameters.AppendChild(parameter);
			parameter = tabSection.OwnerDocument.CreateElement("Border");
			parameter.InnerText = "false";
			parameters.AppendChild(parameter);
			XmlNode cellTypes = tabSection.OwnerDocument.CreateElement("cellTypes");
			cell.AppendChild(cellTypes);
			XmlNode cellType = tabSection.OwnerDocument.CreateElement("cell");
			cellTypes.AppendChild(cellType);
			makeAttribute(cellType, "celltype", "cellType2");
			makeAttribute(cellType, "runtimeon", "client 0 ie 0");
			XmlNode disableAccessibility = tabSection.OwnerDocument.CreateElement("disableAccessibility");
			cellType.AppendChild(disableAccessibility);
			// Passing the negated current count forces the Size setter to rebuild even with an
			// unchanged count, which puts the new filled row ahead of the padding and auto rows.
			// For example, with 6 rows this is Size = -6.
			Size = -1 * Math.Abs(layoutDefaultColumns);
			return new RowCell(cell, this);
		}

		public int Size
		{
			get
			{
				return layoutDefaultColumns;
			}
			set
			{
				// A negative value sets the stored count to -1, so the check below always differs
				// and the rows are rebuilt using the absolute value.
				if (value < 0)
				{
					layoutDefaultColumns = -1;
					value *= -1;
				}
				if (layoutDefaultColumns != value)
				{
					// Starts at the wanted count, minus one for the auto row, minus one per filled
					// row kept. For example, value 6 with AutoFit on and 2 filled rows gives 6 - 1
					// - 2 = 3 padding rows, or 6 rows in all.
					int rowsToAdd = value;
					int rowIndex;

					XmlNode xmlNode;

					bool autoFit = AutoFit;
					if (autoFit)
					{
						rowsToAdd--;
					}
					List<XmlNode> xmlNodes = new List<XmlNode>();
					if (layout != null)
					{
						foreach (XmlNode childNode in layout.ChildNodes)
						{
							// Childless rows, including padding and the auto row, are dropped here
							// and made again below.
							if (!childNode.HasChildNodes)
							{
								continue;
							}
							xmlNodes.Add(childNode);
							rowsToAdd--;
						}
					}
					if (layout == null)
						layout = tabSection.AppendChild(tabSection.OwnerDocument.CreateElement("rows"));
					// RemoveAll also clears attributes on the rows element.
					layout.RemoveAll();
					foreach (XmlNode filledRow in xmlNodes)
					{
						layout.AppendChild(filledRow);
					}
					// With more filled rows than asked for, rowsToAdd is negative, so no row is
					// added, none is lost, and the count can exceed the value.
					for (rowIndex = 0; rowIndex < rowsToAdd; rowIndex++)
					{
						xmlNode = tabSection.OwnerDocument.CreateElement("row");
						layout.AppendChild(xmlNode);
					}
					AutoFit = autoFit;
					layoutDefaultColumns = layout.ChildNodes.Count;
				}
			}
		}

		public bool AutoFit
		{
			get
			{
				try
				{
					if (layout != null)
					{
						// Reports true only when a row with auto="true" is found. A failed lookup
						// reads as false.
						return XmlHelper.FindNodeByNameAndAttribute("auto", "true", "row", layout.ChildNodes, true) != null;
					}
					return false;
				}
				catch
				{
					return false;
				}
			}
			set
			{
				// Does nothing without a rows element; the Size setter creates one before it
				// assigns this property.
				if (layout != null)
				{
					XmlNode xmlNode = XmlHelper.FindNodeByNameAndAttribute("auto", "true", "row", layout.ChildNodes, true);
					if (value)
					{
						if (xmlNode == null)
						{
							// Appends an empty row marked auto="true", the mark the getter looks
							// for.
							xmlNode = tabSection.OwnerDocument.CreateElement("row");
							makeAttribute(xmlNode, "auto", "true");
							layout.AppendChild(xmlNode);
						}
					}
					else if (xmlNode != null)
					{
						layout.RemoveChild(xmlNode);
					}
				}
			}
		}
	}
}
