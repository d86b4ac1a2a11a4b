using System;

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Arguments for a text message received over a web socket.
    /// </summary>
    public class AlvoriaWebSocketMessageReceivedEventArgs : EventArgs
    {
        private string _data;

        /// <summary>
        /// Gets MessageText that are associated with that event.
        /// </summary>
        public string Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Internal constructor that takes the data from the WebSocketSharp library.
        /// </summary>
        /// <param name="e">Arguments of WebSocketSharp library.</param>
        internal AlvoriaWebSocketMessageReceivedEventArgs(WebSocketSharp.MessageEventArgs e)
        {
            // Only the text form is kept; handlers that need raw bytes get them through
            // AlvoriaWebSocketBinaryReceivedEventArgs.RawData.
            this._data = e.Data;
        }
    }
}
