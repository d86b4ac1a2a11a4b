/*
 * Copies, creates and deletes folders and files on disk, and clears their read-only flags.
 * CopyDirectory copies a folder's own files through Copy, then recurses into each subfolder after
 * creating the matching target folder. Copy, CopyDirectory and CreateDirectoryTree all hold one
 * static lock, so only one of them runs at a time across the process. Monitor locks are reentrant,
 * so the nested calls on the same thread do not block. The delete and read-only helpers take no
 * lock and walk the tree depth first.
 */
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Web;

namespace ALVORIA.CrmDataProvider.Helper
{
    using DirectoryInfo = System.IO.DirectoryInfo;
    public class FileIO
    {
        private static object _lock = new object();

        /// <summary>
        /// Copies only the files directly in src into target, creating target when missing; a
        /// per-file error is written to the debugger and that file is skipped.
        /// </summary>
        static internal void Copy(string src, string target, bool overwrite, IDebugger debug)
        {
            lock (_lock)
            {
                if (debug != null)
                    debug.Information(dx.ars(-1282774027)); // "FileIO.Copy exec."

                string[] files = Directory.GetFiles(src, dx.ars(-1282774075));//"*.*"
                // The target is created only when there is at least one file, so an empty source
                // leaves a missing target missing.
                if (files.Length > 0 && !Directory.Exists(target))
                    Directory.CreateDirectory(target);
                for (int i = 0; i < files.Length; i++)
                {
                    string inFile = files[i];
                    // The file name is taken as the last segment after splitting the full path on
                    // backslashes.
                    string[] parts = inFile.Split('\\');

                    // Each file has its own try, so a failed copy is reported through the debugger
                    // and the loop moves on. With no debugger the error is silent.
                    try
                    {
                        if (File.Exists(target + dx.ars(-1282656115) + parts[parts.Length - 1])) // "\\"
                        {
                            if (debug != null)
                                debug.Information(dx.ars(-1282774061) + target + dx.ars(-1282656115) + parts[parts.Length - 1]); //"Debug: Target File Exists: " + target + "\\" + parts[parts.Length - 1]);
                                
                            var attr = File.GetAttributes(target + dx.ars(-1282656115) + parts[parts.Length - 1]); // "\\"
                            // Clearing the read-only flag on an existing target lets File.Copy
                            // overwrite it when overwrite is true. Subtracting the flag is only
                            // valid because the bit was just checked to be set.
                            if ((attr & (FileAttributes.ReadOnly)) == FileAttributes.ReadOnly)
                            {
                                attr -= FileAttributes.ReadOnly;
                                File.SetAttributes(target + dx.ars(-1282656115) + parts[parts.Length - 1], attr); // "\\"
                            }
                        }

                        if (debug != null)
                            debug.Information(dx.ars(-1282774107) + inFile + dx.ars(-1282711197) + target + dx.ars(-1282656115) + parts[parts.Length - 1]); // "Copying: " / " to " / "\\"

                        File.Copy(inFile, target + dx.ars(-1282656115) + parts[parts.Length - 1], overwrite); // "\\"
                    }
                    catch (Exception ex)
                    {
                        if (debug != null)
                            debug.Information(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the directory and checks for readonly property
        /// </summary>
        /// <param name="src">source path</param>
        /// <param name="target">target path</param>
        public static void CopyDirectory(string src, string target, bool includeSubFolders, bool overwrite = true, IDebugger debug = null)
        {
            lock (_lock)
            {

                if (debug != null)
                    debug.Information(dx.ars(-1282774095) + src + dx.ars(-1282711197) + target); //"Copy Folder " + src + " to " + target

                Copy(src, target, overwrite, debug);

                // Subfolder targets are created here even when they hold no files, since Copy
                // alone would not create them.
                if (includeSubFolders)
                {
                    if (debug != null)
                        debug.Information(dx.ars(-1282774136)); // "FileIO.CopyDir yes, will include subfolders"
                    foreach (string folder in Directory.GetDirectories(src))
                    {
                        string[] parts = folder.Split('\\');

                        if (!Directory.Exists(target + dx.ars(-1282656115) + parts[parts.Length - 1])) // "\\"
                            Directory.CreateDirectory(target + dx.ars(-1282656115) + parts[parts.Length - 1]); // "\\"

                        if (debug != null)
                            debug.Information(dx.ars(-1282774115) + folder); //"On Subfolder: " + folder

                        // The recursive source path is rebuilt from src and the folder's last
                        // segment, which names the same folder that was enumerated.
                        CopyDirectory(src + dx.ars(-1282656115) + parts[parts.Length - 1],
                            target + dx.ars(-1282656115) + parts[parts.Length - 1], includeSubFolders, overwrite, debug); //"\\"
                    }
                }
            }
        }
        public static void CopyDirectory(string src, string target)
        {
            lock (_lock)
            {
                CopyDirectory(src, target, true);
            }
        }

        /// <summary>
        /// Builds the path one folder at a time from its root. For a drive path, the root is
        /// everything up to and including the first separator, and each later segment is combined
        /// and created in turn. A path starting with the doubled separator takes its root up to the
        /// separator after the server segment, so the share becomes the first combined folder. With
        /// no separator at all, the root is empty and the whole path is created as a single
        /// relative folder.
        /// </summary>
        public static void CreateDirectoryTree(string inPath)
        {
            lock (_lock)
            {
                string[] dirs = inPath.Substring(inPath.IndexOf(dx.ars(-1282656115)) + 1).Split(new string[1] { dx.ars(-1282656115) } // "\\"
                    , StringSplitOptions.RemoveEmptyEntries);

                string diri = inPath.Substring(0, inPath.IndexOf(dx.ars(-1282656115)) + 1); // "\\"
                if (inPath.StartsWith(dx.ars(-1282608110))) // "\\\\"
                {
                    dirs = inPath.Substring(inPath.IndexOf(dx.ars(-1282656115), 2) + 1).Split(new string[1] { dx.ars(-1282656115) }, StringSplitOptions.RemoveEmptyEntries); //"\\"
                    diri = inPath.Substring(0, inPath.IndexOf(dx.ars(-1282656115), 2) + 1); //"\\"
                }

                foreach (string dir in dirs)
                {
                    diri = Path.Combine(diri, dir);

                    if (!Directory.Exists(diri))
                        Directory.CreateDirectory(diri);
                }
            }
        }


        public static void DeleteDirectoryIgnoreRO(string path)
        {
            DeleteDirectoryIgnoreRO(path, false);
        }
        /// <summary>
        /// Clears read-only on the folder, deletes its files after clearing their flags, and
        /// finally removes the folder. With recursive set, subfolders are emptied and removed
        /// first; without it, Directory.Delete throws if any subfolder remains. Exceptions are not
        /// caught here.
        /// </summary>
        public static void DeleteDirectoryIgnoreRO(string path, bool recursive)
        {
            DirectoryInfo di = new DirectoryInfo(path);
            if (di != null)
            {
                var attr = di.Attributes;
                if ((attr & (FileAttributes.ReadOnly)) == FileAttributes.ReadOnly)
                    File.SetAttributes(path, attr ^ FileAttributes.ReadOnly);
            }

            if (recursive)
            {
                foreach (string directory in Directory.GetDirectories(path))
                {
                    DeleteDirectoryIgnoreRO(directory, recursive);
                }
            }

            foreach (string file in Directory.GetFiles(path))
            {
                var attr = File.GetAttributes(file);
                if ((attr & (FileAttributes.ReadOnly)) == FileAttributes.ReadOnly)
                    File.SetAttributes(file, attr ^ FileAttributes.ReadOnly);
                File.Delete(file);
            }

            Directory.Delete(path);
        }

        public static void RemoveReadOnlyFlag(string path)
        {
            RemoveReadOnlyFlag(path, false);
        }

        /// <summary>
        /// Uses the same traversal as DeleteDirectoryIgnoreRO but only clears flags. Every
        /// exception is swallowed, so the first failure silently ends the rest of the walk.
        /// </summary>
        public static void RemoveReadOnlyFlag(string path, bool recursive)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(path);
                if (di != null)
                {
                    var attr = di.Attributes;
                    if ((attr & (FileAttributes.ReadOnly)) == FileAttributes.ReadOnly)
                        File.SetAttributes(path, attr ^ FileAttributes.ReadOnly);
                }

                if (recursive)
                {
                    foreach (string directory in Directory.GetDirectories(path))
                    {
                        RemoveReadOnlyFlag(directory, recursive);
                    }
                }

                foreach (string file in Directory.GetFiles(path))
                {
                    var attr = File.GetAttributes(file);
                    if ((attr & (FileAttributes.ReadOnly)) == FileAttributes.ReadOnly)
                        File.SetAttributes(file, attr ^ FileAttributes.ReadOnly);
                }
            }
            catch { }
        }
    }
}
