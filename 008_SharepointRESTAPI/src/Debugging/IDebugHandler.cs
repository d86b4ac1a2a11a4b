/*
 * Declares the debugging callbacks: a check for whether debugging is on, a start call that returns
 * a Guid, and information, error and stop calls that each take a Guid id.
 */
using System;

namespace SharepointRESTAPI.Debugging
{
    public interface IDebugHandler
    {
        bool OnDebuggingEnabled();
        Guid OnStartDebugging(string inMethodName);
        void OnInformation(Guid id, string inMethodName, string inMessage);
        void OnError(Guid id, string inMethodName, string inMessage, Exception ex);
        void OnStopDebugging(Guid id, string inMethodName, string inMessage);
    }
}
