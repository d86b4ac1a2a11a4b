/*
 * Declares the settings contract that carries impersonator credentials and the network credentials
 * used to connect.
 */
namespace ALVORIA.CrmDataProvider.Interfaces
{
    using System.Net;

    public interface ICrmInitializationParameter
    {
        ImpersonatorCredentials ImpersonatorCredentials { get; set; }

        NetworkCredential ConnectionCredentials { get; set; }
    }
}
