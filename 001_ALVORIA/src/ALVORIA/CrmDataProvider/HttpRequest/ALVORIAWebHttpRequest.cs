/*
 * Creates and configures the HttpWebRequest that derived classes send. The constructor stores the
 * command and debugger guid and sets the HTTP method from the command's name. MERGE goes out as a
 * POST carrying override headers. Derived classes read _request, _command and _debuggerGuid
 * directly.
 */
using ALVORIA.CrmDataProvider.PerfectCoding;
using static NORVIRA.SharePointConnection;
using System;
using System.IO;
using System.Net;

namespace ALVORIA.CrmDataProvider.HttpRequest
{
    public class ALVORIAWebHttpRequest
    {
        protected HttpWebRequest _request;
        protected SupportedRESTCommands _command;
        /// <summary>
        /// Guid.Empty means log to the user debugger; otherwise the plugin debugger for this guid
        /// is used.
        /// </summary>
        protected Guid _debuggerGuid = Guid.Empty;

        protected ALVORIAWebHttpRequest(Uri inResource, SupportedRESTCommands inCommand = SupportedRESTCommands.POST, Guid? inDebuggerGuid = null)
        {
            if (inDebuggerGuid != null)
                _debuggerGuid = inDebuggerGuid.Value;
            IDebugger xDebugger = null;
            if (Debugger.DebuggingIsActive)
            {
                if (_debuggerGuid == Guid.Empty)
                    xDebugger = Debugger.UserDebugger.StartMemberDebugging();
                else
                    xDebugger = Debugger.PluginDebugger(_debuggerGuid).StartMemberDebugging();
            }

            _command = inCommand;
            _request = WebRequest.Create(inResource) as HttpWebRequest;
            _request.Method = inCommand.ToString();

            // For MERGE the method becomes "POST" with headers X-HTTP-Method: MERGE and IF-MATCH:
            // *, while _command keeps MERGE so ExecuteRequest still sends a body.
            if (inCommand == SupportedRESTCommands.MERGE)
            {
                _request.Method = SupportedRESTCommands.POST.ToString();
                _request.Headers.Add("X-HTTP-Method", "MERGE");
                _request.Headers.Add("IF-MATCH", "*");
                if (Debugger.DebuggingIsActive && xDebugger != null)
                    xDebugger.Information("Using X-HTTP-Method for MERGE");
            }

            _request.UserAgent = "ALVORIAWebFetch";
        }

        /// <summary>
        /// Gets the HTTPWebRequest object
        /// </summary>
        public HttpWebRequest Request
        {
            get
            {
                return _request;
            }
        }
    }
}
