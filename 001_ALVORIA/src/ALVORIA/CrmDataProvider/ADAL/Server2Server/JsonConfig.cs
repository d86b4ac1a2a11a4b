/*
 * Builds connection settings for an online organization service (discovery and organization
 * service addresses, sign-in endpoints, client ids) from one of three sources. LocalConfig reads a
 * per-product JSON string from a registry value under the local machine hive. OnlineConfig fetches
 * that JSON over HTTP and writes it to the same registry value, so a later LocalConfig call finds
 * it. DefaultConfig parses the built-in JSON. Every path parses through the explicit string
 * conversion and then sets the product, and all registry access shares one cached static key.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Net.Http;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Tooling.Connector;
using Microsoft.Win32;
using ALVORIA.CrmDataProvider;
using NORVIRA;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    public class JsonConfig
    {
        /// <summary>
        /// Not part of the parsed JSON, so each factory sets it after the conversion; it stays
        /// Undefined otherwise.
        /// </summary>
        private eProduct _product = eProduct.Undefined;

        /// <summary>
        /// Maps JSON keys to the public properties by name, which is why the property names carry
        /// the underscore that the keys use.
        /// </summary>
        private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(JsonConfig));
        /// <summary>
        /// The product name fills {0}, so the instance name is ALVORIA followed by the product's
        /// enum name.
        /// </summary>
        private static string _uriRestTemplate = "https://services.crm5.dynamics.com/api/discovery/v1.0/Instances(UniqueName='ALVORIA{0}')";
        private static string regRoot = @"Software\\ALVORIA\\";
        /// <summary>
        /// Fallback JSON parsed by DefaultConfig; its keys must match the property names exactly,
        /// or those properties stay null.
        /// </summary>
        private static string _defCon = "{" +
                    "\"_discoTemplate\":\"https://disco.crm5.dynamics.com/XRMServices/2011/Discovery.svc\"," +
                    "\"_orgServiceSvc\":\"XRMServices/2011/Organization.svc\"," +
                    "\"_orgServiceTemplate\":\"https://{0}/XRMServices/2011/Organization.svc\"," +
                    "\"_aadInstance\":\"https://login.microsoftonline.com/{0}\"," +
                    "\"_defaultCommonLoginEndpoint\":\"{1}common\"," +
                    "\"_sdkClientVersion\":\"8.2\"," +
                    "\"_clientId\":\"YOUR_CLIENT_ID\"," +
                    "\"_redirectUri\":\"https://login.microsoftonline.com/organizations/oauth2/nativeclient\"," +
                    "\"_clientWebAppId\":\"YOUR_CLIENT_WEB_APP_ID\"," +
                    "\"_clientWebAppKey\":\"YOUR_CLIENT_WEB_APP_KEY\"" +
                    "}";
        /// <summary>
        /// Shared by every call; _registryPathRW is read only by RegistryPath and is set nowhere in
        /// this class.
        /// </summary>
        private static RegistryKey _registryPath = null;
        private static bool _registryPathRW = false;

        public string _discoTemplate { get; set; }
        public string _orgServiceSvc { get; set; }
        public string _orgServiceTemplate { get; set; }
        public string _aadInstance { get; set; }
        public string _defaultCommonLoginEndpoint { get; set; }
        public string _sdkClientVersion { get; set; }
        public string _clientId { get; set; }
        public string _redirectUri { get; set; }
        public string _clientWebAppId { get; set; }
        public string _clientWebAppKey { get; set; }

        /// <summary>
        /// Throws if the text is not valid JSON for this type; LocalConfig does not catch this,
        /// while OnlineConfig's catch turns it into a null result.
        /// </summary>
        public static explicit operator JsonConfig(string inJson)
        {
            return (JsonConfig)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }

        /// <summary>
        /// Returns null when the registry key or value is missing or empty.
        /// </summary>
        public static JsonConfig LocalConfig(eProduct inProduct)
        {
            string o = LoadConfigString(inProduct);
            if (o != null)
            {
                JsonConfig jc = (JsonConfig)o;
                jc._product = inProduct;
                return jc;
            }
            return null;
        }

        public static JsonConfig DefaultConfig(eProduct inProduct)
        {
            JsonConfig jc = (JsonConfig)_defCon;
            jc._product = inProduct;
            return jc;
        }

        /// <summary>
        /// The instance name is built from the product's enum name, so renaming an enum member
        /// changes the requested URL; any failure (network, bad JSON) returns null.
        /// </summary>
        public static JsonConfig OnlineConfig(eProduct inProduct)
        {
            try
            {
                ALVORIA.CrmDataProvider.HttpRequest.ALVORIAJsonHttpRequest o = new ALVORIA.CrmDataProvider.HttpRequest.ALVORIAJsonHttpRequest(new Uri(string.Format(_uriRestTemplate, inProduct.ToString())), NORVIRA.SharePointConnection.SupportedRESTCommands.GET, null);
                Tuple<string, string> p = o.ExecuteRequest<string>(null);
                if (p.Item1 != null)
                {
                    // The raw response is saved before it is parsed, so it reaches the registry
                    // even if parsing then throws.
                    SaveConfigString(inProduct, p.Item1);
                    JsonConfig jc = (JsonConfig)p.Item1;
                    jc._product = inProduct;
                    return jc;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Opens the key read-only or writable. When writing is requested on a cached key, it drops
        /// the cache and recurses once, and the null cache makes the second pass reopen the key
        /// with write access.
        /// </summary>
        private static RegistryKey RegistryPath(bool inWriteAccess = false)
        {
            if (_registryPath == null)
            {
                _registryPath = Registry.LocalMachine.OpenSubKey(regRoot, inWriteAccess);
            }
            else
            {
                if (inWriteAccess && !_registryPathRW)
                {
                    _registryPath = null;
                    return RegistryPath(inWriteAccess);
                }
            }
            return _registryPath;
        }

        private static string LoadConfigString(eProduct inProduct)
        {
            string rv = null;
            try
            {
                // The empty-string default makes a missing value fall through to null; if the key
                // itself cannot be opened, the null key throws and the catch returns null.
                string o = RegistryPath(false).GetValue(inProduct.ToString() + "JsonConfig", string.Empty).ToString();
                if (!string.IsNullOrEmpty(rv = o))
                {
                    return rv;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Errors such as lacking write rights to the local machine hive are swallowed, leaving the
        /// cache unwritten.
        /// </summary>
        private static void SaveConfigString(eProduct inProduct, string inValue)
        {
            try
            {
                RegistryPath(true).SetValue(inProduct.ToString() + "JsonConfig", inValue);
            }
            catch { }
        }
    }
}
