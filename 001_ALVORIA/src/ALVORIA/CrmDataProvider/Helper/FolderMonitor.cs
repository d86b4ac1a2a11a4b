/*
 * Watches one existing folder for last-write changes to files matching a fixed filter and forwards
 * them to subscribers of OnFolderEvent. Events pass through only between Start and Stop, and only
 * for the Changed change type.
 */
using System.IO;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.Helper
{
    public class FolderMonitor
    {
        public  delegate void FileChangeEvent(string itemPath, string itemName, WatcherChangeTypes operation);

        private FileChangeEvent _fileAltered;

        public event FileChangeEvent OnFolderEvent
        {
            add { _fileAltered += value; }
            remove { _fileAltered-= value; }
        }
        
        /// <summary>
        /// The started flag is checked as well as EnableRaisingEvents, so a notification already in
        /// flight after Stop is dropped.
        /// </summary>
        private void FileChange(object sender, FileSystemEventArgs args)
        {
            if (args.ChangeType == WatcherChangeTypes.Changed &&
                _fileAltered != null &&
                _oIsStarted != false)
                _fileAltered(args.FullPath, args.Name, args.ChangeType);
        }

        public string Folder
        {
            get { return _folder; }
            set
            {
                if (!Directory.Exists(value))
                    throw new System.ArgumentOutOfRangeException(dx.ars(-1282774455)); //"Folder to monitor doesn't exist/not a folder!"
                _folder = value;
            }
        }

        private string _folder;
        FileSystemWatcher _fsw;

        /// <summary>
        /// Folder is assigned before the watcher is built, so a missing folder throws
        /// ArgumentOutOfRangeException and no watcher is created.
        /// </summary>
        public FolderMonitor(string inFolder)
        {
            Folder = inFolder;
            _fsw = new FileSystemWatcher(inFolder, dx.ars(-1282774403)); //"*.pkg"
            _fsw.Changed += new FileSystemEventHandler(FileChange);
            _fsw.NotifyFilter = NotifyFilters.LastWrite;
        }

        bool _oIsStarted;

        public void Start()
        {
            _oIsStarted = true;
            _fsw.EnableRaisingEvents = true;
        }
        public void Stop()
        {
            _oIsStarted = false;
            _fsw.EnableRaisingEvents = false;
        }
    }
}
