/*
 * Exposes the current user's CRM settings, read lazily from the connection's communicator and
 * cached in a static field.
 */
using CrmDataProvider.CRMWebService;
using ALVORIA.CrmDataProvider.WebService;

namespace ALVORIA.CrmDataProvider.Titan.Settings
{
    public class UserSettings
    {
        static private global::CrmDataProvider.CRMWebService.UserSettings currentUserSettings;
        static UserSettings()
        { }

        static public global::CrmDataProvider.CRMWebService.UserSettings CurrentUserSettings
        {
            get
            {
                // Only a CrmService2011 communicator supplies settings; otherwise null is returned
                // and the lookup is retried on the next access.
                if (currentUserSettings == null)
                {
                    if (ManagedConnection.Instance.CrmCommunicator is CrmService2011)
                    {
                        currentUserSettings = (ManagedConnection.Instance.CrmCommunicator as CrmService2011).UserSettings;
                    }
                }
                return currentUserSettings;
            }
        }
    }
}
