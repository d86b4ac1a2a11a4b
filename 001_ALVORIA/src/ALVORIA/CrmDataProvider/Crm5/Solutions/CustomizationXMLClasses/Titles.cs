/*
 * Wraps a NavBarItem's LabelCollection element, and creates, appends and lists Title wrappers for
 * its children.
 */
using System.Collections.Generic;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
	public class Titles
	{
		protected XmlNode root;

		internal NavBarItem iNavBarItem;

		internal Titles(XmlNode inTitlesNode, NavBarItem inNavBarItem)
		{
			iNavBarItem = inNavBarItem;
			root = inTitlesNode;
		}

		internal static Titles AddTitlesToNavBarItem(NavBarItem inNavBarItem)
		{
			// The new LabelCollection is created in the item's document but is not appended
			// anywhere here.
			XmlElement xmlElement = inNavBarItem.___NavBarItemNode().OwnerDocument.CreateElement("LabelCollection");
			return new Titles(xmlElement, inNavBarItem);
		}

		internal XmlNode iRoot()
		{
			return root;
		}

		internal Title NewTitle()
		{
			Title title = Title.New(this);
			AddTitle(title);
			return title;
		}

		internal void AddTitle(Title inTitle)
		{
			root.AppendChild(inTitle.iRoot());
		}

		public List<Title> GetChildren()
		{
			List<Title> titles = new List<Title>();
			// Wraps every child node, building new Title objects on each call.
			foreach (XmlNode childNode in root.ChildNodes)
			{
				titles.Add(new Title(childNode, this));
			}
			return titles;
		}
	}
}
