/*
 * Describes one website entry of the kind held in DefaultInstallContainer.IISSites, consisting of
 * a create flag, a port and an optional product override.
 */
using tas = ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.InstallFramework.InfoContainer
{
    public class IISSiteCreationContainer
    {
        #region Fields
        private bool createWebPage;
        private int appliedPort;
        /// <summary>
        /// Nullable, so null means that no override product has been chosen.
        /// </summary>
        private tas.eProduct? overrideWebSiteProduct;
        #endregion
        #region Constructor
        public IISSiteCreationContainer()
        {
            CreateWebPage = false;
            // Starts at -1, which is outside the valid TCP port range, until a real port is
            // assigned.
            AppliedPort = -1;
        }
        #endregion
        #region Properties
        public bool CreateWebPage { get { return createWebPage; } set { createWebPage = value; } }
        public int AppliedPort { get { return appliedPort; } set { appliedPort = value; } }
        public tas.eProduct? OverrideWebSiteProduct { get { return overrideWebSiteProduct; } set { overrideWebSiteProduct = value; } }
        #endregion
    }
}
