/*
 * Lists the connection profiles stored in the registry under the current-user and local-machine
 * hives, and records which products use each one. getRegistryProfiles builds one proxy per
 * Profiles subkey and attaches its usage from a dictionary. initProfileUsageDictionary builds that
 * dictionary from the product subkeys under regRoot and, for products in SupportsServices, from
 * their service profiles. Both results are cached in static fields on first use, and Reset clears
 * only the profile list. A proxy creates its ManagedConnection, and its InitParameters when none
 * was set, on first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.Helper
{
    public class InitParamProxy
    {
        #region static fields

        public static string regRoot = @"Software\ALVORIA\CrmDataProvider";
        /// <summary>
        /// Profiles are listed from this key in each repository, and both ProfileKey values and
        /// usage keys embed this path.
        /// </summary>
        public static string regProfileRoot = regRoot + @"\Profiles";

        private static List<InitParamProxy> profileList = null;

        // Source's of Profiles
        public static List<Microsoft.Win32.RegistryKey> KnownRepositories = new List<Microsoft.Win32.RegistryKey>() { Microsoft.Win32.Registry.CurrentUser, Microsoft.Win32.Registry.LocalMachine };

        /// <summary>
        /// Only products in this list have their service profiles scanned, and those registrations
        /// carry true as the third tuple item.
        /// </summary>
        public static List<eProduct> SupportsServices = new List<eProduct>() { eProduct.AutoMerge, eProduct.AttachmentExtractor };

        // Product's using InitParam's (List<Tuple<Product, eProductType, isService>>)
        private static Dictionary<string, List<Tuple<eProduct, eProductType, bool>>> profileUsageDictionary = null;

        #endregion

        #region static methods

        /// <summary>
        /// Adds product to the usage list of the profile that subkey names. The usage key is the
        /// first segment of key's path joined to the stored profile value, compared ignoring case.
        /// It equals a proxy's ProfileKey only when the stored value is regProfileRoot followed by
        /// the profile name.
        /// </summary>
        private static void _registerProfileProducts(Microsoft.Win32.RegistryKey key, string subkey, eProduct product, eProductType productType, bool isService)
        {
            var computerName = ArrayHelper.FirstItem<string>(key.Name.Split('\\'));

            try
            {
                var k = key.OpenSubKey(subkey, false);

                // The prefix makes usageKey non-empty even when the value is missing. A missing subkey
                // throws here and is swallowed, so that product is just left out.
                var usageKey = computerName + @"\" + k.GetValue(RegKeys.profileKeyName)?.ToString();

                if (!string.IsNullOrWhiteSpace(usageKey))
                {
                    if (!profileUsageDictionary.ContainsKey(usageKey))
                        profileUsageDictionary.Add(usageKey, new List<Tuple<eProduct, eProductType, bool>>());

                    // A product already listed under this key is not added again, so the first
                    // registration wins. A later service registration of the same product keeps
                    // the earlier isService value.
                    if (profileUsageDictionary[usageKey].FirstOrDefault(x => x.Item1 == product) == null)
                        profileUsageDictionary[usageKey].Add(new Tuple<eProduct, eProductType, bool>(product, productType, isService));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the usage dictionary once and returns the same instance afterwards. Reset does
        /// not clear it, so registry changes after the first call are not seen here.
        /// </summary>
        private static Dictionary<string, List<Tuple<eProduct, eProductType, bool>>> initProfileUsageDictionary()
        {
            if (profileUsageDictionary == null)
            {
                profileUsageDictionary = new Dictionary<string, List<Tuple<eProduct, eProductType, bool>>>(StringComparer.OrdinalIgnoreCase);

                Microsoft.Win32.RegistryKey registry = null;
                Microsoft.Win32.RegistryKey profilesKey;

                // Repositories are read in order, current user first. Entries from both hives go
                // into one dictionary, and their keys differ in the hive segment.
                foreach (var registry_ in KnownRepositories)
                {
                    registry = registry_;
                    profilesKey = registry.OpenSubKey(regRoot, false);

                    if (profilesKey == null)
                        continue;

                    var profileNames = profilesKey.GetSubKeyNames();

                    foreach (var pName in profileNames)
                    {
                        //products using profile
                        var product = eProduct.Undefined;
                        var productType = eProductType.standAloneClient;

                        var profileName = pName;

                        // Subkeys are named as product plus type, and the type suffix is matched
                        // ignoring case. Example: "AutoMergeServer" ends with "server", leaving
                        // "AutoMerge" as the product name. A subkey with neither suffix, including
                        // Profiles itself, is skipped, so standAloneClient is never registered.
                        if (profileName.EndsWith(eProductType.client2011.ToString(), StringComparison.OrdinalIgnoreCase))
                            productType = eProductType.client2011;
                        else if (profileName.EndsWith(eProductType.server.ToString(), StringComparison.OrdinalIgnoreCase))
                            productType = eProductType.server;
                        else
                            continue;

                        string name = profileName.Substring(0, profileName.Length - productType.ToString().Length);
                        // The prefix must name an eProduct exactly, with matching case. Otherwise
                        // the subkey is skipped.
                        if (!Enum.TryParse(name, out product))
                            continue;

                        _registerProfileProducts(profilesKey, profileName, product, productType, false);

                        if (SupportsServices.Contains(product))
                        {
                            // Service profiles live under a separate path built from RegKeys and
                            // the same subkey name. Each subkey there is registered as a service
                            // use of this product.
                            Microsoft.Win32.RegistryKey serviceProfilesKey = registry.OpenSubKey(System.IO.Path.Combine(RegKeys.regProductsService, profileName, RegKeys.serviceProfile), false);

                            if (serviceProfilesKey != null)
                            {
                                var serviceProfiles = serviceProfilesKey.GetSubKeyNames();

                                foreach (var serviceProfile in serviceProfiles)
                                {
                                    _registerProfileProducts(serviceProfilesKey, serviceProfile, product, productType, true);
                                }
                            }
                        }
                    }
                }
            }

            return profileUsageDictionary;
        }

        /// <summary>
        /// Built once and cached. profileList is assigned before the try block, so after an
        /// exception the profiles added so far stay cached until Reset.
        /// </summary>
        private static List<InitParamProxy> getRegistryProfiles()
        {
            if (profileList == null)
            {
                profileList = new List<InitParamProxy>();

                try
                {
                    foreach (Microsoft.Win32.RegistryKey key in KnownRepositories)
                    {
                        // Derived the same way as in _registerProfileProducts, so that ProfileKey
                        // can be looked up in the usage dictionary.
                        var computerName = ArrayHelper.FirstItem<string>(key.Name.Split('\\'));
                        // A hive without the Profiles key contributes no profiles.
                        var profiles = key.OpenSubKey(regProfileRoot, false)?.GetSubKeyNames() ?? new string[0];

                        foreach (var profile in profiles)
                        {
                            var profileName = profile;

                            // A profile name present in both hives yields two proxies whose
                            // ProfileKey differs only in the first segment.
                            var param = new InitParamProxy()
                            {
                                ProfileKey = System.IO.Path.Combine(computerName, regProfileRoot, profileName),
                                Source = key
                            };

                            // Built from regProfileRoot and the name alone, without the prefix
                            // that ProfileKey carries.
                            param.InitParameters = new InitParameters(System.IO.Path.Combine(regProfileRoot, profileName) ?? string.Empty, false);

                            // Profiles with no recorded use keep a null usageField, and the Usage
                            // getter then hands out an empty list.
                            if (initProfileUsageDictionary().ContainsKey(param.ProfileKey))
                                param.Usage = initProfileUsageDictionary()[param.ProfileKey];

                            profileList.Add(param);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return profileList;
        }

        /// <summary>
        /// The next getRegistryProfiles call rereads the profiles, but it reuses the cached usage
        /// dictionary.
        /// </summary>
        public static void Reset()
        {
            profileList = null;
        }
        #endregion

        #region Instance

        #region fields

        private ManagedConnection mc;
        private Microsoft.Win32.RegistryKey sourceField;
        private string profileKeyField;
        private List<Tuple<eProduct, eProductType, bool>> usageField;
        private InitParameters initParameterField;

        #endregion

        #region properties

        public ManagedConnection ManagedConnection
        {
            get
            {
                // Created on first access from InitParameters, then reused for the life of this
                // proxy.
                if (mc == null)
                    mc = ManagedConnection.GetIsolatedManagedConnection(true, true, InitParameters);

                return mc;
            }
        }
        public Microsoft.Win32.RegistryKey Source
        {
            get { return sourceField; }
            set { sourceField = value; }
        }
        public string ProfileKey
        {
            get { return profileKeyField; }
            set { profileKeyField = value; }
        }
        public List<Tuple<eProduct, eProductType, bool>> Usage
        {
            // When unset, each call returns a new empty list, so items added to it are not kept.
            get { return usageField != null ? usageField : new List<Tuple<eProduct, eProductType, bool>>(); }
            set { usageField = value; }
        }
        public List<eProduct> UsedInProducts
        {
            get
            {
                // Distinct works on whole tuples before the product is taken, and the order is by
                // product name as text, not by enum value.
                return Usage?.Distinct().Select(x => x.Item1).OrderBy(x => x.ToString()).ToList() ?? new List<eProduct>();
            }
        }

        public InitParameters InitParameters
        {
            get
            {
                // Used only when nothing was assigned: built from regProfileRoot and ProfileKey.
                // It stays null while ProfileKey is blank, and the helper properties below then
                // throw NullReferenceException.
                if (initParameterField == null && !string.IsNullOrWhiteSpace(ProfileKey))
                    initParameterField = new InitParameters(regProfileRoot + @"\" + ProfileKey, false);

                return initParameterField;
            }
            set { initParameterField = value; }
        }

        #region helper
        public string CrmDiscoveryName => InitParameters.CrmDiscoveryName;

        public string ProfileName => InitParameters.ProfileName;

        public string OrganisationName => InitParameters.OrganisationName;

        public string OrganisationFriendlyName => InitParameters.OrganisationFriendlyName;

        public string UserName => InitParameters.UserName;

        public InitParameters.eConnectionType ConnectionType => InitParameters.GetExplicitConnectionType();

        #endregion

        /// <summary>
        /// True once any product has been recorded for this profile.
        /// </summary>
        public bool InUse => UsedInProducts.Count > 0;

        /// <summary>
        /// Groups the cached proxies by OrganisationFriendlyName, comparing keys ordinally and
        /// case-sensitively. ToDictionary throws on a null key, so every profile needs a non-null
        /// friendly name here.
        /// </summary>
        public static Dictionary<string, List<InitParamProxy>> GroupByOrganisationFriendlyName()
        {
            var list = getRegistryProfiles();

            if (list == null)
                return null;

            return list.Select(x => x)
                .GroupBy(x => x.OrganisationFriendlyName)
                .ToDictionary(x => x.Key, x => x.ToList());
        }

        /// <summary>
        /// Returns a new list on each call, but its proxies are the cached instances, so changes
        /// made to them are seen by later callers.
        /// </summary>
        public static List<InitParamProxy> FetchProfiles()
        {
            var list = getRegistryProfiles();

            return list?.Select(x => x).ToList();
        }
        #endregion
        #endregion
    }

}
