using System;

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Arguments for a heartbeat of a web socket connection.
    /// </summary>
    public class AlvoriaWebSocketHeartBeatEventArgs : EventArgs
    {
        private readonly int _status;

        /// <summary>
        /// Gets Status that are associated with that event.
        /// </summary>
        public int Status
        {
            get { return _status; }
        }

        private readonly int _sequence;

        /// <summary>
        /// Gets the sequence number that is associated with that event.
        /// </summary>
        public int Sequence
        {
            get { return _sequence; }
        }


        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="status">Status of the heartbeat.</param>
        internal AlvoriaWebSocketHeartBeatEventArgs(int status)
        {
            // This overload leaves Sequence at its default of 0, so handlers cannot tell it apart
            // from an explicit sequence of 0.
            this._status = status;
        }

        /// <summary>
        /// Use this overload when the heartbeat carries a sequence number.
        /// </summary>
        internal AlvoriaWebSocketHeartBeatEventArgs(int status, int sequence)
        {
            this._status = status;
            this._sequence = sequence;
        }

    }
}
