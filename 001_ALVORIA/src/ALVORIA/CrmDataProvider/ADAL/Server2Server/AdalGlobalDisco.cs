/*
 * AdalCore connection whose token is requested for the global discovery resource, while it
 * remembers a separate target resource URI that is saved with the base connection data.
 */
using ALVORIA.CrmDataProvider.Helper;
using System;
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    public class AdalGlobalDisco : AdalCore
    {
        public AdalGlobalDisco(string inTargetResourceUri)
        {
            // A relative or malformed string leaves the target null instead of throwing.
            Uri targetUri = null;
            if(!Uri.TryCreate(inTargetResourceUri, UriKind.Absolute, out targetUri))
            {
                targetUri = null;
            }
            _targetUri = targetUri;
            // The token resource always comes from GlobalDiscoTokenResource, never from
            // inTargetResourceUri.
            ParseResource(new Uri(GlobalDiscoTokenResource));
            _externalAuthenticationRequired = false;
            _externalAuthenticationValue = null;
        }        

        public static AdalGlobalDisco Load(string inData)
        {
            // Same as the two-argument overload, with no CRM URI override.
            return Load(inData, null);           
        }

        public static AdalGlobalDisco Load(string inData, string inoverrideCrmUri)
        {
            // No credential source is supplied when loading.
            return LoadConnection<AdalGlobalDisco>(inData, inoverrideCrmUri, null);
        }

        protected override void SaveData(Dictionary<string, string> data)
        {
            base.SaveData(data);
            // A null _targetUri (the constructor was given an invalid URI) is stored as a null value.
            data.Add(nameof(_targetUri), _targetUri?.ToString());
        }
    }
}
