using System;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    /// <summary>
    /// ADA library configuration client
    /// </summary>
    public class AdalSettings
    {
        /// <summary>
        /// All values are read from the config on every access; nothing is cached here.
        /// </summary>
        JsonConfig _cnfg;
        /// <summary>
        /// Initializes adal settings instance
        /// </summary>
        /// <param name="inCnfg">The in CNFG.</param>
        internal AdalSettings(JsonConfig inCnfg)
        {
            _cnfg = inCnfg;
        }

        /// <summary>
        /// Gets the disco template.
        /// </summary>
        /// <value>
        /// The disco template.
        /// </value>
        public string DiscoTemplate
        {
            get
            {
                return _cnfg._discoTemplate;
            }
        }

        /// <summary>
        /// Gets the organization service SVC.
        /// </summary>
        /// <value>
        /// The organization service SVC.
        /// </value>
        public string OrgServiceSvc
        {
            get
            {
                return _cnfg._orgServiceSvc;
            }
        }

        /// <summary>
        /// Gets the organization service template.
        /// </summary>
        /// <value>
        /// The organization service template.
        /// </value>
        public string OrgServiceTemplate
        {
            get
            {
                // The template and the service path are concatenated, e.g. template "X/" plus svc
                // "Org.svc" gives "X/Org.svc".
                return _cnfg._orgServiceTemplate + _cnfg._orgServiceSvc;
            }
        }

        /// <summary>
        /// Gets the government organization service template.
        /// </summary>
        /// <value>
        /// The government organization service template.
        /// </value>
        public string GovOrgServiceTemplate
        {
            get
            {

                // The government template ignores the configured template and starts from format
                // slots {2}{3}, so callers must pass at least four format arguments.
                return "{2}{3}" + _cnfg._orgServiceSvc;
            }
        }

        /// <summary>
        /// Gets the AADInstance
        /// </summary>
        /// <value>
        /// The Uri AADInstance
        /// </value>
        public string AADInstance
        {
            get
            {
                return _cnfg._aadInstance;
            }
        }

        /// <summary>
        /// Gets the default common login endpoint.
        /// </summary>  
        /// <value>
        /// The default common login endpoint.
        /// </value>
        public string DefaultCommonLoginEndpoint
        {
            get
            {
                return _cnfg._defaultCommonLoginEndpoint;
            }
        }

        /// <summary>
        /// Gets the SDK client version.
        /// </summary>
        /// <value>
        /// The SDK client version.
        /// </value>
        public string SdkClientVersion
        {
            get
            {
                return _cnfg._sdkClientVersion;
            }
        }

        /// <summary>
        /// Gets the ADAL client identifier.
        /// <!--https://msdn.microsoft.com/library/jj665699.aspx-->
        /// </summary>
        /// <value>
        /// The ADAL client identifier.
        /// </value>
        public string ClientId
        {
            get
            {
                return _cnfg._clientId;
            }
        }

        /// <summary>
        /// Gets the redirect URI.
        /// </summary>
        /// <value>
        /// The redirect URI.
        /// </value>
        public string RedirectUri
        {
            get
            {
                return _cnfg._redirectUri;
            }
        }

        /// <summary>
        /// Gets the ADAL client web application identifier.
        /// <!--https://msdn.microsoft.com/library/dn904054.aspx-->
        /// </summary>
        /// <value>
        /// The ADAL client web application identifier.
        /// </value>
        public string ClientWebAppId
        {
            get
            {
                return _cnfg._clientWebAppId;
            }
        }

        /// <summary>
        /// Gets the client web application key.
        /// </summary>
        /// <value>
        /// The client web application key.
        /// </value>
        public string ClientWebAppKey
        {
            get
            {
                return _cnfg._clientWebAppKey;
            }
        }
    }
}
