using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Microsoft.Win32;

using System.Data.SqlClient;
using System.Data.SqlTypes;

using System.Xml.XPath;

using ALVORIA.CrmDataProvider.Titan;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.Titan
{
    /// <summary>
    /// Retrieve information about applications and product
    /// </summary>
    public class InstalledProducts
    {

        /// <summary>
        /// product information struct
        /// </summary>
        public struct ProductInfo
        {
            /// <summary>
            /// activeProfile and applicationPath are null when the product has no active profile.
            /// </summary>
            public eProduct  product;
            public eProductType type;
            public string productDisplayName;
            public string registryRoot;
            public string activeProfile;
            public string applicationPath;
        }

        public static ProductInfo GetInfo(eProduct inProduct, eProductType inType) {

            
            //perform login and store product changes at the end!
            eProduct prod = ManagedConnection.Instance.Product;
            // The current product and type are saved so they can be put back after the lookup
            // below.
            eProductType type = ManagedConnection.Instance.ProductType;

            //loop thru available product classes
            Array availableProducts = Enum.GetValues(typeof(eProduct));
            Array availableTypes = Enum.GetValues(typeof(eProductType));

            //define product informations for summery
            ProductInfo res = new ProductInfo();
            ManagedConnection mc = ManagedConnection.GetManagedConnection(inProduct, inType);
            res.product = inProduct;
            // Casts through int, so eProductDisplayName must use the same numeric values as
            // eProduct.
            res.productDisplayName = ((eProductDisplayName)(int)inProduct).ToString();
            res.type = inType;
            // These static values are read after GetManagedConnection, so they must stay below
            // that call.
            res.registryRoot = DPRegistryController.ApplicationRegistryRoot;


            res.activeProfile = DPRegistryController.ActiveProfile;
            res.applicationPath = DPRegistryController.ApplicationInstallationPath;

            //reset the product information
            ManagedConnection.Instance.Product = prod;
            ManagedConnection.Instance.ProductType = type;

            // An empty active profile is normalized so both profile and path are null, while the
            // product fields stay filled.
            if (!string.IsNullOrEmpty(res.activeProfile)) return res;

            res.activeProfile = null;
            res.applicationPath = null;

            return res;
        }

        /// <summary>
        /// Will receive all installed Applications using the Registry Settings
        /// </summary>
        /// <returns></returns>
        public static List<ProductInfo> ToList() {

            //define product informations for summery
            List<ProductInfo> res;

            //perform login and store product changes at the end!
            eProduct prod = ManagedConnection.Instance.Product;
            // The current product and type are saved so they can be put back once every
            // combination has been tried.
            eProductType type = ManagedConnection.Instance.ProductType;

            //define product informations for summery
            res = new List<ProductInfo>();

            //loop thru available product classes
            Array availableProducts = Enum.GetValues(typeof(eProduct));
            // Every product is tried with every type, for example 3 products and 2 types give 6
            // lookups.
            Array availableTypes = Enum.GetValues(typeof(eProductType));

            //Valide products
            foreach (int column in availableProducts)
            {

                //validate types
                foreach (int type_idx in availableTypes)
                {

                    //try to receive the connection to the application
                    try
                    {
                        //define product informations for summery
                        ProductInfo pinfo = new ProductInfo();

                        // ProbingInstalledProducts is switched on only around GetManagedConnection; any exception in
                        // this block skips the combination silently.
                        DPRegistryController.ProbingInstalledProducts = true;
                        ManagedConnection mc = ManagedConnection.GetManagedConnection((eProduct)column, (eProductType)type_idx);
                        DPRegistryController.ProbingInstalledProducts = false;

                        pinfo.product = (eProduct)column;
                        pinfo.productDisplayName = ((eProductDisplayName)column).ToString();
                        pinfo.type = (eProductType)type_idx;
                        pinfo.registryRoot = DPRegistryController.ApplicationRegistryRoot;
                        pinfo.activeProfile = DPRegistryController.ActiveProfile;
                        pinfo.applicationPath = DPRegistryController.ApplicationInstallationPath;

                        // Only combinations with a non-empty active profile are listed, so the
                        // result can be empty but never null.
                        if (!string.IsNullOrEmpty(pinfo.activeProfile)) res.Add(pinfo);
                    }

                    catch { }
                }
            }

            //reset the product information
            ManagedConnection.Instance.Product = prod;
            ManagedConnection.Instance.ProductType = type;

            return res;
        }

    }

}
