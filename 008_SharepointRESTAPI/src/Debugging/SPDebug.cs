using System;
using System.Collections.Generic;

namespace SharepointRESTAPI.Debugging
{
    /// <summary>
    /// One debugging session of a member, handed to the registered IDebugHandlers. With no handler
    /// registered, or none reporting debugging as enabled, StartMemberDebugging returns null.
    /// </summary>
    public class SPDebug
    {
        public enum eMsg
        {
            INF,
            WRN,
            ERR
        }

        private static readonly List<IDebugHandler> handlers = new List<IDebugHandler>();
        private static readonly object handlerLock = new object();
        private readonly List<KeyValuePair<IDebugHandler, Guid>> sessions;
        private readonly string methodName;

        /// <summary>
        /// Messages below this level are dropped by Filter.
        /// </summary>
        public static eMsg Level { get; set; } = eMsg.INF;

        private SPDebug(string inMethodName, List<KeyValuePair<IDebugHandler, Guid>> inSessions)
        {
            methodName = inMethodName;
            sessions = inSessions;
        }

        /// <summary>
        /// Adds a handler; with inReplace the handlers registered before are dropped.
        /// </summary>
        public static void Register(IDebugHandler inHandler, bool inReplace)
        {
            lock (handlerLock)
            {
                if (inReplace) { handlers.Clear(); }
                if (inHandler != null && !handlers.Contains(inHandler)) { handlers.Add(inHandler); }
            }
        }

        public static SPDebug StartMemberDebugging(string inMethodName)
        {
            List<KeyValuePair<IDebugHandler, Guid>> started = new List<KeyValuePair<IDebugHandler, Guid>>();
            lock (handlerLock)
            {
                foreach (IDebugHandler handler in handlers)
                {
                    if (handler.OnDebuggingEnabled())
                    {
                        started.Add(new KeyValuePair<IDebugHandler, Guid>(handler, handler.OnStartDebugging(inMethodName)));
                    }
                }
            }
            return started.Count == 0 ? null : new SPDebug(inMethodName, started);
        }

        public SPDebug Filter(eMsg inLevel)
        {
            return inLevel >= Level ? this : null;
        }

        public void Notify(string inMessage)
        {
            foreach (var session in sessions) { session.Key.OnInformation(session.Value, methodName, inMessage); }
        }

        public void Error(string inMessage, Exception inException)
        {
            foreach (var session in sessions) { session.Key.OnError(session.Value, methodName, inMessage, inException); }
        }

        public void Stop(string inMessage = null)
        {
            foreach (var session in sessions) { session.Key.OnStopDebugging(session.Value, methodName, inMessage); }
        }
    }
}
