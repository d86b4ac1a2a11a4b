/*
 * Holds a ribbon diff and derives control ids from the ribbon's parent entity name and the global
 * connection's product. Because every getter reads ManagedConnection.Instance, that instance must
 * be set before any id is built. Subclasses reach the ribbon through GetRibbon or the protected
 * field.
 */
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    public class VirtualRibbonWrapper
    {
        protected RibbonDiffXml ribbon;
        /// <summary>
        /// Holds the same text that the id getters below embed as a literal.
        /// </summary>
        internal string resourceLibSelector = "__alvoriaResourcelibrarydiv";

        public VirtualRibbonWrapper(RibbonDiffXml inRibbon)
        {
            ribbon = inRibbon;
        }

        /// <summary>
        /// Id format is entity + ".__alvoriaResourcelibrarydiv_" + product + suffix; the suffix is
        /// the only part that differs between the three getters.
        /// </summary>
        internal string GetShowAppControlId(
            ) { return GetRibbon().ParentEntityName + ".__alvoriaResourcelibrarydiv_" + ManagedConnection.Instance.Product.ToString() + "_showapp_ctrl"; }

        /// <summary>
        /// For example, entity "account" and a product whose ToString is "P" give
        /// "account.__alvoriaResourcelibrarydiv_P_showappgrid_ctrl".
        /// </summary>
        internal string GetShowAppGridControlId(
            ) { return GetRibbon().ParentEntityName + ".__alvoriaResourcelibrarydiv_" + ManagedConnection.Instance.Product.ToString() + "_showappgrid_ctrl"; }

        internal string GetAppEditControlId(
            ) { return GetRibbon().ParentEntityName + ".__alvoriaResourcelibrarydiv_" + ManagedConnection.Instance.Product.ToString() + "_doalppedit_ctrl"; }

        internal RibbonDiffXml GetRibbon() { return ribbon; }


    }
}
