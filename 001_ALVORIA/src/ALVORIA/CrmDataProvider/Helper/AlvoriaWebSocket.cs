/*
 * Wraps a WebSocketSharp client connection, passing its open, message, error and close events on
 * as this class's own events and adding a text heartbeat, automatic reconnection and reassembly of
 * chunked file messages. When the socket opens, a heartbeat loop waits until no traffic has been
 * seen for the heartbeat interval, then sends a numbered "TIME n" text and expects the peer to
 * echo that counter back before the next round. Sends and most receives stamp the shared
 * LastMessageTime, so activity in either direction postpones the heartbeat. On a close while
 * isConnect is set, the heartbeat is cancelled, a growing delay elapses, and Init builds a fresh
 * socket before reconnecting. Close and CloseAsync clear isConnect to stop this cycle.
 */
using ALVORIA.CrmDataProvider.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WebSocketSharp;
using WebSocketSharp.Server;
namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// used on the client side to connect to the websocket server.
    /// </summary>
    public class AlvoriaWebSocket
    {
        /// <summary>
        /// Last counter parsed from an incoming "TIME" text; the heartbeat loop compares it with
        /// its own send counter, and Init resets it to 0 for each new socket.
        /// </summary>
        private int heartBeatRec = 0;
        /// <summary>
        /// Milliseconds without any recorded traffic after which a heartbeat is sent.
        /// </summary>
        private readonly int HeartBeatInterval = 10000;  
        /// <summary>
        /// Upper bound in milliseconds on the reconnect delay computed in _ws_OnClose.
        /// </summary>
        private readonly int ReConnectInterval = 6000;   
        private WebSocket _ws = null;
        /// <summary>
        /// Set by Connect and ConnectAsync, cleared by Close and CloseAsync; it keeps the heartbeat
        /// loop running and decides whether a close leads to reconnection or is reported through
        /// OnClose.
        /// </summary>
        private bool isConnect = false;        
        /// <summary>
        /// Init replaces both token sources on every reconnect, so a Close cancels only the pair
        /// belonging to the current socket.
        /// </summary>
        private CancellationTokenSource _cancelHeartBeat;
        private CancellationTokenSource _cancelReConnect;
        private Task _heartBeatTask;
        private DateTime LastMessageTime;
        /// <summary>
        /// Count of reconnect attempts since the last successful open; _ws_OnOpen resets it, and
        /// _ws_OnClose multiplies it by 500 ms for the backoff.
        /// </summary>
        private int _reConnectTime = 0;
        /// <summary>
        /// 记录binary数据缓存
        /// </summary>
        private Dictionary<Guid, byte[]> ReceiveBinaryCash;
        #region Public Methdos
        public WebSocketState ReadyState { get { return _ws?.ReadyState ?? 0; } }
        public Uri Url { get { return _ws.Url; } }

        public event EventHandler OnOpen;
        public event EventHandler<AlvoriaWebSocketCloseEventArgs> OnClose;
        public event EventHandler<AlvoriaWebSocketMessageReceivedEventArgs> OnMessage;
        public event EventHandler<AlvoriaWebSocketBinaryReceivedEventArgs> OnBinary;
        public event EventHandler<AlvoriaWebSocketFileReceivedEventArgs> OnFile;
        public event EventHandler<AlvoriaWebSocketCloseEventArgs> OnConnectionLost;
        public event EventHandler<AlvoriaWebSocketHeartBeatEventArgs> OnHeartBeat;
        public event EventHandler OnPing;
        public event EventHandler<AlvoriaWebSocketErrorEventArgs> OnError;
        public event EventHandler<LogEventArgs> OnLog;
        #endregion
        public AlvoriaWebSocket(string url)
        {
            Init(url);
        }
        /// <summary>
        /// Called by the constructor and again by _ws_OnClose on reconnect; it replaces the socket,
        /// token sources and chunk cache, so partial transfers are dropped, while handlers attached
        /// to this class's events stay attached. EmitOnPing makes pings arrive in _ws_OnMessage
        /// with IsPing set.
        /// </summary>
        private void Init(string url)
        {
            heartBeatRec = 0;
            _cancelHeartBeat = new CancellationTokenSource();
            _cancelReConnect = new CancellationTokenSource();
            ReceiveBinaryCash = new Dictionary<Guid, byte[]>();
            _ws = new WebSocket(url);
            _ws.OnOpen += _ws_OnOpen;
            _ws.OnMessage += _ws_OnMessage;
            _ws.OnError += _ws_OnError;
            _ws.OnClose += _ws_OnClose;
            _ws.EmitOnPing = true;
        }
        /// <summary>
        /// The heartbeat task is stored so _ws_OnClose can await its end before reconnecting.
        /// </summary>
        private async void _ws_OnOpen(object sender, EventArgs e)
        {
            LastMessageTime = DateTime.Now;
            _reConnectTime = 0;
            OnOpen?.Invoke(sender, e);
            _heartBeatTask = StartHeartBeatTask();
            await _heartBeatTask;
        }
        /// <summary>
        /// Each pass waits out the rest of the interval, skips the heartbeat if traffic arrived
        /// meanwhile, closes the socket if the previous "TIME" was not echoed, and otherwise sends
        /// the next counter. Example: last traffic 4000 ms ago gives a 6000 ms wait; with nothing
        /// new after it, 10000 ms have passed and the check runs.
        /// </summary>
        private async Task StartHeartBeatTask()
        {
            OnLog?.Invoke(null, new LogEventArgs("Enter heartBeat timer"));
            int heartBeatSend = 0;
            do
            {
                OnLog?.Invoke(null, new LogEventArgs("Sleep()"));
                if (_ws.ReadyState == WebSocketState.Open && isConnect)
                {
                    try
                    {
                        OnLog?.Invoke(null, new LogEventArgs("Delay()"));
                        int min = 0;
                        int area = HeartBeatInterval;
                        
                        var now = DateTime.Now;
                        var timespan = now.Subtract(LastMessageTime);
                        // Math.Max keeps the delay from going negative: 12000 ms since the last
                        // traffic gives a 0 ms wait. A cancellation is swallowed and control falls
                        // to the state check below, where a closed socket ends the loop.
                        await Task.Delay(Math.Max(min, area - (int)timespan.TotalMilliseconds), _cancelHeartBeat.Token);
                        now = DateTime.Now;
                        timespan = now.Subtract(LastMessageTime);
                        if (timespan.TotalMilliseconds < HeartBeatInterval)
                        {
                            OnLog?.Invoke(null, new LogEventArgs("Message within interval, no ping"));
                            // In a do-while, continue jumps to the loop condition, so a closed
                            // socket still ends the loop here.
                            continue;
                        }
                    }
                    catch (TaskCanceledException)
                    {
                    }
                }
                // Check if sent or received any message. If not, send ping.
                OnLog?.Invoke(null, new LogEventArgs("CheckConnection()"));
                if (_ws.ReadyState == WebSocketState.Open && isConnect)
                {
                    if (heartBeatRec != heartBeatSend)//设备跳变时，断开重连
                    {
                        OnHeartBeat?.Invoke(null, new AlvoriaWebSocketHeartBeatEventArgs(3));
                        OnLog?.Invoke(null, new LogEventArgs($"heartBeatRec:{heartBeatRec}!=serverHeartBeat:{heartBeatSend}"));
                        // Example: after "TIME 3" was sent, heartBeatSend is 3; if no "TIME 3" has
                        // come back by the next round, this close fires _ws_OnClose, which
                        // reconnects while isConnect is still true.
                        _ws.CloseAsync(CloseStatusCode.InvalidData, "heartBeatRec!=serverHeartBeat");
                        return;
                    }
                    OnLog?.Invoke(null, new LogEventArgs("Ping Send"));
                    
                    // SendTaskAsync stamps LastMessageTime, so the next round waits a full
                    // interval.
                    await SendTaskAsync($"TIME {++heartBeatSend}");
                    OnHeartBeat?.Invoke(null, new AlvoriaWebSocketHeartBeatEventArgs(1, heartBeatSend));
                }
                OnLog?.Invoke(null, new LogEventArgs("---/CheckConnection()"));
            }
            while (_ws.ReadyState == WebSocketState.Open && isConnect);
            OnLog?.Invoke(null, new LogEventArgs("---/Leave heartBeat timer"));
        }
        private void _ws_OnMessage(object sender, MessageEventArgs e)
        {
            if (e.IsText)
            {
                // Heartbeat echoes do not stamp LastMessageTime. Substring(5) skips the "TIME "
                // prefix, so "TIME 7" yields 7; a failed parse still writes 0 to heartBeatRec, as
                // TryParse does, and raises no event.
                if (e.Data.StartsWith("TIME"))
                {
                    if (int.TryParse(e.Data.Substring(5), out heartBeatRec))
                    {
                        OnHeartBeat?.Invoke(sender, new AlvoriaWebSocketHeartBeatEventArgs(2, heartBeatRec));
                        return;
                    }
                }
                else
                {
                    LastMessageTime = DateTime.Now;
                    OnMessage?.Invoke(sender, new AlvoriaWebSocketMessageReceivedEventArgs(e));
                    return;
                }
            }
            else if (e.IsBinary)
            {
                LastMessageTime = DateTime.Now;
                // Chunk layout: the 7-byte "CS_File" marker, a 16-byte Guid at offset 7, an end
                // flag at 23, a file name from 24 up to the delimiter byte 58 (searched within at
                // most 250 bytes), then payload. The body always returns or breaks, so it runs at
                // most once; a break passes the raw message to OnBinary.
                while (e.RawData.Length > 24 && Encoding.UTF8.GetString(e.RawData, 0, 7) == "CS_File")
                {
                    int namestop;
                    byte[] olddata, newdata;
                    byte[] guidBytes = new byte[16];                        
                    Buffer.BlockCopy(e.RawData, 7, guidBytes, 0, 16);
                    var xguid = new Guid(guidBytes);
                    var xbool = BitConverter.ToBoolean(e.RawData, 23);
                    namestop = Array.IndexOf<byte>(e.RawData, 58 , 24, Math.Min(250, e.RawData.Length - 24));
                    if (namestop == -1)
                        break;
                    string filename = Encoding.UTF8.GetString(e.RawData, 24, namestop - 24);
                    olddata = new byte[0];
                    if (ReceiveBinaryCash.ContainsKey(xguid))
                        olddata = ReceiveBinaryCash[xguid];
                    // New length is the cached bytes plus everything after the delimiter: 100
                    // cached bytes, a 300-byte message and the delimiter at 40 give 100 + 300 - 40
                    // - 1 = 359.
                    newdata = new byte[olddata.Length + e.RawData.Length - namestop - 1];
                    Buffer.BlockCopy(olddata, 0, newdata, 0, olddata.Length);
                    Buffer.BlockCopy(e.RawData, namestop + 1, newdata, olddata.Length, e.RawData.Length - namestop - 1);
                    OnLog?.Invoke(null, new LogEventArgs($"receive data index:{filename} binary:{xbool}"));

                    // The old entry is removed first so an unfinished transfer is re-added with
                    // the merged buffer, while a finished one leaves no entry behind.
                    ReceiveBinaryCash.Remove(xguid);
                    if (!xbool)//true-end
                    {
                        ReceiveBinaryCash.Add(xguid, newdata);
                        return;
                    }
                    OnFile?.Invoke(sender, new AlvoriaWebSocketFileReceivedEventArgs(filename, newdata));
                    return;
                }
                // Binary data without a chunk header is passed on unchanged.
                OnBinary?.Invoke(sender, new AlvoriaWebSocketBinaryReceivedEventArgs(e));
                return;
            }
            else if (e.IsPing)
            {
                // Pings count as traffic and postpone the heartbeat.
                LastMessageTime = DateTime.Now;
               OnPing?.Invoke(sender, e); 
            }
        }
        /// <summary>
        /// Backoff is min(6000, attempts × 500) ms: the first retry waits 0 ms, the second 500 ms,
        /// and from the thirteenth on 6000 ms. Close or CloseAsync during the wait cancels it and
        /// clears isConnect, so the second check skips reconnecting and OnClose is raised for this
        /// close as well.
        /// </summary>
        private async void _ws_OnClose(object sender, CloseEventArgs e)
        {
           
            if (isConnect)
            {
                OnConnectionLost?.Invoke(sender, new AlvoriaWebSocketCloseEventArgs(e));
                _cancelHeartBeat.Cancel();
                if (_heartBeatTask != null)
                    await _heartBeatTask;
                try
                {
                    int d = Math.Min(ReConnectInterval, _reConnectTime++ * 500);
                    OnLog?.Invoke(null, new LogEventArgs($"---ReconnectTime:{d}"));
                    await Task.Delay(d, _cancelReConnect.Token);
                }
                catch (TaskCanceledException)
                {
                }
                if (isConnect)
                {
                    // The new socket reuses the old URL; the reconnect happens through
                    // ConnectAsync, so its result is reported later via OnOpen or another close.
                    Init(_ws.Url.ToString());
                    ConnectAsync();
                    return;
                }
            }
            OnClose?.Invoke(sender, new AlvoriaWebSocketCloseEventArgs(e));

        }
        public void Connect()
        {
            OnLog?.Invoke(null, new LogEventArgs("Enter-Connect"));
            // Set before connecting so the heartbeat loop started from _ws_OnOpen finds it true.
            isConnect = true;
            _ws.Connect();
            OnLog?.Invoke(null, new LogEventArgs("Leave-Connect"));
        }
       
        public void ConnectAsync()
        {
            OnLog?.Invoke(null, new LogEventArgs("Enter-ConnectAsync"));
            isConnect = true;
            _ws.ConnectAsync();
            OnLog?.Invoke(null, new LogEventArgs("Leave-ConnectAsync"));
        }
        public void Send(string data)
        {
            OnLog?.Invoke(null, new LogEventArgs("Enter-Send"));
            // Stamped before sending so the heartbeat treats this send as traffic.
            LastMessageTime = DateTime.Now;
            _ws.Send(data);
            OnLog?.Invoke(null, new LogEventArgs("Leave-Send"));
        }
        /// <summary>
        /// Turns the callback-based SendAsync into a Task by polling isCompleted about every
        /// millisecond and returns the success flag the callback reported. Restamping
        /// LastMessageTime on each poll keeps the heartbeat from firing during a long send.
        /// </summary>
        public async Task<bool> SendTaskAsync(string data)
        {
            bool isCompleted = false;
            bool isSended = false;
            OnLog?.Invoke(null, new LogEventArgs("Enter-SendTaskAsync"));
            LastMessageTime = DateTime.Now;

            _ws.SendAsync(data, (sendcallback) =>
            {
                OnLog?.Invoke(null, new LogEventArgs($"SendAsync-callback:{isSended = sendcallback}"));
                isCompleted = true;
            });
            OnLog?.Invoke(null, new LogEventArgs("SendAsync-started"));
            while (!isCompleted)
            {
                LastMessageTime = DateTime.Now;
                await Task.Delay(1);
            }
            OnLog?.Invoke(null, new LogEventArgs("Leave-SendTaskAsync"));
            return isSended;
        }                                                                                  
        public async Task<bool> SendFileTaskAsync(string fileName, byte[] fileData) 
        {
            bool isCompleted = false;
            bool isSended = false;
            OnLog?.Invoke(null, new LogEventArgs("Enter-SendFileTaskAsync"));
            LastMessageTime = DateTime.Now;
            byte[] temp = null;
            try
            {
                // Frames the file as one binary message: "CS_File", the name without its
                // directory, "CS_File_@_End", then the raw bytes. Any exception while building
                // this prefix is rethrown as an ArgumentException.
                temp = Encoding.UTF8.GetBytes($"CS_File" + Path.GetFileName(fileName) + $"CS_File_@_End");
            }
            catch
            {
                throw new ArgumentException($"FileName LengthLimit", "SendFile");
            }
            byte[] bytes = new byte[temp.Length + fileData.Length];
            Buffer.BlockCopy(temp, 0, bytes, 0, temp.Length);
            Buffer.BlockCopy(fileData, 0, bytes, temp.Length, fileData.Length);
            _ws.SendAsync(bytes, (sendcallback) =>
            {
                OnLog?.Invoke(null, new LogEventArgs($"SendFileAsync-callback:{isSended = sendcallback}"));
                isCompleted = true;
            });
            OnLog?.Invoke(null, new LogEventArgs("SendFileAsync-started"));
            while (!isCompleted)
            {
                LastMessageTime = DateTime.Now;
                await Task.Delay(1);
            }
            OnLog?.Invoke(null, new LogEventArgs("Leave-SendFileTaskAsync"));
            return isSended;
        } 
        public void Close()
        {
            OnLog?.Invoke(null, new LogEventArgs("Enter-Close"));
            // Cleared first so the resulting close event goes to OnClose instead of starting a
            // reconnect; cancelling both sources ends a pending heartbeat wait or reconnect delay.
            isConnect = false;
            _cancelHeartBeat.Cancel();
            _cancelReConnect.Cancel();
            _ws.Close(CloseStatusCode.Normal, "normal clost");
            OnLog?.Invoke(null, new LogEventArgs("Leave-Close"));
        }
        public void CloseAsync()
        {
            OnLog?.Invoke(null, new LogEventArgs("Enter-CloseAsync"));
            isConnect = false;
            _cancelHeartBeat.Cancel();
            _cancelReConnect.Cancel();
            // Same steps as Close, but the close handshake runs without blocking the caller.
            _ws.CloseAsync(CloseStatusCode.Normal, "normal clost");
            OnLog?.Invoke(null, new LogEventArgs("Leave-CloseAsync"));
        }
        private void _ws_OnError(object sender, WebSocketSharp.ErrorEventArgs e)
        {
            OnError?.Invoke(sender, new AlvoriaWebSocketErrorEventArgs(e));
        }
    }
}
