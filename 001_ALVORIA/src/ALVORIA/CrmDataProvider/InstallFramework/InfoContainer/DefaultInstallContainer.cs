/*
 * Holds the settings that steer an install as a mutable bag of properties, which installer code
 * fills in and then reads. The defaults come from the field initializers, because the constructor
 * is empty. The IISSites and RequiredSolutions lists are created on first access and have no
 * setter, so callers can add to them but cannot replace them. ToString renders most settings as a
 * multi-line text summary. ReturnCode and RequiresCRMConnection are plain read/write slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using tas = ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.InstallFramework.InfoContainer
{
    public class DefaultInstallContainer
    {
        #region Fields

        /// <summary>
        /// Both lists stay null until their property getter first runs, so read them through
        /// IISSites and RequiredSolutions rather than through these fields.
        /// </summary>
        private List<IISSiteCreationContainer> iisSites;
        private List<RequiredSolutionInfoContainer> requiredSolutions;

        /// <summary>
        /// Starts as true. Most boolean fields are explicitly initialized to true, and the rest
        /// start as false.
        /// </summary>
        private bool waitForConfigExit = true;

        private string installLocation;
        private bool silentInstall;
        private string silentRegistryFile;
        /// <summary>
        /// Read from ManagedConnection.RequiredEntityVersion when the instance is constructed.
        /// There is no setter, so each instance keeps the value it saw at that moment.
        /// </summary>
        private Version minimumBelmeTixVersion = ManagedConnection.RequiredEntityVersion;
        private string configPath;
        private tas.eProduct installProduct;
        private tas.eProductType installProductType;
        /// <summary>
        /// Starts empty but is replaceable through its setter. If it is set to null, ToString's
        /// Count check throws, and the summary ends at this section.
        /// </summary>
        private List<string> parseToConfigBeforeOrganisationNameParameters = new List<string>();
        /// <summary>
        /// Starts with the single entry "sysadmin". Assigning a new list through the setter
        /// discards that entry unless the new list includes it.
        /// </summary>
        private List<string> securityRolesToApplyToAllUsers = new List<string> { "sysadmin" };
        private bool requiresPlugins;
        /// <summary>
        /// Null means no organization name has been preset.
        /// </summary>
        private string presetInstallationOrganizationName = null;
        private List<ScheduledTaskInfoContainer> scheduledTasks = new List<ScheduledTaskInfoContainer>();
        private bool canBeInstalledOnline = true;
        private bool supportsEasyIFD;
        private string easyIFDResourcePath;
        private bool requiresCRM = true;
        private bool runsAsAdministrativeUser = true;
        private bool useWebSiteIfCRMPresent;
        private bool requiresSecurityRolesApplication;
        private bool commitSecurityRolesApplication = true;

        private bool launchConfigOnReinstall;
        private bool showProgressMessageBoxes;

        private List<RecommendedUninstallContainer> recommendedUninstalls = new List<RecommendedUninstallContainer>();

        private string defaultSettingsSupportedLanguage;
        /// <summary>
        /// Starts as an empty dictionary. A key can appear only once, so adding the same int twice
        /// throws, while assigning through the indexer overwrites the earlier value.
        /// </summary>
        private Dictionary<int, string> settingsSupportedLanguages = new Dictionary<int, string>();

        private int returnCode;

        private bool requiresCRMConnection = true;
        #endregion

        #region Constructor
        /// <summary>
        /// Intentionally empty, because every default is set by a field initializer above.
        /// </summary>
        public DefaultInstallContainer()
        {
        }
        #endregion

        #region Properties
        public bool WaitForConfigExit { get { return waitForConfigExit; } set { waitForConfigExit = value; } }
        public string InstallLocation { get { return installLocation; } set { installLocation = value; } }
        public bool SilentInstall { get { return silentInstall; } set { silentInstall = value; } }
        public string SilentRegistryFile { get { return silentRegistryFile; } set { silentRegistryFile = value; } }
        public Version MinimumBelmeTixVersion { get { return minimumBelmeTixVersion; } }
        public string ConfigPath { get { return configPath; } set { configPath = value; } }
        public tas.eProduct InstallProduct { get { return installProduct; } set { installProduct = value; } }
        public tas.eProductType InstallProductType { get { return installProductType; } set { installProductType = value; } }
        public List<string> ParseToConfigBeforeOrganisationNameParameters { get { return parseToConfigBeforeOrganisationNameParameters; } set { parseToConfigBeforeOrganisationNameParameters = value; } }
        public List<string> SecurityRolesToApplyToAllUsers { get { return securityRolesToApplyToAllUsers; } set { securityRolesToApplyToAllUsers = value; } }
        public bool RequiresPlugins { get { return requiresPlugins; } set { requiresPlugins = value; } }
        public string PresetInstallationOrganizationName { get { return presetInstallationOrganizationName; } set { presetInstallationOrganizationName = value; } }
        public List<ScheduledTaskInfoContainer> ScheduledTasks { get { return scheduledTasks; } set { scheduledTasks = value; } }
        public bool CanBeInstalledOnline { get { return canBeInstalledOnline; } set { canBeInstalledOnline = value; } }
        public bool SupportsEasyIFD { get { return supportsEasyIFD; } set { supportsEasyIFD = value; } }
        public string EasyIFDResourcePath { get { return easyIFDResourcePath; } set { easyIFDResourcePath = value; } }
        public bool RequiresCRM { get { return requiresCRM; } set { requiresCRM = value; } }
        public bool UseWebSiteIfCRMPresent { get { return useWebSiteIfCRMPresent; } set { useWebSiteIfCRMPresent = value; } }
        public bool RunsAsAdministrativeUser { get { return runsAsAdministrativeUser; } set { runsAsAdministrativeUser = value; } }
        public bool RequiresSecurityRolesApplication { get { return requiresSecurityRolesApplication; } set { requiresSecurityRolesApplication = value; } }
        public bool CommitSecurityRolesApplication { get { return commitSecurityRolesApplication; } set { commitSecurityRolesApplication = value; } }

        public bool LaunchConfigOnReinstall { get { return launchConfigOnReinstall; } set { launchConfigOnReinstall = value; } }
        public bool ShowProgressMessageBoxes { get { return showProgressMessageBoxes; } set { showProgressMessageBoxes = value; } }

        public List<RecommendedUninstallContainer> RecommendedUninstalls { get { return recommendedUninstalls; } set { recommendedUninstalls = value; } }

        public string DefaultSettingsSupportedLanguage { get { return defaultSettingsSupportedLanguage; } set { defaultSettingsSupportedLanguage = value; } }
        public Dictionary<int, string> SettingsSupportedLanguages { get { return settingsSupportedLanguages; } set { settingsSupportedLanguages = value; } }

        /// <summary>
        /// Creates the list on first read and then always returns the same instance, so items added
        /// by one caller are seen by every later reader.
        /// </summary>
        public List<IISSiteCreationContainer> IISSites
        {
            get
            {
                if (iisSites == null)
                    iisSites = new List<IISSiteCreationContainer>();
                return iisSites;
            }
        }
        /// <summary>
        /// Uses the same lazy creation as IISSites. ToString reads this property, so calling
        /// ToString also allocates the list.
        /// </summary>
        public List<RequiredSolutionInfoContainer> RequiredSolutions
        {
            get
            {
                if (requiredSolutions == null)
                    requiredSolutions = new List<RequiredSolutionInfoContainer>();
                return requiredSolutions;
            }
        }

        /// <summary>
        /// Builds one line per setting in a fixed order. Reference-type values that are null, such
        /// as InstallLocation, are appended as empty text after their label.
        /// </summary>
        public override string ToString()
        {
            StringBuilder oStringBuilder = new StringBuilder();
            // The empty catch swallows any exception, so the method returns whatever text was
            // appended up to the failure point instead of throwing.
            try
            {
                oStringBuilder.AppendLine("Install Container / Install Behaviour Settings: Settings");

                oStringBuilder.AppendLine("Application InstallLocation: " + this.InstallLocation);
                oStringBuilder.AppendLine("Application ConfigPath: " + this.ConfigPath);
                oStringBuilder.AppendLine("Settings LaunchConfigOnReinstall: " + LaunchConfigOnReinstall.ToString());
                oStringBuilder.AppendLine("Settings SilentInstall: " + SilentInstall.ToString());
                oStringBuilder.AppendLine("Settings SilentRegistryFile: " + SilentRegistryFile);
                // The version is checked for null before ToString is called on it, so a null
                // version prints a marker line instead of throwing.
                if (MinimumBelmeTixVersion != null)
                    oStringBuilder.AppendLine("Settings ALVORIA CrmDataProvider.Connection Version: " + MinimumBelmeTixVersion.ToString());
                else
                    oStringBuilder.AppendLine("Settings ALVORIA CrmDataProvider.Connection Version is null");
                oStringBuilder.AppendLine("Settings InstallProduct: " + InstallProduct.ToString());
                oStringBuilder.AppendLine("Settings InstallProductType: " + InstallProductType.ToString());

                oStringBuilder.Append("Settings ParseToConfigBeforeOrganisationNameParameters: ");
                // The separator follows every item, including the last one. For example, ["a","b"]
                // renders as "a, b, ".
                const string SEPERATOR = ", ";
                if (ParseToConfigBeforeOrganisationNameParameters.Count > 0)
                {
                    foreach (string sItem in ParseToConfigBeforeOrganisationNameParameters)
                    {
                        oStringBuilder.Append(sItem + SEPERATOR);
                    }
                }
                else oStringBuilder.Append("None");
                oStringBuilder.AppendLine();

                oStringBuilder.AppendLine("Settings RequiresPlugin: " + RequiresPlugins.ToString());

                oStringBuilder.Append("Settings ScheduledTaskApplication: ");
                if (ScheduledTasks.Count > 0)
                {
                    // Entries are appended back to back with no separator between them, so two
                    // tasks run together on one line.
                    foreach (ScheduledTaskInfoContainer oItem in ScheduledTasks)
                        oStringBuilder.Append(oItem.TaskName + " applying from " + oItem.RelativeTaskExecuteableLocation);
                }
                else oStringBuilder.Append("None");
                oStringBuilder.AppendLine();

                oStringBuilder.Append("Settings ApplySolution: ");
                if (RequiredSolutions.Count > 0)
                {
                    foreach (RequiredSolutionInfoContainer oItem in RequiredSolutions)
                    {
                        // Each solution is followed by ", ", so the line ends with a trailing
                        // separator.
                        oStringBuilder.Append(oItem.SolutionFile + " with solution required version " + oItem.RequiredVersion + ", ");
                    }
                }
                else oStringBuilder.Append("None");
                oStringBuilder.AppendLine();

                oStringBuilder.Append("Settings IISSites Count: ");
                // Prints the count, or "None" when the count is zero. Reading IISSites here
                // creates the list if it has not been created yet.
                if (IISSites.Count > 0)
                    oStringBuilder.Append(IISSites.Count);
                else oStringBuilder.Append("None");
                oStringBuilder.AppendLine();
            }
            catch
            { }

            return oStringBuilder.ToString();
        }

        /// <summary>
        /// The container does not set or interpret this value; it only stores it.
        /// </summary>
        public int ReturnCode { get { return returnCode; } set { returnCode = value; } }

        /// <summary>
        /// Defaults to true through its field initializer.
        /// </summary>
        public bool RequiresCRMConnection { get { return requiresCRMConnection; } set { requiresCRMConnection = value; } }
        #endregion
    }
}
