using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.DPController
{
    /// <summary>
    /// Reads and writes the values of the active registry root (a connection profile or an
    /// application key) in the current user's hive, falling back to the machine's. Each
    /// application has its key under InitParamProxy.regRoot named product + product type, which
    /// names its active profile.
    /// </summary>
    public class DPRegistryController
    {
        public enum eRegKeys
        {
            CrmCertificatePath, CrmConnectionType, CrmDiscoveryName, CrmDomain, CrmPassWord, CrmServerName, CrmUseHttps,
            CrmUseIntegratedSecurity, CrmUserName, CustomClientId, CustomClientSecret, Description, DisableDefaultProxy,
            DiscoveryCrmServiceUrl, DiscoveryMetabaseServiceUrl, GraphTenantId, HttpsDiscovery, IFDPassword, IFDUserName,
            LastUpdateAdalCRM, LastUpdateAdalGlobalDisco, LastUpdateAdalSP, NLB, NLBEndPointUrl, OrganisationFriendlyName,
            OrganisationName, OrganizationID, OverrideEndpointType, PerUserFieldName, ProxyCrmDomain, ProxyCrmPassWord,
            ProxyCrmUserName, ProxyUrl, ProxyWPAC, RetryOnConnectionFailed, SDKLevel, Server2ServerConnection,
            Server2ServerConnectionDisco, Server2ServerEnabled, Server2ServerSharepointConnection, Server2ServerSharepointEnabled,
            ShowErrorDialog, TimeOut, ToolingConnectionEnabled, ToolingConnectionString, UAGADFSUrl, UseLocalDiscovery,
            UseWebProxy, Version, isMSO365, proxyIntegratedSecurity
        }

        public enum eRegHives { CurrentUser, LocalMachine }

        public const string c_CrmSolutionFolder = "CrmSolution";
        public const string c_ResourcesBaseFolder_DataStructures = "DataStructures";
        private const string c_InstallationPathValue = "InstallationPath";
        private const string c_SwapProfileValue = "SwapProfile";

        private static readonly Dictionary<Guid, DPRegistryController> instances = new Dictionary<Guid, DPRegistryController>();
        private static DPRegistryController instance;

        /// <summary>
        /// Set while installed products are probed.
        /// </summary>
        public static bool ProbingInstalledProducts;

        public static DPRegistryController Instance
        {
            get
            {
                // The controller belongs to the active connection, which activates its own when it
                // is first made; made here first, it would be replaced while a caller still used it.
                if (instance == null)
                    GC.KeepAlive(ManagedConnection.Instance);
                return instance;
            }
        }

        /// <summary>
        /// Makes the controller of the connection instance the active one; Guid.Empty starts a
        /// new one.
        /// </summary>
        public static void ActivateInstance(Guid inInstanceID)
        {
            lock (instances)
            {
                if (inInstanceID == Guid.Empty || !instances.TryGetValue(inInstanceID, out instance))
                {
                    instance = new DPRegistryController();
                    if (inInstanceID != Guid.Empty)
                        instances.Add(inInstanceID, instance);
                }
            }
        }

        /// <summary>
        /// The registry path (below the hive) the values are read from and written to.
        /// </summary>
        public string RegistryRoot { get; set; }

        /// <summary>
        /// While set, reads do not create the root key.
        /// </summary>
        public bool SuspendRootCreate { get; set; }

        /// <summary>
        /// The hive the last value was found in, null when it was found in neither.
        /// </summary>
        public RegistryHive? lastKeyReadHive { get; private set; }

        public string ReadRegistryKey(eRegKeys inKey, string inDefault)
        {
            return ReadRegistryKey(inKey.ToString(), inDefault);
        }

        public string ReadRegistryKey(string inKey)
        {
            return ReadRegistryKey(inKey, null);
        }

        public string ReadRegistryKey(string inKey, string inDefault)
        {
            string value = ReadValue(Registry.CurrentUser, RegistryRoot, inKey);
            if (value != null)
            {
                lastKeyReadHive = RegistryHive.CurrentUser;
                return value;
            }
            value = ReadValue(Registry.LocalMachine, RegistryRoot, inKey);
            lastKeyReadHive = value != null ? RegistryHive.LocalMachine : (RegistryHive?)null;
            if (value == null && !SuspendRootCreate && !string.IsNullOrEmpty(RegistryRoot))
                Registry.CurrentUser.CreateSubKey(RegistryRoot)?.Close();
            return value ?? inDefault;
        }

        /// <summary>
        /// Reads a value of the machine's hive below inRoot, or below RegistryRoot when inRoot is null.
        /// </summary>
        public string ReadRegistryKeyLocalMachine(string inKey, string inRoot)
        {
            return ReadValue(Registry.LocalMachine, inRoot ?? RegistryRoot, inKey);
        }

        public string ReadRegistryKeyLocalMachine(eRegKeys inKey, string inRoot)
        {
            return ReadRegistryKeyLocalMachine(inKey.ToString(), inRoot);
        }

        /// <summary>
        /// All values of RegistryRoot whose names start with the prefix.
        /// </summary>
        public Dictionary<string, string> ReadRegistryKeys(string inPrefix)
        {
            var result = new Dictionary<string, string>();
            foreach (RegistryKey hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                using (RegistryKey key = string.IsNullOrEmpty(RegistryRoot) ? null : hive.OpenSubKey(RegistryRoot, false))
                {
                    if (key == null)
                        continue;
                    foreach (string name in key.GetValueNames().Where(n => n.StartsWith(inPrefix)))
                        result[name] = key.GetValue(name)?.ToString();
                }
            }
            return result;
        }

        public void WriteRegistryKey(eRegKeys inKey, string inValue)
        {
            WriteRegistryKey(inKey.ToString(), inValue);
        }

        public void WriteRegistryKey(string inKey, string inValue)
        {
            WriteValue(Registry.CurrentUser, RegistryRoot, inKey, inValue);
        }

        public void WriteRegistryKeyLocalMachine(eRegKeys inKey, string inValue)
        {
            WriteRegistryKeyLocalMachine(inKey.ToString(), inValue, null);
        }

        /// <summary>
        /// Writes a value of the machine's hive below inRoot, or below RegistryRoot when inRoot is null.
        /// </summary>
        public void WriteRegistryKeyLocalMachine(string inKey, string inValue, string inRoot)
        {
            WriteValue(Registry.LocalMachine, inRoot ?? RegistryRoot, inKey, inValue);
        }

        /// <summary>
        /// Deletes RegistryRoot with its subkeys from both hives; inParent must contain it.
        /// </summary>
        public void DeleteRegistryKey(string inParent)
        {
            if (string.IsNullOrEmpty(RegistryRoot) || !RegistryRoot.StartsWith(inParent ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                return;
            foreach (RegistryKey hive in new[] { Registry.CurrentUser, Registry.LocalMachine })
                hive.DeleteSubKeyTree(RegistryRoot, false);
        }

        private static string ReadValue(RegistryKey inHive, string inRoot, string inKey)
        {
            if (string.IsNullOrEmpty(inRoot))
                return null;
            // Keys stay open: under Mono closing a key breaks every other open handle on it.
            return inHive.OpenSubKey(inRoot, false)?.GetValue(inKey)?.ToString();
        }

        private static void WriteValue(RegistryKey inHive, string inRoot, string inKey, string inValue)
        {
            inHive.CreateSubKey(inRoot).SetValue(inKey, inValue ?? string.Empty);
        }

        /// <summary>
        /// The product of the active connection.
        /// </summary>
        public static eProduct Product
        {
            get { return ManagedConnection.Instance.Product; }
            set { ManagedConnection.Instance.Product = value; }
        }

        public static eProductType ProductType
        {
            get { return ManagedConnection.Instance.ProductType; }
            set { ManagedConnection.Instance.ProductType = value; }
        }

        public static string ProfilesRegistryRoot
        {
            get { return InitParamProxy.regProfileRoot; }
        }

        public static string ApplicationRegistryRoot
        {
            get { return ApplicationRegistryRootByProduct(Product, ProductType); }
        }

        public static string ApplicationRegistryRootByProduct(eProduct inProduct, eProductType inType)
        {
            return InitParamProxy.regRoot + @"\" + inProduct + inType;
        }

        /// <summary>
        /// The application key of a product, without touching the active product.
        /// </summary>
        public static string ApplicationRegistryRootVolatile(eProduct inProduct, eProductType inType)
        {
            return ApplicationRegistryRootByProduct(inProduct, inType);
        }

        public static string GetApplicationRegistryRootUser()
        {
            return ApplicationRegistryRoot;
        }

        public static string GetApplicationRegistryRootMachine()
        {
            return ApplicationRegistryRoot;
        }

        public static string ApplicationInstallationPath
        {
            get { return ApplicationInstallationPathByProduct(Product, ProductType); }
        }

        /// <summary>
        /// The installation path the setup wrote to the application key, else the folder of this
        /// library.
        /// </summary>
        public static string ApplicationInstallationPathByProduct(eProduct inProduct, eProductType inType)
        {
            return ApplicationInstallationPathVolatile(inProduct, inType)
                ?? Path.GetDirectoryName(typeof(DPRegistryController).Assembly.Location);
        }

        /// <summary>
        /// The installation path the setup wrote to the application key, or null.
        /// </summary>
        public static string ApplicationInstallationPathVolatile(eProduct inProduct, eProductType inType)
        {
            string root = ApplicationRegistryRootByProduct(inProduct, inType);
            return ReadValue(Registry.LocalMachine, root, c_InstallationPathValue) ?? ReadValue(Registry.CurrentUser, root, c_InstallationPathValue);
        }

        /// <summary>
        /// The profile the application uses: the user's choice before the machine's.
        /// </summary>
        public static string ActiveProfile
        {
            get
            {
                string root = ApplicationRegistryRoot;
                return ReadValue(Registry.CurrentUser, root, RegKeys.profileKeyName) ?? ReadValue(Registry.LocalMachine, root, RegKeys.profileKeyName);
            }
        }

        /// <summary>
        /// Makes the profile the machine's active one for the application.
        /// </summary>
        public static void SetMachineActiveProfile(string inProfile)
        {
            WriteValue(Registry.LocalMachine, ApplicationRegistryRoot, RegKeys.profileKeyName, inProfile);
        }

        /// <summary>
        /// Makes the profile the user's active one for the application.
        /// </summary>
        public static void SetUserActiveProfile(string inProfile)
        {
            WriteValue(Registry.CurrentUser, ApplicationRegistryRoot, RegKeys.profileKeyName, inProfile);
        }

        /// <summary>
        /// The alternative profile the login dialog offers.
        /// </summary>
        public static string SwapProfile
        {
            get { return ReadValue(Registry.CurrentUser, ApplicationRegistryRoot, c_SwapProfileValue); }
        }

        public static void SetSwapProfile(string inProfile)
        {
            WriteValue(Registry.CurrentUser, ApplicationRegistryRoot, c_SwapProfileValue, inProfile);
        }

        /// <summary>
        /// Imports a regedit export: each [HKLM\...] or [HKCU\...] section with its "name"="value"
        /// lines goes through RegistryImporter.
        /// </summary>
        public static void ImportRegeditFile(string inFileName)
        {
            string section = null;
            var sectionValues = new Dictionary<string, string>();
            foreach (string rawLine in File.ReadAllLines(inFileName).Concat(new[] { "[]" }))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (section != null)
                        new RegistryImporter().ImportKeys(sectionValues, section);
                    section = line.Length > 2 ? line : null;
                    sectionValues = new Dictionary<string, string>();
                }
                else if (section != null && line.StartsWith("\"") && line.Contains("\"=\""))
                {
                    int split = line.IndexOf("\"=\"");
                    sectionValues[line.Substring(1, split - 1)] = line.Substring(split + 3).TrimEnd('"').Replace(@"\\", @"\");
                }
            }
        }
    }
}

namespace ALVORIA.CrmDataProvider
{
    /// <summary>
    /// The value and key names of the application keys below InitParamProxy.regRoot.
    /// </summary>
    public static class RegKeys
    {
        public const string profileKeyName = "ActiveProfile";
        public const string regProductsService = @"Software\ALVORIA\CrmDataProvider\Services";
        public const string serviceProfile = "Profiles";
    }
}
