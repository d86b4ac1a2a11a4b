/*
 * Wraps a site map Area XML element, exposing its Id, ShowGroups and DescriptionResourceId
 * attributes as typed properties and its child nodes as Group wrappers. Getters read and parse the
 * attribute text on each access instead of caching it. Setters create the attribute on the element
 * when it is absent. Groups are found by scanning GetChildren, so CreateOrRetrieveGroup appends a
 * new node and then scans again to return it. New builds an element from the SiteMap's config
 * document and fills in default attributes derived from the area id.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap
{

    public partial class Area : NodeItem
    {
        internal Area(XmlNode inNode, SiteMap inConfig) : base(inNode, inConfig) { }

        /// <summary>
        /// Get a Group
        /// </summary>
        public Group GetGroup(SiteMap.eGroupID groupID)
        {
            // Returns the first child whose Id matches, so if two children share an Id the later
            // one is never returned; null when none match.
            foreach (Group item in GetChildren())
            {
                if (item.Id == groupID)
                    return item;
            }

            return null;
        }


        /// <summary>
        /// Creates a new Group if the group with passed in Id does not exist.
        /// </summary>
        public Group CreateOrRetrieveGroup(SiteMap.eGroupID groupID)
        {
            // GetGroup runs twice: once to test for the group and once at the end, where it finds
            // either the existing group or the node just appended.
            if (GetGroup(groupID) == null)
            {
                // create new group
                Group grp = Group.New(this.config);
                // The Id is set on the new group before it is added to this element.
                grp.Id = groupID;
                // add to dom
                this.AddChild(grp);
            }

            return GetGroup(groupID);
        }

        /// <summary>
        /// Add a Group to the Area
        /// </summary>
        public void AddChild(Group item)
        {
            // Appending the group's node puts it in this element's DOM, so later GetChildren scans
            // include it.
            root.AppendChild(item.GetNode());
        }

        /// <summary>
        /// Get all child Groups for a given Area
        /// </summary>
        public List<Group> GetChildren()
        {
            List<Group> retColl = new List<Group>();
            foreach (XmlNode item in this.root.ChildNodes)
            {
                // A new wrapper is built over every child node on each call; wrappers share the
                // underlying node, so changes made through any of them alter the DOM.
                retColl.Add(new Group(item, config));
            }

            return retColl;
        }

        public SiteMap.eAreaID Id
        {
            get
            {
                string resourceIdStr;
                SiteMap.eAreaID retId;

                try
                {
                    // A missing Id attribute makes the indexer return null, and reading Value then
                    // throws; the catch turns that into an ArgumentException.
                    resourceIdStr = root.Attributes["Id"].Value;
                    switch (resourceIdStr)
                    {
                        case "CS":
                            retId = SiteMap.eAreaID.CS;
                            break;
                        case "MA":
                            retId = SiteMap.eAreaID.MA;
                            break;
                        case "ResourceCenter":
                            retId = SiteMap.eAreaID.ResourceCenter;
                            break;
                        case "Settings":
                            retId = SiteMap.eAreaID.Settings;
                            break;
                        case "SFA":
                            retId = SiteMap.eAreaID.SFA;
                            break;
                        case "Workplace":
                            retId = SiteMap.eAreaID.Workplace;
                            break;
                        default:
                            // Any unrecognized text maps to Custom, e.g. "MyArea" reads back as
                            // Custom, and setting Custom writes the literal "Custom".
                            retId = SiteMap.eAreaID.Custom;
                            break;
                    }
                }
                catch
                {
                    throw new ArgumentException("Missing required element 'Id'");
                }

                return retId;
            }


            set
            {
                XmlAttribute roleAtr = null;
                try
                {
                    roleAtr = root.Attributes["Id"];
                }
                catch { }

                // Create required attributes
                if (roleAtr == null) // Set up new attribute
                {
                    // The attribute is created through OwnerDocument, so this needs the element to
                    // belong to a document.
                    roleAtr = root.OwnerDocument.CreateAttribute("Id");
                    root.Attributes.Append(roleAtr);
                }

                // Writes the enum name, e.g. SFA becomes "SFA", which the getter maps back to the
                // same value.
                roleAtr.Value = value.ToString();

            }

        }

        /// <summary>
        /// Create a new Area and return initialized object
        /// </summary>
        public static Area New(SiteMap.eAreaID areaID, SiteMap inConfig)
        {
            Area retArea = new Area(inConfig.GetConfig().CreateNode(XmlNodeType.Element, "Area", null), inConfig);
            retArea.SetConfig(inConfig);
            retArea.Id = areaID;
            // For SFA this gives "SFA_label" and the icon path "/_imgs/area/SFA_16x16.gif".
            retArea.DescriptionResourceId = areaID.ToString() + "_label";
            retArea.Icon = "/_imgs/area/" + areaID.ToString() + "_16x16.gif";
            retArea.ShowGroups = true;

            return retArea;
        }

        public override string ToString()
        {
            // Returns the element's markup including all child Group nodes.
            return root.OuterXml;
        }

        public bool ShowGroups
        {
            get
            {
                bool retBool;

                try
                {
                    // bool.Parse ignores case, so "true" and "True" both parse; a missing or
                    // unparsable attribute reads as false.
                    retBool = bool.Parse(root.Attributes["ShowGroups"].Value);
                }
                catch
                {
                    return false;
                }

                return retBool;
            }

            set
            {
                XmlAttribute showGroupsAtr = null;
                try
                {
                    showGroupsAtr = root.Attributes["ShowGroups"];
                }
                catch { }

                // Create required attributes
                if (showGroupsAtr == null) // Set up new attribute
                {
                    showGroupsAtr = root.OwnerDocument.CreateAttribute("ShowGroups");
                    root.Attributes.Append(showGroupsAtr);
                }

                // Lowercased because bool.ToString yields "True" or "False".
                showGroupsAtr.Value = value.ToString().ToLower();

            }

        }

        public string DescriptionResourceId
        {
            get
            {
                string retStr;

                try
                {
                    retStr = root.Attributes["DescriptionResourceId"].Value;
                }
                catch
                {
                    // A missing attribute reads as null, the same value that makes the setter
                    // remove the attribute.
                    return null;
                }
                return retStr;
            }

            set
            {
                XmlAttribute destAtr = null;
                try
                {
                    destAtr = root.Attributes["DescriptionResourceId"];
                }
                catch { }

                // Create required attributes
                if (value == null)
                {
                    // Assigning null removes the attribute instead of writing an empty value.
                    if (destAtr != null)
                        root.Attributes.Remove(destAtr);
                    return;
                }

                else
                {
                    if (destAtr == null) // Set up new attribute
                    {
                        destAtr = root.OwnerDocument.CreateAttribute("DescriptionResourceId");
                        root.Attributes.Append(destAtr);
                    }

                    destAtr.Value = value;
                }
            }
        }
    }
}
