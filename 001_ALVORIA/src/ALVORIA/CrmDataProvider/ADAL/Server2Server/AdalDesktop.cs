/*
 * AdalCore connection built from either a data-center string or a CRM address, or restored from
 * serialized data through Load. Both constructors turn off external authentication by clearing the
 * inherited flag and value.
 */
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.Helper;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Security;
using System.Web;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    public class AdalDesktop : AdalCore
    {
        public AdalDesktop(string inDataCenter, Func<CustomClientApp> customCredentialSource = null) : base(inDataCenter)
        {
            _externalAuthenticationRequired = false;
            _externalAuthenticationValue = null;
        }

        public AdalDesktop(Uri inCrmAddress, Func<CustomClientApp> customCredentialSource = null) : base(inCrmAddress)
        {
            _externalAuthenticationRequired = false;
            _externalAuthenticationValue = null;
        }

        public static AdalDesktop Load(string inData, Func<CustomClientApp> customCredentialSource = null)
        {
            // Delegates to AdalCore's generic LoadConnection, typed to AdalDesktop, and forwards
            // the credential source.
            return LoadConnection<AdalDesktop>(inData, customCredentialSource);
        }
    }
}
