using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.Titan.Settings;
using System.Collections.Generic;

namespace ALVORIA.MSGraphAPI
{
    public class SKULicenseModelModification
    {
        /// <summary>
        /// The format is entries separated by ';', each written as "id|name". For example
        /// "abc|Pro;def" adds abc as "Pro" and def as "Unknown-def". Entries that fail are skipped
        /// silently. A null input throws.
        /// </summary>
        public static int ParseSKUString(string inSKuInfo)
        {
            var count = 0;
            // The count covers only newly added ids. Duplicates already in the registry add 0.
            foreach (var skuIngore in inSKuInfo.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    var single = skuIngore.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
                    var id = single[0];
                    var skuname = "Unknown-" + id;
                    if (single.Length > 1)
                    {
                        skuname = single[1];
                    }
                    count += AddTeamMemberSKUInfoToDefault(id, skuname);
                }
                catch
                {
                }
            }
            return count;
        }

        /// <summary>
        /// Adds a SINGLE SKU ID into the known permitted SKUs for the current ALVORIA / AAD Joint environment.
        /// </summary>
        /// <param name="inSKUId"></param>
        /// <param name="inSKUName"></param>
        /// <returns></returns>
        public static int AddTeamMemberSKUInfoToDefault(string inSKUId, string inSKUName) => AddTeamMemberSKUInfoToDefault(new Dictionary<string, string>() { { inSKUId, inSKUName } });

        /// <summary>
        /// Add a PowerTools designed service plan to allow for application base licensing, this will be subscribable within <see cref="ALVORIA.MSGraphAPI.MsGraphAPI.GetUserSKUTypeLicensedSafe(System.Collections.Generic.List{System.Tuple{string, string}}, System.Collections.Generic.Dictionary{string, string}, System.Collections.Generic.Dictionary{string, string}, string, string)"/>
        /// Allowing tooling for application specific licensing because of Appmanger is a pack of all, but not a necessarily great tool outside of webresource test environments.
        /// </summary>
        /// <param name="inSkuInfo">Sku Guid, and Name of the PowerTools product service plan</param>
        /// <returns></returns>
        public static int AddTeamMemberSKUInfoToDefault(Dictionary<string, string> inSkuInfo)
        {
            // Each Add... method follows the same rules: null input returns 0, keys are stored in
            // lower case, and existing keys are left unchanged (the first name wins). The return
            // value is the number of new entries.
            if (inSkuInfo == null)
            {
                return 0;
            }
            var updateCount = 0;
            foreach (var sku in inSkuInfo)
            {
                // Keys are lower-cased both for the lookup and for the store, so ids that differ
                // only in case count as the same SKU.
                if (!LicenseRegistry.Current().SkuModel().TeamMemberSkus().ContainsKey(sku.Key.ToLower()))
                {
                    LicenseRegistry.Current().SkuModel().TeamMemberSkus().Add(sku.Key.ToLower(), sku.Value);
                    updateCount += 1;
                }
            }
            return updateCount;
        }


        /// <summary>
        /// Adds a set of User -> "Single Assignment" Indicator of if we should just ignore all licenses and <see cref="ALVORIA.MSGraphAPI.MsGraphAPI.GetUserSKUTypeLicensedSafe(System.Collections.Generic.List{System.Tuple{string, string}}, System.Collections.Generic.Dictionary{string, string}, System.Collections.Generic.Dictionary{string, string}, string, string)">Check for the correct license plan</see>
        /// </summary>
        /// <param name="inSKUId"></param>
        /// <param name="inSKUName"></param>
        /// <returns></returns>
        public static int AddSingleAssignmentIgnoreSKULicensesToDefault(string inSKUId, string inSKUName) => AddSingleAssignmentIgnoreSKULicensesToDefault(new Dictionary<string, string>() { { inSKUId, inSKUName } });

        /// <summary>
        /// Allowing tooling for application specific licensing because of Appmanger is a pack of all, but not a necessarily great tool outside of webresource test environments.
        /// </summary>
        /// <param name="inSkuInfo">Sku Guid, and Name of the PowerTools product service plan</param>
        /// <returns></returns>
        public static int AddSingleAssignmentIgnoreSKULicensesToDefault(Dictionary<string, string> inSkuInfo)
        {
            if (inSkuInfo == null)
            {
                return 0;
            }
            var updateCount = 0;
            foreach (var sku in inSkuInfo)
            {
                // These go to the single-assignment ignore set, not the team-member SKUs, even
                // though the key handling is the same.
                if (!LicenseRegistry.Current().SkuModel().SingleAssignmentIgnoreSkus().ContainsKey(sku.Key.ToLower()))
                {
                    LicenseRegistry.Current().SkuModel().SingleAssignmentIgnoreSkus().Add(sku.Key.ToLower(), sku.Value);
                    updateCount += 1;
                }
            }
            return updateCount;
        }


