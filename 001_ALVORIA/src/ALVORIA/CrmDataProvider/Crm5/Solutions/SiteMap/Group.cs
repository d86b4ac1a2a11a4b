using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap
{
    /// <summary>
    /// A Group element of an Area; its Id is the Description text of an eGroupID value and its
    /// children are SubArea elements, found and created by their Id.
    /// </summary>
    public partial class Group : NodeItem
    {
        internal Group(XmlNode inNode, SiteMap inConfig) : base(inNode, inConfig) { }

        /// <summary>
        /// Creates a detached Group element in the site map's document; the caller appends it.
        /// </summary>
        public static Group New(SiteMap inConfig)
        {
            return new Group(inConfig.GetConfig().CreateNode(XmlNodeType.Element, SiteMap.eItemType.Group.ToString(), null), inConfig);
        }

        private static string IdText(SiteMap.eGroupID id)
        {
            var attr = (DescriptionAttribute)Attribute.GetCustomAttribute(typeof(SiteMap.eGroupID).GetField(id.ToString()), typeof(DescriptionAttribute));
            return attr != null ? attr.Description : id.ToString();
        }

        /// <summary>
        /// Reads as Custom when the Id attribute names no known group.
        /// </summary>
        public SiteMap.eGroupID Id
        {
            get
            {
                XmlAttribute attr = root.Attributes["Id"];
                if (attr == null)
                    throw new ArgumentException("Missing required element 'Id'");
                foreach (SiteMap.eGroupID id in Enum.GetValues(typeof(SiteMap.eGroupID)))
                    if (IdText(id) == attr.Value)
                        return id;
                return SiteMap.eGroupID.Custom;
            }
            set
            {
                XmlAttribute attr = root.Attributes["Id"];
                if (attr == null)
                {
                    attr = root.OwnerDocument.CreateAttribute("Id");
                    root.Attributes.Append(attr);
                }
                attr.Value = IdText(value);
            }
        }

        public List<SubArea> GetChildren()
        {
            List<SubArea> list = new List<SubArea>();
            foreach (XmlNode node in root.ChildNodes)
                if (node.Name == SiteMap.eItemType.SubArea.ToString())
                    list.Add(new SubArea(node, config));
            return list;
        }

        public SubArea GetSubArea(string subAreaId)
        {
            foreach (SubArea item in GetChildren())
                if (item.Id == subAreaId)
                    return item;
            return null;
        }

        public SubArea CreateOrRetrieveSubArea(string subAreaId)
        {
            if (GetSubArea(subAreaId) == null)
            {
                SubArea item = SubArea.New(config);
                item.Id = subAreaId;
                root.AppendChild(item.GetXmlNode());
            }
            return GetSubArea(subAreaId);
        }
    }
}
