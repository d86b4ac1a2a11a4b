using System;

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Arguments for a binary message received over a web socket.
    /// </summary>
    public class AlvoriaWebSocketBinaryReceivedEventArgs : EventArgs
    {
        private byte[] _data;
        
        /// <summary>
        /// Gets RawData that are associated with that event.
        /// </summary>
        public byte[] RawData
        {
            get { return _data; }
        }

        /// <summary>
        /// Internal constructor that takes the data from the WebSocketSharp library.
        /// </summary>
        /// <param name="e">Arguments of WebSocketSharp library.</param>
        internal AlvoriaWebSocketBinaryReceivedEventArgs(WebSocketSharp.MessageEventArgs e)
        {
            // The field is assigned only here; the class exposes no setter.
            this._data = e.RawData;
        }
    }
}
