/*
 * Two bool checks that a host answers: whether IIS is detected and whether CRM is detected.
 */
namespace ALVORIA.CrmDataProvider.InstallFramework.Interfaces
{
    public interface IPrerequisitHandler
    {
        bool IISDetectionRequest();
        bool CRMDetectionRequest();
    }
}
