namespace ALVORIA.CrmDataProvider.IEHelper
{
    /// <summary>
    /// Interface for authenticated query helper
    /// </summary>
    public interface IAuthenticatedBrowserProvider
    {
        /// <summary>
        /// User name and password come from separate calls.
        /// </summary>
        string GetUserName();
        string GetPassword();
    }
}
