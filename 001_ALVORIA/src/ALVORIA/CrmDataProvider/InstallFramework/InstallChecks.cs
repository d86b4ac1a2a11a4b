using System.IO;
using System.Linq;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.Titan.Settings;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;

namespace ALVORIA.CrmDataProvider.InstallFramework
{
    /// <summary>The version values the install manager writes into the settings, by name.</summary>
    internal enum enmClientVersionInformation { ClientAssemblyVersion, ServerAssemblyVersion, TilanAssemblyVersion }

    /// <summary>The version values the install manager writes encoded, by name.</summary>
    internal enum enmSecureClientVersionInformation { ClientAssemblyFullVersion }

    /// <summary>Names of the solutions and registry values the install manager reads.</summary>
    internal static class CrmSettings
    {
        internal const string s_sMsCrmConnectorSolutionUniqueName = "MsCrmConnector";
        internal const string s_sMsCrmTilanSolutionUniqueName = "Tilan";
        internal const string s_sBelmeTixServerRegValue = "BelmeTixServer";
        internal const string s_sBelmeTixServerApiRegValue = "BelmeTixServerApi";
        internal const string s_sBelmeTixMaxDegreeOfParallelismValue = "BelmeTixMaxDegreeOfParallelism";
    }

    /// <summary>The install steps' state, written to the trace.</summary>
    internal static class ManagedConnectionCheck
    {
        internal static void CheckSettings(SettingsEntity inSettings) => Trace("settings " + (inSettings == null ? "missing" : "created"));
        internal static void CheckProductAvailable() => Trace("product settings could not be created");
        internal static void CheckInstallationReady(string inMissingConfigPath = null) => Trace(inMissingConfigPath == null ? "installation ready, starting configuration" : "configuration tool not found: " + inMissingConfigPath);
        internal static void CheckInstallationDone() => Trace("configuration finished");

        private static void Trace(string inText)
        {
            if (Debugger.DebuggingIsActive)
                Debugger.StaticDebugger.Information("Install check: " + inText);
        }
    }

    /// <summary>Tells the user that the field security profiles are in place.</summary>
    internal static class FieldSecurityAppliedMessage
    {
        internal static void Show() => System.Windows.Forms.MessageBox.Show("The field security profiles are applied.", "Field security");
    }

    /// <summary>Finds the registry file of a silent install.</summary>
    internal static class SettingImportManager
    {
        /// <summary>A file "NAME.transform.reg" beside the given one takes its place; empty when there is none.</summary>
        internal static void CheckForTransformFile(string inRegistryFile, out string outTransformFile)
        {
            var transform = Path.ChangeExtension(inRegistryFile, ".transform.reg");
            outTransformFile = File.Exists(transform) ? transform : string.Empty;
        }

        /// <summary>The first .reg file in the installation folder; empty when there is none.</summary>
        internal static void SearchForRegistryFile(out string outRegistryFile)
        {
            var folder = DPRegistryController.ApplicationInstallationPath;
            outRegistryFile = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.reg").OrderBy(f => f).FirstOrDefault() ?? string.Empty : string.Empty;
        }

        internal static void CheckSilentProfileConnection(InitParameters inParameters)
        {
            if (Debugger.DebuggingIsActive)
                Debugger.StaticDebugger.Information("Silent profile: organisation " + inParameters?.OrganisationName);
        }
    }
}

namespace ALVORIA.CrmDataProvider.InstallFramework.HelpFunctions
{
    internal static class HelpFunctions
    {
        /// <summary>The first configuration program (*Config*.exe) in the folder of the path; the path itself when none is found.</summary>
        internal static void SearchForConfigFile(string inPath, out string outConfigFile)
        {
            var folder = Directory.Exists(inPath) ? inPath : Path.GetDirectoryName(inPath);
            outConfigFile = (Directory.Exists(folder) ? Directory.GetFiles(folder, "*Config*.exe").OrderBy(f => f).FirstOrDefault() : null) ?? inPath;
        }
    }
}
