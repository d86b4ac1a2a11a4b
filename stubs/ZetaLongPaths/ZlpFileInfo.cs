// Stand-in for ZetaLongPaths (not served on NuGet): ZlpFileInfo / ZlpDirectoryInfo with the members the
// template library calls, doing the file work for real over System.IO.
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Win32.SafeHandles;

namespace ZetaLongPaths
{
    public class ZlpFileInfo
    {
        private readonly string _path;

        // The path is kept as given and only resolved when a member is read, so an empty
        // placeholder can be constructed.
        public ZlpFileInfo(string path)
        {
            _path = path;
        }

        public string FullName { get { return Path.GetFullPath(_path); } }

        public string Name { get { return Path.GetFileName(_path); } }

        public string Extension { get { return Path.GetExtension(_path); } }

        public ZlpDirectoryInfo Directory { get { return new ZlpDirectoryInfo(Path.GetDirectoryName(FullName)); } }

        public byte[] ReadAllBytes()
        {
            return File.ReadAllBytes(FullName);
        }

        /// <summary>
        /// Opens the file for reading (GenericRead is the only access called) and hands its handle to
        /// the caller. Under Mono a FileStream built on a handle never closes it, so the share mode is
        /// not held: the opening stream stays alive as long as the handle and closes it once both are
        /// collected, and an exclusive share would lock the file for the rest of the run.
        /// </summary>
        public SafeFileHandle CreateHandle(Native.CreationDisposition creationDisposition, Native.FileAccess fileAccess, Native.FileShare fileShare)
        {
            var stream = new FileStream(FullName, (FileMode)creationDisposition, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
            OpenStreams.Add(stream.SafeFileHandle, stream);
            return stream.SafeFileHandle;
        }

        private static readonly ConditionalWeakTable<SafeFileHandle, FileStream> OpenStreams = new ConditionalWeakTable<SafeFileHandle, FileStream>();

        public override string ToString()
        {
            return FullName;
        }
    }

    public class ZlpDirectoryInfo
    {
        private readonly string _path;

        public ZlpDirectoryInfo(string path)
        {
            _path = path;
        }

        public string FullName { get { return Path.GetFullPath(_path); } }

        public string Name { get { return Path.GetFileName(FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)); } }

        public ZlpFileInfo[] GetFiles(string searchPattern, SearchOption searchOption)
        {
            return System.IO.Directory.GetFiles(FullName, searchPattern, searchOption).Select(f => new ZlpFileInfo(f)).ToArray();
        }

        public override string ToString()
        {
            return FullName;
        }
    }
}
