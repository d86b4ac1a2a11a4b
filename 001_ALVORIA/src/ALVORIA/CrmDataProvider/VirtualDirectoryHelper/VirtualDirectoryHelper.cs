using System;
using System.Linq;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Titan.Settings;
using Microsoft.Web.Administration;

namespace ALVORIA.CrmDataProvider.VirtualDirectoryHelper
{
    /// <summary>
    /// The product's default web page on the local web server: one site and one application pool
    /// per product, both named after the product and its type, serving the installation folder.
    /// </summary>
    public static class VirtualDirectoryHelper
    {
        /// <summary>
        /// Name of the site and pool of a product; the registry's product when none is given.
        /// </summary>
        private static string WebSiteName(eProduct? inProduct)
        {
            return (inProduct ?? DPRegistryController.Product).ToString() + DPRegistryController.ProductType.ToString();
        }

        /// <summary>
        /// The port of the product's default page, or -1 when there is none.
        /// </summary>
        public static int CheckProductDefaultPageExists(eProduct? inProduct = null)
        {
            using (var serverManager = new ServerManager())
            {
                var site = serverManager.Sites[WebSiteName(inProduct)];
                return site == null ? -1 : site.Port;
            }
        }

        /// <summary>
        /// Creates the product's default page on the port, with its own application pool. An existing
        /// page of the product is replaced only when inOverwrite is set; otherwise creating it throws.
        /// </summary>
        public static void CreateProductDefaultPage(int inPort, bool inOverwrite, eProduct? inProduct = null)
        {
            string name = WebSiteName(inProduct);
            using (var serverManager = new ServerManager())
            {
                if (inOverwrite && serverManager.Sites[name] != null)
                    serverManager.Sites.Remove(serverManager.Sites[name]);
                var site = serverManager.Sites.Add(name, DPRegistryController.ApplicationInstallationPathVolatile(inProduct ?? DPRegistryController.Product, DPRegistryController.ProductType), inPort);
                if (serverManager.ApplicationPools[name] == null)
                    serverManager.ApplicationPools.Add(name);
                site.ApplicationPoolName = name;
                serverManager.CommitChanges();
            }
        }

        /// <summary>
        /// The application pool of the named site, or null when the site or its pool is missing.
        /// </summary>
        public static ApplicationPool GetAppPoolForWebSite(string inWebSiteName)
        {
            using (var serverManager = new ServerManager())
            {
                var site = serverManager.Sites[inWebSiteName];
                return site == null ? null : serverManager.ApplicationPools[site.ApplicationPoolName ?? inWebSiteName];
            }
        }

        /// <summary>
        /// Removes the named site and its pool; false when there is no such site.
        /// </summary>
        public static bool RemoveWebSite(string inWebSiteName)
        {
            using (var serverManager = new ServerManager())
            {
                var site = serverManager.Sites[inWebSiteName];
                if (site == null)
                    return false;
                serverManager.Sites.Remove(site);
                var pool = serverManager.ApplicationPools[site.ApplicationPoolName ?? inWebSiteName];
                // A pool still used by another site stays.
                if (pool != null && !serverManager.Sites.Any(s => s.ApplicationPoolName == pool.Name))
                    serverManager.ApplicationPools.Remove(pool);
                serverManager.CommitChanges();
                return true;
            }
        }
    }
}
