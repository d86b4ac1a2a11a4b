// Stand-in for the claims types of Windows Identity Foundation 3.5 (Microsoft.IdentityModel,
// not served on NuGet): the principal, its identities and their claims.
using System.Collections.Generic;
using System.Security.Principal;

namespace Microsoft.IdentityModel.Claims
{
    public class Claim
    {
        public Claim(string claimType, string value)
        {
            ClaimType = claimType;
            Value = value;
        }

        public string ClaimType { get; private set; }
        public string Value { get; private set; }
    }

    public class ClaimCollection : List<Claim>
    {
    }

    public interface IClaimsIdentity : IIdentity
    {
        ClaimCollection Claims { get; }
    }

    public class ClaimsIdentityCollection : List<IClaimsIdentity>
    {
    }

    public interface IClaimsPrincipal : IPrincipal
    {
        ClaimsIdentityCollection Identities { get; }
    }
}
