/*
 * Wraps a form tab's sections node and hands out a TabSection for each child element, found by
 * name or by id. The owning FormTab is kept so sections can reach the connection's languages
 * through it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
	public class TabSections
	{
		private XmlNode tabSections;

		private FormTab formTab;

		internal XmlNode iTabSections()
		{
			return tabSections;
		}

		internal TabSections(XmlNode inTabSectionsXMLNode, FormTab inFormTab)
		{
			if (PerfectCoding.Debugger.DebuggingIsActive)
			{
				ManagedConnection.Instance.DebugMsg("ctor()");
			}
			tabSections = inTabSectionsXMLNode;
			formTab = inFormTab;
		}

		internal FormTab FormTab()
		{
			return formTab;
		}

		public List<TabSection> Sections
		{
			get
			{
				// Builds new wrappers on each read, but they all edit the same XML nodes.
				List<TabSection> tabSections = new List<TabSection>();
				foreach (XmlNode childNode in this.tabSections.ChildNodes)
				{
					tabSections.Add(new TabSection(childNode, this));
				}
				return tabSections;
			}
		}

		public TabSection FindTabSection(string inName)
		{
			try
			{
				foreach (XmlNode xmlNode in tabSections.ChildNodes)
				{
					// Names are compared case-insensitively. A child without a name attribute
					// throws, which ends the search with null even if a later child would match.
					if (xmlNode.Attributes["name"].Value.ToLower() != inName.ToLower())
					{
						continue;
					}
					return new TabSection(xmlNode, this);
				}
			}
			catch
			{
			}
			return null;
		}

		public TabSection FindTabSection(Guid inTabId)
		{
			try
			{
				foreach (XmlNode xmlNode in tabSections.ChildNodes)
				{
					// An id that is missing or not in GUID format throws, and the search then
					// returns null.
					if (new Guid(xmlNode.Attributes["id"].Value) != inTabId)
					{
						continue;
					}
					return new TabSection(xmlNode, this);
				}
			}
			catch
			{
			}
			return null;
		}
	}
}
