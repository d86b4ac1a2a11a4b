using System.Drawing;

namespace ALVORIA.CrmDataProvider.InstallFramework
{
    /// <summary>
    /// The install manager's resources: the tray icon shown while it configures.
    /// </summary>
    internal static class Resources
    {
        internal static Icon logo => SystemIcons.Application;
    }
}
