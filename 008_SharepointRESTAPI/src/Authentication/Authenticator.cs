/*
 * Defines an abstract authenticator whose subclasses attach authentication to a given web client.
 */
namespace SharepointRESTAPI.Authentication
{
    public abstract class Authenticator
    {
        public enum eAuthentication
        {
            Online,
            NTLM,
            Claims
        }

        public abstract void AddAuthentication(SPWebClientBase inWebClient);
    }
}
