using System;

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Provides information on an error of a web socket connection.
    /// </summary>
    public class AlvoriaWebSocketErrorEventArgs : EventArgs
    {
        private Exception _exception;
        private string _message;


        /// <summary>
        /// Gets exception that are associated with that event.
        /// </summary>
        public Exception Exception
        {
            get { return _exception; }
        }

        /// <summary>
        /// Gets message that are associated with that event.
        /// </summary>
        public string Message
        {
            get { return this._message; }
        }

        /// <summary>
        /// Internal constructor that takes the data from the WebSocketSharp library.
        /// </summary>
        /// <param name="e">Arguments of WebSocketSharp library.</param>
        internal AlvoriaWebSocketErrorEventArgs(WebSocketSharp.ErrorEventArgs e)
        {
            // Both values are captured once at construction; nothing in this class changes them
            // later.
            this._message = e.Message;
            this._exception = e.Exception;
        }
    }
}
