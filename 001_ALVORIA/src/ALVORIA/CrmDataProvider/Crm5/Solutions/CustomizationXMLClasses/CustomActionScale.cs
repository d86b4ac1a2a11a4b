/*
 * Wraps one ribbon CustomAction element whose CommandUIDefinition holds a MaxSize or Scale entry,
 * and builds such elements in the XML. CreateCustomActionScale writes the element with a
 * LibraryScalingMode and Sequence chosen from the scale type and icon size, appends it under the
 * parent's CustomActions node, and then wraps it. The constructor finds the MaxSize and Scale
 * children again, and GetUIScaleSize reads the type back from which one exists and from its
 * Sequence. GroupID and the sub-grid checks read the Location of that inner entry.
 */
using System.Xml;

using ALVORIA.CrmDataProvider.Helper;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    public class CustomActionScale : CustomAction
    {
        /// <summary>
        /// Holds the MaxSize element if the action has one; GetUIScaleSize and GroupID check it
        /// before the Scale element.
        /// </summary>
        private XmlNode mapscaleLocNode;
        /// <summary>
        /// Holds the Scale element, the element that both the Scale and the Popup types are written
        /// as.
        /// </summary>
        private XmlNode mapscaleNode;

        #region Constructors

        /// <summary>
        /// Either node may stay null; both lookups search the whole CustomAction element, its
        /// CommandUIDefinition included.
        /// </summary>
        internal CustomActionScale(CustomActions customActions, XmlNode child)
            : base(customActions, child)
        {
            mapscaleLocNode = XmlHelper.FindNode("MaxSize", child.ChildNodes);
            mapscaleNode = XmlHelper.FindNode("Scale", child.ChildNodes);
        }

        #endregion

        /// <summary>
        /// Popup has no element of its own: it is written as a Scale element and is told apart only
        /// by its Sequence value.
        /// </summary>
        internal enum mapscaleType
        {
            Scale,
            Popup,
            MaxSize
        }

        /// <summary>
        /// A MaxSize element is reported as MaxSize here, and a Scale element with Sequence "52" as
        /// Popup; the Sequence values written by CreateCustomActionScale drive this mapping.
        /// </summary>
        internal mapscaleType GetUIScaleSize()
        {
            // With no MaxSize element, a Scale element with a Sequence attribute must exist or
            // this throws; Sequence "53" and "54" both come back as Scale.
            if (mapscaleLocNode != null)
                return mapscaleType.MaxSize;
            else if (mapscaleNode.Attributes["Sequence"].Value == "52")
                return mapscaleType.Popup;
            else
                return mapscaleType.Scale;
        }

        #region Public Properties

        public string GroupID
        {
            get
            {
                // The MaxSize entry wins if both exist; its Location is the groupId passed to
                // CreateCustomActionScale, not the Mscrm location on the outer CustomAction.
                XmlNode mapnode = mapscaleLocNode;
                if (mapnode == null)
                    mapnode = mapscaleNode;
                if (mapnode == null)
                    throw new System.ArgumentOutOfRangeException("Actions Tag is missing.");
                return mapnode.Attributes["Location"].Value;
            }
        }

        #endregion

        /// <summary>
        /// Grid variant: places the action under a HomepageGrid or SubGrid location.
        /// </summary>
        internal static CustomActionScale CreateCustomActionScale(string groupId, CustomActions parent,
            mapscaleType mapscaleType, int iconSize)
        {
            return CreateCustomActionScale(true, groupId, parent, mapscaleType, iconSize);
        }

        /// <summary>
        /// Form variant: always places the action under the entity's Mscrm.Form location.
        /// </summary>
        internal static CustomActionScale CreateCustomActionChangeScaleSize(string groupId, CustomActions parent,
            mapscaleType mapscaleType, int iconSize)
        {
            return CreateCustomActionScale(false, groupId, parent, mapscaleType, iconSize);
        }

        internal static CustomActionScale CreateCustomActionScale(bool addsubGridEnabled, string groupId,
            CustomActions parent, mapscaleType mapscaleType, int iconSize)
        {
            // Popup and Scale both become a Scale element; only MaxSize keeps its own element
            // name.
            var mapscaleName = mapscaleType.ToString();
            if (mapscaleType != mapscaleType.MaxSize)
                mapscaleName = mapscaleType.Scale.ToString();
            var actionName = mapscaleName;
            // A zero or negative iconSize adds no suffix; for example groupId "G", Scale and
            // iconSize 2 give the action name "Scale.2" and the outer Id "G.Scale.2.Changer".
            if (iconSize > 0)
                actionName = actionName + "." + iconSize.ToString();

            // Every node comes from the document that owns the CustomActions node, so the parent
            // must have that node or this throws.
            var mapnode = parent.GetCustomActionsNode().OwnerDocument.CreateElement("CustomAction");

            var at = parent.GetCustomActionsNode().OwnerDocument.CreateAttribute("Id");
            at.Value = groupId + "." + actionName + ".Changer";
            mapnode.Attributes.Append(at);

            at = parent.GetCustomActionsNode().OwnerDocument.CreateAttribute("Location");
            if (addsubGridEnabled)
            {
                // For example groupId "X.SubGrid" with entity "account" gives
                // "Mscrm.SubGrid.account.MainTab.Scaling._children"; any other suffix gives the
                // HomepageGrid form of the same path.
                if (groupId.EndsWith(".SubGrid"))
                    at.Value = "Mscrm.SubGrid." + parent.GetRibbonDiffXml().ParentEntityName + ".MainTab.Scaling._children";
                else
                    at.Value = "Mscrm.HomepageGrid." + parent.GetRibbonDiffXml().ParentEntityName + ".MainTab.Scaling._children";
            }
            else
                at.Value = "Mscrm.Form." + parent.GetRibbonDiffXml().ParentEntityName + ".MainTab.Scaling._children";
            mapnode.Attributes.Append(at);

            var snode = parent.GetCustomActionsNode().OwnerDocument.CreateElement("CommandUIDefinition");
            var lnode = parent.GetCustomActionsNode().OwnerDocument.CreateElement(mapscaleName);

            at = parent.GetCustomActionsNode().OwnerDocument.CreateAttribute("Id");
            at.Value = groupId + "." + actionName;
            lnode.Attributes.Append(at);

            at = parent.GetCustomActionsNode().OwnerDocument.CreateAttribute("Location");
            at.Value = groupId;
            lnode.Attributes.Append(at);

            at = parent.GetCustomActionsNode().OwnerDocument.CreateAttribute("LibraryScalingMode");
            // For Scale, only an iconSize of exactly 1 selects ListItem; any other size, zero
            // included, gives Medium.
            if (mapscaleType == mapscaleType.MaxSize)
                at.Value = "FitAsPossible";
            else if (mapscaleType == mapscaleType.Popup)
                at.Value = "Popup";
            else if (mapscaleType == mapscaleType.Scale)
            {
                if (iconSize == 1)
                    at.Value = "ListItem";
                else
                    at.Value = "Medium";
            }
            lnode.Attributes.Append(at);

            at = parent.GetCustomActionsNode().OwnerDocument.CreateAttribute("Sequence");
            // These values must stay in step with GetUIScaleSize, which maps "52" back to Popup;
            // for example Scale with iconSize 1 is written as 53.
            if (mapscaleType == mapscaleType.MaxSize)
                at.Value = "51";
            else if (mapscaleType == mapscaleType.Popup)
                at.Value = "52";
            else if (mapscaleType == mapscaleType.Scale)
            {
                if (iconSize == 1)
                    at.Value = "53";
                else
                    at.Value = "54";
            }
            lnode.Attributes.Append(at);

            snode.AppendChild(lnode);
            mapnode.AppendChild(snode);
            // The element is attached to the document only once it is fully built, as the last
            // child of the CustomActions node.
            parent.GetCustomActionsNode().AppendChild(mapnode);

            // The wrapper is built from the new element, so its MaxSize or Scale lookup finds the
            // entry just appended.
            return new CustomActionScale(parent, mapnode);
        }

        // A sub-grid scale is the one Create placed under an "Mscrm.SubGrid." location.
        internal bool IsSubGridAction()
        {
            // GroupID throws when neither scale element exists, so this does too.
            return this.GroupID.StartsWith("Mscrm.SubGrid.");
        }

        /// <summary>
        /// Gives the same answer as IsSubGridAction.
        /// </summary>
        internal bool IsThisSubGrid()
        {
            return this.IsSubGridAction();
        }
    }
}
