using System.Web;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// Plain holder for a user name, password and domain, with no validation.
    /// </summary>
    public class CredentialsContainer
    {
        /// <summary>
        ///   public string UserName property
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        ///   public string Password property
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        ///   public string Domain property
        /// </summary>
        public string Domain { get; set; }
    }
}
