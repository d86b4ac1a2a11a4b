/*
 * Exception derived from AdalException that carries two consent URIs, a general one and a web-app
 * one, for the handler to read; both are plain settable properties with no checks.
 */
namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    using System;
    using Microsoft.IdentityModel.Clients.ActiveDirectory;

    public class AdalConsentException : AdalException
    {
        private Uri _consentUri;
        private Uri _consentUriWebApp;

        public Uri ConsentUri
        {
            get
            {
                return this._consentUri;
            }
            set
            {
                this._consentUri = value;
            }
        }

        public Uri ConsentUriWebApp
        {
            get
            {
                return this._consentUriWebApp;
            }
            set
            {
                this._consentUriWebApp = value;
            }
        }
    }
}
