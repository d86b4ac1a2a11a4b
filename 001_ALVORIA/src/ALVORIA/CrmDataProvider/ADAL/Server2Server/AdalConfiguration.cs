/*
 * Keeps one AAD settings object per product in a static cache and builds the OAuth authorize URI
 * from the cached client id. Callers can seed or replace an entry through PresetConfiguration or
 * AddConfiguration, or clear it with a null preset. The singleton indexer fills missing entries on
 * first read by trying the online, local and default JSON sources in that order.
 * CreateAuthorizationUri reads the client id through that indexer, so calling it may load
 * configuration.
 */
namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    using System;
    using ALVORIA.CrmDataProvider.Titan.Settings;
    using System.Collections.Generic;
    using Microsoft.IdentityModel.Clients.ActiveDirectory;


    /// <summary>
    /// Contains values that used to configure the client to communicate with AAD.
    /// </summary>
    public sealed class AdalConfiguration
    {
        public delegate string RetrieveDebugSettings();

        private static RetrieveDebugSettings _retrieveDebug;

        public static event RetrieveDebugSettings OnRetrieveDebugSettings
        {
            add
            {
                RetrieveDebugSettings current = _retrieveDebug;
                RetrieveDebugSettings d;
                // Combines against a snapshot and retries until CompareExchange confirms no other
                // thread replaced the field meanwhile, so concurrent subscriptions are not lost
                // without taking a lock.
                do
                {
                    d = current;
                    RetrieveDebugSettings comparand = (RetrieveDebugSettings)System.Delegate.Combine(d, value);
                    current = System.Threading.Interlocked.CompareExchange<RetrieveDebugSettings>(ref _retrieveDebug, comparand, d);
                } while (current != d);
            }
            remove
            {
                RetrieveDebugSettings current = _retrieveDebug;
                RetrieveDebugSettings d;
                // Same compare-and-retry loop as add, so a concurrent removal and addition cannot
                // overwrite each other.
                do
                {
                    d = current;
                    RetrieveDebugSettings comparand = (RetrieveDebugSettings)System.Delegate.Remove(d, value);
                    current = System.Threading.Interlocked.CompareExchange<RetrieveDebugSettings>(ref _retrieveDebug, comparand, d);
                } while (current != d);
            }
        }

        /// <summary>
        /// Shared by every instance and static method, keyed by product; entries come from the
        /// preset methods or from the indexer's first read.
        /// </summary>
        private static Dictionary<eProduct, AdalSettings> _cnfgs = new Dictionary<eProduct, AdalSettings>();

        public static void PresetConfiguration(eProduct inProduct, JsonConfig inConfig)
        {
            PresetConfiguration(inProduct, new AdalSettings(inConfig));
        }

        public static void PresetConfiguration(eProduct inProduct, AdalSettings inPreset)
        {
            // A null preset removes the cached entry, so the next indexer read reloads it from the
            // JSON sources.
            if (inPreset==null)
            {
                if (_cnfgs.ContainsKey(inProduct))
                    _cnfgs.Remove(inProduct);
                return;
            }
            // Adding a null placeholder and then assigning leaves one entry per product,
            // overwriting any earlier one.
            if (!_cnfgs.ContainsKey(inProduct))
                _cnfgs.Add(inProduct, null);
            _cnfgs[inProduct] = inPreset;
        }


        private static readonly Lazy<AdalConfiguration> lazy =
        new Lazy<AdalConfiguration>(() => new AdalConfiguration());

        private static object padlock = new object();


        public static AdalConfiguration Instance { get { return lazy.Value; } }

        public AdalSettings this[eProduct index]
        {
            get
            {
                lock(padlock)
                {
                    // Each product is resolved once: online config, else local, else default, and
                    // the result is cached until a null preset clears it.
                    if (!_cnfgs.ContainsKey(index))
                    {
                        var set = JsonConfig.OnlineConfig(index);
                        if (set==null)
                            set = JsonConfig.LocalConfig(index);
                        if (set==null)
                            set=JsonConfig.DefaultConfig(index);
                        _cnfgs.Add(index,new AdalSettings(set));
                    }
                    return _cnfgs[index];
                }
            }
        }


        /// <summary>
        /// Creates the URI that can be used to generate an authorization_code.
        /// </summary>
        /// <returns>Authorization URI</returns>
        public static Uri CreateAuthorizationUri(eProduct inProduct, string inResource, string inRedirectUri)
        {
            var reqParams = CreateAuthorizationRequest(inProduct, inResource, inRedirectUri);
            var authorizationUri = new Uri(new Uri(Constants.IssuerUri), Constants.OAuthAuthorizeEndpoint + reqParams);
            return new Uri(HttpHelper.CheckForExtraQueryParameter(authorizationUri.AbsoluteUri));
        }

        private static RequestParameters CreateAuthorizationRequest(eProduct inProduct, string inResource, string inRedirectUri)
        {
            // The request asks for an authorization code with account selection and form_post
            // delivery to the given redirect URI.
            var rp = new RequestParameters(inResource, new ClientKey(Instance[inProduct].ClientId))
            {
                [AdalIdHelper.OAuth2ResponseType] = AdalIdHelper.OAuth2Code,
                [AdalIdHelper.OAuth2Prompt] = AdalIdHelper.OAuth2Prompt_Select_Account,
                [AdalIdHelper.OAuth2RedirectUri] = inRedirectUri,
                [AdalIdHelper.OAuth2ResponseMode] = AdalIdHelper.OAuth2ResponseMode_FormPost
            };
            // Applies any extra query parameters to the request before it is appended to the
            // authorize endpoint.
            AdalIdHelper.AddAsQueryParameters(rp);
            return rp;
        }



        private static void AddConfig(eProduct inProduct,string inSettingsString)
        {
            if (!_cnfgs.ContainsKey(inProduct))
                _cnfgs.Add(inProduct, null);
            // The settings string is turned into a JsonConfig through that type's explicit
            // conversion.
            var resultset = (JsonConfig)inSettingsString;
            _cnfgs[inProduct] = new AdalSettings(resultset);
        }

        public static void AddConfiguration(eProduct inProduct, string inSettingsString)
        {
            AddConfig(inProduct, inSettingsString);
        }

    }





}
