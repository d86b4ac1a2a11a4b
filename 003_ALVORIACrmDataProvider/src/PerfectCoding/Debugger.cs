/*
 * Writes structured debug lines for member calls. Lines go to subscribed events and, when enabled,
 * to per-identity log files that roll over into zip archives. UserDebug is the factory: each
 * StartMemberDebugging call builds a TaggedDebugger and relays that debugger's events to its own.
 * It also holds the shared indent counter and a stack of recorded exceptions. TaggedDebugger
 * formats start, information, parameter, error and finish lines and routes each one through
 * DebugMsg. DebugMsg picks the event and file targets from the static Debugger settings and
 * serialises file writes under a lock. ZipFunctions archives a log file next to itself and then
 * purges the folder.
 */
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using ALVORIA.CrmDataProvider.BrimeZa;

namespace ALVORIA.CrmDataProvider.PerfectCoding
{
    /// <summary>
    /// One debugging scope for a single member, opened by UserDebug.StartMemberDebugging and closed
    /// by StopMemberDebugging. Every line it emits carries its instance ID, member name, calling
    /// assembly and the owning UserDebug's Tag.
    /// </summary>
    [Serializable]
    public class TaggedDebugger : IDebugger, IStaticDebugger
    {
        /// <summary>
        /// Owning UserDebug. It supplies the file name, identity, extension data, exception stack
        /// and indent counter, so most members expect it to be set.
        /// </summary>
        private UserDebug parent = null;
        /// <summary>
        /// These five events are fired from DebugMsg. UserDebug subscribes relay handlers to them,
        /// and the object events may also feed the default collectors hooked in the constructor.
        /// </summary>
        public event Debugger.WriteLogLine OnWriteLogLine;
        public event Debugger.WriteLogLineExtension OnWriteLogLineExtension;
        public event Debugger.WriteLogObject OnWriteLogObject;
        public event Debugger.WriteLogObjectExtension OnWriteLogObjectExtension;
        public event Debugger.WriteLogLineSource OnWriteLogLineSource;
        /// <summary>
        /// Null when there is no parent; otherwise the parent's Tag, which DebugMsg falls back to
        /// for LegacyColumnInvokes.
        /// </summary>
        public object ParentTag
        {
            get
            {
                return (parent != null ? parent.Tag : null);
            }
        }
        private string _indentLevel = "";
        /// <summary>
        /// Passed as the indent of every line this debugger emits. The private setter stores an
        /// empty string whatever value it is given.
        /// </summary>
        public string IndentLevel
        {
            get { return _indentLevel; }
            private set { _indentLevel = ""; }
        }
        /// <summary>
        /// Set by DebugMethodStart: either the resolved member name plus " - " and optional stack
        /// text, or the caller-supplied name unchanged.
        /// </summary>
        public string MethodHeader { get; private set; }
        public string MethodName { get; set; }
        /// <summary>
        /// Reading delegates to the parent, whose getter pops its exception stack, so each read
        /// consumes one stored exception. Writing pushes onto that stack and is silently dropped
        /// when there is no parent.
        /// </summary>
        public Exception LastException
        {
            get
            {
                return parent.LastException;
            }
            set
            {
                if (parent != null)
                {
                    parent.LastException = value;
                }
            }
        }
        /// <summary>
        /// A fresh GUID per debugger, stamped on every line so that interleaved output from several
        /// scopes can be told apart.
        /// </summary>
        private string instanceID = System.Guid.NewGuid().ToString();
        private DateTime debugStartTS = DateTime.Now;
        /// <summary>
        /// Reset right after the start line is written, so the runtime reported by
        /// StopMemberDebugging excludes the header work.
        /// </summary>
        private DateTime methodStartTS = DateTime.Now;
        /// <summary>
        /// Captured once as the debugger is constructed, and passed to every DebugLine it creates.
        /// </summary>
        internal string callingAssemblyName = Assembly.GetCallingAssembly().FullName;

        /// <summary>
        /// With hookDefaultEvents true, both object events are wired to the static Debugger
        /// collectors, so lines reach them even if UserDebug's relays have no subscribers.
        /// </summary>
        internal TaggedDebugger(UserDebug inParent, int inLevel, bool hookDefaultEvents = true)
        {
            parent = inParent;
            if (hookDefaultEvents)
            {
                this.OnWriteLogObject += Debugger.Debugger_OnLogObjectCollectorEvent;
                this.OnWriteLogObjectExtension += Debugger.Debugger_OnLogObjectExtensionCollectorEvent;
            }
        }

        /// <summary>
        /// Writes the StartBlock line through DebugMethodStart and then starts the member runtime
        /// clock.
        /// </summary>
        public void StartMemberDebugging(string inOptionalMethodName, string inMessage)
        {
            DebugMethodStart(inOptionalMethodName, inMessage);
            methodStartTS = DateTime.Now;
        }

