// Stand-in for System.DirectoryServices.AccountManagement: not in Mono, and the served package works on
// Windows only. Holds the members the connection code calls. This machine is in no domain: a domain
// context cannot be opened (as on a workgroup machine), and the current user is a local account,
// which has no user principal name.
namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0,
        Domain = 1,
        ApplicationDirectory = 2,
    }

    public class PrincipalServerDownException : Exception
    {
        public PrincipalServerDownException(string message) : base(message) { }
    }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType)
        {
            throw new PrincipalServerDownException("The server could not be contacted.");
        }

        public bool ValidateCredentials(string userName, string password)
        {
            return false;
        }

        public void Dispose() { }
    }

    public class UserPrincipal
    {
        /// <summary>The local account that runs this process.</summary>
        public static UserPrincipal Current
        {
            get { return new UserPrincipal(); }
        }

        /// <summary>Local accounts have none.</summary>
        public string UserPrincipalName
        {
            get { return null; }
        }
    }
}
