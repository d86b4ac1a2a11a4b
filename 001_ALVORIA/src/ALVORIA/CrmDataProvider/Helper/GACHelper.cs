/*
 * Looks for an assembly file in the global assembly cache by walking its folder tree on disk.
 * CheckForAssemblyinGAC builds the root from an environment variable plus a fixed subpath. It
 * turns any exception, for example a missing folder, into false.
 */
using System;
using System.IO;

namespace ALVORIA.CrmDataProvider.Helper
{
    public class GACHelper
    {
        /// <summary>
        /// Search a Dll in the GAC
        /// </summary>
        /// <param name="inDllName">The name of the Dll without .DLL. For Example: "EntLib.NetFramework" or "Microsoft.Practices.EnterpriseLibrary.Common.Configuration"</param>
        /// <returns></returns>
        public static bool CheckForAssemblyinGAC(string inDllName)
        {
            try
            {
                string p_windowsFolder = dx.ars(-1282774479);
                string p_gacMsilFolder = dx.ars(-1282774522);

                string p_gacFolder = Environment.GetEnvironmentVariable(p_windowsFolder) + p_gacMsilFolder;

                return gacHelper(inDllName, p_gacFolder);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Searches depth first: files matching the pattern in this folder are checked before each
        /// subfolder, and it returns at the first hit. It compares only the last path segment and
        /// lower-cases both sides, so case does not matter.
        /// </summary>
        internal static bool gacHelper(string inDllName, string p_gacFolder)
        {
            bool result = false;
            string[] files = Directory.GetFiles(p_gacFolder, dx.ars(-1282774491));
            foreach (string file in files)
            {
                string[] name = file.Split(new string[] { dx.ars(-1282656115) }, StringSplitOptions.RemoveEmptyEntries);
                if (name[name.Length - 1].ToLower() == inDllName.ToLower())
                    return true;
            }
            foreach (string folder in Directory.GetDirectories(p_gacFolder))
            {
                result |= gacHelper(inDllName, folder);
                if (result)
                    return true;
            }

            return result;
        }
    }
}
