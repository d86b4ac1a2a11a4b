/*
 * Copies a file into place, overwriting the destination. It creates the target folder first and
 * clears a read-only flag on an existing destination so the overwrite can go ahead; a missing
 * source file is skipped without error.
 */
using System.IO;

internal struct FileUtilities
{
    #region Methods

    internal static void CopyFile(string sourcePath, string destPath)
    {
        if (!File.Exists(sourcePath))
        {
            return;
        }

        Directory.CreateDirectory(Path.GetDirectoryName(destPath));
        ClearReadOnly(destPath);
        File.Copy(sourcePath, destPath, true);
    }

    internal static void ClearReadOnly(string path)
    {
        if (!File.Exists(path))
        {
            return;
        }

        // ensure file is read-write
        File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
    }

    #endregion Methods
}
