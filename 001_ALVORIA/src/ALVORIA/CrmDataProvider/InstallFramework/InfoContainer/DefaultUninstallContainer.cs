/*
 * Holds the settings for an uninstall as a mutable bag of properties. The constructor gives every
 * list an empty instance, sets InvokeOrganizationBrowser to true and PreserverRegistry to false,
 * and the field initializer makes InvokeConfigOrganizationAware true. The two InvokeConfig flags
 * are coupled so that they cannot both be made true through their setters.
 */
using System.Collections.Generic;
using tas = ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.InstallFramework.InfoContainer
{
    public class DefaultUninstallContainer
    {
        #region Fields

        private bool invokeConfigOrganizationUnaware;
        private bool invokeConfigOrganizationAware = true;
        private string configPath;
        private string applicationPath;
        private bool invokeOrganizationBrowser;
        private bool preserverRegistry;

        private tas.eProduct unInstallProduct;
        private tas.eProductType unInstallProductType;

        private List<string> webApplicationNames;
        private List<string> parseToConfigBeforeOrganisationNameParameters;
        private List<string> removeSolutions;
        private List<string> scheduledTaskNames;
        private List<string> limitUninstallToOrganisations;
        private int returnCode;
        #endregion

        #region Constructor
        /// <summary>
        /// Values are assigned through the properties, not the fields. The lists start non-null,
        /// but their setters accept any value later, including null.
        /// </summary>
        public DefaultUninstallContainer()
        {
            WebApplicationNames = new List<string>();
            ParseToConfigBeforeOrganisationNameParameters = new List<string>();
            RemoveSolutions = new List<string>();
            InvokeOrganizationBrowser = true;
            ScheduledTaskNames = new List<string>();
            LimitUninstallToOrganisations = new List<string>();
            PreserverRegistry = false;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Setting this flag to true forces the Aware flag to false. For example, Unaware = true
        /// stores true, then calls the Aware setter with false; that setter's if (value) test
        /// fails, so the two setters do not recurse. Setting this flag to false changes only this
        /// flag, so both flags can end up false.
        /// </summary>
        public bool InvokeConfigOrganizationUnaware { get { return invokeConfigOrganizationUnaware; } set { invokeConfigOrganizationUnaware = value; if (value) InvokeConfigOrganizationAware = !invokeConfigOrganizationUnaware; } }

        /// <summary>
        /// Mirrors the Unaware setter. A true value here clears Unaware, and a false value leaves
        /// Unaware unchanged.
        /// </summary>
        public bool InvokeConfigOrganizationAware { get { return invokeConfigOrganizationAware; } set { invokeConfigOrganizationAware = value; if (value)InvokeConfigOrganizationUnaware = !invokeConfigOrganizationAware; } }

        public string ConfigPath { get { return configPath; } set { configPath = value; } }

        public string ApplicationPath { get { return applicationPath; } set { applicationPath = value; } }

        public bool InvokeOrganizationBrowser { get { return invokeOrganizationBrowser; } set { invokeOrganizationBrowser = value; } }

        public bool PreserverRegistry { get { return preserverRegistry; } set { preserverRegistry = value; } }

        public tas.eProduct UnInstallProduct { get { return unInstallProduct; } set { unInstallProduct = value; } }

        public tas.eProductType UnInstallProductType { get { return unInstallProductType; } set { unInstallProductType = value; } }

        public List<string> WebApplicationNames { get { return webApplicationNames; } set { webApplicationNames = value; } }

        public List<string> ParseToConfigBeforeOrganisationNameParameters { get { return parseToConfigBeforeOrganisationNameParameters; } set { parseToConfigBeforeOrganisationNameParameters = value; } }

        public List<string> RemoveSolutions { get { return removeSolutions; } set { removeSolutions = value; } }

        public List<string> LimitUninstallToOrganisations { get { return limitUninstallToOrganisations; } set { limitUninstallToOrganisations = value; } }

        public List<string> ScheduledTaskNames { get { return scheduledTaskNames; } set { scheduledTaskNames = value; } }

        /// <summary>
        /// Only stores the value. Nothing in this class sets or checks it.
        /// </summary>
        public int ReturnCode { get { return returnCode; } set { returnCode = value; } }

        #endregion
    }
}
