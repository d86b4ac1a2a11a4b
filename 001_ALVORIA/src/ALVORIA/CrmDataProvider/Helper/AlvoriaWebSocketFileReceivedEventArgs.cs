using System;

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Arguments for a file received over a web socket.
    /// </summary>
    public class AlvoriaWebSocketFileReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Both fields are readonly and set only by the internal constructor, so code outside this
        /// assembly can neither create these arguments nor reassign their fields.
        /// </summary>
        private readonly string _fileName;
        private readonly byte[] _fileData;

        /// <summary>
        /// Gets FileName that are associated with that event.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
        }

        /// <summary>
        /// Gets FileData that are associated with that event.
        /// </summary>
        public byte[] FileData
        {
            get { return _fileData; }
        }

        /// <summary>
        /// Internal constructor.
        /// </summary>
        internal AlvoriaWebSocketFileReceivedEventArgs(string fileName, byte[] fileData)
        {
            this._fileName = fileName;
            this._fileData = fileData;
        }
    }
}