        /// <summary>
        /// Add SkuIds for COMMON Licensing (like, office 365 E3), productID does not need to be specified for service plans that come as a bundle by default.
        /// </summary>
        /// <param name="inSKUId"></param>
        /// <param name="inSKUName"></param>
        /// <returns></returns>
        public static int AddKnownCommonSKULicensesToDefault(string inSKUId, string inSKUName) => AddKnownCommonSKULicensesToDefault(new Dictionary<string, string>() { { inSKUId, inSKUName } });

        /// <summary>
        /// Allowing tooling for application specific licensing because of Appmanger is a pack of all, but not a necessarily great tool outside of webresource test environments.
        /// </summary>
        /// <param name="inSkuInfo">Sku Guid, and Name of the PowerTools product service plan</param>
        /// <returns></returns>
        public static int AddKnownCommonSKULicensesToDefault(Dictionary<string, string> inSkuInfo)
        {
            if (inSkuInfo == null)
            {
                return 0;
            }
            var updateCount = 0;
            foreach (var sku in inSkuInfo)
            {
                // For common bundle SKUs, the dictionary value is the display name.
                if (!LicenseRegistry.Current().SkuModel().KnownCommonSkus().ContainsKey(sku.Key.ToLower()))
                {
                    LicenseRegistry.Current().SkuModel().KnownCommonSkus().Add(sku.Key.ToLower(), sku.Value);
                    updateCount += 1;
                }
            }
            return updateCount;
        }

        /// <summary>
        /// Adds CRM License Names to mark as "not needed" like Dynamics Customer Service Enterprise, if your CRM is multi set in / multi-license available.  
        /// Pertinent to the GetUserSKUTypeLicensedSafe function.
        /// </summary>
        /// <param name="inSkuInfo"></param>
        /// <returns></returns>
        public static int AddCRMSkuNameFilterToDefault(List<string> inSkuInfo)
        {
            if (inSkuInfo == null)
            {
                return 0;
            }
            var updateCount = 0;
            foreach (var sku in inSkuInfo)
            {
                // Names are matched in lower case. A null entry in the list throws on ToLower.
                if (!LicenseRegistry.Current().SkuModel().CrmSkuNameFilter().Contains(sku.ToLower()))
                {
                    LicenseRegistry.Current().SkuModel().CrmSkuNameFilter().Add(sku.ToLower());
                    updateCount += 1;
                }
            }
            return updateCount;
        }

        /// <summary>
        /// Adds the CRM SKU Guids to the approved licensed sku cache.
        /// </summary>
        /// <param name="inSkuInfo"></param>
        /// <returns></returns>
        public static int AddKnownCRMSKUsToDefault(List<string> inSkuInfo)
        {
            if (inSkuInfo == null)
            {
                return 0;
            }
            var updateCount = 0;
            foreach (var sku in inSkuInfo)
            {
                // A plain id list with no names. Ids are stored in lower case so later lookups
                // must lower-case too.
                if (!LicenseRegistry.Current().SkuModel().KnownCrmSkus().Contains(sku.ToLower()))
                {
                    LicenseRegistry.Current().SkuModel().KnownCrmSkus().Add(sku.ToLower());
                    updateCount += 1;
                }
            }
            return updateCount;
        }

        /// <summary>
        /// Indicates that the customer has supplied whatever the list is of Accumulative Pow App per app licensing options.
        /// </summary>
        /// <param name="inSkuInfo"></param>
        /// <returns></returns>
        public static int AddAccumulativePowAppPerAppSKUs(List<string> inSkuInfo)
        {
            if (inSkuInfo == null)
            {
                return 0;
            }
            var updateCount = 0;
            foreach (var sku in inSkuInfo)
            {
                // Ids are de-duplicated in lower case. The return value counts only newly added
                // ids.
                if (!LicenseRegistry.Current().SkuModel().AccumulativePowAppPerAppSkus().Contains(sku.ToLower()))
                {
                    LicenseRegistry.Current().SkuModel().AccumulativePowAppPerAppSkus().Add(sku.ToLower());
                    updateCount += 1;
                }
            }
            return updateCount;
        }
    }
}
