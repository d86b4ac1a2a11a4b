/*
 * Groups the enums for connection kind, CRM deployment type and SDK level as nested types, so
 * callers write names such as Definitions.eCrmConnectionType.
 */
namespace ALVORIA.CrmDataProvider.Helper
{
    public class Definitions
    {
        public enum eConnectionType
        {
            webService = 0
        }

        public enum eCrmConnectionType
        {
            crmStandard = 0,
            crmHosted = 1,
            crmLive = 2
        }

        public enum eSDKLevel
        {
            /// <summary>
            /// At 0, undefined is the value an uninitialized eSDKLevel field holds.
            /// </summary>
            undefined = 0,
            /// <summary>
            /// Before V5.0.5.9
            /// </summary>
            pre509 = 1,
            /// <summary>
            /// After V5.0.5.9
            /// </summary>
            on509 = 2
        }
    }
}
