namespace ALVORIA.CrmDataProvider.IEHelper
{
    /// <summary>
    /// A browser credential source that can also name the ADFS login function, and its
    /// parameters, to run on the logon page (null when no ADFS login applies).
    /// </summary>
    public interface IAuthenticatedBrowserProviderADFSExtended : IAuthenticatedBrowserProvider
    {
        object GetADFSFunctionName();
        object[] GetADFSFunctionParameters();
    }
}