        /// <summary>
        /// Works out the member name and header, then emits one StartBlock line. When a name is
        /// given and full stack tracing is off, no stack walk is done and the given name is used as
        /// both MethodName and MethodHeader.
        /// </summary>
        internal void DebugMethodStart(string inOptionalMethodName, string inMessage)
        {
            int skippedFrames = 3; //skip DebugMethodStart; StartMemberDebugging and perfectcodig-internal-method
            StackTrace stackTrace = null;
            MethodBase methodBase = null;
            string methodHeader = "";
            // A stack walk happens when no name was supplied or when full stack tracing is on. In
            // the second case the walked name replaces the supplied one.
            if (string.IsNullOrEmpty(inOptionalMethodName) || Debugger.FullStackTrace)
            {
                stackTrace = new StackTrace();
                skippedFrames = 3;

                // Reads the frame at index skippedFrames. Its MethodName attribute, if present,
                // wins over the reflected method name.
                methodBase = stackTrace.GetFrame(skippedFrames).GetMethod();
                string mName = methodBase.Name;
                string mHeader = "";
                object[] attributes = methodBase.GetCustomAttributes(typeof(MethodName), false);
                if (attributes.Length > 0)
                {
                    // Any failure while reading the attribute leaves mHeader empty, and the
                    // reflected name is kept.
                    try
                    {
                        mHeader += ((MethodName)attributes[0]).Name;
                    }
                    catch
                    {
                    }
                }
                if (!string.IsNullOrEmpty(mHeader))
                {
                    mName = mHeader;
                }
                this.MethodName = mName;
                // The walked name gets a " - " separator, so that appended stack text reads as
                // "Name - <=Caller (...)".
                methodHeader = mName + " - ";

                MethodHeader = methodHeader;
            }
            else
            {
                this.MethodName = inOptionalMethodName;
                MethodHeader = inOptionalMethodName;
            }
            // stackTrace is never null here, because full stack tracing forces the first branch
            // above. skippedFrames moves one frame further out, and at most StackTraceLogDepth
            // frames are shown, capped at FrameCount. Example: with depth 3 and 10 frames, frames
            // 4 to 6 are appended, each as "<=Name (System.String,System.Int32)", with the
            // trailing comma trimmed and "()" used for no parameters.
            if (Debugger.FullStackTrace)
            {
                skippedFrames++;
                int framesToShow = skippedFrames + Debugger.StackTraceLogDepth;
                if (framesToShow > stackTrace.FrameCount) framesToShow = stackTrace.FrameCount;
                string stackDebug = "";
                for (int i = skippedFrames; i < framesToShow; i++)
                {
                    methodBase = stackTrace.GetFrame(i).GetMethod();
                    stackDebug += "<=" + methodBase.Name;
                    ParameterInfo[] parameters = methodBase.GetParameters();
                    stackDebug += " (";
                    foreach (ParameterInfo p in parameters)
                    {
                        stackDebug += p.ParameterType.ToString() + ",";
                    }
                    stackDebug = stackDebug.TrimEnd(',') + ")";
                }
                methodHeader += stackDebug;
                MethodHeader = methodHeader;
            }
            // The line is created with the name and message text, but its Message is then set to
            // the computed header, and that header is what DebugMsg sends on.
            DebugLine dLine = DebugLine.New(Debugger.eMsgType.StartBlock, IndentLevel, instanceID, this.MethodName + " " + inMessage, this.callingAssemblyName, ParentTag);
            dLine.Message = methodHeader;
            DebugMsg(dLine);
        }

