/*
 * Builds the customization solution for a connection's organisation from version folders under the
 * installation's Config directory. GetConfigSolution asks VerifyLatestSolutionInPlace for the next
 * version folder name, after that call has prepared the solution folder from the installed default
 * or a newer local copy, then fills the version folder from Crm-backed settings or that prepared
 * copy and loads it. GetConfigSolutionBasedOnEmptySolution instead uses
 * VerifyInitialSolutionAsLatestInPlace, which creates a fresh tick-stamped folder holding the
 * installed default, and loads it as version 0.0. Both load the zip through MsCrmExportedSolution
 * and overwrite its version afterward.
 */
using System.IO;
using System;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Titan.Crm.Solutions;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions
{
    public class ConfigSolution
    {
        #region Public Method
        /// <summary>
        /// Get the Latest Config Solution
        /// </summary>
        public static MsCrmExportedSolution GetConfigSolution(ManagedConnection inCrmConnection)
        {
            string _root = Path.Combine(DPRegistryController.ApplicationInstallationPath, "Config");
            // Each organisation gets its own tree, so one organisation's versions never mix with
            // another's; version folders such as 1.3 sit directly beneath it.
            _root = Path.Combine(_root, inCrmConnection.InitParameters.OrganisationName);         // Add the Org Name to Versions Control to differentiate Customizations
            
            //
            // Verify and Set Latest Solution Version (if greater than solution in ConfigPath) 
            //        to the value in Crm (if greater)
            //        or a newly created solution
            string _result = VerifyLatestSolutionInPlace(_root, inCrmConnection); //Returns the Terminal Path

            // _result is null only when the solution folder could not be created; the method then
            // returns null without loading anything.
            if (!string.IsNullOrEmpty(_result))
            {
                // The file name joins the product, the literal server product type and the
                // customization extension, regardless of the connection's own ProductType; every
                // method here builds the same name.
                string _solutionFile = inCrmConnection.Product.ToString() + eProductType.server.ToString() + CrmProductConfigFile.c_ALVORIAProductCustomizationFilenameExtension;
                string _configPath = Path.Combine(_root, _result);
                _configPath = Path.Combine(_configPath, _solutionFile);

                // The solution folder prepared by VerifyLatestSolutionInPlace is the fallback
                // source for the new version folder.
                string _defaultConfigPath = Path.Combine(_root, DPRegistryController.c_CrmSolutionFolder);
                _defaultConfigPath = Path.Combine(_defaultConfigPath, _solutionFile);

                //
                // Verify the Folder Structure and the Files
                FileIO.CreateDirectoryTree(Path.Combine(_root, _result));

                //
                // Verify and Copy the Default solution file if needed
                SettingsEntity _settings = SettingsEntity.RetrieveSettingsEntity(inCrmConnection.Product, inCrmConnection.ProductType, inCrmConnection, false, false);  
                // Settings are read for the connection's real product type; when they cannot
                // supply a Crm-backed file at _configPath, the solution-folder copy is used,
                // overwriting any file already there.
                if (!_settings.GetLatestCrmBackedConfiguration(_configPath))
                {
                    File.Copy(_defaultConfigPath, _configPath, true);
                }
                
                //
                // Laod the Solution from the file
                MsCrmExportedSolution __local = MsCrmExportedSolution.LoadExportedSolutionFromZip(_configPath, inCrmConnection);

                //
                // Correct Version Based on Path
                __local.Solution.Version = _result.Replace(".",",");

                // The returned solution carries the folder name as its version with dots turned to
                // commas, so folder 1.4 gives "1,4" and "base" stays "base".
                return __local;
            }

            return null;
        }
        /// <summary>
        /// Get the Latest Config Solution
        /// </summary>
        public static MsCrmExportedSolution GetConfigSolutionBasedOnEmptySolution(ManagedConnection inCrmConnection)
        {
            string _root = Path.Combine(DPRegistryController.ApplicationInstallationPath, "Config");
            _root = Path.Combine(_root, inCrmConnection.InitParameters.OrganisationName);         // Add the Org Name to Versions Control to differentiate Customizations
            //
            // Verify and Set Latest Solution Version (if greater than solution in ConfigPath) 
            //        to the value in Crm (if greater)
            //        or a newly created solution
            string _result = VerifyInitialSolutionAsLatestInPlace(_root, inCrmConnection); //Returns the Terminal Path
            // Here _result is a full tick-stamped path rather than a folder name, so _root becomes
            // that folder and everything below lives inside it.
            _root = _result;

            if (!string.IsNullOrEmpty(_result))
            {
                string _solutionFile = inCrmConnection.Product.ToString() + eProductType.server.ToString() + CrmProductConfigFile.c_ALVORIAProductCustomizationFilenameExtension;
                _result = Path.Combine(_result, "base");

                string _configPath = _result;
                _configPath = Path.Combine(_configPath, _solutionFile);

                string _defaultConfigPath = Path.Combine(_root, DPRegistryController.c_CrmSolutionFolder);
                _defaultConfigPath = Path.Combine(_defaultConfigPath, _solutionFile);

                //
                // Verify the Folder Structure and the Files
                FileIO.CreateDirectoryTree(_result);
                File.Copy(_defaultConfigPath, _configPath, true); // Always Replace the Base Solution

                //
                // Laod the Solution from the file
                MsCrmExportedSolution __local = MsCrmExportedSolution.LoadExportedSolutionFromZip(_configPath, inCrmConnection);

                //
                // Correct Version Based on Path
                __local.Solution.Version = "0.0";

                // The version is forced to 0.0 because the folder name is a tick count, not a
                // version.
                return __local;
            }

            return null;
        }

        /// <summary>
        /// Verifies that the Latest Customization Solution is stored in the inTargetPath passed in
        /// </summary>
        /// <param name="inTargetPath">The root path of Customization Folder</param>
        /// <returns>Terminal Folder containing the Latest Customization Solution</returns>
        public static string VerifyLatestSolutionInPlace(string inTargetPath, ManagedConnection inCrmConnection) 
        {
            // CreateDirectoryTree runs first, so the Exists check below fails only if creation did
            // not take effect, in which case the method returns null.
            string _customizationsPath = Path.Combine(inTargetPath, DPRegistryController.c_CrmSolutionFolder);
            FileIO.CreateDirectoryTree(_customizationsPath);
            if (Directory.Exists(_customizationsPath))
            {
                string _customizationFilename = inCrmConnection.Product.ToString() + eProductType.server.ToString() + CrmProductConfigFile.c_ALVORIAProductCustomizationFilenameExtension;
                string _customizationFile;
                MsCrmExportedSolution _customizationSolution = null;

                // An existing solution file means earlier runs left a version to compare against;
                // without it the installed default is copied in and the next folder is base.
                if (File.Exists(Path.Combine(_customizationsPath, _customizationFilename)))
                {
                    //
                    // Clean Out Everything Except the Customization Solution
                    foreach (string _file in Directory.GetFiles(_customizationsPath))
                    {
                        // The case-insensitive match keeps the solution file whatever its casing;
                        // every other file and every subfolder in the solution folder is removed.
                        if (Path.GetFileName(_file).ToLower() != _customizationFilename.ToLower())
                        {
                            File.Delete(_file);
                        }
                    }
                    foreach (string _dir in Directory.GetDirectories(_customizationsPath))
                    {
                        Directory.Delete(_dir, true);
                    }

                    // Loaded before the scan so its version can be compared with the newest
                    // version folder's copy.
                    _customizationSolution = MsCrmExportedSolution.LoadExportedSolutionFromZip(Path.Combine(_customizationsPath, _customizationFilename), inCrmConnection);

                    //
                    // Determine Latest 
                    string[] _paths = Directory.GetDirectories(inTargetPath);
                    Version _targetVersion;
                    // Starting at 0.0 means folders whose names are not versions never win.
                    Version _latestVersion = new Version("0.0");

                    foreach (string _path in _paths)
                    {
                        _targetVersion = new Version("0.0");
                        try 
                        {
                            // Version needs two to four numeric parts: "1.10" parses, while names
                            // like "base" or a single number such as a tick-stamped folder throw
                            // and count as 0.0. Comparison is numeric, so 1.10 beats 1.9.
                            _targetVersion = new Version(Path.GetFileName(_path));
                        } 
                        catch 
                        {
                            
                        }
                        if (_targetVersion > _latestVersion) { _latestVersion = _targetVersion; }
                    }

                    // The solution folder is refreshed only when some version folder was found.
                    if (_latestVersion.ToString() != "0.0")
                    {
                        //
                        // Update Path of Latest Local Customizations
                        string _targetLatestPath = Path.Combine(inTargetPath, _latestVersion.ToString());
                        _targetLatestPath = Path.Combine(_targetLatestPath, _customizationFilename);

                        if (File.Exists(_targetLatestPath))
                        {
                            // The newest folder's copy replaces the solution folder's copy only
                            // when its version is strictly higher; a version string that Version
                            // cannot parse throws here and the exception leaves the method.
                            if (new Version(MsCrmExportedSolution.LoadExportedSolutionFromZip(_targetLatestPath, inCrmConnection).Version) > new Version(_customizationSolution.Version))
                            {
                                FileInfo _info = new FileInfo(Path.Combine(_customizationsPath, _customizationFilename));
                                // Read-only is cleared first so File.Copy can overwrite the file.
                                _info.IsReadOnly = false;
                                File.Copy(_targetLatestPath, Path.Combine(_customizationsPath, _customizationFilename), true);
                            }
                        }
                        else
                        {
                            // The newest version folder lacks the file, so the installed default
                            // from the resources folder overwrites the solution folder's copy.
                            _targetLatestPath = Path.Combine(DPRegistryController.ApplicationInstallationPath, DPRegistryController.c_ResourcesBaseFolder_DataStructures, DPRegistryController.c_CrmSolutionFolder);
                            _targetLatestPath = Path.Combine(_targetLatestPath, _customizationFilename); 
                            string _dest = Path.Combine(_customizationsPath, _customizationFilename);
                            File.Copy(_targetLatestPath, _dest, true);
                        }
                    }

                    // Major 0 covers both the case where no version folder was found and folders
                    // like 0.5; both map to base.
                    if (_latestVersion.Major == 0)
                    {
                        return "base";
                    }
                    // The next folder is one minor step past the newest: 2.3 gives "2.4", and
                    // build and revision parts are dropped, so 2.3.7 also gives "2.4".
                    return _latestVersion.Major + "." + (_latestVersion.Minor + 1);
                }
                else
                {
                    _customizationFile = Path.Combine(Path.Combine(DPRegistryController.ApplicationInstallationPath, DPRegistryController.c_ResourcesBaseFolder_DataStructures, DPRegistryController.c_CrmSolutionFolder), _customizationFilename);
                    string _dest = Path.Combine(_customizationsPath, _customizationFilename);
                    File.Copy(_customizationFile, _dest, true);
                    // First run: the default is copied into the solution folder and base is the
                    // folder to fill.
                    return "base";
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary> 
        /// Verifies that the Initial Customization Empty Solution is stored in the inTargetPath passed in
        /// </summary>
        /// <param name="inTargetPath">The root path of Customization Folder</param>
        /// <returns>Terminal Folder containing the Latest Customization Solution</returns>
        public static string VerifyInitialSolutionAsLatestInPlace(string inTargetPath, ManagedConnection inCrmConnection)
        {
            DateTime _n = DateTime.Now;
            long _ts = _n.Ticks;

            // Each call gets a new folder named by the current tick count; two calls within the
            // same tick share one folder.
            inTargetPath = Path.Combine(inTargetPath, _ts.ToString());

            //
            // Ensure the Target Path Always Exists
            FileIO.CreateDirectoryTree(inTargetPath);


            string _customizationsPath = Path.Combine(inTargetPath, DPRegistryController.c_CrmSolutionFolder);
            FileIO.CreateDirectoryTree(_customizationsPath);
            if (Directory.Exists(_customizationsPath))
            {
                string _customizationFilename = inCrmConnection.Product.ToString() + eProductType.server.ToString() + CrmProductConfigFile.c_ALVORIAProductCustomizationFilenameExtension;
                // Both branches end with the same copy from installed resources and return the
                // tick-stamped full path; only this first branch also clears other files and
                // subfolders from the solution folder.
                if (File.Exists(Path.Combine(_customizationsPath, _customizationFilename)))
                {
                    //
                    // Clean Out Everything Except the Customization Solution
                    foreach (string _file in Directory.GetFiles(_customizationsPath))
                    {
                        if (Path.GetFileName(_file).ToLower() != _customizationFilename.ToLower())
                        {
                            File.Delete(_file);
                        }
                    }
                    foreach (string _dir in Directory.GetDirectories(_customizationsPath))
                    {
                        Directory.Delete(_dir, true);
                    }

                    string _deployedDefaultSolutionPath = Path.Combine(Path.Combine(DPRegistryController.ApplicationInstallationPath, DPRegistryController.c_ResourcesBaseFolder_DataStructures, DPRegistryController.c_CrmSolutionFolder), _customizationFilename);
                    string _dest = Path.Combine(_customizationsPath, _customizationFilename);
                    File.Copy(_deployedDefaultSolutionPath, _dest, true);

                    return inTargetPath;
                }
                else
                {
                    string _deployedDefaultSolutionPath = Path.Combine(Path.Combine(DPRegistryController.ApplicationInstallationPath, DPRegistryController.c_ResourcesBaseFolder_DataStructures, DPRegistryController.c_CrmSolutionFolder), _customizationFilename);
                    string _dest = Path.Combine(_customizationsPath, _customizationFilename);
                    File.Copy(_deployedDefaultSolutionPath, _dest, true);

                    return inTargetPath;
                }
            }
            else
            {
                return null;
            }
        }

        #endregion
    }
}
