using System.Collections.Generic;

namespace ALVORIA.MSGraphAPI
{
    /// <summary>
    /// The process-wide registry of the licensing rules: which Microsoft SKUs make a user a team
    /// member, which are ignored, which are CRM licences. SKULicenseModelModification fills it
    /// (ManagedConnection.InitializeSKUInformation from the JSON licensing rules); MsGraphAPI reads it.
    /// </summary>
    public sealed class LicenseRegistry
    {
        private static readonly LicenseRegistry current = new LicenseRegistry();
        private readonly LicenseSkuModel skuModel = new LicenseSkuModel();

        public static LicenseRegistry Current() => current;

        public LicenseSkuModel SkuModel() => skuModel;
    }

    /// <summary>
    /// SKU ids (lower case) with their names, and the SKU lists; all start empty.
    /// </summary>
    public sealed class LicenseSkuModel
    {
        private readonly Dictionary<string, string> teamMemberSkus = new Dictionary<string, string>();
        private readonly Dictionary<string, string> singleAssignmentIgnoreSkus = new Dictionary<string, string>();
        private readonly Dictionary<string, string> knownCommonSkus = new Dictionary<string, string>();
        private readonly List<string> crmSkuNameFilter = new List<string>();
        private readonly List<string> knownCrmSkus = new List<string>();
        private readonly List<string> accumulativePowAppPerAppSkus = new List<string>();

        public Dictionary<string, string> TeamMemberSkus() => teamMemberSkus;
        public Dictionary<string, string> SingleAssignmentIgnoreSkus() => singleAssignmentIgnoreSkus;
        public Dictionary<string, string> KnownCommonSkus() => knownCommonSkus;
        public List<string> CrmSkuNameFilter() => crmSkuNameFilter;
        public List<string> KnownCrmSkus() => knownCrmSkus;
        public List<string> AccumulativePowAppPerAppSkus() => accumulativePowAppPerAppSkus;

        /// <summary>
        /// The pattern of the SKU that stacks the product's own licences; none is registered, so it
        /// matches no SKU id.
        /// </summary>
        public string StackSku() => string.Empty;
    }
}
