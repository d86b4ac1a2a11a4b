namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    /// <summary>
    /// The home page grid's side of an entity's ribbon: groups are found and created under the
    /// show-app-grid control id, as VirtualForm does for the form.
    /// </summary>
    public class VirtualGrid : VirtualRibbonWrapper
    {
        public VirtualGrid(RibbonDiffXml inRibbon) : base(inRibbon)
        {
        }

        public CustomActionGroupGrid CreateOrRetrieveGroup()
        { return (CustomActionGroupGrid)GetRibbon().FindOrCreateGroup(true, GetShowAppGridControlId(), RuleDefinitions.eEnableRoles.NoRestrictions, RuleDefinitions.eDisplayRoles.NoRestrictions); }

        public CustomActionGroupGrid RetrieveGroup()
        { return (CustomActionGroupGrid)GetRibbon().CustomActions.FindGroup(GetShowAppGridControlId()); }
    }
}
