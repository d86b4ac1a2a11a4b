// Stand-in for the WS-Trust bindings of Windows Identity Foundation 3.5 (Microsoft.IdentityModel,
// not served on NuGet): a WS-Trust binding that signs in with user name and password.
using System.ServiceModel;

namespace Microsoft.IdentityModel.Protocols.WSTrust.Bindings
{
    public class UserNameWSTrustBinding : WS2007HttpBinding
    {
        public UserNameWSTrustBinding(SecurityMode securityMode) : base(securityMode)
        {
            Security.Message.ClientCredentialType = MessageCredentialType.UserName;
            Security.Message.EstablishSecurityContext = false;
        }
    }
}