        /// <summary>
        /// Core error writer, used by every public overload. It emits an Error opening line, an
        /// optional Information line and an Exception line with the message. Next come fault
        /// details read by reflection, then a StackTrace line and a closing Error line.
        /// additionalIndent is applied only to the stack trace line.
        /// </summary>
        protected virtual void Error(string inInformation, Exception inException, string additionalIndent)
        {
            string dbgMsg = "";
            if (inException == null)
            {
                // A null exception is replaced by a placeholder ArgumentException, so the rest of
                // the method always has a type, message and stack trace to read.
                inException = new ArgumentException("Method Error did not receive an Error object");
            }
            dbgMsg = dbgMsg + "StartOfException " + inException.GetType().ToString();
            DebugLine dLine = DebugLine.New(Debugger.eMsgType.Error, this.IndentLevel, instanceID, this.MethodName, this.callingAssemblyName, ParentTag);
            dLine.Message = dbgMsg;
            DebugMsg(dLine);
            // The information line is written only when inInformation is non-empty; the public
            // overloads pass "" when there is nothing to add.
            if (inInformation.Length > 0)
            {
                dbgMsg = "Information:" + inInformation;
                dLine = DebugLine.New(Debugger.eMsgType.Error, this.IndentLevel, instanceID, this.MethodName, this.callingAssemblyName, ParentTag);
                dLine.Message = dbgMsg;
                DebugMsg(dLine);
            }
            dbgMsg = "";
            dbgMsg = dbgMsg + "Message: " + inException.Message;
            dLine = DebugLine.New(Debugger.eMsgType.Exception, this.IndentLevel, instanceID, this.MethodName, this.callingAssemblyName, ParentTag);
            dLine.Message = dbgMsg;
            DebugMsg(dLine);
            PropertyInfo propDetail, propMsg, propTraceText, propInnerFault;
            MethodInfo method;

            Type type = null;
            type = inException.GetType();

            bool detailWasRead = false;
            //special handling for error types Microsoft.Xrm.Sdk.OrganizationServiceFault with generic arg
            try
            {
                Type[] genericArgs = null;
                object temp = null;
                // The generic arguments are found through reflection: first the public
                // GenericTypeArguments property of Type, and if that is missing, a
                // GetGenericTypeArguments method. Either way genericArgs stays null when neither
                // is found.
                propDetail = typeof(Type).GetProperty("GenericTypeArguments", BindingFlags.Instance | BindingFlags.Public);
                if (propDetail != null)
                {
                    temp = propDetail.GetValue(type, null);
                    if (temp != null)
                    {
                        genericArgs = (Type[])temp;
                    }
                }
                else
                {
                    method = typeof(Type).GetMethod("GetGenericTypeArguments", BindingFlags.Instance | BindingFlags.Public);
                    if (method != null)
                    {
                        temp = method.Invoke(type, null);
                        if (temp != null)
                        {
                            genericArgs = (Type[])temp;
                        }
                    }
                }
                // Matches a FaultException whose single generic argument is
                // OrganizationServiceFault. The check uses full type names, so no compile-time
                // reference to those types is used.
                if (type.BaseType.FullName == "System.ServiceModel.FaultException" &&
                    genericArgs != null && genericArgs.Length == 1 &&
                    genericArgs[0].FullName == "Microsoft.Xrm.Sdk.OrganizationServiceFault")
                {
                    propDetail = type.GetProperty("Detail", BindingFlags.Instance | BindingFlags.Public);
                    if (propDetail != null)
                    {
                        var item = propDetail.GetValue(inException, null);
                        object faultMessage = null;
                        object traceText = null;

                        if (item != null)
                        {
                            propMsg = item.GetType().GetProperty("Message", BindingFlags.Instance | BindingFlags.Public);
                            propTraceText = item.GetType().GetProperty("TraceText", BindingFlags.Instance | BindingFlags.Public);
                            propDetail = item.GetType().GetProperty("InnerFault", BindingFlags.Instance | BindingFlags.Public);
                            // The InnerFault walk runs only when both Message and InnerFault
                            // properties exist; TraceText is read through its property on every
                            // pass.
                            if (propMsg != null && propDetail != null)
                            {
                                // Walks the fault chain, logging each fault's type, Message and
                                // TraceText. The walk moves to InnerFault after Message is logged,
                                // or after TraceText when Message is null, and stops once item is
                                // null or both values are null. Example: fault A with message and
                                // inner fault B, where B has a message and no inner fault. This
                                // gives type A, message A, type B, message B, and then ends
                                // because InnerFault is null.
                                while (item != null)
                                {
                                    dLine = DebugLine.New(Debugger.eMsgType.Exception, this.IndentLevel, instanceID, this.MethodName, this.callingAssemblyName, ParentTag);
                                    dLine.Message = "InnerFault: " + item.GetType().ToString();
                                    DebugMsg(dLine);
                                    faultMessage = propMsg.GetValue(item, null);
                                    traceText = propTraceText.GetValue(item, null);
                                    if (faultMessage != null)
                                    {
                                        dbgMsg = "Message: " + faultMessage.ToString();
                                        dLine = DebugLine.New(Debugger.eMsgType.Exception, this.IndentLevel, instanceID, this.MethodName, this.callingAssemblyName, ParentTag);
                                        dLine.Message = dbgMsg;
                                        DebugMsg(dLine);
                                        item = propDetail.GetValue(item, null);
                                    }
                                    if (traceText != null)
                                    {
                                        dbgMsg = "TraceText: " + traceText.ToString();
                                        dLine = DebugLine.New(Debugger.eMsgType.Exception, this.IndentLevel, instanceID, this.MethodName, this.callingAssemblyName, ParentTag);
                                        dLine.Message = dbgMsg;
                                        DebugMsg(dLine);
                                        if (faultMessage == null)
                                        {
                                            item = propDetail.GetValue(item, null);
                                        }
                                    }
                                    if (traceText == null && faultMessage == null)
                                    {
                                        item = null;
                                    }
                                }
                            }
                        }
                    }
                    // Marks the details as handled once the type matched, even if Detail was
                    // missing or empty, which keeps the name-based switch below from running.
                    detailWasRead = true;
                }
            }
            catch (Exception)
            {
                //error while trying to read nested exeptions - standard handling of exceptions will be perfomed
            }

            //further detail debugging for SoapExceptions and microsoft xrm service faults
            if (!detailWasRead)
            {
                object item;
                // Runs only when the generic fault path did not match or threw. SoapException
                // contributes its Detail node's OuterXml; OrganizationServiceFault contributes its
                // Reason.
                switch (type.FullName)
                {
                    case "System.Web.Services.Protocols.SoapException":
                    case "Microsoft.Xrm.Sdk.OrganizationServiceFault":
                        if (type.FullName == "System.Web.Services.Protocols.SoapException")
                        {
                            item = null;
                            propDetail = type.GetProperty("Detail", BindingFlags.Instance | BindingFlags.Public);
                            if (propDetail != null)
                            {
                                item = propDetail.GetValue(inException, null);
                            }
                            dbgMsg = "";
                            if (item != null)
                            {
                                propDetail = item.GetType().GetProperty("OuterXml", BindingFlags.Instance | BindingFlags.Public);
                                // Detail is read as an object with an OuterXml property. "Details:
                                // No information" is logged when Detail is null.
                                dbgMsg = dbgMsg + "Details: " + propDetail.GetValue(item, null).ToString();
                            }
                            else
                            {
                                dbgMsg += "Details: No information";
                            }
                            dLine = DebugLine.New(Debugger.eMsgType.Exception, this.IndentLevel, instanceID, this.MethodName, this.callingAssemblyName, ParentTag);
                            dLine.Message = dbgMsg;
                            DebugMsg(dLine);
                        }
                        else if (type.FullName == "Microsoft.Xrm.Sdk.OrganizationServiceFault")
                        {
                            dbgMsg = "";
                            // The Reason line is written only when the property exists. If its
                            // value is null, the line is written with an empty message.
                            propDetail = type.GetProperty("Reason", BindingFlags.Instance | BindingFlags.Public);
                            if (propDetail != null)
                            {
                                item = propDetail.GetValue(inException, null);
                                if (item != null)
                                {
                                    dbgMsg = dbgMsg + "Reason: " + item.ToString();
                                }
                                dLine = DebugLine.New(Debugger.eMsgType.Exception, this.IndentLevel, instanceID, this.MethodName, this.callingAssemblyName, ParentTag);
                                dLine.Message = dbgMsg;
                                DebugMsg(dLine);
                            }
                        }
                        break;
                }
            }

            //stackTrace
            dbgMsg = "";
            // Line breaks in the stack trace become "#" so the whole trace fits on one log line.
            // additionalIndent shifts only this line, which is how InnerError sets nested traces
            // apart.
            dbgMsg = dbgMsg + "StackTrace: " + Environment.NewLine + inException.StackTrace;
            dLine = DebugLine.New(Debugger.eMsgType.StackTrace, this.IndentLevel + additionalIndent, instanceID, this.MethodName, this.callingAssemblyName, ParentTag);
            dLine.Message = dbgMsg.Replace("\r\n", "#");
            DebugMsg(dLine);
            // dbgMsg still holds the stack trace text here. The closing Error line therefore
            // carries that text followed by "EndOfException" and the type name.
            dbgMsg = dbgMsg + "EndOfException " + inException.GetType().ToString();
            dLine = DebugLine.New(Debugger.eMsgType.Error, this.IndentLevel, instanceID, this.MethodName, this.callingAssemblyName, ParentTag);
            dLine.Message = dbgMsg;
            DebugMsg(dLine);
        }

