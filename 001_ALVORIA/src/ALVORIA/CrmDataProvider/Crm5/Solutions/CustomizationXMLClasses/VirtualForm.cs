/*
 * Gives form-level access to custom action groups in a ribbon diff, keyed by default on the
 * show-app control id that the base wrapper builds. The parameterless overloads supply that id,
 * and the no-argument create also supplies no-restriction enable rules and web-client display
 * rules. Every path casts the ribbon's result to CustomActionGroupForm.
 */
namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    public class VirtualForm : VirtualRibbonWrapper
    {
        public VirtualForm(RibbonDiffXml inRibbon) : base(inRibbon)
        {
        }

        /// <summary>
        /// Passes false as the first argument of FindOrCreateGroup; the explicit cast throws
        /// InvalidCastException if the ribbon hands back a group of another type.
        /// </summary>
        internal CustomActionGroupForm CreateOrRetrieveGroup(
            string groupName, RuleDefinitions.eEnableRoles enableRules, RuleDefinitions.eDisplayRoles displayRules)
        { CustomActionGroupForm group = (CustomActionGroupForm)GetRibbon().FindOrCreateGroup(false, groupName, enableRules, displayRules); return group; }

        /// <summary>
        /// A null from FindGroup passes through the cast unchanged, so callers get null when no
        /// group has that name.
        /// </summary>
        internal CustomActionGroupForm RetrieveGroup(  string groupName)
        { CustomActionGroupForm group = (CustomActionGroupForm)GetRibbon().CustomActions.FindGroup(groupName); return group; }

        public CustomActionGroupForm CreateOrRetrieveGroup() { CustomActionGroupForm group = CreateOrRetrieveGroup(   GetShowAppControlId(), RuleDefinitions.eEnableRoles.NoRestrictions, RuleDefinitions.eDisplayRoles.DisplayForWebClient); return group; }

        public CustomActionGroupForm CreateOrRetrieveGroup( RuleDefinitions.eEnableRoles enableRules, RuleDefinitions.eDisplayRoles displayRules)
        { CustomActionGroupForm group = CreateOrRetrieveGroup(GetShowAppControlId(), enableRules, displayRules); return group; }

        public CustomActionGroupForm RetrieveGroup() { CustomActionGroupForm group = RetrieveGroup(GetShowAppControlId()); return group; }
    }
}
