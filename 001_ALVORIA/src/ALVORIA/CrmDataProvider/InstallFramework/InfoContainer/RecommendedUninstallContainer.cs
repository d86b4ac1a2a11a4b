/*
 * Holds settable data for one uninstall recommendation: a display name, optional major and minor
 * versions plus a separate detect pair, and message and warning texts, with no logic or defaults.
 */
using System;

namespace ALVORIA.CrmDataProvider.InstallFramework.InfoContainer
{
    public class RecommendedUninstallContainer
    {
        public string DisplayName { get; set; }

        public Int32? VersionMajor { get; set; }

        public Int32? VersionMinor { get; set; }

        public Int32? VersionMajorDetect { get; set; }

        public Int32? VersionMinorDetect { get; set; }

        public string UninstallMessage { get; set; }

        public string UninstallWarning { get; set; }
    }
}
