/*
 * Wraps one label element and exposes its languagecode and description attributes as strings.
 * Title.New creates a detached label in the NavBarItem's document, and it stays outside the tree
 * until Titles.AddTitle appends it.
 */
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
	public class Title
	{
		protected XmlNode root;

		private Titles LabelsParent;

		public string LCID
		{
			get
			{
				// Returns null when the attribute is missing, because the failed read is caught.
				try
				{
					return root.Attributes["languagecode"].Value;
				}
				catch
				{
					return null;
				}
			}
			set
			{
				XmlAttribute xmlAttribute = null;
				try
				{
					xmlAttribute = root.Attributes["languagecode"];
				}
				catch
				{
				}
				// A null value removes the attribute, and any other value creates it when missing.
				// Text follows the same rules for description.
				if (value == null)
				{
					if (xmlAttribute == null)
					{
						return;
					}
					root.Attributes.Remove(xmlAttribute);
					return;
				}
				if (xmlAttribute == null)
				{
					xmlAttribute = root.OwnerDocument.CreateAttribute("languagecode");
					root.Attributes.Append(xmlAttribute);
				}
				xmlAttribute.Value = value;
			}
		}

		public string Text
		{
			get
			{
				try
				{
					return root.Attributes["description"].Value;
				}
				catch
				{
					return null;
				}
			}
			set
			{
				XmlAttribute xmlAttribute = null;
				try
				{
					xmlAttribute = root.Attributes["description"];
				}
				catch
				{
				}
				if (value == null)
				{
					if (xmlAttribute == null)
					{
						return;
					}
					root.Attributes.Remove(xmlAttribute);
					return;
				}
				if (xmlAttribute == null)
				{
					xmlAttribute = root.OwnerDocument.CreateAttribute("description");
					root.Attributes.Append(xmlAttribute);
				}
				xmlAttribute.Value = value;
			}
		}

		public Title(XmlNode item, Titles inParent)
		{
			LabelsParent = inParent;
			root = item;
		}

		public static Title New(Titles inParent)
		{
			XmlElement xmlElement = inParent.iNavBarItem.___NavBarItemNode().OwnerDocument.CreateElement("label");
			return new Title(xmlElement, inParent);
		}

		internal XmlNode iRoot()
		{
			return root;
		}
	}
}