        /// <summary>
        /// Wraps a plain message in a new Exception. Its stack trace is empty because it is never
        /// thrown, so the stack trace line shows no frames.
        /// </summary>
        public void Error(string errorMessage)
        {
            this.Error(new Exception(errorMessage));
        }

        /// <summary>
        /// Same output as the core method, with no information line and no extra indent.
        /// </summary>
        public void Error(Exception inException)
        {
            this.Error("", inException, "");
        }

        public void Error(string inInformation, Exception inException)
        {
            this.Error(inInformation, inException, "");
        }

        /// <summary>
        /// Logs a nested exception with its stack trace line indented by two extra spaces.
        /// </summary>
        public void InnerError(Exception inException)
        {
            this.Error("", inException, "  ");
        }

        /// <summary>
        /// Passes a prebuilt line straight to DebugMsg, so it gets the same event and file routing
        /// as generated lines.
        /// </summary>
        public void Write(DebugLine inMsg)
        {
            this.DebugMsg(inMsg);
        }

        /// <summary>
        /// Logs the calling method's signature and, when their number matches, the values passed
        /// in. Any failure is swallowed so the caller keeps running.
        /// </summary>
        public void Parameters(params object[] prm)
        {
            try
            {
                // Frame 1 is the method that called Parameters, so the caller must pass its own
                // arguments in declaration order.
                StackFrame stackFrame = new StackFrame(1); //actual method
                MethodBase method = stackFrame.GetMethod();
                ParameterInfo[] parameters = method.GetParameters();
                Information("[" + method.Name + "] : " + parameters.Length);
                // Values are paired with parameters by position only when the counts are equal.
                // Example: for Foo(int a, string b = "x") called as Parameters(5, null), this logs
                // "[Foo] : 2", then "System.Int32 a:5", then "System.String(Optional=x) b:null".
                bool parametersWereGiven = ((prm != null) && (prm.Length == parameters.Length));
                int index = 0;
                foreach (var p in parameters)
                {
                    if (parametersWereGiven)
                    {
                        Information(p.ParameterType.ToString() +
                            (p.HasDefaultValue ? ("(Optional=" + (p.DefaultValue ?? "null") + ")") : "") +
                            " " + p.Name + ":" + (prm[index] ?? "null"));
                    }
                    else
                    {
                        Information(p.ParameterType.ToString() +
                            (p.HasDefaultValue ? ("(Optional=" + (p.DefaultValue ?? "null") + ")") : "") +
                            " " + p.Name);
                    }
                    index++;
                }
                // On a count mismatch each parameter is logged without a value, and then the raw
                // values are listed with their runtime types, "Null Value" standing for nulls.
                if (!parametersWereGiven)
                {
                    Information("Unmatched parameter value list:");
                    if (prm != null)
                    {
                        foreach (var pvalue in prm)
                        {
                            Information(pvalue == null ? "Null Value" : pvalue.GetType().ToString() + ":" + pvalue);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Flattens line breaks to "#" so that one Information call always produces one log line.
        /// </summary>
        public void Information(string inMsg)
        {
            DebugLine dLine = DebugLine.New(Debugger.eMsgType.Information, this.IndentLevel, instanceID, this.MethodName, this.callingAssemblyName, ParentTag);
            dLine.Message = inMsg.Replace("\r\n", "#");
            this.DebugMsg(dLine);
        }

        public void StopMemberDebugging()
        {
            StopMemberDebugging(null);
        }

        /// <summary>
        /// Emits the EndBlock line with the runtime in seconds since StartMemberDebugging. It then
        /// lowers the shared indent counter and calls CleanUp. Example: "FINISH Load(done);
        /// MemberRuntime in Seconds : 0.42".
        /// </summary>
        public void StopMemberDebugging(string dbgFinallyMessage)
        {
            var message = "FINISH " + this.MethodName;
            if (!string.IsNullOrEmpty(dbgFinallyMessage))
            {
                message += "(" + dbgFinallyMessage + ")";
            }
            message += "; MemberRuntime in Seconds : " + DateTime.Now.Subtract(methodStartTS).TotalSeconds;
            DebugLine dLine = DebugLine.New(Debugger.eMsgType.EndBlock, this.IndentLevel, instanceID, this.MethodName, this.callingAssemblyName, ParentTag);
            dLine.Message = message;
            DebugMsg(dLine);
            // Undoes the increment made in UserDebug.StartMemberDebugging. The counter is static,
            // so starts and stops must pair up across all UserDebug instances.
            parent.UserIndentLevel--;
            CleanUp();
        }

        /// <summary>
        /// Hook that subclasses can override; it runs after the finish line is written.
        /// </summary>
        protected virtual void CleanUp()
        {
        }

        /// <summary>
        /// Reflects only the global Debugger switch; it does not gate the event targets, only the
        /// file target in DebugMsg.
        /// </summary>
        public bool Active
        {
            get
            {
                return Debugger.DebuggingIsActive;
            }
        }

        /// <summary>
        /// Static, so file writes from every debugger instance in the process are serialised.
        /// </summary>
        private static object LockObj = new object();

        /// <summary>
        /// Sends one line to each enabled target: string events, object events, then the file.
        /// Exceptions anywhere are swallowed, so logging never throws to the caller.
        /// </summary>
        protected virtual void DebugMsg(DebugLine inDebugLine)
        {
            try
            {
                var debugMsg = inDebugLine.ToString();
                // Request ID from the extension data takes precedence, and the parent Tag is the
                // fallback for the legacy column.
                if (parent.DebugExtensionData != null)
                {
                    inDebugLine.LegacyColumnInvokes = parent.DebugExtensionData.LocalRequestID.ToString();
                }
                else if (this.ParentTag != null)
                {
                    inDebugLine.LegacyColumnInvokes = this.ParentTag.ToString();
                }
                // String handlers receive debugMsg by ref, and the text they leave there is what
                // is later written to the file.
                if ((Debugger.Debugtarget & (Debugger.eDebugTarget.eEvent)) == Debugger.eDebugTarget.eEvent)
                {
                    if (OnWriteLogLine != null)
                    {
                        OnWriteLogLine(ref debugMsg);
                    }
                    if (OnWriteLogLineSource != null)
                    {
                        OnWriteLogLineSource(ref debugMsg, parent.SourceParameters);
                    }
                    if (OnWriteLogLineExtension != null && parent != null)
                    {
                        OnWriteLogLineExtension(ref debugMsg, parent.DebugExtensionData);
                    }
                }
                // Object handlers receive the DebugLine itself, including the LegacyColumnInvokes
                // value set above.
                if ((Debugger.Debugtarget & (Debugger.eDebugTarget.eObjectEvent)) == Debugger.eDebugTarget.eObjectEvent)
                {
                    if (OnWriteLogObject != null)
                    {
                        OnWriteLogObject(inDebugLine);
                    }
                    if (OnWriteLogObjectExtension != null && parent != null)
                    {
                        OnWriteLogObjectExtension(inDebugLine, parent.DebugExtensionData);
                    }
                }
                // The file target has its own flag, so events can run with file logging off.
                if ((Debugger.Debugtarget & (Debugger.eDebugTarget.eFile)) != Debugger.eDebugTarget.eFile)
                {
                    return;
                }

                // File output also needs either the general or the fetch debugging switch to be
                // on.
                if (!Active && !Debugger.FetchDebuggingIsActive)
                {
                    return;
                }
                // With no folder configured, output is either dropped or redirected to the temp
                // folder. The redirect is stored globally, so it applies to all later writes.
                if (Debugger.DebugFolderLocation == string.Empty)
                {
                    if (!Debugger.DebugToTempOnNoFolder) return;
                    Debugger.DebugFolderLocation = Path.GetTempPath();
                }
                {
                    // Everything from log discovery to the write and the size update happens under
                    // one lock. This keeps the shared LogFiles map and the file contents
                    // consistent.
                    lock (LockObj)
                    {
                        try
                        {
                            string fileName = Path.Combine(Debugger.DebugFolderLocation, parent.DebugFileName);
                            // Identity is the key into the shared LogFiles map, so all debuggers
                            // of one UserDebug append to the same file.
                            string key = parent.Identity;
                            // Only before the first file is registered in this process: older logs
                            // in the "log" folder whose names start with the configured name plus
                            // "_" are zipped and then deleted. Names containing
                            // "WebConnectionControllerInstance" are skipped, and a log is deleted
                            // only after its zip succeeds.
                            if (Debugger.LogFiles.Logs.Count == 0)
                            {
                                string fileNameStart = new FileInfo(fileName).Name.Replace(".log", "_");
                                DirectoryInfo logFolder = new FileInfo(fileName).Directory;
                                // Log files always live in a "log" subfolder of the configured
                                // location, which is created on demand, unless the location
                                // already ends in "log".
                                if (logFolder.Name.ToLower() != "log")
                                {
                                    logFolder = new DirectoryInfo(Path.Combine(logFolder.FullName, "log"));
                                    if (!logFolder.Exists)
                                    {
                                        logFolder.Create();
                                    }
                                }
                                // GetFiles is looked up and invoked through reflection with a
                                // pattern and a SearchOption. If no such overload is found, the
                                // cleanup is skipped.
                                MethodInfo method = logFolder.GetType().GetMethod("GetFiles", new Type[] { typeof(string), typeof(SearchOption) });
                                if (method != null)
                                {
                                    foreach (var log in (FileInfo[])method.Invoke(logFolder, new object[] { "*.log", SearchOption.TopDirectoryOnly }))
                                    {
                                        {
                                            if (!log.Name.ToLower().Contains("WebConnectionControllerInstance".ToLower()) && log.Name.StartsWith(fileNameStart))
                                            {
                                                if (Debugger.ZipLogFile(log.FullName))
                                                {
                                                    File.Delete(log.FullName);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // First write for this identity creates a uniquely named file.
                            // Example: "debug.log" becomes
                            // "log\debug_<UserIdentity>_yyyyMMdd_HH-mm-ss-fff.log", and it is
                            // registered with size 0.
                            if (!Debugger.LogFiles.Logs.ContainsKey(key))
                            {
                                string newFileName = string.Empty;
                                FileInfo fi = new FileInfo(fileName);
                                if (fi.Directory.Name.ToLower() != "log")
                                {
                                    var logDir = new DirectoryInfo(Path.Combine(fi.DirectoryName, "log"));
                                    if (!logDir.Exists)
                                    {
                                        logDir.Create();
                                    }
                                    newFileName = Path.Combine(logDir.FullName, fi.Name);
                                }
                                else
                                {
                                    newFileName = fi.FullName;
                                }
                                newFileName = newFileName.Replace(".log", "_" + parent.UserIdentity + "_" + DateTime.Now.ToString("yyyyMMdd_HH-mm-ss-fff") + ".log");
                                Debugger.LogFiles.Logs.Add(key, new LogFileHelper(newFileName, 0));
                                fileName = newFileName;
                            }
                            else
                            {
                                // Rollover happens when the tracked byte count exceeds
                                // MAX_LOGFILE_SIZE. A new timestamped name is recorded and the
                                // size is reset before the old file is zipped. The old file is
                                // deleted only after a successful zip.
                                if (Debugger.LogFiles.Logs[key].LogFileSize > Debugger.MAX_LOGFILE_SIZE)
                                {
                                    DateTime start = DateTime.Now;
                                    TimeSpan runtime;
                                    FileInfo fi = new FileInfo(Debugger.LogFiles.Logs[key].LogFileName);
                                    FileInfo configuredFile = new FileInfo(fileName);
                                    string newFileName = "";
                                    newFileName = Path.Combine(fi.DirectoryName, configuredFile.Name.Replace(".log", "_" + parent.UserIdentity + "_" + DateTime.Now.ToString("yyyyMMdd_HH-mm-ss-fff") + ".log"));
                                    Debugger.LogFiles.Logs[key].LogFileName = newFileName;
                                    Debugger.LogFiles.Logs[key].LogFileSize = 0;
                                    if (Debugger.ZipLogFile(fi.FullName))
                                    {
                                        try
                                        {
                                            File.Delete(fi.FullName);
                                        }
                                        catch
                                        {
                                        }
                                        runtime = DateTime.Now.Subtract(start); ;
                                        // The current line is prefixed with the zip time: full
                                        // TimeSpan text at one minute or more, otherwise seconds
                                        // and milliseconds. debugMsg is then rebuilt so the file
                                        // gets the prefixed text.
                                        if (runtime.TotalMinutes >= 1.0)
                                        {
                                            inDebugLine.Message = "Zipped " + runtime.ToString() + " " + inDebugLine.Message;
                                        }
                                        else
                                        {
                                            inDebugLine.Message = "Zipped " + runtime.ToString(@"ss\.fff") + "sec " + inDebugLine.Message;
                                        }
                                        debugMsg = inDebugLine.ToString();
                                    }
                                }
                                // After a rollover this picks up the newly recorded name, so the
                                // current line starts the new file.
                                fileName = Debugger.LogFiles.Logs[key].LogFileName;
                            }

                            var dir = new DirectoryInfo(Path.GetDirectoryName(fileName));
                            if (!dir.Exists)
                            {
                                dir.Create();
                            }
                            FileStream fs = null;
                            // Each line opens, appends to and closes the file, so no handle is
                            // held between writes.
                            if (!File.Exists(fileName))
                            {
                                fs = new FileStream(fileName, FileMode.Create);
                            }
                            else
                            {
                                try
                                {
                                    fs = new FileStream(fileName, FileMode.Append);
                                }
                                catch (IOException openError)
                                {
                                    // For this one HResult the line goes to a freshly timestamped
                                    // file in the same folder. That name is not stored in
                                    // LogFiles, so the next write tries the recorded file again.
                                    if (openError.HResult == -2147024864)
                                    {
                                        FileInfo fi = new FileInfo(Debugger.LogFiles.Logs[key].LogFileName);
                                        FileInfo configuredFile = new FileInfo(fileName);
                                        string newFileName = "";
                                        newFileName = Path.Combine(fi.DirectoryName, configuredFile.Name.Replace(".log", "_" + parent.UserIdentity + "_" + DateTime.Now.ToString("yyyyMMdd_HH-mm-ss-fff") + ".log"));
                                        fs = new FileStream(newFileName, FileMode.Append);
                                    }
                                    else
                                    {
                                        // Any other open failure is rethrown, then caught by the
                                        // enclosing catch, and the line is lost.
                                        throw new Exception("Error while opening File", openError);
                                    }
                                }
                            }
                            // Each entry starts on a new line with a three-space indent. The
                            // encoder's GetBytes writes no byte-order mark, so the tracked size
                            // counts only message bytes.
                            byte[] msg = new UTF8Encoding(true).GetBytes("\r\n   " + debugMsg);
                            fs.Write(msg, 0, msg.Length);
                            fs.Close();
                            // The running size is kept in memory rather than read from disk, and
                            // is the only input to the rollover check above.
                            Debugger.LogFiles.Logs[key].LogFileSize += msg.Length;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Per-caller debug context: log file name, identity, tag, extension data and source
    /// parameters. It creates TaggedDebugger scopes and re-raises their events to its own
    /// subscribers.
    /// </summary>
    [Serializable]
    public class UserDebug
    {
        /// <summary>
        /// Static, so the indent counter is shared by every UserDebug in the process, not kept per
        /// instance.
        /// </summary>
        private static int indentLevel = 0;
        /// <summary>
        /// Holds exceptions recorded through LastException, most recent first.
        /// </summary>
        [NonSerialized]
        private Stack<Exception> exceptionStack;
        private string debugFileLocation;
        private string _identity;
        private string identityPrefix;
        private string debugFileName;
        public event Debugger.WriteLogLine OnWriteLogLine;
        public event Debugger.WriteLogLineExtension OnWriteLogLineExtension;
        public event Debugger.WriteLogObject OnWriteLogObject;
        public event Debugger.WriteLogObjectExtension OnWriteLogObjectExtension;
        public event Debugger.WriteLogLineSource OnWriteLogLineSource;
        public string Identity
        {
            get { return identityPrefix + _identity; }
            internal set { _identity = value; }
        }
        public string IdentityPrefix
        {
            get
            {
                return identityPrefix;
            }
            set
            {
                identityPrefix = value;
            }
        }
        public string DebugFileName
        {
            get
            {
                return debugFileName;
            }
            set
            {
                debugFileName = value;
            }
        }
        public object Tag { get; set; }
        public IDebugDataExtensionBase DebugExtensionData { get; set; }
        public object SourceParameters { get; set; }

        /// <summary>
        /// Uses the default "debug.log" file name and no extension data.
        /// </summary>
        internal UserDebug() : this("")
        {
            //Default free variant of debugging
        }
        /// <summary>
        /// Like the default constructor, but also keeps inSB as SourceParameters, which DebugMsg
        /// passes to OnWriteLogLineSource.
        /// </summary>
        internal UserDebug(object inSB) : this("")
        {
            //Default free variant of debugging
            if (inSB != null)
            {
                this.SourceParameters = inSB;
            }
        }
        internal UserDebug(string inLogFileName) : this(inLogFileName, null)
        {
        }
        /// <summary>
        /// Copies the global folder location and sets the file name, which is "debug.log" unless a
        /// non-empty name is given. The identity is built last, so it includes the final file name.
        /// </summary>
        internal UserDebug(string inLogFileName, IDebugDataExtensionBase inDbgExtData)
        {
            exceptionStack = new Stack<Exception>();
            debugFileLocation = Debugger.DebugFolderLocation;
            _identity = System.Guid.Empty.ToString();
            identityPrefix = "";
            debugFileName = "debug.log";
            DebugExtensionData = null;

            if (!string.IsNullOrEmpty(inLogFileName))
            {
                debugFileName = inLogFileName;
            }
            if (inDbgExtData != null)
            {
                this.DebugExtensionData = inDbgExtData;
            }
            // Example: global identity "U1" with file "trace.log" gives "U1_trace.log", to which
            // IdentityPrefix is added on read.
            _identity = Debugger.Identity + "_" + DebugFileName;
        }
        /// <summary>
        /// Reads are destructive: the getter pops the latest exception, or returns null when the
        /// stack is empty. Setting pushes, including null values.
        /// </summary>
        public Exception LastException
        {
            get
            {
                if (exceptionStack.Count > 0)
                {
                    return exceptionStack.Pop();
                }
                return null;
            }
            set
            {
                exceptionStack.Push(value);
            }
        }
        /// <summary>
        /// Wraps the static counter; TaggedDebugger.StopMemberDebugging decrements it through this
        /// property.
        /// </summary>
        internal int UserIndentLevel
        {
            get
            {
                return indentLevel;
            }
            set
            {
                indentLevel = value;
            }
        }
        /// <summary>
        /// Always the process-wide Debugger.Identity, used in timestamped log file names.
        /// </summary>
        public string UserIdentity
        {
            get
            {
                return Debugger.Identity;
            }
        }

        /// <summary>
        /// Starts debugging the calling member, named by its MethodName attribute or its own name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IDebugger StartMemberDebugging()
        {
            // NoInlining keeps this frame on the stack, so frame 1 is the member that called
            // StartMemberDebugging().
            return StartMemberDebugging(new StackFrame(1).GetMethod());
        }
        public IDebugger StartMemberDebugging(MethodBase inMember)
        {
            object[] attributes = inMember.GetCustomAttributes(typeof(MethodName), false);
            // A MethodName attribute on the member overrides its reflected name.
            return StartMemberDebugging(attributes.Length > 0 ? ((MethodName)attributes[0]).Name : inMember.Name);
        }
        public IDebugger StartMemberDebugging(string inMemberName)
        {
            return StartMemberDebugging(inMemberName, null);
        }
        public IDebugger StartMemberDebugging(string inMemberName, string inMessage)
        {
            return StartMemberDebugging(inMemberName, inMessage, false);
        }
        /// <summary>
        /// Builds a TaggedDebugger or a LazyDebugger, increments the shared indent counter and
        /// wires the five relays. It then writes the start line. The events are wired before the
        /// start line so that line already reaches UserDebug's subscribers.
        /// </summary>
        public IDebugger StartMemberDebugging(string inMemberName, string inMessage, bool useLazyDebugger)
        {
            TaggedDebugger td = null;
            if (!useLazyDebugger)
            {
                td = new TaggedDebugger(this, indentLevel++);
            }
            else
            {
                td = new LazyDebugger(this, indentLevel++);
            }
            td.OnWriteLogLine += td_OnWriteLogLine;
            td.OnWriteLogLineExtension += td_OnWriteLogLineExtension;
            td.OnWriteLogObject += td_OnWriteLogObject;
            td.OnWriteLogObjectExtension += td_OnWriteLogObjectExtension;
            td.OnWriteLogLineSource += Td_OnWriteLogLineSource;
            td.StartMemberDebugging(inMemberName, inMessage);
            return td;
        }

        /// <summary>
        /// Forwards the source-aware line event; without a subscriber the line is simply not
        /// relayed.
        /// </summary>
        private void Td_OnWriteLogLineSource(ref string msg, object source)
        {
            if (OnWriteLogLineSource != null)
            {
                OnWriteLogLineSource(ref msg, source);
            }
        }

        private void td_OnWriteLogObjectExtension(DebugLine msg, IDebugDataExtensionBase dbgExtensionData)
        {
            if (OnWriteLogObjectExtension != null)
            {
                // Falls back to this context's extension data when the debugger passes none.
                OnWriteLogObjectExtension(msg, dbgExtensionData ?? this.DebugExtensionData);
            }
        }

        private void td_OnWriteLogLineExtension(ref string msg, IDebugDataExtensionBase dbgExtensionData)
        {
            if (OnWriteLogLineExtension != null)
            {
                // Same null fallback for the string form; the message stays by ref, so subscriber
                // edits flow back into the file output.
                OnWriteLogLineExtension(ref msg, dbgExtensionData ?? this.DebugExtensionData);
            }
        }

        /// <summary>
        /// Plain relay of the DebugLine object to this context's subscribers.
        /// </summary>
        private void td_OnWriteLogObject(DebugLine msg)
        {
            if (OnWriteLogObject != null)
            {
                OnWriteLogObject(msg);
            }
        }

        /// <summary>
        /// By-ref relay: changes made by subscribers reach the debugger's debugMsg.
        /// </summary>
        private void td_OnWriteLogLine(ref string msg)
        {
            if (OnWriteLogLine != null)
            {
                OnWriteLogLine(ref msg);
            }
        }
    }

    /// <summary>
    /// Archives a single log file into a zip beside it. All calls share one lock.
    /// </summary>
    public class ZipFunctions
    {
        /// <summary>
        /// Static lock for every zip call. C# lock is re-entrant, so ZipLogFile can hold it while
        /// calling Zip45.
        /// </summary>
        private static object threadLock = new Object();

        /// <summary>
        /// Returns true only when the zip is written; every exception becomes false. The finally
        /// block runs the folder purge after both success and failure.
        /// </summary>
        public static bool Zip45(string inFileName, bool addDateToZipFileName)
        {
            lock (threadLock)
            {
                try
                {
                    // Example: "a.log" becomes "a.zip", or "a_yyyyMMdd_HH-mm-ss-fff.zip" when a
                    // date is requested.
                    var newFile = inFileName.Replace(".log", ".zip");
                    if (addDateToZipFileName)
                    {
                        newFile = newFile.Replace(".zip", "_" + DateTime.Now.ToString("yyyyMMdd_HH-mm-ss-fff") +".zip");
                    }
                    if (File.Exists(newFile))
                    {
                        var baseFile = newFile;
                        // If the name is taken, "(1)" to "(98)" are tried. When all are taken the
                        // last candidate still exists, the create fails and false is returned.
                        for (int i = 1; i < 99; i++)
                        {
                            newFile = baseFile.Replace(".zip", "(" + i + ").zip");
                            if (!File.Exists(newFile)) break;
                        }
                    }
                    // Create mode makes a new archive holding one entry named after the source
                    // file. The source itself is left for the caller to delete.
                    using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.Open(newFile, System.IO.Compression.ZipArchiveMode.Create))
                    {
                        zip.CreateEntryFromFile(inFileName, Path.GetFileName(inFileName));
                    }
                    return true;
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Purge errors are ignored so they cannot change the result of the zip.
                    try
                    {
                        PurgeLogFiles.PurgeDebugFolder(Path.GetDirectoryName(inFileName), Path.GetFileName(inFileName));
                    }
                    catch { }
                }
                return false;
            }
        }
        public static bool ZipLogFile(string logFileName)
        {
            return ZipLogFile(logFileName, false);
        }
        /// <summary>
        /// Extra try layer around Zip45, which already catches its own errors; it returns Zip45's
        /// result or false.
        /// </summary>
        public static bool ZipLogFile(string logFileName, bool addDateToZipFileName)
        {
            lock(threadLock)
            {
                try
                {
                    return Zip45(logFileName, addDateToZipFileName);
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

    }
}
