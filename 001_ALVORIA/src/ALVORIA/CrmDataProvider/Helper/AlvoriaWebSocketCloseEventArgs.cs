using System;

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Provides information on the close of a web socket connection.
    /// </summary>
    public class AlvoriaWebSocketCloseEventArgs : EventArgs
    {
        /// <summary>
        /// Code is an unsigned 16-bit value, so it ranges from 0 to 65535.
        /// </summary>
        private ushort _code;
        private string _reason;
        private bool _wasClean;

        /// <summary>
        /// Gets the status code for the Close event.
        /// </summary>
        public ushort Code
        {
            get { return this._code; }
        }

        /// <summary>
        /// Gets the reason for the Close event.
        /// </summary>
        public string Reason
        {
            get { return this._reason; }
        }

        /// <summary>
        /// Gets a value indicating whether the connection closed cleanly.
        /// </summary>
        public bool WasClean
        {
            get { return this._wasClean; }
        }

        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="e">CloseEventArgs of WebSocketSharp library that is source of information for 
        /// AlvoriaWebSocketCloseEventArgs object.</param>
        internal AlvoriaWebSocketCloseEventArgs(WebSocketSharp.CloseEventArgs e)
        {
            // All three values are copied once at construction and never changed afterwards.
            this._code = e.Code;
            this._reason = e.Reason;
            this._wasClean = e.WasClean;
        }
    }
}
