using Microsoft.Xrm.Sdk.Metadata;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// One entity in ucMetaDataList's lists: bound by DisplayName, matched by LogicalName.
    /// </summary>
    public class DataListItem
    {
        public string LogicalName { get; set; }
        public string DisplayName { get; set; }
        public EntityMetadata Metadata { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
